/*
 * Holds grid settings for a candidate search page, created on construction; SetDefaultSettings
 * adds no defaults.
 */
using MesaUtilities;

namespace Models {
	public class CandidateSearchPageSettings {
		public CbGridSettings CandidateSearchGridSettings { get; set; }

		public CandidateSearchPageSettings() {
			CandidateSearchGridSettings = new CbGridSettings();
		}

		internal void SetDefaultSettings() {
			// nothing so far
		}
	}
}
