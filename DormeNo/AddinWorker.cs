using MesaApi;
using MesaUtilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Mesa;
using Mesa.Config;
using Microsoft.Office.Interop.Outlook;
using MesaUI;
using System.Linq;
using Exception = System.Exception;
using SolvoTro;

namespace DormeNo
{
    public partial class AddinWorker
    {
        #region Private Members
        private MesaUtilities.CRC32 _crc32;
        private MesaConfiguration _configuration;
        private int _maxFileSize;
        private Mesa.MesaApiUi _mesaApiUi;

        private string _loginName;
        private string _loginPwd;
        private string _server;

        private MesaUtilities.SSOUserProfile _ssoUserProfile; 
        #endregion

        #region Public Properties
        public Mesa.MesaApiUi MesaApiUi
        {
            get { return this._mesaApiUi; }
        }
        public string LoginName { get { return _loginName; } set { _loginName = value; } }
        public string LoginPwd { get { return _loginPwd; } set { _loginPwd = value; } }
        public string Server { get { return _server; } set { _server = value; } }
        public SSOUserProfile SSOUserProfile { get { return _ssoUserProfile; } set { _ssoUserProfile = value; } } 
        /// <summary>
        /// Validity is checked on each read, not cached.
        /// </summary>
        public bool LoggedIn
        {
            get { return Mesa.MesaApi.ValidAPI(this._mesaApiUi); }
        }
        public bool IsSSOLoggedIn { get; set; }
        #endregion

        public AddinWorker(ThisAddIn outlookApp, MesaConfiguration configuration)
        {
            this._crc32 = new CRC32();
            this._mesaApiUi = new MesaApiUi();
            this._loginName = string.Empty;
            this._loginPwd = string.Empty;
            this._server = string.Empty;
            this._outlookApp = outlookApp;
            this._configuration = configuration;
        }

        #region Public Methods

        public void Login(bool autoLogin, bool? doSSOLogin = null)
        {
            // When the caller does not choose, the server decides. GetIsSSOLoginEnabled returns
            // false on any error or on an empty server, so the method then falls back to password
            // login.
            if (!doSSOLogin.HasValue)
                doSSOLogin = this.GetIsSSOLoginEnabled(this._server);

            if (doSSOLogin.Value)
            {
                this.Auth0Login(autoLogin, this.SSOUserProfile);
            }
            else
            {
                this.LegacyLogin();
            }
        }

        private void LegacyLogin()
        {
            // With no argument, Logout asks the API whether single sign-on is on, so the session
            // type is ended correctly before a new login.
            this.Logout();

            if (!string.IsNullOrEmpty(this._server))
            {
                Guid integrationId = Guid.Empty;
                string machineName = _mesaApiUi.GetMachineName(_server);
                MesaApi.OutlookRequestManager.Instance.ServerAddress = MesaApi.OutlookRequestManager.GetEndpointAddress(machineName);
                // The request manager must have ServerAddress set before this call. It logs in on
                // its own before the UI API does, and both sessions are used later. The returned
                // integration id is not used.
                OutlookRequestManager.Instance.Login(_loginName, _loginPwd, "WinOutlook", "Microsoft Outlook Add-in", ref integrationId);
                var loginMessage = this._mesaApiUi.LegacyLogin(false, ref this._loginName, this._loginPwd, ref this._server);

                if (!string.IsNullOrEmpty(loginMessage))
                {
                    // A non-empty message means the login failed. The method throws before the
                    // size limit is read, so _maxFileSize keeps its earlier value.
                    throw new Exception(loginMessage);
                }
                this._maxFileSize = this._mesaApiUi.GetEmailSizeLimit();
            }
        }

        private void Auth0Login(bool autoLogin, SSOUserProfile userProfile = null)
        {
            // The SSO session is always ended first, whatever state the previous login left
            // behind.
            this.Logout(true);

            if (!string.IsNullOrEmpty(this._server))
            {
                string machineName = _mesaApiUi.GetMachineName(_server);
                MesaApi.OutlookRequestManager.Instance.ServerAddress = MesaApi.OutlookRequestManager.GetEndpointAddress(machineName);
                string loginMessage;

                userProfile = this._mesaApiUi.Auth0Login(false, this._server, out loginMessage, userProfile, autoLogin);

                if (!string.IsNullOrEmpty(loginMessage))
                {
                    throw new Exception(loginMessage);
                }

                // A null profile without a message leaves the size limit unchanged, so
                // _maxFileSize keeps its previous value, which starts at 0.
                if (userProfile != null)
                {
                    this._maxFileSize = this._mesaApiUi.GetEmailSizeLimit();
                }
            }
        }

        public void Logout(bool? doSSOLogout = null)
        {
            // Only a null argument triggers a query to the server. An explicit true or false skips
            // the round trip.
            if (!doSSOLogout.HasValue && this._mesaApiUi != null)
            {
                string message;
                doSSOLogout = this._mesaApiUi.GetIsSSOLoginEnabled(out message);
            }

            if (this._mesaApiUi != null)
                this._mesaApiUi.Logout(doSSOLogout.Value);
        }

        /// <summary>
        /// Item_Read, Outlook generates a CRC unique ID used by compatability desktop email add-ins
        /// This method accepts an Email address and converts it into a CRC Id
        /// </summary>
        /// <param name="emailAddress">Email "From" address to convert into a unique crc id</param>
        /// <param name="emailTime"></param>
        /// <param name="bodyLength"></param>
        /// <param name="crcRet">return id of the crc</param>
        /// <returns>Boolean based on if a crc id was generated or not, if false the id returned will be 0</returns>
        public bool GetCRC32(string emailAddress, string emailTime, string bodyLength, ref int crcRet)
        {
            bool convertSuccess = false;

            string toHash = emailAddress + emailTime + bodyLength;

            if (this._crc32 != null && !string.IsNullOrEmpty(toHash))
            {
                try
                {
                    convertSuccess = this._crc32.ComputeHash(Encoding.UTF8.GetBytes(toHash), ref crcRet);
                }
                catch (Exception ex)
                {
                    //unable to compute has
                    string methodName = string.Format("{0} {1}", nameof(AddinWorker), nameof(GetCRC32));
                    MesaApi.AddinExceptionHandler.HandleException(ex, methodName: methodName);
                    // On failure the id is forced to 0 and the method returns false, matching the
                    // summary's contract.
                    crcRet = 0;
                }
            }
            return convertSuccess;
        }

        public string GetServerSetting(string settingKey)
        {
            return MesaApi.OutlookRequestManager.Instance.GetServerSetting(settingKey);
        }

        /// <summary>
        /// Retreives the list of emails marked to not track from outlook. This is a comma seperated list of email addresses.
        /// </summary>
        /// <returns>Users exlude list</returns>
        public string GetExcludeList()
        {
            Mesa.MesaApi.ValidAPI(this._mesaApiUi, false, true);
            string userSettings = string.Empty;
            DateTime settingsDate = DateTime.MinValue;

            // The exclude list comes back as a single comma-separated string. An error message
            // from the server is raised as an exception rather than returned.
            string msg2 = MesaApi.OutlookRequestManager.Instance.GetUserSettings((int)SettingsType.EmailExcludeList, ref userSettings, ref settingsDate);
            if (!string.IsNullOrEmpty(msg2))
            {
                throw new Exception(msg2);
            }
            return userSettings;

        }

        /// <summary>
        /// Saves the passed in setting to the user setting save area. This method is currently used to store the email address exclude list.
        /// </summary>
        /// <param name="settings">Email address exclude list to save</param>
        public void SaveExcludeList(string settings)
        {
            Mesa.MesaApi.ValidAPI(this._mesaApiUi, false, true);
            // The whole string replaces the stored list. Pass the complete list, not only the
            // additions.
            string msg2 = this._mesaApiUi.SaveUserSettings(SettingsType.EmailExcludeList, settings);
            if (!string.IsNullOrEmpty(msg2))
            {
                throw new Exception(msg2);
            }
        }

        /// <summary>
        /// Upload an email to the database together with the original MSG file
        /// </summary>
        /// <param name="emailInformation">Object containing all email metadate</param>
        /// <param name="msgFilePath">String pointing to the local MSG file to upload</param>
        /// <param name="crcId">Unique Email Id</param>
        /// <param name="createDate">Date of the email creation</param>
        /// <returns>The email guid of the email if successful or an empty guid on failure</returns>
        public Guid UploadEmail(MesaUtilities.Email emailInformation, string msgFilePath, int crcId, DateTime createDate, string logId = null)
        {
            string methodName = string.Format("{0} {1}", nameof(AddinWorker), nameof(UploadEmail));

            if (emailInformation == null)
            {
                throw new ArgumentNullException("emailInformation", "No email information was provided to upload");
            }



            if (ClientConfig.Instance.Logging)
                MesaApi.AddinExceptionHandler.HandleException("Upload Email", methodName: methodName, logId: logId);

            Guid id = Guid.Empty;

            try
            {
                id = this.GetEmailId(crcId);

                // Only an email the server does not already know is uploaded. For an existing
                // email its current id is returned and nothing is sent again.
                if (id == Guid.Empty)
                {
                    //Mark email as an MSG email independent of attachment code running or not, server uses this to determine if the email was uploaded with the MSG conversion
                    emailInformation.IsMSG = true;

                    //Just the email overview information
                    if (ClientConfig.Instance.Logging)
                        MesaApi.AddinExceptionHandler.HandleException("Uploading Email to DB", methodName: methodName, logId: logId);
                    // Upload order matters: the email record must exist first, because its id
                    // becomes the owner of the MSG file.
                    id = MesaApi.OutlookRequestManager.Instance.AddEmailMessage(emailInformation, crcId, createDate);

                    if (ClientConfig.Instance.Logging)
                        MesaApi.AddinExceptionHandler.HandleException("Uploaded Email Guid: " + id.ToString(), methodName: methodName, logId: logId);

                    //The email has been uploaded to the system successfully
                    if (ClientConfig.Instance.Logging)
                        MesaApi.AddinExceptionHandler.HandleException("Uploading MSG to DB", methodName: methodName, logId: logId);
                    Guid fileId = this.UploadMSG(id, msgFilePath, logId: logId);

                    // A failed MSG upload is only logged. The email id is still returned, so the
                    // caller cannot tell from the result alone that the MSG is missing.
                    if (fileId == Guid.Empty)
                    {
                        //Upload of MSG Failed
                        if (ClientConfig.Instance.Logging)
                            MesaApi.AddinExceptionHandler.HandleException("Unable to create MSG file", methodName: methodName, logId: logId);
                    }

                    if (ClientConfig.Instance.Logging)
                        MesaApi.AddinExceptionHandler.HandleException("Finished uploading MSG to DB. Quid: " + fileId.ToString(), methodName: methodName, logId: logId);
                }
            }
            catch (Exception ex)
            {
                //Unable to create MSG, default upload method failed
                MesaApi.AddinExceptionHandler.HandleException("Unable to create MSG file", ex, true, methodName: methodName, logId: logId);
            }
            finally
            {
                //Clear all the email attachments that are still on the users disk
                this.ClearAttachments(emailInformation, logId);
            }
            // Exceptions are logged and not rethrown. The caller gets Guid.Empty when the lookup
            // or email upload failed, and the finally block has already removed the attachment
            // temp files in every case.
            return id;
        }

        /// <summary>
        /// Uploads the MSG file to the database
        /// </summary>
        /// <param name="emailId">The associated email unique Item Id</param>
        /// <param name="xmlFilePath">the path of the XML file, the MSG file is going to be located in the same folder with the same name/action prefix</param>
        /// <returns></returns>
        private Guid UploadMSG(Guid emailId, string xmlFilePath, string logId = null)
        {
            string methodName = string.Format("{0} {1}", nameof(AddinWorker), nameof(UploadMSG));

            //Should be the same as the path for the XML file just with the extension changed, it will be located in the same directory
            if (xmlFilePath != null)
            {
                if (ClientConfig.Instance.Logging)
                    MesaApi.AddinExceptionHandler.HandleException("_____________ msg change extension: " + Path.ChangeExtension(xmlFilePath, ".msg") + "_____________", methodName: methodName, logId: logId);
                // The MSG sits beside the given file with only the extension swapped, e.g.
                // "C:\Temp\mail.xml" becomes "C:\Temp\mail.msg".
                string filePath = Path.ChangeExtension(xmlFilePath, ".msg");
                if (ClientConfig.Instance.Logging)
                    MesaApi.AddinExceptionHandler.HandleException("*****UploadMSG filePath: " + filePath + " ******** ", methodName: methodName, logId: logId);
                //Check to make sure the file is actually there, if so upload otherwise return false
                if (File.Exists(filePath))
                {
                    FileInfo headInfo = new FileInfo(filePath);

                    MesaFile emailMSG = new MesaFile();
                    emailMSG.MesaObjId = emailId;
                    emailMSG.FilePathAndName = headInfo.FullName;
                    emailMSG.FileName = headInfo.Name;
                    emailMSG.FileSize = headInfo.Length;
                    emailMSG.Modified = DateTime.Now;
                    // The uploader is recorded as owner, which needs a completed login so that
                    // UserData is populated.
                    emailMSG.OwnerId = MesaApi.OutlookRequestManager.Instance.UserData.UserId;

                    Guid fileId = this.MesaApiUi.UploadFile(emailMSG, UploadFileType.EmailMsg);
                    
                    if (fileId == Guid.Empty)
                    {
                        //Upload of MSG Failed
                        if (ClientConfig.Instance.Logging)
                            MesaApi.AddinExceptionHandler.HandleException("*****MSG FAILED UPLOAD******** ", methodName: methodName, logId: logId);
                    }
                    return fileId;
                }
                else
                {
                    MesaApi.AddinExceptionHandler.HandleException("Failed to find the MSG file at path: " + filePath, methodName: methodName, logId: logId);
                    return Guid.Empty;
                }
            }
            else
            {
                MesaApi.AddinExceptionHandler.HandleException("Failed to find the MSG file at path: " + xmlFilePath, methodName: methodName, logId: logId);
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Upload an attachment to the database
        /// </summary>
        /// <param name="emailId">Id of the email the attachment should be linked to</param>
        /// <param name="curAttach">Object containin the attachment meta data</param>
        private void UploadAttachment(Guid emailId, EmailAttachmentInfo curAttach)
        {
            //need to ensure that the attachment is not excluded.
            if (curAttach != null && !curAttach.Excluded)
            {
                // Only attachments not excluded by size and still on disk are uploaded.
                if (File.Exists(curAttach.TempFilePath))
                {
                    curAttach.EmailId = emailId;

                    MesaFile curFile = new MesaFile();
                    curFile.MesaObjId = emailId;
                    curFile.FilePathAndName = curAttach.TempFilePath;
                    curFile.FileName = curAttach.GetCbFileName();
                    curFile.FileSize = curAttach.FileSize;
                    curFile.Modified = DateTime.Now;
                    curFile.OwnerId = MesaApi.OutlookRequestManager.Instance.UserData.UserId;

                    this.MesaApiUi.UploadFile(curFile, UploadFileType.EmailAttachment);
                }
                else
                {
                    // A missing temp file is treated like a size exclusion, and the path is
                    // cleared so ClearAttachments skips it.
                    curAttach.Excluded = true;
                    curAttach.TempFilePath = string.Empty;
                }
            }
        }

        /// <summary>
        /// After an email is created the email attachments will be cleared off the users local disk
        /// </summary>
        /// <param name="emailInformation">Object holding the meta data about the email being tracked</param>
        private void ClearAttachments(MesaUtilities.Email emailInformation, string logId = null)
        {
            string methodName = string.Format("{0} {1}", nameof(AddinWorker), nameof(ClearAttachments));

            if (ClientConfig.Instance.Logging)
                MesaApi.AddinExceptionHandler.HandleException("deleting attachments ", methodName: methodName, logId: logId);

            EmailAttachmentInfo curAttach = null;

            //clear attachments of the email still on the users local disk
            for (int i = 0; i < emailInformation.Attachments.Count; i++)
            {
                try
                {
                    curAttach = emailInformation.Attachments[i];
                    if (curAttach != null && !string.IsNullOrEmpty(curAttach.TempFilePath) && File.Exists(curAttach.TempFilePath))
                    {
                        if (ClientConfig.Instance.Logging)
                            MesaApi.AddinExceptionHandler.HandleException("Deleting file: " + curAttach.TempFilePath, methodName: methodName, logId: logId);
                        File.Delete(curAttach.TempFilePath);
                    }
                }
                catch (Exception ex)
                {
                    //Failures to delete temporary files are only logged
                    MesaApi.AddinExceptionHandler.HandleException(ex, methodName: methodName, logId: logId);
                }
            }
        }

        /// <summary>
        /// Given a unique email id, will find and return the Mesa Item Id of the email
        /// </summary>
        /// <param name="crcId">Found on most email provider objects via the PropertyAccessor, very similar to an Item Id but not universally unique.</param>
        /// <returns>Mesa unique Item Id represented as a Guid of the email</returns>
        public Guid GetEmailId(int crcId)
        {
            // Errors from the lookup are thrown. A successful lookup that finds nothing leaves
            // dupId as Guid.Empty, which UploadEmail reads as "not yet uploaded".
            Mesa.MesaApi.ValidAPI(this._mesaApiUi, false, true);
            Guid dupId = Guid.Empty;

            string emailIdMsg = this._mesaApiUi.MesaObjectGetObjectByItemValue(16, 1391, crcId, ref dupId);
            if (!string.IsNullOrEmpty(emailIdMsg))
            {
                throw new Exception(emailIdMsg);
            }

            return dupId;
        }

        /// <summary>
        /// Links an email to the items that own any of the passed in email addresses
        /// </summary>
        /// <param name="emailId">The unique Item Id of the email to link</param>
        /// <param name="emailList">A list of email addresses that all belong to the item we want to link to</param>
        /// <returns>Error method if an error occured, otherwise empty string/null</returns>
        public string LinkToEmail(Guid emailId, List<string> emailList)
        {
            return MesaApi.OutlookRequestManager.Instance.LinkToEmail(emailId.ToString(), emailList);
        }

        /// <summary>
        /// Links an email to an associated item
        /// </summary>
        /// <param name="emailId">The unique Item Id of the email to link</param>
        /// <param name="itemToLink">Item Id of the item we want to link the email to</param>
        public void LinkToEmail(Guid emailId, Guid itemToLink)
        {
            this._mesaApiUi.MesaObjectRelate(emailId, itemToLink, true);
        }

        /// <summary>
        /// Associates external form fields with the email
        /// </summary>
        /// <param name="emailId">Item Id of the email to link to</param>
        /// <param name="values">Dictionary of object names and their associated values to set</param>
        public void LinkFieldsToEmail(Guid emailId, Dictionary<string, object> values)
        {
            var itemsModel = new CBModel.ItemsModel();
            itemsModel.Initialize(this._mesaApiUi);

            itemsModel.ObjectId = emailId;
            itemsModel.ObjectType = (int)ObjectTypeId.Email;
            // The email's current data is loaded before Save so the new values are applied to that
            // record.
            itemsModel.GetDataWait(emailId);

            itemsModel.Save(values);
        }

        /// <summary>
        /// Retrieves the linked items for a single email address
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        public string GetLinkedItems(string emailAddress)
        {
            // A null or empty address returns null without a server call.
            if (string.IsNullOrEmpty(emailAddress))
            {
                return null;
            }

            List<string> emailList = new List<string>(1);
            emailList.Add(emailAddress);
            List<EmailAddress> linkInformation = null;
            // The email id is unknown here, so Guid.Empty is passed, and the per-address link
            // details are discarded.
            return this.GetLinkedItems(Guid.Empty, emailList, out linkInformation);
        }

        /// <summary>
        /// Calls back into the core system to retrieve all linked items for the passed in email(s)
        /// This method will also return the link information in the form of an EmailAddress object that contains a representation of what is linked to each email.
        /// </summary>
        /// <param name="emailId">Item Id of the email that we want to know the linked items for - pass Guid.Empty if you don't need to know this information</param>
        /// <param name="emailList">List of email addresses</param>
        /// <param name="linkInformation">During processing of grid, a list of all linked items is returned</param>
        /// <returns>List of linked items to email list passed in</returns>
        public string GetLinkedItems(Guid emailId, List<string> emailList, out List<EmailAddress> linkInformation)
        {
            bool bDup;
            return this.GetLinkedItems(emailId, emailList, out linkInformation, out bDup);
        }

        /// <summary>
        /// Calls back into the core system to retrieve all linked items for the passed in email(s)
        /// This method will also return the link information in the form of an EmailAddress object that contains a representation of what is linked to each email.
        /// </summary>
        /// <param name="emailId">Item Id of the email that we want to know the linked items for - pass Guid.Empty if you don't need to know this information</param>
        /// <param name="emailList">List of email addresses</param>
        /// <param name="linkInformation">During processing of grid, a list of all linked items is returned</param>
        /// <param name="hasDuplicateResults">True if an email address is associated with more than one linked item</param>
        /// <returns>List of linked items to email list passed in</returns>
        public string GetLinkedItems(Guid emailId, List<string> emailList, out List<EmailAddress> linkInformation, out bool hasDuplicateResults)
        {
            Mesa.MesaApi.ValidAPI(this._mesaApiUi, false, true);

            return MesaApi.OutlookRequestManager.Instance.EmailAddressGetLinkedItems(emailId, emailList, out linkInformation, out hasDuplicateResults);
        }

        /// <summary>
        /// Retrieves all configured email addresses linked to the logged in user
        /// </summary>
        /// <returns>The list of configured user's email addresses</returns>
        public List<EmailAddress> GetUserEmailAddresses()
        {
            Mesa.MesaApi.ValidAPI(this._mesaApiUi, false, true);

            var userEmailProfiles = this._mesaApiUi.GetUserEmailAddresses();
            var userEmailAddresses = MesaApi.OutlookRequestManager.Instance.GetEmailAddresses(userEmailProfiles);
            // The mailbox's own address is added when the server list lacks it, and an empty list
            // is created if the server returned null. The duplicate check relies on EmailAddress
            // equality.
            var currentUserEmail = new EmailAddress(this._outlookApp.Application.Session.CurrentUser.Address);

            if (!string.IsNullOrEmpty(currentUserEmail.Address))
            {
                if (userEmailAddresses == null)
                {
                    userEmailAddresses = new List<EmailAddress>(1);
                }

                if (!userEmailAddresses.Contains(currentUserEmail))
                {
                    userEmailAddresses.Add(currentUserEmail);
                }
            }

            return userEmailAddresses;
        }

        /// <summary>
        /// Based on the email passed in, a class will be constructed that contains all of Charge Back's internal representation of an email.
        /// </summary>
        /// <param name="email">Email being sent/ received</param>
        /// <param name="emailDirection">Direction of the email - Ignored/ Inbound/ Outbound</param>
        /// <param name="emailProcessing">How email was processed</param>
        /// <param name="senderEmailAddress">Email address of the sender</param>
        /// <param name="documentName">Email name that will appear on the work item</param>
        /// <returns>Charge Back object representation of the email</returns>
        public MesaUtilities.Email GetEmailInformation(MailItem email, EMailDirection emailDirection, BulkItemProcessing emailProcessing, string senderEmailAddress, string documentName = "")
        {
            //This is the class the server expects to come in.
            MesaUtilities.Email curEmail = null;
            if (email != null)
            {
                curEmail = new MesaUtilities.Email
                {
                    EmailProcessing = emailProcessing,
                    EMailDirection = emailDirection,
                    AutoForwarded = email.AutoForwarded,
                    ConversationTopic = this.SanitizePlainTextForXml(email.ConversationTopic),
                    CreationTime = email.CreationTime.ToUniversalTime(),
                    HasCoversheet = email.HasCoverSheet,
                    InternetCodePage = email.InternetCodepage,
                    IsIPFax = email.IsIPFax,
                    LastModificationTime = email.LastModificationTime.ToUniversalTime(),
                    ReceivedTime = email.ReceivedTime.ToUniversalTime(),
                    SentOn = email.SentOn.ToUniversalTime(),
                    Size = email.Size,
                    Subject = this.SanitizePlainTextForXml(email.Subject)
                };

                // An empty document name falls back to the already sanitized subject, so the name
                // is never sanitized twice.
                curEmail.DocumentName = string.IsNullOrEmpty(documentName) ? curEmail.Subject : this.SanitizePlainTextForXml(documentName);
                string senderName = email.SenderName;

                // For an outgoing email without a sender name, use the sending account instead
                if (email.SendUsingAccount != null && emailDirection == EMailDirection.Outgoing && email.SenderName == null)
                {
                    // Only for outbound mail whose sender name is null are both address and name
                    // taken from the sending account. Otherwise the caller's address is kept.
                    senderEmailAddress = email.SendUsingAccount.SmtpAddress;
                    senderName = email.SendUsingAccount.UserName;
                }

                // Ensure that email.EntryID is populated, in case the email was not yet saved by the client
                if (email.EntryID == null)
                {
                    // Saving assigns an EntryID to an item that has not been saved yet. This
                    // writes the item to the Outlook store as a side effect.
                    email.Save();
                }

                curEmail.OutlookEntryID = email.EntryID;
                curEmail.Sender = new EmailRecipient(senderEmailAddress, senderName);
                curEmail.SenderEMailType = email.SenderEmailType;
                // Outlook enum values are passed as integers, each with a default value for
                // conversion into the server's own enums.
                curEmail.BodyFormat = MesaUtilsBase.ParseEnumerator<MesaUtilities.MailBodyFormat>((int)email.BodyFormat, MesaUtilities.MailBodyFormat.HTML);
                curEmail.Importance = MesaUtilsBase.ParseEnumerator<MesaUtilities.MailImportance>((int)email.Importance, MesaUtilities.MailImportance.Normal);
                curEmail.Sensitivity = MesaUtilsBase.ParseEnumerator<MesaUtilities.MailSensitivity>((int)email.Sensitivity, MesaUtilities.MailSensitivity.Normal);

                // Populate all recipients
                foreach (Microsoft.Office.Interop.Outlook.Recipient curRecip in email.Recipients)
                {
                    // The recipient type is converted the same way, with To as the default.
                    var apiRecepientType = MesaUtilsBase.ParseEnumerator<MesaUtilities.RecipientType>(curRecip.Type, MesaUtilities.RecipientType.To);
                    curEmail.Recipients.Add(curRecip.Address, curRecip.Name, apiRecepientType);
                }

                // Both body forms are sanitized because the server receives this object as XML.
                curEmail.BodyPlainText = this.SanitizePlainTextForXml(email.Body);
                curEmail.BodyHtml = this.SanitizePlainTextForXml(email.HTMLBody);

                if (email.Attachments.Count > 0)
                {
                    //initialize total attachment size, check to see if any attachments are too large as we go along
                    long totalFileSize = 0;

                    //add the complete list of attachments
                    foreach (Attachment curAttach in email.Attachments)
                    {
                        // A null result means the attachment could not be saved to disk, and it is
                        // left out of the list. Excluded attachments are still listed, with an
                        // empty path.
                        var newAttach = this.AddAttachment(curAttach, ref totalFileSize);
                        if (newAttach != null)
                            curEmail.Attachments.Add(newAttach);
                    }
                }

            }
            return curEmail;
        }

        private string SanitizePlainTextForXml(string plainText)
        {
            string sanitizedText = plainText;

            if (!string.IsNullOrEmpty(sanitizedText))
            {

                // Control characters that are not allowed by the xml specification                
                // 1-8, 11-12, 14-31, 127-132, 134-159
                sanitizedText = this.RemoveFromTextByCharCodeRange(sanitizedText, 0x1, 0x8);
                sanitizedText = this.RemoveFromTextByCharCodeRange(sanitizedText, 0xB, 0xC);
                sanitizedText = this.RemoveFromTextByCharCodeRange(sanitizedText, 0xE, 0x1F);
                sanitizedText = this.RemoveFromTextByCharCodeRange(sanitizedText, 0x7F, 0x84);
                sanitizedText = this.RemoveFromTextByCharCodeRange(sanitizedText, 0x86, 0x9F);
            }

            return sanitizedText;
        }

        /// <summary>
        /// Removes all text by character hex value ranges, used to clean up specific characters that cause XML compatability issues 
        /// http://stackoverflow.com/questions/6262291/using-data-that-contains-carriage-returns-and-line-feeds-in-xml-documents
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="start">starting hex value</param>
        /// <param name="end">ending hex value</param>
        /// <returns></returns>
        private string RemoveFromTextByCharCodeRange(string plainText, int start, int end)
        {
            string sanitizedText = plainText;

            // Null or empty input is returned unchanged, so callers can pass Outlook properties
            // that may be null.
            if (!string.IsNullOrEmpty(sanitizedText))
            {
                for (int i = start; i <= end; i++)
                {
                    // Each code point is a full pass over the text. The five ranges together make
                    // 60 passes (8 + 2 + 18 + 6 + 26) for every non-empty string.
                    sanitizedText = sanitizedText.Replace(((char)i).ToString(), string.Empty);
                }
            }

            return sanitizedText;
        }

        /// <summary>
        /// Adds an attachment to an email
        /// </summary>
        /// <param name="attach">Outlook attachment object to convert to mail attachment</param>
        /// <param name="totalFileSize">Attachments are limited in size, based on settings in the Admin Panel, the first method uses the actual file size information as it has that information available.</param>
        /// <returns>MesaAttachment with generated attachment or null if the attachment could not be saved</returns>
        private EmailAttachmentInfo AddAttachment(Attachment attach, ref long totalFileSize)
        {

            EmailAttachmentInfo curAttach = null;
            string currentMethodName = string.Format("{0} {1}", nameof(AddinWorker), nameof(AddAttachment));

            if (attach != null)
            {
                string tempFilePath = string.Empty;
                bool success = true;
                StringBuilder bldMessage = new StringBuilder();
                try
                {
                    // GetTempFileName creates an empty file. SaveAsFile then writes the attachment
                    // over it, so every kept attachment has its own temp file that
                    // ClearAttachments later deletes.
                    tempFilePath = Path.GetTempFileName();
                    attach.SaveAsFile(tempFilePath);
                }
                catch (Exception exTempFile)
                {
                    bldMessage.AppendFormat("{0}Error Adding Attachment{0}", Environment.NewLine);
                    bldMessage.AppendFormat("File Name: {1}{0}", Environment.NewLine, attach.FileName);
                    bldMessage.AppendFormat("Display Name: {1}{0}", Environment.NewLine, attach.DisplayName);
                    bldMessage.AppendFormat("Attachment Type: {1}{0}", Environment.NewLine, attach.Type);
                    bldMessage.AppendFormat("Path Name: {1}{0}", Environment.NewLine, attach.PathName);
                    bldMessage.AppendFormat("Position: {1}{0}", Environment.NewLine, attach.Position);
                    bldMessage.AppendFormat("Path: {1}{0}", Environment.NewLine, tempFilePath);

                    MesaApi.AddinExceptionHandler.HandleException(exTempFile, methodName: currentMethodName);

                    //Fall back to the user's application data folder
                    try
                    {
                        tempFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        attach.SaveAsFile(tempFilePath);
                    }
                    catch (Exception exFallBackTempFile)
                    {
                        success = false;
                        bldMessage.AppendFormat("Path2: {1}{0}", Environment.NewLine, tempFilePath);
                        MesaApi.AddinExceptionHandler.HandleException(exFallBackTempFile, methodName: currentMethodName);
                    }
                }
                // The detail block is only built on a save failure, and it is only written when
                // logging is on. Each exception itself is always logged.
                if (bldMessage.Length > 0 && ClientConfig.Instance.Logging)
                {
                    MesaApi.AddinExceptionHandler.HandleException(bldMessage.ToString(), methodName: currentMethodName);
                }

                if (success)
                {
                    curAttach = new EmailAttachmentInfo();
                    curAttach.DisplayName = attach.DisplayName;
                    curAttach.FileName = attach.FileName;
                    curAttach.Index = attach.Index;
                    curAttach.TempFilePath = tempFilePath;

                    FileInfo attachInfo = new FileInfo(tempFilePath);
                    // The size is taken from the saved file on disk, not from Outlook's reported
                    // size.
                    curAttach.FileSize = attachInfo.Length;

                    //Check if file size exceeds the max configured in the Admin Panel
                    if (this._maxFileSize > 0)
                    {
                        // The limit is the configured value times 1000, compared in bytes. For
                        // example, a setting of 5000 gives 5,000,000 bytes: a 4,000,000-byte
                        // attachment is kept, a following 1,500,000-byte one is excluded because
                        // the sum 5,500,000 reaches the limit, and a later 900,000-byte one still
                        // fits because the total stays at 4,000,000.
                        long eachAttachmentSize = this._maxFileSize * 1000;
                        // The running total only grows for attachments that are kept, so one
                        // oversized file does not block smaller ones after it. A total exactly
                        // equal to the limit counts as too large.
                        if ((totalFileSize + curAttach.FileSize) >= eachAttachmentSize)
                        {
                            curAttach.Excluded = true;
                        }
                        else
                        {
                            totalFileSize = totalFileSize + curAttach.FileSize;
                        }

                        if (curAttach.Excluded)
                        {
                            try
                            {
                                //Delete singular attachment. We won't upload this file.
                                File.Delete(curAttach.TempFilePath);
                            }
                            catch (Exception ex)
                            {
                                MesaApi.AddinExceptionHandler.HandleException("Unable to delete temporary attachment file", ex, methodName: currentMethodName);
                            }
                            // Clearing the path keeps UploadAttachment and ClearAttachments from
                            // touching a file already deleted here.
                            curAttach.TempFilePath = string.Empty;
                        }
                    }
                }
                else
                {
                    return null;
                }
            }

            return curAttach;
        }

        /// <summary>
        /// Removes the passed in email that has a matching unique Id, this method will first retrieve the Mesa Item Id and subsequently delete the record. 
        /// </summary>
        /// <param name="crcId">Outlook unique email id</param>
        public void RemoveEmailWithUniqueId(int crcId, string logId = null)
        {
            // The call is skipped entirely when the API session is not valid.
            if(Mesa.MesaApi.ValidAPI(this._mesaApiUi, true))
            {
                Guid dupId = Guid.Empty;

                // This uses the same lookup as GetEmailId, but errors are logged and shown to the
                // user instead of thrown.
                string emailIdMsg = this._mesaApiUi.MesaObjectGetObjectByItemValue(16, 1391, crcId, ref dupId);
                if (string.IsNullOrEmpty(emailIdMsg))
                {
                    // Deletion runs only when the lookup returned no error message.
                    MesaApi.OutlookRequestManager.Instance.DeleteObject(dupId, false);
                }

                if (!string.IsNullOrEmpty(emailIdMsg))
                {
                    //failed
                    string methodName = string.Format("{0} {1}", nameof(AddinWorker), nameof(RemoveEmailWithUniqueId));
                    MesaApi.AddinExceptionHandler.HandleException(emailIdMsg, methodName: methodName, logId: logId);
                    MesaApi.AddinExceptionHandler.ShowFormatedErrMsg(emailIdMsg);
                }
            }
        }

        /// <summary>
        /// Used for Group DocMgmt\Add action, this method pops up a dialog box containing the user's email address list that they can select an associated item for.
        /// </summary>
        /// <returns>A list of email addresses selected for the DocMgmt\Add action</returns>
        public List<EmailAddress> FindItems()
        {
            LookupRequest result = new LookupRequest();
            result.InitialObjectType = 4; //email address book
            this._mesaApiUi.FindObjects(ref result);

            // Get addresses ids of the selected items
            var emailAddrIdList = result.LookupDataRet.ToGuidList();

            return MesaApi.OutlookRequestManager.Instance.GetEmailAddresses(emailAddrIdList);
        }

        /// <summary>
        /// Main method responsible for determining if an email address exists and if the email address is linked to an item
        /// </summary>
        /// <param name="emailList">List of unique email addresses to know if they are already linked or not</param>
        /// <returns>True or false if the email already exists in the system</returns>
        public bool EmailAddressExists(List<string> emailList)
        {
            return MesaApi.OutlookRequestManager.Instance.EmailAddressExists(emailList);
        }

        /// <summary>
        /// Creates the mark for deletion file Outlook uses to delete the entire email and an history of previous linked items from the email without waiting
        /// </summary>
        /// <param name="uniqueId">Outlook unique email Id</param>
        /// <param name="serverId">Users server identifier</param>
        /// <param name="fileName">Path to create the mark for deletion file in</param>
        public static void CreateMarkForDeletionFile(int uniqueId, int serverId, string fileName)
        {
            UTF8Encoding encodeUTF8 = new UTF8Encoding(false);

            //no BOM is written to this file, compatability issue
            using (XmlTextWriter outFile = new XmlTextWriter(fileName, encodeUTF8))
            {
                outFile.Formatting = Formatting.Indented;

                // Passing true writes standalone="yes" in the XML declaration.
                outFile.WriteStartDocument(true);
                outFile.WriteStartElement("crmemail");

                //email metadata
                outFile.WriteStartElement("hdr");

                //required metadata
                outFile.WriteElementString("enterprise_server_id", serverId.ToString());
                // The resulting file looks like
                // <crmemail><hdr><enterprise_server_id>…</enterprise_server_id><delete_email_id>…</delete_email_id><requested_time>…</requested_time></hdr></crmemail>.
                outFile.WriteElementString("delete_email_id", uniqueId.ToString());
                // The time is local, not UTC, and is formatted by DateMethods.ToIsoString.
                outFile.WriteElementString("requested_time", DateMethods.ToIsoString(DateTime.Now));

                outFile.WriteEndElement();

                outFile.WriteEndElement();

                outFile.Flush();
                outFile.Close();
            }
        }

        /// <summary>
        /// If the 'Add New' button is pressed inside the DocMgmt\Add outlook action, this method
        /// will pop up a dialog box that either the individual or associated linked item can be quickly added.
        /// </summary>
        /// <param name="objectType">Mesa object type (Account = 1, Contact = 2)</param>
        /// <param name="displayName">Parsed first and last name from email</param>
        /// <param name="emailAddress">Primary Email Address the item is going to be linked to</param>
        /// <param name="fieldsToSave">External Form Fields the user added to the email that should be included when the item is saved</param>
        /// <param name="profileDoc">used in the Quick Create to correctly associate the item being added between Account and Contacts</param>
        /// <returns>The linked item that was added</returns>
        public NameGuidType AddNew(int objectType, string displayName, string emailAddress, ref Dictionary<string, object> fieldsToSave, bool profileDoc = false)
        {
            try
            {
                var policyModel = OutlookRequestManager.Instance.GetSchemaObject(objectType);

                if (policyModel == null)
                {
                    throw new ArgumentException("Invalid type specified", nameof(objectType));
                }

                // A default email field of zero or less means the type has no email field, so the
                // address is not prefilled.
                int emailAddressFieldLabelId = policyModel.DefaultEmailField;
                int displayNameFieldId = 1026;

                // The display name field id depends on the object type.
                if (objectType == 4) //email
                {
                    displayNameFieldId = 1500;
                }

                using (var newForm = new QuickNew(objectType, profileDoc))
                {
                    newForm.Initialize(this._mesaApiUi);
                    newForm.SetValue(displayNameFieldId, displayName);

                    if (emailAddressFieldLabelId > 0)
                    {
                        newForm.SetValue(emailAddressFieldLabelId, emailAddress);
                    }

                    if (newForm.ShowDialog() == DialogResult.OK)
                    {
                        // fieldsToSave is replaced only when the user confirms. On cancel or error
                        // it keeps its old value, and the method returns null.
                        fieldsToSave = (Dictionary<string, object>)newForm.FieldsToSave;
                        return newForm.CreatedItem;
                    }
                }
            }
            catch (Exception ex)
            {
                string methodName = string.Format("{0} {1}", nameof(AddinWorker), nameof(AddNew));
                MesaApi.AddinExceptionHandler.HandleException(ex, true, methodName: methodName);
            }

            return null;
        }

        public bool GetIsSSOLoginEnabled(string server)
        {
            if (!string.IsNullOrEmpty(server))
            {
                try
                {
                    string machineName = _mesaApiUi.GetMachineName(server);
                    // Checking the setting also points the shared request manager at this server
                    // as a side effect.
                    MesaApi.OutlookRequestManager.Instance.ServerAddress = MesaApi.OutlookRequestManager.GetEndpointAddress(machineName);
                    return MesaApi.OutlookRequestManager.Instance.GetIsSSOLoginEnabled();
                }
                catch { }
            }

            return false;
        }
        #endregion
    }
}
