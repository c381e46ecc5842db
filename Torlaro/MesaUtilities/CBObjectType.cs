namespace MesaUtilities
{
	/// <summary>
	/// Object types of the billing and trust objects. Numbers known from their field ids (a field id
	/// starts with its object type: 3509 is a trust transaction field, 6112 a check field, 7211 a
	/// bank transfer field, 5601 a vendor bill field); the rest of the vendor bill family has no number in
	/// the code and is numbered above them.
	/// </summary>
	public enum CBObjectType
	{
		Contact = MesaTypesBase.Contact,
		Invoice = 30,
		LineItem = 32,
		// The billing code saves a "trust receipt" with trust transaction fields (3509) and voids a check
		// linked to a "trust transaction" as a trust bank transfer (CreateTrustBankTransferForVoidCheck).
		TrustReceipt = 35,
		Payment = 51,
		Check = 61,
		ConsolidatedBill = 69,
		TrustBankTransfer = 72,
		TrustTransaction = TrustBankTransfer,
		// Numbered above the others: 80 is the matter (CBMatter.OBJECT_TYPE, whose fields are 8001-8004).
		Client = 91,
		Vendor = 81,
		VendorBill = 56,
		VendorBillPayment = 83,
		VendorBillPaymentDistribution = 84,
		VendorBillPrepayment = 85,
		VendorBillPrepaymentDistribution = 86,
		// A check's or vendor bill's ledger item is a line item, saved as one (SaveLineItem).
		LedgerItem = LineItem,
		// A refund is saved as a payment (51: its "reversed by" is 5112, CreateRefundForVoidCheck).
		Refund = Payment,
		Deposit = 89,
		CreditNote = 90
	}
}
