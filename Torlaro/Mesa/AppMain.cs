/*
 * Starts the WinForms client. When multiple instances are disallowed and another process with the
 * fixed name is running, it skips setup and login so the single-instance framework can hand this
 * command line to the running copy. Otherwise it parses the arguments, runs the connection wizard
 * if no valid servers are configured, logs in through the shared mesaApiUi and builds the main
 * form. SingleInstanceApplication.Run then drives the message loop, and later launches reach
 * NewInstanceHandler, which queues their parsed action on MainForm. DoLogIn chooses silent or
 * interactive login from config and passes it to ConnectToServer, which retries failed logins and
 * shows a trial-expiry notice.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Mesa.Config;
using Microsoft.VisualBasic.ApplicationServices;
using MesaUtilities;

namespace Mesa
{
    internal static class AppMain
    {
        /// <summary>
        /// Shared API client: DoLogIn sets its AuxAppMain before each login, and its LoggedIn and
        /// ExpirationDate are read after Login returns.
        /// </summary>
        public static MesaApiUi mesaApiUi = new MesaApiUi();
        /// <summary>
        /// Assigned in Main before SingleInstanceApplication.Run, so NewInstanceHandler can use it
        /// when later instances start.
        /// </summary>
        private static FenriNor MainForm;

        [DllImport("user32.dll")]
        static extern bool AllowSetForegroundWindow(int dwProcessId);

        [DllImport("User32")]
        static extern int IsWindowVisible(int hwnd);

        [DllImport("User32")]
        static extern int ShowWindow(int hwnd, int nCmdShow);

        [DllImport("User32")]
        static extern int SetForegroundWindow(int hwnd);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Add handlers for thread exceptions and unhandled exceptions.
            System.Windows.Forms.Application.ThreadException += new ThreadExceptionEventHandler(CustomExceptionHandler.OnThreadException);          

            try
            {
                CommandLineAction commandLineAction = null;
                // Becomes false only when another process is found, and then no argument parsing,
                // wizard or login happens in this process.
                bool doLogin = true;
                if (!AllowMutlipleInstance())
                {
                    Process current = Process.GetCurrentProcess();
                    // Matches processes by the fixed name "Torlaro", so a renamed executable
                    // finds no other copy.
                    foreach (Process process in Process.GetProcessesByName("Torlaro"))
                    {
                        if (process.Id != current.Id)
                        {
                            doLogin = false;
                            // Lets the running process take the foreground, so it can raise its
                            // window when it receives this launch's arguments.
                            AllowSetForegroundWindow(process.Id);
                            break;
                        }
                    }
                }

                if(doLogin) 
                {
                    // Parsed only by the process that logs in; a second launch's arguments reach
                    // the first process through StartupNextInstance instead.
                    commandLineAction = CommandLineAction.ParseArguments(System.Environment.GetCommandLineArgs());
                    System.Windows.Forms.Application.EnableVisualStyles();

                    // If config is null or invalid, do connection wizard
                    if (!Config.ClientConfig.Instance.HasValidServers())
                    {   
                        using (ConnectionWizard connectionWizard = new ConnectionWizard())
                        {
                            connectionWizard.ShowDialog();
                        }
                    }

                    // Connect to server
                    DoLogIn(false);
                }

                // Show the app
                MainForm = new FenriNor(doLogin);

                if (commandLineAction != null)
                {
                    MainForm.AddCommandLineAction(commandLineAction);
                }

                // With IsSingleInstance set and another copy running, the framework forwards these
                // arguments to that copy and returns instead of showing MainForm.
                SingleInstanceApplication.Run(MainForm, System.Environment.GetCommandLineArgs(), NewInstanceHandler); 
            }
            catch (FileNotFoundException fnfe)
            {
                // The exception is logged first, then shown in a message that points to an
                // incomplete installation.
                CustomExceptionHandler.HandleException(fnfe);

                MesaUtils.ShowErrMsg(string.Format("ERROR:  A file or assembly is missing.  Please verify that the installation is complete.\n\nMessage:\n{0}", fnfe.Message));
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException("An unexpected application error was encountered.", ex, false, true);    
            }
        }

        public class SingleInstanceApplication : WindowsFormsApplicationBase
        {
            private SingleInstanceApplication()
            {
                // Single-instance mode is the inverse of the same config flag that Main checks
                // before its process-name search.
                this.IsSingleInstance = !ClientConfig.Instance.AllowMultipleInstances;
            }
            public static void Run(System.Windows.Forms.Form f, string[] args, StartupNextInstanceEventHandler startupHandler)
            {
                SingleInstanceApplication app = new SingleInstanceApplication();

                app.MainForm = f;
                app.StartupNextInstance += startupHandler;
                app.Run(args);
            }
        }

        public static void NewInstanceHandler(object sender, StartupNextInstanceEventArgs e)
        {
            CommandLineAction commandLineAction = CommandLineAction.ParseArguments(e.CommandLine);
            if (commandLineAction != null)
            {
                MainForm.AddCommandLineAction(commandLineAction);
            }
            // Asks the framework to activate the running window after the new action has been
            // queued.
            e.BringToForeground = true;
        }

        #region Connection Methods

        private static bool ConnectToServer(string availableServer, bool silent, bool showReconnectMsg)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // Get the server to connect to.
            // First check for the specified server.

            // If not found, check for the last connected server.
            string lastServerConnected = string.Empty;
            if (ClientConfig.Instance.LastServerConnected != null)
            {
                lastServerConnected = ClientConfig.Instance.LastServerConnected;
            }

            // An empty request falls back to the last connected server; if that is also empty, no
            // login is attempted and only the current LoggedIn state is returned.
            if (String.IsNullOrEmpty(availableServer))
            {
                availableServer = lastServerConnected;
            }

            // Login to the server
            if (!String.IsNullOrEmpty(availableServer))
            {
                CbServerInfo infoObj = ClientConfig.Instance.GetServerByName(availableServer);

                // If not found, use the first server in the client config.
                if (infoObj == null && ClientConfig.Instance.HasValidServers())
                {
                    // When the requested name is not in the config, the first configured server is
                    // used instead.
                    infoObj = ClientConfig.Instance.ServerList[0];
                }

                if (infoObj != null)
                {
                    bool bGotUserInfo = false;
                    bool noServerResponse = false;

                    // Repeats Login until it succeeds, the server gives no response, or the error
                    // text lacks "invalid login" in any letter case. For example, "Invalid login"
                    // shows the error and prompts again, while any other error text ends the loop.
                    while (bGotUserInfo == false)
                    {
                        string userInfo = mesaApiUi.Login(ref availableServer, silent, true, ref noServerResponse, showReconnectMsg);

                        if (noServerResponse == false && userInfo.Length > 0)
                        {
                            // Login failed
                            MesaUtilities.MesaUtils.ShowFormatedErrMsg("Unable to login.", userInfo);
                            bGotUserInfo = (userInfo.ToLower().IndexOf("invalid login") == -1);
                        }
                        else
                        {
                            // An empty result or no server response ends the loop, so cancelling
                            // the connection never prompts again.
                            bGotUserInfo = true;
                        }
                        // Server was not found or user clicked [cancel]
                        if (noServerResponse)
                        {
                            availableServer = string.Empty;
                        }
                    }
                }
            }

            // If logged in, check trial
            bool bIsLoggedIn = mesaApiUi.LoggedIn;
            // DateTime.MinValue means there is no expiry date, so no trial notice is shown.
            if (bIsLoggedIn && mesaApiUi.ExpirationDate != DateTime.MinValue)
            {
                // TimeSpan.Days truncates toward zero, so 1 day 20 hours gives 1 and the singular
                // "day"; a date already past gives zero or a negative count.
                int numDays = (mesaApiUi.ExpirationDate - System.DateTime.Now).Days;
                string dayString = "days";
                if (numDays == 1)
                    dayString = "day";

                MesaUtilities.MesaUtils.ShowInfoMsg(string.Format("Your trial of Torlaro will expire in {0} {1} on {2}.  You can purchase a license at http://www.vendor.example.  If you have already purchased a license, you can apply your serial number to your server using the Torlaro Server Configurator tool.  If you have purchased a hosting subscription, you will receive an e-mail telling you when your license has been applied to your server.",
                    numDays,
                    dayString,
                    mesaApiUi.ExpirationDate.ToLongDateString()));                
            }

            return bIsLoggedIn;
        }

        public static void DoLogIn(bool showReconnectMsg)
        {
            // Set the AuxAppMain
            mesaApiUi.AuxAppMain = AuxAppMain.Instance;

            // Without a remembered server or any valid server, nothing connects and the user stays
            // logged out; the result of ConnectToServer is not used.
            if (Config.ClientConfig.Instance != null &&
                !String.IsNullOrEmpty(Config.ClientConfig.Instance.LastServerConnected) &&
                Config.ClientConfig.Instance.HasValidServers())
            {
                // Login is silent only for automatic connections, and a reconnect always takes the
                // interactive path.
                if (ClientConfig.Instance.ConnectAutomatically && !showReconnectMsg)
                {
                    ConnectToServer(Config.ClientConfig.Instance.LastServerConnected, true, showReconnectMsg);  
                }
                else
                {
                    ConnectToServer(Config.ClientConfig.Instance.LastServerConnected, false, showReconnectMsg);
                }                
            }
        }

        private static bool AllowMutlipleInstance()
        {
            return ClientConfig.Instance.AllowMultipleInstances;
        }

        #endregion

    }
}
