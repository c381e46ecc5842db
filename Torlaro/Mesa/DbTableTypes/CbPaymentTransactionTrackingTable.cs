using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa.DbTableTypes
{
	/// <summary>
	/// Column set for payment transaction tracking rows. Columns go in the same order as the table
	/// type described below.
	/// </summary>
	public class CbPaymentTransactionTrackingTable : ITableSqlParameter
	{
		public List<PaymentTransactionTrackingModel> PaymentTransactionTrackings { get; set; }

		public string TypeName => "CbPaymentTransactionTrackingTable";

		#region constructors

		public CbPaymentTransactionTrackingTable()
		{
			// The list is created at construction, so Add and ToDataTable never see a null list
			// unless the property is reassigned.
			this.PaymentTransactionTrackings = new List<PaymentTransactionTrackingModel>();
		}

		public CbPaymentTransactionTrackingTable(IEnumerable<PaymentTransactionTrackingModel> paymentTransactionTrackings)
		{
			this.PaymentTransactionTrackings = new List<PaymentTransactionTrackingModel>();
			if (paymentTransactionTrackings != null)
			{
				this.PaymentTransactionTrackings.AddRange(paymentTransactionTrackings);
			}
		}
		#endregion

		public void Add(PaymentTransactionTrackingModel paymentTransactionTrackingModel)
		{
			this.PaymentTransactionTrackings.Add(paymentTransactionTrackingModel);
		}

		/// <summary>
		/// Needs to match the TSQL data type
		/// CREATE TYPE [dbo].[CbPaymentTransactionTrackingTable] AS TABLE(
		/// [Processor] [nvarchar](50) Not NULL,
		/// [TransactionId] [nvarchar](50) Not NULL,
		/// [RelatedTransactionId] [nvarchar](50) Not NULL,
		/// [DateFunded] [datetimeoffset](7) Not NULL,
		/// [DateFundMoved] [datetimeoffset](7) Not NULL,
		/// [ToAccountType] [nvarchar](50) Not NULL,
		/// [TransactionStatus] [nvarchar](50) Not NULL,
		/// [PaymentType] [nvarchar](50) Not NULL,
		/// [BillableId] [uniqueidentifier] NULL,
		/// [InvoiceId][uniqueidentifier] NULL,
		/// [PaymentId][uniqueidentifier] NULL,
		/// [TransactionAmount] [decimal](18, 2) NOT NULL,
		/// )
		///  GO
		/// </summary>
		public DataTable ToDataTable()
		{
			var table = new DataTable();
			// Column order and types must follow the table type field by field. DataTable columns
			// are matched by position, not by name, when sent as a table-valued parameter.
			table.Columns.Add("processor", typeof(string));
			table.Columns.Add("transactionId", typeof(string));
			table.Columns.Add("relatedTransactionId", typeof(string));
			// The SQL type is datetimeoffset, but this column is DateTime, so the offset comes
			// from how the value is converted when sent.
			table.Columns.Add("dateFunded", typeof(DateTime));
			table.Columns.Add("dateFundMoved", typeof(DateTime));
			table.Columns.Add("toAccountType", typeof(string));
			table.Columns.Add("transactionStatus", typeof(string));
			table.Columns.Add("paymentType", typeof(string));
			// These three ids allow NULL in the table type; the other columns are declared NOT
			// NULL.
			table.Columns.Add("billableId", typeof(Guid));
			table.Columns.Add("invoiceId", typeof(Guid));
			table.Columns.Add("paymentId", typeof(Guid));
			// Maps to decimal(18, 2); values with more than two decimal places are rounded or
			// rejected by the server.
			table.Columns.Add("transactionAmount", typeof(Decimal));

			foreach (var paymentTransactionTracking in PaymentTransactionTrackings)
			{
				// Arguments are placed by position; adding or reordering a column requires
				// changing this call in the same way.
				table.Rows.Add(paymentTransactionTracking.Processor, paymentTransactionTracking.TransactionId, paymentTransactionTracking.RelatedTransactionId,
					paymentTransactionTracking.DateFunded, paymentTransactionTracking.DateFundMoved, paymentTransactionTracking.ToAccountType,
					paymentTransactionTracking.TransactionStatus, paymentTransactionTracking.PaymentType, paymentTransactionTracking.BillableId,
					paymentTransactionTracking.InvoiceId, paymentTransactionTracking.PaymentId, paymentTransactionTracking.TransactionAmount);
			}

			return table;
		}
	}
}
