// The import wizard's controls: one wizard page per step, the trees of the mapping page and the navigation buttons.
using System;
using System.Drawing;
using System.Windows.Forms;
using Infralution.Controls;
using Infralution.Controls.VirtualTree;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;

namespace Mesa.CBImportWizard
{
	partial class CBImportWizard
	{
		/// <summary>
		/// Creates the wizard's controls, puts each on its page and wires their events to the wizard's handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tabWizard = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
			this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.ultraTabPageControl3 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.ultraTabPageControl4 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.panel3 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.panel4 = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.ultraTabPageControl6 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.panel7 = new System.Windows.Forms.Panel();
			this.label7 = new System.Windows.Forms.Label();
			this.ultraTabPageControl8 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.panel9 = new System.Windows.Forms.Panel();
			this.label10 = new System.Windows.Forms.Label();
			this.ultraTabPageControl9 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.ultraTabPageControl10 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.label5 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.ultraTabPageControl11 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label15 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.ultraButton5 = new Infragistics.Win.Misc.UltraButton();
			this.ultraButton6 = new Infragistics.Win.Misc.UltraButton();
			this.ultraButton8 = new Infragistics.Win.Misc.UltraButton();
			this.label9 = new System.Windows.Forms.Label();
			this.listView6 = new System.Windows.Forms.ListView();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.label22 = new System.Windows.Forms.Label();
			this.label23 = new System.Windows.Forms.Label();
			this.listView7 = new System.Windows.Forms.ListView();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.ultraButton10 = new Infragistics.Win.Misc.UltraButton();
			this.ultraButton12 = new Infragistics.Win.Misc.UltraButton();
			this.ultraGroupBox5 = new Infragistics.Win.Misc.UltraGroupBox();
			this.ultraTabPageControl7 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.panel12 = new System.Windows.Forms.Panel();
			this.label39 = new System.Windows.Forms.Label();
			this.ultraTabPageControl12 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.ultraGroupBox6 = new Infragistics.Win.Misc.UltraGroupBox();
			this.label38 = new System.Windows.Forms.Label();
			this.panel13 = new System.Windows.Forms.Panel();
			this.label41 = new System.Windows.Forms.Label();
			this.label34 = new System.Windows.Forms.Label();
			this.label19 = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.ultraButton3 = new Infragistics.Win.Misc.UltraButton();
			this.ultraButton2 = new Infragistics.Win.Misc.UltraButton();
			this.ultraButton1 = new Infragistics.Win.Misc.UltraButton();
			this.ultraGroupBox7 = new Infragistics.Win.Misc.UltraGroupBox();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.label40 = new System.Windows.Forms.Label();
			this.ultraGroupBox9 = new Infragistics.Win.Misc.UltraGroupBox();
			this.ultraGroupBox10 = new Infragistics.Win.Misc.UltraGroupBox();
			this.ultraButton9 = new Infragistics.Win.Misc.UltraButton();
			this.ultraTextEditor4 = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.radioButton5 = new System.Windows.Forms.RadioButton();
			this.radioButton4 = new System.Windows.Forms.RadioButton();
			this.label24 = new System.Windows.Forms.Label();
			this.txtStatus = new System.Windows.Forms.TextBox();
			this.ultraButton15 = new Infragistics.Win.Misc.UltraButton();
			this.listView8 = new System.Windows.Forms.ListView();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.ultraButton16 = new Infragistics.Win.Misc.UltraButton();
			this.ultraButton17 = new Infragistics.Win.Misc.UltraButton();
			this.label32 = new System.Windows.Forms.Label();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label16 = new System.Windows.Forms.Label();
			this.ultraGroupBox14 = new Infragistics.Win.Misc.UltraGroupBox();
			this.cmdBrowseForLocalFile = new Infragistics.Win.Misc.UltraButton();
			this.txtFileLocation = new System.Windows.Forms.TextBox();
			this.cmdBrowseForServerDataFile = new Infragistics.Win.Misc.UltraButton();
			this.txtServerFile = new System.Windows.Forms.TextBox();
			this.tvItems = new CustomTree();
			this.tvMapping = new CustomTree();
			this.colDefaultName = new Column();
			this.rowBindingImportObject = new ObjectRowBinding();
			this.colDisplayName = new Column();
			this.colSourceDisplay = new Column();
			this.colSource = new Column();
			this.rowBindingSourceItem = new ObjectRowBinding();
			this.ultraToolbarsManager2 = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
			this._Form_ImportWizard_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._Form_ImportWizard_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._Form_ImportWizard_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._Form_ImportWizard_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this.cellEditor1 = new CellEditor();
			this.universalEditBox1 = new UniversalEditBox();
			this.timerGetImportStatus = new System.Windows.Forms.Timer(this.components);
			this.chkPublic = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.chkSaveOnServer = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.navActualData = new NavigationControl();
			this.colSampleData = new Column();
			this.colSampleData2 = new Column();
			this.radioServer = new System.Windows.Forms.RadioButton();
			this.tvSource = new CustomTree();
			this.radioLocal = new System.Windows.Forms.RadioButton();
			this.btnSave = new Mesa.CBImportWizard.MesaDropDownButton();
			this.ultraPanel1 = new Infragistics.Win.Misc.UltraPanel();
			this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel8 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel9 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraPanel2 = new Infragistics.Win.Misc.UltraPanel();
			this.ultraGroupBox3 = new Infragistics.Win.Misc.UltraGroupBox();
			this.ultraLabel17 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel18 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel4 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel5 = new Infragistics.Win.Misc.UltraLabel();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.panel2 = new System.Windows.Forms.Panel();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.panel5 = new System.Windows.Forms.Panel();
			this.panel6 = new System.Windows.Forms.Panel();
			this.lnkViewSource = new System.Windows.Forms.LinkLabel();
			this.ultraGroupBox19 = new Infragistics.Win.Misc.UltraGroupBox();
			this.ultraLabel24 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel25 = new Infragistics.Win.Misc.UltraLabel();
			this.progressBarUpload = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
			this.ultraLblImportProgress = new Infragistics.Win.Misc.UltraLabel();
			this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
			this.ultraLabel6 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel7 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel31 = new Infragistics.Win.Misc.UltraLabel();
			this.label1 = new System.Windows.Forms.Label();
			this.chkOpenFormDesigner = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.timerSelectItem = new System.Windows.Forms.Timer(this.components);
			this.ultraTabPageControl5 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.ultraPanel3 = new Infragistics.Win.Misc.UltraPanel();
			this.ultraLabel10 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel11 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraBtnUploadCancel = new Infragistics.Win.Misc.UltraButton();
			this.ultraProgUploadCurStep = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
			this.ultraLblUploadTimeLeft = new Infragistics.Win.Misc.UltraLabel();
			this.picFlower = new System.Windows.Forms.PictureBox();
			this.ultraCboImportType = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.ultraLabel12 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraTabPageControl13 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.ultraPanel4 = new Infragistics.Win.Misc.UltraPanel();
			this.ultraLabel13 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel14 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraGbxSettingsFile = new Infragistics.Win.Misc.UltraGroupBox();
			this.ultraTxtSettingsFile = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.ultraBtnSettingsFileSelect = new Infragistics.Win.Misc.UltraButton();
			this.rdoSettingsFileLoad = new System.Windows.Forms.RadioButton();
			this.rdoSettingsFileBlank = new System.Windows.Forms.RadioButton();
			this.rdoSettingsFileDefault = new System.Windows.Forms.RadioButton();
			this.pnlSettingsFileLoad = new System.Windows.Forms.Panel();
			this.ultraBtnLoadAdvanced = new Infragistics.Win.Misc.UltraButton();
			this.ultraCboTables = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.ultraLabel20 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraProgUploadOverall = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
			this.rowBindingFieldExpression = new ObjectRowBinding();
			this.timerGetUploadStatus = new System.Windows.Forms.Timer(this.components);
			this.rowBindHeader = new ObjectRowBinding();
			this.rowBindField = new ObjectRowBinding();
			this.btnStartImport = new System.Windows.Forms.Button();
			this.ultraBtnBack = new Infragistics.Win.Misc.UltraButton();
			this.ultraBtnNext = new Infragistics.Win.Misc.UltraButton();
			this.ultraBtnCancel = new Infragistics.Win.Misc.UltraButton();
			this.ultraLabel15 = new Infragistics.Win.Misc.UltraLabel();
			this.lblSourceFields = new Infragistics.Win.Misc.UltraLabel();
			this.chkShowPreview = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.pnlLoading = new System.Windows.Forms.Panel();
			this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraTabPageControl14 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.ultraPanel5 = new Infragistics.Win.Misc.UltraPanel();
			this.ultraLabel21 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel22 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel16 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel19 = new Infragistics.Win.Misc.UltraLabel();
			this.lblServerName = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.txtLogin = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.cbxRememberPassword = new System.Windows.Forms.CheckBox();
			this.label13 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.ultraTabPageControl15 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.lblDuplicateItems = new Infragistics.Win.Misc.UltraLabel();
			this.pnlDupeCheckingOptions = new System.Windows.Forms.Panel();
			this.chkFindDuplicates = new System.Windows.Forms.CheckBox();
			this.cboDuplicateItems = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.ultraGroupBox2 = new Infragistics.Win.Misc.UltraGroupBox();
			this.ultraLabel27 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel28 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel23 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel26 = new Infragistics.Win.Misc.UltraLabel();
			this.tvDuplicateFields = new Infragistics.Win.UltraWinTree.UltraTree();
			this.ultraLabel29 = new Infragistics.Win.Misc.UltraLabel();
			this.chkDupesAllowBlanks = new System.Windows.Forms.CheckBox();
			this.btnSave2 = new Mesa.CBImportWizard.MesaDropDownButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cboImportOptions = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
			this.label17 = new System.Windows.Forms.Label();
			this.ultraTabPageControl16 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.ultraPanel6 = new Infragistics.Win.Misc.UltraPanel();
			this.ultraLabel33 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel34 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel30 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel32 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraGroupBox4 = new Infragistics.Win.Misc.UltraGroupBox();
			this.btnGoldmineFields = new Infragistics.Win.Misc.UltraButton();
			this.txtGoldmineFields = new System.Windows.Forms.TextBox();
			this.chkGoldmineFields = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
			this.lblMergeDescription = new Infragistics.Win.Misc.UltraLabel();
			this.ultraTabPageControl17 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.ultraPanel7 = new Infragistics.Win.Misc.UltraPanel();
			this.ultraLabel35 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel36 = new Infragistics.Win.Misc.UltraLabel();
			this.gbxSchemaErrors = new Infragistics.Win.Misc.UltraGroupBox();
			this.txtSchemaErrors = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
			this.ultraTabPageControl18 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.lblDataValidationHeader = new Infragistics.Win.Misc.UltraLabel();
			this.ultraGroupBox8 = new Infragistics.Win.Misc.UltraGroupBox();
			this.ultraLabel38 = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel39 = new Infragistics.Win.Misc.UltraLabel();
			this.progDataValidation = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
			this.chkIgnoreDataValidation = new System.Windows.Forms.CheckBox();
			this.timerGetStatus = new System.Windows.Forms.Timer(this.components);
			this.gridDataValidation = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.dataValidation = new Infragistics.Win.UltraWinDataSource.UltraDataSource();
			this.lblDataValidationStatus = new Infragistics.Win.Misc.UltraLabel();

			this.SuspendLayout();

			// The pages, in the order the wizard walks them; the tabs themselves are hidden (wizard style).
			this.tabWizard.Style = UltraTabControlStyle.Wizard;
			this.tabWizard.Dock = DockStyle.Fill;
			this.tabWizard.Controls.Add(this.ultraTabSharedControlsPage1);
			this.tabWizard.SharedControlsPage = this.ultraTabSharedControlsPage1;
			AddPage(this.ultraTabPageControl1, "ImportFile", "Source");
			AddPage(this.ultraTabPageControl2, "SQLLogin", "SQL Server Login");
			AddPage(this.ultraTabPageControl3, "GmineFields", "GoldMine Fields");
			AddPage(this.ultraTabPageControl4, "Upload", "Upload");
			AddPage(this.ultraTabPageControl5, "SchemaError", "Schema Errors");
			AddPage(this.ultraTabPageControl6, "DefaultSettings", "Settings");
			AddPage(this.ultraTabPageControl7, "Mapping", "Mapping");
			AddPage(this.ultraTabPageControl8, "Duplicates", "Duplicates");
			AddPage(this.ultraTabPageControl9, "DataValidation", "Data Validation");
			AddPage(this.ultraTabPageControl10, "Import", "Import");
			this.tabWizard.SelectedTabChanged += new SelectedTabChangedEventHandler(this.WhenSelectedTabChanged);

			// Source: the kind of file, where it is, and whether the uploaded file stays on the server.
			Header(this.ultraTabPageControl1, this.ultraLabel1, "Select the data to import", this.ultraLabel3, "Choose the kind of import and the file that holds the data.");
			Place(this.ultraTabPageControl1, this.ultraLabel12, 20, 70, 120, 20).Text = "Import type:";
			Place(this.ultraTabPageControl1, this.ultraCboImportType, 150, 68, 300, 22);
			Place(this.ultraTabPageControl1, this.radioLocal, 20, 105, 200, 20).Text = "A file on this computer:";
			Place(this.ultraTabPageControl1, this.txtFileLocation, 40, 128, 420, 22);
			Place(this.ultraTabPageControl1, this.cmdBrowseForLocalFile, 470, 127, 80, 24).Text = "Browse...";
			Place(this.ultraTabPageControl1, this.radioServer, 20, 162, 200, 20).Text = "A file on the server:";
			Place(this.ultraTabPageControl1, this.txtServerFile, 40, 185, 420, 22);
			Place(this.ultraTabPageControl1, this.cmdBrowseForServerDataFile, 470, 184, 80, 24).Text = "Browse...";
			Place(this.ultraTabPageControl1, this.chkSaveOnServer, 20, 222, 250, 20).Text = "Keep the uploaded file on the server";
			Place(this.ultraTabPageControl1, this.chkPublic, 40, 245, 250, 20).Text = "Other users may use the file";
			this.radioLocal.Checked = true;
			this.txtServerFile.ReadOnly = true;
			this.ultraCboImportType.ValueChanged += new EventHandler(this.ultraCboImportType_ValueChanged);
			this.radioLocal.CheckedChanged += new EventHandler(this.RadioLocalCheckedChanged);
			this.cmdBrowseForLocalFile.Click += new EventHandler(this.cmdBrowseForLocalFile_Click);
			this.cmdBrowseForServerDataFile.Click += new EventHandler(this.ButtonBrowseForServerDataFileClick);
			this.chkSaveOnServer.CheckedChanged += new EventHandler(this.CheckSaveOnServerCheckedChanged);

			// SQL Server login of the source database.
			Header(this.ultraTabPageControl2, this.ultraLabel21, "SQL Server login", this.ultraLabel22, "Sign in to the SQL Server that holds the data.");
			Place(this.ultraTabPageControl2, this.label4, 20, 72, 100, 20).Text = "Server:";
			Place(this.ultraTabPageControl2, this.lblServerName, 130, 72, 300, 20);
			Place(this.ultraTabPageControl2, this.label6, 20, 102, 100, 20).Text = "Login:";
			Place(this.ultraTabPageControl2, this.txtLogin, 130, 100, 250, 22);
			Place(this.ultraTabPageControl2, this.label11, 20, 132, 100, 20).Text = "Password:";
			Place(this.ultraTabPageControl2, this.txtPassword, 130, 130, 250, 22).UseSystemPasswordChar = true;
			Place(this.ultraTabPageControl2, this.cbxRememberPassword, 130, 160, 250, 20).Text = "Remember the password";
			this.txtLogin.TextChanged += new EventHandler(this.txtLogin_TextChanged);

			// GoldMine: the file of field definitions.
			Header(this.ultraTabPageControl3, this.ultraLabel33, "GoldMine fields", this.ultraLabel34, "Name the file of GoldMine's user field definitions.");
			Place(this.ultraTabPageControl3, this.chkGoldmineFields, 20, 72, 300, 20).Text = "Import the user-defined fields";
			Place(this.ultraTabPageControl3, this.txtGoldmineFields, 40, 98, 420, 22);
			Place(this.ultraTabPageControl3, this.btnGoldmineFields, 470, 97, 80, 24).Text = "Browse...";
			this.chkGoldmineFields.CheckedChanged += new EventHandler(this.chkGoldmineFields_CheckedChanged);
			this.btnGoldmineFields.Click += new EventHandler(this.btnGoldmineFields_Click);

			// Upload: the progress of sending the file to the server.
			Header(this.ultraTabPageControl4, this.ultraLabel10, "Uploading", this.ultraLabel11, "The file is being sent to the server.");
			Place(this.ultraTabPageControl4, this.ultraProgUploadCurStep, 20, 80, 530, 22);
			Place(this.ultraTabPageControl4, this.ultraProgUploadOverall, 20, 112, 530, 22);
			Place(this.ultraTabPageControl4, this.ultraLblUploadTimeLeft, 20, 142, 400, 20);
			Place(this.ultraTabPageControl4, this.ultraBtnUploadCancel, 470, 170, 80, 24).Text = "Cancel";
			this.ultraBtnUploadCancel.Click += new EventHandler(this.ultraBtnUploadCancel_Click);
			this.timerGetUploadStatus.Interval = 1000;
			this.timerGetUploadStatus.Tick += new EventHandler(this.timerGetUploadStatus_Tick);

			// Schema errors of the uploaded file.
			Header(this.ultraTabPageControl5, this.ultraLabel35, "Problems with the file", this.ultraLabel36, "The file's columns could not all be read.");
			Place(this.ultraTabPageControl5, this.gbxSchemaErrors, 20, 70, 530, 250).Text = "Errors";
			Place(this.gbxSchemaErrors, this.txtSchemaErrors, 10, 20, 510, 220);
			this.txtSchemaErrors.Multiline = true;
			this.txtSchemaErrors.ReadOnly = true;

			// Settings: the saved mapping to start from.
			Header(this.ultraTabPageControl6, this.ultraLabel13, "Import settings", this.ultraLabel14, "Start from the default settings, a saved settings file or blank.");
			Place(this.ultraTabPageControl6, this.ultraGbxSettingsFile, 20, 70, 530, 150).Text = "Settings";
			Place(this.ultraGbxSettingsFile, this.rdoSettingsFileDefault, 15, 25, 300, 20).Text = "Default settings";
			Place(this.ultraGbxSettingsFile, this.rdoSettingsFileBlank, 15, 50, 300, 20).Text = "Blank";
			Place(this.ultraGbxSettingsFile, this.rdoSettingsFileLoad, 15, 75, 300, 20).Text = "A settings file:";
			Place(this.ultraGbxSettingsFile, this.pnlSettingsFileLoad, 30, 98, 490, 30);
			Place(this.pnlSettingsFileLoad, this.ultraTxtSettingsFile, 0, 2, 300, 22).ReadOnly = true;
			Place(this.pnlSettingsFileLoad, this.ultraBtnSettingsFileSelect, 305, 1, 80, 24).Text = "Select...";
			Place(this.pnlSettingsFileLoad, this.ultraBtnLoadAdvanced, 390, 1, 90, 24).Text = "Advanced...";
			Place(this.ultraTabPageControl6, this.label17, 20, 232, 120, 20).Text = "Existing records:";
			Place(this.ultraTabPageControl6, this.cboImportOptions, 150, 230, 250, 22);
			Place(this.ultraTabPageControl6, this.lblMergeDescription, 150, 256, 400, 40);
			this.rdoSettingsFileLoad.CheckedChanged += new EventHandler(this.rdoSettingsFileLoad_CheckedChanged);
			this.ultraBtnSettingsFileSelect.Click += new EventHandler(this.ultraBtnSettingsFileSelect_Click);
			this.ultraBtnLoadAdvanced.Click += new EventHandler(this.ultraBtnLoadAdvanced_Click);

			// Mapping: the records to create (left), the source columns (middle) and the fields they fill (right).
			Header(this.ultraTabPageControl7, this.ultraLabel8, "Map the fields", this.ultraLabel9, "Drag the source columns onto the fields of the records to create.");
			this.ultraTabPageControl7.Padding = new Padding(0, 60, 0, 0);
			this.ultraPanel2.Dock = DockStyle.Fill;
			this.ultraTabPageControl7.Controls.Add(this.ultraPanel2);
			this.ultraPanel2.ClientArea.Controls.Add(this.splitContainer1);
			this.splitContainer1.Dock = DockStyle.Fill;
			this.splitContainer1.Size = new Size(700, 420);
			this.splitContainer1.Panel1MinSize = 180;
			this.splitContainer1.SplitterDistance = 180;
			this.splitContainer1.Panel1.Controls.Add(this.tvItems);
			this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
			this.splitContainer2.Dock = DockStyle.Fill;
			this.panel5.Dock = DockStyle.Top;
			this.panel5.Height = 26;
			Place(this.panel5, this.lblSourceFields, 2, 4, 50, 20).Text = "Table:";
			Place(this.panel5, this.ultraCboTables, 55, 2, 150, 22);
			this.splitContainer2.Panel1.Controls.Add(this.tvSource);
			this.splitContainer2.Panel1.Controls.Add(this.panel5);
			this.panel6.Dock = DockStyle.Top;
			this.panel6.Height = 26;
			Place(this.panel6, this.chkShowPreview, 2, 4, 110, 20).Text = "Show preview";
			Place(this.panel6, this.navActualData, 115, 2, 250, 22);
			Place(this.ultraTabPageControl7, this.lnkViewSource, 495, 34, 100, 20).Text = "View source";
			this.lnkViewSource.BringToFront();
			this.splitContainer2.Panel2.Controls.Add(this.tvMapping);
			this.splitContainer2.Panel2.Controls.Add(this.panel6);
			this.tvItems.Dock = DockStyle.Fill;
			this.tvSource.Dock = DockStyle.Fill;
			this.tvMapping.Dock = DockStyle.Fill;
			Place(this.ultraTabPageControl7, this.btnSave, 600, 30, 90, 24).Text = "Save";
			Place(this.ultraTabPageControl7, this.pnlLoading, 250, 200, 200, 40).Visible = false;
			Place(this.pnlLoading, this.ultraLabel2, 10, 10, 180, 20).Text = "Loading...";
			this.pnlLoading.BringToFront();

			this.colDefaultName.Name = "colDefaultName";
			this.colDefaultName.Caption = "Records";
			this.colDefaultName.Width = 170;
			this.tvItems.Columns.Add(this.colDefaultName);
			this.rowBindingImportObject.Name = "rowBindingImportObject";
			this.rowBindingImportObject.TypeName = "ImportObjectNew";
			this.rowBindingImportObject.CellBindings.Add(new ObjectCellBinding { Column = this.colDefaultName, Field = "DefaultName" });
			this.tvItems.RowBindings.Add(this.rowBindingImportObject);
			this.tvItems.GetChildren += new GetChildrenHandler(this.TreeviewItemsGetChildren);
			this.tvItems.GetRowData += new GetRowDataHandler(this.TreeviewItemsGetRowData);
			this.tvItems.GetAllowedRowDropLocations += new GetAllowedRowDropLocationsHandler(this.TreeviewItemsGetAllowedRowDropLocations);
			this.tvItems.RowDrop += new RowDropHandler(this.TreeviewItemsRowDrop);
			this.tvItems.GetAllowRowDrag += new GetAllowRowDragHandler(this.tvItems_GetAllowRowDrag);
			this.tvItems.GetRowDropEffect += new GetRowDropEffectHandler(this.tvItems_GetRowDropEffect);
			this.tvItems.RowDragEnter += new RowEventHandler(this.tvItems_RowDragEnter);
			this.tvItems.RowDragLeave += new RowEventHandler(this.tvItems_RowDragLeave);
			this.tvItems.KeyUp += new KeyEventHandler(this.TreeviewItemsKeyUp);
			this.tvItems.SelectionChanged += new EventHandler(this.tvItems_FocusRowChanged);

			this.colSource.Name = "colSource";
			this.colSource.Caption = "Source";
			this.colSampleData.Name = "colSampleData";
			this.colSampleData.Caption = "Sample";
			this.colSampleData.Active = false;
			this.tvSource.Columns.AddRange(new Column[] { this.colSource, this.colSampleData });
			this.rowBindingSourceItem.Name = "rowBindingSourceItem";
			this.rowBindingSourceItem.TypeName = "FieldExpression";
			this.rowBindingSourceItem.CellBindings.Add(new ObjectCellBinding { Column = this.colSource, Field = "SourceDisplay" });
			this.rowBindingSourceItem.CellBindings.Add(new ObjectCellBinding { Column = this.colSampleData, Field = "SampleData" });
			this.tvSource.RowBindings.Add(this.rowBindingSourceItem);
			this.tvSource.GetChildren += new GetChildrenHandler(this.tvSource_GetChildren);
			this.tvSource.GetRowData += new GetRowDataHandler(this.tvSource_GetRowData);
			this.tvSource.GetCellData += new GetCellDataHandler(this.tvSource_GetCellData);
			this.tvSource.GetAllowRowDrag += new GetAllowRowDragHandler(this.tvSource_GetAllowRowDrag);
			this.tvSource.QueryContinueDrag += new QueryContinueDragEventHandler(this.TreeviewSourceQueryContinueDrag);
			this.tvSource.SelectionChanged += new EventHandler(this.TreeviewSourceSelectionChanged);

			this.colDisplayName.Name = "colDisplayName";
			this.colDisplayName.Caption = "Field";
			this.colSourceDisplay.Name = "colSourceDisplay";
			this.colSourceDisplay.Caption = "Source";
			this.colSourceDisplay.CellEditor = this.cellEditor1;
			this.cellEditor1.Control = this.universalEditBox1;
			this.colSampleData2.Name = "colSampleData2";
			this.colSampleData2.Caption = "Sample";
			this.colSampleData2.Active = false;
			this.tvMapping.Columns.AddRange(new Column[] { this.colDisplayName, this.colSourceDisplay, this.colSampleData2 });
			this.rowBindField.Name = "rowBindField";
			this.rowBindField.TypeName = "FieldMap";
			this.rowBindField.CellBindings.Add(new ObjectCellBinding { Column = this.colDisplayName, Field = "DisplayName" });
			this.rowBindField.CellBindings.Add(new ObjectCellBinding { Column = this.colSourceDisplay, Field = "SourceData" });
			this.rowBindField.CellBindings.Add(new ObjectCellBinding { Column = this.colSampleData2, Field = "SampleData" });
			this.rowBindHeader.Name = "rowBindHeader";
			this.rowBindHeader.TypeName = "FieldMap";
			this.rowBindHeader.CellBindings.Add(new ObjectCellBinding { Column = this.colDisplayName, Field = "DisplayName" });
			this.rowBindingFieldExpression.Name = "rowBindingFieldExpression";
			this.rowBindingFieldExpression.TypeName = "FieldExpression";
			this.rowBindingFieldExpression.CellBindings.Add(new ObjectCellBinding { Column = this.colDisplayName, Field = "SourceDisplay" });
			this.tvMapping.RowBindings.AddRange(new RowBinding[] { this.rowBindField, this.rowBindHeader, this.rowBindingFieldExpression });
			this.tvMapping.GetBinding += new GetBindingHandler(this.tvMapping_GetBinding);
			this.tvMapping.GetChildren += new GetChildrenHandler(this.tvMapping_GetChildren);
			this.tvMapping.GetRowData += new GetRowDataHandler(this.tvMapping_GetRowData);
			this.tvMapping.GetCellData += new GetCellDataHandler(this.tvMapping_GetCellData);
			this.tvMapping.GetAllowedRowDropLocations += new GetAllowedRowDropLocationsHandler(this.TreeviewMappingGetAllowedRowDropLocations);
			this.tvMapping.RowDrop += new RowDropHandler(this.TreeviewMappingRowDrop);

			this.ultraCboTables.ValueChanged += new EventHandler(this.ultraCboTables_ValueChanged);
			this.chkShowPreview.CheckedChanged += new EventHandler(this.chkShowPreview_CheckedChanged);
			this.navActualData.IndexChanged += new EventHandler<NavigationControlEventArgs>(this.NavigationActualDataIndexChanged);
			this.lnkViewSource.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkViewSource_LinkClicked);
			this.btnSave.Click += new EventHandler(this.btnSave_Click);
			this.timerSelectItem.Interval = 200;
			this.timerSelectItem.Tick += new EventHandler(this.timerSelectItem_Tick);

			// The context menus of the trees and the save button's menu.
			this.ultraToolbarsManager2.DockWithinContainer = this;
			string[][] menus = new string[][] {
				new string[] { "contextItems", "AddAnItem", "AddLinkedItem", "Rename", "Unlink", "Delete" },
				new string[] { "contextMapping", "ClearCell", "SpecifyValue", "AddField" },
				new string[] { "contextSource", "ClearMappings", "SetLocal", "SetUTC", "ViewImportData" },
				new string[] { "contextSettings", "mnuSaveSettings", "mnuSaveSettingsAs", "LoadSettings", "ClearSettings" } };
			string[][] captions = new string[][] {
				new string[] { "AddAnItem", "Add an Item..." }, new string[] { "AddLinkedItem", "Add a Linked Item..." },
				new string[] { "Rename", "Rename" }, new string[] { "Unlink", "Unlink" }, new string[] { "Delete", "Delete" },
				new string[] { "ClearCell", "Clear" }, new string[] { "SpecifyValue", "Specify a Value..." },
				new string[] { "AddField", "Add a Field..." }, new string[] { "ClearMappings", "Clear Mappings" }, new string[] { "ViewImportData", "View Data..." },
				new string[] { "SetLocal", "Local Time" }, new string[] { "SetUTC", "UTC Time" },
				new string[] { "mnuSaveSettings", "Save Settings" }, new string[] { "mnuSaveSettingsAs", "Save Settings As..." },
				new string[] { "LoadSettings", "Load Settings..." }, new string[] { "ClearSettings", "Clear Settings" } };
			foreach (string[] caption in captions)
			{
				ButtonTool button = new ButtonTool(caption[0]);
				button.SharedProps.Caption = caption[1];
				this.ultraToolbarsManager2.Tools.Add(button);
			}
			foreach (string[] keys in menus)
			{
				PopupMenuTool menu = new PopupMenuTool(keys[0]);
				this.ultraToolbarsManager2.Tools.Add(menu);
				for (int i = 1; i < keys.Length; i++)
				{
					menu.Tools.AddTool(keys[i]);
				}
			}
			this.ultraToolbarsManager2.SetContextMenuUltra(this.tvItems, "contextItems");
			this.ultraToolbarsManager2.SetContextMenuUltra(this.tvMapping, "contextMapping");
			this.ultraToolbarsManager2.SetContextMenuUltra(this.tvSource, "contextSource");
			this.btnSave.PopupItemKey = this.btnSave2.PopupItemKey = "contextSettings";
			this.btnSave.PopupItemProvider = this.btnSave2.PopupItemProvider = this.ultraToolbarsManager2;
			this.ultraToolbarsManager2.ToolClick += new ToolClickEventHandler(this.ToolbarsManager2ToolClick);
			this.ultraToolbarsManager2.BeforeToolDropdown += new BeforeToolDropdownEventHandler(this.ToolbarsManager2BeforeToolDropdown);

			// Duplicates: the fields that find an existing record.
			Header(this.ultraTabPageControl8, this.ultraLabel27, "Duplicate checking", this.ultraLabel28, "Choose the fields that find a record that already exists.");
			Place(this.ultraTabPageControl8, this.lblDuplicateItems, 20, 72, 100, 20).Text = "Record:";
			Place(this.ultraTabPageControl8, this.cboDuplicateItems, 130, 70, 250, 22);
			Place(this.ultraTabPageControl8, this.chkFindDuplicates, 20, 100, 300, 20).Text = "Find duplicates of this record";
			Place(this.ultraTabPageControl8, this.pnlDupeCheckingOptions, 20, 125, 530, 260);
			Place(this.pnlDupeCheckingOptions, this.tvDuplicateFields, 0, 0, 530, 225);
			Place(this.pnlDupeCheckingOptions, this.chkDupesAllowBlanks, 0, 232, 400, 20).Text = "Blank values match";
			this.cboDuplicateItems.ValueChanged += new EventHandler(this.cboDuplicateItems_ValueChanged);
			this.chkFindDuplicates.CheckedChanged += new EventHandler(this.chkFindDuplicates_CheckedChanged);
			this.tvDuplicateFields.AfterCheck += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.tvDuplicateFields_AfterCheck);

			// Data validation: the values the fields would refuse.
			Header(this.ultraTabPageControl9, this.ultraLabel38, "Data validation", this.ultraLabel39, "The data is checked against the fields it goes to.");
			Place(this.ultraTabPageControl9, this.lblDataValidationHeader, 20, 68, 530, 20);
			Place(this.ultraTabPageControl9, this.progDataValidation, 20, 92, 530, 20);
			Place(this.ultraTabPageControl9, this.gridDataValidation, 20, 120, 530, 230);
			Place(this.ultraTabPageControl9, this.lblDataValidationStatus, 20, 356, 530, 20);
			Place(this.ultraTabPageControl9, this.chkIgnoreDataValidation, 20, 380, 400, 20).Text = "Import anyway";
			this.dataValidation.Band.Columns.AddRange(new object[] { new Infragistics.Win.UltraWinDataSource.UltraDataColumn("valid") { DataType = typeof(System.Drawing.Image) }, new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Summary"), new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Details") });
			this.gridDataValidation.DisplayLayout.BandsSerializer.Add(new Infragistics.Win.UltraWinGrid.UltraGridBand("", -1));
			this.gridDataValidation.DisplayLayout.Bands[0].Columns.AddRange(new object[] { new Infragistics.Win.UltraWinGrid.UltraGridColumn("valid"), new Infragistics.Win.UltraWinGrid.UltraGridColumn("Summary"), new Infragistics.Win.UltraWinGrid.UltraGridColumn("Details") { Editor = new Infragistics.Win.FormattedLinkLabel.FormattedLinkEditor(true) } });
			this.gridDataValidation.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.gridDataValidation_InitializeLayout);
			this.gridDataValidation.DataSource = this.dataValidation;
			this.chkIgnoreDataValidation.CheckedChanged += new EventHandler(this.chkIgnoreDataValidation_CheckedChanged);
			this.timerGetStatus.Interval = 1000;
			this.timerGetStatus.Tick += new EventHandler(this.timerGetStatus_Tick);

			// Import: start, progress and the outcome.
			Header(this.ultraTabPageControl10, this.ultraLabel24, "Import", this.ultraLabel25, "Start the import; its progress is shown below.");
			Place(this.ultraTabPageControl10, this.btnStartImport, 20, 70, 120, 26).Text = "Start Import";
			Place(this.ultraTabPageControl10, this.btnSave2, 150, 70, 100, 26).Text = "Save";
			Place(this.ultraTabPageControl10, this.progressBarUpload, 20, 106, 530, 22);
			Place(this.ultraTabPageControl10, this.ultraLblImportProgress, 20, 134, 530, 20);
			Place(this.ultraTabPageControl10, this.txtStatus, 20, 158, 530, 200);
			Place(this.ultraTabPageControl10, this.chkOpenFormDesigner, 20, 364, 400, 20).Text = "Open the form designer afterwards";
			this.txtStatus.Multiline = true;
			this.txtStatus.ReadOnly = true;
			this.txtStatus.ScrollBars = ScrollBars.Vertical;
			this.btnStartImport.Click += new EventHandler(this.ButtonStartClick);
			this.btnSave2.Click += new EventHandler(this.btnSave_Click);
			this.timerGetImportStatus.Interval = 1000;
			this.timerGetImportStatus.Tick += new EventHandler(this.timerGetImportStatus_Tick);

			// The navigation buttons under the pages, at the right.
			this.ClientSize = new Size(720, 540);
			this.ultraPanel1.Dock = DockStyle.Bottom;
			this.ultraPanel1.Size = new Size(720, 44);
			Place(this.ultraPanel1, this.ultraBtnBack, 456, 10, 80, 26).Text = "< Back";
			Place(this.ultraPanel1, this.ultraBtnNext, 540, 10, 80, 26).Text = "Next";
			Place(this.ultraPanel1, this.ultraBtnCancel, 628, 10, 80, 26).Text = "Cancel";
			this.ultraBtnBack.Anchor = this.ultraBtnNext.Anchor = this.ultraBtnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.ultraBtnBack.Click += new EventHandler(this.ultraBtnBack_Click);
			this.ultraBtnNext.Click += new EventHandler(this.ultraBtnNext_Click);
			this.ultraBtnCancel.Click += new EventHandler(this.ultraBtnCancel_Click);

			this.Controls.Add(this.tabWizard);
			this.Controls.Add(this.ultraPanel1);
			this.MinimumSize = new Size(600, 450);
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Import Wizard";
			this.Load += new EventHandler(this.WhenImportWizardLoads);
			this.FormClosing += new FormClosingEventHandler(this.CBImportWizard_FormClosing);
			this.FormClosed += new FormClosedEventHandler(this.ImportWizardFormClosed);
			this.ResumeLayout(false);
		}

		private void AddPage(UltraTabPageControl page, string key, string text)
		{
			UltraTab tab = new UltraTab(key, text);
			tab.TabPage = page;
			page.Dock = DockStyle.Fill;
			this.tabWizard.Controls.Add(page);
			this.tabWizard.Tabs.Add(tab);
		}

		private static void Header(Control page, Control title, string titleText, Control directions, string directionsText)
		{
			Place(page, title, 12, 10, 540, 22).Text = titleText;
			title.Font = new Font(SystemFonts.DefaultFont.FontFamily, 11f, FontStyle.Bold);
			Place(page, directions, 12, 34, 540, 20).Text = directionsText;
		}

		private static T Place<T>(Control parent, T control, int x, int y, int width, int height) where T : Control
		{
			control.Bounds = new Rectangle(x, y, width, height);
			Infragistics.Win.Misc.UltraPanel panel = parent as Infragistics.Win.Misc.UltraPanel;
			(panel != null ? panel.ClientArea : parent).Controls.Add(control);
			return control;
		}
	}
}
