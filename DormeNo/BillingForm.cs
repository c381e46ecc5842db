/*
 * Builds a time entry for the mails handed in and saves it. Load fills the item list with the
 * billable objects linked to the mails' valid addresses and fills the billing and location code
 * lists. It also sets the starting hours and takes the first mail's subject as the description.
 * Save checks that an item is chosen and that the hours are above zero, then builds a TimeExpense
 * from the controls and saves it through a BillingHelper. When the box is checked, it then queues
 * the mails under a fresh upload id and uploads them linked to the item and the new entry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Domain.GalreTec;
using Torlaro;
using MesaUtilities.InvoiceModels;
using MesaApi;
using MesaUtilities;
using ZenreZo.Models;

namespace DormeNo
{
    /// <summary>
    /// Time entry for the chosen mails: the billable item (among those linked to the mails'
    /// addresses), billing and location codes, date, hours and description. Save writes the entry
    /// and, when "Attach e-mail(s)" is checked, files the mails to the item and the entry.
    /// </summary>
    public class BillingForm : Form
    {
        private readonly ThisAddIn outlookApplication;
        private readonly MesaConfiguration currentConfiguration;
        /// <summary>
        /// The mails the entry is for: the first one's subject seeds the description, and all of
        /// them are queued when attaching.
        /// </summary>
        private readonly IList<cbMailItem> mails;

        private Label lblItem;
        private ComboBox cboItem;
        private Label lblBillingCode;
        private ComboBox cboBillingCode;
        private Label lblLocationCode;
        private ComboBox cboLocationCode;
        private Label lblDate;
        private DateTimePicker dtpDate;
        private Label lblHours;
        private NumericUpDown numHours;
        private Label lblDescription;
        private TextBox txtDescription;
        private CheckBox chkAttachEmails;
        private Button btnSave;
        private Button btnCancel;

        public BillingForm(ThisAddIn outlookApplication, MesaConfiguration configuration, IList<cbMailItem> mails, bool attachEmails)
        {
            this.outlookApplication = outlookApplication;
            this.currentConfiguration = configuration;
            this.mails = mails;
            InitializeComponent();
            // Set only after InitializeComponent, because the check box does not exist before it.
            this.chkAttachEmails.Checked = attachEmails;
        }

        private void BillingForm_Load(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // The hours start at the "Default worked hours" of the add-in's settings (PropertyPagesForm).
                string duration = OutlookRequestManager.Instance.GetServerRegistryValue("OLAddin", "BillingDuration");
                if (!string.IsNullOrEmpty(duration))
                    numHours.Value = Math.Min(MesaUtilsBase.ParseDecimal(duration), numHours.Maximum);
                MesaHelper helper = currentConfiguration.CrmHelp;
                List<string> addresses = helper.GetValidEmailAddresses(mails);
                cboItem.Items.Clear();
                // With no valid address the item list stays empty, and Save then stops with
                // "Please select the item to bill."
                if (addresses.Count > 0)
                {
                    // Only objects of the billable type are asked for, and each NameGuidType is
                    // shown by its Name.
                    foreach (NameGuidType item in helper.GetLinkedObjectList(addresses, new List<int>() { helper.BillableType.Id }))
                    {
                        cboItem.Items.Add(item);
                    }
                }
                cboItem.DisplayMember = "Name";
                if (cboItem.Items.Count > 0)
                    cboItem.SelectedIndex = 0;

                FillCodes(cboBillingCode, helper.CBGetBillingCodes());
                FillCodes(cboLocationCode, helper.CBGetLocationCodes());

                // Guarded because the list may be empty or its first entry may hold no Outlook
                // item.
                if (mails.Count > 0 && mails[0].MailItem != null)
                    txtDescription.Text = mails[0].MailItem.Subject;
            }
            catch (Exception ex)
            {
                // A failure leaves the form open with whatever lists were filled before it.
                AddinExceptionHandler.HandleException(ex, Guid.Empty, string.Format("{0} {1}", "BillingForm", "BillingForm_Load"));
                AddinExceptionHandler.ShowFormatedErrMsg("Unable to load the time entry information.", ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Replaces the combo's items with the codes, shows each by its Value and selects the
        /// first, so a non-empty list starts with a selection.
        /// </summary>
        private static void FillCodes(ComboBox combo, List<CBKeyValueDescription> codes)
        {
            combo.Items.Clear();
            foreach (CBKeyValueDescription code in codes)
            {
                combo.Items.Add(code);
            }
            combo.DisplayMember = "Value";
            if (combo.Items.Count > 0)
                combo.SelectedIndex = 0;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            NameGuidType billable = cboItem.SelectedItem as NameGuidType;
            if (billable == null)
            {
                MessageBox.Show(this, "Please select the item to bill.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The control's Minimum is the default of 0, so this check turns away exactly the zero
            // case.
            if (numHours.Value <= 0)
            {
                MessageBox.Show(this, "Please enter the hours to bill.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                MesaHelper helper = currentConfiguration.CrmHelp;
                CBKeyValueDescription billingCode = cboBillingCode.SelectedItem as CBKeyValueDescription;
                CBKeyValueDescription locationCode = cboLocationCode.SelectedItem as CBKeyValueDescription;

                TimeExpense entry = new TimeExpense();
                entry.TimeExpenseType = (int)CBBillingEntryType.Time;
                // .Date drops the time part that the picker carries.
                entry.EntryDate = dtpDate.Value.Date;
                entry.User = OutlookRequestManager.Instance.UserData.UserId.ToString();
                entry.Quantity = numHours.Value;
                entry.ActualQuantity = numHours.Value;
                entry.Description = txtDescription.Text;
                entry.LinkedObject = billable.GuidId;
                // The line item's client and company: the item's client and its bill-to company.
                entry.Client = OutlookRequestManager.Instance.GetClientFromMatterId(billable.GuidId)?.GuidId ?? Guid.Empty;
                // Both lookups fall back to Guid.Empty when they return null.
                entry.Company = OutlookRequestManager.Instance.GetLookupValue(billable.GuidId, BillableObject.BILL_TO_COMPANY_FIELD)?.GuidId ?? Guid.Empty;
                // The "Select..." entries have an empty key and choose no code.
                if (billingCode != null && !string.IsNullOrEmpty(billingCode.Key))
                {
                    entry.SelectedProduct = new ProductModel() { ObjectId = MesaUtilsBase.ParseGuid(billingCode.Key), Name = billingCode.Value, Description = billingCode.Description };
                    // The rate is the code's price, and ActualRate starts equal to it.
                    entry.Rate = helper.GetBillingCodePrice(billingCode.Key);
                    entry.ActualRate = entry.Rate;
                }
                if (locationCode != null && !string.IsNullOrEmpty(locationCode.Key))
                {
                    entry.SelectedLocationProduct = new LocationCodeModel() { LocationId = MesaUtilsBase.ParseGuid(locationCode.Key), LocationName = locationCode.Value };
                }

                BillingHelper billingHelper = new BillingHelper(OutlookRequestManager.Instance, null);
                CBObjectData saved = billingHelper.SaveTimeExpenseToDb(entry);
                // Guid.Empty when the save returns null; the upload below still runs with that
                // value.
                Guid billingEntryGuid = saved != null ? MesaUtilsBase.ParseGuid(saved.ID) : Guid.Empty;

                if (chkAttachEmails.Checked)
                {
                    // A fresh id keeps these mails in a batch of their own. Every mail must be
                    // queued under it before UploadQueuedMessages is called with the same id.
                    Guid uploadId = Guid.NewGuid();
                    foreach (cbMailItem mail in mails)
                    {
                        helper.QueueMessageForUpload(mail.MailItem, mail.MailDirection, uploadId);
                    }
                    // ManualForceRelationship with the chosen item and the new entry's id files
                    // the mails to both.
                    helper.UploadQueuedMessages(uploadId, AttachmentMethod.ManualForceRelationship, billable, billingEntryGuid);
                }
                // OK is set only after the save and the upload succeed, so any exception leaves
                // the form open for another try.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, Guid.Empty, string.Format("{0} {1}", "BillingForm", "btnSave_Click"));
                AddinExceptionHandler.ShowFormatedErrMsg("Unable to save the time entry.", ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The rows of labels and inputs sit 27 pixels apart. The hours step is the decimal built
        /// from bits { 25, 0, 0, 131072 }: 131072 sets a scale of 2 in the flags word, so 25 scaled
        /// by 100 gives 0.25 hours, up to a maximum of 24. Save is the AcceptButton, and Cancel
        /// closes the form through its DialogResult without a handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblItem = new System.Windows.Forms.Label();
            this.cboItem = new System.Windows.Forms.ComboBox();
            this.lblBillingCode = new System.Windows.Forms.Label();
            this.cboBillingCode = new System.Windows.Forms.ComboBox();
            this.lblLocationCode = new System.Windows.Forms.Label();
            this.cboLocationCode = new System.Windows.Forms.ComboBox();
            this.lblDate = new System.Windows.Forms.Label();
            this.dtpDate = new System.Windows.Forms.DateTimePicker();
            this.lblHours = new System.Windows.Forms.Label();
            this.numHours = new System.Windows.Forms.NumericUpDown();
            this.lblDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.chkAttachEmails = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numHours)).BeginInit();
            this.SuspendLayout();
            // 
            // labels
            // 
            this.lblItem.Location = new System.Drawing.Point(12, 15);
            this.lblItem.Size = new System.Drawing.Size(100, 18);
            this.lblItem.Text = "Bill to:";
            this.lblBillingCode.Location = new System.Drawing.Point(12, 42);
            this.lblBillingCode.Size = new System.Drawing.Size(100, 18);
            this.lblBillingCode.Text = "Billing code:";
            this.lblLocationCode.Location = new System.Drawing.Point(12, 69);
            this.lblLocationCode.Size = new System.Drawing.Size(100, 18);
            this.lblLocationCode.Text = "Location:";
            this.lblDate.Location = new System.Drawing.Point(12, 96);
            this.lblDate.Size = new System.Drawing.Size(100, 18);
            this.lblDate.Text = "Date:";
            this.lblHours.Location = new System.Drawing.Point(12, 123);
            this.lblHours.Size = new System.Drawing.Size(100, 18);
            this.lblHours.Text = "Hours:";
            this.lblDescription.Location = new System.Drawing.Point(12, 150);
            this.lblDescription.Size = new System.Drawing.Size(100, 18);
            this.lblDescription.Text = "Description:";
            // 
            // inputs
            // 
            this.cboItem.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboItem.Location = new System.Drawing.Point(118, 12);
            this.cboItem.Name = "cboItem";
            this.cboItem.Size = new System.Drawing.Size(290, 21);
            this.cboItem.TabIndex = 0;
            this.cboBillingCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboBillingCode.Location = new System.Drawing.Point(118, 39);
            this.cboBillingCode.Name = "cboBillingCode";
            this.cboBillingCode.Size = new System.Drawing.Size(290, 21);
            this.cboBillingCode.TabIndex = 1;
            this.cboLocationCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLocationCode.Location = new System.Drawing.Point(118, 66);
            this.cboLocationCode.Name = "cboLocationCode";
            this.cboLocationCode.Size = new System.Drawing.Size(290, 21);
            this.cboLocationCode.TabIndex = 2;
            this.dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpDate.Location = new System.Drawing.Point(118, 93);
            this.dtpDate.Name = "dtpDate";
            this.dtpDate.Size = new System.Drawing.Size(120, 20);
            this.dtpDate.TabIndex = 3;
            this.numHours.DecimalPlaces = 2;
            this.numHours.Increment = new decimal(new int[] { 25, 0, 0, 131072 });
            this.numHours.Location = new System.Drawing.Point(118, 120);
            this.numHours.Maximum = new decimal(new int[] { 24, 0, 0, 0 });
            this.numHours.Name = "numHours";
            this.numHours.Size = new System.Drawing.Size(80, 20);
            this.numHours.TabIndex = 4;
            this.txtDescription.Location = new System.Drawing.Point(118, 147);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(290, 60);
            this.txtDescription.TabIndex = 5;
            this.chkAttachEmails.Location = new System.Drawing.Point(118, 213);
            this.chkAttachEmails.Name = "chkAttachEmails";
            this.chkAttachEmails.Size = new System.Drawing.Size(200, 20);
            this.chkAttachEmails.TabIndex = 6;
            this.chkAttachEmails.Text = "Attach e-mail(s)";
            // 
            // buttons
            // 
            this.btnSave.Location = new System.Drawing.Point(252, 242);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 7;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(333, 242);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            // 
            // BillingForm
            // 
            this.AcceptButton = this.btnSave;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(420, 277);
            this.Controls.Add(this.lblItem);
            this.Controls.Add(this.cboItem);
            this.Controls.Add(this.lblBillingCode);
            this.Controls.Add(this.cboBillingCode);
            this.Controls.Add(this.lblLocationCode);
            this.Controls.Add(this.cboLocationCode);
            this.Controls.Add(this.lblDate);
            this.Controls.Add(this.dtpDate);
            this.Controls.Add(this.lblHours);
            this.Controls.Add(this.numHours);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.chkAttachEmails);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BillingForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Torlaro Time Entry";
            this.Load += new System.EventHandler(this.BillingForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numHours)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
