using System;
using System.Windows.Forms;
using Mesa.Config;
using MesaUtilities;
using MesaApi;

namespace Mesa
{
    /// <summary>
    /// The user-interface side of MesaApi: sign-in with prompts, dialogs and the lists that fill
    /// the screens' controls.
    /// </summary>
    public partial class MesaApiUi : MesaApi
    {
        /// <summary>Application key and label the desktop client signs in to the REST service with.</summary>
        private const string LoginAppKey = "WinClient";
        private const string LoginAppLabel = "Torlaro for Windows";

        /// <summary>
        /// Set when a sign-in failed, so that the next attempt asks for the credentials again
        /// instead of repeating the stored ones.
        /// </summary>
        private bool _promptForLogin;

        public MesaApiUi()
        {
        }

        /// <summary>
        /// The window dialogs of the API are owned by: the main window once the application has one.
        /// </summary>
        public IWin32Window ParentWindow
        {
            get
            {
                IWin32Window owner = MainForm as IWin32Window;
                if (owner == null && Application.OpenForms.Count > 0)
                {
                    owner = Application.OpenForms[0];
                }
                return owner;
            }
        }

        /// <summary>
        /// Signs in to the last connected server with its stored credentials, asking for them
        /// only when none are stored.
        /// </summary>
        public string Login()
        {
            string availableServer = ClientConfig.Instance.LastServerConnected;
            bool canceled = false;
            return Login(ref availableServer, true, true, ref canceled, false);
        }

        /// <summary>
        /// Signs in to the named server: asks for the user and password when not silent, when none
        /// are stored or after a failed attempt, signs in to the REST service and then starts the
        /// API session. Returns the error text, empty on success; canceled is set when the server is
        /// unknown or the user cancelled the prompt.
        /// </summary>
        public string Login(ref string availableServer, bool silent, bool doLogout, ref bool canceled, bool showReconnectMsg)
        {
            canceled = false;
            CbServerInfo server = GetServerInformation(availableServer);
            if (server == null && ClientConfig.Instance.HasValidServers())
            {
                server = ClientConfig.Instance.ServerList[0];
            }

            string loginName = server != null ? server.UserName : string.Empty;
            string loginPwd = server != null ? server.Password : string.Empty;

            if (showReconnectMsg)
            {
                MessageBox.Show(ParentWindow, "The connection to the Torlaro server was lost. Please sign in again.", "Torlaro",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            // The user and password just entered in the connection wizard count as the prompt.
            ConnectionWizard entered = _promptForLogin ? null : ConnectionWizard.TakeEntered(server);
            if (entered != null)
            {
                loginName = entered.UserName;
                loginPwd = entered.Password;
            }
            else if (server == null || !silent || string.IsNullOrEmpty(loginName) || _promptForLogin)
            {
                SplashManager.Splash_Stop();
                using (ConnectionWizard prompt = new ConnectionWizard(server))
                {
                    if (prompt.ShowDialog(ParentWindow) != DialogResult.OK)
                    {
                        canceled = true;
                        return string.Empty;
                    }
                    server = prompt.Server;
                    loginName = prompt.UserName;
                    loginPwd = prompt.Password;
                }
            }
            availableServer = server.FriendlyName;

            string error;
            try
            {
                SplashManager.Splash_Display();
                SplashManager.Splash_DisplayText("Signing in...");

                OutlookRequestManager.Instance.ServerAddress = OutlookRequestManager.GetEndpointAddress(server.MachineName);
                Guid userId = Guid.Empty;
                OutlookRequestManager.Instance.Login(loginName, loginPwd, LoginAppKey, LoginAppLabel, ref userId);

                error = LegacyLogin(doLogout, ref loginName, loginPwd, ref availableServer);
            }
            catch (Exception ex)
            {
                // A refused user or password is the user's error, not the program's.
                if (!ex.Message.ToLower().StartsWith("invalid user name or password"))
                {
                    AddinExceptionHandler.HandleException(ex, Guid.Empty, "MesaApiUi Login");
                }
                error = ex.Message;
            }
            finally
            {
                SplashManager.Splash_Stop();
            }

            _promptForLogin = !string.IsNullOrEmpty(error);
            return error;
        }

        /// <summary>
        /// Starts the API session for a user the REST service has already signed in (the add-in
        /// signs in there first), and stores the user with the server entry.
        /// </summary>
        public string LegacyLogin(bool doLogout, ref string loginName, string loginPwd, ref string availableServer)
        {
            bool shouldPromptForLogin = false;
            string error = Login(doLogout, ref loginName, loginPwd, ref availableServer, LoginAppKey, true, ref shouldPromptForLogin);
            if (string.IsNullOrEmpty(error) && !LoggedIn)
            {
                error = "Unable to connect to the server " + availableServer + ".";
            }
            if (string.IsNullOrEmpty(error))
            {
                MyInformation.UserId = GetCurrentUserId();
            }
            return error;
        }

        /// <summary>
        /// Signs in through the server's single sign-on: a stored profile is tried first when
        /// signing in automatically, else the user signs in with the server's authentication key.
        /// Returns the signed-in profile, or null with the reason in loginMessage (empty when the
        /// user cancelled).
        /// </summary>
        public SSOUserProfile Auth0Login(bool doLogout, string availableServer, out string loginMessage, SSOUserProfile userProfile = null, bool autoLogin = false)
        {
            loginMessage = string.Empty;
            try
            {
                loginMessage = BeforeLogin(doLogout, true);
                if (!string.IsNullOrEmpty(loginMessage))
                {
                    return null;
                }

                CbServerInfo server = GetServerInformation(availableServer);
                if (server == null)
                {
                    loginMessage = "The server " + availableServer + " is not configured.";
                    return null;
                }

                SSOUserProfile profile = null;
                if (autoLogin && userProfile != null)
                {
                    profile = GetSSOUserInfo(userProfile);
                }
                if (profile == null)
                {
                    string orgId = GetAuth0Keys(availableServer, out loginMessage);
                    if (!string.IsNullOrEmpty(loginMessage))
                    {
                        return null;
                    }
                    profile = GetSSOUserInfo(SSOLogin(orgId));
                }
                if (profile == null)
                {
                    return null;
                }

                loginMessage = ConnectToServer(server);
                if (!string.IsNullOrEmpty(loginMessage))
                {
                    return null;
                }
                AfterLogin(server);

                ClientConfig.UpdateConfiguration(availableServer, profile);
                ClientConfig.Instance.LastServerConnected = server.FriendlyName;
                ClientConfig.Instance.Save();
                return profile;
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, Guid.Empty, "MesaApiUi Auth0Login");
                loginMessage = ex.Message;
                return null;
            }
            finally
            {
                SplashManager.Splash_Stop();
            }
        }

        /// <summary>
        /// The machine name of a configured server, empty when the server is unknown.
        /// </summary>
        public string GetMachineName(string availableServer)
        {
            CbServerInfo server = GetServerInformation(availableServer);
            return server != null && server.MachineName != null ? server.MachineName : string.Empty;
        }

        public void UsersReload()
        {
            UserObjects.Reload();
        }

        public Guid GetUserFromContactId(Guid contactId)
        {
            return UserObjects.GetUserIdFromContact(contactId);
        }

        /// <summary>
        /// The main window's caption: the product, the user and the server.
        /// </summary>
        public string GetCaption()
        {
            string server = ConnectedServer != null ? ConnectedServer.FriendlyName : CurrentDataServer;
            return string.Format("Torlaro - {0} on {1}", GetCurrentLoginName(), server);
        }

        /// <summary>
        /// Tells the user that mail is not configured on the server; true when it is not.
        /// </summary>
        public bool ShowMailNotConfiguredError()
        {
            if (MailConfigured)
            {
                return false;
            }
            AddinExceptionHandler.ShowErrMsg("E-mail is not configured on the Torlaro server. Please ask your administrator to configure the mail settings.");
            return true;
        }

        public void ShowAboutInformation()
        {
            MessageBox.Show(ParentWindow, "Torlaro" + Environment.NewLine + GetAboutInfo(), "About Torlaro", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
