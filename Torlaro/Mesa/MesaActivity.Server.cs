using System;

using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// The reminder settings of an activity that the server's reminder refresh passes to the database.
	/// </summary>
	public partial class MesaActivity
	{
		public const string ColumnReminderDate = "reminderdate";
		public const string ColumnRemindWith = "remindwith";
		public const string ColumnRemindFor = "remindfor";

		/// <summary>When the reminder is due; DateTime.MinValue when the activity has no reminder.</summary>
		public DateTime ReminderDateTime
		{
			get
			{
				object val = GetValue(ColumnReminderDate);
				return MesaUtilsBase.ValueIsEmpty(val) ? DateTime.MinValue : MesaUtilsBase.ParseDate(val);
			}
		}

		/// <summary>Whether the users the activity is with are reminded too.</summary>
		public bool RemindWith
		{
			get { return MesaUtilsBase.ParseBoolean(GetValue(ColumnRemindWith), false); }
		}

		/// <summary>Whether the users the activity is scheduled for are reminded.</summary>
		public bool RemindScheduledFor
		{
			get { return MesaUtilsBase.ParseBoolean(GetValue(ColumnRemindFor), false); }
		}
	}
}
