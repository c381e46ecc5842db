/*
 * A server-picker dialog shown before login: the caller fills the combo box with
 * ListAvailableServers and sets VersionInfo and DisableAvailableServers, which the Load handler
 * applies. Committing a combo selection looks the name up in ClientConfig and asks MesaApiUi
 * whether SSO login is enabled for it. When it is not, the dialog sets ShowOtherLoginForm and
 * closes. Otherwise the user finishes with OK or Cancel, whose DialogResult values close the
 * dialog. WndProc answers Windows session-end messages itself so an open dialog lets logoff
 * proceed and then exits the application.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Mesa.Config;
using System.Xml.Serialization;


namespace Mesa
{
    public class PickServerForm : System.Windows.Forms.Form
    {
        #region Private Variables
        /// <summary>
        /// Win32 message and lParam values that WndProc compares against m.Msg and m.LParam.
        /// </summary>
        const int WM_QUERYENDSESSION = 0x0011;
        const int WM_ENDSESSION      = 0x0016;
        const int ENDSESSION_CLOSEAPP= 0x0001;

        /// <summary>
        /// Reset to false in the constructor and set true only by the selection handler; the caller
        /// reads it through ShowOtherLoginForm after the dialog closes.
        /// </summary>
        private bool _showOtherForm;
        internal string _applicationName;
        /// <summary>
        /// Read only in the Load handler, so it must be set before the form is shown to have any
        /// effect.
        /// </summary>
        bool _disableAvailableServers;
        private MesaApiUi _mesaApiUi;
        #endregion
        #region Private Components
        private System.ComponentModel.Container components;
        #endregion
        #region vs controls
        private Infragistics.Win.Misc.UltraButton ultrabtnCancel;
        private Infragistics.Win.Misc.UltraButton ultrabtnOK;
        private System.Windows.Forms.Label lblVersion;
        private Infragistics.Win.Misc.UltraLabel lblTrademark;
        private Infragistics.Win.Misc.UltraLabel lblServer;
        private System.Windows.Forms.PictureBox pictureBox2;
        internal System.Windows.Forms.Panel PanelTorlaro;
        private System.Windows.Forms.ComboBox availableServersComboBox;
        private string _versionInfo = string.Empty;
        private bool _allowServerChange = true;
        #endregion
        #region Public Properties
        public bool ShowOtherLoginForm
        {
            get
            {
                return _showOtherForm;
            }
            set
            {
                _showOtherForm=value;
            }
        }
        /// <summary>
        /// Goes through the combo box Text rather than SelectedItem, so a value set here need not
        /// match one of the listed names.
        /// </summary>
        public string AvailableServer
        {
            get
            {
                return availableServersComboBox.Text;
            }
            set
            {
                availableServersComboBox.Text=value;
            }
        }
        public string ApplicationName
        {
            get
            {
                return _applicationName;
            }
            set
            {
                _applicationName=value;
            }
        }
        public bool DisableAvailableServers
        {
            get
            {
                return _disableAvailableServers;
            }
            set
            {
                _disableAvailableServers=value;
            }
        }
        public string VersionInfo
        {
            get
            {
                return _versionInfo;
            }
            set
            {
                _versionInfo = value;
            }
        }

        public bool AllowServerChange
        {
            get { return _allowServerChange; }
            set { _allowServerChange = value; }
        }

        #endregion

        #region Constructors
        public PickServerForm(MesaApiUi mesaApiUi)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            _mesaApiUi = mesaApiUi;
            _showOtherForm = false;
        }
        #endregion

        #region Methods
        private void PickServerForm_Load(object sender, EventArgs e)
        {
            try
            {

                lblVersion.Text = _versionInfo;
                // The designer placeholder text is overwritten first, so the label shows only when
                // the caller supplied a non-empty VersionInfo; the default empty string keeps it
                // hidden.
                lblVersion.Visible = lblVersion.Text.Length > 0;

                if (_disableAvailableServers)
                {
                    availableServersComboBox.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                string message = String.Format("{0} {1}", "PickServerForm", "PickServerForm_Load");
                MesaApi.AddinExceptionHandler.HandleException(ex, true, Guid.Empty, message);
            }
        }
        /// <summary>
        /// Override the WndProc Method to catch the WM_QUERYENDSESSION and  WM_ENDSESSION
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            switch (m.Msg)
            {
                case WM_QUERYENDSESSION:
                    {
                        // Equality means only an lParam of exactly ENDSESSION_CLOSEAPP is handled
                        // here; any other value, including that flag combined with others, falls
                        // through to base.WndProc.
                        if (m.LParam == (System.IntPtr)ENDSESSION_CLOSEAPP)
                        {
                            // A non-zero result tells Windows this window agrees to end the
                            // session; returning skips the default handling.
                            m.Result = new System.IntPtr(1);
                            return;
                        }
                        break;
                    }
                case WM_ENDSESSION:
                    {
                        if (m.LParam == (System.IntPtr)ENDSESSION_CLOSEAPP)
                        {
                            //we will close the login window and end the process
                            this.Close();
                            // Close runs first so the form's closing logic executes, then
                            // Application.Exit stops the message loops so the process ends with
                            // the session.
                            m.Result = System.IntPtr.Zero;
                            System.Windows.Forms.Application.Exit();
                            return;
                        }
                        break;
                    }
            }

            // Every message not consumed above gets the standard Form handling.
            base.WndProc(ref m);
        }
        public void ListAvailableServers()
        {
            try
            {
                CbServerInfo cbServerInfo = null;

                // Items is never cleared, so each call appends the whole list again; servers with
                // a null or empty FriendlyName are left out, so only named servers can be chosen.
                for (int i = 0; i < ClientConfig.Instance.ServerList.Count; i++)
                {
                    cbServerInfo = ClientConfig.Instance.ServerList[i];

                    if (!String.IsNullOrEmpty(cbServerInfo.FriendlyName))
                    {
                        availableServersComboBox.Items.Add(cbServerInfo.FriendlyName);
                    }
                }
            }
            catch (Exception ex)
            {
                string message = String.Format("{0} {1}", "PickServerForm", "ListAvailableServers");
                MesaApi.AddinExceptionHandler.HandleException(ex, true, Guid.Empty, message);
            }
        }
        #endregion

        #region Control Events
        /// <summary>
        /// OK Button has been pushed
        /// </summary>
        private void ultrabtnOK_Click(object sender, System.EventArgs e)
        {
            // The button's DialogResult is OK, so the dialog closes after this splash call
            // returns.
            SplashManager.Splash_Display();
        }
        private void availableServersComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            string serverName = availableServersComboBox.SelectedItem.ToString();

                 // Names that ClientConfig does not know leave the dialog open and unchanged.
                 if ((!string.IsNullOrEmpty(serverName)) && (null != ClientConfig.Instance.GetServerByName(serverName)))
                 {
                string ssoURL = string.Empty;
                // The SSO URL is not used here. Close on a modal dialog reports Cancel, so
                // ShowOtherLoginForm is what tells the caller apart from a real cancel.
                if (!_mesaApiUi.GetIsSSOLoginEnabled(out ssoURL, serverName, ""))
                     {
                         _showOtherForm = true;
                         this.Close();
                     }
            }
        }

        #endregion

        #region Windows Generated Code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components is created only if the designer adds container-owned components; the
				// null check covers the case where it does not.
				if (components != null)
					components.Dispose();
			}
            base.Dispose(disposing);
		}

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PickServerForm));
            this.PanelTorlaro = new System.Windows.Forms.Panel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblTrademark = new Infragistics.Win.Misc.UltraLabel();
            this.ultrabtnCancel = new Infragistics.Win.Misc.UltraButton();
            this.ultrabtnOK = new Infragistics.Win.Misc.UltraButton();
            this.lblServer = new Infragistics.Win.Misc.UltraLabel();
            this.availableServersComboBox = new System.Windows.Forms.ComboBox();
            this.PanelTorlaro.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // PanelTorlaro
            // 
            this.PanelTorlaro.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.PanelTorlaro.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.PanelTorlaro.Controls.Add(this.pictureBox2);
            this.PanelTorlaro.Controls.Add(this.lblVersion);
            this.PanelTorlaro.Controls.Add(this.lblTrademark);
            this.PanelTorlaro.Location = new System.Drawing.Point(0, -1);
            this.PanelTorlaro.Name = "PanelTorlaro";
            this.PanelTorlaro.Size = new System.Drawing.Size(287, 90);
            this.PanelTorlaro.TabIndex = 0;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::Mesa.Properties.Resources.CBLogo_223;
            this.pictureBox2.Location = new System.Drawing.Point(32, 20);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(223, 47);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox2.TabIndex = 11;
            this.pictureBox2.TabStop = false;
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(343, 102);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(243, 17);
            this.lblVersion.TabIndex = 1;
            this.lblVersion.Text = " < version >";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblVersion.Visible = false;
            // 
            // lblTrademark
            // 
            appearance1.TextHAlignAsString = "Center";
            appearance1.TextVAlignAsString = "Middle";
            this.lblTrademark.Appearance = appearance1;
            this.lblTrademark.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
            this.lblTrademark.Location = new System.Drawing.Point(35, 63);
            this.lblTrademark.Name = "lblTrademark";
            this.lblTrademark.Size = new System.Drawing.Size(217, 17);
            this.lblTrademark.TabIndex = 1;
            this.lblTrademark.Text = "© Torlaro Inc. All rights reserved.";
            this.lblTrademark.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // ultrabtnCancel
            // 
            this.ultrabtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultrabtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ultrabtnCancel.Location = new System.Drawing.Point(197, 140);
            this.ultrabtnCancel.Name = "ultrabtnCancel";
            this.ultrabtnCancel.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnCancel.TabIndex = 9;
            this.ultrabtnCancel.Text = "&Cancel";
            // 
            // ultrabtnOK
            // 
            this.ultrabtnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ultrabtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ultrabtnOK.Location = new System.Drawing.Point(116, 140);
            this.ultrabtnOK.Name = "ultrabtnOK";
            this.ultrabtnOK.Size = new System.Drawing.Size(75, 23);
            this.ultrabtnOK.TabIndex = 8;
            this.ultrabtnOK.Text = "&OK";
            this.ultrabtnOK.Click += new System.EventHandler(this.ultrabtnOK_Click);
            // 
            // lblServer
            // 
            appearance2.AlphaLevel = ((short)(60));
            appearance2.BackColor = System.Drawing.SystemColors.Control;
            appearance2.BackColorAlpha = Infragistics.Win.Alpha.Opaque;
            appearance2.BorderAlpha = Infragistics.Win.Alpha.Opaque;
            appearance2.ForegroundAlpha = Infragistics.Win.Alpha.Transparent;
            appearance2.TextHAlignAsString = "Left";
            appearance2.TextVAlignAsString = "Middle";
            this.lblServer.Appearance = appearance2;
            this.lblServer.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Etched;
            this.lblServer.Location = new System.Drawing.Point(12, 100);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(66, 20);
            this.lblServer.TabIndex = 5;
            this.lblServer.Text = "Server:";
            // 
            // availableServersComboBox
            // 
            this.availableServersComboBox.FormattingEnabled = true;
            this.availableServersComboBox.Location = new System.Drawing.Point(88, 100);
            this.availableServersComboBox.Name = "availableServersComboBox";
            this.availableServersComboBox.Size = new System.Drawing.Size(174, 21);
            this.availableServersComboBox.TabIndex = 11;
            this.availableServersComboBox.SelectionChangeCommitted += new System.EventHandler(this.availableServersComboBox_SelectionChangeCommitted);
            // 
            // PickServerForm
            // 
            this.AcceptButton = this.ultrabtnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(157)))), ((int)(((byte)(185)))), ((int)(((byte)(235)))));
            this.CancelButton = this.ultrabtnCancel;
            this.ClientSize = new System.Drawing.Size(284, 170);
            this.ControlBox = false;
            this.Controls.Add(this.availableServersComboBox);
            this.Controls.Add(this.PanelTorlaro);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.ultrabtnCancel);
            this.Controls.Add(this.ultrabtnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PickServerForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Choose Server";
            this.Load += new System.EventHandler(this.PickServerForm_Load);
            this.PanelTorlaro.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
