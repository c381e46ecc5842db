using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// The fixed item types the query value editor picks its selector by.
	/// </summary>
	public static class SchemaCache
	{
		public const int ItemTypeStatus = (int)ObjectField.Status;
		public const int ItemTypeClassId = (int)ObjectField.Class;
		public const int ItemTypeLocationId = (int)SimpleTypes.Location;
		public const int ItemTypeNameId = (int)ObjectField.Name;
		public const int ItemTypeOwner = (int)ObjectField.Owner;
		/// <summary>The other user field of every object: its creator.</summary>
		public const int ItemTypeOwner2 = (int)ObjectField.Creator;
	}
}
