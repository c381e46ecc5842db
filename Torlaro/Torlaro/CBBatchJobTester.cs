using System;

namespace Torlaro {
    // This class is to test the batch job process.
    // Must contain constructor.
    public class CBBatchJobTester : CBBatchJob {
        // Must contain constructor.
        public CBBatchJobTester(BatchJobEventHandler batchJobEventHandler, Guid id, string description)
            : base(batchJobEventHandler, id, description, MesaUtilities.BatchJobType.CBBatchJobTester) {
        }


        // Must overwrite the job to do in the DoWork method.
        // State must be checked constantly to pause, resume, or stop the batch
        protected override void DoWork() {
            // Pre-increment means a job with totalCount 10 sleeps 9 times, about 450 ms, before
            // finishing.
            while (++processedCount < totalCount) {
                // This check is what lets pause, cancel and stop take effect; without it the loop
                // would run to the end.
                if (this.State != MesaUtilities.BatchJobState.Running || this.Paused || this.StoppingThread)
                    break;

                System.Threading.Thread.Sleep(50);
            }
        }
    }
}
