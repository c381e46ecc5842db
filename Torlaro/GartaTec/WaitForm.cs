using System;
using System.Drawing;
using System.Windows.Forms;

namespace GartaTec
{
	/// <summary>
	/// Small "please wait" window with a message and a running bar. The report preview shows it
	/// modally on a thread of its own and closes it from the UI thread with SafeClose.
	/// </summary>
	public class WaitForm : Form
	{
		private volatile bool _closeRequested;
		private Label _lblMessage;
		private ProgressBar _progress;

		public WaitForm()
		{
			_lblMessage = new Label();
			_progress = new ProgressBar();
			SuspendLayout();
			_lblMessage.Location = new Point(12, 12);
			_lblMessage.Size = new Size(276, 20);
			_lblMessage.Text = "Please wait...";
			_progress.Location = new Point(12, 38);
			_progress.Size = new Size(276, 16);
			_progress.Style = ProgressBarStyle.Marquee;
			ClientSize = new Size(300, 68);
			Controls.Add(_lblMessage);
			Controls.Add(_progress);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			TopMost = true;
			Text = "Working";
			ResumeLayout(false);
		}

		public string MsgText
		{
			get { return _lblMessage.Text; }
			set { _lblMessage.Text = value; }
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (_closeRequested) Close();
		}

		/// <summary>Closes the window from any thread, also when it is not shown yet.</summary>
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
