/*
 * Stores and rebuilds email records, prepares email images and attachment files, handles uploaded
 * files on disk, and serves the custom plug-in requests for the Torlaro server. An email is saved
 * by AddEmailMessage or CreateEmailObject as an object of type 16, with its fields written as item
 * values and, except for MSG mail, a serialized file at the object's file path. GetEmailFromDB
 * reads the same field ids back, so the stored formats must agree on both sides. Attachments to be
 * sent live in a per-user temp folder, which GetMailTempAttachmentPath, GetAttachmentData and
 * DeleteTemporaryAttachments all reach through GetAttachmentsTempFolderPath. Each plug-in request
 * handler checks its parameter count, unpacks the parameters, calls a private helper that runs a
 * stored procedure, and packs the result into the response.
 */
using HtmlAgilityPack;
using Mesa;
using MesaUtilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using static Mesa.CustomExceptionHandler;
using static MesaUtilities.MesaUtilsBase;
using Attachment = MesaUtilities.EmailAttachment;

namespace Torlaro
{
    ///Torlaro CB server class
    public partial class TorlaroServerData : IDisposable
    {
        /// Retrieves an email from the database and creates an email with common properites
        private MesaUtilities.Email GetEmailFromDB(LoggedInUser loggedInUser, System.Guid emailId)
        {
            // Loads one email object (type 16) with only the field ids read below. These ids match
            // the ones AddEmailMessage writes, so a field added there must also be listed here
            // before this method can read it.
            var listReq = new ObjectListRequest { ObjectIds = new System.Collections.Generic.List<Guid> { emailId }, ObjectType = 16, Fields = new System.Collections.Generic.List<int>() { 1601, 1602, 1603, 1605, 1606, 1607, 1026, 1611, 1610, 1612, 1615, 1614, 1625, 1626 } };
            var dr = ListRequestHelper.GetObjectList(loggedInUser, listReq);

            var email = new MesaUtilities.Email();

            var obj = dr.GetObject(emailId);

            // Direction is stored as its integer value; when the text does not parse,
            // EMailDirection keeps its default.
            var directionstr = obj.GetDisplayValue(1601);
            int direction = 0;
            if (int.TryParse(directionstr, out direction))
            {
                email.EMailDirection = (EMailDirection)direction;
            }

            email.ObjectId = obj.ObjectId.ToString();
            //1602,1603 == Sender name and email
            var from = new EmailRecipient(obj.GetDisplayValue(1603), obj.GetDisplayValue(1602), RecipientType.From);
            email.Sender = from;

            //1605,1606,1607
            var to = new EmailRecipient(obj.GetDisplayValue(1605), RecipientType.To);
            email.Recipients.Add(to);
            var cc = new EmailRecipient(obj.GetDisplayValue(1606), RecipientType.CC);
            email.Recipients.Add(cc);
            var bcc = new EmailRecipient(obj.GetDisplayValue(1607), RecipientType.BCC);
            email.Recipients.Add(bcc);

            email.Subject = obj.GetDisplayValue(1026);

            email.BodyPlainText = obj.GetDisplayValue(1610);
            email.BodyHtml = obj.GetDisplayValue(1611);
            // The format is set to Html whatever the body fields hold.
            email.BodyFormat = MailBodyFormat.Html;

            try
            {
                // Field 1626 holds IsMSG as AddEmailMessage saved it. Any text bool.Parse rejects,
                // including a missing value, falls back to false.
                email.IsMSG = bool.Parse(obj.GetDisplayValue(1626));
            }
            catch
            {
                email.IsMSG = false;
            }

            //Attachments
            //this is optional. prepare for if there are no attachments or data is invalid
            try
            {
                var attachments = new List<EmailAttachmentInfo>();
                // Field 1625 uses the format built in AddEmailMessage, "name,size,index" entries
                // joined by ';'. For example "report.pdf,2048,0;logo.png,512,1" yields two
                // attachments with indexes 0 and 1.
                var savedAttachments = obj.GetDisplayValue(1625);
                if (!string.IsNullOrEmpty(savedAttachments))
                {
                    var bits = savedAttachments.Split(';');
                    foreach (var bit in bits)
                    {
                        var settings = bit.Split(',');
                        try
                        {
                            // An entry that does not split into exactly three parts is reported
                            // and skipped, so the other entries are still read. AddEmailMessage
                            // replaces commas and semicolons in names so that a name cannot add
                            // extra parts.
                            if (settings.Length != 3)
                            {
                                HandleException($"Failed to create correct number of attached file data. attached info is: {bit}");
                                continue;
                            }
                            var attached = new EmailAttachmentInfo();
                            attached.DisplayName = settings[0];
                            attached.FileSize = long.Parse(settings[1]);
                            attached.Index = int.Parse(settings[2]);
                            attachments.Add(attached);
                        }
                        catch
                        {
                            // A size or index that fails to parse is reported, and only that entry
                            // is dropped.
                            HandleException($"Failed to process stored attachment info correctly. AttachmentInfo: {bit}");
                        }
                    }
                }
                // The outer empty catch means a failure outside the per-entry handling leaves
                // Attachments unassigned instead of failing the whole read.
                email.Attachments = attachments;
            }
            catch { }

            // ReceivedTime is read from the display value and SentOn from the data value.
            // DateTime.Parse throws on text it cannot parse, and nothing here catches that, so the
            // exception reaches the caller.
            if (obj.GetDisplayValue(1614) != null)
            {
                email.ReceivedTime = DateTime.Parse(obj.GetDisplayValue(1614));
            }

            if (obj.GetDataValue(1615) != null)
            {
                email.SentOn = DateTime.Parse(obj.GetDataValue(1615));
            }
            return email;
        }

        /// Processes described emails images and uploaded the images so they can be presented on the client.
        private void ConvertEmailBodyWithImages(LoggedInUser loggedInUser, System.Guid emailId, ref Email emailInfo)
        {
            // Rewritten image sources are absolute URLs built from this setting, so without it the
            // method throws before the body is touched.
            var baseUrl = GetServerSetting("WebBaseUrl");
            if (string.IsNullOrEmpty(baseUrl)) throw new Exception("Unable to setup embedded images.  No base URL is set.");

            var d = new HtmlAgilityPack.HtmlDocument();
            d.LoadHtml(emailInfo.BodyHtml);
            //img nodes
            var results = d.DocumentNode.SelectNodes("//img");
            if (results != null)
            {
                HtmlAgilityPack.HtmlNode node = null;
                var cid = string.Empty;
                EmailAttachmentInfo attachment = null;
                var resourceUrl = string.Empty;

                for (var pdx = 0; pdx < results.Count; pdx++)
                {
                    node = results[pdx];
                    // The src value is lower-cased before the content id is taken from it, so the
                    // lookup in the email's attachments uses lower-case text.
                    cid = Email.GetCIDFromSource(node.GetAttributeValue("src", string.Empty).ToLower());
                    if (!string.IsNullOrEmpty(cid))
                    {
                        attachment = emailInfo.GetAttachmentByCID(cid);
                        if (attachment != null)
                        {
                            // An image whose CID matches attachment index 2 gets a src of the form
                            // "{baseUrl}/MailAttachment/{sessionId}/{emailId}/2". Images with no
                            // CID, or with no matching attachment, keep their original src.
                            resourceUrl = $"{baseUrl}/MailAttachment/{loggedInUser.SessionId}/{emailId}/{attachment.Index}";
                            node.SetAttributeValue("src", resourceUrl);
                        }
                    }
                }
                // The body is regenerated only when the document had img tags; otherwise BodyHtml
                // is left exactly as it was.
                emailInfo.BodyHtml = d.DocumentNode.OuterHtml;
            }
        }

        #region File Upload methods
        /// Delete temporary .tmp file if object already has file uploaded
        private void PrepareForFileUpload(LoggedInUser loggedInUser, ref Guid objectId)
        {
            // An empty id is replaced with a new Guid. Because objectId is passed by ref, the
            // caller receives the id to use for the upload.
            if (objectId.Equals(Guid.Empty)) objectId = System.Guid.NewGuid();
            bool objectExists;
            // Existing files are deleted only when the update is allowed and the object already
            // exists. A new object, or one the user may not update, leaves the disk unchanged.
            if (CanUpdateObject(loggedInUser, objectId, 17, true, out objectExists))
            {
                if (objectExists)
                {
                    var mesaFileInfo = MesaFileWorker.GetMesaFileInfo(loggedInUser.mesaDAL, objectId);
                    MesaFileWorker.DeleteRelatedFiles(mesaFileInfo);
                }
            }
        }

        private void UploadFile_Update(LoggedInUser loggedInUser, UploadFileType typeOfImport, MesaFile mesaFile)
        {
            // An unset Modified value (DateTime.MinValue) is replaced with the current UTC time
            // before it is stored as the upload date.
            if (mesaFile.Modified == DateTime.MinValue) mesaFile.Modified = DateTime.UtcNow;
            var parms = new SqlParameter[]
            {
                MesaDAL.MakeInParam("@id", SqlDbType.UniqueIdentifier, 0, mesaFile.MesaObjId),
                    MesaDAL.MakeInParam("@file_path", SqlDbType.NVarChar, 250, mesaFile.FilePathAndName),
                    MesaDAL.MakeInParam("@upload_date", SqlDbType.DateTime, 0, mesaFile.Modified),
                    MesaDAL.MakeInParam("@file_size", SqlDbType.Int, 0, mesaFile.FileSize),
                    MesaDAL.MakeInParam("@file_name", SqlDbType.NVarChar, 50, mesaFile.FileName),
                    MesaDAL.MakeInParam("@ownerid", SqlDbType.UniqueIdentifier, 0, mesaFile.OwnerId),
                    MesaDAL.MakeInParam("@is_private", SqlDbType.Bit, 0, mesaFile.IsPrivate),
                    MesaDAL.MakeInParam("@is_temporary", SqlDbType.Bit, 0, !mesaFile.SaveOnServer),
                    MesaDAL.MakeInParam("@nextByte", SqlDbType.Int, 0, mesaFile.NextByte),
                    MesaDAL.MakeInParam("@importType", SqlDbType.Int, 0, (int)typeOfImport)
            };
            loggedInUser.mesaDAL.RunProc("cb_Import_File_Update", parms);
        }
        #endregion

        #region Mail Merge
        #region Attachment Processing
        #region Temporary Email Attachments for Sending
        /// <summary>
        /// Builds the per-user folder &lt;TorlaroFileLocation&gt;/Temp/&lt;userId&gt; and creates
        /// it on demand, so callers can list or write files without checking that it exists.
        /// </summary>
        private string GetAttachmentsTempFolderPath(Guid userId)
        {
            var folderPath = Path.Combine(Path.Combine(serverConfigurationConfig.Config.TorlaroFileLocation, "Temp"), userId.ToString());
            if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
            return folderPath;
        }

        /// <summary>
        /// Generates a path to store files in so they can be sent as email attachmnets.
        /// </summary>
        internal string GetMailTempAttachmentPath(Guid userId, string fileName)
        {
            var typeFolderPath = GetAttachmentsTempFolderPath(userId);
            // A null or empty name returns the folder itself; GetAttachmentData uses this to get
            // the base path once before its loop.
            if (string.IsNullOrEmpty(fileName)) return typeFolderPath;
            else return Path.Combine(typeFolderPath, fileName);
        }

        /// Process attachments so they can be sent in an email, retrieves all attachment file paths and assigns it to the attachment.
        private void GetAttachmentData(LoggedInUser loggedInUser, ref AttachmentCollection attachments)
        {
            // A null or empty collection is left as it is.
            if ((attachments != null) && (attachments.Count > 0))
            {
                EmailAttachment attachment = null;
                var tempAttachmentsPath = GetMailTempAttachmentPath(loggedInUser.UserId, string.Empty);
                for (var pdx = 0; pdx < attachments.Count; pdx++)
                {
                    attachment = attachments[pdx];
                    // Permanent server attachments take their path from the stored attachment id
                    // and index. Temporary uploads are expected in the user's temp folder under
                    // their local file name. Any other attachment keeps the FilePath it already
                    // had.
                    if (attachment.IsPermanentServerAttachment)
                    {
                        attachment.FilePath = MesaFileWorker.GetEmailAttachmentPath(loggedInUser.mesaDAL, attachment.AttachmentId, attachment.AttachmentIndex);
                    }
                    else if (attachment.IsTemporaryUpload)
                    {
                        attachment.FilePath = Path.Combine(tempAttachmentsPath, attachment.GetLocalFileName());
                    }
                }
            }
        }
        #endregion
        #endregion

        /// Retrieves a list of embedded images from the image tags of the html text and fills out a list of the email attachments to send.
        public List<EmailAttachment> ProcessTorlaroImages(LoggedInUser loggedInUser, ref string htmlBody)
        {
            // Collects one attachment for each img tag that has a cbimageid, and rewrites htmlBody
            // through the ref parameter so that each of those images points at its attachment.
            var results = new List<EmailAttachment>();

            // Code to process and include sections of html that need to be replaced with files
            // <img cbImageId=3 src="" />
            var d = new HtmlAgilityPack.HtmlDocument();
            d.LoadHtml(htmlBody);
            //img nodes
            var nodes = d.DocumentNode.SelectNodes("//img[@cbimageid]");
            if (nodes != null)
            {
                EmailAttachment attachment = null;
                HtmlAgilityPack.HtmlNode node = null;
                var cbImageId = -1;
                var resourceUrl = string.Empty;
                var filePath = string.Empty;
                for (var pdx = 0; pdx < nodes.Count; pdx++)
                {
                    node = nodes[pdx];
                    // A missing or non-numeric attribute yields -1, which is passed to
                    // MailMergeSaveImage as it is.
                    cbImageId = node.GetAttributeValue("cbimageid", -1);
                    filePath = MailMergeSaveImage(loggedInUser, cbImageId, out string name);
                    // A node is rewritten only when the saved image file exists. Otherwise it
                    // keeps its src and no attachment is added for it.
                    if ((!string.IsNullOrEmpty(filePath)) && File.Exists(filePath))
                    {
                        var cid = MesaUtilities.MergeTemplateImage.GenerateContentId(name);
                        attachment = new Attachment(name, filePath);
                        attachment.CID = cid;
                        results.Add(attachment);
                        // The src becomes "cid:" followed by the generated id, and the same id is
                        // set on the attachment so that the inline image and the attachment refer
                        // to each other.
                        resourceUrl = string.Format("cid:{0}", cid);
                        node.SetAttributeValue("src", resourceUrl);
                    }
                }
            }
            // The HTML is serialized back even when no nodes matched.
            htmlBody = d.DocumentNode.OuterHtml;
            return results;
        }

        private void DeleteTemporaryAttachments(LoggedInUser loggedInUser)
        {
            // Getting the folder through GetAttachmentsTempFolderPath creates it if it is missing,
            // so GetFiles does not fail on an absent directory. Each delete has its own empty
            // catch, so a file that cannot be removed does not stop the rest.
            var fileList = Directory.GetFiles(GetAttachmentsTempFolderPath(loggedInUser.UserId));
            for (var pdx = 0; pdx < fileList.Length; pdx++)
            {
                try
                {
                    File.Delete(fileList[pdx]);
                }
                catch
                {
                }
            }
        }

        private void CreateEmailObject(LoggedInUser loggedInUser, CBMail cbmail, RelateAction relateAction, List<Guid> objectsToRelate)
        {
            // Without create rights for type 16, the method returns without creating anything or
            // reporting it.
            if (AllowedToCreate(loggedInUser, 16))
            {
                var email = new MesaUtilities.Email(cbmail);
                email.CreationTime = DateTime.UtcNow;
                email.SentOn = DateTime.UtcNow;

                Guid emailId = Guid.Empty;
                // emailId is passed by ref and then used below, so the insert must run before the
                // file path, attachments and relations that depend on the id.
                MesaObjectInsertUpdate(loggedInUser, 16, email.Subject, loggedInUser.UserId, ref emailId, 0);
                var mesaFileInfo = new Mesa.MesaFileInfo() { ObjectId = emailId, ObjectType = 16, UtcDate = DateTime.UtcNow };
                string filePath = MesaFileWorker.GetMesaFilePath(mesaFileInfo, false);
                string emailFolderPath = Path.GetDirectoryName(filePath);
                // The folder is created first because the serialized email file and the attachment
                // copies made by GetAttachment are written into it.
                if (!Directory.Exists(emailFolderPath)) Directory.CreateDirectory(emailFolderPath);

                // link
                List<string> sendTo = new List<string>();
                // The two flags can both be set. In that case sendTo holds every recipient address
                // followed by the sender's address.
                if ((relateAction & RelateAction.SentEmailsToRecipients) != RelateAction.None)
                {
                    for (int i = 0; i < cbmail.Recipients.Count; i++)
                    {
                        sendTo.Add(cbmail.Recipients[i].Address);
                    }
                }
                if ((relateAction & RelateAction.SentEmailsFromSender) != RelateAction.None)
                {
                    sendTo.Add(cbmail.Sender.Address);
                }

                // save attachments
                Attachment attachment = null;
                MesaUtilities.EmailAttachmentInfo emailAttachmentInfo = null;
                // index advances only when an attachment is saved. For example, if A succeeds, B
                // returns null and C succeeds, A is stored as 0 and C as 1, so the saved indexes
                // have no gaps.
                int index = 0;
                for (var adx = 0; adx < cbmail.Attachments.Count; adx ++)
                {
                    attachment = cbmail.Attachments[adx];
                    emailAttachmentInfo = GetAttachment(mesaFileInfo, index, attachment);
                    if (emailAttachmentInfo != null)
                    {
                        index++;
                        email.Attachments.Add(emailAttachmentInfo);
                    }
                }
                // update email file
                email.Serialize(filePath);

                string disableAutoEmailAttach = Mesa.ServerHelper.GetServerSetting(loggedInUser.mesaDAL, "DisableAutoEmailAttach");

                // LinkToEmail runs only when the setting reads "False", ignoring case; any other
                // value skips linking to the sendTo addresses.
                if (disableAutoEmailAttach.Equals("False", StringComparison.CurrentCultureIgnoreCase))
                {
                    LinkToEmail(loggedInUser, emailId, sendTo);
                }
                // Related objects are linked after the email link, and the modified stamp is set
                // last, once everything else has been written.
                if (objectsToRelate != null)
                {
                    for (int i = 0; i < objectsToRelate.Count; i++)
                        MesaObjectRelate(loggedInUser, emailId, objectsToRelate[i], true);
                }
                MesaObjectSetModified(loggedInUser, emailId);
            }
        }

        /// <summary>
        /// Copies one attachment's file to the email's attachment path for the given index and
        /// returns its info with the copied file's size. Null means the attachment could not be
        /// stored. A null attachment instead yields an info object with default values.
        /// </summary>
        private MesaUtilities.EmailAttachmentInfo GetAttachment(MesaFileInfo fileInfo, int index, Attachment attachmentToConvert)
        {
            var results = new MesaUtilities.EmailAttachmentInfo();

            try
            {
                if (attachmentToConvert != null)
                {
                    // server attachment
                    results.DisplayName = attachmentToConvert.FileName;
                    results.FileName = attachmentToConvert.FileName;
                    results.Index = index;
                    results.CID = attachmentToConvert.CID;

                    string destinationFilePath = MesaFileWorker.GetEmailAttachmentPath(fileInfo, index);

                    //attachment data
                    string attachmentFilePath = attachmentToConvert.FilePath;
                    // The copy happens only when the source path is set and exists; the check
                    // below then decides whether there is a file to use.
                    if (!string.IsNullOrEmpty(attachmentFilePath) && File.Exists(attachmentFilePath))
                    {
                        File.Copy(attachmentFilePath, destinationFilePath);
                    }

                    // When no file ends up at the destination, null tells CreateEmailObject to
                    // skip this attachment without advancing its index.
                    if (!File.Exists(destinationFilePath)) return null;

                    var finfo = new System.IO.FileInfo(destinationFilePath);
                    results.FileSize = finfo.Length;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into null, with the same effect on the caller
                // as a missing file.
                Mesa.CustomExceptionHandler.HandleException(ex);
                results = null;
            }
            return results;
        }

        public String SerializeObject<T>(T toSerialize)
        {
            // GetType uses the runtime type, so a value passed as a base type is serialized with
            // its derived type's members. A null argument throws here.
            var xmlSerializer = new XmlSerializer(toSerialize.GetType());

            using (StringWriter textWriter = new StringWriter())
            {
                xmlSerializer.Serialize(textWriter, toSerialize);
                return textWriter.ToString();
            }
        }
        #endregion
        #region Email Upload
        private Guid AddEmailMessage(LoggedInUser loggedInUser, MesaUtilities.Email emailInformation, int crcId, DateTime createDate)
        {
            // Both checks run before anything is written, so a rejected call creates no object.
            if (emailInformation == null) throw new ArgumentNullException("emailInformation", "No email information was provided to upload");
            if (!AllowedToCreate(loggedInUser, 16)) throw new SecurityException("Insufficient rights to upload an email to the server");
            Guid emailId = Guid.Empty;
            var xmlFile = string.Empty;
            MesaObjectInsertUpdate(loggedInUser, 16, emailInformation.Subject, loggedInUser.UserId, ref emailId, 0);

            // A crcId of -1 means field 1391 is not saved.
            if (crcId != -1) SaveItemValue(loggedInUser, emailId, 16, 1391, crcId);
            SaveItemValue(loggedInUser, emailId, 16, 1601, emailInformation.EMailDirection);
            SaveItemValue(loggedInUser, emailId, 16, 1602, emailInformation.Sender.Name);
            SaveItemValue(loggedInUser, emailId, 16, 1603, emailInformation.Sender.Address);
            // Each recipient type is stored as its own string field, and all three are skipped
            // when there are no recipients.
            if ((emailInformation.Recipients != null) && (emailInformation.Recipients.Count > 0))
            {
                var toEmailAddresses = emailInformation.Recipients.GetRecipientString(RecipientType.To);
                SaveItemValue(loggedInUser, emailId, 16, 1605, toEmailAddresses);
            }
            if ((emailInformation.Recipients != null) && (emailInformation.Recipients.Count > 0))
            {
                var ccEmailAddresses = emailInformation.Recipients.GetRecipientString(RecipientType.CC);
                SaveItemValue(loggedInUser, emailId, 16, 1606, ccEmailAddresses);
            }
            if ((emailInformation.Recipients != null) && (emailInformation.Recipients.Count > 0))
            {
                var bccEmailAddresses = emailInformation.Recipients.GetRecipientString(RecipientType.BCC);
                SaveItemValue(loggedInUser, emailId, 16, 1607, bccEmailAddresses);
            }
            SaveItemValue(loggedInUser, emailId, 16, 1026, emailInformation.Subject);
            // The subject is saved under both 1026 and 1633; GetEmailFromDB reads only 1026.
            SaveItemValue(loggedInUser, emailId, 16, 1633, emailInformation.Subject);
            SaveItemValue(loggedInUser, emailId, 16, 1610, emailInformation.BodyPlainText);
            SaveItemValue(loggedInUser, emailId, 16, 1611, emailInformation.BodyHtml);
            SaveItemValue(loggedInUser, emailId, 16, 1612, emailInformation.Attachments.Count);
            SaveItemValue(loggedInUser, emailId, 16, 1614, emailInformation.ReceivedTime);
            SaveItemValue(loggedInUser, emailId, 16, 1615, emailInformation.SentOn);
            SaveItemValue(loggedInUser, emailId, 16, 1626, emailInformation.IsMSG);
            if ((emailInformation.Attachments != null) && (emailInformation.Attachments.Count > 0))
            {
                List<string> attach = new List<string>();
                // Commas and semicolons in names become underscores so the list can be split
                // safely. For example, "a,b;c.txt" of 100 bytes at index 0 becomes
                // "a_b_c.txt,100,0".
                emailInformation.Attachments.ForEach(x => { attach.Add((x.FileName ?? string.Empty).Replace(',', '_').Replace(';', '_') + "," + x.FileSize.ToString() + "," + x.Index.ToString()); });
                var attachmentFileList = string.Join(";", attach.ToArray());
                SaveItemValue(loggedInUser, emailId, 16, 1625, attachmentFileList);
            }
            Mesa.MesaFileInfo mesaFileInfo = new Mesa.MesaFileInfo() { ObjectId = emailId, ObjectType = 16, UtcDate = DateTime.UtcNow };
            // MSG emails get no serialized file; any other email is written to the object's file
            // path.
            if (!emailInformation.IsMSG)
            {
                xmlFile = MesaFileWorker.GetMesaFilePath(mesaFileInfo, false);
                emailInformation.Serialize(xmlFile);
            }
            // The error from setting the created time is thrown only after the modified stamp is
            // set, so the object exists and is stamped even when the caller receives the
            // exception.
            var errstr = MesaObjectSetCreatedTime(loggedInUser, emailId, createDate);
            MesaObjectSetModified(loggedInUser, emailId);
            if (!string.IsNullOrEmpty(errstr)) throw new Exception(errstr);
            return emailId;
        }
        #endregion

        /// <summary>
        /// When MesaUtils.IsBase64 reports the stored file as base64 text, replaces it with the
        /// decoded bytes at the same path. Returns true only when the replacement is done, and
        /// throws when the file is missing.
        /// </summary>
        private bool ConvertFileFromBase64(LoggedInUser loggedInUser, MesaFile mesaFile)
        {
            int bytesRead;
            // The file is read in chunks of 100,000 bytes. A 250,000-byte file is read as 100,000,
            // 100,000 and 50,000, because the buffer size is recomputed from the remaining bytes
            // after each read.
            int BufferReadSize = 1000 * 100;
            var convertSucceeded = false;
            var filePath = MesaFileWorker.GetMesaFilePath(loggedInUser.mesaDAL, mesaFile.MesaObjId);
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath)) throw new Exception((string.Format("Invalid or missing file on the server. Unable to retrieve {0} file from the server.", Mesa.DataDictionary.ObjectSingularNameGet(loggedInUser.mesaDAL, mesaFile.MesaObjType).ToLower())));
            if (MesaUtilities.MesaUtils.IsBase64(filePath))
            {
                string parentDirectory = Path.GetDirectoryName(filePath);
                string convertedFile = Path.Combine(parentDirectory, Guid.NewGuid().ToString() + ".tmp");
                using (FileStream fs = System.IO.File.Open(filePath, FileMode.Open))
                {
                    try
                    {
                        if (fs != null)
                        {
                            // Open a FileStream for Read operation.
                            long totalBytes = fs.Length;
                            fs.Position = 0;
                            var bufferSize = (int)Math.Min(totalBytes, BufferReadSize);
                            using (var encFs = System.IO.File.Open(convertedFile, FileMode.CreateNew))
                            {
                                // loop
                                while (totalBytes > 0)
                                {
                                    byte[] fsBuffer = new byte[bufferSize];
                                    bytesRead = fs.Read(fsBuffer, 0, bufferSize);
                                    // convert from base 64
                                    var filebytes = Convert.FromBase64String(System.Text.Encoding.ASCII.GetString(fsBuffer));
                                    encFs.Write(filebytes, 0, filebytes.Length);
                                    totalBytes -= (bytesRead);
                                    bufferSize = (int)Math.Min(totalBytes, BufferReadSize);
                                }
                                encFs.Close();
                            }
                        }
                        // The source is closed before the moves, because an open handle would make
                        // File.Move on it fail.
                        fs.Close();
                        var tempFilePath = Path.Combine(parentDirectory, Guid.NewGuid().ToString() + ".tmp");
                        // The original is renamed to a temp name, the decoded file is moved into
                        // place, and only then is the original deleted. This way the path is never
                        // left without a file.
                        File.Move(filePath, tempFilePath);
                        File.Move(convertedFile, filePath);
                        File.Delete(tempFilePath);
                        convertSucceeded = true;
                    }
                    finally
                    {
                        // clean up
                        if (File.Exists(convertedFile))
                        {
                            // The decoded file still exists only if something failed before it was
                            // moved into place, and it is removed in that case.
                            File.Delete(convertedFile);
                        }
                    }
                }
            }
            return convertSucceeded;
        }

        /// <summary>
        /// Reads up to count bytes into buffer, starting at mesaFile.NextByte, and sets FileSize to
        /// the whole file length. For a 1,000-byte file with NextByte 800 and count 500, it returns
        /// 200; at or past the end it returns 0.
        /// </summary>
        private int FileRead(LoggedInUser loggedInUser, ref MesaFile mesaFile, byte[] buffer, int count)
        {
            int read = 0;
            var filePath = MesaFileWorker.GetMesaFilePath(loggedInUser.mesaDAL, mesaFile.MesaObjId);
            // An empty path or a missing file throws, with a message that names the object type's
            // singular name.
            if (filePath.Length == 0 || File.Exists(filePath) == false) throw new Exception((string.Format("Invalid or missing file on the server. Unable to retrieve {0} file from the server.", Mesa.DataDictionary.ObjectSingularNameGet(loggedInUser.mesaDAL, mesaFile.MesaObjType).ToLower())));
            using (FileStream fs = System.IO.File.Open(filePath, FileMode.Open))
            { // Open a FileStream for Read operation.
                if (fs != null)
                {
                    mesaFile.FileSize = fs.Length;
                    fs.Position = mesaFile.NextByte;
                    read = fs.Read(buffer, 0, count);
                    fs.Close();
                }
            }
            return read;
        }

        #region CBR Methods
        /// <summary>
        /// CBR method for retrieving the PlugIn's design file.
        /// </summary>
        /// <param name="loggedInUser">The LoggedInUser.</param>
        /// <param name="cbRequest">param 0 = customPlugInId</br>  param 1 = plugInName</param>
        /// <param name="cbResponse">param 0 = design file</br> </param>
        [RequestResponse("get")]
        internal void Get_RetrieveCustomPlugIn(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                // With too few parameters, only ErrorText is set. The parameters are cast
                // directly, so a wrong type throws InvalidCastException, which the catch passes to
                // HandleException(ex, true).
                if (cbRequest.Count < 2)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }

                int customPlugInId = (int)cbRequest.GetRequestParam(0);
                string plugInName = (string)cbRequest.GetRequestParam(1);

                string designFile = RetrieveCustomPlugIn(loggedInUser, customPlugInId, plugInName);
                // The response is filled only when ErrorText is still empty.
                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, designFile);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, true);
            }
        }

        private string RetrieveCustomPlugIn(LoggedInUser loggedInUser, int customPlugInId, string plugInName)
        {
            string designFile = string.Empty;
            var cmdParms = new SqlParameter[]
            {
                    MesaDAL.MakeInParam("@custompluginid", SqlDbType.Int, 0, customPlugInId),
                    MesaDAL.MakeInParam("@pluginname", SqlDbType.VarChar, 50, plugInName)
            };
            using (var dr = loggedInUser.mesaDAL.RunProcReader("cb_MesaCustomPlugIn_Get", cmdParms))
            {
                // Only the first row is used; with no rows the design file stays an empty string.
                if (dr.Read()) designFile = ParseString(dr["designfile"]);
            }
            return designFile;
        }

        /// <summary>
        /// CBR method for saving the PlugIn to the database.  
        /// </summary>
        /// <param name="loggedInUser">The LoggedInUser.</param>
        /// <param name="cbRequest">param 0 = customPlugInId</br> param 1 = objectType param 2 = pluginname param 3 = strDescription param 4 = designFile</param>
        /// <param name="cbResponse">param 0 = return value</br> </param>
        [RequestResponse("set")]
        internal void Set_SaveCustomPlugIn(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 5)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }

                int customPlugInId = (int)cbRequest.GetRequestParam(0);
                int objectType = (int)cbRequest.GetRequestParam(1);
                string pluginName = ParseString(cbRequest.GetRequestParam(2));
                string values = ParseString(cbRequest.GetRequestParam(3));
                string designFile = ParseString(cbRequest.GetRequestParam(4));

                // Request parameter 3 is passed as the description and parameter 2 as the plug-in
                // name, to match SaveCustomPlugIn's parameter order.
                int returnValue = SaveCustomPlugIn(loggedInUser, customPlugInId, objectType, values, pluginName, designFile);

                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, returnValue);
            }
            catch (Exception ex)
            {
                HandleException(ex, true);
            }
        }

        private int SaveCustomPlugIn(LoggedInUser loggedInUser, int customPlugInId, int objectType, string strDescription, string pluginName, string pluginXml)
        {
            var cmdParms = new SqlParameter[]
            {
                    MesaDAL.MakeInParam("@custompluginid", SqlDbType.Int, 0, customPlugInId),
                    MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType),
                    MesaDAL.MakeInParam("@description", SqlDbType.VarChar, 50, strDescription),
                    MesaDAL.MakeInParam("@pluginName", SqlDbType.VarChar, 50, pluginName),
                    MesaDAL.MakeInParam("@designFile", SqlDbType.Xml, 0, pluginXml)
            };
            // The procedure's scalar result becomes the return value, and -1 is used when it
            // cannot be parsed as an integer.
            return ParseInteger(loggedInUser.mesaDAL.ExecuteScalarProc("cb_MesaCustomPlugIn_Set", cmdParms), -1);
        }

        /// <summary>
        /// CBR method for resetting the PlugIn in the database.  
        /// </summary>
        /// <param name="loggedInUser">The LoggedInUser.</param>
        /// <param name="cbRequest">param 0 = customPlugInId</br> param 1 = pluginName</param>
        /// <param name="cbResponse">none</param>
        [RequestResponse("set")]
        internal void Set_ResetCustomPlugIn(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 2)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }

                int customPlugInId = (int)cbRequest.GetRequestParam(0);
                string plugInName = (string)cbRequest.GetRequestParam(1);

                // Nothing is added to the response; success is shown only by an empty ErrorText.
                ResetCustomPlugIn(loggedInUser, customPlugInId, plugInName);
            }
            catch (Exception ex)
            {
                HandleException(ex, true);
            }
        }

        private void ResetCustomPlugIn(LoggedInUser loggedInUser, int customPlugInId, string pluginName)
        {
            var cmdParms = new SqlParameter[]
            {
                    MesaDAL.MakeInParam("@custompluginid", SqlDbType.Int, 0, customPlugInId),
                    MesaDAL.MakeInParam("@pluginName", SqlDbType.VarChar, 50, pluginName)
            };
            loggedInUser.mesaDAL.RunProc("cb_MesaCustomPlugIn_Reset", cmdParms);
        }

        /// <summary>
        /// CBR method for retrieving the list of custom PlugIns for an object type.
        /// </summary>
        /// <param name="loggedInUser">The LoggedInUser.</param>
        /// <param name="cbRequest">param 0 = objectType</param>
        /// <param name="cbResponse">param 0 = data set of custom plugins</br> </param>
        [RequestResponse("get")]
        internal void Get_GetCustomPlugInList(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 1)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }

                int objectType = (int)cbRequest.GetRequestParam(0);

                System.Data.DataSet ds = GetCustomPlugInList(loggedInUser, objectType);
                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(1);
                    cbResponse.SetRequestParam(0, ds);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, true);
            }
        }

        private DataSet GetCustomPlugInList(LoggedInUser loggedInUser, int objectType)
        {
            var cmdParms = new SqlParameter[]
            {
                    MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType)
            };
            System.Data.DataSet ds = null;
            // The data set is filled through ref, with its table named "CustomPlugInList".
            loggedInUser.mesaDAL.RunProc("cb_MesaCustomPlugInList_Get", cmdParms, ref ds, "CustomPlugInList");
            return ds;
        }

        /// <summary>
        /// CBR method for retrieving the heartbeat of the given plugin
        /// </summary>
        /// <param name="loggedInUser">The LoggedInUser.</param>
        /// <param name="cbRequest">param 0 = custom plugin id</param>
        /// <param name="cbResponse">param 0 = user id</br> param 1 = heartbeat</param>
        [RequestResponse("get")]
        internal void Get_IsCustomPlugInLocked(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 1)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }

                int customPlugInId = (int)cbRequest.GetRequestParam(0);

                Guid userId;
                DateTime dt;
                // The helper reports failures as a message instead of throwing, so they reach the
                // client through ErrorText, and the two values are sent only when it is empty.
                cbResponse.ErrorText = IsCustomPlugInLocked(loggedInUser, customPlugInId, out userId, out dt);
                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.InitRequestParams(2);
                    cbResponse.SetRequestParam(0, userId);
                    cbResponse.SetRequestParam(1, dt);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex, true);
            }
        }

        private string IsCustomPlugInLocked(LoggedInUser loggedInUser, int customPlugInId, out Guid userId, out DateTime dateTime)
        {
            // The out values are preset so that they are defined even when the procedure fails.
            userId = Guid.Empty;
            dateTime = DateTime.MinValue;
            String errMsg = string.Empty;
            try
            {
                var cmdParms = new SqlParameter[]
                {
                    MesaDAL.MakeInParam("@custompluginid", SqlDbType.Int, 0, customPlugInId),
                    MesaDAL.MakeOutParam("@userid", SqlDbType.UniqueIdentifier, 0),
                    MesaDAL.MakeOutParam("@datetime", SqlDbType.DateTime, 0)
                };
                loggedInUser.mesaDAL.RunProc("cb_MesaCustomPlugIn_IsLocked", cmdParms);
                // Each output is used only when it has the expected type. A NULL output leaves
                // Guid.Empty or DateTime.MinValue.
                if (cmdParms[1].Value is Guid) userId = (Guid)cmdParms[1].Value;
                if (cmdParms[2].Value is DateTime) dateTime = (DateTime)cmdParms[2].Value;
            }
            catch (Exception ex)
            {
                // The exception is logged and its message returned, and it becomes the caller's
                // ErrorText.
                CustomExceptionHandler.HandleException(ex);
                errMsg = ex.Message;
            }

            return errMsg;
        }
        #endregion
    }
}
