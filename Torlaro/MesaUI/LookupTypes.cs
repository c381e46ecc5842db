using MesaUtilities;

namespace MesaUI
{
	/// <summary>The fields of a record's list layout, by their item types: the title is the record's name.</summary>
	public enum TemplateLayout
	{
		TITLE = ObjectField.Name
	}
}
