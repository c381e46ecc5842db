// The import wizard's saved settings (objects, links, added fields, duplicate checking), stored on the server as XML.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using MesaUtilities;

namespace Mesa
{
	/// <summary>
	/// A link between two import objects (by ObjectNumber); links are undirected.
	/// </summary>
	[Serializable]
	public class SettingsLink
	{
		public SettingsLink()
		{
			Object1 = -1;
			Object2 = -1;
		}

		public SettingsLink(ImportObjectNew parentObject, ImportObjectNew childObject)
		{
			Object1 = parentObject == null ? -1 : parentObject.ObjectNumber;
			Object2 = childObject == null ? -1 : childObject.ObjectNumber;
		}

		public int Object1 { get; set; }
		public int Object2 { get; set; }

		/// <summary>Whether this links the objects numbered object1 and object2 (in either order).</summary>
		public bool Equals(int object1, int object2)
		{
			return (Object1 == object1 && Object2 == object2) || (Object1 == object2 && Object2 == object1);
		}

		/// <summary>
		/// Whether importObject is one end of this link; otherObject is then the number at the other end.
		/// </summary>
		public bool IsPartOfLink(ImportObjectNew importObject, out int otherObject)
		{
			otherObject = -1;
			if (importObject != null)
			{
				if (Object1 == importObject.ObjectNumber)
				{
					otherObject = Object2;
					return true;
				}
				if (Object2 == importObject.ObjectNumber)
				{
					otherObject = Object1;
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The fields the user added to the mapping of one object type (an entry of ImportSettingsFile.AddedFields).
	/// </summary>
	[Serializable]
	public class AddedFieldsEntry
	{
		public int ObjectType { get; set; }
		public List_FieldMaps Fields { get; set; }
	}

	/// <summary>
	/// A saved import mapping: the import objects (FullObjectList, the top level ones by number in
	/// TopLevelObjects), their links, the fields the user added per object type and the duplicate checking.
	/// </summary>
	[Serializable]
	public partial class ImportSettingsFile
	{
		public ImportSettingsFile()
		{
			Name = string.Empty;
			Description = string.Empty;
			TopLevelObjects = new List<int>();
			FullObjectList = new List<ImportObjectNew>();
			LinkList = new List<SettingsLink>();
			AddedFieldsDictionary = new Dictionary<int, List_FieldMaps>();
			DuplicateCheckingSettings = new List<DuplicateChecking>();
		}

		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public bool IsPublic { get; set; }
		public DateTime CreateDate { get; set; }
		public UploadFileType TypeOfImport { get; set; }
		public List<int> TopLevelObjects { get; set; }
		public List<ImportObjectNew> FullObjectList { get; set; }
		public List<SettingsLink> LinkList { get; set; }
		public List<DuplicateChecking> DuplicateCheckingSettings { get; set; }

		/// <summary>The fields the user added, by object type.</summary>
		[XmlIgnore]
		public Dictionary<int, List_FieldMaps> AddedFieldsDictionary { get; set; }

		/// <summary>AddedFieldsDictionary as a list, the form the XML file keeps.</summary>
		public List<AddedFieldsEntry> AddedFields
		{
			get
			{
				List<AddedFieldsEntry> entries = new List<AddedFieldsEntry>();
				if (AddedFieldsDictionary != null)
				{
					foreach (KeyValuePair<int, List_FieldMaps> pair in AddedFieldsDictionary)
					{
						entries.Add(new AddedFieldsEntry { ObjectType = pair.Key, Fields = pair.Value });
					}
				}
				return entries;
			}
			set
			{
				AddedFieldsDictionary = new Dictionary<int, List_FieldMaps>();
				if (value != null)
				{
					foreach (AddedFieldsEntry entry in value)
					{
						AddedFieldsDictionary[entry.ObjectType] = entry.Fields ?? new List_FieldMaps();
					}
				}
			}
		}

		/// <summary>The highest ObjectNumber of the file's objects (-1 when it has none).</summary>
		public int HighestObjectNumber
		{
			get
			{
				int highest = -1;
				if (FullObjectList != null)
				{
					foreach (ImportObjectNew importObject in FullObjectList)
					{
						if (importObject != null && importObject.ObjectNumber > highest)
						{
							highest = importObject.ObjectNumber;
						}
					}
				}
				return highest;
			}
		}

		/// <summary>
		/// Files saved before a list was part of the settings read it back as null: those get empty lists.
		/// </summary>
		public void ConvertLegacyFiles()
		{
			if (TopLevelObjects == null)
			{
				TopLevelObjects = new List<int>();
			}
			if (FullObjectList == null)
			{
				FullObjectList = new List<ImportObjectNew>();
			}
			if (LinkList == null)
			{
				LinkList = new List<SettingsLink>();
			}
			if (AddedFieldsDictionary == null)
			{
				AddedFieldsDictionary = new Dictionary<int, List_FieldMaps>();
			}
			if (DuplicateCheckingSettings == null)
			{
				DuplicateCheckingSettings = new List<DuplicateChecking>();
			}
		}

		/// <summary>
		/// Drops the links and top level entries that name objects the file no longer holds.
		/// </summary>
		public void VerifyLinks()
		{
			ConvertLegacyFiles();
			for (int i = LinkList.Count - 1; i >= 0; i--)
			{
				if (LinkList[i] == null || GetObject(LinkList[i].Object1) == null || GetObject(LinkList[i].Object2) == null)
				{
					LinkList.RemoveAt(i);
				}
			}
			TopLevelObjects.RemoveAll(objectNumber => GetObject(objectNumber) == null);
		}

		/// <summary>
		/// The mapping the server imports with: the objects, their links (an object linked to itself too),
		/// the class and user fields of the mapped fields and the duplicate checking.
		/// </summary>
		public MappingObject ConvertToMappingObject(ImportTables tableList)
		{
			ConvertLegacyFiles();
			MappingObject mapping = new MappingObject();
			mapping.TypeOfImport = TypeOfImport;
			mapping.DuplicateCheckingSettings = DuplicateCheckingSettings;
			foreach (ImportObjectNew importObject in FullObjectList)
			{
				if (importObject == null)
				{
					continue;
				}
				importObject.CheckRequiredFields(tableList);
				mapping.ImportObjects.Add(importObject);
				foreach (FieldMap fieldMap in importObject.FieldMappings)
				{
					if (!FieldMap.ValidSourceField(fieldMap))
					{
						continue;
					}
					if (fieldMap.IsClass)
					{
						mapping.ClassFields.Add(fieldMap);
					}
					if (fieldMap.IsUserField)
					{
						mapping.UserFields.Add(fieldMap);
					}
				}
			}
			foreach (SettingsLink link in LinkList)
			{
				ImportObjectNew object1 = GetObject(link.Object1);
				ImportObjectNew object2 = GetObject(link.Object2);
				if (object1 != null && object2 != null)
				{
					mapping.ObjectLinks.Add(new ObjectLinkNew { Object1 = object1, Object2 = object2 });
				}
			}
			return mapping;
		}

		private ImportObjectNew GetObject(int objectNumber)
		{
			return FullObjectList.Find(importObject => importObject != null && importObject.ObjectNumber == objectNumber);
		}
	}
}
