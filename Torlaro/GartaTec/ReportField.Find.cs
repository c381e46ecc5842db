namespace GartaTec
{
	/// <summary>ReportField from a search field of FindObject.</summary>
	public partial class ReportField
	{
		public ReportField(FindObject.Field field)
			: this(field.FullLabel, CtsTypeOf(field), field.ObjectType, field.TopLevelParentItem, (int)field.ItemType, field.Chain)
		{
		}

		/// <summary>The .NET type of the search field's values, from its schema item; string when it has none.</summary>
		private static System.Type CtsTypeOf(FindObject.Field field)
		{
			MesaUtilities.SchemaItem item = (field.ObjectType > 0 && field.ItemType > 0)
				? Mesa.MesaSchema.Instance.ItemGet(field.ObjectType, field.ItemType) : null;
			return item == null ? typeof(string) : item.GetCtsType();
		}
	}
}
