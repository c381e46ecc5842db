namespace GartaTec
{
	/// <summary>ReportField from a search field of FindObject.</summary>
	public partial class ReportField
	{
		public ReportField(FindObject.Field field)
			: this(field.Name, field.Type, field.ObjectType, field.ParentItem, (int)field.ItemType, field.Chain)
		{
		}
	}
}
