/*
 * Exposes a long list of remote server methods as typed calls on the partial class
 * CBRestRequestManagerBase. Every method follows one path: GetRequest builds a CBAPIRequest from a
 * RequestMethod that names the server method and marks it Get or Set, arguments are appended with
 * Add by position, Request sends it and yields a CBAPIResponse, and HandleResponse receives that
 * response before any slot is read. Results come back from numbered response slots, through an as
 * cast, a MesaUtilsBase parser, or GetArray. Methods with ref or out parameters take their extra
 * values from slots after index 0. The file declares no fields, so no state is shared between
 * calls here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MesaUtilities;
using Mesa;
using System.Data;
using MesaUtilities.EntityFramework;
using MesaUtilities.DataObj;
using Models;
using MesaUtilities.InvoiceModels;
using InvoiceModels = MesaUtilities.InvoiceModels;
using MesaUtilities.TrustTransactions;
using MesaUtilities.VendorModels;
using MesaUtilities.ConsolidatedBillModels;
using MesaUtilities.PracticePacksModels;
using MesaUtilities.RateTableModels;
using MesaUtilities.LicenseModels;

namespace Domain
{
    public partial class CBRestRequestManagerBase
    {
        /// <summary>
        /// Sends the user id and then the isAlias flag, and returns slot 0 cast to O365User. The as
        /// cast yields null instead of throwing when slot 0 holds some other type, so a caller can
        /// get null back even when HandleResponse has returned normally. An omitted isAlias sends
        /// false in position 1.
        /// </summary>
        public O365User O365_GetUser(Guid userId, bool isAlias = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_GetUser", RequestType = RequestType.Get });
            request.Add(userId);
            request.Add(isAlias);
            CBAPIResponse response = Request(request);
            // In every method here HandleResponse is called before any slot is read; moving a read
            // above this call would use the response before HandleResponse has seen it.
            HandleResponse(response);

            return response[0] as O365User;
        }

        /// <summary>
        /// No arguments are added, so the request holds only the method name and the Get type. The
        /// whole collection comes back as one O365Users object in slot 0, and it is null if that
        /// slot holds another type.
        /// </summary>
        public O365Users O365_GetUsers()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_GetUsers", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as O365Users;
        }

        /// <summary>
        /// Set request with the user object first, then isAlias, then isSystemAdmin; a caller
        /// passing only the user sends false for both flags. The returned O365User is read from
        /// slot 0 of the response, not from the argument, so use the return value to see what the
        /// server sent back.
        /// </summary>
        public O365User O365_SetUser(O365User o365User, bool isAlias = false, bool isSystemAdmin = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_SetUser", RequestType = RequestType.Set });
            request.Add(o365User);
            request.Add(isAlias);
            request.Add(isSystemAdmin);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as O365User;
        }

        /// <summary>
        /// Same argument shape as O365_SetUser, a user then two flags, but sent to the server
        /// method O365_SetUserInfo. Only position matters in the request, so the flags named
        /// forAlias and forSystemAdmin land where isAlias and isSystemAdmin do in the other call.
        /// </summary>
        public O365User O365_SetUserInfo(O365User o365User, bool forAlias = false, bool forSystemAdmin = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_SetUserInfo", RequestType = RequestType.Set });
            request.Add(o365User);
            request.Add(forAlias);
            request.Add(forSystemAdmin);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as O365User;
        }

        /// <summary>
        /// Sends only the user object. The alias and system-admin flags used by the other O365
        /// setters are not part of this request, and slot 0 is cast back to O365User.
        /// </summary>
        public O365User O365_SetUserSubscription(O365User o365User)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_SetUserSubscription", RequestType = RequestType.Set });
            request.Add(o365User);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as O365User;
        }

        /// <summary>
        /// Takes the user as a Guid rather than an O365User object. The string result is slot 0 run
        /// through MesaUtilsBase.ParseString with false as its second argument, the same call every
        /// string-returning method in this file uses.
        /// </summary>
        public string O365_ExpireUserAuthentication(Guid o365User)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_ExpireUserAuthentication", RequestType = RequestType.Set });
            request.Add(o365User);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends the id and both flags in the same positions as O365_SetUser: id at 0, forAlias at
        /// 1, forSystemAdmin at 2. Both flags default to false when omitted, and the returned
        /// string is slot 0 through ParseString.
        /// </summary>
        public string O365_DeleteUser(Guid o365User, bool forAlias = false, bool forSystemAdmin = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_DeleteUser", RequestType = RequestType.Set });
            request.Add(o365User);
            request.Add(forAlias);
            request.Add(forSystemAdmin);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Reads slot 0 as an Activity_O365Event array with GetArray and turns a null array into a
        /// new empty list. Callers can therefore always enumerate the result without a null check;
        /// a response with no array in slot 0 gives a list with Count 0.
        /// </summary>
        public List<Activity_O365Event> O365_GetEventsByActivityId(Guid activityId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_GetEventsByActivityId", RequestType = RequestType.Get });
            request.Add(activityId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            Activity_O365Event[] results = response.GetArray<Activity_O365Event>(0);
            return results == null ? new List<Activity_O365Event>() : results.ToList();
        }

        /// <summary>
        /// Looks the activity up by two keys sent in order, the user Guid then the event id string,
        /// and converts slot 0 with MesaUtilsBase.ParseGuid.
        /// </summary>
        public Guid O365_GetActivityIdByEventId(Guid userId, string eventId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_GetActivityIdByEventId", RequestType = RequestType.Get });
            request.Add(userId);
            request.Add(eventId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Void Set call: nothing is read from the response, so the only outcome the caller sees is
        /// whatever HandleResponse does with it.
        /// </summary>
        public void O365_Delete_ActivityO365Events_ByActivityId(Guid activityId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_Delete_ActivityO365Events_ByActivityId", RequestType = RequestType.Set });
            request.Add(activityId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Deletes by the string event id alone. The ByActivityId and ByUserId variants beside it
        /// take Guids, so the overload of intent is carried by the server method name, not by
        /// argument type.
        /// </summary>
        public void O365_Delete_ActivityO365Events_ByEventId(string eventId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_Delete_ActivityO365Events_ByEventId", RequestType = RequestType.Set });
            request.Add(eventId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// One Guid argument. As with the other delete calls here, no count or confirmation is read
        /// back from the response.
        /// </summary>
        public void O365_Delete_ActivityO365Events_ByUserId(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_Delete_ActivityO365Events_ByUserId", RequestType = RequestType.Set });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The four values go out as activity id, user id, event id, change key. The two Guids sit
        /// next to each other, as do the two strings, so swapping same-typed arguments at a call
        /// site still compiles but sends each value in the other's position.
        /// </summary>
        public void O365_Insert_ActivityO365Event(Guid activityId, Guid userId, string eventId, string changeKey)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_Insert_ActivityO365Event", RequestType = RequestType.Set });
            request.Add(activityId);
            request.Add(userId);
            request.Add(eventId);
            request.Add(changeKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Identifies the row only by the event id string and sends the new change key after it;
        /// unlike O365_Insert_ActivityO365Event, no activity or user id is part of the request.
        /// </summary>
        public void O365_Update_ActivityO365Event(string eventId, string changeKey)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_Update_ActivityO365Event", RequestType = RequestType.Set });
            request.Add(eventId);
            request.Add(changeKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The whole O365Notifications object travels as the single argument, and nothing is read
        /// back.
        /// </summary>
        public void O365_ProcessEvents(O365Notifications notifications)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_ProcessEvents", RequestType = RequestType.Set });
            request.Add(notifications);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// startDate is nullable and is added as given, so a null date still takes position 1 and
        /// keeps subTypes in position 2. The count comes from slot 0 through ParseInteger.
        /// </summary>
        public int O365_ActivitySyncCount(Guid userId, DateTime? startDate, int subTypes)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_ActivitySyncCount", RequestType = RequestType.Get });
            request.Add(userId);
            request.Add(startDate);
            request.Add(subTypes);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Returns GetArray's result directly. Unlike O365_GetEventsByActivityId there is no
        /// null-to-empty step, so any null that GetArray gives reaches the caller unchanged.
        /// </summary>
        public CBKeyValuePair[] O365_GetResyncNumbers()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_GetResyncNumbers", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        /// <summary>
        /// The time zone id is passed as a plain string; no parsing or lookup happens on this side.
        /// </summary>
        public void O365_SetTimeZone(string timeZoneId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_SetTimeZone", RequestType = RequestType.Set });
            request.Add(timeZoneId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Takes and returns nothing; the request is only the method name with the Set type.
        /// </summary>
        public void O365_RenewSubscriptionAllNoWait()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_RenewSubscriptionAllNoWait", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// No arguments; slot 0 is cast to NetDocumentsSettings and is null if it holds another
        /// type.
        /// </summary>
        public NetDocumentsSettings NetDocuments_GetSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "NetDocuments_GetSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as NetDocumentsSettings;
        }

        /// <summary>
        /// All three ref values are both sent and replaced. They go out as settings, status, errMsg
        /// in positions 0, 1, 2 and are read back from slots 0, 1, 2 in the same order; for example
        /// the caller's status is sent at position 1 and the new status is taken from slot 1.
        /// settings becomes null if slot 0 holds another type.
        /// </summary>
        public void NetDocuments_GetAccessToken(ref NetDocumentsSettings settings, ref string status, ref string errMsg)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "NetDocuments_GetAccessToken", RequestType = RequestType.Get });
            request.Add(settings);
            request.Add(status);
            request.Add(errMsg);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            settings = response[0] as NetDocumentsSettings;
            status = MesaUtilsBase.ParseString(response[1], false);
            errMsg = MesaUtilsBase.ParseString(response[2], false);
        }

        /// <summary>
        /// The bool connect is the only argument; the settings that come back in slot 0 are
        /// returned, not any local object.
        /// </summary>
        public NetDocumentsSettings NetDocuments_Connect(bool connect)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "NetDocuments_Connect", RequestType = RequestType.Set });
            request.Add(connect);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as NetDocumentsSettings;
        }

        /// <summary>
        /// Sends the settings object and returns slot 0 cast to NetDocumentsSettings.
        /// NetDocuments_SetOptions below has the same shape and differs only in the server method
        /// named.
        /// </summary>
        public NetDocumentsSettings NetDocuments_Authorize(NetDocumentsSettings settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "NetDocuments_Authorize", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as NetDocumentsSettings;
        }

        /// <summary>
        /// Same request and response layout as NetDocuments_Authorize; the caller should use the
        /// returned settings, since the argument is not reassigned here.
        /// </summary>
        public NetDocumentsSettings NetDocuments_SetOptions(NetDocumentsSettings settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "NetDocuments_SetOptions", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as NetDocumentsSettings;
        }

        /// <summary>
        /// No arguments and no result read; the outcome is left to HandleResponse.
        /// </summary>
        public void NetDocuments_Deauthorize()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "NetDocuments_Deauthorize", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// errMessage is sent first and clientVal second, with clientVal defaulting to an empty
        /// string. On return the slots do not mirror the argument order: the lookup table is slot 0
        /// and the message is slot 1, so errMessage goes out at position 0 but comes back from slot
        /// 1.
        /// </summary>
        public NetDocumentsLookupTable NetDocuments_GetList(ref string errMessage, string clientVal = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "NetDocuments_GetList", RequestType = RequestType.Get });
            request.Add(errMessage);
            request.Add(clientVal);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The message is read before the table is cast, but both come from the same response,
            // so the order of these two lines does not change either value.
            errMessage = MesaUtilsBase.ParseString(response[1], false);
            return response[0] as NetDocumentsLookupTable;
        }

        /// <summary>
        /// repositoryId, success and errMessage go out in positions 0 to 2. On return success is
        /// parsed from slot 1 with ParseBoolean, errMessage from slot 2, and the cabinet pairs come
        /// from slot 0. The array is returned as GetArray gives it, with no null-to-empty step.
        /// </summary>
        public CBKeyValuePair[] NetDocuments_Cabinets(string repositoryId, ref bool success, ref string errMessage)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "NetDocuments_Cabinets", RequestType = RequestType.Get });
            request.Add(repositoryId);
            request.Add(success);
            request.Add(errMessage);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            success = MesaUtilsBase.ParseBoolean(response[1]);
            errMessage = MesaUtilsBase.ParseString(response[2], false);
            return response.GetArray<CBKeyValuePair>(0);
        }

        /// <summary>
        /// Same slot layout as NetDocuments_Cabinets: result array in slot 0, success in slot 1,
        /// message in slot 2. The request is keyed by cabinetId and the array holds
        /// NetDocumentsCustomAttribute items.
        /// </summary>
        public NetDocumentsCustomAttribute[] NetDocuments_Attributes(string cabinetId, ref bool success, ref string errMessage)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "NetDocuments_Attributes", RequestType = RequestType.Get });
            request.Add(cabinetId);
            request.Add(success);
            request.Add(errMessage);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            success = MesaUtilsBase.ParseBoolean(response[1]);
            errMessage = MesaUtilsBase.ParseString(response[2], false);
            return response.GetArray<NetDocumentsCustomAttribute>(0);
        }

        /// <summary>
        /// objectType and objectId name the object, and success goes out at position 2 with the
        /// caller's current value. On return success is replaced from slot 1, while the string
        /// result is slot 0.
        /// </summary>
        public string NetDocuments_CreateWorkspace(int objectType, Guid objectId, ref bool success)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "NetDocuments_CreateWorkspace", RequestType = RequestType.Set });
            request.Add(objectType);
            request.Add(objectId);
            request.Add(success);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            success = MesaUtilsBase.ParseBoolean(response[1]);
            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Five values go out in order: objectType, objectId, success, parentId, childId, the three
        /// ref values carrying whatever the caller held. Four come back: the string result from
        /// slot 0, success from slot 1, parentId from slot 2, childId from slot 3.
        /// </summary>
        public string NetDocuments_GetWorkspace(int objectType, Guid objectId, ref bool success, ref string parentId, ref string childId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "NetDocuments_GetWorkspace", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(objectId);
            request.Add(success);
            request.Add(parentId);
            request.Add(childId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            success = MesaUtilsBase.ParseBoolean(response[1]);
            parentId = MesaUtilsBase.ParseString(response[2], false);
            childId = MesaUtilsBase.ParseString(response[3], false);
            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Nothing is sent but the method name; the Guid returned is slot 0 through ParseGuid.
        /// </summary>
        public Guid NetDocuments_SyncAll()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "NetDocuments_SyncAll", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// From here on, server method names carry a Get_ or Set_ prefix that pairs with
        /// RequestType.Get or RequestType.Set on the same line; keep the two in step when adding a
        /// method. Slot 0 is cast to QuickBooksSettings.
        /// </summary>
        public QuickBooksSettings GetQuickBooksSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetQuickBooksSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as QuickBooksSettings;
        }

        /// <summary>
        /// Void Set call with no arguments; nothing is read from the response.
        /// </summary>
        public void QBTest()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_QBTest", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// No arguments; slot 0 is turned into a bool with ParseBoolean.
        /// </summary>
        public bool IsValidQuickbooks()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_IsValidQuickbooks", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Same shape as IsValidQuickbooks, differing only in the server method named.
        /// </summary>
        public bool QuickbooksVerifyAuthorization()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_QuickbooksVerifyAuthorization", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// trustAccount is sent, then replaced by slot 1 cast to TrustAccount, while the int result
        /// is slot 0. If slot 1 holds another type, the caller's variable becomes null even though
        /// it was non-null before the call.
        /// </summary>
        public int SaveTrustAccountDetails(ref TrustAccount trustAccount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveTrustAccountDetails", RequestType = RequestType.Set });
            request.Add(trustAccount);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            trustAccount = response[1] as TrustAccount;
            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// The account is named by an int id here, and success or failure comes back as a bool
        /// parsed from slot 0.
        /// </summary>
        public bool DeleteTrustAccount(int trustAccountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteTrustAccount", RequestType = RequestType.Set });
            request.Add(trustAccountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends trustId, matterId and isRetainer in that order; nothing is read back.
        /// </summary>
        public void SaveDefaultTrustAccountForAutoPayment(int trustId, Guid matterId, bool isRetainer)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveDefaultTrustAccountForAutoPayment", RequestType = RequestType.Set });
            request.Add(trustId);
            request.Add(matterId);
            request.Add(isRetainer);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Defaults are trustId -1, withBalance true and trustIdList null. All four Add calls run
        /// unconditionally, so an omitted list still occupies position 3 as null rather than
        /// shortening the request. A null array in slot 0 becomes an empty list.
        /// </summary>
        public List<TrustAccount> GetTrustAccounts(Guid matterId, int trustId = -1, bool withBalance = true, int[] trustIdList = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTrustAccounts", RequestType = RequestType.Get });
            request.Add(matterId);
            request.Add(trustId);
            request.Add(withBalance);
            request.Add(trustIdList);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            TrustAccount[] results = response.GetArray<TrustAccount>(0);
            return results == null ? new List<TrustAccount>() : results.ToList();
        }

        /// <summary>
        /// withBalance defaults to false here but to true in GetTrustAccounts, so two calls that
        /// both omit the flag send different values. A null array in slot 0 again becomes an empty
        /// list.
        /// </summary>
        public List<TrustAccount> GetTrustAccountsForMatters(Guid[] matterIds, bool withBalance = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTrustAccountsForMatters", RequestType = RequestType.Get });
            request.Add(matterIds);
            request.Add(withBalance);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            TrustAccount[] results = response.GetArray<TrustAccount>(0);
            return results == null ? new List<TrustAccount>() : results.ToList();
        }

        /// <summary>
        /// All seventeen parameters are added in declaration order, including the two ref values,
        /// so recordsetID and rowCount go out with the caller's current values at positions 0 and
        /// 6. Afterwards recordsetID is replaced from slot 1 and rowCount from slot 2; the DataSet
        /// is slot 0 and is null if that slot holds another type.
        /// </summary>
        public DataSet Get_Recordset(ref Guid recordsetID, Guid objectID, int objectType, string itemList, int startRow, int pageSize, ref int rowCount, Guid relatedTo, string parentChain, string fromLinked, Guid filterID, Guid filterID2, DateTime startDate, DateTime endDate, int activeStatus, string sortByArgs, string sortOrderArgs)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_Recordset", RequestType = RequestType.Get });
            request.Add(recordsetID);
            request.Add(objectID);
            request.Add(objectType);
            request.Add(itemList);
            request.Add(startRow);
            request.Add(pageSize);
            request.Add(rowCount);
            request.Add(relatedTo);
            request.Add(parentChain);
            request.Add(fromLinked);
            request.Add(filterID);
            request.Add(filterID2);
            request.Add(startDate);
            request.Add(endDate);
            request.Add(activeStatus);
            request.Add(sortByArgs);
            request.Add(sortOrderArgs);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Both ref values are overwritten before the DataSet is returned, so the caller sees
            // the new id and count even if the DataSet cast gives null.
            recordsetID = MesaUtilsBase.ParseGuid(response[1]);
            rowCount = MesaUtilsBase.ParseInteger(response[2]);
            return response[0] as DataSet;
        }

        /// <summary>
        /// resultsId is sent first and then replaced by the Guid in slot 0. The method itself
        /// returns nothing, so the new id reaches the caller only through the ref parameter.
        /// </summary>
        public void SortItemListMulti(ref Guid resultsId, int objectType, CBKeyValuePairCollection sortByAndOrderArgs)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SortItemListMulti", RequestType = RequestType.Set });
            request.Add(resultsId);
            request.Add(objectType);
            request.Add(sortByAndOrderArgs);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            resultsId = MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Sends type, name, user id, object id and subtype in that order. currUserId and mesaObjId
        /// are adjacent Guids, so swapping them at a call site compiles but sends each in the
        /// other's position. The returned Guid is slot 0 through ParseGuid.
        /// </summary>
        public Guid MesaObjectInsertUpdate(int mesaObjType, string mesaObjName, Guid currUserId, Guid mesaObjId, int subType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MesaObjectInsertUpdate", RequestType = RequestType.Set });
            request.Add(mesaObjType);
            request.Add(mesaObjName);
            request.Add(currUserId);
            request.Add(mesaObjId);
            request.Add(subType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// dsChangesXML is passed as one string, so any XML is built by the caller; the reply is
        /// slot 0 as a string.
        /// </summary>
        public string Set_SaveObjectForOutlook(Guid objectId, int objectType, string dsChangesXML)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveObjectForOutlook", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(objectType);
            request.Add(dsChangesXML);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends only the session id; the bool is parsed from slot 0.
        /// </summary>
        public bool CheckIsValidSession(Guid sessionId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckIsValidSession", RequestType = RequestType.Get });
            request.Add(sessionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// rowCount is an out parameter, so unlike Get_Recordset it is not sent: only searchId and
        /// partition go out. rowCount is assigned from slot 1 before the Guid in slot 0 is
        /// returned, which C# requires on every normal return.
        /// </summary>
        public Guid FilterResultsByPartition(Guid searchId, int partition, out int rowCount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FilterResultsByPartition", RequestType = RequestType.Get });
            request.Add(searchId);
            request.Add(partition);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            rowCount = MesaUtilsBase.ParseInteger(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Same out rowCount layout as FilterResultsByPartition, Guid in slot 0 and count in slot
        /// 1; the search string goes before the filter object.
        /// </summary>
        public Guid performActivitySearch(string searchString, CalendarFilterInfo filter, out int rowCount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_performActivitySearch", RequestType = RequestType.Get });
            request.Add(searchString);
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            rowCount = MesaUtilsBase.ParseInteger(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Only the filter object is sent; the new Guid is slot 0 and the count is slot 1.
        /// </summary>
        public Guid FilterActivityList(CalendarFilterInfo filter, out int rowCount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FilterActivityList", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            rowCount = MesaUtilsBase.ParseInteger(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Identical request and response shape to FilterActivityList, with a different server
        /// method named.
        /// </summary>
        public Guid ActivitySearch(CalendarFilterInfo filter, out int rowCount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ActivitySearch", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            rowCount = MesaUtilsBase.ParseInteger(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Returns slot 0 as an untyped object array, so callers must know what each element holds;
        /// there is no null-to-empty step.
        /// </summary>
        public object[] GetActivityCountWithRange(Guid resultsId, string args)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetActivityCountWithRange", RequestType = RequestType.Get });
            request.Add(resultsId);
            request.Add(args);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<object>(0);
        }

        /// <summary>
        /// One Guid argument; slot 0 is cast to ActivityCompleteModel and is null if it holds
        /// another type.
        /// </summary>
        public ActivityCompleteModel GetActivityCompletionSettings(Guid activityId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetActivityCompletionSettings", RequestType = RequestType.Get });
            request.Add(activityId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ActivityCompleteModel;
        }

        /// <summary>
        /// nextGenerate is nullable while userNextGenerate is not. Both are added after objectType,
        /// so a null nextGenerate still sits at position 2 and keeps userNextGenerate at position
        /// 3. The new Guid is slot 0.
        /// </summary>
        public Guid GenerateMemorizedObject(Guid objectid, int objectType, DateTime? nextGenerate, DateTime userNextGenerate, string description, bool applyDescription)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_GenerateMemorizedObject", RequestType = RequestType.Set });
            request.Add(objectid);
            request.Add(objectType);
            request.Add(nextGenerate);
            request.Add(userNextGenerate);
            request.Add(description);
            request.Add(applyDescription);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Returns the subtype as a string parsed from slot 0, whereas GetObjectType returns an
        /// int.
        /// </summary>
        public string GetObjectSubtype(Guid objectid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectSubtype", RequestType = RequestType.Get });
            request.Add(objectid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Returns an array from slot 0, passed through without a null-to-empty step.
        /// </summary>
        public CBReminder[] GetReminders(Guid objectid, int subType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReminders", RequestType = RequestType.Get });
            request.Add(objectid);
            request.Add(subType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBReminder>(0);
        }

        /// <summary>
        /// Takes the same two arguments as GetReminders but returns a single CBReminder cast from
        /// slot 0.
        /// </summary>
        public CBReminder GetReminder(Guid activityid, int subType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReminder", RequestType = RequestType.Get });
            request.Add(activityid);
            request.Add(subType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBReminder;
        }

        /// <summary>
        /// Sends the activity id and the whole reminder array as one argument at position 1;
        /// nothing is read back.
        /// </summary>
        public void SetReminder(Guid activityId, CBReminder[] cbReminders)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetReminder", RequestType = RequestType.Set });
            request.Add(activityId);
            request.Add(cbReminders);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The object type comes back as an int from slot 0 through ParseInteger.
        /// </summary>
        public int GetObjectType(Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectType", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Seven values go out, ending with the viewType enum. startIndex and pageSize are adjacent
        /// ints, so swapping them at a call site compiles unnoticed.
        /// </summary>
        public ListItem[] GetItemPage(Guid resultsId, int objectType, int startIndex, int pageSize, Guid parentId, int customViewId, TabularViewType viewType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetItemPage", RequestType = RequestType.Get });
            request.Add(resultsId);
            request.Add(objectType);
            request.Add(startIndex);
            request.Add(pageSize);
            request.Add(parentId);
            request.Add(customViewId);
            request.Add(viewType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ListItem>(0);
        }

        /// <summary>
        /// The CBObjectInfo travels as one argument, and slot 0 is cast to CBObjectForm.
        /// </summary>
        public CBObjectForm GetObjectForm(CBObjectInfo objectInfo)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectForm", RequestType = RequestType.Get });
            request.Add(objectInfo);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBObjectForm;
        }

        /// <summary>
        /// Five SaveObject overloads share the server name Set_SaveObject but send different
        /// argument lists; this one sends a single CBKeyValuePair, three values in all. Which list
        /// the server receives depends only on the overload the compiler picks at the call site.
        /// </summary>
        public CBObjectData SaveObject(Guid objectId, int objectType, CBKeyValuePair fieldChange)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveObject", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(objectType);
            request.Add(fieldChange);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBObjectData;
        }

        /// <summary>
        /// Five values: id, type, the change array, onlyValidate and isSaveBeforeVoid, with both
        /// flags sent as false when omitted.
        /// </summary>
        public CBObjectData SaveObject(Guid objectId, int objectType, CBKeyValuePair[] fieldChanges, bool onlyValidate = false, bool isSaveBeforeVoid = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveObject", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(objectType);
            request.Add(fieldChanges);
            request.Add(onlyValidate);
            request.Add(isSaveBeforeVoid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBObjectData;
        }

        /// <summary>
        /// Sends objectType before objectid, the reverse of the SaveObject overloads; slot 0 is
        /// cast to ObjectListResult.
        /// </summary>
        public ObjectListResult GetCBObjectDataWithFields(int objectType, Guid objectid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCBObjectDataWithFields", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(objectid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ObjectListResult;
        }

        /// <summary>
        /// pausedCalculationId is an int at position 2, before fieldChanges; the next overload uses
        /// the same position for a Guid. A call passing an int picks this overload, a call passing
        /// a Guid picks the next.
        /// </summary>
        public CBObjectData SaveObject(Guid objectId, int objectType, int pausedCalculationId, CBKeyValuePair[] fieldChanges, bool onlyValidate = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveObject", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(objectType);
            request.Add(pausedCalculationId);
            request.Add(fieldChanges);
            request.Add(onlyValidate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBObjectData;
        }

        /// <summary>
        /// Same five-value layout as the int overload, with a Guid results id at position 2.
        /// </summary>
        public CBObjectData SaveObject(Guid objectId, int objectType, Guid pausedCalculationResultsId, CBKeyValuePair[] fieldChanges, bool onlyValidate = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveObject", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(objectType);
            request.Add(pausedCalculationResultsId);
            request.Add(fieldChanges);
            request.Add(onlyValidate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBObjectData;
        }

        /// <summary>
        /// Sends eight values in declaration order. Both paused-calculation parameters are nullable
        /// and always added, so omitting them sends nulls at positions 3 and 4 rather than
        /// shortening the list.
        /// </summary>
        public CBObjectData SaveObject(CBObjectInfo objectInfo, CBKeyValuePairCollection fieldChanges, bool checkRequiredFields = false, int? pausedCalculationId = null, Guid? pausedCalculationResultsId = null, bool onlyValidate = false, bool isReversingPayment = false, bool isSaveBeforeVoid = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveObject", RequestType = RequestType.Set });
            request.Add(objectInfo);
            request.Add(fieldChanges);
            request.Add(checkRequiredFields);
            request.Add(pausedCalculationId);
            request.Add(pausedCalculationResultsId);
            request.Add(onlyValidate);
            request.Add(isReversingPayment);
            request.Add(isSaveBeforeVoid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBObjectData;
        }

        /// <summary>
        /// Three values, with the bool preserveRates last; nothing is read back.
        /// </summary>
        public void UpdateTimeEntryRatesOnMove(Guid resultsId, Guid billableObjectId, bool preserveRates)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateTimeEntryRatesOnMove", RequestType = RequestType.Set });
            request.Add(resultsId);
            request.Add(billableObjectId);
            request.Add(preserveRates);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// rateType is a BillingRateTypes enum added directly between the two Guids.
        /// </summary>
        public void UpdateTimeEntryRateSource(Guid entryId, BillingRateTypes rateType, Guid sourceRateTableId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateTimeEntryRateSource", RequestType = RequestType.Set });
            request.Add(entryId);
            request.Add(rateType);
            request.Add(sourceRateTableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Fourteen values are added in declaration order; o365SyncError is out and is not sent.
        /// When omitted, timezone and utcOffset go out as the literal defaults shown, and
        /// organizerId as null. The out string is filled from slot 1 and the saved data is slot 0.
        /// </summary>
        public CBObjectData SaveActivity(Guid activityId, int activityClass, CBKeyValuePairCollection fieldChanges, CBKeyValuePairCollection toSchedule, CBKeyValuePairCollection toUnschedule, out string o365SyncError, string timezone = "Central Standard Time", int utcOffset = -5, RecurrenceSettings recurringInfo = null, CBActivity eventInfo = null, bool resyncO365 = false, Guid? organizerId = null, bool saveAsOrganizer = false, bool processO365 = true, bool checkRequiredFields = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveActivity", RequestType = RequestType.Set });
            request.Add(activityId);
            request.Add(activityClass);
            request.Add(fieldChanges);
            request.Add(toSchedule);
            request.Add(toUnschedule);
            request.Add(timezone);
            request.Add(utcOffset);
            request.Add(recurringInfo);
            request.Add(eventInfo);
            request.Add(resyncO365);
            request.Add(organizerId);
            request.Add(saveAsOrganizer);
            request.Add(processO365);
            request.Add(checkRequiredFields);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Assigned before the return so the out parameter is set on every normal return, even
            // when the slot 0 cast gives null.
            o365SyncError = MesaUtilsBase.ParseString(response[1], false);
            return response[0] as CBObjectData;
        }

        /// <summary>
        /// The recurrence settings object is the only argument; nothing is read back.
        /// </summary>
        public void SetRecurrence(RecurrenceSettings settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetRecurrence", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Returns an array from slot 0 without a null-to-empty step.
        /// </summary>
        public UnpostedFund[] GetAvailableUnpostedFunds(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAvailableUnpostedFunds", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<UnpostedFund>(0);
        }

        /// <summary>
        /// One invoice id in, slot 0 cast to InterestHistoryData out.
        /// </summary>
        public InterestHistoryData GetInterestHistory(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInterestHistory", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as InterestHistoryData;
        }

        /// <summary>
        /// Ten values go out in declaration order. paymentDate is a nullable DateTime while
        /// asOfDate is a string; applyOldestToNewest defaults to true and the array arguments to
        /// null, all still sent in place.
        /// </summary>
        public void ARSweepApplyFunds(Guid[] billableIds, bool autoApplyPayments, Guid statusId, DateTime? paymentDate = null, string paymentDescription = "", bool applyOldestToNewest = true, PrepaidBalance[] paymentsToApply = null, ApplyTrustModel[] trustsToApply = null, int[] accountIds = null, string asOfDate = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ARSweepApplyFunds", RequestType = RequestType.Set });
            request.Add(billableIds);
            request.Add(autoApplyPayments);
            request.Add(statusId);
            request.Add(paymentDate);
            request.Add(paymentDescription);
            request.Add(applyOldestToNewest);
            request.Add(paymentsToApply);
            request.Add(trustsToApply);
            request.Add(accountIds);
            request.Add(asOfDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends nine values; PostInvoicesWait below sends the same nine in the same order and
        /// differs only in the server method named, so the two are chosen by name, not by
        /// parameters.
        /// </summary>
        public string PostInvoices(Guid[] invoiceIds, Guid[] consolidatedIds = null, bool autoApplyPayments = true, string status = "", DateTime? issueDate = null, Guid[] fundIds = null, Guid? statusId = null, PrepaidBalance[] paymentsToApply = null, ApplyTrustModel[] trustsToApply = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_PostInvoices", RequestType = RequestType.Set });
            request.Add(invoiceIds);
            request.Add(consolidatedIds);
            request.Add(autoApplyPayments);
            request.Add(status);
            request.Add(issueDate);
            request.Add(fundIds);
            request.Add(statusId);
            request.Add(paymentsToApply);
            request.Add(trustsToApply);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Same argument list and string result from slot 0 as PostInvoices, sent to
        /// Set_PostInvoicesWait.
        /// </summary>
        public string PostInvoicesWait(Guid[] invoiceIds, Guid[] consolidatedIds = null, bool autoApplyPayments = true, string status = "", DateTime? issueDate = null, Guid[] fundIds = null, Guid? statusId = null, PrepaidBalance[] paymentsToApply = null, ApplyTrustModel[] trustsToApply = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_PostInvoicesWait", RequestType = RequestType.Set });
            request.Add(invoiceIds);
            request.Add(consolidatedIds);
            request.Add(autoApplyPayments);
            request.Add(status);
            request.Add(issueDate);
            request.Add(fundIds);
            request.Add(statusId);
            request.Add(paymentsToApply);
            request.Add(trustsToApply);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Four values out; the string array in slot 0 becomes a list, empty when the array is
        /// null.
        /// </summary>
        public List<string> UnpostInvoices(Guid[] invoiceIds, Guid? consolidatedBillId = null, bool recalculateInterest = false, bool leavePaymentsOnPreBill = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UnpostInvoices", RequestType = RequestType.Set });
            request.Add(invoiceIds);
            request.Add(consolidatedBillId);
            request.Add(recalculateInterest);
            request.Add(leavePaymentsOnPreBill);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            string[] results = response.GetArray<string>(0);
            return results == null ? new List<string>() : results.ToList();
        }

        /// <summary>
        /// parentId defaults to null and getClientPortalCopy to false, both still sent; slot 0 is
        /// cast to CBFileInfo.
        /// </summary>
        public CBFileInfo GetAttachmentInfo(string attachmentId, string parentId = null, bool getClientPortalCopy = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAttachmentInfo", RequestType = RequestType.Get });
            request.Add(attachmentId);
            request.Add(parentId);
            request.Add(getClientPortalCopy);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBFileInfo;
        }

        /// <summary>
        /// The attachment is picked by email id and an int index; slot 0 is cast to CBFileInfo.
        /// </summary>
        public CBFileInfo GetMailAttachmentInfo(string emailId, int index)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMailAttachmentInfo", RequestType = RequestType.Get });
            request.Add(emailId);
            request.Add(index);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBFileInfo;
        }

        /// <summary>
        /// No arguments; slot 0 is cast to CBNavBar.
        /// </summary>
        public CBNavBar GetNavigationBar()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNavigationBar", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBNavBar;
        }

        /// <summary>
        /// No arguments; slot 0 is cast to NavBarActionList.
        /// </summary>
        public NavBarActionList GetActionList()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetActionList", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as NavBarActionList;
        }

        /// <summary>
        /// Two ints go out, billable type then field id; the int result is slot 0.
        /// </summary>
        public int GetClientObjectType(int billableObjectType, int clientFieldId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetClientObjectType", RequestType = RequestType.Get });
            request.Add(billableObjectType);
            request.Add(clientFieldId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// The IconType enum is added directly after objectType; the string result is slot 0
        /// through ParseString.
        /// </summary>
        public string GetIconBase64(int objectType, IconType type)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetIconBase64", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(type);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// date and dateUtc are both strings and adjacent, so their order at the call site matters;
        /// the int result is slot 0.
        /// </summary>
        public int GetClosestActivity(Guid resultSetId, string date, string dateUtc)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetClosestActivity", RequestType = RequestType.Get });
            request.Add(resultSetId);
            request.Add(date);
            request.Add(dateUtc);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Returns slot 0 as a raw object with no cast or parse, so its runtime type is whatever
        /// the response holds in that slot.
        /// </summary>
        public object GetFieldValue(Guid objectId, int objectType, int itemType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFieldValue", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(objectType);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0];
        }

        /// <summary>
        /// One key string out, an array from slot 0 back with no null-to-empty step.
        /// </summary>
        public CBKeyValuePair[] GetServerRegistryValues(string key)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetServerRegistryValues", RequestType = RequestType.Get });
            request.Add(key);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        /// <summary>
        /// key then subkey are sent; the result is a ServerRegistrySetting array from slot 0.
        /// </summary>
        public ServerRegistrySetting[] GetServerRegistryValuesAllUsers(string key, string subkey)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetServerRegistryValuesAllUsers", RequestType = RequestType.Get });
            request.Add(key);
            request.Add(subkey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ServerRegistrySetting>(0);
        }

        /// <summary>
        /// key is a nullable Guid, so null is a value the caller may send at position 0.
        /// </summary>
        public string GetObjectSetting(Guid? key, string objectkey, string objectsubkey)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectSetting", RequestType = RequestType.Get });
            request.Add(key);
            request.Add(objectkey);
            request.Add(objectsubkey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Same three-value request as GetObjectSetting, with a nullable object id first; the
        /// string result is slot 0.
        /// </summary>
        public string GetObjectThenSystemSetting(Guid? objectId, string objectKey, string objectSubKey)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectThenSystemSetting", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(objectKey);
            request.Add(objectSubKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// The whole List of ids is one argument; the result is one CBKeyValuePairCollection from
        /// slot 0 rather than an array.
        /// </summary>
        public CBKeyValuePairCollection GetMultipleObjectThenSystemSetting(List<Guid> objectIds, string objectKey, string objectSubKey)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMultipleObjectThenSystemSetting", RequestType = RequestType.Get });
            request.Add(objectIds);
            request.Add(objectKey);
            request.Add(objectSubKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBKeyValuePairCollection;
        }

        /// <summary>
        /// objectSubKey defaults to null and is still sent at position 1.
        /// </summary>
        public bool ObjectSettingExists(string objectKey, string objectSubKey = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ObjectSettingExists", RequestType = RequestType.Get });
            request.Add(objectKey);
            request.Add(objectSubKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Same key and optional subkey as ObjectSettingExists, sent to a Set method with nothing
        /// read back.
        /// </summary>
        public void DeleteObjectSettingsByKey(string objectKey, string objectSubKey = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteObjectSettingsByKey", RequestType = RequestType.Set });
            request.Add(objectKey);
            request.Add(objectSubKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// data is typed object, so any value can be passed at position 3; usedefault defaults to
        /// false.
        /// </summary>
        public void SetObjectSetting(Guid? key, string objectkey, string objectsubkey, object data, bool usedefault = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetObjectSetting", RequestType = RequestType.Set });
            request.Add(key);
            request.Add(objectkey);
            request.Add(objectsubkey);
            request.Add(data);
            request.Add(usedefault);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the distribution Guid and the int id; nothing is read back.
        /// </summary>
        public void SetUnallocatedIdForBillingPaymentDistribution(Guid distributionId, int unallocatedId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetUnallocatedIdForBillingPaymentDistribution", RequestType = RequestType.Set });
            request.Add(distributionId);
            request.Add(unallocatedId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Same two-value request as the billing variant above, differing only in the server method
        /// named.
        /// </summary>
        public void SetUnallocatedIdForVendorBillPaymentDistribution(Guid distributionId, int unallocatedId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetUnallocatedIdForVendorBillPaymentDistribution", RequestType = RequestType.Set });
            request.Add(distributionId);
            request.Add(unallocatedId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// When omitted, subtype goes out as -1 and pageSize as 0; the result array from slot 0 has
        /// no null-to-empty step.
        /// </summary>
        public ListItem[] GetSuggestions(int objectType, string text, int subtype = -1, int pageSize = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSuggestions", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(text);
            request.Add(subtype);
            request.Add(pageSize);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ListItem>(0);
        }

        /// <summary>
        /// The int object type goes out and the table name comes back as a string from slot 0.
        /// </summary>
        public string ObjectGetTableName(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ObjectGetTableName", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// No arguments; a null array in slot 0 becomes an empty list.
        /// </summary>
        public List<CBKeyValuePair> GetObjectTypesForDropDown()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectTypesForDropDown", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            CBKeyValuePair[] results = response.GetArray<CBKeyValuePair>(0);
            return results == null ? new List<CBKeyValuePair>() : results.ToList();
        }

        /// <summary>
        /// The layout id and the new name go out in that order; nothing is read back.
        /// </summary>
        public void SaveFormLayoutName(int formLayoutId, string newName)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveFormLayoutName", RequestType = RequestType.Set });
            request.Add(formLayoutId);
            request.Add(newName);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Two ints are sent, layout id then object type, so swapping them at a call site compiles
        /// unnoticed.
        /// </summary>
        public void DeleteFormLayout(int layoutId, int objecttype)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteFormLayout", RequestType = RequestType.Set });
            request.Add(layoutId);
            request.Add(objecttype);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// One int id; nothing is read back.
        /// </summary>
        public void DeleteFormLayoutDetail(int formLayoutDetailId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteFormLayoutDetail", RequestType = RequestType.Set });
            request.Add(formLayoutDetailId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The whole layout object goes out, and an int from slot 0 comes back through
        /// ParseInteger.
        /// </summary>
        public int FormDesignerSave(FormLayoutDTO formLayoutDTO)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_FormDesignerSave", RequestType = RequestType.Set });
            request.Add(formLayoutDTO);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// No arguments and no result; the outcome is left to HandleResponse.
        /// </summary>
        public void QuickTest()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_QuickTest", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Same empty Set request as QuickTest, sent to Set_FullExport.
        /// </summary>
        public void FullExport()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_FullExport", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The query and the method enum go out in that order; the result array from slot 0 has no
        /// null-to-empty step.
        /// </summary>
        public FullTextSearchResult[] FullTextSearch(string query, CBFullTextSearchMethods method)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FullTextSearch", RequestType = RequestType.Get });
            request.Add(query);
            request.Add(method);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<FullTextSearchResult>(0);
        }

        /// <summary>
        /// Marked as a Get request and carries one flag, yet returns nothing; its only outcome is
        /// what HandleResponse does with the response.
        /// </summary>
        public void FullTextSearch_GetFiles(bool newOnly)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "FullTextSearch_GetFiles", RequestType = RequestType.Get });
            request.Add(newOnly);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// No arguments; the pairs array is slot 0.
        /// </summary>
        public CBKeyValuePair[] GetCreditMemoItem()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCreditMemoItem", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        /// <summary>
        /// One int id goes out, and the int from slot 0 comes back through ParseInteger.
        /// </summary>
        public int CheckIfNotesExist(int Id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckIfNotesExist", RequestType = RequestType.Get });
            request.Add(Id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// No arguments; the pairs array is slot 0, returned without a null-to-empty step.
        /// </summary>
        public CBKeyValuePair[] GetBillableInsuranceInfo()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillableInsuranceInfo", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        /// <summary>
        /// filter defaults to null and is still sent at position 1; the result array is slot 0.
        /// </summary>
        public CBFieldData[] GetFieldInfo(int objectType, FieldFilter filter = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFieldInfo", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBFieldData>(0);
        }

        /// <summary>
        /// The field id is a string and the changed properties a collection, sent in that order.
        /// </summary>
        public void SaveFieldProperties(string fieldId, CBKeyValuePairCollection changedProperties)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveFieldProperties", RequestType = RequestType.Set });
            request.Add(fieldId);
            request.Add(changedProperties);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Same shape as SaveFieldProperties, keyed by an int object type instead of a string id.
        /// </summary>
        public void SaveObjectTypeProperties(int objectType, CBKeyValuePairCollection changedProperties)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveObjectTypeProperties", RequestType = RequestType.Set });
            request.Add(objectType);
            request.Add(changedProperties);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// GetArray is asked for the interface type IFormLayout, so the elements are only usable
        /// through that interface here.
        /// </summary>
        public IFormLayout[] GetLayoutsByObjectType(int objectType, int subType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetLayoutsByObjectType", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(subType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<IFormLayout>(0);
        }

        /// <summary>
        /// objectId defaults to null and subType to -1; both are sent regardless, after objectType
        /// and layoutId.
        /// </summary>
        public void SetObjectTypeDefaultLayout(int objectType, int layoutId, Guid? objectId = null, int subType = -1)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetObjectTypeDefaultLayout", RequestType = RequestType.Set });
            request.Add(objectType);
            request.Add(layoutId);
            request.Add(objectId);
            request.Add(subType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// objectId defaults to null and still goes out at position 1.
        /// </summary>
        public void SetLayoutForObject(int layoutId, Guid? objectId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetLayoutForObject", RequestType = RequestType.Set });
            request.Add(layoutId);
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// One name string goes out; the bool comes back from slot 0.
        /// </summary>
        public bool CheckIfFormNameExits(string formLayoutName)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckIfFormNameExits", RequestType = RequestType.Get });
            request.Add(formLayoutName);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The whole List of ids is one argument; the ListItem array from slot 0 has no
        /// null-to-empty step.
        /// </summary>
        public ListItem[] GetObjectList(List<Guid> idList)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectList", RequestType = RequestType.Get });
            request.Add(idList);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ListItem>(0);
        }

        /// <summary>
        /// One Guid goes out; the bool comes back from slot 0.
        /// </summary>
        public bool VerifyImportSettingsExist(Guid importFileGuid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_VerifyImportSettingsExist", RequestType = RequestType.Get });
            request.Add(importFileGuid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The file object and its type go out together; nothing is read back.
        /// </summary>
        public void UploadImportBytes(MesaFile mesaFile, UploadFileType fileType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UploadImportBytes", RequestType = RequestType.Set });
            request.Add(mesaFile);
            request.Add(fileType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Get request with no return value; the caller learns nothing from it beyond whatever
        /// HandleResponse does with the response.
        /// </summary>
        public void CanAddAttachment(Guid parentId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CanAddAttachment", RequestType = RequestType.Get });
            request.Add(parentId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The attachment id goes in and a Guid from slot 0 comes back.
        /// </summary>
        public Guid PrepareForAttachmentUpload(Guid attachmentId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_PrepareForAttachmentUpload", RequestType = RequestType.Set });
            request.Add(attachmentId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Two UploadAttachmentBytes overloads share the server name Set_UploadAttachmentBytes.
        /// This one sends id, type, the byte array and dataSize as four values; dataSize is sent
        /// separately from the array, so nothing here ties it to data.Length.
        /// </summary>
        public void UploadAttachmentBytes(Guid attachmentId, UploadFileType fileType, byte[] data, int dataSize)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UploadAttachmentBytes", RequestType = RequestType.Set });
            request.Add(attachmentId);
            request.Add(fileType);
            request.Add(data);
            request.Add(dataSize);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the MesaFile and the file type as two values to the same server name as the
        /// four-value overload.
        /// </summary>
        public void UploadAttachmentBytes(MesaFile mesaFile, UploadFileType fileType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UploadAttachmentBytes", RequestType = RequestType.Set });
            request.Add(mesaFile);
            request.Add(fileType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Six values go out; fileSize is a long and parentId a string, with parentType after it.
        /// Slot 0 is cast to CBItemListInfo.
        /// </summary>
        public CBItemListInfo CreateAttachmentRecord(string filePath, string name, long fileSize, string parentId, int parentType, CBKeyValuePairCollection fieldsToSet)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CreateAttachmentRecord", RequestType = RequestType.Set });
            request.Add(filePath);
            request.Add(name);
            request.Add(fileSize);
            request.Add(parentId);
            request.Add(parentType);
            request.Add(fieldsToSet);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBItemListInfo;
        }

        /// <summary>
        /// The string to check is sent as the only argument and the answer is the string in slot 0;
        /// no comparison happens on this side.
        /// </summary>
        public string CheckPracticePacksExportPassword(string userPWTocheck)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckPracticePacksExportPassword", RequestType = RequestType.Get });
            request.Add(userPWTocheck);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// One flag goes out; the schema comes back as a string from slot 0.
        /// </summary>
        public string ExportAllSchema(bool removeInvalidQueries)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ExportAllSchema", RequestType = RequestType.Get });
            request.Add(removeInvalidQueries);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// The requirements model is the only argument; slot 0 is cast to ImportSettingsModel.
        /// </summary>
        public ImportSettingsModel ExportSpecifiedSchema(PracticePacksExportRequirementsModel requiredSchema)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ExportSpecifiedSchema", RequestType = RequestType.Get });
            request.Add(requiredSchema);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ImportSettingsModel;
        }

        /// <summary>
        /// The whole List of ids is one argument; the messages come back as one string from slot 0.
        /// </summary>
        public string GetDeleteConfirmationMessages(List<Guid> objectIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDeleteConfirmationMessages", RequestType = RequestType.Get });
            request.Add(objectIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// One user id; nothing is read back.
        /// </summary>
        public void ForceDeleteUser(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ForceDeleteUser", RequestType = RequestType.Set });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// GetObjectCollisions, GetFieldCollisions and GetQueryCollisions send the same modelXml
        /// string and differ only in the server method named; each returns slot 0 as a string.
        /// </summary>
        public string GetObjectCollisions(string modelXml)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectCollisions", RequestType = RequestType.Get });
            request.Add(modelXml);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Same one-argument request and string result as GetObjectCollisions.
        /// </summary>
        public string GetFieldCollisions(string modelXml)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFieldCollisions", RequestType = RequestType.Get });
            request.Add(modelXml);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Same one-argument request and string result as the other two collision checks.
        /// </summary>
        public string GetQueryCollisions(string modelXml)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetQueryCollisions", RequestType = RequestType.Get });
            request.Add(modelXml);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }
    }
}
