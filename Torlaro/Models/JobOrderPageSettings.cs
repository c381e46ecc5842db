/*
 * Holds grid settings for matched candidates on a job order page, created on construction;
 * SetDefaultSettings adds nothing.
 */
using MesaUtilities;

namespace Models {
	public class JobOrderPageSettings {
		public CbGridSettings JobOrderMatchedCandidatesGridSettings { get; set; }

		public JobOrderPageSettings() {
			JobOrderMatchedCandidatesGridSettings = new CbGridSettings();
		}

		internal void SetDefaultSettings() {
			// nothing so far
		}

	}
}
