/*
 * Sends application exceptions to a SQL Server exception log through stored procedures, to the
 * Enterprise Library exception policy, and optionally to an error dialog, and writes rows to
 * separate Exago, prebill-approval, login and aged-AR-report logs. The short HandleException
 * overloads only fill in defaults and funnel into two workers: one that can show the error and
 * rethrow it, and one that only logs and keeps its own failures from the caller. Both return at
 * once on ThreadAbortException and divert DoNotLogException away from the exception log. The
 * displaying worker keeps security exceptions out of the log, while the log-only worker logs the
 * security exception in place of the original. Each database write builds a fresh server
 * configuration for its connection string, and a per-thread flag stops the exception writer from
 * re-entering itself.
 */
using System;
using System.Data.SqlClient;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Practices.EnterpriseLibrary.Logging;
using VelvoBex;
using MesaUtilities;
using Mesa.DbTableTypes;

namespace Mesa
{
    public class CustomExceptionHandler
    {
        /// <summary>
        /// The signature matches a ThreadExceptionEventHandler, as used by
        /// Application.ThreadException.
        /// </summary>
        public static void OnThreadException(object sender, ThreadExceptionEventArgs args)
        {
            string errMsg = "An unexpected application error was encountered.";
            // Resolves to the log-only overload taking a message and an exception, so nothing is
            // shown or rethrown from here.
            HandleException(errMsg, args.Exception);
        }

        public static void HandleException(string error, Guid userId = new Guid(), string category = null)
        {
            // Null or empty text does nothing. Otherwise the text becomes a new Exception that is
            // never thrown, so it has a null StackTrace, and it goes down the log-only path.
            if (!string.IsNullOrEmpty(error))
            {
                Exception ex = new Exception(error);
                HandleException(ex, userId);
            }
        }

        /// <summary>
        /// This overload and the two below only supply defaults: an empty message shows the
        /// exception text alone, and showError defaults to false. All three end in the worker that
        /// takes message, rethrow and showError.
        /// </summary>
        public static void HandleException(Exception ex, bool rethrow, bool showError, Guid userId = new Guid())
        {
            HandleException(string.Empty, ex, rethrow, showError, userId);
        }

        public static void HandleException(string message, Exception ex, bool rethrow, Guid userId = new Guid())
        {
            HandleException(message, ex, rethrow, false, userId);
        }

        public static void HandleException(Exception ex, bool rethrow, Guid userId = new Guid())
        {
            HandleException(ex, rethrow, false, userId);
        }

        public static void HandleException(string message, Exception ex, bool rethrow, bool showError, Guid userId = new Guid())
        {
            // Returns before any logging, display or rethrow, even when rethrow is true.
            if (ex is ThreadAbortException) return;

            SecurityException se = null;
            SecurityException.IsSecurityException(ex, out se);
            // Security exceptions and DoNotLogException skip both the database row and the
            // exception policy. The same flag decides whether the shown text gets the "ERROR: "
            // prefix.
            bool logToDb = (se == null && !(ex is DoNotLogException));

            try
            {
                if (ex != null)
                {
                    if (logToDb)
                    {
                        WriteToDatabase(ex, userId, sourceProgram: "Endpoint");
                        Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.ExceptionPolicy.HandleException(ex, "Handle and Resume Policy");
                    }

                    if (showError)
                    {
                        string displayMessage = string.Empty;
                        string displayErrorCode = string.Empty;

                        if (logToDb) displayErrorCode = "ERROR: ";
                        
                        // Trace: with message "Save failed" and ex.Message "Timeout", a logged
                        // error shows "ERROR: Save failed", a blank line, then "Details: Timeout".
                        // With no message it shows "ERROR: Timeout". An unlogged error gets no
                        // prefix.
                        if (string.IsNullOrEmpty(message))
                            displayMessage = string.Format("{0}{1}", displayErrorCode, ex.Message);
                        else
                            displayMessage = string.Format("{0}{1}{2}{2}Details: {3}", displayErrorCode, message, Environment.NewLine, ex.Message);
                        
                        MesaUtils.ShowErrMsg(displayMessage);
                    }

                }
            }
            catch (Exception e)
            {
                // A failure while logging or displaying is replaced by a plain Exception carrying
                // only that failure's message.
                throw new Exception(e.Message);
            }
            finally
            {
                // Runs after the catch, so when rethrow is true the exception thrown here replaces
                // one raised by the catch. The security exception found by IsSecurityException
                // takes precedence over ex.
                if (rethrow)
                {
                    if (se != null) throw se;   // se is null if the exception is not a security exception
                    if (ex != null) throw ex;
                }
            }
        }
         
        /// <summary>
        /// This version is intended for exceptions that don't need to be shown to or processed by the end-user.
        /// </summary>
        public static void HandleException(Exception ex, Guid userId = new Guid())
        {
            HandleException(string.Empty, ex, userId);
        }

        public static void HandleException(string message, Exception ex, Guid userId = new Guid())
        {
            // A ThreadAbortException is neither logged nor written to the debug log.
            if (ex is ThreadAbortException) return;

            SecurityException se = null;
            if (SecurityException.IsSecurityException(ex, out se))
            {
                // Unlike the displaying worker, a security exception is logged here, using the
                // exception IsSecurityException returns in place of ex.
                ex = se;
            }

            try
            {
                if (ex != null)
                {
                    // A DoNotLogException never reaches the exception log. A row is written only
                    // when it is also an ExagoException, and that row goes to the Exago log under
                    // its own LogTransactionId.
                    if (ex is DoNotLogException)
                    {
                        if (ex is ExagoException)
                        {
                            ExagoException exagoEx = (ExagoException)ex;
                            WriteExagoLogFromException(userId, exagoEx.LogTransactionId, exagoEx);
                        }

                        return;
                    }

                    WriteToDatabase(ex, userId, sourceProgram: "Endpoint");
                    Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.ExceptionPolicy.HandleException(ex, "Handle and Resume Policy");
                }
            }
            catch (Exception e)
            {
                // Failures inside the try go to the debug log and are not passed on to the caller.
                MesaUtilsBase.WriteToDebugLog(e.ToString());
            }
        }

        public static int GetErrorCode(Exception ex)
        {
            // Trace: a DoNotLogException returns its own ErrorCode, a security exception returns
            // 42, and any other exception returns -1.
            DoNotLogException dnlEx = ex as DoNotLogException;

            if (dnlEx != null)
            {
                return dnlEx.ErrorCode;
            }
            else if (SecurityException.IsSecurityException(ex))
            {
                //a security exception is not intended to be reported back to the client except for a generic internal server error.  42 is sent instead.
                return 42;
            }
            else
            {
                return -1;
            }
        }

        public static void WriteLog(string message)
        {
            // Goes through the Enterprise Library Logger, whose configured listeners decide where
            // the text ends up. Nothing here touches the database.
            Logger.Write(message);
        }

        public static void WriteToDatabase(Exception ex, Guid userId, string category = null, string procedure = null, string sourceProgram = "Endpoint")
        {
            // Reads only Message and StackTrace, so the type and inner exceptions are not stored.
            // An exception that was never thrown has a null StackTrace.
            WriteToDatabase(ex.Message, ex.StackTrace, userId, category, procedure, sourceProgram);
        }

        /// <summary>Set while this thread writes an exception; the configuration read below reports its own
        /// failures (a refused licence) through HandleException, which must not write them again.</summary>
        [ThreadStatic]
        private static bool _writingToDatabase;

        public static void WriteToDatabase(string message, string stackTrace, Guid userId, string category = null, string procedure = null, string sourceProgram = "Endpoint")
        {
            // Each thread has its own copy of the flag, so only a nested call on the same thread
            // is dropped. Writes from other threads go ahead.
            if (_writingToDatabase)
            {
                return;
            }
            _writingToDatabase = true;
            try
            {
                WriteToDatabaseOnce(message, stackTrace, userId, category, procedure, sourceProgram);
            }
            finally
            {
                // Cleared in finally, so a later, unrelated write on this thread is not blocked
                // even if the write below throws.
                _writingToDatabase = false;
            }
        }

        private static void WriteToDatabaseOnce(string message, string stackTrace, Guid userId, string category, string procedure, string sourceProgram)
        {
            // Category and procedure are cut to fit their NVarChar(255) parameters; for example, a
            // 300-character category keeps its first 255. Message, source program and stack trace
            // are passed on as given.
            if (!string.IsNullOrEmpty(category) && category.Length > 255  )
            {
                category = category.Substring(0, 255);
            }

            if (!string.IsNullOrEmpty(procedure) && procedure.Length > 255)
            {
                procedure = procedure.Substring(0, 255);
            }

            try
            {
                // A new configuration object is built on every call to get the connection string; its
                // refusal (no licence) is a failure to log like a failed connection.
                ServerConfigurationConfig serverConfig = new ServerConfigurationConfig(true);
                // A connection object is created per call and disposed when the using block ends.
                using (MesaDAL mesaAccess = new MesaDAL() { ConnectionString = serverConfig.Config.GetConnectionString() })
                {
                    SqlParameter[] parameters = new SqlParameter[6];
                    parameters[0] = MesaDAL.MakeInParam("@userId", System.Data.SqlDbType.UniqueIdentifier, 0, userId);
                    parameters[1] = MesaDAL.MakeInParam("@mainExceptionMessage", System.Data.SqlDbType.NVarChar, 4000, message);
                    parameters[2] = MesaDAL.MakeInParam("@sourceProgram", System.Data.SqlDbType.NVarChar, 255, sourceProgram);
                    parameters[3] = MesaDAL.MakeInParam("@category", System.Data.SqlDbType.NVarChar, 255, category);
                    parameters[4] = MesaDAL.MakeInParam("@stackTrace", System.Data.SqlDbType.NVarChar, 0, stackTrace);

                    // An empty or null procedure is sent as DBNull.Value, while category goes to
                    // MakeInParam unchanged.
                    object oProcedure = DBNull.Value;
                    
                    //when optional value is provided
                    if (!string.IsNullOrEmpty(procedure)) oProcedure = procedure; //force it to replace the null

                    parameters[5] = MesaDAL.MakeInParam("@procedure", System.Data.SqlDbType.NVarChar, 255, oProcedure);
                    // Nothing from the configuration through this stored procedure call reaches
                    // the caller, because the catch below discards every failure.
                    mesaAccess.RunProc("cb_ExceptionLog_AddLog", parameters);
                }
            }
            catch { }
        }

        public static void WriteExagoLogToDatabase(Guid loggedInUserId, Guid logTransactionId, string message, string category = "Info", string stackTrace = "")
        {
            try
            {
                CbExagoLogEntryTable logEntryTable = new CbExagoLogEntryTable();
                // The row is stamped with UTC time, and this one-row table goes through the same
                // table-valued path as a prebuilt batch.
                logEntryTable.Add(DateTime.UtcNow, logTransactionId, loggedInUserId, message, category, stackTrace);
                WriteExagoLogToDatabase(logEntryTable);
            }
            catch (Exception ex)
            {
                string errMsg = string.Format("Failed entry for ExagoLog. Category: {0}, Message: {1}", category, message);
                if (!string.IsNullOrEmpty(stackTrace))
                    errMsg = string.Format("{0}, StackTrace: {1}", errMsg, stackTrace);

                // The original failure becomes InnerException, but WriteToDatabase stores only the
                // wrapper's Message and StackTrace. A wrapper that is never thrown has no stack
                // trace, so the row holds errMsg.
                Exception newEx = new Exception(errMsg, ex);
                WriteToDatabase(newEx, loggedInUserId, sourceProgram: "Endpoint");
            }
        }

        public static void WriteExagoLogToDatabase(Guid loggedInUserId, CbExagoLogEntryTable logEntryTable)
        {
            try
            {
                WriteExagoLogToDatabase(logEntryTable);
            }
            catch (Exception ex)
            {
                // Failures from the table-valued write are stored under the given user with only
                // their message and stack trace.
                WriteToDatabase(ex, loggedInUserId, sourceProgram: "Endpoint");
            }
        }

        private static void WriteExagoLogFromException(Guid loggedInUserId, Guid logTransactionId, Exception ex)
        {
            string msg, stackTrace;
            // An exception that was never thrown has no stack trace, so its ToString() text is
            // used instead.
            string curExStackTrace = !string.IsNullOrEmpty(ex.StackTrace) ? ex.StackTrace : ex.ToString();

            // Only one inner level is read. For outer "Load failed" with inner "Timeout", the
            // message is "Current exception: Load failed; Inner exception: Timeout". The stack
            // traces are joined the same way only when the inner one is present.
            if (ex.InnerException != null)
            {
                msg = string.Format("Current exception: {0}; Inner exception: {1}", ex.Message, ex.InnerException.Message);

                if (string.IsNullOrEmpty(ex.InnerException.StackTrace))
                {
                    stackTrace = curExStackTrace;
                }
                else
                {
                    stackTrace = string.Format("Current exception: {0}; Inner exception: {1}", curExStackTrace, ex.InnerException.StackTrace);
                }
            }
            else
            {
                msg = ex.Message;
                stackTrace = curExStackTrace;
            }

            // Always written with category "Error". That overload catches its own write failures
            // and sends them to the exception log.
            WriteExagoLogToDatabase(loggedInUserId, logTransactionId, msg, "Error", stackTrace);
        }

        private static void WriteExagoLogToDatabase(CbExagoLogEntryTable logEntryTable)
        {
            // No handler here: configuration, connection or stored procedure failures propagate to
            // the public overloads, which catch them.
            ServerConfigurationConfig serverConfig = new ServerConfigurationConfig(true);

            using (MesaDAL mesaAccess = new MesaDAL() { ConnectionString = serverConfig.Config.GetConnectionString() })
            {
                SqlParameter[] parameters = new SqlParameter[1];
                parameters[0] = MesaDAL.MakeInParam("@logEntryTable", logEntryTable);
                mesaAccess.RunProc("cb_Exago_AddLogEntry", parameters);
            }
        }

        /// <summary>
        /// Stores a prebill approval exception in the database for diagnostic purposes.
        /// </summary>
        /// <param name="ex">The exception to save.</param>
        public static void WritePrebillApprovalLogToDatabase(Exception ex, Guid userId, string title, DateTime? startDate = null, DateTime? endDate = null)
        {
            // Unlike WriteToDatabase, this method and the login and aged-AR writers catch nothing,
            // so configuration, connection or procedure failures reach the caller. The ex argument
            // must be non-null because its Message and StackTrace are read.
            ServerConfigurationConfig serverConfig = new ServerConfigurationConfig(true);

            using (MesaDAL mesaAccess = new MesaDAL() { ConnectionString = serverConfig.Config.GetConnectionString() })
            {
                SqlParameter[] parameters = new SqlParameter[6];
                parameters[0] = MesaDAL.MakeInParam("@userId", System.Data.SqlDbType.UniqueIdentifier, 0, userId);
                parameters[1] = MesaDAL.MakeInParam("@startDate", System.Data.SqlDbType.DateTime, 0, startDate);
                parameters[2] = MesaDAL.MakeInParam("@endDate", System.Data.SqlDbType.DateTime, 0, endDate);
                parameters[3] = MesaDAL.MakeInParam("@title", System.Data.SqlDbType.NVarChar, 0, title);
                parameters[4] = MesaDAL.MakeInParam("@mainExceptionMessage", System.Data.SqlDbType.NVarChar, 4000, ex.Message);
                parameters[5] = MesaDAL.MakeInParam("@stackTrace", System.Data.SqlDbType.NVarChar, 0, ex.StackTrace);

                mesaAccess.RunProc("cb_PrebillApprovalLog_AddLog", parameters);
            }
        }

        public static void WriteLoginLogToDatabase(Exception ex, Guid identityid, string username, Guid userId, string note)
        {
            // Stores only the exception message, not its stack trace, and ex must be non-null.
            ServerConfigurationConfig serverConfig = new ServerConfigurationConfig(true);
        
            using (MesaDAL mesaAccess = new MesaDAL() { ConnectionString = serverConfig.Config.GetConnectionString() })
            {
                SqlParameter[] parameters = new SqlParameter[5];
                parameters[0] = MesaDAL.MakeInParam("@identityid", System.Data.SqlDbType.UniqueIdentifier, 0, identityid);
                parameters[1] = MesaDAL.MakeInParam("@username", System.Data.SqlDbType.NVarChar, 4000, username);
                parameters[2] = MesaDAL.MakeInParam("@userid", System.Data.SqlDbType.UniqueIdentifier, 0, userId);
                parameters[3] = MesaDAL.MakeInParam("@note", System.Data.SqlDbType.NVarChar, 0, note);
                parameters[4] = MesaDAL.MakeInParam("@exceptionMessage", System.Data.SqlDbType.NVarChar, 0, ex.Message);
                mesaAccess.RunProc("cb_LoginLog_AddLog", parameters);
            }
        }

        public static void WriteAgedARReportLogToDatabase(Guid userId, Guid identityid, string viewMode, string configColumn, Guid uniqueId, string name, string note)
        {
            // No exception is involved; the seven arguments go straight to the stored procedure's
            // parameters.
            ServerConfigurationConfig serverConfig = new ServerConfigurationConfig(true);

            using (MesaDAL mesaAccess = new MesaDAL() { ConnectionString = serverConfig.Config.GetConnectionString() })
            {
                SqlParameter[] parameters = new SqlParameter[7];
                parameters[0] = MesaDAL.MakeInParam("@userid", System.Data.SqlDbType.UniqueIdentifier, 0, userId);
                parameters[1] = MesaDAL.MakeInParam("@identityid", System.Data.SqlDbType.UniqueIdentifier, 0, identityid);
                parameters[2] = MesaDAL.MakeInParam("@viewmode", System.Data.SqlDbType.NVarChar, 4000, viewMode);
                parameters[3] = MesaDAL.MakeInParam("@configColumn", System.Data.SqlDbType.NVarChar, 4000, configColumn);
                parameters[4] = MesaDAL.MakeInParam("@uniqueid", System.Data.SqlDbType.UniqueIdentifier, 0, uniqueId);
                parameters[5] = MesaDAL.MakeInParam("@name", System.Data.SqlDbType.NVarChar, 4000, name);
                parameters[6] = MesaDAL.MakeInParam("@note", System.Data.SqlDbType.NVarChar, 0, note);
                mesaAccess.RunProc("cb_AgedARReportLog_AddLog", parameters);
            }
        }
    }
}
