/*
 * Models for an AR report, from fetched rows to grid output and printed totals. ARReportData holds
 * one row, filled from an ARReportPartialRow, and GetRowId picks which of its ids keys that row
 * under the current view mode. ARColumns copies a data row and flattens it into string
 * dictionaries, either as a fixed field set or as one entry per configured grid column. For
 * printing, ARReportPrintModel holds a tree of ARReportPrintSection groups whose leaves are
 * ARReportPrintRow string maps. CalculateSubTotals walks that tree depth first, writing each
 * section's SubTotalRow and then the model's TotalRow, and GetDisplayValue renders one cell of a
 * row for a grid column.
 */
using MesaUtilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Models
{
    /// <summary>
    /// One report row. InitFromARReportPartialRow leaves UniqueType, Name, Timekeeper,
    /// MatterAttourney and AdditionalFields untouched, so those keep whatever values they already
    /// had.
    /// </summary>
    public class ARReportData
    {
        /// <summary>
        /// Default row key in GetRowId whenever details are hidden, except in GroupByInvoice mode.
        /// </summary>
        public Guid UniqueId { get; set; }
        public int UniqueType { get; set; }
        public Guid InvoicePaymentId { get; set; }
        public int InvoicePaymentType { get; set; }
        public string Originators { get; set; }
        public int DaysDiff { get; set; }
        public decimal Balance { get; set; }
        public bool IsPayment { get; set; }
        public DateTime RelatedDate { get; set; }
        public string Name { get; set; }
        public Guid TimekeeperRowGuid { get; set; }
        public string InvoicePaymentName { get; set; }
        public Guid ClientId { get; set; }
        public string Client { get; set; }
        public string MatterAttourney { get; set; }
        public string Timekeeper { get; set; }
        public Guid MatterId { get; set; }
        public string MatterName { get; set; }
        /// <summary>
        /// Passed on unchanged to ARColumns, where it becomes RequestedFields rather than
        /// AdditionalFields.
        /// </summary>
        public List<BasicField> AdditionalFields { get; set; }
        public decimal FeeTotal { get; set; }
        public decimal ExpenseTotal { get; set; }
        public decimal BillTotal { get; set; }

        /// <summary>
        /// Chooses the Guid that keys this row in the grid. String.Equals here is ordinal and case
        /// sensitive, and a null viewMode throws NullReferenceException. Timekeeper mode uses
        /// TimekeeperRowGuid with details and UniqueId without. GroupByInvoice always uses
        /// TimekeeperRowGuid and ignores both flags. Any other mode uses MatterId or
        /// InvoicePaymentId with details, depending on isClientGridMatterDetailMode, and UniqueId
        /// without. Example: viewMode "" with showDetails true and the matter flag false returns
        /// InvoicePaymentId.
        /// </summary>
        public Guid GetRowId(bool showDetails, string viewMode, bool isClientGridMatterDetailMode)
        {
            Guid result;
            if (viewMode.Equals("Timekeeper"))
            {
                if (showDetails)
                {
                    result = this.TimekeeperRowGuid;
                }
                else
                {
                    result = this.UniqueId;
                }
            }
            else if (viewMode.Equals("GroupByInvoice"))
            {
                result = this.TimekeeperRowGuid;
            }
            else if (showDetails)
            {
                if (isClientGridMatterDetailMode)
                {
                    result = this.MatterId;
                }
                else
                {
                    result = this.InvoicePaymentId;
                }
            }
            else
            {
                result = this.UniqueId;
            }
            return result;
        }

        /// <summary>
        /// Copies the partial row's values by plain assignment, with two renames: the partial row's
        /// Name becomes InvoicePaymentName and its Matter becomes MatterName. This object's own
        /// Name is not set here.
        /// </summary>
        public void InitFromARReportPartialRow(ARReportPartialRow dataPageRow)
        {
            this.UniqueId = dataPageRow.UniqueId;
            this.InvoicePaymentId = dataPageRow.InvoicePaymentId;
            this.InvoicePaymentType = dataPageRow.InvoicePaymentType;
            this.Originators = dataPageRow.Originators;
            this.Balance = dataPageRow.Balance;
            this.RelatedDate = dataPageRow.RelatedDate;
            this.DaysDiff = dataPageRow.DaysDiff;
            this.IsPayment = dataPageRow.IsPayment;
            this.InvoicePaymentName = dataPageRow.Name;
            this.TimekeeperRowGuid = dataPageRow.TimekeeperRowGuid;
            this.MatterId = dataPageRow.MatterId;
            this.MatterName = dataPageRow.Matter;
            this.Client = dataPageRow.Client;
            this.ClientId = dataPageRow.ClientId;
            this.FeeTotal = dataPageRow.FeeTotal;
            this.ExpenseTotal = dataPageRow.ExpenseTotal;
            this.BillTotal = dataPageRow.BillTotal;
        }
    }

    /// <summary>
    /// Flattened view of one ARReportData row prepared for output, together with the additional
    /// column definitions supplied by the caller.
    /// </summary>
    public class ARColumns
    {
        public Guid UniqueId { get; set; }
        public int UniqueType { get; set; }
        public Guid InvoicePaymentId { get; set; }
        public int InvoicePaymentType { get; set; }
        public string Name { get; set; }
        public string InvoicePaymentName { get; set; }
        public string Originators { get; set; }
        public Guid ClientId { get; set; }
        public string Client { get; set; }
        public string MatterAttourney { get; set; }
        public string Timekeeper { get; set; }
        public Guid MatterId { get; set; }
        public string MatterName { get; set; }
        public List<ARReportAdditionalColumn> AdditionalFields { get; set; }
        public List<BasicField> RequestedFields { get; set; }
        public decimal FeeTotal { get; set; }
        public decimal ExpenseTotal { get; set; }
        public decimal BillTotal { get; set; }
        public DateTime InvoicePaymentDate { get; set; }

        /// <summary>
        /// Copies every ARReportData property that has a slot here. RelatedDate is stored as
        /// InvoicePaymentDate, the row's AdditionalFields list becomes RequestedFields, and the
        /// additionalFields argument becomes AdditionalFields. Both lists are stored as references,
        /// so later changes to either list show through here.
        /// </summary>
        public ARColumns(ARReportData data, List<ARReportAdditionalColumn> additionalFields)
        {
            this.UniqueId = data.UniqueId;
            this.UniqueType = data.UniqueType;
            this.InvoicePaymentId = data.InvoicePaymentId;
            this.InvoicePaymentType = data.InvoicePaymentType;
            this.Name = data.Name;
            this.InvoicePaymentName = data.InvoicePaymentName;
            this.Originators = data.Originators;
            this.ClientId = data.ClientId;
            this.Client = data.Client;
            this.MatterAttourney = data.MatterAttourney;
            this.Timekeeper = data.Timekeeper;
            this.MatterId = data.MatterId;
            this.MatterName = data.MatterName;
            this.FeeTotal = data.FeeTotal;
            this.ExpenseTotal = data.ExpenseTotal;
            this.BillTotal = data.BillTotal;
            this.InvoicePaymentDate = data.RelatedDate;
            this.RequestedFields = data.AdditionalFields;
            this.AdditionalFields = additionalFields;
        }

        /// <summary>
        /// Builds a fixed map of 13 entries keyed by property name, without reference to any grid
        /// settings. The date and the decimals use their default ToString, so they follow the
        /// current culture. String properties may be stored as null values. ClientId, Client,
        /// MatterAttourney and Timekeeper are left out.
        /// </summary>
        public Dictionary<string, string> ToStringDictionary()
        {
            return new Dictionary<string, string>()
            {
                { "UniqueId", this.UniqueId.ToString() },
                { "UniqueType", this.UniqueType.ToString() },
                { "InvoicePaymentId", this.InvoicePaymentId.ToString() },
                { "InvoicePaymentType", this.InvoicePaymentType.ToString() },
                { "InvoicePaymentDate", this.InvoicePaymentDate.ToString() },
                { "Name", this.Name },
                { "InvoicePaymentName", this.InvoicePaymentName },
                { "Originators", this.Originators },
                { "MatterId", this.MatterId.ToString() },
                { "MatterName", this.MatterName },
                { "FeeTotal", this.FeeTotal.ToString() },
                { "ExpenseTotal", this.ExpenseTotal.ToString() },
                { "BillTotal", this.BillTotal.ToString() }
            };
        }

        /// <summary>
        /// Adds one entry per grid column whose DataField names a known property, in column order.
        /// Columns with an empty or unrecognised DataField are skipped. Because Dictionary.Add is
        /// used, two columns producing the same key throw ArgumentException. A total column with a
        /// null Label throws ArgumentNullException.
        /// </summary>
        public Dictionary<string, string> ToDictionary(ARReportGridSettings gridSettings)
        {
            var result = new Dictionary<string, string>(gridSettings.Columns.Count);
            foreach (var column in gridSettings.Columns)
            {
                if (!string.IsNullOrEmpty(column.DataField))
                {
                    string str;
                    switch (column.DataField)
                    {
                        case "UniqueId":
                            result.Add(column.DataField, this.UniqueId.ToString());
                            break;
                        case "UniqueType":
                            result.Add(column.DataField, this.UniqueType.ToString());
                            break;
                        case "InvoicePaymentId":
                            result.Add(column.DataField, this.InvoicePaymentId.ToString());
                            break;
                        case "InvoicePaymentType":
                            result.Add(column.DataField, this.InvoicePaymentType.ToString());
                            break;
                        case "InvoicePaymentDate":
                            // With no column format, the date uses the standard short date pattern
                            // "d" of the current culture.
                            if (string.IsNullOrEmpty(column.Format))
                            {
                                str = "d";
                            }
                            else
                            {
                                str = column.Format;
                            }
                            result.Add(column.DataField, this.InvoicePaymentDate.ToString(str));
                            break;
                        case "Name":
                            result.Add(column.DataField, this.Name);
                            break;
                        case "InvoicePaymentName":
                            result.Add(column.DataField, this.InvoicePaymentName);
                            break;
                        case "Originators":
                            result.Add(column.DataField, this.Originators);
                            break;
                        case "MatterId":
                            result.Add(column.DataField, this.MatterId.ToString());
                            break;
                        case "MatterName":
                            result.Add(column.DataField, this.MatterName);
                            break;
                        case "MatterAttourney":
                            result.Add(column.DataField, this.MatterAttourney);
                            break;
                        case "Client":
                            result.Add(column.DataField, this.Client);
                            break;
                        case "FeeTotal":
                            // The three totals are keyed by Label rather than DataField, so
                            // readers of this map must look them up by Label. GetDisplayValue also
                            // reads number columns by Label.
                            result.Add(column.Label, this.FeeTotal.ToString());
                            break;
                        case "ExpenseTotal":
                            result.Add(column.Label, this.ExpenseTotal.ToString());
                            break;
                        case "BillTotal":
                            result.Add(column.Label, this.BillTotal.ToString());
                            break;
                        case "Timekeeper":
                            result.Add(column.DataField, this.Timekeeper);
                            break;
                        default:
                            break;
                    }
                }
            }
            return result;
        }

    }

    public class ARReportAdditionalColumn
    {
        public string Label { get; set; }
        public decimal Value { get; set; }
        public int MinTime { get; set; }
        public int MaxTime { get; set; }
    }

    /// <summary>
    /// Root of the print layout: the top-level sections, the grand totals, the column settings used
    /// for rendering, the details flag and an optional as-of date.
    /// </summary>
    public class ARReportPrintModel
    {
        public List<ARReportPrintSection> PrintSections { get; set; }
        public Dictionary<string, decimal> TotalRow { get; set; }
        public ARReportGridSettings ColumnsSettings { get; set; }
        public bool ShowDetails { get; set; }
        public DateTime? AsOfDate { get; set; }

        /// <summary>
        /// Fills TotalRow with one sum per key in numberFieldKeys, taken across all top-level
        /// sections. Every key starts at 0, so a key that no section reports still appears with
        /// value 0. A duplicate key in the list makes Dictionary.Add throw ArgumentException. Each
        /// section call also rewrites that section's SubTotalRow and those of all its descendants,
        /// so after this call every reachable section holds fresh subtotals. Example: sections
        /// totalling FeeTotal 100 and 50 give TotalRow FeeTotal 150.
        /// </summary>
        public void CalculateSubTotals(List<string> numberFieldKeys, bool areRowsPreCalculated = false)
        {
            var result = new Dictionary<string, decimal>();
            
            foreach (string key in numberFieldKeys)
            {
                result.Add(key, 0);
            }

            foreach (var section in PrintSections)
            {
                // areRowsPreCalculated is passed down unchanged, so the whole tree either parses
                // row values or reuses its stored subtotals.
                var sectionSubTotal = section.CalculateSubTotals(numberFieldKeys, areRowsPreCalculated);
                foreach (string key in numberFieldKeys)
                {
                    decimal sectionSubTotalValue;
                    if (sectionSubTotal.TryGetValue(key, out sectionSubTotalValue))
                    {
                        decimal resultSubtotalValue;
                        if (result.TryGetValue(key, out resultSubtotalValue))
                        {
                            result[key] = (resultSubtotalValue + sectionSubTotalValue);
                        }
                        else
                        {
                            result[key] = sectionSubTotalValue;
                        }
                    }
                }
            }
            // Replaces TotalRow with a new dictionary rather than updating the old one.
            this.TotalRow = result;
        }
    }

    /// <summary>
    /// One group in the print tree. A section may hold nested SubSections keyed by name, its own
    /// rows, or both, and CalculateSubTotals adds up both.
    /// </summary>
    public class ARReportPrintSection
    {
        private string _groupName;
        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                // Null or empty names are stored as "None", so GroupName never reads back empty
                // once it has been set. Before any set it is null.
                if (!string.IsNullOrEmpty(value))
                {
                    _groupName = value;
                }
                else
                {
                    _groupName = "None";
                }
            }
        }
        public Dictionary<string, ARReportPrintSection> SubSections { get; set; }
        public List<ARReportPrintRow> RowsInSection { get; set; }
        public Dictionary<string, decimal> SubTotalRow { get; set; }

        /// <summary>
        /// All three collections start empty, so the traversal and total methods can read them on a
        /// new section without null checks.
        /// </summary>
        public ARReportPrintSection()
        {
            SubSections = new Dictionary<string, ARReportPrintSection>();
            RowsInSection = new List<ARReportPrintRow>();
            SubTotalRow = new Dictionary<string, decimal>();
        }

        /// <summary>
        /// Returns the row reached by descending through the first subsection at each level, or
        /// null. Subsections take precedence over the section's own rows. If the first subsection
        /// holds nothing, the result is null, even when later subsections or this section's rows
        /// are not empty.
        /// </summary>
        public ARReportPrintRow GetFirstRowInSection()
        {
            ARReportPrintRow result = null;
            if(this.SubSections.Count > 0)
            {
                // First() follows the dictionary's enumeration order.
                result = SubSections.First().Value.GetFirstRowInSection();
            }else if (RowsInSection.Count > 0)
            {
                result = RowsInSection[0];
            }
            return result;
        }

        /// <summary>
        /// Returns, and stores in SubTotalRow, the sum for each key in numberFieldKeys over this
        /// section and everything below it. Subsection totals are computed recursively first. Then
        /// either the values already in SubTotalRow are added (pre-calculated mode), or each row's
        /// string value is parsed and added. Every key starts at 0, and a key missing from a row or
        /// subsection adds nothing.
        /// </summary>
        public Dictionary<string, decimal> CalculateSubTotals(List<string> numberFieldKeys, bool areRowsPreCalculated = false)
        {
            Dictionary<string, decimal> result = new Dictionary<string, decimal>();
            foreach (string key in numberFieldKeys)
            {
                result.Add(key, 0);
            }
            if (SubSections.Count > 0)
            {
                foreach (var section in SubSections.Values)
                {
                    var sectionSubTotal = section.CalculateSubTotals(numberFieldKeys, areRowsPreCalculated);
                    foreach (string key in numberFieldKeys)
                    {
                        decimal sectionSubTotalValue;
                        if (sectionSubTotal.TryGetValue(key, out sectionSubTotalValue))
                        {
                            decimal resultSubtotalValue;
                            if (result.TryGetValue(key, out resultSubtotalValue))
                            {
                                result[key] = resultSubtotalValue + sectionSubTotalValue;
                            }
                            else
                            {
                                result[key] = sectionSubTotalValue;
                            }
                        }
                    }
                }
            }
            // In pre-calculated mode the rows are not read at all. Whatever SubTotalRow held
            // before this call is added on top of the subsection sums. Because the result is then
            // written back to SubTotalRow, a second call in this mode starts from the totals the
            // first call produced.
            if (areRowsPreCalculated)
            {
                foreach (string key in numberFieldKeys)
                {
                    decimal rowSubTotalValue;
                    if (SubTotalRow.TryGetValue(key, out rowSubTotalValue))
                    {
                        decimal resultSubtotalValue;
                        if (result.TryGetValue(key, out resultSubtotalValue))
                        {
                            result[key] = resultSubtotalValue + rowSubTotalValue;
                        }
                        else
                        {
                            result[key] = rowSubTotalValue;
                        }
                    }
                }
            }
            else
            {
                // Example: two rows with FeeTotal "10.50" and "4" give 14.50.
                foreach (var row in RowsInSection)
                {
                    foreach (string key in numberFieldKeys)
                    {
                        string colValue;
                        if (row.ColValues.TryGetValue(key, out colValue))
                        {
                            decimal rowSubTotalValue;
                            if (result.TryGetValue(key, out rowSubTotalValue))
                            {
                                // decimal.Parse uses the current culture. It throws
                                // FormatException for non-numeric text and ArgumentNullException
                                // for null. So every row value stored under a number key must be a
                                // plain number string; a currency string such as "$4.00" would
                                // throw.
                                result[key] = rowSubTotalValue + decimal.Parse(colValue);
                            }
                            else
                            {
                                result[key] = decimal.Parse(colValue);
                            }
                        }
                    }
                }
            }
            // The new dictionary replaces the stored SubTotalRow, so in row mode any values set on
            // it before the call are discarded.
            this.SubTotalRow = result;
            return this.SubTotalRow;
        }
    }

    /// <summary>
    /// One printed row: its column values as strings, keyed by DataField, by Label or by link
    /// property names, depending on the column.
    /// </summary>
    public class ARReportPrintRow
    {
        public Dictionary<string, string> ColValues { get; set; }

        public ARReportPrintRow()
        {
            ColValues = new Dictionary<string, string>();
        }

        /// <summary>
        /// Chooses a column's text by testing, in order, number columns, linkable columns, field
        /// columns and then plain columns. The first branch that matches decides the result, even
        /// when it finds nothing. A null value and a missing key in the last two branches both
        /// yield an empty string.
        /// </summary>
        public  string GetDisplayValue(GridColumn column)
        {
            string result = string.Empty;
            // When DataFieldEquals("NumberField") is true, the value is read by Label without a
            // ContainsKey check, so a missing Label throws KeyNotFoundException. Other number
            // columns whose Label is absent fall through to the later branches.
            if (column.DataFieldEquals("NumberField") || (column.DataType == "number" && ColValues.ContainsKey(column.Label)))
            {
                result = ColValues[column.Label];
            }
            else if (column.Linkable)
            {
                string linked = string.Empty;
                if (ColValues.ContainsKey(column.LinkNameProperty))
                {
                    linked = ColValues[column.LinkNameProperty];
                }
                // A missing or empty link name shows "None", and the link type is then not read.
                if (string.IsNullOrEmpty(linked))
                {
                    result = "None";
                }
                else
                {
                    // The link type is read with the indexer and int.Parse, so a missing
                    // LinkTypeProperty entry throws KeyNotFoundException and non-integer text
                    // throws FormatException. Types 30, 47 and 48 get the Invoice, Credit and
                    // Payment prefixes, and any other type shows the bare name. Example: name 1001
                    // with type 30 gives "Invoice: 1001".
                    switch (int.Parse(ColValues[column.LinkTypeProperty]))
                    {
                        case 30:
                            linked = "Invoice: " + linked;
                            break;
                        case 47:
                            linked = "Credit: " + linked;
                            break;
                        case 48:
                            linked = "Payment: " + linked;
                            break;
                    }
                    result = linked;
                }
            }else if(column.FieldId != null || column.ItemType > 0)
            {
                if (ColValues.ContainsKey(column.Label))
                {
                    result = ColValues[column.Label];
                }
                else if (ColValues.ContainsKey(column.DataField))
                {
                    result = ColValues[column.DataField];
                }
            }
            else
            {
                if (ColValues.ContainsKey(column.DataField))
                {
                    result = ColValues[column.DataField];
                }
            }
            if (result == null)
            {
                result = string.Empty;
            }
            return result;
        }
    }
}
