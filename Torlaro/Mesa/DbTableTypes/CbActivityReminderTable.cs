/*
 * Collects CBReminder objects in a list and flattens them into a nine-column DataTable, one row
 * per reminder, exposed through the ITableSqlParameter interface under the name TypeName returns.
 * The list can be filled by either constructor, by Add, or by replacing it through the public
 * setter, and ToDataTable reads whatever list is current when it runs, in list order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa.DbTableTypes
{
    /// <summary>
    ///  Information about a list of possible CBReminder objects
    /// </summary>
    public class CbActivityReminderTable : ITableSqlParameter
    {

        /// <summary>
        /// Public and settable, so callers may swap in their own list; ToDataTable enumerates
        /// whatever list is assigned at that moment.
        /// </summary>
        public List<CBReminder> Reminders { get; set; }

        #region ITableSqlParameter Members
        public string TypeName { get { return "CbActivityReminderTable"; } }

        public CbActivityReminderTable()
        {
            Reminders = new List<CBReminder>();
        }

        public CbActivityReminderTable(IEnumerable<CBReminder> reminders)
        {
            Reminders = new List<CBReminder>();

            // A null sequence leaves an empty list, the same state the parameterless constructor
            // produces.
            if (reminders != null)
                Reminders.AddRange(reminders);
        }

        public void Add(CBReminder reminder)
        {
            Reminders.Add(reminder);
        }

        public DataTable ToDataTable()
        {
            // Values are placed by position, so this column order must match the argument order of
            // the Rows.Add call below.
            DataTable ret = new DataTable();
            ret.Columns.Add("activityid", typeof(Guid));
            ret.Columns.Add("objectid", typeof(Guid));
            ret.Columns.Add("userid", typeof(Guid));
            ret.Columns.Add("email", typeof(bool));
            ret.Columns.Add("popup", typeof(bool));
            ret.Columns.Add("nextReminder", typeof(DateTime));
            ret.Columns.Add("priorTime", typeof(int));
            ret.Columns.Add("priorIncrement", typeof(string));
            ret.Columns.Add("inactive", typeof(bool));

            foreach (CBReminder reminder in Reminders)
            {
                // The last value is derived: a reminder with neither Email nor Popup set is marked
                // inactive, e.g. Email=false, Popup=false gives true, while Email=true,
                // Popup=false gives false. ReminderDateTime and PriorTime go through MesaUtilsBase
                // parsers to fit the DateTime and int columns.
                ret.Rows.Add(reminder.ActivityId
                           , reminder.ObjectId
                           , reminder.UserId
                           , reminder.Email
                           , reminder.Popup
                           , MesaUtilsBase.ParseDate(reminder.ReminderDateTime)
                           , MesaUtilsBase.ParseInteger(reminder.PriorTime)
                           , reminder.PriorIncrement
                           , !reminder.Email && !reminder.Popup);
            }

            return ret;
        }
        #endregion
    }
}
