namespace Mesa
{
    partial class DateSelectorCtrl2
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem3 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem4 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem5 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem6 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem7 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem8 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem9 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem10 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem11 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem12 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem13 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem14 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem15 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem16 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem17 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem18 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem19 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem20 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem21 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem22 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem23 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            this.ultraPopupControlContainer1 = new Infragistics.Win.Misc.UltraPopupControlContainer(this.components);
            this.ultraOptionSetDateRanges = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.ultraToolTipManager1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
            this.ultraTextEditorDateRange = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionSetDateRanges)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextEditorDateRange)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraPopupControlContainer1
            // 
            this.ultraPopupControlContainer1.PopupControl = this.ultraOptionSetDateRanges;
            // 
            // ultraOptionSetDateRanges
            // 
            appearance29.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(150)))), ((int)(((byte)(223)))));
            this.ultraOptionSetDateRanges.Appearance = appearance29;
            this.ultraOptionSetDateRanges.BackColor = System.Drawing.Color.White;
            this.ultraOptionSetDateRanges.BackColorInternal = System.Drawing.Color.White;
            this.ultraOptionSetDateRanges.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.ultraOptionSetDateRanges.ItemOrigin = new System.Drawing.Point(5, 5);
            valueListItem1.DataValue = "Default Item";
            valueListItem1.DisplayText = "All";
            valueListItem2.DataValue = "ValueListItem1";
            valueListItem2.DisplayText = "Today";
            valueListItem3.DataValue = "ValueListItem2";
            valueListItem3.DisplayText = "Past";
            valueListItem4.DataValue = "ValueListItem3";
            valueListItem4.DisplayText = "Future";
            valueListItem5.DataValue = "ValueListItem4";
            valueListItem5.DisplayText = "Today and Future";
            valueListItem6.DataValue = "ValueListItem5";
            valueListItem6.DisplayText = "Today and Past";
            valueListItem7.DataValue = "ValueListItem6";
            valueListItem7.DisplayText = "Tomorrow";
            valueListItem8.DataValue = "ValueListItem7";
            valueListItem8.DisplayText = "Yesterday";
            valueListItem9.DataValue = "ValueListItem8";
            valueListItem9.DisplayText = "Last Week";
            valueListItem10.DataValue = "ValueListItem9";
            valueListItem10.DisplayText = "Last Month";
            valueListItem11.DataValue = "ValueListItem10";
            valueListItem11.DisplayText = "Last Quarter";
            valueListItem12.DataValue = "ValueListItem11";
            valueListItem12.DisplayText = "Last Year";
            valueListItem13.DataValue = "ValueListItem12";
            valueListItem13.DisplayText = "This Week";
            valueListItem14.DataValue = "ValueListItem13";
            valueListItem14.DisplayText = "This Month";
            valueListItem15.DataValue = "ValueListItem14";
            valueListItem15.DisplayText = "This Quarter";
            valueListItem16.DataValue = "ValueListItem15";
            valueListItem16.DisplayText = "This Year";
            valueListItem17.DataValue = "ValueListItem16";
            valueListItem17.DisplayText = "Next Week";
            valueListItem18.DataValue = "ValueListItem17";
            valueListItem18.DisplayText = "Next Month";
            valueListItem19.DataValue = "ValueListItem18";
            valueListItem19.DisplayText = "Next Quarter";
            valueListItem20.DataValue = "ValueListItem19";
            valueListItem20.DisplayText = "Next Year";
            valueListItem21.DataValue = "ValueListItem20";
            valueListItem21.DisplayText = "Date Range";
            valueListItem22.DataValue = "ValueListItem21";
            valueListItem22.DisplayText = "Wildcard";
            valueListItem23.DataValue = "ValueListItem22";
            valueListItem23.DisplayText = "Custom";
            this.ultraOptionSetDateRanges.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem1,
            valueListItem2,
            valueListItem3,
            valueListItem4,
            valueListItem5,
            valueListItem6,
            valueListItem7,
            valueListItem8,
            valueListItem9,
            valueListItem10,
            valueListItem11,
            valueListItem12,
            valueListItem13,
            valueListItem14,
            valueListItem15,
            valueListItem16,
            valueListItem17,
            valueListItem18,
            valueListItem19,
            valueListItem20,
            valueListItem21,
            valueListItem22,
            valueListItem23});
            this.ultraOptionSetDateRanges.ItemSpacingHorizontal = 10;
            this.ultraOptionSetDateRanges.ItemSpacingVertical = 3;
            this.ultraOptionSetDateRanges.Location = new System.Drawing.Point(4, 31);
            this.ultraOptionSetDateRanges.Margin = new System.Windows.Forms.Padding(10);
            this.ultraOptionSetDateRanges.Name = "ultraOptionSetDateRanges";
            this.ultraOptionSetDateRanges.Size = new System.Drawing.Size(244, 178);
            this.ultraOptionSetDateRanges.TabIndex = 18;
            this.ultraOptionSetDateRanges.Visible = false;
            this.ultraOptionSetDateRanges.Click += new System.EventHandler(this.ultraOptionSetDateRanges_Click);
            this.ultraOptionSetDateRanges.ValueChanged += new System.EventHandler(this.ultraOptionSetDateRanges_ValueChanged);
            this.ultraOptionSetDateRanges.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ultraOptionSetDateRanges_MouseUp);
            // 
            // ultraToolTipManager1
            // 
            this.ultraToolTipManager1.ContainingControl = this;
            // 
            // ultraTextEditorDateRange
            // 
            appearance15.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ultraTextEditorDateRange.Appearance = appearance15;
            this.ultraTextEditorDateRange.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ultraTextEditorDateRange.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraTextEditorDateRange.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
            this.ultraTextEditorDateRange.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.ultraTextEditorDateRange.Location = new System.Drawing.Point(0, 0);
            this.ultraTextEditorDateRange.Name = "ultraTextEditorDateRange";
            this.ultraTextEditorDateRange.NullText = "None";
            this.ultraTextEditorDateRange.ReadOnly = true;
            this.ultraTextEditorDateRange.Size = new System.Drawing.Size(159, 21);
            this.ultraTextEditorDateRange.TabIndex = 34;
            this.ultraTextEditorDateRange.BeforeDropDown += new System.ComponentModel.CancelEventHandler(this.ultraTextEditorDateRange_BeforeDropDown);
            // 
            // DateSelectorCtrl2
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.ultraTextEditorDateRange);
            this.Controls.Add(this.ultraOptionSetDateRanges);
            this.Name = "DateSelectorCtrl2";
            this.Size = new System.Drawing.Size(159, 21);
            this.Load += new System.EventHandler(this.DateSelectorCtrl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionSetDateRanges)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextEditorDateRange)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private Infragistics.Win.Misc.UltraPopupControlContainer ultraPopupControlContainer1;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet ultraOptionSetDateRanges;
        private Infragistics.Win.UltraWinToolTip.UltraToolTipManager ultraToolTipManager1;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraTextEditorDateRange;
        #endregion

    }
}
