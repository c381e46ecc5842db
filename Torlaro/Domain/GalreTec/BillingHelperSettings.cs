/*
 * Holds the grid layout for each statement type and the main billing settings that BillingHelper
 * reads.
 */
using MesaUtilities;

namespace Domain.GalreTec
{
    public class BillingHelperSettings
    {
        public CbGridSettings InvoiceGridSettings { get; set; } //For invoice
        public CbGridSettings TransactioHistoryGridSettings { get; set; } //For Transaction History
        public CbGridSettings OpenItemsGridSettings { get; set; } //For open item
        public CbGridSettings StatementOfAccountGridSettings { get; set; } //For statement of account
        public CbGridSettings VendorGridSettings { get; set; }
        public AllBillingSettings MainSettings { get; set; }


        /// <summary>
        /// OpenItemsGridSettings and StatementOfAccountGridSettings stay null until assigned, which
        /// is why statement code checks them before use.
        /// </summary>
        public BillingHelperSettings()
        {
            InvoiceGridSettings = new CbGridSettings();
            TransactioHistoryGridSettings = new CbGridSettings();
            VendorGridSettings = new CbGridSettings();
            MainSettings = new AllBillingSettings();
        }
    }
}
