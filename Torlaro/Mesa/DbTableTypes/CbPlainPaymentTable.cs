using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa.DbTableTypes
{
	/// <summary>
	/// Column set for plain payment records, in the order of the table type below.
	/// </summary>
	public class CbPlainPaymentTable : ITableSqlParameter
	{
		public List<PlainPaymentModel> PlainPayments { get; set; }

		public string TypeName => "CbPlainPaymentTable";

		#region constructors

		public CbPlainPaymentTable()
		{
			// Starts as an empty list so Add works without a null check.
			this.PlainPayments = new List<PlainPaymentModel>();
		}

		public CbPlainPaymentTable(IEnumerable<PlainPaymentModel> plainPayments)
		{
			this.PlainPayments = new List<PlainPaymentModel>();
			if (plainPayments != null)
			{
				this.PlainPayments.AddRange(plainPayments);
			}
		}
		#endregion

		public void Add(PlainPaymentModel plainPaymentModel)
		{
			this.PlainPayments.Add(plainPaymentModel);
		}

		/// <summary>
		/// Needs to match the TSQL data type
		/// CREATE TYPE [dbo].[CbPlainPaymentTable] AS TABLE(
		///	[ReferenceNumber] [varchar](10) Not NULL,
		///	[InvoiceNumber] [varchar](10) Not NULL,
		///	[PaymentDate] [datetimeoffset](7) Not NULL,
		///	[ReceivedFrom] [varchar](500) Not NULL,
		///	[ClientName] [varchar](500) Not NULL,
		///	[ClientEmail] [varchar](500) Not NULL,
		///	[BillNumber] [varchar](10) Not NULL,
		///	[MatterNumber] [varchar](10) Not NULL,
		///	[PaymentType] [varchar](10) Not NULL,
		///	[Note] [varchar](2500) Not NULL,
		///	[Amount] [decimal](18, 2) Not NULL,
		///	[Fees] [decimal](18, 2) Not NULL,
		///	[TotalAmount] [decimal](18, 2) Not NULL,
		///	[PaymentStatus] [varchar](10) Not NULL,
		/// )
		///  GO
		/// </summary>
		public DataTable ToDataTable()
		{
			// Create a table to store the values
			var table = new DataTable();
			// The table type uses varchar(10) for this and several other columns. Longer strings
			// fail or are cut off on the server, so callers must keep them to 10 characters.
			table.Columns.Add("referencenumber", typeof(string));
			table.Columns.Add("invoicenumber", typeof(string));
			// Sent into a datetimeoffset column from a DateTime value.
			table.Columns.Add("paymentdate", typeof(DateTime));
			table.Columns.Add("receivedfrom", typeof(string));
			table.Columns.Add("clientname", typeof(string));
			table.Columns.Add("clientemail", typeof(string));
			table.Columns.Add("billnumber", typeof(string));
			table.Columns.Add("matternumber", typeof(string));
			table.Columns.Add("paymenttype", typeof(string));
			// Limited to 2500 characters by the table type.
			table.Columns.Add("note", typeof(string));
			// Amount, fees and total are sent as given; nothing here checks that total equals
			// amount plus fees.
			table.Columns.Add("amount", typeof(decimal));
			table.Columns.Add("fees", typeof(decimal));
			table.Columns.Add("totalamount", typeof(decimal));
			table.Columns.Add("paymentstatus", typeof(string));
			foreach (var plainPayment in PlainPayments)
			{
				// Arguments are placed by position; they must stay in step with the column list.
				table.Rows.Add(plainPayment.ReferenceNumber, plainPayment.InvoiceNumber, plainPayment.PaymentDate,
					plainPayment.ReceivedFrom, plainPayment.ClientName, plainPayment.ClientEmail, plainPayment.BillNumber,
					plainPayment.MatterNumber, plainPayment.PaymentType, plainPayment.Note, plainPayment.Amount,
					plainPayment.Fees, plainPayment.TotalAmount, plainPayment.PaymentStatus);
			}

			return table;
		}
	}
}
