/*
 * Collects a server, user name and password for the add-in's login. ListAvailableServers fills the
 * server list from the client configuration, and committing a server choice asks the API whether
 * that server signs in through single sign-on. The caller reads the entered values through the
 * properties after the form closes. It should check ShowOtherLoginForm before the dialog result,
 * because closing a modal form through Close returns Cancel, just like the Cancel button.
 */
using System;
using System.Windows.Forms;
using Mesa;
using Mesa.Config;
using MesaApi;

namespace DormeNo
{
    /// <summary>
    /// The add-in's user name and password login: the server among the client's configured ones, the
    /// credentials and whether to save the password. Picking a server that signs in through single
    /// sign-on closes it with ShowOtherLoginForm set, so the caller opens that login instead.
    /// </summary>
    public class LoginForm : Form
    {
        private readonly MesaApiUi _mesaApiUi;
        private bool _showOtherForm;
        private Label lblServer;
        private ComboBox availableServersComboBox;
        private Label lblUserName;
        private TextBox txtUserName;
        private Label lblPassword;
        private TextBox txtPassword;
        private CheckBox chkSavePassword;
        private Label lblVersion;
        private Button btnOK;
        private Button btnCancel;

        public LoginForm(MesaApiUi mesaApiUi)
        {
            InitializeComponent();
            _mesaApiUi = mesaApiUi;
            _showOtherForm = false;
        }

        public bool ShowOtherLoginForm
        {
            get { return _showOtherForm; }
        }

        public string AvailableServer
        {
            get { return availableServersComboBox.Text; }
            set { availableServersComboBox.Text = value; }
        }

        public string VersionInfo
        {
            get { return lblVersion.Text; }
            set { lblVersion.Text = value; }
        }

        public string UserName
        {
            get { return txtUserName.Text; }
            set { txtUserName.Text = value; }
        }

        public string UserPassword
        {
            get { return txtPassword.Text; }
            set { txtPassword.Text = value; }
        }

        public bool SavePassword
        {
            get { return chkSavePassword.Checked; }
            set { chkSavePassword.Checked = value; }
        }

        /// <summary>
        /// Lists the servers of the client's configuration by name.
        /// </summary>
        public void ListAvailableServers()
        {
            try
            {
                availableServersComboBox.Items.Clear();
                foreach (CbServerInfo serverInfo in ClientConfig.Instance.ServerList)
                {
                    // Servers without a friendly name are left out, since the list holds names
                    // only and a chosen server is looked up again by its name.
                    if (!string.IsNullOrEmpty(serverInfo.FriendlyName))
                        availableServersComboBox.Items.Add(serverInfo.FriendlyName);
                }
            }
            catch (Exception ex)
            {
                // A failure while reading the configuration is reported but not rethrown, so the
                // list keeps whatever servers were added before it.
                AddinExceptionHandler.HandleException(ex, Guid.Empty, string.Format("{0} {1}", "LoginForm", "ListAvailableServers"));
            }
        }

        private void availableServersComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            string serverName = availableServersComboBox.SelectedItem as string;
            // SelectionChangeCommitted fires only for a choice the user makes, not when
            // AvailableServer is set in code, so presetting a server does not run this check; the
            // name must also match a configured server.
            if (!string.IsNullOrEmpty(serverName) && ClientConfig.Instance.GetServerByName(serverName) != null)
            {
                string ssoUrl;
                if (_mesaApiUi.GetIsSSOLoginEnabled(out ssoUrl, serverName))
                {
                    // The flag is set before Close so that it is already true when the caller's
                    // ShowDialog returns.
                    _showOtherForm = true;
                    this.Close();
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Only the server and the user name are required, and an empty password is allowed;
            // because of Trim, a field of only spaces counts as empty.
            if (AvailableServer.Trim().Length == 0 || UserName.Trim().Length == 0)
            {
                MessageBox.Show(this, "Please enter the server and your user name.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // DialogResult is set here because the OK button has none of its own, unlike Cancel,
            // which closes the form through its DialogResult without any handler.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lblServer = new System.Windows.Forms.Label();
            this.availableServersComboBox = new System.Windows.Forms.ComboBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.chkSavePassword = new System.Windows.Forms.CheckBox();
            this.lblVersion = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labels
            // 
            this.lblServer.Location = new System.Drawing.Point(12, 15);
            this.lblServer.Size = new System.Drawing.Size(80, 18);
            this.lblServer.Text = "Server:";
            this.lblUserName.Location = new System.Drawing.Point(12, 42);
            this.lblUserName.Size = new System.Drawing.Size(80, 18);
            this.lblUserName.Text = "User name:";
            this.lblPassword.Location = new System.Drawing.Point(12, 69);
            this.lblPassword.Size = new System.Drawing.Size(80, 18);
            this.lblPassword.Text = "Password:";
            // 
            // availableServersComboBox
            // 
            this.availableServersComboBox.Location = new System.Drawing.Point(98, 12);
            this.availableServersComboBox.Name = "availableServersComboBox";
            this.availableServersComboBox.Size = new System.Drawing.Size(220, 21);
            this.availableServersComboBox.TabIndex = 0;
            this.availableServersComboBox.SelectionChangeCommitted += new System.EventHandler(this.availableServersComboBox_SelectionChangeCommitted);
            // 
            // txtUserName, txtPassword, chkSavePassword
            // 
            this.txtUserName.Location = new System.Drawing.Point(98, 39);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(220, 20);
            this.txtUserName.TabIndex = 1;
            this.txtPassword.Location = new System.Drawing.Point(98, 66);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(220, 20);
            this.txtPassword.TabIndex = 2;
            this.chkSavePassword.Location = new System.Drawing.Point(98, 92);
            this.chkSavePassword.Name = "chkSavePassword";
            this.chkSavePassword.Size = new System.Drawing.Size(220, 20);
            this.chkSavePassword.TabIndex = 3;
            this.chkSavePassword.Text = "Save password";
            // 
            // lblVersion
            // 
            this.lblVersion.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lblVersion.Location = new System.Drawing.Point(12, 124);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(140, 30);
            // 
            // btnOK, btnCancel
            // 
            this.btnOK.Location = new System.Drawing.Point(162, 124);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "Login";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(243, 124);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            // 
            // LoginForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(330, 159);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.availableServersComboBox);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.chkSavePassword);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Torlaro Outlook Add-in Login";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
