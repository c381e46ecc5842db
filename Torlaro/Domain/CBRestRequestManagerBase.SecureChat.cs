/*
 * Turns server operations for billing entries, prebills, secure chat and phone messaging, schema
 * lookups, authorization checks and object data into ordinary synchronous methods, all built the
 * same way. Each method gets a request from GetRequest, naming the remote operation by a string
 * and marking it Get or Set, adds its arguments in parameter order, sends it with Request, and
 * passes the response to HandleResponse before reading anything back. Results sit in numbered
 * response slots: a return value is in slot 0 and ref or out values follow from slot 1, while
 * methods returning void put their out values from slot 0. Slots are converted through
 * MesaUtilsBase parsers, an as-cast, or GetArray, and no fields are kept between calls in this
 * part of the class.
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
        /// Sends the matter id as the only argument and returns the name read from slot 0.
        /// </summary>
        public string GetBillingEntryMatterName(Guid matterId)
        {
            // MethodName travels as a string, so renaming the C# method leaves the request
            // unchanged, while editing this literal changes which remote operation is named; the
            // Get_ prefix here goes with RequestType.Get.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingEntryMatterName", RequestType = RequestType.Get });
            // Arguments are added in the same order as the parameters, and that position is the
            // only thing pairing a value with its place in the request, so reordering Add calls
            // shifts every later value.
            request.Add(matterId);
            CBAPIResponse response = Request(request);
            // HandleResponse runs before any slot is read, so whatever it does with the response
            // happens before the result is parsed.
            HandleResponse(response);

            // Slot 0 holds the single result; ParseString is called with false as its second
            // argument, as every string result in this file is.
            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Both dates travel as strings rather than DateTime, so their format is whatever the
        /// caller passes; the order is start date, end date, arrangement id, and nothing is read
        /// back.
        /// </summary>
        public void RunFlatFeeAllocations(string startDate, string endDate, int arrangementId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_RunFlatFeeAllocations", RequestType = RequestType.Set });
            request.Add(startDate);
            request.Add(endDate);
            request.Add(arrangementId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The whole FeeArrangement object goes as one argument; no slot is read afterwards, so the
        /// method returns as soon as HandleResponse does.
        /// </summary>
        public void RemoveAllocationsAndActivate(FeeArrangement feeArrangement)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_RemoveAllocationsAndActivate", RequestType = RequestType.Set });
            request.Add(feeArrangement);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The answer is worked out remotely from the invoice id alone and comes back as slot 0
        /// through ParseBoolean.
        /// </summary>
        public bool CheckPrebillForUnapprovedTime(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckPrebillForUnapprovedTime", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The whole id array goes in one request rather than one request per entry, and a single
        /// boolean comes back for the set as a whole.
        /// </summary>
        public bool CheckForUnapprovedEntries(Guid[] entryIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckForUnapprovedEntries", RequestType = RequestType.Get });
            request.Add(entryIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The id array is the only argument; no position value is sent alongside it and nothing is
        /// read back.
        /// </summary>
        public void SetEntryPosition(Guid[] entryIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetEntryPosition", RequestType = RequestType.Set });
            request.Add(entryIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The invoice id is nullable and is added as is, so a null id is sent rather than rejected
        /// here; the integer result comes from slot 0 through ParseInteger.
        /// </summary>
        public int CheckFeeArrangement(Guid? invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckFeeArrangement", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Same shape as SetEntryPosition: one Guid array argument, a Set request and no result.
        /// </summary>
        public void ResetInvoicePosition(Guid[] entryIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ResetInvoicePosition", RequestType = RequestType.Set });
            request.Add(entryIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Hours are passed as decimal, so a value such as 1.25 is held exactly rather than as a
        /// binary double.
        /// </summary>
        public void UpdateBillingEntryCredit(Guid entryId, decimal hours)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateBillingEntryCredit", RequestType = RequestType.Set });
            request.Add(entryId);
            request.Add(hours);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// One approval string follows the id array, so a single marker accompanies the whole array
        /// instead of one per entry.
        /// </summary>
        public void ApprovePostedEntries(Guid[] entryIds, string approvedString)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ApprovePostedEntries", RequestType = RequestType.Set });
            request.Add(entryIds);
            request.Add(approvedString);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Takes the same invoice id as the prebill model calls below and returns the boolean in
        /// slot 0.
        /// </summary>
        public bool CheckForPrebillSnapshot(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckForPrebillSnapshot", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The model travels as a string, so turning it into text is the caller's job; no version
        /// is sent here, unlike UpdatePrebillModel.
        /// </summary>
        public void SavePrebillModel(Guid invoiceId, string prebillModel)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SavePrebillModel", RequestType = RequestType.Set });
            request.Add(invoiceId);
            request.Add(prebillModel);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Adds the invoice id, then the version number, and returns the stored model string from
        /// slot 0.
        /// </summary>
        public string GetPrebillModel(Guid invoiceId, int version)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPrebillModel", RequestType = RequestType.Get });
            request.Add(invoiceId);
            request.Add(version);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Slot 0 is cast with as, so a value of any other type, or none, gives null instead of an
        /// exception, and callers must check for null.
        /// </summary>
        public PrebillSnapshotHistory GetPrebillSnapshotHistory(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPrebillSnapshotHistory", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PrebillSnapshotHistory;
        }

        /// <summary>
        /// Five arguments in the order invoice id, model, version, user name, user id; the user is
        /// sent both by name and by id, each exactly as given.
        /// </summary>
        public void UpdatePrebillModel(Guid invoiceId, string prebillModel, int version, string userName, Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdatePrebillModel", RequestType = RequestType.Set });
            request.Add(invoiceId);
            request.Add(prebillModel);
            request.Add(version);
            request.Add(userName);
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends user id, the outside-approval flag and then invoice id, so the invoice id comes
        /// last here; the result is an as-cast of slot 0 and may be null.
        /// </summary>
        public PrebillApprovalInvoiceInfo GetPrebillApprovalInvoiceInfo(Guid userId, bool outsideApproval, Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPrebillApprovalInvoiceInfo", RequestType = RequestType.Get });
            request.Add(userId);
            request.Add(outsideApproval);
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PrebillApprovalInvoiceInfo;
        }

        /// <summary>
        /// GetArray&lt;string&gt;(0) reads slot 0 as a string array with no null check, so whatever
        /// GetArray yields, null included, reaches the caller, unlike the list methods further down
        /// that swap null for an empty list.
        /// </summary>
        public string[] GetMatterIdandName(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMatterIdandName", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<string>(0);
        }

        /// <summary>
        /// A Set request that still returns a value: node id, action id and flag go out in that
        /// order and a boolean comes back in slot 0.
        /// </summary>
        public bool UpdateHasApprovalAction(int nodeId, int actionId, bool approvalaction)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateHasApprovalAction", RequestType = RequestType.Set });
            request.Add(nodeId);
            request.Add(actionId);
            request.Add(approvalaction);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The colour comes back as a plain string from slot 0; its format is not checked here.
        /// </summary>
        public string GetCurrentUserColor(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCurrentUserColor", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Only the node id is sent, without the action id that UpdateHasApprovalAction takes; the
        /// boolean comes from slot 0.
        /// </summary>
        public bool CheckHasApprovalAction(int nodeId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckHasApprovalAction", RequestType = RequestType.Get });
            request.Add(nodeId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The optional plural flag is always added, so a call such as GetObjectTypeName(3) still
        /// sends two arguments, with false in the second place.
        /// </summary>
        public string GetObjectTypeName(int objectType, bool plural = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectTypeName", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(plural);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends one billing entry id and returns the boolean in slot 0.
        /// </summary>
        public bool CheckIfEntryIsOnPosted(Guid billingEntryId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckIfEntryIsOnPosted", RequestType = RequestType.Get });
            request.Add(billingEntryId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Same shape as CheckIfEntryIsOnPosted: one billing entry id out, one boolean back from
        /// slot 0.
        /// </summary>
        public bool CheckIfEntryFlatRate(Guid billingEntryId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckIfEntryFlatRate", RequestType = RequestType.Get });
            request.Add(billingEntryId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The current date comes from the caller as a string rather than from the clock here, so
        /// the caller decides both the date and its format.
        /// </summary>
        public void PrebillFinalApproval(Guid invoiceId, string currentDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_PrebillFinalApproval", RequestType = RequestType.Set });
            request.Add(invoiceId);
            request.Add(currentDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends no arguments; the request carries only the method name and type, and the count is
        /// parsed from slot 0 with ParseInteger.
        /// </summary>
        public int GetPrebillLicenseActiveCount()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPrebillLicenseActiveCount", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// The List&lt;Guid&gt; is added as one argument, so the whole user list travels in a
        /// single request.
        /// </summary>
        public void UpdatePrebillApprovalLicenseUsers(List<Guid> users)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdatePrebillApprovalLicenseUsers", RequestType = RequestType.Set });
            request.Add(users);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Invoice id then current user id; the answer is the boolean in slot 0.
        /// </summary>
        public bool CheckForOutsideApprovals(Guid invoiceId, Guid currentUserId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckForOutsideApprovals", RequestType = RequestType.Get });
            request.Add(invoiceId);
            request.Add(currentUserId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// User id goes first, then object id; the array from GetArray is returned with no null
        /// check.
        /// </summary>
        public SecureChatDefinition[] GetSecureChatList(Guid userId, Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSecureChatList", RequestType = RequestType.Get });
            request.Add(userId);
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SecureChatDefinition>(0);
        }

        /// <summary>
        /// Two phone strings are sent, the caller's number first and plivoNumber second; the
        /// as-cast returns null when slot 0 is not a SecureChatMessages.
        /// </summary>
        public SecureChatMessages FindSecureChatIdSenderId(string phoneNumber, string plivoNumber)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FindSecureChatIdSenderId", RequestType = RequestType.Get });
            request.Add(phoneNumber);
            request.Add(plivoNumber);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SecureChatMessages;
        }

        /// <summary>
        /// Takes the same SecureChatMessages type that FindSecureChatIdSenderId returns and sends
        /// it whole as the only argument; nothing is read back.
        /// </summary>
        public void StoreSMSInSecureChatMessages(SecureChatMessages smsInfo)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_StoreSMSInSecureChatMessages", RequestType = RequestType.Set });
            request.Add(smsInfo);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Chat id then sender id; the member array from slot 0 is returned without a null check.
        /// </summary>
        public SecureChatMember[] FindOtherSecureChatMembers(Guid chatGuid, Guid senderGuid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FindOtherSecureChatMembers", RequestType = RequestType.Get });
            request.Add(chatGuid);
            request.Add(senderGuid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SecureChatMember>(0);
        }

        /// <summary>
        /// One phone string argument; a null from the as-cast reaches the caller unchanged.
        /// </summary>
        public SecureCallUserInfo FindSecureCallUserInfo(string plivoNumber)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FindSecureCallUserInfo", RequestType = RequestType.Get });
            request.Add(plivoNumber);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SecureCallUserInfo;
        }

        /// <summary>
        /// Four arguments in the order recipient user, chat id, message text, sender id; the sender
        /// goes last even though it names who wrote the text.
        /// </summary>
        public void CreateSecureChatSMSNotification(Guid userId, Guid chatGuid, string textMessage, Guid senderId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CreateSecureChatSMSNotification", RequestType = RequestType.Set });
            request.Add(userId);
            request.Add(chatGuid);
            request.Add(textMessage);
            request.Add(senderId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Chat id goes first and user id second, the reverse of GetSecureChatMuted and
        /// SetSecureChatMuted, so callers must watch which Guid goes where.
        /// </summary>
        public SecureChatThreadInformation GetSecureThreadMessagesAndMembers(Guid chatGuid, Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSecureThreadMessagesAndMembers", RequestType = RequestType.Get });
            request.Add(chatGuid);
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SecureChatThreadInformation;
        }

        /// <summary>
        /// User id then chat id; ParseBoolean turns slot 0 into the muted flag.
        /// </summary>
        public bool GetSecureChatMuted(Guid userId, Guid chatGuid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSecureChatMuted", RequestType = RequestType.Get });
            request.Add(userId);
            request.Add(chatGuid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Same user-then-chat order as GetSecureChatMuted, with the new flag in third place;
        /// nothing is read back.
        /// </summary>
        public void SetSecureChatMuted(Guid userId, Guid chatGuid, bool chatMuted)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetSecureChatMuted", RequestType = RequestType.Set });
            request.Add(userId);
            request.Add(chatGuid);
            request.Add(chatMuted);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// A local and a UTC date are both passed as strings, so the caller must supply the pair;
        /// neither is derived from the other here.
        /// </summary>
        public void SetSaveSecureChatWebMessage(Guid chatGuid, string text, string localDate, string utcDate, string url)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetSaveSecureChatWebMessage", RequestType = RequestType.Set });
            request.Add(chatGuid);
            request.Add(text);
            request.Add(localDate);
            request.Add(utcDate);
            request.Add(url);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Six arguments in fixed order: user, current object and its type, linked object and its
        /// type, phone number, so each type int follows the Guid it goes with; the new thread id is
        /// read from slot 0 with ParseGuid.
        /// </summary>
        public Guid SetCreateSecureChatThread(Guid currentUser, Guid currentObject, int objectType, Guid linkedObject, int linkedObjectType, string phoneNumber)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetCreateSecureChatThread", RequestType = RequestType.Set });
            request.Add(currentUser);
            request.Add(currentObject);
            request.Add(objectType);
            request.Add(linkedObject);
            request.Add(linkedObjectType);
            request.Add(phoneNumber);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// The incoming settingreturn and lastUpdate are sent as arguments too, then both are
        /// replaced from slots 1 and 2 while slot 0 is returned; a response holding x, y, z returns
        /// ParseString(x) and leaves settingreturn as ParseString(y) and lastUpdate as
        /// ParseDate(z).
        /// </summary>
        public string GetUserSettings(int settingsType, ref string settingreturn, ref DateTime lastUpdate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUserSettings", RequestType = RequestType.Get });
            request.Add(settingsType);
            request.Add(settingreturn);
            request.Add(lastUpdate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The ref values are reassigned only after HandleResponse, so they change just once
            // the response has been handled.
            settingreturn = MesaUtilsBase.ParseString(response[1], false);
            lastUpdate = MesaUtilsBase.ParseDate(response[2]);
            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends the object type alone; the SchemaObject is an as-cast of slot 0 and may be null.
        /// </summary>
        public SchemaObject GetSchemaObject(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSchemaObject", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SchemaObject;
        }

        /// <summary>
        /// The whole object comes back as a DataSet in slot 0; a value of another type gives null.
        /// </summary>
        public DataSet MesaObjectGetCompleteObject(Guid mesaObjId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_MesaObjectGetCompleteObject", RequestType = RequestType.Get });
            request.Add(mesaObjId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DataSet;
        }

        /// <summary>
        /// Ids and relationship types are both single strings, so how several values are packed
        /// into them is set by the caller.
        /// </summary>
        public DataSet MesaObjectGetRelatedObjectByRelationships(string objectIds, string relationshipTypes)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_MesaObjectGetRelatedObjectByRelationships", RequestType = RequestType.Get });
            request.Add(objectIds);
            request.Add(relationshipTypes);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DataSet;
        }

        /// <summary>
        /// Seven search arguments in a fixed order; maxCount, wildCardInfo and sysItemTypeSet are
        /// plain ints passed through untouched, and the DataSet in slot 0 is returned.
        /// </summary>
        public DataSet GetObjectFindItems(string searchObjectTypes, int itemType, int maxCount, int wildCardInfo, string find, int sysItemTypeSet, bool findInactive)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectFindItems", RequestType = RequestType.Get });
            request.Add(searchObjectTypes);
            request.Add(itemType);
            request.Add(maxCount);
            request.Add(wildCardInfo);
            request.Add(find);
            request.Add(sysItemTypeSet);
            request.Add(findInactive);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DataSet;
        }

        /// <summary>
        /// Four arguments, object type first and the inactive flag last; the result is the DataSet
        /// in slot 0.
        /// </summary>
        public DataSet GetObjectFindBulk(int mesaObjType, int itemType, string find, bool findInactive)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectFindBulk", RequestType = RequestType.Get });
            request.Add(mesaObjType);
            request.Add(itemType);
            request.Add(find);
            request.Add(findInactive);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DataSet;
        }

        /// <summary>
        /// Sends the current file descriptor, the buffer and the byte count, then replaces
        /// downloadFile from slot 1 and buffer from slot 2 and returns slot 0 as an int; because
        /// both are ref, passing the same variables again in a loop sends the descriptor and buffer
        /// as last returned.
        /// </summary>
        public int FileRead(ref MesaFile downloadFile, ref byte[] buffer, int bytesToRead)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FileRead", RequestType = RequestType.Get });
            request.Add(downloadFile);
            request.Add(buffer);
            request.Add(bytesToRead);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The as-cast means downloadFile becomes null when slot 1 is not a MesaFile, and
            // buffer becomes whatever GetArray yields for slot 2.
            downloadFile = response[1] as MesaFile;
            buffer = response.GetArray<byte>(2);
            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Object id then object type; the edit flag is slot 0 through ParseBoolean.
        /// </summary>
        public bool GetAuthorizedEdit(Guid objectId, int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAuthorizedEdit", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// allowRights is an int sent unchanged after id and type; the boolean answer is slot 0.
        /// </summary>
        public bool IsAuthorized(Guid objectId, int objectType, int allowRights)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_IsAuthorized", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(objectType);
            request.Add(allowRights);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The list of checks goes out as one argument and the answers come back as a new list
        /// built from the slot 0 array; a null array gives an empty list, so this method never
        /// returns null.
        /// </summary>
        public List<UserActionRecordSecurityModel> GetIsAuthorizedBulk(List<UserActionRecordSecurityModel> securityToCheck)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetIsAuthorizedBulk", RequestType = RequestType.Get });
            request.Add(securityToCheck);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            UserActionRecordSecurityModel[] results = response.GetArray<UserActionRecordSecurityModel>(0);
            return results == null ? new List<UserActionRecordSecurityModel>() : results.ToList();
        }

        /// <summary>
        /// Sends one object id; the NameGuidType is an as-cast of slot 0 and may be null.
        /// </summary>
        public NameGuidType GetNameGuidType(Guid objectid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNameGuidType", RequestType = RequestType.Get });
            request.Add(objectid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as NameGuidType;
        }

        /// <summary>
        /// If slot 0 is null, ?? substitutes 0 and Convert.ToInt64 yields 0; any other value goes
        /// through Convert.ToInt64, which accepts numeric types and numeric strings and throws on
        /// values it cannot convert.
        /// </summary>
        public long GetEmailSizeLimit()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetEmailSizeLimit", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return Convert.ToInt64(response[0] ?? 0);
        }

        /// <summary>
        /// The read offset is a long, so offsets past int.MaxValue (2,147,483,647) can be sent;
        /// each call returns one MesaFile from slot 0 and the caller supplies the next offset.
        /// </summary>
        public MesaFile EmailAttachmentDownload(EmailAttachmentInfo attachmentToDownload, long nextByteToRead)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_EmailAttachmentDownload", RequestType = RequestType.Get });
            request.Add(attachmentToDownload);
            request.Add(nextByteToRead);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MesaFile;
        }

        /// <summary>
        /// Object type then item type; the SchemaItem is an as-cast of slot 0.
        /// </summary>
        public SchemaItem ItemGet(int objectType, int itemType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ItemGet", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SchemaItem;
        }

        /// <summary>
        /// Looks up the same SchemaItem type as ItemGet, but from one field id string instead of
        /// two ints.
        /// </summary>
        public SchemaItem ItemGetFromFieldId(string fieldId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ItemGetFromFieldId", RequestType = RequestType.Get });
            request.Add(fieldId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SchemaItem;
        }

        /// <summary>
        /// Control name goes first and object type second, the reverse of most schema calls here,
        /// which send object type first.
        /// </summary>
        public int ItemTypeByCtrlName(string ctrlName, int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ItemTypeByCtrlName", RequestType = RequestType.Get });
            request.Add(ctrlName);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Object type then subtype; the boolean is slot 0.
        /// </summary>
        public bool IsValidSubType(int objectType, int subType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_IsValidSubType", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(subType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Same two arguments as IsValidSubType, but slot 0 is read as a string.
        /// </summary>
        public string SubTypeNameGet(int objectType, int subType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_SubTypeNameGet", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(subType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// The two optional nullable ints are always added, so BuildFieldId(5, 2) still sends four
        /// arguments, with null in the last two places.
        /// </summary>
        public string BuildFieldId(int objectType, int subType, int? parentType = null, int? parentField = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_BuildFieldId", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(subType);
            request.Add(parentType);
            request.Add(parentField);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Object type then item type; the label comes back as the string in slot 0.
        /// </summary>
        public string ItemLabelGet(int objectType, int itemType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ItemLabelGet", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Same arguments as ItemLabelGet, with slot 0 parsed as an int.
        /// </summary>
        public int ItemCtrlTypeGet(int objectType, int itemType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ItemCtrlTypeGet", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// A void method, so the out values start at slot 0: objectType from slot 0, itemType from
        /// slot 1, parentItemType from slot 2; the field id string is the only argument sent.
        /// </summary>
        public void ParseFieldId(string fieldId, out int objectType, out int itemType, out int parentItemType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ParseFieldId", RequestType = RequestType.Get });
            request.Add(fieldId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            objectType = MesaUtilsBase.ParseInteger(response[0]);
            itemType = MesaUtilsBase.ParseInteger(response[1]);
            parentItemType = MesaUtilsBase.ParseInteger(response[2]);
        }

        /// <summary>
        /// Also void, so tableName and columnName come from slots 0 and 1.
        /// </summary>
        public void ItemGetTableInformation(int objectType, int itemType, out string tableName, out string columnName)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ItemGetTableInformation", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            tableName = MesaUtilsBase.ParseString(response[0], false);
            columnName = MesaUtilsBase.ParseString(response[1], false);
        }

        /// <summary>
        /// Returns the boolean in slot 0 and fills the outs from slots 1 to 3; they are assigned
        /// before the return expression runs, so they are set on every normal return.
        /// </summary>
        public bool ParseReportingField(string reportField, out int fieldObjectType, out int fieldType, out string chain)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ParseReportingField", RequestType = RequestType.Get });
            request.Add(reportField);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            fieldObjectType = MesaUtilsBase.ParseInteger(response[1]);
            fieldType = MesaUtilsBase.ParseInteger(response[2]);
            chain = MesaUtilsBase.ParseString(response[3], false);
            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Object type then item type; the boolean in slot 0 is returned.
        /// </summary>
        public bool IsDateWithTime(int objectType, int itemType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_IsDateWithTime", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// ParseEnumerator is given default(FieldType), the enum's zero value, as its second
        /// argument alongside slot 0.
        /// </summary>
        public FieldType FieldTypeGet(int objectType, int itemType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FieldTypeGet", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseEnumerator<FieldType>(response[0], default(FieldType));
        }

        /// <summary>
        /// A null array in slot 0 becomes an empty list, so callers can enumerate the result
        /// without a null check.
        /// </summary>
        public List<SchemaItem> GetLookupFields(int objectType, int lookupType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetLookupFields", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(lookupType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            SchemaItem[] results = response.GetArray<SchemaItem>(0);
            return results == null ? new List<SchemaItem>() : results.ToList();
        }

        /// <summary>
        /// Same null-to-empty handling as GetLookupFields, with only the object type sent.
        /// </summary>
        public List<SchemaItem> GetObjectFormItems(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectFormItems", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            SchemaItem[] results = response.GetArray<SchemaItem>(0);
            return results == null ? new List<SchemaItem>() : results.ToList();
        }

        /// <summary>
        /// Object type then item type; the CBDateFormat is an as-cast of slot 0 and may be null.
        /// </summary>
        public CBDateFormat GetDefaultDateFormat(int objectType, int itemType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDefaultDateFormat", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBDateFormat;
        }

        /// <summary>
        /// Sends the single int argument and casts slot 0 to PluginInfo, giving null for any other
        /// type.
        /// </summary>
        public PluginInfo GetPluginInfoById(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPluginInfoById", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PluginInfo;
        }

        /// <summary>
        /// The formula array from slot 0 is turned into a list, and null becomes an empty list.
        /// </summary>
        public List<FormulaModel> ReadForumlas(int objectType, int itemType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ReadForumlas", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            FormulaModel[] results = response.GetArray<FormulaModel>(0);
            return results == null ? new List<FormulaModel>() : results.ToList();
        }

        /// <summary>
        /// The C# method name repeats the Get_ prefix used in MethodName; no arguments are sent,
        /// and slot 0 is cast to DataTable rather than DataSet.
        /// </summary>
        public DataTable Get_GetAppRegistry()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAppRegistry", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DataTable;
        }

        /// <summary>
        /// Four arguments: type, name search string, inactive flag, full-details flag; the DataSet
        /// is slot 0.
        /// </summary>
        public DataSet UsersGetRoles(int type, string nameSearchString, bool findInactive, bool getFullRoleDetails)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_UsersGetRoles", RequestType = RequestType.Get });
            request.Add(type);
            request.Add(nameSearchString);
            request.Add(findInactive);
            request.Add(getFullRoleDetails);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DataSet;
        }

        /// <summary>
        /// User id, object type and the all-fields flag in that order; the DataSet is slot 0.
        /// </summary>
        public DataSet GetDefaultValues(Guid userId, int objectType, bool allFields)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDefaultValues", RequestType = RequestType.Get });
            request.Add(userId);
            request.Add(objectType);
            request.Add(allFields);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DataSet;
        }

        /// <summary>
        /// The int array from slot 0 becomes a List&lt;int&gt;, and null becomes an empty list.
        /// </summary>
        public List<int> ItemsGetByCtsType(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ItemsGetByCtsType", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            int[] results = response.GetArray<int>(0);
            return results == null ? new List<int>() : results.ToList();
        }

        /// <summary>
        /// itemValue is typed object, so any value is added as is and its conversion is left to the
        /// request; the matching id is parsed from slot 0 with ParseGuid.
        /// </summary>
        public Guid MesaObjectGetObjectByItemValue(int mesaObjectType, int itemType, object itemValue)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_MesaObjectGetObjectByItemValue", RequestType = RequestType.Get });
            request.Add(mesaObjectType);
            request.Add(itemType);
            request.Add(itemValue);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Here the C# method name matches the MethodName string; four arguments go out and a
        /// boolean comes back.
        /// </summary>
        public bool Get_ItemExists(int objectType, int itemType, Guid objectId, bool isBulkType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ItemExists", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(itemType);
            request.Add(objectId);
            request.Add(isBulkType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends the object type alone; the drop-down values are an as-cast of slot 0.
        /// </summary>
        public SchemaItemDropDownValues GetAllDropDownValues(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAllDropDownValues", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SchemaItemDropDownValues;
        }

        /// <summary>
        /// Slot 0 holds the DataSet and slot 1 the edit flag; canEdit is assigned first, so it is
        /// set even when slot 0 is not a DataSet and null is returned.
        /// </summary>
        public DataSet GetObjectData(Guid objectId, out bool canEdit)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectData", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            canEdit = MesaUtilsBase.ParseBoolean(response[1]);
            return response[0] as DataSet;
        }

        /// <summary>
        /// Eight arguments in order; lookupId and rowCount go out with their incoming values and
        /// come back replaced from slots 1 and 2 while the DataSet is slot 0, so after each call
        /// the caller's variables hold the returned values and are sent as such on the next call.
        /// </summary>
        public DataSet LookupGetObjectsOutlook(ref Guid lookupId, int objectType, int startRow, int pageSize, string search, bool bAsc, bool bGetLastRow, ref int rowCount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_LookupGetObjectsOutlook", RequestType = RequestType.Get });
            request.Add(lookupId);
            request.Add(objectType);
            request.Add(startRow);
            request.Add(pageSize);
            request.Add(search);
            request.Add(bAsc);
            request.Add(bGetLastRow);
            request.Add(rowCount);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            lookupId = MesaUtilsBase.ParseGuid(response[1]);
            rowCount = MesaUtilsBase.ParseInteger(response[2]);
            return response[0] as DataSet;
        }

        /// <summary>
        /// All relationships are packed into one string, so its format is up to the caller; nothing
        /// is read back.
        /// </summary>
        public void MesaObjectSetMultipleRelationships(Guid parentObject, string relationString)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MesaObjectSetMultipleRelationships", RequestType = RequestType.Set });
            request.Add(parentObject);
            request.Add(relationString);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends only a DateTime cutoff and reads nothing back.
        /// </summary>
        public void AuditLogClearLog(DateTime maxDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AuditLogClearLog", RequestType = RequestType.Set });
            request.Add(maxDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// One value is sent with the whole object id string, not one value per object; value is
        /// typed object and is added as is.
        /// </summary>
        public void SetFieldValues(string objectIds, int objectType, int parentFieldType, int itemType, object value)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetFieldValues", RequestType = RequestType.Set });
            request.Add(objectIds);
            request.Add(objectType);
            request.Add(parentFieldType);
            request.Add(itemType);
            request.Add(value);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Object id then subtype, as a Set request with no result.
        /// </summary>
        public void MesaObjectSetSubType(Guid mesaObjId, int subType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MesaObjectSetSubType", RequestType = RequestType.Set });
            request.Add(mesaObjId);
            request.Add(subType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The relate flag is sent third, after both ids, so one operation name covers both flag
        /// values.
        /// </summary>
        public void MesaObjectRelate(Guid mesaObjId1, Guid mesaObjId2, bool relate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MesaObjectRelate", RequestType = RequestType.Set });
            request.Add(mesaObjId1);
            request.Add(mesaObjId2);
            request.Add(relate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// No arguments; the request carries only the method name and type.
        /// </summary>
        public void UsersCreateContacts()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UsersCreateContacts", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Object type, item type, parent object id, object id in that order; nothing is read back.
        /// </summary>
        public void ObjectSetAs(int objectType, int itemType, Guid parentObjectID, Guid objectID)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ObjectSetAs", RequestType = RequestType.Set });
            request.Add(objectType);
            request.Add(itemType);
            request.Add(parentObjectID);
            request.Add(objectID);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Source, destination, text and client site strings go out in that order; nothing is read
        /// back.
        /// </summary>
        public void CBDSPlivoSendMessage(string src, string dst, string text, string clientSite)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CBDSPlivoSendMessage", RequestType = RequestType.Set });
            request.Add(src);
            request.Add(dst);
            request.Add(text);
            request.Add(clientSite);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// totalAmount is a string here, while UpdateSMSInSecureChatMessages takes a double price,
        /// so no numeric conversion happens on this path.
        /// </summary>
        public void CBDSPlivoReceiveMessage(string src, string dst, string text, string totalAmount, string messageUid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CBDSPlivoReceiveMessage", RequestType = RequestType.Set });
            request.Add(src);
            request.Add(dst);
            request.Add(text);
            request.Add(totalAmount);
            request.Add(messageUid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// A Set request that still returns a string from slot 0, built from the caller,
        /// destination and call id strings.
        /// </summary>
        public string CBDSPlivoReceiveCall(string src, string dst, string callUid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CBDSPlivoReceiveCall", RequestType = RequestType.Set });
            request.Add(src);
            request.Add(dst);
            request.Add(callUid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Arguments go as message id, amount, to, from, date; swapping to and from at the call
        /// site would not be caught here, since all are strings.
        /// </summary>
        public void CBDSPlivoSendStatusUpdate(string messageUUID, string totalAmount, string to, string from, string date)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CBDSPlivoSendStatusUpdate", RequestType = RequestType.Set });
            request.Add(messageUUID);
            request.Add(totalAmount);
            request.Add(to);
            request.Add(from);
            request.Add(date);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Chat id then current object id; the result is an as-cast of slot 0.
        /// </summary>
        public SecureChatUsersandLinkedContacts GetUsersAndLinkedContacts(Guid chatGuid, Guid currentObject)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUsersAndLinkedContacts", RequestType = RequestType.Get });
            request.Add(chatGuid);
            request.Add(currentObject);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SecureChatUsersandLinkedContacts;
        }

        /// <summary>
        /// One object id; the phone number array is returned straight from GetArray with no null
        /// check.
        /// </summary>
        public SecureChatPhoneNumberSelect[] GetPhoneNumbersByObject(Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPhoneNumbersByObject", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SecureChatPhoneNumberSelect>(0);
        }

        /// <summary>
        /// The member type int and phone number follow the chat and member ids.
        /// </summary>
        public void AddMemberToSecureChat(Guid chatGuid, Guid memberId, int memberType, string phoneNumber)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddMemberToSecureChat", RequestType = RequestType.Set });
            request.Add(chatGuid);
            request.Add(memberId);
            request.Add(memberType);
            request.Add(phoneNumber);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Object id then object type; the linked items are an as-cast of slot 0.
        /// </summary>
        public SecureChatLinkedObjects GetSecureChatLinkedItems(Guid objectId, int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSecureChatLinkedItems", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SecureChatLinkedObjects;
        }

        /// <summary>
        /// A Set request that returns its outcome as the boolean in slot 0.
        /// </summary>
        public bool DeleteSecureChatThread(Guid chatGuid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteSecureChatThread", RequestType = RequestType.Set });
            request.Add(chatGuid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Same shape as DeleteSecureChatThread: one chat id out, one boolean back.
        /// </summary>
        public bool UnlinkSecureChatThread(Guid chatGuid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UnlinkSecureChatThread", RequestType = RequestType.Set });
            request.Add(chatGuid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// One chat id; the member array from slot 0 is returned without a null check.
        /// </summary>
        public SecureChatMemberInformation[] GetSecureChatMemberList(Guid chatGuid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSecureChatMemberList", RequestType = RequestType.Get });
            request.Add(chatGuid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SecureChatMemberInformation>(0);
        }

        /// <summary>
        /// Chat id then member id, with the boolean outcome read from slot 0.
        /// </summary>
        public bool AssignNumberToNewMember(Guid chatGuid, Guid memberId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AssignNumberToNewMember", RequestType = RequestType.Set });
            request.Add(chatGuid);
            request.Add(memberId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Same chat-then-member order as AssignNumberToNewMember, but nothing is read back.
        /// </summary>
        public void SecureChatRemoveMember(Guid chatGuid, Guid memberId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SecureChatRemoveMember", RequestType = RequestType.Set });
            request.Add(chatGuid);
            request.Add(memberId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Chat id, member id and the new phone string; the boolean outcome is slot 0.
        /// </summary>
        public bool SecureChatUpdatePhoneNumber(Guid chatGuid, Guid memberId, string phoneNumber)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SecureChatUpdatePhoneNumber", RequestType = RequestType.Set });
            request.Add(chatGuid);
            request.Add(memberId);
            request.Add(phoneNumber);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// One report id; the boolean in slot 0 is returned.
        /// </summary>
        public bool GetReportRunOnOpen(int reportId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReportRunOnOpen", RequestType = RequestType.Get });
            request.Add(reportId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The whole id array goes in one request and one boolean covers all of them.
        /// </summary>
        public bool CheckEntriesForEditPermission(Guid[] ids)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckEntriesForEditPermission", RequestType = RequestType.Get });
            request.Add(ids);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Same single-array, single-boolean shape as CheckEntriesForEditPermission.
        /// </summary>
        public bool CheckInvoicesHasPayment(Guid[] ids)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckInvoicesHasPayment", RequestType = RequestType.Get });
            request.Add(ids);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// One chat id; the definition is an as-cast of slot 0 and may be null.
        /// </summary>
        public SecureChatDefinition GetSecureChatDefinitionFromId(Guid chatId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSecureChatDefinitionFromId", RequestType = RequestType.Get });
            request.Add(chatId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SecureChatDefinition;
        }

        /// <summary>
        /// No arguments; the settings array is returned from GetArray without a null check.
        /// </summary>
        public SecurePhoneNumberSettings[] GetPhoneNumbersForSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPhoneNumbersForSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SecurePhoneNumberSettings>(0);
        }

        /// <summary>
        /// The related id is parsed from slot 0 with ParseGuid.
        /// </summary>
        public Guid GetSecureChatMatter(Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSecureChatMatter", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// The date is a caller-formatted string, and this Set request returns a boolean from slot
        /// 0.
        /// </summary>
        public bool UpdateAccountingSettingsCheckDate(string fromDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateAccountingSettingsCheckDate", RequestType = RequestType.Set });
            request.Add(fromDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The reminder ids travel as one array argument in a single request.
        /// </summary>
        public void MarkDuplicateRemindersRead(Guid[] reminderIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MarkDuplicateRemindersRead", RequestType = RequestType.Set });
            request.Add(reminderIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// success is sent with its incoming value and then overwritten from slot 1, while slot 0
        /// is returned; a response holding a message and true returns that message and leaves
        /// success true whatever was passed in.
        /// </summary>
        public string AddSecureChatNumber(string phoneNumber, string url, ref bool success)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddSecureChatNumber", RequestType = RequestType.Set });
            request.Add(phoneNumber);
            request.Add(url);
            request.Add(success);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            success = MesaUtilsBase.ParseBoolean(response[1]);
            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Same slot layout as AddSecureChatNumber: message in slot 0, success in slot 1.
        /// </summary>
        public string DeleteSecureChatNumber(string phoneNumber, string url, ref bool success)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteSecureChatNumber", RequestType = RequestType.Set });
            request.Add(phoneNumber);
            request.Add(url);
            request.Add(success);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            success = MesaUtilsBase.ParseBoolean(response[1]);
            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// The settings array is sent whole as one argument; nothing is read back.
        /// </summary>
        public void SaveSecureChatAssignedTimekeepers(SecurePhoneNumberSettings[] settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveSecureChatAssignedTimekeepers", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Chat id, message and url strings in that order, with no result.
        /// </summary>
        public void SendAutoMessage(Guid chatGuid, string message, string url)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SendAutoMessage", RequestType = RequestType.Set });
            request.Add(chatGuid);
            request.Add(message);
            request.Add(url);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Object id then object type; the boolean is slot 0.
        /// </summary>
        public bool CheckObjectForEditPermission(Guid objectId, int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckObjectForEditPermission", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// One user id; the count is parsed from slot 0 with ParseInteger.
        /// </summary>
        public int GetUpcomingPrebills(Guid currentUserId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUpcomingPrebills", RequestType = RequestType.Get });
            request.Add(currentUserId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Ten string arguments in fixed order; times, duration, price and both ids are all
        /// strings, so any parsing of them happens after they leave this method.
        /// </summary>
        public void CBDSSavePlivoCallMetaData(string to, string from, string startTime, string utcStartTime, string duration, string callUid, string callPrice, string plivoNumber, string matterId, string contactId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CBDSSavePlivoCallMetaData", RequestType = RequestType.Set });
            request.Add(to);
            request.Add(from);
            request.Add(startTime);
            request.Add(utcStartTime);
            request.Add(duration);
            request.Add(callUid);
            request.Add(callPrice);
            request.Add(plivoNumber);
            request.Add(matterId);
            request.Add(contactId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// No arguments; the assigned number comes back as the string in slot 0.
        /// </summary>
        public string GetPlivoAssignedNumber()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPlivoAssignedNumber", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Five strings in the order to, from, local start time, UTC start time, duration; nothing
        /// is read back.
        /// </summary>
        public void CreateCallBillableEvent(string to, string from, string startTime, string utcStartTime, string duration)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CreateCallBillableEvent", RequestType = RequestType.Set });
            request.Add(to);
            request.Add(from);
            request.Add(startTime);
            request.Add(utcStartTime);
            request.Add(duration);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Unlike CBDSPlivoSendStatusUpdate, which takes similar status data as strings, this takes
        /// a Guid message id and a double price.
        /// </summary>
        public void UpdateSMSInSecureChatMessages(Guid messageUid, double price, string to, string from, string date)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateSMSInSecureChatMessages", RequestType = RequestType.Set });
            request.Add(messageUid);
            request.Add(price);
            request.Add(to);
            request.Add(from);
            request.Add(date);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Eight typed arguments; compare CBDSSavePlivoCallMetaData, which sends similar call
        /// details all as strings.
        /// </summary>
        public void CreateCallLogEntry(Guid callUid, double price, string to, string from, string date, int duration, Guid matterId, Guid contactId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CreateCallLogEntry", RequestType = RequestType.Set });
            request.Add(callUid);
            request.Add(price);
            request.Add(to);
            request.Add(from);
            request.Add(date);
            request.Add(duration);
            request.Add(matterId);
            request.Add(contactId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Phone number then client site; this Set request returns the string in slot 0.
        /// </summary>
        public string CBDSAddPhoneNumber(string phoneNumber, string clientSite)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CBDSAddPhoneNumber", RequestType = RequestType.Set });
            request.Add(phoneNumber);
            request.Add(clientSite);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Same arguments and slot layout as CBDSAddPhoneNumber.
        /// </summary>
        public string CBDSDeletePhoneNumber(string phoneNumber, string clientSite)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CBDSDeletePhoneNumber", RequestType = RequestType.Set });
            request.Add(phoneNumber);
            request.Add(clientSite);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// One phone string; the caller id comes back as the string in slot 0.
        /// </summary>
        public string CBDSGetOutboundCallerId(string phoneNumber)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CBDSGetOutboundCallerId", RequestType = RequestType.Get });
            request.Add(phoneNumber);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Same one-string-in, one-string-out shape as CBDSGetOutboundCallerId, under a different
        /// operation name.
        /// </summary>
        public string GetOutboundId(string phoneNumber)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetOutboundId", RequestType = RequestType.Get });
            request.Add(phoneNumber);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// All invoice ids go in one array argument, with no result read.
        /// </summary>
        public void QueuePrebillApprovalUsers(Guid[] invoiceIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_QueuePrebillApprovalUsers", RequestType = RequestType.Set });
            request.Add(invoiceIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// One activity id; the boolean is slot 0.
        /// </summary>
        public bool CheckIfActivityInOutlook(Guid activityId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckIfActivityInOutlook", RequestType = RequestType.Get });
            request.Add(activityId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The settings object is sent whole as the only argument.
        /// </summary>
        public void SetBankAccountSecurityRights(BankAccountSecuritySettings settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetBankAccountSecurityRights", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The MethodName uses an O365_ prefix instead of Get_ while still marked RequestType.Get;
        /// a null array in slot 0 becomes an empty list.
        /// </summary>
        public List<EventAttendeeResponse> O365_GetResponsesByActivityId(Guid activityId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "O365_GetResponsesByActivityId", RequestType = RequestType.Get });
            request.Add(activityId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            EventAttendeeResponse[] results = response.GetArray<EventAttendeeResponse>(0);
            return results == null ? new List<EventAttendeeResponse>() : results.ToList();
        }

        /// <summary>
        /// Object id then object type; the Office365Info is an as-cast of slot 0 and may be null.
        /// </summary>
        public Office365Info GetOffice365Info(Guid objectId, int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetOffice365Info", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as Office365Info;
        }

        /// <summary>
        /// Named with Set_ and sent as a Set request, yet returns the AttachmentCollection cast
        /// from slot 0.
        /// </summary>
        public AttachmentCollection AttachEmbeddedImages(int templateId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AttachEmbeddedImages", RequestType = RequestType.Set });
            request.Add(templateId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as AttachmentCollection;
        }

        /// <summary>
        /// errMessage comes from slot 1, chartId from slot 2 and the boolean from slot 0; all three
        /// are read unconditionally, so both outs are assigned even when the result is false.
        /// </summary>
        public bool SaveChartFromWizard(ChartWizardEditModel chartData, out string errMessage, out Guid chartId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveChartFromWizard", RequestType = RequestType.Set });
            request.Add(chartData);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            errMessage = MesaUtilsBase.ParseString(response[1], false);
            chartId = MesaUtilsBase.ParseGuid(response[2]);
            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Takes the Guid type that SaveChartFromWizard returns through chartId; the model is an
        /// as-cast of slot 0 and may be null.
        /// </summary>
        public ChartWizardEditModel GetChartForWizard(Guid chartId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetChartForWizard", RequestType = RequestType.Get });
            request.Add(chartId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ChartWizardEditModel;
        }
    }
}
