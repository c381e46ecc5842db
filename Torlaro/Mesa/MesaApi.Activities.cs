using System;
using System.Data;
using Torlaro;
using Torlaro.RequestResponseParameters;

namespace Mesa
{
    /// <summary>
    /// Activities of the calendar, task list and home page. Each method returns the error text,
    /// empty on success; the activities come back in activities.
    /// </summary>
    public partial class MesaApi
    {
        /// <summary>
        /// The activities of the given users (comma-separated ids, or "CurrentUser"), subtypes and
        /// priorities (comma-separated, empty for all) starting between the two dates, of every kind
        /// (not only tasks and events). The server's request has no slot for findCompleted; the
        /// calendar itself hides completed activities unless they are to be shown.
        /// </summary>
        public string ActivitiesGet(out DataSet activities, bool findInactive, bool findCompleted, string userIds,
            string subtypes, string priorities, DateTime minStartDate, DateTime maxStartDate)
        {
            activities = null;
            try
            {
                CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.CrmActivitiesGet, RequestParms_Get_ActivitiesGet.NumParms);
                request.SetRequestParam(RequestParms_Get_ActivitiesGet.Find_Inactive, findInactive);
                request.SetRequestParam(RequestParms_Get_ActivitiesGet.OnlyTasksEvents, false);
                request.SetRequestParam(RequestParms_Get_ActivitiesGet.Subtypes, subtypes);
                request.SetRequestParam(RequestParms_Get_ActivitiesGet.Priorities, priorities);
                request.SetRequestParam(RequestParms_Get_ActivitiesGet.UserIds, userIds);
                request.SetRequestParam(RequestParms_Get_ActivitiesGet.minStartDate, minStartDate);
                request.SetRequestParam(RequestParms_Get_ActivitiesGet.maxStartDate, maxStartDate);
                CBResponse response;
                if (Request(request, 1, out response))
                {
                    activities = response.GetRequestParam(0) as DataSet;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// The current user's activities between the two dates, with the details shown beside them.
        /// </summary>
        public string ActivitiesGetMoreInfo(out DataSet activities, DateTime minStartDate, DateTime maxStartDate)
        {
            activities = null;
            try
            {
                CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.CrmActivitiesMoreInfo, RequestParms_Get_ActivitiesGetMoreInfo.NumParms);
                request.SetRequestParam(RequestParms_Get_ActivitiesGetMoreInfo.minStartDate, minStartDate);
                request.SetRequestParam(RequestParms_Get_ActivitiesGetMoreInfo.maxStartDate, maxStartDate);
                CBResponse response;
                if (Request(request, 1, out response))
                {
                    activities = response.GetRequestParam(0) as DataSet;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// The activities of several months at once (the calendar's month views).
        /// </summary>
        public string ActivitiesGetMultiMonthInfo(out DataSet activities, bool findInactive, bool findCompleted, string userIds,
            string subtypes, string priorities, DateTime minStartDate, DateTime maxStartDate)
        {
            activities = null;
            try
            {
                CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.CrmActivitiesMultiMonthInfo, RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.NumParms);
                request.SetRequestParam(RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.FindInactive, findInactive);
                request.SetRequestParam(RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.FindCompleted, findCompleted);
                request.SetRequestParam(RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.UserIds, userIds);
                request.SetRequestParam(RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.Subtypes, subtypes);
                request.SetRequestParam(RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.Priorities, priorities);
                request.SetRequestParam(RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.minStartDate, minStartDate);
                request.SetRequestParam(RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo.maxStartDate, maxStartDate);
                CBResponse response;
                if (Request(request, 1, out response))
                {
                    activities = response.GetRequestParam(0) as DataSet;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Sets the default security of a user's new records per object type (the rows of the
        /// advanced security screen).
        /// </summary>
        public void SetSecurityForUserByType(Guid userId, DataSet securityByType)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetSecurityForUserByType, 2);
            request.SetRequestParam(0, userId);
            request.SetRequestParam(1, securityByType);
            Request(request);
        }
    }
}
