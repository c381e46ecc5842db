/*
 * Issues one named API request per public method, covering process status tracking, tag and grid
 * searches, attachments and file nodes, mail merge templates, tasks and kanban boards, matter
 * metrics, database partitions, formula recalculation, bulk utilities, invoices and billing
 * reports. Every method follows the same sequence: GetRequest builds a CBAPIRequest from a
 * RequestMethod whose MethodName prefix (Get_, Set_ or Run_) matches its RequestType, the
 * arguments go in through Add calls in parameter order, Request sends it, and HandleResponse
 * receives the CBAPIResponse before any result slot is read. Results are read by position: slot 0
 * carries the main value, and methods that hand back two values read them from slots 0 and 1.
 * These methods keep no fields of their own, so the only link between calls is the Guids and ints
 * one call returns and another takes, such as result set ids and process ids.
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
        /// Sent under the Set_ prefix with RequestType.Set even though it hands data back;
        /// typeOfImport is the only argument, and slot 0 is read as an ImportSettingsInfo array
        /// through GetArray.
        /// </summary>
        public ImportSettingsInfo[] ImportGetSettingsFiles(UploadFileType typeOfImport)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ImportGetSettingsFiles", RequestType = RequestType.Set });
            request.Add(typeOfImport);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ImportSettingsInfo>(0);
        }

        /// <summary>
        /// Looks up the status of one process; details is sent as the second argument exactly as
        /// given, and nothing in this method depends on its value.
        /// </summary>
        public ProcessStatus GetProcessStatus(Guid processId, bool details)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetProcessStatus", RequestType = RequestType.Get });
            request.Add(processId);
            request.Add(details);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The type test guards the cast: when slot 0 holds a ProcessStatus it is cast and
            // returned, and in every other case, including a null slot, the caller gets
            // default(ProcessStatus) instead of an InvalidCastException.
            return response[0] is ProcessStatus ? (ProcessStatus)response[0] : default(ProcessStatus);
        }

        /// <summary>
        /// Takes the same processId as GetProcessStatus but calls the Repeat method with no details
        /// flag, so the request carries one argument instead of two.
        /// </summary>
        public ProcessStatus GetProcessStatusRepeat(Guid processId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetProcessStatusRepeat", RequestType = RequestType.Get });
            request.Add(processId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Uses the same guarded cast as GetProcessStatus, so a missing or mistyped slot 0
            // yields default(ProcessStatus) rather than an exception.
            return response[0] is ProcessStatus ? (ProcessStatus)response[0] : default(ProcessStatus);
        }

        /// <summary>
        /// Reports progress as three positional arguments, id then percent then text;
        /// currentPercent is not range-checked here, so a value such as 150 or -5 is sent
        /// unchanged. No result slot is read.
        /// </summary>
        public void SetProcessStatus(Guid processId, int currentPercent, string message)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetProcessStatus", RequestType = RequestType.Set });
            request.Add(processId);
            request.Add(currentPercent);
            request.Add(message);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Only asks for the process to be cancelled and reads nothing back;
        /// ProcessHasBeenCancelled is the shown way to learn the outcome for the same processId.
        /// </summary>
        public void CancelProcess(Guid processId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CancelProcess", RequestType = RequestType.Set });
            request.Add(processId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Answers for a single processId; unlike the ProcessStatus readers above, slot 0 is
        /// converted through ParseBoolean instead of a type test and cast.
        /// </summary>
        public bool ProcessHasBeenCancelled(Guid processId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ProcessHasBeenCancelled", RequestType = RequestType.Get });
            request.Add(processId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends only the process id and reads no result, so success is known only from
        /// HandleResponse returning.
        /// </summary>
        public void ClearProcessStatus(Guid processId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ClearProcessStatus", RequestType = RequestType.Set });
            request.Add(processId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Takes its arguments in the same order as SetProcessStatus (id, percent, text) but calls
        /// the exception method, so swapping the two calls at a call site changes the meaning
        /// without any compile error.
        /// </summary>
        public void SetProcessException(Guid processId, int percentComplete, string errorMessage)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetProcessException", RequestType = RequestType.Set });
            request.Add(processId);
            request.Add(percentComplete);
            request.Add(errorMessage);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Runs a tag query and returns two values from one response: the Guid in slot 0 names the
        /// result set and rowCount comes from slot 1. That Guid has the type GetGridPage and
        /// GetGridPageWithFieldInfo take as resultsId.
        /// </summary>
        public Guid RunTagSearch(TagSearch query, out int rowCount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_RunTagSearch", RequestType = RequestType.Get });
            request.Add(query);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The out parameter has to be assigned before the method returns, so it is filled
            // first; swapping the indexes here would hand the Guid slot to ParseInteger and the
            // count slot to ParseGuid.
            rowCount = MesaUtilsBase.ParseInteger(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Uses the same slot layout as RunTagSearch, Guid in slot 0 and row count in slot 1, for a
        /// DailyReportSearch query.
        /// </summary>
        public Guid RunDailyReportSearch(DailyReportSearch query, out int rowCount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_RunDailyReportSearch", RequestType = RequestType.Get });
            request.Add(query);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            rowCount = MesaUtilsBase.ParseInteger(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Fetches one page of an existing result set; resultsId, objectType, startRow, pageSize
        /// and viewId are sent in that order, and since four of them are ints, swapping startRow
        /// and pageSize still compiles but asks for a different page.
        /// </summary>
        public BasicObject[] GetGridPage(Guid resultsId, int objectType, int startRow, int pageSize, int viewId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetGridPage", RequestType = RequestType.Get });
            request.Add(resultsId);
            request.Add(objectType);
            request.Add(startRow);
            request.Add(pageSize);
            request.Add(viewId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // GetArray reads slot 0 as a BasicObject array; no null-to-empty substitution is done
            // here, unlike GetNodeCollection.
            return response.GetArray<BasicObject>(0);
        }

        /// <summary>
        /// Sends the same five arguments as GetGridPage but reads a single ObjectListResult; the as
        /// cast turns a slot of any other type into null, so callers need a null check.
        /// </summary>
        public ObjectListResult GetGridPageWithFieldInfo(Guid resultsId, int objectType, int startRow, int pageSize, int viewId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetGridPageWithFieldInfo", RequestType = RequestType.Get });
            request.Add(resultsId);
            request.Add(objectType);
            request.Add(startRow);
            request.Add(pageSize);
            request.Add(viewId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ObjectListResult;
        }

        /// <summary>
        /// Sends the result set id and objectType followed by the target item (ItemId, itemType)
        /// and pageSize, and returns slot 0 converted by ParseInteger.
        /// </summary>
        public int AddResultSetToLineItem(Guid resultsId, int objectType, Guid ItemId, int itemType, int pageSize)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddResultSetToLineItem", RequestType = RequestType.Set });
            request.Add(resultsId);
            request.Add(objectType);
            request.Add(ItemId);
            request.Add(itemType);
            request.Add(pageSize);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Returns the text of the given attachment; slot 0 goes through ParseString with false as
        /// its second argument, the same call every string result in this class uses.
        /// </summary>
        public string GetWordDocumentText(Guid attachmentId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetWordDocumentText", RequestType = RequestType.Get });
            request.Add(attachmentId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// A yes-or-no check keyed only by objectType, with slot 0 converted by ParseBoolean.
        /// </summary>
        public bool AllowedToCreate(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_AllowedToCreate", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Reads no result slot, so the caller learns only that HandleResponse returned; any
        /// converted file has to be fetched through another call.
        /// </summary>
        public void ConvertAttachmentDocToDocx(Guid attachmentId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ConvertAttachmentDocToDocx", RequestType = RequestType.Set });
            request.Add(attachmentId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Unlike ConvertAttachmentDocToDocx, this conversion reads slot 0 back, as a CBFileInfo;
        /// the as cast yields null when the slot holds anything else.
        /// </summary>
        public CBFileInfo ConvertAttachmentToPdf(Guid attachmentId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ConvertAttachmentToPdf", RequestType = RequestType.Set });
            request.Add(attachmentId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBFileInfo;
        }

        /// <summary>
        /// attachmentId is a string here, while DeleteTemporaryAttachment takes a Guid, so a caller
        /// holding a Guid has to turn it into text before calling.
        /// </summary>
        public string GetTemporaryAttachmentPath(string attachmentId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTemporaryAttachmentPath", RequestType = RequestType.Get });
            request.Add(attachmentId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Takes the attachment as a Guid and reads no result.
        /// </summary>
        public void DeleteTemporaryAttachment(Guid attachmentId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteTemporaryAttachment", RequestType = RequestType.Set });
            request.Add(attachmentId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The optional parameters are sent even when omitted, parentObjectId as null, parentItemId
        /// as -1 and sendToSharePoint as false, so the request always carries four arguments in
        /// this order.
        /// </summary>
        public void FinalizeAttachmentUpload(Guid attachmentId, Guid? parentObjectId = null, long parentItemId = -1, bool sendToSharePoint = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_FinalizeAttachmentUpload", RequestType = RequestType.Set });
            request.Add(attachmentId);
            request.Add(parentObjectId);
            request.Add(parentItemId);
            request.Add(sendToSharePoint);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The defaults start = 1 and take = -1 are sent unchanged alongside path; this method
        /// gives them no meaning of its own.
        /// </summary>
        public List<FileSystemNodeCollection> GetNodeCollection(string path, int start = 1, int take = -1)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNodeCollection", RequestType = RequestType.Get });
            request.Add(path);
            request.Add(start);
            request.Add(take);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            FileSystemNodeCollection[] results = response.GetArray<FileSystemNodeCollection>(0);
            // A null array becomes an empty list, so callers can enumerate the result without a
            // null check; for example, an array of three nodes becomes a three-item list through
            // ToList.
            return results == null ? new List<FileSystemNodeCollection>() : results.ToList();
        }

        /// <summary>
        /// Keyed by objectType instead of a path, with the same null-to-empty list rule as
        /// GetNodeCollection.
        /// </summary>
        public List<FileSystemNodeCollection> GetMappedNodeCollection(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMappedNodeCollection", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            FileSystemNodeCollection[] results = response.GetArray<FileSystemNodeCollection>(0);
            return results == null ? new List<FileSystemNodeCollection>() : results.ToList();
        }

        /// <summary>
        /// Items are addressed here by a long itemId, not by a path string as in GetNodeCollection
        /// and AddNewFolder.
        /// </summary>
        public void RenameItem(long itemId, string newName)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_RenameItem", RequestType = RequestType.Set });
            request.Add(itemId);
            request.Add(newName);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Returns the node read from slot 0, or null when that slot is not a
        /// FileSystemNodeCollection.
        /// </summary>
        public FileSystemNodeCollection AddNewFolder(string collectionPath, string folderName)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddNewFolder", RequestType = RequestType.Set });
            request.Add(collectionPath);
            request.Add(folderName);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as FileSystemNodeCollection;
        }

        /// <summary>
        /// itemId defaults to null and is still added, so the request always has two arguments even
        /// when only path is supplied.
        /// </summary>
        public FileSystemNodeCollection GetItem(string path, long? itemId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetItem", RequestType = RequestType.Get });
            request.Add(path);
            request.Add(itemId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as FileSystemNodeCollection;
        }

        /// <summary>
        /// Sends three ids in the order objectType, queryId, statusId and reads no result; statusId
        /// is a Guid like the process ids used by the status methods.
        /// </summary>
        public void PopulateTypeFolder(int objectType, int queryId, Guid statusId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_PopulateTypeFolder", RequestType = RequestType.Set });
            request.Add(objectType);
            request.Add(queryId);
            request.Add(statusId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Reads slot 0 as a WordAddinSession, with null when it is missing or of another type.
        /// </summary>
        public WordAddinSession GetWordSessionInfo(Guid sessionId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetWordSessionInfo", RequestType = RequestType.Get });
            request.Add(sessionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as WordAddinSession;
        }

        /// <summary>
        /// Slot 0 is read as a single CBKeyValuePair through an as cast, so a null return is
        /// possible and must be handled by the caller.
        /// </summary>
        public CBKeyValuePair CheckForPortalFolder(Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckForPortalFolder", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBKeyValuePair;
        }

        /// <summary>
        /// Keyed only by objectId, with no revision value sent and no result read.
        /// </summary>
        public void SetPortalFileRevisionNumber(Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetPortalFileRevisionNumber", RequestType = RequestType.Set });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Both ids are nullable and both are always added, so a call with a null objectId and no
        /// itemId still sends two null arguments rather than fewer.
        /// </summary>
        public string GetVirtualPath(Guid? objectId, long? itemId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetVirtualPath", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(itemId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// The new object's type and id come before the related id; all three are sent as given and
        /// no result is read.
        /// </summary>
        public void EntityCreatePlaceholder(int newObjectType, Guid newObjectID, Guid relatedToID)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_EntityCreatePlaceholder", RequestType = RequestType.Set });
            request.Add(newObjectType);
            request.Add(newObjectID);
            request.Add(relatedToID);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The whole key-value collection is sent as one argument after the entity id and type,
        /// with no check or copy made here.
        /// </summary>
        public void UpdateEntity(Guid entityId, int entityType, CBKeyValuePairCollection fieldValues)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateEntity", RequestType = RequestType.Set });
            request.Add(entityId);
            request.Add(entityType);
            request.Add(fieldValues);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// One call fills two out arrays: objectTypes from slot 0 and sections from slot 1, both
        /// through GetArray and with no empty-array substitution, so callers take whatever GetArray
        /// gives for each slot.
        /// </summary>
        public void MailMergeGetObjectTypesAndSections(out CBTabBarOption[] objectTypes, out string[] sections)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_MailMergeGetObjectTypesAndSections", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            objectTypes = response.GetArray<CBTabBarOption>(0);
            sections = response.GetArray<string>(1);
        }

        /// <summary>
        /// hidePublicTemplates is sent after objectType as given; the template array comes from
        /// slot 0.
        /// </summary>
        public MailMergeTemplate[] MailMergeGetWordTemplateList(int objectType, bool hidePublicTemplates)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_MailMergeGetWordTemplateList", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(hidePublicTemplates);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<MailMergeTemplate>(0);
        }

        /// <summary>
        /// includeBaseTemplate is sent after templateId; the returned array comes from GetArray on
        /// slot 0.
        /// </summary>
        public MailMergeTemplate[] MailMergeGetTemplateRevisions(int templateId, bool includeBaseTemplate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_MailMergeGetTemplateRevisions", RequestType = RequestType.Get });
            request.Add(templateId);
            request.Add(includeBaseTemplate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<MailMergeTemplate>(0);
        }

        /// <summary>
        /// Reads one template from slot 0, or null when the slot holds another type.
        /// </summary>
        public MailMergeTemplate MailMergeGetTemplateInfo(int templateId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_MailMergeGetTemplateInfo", RequestType = RequestType.Get });
            request.Add(templateId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MailMergeTemplate;
        }

        /// <summary>
        /// Sends the whole template and returns slot 0 through ParseInteger, an int of the same
        /// type that templateId takes in the other template calls.
        /// </summary>
        public int MailMergeAddUpdateTemplate(MailMergeTemplate template)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MailMergeAddUpdateTemplate", RequestType = RequestType.Set });
            request.Add(template);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Sends templateId then objectType, two ints, so reversing them still compiles; no result
        /// is read.
        /// </summary>
        public void SetMailMergeTemplateObjectType(int templateId, int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetMailMergeTemplateObjectType", RequestType = RequestType.Set });
            request.Add(templateId);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Deletes by int templateId and reads no result.
        /// </summary>
        public void MailMergeDeleteTemplate(int templateId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MailMergeDeleteTemplate", RequestType = RequestType.Set });
            request.Add(templateId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Reads template content for templateId with offset and size sent as longs in that order;
        /// the MesaFile comes from slot 0, or null when that slot holds another type.
        /// </summary>
        public MesaFile GetMergeTemplateData(int templateId, long offset, long size)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMergeTemplateData", RequestType = RequestType.Get });
            request.Add(templateId);
            request.Add(offset);
            request.Add(size);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MesaFile;
        }

        /// <summary>
        /// Writes raw bytes for templateId with the append flag sent as given; the byte array is
        /// added as one argument and no result is read.
        /// </summary>
        public void SetMergeTemplateData(int templateId, byte[] bytes, bool append)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetMergeTemplateData", RequestType = RequestType.Set });
            request.Add(templateId);
            request.Add(bytes);
            request.Add(append);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Returns slot 0 as text through ParseString; phoneNumber is sent without any formatting
        /// or check here.
        /// </summary>
        public string PlaceCall(string phoneNumber)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_PlaceCall", RequestType = RequestType.Set });
            request.Add(phoneNumber);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// The nullable id is added even when null, so the request always carries one argument.
        /// </summary>
        public void UpdateUsersDatabasePartition(int? DatabasePartitionId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateUsersDatabasePartition", RequestType = RequestType.Set });
            request.Add(DatabasePartitionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Same pattern as the user version but for one object, with objectId first and the
        /// nullable partition id second.
        /// </summary>
        public void UpdateObjectsDatabasePartition(Guid objectId, int? databasePartitionId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateObjectsDatabasePartition", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(databasePartitionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Takes no arguments and returns slot 0 through GetArray.
        /// </summary>
        public DatabasePartitionItem[] GetDatabasePartitions()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDatabasePartitions", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<DatabasePartitionItem>(0);
        }

        /// <summary>
        /// Returns two values through out parameters: a nullable id from slot 0 and a name from
        /// slot 1.
        /// </summary>
        public void GetUserDatabasePartition(out int? databasePartitionId, out string databasePartitionName)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUserDatabasePartition", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // A null slot 0 skips ParseInteger and gives a null id; any other value is parsed. For
            // example, a response holding null and a name leaves databasePartitionId null while
            // databasePartitionName is still parsed from slot 1.
            databasePartitionId = response[0] == null ? (int?)null : MesaUtilsBase.ParseInteger(response[0]);
            databasePartitionName = MesaUtilsBase.ParseString(response[1], false);
        }

        /// <summary>
        /// Uses the same slot layout and null handling as GetUserDatabasePartition, scoped to one
        /// object.
        /// </summary>
        public void GetObjectsDatabasePartition(Guid objectId, out int? databasePartitionId, out string databasePartitionName)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectsDatabasePartition", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            databasePartitionId = response[0] == null ? (int?)null : MesaUtilsBase.ParseInteger(response[0]);
            databasePartitionName = MesaUtilsBase.ParseString(response[1], false);
        }

        /// <summary>
        /// Sends objectType then itemType and returns slot 0 through ParseInteger.
        /// </summary>
        public int GetCurrentMaxForField(int objectType, int itemType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCurrentMaxForField", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Returns the merged result as a CBFileInfo from slot 0, or null; compare
        /// MergeAndLinkWordDocument, which returns a Guid instead.
        /// </summary>
        public CBFileInfo MergeWordDocument(Guid objectId, int templateId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MergeWordDocument", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(templateId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBFileInfo;
        }

        /// <summary>
        /// sendToSharePoint defaults to false and is always sent as the third argument; the Guid
        /// comes from ParseGuid on slot 0.
        /// </summary>
        public Guid MergeAndLinkWordDocument(Guid objectId, int templateId, bool sendToSharePoint = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MergeAndLinkWordDocument", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(templateId);
            request.Add(sendToSharePoint);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// section is the third positional argument and is sent as given, null included; the array
        /// comes from slot 0.
        /// </summary>
        public MergeTemplateInfo[] EMailMergeGetTemplatesList(int objectType, bool hidePublicTemplates, string section)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_EMailMergeGetTemplatesList", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(hidePublicTemplates);
            request.Add(section);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<MergeTemplateInfo>(0);
        }

        /// <summary>
        /// Returns the sections for one objectType as a string array, the same type
        /// EMailMergeGetTemplatesList takes one element of as section.
        /// </summary>
        public string[] EMailMergeGetTemplateSections(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_EMailMergeGetTemplateSections", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<string>(0);
        }

        /// <summary>
        /// Needs both the object id and the template id, in that order; slot 0 is read as
        /// MergeTemplateInfo or null.
        /// </summary>
        public MergeTemplateInfo GetMailMergeBasic(Guid objectId, int templateId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMailMergeBasic", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(templateId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MergeTemplateInfo;
        }

        /// <summary>
        /// Keyed by templateId alone, unlike GetMailMergeBasic, which also sends an object id.
        /// </summary>
        public MergeTemplateInfo GetMailMergeTemplate(int templateId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMailMergeTemplate", RequestType = RequestType.Get });
            request.Add(templateId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MergeTemplateInfo;
        }

        /// <summary>
        /// Sends the whole filter and reads slot 0 as an ActivityFilterResult, null if the slot
        /// holds anything else.
        /// </summary>
        public ActivityFilterResult FilterTaskList(ActivityFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FilterTaskList", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ActivityFilterResult;
        }

        /// <summary>
        /// activityIds defaults to null and is still added, so calling with no argument sends a
        /// null array as the only argument.
        /// </summary>
        public ActivityAssignment[] GetActivityAssignments(string[] activityIds = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetActivityAssignments", RequestType = RequestType.Get });
            request.Add(activityIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ActivityAssignment>(0);
        }

        /// <summary>
        /// The pair is read with an as cast, so any slot 0 that is not exactly
        /// Tuple&lt;ActivityTask, bool&gt; gives null and callers must check before reading Item1
        /// or Item2.
        /// </summary>
        public Tuple<ActivityTask, bool> GetTask(string activityId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTask", RequestType = RequestType.Get });
            request.Add(activityId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as Tuple<ActivityTask, bool>;
        }

        /// <summary>
        /// lookupField defaults to -1 and is always sent as the fourth argument after resultsId,
        /// startIndex and pageSize.
        /// </summary>
        public ActivityTaskPage GetTaskListPage(Guid resultsId, int startIndex, int pageSize, int lookupField = -1)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTaskListPage", RequestType = RequestType.Get });
            request.Add(resultsId);
            request.Add(startIndex);
            request.Add(pageSize);
            request.Add(lookupField);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ActivityTaskPage;
        }

        /// <summary>
        /// Takes the same first three arguments as GetTaskListPage but sends no lookup field.
        /// </summary>
        public ActivityTaskPage GetTaskframePage(Guid resultsId, int startIndex, int pageSize)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTaskframePage", RequestType = RequestType.Get });
            request.Add(resultsId);
            request.Add(startIndex);
            request.Add(pageSize);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ActivityTaskPage;
        }

        /// <summary>
        /// Reads the checklists of one activity as an array from slot 0.
        /// </summary>
        public KanbanChecklistModel[] GetTaskframeChecklists(Guid activityId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTaskframeChecklists", RequestType = RequestType.Get });
            request.Add(activityId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<KanbanChecklistModel>(0);
        }

        /// <summary>
        /// excludeReadOnly is the only argument; the boards come back as an array from slot 0.
        /// </summary>
        public KanbanBoardModel[] GetKanbanBoards(bool excludeReadOnly)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetKanbanBoards", RequestType = RequestType.Get });
            request.Add(excludeReadOnly);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<KanbanBoardModel>(0);
        }

        /// <summary>
        /// Loads one board by id; an as cast gives null when slot 0 is not a KanbanBoardModel.
        /// </summary>
        public KanbanBoardModel LoadKanbanBoard(Guid boardId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_LoadKanbanBoard", RequestType = RequestType.Get });
            request.Add(boardId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as KanbanBoardModel;
        }

        /// <summary>
        /// Sends the whole board model as one argument and reads nothing back.
        /// </summary>
        public void SaveKanbanBoard(KanbanBoardModel board)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveKanbanBoard", RequestType = RequestType.Set });
            request.Add(board);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Deletes by board id only and reads no result.
        /// </summary>
        public void DeleteKanbanBoard(Guid boardId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteKanbanBoard", RequestType = RequestType.Set });
            request.Add(boardId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Lists users for one board as an array from slot 0.
        /// </summary>
        public KanbanUserModel[] GetTaskframeUsers(Guid boardId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTaskframeUsers", RequestType = RequestType.Get });
            request.Add(boardId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<KanbanUserModel>(0);
        }

        /// <summary>
        /// Returns the board's lists as key-value pairs from slot 0 through GetArray.
        /// </summary>
        public CBKeyValuePair[] GetKanbanTaskLists(Guid boardId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetKanbanTaskLists", RequestType = RequestType.Get });
            request.Add(boardId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        /// <summary>
        /// Here the array comes first and boardId second, the reverse of the read calls where
        /// boardId is the only argument.
        /// </summary>
        public void SetKanbanTaskLists(CBKeyValuePair[] lists, Guid boardId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetKanbanTaskLists", RequestType = RequestType.Set });
            request.Add(lists);
            request.Add(boardId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Same array-then-id order as SetKanbanTaskLists, for users.
        /// </summary>
        public void SetKanbanBoardUsers(KanbanUserModel[] users, Guid boardId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetKanbanBoardUsers", RequestType = RequestType.Set });
            request.Add(users);
            request.Add(boardId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Checklists are sent before the activity id, mirroring GetTaskframeChecklists, which
        /// takes only the id.
        /// </summary>
        public void SaveTaskframeChecklists(KanbanChecklistModel[] checklists, Guid activityId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveTaskframeChecklists", RequestType = RequestType.Set });
            request.Add(checklists);
            request.Add(activityId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the task id, target list id and position, and returns slot 0 as text through
        /// ParseString.
        /// </summary>
        public string MoveKanbanTask(Guid activityId, Guid toListId, int toListPosition)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MoveKanbanTask", RequestType = RequestType.Set });
            request.Add(activityId);
            request.Add(toListId);
            request.Add(toListPosition);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// resultsId is a string here, not a Guid as in the paging calls; the out message is read
        /// from slot 0.
        /// </summary>
        public void AddKanbanTasksToList(string resultsId, Guid toListId, out string message)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddKanbanTasksToList", RequestType = RequestType.Set });
            request.Add(resultsId);
            request.Add(toListId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            message = MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// The whole list of activity ids is added as one argument, followed by the target list id.
        /// </summary>
        public void SetListForKanbanTasks(List<Guid> activityIds, Guid listId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetListForKanbanTasks", RequestType = RequestType.Set });
            request.Add(activityIds);
            request.Add(listId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Renames a list by matching oldName; no board id is sent, so the request carries only the
        /// two names.
        /// </summary>
        public void ChangeKanbanListName(string oldName, string newName)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ChangeKanbanListName", RequestType = RequestType.Set });
            request.Add(oldName);
            request.Add(newName);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the whole settings object as one argument and reads no result.
        /// </summary>
        public void SaveMatterMetricSettings(MatterMetricSettings settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveMatterMetricSettings", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Detail settings go out as one key-value collection; GetMatterMetricDetailSettings reads
        /// them back as an array.
        /// </summary>
        public void SaveMatterMetricDetailSettings(CBKeyValuePairCollection details)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveMatterMetricDetailSettings", RequestType = RequestType.Set });
            request.Add(details);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Takes no arguments; slot 0 is read as MatterMetricSettings or null.
        /// </summary>
        public MatterMetricSettings GetMatterMetricSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMatterMetricSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MatterMetricSettings;
        }

        /// <summary>
        /// Applies the same null-to-empty list rule as GetNodeCollection, so an absent history
        /// array gives an empty list.
        /// </summary>
        public List<MatterMetricHistoryItem> GetMatterMetricHistory(Guid relatedId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMatterMetricHistory", RequestType = RequestType.Get });
            request.Add(relatedId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            MatterMetricHistoryItem[] results = response.GetArray<MatterMetricHistoryItem>(0);
            return results == null ? new List<MatterMetricHistoryItem>() : results.ToList();
        }

        /// <summary>
        /// Sends the filter and reads slot 0 as a FilterResult, or null when it is another type.
        /// </summary>
        public FilterResult MatterMetricReportFilter(MatterMetricReportFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_MatterMetricReportFilter", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as FilterResult;
        }

        /// <summary>
        /// Sends resultsId, start, pageSize, columns and filter in that order, so the filter
        /// travels with every page request along with the columns.
        /// </summary>
        public MatterMetricReportResponse MatterMetricReportGetPage(Guid resultsId, int start, int pageSize, MatterMetricReportColumn[] columns, MatterMetricReportFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_MatterMetricReportGetPage", RequestType = RequestType.Get });
            request.Add(resultsId);
            request.Add(start);
            request.Add(pageSize);
            request.Add(columns);
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MatterMetricReportResponse;
        }

        /// <summary>
        /// Unlike the paged call, filter comes before columns here and no result id or paging
        /// values are sent.
        /// </summary>
        public MatterMetricReportResponse MatterMetricsReportGetFullReport(MatterMetricReportFilter filter, MatterMetricReportColumn[] columns)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_MatterMetricsReportGetFullReport", RequestType = RequestType.Get });
            request.Add(filter);
            request.Add(columns);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MatterMetricReportResponse;
        }

        /// <summary>
        /// Sends one int object type and reads slot 0 as MatterMetricSettingsDropDowns, null if the
        /// slot holds another type.
        /// </summary>
        public MatterMetricSettingsDropDowns GetMatterMetricSettingsDropDowns(int matterSeparatorObjectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMatterMetricSettingsDropDowns", RequestType = RequestType.Get });
            request.Add(matterSeparatorObjectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MatterMetricSettingsDropDowns;
        }

        /// <summary>
        /// Takes no arguments and returns slot 0 through GetArray.
        /// </summary>
        public CBKeyValuePair[] GetMatterMetricDetailSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMatterMetricDetailSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        /// <summary>
        /// Both flags default to false and are always sent, giving four arguments in the order id,
        /// type, noLimitDateRange, showLimitPeriod.
        /// </summary>
        public MatterMetricsModel GetMatterMetrics(Guid objectId, int objectType, bool noLimitDateRange = false, bool showLimitPeriod = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMatterMetrics", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(objectType);
            request.Add(noLimitDateRange);
            request.Add(showLimitPeriod);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MatterMetricsModel;
        }

        /// <summary>
        /// Sends the whole metrics model and reads no result.
        /// </summary>
        public void SaveMatterMetrics(MatterMetricsModel matterMetrics)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveMatterMetrics", RequestType = RequestType.Set });
            request.Add(matterMetrics);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Deletes by int metricId, not by Guid, and reads nothing back.
        /// </summary>
        public void DeleteMatterMetric(int metricId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteMatterMetric", RequestType = RequestType.Set });
            request.Add(metricId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The out parameters come in name-then-email order: displayName from slot 0 and userEmail
        /// from slot 1, the reverse of the order in the method's name.
        /// </summary>
        public void GetUserEmailAndDisplayName(Guid userId, out string displayName, out string userEmail)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUserEmailAndDisplayName", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            displayName = MesaUtilsBase.ParseString(response[0], false);
            userEmail = MesaUtilsBase.ParseString(response[1], false);
        }

        /// <summary>
        /// Takes no arguments and returns the settings groups from slot 0 through GetArray.
        /// </summary>
        public CBSettingsGroup[] GetSysAdminSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSysAdminSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBSettingsGroup>(0);
        }

        /// <summary>
        /// Both flags default to false and are always sent after resultsId, so the request carries
        /// three arguments.
        /// </summary>
        public void CalculateFormulasForResultSet(Guid resultsId, bool deleteResultSet = false, bool unpauseOnCompletion = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CalculateFormulasForResultSet", RequestType = RequestType.Set });
            request.Add(resultsId);
            request.Add(deleteResultSet);
            request.Add(unpauseOnCompletion);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Takes no arguments and returns a Guid from slot 0, of the type GetFormulaLatestMessages
        /// takes as HandleId.
        /// </summary>
        public Guid RecalculateAllFormulas()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_RecalculateAllFormulas", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        public ReceivedMessageStatus GetFormulaLatestMessages(Guid HandleId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFormulaLatestMessages", RequestType = RequestType.Get });
            request.Add(HandleId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Uses the same type test as the ProcessStatus readers, so anything other than a
            // ReceivedMessageStatus in slot 0 yields default(ReceivedMessageStatus).
            return response[0] is ReceivedMessageStatus ? (ReceivedMessageStatus)response[0] : default(ReceivedMessageStatus);
        }

        /// <summary>
        /// Picks the paused calculation by int id; deleteResultSet defaults to false and is always
        /// sent.
        /// </summary>
        public void UnpauseFormulaCalculationByPausedCalculationId(int pausedCalculationId, bool deleteResultSet = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UnpauseFormulaCalculationByPausedCalculationId", RequestType = RequestType.Set });
            request.Add(pausedCalculationId);
            request.Add(deleteResultSet);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Same as the int-keyed version but picks the calculation by a Guid reference id.
        /// </summary>
        public void UnpauseFormulaCalculationByReferenceId(Guid referenceId, bool deleteResultSet = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UnpauseFormulaCalculationByReferenceId", RequestType = RequestType.Set });
            request.Add(referenceId);
            request.Add(deleteResultSet);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The MethodName omits the Utils_ prefix of the C# name; the Guid result comes from
        /// ParseGuid on slot 0.
        /// </summary>
        public Guid Utils_RebuildAllIndexes()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_RebuildAllIndexes", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Sends no arguments and reads no result; only HandleResponse sees the reply.
        /// </summary>
        public void Utils_PostAllInvoices()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_PostAllInvoices", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Like Utils_PostAllInvoices, takes no arguments and reads nothing back.
        /// </summary>
        public void Utils_UnPostAllInvoices()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UnPostAllInvoices", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Takes no arguments, so the call covers whatever the named method works on with no filter
        /// sent.
        /// </summary>
        public void Utils_UnPostLastBillOnAllMatters()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UnPostLastBillOnAllMatters", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// No arguments and no result read.
        /// </summary>
        public void Utils_RepopulateAccountRegisters()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_RepopulateAccountRegisters", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// No arguments and no result read.
        /// </summary>
        public void Utils_CreateDashboards()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CreateDashboards", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The nullable fromDate is always added, so omitting a date still sends a null argument.
        /// </summary>
        public void Utils_AutoAllocateAccountsPayable(DateTime? fromDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AutoAllocateAccountsPayable", RequestType = RequestType.Set });
            request.Add(fromDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Same nullable-date pattern as Utils_AutoAllocateAccountsPayable.
        /// </summary>
        public void Utils_AutoAllocatePaymentsAndCredits(DateTime? fromDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AutoAllocatePaymentsAndCredits", RequestType = RequestType.Set });
            request.Add(fromDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// No arguments and no result read.
        /// </summary>
        public void Utils_ConvertImportedPaymentsToUnallocated()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ConvertImportedPaymentsToUnallocated", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends one int field number and returns slot 0 as text through ParseString.
        /// </summary>
        public string Utils_CreateTrustAccounts(int bankAccountNameField)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CreateTrustAccounts", RequestType = RequestType.Set });
            request.Add(bankAccountNameField);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Returns slot 0 through ParseInteger after sending the int userLookupField.
        /// </summary>
        public int Utils_ColorAllUncoloredActivitiesWithUserLookup(int userLookupField)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ColorAllUncoloredActivitiesWithUserLookup", RequestType = RequestType.Set });
            request.Add(userLookupField);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Sends the whole audit model as one argument and reads no result.
        /// </summary>
        public void Utils_LogUtilityRun(UtilitiesAuditLogModel utility)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_LogUtilityRun", RequestType = RequestType.Set });
            request.Add(utility);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Uses RequestType.Run with the Run_ prefix; slot 0 gives the returned Guid and slot 1 the
        /// processId, a Guid of the type the process status methods take.
        /// </summary>
        public Guid Utils_RunRateTablesImport(int objectType, int importField, Guid importFileGuid, out Guid processId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Run_RunRateTablesImport", RequestType = RequestType.Run });
            request.Add(objectType);
            request.Add(importField);
            request.Add(importFileGuid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            processId = MesaUtilsBase.ParseGuid(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// The date parameter comes after the out parameter and has no default, so callers pass it
        /// positionally; it is sent second, right after the file Guid.
        /// </summary>
        public Guid Utils_RunChartOfAccountsImport(Guid importFileGuid, out Guid processId, DateTime? openingBalanceJournalEntryDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Run_RunChartOfAccountsImport", RequestType = RequestType.Run });
            request.Add(importFileGuid);
            request.Add(openingBalanceJournalEntryDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            processId = MesaUtilsBase.ParseGuid(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Uses the same Run request and slot layout as the other imports, with the CsvImportType
        /// value sent after the file Guid.
        /// </summary>
        public Guid Utils_RunUtilityImport(Guid importFileGuid, out Guid processId, CsvImportType csvImportType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Run_RunUtilityImport", RequestType = RequestType.Run });
            request.Add(importFileGuid);
            request.Add(csvImportType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            processId = MesaUtilsBase.ParseGuid(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// importType is a plain int here, while Utils_RunUtilityImport takes a CsvImportType; the
        /// text result comes from slot 0.
        /// </summary>
        public string Utils_ValidateCsv(Guid importFileGuid, int importType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ValidateCsv", RequestType = RequestType.Get });
            request.Add(importFileGuid);
            request.Add(importType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Works on a whole result set named by resultsId and reads no result.
        /// </summary>
        public void SetInvoiceItemsPriceAndPermission(Guid resultsId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetInvoiceItemsPriceAndPermission", RequestType = RequestType.Set });
            request.Add(resultsId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Takes explicit invoice ids as a list; the flag defaults to false and is always sent as
        /// the second argument.
        /// </summary>
        public void SetInvoiceItemsPriceAndPermissionById(List<Guid> invoices, bool isAddExistBillingEntry = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetInvoiceItemsPriceAndPermissionById", RequestType = RequestType.Set });
            request.Add(invoices);
            request.Add(isAddExistBillingEntry);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Eight positional arguments are sent in parameter order, including three DateTimes;
        /// swapping entryDateStart, entryDateEnd or issueDate still compiles but sends different
        /// dates. The invoice Guid comes from slot 0.
        /// </summary>
        public Guid GenerateInvoice(int billableObjectType, CBObjectData clientObject, CBObjectData[] billableObjects, DateTime entryDateStart, DateTime entryDateEnd, Guid resultsId, DateTime issueDate, decimal flatFeeAmount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_GenerateInvoice", RequestType = RequestType.Set });
            request.Add(billableObjectType);
            request.Add(clientObject);
            request.Add(billableObjects);
            request.Add(entryDateStart);
            request.Add(entryDateEnd);
            request.Add(resultsId);
            request.Add(issueDate);
            request.Add(flatFeeAmount);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Sends invoiceId then lineItemId, two Guids, so reversing them compiles silently; no
        /// result is read.
        /// </summary>
        public void LinkItemToInvoice(Guid invoiceId, Guid lineItemId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_LinkItemToInvoice", RequestType = RequestType.Set });
            request.Add(invoiceId);
            request.Add(lineItemId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the filter and reads FeeReceiptGroupSection items from slot 0.
        /// </summary>
        public FeeReceiptGroupSection[] GetFeeReceiptReportData(RevenueAndCommissionsReportFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFeeReceiptReportData", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<FeeReceiptGroupSection>(0);
        }

        /// <summary>
        /// Uses the same filter type as the fee receipt report, but the result array is
        /// GetPaymentsByCaseSummary.
        /// </summary>
        public GetPaymentsByCaseSummary[] GetPaymentsByCaseReportData(RevenueAndCommissionsReportFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentsByCaseReportData", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<GetPaymentsByCaseSummary>(0);
        }

        /// <summary>
        /// Takes the same filter type again and returns line-level rows through GetArray.
        /// </summary>
        public RevenueAndCommissionsReportLine[] GetRevenueAndCommissionsReport(RevenueAndCommissionsReportFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetRevenueAndCommissionsReport", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<RevenueAndCommissionsReportLine>(0);
        }

        /// <summary>
        /// Shares the filter with GetRevenueAndCommissionsReport but reads summary lines.
        /// </summary>
        public RevenueAndCommissionsSummaryLine[] GetRevenueAndCommissionsSummary(RevenueAndCommissionsReportFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetRevenueAndCommissionsSummary", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<RevenueAndCommissionsSummaryLine>(0);
        }

        /// <summary>
        /// Sends one filter and reads the analysis lines from slot 0.
        /// </summary>
        public TimekeeperAnalysisLine[] GetTimekeeperAnalysis(TimekeeperAnalysisFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTimekeeperAnalysis", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<TimekeeperAnalysisLine>(0);
        }

        /// <summary>
        /// Sends one filter and reads the productivity lines from slot 0.
        /// </summary>
        public MonthlyProductivityLine[] GetMonthlyProductivity(MonthlyProductivityFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMonthlyProductivity", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<MonthlyProductivityLine>(0);
        }

        /// <summary>
        /// Sends one filter and reads the time entry lines from slot 0.
        /// </summary>
        public TimeEntriesReportLine[] GetTimeEntriesReport(TimeEntriesReportFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTimeEntriesReport", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<TimeEntriesReportLine>(0);
        }

        /// <summary>
        /// Sends one filter and reads the realization lines from slot 0.
        /// </summary>
        public BillingRealizationReportLine[] GetBillingRealizationReport(BillingRealizationReportFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingRealizationReport", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<BillingRealizationReportLine>(0);
        }

        /// <summary>
        /// Sends one filter and reads the calendar lines from slot 0.
        /// </summary>
        public CalendarReportLine[] GetCalendarReport(CalendarReportFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCalendarReport", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CalendarReportLine>(0);
        }

        /// <summary>
        /// Returns TimeEntriesApprovalLine rows, the same element type the three prebill calls
        /// below return.
        /// </summary>
        public TimeEntriesApprovalLine[] GetTimeEntriesApproval(TimeEntriesApprovalFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTimeEntriesApproval", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<TimeEntriesApprovalLine>(0);
        }

        /// <summary>
        /// The three prebill calls share PrebillApprovalLineItemFilter and the return type and
        /// differ only in MethodName.
        /// </summary>
        public TimeEntriesApprovalLine[] GetPrebillApprovalLineItems(PrebillApprovalLineItemFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPrebillApprovalLineItems", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<TimeEntriesApprovalLine>(0);
        }

        /// <summary>
        /// Same filter and result shape as GetPrebillApprovalLineItems, under the Held method name.
        /// </summary>
        public TimeEntriesApprovalLine[] GetHeldPrebillApprovalLineItems(PrebillApprovalLineItemFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetHeldPrebillApprovalLineItems", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<TimeEntriesApprovalLine>(0);
        }

        /// <summary>
        /// Same filter and result shape again, under the Unapproved method name.
        /// </summary>
        public TimeEntriesApprovalLine[] GetUnapprovedPrebillApprovalLineItems(PrebillApprovalLineItemFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUnapprovedPrebillApprovalLineItems", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<TimeEntriesApprovalLine>(0);
        }

        /// <summary>
        /// Sends one filter and reads the bill journal lines from slot 0.
        /// </summary>
        public BillJournalReportLine[] GetBillJournalReport(BillJournalReportFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillJournalReport", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<BillJournalReportLine>(0);
        }

        /// <summary>
        /// forceCalculation defaults to false and is always sent; the amount comes from
        /// ParseDecimal on slot 0.
        /// </summary>
        public decimal GetInterestForInvoice(Guid invoiceId, bool forceCalculation = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInterestForInvoice", RequestType = RequestType.Get });
            request.Add(invoiceId);
            request.Add(forceCalculation);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDecimal(response[0]);
        }

        /// <summary>
        /// The posted date comes back as text through ParseString and is not parsed into a DateTime
        /// here.
        /// </summary>
        public string GetInvoicePostedDate(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInvoicePostedDate", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Uses the InvoiceModels alias to name the model type; slot 0 is read with an as cast, so
        /// the result is null for any other type.
        /// </summary>
        public InvoiceModels.InvoiceModel GetBasicInvoiceModel(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBasicInvoiceModel", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as InvoiceModels.InvoiceModel;
        }

        /// <summary>
        /// Returns the same InvoiceModel type as GetBasicInvoiceModel but is driven by a filter
        /// object instead of an invoice id.
        /// </summary>
        public InvoiceModels.InvoiceModel GetMatterHistoryBillTransactions(BillHistoryEntryFilter filterData)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMatterHistoryBillTransactions", RequestType = RequestType.Get });
            request.Add(filterData);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as InvoiceModels.InvoiceModel;
        }
    }
}
