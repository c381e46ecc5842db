/*
 * Lets the user file the mails handed in to a Torlaro item. Load collects the mails' valid
 * addresses, asks for the attachable items linked to them and lists each by name and type. Each
 * row keeps its Attachable in the Tag, and the first row is selected. Attach turns the selected
 * row into a NameGuidType, while Find... passes none. Both go through Upload, which queues every
 * mail under a new upload id and uploads that batch with ManualForceRelationship.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Models;
using MesaApi;
using MesaUtilities;
using ZenreZo.Models;

namespace DormeNo
{
    /// <summary>
    /// Files the chosen mails to a Torlaro item: lists the items linked to the mails' addresses;
    /// Attach files them to the selected item, Find... files them and lets the user pick the items.
    /// </summary>
    public class CBAttachForm : Form
    {
        private readonly ThisAddIn outlookApplication;
        private readonly MesaConfiguration currentConfiguration;
        private readonly IList<cbMailItem> mails;
        /// <summary>
        /// Starts empty so the form has a list before Load runs; Load replaces it.
        /// </summary>
        private List<Attachable> attachables = new List<Attachable>();

        private Label lblItems;
        private ListView lvAttachables;
        private ColumnHeader colName;
        private ColumnHeader colType;
        private Button btnAttach;
        private Button btnFind;
        private Button btnCancel;

        public CBAttachForm(ThisAddIn outlookApplication, MesaConfiguration configuration, IList<cbMailItem> mails)
        {
            this.outlookApplication = outlookApplication;
            this.currentConfiguration = configuration;
            this.mails = mails;
            InitializeComponent();
        }

        private void CBAttachForm_Load(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                List<string> addresses = currentConfiguration.CrmHelp.GetValidEmailAddresses(mails);
                // With no valid address no lookup is made and the list stays empty, so Attach only
                // shows its prompt and Find... is the way left to file the mails.
                attachables = addresses.Count > 0 ? currentConfiguration.CrmHelp.GetAttachables(addresses, null) : new List<Attachable>();
                lvAttachables.Items.Clear();
                foreach (Attachable attachable in attachables)
                {
                    ListViewItem item = new ListViewItem(new string[] { attachable.Name, attachable.ObjectName });
                    // The Tag carries the Attachable so btnAttach_Click can read it back from the
                    // selection.
                    item.Tag = attachable;
                    lvAttachables.Items.Add(item);
                }
                if (lvAttachables.Items.Count > 0)
                    lvAttachables.Items[0].Selected = true;
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, Guid.Empty, string.Format("{0} {1}", "CBAttachForm", "CBAttachForm_Load"));
                AddinExceptionHandler.ShowFormatedErrMsg("Unable to retrieve the Torlaro items linked to the e-mail addresses.", ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void btnAttach_Click(object sender, EventArgs e)
        {
            // The list allows a single selection, so SelectedItems[0] is the whole choice.
            if (lvAttachables.SelectedItems.Count == 0)
            {
                MessageBox.Show(this, "Please select the Torlaro item to attach the e-mail(s) to.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Attachable attachable = (Attachable)lvAttachables.SelectedItems[0].Tag;
            // The item's Id, Name and ObjectType map onto GuidId, Name and Type.
            Upload(new NameGuidType() { GuidId = attachable.Id, Name = attachable.Name, Type = attachable.ObjectType });
        }

        private void btnFind_Click(object sender, EventArgs e)
        {
            // No item given: the uploader lets the user pick the items once the mails are filed.
            Upload(null);
        }

        /// <summary>
        /// Files the mails as one batch of their own, linked to the item given.
        /// </summary>
        private void Upload(NameGuidType objectToLinkTo)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // A new id per click keeps this batch apart from other queued mail. Every mail is
                // queued under it before the upload call that names it.
                Guid uploadId = Guid.NewGuid();
                foreach (cbMailItem mail in mails)
                {
                    currentConfiguration.CrmHelp.QueueMessageForUpload(mail.MailItem, mail.MailDirection, uploadId);
                }
                currentConfiguration.CrmHelp.UploadQueuedMessages(uploadId, AttachmentMethod.ManualForceRelationship, objectToLinkTo);
                // Reached only when queueing and upload succeed; an exception leaves the form open
                // for another try.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, Guid.Empty, string.Format("{0} {1}", "CBAttachForm", "Upload"));
                AddinExceptionHandler.ShowFormatedErrMsg("Unable to attach the selected message(s).", ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Builds a single-selection list in Details view with two columns. Attach is the
        /// AcceptButton, and Cancel closes the form through its DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblItems = new System.Windows.Forms.Label();
            this.lvAttachables = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colType = new System.Windows.Forms.ColumnHeader();
            this.btnAttach = new System.Windows.Forms.Button();
            this.btnFind = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblItems
            // 
            this.lblItems.Location = new System.Drawing.Point(12, 12);
            this.lblItems.Name = "lblItems";
            this.lblItems.Size = new System.Drawing.Size(400, 18);
            this.lblItems.Text = "Attach the e-mail(s) to:";
            // 
            // lvAttachables
            // 
            this.lvAttachables.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colName, this.colType });
            this.lvAttachables.FullRowSelect = true;
            this.lvAttachables.HideSelection = false;
            this.lvAttachables.Location = new System.Drawing.Point(12, 34);
            this.lvAttachables.MultiSelect = false;
            this.lvAttachables.Name = "lvAttachables";
            this.lvAttachables.Size = new System.Drawing.Size(400, 220);
            this.lvAttachables.TabIndex = 0;
            this.lvAttachables.View = System.Windows.Forms.View.Details;
            this.colName.Text = "Name";
            this.colName.Width = 250;
            this.colType.Text = "Type";
            this.colType.Width = 140;
            // 
            // btnAttach
            // 
            this.btnAttach.Location = new System.Drawing.Point(175, 264);
            this.btnAttach.Name = "btnAttach";
            this.btnAttach.Size = new System.Drawing.Size(75, 23);
            this.btnAttach.TabIndex = 1;
            this.btnAttach.Text = "Attach";
            this.btnAttach.Click += new System.EventHandler(this.btnAttach_Click);
            // 
            // btnFind
            // 
            this.btnFind.Location = new System.Drawing.Point(256, 264);
            this.btnFind.Name = "btnFind";
            this.btnFind.Size = new System.Drawing.Size(75, 23);
            this.btnFind.TabIndex = 2;
            this.btnFind.Text = "Find...";
            this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(337, 264);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // CBAttachForm
            // 
            this.AcceptButton = this.btnAttach;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(424, 299);
            this.Controls.Add(this.lblItems);
            this.Controls.Add(this.lvAttachables);
            this.Controls.Add(this.btnAttach);
            this.Controls.Add(this.btnFind);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CBAttachForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Attach to Torlaro";
            this.Load += new System.EventHandler(this.CBAttachForm_Load);
            this.ResumeLayout(false);
        }
    }
}
