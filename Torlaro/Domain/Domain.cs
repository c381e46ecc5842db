/*
 * Wraps a set of remote calls as typed methods on the request manager, covering burden versions,
 * invoice settings and documents, database log writers, payments, vendors, e-billing, SharePoint
 * matters and feature flags, plus a small file-upload helper. Every method follows one path:
 * GetRequest builds a request from a method name and request type, Add appends each argument in
 * the order written, Request sends it, HandleResponse is called on the result, and only after that
 * is position 0 of the response read and converted. Void methods stop after HandleResponse without
 * reading anything back. Methods differ in how a null or empty result is returned: some give an
 * empty collection, some give null or the raw array. CBStreamingManager stands apart and streams a
 * local file through a streaming client proxy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MesaUtilities;

namespace Domain
{
    public partial class CBRestRequestManagerBase : ICBRestRequestManager
    {
        /// <summary>
        /// Fetches the detail rows for one burden version id. Slot 0 is read as an array; a null
        /// array becomes an empty array, otherwise each element's BurdenPercent is multiplied by
        /// 100 before the array is returned, so a received 0.15 comes back as 15 and 1.25 as 125.
        /// </summary>
        public MesaUtilities.EntityFramework. BurdenDetailNamed[] GetBurdenDetails (System.Guid burdenId)
        {
            var request = GetRequest(new RequestMethod { MethodName = "Get_GetBurdenVersionDetailsByGuid", RequestType = RequestType.Get });
            request.Add(burdenId);
            var response = Request(request);
            HandleResponse(response);
            var rejectedReasons = response.GetArray<MesaUtilities.EntityFramework.BurdenDetailNamed>(0);
            if (rejectedReasons == null)
                return new MesaUtilities.EntityFramework.BurdenDetailNamed[0];
            // The lambda assigns the scaled value into the element and returns that element, so
            // the scaling is a side effect inside Select; ToArray forces it to run for every
            // element before returning.
            return rejectedReasons.Select(s => { s.BurdenPercent = s.BurdenPercent * 100; return s; }).ToArray();
        }
        
        /// <summary>
        /// Same shape as GetBurdenDetails but keyed by account id and date, appended in that order;
        /// the same null-to-empty rule and the same multiplication of BurdenPercent by 100 apply.
        /// </summary>
        public MesaUtilities.EntityFramework. BurdenDetailNamed[] GetBurdenDetailsAccount (int accountId, System.DateTime date)
        {
            var request = GetRequest(new RequestMethod { MethodName = "Get_GetBurdenVersionDetailsByAccount", RequestType = RequestType.Get });
            request.Add(accountId);
            request.Add(date);
            var response = Request(request);
            HandleResponse(response);
            var rejectedReasons = response.GetArray<MesaUtilities.EntityFramework.BurdenDetailNamed>(0);
            if (rejectedReasons == null)
                return new MesaUtilities.EntityFramework.BurdenDetailNamed[0];
           return rejectedReasons.Select(s => { s.BurdenPercent = s.BurdenPercent * 100; return s; }).ToArray();
        }
        
        /// <summary>
        /// Sends only the burden version id; no value is read from the response, so the method
        /// returns as soon as HandleResponse does.
        /// </summary>
        public void DeleteBurdenVersion (System.Guid burdenId)
        {
            var request = GetRequest(new RequestMethod { MethodName = "Set_DeleteBurdenVersion", RequestType = RequestType.Set });
            request.Add(burdenId);
            var response = Request(request);
            HandleResponse(response);
            
        }
        
        /// <summary>
        /// The version and the whole details array go in as two separate values, version first; the
        /// details are not scaled here, unlike the read methods above.
        /// </summary>
        public void InsertUpdateBurdenVersion (MesaUtilities.EntityFramework. BurdenVersion version, MesaUtilities.EntityFramework. BurdenDetail[] details)
        {
            var request = GetRequest(new RequestMethod { MethodName = "Set_SaveBurdenVersion", RequestType = RequestType.Set });
            request.Add(version);
            request.Add(details);
            var response = Request(request);
            HandleResponse(response);
        }
        
        /// <summary>
        /// Four values are appended in this fixed order: object id, include flag, threshold and
        /// use-client flag. The threshold is passed on as a string with no parsing.
        /// </summary>
        public void SetClientReceiptDocumentSetting (System.Guid objectId, System.Boolean includeReceiptWithBill, System.String receiptsThreshold, System.Boolean useClientSetting)
        {
            var request = GetRequest(new RequestMethod { RequestType = RequestType.Set, MethodName = "Set_SetClientReceiptDocumentSetting" });
            request.Add(objectId);
            request.Add(includeReceiptWithBill);
            request.Add(receiptsThreshold);
            request.Add(useClientSetting);
            var response = Request(request);
            HandleResponse(response);
        }
        
        public Boolean ConvertNegativeInvoiceBalance(System.Guid invoiceId)
        {
            var request = GetRequest(new RequestMethod { MethodName = "Set_ConvertNegativeInvoiceBalance", RequestType = RequestType.Set });
            request.Add(invoiceId);
            var response = Request(request);
            HandleResponse(response);
            // The boolean result is taken from response[0] through ParseBoolean with no default
            // argument.
            return response[0].ParseBoolean();
        }

        public MesaUtilities.InvoiceModels.InvoiceGridSettings GetInvoiceGridSettings()
        {
            var request = GetRequest(new RequestMethod
            {
                MethodName = "Get_InvoiceGrid_Settings",
                RequestType = RequestType.Get
            });
            var response = Request(request);
            HandleResponse(response);
            // The as cast yields null instead of throwing when slot 0 holds something other than
            // InvoiceGridSettings, so callers must allow for a null result.
            return response.Get(0) as MesaUtilities.InvoiceModels.InvoiceGridSettings;
        }
        
        /// <summary>
        /// The optional directory and isConsolidateBill are appended even when left at their
        /// defaults, so the request always carries four values.
        /// </summary>
        public System.String GetInvoiceAttachedDocumentsAsPdf (System.Guid invoiceId, System.String fileName, System.String directory = "", System.Boolean isConsolidateBill = false)
        {
            var request = GetRequest(new RequestMethod { RequestType = RequestType.Get, MethodName = "Get_GetInvoiceAttachedDocumentsAsPdf" });
            request.Add(invoiceId);
            request.Add(fileName);
            request.Add(directory);
            request.Add(isConsolidateBill);
            var response = Request(request);
            HandleResponse(response);
            return response.Get(0).ParseString(false);
        }
        
        public System.Boolean CheckMatterMetricsDateRange (System.Guid objectId)
        {
            // RequestType is not set on this RequestMethod, so whatever default RequestMethod or
            // GetRequest supplies is used, even though the method name starts with Get_.
            var request = GetRequest(new RequestMethod { MethodName = "Get_CheckMatterMetricsDateRange"});
            request.Add(objectId);
            var response = Request(request);
            HandleResponse(response);
            return response[0].ParseBoolean();
        }

        /// <summary>
        /// ex is dereferenced for Message and StackTrace, so a null exception throws
        /// NullReferenceException before any request is sent. StackTrace is null for an exception
        /// that was never thrown. category and procedure may be null and are appended as they are;
        /// sourceProgram defaults to "Web".
        /// </summary>
        public void WriteExceptionLogToDatabase(Exception ex, string category = null, string procedure = null, string sourceProgram = "Web")
        {
            var request = GetRequest("Set_WriteExceptionLogToDatabase", RequestType.Set);
            request.Add(ex.Message);
            request.Add(ex.StackTrace);
            request.Add(category);
            request.Add(procedure);
            request.Add(sourceProgram);
            var response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Appends title, start date, end date and error message in that order and reads nothing
        /// back.
        /// </summary>
        public void WritePrebillApprovalLogToDatabase(string title, DateTime startDate, DateTime endDate, string errorMessage)
        {
            var request = GetRequest(new RequestMethod { RequestType = RequestType.Set, MethodName = "Set_WritePrebillApprovalLogToDatabase" });
            request.Add(title);
            request.Add(startDate);
            request.Add(endDate);
            request.Add(errorMessage);
            var response = Request(request);
            HandleResponse(response);
        }

        public void WriteLoginLogToDatabase(Guid identityid, string username, Guid userid, string note, string message)
        {
            // Uses RequestType.Login rather than Set, unlike the other log writers in this class;
            // the five values follow in parameter order.
            var request = GetRequest("Set_WriteLoginLogToDatabase", RequestType.Login);
            request.Add(identityid);
            request.Add(username);
            request.Add(userid);
            request.Add(note);
            request.Add(message);
            var response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Seven values go in parameter order, two Guids first, then view mode, column config,
        /// unique id, name and note.
        /// </summary>
        public void WriteAgedARReportLogToDatabase(Guid userId, Guid identityid, string viewMode, string configColumn, Guid uniqueId, string name, string note)
        {
            var request = GetRequest(new RequestMethod { RequestType = RequestType.Set, MethodName = "Set_WriteAgedARReportLogToDatabase" });
            request.Add(userId);
            request.Add(identityid);
            request.Add(viewMode);
            request.Add(configColumn);
            request.Add(uniqueId);
            request.Add(name);
            request.Add(note);
            var response = Request(request);
            HandleResponse(response);
        }

        public Guid GetBillableEventFromTimer(Guid timerId)
        {
            // No RequestType is given, so the default applies; the Guid result is parsed from
            // response[0].
            var request = GetRequest(new RequestMethod
            {
                MethodName = "Get_GetBillableEventFromTimer"
            });
            request.Add(timerId);
            var response = Request(request);
            HandleResponse(response);
            return response[0].ParseGuid();
        }
        
        public MesaUtilities. CBSettingsGroup GetSystemSettingsForNonDefinedGroupLedes (System.String groupName)
        {
            // Uses the GetRequest overload that takes only a method name; the as cast returns null
            // when slot 0 is not a CBSettingsGroup.
            var request = GetRequest("Get_GetSystemSettingsForNonDefinedGroupLedes");
            request.Add(groupName);
            var response = Request(request);
            HandleResponse(response);
            return response[0] as MesaUtilities.CBSettingsGroup;
        }
        public System.Collections.Generic. List<MesaUtilities.SharepointMatterModel> GetMattersBySiteIDs (System.String[] siteIds)
        {
            var request = GetRequest(new RequestMethod
            {
                MethodName = "Get_GetMattersBySiteIDs",
                RequestType = RequestType.Get
            });
            request.Add(siteIds);
            var response = Request(request);
            HandleResponse(response);
            var rejectedReasons = response.GetArray<MesaUtilities.SharepointMatterModel>(0);
            // CollectionIsNullOrEmpty folds both a null and an empty array into a fresh empty
            // list, so callers never get null here.
            return rejectedReasons.CollectionIsNullOrEmpty() ? new System.Collections.Generic.List<MesaUtilities.SharepointMatterModel>() : rejectedReasons.ToList();
        }
        
        public MesaUtilities. SharepointMatterModel[] GetMatterSharePointInfo (System.Guid[] matterIds)
        {
            var request = GetRequest(new RequestMethod
            {
                MethodName = "Get_GetMatterSharePointInfo",
                RequestType = RequestType.Get
            });
            // matterIds.ToList throws ArgumentNullException on a null array before the request is
            // sent. The result array is returned with no null substitution.
            request.Add(matterIds.ToList());
            var response = Request(request);
            HandleResponse(response);
            return response.GetArray<MesaUtilities.SharepointMatterModel>(0);
        }
        
        public Guid GetBillableEventFromTimeExpense(Guid timeExpenseId)
        {
            // Mirrors GetBillableEventFromTimer with a time-expense id instead of a timer id.
            var request = GetRequest(new RequestMethod
            {
                MethodName = "Get_GetBillableEventFromTimeExpense"
            });
            request.Add(timeExpenseId);
            var response = Request(request);
            HandleResponse(response);
            return response[0].ParseGuid();
        }
        /// <summary>
        /// Sends the id then the integer object type; the result is read with ParseBoolean(true),
        /// passing that argument unlike the other boolean reads here.
        /// </summary>
        public Boolean CheckArCeiling(Guid objectId, int objectType)
        {
            var request = GetRequest(new RequestMethod
            {
                MethodName = "Get_CheckArCeiling"
            });
            request.Add(objectId);
            request.Add(objectType);
            var response = Request(request);
            HandleResponse(response);
        return response[0].ParseBoolean(true);
        }

        public bool SaveDocuSignAuthInformation(MesaUtilities.DocuSignAccessToken token)
        {
            // The token's four fields are appended one by one, access token first and expiry last,
            // so a null token throws NullReferenceException before sending.
            var request = GetRequest("Set_SetDocuSignAuthInformation",RequestType.Set);
            request.Add(token.access_token);
            request.Add(token.token_type);
            request.Add(token.refresh_token);
            request.Add(token.expires_in);
            var response = Request(request);
            HandleResponse(response);
            return response.Get(0).ParseBoolean();
        }
        
        public int GetDefaultQueryId(int objectType)
        {
            // No RequestType is set; the query id is read from response[0] with ParseInteger.
            var request = GetRequest(new RequestMethod
            {
                MethodName = "Get_DefaultQueryId"
            });
            request.Add(objectType);
            var response = Request(request);
            HandleResponse(response);
            return response[0].ParseInteger();
        }
        
        public System.Collections.Generic. List<MesaUtilities.PaymentSubType> GetPaymentSubTypesLists ()
        {
            var request = GetRequest(new RequestMethod
            {
                MethodName = "Get_GetPaymentSubTypesLists",
                RequestType = RequestType.Get
            });
            
            var response = Request(request);
            HandleResponse(response);
            var paySubTypes = new System.Collections.Generic.List<MesaUtilities.PaymentSubType>();

            // Both a null array and a zero-length array leave paySubTypes as the empty list
            // created above; only a non-empty array replaces it.
            var rejectedReasons = response.GetArray<MesaUtilities.PaymentSubType>(0);
            if (rejectedReasons != null)
            {
                if (rejectedReasons.Length != 0)
                {
                    paySubTypes = rejectedReasons.ToList();
                }
            }

            return paySubTypes;
        }
        
        public System.Collections.Generic. List<MesaUtilities.VendorModels.VendorBillPaymentNacha> GetVendorBillPaymentForNacha (System.Nullable<System.Int32> accountId, System.String dateFilter = null, System.Int32 hideDownloadedAch = 0)
        {
            var request = GetRequest(new RequestMethod
            {
                MethodName = "Get_GetVendorBillPaymentForNacha"
            });

            // accountId is appended even when it has no value, and dateFilter and
            // hideDownloadedAch are sent at their defaults of null and 0 when omitted.
            request.Add(accountId);
            request.Add(dateFilter);
            request.Add(hideDownloadedAch);
            var response = Request(request);
            HandleResponse(response);
            var vendorBillPaymentNacha = response.GetArray<MesaUtilities.VendorModels.VendorBillPaymentNacha>(0);
            // A null or empty array yields a new empty list, so the caller always gets a list.
            return vendorBillPaymentNacha != null && vendorBillPaymentNacha.Length != 0
                       ? vendorBillPaymentNacha.ToList()
                       : new System.Collections.Generic.List<MesaUtilities.VendorModels.VendorBillPaymentNacha>();
        }
        
        public System.String Get_NachaFileLocationPath ()
        {
            var request = GetRequest(new RequestMethod
            {
                MethodName = "Get_NachaFileLocationPath",
                RequestType = RequestType.Get
            });
            var response = Request(request);
            HandleResponse(response);
            // The path string is read from response[0] with ParseString(false).
            return response[0].ParseString(false);
        }
        
        public void Set_UpdateExportedAchPayment (System.Collections.Generic. List<System.Guid> paymentIds)
        {
            var request = GetRequest(new RequestMethod
            {
                MethodName = "Set_SetUpdateExportedAchPayment",
                RequestType = RequestType.Set
            });
            // The whole list of payment ids is appended as one value, not one value per id.
            request.Add(paymentIds);
            var response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// fileName, htmlString and baseUrl default to empty strings and are always appended, so
        /// the request always has four values after the invoice id.
        /// </summary>
        public System.String PushInvoiceToEBillingHub(System.Guid invoiceId, System.String fileName = "", System.String htmlString = "", System.String baseUrl = "")
        {
            var request = GetRequest(new RequestMethod
            {
                MethodName = "Set_PushInvoiceToEBillingHub",
                RequestType = RequestType.Set
            });
            request.Add(invoiceId);
            request.Add(fileName);
            request.Add(htmlString);
            request.Add(baseUrl);
            var response = Request(request);
            HandleResponse(response);
            return response.Get(0).ParseString(false);
        }
    
        public void Set_LogPostedBillInfo(System.Guid invoiceId, System.String note, System.String errorMessage)
        {
            var request = GetRequest(new RequestMethod
            {
                MethodName = "Set_LogPostedBillInfo",
                RequestType = RequestType.Set
            });
            // Appends invoice id, note and error message in that order and reads nothing back.
            request.Add(invoiceId);
            request.Add(note);
            request.Add(errorMessage);
            var response = Request(request);
            HandleResponse(response);
        }
        
        public void WriteWorkflowLog (System.Guid groupId, System.Guid objectId, System.String title, System.String logMessage, System.Nullable<System.Guid> relatedObjectId)
        {
            var request = GetRequest("Set_WriteWorkflowLog", RequestType.Set);
            request.Add(groupId);
            request.Add(objectId);
            request.Add(title);
            request.Add(logMessage);
            // relatedObjectId is appended only when it has a value, so the request carries four
            // values without it and five with it.
            if (relatedObjectId.HasValue)
            {
                request.Add(relatedObjectId);
            }
            var response = Request(request);
            HandleResponse(response);
        }
        /// <summary>
        /// The Guid list and the year are appended in that order; a null or empty result becomes an
        /// empty list.
        /// </summary>
        public System.Collections.Generic. List<MesaUtilities.VendorModels.VendorViewModel> GetVendorNonEmployeeCompensation (System.Collections.Generic. List<System.Guid> vendorGuids, System.Int32 year)
        {
            var request = GetRequest(new RequestMethod { MethodName = "Get_GetVendorsNonEmployeeCompensation", RequestType = RequestType.Get });
            request.Add(vendorGuids);
            request.Add(year);
            var response = Request(request);
            HandleResponse(response);
            var rejectedReasons = response.GetArray<MesaUtilities.VendorModels.VendorViewModel>(0);
            return rejectedReasons.CollectionIsNullOrEmpty() ? new System.Collections.Generic.List<MesaUtilities.VendorModels.VendorViewModel>() : rejectedReasons.ToList();
        }
        
        public System.String GetClientNameByClientId (System.String clientId)
        {
            var request = GetRequest(new RequestMethod{ MethodName = "Get_GetClientNameByClientId", RequestType = RequestType.Get});
            request.Add(clientId);
            var response = Request(request);
            HandleResponse(response);
            // The client name is read from slot 0 with ParseString(false).
            return response.Get(0).ParseString(false);
        }
        
        public System.String GetEbhVendorByClientId (System.String clientId)
        {
            // Same request shape as GetClientNameByClientId, with only the method name differing.
            var request = GetRequest(new RequestMethod { MethodName = "Get_GetEbhVendorByClientId", RequestType = RequestType.Get });
            request.Add(clientId);
            var response = Request(request);
            HandleResponse(response);
            return response.Get(0).ParseString(false);
        }
        
        public List<MesaUtilities.EBillingClient> GetEBillingHubClientList ()
        {
            var request = GetRequest(new RequestMethod { MethodName = "Get_GetEBillingHubClientList", RequestType = RequestType.Get });
            var response = Request(request);
            HandleResponse(response);
            var rejectedReasons = response.GetArray<MesaUtilities.EBillingClient>(0);
            // The null-conditional returns null when slot 0 has no array, unlike the other list
            // methods here that return an empty list; an empty array still gives an empty list.
            return rejectedReasons?.ToList();
        }
        
        public System.Collections.Generic. List<System.String> GetListTypeCredit ()
        {
            var request = GetRequest(new RequestMethod { MethodName = "Get_GetListTypeCredit", RequestType = RequestType.Get });
            var response = Request(request);
            HandleResponse(response);
            var rejectedReasons = new System.Collections.Generic.List<System.String>();

            // As in GetPaymentSubTypesLists, a null or empty array leaves the empty list created
            // above in place.
            var results = response.GetArray<System.String>(0);
            if (results != null)
            {
                if (results.Length != 0)
                {
                    rejectedReasons = results.ToList();
                }
            }

            return rejectedReasons;
        }
        
        public void Utils_SyncEbillingHubStatus ()
        {
            // Takes no arguments and reads nothing back; the request only names the method.
            var request = GetRequest(new RequestMethod { MethodName = "Set_SyncEbillingHubStatus", RequestType = RequestType.Set });
            var response = Request(request);
            HandleResponse(response);
        }
        
        public System.Collections.Generic. List<MesaUtilities.BasicObject> GetItemListBySearchKeyAndObjectFields (System.String searchKey, System.Int32 objectType, System.Collections.Generic.List<System.String> searchOnFields, System.Collections.Generic.List<System.String> responseFields, System.String sortByFieldId = "")
        {
            var request = GetRequest(new RequestMethod { MethodName = "Get_ItemListBySearchKeyAndObjectFields" });
            request.Add(searchKey);
            request.Add(objectType);
            // List.ToArray is an instance call, so a null searchOnFields or responseFields throws
            // NullReferenceException. sortByFieldId is still appended when it is the default empty
            // string.
            request.Add(searchOnFields.ToArray());
            request.Add(responseFields.ToArray());
            request.Add(sortByFieldId);
            var response = Request(request);
            HandleResponse(response);
            var rejectedReasons = new System.Collections.Generic.List<MesaUtilities.BasicObject>();

            var results = response.GetArray<MesaUtilities.BasicObject>(0);
            // A null or empty array leaves the result as the empty list created above.
            if (results != null)
            {
                if (results.Length != 0)
                {
                    rejectedReasons = results.ToList();
                }
            }

            return rejectedReasons;
        }
        
        public void InsertUpdatePlainPaymentObjectsReconciliation (MesaUtilities.ReconciliationRequestModel requestModel)
        {
            // The whole reconciliation model goes in as a single value.
            var request = GetRequest("Set_InsertUpdatePlainPaymentObjectsReconciliation", RequestType.Set);
            request.Add(requestModel);
            var response = Request(request);
            HandleResponse(response);
        }
        
        public MesaUtilities. PlainPaymentModel GetPlainPaymentById (System.Int32 plainPaymentId)
        {
            var request = GetRequest(new RequestMethod { MethodName = "Get_PlainPaymentById" });
            request.Add(plainPaymentId);
            var response = Request(request);
            HandleResponse(response);
            // The as cast returns null when slot 0 is not a PlainPaymentModel.
            return response.Get(0) as MesaUtilities.PlainPaymentModel;
        }
        
        public MesaUtilities. PlainPaymentModel[] GetPlainPayments (MesaUtilities.PaymentsReconciliationFilter filter)
        {
            var request = GetRequest(new RequestMethod { MethodName = "Get_PlainPayments" });
            request.Add(filter);
            var response = Request(request);
            HandleResponse(response);
            // The null-coalescing operator turns a missing array into an empty array, so callers
            // never receive null.
            var paymentsModel = (response.GetArray<MesaUtilities.PlainPaymentModel>(0)) ?? new MesaUtilities.PlainPaymentModel[0];
            return paymentsModel;
        }
        
        public System.Collections.Generic. List<MesaUtilities.CBNavBarItem> GetCBPaymentsNavigationBar ()
        {
            var request = GetRequest(new RequestMethod { MethodName = "Get_CBPaymentsNavigationBar" });
            var response = Request(request);
            HandleResponse(response);
            // The null-conditional ToList plus the null-coalescing empty list ensure a list is
            // always returned.
            return response.GetArray<MesaUtilities.CBNavBarItem>(0)?.ToList() ?? new System.Collections.Generic.List<MesaUtilities.CBNavBarItem>();
        }

        public MesaUtilities.FeatureFlagModel[] GetFeatureFlags()
        {
            var request = GetRequest("Get_GetFeatureFlags");
            var response = Request(request);
            HandleResponse(response);
            // The array is returned as received and may be null.
            return response.GetArray<MesaUtilities.FeatureFlagModel>(0);
        }

        public void UpdateFeatureFlags(MesaUtilities.FeatureFlagModel[] models)
        {
            // The whole model array is sent as one value with RequestType.Set.
            var request = GetRequest("Set_SetFeatureFlagsEnabled",RequestType.Set);
            request.Add(models);
            var response = Request(request);
            HandleResponse(response);
        }
    }

    /// <summary>
    /// Uploads one local file through CBStreamingClientProxy, sending the file stream, its length
    /// and a destination path under a fixed session id.
    /// </summary>
    public class CBStreamingManager
    {
        /// <summary>
        /// Every instance starts with this same fixed id, and each upload sends it as SessionId.
        /// </summary>
        Guid _sessionid = new Guid("A39AE2D4-70B6-4D6F-82B2-488CBCF50E14");
        public void Upload(string sourcePath, string destinationPath)
        {
            // FileMode.Open throws FileNotFoundException when sourcePath does not exist;
            // FileShare.Read lets other readers open the file during the upload but blocks
            // writers.
            using (var targetStream = new System.IO.FileStream(sourcePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
            {
                // The proxy's using sits inside the stream's using, so the proxy is disposed first
                // and the stream stays open for the whole Upload call.
                using (var client = new MesaUtilities.CBStreamingClientProxy())
                {
                    // FileSize is taken from the stream's Length before any data is read.
                    var upload = new MesaUtilities.StreamingUpload { SessionId = _sessionid, FilePath = destinationPath, Data = targetStream, FileSize = targetStream.Length };
                    client.Upload(upload);
                }
            }

        }
    }
}
