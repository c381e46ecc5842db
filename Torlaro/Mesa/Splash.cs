using System.Windows.Forms;

namespace Mesa
{
	public class Splash
	{
		public delegate void HandleShowed(
			Splash splash);

		// InitializationInfo contains information related to the initialization 
		// of a component
		public class InitializationInfo
		{
			private double _complete;
			private string _info;

			public InitializationInfo(double complete, string info)
			{
				_complete = complete;
				_info = info;
			}

			// The completion percentile of the initialization
			public double Complete
			{
				get {return _complete;}
			}

			// A descriptive text of which component is currently being initiated
			public string Info
			{
				get {return _info;}
			}
		}

		// The delegate to call when the components need to report an update 
		// in initialization status.
		public delegate void ReportInitializationHandle(InitializationInfo initializationInfo);

		ReportInitializationHandle _reportInitialization;

		// Called by the application when it's ready to display the splash dialog
		public void Show(HandleShowed handleShowed)
		{
			// The form is not kept here. It hands its report delegate back through
			// realSetReportInitHandle, so reports only reach the dialog after that callback has
			// run.
			new SplashForm(realSetReportInitHandle, handleShowed);
		}


		// Used by the thread handling the display of the dialog to signal the parent
		// thread, from which the object was created, that the dialog is ready.
		void realSetReportInitHandle(ReportInitializationHandle reportInitialization)
		{
			_reportInitialization = reportInitialization;
		}

		// Called by the components being initiated after each start/end of their
		// initialization routine.
		public void ReportInitialization(InitializationInfo initializationInfo)
		{
			// Reports made before the dialog has supplied its delegate, or after Hide, are dropped
			// silently.
			if (this._reportInitialization != null)
				_reportInitialization(initializationInfo);
		}

		// Called by the application when it's ready to close the dialog
		public void Hide()
		{
			// Hide passes null as the final report before clearing the delegate, so the receiving
			// handler must accept null. If the delegate has not been set, no final report is sent.
			ReportInitializationHandle report = this._reportInitialization;
			if (report != null)
				report(null);
			this._reportInitialization = null;
		}

	}
}
