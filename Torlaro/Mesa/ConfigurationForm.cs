/*
 * Presents a modal options dialog that edits client connection settings, per-user settings and a
 * reminder sound, and writes them back when OK is clicked. On Load, the tabs other than client
 * settings are enabled only when the API object reports a logged-in user. The server grid is
 * filled from the ClientConfig singleton, the log path comes from ServerConfig, and the sound list
 * is built from the assembly folder and the system media folder. User settings are read through
 * the API only when it passes ValidAPI. On OK, servers and flags go back to ClientConfig, the log
 * path to ServerConfig, the sound choice to the registry, and user settings to the API when one
 * was supplied. Failures in the load and save steps go to AddinExceptionHandler instead of
 * propagating.
 */
using Infragistics.Win.UltraWinEditors;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mesa;
using System.Xml;
using System.IO;
using MesaUtilities;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Mesa.Config;
using MesaApi;

namespace Mesa
{
    /// <summary>
    /// Holds an optional API object given to the constructor; without one, EnableTabs disables
    /// every tab except client settings and the OK handler skips saving user settings.
    /// </summary>
    public class ConfigurationForm : System.Windows.Forms.Form
    {
		private Infragistics.Win.Misc.UltraButton ultrabtnCancel;
		private Infragistics.Win.Misc.UltraButton ultrabtnOK;
		private Infragistics.Win.UltraWinTabControl.UltraTabControl ultraTabSettings;
		private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage2;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl4;
		private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl5;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkConnectAutomaticallyToLastServer;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultrachkSavePassword;
		private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckAllowMultipleInstance;
		private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox1;
		private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraTxtSMTPName;
		private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraTxtSMTPFrom;
		private Infragistics.Win.Misc.UltraLabel ultraLabel9;
		private Infragistics.Win.Misc.UltraLabel ultraLabel10;
		private Infragistics.Win.UltraWinEditors.UltraColorPicker ultraColorPickerPersonalColor;
		private Infragistics.Win.Misc.UltraLabel ultraLabel12;
		private Infragistics.Win.Misc.UltraLabel ultraLabel4;
		private Infragistics.Win.Misc.UltraLabel ultraLabel2;
		private Infragistics.Win.Misc.UltraLabel ultraLabel21;
		private Infragistics.Win.Misc.UltraButton btnChangeErrorLogFileLocation;
		private Infragistics.Win.UltraWinEditors.UltraTextEditor txtErrorLogFileLocation;
	    private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private Infragistics.Win.Misc.UltraLabel ultraLabel6;
		private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraMailSignature;
		private Infragistics.Win.Misc.UltraLabel ultraLabel15;
		private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboCountry;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkAvoidAlerts;
        private Infragistics.Win.Misc.UltraLabel ultraLabel17;
		/// <summary>
		/// Bound to ultraDataSource1, so LoadServers and SaveServers work on the data source rows
		/// by column name and the grid only displays and edits them.
		/// </summary>
		private Infragistics.Win.UltraWinGrid.UltraGrid ultraGridServer;
        /// <summary>
        /// Its six column names are the keys used by LoadServers, SaveServers and the grid
        /// handlers; renaming a column here breaks those string lookups.
        /// </summary>
        private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSource1;
        /// <summary>
        /// Drives two things: whether the Port column is visible, and whether SaveServers copies
        /// grid ports into the saved server entries.
        /// </summary>
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraChkSpecifyPort;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager1;
        private System.Windows.Forms.Panel ConfigurationForm_Fill_Panel;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _ConfigurationForm_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _ConfigurationForm_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _ConfigurationForm_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _ConfigurationForm_Toolbars_Dock_Area_Bottom;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl2;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.Misc.UltraLabel ultraLabel3;
        private System.Windows.Forms.PictureBox pictureBox1;
        private Infragistics.Win.Misc.UltraButton ultraBtnDefaultValues;
        private Infragistics.Win.Misc.UltraLabel ultraLabel5;
        private Infragistics.Win.Misc.UltraButton ultraBtnNotification;
        private Infragistics.Win.Misc.UltraLabel ultraLabel14;
        private System.Windows.Forms.PictureBox pictureBox2;
        private Infragistics.Win.Misc.UltraLabel ultraLabel13;
        private Infragistics.Win.Misc.UltraLabel ultraLabel7;
		private Infragistics.Win.Misc.UltraButton btnRollOver;
		private Infragistics.Win.Misc.UltraLabel ultraLabel25;
		private System.Windows.Forms.PictureBox pictureBox5;
		private Infragistics.Win.Misc.UltraLabel ultraLabel26;
		private Infragistics.Win.Misc.UltraLabel ultraLabel27;
		private Infragistics.Win.Misc.UltraButton ultraButton1;
		private Infragistics.Win.Misc.UltraButton ultraButton2;
		private Infragistics.Win.Misc.UltraLabel ultraLabel18;
		private Infragistics.Win.Misc.UltraLabel ultraLabel19;
		private System.Windows.Forms.PictureBox pictureBox4;
		private Infragistics.Win.Misc.UltraLabel ultraLabel20;
		private Infragistics.Win.Misc.UltraLabel ultraLabel22;
		private Infragistics.Win.Misc.UltraLabel ultraLabel23;
		private Infragistics.Win.Misc.UltraLabel ultraLabel24;
        private Infragistics.Win.Misc.UltraLabel ultraLabel28;
        private Infragistics.Win.Misc.UltraButton ultraBtnBrowseReminder;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboReminderSound;
        private Infragistics.Win.Misc.UltraButton ultraBtnPlayReminder;
        private Infragistics.Win.UltraWinToolTip.UltraToolTipManager ultraToolTipManager1;
		private Infragistics.Win.Misc.UltraButton ultraButtonCalendarPrefix;
		private Infragistics.Win.Misc.UltraLabel ultraLabel29;
		private System.Windows.Forms.PictureBox pictureBox6;
		private Infragistics.Win.Misc.UltraLabel ultraLabel31;
        private Infragistics.Win.Misc.UltraLabel ultraLabel30;
        private System.ComponentModel.IContainer components;
        private UltraCheckEditor chkDelayRelatedTabs;
        private Infragistics.Win.Misc.UltraLabel ultraLabel8;
        private System.Windows.Forms.CheckBox chkEmailHistory;
        private System.Windows.Forms.CheckBox chkHideCountryCode;
        private System.Windows.Forms.CheckBox chkAutoScheduleFor;
        private Infragistics.Win.Misc.UltraLabel ultraLabel11;
        private Infragistics.Win.Misc.UltraButton btnNewServer;
        private Infragistics.Win.Misc.UltraButton btnRemoveServer;

        /// <summary>
        /// Chains with a null API object, which leaves the form limited to client configuration.
        /// </summary>
        public ConfigurationForm() :
            this(null) { }

		/// <summary>
		/// May be null; the settings code checks it with a null test or ValidAPI before use, while
		/// the child dialogs receive it unchanged.
		/// </summary>
		private MesaApiUi mesaApiUI = null;
        
        public ConfigurationForm(MesaApiUi mesaApiUI)
        {
            InitializeComponent();
			
			this.mesaApiUI = mesaApiUI;	
        }
		
		/// <summary>
		/// Saves in a fixed order: servers and client flags, log path, reminder sound, then user
		/// settings only when an API object exists. The button's DialogResult is OK, so the dialog
		/// still closes after a step fails and its exception has been handled.
		/// </summary>
		private void ultrabtnOK_Click(object sender, System.EventArgs e)
		{
			try
			{		
				SaveConfigurationInformation();
				SaveLoggingDistribution();
				SaveReminderSound();

				if (mesaApiUI != null)
				{
					SaveUserSettings();
				}
			}
			catch (Exception ex)
			{
				AddinExceptionHandler.HandleException(ex, true, Guid.Empty, "ConfigurationForm" + " " + "ultrabtnOK_Click");
			}
		}

		/// <summary>
		/// EnableTabs, LoadLoggingDistribution and FillSoundDropDown run outside the try block, so
		/// an exception from them is not caught here. User settings are loaded only when ValidAPI
		/// accepts the API object.
		/// </summary>
		private void ConfigurationForm_Load(object sender, System.EventArgs e)
		{
			EnableTabs();
			LoadLoggingDistribution();
            FillSoundDropDown();

			try
			{
				InitialiseForm();

				if (MesaApi.ValidAPI(mesaApiUI))
				{
					SetUserSettings(); 
				}
			}
			catch (Exception ex)
			{
				AddinExceptionHandler.HandleException(ex, Guid.Empty, "ConfigurationForm" + " " + "ConfigurationForm_Load");
			}
		}
	
		/// <summary>
		/// SaveServers runs first, so an exception while rebuilding the server list skips the three
		/// flags and the Save call.
		/// </summary>
		private void SaveConfigurationInformation()
		{
			try
			{
				// Update the item being edited with the values the user provided.
                SaveServers();
                ClientConfig.Instance.ConnectAutomatically = ultraChkConnectAutomaticallyToLastServer.Checked;
                ClientConfig.Instance.SavePassword = ultrachkSavePassword.Checked;
                ClientConfig.Instance.AllowMultipleInstances = ultraCheckAllowMultipleInstance.Checked;
                // Called after every field is set, so one write holds the rebuilt server list and
                // all three flags.
                ClientConfig.Instance.Save();
			}
			catch (Exception ex)
			{
				AddinExceptionHandler.HandleException(ex, true, Guid.Empty, "ConfigurationForm" + " " + "SaveConfigurationInformation");
			}
		}

		/// <summary>
		/// Mirrors SaveConfigurationInformation. LoadServers runs first because it also sets the
		/// Specify ports check box from the stored ports.
		/// </summary>
		private void InitialiseForm()
		{
			try
			{
                LoadServers();
                ultraChkConnectAutomaticallyToLastServer.Checked = ClientConfig.Instance.ConnectAutomatically;
                ultrachkSavePassword.Checked = ClientConfig.Instance.SavePassword;
                ultraCheckAllowMultipleInstance.Checked = ClientConfig.Instance.AllowMultipleInstances;
			}
			catch (Exception ex)
			{
				AddinExceptionHandler.HandleException(ex, true, Guid.Empty, "ConfigurationForm" + " " + "InitialiseForm");
			}
		}
		
        /// <summary>
        /// Replaces the whole stored server list with the current grid rows, then sorts it. A row
        /// is kept only when both its machine name and friendly name are non-empty. For example, a
        /// row with friendly name "Office" and a blank machine name is dropped without any message.
        /// </summary>
        private void SaveServers()
        {
            ClientConfig.Instance.ServerList.Clear();

            CbServerInfo info = null;

            for (int i = 0; i < this.ultraDataSource1.Rows.Count; i++)
            {
                info = new CbServerInfo();
                // Only the machine name is trimmed. A friendly name of spaces alone is not empty,
                // so it passes the check below.
                info.MachineName = MesaUtilsBase.ParseString(ultraDataSource1.Rows[i]["Machine Name"], false).Trim();
                info.FriendlyName = MesaUtilsBase.ParseString(ultraDataSource1.Rows[i]["Friendly Name"], false);

                if (!string.IsNullOrEmpty(info.MachineName) && !string.IsNullOrEmpty(info.FriendlyName))
                {
                    info.InstanceName = MesaUtilsBase.ParseString(ultraDataSource1.Rows[i]["Instance Name"], false).Trim();
                    info.UserName = MesaUtilsBase.ParseString(ultraDataSource1.Rows[i]["User Name"], false);
                    info.Password = MesaUtilsBase.ParseString(ultraDataSource1.Rows[i]["Password"], false);

                    // With Specify ports off, grid ports are ignored and Port is not assigned.
                    // With it on, a port is kept only when it parses above 0 and is not 80. For
                    // example, 8080 is stored, while 80 or 0 leaves Port unassigned.
                    if (ultraChkSpecifyPort.Checked)
                    {
                        int port = MesaUtilsBase.ParseInteger(ultraDataSource1.Rows[i]["Port"], 0);

                        if (port > 0 && port != 80)
                        {
                            info.Port = port;
                        }
                    }

                    ClientConfig.Instance.ServerList.Add(info);
                }
            }

            // Sorted after every row is added, so the next LoadServers shows the entries in that
            // order.
            ClientConfig.Instance.SortServers();
        }

        /// <summary>
        /// Clears the grid rows and adds one row per stored server. It also decides whether Specify
        /// ports should start checked.
        /// </summary>
        private void LoadServers()
        {
            this.ultraDataSource1.Rows.Clear();

            CbServerInfo info = null;
            Infragistics.Win.UltraWinDataSource.UltraDataRow row = null;

            bool hasNonDefaultPort = false;

            for (int i = 0; i < ClientConfig.Instance.ServerList.Count; i++)
            {
                info = ClientConfig.Instance.ServerList[i];

                // Latches: once one server has an explicit port other than 80 or 0, later servers
                // are no longer tested.
                if (!hasNonDefaultPort)
                {
                    // This test runs before a 0 port is rewritten to 80, so an unset port never
                    // counts as non-default. For example, ports 0 and 8080 (specified) give rows
                    // showing 80 and 8080, and the box is checked.
                    hasNonDefaultPort = info.PortSpecified && info.Port != 80 && info.Port != 0;
                }

                row = this.ultraDataSource1.Rows.Add();
                row["Machine Name"] = info.MachineName;
                row["Friendly Name"] = info.FriendlyName;
                row["Instance Name"] = info.InstanceName;
                row["User Name"] = info.UserName;
                row["Password"] = info.Password;

                if (info.Port == 0)
                {
                    // Writes into the shared ClientConfig entry itself, not only into the grid
                    // row.
                    info.Port = 80;
                }

                row["Port"] = info.Port;
            }

            // Changing Checked fires ultraChkSpecifyPort_CheckedChanged, which shows or hides the
            // Port column. When the value stays false, the designer's hidden state remains.
            ultraChkSpecifyPort.Checked = hasNonDefaultPort;
        }

		/// <summary>
		/// Stages each value with SetUserSetting and commits them all with one SaveUserSettings
		/// call. Booleans are stored through bool.ToString as "True" or "False". The related-tabs
		/// flag goes to the registry instead, after the commit.
		/// </summary>
		private void SaveUserSettings()
		{
			if (MesaApi.ValidAPI(mesaApiUI, true))
			{
				int iRows = 0;

				mesaApiUI.SetUserSetting("MaxListCount", iRows.ToString());

                // Stores the color's Name, which SetUserSettings turns back into a color with
                // Color.FromName.
                this.mesaApiUI.SetUserSetting("PersonalColor", this.ultraColorPickerPersonalColor.Color.Name);
                this.mesaApiUI.SetUserSetting("HistoryWithEmail", this.chkEmailHistory.Checked.ToString());
                this.mesaApiUI.SetUserSetting("HideCountryCode", this.chkHideCountryCode.Checked.ToString());

                this.mesaApiUI.SetUserSetting("AvoidAlerts", chkAvoidAlerts.Checked.ToString());
                this.mesaApiUI.SetUserSetting("AutoScheduleFor", this.chkAutoScheduleFor.Checked.ToString());

				this.mesaApiUI.SetUserSetting("SMTPFrom", this.ultraTxtSMTPFrom.Text);
				this.mesaApiUI.SetUserSetting("SMTPName", this.ultraTxtSMTPName.Text);

				// A null combo value is stored as an empty string, the same value as the "(None)"
				// item that SetUserSettings adds.
				if (this.ultraCboCountry.Value != null)
				{
					this.mesaApiUI.SetUserSetting("DefaultCountry", this.ultraCboCountry.Value.ToString());
				}
				else
				{
					this.mesaApiUI.SetUserSetting("DefaultCountry", string.Empty);
				}

				this.mesaApiUI.SetUserSetting("MailSignature", this.ultraMailSignature.Text);

				// An empty string means the commit succeeded. A non-empty one is shown to the
				// user, but the property refresh and registry write below still run.
				string strError = mesaApiUI.SaveUserSettings();
				
				if (strError.Length > 0)
				{
					AddinExceptionHandler.ShowErrMsg(strError);	
				}
				
				mesaApiUI.UpdatePropertiesFromUserSettings();
                this.mesaApiUI.RegistrySetKeyValue("RelatedTabs", "LazyLoading", this.chkDelayRelatedTabs.Checked.ToString());
            }
		}

		/// <summary>
		/// Rebuilds the country list starting with a "(None)" item whose value is empty, then reads
		/// each setting into its control. strValue is reused across every read by ref, so each
		/// failed read must reset it; otherwise the previous setting's text would carry into the
		/// next control.
		/// </summary>
		private void SetUserSettings()
		{
			if (!MesaApi.ValidAPI(mesaApiUI))
			{
				AddinExceptionHandler.ShowErrMsg("ERROR:  Invalid Mesa Api Item.  Unable to get the user configuration.");
			}
			else
			{
                this.ultraCboCountry.Items.Clear();
                this.ultraCboCountry.Items.Add(string.Empty, "(None)");

				List<SchemaMask> lTableInfo = null;

				if (lTableInfo != null)
				{
					for (int i = 0; i < lTableInfo.Count; i++)
					{
                        this.ultraCboCountry.Items.Add(lTableInfo[i].DataValue, lTableInfo[i].ToString());
					}
				}

                string strValue = string.Empty;

				// Falls back to Black when the read fails or the stored text is blank after
				// trimming.
				if (!mesaApiUI.GetUserSetting("PersonalColor", ref strValue) || strValue.Trim().Length < 1)
				{
					strValue = "Black";
				}
				
                this.ultraColorPickerPersonalColor.Value = System.Drawing.Color.FromName(strValue);

                if (!this.mesaApiUI.GetUserSetting("HistoryWithEmail", ref strValue))
                {
                    strValue = string.Empty;
                }

                this.chkEmailHistory.Checked = MesaUtilsBase.ParseBoolean(strValue);

                if (!this.mesaApiUI.GetUserSetting("HideCountryCode", ref strValue))
                {
                    strValue = string.Empty;
                }

                this.chkHideCountryCode.Checked = MesaUtilsBase.ParseBoolean(strValue);

                if (!mesaApiUI.GetUserSetting("AvoidAlerts", ref strValue))
                {
                    strValue = string.Empty;
                }

                this.chkAvoidAlerts.Checked = MesaUtilsBase.ParseBoolean(strValue);

                if (!mesaApiUI.GetUserSetting("AutoScheduleFor", ref strValue))
                {
                    strValue = string.Empty;
                }

                // Unlike the other flags, this one and the related-tabs flag pass true as the
                // second argument to ParseBoolean.
                this.chkAutoScheduleFor.Checked = MesaUtilsBase.ParseBoolean(strValue, true);

				if (!mesaApiUI.GetUserSetting("SMTPFrom", ref strValue))
				{
                    strValue = string.Empty;
				}
                
				this.ultraTxtSMTPFrom.Text = strValue;

				if (!mesaApiUI.GetUserSetting("SMTPName", ref strValue))
				{
                    strValue = string.Empty;
				}
                
				this.ultraTxtSMTPName.Text = strValue;

				if (!mesaApiUI.GetUserSetting("DefaultCountry", ref strValue))
				{
                    // When no country is stored, uses the current region's two-letter code. For
                    // example, a machine set to Germany gives "DE".
                    strValue = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
				}
                
				this.ultraCboCountry.Value = strValue;
				
				if (!mesaApiUI.GetUserSetting("MailSignature", ref strValue))
				{
					strValue = "EMail powered by Torlaro - http://www.torlaro.com";
				}

                this.ultraMailSignature.Text = strValue;

                // This flag is read from the registry under RelatedTabs and LazyLoading, the same
                // place SaveUserSettings writes it, not from user settings.
                this.mesaApiUI.RegistryGetKeyValue("RelatedTabs", "LazyLoading", ref strValue);
                this.chkDelayRelatedTabs.Checked = MesaUtilsBase.ParseBoolean(strValue, true);
            }
		}

		/// <summary>
		/// Hands the text box path and the assembly directory to ServerConfig. The path is only
		/// persisted from here, on OK.
		/// </summary>
		private void SaveLoggingDistribution()
		{
            string assemblyDir = MesaUtilsBase.GetAssemblyDirectory();
            ServerConfig.UpdateExceptionLogPath(assemblyDir, txtErrorLogFileLocation.Text);
		}

		/// <summary>
		/// Mirror of SaveLoggingDistribution, resolved against the same assembly directory.
		/// </summary>
		private void LoadLoggingDistribution()
		{
            string assemblyDir = MesaUtilsBase.GetAssemblyDirectory();
            this.txtErrorLogFileLocation.Text = ServerConfig.GetExceptionLogPath(assemblyDir);
		}

		/// <summary>
		/// The designer sets CheckFileExists to false, so a log file that does not exist yet can be
		/// chosen. Cancelling leaves the text box unchanged.
		/// </summary>
		private void btnChangeErrorLogFileLocation_Click(object sender, System.EventArgs e)
		{
			try
			{
				openFileDialog1.DefaultExt = "log";
				openFileDialog1.Filter = "Log File (*.log)|*.log";
				openFileDialog1.Title = "Select the Torlaro Error Log File";
				openFileDialog1.FileName = this.txtErrorLogFileLocation.Text;
				

				if (openFileDialog1.ShowDialog() == DialogResult.OK)
				{
					this.txtErrorLogFileLocation.Text = openFileDialog1.FileName;
				}
			}
			catch (Exception ex)
			{
				AddinExceptionHandler.HandleException(ex, true, Guid.Empty, "ConfigurationForm" + " " + "btnChangeErrorLogFileLocation_Click");
			}
		}

        private XmlElement GetChildNode(XmlElement node, string name)
        {
            XmlElement child = null;

            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                child = node.ChildNodes[i] as XmlElement;

                if (child != null && child.Name == name)
                {
                    break;
                }

                child = null;
            }

            return child;
        }

		/// <summary>
		/// A null API object counts as not logged in. The ClientSettings tab is never touched, so
		/// it stays enabled. The keys must match those set on the tabs in InitializeComponent.
		/// </summary>
		private void EnableTabs()
		{
			bool bEnable = mesaApiUI != null ? mesaApiUI.LoggedIn : false;
			//enable user settings tab only if logged in 
			this.ultraTabSettings.Tabs["UserSettings"].Enabled = bEnable;
			//enable performance properties
			this.ultraTabSettings.Tabs["Performance"].Enabled = bEnable;

			//enable customization properties
			this.ultraTabSettings.Tabs["Customization"].Enabled = bEnable;
		}

		private void ultraToolbarsManager1_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
		{
			string key = e.Tool.Key.ToLower();

			switch (key)
			{
				case "mnuaddserver":
					this.ultraGridServer.Rows.TemplateAddRow.Activate();
					this.ultraGridServer.ActiveCell = this.ultraGridServer.Rows.TemplateAddRow.Cells["Friendly Name"];
					this.ultraGridServer.PerformAction(Infragistics.Win.UltraWinGrid.UltraGridAction.EnterEditMode);
					break;

				case "mnudeleteserver":
					this.ultraGridServer.DeleteSelectedRows(true);
					break;
			}
		}

		/// <summary>
		/// Setting the sort indicator to Descending and then Ascending forces the grid to sort
		/// again by friendly name after a row edit, so the edited row moves into place.
		/// </summary>
		private void ultraGridServer_AfterRowUpdate(object sender, Infragistics.Win.UltraWinGrid.RowEventArgs e)
		{
			this.ultraGridServer.DisplayLayout.Bands[0].Columns["Friendly Name"].SortIndicator = Infragistics.Win.UltraWinGrid.SortIndicator.Descending;
			this.ultraGridServer.DisplayLayout.Bands[0].Columns["Friendly Name"].SortIndicator = Infragistics.Win.UltraWinGrid.SortIndicator.Ascending;
		}

		/// <summary>
		/// Hiding the column keeps its values in the rows; SaveServers ignores them while the box
		/// is unchecked.
		/// </summary>
		private void ultraChkSpecifyPort_CheckedChanged(object sender, System.EventArgs e)
		{
			this.ultraGridServer.DisplayLayout.Bands[0].Columns["Port"].Hidden = !this.ultraChkSpecifyPort.Checked;
		}

		/// <summary>
		/// New rows start with port 80, which SaveServers treats as no explicit port, and a default
		/// instance name.
		/// </summary>
		private void ultraGridServer_AfterRowInsert(object sender, Infragistics.Win.UltraWinGrid.RowEventArgs e)
		{
            e.Row.Cells["Port"].Value = 80;
            e.Row.Cells["Instance Name"].Value = "Torlaro";
		}

		/// <summary>
		/// Shown with this form as owner; the dialogs below are shown without an owner.
		/// </summary>
		private void ultraBtnDefaultValues_Click(object sender, System.EventArgs e)
		{
            DefaultValueCustomization frm = new DefaultValueCustomization(mesaApiUI);
            frm.ShowDialog(this);
		}

		private void OnEmailNotifications(object sender, System.EventArgs e)
		{
			NotificationsForm notification = new NotificationsForm(mesaApiUI);
			notification.ShowDialog();
		}

		private void btnRollOver_Click(object sender, System.EventArgs e)
		{
            // Init is called before ShowDialog so the rollover dialog is prepared before it
            // appears.
            Form_RollOverOptions2 rolloverOptions = new Form_RollOverOptions2(mesaApiUI);
            rolloverOptions.Init();
            rolloverOptions.ShowDialog();
		}

        /// <summary>
        /// Builds the reminder sound list: "(None)" with an empty value, the bundled reminder file
        /// when it exists in the assembly folder, then every .wav in the system media folder's top
        /// level. Item values are lowercased, and so is the current path from GetReminderSoundPath,
        /// so the selection matches regardless of letter case. BeginUpdate and EndUpdate group the
        /// changes into one repaint.
        /// </summary>
        private void FillSoundDropDown()
        {
            this.ultraCboReminderSound.BeginUpdate();
            this.ultraCboReminderSound.Items.Clear();
            this.ultraCboReminderSound.Items.Add(string.Empty, "(None)");

            string defaultFile = MesaUtilsBase.GetAssemblyDirectory("CBReminder.wav");

            if (File.Exists(defaultFile))
            {
                this.ultraCboReminderSound.Items.Add(defaultFile.ToLower(), Path.GetFileName(defaultFile));
            }

            // Built from the SystemRoot environment variable; Directory.Exists below decides
            // whether that folder is scanned at all.
            string soundDir = string.Format(@"{0}\media", Environment.GetEnvironmentVariable("SystemRoot"));

            if (Directory.Exists(soundDir))
            {
                string[] wavFiles = Directory.GetFiles(soundDir, "*.wav", SearchOption.TopDirectoryOnly);

                if (wavFiles != null && wavFiles.Length > 0)
                {
                    for (int i = 0; i < wavFiles.Length; i++)
                    {
                        defaultFile = wavFiles[i];

                        if (File.Exists(defaultFile))
                        {
                            this.ultraCboReminderSound.Items.Add(defaultFile.ToLower(), Path.GetFileName(defaultFile));
                        }
                    }
                }
            }

            this.ultraCboReminderSound.Value = MesaUtils.GetReminderSoundPath().ToLower();
            this.ultraCboReminderSound.EndUpdate();
        }

        /// <summary>
        /// The Play button is enabled only when the selected value names an existing file, so
        /// "(None)" with its empty value disables it.
        /// </summary>
        private void EnablePlaySound()
        {
            string soundFile = MesaUtilsBase.ParseString(ultraCboReminderSound.Value);
            this.ultraBtnPlayReminder.Enabled = File.Exists(soundFile);
        }

        /// <summary>
        /// Opens a fresh dialog each time, starting at the current selection. A chosen file is
        /// accepted only if it ends in .wav in any letter case, and it is lowercased to match the
        /// list's values. Setting Value raises ValueChanged, which updates the Play button.
        /// </summary>
        private void BrowseReminderSound()
        {
            OpenFileDialog open = new OpenFileDialog();
            open.Filter = "Sounds (*.wav)|*.wav";
            open.CheckPathExists = true;
            open.CheckFileExists = true;
            open.Multiselect = false;
            open.FileName = MesaUtilsBase.ParseString(ultraCboReminderSound.Value);

            if (open.ShowDialog() == DialogResult.OK && open.FileName.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
            {
                ultraCboReminderSound.Value = open.FileName.ToLower();
            }
        }

        /// <summary>
        /// The Enabled test stops re-entry while a sound plays. The button is disabled for the
        /// length of the call and turned back on in finally, even if playback throws.
        /// </summary>
        private void PlaySound()
        {
            if (this.ultraBtnPlayReminder.Enabled)
            {
                this.ultraBtnPlayReminder.Enabled = false;

                try
                {
                    string sound = MesaUtilsBase.ParseString(this.ultraCboReminderSound.Value);

                    if (File.Exists(sound))
                    {
                        MesaUtils.PlaySoundFile(sound);
                    }
                }
                finally
                {
                    this.ultraBtnPlayReminder.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Writes three values under the current user's AppEvents key: the scheme's application
        /// name, the reminder event's current sound path, and the event's display label.
        /// Registry.SetValue creates any missing keys.
        /// </summary>
        private void SaveReminderSound()
        {
            // http://support.microsoft.com/default.aspx?scid=kb;en-us;Q151312&sd=tech

            // which sound?
            string name = "HKEY_CURRENT_USER\\AppEvents\\Schemes\\Apps\\Torlaro";
            Microsoft.Win32.Registry.SetValue(name, string.Empty, "Torlaro");

            name = "HKEY_CURRENT_USER\\AppEvents\\Schemes\\Apps\\Torlaro\\CBReminder\\.Current";
            string path = MesaUtilsBase.ParseString(this.ultraCboReminderSound.Value);
            // When "(None)" is selected this writes an empty string as the current sound.
            Microsoft.Win32.Registry.SetValue(name, string.Empty, path);

            // sound description
            name = "HKEY_CURRENT_USER\\AppEvents\\EventLabels\\CBReminder";
            Microsoft.Win32.Registry.SetValue(name, string.Empty, "New Reminder");
        }

        private void ultraBtnBrowseReminder_Click(object sender, EventArgs e)
        {
            this.BrowseReminderSound();
        }

        private void ultraBtnPlayReminder_Click(object sender, EventArgs e)
        {
            this.PlaySound();
        }

        /// <summary>
        /// Keeps the Play button in step with every change of selection, including those made by
        /// Browse.
        /// </summary>
        private void ultraCboReminderSound_ValueChanged(object sender, EventArgs e)
        {
            this.EnablePlaySound();
        }

		private void btnCalendarOptions_Click(object sender, EventArgs e)
		{
			CalendarOptionsForm form = new CalendarOptionsForm(mesaApiUI);
			form.ShowDialog();
		}

        /// <summary>
        /// If no row is selected, the active row is selected first. With one row, the prompt names
        /// its friendly name, falls back to its machine name, then to a generic phrase. With
        /// several rows, it gives the count; for example, 3 rows ask to remove "the 3 servers".
        /// Nothing is deleted unless the user answers Yes.
        /// </summary>
        private void OnDeleteServerInfo(object sender, EventArgs e)
        {
            if (this.ultraGridServer.Selected.Rows.Count <= 0)
            {
                if (this.ultraGridServer.ActiveRow != null)
                {
                    this.ultraGridServer.ActiveRow.Selected = true;
                }
            }

            if (this.ultraGridServer.Selected.Rows.Count > 0)
            {
                string friendlyName = null;

                if (this.ultraGridServer.Selected.Rows.Count == 1)
                {
                    friendlyName = this.ultraGridServer.Selected.Rows[0].Cells["Friendly Name"].Text;

                    if (string.IsNullOrEmpty(friendlyName))
                    {
                        friendlyName = this.ultraGridServer.Selected.Rows[0].Cells["Machine Name"].Text;
                    }

                    if (string.IsNullOrEmpty(friendlyName))
                    {
                        friendlyName = "this server";
                    }
                }

                string msg = null;

                if (!string.IsNullOrEmpty(friendlyName))
                {
                    msg = string.Format("Are you sure you want to remove {0}?", friendlyName);
                }
                else
                {
                    msg = string.Format("Are you sure you want to remove the {0:N0} servers?", this.ultraGridServer.Selected.Rows.Count);
                }

                DialogResult result = MesaUtils.ShowMsgBoxQuestionYesNo(msg);

                if (result == DialogResult.Yes)
                {
                    // Deletes from the last selected row to the first, because each deletion
                    // shrinks Selected.Rows and a forward loop would skip rows.
                    for (int i = this.ultraGridServer.Selected.Rows.Count - 1; i >= 0; i--)
                    {
                        this.ultraGridServer.Selected.Rows[i].Delete(false);
                    }

                    this.UpdateNewRemoveButtons();
                }
            }
        }

        /// <summary>
        /// New is enabled except while the active row is the template add-row. Remove needs an
        /// active row that is not the add-row, in a grid that has rows.
        /// </summary>
        private void UpdateNewRemoveButtons()
        {
            this.btnNewServer.Enabled = true;

            if (this.ultraGridServer.ActiveRow == null)
            {
                this.btnRemoveServer.Enabled = false;
            }
            else
            {
                this.btnRemoveServer.Enabled = true;

                if (this.ultraGridServer.Rows.Count == 0)
                {
                    this.btnRemoveServer.Enabled = false;
                }

                if (this.ultraGridServer.ActiveRow != null && this.ultraGridServer.ActiveRow.IsAddRow)
                {
                    this.btnRemoveServer.Enabled = false;
                    this.btnNewServer.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Adds a new row through the first band. The null checks guard against a grid without
        /// bands.
        /// </summary>
        private void OnNewServerInfo(object sender, EventArgs e)
        {
            if (this.ultraGridServer != null && this.ultraGridServer.DisplayLayout.Bands[0] != null)
            {
                this.ultraGridServer.DisplayLayout.Bands[0].AddNew();
            }
        }
        
        /// <summary>
        /// Turns off the grid's own delete prompt, since OnDeleteServerInfo asks its own question
        /// first.
        /// </summary>
        private void OnBeforeRowsDeleted(object sender, Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventArgs e)
        {
            e.DisplayPromptMsg = false;
        }

        /// <summary>
        /// Re-checks the buttons whenever the active row changes, including moves onto the add-row.
        /// </summary>
        private void onAfterRowActive(object sender, EventArgs e)
        {
            this.UpdateNewRemoveButtons();
        }

        /// <summary>
        /// Re-enables New when focus leaves the grid, since being on the add-row may have disabled
        /// it.
        /// </summary>
        private void onGridLeave(object sender, EventArgs e)
        {
            this.btnNewServer.Enabled = true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the data source, tooltip manager and toolbars manager created in
            // InitializeComponent, so disposing it releases them with the form.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo toolTipInfo1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Add New Server", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo toolTipInfo2 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Remove Server", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo toolTipInfo3 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Play Sound", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.UltraWinToolTip.UltraToolTipInfo toolTipInfo4 = new Infragistics.Win.UltraWinToolTip.UltraToolTipInfo("Choose the sound you would like to play when a reminder pops up", Infragistics.Win.ToolTipImage.Default, null, Infragistics.Win.DefaultableBoolean.Default);
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Friendly Name", -1, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Machine Name");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Instance Name");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Port");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("User Name");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Password");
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
			Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance36 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance37 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance38 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance39 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance40 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance41 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance42 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance43 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab3 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			Infragistics.Win.UltraWinTabControl.UltraTab ultraTab4 = new Infragistics.Win.UltraWinTabControl.UltraTab();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationForm));
			Infragistics.Win.Appearance appearance44 = new Infragistics.Win.Appearance();
			Infragistics.Win.Appearance appearance45 = new Infragistics.Win.Appearance();
			this.ultraTabPageControl4 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.btnNewServer = new Infragistics.Win.Misc.UltraButton();
			this.btnRemoveServer = new Infragistics.Win.Misc.UltraButton();
			this.ultraLabel11 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraBtnPlayReminder = new Infragistics.Win.Misc.UltraButton();
			this.ultraCboReminderSound = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.ultraLabel28 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraBtnBrowseReminder = new Infragistics.Win.Misc.UltraButton();
			this.ultraLabel21 = new Infragistics.Win.Misc.UltraLabel();
			this.btnChangeErrorLogFileLocation = new Infragistics.Win.Misc.UltraButton();
			this.txtErrorLogFileLocation = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.ultraLabel4 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraCheckAllowMultipleInstance = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.ultrachkSavePassword = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.ultraChkSpecifyPort = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.ultraChkConnectAutomaticallyToLastServer = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.ultraGridServer = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.ultraDataSource1 = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
			this.ultraTabPageControl5 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.chkAutoScheduleFor = new System.Windows.Forms.CheckBox();
			this.chkEmailHistory = new System.Windows.Forms.CheckBox();
			this.chkHideCountryCode = new System.Windows.Forms.CheckBox();
			this.ultraCboCountry = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
			this.ultraMailSignature = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.ultraLabel6 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraTxtSMTPName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.ultraTxtSMTPFrom = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.ultraLabel9 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel10 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel15 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraColorPickerPersonalColor = new Infragistics.Win.UltraWinEditors.UltraColorPicker();
			this.ultraLabel12 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.chkDelayRelatedTabs = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.chkAvoidAlerts = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.ultraLabel8 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel17 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.ultraLabel31 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraButtonCalendarPrefix = new Infragistics.Win.Misc.UltraButton();
			this.ultraLabel29 = new Infragistics.Win.Misc.UltraLabel();
			this.pictureBox6 = new System.Windows.Forms.PictureBox();
			this.ultraLabel30 = new Infragistics.Win.Misc.UltraLabel();
			this.btnRollOver = new Infragistics.Win.Misc.UltraButton();
			this.ultraLabel25 = new Infragistics.Win.Misc.UltraLabel();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.ultraLabel26 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel27 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraBtnNotification = new Infragistics.Win.Misc.UltraButton();
			this.ultraBtnDefaultValues = new Infragistics.Win.Misc.UltraButton();
			this.ultraLabel14 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel5 = new Infragistics.Win.Misc.UltraLabel();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.ultraLabel13 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel7 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
			this.ultrabtnCancel = new Infragistics.Win.Misc.UltraButton();
			this.ultrabtnOK = new Infragistics.Win.Misc.UltraButton();
			this.ultraTabSettings = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			this.ultraTabSharedControlsPage2 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.ConfigurationForm_Fill_Panel = new System.Windows.Forms.Panel();
			this.ultraButton1 = new Infragistics.Win.Misc.UltraButton();
			this.ultraButton2 = new Infragistics.Win.Misc.UltraButton();
			this.ultraLabel18 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel19 = new Infragistics.Win.Misc.UltraLabel();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.ultraLabel20 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel22 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel23 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel24 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraToolTipManager1 = new Infragistics.Win.UltraWinToolTip.UltraToolTipManager(this.components);
			this._ConfigurationForm_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._ConfigurationForm_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._ConfigurationForm_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._ConfigurationForm_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this.ultraToolbarsManager1 = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
			this.ultraTabPageControl4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraCboReminderSound)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtErrorLogFileLocation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraGridServer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraDataSource1)).BeginInit();
			this.ultraTabPageControl5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraCboCountry)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
			this.ultraGroupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraMailSignature)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraTxtSMTPName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraTxtSMTPFrom)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraColorPickerPersonalColor)).BeginInit();
			this.ultraTabPageControl1.SuspendLayout();
			this.ultraTabPageControl2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraTabSettings)).BeginInit();
			this.ultraTabSettings.SuspendLayout();
			this.ConfigurationForm_Fill_Panel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).BeginInit();
			this.SuspendLayout();
			// 
			// ultraTabPageControl4
			// 
			this.ultraTabPageControl4.Controls.Add(this.btnNewServer);
			this.ultraTabPageControl4.Controls.Add(this.btnRemoveServer);
			this.ultraTabPageControl4.Controls.Add(this.ultraLabel11);
			this.ultraTabPageControl4.Controls.Add(this.ultraBtnPlayReminder);
			this.ultraTabPageControl4.Controls.Add(this.ultraCboReminderSound);
			this.ultraTabPageControl4.Controls.Add(this.ultraLabel28);
			this.ultraTabPageControl4.Controls.Add(this.ultraBtnBrowseReminder);
			this.ultraTabPageControl4.Controls.Add(this.ultraLabel21);
			this.ultraTabPageControl4.Controls.Add(this.btnChangeErrorLogFileLocation);
			this.ultraTabPageControl4.Controls.Add(this.txtErrorLogFileLocation);
			this.ultraTabPageControl4.Controls.Add(this.ultraLabel4);
			this.ultraTabPageControl4.Controls.Add(this.ultraCheckAllowMultipleInstance);
			this.ultraTabPageControl4.Controls.Add(this.ultrachkSavePassword);
			this.ultraTabPageControl4.Controls.Add(this.ultraChkSpecifyPort);
			this.ultraTabPageControl4.Controls.Add(this.ultraChkConnectAutomaticallyToLastServer);
			this.ultraTabPageControl4.Controls.Add(this.ultraGridServer);
			this.ultraTabPageControl4.Location = new System.Drawing.Point(1, 23);
			this.ultraTabPageControl4.Name = "ultraTabPageControl4";
			this.ultraTabPageControl4.Size = new System.Drawing.Size(494, 406);
			// 
			// btnNewServer
			// 
			appearance1.Image = global::MesaUI.Properties.Resources.CreateNew;
			this.btnNewServer.Appearance = appearance1;
			this.btnNewServer.Location = new System.Drawing.Point(422, 63);
			this.btnNewServer.Name = "btnNewServer";
			this.btnNewServer.Size = new System.Drawing.Size(25, 23);
			this.btnNewServer.TabIndex = 15;
			toolTipInfo1.ToolTipText = "Add New Server";
			this.ultraToolTipManager1.SetUltraToolTip(this.btnNewServer, toolTipInfo1);
            this.btnNewServer.Click += new System.EventHandler(this.OnNewServerInfo);
			// 
			// btnRemoveServer
			// 
			appearance2.Image = global::MesaUI.Properties.Resources.Delete;
			this.btnRemoveServer.Appearance = appearance2;
			this.btnRemoveServer.Location = new System.Drawing.Point(454, 63);
			this.btnRemoveServer.Name = "btnRemoveServer";
			this.btnRemoveServer.Size = new System.Drawing.Size(25, 23);
			this.btnRemoveServer.TabIndex = 14;
			toolTipInfo2.ToolTipText = "Remove Server";
			this.ultraToolTipManager1.SetUltraToolTip(this.btnRemoveServer, toolTipInfo2);
            this.btnRemoveServer.Click += new System.EventHandler(this.OnDeleteServerInfo);
			// 
			// ultraLabel11
			// 
			appearance3.BackColor = System.Drawing.Color.Transparent;
			appearance3.TextHAlignAsString = "Left";
			appearance3.TextVAlignAsString = "Middle";
			this.ultraLabel11.Appearance = appearance3;
			this.ultraLabel11.Location = new System.Drawing.Point(15, 65);
			this.ultraLabel11.Name = "ultraLabel11";
			this.ultraLabel11.Size = new System.Drawing.Size(135, 21);
			this.ultraLabel11.TabIndex = 13;
			this.ultraLabel11.Text = "Torlaro server(s) info:";
			// 
			// ultraBtnPlayReminder
			// 
			appearance4.Image = global::MesaUI.Properties.Resources.Sound;
			appearance4.TextHAlignAsString = "Center";
			appearance4.TextVAlignAsString = "Middle";
			this.ultraBtnPlayReminder.Appearance = appearance4;
			this.ultraBtnPlayReminder.Font = new System.Drawing.Font("Arial", 9.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ultraBtnPlayReminder.ImageTransparentColor = System.Drawing.Color.White;
			this.ultraBtnPlayReminder.Location = new System.Drawing.Point(375, 314);
			this.ultraBtnPlayReminder.Name = "ultraBtnPlayReminder";
			this.ultraBtnPlayReminder.Size = new System.Drawing.Size(23, 23);
			this.ultraBtnPlayReminder.TabIndex = 8;
			this.ultraBtnPlayReminder.TabStop = false;
			toolTipInfo3.ToolTipText = "Play Sound";
			this.ultraToolTipManager1.SetUltraToolTip(this.ultraBtnPlayReminder, toolTipInfo3);
			this.ultraBtnPlayReminder.Click += new System.EventHandler(this.ultraBtnPlayReminder_Click);
			// 
			// ultraCboReminderSound
			// 
			this.ultraCboReminderSound.Location = new System.Drawing.Point(119, 316);
			this.ultraCboReminderSound.Name = "ultraCboReminderSound";
			this.ultraCboReminderSound.Size = new System.Drawing.Size(250, 21);
			this.ultraCboReminderSound.TabIndex = 7;
			this.ultraCboReminderSound.Text = " ";
			toolTipInfo4.ToolTipText = "Choose the sound you would like to play when a reminder pops up";
			this.ultraToolTipManager1.SetUltraToolTip(this.ultraCboReminderSound, toolTipInfo4);
			this.ultraCboReminderSound.ValueChanged += new System.EventHandler(this.ultraCboReminderSound_ValueChanged);
			// 
			// ultraLabel28
			// 
			appearance5.BackColor = System.Drawing.Color.Transparent;
			appearance5.TextHAlignAsString = "Left";
			appearance5.TextVAlignAsString = "Middle";
			this.ultraLabel28.Appearance = appearance5;
			this.ultraLabel28.Location = new System.Drawing.Point(15, 316);
			this.ultraLabel28.Name = "ultraLabel28";
			this.ultraLabel28.Size = new System.Drawing.Size(94, 21);
			this.ultraLabel28.TabIndex = 6;
			this.ultraLabel28.Text = "Reminder sound:";
			// 
			// ultraBtnBrowseReminder
			// 
			this.ultraBtnBrowseReminder.Location = new System.Drawing.Point(404, 314);
			this.ultraBtnBrowseReminder.Name = "ultraBtnBrowseReminder";
			this.ultraBtnBrowseReminder.Size = new System.Drawing.Size(75, 23);
			this.ultraBtnBrowseReminder.TabIndex = 9;
			this.ultraBtnBrowseReminder.Text = "Browse...";
			this.ultraBtnBrowseReminder.Click += new System.EventHandler(this.ultraBtnBrowseReminder_Click);
			// 
			// ultraLabel21
			// 
			appearance6.BackColor = System.Drawing.Color.Transparent;
			appearance6.TextHAlignAsString = "Left";
			appearance6.TextVAlignAsString = "Middle";
			this.ultraLabel21.Appearance = appearance6;
			this.ultraLabel21.Location = new System.Drawing.Point(15, 343);
			this.ultraLabel21.Name = "ultraLabel21";
			this.ultraLabel21.Size = new System.Drawing.Size(94, 21);
			this.ultraLabel21.TabIndex = 10;
			this.ultraLabel21.Text = "Log file location:";
			// 
			// btnChangeErrorLogFileLocation
			// 
			this.btnChangeErrorLogFileLocation.Location = new System.Drawing.Point(404, 341);
			this.btnChangeErrorLogFileLocation.Name = "btnChangeErrorLogFileLocation";
			this.btnChangeErrorLogFileLocation.Size = new System.Drawing.Size(75, 23);
			this.btnChangeErrorLogFileLocation.TabIndex = 12;
			this.btnChangeErrorLogFileLocation.Text = "Change...";
			this.btnChangeErrorLogFileLocation.Click += new System.EventHandler(this.btnChangeErrorLogFileLocation_Click);
			// 
			// txtErrorLogFileLocation
			// 
			this.txtErrorLogFileLocation.Location = new System.Drawing.Point(119, 343);
			this.txtErrorLogFileLocation.Name = "txtErrorLogFileLocation";
			this.txtErrorLogFileLocation.Size = new System.Drawing.Size(279, 21);
			this.txtErrorLogFileLocation.TabIndex = 11;
			// 
			// ultraLabel4
			// 
			appearance7.BackColor = System.Drawing.Color.Transparent;
			appearance7.TextHAlignAsString = "Left";
			appearance7.TextVAlignAsString = "Middle";
			this.ultraLabel4.Appearance = appearance7;
			this.ultraLabel4.Location = new System.Drawing.Point(16, 13);
			this.ultraLabel4.Name = "ultraLabel4";
			this.ultraLabel4.Size = new System.Drawing.Size(465, 37);
			this.ultraLabel4.TabIndex = 0;
			this.ultraLabel4.Text = "Here you can enter Torlaro servers to connect to. You can then select any of t" +
				"hese servers from the login prompt.";
			// 
			// ultraCheckAllowMultipleInstance
			// 
			this.ultraCheckAllowMultipleInstance.BackColor = System.Drawing.Color.Transparent;
			this.ultraCheckAllowMultipleInstance.BackColorInternal = System.Drawing.Color.Transparent;
			this.ultraCheckAllowMultipleInstance.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Flat;
			this.ultraCheckAllowMultipleInstance.Location = new System.Drawing.Point(16, 276);
			this.ultraCheckAllowMultipleInstance.Name = "ultraCheckAllowMultipleInstance";
			this.ultraCheckAllowMultipleInstance.Size = new System.Drawing.Size(165, 24);
			this.ultraCheckAllowMultipleInstance.TabIndex = 5;
			this.ultraCheckAllowMultipleInstance.Text = "Allow concurrent instances";
			// 
			// ultrachkSavePassword
			// 
			this.ultrachkSavePassword.BackColor = System.Drawing.Color.Transparent;
			this.ultrachkSavePassword.BackColorInternal = System.Drawing.Color.Transparent;
			this.ultrachkSavePassword.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Flat;
			this.ultrachkSavePassword.Location = new System.Drawing.Point(16, 254);
			this.ultrachkSavePassword.Name = "ultrachkSavePassword";
			this.ultrachkSavePassword.Size = new System.Drawing.Size(102, 20);
			this.ultrachkSavePassword.TabIndex = 4;
			this.ultrachkSavePassword.Text = "Save password";
			// 
			// ultraChkSpecifyPort
			// 
			this.ultraChkSpecifyPort.BackColor = System.Drawing.Color.Transparent;
			this.ultraChkSpecifyPort.BackColorInternal = System.Drawing.Color.Transparent;
			this.ultraChkSpecifyPort.Location = new System.Drawing.Point(384, 220);
			this.ultraChkSpecifyPort.Name = "ultraChkSpecifyPort";
			this.ultraChkSpecifyPort.Size = new System.Drawing.Size(95, 20);
			this.ultraChkSpecifyPort.TabIndex = 1;
			this.ultraChkSpecifyPort.Text = "Specify ports";
			this.ultraChkSpecifyPort.CheckedChanged += new System.EventHandler(this.ultraChkSpecifyPort_CheckedChanged);
			// 
			// ultraChkConnectAutomaticallyToLastServer
			// 
			this.ultraChkConnectAutomaticallyToLastServer.BackColor = System.Drawing.Color.Transparent;
			this.ultraChkConnectAutomaticallyToLastServer.BackColorInternal = System.Drawing.Color.Transparent;
			this.ultraChkConnectAutomaticallyToLastServer.Location = new System.Drawing.Point(16, 230);
			this.ultraChkConnectAutomaticallyToLastServer.Name = "ultraChkConnectAutomaticallyToLastServer";
			this.ultraChkConnectAutomaticallyToLastServer.Size = new System.Drawing.Size(134, 20);
			this.ultraChkConnectAutomaticallyToLastServer.TabIndex = 3;
			this.ultraChkConnectAutomaticallyToLastServer.Text = "Connect automatically";
			// 
			// ultraGridServer
			// 
			this.ultraGridServer.DataSource = this.ultraDataSource1;
			appearance8.BackColor = System.Drawing.SystemColors.Window;
			appearance8.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(150)))), ((int)(((byte)(223)))));
			this.ultraGridServer.DisplayLayout.Appearance = appearance8;
			this.ultraGridServer.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
			appearance9.TextHAlignAsString = "Left";
			ultraGridColumn1.AutoSizeMinWidth = 146;
			ultraGridColumn1.Header.Appearance = appearance9;
			ultraGridColumn1.Header.Caption = "Display Name";
			ultraGridColumn1.Header.VisiblePosition = 0;
			ultraGridColumn1.Width = 178;
			appearance10.TextHAlignAsString = "Left";
			ultraGridColumn2.AutoSizeMinWidth = 166;
			ultraGridColumn2.Header.Appearance = appearance10;
			ultraGridColumn2.Header.Caption = "URL / IP Address";
			ultraGridColumn2.Header.VisiblePosition = 1;
			ultraGridColumn2.Width = 264;
			appearance11.TextHAlignAsString = "Left";
			ultraGridColumn3.AutoSizeMinWidth = 106;
			ultraGridColumn3.Header.Appearance = appearance11;
			ultraGridColumn3.Header.Caption = "IIS Virtual Directory";
			ultraGridColumn3.Header.VisiblePosition = 2;
			ultraGridColumn3.Hidden = true;
			ultraGridColumn3.Width = 145;
			ultraGridColumn4.Header.VisiblePosition = 5;
			ultraGridColumn4.Hidden = true;
			ultraGridColumn4.Width = 80;
			ultraGridColumn5.Header.VisiblePosition = 3;
			ultraGridColumn5.Hidden = true;
			ultraGridColumn5.Width = 106;
			ultraGridColumn6.Header.VisiblePosition = 4;
			ultraGridColumn6.Hidden = true;
			ultraGridColumn6.Width = 118;
			ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4,
            ultraGridColumn5,
            ultraGridColumn6});
			this.ultraGridServer.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
			this.ultraGridServer.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ultraGridServer.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
			appearance12.BackColor = System.Drawing.SystemColors.ActiveBorder;
			appearance12.BackColor2 = System.Drawing.SystemColors.ControlDark;
			appearance12.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
			appearance12.BorderColor = System.Drawing.SystemColors.Window;
			this.ultraGridServer.DisplayLayout.GroupByBox.Appearance = appearance12;
			appearance13.ForeColor = System.Drawing.SystemColors.GrayText;
			this.ultraGridServer.DisplayLayout.GroupByBox.BandLabelAppearance = appearance13;
			this.ultraGridServer.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
			appearance14.BackColor = System.Drawing.SystemColors.ControlLightLight;
			appearance14.BackColor2 = System.Drawing.SystemColors.Control;
			appearance14.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
			appearance14.ForeColor = System.Drawing.SystemColors.GrayText;
			this.ultraGridServer.DisplayLayout.GroupByBox.PromptAppearance = appearance14;
			this.ultraGridServer.DisplayLayout.MaxColScrollRegions = 1;
			this.ultraGridServer.DisplayLayout.MaxRowScrollRegions = 1;
			appearance15.BackColor = System.Drawing.SystemColors.Window;
			appearance15.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ultraGridServer.DisplayLayout.Override.ActiveCellAppearance = appearance15;
			appearance16.BackColor = System.Drawing.SystemColors.Highlight;
			appearance16.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.ultraGridServer.DisplayLayout.Override.ActiveRowAppearance = appearance16;
			this.ultraGridServer.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.TemplateOnBottom;
			this.ultraGridServer.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.True;
			this.ultraGridServer.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
			this.ultraGridServer.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
			appearance17.BackColor = System.Drawing.SystemColors.Window;
			this.ultraGridServer.DisplayLayout.Override.CardAreaAppearance = appearance17;
			appearance18.BorderColor = System.Drawing.Color.Silver;
			appearance18.TextTrimming = Infragistics.Win.TextTrimming.EllipsisWord;
			this.ultraGridServer.DisplayLayout.Override.CellAppearance = appearance18;
			this.ultraGridServer.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
			this.ultraGridServer.DisplayLayout.Override.CellPadding = 0;
			appearance19.BackColor = System.Drawing.SystemColors.Control;
			appearance19.BackColor2 = System.Drawing.SystemColors.ControlDark;
			appearance19.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
			appearance19.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
			appearance19.BorderColor = System.Drawing.SystemColors.Window;
			this.ultraGridServer.DisplayLayout.Override.GroupByRowAppearance = appearance19;
			appearance20.TextHAlignAsString = "Left";
			this.ultraGridServer.DisplayLayout.Override.HeaderAppearance = appearance20;
			this.ultraGridServer.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortMulti;
			this.ultraGridServer.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
			appearance21.BackColor = System.Drawing.SystemColors.Window;
			appearance21.BorderColor = System.Drawing.Color.Silver;
			this.ultraGridServer.DisplayLayout.Override.RowAppearance = appearance21;
			this.ultraGridServer.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.True;
			this.ultraGridServer.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
			appearance22.BackColor = System.Drawing.SystemColors.ControlLight;
			this.ultraGridServer.DisplayLayout.Override.TemplateAddRowAppearance = appearance22;
			this.ultraGridServer.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
			this.ultraGridServer.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			this.ultraGridServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ultraGridServer.Location = new System.Drawing.Point(16, 92);
			this.ultraGridServer.Name = "ultraGridServer";
			this.ultraGridServer.Size = new System.Drawing.Size(463, 122);
			this.ultraGridServer.TabIndex = 2;
			this.ultraGridServer.Text = "ultraGrid1";
			this.ultraGridServer.BeforeRowsDeleted += new Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventHandler(this.OnBeforeRowsDeleted);
			this.ultraGridServer.Leave += new System.EventHandler(this.onGridLeave);
			this.ultraGridServer.AfterRowUpdate += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.ultraGridServer_AfterRowUpdate);
			this.ultraGridServer.AfterRowInsert += new Infragistics.Win.UltraWinGrid.RowEventHandler(this.ultraGridServer_AfterRowInsert);
			this.ultraGridServer.AfterRowActivate += new System.EventHandler(this.onAfterRowActive);
			// 
			// ultraDataSource1
			// 
			this.ultraDataSource1.Band.Columns.AddRange(new object[] {
            new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Friendly Name"),
            new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Machine Name"),
            new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Instance Name"),
            new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Port"),
            new Infragistics.Win.UltraWinDataSource.UltraDataColumn("User Name"),
            new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Password")});
			// 
			// ultraTabPageControl5
			// 
			this.ultraTabPageControl5.Controls.Add(this.chkAutoScheduleFor);
			this.ultraTabPageControl5.Controls.Add(this.chkEmailHistory);
			this.ultraTabPageControl5.Controls.Add(this.chkHideCountryCode);
			this.ultraTabPageControl5.Controls.Add(this.ultraCboCountry);
			this.ultraTabPageControl5.Controls.Add(this.ultraGroupBox1);
			this.ultraTabPageControl5.Controls.Add(this.ultraLabel15);
			this.ultraTabPageControl5.Controls.Add(this.ultraColorPickerPersonalColor);
			this.ultraTabPageControl5.Controls.Add(this.ultraLabel12);
			this.ultraTabPageControl5.Location = new System.Drawing.Point(-10000, -10000);
			this.ultraTabPageControl5.Name = "ultraTabPageControl5";
			this.ultraTabPageControl5.Size = new System.Drawing.Size(494, 406);
			// 
			// chkAutoScheduleFor
			// 
			this.chkAutoScheduleFor.AutoSize = true;
			this.chkAutoScheduleFor.BackColor = System.Drawing.Color.Transparent;
			this.chkAutoScheduleFor.Location = new System.Drawing.Point(13, 132);
			this.chkAutoScheduleFor.Name = "chkAutoScheduleFor";
			this.chkAutoScheduleFor.Size = new System.Drawing.Size(208, 17);
			this.chkAutoScheduleFor.TabIndex = 6;
			this.chkAutoScheduleFor.Text = "Schedule me for my new appointments";
			this.chkAutoScheduleFor.UseVisualStyleBackColor = false;
			// 
			// chkEmailHistory
			// 
			this.chkEmailHistory.AutoSize = true;
			this.chkEmailHistory.BackColor = System.Drawing.Color.Transparent;
			this.chkEmailHistory.Location = new System.Drawing.Point(13, 109);
			this.chkEmailHistory.Name = "chkEmailHistory";
			this.chkEmailHistory.Size = new System.Drawing.Size(142, 17);
			this.chkEmailHistory.TabIndex = 5;
			this.chkEmailHistory.Text = "Create history with e-mail";
			this.chkEmailHistory.UseVisualStyleBackColor = false;
			// 
			// chkHideCountryCode
			// 
			this.chkHideCountryCode.AutoSize = true;
			this.chkHideCountryCode.BackColor = System.Drawing.Color.Transparent;
			this.chkHideCountryCode.Location = new System.Drawing.Point(13, 86);
			this.chkHideCountryCode.Name = "chkHideCountryCode";
			this.chkHideCountryCode.Size = new System.Drawing.Size(113, 17);
			this.chkHideCountryCode.TabIndex = 4;
			this.chkHideCountryCode.Text = "Hide country code";
			this.chkHideCountryCode.UseVisualStyleBackColor = false;
			// 
			// ultraCboCountry
			// 
			this.ultraCboCountry.DropDownStyle = Infragistics.Win.DropDownStyle.DropDownList;
			this.ultraCboCountry.Location = new System.Drawing.Point(97, 49);
			this.ultraCboCountry.Name = "ultraCboCountry";
			this.ultraCboCountry.Size = new System.Drawing.Size(192, 21);
			this.ultraCboCountry.TabIndex = 3;
			// 
			// ultraGroupBox1
			// 
            appearance27.BackColor = System.Drawing.Color.Transparent;
            this.ultraGroupBox1.Appearance = appearance27;
			this.ultraGroupBox1.Controls.Add(this.ultraMailSignature);
			this.ultraGroupBox1.Controls.Add(this.ultraLabel6);
			this.ultraGroupBox1.Controls.Add(this.ultraTxtSMTPName);
			this.ultraGroupBox1.Controls.Add(this.ultraTxtSMTPFrom);
			this.ultraGroupBox1.Controls.Add(this.ultraLabel9);
			this.ultraGroupBox1.Controls.Add(this.ultraLabel10);
			this.ultraGroupBox1.Controls.Add(this.ultraLabel2);
			this.ultraGroupBox1.Location = new System.Drawing.Point(13, 181);
			this.ultraGroupBox1.Name = "ultraGroupBox1";
			this.ultraGroupBox1.Size = new System.Drawing.Size(467, 187);
			this.ultraGroupBox1.TabIndex = 7;
			this.ultraGroupBox1.Text = "Mail Settings";
			// 
			// ultraMailSignature
			// 
			this.ultraMailSignature.AcceptsReturn = true;
			this.ultraMailSignature.AcceptsTab = true;
			this.ultraMailSignature.Location = new System.Drawing.Point(104, 111);
			this.ultraMailSignature.Multiline = true;
			this.ultraMailSignature.Name = "ultraMailSignature";
			this.ultraMailSignature.Scrollbars = System.Windows.Forms.ScrollBars.Both;
			this.ultraMailSignature.Size = new System.Drawing.Size(345, 56);
			this.ultraMailSignature.TabIndex = 6;
			this.ultraMailSignature.Text = "EMail powered by Torlaro - http://www.torlaro.com";
			// 
			// ultraLabel6
			// 
			appearance23.BackColor = System.Drawing.Color.Transparent;
			appearance23.TextHAlignAsString = "Left";
			appearance23.TextVAlignAsString = "Middle";
			this.ultraLabel6.Appearance = appearance23;
			this.ultraLabel6.Location = new System.Drawing.Point(9, 111);
			this.ultraLabel6.Name = "ultraLabel6";
			this.ultraLabel6.Size = new System.Drawing.Size(89, 21);
			this.ultraLabel6.TabIndex = 5;
			this.ultraLabel6.Text = "Mail signature:";
			// 
			// ultraTxtSMTPName
			// 
			this.ultraTxtSMTPName.Location = new System.Drawing.Point(104, 57);
			this.ultraTxtSMTPName.Name = "ultraTxtSMTPName";
			this.ultraTxtSMTPName.Size = new System.Drawing.Size(345, 21);
			this.ultraTxtSMTPName.TabIndex = 2;
			// 
			// ultraTxtSMTPFrom
			// 
			this.ultraTxtSMTPFrom.Location = new System.Drawing.Point(104, 84);
			this.ultraTxtSMTPFrom.Name = "ultraTxtSMTPFrom";
			this.ultraTxtSMTPFrom.Size = new System.Drawing.Size(345, 21);
			this.ultraTxtSMTPFrom.TabIndex = 4;
			// 
			// ultraLabel9
			// 
			appearance24.BackColor = System.Drawing.Color.Transparent;
			appearance24.TextHAlignAsString = "Left";
			appearance24.TextVAlignAsString = "Middle";
			this.ultraLabel9.Appearance = appearance24;
			this.ultraLabel9.Location = new System.Drawing.Point(9, 57);
			this.ultraLabel9.Name = "ultraLabel9";
			this.ultraLabel9.Size = new System.Drawing.Size(83, 21);
			this.ultraLabel9.TabIndex = 1;
			this.ultraLabel9.Text = "Sender name:";
			// 
			// ultraLabel10
			// 
			appearance25.BackColor = System.Drawing.Color.Transparent;
			appearance25.TextHAlignAsString = "Left";
			appearance25.TextVAlignAsString = "Middle";
			this.ultraLabel10.Appearance = appearance25;
			this.ultraLabel10.Location = new System.Drawing.Point(9, 84);
			this.ultraLabel10.Name = "ultraLabel10";
			this.ultraLabel10.Size = new System.Drawing.Size(89, 21);
			this.ultraLabel10.TabIndex = 3;
			this.ultraLabel10.Text = "Sender address:";
			// 
			// ultraLabel2
			// 
			appearance26.BackColor = System.Drawing.Color.Transparent;
			appearance26.TextHAlignAsString = "Left";
			appearance26.TextVAlignAsString = "Middle";
			this.ultraLabel2.Appearance = appearance26;
			this.ultraLabel2.Location = new System.Drawing.Point(9, 19);
			this.ultraLabel2.Name = "ultraLabel2";
			this.ultraLabel2.Size = new System.Drawing.Size(356, 32);
			this.ultraLabel2.TabIndex = 0;
			this.ultraLabel2.Text = "This information will be filled in automatically in all outgoing e-mails.";
			// 
			// ultraLabel15
			// 
			appearance28.BackColor = System.Drawing.Color.Transparent;
			appearance28.TextHAlignAsString = "Left";
			appearance28.TextVAlignAsString = "Middle";
			this.ultraLabel15.Appearance = appearance28;
			this.ultraLabel15.Location = new System.Drawing.Point(13, 49);
			this.ultraLabel15.Name = "ultraLabel15";
			this.ultraLabel15.Size = new System.Drawing.Size(92, 21);
			this.ultraLabel15.TabIndex = 2;
			this.ultraLabel15.Text = "Default country:";
			// 
			// ultraColorPickerPersonalColor
			// 
			this.ultraColorPickerPersonalColor.Location = new System.Drawing.Point(97, 22);
			this.ultraColorPickerPersonalColor.Name = "ultraColorPickerPersonalColor";
			this.ultraColorPickerPersonalColor.Size = new System.Drawing.Size(192, 21);
			this.ultraColorPickerPersonalColor.TabIndex = 1;
			this.ultraColorPickerPersonalColor.Text = "Control";
			// 
			// ultraLabel12
			// 
			appearance29.BackColor = System.Drawing.Color.Transparent;
			appearance29.TextHAlignAsString = "Left";
			appearance29.TextVAlignAsString = "Middle";
			this.ultraLabel12.Appearance = appearance29;
			this.ultraLabel12.Location = new System.Drawing.Point(13, 22);
			this.ultraLabel12.Name = "ultraLabel12";
			this.ultraLabel12.Size = new System.Drawing.Size(92, 21);
			this.ultraLabel12.TabIndex = 0;
			this.ultraLabel12.Text = "Personal color:";
			// 
			// ultraTabPageControl1
			// 
			this.ultraTabPageControl1.Controls.Add(this.chkDelayRelatedTabs);
			this.ultraTabPageControl1.Controls.Add(this.chkAvoidAlerts);
			this.ultraTabPageControl1.Controls.Add(this.ultraLabel8);
			this.ultraTabPageControl1.Controls.Add(this.ultraLabel17);
			this.ultraTabPageControl1.Location = new System.Drawing.Point(-10000, -10000);
			this.ultraTabPageControl1.Name = "ultraTabPageControl1";
			this.ultraTabPageControl1.Size = new System.Drawing.Size(494, 406);
			// 
			// chkDelayRelatedTabs
			// 
			this.chkDelayRelatedTabs.BackColor = System.Drawing.Color.Transparent;
			this.chkDelayRelatedTabs.BackColorInternal = System.Drawing.Color.Transparent;
			this.chkDelayRelatedTabs.Location = new System.Drawing.Point(20, 101);
			this.chkDelayRelatedTabs.Name = "chkDelayRelatedTabs";
			this.chkDelayRelatedTabs.Size = new System.Drawing.Size(156, 20);
			this.chkDelayRelatedTabs.TabIndex = 1;
			this.chkDelayRelatedTabs.Text = "Delay related tab loading";
			// 
			// chkAvoidAlerts
			// 
			this.chkAvoidAlerts.BackColor = System.Drawing.Color.Transparent;
			this.chkAvoidAlerts.BackColorInternal = System.Drawing.Color.Transparent;
			this.chkAvoidAlerts.Location = new System.Drawing.Point(20, 42);
			this.chkAvoidAlerts.Name = "chkAvoidAlerts";
			this.chkAvoidAlerts.Size = new System.Drawing.Size(142, 20);
			this.chkAvoidAlerts.TabIndex = 1;
			this.chkAvoidAlerts.Text = "Do not get alerts";
			// 
			// ultraLabel8
			// 
			this.ultraLabel8.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			appearance30.BackColor = System.Drawing.Color.Transparent;
			appearance30.TextHAlignAsString = "Left";
			appearance30.TextVAlignAsString = "Middle";
			this.ultraLabel8.Appearance = appearance30;
			this.ultraLabel8.Location = new System.Drawing.Point(20, 75);
			this.ultraLabel8.Name = "ultraLabel8";
			this.ultraLabel8.Size = new System.Drawing.Size(460, 20);
			this.ultraLabel8.TabIndex = 0;
			this.ultraLabel8.Text = "Delay loading of related tabs for improved browsing performance";
			// 
			// ultraLabel17
			// 
			appearance31.BackColor = System.Drawing.Color.Transparent;
			appearance31.TextHAlignAsString = "Left";
			appearance31.TextVAlignAsString = "Middle";
			this.ultraLabel17.Appearance = appearance31;
			this.ultraLabel17.Location = new System.Drawing.Point(20, 16);
			this.ultraLabel17.Name = "ultraLabel17";
			this.ultraLabel17.Size = new System.Drawing.Size(272, 20);
			this.ultraLabel17.TabIndex = 0;
			this.ultraLabel17.Text = "Set Torlaro to not check for alerts and reminders.  ";
			// 
			// ultraTabPageControl2
			// 
			this.ultraTabPageControl2.Controls.Add(this.ultraLabel31);
			this.ultraTabPageControl2.Controls.Add(this.ultraButtonCalendarPrefix);
			this.ultraTabPageControl2.Controls.Add(this.ultraLabel29);
			this.ultraTabPageControl2.Controls.Add(this.pictureBox6);
			this.ultraTabPageControl2.Controls.Add(this.ultraLabel30);
			this.ultraTabPageControl2.Controls.Add(this.btnRollOver);
			this.ultraTabPageControl2.Controls.Add(this.ultraLabel25);
			this.ultraTabPageControl2.Controls.Add(this.pictureBox5);
			this.ultraTabPageControl2.Controls.Add(this.ultraLabel26);
			this.ultraTabPageControl2.Controls.Add(this.ultraLabel27);
			this.ultraTabPageControl2.Controls.Add(this.ultraBtnNotification);
			this.ultraTabPageControl2.Controls.Add(this.ultraBtnDefaultValues);
			this.ultraTabPageControl2.Controls.Add(this.ultraLabel14);
			this.ultraTabPageControl2.Controls.Add(this.ultraLabel5);
			this.ultraTabPageControl2.Controls.Add(this.pictureBox2);
			this.ultraTabPageControl2.Controls.Add(this.pictureBox1);
			this.ultraTabPageControl2.Controls.Add(this.ultraLabel13);
			this.ultraTabPageControl2.Controls.Add(this.ultraLabel7);
			this.ultraTabPageControl2.Controls.Add(this.ultraLabel1);
			this.ultraTabPageControl2.Controls.Add(this.ultraLabel3);
			this.ultraTabPageControl2.Location = new System.Drawing.Point(-10000, -10000);
			this.ultraTabPageControl2.Name = "ultraTabPageControl2";
			this.ultraTabPageControl2.Size = new System.Drawing.Size(494, 406);
			// 
			// ultraLabel31
			// 
			appearance32.BorderColor = System.Drawing.SystemColors.ActiveBorder;
			appearance32.BorderColor2 = System.Drawing.SystemColors.ActiveBorder;
			this.ultraLabel31.Appearance = appearance32;
			this.ultraLabel31.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ultraLabel31.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ultraLabel31.Location = new System.Drawing.Point(66, 268);
			this.ultraLabel31.Name = "ultraLabel31";
			this.ultraLabel31.Size = new System.Drawing.Size(407, 1);
			this.ultraLabel31.TabIndex = 13;
			// 
			// ultraButtonCalendarPrefix
			// 
			this.ultraButtonCalendarPrefix.Location = new System.Drawing.Point(339, 305);
			this.ultraButtonCalendarPrefix.Name = "ultraButtonCalendarPrefix";
			this.ultraButtonCalendarPrefix.Size = new System.Drawing.Size(134, 23);
			this.ultraButtonCalendarPrefix.TabIndex = 15;
			this.ultraButtonCalendarPrefix.Text = "Calendar Options...";
			this.ultraButtonCalendarPrefix.Click += new System.EventHandler(this.btnCalendarOptions_Click);
			// 
			// ultraLabel29
			// 
			appearance33.BackColor = System.Drawing.Color.Transparent;
			this.ultraLabel29.Appearance = appearance33;
			this.ultraLabel29.Location = new System.Drawing.Point(85, 280);
			this.ultraLabel29.Name = "ultraLabel29";
			this.ultraLabel29.Size = new System.Drawing.Size(394, 20);
			this.ultraLabel29.TabIndex = 14;
			this.ultraLabel29.Text = "Set which information displays on the calendar.";
			// 
			// pictureBox6
			// 
			this.pictureBox6.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox6.Image = global::MesaUI.Properties.Resources.Calendar32x32;
			this.pictureBox6.Location = new System.Drawing.Point(22, 280);
			this.pictureBox6.Name = "pictureBox6";
			this.pictureBox6.Size = new System.Drawing.Size(32, 32);
			this.pictureBox6.TabIndex = 13;
			this.pictureBox6.TabStop = false;
			// 
			// ultraLabel30
			// 
			appearance34.BackColor = System.Drawing.Color.Transparent;
			this.ultraLabel30.Appearance = appearance34;
			this.ultraLabel30.AutoSize = true;
			this.ultraLabel30.Location = new System.Drawing.Point(16, 261);
			this.ultraLabel30.Name = "ultraLabel30";
			this.ultraLabel30.Size = new System.Drawing.Size(50, 14);
			this.ultraLabel30.TabIndex = 12;
			this.ultraLabel30.Text = "Calendar";
			// 
			// btnRollOver
			// 
			this.btnRollOver.Location = new System.Drawing.Point(339, 223);
			this.btnRollOver.Name = "btnRollOver";
			this.btnRollOver.Size = new System.Drawing.Size(134, 23);
			this.btnRollOver.TabIndex = 11;
			this.btnRollOver.Text = "Rollover Options...";
			this.btnRollOver.Click += new System.EventHandler(this.btnRollOver_Click);
			// 
			// ultraLabel25
			// 
			appearance35.BackColor = System.Drawing.Color.Transparent;
			this.ultraLabel25.Appearance = appearance35;
			this.ultraLabel25.Location = new System.Drawing.Point(79, 198);
			this.ultraLabel25.Name = "ultraLabel25";
			this.ultraLabel25.Size = new System.Drawing.Size(394, 20);
			this.ultraLabel25.TabIndex = 10;
			this.ultraLabel25.Text = "Set which activity types automatically rollover.";
			// 
			// pictureBox5
			// 
			this.pictureBox5.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox5.Image = global::MesaUI.Properties.Resources.Rollover32x32;
			this.pictureBox5.Location = new System.Drawing.Point(16, 198);
			this.pictureBox5.Name = "pictureBox5";
			this.pictureBox5.Size = new System.Drawing.Size(32, 32);
			this.pictureBox5.TabIndex = 7;
			this.pictureBox5.TabStop = false;
			// 
			// ultraLabel26
			// 
			appearance36.BackColor = System.Drawing.Color.Transparent;
			this.ultraLabel26.Appearance = appearance36;
			this.ultraLabel26.AutoSize = true;
			this.ultraLabel26.Location = new System.Drawing.Point(10, 179);
			this.ultraLabel26.Name = "ultraLabel26";
			this.ultraLabel26.Size = new System.Drawing.Size(80, 14);
			this.ultraLabel26.TabIndex = 8;
			this.ultraLabel26.Text = "Activity rollover";
			// 
			// ultraLabel27
			// 
			appearance37.BorderColor = System.Drawing.SystemColors.ActiveBorder;
			appearance37.BorderColor2 = System.Drawing.SystemColors.ActiveBorder;
			this.ultraLabel27.Appearance = appearance37;
			this.ultraLabel27.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ultraLabel27.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ultraLabel27.Location = new System.Drawing.Point(16, 186);
			this.ultraLabel27.Name = "ultraLabel27";
			this.ultraLabel27.Size = new System.Drawing.Size(457, 1);
			this.ultraLabel27.TabIndex = 9;
			// 
			// ultraBtnNotification
			// 
			this.ultraBtnNotification.Location = new System.Drawing.Point(339, 140);
			this.ultraBtnNotification.Name = "ultraBtnNotification";
			this.ultraBtnNotification.Size = new System.Drawing.Size(134, 23);
			this.ultraBtnNotification.TabIndex = 7;
			this.ultraBtnNotification.Text = "Notification Options...";
			this.ultraBtnNotification.Click += new System.EventHandler(this.OnEmailNotifications);
			// 
			// ultraBtnDefaultValues
			// 
			this.ultraBtnDefaultValues.Location = new System.Drawing.Point(339, 59);
			this.ultraBtnDefaultValues.Name = "ultraBtnDefaultValues";
			this.ultraBtnDefaultValues.Size = new System.Drawing.Size(134, 23);
			this.ultraBtnDefaultValues.TabIndex = 3;
			this.ultraBtnDefaultValues.Text = "Default Values...";
            this.ultraBtnDefaultValues.Click += new System.EventHandler(this.ultraBtnDefaultValues_Click);
			// 
			// ultraLabel14
			// 
			appearance38.BackColor = System.Drawing.Color.Transparent;
			this.ultraLabel14.Appearance = appearance38;
			this.ultraLabel14.Location = new System.Drawing.Point(79, 115);
			this.ultraLabel14.Name = "ultraLabel14";
			this.ultraLabel14.Size = new System.Drawing.Size(394, 20);
			this.ultraLabel14.TabIndex = 6;
			this.ultraLabel14.Text = "Customize the format of your e-mail notifications.";
			// 
			// ultraLabel5
			// 
			appearance39.BackColor = System.Drawing.Color.Transparent;
			this.ultraLabel5.Appearance = appearance39;
			this.ultraLabel5.Location = new System.Drawing.Point(79, 34);
			this.ultraLabel5.Name = "ultraLabel5";
			this.ultraLabel5.Size = new System.Drawing.Size(394, 20);
			this.ultraLabel5.TabIndex = 2;
			this.ultraLabel5.Text = "Customize what default values will be used when you create a new item.";
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox2.Image = global::MesaUI.Properties.Resources.EmailNotifications32x32;
			this.pictureBox2.Location = new System.Drawing.Point(16, 115);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(32, 32);
			this.pictureBox2.TabIndex = 2;
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Image = global::MesaUI.Properties.Resources.DefVals32x32;
			this.pictureBox1.Location = new System.Drawing.Point(16, 34);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// ultraLabel13
			// 
			this.ultraLabel13.Anchor = System.Windows.Forms.AnchorStyles.Left;
			appearance40.BackColor = System.Drawing.Color.Transparent;
			this.ultraLabel13.Appearance = appearance40;
			this.ultraLabel13.AutoSize = true;
			this.ultraLabel13.Location = new System.Drawing.Point(10, 96);
			this.ultraLabel13.Name = "ultraLabel13";
			this.ultraLabel13.Size = new System.Drawing.Size(99, 14);
			this.ultraLabel13.TabIndex = 4;
			this.ultraLabel13.Text = "E-mail notifications";
			// 
			// ultraLabel7
			// 
			appearance41.BorderColor = System.Drawing.SystemColors.ActiveBorder;
			appearance41.BorderColor2 = System.Drawing.SystemColors.ActiveBorder;
			this.ultraLabel7.Appearance = appearance41;
			this.ultraLabel7.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ultraLabel7.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ultraLabel7.Location = new System.Drawing.Point(16, 103);
			this.ultraLabel7.Name = "ultraLabel7";
			this.ultraLabel7.Size = new System.Drawing.Size(457, 1);
			this.ultraLabel7.TabIndex = 5;
			// 
			// ultraLabel1
			// 
			appearance42.BackColor = System.Drawing.Color.Transparent;
			this.ultraLabel1.Appearance = appearance42;
			this.ultraLabel1.AutoSize = true;
			this.ultraLabel1.Location = new System.Drawing.Point(10, 15);
			this.ultraLabel1.Name = "ultraLabel1";
			this.ultraLabel1.Size = new System.Drawing.Size(76, 14);
			this.ultraLabel1.TabIndex = 0;
			this.ultraLabel1.Text = "Default values";
			// 
			// ultraLabel3
			// 
			appearance43.BorderColor = System.Drawing.SystemColors.ActiveBorder;
			appearance43.BorderColor2 = System.Drawing.SystemColors.ActiveBorder;
			this.ultraLabel3.Appearance = appearance43;
			this.ultraLabel3.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ultraLabel3.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ultraLabel3.Location = new System.Drawing.Point(16, 22);
			this.ultraLabel3.Name = "ultraLabel3";
			this.ultraLabel3.Size = new System.Drawing.Size(457, 1);
			this.ultraLabel3.TabIndex = 1;
			// 
			// ultrabtnCancel
			// 
			this.ultrabtnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.ultrabtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ultrabtnCancel.Location = new System.Drawing.Point(432, 442);
			this.ultrabtnCancel.Name = "ultrabtnCancel";
			this.ultrabtnCancel.Size = new System.Drawing.Size(75, 23);
			this.ultrabtnCancel.TabIndex = 2;
			this.ultrabtnCancel.Text = "&Cancel";
			// 
			// ultrabtnOK
			// 
			this.ultrabtnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.ultrabtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ultrabtnOK.Location = new System.Drawing.Point(350, 442);
			this.ultrabtnOK.Name = "ultrabtnOK";
			this.ultrabtnOK.Size = new System.Drawing.Size(75, 23);
			this.ultrabtnOK.TabIndex = 1;
			this.ultrabtnOK.Text = "&OK";
			this.ultrabtnOK.Click += new System.EventHandler(this.ultrabtnOK_Click);
			// 
			// ultraTabSettings
			// 
			this.ultraTabSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ultraTabSettings.Controls.Add(this.ultraTabSharedControlsPage2);
			this.ultraTabSettings.Controls.Add(this.ultraTabPageControl4);
			this.ultraTabSettings.Controls.Add(this.ultraTabPageControl5);
			this.ultraTabSettings.Controls.Add(this.ultraTabPageControl1);
			this.ultraTabSettings.Controls.Add(this.ultraTabPageControl2);
			this.ultraTabSettings.Location = new System.Drawing.Point(9, 6);
			this.ultraTabSettings.Name = "ultraTabSettings";
			this.ultraTabSettings.ScrollArrowStyle = Infragistics.Win.UltraWinTabs.ScrollArrowStyle.TrueMultiStep;
			this.ultraTabSettings.SharedControlsPage = this.ultraTabSharedControlsPage2;
			this.ultraTabSettings.Size = new System.Drawing.Size(498, 432);
			this.ultraTabSettings.TabIndex = 0;
			this.ultraTabSettings.TabOrientation = Infragistics.Win.UltraWinTabs.TabOrientation.LeftTop;
			ultraTab1.Key = "ClientSettings";
			ultraTab1.TabPage = this.ultraTabPageControl4;
			ultraTab1.Text = "Client Configuration";
			ultraTab2.Key = "UserSettings";
			ultraTab2.TabPage = this.ultraTabPageControl5;
			ultraTab2.Text = "User Settings";
			ultraTab3.Key = "Performance";
			ultraTab3.TabPage = this.ultraTabPageControl1;
			ultraTab3.Text = "Performance";
			ultraTab4.Key = "Customization";
			ultraTab4.TabPage = this.ultraTabPageControl2;
			ultraTab4.Text = "Customization";
			this.ultraTabSettings.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2,
            ultraTab3,
            ultraTab4});
			this.ultraTabSettings.TabsPerRow = 4;
			// 
			// ultraTabSharedControlsPage2
			// 
			this.ultraTabSharedControlsPage2.Location = new System.Drawing.Point(-10000, -10000);
			this.ultraTabSharedControlsPage2.Name = "ultraTabSharedControlsPage2";
			this.ultraTabSharedControlsPage2.Size = new System.Drawing.Size(494, 406);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.CheckFileExists = false;
			// 
			// ConfigurationForm_Fill_Panel
			// 
			this.ConfigurationForm_Fill_Panel.Controls.Add(this.ultraTabSettings);
			this.ConfigurationForm_Fill_Panel.Controls.Add(this.ultrabtnCancel);
			this.ConfigurationForm_Fill_Panel.Controls.Add(this.ultrabtnOK);
			this.ConfigurationForm_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
			this.ConfigurationForm_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ConfigurationForm_Fill_Panel.Location = new System.Drawing.Point(0, 0);
			this.ConfigurationForm_Fill_Panel.Name = "ConfigurationForm_Fill_Panel";
			this.ConfigurationForm_Fill_Panel.Size = new System.Drawing.Size(515, 477);
			this.ConfigurationForm_Fill_Panel.TabIndex = 0;
			// 
			// ultraButton1
			// 
			this.ultraButton1.Location = new System.Drawing.Point(339, 140);
			this.ultraButton1.Name = "ultraButton1";
			this.ultraButton1.Size = new System.Drawing.Size(134, 23);
			this.ultraButton1.TabIndex = 4;
			this.ultraButton1.Text = "Notification Options...";
			// 
			// ultraButton2
			// 
			this.ultraButton2.Location = new System.Drawing.Point(339, 59);
			this.ultraButton2.Name = "ultraButton2";
			this.ultraButton2.Size = new System.Drawing.Size(134, 23);
			this.ultraButton2.TabIndex = 4;
			this.ultraButton2.Text = "Default Value Options...";
			// 
			// ultraLabel18
			// 
			this.ultraLabel18.Location = new System.Drawing.Point(79, 115);
			this.ultraLabel18.Name = "ultraLabel18";
			this.ultraLabel18.Size = new System.Drawing.Size(394, 20);
			this.ultraLabel18.TabIndex = 3;
			this.ultraLabel18.Text = "Customize the format of your e-mail notifications.";
			// 
			// ultraLabel19
			// 
			this.ultraLabel19.Location = new System.Drawing.Point(79, 34);
			this.ultraLabel19.Name = "ultraLabel19";
			this.ultraLabel19.Size = new System.Drawing.Size(394, 20);
			this.ultraLabel19.TabIndex = 3;
			this.ultraLabel19.Text = "Customize what default values will be used when you create a new item.";
			// 
			// pictureBox4
			// 
			this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
			this.pictureBox4.Location = new System.Drawing.Point(16, 34);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(48, 48);
			this.pictureBox4.TabIndex = 2;
			this.pictureBox4.TabStop = false;
			// 
			// ultraLabel20
			// 
			this.ultraLabel20.AutoSize = true;
			this.ultraLabel20.Location = new System.Drawing.Point(10, 96);
			this.ultraLabel20.Name = "ultraLabel20";
			this.ultraLabel20.Size = new System.Drawing.Size(101, 14);
			this.ultraLabel20.TabIndex = 0;
			this.ultraLabel20.Text = "E-mail Notifications";
			// 
			// ultraLabel22
			// 
			appearance44.BorderColor = System.Drawing.SystemColors.ActiveBorder;
			appearance44.BorderColor2 = System.Drawing.SystemColors.ActiveBorder;
			this.ultraLabel22.Appearance = appearance44;
			this.ultraLabel22.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ultraLabel22.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ultraLabel22.Location = new System.Drawing.Point(16, 101);
			this.ultraLabel22.Name = "ultraLabel22";
			this.ultraLabel22.Size = new System.Drawing.Size(457, 2);
			this.ultraLabel22.TabIndex = 1;
			// 
			// ultraLabel23
			// 
			this.ultraLabel23.AutoSize = true;
			this.ultraLabel23.Location = new System.Drawing.Point(10, 15);
			this.ultraLabel23.Name = "ultraLabel23";
			this.ultraLabel23.Size = new System.Drawing.Size(78, 14);
			this.ultraLabel23.TabIndex = 0;
			this.ultraLabel23.Text = "Default Values";
			// 
			// ultraLabel24
			// 
			appearance45.BorderColor = System.Drawing.SystemColors.ActiveBorder;
			appearance45.BorderColor2 = System.Drawing.SystemColors.ActiveBorder;
			this.ultraLabel24.Appearance = appearance45;
			this.ultraLabel24.BorderStyleInner = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ultraLabel24.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.Solid;
			this.ultraLabel24.Location = new System.Drawing.Point(16, 20);
			this.ultraLabel24.Name = "ultraLabel24";
			this.ultraLabel24.Size = new System.Drawing.Size(457, 2);
			this.ultraLabel24.TabIndex = 1;
			// 
			// ultraToolTipManager1
			// 
			this.ultraToolTipManager1.ContainingControl = this;
			this.ultraToolTipManager1.DisplayStyle = Infragistics.Win.ToolTipDisplayStyle.Office2007;
			// 
			// _ConfigurationForm_Toolbars_Dock_Area_Left
			// 
			this._ConfigurationForm_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._ConfigurationForm_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
			this._ConfigurationForm_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
			this._ConfigurationForm_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
			this._ConfigurationForm_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 0);
			this._ConfigurationForm_Toolbars_Dock_Area_Left.Name = "_ConfigurationForm_Toolbars_Dock_Area_Left";
			this._ConfigurationForm_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 477);
			this._ConfigurationForm_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManager1;
			// 
			// _ConfigurationForm_Toolbars_Dock_Area_Right
			// 
			this._ConfigurationForm_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._ConfigurationForm_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
			this._ConfigurationForm_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
			this._ConfigurationForm_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
			this._ConfigurationForm_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(515, 0);
			this._ConfigurationForm_Toolbars_Dock_Area_Right.Name = "_ConfigurationForm_Toolbars_Dock_Area_Right";
			this._ConfigurationForm_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 477);
			this._ConfigurationForm_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManager1;
			// 
			// _ConfigurationForm_Toolbars_Dock_Area_Top
			// 
			this._ConfigurationForm_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._ConfigurationForm_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
			this._ConfigurationForm_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
			this._ConfigurationForm_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
			this._ConfigurationForm_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
			this._ConfigurationForm_Toolbars_Dock_Area_Top.Name = "_ConfigurationForm_Toolbars_Dock_Area_Top";
			this._ConfigurationForm_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(515, 0);
			this._ConfigurationForm_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManager1;
			// 
			// _ConfigurationForm_Toolbars_Dock_Area_Bottom
			// 
			this._ConfigurationForm_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._ConfigurationForm_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
			this._ConfigurationForm_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
			this._ConfigurationForm_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
			this._ConfigurationForm_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 477);
			this._ConfigurationForm_Toolbars_Dock_Area_Bottom.Name = "_ConfigurationForm_Toolbars_Dock_Area_Bottom";
			this._ConfigurationForm_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(515, 0);
			this._ConfigurationForm_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManager1;
			// 
			// ultraToolbarsManager1
			// 
			this.ultraToolbarsManager1.DesignerFlags = 1;
			this.ultraToolbarsManager1.DockWithinContainer = this;
			this.ultraToolbarsManager1.DockWithinContainerBaseType = typeof(System.Windows.Forms.Form);
			this.ultraToolbarsManager1.Office2007UICompatibility = false;
			this.ultraToolbarsManager1.Ribbon.ApplicationMenu.Visible = false;
			this.ultraToolbarsManager1.Ribbon.IsMinimized = true;
			this.ultraToolbarsManager1.Ribbon.QuickAccessToolbar.Visible = false;
			// 
			// ConfigurationForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(515, 477);
			this.Controls.Add(this.ConfigurationForm_Fill_Panel);
			this.Controls.Add(this._ConfigurationForm_Toolbars_Dock_Area_Left);
			this.Controls.Add(this._ConfigurationForm_Toolbars_Dock_Area_Right);
			this.Controls.Add(this._ConfigurationForm_Toolbars_Dock_Area_Top);
			this.Controls.Add(this._ConfigurationForm_Toolbars_Dock_Area_Bottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigurationForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Torlaro Options";
			this.Load += new System.EventHandler(this.ConfigurationForm_Load);
			this.ultraTabPageControl4.ResumeLayout(false);
			this.ultraTabPageControl4.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraCboReminderSound)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtErrorLogFileLocation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraGridServer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraDataSource1)).EndInit();
			this.ultraTabPageControl5.ResumeLayout(false);
			this.ultraTabPageControl5.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraCboCountry)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
			this.ultraGroupBox1.ResumeLayout(false);
			this.ultraGroupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraMailSignature)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraTxtSMTPName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraTxtSMTPFrom)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraColorPickerPersonalColor)).EndInit();
			this.ultraTabPageControl1.ResumeLayout(false);
			this.ultraTabPageControl2.ResumeLayout(false);
			this.ultraTabPageControl2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraTabSettings)).EndInit();
			this.ultraTabSettings.ResumeLayout(false);
			this.ConfigurationForm_Fill_Panel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
