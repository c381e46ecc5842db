/*
 * Forwards invoice, payment, billing-setting, client-portal, licensing, report, system-health,
 * file-explorer, template, allocation and activity-colour operations to a remote API, with one
 * public method per operation on the CBRestRequestManagerBase partial class. Every method runs the
 * same sequence. GetRequest builds a CBAPIRequest from a RequestMethod that carries a name string
 * and a RequestType, and Add appends the arguments in parameter order. Request sends it and
 * returns a CBAPIResponse, and HandleResponse receives that response before any slot is read.
 * Results come back by position: slot 0 holds the main value, later slots feed out or ref
 * parameters, and GetArray reads typed arrays. This part of the class declares no fields, so no
 * state is kept here between calls.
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
        /// Sends eight arguments in parameter order, including the three GridColumn arrays and the
        /// optional flags. The defaults (false, false, null) are sent exactly as a passed value
        /// would be. The InvoiceModel is read from slot 0 with as, so a slot 0 value of any other
        /// type gives null rather than an exception.
        /// </summary>
        public InvoiceModels.InvoiceModel GetModelDetails(Guid clickedInvoiceId, GridColumn[] testFields, GridColumn[] testFieldIds, GridColumn[] invoiceMoreFieldIds, bool groupPayments, bool forPrint = false, bool getDocument = false, string eBillFormat = null)
        {
            // The name string and RequestType.Get travel together in one RequestMethod. GetRequest
            // turns them into the request that the following Add calls fill.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetModelDetails", RequestType = RequestType.Get });
            // Add receives only a value, never the parameter's name, so the values are told apart
            // only by their position in this sequence. When the signature changes, keep these
            // eight calls in step with it.
            request.Add(clickedInvoiceId);
            request.Add(testFields);
            request.Add(testFieldIds);
            request.Add(invoiceMoreFieldIds);
            request.Add(groupPayments);
            request.Add(forPrint);
            request.Add(getDocument);
            request.Add(eBillFormat);
            // Request returns the response object that HandleResponse then receives. Every method
            // in this part keeps that order, handling the response before reading any slot.
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The as cast never throws. A wrong or missing model shows up as a null return, which
            // callers must check before using the model.
            return response[0] as InvoiceModels.InvoiceModel;
        }

        /// <summary>
        /// Sends no arguments, so the request carries only the method name and type. It returns
        /// slot 0 as an InvoiceModel, the same type GetModelDetails returns, or null when the slot
        /// holds anything else.
        /// </summary>
        public InvoiceModels.InvoiceModel GetInvoiceModelSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInvoiceModelSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as InvoiceModels.InvoiceModel;
        }

        /// <summary>
        /// allAccounts defaults to true and onlyTrust to false. Both are added even when the caller
        /// leaves them out, so the request always carries four values.
        /// </summary>
        public List<InvoiceModels.InvoiceTrustModel> GetTrustAccountsWithCalculatedBal(Guid billableId, Guid invoiceId, bool allAccounts = true, bool onlyTrust = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTrustAccountsWithCalculatedBal", RequestType = RequestType.Get });
            request.Add(billableId);
            request.Add(invoiceId);
            request.Add(allAccounts);
            request.Add(onlyTrust);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // GetArray reads slot 0 as an array of InvoiceTrustModel rather than casting a single
            // object.
            InvoiceModels.InvoiceTrustModel[] results = response.GetArray<InvoiceModels.InvoiceTrustModel>(0);
            // A null array becomes a new empty list, so callers can iterate without a null check.
            // For example, when slot 0 holds no array the caller gets Count 0. A non-null array is
            // copied into a fresh List by ToList, so changing the list does not touch the array.
            return results == null ? new List<InvoiceModels.InvoiceTrustModel>() : results.ToList();
        }

        /// <summary>
        /// start and take are sent unchanged with no range check here, so a zero or negative take
        /// reaches the request as given. The nullable date, user and matter filters are added even
        /// when null, which keeps every later argument at the same position.
        /// </summary>
        public InvoiceModels.InvoiceModel GetInvoiceLineItems(Guid clickedInvoiceId, DateTime? startDate, DateTime? endDate, Guid? filterUser, Guid? filterMatter, GridColumn[] additionalFields, GridColumn[] moreFieldIds, int start, int take)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInvoiceLineItems", RequestType = RequestType.Get });
            request.Add(clickedInvoiceId);
            request.Add(startDate);
            request.Add(endDate);
            request.Add(filterUser);
            request.Add(filterMatter);
            request.Add(additionalFields);
            request.Add(moreFieldIds);
            request.Add(start);
            request.Add(take);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as InvoiceModels.InvoiceModel;
        }

        /// <summary>
        /// Mirrors GetInvoiceLineItems argument for argument, except that the invoice id is
        /// nullable and the method name differs. Both return an InvoiceModel from slot 0, or null
        /// for any other type.
        /// </summary>
        public InvoiceModels.InvoiceModel GetUnbilledLineItems(Guid? invoiceId, DateTime? startDate, DateTime? endDate, Guid? filterUser, Guid? filterMatter, GridColumn[] additionalFields, GridColumn[] moreFieldIds, int start, int take)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUnbilledLineItems", RequestType = RequestType.Get });
            request.Add(invoiceId);
            request.Add(startDate);
            request.Add(endDate);
            request.Add(filterUser);
            request.Add(filterMatter);
            request.Add(additionalFields);
            request.Add(moreFieldIds);
            request.Add(start);
            request.Add(take);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as InvoiceModels.InvoiceModel;
        }

        /// <summary>
        /// The result is not cast. Slot 0 goes through MesaUtilsBase.ParseGuid, so the returned
        /// Guid is whatever that parser produces for the slot's content.
        /// </summary>
        public Guid GetLatestInvoiceForMatter(Guid matterId, bool getLatestPostedInvoice = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetLatestInvoiceForMatter", RequestType = RequestType.Get });
            request.Add(matterId);
            request.Add(getLatestPostedInvoice);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Returns a string, not a DateTime. Slot 0 goes through ParseString with false as its
        /// second argument, so callers must parse any date themselves. The whole id list is added
        /// as one argument, not one Add per id.
        /// </summary>
        public string GetLatestDateInvoiceByIds(List<Guid> invoiceIds, bool getLatestPostedInvoice = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetLatestDateInvoiceByIds", RequestType = RequestType.Get });
            request.Add(invoiceIds);
            request.Add(getLatestPostedInvoice);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Slot 0 is converted with ParseBoolean, the same pattern every bool-returning method in
        /// this part uses for its result.
        /// </summary>
        public bool GetMatterHasPaymentsBeforeClosingDate(Guid billableId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetMatterHasPaymentsBeforeClosingDate", RequestType = RequestType.Get });
            request.Add(billableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// effectiveDate is a string and is sent without parsing or a format check. A nullable
        /// billableId is added even when null, keeping usePartners and effectiveDate at positions
        /// two and three.
        /// </summary>
        public BillingSplitModel GetBillableSplits(Guid? billableId, bool usePartners, string effectiveDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillableSplits", RequestType = RequestType.Get });
            request.Add(billableId);
            request.Add(usePartners);
            request.Add(effectiveDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingSplitModel;
        }

        /// <summary>
        /// A Set call with no return value. The response goes to HandleResponse and is then
        /// dropped, so any payload in the reply is never read here.
        /// </summary>
        public void SetBillableSplits(BillingSplitModel settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetBillableSplits", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Reads the SplitBillSettings for one billable id from slot 0. SetSplitBillingSettings
        /// below sends the same type back, so a model read here can be changed and passed straight
        /// to it.
        /// </summary>
        public SplitBillSettings GetSplitBillSettings(Guid billableId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSplitBillSettings", RequestType = RequestType.Get });
            request.Add(billableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SplitBillSettings;
        }

        /// <summary>
        /// Sends the whole settings object as one argument and reads nothing back from the
        /// response.
        /// </summary>
        public void SetSplitBillingSettings(SplitBillSettings splitBillSettings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetSplitBillingSettings", RequestType = RequestType.Set });
            request.Add(splitBillSettings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// billableId defaults to null, and the null is still added, so the request always has
        /// exactly one argument.
        /// </summary>
        public PostInvoiceModel GetPostInvoiceModel(Guid? billableId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPostInvoiceModel", RequestType = RequestType.Get });
            request.Add(billableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PostInvoiceModel;
        }

        /// <summary>
        /// Sends the PostInvoiceModel as returned by GetPostInvoiceModel or built by the caller.
        /// Only HandleResponse sees the reply.
        /// </summary>
        public void SetPostInvoiceModel(PostInvoiceModel settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetPostInvoiceModel", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// As in GetPostInvoiceModel, a null billableId is sent as is. SetBillingCodeSettingsModel
        /// further down accepts the same model type this returns.
        /// </summary>
        public BillingCodeAndFriendsSettingsModel GetBillingCodeSettingsModel(Guid? billableId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingCodeSettingsModel", RequestType = RequestType.Get });
            request.Add(billableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingCodeAndFriendsSettingsModel;
        }

        /// <summary>
        /// Differs from GetDefaultVatTaxSettingsModel only in the method name and in lacking the
        /// isBillableObject flag. Both read a VatTaxSettingsModel from slot 0.
        /// </summary>
        public VatTaxSettingsModel GetVatTaxSettingsModel(Guid? objectId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetVatTaxSettingsModel", RequestType = RequestType.Get });
            request.Add(objectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as VatTaxSettingsModel;
        }

        /// <summary>
        /// isBillableObject defaults to false and is sent after objectId. A null objectId is still
        /// added first, so the flag always sits in the second position.
        /// </summary>
        public VatTaxSettingsModel GetDefaultVatTaxSettingsModel(Guid? objectId = null, bool isBillableObject = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDefaultVatTaxSettingsModel", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(isBillableObject);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as VatTaxSettingsModel;
        }

        /// <summary>
        /// Counterpart of GetBillingCodeSettingsModel. It takes the same model type but no billable
        /// id, so any id must already be inside the model.
        /// </summary>
        public void SetBillingCodeSettingsModel(BillingCodeAndFriendsSettingsModel settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetBillingCodeSettingsModel", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Returns the CBFileInfo in slot 0, or null if the slot holds another type. The object id
        /// is the only argument.
        /// </summary>
        public CBFileInfo GetSharedDocument(Guid objectid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSharedDocument", RequestType = RequestType.Get });
            request.Add(objectid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBFileInfo;
        }

        /// <summary>
        /// Uses RequestType.Set but still returns a value, slot 0 as a PortalEmailVerification.
        /// isResend is sent as a plain flag, and no separate path runs on this side for a resend.
        /// </summary>
        public PortalEmailVerification SendClientPortalEmail(string email, Guid matterId, bool isResend)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SendClientPortalEmail", RequestType = RequestType.Set });
            request.Add(email);
            request.Add(matterId);
            request.Add(isResend);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PortalEmailVerification;
        }

        /// <summary>
        /// Shares PortalEmailVerification as its result type with SendClientPortalEmail. The portal
        /// user is sent as an int id together with the email, and makeActive carries the target
        /// state.
        /// </summary>
        public PortalEmailVerification ToggleClientPortalUserActive(int portalUserID, string email, bool makeActive)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_ToggleClientPortalUserActive", RequestType = RequestType.Set });
            request.Add(portalUserID);
            request.Add(email);
            request.Add(makeActive);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PortalEmailVerification;
        }

        /// <summary>
        /// objectType is a plain int sent unchanged, with no enum or range check on this side.
        /// </summary>
        public ClientPortalShareObjectModel GetClientPortalSharingData(Guid objectId, int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetClientPortalSharingData", RequestType = RequestType.Get });
            request.Add(objectId);
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ClientPortalShareObjectModel;
        }

        /// <summary>
        /// Takes no arguments. The enabled flag is slot 0 converted by ParseBoolean.
        /// </summary>
        public bool GetClientPortalSystemEnabled()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetClientPortalSystemEnabled", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Returns slot 0 through ParseString with false, the same conversion used by the other
        /// string-returning calls in this part.
        /// </summary>
        public string GetClientPortalURL()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetClientPortalURL", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// A Set call that also returns a value: slot 0 is read as a string through ParseString.
        /// The whole sharing model goes as one argument.
        /// </summary>
        public string SaveClientPortalSharingData(ClientPortalShareObjectModel model)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveClientPortalSharingData", RequestType = RequestType.Set });
            request.Add(model);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Takes no arguments and returns slot 0 cast to TrustReplenishment, or null for any other
        /// type.
        /// </summary>
        public TrustReplenishment GetGlobalTrustReplenishment()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetGlobalTrustReplenishment", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as TrustReplenishment;
        }

        /// <summary>
        /// billableId defaults to null and is sent either way. The template is read from slot 0
        /// with as.
        /// </summary>
        public InvoiceTemplate GetInvoiceTemplate(Guid? billableId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInvoiceTemplate", RequestType = RequestType.Get });
            request.Add(billableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as InvoiceTemplate;
        }

        /// <summary>
        /// Takes no arguments and returns the SettingsModel from slot 0, or null if the slot holds
        /// another type.
        /// </summary>
        public SettingsModel GetSettingsModel()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSettingsModel", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SettingsModel;
        }

        /// <summary>
        /// The key string is sent unchanged, and slot 0 is turned into an int by ParseInteger.
        /// </summary>
        public int GetSettingIdByKey(string settingKey)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSettingIdByKey", RequestType = RequestType.Get });
            request.Add(settingKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// No arguments. The result is slot 0 cast to BillingSystemSettings.
        /// </summary>
        public BillingSystemSettings GetBillingSystemSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingSystemSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingSystemSettings;
        }

        /// <summary>
        /// Returns ClientPortalSettingsView. SetClientPortalSettings below takes
        /// ClientPortalSettings instead, so a value read here is not directly the type that method
        /// accepts.
        /// </summary>
        public ClientPortalSettingsView GetClientPortalSettings(Guid? matterId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetClientPortalSettings", RequestType = RequestType.Get });
            request.Add(matterId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ClientPortalSettingsView;
        }

        /// <summary>
        /// serverLevelSave defaults to true and is added after the settings object, so omitting it
        /// still sends true.
        /// </summary>
        public void SetClientPortalSettings(ClientPortalSettings settings, bool serverLevelSave = true)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetClientPortalSettings", RequestType = RequestType.Set });
            request.Add(settings);
            request.Add(serverLevelSave);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// A Set call returning a string from slot 0 through ParseString. The matter id is its only
        /// argument.
        /// </summary>
        public string CreateSessionToViewPortal(Guid matterId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CreateSessionToViewPortal", RequestType = RequestType.Set });
            request.Add(matterId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// Passes GetArray's result straight back, without the null-to-empty-list step the
        /// List-returning methods use. Callers that iterate it should check for null.
        /// </summary>
        public ClientPortalUser[] GetPortalUsersForMatter(Guid matterId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPortalUsersForMatter", RequestType = RequestType.Get });
            request.Add(matterId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<ClientPortalUser>(0);
        }

        /// <summary>
        /// Takes no arguments and casts slot 0 to FileSystemSettingsModel.
        /// </summary>
        public FileSystemSettingsModel GetFileSystemSystemSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFileSystemSystemSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as FileSystemSettingsModel;
        }

        /// <summary>
        /// Takes no arguments and casts slot 0 to FirmDetailsSettings.
        /// </summary>
        public FirmDetailsSettings GetFirmDetailsSystemSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFirmDetailsSystemSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as FirmDetailsSettings;
        }

        /// <summary>
        /// The out count comes from slot 1 and the license object from slot 0. The out value is
        /// assigned before the return statement, so it is set whenever control reaches the return.
        /// </summary>
        public PrebillApprovalLicense GetPrebillApprovalLicenseSettings(out int prebillApprovalUsers)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPrebillApprovalLicenseSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            prebillApprovalUsers = MesaUtilsBase.ParseInteger(response[1]);
            return response[0] as PrebillApprovalLicense;
        }

        /// <summary>
        /// Reads three slots: 0 holds the TorlaroLicense, 1 the active user count and 2 the active
        /// prebill user count. Each count goes through ParseInteger, and both outs are assigned
        /// before the license is returned.
        /// </summary>
        public TorlaroLicense GetLicenseSettings(out int activeUsers, out int activePrebillUsers)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetLicenseSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            activeUsers = MesaUtilsBase.ParseInteger(response[1]);
            activePrebillUsers = MesaUtilsBase.ParseInteger(response[2]);
            return response[0] as TorlaroLicense;
        }

        /// <summary>
        /// Sends the new count and a notes string and reads nothing back. Neither value is checked
        /// here, so a zero or negative licenseCount is sent as given.
        /// </summary>
        public void UpdateLicenseSettings(int licenseCount, string notes)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateLicenseSettings", RequestType = RequestType.Set });
            request.Add(licenseCount);
            request.Add(notes);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Takes no arguments. The cast to AutoIncrementSettings yields null if slot 0 holds
        /// another type.
        /// </summary>
        public AutoIncrementSettings GetAutoIncrementSettings()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAutoIncrementSettings", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as AutoIncrementSettings;
        }

        /// <summary>
        /// Counterpart of GetAutoIncrementSettings and sends the same type back as one argument.
        /// </summary>
        public void SetAutoIncrementSettings(AutoIncrementSettings settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetAutoIncrementSettings", RequestType = RequestType.Set });
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// itemType is an int sent unchanged after the object id. There is no return value, so the
        /// caller learns of problems only through whatever HandleResponse does.
        /// </summary>
        public void RemoveAutoIncrementValue(Guid objectId, int itemType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_RemoveAutoIncrementValue", RequestType = RequestType.Set });
            request.Add(objectId);
            request.Add(itemType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// issueDate is a string and balance a decimal, and both are sent without conversion.
        /// accountIds defaults to null and the null is still added as the fourth argument, so the
        /// request always has four values.
        /// </summary>
        public InvoiceModels.InvoiceModel GeneratePossiblePrebillPayoff(Guid invoiceId, string issueDate, decimal balance, int[] accountIds = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_GeneratePossiblePrebillPayoff", RequestType = RequestType.Set });
            request.Add(invoiceId);
            request.Add(issueDate);
            request.Add(balance);
            request.Add(accountIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as InvoiceModels.InvoiceModel;
        }

        /// <summary>
        /// Slot 0 is converted with ParseBoolean. The invoice id is the only argument.
        /// </summary>
        public bool GetInvoiceHasAnyInactiveEntries(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInvoiceHasAnyInactiveEntries", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Returns a general CBObjectData rather than a PaymentCredit. distributedAmount is a
        /// decimal sent as given, so a zero or negative amount reaches the request unchanged.
        /// </summary>
        public CBObjectData GetPaymentCreditForDistributedUnallocatedPayment(int billingPaymentUnallocatedId, decimal distributedAmount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentCreditForDistributedUnallocatedPayment", RequestType = RequestType.Get });
            request.Add(billingPaymentUnallocatedId);
            request.Add(distributedAmount);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBObjectData;
        }

        /// <summary>
        /// isCredit is sent as a flag after the lookup id. Either way the result is read from slot
        /// 0 as a PaymentCredit.
        /// </summary>
        public PaymentCredit GetNewPayment(Guid lookupObjectId, bool isCredit)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNewPayment", RequestType = RequestType.Get });
            request.Add(lookupObjectId);
            request.Add(isCredit);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PaymentCredit;
        }

        /// <summary>
        /// Same shape as GetCredit below: a nullable id plus billableObjectField, which defaults to
        /// 0 and is sent as an int. Only the method name differs, and both return PaymentCredit.
        /// </summary>
        public PaymentCredit GetPayment(Guid? paymentId, int billableObjectField = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPayment", RequestType = RequestType.Get });
            request.Add(paymentId);
            request.Add(billableObjectField);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PaymentCredit;
        }

        /// <summary>
        /// Mirrors GetPayment under the Get_GetCredit name. A null creditId is still sent first.
        /// </summary>
        public PaymentCredit GetCredit(Guid? creditId, int billableObjectField = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetCredit", RequestType = RequestType.Get });
            request.Add(creditId);
            request.Add(billableObjectField);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PaymentCredit;
        }

        /// <summary>
        /// The filter object goes as the single argument.
        /// </summary>
        public PaymentTypes GetPaymentTypes(PaymentTypesFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentTypes", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Uses is plus an explicit cast instead of as. When slot 0 is not a PaymentTypes, the
            // result is default(PaymentTypes), which is null for a reference type and the zeroed
            // value for a value type.
            return response[0] is PaymentTypes ? (PaymentTypes)response[0] : default(PaymentTypes);
        }

        /// <summary>
        /// Same shape and same slot 0 check as GetPaymentTypes, under a different method name.
        /// </summary>
        public PaymentTypes GetPaymentTypesDistinct(PaymentTypesFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentTypesDistinct", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] is PaymentTypes ? (PaymentTypes)response[0] : default(PaymentTypes);
        }

        /// <summary>
        /// The rows and the total are read from separate slots: rows from 0, total from 1. The
        /// total is therefore not derived from the list and need not equal its Count.
        /// </summary>
        public List<VendorViewModel> GetClientsForClientsCenter(APCenterFilter filter, DataTableRequestModel requestModel, out int totalRows)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetClientsForClientsCenter", RequestType = RequestType.Get });
            request.Add(filter);
            request.Add(requestModel);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // totalRows is assigned before the list is built, so it is set even when slot 0 has no
            // array and an empty list is returned.
            totalRows = MesaUtilsBase.ParseInteger(response[1]);
            VendorViewModel[] results = response.GetArray<VendorViewModel>(0);
            return results == null ? new List<VendorViewModel>() : results.ToList();
        }

        /// <summary>
        /// Takes no arguments. A null array from slot 0 becomes an empty list, and a non-null one
        /// is copied by ToList.
        /// </summary>
        public List<APCenterAtAGlanceModel> GetClientsCenterAtAGlance()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetClientsCenterAtAGlance", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            APCenterAtAGlanceModel[] results = response.GetArray<APCenterAtAGlanceModel>(0);
            return results == null ? new List<APCenterAtAGlanceModel>() : results.ToList();
        }

        /// <summary>
        /// Sends the lookup id and casts slot 0 to Refund. GetRefund below reads an existing refund
        /// by its own id.
        /// </summary>
        public Refund GetNewRefund(Guid lookupObjectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNewRefund", RequestType = RequestType.Get });
            request.Add(lookupObjectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as Refund;
        }

        /// <summary>
        /// billableObjectFields defaults to 0 and is added after the nullable refund id, which is
        /// sent even when null.
        /// </summary>
        public Refund GetRefund(Guid? refundId, int billableObjectFields = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetRefund", RequestType = RequestType.Get });
            request.Add(refundId);
            request.Add(billableObjectFields);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as Refund;
        }

        /// <summary>
        /// Same shape as GetNewRefund but reads a VendorBillRefund from slot 0.
        /// </summary>
        public VendorBillRefund GetNewVendorBillRefund(Guid lookupObjectId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetNewVendorBillRefund", RequestType = RequestType.Get });
            request.Add(lookupObjectId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as VendorBillRefund;
        }

        /// <summary>
        /// Takes only the nullable id, with no field selector, unlike GetRefund. The result is slot
        /// 0 cast to VendorBillRefund.
        /// </summary>
        public VendorBillRefund GetVendorBillRefund(Guid? refundId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetVendorBillRefund", RequestType = RequestType.Get });
            request.Add(refundId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as VendorBillRefund;
        }

        /// <summary>
        /// Both filters are optional and default to null. The nulls are still sent, so ReportSearch
        /// always sits in the second position.
        /// </summary>
        public ReportsList GetReportsHomeView(bool? IsActive = null, string ReportSearch = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReportsHomeView", RequestType = RequestType.Get });
            request.Add(IsActive);
            request.Add(ReportSearch);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ReportsList;
        }

        /// <summary>
        /// ReportId is nullable and sent even when null. A null array in slot 0 becomes an empty
        /// list.
        /// </summary>
        public List<ReportTabPermissions> GetReportsTabAuthorization(Guid UserId, int? ReportId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReportsTabAuthorization", RequestType = RequestType.Get });
            request.Add(UserId);
            request.Add(ReportId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            ReportTabPermissions[] results = response.GetArray<ReportTabPermissions>(0);
            return results == null ? new List<ReportTabPermissions>() : results.ToList();
        }

        /// <summary>
        /// getUsersInGroup defaults to true. It returns the same ReportTabPermissions list type as
        /// GetReportsTabAuthorization, with the same null-to-empty step.
        /// </summary>
        public List<ReportTabPermissions> GetUsersAndGroupsForTabs(bool getUsersInGroup = true)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUsersAndGroupsForTabs", RequestType = RequestType.Get });
            request.Add(getUsersInGroup);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            ReportTabPermissions[] results = response.GetArray<ReportTabPermissions>(0);
            return results == null ? new List<ReportTabPermissions>() : results.ToList();
        }

        /// <summary>
        /// Slot 0 becomes an int through ParseInteger.
        /// </summary>
        public int GetReportParentTab(int reportId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReportParentTab", RequestType = RequestType.Get });
            request.Add(reportId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Casts slot 0 to Report, giving null when the slot holds another type.
        /// </summary>
        public Report GetReportById(int reportId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReportById", RequestType = RequestType.Get });
            request.Add(reportId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as Report;
        }

        /// <summary>
        /// The action key string is sent unchanged, and slot 0 becomes an int through ParseInteger.
        /// </summary>
        public int GetReportIdByActionKey(string actionKey)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReportIdByActionKey", RequestType = RequestType.Get });
            request.Add(actionKey);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// The filter array goes as one argument after the report id, and the ReportInfo is read
        /// from slot 0.
        /// </summary>
        public ReportInfo GetReportDataLite(int reportId, ReportFilter[] filters)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReportDataLite", RequestType = RequestType.Get });
            request.Add(reportId);
            request.Add(filters);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ReportInfo;
        }

        /// <summary>
        /// A Set call that returns a Guid parsed from slot 0. filterResult defaults to null and is
        /// sent as the third argument regardless.
        /// </summary>
        public Guid GenerateReportData(int reportId, ReportFilter[] filters, FilterResult filterResult = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_GenerateReportData", RequestType = RequestType.Set });
            request.Add(reportId);
            request.Add(filters);
            request.Add(filterResult);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Takes a Guid and returns slot 0 as ReportInfo, the same result type as
        /// GetReportDataLite.
        /// </summary>
        public ReportInfo GetReportData(Guid processId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReportData", RequestType = RequestType.Get });
            request.Add(processId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ReportInfo;
        }

        /// <summary>
        /// Sends the report id and filters again alongside resultsId and rowCount. All four go
        /// unchanged, and the footer is read from slot 0.
        /// </summary>
        public ReportFooter GetReportFooter(int reportId, ReportFilter[] filters, Guid resultsId, int rowCount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetReportFooter", RequestType = RequestType.Get });
            request.Add(reportId);
            request.Add(filters);
            request.Add(resultsId);
            request.Add(rowCount);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as ReportFooter;
        }

        /// <summary>
        /// Both ref values go out as inputs and are then replaced from the response: errMessage
        /// from slot 1 and reportId from slot 2, while slot 0 is the success flag. For example, a
        /// caller passing reportId 0 afterwards holds whatever ParseInteger yields for slot 2. The
        /// earlier values are overwritten whether the result is true or false.
        /// </summary>
        public bool SaveReport(Report report, ref string errMessage, ref int reportId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveReport", RequestType = RequestType.Set });
            request.Add(report);
            request.Add(errMessage);
            request.Add(reportId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            errMessage = MesaUtilsBase.ParseString(response[1], false);
            reportId = MesaUtilsBase.ParseInteger(response[2]);
            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// errMessage is sent as an input, then overwritten from slot 1 through ParseString. The
        /// returned bool comes from slot 0.
        /// </summary>
        public bool DeleteReport(int reportId, ref string errMessage)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteReport", RequestType = RequestType.Set });
            request.Add(reportId);
            request.Add(errMessage);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            errMessage = MesaUtilsBase.ParseString(response[1], false);
            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// newReportId is sent as an input as well, then overwritten from slot 2, and errMessage
        /// from slot 1. The caller's original values never survive the call.
        /// </summary>
        public bool CopyReport(int reportId, string reportName, ref string errMessage, ref int newReportId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_CopyReport", RequestType = RequestType.Set });
            request.Add(reportId);
            request.Add(reportName);
            request.Add(errMessage);
            request.Add(newReportId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            errMessage = MesaUtilsBase.ParseString(response[1], false);
            newReportId = MesaUtilsBase.ParseInteger(response[2]);
            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// reportId defaults to 0 and is always sent after the name. Slot 0 becomes the bool
        /// result.
        /// </summary>
        public bool ReportNameExists(string reportName, int reportId = 0)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ReportNameExists", RequestType = RequestType.Get });
            request.Add(reportName);
            request.Add(reportId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Both lists go as single arguments, followed by errMessage. After the call, errMessage
        /// holds slot 1 and the bool comes from slot 0.
        /// </summary>
        public bool SaveReportTabs(List<ReportTab> tabs, List<ReportSaveTabPermissions> tabPermissions, ref string errMessage)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveReportTabs", RequestType = RequestType.Set });
            request.Add(tabs);
            request.Add(tabPermissions);
            request.Add(errMessage);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            errMessage = MesaUtilsBase.ParseString(response[1], false);
            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Slot 0 becomes an int through ParseInteger.
        /// </summary>
        public int GetResultSetObjectType(Guid resultsId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetResultSetObjectType", RequestType = RequestType.Get });
            request.Add(resultsId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Takes no arguments and returns the BasicObject array from GetArray directly, with no
        /// null replacement.
        /// </summary>
        public BasicObject[] ReportQueryTest()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ReportQueryTest", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<BasicObject>(0);
        }

        /// <summary>
        /// The query object is the only argument, and the health model is cast from slot 0.
        /// </summary>
        public SystemHealthModel GetSystemHealth(SystemHealthQuery query)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSystemHealth", RequestType = RequestType.Get });
            request.Add(query);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SystemHealthModel;
        }

        /// <summary>
        /// startDate and endDate are strings sent unchanged, after the table request model and
        /// before the two flags.
        /// </summary>
        public TAccountsHealthModel GetTAccountsHealth(DataTableRequestModel requestModel, string startDate, string endDate, bool listErrorsFirst, bool isCashBasis)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTAccountsHealth", RequestType = RequestType.Get });
            request.Add(requestModel);
            request.Add(startDate);
            request.Add(endDate);
            request.Add(listErrorsFirst);
            request.Add(isCashBasis);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as TAccountsHealthModel;
        }

        /// <summary>
        /// Sends the filter object and casts slot 0 to IncorrectPaymentDistributionsHealthModel.
        /// </summary>
        public IncorrectPaymentDistributionsHealthModel GetIncorrectPaymentDistributionsHealth(IncorrectPaymentDistributionsFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetIncorrectPaymentDistributionsHealth", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as IncorrectPaymentDistributionsHealthModel;
        }

        /// <summary>
        /// Takes no arguments. The result is null if slot 0 holds another type.
        /// </summary>
        public IncorrectPaymentsHealthModel GetIncorrectPaymentsHealth()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetIncorrectPaymentsHealth", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as IncorrectPaymentsHealthModel;
        }

        /// <summary>
        /// Same single-flag shape as GetIncorrectTimeEntriesHealth, but with a different method
        /// name and result type.
        /// </summary>
        public IncorrectBillingEntriesHealthModel GetIncorrectBillingEntriesHealth(bool ignoreBeforeCommencementDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetIncorrectBillingEntriesHealth", RequestType = RequestType.Get });
            request.Add(ignoreBeforeCommencementDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as IncorrectBillingEntriesHealthModel;
        }

        /// <summary>
        /// ignoreBeforeCommencementDate is the only argument. The result is slot 0 cast to
        /// IncorrectTimeEntriesHealthModel.
        /// </summary>
        public IncorrectTimeEntriesHealthModel GetIncorrectTimeEntriesHealth(bool ignoreBeforeCommencementDate)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetIncorrectTimeEntriesHealth", RequestType = RequestType.Get });
            request.Add(ignoreBeforeCommencementDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as IncorrectTimeEntriesHealthModel;
        }

        /// <summary>
        /// The method name carries no Get_ prefix, unlike most calls in this part, though the
        /// RequestType is still Get.
        /// </summary>
        public bool FileExplorer_UsesWebDav()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "FileExplorer_UsesWebDav", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Adds the int object type and converts slot 0 with ParseBoolean.
        /// </summary>
        public bool FileExplorer_UsesWebDavByObjectType(int objectType)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "FileExplorer_UsesWebDavByObjectType", RequestType = RequestType.Get });
            request.Add(objectType);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// usesWebDav is sent as an input, then overwritten from slot 1. The folder path string is
        /// slot 0, so one call yields both the path and the flag.
        /// </summary>
        public string FileExplorer_FolderPath(int objectType, Guid objectId, ref bool usesWebDav)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "FileExplorer_FolderPath", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(objectId);
            request.Add(usesWebDav);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            usesWebDav = MesaUtilsBase.ParseBoolean(response[1]);
            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// plural defaults to false. The key-value array from slot 0 is returned as GetArray gives
        /// it, with no null replacement.
        /// </summary>
        public CBKeyValuePair[] GetBillableObject(bool plural = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillableObject", RequestType = RequestType.Get });
            request.Add(plural);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        /// <summary>
        /// Both the object type and the int array of field types are sent. The array result is
        /// passed through without a null check.
        /// </summary>
        public CBKeyValuePair[] GetFieldsLabel(int objectType, int[] fieldTypes)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetFieldsLabel", RequestType = RequestType.Get });
            request.Add(objectType);
            request.Add(fieldTypes);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        /// <summary>
        /// The setting id is an int sent unchanged. The result is slot 0 cast to BillingSettings.
        /// </summary>
        public BillingSettings GetBillingSettings(int settingId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetBillingSettings", RequestType = RequestType.Get });
            request.Add(settingId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as BillingSettings;
        }

        /// <summary>
        /// billableId defaults to null and is always sent as the single argument.
        /// </summary>
        public PaymentSettings GetPaymentSettings(Guid? billableId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentSettings", RequestType = RequestType.Get });
            request.Add(billableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PaymentSettings;
        }

        /// <summary>
        /// The group name string is the only argument, and slot 0 is cast to CBSettingsGroup.
        /// </summary>
        public CBSettingsGroup GetSystemSettingsForNonDefinedGroup(string groupName)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSystemSettingsForNonDefinedGroup", RequestType = RequestType.Get });
            request.Add(groupName);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as CBSettingsGroup;
        }

        /// <summary>
        /// Slot 0 becomes an int through ParseInteger. The result set id is the only argument.
        /// </summary>
        public int GetResultSetCount(Guid resultSetId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetResultSetCount", RequestType = RequestType.Get });
            request.Add(resultSetId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Takes no arguments and returns GetArray's BillingNames array directly.
        /// </summary>
        public BillingNames[] GetSettingNames()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSettingNames", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<BillingNames>(0);
        }

        /// <summary>
        /// A null array from slot 0 becomes an empty list, so an invoice with no history and a
        /// missing array look the same to the caller.
        /// </summary>
        public List<PaymentHistoryByInvoice> GetPaymentHistoryByInvoice(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentHistoryByInvoice", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            PaymentHistoryByInvoice[] results = response.GetArray<PaymentHistoryByInvoice>(0);
            return results == null ? new List<PaymentHistoryByInvoice>() : results.ToList();
        }

        /// <summary>
        /// Casts slot 0 to PaymentInvoice. The invoice id is the only argument.
        /// </summary>
        public PaymentInvoice GetPaymentInvoice(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentInvoice", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PaymentInvoice;
        }

        /// <summary>
        /// Sends ten arguments in parameter order, including the ref Guid memorized as its input
        /// value. Afterwards memorized is replaced by the Guid parsed from slot 1, and the bool
        /// comes from slot 0. Here recurrencetype, nextgenerate and reminderunit are strings,
        /// whereas UpdateTemplateDetails takes recurrencetype and reminderunit as ints.
        /// </summary>
        public bool Memorize(Guid objectid, string objectname, int recurrencenum, string recurrencetype, string nextgenerate, int remindernum, string reminderunit, bool reminderactive, Guid[] reminderlist, ref Guid memorized)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_Memorize", RequestType = RequestType.Set });
            request.Add(objectid);
            request.Add(objectname);
            request.Add(recurrencenum);
            request.Add(recurrencetype);
            request.Add(nextgenerate);
            request.Add(remindernum);
            request.Add(reminderunit);
            request.Add(reminderactive);
            request.Add(reminderlist);
            request.Add(memorized);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            memorized = MesaUtilsBase.ParseGuid(response[1]);
            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Both ids are optional, default to null and are always sent, so billPaymentId stays in
        /// the second position.
        /// </summary>
        public List<PaymentVendorBill> GetPaymentVendorBills(Guid? vendorId = null, Guid? billPaymentId = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentVendorBills", RequestType = RequestType.Get });
            request.Add(vendorId);
            request.Add(billPaymentId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            PaymentVendorBill[] results = response.GetArray<PaymentVendorBill>(0);
            return results == null ? new List<PaymentVendorBill>() : results.ToList();
        }

        /// <summary>
        /// Casts slot 0 to TemplatePreloadDetail.
        /// </summary>
        public TemplatePreloadDetail GetPreloadTemplate(Guid objectid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPreloadTemplate", RequestType = RequestType.Get });
            request.Add(objectid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as TemplatePreloadDetail;
        }

        /// <summary>
        /// Casts slot 0 to TemplateDetail, the detail type that UpdateTemplateDetails edits field
        /// by field.
        /// </summary>
        public TemplateDetail GetTemplateDetails(Guid objectid)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTemplateDetails", RequestType = RequestType.Get });
            request.Add(objectid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as TemplateDetail;
        }

        /// <summary>
        /// Unlike Memorize, it sends no next-generate date and no ref id, and takes the recurrence
        /// type and reminder unit as ints. The bool result is slot 0.
        /// </summary>
        public bool UpdateTemplateDetails(Guid objectid, string objectname, int recurrencenum, int recurrencetype, int remindernum, int reminderunit, bool reminderactive, Guid[] reminderlist)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateTemplateDetails", RequestType = RequestType.Set });
            request.Add(objectid);
            request.Add(objectname);
            request.Add(recurrencenum);
            request.Add(recurrencetype);
            request.Add(remindernum);
            request.Add(reminderunit);
            request.Add(reminderactive);
            request.Add(reminderlist);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Casts slot 0 to PaymentCreditDistribution. The distribution id is the only argument.
        /// </summary>
        public PaymentCreditDistribution GetPaymentDistribution(Guid distributionId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetPaymentDistribution", RequestType = RequestType.Get });
            request.Add(distributionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as PaymentCreditDistribution;
        }

        /// <summary>
        /// Takes the same single id as GetPaymentDistribution but returns a list. A null array
        /// becomes an empty list.
        /// </summary>
        public List<PaymentCreditDistribution> GetConnectedPaymentDistributions(Guid distributionId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetConnectedPaymentDistributions", RequestType = RequestType.Get });
            request.Add(distributionId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            PaymentCreditDistribution[] results = response.GetArray<PaymentCreditDistribution>(0);
            return results == null ? new List<PaymentCreditDistribution>() : results.ToList();
        }

        /// <summary>
        /// A null array from slot 0 becomes an empty list, and a non-null one is copied by ToList.
        /// </summary>
        public List<InvoiceEntryAggregate> GetInvoiceEntryAggregates(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInvoiceEntryAggregates", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            InvoiceEntryAggregate[] results = response.GetArray<InvoiceEntryAggregate>(0);
            return results == null ? new List<InvoiceEntryAggregate>() : results.ToList();
        }

        /// <summary>
        /// paymentAmount and creditAmount are decimals sent as given. The optional id list defaults
        /// to null and is still sent fourth.
        /// </summary>
        public List<PaymentDistributionAllocation> AutoAllocate(decimal paymentAmount, decimal creditAmount, Guid invoiceId, List<Guid> distribtuionids = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AutoAllocate", RequestType = RequestType.Set });
            request.Add(paymentAmount);
            request.Add(creditAmount);
            request.Add(invoiceId);
            request.Add(distribtuionids);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            PaymentDistributionAllocation[] results = response.GetArray<PaymentDistributionAllocation>(0);
            // A missing array and an empty one both end as Count 0, so the caller cannot tell them
            // apart from the result.
            return results == null ? new List<PaymentDistributionAllocation>() : results.ToList();
        }

        /// <summary>
        /// The out message comes from slot 1 and is assigned before the bool from slot 0 is
        /// returned.
        /// </summary>
        public bool ValidateInvoiceForAllocation(Guid invoiceId, out string errorMessage)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ValidateInvoiceForAllocation", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            errorMessage = MesaUtilsBase.ParseString(response[1], false);
            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Slot 0 becomes a decimal through ParseDecimal. The invoice id is the only argument.
        /// </summary>
        public decimal GetTaxPercentageOfInvoiceTotal(Guid invoiceId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTaxPercentageOfInvoiceTotal", RequestType = RequestType.Get });
            request.Add(invoiceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDecimal(response[0]);
        }

        /// <summary>
        /// The whole id list goes as one argument, and nothing is read back apart from
        /// HandleResponse's pass over the reply.
        /// </summary>
        public void EnsurePaymentCreditsInBalance(List<Guid> pcObjectIds)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_EnsurePaymentCreditsInBalance", RequestType = RequestType.Set });
            request.Add(pcObjectIds);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// params lets callers list distributions one by one, and the compiler packs them into one
        /// array that is added as a single argument. With no arguments the array is empty, not
        /// null.
        /// </summary>
        public bool ValidateVendorBillAutoAllocations(params VendorBillPaymentDistribution[] distributions)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ValidateVendorBillAutoAllocations", RequestType = RequestType.Get });
            request.Add(distributions);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Slot 0 is cast with as to Dictionary&lt;Guid, decimal&gt;. Any other type, including
        /// another dictionary type, yields null, and there is no null-to-empty replacement here.
        /// </summary>
        public Dictionary<Guid, decimal> GetTotalAllocatedByBillingCodeAndUser(Guid billableId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTotalAllocatedByBillingCodeAndUser", RequestType = RequestType.Get });
            request.Add(billableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as Dictionary<Guid, decimal>;
        }

        /// <summary>
        /// Same cast and null behaviour as GetTotalAllocatedByBillingCodeAndUser, under a different
        /// method name.
        /// </summary>
        public Dictionary<Guid, decimal> GetTotalTaxAllocatedByTaxItem(Guid billableId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTotalTaxAllocatedByTaxItem", RequestType = RequestType.Get });
            request.Add(billableId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as Dictionary<Guid, decimal>;
        }

        /// <summary>
        /// The user id is sent and slot 0 is converted with ParseBoolean.
        /// </summary>
        public bool IsUserAdmin(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_IsUserAdmin", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        /// <summary>
        /// Sends the filter object and converts slot 0 through ParseDecimal.
        /// </summary>
        public decimal GetInvoiceTotalExpensesCollected(RevenueAndCommissionsReportFilter filter)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetInvoiceTotalExpensesCollected", RequestType = RequestType.Get });
            request.Add(filter);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseDecimal(response[0]);
        }

        /// <summary>
        /// color is an int sent unchanged, with no range check. Nothing is read back.
        /// </summary>
        public void SetActivityPersonalColorByUser(Guid userId, int color)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetActivityPersonalColorByUser", RequestType = RequestType.Set });
            request.Add(userId);
            request.Add(color);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Same two arguments as SetActivityPersonalColorByUser under a different method name.
        /// GetUserPersonalColor reads the same int type back.
        /// </summary>
        public void SetUserPersonalColor(Guid userId, int color)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetUserPersonalColor", RequestType = RequestType.Set });
            request.Add(userId);
            request.Add(color);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Slot 0 becomes an int through ParseInteger.
        /// </summary>
        public int GetUserPersonalColor(Guid userId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetUserPersonalColor", RequestType = RequestType.Get });
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// Takes no arguments and returns slot 0 through ParseString.
        /// </summary>
        public string GetDatabaseName()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetDatabaseName", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// hexColor is a string sent without a format check. The label and sort order go alongside
        /// it, and nothing is read back.
        /// </summary>
        public void AddActivityColor(string label, string hexColor, int sortOrder)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddActivityColor", RequestType = RequestType.Set });
            request.Add(label);
            request.Add(hexColor);
            request.Add(sortOrder);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// colorId comes first, then the same three values AddActivityColor sends.
        /// </summary>
        public void UpdateActivityColor(int colorId, string label, string HexColor, int sortOrder)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_UpdateActivityColor", RequestType = RequestType.Set });
            request.Add(colorId);
            request.Add(label);
            request.Add(HexColor);
            request.Add(sortOrder);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// The string array goes as one argument, and nothing is read back.
        /// </summary>
        public void SortActivityColors(string[] sortOrderStrings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SortActivityColors", RequestType = RequestType.Set });
            request.Add(sortOrderStrings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends only the colour id and reads nothing back.
        /// </summary>
        public void DeleteColorById(int colorId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteColorById", RequestType = RequestType.Set });
            request.Add(colorId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Sends the user id and the push flag, and reads nothing back.
        /// </summary>
        public void Set365TasksPush(Guid userId, bool push)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_Set365TasksPush", RequestType = RequestType.Set });
            request.Add(userId);
            request.Add(push);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        /// <summary>
        /// Returns a Guid from slot 0 and a row count from slot 1. Both dates are strings sent
        /// unchanged.
        /// </summary>
        public Guid GetStatementsByDate(string dateStart, string dateEnd, out int rowCount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetStatementsByDate", RequestType = RequestType.Get });
            request.Add(dateStart);
            request.Add(dateEnd);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            rowCount = MesaUtilsBase.ParseInteger(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Same slot layout as GetStatementsByDate, with an extra minimum payment date string and
        /// an int sort column sent in that order.
        /// </summary>
        public Guid FilterStatements(string dateStart, string dateEnd, string minPaymentDate, int sortColumn, out int rowCount)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_FilterStatements", RequestType = RequestType.Get });
            request.Add(dateStart);
            request.Add(dateEnd);
            request.Add(minPaymentDate);
            request.Add(sortColumn);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            rowCount = MesaUtilsBase.ParseInteger(response[1]);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Takes no arguments and returns slot 0 through ParseString.
        /// </summary>
        public string GetLedesFileLocationPath()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetLedesFileLocationPath", RequestType = RequestType.Get });
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        /// <summary>
        /// The only call in this part that uses RequestType.Run with a Run_ prefixed name. It
        /// returns the Guid array from GetArray directly, without a null check.
        /// </summary>
        public Guid[] GenerateBillsNoWait(Guid resultsId, Guid invoiceResultsId, BillingSettings settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Run_GenerateBillsNoWait", RequestType = RequestType.Run });
            request.Add(resultsId);
            request.Add(invoiceResultsId);
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<Guid>(0);
        }

        /// <summary>
        /// success and errMessage are sent as inputs, then replaced from slots 1 and 2, while the
        /// returned Guid is slot 0. Callers therefore need to read success, not just the Guid.
        /// </summary>
        public Guid GenerateConsolidatedBill(Guid resultsId, List<InvoicesToConsolidate> bills, string issueDate, bool isPosted, string status, ref bool success, ref string errMessage)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_GenerateConsolidatedBill", RequestType = RequestType.Set });
            request.Add(resultsId);
            request.Add(bills);
            request.Add(issueDate);
            request.Add(isPosted);
            request.Add(status);
            request.Add(success);
            request.Add(errMessage);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            success = MesaUtilsBase.ParseBoolean(response[1]);
            errMessage = MesaUtilsBase.ParseString(response[2], false);
            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Takes Lists of GridColumn, where GetModelDetails takes arrays. The result is a Guid
        /// parsed from slot 0.
        /// </summary>
        public Guid GeneratePrebillPreview(Guid resultsId, List<GridColumn> additionalFields, List<GridColumn> moreFieldIds, BillingSettings settings)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_GeneratePrebillPreview", RequestType = RequestType.Set });
            request.Add(resultsId);
            request.Add(additionalFields);
            request.Add(moreFieldIds);
            request.Add(settings);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Takes a Guid and returns slot 0 cast to InvoiceModel, or null for any other type.
        /// </summary>
        public InvoiceModels.InvoiceModel RetrievePrebillPreview(Guid resultsId)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_RetrievePrebillPreview", RequestType = RequestType.Get });
            request.Add(resultsId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as InvoiceModels.InvoiceModel;
        }

        /// <summary>
        /// Sends five arguments in order, the two sender strings last, and returns a Guid parsed
        /// from slot 0.
        /// </summary>
        public Guid EmailInvoicesInBulk(Guid resultsId, int templateId, int clientFieldForBillableObject, string emailFromAddress, string emailFromName)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_EmailInvoicesInBulk", RequestType = RequestType.Get });
            request.Add(resultsId);
            request.Add(templateId);
            request.Add(clientFieldForBillableObject);
            request.Add(emailFromAddress);
            request.Add(emailFromName);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// Like EmailInvoicesInBulk, but adds the field name list and an int object type, and still
        /// returns a Guid from slot 0.
        /// </summary>
        public Guid EmailMergeInBulk(Guid resultsId, int templateId, List<string> allFields, int objectType, string emailFromAddress, string emailFromName)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_EmailMergeInBulk", RequestType = RequestType.Get });
            request.Add(resultsId);
            request.Add(templateId);
            request.Add(allFields);
            request.Add(objectType);
            request.Add(emailFromAddress);
            request.Add(emailFromName);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseGuid(response[0]);
        }

        /// <summary>
        /// The string array goes as one argument. The key-value array from slot 0 is passed back
        /// without a null check.
        /// </summary>
        public CBKeyValuePair[] GetTimeExpenseEntryRateSources(string[] entries)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTimeExpenseEntryRateSources", RequestType = RequestType.Get });
            request.Add(entries);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }

        /// <summary>
        /// objectId defaults to new Guid(), which is Guid.Empty, and entryDate to an empty string.
        /// Both defaults are sent like passed values, and the result is cast from slot 0.
        /// </summary>
        public InvoiceModels.TimeExpenseAdditionalInfo GetTimeExpenseAddlInfo(Guid userId, Guid productId, Guid objectId = new Guid(), string entryDate = "")
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetTimeExpenseAddlInfo", RequestType = RequestType.Get });
            request.Add(userId);
            request.Add(productId);
            request.Add(objectId);
            request.Add(entryDate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as InvoiceModels.TimeExpenseAdditionalInfo;
        }

        /// <summary>
        /// Returns nothing directly. It fills two outs from two slots, timekeepers from slot 0 and
        /// groups from slot 1, and replaces each null array with an empty list so both outs are
        /// always non-null.
        /// </summary>
        public void GetAllTimekeepersAndGroups(bool defaultRate, out List<UserOrGroupWithRate> timekeepers, out List<UserOrGroupWithRate> groups)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetAllTimekeepersAndGroups", RequestType = RequestType.Get });
            request.Add(defaultRate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            UserOrGroupWithRate[] timekeepersResults = response.GetArray<UserOrGroupWithRate>(0);
            timekeepers = timekeepersResults == null ? new List<UserOrGroupWithRate>() : timekeepersResults.ToList();
            UserOrGroupWithRate[] groupsResults = response.GetArray<UserOrGroupWithRate>(1);
            groups = groupsResults == null ? new List<UserOrGroupWithRate>() : groupsResults.ToList();
        }

        /// <summary>
        /// Slot 0 holds a string array turned into a list. An empty list results both when no array
        /// comes back and when the array is empty.
        /// </summary>
        public List<string> ValidateTimeExpenseForm(InvoiceModels.TimeExpense timeExpenseEntry)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_ValidateTimeExpenseForm", RequestType = RequestType.Get });
            request.Add(timeExpenseEntry);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            string[] results = response.GetArray<string>(0);
            return results == null ? new List<string>() : results.ToList();
        }
    }
}
