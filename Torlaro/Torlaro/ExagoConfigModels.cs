// The report engine's configuration file (read and written with XmlSerializer by ExagoHelper) and the data
// the server builds it from: data objects (entities) with keys, columns and parameters, and the joins. The
// element names are those of the engine's file (webreports, entity, join ...).
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Torlaro
{
	[Serializable]
	[XmlRoot("webreports")]
	public class ExagoConfigModel
	{
		[XmlElement("general")]
		public ExagoConfigGeneralModel General { get; set; }

		[XmlElement("entity")]
		public ExagoConfigEntityModel[] Entities { get; set; }

		[XmlElement("join")]
		public ExagoConfigJoinModel[] Joins { get; set; }

		/// <summary>Kept as written; a site's configuration takes them from its parent configuration.</summary>
		[XmlAnyElement("Parameters")]
		public XmlElement[] Parameters { get; set; }

		[XmlAnyElement("Functions")]
		public XmlElement[] Functions { get; set; }

		[XmlAnyElement("QuickFunctions")]
		public XmlElement[] QuickFunctions { get; set; }
	}

	[Serializable]
	public class ExagoConfigGeneralModel
	{
		public string EnableSpecialCartesianProcessing { get; set; }
	}

	/// <summary>
	/// One data object: a stored procedure (DBName in Schema) shown as EntityName, or a clone of
	/// another entity (ClonedFrom) made for joins.
	/// </summary>
	[Serializable]
	public class ExagoConfigEntityModel
	{
		[XmlElement("id")]
		public string Id { get; set; }
		[XmlElement("entity_name")]
		public string EntityName { get; set; }
		[XmlElement("db_name")]
		public string DBName { get; set; }
		public string Affinity { get; set; }
		[XmlElement("datasource_id")]
		public int DatasourceId { get; set; }
		[XmlElement("object_type")]
		public string ObjectType { get; set; }
		public string Schema { get; set; }
		public bool SuppressSortFilter { get; set; }
		public bool CanReExecuteInDB { get; set; }
		/// <summary>Comma-separated data domains.</summary>
		public string DataDomains { get; set; }
		public string ClonedFrom { get; set; }
		public bool InheritCategory { get; set; }
		public bool InheritDescription { get; set; }
		public string ObjectDescription { get; set; }

		[XmlElement("key")]
		public ExagoConfigEntityKeyModel[] Key { get; set; }

		[XmlElement("ColumnMetadata")]
		public ExagoConfigEntityColumnMetadataModel[] ColumnMetadata { get; set; }

		[XmlElement("Param")]
		public ExagoConfigEntityParamModel[] Param { get; set; }

		public override string ToString()
		{
			return string.Format("Entity {0} (db {1}.{2}, {3}), {4} keys, {5} columns, {6} parameters, domains [{7}]",
				EntityName, Schema, DBName, ObjectType,
				Key == null ? 0 : Key.Length, ColumnMetadata == null ? 0 : ColumnMetadata.Length, Param == null ? 0 : Param.Length,
				DataDomains);
		}
	}

	[Serializable]
	public class ExagoConfigEntityKeyModel
	{
		[XmlElement("col_name")]
		public string ColumnName { get; set; }
	}

	[Serializable]
	public class ExagoConfigEntityColumnMetadataModel
	{
		public string ColumnName { get; set; }
		public string ColumnType { get; set; }
		public string ColumnAlias { get; set; }
		public string ColumnDescription { get; set; }
		public string Filterable { get; set; }
		public bool Visible { get; set; }
		public bool Sortable { get; set; }
	}

	[Serializable]
	public class ExagoConfigEntityParamModel
	{
		public string Id { get; set; }
	}

	/// <summary>
	/// A join from column ColumnFromName of one entity to ColumnToName of another.
	/// </summary>
	[Serializable]
	public class ExagoConfigJoinModel
	{
		public string Affinity { get; set; }
		[XmlElement("entity_from_name")]
		public string EntityFromName { get; set; }
		[XmlElement("entity_to_name")]
		public string EntityToName { get; set; }
		public string EntityFromId { get; set; }
		public string EntityToId { get; set; }
		[XmlElement("join_type")]
		public string JoinType { get; set; }
		[XmlElement("relation_type")]
		public string RelationType { get; set; }
		[XmlElement("weight")]
		public int Weight { get; set; }

		[XmlElement("joincol")]
		public ExagoConfigJoinColModel[] JoinColumns { get; set; }

		[XmlElement("JoinClause")]
		public ExagoConfigJoinClauseModel[] JoinClause { get; set; }
	}

	[Serializable]
	public class ExagoConfigJoinColModel
	{
		[XmlElement("col_from_name")]
		public string ColumnFromName { get; set; }
		[XmlElement("col_to_name")]
		public string ColumnToName { get; set; }
	}

	[Serializable]
	public class ExagoConfigJoinClauseModel
	{
		public string LeftSide { get; set; }
		public string LeftSideType { get; set; }
		public string Comparison { get; set; }
		public string RightSide { get; set; }
		public string RightSideType { get; set; }
		public string Conjunction { get; set; }
		public int Level { get; set; }
	}

	/// <summary>
	/// One row of cb_Exago joins and clones: a join from FromDataObjectName.FromColumnName (clone number
	/// FromDataObjectCloneNumber of BaseDataObjectName when above 0) to ToDataObjectName.ToColumnName.
	/// </summary>
	public class ExagoJoinData
	{
		public int ToObjectType { get; set; }
		public int ToItemtype { get; set; }
		public string FromDataObjectName { get; set; }
		public string FromColumnName { get; set; }
		public string BaseDataObjectName { get; set; }
		public int FromDataObjectCloneNumber { get; set; }
		public string ToDataObjectName { get; set; }
		public string ToColumnName { get; set; }
	}

	/// <summary>
	/// An object type's plural (ObjectName) and singular names.
	/// </summary>
	public class CBObjectNameModel
	{
		public int ObjectType { get; set; }
		public string ObjectName { get; set; }
		public string ObjectSingularName { get; set; }
	}

	/// <summary>
	/// An object type that report parameters can pick records of: by its name field (and a second name
	/// field), narrowed by a filter field, and whether its data objects take date and posted filters.
	/// </summary>
	public class ExagoParameterObject
	{
		public ExagoParameterObject(int objectType, int nameField)
			: this(objectType, nameField, null, null, false, false)
		{
		}

		public ExagoParameterObject(int objectType, int nameField, int? secondNameField)
			: this(objectType, nameField, secondNameField, null, false, false)
		{
		}

		public ExagoParameterObject(int objectType, int nameField, int? secondNameField, int? filterField, bool hasDateFilters, bool hasPostedFilter)
		{
			ObjectType = objectType;
			NameField = nameField;
			SecondNameField = secondNameField;
			FilterField = filterField;
			HasDateFilters = hasDateFilters;
			HasPostedFilter = hasPostedFilter;
		}

		public int ObjectType { get; private set; }
		public int NameField { get; private set; }
		public int? SecondNameField { get; private set; }
		public int? FilterField { get; private set; }
		public bool HasDateFilters { get; private set; }
		public bool HasPostedFilter { get; private set; }
	}
}
