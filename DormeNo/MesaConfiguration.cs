/*
 * Holds the add-in's runtime settings for Outlook. The constructor runs Init, which creates a
 * per-user offline mail folder under roaming application data, loads OutlookConfig and copies the
 * active server's login details from ClientConfig into the public Connection fields. It then fills
 * the table of folder names that scans skip and creates the MesaHelper. Several flags pass
 * straight through to the loaded OutlookConfig, and SaveSettings writes the Connection fields back
 * to ClientConfig before saving OutlookConfig. The remaining methods fetch mail items by Outlook
 * entry ID, read and write integer user properties that record processing and billing choices on
 * them, and handle logout and shutdown.
 */
namespace DormeNo
{
    using System;
    using System.Collections;
    using System.IO;
    using MesaApi;

    using Mesa.Config;
    using MesaSecurity;

    using MesaUtilities;
    using MesaUIMgr;
    using Microsoft.Office.Interop.Outlook;
    using Microsoft.Office.Tools.Outlook;
    using System.Security;
    using System.Windows.Forms;
    using System.Xml;
    using static DormeNo.MesaHelper;

    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class MesaConfiguration
    {
        private const string OFFLINEMAILS = @"OfflineEmails";
        /// <summary>
        /// Passed as the second argument to EncryptionHelper.EncryptDPAPI together with the
        /// password in SavePassword.
        /// </summary>
        private static string MESAAPPLICATIONNAME = "TorlaroOutlookAddin";
        private Microsoft.Office.Interop.Outlook._NameSpace _outlookNamespace = null;
        public MesaHelper CrmHelp = null;
        /// <summary>
        /// Filled elsewhere. SaveExcludeList serialises only those values that are ExcludeItem
        /// instances and ignores the keys.
        /// </summary>
        public Hashtable hshTblExcludeList;
        /// <summary>
        /// Keys are lower-case folder names with empty values, so only key lookup matters; see
        /// ExcludedFolderFromScan.
        /// </summary>
        public Hashtable hshTblExcludedFolders;
        /// <summary>
        /// Backing store for most of the flag properties below; it is assigned in Init and stays
        /// null if loading fails there.
        /// </summary>
        private OutlookConfig configurationInformation;
        private int _maxFileSize = 0;
        private bool _autoAttachDisabled = false;
        private bool _savePasswordAfterLogin = false;
        /// <summary>
        /// These three fields and ConnectionSSOUserProfile are filled by RetrieveLoginInformation
        /// during construction and written back by SetLoginInformation when SaveSettings runs.
        /// </summary>
        public string ConnectionLoginPwd = string.Empty;
        public string ConnectionAvailableServer = string.Empty;
        public string ConnectionLoginName = string.Empty;
        private string offlineMailPath = string.Empty;

        public MesaConfiguration(ThisAddIn outlookApp)
        {
            // Init runs before _outlookApp is assigned, so it only reads files and ClientConfig
            // and does not touch Outlook.
            Init();
            AddExcludedFolders();
            _outlookApp = outlookApp;
            this._outlookNamespace = outlookApp.Application.Session;
            // MesaHelper receives this instance, so the configuration must be fully initialised
            // before it is built.
            if (_outlookApp != null)
                this.CrmHelp = new MesaHelper(this, this._outlookApp);
        }
        /// <summary>
        /// Held only in this object; unlike the OutlookConfig-backed flags, SaveSettings does not
        /// persist it.
        /// </summary>
        public int MaxFileSize
        {
            get { return _maxFileSize; }
            set { _maxFileSize = value; }
        }

        /// <summary>
        /// Reads and writes go straight to the loaded OutlookConfig, so a change reaches disk only
        /// when SaveSettings calls Save.
        /// </summary>
        public bool AutoAttachIncoming
        {
            get { return configurationInformation.AutoAttachIncoming; }
            set { configurationInformation.AutoAttachIncoming = value; }
        }
        public bool AutoAttachIncomingCC
        {
            get { return configurationInformation.AutoAttachIncomingCC; }
            set { configurationInformation.AutoAttachIncomingCC = value; }
        }
        /// <summary>
        /// A plain in-memory flag, separate from the AutoAttach switches that are stored in
        /// OutlookConfig.
        /// </summary>
        public bool AutoAttachDisabled
        {
            get { return _autoAttachDisabled; }
            set { _autoAttachDisabled = value; }
        }
        public bool AutoAttachOutgoing
        {
            get { return configurationInformation.AutoAttachOutgoing; }
            set { configurationInformation.AutoAttachOutgoing = value; }
        }
        public bool AutoAttachOutgoingCC
        {
            get { return configurationInformation.AutoAttachOutgoingCC; }
            set { configurationInformation.AutoAttachOutgoingCC = value; }
        }
        public bool AutoAttachOutgoingBCC
        {
            get { return configurationInformation.AutoAttachOutgoingBCC; }
            set { configurationInformation.AutoAttachOutgoingBCC = value; }
        }
        public bool AutoLogin
        {
            get { return configurationInformation.AutoLogin; }
            set { configurationInformation.AutoLogin = value; }
        }
        public bool WorkOffline
        {
            get { return configurationInformation.WorkOffline; }
            set { configurationInformation.WorkOffline = value; }
        }

        /// <summary>
        /// Loaded from ClientConfig.SavePassword in RetrieveLoginInformation and copied back in
        /// SetLoginInformation. It decides whether a non-empty password replaces the stored one.
        /// </summary>
        public bool SavePasswordAfterLogin
        {
            get { return _savePasswordAfterLogin; }
            set { _savePasswordAfterLogin = value; }
        }

        /// <summary>
        /// For SSO login only
        /// </summary>
        public MesaUtilities.SSOUserProfile ConnectionSSOUserProfile { get; set; }

        public bool EnabledAddIn
        {
            get { return configurationInformation.EnabledAddIn; }
            set { configurationInformation.EnabledAddIn = value; }
        }

        /// <summary>
        /// XmlIgnore keeps the path out of any XmlSerializer output, because it is computed again
        /// from the user's profile each time Init runs.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string OfflineMailPath { get { return offlineMailPath; } set { offlineMailPath = value; } }


        #region "Config Methods"

        /// <summary>
        /// Runs in this order: folder set-up, then config load, then login retrieval. Any exception
        /// is logged and shown in one message, and later steps are skipped, so
        /// configurationInformation can remain null.
        /// </summary>
        private void Init()
        {
            string procedure = string.Empty;
            try
            {
                string applicationDataFolder = GetApplicationDirectory();

                // Offline mail is kept per Windows user, under the "Torlaro" folder in roaming
                // application data, for example "...\Torlaro\<user>\OfflineEmails".
                offlineMailPath = Path.Combine(applicationDataFolder, OFFLINEMAILS);
                if (Directory.Exists(offlineMailPath) == false)
                {
                    Directory.CreateDirectory(offlineMailPath);
                }

                // Must finish before the flag properties are used, since they all dereference
                // configurationInformation.
                configurationInformation = OutlookConfig.Load();
                // Reads ClientConfig.Instance, which is separate from the OutlookConfig just
                // loaded.
                RetrieveLoginInformation();
            }
            catch (Exception e)
            {
                string procName = string.Format("{0} {1}", GetType().Name, "Init");
                AddinExceptionHandler.HandleException(e, procName: procName);
                AddinExceptionHandler.ShowFormatedErrMsg("A problem was encountered while initialising the configuration of the add-in. " +
                    "Here is the error information: " + e.Message);
            }
        }

        /// <summary>
        /// Get the application directory. If it does not exist then create 
        /// </summary>
        private string GetApplicationDirectory()
        {
            // Combines the roaming application data path with the fixed folder name, for example
            // "C:\Users\ann\AppData\Roaming\Torlaro".
            string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Torlaro");

            //Creating sub folder for seperate user
            string username = Environment.UserName;
            // The user name becomes a path segment, so two Windows accounts on one machine keep
            // separate folders. CreateDirectory also creates the missing "Torlaro" parent.
            string userDataFolder = Path.Combine(appDataFolder, username);
            if (Directory.Exists(userDataFolder) == false)
            {
                Directory.CreateDirectory(userDataFolder);
            }
            return userDataFolder;
        }

        /// <summary>
        /// Builds an "excludes" root holding one "exclude" element per ExcludeItem, each with email
        /// and desc attributes, and hands the XML text to CrmHelp. Errors are only shown to the
        /// user, not rethrown.
        /// </summary>
        public void SaveExcludeList()
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            try
            {
                System.Xml.XmlNode xmlNode;
                ExcludeItem oExcludeItem = null;

                // A new XmlDocument has no DocumentElement, so this is null and the root element
                // is created on the next line.
                xmlNode = xmlDoc.DocumentElement;

                if (xmlNode == null)
                    xmlNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "excludes", "");

                IDictionaryEnumerator enm = this.hshTblExcludeList.GetEnumerator();
                while (enm.MoveNext())
                {
                    if (enm.Value is ExcludeItem)
                    {
                        oExcludeItem = (ExcludeItem)enm.Value;
                        System.Xml.XmlNode newNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "exclude", "");
                        System.Xml.XmlAttribute newAttribute = xmlDoc.CreateAttribute("email");
                        newAttribute.InnerText = oExcludeItem.Email;

                        newNode.Attributes.Append(newAttribute);
                        newAttribute = xmlDoc.CreateAttribute("desc");
                        newAttribute.InnerText = oExcludeItem.Desc;
                        newNode.Attributes.Append(newAttribute);

                        xmlNode.AppendChild(newNode);
                        // Appending the root to the document again on each pass only moves it back
                        // into place as the single root. If no ExcludeItem is present, the
                        // document stays without any element.
                        xmlDoc.AppendChild(xmlNode);
                    }
                }
                CrmHelp.SaveExcludeList(xmlDoc.OuterXml);
            }
            catch (Exception oExcept)
            {
                ShowErrMsg("Unable to properly save the exclude list.\r\n\r\nReason: " + oExcept.Message);
            }
        }

        /// <summary>
        /// Matches case-insensitively by lower-casing the name first. For example, "Drafts" becomes
        /// "drafts" and is excluded, while "Inbox" is not. An empty name returns false without any
        /// lookup.
        /// </summary>
        public bool ExcludedFolderFromScan(string folderName)
        {
            bool isExcluded = false;
            if (folderName.Length > 0)
                isExcluded = hshTblExcludedFolders.ContainsKey(folderName.ToLower());
            return isExcluded;
        }

        /// <summary>
        /// Add the system or well-known like drafts, outbox etc.
        /// </summary>
        private void AddExcludedFolders()
        {
            // The initial capacity of 9 equals the number of entries added below. Add throws on a
            // duplicate key, so each name may appear only once.
            hshTblExcludedFolders = new System.Collections.Hashtable(9);
            hshTblExcludedFolders.Add("outbox", "");
            hshTblExcludedFolders.Add("calendar", "");
            hshTblExcludedFolders.Add("contacts", "");
            hshTblExcludedFolders.Add("journal", "");
            hshTblExcludedFolders.Add("notes", "");
            hshTblExcludedFolders.Add("tasks", "");
            hshTblExcludedFolders.Add("drafts", "");
            // Both spellings of the junk folder are listed because the lookup is an exact,
            // whole-name match.
            hshTblExcludedFolders.Add("junk e-mail", "");
            hshTblExcludedFolders.Add("junk email", "");
        }

        /// <summary>
        /// SetLoginInformation must run first so that ClientConfig already holds the current
        /// Connection values when the settings are saved. The cursor is reset after the catch, so
        /// it also resets when saving fails.
        /// </summary>
        public void SaveSettings()
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                SetLoginInformation();
                configurationInformation.Save();
            }
            catch (Exception e)
            {
                ShowErrMsg("Unable to properly save the Torlaro add-in settings.\r\n\r\nReason: " + e.Message);
            }
            Cursor.Current = Cursors.Default;
        }

        private void SavePassword()
        {
            // EncryptDPAPI returns an error text rather than throwing; any non-empty result counts
            // as failure and is shown to the user.
            string errorMessage = EncryptionHelper.EncryptDPAPI(ConnectionLoginPwd, MESAAPPLICATIONNAME);
            if (errorMessage.Length > 0)
            {
                ShowErrMsg("Unable to properly save the password.\r\n\r\nReason: " + errorMessage);
            }
        }

        /// <summary>
        /// Retrieve Username, Password and active profile from configuration
        /// </summary>
        private void RetrieveLoginInformation()
        {
            string userName = string.Empty;
            string password = string.Empty;
            string activeProfile = string.Empty;
            SSOUserProfile sso = null;

            try
            {
                // Profile choice falls back in order: LastOutlookServer, then LastServerConnected,
                // then the FriendlyName of the first server in ServerList. For example, with both
                // names empty and servers "A" and "B", the profile becomes "A".
                SavePasswordAfterLogin = ClientConfig.Instance.SavePassword;

                activeProfile = ClientConfig.Instance.LastOutlookServer;
                if (activeProfile.IsNullOrEmpty())
                {
                    activeProfile = ClientConfig.Instance.LastServerConnected;
                    if (activeProfile.IsNullOrEmpty() && ClientConfig.Instance.ServerList.Count > 0)
                        activeProfile = ClientConfig.Instance.ServerList[0].FriendlyName;
                }

                if (!string.IsNullOrEmpty(activeProfile))
                {
                    CbServerInfo currentServerInfo = ClientConfig.Instance.GetServerByName(activeProfile);
                    if (currentServerInfo != null)
                    {
                        userName = currentServerInfo.UserName;
                        password = currentServerInfo.Password;
                        sso = currentServerInfo.SSOUserProfile;
                    }
                }

                // Normalises nulls to empty strings so callers can use Length and string
                // comparisons on the Connection fields without null checks.
                if (activeProfile == null)
                    activeProfile = string.Empty;
                if (userName == null)
                    userName = string.Empty;
                if (password == null)
                    password = string.Empty;

                // A stored SSO profile that has no access token is discarded, so
                // ConnectionSSOUserProfile is either null or carries a token.
                if (sso != null && string.IsNullOrEmpty(sso.AccessToken))
                    sso = null;

                ConnectionAvailableServer = activeProfile;
                ConnectionLoginName = userName;
                ConnectionLoginPwd = password;
                ConnectionSSOUserProfile = sso;
            }
            catch (Exception e)
            {
                string procName = string.Format("{0} {1}", GetType().Name, "RetrieveLoginInformation");
                AddinExceptionHandler.HandleException(e, procName: procName);
                AddinExceptionHandler.ShowFormatedErrMsg("A problem was encountered while retrieving password.  Here is the error information: " + e.Message);
            }
        }

        /// <summary>
        /// Save Username, Password and Active Profile to configuration.
        /// </summary>
        private void SetLoginInformation()
        {
            try
            {
                ClientConfig.Instance.SavePassword = this.SavePasswordAfterLogin;
                ClientConfig.Instance.LastOutlookServer = this.ConnectionAvailableServer;
                // If no server matches the name, which includes an empty name, only SavePassword
                // and LastOutlookServer change.
                CbServerInfo currentServerInfo = ClientConfig.Instance.GetServerByName(this.ConnectionAvailableServer);

                if (currentServerInfo != null)
                {
                    currentServerInfo.UserName = this.ConnectionLoginName;
                    // The stored password is replaced only when saving is enabled and a password
                    // was entered. An empty ConnectionLoginPwd leaves the previous stored value
                    // unchanged. The user name and SSO profile are always overwritten, and the SSO
                    // profile may be overwritten with null.
                    if (ClientConfig.Instance.SavePassword && !this.ConnectionLoginPwd.IsNullOrEmpty())
                        currentServerInfo.Password = this.ConnectionLoginPwd;
                    currentServerInfo.SSOUserProfile = this.ConnectionSSOUserProfile;
                }

            }
            catch (Exception e)
            {
                string procName = string.Format("{0} {1}", GetType().Name, "SetLoginInformation");
                AddinExceptionHandler.HandleException(e, procName: procName);
                AddinExceptionHandler.ShowFormatedErrMsg("Unable to properly save your configuration.", e.Message);
            }
        }

        public void ShowErrMsg(string msg)
        {
            AddinExceptionHandler.ShowFormatedErrMsg(msg);
        }
        /// <summary>
        /// Logs off the Outlook session and quits Outlook before logging out of CrmHelp.
        /// _outlookApp is cleared so that a second call skips the Outlook steps.
        /// </summary>
        public void ShutDown()
        {
            try
            {
                if (_outlookApp != null)
                {
                    _outlookApp.Application.Session.Logoff();
                    _outlookApp.Application.Quit();
                    _outlookApp = null;
                }
                if (CrmHelp != null)
                {
                    CrmHelp.Logout();
                }
            }
            catch (Exception e)
            {
                string procName = string.Format("{0} {1}", GetType().Name, "ShutDown");
                AddinExceptionHandler.HandleException(e, procName: procName);
                AddinExceptionHandler.ShowFormatedErrMsg("A problem was encountered while shutting down the add-in.  Here is the error information: " + e.Message);
            }
        }

        /// <summary>
        /// For all things that needs to be done before shutting down
        /// </summary>
        public void OnApplicationQuit()
        {
            // Unlike the other handlers, failures here are only logged and no message is shown, so
            // quitting continues without interruption.
            try
            {
                // Log out of Online software if user chooses not to automatically login
                if (!this.AutoLogin && this.CrmHelp != null)
                {
                    this.CrmHelp.Logout();
                }
            }
            catch (Exception e)
            {
                string procName = string.Format("{0} {1}", GetType().Name, "OnApplicationQuit");
                AddinExceptionHandler.HandleException(e, procName: procName);
            }
        }
        #endregion

        #region "MailBox utility"

        /// <summary>
        /// Returns true when an item was found and stored in mailItem. A missing entry ID produces
        /// a COMException with a known message, which returns false without logging.
        /// </summary>
        public bool GetEmailItemWithOutlookId(string outlookEntryId, ref MailItem mailItem, string procedure = null)
        {
            bool ok = false;
            string errMsg = string.Empty;
            string thisProcedure = string.Format("{0} {1}", GetType().Name, "GetEmailItemWithOutlookId");

            try
            {
                // Refreshes the MAPI namespace on every call instead of reusing the one captured
                // in the constructor.
                this._outlookNamespace = this._outlookApp.Application.GetNamespace("MAPI");
                if (this._outlookNamespace != null)
                    mailItem = (MailItem)this._outlookNamespace.GetItemFromID(outlookEntryId);
                ok = mailItem != null;
            }
            catch (System.Runtime.InteropServices.COMException cEx)
            {
                if (cEx.Message != "The message you specified cannot be found.")
                    AddinExceptionHandler.HandleException(cEx, procName: thisProcedure);
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, procName: procedure);
            }
            return ok;
        }


        #endregion

        /// <summary>
        /// For business logic: delete or move mail
        /// </summary>
        /// <param name="emailProcessing"></param>
        public void SetEmailProcessing(ref MailItem mailItem, BulkItemProcessing emailProcessing)
        {
            try
            {
                // The enum is stored as its integer value in an Outlook user property and cast
                // back when read in GetEmailProcessing.
                OutlookUtils.SetUserProperty(mailItem, OutlookUtils.CBUserProperties.EmailProcessing, (int)emailProcessing);
            }
            catch (Exception ex)
            {
                string procName = string.Format("{0} {1}", GetType().Name, "SetEmailProcessing");
                AddinExceptionHandler.HandleException(ex, procName: procName);
            }
        }

        /// <summary>
        /// For business logic: billing or don't bill
        /// </summary>
        /// <param name="billingProcessing"></param>
        public void SetBillingProcessing(ref MailItem mailItem, BillingProcessing billingProcessing)
        {
            try
            {
                // Stored as an integer user property, in the same way as email processing, and
                // read back by GetBillingProcessing or TryGetBillingProcessing.
                OutlookUtils.SetUserProperty(mailItem, OutlookUtils.CBUserProperties.BillingProcessing, (int)billingProcessing);
            }
            catch (Exception ex)
            {
                string procName = string.Format("{0} {1}", GetType().Name, "SetBillingProcessing");
                AddinExceptionHandler.HandleException(ex, procName: procName);
            }
        }

        public BulkItemProcessing GetEmailProcessing(MailItem mailItem)
        {
            BulkItemProcessing value;
            try
            {
                // If reading the property fails, the result is BulkItemProcessing.Normal.
                value = (BulkItemProcessing)OutlookUtils.GetUserPropertyInt(mailItem, OutlookUtils.CBUserProperties.EmailProcessing);
            }
            catch
            {
                value = BulkItemProcessing.Normal;
            }
            return value;
        }


        /// <summary>
        /// Reading failures fall back to BillingProcessing.Normal, so callers cannot tell an unset
        /// property from an explicit Normal; use TryGetBillingProcessing for that.
        /// </summary>
        public BillingProcessing GetBillingProcessing(MailItem mailItem)
        {
            BillingProcessing value = BillingProcessing.Normal;
            try
            {
                value = (BillingProcessing)OutlookUtils.GetUserPropertyInt(mailItem, OutlookUtils.CBUserProperties.BillingProcessing);
            }
            catch
            {
                value = BillingProcessing.Normal;
            }
            return value;
        }


        /// <summary>
        /// Tries to get the Billing Processing flag of the mail item.
        /// </summary>
        /// <param name="mailItem"></param>
        /// <param name="value"></param>
        public bool TryGetBillingProcessing(MailItem mailItem, out BillingProcessing value)
        {
            value = BillingProcessing.Normal;
            bool b = false;

            try
            {
                int i;
                // The return value of TryGetUserPropertyInt becomes the result, while value is
                // always assigned from the out integer by casting.
                b = OutlookUtils.TryGetUserPropertyInt(mailItem, OutlookUtils.CBUserProperties.BillingProcessing, out i);
                value = (BillingProcessing)i;
            }
            catch
            {
                // An exception resets both outputs, giving false and Normal.
                b = false;
                value = BillingProcessing.Normal;
            }
            return b;
        }

        public bool MesaFlagExists(MailItem mailItem)
        {
            // Only checks whether the Flag user property is present; its value is not read.
            return OutlookUtils.UserPropertyExists(mailItem, OutlookUtils.CBUserProperties.Flag);
        }


    }
}
