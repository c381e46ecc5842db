// Slot indexes of the parameters that cross in a CBRequest or CBResponse, one class per request.
// Both sides name a slot by these constants; a count constant gives the number of slots.
namespace Torlaro.RequestResponseParameters
{
	/// <summary>
	/// The first five slots of a batch job, 0 to 4. The layout matches slots 0 to 4 of
	/// RequestParams_Run_RunBatchMailMerge, where slot 3 is also the template. The class has no
	/// count constant, so a caller sizes the request itself.
	/// </summary>
	public static class RequestParams_Add_BatchJob
	{
		public const int JobType = 0;
		public const int Description = 1;
		public const int JobDestination = 2;
		/// <summary>The server reads the file merge's template from slot 3.</summary>
		public const int TemplateInfo = 3;
		public const int ResultSetId = 4;
	}

	/// <summary>
	/// Four slots, 0 to 3. If a request was made with fewer slots, SetRequestParam(MaxRows, value)
	/// grows the array to four. A slot that was never set reads back as null, or as the typed
	/// getter's default.
	/// </summary>
	public static class RequestParams_Crm2_AutoComplete
	{
		public const int ObjectType = 0;
		public const int SearchTerm = 1;
		public const int SubType = 2;
		public const int MaxRows = 3;
	}

	/// <summary>
	/// Same two slots, ObjectType at 0 and Key at 1, as RequestParms_Get_MobileSettingsRead. The
	/// setting classes add the value at 2, and the reply returns the value at 0
	/// (ResponseParms_Crm_GetMobileSettings).
	/// </summary>
	public static class RequestParams_Crm_GetMobileSettings
	{
		public const int ObjectType = 0;
		public const int Key = 1;
	}

	/// <summary>
	/// Operation comes first here, so ObjectType sits at 1 rather than at 0 as in most classes. A
	/// sender that put the type at 0 would have it read as the operation. The reply's fields go to
	/// slot 0 of ResponseParms_Crm_MobileForm.
	/// </summary>
	public static class RequestParams_Crm_MobileForm
	{
		public const int Operation = 0;
		public const int ObjectType = 1;
		public const int UserId = 2;
		public const int Fields = 3;
		public const int SubType = 4;
	}

	/// <summary>
	/// Value at 2 follows the ObjectType and Key pair that RequestParams_Crm_GetMobileSettings
	/// reads at 0 and 1.
	/// </summary>
	public static class RequestParams_Crm_SetMobileSettings
	{
		public const int ObjectType = 0;
		public const int Key = 1;
		public const int Value = 2;
	}

	/// <summary>
	/// The request's slot 0 and the reply's slot 0 in ResponseParms_Get_AuditLogGetDeletedObject
	/// have the same name. CBRequest and CBResponse each carry their own slot array, so both can
	/// start at 0.
	/// </summary>
	public static class RequestParams_Get_AuditLogGetDeletedObject
	{
		public const int AuditLogGetDeletedObject = 0;
	}

	/// <summary>
	/// Pages through a log result set: the result set id at 0, the first row at 1 and the page size
	/// at 2. InputParmCount is 3, one past the last slot. Passed to ValidateRequest, it makes a
	/// request with only two slots throw.
	/// </summary>
	public static class RequestParams_Get_AuditLogGetLogPage
	{
		public const int p_idth_ResultSetID = 0;
		public const int p_int_MinRow = 1;
		public const int p_int_PageSize = 2;
		public const int InputParmCount = 3;
	}

	/// <summary>
	/// The reply puts the naming text at 0 and the enabled flag at 1
	/// (ResponseParms_Get_AutoNamingGetText, where Formula is a second name for slot 0).
	/// </summary>
	public static class RequestParams_Get_AutoNamingGetText
	{
		public const int ObjectType = 0;
	}

	/// <summary>
	/// If slot 0 is read with GetRequestParamBool, the getter accepts a bool, the text true/false,
	/// or any whole number (non-zero is true). A missing slot gives false.
	/// </summary>
	public static class RequestParams_Get_BillableObject
	{
		public const int AllowMultiple = 0;
	}

	public static class RequestParams_Get_BillableObjectsList
	{
		public const int Plural = 0;
	}

	/// <summary>
	/// queryId starts in lower case, unlike QueryId in RequestParms_DataViewQueryRead; both name
	/// slot 0. The reply's query is slot 0 of ResponseParms_Get_DataViewQueryGet.
	/// </summary>
	public static class RequestParams_Get_DataViewQueryGet
	{
		public const int queryId = 0;
	}

	public static class RequestParams_Get_EmailAddress_EmailAddressExists
	{
		public const int EmailAddress = 0;
	}

	/// <summary>
	/// Puts the id at 0 and the object type at 1 like RequestParams_Get_Field_Value, but slot 2
	/// here is the FieldType, not the ItemType. A value sent to one class by the other's names
	/// lands in the same slots.
	/// </summary>
	public static class RequestParams_Get_FieldValue
	{
		public const int ObjectID = 0;
		public const int ObjectType = 1;
		public const int FieldType = 2;
	}

	/// <summary>
	/// Same id and object type slots as RequestParams_Get_FieldValue; slot 2 carries an ItemType.
	/// </summary>
	public static class RequestParams_Get_Field_Value
	{
		public const int ObjectId = 0;
		public const int ObjectType = 1;
		public const int ItemType = 2;
	}

	/// <summary>
	/// Only the object type. RequestParams_Get_GetDropDownValues narrows the request with an item
	/// type at slot 1, and the replies return the values at slot 0.
	/// </summary>
	public static class RequestParams_Get_GetAllDropDownValues
	{
		public const int ObjectType = 0;
	}

	/// <summary>
	/// Settings is a second name for ChartSettings, so both write and read slot 0. CategoryValue
	/// and SeriesValue follow at 1 and 2. The reply's result set id is slot 0 of
	/// ResponseParms_Get_GetChartFindResults.
	/// </summary>
	public static class RequestParams_Get_GetChartFindResults
	{
		public const int ChartSettings = 0;
		public const int CategoryValue = 1;
		public const int SeriesValue = 2;
		public const int Settings = ChartSettings;
	}

	/// <summary>
	/// The page's chart ids come back in slot 0 of ResponseParms_Get_GetChartPageContents.
	/// </summary>
	public static class RequestParams_Get_GetChartPageContents
	{
		public const int PageId = 0;
	}

	/// <summary>
	/// The object type at 0 and the item type at 1, the same first two slots as
	/// RequestParams_Set_SaveDropDownValues, which adds the values at 2.
	/// </summary>
	public static class RequestParams_Get_GetDropDownValues
	{
		public const int ObjectType = 0;
		public const int ItemType = 1;
	}

	/// <summary>
	/// The item type comes first here, then the object type. RequestParams_Get_ReadFormulas uses
	/// the opposite order, so a slot index cannot be copied between them. Count is 2, one past the
	/// last slot.
	/// </summary>
	public static class RequestParams_Get_GetFormulaId
	{
		public const int ItemType = 0;
		public const int ObjectType = 1;
		public const int Count = 2;
	}

	/// <summary>
	/// The query id at 0. The formulas come back in slot 0 of
	/// ResponseParms_Get_GetFormulasForQuery.
	/// </summary>
	public static class RequestParams_Get_GetFormulasForQuery
	{
		public const int QueryId = 0;
	}

	/// <summary>
	/// Same layout as RequestParams_Get_MailMergeStatus: the mail merge id at 0 and the last status
	/// row at 1, under the names LastStatusRow and LastStatusRowId.
	/// </summary>
	public static class RequestParams_Get_GetMailMergeStatus
	{
		public const int MailMergeId = 0;
		public const int LastStatusRow = 1;
	}

	public static class RequestParams_Get_GetNameGuidType
	{
		public const int ObjectGuid = 0;
	}

	public static class RequestParams_Get_GetObjectData
	{
		public const int Guid = 0;
	}

	/// <summary>
	/// The process id at 0 and the last message id at 1. The reply's slots are in
	/// ResponseParams_Get_GetProcessStatus: the highest message id at 0, the highest percent
	/// complete at 1 and the messages at 2.
	/// </summary>
	public static class RequestParams_Get_GetProcessStatus
	{
		public const int ProcessId = 0;
		public const int LastMessageId = 1;
	}

	public static class RequestParams_Get_GetReportDefinition
	{
		public const int ReportID = 0;
	}

	/// <summary>
	/// __PARAM_COUNT is 2 and covers both the user name and the password slots. The reply's result
	/// is slot 0 of ResponseParms_Get_ImportServerCanRestoreActData.
	/// </summary>
	public static class RequestParams_Get_ImportServerCanRestoreActData
	{
		public const int UserName = 0;
		public const int Password = 1;
		public const int __PARAM_COUNT = 2;
	}

	/// <summary>
	/// Three slots: the object id value, the object type and the requested rights, 0 to 2.
	/// </summary>
	public static class RequestParams_Get_IsAuthorized
	{
		public const int ObjectIdValue = 0;
		public const int ObjectType = 1;
		public const int RequestedRights = 2;
	}

	/// <summary>
	/// The object id at 0 and the item type at 1. The path comes back in slot 0 of
	/// ResponseParms_Get_LookupHierarchyRootPath.
	/// </summary>
	public static class RequestParams_Get_LookupGetHierarchyRootPath
	{
		public const int ObjectID = 0;
		public const int ItemType = 1;
	}

	/// <summary>
	/// Request and reply slot constants share this class. FindResultsId and MailMergeBasicResult
	/// are both 0 because they index different arrays.
	/// </summary>
	public static class RequestParams_Get_MailMergeBasic
	{
		public const int FindResultsId = 0;
		public const int MailMergeTemplateId = 1;
		/// <summary>Slot 0 of the reply.</summary>
		public const int MailMergeBasicResult = 0;
	}

	/// <summary>
	/// The mail merge id at 0 and the next byte to read at 1. RequestParams_Get_MailMergeReadFile
	/// uses the same two slots.
	/// </summary>
	public static class RequestParams_Get_MailMergeDownloadFile
	{
		public const int MailMergeId = 0;
		public const int NextByteToRead = 1;
		/// <summary>Slot 0 of the reply.</summary>
		public const int MailMergeFileResult = 0;
	}

	/// <summary>
	/// The same first two slots as a file download, plus BytesToRead at 2. The reply's image is
	/// slot 0 of ResponseParms_Get_MailMergeDownloadImage.
	/// </summary>
	public static class RequestParams_Get_MailMergeDownloadImage
	{
		public const int ImagePointer = 0;
		public const int NextByteToRead = 1;
		public const int BytesToRead = 2;
		/// <summary>Slot 0 of the reply.</summary>
		public const int MailMergeDownloadImageResult = 0;
	}

	/// <summary>
	/// TemplateId (request) and MailMergeTemplateInfo (reply) are both 0, each in its own array.
	/// </summary>
	public static class RequestParams_Get_MailMergeGetTemplate
	{
		public const int TemplateId = 0;
		/// <summary>Slot 0 of the reply.</summary>
		public const int MailMergeTemplateInfo = 0;
	}

	/// <summary>
	/// The object type at 0 and HidePublic at 1. The list comes back in slot 0 of
	/// ResponseParms_Get_MailMergeGetTemplateList.
	/// </summary>
	public static class RequestParams_Get_MailMergeGetTemplateList
	{
		public const int ObjectType = 0;
		public const int HidePublic = 1;
	}

	public static class RequestParams_Get_MailMergeGetTemplateSections
	{
		public const int ObjectType = 0;
	}

	/// <summary>
	/// The request takes two slots and the reply three. ResponseParms_Get_MailMergeImageInfo
	/// repeats the reply layout: ImagePointer at 0, ImageName at 1, ImageSize at 2.
	/// </summary>
	public static class RequestParams_Get_MailMergeImageInfo
	{
		public const int TemplateId = 0;
		public const int ImageId = 1;
		/// <summary>Slot 0 of the reply.</summary>
		public const int ImagePointerResult = 0;
		/// <summary>Slot 1 of the reply.</summary>
		public const int ImageName = 1;
		/// <summary>Slot 2 of the reply.</summary>
		public const int ImageSize = 2;
	}

	public static class RequestParams_Get_MailMergeReadFile
	{
		public const int MailMergeId = 0;
		public const int NextByteToRead = 1;
	}

	public static class RequestParams_Get_MailMergeStatus
	{
		public const int MailMergeId = 0;
		public const int LastStatusRowId = 1;
	}

	/// <summary>
	/// The object ids at 0 is the only slot.
	/// </summary>
	public static class RequestParams_Get_MergeWizard_GetFields
	{
		public const int ObjectIds = 0;
	}

	/// <summary>
	/// Same layout as RequestParams_Crm_GetMobileSettings. The value comes back in slot 0 of
	/// ResponseParms_Get_MobileSettingsRead.
	/// </summary>
	public static class RequestParams_Get_MobileSettingsRead
	{
		public const int ObjectType = 0;
		public const int Key = 1;
	}

	public static class RequestParams_Get_ObjectListCreate
	{
		public const int ListRequest = 0;
	}

	/// <summary>
	/// The object type at 0 and the item type at 1; Count is 2. The reply in
	/// ResponseParms_Get_ReadFormulas holds the formulas at 0 and has its own Count of 1.
	/// </summary>
	public static class RequestParams_Get_ReadFormulas
	{
		public const int ObjectType = 0;
		public const int ItemType = 1;
		public const int Count = 2;
	}

	/// <summary>
	/// The type at 0 and the guid at 1. RequestParams_Get_GetObjectData takes only the guid, at 0.
	/// Both replies put the properties at 0 and the write permission at 1.
	/// </summary>
	public static class RequestParams_Get_ReadObjectData
	{
		public const int ObjectType = 0;
		public const int ObjectGuid = 1;
	}

	public static class RequestParams_Get_RelatedTabsRead
	{
		public const int ObjectType = 0;
	}

	/// <summary>
	/// Three slots: the report id, the subreport and GetDefault, 0 to 2.
	/// </summary>
	public static class RequestParams_Get_ReportCriteria
	{
		public const int ReportID = 0;
		public const int SubReport = 1;
		public const int GetDefault = 2;
	}

	public static class RequestParams_Get_ReportInfo
	{
		public const int ReportID = 0;
	}

	/// <summary>
	/// RelatedTo, ParentChain and ActiveStatus sit at 0 to 2 here. RequestParms_Get_ReportRecordset
	/// carries values of the same names at 6, 7 and 13.
	/// </summary>
	public static class RequestParams_Get_SlimLinkedRecordset
	{
		public const int RelatedTo = 0;
		public const int ParentChain = 1;
		public const int ActiveStatus = 2;
	}

	/// <summary>
	/// The report id at 0 and Master at 1.
	/// </summary>
	public static class RequestParams_Get_SubReportInfo
	{
		public const int ReportID = 0;
		public const int Master = 1;
	}

	/// <summary>
	/// One slot; __PARAM_COUNT is 1. The saved template's id comes back in slot 0 of
	/// ResponseParms_Other_MailMergeSaveTemplate.
	/// </summary>
	public static class RequestParams_Other_MailMergeSaveTemplate
	{
		public const int TemplateInfo = 0;
		public const int __PARAM_COUNT = 1;
	}

	/// <summary>
	/// Six slots, 0 to 5, named with their p_idth_, p_int_, p_date_ and p_tab_ prefixes as they
	/// stand. InputParmCount is 6. The reply's result set id and row count are slots 0 and 1 of
	/// ResponseParms_Run_AuditLogFilterLog.
	/// </summary>
	public static class RequestParams_Run_AuditLogFilterLog
	{
		public const int p_idth_AuditedById = 0;
		public const int p_idth_UserId = 1;
		public const int p_int_AuditedByType = 2;
		public const int p_date_MinDate = 3;
		public const int p_date_MaxDate = 4;
		public const int p_tab_SortCriteria = 5;
		public const int InputParmCount = 6;
	}

	/// <summary>
	/// Three slots, 0 to 2, each named with the request's prefix.
	/// </summary>
	public static class RequestParams_Run_Outlook_DataView_Get_Fields
	{
		public const int Outlook_DataView_Get_Fields_ObjectType = 0;
		public const int Outlook_DataView_Get_Fields_NodeObjectType = 1;
		public const int Outlook_DataView_Get_Fields_TreeChain = 2;
	}

	/// <summary>
	/// The object type at 0; the fields come back in slot 0 of
	/// ResponseParms_Run_Outlook_DataView_Get_QuickView_Fields.
	/// </summary>
	public static class RequestParams_Run_Outlook_DataView_Get_QuickView_Fields
	{
		public const int Outlook_DataView_Get_QuickView_Fields_Objecttype = 0;
	}

	/// <summary>
	/// Operation at 0, then two arguments of each kind: ints at 1 and 2, guids at 3 and 4, dates at
	/// 5 and 6, text at 7 and 8. If ArgGuid1 is read with GetRequestParamGuid, slot 3 yields
	/// Guid.Empty unless it holds a Guid or its text.
	/// </summary>
	public static class RequestParams_Run_Outlook_DataView_Operations
	{
		public const int Operation = 0;
		public const int ArgInt1 = 1;
		public const int ArgInt2 = 2;
		public const int ArgGuid1 = 3;
		public const int ArgGuid2 = 4;
		public const int ArgDate1 = 5;
		public const int ArgDate2 = 6;
		public const int ArgVarchar1 = 7;
		public const int ArgVarchar2 = 8;
	}

	/// <summary>
	/// The object type at 0 and the field list at 1.
	/// </summary>
	public static class RequestParams_Run_Outlook_DataView_Set_QuickView_Fields
	{
		public const int Outlook_DataView_Set_QuickView_Fields_Objecttype = 0;
		public const int Outlook_DataView_Set_QuickView_Fields_FieldList = 1;
	}

	/// <summary>
	/// Three slots and Count 3. The reply's processing handle is slot 0 of
	/// ResponseParms_Run_ProcessFormula.
	/// </summary>
	public static class RequestParams_Run_ProcessFormula
	{
		public const int ObjectType = 0;
		public const int ItemType = 1;
		public const int ReportProgress = 2;
		public const int Count = 3;
	}

	/// <summary>
	/// The import id at 0 and the ReportProgress slot at 1; Count is 2.
	/// </summary>
	public static class RequestParams_Run_RecalculateImportFormulasNoWait
	{
		public const int ImportId = 0;
		public const int ReportProgress = 1;
		public const int Count = 2;
	}

	/// <summary>
	/// The same shape as the import recalculation, with a result set id at 0 instead of an import
	/// id.
	/// </summary>
	public static class RequestParams_Run_RecalculateMergeFormulasNoWait
	{
		public const int ResultSetId = 0;
		public const int ReportProgress = 1;
		public const int Count = 2;
	}

	/// <summary>
	/// Ten slots, 0 to 9, and __PARAM_COUNT is 10. Slots 0 to 4 match RequestParams_Add_BatchJob.
	/// RequestParms_Run_RunBatchMailMerge gives the same slots the server's names.
	/// </summary>
	public static class RequestParams_Run_RunBatchMailMerge
	{
		public const int JobType = 0;
		public const int Description = 1;
		public const int DestinationType = 2;
		/// <summary>Slot 3 holds the template (the file merge's MergeTemplateInfo, as the server reads it).</summary>
		public const int TemplateId = 3;
		public const int ResultSetId = 4;
		public const int RecipientAddressField = 5;
		public const int RecipientNameField = 6;
		public const int SenderAddress = 7;
		public const int SenderName = 8;
		public const int Subject = 9;
		public const int __PARAM_COUNT = 10;
	}

	/// <summary>
	/// MapObject and SelectedResultsetID are second names for slots 0 and 1, so the count stays 2.
	/// </summary>
	public static class RequestParams_Run_ValidateImport
	{
		public const int MappingObject = 0;
		public const int ProgressId = 1;
		public const int MapObject = MappingObject;
		public const int SelectedResultsetID = ProgressId;
		public const int __PARAM_COUNT = 2;
	}

	/// <summary>
	/// Only SentDate, at 2, has a name here.
	/// </summary>
	public static class RequestParams_Set_AddEmailMessage
	{
		// The other slots are read by number.
		public const int SentDate = 2;
	}

	/// <summary>
	/// Nine slots, 0 to 8. TabName is 5 and IsMulti is 7 here, but 4 and 5 in
	/// RequestParams_Set_AddObject, so the two classes' names must not be mixed.
	/// </summary>
	public static class RequestParams_Set_AddField
	{
		public const int PageId = 0;
		public const int FieldName = 1;
		public const int XPos = 2;
		public const int YPos = 3;
		public const int ControlType = 4;
		public const int TabName = 5;
		public const int TabId = 6;
		public const int IsMulti = 7;
		public const int IsSecret = 8;
	}

	/// <summary>
	/// Slots 2 and 3 have no name in this class, and nothing counts the slots.
	/// </summary>
	public static class RequestParams_Set_AddObject
	{
		// The other slots are read by number.
		public const int TableName = 0;
		public const int FieldName = 1;
		public const int TabName = 4;
		public const int IsMulti = 5;
	}

	/// <summary>
	/// The clear date at 0 is the only slot. If read with GetRequestParamDate, the slot may hold a
	/// DateTime or its text in the client's culture.
	/// </summary>
	public static class RequestParams_Set_AuditLogClearLog
	{
		public const int AuditLogClearDate = 0;
	}

	/// <summary>
	/// The process id at 0. RequestParams_Set_ClearProcessStatus uses the same slot.
	/// </summary>
	public static class RequestParams_Set_CancelProcess
	{
		public const int ProcessId = 0;
	}

	public static class RequestParams_Set_ClearProcessStatus
	{
		public const int ProcessId = 0;
	}

	/// <summary>
	/// The formula at 0; Count is 1. The reply in ResponseParms_Set_FormulaSave holds the formula
	/// id at 0 and a processing handle at 1.
	/// </summary>
	public static class RequestParams_Set_FormulaSave
	{
		public const int Formula = 0;
		public const int Count = 1;
	}

	/// <summary>
	/// Slots 0, 2, 3 and 4 are named here; slot 1 is read by number only.
	/// </summary>
	public static class RequestParams_Set_Import_UploadFileToSQL
	{
		// The other slots are read by number.
		public const int ImportFileId = 0;
		public const int UserName = 2;
		public const int PassWord = 3;
		public const int Restore = 4;
	}

	/// <summary>
	/// The template id at 0 and the image id at 1, as in RequestParams_Set_MailMergeDeleteImage.
	/// The new image id comes back in slot 0 of ResponseParms_Set_MailMergeCopyImage.
	/// </summary>
	public static class RequestParams_Set_MailMergeCopyImage
	{
		public const int TemplateId = 0;
		public const int ImageId = 1;
	}

	public static class RequestParams_Set_MailMergeDeleteImage
	{
		public const int TemplateId = 0;
		public const int ImageId = 1;
	}

	public static class RequestParams_Set_MailMergeDeleteTemplate
	{
		public const int TemplateId = 0;
	}

	/// <summary>
	/// The reply's pointer and image id are slots 0 and 1 of
	/// ResponseParms_Set_MailMergeSaveImageInfo.
	/// </summary>
	public static class RequestParams_Set_MailMergeSaveImageInfo
	{
		public const int TemplateId = 0;
		public const int ImageName = 1;
	}

	/// <summary>
	/// Bytes is a second name for ImageBuffer, slot 1. NextByte sits at 2, after the buffer.
	/// </summary>
	public static class RequestParams_Set_MailMergeUploadImage
	{
		public const int ImagePointer = 0;
		public const int ImageBuffer = 1;
		public const int NextByte = 2;
		public const int Bytes = ImageBuffer;
	}

	public static class RequestParams_Set_MobileSettingsSave
	{
		public const int ObjectType = 0;
		public const int Key = 1;
		public const int Value = 2;
	}

	public static class RequestParams_Set_PrepareForAttachmentUpload
	{
		public const int ObjectId = 0;
	}

	/// <summary>
	/// The object type at 0 and the list of object types at 1.
	/// </summary>
	public static class RequestParams_Set_RelatedTabsSave
	{
		public const int ObjectType = 0;
		public const int ObjectTypes = 1;
	}

	public static class RequestParams_Set_SaveChartPageSettings
	{
		public const int Pages = 0;
	}

	public static class RequestParams_Set_SaveDropDownValues
	{
		public const int ObjectType = 0;
		public const int ItemType = 1;
		public const int Values = 2;
	}

	/// <summary>
	/// Three slots: the guid, the object type and the object data. The saved object's new name
	/// comes back in slot 0 of ResponseParams_Set_SaveObject.
	/// </summary>
	public static class RequestParams_Set_SaveObject
	{
		public const int Guid = 0;
		public const int ObjectType = 1;
		public const int ObjectData = 2;
	}

	/// <summary>
	/// Six slots, 0 to 5. objectsIds keeps its lower-case start as it stands.
	/// </summary>
	public static class RequestParams_Set_SetFieldValues
	{
		public const int objectsIds = 0;
		public const int ObjectType = 1;
		public const int ParentFieldType = 2;
		public const int ItemType = 3;
		public const int ProductValue = 4;
		public const int UniversalValue = 5;
	}

	public static class RequestParams_Set_UpdateEntity
	{
		public const int EntityData = 0;
	}

	/// <summary>
	/// InputParmCount is 3, one past the last slot. The matching page comes back in slot 0 of
	/// ResponseParms_TimeLogAutoComplete_GetPage.
	/// </summary>
	public static class RequestParams_TimeLogAutoComplete_GetPage
	{
		public const int ResultSetIdCursorId = 0;
		public const int GotoStartOfPageNthRecordCount = 1;
		public const int GetStartOfPageNumberPagingCount = 2;
		public const int InputParmCount = 3;
	}

	/// <summary>
	/// These two admin classes name reply slots only; neither names a request slot.
	/// </summary>
	public static class RequestParms_Admin_GetLoggedInUserInfo
	{
		/// <summary>Slot 0 of the reply.</summary>
		public const int LoggedInUserInfoArray = 0;
	}

	public static class RequestParms_Admin_GetLoggedInUserInfoBySessionID
	{
		/// <summary>Slot 0 of the reply.</summary>
		public const int LoggedInUserInfo = 0;
	}

	/// <summary>
	/// The job id at 0 and NumParms 1. RequestParms_Admin_Get_BatchStatusCount has the same shape.
	/// </summary>
	public static class RequestParms_Admin_Get_BatchJobInfo
	{
		public const int JobId = 0;
		public const int NumParms = 1;
	}

	public static class RequestParms_Admin_Get_BatchStatusCount
	{
		public const int JobId = 0;
		public const int NumParms = 1;
	}

	/// <summary>
	/// The job id at 0, the report type at 1 and NumParms 2.
	/// </summary>
	public static class RequestParms_Admin_Get_BatchStatusReport
	{
		public const int JobId = 0;
		public const int ReportType = 1;
		public const int NumParms = 2;
	}

	public static class RequestParms_Admin_LogOutUser
	{
		public const int SessionID = 0;
	}

	/// <summary>
	/// One slot and NumParms 1.
	/// </summary>
	public static class RequestParms_Admin_SetServerState
	{
		public const int ServiceState = 0;
		public const int NumParms = 1;
	}

	/// <summary>
	/// The object type at 0 and the GetPublic slot at 1; Count is 2.
	/// </summary>
	public static class RequestParms_DataViewQueryList
	{
		public const int ObjectType = 0;
		public const int GetPublic = 1;
		public const int Count = 2;
	}

	public static class RequestParms_DataViewQueryRead
	{
		public const int QueryId = 0;
		public const int Count = 1;
	}

	/// <summary>
	/// Eight slots, Count 8, each with a second, lower-case or differently spelled name. For
	/// example, jsonQueryData and ConditionSpec both index slot 6, and reportProgress and
	/// ReportFormulaProgress both index slot 7.
	/// </summary>
	public static class RequestParms_DataViewQuerySave
	{
		public const int QueryId = 0;
		public const int ObjectType = 1;
		public const int Description = 2;
		public const int Status = 3;
		public const int Classes = 4;
		public const int Public = 5;
		public const int ConditionSpec = 6;
		public const int ReportFormulaProgress = 7;
		public const int jsonQueryData = ConditionSpec;
		public const int bPublic = Public;
		public const int reportProgress = ReportFormulaProgress;
		public const int queryid = QueryId;
		public const int objecttype = ObjectType;
		public const int status = Status;
		public const int description = Description;
		public const int classes = Classes;
		public const int Count = 8;
	}

	/// <summary>
	/// The object type at 0 and the field arguments at 1; Count is 2.
	/// </summary>
	public static class RequestParms_DataViewSave
	{
		public const int ObjectType = 0;
		public const int FieldArgs = 1;
		public const int Count = 2;
	}

	/// <summary>
	/// Eight slots, 0 to 7, with no count constant. RequestParms_Run_SendEmailMessage reuses
	/// several of them under SMTP names.
	/// </summary>
	public static class RequestParms_Execute_EmailSendMesaMail
	{
		public const int Subject = 0;
		public const int Body = 1;
		public const int SenderName = 2;
		public const int SenderAddress = 3;
		public const int Recipients = 4;
		public const int Attachments = 5;
		public const int RelateAction = 6;
		public const int ObjectsToRelateToMessage = 7;
	}

	/// <summary>
	/// The result set id at 0 and the items at 1. RequestParms_FindRemoveLinkedItems keeps the same
	/// shape with parent items at 1.
	/// </summary>
	public static class RequestParms_FindRemoveItems
	{
		public const int ResultSetId = 0;
		public const int Items = 1;
		public const int Count = 2;
	}

	public static class RequestParms_FindRemoveLinkedItems
	{
		public const int ResultSetId = 0;
		public const int ParentItems = 1;
		public const int Count = 2;
	}

	/// <summary>
	/// Seven slots and NumParms 7. RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo orders similar
	/// slots differently (UserIds at 2 there, 4 here), so its constants cannot be reused.
	/// </summary>
	public static class RequestParms_Get_ActivitiesGet
	{
		public const int Find_Inactive = 0;
		public const int OnlyTasksEvents = 1;
		public const int Subtypes = 2;
		public const int Priorities = 3;
		public const int UserIds = 4;
		public const int minStartDate = 5;
		public const int maxStartDate = 6;
		public const int NumParms = 7;
	}

	/// <summary>
	/// Only the date range, at 0 and 1, under the same names as slots 5 and 6 of
	/// RequestParms_Get_ActivitiesGet.
	/// </summary>
	public static class RequestParms_Get_ActivitiesGetMoreInfo
	{
		public const int minStartDate = 0;
		public const int maxStartDate = 1;
		public const int NumParms = 2;
	}

	/// <summary>
	/// Four slots and NumParms 4.
	/// </summary>
	public static class RequestParms_Get_ActivitiesGetRelated
	{
		public const int ObjectId = 0;
		public const int FindCompleted = 1;
		public const int OnlyTasksEvents = 2;
		public const int FindAll = 3;
		public const int NumParms = 4;
	}

	public static class RequestParms_Get_EmailDownload
	{
		public const int EmailId = 0;
	}

	/// <summary>
	/// Four slots, 0 to 3, with no count constant.
	/// </summary>
	public static class RequestParms_Get_GetAllObjectsForType
	{
		public const int MesaObjectType = 0;
		public const int MaxToList = 1;
		public const int FindInactive = 2;
		public const int ListOptions = 3;
	}

	/// <summary>
	/// Settings is a second name for ChartSettings, slot 0. RequestParms_Get_GetChartDataById gives
	/// its slot 0 the two names Id and ChartId.
	/// </summary>
	public static class RequestParms_Get_GetChartData
	{
		public const int ChartSettings = 0;
		public const int Settings = ChartSettings;
	}

	public static class RequestParms_Get_GetChartDataById
	{
		public const int Id = 0;
		public const int ChartId = Id;
	}

	/// <summary>
	/// The object id, the tab id and the secret, 0 to 2.
	/// </summary>
	public static class RequestParms_Get_GetDefaultValues
	{
		public const int ObjectId = 0;
		public const int TabId = 1;
		public const int Secret = 2;
	}

	/// <summary>
	/// The data type at 0 and the subtype at 1, NumParms 2. RequestParms_Get_GetItemValues has the
	/// same shape with an item type at 1.
	/// </summary>
	public static class RequestParms_Get_GetFieldInformation
	{
		public const int DataType = 0;
		public const int SpecificSubtype = 1;
		public const int NumParms = 2;
	}

	public static class RequestParms_Get_GetFullObjectWithSecurity
	{
		public const int ObjectId = 0;
	}

	public static class RequestParms_Get_GetHierarchyChildren
	{
		/// <summary>Slot 0 of the reply.</summary>
		public const int ChildrenDataSet = 0;
	}

	public static class RequestParms_Get_GetHierarchyRootPath
	{
		/// <summary>Slot 0 of the reply.</summary>
		public const int RootPathDataSet = 0;
	}

	public static class RequestParms_Get_GetItemValues
	{
		public const int DataType = 0;
		public const int ItemType = 1;
		public const int NumParms = 2;
	}

	public static class RequestParms_Get_GetLatestMessages
	{
		public const int Handle = 0;
	}

	public static class RequestParms_Get_GetMultipleObjects
	{
		public const int LookupData = 0;
		public const int NumParms = 1;
	}

	/// <summary>
	/// Three slots, NumRequestParams 3. The reply's setting value is slot 0 of
	/// ResponseParms_Get_GetObjectSetting.
	/// </summary>
	public static class RequestParms_Get_GetObjectSetting
	{
		public const int objectId = 0;
		public const int settingName = 1;
		public const int key = 2;
		public const int NumRequestParams = 3;
	}

	/// <summary>
	/// settingKey is a second name for SettingKey, slot 0; NumRequestParams is 1.
	/// </summary>
	public static class RequestParms_Get_GetServerSetting
	{
		public const int SettingKey = 0;
		public const int settingKey = SettingKey;
		public const int NumRequestParams = 1;
	}

	public static class RequestParms_Get_GetUserPermissions
	{
		public const int UserId = 0;
	}

	/// <summary>
	/// The user id at 0 and the key at 1. RequestParms_Get_GetUserSettings instead takes a settings
	/// type at 0.
	/// </summary>
	public static class RequestParms_Get_GetUserSetting
	{
		public const int UserID = 0;
		public const int Key = 1;
	}

	public static class RequestParms_Get_GetUserSettings
	{
		public const int SettingsType = 0;
	}

	/// <summary>
	/// Three slots and __PARAM_COUNT 3. The reply puts the next byte at 0 and the import id at 1
	/// (ResponseParms_Get_ImportFileExists).
	/// </summary>
	public static class RequestParms_Get_ImportFileExists
	{
		public const int FilePath = 0;
		public const int FileSize = 1;
		public const int ImportType = 2;
		public const int __PARAM_COUNT = 3;
	}

	/// <summary>
	/// The CSV and dBase schema requests take the file id at 0 and one slot each. Their replies
	/// both hold the columns at 0 and the row count at 1.
	/// </summary>
	public static class RequestParms_Get_ImportGetCsvSchema
	{
		public const int FileId = 0;
		public const int __PARAM_COUNT = 1;
	}

	/// <summary>
	/// Database and Table sit at 0 and 1 here and in the sorted page request. From there the slots
	/// differ: FirstRecord at 2 and PageSize at 3 here; PageSize at 2 and SortColumns at 3 there.
	/// </summary>
	public static class RequestParms_Get_ImportGetDataPage
	{
		public const int Database = 0;
		public const int Table = 1;
		public const int FirstRecord = 2;
		public const int PageSize = 3;
		public const int __PARAM_COUNT = 4;
	}

	public static class RequestParms_Get_ImportGetDbfSchema
	{
		public const int FileId = 0;
		public const int __PARAM_COUNT = 1;
	}

	/// <summary>
	/// The database at 0 and the link at 1; the field values come back in slot 0.
	/// </summary>
	public static class RequestParms_Get_ImportGetGroupByFieldValues
	{
		public const int Database = 0;
		public const int Link = 1;
		public const int __PARAM_COUNT = 2;
	}

	public static class RequestParms_Get_ImportGetServerDataFiles
	{
		public const int ImportType = 0;
		public const int __PARAM_COUNT = 1;
	}

	/// <summary>
	/// Three slots: the file id, the data file id and the database name.
	/// </summary>
	public static class RequestParms_Get_ImportGetSettings
	{
		public const int FileId = 0;
		public const int DataFileId = 1;
		public const int DatabaseName = 2;
		public const int __PARAM_COUNT = 3;
	}

	public static class RequestParms_Get_ImportGetSettingsList
	{
		public const int ImportType = 0;
		public const int __PARAM_COUNT = 1;
	}

	public static class RequestParms_Get_ImportGetSortedDataPage
	{
		public const int Database = 0;
		public const int Table = 1;
		public const int PageSize = 2;
		public const int SortColumns = 3;
		public const int __PARAM_COUNT = 4;
	}

	/// <summary>
	/// The database, the table list and the table, 0 to 2; the reply holds the columns and the row
	/// count.
	/// </summary>
	public static class RequestParms_Get_ImportGetTableSchema
	{
		public const int Database = 0;
		public const int TableList = 1;
		public const int Table = 2;
		public const int __PARAM_COUNT = 3;
	}

	/// <summary>
	/// The parent id at 0 and the type at 1; the children come back in slot 0 of
	/// ResponseParms_Get_LookupHierarchyChildren.
	/// </summary>
	public static class RequestParms_Get_LookupHierarchyChildren
	{
		public const int ParentID = 0;
		public const int Type = 1;
		public const int __PARAM_COUNT = 2;
	}

	/// <summary>
	/// Two object ids at 0 and 1. The result is slot 0 of ResponseParms_Get_MesaObjectsAreRelated.
	/// </summary>
	public static class RequestParms_Get_MesaObjectsAreRelated
	{
		public const int MesaObjectId1 = 0;
		public const int MesaObjectId2 = 1;
	}

	public static class RequestParms_Get_NotifActvitiesRefreshReminders
	{
		public const int LastRetreivalTime = 0;
	}

	/// <summary>
	/// The object type, the item type and the item value, 0 to 2.
	/// </summary>
	public static class RequestParms_Get_ObjectGetByItemValue
	{
		public const int ObjectType = 0;
		public const int ItemType = 1;
		public const int ItemValue = 2;
	}

	/// <summary>
	/// Seventeen slots, 0 to 16, with no count constant. GetRequestParam returns null beyond Count,
	/// so for a request sent with only 16 slots, reading SubType with GetRequestParamInt gives 0.
	/// </summary>
	public static class RequestParms_Get_ReportRecordset
	{
		public const int SearchID = 0;
		public const int ObjectID = 1;
		public const int ObjectType = 2;
		public const int ItemList = 3;
		public const int StartRow = 4;
		public const int PageSize = 5;
		public const int RelatedTo = 6;
		public const int ParentChain = 7;
		public const int LinkedTypes = 8;
		public const int FilterID = 9;
		public const int FilterID2 = 10;
		public const int StartDate = 11;
		public const int EndDate = 12;
		public const int ActiveStatus = 13;
		public const int SortBy = 14;
		public const int AscDsc = 15;
		public const int SubType = 16;
	}

	/// <summary>
	/// The rights at 0 and the lookup data at 1; NumParms is 2.
	/// </summary>
	public static class RequestParms_Get_VerifySecurityRights
	{
		public const int SecurityRights = 0;
		public const int LookupData = 1;
		public const int NumParms = 2;
	}

	public static class RequestParms_Get_VerifyUserPermission
	{
		public const int UserPermission = 0;
	}

	public static class RequestParms_Get_VerifyUserPermissions
	{
		public const int UserPermission = 0;
	}

	/// <summary>
	/// Seven slots and NumParms 7, with the filters ordered differently from
	/// RequestParms_Get_ActivitiesGet.
	/// </summary>
	public static class RequestParms_IntF_Get_ActivitiesGetMultiMonthInfo
	{
		public const int FindInactive = 0;
		public const int FindCompleted = 1;
		public const int UserIds = 2;
		public const int Subtypes = 3;
		public const int Priorities = 4;
		public const int minStartDate = 5;
		public const int maxStartDate = 6;
		public const int NumParms = 7;
	}

	public static class RequestParms_Login_IsSSOLoginEnabled
	{
		/// <summary>Slot 0 of the reply.</summary>
		public const int SSOEnabled = 0;
	}

	/// <summary>
	/// ActivityId is a second name for ActivityID, slot 0; Count is 1.
	/// </summary>
	public static class RequestParms_NotifyGetContactsWithNoEmail
	{
		public const int ActivityID = 0;
		public const int ActivityId = ActivityID;
		public const int Count = 1;
	}

	/// <summary>
	/// Three slots and __PARAM_COUNT 3. The reply's classes and fields are slot 0 of
	/// ResponseParms_Other_ImportCommit.
	/// </summary>
	public static class RequestParms_Other_ImportCommit
	{
		public const int FileId = 0;
		public const int MappingObject = 1;
		public const int ImportId = 2;
		public const int __PARAM_COUNT = 3;
	}

	public static class RequestParms_Other_ImportDeleteData
	{
		public const int ImportId = 0;
		public const int __PARAM_COUNT = 1;
	}

	/// <summary>
	/// The import ids at 0 and the DeleteFiles slot at 1.
	/// </summary>
	public static class RequestParms_Other_ImportDeleteServerTable
	{
		public const int ImportIds = 0;
		public const int DeleteFiles = 1;
		public const int __PARAM_COUNT = 2;
	}

	public static class RequestParms_Other_ImportDeleteSettings
	{
		public const int FileId = 0;
		public const int __PARAM_COUNT = 1;
	}

	/// <summary>
	/// The file id, the mapping object and the database name. The reply holds the classes table at
	/// 0 and the import id at 1.
	/// </summary>
	public static class RequestParms_Other_ImportPrepare
	{
		public const int FileId = 0;
		public const int MappingObject = 1;
		public const int DatabaseName = 2;
		public const int __PARAM_COUNT = 3;
	}

	/// <summary>
	/// Same three-slot shape with an import type at 1. The reply's tables and database name are
	/// slots 0 and 1.
	/// </summary>
	public static class RequestParms_Other_ImportPrepareDatabase
	{
		public const int FileId = 0;
		public const int ImportType = 1;
		public const int DatabaseName = 2;
		public const int __PARAM_COUNT = 3;
	}

	public static class RequestParms_Other_ImportSaveSettings
	{
		public const int SettingsFile = 0;
		public const int __PARAM_COUNT = 1;
	}

	/// <summary>
	/// Five slots and __PARAM_COUNT 5. The upload results come back in slot 0 of
	/// ResponseParms_Other_ImportToSQL.
	/// </summary>
	public static class RequestParms_Other_ImportToSQL
	{
		public const int FileId = 0;
		public const int ImportType = 1;
		public const int UserName = 2;
		public const int Password = 3;
		public const int SaveLogin = 4;
		public const int __PARAM_COUNT = 5;
	}

	/// <summary>
	/// MaintAction at 0 is followed by three parameters at 1 to 3. NumParams is 4, one past Param3.
	/// </summary>
	public static class RequestParms_Run_AddMaintenanceAction
	{
		public const int MaintAction = 0;
		public const int Param1 = 1;
		public const int Param2 = 2;
		public const int Param3 = 3;
		public const int NumParams = 4;
		public const int NumParms = 5;
	}

	/// <summary>
	/// The job type, the description and the total count, 0 to 2, with no count constant.
	/// </summary>
	public static class RequestParms_Run_BatchStart
	{
		public const int JobType = 0;
		public const int BatchDesc = 1;
		public const int TotalCount = 2;
	}

	public static class RequestParms_Run_PauseAllBatches
	{
		public const int Pause = 0;
		public const int NumParms = 1;
	}

	/// <summary>
	/// The batch id at 0 and the Pause slot at 1. The all-batches and service versions take the
	/// Pause slot alone, at 0.
	/// </summary>
	public static class RequestParms_Run_PauseBatch
	{
		public const int BatchId = 0;
		public const int Pause = 1;
		public const int NumParms = 2;
	}

	public static class RequestParms_Run_PauseBatchService
	{
		public const int Pause = 0;
		public const int NumParms = 1;
	}

	public static class RequestParms_Run_RunAndViewMailMerge
	{
		/// <summary>Slot 0 of the reply.</summary>
		public const int MailMergeId = 0;
	}

	/// <summary>
	/// Each request constant here is a constant of RequestParams_Run_RunBatchMailMerge, so moving a
	/// slot there moves it here too. For example, EmailSubject is Subject, 9.
	/// </summary>
	public static class RequestParms_Run_RunBatchMailMerge
	{
		/// <summary>The mail merge slots of RequestParams_Run_RunBatchMailMerge under the server's names; MailMergeId and MailMergeAndQueueJobId are the reply's slots.</summary>
		public const int MergeDestination = RequestParams_Run_RunBatchMailMerge.DestinationType;
		public const int ResultSetId = RequestParams_Run_RunBatchMailMerge.ResultSetId;
		public const int TemplateId = RequestParams_Run_RunBatchMailMerge.TemplateId;
		public const int EmailAddressFieldID = RequestParams_Run_RunBatchMailMerge.RecipientAddressField;
		public const int EmailDisplayNameFieldID = RequestParams_Run_RunBatchMailMerge.RecipientNameField;
		public const int SenderEmailAddress = RequestParams_Run_RunBatchMailMerge.SenderAddress;
		public const int EmailSender = RequestParams_Run_RunBatchMailMerge.SenderName;
		public const int EmailSubject = RequestParams_Run_RunBatchMailMerge.Subject;
		public const int MailMergeId = 0;
		public const int MailMergeAndQueueJobId = 1;
	}

	/// <summary>
	/// Each constant is fixed by the matching one in RequestParms_Execute_EmailSendMesaMail. For
	/// example, SMTPFromAddress follows SenderAddress at 3.
	/// </summary>
	public static class RequestParms_Run_SendEmailMessage
	{
		/// <summary>The slots of RequestParms_Execute_EmailSendMesaMail under the server's names.</summary>
		public const int SMTPFromAddress = RequestParms_Execute_EmailSendMesaMail.SenderAddress;
		public const int SMTPFromName = RequestParms_Execute_EmailSendMesaMail.SenderName;
		public const int SMTPSubject = RequestParms_Execute_EmailSendMesaMail.Subject;
		public const int SMTPMessageBody = RequestParms_Execute_EmailSendMesaMail.Body;
		public const int RelateAction = RequestParms_Execute_EmailSendMesaMail.RelateAction;
	}

	/// <summary>
	/// The batch id at 0 and the batch state at 1; NumParms is 2.
	/// </summary>
	public static class RequestParms_Run_SetBatchState
	{
		public const int BatchId = 0;
		public const int BatchState = 1;
		public const int NumParms = 2;
	}

	public static class RequestParms_Run_TerminateBatch
	{
		public const int BatchId = 0;
		public const int NumParms = 1;
	}

	/// <summary>
	/// Four slots, 0 to 3, with no count constant.
	/// </summary>
	public static class RequestParms_Set_ChangeUserPassword
	{
		public const int UserID = 0;
		public const int OldPassword = 1;
		public const int NewPassword = 2;
		public const int ValidateOldPassword = 3;
	}

	public static class RequestParms_Set_CreateAttachmentRecord
	{
		public const int MesaFile = 0;
	}

	/// <summary>
	/// The object id, the map object and the file name. The reply holds the prepared data at 0 and
	/// the import file id at 1.
	/// </summary>
	public static class RequestParms_Set_ImportPrepare
	{
		public const int ObjectId = 0;
		public const int MapObj = 1;
		public const int FileName = 2;
	}

	public static class RequestParms_Set_LookupClear
	{
		public const int LookupId = 0;
	}

	/// <summary>
	/// Only slots 2 and 3 are named here.
	/// </summary>
	public static class RequestParms_Set_MergeObjects
	{
		public const int SecuritySettings = 2;
		public const int Merge = 3;
	}

	public static class RequestParms_Set_MesaObjectDelete
	{
		public const int MesaObjectId = 0;
	}

	public static class RequestParms_Set_MesaObjectDeleteMultiple
	{
		public const int MesaObjectIds = 0;
	}

	/// <summary>
	/// The object id, the object type and a flag slot, 0 to 2.
	/// </summary>
	public static class RequestParms_Set_MesaObjectUnrelateFromType
	{
		public const int MesaObjectId = 0;
		public const int MesaObjectType = 1;
		public const int SetCalculationFlagInRelateds = 2;
	}

	/// <summary>
	/// The value comes from the named member of RequestParams_Set_SaveExagoConfiguration through an
	/// int cast, fixed at compile time.
	/// </summary>
	public static class RequestParms_Set_SaveExagoConfiguration
	{
		/// <summary>The slots of RequestParams_Set_SaveExagoConfiguration as the server names them.</summary>
		public const int DataObjectModel = (int)RequestParams_Set_SaveExagoConfiguration.DataObjectModel;
	}

	/// <summary>
	/// Only DataSetObjects, at 1, has a name here.
	/// </summary>
	public static class RequestParms_Set_SetDefaultValues
	{
		// The other slots are read by number.
		public const int DataSetObjects = 1;
	}

	public static class RequestParms_Set_SetMesaObjectMultipleInactive
	{
		public const int MesaObjectIds = 0;
		public const int Inactive = 1;
	}

	/// <summary>
	/// Four slots, each with a lower-case second name; NumRequestParams is 4. The reply in
	/// ResponseParms_Get_GetServerSetting mirrors this with the value at 0 and parm1 and parm2 at 1
	/// and 2.
	/// </summary>
	public static class RequestParms_Set_SetServerSetting
	{
		public const int SettingKey = 0;
		public const int SettingValue = 1;
		public const int Parm1 = 2;
		public const int Parm2 = 3;
		public const int settingKey = SettingKey;
		public const int settingValue = SettingValue;
		public const int parm1 = Parm1;
		public const int parm2 = Parm2;
		public const int NumRequestParams = 4;
	}

	public static class RequestParms_Set_SetShowInactiveObjects
	{
		public const int ShowInactiveObjects = 0;
	}

	public static class RequestParms_Set_SetUserSettings
	{
		public const int SettingType = 0;
		public const int Settings = 1;
	}

	public static class ResponseParams_Crm2_AutoComplete
	{
		public const int Results = 0;
	}

	public static class ResponseParams_GetRelatedTabsRead
	{
		public const int TabData = 0;
	}

	public static class ResponseParams_Get_GetNameGuidType
	{
		public const int NameGuidType = 0;
	}

	/// <summary>
	/// The reply to GetObjectData and ReadObjectData has the same two slots: the properties at 0
	/// and the write permission at 1.
	/// </summary>
	public static class ResponseParams_Get_GetObjectData
	{
		public const int Properties = 0;
		public const int HasWritePermission = 1;
	}

	public static class ResponseParams_Get_GetProcessStatus
	{
		public const int HighestMessageId = 0;
		public const int HighestPercentComplete = 1;
		public const int Messages = 2;
	}

	public static class ResponseParams_Get_GetSqlServerName
	{
		public const int SqlServerName = 0;
	}

	public static class ResponseParams_Get_ReadObjectData
	{
		public const int Properties = 0;
		public const int HasWritePermission = 1;
	}

	public static class ResponseParams_Login_GetServerVersion
	{
		public const int ServerVersion = 0;
	}

	public static class ResponseParams_NotifyGetContactsWithNoEmail
	{
		public const int NoEmailList = 0;
	}

	public static class ResponseParams_Set_SaveObject
	{
		public const int NewName = 0;
	}

	public static class ResponseParams_Set_UpdateEntity
	{
		public const int NewName = 0;
	}

	public static class ResponseParms_Crm_GetMobileSettings
	{
		public const int Value = 0;
	}

	public static class ResponseParms_Crm_MobileForm
	{
		public const int Fields = 0;
	}

	public static class ResponseParms_Get_AuditLogGetDeletedObject
	{
		public const int AuditLogGetDeletedObject = 0;
	}

	public static class ResponseParms_Get_AuditLogGetLogPage
	{
		public const int ResultsDataTable = 0;
	}

	public static class ResponseParms_Get_AutoNamingGetText
	{
		/// <summary>
		/// Formula is a second name for NamingText, so both read slot 0.
		/// </summary>
		public const int NamingText = 0;
		public const int Enabled = 1;
		public const int Formula = NamingText;
	}

	public static class ResponseParms_Get_DataViewQueryGet
	{
		public const int query = 0;
	}

	public static class ResponseParms_Get_GetAllDropDownValues
	{
		public const int Values = 0;
	}

	public static class ResponseParms_Get_GetChartData
	{
		public const int ChartData = 0;
	}

	/// <summary>
	/// Four reply slots; ChartSettings is a second name for ChartXml, slot 2.
	/// </summary>
	public static class ResponseParms_Get_GetChartDataById
	{
		public const int ChartData = 0;
		public const int ChartName = 1;
		public const int ChartXml = 2;
		public const int CanEdit = 3;
		public const int ChartSettings = ChartXml;
	}

	public static class ResponseParms_Get_GetChartFindResults
	{
		public const int ResultSetId = 0;
	}

	public static class ResponseParms_Get_GetChartPageContents
	{
		public const int ChartIds = 0;
	}

	public static class ResponseParms_Get_GetDropDownValues
	{
		public const int Values = 0;
		public const int DropDownValues = Values;
	}

	public static class ResponseParms_Get_GetFieldsWithDropDownValues
	{
		public const int Fields = 0;
	}

	public static class ResponseParms_Get_GetFormulaId
	{
		public const int FormulaId = 0;
		public const int Count = 1;
	}

	public static class ResponseParms_Get_GetFormulasForQuery
	{
		public const int Formulas = 0;
	}

	public static class ResponseParms_Get_GetFullObjectWithSecurity
	{
		public const int Settings = 0;
	}

	/// <summary>
	/// IsCompleteFlag is a second name for IsComplete, slot 1.
	/// </summary>
	public static class ResponseParms_Get_GetLatestMessages
	{
		public const int Messages = 0;
		public const int IsComplete = 1;
		public const int IsCompleteFlag = IsComplete;
	}

	public static class ResponseParms_Get_GetObjectSetting
	{
		public const int settingValue = 0;
		public const int NumResponseParams = 1;
	}

	public static class ResponseParms_Get_GetObjectsWithFormulas
	{
		public const int Objects = 0;
		public const int SchemaObjects = Objects;
		public const int Count = 1;
	}

	/// <summary>
	/// val, SettingValue and the parm pairs are second names for slots 0 to 2; NumResponseParams is
	/// 3.
	/// </summary>
	public static class ResponseParms_Get_GetServerSetting
	{
		public const int val = 0;
		public const int parm1 = 1;
		public const int parm2 = 2;
		public const int SettingValue = val;
		public const int Parm1 = parm1;
		public const int Parm2 = parm2;
		public const int NumResponseParams = 3;
	}

	public static class ResponseParms_Get_GetUserPermissions
	{
		public const int Settings = 0;
	}

	public static class ResponseParms_Get_GetUserSetting
	{
		public const int Value = 0;
	}

	/// <summary>
	/// Inside this class the constant DateTime, which is 1, hides the System.DateTime type, so code
	/// in this class body that needs the type must name it in full.
	/// </summary>
	public static class ResponseParms_Get_GetUserSettings
	{
		public const int Settings = 0;
		public const int DateTime = 1;
	}

	public static class ResponseParms_Get_ImportFileExists
	{
		public const int NextByte = 0;
		public const int ImportId = 1;
	}

	public static class ResponseParms_Get_ImportGetCsvSchema
	{
		public const int Columns = 0;
		public const int RowCount = 1;
	}

	public static class ResponseParms_Get_ImportGetDataPage
	{
		public const int ImportData = 0;
	}

	public static class ResponseParms_Get_ImportGetDbfSchema
	{
		public const int Columns = 0;
		public const int RowCount = 1;
	}

	public static class ResponseParms_Get_ImportGetGroupByFieldValues
	{
		public const int FieldValues = 0;
	}

	public static class ResponseParms_Get_ImportGetServerDataFiles
	{
		public const int AvailableFiles = 0;
	}

	public static class ResponseParms_Get_ImportGetSettings
	{
		public const int SettingsFile = 0;
	}

	public static class ResponseParms_Get_ImportGetSettingsList
	{
		public const int AvailableSettingsFiles = 0;
	}

	public static class ResponseParms_Get_ImportGetSortedDataPage
	{
		public const int ImportData = 0;
	}

	public static class ResponseParms_Get_ImportGetTableSchema
	{
		public const int Columns = 0;
		public const int RowCount = 1;
	}

	public static class ResponseParms_Get_ImportServerCanRestoreActData
	{
		public const int Result = 0;
	}

	public static class ResponseParms_Get_LookupHierarchyChildren
	{
		public const int DataSet = 0;
	}

	public static class ResponseParms_Get_LookupHierarchyRootPath
	{
		public const int HierarchyPath = 0;
	}

	public static class ResponseParms_Get_MailMergeDownloadImage
	{
		public const int Image = 0;
	}

	public static class ResponseParms_Get_MailMergeGetObjectTypes
	{
		public const int Data = 0;
		public const int ObjectTypes = Data;
	}

	public static class ResponseParms_Get_MailMergeGetTemplateList
	{
		public const int Data = 0;
	}

	public static class ResponseParms_Get_MailMergeGetTemplateSections
	{
		public const int Sections = 0;
	}

	public static class ResponseParms_Get_MailMergeImageInfo
	{
		public const int ImagePointer = 0;
		public const int ImageName = 1;
		public const int ImageSize = 2;
	}

	public static class ResponseParms_Get_MesaObjectsAreRelated
	{
		public const int Related = 0;
	}

	public static class ResponseParms_Get_MobileSettingsRead
	{
		public const int Value = 0;
	}

	public static class ResponseParms_Get_ReadFormulas
	{
		public const int Formulas = 0;
		public const int Count = 1;
	}

	public static class ResponseParms_Get_RelatedTabsRead
	{
		public const int ObjectTypes = 0;
	}

	public static class ResponseParms_Get_VerifyUserPermissions
	{
		public const int Verified = 0;
	}

	public static class ResponseParms_Other_ImportCommit
	{
		public const int ClassesFields = 0;
	}

	/// <summary>
	/// The classes table at 0 and the import id at 1.
	/// </summary>
	public static class ResponseParms_Other_ImportPrepare
	{
		public const int ClassesTable = 0;
		public const int ImportId = 1;
	}

	public static class ResponseParms_Other_ImportPrepareDatabase
	{
		public const int AvailableTables = 0;
		public const int DatabaseName = 1;
	}

	public static class ResponseParms_Other_ImportSaveSettings
	{
		public const int FileId = 0;
	}

	public static class ResponseParms_Other_ImportToSQL
	{
		public const int UploadResults = 0;
	}

	public static class ResponseParms_Other_MailMergeSaveTemplate
	{
		public const int TemplateId = 0;
	}

	public static class ResponseParms_Run_AuditLogFilterLog
	{
		public const int ResultsSetId = 0;
		public const int ResultsRowCount = 1;
	}

	public static class ResponseParms_Run_Outlook_DataView_Get_QuickView_Fields
	{
		public const int ResultsFieldsDataSet = 0;
	}

	/// <summary>
	/// The data set result at 0, then one output of each argument kind: int at 1, guid at 2, date
	/// at 3 and text at 4.
	/// </summary>
	public static class ResponseParms_Run_Outlook_DataView_Operations
	{
		public const int DS_Result = 0;
		public const int OutInt = 1;
		public const int OutGuid = 2;
		public const int OutDate = 3;
		public const int OutVarchar = 4;
	}

	/// <summary>
	/// The formula replies each put a processing handle at 0 and have Count 1.
	/// </summary>
	public static class ResponseParms_Run_ProcessFormula
	{
		public const int ProcessingHandle = 0;
		public const int Count = 1;
	}

	public static class ResponseParms_Run_RecalculateImportFormulasNoWait
	{
		public const int ProcessingHandle = 0;
		public const int Count = 1;
	}

	public static class ResponseParms_Run_RecalculateMergeFormulasNoWait
	{
		public const int ProcessingHandle = 0;
		public const int Count = 1;
	}

	public static class ResponseParms_Run_RunBatchMailMerge
	{
		/// <summary>Count/RecordCount: the number the server returns in slot 0 (its mail merge id); ImportId/Thread: the batch job id (slot 1).</summary>
		public const int Count = 0;
		public const int ImportId = 1;
		public const int RecordCount = Count;
		public const int Thread = ImportId;
	}

	/// <summary>
	/// ErrorList is a second name for Errors, slot 0.
	/// </summary>
	public static class ResponseParms_Run_ValidateImport
	{
		public const int Errors = 0;
		public const int ErrorList = Errors;
	}

	/// <summary>
	/// ItemId and Handle are second names for FormulaId and ProcessingHandle; Count is 2.
	/// </summary>
	public static class ResponseParms_Set_FormulaSave
	{
		public const int FormulaId = 0;
		public const int ProcessingHandle = 1;
		public const int ItemId = FormulaId;
		public const int Handle = ProcessingHandle;
		public const int Count = 2;
	}

	public static class ResponseParms_Set_ImportPrepare
	{
		public const int PreparedData = 0;
		public const int ImportFileId = 1;
	}

	public static class ResponseParms_Set_MailMergeCopyImage
	{
		public const int ImageId = 0;
	}

	/// <summary>
	/// ImagePointer is a second name for PointerValue, slot 0; the image id is at 1.
	/// </summary>
	public static class ResponseParms_Set_MailMergeSaveImageInfo
	{
		public const int PointerValue = 0;
		public const int ImageId = 1;
		public const int ImagePointer = PointerValue;
	}

	public static class ResponseParms_Set_MailMergeTemplateInfo
	{
		public const int TemplateId = 0;
	}

	public static class ResponseParms_Set_PrepareForAttachmentUpload
	{
		public const int ObjectId = 0;
	}

	public static class ResponseParms_TimeLogAutoComplete_GetPage
	{
		public const int MatchingRecordPage = 0;
	}

	/// <summary>Operation numbers the client's find calls pass to cb_Find_Operation; 3 is the one the server's own result count uses.</summary>
	public static class ClientFindOperationTypes
	{
		/// <summary>
		/// Numbered from 1, unlike the slot indexes above, which start at 0; these are operation
		/// values, not slot positions.
		/// </summary>
		public const int AutoComplete = 1;
		public const int AutoCompleteScrollHint = 2;
		public const int AutoCompleteResultsCount = 3;
		public const int AutoCompleteResultsClone = 4;
	}
}
