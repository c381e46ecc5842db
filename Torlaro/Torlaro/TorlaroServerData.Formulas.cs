/*
 * Manages stored formulas and the server object's startup and security helpers, all through SQL
 * Server stored procedures run on the caller's `mesaDAL`. Each request handler checks the
 * request's parameter count, reads typed values from `CBRequest` by enum index, calls a helper,
 * then sizes the `CBResponse` with `InitRequestParams` before filling it with `SetRequestParam`.
 * The formula-processing overloads all narrow down to one that joins IDs into a comma list for a
 * "NoWait" procedure; they return a processing handle only when progress reporting is requested,
 * and `Guid.Empty` otherwise. Saving a formula either deletes it or saves it and then queues it
 * for processing. The constructor builds configuration, the data layer and a started batch queue
 * before marking the service online, and `SystemLoggedInUser` lazily builds a shared user with its
 * own connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using HtmlAgilityPack;
using Mesa;
using VelvoBex;
using MesaUtilities;

namespace Torlaro
{
    public partial class TorlaroServerData : IDisposable
    {
        /// <summary>
        /// Returns the formula ID stored for one object type and item type pair; either type
        /// defaults to -1 when the request does not supply it.
        /// </summary>
        [RequestResponse("get")]
        internal void Get_GetFormulaId(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Rejects a request whose parameter count does not match this request's enum `Count`.
            CBRequest.ValidateRequest(cbRequest, (int)RequestResponseParameters.RequestParams_Get_GetFormulaId.Count);

            int itemType = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_GetFormulaId.ItemType, -1);
            int objectType = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_GetFormulaId.ObjectType, -1);

            int formulaId = DataDictionary.GetFormulaId(loggedInUser.mesaDAL, objectType, itemType);

            // The response must be sized by `InitRequestParams` before any `SetRequestParam` call
            // writes into it by index.
            cbResponse.InitRequestParams((int)RequestResponseParameters.ResponseParms_Get_GetFormulaId.Count);
            cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Get_GetFormulaId.FormulaId, formulaId);
        }

        /// <summary>
        /// Lists the schema objects that have formulas; it reads no request parameters, so there is
        /// no `ValidateRequest` call.
        /// </summary>
        [RequestResponse("get")]
        internal void Get_GetObjectsWithFormulas(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            List<SchemaObject> objects = DataDictionary.GetObjectsWithFormulas(loggedInUser.mesaDAL);

            cbResponse.InitRequestParams((int)RequestResponseParameters.ResponseParms_Get_GetObjectsWithFormulas.Count);
            cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Get_GetObjectsWithFormulas.Objects, objects);
        }

        /// <summary>
        /// Queues the formula for one object type and item type pair; either type defaults to 0
        /// when missing. The returned handle is `Guid.Empty` unless `ReportProgress` is true.
        /// </summary>
        [RequestResponse("run")]
        internal void Run_ProcessFormula(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            CBRequest.ValidateRequest(cbRequest, (int)RequestResponseParameters.RequestParams_Run_ProcessFormula.Count);

            int itemType = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Run_ProcessFormula.ItemType, 0);
            int objectType = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Run_ProcessFormula.ObjectType, 0);
            bool reportProgress = cbRequest.GetRequestParamBool((int)RequestResponseParameters.RequestParams_Run_ProcessFormula.ReportProgress, false);

            Guid handle = ProcessFormulaNoWait(loggedInUser, objectType, itemType, reportProgress);

            cbResponse.InitRequestParams((int)RequestResponseParameters.ResponseParms_Run_ProcessFormula.Count);
            cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Run_ProcessFormula.ProcessingHandle, handle);
        }
        /// <summary>
        /// Looks up the formula ID for the type pair, then hands it to the single-ID overload.
        /// </summary>
        private Guid ProcessFormulaNoWait(LoggedInUser loggedInUser, int objectType, int itemType, bool reportProgress)
        {
            int formulaId = DataDictionary.GetFormulaId(loggedInUser.mesaDAL, objectType, itemType);
            return ProcessFormulaNoWait(loggedInUser, formulaId, reportProgress);
        }
        /// <summary>
        /// Wraps one ID in a list so it can go through the same comma-joined procedure call as a
        /// batch.
        /// </summary>
        private Guid ProcessFormulaNoWait(LoggedInUser loggedInUser, int formulaId, bool reportProgress)
        {
            List<int> idList = new List<int>(1);
            idList.Add(formulaId);
            return ProcessFormulasNoWait(loggedInUser, idList, reportProgress);
        }
        /// <summary>
        /// Projects the models onto their `ID` values and reuses the integer-list overload.
        /// </summary>
        private Guid ProcessFormulasNoWait(LoggedInUser loggedInUser, List<FormulaModel> formulas, bool reportProgress)
        {
            List<int> ids = new List<int>(formulas.Count);
            for (int idx = 0; idx < formulas.Count; idx++)
            {
                ids.Add(formulas[idx].ID);
            }
            return ProcessFormulasNoWait(loggedInUser, ids, reportProgress);
        }
        /// <summary>
        /// Joins the IDs with commas, for example [3, 7, 12] becomes "3,7,12", and passes them with
        /// the progress flag to `cb_Formulas_ProcessFormulaListNoWait`. A null or empty list makes
        /// no database call. The procedure runs whether or not progress is requested, but its
        /// scalar result is parsed as the handle only when `reportProgress` is true; otherwise
        /// `Guid.Empty` comes back.
        /// </summary>
        private Guid ProcessFormulasNoWait(LoggedInUser loggedInUser, List<int> formulaIds, bool reportProgress)
        {
            if (formulaIds != null && formulaIds.Count > 0)
            {
                StringBuilder ids = new StringBuilder();
                for (int idx = 0; idx < formulaIds.Count; idx++)
                {
                    // The comma goes before every item except the first, so the list has no
                    // leading or trailing separator.
                    if (ids.Length > 0) { ids.Append(","); }
                    ids.Append(formulaIds[idx]);
                }
                SqlParameter[] pms = new SqlParameter[]
                {            
                    MesaDAL.MakeInParam("@formulaids", SqlDbType.VarChar, 8000, ids.ToString()),
                    MesaDAL.MakeInParam("@reportProgress", SqlDbType.Bit, 0, reportProgress)
                };

                object v = loggedInUser.mesaDAL.ExecuteScalarProc("cb_Formulas_ProcessFormulaListNoWait", pms);
                if (reportProgress)
                {
                    return MesaUtilsBase.ParseGuid(v);
                }
            }
            return Guid.Empty;
        }
        internal Guid ProcessFormulasOnObjectChange(LoggedInUser loggedInUser, Guid objectId, List<FieldChange> changedFields, bool reportProgress)
        {
            if (changedFields != null && changedFields.Count > 0)
            {
                StringBuilder updFields = new StringBuilder();
                for (int idx = 0; idx < changedFields.Count; idx++)
                {
                    if (updFields.Length > 0) { updFields.Append(","); }
                    // `StringBuilder.Append(object)` writes each `FieldChange` through its
                    // `ToString()`, so the procedure receives whatever text that type produces.
                    updFields.Append(changedFields[idx]);
                }

                List<SqlParameter> pms = new List<SqlParameter>();
                pms.Add(MesaDAL.MakeInParamGuid("@objectid", objectId));
                pms.Add(MesaDAL.MakeInParam("@updateditems", SqlDbType.VarChar, 8000, updFields.ToString()));
                pms.Add(MesaDAL.MakeInParam("@reportAffectedFormulas", SqlDbType.Bit, 0, reportProgress));
                SqlParameter handleParm = MesaDAL.MakeOutParam("@handle", SqlDbType.UniqueIdentifier, 0);
                pms.Add(handleParm);

                // The output parameter's `Value` is filled in only after the procedure has run, so
                // it is read after `RunProc` returns.
                loggedInUser.mesaDAL.RunProc("cb_Formulas_ProcessByChangedFields", pms.ToArray());
                if (reportProgress)
                {
                    return MesaUtilsBase.ParseGuid(handleParm.Value);
                }
            }
            return Guid.Empty;
        }
        internal Guid ProcessFormulasForObject(LoggedInUser loggedInUser, Guid objectId, bool reportAffectedFormulas)
        {
            return Formulas.ProcessFormulasForObject(loggedInUser, objectId, reportAffectedFormulas);
        }

        /// <summary>
        /// Saves the formula sent in the request and returns both its new ID and the handle for the
        /// processing queued after the save.
        /// </summary>
        internal void Set_FormulaSave(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            CBRequest.ValidateRequest(cbRequest, (int)RequestResponseParameters.RequestParams_Set_FormulaSave.Count);

            FormulaModel formula = (FormulaModel)cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Set_FormulaSave.Formula);
            Guid processingHandle;
            int formulaId = FormulaSave(loggedInUser, formula, out processingHandle);

            cbResponse.InitRequestParams((int)RequestResponseParameters.ResponseParms_Set_FormulaSave.Count);
            cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Set_FormulaSave.FormulaId, formulaId);
            cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Set_FormulaSave.ProcessingHandle, processingHandle);
        }
        /// <summary>
        /// An empty model deletes the formula for its type pair and returns ID -1 with an empty
        /// handle. Otherwise the formula text, blank handling, encoded arguments and encoded field
        /// chains go to `cb_Formulas_Save`. Its scalar result is parsed as the ID, defaulting to
        /// -1. The ID is then queued with progress always on, so a saved formula always returns the
        /// handle that procedure yields.
        /// </summary>
        internal int FormulaSave(LoggedInUser loggedInUser, FormulaModel formula, out Guid processingHandle)
        {
            processingHandle = Guid.Empty;
            int formulaId = -1;
            if (formula.IsEmpty())
            {
                DeleteFormula(loggedInUser, formula.ObjectType, formula.ItemType);
            }
            else
            {
                List<SqlParameter> pms = new List<SqlParameter>();
                pms.Add(MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, formula.ObjectType));
                pms.Add(MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, formula.ItemType));
                pms.Add(MesaDAL.MakeInParam("@formula", SqlDbType.NText, 0, formula.Formula));
                pms.Add(MesaDAL.MakeInParam("@blankhandling", SqlDbType.SmallInt, 0, formula.BlankHandling));
                pms.Add(MesaDAL.MakeInParam("@arguments", SqlDbType.VarChar, 8000, BuildFormulaArgs(formula)));
                pms.Add(MesaDAL.MakeInParam("@fieldchain", SqlDbType.VarChar, 8000, BuildFormulaFieldChain(formula)));
                formulaId = MesaUtilsBase.ParseInteger(loggedInUser.mesaDAL.ExecuteScalarProc("cb_Formulas_Save", pms.ToArray()), -1);
                processingHandle = ProcessFormulaNoWait(loggedInUser, formulaId, true);
            }
            return formulaId;
        }
        /// <summary>
        /// Encodes each argument as "ordinal,aggregate,storedQueryId;". For example, ordinal 1,
        /// aggregate 2 and stored query 40 give "1,2,40;", and a formula with no arguments gives an
        /// empty string.
        /// </summary>
        private string BuildFormulaArgs(FormulaModel formula)
        {
            StringBuilder sb = new StringBuilder();
            foreach (FormulaArgumentModel argument in formula.Arguments)
            {
                sb.AppendFormat("{0},{1},{2};",
                    argument.Ordinal, 
                    argument.Aggregate,
                    argument.StoredQueryId);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Encodes every chain step of every argument as
        /// "argOrdinal,position,objectType,itemType;". For example, argument 1 with two steps gives
        /// "1,0,4,17;1,1,9,3;". The leading ordinal ties each step back to its argument, matching
        /// the `argordinal` column that `ReadFormulas` groups on.
        /// </summary>
        private string BuildFormulaFieldChain(FormulaModel formula)
        {
            StringBuilder sb = new StringBuilder();
            foreach (FormulaArgumentModel argument in formula.Arguments)
            {
                // Throws if an argument's `FieldChain` is null, because `foreach` dereferences the
                // list.
                foreach (FormulaFieldChainModel chain in argument.FieldChain)
                {
                    sb.AppendFormat("{0},{1},{2},{3};", argument.Ordinal, chain.Position, chain.ObjectType, chain.ItemType);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads formulas filtered by object type and item type; both default to -1 and then go to
        /// the procedure as NULL.
        /// </summary>
        internal void Get_ReadFormulas(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            CBRequest.ValidateRequest(cbRequest, (int)RequestResponseParameters.RequestParams_Get_ReadFormulas.Count);

            int objectType = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_ReadFormulas.ObjectType, -1);
            int itemType = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_ReadFormulas.ItemType, -1);
            List<FormulaModel> formulas = ReadFormulas(loggedInUser, objectType, itemType);

            cbResponse.InitRequestParams((int)RequestResponseParameters.ResponseParms_Get_ReadFormulas.Count);
            cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Get_ReadFormulas.Formulas, formulas);
        }
        /// <summary>
        /// Reads up to three result sets from `cb_Formulas_Read`: formula rows, then argument rows,
        /// then field chain rows. Arguments and chains are attached only to the first formula in
        /// the list. The method returns null, not an empty list, when the first result set has no
        /// rows.
        /// </summary>
        internal List<FormulaModel> ReadFormulas(LoggedInUser loggedInUser, int objectType, int itemType)
        {
            List<SqlParameter> pms = new List<SqlParameter>();
            SqlParameter objectTypeParameter = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, DBNull.Value);
            SqlParameter itemTypeParameter = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, DBNull.Value);
            // Values of zero or below leave the parameter as `DBNull`, so a caller passes 0 or -1
            // to send no value for that filter.
            if (objectType > 0) { objectTypeParameter.Value = objectType; }
            if (itemType > 0) { itemTypeParameter.Value = itemType; }
            pms.Add(objectTypeParameter);
            pms.Add(itemTypeParameter);
            using (SqlDataReader rdr = loggedInUser.mesaDAL.RunProcReader("cb_Formulas_Read", pms.ToArray()))
            {
                if (rdr.HasRows)
                {
                    List<FormulaModel> formulas = new List<FormulaModel>();
                    while (rdr.Read())
                    {
                        // Missing or unparsable columns fall back to 0, except `error`, which
                        // falls back to 1.
                        formulas.Add(new FormulaModel()
                        {
                            ObjectName = MesaUtilities.MesaUtilsBase.ParseString(rdr["objectname"]),
                            FieldName = MesaUtilities.MesaUtilsBase.ParseString(rdr["fieldname"]),
                            Formula = MesaUtilities.MesaUtilsBase.ParseString(rdr["formula"]),
                            ID = MesaUtilities.MesaUtilsBase.ParseInteger(rdr["id"], 0),
                            ObjectType = MesaUtilities.MesaUtilsBase.ParseInteger(rdr["objecttype"], 0),
                            ItemType = MesaUtilities.MesaUtilsBase.ParseInteger(rdr["itemtype"], 0),
                            BlankHandling = MesaUtilities.MesaUtilsBase.ParseInteger(rdr["blankhandling"], 0),
                            Error =  MesaUtilities.MesaUtilsBase.ParseInteger(rdr["error"], 1)
                        });
                    }
                    // Moves to the argument result set; the `HasRows` check below then refers to
                    // that set.
                    rdr.NextResult();
                    if (rdr.HasRows && formulas.Count > 0)
                    {
                        FormulaModel formula = formulas[0];
                        formula.Arguments = new List<FormulaArgumentModel>();
                        Dictionary<int, FormulaArgumentModel> arguments = new Dictionary<int, FormulaArgumentModel>();
                        FormulaArgumentModel argument = null;
                        int argOrdinal = -1;
                        
                        // Load the arguments
                        while (rdr.Read())
                        {
                            argOrdinal = MesaUtilities.MesaUtilsBase.ParseInteger(rdr["ordinal"], -1);
                            // Only the first row for each ordinal creates an argument; later rows
                            // with the same ordinal are ignored. The dictionary lets the chain
                            // loop below find arguments by ordinal.
                            if (!arguments.ContainsKey(argOrdinal))
                            {
                                argument = new FormulaArgumentModel()
                                {
                                    Ordinal = argOrdinal,
                                    Aggregate = MesaUtilities.MesaUtilsBase.ParseInteger(rdr["aggregate"], -1),
                                    StoredQueryId = MesaUtilities.MesaUtilsBase.ParseInteger(rdr["storedqueryid"], -1),
                                };
                                arguments.Add(argOrdinal, argument);
                                formula.Arguments.Add(argument);
                            }
                        }

                        // Moves to the field chain result set. `fieldChainOrdinal` starts at -2 so
                        // that it cannot match the first row, whose ordinal defaults to -1 when
                        // missing.
                        rdr.NextResult();
                        int fieldChainOrdinal = -2;
                        while (rdr.Read())
                        {
                            argOrdinal = MesaUtilities.MesaUtilsBase.ParseInteger(rdr["argordinal"], -1);
                            // A new chain list is started when the ordinal changes to a known
                            // argument, so rows for one argument must be adjacent. If an ordinal
                            // reappears after another one, its list is recreated and the earlier
                            // steps are lost.
                            if (argOrdinal != fieldChainOrdinal && arguments.ContainsKey(argOrdinal))
                            {
                                fieldChainOrdinal = argOrdinal;
                                argument = arguments[argOrdinal];
                                argument.FieldChain = new List<FormulaFieldChainModel>();
                            }
                            // Rows whose ordinal matches no argument are added to whatever
                            // argument `argument` last pointed to.
                            if (argument != null)
                            {
                                argument.FieldChain.Add(new FormulaFieldChainModel()
                                {
                                    Position = MesaUtilities.MesaUtilsBase.ParseInteger(rdr["position"], -1),
                                    ObjectType = MesaUtilities.MesaUtilsBase.ParseInteger(rdr["objecttype"], -1),
                                    ItemType = MesaUtilities.MesaUtilsBase.ParseInteger(rdr["itemtype"], -1),
                                });
                            }
                        }
                    }
                    return formulas;
                }
            }
            return null;
        }
        /// <summary>
        /// Deletes the stored formula for the type pair; `FormulaSave` calls it when it receives an
        /// empty model.
        /// </summary>
        internal void DeleteFormula(LoggedInUser loggedInUser, int objectType, int itemType)
        {
            List<SqlParameter> pms = new List<SqlParameter>();
            pms.Add(MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType));
            pms.Add(MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType));
            loggedInUser.mesaDAL.RunProc("cb_Formulas_Delete", pms.ToArray());
        }

        /// <summary>
        /// Queues formula recalculation for one import and returns that procedure's handle.
        /// </summary>
        [RequestResponse("run")]
        internal void Run_RecalculateImportFormulasNoWait(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            CBRequest.ValidateRequest(cbRequest, (int)RequestResponseParameters.RequestParams_Run_RecalculateImportFormulasNoWait.Count);

            Guid importId = cbRequest.GetRequestParamGuid((int)RequestResponseParameters.RequestParams_Run_RecalculateImportFormulasNoWait.ImportId);
            bool reportProgress = cbRequest.GetRequestParamBool((int)RequestResponseParameters.RequestParams_Run_RecalculateImportFormulasNoWait.ReportProgress, false);

            Guid handle = RecalculateImportFormulasNoWait(loggedInUser, importId, reportProgress);

            cbResponse.InitRequestParams((int)RequestResponseParameters.ResponseParms_Run_RecalculateImportFormulasNoWait.Count);
            cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Run_RecalculateImportFormulasNoWait.ProcessingHandle, handle);
        }
        /// <summary>
        /// Does nothing and returns `Guid.Empty` unless the `RunRecalculateAndRepopulateOnImport`
        /// server setting parses as true. Otherwise it first runs `cb_Billing_Populate` once for
        /// each section from 1 to `BILLINGPOPULATESECTIONS`, one after another on the caller's
        /// connection. It then queues the import's formulas. The handle from that last call is
        /// returned whatever `reportProgress` is.
        /// </summary>
        private Guid RecalculateImportFormulasNoWait(LoggedInUser loggedInUser, Guid importId, bool reportProgress)
        {
            if (MesaUtilsBase.ParseBoolean(GetServerSetting("RunRecalculateAndRepopulateOnImport")))
            {
                List<SqlParameter> pms = new List<SqlParameter>();
                for (int section = 1; section <= BILLINGPOPULATESECTIONS; section++)
                {
                    pms.Add(MesaDAL.MakeInParam("@importid", SqlDbType.UniqueIdentifier, 0, importId));
                    pms.Add(MesaDAL.MakeInParam("@section", SqlDbType.Int, 0, section));
                    loggedInUser.mesaDAL.RunProc("cb_Billing_Populate", pms.ToArray());
                    // Clearing the list keeps each billing call to exactly two parameters; without
                    // it, the second call would send four, including a duplicate `@importid`.
                    pms.Clear();
                }

                pms = new List<SqlParameter>();
                pms.Add(MesaDAL.MakeInParam("@importid", SqlDbType.UniqueIdentifier, 0, importId));
                pms.Add(MesaDAL.MakeInParam("@reportProgress", SqlDbType.Bit, 0, reportProgress));
                return MesaUtilsBase.ParseGuid(loggedInUser.mesaDAL.ExecuteScalarProc("cb_Import_ProcessFormulasNoWait", pms.ToArray()));
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Queues formula recalculation for the records in a duplicate-merge result set and returns
        /// its handle.
        /// </summary>
        [RequestResponse("run")]
        internal void Run_RecalculateMergeFormulasNoWait(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            CBRequest.ValidateRequest(cbRequest, (int)RequestResponseParameters.RequestParams_Run_RecalculateMergeFormulasNoWait.Count);

            Guid resultSetId = cbRequest.GetRequestParamGuid((int)RequestResponseParameters.RequestParams_Run_RecalculateMergeFormulasNoWait.ResultSetId);
            bool reportProgress = cbRequest.GetRequestParamBool((int)RequestResponseParameters.RequestParams_Run_RecalculateMergeFormulasNoWait.ReportProgress, false);

            Guid handle = RecalculateMergeFormulasNoWait(loggedInUser, resultSetId, reportProgress);

            cbResponse.InitRequestParams((int)RequestResponseParameters.ResponseParms_Run_RecalculateMergeFormulasNoWait.Count);
            cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Run_RecalculateMergeFormulasNoWait.ProcessingHandle, handle);
        }
        /// <summary>
        /// Unlike `ProcessFormulasNoWait`, this method returns the parsed scalar result whether or
        /// not progress is requested.
        /// </summary>
        private Guid RecalculateMergeFormulasNoWait(LoggedInUser loggedInUser, Guid resultSetId, bool reportProgress)
        {
            List<SqlParameter> pms = new List<SqlParameter>();
            pms.Add(MesaDAL.MakeInParam("@resultsetid", SqlDbType.UniqueIdentifier, 0, resultSetId));
            pms.Add(MesaDAL.MakeInParam("@reportProgress", SqlDbType.Bit, 0, reportProgress));
            return MesaUtilsBase.ParseGuid(loggedInUser.mesaDAL.ExecuteScalarProc("cb_DuplicatesMerge_ProcessFormulasNoWait", pms.ToArray()));
        }

        /// <summary>
        /// `IsUserSysAdmin` compares a user ID against this value.
        /// </summary>
        internal Guid guidSysAdminId = new Guid("a3f13d51-9f5a-4088-bf5e-f701cd31bc59");
        /// <summary>
        /// The lowest value SQL Server's `datetime` type accepts.
        /// </summary>
        private readonly DateTime SqlMinimumDate = new DateTime(1753, 1, 1, 0, 0, 0);
        private string MINVERSIONREQUIRED = "7.11.19196.1";

        /// <summary>
        /// `isLocal` is passed only to the configuration constructor. The steps are ordered:
        /// configuration must exist before the connection string can be read, and the batch queue
        /// is built with this instance and started before the state is set. If any step throws, the
        /// exception goes to the handler and `SetServerState(Online)` is skipped.
        /// </summary>
        public TorlaroServerData(bool isLocal)
        {
            try
            {
                // `ServicePointManager.SecurityProtocol` is process-wide, so these lines add TLS
                // 1.2 and remove SSL 3 and TLS 1.0 for every outgoing .NET connection in the
                // process, not only for this object.
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
                System.Net.ServicePointManager.SecurityProtocol &= ~System.Net.SecurityProtocolType.Ssl3;
                System.Net.ServicePointManager.SecurityProtocol &= ~System.Net.SecurityProtocolType.Tls;

                //initialize config
                serverConfigurationConfig = new ServerConfigurationConfig(isLocal);

                mesaDAL = new MesaDAL();
                mesaDAL.ConnectionString = serverConfigurationConfig.Config.GetConnectionString();

                cbBatchQueue = new CBBatchQueue(this);
                cbBatchQueue.Start();

                SetServerState(RequestResponseParameters.ServiceState.Online);
            }
            catch (Exception exc)
            {
                CustomExceptionHandler.HandleException(exc, true);
            }
        }

        /// <summary>
        /// Double-checked locking: the unlocked null test skips the lock after the first build, and
        /// the test inside the lock keeps two threads that both saw null from each building a user.
        /// </summary>
        internal LoggedInUser SystemLoggedInUser
        {
            get
            {
                if (_systemLoggedInUser == null)
                {
                    lock (syncRoot)
                    {
                        if (_systemLoggedInUser == null)
                        {
                            _systemLoggedInUser = GetSystemUser();
                        }
                    }
                }
                return _systemLoggedInUser;
            }
        }

        /// <summary>
        /// Gives the system user its own `MesaDAL`, built from the same configured connection
        /// string, separate from any request user's data layer.
        /// </summary>
        private LoggedInUser GetSystemUser()
        {
            MesaDAL mesadal = new MesaDAL();
            mesadal.ConnectionString = serverConfigurationConfig.Config.GetConnectionString();
            return GetUserInformation(mesadal,MesaTypesBase.SysAdminId);
        }

        /// <summary>
        /// Returns the shared `MesaSchema` singleton rather than keeping a copy.
        /// </summary>
        private MesaSchema Schema
        {
            get
            {
                return MesaSchema.Instance;
            }
        }

        #region Security

        /// <summary>
        /// Converts the single GUID to its string form and sends no custom security settings.
        /// </summary>
        internal void SetSecurityOnObject(LoggedInUser loggedInUser, Guid objectId, Guid ownerId, AccessLevel accessLevel)
        {
            SetSecurityOnObject(loggedInUser, objectId.ToString(), ownerId, accessLevel, string.Empty);
        }

        internal void SetSecurityOnObject(LoggedInUser loggedInUser, Guid objectId, Guid ownerId, AccessLevel accessLevel, string securitySettings)
        {
            SetSecurityOnObject(loggedInUser, objectId.ToString(), ownerId, accessLevel, securitySettings);
        }

        /// <summary>
        /// An empty or null list throws. The call returns early only when there is no new owner, no
        /// access level and no change rows. Lists longer than 210 IDs go to
        /// `SubmitSetSecurityBatch`; shorter ones are sent directly in comma-joined chunks.
        /// </summary>
        internal void SetSecurityOnObject(LoggedInUser loggedInUser, List<Guid> objectList, Guid ownerId, AccessLevel accessLevel, DataTable dtChanges)
        {
            if (objectList == null || objectList.Count == 0)
            {
                throw new Exception("No objects were given to set security on.");
            }

            // No point in proceeding if we don't have a change
            if (ownerId == Guid.Empty && accessLevel == AccessLevel.None)
            {
                if (dtChanges == null || dtChanges.Rows.Count == 0) { return; }
            }

            if (objectList.Count > 210)
            {
                SubmitSetSecurityBatch(loggedInUser, objectList, ownerId, accessLevel, dtChanges);
            }
            else
            {
                Guid objectId = Guid.Empty;
                int ii = 0;
                int ownerSqlId = -1;
                string securitySettings = string.Empty;
                StringBuilder itemList = new StringBuilder(8000);

                if (ownerId != Guid.Empty)
                {
                    // The owner's SQL ID is looked up once here, rather than once for each chunk.
                    ownerSqlId = GetSqlId(loggedInUser, ownerId);
                }
                if (accessLevel == AccessLevel.Custom)
                {
                    // Custom access is the only level whose change table is turned into a settings
                    // string; for other levels `securitySettings` stays empty and is sent as NULL.
                    securitySettings = SecurityProcessor.ConvertSecurityTableToString(dtChanges);
                }

                // We have to call this proc in chunks. That way we don't exceed the 8000 char limit on the stored proc parameter.
                for (ii = 0; ii < objectList.Count; ii++)
                {
                    // Empty GUIDs are skipped and never sent to the procedure.
                    objectId = (Guid)objectList[ii];
                    if (objectId != Guid.Empty)
                    {
                        if (itemList.Length > 0) { itemList.Append(","); }
                        itemList.Append(objectId);

                        // Each GUID adds at most 37 characters, 36 plus a comma. A list still
                        // under 7900 characters therefore grows to at most 7936 after one more
                        // append, which stays within the 8000-character parameter.
                        if (itemList.Length >= 7900)
                        {
                            SetSecurityOnObject(loggedInUser, itemList.ToString(), ownerId, ownerSqlId, accessLevel, securitySettings);
                            // Setting `Length` to 0 reuses the builder's 8000-character buffer for
                            // the next chunk.
                            itemList.Length = 0;
                        }
                    }
                }

                if (itemList.Length > 0)
                {
                    // One last time, to pickup the remainder.
                    SetSecurityOnObject(loggedInUser, itemList.ToString(), ownerId, ownerSqlId, accessLevel, securitySettings);
                }
            }
        }
        
        internal void SetSecurityOnObject(LoggedInUser loggedInUser, string objectList, Guid ownerId, AccessLevel accessLevel, string securitySettings)
        {
            SetSecurityOnObject(loggedInUser, objectList, ownerId, -1, accessLevel, securitySettings);
        }

        /// <summary>
        /// Every parameter starts as `DBNull` and is filled only when the caller supplied that
        /// value, so the procedure receives NULL for anything not being changed. An empty object
        /// list makes no call. The array slots are indexed by the procedure's parameter enum, so
        /// the order of the assignments does not matter.
        /// </summary>
        internal void SetSecurityOnObject(LoggedInUser loggedInUser, string objectList, Guid ownerId, int ownerSqlId, AccessLevel accessLevel, string securitySettings)
        {
            try
            {
                if (string.IsNullOrEmpty(objectList)) { return; }
                SqlParameter[] prms = new SqlParameter[5];
                prms[(int)StoredProcedures.cb_Security_SetSecurity.Parameters.ObjectIds] = MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 8000, objectList);
                prms[(int)StoredProcedures.cb_Security_SetSecurity.Parameters.Access] = MesaDAL.MakeInParam("@access", SqlDbType.Int, 0, DBNull.Value);
                prms[(int)StoredProcedures.cb_Security_SetSecurity.Parameters.OwnerId] = MesaDAL.MakeInParam("@ownerid", SqlDbType.UniqueIdentifier, 0, DBNull.Value);
                prms[(int)StoredProcedures.cb_Security_SetSecurity.Parameters.OwnerSqlId] = MesaDAL.MakeInParam("@ownersqlid", SqlDbType.Int, 0, DBNull.Value);
                prms[(int)StoredProcedures.cb_Security_SetSecurity.Parameters.SecurityRights] = MesaDAL.MakeInParam("@securityRights", SqlDbType.VarChar, 8000, DBNull.Value);

                if (accessLevel != AccessLevel.None) { prms[(int)StoredProcedures.cb_Security_SetSecurity.Parameters.Access].Value = (int)accessLevel; }
                if (ownerId != Guid.Empty)
                {
                    prms[(int)StoredProcedures.cb_Security_SetSecurity.Parameters.OwnerId].Value = ownerId;
                    // An owner SQL ID is sent only together with an owner GUID; without an owner
                    // GUID it is ignored.
                    if (ownerSqlId > 1) { prms[(int)StoredProcedures.cb_Security_SetSecurity.Parameters.OwnerSqlId].Value = ownerSqlId; }
                }
                if (!string.IsNullOrEmpty(securitySettings)) { prms[(int)StoredProcedures.cb_Security_SetSecurity.Parameters.SecurityRights].Value = securitySettings; }

                loggedInUser.mesaDAL.RunProc("cb_Security_SetSecurity", prms);
            }
            catch (Exception exc)
            {
                // Errors are logged by the handler, which rethrows them to the caller.
                CustomExceptionHandler.HandleException(exc, true);
            }
        }

        /// <summary>
        /// Links a user to a contact, but only when both IDs are non-empty and the calling user has
        /// the `ManageUsers` permission. The permission is checked on the caller's connection,
        /// while the update runs through the system user's data layer. If the check fails, the
        /// method returns without any error.
        /// </summary>
        private void UsersSetContact(LoggedInUser loggedInUser, Guid userId, Guid contactId)
        {
            try
            {
                if (userId != Guid.Empty && contactId != Guid.Empty && SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.ManageUsers))
                {
                    SqlParameter[] prms = new SqlParameter[2];
                    prms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userId);
                    prms[1] = MesaDAL.MakeInParam("@contactid", SqlDbType.UniqueIdentifier, 0, contactId);

                    SystemLoggedInUser.mesaDAL.RunProc("cb_Users_SetContact", prms);
                }
            }
            catch (Exception exc)
            {
                CustomExceptionHandler.HandleException(exc, true);
            }
        }
        #endregion Security

        /// <summary>
        /// Compares against the `guidSysAdminId` field, not `MesaTypesBase.SysAdminId`, which
        /// `GetSystemUser` uses.
        /// </summary>
        private bool IsUserSysAdmin(Guid mesaUserId)
        {
            return mesaUserId == guidSysAdminId;
        }

        #region GetLists

        /// <summary>
        /// Fills the `objects` table of `dsObjects` from `cb_Objects_GetAll`. It returns an empty
        /// string on success, or on failure the exception message after handling it. An object type
        /// of zero or below makes no call and leaves the data set unchanged.
        /// </summary>
        internal string GetAllObjects(LoggedInUser loggedInUser, int mesaObjType, int maxCount, bool findInactive, QuickListOptions listOptions, ref DataSet dsObjects)
        {
            string retMsg = string.Empty;
            try
            {
                if (mesaObjType > 0)
                {
                    SqlParameter[] prms = new SqlParameter[4];
                    prms[0] = MesaDAL.MakeInParam("@type", SqlDbType.Int, 0, mesaObjType);
                    prms[1] = MesaDAL.MakeInParam("@findinactive", SqlDbType.Bit, 0, findInactive);
                    prms[2] = MesaDAL.MakeInParam("@listOptions", SqlDbType.Int, 0, (int)listOptions);
                    prms[3] = MesaDAL.MakeInParam("@maxcount", SqlDbType.Int, 0, maxCount);

                    loggedInUser.mesaDAL.RunProc("cb_Objects_GetAll", prms, ref dsObjects, "objects");
                }
            }
            catch (Exception exc)
            {
                CustomExceptionHandler.HandleException(exc);
                retMsg = exc.Message;
            }
            return retMsg;
        }

        /// <summary>
        /// Works like `GetAllObjects` but calls `cb_Objects_GetObjectListWithOtherKey` and sends no
        /// list options. It also creates the data set when the caller passes null, even if the
        /// object type then makes no query run.
        /// </summary>
        private string GetObjectListWithOtherKey(LoggedInUser loggedInUser, int mesaObjType, int maxCount, bool findInactive, ref DataSet dsObjects)
        {
            string retMsg = string.Empty;
            try
            {
                if (dsObjects == null) { dsObjects = new DataSet(); }
                if (mesaObjType > 0)
                {
                    SqlParameter[] prms = new SqlParameter[3];
                    prms[0] = MesaDAL.MakeInParam("@type", SqlDbType.Int, 0, mesaObjType);
                    prms[1] = MesaDAL.MakeInParam("@findinactive", SqlDbType.Bit, 0, findInactive);
                    prms[2] = MesaDAL.MakeInParam("@maxcount", SqlDbType.Int, 0, maxCount);

                    loggedInUser.mesaDAL.RunProc("cb_Objects_GetObjectListWithOtherKey", prms, ref dsObjects, "objects");
                }
            }
            catch (Exception exc)
            {
                CustomExceptionHandler.HandleException(exc);
                retMsg = exc.Message;
            }
            return retMsg;
        }

        #endregion GetLists

    }
}
