namespace MesaUtilities
{
	/// <summary>
	/// Object types of the shared concept objects that other objects link to.
	/// </summary>
	public enum Concepts
	{
		Phone = PhoneFields.ObjectType,
		Email = EmailAddressFields.ObjectType,
		Address = 53,
		User = 1
	}

	/// <summary>
	/// Data types of search fields, numbered as FieldType where they overlap; those above DateTime are the non-date kinds.
	/// </summary>
	public enum DataType
	{
		Text = FieldType.Text,
		Numeric = FieldType.Numeric,
		Date = FieldType.Date,
		DateTime = FieldType.DateTime,
		YesNo = FieldType.YesNo,
		Collection = FieldType.LookupCollection,
		User = 22,
		UserGroup = 23,
		TagCloud = 24
	}
}
