using System;

namespace MesaUtilities
{
	/// <summary>
	/// A custom grid shown on an object type's form: the items of ObjectType that link to the
	/// parent through LookupField, filtered as Filter says, shown with a saved view.
	/// </summary>
	[Serializable]
	public class CustomGrid
	{
		public int GridId { get; set; } = -1;
		public string Name { get; set; } = string.Empty;
		public int ObjectType { get; set; } = -1;
		public int ParentObjectType { get; set; } = -1;
		public int LookupField { get; set; } = -1;
		public string ViewName { get; set; } = string.Empty;
		public GridFilterType Filter { get; set; } = GridFilterType.None;
		public int QueryId { get; set; } = -1;
		public int FilterLookup { get; set; } = -1;
		public int Position { get; set; } = -1;

		public override string ToString()
		{
			return Name;
		}
	}
}
