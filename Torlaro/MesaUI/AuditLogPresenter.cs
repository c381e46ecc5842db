using System;
using System.Collections.Generic;
using System.Data;
using Mesa;
using MesaUtilities;

namespace MesaUI
{
	/// <summary>
	/// The history grid's data: the newest page of the change log (of one record when ObjectId is set),
	/// newest change first.
	/// </summary>
	public class AuditLogPresenter : VirtualGridPresenter
	{
		private const int AllObjectTypes = -1;
		private const int PageSize = 100;

		public AuditLogPresenter(VirtualGrid view)
			: base(view)
		{
		}

		/// <summary>The record whose changes are listed; empty lists all changes.</summary>
		public Guid ObjectId { get; set; }

		public override void Reload()
		{
			MesaApiUi mesaApiUi = AppMain.mesaApiUi;
			DataTable page = null;
			if (mesaApiUi != null && mesaApiUi.LoggedIn)
			{
				int totalRows;
				List<AuditLogSortCriteria> sort = new List<AuditLogSortCriteria> { new AuditLogSortCriteria("modificationdate", SortDirection.Descending) };
				Guid resultSetId = mesaApiUi.AuditLogFilterLog(ObjectId, Guid.Empty, AllObjectTypes, DateTime.MinValue, DateTime.MaxValue, sort, out totalRows);
				if (resultSetId != Guid.Empty && totalRows > 0)
				{
					page = mesaApiUi.AuditLogGetLogPage(resultSetId, 1, PageSize);
				}
			}
			View.SetData(page);
		}
	}
}
