using System;
using System.Data;

namespace MesaUtilities
{
	/// <summary>
	/// The schema as a DataSet of one table, c_schema.
	/// </summary>
	public class SchemaDataSet : DataSet
	{
		public SchemaDataSet() : base("SchemaDataSet")
		{
			Tables.Add(new c_schemaDataTable());
		}

		public c_schemaDataTable c_schema
		{
			get { return (c_schemaDataTable)Tables["c_schema"]; }
		}

		public class c_schemaDataTable : DataTable
		{
			public c_schemaDataTable() : base("c_schema")
			{
			}
		}
	}
}
