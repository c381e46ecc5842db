/*
 * Holds two document grid settings, one of them for a details page, both created on construction;
 * SetDefaultSettings adds nothing.
 */
using MesaUtilities;

namespace Models {
	public class DocumentsPageSettings {
		public CbGridSettings DocumentsGridSettings { get; set; }
		public CbGridSettings DetailsPageDocumentsGridSettings { get; set; }

		public DocumentsPageSettings() {
			DocumentsGridSettings = new CbGridSettings();
			DetailsPageDocumentsGridSettings = new CbGridSettings();
		}

		internal void SetDefaultSettings() {
		}
	}
}
