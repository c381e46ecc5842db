using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mesa
{
	/// <summary>
	/// Shows the progress of a background formula recalculation on the server: polls the process status
	/// of its handle once a second and closes when it reports 100 percent; the status is cleared on close.
	/// </summary>
	public class FormulaProgress : Form
	{
		private const int GETSTATUSINTERVAL = 1000;
		private MesaApiUi _mesaApiUi;
		private Guid _processId;
		private int _lastMessageId = -1;
		private int _percentComplete;
		private Label lblStatus = new Label();
		private ProgressBar progressBar = new ProgressBar();
		private Timer _timer = new Timer();
		private BackgroundWorker _worker = new BackgroundWorker();

		public FormulaProgress(MesaApiUi mesaApiUi, Guid processId)
		{
			_mesaApiUi = mesaApiUi;
			_processId = processId;

			Text = "Recalculating Formulas";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(360, 80);
			lblStatus.SetBounds(12, 12, 336, 20);
			lblStatus.Text = "Recalculating formulas...";
			progressBar.SetBounds(12, 40, 336, 20);
			Controls.Add(lblStatus);
			Controls.Add(progressBar);

			_worker.DoWork += OnGetStatus;
			_worker.RunWorkerCompleted += OnStatusReceived;
			_timer.Interval = GETSTATUSINTERVAL;
			_timer.Tick += (s, e) => { _timer.Enabled = false; if (!_worker.IsBusy) _worker.RunWorkerAsync(); };
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			_timer.Enabled = true;
		}

		private void OnGetStatus(object sender, DoWorkEventArgs e)
		{
			int percentComplete = -1;
			string statusMsg = string.Empty;
			_mesaApiUi.GetProcessStatus(_processId, ref _lastMessageId, out percentComplete, out statusMsg);
			if (percentComplete >= 0)
				_percentComplete = Math.Min(100, percentComplete);
			e.Result = statusMsg;
		}

		private void OnStatusReceived(object sender, RunWorkerCompletedEventArgs e)
		{
			if (IsDisposed)
				return;
			if (e.Error == null && !string.IsNullOrEmpty(e.Result as string))
				lblStatus.Text = (string)e.Result;
			progressBar.Value = _percentComplete;
			// A failed poll ends the wait as well, so the dialog cannot hang.
			if (_percentComplete >= 100 || e.Error != null)
			{
				Close();
				return;
			}
			_timer.Enabled = true;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			_timer.Enabled = false;
			_mesaApiUi.ClearProcessStatus(_processId);
			base.OnFormClosed(e);
		}
	}
}
