namespace Domain.GalreTec
{
    using MesaUtilities;

    // Schema numbers the billing pieces name as plain ints: object types and the field (item) types of
    // their objects. A field id is its object type times 100 plus a running number (3201.. on line items,
    // 5112 on payments, 3541 on checks, as the literals of the billing code show).

    /// <summary>Object types of the billing schema.</summary>
    public static class ObjectTypes
    {
        public const int BillingMemo = (int)CBObjectType.Invoice;
        public const int BillableObject = 37;
        public const int Payment = (int)CBObjectType.Payment;
        // A check's trust transaction (voided through 3541), and the check that holds its id (Transaction.TRANS_ID).
        public const int Check = (int)CBObjectType.TrustReceipt;
        public const int Transaction = (int)CBObjectType.Check;
        public const int Vendor = (int)CBObjectType.Vendor;
        public const int TrustDisbRequest = 73;
    }

    /// <summary>Object types the invoice pieces read fields of.</summary>
    public static class CBObjectTypes
    {
        public const int Invoice = (int)CBObjectType.Invoice;
        public const int InvoiceLineItem = (int)CBObjectType.LineItem;
        public const int ConsolidatedBill = (int)CBObjectType.ConsolidatedBill;
    }

    /// <summary>Line item (child object) types: the invoice memo and an address block.</summary>
    public static class LineItemTypes
    {
        public const int InvoiceMemo = (int)CBObjectType.LineItem;
        public const int Address = AddressFields.ObjectType;
    }

    /// <summary>Item types of the fields a billing form adds.</summary>
    public static class ItemType
    {
        /// <summary>An additional field read through the address extension (line item) of its object.</summary>
        public const int AddressExtension = 5;
    }

    /// <summary>Parts of an address block.</summary>
    public static class AddressItem
    {
        public const int ADDRESS = AddressFields.Line1;
        public const int ADDRESS2 = AddressFields.Line2;
        public const int ADDRESS3 = AddressFields.Line3;
        public const int CITY = AddressFields.City;
        public const int STATE = AddressFields.State;
        public const int ZIP = AddressFields.Zip;
        public const int COUNTRY = AddressFields.Country;
    }

    /// <summary>The bill-to fields of a billable object (the configured matter type).</summary>
    public static class BillableObject
    {
        public const int BILL_TO_CONTACT_FIELD = 3701;
        public const int BILL_TO_COMPANY_FIELD = 3702;
        public const int BILL_TO_PHONE_FIELD = 3703;
        public const int BILL_TO_ADDRESS_FIELD = 3704;
    }

    /// <summary>The built-in matter object and its bill-to fields.</summary>
    public static class CBMatter
    {
        public const int OBJECT_TYPE = 80;
        public const int BILL_TO_CONTACT_FIELD = 8001;
        public const int BILL_TO_COMPANY_FIELD = 8002;
        public const int BILL_TO_PHONE_FIELD = 8003;
        public const int BILL_TO_ADDRESS_FIELD = 8004;
    }

    /// <summary>Fields of the check (transaction) object.</summary>
    public static class Transaction
    {
        public const int TRANS_ID = (int)CBObjectProperty.CheckTrustTransactionId;
    }

    /// <summary>Fields of the payment object.</summary>
    public static class Payment
    {
        public const int REV_PYMNT_OF = 5112;
    }

    /// <summary>Fields of the invoice memo.</summary>
    public static class BillingMemo
    {
        public const int SPLIT_BILLING_OF_INVOICE = 3296;
    }

    /// <summary>Fields of the deposit, line item, vendor bill and vendor objects.</summary>
    public static class CBFields
    {
        public const int DepositAccountId = 8901;
        public const int Invoice = 3230;
        public const int CheckReference = (int)CBBillFields.CheckGUID;
        public const int BillNumber = 5601;
        public const int VendorId = 5655;
        public const int IssueDate = 5602;
        public const int TaxExempt = 8204;
        public const int TaxRate = 8205;
        public const int TaxProductId = 5697;
        public const int FullName = 1026;
    }
}
