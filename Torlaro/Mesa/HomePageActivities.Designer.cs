using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using MesaUtilities;
using Mesa.Properties;

namespace Mesa
{
	partial class HomePageActivities
	{
#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HomePageActivities));
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			this.header = new System.Windows.Forms.Panel();
			this.imgBusy = new System.Windows.Forms.PictureBox();
			this.lblCaption = new Infragistics.Win.Misc.UltraLabel();
			this.btnOptions = new Infragistics.Win.Misc.UltraButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.labelActivities = new Infragistics.Win.Misc.UltraLabel();
			this.dataGridView = new System.Windows.Forms.DataGridView();
			this.Image = new System.Windows.Forms.DataGridViewImageColumn();
			this.Time = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Subject = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Type = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Contact = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Company = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.CompanyPhone = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.toolTipOptions = new System.Windows.Forms.ToolTip(this.components);
			this.header.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgBusy)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// header
			// 
			this.header.BackColor = System.Drawing.Color.White;
			this.header.Controls.Add(this.imgBusy);
			this.header.Controls.Add(this.lblCaption);
			this.header.Controls.Add(this.btnOptions);
			this.header.Controls.Add(this.labelActivities);
			this.header.Dock = System.Windows.Forms.DockStyle.Top;
			this.header.Location = new System.Drawing.Point(0, 0);
			this.header.Name = "header";
			this.header.Size = new System.Drawing.Size(627, 24);
			this.header.TabIndex = 0;
			this.header.TabStop = true;
			// 
			// imgBusy
			// 
			this.imgBusy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.imgBusy.Image = global::Mesa.Properties.Resources.flower;
			this.imgBusy.Location = new System.Drawing.Point(590, 4);
			this.imgBusy.Name = "imgBusy";
			this.imgBusy.Size = new System.Drawing.Size(17, 17);
			this.imgBusy.TabIndex = 12;
			this.imgBusy.TabStop = false;
			this.imgBusy.Visible = false;
			// 
			// lblCaption
			// 
			appearance1.BackColor = System.Drawing.Color.Transparent;
			appearance1.ForeColor = System.Drawing.Color.Black;
			appearance1.TextHAlignAsString = "Left";
			appearance1.TextVAlignAsString = "Middle";
			this.lblCaption.Appearance = appearance1;
			this.lblCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			appearance2.FontData.UnderlineAsString = "False";
			this.lblCaption.HotTrackAppearance = appearance2;
			this.lblCaption.Location = new System.Drawing.Point(8, 3);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(252, 18);
			this.lblCaption.TabIndex = 0;
			this.lblCaption.Text = "Activities";
			this.lblCaption.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			// 
			// btnOptions
			// 
			appearance17.BackColor = System.Drawing.Color.Transparent;
			appearance17.BorderColor = System.Drawing.Color.Transparent;
			appearance17.BorderColor2 = System.Drawing.Color.Transparent;
			appearance17.BorderColor3DBase = System.Drawing.Color.Transparent;
			appearance17.Image = "options_1.bmp";
			this.btnOptions.Appearance = appearance17;
			this.btnOptions.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonWindows;
			appearance18.Image = "options_2.bmp";
			this.btnOptions.HotTrackAppearance = appearance18;
			this.btnOptions.ImageList = this.imageList;
			this.btnOptions.Location = new System.Drawing.Point(350, 3);
			this.btnOptions.Name = "btnOptions";
			this.btnOptions.ShowFocusRect = false;
			this.btnOptions.ShowOutline = false;
			this.btnOptions.Size = new System.Drawing.Size(16, 16);
			this.btnOptions.TabIndex = 1;
			this.btnOptions.UseFlatMode = Infragistics.Win.DefaultableBoolean.False;
			this.btnOptions.UseHotTracking = Infragistics.Win.DefaultableBoolean.False;
			this.btnOptions.UseOsThemes = Infragistics.Win.DefaultableBoolean.True;
			this.btnOptions.Visible = false;
			this.btnOptions.Click += new System.EventHandler(this.OnOptions);
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.White;
			this.imageList.Images.SetKeyName(0, "options_1.bmp");
			this.imageList.Images.SetKeyName(1, "options_2.bmp");
			this.imageList.Images.SetKeyName(2, "sort_asc.bmp");
			this.imageList.Images.SetKeyName(3, "sort_dsc.bmp");
			// 
			// labelActivities
			// 
			appearance4.BackColor = System.Drawing.Color.Transparent;
			appearance4.ForeColor = System.Drawing.Color.Black;
			appearance4.TextHAlignAsString = "Left";
			appearance4.TextVAlignAsString = "Middle";
			this.labelActivities.Appearance = appearance4;
			this.labelActivities.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			appearance5.FontData.UnderlineAsString = "True";
			this.labelActivities.HotTrackAppearance = appearance5;
			this.labelActivities.Location = new System.Drawing.Point(372, 3);
			this.labelActivities.Name = "labelActivities";
			this.labelActivities.Size = new System.Drawing.Size(120, 18);
			this.labelActivities.TabIndex = 2;
			this.labelActivities.Text = "Today\'s Activities:";
			this.labelActivities.UseHotTracking = Infragistics.Win.DefaultableBoolean.False;
			this.labelActivities.Visible = false;
			this.labelActivities.Click += new System.EventHandler(this.OnTodayActivities);
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeRows = false;
			this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridView.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(227)))), ((int)(((byte)(248)))));
			this.dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			this.dataGridView.ColumnHeadersHeight = 24;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Image,
            this.Time,
            this.Subject,
            this.Type,
            this.Contact,
            this.Company,
            this.CompanyPhone});
			this.dataGridView.Location = new System.Drawing.Point(0, 24);
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.ReadOnly = true;
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.Size = new System.Drawing.Size(627, 260);
			this.dataGridView.TabIndex = 1;
			this.dataGridView.TabStop = false;
			this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.OnCellPainting);
			this.dataGridView.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.OnCellMouseDoubleClick);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.OnSelectionChanged);
			// 
			// Image
			// 
			this.Image.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			this.Image.FillWeight = 21.31979F;
			this.Image.HeaderText = "";
			this.Image.MinimumWidth = 6;
			this.Image.Name = "Image";
			this.Image.ReadOnly = true;
			this.Image.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.Image.Width = 24;
			// 
			// Time
			// 
			this.Time.FillWeight = 113.1133F;
			this.Time.HeaderText = "Date and Time";
			this.Time.MinimumWidth = 50;
			this.Time.Name = "Time";
			this.Time.ReadOnly = true;
			this.Time.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.Time.Width = 127;
			// 
			// Subject
			// 
			this.Subject.FillWeight = 113.1133F;
			this.Subject.HeaderText = "Subject";
			this.Subject.MinimumWidth = 50;
			this.Subject.Name = "Subject";
			this.Subject.ReadOnly = true;
			this.Subject.Width = 228;
			// 
			// Type
			// 
			this.Type.FillWeight = 113.1133F;
			this.Type.HeaderText = "Type";
			this.Type.MinimumWidth = 50;
			this.Type.Name = "Type";
			this.Type.ReadOnly = true;
			this.Type.Width = 81;
			// 
			// Contact
			// 
			this.Contact.FillWeight = 113.1133F;
			this.Contact.HeaderText = "Contact";
			this.Contact.MinimumWidth = 50;
			this.Contact.Name = "Contact";
			this.Contact.ReadOnly = true;
			this.Contact.Width = 205;
			// 
			// Company
			// 
			this.Company.FillWeight = 113.1133F;
			this.Company.HeaderText = "Company";
			this.Company.MinimumWidth = 50;
			this.Company.Name = "Company";
			this.Company.ReadOnly = true;
			this.Company.Width = 101;
			// 
			// CompanyPhone
			// 
			this.CompanyPhone.FillWeight = 113.1133F;
			this.CompanyPhone.HeaderText = "Phone";
			this.CompanyPhone.MinimumWidth = 50;
			this.CompanyPhone.Name = "CompanyPhone";
			this.CompanyPhone.ReadOnly = true;
			// 
			// toolTipOptions
			// 
			this.toolTipOptions.ShowAlways = true;
			// 
			// HomePageActivities
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(227)))), ((int)(((byte)(248)))));
			this.Controls.Add(this.dataGridView);
			this.Controls.Add(this.header);
			this.Name = "HomePageActivities";
			this.Size = new System.Drawing.Size(627, 284);
			this.header.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.imgBusy)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Panel header;
		private System.Windows.Forms.DataGridView dataGridView;
		private UltraLabel labelActivities;
		private UltraButton btnOptions;
		private ImageList imageList;
		private IContainer components;
		private ToolTip toolTipOptions;
		private System.Windows.Forms.DataGridViewImageColumn Image;
		private System.Windows.Forms.DataGridViewTextBoxColumn Time;
		private System.Windows.Forms.DataGridViewTextBoxColumn Subject;
		private System.Windows.Forms.DataGridViewTextBoxColumn Type;
		private System.Windows.Forms.DataGridViewTextBoxColumn Contact;
		private System.Windows.Forms.DataGridViewTextBoxColumn Company;
		private System.Windows.Forms.DataGridViewTextBoxColumn CompanyPhone;
		private UltraLabel lblCaption;
		private PictureBox imgBusy;
	}
}
