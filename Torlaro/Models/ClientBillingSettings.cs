/*
 * Holds the grid settings for a client billing grid and supplies nine default columns.
 * SetDefaultSettings fills them only when the grid has none. Each column is built from one shared
 * template, and the finished list is assigned at once.
 */
using System.Collections.Generic;
using MesaUtilities;

namespace Models {
	public class ClientBillingSettings {
		public CbGridSettings ClientBillingGridSettings { get; set; }

		public ClientBillingSettings() {
			ClientBillingGridSettings = new CbGridSettings();
		}

		/// <summary>
		/// Relies on ClientBillingGridSettings and its Columns being non-null. A grid that already
		/// has any column keeps its columns unchanged, so a repeat call, or a call after columns
		/// were loaded, does nothing.
		/// </summary>
		internal void SetDefaultSettings() {
			if (ClientBillingGridSettings.Columns.Count == 0) {
				List<GridColumn> columns = new List<GridColumn>();
				// Template holding the settings shared by every default column. Each column below
				// is built from it with CopyWithAdditions, passing 0 as the fifth argument
				// throughout.
				GridColumn col = new GridColumn() {
					Linkable = false,
					Filterable = false,
					Hide = "false",
					Printable = "true",
					LabelAlign = "left",
					ValueAlign = "left",
					Required = false,
					Clickable = false,
					IsDetail = null,
					HideFromGroupRow = false
				};

				columns.Add(col.CopyWithAdditions(null, null, null, "ClientName", 0, null, null, null, "Client Name", null, "10%", null, null, null, null, null, null, null, null, null, null, null, null, null));
				columns.Add(col.CopyWithAdditions(null, null, null, "Name", 0, null, null, null, "Matter Name", null, "20%", null, null, null, null, null, null, null, null, null, null, null, null, null));
				columns.Add(col.CopyWithAdditions(null, null, null, "LastBillDate", 0, null, null, null, "Last Bill Date", null, "8%", null, null, null, null, null, null, null, null, null, null, null, null, null));
				columns.Add(col.CopyWithAdditions(null, null, null, "UnbilledFees", 0, null, null, null, "Total Unbilled Fees for the Client", null, "15%", null, null, null, null, null, null, null, null, null, null, null, null, null));
				columns.Add(col.CopyWithAdditions(null, null, null, "UnbilledExpenses", 0, null, null, null, "Total Unbilled Expenses for the Client", null, "15%", null, null, null, null, null, null, null, null, null, null, null, null, null));
				columns.Add(col.CopyWithAdditions(null, null, null, "ARbalance", 0, null, null, null, "Total Open Accounts Receivable for the Client", null, "15%", null, null, null, null, null, null, null, null, null, null, null, null, null));
				// The last three columns pass "true" as the tenth argument and "center" as the
				// thirteenth; the two id columns also pass "right" as the fourteenth.
				columns.Add(col.CopyWithAdditions(null, null, null, "ActionName", 0, null, null, null, "Select", "true", "10%", null, "center", null, null, null, null, null, null, null, null, null, null, null));
				columns.Add(col.CopyWithAdditions(null, null, null, "ObjectId", 0, null, null, null, "ObjectId", "true", "8%", null, "center", "right", null, null, null, null, null, null, null, null, null, null));
				columns.Add(col.CopyWithAdditions(null, null, null, "ClientId", 0, null, null, null, "ClientId", "true", "8%", null, "center", "right", null, null, null, null, null, null, null, null, null, null));
				// Assigned only after all nine columns are built, replacing the grid's empty list
				// in one step.
				ClientBillingGridSettings.Columns = columns;
			}
		}
	}
}
