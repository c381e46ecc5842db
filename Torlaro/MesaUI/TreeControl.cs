using MesaUtilities;

namespace MesaUI
{
	/// <summary>
	/// Item types of the rows of an object's property tree that a form can show as property labels:
	/// the record's owner, creation date and last-modified date.
	/// </summary>
	public static class TreeControl
	{
		public enum ItemTypes
		{
			PropLabelOwner = ObjectField.Owner,
			PropLabelCreateDate = ObjectField.Created,
			PropLabelModifiedDate = ObjectField.Modified
		}
	}
}
