/*
 * A contact-picking dialog: the user searches contacts through mesaApiUI, picks rows from the
 * result list, and their addresses are appended to the To, Cc or Bcc boxes. The caller sets
 * AddressesTo, AddressesCC, AddressesBcc, Recipients and EmailProcessingFlag before showing the
 * form. On load, the form copies those values into the boxes and controls. On OK, it copies the
 * box text and the chosen flag back. A RecipientCollection is kept alongside the box text: edits
 * made by the user clear it, and reading Recipients rebuilds it from the text when it is empty.
 */
using System;
using System.Text;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using MesaUtilities;

namespace Mesa
{
	public class SelectMesaAddressForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListView lvContactEmails;
		private System.Windows.Forms.RichTextBox txtTo;
		private System.Windows.Forms.RichTextBox txtCc;
		private System.Windows.Forms.RichTextBox txtBcc;
		private Infragistics.Win.Misc.UltraButton ultrabtnCancel;
		private Infragistics.Win.Misc.UltraButton ultrabtnOk;
		private Infragistics.Win.Misc.UltraButton ultrabtnTo;
		private Infragistics.Win.Misc.UltraButton ultrabtnCc;
		private Infragistics.Win.Misc.UltraButton ultrabtnBcc;
		private Infragistics.Win.Misc.UltraButton ultrabtnSearch;
		private System.Windows.Forms.Label label3;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkNoUpload;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkPrivate;
		/// <summary>
		/// Controls whether the caller lets the user change the "Do not upload" box; Load applies
		/// it to the box's Enabled property.
		/// </summary>
		public bool UseChecks = true;
		/// <summary>
		/// Parsed recipients shadowing the three boxes; while it holds any entries,
		/// GetEmailAddresses leaves it as is instead of reparsing the text.
		/// </summary>
		private RecipientCollection arlstRecipients = new RecipientCollection();

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		private MesaApiUi mesaApiUI;
		private string addressesTo = string.Empty;
		private string addressesCC = string.Empty;
		private string addressesBcc = string.Empty;
		/// <summary>
		/// Which box a list double-click appends to: 0 To, 1 Cc, 2 Bcc. The Enter handlers of the
		/// boxes set it, and it starts at 0, so To is used before any box has had focus.
		/// </summary>
		private int textBoxToAddTo;
		/// <summary>
		/// True while code rather than the user changes box text, so txtTo_TextChanged does not
		/// clear arlstRecipients midway.
		/// </summary>
		private bool loadingRecipients;
		private BulkItemProcessing emailProcessingFlag;

		// Using constructor for this form because it is a dialog.
		//	Dialog needs to return something back to MAPI.
		public SelectMesaAddressForm(MesaApiUi mesaApiUI)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// May be null; the search handler then returns without doing anything.
			this.mesaApiUI = mesaApiUI;
		}

		public string AddressesTo
		{
			get {return this.addressesTo;}
			set {this.addressesTo = value;}
		}

		public string AddressesCC
		{
			get {return this.addressesCC;}
			set {this.addressesCC = value;}
		}

		public string AddressesBcc
		{
			get {return this.addressesBcc;}
			set {this.addressesBcc = value;}
		}

		public RecipientCollection Recipients
		{
			get 
			{
				// The getter fills the collection from the current box text first, so reading it
				// before Load runs parses empty boxes.
				GetEmailAddresses();
				return arlstRecipients;
			}
			set 
			{
				this.arlstRecipients = value;
			}
		}

		public BulkItemProcessing EmailProcessingFlag
		{
			get{return emailProcessingFlag;} 
			set{emailProcessingFlag = value;}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectMesaAddressForm));
			this.label1 = new System.Windows.Forms.Label();
			this.lvContactEmails = new System.Windows.Forms.ListView();
			this.label2 = new System.Windows.Forms.Label();
			this.txtTo = new System.Windows.Forms.RichTextBox();
			this.txtCc = new System.Windows.Forms.RichTextBox();
			this.txtBcc = new System.Windows.Forms.RichTextBox();
			this.ultrabtnCancel = new Infragistics.Win.Misc.UltraButton();
			this.ultrabtnOk = new Infragistics.Win.Misc.UltraButton();
			this.ultrabtnBcc = new Infragistics.Win.Misc.UltraButton();
			this.ultrabtnCc = new Infragistics.Win.Misc.UltraButton();
			this.ultrabtnTo = new Infragistics.Win.Misc.UltraButton();
			this.ultrabtnSearch = new Infragistics.Win.Misc.UltraButton();
			this.label3 = new System.Windows.Forms.Label();
			this.ultrachkNoUpload = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.ultrachkPrivate = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(50, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(164, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "&Search Torlaro for contacts.";
			// 
			// lvContactEmails
			// 
			this.lvContactEmails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvContactEmails.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.lvContactEmails.HideSelection = false;
			this.lvContactEmails.Location = new System.Drawing.Point(6, 66);
			this.lvContactEmails.Name = "lvContactEmails";
			this.lvContactEmails.Size = new System.Drawing.Size(358, 178);
			this.lvContactEmails.TabIndex = 3;
			this.lvContactEmails.UseCompatibleStateImageBehavior = false;
			this.lvContactEmails.DoubleClick += new System.EventHandler(this.lvContactEmails_DoubleClick);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.label2.Location = new System.Drawing.Point(6, 251);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(112, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "Message Recipients";
			// 
			// txtTo
			// 
			this.txtTo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtTo.AutoSize = true;
			this.txtTo.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.txtTo.Location = new System.Drawing.Point(84, 272);
			this.txtTo.Name = "txtTo";
			this.txtTo.Size = new System.Drawing.Size(282, 21);
			this.txtTo.TabIndex = 6;
			this.txtTo.Text = "";
			this.txtTo.Enter += new System.EventHandler(this.txtTo_Enter);
			this.txtTo.TextChanged += new System.EventHandler(this.txtTo_TextChanged);
			// 
			// txtCc
			// 
			this.txtCc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtCc.AutoSize = true;
			this.txtCc.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.txtCc.Location = new System.Drawing.Point(84, 300);
			this.txtCc.Name = "txtCc";
			this.txtCc.Size = new System.Drawing.Size(282, 21);
			this.txtCc.TabIndex = 8;
			this.txtCc.Text = "";
			this.txtCc.Enter += new System.EventHandler(this.txtCc_Enter);
			this.txtCc.TextChanged += new System.EventHandler(this.txtTo_TextChanged);
			// 
			// txtBcc
			// 
			this.txtBcc.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtBcc.AutoSize = true;
			this.txtBcc.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.txtBcc.Location = new System.Drawing.Point(84, 330);
			this.txtBcc.Name = "txtBcc";
			this.txtBcc.Size = new System.Drawing.Size(282, 21);
			this.txtBcc.TabIndex = 10;
			this.txtBcc.Text = "";
			this.txtBcc.Enter += new System.EventHandler(this.txtBcc_Enter);
			this.txtBcc.TextChanged += new System.EventHandler(this.txtTo_TextChanged);
			// 
			// ultrabtnCancel
			// 
			this.ultrabtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ultrabtnCancel.Location = new System.Drawing.Point(292, 363);
			this.ultrabtnCancel.Name = "ultrabtnCancel";
			this.ultrabtnCancel.Size = new System.Drawing.Size(75, 23);
			this.ultrabtnCancel.TabIndex = 14;
			this.ultrabtnCancel.Text = "&Cancel";
			// 
			// ultrabtnOk
			// 
			this.ultrabtnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ultrabtnOk.Location = new System.Drawing.Point(214, 363);
			this.ultrabtnOk.Name = "ultrabtnOk";
			this.ultrabtnOk.Size = new System.Drawing.Size(75, 23);
			this.ultrabtnOk.TabIndex = 13;
			this.ultrabtnOk.Text = "&OK";
			this.ultrabtnOk.Click += new System.EventHandler(this.ultrabtnOk_Click);
			// 
			// ultrabtnBcc
			// 
			this.ultrabtnBcc.Location = new System.Drawing.Point(5, 328);
			this.ultrabtnBcc.Name = "ultrabtnBcc";
			this.ultrabtnBcc.Size = new System.Drawing.Size(75, 23);
			this.ultrabtnBcc.TabIndex = 9;
			this.ultrabtnBcc.Text = "&Bcc ->";
			this.ultrabtnBcc.Click += new System.EventHandler(this.ultrabtnBcc_Click);
			// 
			// ultrabtnCc
			// 
			this.ultrabtnCc.Location = new System.Drawing.Point(5, 298);
			this.ultrabtnCc.Name = "ultrabtnCc";
			this.ultrabtnCc.Size = new System.Drawing.Size(75, 23);
			this.ultrabtnCc.TabIndex = 7;
			this.ultrabtnCc.Text = "Cc ->";
			this.ultrabtnCc.Click += new System.EventHandler(this.ultrabtnCc_Click);
			// 
			// ultrabtnTo
			// 
			this.ultrabtnTo.Location = new System.Drawing.Point(5, 270);
			this.ultrabtnTo.Name = "ultrabtnTo";
			this.ultrabtnTo.Size = new System.Drawing.Size(75, 23);
			this.ultrabtnTo.TabIndex = 5;
			this.ultrabtnTo.Text = "&To ->";
			this.ultrabtnTo.Click += new System.EventHandler(this.ultrabtnTo_Click);
			// 
			// ultrabtnSearch
			// 
			appearance1.Image = Mesa.Properties.Resources.Find32;
			appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
			this.ultrabtnSearch.Appearance = appearance1;
			this.ultrabtnSearch.Location = new System.Drawing.Point(6, 8);
			this.ultrabtnSearch.Name = "ultrabtnSearch";
			this.ultrabtnSearch.Size = new System.Drawing.Size(40, 32);
			this.ultrabtnSearch.TabIndex = 0;
			this.ultrabtnSearch.Click += new System.EventHandler(this.ultrabtnSearch_Click);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(6, 49);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(78, 13);
			this.label3.TabIndex = 2;
			this.label3.Text = "Search &Results";
			// 
			// ultrachkNoUpload
			// 
			this.ultrachkNoUpload.Location = new System.Drawing.Point(10, 365);
			this.ultrachkNoUpload.Name = "ultrachkNoUpload";
			this.ultrachkNoUpload.Size = new System.Drawing.Size(102, 20);
			this.ultrachkNoUpload.TabIndex = 11;
			this.ultrachkNoUpload.Text = "Do not upload";
			this.ultrachkNoUpload.CheckedChanged += new System.EventHandler(this.ultrachkNoUpload_CheckedChanged);
			// 
			// ultrachkPrivate
			// 
			this.ultrachkPrivate.Location = new System.Drawing.Point(118, 365);
			this.ultrachkPrivate.Name = "ultrachkPrivate";
			this.ultrachkPrivate.Size = new System.Drawing.Size(67, 20);
			this.ultrachkPrivate.TabIndex = 12;
			this.ultrachkPrivate.Text = "Private";
			this.ultrachkPrivate.Visible = false;
			// 
			// SelectMesaAddressForm
			// 
			this.AcceptButton = this.ultrabtnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ultrabtnCancel;
			this.ClientSize = new System.Drawing.Size(372, 393);
			this.Controls.Add(this.ultrachkPrivate);
			this.Controls.Add(this.ultrachkNoUpload);
			this.Controls.Add(this.ultrabtnCancel);
			this.Controls.Add(this.ultrabtnOk);
			this.Controls.Add(this.ultrabtnCc);
			this.Controls.Add(this.ultrabtnTo);
			this.Controls.Add(this.txtBcc);
			this.Controls.Add(this.txtCc);
			this.Controls.Add(this.txtTo);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lvContactEmails);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.ultrabtnBcc);
			this.Controls.Add(this.ultrabtnSearch);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectMesaAddressForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Torlaro Contacts";
			this.Load += new System.EventHandler(this.SelectMesaAddressForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
			
		private void SelectMesaAddressForm_Load(object sender, System.EventArgs e)
		{
			lvContactEmails.View = System.Windows.Forms.View.Details;
			lvContactEmails.MultiSelect = true;
			lvContactEmails.FullRowSelect = true;

			lvContactEmails.Columns.Add("Name",100,System.Windows.Forms.HorizontalAlignment.Left);
			lvContactEmails.Columns.Add("Email Address",225,System.Windows.Forms.HorizontalAlignment.Left);

			// Guarded so that filling the boxes does not clear a collection the caller supplied.
			this.loadingRecipients = true;
			txtTo.Text = AddressesTo;
			txtCc.Text = AddressesCC;
			txtBcc.Text = AddressesBcc;
			this.loadingRecipients = false;

			this.ultrachkNoUpload.Checked = BulkItemProcessing.AvoidUpload == this.emailProcessingFlag;
			this.ultrachkNoUpload.Enabled = UseChecks;

			// Reading Recipients here parses the just-set box text into the collection if it was
			// empty; LoadRecipientList then rewrites the boxes from that collection.
			if (this.Recipients != null)
			{
				LoadRecipientList();
			}
		}

		private void ultrabtnOk_Click(object sender, System.EventArgs e)
		{
			AddressesTo = txtTo.Text;
			AddressesBcc = txtBcc.Text;
			AddressesCC = txtCc.Text;

			// The no-upload choice takes precedence; Private only counts when it is unchecked. The
			// button's DialogResult closes the form after this handler.
			if (this.ultrachkNoUpload.Checked)
				this.emailProcessingFlag = BulkItemProcessing.AvoidUpload;
			else
				if (this.ultrachkPrivate.Checked)
					this.emailProcessingFlag = BulkItemProcessing.MakePrivate;
				else
					this.emailProcessingFlag = BulkItemProcessing.Normal;
		}

  
		private void ultrabtnTo_Click(object sender, System.EventArgs e)
		{
			DoubleClickedItem(RecipientType.To, ref txtTo);
		}

		private void ultrabtnCc_Click(object sender, System.EventArgs e)
		{
			DoubleClickedItem(RecipientType.Cc, ref txtCc);
		}

		private void ultrabtnBcc_Click(object sender, System.EventArgs e)
		{
			DoubleClickedItem(RecipientType.Bcc, ref txtBcc);		
		}

		private void ultrabtnSearch_Click(object sender, System.EventArgs e)
		{
			if (this.mesaApiUI == null)
				return;
			
			ArrayList arlstMesaContacts = new ArrayList();
			string errorMessage = LookupMesaContacts(ref arlstMesaContacts);
					
			// On error the message is shown and the previous results stay in the list.
			if (errorMessage.Length > 0)
			{
				this.mesaApiUI.ShowErrMsg(errorMessage);
				return;
			}
			
			this.lvContactEmails.Items.Clear();

			for(int mesaCounter = 0; mesaCounter < arlstMesaContacts.Count; mesaCounter++)
			{
				// Each entry has the form "name<TAB>address" as built by LookupMesaContacts: part
				// 0 fills the Name column and part 1 fills the Email Address column.
				string [] mesaTitlePullDown = arlstMesaContacts[mesaCounter].ToString().Split('\t');

				ListViewItem item = new ListViewItem(mesaTitlePullDown[0]);
				item.SubItems.Add(mesaTitlePullDown[1]);
				lvContactEmails.Items.Add(item);
			}
		}

		private void ultrachkNoUpload_CheckedChanged(object sender, System.EventArgs e)
		{

		}

		private void lvContactEmails_DoubleClick(object sender, System.EventArgs e)
		{
			switch (this.textBoxToAddTo)
			{
				case 0:
				this.DoubleClickedItem(RecipientType.To,ref this.txtTo);
					break;
				case 1:
				this.DoubleClickedItem(RecipientType.Cc,ref this.txtCc);
					break;
				case 2:
				this.DoubleClickedItem(RecipientType.Bcc,ref this.txtBcc);
					break;
			}
		}

		private void DoubleClickedItem(RecipientType type,ref RichTextBox rtb)
		{
			string emailAddress;
			string contactName;

			// With nothing selected, the list is cleared, the search is rerun and every result is
			// selected, so a button press without a selection adds all matches; if the search
			// finds nothing, the method stops.
			if(this.lvContactEmails.SelectedItems.Count <= 0)
			{
				this.lvContactEmails.Items.Clear();
				this.ultrabtnSearch_Click(null,null);
				if (this.lvContactEmails.Items.Count <= 0)
					return;
				foreach(ListViewItem lvi in this.lvContactEmails.Items)
				{
					lvi.Selected = true;
				}
			}

			this.loadingRecipients = true;
			emailAddress = string.Empty;
			contactName = string.Empty;
			// Trimming first keeps the ";" separator check accurate: "a@x " becomes "a@x", and
			// adding b@y gives "a@x;b@y".
			rtb.Text = rtb.Text.Trim();
			// Ensures that addresses already typed are in the collection before the selected ones
			// are added to it.
			GetEmailAddresses();

			for(int mesaCounter = 0; mesaCounter < this.lvContactEmails.SelectedItems.Count; mesaCounter++)
			{
				contactName  = this.lvContactEmails.SelectedItems[mesaCounter].SubItems[0].Text;
				emailAddress = this.lvContactEmails.SelectedItems[mesaCounter].SubItems[1].Text;
				// Unlike addresses parsed from text, these entries carry the contact name from the
				// first column.
				this.arlstRecipients.Add(new EmailRecipient(emailAddress,contactName,type));
				if(rtb.Text.Length > 0)
					rtb.Text += ";";
				rtb.Text += emailAddress;
			}
			this.loadingRecipients = false;
		}

		private void txtTo_Enter(object sender, System.EventArgs e)
		{
			this.textBoxToAddTo = 0;
		}

		private void txtCc_Enter(object sender, System.EventArgs e)
		{
			this.textBoxToAddTo = 1;

		}

		private void txtBcc_Enter(object sender, System.EventArgs e)
		{
			this.textBoxToAddTo = 2;
		}

		/// <summary>
		/// Runs the lookup UI, then converts the chosen person rows to "name&lt;TAB&gt;address"
		/// strings appended to arMesaContacts. Returns an empty string on success, or a message
		/// when nothing is found or an exception occurs.
		/// </summary>
		public string LookupMesaContacts(ref ArrayList arMesaContacts)
		{
			string errorMessage = string.Empty;

			NameGuidType	personNG = new NameGuidType();
			NameGuidType	orgNG = new NameGuidType();
			MesaObject		mesaObject = new MesaObject();
			LookupRequest	findRequest = new LookupRequest();
			LookupData mesaLookupData = new LookupData();

			try
			{
				// Retrieve Contacts from Torlaro.
				findRequest.ForcedObjectType = TorlaRoDataType.Person;

				int initialObjectType = 3; // Would contain the default table to open.
				// Both settings are read from the "OLAddin" registry key and are passed to
				// FindObjects to choose the starting table and the tables the user may pick.
				Int32.TryParse(this.mesaApiUI.RegistryGetKeyValue("OLAddin", "DefaultLinkObject"), out initialObjectType);
				string tablesAvailable = this.mesaApiUI.RegistryGetKeyValue("OLAddin", "ObjectsForLinking");

				findRequest.InitialObjectType = initialObjectType;
				this.mesaApiUI.FindObjects(ref findRequest, true, tablesAvailable);
				// FindObjects places the user's selection in findRequest.LookupDataRet; a null
				// result means no selection and is reported as an error.
				mesaLookupData = findRequest.LookupDataRet;

				LookupData orgLookupResults = new LookupData();
				List<Guid> mesaIDList = new List<Guid>();
				List<EmailAddress> arlstEmails = new List<EmailAddress>();

				if (mesaLookupData == null)
				{
					errorMessage = "No email addresses were returned.";
				}
				else
				{
					for(int mesaCounter = 0; mesaCounter < mesaLookupData.Count ; mesaCounter++)
					{
						// personNG is reused for each row; only rows for which the call returns
						// true contribute a Guid.
						if(mesaLookupData.GetNameGuidTypeFromRowIndex(
							mesaCounter,ref personNG) == true)
						{
							mesaIDList.Add(personNG.GuidId);
						}
					}

					// If no Guids were collected, no message is set, so the caller treats the
					// result as success and shows an empty list.
					if(mesaIDList.Count > 0)
					{
						arlstEmails = mesaApiUI.GetEmailAddresses(mesaIDList, true);

						if (arlstEmails != null && arlstEmails.Count > 0)
						{
                            foreach (MesaUtilities.EmailAddress thisEmail in arlstEmails)
                            {
                                arMesaContacts.Add(thisEmail.RelatedName + "\t" + thisEmail.Address);
                            }
						}
						else
						{
							errorMessage = "No email addresses were returned.";
						}
					}
				}
			}
			catch (System.Exception exp)
			{
				errorMessage = "ERROR:  Unable to properly lookup Mesa contacts." +
					              "\r\n\r\nReason: " + exp.Message;
			}

			return errorMessage;
		}

		private void GetEmailAddresses()
		{
			// A non-empty collection is treated as current; txtTo_TextChanged empties it whenever
			// the user edits a box, which forces a reparse here.
			if(this.arlstRecipients != null && this.arlstRecipients.Count > 0)
				return;

			string toString = this.txtTo.Text;
			string ccString = this.txtCc.Text;
			string bccString = this.txtBcc.Text;
			// Split the following scenarios
			//	1. addresses separated by semicolons or commas
			//	2. addresses separated by spaces
			string [] toArray = toString.Split(' ',';',',');
			string [] ccArray = ccString.Split(' ',';',',');
			string [] bccArray = bccString.Split(' ',';',',');

			// A null collection is recreated here because AddEmailToRecipients adds to it without
			// a null check.
			if (this.arlstRecipients == null)
			{
				if (toArray.Length > 0 || ccArray.Length > 0 || bccArray.Length > 0)
					this.arlstRecipients = new RecipientCollection();
			}
			AddEmailToRecipients(toArray,RecipientType.To);
			AddEmailToRecipients(ccArray,RecipientType.Cc);
			AddEmailToRecipients(bccArray,RecipientType.Bcc);
		}

		private void AddEmailToRecipients(string [] toArray,RecipientType recType)
		{
			string emailAddress;
			for (int i = 0; i < toArray.Length; i++)
			{
				emailAddress = toArray[i];
				// Adjacent separators yield empty tokens ("a; b" splits into "a", "", "b"), and
				// these are skipped.
				if(emailAddress.Length > 0)
					this.arlstRecipients.Add(new EmailRecipient(emailAddress, recType));
			}
		}

		/// <summary>
		/// This handler is attached to all three boxes, so a user edit in any of them clears the
		/// parsed recipients.
		/// </summary>
		private void txtTo_TextChanged(object sender, EventArgs e)
		{
			if (this.arlstRecipients != null && !loadingRecipients)
				this.arlstRecipients.Clear();
		}

		private void LoadRecipientList()
		{
			loadingRecipients = true;
			if (this.arlstRecipients != null) 
			{
				StringBuilder to = new StringBuilder(255);
				StringBuilder cc = new StringBuilder(255);
				StringBuilder bcc = new StringBuilder(255);
				StringBuilder addTo = null;
				EmailRecipient recipient = null;

				// The loop walks backwards so that RemoveAt does not shift entries not yet
				// visited. As a result, each box lists addresses in reverse collection order: To
				// entries [a, b] become "b;a".
				for (int i = this.arlstRecipients.Count -1; i >= 0; i--)
				{
					recipient = (EmailRecipient)this.arlstRecipients[i];
					// Recipients with empty addresses are dropped from the collection as well as
					// from the text.
					if (recipient.Address.Length == 0)
						this.arlstRecipients.RemoveAt(i);
					else
					{
						switch(recipient.Type)
						{
							case RecipientType.To:
								addTo = to;
								break;
							case RecipientType.Cc:
								addTo = cc;
								break;
							case RecipientType.Bcc:
								addTo = bcc;
								break;
						}
						if (addTo.Length > 0)
							addTo.Append(";");
						addTo.Append(recipient.Address);
					}
				}
				this.txtTo.Text = to.ToString();
				this.txtCc.Text = cc.ToString();
				this.txtBcc.Text = bcc.ToString();
			}
			loadingRecipients = false;
		}
	}
}
