/*
 * Groups revenue and commission report lines into pages of professionals, and professionals into
 * clients, and sums their figures. Each professional and each client totals its own invoice lines,
 * skipping null amounts. Fee totals count only lines with an empty commission user id.
 */
using MesaUtilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.DTOs
{
    public class RncReport_Page
    {
        public int pageNumber { get; set; }
        /// <summary>
        /// The constructor leaves this list null, so callers must assign it before use.
        /// </summary>
        public List<RncReport_Professional> professionals;
        public RncReport_Page()
        {

            this.pageNumber = 0;
        }
    }

    public class RncReport_Professional
    {
        public string name { get; set; }
        public List<RevenueAndCommissionsReportLine> invoices { get; set; }
        public List<RncReport_Client> clients { get; set; }
        /// <summary>
        /// Only clients is created here; invoices stays null until assigned, and each total below
        /// would throw on a null list.
        /// </summary>
        public RncReport_Professional()
        {
            this.clients = new List<RncReport_Client>();
        }

        public decimal getTotalCommissionAmount()
        {
            return this.invoices.Where(a => a.CommissionAmount != null).Select(a => (decimal)a.CommissionAmount).Sum();

        }
        public decimal getTotalFeesCollectedAmount()
        {
            // Two lines with fees of 100 (empty commission user) and 50 (commission user set) give
            // a total of 100.
            return this.invoices.Where(a => a.CommissionUserId == Guid.Empty && a.ProfessionalFeesCollected != null).Select(a => (decimal)a.ProfessionalFeesCollected).Sum();
        }
        public decimal getTotalAmount()
        {
            return this.invoices.Where(a => a.TotalRevenueAmount != null).Select(a => (decimal)a.TotalRevenueAmount).Sum();

        }

    }

    public class RncReport_Client
    {
        public string name { get; set; }
        public List<RevenueAndCommissionsReportLine> invoices { get; set; }
        public RncReport_Client()
        {
            this.invoices = new List<RevenueAndCommissionsReportLine>();
        }

        public decimal getTotalCommissionAmount()
        {
            return this.invoices.Where(a => a.CommissionAmount != null).Select(a => (decimal)a.CommissionAmount).Sum();

        }
        public decimal getTotalFeesCollectedAmount()
        {
            // Uses the same rule as the professional total, so lines with a commission user are
            // left out.
            return this.invoices.Where(a => a.CommissionUserId == Guid.Empty && a.ProfessionalFeesCollected != null).Select(a => (decimal)a.ProfessionalFeesCollected).Sum();
        }
        public decimal getTotalAmount()
        {
            return this.invoices.Where(a => a.TotalRevenueAmount != null).Select(a => (decimal)a.TotalRevenueAmount).Sum();

        }
    }
}
