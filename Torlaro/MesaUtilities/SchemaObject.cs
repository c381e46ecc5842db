using System;
using System.Data;
using System.Runtime.Serialization;

namespace MesaUtilities
{
	/// <summary>
	/// An object type of the schema (a sysobjects row): its names, table, icon and modes.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "www.Torlaro.com")]
	public class SchemaObject
	{
		public SchemaObject()
		{
		}

		public SchemaObject(int objectType, string pluralName, string singularName, int hideMode, int showMode, string iconKey, bool trackDeletion)
		{
			Id = objectType;
			Name = pluralName;
			SingularName = singularName;
			HideMode = hideMode;
			ShowMode = showMode;
			IconKey = iconKey;
			TrackDeletion = trackDeletion;
		}

		public SchemaObject(DataRow dr)
		{
			FromDataRow(dr);
		}

		/// <summary>
		/// Reads the columns the row has; missing ones keep their defaults.
		/// </summary>
		public void FromDataRow(DataRow dr)
		{
			DataColumnCollection cols = dr.Table.Columns;
			if (cols.Contains("id")) Id = MesaUtilsBase.ParseInteger(dr["id"], 0);
			else if (cols.Contains("objecttype")) Id = MesaUtilsBase.ParseInteger(dr["objecttype"], 0);
			if (cols.Contains("name")) Name = MesaUtilsBase.ParseString(dr["name"]);
			if (cols.Contains("singularname")) SingularName = MesaUtilsBase.ParseString(dr["singularname"]);
			if (cols.Contains("hidemode")) HideMode = MesaUtilsBase.ParseInteger(dr["hidemode"], 0);
			if (cols.Contains("showmode")) ShowMode = MesaUtilsBase.ParseInteger(dr["showmode"], 0);
			if (cols.Contains("icon")) IconKey = MesaUtilsBase.ParseString(dr["icon"]);
			if (cols.Contains("trackdeletion")) TrackDeletion = MesaUtilsBase.ParseBoolean(dr["trackdeletion"], false);
			if (cols.Contains("tablename")) TableName = MesaUtilsBase.ParseString(dr["tablename"]);
			if (cols.Contains("primarycolumn")) PrimaryColumn = MesaUtilsBase.ParseString(dr["primarycolumn"]);
			if (cols.Contains("protected")) IsProtected = MesaUtilsBase.ParseBoolean(dr["protected"], false);
			if (cols.Contains("isbillable")) IsBillable = MesaUtilsBase.ParseBoolean(dr["isbillable"], false);
			if (cols.Contains("defaultemailfield")) DefaultEmailField = MesaUtilsBase.ParseInteger(dr["defaultemailfield"], 0);
		}

		/// <summary>The object type number.</summary>
		[DataMember]
		public int Id { get; set; }

		/// <summary>The plural name.</summary>
		[DataMember]
		public string Name { get; set; } = string.Empty;

		[DataMember]
		public string SingularName { get; set; } = string.Empty;

		/// <summary>HideModes flags.</summary>
		[DataMember]
		public int HideMode { get; set; }

		/// <summary>ShowModes flags.</summary>
		[DataMember]
		public int ShowMode { get; set; }

		[DataMember]
		public string IconKey { get; set; } = string.Empty;

		[DataMember]
		public bool TrackDeletion { get; set; }

		[DataMember]
		public string TableName { get; set; } = string.Empty;

		[DataMember]
		public string PrimaryColumn { get; set; } = string.Empty;

		[DataMember]
		public bool IsProtected { get; set; }

		[DataMember]
		public bool IsBillable { get; set; }

		[DataMember]
		public int DefaultEmailField { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// A subtype of an object type (a syssubtypes row); subtypes form a tree through ParentId.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "www.Torlaro.com")]
	public class SchemaSubType
	{
		public SchemaSubType()
		{
		}

		public SchemaSubType(int id, int objectType, string name, int parentId)
		{
			Id = id;
			ObjectType = objectType;
			Name = name ?? string.Empty;
			ParentId = parentId;
		}

		[DataMember]
		public int ObjectType { get; set; }

		[DataMember]
		public int Id { get; set; }

		/// <summary>The parent subtype, 0 for a top-level one.</summary>
		[DataMember]
		public int ParentId { get; set; }

		[DataMember]
		public string Name { get; set; } = string.Empty;

		/// <summary>Whether other subtypes name this one as their parent.</summary>
		[DataMember]
		public bool HasChildren { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// One entry of a field's drop-down list.
	/// </summary>
	[Serializable]
	[DataContract(Namespace = "www.Torlaro.com")]
	public class SchemaItemValue
	{
		[DataMember]
		public int ObjectType { get; set; }

		[DataMember]
		public int ItemType { get; set; }

		/// <summary>The stored value (datavalue) of the entry.</summary>
		[DataMember]
		public int Position { get; set; }

		[DataMember]
		public string Label { get; set; } = string.Empty;

		/// <summary>
		/// Key of a field's drop-down list in a map of lists, "objectType:itemType".
		/// </summary>
		public static string GetDropDownKey(int objectType, int itemType)
		{
			return MesaUtilsBase.GetFieldId(objectType, itemType);
		}

		public override string ToString()
		{
			return Label;
		}
	}
}
