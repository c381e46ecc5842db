using Mesa;
using MesaUtilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;

namespace Torlaro {
    internal class CBBatchQueue {
        private TorlaroServerData torlaroServerData;
        /// <summary>
        /// Keyed by job Id; holds live jobs and finished ones until ClearOldJobs removes them.
        /// </summary>
        private Hashtable hshtblBatchJobs = new Hashtable(100);

        // Manage -----------------------------------
        private Thread managerThread;
        /// <summary>
        /// Stored as int so Interlocked.Exchange can update it from any thread.
        /// </summary>
        private int currentThreadState = (int)BatchWorkQueueThreadState.Stopped;
        internal int CurrentThreadState { get { return currentThreadState; } }


        public CBBatchQueue(TorlaroServerData torlaroServerData) {
            this.torlaroServerData = torlaroServerData;
        }


        // Events for when we stop or start
        private void BatchJobEvents(CBBatchJob cbBatchJob) {
            try {
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }



        // This method will remove jobs that have been finished for 10 seconds
        private void ClearOldJobs() {
            // Finished jobs stay visible to status queries for 10 seconds after StopTime before
            // being dropped.
            try {
                if (hshtblBatchJobs.Count == 0) {
                    return;
                }

                CBBatchJob cbBatchJob = null;
                DateTime purgeTime = DateTime.UtcNow.AddSeconds(-10);
                ArrayList arlstRemoveKeys = null;
                // Iterates a copy so the original table can be changed while enumerating without
                // an InvalidOperationException.
                IDictionaryEnumerator ideHashtableEnumerator = new Hashtable(hshtblBatchJobs).GetEnumerator();

                while (ideHashtableEnumerator.MoveNext()) {
                    cbBatchJob = ideHashtableEnumerator.Value as CBBatchJob;
                    if (cbBatchJob == null)
                        continue;

                    // Relies on every state ordered after Finished also counting as done;
                    // reordering the BatchJobState values changes which jobs are purged.
                    if (cbBatchJob.State >= BatchJobState.Finished && purgeTime > cbBatchJob.StopTime) {
                        if (arlstRemoveKeys == null) {
                            arlstRemoveKeys = new ArrayList(hshtblBatchJobs.Count);
                        }
                        if (arlstRemoveKeys != null) {
                            arlstRemoveKeys.Add(cbBatchJob.Id);
                        }
                    }
                }

                if (arlstRemoveKeys != null && arlstRemoveKeys.Count > 0) {
                    Guid key = Guid.Empty;
                    for (int i = 0; i < arlstRemoveKeys.Count; i++) {
                        key = (Guid)arlstRemoveKeys[i];
                        lock (hshtblBatchJobs.SyncRoot) {
                            if (hshtblBatchJobs.ContainsKey(key))
                                hshtblBatchJobs.Remove(key);
                        }
                    }
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Returns the job from the queue; for an id no longer queued it only reads the stored
        /// status object, and on any failure the error is reported and null is returned.
        /// </summary>
        private CBBatchJob GetBatch(Guid batchId) {
            CBBatchJob cbBatchJob = null;
            try {
                if (hshtblBatchJobs.ContainsKey(batchId)) {
                    cbBatchJob = hshtblBatchJobs[batchId] as CBBatchJob;
                } else if (torlaroServerData != null) {
                    MesaObject mo = null;
                    torlaroServerData.MesaObjectGet(torlaroServerData.SystemLoggedInUser, batchId, ref mo);
                    if (mo != null) {
                        cbBatchJob = new CBBatchJob(new BatchJobEventHandler(BatchJobEvents), batchId, string.Empty, BatchJobType.Invalid);
                        object oItem = null;
                        if (MesaObjectWorker.GetItem(mo, InternalField.SubmitTime, out oItem, typeof(DateTime)))
                            cbBatchJob.SubmitTime = (DateTime)oItem;
                        if (MesaObjectWorker.GetItem(mo, InternalField.StartTime, out oItem, typeof(DateTime)))
                            cbBatchJob.StartTime = (DateTime)oItem;
                        if (MesaObjectWorker.GetItem(mo, InternalField.StopTime, out oItem, typeof(DateTime)))
                            cbBatchJob.StopTime = (DateTime)oItem;
                        if (MesaObjectWorker.GetItem(mo, InternalField.StartTimeScheduled, out oItem, typeof(DateTime)))
                            cbBatchJob.StartTimeScheduled = (DateTime)oItem;
                        if (MesaObjectWorker.GetItem(mo, InternalField.StopTimeScheduled, out oItem, typeof(DateTime)))
                            cbBatchJob.StopTimeScheduled = (DateTime)oItem;
                        if (MesaObjectWorker.GetItem(mo, InternalField.MaximumTimeToRunSeconds, out oItem, typeof(Int64)))
                            cbBatchJob.MaximumTimeToRun = new TimeSpan((Int64)oItem);
                        if (MesaObjectWorker.GetItem(mo, InternalField.PauseTimeScheduled, out oItem, typeof(DateTime)))
                            cbBatchJob.PauseTimeScheduled = (DateTime)oItem;
                        if (MesaObjectWorker.GetItem(mo, InternalField.MesaUserIdThatStoppedJob, out oItem, typeof(Guid)))
                            cbBatchJob.MesaUserIdThatStoppedJob = (Guid)oItem;
                        if (MesaObjectWorker.GetItem(mo, InternalField.TotalCount, out oItem, typeof(int)))
                            cbBatchJob.TotalCount = (int)oItem;
                        if (MesaObjectWorker.GetItem(mo, InternalField.ProcessedCount, out oItem, typeof(int)))
                            cbBatchJob.ProcessedCount = (int)oItem;
                        if (MesaObjectWorker.GetItem(mo, InternalField.ErrorText, out oItem, typeof(string)))
                            cbBatchJob.ErrorText = oItem.ToString();
                        if (MesaObjectWorker.GetItem(mo, InternalField.DsBatchStatus, out oItem, typeof(string))) {
                            string xmlData = oItem.ToString();
                            cbBatchJob.DsBatchStatus = MesaUtils.XmlToDataSet(xmlData);
                        }
                    }
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex);
            }
            return cbBatchJob;
        }




        // Manage --------------------------------
        private void ProcessJobs() {
            try {
                // The manager thread holds this lock for its whole life, so other code that locks
                // the queue waits until the loop exits.
                lock (this) {
                    SetThreadState(BatchWorkQueueThreadState.Running);

                    // The loop runs until another call changes the thread state; Pause and Stop
                    // work by doing exactly that.
                    while (this.CurrentThreadState == (int)BatchWorkQueueThreadState.Running) {
                        StartNewJobs();
                        // Rechecked after starting jobs so a pause or stop during that pass does
                        // not purge jobs or sleep another 5 seconds.
                        if (this.CurrentThreadState != (int)BatchWorkQueueThreadState.Running) {
                            break;
                        }

                        ClearOldJobs();
                        // Jobs are picked up on a 5 second cycle, so a new submission can wait up
                        // to that long before starting.
                        Thread.Sleep(5 * 1000);
                    }
                }
                // Cleared so a later Start creates a new thread instead of assuming this one still
                // runs.
                managerThread = null;
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        // This method will start new jobs when they are started and delete the ones that are finished
        private void StartNewJobs() {
            try {
                lock (this) {
                    CBBatchJob cbBatchJob = null;
                    IDictionaryEnumerator ideHashtableEnumerator = new Hashtable(hshtblBatchJobs).GetEnumerator();

                    while (ideHashtableEnumerator.MoveNext()) {
                        cbBatchJob = ideHashtableEnumerator.Value as CBBatchJob;
                        // Paused jobs are skipped entirely, neither prepared nor run, until the
                        // flag is cleared.
                        if (cbBatchJob != null && !cbBatchJob.Paused) {
                            if (cbBatchJob.State == BatchJobState.Submitted) {
                                PrepareJob(cbBatchJob);
                            }
                            // Checked after PrepareJob so a job just moved from Submitted to
                            // Prepared starts on the same pass.
                            if (cbBatchJob.State == BatchJobState.Prepared) {
                                cbBatchJob.RunJob();
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        private void SetThreadState(BatchWorkQueueThreadState threadState) {
            try {
                Interlocked.Exchange(ref currentThreadState, (int)threadState);
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }


        // This method will cancel all jobs and kill the thread.
        private void CancelAllJobs(Guid mesaUserId, bool gracefulCancel) {
            try {
                CBBatchJob cbBatchJob = null;
                IDictionaryEnumerator ideHashtableEnumerator = new Hashtable(hshtblBatchJobs).GetEnumerator();

                while (ideHashtableEnumerator.MoveNext()) {
                    cbBatchJob = ideHashtableEnumerator.Value as CBBatchJob;
                    if (cbBatchJob != null) {
                        cbBatchJob.CancelJob(mesaUserId, gracefulCancel);
                    }
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        // This method will initiate a batch job. We will setup all the variables for the job.
        // All the batch jobs in the queue should be prepared before starting.
        internal void PrepareJob(CBBatchJob cbBatchJob) {
            try {
                if (cbBatchJob == null) {
                    return;
                }

                cbBatchJob.Prepare();
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        // This method will allow all the batches to run again
        private void ResumeAllBatches() {
            try {
                CBBatchJob cbBatchJob = null;
                IDictionaryEnumerator ideHashtableEnumerator = new Hashtable(hshtblBatchJobs).GetEnumerator();

                while (ideHashtableEnumerator.MoveNext()) {
                    cbBatchJob = ideHashtableEnumerator.Value as CBBatchJob;
                    if (cbBatchJob != null) {
                        cbBatchJob.Resume();
                    }
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        // This method will set the batch job to a certain state. If the job does not exist then nothing should happen.
        private void SetBatchState(Guid mesaUserId, CBBatchJob cbBatchJob, BatchJobState batchJobState) {
            try {
                if (cbBatchJob != null) {
                    cbBatchJob.SetState(mesaUserId, batchJobState);
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }



        // This method will start the thread.
        internal void Start() {
            try {
                // Starting is set before the thread exists and Running afterwards; ProcessJobs
                // also sets Running on entry.
                SetThreadState(BatchWorkQueueThreadState.Starting);
                if (managerThread == null) {
                    managerThread = new Thread(new ThreadStart(ProcessJobs));
                    managerThread.Name = "Batch Queue Thread - " + DateTime.Now.ToString();
                    managerThread.Start();
                }
                // Jobs stopped by Pause are resumed each time the queue starts.
                ResumeAllBatches();
                SetThreadState(BatchWorkQueueThreadState.Running);
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        // This method will pause the thread and attempt to stop the batches gracefully.
        internal void Pause() {
            try {
                CBBatchJob cbBatchJob = null;
                // Set first so the manager loop ends on its next check before the jobs are told to
                // stop.
                SetThreadState(BatchWorkQueueThreadState.Suspended);
                IDictionaryEnumerator ideHashtableEnumerator = new Hashtable(hshtblBatchJobs).GetEnumerator();

                while (ideHashtableEnumerator.MoveNext()) {
                    cbBatchJob = ideHashtableEnumerator.Value as CBBatchJob;
                    if (cbBatchJob != null) {
                        cbBatchJob.StopThread();
                    }
                }

            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        // This method is the same as Start, because once the thread is paused then execution will resume later when called from start.
        internal void Resume() {
            this.Start();
        }

        // This method will stop the thread and then cancel all batch jobs attempting to do so gracefully.
        internal void Stop(Guid mesaUserId) {
            try {
                // Jobs get a graceful cancel first, then 200 ms to react, before the manager
                // thread is aborted.
                CancelAllJobs(mesaUserId, true);
                SetThreadState(BatchWorkQueueThreadState.Cancel);
                Thread.Sleep(200);

                if (managerThread != null) {
                    // Abort raises ThreadAbortException in the manager thread, even while it
                    // sleeps.
                    managerThread.Abort();
                }
                managerThread = null;
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        //=================================================================================================================
        // This section will submit a new batch process to the queue to run. It will return a CBBatchJob object
        // which can then be modified for each specific job and then submitted to the queue.

        // The passed in Guid, later will be converted into the BatchId returned by a submit new job. This method will return a batch job that will
        // handle refreshing all of the Set Security tables.
        internal CBBatchJobSetSecurity GetNewBatchJobSetSecurity() {
            // Every job starts with Guid.Empty as its id; the final id is assigned later.
            return new CBBatchJobSetSecurity(new BatchJobEventHandler(BatchJobEvents), Guid.Empty);
        }
        // This batch job will process a mail merge.
        internal CBBatchJobMailMerge GetNewBatchJobMailMerge(string description) {
            return new CBBatchJobMailMerge(new BatchJobEventHandler(BatchJobEvents), Guid.Empty, description);
        }

        internal CBBatchJobTester GetNewBatchJobTester(string description) {
            return new CBBatchJobTester(new BatchJobEventHandler(BatchJobEvents), Guid.Empty, description);
        }

        // This batch job will refresh the reminder table in the server.
        internal CBBatchJobReminder GetNewBatchJobRefreshReminders(string description) {
            return new CBBatchJobReminder(new BatchJobEventHandler(BatchJobEvents), Guid.Empty, description);
        }

        // This batch job will clear imported files.
        internal CBBatchJobImportClear GetNewBatchJobImportClear(List<Guid> importFiles, bool deleteFile) {
            return new CBBatchJobImportClear(new BatchJobEventHandler(BatchJobEvents), Guid.Empty, importFiles, deleteFile);
        }

        // thos batch job will bulk delete a certain object type
        internal CBBatchJobBulkDelete GetNewBatchJobBulkDelete(string objectTypeName) {
            return new CBBatchJobBulkDelete(new BatchJobEventHandler(BatchJobEvents), Guid.Empty, objectTypeName);
        }


        // All jobs submitted via the methods above by extending the CBBatchJob class will need to use this method to submit that new
        // job to the event queue which will process it.
        // We need this method even if we have only one request on top of it for possible multiple calls in the future.
        // In order to send back any errors from the call we are doing this and return the call results in an exception if there is any.
        internal string SubmitBatchJob(LoggedInUser loggedInUser, CBBatchJob cbBatchJob) {
            // An exception message takes priority over the job's own ErrorText in the returned
            // string.
            string mesaResultText = string.Empty;

            try {
                if (cbBatchJob != null) {
                    cbBatchJob.LoggedInUser = loggedInUser;
                    cbBatchJob.MesaUserId = loggedInUser.UserId;
                    cbBatchJob.ServerData = this.torlaroServerData;
                    // Prepare runs before the job joins the table, so a Prepare that throws keeps
                    // the job out of the queue.
                    cbBatchJob.Prepare();
                    // Hashtable.Add throws on a duplicate Id, and that message is returned to the
                    // caller.
                    lock (hshtblBatchJobs.SyncRoot) {
                        hshtblBatchJobs.Add(cbBatchJob.Id, cbBatchJob);
                    }
                    cbBatchJob.SetState(BatchJobState.Submitted);
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex);
                mesaResultText = ex.Message;
            }

            if (!string.IsNullOrEmpty(mesaResultText)) {
                return mesaResultText;
            } else if (cbBatchJob != null) {
                return cbBatchJob.ErrorText;
            }

            return string.Empty;
        }

        //=================================================================================================================
        // This section handles getting information about a batch job. We first try to retrieve job information from the
        // queue itself, but the process might have ended already. In which case we look in the RTF for the Owner of the batch job
        // which is an MesaObject in this case (Batch Job Status) and retrieve the information there. That information will be used to
        // populate a CBBatchJob class which the client can read to get information about an old batch job.


        // Returns a string with the errors.
        internal string GetBatchStatusList(ref ArrayList arlstBatchJobs) {
            string mesaResultText = string.Empty;
            try {
                // With no queued jobs the passed list is left unchanged.
                if (hshtblBatchJobs == null || hshtblBatchJobs.Count == 0) {
                    return mesaResultText;
                }

                arlstBatchJobs = new ArrayList(hshtblBatchJobs.Count);
                CBBatchJob cbBatchJob = null;
                IDictionaryEnumerator ideHashtableEnumerator = new Hashtable(hshtblBatchJobs).GetEnumerator();

                while (ideHashtableEnumerator.MoveNext()) {
                    cbBatchJob = ideHashtableEnumerator.Value as CBBatchJob;
                    if (cbBatchJob != null) {
                        arlstBatchJobs.Add(cbBatchJob.GetBatchJobInfo());
                    }
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex, true);
            }
            return mesaResultText;
        }

        internal string GetBatchJobInfo(Guid batchId, ref CBBatchJobInfo cbBatchJobInfo) {
            string mesaResultText = string.Empty;
            try {
                // Null when the job is neither queued nor stored; callers must handle a null info.
                cbBatchJobInfo = GetBatch(batchId);
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex);
            }
            return mesaResultText;
        }


        // Returns a string with the errors.
        internal string GetBatchStatus(Guid batchId, ref int totalCount, ref int processedCount, ref bool finished) {
            string mesaResultText = string.Empty;
            try {
                CBBatchJob cbBatchJob = GetBatch(batchId);
                if (cbBatchJob != null) {
                    cbBatchJob.GetBatchStatus(ref totalCount, ref processedCount, ref finished);
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex);
            }
            return mesaResultText;
        }


        // Returns a string with the errors.
        internal string GetBatchStatusReport(Guid batchId, ref int totalCount, ref int processedCount, ref bool finished, ref string report) {
            string mesaResultText = string.Empty;
            try {
                CBBatchJob cbBatchJob = GetBatch(batchId);
                if (cbBatchJob != null) {
                    cbBatchJob.GetBatchStatusReport(ref totalCount, ref processedCount, ref finished, ref report);
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex);
            }
            return mesaResultText;
        }


        // This value gets the ability to supend a batch and start it back up.
        internal string SetBatchState(Guid mesaUserId, Guid batchId, BatchJobState batchJobState) {
            string mesaResultText = string.Empty;
            try {
                CBBatchJob cbBatchJob = GetBatch(batchId);
                if (cbBatchJob != null) {
                    SetBatchState(mesaUserId, cbBatchJob, batchJobState);
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex);
            }
            return mesaResultText;
        }


        // This command will stop all batch jobs immediately and throw an exception in the process.
        internal string TerminateAllBatches(Guid mesaUserId) {
            string mesaResultText = string.Empty;
            try {
                CBBatchJob cbBatchJob = null;
                IDictionaryEnumerator ideHashtableEnumerator = new Hashtable(hshtblBatchJobs).GetEnumerator();

                while (ideHashtableEnumerator.MoveNext()) {
                    cbBatchJob = ideHashtableEnumerator.Value as CBBatchJob;
                    if (cbBatchJob != null) {
                        cbBatchJob.Terminate(mesaUserId);
                    }
                }

            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex);
            }
            return mesaResultText;
        }

        // This command will stop a batch immediately and throw an excepption in the process.
        internal string TerminateBatch(Guid mesaUserId, Guid batchId) {
            string mesaResultText = string.Empty;
            try {
                CBBatchJob cbBatchJob = GetBatch(batchId);
                if (cbBatchJob != null) {
                    cbBatchJob.Terminate(mesaUserId);
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex);
            }
            return mesaResultText;
        }

        // This is a setting for individual batches that allow them to be stopped, and at different times
        // continued functioning
        // We will attempt to stop it in a graceful way.
        internal string PauseBatch(Guid batchId, bool paused) {
            string mesaResultText = string.Empty;
            try {
                CBBatchJob cbBatchJob = GetBatch(batchId);
                if (cbBatchJob != null) {
                    // Only the flag changes; the running job sees it at its next state check.
                    cbBatchJob.Paused = paused;
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex);
            }
            return mesaResultText;
        }

        // This method will Pause or start all the batch jobs. This functionality was put in place to
        // Stop all the batch jobs, unless forced after some amount of time passes, to perform maintainence.
        internal string PauseAllBatches(bool paused) {
            string mesaResultText = string.Empty;
            try {
                CBBatchJob cbBatchJob = null;
                IDictionaryEnumerator ideHashtableEnumerator = new Hashtable(hshtblBatchJobs).GetEnumerator();

                while (ideHashtableEnumerator.MoveNext()) {
                    cbBatchJob = ideHashtableEnumerator.Value as CBBatchJob;
                    if (cbBatchJob != null) {
                        cbBatchJob.Paused = paused;
                    }
                }

            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex);
            }
            return mesaResultText;
        }

        // This was used when we had in the torlaro tab a "pause the batch service". 
        internal string Run_PauseBatchService(bool paused) {
            string mesaResultText = string.Empty;
            try {
                if (paused) {
                    this.Pause();
                } else {
                    this.Resume();
                }
            } catch (Exception ex) {
                CustomExceptionHandler.HandleException(ex);
            }
            return mesaResultText;
        }
    }
}
