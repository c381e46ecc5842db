using System;
using System.Data;
using System.Text;

namespace MesaUtilities
{
	/// <summary>
	/// Reads SecurityRights bits of a role's rights and writes a custom security table (roleid,
	/// rolerights rows) as the text the security procedures take: "roleid:rolerights" pairs joined by commas.
	/// </summary>
	public static class SecurityProcessor
	{
		private static bool Has(int rights, SecurityRights flag)
		{
			return (rights & (int)flag) == (int)flag;
		}

		public static bool AllowedToView(int rights) { return Has(rights, SecurityRights.View); }
		public static bool AllowedToRelate(int rights) { return Has(rights, SecurityRights.Relate); }
		public static bool AllowedToEdit(int rights) { return Has(rights, SecurityRights.Edit); }
		public static bool AllowedToDelete(int rights) { return Has(rights, SecurityRights.Delete); }
		public static bool DeniedView(int rights) { return Has(rights, SecurityRights.DenyView); }
		public static bool DeniedRelate(int rights) { return Has(rights, SecurityRights.DenyRelate); }
		public static bool DeniedEdit(int rights) { return Has(rights, SecurityRights.DenyEdit); }
		public static bool DeniedDelete(int rights) { return Has(rights, SecurityRights.DenyDelete); }

		/// <summary>
		/// "roleid:rolerights,..." for the table's current rows; "" for no table.
		/// </summary>
		public static string ConvertSecurityTableToString(DataTable securityTable)
		{
			StringBuilder sb = new StringBuilder();
			if (securityTable != null && securityTable.Columns.Contains("roleid") && securityTable.Columns.Contains("rolerights"))
			{
				foreach (DataRow row in securityTable.Rows)
				{
					if (row.RowState == DataRowState.Deleted)
					{
						continue;
					}
					if (sb.Length > 0)
					{
						sb.Append(',');
					}
					sb.AppendFormat("{0}:{1}", MesaUtilsBase.ParseInteger(row["roleid"], -1), MesaUtilsBase.ParseInteger(row["rolerights"], 0));
				}
			}
			return sb.ToString();
		}
	}
}
