using System;
using System.Collections;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// Base of the views a record form hosts (the MesaUI.Plugin_* views): the object type it is
    /// designed for, its presenter, and the work events between the view and the record form.
    /// </summary>
    public class WinViewBase : UserControl
    {
        private int _designedForObjectType = 0;
        private string _designerName = string.Empty;
        private int _designerHeight = -1;
        private int _formDataHolderId = -1;
        private int _formDataId = -1;
        private bool _pagerControl = false;
        private bool _manualUpdates = false;
        private Guid _currentItem = Guid.Empty;
        private CBPresenter.IFormPresenter _controller = null;

        /// <summary>
        /// The MesaApiUi the view works with, set by Initialize.
        /// </summary>
        protected MesaApiUi _mesaApiUi = null;

        /// <summary>
        /// Raised with a MesaWorkEventArgs for work the record form does for the view (open,
        /// save, refresh...).
        /// </summary>
        public event MesaObjectActionEventHandler MesaPluginWork;

        public WinViewBase()
        {
            this.AutoScroll = true;
        }

        #region properties
        /// <summary>
        /// The object type the view shows; 0 for a view of any type.
        /// </summary>
        public virtual int DesignedForObjectType
        {
            get { return _designedForObjectType; }
            set { _designedForObjectType = value; }
        }

        /// <summary>
        /// The name the form designer stores the view's layout under.
        /// </summary>
        public string DesignerName
        {
            get { return _designerName; }
            set { _designerName = value; }
        }

        /// <summary>
        /// The height the designer gave the view, -1 when it has none.
        /// </summary>
        public int DesignerHeight
        {
            get { return _designerHeight; }
            set { _designerHeight = value; }
        }

        public int FormDataHolderId
        {
            get { return _formDataHolderId; }
            set { _formDataHolderId = value; }
        }

        public int FormDataId
        {
            get { return _formDataId; }
            set { _formDataId = value; }
        }

        /// <summary>
        /// True for a view placed inside another view (a pager page).
        /// </summary>
        public bool PagerControl
        {
            get { return _pagerControl; }
            set { _pagerControl = value; }
        }

        /// <summary>
        /// True when the view saves its own changes, so the record form does not save it.
        /// </summary>
        public bool ManualUpdates
        {
            get { return _manualUpdates; }
            set { _manualUpdates = value; }
        }

        /// <summary>
        /// The presenter that loads and saves the record the view shows (made by Initialize).
        /// </summary>
        public virtual CBPresenter.IFormPresenter Controller
        {
            get { return _controller; }
        }

        /// <summary>
        /// The main window.
        /// </summary>
        public IMainForm MainForm { get; set; }

        /// <summary>
        /// The record the view shows.
        /// </summary>
        public Guid CurrentItem
        {
            get { return _currentItem; }
        }

        public MesaApiUi MesaApiUi
        {
            get { return _mesaApiUi; }
        }
        #endregion

        #region record form to view
        /// <summary>
        /// Called once by the record form after the view is placed: the view gets its presenter
        /// and the layout the form designer stored for it.
        /// </summary>
        public virtual void Initialize(MesaApiUi mesaApiUi)
        {
            _mesaApiUi = mesaApiUi;
            _controller = new CBPresenter.FormPresenter(this, mesaApiUi);
            try
            {
                WelnoDex.Designer.Customize(this, mesaApiUi, new CustomPlugInList(mesaApiUi));
            }
            catch (Exception ex)
            {
                // Without its stored layout the view still shows the record.
                CustomExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Shows the record; the presenter (when there is one) loads it, and the record form is
        /// told that it is open (MAWT_OrderData_AfterOpen).
        /// </summary>
        public virtual void SetCurrentItem(Guid objectId)
        {
            _currentItem = objectId;
            if (Controller != null)
                Controller.Open();
            FirePluginWork(new MesaWorkEventArgs(MesaWorkType.MAWT_OrderData_AfterOpen, objectId));
        }

        /// <summary>
        /// Reads the shown record again, after saving what the user changed in it.
        /// </summary>
        public virtual void RefreshMesaObject()
        {
            if (Controller != null)
            {
                Controller.Save();
                Controller.Open();
            }
        }

        /// <summary>
        /// Work the record form passes to the view; true when the view did it.
        /// </summary>
        public virtual bool MesaToPlugin(MesaWorkEventArgs mesaArgs)
        {
            if (mesaArgs == null)
                return false;
            if (mesaArgs.WorkType == MesaWorkType.MAWT_Refresh)
            {
                RefreshMesaObject();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Entry of the record form's work into the view (the target of MesaPluginDataEvent).
        /// </summary>
        public bool MesaToPluginBaseEvent(MesaWorkEventArgs mesaArgs)
        {
            return MesaToPlugin(mesaArgs);
        }

        /// <summary>
        /// A review list (its first entry a ReviewListAction) for the view; the base view has
        /// nothing to review.
        /// </summary>
        public virtual void ReviewListToPlugins(WinViewBase plugIn, ArrayList reviewList)
        {
        }

        /// <summary>
        /// True when the work concerns the view: work that names a record of another object type
        /// than the view's is not for it.
        /// </summary>
        public static bool MessageForThisControl(MesaWorkEventArgs mesaArgs, WinViewBase plugIn)
        {
            if (mesaArgs == null || plugIn == null)
                return false;
            if (plugIn.DesignedForObjectType <= 0)
                return true;

            int objectType = 0;
            NameGuidType nameType = mesaArgs.Data as NameGuidType;
            MesaObject mesaObject = mesaArgs.Data as MesaObject;
            if (nameType != null)
                objectType = nameType.Type;
            else if (mesaObject != null)
                objectType = mesaObject.ObjectType;

            return objectType <= 0 || objectType == plugIn.DesignedForObjectType;
        }
        #endregion

        #region view to record form
        /// <summary>
        /// Asks the record form to do work for the view (the view's controls call this).
        /// </summary>
        public void PluginToMesa(ref MesaWorkEventArgs mesaArgs)
        {
            FirePluginWork(mesaArgs);
        }

        protected void FirePluginWork(MesaWorkEventArgs mesaArgs)
        {
            MesaObjectActionEventHandler handler = MesaPluginWork;
            if (handler != null && mesaArgs != null)
                handler(this, mesaArgs);
        }
        #endregion
    }
}
