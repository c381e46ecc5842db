/*
 * Declares the database access contract: connection handling, stored procedure and raw SQL
 * execution, script files, transactions and a tempdb reset. Many operations come as overload
 * families that add a timeout, a parameter list, a target table name or a reader callback to one
 * base call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Mesa
{
    /// <summary>
    /// This interface is for the MesaDAL class and contains the public members that
    /// are required to run queries and procedures on a database.
    /// <para>It is used to abstract all the low level db calls.</para>
    /// </summary>
    public interface IMesaDAL
    {
        string ConnectionString { get; }

        string GetConnectionString();
        Boolean VerifyConnection();
        void Close();
        void CloseNow();
        void ClearPool();
        /// <summary>
        /// Both Copy overloads return the concrete MesaDAL rather than IMesaDAL, so code using a
        /// copy depends on that class. The second overload takes a database name.
        /// </summary>
        MesaDAL Copy();
        MesaDAL Copy(String databaseName);

        void RunProc(string procName, IEnumerable<SqlParameter> parms);
        void RunProc(string procName, IEnumerable<SqlParameter> parms, int timeOutTime);
        IDataReader RunProcReader(string procName, IEnumerable<SqlParameter> parms);
        IDataReader RunProcReader(string procName, IEnumerable<SqlParameter> parms, int timeOutTime);
        /// <summary>
        /// These overloads return nothing and hand the reader to an Action, while the two above
        /// give the IDataReader back to the caller.
        /// </summary>
        void RunProcReader(string procName, IEnumerable<SqlParameter> parms, Action<IDataReader> readerAction);
        void RunProcReader(string procName, IEnumerable<SqlParameter> parms, int timeOutTime, Action<IDataReader> readerAction);
        /// <summary>
        /// The DataSet is passed by ref, so an implementation may assign a new instance to the
        /// caller's variable rather than only filling the one given.
        /// </summary>
        void RunProc(string procName, ref DataSet dataset);
        void RunProc(string procName, IEnumerable<SqlParameter> parms, ref DataSet dataset);
        void RunProc(string procName, ref DataSet dataset, String srcTable);
        void RunProc(string procName, IEnumerable<SqlParameter> parms, ref DataSet dataset, String srcTable);

        Boolean ProcExists(String procName);

        Object ExecuteScalar(string sqlCommand);
        Object ExecuteScalar(string sqlCommand, IEnumerable<SqlParameter> parms);
        Object ExecuteScalarProc(string procName, IEnumerable<SqlParameter> parms);

        /// <summary>
        /// The adapter is also passed by ref, so the caller's SqlDataAdapter variable may be
        /// replaced by the call.
        /// </summary>
        void UpdateData(ref SqlDataAdapter oDA, DataSet dsUpdate, string tableToUpdate);

        void RunWork(string workScript);
        void RunWork(string workScript, int timeOutTime);
        void RunWork(string workScript, IEnumerable<SqlParameter> parameters);
        void RunWork(string workScript, int timeOutTime, IEnumerable<SqlParameter> parameters);

        /// <summary>
        /// Only this member gives its parameter list a default of null, so it can be called with
        /// the query alone.
        /// </summary>
        IDataReader RunSqlQueryReader(String sqlQuery, IEnumerable<SqlParameter> parms = null);
        void RunSqlQueryReader(String sqlQuery, Action<IDataReader> readerAction);
        void RunSqlQueryReader(String sqlQuery, IEnumerable<SqlParameter> parms, Action<IDataReader> readerAction);

        void RunSqlQuery(string sqlQuery, ref DataSet dataset, string srcTable);
        void RunSqlQuery(string sqlQuery, ref DataSet dsResults, string srcTable, IEnumerable<SqlParameter> parms);
        void RunSqlQuery(string sqlQuery, ref DataSet dsResults, string srcTable, IEnumerable<SqlParameter> parms, Boolean acceptChangesDuringFill);

        void RunScriptFile(String filePath);
        void RunScriptFile(String filePath, String databaseName);

        /// <summary>
        /// CommitTransaction and RollbackTransaction take no arguments, so the transaction they end
        /// must be state the implementation keeps from BeginTransaction.
        /// </summary>
        void BeginTransaction(string transactionName);
        void CommitTransaction();
        void RollbackTransaction();

        void ResetDatabaseAfterUseTempDB();
        /// <summary>
        /// Returns a Boolean and gives back the SQL text through the out parameter, which any
        /// implementation must assign before returning.
        /// </summary>
        Boolean GetScriptResetDatabaseAfterUseTempDB(out string sql);
    }
}
