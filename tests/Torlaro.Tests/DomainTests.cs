/*
 * Tests for the domain layer: how request and response slots pack values, the LEDES 1998B e-bill
 * export, Flot chart model preparation, BillingHelper's saves, job-list URL fixing, user time
 * conversion and the XML serializer. Most billing tests use BillingRest to build a RecordingRest,
 * register canned answers in Answers keyed by request method name, and run one BillingHelper
 * method. They then inspect the requests the helper recorded in Sent, often through Saved. Chart,
 * Invoice, Item and Lines build inputs and split outputs. Ledes98B hands settings and an invoice
 * straight to the processor, so no REST call is needed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using Domain;
using Domain.GalreTec;
using MesaUtilities;
using MesaUtilities.InvoiceModels;
using Models;
using Xunit;

namespace Torlaro.Tests
{
    public class DomainTests
    {
        [Fact]
        public void RequestAddStoresEnumsAsNumbersDatesAsIsoTextAndKeepsTheSlotOfAMissingDate()
        {
            // Each Add appends exactly one slot. An enum is stored as its underlying number
            // (DayOfWeek.Friday is 5), a DateTime as ISO text with milliseconds, and a null
            // nullable date still takes its slot, so "text" stays at index 3.
            CBAPIRequestResponseBase request = new CBAPIRequestResponseBase();
            DateTime? noDate = null;
            request.Add(DayOfWeek.Friday);
            request.Add(new DateTime(2026, 3, 31, 14, 5, 9, 250));
            request.Add(noDate);
            request.Add("text");

            Assert.Equal(5, request[0]);
            Assert.Equal("2026-03-31T14:05:09.250", request[1]);
            Assert.Null(request[2]);
            Assert.Equal("text", request[3]);
            // Only four slots were added, so Get at index 4 reads past the end and gives null
            // instead of throwing.
            Assert.Null(request.Get(4));
        }

        [Fact]
        public void GetArrayCastsAnArrayResultAndGivesNullForAnEmptyOrOtherResult()
        {
            CBAPIRequestResponseBase response = new CBAPIRequestResponseBase();
            response.Add(new object[] { "a", "b" });
            response.Add(new object[0]);
            response.Add("not an array");

            // GetArray casts the elements of an object[] slot to T. An empty array gives null
            // rather than an empty array, and a slot holding anything other than an array also
            // gives null.
            Assert.Equal(new[] { "a", "b" }, response.GetArray<string>(0));
            Assert.Null(response.GetArray<string>(1));
            Assert.Null(response.GetArray<string>(2));
        }

        [Fact]
        public void Ledes1998BWritesTheVersionTheHeaderAndOneRowPerItemThenTheDiscount()
        {
            // Invoice fixes the total at 425, which matches 500 for the fee (class 1, 2.5 units at
            // 200) plus 75 for the expense (class 2, 3 at 25) minus the 150 discount.
            InvoiceModel invoice = Invoice(Item(1, 2.5m, 200, 500, 10, "Draft contract"), Item(2, 3, 25, 75, 12, "Copies"));
            invoice.DiscountTotal = 150;

            // Ledes98B(false) exports without the flat-fee rules, so every item is written and the
            // discount gets its own row.
            EBillResult result = new Ledes98B(false).Export(invoice, "12-3456789");

            Assert.True(result.IsValid);
            // The version line and the header come first, and every line ends with "[]". Each item
            // row repeats the invoice-level columns. Class 1 is written as F and class 2 as E. The
            // discount becomes a third item of type IF with 1 unit and a total of -150.00, dated
            // with the invoice's issue date and with no unit cost.
            Assert.Equal(new[]
            {
                "LEDES1998B[]",
                "INVOICE_DATE|INVOICE_NUMBER|CLIENT_ID|LAW_FIRM_MATTER_ID|INVOICE_TOTAL|BILLING_START_DATE|BILLING_END_DATE|INVOICE_DESCRIPTION|LINE_ITEM_NUMBER|EXP/FEE/INV_ADJ_TYPE|LINE_ITEM_NUMBER_OF_UNITS|LINE_ITEM_ADJUSTMENT_AMOUNT|LINE_ITEM_TOTAL|LINE_ITEM_DATE|LINE_ITEM_TASK_CODE|LINE_ITEM_EXPENSE_CODE|LINE_ITEM_ACTIVITY_CODE|TIMEKEEPER_ID|LINE_ITEM_DESCRIPTION|LAW_FIRM_ID|LINE_ITEM_UNIT_COST|TIMEKEEPER_NAME|TIMEKEEPER_CLASSIFICATION|CLIENT_MATTER_ID[]",
                "20260331|1042|C7|M9|425.00|20260301|20260331||1|F|2.50|0.00|500.00|20260310|||||Draft contract|12-3456789|200.00|||[]",
                "20260331|1042|C7|M9|425.00|20260301|20260331||2|E|3.00|0.00|75.00|20260312|||||Copies|12-3456789|25.00|||[]",
                "20260331|1042|C7|M9|425.00|20260301|20260331||3|IF|1|0.00|-150.00|20260331|||||Discount|12-3456789||||[]"
            }, Lines(result));
        }

        [Fact]
        public void Ledes1998BFlatFeeWritesTheFlatFeeAndTheExpensesWithTheirSumAsInvoiceTotal()
        {
            // In flat-fee mode the fee item flagged IsFlatRate is written, while the other class-1
            // item ("Call", 300) is dropped.
            LineItemModel flatFee = Item(1, 1, 1000, 1000, 10, "Flat fee");
            flatFee.IsFlatRate = true;
            InvoiceModel invoice = Invoice(Item(1, 1, 300, 300, 9, "Call"), flatFee, Item(2, 2, 25, 50, 12, "Copies"));
            // The discount is set here as well, yet no discount row appears in flat-fee mode.
            invoice.DiscountTotal = 150;

            // Skip(2) drops the version line and the header, leaving only the item rows.
            string[] rows = Lines(new Ledes98B(true).Export(invoice, "12-3456789")).Skip(2).ToArray();

            // Column 18 is LINE_ITEM_DESCRIPTION, counting the header's columns from zero.
            Assert.Equal(new[] { "Flat fee", "Copies" }, rows.Select(r => r.Split('|')[18]));
            // Column 4 is INVOICE_TOTAL. It holds 1050, the flat fee of 1000 plus the 50 of
            // copies, instead of the invoice's own 425, and it is written without decimals.
            Assert.All(rows, r => Assert.Equal("1050", r.Split('|')[4]));
        }

        [Fact]
        public void Ledes1998BWithholdsTheFileWhenARequiredValueIsEmptyAndRefusesWithoutALawFirmId()
        {
            InvoiceModel invoice = Invoice(Item(1, 1, 100, 100, 10, "Call"));
            // Blanking a required value makes the export fail validation.
            invoice.IssueDate = "";

            EBillResult result = new Ledes98B(false).Export(invoice, "12-3456789");

            // A failed export carries no file at all, only errors keyed by the LEDES column that
            // was missing, here a single INVOICE_DATE error.
            Assert.False(result.IsValid);
            Assert.Null(result.FileData);
            Assert.Equal("INVOICE_DATE", Assert.Single(result.Errors).Key);
            // An empty law firm id is not reported as a validation error. It throws a plain
            // Exception, and Assert.Throws needs that exact type, not a subclass.
            Assert.Throws<Exception>(() => new Ledes98B(false).Export(Invoice(Item(1, 1, 100, 100, 10, "Call")), ""));
        }

        [Fact]
        public void FlotLineChartPlotsColumnOneByRowWithColumnZeroAsTicks()
        {
            // The group "*CBNone*" turns into the tick text "None".
            FlotChartModel model = (FlotChartModel)new FlotChartProcessor().PrepareChartModel(Chart(ChartType.lineChart, "*CBNone*", 3, "Open", 7));

            Assert.Equal("Line", model.flotAdditionalInfo.chartType);
            // A line chart has one series, named after the table's second column. Its points are
            // [row index, count] pairs, and the x-axis ticks pair each row index with the text of
            // column 0.
            FlotData series = Assert.Single(model.flotData);
            Assert.Equal("Count", series.label);
            Assert.Equal(new object[] { new object[] { 0, 3 }, new object[] { 1, 7 } }, (object[])series.data);
            Assert.Equal(new object[] { new object[] { 0, "None" }, new object[] { 1, "Open" } }, model.flotOptions.xaxis.ticks);
            Assert.True(model.flotOptions.series.lines.show);
        }

        [Fact]
        public void FlotFunnelSortsSlicesWidestFirstAndLeavesTheResponseInItsOrder()
        {
            // pyramidSectionRounded builds a funnel: one slice per row, each slice carrying the
            // row's count as its data.
            CBChartResponse chart = Chart(ChartType.pyramidSectionRounded, "A", 2, "B", 9, "C", 5);

            FlotChartModel model = (FlotChartModel)new FlotChartProcessor().PrepareChartModel(chart);

            // The slices come out sorted by count, largest first: 9, 5, 2.
            Assert.Equal(new[] { "B", "C", "A" }, model.flotData.Select(d => d.label));
            Assert.Equal(new object[] { 9, 5, 2 }, model.flotData.Select(d => d.data));
            Assert.Equal("funnel", model.flotOptions.series.pyramids.mode);
            // Sorting the slices does not reorder the response's ChartDataTable, whose first row
            // is still "A".
            Assert.Equal("A", chart.ChartDataTable.Rows[0][0]);
        }

        [Fact]
        public void FlotChartWithErrorTextHasNoDataAndNoOptions()
        {
            CBChartResponse chart = Chart(ChartType.vertBarChart, "A", 2);
            // When ErrorText is set, the processor passes that text on and builds no series and no
            // options, even though the table has a row.
            chart.ChartSettings.ErrorText = "The query failed.";

            FlotChartModel model = (FlotChartModel)new FlotChartProcessor().PrepareChartModel(chart);

            Assert.Equal("The query failed.", model.flotAdditionalInfo.errorText);
            Assert.Empty(model.flotData);
            Assert.Null(model.flotOptions);
        }

        [Fact]
        public void ALineItemAndATimeEntryWriteTheCheckPayeeProductCategoryClassAndBillableEventEachToItsOwnField()
        {
            Guid check = Guid.NewGuid(), product = Guid.NewGuid(), category = Guid.NewGuid(), billableEvent = Guid.NewGuid();
            RecordingRest rest = BillingRest();
            // The product lookup answers with the product's id, and the category setting answers
            // with the category id as text.
            rest.Answers["Get_GetBillingProduct"] = r => new ProductModel { ObjectId = product };
            rest.Answers["Get_GetObjectThenSystemSetting"] = r => category.ToString();
            BillingHelper helper = new BillingHelper(rest, null);

            // Every Set_SaveObject gets a fresh id back.
            rest.Answers["Set_SaveObject"] = r => new CBObjectData { ID = Guid.NewGuid().ToString() };
            // A fee (class 1, as the LEDES export and GetLineItems read a line item's class from 32:2).
            helper.SaveLineItem(Guid.NewGuid(), new LineItemModel { ID = "", Class = 1, LinkedObjectId = Guid.NewGuid(), ProductId = product, CategoryId = category, Date = DateTime.Today }, checkGuid: check);
            // The time entry is a Cost entry and carries both a payee and a billable event. Its
            // fields are sent through Set_SaveTimeExpense, not Set_SaveObject.
            helper.SaveTimeExpenseToDb(new TimeExpense { TimeExpenseType = (int)CBBillingEntryType.Cost, User = "u", CreditCardAccountId = 4, Payee = "Stationers Ltd", BillableEventLinkedObject = billableEvent });

            // A time entry writes its Payee as 32:3282; a line item is read with its product as 3231 and its category as 3299.
            CBKeyValuePairCollection lineItem = Saved(rest, 32), timeEntry = (CBKeyValuePairCollection)rest.Sent.Single(r => r.RequestMethod == "Set_SaveTimeExpense")[1];
            Assert.Equal("Stationers Ltd", timeEntry.GetValueByKey("32:3282"));
            // The check id must sit in some field other than the time entry's payee field.
            Assert.NotEqual("32:3282", lineItem.Single(f => f.Value == check.ToString()).Key);
            Assert.Equal(product.ToString(), lineItem.GetValueByKey("32:3231"));
            Assert.Equal(category.ToString(), lineItem.GetValueByKey("32:3299"));
            Assert.Equal(category.ToString(), timeEntry.GetValueByKey("32:3299"));
            // The billable event must not land in the category field.
            Assert.NotEqual("32:3299", timeEntry.Single(f => f.Value == billableEvent.ToString()).Key);
            // The fee's rate source is recorded; an expense entry is class 2.
            Assert.Contains(rest.Sent, r => r.RequestMethod == "Set_UpdateTimeEntryRateSource");
            Assert.Equal("2", timeEntry.GetValueByKey("32:2"));
        }

        [Fact]
        public void TheBillToBlockAsksTheInvoicesContactCompanyAndAddressAndTheMattersAddressAsLinkedFieldIds()
        {
            // Only the contact and company bill-to fields are set here, together with the name
            // field each should be read through.
            RecordingRest rest = BillingRest(new AllBillingSettings { TimeSheetSettings = new TimeSheetSettings(),
                InvoiceSettings = new InvoicePrintSettings { BillToContactField = 3040, BillToContactField_Name = 1026, BillToCompanyField = 3041, BillToCompanyField_Name = 1026 } });
            // The invoice details are answered with empty grid settings.
            rest.Answers["Get_GetModelDetails"] = r => new InvoiceModel { InvoiceGridSettings = new InvoiceGridSettings() };
            BillingHelper helper = new BillingHelper(rest, null);

            // Each call sends one Get_ObjectListRequest: the first asks for the invoice's bill-to
            // fields, the second asks for the matter's.
            helper.GetInvoiceBillableInformation(Guid.NewGuid());
            helper.GetBillToFieldsSettings(Guid.NewGuid(), false);

            List<string>[] asked = rest.Sent.Where(r => r.RequestMethod == "Get_ObjectListRequest").Select(r => ((ObjectListRequest)r[0]).FieldIds).ToArray();
            // A linked field id joins the invoice field (prefixed 30) to the field read through
            // it, separated by a comma. Contact field 3040 read through name field 1026 becomes
            // "30:3040,4:1026".
            Assert.Equal("30:3040,4:1026", asked[0][0]); // the bill-to contact's name
            Assert.Equal("30:3041,3:1026", asked[0][3]); // the bill-to company's name
            Assert.Equal("30:3041,53:1027", asked[0][4]); // its street
            // The matter's address is asked through its field 80:8004. The first and last ids of
            // the second request are checked.
            Assert.Equal(new[] { "80:8004,53:1027", "80:8004,53:1033" }, new[] { asked[1].First(), asked[1].Last() });
        }

        [Fact]
        public void ATrustCheckUpdatesTheTransactionItStoredIsToBePrintedAndItsVoidMarksThatTransactionVoided()
        {
            Guid check = Guid.NewGuid(), transaction = Guid.NewGuid();
            RecordingRest rest = BillingRest();
            // Saving a trust transaction answers with the id of one fixed transaction, which
            // GetObjectType reports as type 35.
            rest.Answers["Set_SaveTrustTransaction"] = r => new CBObjectData { ID = transaction.ToString() };
            rest.Answers["Get_GetObjectType"] = r => (Guid)r[0] == transaction ? 35 : 0;
            rest.Answers["Set_SaveObject"] = r => new CBObjectData { ID = check.ToString() };
            // The check's fields as last saved.
            rest.Answers["Get_GetFieldValue"] = r => (Guid)r[0] == check ? Saved(rest, 61)?.GetValueByKey(r[1] + ":" + r[2]) : null;
            BillingHelper helper = new BillingHelper(rest, null);
            string error;
            Guid saved, savedTransaction, payment;

            CheckObjectModel trustCheck = new CheckObjectModel { IsTrustOrRetainerCheck = true, CheckDate = "2026-03-31", Amount = 150, TrustId = "1", AccountId = 7 };
            helper.WriteCheck(trustCheck, out error, out saved, out savedTransaction, out payment);
            // The first write, which has no CheckGuid, saves the check with 61:6112 set to "True".
            Assert.Equal("True", Saved(rest, 61).GetValueByKey("61:6112"));
            trustCheck.CheckGuid = check;
            // The second write of the same check must update the stored transaction instead of
            // making a new one.
            helper.WriteCheck(trustCheck, out error, out saved, out savedTransaction, out payment);
            // A negative amount with VoidOf set voids the check written above.
            helper.WriteCheck(new CheckObjectModel { IsTrustOrRetainerCheck = true, CheckDate = "2026-04-01", Amount = -150, TrustId = "1", AccountId = 7, VoidOf = check }, out error, out saved, out savedTransaction, out payment);

            // The second Set_SaveTrustTransaction request carries the id the first one returned.
            Assert.Equal(transaction, ((AccountTransaction)rest.Sent.Where(r => r.RequestMethod == "Set_SaveTrustTransaction").ElementAt(1)[0]).TransactionId);
            // This picks the Set_SaveObject form that takes an object id, a type and a field
            // array, limited to saves of the transaction (type 35).
            CBKeyValuePair[][] transactionSaves = rest.Sent.Where(r => r.RequestMethod == "Set_SaveObject" && r[0] is Guid && (Guid)r[0] == transaction && (int)r[1] == 35).Select(r => (CBKeyValuePair[])r[2]).ToArray();
            // One transaction save writes the check's id to 35:3509, and another writes "true" to
            // 35:3541.
            Assert.Contains(transactionSaves, f => f[0].Key == "35:3509" && f[0].Value == check.ToString());
            Assert.Contains(transactionSaves, f => f[0].Key == "35:3541" && f[0].Value == "true");
        }

        [Fact]
        public void SavingAnOperatingCheckKeepsItsEditedLineItemOnItsInvoice()
        {
            Guid check = Guid.NewGuid(), invoice = Guid.NewGuid(), item = Guid.NewGuid();
            RecordingRest rest = BillingRest();
            rest.Answers["Set_SaveObject"] = r => new CBObjectData { ID = check.ToString() };
            // The line item as a time entry saved it: on an invoice (32:3230).
            rest.Answers["Get_GetFieldValue"] = r => (Guid)r[0] == item && r[1] + ":" + r[2] == "32:3230" ? invoice.ToString() : null;
            // The only edited grid field is 1211. The invoice field 32:3230 is not in the model at
            // all.
            LineItemModel lineItem = new LineItemModel { ID = item.ToString(), AccountId = Guid.NewGuid(), Date = DateTime.Today, GridFields = new List<LineItemGridField> { new LineItemGridField { ItemType = 1211, Value = "Toner", ValueChanged = true } } };
            string error;
            Guid saved, transaction, payment;

            new BillingHelper(rest, null).WriteCheck(new CheckObjectModel { CheckGuid = check, IsOperatingCheck = true, UsesLineItems = true, CheckDate = "2026-03-31", Amount = 80, AccountId = 12, LineItems = new List<LineItemModel> { lineItem } }, out error, out saved, out transaction, out payment);

            // The saved line item still carries the invoice id it had before, so editing the check
            // did not unlink the item from its invoice.
            Assert.Equal(invoice.ToString(), Saved(rest, 32).GetValueByKey("32:3230"));
        }

        [Fact]
        public void VoidingACheckWritesTheNegativeVendorBillWithoutItsRemovedLinesAndReversesATrustTransferWithItsTransactions()
        {
            Guid removed = Guid.NewGuid(), transfer = Guid.NewGuid(), receipt = Guid.NewGuid();
            RecordingRest rest = BillingRest();
            // Every object reports type 72, and every list request returns one empty object.
            rest.Answers["Get_GetObjectType"] = r => 72;
            rest.Answers["Get_ObjectListRequest"] = r => new ObjectListResult { Objects = new List<BasicObject> { new BasicObject() } };
            // Only the transfer being voided has transactions: one receipt.
            rest.Answers["Get_GetTransactionsForTrustBankTransfer"] = r => (Guid)r[0] == transfer ? new MesaUtilities.TrustTransactions.TransactionsForTrustBankTransfer { Transactions = new List<AccountTransaction> { new AccountTransaction { TransactionId = receipt } } } : null;
            BillingHelper helper = new BillingHelper(rest, null);
            MesaUtilities.VendorModels.VendorBillModel bill = new MesaUtilities.VendorModels.VendorBillModel { BillNumber = "B7_Voided", DeletedLineItems = new[] { removed.ToString() },
                LineItems = new List<LineItemModel> { new LineItemModel { AccountId = Guid.NewGuid(), ActualPrice = 40, ActualTotal = 40, Date = DateTime.Today } } };

            // An empty string from CreateVendorBillForVoidCheck means no error.
            Assert.Equal("", helper.CreateVendorBillForVoidCheck(bill, new DateTime(2026, 4, 1), 40));
            helper.CreateTrustBankTransferForVoidCheck(transfer, new DateTime(2026, 4, 1));

            // Lines listed in DeletedLineItems are deleted in a single Set_DeleteObjects request.
            Assert.Equal(new[] { removed }, (List<Guid>)rest.Sent.Single(r => r.RequestMethod == "Set_DeleteObjects")[0]);
            // The bill is saved as type 56 and keeps its bill number in 56:5601.
            Assert.Contains(rest.Sent, r => r.RequestMethod == "Set_SaveObject" && r[0] is Guid && (Guid)r[0] == bill.BillId && (int)r[1] == 56 && ((CBKeyValuePair[])r[2]).Any(f => f.Key == "56:5601" && f.Value == "B7_Voided"));   // a vendor bill, as GetVendorBillModel reads it
            // The reversing transfer lists exactly the transactions of the original transfer.
            Assert.Equal(new[] { receipt }, ((TrustBankTransferSaveModel)rest.Sent.Single(r => r.RequestMethod == "Set_SaveTrustBankTransfer")[0]).TransactionIds);
        }

        [Fact]
        public void VoidingACheckThatPaidARefundReversesTheRefund()
        {
            Guid check = Guid.NewGuid(), refund = Guid.NewGuid();
            RecordingRest rest = BillingRest();
            // The check's link to a refund, which the billing code saves as object type 51 (CreateRefundForVoidCheck).
            rest.Answers["Get_GetCheckObject"] = r => new CheckObjectModel { CheckGuid = check, LinkedObjectId = refund, LinkedObjectType = 51, CheckDate = "2026-03-31", Amount = 70 };
            rest.Answers["Get_GetRefund"] = r => new Refund { RefundId = refund, RefundAmount = 70, Distributions = new List<RefundDistribution>() };
            rest.Answers["Set_SaveRefund"] = r => new Refund { RefundId = Guid.NewGuid() };

            new BillingHelper(rest, null).VoidCheckRecord(check, "2026-04-01", true);

            // Voiding the check saves a refund of -70, the negative of the original.
            Assert.Equal(-70, ((Refund)rest.Sent.Single(r => r.RequestMethod == "Set_SaveRefund")[0]).RefundAmount);
        }

        [Fact]
        public void AnEditedLinePriceTypedWithADecimalPointKeepsItsAmountUnderACommaDecimalCulture()
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator. The culture is restored in finally so
            // that later tests on this thread are not affected.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                LineItemModel lineItem = new LineItemModel { GridFields = new List<LineItemGridField> { new LineItemGridField { ItemType = 3202, Value = "12.5", ValueChanged = true } } };

                CBKeyValuePairCollection fields = new BillingHelper(BillingRest(), null).GetChangedLineItemFields(null, null, null, lineItem);

                // "12.5" is read with a decimal point and stored as invariant text with eight
                // decimals. Reading it with the current culture would produce a different amount.
                Assert.Equal("12.50000000", fields.GetValueByKey("32:3202"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void OpeningAVendorBillReadsItsVendorFromTheFieldTheBillIsSavedWith()
        {
            Guid bill = Guid.NewGuid(), vendor = Guid.NewGuid();
            RecordingRest rest = BillingRest(new AllBillingSettings { TimeSheetSettings = new TimeSheetSettings(), InvoiceSettings = new InvoicePrintSettings(), VendorSettings = new InvoicePrintSettings() });
            rest.Answers["Get_GetServerSetting"] = r => "";
            rest.Answers["Get_GetVendorBillModelDetails"] = r => new MesaUtilities.VendorModels.VendorBillModel();
            // The bill's stored fields, each returned only when asked for.
            Dictionary<int, string> stored = new Dictionary<int, string> { { CBFields.BillNumber, "B7" }, { CBFields.VendorId, vendor.ToString() } };
            // The answer returns only the fields the request asked for, so the vendor comes back
            // only if the helper asks for the field the bill is saved with. The vendor's display
            // value differs from its id, which lets the name be checked separately.
            rest.Answers["Get_ObjectListRequest"] = r => new ObjectListResult { Objects = new List<BasicObject> { new BasicObject { ObjectId = bill,
                Fields = ((ObjectListRequest)r[0]).Fields.Where(stored.ContainsKey).Select(f => new BasicField { ItemType = f, DataValue = stored[f], DisplayValue = f == CBFields.VendorId ? "Stationers Ltd" : stored[f] }).ToList() } } };

            MesaUtilities.VendorModels.VendorBillModel model = new BillingHelper(rest, null).GetVendorBillModel(new MesaUtilities.VendorModels.VendorBillViewModel { ParentId = bill, ParentType = 56 });

            Assert.Equal("B7", model.BillNumber);
            // VendorId is parsed from the data value, and VendorName is taken from the display
            // value.
            Assert.Equal(vendor, model.VendorId);
            Assert.Equal("Stationers Ltd", model.VendorName);
        }

        [Fact]
        public void EditingANegativePrepaymentSavesItsReferenceAndNotes()
        {
            Guid prepayment = Guid.NewGuid();
            RecordingRest rest = BillingRest();
            // The lock request succeeds, and the vendor has no bills to pay.
            rest.Answers["Set_LockResources"] = r => true;
            rest.Answers["Get_GetPaymentVendorBills"] = r => new List<MesaUtilities.VendorModels.PaymentVendorBill>();
            rest.Answers["Set_SaveObject"] = r => new CBObjectData { ID = prepayment.ToString() };
            string error = string.Empty;

            // IsCredit with a negative amount makes this a prepayment. It has no distributions and
            // no unallocated amounts.
            new BillingHelper(rest, null).SaveVendorBillPaymentWithLocks(new MesaUtilities.VendorModels.VendorBillPayment { Id = prepayment, IsCredit = true, Amount = -50, VendorId = Guid.NewGuid(),
                ReferenceNumber = "R-7", Notes = "Returned goods", Distributions = new List<MesaUtilities.VendorModels.VendorBillPaymentDistribution>(),
                VendorBillPaymentsUnallocated = new List<MesaUtilities.VendorModels.VendorBillPaymentUnallocated>() }, ref error, true);

            // The error passed by ref stays empty when the save succeeds.
            Assert.Equal(string.Empty, error);
            // The prepayment is saved as type 85, but its reference and notes are keyed under 83.
            CBKeyValuePairCollection fields = Saved(rest, 85);
            Assert.Equal("R-7", fields.GetValueByKey("83:8306"));
            Assert.Equal("Returned goods", fields.GetValueByKey("83:8307"));
        }

        [Fact]
        public void VoidingATrustCheckWhoseCheckHasNoTransactionIsRefusedWithoutSavingOne()
        {
            RecordingRest rest = BillingRest();
            string error;
            Guid saved, transaction, payment;

            // No answers are registered, so no transaction can be found for the check named in
            // VoidOf.
            new BillingHelper(rest, null).WriteCheck(new CheckObjectModel { IsTrustOrRetainerCheck = true, CheckDate = "2026-04-01", Amount = -150, TrustId = "1", AccountId = 7, VoidOf = Guid.NewGuid() },
                out error, out saved, out transaction, out payment);

            Assert.Contains("does not exist", error);
            // The refusal happens before anything is written: no request starting with "Set_" is
            // sent.
            Assert.DoesNotContain(rest.Sent, r => r.RequestMethod.StartsWith("Set_"));
        }

        [Fact]
        public void AJobListAtTheSiteRootLinksRelativePagesUnderTheSite()
        {
            RecordingRest rest = new RecordingRest(null);
            rest.Answers["Get_GetServerSettings"] = r => new JobOrderSettings();
            JobListHelper helper = new JobListHelper(new CBInfo { JobOrderSearchSettings = new JobOrderSearchSettings() }, rest);

            // The request URI is at the site root and carries a page query.
            JobParams param = helper.fixParam(new JobParams { durl = "details.aspx" }, new Uri("https://jobs.example.com/?page=2"));

            // lurl becomes the request URI without its query, and the relative durl is resolved
            // under it. The page query value 2 becomes Page.
            Assert.Equal("https://jobs.example.com/", param.lurl);
            Assert.Equal("https://jobs.example.com/details.aspx", param.durl);
            Assert.Equal(2, param.Page);
        }

        [Fact]
        public void ADateConvertedForAUserWithoutATimeZoneStaysAsItIs()
        {
            // The last argument, a null time zone, leaves the user without one.
            LoggedInUser user = new LoggedInUser("ann", Guid.NewGuid(), "tests", null);
            DateTime start = new DateTime(2026, 3, 31, 14, 5, 0);

            // Without a time zone, both conversions return the input unchanged.
            Assert.Equal(start, user.ConvertToUtc(start));
            Assert.Equal(start, user.ConvertToLocal(start));
        }

        [Fact]
        public void TheXmlSerializerReadsBackItsOwnTypesAndCreatesNoOtherAssemblysType()
        {
            // Serialize returns an XmlDocument, and its OuterXml is read back into the same type.
            string xml = XmlSerializerCB.Serialize(new SSOUserProfile { UserName = "ann" }).OuterXml;

            Assert.Equal("ann", ((SSOUserProfile)XmlSerializerCB.DeSerialize(xml)).UserName);
            // An element that names a type from another assembly is refused with an XmlException
            // rather than being created.
            Assert.Throws<XmlException>(() => XmlSerializerCB.DeSerialize("<JObject type=\"Newtonsoft.Json.Linq.JObject\" assembly=\"Newtonsoft.Json.dll\" />"));
        }

        /// <summary>
        /// Takes arguments in pairs of group text and count, one pair per row. An odd count of
        /// arguments would index past the end. ChartRawDataTable gets its own copy of the table.
        /// </summary>
        private static CBChartResponse Chart(ChartType type, params object[] groupsAndCounts)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Group", typeof(string));
            table.Columns.Add("Count", typeof(int));
            for (int i = 0; i < groupsAndCounts.Length; i += 2)
                table.Rows.Add(groupsAndCounts[i], groupsAndCounts[i + 1]);
            return new CBChartResponse
            {
                ChartSettings = new MesaChartSettingsBase { ChartType = type, ChartName = "Matters" },
                ChartDataTable = table,
                ChartRawDataTable = table.Copy()
            };
        }

        /// <summary>
        /// The issue date and the total of 425 are fixed whatever the items are, so each test sets
        /// its items and discount to fit that total.
        /// </summary>
        private static InvoiceModel Invoice(params LineItemModel[] items)
        {
            return new InvoiceModel { IssueDate = "2026-03-31", InvoiceTotal = 425, LineItems = items.ToList() };
        }

        private static LineItemModel Item(int itemClass, decimal quantity, decimal price, decimal total, int day, string description)
        {
            return new LineItemModel { Class = itemClass, Quantity = quantity, Price = price, Total = total, Date = new DateTime(2026, 3, day), Description = description };
        }

        /// <summary>
        /// Splits the e-bill on Environment.NewLine and drops empty entries, so a trailing line
        /// break adds no empty row. FileData must not be null.
        /// </summary>
        private static string[] Lines(EBillResult result)
        {
            return result.FileData.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>The REST service as BillingHelper meets it: no data unless answered; the billing settings given.</summary>
        private static RecordingRest BillingRest(AllBillingSettings settings = null)
        {
            RecordingRest rest = new RecordingRest(null);
            // Without given settings, only an empty TimeSheetSettings is supplied. Every
            // Get_GetServerSettings request returns this same object.
            settings = settings ?? new AllBillingSettings { TimeSheetSettings = new TimeSheetSettings() };
            rest.Answers["Get_GetServerSettings"] = r => settings;
            return rest;
        }

        /// <summary>The fields of the last object of the type saved by Set_SaveObject (null when none).</summary>
        private static CBKeyValuePairCollection Saved(RecordingRest rest, int objectType)
        {
            // The check r[0] is CBObjectInfo keeps only the Set_SaveObject form that passes an
            // object info and a field collection. It leaves out the form that passes an id, a type
            // and a field array.
            CBAPIRequest save = rest.Sent.LastOrDefault(r => r.RequestMethod == "Set_SaveObject" && r[0] is CBObjectInfo && ((CBObjectInfo)r[0]).ObjectType == objectType);
            return save == null ? null : (CBKeyValuePairCollection)save[1];
        }

        /// <summary>The LEDES 1998B processor given its settings and invoice as GenerateEBill(invoiceId) does after loading them.</summary>
        private class Ledes98B : Ledes1998BProcessor
        {
            /// <summary>
            /// isFlatFee selects the flat-fee export. The other base arguments are left at null or
            /// false.
            /// </summary>
            public Ledes98B(bool isFlatFee) : base(null, false, false, false, isFlatFee)
            {
            }

            public EBillResult Export(InvoiceModel invoice, string lawFirmId)
            {
                // Each setting is a text value keyed by its LEDES column name. LAW_FIRM_ID comes
                // from the caller so that an empty id can be tested.
                InitializeSettings(new EBillSetting
                {
                    Settings = new List<EbillSettingsValue>
                    {
                        Text("INVOICE_NUMBER", "1042"), Text("CLIENT_ID", "C7"), Text("LAW_FIRM_MATTER_ID", "M9"),
                        Text("BILLING_START_DATE", "2026-03-01"), Text("BILLING_END_DATE", "2026-03-31"), Text("LAW_FIRM_ID", lawFirmId)
                    }
                });
                // The settings and the invoice are both set before GenerateEBill, which then uses
                // them without loading anything.
                InvoiceData = invoice;
                return GenerateEBill();
            }

            private static EbillSettingsValue Text(string key, string value)
            {
                return new EbillSettingsValue { Key = key, TextValue = value };
            }
        }
    }
}
