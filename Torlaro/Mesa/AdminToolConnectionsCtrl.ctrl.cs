/*
 * A Windows Forms user control that lists the sessions logged in to the server through mesaApiUi
 * and lets an administrator log out one session or all of them. A timer that runs while the watch
 * toggle is checked calls RefreshServerStatistics on each tick. That method rebuilds the list,
 * updates the status bar and re-enables the buttons. Until Init supplies the API object, or while
 * it reports not logged in, the list stays empty and the status bar reads "Not connected". Close
 * stops the timer, and unchecking the toggle clears the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win;
using MesaUI;
using MesaUtilities;
using Torlaro;

namespace Mesa
{
    internal class AdminToolConnectionsCtrl : UserControl
    {
        /// <summary>
        /// Set only by Init; the refresh paths check it for null so ticks before Init just show an
        /// empty list.
        /// </summary>
        private MesaApiUi mesaApiUi;
        private UltraCheckEditor ultraChkWatch;
        private ColumnHeader colUserName;
        private ColumnHeader colLastActivity;
        private ColumnHeader colLoginTime;
        private ColumnHeader colHost;
        private ColumnHeader colSessionId;
        private GroupBox grpBoxServerStatistics;
        private ListView lvLoggedInUsers;
        private Infragistics.Win.Misc.UltraButton ultraBtnLogoutSelectedUser;
        private Infragistics.Win.Misc.UltraButton ultraBtnLogoutAllUsers;
        private ListBox lstStatus;
        private Timer timerUpdateStats;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar ultraStatusBar1;
        private Panel panel2;
        private Splitter splitter2;
        private IContainer components;

        #region Constructor/Destructor

        public AdminToolConnectionsCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting Checked here raises CheckedChanged, which enables the timer and relabels the
        /// toggle, so monitoring starts as soon as the control loads outside the designer.
        /// </summary>
        private void AdminToolConnectionsCtrl_Load(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                ultraChkWatch.Checked = true;
            }
        }
        #endregion

        #region Init
        public void Init(MesaApiUi mesaApiUi)
        {
            this.mesaApiUi = mesaApiUi;

            if (!this.DesignMode)
            {
                EnableUi();
                // The timer follows the toggle, which Load has normally already checked.
                timerUpdateStats.Enabled = ultraChkWatch.Checked;
            }
        }

        /// <summary>
        /// Only stops polling; the last list and status text stay on screen.
        /// </summary>
        internal void Close()
        {
            timerUpdateStats.Enabled = false;
        }
        #endregion

        #region Methods
        private static void ShowMsg(string msg, bool isError)
        {
            // An empty message shows no dialog at all.
            if (msg.Length > 0)
            {
                if (isError)
                {
                    MesaUtils.ShowErrMsg(msg);
                }
                else
                {
                    MesaUtils.ShowInfoMsg(msg);
                }
            }
        }

        private void AddStatus(string msg)
        {
            // Inserting at index 0 keeps the newest status line at the top.
            lstStatus.Items.Insert(0, msg);
        }

        private void ShowStatus()
        {
            if (mesaApiUi == null || !mesaApiUi.LoggedIn)
            {
                ultraStatusBar1.Text = string.Format("Not connected.   Last Update: {0}", DateTime.Now.ToString());
            }
            else
            {
                ultraStatusBar1.Text = string.Format("Logged In Users: {0}   Last Update: {1}", lvLoggedInUsers.Items.Count, DateTime.Now.ToString());
            }
        }

        #endregion

        #region Handlers
        private void ultraBtnRefresh_Click(object sender, EventArgs e)
        {
            RefreshServerStatistics();
        }

        private void lvLoggedInUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableUi();
        }

        private void EnableUi()
        {
            // Logout User needs exactly one selected row that carries a session Guid in its Tag,
            // while Logout All only needs at least one row.
            var enableLogoutUser = lvLoggedInUsers.Items.Count > 0 && lvLoggedInUsers.SelectedItems.Count == 1 && lvLoggedInUsers.SelectedItems[0].Tag is Guid;
            ultraBtnLogoutSelectedUser.Enabled = enableLogoutUser;
            ultraBtnLogoutAllUsers.Enabled = (lvLoggedInUsers.Items.Count > 0);
        }
        private void ultraBtnDisconnect_Click(object sender, EventArgs e)
        {
            Disconnect();
        }

        private void Disconnect()
        {
            lvLoggedInUsers.Items.Clear();
            EnableUi();
            ShowStatus();
        }

        private void RefreshServerStatistics()
        {
            // The timer is off while the list is rebuilt so no tick starts another refresh
            // mid-way; it restarts only if the toggle is still checked, which also resets the
            // interval.
            timerUpdateStats.Enabled = false;
            ShowLoggedInUsers();
            ShowStatus();
            timerUpdateStats.Enabled = ultraChkWatch.Checked;
            EnableUi();
        }

        private void ShowLoggedInUsers()
        {
            // The selected session is remembered by Guid so the same row can be reselected after
            // the list is rebuilt.
            Guid selectedSessionId = Guid.Empty;
            ListViewItem newItem = null;

            if (lvLoggedInUsers.SelectedItems.Count > 0 && lvLoggedInUsers.SelectedItems[0].Tag is Guid)
            {
                selectedSessionId = (Guid)lvLoggedInUsers.SelectedItems[0].Tag;
            }

            // Clearing before the login check means a lost connection leaves an empty list rather
            // than stale rows.
            lvLoggedInUsers.Items.Clear();

            if (mesaApiUi == null || !mesaApiUi.LoggedIn)
            {
                return;
            }

            ArrayList loggedInUserInfos = null;
            string errMsg = mesaApiUi.GetLoggedInUserInfos(ref loggedInUserInfos);
            // A non-empty error string means failure; the list stays empty after the dialog.
            if (errMsg.Length > 0)
            {
                MesaUtils.ShowFormatedErrMsg("Unable to get logged in user information.", errMsg);
                return;
            }

            if (loggedInUserInfos != null && loggedInUserInfos.Count > 0)
            {

                foreach (LoggedInUserInfo loggedInUserInfo in loggedInUserInfos)
                {
                    newItem = lvLoggedInUsers.Items.Add(loggedInUserInfo.UserName);
                    newItem.Tag = loggedInUserInfo.SessionId;

                    // For example, if session X was selected and is still returned, its new row is
                    // selected again; if X has logged out, nothing is selected and Logout User
                    // becomes disabled.
                    if (selectedSessionId == loggedInUserInfo.SessionId)
                    {
                        newItem.Selected = true;
                    }

                    // Sub-items follow the column order: last activity, login time, host, then
                    // session id.
                    newItem.SubItems.AddRange(new string[] { loggedInUserInfo.LastActivity.ToString(), 
												loggedInUserInfo.LoginTime.ToString(), loggedInUserInfo.HostApplication, loggedInUserInfo.SessionId.ToString() });
                }
            }
        }

        private void ultraChkWatch_CheckedChanged(object sender, EventArgs e)
        {
            timerUpdateStats.Enabled = ultraChkWatch.Checked;
            // Turning monitoring off clears the list and shows the status for the empty list.
            if (!timerUpdateStats.Enabled)
            {
                Disconnect();
            }

            if (timerUpdateStats.Enabled)
            {
                ultraChkWatch.Text = "Stop Monitoring";
            }
            else
            {
                ultraChkWatch.Text = "Start Monitoring";
            }
        }

        private void timerUpdateStats_Tick(object sender, EventArgs e)
        {
            // Fires every 2000 ms while enabled.
            RefreshServerStatistics();
        }

        private void ultraBtnLogoutSelectedUser_Click(object sender, EventArgs e)
        {
            if (lvLoggedInUsers.Items.Count > 0 && lvLoggedInUsers.SelectedItems.Count > 0 && lvLoggedInUsers.SelectedItems[0].Tag is Guid)
            {
                // Only the first selected row is used, and the list is not refreshed here; the
                // change appears on the next refresh.
                Guid sessionId = (Guid)lvLoggedInUsers.SelectedItems[0].Tag;
                mesaApiUi.LogoutUser(sessionId);
            }
        }

        private void ultraBtnLogoutAllUsers_Click(object sender, EventArgs e)
        {
            // As with single logout, the list updates only on the next refresh.
            mesaApiUi.LogoutAllUsers();
        }
        #endregion

        #region Code generated by the Forms Designer
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components owns the timer, so disposing it also stops and disposes the timer.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the list sorts ascending by user name, the timer interval is 2000 ms,
        /// and both logout buttons start disabled until EnableUi runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.ultraChkWatch = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.colUserName = new System.Windows.Forms.ColumnHeader();
            this.colLastActivity = new System.Windows.Forms.ColumnHeader();
            this.colLoginTime = new System.Windows.Forms.ColumnHeader();
            this.colHost = new System.Windows.Forms.ColumnHeader();
            this.colSessionId = new System.Windows.Forms.ColumnHeader();
            this.grpBoxServerStatistics = new System.Windows.Forms.GroupBox();
            this.lvLoggedInUsers = new System.Windows.Forms.ListView();
            this.ultraBtnLogoutSelectedUser = new Infragistics.Win.Misc.UltraButton();
            this.ultraBtnLogoutAllUsers = new Infragistics.Win.Misc.UltraButton();
            this.lstStatus = new System.Windows.Forms.ListBox();
            this.timerUpdateStats = new System.Windows.Forms.Timer(this.components);
            this.ultraStatusBar1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.panel2 = new System.Windows.Forms.Panel();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.grpBoxServerStatistics.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraChkWatch
            // 
            appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance1.TextHAlignAsString = "Center";
            this.ultraChkWatch.Appearance = appearance1;
            this.ultraChkWatch.Location = new System.Drawing.Point(10, 5);
            this.ultraChkWatch.Name = "ultraChkWatch";
            this.ultraChkWatch.Size = new System.Drawing.Size(90, 23);
            this.ultraChkWatch.Style = Infragistics.Win.EditCheckStyle.Button;
            this.ultraChkWatch.TabIndex = 0;
            this.ultraChkWatch.Text = "Watch";
            this.ultraChkWatch.CheckedChanged += new System.EventHandler(this.ultraChkWatch_CheckedChanged);
            // 
            // colUserName
            // 
            this.colUserName.Text = "User Name";
            this.colUserName.Width = 114;
            // 
            // colLastActivity
            // 
            this.colLastActivity.Text = "Last Activity";
            this.colLastActivity.Width = 135;
            // 
            // colLoginTime
            // 
            this.colLoginTime.Text = "Login Time";
            this.colLoginTime.Width = 130;
            // 
            // colHost
            // 
            this.colHost.Text = "Host";
            this.colHost.Width = 112;
            // 
            // colSessionId
            // 
            this.colSessionId.Text = "Session Id";
            this.colSessionId.Width = 133;
            // 
            // grpBoxServerStatistics
            // 
            this.grpBoxServerStatistics.Controls.Add(this.lvLoggedInUsers);
            this.grpBoxServerStatistics.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grpBoxServerStatistics.Location = new System.Drawing.Point(0, 33);
            this.grpBoxServerStatistics.Name = "grpBoxServerStatistics";
            this.grpBoxServerStatistics.Size = new System.Drawing.Size(795, 258);
            this.grpBoxServerStatistics.TabIndex = 6;
            this.grpBoxServerStatistics.TabStop = false;
            this.grpBoxServerStatistics.Text = "Connections";
            // 
            // lvLoggedInUsers
            // 
            this.lvLoggedInUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colUserName,
            this.colLastActivity,
            this.colLoginTime,
            this.colHost,
            this.colSessionId});
            this.lvLoggedInUsers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvLoggedInUsers.FullRowSelect = true;
            this.lvLoggedInUsers.HideSelection = false;
            this.lvLoggedInUsers.Location = new System.Drawing.Point(3, 16);
            this.lvLoggedInUsers.Name = "lvLoggedInUsers";
            this.lvLoggedInUsers.Size = new System.Drawing.Size(789, 239);
            this.lvLoggedInUsers.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvLoggedInUsers.TabIndex = 0;
            this.lvLoggedInUsers.UseCompatibleStateImageBehavior = false;
            this.lvLoggedInUsers.View = System.Windows.Forms.View.Details;
            this.lvLoggedInUsers.SelectedIndexChanged += new System.EventHandler(this.lvLoggedInUsers_SelectedIndexChanged);
            // 
            // ultraBtnLogoutSelectedUser
            // 
            this.ultraBtnLogoutSelectedUser.Enabled = false;
            this.ultraBtnLogoutSelectedUser.Location = new System.Drawing.Point(106, 4);
            this.ultraBtnLogoutSelectedUser.Name = "ultraBtnLogoutSelectedUser";
            this.ultraBtnLogoutSelectedUser.Size = new System.Drawing.Size(90, 23);
            this.ultraBtnLogoutSelectedUser.TabIndex = 4;
            this.ultraBtnLogoutSelectedUser.Text = "&Logout User";
            this.ultraBtnLogoutSelectedUser.Click += new System.EventHandler(this.ultraBtnLogoutSelectedUser_Click);
            // 
            // ultraBtnLogoutAllUsers
            // 
            this.ultraBtnLogoutAllUsers.Enabled = false;
            this.ultraBtnLogoutAllUsers.Location = new System.Drawing.Point(202, 4);
            this.ultraBtnLogoutAllUsers.Name = "ultraBtnLogoutAllUsers";
            this.ultraBtnLogoutAllUsers.Size = new System.Drawing.Size(90, 23);
            this.ultraBtnLogoutAllUsers.TabIndex = 5;
            this.ultraBtnLogoutAllUsers.Text = "&Logout All";
            this.ultraBtnLogoutAllUsers.Click += new System.EventHandler(this.ultraBtnLogoutAllUsers_Click);
            // 
            // lstStatus
            // 
            this.lstStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lstStatus.HorizontalScrollbar = true;
            this.lstStatus.IntegralHeight = false;
            this.lstStatus.Location = new System.Drawing.Point(0, 291);
            this.lstStatus.Name = "lstStatus";
            this.lstStatus.Size = new System.Drawing.Size(795, 43);
            this.lstStatus.TabIndex = 9;
            // 
            // timerUpdateStats
            // 
            this.timerUpdateStats.Interval = 2000;
            this.timerUpdateStats.Tick += new System.EventHandler(this.timerUpdateStats_Tick);
            // 
            // ultraStatusBar1
            // 
            this.ultraStatusBar1.Location = new System.Drawing.Point(0, 334);
            this.ultraStatusBar1.Name = "ultraStatusBar1";
            this.ultraStatusBar1.Size = new System.Drawing.Size(795, 23);
            this.ultraStatusBar1.TabIndex = 10;
            this.ultraStatusBar1.Text = " Ready";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.ultraChkWatch);
            this.panel2.Controls.Add(this.ultraBtnLogoutSelectedUser);
            this.panel2.Controls.Add(this.ultraBtnLogoutAllUsers);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(795, 33);
            this.panel2.TabIndex = 10;
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter2.Location = new System.Drawing.Point(0, 288);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(795, 3);
            this.splitter2.TabIndex = 12;
            this.splitter2.TabStop = false;
            // 
            // AdminToolConnectionsCtrl
            // 
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.grpBoxServerStatistics);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.lstStatus);
            this.Controls.Add(this.ultraStatusBar1);
            this.Name = "AdminToolConnectionsCtrl";
            this.Size = new System.Drawing.Size(795, 357);
            this.Load += new System.EventHandler(this.AdminToolConnectionsCtrl_Load);
            this.grpBoxServerStatistics.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
