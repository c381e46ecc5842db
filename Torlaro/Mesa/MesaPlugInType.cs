using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// The record types the main window's tray menu and task lookups name: their schema object
	/// types. Tasks are activities; a phone number is looked up among the contacts.
	/// </summary>
	public enum MesaPlugInType
	{
		Task = MesaTypesBase.Activity,
		Company = MesaTypesBase.Company,
		Contact = MesaTypesBase.Contact,
		Phone = MesaTypesBase.Contact
	}
}
