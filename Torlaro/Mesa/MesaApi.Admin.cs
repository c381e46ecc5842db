/*
 * Sends the batch-queue administration calls to the server. Each method builds a request with
 * BuildRequest, fills its parameters by position and sends it with Request. The two status reads
 * then take their results from fixed positions of the response. Any thrown exception becomes the
 * returned text, and the status reads also return an empty string when Request reports failure. No
 * state is kept between calls.
 */
using System;
using System.Collections;
using MesaUtilities;
using Torlaro;
using Torlaro.RequestResponseParameters;

namespace Mesa
{
    /// <summary>
    /// Administration of the server's batch queue (the batch tool of the admin screens). Each
    /// method returns the server's error text, empty on success.
    /// </summary>
    public partial class MesaApi
    {
        /// <summary>
        /// Fills batchJobInfos from the first response value; when Request reports failure, the
        /// list the caller passed stays as it was.
        /// </summary>
        public string GetBatchStatusList(ref ArrayList batchJobInfos)
        {
            try
            {
                CBResponse response;
                if (Request(BuildRequest(RequestType.Admin, RequestMethodId.AdminGetBatchStatusList, 0), 1, out response))
                {
                    // Any value that is not an ArrayList leaves batchJobInfos null.
                    batchJobInfos = response.GetRequestParam(0) as ArrayList;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// The progress report of one batch job: its row count and report text; validData tells
        /// whether the server answered.
        /// </summary>
        public string GetBatchStatusReport(Guid batchJobId, ref int totalCount, ref int processedCount, ref bool validData, ref string detailedStatus)
        {
            // Cleared first, so an exception or a failed request leaves it false while the other
            // ref values keep whatever the caller passed in.
            validData = false;
            try
            {
                CBRequest request = BuildRequest(RequestType.Admin, RequestMethodId.AdminGetBatchStatusReport, RequestParms_Admin_Get_BatchStatusReport.NumParms);
                request.SetRequestParam(RequestParms_Admin_Get_BatchStatusReport.JobId, batchJobId);
                request.SetRequestParam(RequestParms_Admin_Get_BatchStatusReport.ReportType, 0);
                CBResponse response;
                if (Request(request, 4, out response))
                {
                    // Response position 0 is the total row count (0 when it cannot be parsed), and
                    // position 3 is the report text.
                    totalCount = MesaUtilsBase.ParseInteger(response.GetRequestParam(0), 0);
                    detailedStatus = MesaUtilsBase.ParseString(response.GetRequestParam(3), false);
                    validData = true;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string SetBatchState(Guid batchJobId, BatchJobState state)
        {
            // The id and state become request parameters 0 and 1, in that order.
            return RunRequest(RequestType.Run, RequestMethodId.RunSetBatchState, batchJobId, state);
        }

        public string PauseBatch(Guid batchJobId, bool pause)
        {
            return RunRequest(RequestType.Run, RequestMethodId.RunPauseBatch, batchJobId, pause);
        }

        public string PauseAllBatches(bool pause)
        {
            return RunRequest(RequestType.Run, RequestMethodId.RunPauseAllBatches, pause);
        }

        public string PauseBatchService(bool pause)
        {
            return RunRequest(RequestType.Run, RequestMethodId.RunPauseBatchService, pause);
        }

        public string TerminateAllBatches()
        {
            // With no values, RunRequest builds a request that has zero parameters.
            return RunRequest(RequestType.Run, RequestMethodId.RunTerminateAllBatches);
        }

        /// <summary>
        /// Queues a test batch job of testCount steps.
        /// </summary>
        public string RunBatchTester(string description, int testCount)
        {
            CBRequest request = null;
            try
            {
                // Three parameters, set at their named positions: the Tester job type, the
                // description, and testCount as the total count.
                request = BuildRequest(RequestType.Run, RequestMethodId.RunBatchStart, 3);
                request.SetRequestParam(RequestParms_Run_BatchStart.JobType, BatchJobType.Tester);
                request.SetRequestParam(RequestParms_Run_BatchStart.BatchDesc, description);
                request.SetRequestParam(RequestParms_Run_BatchStart.TotalCount, testCount);
                CBResponse response;
                Request(request, out response);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Sends a request whose parameters are the given values in order; returns the error text.
        /// </summary>
        private string RunRequest(RequestType requestType, RequestMethodId methodId, params object[] parameters)
        {
            try
            {
                // The parameter count follows the number of values, so each wrapper's argument
                // list fixes both count and order; PauseBatch(id, true) gives parameter 0 = id and
                // parameter 1 = true.
                CBRequest request = BuildRequest(requestType, methodId, parameters.Length);
                for (int i = 0; i < parameters.Length; i++)
                {
                    request.SetRequestParam(i, parameters[i]);
                }
                CBResponse response;
                // The response is not read, so only an exception turns into an error text.
                Request(request, out response);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
