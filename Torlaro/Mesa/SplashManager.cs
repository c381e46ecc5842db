using System;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace Mesa
{
	public static class SplashManager
	{
		public static Form_Splash form_Splash;

		public static System.Timers.Timer timer;

		private static bool _closeRequested;

		/// <summary>
		/// Does nothing when the host executable is outlook.exe, with the path compared in lower
		/// case. Otherwise the form runs its own message loop on a background thread, which does
		/// not keep the process alive.
		/// </summary>
		public static void Splash_Display()
		{
			if (Application.ExecutablePath.ToLower().Trim().EndsWith("outlook.exe"))
				return;
			// A stop asked for while no splash was showing is not meant for this one.
			_closeRequested = false;
			timer = new System.Timers.Timer();
			// 10 * 1000 ms gives 10 seconds.
			timer.Interval = 10 * 1000;
			timer.Start();
			Thread th = new Thread(new ThreadStart(StartThread));
			th.IsBackground = true;
			th.Start();
		}

		static void timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			Splash_Stop();
			timer.Stop();
		}

		public static void StartThread()
		{
			// If a stop was requested before this thread got here, the form is never shown and the
			// flag is cleared.
			if (_closeRequested)
			{
				_closeRequested = false;
				return;
			}
			form_Splash = new Form_Splash();
			Application.Run(form_Splash);
		}

		public static void Splash_DisplayText(string text)
		{
			if (text == null)
				return;
			if (form_Splash == null)
				return;
			form_Splash.SetMessage(text);
		}

		/// <summary>
		/// Kill the splash window and message processing thread.
		/// Should only be called from the main thread.
		/// </summary>
		public static void Splash_Stop()
		{
			if (_closeRequested)
				return;

			_closeRequested = true;
			bool keepRequest = false;
			try
			{
				if (form_Splash == null || form_Splash.IsDisposed)
				{
					// A form not yet created must still see the request in StartThread.
					keepRequest = form_Splash == null;
					return;
				}
				// The form belongs to the splash thread, so a close from another thread goes
				// through Invoke.
				if (form_Splash.InvokeRequired)
				{
					form_Splash.Invoke(new EventHandler(form_Splash.KillMe));
				}
				else
				{
					form_Splash.Close();
				}
				form_Splash = null;
			}
			finally
			{
				if (!keepRequest)
					_closeRequested = false;
			}
		}
	}
}
