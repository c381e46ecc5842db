/*
 * Holds a context string alongside a ReportInfo in two public fields.
 */
namespace GartaTec
{
    public class ReportInfoContext
    {
        // Local member attributes
        public string context;
        public ReportInfo reportInfo;
    }
}
