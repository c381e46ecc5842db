/*
 * Gathers attendee responses in a set and writes each distinct one as a row of Outlook email and
 * response value.
 */
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
	public class CbEventAttendeeResponseTable : ITableSqlParameter
	{
		public string TypeName => "CbEventAttendeeResponseTable";

		private HashSet<MesaUtilities.EventAttendeeResponse> Responses { get; set; } = new HashSet<MesaUtilities.EventAttendeeResponse>();

		public CbEventAttendeeResponseTable()
		{
		}

		/// <summary>
		/// For updating an event's attendee responses.
		/// </summary>
		public CbEventAttendeeResponseTable(IEnumerable<MesaUtilities.EventAttendeeResponse> responses)
		{
			if (responses != null)
				this.Responses.UnionWith(responses);
		}

		/// <summary>
		/// The set's Add result is dropped, so adding a response equal to one already held does
		/// nothing and the caller is not told.
		/// </summary>
		public void Add(MesaUtilities.EventAttendeeResponse response)
		{
			this.Responses.Add(response);
		}

		public DataTable ToDataTable()
		{
			var table = new DataTable();
			table.Columns.Add("outlookEmail", typeof(string));
			table.Columns.Add("response", typeof(int));

			foreach (var r in this.Responses)
			{
				// InvitationResponse goes into an int column, so it must convert to int.
				table.Rows.Add(r.OutlookEmail, r.InvitationResponse);
			}

			return table;
		}
	}
}
