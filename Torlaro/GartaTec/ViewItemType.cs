using MesaUtilities;

namespace GartaTec
{
	/// <summary>
	/// Fields of a data view that link to objects no criteria value can be typed for. A link field's
	/// item type is the object type it links to (as the server reads a data view's fielditemtype).
	/// Kinds with no object type in this schema (MesaTypesBase) are NotInSchema, which no field has.
	/// </summary>
	public static class ViewItemType
	{
		public const int NotInSchema = int.MinValue;
		public const int File = MesaTypesBase.Attachment;
		public const int Lead = MesaTypesBase.Lead;
		public const int Secured = NotInSchema;
		public const int Effects = NotInSchema;
		public const int Calculation = NotInSchema;
		public const int Agreement = NotInSchema;
	}
}
