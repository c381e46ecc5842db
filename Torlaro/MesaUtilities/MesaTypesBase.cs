using System;

namespace MesaUtilities
{
	/// <summary>
	/// Fixed ids and object type numbers shared by client and server.
	/// </summary>
	public class MesaTypesBase
	{
		/// <summary>Fixed key of the system admin user in the central database.</summary>
		public static readonly Guid SysAdminId = new Guid("a3f13d51-9f5a-4088-bf5e-f701cd31bc59");

		// Object types. The client views that are not stored objects (home page, calendar, task list)
		// have numbers above 0 (the ribbon's context tabs take no other) apart from every stored type.
		public const int TaskList = 29;
		public const int Calendar = 28;
		public const int HomePage = 27;
		public const int Activity = 2;
		public const int Company = 3;
		public const int Contact = 4;
		public const int Event = 5;
		// Notes and attachments as the record window's tabs and the server's attachment reads name them.
		public const int Notes = 14;
		public const int Attachment = 17;
		public const int Lead = 9;
		public const int Opportunity = 10;
		public const int Case = 11;
		public const int Product = 12;
		public const int Collection = 13;
		// Forecast and Rollup as the form designer names them (PlugInDesigner.GetObjectDesignerName).
		public const int Forecast = 44;
		public const int Rollup = 66;
		// A stored chart, as MesaApi.AddChart and SaveChart store it.
		public const int Graph = 63;
		public const int Dashboard = 22;

		/// <summary>
		/// Object types that hold definitions rather than records.
		/// </summary>
		public enum DataTypes
		{
			Mask = 1000
		}
	}
}
