/*
 * Holds grid settings for a status report page, created on construction; SetDefaultSettings adds
 * nothing.
 */
using MesaUtilities;

namespace Models {
	public class StatusReportPageSettings {
		public CbGridSettings StatusReportGridSettings { get; set; }

		public StatusReportPageSettings() {
			StatusReportGridSettings = new CbGridSettings();
		}

		internal void SetDefaultSettings() {
			// nothing so far
		}

	}
}
