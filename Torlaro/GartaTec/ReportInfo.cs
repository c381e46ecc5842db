/*
 * Declares the delegate signature that handlers of report-deletion notifications must match.
 */
namespace GartaTec
{
    public delegate void ReportDeletedEventHandler(object sender, ReportDeletedEventArgs e);
}
