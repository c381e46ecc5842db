namespace Mesa
{
    partial class AddCountryForm
    {
        /// <summary>
        /// Designer variable
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ( disposing && ( components != null ) )
                components.Dispose();
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton2 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton3 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton4 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton6 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton7 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraTxtName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraTxtCode = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraBtnCancel = new Infragistics.Win.Misc.UltraButton();
            this.ultraBtnOk = new Infragistics.Win.Misc.UltraButton();
            this.ultraCboMask = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel4 = new Infragistics.Win.Misc.UltraLabel();
            this.mesaMaskEditor1 = new MesaMaskEditor();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTxtName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTxtCode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCboMask)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mesaMaskEditor1)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraLabel1
            // 
            appearance4.AlphaLevel = ( (short)( 60 ) );
            appearance4.BackColor = System.Drawing.SystemColors.Control;
            appearance4.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            appearance4.BorderAlpha = Infragistics.Win.Alpha.Opaque;
            appearance4.ForegroundAlpha = Infragistics.Win.Alpha.Opaque;
            appearance4.TextHAlignAsString = "Left";
            appearance4.TextVAlignAsString = "Middle";
            this.ultraLabel1.Appearance = appearance4;
            this.ultraLabel1.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraLabel1.Location = new System.Drawing.Point( 12, 12 );
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size( 92, 21 );
            this.ultraLabel1.TabIndex = 0;
            this.ultraLabel1.Text = "Country name:";
            // 
            // ultraLabel2
            // 
            appearance5.AlphaLevel = ( (short)( 60 ) );
            appearance5.BackColor = System.Drawing.SystemColors.Control;
            appearance5.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            appearance5.BorderAlpha = Infragistics.Win.Alpha.Opaque;
            appearance5.ForegroundAlpha = Infragistics.Win.Alpha.Opaque;
            appearance5.TextHAlignAsString = "Left";
            appearance5.TextVAlignAsString = "Middle";
            this.ultraLabel2.Appearance = appearance5;
            this.ultraLabel2.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraLabel2.Location = new System.Drawing.Point( 12, 39 );
            this.ultraLabel2.Name = "ultraLabel2";
            this.ultraLabel2.Size = new System.Drawing.Size( 92, 21 );
            this.ultraLabel2.TabIndex = 2;
            this.ultraLabel2.Text = "Country code:";
            // 
            // ultraTxtName
            // 
            this.ultraTxtName.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.ultraTxtName.Location = new System.Drawing.Point( 110, 12 );
            this.ultraTxtName.Name = "ultraTxtName";
            this.ultraTxtName.Size = new System.Drawing.Size( 268, 21 );
            this.ultraTxtName.TabIndex = 1;
            this.ultraTxtName.Leave += new System.EventHandler( this.ultraTxtName_Leave );
            // 
            // ultraTxtCode
            // 
            this.ultraTxtCode.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.ultraTxtCode.Location = new System.Drawing.Point( 110, 39 );
            this.ultraTxtCode.Name = "ultraTxtCode";
            this.ultraTxtCode.Size = new System.Drawing.Size( 268, 21 );
            this.ultraTxtCode.TabIndex = 3;
            this.ultraTxtCode.Leave += new System.EventHandler( this.ultraTxtName_Leave );
            // 
            // ultraBtnCancel
            // 
            this.ultraBtnCancel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.ultraBtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ultraBtnCancel.Location = new System.Drawing.Point( 303, 148 );
            this.ultraBtnCancel.Name = "ultraBtnCancel";
            this.ultraBtnCancel.Size = new System.Drawing.Size( 75, 23 );
            this.ultraBtnCancel.TabIndex = 9;
            this.ultraBtnCancel.Text = "Cancel";
            // 
            // ultraBtnOk
            // 
            this.ultraBtnOk.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.ultraBtnOk.Location = new System.Drawing.Point( 222, 148 );
            this.ultraBtnOk.Name = "ultraBtnOk";
            this.ultraBtnOk.Size = new System.Drawing.Size( 75, 23 );
            this.ultraBtnOk.TabIndex = 8;
            this.ultraBtnOk.Text = "OK";
            this.ultraBtnOk.Click += new System.EventHandler( this.ultraBtnOk_Click );
            // 
            // ultraCboMask
            // 
            this.ultraCboMask.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.ultraCboMask.DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Always;
            this.ultraCboMask.Location = new System.Drawing.Point( 110, 66 );
            this.ultraCboMask.Name = "ultraCboMask";
            this.ultraCboMask.NullText = "Free Form";
            this.ultraCboMask.Size = new System.Drawing.Size( 268, 21 );
            this.ultraCboMask.TabIndex = 5;
            this.ultraCboMask.Leave += new System.EventHandler( this.ultraCboMask_Leave );
            this.ultraCboMask.KeyUp += new System.Windows.Forms.KeyEventHandler( this.ultraCboMask_KeyUp );
            // 
            // ultraLabel3
            // 
            appearance17.AlphaLevel = ( (short)( 60 ) );
            appearance17.BackColor = System.Drawing.SystemColors.Control;
            appearance17.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            appearance17.BorderAlpha = Infragistics.Win.Alpha.Opaque;
            appearance17.ForegroundAlpha = Infragistics.Win.Alpha.Opaque;
            appearance17.TextHAlignAsString = "Left";
            appearance17.TextVAlignAsString = "Middle";
            this.ultraLabel3.Appearance = appearance17;
            this.ultraLabel3.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraLabel3.Location = new System.Drawing.Point( 12, 93 );
            this.ultraLabel3.Name = "ultraLabel3";
            this.ultraLabel3.Size = new System.Drawing.Size( 92, 21 );
            this.ultraLabel3.TabIndex = 6;
            this.ultraLabel3.Text = "Preview:";
            // 
            // ultraLabel4
            // 
            appearance18.AlphaLevel = ( (short)( 60 ) );
            appearance18.BackColor = System.Drawing.SystemColors.Control;
            appearance18.BackColorAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
            appearance18.BorderAlpha = Infragistics.Win.Alpha.Opaque;
            appearance18.ForegroundAlpha = Infragistics.Win.Alpha.Opaque;
            appearance18.TextHAlignAsString = "Left";
            appearance18.TextVAlignAsString = "Middle";
            this.ultraLabel4.Appearance = appearance18;
            this.ultraLabel4.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraLabel4.Location = new System.Drawing.Point( 12, 66 );
            this.ultraLabel4.Name = "ultraLabel4";
            this.ultraLabel4.Size = new System.Drawing.Size( 92, 21 );
            this.ultraLabel4.TabIndex = 4;
            this.ultraLabel4.Text = "Mask:";
            // 
            // mesaMaskEditor1
            // 
            this.mesaMaskEditor1.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) | System.Windows.Forms.AnchorStyles.Right ) ) );
            appearance.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton.Appearance = appearance;
            editorButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonSoft;
            editorButton.Text = "+1";
            editorButton.Visible = false;
            appearance2.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance2.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance2.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton2.Appearance = appearance2;
            editorButton2.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonSoft;
            editorButton2.Text = "+1";
            editorButton2.Visible = false;
            appearance3.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance3.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance3.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton3.Appearance = appearance3;
            editorButton3.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonSoft;
            editorButton3.Text = "+1";
            editorButton3.Visible = false;
            appearance13.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance13.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance13.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton4.Appearance = appearance13;
            editorButton4.ButtonStyle = Infragistics.Win.UIElementButtonStyle.ButtonSoft;
            editorButton4.Text = "+1";
            editorButton4.Visible = false;
            editorButton6.Text = "+1";
            editorButton6.Visible = false;
            appearance22.BackColorAlpha = Infragistics.Win.Alpha.Transparent;
            appearance22.BorderAlpha = Infragistics.Win.Alpha.Transparent;
            appearance22.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            editorButton7.Appearance = appearance22;
            editorButton7.Text = "+1";
            editorButton7.Visible = false;
            this.mesaMaskEditor1.ButtonsLeft.Add(editorButton);
            this.mesaMaskEditor1.ButtonsLeft.Add(editorButton2);
            this.mesaMaskEditor1.ButtonsLeft.Add(editorButton3);
            this.mesaMaskEditor1.ButtonsLeft.Add(editorButton4);
            this.mesaMaskEditor1.ButtonsLeft.Add(editorButton6);
            this.mesaMaskEditor1.ButtonsLeft.Add(editorButton7);
            this.mesaMaskEditor1.CountryCode = "";
            this.mesaMaskEditor1.HideCountryCode = false;
            this.mesaMaskEditor1.InputMask = "";
            this.mesaMaskEditor1.Location = new System.Drawing.Point( 110, 93 );
            this.mesaMaskEditor1.Name = "mesaMaskEditor1";
            this.mesaMaskEditor1.Size = new System.Drawing.Size( 268, 21 );
            this.mesaMaskEditor1.TabIndex = 7;
            // 
            // AddCountryForm
            // 
            this.AcceptButton = this.ultraBtnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.ultraBtnCancel;
            this.ClientSize = new System.Drawing.Size( 390, 183 );
            this.Controls.Add( this.mesaMaskEditor1 );
            this.Controls.Add( this.ultraCboMask );
            this.Controls.Add( this.ultraLabel3 );
            this.Controls.Add( this.ultraLabel4 );
            this.Controls.Add( this.ultraBtnOk );
            this.Controls.Add( this.ultraBtnCancel );
            this.Controls.Add( this.ultraTxtCode );
            this.Controls.Add( this.ultraTxtName );
            this.Controls.Add( this.ultraLabel2 );
            this.Controls.Add( this.ultraLabel1 );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size( 285, 197 );
            this.Name = "AddCountryForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Edit Country";
            this.Load += new System.EventHandler( this.AddCountryForm_Load );
            ( (System.ComponentModel.ISupportInitialize)( this.ultraTxtName ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.ultraTxtCode ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.ultraCboMask ) ).EndInit();
            ( (System.ComponentModel.ISupportInitialize)( this.mesaMaskEditor1 ) ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        #endregion

        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.Misc.UltraLabel ultraLabel2;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraTxtName;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraTxtCode;
        private Infragistics.Win.Misc.UltraButton ultraBtnCancel;
        private Infragistics.Win.Misc.UltraButton ultraBtnOk;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboMask;
        private Infragistics.Win.Misc.UltraLabel ultraLabel3;
        private Infragistics.Win.Misc.UltraLabel ultraLabel4;
        private MesaMaskEditor mesaMaskEditor1;
    }
}
