using System;

namespace Domain
{
    /// <summary>
    /// The data of one run report as the REST service returns it (Get_GetReportData,
    /// Get_GetReportDataLite), and what a legacy report is translated to for export.
    /// </summary>
    [Serializable]
    public class ReportInfo
    {
    }
}
