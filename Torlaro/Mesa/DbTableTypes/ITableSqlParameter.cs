/*
 * Contract for sets that MesaDAL.MakeInParam sends as structured parameters through ToDataTable.
 */
using System.Data;

namespace Mesa.DbTableTypes
{
    public interface ITableSqlParameter
    {
        string TypeName { get; }

        DataTable ToDataTable();
    }
}
