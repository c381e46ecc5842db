/*
 * Collects mail log messages in order and writes them as a DataTable of type, message, time and
 * position, with Count reporting how many are held.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
	public class CbMailCommunicationsTable : ITableSqlParameter
	{
		public string TypeName => nameof(CbMailCommunicationsTable);

		public int Count => LogMessages.Count;

		private List<MesaUtilities.CBMailLogMessage> LogMessages { get; } = new List<MesaUtilities.CBMailLogMessage>();

		public CbMailCommunicationsTable()
		{
		}

		public CbMailCommunicationsTable(IList<MesaUtilities.CBMailLogMessage> logMessages)
		{
			if (logMessages == null)
				return;

			this.LogMessages.AddRange(logMessages);
		}

		public void Add(MesaUtilities.CBMailLogMessage logMessage)
		{
			this.LogMessages.Add(logMessage);
		}

		public DataTable ToDataTable()
		{
			var table = new DataTable();
			table.Columns.Add("logType", typeof(int));
			table.Columns.Add("logMessage", typeof(string));
			table.Columns.Add("logTime", typeof(DateTime));
			table.Columns.Add("pos", typeof(int));

			// pos records each message's place in the list, so three messages get 0, 1 and 2. The
			// list keeps duplicates, and each one gets its own pos.
			for (var n = 0; n < this.LogMessages.Count; ++n)
			{
				var logMessage = this.LogMessages[n];
				// The message type is cast to int for the int logType column.
				table.Rows.Add((int)logMessage.Type, logMessage.Message, logMessage.LogTime, n);
			}

			return table;
		}
	}
}
