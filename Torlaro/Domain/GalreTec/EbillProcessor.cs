using MesaUtilities;
using MesaUtilities.InvoiceModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Domain.GalreTec{
    /// <summary>
    /// Settings for e-billing component.
    /// </summary>
    [Serializable()]
    public class EBillSettingsModel
    {
        public string Extension { get; set; }
        public Dictionary<string, EBillSettingsValueView> SettingsValues { get; set; }
        public List<string> TorlaroSettingKeys { get; set; }
        public HashSet<string> InvoiceFields { get; set; }
        public HashSet<string> BillingEntryFields { get; set; }
        public EBillSettingsModel()
        {
            SettingsValues = new Dictionary<string, EBillSettingsValueView>();
            InvoiceFields = new HashSet<string>();
            BillingEntryFields = new HashSet<string>();
        }
        /// <summary>
        /// Returns null rather than an empty array when no billing entry fields were gathered, and
        /// that null is passed straight to GetModelDetails.
        /// </summary>
        public MesaUtilities.GridColumn[] BillingEntryFieldColumns
        {
            get
            {
                if (MesaUtils.CollectionIsNullOrEmpty(BillingEntryFields))
                {
                    return null;
                }

                return BillingEntryFields.Select(f => new MesaUtilities.GridColumn()
                {
                    FieldId = f
                }).ToArray();
            }
        }
        public MesaUtilities.GridColumn[] InvoiceFieldColumns
        {
            get
            {
                if (MesaUtils.CollectionIsNullOrEmpty(InvoiceFields))
                {
                    return null;
                }

                return InvoiceFields.Select(f => new MesaUtilities.GridColumn()
                {
                    FieldId = f
                }).ToArray();
            }
        }
    }
    /// <summary>
    /// Base for every e-billing format. Callers build an instance through GetProcessor so that
    /// InitializeSettings has filled SettingsModel before any GenerateEBill overload runs.
    /// </summary>
    public abstract class EbillProcessor
    {
        #region Member Variables
        protected bool SkipValidation { get; set; }
        /// <summary>
        /// Holds the additional fields of each child invoice of a consolidated bill, keyed by child
        /// invoice id. Entries are added and never cleared, so the same child id seen a second time
        /// on one instance makes Add throw.
        /// </summary>
        protected Dictionary<Guid, List<BasicField>> AdditionalFieldsDict { get; set; } = new Dictionary<Guid, List<BasicField>>();
        protected EBillSettingsModel SettingsModel { get; set; }
        protected MesaUtilities.InvoiceModels.InvoiceModel InvoiceData { get; set; }
        protected List<InvoiceModel> MultiInvoiceData { get; set; }
        protected BasicObject MatterData { get; set; }
        protected BasicObject ClientData { get; set; }
        protected ICBRestRequestManager RequestManager { get; }
        #endregion

        protected EbillProcessor(ICBRestRequestManager requestManager)
        {
            RequestManager = requestManager;
        }

        #region EBILL Properties

        protected abstract IEnumerable<EBillSettingsValueView> AllKeys { get; }
        /// <summary>
        /// This returns back the default format string for our EBillSettingsValueView value
        /// </summary>
        /// <param name="dataType"> This is the data type of the value e.g "System.Bool" or "System.String" we use this to know what default format to use.</param>
        /// <returns>Returns back the default format string.</returns>
        protected abstract string GetDefaultFormat(string dataType);
        #endregion

        #region EBILL implementation

        /// <summary>
        /// Filename to be used when downloading exported file.
        /// </summary>
        private string GetFileName()
        {
            string extension = "txt";
            if (SettingsModel != null && !string.IsNullOrEmpty(SettingsModel.Extension))
            {
                extension = SettingsModel.Extension.TrimStart('.');
            }

            // With the old-style setting on, the invoice name is skipped and the name is built
            // from the invoice number.
            bool useOldStyleName = RequestManager.GetServerSettingBool("EBilling_OldStyleName");
            string fileName = "InvoiceExport";
            if (InvoiceData != null && !string.IsNullOrEmpty(InvoiceData.InvoiceName) && !useOldStyleName)
            {
                fileName = InvoiceData.InvoiceName;
            }
            else if (InvoiceData != null && !string.IsNullOrEmpty(InvoiceData.InvoiceNumber))
            {
                // For example, invoice number 1042 gives "Invoice1042".
                fileName = "Invoice" + InvoiceData.InvoiceNumber;
            }

            // Remove invalid windows file characters
            var invalidWindowsFileNameChars = Path.GetInvalidFileNameChars();
            // Each character that Windows does not allow in a file name becomes "_", so "A/B"
            // turns into "A_B".
            foreach (var invalidChar in invalidWindowsFileNameChars)
            {
                // Replace with underscore
                fileName = fileName.Replace(invalidChar.ToString(), "_");
            }

            // For example, "Invoice1042" with extension ".csv" gives "Invoice1042.csv", because
            // the leading dot is trimmed first.
            return string.Format("{0}.{1}", fileName, extension);
        }

        /// <summary>
        /// Filename to be used when downloading exported consolidated invoice.
        /// </summary>
        private string GetConsolidateFileName(Guid consolidatedBillId)
        {
            // Reads the same consolidated bill name field that GetConsolidatedInvoiceData uses for
            // InvoiceName.
            string invoiceName = MesaUtilities.MesaUtils.ParseString(RequestManager.GetFieldValue(consolidatedBillId, 69, 6901));

            string extension = "txt";
            if (SettingsModel != null && !string.IsNullOrEmpty(SettingsModel.Extension))
            {
                extension = SettingsModel.Extension.TrimStart('.');
            }

            bool useOldStyleName = RequestManager.GetServerSettingBool("EBilling_OldStyleName");
            string fileName = "ConsolidatedBillExport";
            if (!string.IsNullOrEmpty(invoiceName) && !useOldStyleName)
            {
                fileName = invoiceName;
            }
            else if (!string.IsNullOrEmpty(invoiceName))
            {
                fileName = "ConsolidatedBill" + invoiceName;
            }

            // Remove invalid windows file characters
            var invalidWindowsFileNameChars = Path.GetInvalidFileNameChars();
            foreach (var invalidChar in invalidWindowsFileNameChars)
            {
                // Replace with underscore
                fileName = fileName.Replace(invalidChar.ToString(), "_");
            }

            return string.Format("{0}.{1}", fileName, extension);
        }

        #region Public methods

        /// <summary>
        /// The settings row is read twice, once inside GetProcessor and once here for the format. A
        /// null row or an unsupported format makes the lookup return null, and the next line then
        /// throws.
        /// </summary>
        public static EBillResult GenerateEBill(ICBRestRequestManager requestManager, int eBillSettingsId, Guid invoiceId, bool skipValidation = false)
        {
            var proc = GetProcessor(requestManager, eBillSettingsId);
            var settings = requestManager.GetEntityById<EBillSetting>(eBillSettingsId);
            return proc.GenerateEBill(invoiceId, skipValidation, settings.Format.ToString());
        }
        /// <summary>
        /// Returns an EbillProcessor based on the EbillSetting.format that was passed.
        /// </summary>
        /// <param name="requestManager">requestManager that is passed in gets passed into the constructors for the EBillProcessors, it's important that we pass in the right request manager.</param>
        /// <param name="eBillSettingsId">This is what's used to determine what format we are going to return. We look it up against the db later.</param>
        /// <returns></returns>
        public static EbillProcessor GetProcessor(ICBRestRequestManager requestManager, int eBillSettingsId)
        {
            // Get the settings object from the db.
            var setting = requestManager.GetEntityById<EBillSetting>(eBillSettingsId);
            if (setting == null)
                return null;

            EbillProcessor proc;

            // Make the correct processor constructor based on the format avalible to us from the settings.
            switch (setting.Format)
            {
                case EBillFormats.LEDES_98B_UTBMS:
                case EBillFormats.LEDES_98B_UTBMS_TIMEKEEPER:
                    // The four flags choose the 1998B variant; their order matches the EXPENSE,
                    // SUPACT, REFNO and WORKCODE cases further down. The plain and TIMEKEEPER
                    // formats both pass all false.
                    proc = new Ledes1998BProcessor(requestManager, false, false, false, false);
                    break;
                case EBillFormats.LEDES_98B_UTBMS_SUPACT:
                    proc = new Ledes1998BProcessor(requestManager, false, true, false, false);
                    break;
                case EBillFormats.LEDES_98B_UTBMS_REFNO:
                    proc = new Ledes1998BProcessor(requestManager, false, false, true, false);
                    break;
                case EBillFormats.LEDES_98BI:
                    proc = new Ledes98BIProcessor(requestManager);
                    break;
                case EBillFormats.LSS:
                    proc = new LssProcessor(requestManager);
                    break;
                case (EBillFormats.LEDES_2000):
                    proc = new Ledes2000Processor(requestManager);
                    break;
                case (EBillFormats.LEDES_20_CAPITALS):
                    proc = new Ledes2dot0Processor(requestManager, false);
                    break;
                case (EBillFormats.LEDES_20_CAPITALS_ADDENDUM):
                    proc = new Ledes2dot0Processor(requestManager, true);
                    break;
                case (EBillFormats.LEDES_98B_UTBMS_EXPENSE):
                    proc = new Ledes1998BProcessor(requestManager, true, false, false, false);
                    break;
                case (EBillFormats.LEDES_98B_UTBMS_WORKCODE):
                    proc = new Ledes1998BProcessor(requestManager, false, false, false, true);
                    break;
                // Unknown formats return null, not a processor.
                default:
                    return null;
            }

            // Set the settings model to the correct values from the setting.
            proc.InitializeSettings(setting);

            return proc;
        }

        /// <summary>
        /// Generate EBilling file for a given invoice (does conversion).
        /// </summary>
        /// <param name="invoiceId">Invoice Id to export.</param>
        public EBillResult GenerateEBill(Guid invoiceId, bool skipValidation = false, string eBillFormat = null)
        {
            try
            {
                // A type 69 id is sent to the consolidated path before the empty id check, so
                // consolidated bills never reach that check.
                if (RequestManager.GetObjectType(invoiceId) == 69)
                {
                    return GenerateConsolidatedEBill(invoiceId, skipValidation);
                }
                else if (invoiceId == Guid.Empty)
                {
                    throw new Exception("No Invoice ID was specified");
                }

                // The flag is set on the instance and stays in place for later calls on the same
                // processor.
                SkipValidation = skipValidation;

                // Load invoices by id and parse out
                InvoiceData = RequestManager.GetModelDetails(invoiceId, null, SettingsModel.BillingEntryFieldColumns, SettingsModel.InvoiceFieldColumns, false, false, false, eBillFormat);
                // Only use those line items that are not hidden
                // This logic can't be moved in BLL cause otherwise we won't be sending full information to Invoice When client by the generate button
                InvoiceData.LineItems = InvoiceData.LineItems.Where(a => !a.HideFromInvoice).ToList();


                // The tax item field is fetched with its own object list request and put onto
                // InvoiceData.TaxItem; when nothing comes back, TaxItem keeps the value it already
                // had.
                string taxItemFieldId = 30101.ToString();
                var objectFields = new List<int>() { 30101 };
                var fieldIds = new List<string>() { taxItemFieldId };

                ObjectListRequest objReq = new ObjectListRequest()
                {
                    ObjectIds = new List<Guid>() {
                    invoiceId
                },
                    ObjectType = 30,
                    Fields = objectFields,
                    FieldIds = fieldIds
                };
                ObjectListResult objRes = RequestManager.ObjectListRequest(objReq);
                if (objRes != null && !MesaUtils.CollectionIsNullOrEmpty(objRes.Objects))
                {
                    BasicObject objResult = objRes.Objects[0];
                    InvoiceData.TaxItem = MesaUtils.ParseGuid(objResult.GetDataValue(30101));
                }

                // Get invoice Matter info

                ObjectListRequest matterObjReq = new ObjectListRequest()
                {
                    ObjectIds = new List<Guid>()
                {
                    InvoiceData.Case
                },
                    ObjectType = 1001,
                    Fields = new List<int>()
                {
                    1112,
                    1114
                }
                };
                // MatterData is only overwritten when the matter query returns something, so a
                // value left from an earlier call on this instance can survive.
                ObjectListResult matterObjResult = RequestManager.ObjectListRequest(matterObjReq);
                if (matterObjResult != null && !MesaUtils.CollectionIsNullOrEmpty(matterObjResult.Objects))
                {
                    MatterData = matterObjResult.Objects[0];

                    // Client details are loaded only when the matter has one of these two flags
                    // set; if neither is set, ClientData is left as it was.
                    if (MesaUtils.ParseBoolean(MatterData.GetDataValue(1114))
                        || MesaUtils.ParseBoolean(MatterData.GetDataValue(1112)))
                    {
                        // Get the Related Client of the matter
                        NameGuidType relatedClient = RequestManager.GetClientFromMatterId(InvoiceData.Case);
                        if (relatedClient != null && relatedClient.GuidId != Guid.Empty)
                        {
                            ObjectListRequest clientObjReq = new ObjectListRequest()
                            {
                                ObjectIds = new List<Guid>()
                            {
                                relatedClient.GuidId
                            },
                                ObjectType = 3,
                                Fields = new List<int>()
                            {
                                3643,
                                3647,
                                3648,
                                3649,
                                3650,
                                3651,
                                3652,
                                3653
                            }
                            };
                            ObjectListResult clientObjResult = RequestManager.ObjectListRequest(clientObjReq);
                            if (clientObjResult != null && !MesaUtils.CollectionIsNullOrEmpty(clientObjResult.Objects))
                            {
                                ClientData = clientObjResult.Objects[0];
                            }
                        }
                    }
                }

                // Data members must be filled before this call, because the format subclass reads
                // InvoiceData, MatterData and ClientData.
                var result = GenerateEBill();
                if (result != null)
                {
                    result.FileName = GetFileName();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Every failure is returned as an invalid result carrying the full exception text,
                // so callers check IsValid and do not catch.
                return new EBillResult()
                {
                    GeneralErrorMessage = ex.ToString(),
                    IsValid = false
                };
            }
        }
        /// <summary>
        /// Get invoice data to be exported for Consolidated Invoice.
        /// </summary>
        /// <param name="consolidatedBillId"></param>
        /// <returns></returns>
        private InvoiceModel GetConsolidatedInvoiceData(Guid consolidatedBillId)
        {
            // Get Consolidated invoice utbms object
            var consolidatedBillData = RequestManager.GetConsolidatedBillData(consolidatedBillId);

            // The consolidated model comes from the bill header; the line items of all children
            // are added to it below.
            var newInvModel = new InvoiceModel
            {
                IsConsolidatedBill = true,
                InvoiceId = consolidatedBillId,
                Company = consolidatedBillData.ClientId,
                AdditionalFields = new List<BasicField>(),
                LineItems = new List<LineItemModel>(),
                InvoiceName = MesaUtils.ParseString(RequestManager.GetFieldValue(consolidatedBillId, 69, 6901)),
                IssueDate = MesaUtils.ParseString(consolidatedBillData.IssueDate)
            };

            foreach (var childInvoiceId in consolidatedBillData.ChildInvoiceIds)
            {
                // Unlike the single invoice path, no eBillFormat is passed here.
                var invoiceModel = RequestManager.GetModelDetails(childInvoiceId, null, SettingsModel.BillingEntryFieldColumns, SettingsModel.InvoiceFieldColumns, false, false, false);

                // Add line items of all child invoices.
                newInvModel.LineItems.AddRange(invoiceModel.LineItems.Where(a => !a.HideFromInvoice).ToList());

                // For each child invoice, replace Invoice Name / Invoice Total fields 
                var nameField = invoiceModel.AdditionalFields.FirstOrDefault(x => x.FieldId == MesaUtils.GetFieldId(30, 3001));
                if (nameField != null)
                {
                    // Each child's name and total fields are replaced with the consolidated bill's
                    // values, so every child reports the bill as a whole.
                    nameField.DisplayValue = newInvModel.InvoiceName;
                    nameField.DataValue = newInvModel.InvoiceName;
                }

                var invoiceTotalField = invoiceModel.AdditionalFields.FirstOrDefault(x => x.FieldId == MesaUtils.GetFieldId(30, 3054));
                if (invoiceTotalField != null)
                {
                    invoiceTotalField.DisplayValue = MesaUtils.ParseString(consolidatedBillData.Amount);
                    invoiceTotalField.DataValue = MesaUtils.ParseString(consolidatedBillData.Amount);
                }

                // Throws if a child invoice id turns up twice, either within this bill or across
                // earlier calls on this instance.
                AdditionalFieldsDict.Add(childInvoiceId, invoiceModel.AdditionalFields);
            }

            return newInvModel;
        }
        /// <summary>
        /// This generates the consolidated bill, It's directly related to GenerateEbill but is set up to handle plumbing for consolidated bills.
        /// </summary>
        /// <param name="consolidatedBillId"></param>
        /// <returns></returns>
        public EBillResult GenerateConsolidatedEBill(Guid consolidatedBillId, bool skipValidation = false)
        {
            try
            {
                SkipValidation = skipValidation;

                // MatterData and ClientData are not loaded on this path, so whatever values they
                // already hold go into generation.
                InvoiceData = GetConsolidatedInvoiceData(consolidatedBillId);

                var result = GenerateEBill();
                if (result != null)
                {
                    result.FileName = GetConsolidateFileName(consolidatedBillId);
                }
                return result;
            }
            catch (Exception ex)
            {
                return new EBillResult()
                {
                    GeneralErrorMessage = ex.ToString(),
                    IsValid = false
                };
            }
        }
        /// <summary>
        /// This is the main function, this gets called. It then calls the generateEbill method for the specific EBillProcessor that we have generated using the GetProccessor factory method.
        /// </summary>
        /// <param name="invoiceIds"></param>
        /// <param name="skipValidation"></param>
        /// <returns></returns>
        public EBillResult GenerateEBill(List<Guid> invoiceIds, string progressFileName, bool skipValidation = false)
        {
            try
            {
                if (MesaUtils.CollectionIsNullOrEmpty(invoiceIds))
                {
                    throw new Exception("No Invoice IDs were provided");
                }
                SkipValidation = skipValidation;
                // A null InvoiceData tells the format code to use MultiInvoiceData. Because of
                // that, GetFileName falls back to "InvoiceExport".
                InvoiceData = null;
                MultiInvoiceData = new List<InvoiceModel>();

                // Start at one, because when the file is 0, this indicates that the progress file does not yet exist for validation
                // We want to know about a file that exists but has a 0 count
                int currentInvoiceIndex = 1;

                foreach (var eachInvoiceId in invoiceIds)
                {
                    try
                    {
                        // Update the number of objects that are processed for validation
                        using (FileStream x = File.OpenWrite(progressFileName))
                        {
                            // OpenWrite does not truncate the file, so a shorter count written
                            // over a longer one leaves the old trailing digits. Errors writing
                            // progress are swallowed so they cannot stop the export.
                            if (x.CanWrite)
                            {
                                // Writes the number of invoices already finished, so the first
                                // write is "0" for a file that exists but has nothing done yet.
                                byte[] current = Encoding.ASCII.GetBytes((currentInvoiceIndex - 1).ToString());
                                x.Write(current, 0, current.Length);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                    if (RequestManager.GetObjectType(eachInvoiceId) == 69)
                    {
                        // Add to our list of models from Consolidated bills
                        MultiInvoiceData.Add(GetConsolidatedInvoiceData(eachInvoiceId));
                        currentInvoiceIndex++;
                    }
                    else
                    {
                        var invoiceModel = RequestManager.GetModelDetails(eachInvoiceId, null, SettingsModel.BillingEntryFieldColumns, SettingsModel.InvoiceFieldColumns, false, false, false);
                        invoiceModel.LineItems = invoiceModel.LineItems.Where(a => !a.HideFromInvoice).ToList();
                        MultiInvoiceData.Add(invoiceModel);
                        currentInvoiceIndex++;
                    }
                }

                var result = GenerateEBill();
                if (result != null)
                {
                    result.FileName = GetFileName();
                }
                return result;
            }
            catch (Exception ex)
            {
                return new EBillResult()
                {
                    GeneralErrorMessage = ex.ToString(),
                    IsValid = false
                };
            }
        }
        /// <summary>
        /// This function gets called when we create the EbillProcessor, it's used to set the settings of the EbillProcessor.
        /// </summary>
        /// <param name="settings"> This object has all of the settings of the EBillProcessor, we use its values to initialize the correct EbillProcessor with the right settings.</param>
        protected void InitializeSettings(EBillSetting settings)
        {
            // Resets SettingsModel to the format's defaults every time, so a null settings row
            // still leaves a usable model with the default extension.
            ResetSettingsModel();

            if (settings == null)
                return;

            SettingsModel.Extension = settings.Extension;

            MergeSettings(settings.Settings);
        }
        /// <summary>
        /// This function gets called when we intiaize ther ebill processor and it sets the values of our local EbillSettingsModel variavle.
        /// </summary>
        private void ResetSettingsModel()
        {
            SettingsModel = new EBillSettingsModel();

            // Each key is cloned so that merging changes this processor's copy and not the shared
            // default from AllKeys. A duplicate key in AllKeys makes Add throw.
            foreach (var baseKeySetting in AllKeys)
            {
                // Copy the key to a new settings value object
                // Set the default format for the EBillSetttingsVallue variable.
                var settingValue = baseKeySetting.Clone();
                settingValue.FormatString = GetDefaultFormat(baseKeySetting.DataType);
                SettingsModel.SettingsValues.Add(settingValue.Key, settingValue);
            }
        }
        /// <summary>
        /// This function merges our settings passed by the EBillSetting.Settings variable to our local Settings Variable.
        /// </summary>
        /// <param name="settings">This is the values that we pass to this function and merge with our EbillSettingsModel(locally initialised SettingsModel object) EbillSettingsValueView object.</param>
        private void MergeSettings(List<EbillSettingsValue> settings)
        {
            if (MesaUtils.CollectionIsNullOrEmpty(settings))
            {
                return;
            }
            foreach (var setting in settings)
            {
                // Keys that this format does not define are ignored.
                if (setting != null && SettingsModel.SettingsValues.ContainsKey(setting.Key))
                {
                    var settingValue = SettingsModel.SettingsValues[setting.Key];
                    settingValue.Merge(setting);

                    // If CBKey is set, then get corresponding value from Torlaro
                    if (!string.IsNullOrEmpty(setting.TorlaroSettingKey))
                    {
                        // A server setting key takes priority over the field mapping; that value
                        // becomes the text value and the field is not collected.
                        settingValue.TextValue = RequestManager.GetServerSetting(setting.TorlaroSettingKey);
                    }
                    // Otherwise, if we have an object type and field Id specified, it may be an Invoice/Billing Entry field
                    // We need to gather these to include in the exported model from the Backgroundtasker
                    else if (settingValue.ObjectType > 0 && !string.IsNullOrEmpty(settingValue.FieldId))
                    {
                        // Only invoice (30) and billing entry (32) fields are collected; these
                        // sets become the extra columns requested with each invoice model.
                        switch (settingValue.ObjectType)
                        {
                            case 30:
                                SettingsModel.InvoiceFields.Add(settingValue.FieldId);
                                break;
                            case 32:
                                SettingsModel.BillingEntryFields.Add(settingValue.FieldId);
                                break;
                        }
                    }
                }
            }
        }
        protected string GetInvoiceValueBySettingKey(string settingKey)
        {
            if (SettingsModel == null)
            {
                return "";
            }
            EBillSettingsValueView setting;
            if (!SettingsModel.SettingsValues.TryGetValue(settingKey, out setting))
            {
                return "";
            }
            string value = "";
            // A fixed text value wins over the invoice field value. An unknown key, or no value,
            // gives an empty string, never null, unless the field's display value is itself null.
            if (!string.IsNullOrEmpty(setting.TextValue))
            {
                value = setting.TextValue;
            }
            else if (!string.IsNullOrEmpty(setting.FieldId) && !MesaUtils.CollectionIsNullOrEmpty(InvoiceData.AdditionalFields))
            {
                var field = InvoiceData.AdditionalFields.Find(f => f.FieldId == setting.FieldId);
                if (field != null)
                {
                    value = field.DisplayValue;
                }
            }

            return value;
        }
        /// <summary>
        /// Unlike GetInvoiceValueBySettingKey, this ignores TextValue and always reads the raw data
        /// value of the mapped invoice field.
        /// </summary>
        protected string GetDataValueBySettingKey(string settingKey)
        {
            if (SettingsModel == null)
            {
                return "";
            }
            EBillSettingsValueView setting;
            if (!SettingsModel.SettingsValues.TryGetValue(settingKey, out setting))
            {
                return "";
            }
            string value = "";

            if (!string.IsNullOrEmpty(setting.FieldId) && !MesaUtils.CollectionIsNullOrEmpty(InvoiceData.AdditionalFields))
            {
                var field = InvoiceData.AdditionalFields.Find(f => f.FieldId == setting.FieldId);
                if (field != null)
                {
                    value = field.DataValue;
                }
            }

            return value;
        }

        #endregion
        /// <summary>
        /// Implemented by each format to write the file from the data loaded above. A null result
        /// is returned to the caller unchanged, with no file name set.
        /// </summary>
        protected abstract EBillResult GenerateEBill();

        #endregion
    }
}
