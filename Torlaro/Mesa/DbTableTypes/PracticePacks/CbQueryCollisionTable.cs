/*
 * Holds query descriptions as five-item tuples of id, name, public flag, object type and creator
 * Guid, and turns them into a matching five-column DataTable. Tuples are added directly or built
 * by Add, and ToDataTable writes each one as a row in tuple-item order.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Mesa.DbTableTypes.PracticePacks
{
    public class CbQueryCollisionTable : ITableSqlParameter
    {
        /// <summary>
        /// Tuples compare item by item, so two queries count as duplicates only when all five
        /// values match. Queries that share an id but differ in name are both kept.
        /// </summary>
        private HashSet<Tuple<int, string, bool, int, System.Guid>> Queries { get; set; } = new HashSet<Tuple<int, string, bool, int, System.Guid>>();

        public string TypeName
        {
            get { return "CbQueryCollisionTable"; }
        }

        public CbQueryCollisionTable() { }
        public CbQueryCollisionTable(IEnumerable<Tuple<int, string, bool, int, System.Guid>> queries)
        {
            if (queries != null) { Queries.UnionWith(queries); }
        }

        /// <summary>
        /// Parameters go into the tuple in column order, so Item1 to Item5 line up with queryid
        /// through creatorid.
        /// </summary>
        public bool Add(int queryId, string name, bool isPublic, int objectType, System.Guid creatorId)
        {
            return Queries.Add(Tuple.Create(queryId, name, isPublic, objectType, creatorId));
        }

        public DataTable ToDataTable()
        {
            var dt = new DataTable();
            dt.Columns.Add("queryid", typeof(int));
            dt.Columns.Add("name", typeof(string));
            dt.Columns.Add("ispublic", typeof(bool));
            // This column name has a leading underscore, unlike the others in this table.
            dt.Columns.Add("_objecttype", typeof(int));
            dt.Columns.Add("creatorid", typeof(System.Guid));

            foreach (var query in Queries)
            {
                // A new array is built for each row here instead of a shared buffer.
                dt.Rows.Add(new object[] { query.Item1, query.Item2, query.Item3, query.Item4, query.Item5 });
            }
            return dt;
        }

    }
}
