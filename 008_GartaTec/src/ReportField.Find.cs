namespace GartaTec
{
	/// <summary>ReportField from a search field of FindObject.</summary>
	public partial class ReportField
	{
		public ReportField(FindObject.Field field)
			: this(field.FullLabel, FieldType(field), field.ObjectType, field.TopLevelParentItem, field.ItemType, field.Chain)
		{
		}

		/// <summary>The CLR type of the field's schema item; string when the item is not in the schema.</summary>
		private static System.Type FieldType(FindObject.Field field)
		{
			MesaUtilities.SchemaItem item = field.ObjectType > 0 && field.ItemType > 0 ? Mesa.MesaSchema.Instance.ItemGet(field.ObjectType, field.ItemType) : null;
			return item == null ? typeof(string) : item.GetCtsType();
		}
	}
}
