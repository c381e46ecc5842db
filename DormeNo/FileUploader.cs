using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MesaApi;
using MesaUtilities;
using ZenreZo.Models;

namespace DormeNo
{
    /// <summary>
    /// Uploads the mails queued in the offline folder (or in one batch's subfolder) on a background
    /// thread, one batch after another, so Outlook's events return at once.
    /// </summary>
    public class FileUploader
    {
        private readonly MesaHelper _helper;
        private readonly string _offlineMailPath;
        private readonly object _sync = new object();
        private readonly Queue<ThreadStart> _batches = new Queue<ThreadStart>();
        private Thread _thread;
        private volatile bool _stopped;

        public FileUploader(MesaHelper helper, string offlineMailPath)
        {
            _helper = helper;
            _offlineMailPath = offlineMailPath;
        }

        /// <summary>
        /// Queues one upload of the batch; returns at once.
        /// </summary>
        public void UploadAsync(Guid uploadId, AttachmentMethod attachmentMethod, NameGuidType objectToLinkTo, Guid billingEntryGuid, Dictionary<string, object> fieldsToSave, long? parentItemId, string logId)
        {
            // The choice of items to relate afterwards is shown on the thread that asked for it.
            SynchronizationContext context = SynchronizationContext.Current;
            lock (_sync)
            {
                if (_stopped)
                    return;
                _batches.Enqueue(() => Upload(uploadId, attachmentMethod, objectToLinkTo, billingEntryGuid, fieldsToSave, parentItemId, logId, context));
                if (_thread == null)
                {
                    _thread = new Thread(Run) { IsBackground = true, Name = "Torlaro mail upload" };
                    _thread.Start();
                }
            }
        }

        /// <summary>
        /// Stops after the mail being uploaded; batches not begun stay on disk for the next login.
        /// </summary>
        public void Stop()
        {
            lock (_sync)
            {
                _stopped = true;
                _batches.Clear();
            }
        }

        /// <summary>
        /// Deletes a batch's subfolder with everything still queued in it.
        /// </summary>
        public void ClearTemporaryUploadDirectory(Guid uploadId)
        {
            string dir = _helper.GetUploadDirectory(uploadId, false);
            if (uploadId != Guid.Empty && Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }

        private void Run()
        {
            while (true)
            {
                ThreadStart batch;
                lock (_sync)
                {
                    if (_stopped || _batches.Count == 0)
                    {
                        _thread = null;
                        return;
                    }
                    batch = _batches.Dequeue();
                }
                batch();
            }
        }

        private void Upload(Guid uploadId, AttachmentMethod attachmentMethod, NameGuidType objectToLinkTo, Guid billingEntryGuid, Dictionary<string, object> fieldsToSave, long? parentItemId, string logId, SynchronizationContext context)
        {
            string procedure = string.Format("{0} {1}", nameof(FileUploader), nameof(Upload));
            List<Guid> uploaded = new List<Guid>();
            try
            {
                string dir = _helper.GetUploadDirectory(uploadId, false);
                if (!Directory.Exists(dir))
                    return;

                // Deletions made while offline are sent first.
                if (uploadId == Guid.Empty)
                {
                    foreach (string deleteFile in Directory.GetFiles(dir, "*" + MesaHelper.EmailDeleteExtension))
                    {
                        if (_stopped || _helper.ShuttingDown)
                            return;
                        _helper.ProcessDeleteFile(deleteFile, logId);
                    }
                }

                // A mail the user chose is uploaded even when no address of it is known.
                bool forceUpload = attachmentMethod != AttachmentMethod.Automatic;
                foreach (string xmlFile in Directory.GetFiles(dir, "*" + MesaHelper.EmailOffLineExtension))
                {
                    if (_stopped || _helper.ShuttingDown)
                        return;
                    try
                    {
                        Guid emailId = _helper.UploadCrmMessage(xmlFile, forceUpload, objectToLinkTo, fieldsToSave, parentItemId, logId);
                        if (emailId == Guid.Empty)
                            continue;

                        // Uploaded: the queued copy and its message file are done.
                        File.Delete(xmlFile);
                        string msgFile = Path.ChangeExtension(xmlFile, MesaHelper.EmailMSGExtension);
                        if (File.Exists(msgFile))
                            File.Delete(msgFile);
                        uploaded.Add(emailId);

                        if (billingEntryGuid != Guid.Empty)
                            _helper.LinkBillingEntryAndEmail(billingEntryGuid, emailId);
                    }
                    catch (Exception ex)
                    {
                        _helper.RenameFileAfterFailedUpload(xmlFile, null, ex, logId);
                    }
                }

                if (uploadId != Guid.Empty)
                {
                    ClearTemporaryUploadDirectory(uploadId);

                    // Mails filed by hand with no item to go to: the user picks the items.
                    if (attachmentMethod == AttachmentMethod.ManualForceRelationship && objectToLinkTo == null && uploaded.Count > 0)
                    {
                        if (context != null)
                            context.Post(state => _helper.RelateMessages(uploaded), null);
                        else
                            _helper.RelateMessages(uploaded);
                    }
                }
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, Guid.Empty, procedure, logId);
            }
        }
    }
}
