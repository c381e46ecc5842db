/*
 * Copies an array of signers into a four-column DataTable of name, user id, status and signed
 * time. It writes one row per signer in array order, duplicates included.
 */
using Torlaro;
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes
{
	public class CbDocuSignSignaturesTable : ITableSqlParameter
	{
		private List<DocuSignSigner> Signers { get; set; } = new List<DocuSignSigner>();

		public string TypeName => "CbDocuSignSignaturesTable";

		public CbDocuSignSignaturesTable()
		{
		}

		/// <summary>
		/// Creates a DataTableType for usage in passing to SQL SP as tvp param.
		/// </summary>
		public CbDocuSignSignaturesTable(DocuSignSigner[] signers)
		{
			// signers must not be null, because the foreach throws a NullReferenceException on a
			// null array.
			foreach (var signer in signers)
			{
				this.Signers.Add(signer);
			}
		}

		public DataTable ToDataTable()
		{
			var table = new DataTable();
			table.Columns.Add("signerName", typeof(string));
			table.Columns.Add("signatureUserId", typeof(Guid));
			table.Columns.Add("signedStatus", typeof(string));
			table.Columns.Add("signedDateTime", typeof(DateTime));

			foreach (var signer in this.Signers)
			{
				table.Rows.Add(signer.name, signer.userId, signer.status, signer.signedDateTime);
			}

			return table;
		}
	}
}
