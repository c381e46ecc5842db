/*
 * Merges groups of duplicate records in a stored result set, and serves the request handlers that
 * start a merge, run a duplicates action, or split imported duplicates from existing ones. Each
 * merge walks the result set in batches of groups. GetBatchGroups asks the database for the next
 * group range, and for each range a fixed sequence of stored procedures runs over that range:
 * finding the item to merge into, which must succeed for the rest to run, then merge steps for
 * properties, fields, links, relationships and linked data, and a final removal step. Progress
 * goes through SetProcessStatus: each batch's share of the total is split evenly across its steps
 * and added to a totalPercent passed by reference. Both paths refuse to run unless the user may
 * delete the object type. The import path also prepares the import data first, and unless its
 * setting is Select, merges existing records in each range before the imported ones.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Windows.Forms;

using MesaUtilities;
using Mesa;
using ServerConfig = MesaUtilities.ServerConfig;
using AlvaNo;

namespace Torlaro
{
    public partial class TorlaroServerData : IDisposable
	{
        #region Duplicates

        /// <summary>
        /// Runs cb_DuplicatesFind_Action with the user, result set, action number and the two
        /// inputs, and hands back the procedure's integer and GUID outputs through out parameters.
        /// Errors are caught, passed to CustomExceptionHandler and returned as the message text, so
        /// an empty string means success. Callers must check that string before trusting the
        /// outputs. A null integer output parses to -1 rather than 0.
        /// </summary>
        private string SetDuplicatesAction(LoggedInUser loggedInUser, Guid resultsetID, int actionID, string intVarChar, Guid intGuid, out int outInt, out Guid outGuid)
        {
            string results = string.Empty;
            // The outputs start at 0 and Guid.Empty so they hold defined values even when the
            // procedure call throws.
            outInt = 0;
            outGuid = Guid.Empty;

            try
            {
                SqlParameter[] paramArray = new SqlParameter[7];
                paramArray[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
                paramArray[1] = MesaDAL.MakeInParam("@resultsetid", SqlDbType.UniqueIdentifier, 0, resultsetID);
                paramArray[2] = MesaDAL.MakeInParam("@actionid", SqlDbType.Int, 0, actionID);
                paramArray[3] = MesaDAL.MakeInParam("@invarchar", SqlDbType.VarChar, 8000, intVarChar);
                paramArray[4] = MesaDAL.MakeInParam("@inguid", SqlDbType.UniqueIdentifier, 0, intGuid);
                // The two outputs are read back after RunProc from positions 5 and 6, so the array
                // order must match those indexes.
                paramArray[5] = MesaDAL.MakeOutParam("@outint", SqlDbType.Int, 0);
                paramArray[6] = MesaDAL.MakeOutParam("@outguid", SqlDbType.UniqueIdentifier, 0);


                loggedInUser.mesaDAL.RunProc("cb_DuplicatesFind_Action", paramArray);
                outInt = MesaUtilsBase.ParseInteger(paramArray[5].Value, -1);
                outGuid = MesaUtilsBase.ParseGuid(paramArray[6].Value);
            }
            catch(Exception exc)
            {
                CustomExceptionHandler.HandleException(exc);
                results = exc.Message;
            }

            return results;
        }

        /// <summary>
        /// Request handler that reads the result set id, action number, id list and GUID from
        /// request positions 0 to 3, runs the action, and copies the returned text into the
        /// response's error text. Only when that text is empty does the response get two values:
        /// the integer output at 0 and the GUID output at 1. On failure the response carries the
        /// message alone.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_DuplicatesAction(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            Guid resultsetID = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            // A missing or unparsable action number falls back to -1.
            int actionID = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), -1);
            // The as cast yields null instead of throwing when the value is not a List<Guid>.
            List<Guid> varCharIds = cbRequest.GetRequestParam(2) as List<Guid>;
            Guid intGuid = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(3));
            int outInt;
            Guid outGuid;
            cbResponse.ErrorText = SetDuplicatesAction(loggedInUser, resultsetID, actionID, varCharIds, intGuid, out outInt, out outGuid);
            if (cbResponse.ErrorText.Length == 0)
            {
                cbResponse.InitRequestParams(2);
                cbResponse.SetRequestParam(0, outInt);
                cbResponse.SetRequestParam(1, outGuid);
            }
        }
        /// <summary>
        /// Runs cb_DuplicatesFind_FilterBySecurity on the result set. Nothing is returned, and
        /// exceptions from the call are not caught here, so they reach the caller.
        /// </summary>
        private void DuplicatesApplySecurityFilter(LoggedInUser loggedInUser, Guid resultsetID)
        {
            SqlParameter[] paramArray = new SqlParameter[1];
            paramArray[0] = MesaDAL.MakeInParam("@resultsetid", SqlDbType.UniqueIdentifier, 0, resultsetID);
                   
            loggedInUser.mesaDAL.RunProc("cb_DuplicatesFind_FilterBySecurity", paramArray);
        }
       


        /// <summary>
        /// Needs at least three request values: result set id, merge setting and object type. The
        /// whole merge runs synchronously inside this request, with progress recorded under the
        /// result set id. A SecurityException from the permission check is not caught here.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_MergeDuplicates(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            Guid resultsetID = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            // This is a direct unboxing cast, unlike the import handler's parse with a default. A
            // value that is not a boxed MergeSettings throws InvalidCastException, and a null
            // value throws NullReferenceException.
            MergeSettings mergeSettings = (MergeSettings)cbRequest.GetRequestParam(1);
            // An unparsable object type becomes 0, and the per-batch merge does nothing for a type
            // of 0 or less.
            int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), 0);

            MergeDuplicates(loggedInUser, resultsetID, mergeSettings, objectType);
        }

        /// <summary>
        /// Needs seven request values, read by position: 0 result set, 1 import id, 2 object type,
        /// 3 field list, 4 allow-blank flag, 5 import merge setting, 6 setting for merging existing
        /// items. Unparsable settings fall back to NONE and FirstRecord, and an unparsable flag
        /// falls back to false.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_MergeDuplicatesImport(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 7)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            Guid resultsetID = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            Guid importID = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
            int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(2), 0);
            ImportMergeSettings importMergeSettings = MesaUtilsBase.ParseEnumerator<ImportMergeSettings>(cbRequest.GetRequestParam(5), ImportMergeSettings.NONE);
            MergeSettings mergeExistingSettings = MesaUtilsBase.ParseEnumerator<MergeSettings>(cbRequest.GetRequestParam(6), MergeSettings.FirstRecord);
            string fieldList = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(3));
            bool allowBlankFieldValues = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(4), false);
            
            // With NONE nothing runs and the response is left unchanged, so the caller sees no
            // error even though no merge happened.
            if (importMergeSettings != ImportMergeSettings.NONE)
            {
                MergeDuplicatesImport(loggedInUser, resultsetID, importID, objectType, fieldList, allowBlankFieldValues, importMergeSettings, mergeExistingSettings);
            }
        }
        
        /// <summary>
        /// Splits the existing items of the whole result set into a new result set and returns its
        /// id as the single response value. Guid.Empty comes back when either id is empty, because
        /// the split then does not run.
        /// </summary>
        [RequestResponse("get")]
        internal void Get_DuplicatesSplitExistingItems(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            Guid importID = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            Guid resultsetID = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
            
            // Passing -1 for both group bounds leaves them as database nulls, so no group range is
            // sent to the procedure.
            Guid newResultSet = DuplicatesSplitExistingItems(loggedInUser, resultsetID, importID, -1, -1);
            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam(0, newResultSet);            
        }

        /// <summary>
        /// Merge entry without an explicit status id: the result set id doubles as the process
        /// status id, so progress is recorded under the same GUID the caller passed in.
        /// </summary>
        private void MergeDuplicates(LoggedInUser loggedInUser, Guid resultsetID, MergeSettings mergeSettings, int objectType)
        {
            MergeDuplicates(loggedInUser, resultsetID, mergeSettings, objectType, resultsetID);
        }

        /// <summary>
        /// Checks delete rights, then walks the result set batch by batch. GetBatchGroups fills
        /// minGroup and maxGroup for the next range and returns how many groups that range holds,
        /// and the loop ends when maxGroup comes back below 0. Each batch's share is spread over
        /// the steps of the per-batch merge, which advances totalPercent by reference so progress
        /// accumulates across batches.
        /// </summary>
        private void MergeDuplicates(LoggedInUser loggedInUser, Guid resultsetID, MergeSettings mergeSettings, int objectType, Guid processStatusId)
        {
            // The import path runs the same permission check in MergeDuplicatesImport.
            if (CanDeleteObjectType(loggedInUser, objectType))
            {                
                // Held as a double so the share computed in the loop is a fractional division
                // rather than an integer one that would truncate to 0.
                double totalGroups = GetDuplicateGroupCount(loggedInUser, resultsetID);
                double batchGroups = 0;

                double batchPercent = 0;
                double totalPercent = 0;

                int batchSize = GetMergeBatchSize(loggedInUser.mesaDAL);

                // -1 marks that no batch has been read yet, which makes GetBatchGroups start from
                // row 1.
                int minGroup = -1;
                int maxGroup = -1;

                batchGroups = GetBatchGroups(loggedInUser, resultsetID, batchSize, ref minGroup, ref maxGroup);

                while (maxGroup >= 0)
                {
                    // Worked example: 250 groups in total and a batch of 100 gives 100 / 250 * 100
                    // = 40, so this batch moves overall progress by up to 40 percent.
                    batchPercent = (batchGroups / totalGroups) * 100;
                    
                    MergeDuplicates(loggedInUser, resultsetID, mergeSettings, objectType, processStatusId, minGroup, maxGroup, totalGroups, batchPercent, ref totalPercent);
                    batchGroups = GetBatchGroups(loggedInUser, resultsetID, batchSize, ref minGroup, ref maxGroup);
                }
            }
            else
            {
                throw new SecurityException(CantDeleteExceptionMessage(loggedInUser.mesaDAL, objectType));
            }
        }

        /// <summary>
        /// Reads the Merge_BatchSize server setting and falls back to DEFAULTMERGEBATCHSIZE when
        /// the value cannot be parsed, is zero or negative, or when reading it throws. The
        /// exception is reported through CustomExceptionHandler but not rethrown, so the merge
        /// proceeds with the default.
        /// </summary>
        private int GetMergeBatchSize(MesaDAL dal)
        {
            int returnValue = 0;

            try
            {
                returnValue = MesaUtilsBase.ParseInteger(ServerHelper.GetServerSetting(dal, "Merge_BatchSize"), DEFAULTMERGEBATCHSIZE);
                if (returnValue <= 0)
                {
                    returnValue = DEFAULTMERGEBATCHSIZE;
                }
            }
            catch (Exception exc)
            {
                CustomExceptionHandler.HandleException(exc);
                returnValue = DEFAULTMERGEBATCHSIZE;
            }
            return returnValue;
        }

        /// <summary>
        /// Runs cb_Objects_CanDelete on the user's own DAL, with the object type as the only input,
        /// and reads the integer output as a boolean.
        /// </summary>
        private bool CanDeleteObjectType(LoggedInUser loggedInUser, int objectType)
        {
            SqlParameter[] parms = new SqlParameter[2];
            parms[0] = MesaDAL.MakeInParam("@ObjectType", SqlDbType.Int, 0, objectType);
            parms[1] = MesaDAL.MakeOutParam("@CanDelete", SqlDbType.Int, 0);

            loggedInUser.mesaDAL.RunProc("cb_Objects_CanDelete", parms);
        
            // If the procedure returns null, this defaults to false, which refuses the delete.
            return MesaUtilsBase.ParseBoolean(parms[1].Value, false);
        }

        /// <summary>
        /// Builds the refusal text from the object type's plural name, lower-cased. ToLower throws
        /// if DataDictionary.ObjectPluralNameGet returns null.
        /// </summary>
        private string CantDeleteExceptionMessage(MesaDAL dal, int objectType)
        {
            return string.Format("You are not authorized to merge {0} because you do not have sufficient rights to delete them.", DataDictionary.ObjectPluralNameGet(dal, objectType).ToLower());
        }

        /// <summary>
        /// Returns the object type of one row in a stored find result set, or -1 when the scalar is
        /// null or cannot be parsed. ServerHelper.GetFindResultsTempTable supplies SQL that
        /// prepares #tmp_findresults for the given id. The SELECT is appended to that SQL so both
        /// run as one batch, which keeps the temp table visible to the query.
        /// </summary>
        public static int GetResultSetObjectType(MesaDAL dal, Guid resultsID)
        {
            string resultsetTableName = "#tmp_findresults";
            string tempTables = ServerHelper.GetFindResultsTempTable(resultsetTableName, resultsID.ToString(), 1, 1);

            StringBuilder searchCriteria = new StringBuilder();
            // TOP 1 without ORDER BY reads one unspecified row, so the answer only describes the
            // set when every row shares one type.
            searchCriteria.Append(" SELECT TOP 1 O.type ");
            searchCriteria.AppendFormat(" FROM {0} F ", resultsetTableName);
            searchCriteria.Append(" INNER JOIN Objects O ");
            searchCriteria.Append(" ON F.objectid = O.objectid ");


            return MesaUtilsBase.ParseInteger(dal.ExecuteScalar(tempTables + searchCriteria.ToString()), -1);
        }

        /// <summary>
        /// Fetches the next group range. On the first call maxGroup is -1 and the range starts at
        /// row 1; on later calls GetNextMinGroup turns the previous maxGroup into the starting row.
        /// The procedure returns the bounds and the group count through output parameters, and a
        /// null bound parses to -1, which ends the caller's loop. When no next row exists, both
        /// bounds are set to -1 and 0 is returned.
        /// </summary>
        private int GetBatchGroups(LoggedInUser loggedInUser, Guid resultsetID, int batchSize, ref int minGroup, ref int maxGroup)
        {
            int groupCount = 0;
            int minRow = 1;

            if (maxGroup >= 0)
            {
                // A result of -1 here, from a null scalar, means no rows follow the previous
                // batch.
                minRow = GetNextMinGroup(loggedInUser, resultsetID, maxGroup);
            }

            if (minRow >= 0)
            {
                SqlParameter[] paramArray = new SqlParameter[6];
                paramArray[0] = MesaDAL.MakeInParam("@resultsetid", SqlDbType.UniqueIdentifier, 0, resultsetID);
                paramArray[1] = MesaDAL.MakeInParam("@minRow", SqlDbType.Int, 0, minRow);
                paramArray[2] = MesaDAL.MakeInParam("@batchSize", SqlDbType.Int, 0, batchSize);
                paramArray[3] = MesaDAL.MakeOutParam("@minGroup", SqlDbType.Int, 0);
                paramArray[4] = MesaDAL.MakeOutParam("@maxGroup", SqlDbType.Int, 0);
                paramArray[5] = MesaDAL.MakeOutParam("@groupCount", SqlDbType.Int, 0);

                loggedInUser.mesaDAL.RunProc("cb_DuplicatesMerge_GetBatchGroups", paramArray);

                minGroup = MesaUtilsBase.ParseInteger(paramArray[3].Value, -1);
                maxGroup = MesaUtilsBase.ParseInteger(paramArray[4].Value, -1);
                groupCount = MesaUtilsBase.ParseInteger(paramArray[5].Value, -1);
            }
            else
            {
                minGroup = -1;
                maxGroup = -1;
            }

            return groupCount;
        }

        /// <summary>
        /// Asks cb_DuplicatesMerge_GetNextBatchRow for the row that follows group maxGroup. A null
        /// or unparsable scalar becomes -1.
        /// </summary>
        private int GetNextMinGroup(LoggedInUser loggedInUser, Guid resultsetID, int maxGroup)
        {
            List<SqlParameter> parms = new List<SqlParameter>();
            parms.Add(MesaDAL.MakeInParam("@resultsetid", SqlDbType.UniqueIdentifier, 0, resultsetID));
            parms.Add(MesaDAL.MakeInParam("@maxGroup", SqlDbType.Int, 0, maxGroup));

            return MesaUtilsBase.ParseInteger(loggedInUser.mesaDAL.ExecuteScalarProc("cb_DuplicatesMerge_GetNextBatchRow", parms.ToArray()), -1);
        }

        /// <summary>
        /// Counts the duplicate groups in the result set, returning -1 when the scalar is null or
        /// unparsable. Callers use this count as the divisor for batch progress.
        /// </summary>
        private int GetDuplicateGroupCount(LoggedInUser loggedInUser, Guid resultsetID)
        {
            SqlParameter[] paramArray = new SqlParameter[1];
            paramArray[0] = MesaDAL.MakeInParam("@resultsetid", SqlDbType.UniqueIdentifier, 0, resultsetID);

            return MesaUtilsBase.ParseInteger(loggedInUser.mesaDAL.ExecuteScalarProc("cb_DuplicatesMerge_GetGroupCount", paramArray), -1);
        }

        /// <summary>
        /// Merges one group range in twelve progress steps, each a stored procedure run over
        /// minGroup to maxGroup. Nothing happens for a NONE setting, an empty result set id, or an
        /// object type of 0 or less. The search for the item to merge into must succeed first. If
        /// it reports no valid result set, the remaining steps are skipped and totalPercent is not
        /// advanced for this batch.
        /// </summary>
        private void MergeDuplicates(LoggedInUser loggedInUser, Guid resultsetID, MergeSettings mergeSettings, int objectType, Guid processStatusId, int minGroup, int maxGroup, double totalNumberOfGroups, double batchPercent, ref double totalPercent)
        {
            if (mergeSettings != MergeSettings.NONE)
            {
                if (resultsetID != Guid.Empty)
                {
                    if (objectType > 0)
                    {
                        double totalSteps = 12;
                        // Example: a 40 percent batch gives 40 / 12 ≈ 3.33 per step, and the
                        // twelve increments below add up to the batch's 40.
                        double percentPerStep = batchPercent * (1 / totalSteps);

                        // N0 formats with group separators and no decimals. For example, maxGroup
                        // 1200 of 5000 groups reads " (1,200 of 5,000)" in an English culture,
                        // with maxGroup showing how far the merge has got.
                        string groupCurrentText = String.Format(" ({0:N0} of {1:N0})", maxGroup, totalNumberOfGroups);

                        //Get the dup item to base the merge off of
                        SetProcessStatus(loggedInUser, processStatusId, totalPercent, "Finding item to merge to" + groupCurrentText);
                        if (MergeDuplicatesFindMergeItem(loggedInUser, resultsetID, mergeSettings, Guid.Empty, minGroup, maxGroup))
                        {
                            totalPercent += percentPerStep;
                            SetProcessStatus(loggedInUser, processStatusId, totalPercent, "Merging item properties" + groupCurrentText);
                            // An ordinary merge passes an empty import id, an empty field list and
                            // both flags as false.
                            MergeDuplicatesMergeProperties(loggedInUser, resultsetID, Guid.Empty, objectType, string.Empty, false, false, minGroup, maxGroup);

                            totalPercent += percentPerStep;
                            SetProcessStatus(loggedInUser, processStatusId, totalPercent, "Merging item fields" + groupCurrentText);
                            MergeDuplicatesMergeFields(loggedInUser, resultsetID, string.Empty, false, false, minGroup, maxGroup);

                            totalPercent += percentPerStep;
                            SetProcessStatus(loggedInUser, processStatusId, totalPercent, "Merging item bulk fields" + groupCurrentText);
                            MergeDuplicatesMergeBulkFields(loggedInUser, resultsetID, string.Empty, false, false, minGroup, maxGroup);

                            totalPercent += percentPerStep;
                            SetProcessStatus(loggedInUser, processStatusId, totalPercent, "Merging lookup fields" + groupCurrentText);
                            MergeDuplicatesMergeLookupFields(loggedInUser, resultsetID, string.Empty, false, false, minGroup, maxGroup);

                            totalPercent += percentPerStep;
                            SetProcessStatus(loggedInUser, processStatusId, totalPercent, "Merging links" + groupCurrentText);
                            MergeDuplicatesMergeLinks(loggedInUser, resultsetID, minGroup, maxGroup);

                            totalPercent += percentPerStep;
                            SetProcessStatus(loggedInUser, processStatusId, totalPercent, "Merging relationships" + groupCurrentText);
                            MergeDuplicatesMergeRelationships(loggedInUser, resultsetID, minGroup, maxGroup);

                            totalPercent += percentPerStep;
                            SetProcessStatus(loggedInUser, processStatusId, totalPercent, "Merging addresses" + groupCurrentText);
                            // The three linked-field steps differ only by their numeric argument
                            // and the replace flag; the status text beside each call is the only
                            // label the code gives that argument.
                            MergeDuplicatesMergeLinkedFields(loggedInUser, resultsetID, false, 53, minGroup, maxGroup);

                            totalPercent += percentPerStep;
                            SetProcessStatus(loggedInUser, processStatusId, totalPercent, "Merging e-mail addresses" + groupCurrentText);
                            MergeDuplicatesMergeLinkedFields(loggedInUser, resultsetID, false, 7, minGroup, maxGroup);

                            totalPercent += percentPerStep;
                            SetProcessStatus(loggedInUser, processStatusId, totalPercent, "Merging phone numbers" + groupCurrentText);
                            MergeDuplicatesMergeLinkedFields(loggedInUser, resultsetID, false, 58, minGroup, maxGroup);

                            totalPercent += percentPerStep;
                            SetProcessStatus(loggedInUser, processStatusId, totalPercent, "Merging additional information" + groupCurrentText);
                            MergeDuplicatesMergeMisc(loggedInUser, resultsetID, minGroup, maxGroup);

                            totalPercent += percentPerStep;
                            SetProcessStatus(loggedInUser, processStatusId, totalPercent, "Finalizing merge" + groupCurrentText);
                            // The removal step runs after every other merge step for the range.
                            MergeDuplicatesRemoveDuplicates(loggedInUser, resultsetID, minGroup, maxGroup);

                            totalPercent += percentPerStep;
                            SetProcessStatus(loggedInUser, processStatusId, totalPercent, "Items Merged" + groupCurrentText);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks delete rights before touching any data. ImportDeleteData is then called with
        /// opposite flag pairs for AddNew and Select; any other setting skips that call. The batch
        /// loop works like MergeDuplicates but calls the import per-batch merge, and status is
        /// recorded under the result set id.
        /// </summary>
        private void MergeDuplicatesImport(LoggedInUser loggedInUser, Guid resultsetID, Guid importId, int objectType, string fieldList, bool allowBlankFieldValues, ImportMergeSettings importMergeSettings, MergeSettings mergeExistingSettings)
        {
            if (!CanDeleteObjectType(loggedInUser, objectType))
            {
                throw new SecurityException(CantDeleteExceptionMessage(loggedInUser.mesaDAL, objectType));
            }
            if(importMergeSettings == ImportMergeSettings.AddNew)
            {
                ImportDeleteData(loggedInUser, importId, resultsetID, objectType, false, true);
            }
            else if (importMergeSettings == ImportMergeSettings.Select)
            {
                ImportDeleteData(loggedInUser, importId, resultsetID, objectType, true, false);
            }
            // The count is taken after ImportDeleteData, so batching and progress reflect the
            // result set as it stands after that call.
            double totalGroups = GetDuplicateGroupCount(loggedInUser, resultsetID);
            double batchGroups = 0;

            double batchPercent = 0;
            double totalPercent = 0;

            int batchSize = GetMergeBatchSize(loggedInUser.mesaDAL);            
                        
            int minGroup = -1;
            int maxGroup = -1;
            
            batchGroups = GetBatchGroups(loggedInUser, resultsetID, batchSize, ref minGroup, ref maxGroup);

            while (maxGroup >= 0)
            {
                batchPercent = (batchGroups / totalGroups) * 100;
                
                MergeDuplicatesImport(loggedInUser, resultsetID, importId, objectType, fieldList, allowBlankFieldValues, importMergeSettings, mergeExistingSettings, minGroup, maxGroup, totalGroups, batchPercent, ref totalPercent);
                batchGroups = GetBatchGroups(loggedInUser, resultsetID, batchSize, ref minGroup, ref maxGroup);
            }            
        }

        /// <summary>
        /// Merges one group range of an import in thirteen progress steps. Unless the setting is
        /// Select, existing items in the range are merged first. The merge item search and the
        /// merge steps then receive the import id. replaceFields is true whenever an import id is
        /// present, and the caller's field list and blank-value flag are passed to every field
        /// step.
        /// </summary>
        private void MergeDuplicatesImport(LoggedInUser loggedInUser, Guid resultsetID, Guid importId, int objectType, string fieldList, bool allowBlankFieldValues, ImportMergeSettings importMergeSettings, MergeSettings mergeExistingSettings, int minGroup, int maxGroup, double totalNumberOfGroups, double batchPercent, ref double totalPercent)
        {           
            double totalSteps = 13;
            // Thirteen steps, because the first increment comes before the merge item search,
            // unlike the twelve of the non-import path. For example, a 40 percent batch moves 40 /
            // 13 ≈ 3.08 per step.
            double percentPerStep = batchPercent * (1 / totalSteps);            

            string groupCurrentText = String.Format(" ({0:N0} of {1:N0})", maxGroup, totalNumberOfGroups);  
                    
            if (importMergeSettings != ImportMergeSettings.Select)
            {
                SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Merging existing items" + groupCurrentText);
                // MergeExistingItems passes a batch share of 0, so it reports status but leaves
                // totalPercent where it was.
                MergeExistingItems(loggedInUser, resultsetID, importId, objectType, mergeExistingSettings, minGroup, maxGroup, totalNumberOfGroups, ref totalPercent);
            }

            //Get the dup item to base the merge off of
            totalPercent += percentPerStep;
            SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Finding item to merge to" + groupCurrentText);
            // mergeExistingSettings also selects the criteria for choosing the item to merge into
            // for the imported rows.
            if (MergeDuplicatesFindMergeItem(loggedInUser, resultsetID, mergeExistingSettings, importId, minGroup, maxGroup))
            {
                totalPercent += percentPerStep;
                SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Merging item properties" + groupCurrentText);
                // True whenever an import id is present; it is passed as @replaceFields to the
                // property, field, bulk, lookup and linked-field steps.
                bool replaceFields = (importId != Guid.Empty);
                MergeDuplicatesMergeProperties(loggedInUser, resultsetID, importId, objectType, fieldList, replaceFields, allowBlankFieldValues, minGroup, maxGroup);

                totalPercent += percentPerStep;
                SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Merging item fields" + groupCurrentText);
                MergeDuplicatesMergeFields(loggedInUser, resultsetID, fieldList, replaceFields, allowBlankFieldValues, minGroup, maxGroup);

                totalPercent += percentPerStep;
                SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Merging item bulk fields" + groupCurrentText);
                MergeDuplicatesMergeBulkFields(loggedInUser, resultsetID, fieldList, replaceFields, allowBlankFieldValues, minGroup, maxGroup);

                totalPercent += percentPerStep;
                SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Merging lookup fields" + groupCurrentText);
                MergeDuplicatesMergeLookupFields(loggedInUser, resultsetID, fieldList, replaceFields, allowBlankFieldValues, minGroup, maxGroup);

                totalPercent += percentPerStep;
                SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Merging links" + groupCurrentText);
                MergeDuplicatesMergeLinks(loggedInUser, resultsetID, minGroup, maxGroup);

                totalPercent += percentPerStep;
                SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Merging relationships" + groupCurrentText);
                MergeDuplicatesMergeRelationships(loggedInUser, resultsetID, minGroup, maxGroup);

                totalPercent += percentPerStep;
                SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Merging addresses" + groupCurrentText);
                MergeDuplicatesMergeLinkedFields(loggedInUser, resultsetID, replaceFields, 53, minGroup, maxGroup);

                totalPercent += percentPerStep;
                SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Merging e-mail addresses" + groupCurrentText);
                MergeDuplicatesMergeLinkedFields(loggedInUser, resultsetID, replaceFields, 7, minGroup, maxGroup);

                totalPercent += percentPerStep;
                SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Merging phone numbers" + groupCurrentText);
                MergeDuplicatesMergeLinkedFields(loggedInUser, resultsetID, replaceFields, 58, minGroup, maxGroup);

                totalPercent += percentPerStep;
                SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Finalizing merge" + groupCurrentText);
                MergeDuplicatesMergeMisc(loggedInUser, resultsetID, minGroup, maxGroup);

                totalPercent += percentPerStep;
                SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Finalizing merge" + groupCurrentText);
                MergeDuplicatesRemoveDuplicates(loggedInUser, resultsetID, minGroup, maxGroup);

                totalPercent += percentPerStep;
                SetProcessStatus(loggedInUser, resultsetID, totalPercent, "Items Merged" + groupCurrentText);
            }
        }
        
        /// <summary>
        /// Moves the existing items of this group range into a separate result set, merges that set
        /// with the existing-items setting, then folds the outcome back into the import result set.
        /// If the split returns Guid.Empty, both later steps are skipped. The inner merge records
        /// its status under the new set's id and receives a batch share of 0, so totalPercent
        /// passes through unchanged.
        /// </summary>
        private void MergeExistingItems(LoggedInUser loggedInUser, Guid resultsetID, Guid importId, int objectType, MergeSettings mergeExistingSettings, int minGroup, int maxGroup, double totalNumberOfGroups, ref double totalPercent)
        {
            Guid existingItemsResultSetID = DuplicatesSplitExistingItems(loggedInUser, resultsetID, importId, minGroup, maxGroup);
            
            if (existingItemsResultSetID != Guid.Empty)
            {
                //merge the whole set of existing items
                MergeDuplicates(loggedInUser, existingItemsResultSetID, mergeExistingSettings, objectType, existingItemsResultSetID, minGroup, maxGroup, totalNumberOfGroups, 0, ref totalPercent);

                //now that we have merged our duplicate items moved into the DEP resultset, we should remove them from import
                DuplicatesMergeExistingItems(loggedInUser, resultsetID, existingItemsResultSetID);
            }

        }

        /// <summary>
        /// Runs cb_DuplicatesFind_SplitExistingItems and returns the new result set id from its
        /// output. It returns Guid.Empty when either input id is empty or the output is null. Group
        /// bounds start as database null and are set only when 0 or above, so -1 sends no range
        /// limit.
        /// </summary>
        private Guid DuplicatesSplitExistingItems(LoggedInUser loggedInUser, Guid resultsetID, Guid importId, int minGroup, int maxGroup)
        {
            Guid results = Guid.Empty;
            if (resultsetID != Guid.Empty && importId != Guid.Empty)
            {
                SqlParameter[] paramArray = new SqlParameter[5];
                paramArray[0] = MesaDAL.MakeInParam("@resultsetid", SqlDbType.UniqueIdentifier, 0, resultsetID);
                paramArray[1] = MesaDAL.MakeInParam("@importid", SqlDbType.UniqueIdentifier, 0, importId);
                                paramArray[2] = MesaDAL.MakeInParam("@minGroup", SqlDbType.Int, 0, (object)DBNull.Value);
                paramArray[3] = MesaDAL.MakeInParam("@maxGroup", SqlDbType.Int, 0, (object)DBNull.Value);
                paramArray[4] = MesaDAL.MakeOutParam("@newid", SqlDbType.UniqueIdentifier, 0);

                if (minGroup >= 0)
                {
                    paramArray[2].Value = minGroup;
                }
                if (maxGroup >= 0)
                {
                    paramArray[3].Value = maxGroup;
                }
                

                loggedInUser.mesaDAL.RunProc("cb_DuplicatesFind_SplitExistingItems", paramArray);
                results = MesaUtilsBase.ParseGuid(paramArray[4].Value);
            }

            return results;
        }

        /// <summary>
        /// Runs cb_DuplicatesFind_MergeExistingItems on the import set and the existing-items set,
        /// passing 21600 as the extra argument. It does nothing when either id is empty.
        /// </summary>
        private void DuplicatesMergeExistingItems(LoggedInUser loggedInUser, Guid importResultSetId, Guid existingItemsResultSetId)
        {
            if (importResultSetId != Guid.Empty && existingItemsResultSetId != Guid.Empty)
            {
                SqlParameter[] paramArray = new SqlParameter[2];
                paramArray[0] = MesaDAL.MakeInParam("@resultSetImport", SqlDbType.UniqueIdentifier, 0, importResultSetId);
                paramArray[1] = MesaDAL.MakeInParam("@resultSetExisting", SqlDbType.UniqueIdentifier, 0, existingItemsResultSetId);

                loggedInUser.mesaDAL.RunProc("cb_DuplicatesFind_MergeExistingItems", paramArray, 21600);
            } 
        }

        private bool MergeDuplicatesFindMergeItem(LoggedInUser loggedInUser, Guid resultsetID, MergeSettings mergeExistingSettings, Guid importId, int minGroup, int maxGroup)
        {
            bool results = false;
            if (resultsetID != Guid.Empty)
            {
                SqlParameter[] paramArray = new SqlParameter[6];
                paramArray[0] = MesaDAL.MakeInParam("@resultsetid", SqlDbType.UniqueIdentifier, 0, resultsetID);
                paramArray[1] = MesaDAL.MakeInParam("@importid", SqlDbType.UniqueIdentifier, 0, DBNull.Value);
                paramArray[2] = MesaDAL.MakeInParam("@primaryCriteria", SqlDbType.Int, 0, (int) mergeExistingSettings);
                paramArray[3] = MesaDAL.MakeInParam("@minGroup", SqlDbType.Int, 0, minGroup);
                paramArray[4] = MesaDAL.MakeInParam("@maxGroup", SqlDbType.Int, 0, maxGroup);
                paramArray[5] = MesaDAL.MakeOutParam("@validResultSet", SqlDbType.Int, 0);
                if (importId != Guid.Empty)
                {
                    paramArray[1].Value = importId;
                }

                loggedInUser.mesaDAL.RunProc("cb_DuplicatesFind_FindMergeItem", paramArray, 21600);
                results = MesaUtilsBase.ParseBoolean(paramArray[5].Value, false);
            }
            return results;
        }

        private void MergeDuplicatesMergeProperties(LoggedInUser loggedInUser, Guid resultsetID, Guid importId, int objectType, string fieldList, bool replaceFields, bool mergeBlankFields, int minGroup, int maxGroup)
        {
            if (resultsetID != Guid.Empty)
            {
                List<SqlParameter> paramArray = new List<SqlParameter>();
                paramArray.Add(MesaDAL.MakeInParam("@resultsetid", SqlDbType.UniqueIdentifier, 0, resultsetID));
                if (importId != Guid.Empty)
                {
                    paramArray.Add(MesaDAL.MakeInParam("@importid", SqlDbType.UniqueIdentifier, 0, importId));
                }
                else
                {
                    paramArray.Add(MesaDAL.MakeInParam("@importid", SqlDbType.UniqueIdentifier, 0, DBNull.Value));    
                }
                
                paramArray.Add(MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType));
                // The field list goes as NVarChar sized 4000, the same as in the fields step.
                paramArray.Add(MesaDAL.MakeInParam("@fieldlist", SqlDbType.NVarChar, 4000, fieldList));
                paramArray.Add(MesaDAL.MakeInParam("@replaceFields", SqlDbType.Bit, 0, replaceFields));
                paramArray.Add(MesaDAL.MakeInParam("@allowBlankFields", SqlDbType.Bit, 0, mergeBlankFields));
                paramArray.Add(MesaDAL.MakeInParam("@minGroup", SqlDbType.Int, 0, minGroup));
                paramArray.Add(MesaDAL.MakeInParam("@maxGroup", SqlDbType.Int, 0, maxGroup));

                loggedInUser.mesaDAL.RunProc("cb_DuplicatesMerge_MergeProperties", paramArray.ToArray(), 21600);
            }
        }

        /// <summary>
        /// Same inputs as the properties step minus the import id and object type, sent to
        /// cb_DuplicatesMerge_MergeFields with the extra argument 21600. The call is skipped when
        /// the result set id is empty.
        /// </summary>
        private void MergeDuplicatesMergeFields(LoggedInUser loggedInUser, Guid resultsetID, string fieldList, bool replaceFields, bool mergeBlankFields, int minGroup, int maxGroup)
        {
            if (resultsetID != Guid.Empty)
            {
                SqlParameter[] paramArray = new SqlParameter[6];
                paramArray[0] = MesaDAL.MakeInParam("@resultsetid", SqlDbType.UniqueIdentifier, 0, resultsetID);
                paramArray[1] = MesaDAL.MakeInParam("@fieldlist", SqlDbType.NVarChar, 4000, fieldList);
                paramArray[2] = MesaDAL.MakeInParam("@replaceFields", SqlDbType.Bit, 0, replaceFields);
                paramArray[3] = MesaDAL.MakeInParam("@allowBlankFields", SqlDbType.Bit, 0, mergeBlankFields);
                paramArray[4] = MesaDAL.MakeInParam("@minGroup", SqlDbType.Int, 0, minGroup);
                paramArray[5] = MesaDAL.MakeInParam("@maxGroup", SqlDbType.Int, 0, maxGroup);

                loggedInUser.mesaDAL.RunProc("cb_DuplicatesMerge_MergeFields", paramArray, 21600);
            }
        }

        #endregion
    }
}
