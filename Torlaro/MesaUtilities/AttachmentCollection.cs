using System;
using System.Collections.Generic;

namespace MesaUtilities
{
    /// <summary>
    /// Collection of email attachments that are serializable.
    /// </summary>
    [Serializable]
    public class AttachmentCollection : List<EmailAttachment>
    {
        /// <summary>
        /// Makes a copy of the attachment collection.
        /// </summary>
        /// <returns>A copy of the attachment collection.</returns>
        public AttachmentCollection Copy()
        {
            AttachmentCollection attachments = new AttachmentCollection();

            // This is a shallow copy: both lists share the same EmailAttachment objects, so
            // changing an attachment shows in both.
            for (int i = 0; i < this.Count; i++)
            {
                attachments.Add(this[i]);
            } // for

            return attachments;
        } // Copy

        /// <summary>
        /// Adds an attachment to the list.
        /// </summary>
        /// <param name="fileName">The file name of the attachement.</param>
        /// <param name="filePath">The path to the file on the server.</param>
        /// <returns>The added attachment.</returns>
        public EmailAttachment Add(string fileName, string filePath)
        {
            // The attachment is created by name only and the path is set through FilePath, which
            // clears any id and index on it.
            EmailAttachment attachment = this.Add(fileName);
            attachment.FilePath = filePath;
            return attachment;
        } // Add

        /// <summary>
        /// Adds an attachment to the list.
        /// </summary>
        /// <param name="fileName">The file name of the attachement.</param>
        /// <returns>The added attachment.</returns>
        public EmailAttachment Add(string fileName)
        {
            EmailAttachment attachment = new EmailAttachment(fileName);
            // base.Add is called directly, because a plain Add with an EmailAttachment is the
            // inherited list method, not one of these overloads.
            base.Add(attachment);
            return attachment;
        } // Add
    } // AttachmentCollection
}
