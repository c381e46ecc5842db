/*
 * Holds the column and group layout for an AR report grid. SetColumns appends a preset set of
 * columns chosen by a grid type string. Copy produces an independent instance. FindColumn looks a
 * column up by data field, or by label for number-field columns.
 */
using System.Collections.Generic;
using MesaUtilities;

namespace Models {
	public class ARReportGridSettings {
		public List<GridColumn> Columns { get; set; }
		public bool IsClientGridMatterDetailMode { get; set; }

		public List<string> Groups { get; set; }

		/// <summary>
		/// Both lists start empty, so SetColumns, Copy and FindColumn can add to or search them
		/// without null checks.
		/// </summary>
		public ARReportGridSettings() {
			Columns = new List<GridColumn>();
			Groups = new List<string>();
		}

		/// <summary>
		/// The match on gridType is case-sensitive and calls Equals on it, so gridType must not be
		/// null. Any other value, including the default empty string, takes the final branch.
		/// Columns are appended without clearing, so a second call adds the whole set again.
		/// </summary>
		public void SetColumns(string gridType = "") {
			// Template holding the settings shared by every column in each branch; each column is
			// built from it with CopyWithAdditions and positional arguments.
			GridColumn col = new GridColumn() {
				Hide = "false",
				Printable = "true",
				LabelAlign = "left",
				ValueAlign = "left",
				DataType = "string"
			};
			if (gridType.Equals("Client")) {
				Columns.Add(col.CopyWithAdditions(null, true, null, "UniqueId", null, null, null, null, "Client", null, "37%", null, null, null, null, null, null, null, "Name", "UniqueType", "Name", false, null, null));
				Columns.Add(col.CopyWithAdditions(null, true, null, "InvoicePaymentId", null, null, null, null, "Name", null, "37%", null, null, null, null, null, null, null, "InvoicePaymentName", "InvoicePaymentType", null, true, null, null));
			} else if (gridType.Equals("Timekeeper")) {
				Columns.Add(col.CopyWithAdditions(null, true, null, "UniqueId", null, null, null, null, "Timekeeper", null, "37%", null, null, null, null, null, null, null, "Name", "UniqueType", "Name", false, null, null));
				Columns.Add(col.CopyWithAdditions(null, true, null, "InvoicePaymentId", null, null, null, null, "Invoice Name", null, "37%", null, null, null, null, null, null, null, "InvoicePaymentName", "InvoicePaymentType", null, true, null, null));

			} else if (gridType.Equals("GroupByInvoice")) {
				// Unlike the other branches, the first three columns pass "true" as the tenth
				// argument, and the last one passes true as the final argument.
				Columns.Add(col.CopyWithAdditions(null, null, null, "Client", null, null, null, null, "Client", "true", null, null, null, null, null, null, null, null, null, null, "Client", false, null, null));
                Columns.Add(col.CopyWithAdditions(null, null, null, "MatterAttourney", null, null, null, null, "MatterAttourney", "true", null, null, null, null, null, null, null, null, null, null, "MatterAttourney", false, null, null));
                Columns.Add(col.CopyWithAdditions(null, null, null, "InvoicePaymentId", null, null, null, null, "InvoicePaymentName", "true", "37%", null, null, null, null, null, null, null, null, null, "InvoicePaymentName", false, null, null));
                Columns.Add(col.CopyWithAdditions(null, true, null, "UniqueId", null, null, null, null, "Timekeeper", null, "30%", null, null, null, null, null, null, null, "Name", "UniqueType", "Name", false, null, true));
			}
			else {
				// Fallback set of three columns whose widths total 25% + 37% + 12% = 74%, the same
				// total as the two 37% columns in the Client and Timekeeper branches.
				Columns.Add(col.CopyWithAdditions(null, true, null, "UniqueId", null, null, null, null, "Matter", null, "25%", null, null, null, null, null, null, null, "Name", "UniqueType", "Name", false, null, null));
				Columns.Add(col.CopyWithAdditions(null, true, null, "InvoicePaymentId", null, null, null, null, "Name", null, "37%", null, null, null, null, null, null, null, "InvoicePaymentName", "InvoicePaymentType", null, true, null, null));
				Columns.Add(col.CopyWithAdditions(null, null, null, "Originators", null, null, null, null, "Originator(s)", null, "12%", null, null, null, null, null, null, null, null, null, null, false, null, null));
            }
		}

		/// <summary>
		/// Each column is replaced by the result of its own Copy, and the group strings are added
		/// into the new Groups list, so adding or removing items in one instance's lists leaves the
		/// other unchanged. IsClientGridMatterDetailMode is not carried over and stays false in the
		/// result.
		/// </summary>
		public ARReportGridSettings Copy() {
			ARReportGridSettings settings = new ARReportGridSettings();
			foreach (GridColumn column in Columns)
				settings.Columns.Add(column.Copy());
			settings.Groups.AddRange(Groups);
			return settings;
		}

		/// <summary>
		/// Returns null for a null or empty dataField; List.Find also yields null when no column
		/// matches.
		/// </summary>
		public GridColumn FindColumn(string dataField) {
			if (string.IsNullOrEmpty(dataField))
				return null;
			// For columns where DataFieldEquals("NumberField") holds, dataField is compared with
			// Label; for all others it is compared with DataField. The first match in list order
			// is returned.
			return Columns.Find(col => !col.DataFieldEquals("NumberField") ? dataField.Equals(col.DataField) : dataField.Equals(col.Label));
		}
	}
}
