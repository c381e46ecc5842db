/*
 * Groups job order search credentials, settings, allowed domains and display fields, with
 * DisplayField and AllowedDomain as plain data holders. The constructor creates the settings
 * object and both lists, while UserName and Password start null.
 */
using System.Collections.Generic;
using MesaUtilities;

namespace Models {
	public class JobOrderSearchSettings {
		public string UserName { get; set; }
		public string Password { get; set; }
		public JobOrderSettings Settings { get; set; }
		public List<AllowedDomain> AllowedDomains { get; set; }
		public List<DisplayField> DisplayFields { get; set; }

		public JobOrderSearchSettings() {
			Settings = new JobOrderSettings();
			DisplayFields = new List<DisplayField>();
			AllowedDomains = new List<AllowedDomain>();
		}

		internal void SetDefaultSettings() {
		}
	}

	public class DisplayField {
		public string Key { get; set; }
		public int ItemType { get; set; }
		public string Label { get; set; }
		public string LabelStyle { get; set; }
		public string ValueStyle { get; set; }
		public bool ShowInFind { get; set; }
		public bool ShowInDetail { get; set; }

		/// <summary>
		/// Every string starts empty rather than null, so callers can read them without null
		/// checks. ShowInFind and ShowInDetail both start false until a caller sets them.
		/// </summary>
		public DisplayField() {
			Key = string.Empty;
			ItemType = 0;
			Label = string.Empty;
			LabelStyle = string.Empty;
			ValueStyle = string.Empty;
			ShowInDetail = false;
			ShowInFind = false;
		}
	}

	public class AllowedDomain {
		public string Domain { get; set; }
	}
}
