namespace Mesa
{
    using System.Data;
    using System.Data.SqlClient;

    /// <summary>
    /// RunProc for callers that take the filled DataSet as an out value: always a new DataSet.
    /// </summary>
    public static class MesaDALExtensions
    {
        public static void RunProc(this MesaDAL dal, string procName, SqlParameter[] prams, out DataSet dataset)
        {
            dal.RunProc(procName, prams, out dataset, string.Empty);
        }

        public static void RunProc(this MesaDAL dal, string procName, SqlParameter[] prams, out DataSet dataset, string srcTable)
        {
            dataset = new DataSet();
            dal.RunProc(procName, prams, ref dataset, srcTable);
        }
    }
}
