/*
 * Connects Outlook mail items to the server: it signs the user in, keeps an exclude list of
 * addresses, and moves messages through an offline folder on their way to upload. Login runs
 * PerformLogin on a background worker behind a modal progress form; on success it loads the
 * exclude list, creates the FileUploader and flushes the offline folder. QueueMessageForUpload
 * derives a numeric id per message and writes an XML description plus an .msg copy, named by that
 * id, into the offline folder or a per-upload subfolder. UploadCrmMessage sends one such file,
 * links it, writes custom user properties back onto the Outlook item and deletes the local copy.
 * The MesaConfiguration, the AddinWorker session and the exclude hashtable kept on the
 * configuration are shared by nearly every method.
 */
using Torlaro;
using ZenreZo.Models;
using CBModel;
using Models;
using CBRequestResponse;
using Domain;
using GotDotNet.XPath;
using Microsoft.Office.Interop.Outlook;
using Mesa;
using Mesa.Config;
using MesaUtilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace DormeNo
{
    /// <summary>
    /// Connects the Outlook add-in to the Torlaro server.
    /// </summary>
    [ComVisible(false)]
    public partial class MesaHelper
    {
        #region Constants
        /// <summary>
        /// User-facing error texts. ErrorAddInNotEnabled is what LookupContacts and
        /// QueueMessageForUpload throw, and ErrorInvalidConfigurationObject is what
        /// GetStandardErrors returns for a null configuration.
        /// </summary>
        public static readonly string ErrorInvalidMesaWorkerOrNotLoggedIn = "Invalid Torlaro add-in helper object or a current user is not logged in.";
        public static readonly string ErrorInvalidOutlookInstance = "The Outlook instance was not set.  Unable to perform work.";
        public static readonly string ErrorInvalidConfigurationObject = "Invalid configuration object.  Unable to perform work.";
        public static readonly string ErrorAddInNotEnabled = "Torlaro add-in is not enabled.\n\nIf you want to enable it, go to CB Properties, select the 'Enable add-in' option and press Apply.";
        public static readonly string ErrorCannotLogInAddInNotEnabled = "Torlaro add-in is not enabled.\n\nSelect the 'Enable add-in' option and press Apply.";

        /// <summary>
        /// File extensions in the offline folder. QueueMessageForUpload writes id + .m16_offline
        /// and id + .msg. CreateMarkForDeletionFile writes id + .m16_delete.
        /// RemoveMessageFileWithId deletes id + .m16 or id + .m16_offline.
        /// </summary>
        public const string EmailMSGExtension = ".msg";
        public const string EmailOffLineExtension = ".m16_offline";
        public const string EmailDeleteExtension = ".m16_delete";
        public const string EmailExtension = ".m16";
        /// <summary>
        /// RenameFileAfterFailedUpload moves a file that cannot be uploaded into a subfolder with
        /// this name, next to the file.
        /// </summary>
        private const string FailedUploadExtension = ".bad";
        private const string FailedUploadDirectorName = "Failed";
        /// <summary>
        /// Placeholder texts written into the Contact user property. SetContactName treats
        /// EmailOfflineText as replaceable even when overwriting is not forced.
        /// </summary>
        private const string EmailRelatedText = "(related)";
        private const string EmailOfflineText = "(processing)";
        private const string EmailUploadFailed = "(upload failed)";
        #endregion

        #region Fields
        /// <summary>
        /// Assigned only in SetUpConfiguration and may be null, which is why GetStandardErrors,
        /// GetExcludeList, CreateCustomFields and the upload methods test it before use.
        /// </summary>
        private MesaConfiguration currentConfiguration = null;
        /// <summary>
        /// Shared request-manager singleton, used directly for finalizing uploads, reading field
        /// values, server registry values, object type lists and the navigation bar.
        /// </summary>
        private CBRestRequestManager _requestManager;

        /// <summary>
        /// Holds the session state (LoggedIn, credentials, server, SSO profile). The public field
        /// and the Worker property expose the same object.
        /// </summary>
        public AddinWorker _worker;
        /// <summary>
        /// Created in PerformLogin only after the session is established, and stopped and set to
        /// null in Logout. UploadQueuedMessages calls it only when the worker reports LoggedIn.
        /// </summary>
        private FileUploader _fileUploader;

        /// <summary>
        /// Holds Missing.Value, which CreateCustomFields passes for the optional arguments of
        /// UserProperties.Add.
        /// </summary>
        private object omissing;


        /// <summary>
        /// Filled by SetBillableType after a successful login. It stays null when the server lists
        /// no billable object type, and in that case GetLinkedObjectList returns nothing.
        /// </summary>
        private SchemaObject _BillableType;
        private bool shuttingDown;
        #endregion

        #region Properties
        public AddinWorker Worker
        {
            get
            {
                return _worker;
            }
        }

        public SchemaObject BillableType
        {
            get
            {
                return _BillableType;
            }
        }
        #endregion

        /// <summary>
        /// The constructor for the helper object
        /// </summary>
        /// <param name="currentConfiguration"></param>
        public MesaHelper(MesaConfiguration currentConfiguration, ThisAddIn outlookApp)
        {
            _requestManager = MesaApi.OutlookRequestManager.Instance;
            // The worker must exist before SetUpConfiguration runs, because that method copies the
            // saved connection settings straight into it.
            _worker = new AddinWorker(outlookApp, currentConfiguration);
            SetUpConfiguration(currentConfiguration);
        }

        #region Methods
        #region Login Methods
        /// <summary>
        /// Runs on the BackgroundWorker thread started by Login. It reports failure only by setting
        /// _logginError, which Login reads after the progress dialog closes. An early return that
        /// leaves _logginError empty means the attempt was simply skipped.
        /// </summary>
        private void PerformLogin(object sender, DoWorkEventArgs e)
        {
            try
            {
                bool autoLogin = MesaUtilsBase.ParseBoolean(e.Argument);
                // Assigning here also clears any message left by an earlier attempt, so a stale
                // error is never returned. A non-empty value means a missing configuration, or
                // Work Offline combined with an enabled add-in.
                _logginError = GetStandardErrors();
                if (!string.IsNullOrEmpty(_logginError))
                {
                    return;
                }

                // A disabled add-in returns with no error text. Login then returns an empty
                // string, and only the LoggedIn check keeps SetBillableType from running.
                if (!currentConfiguration.EnabledAddIn)
                {
                    return;
                }

                Cursor.Current = Cursors.WaitCursor;
                string message = string.Empty;

                // Asks the configured server whether it uses single sign-on. This decides below
                // whether a saved username and password are required at all.
                bool isAuth0Login = _worker.MesaApiUi.GetIsSSOLoginEnabled(out message, currentConfiguration.ConnectionAvailableServer);

                if (currentConfiguration.hshTblExcludeList != null)
                {
                    currentConfiguration.hshTblExcludeList.Clear();
                }

                if (currentConfiguration.hshTblExcludeList != null)
                {
                    currentConfiguration.hshTblExcludeList.Clear();
                }

                // Without a server name nothing can be contacted, so the attempt stops here with
                // an explanatory message.
                if (currentConfiguration.ConnectionAvailableServer.Length <= 0)
                {
                    _logginError = "The Torlaro Outlook Add-in connection was not possible at this time.  Check to see if it is configured to identify the Torlaro server it needs to connect into.  Configure your Torlaro Client to connect to your server first, then use the Outlook CB Properties to set the server you need to connect into from the Outlook Application.";
                    return;
                }

                // Only the legacy path needs stored credentials. An SSO login relies on the saved
                // user profile instead.
                if (!isAuth0Login)
                {
                    if (string.IsNullOrEmpty(currentConfiguration.ConnectionLoginName))
                    {
                        _logginError = "Please provide username to login";
                        return;
                    }

                    if (string.IsNullOrEmpty(currentConfiguration.ConnectionLoginPwd))
                    {
                        _logginError = "Please provide password to login";
                        return;
                    }
                }

                // For SSO the name and password are blanked, so the worker logs in with
                // SSOUserProfile alone.
                _worker.LoginName = isAuth0Login ? string.Empty : currentConfiguration.ConnectionLoginName;
                _worker.LoginPwd = isAuth0Login ? string.Empty : currentConfiguration.ConnectionLoginPwd;
                _worker.Server = currentConfiguration.ConnectionAvailableServer;

                _worker.SSOUserProfile = currentConfiguration.ConnectionSSOUserProfile;
                _worker.Login(autoLogin, isAuth0Login);

                // The worker's own Login does not return a result here; success is read from
                // LoggedIn. The settings, exclude list and uploader are touched only once the
                // session exists.
                if (!LoggedIn())
                {
                    return;
                }

                currentConfiguration.SaveSettings();
                // create our exclude list
                GetExcludeList();

                // A fresh FileUploader is bound to the current offline path. Passing Guid.Empty
                // then uploads whatever was queued in the root offline folder while the user was
                // signed out or offline.
                _fileUploader = new FileUploader(this, currentConfiguration.OfflineMailPath);
                //Upload any messages that have been queued in the offline directory
                UploadQueuedMessages(Guid.Empty);

                // A successful login turns automatic attaching back on.
                currentConfiguration.AutoAttachDisabled = false;
            }
            catch (Exception ex)
            {
                // The exception text becomes the return value of Login, so the caller can show it.
                _logginError = ex.Message;
                MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, string.Format("{0} {1}", nameof(MesaHelper), nameof(PerformLogin)));
            }
        }

        /// <summary>
        /// Closes the progress form once PerformLogin has finished. The extra Shown handler closes
        /// the form again as soon as it is displayed, so the modal dialog cannot stay open if this
        /// ran before ShowDialog had shown it.
        /// </summary>
        private void OnLoginCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_loggingProgress != null)
            {
                _loggingProgress.Shown += (loggingSender, loggingEventArgs) =>
                {
                    _loggingProgress.Close();
                };

                _loggingProgress.Close();
            }
        }

        /// <summary>
        /// These two fields are written on the background thread and read on the calling thread
        /// after ShowDialog returns.
        /// </summary>
        private LoggingProgress _loggingProgress;
        private string _logginError;
        /// <summary>
        /// Blocks the caller: ShowDialog does not return until OnLoginCompleted closes the form, so
        /// _logginError is read only after PerformLogin has finished. The return value is an empty
        /// string on success or skip, otherwise the error text.
        /// </summary>
        public string Login(bool autoLogin)
        {
           _loggingProgress = new LoggingProgress();
            var task = new BackgroundWorker();
            task.DoWork += this.PerformLogin;
            task.RunWorkerCompleted += this.OnLoginCompleted;
            task.RunWorkerAsync(autoLogin);

            _loggingProgress.ShowDialog();

            // The billable type is fetched only for a real session, because it needs the server's
            // navigation bar.
            if (string.IsNullOrEmpty(this._logginError) && LoggedIn())
            {
                SetBillableType();
            }

            return _logginError;
        }

        /// <summary>
        /// A public method to force a login dialog on the user
        /// </summary>
        /// <param name="userCancel"></param>
        /// <returns>true</returns>
        public bool PromptLogin(out bool userCancel)
        {
            userCancel = false;
            // Offline or disabled returns false with userCancel still false, so callers can tell
            // this case apart from a user cancelling the form.
            if (this.currentConfiguration.WorkOffline || !this.currentConfiguration.EnabledAddIn)
            {
                return false;
            }

            var message = string.Empty;
            // The SSO check uses the saved server, so the form shown first depends on the last
            // server used.
            var isAuth0Login = _worker.MesaApiUi.GetIsSSOLoginEnabled(out message, currentConfiguration.ConnectionAvailableServer);
            if (isAuth0Login)
            {
                return this.PromptAuth0Login(out userCancel);
            }
            else
            {
                return this.PromptLegacyLogin(out userCancel);
            }
        }

        /// <summary>
        /// Shows the username/password form. It either switches to the SSO form, performs an SSO
        /// login if the chosen server needs one, or saves the credentials and runs Login.
        /// </summary>
        private bool PromptLegacyLogin(out bool userCancel, string serverToUse = "")
        {
            userCancel = false;
            if (this.currentConfiguration.WorkOffline || !this.currentConfiguration.EnabledAddIn)
            {
                return false;
            }

            Assembly thisExecutingAssembly = Assembly.GetExecutingAssembly();
            LoginForm lf = new LoginForm(_worker.MesaApiUi);
            lf.ListAvailableServers();
            // A server passed in from the SSO form takes precedence over the saved one, so
            // switching forms keeps the user's choice.
            lf.AvailableServer = !string.IsNullOrEmpty(serverToUse) ? serverToUse : this.currentConfiguration.ConnectionAvailableServer;
            // Shown as the assembly version followed by the assembly file's last write time.
            lf.VersionInfo = string.Format("{0} - {1}", thisExecutingAssembly.GetName().Version.ToString(), System.IO.File.GetLastWriteTime(thisExecutingAssembly.Location));
            lf.SavePassword = this.currentConfiguration.SavePasswordAfterLogin;
            if (this.currentConfiguration.ConnectionLoginName != null)
            {
                lf.UserName = this.currentConfiguration.ConnectionLoginName;
            }
            if (this.currentConfiguration.ConnectionLoginPwd != null)
            {
                lf.UserPassword = this.currentConfiguration.ConnectionLoginPwd;
            }
            DialogResult loginResult = lf.ShowDialog();
            var isAuth0Login = false;
            
            // The switch request is honored before the dialog result is examined, so leaving the
            // form this way opens the SSO form instead of counting as a cancel.
            if (lf.ShowOtherLoginForm)
            {  // Display Auth0 login form
                return this.PromptAuth0Login(out userCancel, lf.AvailableServer);
            }

            var message = string.Empty;
            // The server chosen in the form may differ from the saved one, so SSO support is
            // checked again for the chosen server.
            isAuth0Login = _worker.MesaApiUi.GetIsSSOLoginEnabled(out message, lf.AvailableServer);

            //User clicked Cancel
            if (loginResult != DialogResult.OK)
            {
                userCancel = true;
                return false;
            }

            if (isAuth0Login)
            {
                // A server that turned out to need SSO goes straight to PerformAuth0Login without
                // prompting again.
                return this.PerformAuth0Login(lf.AvailableServer);
            }

            var username = lf.UserName;
            var password = lf.UserPassword;
            var server = lf.AvailableServer;
            var savePassword = lf.SavePassword;
            // The configuration is updated before Login because PerformLogin reads the name,
            // password and server from currentConfiguration, not from the form.
            currentConfiguration.ConnectionLoginName = username;
            currentConfiguration.ConnectionLoginPwd = password;
            currentConfiguration.ConnectionAvailableServer = server;
            currentConfiguration.SavePasswordAfterLogin = savePassword;

            // The returned server info is kept so the entry can be removed again if the login
            // below fails.
            CbServerInfo newServerInfo = ClientConfig.UpdateConfiguration(server, username, password, savePassword);
            // The server used from here on is the one ClientConfig reports as last used, not
            // necessarily the exact text typed in the form.
            currentConfiguration.ConnectionAvailableServer = ClientConfig.Instance.LastOutlookServer;

            // Now we just call 'Login' again to attempt to login
            var logginSuccessMessage = this.Login(false);
            // Success needs both an empty message and a live session, because Login can return
            // empty without logging in (for example when the add-in is disabled).
            if (string.IsNullOrEmpty(logginSuccessMessage) && LoggedIn())
            {
                // Successfully logged in! Save the next config.
                ClientConfig.Instance.Save();
                return true;
            }

            // Covers the case where Login returned no text but no session exists, so the user
            // still sees a reason.
            if (string.IsNullOrEmpty(logginSuccessMessage))
            {
                logginSuccessMessage = "Unable to login";
            }

            // Revert the changes if the login failed
            if (newServerInfo != null)
            {
                ClientConfig.RemoveServerFromConfiguration(newServerInfo);
            }

            MesaApi.AddinExceptionHandler.ShowErrMsg(logginSuccessMessage);
            return false;
        }

        /// <summary>
        /// Shows the server picker for SSO. Then it either hands off to the username/password form
        /// or runs PerformAuth0Login for the chosen server.
        /// </summary>
        private bool PromptAuth0Login(out bool userCancel, string serverToUse = "")
        {
            userCancel = false;
            if (this.currentConfiguration.WorkOffline || !this.currentConfiguration.EnabledAddIn)
            {
                return false;
            }

            var thisExecutingAssembly = Assembly.GetExecutingAssembly();
            var pickServerForm = new PickServerForm(_worker.MesaApiUi);
            pickServerForm.ListAvailableServers();
            pickServerForm.AvailableServer = !string.IsNullOrEmpty(serverToUse) ? serverToUse : this.currentConfiguration.ConnectionAvailableServer;
            pickServerForm.VersionInfo = string.Format("{0} - {1}", thisExecutingAssembly.GetName().Version.ToString(), System.IO.File.GetLastWriteTime(thisExecutingAssembly.Location));

            DialogResult loginResult = pickServerForm.ShowDialog();
            // Despite its name, a true value here means "hand off to PromptLegacyLogin": either
            // the user asked for the other form, or the chosen server does not report SSO support.
            var isAuth0Login = false;
            if (pickServerForm.ShowOtherLoginForm)
            {
                isAuth0Login = true;
            }
            else
            {
                var message = string.Empty;
                isAuth0Login = !_worker.MesaApiUi.GetIsSSOLoginEnabled(out message, pickServerForm.AvailableServer);
            }

            // The hand-off is checked before the dialog result, so a server without SSO leads to
            // the password form even if this dialog was cancelled.
            if (isAuth0Login)
            {
                return this.PromptLegacyLogin(out userCancel, pickServerForm.AvailableServer);
            }

            //User clicked Cancel
            if (loginResult != DialogResult.OK)
            {
                userCancel = true;
                return false;
            }

            return this.PerformAuth0Login(pickServerForm.AvailableServer);
        }

        /// <summary>
        /// Runs the interactive SSO sign-in against availableServer. The profile is stored and the
        /// client configuration updated whether or not it succeeds; the configuration is saved on
        /// success and the new server entry removed on failure.
        /// </summary>
        private bool PerformAuth0Login(string availableServer)
        {
            this.currentConfiguration.ConnectionAvailableServer = availableServer;

            var authFailureReason = string.Empty;
            var userProfile = _worker.MesaApiUi.Auth0Login(true, availableServer, out authFailureReason);

            // The profile is stored even on failure, so the next PerformLogin uses whatever
            // profile this attempt produced.
            this.currentConfiguration.ConnectionSSOUserProfile = userProfile;
            var newServerInfo = ClientConfig.UpdateConfiguration(availableServer, userProfile);
            this.currentConfiguration.ConnectionAvailableServer = ClientConfig.Instance.LastOutlookServer;

            // Success is decided only by an empty failure reason; the worker's LoggedIn state is
            // not checked here.
            if (string.IsNullOrEmpty(authFailureReason))
            {
                // Successfully logged in! Save the next config.
                ClientConfig.Instance.Save();
                return true;
            }

            // Revert the changes if the login failed
            if (newServerInfo != null)
            {
                ClientConfig.RemoveServerFromConfiguration(newServerInfo);
            }

            // Failure reasons starting with "UserCancel" are not shown, so closing the sign-in
            // window produces no error dialog.
            if (!authFailureReason.StartsWith("UserCancel"))
            {
                MesaApi.AddinExceptionHandler.ShowErrMsg(authFailureReason);
            }

            return false;
        }

        /// <summary>
        /// This method is called from the Constructor.  It copies the saved connection settings to the worker.
        /// </summary>
        /// <param name="currentConfiguration"></param>
        private void SetUpConfiguration(MesaConfiguration currentConfiguration)
        {
            // Missing.Value is set up here because CreateCustomFields passes it for optional COM
            // parameters.
            omissing = System.Reflection.Missing.Value;
            this.currentConfiguration = currentConfiguration;
            // With a null configuration the worker keeps its defaults, and every method that
            // checks currentConfiguration will stop early.
            if (currentConfiguration != null)
            {
                // Don't attempt a login here anymore. login press the login button instead
                // We don't want to keep the login screen from appearing every time we restart (CBSS52-2458 02/13/2024)
                _worker.LoginName = currentConfiguration.ConnectionLoginName;
                _worker.LoginPwd = currentConfiguration.ConnectionLoginPwd;
                _worker.Server = currentConfiguration.ConnectionAvailableServer;

                _worker.SSOUserProfile = currentConfiguration.ConnectionSSOUserProfile;
            }
        }

        /// <summary>
        /// Reads the worker's flag directly; nothing here checks the server again.
        /// </summary>
        public bool LoggedIn()
        {
            return _worker.LoggedIn;
        }

        /// <summary>
        /// Logout the current Mesa user
        /// </summary>
        public void Logout(bool? doSSOLogout = null)
        {
            // Stopping and dropping the uploader ties its lifetime to a session. Another
            // PerformLogin creates a new one.
            _worker.Logout(doSSOLogout);
            if (_fileUploader != null)
            {
                _fileUploader.Stop();
                _fileUploader = null;
            }
        }

        public bool GetIsSSOLoginEnabled(string server)
        {
            // Unlike the MesaApiUi calls elsewhere, this goes through the worker and returns no
            // message text.
            return _worker.GetIsSSOLoginEnabled(server);
        }

#endregion


        /// <summary>
        /// Get any generic errors...
        /// This is used to make sure all the rules are followed for our method calls, the 'Standard Errors'
        /// </summary>
        /// <returns> a string if there is an error, an empty string otherwise</returns>
        private string GetStandardErrors()
        {
            // The checks are applied in order: a null configuration is reported first; then Work
            // Offline is rejected only when the add-in is enabled. Offline with a disabled add-in
            // passes here and is stopped by PerformLogin's own EnabledAddIn check.
            if (this.currentConfiguration == null)
            {
                return ErrorInvalidConfigurationObject;
            }
            if (currentConfiguration.EnabledAddIn == true && currentConfiguration.WorkOffline == true)
            {
                return "Unable to interact with a server while 'Work Offline' is enabled.";
            }
            return string.Empty;
        }

        #region Exclude List

        /// <summary>
        /// Rebuilds the exclude list on the configuration from the server's XML. When the add-in is
        /// disabled or the configuration is null it returns without touching the existing list.
        /// </summary>
        public void GetExcludeList()
        {
            if (this.currentConfiguration == null || !this.currentConfiguration.EnabledAddIn)
            {
                return;
            }

            // The table is replaced before the login check, so when no one is logged in the list
            // ends up empty rather than keeping old entries.
            this.currentConfiguration.hshTblExcludeList = new Hashtable(20);
            if (LoggedIn())
            {
                string strExcludeListXml = string.Empty;
                strExcludeListXml = _worker.GetExcludeList();
                // Replies of ten characters or fewer are treated as containing no excludes, and
                // the XML is not parsed.
                if (strExcludeListXml.Length > 10)
                {
                    XmlNodeList xmlExcludes;

                    XmlAttribute attr = null;
                    string strDesc = string.Empty;
                    string strEmail = string.Empty;
                    ExcludeItem excl = null;

                    XmlDocument xdoc = new XmlDocument();

                    xdoc.LoadXml(strExcludeListXml);
                    // Each exclude element supplies optional desc and email attributes; a missing
                    // attribute yields an empty string.
                    xmlExcludes = xdoc.SelectNodes("//excludes/exclude");
                    for (int ne = 0; ne < xmlExcludes.Count; ne++)
                    {
                        strDesc = string.Empty;
                        strEmail = string.Empty;

                        attr = xmlExcludes[ne].Attributes["desc"];
                        if (attr != null)
                        {
                            strDesc = attr.InnerText;
                        }

                        attr = xmlExcludes[ne].Attributes["email"];
                        if (attr != null)
                        {
                            strEmail = attr.InnerText;
                        }

                        // Entries without an email are skipped, and for duplicate emails the first
                        // entry wins. Hashtable keys use the default string comparer, so addresses
                        // differing only in letter case are kept as separate entries.
                        if (strEmail.Length > 0 && !this.currentConfiguration.hshTblExcludeList.ContainsKey(strEmail))
                        {
                            excl = new ExcludeItem(strDesc, strEmail);

                            this.currentConfiguration.hshTblExcludeList.Add(excl.Email, excl);
                        }
                    }
                }
            }
        }

        #endregion

        #region Processing
        public bool ShuttingDown
        {
            get
            {
                return this.shuttingDown;
            }
        }

        public string OfflineMailPath
        {
            get
            {
                return currentConfiguration.OfflineMailPath;
            }
        }

        // Return Value: If a non-empty string is returned, it is an exception string and should be displayed
        // to the end user
        private string GetContactInfo(string emailContactInformation, string emailAddressToFind, ref string contactNames, ref string senderName, ref string contactIds)
        {
            // The return value stays empty on every path; results come back only through the ref
            // parameters. When either input is empty, the ref parameters are left exactly as the
            // caller passed them.
            string retStr = string.Empty;

            //'check the inputs 
            if (emailContactInformation.Length == 0)
            {
                return retStr;
            }

            if (emailAddressToFind.Length == 0)
            {
                return retStr;
            }

            //'Initialize the out variables 
            //'we do natively lookup a list of ids and comma seperated names 
            System.Text.StringBuilder sbContactName = new System.Text.StringBuilder(255);
            System.Text.StringBuilder sbContactId = new System.Text.StringBuilder(255);

            string name = string.Empty;
            string cid = string.Empty;

            // Trailing newlines are stripped so the split does not produce empty final lines.
            while (emailContactInformation.EndsWith("\n"))
            {
                emailContactInformation = emailContactInformation.Remove(emailContactInformation.Length - 1, 1);
            }
            string[] splittedEmailInfo = emailContactInformation.Split('\n');
            if (splittedEmailInfo.Length > 0)
            {
                for (int i = 0; i < splittedEmailInfo.Length; i++)
                {
                    // Each line is tab-separated as address, name, id. Lines with fewer than three
                    // fields are skipped. For example, "a@x\tAnn\t5\nb@x\tBob\t7" searched for a@x
                    // sets senderName to Ann, contactNames to "Ann;Bob" and contactIds to "5;7".
                    string[] splittedItem = splittedEmailInfo[i].Split('\t');
                    // sometimes there is a name_id/contact??? parameter of "%1" which basically indicates that the information
                    // we are looking for was not found.  We are going to ignore it and display nothing 13953.
                    if (splittedItem.Length > 2)
                    {
                        name = splittedItem[1];
                        if (name.Length > 0)
                        {
                            // The match is an exact, case-sensitive comparison with the first
                            // field. With several matches, the last one sets senderName.
                            if (splittedItem[0] == emailAddressToFind)
                            {
                                senderName = name;
                            }

                            if (sbContactName.Length > 0)
                            {
                                sbContactName.Append(";");
                            }
                            sbContactName.Append(name);
                        }

                        cid = splittedItem[2];
                        if (cid.Length > 0)
                        {
                            if (sbContactId.Length > 0)
                            {
                                sbContactId.Append(";");
                            }
                            sbContactId.Append(cid);
                        }
                    }
                }
            }// If empty result then email was not found in CRM

            // Both outputs are always overwritten past the input checks, even with an empty string
            // when no line qualified.
            contactNames = sbContactName.ToString();
            contactIds = sbContactId.ToString();

            return retStr;
        }

        #endregion

        #region Exclude List

        public void SaveExcludeList(string settings)
        {
            _worker.SaveExcludeList(settings);
        }

        #endregion

        #region FIndItems
        /// <summary>
        /// Fails loudly rather than returning an empty list when the add-in is disabled. Otherwise
        /// it returns whatever the worker's FindItems gives back.
        /// </summary>
        public List<EmailAddress> LookupContacts()
        {
            if (!this.currentConfiguration.EnabledAddIn)
            {
                //Cannot lookup contacts while add-in is disabled.
                throw new Exception(ErrorAddInNotEnabled);
            }

            return _worker.FindItems();
        }
        #endregion

        #region Process Outlook Items

        public bool VerifyOnline()
        {
            // An automatic login is tried only when auto-login is on, the user is not offline and
            // a server is known. Otherwise a signed-out user gets the form matching the server's
            // SSO setting.
            if (!_worker.LoggedIn && currentConfiguration.AutoLogin && !currentConfiguration.WorkOffline && !string.IsNullOrEmpty(currentConfiguration.ConnectionAvailableServer))
            {
                AttemptLogin();
            }
            else if (!_worker.LoggedIn)
            {
                // This branch also runs when Work Offline is set, but both prompt methods return
                // false immediately in that case, so no form appears.
                var ssoMessage = string.Empty;
                bool isAuth0Login = _worker.MesaApiUi.GetIsSSOLoginEnabled(out ssoMessage, currentConfiguration.ConnectionAvailableServer);
                bool userCancel = false;
                if(isAuth0Login)
                {
                    PromptAuth0Login(out userCancel, currentConfiguration.ConnectionAvailableServer);
                }
                else
                {
                    PromptLegacyLogin(out userCancel);
                }
            }

            // The result is the worker's session state, whatever the prompts returned.
            return _worker.LoggedIn;
        }

        /// <summary>
        /// Attempt to log the user in if needed based on what auth0 is locally cached with. The server they tried to log into by reference
        /// to clientconfig.cbserver[0] if appliccable.
        /// </summary>
        /// <returns></returns>
        public bool AttemptLogin()
        {
            // Tries stored credentials or the cached SSO token first and falls back to the
            // matching login form. It shows a single error if neither works and the user did not
            // cancel.
            var success = false;
            var userCancel = false;

            var authFailureReason = string.Empty;
            // In the SSO branch authFailureReason keeps the text this call wrote unless Login
            // replaces it, so that text is what the final error dialog shows when the prompt path
            // fails.
            var isAuth0Login = _worker.MesaApiUi.GetIsSSOLoginEnabled(out authFailureReason, this.currentConfiguration.ConnectionAvailableServer);
            if (isAuth0Login)
            {
                // With no profile or no access token there is nothing to reuse, so the server
                // picker is shown at once.
                if (this.currentConfiguration.ConnectionSSOUserProfile == null || string.IsNullOrEmpty(this.currentConfiguration.ConnectionSSOUserProfile.AccessToken))
                {
                    // No token to login with; bring up the login form server selection
                    success = this.PromptAuth0Login(out userCancel);
                }
                else
                {
                    // There was a valid auth0 token, try to get connected with it
                    authFailureReason = this.Login(true);
                    // A failed silent login falls back to the interactive form; a success needs no
                    // form at all.
                    if (!string.IsNullOrEmpty(authFailureReason))
                    {
                        // Connection failed with the token, try to/sret up a connection with the user again.
                        success = this.PromptAuth0Login(out userCancel);
                    }
                    else
                    {
                        success = true;  //Logged in.
                    }
                }
            }
            else
            {
                authFailureReason = string.Empty;
                // Both the name and the password must be saved for a silent attempt; with either
                // missing the form is shown.
                if (string.IsNullOrEmpty(this.currentConfiguration.ConnectionLoginName) || string.IsNullOrEmpty(this.currentConfiguration.ConnectionLoginPwd))
                {
                    // No credentials to login with; bring up the login form
                    success = this.PromptLegacyLogin(out userCancel);
                }
                else
                {
                    // There were saved credentials, try to get connected with them
                    authFailureReason = this.Login(true);
                    if (!string.IsNullOrEmpty(authFailureReason))
                    {
                        // Connection failed with the credentials, try to/sret up a connection with the user again.
                        success = this.PromptLegacyLogin(out userCancel);
                    }
                    else
                    {
                        success = true;  //Logged in.
                    }
                }
            }

            // A cancelled form shows no error. Any other failure shows the last failure reason
            // when one exists.
            if (!success && !userCancel)
            {
                if (!string.IsNullOrEmpty(authFailureReason))
                {
                    MesaApi.AddinExceptionHandler.ShowFormatedErrMsg("Unable to login", authFailureReason);
                }
                else
                {
                    MesaApi.AddinExceptionHandler.ShowFormatedErrMsg("Unable to login");
                }
            }

            // The billable type is fetched only when it is missing or has a non-positive id, so
            // repeated calls do not query the server again.
            if (success && LoggedIn())
            {
                if (_BillableType == null || _BillableType.Id <= 0)
                {
                    this.SetBillableType();
                }
            }

            return _worker.LoggedIn;
        }

        /// <summary>
        /// This function is called after an email item has been uploaded, becomes deleted,
        /// or was changed while offline
        /// </summary>
        /// <param name="crmMailId"></param>		
        /// <returns></returns>
        private void RemoveMessageFileWithId(int crmMailId, bool offlineVersion, string logId = null)
        {
            // Deletes id.m16_offline or id.m16 in the offline folder. For example, id 48213 with
            // offlineVersion true removes OfflineMailPath\48213.m16_offline. A missing file is
            // ignored; a failed delete is shown to the user, not thrown.
            string messageFile = string.Empty;
            var fileName = string.Empty;

            string procedure = string.Format("{0} {1}", nameof(MesaHelper), nameof(RemoveMessageFileWithId));

            if (offlineVersion)
            {
                fileName = string.Format("{0}{1}", crmMailId, EmailOffLineExtension);
            }
            else
            {
                fileName = string.Format("{0}{1}", crmMailId, EmailExtension);
            }

            messageFile = System.IO.Path.Combine(currentConfiguration.OfflineMailPath, fileName);
            try
            {
                // The short pause before deleting gives Outlook time to release the file, as the
                // existing note says; without it the delete may fail while the file is still open.
                if (messageFile.Length > 0 && System.IO.File.Exists(messageFile))
                {
                    //Wait here. We need to let Outlook release the file
                    System.Threading.Thread.Sleep(200);

                    if (ClientConfig.Instance.Logging)
                    {
                        string message = "Deleting file at path: " + messageFile + "";
                        MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                    }
                    System.IO.File.Delete(messageFile);
                }
            }
            catch (Exception err)
            {
                ShowErrMsg("Unable to delete an offline email file.\r\n\r\nReason: " + err.Message, logId);
            }
        }

        /// <summary>
        /// Remove delete marker file
        /// </summary>
        /// <param name="crmMailId"></param>
        private void RemoveDeleteMarkerFileWithId(int crmMailId, string procedure = null)
        {
            // Deletes the id.m16_delete marker and, with logging on, records whether there was a
            // file to delete. Errors are shown to the user, not thrown.
            string procedureName = string.Format("{0} {1}", nameof(MesaHelper), nameof(RemoveDeleteMarkerFileWithId));
            try
            {
                // The path is built by plain concatenation, not Path.Combine, so it names a file
                // inside the offline folder only when OfflineMailPath ends with a separator.
                // CreateMarkForDeletionFile builds the same form.
                string messageFile = string.Format("{0}{1}{2}", currentConfiguration.OfflineMailPath, crmMailId, EmailDeleteExtension);
                if (messageFile.Length > 0 && System.IO.File.Exists(messageFile))
                {
                    if (ClientConfig.Instance.Logging)
                    {
                        string message = "Deleting file: " + messageFile;
                        MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedureName, procedure);
                    }
                    System.IO.File.Delete(messageFile);
                }
                else if (ClientConfig.Instance.Logging)
                {
                    string message = string.Format("No file to delete or file does not exist: {0}", messageFile);
                    MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedureName, procedure);
                }
            }
            catch (Exception err)
            {
                ShowErrMsg("Unable to delete an email marker file.\r\n\r\nReason: " + err.Message, procedure);
            }
        }

        #region Custom Field Helpers
        /// <summary>
        /// This function sets the Flag custom field value on an MS email object
        /// </summary>
        /// <param name="mailItem">the Email item</param>
        /// <param name="uniqueId">Value of the Flag custom field</param>
        private void SetFlag(ref MailItem mailItem, int uniqueId, string logId = null)
        {
            try
            {
                // An id of 0 is stored as an empty string, so SetFlag(..., 0) clears the flag. For
                // example, 48213 is stored as "48213".
                var flag = uniqueId.ToString().Trim();
                if (flag == "0")
                {
                    flag = string.Empty;
                }

                OutlookUtils.SetUserProperty(mailItem, OutlookUtils.CBUserProperties.Flag, flag);
            }
            catch (Exception ex)
            {
                string needsToBeLogged = $"{nameof(MesaHelper)} {nameof(SetFlag)}";
                MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, needsToBeLogged, logId);
            }
        }

        /// <summary>
        /// Sets the Contact Name
        /// </summary>
        /// <param name="mailItem">the Email item</param>
        /// <param name="forceOverwrite">Overwrite an existing value</param>
        /// <param name="nameValue">Value of the Contact custom field</param>
        private void SetContactName(ref MailItem mailItem, bool forceOverwrite, string nameValue, string logId = null)
        {
            try
            {
                // Writes the value only when forced, when the field is empty, or when it still
                // holds the "(processing)" placeholder and the new value is something else.
                // Writing "(related)" over "(processing)" succeeds, but writing it over
                // "(excluded)" without force does nothing. Exceptions, including those from a null
                // mailItem, are logged, not thrown.
                string currentName = OutlookUtils.GetUserPropertyString(mailItem, OutlookUtils.CBUserProperties.Contact);
                if (forceOverwrite || currentName.Length == 0 || (currentName == EmailOfflineText && nameValue != EmailOfflineText))
                {
                    OutlookUtils.SetUserProperty(mailItem, OutlookUtils.CBUserProperties.Contact, nameValue);
                }
            }
            catch (Exception ex)
            {
                string needsToBeLogged = $"{nameof(MesaHelper)} {nameof(SetContactName)}";
                MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, needsToBeLogged, logId);
            }
        }

        /// <summary>
        /// Sets the Server Id
        /// </summary>
        /// <param name="mailItem">the Email item</param>
        /// <param name="serverId">Value of the ServerId custom field</param>
        private void SetMesaServerId(ref MailItem mailItem, int serverId, string logId = null)
        {
            try
            {
                OutlookUtils.SetUserProperty(mailItem, OutlookUtils.CBUserProperties.ServerId, serverId);
            }
            catch (Exception ex)
            {
                string needsToBeLogged = $"{nameof(MesaHelper)} {nameof(SetMesaServerId)}";
                MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, needsToBeLogged, logId);
            }
        }

        /// <summary>
        /// This function sets Billed custom field value on an MS email object
        /// </summary>
        /// <param name="mailItem">the Email item</param>
        /// <param name="date">the billed date</param>
        private void SetBilled(ref MailItem mailItem, DateTime? date)
        {
            try
            {
                // Dates are written with ToShortDateString, so the stored text follows the current
                // culture. A null date clears the field to an empty string.
                if (date.HasValue)
                {
                    // Save exchange format
                    OutlookUtils.SetUserProperty(mailItem, OutlookUtils.CBUserProperties.BilledDate, date.Value.ToShortDateString());
                }
                else
                {
                    OutlookUtils.SetUserProperty(mailItem, OutlookUtils.CBUserProperties.BilledDate, "");
                }
            }
            catch (Exception ex)
            {
                string procedure = $"{nameof(MesaHelper)} {nameof(SetBilled)}";
                MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, procedure);
            }
        }

        /// <summary>
        /// This method checks to see if this is an offline file.
        /// Offline means that they do not have an associated email ID and therefore will not show in the
        /// related messages portion of the application.
        /// </summary>
        /// <param name="mailItem"></param>
        /// <param name="uniqueId"></param>
        private void SetCustomFieldsIfOfflineStatus(ref MailItem mailItem, int uniqueId, string procedure = null)
        {
            var fullProcedureName = $"{nameof(MesaHelper)} {nameof(SetCustomFieldsIfOfflineStatus)}";
            try
            {
                // Only items whose ServerId reads 0 (not yet uploaded) are marked. The flag is
                // written as the raw id text, unlike SetFlag, and the contact and server id are
                // reset so the item shows as pending.
                if (OutlookUtils.GetUserPropertyInt(mailItem, OutlookUtils.CBUserProperties.ServerId) == 0)
                {
                    if (ClientConfig.Instance.Logging)
                    {
                        string needsToBeLogged = "Set Custom Offline status START ";
                        MesaApi.AddinExceptionHandler.HandleException(needsToBeLogged, Guid.Empty, fullProcedureName, procedure);
                    }

                    OutlookUtils.SetUserProperty(mailItem, OutlookUtils.CBUserProperties.Flag, uniqueId.ToString());
                    OutlookUtils.SetUserProperty(mailItem, OutlookUtils.CBUserProperties.Contact, string.Empty);
                    OutlookUtils.SetUserProperty(mailItem, OutlookUtils.CBUserProperties.ServerId, 0);


                    if (ClientConfig.Instance.Logging)
                    {
                        string needsToBeLogged = "Set Custom Offline status END ";
                        MesaApi.AddinExceptionHandler.HandleException(needsToBeLogged, Guid.Empty, fullProcedureName, procedure);
                    }
                }
            }
            catch (Exception ex)
            {
                MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, fullProcedureName, procedure);
            }
        }
        #endregion

        #region Custom Field Reader
        /// <summary>
        /// Get the Mesa Flag value of the mail item object
        /// </summary>
        /// <param name="mailItem">the Email item</param>
        /// <param name="mesaFlag">the Mesa Flag value</param>
        /// <returns>true if it succeed, false otherwise</returns>
        private bool GetMesaFlag(MailItem mailItem, ref string mesaFlag)
        {
            bool retVal = false;

            try
            {
                // The value is trimmed, so a flag of spaces counts as absent. On an exception the
                // flag is reset to empty and false is returned.
                mesaFlag = OutlookUtils.GetUserPropertyString(mailItem, OutlookUtils.CBUserProperties.Flag).Trim();

                retVal = !string.IsNullOrEmpty(mesaFlag);
            }
            catch (Exception ex)
            {
                string procedure = $"{nameof(MesaHelper)} {nameof(GetMesaFlag)}";
                MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, procedure);
                retVal = false;
                mesaFlag = string.Empty;
            }
            return retVal;
        }

        /// <summary>
        /// Get the Mesa ServerId value of the mail item object
        /// </summary>
        /// <param name="mailItem">the Email item</param>
        /// <param name="serverId">The internal Mesa ID</param>
        /// <returns>true if it succeed, false otherwise</returns>
        private bool GetMesaServerId(MailItem mailItem, ref int serverId)
        {
            bool retVal = false;

            try
            {
                // True means only that the read did not throw; a stored 0 is still reported as
                // success. On failure serverId keeps the caller's value.
                serverId = OutlookUtils.GetUserPropertyInt(mailItem, OutlookUtils.CBUserProperties.ServerId);
                retVal = true;
            }
            catch (Exception ex)
            {
                string procedure = $"{nameof(MesaHelper)} {nameof(GetMesaServerId)}";
                MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, procedure);
            }
            return retVal;
        }

        /// <summary>
        /// Get the Mesa Contact value of the mail item object
        /// </summary>
        /// <param name="mailItem"></param>
        /// <param name="mesaContact"></param>
        /// <returns></returns>
        private bool GetMesaContact(MailItem mailItem, ref string mesaContact)
        {
            bool retVal = false;

            try
            {
                // As with GetMesaServerId, success means the read did not throw, and an empty
                // contact still returns true.
                mesaContact = OutlookUtils.GetUserPropertyString(mailItem, OutlookUtils.CBUserProperties.Contact);
                retVal = true;
            }
            catch (Exception ex)
            {
                string procedure = $"{nameof(MesaHelper)} {nameof(GetMesaContact)}";
                MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, procedure);
            }
            return retVal;
        }

        #endregion

        #region Error Handling

        /// <summary>
        /// This function is used to show any error messages that
        /// are encountered
        /// </summary>
        /// <param name="msg">Error message to show</param>
        public void ShowErrMsg(string msg, string procedure = null)
        {
            // The generic disconnected error text is replaced with instructions for reconnecting.
            // The message is logged and then shown in the formatted error dialog.
            if (msg == CBResponse.Disconnected.ErrorText)
            {
                msg = "The Torlaro Outlook add-in has lost connection to your Torlaro server.  To re-establish connection, open the Torlaro Properties dialog from Outlook and select the login button.  E-mails will not be attached while you are disconnected.";
            }

            string procName = $"{nameof(MesaHelper)} {nameof(ShowErrMsg)}";
            MesaApi.AddinExceptionHandler.HandleException(msg, Guid.Empty, procName, procedure);
            MesaApi.AddinExceptionHandler.ShowFormatedErrMsg(msg);
        }

        #endregion

        /// <summary>
        /// Get a list of valid (i.e., not in the exclude list) email addresses from the mail items.
        /// </summary>
        /// <returns></returns>
        public List<string> GetValidEmailAddresses(IList<cbMailItem> mails)
        {
            // Collects addresses from every selected mail except those marked AvoidUpload. Each
            // mail is filtered on its own, so an address present in two mails appears twice in the
            // result.
            List<string> validAddresses = new List<string>(mails.Count);
            foreach (cbMailItem mail in mails)
            {
                if (mail != null)
                {
                    BulkItemProcessing bulkItemProcessing = currentConfiguration.GetEmailProcessing(mail.MailItem);
                    if (BulkItemProcessing.AvoidUpload != bulkItemProcessing)
                    {
                        string senderEmailAddress = GetSenderEmailAddress(mail.MailItem, mail.MailDirection);
                        // The sender address is computed first because GetEmailInformation takes
                        // it as an argument rather than reading it from the item.
                        Email emailInfo = _worker.GetEmailInformation(mail.MailItem, mail.MailDirection, bulkItemProcessing, senderEmailAddress);
                        validAddresses.AddRange(GetValidEmailAddresses(emailInfo));
                    }
                }
            }
            return validAddresses;
        }

        private List<string> GetValidEmailAddresses(Email emailInfo)
        {
            // Returns the sender (incoming only) and the recipients that should be attached, minus
            // excluded addresses and the user's own addresses. A null email throws
            // ArgumentException.
            List<string> addresses = new List<string>();

            if (emailInfo == null)
            {
                throw new ArgumentException("Couldn't find email addresses because email information was invalid.", "emailInfo");
            }

            // Doubles as a seen-set: excluded and own addresses are placed in it first, so they
            // are never added to the result. Keys are compared case-sensitively.
            Dictionary<string, bool> addedAddresses = new Dictionary<string, bool>();

            if (this.currentConfiguration.hshTblExcludeList != null)
            {
                // Might as well put the exclude list addresses in first - if they exist, the sender won't be added
                // unless they're not in the exclusion list
                string address = string.Empty;
                IDictionaryEnumerator enumerator = this.currentConfiguration.hshTblExcludeList.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // Since this should be a string that is read to/from the registry, we don't need to protect
                    // against case sensitivity with it
                    address = MesaUtilsBase.ParseString(enumerator.Key);
                    if (!string.IsNullOrEmpty(address))
                    {
                        // Add, not TryAdd, is used here; the exclude table's keys are already
                        // unique and the dictionary starts empty, so this cannot collide.
                        addedAddresses.Add(address, true);  //Add to the exclusions list so we don't get ourselves added as a recipient.
                    }
                }
            }

            // The user's own addresses are pre-seeded so mail to or from oneself never links the
            // user as a contact.
            var userEmailAddresses = _worker.GetUserEmailAddresses();
            if( userEmailAddresses != null)
            {
                EmailAddress ua = null;
                for(int i = 0; i < userEmailAddresses.Count; i++ )
                {
                    ua = userEmailAddresses[i];
                    if (!string.IsNullOrEmpty(ua.Address) && !addedAddresses.ContainsKey(ua.Address))
                    {
                        addedAddresses.Add(ua.Address, true);
                    }
                }
            }

            // Add the sender (for incoming messages)
            if (emailInfo.EMailDirection == EMailDirection.Incoming &&
                !string.IsNullOrEmpty(emailInfo.Sender.Address) && !addedAddresses.ContainsKey(emailInfo.Sender.Address))
            {
                // Incoming messages will always have a sender
                addresses.Add(emailInfo.Sender.Address);
                // Recording the sender here stops them being added a second time if they also
                // appear among the recipients.
                addedAddresses.Add(emailInfo.Sender.Address, true);
            }

            // Get recipient email addresses (that haven't already been excluded)
            EmailRecipient recipient = null;
            // Recipients are filtered by ShouldAttach. For example, an incoming mail from s@x with
            // To me@x and Cc c@x, and incoming CC attaching enabled, yields [s@x, c@x]; To
            // recipients of incoming mail are never attached.
            for (int i = 0; i < emailInfo.Recipients.Count; i++)
            {
                recipient = emailInfo.Recipients[i];
                
                if (!string.IsNullOrEmpty(recipient.Address) && !addedAddresses.ContainsKey(recipient.Address) && this.ShouldAttach(emailInfo.EMailDirection, recipient.Type))
                {
                    addresses.Add(recipient.Address);
                    addedAddresses.Add(recipient.Address, true);
                }
            }

            return addresses;
        }

        /// <summary>
        /// Outgoing To recipients are always attached; outgoing CC and BCC, and incoming CC, follow
        /// their configuration switches. Every other combination, including incoming To and an
        /// unknown direction, returns false.
        /// </summary>
        private bool ShouldAttach(EMailDirection mailDirection, RecipientType recipType)
        {
            if (mailDirection == EMailDirection.Incoming)
            {
                if (recipType == RecipientType.Cc)
                {
                    return this.currentConfiguration.AutoAttachIncomingCC;
                }
            }
            else if (mailDirection == EMailDirection.Outgoing)
            {
                if (recipType == RecipientType.To)
                {
                    return true;  // We always want to add people to whom the email was sent.
                }
                else if (recipType == RecipientType.Cc)
                {
                    return this.currentConfiguration.AutoAttachOutgoingCC;
                }
                else if (recipType == RecipientType.Bcc)
                {
                    return this.currentConfiguration.AutoAttachOutgoingBCC;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads a delete-marker XML file, removes the named email on the server, and deletes the
        /// marker and both local message files. Any failure is logged and shown; nothing is thrown.
        /// </summary>
        public void ProcessDeleteFile(string messageFile, string logId = null)
        {
            try
            {
                string strVal = string.Empty;
                int crmEmailId = 0;

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode node;

                xmlDoc.Load(messageFile);
                // The enterprise_server_id node must be present for anything to happen. The id
                // actually used for removal is the one read from delete_email_id.
                node = xmlDoc.SelectSingleNode(@"/crmemail/hdr/enterprise_server_id");

                if (node != null)
                {
                    strVal = node.InnerText;
                    if (strVal.Length > 0)
                    {
                        crmEmailId = MesaUtilsBase.ParseInteger(strVal, 0);
                    }

                    node = xmlDoc.SelectSingleNode(@"/crmemail/hdr/delete_email_id");
                    if (node != null)
                    {
                        strVal = node.InnerText;
                        if (strVal.Length > 0)
                        {
                            crmEmailId = MesaUtilsBase.ParseInteger(strVal, 0);
                            if (crmEmailId > 0)
                            {
                                // Server removal comes first, then the marker and both local
                                // copies, so after success no file for this id is left to be
                                // re-uploaded.
                                _worker.RemoveEmailWithUniqueId(crmEmailId, logId);
                                RemoveDeleteMarkerFileWithId(crmEmailId, logId);
                                RemoveMessageFileWithId(crmEmailId, true, logId);
                                RemoveMessageFileWithId(crmEmailId, false, logId);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                string procedure = string.Format("{0} {1}", nameof(MesaHelper), nameof(ProcessDeleteFile));
                MesaApi.AddinExceptionHandler.HandleException(err, Guid.Empty, procedure);
                ShowErrMsg("Unable to process the delete marker file.\r\n\r\nReason: " + err.Message);
            }
        }

        /// <summary>
        /// This function registers our custom fields so that we may use it throughout our session
        /// I used this : http://support.microsoft.com/kb/892916
        /// </summary>
        /// <param name="outlookApplication"></param>
        public void CreateCustomFields(ThisAddIn outlookApplication, NameSpace outlookNameSpace)
        {
            // Adds the custom user properties to the first item of each mail folder one level
            // below every store root. This registers the fields with Outlook. A single try wraps
            // the whole scan, so the first exception stops it and is reported through the
            // configuration.
            if (outlookNameSpace == null || currentConfiguration == null)
            {
                return;
            }

            string folderName = string.Empty;

            try
            {
                // Only the direct subfolders of each store are visited; deeper folders are not
                // scanned.
                foreach (MAPIFolder accountFolderName in outlookNameSpace.Folders)
                {
                    foreach (MAPIFolder folder in accountFolderName.Folders)
                    {
                        folderName = folder.Name;

                        if (folder.DefaultItemType == OlItemType.olMailItem &&
                            !currentConfiguration.ExcludedFolderFromScan(folderName) && folder.Items.Count > 0)
                        {
                            foreach (object currentItem in folder.Items)
                            {
                                MailItem item = currentItem as MailItem;
                                // The loop looks at only the first item. If it is not a MailItem
                                // the folder is skipped, and if it is, the properties are added,
                                // saved and the loop ends.
                                if (item == null)
                                {
                                    break;
                                }

                                // Note that this can throw a microsoft specific exception:
                                // "The operation failed." Check for existing value before creating?
                                item.UserProperties.Add(OutlookUtils.GetPropertyKey(OutlookUtils.CBUserProperties.Flag), OlUserPropertyType.olText, omissing,omissing);
                                // Flag, Contact and BilledDate are text properties and ServerId is
                                // numeric, matching how the Set helpers write them.
                                item.UserProperties.Add(OutlookUtils.GetPropertyKey(OutlookUtils.CBUserProperties.Contact), OlUserPropertyType.olText, omissing,omissing);
                                item.UserProperties.Add(OutlookUtils.GetPropertyKey(OutlookUtils.CBUserProperties.ServerId), OlUserPropertyType.olNumber, omissing, omissing);
                                item.UserProperties.Add(OutlookUtils.GetPropertyKey(OutlookUtils.CBUserProperties.BilledDate), OlUserPropertyType.olText, omissing, omissing);
                                // Saving makes the new properties part of the item; the COM
                                // reference is then released so Outlook does not keep the item
                                // open.
                                item.Save();
                                Marshal.ReleaseComObject(item);

                                break; //We're just testing, we can bail after the first time.
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string procedure = $"{nameof(MesaHelper)} {nameof(CreateCustomFields)}";
                MesaApi.AddinExceptionHandler.HandleException(ex, Guid.Empty, procedure);
                currentConfiguration.ShowErrMsg("Unable to create email custom fields.\r\n\r\nReason:  " + ex.Message);
            }
        }

        #region File Attach Methods

        /// <summary>
        /// Synchronized locks on this instance, so only one upload runs at a time per helper.
        /// RemoveCrmMessage and FinalizeCrmMessageUpload take the same lock; because the lock is
        /// reentrant, the nested FinalizeCrmMessageUpload call does not block.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Guid UploadCrmMessage(string xmlEmailFile, bool forceUpload, NameGuidType linkToEmail, Dictionary<string, object> fieldsToSave = null, long? parentItemId = null, string logId = null)
        {
            string procedure = $"{nameof(MesaHelper)} {nameof(UploadCrmMessage)}";

            if (ClientConfig.Instance.Logging)
            {
                MesaApi.AddinExceptionHandler.HandleException("started UploadCrmMessage. forcedUpload set to: " + forceUpload, Guid.Empty, procedure, logId);
            }

            var emailObjectId = Guid.Empty;

            // Any of these conditions returns Guid.Empty without touching the file. VerifyOnline
            // may show a login form first.
            if (currentConfiguration == null || currentConfiguration.WorkOffline || !currentConfiguration.EnabledAddIn || !VerifyOnline() || !System.IO.File.Exists(xmlEmailFile))
            {
                return emailObjectId;
            }

            MailItem mailItem = null;
            // The file name must be the positive numeric id. For example, "48213.m16_offline"
            // gives 48213, while a non-numeric name gives 0 and throws.
            int uniqueId = MesaUtilsBase.ParseInteger(System.IO.Path.GetFileNameWithoutExtension(xmlEmailFile), 0);

            if (uniqueId <= 0)
            {
                throw new Exception(string.Format("{0} is not a valid CRC value.", xmlEmailFile));
            }

            // Remove any delete marker files that were created with this uniqueId - otherwise the
            // email status will be updated after we're done each time.
            RemoveDeleteMarkerFileWithId(uniqueId, logId);

            // The deserialized message must have a sender and a known direction; otherwise this
            // throws before any server call.
            Email email = Email.Deserialize(xmlEmailFile);
            if (email == null)
            {
                throw new Exception("Unable to upload an offline email file because it was invalid.");
            }

            DateTime messageDate = DateTime.MinValue;

            if (string.IsNullOrEmpty(email.Sender.Address))
            {
                throw new Exception("Unknown email sender.");
            }
            if (email.EMailDirection == EMailDirection.Unknown)
            {
                throw new Exception("Unknown email direction.");
            }

            //'find the mail associated with the file name.  If it exists then only copy the file and write associations since we dont want to
            //'overwrite custom data on an existing outlook email item.
            messageDate = email.ReceivedTime;
            // For outgoing messages use the sent time when it is available.
            if (email.EMailDirection == EMailDirection.Outgoing && email.SentOn != DateTime.MinValue)
            {
                // Outgoing mail uses its sent time when one is recorded; everything else uses the
                // received time.
                messageDate = email.SentOn;
            }

            // Looks up the live Outlook item by entry id so its custom properties can be updated.
            // mailItem stays null when it is not found, and the property writes below then only
            // log their failures.
            bool messageExists = currentConfiguration.GetEmailItemWithOutlookId(email.OutlookEntryID, ref mailItem, logId);

            if (ClientConfig.Instance.Logging)
            {
                MesaApi.AddinExceptionHandler.HandleException("return value for currentConfiguration.GetEmailItemWithOutlookId: " + messageExists, Guid.Empty, procedure, logId);
            }

            try
            {
                int nNumValidAddresses = 0;
                string names = string.Empty;
                // Computed before the force check because both the filtering below and the
                // auto-linking use it.
                var validEmailAddresses = this.GetValidEmailAddresses(email);

                // Without forceUpload, three cases skip the upload, delete the local copies and
                // return Guid.Empty: an incoming sender on the exclude list, no attachable
                // addresses, or no address known on the server.
                if (!forceUpload)
                {
                    // Only incoming mail is checked against the exclude list by sender. The lookup
                    // is a case-sensitive Hashtable key match on the sender address.
                    if (EMailDirection.Incoming == email.EMailDirection && currentConfiguration.hshTblExcludeList.ContainsKey(email.Sender.Address))
                    {
                        // If we are not force uploading an incoming email whose sender is in the exclude list,
                        // remove it from the add-in instead of uploading it.
                        RemoveMessageFileWithId(uniqueId, true, logId);
                        RemoveMessageFileWithId(uniqueId, false, logId);

                        if (mailItem != null)
                        {
                            SetFlag(ref mailItem, uniqueId, logId);
                            SetContactName(ref mailItem, false, "(excluded)", logId);
                            Marshal.ReleaseComObject(mailItem);
                        }

                        if (ClientConfig.Instance.Logging)
                        {
                            MesaApi.AddinExceptionHandler.HandleException("Email Appears to be deleted already. NOT GOOD ", Guid.Empty, procedure, logId);
                        }
                        return Guid.Empty;
                    }
                    else if (validEmailAddresses == null || validEmailAddresses.Count == 0)
                    {
                        SetContactName(ref mailItem, true, "(not found)", logId);
                        RemoveMessageFileWithId(uniqueId, true, logId);
                        RemoveMessageFileWithId(uniqueId, false, logId);
                        return Guid.Empty;
                    }
                    else if (!_worker.EmailAddressExists(validEmailAddresses))
                    {
                        // None of the addresses exist in CB, so we don't want to add this email and just ignore it.
                        SetContactName(ref mailItem, true, "(not found)");
                        if (mailItem != null)
                        {
                            Marshal.ReleaseComObject(mailItem);
                        }
                        RemoveMessageFileWithId(uniqueId, true, logId);
                        RemoveMessageFileWithId(uniqueId, false, logId);
                        return Guid.Empty;
                    }
                }

                // After this call, emailObjectId is Guid.Empty when the upload did not produce an
                // object; serverId below becomes 0 in that case.
                emailObjectId = _worker.UploadEmail(email, xmlEmailFile, uniqueId, messageDate, logId);

                if (ClientConfig.Instance.Logging)
                {
                    MesaApi.AddinExceptionHandler.HandleException("Response for UploadEmail(MesaHelper:1119) is " + emailObjectId, Guid.Empty, procedure, logId);
                }

                // Auto-linking to the valid addresses happens only when the server setting
                // DisableAutoEmailAttach reads "False" in any letter case. Only then is
                // nNumValidAddresses set above zero.
                if (validEmailAddresses != null &&
                    _worker.GetServerSetting("DisableAutoEmailAttach").Equals("False", StringComparison.CurrentCultureIgnoreCase))
                {
                    nNumValidAddresses = validEmailAddresses.Count;

                    names = _worker.LinkToEmail(emailObjectId, validEmailAddresses);
                }

                // An explicit link target is applied in addition to any auto-links. Its name is
                // used only when auto-linking produced no names, and fieldsToSave is applied only
                // when a target was given.
                if (linkToEmail != null)
                {
                    _worker.LinkToEmail(emailObjectId, linkToEmail.GuidId);
                    if (string.IsNullOrEmpty(names))
                    {
                        names = linkToEmail.Name;
                    }

                    if (fieldsToSave != null)
                    {
                        _worker.LinkFieldsToEmail(emailObjectId, fieldsToSave);
                    }
                }

                if (parentItemId.HasValue)
                {
                    this.FinalizeCrmMessageUpload(emailObjectId, parentItemId.Value);
                }

                // Picks the Contact text when no linked names came back. Incoming: the sender's
                // linked items, else "(related)" when auto-linking ran, else "(no match)".
                // Outgoing: "(related)" when more than one address was linked, else "(no match)";
                // one linked address with no names therefore shows "(no match)".
                if (EMailDirection.Incoming == email.EMailDirection)
                {
                    if (string.IsNullOrEmpty(names))
                    {
                        // if nNumValidAddresses is zero, it's because we didn't even do the upload, so we don't saveAddresses
                        if (nNumValidAddresses > 0)
                        {
                            // Only the sender's own linked items are looked up, and only when the
                            // sender was among the linked addresses.
                            if (validEmailAddresses.Contains(email.Sender.Address))
                            {
                                // This string should always be "one" right here, but I'm leaving check in just to be safe - rather
                                // than just naively set the name to Related.
                                string senderLinkedObjectNames = _worker.GetLinkedItems(email.Sender.Address);
                                if (!string.IsNullOrEmpty(senderLinkedObjectNames))
                                {
                                    names = senderLinkedObjectNames;
                                }
                            }

                            if (string.IsNullOrEmpty(names))
                            {
                                names = EmailRelatedText;
                            }
                        }
                        else
                        {
                            names = "(no match)";
                        }
                    }
                }
                else if (EMailDirection.Outgoing == email.EMailDirection)
                {
                    if (string.IsNullOrEmpty(names))
                    {
                        if (nNumValidAddresses > 1)
                        {
                            names = EmailRelatedText;
                        }
                        else
                        {
                            names = "(no match)";
                        }
                    }
                }

                // ServerId 1 marks the item as stored on the server; 0 leaves it looking
                // un-uploaded to SetCustomFieldsIfOfflineStatus.
                int serverId = 1;
                if (Guid.Empty == emailObjectId)
                {
                    serverId = 0;
                }

                // The contact text is not forced, so an existing value other than empty or
                // "(processing)" is kept.
                SetContactName(ref mailItem, false, names, logId);
                SetFlag(ref mailItem, uniqueId, logId);
                SetMesaServerId(ref mailItem, serverId, logId);

                if (ClientConfig.Instance.Logging)
                {
                    MesaApi.AddinExceptionHandler.HandleException("Directory to write mailItem.save() " + Environment.CurrentDirectory, Guid.Empty, procedure, logId);
                }

                if (mailItem != null)
                {
                    mailItem.Save();

                    // ReleaseComObject returns the remaining count on the runtime wrapper. Looping
                    // to zero drops every reference this wrapper holds, and the collection plus
                    // WaitForPendingFinalizers then finalizes any other wrappers, so Outlook is
                    // not kept holding the item.
                    while (Marshal.ReleaseComObject(mailItem) != 0)
                    {
                    }
                }

                mailItem = null;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                // The failure is marked on the item with force, logged and swallowed. The method
                // then falls through and returns whatever id was set before the exception.
                SetContactName(ref mailItem, true, EmailUploadFailed, logId);
                bool externalNeedsToBeLogged = true;
                MesaApi.AddinExceptionHandler.HandleException(ex, externalNeedsToBeLogged, Guid.Empty, procedure, logId);
            }

            // Reached after both success and a caught failure, but not after the early returns. It
            // deletes id.m16 from the offline folder itself.
            RemoveMessageFileWithId(uniqueId, false, logId);


            return emailObjectId;
        }

        /// <summary>
        /// Finalizes the upload of an email and links it to its parent item.
        /// </summary>
        /// <param name="emailObjectId"></param>
        /// <param name="parentItemId"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void FinalizeCrmMessageUpload(Guid emailObjectId, long parentItemId)
        {
            // Delegates to the request manager under the same instance lock as UploadCrmMessage.
            this._requestManager.FinalizeCrmMessageUpload(emailObjectId, parentItemId);
        }

        /// <summary>
        /// Rename a file that was unable to be uploaded
        /// </summary>
        /// <param name="xmlEmailFile"></param>
        public void RenameFileAfterFailedUpload(string xmlEmailFile, MailItem mailItem, Exception ex, string procedure = null)
        {
            // The subject for the log comes from the Outlook item, else from the XML file, else
            // the path itself; an empty path and missing item produce the generic message. The
            // file is moved before the message is logged.
            string subject = string.Empty;
            if (mailItem != null)
            {
                subject = mailItem.Subject;
            }
            else
            {
                subject = GetSubject(xmlEmailFile);
            }

            if (string.IsNullOrEmpty(subject))
            {
                subject = xmlEmailFile;
            }

            string needsToBeLogged = string.Empty;
            if (!string.IsNullOrEmpty(subject))
            {
                needsToBeLogged = string.Format("The message [{0}] could not be uploaded", subject);
            }
            else
            {
                needsToBeLogged = "The message could not be uploaded";
            }

            // The moved file's new location is not returned; the private overload's result is
            // always an empty string.
            RenameFileAfterFailedUpload(xmlEmailFile, procedure);
            string procName = string.Format("{0} {1}", nameof(MesaHelper), nameof(RenameFileAfterFailedUpload));
            MesaApi.AddinExceptionHandler.HandleException(needsToBeLogged, ex, Guid.Empty, procName, procedure);
        }

        private string RenameFileAfterFailedUpload(string xmlFilePath, string procedure = null)
        {
            // Moves the file into a Failed subfolder beside it, creating that folder when needed.
            // For example, D:\mail\77.m16_offline becomes D:\mail\Failed\77.m16_offline. A missing
            // source only creates the folder; errors are logged, not thrown.
            string result = string.Empty;
            try
            {
                string directory = System.IO.Path.GetDirectoryName(xmlFilePath);
                string fileName = System.IO.Path.GetFileName(xmlFilePath);
                string badUploadPath = directory + "\\" + FailedUploadDirectorName;

                if (!System.IO.Directory.Exists(badUploadPath))
                {
                    System.IO.Directory.CreateDirectory(badUploadPath);
                }

                string newFile = badUploadPath + "\\" + fileName;

                if (System.IO.File.Exists(xmlFilePath))
                {
                    // An existing file of the same name in Failed is deleted first so File.Move
                    // does not fail on the collision.
                    if (System.IO.File.Exists(newFile))
                    {
                        System.IO.File.Delete(newFile);
                    }
                    System.IO.File.Move(xmlFilePath, newFile);
                }
            }
            catch (Exception err)
            {
                var procName = $"{nameof(MesaHelper)} {nameof(RenameFileAfterFailedUpload)}";
                var externalNeedsToBeLogged = true;
                var needsToBeLogged = procName;
                MesaApi.AddinExceptionHandler.HandleException(err, externalNeedsToBeLogged, Guid.Empty, needsToBeLogged, procedure);
            }
            return result;
        }

        /// <summary>
        /// This method derives the subject from the xmlFilePath.  We do this in case there is not
        /// an associated MailItem with the xmlFile.  For example if we just don't process the email
        /// because it is in the exception list they just get written to the temp folder.
        /// </summary>
        /// <param name="xmlFilePath"></param>
        /// <returns>the subject, an empty string if there is no subject or not found</returns>
        public string GetSubject(string xmlFilePath)
        {
            // Returns the text of the first Subject element under crmemail/hdr, or an empty string
            // when the file is missing, has no subject or cannot be read. The reader is closed in
            // every case.
            string subject = string.Empty;

            if (System.IO.File.Exists(xmlFilePath))
            {
                XPathReader xreader = null;
                try
                {
                    string xpath = @"//crmemail/hdr/Subject";
                    // XPathReader streams the file and stops at the first match instead of loading
                    // the whole document.
                    xreader = new XPathReader(xmlFilePath, xpath);
                    if (xreader.ReadUntilMatch())
                    {
                        subject = xreader.ReadString();
                    }
                }
                catch (Exception err)
                {
                    var procedure = $"{nameof(MesaHelper)} {nameof(GetSubject)}";
                    MesaApi.AddinExceptionHandler.HandleException(err, Guid.Empty, procedure);
                }
                finally
                {
                    if (xreader != null)
                    {
                        xreader.Close();
                    }
                }
            }

            return subject;
        }
        #endregion

        /// <summary>
        /// This method links the given emails to valid Torlaro objects.  It displays an
        /// instance of the FindAndLink winform in which this linking is done.
        /// </summary>
        /// <param name="emailsToLink">A list of email guids to link</param>
        public void RelateMessages(List<Guid> emailsToLink)
        {
            // A null or empty list returns before any form is created.
            if (emailsToLink == null || emailsToLink.Count <= 0)
            {
                return;
            }

            Cursor.Current = Cursors.Default;

            using (FindAndLink findAndLink = new FindAndLink(_worker.MesaApiUi, (int)AttachedToSupportedObjects.Email))
            {

                // The FindAndLink form is displayed as a child form of Outlook when its main window handle
                // can be obtained; otherwise it is displayed without a parent.
                NativeWindow win = null;
                try
                {
                    // The process main window handle is used as the owner so the dialog stays in
                    // front of Outlook. When it is zero or cannot be read, the dialog is shown
                    // unowned with a taskbar button.
                    IntPtr mainWindowHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                    if (IntPtr.Zero != mainWindowHandle)
                    {
                        win = new NativeWindow();
                        win.AssignHandle(mainWindowHandle);
                    }
                }
                catch (Exception err)
                {
                    var procedure = $"{nameof(MesaHelper)} {nameof(RelateMessages)}";
                    MesaApi.AddinExceptionHandler.HandleException(err, Guid.Empty, procedure);
                    win = null;
                }

                findAndLink.ParentObjectList = emailsToLink;

                // NOTE: We bring up the Find and Link dialog as a modal dialog, so we can't do anything
                // else while this dialog is brought up (can't send MS email, can't even create new email it seems).
                if (win != null)
                {
                    findAndLink.ShowDialog(win);
                    return;
                }

                findAndLink.ShowInTaskbar = true;
                findAndLink.ShowDialog();
            }
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string RemoveCrmMessage(ThisAddIn outlookApplication)
        {
            string retVal = string.Empty;

            // A disabled add-in returns its message instead of throwing; a failed VerifyOnline
            // returns an empty string.
            if (!currentConfiguration.EnabledAddIn)
            {
                return "The Add-in is not enabled  Unable to remove the selected item.";
            }

            Cursor.Current = Cursors.WaitCursor;

            Explorer explorer = null;
            string mesaFlag = string.Empty;
            int cnt = 0;
            int deletionServerId = 0;
            int serverId = 0;

            bool isOnline = VerifyOnline();
            MailItem mailItem = null;
            if (!isOnline)
            {
                return retVal;
            }

            try
            {
                explorer = outlookApplication.Application.ActiveExplorer();

                if (explorer.Selection.Count <= 0)
                {
                    retVal = "Please select an email item to remove from the Torlaro system.";
                    return retVal;
                }

                // Selection is a COM collection and is indexed from 1.
                for (int i = 1; i <= explorer.Selection.Count; i++)
                {
                    mailItem = explorer.Selection[i] as MailItem;

                    if (mailItem != null)
                    {
                        try
                        {
                            serverId = 0;
                            // The Flag property holds the id under which the message was stored. A
                            // missing or non-numeric flag gives 0 and the item is reported as not
                            // present.
                            if (GetMesaFlag(mailItem, ref mesaFlag))
                            {
                                serverId = MesaUtilsBase.ParseInteger(mesaFlag, 0);
                            }

                            if (serverId > 0)
                            {
                                cnt++;
                                if (isOnline)
                                {
                                    // At this point the session is known to be online, so removal
                                    // is done directly on the server.
                                    _worker.RemoveEmailWithUniqueId(serverId, null);
                                }
                                else
                                {
                                    retVal = CreateMarkForDeletionFile(serverId, deletionServerId);
                                    if (retVal.Length != 0)
                                    {
                                        return retVal;
                                    }
                                }

                                //Delete the ones from the offline folder or the delete marker file if off-net 
                                if (retVal.Length == 0)
                                {
                                    // Both local copies are deleted, then the item is fetched
                                    // again by EntryID through the MAPI namespace and its Flag,
                                    // Contact and ServerId are cleared, so it no longer shows as
                                    // uploaded.
                                    RemoveMessageFileWithId(serverId, true, null);
                                    RemoveMessageFileWithId(serverId, false, null);
                                    MailItem updateMailItem = outlookApplication.Application.GetNamespace("MAPI").GetItemFromID(mailItem.EntryID) as MailItem;
                                    SetFlag(ref updateMailItem, 0, null);
                                    SetContactName(ref updateMailItem, true, string.Empty, null);
                                    SetMesaServerId(ref updateMailItem, 0, null);
                                    // Both the selected item and the refetched copy are closed
                                    // with olSave so the cleared properties are written.
                                    mailItem.Close(OlInspectorClose.olSave);
                                    updateMailItem.Close(OlInspectorClose.olSave);
                                }
                            }
                            else
                            {
                                MesaUtils.ShowInfoMsg("The message did not exist in torlaro, no action performed.");
                            }
                        }
                        catch (Exception err)
                        {
                            var procedure = $"{nameof(MesaHelper)} {nameof(RemoveCrmMessage)}";
                            MesaApi.AddinExceptionHandler.HandleException(err, Guid.Empty, procedure);
                            // A failure on one item is logged and shown, and the loop continues
                            // with the next selected item.
                            MesaApi.AddinExceptionHandler.ShowFormatedErrMsg("Torlaro was not able to remove the email from Torlaro: ", err.Message);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Failures outside the per-item handling, such as reading the explorer, end the
                // loop and come back as text.
                retVal = "Unable to properly remove a message from the Torlaro system.\r\n\r\nReason: " + err.Message;
            }

            Cursor.Current = Cursors.Default;

            return retVal;
        }

        #region Methods

        /// <summary>
        /// This function creates a file in the offline directory for later deletion processing
        /// by the servlet
        /// </summary>
        /// <param name="uniqueId">The email's enterprise (unique) id</param>
        private string CreateMarkForDeletionFile(int uniqueId, int serverId)
        {
            // Returns an empty string on success or the error text; the marker file itself is
            // written by AddinWorker.CreateMarkForDeletionFile.
            string result = string.Empty;

            string deleteFile = string.Format("{0}{1}{2}", currentConfiguration.OfflineMailPath, uniqueId, EmailDeleteExtension);

            try
            {
                AddinWorker.CreateMarkForDeletionFile(uniqueId, serverId, deleteFile);
            }
            catch (Exception err)
            {
                var procedure = $"{nameof(MesaHelper)} {nameof(CreateMarkForDeletionFile)}";
                MesaApi.AddinExceptionHandler.HandleException(err, Guid.Empty, procedure);
                result = "Unable to create a marker file.\r\n\r\nReason: " + err.Message;
            }

            return result;
        }

        /// <summary>
        /// Same as the main overload with no billing entry.
        /// </summary>
        public void UploadSelectedMessages(ThisAddIn outlookApplication, AttachmentMethod attachmentMethod, NameGuidType objectToLinkTo)
        {
            UploadSelectedMessages(outlookApplication, attachmentMethod, objectToLinkTo, Guid.Empty);
        }

        public void UploadSelectedMessages(ThisAddIn outlookApplication, AttachmentMethod attachmentMethod, NameGuidType objectToLinkTo, Guid billingEntryGuid)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Forced relating is refused while offline. The throw is caught below and reported
                // through the handler with the default message.
                if (attachmentMethod == AttachmentMethod.ManualForceRelationship && currentConfiguration.WorkOffline)
                {
                    throw new System.Exception("Unable to relate e-mails while working offline"); // I need this error for CB-1070
                }

                IList<cbMailItem> mailItems = GetSelectedEmails(outlookApplication);

                // If the user is trying to relate an email to a valid Torlaro object, then we need to set the UploadID
                Guid uploadId = Guid.Empty;
                // Any manual method gets its own upload id, so its files go into a separate
                // subfolder and are uploaded apart from the shared queue.
                if (attachmentMethod != AttachmentMethod.Automatic)
                {
                    uploadId = Guid.NewGuid();
                }

                foreach (cbMailItem cbMail in mailItems)
                {
                    // Every selected mail is written to disk first; the upload itself starts only
                    // after all of them are queued.
                    QueueMessageForUpload(cbMail.MailItem, cbMail.MailDirection, uploadId);
                }
                UploadQueuedMessages(uploadId, attachmentMethod, objectToLinkTo, billingEntryGuid);
            }
            catch (System.Exception err)
            {
                var defaultMessage = "Unable to attach the selected message(s).";
                var procedure = $"{nameof(MesaHelper)} {nameof(UploadSelectedMessages)}";
                var externalNeedsToBeLogged = false;
                var needsToBeLogged = true;
                MesaApi.AddinExceptionHandler.HandleException(defaultMessage, err, externalNeedsToBeLogged, needsToBeLogged, Guid.Empty, procedure);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Returns the selected mail items with a direction and drops repeated EntryIDs. A missing
        /// explorer or current folder throws.
        /// </summary>
        public IList<cbMailItem> GetSelectedEmails(ThisAddIn outlookApplication)
        {
            Explorer exp = outlookApplication.Application.ActiveExplorer();
            if (exp == null)
            {
                throw new System.Exception("Unable to get the active Outlook explorer window.");
            }

            MAPIFolder currentFolder = exp.CurrentFolder;
            if (currentFolder == null)
            {
                throw new System.Exception("Unable to get the current Outlook folder.");
            }

            EMailDirection mailDirection = EMailDirection.Incoming;
            // Direction comes from the literal folder name, so any folder with a different display
            // name counts as incoming.
            if (currentFolder.Name == "Sent Items")
            {
                mailDirection = EMailDirection.Outgoing;
            }

            List<cbMailItem> mails = new List<cbMailItem>();
            HashSet<string> addedEmails = new HashSet<string>();
            if (exp.Selection.Count > 0)
            {
                for (int i = 1; i <= exp.Selection.Count; ++i)
                {
                    MailItem mailItem = exp.Selection[i] as MailItem;
                    if (mailItem != null)
                    {
                        EMailDirection emailDirection = mailDirection;
                        // An item with no ReceivedByName is treated as outgoing, whatever folder
                        // it sits in.
                        if (String.IsNullOrEmpty(mailItem.ReceivedByName))
                        {
                            emailDirection = EMailDirection.Outgoing;
                        }

                        // CBSP-3864: If EntryID is not null, then we check if it is already added into the list. 
                        // This happens in Explorer mode because each email might get added multiple times.
                        if (mailItem.EntryID != null)
                        {
                            // The HashSet keeps the first occurrence of each EntryID. Items with a
                            // null EntryID are always added, since there is nothing to compare
                            // them by.
                            if (!addedEmails.Contains(mailItem.EntryID))
                            {
                                addedEmails.Add(mailItem.EntryID);
                                mails.Add(new cbMailItem(mailItem, emailDirection));
                            }
                        }
                        else
                        {
                            mails.Add(new cbMailItem(mailItem, emailDirection));
                        }

                    }
                }
            }
            else
            {
                mails = new List<cbMailItem>();
            }

            return mails;
        }

        /// <summary>
        /// Returns the item open in the active inspector, always marked outgoing. No inspector
        /// throws, and the direct cast throws when the open item is not a mail item.
        /// </summary>
        public IList<cbMailItem> GetOpenWindowEmail(ThisAddIn outlookApplication)
        {
            List<cbMailItem> items = new List<cbMailItem>();
            HashSet<string> addedEmails = new HashSet<string>();
            MailItem mailItem = null;

            Inspector insp = outlookApplication.Application.ActiveInspector();
            if (insp != null)
            {
                mailItem = (MailItem)insp.CurrentItem;
            }
            else
            {
                throw new System.Exception("Unable to get the active Outlook inspector window.");
            }

            if (mailItem != null)
            {
                // The direction will always be outgoing for this case
                items.Add(new cbMailItem(mailItem, EMailDirection.Outgoing));

                if (mailItem.EntryID != null)
                {
                    addedEmails.Add(mailItem.EntryID);
                }
            }
            return items;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Add the emailItem to the upload queue to be uploaded later. Or queue it up for for direct upload.
        /// </summary>
        /// <param name="mailItem"></param>
        public void QueueMessageForUpload(MailItem mailItem, EMailDirection emailDirection, Guid uploadId, string documentName = "", string logId = null)
        {
            // Writes the message's XML description and .msg copy into the queue folder, keyed by
            // its derived id, without uploading. A disabled add-in throws before the try block;
            // every later error is logged and routed to RenameFileAfterFailedUpload instead of
            // being thrown.
            if (currentConfiguration == null || !currentConfiguration.EnabledAddIn)
            {
                throw new System.Exception(MesaHelper.ErrorAddInNotEnabled);
            }

            string procedure = $"{nameof(MesaHelper)} {nameof(QueueMessageForUpload)}";
            try
            {
                // Items marked AvoidUpload are dropped silently before any login prompt.
                BulkItemProcessing emailProcessing = currentConfiguration.GetEmailProcessing(mailItem);
                if (BulkItemProcessing.AvoidUpload == emailProcessing)
                {
                    if (ClientConfig.Instance.Logging)
                    {
                        string message = "Stop QueueMessageForUpload because AvoidUpload flag";
                        MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                    }

                    return;
                }

                // May show a login form. The result only decides whether to continue when not
                // working offline.
                bool isOnline = VerifyOnline();

                if (ClientConfig.Instance.Logging)
                {
                    string message = "Creating offline file. currentConfiguration.WorkOffline is setting set to: " + currentConfiguration.WorkOffline;
                    MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                }
                //Stop if we are not logged in and not working offline.
                if (!isOnline && !currentConfiguration.WorkOffline)
                {
                    if (ClientConfig.Instance.Logging)
                    {
                        string message = "Stop QueueMessageForUpload because not logged in and not working offline";
                        MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                    }

                    return;
                }

                //If we are working offline, we need to put the file in the offline directory for a later upload
                if (currentConfiguration.WorkOffline)
                {
                    // Offline files always go to the root offline folder, so a per-upload
                    // subfolder is never used while offline.
                    uploadId = Guid.Empty;

                    if (ClientConfig.Instance.Logging)
                    {
                        string message = "Clear out the upload ID because we are working offline currently " + currentConfiguration.WorkOffline;
                        MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                    }
                }

                //Get the CRC and build the paths
                int checksumValue = GetCrcValue(mailItem, emailDirection, logId);

                // Ensures the folder exists. For example, id 48213 with an empty upload id gives
                // OfflineMailPath\48213.m16_offline and OfflineMailPath\48213.msg.
                string writeToDirectory = GetUploadDirectory(uploadId, logId);

                if (ClientConfig.Instance.Logging)
                {
                    string message = "Files will be saved to directory: " + writeToDirectory;
                    MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                }

                string xmlFileName = checksumValue.ToString() + MesaHelper.EmailOffLineExtension;
                string mailFileName = checksumValue.ToString() + MesaHelper.EmailMSGExtension;

                string completeXmlPath = System.IO.Path.Combine(writeToDirectory, xmlFileName);
                if (ClientConfig.Instance.Logging)
                {
                    string message = $"Complete M16 path: {completeXmlPath}";
                    MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                }

                string completeMailPath = System.IO.Path.Combine(writeToDirectory, mailFileName);
                if (ClientConfig.Instance.Logging)
                {
                    string message = $"Complete MSG path: {completeMailPath}";
                    MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                }

                //Save the ones that are not there already
                if (ClientConfig.Instance.Logging)
                {
                    string message = $"About to save M16: {completeXmlPath}";
                    MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                }

                // Existing files are kept, so queuing the same message twice does not rewrite
                // either file.
                if (!System.IO.File.Exists(completeXmlPath))
                {
                    string senderEmailAddress = this.GetSenderEmailAddress(mailItem, emailDirection);
                    Email cbEmail = _worker.GetEmailInformation(mailItem, emailDirection, emailProcessing, senderEmailAddress, documentName);

                    if (ClientConfig.Instance.Logging)
                    {
                        string message = "Generated CBEmail from microsoft email object";
                        MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                    }

                    cbEmail.Serialize(completeXmlPath);

                    if (ClientConfig.Instance.Logging)
                    {
                        string message = $"Saved M16: {completeXmlPath}";
                        MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                    }
                }
                else if (ClientConfig.Instance.Logging)
                {
                    string message = $"Did not create M16 file because file at specified location already exists: {completeXmlPath}";
                    MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                }

                if (!System.IO.File.Exists(completeMailPath))
                {
                    if (ClientConfig.Instance.Logging)
                    {
                        string message = $"About to save MSG: {completeMailPath}";
                        MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                    }

                    mailItem.SaveAs(completeMailPath, OlSaveAsType.olMSG);

                    if (ClientConfig.Instance.Logging)
                    {
                        string message = $"Just saved MSG: {completeMailPath}";
                        MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                    }
                }
                else if (ClientConfig.Instance.Logging)
                {
                    string message = $"Did not create MSG file because file at specified location already exists: {completeMailPath}";
                    MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                }

                //Mark this item as uploaded because it was done so by this process
                RemoveDeleteMarkerFileWithId(checksumValue, logId);
                // The delete marker is removed and the pending status set only after both files
                // exist.
                SetCustomFieldsIfOfflineStatus(ref mailItem, checksumValue, logId);

                if (ClientConfig.Instance.Logging)
                {
                    string message = "Finished QueueMessageForUpload successfully";
                    MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                }
            }
            catch (Exception ex)
            {
                if (ClientConfig.Instance.Logging)
                {
                    string message = "Finished QueueMessageForUpload with error";
                    MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedure, logId);
                }

                // No path is passed, so the log records only the item's subject and nothing is
                // moved to the Failed folder.
                RenameFileAfterFailedUpload(string.Empty, mailItem, ex, logId);
            }
        }

        /// <summary>
        /// Derive the email address of the email's sender
        /// </summary>
        /// <param name="mailItem">The mail item</param>
        /// <returns>A string.  The email address</returns>
        /// <remarks>The function always return empty string for exchange users</remarks>
        public string GetSenderEmailAddress(MailItem mailItem, EMailDirection emailDirection)
        {
            // Incoming mail uses the lower-cased SenderEmailAddress; outgoing mail uses the
            // current session user's address as returned, without lower-casing. An empty result
            // falls back to the recipients list.
            string retVal = string.Empty;
            if (emailDirection == EMailDirection.Incoming)
            {
                retVal = mailItem.SenderEmailAddress.ToLower();
            }
            else if (emailDirection == EMailDirection.Outgoing)
            {// one user can set default address for other user's mailbox. Outlook remembers previous address used plus
                //we are current user. It gets messy: e.g.scenario in MC-616, comment MC-616 from 4.13.2004
                retVal = mailItem.Session.CurrentUser.AddressEntry.Address;
            }
            // With several recipients of type 0, the last one wins; its address is trimmed and
            // lower-cased.
            if (retVal.Length == 0)
            {
                foreach (object recipItem in mailItem.Recipients)
                {
                    Recipient recip = recipItem as Recipient;
                    if (recip.Type == 0) //0 signifies that it was the sender
                    {
                        retVal = recip.Address.Trim().ToLower();
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// This function creates the crc32 value that is assciated with the email
        /// </summary>
        /// <param name="mailItem"></param>
        /// <param name="emailDirection"></param>
        /// <param name="procedure"></param>
        private int GetCrcValue(MailItem mailItem, EMailDirection emailDirection, string procedure = null)
        {
            // Builds the id used for file names and the Flag property from sender, date text and
            // body length, through the worker's GetCRC32. It throws when the inputs are missing or
            // the worker reports failure.
            string procedureName = string.Format("{0} {1}", nameof(MesaHelper), nameof(GetCrcValue));
            if (ClientConfig.Instance.Logging)
            {
                string message = "Generate CRC value";
                MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedureName, procedure);
            }

            int crc = 0;
            string postDate = string.Empty;
            string sender = string.Empty;
            DateTime mailDateTime = DateTime.MinValue;

            // Incoming mail uses the sender and sent time. Outgoing mail uses the To text with
            // apostrophes removed, and the received time. Any other case leaves the sender empty,
            // which leads to the throw below.
            if (emailDirection == EMailDirection.Incoming)
            {
                sender = mailItem.SenderEmailAddress;
                mailDateTime = mailItem.SentOn;
            }
            else if (emailDirection == EMailDirection.Outgoing && mailItem.To != null)
            {
                // For outgoing mail with a null To the sender stays empty, so the id cannot be
                // made and the method throws.
                sender = mailItem.To.Replace("'", string.Empty);
                mailDateTime = mailItem.ReceivedTime;
            }

            //Some times strSentDate doesn't convert correctly in the backend due to database differences using
            //the short time "2:45:48 PM" makes it work every database + every way
            postDate = string.Format("#{0} {1}#", mailDateTime.ToShortDateString(), mailDateTime.ToLongTimeString());

            // CBSP-2001: So appointments have a body of null now, whereas before they had a string.Empty.
            // In order to maintain backwards compat, we'll just query against length == 0.  The servlet
            // constructs the sql query now to query against the string.value of the emailIfno, so if it's
            // null we will query against "0" in place instead.
            string bodyLength = mailItem.Body == null ? "0" : mailItem.Body.Length.ToString();

            // postDate always contains the # delimiters, so in practice only the configuration and
            // the sender gate the call. Because the date and time text follow the current culture,
            // the same message can yield different ids under different cultures.
            if (currentConfiguration != null && !string.IsNullOrEmpty(sender) && !string.IsNullOrEmpty(postDate))
            {
                if (!_worker.GetCRC32(sender, postDate, bodyLength, ref crc))
                {
                    var exception = new Exception("A unique CRC value could not be created for a CRM email.");
                    if (ClientConfig.Instance.Logging)
                    {
                        MesaApi.AddinExceptionHandler.HandleException(exception, Guid.Empty, procedureName, procedure);
                    }
                    throw exception;
                }
            }
            else
            {
                var exception = new Exception("Could not obtain information needed to upload the e-mail to Torlaro.");
                if (ClientConfig.Instance.Logging)
                {
                    MesaApi.AddinExceptionHandler.HandleException(exception, Guid.Empty, procedureName, procedure);
                }
                throw exception;
            }

            if (ClientConfig.Instance.Logging)
            {
                string message = "Generated CRC value: " + crc;
                MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedureName, procedure);
            }

            return crc;
        }


        /// <summary>
        /// Forwards with the Automatic method and no link target; the 4-argument call with null
        /// resolves to the string-logId overload.
        /// </summary>
        public void UploadQueuedMessages(Guid uploadId, string logId = null)
        {
            UploadQueuedMessages(uploadId, AttachmentMethod.Automatic, null, null);
        }


        /// <summary>
        /// Forwards with an empty billing entry, no fields and no parent item.
        /// </summary>
        public void UploadQueuedMessages(Guid uploadId, AttachmentMethod attachmentMethod, NameGuidType objectToLinkTo, string logId = null)
        {
            UploadQueuedMessages(uploadId, attachmentMethod, objectToLinkTo, Guid.Empty, null, null, logId);
        }

        public void UploadQueuedMessages(Guid uploadId, AttachmentMethod attachmentMethod, NameGuidType objectToLinkTo, Guid billingEntryGuid, Dictionary<string, object> fieldsToSave = null, long? parentItemId = null, string logId = null)
        {
            // The uploader is called only for an active, enabled, online session. It is created
            // during PerformLogin, and UploadAsync returns without waiting for the upload.
            if (this._worker.LoggedIn && this.currentConfiguration.EnabledAddIn && !this.currentConfiguration.WorkOffline)
            {
                // Make a non-blocking call
                this._fileUploader.UploadAsync(uploadId, attachmentMethod, objectToLinkTo, billingEntryGuid, fieldsToSave, parentItemId, logId);
            }
        }

        /// <summary>
        /// The empty id is ignored, so this never clears the shared root offline folder.
        /// </summary>
        public void ClearUploadQueue(Guid uploadId)
        {
            if (uploadId != Guid.Empty)
            {
                _fileUploader.ClearTemporaryUploadDirectory(uploadId);
            }
        }

        public string GetUploadDirectory(Guid uploadId, string procedure = null)
        {
            return GetUploadDirectory(uploadId, true, procedure);
        }

        /// <summary>
        /// An empty upload id maps to OfflineMailPath itself; any other id maps to a subfolder
        /// named by its Guid text. With ensureExists the folder is created when absent.
        /// </summary>
        public string GetUploadDirectory(Guid uploadId, bool ensureExists, string procedure = null)
        {
            string procedureName = $"{nameof(MesaHelper)} {nameof(GetUploadDirectory)}";
            if (ClientConfig.Instance.Logging)
            {
                MesaApi.AddinExceptionHandler.HandleException($"Generating Upload Directory with uploadID: {uploadId}", Guid.Empty, procedureName, procedure);
            }

            string dir = string.Empty;

            if (uploadId != Guid.Empty)
            {
                dir = System.IO.Path.Combine(currentConfiguration.OfflineMailPath, uploadId.ToString());
            }
            else
            {
                dir = currentConfiguration.OfflineMailPath;
            }

            if (ensureExists && !System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
                if (ClientConfig.Instance.Logging)
                {
                    string message = $"path: {uploadId} Created";
                    MesaApi.AddinExceptionHandler.HandleException(message, Guid.Empty, procedureName, procedure);
                }
            }

            return dir;
        }
        #endregion

        #region Billing Entry Methods

        /// <summary>
        /// Sets the cross-reference field on both the billing entry and the email. Then it saves
        /// the billing entry first and the email second. Nothing is caught, so a failed load or
        /// save throws to the caller.
        /// </summary>
        public void LinkBillingEntryAndEmail(Guid billingEntryGuid, Guid emailGuid)
        {
            // Link the Billing Entry to the email.    

            ItemsModel billingEntry = new ItemsModel();
            // Both models load synchronously, so each save below works on current server data.
            billingEntry.Initialize(_worker.MesaApiUi);
            billingEntry.GetDataWait(billingEntryGuid);
            billingEntry.SetValue((int)FieldID.ChargeListEmailItem, emailGuid);

            // Link the email to the Billing Entry
            ItemsModel email = new ItemsModel();
            email.Initialize(_worker.MesaApiUi);
            email.GetDataWait(emailGuid);
            email.SetValue((int)FieldID.ChargeEmailBillingListItem, billingEntryGuid);

            // Perform the save.
            billingEntry.Save(new Dictionary<string, object>());
            email.Save(new Dictionary<string, object>());
        }
       #endregion

        /// <summary>
        /// Gets the recipients of the message in the active inspector, or the valid email addresses
        /// of the selected Outlook items.
        /// </summary>
        /// <returns></returns>
        public List<string> SelectedMails(ThisAddIn outlookApplication)
        {
            // An open mail with a To line wins, returning its raw To text as the single element
            // without splitting or exclude filtering. Otherwise the selected mails are run through
            // GetValidEmailAddresses.
            Inspector insp = null;
            insp = outlookApplication.Application.ActiveInspector();
            if (insp != null)
            {
                // The direct cast throws when the open inspector shows something other than a mail
                // item. A mail with no To text falls through to the explorer selection.
                MailItem mailItem = (MailItem)insp.CurrentItem;
                if (mailItem != null && mailItem.To != null)
                {
                    return new List<string>() { mailItem.To };
                }
            }

            List<cbMailItem> cbMailItemList = new List<cbMailItem>(outlookApplication.Application.ActiveExplorer().Selection.Count);
            foreach (object selectedItem in outlookApplication.Application.ActiveExplorer().Selection)
            {
                MailItem mailItem = selectedItem as MailItem;
                // Received messages
                if (mailItem != null)
                {
                    MAPIFolder currentFolder = outlookApplication.Application.ActiveExplorer().CurrentFolder;
                    if (currentFolder != null)
                    {
                        EMailDirection mailDirection = EMailDirection.Incoming;
                        if (currentFolder.Name == "Sent Items")
                        {
                            mailDirection = EMailDirection.Outgoing;
                        }

                        EMailDirection emailDirection = mailDirection;
                        // Same direction rule as GetSelectedEmails: outside Sent Items, an item
                        // without ReceivedByName counts as outgoing.
                        if (mailDirection == EMailDirection.Incoming && String.IsNullOrEmpty(mailItem.ReceivedByName))
                        {
                            emailDirection = EMailDirection.Outgoing;
                        }
                        else
                        {
                            emailDirection = mailDirection;
                        }

                        cbMailItemList.Add(new cbMailItem(mailItem, emailDirection));
                    }
                }
            }

            return GetValidEmailAddresses(cbMailItemList);
        }

        /// <summary>
        /// The product id is parsed as a Guid and its Price field read as text; unparsable or
        /// missing prices become 0.
        /// </summary>
        public decimal GetBillingCodePrice(string productID)
        {
            Guid g = MesaUtilsBase.ParseGuid(productID);
            string price = MesaUtilsBase.ParseString(_requestManager.GetFieldValue(g, (int)SchemaObjectType.Products, (int)FieldID.Price));
            return MesaUtilsBase.ParseDecimal(price, 0);
        }
        /// <summary>
        /// -1 is passed as the sub type for the unfiltered list.
        /// </summary>
        public List<CBKeyValueDescription> CBGetBillingCodes()
        {
            return CBGetBillingCodes(-1);
        }

        public List<CBKeyValueDescription> CBGetBillingCodes(int subType)
        {
            List<CBKeyValueDescription> productList = new List<CBKeyValueDescription>();
            // The "Select..." entry with an empty key is always first, even when the user is
            // signed out or the lookup fails.
            productList.Add(new CBKeyValueDescription("", "Select...", ""));

            if (LoggedIn())
            {
                try
                {
                    FilterResult filterResult = MesaApi.OutlookRequestManager.Instance.FilterItemList((int)SchemaObjectType.Products, -1, -1, Guid.Empty, subType);

                    if (filterResult.RowCount > 0)
                    {
                        // All matching rows are fetched as one page, starting at index 1 and sized
                        // to the filter's row count, with description, taxable and price fields.
                        ObjectListRequest objectRequest = new ObjectListRequest() { ObjectType = (int)SchemaObjectType.Products, ResultsId = filterResult.ResultsId, PageSize = filterResult.RowCount, StartIndex = 1, Fields = new List<int>() { (int)FieldID.Description, (int)FieldID.IsTaxable, (int)FieldID.Price }, PropertyFields = new List<ObjectField>() { ObjectField.ObjectType } };
                        ObjectListResult objectResult = MesaApi.OutlookRequestManager.Instance.ObjectListRequest(objectRequest);

                        if (objectResult != null && !MesaUtilsBase.CollectionIsNullOrEmpty<BasicObject>(objectResult.Objects))
                        {
                            ProductModel pModel;
                            foreach (BasicObject bObj in objectResult.Objects)
                            {
                                pModel = GetProduct(bObj);
                                // Location-type products are left out here because
                                // CBGetLocationCodes serves them.
                                if (pModel != null && pModel.ProductType != (int)ProductTypes.Location)
                                {
                                    productList.Add(new CBKeyValueDescription() { Key = pModel.ObjectId.ToString(), Value = pModel.Name, Description = pModel.Description });
                                }
                            }
                        }
                    }

                }
                catch (Exception err)
                {
                    ShowErrMsg("Unable to retrieve Billing Codes.\r\n\r\nReason: " + err.Message);
                }
            }
            else
            {
                ShowErrMsg("Unable to retrieve Billing Codes. User not logged in");
            }
            return productList;
        }

        public List<CBKeyValueDescription> CBGetLocationCodes()
        {
            return CBGetLocationCodes(-1);
        }

        /// <summary>
        /// Built like CBGetBillingCodes but keyed by location id and named by location name; no
        /// data fields are requested. Errors and a signed-out user are reported, and the
        /// placeholder list is returned.
        /// </summary>
        public List<CBKeyValueDescription> CBGetLocationCodes(int subType)
        {
            List<CBKeyValueDescription> locationCodeList = new List<CBKeyValueDescription>();
            locationCodeList.Add(new CBKeyValueDescription("", "Select...", ""));

            if (LoggedIn())
            {
                try
                {
                    FilterResult filterResult = MesaApi.OutlookRequestManager.Instance.FilterItemList((int)SchemaObjectType.LocationCodes, -1, -1, Guid.Empty, subType);

                    if (filterResult.RowCount > 0)
                    {
                        ObjectListRequest objectRequest = new ObjectListRequest() { ObjectType = (int)SchemaObjectType.LocationCodes, ResultsId = filterResult.ResultsId, PageSize = filterResult.RowCount, StartIndex = 1, PropertyFields = new List<ObjectField>() { ObjectField.ObjectType } };
                        ObjectListResult objectResult = MesaApi.OutlookRequestManager.Instance.ObjectListRequest(objectRequest);

                        if (objectResult != null && !MesaUtilsBase.CollectionIsNullOrEmpty(objectResult.Objects))
                        {
                            LocationCodeModel lModel;
                            foreach (BasicObject bObj in objectResult.Objects)
                            {
                                lModel = GetLocationCode(bObj);
                                if (lModel != null)
                                {
                                    locationCodeList.Add(new CBKeyValueDescription() { Key = lModel.LocationId.ToString(), Value = lModel.LocationName });
                                }
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    ShowErrMsg("Unable to retrieve Location Codes.\r\n\r\nReason: " + err.Message);
                }
            }
            else
            {
                ShowErrMsg("Unable to retrieve Location Codes. User not logged in");
            }

            return locationCodeList;
        }

        /// <summary>
        /// A private helper method
        /// </summary>
        /// <param name="productData"></param>
        /// <returns>The product based on the object given.  Returns null if the object is null</returns>
        static ProductModel GetProduct(BasicObject productData)
        {
            // A product type that cannot be parsed becomes ProductTypes.Invalid, and an unparsable
            // price falls back to ParseDecimal's default.
            if (productData != null)
            {
                return new ProductModel()
                {
                    ProductType = MesaUtilsBase.ParseInteger(productData.GetDataValue((int)FieldID.ProductType), (int)ProductTypes.Invalid),
                    Description = productData.GetDisplayValue((int)FieldID.Description),
                    IsTaxable = MesaUtilsBase.ParseBoolean(productData.GetDisplayValue((int)FieldID.IsTaxable)),
                    Name = productData.Name,
                    ObjectId = productData.ObjectId,
                    Price = MesaUtilsBase.ParseDecimal(productData.GetDisplayValue((int)FieldID.Price))
                };
            }
            return null;
        }

        /// <summary>
        /// A private helper method
        /// </summary>
        /// <param name="locationData"></param>
        /// <returns>The LocationCode based on the object given.  Returns null if the object is null</returns>
        static LocationCodeModel GetLocationCode(BasicObject locationData)
        {
            // Only the type, name and id are filled in for a location code.
            if (locationData != null)
            {
                return new LocationCodeModel()
                {
                    ProductType = MesaUtilsBase.ParseInteger(locationData.GetDataValue((int)FieldID.ProductType), (int)ProductTypes.Invalid),
                    LocationName = locationData.Name,
                    LocationId = locationData.ObjectId
                };
            }
            return null;
        }

        /// <summary>
        /// Gets linked objects for the addresses, sorted by link level and then by name. Objects
        /// above level 1 are kept only when the server registry value IncludeLinkedObjects reads
        /// "true" in any letter case. For example, with that value false, objects at levels 1 and 2
        /// yield only the level-1 ones.
        /// </summary>
        public List<Attachable> GetAttachables(List<String> emailAddresses, List<int> linkedTypes)
        {
            List<Attachable> attachables = new List<Attachable>();
            Attachable attachable = null;

            List<LinkedObject> linkedObjects = _worker.MesaApiUi.EmailAddressGetAllLinkedItems(emailAddresses, linkedTypes);
            if (!MesaUtilsBase.CollectionIsNullOrEmpty<LinkedObject>(linkedObjects))
            {
                linkedObjects.Sort(delegate (MesaUtilities.LinkedObject p1, MesaUtilities.LinkedObject p2)
                {
                    int result = p1.LinkedLevel.CompareTo(p2.LinkedLevel);
                    if (result == 0)
                    {
                        return p1.Name.CompareTo(p2.Name);
                    }
                    return result;
                });

                string strLinkedLevel = _requestManager.GetServerRegistryValue("OLAddin", "IncludeLinkedObjects");
                bool bLinkedLevel = false;
                if (!string.IsNullOrEmpty(strLinkedLevel))
                {
                    bLinkedLevel = strLinkedLevel.ToLower() == "true" ? true : false;
                }

                LinkedObject linkedObject;
                for (int i = 0; i < linkedObjects.Count; i++)
                {
                    linkedObject = linkedObjects[i];

                    // Filter out linked level greater than 1, when the
                    // "IncludeLinkedObjects" setting is false
                    if (bLinkedLevel || (!bLinkedLevel && linkedObject.LinkedLevel == 1))
                    {
                        // Each attachable takes the singular name of the first schema object
                        // returned for its type; when the list is null the name is left unset.
                        attachable = new Attachable();
                        attachable.Id = linkedObject.ObjectId;
                        attachable.Name = linkedObject.Name;
                        attachable.AdditionalInfo = string.Empty;
                        SchemaObject[] schemaObjects = _requestManager.GetObjectTypeList(true, linkedObject.ObjectType);
                        if (schemaObjects != null)
                        {
                            attachable.ObjectName = schemaObjects[0].SingularName;
                        }

                        attachable.ObjectType = linkedObject.ObjectType;
                        attachable.BeginGroup = false;
                        attachable.LinkedLevel = linkedObject.LinkedLevel;
                        attachables.Add(attachable);
                    }
                }
            }
            return attachables;
        }

        /// <summary>
        /// Keeps only linked objects whose type equals the billable type's id, so before
        /// SetBillableType, or on a server without one, the result is empty.
        /// </summary>
        public List<NameGuidType> GetLinkedObjectList(List<String> emails, List<int> linkedTypes)
        {
            List<NameGuidType> nameGuidTypes = new List<NameGuidType>();
            
            List<LinkedObject> linkedObjects = _worker.MesaApiUi.EmailAddressGetAllLinkedItems(emails, linkedTypes);
            if (!MesaUtilsBase.CollectionIsNullOrEmpty<LinkedObject>(linkedObjects))
            {
                LinkedObject linkedObject;
                for (int i = 0; i < linkedObjects.Count; i++)
                {
                    linkedObject = linkedObjects[i];

                    // Filter in the linked-level as its the only one with valid types
                    if (this.BillableType != null && linkedObject.ObjectType == this.BillableType.Id)
                    {
                        nameGuidTypes.Add(new NameGuidType() { GuidId = linkedObject.ObjectId, Name = linkedObject.Name ,Type = linkedObject.ObjectType});
                    }
                }
            }

            return nameGuidTypes;
        }

        /// <summary>
        /// This method displays a notification in the tray, good for debugging... 
        /// </summary>
        /// <param name="timeout"></param>
        /// <param name="tipTitle"></param>
        /// <param name="tipText"></param>
        /// <param name="tipIcon"></param>
        /// <param name="trayIcon"></param>
        public void CBShowNotification(int timeout, string tipTitle, string tipText, ToolTipIcon tipIcon, Icon trayIcon)
        {
            // Each call creates a new tray icon, and CBBalloonTipClosed disposes it when the
            // balloon closes.
            NotifyIcon trayIconObj = new NotifyIcon();
            trayIconObj.Visible = true;
            trayIconObj.Icon = trayIcon;
            trayIconObj.ShowBalloonTip(timeout, tipTitle, tipText, tipIcon);
            trayIconObj.BalloonTipClosed += new EventHandler(CBBalloonTipClosed);
        }

        /// <summary>
        /// Disposing removes the icon from the tray once its balloon has been closed.
        /// </summary>
        private void CBBalloonTipClosed(object sender, EventArgs e)
        {
            ((NotifyIcon)sender).Dispose();
        }

        /// <summary>
        /// Picks the first billable object type on the server's navigation bar and stores a
        /// SchemaObject with only its Id set. If none is billable, _BillableType is set to null.
        /// </summary>
        private void SetBillableType()
        {
            var billableType = null as SchemaObject;
            var billableObjectType = 0;
            var availableObjectTypes = this._requestManager.GetNavigationBar();
            foreach (var objType in availableObjectTypes.ObjectTypes)
            {
                if (objType.IsBillable)
                {
                    // CBSP-1690: use the first billable object type
                    billableObjectType = objType.ObjectType;
                    break;
                }
            }

            // Only a positive type id counts as found; a zero or negative id is treated as no
            // billable type.
            if (billableObjectType > 0)
            {
                billableType = new SchemaObject();
                billableType.Id = billableObjectType;
                this._BillableType = billableType;
            }
            else
            {
                this._BillableType = billableType;
            }
        }

        #endregion

        #endregion
    }
}
