/*
 * Declares the JSON-over-HTTP contract of a WCF web service, where each operation pairs an HTTP
 * method and a URI template with a method signature. WCF picks the operation by matching the
 * request's method and path against these templates. It binds path and query variables to the
 * named parameters, deserializes any remaining parameter from the JSON body, and serializes the
 * returned object back as JSON. The interface holds no state and requires no call order. Several
 * paths are shared by operations that differ only in HTTP method, so changing one method or
 * template can make it collide with another.
 */
using System;
using System.ServiceModel;
using MesaUtilities;
using System.ServiceModel.Web;
using Torlaro;
using Torlaro.Pdf.Contracts;
using AlvaNo;

namespace TelvaVan
{
    /// <summary>
    /// WCF exposes only the members marked [OperationContract]; a method added here without that
    /// attribute would not be reachable through the service.
    /// </summary>
    [ServiceContract]
    public interface ICBAPIService
    {
        /// <summary>
        /// The default body style is Bare, so the whole JSON body is deserialized directly into the
        /// request object rather than being wrapped in a property named after the parameter; this
        /// holds for every body parameter below.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/login", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseLogin Login(CBAPIRequestLogin loginRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/userauth/getorgid", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseSSOGetOrganizationID SSOGetOrganizationID(CBAPIRequestSSOGetOrganizationID request);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/userauth/getsite", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseSSOGetSiteFromOrganizationID SSOGetSiteFromOrganizationID(CBAPIRequestSSOGetSiteFromOrganizationID request);

        /// <summary>
        /// Replies with the same response type as the getorgid lookup, so callers can read the
        /// stored organisation ID from either call.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/userauth/setorgid", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseSSOGetOrganizationID SSOSetOrganizationID(CBAPIRequestSetOrganizationID request);

        /// <summary>
        /// Takes the same request type as setorgid but returns only the base SSO response.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/userauth/deleteorgid", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseSSOBase SSODeleteOrganizationRecord(CBAPIRequestSetOrganizationID request);

        /// <summary>
        /// The verify and get operations share both request and response types and differ only by
        /// path.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/userauth/verify", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseSSOVerify SSOVerifyUser(CBAPIRequestSSOVerify verifyRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/userauth/get", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseSSOVerify SSOGetUser(CBAPIRequestSSOVerify request);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/userauth/createsession", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseSSOCreateSession SSOCreateSession(CBAPIRequestSSOCreateSession request);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/userauth/mfa", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseAuth0MFAEnabled GetAuth0MFAEnabled(CBAPIRequestAuth0MFAEnabled request);

        /// <summary>
        /// ConversionCheck, ItemExists, ItemFind, ItemGet and UsersRead carry their input as a JSON
        /// body on PUT. Changing any of them to GET would stop the service from opening, because
        /// WCF rejects a body parameter on a GET operation.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/conversion", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseConversionCheck ConversionCheck(CBAPIRequestConversionCheck conversionRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/item/exists", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseItemExists ItemExists(CBAPIRequestItemExists itemExistRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/item/find", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseItemFind ItemFind(CBAPIRequestItemFind itemFindRequest);

        /// <summary>
        /// POST and PUT on /json/item both route here and to UpdateItem; WCF separates them only by
        /// method.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/item", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseCreateItem CreateItem(CBAPIRequestCreateItem createItemRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/item/query", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseItemGet ItemGet(CBAPIRequestItemGet itemFindRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/item", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase UpdateItem(CBAPIRequestUpdateItem updateItemRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/note", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseCreateItem CreateNote(CBAPIRequestCreateNote createNoteRequest);

        /// <summary>
        /// Linking uses POST and unlinking uses PUT on different paths, but both take the same link
        /// request type.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/item/link", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase ItemLink(CBAPIRequestItemLink itemLinkRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/item/unlink", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase ItemUnlink(CBAPIRequestItemLink itemUnlinkRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/activity", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseActivityCreate ActivityCreate(CBAPIRequestActivityCreate requestActivityCreate);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/user", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseUsersRead UsersRead(CBAPIRequestUsersRead requestUsersRead);

        /// <summary>
        /// Path variables in a UriTemplate must bind to string parameters. Literal segments outrank
        /// the {matterId} variable, so GET /json/matter/recent goes to GetRecentMatters and GET
        /// /json/matter/document-metadata goes to the metadata operation. A matter whose ID is
        /// literally "recent" therefore cannot be fetched through this route.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/{matterId}", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIMatterResponse GetMatter(string matterId);

        /// <summary>
        /// matterId comes from the path and payload from the body; with the Bare style, only one
        /// parameter per operation may come from the body.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/{matterId}/update-site", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIMatterResponse UpdateSiteForMatter(string matterId, CBAPIMatterUpdateSharepointSiteRequest payload);

        /// <summary>
        /// The status query value is converted to int before the method runs, so a non-numeric
        /// value fails conversion.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/list?status={activeStatus}", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIMattersResponse GetMatters(int activeStatus = -1);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/recent", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIMattersResponse GetRecentMatters();

        /// <summary>
        /// POST is used so that the list of site IDs can travel as a JSON array in the body.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/listbysite", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIMattersResponse GetMattersBySiteIDs(string[] siteIds);
        
        /// <summary>
        /// This path is shared with the DELETE and PUT operations below, and WCF tells the three
        /// apart only by HTTP method.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/email/{graphEmailId}", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIMattersResponse GetMattersMatchedToGraphEmail(string graphEmailId);

        /// <summary>
        /// The batch form returns CBAPIMatchedMattersResponse, while the single-ID GET above
        /// returns CBAPIMattersResponse.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/email", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIMatchedMattersResponse GetMattersMatchedToGraphEmails(string[] graphEmailIDs);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/email/{graphEmailId}", Method = "DELETE", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase DeleteMatterGraphEmailXRef(string graphEmailId);
        
        /// <summary>
        /// This DELETE reads a JSON array of IDs from the request body, which WCF allows because
        /// DELETE is not GET.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/email", Method = "DELETE", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase DeleteMatterGraphEmailXRefs(string[] graphEmailIds);

        /// <summary>
        /// graphEmailId is bound from the path and matterIds from a JSON array body. For example,
        /// PUT /json/matter/email/abc with body ["m1","m2"] yields graphEmailId "abc" and two
        /// matter IDs.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/email/{graphEmailId}", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase InsertMatterGraphEmailXRef(string graphEmailId, string[] matterIds);
        
        /// <summary>
        /// Both the batch insert and the single insert use PUT; the batch form takes a request
        /// object instead of a bare array.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/email", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase InsertMatterGraphEmailXRefs(CBAPIMatterEmailXRefRequest emailMatters);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/document/{documentId}/signedStatus", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIDocumentSignedStatusResponse GetDocumentSignedStatus(string documentId);

        /// <summary>
        /// The batch lookup uses POST for its array body, and its response type is spelled CbApi
        /// rather than CBAPI like the single-document form.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/document/signedStatus", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CbApiDocumentsSignedStatusResponse GetDocumentsSignedStatus(string[] documentIds);

        /// <summary>
        /// Combines a JSON array body of names with an int status from the query string; both are
        /// bound before the method runs.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/searchMattersByNames?status={activeStatus}", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIMattersResponse SearchMattersByNames(string[] matterNames, int activeStatus = -1);

        /// <summary>
        /// The body is bound to a single string, so the client must send a quoted JSON string
        /// rather than an object. The same path answers GET with GetMatterDocumentGridColumns.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/document/columns", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase SaveMatterDocumentGridColumns(string visibleColumns);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/document/columns", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CbApiMatterDocumentColumnsResponse GetMatterDocumentGridColumns();

        /// <summary>
        /// The trailing wildcard matches any path under /json/ for the OPTIONS method. Every other
        /// operation here uses a different method, so the two never compete for a request.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/*", Method = "OPTIONS", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase Options(CBAPIRequestBase loginRequest);

        /// <summary>
        /// The POST form takes a request object, while the GET settingsbyuser form below takes
        /// three query values instead.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/billingentries/settings", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseTimeExpenseInfo TimeExpenseInfo(CBAPIRequestTimeExpenseInfo timeExpenseInfoRequest);

        /// <summary>
        /// All three query values bind to strings, so entryDate arrives as raw text and WCF does no
        /// date parsing on it.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/billingentries/settingsbyuser?billableId={billableId}&productId={productId}&entryDate={entryDate}", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseTimeExpenseInfo TimeExpenseAdditionalInfo(string billableId, string productId, string entryDate);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/billingentries", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseSaveTimeExpense SaveTimeExpense(CBAPIRequestSaveTimeExpense saveTimeExpenseRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/timekeepers", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseListTimekeepers GetTimekeepers();

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/locationcodes", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseLocationCodes GetLocationCodes();

        /// <summary>
        /// objectId is bound from the path as a string.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/arceiling/{objectId}", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseCheckARCeiling CheckARCeiling(string objectId);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/timer/start", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseStartTimer StartTimer(CBAPIRequestStartTimer startTimerRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/timer/stop", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseStopTimer StopTimer(CBAPIRequestStopTimer stopTimerRequest);

        /// <summary>
        /// Returns the same response type as StopTimer, so callers can handle both replies the same
        /// way.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/timer/inactive", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseStopTimer CreateInactiveTimer(CBAPIRequestCreateInactiveTimer request);

        /// <summary>
        /// The timer templates that use {timerId} have three segments after /json, while
        /// getactivetimer and autotimecapturesettings have two. The two shapes cannot match the
        /// same request.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/timer/{timerId}/getStoppedStatus", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseStopTimerStatus GetStoppedStatus(string timerId);

        /// <summary>
        /// Takes no body parameter, so the timer is identified only by the path segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/timer/{timerId}/addinactivity", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase UpdateAddinTimerActivityTimestamp(string timerId);

        /// <summary>
        /// Returns the billing entry tied to the timer as CBAPIResponseTimeExpense.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/timer/{timerId}/billingentry", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseTimeExpense GetBillingEntryForTimerId(string timerId);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/timer/getactivetimer", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseActiveTimer GetActiveTimer();

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/timer/autotimecapturesettings", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseAutoTimeCaptureSettings GetAutoTimeCaptureSettings();


        [OperationContract]
        [WebInvoke(UriTemplate = "/json/billableevent", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseSaveBillableEvent SaveBillableEvent(CBAPIRequestSaveBillableEvent request);

        /// <summary>
        /// Only GET routes here. A DELETE to /json/globaldocument/list would instead match
        /// DeleteGlobalDocument with documentName set to "list", because that template answers
        /// DELETE for any single segment.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/globaldocument/list", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIGlobalDocumentsResponse GetGlobalDocuments();

        /// <summary>
        /// documentName is taken from a single path segment, so the name must be URL-encoded to fit
        /// within it.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/globaldocument/{documentName}", Method = "DELETE", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase DeleteGlobalDocument(string documentName);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/globaldocument", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase CreateGlobalDocument(CBAPIGlobalDocument globalDocument);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/globaldocument/page-settings", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIPageSizeSettings GetDocumentPageSettings();
        
        /// <summary>
        /// pageSize is a path variable and therefore a string; any numeric meaning must be parsed
        /// from that text.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/globaldocument/page-settings/{pageSize}", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIPageSizeSettings UpdateDocumentPageSettings(string pageSize);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/docusign/envelope", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase InsertDocuSignEnvelope(CBAPIDocuSignEnvelope envelope);

        /// <summary>
        /// Takes a DocuSignAccessToken object directly as the body instead of a CBAPI request
        /// wrapper.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/esignature/savedsauth", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase SetDocuSignAuth(DocuSignAccessToken token);

        /// <summary>
        /// The matching read for SetDocuSignAuth takes no input and returns the stored token
        /// wrapped in a CBAPI response.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/esignature/getdsauthfromcb", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIDocuSignAuthTokenResponse GetDocuSignAuthFromCB();

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/esignature/getsettings", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIESignatureSettingsResponse ESignatureSettingsInfo();

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/esignature/documentevenlopemap", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase InsertDocuSignDocumentEnvelopeMapping(CBAPIDocumentEnvelopeMap documentEnvelopeMap);

        #region Mail Merge


        #region Templates
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/template/filters", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIMailMergeObjectTypesAndSectionsResponse GetMailMergeGetObjectTypesAndSections();


        /// <summary>
        /// objectType is converted to int and hidePublicTemplates to bool from the query string.
        /// For example, ?objectType=3&amp;hidePublicTemplates=true binds 3 and true, while a bool
        /// value other than true or false fails conversion.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/template?objectType={objectType}&hidePublicTemplates={hidePublicTemplates}", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIMailMergeTemplatesResponse GetMailMergeGetWordTemplateList(int objectType, bool hidePublicTemplates);

        /// <summary>
        /// POST and PUT on /json/template share one request type and one response type; only the
        /// method decides between insert and update.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/template", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIMailMergeTemplateSaveResponse InsertMailMergeTemplate(MailMergeTemplate templateRequest);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/template", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIMailMergeTemplateSaveResponse UpdateMailMergeTemplate(MailMergeTemplate templateRequest);

        /// <summary>
        /// POST /json/template/{id} uploads the file, and GET on the same path with query values
        /// downloads it.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/template/{id}", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase UploadMailMergeTemplateFile(string id, CBAPIMailMergeTemplateUploadRequest templateFileRequest);

        /// <summary>
        /// The two query values are converted to long, so a client can name a byte offset and a
        /// size for the part of the file it wants.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/template/{id}?fileOffset={fileOffset}&fileSizeDownload={fileSizeDownload}", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIMailMergeTemplateContentResponse GetMailMergeTemplateFile(string id, long fileOffset, long fileSizeDownload);

        /// <summary>
        /// Deletion uses POST on a path with a literal delete segment rather than the DELETE
        /// method. The extra segment keeps it from matching the upload template.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/template/delete/{id}", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase DeleteMailMergeTemplate(string id);

        #endregion
        #endregion

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/billingcode/get", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIBillingCodeResponseItemGet GetBillingCode();

        #region ObjectTypes
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/objecttypes", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIObjectTypeList GetObjectTypeList();

        /// <summary>
        /// Unlike the template list query, objectType arrives here as a path string, since path
        /// variables cannot bind to int.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/objecttypes/{objectType}/fields", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIObjectTypeFieldsList GetFieldsForObjectType(string objectType);
        #endregion

        #region Digital Files

        /// <summary>
        /// The single lookup by driveItemId is a GET, and the batch form below uses POST to carry a
        /// JSON array of IDs.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/objects/drive-item/{driveItemId}", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CbApiObjectResponse GetObjectByDriveItemId(string driveItemId);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/objects/list-by-drive-item", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CbApiObjectsResponse GetObjectsByDriveItemIDs(string[] driveItemIds);

        /// <summary>
        /// objectId comes from the path and the new drive item details come from the body.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/objects/{objectId}/drive-item", Method = "PUT", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase UpdateDriveItemForObject(string objectId, CBUpdateSharepointDriveItemRequest payload);

        #endregion

        /// <summary>
        /// This is the endpoint that receives the PDF operation status notification, which uses
        /// request and response types from Torlaro.Pdf.Contracts.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/notifypdfdownloadready", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        PdfOperationStatusNotificationResponse NotifyPdfDownloadReady(PdfOperationStatusNotificationRequest pdfNotification);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/document/settings", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CbApiTorlaroDocumentManagementSettingsResponse GetTorlaroDocumentManagementSettings();

        /// <summary>
        /// The per-matter form needs the extra document-metadata segment after {matterId}. The
        /// general form below has only three segments, and its literal text outranks GetMatter's
        /// {matterId}.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/{matterId}/document-metadata", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CbApiDocumentManagementMetadataResponse GetTorlaroDocumentManagementMetadataWithValues(string matterId);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/matter/document-metadata", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CbApiDocumentManagementMetadataResponse GetTorlaroDocumentManagementMetadata();

        #region Plain Payments

        /// <summary>
        /// GET and POST share this path, so reading and saving the payment settings are told apart
        /// only by method.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/plainpayments/settings", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponsePlainPayments GetUserPaymentDetails();

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/plainpayments/settings", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponsePlainPayments SetUserPaymentDetails(CBAPIRequestPlainPayments requestPlainPayments);

        #endregion

        #region Torlaro Payments

        /// <summary>
        /// Saving the trust account returns the account list response type, the same one
        /// GetStripeAccounts returns.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/cbpayments/trust-account", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBPaymentsAccountsResponse SaveTrustAccount(UpdateTrustAccountRequest request);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/cbpayments/stripe-accounts", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBPaymentsAccountsResponse GetStripeAccounts();

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/cbpayments/banking-details", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBPaymentsBankingDetailsResponse GetBankingDetails();

        /// <summary>
        /// Banking details use GET and POST on one path, and both reply with
        /// CBPaymentsBankingDetailsResponse.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/cbpayments/banking-details", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBPaymentsBankingDetailsResponse SaveBankingDetails(CBPaymentsBankingDetailsRequests request);

        [OperationContract]
        [WebInvoke(UriTemplate = "/json/cbpayments/convenience-fee", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBPaymentsConvenienceFeeResponse GetConvenienceFee();

        /// <summary>
        /// Returns only the base response, so a caller learns success or failure but gets no
        /// payment data back.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/json/cbpayments/plainpayment", Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponseBase SavePlainPayment(CBPaymentsPlainPaymentsRequest request);

        #endregion
    }
}
