using System.ComponentModel;

namespace MesaUtilities
{
	/// <summary>Object types of the billing schema (31 products, as the domain's billing code fields use).</summary>
	public enum SchemaObjectType
	{
		Products = 31,
		LocationCodes = 33
	}

	/// <summary>Field ids of the billing schema's objects (product fields as the domain writes them).</summary>
	public enum FieldID
	{
		Description = 1211,
		Price = 3102,
		IsTaxable = 3103,
		ProductType = 3106,
		ChargeListEmailItem = 3288,
		ChargeEmailBillingListItem = 1630
	}

	/// <summary>Object types the add-in files mail under.</summary>
	public enum ObjectTypeId
	{
		Email = 16
	}

	/// <summary>Object types of the address book's records.</summary>
	public static class TorlaRoDataType
	{
		public const int Person = MesaTypesBase.Contact;
	}

	/// <summary>Object types an e-mail can be attached to.</summary>
	public enum AttachedToSupportedObjects
	{
		Email = 16
	}

	/// <summary>Kinds of billing code; the description is what the product type field stores.</summary>
	public enum ProductTypes
	{
		[Description("Invalid")]
		Invalid = -1,
		[Description("Time Ticket")]
		TimeTicket = 0,
		[Description("Expense")]
		Expense = 1,
		[Description("Location")]
		Location = 2
	}
}
