using System;
using System.Data;
using MesaUtilities;
using Torlaro;
using Torlaro.RequestResponseParameters;

namespace Mesa
{
    /// <summary>
    /// Activity changes made in the calendar's views (moving or resizing an appointment, editing its subject).
    /// </summary>
    public partial class MesaApi
    {
        /// <summary>
        /// Writes an activity's subject, start, end and all-day flag: the subject as the object's name, the others
        /// as the activity's fields (the items kept in the startdate, enddate and alldayevent columns).
        /// Returns the error text, empty on success.
        /// </summary>
        public string ActivitiyUpdateBaseInformation(Guid objectId, string subject, DateTime startDateTime, DateTime endDateTime, bool allDayEvent)
        {
            if (objectId == Guid.Empty)
                return "No activity given.";
            try
            {
                if (subject != null)
                {
                    MesaObjectSetName(objectId, MesaTypesBase.Activity, subject);
                }
                string error = ActivitySetFieldValue(objectId, MesaActivity.ColumnAllDayEvent, allDayEvent);
                if (error.Length == 0)
                    error = ActivitySetFieldValue(objectId, MesaActivity.ColumnStartDate, startDateTime);
                if (error.Length == 0)
                    error = ActivitySetFieldValue(objectId, MesaActivity.ColumnEndDate, endDateTime);
                return error;
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, objectId, "MesaApi ActivitiyUpdateBaseInformation", null);
                return ex.Message;
            }
        }

        /// <summary>
        /// Dismisses (inactive true) or restores the current user's reminders of the activities; activityIds is a
        /// comma-separated list of ids. Returns the error text, empty on success.
        /// </summary>
        public string ActivityRemindersSetInactive(string activityIds, bool inactive)
        {
            try
            {
                CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.ActivityRemindersSetInactive, 3);
                request.SetRequestParam(0, activityIds);
                request.SetRequestParam(1, GetCurrentUserId());
                request.SetRequestParam(2, inactive);
                Request(request);
                return string.Empty;
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, Guid.Empty, "MesaApi ActivityRemindersSetInactive", null);
                return ex.Message;
            }
        }

        /// <summary>
        /// Sets when the current user's reminders of the activities come again (UTC); activityIds is a
        /// comma-separated list of ids. Returns the error text, empty on success.
        /// </summary>
        public string ActivityRemindersSetNextReminder(string activityIds, DateTime nextReminderUtc)
        {
            try
            {
                CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.ActvitiesRemindersInsertUpdate, 3);
                request.SetRequestParam(0, activityIds);
                request.SetRequestParam(1, GetCurrentUserId());
                request.SetRequestParam(2, nextReminderUtc);
                Request(request);
                return string.Empty;
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, Guid.Empty, "MesaApi ActivityRemindersSetNextReminder", null);
                return ex.Message;
            }
        }

        /// <summary>
        /// Sets one field of an activity, named by its column; dates go with their universal time as well.
        /// </summary>
        private string ActivitySetFieldValue(Guid objectId, string columnName, object value)
        {
            int itemType = MesaActivity.ItemTypeOfColumn(columnName);
            if (itemType <= 0)
                return string.Format("No activity field is kept in the column '{0}'.", columnName);

            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetFieldValues, value is DateTime ? 6 : 5);
            request.SetRequestParam(RequestParams_Set_SetFieldValues.objectsIds, objectId.ToString());
            request.SetRequestParam(RequestParams_Set_SetFieldValues.ObjectType, MesaTypesBase.Activity);
            request.SetRequestParam(RequestParams_Set_SetFieldValues.ParentFieldType, 0);
            request.SetRequestParam(RequestParams_Set_SetFieldValues.ItemType, itemType);
            request.SetRequestParam(RequestParams_Set_SetFieldValues.ProductValue, value);
            if (value is DateTime)
            {
                request.SetRequestParam(RequestParams_Set_SetFieldValues.UniversalValue, ((DateTime)value).ToUniversalTime());
            }
            CBResponse response;
            Request(request, out response);
            return string.Empty;
        }
    }
}
