using System;

using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Import settings saved by the old import wizard (SOAP-serialized): the mapping's name, description,
	/// visibility and import type, which the server carries over into an ImportSettingsFile.
	/// </summary>
	[Serializable]
	public class ImportWizard_Settings
	{
		public string Name = string.Empty;
		public string Description = string.Empty;
		public bool IsPublic;
		public UploadFileType TypeOfImport;
	}

	public partial class ImportSettingsFile
	{
		/// <summary>
		/// A settings file from old settings: their name, description, visibility and import type, no objects.
		/// </summary>
		public ImportSettingsFile(ImportWizard_Settings legacySettings) : this()
		{
			if (legacySettings != null)
			{
				Name = legacySettings.Name ?? string.Empty;
				Description = legacySettings.Description ?? string.Empty;
				IsPublic = legacySettings.IsPublic;
				TypeOfImport = legacySettings.TypeOfImport;
			}
		}
	}
}
