using System.ComponentModel;

namespace MesaUtilities
{
	/// <summary>
	/// A background worker whose work is done by the RunProcess handler, which gets the process itself to report progress and check for cancellation.
	/// </summary>
	public class BackgroundProcess : BackgroundWorker
	{
		public event RunProcessEventHandler RunProcess;

		protected override void OnDoWork(DoWorkEventArgs e)
		{
			base.OnDoWork(e);
			RunProcessEventHandler handler = RunProcess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
