using System;
using System.Data;
using System.Windows.Forms;

namespace MesaUI {
    /// <summary>
    /// Arguments of the grid's ProcessItem event.
    /// </summary>
    public class ProcessItemEventArgs : EventArgs {
        private readonly ProcessItemEventType _eventType;
        private readonly KeyEventArgs _keyEventArgs;

        public ProcessItemEventArgs(ProcessItemEventType eventType) : this(eventType, null) {
        }

        public ProcessItemEventArgs(ProcessItemEventType eventType, KeyEventArgs keyEventArgs) {
            _eventType = eventType;
            _keyEventArgs = keyEventArgs;
        }

        public ProcessItemEventType ProceItemEventType {
            get { return _eventType; }
        }

        /// <summary>
        /// The key that raised the event, null when it was not a key.
        /// </summary>
        public KeyEventArgs KeyEventArgs {
            get { return _keyEventArgs; }
        }
    }

    /// <summary>
    /// Arguments of a change of the size (condensed or large) of the record views.
    /// </summary>
    public class ViewSizeEventArgs : EventArgs {
        private readonly Mesa.MesaApi.TabularViewSize _viewSize;

        public ViewSizeEventArgs(Mesa.MesaApi.TabularViewSize viewSize) {
            _viewSize = viewSize;
        }

        public Mesa.MesaApi.TabularViewSize ViewSize {
            get { return _viewSize; }
        }
    }

    /// <summary>
    /// Told by a grid when its records start and finish loading.
    /// </summary>
    public interface IReportLoadingNotifiable {
        void LoadingStarted(object sender);
        void LoadingCompleted(object sender, int rowCount);
    }

    /// <summary>
    /// Walks the rows an export writes.
    /// </summary>
    public interface IExportIterator {
        int Count { get; }
        DataRow GetFirst();
        DataRow GetNext();
    }
}
