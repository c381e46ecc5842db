// The whole mapping of an import as the wizard sends it to the server's importer.
using System;
using System.Collections.Generic;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// Duplicate checking of one object type: the fields (entries "…,…,…,itemtype") that make two
	/// records the same, and what the import does with a match.
	/// </summary>
	[Serializable]
	public class NewMergeSetting
	{
		public NewMergeSetting()
		{
			DuplicateFields = new List<string>();
			ImportMergeSettings = ImportMergeSettings.None;
		}

		public int ObjectType { get; set; }
		public List<string> DuplicateFields { get; set; }
		public ImportMergeSettings ImportMergeSettings { get; set; }
		public bool AllowBlankFields { get; set; }
	}

	/// <summary>
	/// The wizard's duplicate checking settings of one object type, with the import they check.
	/// </summary>
	[Serializable]
	public class DuplicateChecking : NewMergeSetting
	{
		public DuplicateChecking()
		{
			ImportFields = new List<string>();
		}

		public List<string> ImportFields { get; set; }
		public Guid ImportId { get; set; }
		/// <summary>The duplicate search's results on the server.</summary>
		public Guid ResultSetId { get; set; }

		/// <summary>The duplicate fields as the server's duplicate search takes them, separated by ';'.</summary>
		public string DuplicateFieldArgs
		{
			get { return string.Join(";", DuplicateFields); }
		}
	}

	[Serializable]
	public class MappingObject
	{
		public MappingObject()
		{
			ImportObjects = new List<ImportObjectNew>();
			ObjectLinks = new List<ObjectLinkNew>();
			ClassFields = new List<FieldMap>();
			UserFields = new List<FieldMap>();
			DuplicateCheckingSettings = new List<DuplicateChecking>();
			InvalidData = new List<ImportDataError>();
		}

		public List<ImportObjectNew> ImportObjects { get; set; }
		public List<ObjectLinkNew> ObjectLinks { get; set; }
		/// <summary>Mapped fields that set classes (subtypes), one per source column.</summary>
		public List<FieldMap> ClassFields { get; set; }
		/// <summary>Mapped fields whose values name users or popup-list entries.</summary>
		public List<FieldMap> UserFields { get; set; }
		public List<DuplicateChecking> DuplicateCheckingSettings { get; set; }
		/// <summary>What validation found wrong in the data; those values are cleared before importing.</summary>
		public List<ImportDataError> InvalidData { get; set; }
		public UploadFileType TypeOfImport { get; set; }

		/// <summary>The object types the import makes, each once, in mapping order.</summary>
		public List<int> ObjectTypes
		{
			get
			{
				List<int> types = new List<int>();
				foreach (ImportObjectNew importObject in ImportObjects)
				{
					if (importObject != null && !types.Contains(importObject.ObjectType))
					{
						types.Add(importObject.ObjectType);
					}
				}
				return types;
			}
		}

		/// <summary>The work table the importer builds for the rows of source table parentTable.</summary>
		public string GetPrimaryTable(string parentTable)
		{
			return string.IsNullOrEmpty(parentTable) ? string.Empty : "ImportPrimary_" + parentTable;
		}

		/// <summary>The database an uploaded backup (import file importFileId) is restored to.</summary>
		public static string GetRestoreDbName(Guid importFileId)
		{
			return "TorlaroImport_" + importFileId.ToString("N");
		}
	}
}
