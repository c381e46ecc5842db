using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace MesaApi
{
    /// <summary>
    /// Exception entry point of the API and the add-in: every overload writes the exception with
    /// its source to the trace log, shows it when asked to, and rethrows it when asked to.
    /// </summary>
    public class AddinExceptionHandler
    {
        const string Caption = "Torlaro";

        /// <summary>
        /// Logs the exception; returns whether the caller should rethrow it (never: it has been handled).
        /// </summary>
        public static bool HandleException(Exception ex, Guid userId = default(Guid), string source = null, string detail = null,
            string procName = null, string moduleName = null, string methodName = null, string logId = null)
        {
            Handle(null, ex, false, false, userId, source ?? procName ?? moduleName ?? methodName, detail ?? logId);
            return false;
        }

        /// <summary>
        /// The flag is the callers' "mute UI" / "external needs to be logged": the exception is logged
        /// and never shown or rethrown here (callers show their own message after the call).
        /// </summary>
        public static void HandleException(Exception ex, bool muteUI, Guid userId = default(Guid), string source = null, string detail = null,
            string moduleName = null, string methodName = null, string logId = null)
        {
            Handle(null, ex, false, false, userId, source ?? moduleName ?? methodName, detail ?? logId);
        }

        public static void HandleException(Exception ex, bool rethrow, bool showError, Guid userId, string source = null, string detail = null)
        {
            Handle(null, ex, rethrow, showError, userId, source, detail);
        }

        public static void HandleException(string message, Guid userId = default(Guid), string source = null, string detail = null,
            string methodName = null, string logId = null)
        {
            // An empty message logs nothing.
            if (!string.IsNullOrEmpty(message))
            {
                Handle(null, new Exception(message), false, false, userId, source ?? methodName, detail ?? logId);
            }
        }

        public static void HandleException(string message, Exception ex, Guid userId = default(Guid), string source = null, string detail = null,
            string methodName = null, string logId = null)
        {
            Handle(message, ex, false, false, userId, source ?? methodName, detail ?? logId);
        }

        public static void HandleException(string message, Exception ex, bool rethrow, bool showError = false, Guid userId = default(Guid),
            string source = null, string methodName = null, string logId = null)
        {
            Handle(message, ex, rethrow, showError, userId, source ?? methodName, logId);
        }

        private static void Handle(string message, Exception ex, bool rethrow, bool showError, Guid userId, string source, string detail)
        {
            // Thread aborts are neither logged, shown nor rethrown.
            if (ex == null || ex is ThreadAbortException)
            {
                return;
            }

            StringBuilder log = new StringBuilder();
            log.AppendFormat("{0:u} {1}", DateTime.Now, string.IsNullOrEmpty(source) ? "(unknown source)" : source);
            if (userId != Guid.Empty)
            {
                log.AppendFormat(" user {0}", userId);
            }
            if (!string.IsNullOrEmpty(detail))
            {
                log.AppendFormat(" [{0}]", detail);
            }
            if (!string.IsNullOrEmpty(message))
            {
                log.AppendFormat(": {0}", message);
            }
            log.AppendLine();
            log.Append(ex.ToString());
            Trace.WriteLine(log.ToString());

            if (showError)
            {
                string text = string.IsNullOrEmpty(message) ? ex.Message : FormatErrorMsg(message, ex.Message);
                ShowErrMsg(text);
            }

            if (rethrow)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The error text, followed by the reason on its own paragraph when one is given.
        /// </summary>
        public static string FormatErrorMsg(string error, string reason = null)
        {
            if (string.IsNullOrEmpty(reason))
            {
                return error;
            }
            return string.Format("{0}{1}{1}Reason: {2}", error, Environment.NewLine, reason);
        }

        public static void ShowErrMsg(string msg)
        {
            MessageBox.Show(msg, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowFormatedErrMsg(string error, string reason = null)
        {
            ShowErrMsg(FormatErrorMsg(error, reason));
        }
    }
}

namespace Mesa
{
    public partial class MesaApi
    {
        /// <summary>
        /// Inside namespace Mesa the name MesaApi means this class, so callers there reach the
        /// handler as MesaApi.AddinExceptionHandler.
        /// </summary>
        public class AddinExceptionHandler : global::MesaApi.AddinExceptionHandler
        {
        }
    }
}
