// The SQL staging tables the server's importer fills before it commits their rows to the live Torlaro tables.
using System;
using System.Collections.Generic;

namespace Mesa
{
	/// <summary>
	/// The importer's staging tables. Several names stand for the same table: the importer's steps
	/// were written at different times and each names the table its own way.
	/// </summary>
	public enum ImportStagingTables
	{
		/// <summary>Staged records (copy of Objects).</summary>
		Item,
		OBJECTS,
		GenericObject,
		stagingActivityTable,
		/// <summary>Staged field values (copy of ObjectItemXRef).</summary>
		Fields,
		stagingValueTable,
		/// <summary>Staged long text values (copy of ItemsBulk).</summary>
		BulkFields,
		stagingTextTable,
		/// <summary>Staged links between records (copy of ObjectXRef).</summary>
		Link,
		LINKS,
		/// <summary>Staged lookup values (copy of ObjectLookups).</summary>
		LookupFields,
		LOOKUPS,
		/// <summary>Staged security rows (copy of Permission).</summary>
		Security,
		/// <summary>The record each source row makes: recordid, objectnumber, objectid, mainrecordid.</summary>
		ObjectIds,
		ParsedImportData,
		OBJECTEXTS,
		Object,
		stagingMainTable,
		/// <summary>Default access, owner and class of each object type.</summary>
		SecurityDefault,
		PrimaryData,
		/// <summary>The users the import names, with their contacts.</summary>
		SecurityContact,
		USERS,
		Users,
		CBUser,
		USERCONTACTS,
		stagingUsersTable,
		/// <summary>The contact records whose names the import splits into parts.</summary>
		ContactNames,
		stagingPeopleTable,
		ImpersonalEquivalentAccounts,
		CATEGORIES,
		NOTES,
		Attachments,
		Calendar,
		ContactAssn,
		GroupMembers,
		KnowledgeBase,
		Prospect,
		Reports,
		RelatedObject
	}

	/// <summary>
	/// Names and columns of the import staging tables. A staging table of a Torlaro table is named
	/// after it ("Import_" + table), so the importer finds the staging table of any object's table.
	/// </summary>
	public static class StagingTable
	{
		private const string Prefix = "Import_";

		private class Entry
		{
			public string Staging;
			public string Torlaro;
			public string[] Columns;

			public Entry(string staging, string torlaro, params string[] columns)
			{
				Staging = staging;
				Torlaro = torlaro;
				Columns = columns;
			}
		}

		private static readonly Dictionary<ImportStagingTables, Entry> _tables = BuildTables();

		private static Dictionary<ImportStagingTables, Entry> BuildTables()
		{
			Entry objects = Copy("Objects", "objectid", "type", "subtype", "name", "access", "ownerid", "ownersqlid",
				"creatorid", "created", "modified", "inactive", "importid", "lastimportid");
			Entry fields = Copy("ObjectItemXRef", "objectid", "type", "val");
			Entry bulkFields = Copy("ItemsBulk", "objectid", "type", "valtext");
			Entry links = Copy("ObjectXRef", "objectid1", "objectid2", "type1", "type2");
			Entry lookups = Copy("ObjectLookups", "parentid", "objectid", "itemtype");
			Entry security = Copy("Permission", "objectid", "roleid", "rolerights");
			Entry objectIds = new Entry(Prefix + "ObjectIds", string.Empty);
			// Made from the users' default rights; the extra columns start empty.
			Entry defaults = new Entry(Prefix + "DefaultSettings", "MesaSysUserRights", "objecttype", "sqlid",
				"defaultaccess AS access", "defaultownerid AS ownerid", "CAST(0 AS int) AS subtype",
				"CAST(NULL AS nvarchar(255)) AS name");
			Entry users = new Entry(Prefix + "Users", "UserInformation", "userid", "sqlid", "type", "contactid",
				"CAST(NULL AS nvarchar(255)) AS username", "CAST(NULL AS nvarchar(255)) AS contactname",
				"CAST(NULL AS nvarchar(255)) AS parsedcontact", "CAST(NULL AS int) AS recordid");
			Entry contactNames = new Entry(Prefix + "ContactNames", string.Empty);

			Dictionary<ImportStagingTables, Entry> tables = new Dictionary<ImportStagingTables, Entry>();
			tables[ImportStagingTables.Item] = objects;
			tables[ImportStagingTables.OBJECTS] = objects;
			tables[ImportStagingTables.GenericObject] = objects;
			tables[ImportStagingTables.stagingActivityTable] = objects;
			tables[ImportStagingTables.Fields] = fields;
			tables[ImportStagingTables.stagingValueTable] = fields;
			tables[ImportStagingTables.BulkFields] = bulkFields;
			tables[ImportStagingTables.stagingTextTable] = bulkFields;
			tables[ImportStagingTables.Link] = links;
			tables[ImportStagingTables.LINKS] = links;
			tables[ImportStagingTables.LookupFields] = lookups;
			tables[ImportStagingTables.LOOKUPS] = lookups;
			tables[ImportStagingTables.Security] = security;
			tables[ImportStagingTables.ObjectIds] = objectIds;
			tables[ImportStagingTables.ParsedImportData] = objectIds;
			tables[ImportStagingTables.OBJECTEXTS] = objectIds;
			tables[ImportStagingTables.Object] = objectIds;
			tables[ImportStagingTables.stagingMainTable] = objectIds;
			tables[ImportStagingTables.SecurityDefault] = defaults;
			tables[ImportStagingTables.PrimaryData] = defaults;
			tables[ImportStagingTables.SecurityContact] = users;
			tables[ImportStagingTables.USERS] = users;
			tables[ImportStagingTables.Users] = users;
			tables[ImportStagingTables.CBUser] = users;
			tables[ImportStagingTables.USERCONTACTS] = users;
			tables[ImportStagingTables.stagingUsersTable] = users;
			tables[ImportStagingTables.ContactNames] = contactNames;
			tables[ImportStagingTables.stagingPeopleTable] = contactNames;
			tables[ImportStagingTables.ImpersonalEquivalentAccounts] = new Entry(Prefix + "EquivalentAccounts", string.Empty);
			tables[ImportStagingTables.CATEGORIES] = Copy("ObjectCategories");
			tables[ImportStagingTables.NOTES] = Copy("Notes");
			tables[ImportStagingTables.Attachments] = Copy("Attachments");
			tables[ImportStagingTables.Calendar] = Copy("Activities");
			tables[ImportStagingTables.ContactAssn] = new Entry(Prefix + "ContactAssn", "ObjectXRef");
			tables[ImportStagingTables.GroupMembers] = Copy("Membership");
			tables[ImportStagingTables.KnowledgeBase] = new Entry(Prefix + "KnowledgeBase", "Objects");
			tables[ImportStagingTables.Prospect] = new Entry(Prefix + "Prospect", "Objects");
			tables[ImportStagingTables.Reports] = new Entry(Prefix + "Reports", "Objects");
			tables[ImportStagingTables.RelatedObject] = Copy("ObjectRelationships");
			return tables;
		}

		private static Entry Copy(string torlaroTable, params string[] columns)
		{
			return new Entry(Prefix + torlaroTable, torlaroTable, columns);
		}

		private static string Quote(string name, bool quoted)
		{
			return quoted && !string.IsNullOrEmpty(name) ? "[" + name.Replace("]", "]]") + "]" : name;
		}

		public static string GetStagingTable(ImportStagingTables table)
		{
			return GetStagingTable(table, false);
		}

		public static string GetStagingTable(ImportStagingTables table, bool quoted)
		{
			return Quote(_tables[table].Staging, quoted);
		}

		/// <summary>The staging table of Torlaro table torlaroTable.</summary>
		public static string GetStagingTable(string torlaroTable, bool quoted)
		{
			if (string.IsNullOrEmpty(torlaroTable))
			{
				return string.Empty;
			}
			string name = torlaroTable.Replace("[", string.Empty).Replace("]", string.Empty).Trim();
			if (name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase))
			{
				name = name.Substring(4);
			}
			return Quote(Prefix + name, quoted);
		}

		/// <summary>The live table the staging table is a copy of (empty when it is the importer's own).</summary>
		public static string GetTorlaroTable(ImportStagingTables table)
		{
			return GetTorlaroTable(table, false);
		}

		public static string GetTorlaroTable(ImportStagingTables table, bool quoted)
		{
			return Quote(_tables[table].Torlaro, quoted);
		}

		/// <summary>The columns the staging table takes from its Torlaro table; empty means all of them.</summary>
		public static List<string> GetColumnList(ImportStagingTables table)
		{
			return new List<string>(_tables[table].Columns);
		}

		public static string GetCommaDelimitedColumns(ImportStagingTables table)
		{
			return string.Join(", ", _tables[table].Columns);
		}
	}
}
