/*
 * Names of custom report parameters. Each member's Description attribute holds the exact
 * camel-case text of the parameter, which differs from the member name only in its first letter.
 * Members take the numbers 0 to 17 in declaration order. Inserting a member in the middle shifts
 * the number of every member after it.
 */
using System.ComponentModel;

namespace MesaUtilities
{
    public enum ExagoCustomParameters
    {
	    [Description("useHistoricalTitles")]
        UseHistoricalTitles,

    	[Description("invoicePostedFilter")]
        InvoicePostedFilter,

    	[Description("earliestDate")]
        EarliestDate,

	    [Description("latestDate")]
        LatestDate,

        [Description("isCashBasis")]
        IsCashBasis,

        [Description("prevEndDate")]
        PrevEndDate,

        [Description("currentStartDate")]
        CurrentStartDate,

        [Description("groupBy")]
        GroupBy,

        [Description("includeAllTrust")]
        IncludeAllTrust,

        [Description("activeStatus")]
        ActiveStatus,

        [Description("activeStatusOnlyId")]
        ActiveStatusOnlyId,

        [Description("amendmentCompensationPlanId")]
        AmendmentCompensationPlanId,

        [Description("balanceAsOfDateId")]
        BalanceAsOfDateId,

        [Description("fromDateOptionsId")]
        FromDateOptionsId,

        /// <summary>
        /// ItemIdId has the doubled Id in both the member name and its description text.
        /// </summary>
        [Description("itemIdId")]
        ItemIdId,

        [Description("postedFilterCriteriaId")]
        PostedFilterCriteriaId,

        [Description("toDateOptionsId")]
        ToDateOptionsId,

        /// <summary>
        /// The comma after the last member is allowed in C# and adds no member.
        /// </summary>
        [Description("useDueDates")]
        UseDueDates,
    }
}
