/*
 * Presents a dialog in which a DuplicateCriteriaControl edits duplicate-checking settings.
 * Settings given to a constructor are held until Load, when they are passed with mesaApiUi to the
 * control's Initialize. The Run button is enabled only while the control reports
 * CheckForDuplicates, rechecked on every ChangeMade event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using MesaUtilities;

namespace Mesa
{
	public class DuplicatesFindForm : Form
	{
		private IContainer components;

		private UltraButton btnCancel;

		private UltraButton btnOK;

		private DuplicateChecking duplicateSettings;

		private MesaApiUi mesaApiUi;

		private MRUFormPosition _mruPosition;

		private SplitContainer splitContainerHeader;

		private UltraGroupBox ultraGroupBox2;

		private UltraLabel ultraLabel27;

		private UltraLabel ultraLabel28;

		private DuplicateCriteriaControl duplicateControl;

		/// <summary>
		/// The getter reads the settings back from the control, so it reflects the user's edits
		/// rather than the stored field.
		/// </summary>
		public DuplicateChecking DuplicateSettings
		{
			get
			{
				return duplicateControl.GetDuplicateCheckingSettings();
			}
			set
			{
				duplicateSettings = value;
				duplicateControl.SetDuplicateChecking(value);
			}
		}

		public bool ShowHeader
		{
			get
			{
				return !splitContainerHeader.Panel1Collapsed;
			}
			set
			{
				splitContainerHeader.Panel1Collapsed = !value;
			}
		}

		public DuplicatesFindForm(MesaApiUi mesaApiUi) : this(mesaApiUi, "DuplicatesFindForm")
		{
		}

		public DuplicatesFindForm(MesaApiUi mesaApiUi, string section)
		{
			this.mesaApiUi = mesaApiUi;
			InitializeComponent();
			_mruPosition = new MRUFormPosition(this, section);
		}

		/// <summary>
		/// This overload hides the header and saves its position under "MatchCriteria" instead of
		/// the form name.
		/// </summary>
		public DuplicatesFindForm(MesaApiUi mesaApiUi, DuplicateChecking duplicateSettings) : this(mesaApiUi, "MatchCriteria")
		{
			this.duplicateSettings = duplicateSettings;
			ShowHeader = false;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Saves the chosen item type under "FindDuplicates"; the button's DialogResult closes
			// the form.
			mesaApiUi.RegistrySetKeyValue("FindDuplicates", "objecttype", duplicateControl.ItemType.ToString());
		}

		private void DuplicatesFindForm_Load(object sender, EventArgs e)
		{
			duplicateControl.Initialize(mesaApiUi, duplicateSettings);
			EnableControls();
		}

		private void duplicateControl_ChangeMade(object sender, EventArgs e)
		{
			EnableControls();
		}

		/// <summary>
		/// Run starts disabled in the designer and stays so until the control reports
		/// CheckForDuplicates.
		/// </summary>
		private void EnableControls()
		{
			btnOK.Enabled = duplicateControl.CheckForDuplicates;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			btnCancel = new UltraButton();
			btnOK = new UltraButton();
			splitContainerHeader = new SplitContainer();
			ultraGroupBox2 = new UltraGroupBox();
			ultraLabel27 = new UltraLabel();
			ultraLabel28 = new UltraLabel();
			duplicateControl = new DuplicateCriteriaControl();
			splitContainerHeader.Panel1.SuspendLayout();
			splitContainerHeader.Panel2.SuspendLayout();
			splitContainerHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(ultraGroupBox2)).BeginInit();
			ultraGroupBox2.SuspendLayout();
			SuspendLayout();
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(294, 413);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size(75, 23);
			btnCancel.TabIndex = 1;
			btnCancel.Text = "Cancel";
			btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Enabled = false;
			btnOK.Location = new System.Drawing.Point(213, 413);
			btnOK.Name = "btnOK";
			btnOK.Size = new System.Drawing.Size(75, 23);
			btnOK.TabIndex = 0;
			btnOK.Text = "Run";
			btnOK.Click += new EventHandler(btnOK_Click);
			splitContainerHeader.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			splitContainerHeader.FixedPanel = FixedPanel.Panel1;
			splitContainerHeader.IsSplitterFixed = true;
			splitContainerHeader.Location = new System.Drawing.Point(0, 0);
			splitContainerHeader.Name = "splitContainerHeader";
			splitContainerHeader.Orientation = Orientation.Horizontal;
			splitContainerHeader.Panel1.Controls.Add(ultraGroupBox2);
			splitContainerHeader.Panel2.Controls.Add(duplicateControl);
			splitContainerHeader.Size = new System.Drawing.Size(381, 397);
			splitContainerHeader.SplitterDistance = 85;
			splitContainerHeader.TabIndex = 0;
			splitContainerHeader.TabStop = false;
			Infragistics.Win.Appearance appearance2 = appearance;
			appearance2.BackColor = SystemColors.Window;
			appearance2.BorderAlpha = Infragistics.Win.Alpha.Transparent;
			ultraGroupBox2.Appearance = appearance;
			ultraGroupBox2.Controls.Add(ultraLabel27);
			ultraGroupBox2.Controls.Add(ultraLabel28);
			ultraGroupBox2.Dock = DockStyle.Fill;
			ultraGroupBox2.Location = new System.Drawing.Point(0, 0);
			ultraGroupBox2.Name = "ultraGroupBox2";
			ultraGroupBox2.Size = new System.Drawing.Size(381, 85);
			ultraGroupBox2.StyleSetName = "Instruction";
			ultraGroupBox2.TabIndex = 0;
			ultraLabel27.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			ultraLabel27.Font = new System.Drawing.Font("Segoe UI", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			ultraLabel27.Location = new System.Drawing.Point(22, 42);
			ultraLabel27.Name = "ultraLabel27";
			ultraLabel27.Size = new System.Drawing.Size(347, 37);
			ultraLabel27.TabIndex = 1;
			ultraLabel27.Text = "Here you can specify settings to find duplicates in Torlaro.";
			Infragistics.Win.Appearance appearance3 = appearance1;
			appearance3.ForeColor = System.Drawing.Color.Blue;
			ultraLabel28.Appearance = appearance1;
			ultraLabel28.AutoSize = true;
			ultraLabel28.Font = new System.Drawing.Font("Segoe UI", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			ultraLabel28.Location = new System.Drawing.Point(12, 12);
			ultraLabel28.Name = "ultraLabel28";
			ultraLabel28.Size = new System.Drawing.Size(117, 24);
			ultraLabel28.TabIndex = 0;
			ultraLabel28.Text = "Find Duplicates";
			duplicateControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			duplicateControl.ImportMergeSettings = unchecked((MesaUtilities.ImportMergeSettings)(-1));
			duplicateControl.Location = new System.Drawing.Point(12, 15);
			duplicateControl.Name = "duplicateControl";
			duplicateControl.ShowConfirmCheckBox = false;
			duplicateControl.Size = new System.Drawing.Size(357, 293);
			duplicateControl.TabIndex = 0;
			duplicateControl.ChangeMade += new EventHandler(duplicateControl_ChangeMade);
			base.AcceptButton = btnOK;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = btnCancel;
			base.ClientSize = new System.Drawing.Size(381, 448);
			base.Controls.Add(btnOK);
			base.Controls.Add(btnCancel);
			base.Controls.Add(splitContainerHeader);
			base.MinimizeBox = false;
			base.MinimumSize = new System.Drawing.Size(293, 420);
			base.Name = "DuplicatesFindForm";
			ShowIcon = false;
			base.ShowInTaskbar = false;
			Text = "Find Duplicates";
			base.Load += new EventHandler(DuplicatesFindForm_Load);
			splitContainerHeader.Panel1.ResumeLayout(false);
			splitContainerHeader.Panel2.ResumeLayout(false);
			splitContainerHeader.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(ultraGroupBox2)).EndInit();
			ultraGroupBox2.ResumeLayout(false);
			ultraGroupBox2.PerformLayout();
			ResumeLayout(false);
		}
	}
}
