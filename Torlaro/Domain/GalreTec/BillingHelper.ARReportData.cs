/*
 * Builds billing output: the pay-button state and payment options for a consolidated bill, a
 * matter's statement of account, check wording for an amount, currency names and symbols, a
 * matter's default trust account, and paged aged AR report rows. Every method reads data and
 * server settings through the shared `_requestManager`. For the AR report, GetARReportRows steps
 * through pages and calls GetARReportData once per page. That method runs a page-rows request and
 * a field-info request in parallel, waits for both, and may fetch detail objects. It then builds
 * rows and writes a limited number of log entries. Each page's rows are merged into one dictionary
 * keyed by Guid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Mesa;
using MesaUtilities;
using MesaUtilities.InvoiceModels;
using Models;

namespace Domain.GalreTec
{
    public partial class BillingHelper : IBillingHelper
    {


        /// <summary>
        /// Fills `model.ShowPaymentButton` and appends to `model.BillPaymentOptions`, which is not
        /// cleared first. The button starts from the processor settings, and each later check can
        /// only switch it off: the allocation loop runs only while it is still true and stops at
        /// the first false.
        /// </summary>
        public void PrepareModelConsolidatedBillPayOptions(ConsolidatedBillPrintModel model)
        {
            // With a null or empty invoice list the button is hidden and no payment options are
            // added at all.
            if (MesaUtilsBase.CollectionIsNullOrEmpty(model.Invoices))
            {
                model.ShowPaymentButton = false;
                return;
            }

            var usePrebills = _requestManager.GetServerSettingBool(MesaSysSettingsKeys.UsePrebills);
            var optionName = "Outstanding Balance";
            // Starting value: shown only when the processor is active and set to show the pay
            // button by default.
            model.ShowPaymentButton = model.PaymentProcessor.Active && model.PaymentProcessor.GeneralSettings.PayButtonByDefault;

            // `&&` binds tighter than `||`. The button hides when a trust replenishment is due and
            // the account is not disbursement-only, or when prebills are on and the bill or any of
            // its invoices is unposted.
            if (model.TotalTrustReplenishment > decimal.Zero &&
                !model.PaymentProcessor.AccountType.HasFlag(PaymentProcessorAccountType.DisbursementOnlyAccount) ||
                (usePrebills && (model.Invoices.Any(i => !i.IsPosted) || !model.IsPosted)))
                model.ShowPaymentButton = false;

            if (model.ShowPaymentButton)
            {
                // The settings are read for this invoice id. With first-payment mode on for
                // consolidated bills, any non-zero tax hides the button.
                var moduleSettings = _requestManager.GetObjectSettings<PaymentProcessorSettings>(model.InvoiceId, 6908);
                if (moduleSettings.GeneralSettings.DoConsolidatedBillTypeFirstPayments && model.TotalTax != 0)
                    model.ShowPaymentButton = false;
            }

            if (model.ShowPaymentButton)
            {
                string ex;
                // Every invoice must pass allocation validation. The first failure leaves the
                // button false and ends the loop.
                foreach (var invoice in model.Invoices)
                {
                    model.ShowPaymentButton = _requestManager.ValidateInvoiceForAllocation(invoice.InvoiceId, out ex);
                    if (!model.ShowPaymentButton) break;
                }
            }

            // `maxAmount` becomes the cap for the full and "Other" options. `currentBillBalance`
            // stays null when no AR balance is fetched (PayPartially mode, or no invoice has a
            // case), and that null later lets Current Charges be offered.
            var maxAmount = default(decimal);
            decimal? currentBillBalance = null;
            var currentChargeAmount = default(decimal);

            if (model.Invoices.Any(i => i.TrustAccounts.Count() > 0))
            {
                // ReSharper disable once UnusedVariable
                var matterTrustScreen = model.Invoices.Sum(i => i.TrustAccounts.Where(x => !x.IsRetainer && x.TrustReplenishmentRequired > 0).Count());
            }

            if (model.Invoices.Any(i => i.TrustAccounts.Count() > 0))
            {
                // ReSharper disable once UnusedVariable
                var matterRetainerScreen = model.Invoices.Sum(i => i.TrustAccounts.Where(x => x.IsRetainer && x.TrustReplenishmentRequired > 0).Count());
            }

            // Logic for setting Balance Due & payment options for payment portal
            if (model.PaymentProcessor.GeneralSettings.SelectedOptions != PaymentOptions.PayPartially)
            {
                // Only positive AR balances go into `currentChargeAmount`. A non-positive balance
                // is skipped when trust replenishment is due, otherwise it is added even if
                // negative. Example: A has balance 300 and no trust, so +300. B has balance -50
                // and trust 100, so +100. C has balance -20 and no trust, so -20. That gives
                // maxAmount 380 and currentChargeAmount 300.
                foreach (var invoiceModel in model.Invoices)
                {
                    // Invoices with an empty case are skipped and leave `currentBillBalance` and
                    // both totals unchanged.
                    if (invoiceModel.Case == Guid.Empty) continue;

                    currentBillBalance = _requestManager.GetBillableArBalance(invoiceModel.Case);
                    if (currentBillBalance.Value > decimal.Zero)
                    {
                        currentChargeAmount += currentBillBalance.Value;
                    }

                    if (invoiceModel.TotalTrustReplenishmentRequired > decimal.Zero)
                    {
                        maxAmount += currentBillBalance > decimal.Zero ? currentBillBalance.Value + invoiceModel.TotalTrustReplenishmentRequired : invoiceModel.TotalTrustReplenishmentRequired;
                    }
                    else
                    {
                        maxAmount += currentBillBalance.Value;
                    }

                    if (invoiceModel.TotalRetainerReplenishmentRequired > decimal.Zero)
                    {
                        maxAmount += invoiceModel.TotalRetainerReplenishmentRequired;
                    }
                }
            }
            else
            {
                // In PayPartially mode the cap is the plain sum of invoice balances. No AR balance
                // is fetched, so `currentBillBalance` stays null.
                maxAmount = model.Invoices.Sum(i => i.Balance);
            }

            // The full-payment label becomes "Amount Due" whenever the bill has any positive trust
            // or retainer replenishment.
            if (model.TotalTrustReplenishment > decimal.Zero || model.TotalRetainerReplenishment > decimal.Zero)
                optionName = "Amount Due";

            // When `maxAmount` is zero or negative, no option is added here or in the fallback
            // below, so the list gets nothing from this call.
            if (maxAmount > decimal.Zero)
            {
                // Allow user to be able to select Outstanding balance as an option.
                if (model.PaymentProcessor.GeneralSettings.OutstandingBalance)
                {
                    model.BillPaymentOptions.Add(new BillPaymentOption
                    {
                        Option = PaymentOptions.PayInFull,
                        Name = optionName,
                        MaxAmount = maxAmount
                    });
                }

                // Allow user to be able to select Current Charges as an option.
                if (model.PaymentProcessor.GeneralSettings.CurrentCharges)
                {
                    // Current Charges is offered when no AR balance was fetched, or when current
                    // charges are positive. Its cap is the sum of invoice balances, not
                    // `maxAmount`.
                    if ((currentBillBalance == null) || (currentChargeAmount > decimal.Zero))
                    {
                        model.BillPaymentOptions.Add(new BillPaymentOption
                        {
                            Option = PaymentOptions.PayPartially,
                            Name = "Current Charges",
                            CurrentBillOnly = true,
                            MaxAmount = model.Invoices.Sum(i => i.Balance)
                        });
                    }
                }

                // Allow user to be able to select other amount
                if (model.PaymentProcessor.GeneralSettings.OtherAmount && maxAmount > decimal.Zero)
                {
                    model.BillPaymentOptions.Add(new BillPaymentOption
                    {
                        Option = PaymentOptions.OtherAmount,
                        Name = "Other",
                        MaxAmount = maxAmount
                    });
                }
            }

            // Handle the case where nothing else is selected, always default to Balance Due
            // If there's a trust replenishment greater than zero, Amount Due will be the option
            if (MesaUtilsBase.CollectionIsNullOrEmpty(model.BillPaymentOptions) && maxAmount > decimal.Zero)
            {
                // The fallback runs when settings enabled no option or Current Charges was
                // skipped. It adds the full-payment option under the label chosen above.
                model.BillPaymentOptions.Add(new BillPaymentOption
                {
                    Option = PaymentOptions.PayInFull,
                    Name = optionName,
                    MaxAmount = maxAmount
                });
            }
        }

        /// <summary>
        /// Builds a matter's statement from its invoices. When `invoiceModel` is given, that
        /// invoice's figures are overlaid with the model's balance, except on the static web copy
        /// path.
        /// </summary>
        public StatementOfAccount GetMatterStatementOfAccount(Guid matterId, string matterName, InvoiceModel invoiceModel = null, BillHistoryEntryFilter historyBillFilter = null)
        {
            // `includePostedHistory` defaults to true and becomes null when the filter asks for
            // the history-bill setting. It is passed on to GetInvoicesByMatter as it stands. Date
            // bounds are parsed only when the filter supplies them.
            bool? includePostedHistory = true;
            DateTime? dateFrom = null;
            DateTime? dateTo = null;

            if (historyBillFilter != null)
            {
                if (historyBillFilter.HistoryBillStatementOfAccountSetting == HistoryBillStatementOfAccountSetting.HistoryBill)
                    includePostedHistory = null;
                if (historyBillFilter.StartEntryDate != null)
                    dateFrom = MesaUtilsBase.ParseDate(historyBillFilter.StartEntryDate);
                if (historyBillFilter.EndEntryDate != null)
                    dateTo = MesaUtilsBase.ParseDate(historyBillFilter.EndEntryDate);
            }

            Invoice[] invoices;
            // When the server setting parses to 2 and the supplied invoice is posted, balances
            // come from the static web copy and no overlay is applied.
            if (MesaUtilsBase.ParseInteger(_requestManager.GetServerSetting("Invoice_RealTimeWebCopy")) == 2 && invoiceModel != null && invoiceModel.IsPosted)
            {
                invoices = _requestManager.GetInvoicesBalanceForStaticWebCopy(matterId);
            }
            else
            {
                invoices = _requestManager.GetInvoicesByMatter(matterId, includePostedHistory, creatingSOA: false, dateFrom, dateTo);
                if (invoiceModel != null)
                {
                    // The matching invoice takes the model's balance, and payments are derived
                    // from it. Example: total 1000, unposted interest 20 and model balance 700
                    // give total 1020 and payments 320.
                    for (var i = 0; i < invoices.Length; i++)
                    {
                        if (invoices[i].InvoiceId == invoiceModel.InvoiceId)
                        {
                            var currInvoice = invoices[i];
                            if (!invoiceModel.IsPosted)
                                currInvoice.TotalAmount += invoiceModel.Interest;

                            currInvoice.Balance = invoiceModel.Balance;
                            currInvoice.PaymentsAmount = currInvoice.TotalAmount - currInvoice.Balance;
                        }
                    }
                }
            }

            var mattersInvoices = new List<Invoice>();

            // With prebills on, only posted invoices are kept, plus the supplied invoice even when
            // it is unposted.
            if (_requestManager.GetServerSettingBool(MesaSysSettingsKeys.UsePrebills))
            {
                mattersInvoices.AddRange(invoices.Where(x => x.IsPosted || (invoiceModel != null && x.InvoiceId == invoiceModel.InvoiceId)).ToList());
            }
            else
            {
                mattersInvoices.AddRange(invoices);
            }

            return new StatementOfAccount(mattersInvoices, matterName, "Matter");
        }

        /// <summary>
        /// Spells an amount as check wording, e.g. "One thousand two hundred thirty four and
        /// 50/100". The input is reformatted with as many decimals as it was given. The current
        /// culture's group separator and currency symbol are stripped, and the text is split into
        /// whole and fractional parts on the currency decimal separator.
        /// </summary>
        public string OutputCurrencySentence(string rawnumber)
        {
            // Null or empty input returns the zero wording without parsing.
            if (string.IsNullOrEmpty(rawnumber))
                return "Zero and 00/100";

            // Plain "N" uses the culture's default decimal count. With a decimal point, the format
            // keeps the input's own number of decimals, e.g. "1234.5" gives "N1".
            var format = "N";

            if (rawnumber.Contains('.'))
            {
                var array = rawnumber.Split('.');
                format = "N" + array[1].Length;
            }

            rawnumber = MesaUtilsBase.ParseDecimal(rawnumber).ToString(format);

            var nfi = CultureInfo.CurrentCulture.NumberFormat;
            rawnumber = rawnumber.Replace(nfi.CurrencyGroupSeparator, string.Empty).Replace(nfi.CurrencySymbol, "").Trim();
            int dollars = 0, hundreds, tens, ones;

            int x;

            var word = "";
            string cents;
            var i = 0;

            var wholeNo = new string[2];
            wholeNo = rawnumber.Split(new[] { nfi.CurrencyDecimalSeparator }, StringSplitOptions.RemoveEmptyEntries);

            // The fractional part is used as formatted. A single digit is padded, so "5" becomes
            // "50". With no fractional part the cents are "00".
            if (wholeNo.Length > 1)
            {
                dollars = Convert.ToInt32(wholeNo[0]);
                word = "";     //just dollars, no cents
                cents = wholeNo[1];

                if (cents.Length == 1)
                    cents += "0";
            }
            else
            {
                cents = "00";
                dollars = Convert.ToInt32(rawnumber);
                word = "";
            }

            var arrOnes = new[] { "", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten",
                "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen"};

            var arrTens = new[] { "", "ten", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

            var arrWords = new[] { "", "thousand", "million", "billion", "trillion", "quadrillion", "quintillion" };

            var isNegative = false;

            // A negative amount is worked as its absolute value, and "negative" is put in front
            // before the first letter is capitalised, e.g. -5 gives "Negative five and 00/100".
            if (dollars < 0)
            {
                isNegative = true;
                dollars *= -1;
            }

            if (dollars == 0)
                return "Zero and " + cents + "/100";

            var s = dollars.ToString();

            // Each pass takes the last three digits of `s` as one group and shortens `s` by three.
            // `i` counts groups and picks the scale word. A leading group of one or two digits
            // ends the loop through the early return.
            while (s.Length > 0)
            {
                x = Int32.Parse(s.Length < 3 ? s : s.Substring(s.Length - 3, 3)); //grab the last 3 digits

                ones = x % 10;              //parse out the onesplace
                tens = (x % 100) / 10;      //parse out the tens place
                hundreds = x / 100;         //parse out the hundreds place

                // A scale word is added only for a non-zero group. For 1,000,005 the zero middle
                // group adds no "thousand", and the result is "One million five".
                if (i > 0 && hundreds + tens + ones > 0)
                {
                    word = arrWords[i] + " " + word; //append the word scale
                    word = word.Trim();
                }

                // Values 1 to 19 come straight from `arrOnes`, and larger ones combine tens and
                // ones. Worked trace for 1234: group 234 gives "two hundred thirty four". Then
                // group 1 with i=1 adds "thousand" and "one" and returns.
                if ((x % 100) > 0)
                {
                    if ((x % 100) < 20)
                        word = arrOnes[x % 100] + " " + word;
                    else
                        word = arrTens[tens] + " " + arrOnes[ones] + " " + word;

                    if (s.Length < 3)
                    {
                        if (isNegative)
                            word = "negative " + word;
                        word = word.First().ToString().ToUpper() + String.Join("", word.Skip(1));
                        return word + " and " + cents + "/100";
                    }
                }

                // The hundreds branch handles a full three-digit group. The other branch only
                // drops the three digits of an all-zero group so the loop can continue.
                if (hundreds > 0)
                {
                    word = arrOnes[hundreds] + " hundred " + word;
                    s = s.Length - 3 > 0 ? s.Substring(0, s.Length - 3) : "";
                    i = i + 1;
                }
                else if (s.Length > 3)
                {
                    s = s.Substring(0, s.Length - 3);
                    i = i + 1;
                }

            }
            // Reached when the leading group has exactly three digits, e.g. 123 or 200,000.
            if (isNegative) word = "negative " + word;
            word = word.First().ToString().ToUpper() + String.Join("", word.Skip(1));
            return word + " and " + cents + "/100"; //Attach Cents
        }

        /// <summary>
        /// Maps the default currency setting to the word printed on checks. Codes not listed fall
        /// back to "Dollars".
        /// </summary>
        public string GetCurrencyNameForChecks()
        {
            var currency = _requestManager.GetServerSetting("Currency_DefaultCurrencyType");

            switch (currency.ToUpper())
            {
                case "EUR_DE":
                case "EUR_NL":
                case "EUR_IE":
                case "EUR_FR":
                    // For all the European contries, write "Euro" on the check.
                    return "Euro";
                case "GBP":
                    return "Pounds";
                case "USD":
                default:
                    return "Dollars";
            }
        }

        public string GetCurrencySymbol()
        {
            // The symbol comes from the region of the current culture's LCID, not from the server
            // currency setting.
            var locale = new RegionInfo(CultureInfo.CurrentCulture.LCID);
            return locale.CurrencySymbol;
        }

        /// <summary>
        /// Appends a column to `gridSettings.Columns` for each of the three sort settings that is
        /// set, so the caller's settings are changed, and each call appends them again. It then
        /// splits all columns: a positive ItemType goes to `additionalFields`, otherwise a
        /// non-empty FieldId goes to `moreFieldIds`. Columns with neither are left out.
        /// </summary>
        private void GetAdditionalFields(CbGridSettings gridSettings, out List<GridColumn> additionalFields, out List<GridColumn> moreFieldIds)
        {
            additionalFields = new List<GridColumn>();
            moreFieldIds = new List<GridColumn>();

            var billSort = _requestManager.GetServerSetting("BillEntrySortFirst");
            if (billSort != string.Empty)
            {
                var col = new GridColumn { ItemType = MesaUtilsBase.ParseInteger(billSort), GridFieldName = "FirstSort" };
                gridSettings.Columns.Add(col);
            }
            billSort = _requestManager.GetServerSetting("BillEntrySortSecond");
            if (billSort != string.Empty)
            {
                var col = new GridColumn { ItemType = MesaUtilsBase.ParseInteger(billSort), GridFieldName = "SecondSort" };
                gridSettings.Columns.Add(col);
            }
            billSort = _requestManager.GetServerSetting("BillEntrySortThird");
            if (billSort != string.Empty)
            {
                var col = new GridColumn { ItemType = MesaUtilsBase.ParseInteger(billSort), GridFieldName = "ThirdSort" };
                gridSettings.Columns.Add(col);
            }

            if (gridSettings != null && !MesaUtilsBase.CollectionIsNullOrEmpty(gridSettings.Columns))
            {
                GridColumn gcol;
                for (var i = 0; i < gridSettings.Columns.Count; i++)
                {
                    gcol = gridSettings.Columns[i];
                    if (gcol.ItemType > 0)
                    {
                        additionalFields.Add(gcol);
                    }
                    else if (!string.IsNullOrEmpty(gcol.FieldId))
                    {
                        moreFieldIds.Add(gcol);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first account flagged as default. When there is none, it returns a new empty
        /// TrustAccount, so callers never get null here.
        /// </summary>
        public TrustAccount GetDefaultTrustAccount(Guid billableId)
        {
            var accounts = _requestManager.GetTrustAccounts(billableId);

            TrustAccount account = null;
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(accounts))
                account = accounts.FirstOrDefault(x => x.IsDefault);
            if (account != null)
                return account;

            return new TrustAccount();
        }

        /// <summary>
        /// Walks pages from `startIndex` in steps of `pageSize` until `viewByRowCount` is reached.
        /// For example, 250 rows with page size 100 from 0 fetch pages at 0, 100 and 200.
        /// `numLogData` is passed by ref, so the logging limit covers the whole run, not each page.
        /// </summary>
        public List<ARColumns> GetARReportRows(string invoicePaymentResultSetId, string viewByResultSetId, int viewByRowCount, int startIndex, int pageSize, int paymentClientType, int viewByObjectType, string viewMode, bool showDetails, string endDate, List<ARReportsConfig.ConfigValue> listOfTags, ARReportGridSettings gridSettings, Guid identityId = default(Guid))
        {
            var dict = new Dictionary<Guid, ARColumns>();

            var numLogData = 1;

            while (startIndex < viewByRowCount)
            {
                var data = GetARReportData(invoicePaymentResultSetId, viewByResultSetId, viewByRowCount, startIndex, pageSize, paymentClientType, viewByObjectType, viewMode, endDate, gridSettings, showDetails, ref numLogData, identityId);

                // ProcessARReportRows receives the dictionary built so far and returns the one to
                // carry into the next page. The final rows are its values.
                dict = ProcessARReportRows(data, showDetails, listOfTags, viewMode, dict, gridSettings.IsClientGridMatterDetailMode);
                startIndex += pageSize;
            }

            return dict.Values.ToList();
        }

        /// <summary>
        /// Fetches and builds one page of AR rows. Page rows and view-by field information are
        /// requested in parallel. Detail objects are fetched only when detail field ids were
        /// collected. Each page row is then matched to its view-by object to fill the name, type
        /// and additional fields.
        /// </summary>
        private List<ARReportData> GetARReportData(string invoicePaymentResultSetId, string viewByResultSetId,
                                int viewByRowCount, int startIndex, int pageSize, int paymentClientType, int viewByObjectType, string viewMode,
                                string endDate, ARReportGridSettings gridSettings, bool showDetails, ref int numLogData, Guid identityId = default(Guid))
        {
            // An empty view mode is treated as "Matter", both for the request and for the logging
            // branch below.
            if (string.IsNullOrEmpty(viewMode))
                viewMode = "Matter";
            var response = new List<ARReportData>();

            ARReportPartialData dataPageRows = null;
            ObjectListResult list = null;
            var fieldIdsForDetails = new List<string>();
            ObjectListResult detailsInfo = null;
            // The label of the UniqueId column is recorded in each log entry as the initiating
            // view.
            var agedInitiatorView = gridSettings.Columns.Find(r => r.DataFieldEquals("UniqueId")).Label;

            // The page request starts at once, while the field request is still being built. Both
            // lambdas write captured locals, which are read only after WaitAll returns.
            var taskDataPage = Task.Factory.StartNew(() =>
            {
                dataPageRows = _requestManager.GetARReportData(invoicePaymentResultSetId, startIndex, pageSize, paymentClientType, viewMode, endDate);
            });

            // This request covers the whole view-by result set from index 1 for `viewByRowCount`
            // items, so each page call asks for the same full range.
            var requestFieldInfo = new ObjectListRequest
            {
                ResultsId = MesaUtilsBase.ParseGuid(viewByResultSetId),
                StartIndex = 1,
                PageSize = viewByRowCount,
                ObjectType = viewByObjectType,
                IncludeFieldInformation = true,
                Fields = new List<int>(),
                FieldIds = new List<string>()
            };

            // Columns are split by ItemType and FieldId as in GetAdditionalFields. With
            // `showDetails`, each valid payment, credit-note and invoice detail field id is also
            // collected once, without duplicates.
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(gridSettings.Columns))
                for (var i = 0; i < gridSettings.Columns.Count; i++)
                {
                    var col = gridSettings.Columns[i];
                    if (col.ItemType > 0)
                    {
                        requestFieldInfo.Fields.Add(col.ItemType);
                    }
                    else if (!string.IsNullOrEmpty(col.FieldId))
                    {
                        requestFieldInfo.FieldIds.Add(col.FieldId);
                    }

                    if (showDetails)
                    {
                        // check for Payments Element in the fields Ids list
                        if (!fieldIdsForDetails.Any(x => x == gridSettings.Columns[i].PaymentDetailFieldId) &&
                                 MesaUtilsBase.IsValidFieldId(gridSettings.Columns[i].PaymentDetailFieldId))
                        {
                            fieldIdsForDetails.Add(gridSettings.Columns[i].PaymentDetailFieldId);

                        }

                        // check for Credit Note element in the fields list
                        if (!fieldIdsForDetails.Any(x => x == gridSettings.Columns[i].CreditDetailFieldId) &&
                                        MesaUtilsBase.IsValidFieldId(gridSettings.Columns[i].CreditDetailFieldId))
                        {
                            fieldIdsForDetails.Add(gridSettings.Columns[i].CreditDetailFieldId);
                        }

                        // check for Invoice Element in the fields Ids list
                        if (!fieldIdsForDetails.Any(x => x == gridSettings.Columns[i].InvoiceDetailFieldId) &&
                                        MesaUtilsBase.IsValidFieldId(gridSettings.Columns[i].InvoiceDetailFieldId))
                        {
                            fieldIdsForDetails.Add(gridSettings.Columns[i].InvoiceDetailFieldId);
                        }
                    }
                }

            var taskFieldinfo = Task.Factory.StartNew(() =>
            {
                list = _requestManager.ObjectListRequest(requestFieldInfo);
            });

            // WaitAll has a time limit. If it expires, the page is not built from partial
            // results.
            if (!Task.WaitAll(new[] { taskDataPage, taskFieldinfo }, Constants.TaskWaitInterval))
                throw new TimeoutException("AR report data request did not complete in time.");

            if (dataPageRows?.Rows != null)
            {
                // Details are requested only when there are rows and detail field ids. They are
                // keyed by each row's InvoicePaymentId.
                if (!MesaUtilsBase.CollectionIsNullOrEmpty(fieldIdsForDetails))
                {
                    // fetch the payment details here
                    var objectIds = dataPageRows.Rows.Select(x => x.InvoicePaymentId).ToList();
                    var requestDetails = new ObjectListRequest
                    {
                        ObjectIds = objectIds,
                        FieldIds = fieldIdsForDetails
                    };
                    detailsInfo = _requestManager.ObjectListRequest(requestDetails);
                }

                foreach (var dataPageRow in dataPageRows.Rows)
                {
                    var resposneRow = new ARReportData();
                    resposneRow.InitFromARReportPartialRow(dataPageRow);
                    BasicObject fields = null;
                    if (list != null && !MesaUtilsBase.CollectionIsNullOrEmpty(list.Objects))
                        fields = list.Objects.Where(x => x.ObjectId == dataPageRow.UniqueId).FirstOrDefault();
                    // GroupByInvoice rows get a fixed UniqueType, the timekeeper as the name, and
                    // a combined matter, attorney, trust and retainer label, with no additional
                    // fields.
                    if (viewMode.Equals("GroupByInvoice"))
                    {
                        resposneRow.UniqueType = 12345;
                        resposneRow.Name = dataPageRow.Timekeeper;
                        resposneRow.MatterAttourney = dataPageRow.Matter + " | Responsible Attorney: " + dataPageRow.Attourney + " | Trust: " + MesaUtilsBase.CurrencyDisplay(dataPageRow.Trust) + " | Retainer: " + MesaUtilsBase.CurrencyDisplay(dataPageRow.Retainer);
                    }
                    else
                        if (fields != null)
                    {
                        BasicObject paymentDetails = null;
                        BasicObject creditDetails = null;
                        BasicObject invoicesDetails = null;

                        if (detailsInfo != null && !MesaUtilsBase.CollectionIsNullOrEmpty(detailsInfo.Objects))
                        {
                            // For each detail type, the first object whose type and id match this
                            // row's InvoicePaymentId is used.
                            paymentDetails = detailsInfo.Objects.Where(x => x.ObjectType == (int)CBObjectType.Payment && x.ObjectId == dataPageRow.InvoicePaymentId).FirstOrDefault();
                            creditDetails = detailsInfo.Objects.Where(x => x.ObjectType == (int)CBObjectType.CreditNote && x.ObjectId == dataPageRow.InvoicePaymentId).FirstOrDefault();
                            invoicesDetails = detailsInfo.Objects.Where(x => x.ObjectType == (int)CBObjectType.Invoice && x.ObjectId == dataPageRow.InvoicePaymentId).FirstOrDefault();
                        }

                        resposneRow.AdditionalFields = ParseAdditionalFields(fields, gridSettings.Columns, paymentDetails, creditDetails, invoicesDetails);
                        resposneRow.Name = fields.Name;
                        resposneRow.UniqueType = fields.ObjectType;
                    }

                    response.Add(resposneRow);
                }

                // Writes log entries row by row while `numLogData` is at most min(row count, 10).
                // The counter rises only when a row's id differs from the previous row's id, so
                // consecutive rows with the same id count once. Starting at 1, after ten distinct
                // runs it reaches 11 and logging stops, including on later pages.
                if (viewMode == "Timekeeper" || viewMode == "Matter")
                {
                    var temporalId = Guid.Empty;
                    var j = 0;

                    // With fewer than ten rows, the row count is the cap, so a short page can stop
                    // logging earlier.
                    var maxNumData = response.Count <= 10 ? response.Count : 10; // Max data count = 10

                    while (numLogData <= maxNumData && j < response.Count)
                    {
                        switch (viewMode)
                        {
                            case "Timekeeper":
                                {
                                    _requestManager.WriteAgedARReportLogToDatabase(
                                        _requestManager.UserData.UserId,
                                        identityId,
                                        viewMode,
                                        agedInitiatorView,
                                        response[j].UniqueId,
                                        response[j].Name,
                                        "Get data after fitting to the grid");

                                    if (temporalId != response[j].UniqueId)
                                        ++numLogData;
                                    temporalId = response[j].UniqueId;

                                    ++j;

                                    break;
                                }
                            case "Matter":
                                {
                                    _requestManager.WriteAgedARReportLogToDatabase(
                                        _requestManager.UserData.UserId,
                                        identityId,
                                        viewMode,
                                        agedInitiatorView,
                                        response[j].MatterId,
                                        response[j].MatterName,
                                        "Get data after fitting to the grid");

                                    if (temporalId != response[j].MatterId)
                                        ++numLogData;
                                    temporalId = response[j].MatterId;

                                    ++j;

                                    break;
                                }
                            // The enclosing check admits only "Timekeeper" and "Matter", so only
                            // those two cases are reached.
                            default:
                                continue;
                        }
                    }
                }
            }

            // Rows come back in page order. Merging them across pages is left to
            // ProcessARReportRows.
            return response;

        }
    }
}
