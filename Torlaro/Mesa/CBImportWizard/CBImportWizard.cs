/*
 * Runs a multi-screen import wizard on a Windows Forms form, using the MesaApiUi passed to the
 * constructor for server and registry access. On load it restores the save-on-server choice from
 * the registry, creates and wires five background workers, fills the import type list with the
 * saved type selected, and refreshes the navigation buttons. While the wizard is open, toolbar and
 * context menu clicks are routed by tool key to item, field and settings actions, and each
 * dropdown is enabled, relabelled or suppressed from the current tree selection or wizard screen.
 * On closing it cancels running work, stops three timers and asks the server to delete the
 * uploaded data table. After the form has closed it writes splitter ratios and the chosen import
 * type back to the registry.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using Infralution.Controls.VirtualTree;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinDataSource;
using Infralution.Controls;
using MesaApi;
using MesaSystem;
using MesaUtilities;
using Mesa.CBImportWizard;
namespace Mesa.CBImportWizard

{
    #region CBImportWizard - main form
    /******************************************************
    * CBImportWizard - main form
    ******************************************************/

	public partial class CBImportWizard : System.Windows.Forms.Form
	{ 
        #region Members, Constructor and Destructor

		/// <summary>
		/// Indicates whether we should allow the parent objects for this
        /// form (if any) to be mapped 
		/// </summary>
		private bool allowParentMapping;
        /// <summary>
        /// Starts as Guid.Empty and is exposed read-only through ImportId.
        /// </summary>
        private System.Guid importId = System.Guid.Empty;
        /// <summary>
        /// Keys naming the wizard screens. GetCurrentKey's result is compared against them, as
        /// EnableSettingsDropDownMenu does with ScreenKeyMapping, so each value must match the key
        /// used for its screen.
        /// </summary>
        private const string ScreenKeySource = "ImportFile";
        private const string ScreenKeySQLLogin = "SQLLogin";
        private const string ScreenKeyGoldmineFields = "GmineFields";
        private const string ScreenKeyUpload = "Upload";
        private const string ScreenKeySchemaError = "SchemaError";
        private const string ScreenKeySettings = "DefaultSettings";
        private const string ScreenKeyMapping = "Mapping";
        private const string ScreenKeyDuplicates = "Duplicates";
        private const string ScreenKeyDataValidation = "DataValidation";
        private const string ScreenKeyImport = "Import";
        private const string ScreenKeyFinished = "Done";
        /// <summary>
        /// Aliases for the first and last screens: the source file screen and the finished screen.
        /// </summary>
        private const string ScreenKeyFirst = ScreenKeySource;
        private const string ScreenKeyLast = ScreenKeyFinished;
        private const int UploadByteSize = 100000;
        /// <summary>
        /// Configured in InitializeBackGroundWorkers with progress reporting and cancellation, and
        /// wired to WorkerProgressChanged, RunWorkerCompleted and DoWork.
        /// </summary>
        private BackgroundWorker_Import importWorker;

        //BackGrounduploaders for SQL and JET based imports
        private System.ComponentModel.BackgroundWorker uploadWorker;
        private MesaFile uploadFile;
        /// <summary>
        /// Unlike uploadWorker, this worker supports cancellation but does not report progress, so
        /// only completion reaches the form.
        /// </summary>
        private System.ComponentModel.BackgroundWorker sqlUploadWorker; 
        /// <summary>
        /// Set up like sqlUploadWorker: it can be cancelled, has no progress reporting and is
        /// handled through its completion event.
        /// </summary>
        private System.ComponentModel.BackgroundWorker prepareDataWorker;
        /// <summary>
        /// Supports cancellation and has DoWork and completion handlers only.
        /// </summary>
        private BackgroundWorker getStatusWorker;
        private RichTextBox richTextTranslator = new RichTextBox();
        /// <summary>
        /// Guid.Empty here means no data file id is held, and DeleteFromSql then makes no server
        /// call.
        /// </summary>
        private System.Guid importDataFileId = System.Guid.Empty;
        private System.Guid importSettingsFileId = System.Guid.Empty;
        /// <summary>
        /// Starts at UploadFileType.None, the same value GetImportType returns when nothing is
        /// selected.
        /// </summary>
        private MesaUtilities.UploadFileType selectedImportType = UploadFileType.None;
        private MesaApiUi mesaApiUI;
        private System.DateTime uploadStartTime = System.DateTime.MinValue;
        /// <summary>
        /// Starts at -1 before any message id has been recorded.
        /// </summary>
        private int lastMessageId = -1;
        private string _databaseName = string.Empty;
        /// <summary>
        /// Created in the constructor under the "ImportWizard" key.
        /// </summary>
        private MRUFormPosition _mruPosition;
        private bool canRestoreToSql = false;
        private int uploadStartPercent;
        private bool uploadedToSql = false;
        private bool dataPrepared = false;
        ImportUploadResults _uploadResults;
        ImportTables tableList;
        private bool showPreviewForm  = false;
        private bool supressEvents = false;
        private bool loadDefaults = true;
        private int nextObjectNumber;
        /// <summary>
        /// Per-form collections that start empty for each new wizard instance.
        /// </summary>
        private List<ImportObjectNew> objectList = new List<ImportObjectNew>();
        private List<int> topLevelObjectList = new List<int>();
        private Dictionary<int, List_FieldMaps> addedFields = new Dictionary<int, List_FieldMaps>();
        private List<SettingsLink> linkList = new List<SettingsLink>();
        /// <summary>
        /// Set by LoadSplittersFromRegistry the first time it runs, so saved positions are applied
        /// at most once per form.
        /// </summary>
        private bool splittersLoaded = false;
        private Row currentDraggedOverItemRow;
        private bool importComplete = false;
        /// <summary>
        /// readonly fixes only the array reference; the elements of the array can still be changed.
        /// </summary>
        private readonly int[] INVALIDITEMTYPES = new int[] { 1, 5, 53, 7, 58 };
        private List<DuplicateChecking> duplicateSettings = new List<DuplicateChecking>();
        /// <summary>
        /// Stays null until a list of data errors is assigned.
        /// </summary>
        List<ImportDataError> _dataErrors = null;
        private System.ComponentModel.BackgroundWorker _dataValidationWorker = null;

        /// <summary>
        /// Tells wether the form designer should be opened after the import is done
        /// </summary>
        public bool ShowFormDesigner
        {
            // Reads the checkbox on every call, so callers get its state at the time they ask.
            get
            {
                return chkOpenFormDesigner.Checked;
            }
        }

        /// <summary>
        /// Returns the id of the import.
        /// </summary>
        public System.Guid ImportId
        { 
            get 
            { 
                return importId;
            }
        }

        /// <summary>
        /// Delete the temp table for SQL imports
        /// </summary>
        private void DeleteFromSql()
        {
            // Guid.Empty means no data file id is held, so no delete request is sent to the
            // server.
            if (importDataFileId != Guid.Empty)
            {
                mesaApiUI.Import_DeleteTable(importDataFileId, false);
            }
        }


        /// <summary>
        /// Container for designer-created components, following the standard Windows Forms designer
        /// pattern.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        #region Member Variables

        /// <summary>
        /// Designer-declared controls. InitializeComponent, called from the constructor, assigns
        /// them.
        /// </summary>
        private Infragistics.Win.UltraWinTabControl.UltraTabControl tabWizard;
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl2;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl3;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl4;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label label3;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl6;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Label label7;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl8;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Label label10;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl9;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl10;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label8;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl11;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private Infragistics.Win.Misc.UltraButton ultraButton5;
        private Infragistics.Win.Misc.UltraButton ultraButton6;
        private Infragistics.Win.Misc.UltraButton ultraButton8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ListView listView6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.ListView listView7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private Infragistics.Win.Misc.UltraButton ultraButton10;
        private Infragistics.Win.Misc.UltraButton ultraButton12;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox5;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl7;
        private System.Windows.Forms.Panel panel12;
        private System.Windows.Forms.Label label39;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl12;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox6;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.Panel panel13;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.ProgressBar progressBar1;
        private Infragistics.Win.Misc.UltraButton ultraButton3;
        private Infragistics.Win.Misc.UltraButton ultraButton2;
        private Infragistics.Win.Misc.UltraButton ultraButton1;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox7;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.Label label40;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox9;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox10;
        private Infragistics.Win.Misc.UltraButton ultraButton9;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraTextEditor4;
        private System.Windows.Forms.RadioButton radioButton5;
        private System.Windows.Forms.RadioButton radioButton4;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.TextBox txtStatus;
        private Infragistics.Win.Misc.UltraButton ultraButton15;
        private System.Windows.Forms.ListView listView8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private Infragistics.Win.Misc.UltraButton ultraButton16;
        private Infragistics.Win.Misc.UltraButton ultraButton17;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label16;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox14;
        private Infragistics.Win.Misc.UltraButton cmdBrowseForLocalFile;
        private System.Windows.Forms.TextBox txtFileLocation;
        private Infragistics.Win.Misc.UltraButton cmdBrowseForServerDataFile;
        private System.Windows.Forms.TextBox txtServerFile;
        /// <summary>
        /// Its FocusRow and parent rows decide which item context menu entries are enabled, as
        /// EnableItemsContextMenu shows.
        /// </summary>
        private CustomTree tvItems;
        private CustomTree tvMapping;
        private Column colDefaultName;
        private ObjectRowBinding rowBindingImportObject;
        private Column colDisplayName;
        private Column colSourceDisplay;
        private Column colSource;
        private ObjectRowBinding rowBindingSourceItem;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager2;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Form_ImportWizard_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Form_ImportWizard_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Form_ImportWizard_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _Form_ImportWizard_Toolbars_Dock_Area_Bottom;
        private CellEditor cellEditor1;
        private UniversalEditBox universalEditBox1;
        /// <summary>
        /// One of the three timers disabled in CBImportWizard_FormClosing.
        /// </summary>
        private System.Windows.Forms.Timer timerGetImportStatus;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkPublic;
        /// <summary>
        /// Checked state comes from the registry in SetSaveOnServerOption and defaults to checked
        /// when no value is stored.
        /// </summary>
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkSaveOnServer;
        private NavigationControl navActualData;
        private Column colSampleData;
        private Column colSampleData2;
        private System.Windows.Forms.RadioButton radioServer;
        private CustomTree tvSource;
        private System.Windows.Forms.RadioButton radioLocal;
        private Mesa.CBImportWizard.MesaDropDownButton btnSave;
        private Infragistics.Win.Misc.UltraPanel ultraPanel1;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.Misc.UltraLabel ultraLabel3;
        private Infragistics.Win.Misc.UltraLabel ultraLabel8;
        private Infragistics.Win.Misc.UltraLabel ultraLabel9;
        private Infragistics.Win.Misc.UltraPanel ultraPanel2;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox3;
        private Infragistics.Win.Misc.UltraLabel ultraLabel17;
        private Infragistics.Win.Misc.UltraLabel ultraLabel18;
        private Infragistics.Win.Misc.UltraLabel ultraLabel4;
        private Infragistics.Win.Misc.UltraLabel ultraLabel5;
        /// <summary>
        /// The splitter positions of splitContainer1 and splitContainer2 are saved as width
        /// fractions when the form closes and restored by LoadSplittersFromRegistry.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.LinkLabel lnkViewSource;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox19;
        private Infragistics.Win.Misc.UltraLabel ultraLabel24;
        private Infragistics.Win.Misc.UltraLabel ultraLabel25;
        private Infragistics.Win.UltraWinProgressBar.UltraProgressBar progressBarUpload;
        private Infragistics.Win.Misc.UltraLabel ultraLblImportProgress;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox1;
        private Infragistics.Win.Misc.UltraLabel ultraLabel6;
        private Infragistics.Win.Misc.UltraLabel ultraLabel7;
        private Infragistics.Win.Misc.UltraLabel ultraLabel31;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Backs the ShowFormDesigner property.
        /// </summary>
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkOpenFormDesigner;
        private System.Windows.Forms.Timer timerSelectItem;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl5;
        private Infragistics.Win.Misc.UltraPanel ultraPanel3;
        private Infragistics.Win.Misc.UltraLabel ultraLabel10;
        private Infragistics.Win.Misc.UltraLabel ultraLabel11;
        private Infragistics.Win.Misc.UltraButton ultraBtnUploadCancel;
        private Infragistics.Win.UltraWinProgressBar.UltraProgressBar ultraProgUploadCurStep;
        private Infragistics.Win.Misc.UltraLabel ultraLblUploadTimeLeft;
        private System.Windows.Forms.PictureBox picFlower;
        /// <summary>
        /// Filled by the static LoadImportTypes overload; its Value is read back through
        /// GetImportType.
        /// </summary>
        private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboImportType;
        private Infragistics.Win.Misc.UltraLabel ultraLabel12;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl13;
        private Infragistics.Win.Misc.UltraPanel ultraPanel4;
        private Infragistics.Win.Misc.UltraLabel ultraLabel13;
        private Infragistics.Win.Misc.UltraLabel ultraLabel14;
        private Infragistics.Win.Misc.UltraGroupBox ultraGbxSettingsFile;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraTxtSettingsFile;
        private Infragistics.Win.Misc.UltraButton ultraBtnSettingsFileSelect;
        private System.Windows.Forms.RadioButton rdoSettingsFileLoad;
        private System.Windows.Forms.RadioButton rdoSettingsFileBlank;
        private System.Windows.Forms.RadioButton rdoSettingsFileDefault;
        private System.Windows.Forms.Panel pnlSettingsFileLoad;
        private Infragistics.Win.Misc.UltraButton ultraBtnLoadAdvanced;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor ultraCboTables;
        private Infragistics.Win.Misc.UltraLabel ultraLabel20;
        private Infragistics.Win.UltraWinProgressBar.UltraProgressBar ultraProgUploadOverall;
        private ObjectRowBinding rowBindingFieldExpression;
        private System.Windows.Forms.Timer timerGetUploadStatus;
        private ObjectRowBinding rowBindHeader;
        private ObjectRowBinding rowBindField;
        private System.Windows.Forms.Button btnStartImport;
        private Infragistics.Win.Misc.UltraButton ultraBtnBack;
        private Infragistics.Win.Misc.UltraButton ultraBtnNext;
        private Infragistics.Win.Misc.UltraButton ultraBtnCancel;
        private Infragistics.Win.Misc.UltraLabel ultraLabel15;
        private Infragistics.Win.Misc.UltraLabel lblSourceFields;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkShowPreview;
        private System.Windows.Forms.Panel pnlLoading;
        private Infragistics.Win.Misc.UltraLabel ultraLabel2;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl14;
        private Infragistics.Win.Misc.UltraPanel ultraPanel5;
        private Infragistics.Win.Misc.UltraLabel ultraLabel21;
        private Infragistics.Win.Misc.UltraLabel ultraLabel22;
        private Infragistics.Win.Misc.UltraLabel ultraLabel16;
        private Infragistics.Win.Misc.UltraLabel ultraLabel19;
        private System.Windows.Forms.Label lblServerName;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtLogin;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox cbxRememberPassword;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl15;
        private Infragistics.Win.Misc.UltraLabel lblDuplicateItems;
        private System.Windows.Forms.Panel pnlDupeCheckingOptions;
        private System.Windows.Forms.CheckBox chkFindDuplicates;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor cboDuplicateItems;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox2;
        private Infragistics.Win.Misc.UltraLabel ultraLabel27;
        private Infragistics.Win.Misc.UltraLabel ultraLabel28;
        private Infragistics.Win.Misc.UltraLabel ultraLabel23;
        private Infragistics.Win.Misc.UltraLabel ultraLabel26;
        private Infragistics.Win.UltraWinTree.UltraTree tvDuplicateFields;
        private Infragistics.Win.Misc.UltraLabel ultraLabel29;
        private System.Windows.Forms.CheckBox chkDupesAllowBlanks;
        private Mesa.CBImportWizard.MesaDropDownButton btnSave2;
        private System.Windows.Forms.GroupBox groupBox1;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor cboImportOptions;
        private System.Windows.Forms.Label label17;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl16;
        private Infragistics.Win.Misc.UltraPanel ultraPanel6;
        private Infragistics.Win.Misc.UltraLabel ultraLabel33;
        private Infragistics.Win.Misc.UltraLabel ultraLabel34;
        private Infragistics.Win.Misc.UltraLabel ultraLabel30;
        private Infragistics.Win.Misc.UltraLabel ultraLabel32;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox4;
        private Infragistics.Win.Misc.UltraButton btnGoldmineFields;
        private System.Windows.Forms.TextBox txtGoldmineFields;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor chkGoldmineFields;
        private Infragistics.Win.Misc.UltraLabel lblMergeDescription;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl17;
        private Infragistics.Win.Misc.UltraPanel ultraPanel7;
        private Infragistics.Win.Misc.UltraLabel ultraLabel35;
        private Infragistics.Win.Misc.UltraLabel ultraLabel36;
        private Infragistics.Win.Misc.UltraGroupBox gbxSchemaErrors;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor txtSchemaErrors;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl18;
        private Infragistics.Win.Misc.UltraLabel lblDataValidationHeader;
        private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox8;
        private Infragistics.Win.Misc.UltraLabel ultraLabel38;
        private Infragistics.Win.Misc.UltraLabel ultraLabel39;
        private Infragistics.Win.UltraWinProgressBar.UltraProgressBar progDataValidation;
        private System.Windows.Forms.CheckBox chkIgnoreDataValidation;
        private System.Windows.Forms.Timer timerGetStatus;
        private Infragistics.Win.UltraWinGrid.UltraGrid gridDataValidation;
        private Infragistics.Win.UltraWinDataSource.UltraDataSource dataValidation;
        private Infragistics.Win.Misc.UltraLabel lblDataValidationStatus;
        #endregion

        /// <summary>
        /// Implements the constructor for the Import Wizard.
        /// </summary>
        /// <param name="mesaApiUI">The API used to access the server</param>

        public CBImportWizard(MesaApiUi mesaApiUI)
		{
            // The API reference is stored before the designer code runs, so later handlers can use
            // mesaApiUI.
            this.mesaApiUI = mesaApiUI;
			InitializeComponent();
            // Created after InitializeComponent, so the form and its controls already exist when
            // they are passed in.
            _mruPosition = new MRUFormPosition(this, "ImportWizard");
        }

        #region event handler

        /// <summary>
        /// Anything that should happen once the form is loaded and able to receive inputs
        /// It is done in here so that all the inputs needed for the source files are available
        /// It is called after all object are initialized before the application becomes idle to be able to receive inputs from user.
        /// </summary>
        private void WhenImportWizardLoads(object sender, System.EventArgs e)
        {
            // The registry-based checkbox state is set before anything else on load.
            SetSaveOnServerOption();

            // Must run before any worker is used. CBImportWizard_FormClosing reads
            // uploadWorker.IsBusy, and this call is what creates that worker.
            InitializeBackGroundWorkers();
            LoadImportTypes();
            // Runs last, so the navigation buttons reflect the import type that was just selected.
            EnableNavButtons();
        }

        private void SetSaveOnServerOption()
        {
            // Reads the "SaveOnServer" value under the "FindCSV" registry section.
            string strSaveOnServer = mesaApiUI.RegistryGetKeyValue("FindCSV", "SaveOnServer");
            if (!string.IsNullOrEmpty(strSaveOnServer))
            {
                bool bResult = false;
                // Compared without regard to case: "True" or "TRUE" checks the box, while any
                // other non-empty text such as "yes" or "1" clears it.
                if (strSaveOnServer.ToLower() == "true")
                {
                    bResult = true;
                }
                this.chkSaveOnServer.Checked = bResult;
            }
            else
            {
                // An empty or absent registry value leaves the option turned on.
                this.chkSaveOnServer.Checked = true;
            }
        }

        /// <summary>
        /// any background worker used by the wizard is initialized
        /// </summary>
        private void InitializeBackGroundWorkers()
        {
            //Initialize background uploader
            uploadWorker = new System.ComponentModel.BackgroundWorker();
            // The upload worker is the only one here besides importWorker that reports progress,
            // which goes to uploadWorker_ProgressChanged.
            uploadWorker.WorkerReportsProgress = true;
            uploadWorker.WorkerSupportsCancellation = true;
            uploadWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(uploadWorker_ProgressChanged);
            uploadWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(uploadWorker_RunWorkerCompleted);
            uploadWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(uploadWorker_DoWork);

            // No ProgressChanged handler is attached, so this worker signals only through its
            // completion handler.
            sqlUploadWorker = new System.ComponentModel.BackgroundWorker();
            sqlUploadWorker.WorkerSupportsCancellation = true;
            sqlUploadWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(sqlUploadWorker_RunWorkerCompleted);
            sqlUploadWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(sqlUploadWorker_DoWork);

            prepareDataWorker = new System.ComponentModel.BackgroundWorker();
            prepareDataWorker.WorkerSupportsCancellation = true;
            prepareDataWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(prepareDataWorker_RunWorkerCompleted);
            prepareDataWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(prepareDataWorker_DoWork);

            // BackgroundWorker_Import receives the same progress and cancellation settings as a
            // standard BackgroundWorker.
            importWorker = new BackgroundWorker_Import();
            importWorker.WorkerReportsProgress = true;
            importWorker.WorkerSupportsCancellation = true;
            importWorker.ProgressChanged += new ProgressChangedEventHandler(WorkerProgressChanged);
            importWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);
            importWorker.DoWork += new DoWorkEventHandler(DoWork);

            // Has no progress reporting; its result comes back through
            // getStatusWorker_RunWorkerCompleted.
            getStatusWorker = new BackgroundWorker();
            getStatusWorker.WorkerSupportsCancellation = true;
            getStatusWorker.DoWork += new DoWorkEventHandler(getStatusWorker_DoWork);
            getStatusWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(getStatusWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Restores the splitter positions saved in the registry
        /// </summary>
        private void LoadSplittersFromRegistry()
        {
            // The flag is set before the registry read, so a missing or bad value still counts as
            // loaded and the read is never repeated.
            if (!splittersLoaded)
            {
                splittersLoaded = true;
                // The value has the form "import;mapping", matching the fractions
                // ImportWizardFormClosed writes, for example "0.35;0.5".
                string strSplitters = this.mesaApiUI.RegistryGetKeyValue("ImportWizard", "Splitters");
                if (!string.IsNullOrEmpty(strSplitters))
                {
                    string[] arrSplitters = strSplitters.Split(new char[] { ';' });
                    double pctImport = 0;
                    double pctMapping = 0;
                    // A missing part leaves its fraction at 0, and ParseDouble returns 0 for text
                    // it cannot parse, so both cases fall through to the range checks below.
                    if (arrSplitters.Length > 0)
                    {
                        pctImport = MesaUtilsBase.ParseDouble(arrSplitters[0], 0);
                    }
                    if (arrSplitters.Length > 1)
                    {
                        pctMapping = MesaUtilsBase.ParseDouble(arrSplitters[1], 0);
                    }
                    // Only fractions strictly between 0 and 1 are applied. For "0.35" and a
                    // splitContainer1 width of 800, SplitterDistance becomes (int)(800 * 0.35) =
                    // 280; a value of 0 or 1 leaves the designer position unchanged.
                    if ((pctImport > 0) && (pctImport < 1))
                    {
                        splitContainer1.SplitterDistance = (int)(splitContainer1.Width * pctImport);
                    }
                    // The mapping fraction is applied against splitContainer2's own width, not
                    // splitContainer1's.
                    if ((pctMapping > 0) && (pctMapping < 1))
                    {
                        splitContainer2.SplitterDistance = (int)(splitContainer2.Width * pctMapping);
                    }
                }
            }
        }

        private void LoadImportTypes()
        {
            // Fills the combo first, so the saved value set below can match one of its items.
            LoadImportTypes(ultraCboImportType);

            // AccessFiles is the default when the registry has no stored import type.
            UploadFileType importType = UploadFileType.AccessFiles;

            string importTypeText = string.Empty;
            // The ref overload fills importTypeText and returns whether the value was read.
            // AccessFiles is also the fallback if the text does not parse; the closing handler
            // writes the type's integer as text.
            if (mesaApiUI.RegistryGetKeyValue("ImportWizard", "ImportType", ref importTypeText))
            {
                importType = MesaUtilsBase.ParseEnumerator(importTypeText, UploadFileType.AccessFiles);
            }

            ultraCboImportType.Value = importType;
        }


        /// <summary>
        /// this function loads the import types that are applicable to the server. 
        /// </summary>
        public static void LoadImportTypes(Infragistics.Win.UltraWinEditors.UltraComboEditor cbo)
        {
            // BeginUpdate and EndUpdate group the clear and the adds into a single update of the
            // control.
            cbo.BeginUpdate();
            cbo.Items.Clear();
            // Enum.GetValues returns aliased enum members once per name, so Distinct keeps only
            // one entry for each underlying value.
            foreach (UploadFileType enumVal in Enum.GetValues(typeof(UploadFileType)).Cast<UploadFileType>().Distinct())
            {
                int typeValue = (int)enumVal;
                // Only underlying values 0, 1, 3 and 4 are listed. Any other value, such as 2 or a
                // negative number, never appears in the combo.
                if ((typeValue >= 0 && typeValue <= 1) || (typeValue >= 3 && typeValue <= 4))
                {
                    // Each item stores the enum value as its data and shows the enum's description
                    // text.
                    cbo.Items.Add(enumVal, MesaUtilsBase.GetEnumDescription(enumVal));
                }
            }
            cbo.EndUpdate();
        }

        public UploadFileType GetImportType()
        {
            // Instance shortcut that reads this form's own import type combo.
            return GetImportType(ultraCboImportType);
        }

        public static UploadFileType GetImportType(Infragistics.Win.UltraWinEditors.UltraComboEditor cbo)
        {
            // A null Value means nothing is selected and maps to None. Otherwise ParseEnumerator
            // converts the value, with None as its fallback.
            if (cbo.Value == null)
            {
                return MesaUtilities.UploadFileType.None;
            }
            else
            {
                return MesaUtilsBase.ParseEnumerator(cbo.Value, MesaUtilities.UploadFileType.None);
            }
        }

        /// <summary>
        /// Form is closing
        /// </summary>
        private void ImportWizardFormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Each splitter position is saved as a fraction of its container width and rounded to
            // three places. For example, 280 / 800 gives 0.35, which LoadSplittersFromRegistry
            // later turns back into 280 at that width.
            double pctImport = (double)splitContainer1.SplitterDistance / (double)splitContainer1.Width;
            pctImport = Math.Round(pctImport, 3);

            // With a zero width the division gives NaN or infinity, and
            // LoadSplittersFromRegistry's 0-to-1 range check then discards that value.
            double pctMapping = (double)splitContainer2.SplitterDistance / (double)splitContainer2.Width;
            pctMapping = Math.Round(pctMapping, 3);

            string strSplitters = string.Format("{0};{1}", pctImport, pctMapping);
            this.mesaApiUI.RegistrySetKeyValue("ImportWizard", "Splitters", strSplitters);

            // None is never written, so the previously saved import type stays in the registry
            // when nothing is selected.
            UploadFileType ut = GetImportType();
            if (ut != UploadFileType.None)
            {
                // The variable is reused here and now holds the enum's integer as text, for
                // example "3", rather than splitter data.
                strSplitters = ((int) ut).ToString();
                this.mesaApiUI.RegistrySetKeyValue("ImportWizard", "ImportType", strSplitters);
            }
        }


        /// <summary>
        /// Windows Forms raises FormClosing before FormClosed, so this cleanup runs before the
        /// registry values are written.
        /// </summary>
        private void CBImportWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            // CancelAsync only requests cancellation, so the worker may still be running when the
            // following steps execute.
            if (uploadWorker.IsBusy)
            {
                uploadWorker.CancelAsync();
            }
            CancelImport();
            // The timers are disabled so their tick handlers do not run while the form is being
            // torn down.
            timerGetImportStatus.Enabled = false;
            timerSelectItem.Enabled = false;
            timerGetUploadStatus.Enabled = false;
            // Runs last, after workers and timers have been told to stop.
            DeleteFromSql();

        }

        /// <summary>
        /// when a context menu item is clicked
        /// </summary>
        private void ToolbarsManager2ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            // Each click is dispatched on the tool key, and keys with no case are ignored.
            switch (e.Tool.Key)
            {
                case "ClearMappings":
                    ClearSourceMappingSelected();
                    break;
                case "ViewImportData":
                    ShowImportData();
                    break;
                case "SetUTC":
                    // SetUTC and SetLocal pass their own key, so the called method can tell which
                    // date setting was chosen.
                    SetSourceFieldDateTypeSelected(e.Tool.Key);
                    break;
                case "SetLocal":
                    SetSourceFieldDateTypeSelected(e.Tool.Key);
                    break;
                case "AddAnItem":
                    AddItem(true);
                    break;
                case "AddLinkedItem":
                    AddLinkedItem();
                    break;
                case "Rename":
                    // Starts editing the first cell of the focused item row, which is how renaming
                    // works.
                    tvItems.EditFirstCellInFocusRow();
                    break;
                case "Unlink":
                    UnlinkItem();
                    break;
                case "Delete":
                    DeleteItem();
                    break;
                case "ClearCell":
                    ClearFieldMappingSelected();
                    break;
                case "SpecifyValue":
                    SpecifyFieldValue();
                    break;
                case "AddField":
                    AddNewField();
                    break;
                case "mnuSaveSettings":
                    SettingsFileSave();
                    break;
                case "mnuSaveSettingsAs":
                    SettingsFileSaveAs();
                    break;
                case "ClearSettings":
                    ClearSourceMappingAll();
                    break;
                case "LoadSettings":
                    SettingsFileLoad();
                    break;
                default:
                    break;

            }
            // Runs after every tool click, including unmatched keys, so the navigation buttons
            // follow any change the action made.
            this.EnableNavButtons();


        }

        /// <summary>
        /// Enable and disable context menu items
        /// </summary>
        private void ToolbarsManager2BeforeToolDropdown(object sender, Infragistics.Win.UltraWinToolbars.BeforeToolDropdownEventArgs e)
        {
            // Each helper returns the value for e.Cancel; true suppresses the dropdown. Keys
            // without a case leave e.Cancel unchanged.
            switch (e.Tool.Key)
            {
                // "contextItems" and "AddItem" share the item menu setup.
                case "contextItems":
                case "AddItem":
                    e.Cancel = EnableItemsContextMenu();
                    break;

                case "contextMapping":
                    e.Cancel = EnableFieldsContextMenu();
                    break;

                case "contextSource":
                    e.Cancel = EnableSourceContextMenu();
                    break;

                case "contextSettings":
                    e.Cancel = EnableSettingsDropDownMenu();
                    break;

                default:
                    break;
            }
        } 


        /// <summary>
        /// Enable and disable the context menu items
        /// </summary>
        private bool EnableItemsContextMenu()
        {
            // Linked-item, delete and rename actions all need a focused item row.
            bool bItem = tvItems.FocusRow != null;

            // Enable and disable the appropriate nodes
            EnableMenuItem("AddLinkedItem", bItem);
            EnableMenuItem("Delete", bItem);
            EnableMenuItem("Rename", bItem);

            // deal with the UNLINK option
            const string itemToUnlink = "Unlink";
            string unlinkText = itemToUnlink;
            bool bUnlink = false;
            // Unlink applies only to rows that have both a parent and a grandparent row; top-level
            // items and their direct children cannot be unlinked.
            if (bItem && tvItems.FocusRow.ParentRow != null && tvItems.FocusRow.ParentRow.ParentRow != null)
            {
                bUnlink = true;
                ImportObjectNew nextUpObj = tvItems.FocusRow.ParentRow.Item as ImportObjectNew;
                if (nextUpObj != null)
                {
                    // When the parent row holds an ImportObjectNew with a non-empty DefaultName,
                    // the menu text names it, for example "Unlink from Orders"; otherwise it stays
                    // "Unlink".
                    if (!string.IsNullOrEmpty(nextUpObj.DefaultName))
                    {
                        unlinkText = string.Format("Unlink from {0}", nextUpObj.DefaultName);
                    }
                }
            }
            // The text is also set when the entry is disabled, which replaces any parent name left
            // over from an earlier opening.
            EnableMenuItem(itemToUnlink, bUnlink);
            SetMenuItemText(itemToUnlink, unlinkText);

            return false;	// Return false to continue showing the context menu
        }

        /// <summary>
        /// Enable and disable the context menu items for the field mapping context menu
        /// </summary>
        private bool EnableFieldsContextMenu()
        {
            // The currently selected field map is passed to each enable check.
            FieldMap fieldMap = GetSelectedFieldMap();

            // Enable and disable the appropriate nodes
            EnableMenuItem("SpecifyValue", CanSpecifyFieldValue(fieldMap));
            // "ClearCell" is enabled only when FieldMap.HasFieldMappings reports mappings for the
            // selected map.
            EnableMenuItem("ClearCell", FieldMap.HasFieldMappings(fieldMap));
            EnableMenuItem("AddField", EnableAddFieldButton());
            return false;	// Return false to continue showing the context menu
        }

        /// <summary>
        /// Enable and disable the context menu items for the source context menu
        /// </summary>
        private bool EnableSourceContextMenu()
        {
            FieldExpression sourceFieldExpression = GetSelectedSourceField();
            // With no source field selected, the menu is not shown at all instead of being shown
            // with everything disabled.
            if (sourceFieldExpression == null)
            {
                return true; // do not show the context menu
            }
            // Exactly one of SetUTC and SetLocal is visible, offering to switch the field to the
            // setting it does not have now.
            ShowMenuItem("SetUTC", !sourceFieldExpression.IsUtcDate);
            ShowMenuItem("SetLocal", sourceFieldExpression.IsUtcDate);
            // Mappings can be cleared only from a source field that is currently mapped.
            EnableMenuItem("ClearMappings", IsMapped(sourceFieldExpression));
            return false;	// Return false to continue showing the context menu

        }

        /// <summary>
        /// Show the correct menu items for the Dropdowns in the Settings Phase
        /// </summary>
        private bool EnableSettingsDropDownMenu()
        {  
            // "ClearSettings" is available only while the mapping screen is current.
            bool bDefaultSettings = GetCurrentKey() == ScreenKeyMapping;
            EnableMenuItem("ClearSettings", bDefaultSettings);

            return false;	// Return false to continue showing the context menu
        }
        #endregion
	}

    #endregion     
}
