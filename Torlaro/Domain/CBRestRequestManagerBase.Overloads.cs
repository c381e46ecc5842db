/*
 * Wraps server calls in typed C# methods, most of them overloads that convert enum keys, wrap
 * single items or fill in defaults before forwarding to one full overload. Each full overload
 * builds a request with GetRequest, naming the server method and whether it reads (Get) or writes
 * (Set). It then adds the arguments, calls Request and passes the reply to HandleResponse before
 * reading any reply slots. Arguments and results are positional: the order of the Add calls and
 * the slot indexes must match what the server method expects. The generic members send
 * typeof(T).Name so that one server method can serve many settings or entity types.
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
        /// Turns an error carried by the reply into the matching exception; a missing reply is an error too.
        /// </summary>
        protected void HandleResponse(CBAPIResponse response)
        {
            // Every member below calls this before indexing into the reply, so a null reply ends
            // here as an exception rather than as a null dereference on response[0].
            if (response == null)
            {
                throw new Exception("The server returned no response.");
            }

            // The reply's error text and code both go to DoNotLogException.ThrowException, which
            // decides what is thrown.
            DoNotLogException.ThrowException(response.ErrorText, response.ErrorCode);
        }

        /// <summary>
        /// Links an uploaded email to the parent item it was filed under (the add-in calls it after an upload).
        /// </summary>
        public void FinalizeCrmMessageUpload(Guid emailObjectId, long parentItemId)
        {
            // The email id is added before the parent id; the server reads them in that order.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_FinalizeCrmMessageUpload", RequestType = RequestType.Set });
            request.Add(emailObjectId);
            request.Add(parentItemId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        #region Overloads keyed by enum values
        public string GetServerRegistryValue(RegistryKeys key, RegistrySubkeys subkey, string userid = "")
        {
            // Enum.ToString yields the member name, so a key member named X is sent as the string
            // "X"; the enum members must keep the server's key names.
            return GetServerRegistryValue(key.ToString(), subkey.ToString(), userid);
        }

        public string GetServerRegistryValue(RegistryKeys key, string subkey, string userid = "")
        {
            return GetServerRegistryValue(key.ToString(), subkey, userid);
        }

        public string GetServerRegistryValue(string key, string subkey, string userid = "")
        {
            // The three values go in key, subkey, user order; an empty userid is sent as given
            // rather than being dropped.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetServerRegistryValue", RequestType = RequestType.Get });
            request.Add(key);
            request.Add(subkey);
            request.Add(userid);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The value comes back in slot 0 and is converted with ParseString.
            return MesaUtilsBase.ParseString(response[0], false);
        }

        public void SetServerRegistryValue(RegistryKeys key, RegistrySubkeys subkey, string value)
        {
            SetServerRegistryValue(key.ToString(), subkey.ToString(), value);
        }

        public void SetServerRegistryValue(string key, string subkey, string value)
        {
            // This overload sends no user id, unlike SetServerRegistryValueByUser.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetServerRegistryValue", RequestType = RequestType.Set });
            request.Add(key);
            request.Add(subkey);
            request.Add(value);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void SetServerRegistryValueByUser(string userid, RegistryKeys key, RegistrySubkeys subkey, string data)
        {
            SetServerRegistryValueByUser(userid, key.ToString(), subkey.ToString(), data);
        }

        public void SetServerRegistryValueByUser(string userid, RegistryKeys key, string subkey, string data)
        {
            SetServerRegistryValueByUser(userid, key.ToString(), subkey, data);
        }

        public void SetServerRegistryValueByUser(string userid, string key, string subkey, string data)
        {
            // The user id is added first here, ahead of key and subkey, unlike the three-argument
            // read where it comes last.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetServerRegistryValueByUser", RequestType = RequestType.Set });
            request.Add(userid);
            request.Add(key);
            request.Add(subkey);
            request.Add(data);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void SetServerRegistryValues(RegistryKeys key, CBKeyValuePairCollection values)
        {
            SetServerRegistryValues(key.ToString(), values);
        }

        public void SetServerRegistryValues(string key, CBKeyValuePairCollection values)
        {
            // The whole collection goes as a single argument, so all pairs are stored under one
            // key in one call.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetServerRegistryValues", RequestType = RequestType.Set });
            request.Add(key);
            request.Add(values);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public string GetServerSetting(MesaSysSettingsKeys key)
        {
            return GetServerSetting(key.ToString());
        }

        public string GetServerSetting(string key)
        {
            // This is the only server call behind every GetServerSetting* helper; the typed
            // variants below parse this one string.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetServerSetting", RequestType = RequestType.Get });
            request.Add(key);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response[0], false);
        }

        public bool GetServerSettingBool(MesaSysSettingsKeys key, bool defaultVal = false)
        {
            return GetServerSettingBool(key.ToString(), defaultVal);
        }

        public bool GetServerSettingBool(string key, bool defaultVal = false)
        {
            // One round trip, then ParseBoolean turns the string into a bool, with defaultVal
            // passed along as the fallback.
            return MesaUtilsBase.ParseBoolean(GetServerSetting(key), defaultVal);
        }

        public T GetServerSettingEnumerator<T>(MesaSysSettingsKeys key, T defaultVal) where T : struct, IConvertible
        {
            return GetServerSettingEnumerator<T>(key.ToString(), defaultVal);
        }

        public T GetServerSettingEnumerator<T>(string key, T defaultVal) where T : struct, IConvertible
        {
            // The struct and IConvertible constraint lets ParseEnumerator take an enum type such
            // as a mode enum; defaultVal is passed as the fallback.
            return MesaUtilsBase.ParseEnumerator<T>(GetServerSetting(key), defaultVal);
        }

        public int GetServerSettingInt(MesaSysSettingsKeys key, int defaultVal)
        {
            return GetServerSettingInt(key.ToString(), defaultVal);
        }

        public int GetServerSettingInt(string key, int defaultVal)
        {
            return MesaUtilsBase.ParseInteger(GetServerSetting(key), defaultVal);
        }

        public void SetServerSetting(MesaSysSettingsKeys key, string value, string param1 = "", string param2 = "", bool bypassCustomizePermission = false)
        {
            SetServerSetting(key.ToString(), value, param1, param2, bypassCustomizePermission);
        }

        public void SetServerSetting(string key, string value, string param1 = "", string param2 = "", bool bypassCustomizePermission = false)
        {
            // The five values, including both optional params and the permission bypass flag, are
            // always sent, so the server gets a fixed argument count even when the caller omits
            // them.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SetServerSetting", RequestType = RequestType.Set });
            request.Add(key);
            request.Add(value);
            request.Add(param1);
            request.Add(param2);
            request.Add(bypassCustomizePermission);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }
        #endregion

        #region Shorter overloads
        public void DeleteObject(Guid objectId, bool onlyValidate = false)
        {
            string deleteMessage;
            // Passes confirmedDelete as true and discards both the message and the success flag,
            // so the caller sees only whether an exception was thrown.
            DeleteObject(objectId, out deleteMessage, true, onlyValidate);
        }

        public bool DeleteObject(Guid objectId, out string deleteMessage, bool confirmedDelete = true, bool onlyValidate = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteObject", RequestType = RequestType.Set });
            request.Add(objectId);
            // confirmedDelete and onlyValidate go after the id in this order.
            request.Add(confirmedDelete);
            request.Add(onlyValidate);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The result spans two slots: slot 1 holds the message and slot 0 the success flag.
            deleteMessage = MesaUtilsBase.ParseString(response[1], false);
            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        public void DeleteObjects(List<Guid> objectIds)
        {
            string deleteMessage;
            // The defaults apply here: confirmedDelete true and isDeleteBackground false; the
            // message and result are dropped.
            DeleteObjects(objectIds, out deleteMessage);
        }

        public bool DeleteObjects(List<Guid> objectIds, out string deleteMessage, bool confirmedDelete = true, bool isDeleteBackground = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteObjects", RequestType = RequestType.Set });
            request.Add(objectIds);
            request.Add(confirmedDelete);
            request.Add(isDeleteBackground);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // This uses the same two-slot layout as DeleteObject: the message in slot 1 and the
            // flag in slot 0.
            deleteMessage = MesaUtilsBase.ParseString(response[1], false);
            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        public void DeleteWithResultSet(Guid resultsId)
        {
            int totalRecords;
            DeletionInfoModel deletionInfoModel;
            bool inBackground;
            string errorMessage;
            // Every out value is discarded, and isUserAction takes its default of false.
            DeleteWithResultSet(resultsId, out totalRecords, out deletionInfoModel, out inBackground, out errorMessage);
        }

        public void DeleteWithResultSet(Guid resultsId, out int totalRecords, out DeletionInfoModel DeletionInfoModel, out bool inBackground, out string errorMessage, bool isUserAction = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteWithResultSet", RequestType = RequestType.Set });
            request.Add(resultsId);
            request.Add(isUserAction);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The reply has four slots, read in order: record count, deletion info, a background
            // flag and an error message.
            totalRecords = MesaUtilsBase.ParseInteger(response[0]);
            // The as cast leaves the deletion info null when slot 1 is empty or holds some other
            // type, so callers must check it before use.
            DeletionInfoModel = response[1] as DeletionInfoModel;
            inBackground = MesaUtilsBase.ParseBoolean(response[2]);
            errorMessage = MesaUtilsBase.ParseString(response[3], false);
        }

        public void SaveVendorBillPaymentAllocations(VendorBillPaymentDistribution distribution)
        {
            // Wraps the single item in a one-element array so that one server method handles both
            // single and batch saves.
            SaveVendorBillPaymentAllocations(new VendorBillPaymentDistribution[] { distribution });
        }

        public void SaveVendorBillPaymentAllocations(VendorBillPaymentDistribution[] distributions)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveVendorBillPaymentAllocations", RequestType = RequestType.Set });
            request.Add(distributions);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void SavePaymentDistributionAllocations(PaymentCreditDistribution paymentDistribution)
        {
            // The single-item form always sends a null reversalOf.
            SavePaymentDistributionAllocations(new PaymentCreditDistribution[] { paymentDistribution });
        }

        public void SavePaymentDistributionAllocations(PaymentCreditDistribution[] paymentDistributions, Guid? reversalOf = null)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SavePaymentDistributionAllocations", RequestType = RequestType.Set });
            request.Add(paymentDistributions);
            // reversalOf is added even when null, keeping the argument count fixed.
            request.Add(reversalOf);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public SystemFormula GetSystemFormula(int formulaId)
        {
            // The explicit -1 makes this form send the same layout id as the two-argument
            // overload's default.
            return GetSystemFormula(formulaId, -1);
        }

        public SystemFormula GetSystemFormula(int formulaId, int formLayoutId = -1)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetSystemFormula", RequestType = RequestType.Get });
            request.Add(formulaId);
            // -1 goes to the server as the layout id when the caller names none.
            request.Add(formLayoutId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response[0] as SystemFormula;
        }

        public int PauseFormulaCalculation(string comments)
        {
            // A null referenceId selects the (Guid?, string) overload, the only two-argument form,
            // and is sent as a null first argument.
            return PauseFormulaCalculation(null, comments);
        }

        public int PauseFormulaCalculation(Guid? referenceId, string comments)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_PauseFormulaCalculation", RequestType = RequestType.Set });
            request.Add(referenceId);
            request.Add(comments);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The integer returned in slot 0 is the method's result.
            return MesaUtilsBase.ParseInteger(response[0]);
        }

        /// <summary>
        /// The types of the visibility, less the ones given (ObjectTypePickerPresenter passes the types it leaves out).
        /// </summary>
        public SchemaObject[] GetObjectTypeList(ObjectVisibility visibility, bool sortByPlural, int[] excludeTypes = null, bool getAddressType = false)
        {
            // The visibility enum is cast to its int value and sent through the full overload,
            // where specificTypes becomes an empty array.
            SchemaObject[] types = GetObjectTypeList(sortByPlural, (int)visibility, getAddressType);
            // The filter matches on SchemaObject.Id; for example, excludeTypes {3} over types with
            // ids 1, 3 and 5 yields 1 and 5. With no exclusions the server array is returned as
            // is, and a null server array stays null.
            return excludeTypes == null ? types : types?.Where(t => !excludeTypes.Contains(t.Id)).ToArray();
        }

        public SchemaObject[] GetObjectTypeList(bool sortByPlural, params int[] specificTypes)
        {
            // Sends -1 as visibility and false for address types, and passes the wanted type ids
            // through.
            return GetObjectTypeList(sortByPlural, -1, false, specificTypes);
        }

        public SchemaObject[] GetObjectTypeList(bool sortByPlural = false, int visibility = -1, bool getAddressType = false, params int[] specificTypes)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectTypeList", RequestType = RequestType.Get });
            request.Add(sortByPlural);
            request.Add(visibility);
            request.Add(getAddressType);
            // With no ids the params array is empty, not null, so the server always gets an array
            // here.
            request.Add(specificTypes);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<SchemaObject>(0);
        }

        public Guid SendEmailMessage(string subject, string body, RecipientCollection recipients, bool isBodyHtml = false, params Guid[] relateTo)
        {
            // A null relateTo becomes an empty list, and attachments are sent as null.
            return SendEmailMessage(subject, body, recipients, null, relateTo == null ? new List<Guid>() : relateTo.ToList(), isBodyHtml);
        }

        public Guid SendEmailMessage(string subject, string body, RecipientCollection recipients, AttachmentCollection attachments, List<Guid> relateTo, bool isBodyHtml = false)
        {
            // Empty sender name and address strings are sent when the caller gives none.
            return SendEmailMessage(subject, body, String.Empty, String.Empty, recipients, attachments, relateTo, isBodyHtml);
        }

        public Guid SendEmailMessage(string subject, string body, string senderName, string senderAddress, RecipientCollection recipients, AttachmentCollection attachments, List<Guid> relateTo, bool isBodyHtml = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SendEmailMessage", RequestType = RequestType.Set });
            // The eight arguments must keep this order: subject, body, sender name, sender
            // address, recipients, attachments, related ids, then the HTML flag.
            request.Add(subject);
            request.Add(body);
            request.Add(senderName);
            request.Add(senderAddress);
            request.Add(recipients);
            request.Add(attachments);
            request.Add(relateTo);
            request.Add(isBodyHtml);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Slot 0 is parsed as a Guid and returned to the caller.
            return MesaUtilsBase.ParseGuid(response[0]);
        }
        #endregion

        #region Generic members: the type's name tells the server which settings or entity is meant
        public T GetServerSettings<T>() where T : class, new()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetServerSettings", RequestType = RequestType.Get });
            // Name gives the simple type name without its namespace, and that string alone tells
            // the server which settings class to load.
            request.Add(typeof(T).Name);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // A null or mismatched slot yields a fresh new T(), so this method never returns null;
            // the new() constraint allows it.
            return response[0] as T ?? new T();
        }

        public T GetObjectSettings<T>(Guid? objectId, params int[] lookupFields) where T : class, new()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetObjectSettings", RequestType = RequestType.Get });
            request.Add(typeof(T).Name);
            request.Add(objectId);
            // The lookup fields go as an array, which is empty when none are given.
            request.Add(lookupFields);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // As with GetServerSettings, the result falls back to a new instance rather than null.
            return response[0] as T ?? new T();
        }

        public void SaveServerSettings<T>(T settingsToSave)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveServerSettings", RequestType = RequestType.Set });
            // T is fixed when the code is compiled, so an object held in a base-typed variable
            // sends the base type's name, not the runtime type's.
            request.Add(typeof(T).Name);
            request.Add(settingsToSave);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public void DeleteEntityById<T>(int entityId) where T : class, IEntityObject
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_DeleteEntityById", RequestType = RequestType.Set });
            // Only the type name and the integer id are sent; nothing is read back from the reply.
            request.Add(typeof(T).Name);
            request.Add(entityId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public T GetEntityById<T>(int entityId, params string[] include) where T : class, IEntityObject
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Get_GetEntityById", RequestType = RequestType.Get });
            request.Add(typeof(T).Name);
            request.Add(entityId);
            // The include names are sent as an array, empty when none are given.
            request.Add(include);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Unlike the settings getters, this returns null when slot 0 is empty or of another
            // type.
            return response[0] as T;
        }

        public T SaveEntity<T>(T entityToSave) where T : class, IEntityObject
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_SaveEntity", RequestType = RequestType.Set });
            request.Add(typeof(T).Name);
            // The name sent comes from the static type T, as in SaveServerSettings.
            request.Add(entityToSave);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The caller gets back the entity object from the reply, not the one it passed in, or
            // null if slot 0 does not hold a T.
            return response[0] as T;
        }

        public T[] AddMultipleEntities<T>(T[] entitiesToAdd, bool checkForExisting = false) where T : class, IEntityObject
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Set_AddMultipleEntities", RequestType = RequestType.Set });
            request.Add(typeof(T).Name);
            request.Add(entitiesToAdd);
            // checkForExisting is sent after the array, defaulting to false.
            request.Add(checkForExisting);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // Slot 0 is read as an array of T by the reply's GetArray.
            return response.GetArray<T>(0);
        }
        #endregion
    }
}
