// A signed-in session as the server keeps it and the license manager lists it; list field settings; mobile form operations and fields.
using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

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

	/// <summary>
	/// One field (column, title, sort) of a list view's settings.
	/// </summary>
	[Serializable]
	public class CBTabularViewListField
	{
		public ListFieldType FieldType { get; set; }
		public int Position { get; set; }
		public int ObjectType { get; set; }
		public int ItemType { get; set; }
		/// <summary>The field's label.</summary>
		public string FieldName { get; set; }
		public int FieldIdPosition { get; set; }
		public string Format { get; set; }
		public string ColumnWidth { get; set; }
		public string CustomLabel { get; set; }
		public HorizontalAlignment Alignment { get; set; }
	}

	/// <summary>
	/// A row of cb_TabularViewListFields_GetFields.
	/// </summary>
	[Serializable]
	public class TabularViewListField : CBTabularViewListField
	{
	}

	/// <summary>
	/// What a mobile form request does with the user's form of an object type: read it or store it.
	/// </summary>
	public enum MobileOperation
	{
		Get = 0,
		Set = 1
	}

	/// <summary>
	/// The fields of a mobile form (field id, searchable).
	/// </summary>
	[Serializable]
	public class CBFieldCollection : List<CBFieldData>
	{
	}
}
