using Mesa;
using MesaUtilities;

namespace WelnoDex
{
	/// <summary>
	/// Object types of the system's own data objects, whose forms the form designer does not offer:
	/// user accounts, activities (their own forms), addresses (Addr1: the type whose fields an
	/// address block lists), account summaries and the user's contact card (numbers of their own).
	/// </summary>
	public enum DataObjectType
	{
		Account = Concepts.User,
		Activity = MesaTypesBase.Activity,
		Address = SystemObjectTypes.AddressObjectId,
		Addr1 = SystemObjectTypes.AddressObjectId,
		AccountSummary = 55,
		Contact = 56
	}
}
