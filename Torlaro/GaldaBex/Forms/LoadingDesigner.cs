using System.Drawing;
using System.Windows.Forms;

namespace GaldaBex.Forms
{
	/// <summary>
	/// "Loading report designer" notice that the designer shows on a thread of its own while it
	/// builds its window, and closes from the UI thread with SafeClose.
	/// </summary>
	public class LoadingDesigner : Form
	{
		private volatile bool _closeRequested;

		public LoadingDesigner()
		{
			Label label = new Label();
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Text = "Loading report designer...";
			Controls.Add(label);
			ClientSize = new Size(260, 60);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			TopMost = true;
			Text = "Report Designer";
		}

		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);
			// tells the designer, which waits for it before closing the notice, that it shows
			if (ReportDesignerForm.autoResetEvent != null) ReportDesignerForm.autoResetEvent.Set();
			if (_closeRequested) Close();
		}

		/// <summary>Closes the notice from any thread, also when it is not shown yet.</summary>
		public void SafeClose()
		{
			_closeRequested = true;
			if (IsDisposed || !IsHandleCreated) return;
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(Close));
			else
				Close();
		}
	}
}
