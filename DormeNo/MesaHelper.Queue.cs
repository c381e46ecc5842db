using System;
using Microsoft.Office.Interop.Outlook;
using MesaUtilities;

namespace DormeNo
{
    public partial class MesaHelper
    {
        /// <summary>
        /// Queues a mail of Outlook's new-mail and send events into the shared root queue.
        /// </summary>
        public void QueueMessageForUpload(MailItem mailItem, EMailDirection emailDirection)
        {
            QueueMessageForUpload(mailItem, emailDirection, Guid.Empty);
        }

        /// <summary>
        /// Uploads what is waiting in the shared root queue.
        /// </summary>
        public void UploadQueuedMessages()
        {
            UploadQueuedMessages(Guid.Empty);
        }
    }
}
