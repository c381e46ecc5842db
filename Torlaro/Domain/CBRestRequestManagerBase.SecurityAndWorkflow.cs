/*
 * Sends calls for activities, calendar filters, result sets, security profiles, list settings,
 * formulas, workflow, trust and billing data, email links, resume documents and imports to a
 * remote API, with one request per method. Every method follows the same path. GetRequest builds a
 * request from an operation name and a Get, Set or Run type, Add appends the arguments by
 * position, Request sends it, and HandleResponse receives the reply before anything is read from
 * it. Replies are read by slot index. Slot 0 usually holds the return value, and later slots fill
 * out or ref parameters. The methods keep no fields of their own between calls.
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
        /// Nothing on the request names the arguments, so order is what identifies them: allObjects
        /// goes first and filterProfileId second. Swapping the two Add calls would change which
        /// value arrives in each position. The array from slot 0 is returned exactly as GetArray
        /// gives it, with no empty-array substitution.
        /// </summary>
        public CBActivityGroup[] GetActivityGroups(bool allObjects, int filterProfileId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetActivityGroups", RequestType = RequestType.Get });
            request.Add(allObjects);
            request.Add(filterProfileId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBActivityGroup>(0);
        }

        /// <summary>
        /// All nine arguments are always sent, including the optional ones. A caller that passes
        /// only the required six still sends customListSettingsObjectType 0, an empty timezone
        /// string and profileId 0 in positions seven to nine. startIndex and pageSize go out
        /// unchecked, so negative or zero values reach the remote side as given.
        /// </summary>
        public CBActivity[] GetActivityPage(Guid resultsId, int startIndex, int pageSize, bool includeGroups, ActivityUserFilter userFilter, List<string> moreFields, int customListSettingsObjectType = 0, string timezone = "", int profileId = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetActivityPage", RequestType = RequestType.Get });
            request.Add(resultsId);
            request.Add(startIndex);
            request.Add(pageSize);
            request.Add(includeGroups);
            request.Add(userFilter);
            request.Add(moreFields);
            request.Add(customListSettingsObjectType);
            request.Add(timezone);
            request.Add(profileId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBActivity>(0);
        }

        public RecurrenceSettings GetRecurrenceInfo(Guid Id)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetRecurrenceInfo", RequestType = RequestType.Get });
            request.Add(Id);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The `as` cast yields null instead of throwing when slot 0 is missing or holds
            // another type, so callers must allow for a null RecurrenceSettings.
            return response[0] as RecurrenceSettings;
        }

        /// <summary>
        /// The two dates are sent as given, with no check that startDate comes before endDate and
        /// no change of time zone here.
        /// </summary>
        public List<OccurrenceModel> GetRecurringDates(DateTime startDate, DateTime endDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetRecurringDates", RequestType = RequestType.Get });
            request.Add(startDate);
            request.Add(endDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            OccurrenceModel[] results = response.GetArray<OccurrenceModel>(0);
            // Unlike the methods that return arrays, this one turns a null array into an empty
            // list. Callers can therefore enumerate the result without a null check; an absent
            // reply and an empty reply look the same to them.
            return results == null ? new List<OccurrenceModel>() : results.ToList();
        }

        /// <summary>
        /// The activity object and utcOffset travel together in one request. The offset is passed
        /// as a plain integer, and nothing here validates or applies it.
        /// </summary>
        public void InsertUpdateRecurrenceException(CBActivity ActivityExceptionInfo, int utcOffset)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_InsertUpdateRecurrenceException", RequestType = RequestType.Set });
            request.Add(ActivityExceptionInfo);
            request.Add(utcOffset);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends only the Guid; the method returns nothing, so its effect shows only through
        /// HandleResponse and later reads.
        /// </summary>
        public void DeletedRecurrenceException(Guid recurrenceActivityId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeletedRecurrenceException", RequestType = RequestType.Set });
            request.Add(recurrenceActivityId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// occurrenceDate is a string and is forwarded without parsing or format checks. Any format
        /// rules belong to whatever reads it on the other end.
        /// </summary>
        public void UpdateRecentItemsForActivity(Guid objectId, string occurrenceDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateRecentItemsForActivity", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(occurrenceDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The Guid goes first and the activity object second; both are needed in that order for
        /// the positional read on the other side to line up.
        /// </summary>
        public void DeleteBrokenRecurrenceInfo(Guid ObjectId, CBActivity ActivityExceptionInfo)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteBrokenRecurrenceInfo", RequestType = RequestType.Set });
            request.Add(ObjectId);
            request.Add(ActivityExceptionInfo);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The filter object goes before its Name. No result is read back, so the caller learns of
        /// success only through HandleResponse not stopping the flow.
        /// </summary>
        public void SaveActivityFilter(CalendarFilterInfo filter, string Name)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveActivityFilter", RequestType = RequestType.Set });
            request.Add(filter);
            request.Add(Name);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// objectType defaults to 0 and is sent even when the caller omits it, so the request
        /// always carries two arguments.
        /// </summary>
        public ListPickerModel GetActivityFilter_Groups(bool includeInactive, int objectType = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetActivityFilter_Groups", RequestType = RequestType.Get });
            request.Add(includeInactive);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ListPickerModel;
        }

        /// <summary>
        /// The request carries no arguments, only the operation name and type.
        /// </summary>
        public ListPickerModel GetActivityFilter_LinkedTypes()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetActivityFilter_LinkedTypes", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ListPickerModel;
        }

        /// <summary>
        /// The same ListPickerModel type that the getter above returns is sent back here as a
        /// single argument.
        /// </summary>
        public void SaveActivityFilter_Groups(ListPickerModel objectGroups)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveActivityFilter_Groups", RequestType = RequestType.Set });
            request.Add(objectGroups);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The integer in slot 0 is parsed with ParseInteger rather than cast, so a numeric value
        /// that arrives in another form, such as a string, still converts.
        /// </summary>
        public int SaveCalendarFilterProfile(CalendarFilterProfileModel model)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveCalendarFilterProfile", RequestType = RequestType.Set });
            request.Add(model);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// The boolean result comes from ParseBoolean on slot 0, not from a direct cast.
        /// </summary>
        public bool DeleteCalendarFilterProfile(int filterProfileId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteCalendarFilterProfile", RequestType = RequestType.Set });
            request.Add(filterProfileId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        public CalendarFilterProfileModel GetCalendarFilterProfile(int filterProfileId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCalendarFilterProfile", RequestType = RequestType.Get });
            request.Add(filterProfileId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CalendarFilterProfileModel;
        }

        /// <summary>
        /// Returns the slot 0 array unchanged; a null from GetArray reaches the caller as null.
        /// </summary>
        public CBKeyValuePair[] GetExistingCalendarFilterProfiles()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetExistingCalendarFilterProfiles", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        /// <summary>
        /// Takes no arguments and parses slot 0 as an integer.
        /// </summary>
        public int GetCustomUsersFilterProfileId()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCustomUsersFilterProfileId", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// The list of Guids goes first and resultsId second. The returned Guid is parsed from slot
        /// 0, and the code makes no assumption that it equals the resultsId that was sent.
        /// </summary>
        public Guid UploadGuidsToResultSet(List<Guid> guids, Guid resultsId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UploadGuidsToResultSet", RequestType = RequestType.Set });
            request.Add(guids);
            request.Add(resultsId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// This overload shares the operation name "Set_UploadResultSet" with the one below. The
        /// two differ only in what they send and read: here one argument, the list, goes out and
        /// slot 0 is parsed as a Guid.
        /// </summary>
        public Guid UploadResultSet(List<Guid> objectList)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UploadResultSet", RequestType = RequestType.Set });
            request.Add(objectList);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// This overload sends resultsId first and the list second, two arguments in all, and
        /// parses slot 0 as an integer rather than a Guid. Mixing up which overload is called
        /// changes both the payload shape and how the reply is read.
        /// </summary>
        public int UploadResultSet(Guid resultsId, List<Guid> objectList)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UploadResultSet", RequestType = RequestType.Set });
            request.Add(resultsId);
            request.Add(objectList);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// The parameter is already named request, so the outgoing API request uses the local name
        /// apiRequest. The whole ObjectListRequest object is sent as a single argument.
        /// </summary>
        public ObjectListResult ObjectListRequest(ObjectListRequest request)
        {
            CBAPIRequest apiRequest = GetRequest(new RequestMethod() { MethodName = "Get_ObjectListRequest", RequestType = RequestType.Get });
            apiRequest.Add(request);
            CBAPIResponse response = Request(apiRequest);
            HandleResponse(response);

            return response[0] as ObjectListResult;
        }

        public Dictionary<Guid, decimal> GetTrustTransactionBalances(Guid resultsId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTrustTransactionBalances", RequestType = RequestType.Get });
            request.Add(resultsId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The cast requires slot 0 to be exactly a Dictionary of Guid to decimal. Any other
            // dictionary type, or a missing value, gives null.
            return response[0] as Dictionary<Guid, decimal>;
        }

        /// <summary>
        /// Both overloads use the operation name "Get_GetFieldDisplayValue". This one sends three
        /// arguments: the value, a string field id and the format. format defaults to an empty
        /// string and is sent regardless.
        /// </summary>
        public string GetFieldDisplayValue(object val, string fieldId, string format = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFieldDisplayValue", RequestType = RequestType.Get });
            request.Add(val);
            request.Add(fieldId);
            request.Add(format);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// This overload sends four arguments: the value, the integer objectType, the integer
        /// itemType and the format. The argument count and types are the only thing separating it
        /// from the string-fieldId overload that uses the same operation name.
        /// </summary>
        public string GetFieldDisplayValue(object val, int objectType, int itemType, string format = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFieldDisplayValue", RequestType = RequestType.Get });
            request.Add(val);
            request.Add(objectType);
            request.Add(itemType);
            request.Add(format);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// rangesToCopy is a params array and is added as one argument. A call with no ranges, such
        /// as CopyResultSet(id), still sends an empty array in the second position rather than
        /// omitting it.
        /// </summary>
        public FilterResult CopyResultSet(Guid resultsId, params IndexRange[] rangesToCopy)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CopyResultSet", RequestType = RequestType.Set });
            request.Add(resultsId);
            request.Add(rangesToCopy);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as FilterResult;
        }

        /// <summary>
        /// The Guid array is returned exactly as GetArray produces it.
        /// </summary>
        public Guid[] GetResultSetObjectIds(Guid resultsId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetResultSetObjectIds", RequestType = RequestType.Get });
            request.Add(resultsId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Guid>(0);
        }

        /// <summary>
        /// Sends the results set id and parses the count from slot 0 with ParseInteger.
        /// </summary>
        public int GetNumberOfPreBills(Guid resultsId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNumberOfPreBills", RequestType = RequestType.Get });
            request.Add(resultsId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Two integers come back in one reply. Slot 0 fills totalRecords and slot 1 fills
        /// editedRecords. For example, a reply of [10, 7] yields totalRecords 10 and editedRecords
        /// 7. Both out values are assigned only after HandleResponse has run.
        /// </summary>
        public void SetResultSetInactive(Guid resultsId, bool inactive, out int totalRecords, out int editedRecords)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetResultSetInactive", RequestType = RequestType.Set });
            request.Add(resultsId);
            request.Add(inactive);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            totalRecords = MesaUtilsBase.ParseInteger(response[0]);
            editedRecords = MesaUtilsBase.ParseInteger(response[1]);
        }

        /// <summary>
        /// phoneNumber is forwarded as given; no normalisation of the number happens here.
        /// </summary>
        public BasicObject[] GetObjectsByPhoneNumber(string phoneNumber, int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectsByPhoneNumber", RequestType = RequestType.Get });
            request.Add(phoneNumber);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<BasicObject>(0);
        }

        /// <summary>
        /// The argument order is searchedObjectType, the field/value collection, searchType and
        /// then objectType. The two integer type arguments sit at either end, so swapping them
        /// would compile without error but send different meanings.
        /// </summary>
        public ListFilterResults GetObjectsByFieldsAndValues(int searchedObjectType, CBKeyValuePairCollection searchFieldAndValue, SearchType searchType, int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectsByFieldsAndValues", RequestType = RequestType.Get });
            request.Add(searchedObjectType);
            request.Add(searchFieldAndValue);
            request.Add(searchType);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ListFilterResults;
        }

        /// <summary>
        /// deleteAfterMerge defaults to true, so a caller that omits it sends true. resultsToMerge
        /// goes out as a single list argument.
        /// </summary>
        public ListFilterResults GetObjectsByMergingResults(int objectType, List<Guid> resultsToMerge, MergeType mergeType, bool deleteAfterMerge = true)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectsByMergingResults", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(resultsToMerge);
            request.Add(mergeType);
            request.Add(deleteAfterMerge);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ListFilterResults;
        }

        /// <summary>
        /// Returns the slot 0 array as GetArray gives it.
        /// </summary>
        public BasicObject[] GetLinkedObjects(Guid resultsId, bool includeDependantObjects)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetLinkedObjects", RequestType = RequestType.Get });
            request.Add(resultsId);
            request.Add(includeDependantObjects);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<BasicObject>(0);
        }

        /// <summary>
        /// The RoleType enum value and the inactive flag are sent in that order.
        /// </summary>
        public Role[] GetRoles(RoleType type, bool includeInactive)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetRoles", RequestType = RequestType.Get });
            request.Add(type);
            request.Add(includeInactive);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Role>(0);
        }

        /// <summary>
        /// Parses slot 0 with ParseBoolean. objectId goes first and ownerId second, and both are
        /// Guids, so the compiler will not catch them being swapped.
        /// </summary>
        public bool VerifyObjectOwnership(Guid objectId, Guid ownerId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_VerifyObjectOwnership", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(ownerId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Returns null when slot 0 is not a SecuritySettings.
        /// </summary>
        public SecuritySettings GetSecurityForObject(Guid objectId, int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSecurityForObject", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SecuritySettings;
        }

        /// <summary>
        /// Sends the whole settings object; the type matches what GetSecurityForObject returns, so
        /// a read-modify-write round trip uses the same shape.
        /// </summary>
        public void SetSecurity(SecuritySettings settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetSecurity", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The profile list array goes first and the name second. No id is read back, unlike
        /// SetSecurityProfile.
        /// </summary>
        public void CreateCustomSecurityProfile(ProfileList[] list, string Name)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CreateCustomSecurityProfile", RequestType = RequestType.Set });
            request.Add(list);
            request.Add(Name);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Differs from CreateCustomSecurityProfile only by sending no name and using a different
        /// operation name.
        /// </summary>
        public void SaveCustomSecurityProfile(ProfileList[] list)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveCustomSecurityProfile", RequestType = RequestType.Set });
            request.Add(list);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// profileid goes first and the group Guid list second.
        /// </summary>
        public void SaveGroupList(int profileid, List<Guid> groups)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveGroupList", RequestType = RequestType.Set });
            request.Add(profileid);
            request.Add(groups);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public GroupInfo[] GetGroupList(int profileid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetGroupList", RequestType = RequestType.Get });
            request.Add(profileid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<GroupInfo>(0);
        }

        /// <summary>
        /// Returns a bool, parsed from slot 0, even though the method name reads as a level.
        /// </summary>
        public bool GetSecurityLevel(int profileid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSecurityLevel", RequestType = RequestType.Get });
            request.Add(profileid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The security list goes first and profileid last. This is the reverse of LoadSecurity and
        /// SaveGroupList, where the id comes first, so argument order has to be checked per method.
        /// </summary>
        public void SaveSecurityGrid(List<ObjectSecurity> security, int profileid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveSecurityGrid", RequestType = RequestType.Set });
            request.Add(security);
            request.Add(profileid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// userid and profileid are sent in that order, and an array of ObjectSecurity comes back
        /// from slot 0.
        /// </summary>
        public ObjectSecurity[] LoadSecurity(Guid userid, int profileid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_LoadSecurity", RequestType = RequestType.Get });
            request.Add(userid);
            request.Add(profileid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ObjectSecurity>(0);
        }

        /// <summary>
        /// Takes no arguments yet returns the same ObjectSecurity element type as LoadSecurity.
        /// </summary>
        public ObjectSecurity[] LoadObjectTypes()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_LoadObjectTypes", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ObjectSecurity>(0);
        }

        /// <summary>
        /// Returns the slot 0 array without null substitution.
        /// </summary>
        public ProfileList[] ViewSecurityProfileList(int profileid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ViewSecurityProfileList", RequestType = RequestType.Get });
            request.Add(profileid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ProfileList>(0);
        }

        public SecurityProfileUser[] ProfileUsers(int profileid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ProfileUsers", RequestType = RequestType.Get });
            request.Add(profileid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SecurityProfileUser>(0);
        }

        /// <summary>
        /// The four arguments go out as profileid, Name, level and description. The integer parsed
        /// from slot 0 is returned, and nothing here relates it to the profileid that was passed
        /// in.
        /// </summary>
        public int SetSecurityProfile(int profileid, string Name, bool level, string description)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetSecurityProfile", RequestType = RequestType.Set });
            request.Add(profileid);
            request.Add(Name);
            request.Add(level);
            request.Add(description);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// userids is sent as one list argument, followed by profileid, name and records in that
        /// order.
        /// </summary>
        public void ApplySecurityProfile(List<Guid> userids, int profileid, string name, int records)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ApplySecurityProfile", RequestType = RequestType.Set });
            request.Add(userids);
            request.Add(profileid);
            request.Add(name);
            request.Add(records);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void UpdateBillingEntriesSecurity(int profileid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateBillingEntriesSecurity", RequestType = RequestType.Set });
            request.Add(profileid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Shares the operation name "Get_GetSecurityProfileList" with the parameterless overload
        /// below. This one sends a profileid and reads a single ProfileList from slot 0, null if
        /// the slot holds another type.
        /// </summary>
        public ProfileList GetSecurityProfileList(int profileid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSecurityProfileList", RequestType = RequestType.Get });
            request.Add(profileid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ProfileList;
        }

        public DefaultSecurityByObject[] GetDefaultSecurityForUser(Guid userid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDefaultSecurityForUser", RequestType = RequestType.Get });
            request.Add(userid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<DefaultSecurityByObject>(0);
        }

        /// <summary>
        /// Uses the same operation name as the overload above but sends no arguments and reads an
        /// array of SecurityProfile rather than one ProfileList.
        /// </summary>
        public SecurityProfile[] GetSecurityProfileList()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSecurityProfileList", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SecurityProfile>(0);
        }

        /// <summary>
        /// No result is read; only HandleResponse sees the reply.
        /// </summary>
        public void DeleteSecurityProfile(int profileid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteSecurityProfile", RequestType = RequestType.Set });
            request.Add(profileid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The cast gives null when slot 0 is not a CBUserSecuritySettings.
        /// </summary>
        public CBUserSecuritySettings GetCBUserSecuritySettings(Guid userid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCBUserSecuritySettings", RequestType = RequestType.Get });
            request.Add(userid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBUserSecuritySettings;
        }

        /// <summary>
        /// Reads the same CBUserSecuritySettings type as GetCBUserSecuritySettings but keys the
        /// request on an integer profile id instead of a user Guid.
        /// </summary>
        public CBUserSecuritySettings GetProfileSecuritySettings(int profileid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetProfileSecuritySettings", RequestType = RequestType.Get });
            request.Add(profileid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBUserSecuritySettings;
        }

        public UserPermission[] GetProfilePermissions(int profileid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetProfilePermissions", RequestType = RequestType.Get });
            request.Add(profileid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<UserPermission>(0);
        }

        /// <summary>
        /// The permissions list, the settings object and profileid are sent together in one
        /// request, in that order, so they arrive as a single call instead of separate saves.
        /// </summary>
        public void SaveProfilePermissions(List<UserPermission> permissions, CBUserSecuritySettings settings, int profileid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveProfilePermissions", RequestType = RequestType.Set });
            request.Add(permissions);
            request.Add(settings);
            request.Add(profileid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Both password strings and the onlyValidate flag go out as plain positional arguments. No
        /// result is read, so the outcome is visible only through HandleResponse.
        /// </summary>
        public void ChangePassword(string oldPassword, string newPassword, bool onlyValidate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ChangePassword", RequestType = RequestType.Set });
            request.Add(oldPassword);
            request.Add(newPassword);
            request.Add(onlyValidate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Has no arguments and no return value; calling it only sends the operation and lets
        /// HandleResponse deal with the reply.
        /// </summary>
        public void VerifyTempdb()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_VerifyTempdb", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The result is an array of key/value pairs taken from slot 0 as GetArray returns it.
        /// </summary>
        public CBKeyValuePair[] GetRelatedTabItemCounts(Guid objectId, int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetRelatedTabItemCounts", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        public CBEditRelatedItems GetRelatedTabSettings(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetRelatedTabSettings", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Gives null when slot 0 is not a CBEditRelatedItems.
            return response[0] as CBEditRelatedItems;
        }

        public void SaveRelatedTabSettings(CBEditRelatedItems settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveRelatedTabSettings", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// All six arguments are always sent. When the caller gives only the required two,
        /// customViewId -1, ListDefault.NotSet, gridId -1 and includeDropDowns false fill positions
        /// three to six.
        /// </summary>
        public CBCustomizeListModel GetCustomListSettings(int objectType, TabularViewType viewType, int customViewId = -1, ListDefault defaultType = ListDefault.NotSet, int gridId = -1, bool includeDropDowns = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCustomListSettings", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(viewType);
            request.Add(customViewId);
            request.Add(defaultType);
            request.Add(gridId);
            request.Add(includeDropDowns);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBCustomizeListModel;
        }

        /// <summary>
        /// Sends the same model type that GetCustomListSettings returns.
        /// </summary>
        public void SetCustomListSettings(CBCustomizeListModel listSettings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetCustomListSettings", RequestType = RequestType.Set });
            request.Add(listSettings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public CBCustomizeListSettings GetTabularListSettings(int objectType, TabularViewType viewType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTabularListSettings", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(viewType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Sends objectType and viewType in that order and reads a CBCustomizeListSettings,
            // null if slot 0 holds another type.
            return response[0] as CBCustomizeListSettings;
        }

        public void SetTabularListSettings(CBCustomizeListSettings settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetTabularListSettings", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The operation name here is the method name itself, with no extra "Get_" prefix added in
        /// front. The reply is read as a DataSet and becomes null if slot 0 holds anything else.
        /// </summary>
        public DataSet Get_TabularViews(int objectType, TabularViewType viewType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_TabularViews", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(viewType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DataSet;
        }

        /// <summary>
        /// Unlike Get_TabularViews, viewType here is a plain int rather than TabularViewType. The
        /// parameter name tablularViewID is used as it stands.
        /// </summary>
        public DataSet Get_TabularViewDetail(int tablularViewID, int objectType, int viewType, int viewSize)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_TabularViewDetail", RequestType = RequestType.Get });
            request.Add(tablularViewID);
            request.Add(objectType);
            request.Add(viewType);
            request.Add(viewSize);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DataSet;
        }

        /// <summary>
        /// fields is a single string and resolution an integer, both forwarded unchanged.
        /// </summary>
        public DataSet Get_TabularViewColWidthDefaults(string fields, int resolution)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_TabularViewColWidthDefaults", RequestType = RequestType.Get });
            request.Add(fields);
            request.Add(resolution);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DataSet;
        }

        /// <summary>
        /// searchTerm is forwarded without trimming or length checks.
        /// </summary>
        public DataSet Get_AutoCompleteOutlook(int objectType, string searchTerm)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_AutoCompleteOutlook", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(searchTerm);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DataSet;
        }

        /// <summary>
        /// The current values of both ref parameters are sent, then both are overwritten from the
        /// reply: dsDataView from slot 0 and isDefault from slot 1. If slot 0 is not a DataSet, the
        /// caller's dsDataView becomes null even if it held a DataSet before the call.
        /// </summary>
        public void Get_DataView(int objectType, ref DataSet dsDataView, ref bool isDefault)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_DataView", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(dsDataView);
            request.Add(isDefault);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            dsDataView = response[0] as DataSet;
            isDefault = MesaUtilsBase.ParseBoolean(response[1]);
        }

        /// <summary>
        /// Arguments go in the order resultsId, objectType, startIndex and pageSize; the paging
        /// values are not range-checked here.
        /// </summary>
        public MapAddressModel[] GetAddresses(Guid resultsId, int objectType, int startIndex, int pageSize)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAddresses", RequestType = RequestType.Get });
            request.Add(resultsId);
            request.Add(objectType);
            request.Add(startIndex);
            request.Add(pageSize);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<MapAddressModel>(0);
        }

        /// <summary>
        /// Returns the slot 0 array of SystemFormula for the given layout id.
        /// </summary>
        public SystemFormula[] GetSystemFormulas(int formLayoutId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSystemFormulas", RequestType = RequestType.Get });
            request.Add(formLayoutId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SystemFormula>(0);
        }

        /// <summary>
        /// The integer parsed from slot 0 is returned after the formula object is sent.
        /// </summary>
        public int SetSystemFormula(SystemFormula formula)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetSystemFormula", RequestType = RequestType.Set });
            request.Add(formula);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Sends only the id, and no result is read.
        /// </summary>
        public void DeleteSystemFormula(int formulaId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteSystemFormula", RequestType = RequestType.Set });
            request.Add(formulaId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The result is a string parsed from slot 0 with ParseString.
        /// </summary>
        public string CalculateFormula(int formulaId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CalculateFormula", RequestType = RequestType.Get });
            request.Add(formulaId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Has no arguments and returns the slot 0 array unchanged.
        /// </summary>
        public QuickLink[] GetQuickLinks()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetQuickLinks", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<QuickLink>(0);
        }

        /// <summary>
        /// Has no arguments; the task array from slot 0 is passed through as GetArray gives it.
        /// </summary>
        public WorkflowMyTask[] GetWorkflowTasks()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetWorkflowTasks", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<WorkflowMyTask>(0);
        }

        /// <summary>
        /// Sends objectId before objectType, the same order used by GetSecurityForObject and
        /// GetRelatedTabItemCounts.
        /// </summary>
        public WorkflowActionViewModel[] GetWorkflowActions(Guid objectId, int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetWorkflowActions", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<WorkflowActionViewModel>(0);
        }

        /// <summary>
        /// Uses RequestType.Set and reads a WF_SubissionResult from slot 0, null if the reply holds
        /// another type.
        /// </summary>
        public WF_SubissionResult Set_Workflow_Kill(Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_Workflow_Kill", RequestType = RequestType.Set });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as WF_SubissionResult;
        }

        /// <summary>
        /// Returns the status log array from slot 0 unchanged.
        /// </summary>
        public WorkflowStatusLogItem[] Get_WorkflowHistory(Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_WorkflowHistory", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<WorkflowStatusLogItem>(0);
        }

        /// <summary>
        /// The operation name has no "Set_" prefix, but the request type is still Set. ObjectId and
        /// WorkflowId are sent in that order, and nothing is read back.
        /// </summary>
        public void Workflow_Start(Guid ObjectId, int WorkflowId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Workflow_Start", RequestType = RequestType.Set });
            request.Add(ObjectId);
            request.Add(WorkflowId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Like Workflow_Start, the operation name has no prefix but the request is typed Set. The
        /// field list goes first, then actionId and statusNodeId. The result is cast from slot 0.
        /// </summary>
        public WF_SubissionResult Workflow_TakeAction(List<FieldInformation> fields, int actionId, int statusNodeId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Workflow_TakeAction", RequestType = RequestType.Set });
            request.Add(fields);
            request.Add(actionId);
            request.Add(statusNodeId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as WF_SubissionResult;
        }

        /// <summary>
        /// actionId goes first and objectId second. This is the reverse of the id-then-type order
        /// used by GetWorkflowActions, so the order must be kept as written.
        /// </summary>
        public FieldInformation[] Get_Workflow_ActionFormFields(int actionId, Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_Workflow_ActionFormFields", RequestType = RequestType.Get });
            request.Add(actionId);
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<FieldInformation>(0);
        }

        /// <summary>
        /// Returns null when slot 0 is not a WorkflowDefinition.
        /// </summary>
        public WorkflowDefinition GetWorkflowDetails(int workflowId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetWorkflowDetails", RequestType = RequestType.Get });
            request.Add(workflowId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as WorkflowDefinition;
        }

        /// <summary>
        /// linkedType comes before linkedId here, the opposite of the Guid-first order used by many
        /// other methods in this class.
        /// </summary>
        public AccountTransaction[] Get_TrustAccountTransactions(int linkedType, Guid linkedId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_TrustAccountTransactions", RequestType = RequestType.Get });
            request.Add(linkedType);
            request.Add(linkedId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<AccountTransaction>(0);
        }

        /// <summary>
        /// SearchId is the only argument; the summary is cast from slot 0.
        /// </summary>
        public AccountSummaryInfo Get_TrustAccountSummary(Guid SearchId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_TrustAccountSummary", RequestType = RequestType.Get });
            request.Add(SearchId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as AccountSummaryInfo;
        }

        /// <summary>
        /// The two nullable dates default to null and are always sent, so a call without them still
        /// carries four arguments with null in the last two positions.
        /// </summary>
        public MatterDashboard GetBillingEntrySummary(Guid BillableId, bool showPosted, DateTime? billingStartDate = null, DateTime? billingEndDate = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingEntrySummary", RequestType = RequestType.Get });
            request.Add(BillableId);
            request.Add(showPosted);
            request.Add(billingStartDate);
            request.Add(billingEndDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MatterDashboard;
        }

        /// <summary>
        /// The balance is parsed from slot 0 with ParseDecimal rather than cast.
        /// </summary>
        public decimal Get_RetainerAccountBalance(Guid matterId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_RetainerAccountBalance", RequestType = RequestType.Get });
            request.Add(matterId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDecimal(response[0]);
        }

        /// <summary>
        /// Same shape as Get_RetainerAccountBalance, but with a different operation name.
        /// </summary>
        public decimal Get_TrustAccountBalance(Guid matterId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_TrustAccountBalance", RequestType = RequestType.Get });
            request.Add(matterId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDecimal(response[0]);
        }

        /// <summary>
        /// Keys the balance on an integer trust account id instead of a matter Guid.
        /// </summary>
        public decimal Get_TrustAccountBalanceByTrustAccount(int trustAccountId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_TrustAccountBalanceByTrustAccount", RequestType = RequestType.Get });
            request.Add(trustAccountId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDecimal(response[0]);
        }

        /// <summary>
        /// objectId is a nullable Guid and is sent as given, null included. The reply fills both
        /// out parameters: slot 0 becomes paymentSettings and slot 1 becomes globalSettings. Each
        /// becomes null independently if its slot is not a GeneralPaymentObjectSettings.
        /// </summary>
        public void GetGeneralPaymentSettings(Guid? objectId, out GeneralPaymentObjectSettings paymentSettings, out GeneralPaymentObjectSettings globalSettings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetGeneralPaymentSettings", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            paymentSettings = response[0] as GeneralPaymentObjectSettings;
            globalSettings = response[1] as GeneralPaymentObjectSettings;
        }

        /// <summary>
        /// The settings object goes first and objectId second; nothing is read back.
        /// </summary>
        public void SetPaymentProcessorSettings(GeneralPaymentObjectSettings settings, Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetPaymentProcessorSettings", RequestType = RequestType.Set });
            request.Add(settings);
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// objectId, the settings model, useDefault and useClient are sent in that order. The two
        /// bools are adjacent, so swapping them would compile but send different flags.
        /// </summary>
        public void SetVatTaxObjectSettings(Guid objectId, VatTaxSettingsModel settings, bool useDefault, bool useClient)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetVatTaxObjectSettings", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(settings);
            request.Add(useDefault);
            request.Add(useClient);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the settings object alone; no result is read.
        /// </summary>
        public void SetBillGenerationSettings(BillGenerationSettings settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetBillGenerationSettings", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The filter object is the single argument, and a FilterResult is cast from slot 0.
        /// </summary>
        public FilterResult FilterTrustTransactions(TrustTransactionFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FilterTrustTransactions", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as FilterResult;
        }

        /// <summary>
        /// trustAccountId and paymentId are sent in that order, and a boolean is parsed from slot
        /// 0.
        /// </summary>
        public bool Get_TransactionIsAppliedDownstream(int trustAccountId, Guid paymentId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_TransactionIsAppliedDownstream", RequestType = RequestType.Get });
            request.Add(trustAccountId);
            request.Add(paymentId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// amountToChangeTo is sent as a decimal beside the transfer id. The answer is a boolean
        /// parsed from slot 0; the balance arithmetic happens on the remote side, not here.
        /// </summary>
        public bool ImpendingNegativeBalanceForTrustAccount(Guid transferId, decimal amountToChangeTo)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ImpendingNegativeBalanceForTrustAccount", RequestType = RequestType.Get });
            request.Add(transferId);
            request.Add(amountToChangeTo);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The payment Guid comes from ParseGuid on slot 0.
        /// </summary>
        public Guid GetPaymentIdByTrustTransactionId(Guid transactionId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentIdByTrustTransactionId", RequestType = RequestType.Get });
            request.Add(transactionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Returns null when slot 0 is not a NameGuidType.
        /// </summary>
        public NameGuidType GetClientFromMatterId(Guid matterId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetClientFromMatterId", RequestType = RequestType.Get });
            request.Add(matterId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as NameGuidType;
        }

        /// <summary>
        /// The row count comes from slot 1 and the rows from slot 0. totalRows is assigned before
        /// the list is built, and a null array becomes an empty list. For example, a reply holding
        /// 25 rows in slot 0 and 340 in slot 1 returns 25 items with totalRows 340.
        /// </summary>
        public List<BillableEventModel> GetBillableEventsForDashboard(BillableEventsDashboardFilter filter, DataTableRequestModel requestModel, out int totalRows)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillableEventsForDashboard", RequestType = RequestType.Get });
            request.Add(filter);
            request.Add(requestModel);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            totalRows = MesaUtilsBase.ParseInteger(response[1]);
            BillableEventModel[] results = response.GetArray<BillableEventModel>(0);
            return results == null ? new List<BillableEventModel>() : results.ToList();
        }

        /// <summary>
        /// save and utcOffset are both sent; utcOffset defaults to 0 when omitted. The result uses
        /// the InvoiceModels alias so the TimeExpense type resolves to that namespace.
        /// </summary>
        public InvoiceModels.TimeExpense GetTimeExpenseFromBillableEvent(Guid objectId, bool save, int utcOffset = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTimeExpenseFromBillableEvent", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(save);
            request.Add(utcOffset);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as InvoiceModels.TimeExpense;
        }

        /// <summary>
        /// Like GetTimeExpenseFromBillableEvent, but it adds userId between objectId and save, so
        /// the save flag moves to the third position.
        /// </summary>
        public InvoiceModels.TimeExpense GetTimeExpenseFromActivity(Guid objectId, Guid userId, bool save, int utcOffset = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTimeExpenseFromActivity", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(userId);
            request.Add(save);
            request.Add(utcOffset);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as InvoiceModels.TimeExpense;
        }

        /// <summary>
        /// Four Guids are sent in a fixed order: objectId, entryGuid, userId and matterId. All
        /// share one type, so only their position tells them apart.
        /// </summary>
        public void LinkTimeExpenseToBillableEvent(Guid objectId, Guid entryGuid, Guid userId, Guid matterId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_LinkTimeExpenseToBillableEvent", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(entryGuid);
            request.Add(userId);
            request.Add(matterId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Same as LinkTimeExpenseToBillableEvent without the trailing matterId.
        /// </summary>
        public void LinkTimeExpenseToActivity(Guid objectId, Guid entryGuid, Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_LinkTimeExpenseToActivity", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(entryGuid);
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public List<APCenterAtAGlanceModel> GetBillableEventsAtAGlance(BillableEventsDashboardFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillableEventsAtAGlance", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // A null array from GetArray becomes an empty list, so callers always get a list
            // object back.
            APCenterAtAGlanceModel[] results = response.GetArray<APCenterAtAGlanceModel>(0);
            return results == null ? new List<APCenterAtAGlanceModel>() : results.ToList();
        }

        /// <summary>
        /// objectId, objectType and userId are sent for a single event; ExcludeBillableEvents below
        /// handles many events in one request.
        /// </summary>
        public void ExcludeBillableEvent(Guid objectId, int objectType, Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ExcludeBillableEvent", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(objectType);
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The parameter is named request, so the API request is held in apiRequest. The whole list
        /// is sent as one argument rather than one request per item.
        /// </summary>
        public void ExcludeBillableEvents(List<BillableEventsRequest> request)
        {
            CBAPIRequest apiRequest = GetRequest(new RequestMethod() { MethodName = "Set_ExcludeBillableEvents", RequestType = RequestType.Set });
            apiRequest.Add(request);
            CBAPIResponse response = Request(apiRequest);
            HandleResponse(response);
        }

        /// <summary>
        /// Mirrors ExcludeBillableEvent, with the same three arguments in the same order under a
        /// different operation name.
        /// </summary>
        public void IncludeBillableEvent(Guid objectId, int objectType, Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_IncludeBillableEvent", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(objectType);
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// hasBalance is a nullable bool and is sent as given, null included. creatingSOA defaults
        /// to false and both dates default to null, and all five arguments always go out.
        /// </summary>
        public Invoice[] GetInvoicesByMatter(Guid matterId, bool? hasBalance, bool creatingSOA = false, DateTime? minDate = null, DateTime? maxDate = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInvoicesByMatter", RequestType = RequestType.Get });
            request.Add(matterId);
            request.Add(hasBalance);
            request.Add(creatingSOA);
            request.Add(minDate);
            request.Add(maxDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Invoice>(0);
        }

        /// <summary>
        /// Has the same argument layout as GetInvoicesByMatter, but position three is noPrebills
        /// rather than creatingSOA, and the operation name differs.
        /// </summary>
        public Invoice[] RetrieveInvoicesByMatter(Guid matterId, bool? hasBalance, bool noPrebills = false, DateTime? minDate = null, DateTime? maxDate = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_RetrieveInvoicesByMatter", RequestType = RequestType.Get });
            request.Add(matterId);
            request.Add(hasBalance);
            request.Add(noPrebills);
            request.Add(minDate);
            request.Add(maxDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Invoice>(0);
        }

        /// <summary>
        /// billableId is the only argument; the invoice array from slot 0 is returned unchanged.
        /// </summary>
        public Invoice[] GetInvoicesBalanceForStaticWebCopy(Guid billableId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInvoicesBalanceForStaticWebCopy", RequestType = RequestType.Get });
            request.Add(billableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Invoice>(0);
        }

        /// <summary>
        /// isBillable is nullable and is sent even when null.
        /// </summary>
        public Matter[] Get_Matters(Guid matterId, bool? isBillable)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_Matters", RequestType = RequestType.Get });
            request.Add(matterId);
            request.Add(isBillable);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Matter>(0);
        }

        /// <summary>
        /// Five arguments go in the order objectId, objectType, formType, parentId and parentType,
        /// so the object and parent pairs each keep an id-then-type order.
        /// </summary>
        public FieldInformation[] GetQuickViewFields(Guid objectId, int objectType, QuickFormType formType, Guid parentId, int parentType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetQuickViewFields", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(objectType);
            request.Add(formType);
            request.Add(parentId);
            request.Add(parentType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<FieldInformation>(0);
        }

        /// <summary>
        /// All thirteen arguments are sent, including the current values of the four ref
        /// parameters. Afterwards the DataSet comes from slot 0 and the ref values are overwritten
        /// from slots 1 to 4, in the order int, Guid, DateTime and string. For example, a reply of
        /// [ds, 5, g, d, "x"] sets outint 5, outguid g, outdatetime d and outvarchar "x", then
        /// returns ds.
        /// </summary>
        public DataSet QuickViewOperation(int operation, int argint1, int argint2, Guid argguid1, Guid argguid2, DateTime argdate1, DateTime argdate2, string argvarchar1, string argvarchar2, ref int outint, ref Guid outguid, ref DateTime outdatetime, ref string outvarchar)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_QuickViewOperation", RequestType = RequestType.Set });
            request.Add(operation);
            request.Add(argint1);
            request.Add(argint2);
            request.Add(argguid1);
            request.Add(argguid2);
            request.Add(argdate1);
            request.Add(argdate2);
            request.Add(argvarchar1);
            request.Add(argvarchar2);
            request.Add(outint);
            request.Add(outguid);
            request.Add(outdatetime);
            request.Add(outvarchar);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            outint = MesaUtilsBase.ParseInteger(response[1]);
            outguid = MesaUtilsBase.ParseGuid(response[2]);
            outdatetime = MesaUtilsBase.ParseDate(response[3]);
            outvarchar = MesaUtilsBase.ParseString(response[4], false);
            return response[0] as DataSet;
        }

        public Email GetEmailInformation(Guid emailId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetEmailInformation", RequestType = RequestType.Get });
            request.Add(emailId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as Email;
        }

        /// <summary>
        /// primaryOnly defaults to false and is always sent. A null array becomes an empty list.
        /// </summary>
        public List<EmailAddress> GetEmailAddresses(List<Guid> linkedItems, bool primaryOnly = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetEmailAddresses", RequestType = RequestType.Get });
            request.Add(linkedItems);
            request.Add(primaryOnly);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            EmailAddress[] results = response.GetArray<EmailAddress>(0);
            return results == null ? new List<EmailAddress>() : results.ToList();
        }

        /// <summary>
        /// One reply fills three values: slot 0 is parsed as the returned string, slot 1 becomes
        /// linkInformation and slot 2 becomes hasDuplicateResults. linkInformation is never left
        /// null, because a null array is replaced with an empty list.
        /// </summary>
        public string EmailAddressGetLinkedItems(Guid emailId, List<string> emailList, out List<EmailAddress> linkInformation, out bool hasDuplicateResults)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_EmailAddressGetLinkedItems", RequestType = RequestType.Get });
            request.Add(emailId);
            request.Add(emailList);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            EmailAddress[] linkInformationResults = response.GetArray<EmailAddress>(1);
            linkInformation = linkInformationResults == null ? new List<EmailAddress>() : linkInformationResults.ToList();
            hasDuplicateResults = MesaUtilsBase.ParseBoolean(response[2]);
            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// The operation name has no "Get_" prefix. emailIds defaults to null and is sent in the
        /// fourth position even when omitted.
        /// </summary>
        public LinkedObject[] EmailAddress_GetAllLinkedItems(List<string> emailAddresses, List<int> linkedTypes, bool includeInactive = false, List<Guid> emailIds = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "EmailAddress_GetAllLinkedItems", RequestType = RequestType.Get });
            request.Add(emailAddresses);
            request.Add(linkedTypes);
            request.Add(includeInactive);
            request.Add(emailIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<LinkedObject>(0);
        }

        /// <summary>
        /// Takes plain arrays for the addresses and types, where EmailAddress_GetAllLinkedItems
        /// takes lists. Its argument order and defaults are otherwise the same.
        /// </summary>
        public Attachable[] GetAttachables(string[] emailAddresses, int[] linkedTypes, bool includeInactive = false, List<Guid> emailIds = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAttachables", RequestType = RequestType.Get });
            request.Add(emailAddresses);
            request.Add(linkedTypes);
            request.Add(includeInactive);
            request.Add(emailIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Attachable>(0);
        }

        /// <summary>
        /// The Outlook email object is the single argument, and the result is cast from slot 0.
        /// </summary>
        public OutlookCreateResult CreateOutlookMail(OutlookEmail emailObject)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CreateOutlookMail", RequestType = RequestType.Set });
            request.Add(emailObject);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as OutlookCreateResult;
        }

        /// <summary>
        /// emailId is a string here, not a Guid, and the email list follows it. The reply string is
        /// parsed from slot 0.
        /// </summary>
        public string LinkToEmail(string emailId, List<string> emailList)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_LinkToEmail", RequestType = RequestType.Set });
            request.Add(emailId);
            request.Add(emailList);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// The whole list is sent and one boolean is read back from slot 0.
        /// </summary>
        public bool EmailAddressExists(List<string> emailList)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_EmailAddressExists", RequestType = RequestType.Get });
            request.Add(emailList);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The email object, CrcId and CreateDate are sent in that order. The new message Guid is
        /// parsed from slot 0.
        /// </summary>
        public Guid AddEmailMessage(Email EmailInformation, int CrcId, DateTime CreateDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddEmailMessage", RequestType = RequestType.Set });
            request.Add(EmailInformation);
            request.Add(CrcId);
            request.Add(CreateDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// The current ref values are sent, then replaced from the reply: slot 0 becomes
        /// newCandidateId, slot 1 becomes existingCandidates and slot 2 becomes
        /// ParsedResumeIsValid. existingCandidates is reassigned to a new list, not filled in
        /// place. An object the caller held before the call is left unchanged, and a null reply
        /// array becomes an empty list.
        /// </summary>
        public void ParseResumeDocument(Guid attachmentId, bool createCandidate, Guid linkedObjectId, ref Guid newCandidateId, ref List<ListItem> existingCandidates, ref bool ParsedResumeIsValid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ParseResumeDocument", RequestType = RequestType.Set });
            request.Add(attachmentId);
            request.Add(createCandidate);
            request.Add(linkedObjectId);
            request.Add(newCandidateId);
            request.Add(existingCandidates);
            request.Add(ParsedResumeIsValid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            newCandidateId = MesaUtilsBase.ParseGuid(response[0]);
            ListItem[] existingCandidatesResults = response.GetArray<ListItem>(1);
            existingCandidates = existingCandidatesResults == null ? new List<ListItem>() : existingCandidatesResults.ToList();
            ParsedResumeIsValid = MesaUtilsBase.ParseBoolean(response[2]);
        }

        /// <summary>
        /// Although it is typed Get, the request sends both attachmentId and candidateId and reads
        /// an Attachment_SubmissionResult from slot 0.
        /// </summary>
        public Attachment_SubmissionResult SanitizeResumeDocument(Guid attachmentId, Guid candidateId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_SanitizeResumeDocument", RequestType = RequestType.Get });
            request.Add(attachmentId);
            request.Add(candidateId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as Attachment_SubmissionResult;
        }

        /// <summary>
        /// The candidate lookup model is sent as one argument, and the result is cast from slot 0.
        /// </summary>
        public Attachment_SubmissionResult AddThirdPartyHtmlResumeDocument(LookupCandidateModel info)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddThirdPartyHtmlResumeDocument", RequestType = RequestType.Set });
            request.Add(info);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as Attachment_SubmissionResult;
        }

        /// <summary>
        /// objectIds is a list and objectTypes an array; both are sent as single arguments before
        /// the ActiveObjects value.
        /// </summary>
        public BasicObject[] GetRelatedObjects(List<Guid> objectIds, int[] objectTypes, ActiveObjects activeObject)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetRelatedObjects", RequestType = RequestType.Get });
            request.Add(objectIds);
            request.Add(objectTypes);
            request.Add(activeObject);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<BasicObject>(0);
        }

        /// <summary>
        /// Sends objectType and parses a boolean from slot 0.
        /// </summary>
        public bool CanConflictCheck(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CanConflictCheck", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// This is the only method here that uses RequestType.Run. settingsId goes before
        /// importFileId, and the Guid parsed from slot 0 is returned.
        /// </summary>
        public Guid RunImport(Guid settingsId, Guid importFileId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Run_RunImport", RequestType = RequestType.Run });
            request.Add(settingsId);
            request.Add(importFileId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }
    }
}
