using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa.DbTableTypes
{
	/// <summary>
	/// Column set for reconciliation requests on plain payments.
	/// </summary>
	public class CbPlainPaymentObjectsReconciliationTable : ITableSqlParameter
	{
		public List<ReconciliationRequestModel> ReconciliationRequestModels { get; set; }

		public string TypeName => "CbPlainPaymentObjectsReconciliationTable";

		#region constructors

		public CbPlainPaymentObjectsReconciliationTable()
		{
			// Starts as an empty list so Add works without a null check.
			this.ReconciliationRequestModels = new List<ReconciliationRequestModel>();
		}

		public CbPlainPaymentObjectsReconciliationTable(IEnumerable<ReconciliationRequestModel> reconciliationRequestModels)
		{
			this.ReconciliationRequestModels = new List<ReconciliationRequestModel>();
			if (reconciliationRequestModels != null)
			{
				this.ReconciliationRequestModels.AddRange(reconciliationRequestModels);
			}
		}
		#endregion

		public void Add(ReconciliationRequestModel reconciliationRequestModel)
		{
			this.ReconciliationRequestModels.Add(reconciliationRequestModel);
		}

		/// <summary>
		/// Needs to match the TSQL data type
		/// CREATE TYPE [dbo].[CbPlainPaymentObjectsReconciliationTable] AS TABLE(
		///	[PlainPaymentId] [INT] Not NULL,
		///	[ClientObjectId] [uniqueidentifier] NULL,
		///	[MatterObjectId] [uniqueidentifier] NULL,
		///	[InvoiceObjectId] [uniqueidentifier] NULL,
		///	[NewClientCreated] [bit] NOT NULL,
		///	[CancelClientObjectId] [bit] NOT NULL,
		///	[CancelMatterObjectId] [bit] NOT NULL,
		///	[CancelInvoiceObjectId] [bit] NOT NULL,
		/// )
		///  GO
		/// </summary>
		public DataTable ToDataTable()
		{
			// Create a table to store the values
			var table = new DataTable();
			// Column order must follow the table type below, because values are matched by
			// position. The lowercase names do not matter for matching.
			table.Columns.Add("plainpaymentid", typeof(int));
			// The three object ids may be NULL in the table type; the four flags may not.
			table.Columns.Add("clientobjectid", typeof(Guid));
			table.Columns.Add("matterobjectid", typeof(Guid));
			table.Columns.Add("invoiceobjectid", typeof(Guid));
			table.Columns.Add("newclientcreated", typeof(bool));
			table.Columns.Add("cancelclientobjectId", typeof(bool));
			table.Columns.Add("cancelmatterobjectId", typeof(bool));
			table.Columns.Add("cancelinvoiceobjectid", typeof(bool));
			foreach (var reconciliationRequestModel in ReconciliationRequestModels)
			{
				// BillObjectId fills the invoiceobjectid column, and CancelBillObjectId fills
				// cancelinvoiceobjectid.
				table.Rows.Add(reconciliationRequestModel.PlainPaymentId, reconciliationRequestModel.ClientObjectId, reconciliationRequestModel.MatterObjectId,
					reconciliationRequestModel.BillObjectId, reconciliationRequestModel.NewClientCreated, reconciliationRequestModel.CancelClientObjectId,
					reconciliationRequestModel.CancelMatterObjectId, reconciliationRequestModel.CancelBillObjectId);
			}

			return table;
		}
	}
}
