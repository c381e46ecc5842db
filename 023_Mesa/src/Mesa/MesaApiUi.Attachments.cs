using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MesaUtilities;

namespace Mesa
{
    public partial class MesaApiUi
    {
        /// <summary>
        /// Uploads a file as an attachment record while a progress window is shown: the given file,
        /// or one the user picks when filePath is empty. The attachment is linked to relateToId when
        /// one is given. Returns the attachment, null when nothing was uploaded.
        /// </summary>
        public NameGuidType UploadAttachmentWithProgress(Guid attachmentId, string filePath, Guid relateToId)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Title = "Attach File";
                    if (dialog.ShowDialog(ParentWindow) != DialogResult.OK)
                    {
                        return null;
                    }
                    filePath = dialog.FileName;
                }
            }

            FileInfo info = new FileInfo(filePath);
            PrepareForFileUpload(ref attachmentId);
            MesaFile file = new MesaFile();
            file.MesaObjId = attachmentId;
            file.MesaObjType = MesaTypesBase.Attachment;
            file.MesaParentObjId = relateToId;
            file.FileName = info.Name;
            file.FilePathAndName = info.FullName;
            file.FileSize = info.Length;
            file.FileAttributes = (int)info.Attributes;
            file.Created = info.CreationTime;
            file.Accessed = info.LastAccessTime;
            file.Modified = info.LastWriteTime;
            file.SaveOnServer = true;

            Exception failure = null;
            using (Form progress = new Form())
            using (BackgroundWorker worker = new BackgroundWorker())
            {
                progress.Text = "Uploading " + info.Name;
                progress.FormBorderStyle = FormBorderStyle.FixedDialog;
                progress.ControlBox = false;
                progress.ShowInTaskbar = false;
                progress.StartPosition = FormStartPosition.CenterParent;
                progress.ClientSize = new Size(320, 44);
                progress.Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Bounds = new Rectangle(12, 12, 296, 20) });
                worker.DoWork += (s, e) => UploadFile(file, UploadFileType.Attachment);
                worker.RunWorkerCompleted += (s, e) => { failure = e.Error; progress.Close(); };
                progress.Shown += (s, e) => worker.RunWorkerAsync();
                progress.ShowDialog(ParentWindow);
            }

            if (failure != null)
            {
                MesaUtils.ShowFormatedErrMsg("The file was not uploaded.", failure.Message);
                return null;
            }

            if (relateToId != Guid.Empty)
            {
                string err = MesaObjectRelate(attachmentId, relateToId, true);
                if (!string.IsNullOrEmpty(err))
                {
                    MesaUtils.ShowErrMsg(err);
                }
            }
            return new NameGuidType(info.Name, attachmentId, MesaTypesBase.Attachment);
        }
    }
}
