using System;
using System.Drawing;
using System.Windows.Forms;
using Mesa.Config;

namespace Mesa
{
    /// <summary>
    /// Asks for the Torlaro server, the user and the password. Shown at start-up when no server
    /// is configured, it stores the server entry in the client configuration and makes it the
    /// server to connect to; shown for a known server (sign-in), it only asks for the user and
    /// password and leaves the address as it is.
    /// </summary>
    public class ConnectionWizard : Form
    {
        private Label lblIntro;
        private Label lblServer;
        private TextBox txtServer;
        private Label lblUserName;
        private TextBox txtUserName;
        private Label lblPassword;
        private TextBox txtPassword;
        private CheckBox chkSavePassword;
        private Button btnOK;
        private Button btnCancel;

        private CbServerInfo _server;

        /// <summary>
        /// The entry just made in a new-connection wizard, so that the sign-in that follows does
        /// not ask for the same user and password again; taken once (TakeEntered).
        /// </summary>
        private static ConnectionWizard _entered;

        /// <summary>
        /// New connection: all fields are asked.
        /// </summary>
        public ConnectionWizard()
            : this(null)
        {
        }

        /// <summary>
        /// Sign-in to the given server; without a server it is a new connection.
        /// </summary>
        public ConnectionWizard(CbServerInfo server)
        {
            InitializeComponent();
            _server = server;
            chkSavePassword.Checked = server == null || ClientConfig.Instance.SavePassword;
            if (server != null)
            {
                Text = "Sign in to Torlaro";
                lblIntro.Text = "Enter your Torlaro user name and password.";
                txtServer.Text = server.FriendlyName;
                txtServer.ReadOnly = true;
                txtUserName.Text = server.UserName;
                txtPassword.Text = server.Password;
            }
        }

        /// <summary>The server entry that was stored (or signed in to).</summary>
        public CbServerInfo Server
        {
            get { return _server; }
        }

        public string UserName
        {
            get { return txtUserName.Text.Trim(); }
        }

        public string Password
        {
            get { return txtPassword.Text; }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string address = txtServer.Text.Trim();
            if (address.Length == 0)
            {
                MessageBox.Show(this, "Please enter the address of the Torlaro server.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtServer.Focus();
                return;
            }
            if (UserName.Length == 0)
            {
                MessageBox.Show(this, "Please enter your user name.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtUserName.Focus();
                return;
            }

            try
            {
                // A known server keeps its entry (user and password are updated); a new address
                // becomes a new entry named after it.
                CbServerInfo newServer = ClientConfig.UpdateConfiguration(address, UserName, Password, chkSavePassword.Checked);
                _server = newServer ?? ClientConfig.Instance.GetServerByName(address)
                          ?? ClientConfig.Instance.GetServerByName(ClientConfig.CreateServerInfo(address).FriendlyName);
                if (_server == null)
                {
                    throw new InvalidOperationException("The server " + address + " could not be stored.");
                }
                ClientConfig.Instance.LastServerConnected = _server.FriendlyName;
                ClientConfig.Instance.Save();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The server could not be stored: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (!txtServer.ReadOnly)
            {
                _entered = this;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The wizard in which the user has just entered this server, if any; it is returned once.
        /// </summary>
        public static ConnectionWizard TakeEntered(CbServerInfo server)
        {
            ConnectionWizard entered = _entered;
            _entered = null;
            if (entered != null && server != null && entered.Server != null && entered.Server.FriendlyName == server.FriendlyName)
            {
                return entered;
            }
            return null;
        }

        private void InitializeComponent()
        {
            this.lblIntro = new Label();
            this.lblServer = new Label();
            this.txtServer = new TextBox();
            this.lblUserName = new Label();
            this.txtUserName = new TextBox();
            this.lblPassword = new Label();
            this.txtPassword = new TextBox();
            this.chkSavePassword = new CheckBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            //
            // lblIntro
            //
            this.lblIntro.Location = new Point(12, 12);
            this.lblIntro.Size = new Size(360, 32);
            this.lblIntro.Text = "Welcome to Torlaro. Enter the address of your Torlaro server (for example 127.0.0.1 or server:8080), your user name and your password.";
            //
            // lblServer
            //
            this.lblServer.Location = new Point(12, 56);
            this.lblServer.Size = new Size(100, 20);
            this.lblServer.Text = "Server:";
            //
            // txtServer
            //
            this.txtServer.Location = new Point(118, 53);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new Size(254, 20);
            this.txtServer.TabIndex = 0;
            //
            // lblUserName
            //
            this.lblUserName.Location = new Point(12, 86);
            this.lblUserName.Size = new Size(100, 20);
            this.lblUserName.Text = "User name:";
            //
            // txtUserName
            //
            this.txtUserName.Location = new Point(118, 83);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new Size(254, 20);
            this.txtUserName.TabIndex = 1;
            //
            // lblPassword
            //
            this.lblPassword.Location = new Point(12, 116);
            this.lblPassword.Size = new Size(100, 20);
            this.lblPassword.Text = "Password:";
            //
            // txtPassword
            //
            this.txtPassword.Location = new Point(118, 113);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new Size(254, 20);
            this.txtPassword.TabIndex = 2;
            this.txtPassword.UseSystemPasswordChar = true;
            //
            // chkSavePassword
            //
            this.chkSavePassword.Location = new Point(118, 140);
            this.chkSavePassword.Name = "chkSavePassword";
            this.chkSavePassword.Size = new Size(254, 20);
            this.chkSavePassword.TabIndex = 3;
            this.chkSavePassword.Text = "Remember my password";
            //
            // btnOK
            //
            this.btnOK.Location = new Point(216, 172);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(297, 172);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            //
            // ConnectionWizard
            //
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 207);
            this.Controls.Add(this.lblIntro);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.chkSavePassword);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectionWizard";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Connect to a Torlaro server";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
