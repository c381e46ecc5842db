using MesaUtilities;

namespace Domain.Abstract
{
    /// <summary>   Provides access to methods that generate report info for legacy reports </summary>
    public interface ILegacyReportAdapter
    {
        /// <summary>
        /// filters and timeZoneId arrive as raw strings and are read together with the request
        /// manager's state.
        /// </summary>
        ReportInfo TranslateToReport(ICBRestRequestManager requestManager, string filters, string timeZoneId);
    }
}
