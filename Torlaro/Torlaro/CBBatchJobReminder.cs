using System;
using System.Data;
using System.Data.SqlClient;
using Mesa;
using MesaUtilities;

namespace Torlaro {
    // This batch job will update the reminder table. It will pass into it, either one reminder id, or a list of them.
    public class CBBatchJobReminder: CBBatchJob {
        // Activity Id for the reminder we are updating.
        public Guid ActivityId = Guid.Empty;
        /// <summary>
        /// Selects what the stored procedure refreshes for a single activity; the UpdateAll path
        /// ignores it and always passes FromScheduledFor.
        /// </summary>
        public ReminderRefreshType RefreshType = ReminderRefreshType.AllInformation;
        // This value if used sets the ReminderDateTime for the item we are updaing
        public object ReminderDateTime = DBNull.Value;
        // This is used when we are updating all reminders in the system. This will create all the reminders
        // for all employee accounts using the reminder templates.
        public bool UpdateAll = false;

        /// <summary>
        /// Set after the first attempt to load the reminder list, even when that attempt threw, so
        /// a later run of DoWork never queries the list again.
        /// </summary>
        private bool remindersRetrieved = false;
        // This dataset holds all the reminder Ids that we need to process. It will be filled at the beginning of the process.
        private DataSet dsAllReminders = new DataSet();


        public CBBatchJobReminder(BatchJobEventHandler batchJobEventHandler, Guid id, string description)
            : base(batchJobEventHandler, id, description, BatchJobType.CBBatchJobReminder) {
        }



        /// <summary>
        /// processedCount indexes the next row to read and is incremented after each row is
        /// refreshed, and the loop ends when processedCount reaches totalCount. With
        /// totalCount 5 the rows read are 0 to 4.
        /// </summary>
        protected override void DoWork() {
            // Any exception here is reported and swallowed, so the job's own state handling
            // decides how it ends.
            try {
                // First we need to get the reminders that we need to actually process if we are doing them all.
                if (UpdateAll && !remindersRetrieved && ServerData != null && ServerData.mesaDAL.VerifyConnection()) {
                    string sql = string.Empty;
                    try {
                        SqlParameter[] p = new SqlParameter[1];
                        p[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, this.LoggedInUser.UserId);
                        // Fills dsAllReminders with the activity ids to refresh; a failure leaves
                        // the dataset empty and the bulk branch below is skipped.
                        ServerData.mesaDAL.RunProc("cb_ActivityReminders_RefreshRemindersTable", p, ref dsAllReminders);
                    } catch (Exception ex) {
                        CustomExceptionHandler.HandleException(ex);
                        string s = ex.Message;
                    }
                    remindersRetrieved = true;
                }

                // The bulk branch needs table 0 with at least one row; when UpdateAll is set and
                // no rows came back, nothing runs and neither branch updates processedCount.
                if (this.UpdateAll && MesaUtilsBase.DSHasTableAndRowCount(dsAllReminders, 0, 1)) {  // Process All Reminders
                    Guid id = Guid.Empty;
                    while (processedCount < totalCount) {
                        // Checked on every row so a pause, stop or state change ends the loop
                        // between two activities rather than mid-call.
                        if (this.State != BatchJobState.Running || this.Paused || this.StoppingThread)
                            break;  // We need to stop the process.

                        id = MesaUtilsBase.ParseGuid(dsAllReminders.Tables[0].Rows[processedCount][0]);
                        RefreshActivityReminder(id, ReminderRefreshType.FromScheduledFor, null);
                        processedCount++;
                    }
                } else if (!this.UpdateAll) {   // Process a single reminder
                    // A single refresh is one call, so the stop check happens only once, before it
                    // starts.
                    if (this.State != BatchJobState.Running || this.Paused || this.StoppingThread)
                        return; // We need to stop the process.

                    RefreshActivityReminder(this.ActivityId, this.RefreshType, this.ReminderDateTime);
                    // Marks the single-item job as complete regardless of whether the refresh call
                    // succeeded.
                    processedCount = totalCount;
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Loads the activity so its own reminder settings can be sent when no explicit date was
        /// supplied; an activity that cannot be loaded is silently skipped.
        /// </summary>
        private void RefreshActivityReminder(Guid activityId, ReminderRefreshType refreshType, object reminderDateTime) {
            try {
                string sql = string.Empty;
                MesaObject mo = null;
                ServerData.MesaObjectGet(this.LoggedInUser, activityId, ref mo);
                if (mo != null) {
                    MesaActivity act = new MesaActivity();
                    act.Populate(mo);
                    try {
                        SqlParameter[] p = new SqlParameter[6];
                        p[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, this.LoggedInUser.UserId);
                        p[1] = MesaDAL.MakeInParam("@activityid", SqlDbType.UniqueIdentifier, 0, activityId);
                        p[2] = MesaDAL.MakeInParam("@refreshType", SqlDbType.Int, 0, (int)refreshType);
                        // An explicit DateTime always wins; any other value, including DBNull,
                        // falls back to the activity's stored reminder time.
                        if (reminderDateTime is DateTime) {
                            p[3] = MesaDAL.MakeInParam("@reminderDate", SqlDbType.DateTime, 0, reminderDateTime);
                        } else if (act.ReminderDateTime == DateTime.MinValue) {
                            p[3] = MesaDAL.MakeInParam("@reminderDate", SqlDbType.DateTime, 0, DBNull.Value);
                        } else {
                            p[3] = MesaDAL.MakeInParam("@reminderDate", SqlDbType.DateTime, 0, act.ReminderDateTime);
                        }
                        p[4] = MesaDAL.MakeInParam("@remindWith", SqlDbType.Bit, 0, act.RemindWith);
                        p[5] = MesaDAL.MakeInParam("@remindFor", SqlDbType.Bit, 0, act.RemindScheduledFor);
                        ServerData.mesaDAL.RunProc("cb_ActivityReminders_RefreshReminders", p);
                    } catch (Exception ex) {
                        CustomExceptionHandler.HandleException(ex);
                        string s = ex.Message;
                    }
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }



    }
}
