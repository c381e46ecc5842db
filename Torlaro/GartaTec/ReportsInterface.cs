using System;

namespace GartaTec
{
	/// <summary>
	/// Event handler for changes to the criteria
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	public delegate void MainCriteriaChanged(object sender, EventArgs e);

	/// <summary>
	/// All reports must support this interface
	/// </summary>
	public interface IMainCriteria
	{
		// Event that occurs when criteria change
		event MainCriteriaChanged Changed;

		/// <summary>
		/// Return the criteria values in a ReportInfo object
		/// </summary>
		/// <param name="reportInfo">Object to hold report key elements</param>
		void ScreenToStructure(ref ReportInfo reportInfo);

		/// <summary>
		/// Display the criteria values in the given ReportInfo object
		/// </summary>
		/// <param name="reportInfo">Object to hold report key elements</param>
		void StructureToScreen(ReportInfo reportInfo);
	}


    /// <summary>
    /// Event handler for changes to the subreport criteria (on main report)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void SubRepCriteriaDefaultChanged(object sender, EventArgs e);

    /// <summary>
    /// All subreports must support this interface, on the report window
    /// </summary>
    public interface ISubreportCriteria
    {
        // Event that occurs when criteria change
        event SubRepCriteriaDefaultChanged Changed;

        /// <summary>
        /// Return the criteria values in a SubReportInfo object
        /// </summary>
        /// <param name="subReportInfo">Object to hold Subreport key elements</param>
        void ScreenToStructure(ref SubReportInfo subReportInfo);

        /// <summary>
        /// Display the criteria values in the given SubReportInfo object
        /// </summary>
        /// <param name="subReportInfo">Object to hold report key elements</param>
        void StructureToScreen(SubReportInfo subReportInfo);
    }
}
