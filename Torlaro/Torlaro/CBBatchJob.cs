/*
 * Wraps a batch job that runs on its own worker thread and tracks its lifecycle through
 * BatchJobState values kept in the inherited job info. The constructor puts the job in ReadyToRun;
 * RunJob switches it to Running and starts a thread on PerformJob, which calls the overridable
 * DoWork and then marks the job Completed unless it was stopped, paused or moved out of Running.
 * Every state change goes through SetState, which locks the job, refuses changes once it is
 * finished, stamps times and notifies the event handler asynchronously. Callers poll progress with
 * GetBatchStatus or GetBatchStatusReport, and stop the job either cooperatively, which DoWork sees
 * through NeedToStopBatch, or by aborting the thread.
 */
using System;

using System.Data;
using System.Threading;
using System.Security.Permissions;
using MesaUtilities;

namespace Torlaro
{
    /// <summary>
    /// Base for concrete jobs: a subclass overrides DoWork, updates the inherited counters and
    /// checks NeedToStopBatch between steps so that stop requests take effect.
    /// </summary>
    [Serializable]
    public class CBBatchJob : CBBatchJobInfo
    {
        #region private variables
		/// <summary>
		/// Worker thread created by RunJob; set back to null only by TerminateThreadNow.
		/// </summary>
		private Thread threadForRetrieving = null;
        /// <summary>
        /// Called asynchronously with this job after each accepted state change; may be null.
        /// </summary>
        private BatchJobEventHandler batchJobEventHandler;
        private LoggedInUser loggedInUser = null;
        /// <summary>
        /// Cooperative stop request read by NeedToStopBatch; RunJob and the end of PerformJob reset
        /// it to false.
        /// </summary>
        private bool stoppingThread = false;
        private TorlaroServerData serverData = null;
        #endregion

        #region Properties
        internal LoggedInUser LoggedInUser
        {
            get
            {
                return loggedInUser;
            }
            set
            {
                loggedInUser = value;
            }
        }

        public bool StoppingThread
        {
            get
            {
                return stoppingThread;
            }
            set
            {
                stoppingThread = value;
            }
        }
        internal TorlaroServerData ServerData
        {
            get
            {
                return serverData;
            }
            set
            {
                serverData = value;
            }
        }

        #endregion

        #region Constructors
        public CBBatchJob(BatchJobEventHandler batchJobEventHandler, Guid id, string description, BatchJobType batchJobType)
		{
			try
			{
                this.batchJobEventHandler = batchJobEventHandler;

                // An empty id means the caller has none, so a fresh one is generated.
                this.id = id;
                if (this.id == Guid.Empty)
                {
                    this.id = Guid.NewGuid();
                }
                this.description = description;
                this.batchJobType = batchJobType;

                // Going to ReadyToRun also sets submitTime and fires the handler, so listeners
                // hear of the job as soon as it is built.
                SetState(BatchJobState.ReadyToRun);
            }
			catch(Exception e)
			{
				// Errors here go to the exception handler rather than being thrown, so the
				// constructor returns normally.
				Mesa.CustomExceptionHandler.HandleException(e, true);
			}
		}
		#endregion

        #region Private Methods
        private void FinishJob()
        {
            try
            {
                // Stop time and history id are assigned together, and only when one of them is
                // still unset, so a record that already has both keeps its values.
                if (historyRecordId == Guid.Empty || stopTime == DateTime.MinValue)
                {
                    stopTime = DateTime.UtcNow;
                    historyRecordId = Guid.NewGuid();
                }

                paused = false;
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }

        private void TerminateThreadNow()
        {
            try
            {
                SetState(BatchJobState.Terminated);

                // The pause gives the worker a moment to see the Terminated state through
                // NeedToStopBatch before the thread is aborted.
                Thread.Sleep(200);

                TerminateNow();
                // Clearing the reference lets Resume start a new thread through RunJob.
                threadForRetrieving = null;
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }

        private void TerminateNow()
        {
            try
            {
                // only need to kill thread if we actually have a thread.
                if (threadForRetrieving != null)
                {
                    threadForRetrieving.Abort();
                }
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }
        #endregion

        #region Methods
        internal void SetState(BatchJobState batchJobState)
        {
            try
            {
                lock (this)
                {
                    // Once Finished is true the state is frozen, so later calls, including the
                    // worker's attempt to mark Completed, change nothing and send no event.
                    if (Finished)
                        return;

                    if(batchJobState == BatchJobState.ReadyToRun)
                        submitTime = DateTime.UtcNow;

                    jobState = batchJobState;

                    // Both end states go through FinishJob, which sets stopTime and
                    // historyRecordId.
                    if (jobState == BatchJobState.Completed || jobState == BatchJobState.Terminated)
                    {
                        FinishJob();
                    }

                    if (batchJobEventHandler != null)
                    {
                        // BeginInvoke runs the handler on another thread, so the state change does
                        // not wait for listeners; the handler receives this job itself.
                        batchJobEventHandler.BeginInvoke(this, null, null);
                    }
                }
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }
        internal virtual void SetState(Guid mesaUserId, BatchJobState batchJobState)
        {
            try
            {
                lock (this)
                {
                    // The user is recorded only for Terminated; other states leave
                    // mesaUserIdThatStoppedJob untouched. The inner SetState re-enters the same
                    // lock, which C# allows on the same thread.
                    if (batchJobState == BatchJobState.Terminated)
                    {
                        mesaUserIdThatStoppedJob = mesaUserId;
                    }

                    SetState(batchJobState);
                }
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }
        internal void GetBatchStatus(ref int totalCount, ref int processedCount, ref bool finished)
        {
            try
            {
                // Reads the three values under the same lock SetState uses, so they form one
                // consistent snapshot.
                lock (this)
                {
                    totalCount = this.totalCount;
                    processedCount = this.processedCount;
                    finished = Finished;
                }
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }
        internal string GetBatchStatusReport(int previousIndex)
        {
            string statusReport = string.Empty;

            try
            {
                lock (this)
                {
                    DataSet dsReport = null;

                    // If this check fails, dsReport stays null and that null is what gets
                    // serialized.
                    if (MesaUtilsBase.DSHasTableAndRowCount(DsBatchStatus, 0))
                    {
                        // Index 0 sends the whole status dataset; any other index copies the table
                        // schema and only the rows from that index on, e.g. with 10 rows and
                        // previousIndex 4 the report holds rows 4 to 9. An index at or past the
                        // row count gives an empty table with its schema.
                        if (previousIndex == 0)
                        {
                            dsReport = DsBatchStatus;
                        }
                        else
                        {
                            dsReport = new DataSet();
                            DataTable tabOriginal = DsBatchStatus.Tables[0];

                            DataTable tabNew = tabOriginal.Clone();
                            dsReport.Tables.Add(tabNew);

                            for (int i = previousIndex; i < DsBatchStatus.Tables[0].Rows.Count; i++)
                            {
                                tabNew.Rows.Add(tabOriginal.Rows[i].ItemArray);
                            }
                        }
                    }

                    statusReport = MesaUtils.DataSetToXmlWithSchema(dsReport);
                }
            }
            catch (Exception e)
            {
                // On failure the report is the empty string.
                Mesa.CustomExceptionHandler.HandleException(e);
            }

            return statusReport;
        }
        internal void GetBatchStatusReport(ref int totalCount, ref int processedCount, ref bool finished, ref string report)
        {
            try
            {
                lock (this)
                {
                    // The caller's incoming processedCount is used as the starting row, so each
                    // poll returns only rows added since the previous poll; the counters are
                    // overwritten with current values after the report is built.
                    report = GetBatchStatusReport(processedCount);
                    totalCount = TotalCount;
                    processedCount = ProcessedCount;
                    finished = Finished;
                }
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }
        internal void Terminate(Guid mesaUserIdThatStoppedJob)
        {
            try
            {
                // This only changes the state; the worker stops when it next checks
                // NeedToStopBatch.
                this.mesaUserIdThatStoppedJob = mesaUserIdThatStoppedJob;

                SetState(BatchJobState.Terminated);
            }
            catch(Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }
        internal void RunJob()
		{
			try
			{
                lock (this)
                {

                    // Clears any earlier stop request so a resumed job is not stopped at once.
                    stoppingThread = false;

                    // If it not finished and we are not running or running
                    if (ReadyToRun)
                    {
                        // When the state is already Running, neither the state nor startTime
                        // changes and no event fires.
                        if (State != BatchJobState.Running)
                        {
                            SetState(BatchJobState.Running);
                            startTime = DateTime.UtcNow;
                        }

                        // A new thread is created on each call that passes the ReadyToRun check;
                        // its name carries the job id so it can be told apart from other workers.
                        threadForRetrieving = new Thread(new ThreadStart(this.PerformJob));
                        threadForRetrieving.Name = "CBBatch Job - " + id.ToString();
                        threadForRetrieving.Start();
                    }
                }
			}
			catch(Exception e)
			{
				Mesa.CustomExceptionHandler.HandleException(e, true);
			}
        }
        internal CBBatchJobInfo GetBatchJobInfo()
        {
            return new CBBatchJobInfo(this);
        }
        internal void StopThread()
        {
            try
            {
                // Only a job that has a worker gets the flag; DoWork is expected to notice it
                // through NeedToStopBatch.
                if (threadForRetrieving != null)
                {
                    stoppingThread = true;
                }
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }
        internal void Resume()
        {
            try
            {
               // Starts the job again only when there is no worker reference, which is the case
               // before the first run and after an immediate cancel.
               if (threadForRetrieving == null)
                {
                    RunJob();
                }
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }
        internal void CancelJob(Guid mesaUserIdThatStoppedJob, bool gracefully)
        {
            try
            {
                lock (this)
                {
                    this.mesaUserIdThatStoppedJob = mesaUserIdThatStoppedJob;

                    // A graceful cancel only sets Terminated and lets the worker notice it;
                    // otherwise TerminateThreadNow also aborts the thread.
                    if (gracefully)
                    {
                        if (!Finished)
                        {
                            SetState(BatchJobState.Terminated);
                        }
                    }
                    else
                    {
                        TerminateThreadNow();
                    }
                }
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }
        private void PerformJob()
        {
            try
            {
                DoWork();
            }
            catch (Exception exception)
            {
                Mesa.CustomExceptionHandler.HandleException(exception);
                // The message is kept for reporting, and execution continues so the final state is
                // still set.
                errorText = exception.Message;
            }

            try
            {
                // Completed is set only when no stop, pause or other state change happened during
                // DoWork, so an interrupted job keeps its state.
                if (!stoppingThread && !paused && State == BatchJobState.Running)
                {
                    SetState(BatchJobState.Completed);
                }
                stoppingThread = false;
            }
            catch (Exception e)
            {
                Mesa.CustomExceptionHandler.HandleException(e, true);
            }
        }
        /// <summary>
        /// Subclasses can override to do setup; the base only sets the Preparing state.
        /// </summary>
        internal virtual void Prepare()
        {
            SetState(BatchJobState.Preparing);
        }
        /// <summary>
        /// Empty here; subclasses put the work in an override and return when NeedToStopBatch is
        /// true.
        /// </summary>
        protected virtual void DoWork()
        {
            
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// True when the state is no longer Running, the job is paused or a cooperative stop was
        /// requested.
        /// </summary>
        public bool NeedToStopBatch()
        {
            return ( State != BatchJobState.Running || Paused || StoppingThread );
        }
        #endregion
    }
}
