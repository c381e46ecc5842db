/*
 * Declares a sender-and-args handler signature, a view deriving from ScheduleView with a private
 * one-member command enum, and a value struct bundling one activity's time slot, id, subtype,
 * display text, color and data row.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win.UltraWinSchedule;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinView;
using Infragistics.Win;

using MesaUtilities;
using MesaAdmin;
using MesaApi;

namespace Mesa
{
    /// <summary>
    /// Raised for today's activities
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">event args</param>
    public delegate void TodaysActivitiesHandler(object sender, EventArgs e);

    /// <summary>
    /// Summary description for HomePageActSchedulerView.
    /// </summary>
    public class HomePageActSchedulerView: ScheduleView
    {
        #region Local Variables
        private enum CommandType { Open };
        #endregion
    }

    internal struct HomePageActivityInfo
    {
        public HomePageTimeSlot Timeslot;
        public Guid ActivityId;
        public int Subtype;
        public string Subject;
        public string Contact;
        public string Company;
        public string CompanyPhone;
        public System.Drawing.Color Color;
        /// <summary>
        /// Assigning the struct copies its fields, yet this field is a reference, so copies point
        /// at the same row.
        /// </summary>
        public DataRow DataRow;
    }
}
