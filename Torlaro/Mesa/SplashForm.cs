using System.Drawing;
using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// Hands the splash form's report method to the Splash that opened it.
	/// </summary>
	public delegate void SetReportInitializationHandle(Splash.ReportInitializationHandle reportInitialization);

	/// <summary>
	/// The splash dialog: shows the initialization reports it is sent and closes on the final
	/// (null) report.
	/// </summary>
	public class SplashForm : Form
	{
		private Label lblInfo;
		private ProgressBar progress;

		public SplashForm(SetReportInitializationHandle setReportInitHandle, Splash.HandleShowed handleShowed)
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			ClientSize = new Size(360, 80);
			lblInfo = new Label { Location = new Point(12, 12), Size = new Size(336, 24) };
			progress = new ProgressBar { Location = new Point(12, 44), Size = new Size(336, 20), Maximum = 100 };
			Controls.Add(lblInfo);
			Controls.Add(progress);

			setReportInitHandle(ReportInitialization);
			Show();
			Application.DoEvents();
			if (handleShowed != null)
				handleShowed(setReportInitHandle.Target as Splash);
		}

		private void ReportInitialization(Splash.InitializationInfo initializationInfo)
		{
			if (initializationInfo == null)
			{
				Close();
				return;
			}
			lblInfo.Text = initializationInfo.Info;
			// Complete is the percentile done.
			progress.Value = (int)System.Math.Max(0, System.Math.Min(100, initializationInfo.Complete));
			Application.DoEvents();
		}
	}
}
