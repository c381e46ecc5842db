using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa
{
	/// <summary>
	/// The delete log: the items deleted, by whom and when, filtered and paged as the change log is.
	/// </summary>
	public class DeleteLogForm : AuditLogViewBase
	{
		public DeleteLogForm()
			: base("Delete Log")
		{
		}

		protected override Guid Filter(Guid userId, int objectType, DateTime minDate, DateTime maxDate, List<AuditLogSortCriteria> sortCriteria, out int totalRowCount)
		{
			return mesaApiUi.AuditLogFilterDeleteLog(userId, objectType, minDate, maxDate, sortCriteria, out totalRowCount);
		}

		protected override DataTable GetPage(Guid resultSetId, int minRow, int pageSize)
		{
			return mesaApiUi.AuditLogGetDeleteLogPage(resultSetId, minRow, pageSize);
		}
	}
}
