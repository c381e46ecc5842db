namespace CBPresenter
{
	/// <summary>
	/// A control placed by the form designer that is bound to a schema field by its field id.
	/// </summary>
	public interface ICBDesignerControl
	{
		string FieldId { get; set; }
	}
}
