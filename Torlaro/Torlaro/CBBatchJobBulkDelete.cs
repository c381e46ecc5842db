using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Mesa;
using MesaUtilities;

namespace Torlaro
{
    /// <summary>
    /// This class encapsulates all the information needed to bulk delete results on a batch job thread.
    /// </summary>
    public class CBBatchJobBulkDelete : CBBatchJob
    {
        #region property accessors
        /// <summary>
        /// Id of results to process.
        /// </summary>
        public Guid ResultSetId
        {
            get {return _resultSetId;}
            set {_resultSetId = value;}
        }
        #endregion

        #region private members
        /// <summary>
        /// Id of results to process.
        /// </summary>
        private Guid _resultSetId = Guid.Empty;

        /// <summary>
        /// BatchSize determines how many records are deleted at a time
        /// </summary>
        private int _batchSize = 1000;

        /// <summary>
        /// Cached sql script used to delete one batch of records
        /// </summary>
        private string _batchDeleteScript = string.Empty;

        #endregion

        #region public methods
        /// <summary>
        /// Constructor - set some base properties that can't be passed in thru constructor to ancestor.
        /// </summary>
        /// <param name="batchJobEventHandler">Handler notified of batch job events.</param>
        /// <param name="id">Id of the batch job.</param>
        /// <param name="objectType">Type of the objects being deleted, used in the description.</param>
        public CBBatchJobBulkDelete(BatchJobEventHandler batchJobEventHandler, Guid id, string objectType)
            : base(batchJobEventHandler, id, string.Empty, BatchJobType.BulkDelete)
        {
            // The description is set here because the base constructor receives an empty one.
            this.description = $"Batch Delete - {objectType}";
        }

        /// <summary>
        /// Prepare will first get the batch size and row count, then call base method
        /// </summary>
        internal override void Prepare()
        {
            // Batch size and row count must be known before base.Prepare runs, since totalCount is
            // set here.
            this.GetBatchSize();
            this.GetRowCount();
            base.Prepare();
        }

        /// <summary>
        ///DoWork object encapsulates the actual work of this batch thread.
        /// </summary>
        protected override void DoWork()
        {
            try
            {
                this.InitializeReport();
                this.BulkDelete();
            }
            catch (Exception ex)
            {
                // The exception is handled here instead of being rethrown, so the finally block
                // still runs its cleanup decision.
                CustomExceptionHandler.HandleException(ex, true);
            }
            finally
            {
                // cleanup everything we can now
                if (this.State == BatchJobState.Aborting || this.processedCount >= this.totalCount)
                    this.ClearResultSet();
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// GetBatchSize will get the batch size number from the BatchDeletionSize server setting so we will know
        /// how many records to delete in each set while processing
        /// </summary>
        private void GetBatchSize()
        {
            // The server setting falls back to 1000 when it cannot be parsed as an integer.
            this._batchSize = ServerData.GetServerSetting("BatchDeletionSize").ParseInteger(1000);
        }

        /// <summary>
        /// GetrowCount will get the number of rows for this batch job from the FindResults temp table
        /// in the tempdb database.
        /// </summary>
        private void GetRowCount()
        {
            string query = "USE tempdb; SELECT COUNT(*) FROM [FindResults] WHERE searchid = @searchid";
            SqlParameter[] parameters = new SqlParameter[]
            { MesaDAL.MakeInParam("@searchid", SqlDbType.UniqueIdentifier, 0, this._resultSetId) };

            // The count scalar is parsed as an integer, and the result becomes the upper bound for
            // the delete loop.
            this.totalCount = ((object)this.LoggedInUser.mesaDAL.ExecuteScalar(query, parameters)).ParseInteger();
        }

        /// <summary>
        /// GetBatchDeleteScript will get the batch delete sql script string and cache it in a member variable.
        /// </summary>
        /// <returns>The batch delete sql script.</returns>
        private string GetBatchDeleteScript()
        {
            // An empty cache means the script has not been built yet, since the built script is
            // never empty.
            if (string.IsNullOrEmpty(this._batchDeleteScript))
            {
                StringBuilder sb = new StringBuilder();
                // The temp table belongs to the connection. It is created on first use and emptied
                // on later runs, so each batch only sees its own ids.
                sb.Append("IF (OBJECT_ID('tempdb..#RemoveMultiple') IS NULL) ");
                sb.Append("  CREATE TABLE #RemoveMultiple (deleteid uniqueidentifier) ");
                sb.Append("ELSE ");
                sb.Append("  DELETE FROM #RemoveMultiple ");

                // #RemoveMultiple is created before this switch; temp tables resolve to tempdb
                // regardless of the current database.
                sb.Append("DECLARE @removeProc nvarchar(400) = QUOTENAME(DB_NAME()) + N'..cb_Objects_RemoveWithTable'; ");
                sb.Append("USE tempdb; ");
                sb.Append("INSERT INTO #RemoveMultiple (deleteid) ");
                sb.Append("SELECT objectid ");
                sb.Append("FROM [FindResults] ");
                sb.Append("WHERE searchid = @resultSetId ");
                sb.Append("AND rownbr >= @firstRecord and rownbr <= @lastRecord ");

                // The procedure is called without arguments, so the ids it acts on come only from
                // #RemoveMultiple filled above.
                sb.Append("EXEC @removeProc ");
                
                // The script is built once per job; only the parameter values differ between
                // batches.
                this._batchDeleteScript = sb.ToString();   
            }
            return this._batchDeleteScript;
        }

        /// <summary>
        ///  InitializeReport will get the initial data for this batch job
        /// </summary>
        /// <remarks>
        ///   This will get the name and object type of each record to be deleted,
        ///   giving the user enough information to know how many records are
        ///   in it and what types of records are to be deleted.
        /// </remarks>
        private void InitializeReport()
        {
            // build the sql sp to call to get the data we need
            string tmpFindResults = "#tmp_findresults";
            string sb = Mesa.ServerHelper.GetFindResultsTempTable(tmpFindResults, this._resultSetId.ToString());

            StringBuilder subquery = new StringBuilder();
            subquery.Append("SELECT O.name, O.type AS [ObjectType] ");
            subquery.Append($"FROM {tmpFindResults} F ");
            subquery.Append("INNER JOIN Objects O ");
            subquery.Append("ON O.objectid = F.objectid ");
            subquery.Append("WHERE F.searchid = @resultSetId ");
            // Sorting by name orders the progress report; it has no effect on the order of
            // deletion.
            subquery.Append("ORDER BY O.name ");

            // now setup the parameters
            SqlParameter[] parameters = new SqlParameter[]
            {
                MesaDAL.MakeInParam("@resultSetId", SqlDbType.UniqueIdentifier, 0, this._resultSetId)
            };

            // The helper's SQL must come first, because it provides #tmp_findresults, which the
            // appended SELECT reads.
            string sql = sb + subquery.ToString();
            // The names and types are loaded into the "BatchDelete" table of DsBatchStatus before
            // any deletion, so the report lists the records as they were.
            this.LoggedInUser.mesaDAL.RunSqlQuery(sql, 
                ref this.DsBatchStatus, 
                "BatchDelete", parameters);
        }

        /// <summary>
        ///  ClearResultset will remove the find results from the database.
        /// </summary>
        private void ClearResultSet()
        {
            TorlaroServerData.FindClearResults(this.LoggedInUser, Guid.Empty, this._resultSetId);
        }

        /// <summary>
        /// BulkDelete will call the actual batch delete statement.
        /// </summary>
        private void BulkDelete()
        {
            // if we don't have any rows, we must be done
            if (this.totalCount > 0)
            {
                // Starts just after the rows already counted as processed, so numbering continues
                // from processedCount rather than always from row 1.
                int counter = this.processedCount + 1;
                int max = 0;
                do
                {
                    // Both bounds are inclusive on rownbr. With a batch size of 1000 and counter
                    // 1, max is 1000, and the next pass covers 1001 to 2000. With totalCount 2500,
                    // three passes run (1-1000, 1001-2000, 2001-3000), and the last range simply
                    // matches fewer rows.
                    max = counter + this._batchSize - 1;

                    // if we need to stop
                    if (this.NeedToStopBatch())
                        return;

                    this.BulkDelete(counter, max);

                    // use greater than in case we have deleted some rows since
                    // we originall get the rowcount
                    if ((this.processedCount + this._batchSize) > this.totalCount)
                        this.processedCount = this.totalCount;
                    else
                        this.processedCount += this._batchSize;

                    counter = max + 1;
                } while (max < this.totalCount);
            }
        }

        /// <summary>
        /// This method will call the actual batch deletion stored procedure.
        /// </summary>
        private void BulkDelete(int min, int max)
        {
            string sb = this.GetBatchDeleteScript();

            // now setup the parameters
            SqlParameter[] param = new SqlParameter[]
            {
                MesaDAL.MakeInParam("@resultSetId", SqlDbType.UniqueIdentifier, 0, this._resultSetId),
                MesaDAL.MakeInParam("@firstRecord", SqlDbType.Int, 0, min),
                MesaDAL.MakeInParam("@lastRecord", SqlDbType.Int, 0, max)
            };

            this.LoggedInUser.mesaDAL.RunWork(sb, 0, param);
        }

        #endregion
    }
}
