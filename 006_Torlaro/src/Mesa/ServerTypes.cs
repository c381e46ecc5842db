// A signed-in session as the server keeps it and the license manager lists it.
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa
{
	/// <summary>
	/// One signed-in session: who, from which program, since when. The server's LoggedInUser adds
	/// its connection; the license manager lists sessions with these alone.
	/// </summary>
	[Serializable]
	public class LoggedInUserInfo
	{
		public LoggedInUserInfo(string userName, Guid mesaUserId, string hostApplication)
		{
			UserName = userName;
			MesaUserId = mesaUserId;
			HostApplication = hostApplication;
			LoginTime = DateTime.Now;
			LastActivity = LoginTime;
		}

		public string UserName { get; set; }
		public Guid MesaUserId { get; set; }
		/// <summary>Same as MesaUserId.</summary>
		public Guid Id { get { return MesaUserId; } }
		public string HostApplication { get; set; }
		public Guid SessionId { get; set; }
		public DateTime LoginTime { get; set; }
		public DateTime LastActivity { get; set; }
		public bool UserIsAdmin { get; set; }
		/// <summary>Read-only users may only read (Get); the translator refuses Set and Run.</summary>
		public bool ReadOnly { get; set; }
		public bool ShowInactiveObjects { get; set; }
		/// <summary>Minutes between the user's local time and UTC.</summary>
		public int TimeZoneOffSet { get; set; }
	}
}
