/*
 * Gathers data for AR and invoice reports and records trust transactions for checks. Most of the
 * work asks _requestManager for fields of an object and copies their display values into report
 * models. AR rows are merged by row id into a dictionary the caller supplies, and each balance is
 * added to the aging buckets that configuration defines. Statement models take their grid columns
 * from _settings, matter fields named in invoice settings, and bill-to details. Those details fall
 * back to the linked client object when the billable object leaves the names, address or phone
 * blank. Saving a check turns it into a transaction, moves the amount to the debit side for a
 * void, and then updates the voided check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Models;
using MesaUtilities;
using MesaUtilities.InvoiceModels;
using MesaUtilities.VendorModels;
using System.Web;
using Newtonsoft.Json.Linq;
using RestSharp;
using Newtonsoft.Json;
using System.Web.UI;


namespace Domain.GalreTec
{

    /*  Begin documentation
     *  Description: The Billing helper contains all the transactions and logic for Billing executions, including invoices, transactions and  checks to Vendors
     *  End Documentation
     */
    public partial class BillingHelper : IBillingHelper
    {

        #region ARReport     

        /// <summary>
        /// Builds one BasicField per configured column, in column order, and returns an empty list
        /// when the column list is null or empty. A column with a FieldId reads from data. A detail
        /// column reads from whichever of the invoice, payment and credit objects carries the
        /// field, so it can add zero to three entries. Any other column reads its ItemType from
        /// data.
        /// </summary>
        public List<BasicField> ParseAdditionalFields(BasicObject data, List<GridColumn> additionalFields, BasicObject invoiceObj, BasicObject paymentObj, BasicObject creditObj)
        {
            var additionalCols = new List<BasicField>();
            if (!additionalFields.CollectionIsNullOrEmpty())
            {
                for (int i = 0; i < additionalFields.Count; i++)
                {
                    var col = additionalFields[i];
                    if (!string.IsNullOrEmpty(col.FieldId))
                    {
                        // DataValue holds the column label rather than data; the value to show
                        // goes in DisplayValue.
                        additionalCols.Add(new BasicField { DataValue = col.Label, DisplayValue = data.GetDisplayValue(col.FieldId), FieldId = col.FieldId });
                    }
                    else if (col.HasDetailFieldId)
                    {
                        // Every entry for a detail column shares one combined id so that the
                        // entries can meet in one report column; invoice "12:34", no payment and
                        // credit "5:6" give "12-34__5-6".
                        var fieldId = FormatARReportDetailColumnDataField(col.InvoiceDetailFieldId, col.PaymentDetailFieldId, col.CreditDetailFieldId);
                        // A source object is used only when it is non-null and already lists the
                        // field, so a missing object or field adds no entry instead of an empty
                        // one.
                        if (!string.IsNullOrEmpty(col.InvoiceDetailFieldId) && invoiceObj != null && invoiceObj.Fields.Any(x => x.FieldId == col.InvoiceDetailFieldId))
                        {
                            additionalCols.Add(new BasicField { DataValue = col.Label, DisplayValue = invoiceObj.GetDisplayValue(col.InvoiceDetailFieldId), FieldId = fieldId });
                        }
                        if (!string.IsNullOrEmpty(col.PaymentDetailFieldId) && paymentObj != null && paymentObj.Fields.Any(x => x.FieldId == col.PaymentDetailFieldId))
                        {
                            additionalCols.Add(new BasicField { DataValue = col.Label, DisplayValue = paymentObj.GetDisplayValue(col.PaymentDetailFieldId), FieldId = fieldId });
                        }
                        if (!string.IsNullOrEmpty(col.CreditDetailFieldId) && creditObj != null && creditObj.Fields.Any(x => x.FieldId == col.CreditDetailFieldId))
                        {
                            additionalCols.Add(new BasicField { DataValue = col.Label, DisplayValue = creditObj.GetDisplayValue(col.CreditDetailFieldId), FieldId = fieldId });
                        }
                    }
                    else
                    {
                        // A column with neither a FieldId nor detail ids falls back to its
                        // ItemType, and the string form of the ItemType also serves as the
                        // FieldId.
                        additionalCols.Add(new BasicField { DataValue = col.Label, DisplayValue = data.GetDisplayValue(col.ItemType), ItemType = col.ItemType, FieldId = col.ItemType.ToString() });
                    }
                }
            }
            return additionalCols;
        }

        /// <summary>
        /// Returns a unique field id from merging up to three different detail field ids.
        /// It does this by replacing the colon used to seperate type and detail id with a dash and concatenating the three ids with underscores. 
        /// The field ids always need to be returned in the same invoice, payment, credit order.
        /// </summary>
        public string FormatARReportDetailColumnDataField(string invoiceDetailFieldId, string paymentDetailFieldId, string creditDetailFieldId)
        {
            // Null and empty ids both become empty strings, so the result always has its two
            // underscores; three empty ids give "__".
            string invoiceId;
            if (string.IsNullOrEmpty(invoiceDetailFieldId))
            {
                invoiceId = string.Empty;
            }
            else
            {
                invoiceId = invoiceDetailFieldId.Replace(":", "-");
            }
            string paymentId;
            if (string.IsNullOrEmpty(paymentDetailFieldId))
            {
                paymentId = string.Empty;
            }
            else
            {
                paymentId = paymentDetailFieldId.Replace(":", "-");
            }
            string creditId;
            if (string.IsNullOrEmpty(creditDetailFieldId))
            {
                creditId = string.Empty;
            }
            else
            {
                creditId = creditDetailFieldId.Replace(":", "-");
            }
            // Replace changes every colon in an id, not only the first; invoice "a:b", payment
            // null and credit "c:d" give "a-b__c-d".
            var fieldId = string.Format("{0}_{1}_{2}", invoiceId, paymentId, creditId);
            return fieldId;
        }

        /// <summary>
        /// Merges report rows into the given dictionary keyed by GetRowId and returns that same
        /// dictionary, changed in place, so calls can add to earlier results. Null rows are
        /// skipped. The first row for a key creates the entry, and later rows add to its fee,
        /// expense and bill totals.
        /// </summary>
        private Dictionary<Guid, ARColumns> ProcessARReportRows(List<ARReportData> reportData, bool showDetails, List<ARReportsConfig.ConfigValue> listOfTags, string viewMode, Dictionary<Guid, ARColumns> rows, bool isClientGridMatterDetailMode)
        {
            foreach (ARReportData row in reportData)
            {
                if (row != null)
                {
                    ARColumns computedRow;
                    if (!rows.TryGetValue(row.GetRowId(showDetails, viewMode, isClientGridMatterDetailMode), out computedRow))
                    {
                        var additionalFields = new List<ARReportAdditionalColumn>();
                        foreach (var configValue in listOfTags)
                        {
                            // Every bucket starts at zero; a null MaxValue leaves the range open
                            // up to int.MaxValue, so a tag with MinValue 91 and no MaxValue takes
                            // every DaysDiff of 91 or more.
                            additionalFields.Add(new ARReportAdditionalColumn { Label = configValue.Label, Value = 0, MinTime = configValue.MinValue, MaxTime = configValue.MaxValue ?? int.MaxValue });
                        }
                        computedRow = new ARColumns(row, additionalFields);
                        rows.Add(row.GetRowId(showDetails, viewMode, isClientGridMatterDetailMode), computedRow);
                    }
                    else
                    {
                        // Later rows with the same key change only these three totals in this
                        // method; the other values stay as the first row set them.
                        computedRow.FeeTotal += row.FeeTotal;
                        computedRow.ExpenseTotal += row.ExpenseTotal;
                        computedRow.BillTotal += row.BillTotal;
                    }
                    // Aging runs for every row, the first included; a row's Balance goes into each
                    // bucket whose inclusive MinTime..MaxTime range holds its DaysDiff, so tags
                    // with overlapping ranges each receive it.
                    foreach (var field in computedRow.AdditionalFields)
                    {
                        if (row.DaysDiff >= field.MinTime && row.DaysDiff <= field.MaxTime)
                        {
                            // A payment lowers the bucket; an invoice balance of 500 and a payment
                            // balance of 200 with the same age leave 300.
                            if (!row.IsPayment)
                            {
                                field.Value += row.Balance;
                            }
                            else
                            {
                                field.Value -= row.Balance;
                            }
                        }
                    }
                }
            }
            return rows;
        }
        #endregion



        /*
         *  Invoice Report
         *  
         *  
         */

        #region Invoice Report
        public void GetFieldsForStatement(ref InvoiceModel model, StatementType statementType, bool isBillableObject = true)
        {

            // Fills the header data of the given statement model: case label, grid columns, matter
            // name and fields, and bill-to contact and address.
            model.CaseLabel = _settings.MainSettings.InvoiceSettings.CaseLabel;

            // Grid columns change only when the settings for this statement type exist; otherwise
            // the model keeps the columns it already had.
            if (statementType == StatementType.TransactionHistory && _settings.TransactioHistoryGridSettings != null)
            {
                model.InvoiceGridSettings.Columns = _settings.TransactioHistoryGridSettings.Columns;
            }
            else if (statementType == StatementType.OpenItems && _settings.OpenItemsGridSettings != null)
            {
                model.InvoiceGridSettings.Columns = _settings.OpenItemsGridSettings.Columns;
            }
            else if (statementType == StatementType.StatementOfAccounts && _settings.StatementOfAccountGridSettings != null)
            {
                model.InvoiceGridSettings.Columns = _settings.StatementOfAccountGridSettings.Columns;
            }
            else if (statementType == StatementType.Invoice && _settings.InvoiceGridSettings != null)
            {
                model.InvoiceGridSettings.Columns = _settings.InvoiceGridSettings.Columns;
            }




            // The list of matter fields to fetch comes from invoice settings, and the request is
            // sent even when that list is empty.
            var fieldsMatterIds = GetAdditionalMatterFieldsForInvoices();


            ObjectListRequest Request = new ObjectListRequest
            {
                ObjectIds = new List<Guid> { model.Case },
                ObjectType = Matter.OBJECT_TYPE,
                FieldIds = fieldsMatterIds
            };
            ObjectListResult result = _requestManager.ObjectListRequest(Request);
            // When the matter lookup returns nothing, Casename and AdditionalFields keep their
            // earlier values and no lookup ids are added.
            if (result != null && !result.Objects.CollectionIsNullOrEmpty())
            {
                var matter = result.Objects[0];
                model.Casename = matter.Name;
                model.AdditionalFields = matter.Fields;
                // Must run after AdditionalFields is set, because it rewrites those field ids and
                // picks the alternate case display from them.
                AddMatterLookupToAdditionalFields(ref model);
            }

            // Bill-to data is read from the case object, with the client as fallback; only these
            // fields go onto the model, while Address3 and Country stay reachable through
            // BillToInfo.
            model.BillToInfo = GetBillToFieldsSettings(model.Case, isBillableObject);
            model.CompanyName = model.BillToInfo.BillToCompanyName;
            model.CustomerName = model.BillToInfo.BillToContactName;
            model.CustomerAddress1 = model.BillToInfo.Address1;
            model.CustomerAddress2 = model.BillToInfo.Address2;
            model.City = model.BillToInfo.City;
            model.State = model.BillToInfo.State;
            model.Zipcode = model.BillToInfo.Zip;
            model.Phone = model.BillToInfo.BillToPhoneNumber;
        }

        /// <summary>
        /// Turns invoice-side field ids that run through the billable-object link into matter field
        /// ids by stripping the link suffix. An empty setting or a link id that is not positive
        /// gives an empty list.
        /// </summary>
        private List<string> GetAdditionalMatterFieldsForInvoices()
        {

            List<string> fieldsMatterIds = new List<string>();

            //Retrieving guids id for matter fields
            var fieldIdsList = Settings.MainSettings.InvoiceSettings.AdditionalFieldIds;
            if (!string.IsNullOrEmpty(fieldIdsList))
            {
                var idMatterType = Settings.MainSettings.InvoiceSettings.InvoiceBillableObjectFieldId;
                if (idMatterType > 0)
                {
                    var fieldIdType = MesaUtilsBase.GetFieldId(ObjectTypes.BillingMemo, idMatterType);

                    // Entries are separated by ';'; an entry that does not end in the link suffix
                    // is ignored.
                    var fieldsIds = fieldIdsList.Split(';');
                    foreach (var fieldId in fieldsIds)
                    {
                        if (fieldId.EndsWith(fieldIdType) && fieldId.Length > fieldIdType.Length)
                        {
                            // Strips the suffix and the single character before it; with a suffix
                            // of length 4, "ABCDEF,WXYZ" (length 11) gives index 11-4-1 = 6, and
                            // Remove(6, 5) leaves "ABCDEF".
                            var index = fieldId.Length - fieldIdType.Length - 1;
                            if (index >= 0)
                            {
                                fieldsMatterIds.Add(fieldId.Remove(index, fieldIdType.Length + 1));
                            }
                        }
                    }


                    // The case alternate display field is fetched from the matter as well when it
                    // runs through the same link, and its suffix is stripped the same way.
                    var caseAlternateDisplayFieldId = Settings.MainSettings.InvoiceSettings.CaseAlternateDisplayFieldId;
                    if (caseAlternateDisplayFieldId.EndsWith(fieldIdType))
                    {
                        fieldsMatterIds.Add(caseAlternateDisplayFieldId.Remove(caseAlternateDisplayFieldId.Length - fieldIdType.Length - 1, fieldIdType.Length + 1));
                    }
                }
            }

            return fieldsMatterIds;
        }

        /// <summary>
        /// Reverses the stripping in GetAdditionalMatterFieldsForInvoices: each matter field id
        /// gets "," plus the link suffix again, so that ids match the invoice-side form kept in
        /// settings. CaseAlternateDisplay is taken from the field that matches that setting.
        /// </summary>
        private void AddMatterLookupToAdditionalFields(ref InvoiceModel model)
        {
            if (model != null && !model.AdditionalFields.CollectionIsNullOrEmpty() && Settings.MainSettings.InvoiceSettings.InvoiceBillableObjectFieldId > 0)
            {
                string fieldIdType = "," + MesaUtilsBase.GetFieldId(ObjectTypes.BillingMemo, Settings.MainSettings.InvoiceSettings.InvoiceBillableObjectFieldId);

                foreach (var field in model.AdditionalFields)
                {
                    // The EndsWith check keeps the suffix from being added twice when the fields
                    // already carry it.
                    if (!field.FieldId.EndsWith(fieldIdType))
                    {
                        field.FieldId += fieldIdType;
                    }

                    // The comparison runs on the suffixed id, after the rewrite above, so a
                    // setting kept in invoice-side form can match.
                    if (MesaUtilsBase.StringsAreEqual(field.FieldId, Settings.MainSettings.InvoiceSettings.CaseAlternateDisplayFieldId))
                    {
                        model.CaseAlternateDisplay = field.DisplayValue;
                    }
                }
            }
        }

        #region GetBillToFieldsSettings
        /// <summary>
        /// This handles getting the BillTo fields for both invoicing client and matter (CBMatter)
        /// </summary>
        /// <param name="isBillableObject">Indicates that the object sent through is a billable object and not the CB Matter</param>
        public BillToFieldsSettings GetBillToFieldsSettings(Guid? objectId, bool isBillableObject)
        {
            BillToFieldsSettings settings = new BillToFieldsSettings();
            settings.defaultedToMatterClientName = false;
            // A null or empty id returns an empty settings object with defaultedToMatterClientName
            // false; the client lookup below also reaches this path when it passes an empty id.
            if (objectId == null || objectId == Guid.Empty)
            {
                return settings;
            }

            Guid guid = objectId.Value;
            int objectType, billContactFieldId, billCompanyFieldId, billToPhoneFieldId, fieldTypeAddress;
            // Stays -1 for CB matters, so no client link field is requested for them.
            int billableObjectClientFieldId = -1;
            if (isBillableObject)
            {
                objectType = ObjectTypes.BillableObject;
                billContactFieldId = BillableObject.BILL_TO_CONTACT_FIELD;
                billCompanyFieldId = BillableObject.BILL_TO_COMPANY_FIELD;
                billToPhoneFieldId = BillableObject.BILL_TO_PHONE_FIELD;
                fieldTypeAddress = BillableObject.BILL_TO_ADDRESS_FIELD;
                billableObjectClientFieldId = Settings.MainSettings.BillableObjectClientField;
            }
            else
            {
                objectType = CBMatter.OBJECT_TYPE;
                billContactFieldId = CBMatter.BILL_TO_CONTACT_FIELD;
                billCompanyFieldId = CBMatter.BILL_TO_COMPANY_FIELD;
                billToPhoneFieldId = CBMatter.BILL_TO_PHONE_FIELD;
                fieldTypeAddress = CBMatter.BILL_TO_ADDRESS_FIELD;
            }

            // Each part of the address is a sub-field of the address line item and gets its own
            // composite field id for the FieldIds list.
            string fieldAddress1 = MesaUtilsBase.GetFieldId(objectType, fieldTypeAddress, (int)LineItemTypes.Address, AddressItem.ADDRESS);
            string fieldAddress2 = MesaUtilsBase.GetFieldId(objectType, fieldTypeAddress, (int)LineItemTypes.Address, AddressItem.ADDRESS2);
            string fieldAddress3 = MesaUtilsBase.GetFieldId(objectType, fieldTypeAddress, (int)LineItemTypes.Address, AddressItem.ADDRESS3);
            string fieldCity = MesaUtilsBase.GetFieldId(objectType, fieldTypeAddress, (int)LineItemTypes.Address, AddressItem.CITY);
            string fieldState = MesaUtilsBase.GetFieldId(objectType, fieldTypeAddress, (int)LineItemTypes.Address, AddressItem.STATE);
            string fieldZip = MesaUtilsBase.GetFieldId(objectType, fieldTypeAddress, (int)LineItemTypes.Address, AddressItem.ZIP);
            string fieldCountry = MesaUtilsBase.GetFieldId(objectType, fieldTypeAddress, (int)LineItemTypes.Address, AddressItem.COUNTRY);

            var requestObject = new ObjectListRequest
            {
                ObjectIds = new List<Guid> { guid },
                ObjectType = objectType,
                Fields = new List<int> { billContactFieldId, billCompanyFieldId, fieldTypeAddress, billToPhoneFieldId},
                FieldIds = new List<string> { fieldAddress1, fieldAddress2, fieldAddress3, fieldCity, fieldState, fieldZip, fieldCountry }
            };

            // The client link field is requested only for billable objects that have a client
            // field configured.
            if (isBillableObject && billableObjectClientFieldId > 0)
            {
                requestObject.Fields.Add(billableObjectClientFieldId);
            }

            ObjectListResult objects = _requestManager.ObjectListRequest(requestObject);
            if (objects != null && !objects.Objects.CollectionIsNullOrEmpty())
            {
                var obj = objects.Objects[0];

                settings.BillToCompanyName = obj.GetDisplayValue(billCompanyFieldId);
                settings.BillToContactName = obj.GetDisplayValue(billContactFieldId);
                settings.Address1 = obj.GetDisplayValue(fieldAddress1);
                settings.Address2 = obj.GetDisplayValue(fieldAddress2);
                settings.Address3 = obj.GetDisplayValue(fieldAddress3);
                settings.City = obj.GetDisplayValue(fieldCity);
                settings.State = obj.GetDisplayValue(fieldState);
                settings.Zip = obj.GetDisplayValue(fieldZip);
                settings.Country = obj.GetDisplayValue(fieldCountry);
                settings.BillToPhoneNumber = obj.GetDisplayValue(billToPhoneFieldId);

                //If the company/names, the address fields or the phone number are not set, use client related to matter
                settings.UseClientSettings = isBillableObject && settings.NamesAreEmpty && settings.AddressIsEmpty && string.IsNullOrEmpty(settings.BillToPhoneNumber);
                // UseClientSettings needs all three groups empty, while this block runs when any
                // one group is empty. Each empty group is then filled on its own from the linked
                // object; with names set and the phone empty, only the phone is copied.
                if (settings.NamesAreEmpty || settings.AddressIsEmpty || string.IsNullOrEmpty(settings.BillToPhoneNumber))
                {
                    // The nested call passes false, so it reads CBMatter bill-to fields of the id
                    // held in the client link field.
                    var clientGuid = MesaUtilsBase.ParseGuid(obj.GetDataValue(billableObjectClientFieldId));
                    var clientSettings = GetBillToFieldsSettings(clientGuid, false);
                    if (settings.NamesAreEmpty)
                    {
                        settings.BillToCompanyName = clientSettings.BillToCompanyName;
                        settings.BillToContactName = clientSettings.BillToContactName;
                    }
                    if (settings.AddressIsEmpty)
                    {
                        settings.Address1 = clientSettings.Address1;
                        settings.Address2 = clientSettings.Address2;
                        settings.Address3 = clientSettings.Address3;
                        settings.Country = clientSettings.Country;
                        settings.City = clientSettings.City;
                        settings.State = clientSettings.State;
                        settings.Zip = clientSettings.Zip;
                    }

                    if (string.IsNullOrEmpty(settings.BillToPhoneNumber))
                    {
                        settings.BillToPhoneNumber = clientSettings.BillToPhoneNumber;
                    }

                    // When neither this object nor the linked one has a name, the display value of
                    // the client link field becomes the contact name, and
                    // defaultedToMatterClientName records this.
                    if (string.IsNullOrEmpty(settings.BillToContactName) && string.IsNullOrEmpty(settings.BillToCompanyName))
                    {
                        settings.BillToContactName = obj.GetDisplayValue(billableObjectClientFieldId); //we preload the name of client in setting
                        settings.defaultedToMatterClientName = true;
                    }
                }

            }

            return settings;
        }
        #endregion

        public ClientAndBillableForPayment GetInvoiceBillableInformation(Guid invoiceId)
        {
            // Returns an empty item when no invoice model is loaded.
            ClientAndBillableForPayment item = new ClientAndBillableForPayment();
            InvoiceViewModel invoiceViewModel = new InvoiceViewModel();
            invoiceViewModel.ParentId = invoiceId;
            invoiceViewModel.ParentType = ObjectTypes.BillingMemo;
            invoiceViewModel.LineItemType = LineItemTypes.InvoiceMemo;
            // Loads the invoice as a billing memo parent with invoice memo lines; the two false
            // flags are passed unchanged to GetInvoiceModel.
            InvoiceModel invoiceModel = GetInvoiceModel(invoiceViewModel, false, false);
            if (invoiceModel != null)
            {
                item.BillableId = invoiceModel.Case;
                item.BillableName = invoiceModel.Casename;
                // A start or end date whose date part is DateTime.MinValue counts as unset and
                // becomes an empty string; other dates use the short date pattern "d" of the
                // current culture.
                item.StartDate = invoiceModel.StartDate.Date == DateTime.MinValue ? "" : invoiceModel.StartDate.ToString("d");
                item.EndDate = invoiceModel.EndDate.Date == DateTime.MinValue ? "" : invoiceModel.EndDate.ToString("d");
                // The client is the bill-to contact only under ContactClientAndMatter; any other
                // setting uses the company.
                if (Settings.MainSettings.PaymentClientType == PaymentClientTypes.ContactClientAndMatter)
                {
                    item.ClientId = invoiceModel.BillToContact;
                    item.ClientName = invoiceModel.CustomerName;
                }
                else
                {
                    item.ClientId = invoiceModel.Company;
                    item.ClientName = invoiceModel.CompanyName;
                }
            }
            return item;
        }




        #endregion


        #region Expenses

        public bool IsSplitBillingEntry(Guid entryId)
        {
            // An entry counts as split billing when its split-of-invoice field parses to a
            // non-empty Guid.
            var splitInvoiceId = MesaUtilsBase.ParseGuid(_requestManager.GetFieldValue(entryId, LineItemTypes.InvoiceMemo, BillingMemo.SPLIT_BILLING_OF_INVOICE));
            return splitInvoiceId != Guid.Empty;
        }

        #endregion

        #region VendorBills

        public VendorBillSettings GetVendorBillSettings()
        {
            // Only the opening date is carried over from the main settings.
            return new VendorBillSettings
            {
                OpeningDate = _settings.MainSettings.OpeningDate
            };
        }

        #endregion

        #region  Transactions
        public bool IsReversalPayment(Guid paymentId)
        {
            // A payment counts as a reversal when its reversal-of field parses to a non-empty
            // Guid.
            var reversedPaymentId = MesaUtilsBase.ParseGuid(_requestManager.GetFieldValue(paymentId, ObjectTypes.Payment, Payment.REV_PYMNT_OF));
            return reversedPaymentId != Guid.Empty;
        }

        #endregion



        #region Checks
        /// <summary>
        /// Creates or updates the trust transaction for a check and, for a void, updates the voided
        /// check afterwards. A failed check of the input sets errorMessage and returns before any
        /// save. onlyValidate is passed to both saves, and checkModel.LinkedObjectId receives the
        /// transaction id.
        /// </summary>
        private void _createTransactionForCheck(CheckObjectModel checkModel, out bool transactionIsNew, out string errorMessage, bool onlyValidate = false, bool isSaveBeforeVoid = false)
        {
            transactionIsNew = false;
            errorMessage = string.Empty;
            Guid? transactionToVoid = null;
            // For a void, the TRANS_ID field read for VoidOf must parse to a non-empty Guid, or
            // the method stops with an error.
            if (checkModel.VoidOf != Guid.Empty)
            {
                transactionToVoid =  MesaUtilsBase.ParseGuid(_requestManager.GetFieldValue(checkModel.VoidOf, ObjectTypes.Transaction, Transaction.TRANS_ID));
                if (!transactionToVoid.HasValue || transactionToVoid.Value == Guid.Empty)
                {
                    errorMessage = $"Voided {_requestManager.GetObjectTypeName(ObjectTypes.Check, false)} does not exist in the system.";
                    return;
                }
            }

            // The payee sets the type: no payee or a trust disbursement request keeps Payment, a
            // vendor gives DisbursementVendor, and any other object type is an error.
            TrustTransactionTypes transType = TrustTransactionTypes.Payment;
            Guid payeeId = MesaUtilsBase.ParseGuid(checkModel.Payee?.Key);
            if (payeeId != Guid.Empty)
            {
                var objType = _requestManager.GetObjectType(payeeId);
                if (objType == ObjectTypes.Vendor)
                {
                    transType = TrustTransactionTypes.DisbursementVendor;

                }
                else if (objType != ObjectTypes.TrustDisbRequest)
                {
                    errorMessage = "Payee has unexpected item type.";
                    return;
                }
            }

            DateTime date = MesaUtilsBase.ParseDate(checkModel.CheckDate);
            decimal? debit = null;
            decimal? credit = checkModel.Amount;
            // A void needs both a voided transaction and a negative amount. The amount then moves
            // to the debit side as a positive value, so -150 becomes debit 150 with no credit, and
            // the type becomes a liability entry. A void with a non-negative amount stays a
            // credit.
            if (transactionToVoid.HasValue && checkModel.Amount < 0)//Void check
            {
                credit = null;
                debit = Math.Abs(checkModel.Amount);
                if (transType == TrustTransactionTypes.DisbursementVendor)
                {
                    transType = TrustTransactionTypes.LiabilityCredit;
                }
                else
                {
                    transType = TrustTransactionTypes.LiabilityDebit;
                }
            }

            string paymentType = MesaUtilsBase.GetEnumDescription(BillingPaymentTypes.Check);

            // When the check already links to a transaction, that transaction is updated; an empty
            // id means a new one is created, and transactionIsNew reports this.
            Guid transactionGuid = MesaUtilsBase.ParseGuid(_requestManager.GetFieldValue(checkModel.CheckGuid, ObjectTypes.Transaction, Transaction.TRANS_ID));
            transactionIsNew = transactionGuid == Guid.Empty;
            string transTypeDescription = MesaUtilsBase.GetEnumDescription(transType);

            var tran = SaveTransaction(transactionGuid,
                                       transTypeDescription,
                                       checkModel.MatterId,
                                       null,
                                       date,
                                       debit,
                                       credit,
                                       paymentType,
                                       payeeId,
                                       checkModel.Memo,
                                       checkModel.Payee?.Value,
                                       null,
                                       null,
                                       checkModel.TrustId,
                                       null,
                                       checkModel.AccountId,
                                       "",
                                       null,
                                       false,
                                       false,
                                       onlyValidate,
                                       transactionToVoid,
                                       isSaveBeforeVoid);
            // The saved id is read back so that a newly created transaction's id reaches the check
            // model.
            transactionGuid = MesaUtilsBase.ParseGuid(tran.ID);

            checkModel.LinkedObjectId = transactionGuid;

            // The voided check gets field 3541 set to "true" and its reversal link pointed at this
            // transaction.
            if (transactionToVoid.HasValue)// Update transaction of check voided
            {
                var transactionVoid = new List<CBKeyValuePair>();
                transactionVoid.Add(new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId(ObjectTypes.Check, 3541), Value = "true" });
                transactionVoid.Add(new CBKeyValuePair { Key = MesaUtilsBase.GetFieldId(ObjectTypes.Check, Payment.REV_PYMNT_OF), Value = transactionGuid.ToString() });
                _requestManager.SaveObject(transactionToVoid.Value, ObjectTypes.Check, transactionVoid.ToArray(), onlyValidate, false);
            }
        }

        #endregion


    }
}
