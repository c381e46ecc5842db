namespace Mesa
{
    partial class MaskEditForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("The input mask to use for phone numbers in this country.  Leave blank for free form.", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo2 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("The input mask to use for phone numbers in this country.  Leave blank for free form.", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MaskEditForm));
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo3 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Select the country you wish to set an input mask for.", Infragistics.Win.ToolTipImage.Info, null, Infragistics.Win.DefaultableBoolean.Default);
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolTip.UltraToolTipInfo ultraToolTipInfo5 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Preview of what phone numbers in this format will  look like", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
            Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton1 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton2 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton3 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton4 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton5 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton6 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton7 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton8 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton9 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton10 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton11 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton12 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraCboMask = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.ultraLvCountry = new Infragistics.Win.UltraWinListView.UltraListView();
            this.ultraBtnCancel = new Infragistics.Win.Misc.UltraButton();
            this.ultraBtnOK = new Infragistics.Win.Misc.UltraButton();
            this.ultraLblExample = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraToolTipManager1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
            this.ultraBtnAdd = new Infragistics.Win.Misc.UltraButton();
            this.ultraBtnRemove = new Infragistics.Win.Misc.UltraButton();
            this.ultraBtnEdit = new Infragistics.Win.Misc.UltraButton();
            this.ultraChkUseFreeForm = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.mesaMaskEditor1 = new Mesa.MesaMaskEditor();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCboMask)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraLvCountry)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mesaMaskEditor1)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraLabel1
            // 
            appearance3.AlphaLevel = ((short)(60));
            appearance3.BackColor = System.Drawing.SystemColors.Control;
            appearance3.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            appearance3.BorderAlpha = Infragistics.Win.Alpha.Opaque;
            appearance3.ForegroundAlpha = Infragistics.Win.Alpha.Opaque;
            appearance3.TextHAlignAsString = "Left";
            appearance3.TextVAlignAsString = "Middle";
            this.ultraLabel1.Appearance = appearance3;
            this.ultraLabel1.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraLabel1.Location = new System.Drawing.Point(13, 196);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(57, 21);
            this.ultraLabel1.TabIndex = 5;
            this.ultraLabel1.Text = "Mask:";
            ultraToolTipInfo1.ToolTipText = "The input mask to use for phone numbers in this country.  Leave blank for free fo" +
    "rm.";
            this.ultraToolTipManager1.SetUltraToolTip(this.ultraLabel1, ultraToolTipInfo1);
            // 
            // ultraCboMask
            // 
            this.ultraCboMask.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraCboMask.DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Never;
            this.ultraCboMask.Location = new System.Drawing.Point(76, 196);
            this.ultraCboMask.Name = "ultraCboMask";
            this.ultraCboMask.NullText = "Free Form";
            this.ultraCboMask.ReadOnly = true;
            this.ultraCboMask.Size = new System.Drawing.Size(248, 21);
            this.ultraCboMask.TabIndex = 6;
            this.ultraCboMask.TabStop = false;
            ultraToolTipInfo2.ToolTipText = "The input mask to use for phone numbers in this country.  Leave blank for free fo" +
    "rm.";
            this.ultraToolTipManager1.SetUltraToolTip(this.ultraCboMask, ultraToolTipInfo2);
            this.ultraCboMask.Leave += new System.EventHandler(this.ultraCboMask_Leave);
            this.ultraCboMask.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ultraCboMask_KeyUp);
            // 
            // ultraLvCountry
            // 
            this.ultraLvCountry.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.ultraLvCountry.ItemSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.False;
            this.ultraLvCountry.ItemSettings.DefaultImage = ((System.Drawing.Image)(resources.GetObject("ultraLvCountry.ItemSettings.DefaultImage")));
            this.ultraLvCountry.ItemSettings.HideSelection = false;
            this.ultraLvCountry.ItemSettings.SelectionType = Infragistics.Win.UltraWinListView.SelectionType.Single;
            this.ultraLvCountry.Location = new System.Drawing.Point(13, 12);
            this.ultraLvCountry.MainColumn.Text = "Country";
            this.ultraLvCountry.Name = "ultraLvCountry";
            this.ultraLvCountry.Size = new System.Drawing.Size(230, 169);
            this.ultraLvCountry.TabIndex = 1;
            ultraToolTipInfo3.ToolTipImage = Infragistics.Win.ToolTipImage.Info;
            ultraToolTipInfo3.ToolTipText = "Select the country you wish to set an input mask for.";
            this.ultraToolTipManager1.SetUltraToolTip(this.ultraLvCountry, ultraToolTipInfo3);
            this.ultraLvCountry.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            this.ultraLvCountry.ViewSettingsDetails.ImageSize = new System.Drawing.Size(0, 0);
            this.ultraLvCountry.ItemSelectionChanged += new Infragistics.Win.UltraWinListView.ItemSelectionChangedEventHandler(this.ultraLvCountry_ItemSelectionChanged);
            this.ultraLvCountry.Resize += new System.EventHandler(this.ultraListView1_Resize);
            // 
            // ultraBtnCancel
            // 
            this.ultraBtnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            appearance1.BackColor = System.Drawing.SystemColors.Control;
            this.ultraBtnCancel.Appearance = appearance1;
            this.ultraBtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ultraBtnCancel.Location = new System.Drawing.Point(249, 307);
            this.ultraBtnCancel.Name = "ultraBtnCancel";
            this.ultraBtnCancel.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnCancel.TabIndex = 12;
            this.ultraBtnCancel.Text = "Cancel";
            // 
            // ultraBtnOK
            // 
            this.ultraBtnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            appearance2.BackColor = System.Drawing.SystemColors.Control;
            this.ultraBtnOK.Appearance = appearance2;
            this.ultraBtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ultraBtnOK.Location = new System.Drawing.Point(168, 307);
            this.ultraBtnOK.Name = "ultraBtnOK";
            this.ultraBtnOK.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnOK.TabIndex = 11;
            this.ultraBtnOK.Text = "OK";
            // 
            // ultraLblExample
            // 
            this.ultraLblExample.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraLblExample.Location = new System.Drawing.Point(13, 272);
            this.ultraLblExample.Name = "ultraLblExample";
            this.ultraLblExample.Size = new System.Drawing.Size(311, 29);
            this.ultraLblExample.TabIndex = 10;
            this.ultraLblExample.Text = "Example:  (###) ###-####";
            // 
            // ultraLabel2
            // 
            appearance23.AlphaLevel = ((short)(60));
            appearance23.BackColor = System.Drawing.SystemColors.Control;
            appearance23.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            appearance23.BorderAlpha = Infragistics.Win.Alpha.Opaque;
            appearance23.ForegroundAlpha = Infragistics.Win.Alpha.Opaque;
            appearance23.TextHAlignAsString = "Left";
            appearance23.TextVAlignAsString = "Middle";
            this.ultraLabel2.Appearance = appearance23;
            this.ultraLabel2.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraLabel2.Location = new System.Drawing.Point(13, 223);
            this.ultraLabel2.Name = "ultraLabel2";
            this.ultraLabel2.Size = new System.Drawing.Size(57, 21);
            this.ultraLabel2.TabIndex = 7;
            this.ultraLabel2.Text = "Preview:";
            ultraToolTipInfo5.ToolTipText = "Preview of what phone numbers in this format will  look like";
            this.ultraToolTipManager1.SetUltraToolTip(this.ultraLabel2, ultraToolTipInfo5);
            this.ultraToolTipManager1.ContainingControl = this;
            // 
            // ultraBtnAdd
            // 
            this.ultraBtnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            appearance32.BackColor = System.Drawing.SystemColors.Control;
            this.ultraBtnAdd.Appearance = appearance32;
            this.ultraBtnAdd.Location = new System.Drawing.Point(249, 12);
            this.ultraBtnAdd.Name = "ultraBtnAdd";
            this.ultraBtnAdd.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnAdd.TabIndex = 2;
            this.ultraBtnAdd.Text = "Add";
            // 
            // ultraBtnRemove
            // 
            this.ultraBtnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            appearance30.BackColor = System.Drawing.SystemColors.Control;
            this.ultraBtnRemove.Appearance = appearance30;
            this.ultraBtnRemove.Location = new System.Drawing.Point(249, 70);
            this.ultraBtnRemove.Name = "ultraBtnRemove";
            this.ultraBtnRemove.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnRemove.TabIndex = 4;
            this.ultraBtnRemove.Text = "Remove";
            this.ultraBtnRemove.Click += new System.EventHandler(this.ultraBtnRemove_Click);
            // 
            // ultraBtnEdit
            // 
            this.ultraBtnEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            appearance31.BackColor = System.Drawing.SystemColors.Control;
            this.ultraBtnEdit.Appearance = appearance31;
            this.ultraBtnEdit.Location = new System.Drawing.Point(249, 41);
            this.ultraBtnEdit.Name = "ultraBtnEdit";
            this.ultraBtnEdit.Size = new System.Drawing.Size(75, 23);
            this.ultraBtnEdit.TabIndex = 3;
            this.ultraBtnEdit.Text = "Edit";
            this.ultraBtnEdit.Click += new System.EventHandler(this.ultraBtnEdit_Click);
            // 
            // ultraChkUseFreeForm
            // 
            this.ultraChkUseFreeForm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ultraChkUseFreeForm.Location = new System.Drawing.Point(227, 250);
            this.ultraChkUseFreeForm.Name = "ultraChkUseFreeForm";
            this.ultraChkUseFreeForm.Size = new System.Drawing.Size(97, 20);
            this.ultraChkUseFreeForm.TabIndex = 9;
            this.ultraChkUseFreeForm.Text = "Use free form";
            this.ultraChkUseFreeForm.CheckedChanged += new System.EventHandler(this.ultraChkUseFreeForm_CheckedChanged);
            // 
            // mesaMaskEditor1
            // 
            this.mesaMaskEditor1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance33.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance33.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance33.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton1.Appearance = appearance33;
            editorButton1.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            editorButton1.Text = "+1";
            editorButton1.Visible = false;
            appearance4.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance4.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance4.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton2.Appearance = appearance4;
            editorButton2.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            editorButton2.Text = "+1";
            editorButton2.Visible = false;
            appearance5.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance5.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance5.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton3.Appearance = appearance5;
            editorButton3.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            editorButton3.Text = "+1";
            editorButton3.Visible = false;
            appearance6.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance6.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance6.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton4.Appearance = appearance6;
            editorButton4.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            editorButton4.Text = "+1";
            editorButton4.Visible = false;
            appearance7.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance7.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance7.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton5.Appearance = appearance7;
            editorButton5.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            editorButton5.Text = "+1";
            editorButton5.Visible = false;
            appearance8.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance8.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance8.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton6.Appearance = appearance8;
            editorButton6.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            editorButton6.Text = "+1";
            editorButton6.Visible = false;
            appearance9.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance9.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance9.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton7.Appearance = appearance9;
            editorButton7.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            editorButton7.Text = "+1";
            editorButton7.Visible = false;
            appearance10.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance10.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance10.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton8.Appearance = appearance10;
            editorButton8.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            editorButton8.Text = "+1";
            editorButton8.Visible = false;
            appearance11.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance11.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance11.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton9.Appearance = appearance11;
            editorButton9.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsVistaButton;
            editorButton9.Text = "+1";
            editorButton9.Visible = false;
            editorButton10.Text = "+1";
            editorButton10.Visible = false;
            appearance12.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance12.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance12.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton11.Appearance = appearance12;
            editorButton11.Text = "+1";
            editorButton11.Visible = false;
            appearance13.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance13.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance13.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton12.Appearance = appearance13;
            editorButton12.Text = "+1";
            editorButton12.Visible = false;
            this.mesaMaskEditor1.ButtonsLeft.AddRange(new Infragistics.Win.UltraWinEditors.EditorButton[] {
            editorButton1,
            editorButton2,
            editorButton3,
            editorButton4,
            editorButton5,
            editorButton6,
            editorButton7,
            editorButton8,
            editorButton9,
            editorButton10,
            editorButton11,
            editorButton12});
            this.mesaMaskEditor1.CountryCode = "";
            this.mesaMaskEditor1.HideCountryCode = false;
            this.mesaMaskEditor1.InputMask = "";
            this.mesaMaskEditor1.Location = new System.Drawing.Point(76, 223);
            this.mesaMaskEditor1.Name = "mesaMaskEditor1";
            this.mesaMaskEditor1.Size = new System.Drawing.Size(248, 21);
            this.mesaMaskEditor1.TabIndex = 8;
            // 
            // MaskEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(336, 342);
            this.Controls.Add(this.ultraChkUseFreeForm);
            this.Controls.Add(this.ultraLvCountry);
            this.Controls.Add(this.ultraBtnEdit);
            this.Controls.Add(this.ultraBtnRemove);
            this.Controls.Add(this.ultraBtnAdd);
            this.Controls.Add(this.ultraLblExample);
            this.Controls.Add(this.ultraBtnOK);
            this.Controls.Add(this.ultraBtnCancel);
            this.Controls.Add(this.ultraCboMask);
            this.Controls.Add(this.ultraLabel2);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this.mesaMaskEditor1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(316, 360);
            this.Name = "MaskEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Phone Formats";
            ((System.ComponentModel.ISupportInitialize)(this.ultraCboMask)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraLvCountry)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mesaMaskEditor1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboMask;
        private Infragistics.Win.UltraWinListView.UltraListView ultraLvCountry;
        private Infragistics.Win.Misc.UltraButton ultraBtnCancel;
        private Infragistics.Win.Misc.UltraButton ultraBtnOK;
        private Infragistics.Win.Misc.UltraLabel ultraLblExample;
        private Infragistics.Win.Misc.UltraLabel ultraLabel2;
        private Infragistics.Win.UltraWinToolTip.UltraToolTipManager ultraToolTipManager1;
        private Infragistics.Win.Misc.UltraButton ultraBtnAdd;
        private Infragistics.Win.Misc.UltraButton ultraBtnRemove;
        private Infragistics.Win.Misc.UltraButton ultraBtnEdit;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkUseFreeForm;
        private MesaMaskEditor mesaMaskEditor1;
    }
}
