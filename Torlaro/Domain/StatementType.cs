namespace Domain
{
    /// <summary>
    /// The statement layouts whose grid settings GetFieldsForStatement applies.
    /// </summary>
    public enum StatementType
    {
        TransactionHistory,
        OpenItems,
        StatementOfAccounts,
        Invoice
    }
}
