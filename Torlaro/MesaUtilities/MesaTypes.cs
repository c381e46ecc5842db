using System;

namespace MesaUtilities
{
	/// <summary>
	/// Summary description, values of value types associated with Mesa.
	/// </summary>
	public class MesaTypes : MesaTypesBase
	{
		public MesaTypes()
		{
		}
		/// <summary>
		/// 1753-01-01 is the earliest value a SQL Server datetime column accepts, so
		/// DateTime.MinValue cannot be stored there and this is used as the floor instead.
		/// </summary>
		public static readonly DateTime SqlMinimumDate = new DateTime(1753, 1, 1, 0, 0, 0);

		#region "Item Types for the DataSets"
			
		/// <summary>
		/// These values are for ValueSet items where the server has the definition for the set
		/// stored in it.
		/// </summary>
		public const int MesaItemValueSetCountries = 60;
		public const int MesaItemValueSetStates = 50;

		public const string CurrentUser = "CurrentUser";
		public const string AllUsers = "AllUsers";
		/// <summary>
		/// Used when no user would be valid to have access to see it
		/// </summary>
		public const string NoneText = " <none> ";
		/// <summary>
		/// The maximum number of characters a Field Text item or something else will be
		/// able to hold.  SQL Server maximum size is 8000, so we'll use that.
		/// </summary>
		public const int MaxSqlTextSize = 7000;

		#endregion
	}
}
