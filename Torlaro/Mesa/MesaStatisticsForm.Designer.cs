using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
namespace Mesa
{
    partial class MesaStatisticsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MesaStatisticsForm));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.ultrabtnCancel = new Infragistics.Win.Misc.UltraButton();
            this.ultrabtnRefresh = new Infragistics.Win.Misc.UltraButton();
            this.gridStats = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.lblItems = new Infragistics.Win.Misc.UltraLabel();
            this.lblLinks = new Infragistics.Win.Misc.UltraLabel();
            this.lblFields = new Infragistics.Win.Misc.UltraLabel();
            this.lblBulk = new Infragistics.Win.Misc.UltraLabel();
            this.lblTypes = new Infragistics.Win.Misc.UltraLabel();
            this.txtItems = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.txtLinks = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.txtFields = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.txtBulk = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            ((System.ComponentModel.ISupportInitialize)(this.gridStats)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLinks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFields)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBulk)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            // 
            // ultrabtnCancel
            // 
            this.ultrabtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultrabtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ultrabtnCancel.Location = new System.Drawing.Point(363, 471);
            this.ultrabtnCancel.Name = "ultrabtnCancel";
            this.ultrabtnCancel.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnCancel.TabIndex = 2;
            this.ultrabtnCancel.Text = "&Cancel";
            // 
            // ultrabtnRefresh
            // 
            this.ultrabtnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultrabtnRefresh.Location = new System.Drawing.Point(282, 471);
            this.ultrabtnRefresh.Name = "ultrabtnRefresh";
            this.ultrabtnRefresh.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnRefresh.TabIndex = 1;
            this.ultrabtnRefresh.Text = "&Refresh";
            this.ultrabtnRefresh.Click += new System.EventHandler(this.ultrabtnRefresh_Click);
            // 
            // gridStats
            // 
            this.gridStats.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance2.BackColor = System.Drawing.SystemColors.Window;
            appearance2.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.gridStats.DisplayLayout.Appearance = appearance2;
            this.gridStats.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            this.gridStats.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.gridStats.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance4.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance4.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance4.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance4.BorderColor = System.Drawing.SystemColors.Window;
            this.gridStats.DisplayLayout.GroupByBox.Appearance = appearance4;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.gridStats.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
            this.gridStats.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.gridStats.DisplayLayout.GroupByBox.Hidden = true;
            appearance1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance1.BackColor2 = System.Drawing.SystemColors.Control;
            appearance1.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance1.ForeColor = System.Drawing.SystemColors.GrayText;
            this.gridStats.DisplayLayout.GroupByBox.PromptAppearance = appearance1;
            this.gridStats.DisplayLayout.MaxColScrollRegions = 1;
            this.gridStats.DisplayLayout.MaxRowScrollRegions = 1;
            appearance5.BackColor = System.Drawing.SystemColors.Window;
            appearance5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.gridStats.DisplayLayout.Override.ActiveCellAppearance = appearance5;
            appearance6.BackColor = System.Drawing.SystemColors.Highlight;
            appearance6.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.gridStats.DisplayLayout.Override.ActiveRowAppearance = appearance6;
            this.gridStats.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.gridStats.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance7.BackColor = System.Drawing.SystemColors.Window;
            this.gridStats.DisplayLayout.Override.CardAreaAppearance = appearance7;
            appearance8.BorderColor = System.Drawing.Color.Silver;
            appearance8.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.gridStats.DisplayLayout.Override.CellAppearance = appearance8;
            this.gridStats.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.CellSelect;
            this.gridStats.DisplayLayout.Override.CellPadding = 0;
            appearance9.BackColor = System.Drawing.SystemColors.Control;
            appearance9.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance9.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance9.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance9.BorderColor = System.Drawing.SystemColors.Window;
            this.gridStats.DisplayLayout.Override.GroupByRowAppearance = appearance9;
            appearance13.TextHAlignAsString = "Left";
            this.gridStats.DisplayLayout.Override.HeaderAppearance = appearance13;
            this.gridStats.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
            this.gridStats.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            appearance14.BackColor = System.Drawing.SystemColors.Window;
            appearance14.BorderColor = System.Drawing.Color.Silver;
            appearance14.TextVAlignAsString = "Middle";
            this.gridStats.DisplayLayout.Override.RowAppearance = appearance14;
            this.gridStats.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance15.BackColor = System.Drawing.SystemColors.ControlLight;
            this.gridStats.DisplayLayout.Override.TemplateAddRowAppearance = appearance15;
            this.gridStats.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.gridStats.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.gridStats.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.gridStats.Location = new System.Drawing.Point(12, 98);
            this.gridStats.Name = "gridStats";
            this.gridStats.Size = new System.Drawing.Size(426, 358);
            this.gridStats.TabIndex = 3;
            this.gridStats.Text = "ultraGrid1";
            this.gridStats.InitializeRow += new Infragistics.Win.UltraWinGrid.InitializeRowEventHandler(this.gridStats_InitializeRow);
            this.gridStats.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.gridStats_InitializeLayout);
            // 
            // lblItems
            // 
            appearance10.TextVAlignAsString = "Middle";
            this.lblItems.Appearance = appearance10;
            this.lblItems.Location = new System.Drawing.Point(12, 12);
            this.lblItems.Name = "lblItems";
            this.lblItems.Size = new System.Drawing.Size(66, 15);
            this.lblItems.TabIndex = 4;
            this.lblItems.Text = "Total items:";
            // 
            // lblLinks
            // 
            appearance11.TextVAlignAsString = "Middle";
            this.lblLinks.Appearance = appearance11;
            this.lblLinks.Location = new System.Drawing.Point(12, 39);
            this.lblLinks.Name = "lblLinks";
            this.lblLinks.Size = new System.Drawing.Size(66, 15);
            this.lblLinks.TabIndex = 4;
            this.lblLinks.Text = "Total links:";
            // 
            // lblFields
            // 
            appearance12.TextVAlignAsString = "Middle";
            this.lblFields.Appearance = appearance12;
            this.lblFields.Location = new System.Drawing.Point(216, 12);
            this.lblFields.Name = "lblFields";
            this.lblFields.Size = new System.Drawing.Size(100, 15);
            this.lblFields.TabIndex = 4;
            this.lblFields.Text = "Total fields:";
            // 
            // lblBulk
            // 
            appearance18.TextVAlignAsString = "Middle";
            this.lblBulk.Appearance = appearance18;
            this.lblBulk.Location = new System.Drawing.Point(216, 39);
            this.lblBulk.Name = "lblBulk";
            this.lblBulk.Size = new System.Drawing.Size(100, 15);
            this.lblBulk.TabIndex = 4;
            this.lblBulk.Text = "Total bulk fields:";
            // 
            // lblTypes
            // 
            this.lblTypes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance19.TextVAlignAsString = "Middle";
            this.lblTypes.Appearance = appearance19;
            this.lblTypes.Location = new System.Drawing.Point(12, 77);
            this.lblTypes.Name = "lblTypes";
            this.lblTypes.Size = new System.Drawing.Size(426, 15);
            this.lblTypes.TabIndex = 4;
            this.lblTypes.Text = "Total item types:";
            // 
            // txtItems
            // 
            appearance20.TextHAlignAsString = "Right";
            this.txtItems.Appearance = appearance20;
            this.txtItems.Location = new System.Drawing.Point(84, 8);
            this.txtItems.Name = "txtItems";
            this.txtItems.ReadOnly = true;
            this.txtItems.Size = new System.Drawing.Size(114, 21);
            this.txtItems.TabIndex = 5;
            // 
            // txtLinks
            // 
            appearance16.TextHAlignAsString = "Right";
            this.txtLinks.Appearance = appearance16;
            this.txtLinks.Location = new System.Drawing.Point(84, 35);
            this.txtLinks.Name = "txtLinks";
            this.txtLinks.ReadOnly = true;
            this.txtLinks.Size = new System.Drawing.Size(114, 21);
            this.txtLinks.TabIndex = 5;
            // 
            // txtFields
            // 
            appearance17.TextHAlignAsString = "Right";
            this.txtFields.Appearance = appearance17;
            this.txtFields.Location = new System.Drawing.Point(322, 8);
            this.txtFields.Name = "txtFields";
            this.txtFields.ReadOnly = true;
            this.txtFields.Size = new System.Drawing.Size(114, 21);
            this.txtFields.TabIndex = 5;
            // 
            // txtBulk
            // 
            appearance21.TextHAlignAsString = "Right";
            this.txtBulk.Appearance = appearance21;
            this.txtBulk.Location = new System.Drawing.Point(322, 35);
            this.txtBulk.Name = "txtBulk";
            this.txtBulk.ReadOnly = true;
            this.txtBulk.Size = new System.Drawing.Size(114, 21);
            this.txtBulk.TabIndex = 5;
            // 
            // MesaStatisticsForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.ultrabtnCancel;
            this.ClientSize = new System.Drawing.Size(450, 506);
            this.Controls.Add(this.txtBulk);
            this.Controls.Add(this.txtLinks);
            this.Controls.Add(this.txtFields);
            this.Controls.Add(this.txtItems);
            this.Controls.Add(this.lblBulk);
            this.Controls.Add(this.lblFields);
            this.Controls.Add(this.lblLinks);
            this.Controls.Add(this.lblTypes);
            this.Controls.Add(this.lblItems);
            this.Controls.Add(this.gridStats);
            this.Controls.Add(this.ultrabtnCancel);
            this.Controls.Add(this.ultrabtnRefresh);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(465, 220);
            this.Name = "MesaStatisticsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Database Statistics";
            this.Load += new System.EventHandler(this.MesaStatisticsForm_Load);
            this.Shown += new System.EventHandler(this.MesaStatisticsForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.gridStats)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLinks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFields)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtBulk)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ImageList imageList1;
        private Infragistics.Win.Misc.UltraButton ultrabtnCancel;
        private Infragistics.Win.Misc.UltraButton ultrabtnRefresh;
        private UltraGrid gridStats;
        private Infragistics.Win.Misc.UltraLabel lblItems;
        private Infragistics.Win.Misc.UltraLabel lblLinks;
        private Infragistics.Win.Misc.UltraLabel lblFields;
        private Infragistics.Win.Misc.UltraLabel lblBulk;
        private Infragistics.Win.Misc.UltraLabel lblTypes;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor txtItems;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor txtLinks;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor txtFields;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor txtBulk;
    }
}
