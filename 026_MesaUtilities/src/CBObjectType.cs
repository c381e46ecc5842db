namespace MesaUtilities
{
	/// <summary>
	/// Object types of the billing and trust objects. Numbers known from their field ids (a field id
	/// starts with its object type: 3509 is a trust transaction field, 6112 a check field, 7211 a
	/// bank transfer field); the vendor bill family has no number in the code and is numbered above them.
	/// </summary>
	public enum CBObjectType
	{
		Contact = MesaTypesBase.Contact,
		Invoice = 30,
		LineItem = 32,
		TrustTransaction = 35,
		TrustReceipt = 36,
		Payment = 51,
		Check = 61,
		ConsolidatedBill = 69,
		TrustBankTransfer = 72,
		// Numbered above the others: 80 is the matter (CBMatter.OBJECT_TYPE, whose fields are 8001-8004).
		Client = 91,
		Vendor = 81,
		VendorBill = 82,
		VendorBillPayment = 83,
		VendorBillPaymentDistribution = 84,
		VendorBillPrepayment = 85,
		VendorBillPrepaymentDistribution = 86,
		LedgerItem = 87,
		Refund = 88,
		Deposit = 89,
		CreditNote = 90
	}
}
