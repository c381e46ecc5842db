/*
 * Wraps remote API calls as positional requests that the server matches by method name. Each
 * method builds a CBAPIRequest through GetRequest, naming a server method whose Get_ or Set_
 * prefix matches the RequestType passed beside it. It appends its arguments with Add in a fixed
 * order, sends the request with Request, and hands the reply to HandleResponse before touching any
 * result slot. Results come back as numbered slots of the CBAPIResponse: slot 0 carries the main
 * value and higher slots feed out parameters. Values become typed results through the
 * MesaUtilsBase parsers, an as cast or GetArray, and the List-returning methods turn a null array
 * into an empty list.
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
        /// Sends the model XML as the only argument and returns slot 0 of the reply as a string
        /// through ParseString. The three collision methods below and the two import-settings
        /// lookups after them share this exact shape, changing only the server method name.
        /// </summary>
        public string GetDocMergeTemplateCollisions(string modelXml)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDocMergeTemplateCollisions", RequestType = RequestType.Get });
            request.Add(modelXml);
            CBAPIResponse response = Request(request);
            // HandleResponse runs on the reply before any slot is read, so every result slot is
            // used only after that step; moving a slot read above it would skip it.
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Same request shape as the document-merge variant: one XML argument in, slot 0 parsed as
        /// a string out; only the server method name differs.
        /// </summary>
        public string GetEmailMergeTemplateCollisions(string modelXml)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetEmailMergeTemplateCollisions", RequestType = RequestType.Get });
            request.Add(modelXml);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// One XML string goes out and slot 0 comes back through ParseString; nothing is parsed or
        /// checked on this side before sending.
        /// </summary>
        public string GetWorkflowCollisions(string modelXml)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetWorkflowCollisions", RequestType = RequestType.Get });
            request.Add(modelXml);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Follows the shared collision-check shape: the XML is forwarded untouched and the string
        /// in slot 0 is the whole result.
        /// </summary>
        public string GetFormLayoutCollisions(string modelXml)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFormLayoutCollisions", RequestType = RequestType.Get });
            request.Add(modelXml);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Passes the schema id as the single argument and returns slot 0 as a string, the same
        /// slot the save methods below send back as their first argument.
        /// </summary>
        public string GetImportSettingsModelBySchemaId(string schemaId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetImportSettingsModelBySchemaId", RequestType = RequestType.Get });
            request.Add(schemaId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Identical to GetImportSettingsModelBySchemaId apart from the server method name, so the
        /// two can be called side by side on one schema id to compare their replies.
        /// </summary>
        public string GetOriginalImportSettingsModelBySchemaId(string schemaId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetOriginalImportSettingsModelBySchemaId", RequestType = RequestType.Get });
            request.Add(schemaId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends the model XML first and the schema id second; the server binds arguments by
        /// position, so swapping the two Add calls would pair the wrong values. Nothing is read
        /// back, leaving HandleResponse as the only check on the outcome.
        /// </summary>
        public void SaveImportSettingsModel(string modelXml, string schemaId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveImportSettingsModel", RequestType = RequestType.Set });
            request.Add(modelXml);
            request.Add(schemaId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends one piece of the model with its schema id and the isFirstSave flag, in that order.
        /// This class keeps nothing between calls, so when a model is sent in several pieces the
        /// caller alone decides their sequence and which call carries isFirstSave as true.
        /// </summary>
        public void SavePieceOfImportSettingsModel(string modelXmlPiece, string schemaId, bool isFirstSave)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SavePieceOfImportSettingsModel", RequestType = RequestType.Set });
            request.Add(modelXmlPiece);
            request.Add(schemaId);
            request.Add(isFirstSave);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Takes only a schema id; the reply is passed to HandleResponse and otherwise ignored.
        /// </summary>
        public void WriteImportSettingsModelFromOriginal(string schemaId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_WriteImportSettingsModelFromOriginal", RequestType = RequestType.Set });
            request.Add(schemaId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the schema id and reads nothing back, so success or failure is visible only
        /// through whatever HandleResponse does with the reply.
        /// </summary>
        public void DeleteImportSettingsModel(string schemaId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteImportSettingsModel", RequestType = RequestType.Set });
            request.Add(schemaId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The main object id goes first, then the link flag, then the params array as one
        /// argument. A caller passing no ids still sends an empty array, since C# builds a
        /// zero-length array for an empty params list.
        /// </summary>
        public void LinkObjects(Guid mainObject, bool link, params Guid[] objectsToLink)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_LinkObjects", RequestType = RequestType.Set });
            request.Add(mainObject);
            request.Add(link);
            request.Add(objectsToLink);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Argument order on the wire is resultId, link, isDuplicateCheck, then the string array.
        /// Because the optional isDuplicateCheck sits before the params array, a caller who wants
        /// to list strings positionally must supply the flag first or use named arguments.
        /// </summary>
        public void LinkMultipleObjects(Guid resultId, bool link, bool isDuplicateCheck = false, params string[] objectsToLink)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_LinkMultipleObjects", RequestType = RequestType.Set });
            request.Add(resultId);
            request.Add(link);
            request.Add(isDuplicateCheck);
            request.Add(objectsToLink);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends eight values in signature order and returns slot 0 cast with as, so the caller
        /// gets null rather than an exception when that slot holds anything other than a
        /// MultiSelectValidationResult. It uses the same argument layout as ReplaceMultipleFields
        /// below, which lets one set of inputs drive both calls.
        /// </summary>
        public MultiSelectValidationResult ValidateAndReplaceMultipleFields(Guid resultId, int rowCount, int objectType, int parentFieldType, int itemType, string selectedValue, string universalDateTime, bool resetAll)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ValidateAndReplaceMultipleFields", RequestType = RequestType.Get });
            request.Add(resultId);
            request.Add(rowCount);
            request.Add(objectType);
            request.Add(parentFieldType);
            request.Add(itemType);
            request.Add(selectedValue);
            request.Add(universalDateTime);
            request.Add(resetAll);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MultiSelectValidationResult;
        }

        /// <summary>
        /// Mirrors ValidateAndReplaceMultipleFields argument for argument, with resetAll defaulting
        /// to false; nothing is read back from the reply.
        /// </summary>
        public void ReplaceMultipleFields(Guid resultId, int rowCount, int objectType, int parentFieldType, int itemType, string selectedValue, string universalTime, bool resetAll = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ReplaceMultipleFields", RequestType = RequestType.Set });
            request.Add(resultId);
            request.Add(rowCount);
            request.Add(objectType);
            request.Add(parentFieldType);
            request.Add(itemType);
            request.Add(selectedValue);
            request.Add(universalTime);
            request.Add(resetAll);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Four values are sent in signature order: result id, row count, object type and layout
        /// id. No return slot is read.
        /// </summary>
        public void MultiSelectSetLayoutId(Guid resultId, int rowCount, int objectType, int layoutId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_MultiSelectSetLayoutId", RequestType = RequestType.Set });
            request.Add(resultId);
            request.Add(rowCount);
            request.Add(objectType);
            request.Add(layoutId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The new value is typed as object and passed to Add unchanged, so its runtime type is
        /// whatever the caller supplied; the two field type numbers precede it in the request.
        /// </summary>
        public void Set_UpdateField1AndStoreInField2(Guid resultId, int field1Type, int field2Type, object newField1Value)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateField1AndStoreInField2", RequestType = RequestType.Set });
            request.Add(resultId);
            request.Add(field1Type);
            request.Add(field2Type);
            request.Add(newField1Value);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the result id and object type; nothing is read back after HandleResponse.
        /// </summary>
        public void Set_UpdateBillingTablesByResultSet(Guid resultId, int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateBillingTablesByResultSet", RequestType = RequestType.Set });
            request.Add(resultId);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The whole settings object is sent first and serverLevel second; serverLevel defaults to
        /// false when the caller omits it.
        /// </summary>
        public void SendTestEmail(UserMailServerSettings settings, bool serverLevel = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SendTestEmail", RequestType = RequestType.Set });
            request.Add(settings);
            request.Add(serverLevel);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the settings object and the updatePassword flag, which defaults to false; the
        /// reply carries no value that is read here.
        /// </summary>
        public void SetDefaultMailServerSettings(UserMailServerSettings settings, bool updatePassword = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetDefaultMailServerSettings", RequestType = RequestType.Set });
            request.Add(settings);
            request.Add(updatePassword);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Takes no arguments and returns slot 0 cast with as, yielding null when that slot is
        /// empty or of another type.
        /// </summary>
        public UserMailServerSettings GetDefaultMailServerSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDefaultMailServerSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as UserMailServerSettings;
        }

        /// <summary>
        /// Sends the result id and the array of field names as separate arguments, then returns
        /// slot 0 through GetArray&lt;Guid&gt; without any null check, so a null from GetArray
        /// reaches the caller as is.
        /// </summary>
        public Guid[] GetObjectIdsByFieldValueFromFilteredList(Guid resultId, string[] fields)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectIdsByFieldValueFromFilteredList", RequestType = RequestType.Get });
            request.Add(resultId);
            request.Add(fields);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Guid>(0);
        }

        /// <summary>
        /// No arguments are sent; slot 0 is unpacked with GetArray&lt;ListItem&gt; and returned
        /// directly.
        /// </summary>
        public ListItem[] GetRecentList()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetRecentList", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ListItem>(0);
        }

        /// <summary>
        /// Sends the field id and the property value array, and casts slot 0 to CBFormCell with as.
        /// </summary>
        public CBFormCell GetFieldCellLayout(string fieldId, FormLayoutPropertiesDTO[] propertyValues)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFieldCellLayout", RequestType = RequestType.Get });
            request.Add(fieldId);
            request.Add(propertyValues);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBFormCell;
        }

        /// <summary>
        /// Contact id then the secureUrls flag; slot 0 is cast to a single LinkedInMember, null
        /// when the slot holds something else.
        /// </summary>
        public LinkedInMember GetLinkedInMember(Guid contactId, bool secureUrls)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetLinkedInMember", RequestType = RequestType.Get });
            request.Add(contactId);
            request.Add(secureUrls);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as LinkedInMember;
        }

        /// <summary>
        /// Same two arguments as GetLinkedInMember but goes to a different server method and
        /// unpacks slot 0 as an array rather than casting it to one object.
        /// </summary>
        public LinkedInMember[] FindLinkedInMember(Guid contactId, bool secureUrls)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FindLinkedInMember", RequestType = RequestType.Get });
            request.Add(contactId);
            request.Add(secureUrls);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<LinkedInMember>(0);
        }

        /// <summary>
        /// Company id and secureUrls flag are sent; slot 0 is cast with as to a single
        /// LinkedInCompany.
        /// </summary>
        public LinkedInCompany GetLinkedInCompany(Guid companyId, bool secureUrls)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetLinkedInCompany", RequestType = RequestType.Get });
            request.Add(companyId);
            request.Add(secureUrls);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as LinkedInCompany;
        }

        /// <summary>
        /// Array counterpart of GetLinkedInCompany: same arguments, result unpacked with GetArray.
        /// </summary>
        public LinkedInCompany[] FindLinkedInCompany(Guid companyId, bool secureUrls)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FindLinkedInCompany", RequestType = RequestType.Get });
            request.Add(companyId);
            request.Add(secureUrls);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<LinkedInCompany>(0);
        }

        /// <summary>
        /// Sends no arguments; slot 0 goes through ParseBoolean rather than a cast, so whatever
        /// form the server uses for the flag is converted there.
        /// </summary>
        public bool IsLoggedIn()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_IsLoggedIn", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// The permission value is added as the only argument and slot 0 is converted with
        /// ParseBoolean.
        /// </summary>
        public bool HasPermissions(UserPermissions permission)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_HasPermissions", RequestType = RequestType.Get });
            request.Add(permission);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends the license type number and returns slot 0 parsed as a boolean.
        /// </summary>
        public bool GetUserPaidFeatureLicense(int licenseType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUserPaidFeatureLicense", RequestType = RequestType.Get });
            request.Add(licenseType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Key then sub-key are sent in that order, and slot 0 is parsed into the returned boolean.
        /// </summary>
        public bool GetPerUserPermission(string permissionKey, string PermissionSubKey)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPerUserPermission", RequestType = RequestType.Get });
            request.Add(permissionKey);
            request.Add(PermissionSubKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends the object id and the inactive flag; nothing is read back.
        /// </summary>
        public void SetTemplateInactive(Guid objectid, bool inactive)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetTemplateInactive", RequestType = RequestType.Set });
            request.Add(objectid);
            request.Add(inactive);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Same argument pair as SetTemplateInactive but bound to a different server method; no
        /// result slot is read.
        /// </summary>
        public void SetInactive(Guid objectId, bool inactive)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetInactive", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(inactive);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Only the six input values are sent, in the order activityId, status, completeDate,
        /// historyText, occurrenceDate, onlyValidate; the three out parameters are filled from the
        /// reply afterwards. Slot 0 holds the success flag, slot 1 the error message, slot 2 the
        /// array of minor errors and slot 3 the sync error text.
        /// </summary>
        public bool CompleteActivity(Guid activityId, string status, string completeDate, string historyText, out string errorMessage, out string[] minorErrorsList, out string o365SyncError, string occurrenceDate = null, bool onlyValidate = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CompleteActivity", RequestType = RequestType.Set });
            request.Add(activityId);
            request.Add(status);
            request.Add(completeDate);
            request.Add(historyText);
            // occurrenceDate is declared after the out parameters but goes in fifth, straight
            // after historyText, because the out parameters are never sent; moving this Add would
            // shift onlyValidate out of its position.
            request.Add(occurrenceDate);
            request.Add(onlyValidate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Every out parameter is assigned before the return value is parsed, so all three are
            // set whenever the method returns normally, whatever the flag in slot 0 says.
            errorMessage = MesaUtilsBase.ParseString(response[1], false);
            minorErrorsList = response.GetArray<string>(2);
            o365SyncError = MesaUtilsBase.ParseString(response[3], false);
            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends only the activity id and reads no result.
        /// </summary>
        public void ReopenActivity(Guid activityId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ReopenActivity", RequestType = RequestType.Set });
            request.Add(activityId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the object type and casts slot 0 to RelatedFilterModel with as.
        /// </summary>
        public RelatedFilterModel GetRelatedFilter(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetRelatedFilter", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as RelatedFilterModel;
        }

        /// <summary>
        /// Sends the filter model whole; the reply is checked only by HandleResponse.
        /// </summary>
        public void SetRelatedFilter(RelatedFilterModel filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetRelatedFilter", RequestType = RequestType.Set });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The chart id is the only argument and slot 0 is cast to CBChartResponse, giving null
        /// when the slot does not hold that type.
        /// </summary>
        public CBChartResponse GetChartDataById(Guid chartID)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetChartDataById", RequestType = RequestType.Get });
            request.Add(chartID);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBChartResponse;
        }

        /// <summary>
        /// Category and series values are typed as object and forwarded unchanged after the chart
        /// id, in that order; slot 0 is cast to CBChartFindResultsResponse.
        /// </summary>
        public CBChartFindResultsResponse GetChartFindResults(Guid chartID, object CategoryValue, object SeriesValue)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetChartFindResults", RequestType = RequestType.Get });
            request.Add(chartID);
            request.Add(CategoryValue);
            request.Add(SeriesValue);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBChartFindResultsResponse;
        }

        /// <summary>
        /// Sends the chart id and query id and returns slot 0 parsed with ParseBoolean.
        /// </summary>
        public bool GetChartCanDeleteQuery(Guid chartId, int queryId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetChartCanDeleteQuery", RequestType = RequestType.Get });
            request.Add(chartId);
            request.Add(queryId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Object type then layout id are sent; slot 0 is cast to the IFormLayout interface, so any
        /// implementing type in that slot passes the as cast.
        /// </summary>
        public IFormLayout GetHomePageLayout(int objectType, int layoutId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetHomePageLayout", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(layoutId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as IFormLayout;
        }

        /// <summary>
        /// No arguments; slot 0 is unpacked as an IFormLayout array and returned without a null
        /// check.
        /// </summary>
        public IFormLayout[] GetHomePageLayoutList()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetHomePageLayoutList", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<IFormLayout>(0);
        }

        /// <summary>
        /// Sends a request with no arguments and reads no slot, so the method reports nothing
        /// through a return value; any result lies solely in what HandleResponse does with the
        /// reply.
        /// </summary>
        public void CheckFindResultsExists()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_CheckFindResultsExists", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The layout is sent whole and slot 0 is converted with ParseInteger into the returned
        /// int.
        /// </summary>
        public int SaveHomePageLayout(IFormLayout layout)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveHomePageLayout", RequestType = RequestType.Set });
            request.Add(layout);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Sends the object type and view type and returns the CustomViewInfo array from slot 0.
        /// </summary>
        public CustomViewInfo[] GetCustomViews(int objectType, TabularViewType viewtype)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCustomViews", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(viewtype);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CustomViewInfo>(0);
        }

        /// <summary>
        /// Object type first, then the public-queries flag; slot 0 is returned as a StoredQueryInfo
        /// array.
        /// </summary>
        public StoredQueryInfo[] GetStoredQueries(int objectType, bool getPublicQueries)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetStoredQueries", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(getPublicQueries);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<StoredQueryInfo>(0);
        }

        /// <summary>
        /// Sends the object type and unpacks slot 0 as an array of chart settings.
        /// </summary>
        public MesaChartSettingsBase[] GetAllChartsByObjectType(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAllChartsByObjectType", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<MesaChartSettingsBase>(0);
        }

        /// <summary>
        /// Chart id goes in; slot 0 comes out cast to MesaChartSettingsBase, null on a type
        /// mismatch.
        /// </summary>
        public MesaChartSettingsBase GetChartSettingsBase(Guid chartId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetChartSettingsBase", RequestType = RequestType.Get });
            request.Add(chartId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as MesaChartSettingsBase;
        }

        /// <summary>
        /// Four arguments in signature order, with the view list sent as one array argument before
        /// the isDefaultList flag; nothing is read back.
        /// </summary>
        public void SaveCustomViews(int objectType, TabularViewType viewType, CustomViewInfo[] customViewList, bool isDefaultList)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveCustomViews", RequestType = RequestType.Set });
            request.Add(objectType);
            request.Add(viewType);
            request.Add(customViewList);
            request.Add(isDefaultList);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the layout id then the chart id; the reply is checked only by HandleResponse.
        /// </summary>
        public void AddChartWidgetToDashboard(int formLayoutId, Guid chartId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddChartWidgetToDashboard", RequestType = RequestType.Set });
            request.Add(formLayoutId);
            request.Add(chartId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Layout id then formula id; no return slot is read.
        /// </summary>
        public void AddFormulaWidgetToDashboard(int formLayoutId, int formulaId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddFormulaWidgetToDashboard", RequestType = RequestType.Set });
            request.Add(formLayoutId);
            request.Add(formulaId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the layout id and the appointment flag and reads nothing back.
        /// </summary>
        public void AddCalendarWidgetToDashboard(int formLayoutId, bool isAppointmentWidget)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddCalendarWidgetToDashboard", RequestType = RequestType.Set });
            request.Add(formLayoutId);
            request.Add(isAppointmentWidget);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// All four arguments are always sent, even when the caller relies on the defaults, so the
        /// server sees formulaId and the appointment flag in fixed positions three and four. Slot 0
        /// is returned as a string through ParseString.
        /// </summary>
        public string ValidateAddWidgetToDashboard(int formLayoutId, Guid chartId, int formulaId = -1, bool isAppointmentsWidget = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ValidateAddWidgetToDashboard", RequestType = RequestType.Get });
            request.Add(formLayoutId);
            request.Add(chartId);
            request.Add(formulaId);
            request.Add(isAppointmentsWidget);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Sends the object type and the conflict-check flag, which defaults to false, and casts
        /// slot 0 to ObjectSearchSettings.
        /// </summary>
        public ObjectSearchSettings GetObjectTypeSearchSettings(int objectType, bool isGlobalConflictCheck = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectTypeSearchSettings", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(isGlobalConflictCheck);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ObjectSearchSettings;
        }

        /// <summary>
        /// The array is sent as a single argument in the order the caller built it; no sorting
        /// happens on this side.
        /// </summary>
        public void SortSearchObjects(int[] sortedObjectTypes)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SortSearchObjects", RequestType = RequestType.Set });
            request.Add(sortedObjectTypes);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Object type then the field id array; no result is read.
        /// </summary>
        public void SaveFieldSearchSettings(int objectType, string[] fieldIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveFieldSearchSettings", RequestType = RequestType.Set });
            request.Add(objectType);
            request.Add(fieldIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the settings array and the conflict-check flag, then returns the array found in
        /// slot 0 of the reply rather than the one passed in, so callers should use the returned
        /// array.
        /// </summary>
        public ObjectSearchSettings[] SaveSearchSettings(ObjectSearchSettings[] searchSettings, bool isGlobalConflictCheck = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveSearchSettings", RequestType = RequestType.Set });
            request.Add(searchSettings);
            request.Add(isGlobalConflictCheck);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ObjectSearchSettings>(0);
        }

        /// <summary>
        /// The conflict-check flag is the only argument and slot 0 is cast to SearchViewSettings.
        /// </summary>
        public SearchViewSettings GetSearchTypes(bool isConflictCheck = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSearchTypes", RequestType = RequestType.Get });
            request.Add(isConflictCheck);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SearchViewSettings;
        }

        /// <summary>
        /// Takes no arguments and returns slot 0 cast to the same SearchViewSettings type as
        /// GetSearchTypes.
        /// </summary>
        public SearchViewSettings GetConflictCheckTypes()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetConflictCheckTypes", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SearchViewSettings;
        }

        /// <summary>
        /// searchObject defaults to null and is added regardless, so the request always carries
        /// three arguments in the same positions; slot 0 is cast to ListFilterResults.
        /// </summary>
        public ListFilterResults RunSearch(int objectType, string searchValue, object searchObject = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_RunSearch", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(searchValue);
            request.Add(searchObject);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ListFilterResults;
        }

        /// <summary>
        /// Sends the object type and search text and returns slot 0 as an array of per-type
        /// results.
        /// </summary>
        public FilterResultWithObjectType[] RunGlobalSearch(int objectType, string searchValue)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_RunGlobalSearch", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(searchValue);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<FilterResultWithObjectType>(0);
        }

        /// <summary>
        /// Four inputs are sent in signature order; the out rowCount is not sent. The reply puts
        /// the results Guid in slot 0 and the count in slot 1, so a reply of {some Guid, 25}
        /// returns that Guid with rowCount set to 25.
        /// </summary>
        public Guid SearchRelatedItems(int objectType, int searchInactive, string searchValue, Guid resultsid, out int rowCount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_SearchRelatedItems", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(searchInactive);
            request.Add(searchValue);
            request.Add(resultsid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            rowCount = MesaUtilsBase.ParseInteger(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// rowCount is declared third but is an out parameter and is never sent, so inActiveFlag
        /// and isCandidateFlag take request positions three and four after the search text. Slot 1
        /// is parsed into rowCount and slot 0 into the returned Guid.
        /// </summary>
        public Guid RunSearchObjects(int objectType, string searchValue, out int rowCount, int inActiveFlag = 0, int isCandidateFlag = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_RunSearchObjects", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(searchValue);
            request.Add(inActiveFlag);
            request.Add(isCandidateFlag);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            rowCount = MesaUtilsBase.ParseInteger(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Sends the search text and the inactive flag, which defaults to 0, and casts slot 0 to
        /// ConflictCheckSearchInitialResult.
        /// </summary>
        public ConflictCheckSearchInitialResult RunConflictCheckSearch2(string searchValue, int inActiveFlag = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_RunConflictCheckSearch2", RequestType = RequestType.Get });
            request.Add(searchValue);
            request.Add(inActiveFlag);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ConflictCheckSearchInitialResult;
        }

        /// <summary>
        /// Results id, start index and page size are forwarded without any range check, so zero or
        /// negative values reach the server unchanged; slot 0 is returned as an item array.
        /// </summary>
        public ConflictCheckSearchResultItem[] Get_ConflictCheck_ItemPage(Guid resultsId, int startIndex, int pageSize)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ConflictCheck_ItemPage", RequestType = RequestType.Get });
            request.Add(resultsId);
            request.Add(startIndex);
            request.Add(pageSize);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ConflictCheckSearchResultItem>(0);
        }

        /// <summary>
        /// Sends the results id and unpacks slot 0 as an array of per-object-tab results.
        /// </summary>
        public FilterResultForObjectTab[] SplitResultsByObjectType(Guid resultsId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_SplitResultsByObjectType", RequestType = RequestType.Get });
            request.Add(resultsId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<FilterResultForObjectTab>(0);
        }

        /// <summary>
        /// The criteria object is the only argument; slot 0 is returned as a SearchFilterField
        /// array.
        /// </summary>
        public SearchFilterField[] GetSearchFilters(SearchFilterCriteria filterCriteria)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSearchFilters", RequestType = RequestType.Get });
            request.Add(filterCriteria);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SearchFilterField>(0);
        }

        /// <summary>
        /// Sends the filter object and returns slot 0 as an array of time sheet entry lines.
        /// </summary>
        public TimeSheetModels.TimeSheetEntryLine[] GetTimeSheetTimeEntries(TimeSheetFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTimeSheetTimeEntries", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<TimeSheetModels.TimeSheetEntryLine>(0);
        }

        /// <summary>
        /// Same filter argument as GetTimeSheetTimeEntries but a different server method; slot 0 is
        /// cast to the month data type with as.
        /// </summary>
        public TimeSheetModels.TimeSheetMonthData GetTimeEntriesMonthData(TimeSheetFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTimeEntriesMonthData", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as TimeSheetModels.TimeSheetMonthData;
        }

        /// <summary>
        /// One id is sent, which may be either a group or a user; slot 0 is converted with
        /// ParseDecimal into the returned rate.
        /// </summary>
        public decimal GetBillingGroupOrTimekeeperRate(Guid groupOrUserId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingGroupOrTimekeeperRate", RequestType = RequestType.Get });
            request.Add(groupOrUserId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDecimal(response[0]);
        }

        /// <summary>
        /// Slot 0 is unpacked into an array and then copied into a new List, which callers can
        /// change without affecting anything else.
        /// </summary>
        public List<CBKeyValuePair> GetBillingGroupList()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingGroupList", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            CBKeyValuePair[] results = response.GetArray<CBKeyValuePair>(0);
            // A null array becomes a new empty list, so callers of this method never receive null.
            return results == null ? new List<CBKeyValuePair>() : results.ToList();
        }

        /// <summary>
        /// Sends the flag for including timekeepers, which defaults to false, and returns a list
        /// that is empty rather than null when slot 0 yields no array.
        /// </summary>
        public List<BillingGroupModel> GetBillingGroups(bool getTimekeepersList = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingGroups", RequestType = RequestType.Get });
            request.Add(getTimekeepersList);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            BillingGroupModel[] results = response.GetArray<BillingGroupModel>(0);
            return results == null ? new List<BillingGroupModel>() : results.ToList();
        }

        /// <summary>
        /// Group id then the timekeepers flag; slot 0 is cast to BillingGroupModel.
        /// </summary>
        public BillingGroupModel GetBillingGroup(Guid groupId, bool getTimekeepersList = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingGroup", RequestType = RequestType.Get });
            request.Add(groupId);
            request.Add(getTimekeepersList);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingGroupModel;
        }

        /// <summary>
        /// Sends the group id and reads nothing back.
        /// </summary>
        public void DeleteBillingGroup(Guid groupId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteBillingGroup", RequestType = RequestType.Set });
            request.Add(groupId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The whole model is sent and the model in slot 0 of the reply is returned, so callers
        /// should continue with the returned object rather than the one they passed in.
        /// </summary>
        public BillingGroupModel UpdateBillingGroup(BillingGroupModel model)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateBillingGroup", RequestType = RequestType.Set });
            request.Add(model);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingGroupModel;
        }

        /// <summary>
        /// Sends the group id and returns slot 0 parsed as a boolean.
        /// </summary>
        public bool WillDeleteBillingGroupImpactRates(Guid groupId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_WillDeleteBillingGroupImpactRates", RequestType = RequestType.Get });
            request.Add(groupId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Rate table id in, slot 0 parsed with ParseInteger as the count.
        /// </summary>
        public int GetRateTableVersionsCount(Guid rateTableId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetRateTableVersionsCount", RequestType = RequestType.Get });
            request.Add(rateTableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// No arguments; a null array from slot 0 becomes an empty list, otherwise the array is
        /// copied into a new list.
        /// </summary>
        public List<BillingRateTable> GetBillingRateTables()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingRateTables", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            BillingRateTable[] results = response.GetArray<BillingRateTable>(0);
            return results == null ? new List<BillingRateTable>() : results.ToList();
        }

        /// <summary>
        /// Table id in, slot 0 cast to BillingRateTable with as.
        /// </summary>
        public BillingRateTable GetBillingRateTable(Guid tableId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingRateTable", RequestType = RequestType.Get });
            request.Add(tableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingRateTable;
        }

        /// <summary>
        /// Sends the table id and loadAll flag. totalRows comes from slot 1 independently of the
        /// list in slot 0, so it need not equal the number of items returned; a null array still
        /// gives an empty list.
        /// </summary>
        public List<NameGuidType> GetObjectsUsingRateTable(Guid tableId, out int totalRows, bool loadAll = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectsUsingRateTable", RequestType = RequestType.Get });
            request.Add(tableId);
            request.Add(loadAll);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            totalRows = MesaUtilsBase.ParseInteger(response[1]);
            NameGuidType[] results = response.GetArray<NameGuidType>(0);
            return results == null ? new List<NameGuidType>() : results.ToList();
        }

        /// <summary>
        /// Sends the object id and returns slot 0 converted with ParseGuid.
        /// </summary>
        public Guid GetDefaultRateTableIdForObject(Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDefaultRateTableIdForObject", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// The nullable date is added as is, so a null effective date is sent in its position
        /// rather than left out.
        /// </summary>
        public DefaultRateTableChangeStatistics[] GetDefaultRateTableChangeStatistics(DateTime? effectiveDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDefaultRateTableChangeStatistics", RequestType = RequestType.Get });
            request.Add(effectiveDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<DefaultRateTableChangeStatistics>(0);
        }

        /// <summary>
        /// The client id is nullable and is sent even when null; slot 0 is parsed as a boolean.
        /// </summary>
        public bool GetAnyMattersLosingExceptions(Guid? clientId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAnyMattersLosingExceptions", RequestType = RequestType.Get });
            request.Add(clientId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// All four ids default to null and each is added whatever its value, keeping their
        /// positions fixed; a call naming only rateTableId still sends three nulls ahead of it.
        /// </summary>
        public bool WillParamUpdateTimeEntryRates(Guid? objectId = null, Guid? userId = null, Guid? groupId = null, Guid? rateTableId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_WillParamUpdateTimeEntryRates", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(userId);
            request.Add(groupId);
            request.Add(rateTableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Takes no arguments and casts slot 0 to BillingRateTable.
        /// </summary>
        public BillingRateTable GetDefaultBillingRateTable()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDefaultBillingRateTable", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingRateTable;
        }

        /// <summary>
        /// Sends the table id; no result is read.
        /// </summary>
        public void DeleteBillingRateTable(Guid tableId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteBillingRateTable", RequestType = RequestType.Set });
            request.Add(tableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Table id in, slot 0 parsed with ParseBoolean.
        /// </summary>
        public bool WillDeleteRateTableImpactRates(Guid tableId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_WillDeleteRateTableImpactRates", RequestType = RequestType.Get });
            request.Add(tableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends the table model whole and returns the BillingRateTable from slot 0 of the reply,
        /// null on a type mismatch.
        /// </summary>
        public BillingRateTable UpdateBillingRateTableNameAndId(BillingRateTable model)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateBillingRateTableNameAndId", RequestType = RequestType.Set });
            request.Add(model);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingRateTable;
        }

        /// <summary>
        /// The filter enum defaults to All and is sent after the table id; the result list is empty
        /// rather than null when no array comes back.
        /// </summary>
        public List<BillingRateTableVersion> GetBillingRateTableVersions(Guid tableId, RateTableVersionsFilter filter = RateTableVersionsFilter.All)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingRateTableVersions", RequestType = RequestType.Get });
            request.Add(tableId);
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            BillingRateTableVersion[] results = response.GetArray<BillingRateTableVersion>(0);
            return results == null ? new List<BillingRateTableVersion>() : results.ToList();
        }

        /// <summary>
        /// Version id then the missing-timekeepers flag; slot 0 is cast to BillingRateTableVersion.
        /// </summary>
        public BillingRateTableVersion GetBillingRateTableVersion(Guid versionId, bool getMissingTimekeepers = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingRateTableVersion", RequestType = RequestType.Get });
            request.Add(versionId);
            request.Add(getMissingTimekeepers);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingRateTableVersion;
        }

        /// <summary>
        /// Same argument pair and result type as GetBillingRateTableVersion, but keyed by the table
        /// id and bound to a separate server method.
        /// </summary>
        public BillingRateTableVersion GetBillingRateTableCurrentVersion(Guid tableId, bool getMissingTimekeepers = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingRateTableCurrentVersion", RequestType = RequestType.Get });
            request.Add(tableId);
            request.Add(getMissingTimekeepers);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingRateTableVersion;
        }

        /// <summary>
        /// Sends the version id and reads nothing back.
        /// </summary>
        public void DeleteBillingRateTableVersion(Guid versionId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteBillingRateTableVersion", RequestType = RequestType.Set });
            request.Add(versionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Version id in, slot 0 parsed as a boolean.
        /// </summary>
        public bool WillDeleteRateTableVersionImpactRates(Guid versionId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_WillDeleteRateTableVersionImpactRates", RequestType = RequestType.Get });
            request.Add(versionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends the version model and returns the one in slot 0 of the reply cast with as.
        /// </summary>
        public BillingRateTableVersion UpdateBillingRateTableVersion(BillingRateTableVersion model)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateBillingRateTableVersion", RequestType = RequestType.Set });
            request.Add(model);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingRateTableVersion;
        }

        /// <summary>
        /// Sends the version id; a null array becomes an empty list, otherwise the entries are
        /// copied into a new list.
        /// </summary>
        public List<BillingRateTableEntry> GetBillingRateTableEntriesByVersion(Guid versionId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingRateTableEntriesByVersion", RequestType = RequestType.Get });
            request.Add(versionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            BillingRateTableEntry[] results = response.GetArray<BillingRateTableEntry>(0);
            return results == null ? new List<BillingRateTableEntry>() : results.ToList();
        }

        /// <summary>
        /// Takes a rate table id rather than a version id; the null-to-empty-list handling matches
        /// the other entry list methods.
        /// </summary>
        public List<BillingRateTableEntry> GetBillingRateTableEntriesForNewVersion(Guid rateTableId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingRateTableEntriesForNewVersion", RequestType = RequestType.Get });
            request.Add(rateTableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            BillingRateTableEntry[] results = response.GetArray<BillingRateTableEntry>(0);
            return results == null ? new List<BillingRateTableEntry>() : results.ToList();
        }

        /// <summary>
        /// Sends objectId, versionId and getDefaultTable in that order; the out usesDefault is not
        /// sent. Slot 1 feeds usesDefault and slot 0 the entry list, which is empty rather than
        /// null when no array is returned.
        /// </summary>
        public List<BillingRateTableEntry> GetBillingRateTableEntriesByObject(Guid objectId, Guid versionId, out bool usesDefault, bool getDefaultTable = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingRateTableEntriesByObject", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(versionId);
            request.Add(getDefaultTable);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            usesDefault = MesaUtilsBase.ParseBoolean(response[1]);
            BillingRateTableEntry[] results = response.GetArray<BillingRateTableEntry>(0);
            return results == null ? new List<BillingRateTableEntry>() : results.ToList();
        }

        /// <summary>
        /// Object id in, slot 0 cast to the form model type.
        /// </summary>
        public BillingRateTableFormModel GetBillingRateTableFormModel(Guid objectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingRateTableFormModel", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingRateTableFormModel;
        }

        /// <summary>
        /// Entry id in, slot 0 cast to BillingRateTableEntry.
        /// </summary>
        public BillingRateTableEntry GetBillingRateTableEntry(Guid entryId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingRateTableEntry", RequestType = RequestType.Get });
            request.Add(entryId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingRateTableEntry;
        }

        /// <summary>
        /// Sends the entry id; the reply is only checked by HandleResponse.
        /// </summary>
        public void DeleteBillingRateTableEntry(Guid entryId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteBillingRateTableEntry", RequestType = RequestType.Set });
            request.Add(entryId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The nullable client id defaults to null and is sent as null in that case rather than
        /// omitted.
        /// </summary>
        public void DeleteMatterRateTableExceptions(Guid? clientId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteMatterRateTableExceptions", RequestType = RequestType.Set });
            request.Add(clientId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the entry model and returns the entry from slot 0 of the reply, null if that slot
        /// holds another type.
        /// </summary>
        public BillingRateTableEntry UpdateBillingRateTableEntry(BillingRateTableEntry model)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateBillingRateTableEntry", RequestType = RequestType.Set });
            request.Add(model);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingRateTableEntry;
        }

        /// <summary>
        /// Sends the exceptions model and returns the model found in slot 0 of the reply.
        /// </summary>
        public RateTableExceptionsModel UpdateRateTableExceptions(RateTableExceptionsModel model)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateRateTableExceptions", RequestType = RequestType.Set });
            request.Add(model);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as RateTableExceptionsModel;
        }

        /// <summary>
        /// Seven arguments in signature order; the four nullable ids and the id list all default to
        /// null and are still sent, so the server always receives seven positions. Nothing is read
        /// from the reply.
        /// </summary>
        public void UpdateTimeEntryRates(RateTableChangeOption option, bool overrideManual = false, Guid? objectId = null, Guid? userId = null, Guid? groupId = null, Guid? rateTableId = null, List<Guid> timeEntryIds = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateTimeEntryRates", RequestType = RequestType.Set });
            request.Add(option);
            request.Add(overrideManual);
            request.Add(objectId);
            request.Add(userId);
            request.Add(groupId);
            request.Add(rateTableId);
            request.Add(timeEntryIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Both models travel in one request, default-table model first; no result slot is read.
        /// </summary>
        public void ChangeDefaultRateTableAndUpdateTimeEntryRates(ChangeDefaultRateTableModel defaultRateTableModel, UpdateTimeEntryRatesModel timeEntryRatesModel)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ChangeDefaultRateTableAndUpdateTimeEntryRates", RequestType = RequestType.Set });
            request.Add(defaultRateTableModel);
            request.Add(timeEntryRatesModel);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// No arguments are sent; slot 0 is parsed as the returned boolean.
        /// </summary>
        public bool StopTimeExpenseTimers()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_StopTimeExpenseTimers", RequestType = RequestType.Set });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends the time-expense id and returns slot 0 as a string through ParseString.
        /// </summary>
        public string StartTimer(Guid timeExpenseId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_StartTimer", RequestType = RequestType.Set });
            request.Add(timeExpenseId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Timer id in, slot 0 converted with ParseGuid.
        /// </summary>
        public Guid StartGlobalTimer(Guid timerId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_StartGlobalTimer", RequestType = RequestType.Set });
            request.Add(timerId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// timerTier defaults to the Activity member of CBActivityTimerType cast to int, so the
        /// request carries a plain number in that position. The nullable timer id, description,
        /// tier and type are sent in that order and slot 0 is parsed as a Guid.
        /// </summary>
        public Guid StartATCTimer(Guid? timerId, string description = null, int timerTier = (int) CBActivityTimerType.Activity, int type = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_StartATCTimer", RequestType = RequestType.Set });
            request.Add(timerId);
            request.Add(description);
            request.Add(timerTier);
            request.Add(type);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Timer id then keepActive; slot 0 is parsed with ParseDecimal into the returned value.
        /// </summary>
        public decimal StopGlobalTimer(Guid timerId, bool keepActive)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_StopGlobalTimer", RequestType = RequestType.Set });
            request.Add(timerId);
            request.Add(keepActive);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDecimal(response[0]);
        }

        /// <summary>
        /// Sends timer id, keepActive, saveEvent and the nullable linked object id; saveEvent alone
        /// defaults to true. Slot 0 is parsed as a decimal.
        /// </summary>
        public decimal StopATCTimer(Guid timerId, bool keepActive = false, bool saveEvent = true, Guid? linkedObjectId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_StopATCTimer", RequestType = RequestType.Set });
            request.Add(timerId);
            request.Add(keepActive);
            request.Add(saveEvent);
            request.Add(linkedObjectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDecimal(response[0]);
        }

        /// <summary>
        /// Takes no arguments; slot 0 is cast to BillableTimer, null when the slot is empty or of
        /// another type.
        /// </summary>
        public BillableTimer GetActiveTimer()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetActiveTimer", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillableTimer;
        }

        /// <summary>
        /// Sends the timer id then the entry id; nothing is read back.
        /// </summary>
        public void SaveEntryToTimer(Guid timerId, Guid entryGuid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveEntryToTimer", RequestType = RequestType.Set });
            request.Add(timerId);
            request.Add(entryGuid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Four arguments in order, the last a nullable bool sent even when null; no result slot is
        /// read.
        /// </summary>
        public void SaveBillableIdToTimer(Guid timerId, Guid billableId, string description, bool? isFlag)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveBillableIdToTimer", RequestType = RequestType.Set });
            request.Add(timerId);
            request.Add(billableId);
            request.Add(description);
            request.Add(isFlag);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the timer id and description text; the reply is checked only by HandleResponse.
        /// </summary>
        public void SaveDescriptionToTimer(Guid timerId, string description)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveDescriptionToTimer", RequestType = RequestType.Set });
            request.Add(timerId);
            request.Add(description);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Object type, the array of field names and the search text are sent in that order; slot 0
        /// is cast to ListFilterResults.
        /// </summary>
        public ListFilterResults GetObjectsByFieldValue(int objectType, string[] searchFields, string searchValue)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectsByFieldValue", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(searchFields);
            request.Add(searchValue);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ListFilterResults;
        }

        /// <summary>
        /// The key-value collection is sent as one argument and slot 0 is unpacked as a CBFieldData
        /// array.
        /// </summary>
        public CBFieldData[] GetFieldInformationByType(CBKeyValuePairCollection fieldTypes)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFieldInformationByType", RequestType = RequestType.Get });
            request.Add(fieldTypes);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBFieldData>(0);
        }

        /// <summary>
        /// Object type then the formula-filter flag; slot 0 is cast to a DataTable, so the caller
        /// gets null when the reply holds another type.
        /// </summary>
        public DataTable GetFieldInformation(int objecttype, bool filterOutformulas)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFieldInformation", RequestType = RequestType.Get });
            request.Add(objecttype);
            request.Add(filterOutformulas);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DataTable;
        }

        /// <summary>
        /// Query id in, slot 0 cast to StoredQuery.
        /// </summary>
        public StoredQuery GetStoredQueryById(int queryId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetStoredQueryById", RequestType = RequestType.Get });
            request.Add(queryId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as StoredQuery;
        }

        /// <summary>
        /// Keyed by object type rather than query id, but returns the same StoredQuery type through
        /// an as cast.
        /// </summary>
        public StoredQuery GetReportDefaultQueryForObjectType(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReportDefaultQueryForObjectType", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as StoredQuery;
        }

        /// <summary>
        /// Same argument and result type as GetStoredQueryById, bound to a different server method.
        /// </summary>
        public StoredQuery GetStoredQueryDetailById(int queryId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetStoredQueryDetailById", RequestType = RequestType.Get });
            request.Add(queryId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as StoredQuery;
        }

        /// <summary>
        /// Query id then offset, which defaults to 0; slot 0 is cast to CBChartFindResultsResponse.
        /// </summary>
        public CBChartFindResultsResponse RunStoredQueryById(int queryId, int offset = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_RunStoredQueryById", RequestType = RequestType.Get });
            request.Add(queryId);
            request.Add(offset);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBChartFindResultsResponse;
        }

        /// <summary>
        /// Sends the whole query object instead of its id, plus the offset; the result type matches
        /// RunStoredQueryById.
        /// </summary>
        public CBChartFindResultsResponse RunStoredQueryByQuery(StoredQuery storedQuery, int offset = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_RunStoredQueryByQuery", RequestType = RequestType.Get });
            request.Add(storedQuery);
            request.Add(offset);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBChartFindResultsResponse;
        }

        /// <summary>
        /// Two strings are passed through unchanged, args first and filter second; slot 0 is cast
        /// to the find-results type.
        /// </summary>
        public CBChartFindResultsResponse RunStoredQueryForOutlook(string args, string filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_RunStoredQueryForOutlook", RequestType = RequestType.Get });
            request.Add(args);
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBChartFindResultsResponse;
        }

        /// <summary>
        /// Sends the query object and returns slot 0 parsed with ParseInteger.
        /// </summary>
        public int SaveStoredQuery(StoredQuery storedQuery)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveStoredQuery", RequestType = RequestType.Set });
            request.Add(storedQuery);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Sends the query id and reads nothing back.
        /// </summary>
        public void DeleteStoredQuery(int queryId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteStoredQuery", RequestType = RequestType.Set });
            request.Add(queryId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the grouped ids as one object; no result slot is read.
        /// </summary>
        public void DisposeTestObjects(ObjectIdsByType objectIdsByType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DisposeTestObjects", RequestType = RequestType.Set });
            request.Add(objectIdsByType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Object type, admin-view flag and item types string are sent in that order, each with its
        /// default when omitted; slot 0 is returned as a SearchField array.
        /// </summary>
        public SearchField[] GetSearchFields(int objectType, bool isAdminView = false, string itemTypes = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSearchFields", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(isAdminView);
            request.Add(itemTypes);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SearchField>(0);
        }

        /// <summary>
        /// Object type then item type; slot 0 is cast to DropDownInformation.
        /// </summary>
        public DropDownInformation GetSearchDropDownValues(int objectType, int itemType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSearchDropDownValues", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DropDownInformation;
        }

        /// <summary>
        /// Adds the search id ahead of the object type and item type used by
        /// GetSearchDropDownValues; the result is cast to the same DropDownInformation type.
        /// </summary>
        public DropDownInformation GetFilteredDropDownValues(Guid searchId, int objectType, int itemType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFilteredDropDownValues", RequestType = RequestType.Get });
            request.Add(searchId);
            request.Add(objectType);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as DropDownInformation;
        }
    }
}
