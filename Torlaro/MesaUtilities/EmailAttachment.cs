using System;
using System.Linq;
using System.IO;

namespace MesaUtilities
{
    /// <summary>
    /// Represents an email attachment that is serializable.
    /// </summary>
    [Serializable]
    public class EmailAttachment
    {
        private string _fileName = string.Empty;
        public string CID = string.Empty;
        private string _filePath = string.Empty;
        private Guid _attachmentId = Guid.Empty;
        /// <summary>
        /// -1 means no index. Any value of zero or more counts as a saved position within an email.
        /// </summary>
        private int _attachmentIndex = -1;

        /// <summary>
        /// Initializes an instance of EmailAttachment and sets the file's name.
        /// </summary>
        /// <param name="fileName">The name of the attached file.</param>
        public EmailAttachment(string fileName)
        {
            _fileName = fileName;
        } // EmailAttachment

        /// <summary>
        /// Initializes an instance of EmailAttachment.
        /// </summary>
        /// <param name="fileName">The name of the attached file.</param>
        /// <param name="filePath">The path to the file on the server.</param>
        public EmailAttachment(string fileName, string filePath) : this(fileName)
        {
            _filePath = filePath;
        } // EmailAttachment

        /// <summary>
        /// Initializes an instance of EmailAttachment to refer to an attachment that has already been saved to the
        /// email record. Used when sending, receiving, or displaying an email.
        /// </summary>
        /// <param name="fileName">The name of the attached file.</param>
        /// <param name="emailId">The id of the email record.</param>
        /// <param name="attachmentIndex">
        /// The index of the attachment within the email record. This is the time this attachment was added to the email relative to the given
        /// attachment ids. It it used to set and get attachment ids in a consistent manner which can be reproduced when writen or
        /// retrieved from storage.
        /// </param>
        public EmailAttachment(string fileName, Guid emailId, int attachmentIndex) : this(fileName)
        {
            // Here the email id is stored as the attachment id, and together with the index it
            // identifies the saved file.
            _attachmentId = emailId;
            _attachmentIndex = attachmentIndex;
        } // EmailAttachment

        /// <summary>
        /// Initializes an instance of EmailAttachment to refer to an attachment that has been temporarilty uploaded to server
        /// storage. Used when composing an email, when attachments are uploaded prior to sending the email.
        /// </summary>
        /// <param name="fileName">The name of the attached file.</param>
        /// <param name="temporaryAttachmentId">
        /// The id of the attachment in temporary storage. This is used to retrieve the file when it is time to attach it
        /// to an email.
        /// </param>
        public EmailAttachment(string fileName, Guid temporaryAttachmentId) : this(fileName)
        {
            // No index is set, so it stays at -1, and that is what makes IsTemporaryUpload true.
            _attachmentId = temporaryAttachmentId;
        } // EmailAttachment

        /// <summary>
        /// Gets or sets the name of the attacment file.
        /// </summary>
        public string FileName
        {
            get
            {
                return _fileName;
            } // get
            set
            {
                _fileName = value;
            } // set
        } // FileName

        /// <summary>
        /// Gets or sets the path to the attachment file on the server.
        /// </summary>
        public string FilePath
        {
            get
            {
                return _filePath;
            } // get
            set
            {
                _filePath = value;
                // Setting a path resets the id and index, so a path-based attachment never reports
                // itself as permanent or temporary.
                _attachmentIndex = -1;
                _attachmentId = Guid.Empty;
            } // set
        } // FilePath

        /// <summary>
        /// Sets the id of the temporary attachment file. The attachment should have already been uploaded to
        /// the host using the attachment id provided. The FilePath is then set to an empty, as content in
        /// temporary storage is not accessed directly.
        /// </summary>
        /// <param name="attachmentId">The id of the attachment.</param>
        public void UploadedAsTemporaryAttachment(Guid attachmentId)
        {
            // This goes through the FilePath setter, which clears the id, so the id must be
            // assigned after this line or it would be wiped.
            FilePath = string.Empty;
            _attachmentId = attachmentId;
        } // UploadedAsTemporaryAttachment

        /// <summary>
        /// Gets whether this attachment is a permanent attachment on the server storage. This means the attachment id and index
        /// have been set.
        /// </summary>
        public bool IsPermanentServerAttachment
        {
            get
            {
                // Permanent needs a name, a non-empty id and an index of zero or more. Only the
                // index sign separates this state from a temporary upload.
                return !string.IsNullOrEmpty(_fileName) && _attachmentId != Guid.Empty && _attachmentIndex >= 0;
            } // get
        } // IsPermanentServerAttachment

        /// <summary>
        /// Gets whether the attachment is a temporary upload. This means an attachment ids has been set. This is not the full
        /// attachment id, but the guid of the overall upload of multiple attachments. The attachment index will not be set.
        /// </summary>
        public bool IsTemporaryUpload
        {
            get
            {
                // An index below zero with a non-empty id marks a temporary upload, so the two
                // states can never both be true.
                return !string.IsNullOrEmpty(_fileName) && _attachmentId != Guid.Empty && _attachmentIndex < 0;
            } // get
        } // IsTemporaryUpload

        /// <summary>
        /// Gets the file name to write to in local temporary storage prior to sending. Since Mailx can only attach files, the
        /// content has to first be saved to local storage and then attached.
        /// </summary>
        /// <returns>The full pat with name to a local file that can be written to and sent as an attachment.</returns>
        public string GetLocalFileName()
        {
            if (IsPermanentServerAttachment)
            {
                // Saved attachments get a name built from id, index and original name, so two
                // files with the same name on one email never collide, for example
                // "<guid>.0.report.pdf" and "<guid>.1.report.pdf".
                return string.Format("{0}.{1}.{2}", _attachmentId, _attachmentIndex, _fileName);
            } // if
            else if (IsTemporaryUpload)
            {
                // A temporary upload is named after its upload id and keeps only the original
                // extension, for example "<guid>.pdf". The extension is kept so the file type
                // still shows when it is attached.
                string extension = Path.GetExtension(_fileName);
                return string.Format("{0}{1}", _attachmentId, extension);
            } // else if

            // With no id set, for example a server path attachment, the plain file name is used
            // unchanged.
            return _fileName;
        } // GetLocalFileName

        /// <summary>
        /// The id of the attachment in storage. This is used to retrieve the content prior to sending it as a Mailx attachment,
        /// which only accepts a local file.
        /// </summary>
        public Guid AttachmentId
        {
            get
            {
                return _attachmentId;
            } // get
        } // AttachmentId

        /// <summary>
        /// The index that this attachment was added to an email, relative to the group or attachment ids. This is used to retrieve
        /// the content of a saved file.
        /// </summary>
        public int AttachmentIndex
        {
            get
            {
                return _attachmentIndex;
            } // get
        } // AttachmentIndex
    } // EmailAttachment
}
