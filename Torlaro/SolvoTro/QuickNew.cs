/*
 * A dialog that builds an entry form for one object type from a server-supplied field list, then
 * creates a new item, saves an existing one, or creates one and links it to another object. The
 * caller constructs it, calls one of the Initialize overloads, and then shows it. Initialize
 * fetches the fields, builds one label-and-control row per field inside tableCtrl, sizes the form,
 * creates a placeholder item with default values, attaches required-field validators and loads the
 * controls. OnSave validates and then picks NewAndLink, Save or New from the form's state. In
 * profile mode the OK button is hidden and "Set Fields" hands the entered values back through
 * FieldsToSave without saving anything.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Domain;
using Mesa;
using MesaUtilities;
using CBPresenter;
using MesaApi;
using MesaUI;

namespace SolvoTro
{
    public class QuickNew : Form
    {

        /// <summary>
        /// Registry key names under the "QuickNew" section. GetAutoOpenKey picks the link variant
        /// whenever there is an object to link to, so the load and save steps always use the same
        /// key.
        /// </summary>
        private readonly string AUTOOPENNEWKEY = "AutoOpenNew";
        private readonly string AUTOOPENLINKNEWKEY = "AutoOpenCopyTo";
        /// <summary>
        /// Must be set before the form is shown, because QuickNew_Load reads it to decide whether
        /// chkOpenNew is visible, and OnSave reads it to decide whether to store the checkbox
        /// value.
        /// </summary>
        private bool _showOpenItemOption = false;
        /// <summary>
        /// A single request manager instance used here for schema lookups, create permissions and
        /// server registry reads.
        /// </summary>
        private CBRestRequestManager _requestManager = MesaApi.OutlookRequestManager.Instance;
        private MRUFormPosition _mruFormPosition;
        public bool testFlag = false;

        /// <summary>
        /// Set only by the Initialize overload that takes an id. A non-empty value skips the
        /// create-permission check in QuickNew_Load and makes OnSave call Save instead of New.
        /// </summary>
        private Guid _currentObjectID = Guid.Empty;

        /// <summary>
        /// Refilled by InitializeValidators on each Initialize and ReInitialize, and checked by
        /// ValidateForm before saving.
        /// </summary>
        private List<IFieldValidator> _validators = new List<IFieldValidator>();

        #region Fields

        /// <summary>
        /// Holds the placeholder id returned by NewPlaceholder in Initialize.
        /// </summary>
        private Guid _objectID = Guid.Empty;

        private int _objectType = 0;

        MesaApiUi _synetraApiUi = null;

        /// <summary>
        /// Next tab index for a value control. Each row that actually gets a control takes one and
        /// advances it.
        /// </summary>
        private int _tabStopIndex = 1;

        /// <summary>
        /// When this is set and its GuidId is not empty, OnSave creates and links the item, and the
        /// link variant of the auto-open key is used.
        /// </summary>
        private NameGuidType _objectToLinkTo = null;


        // the field type for the item name
        private const int FIELDTYPE_NAME = 1026;
        // the index of the value column
        private const int CELLIDX_VALUECOL = 1;
 
        /// <summary>
        /// _deltaHeight is the form height minus the table height, measured in the constructor.
        /// RecalcLayout adds it back so the toolbar and buttons always fit, capped at _maxHeight.
        /// </summary>
        private int _deltaHeight = 0;
        private int _maxHeight = 650;
        private int _minWidth = 458 + 4;

        #endregion

        #region Properties

        /// <summary>
        /// Get/set to show the open new item option. Only after shown,
        /// inspect the OpenNewItem property
        /// </summary>
        public bool ShowOpenItemOption
        {
            get { return _showOpenItemOption; }
            set { _showOpenItemOption = value; }
        }

        /// <summary>
        /// Read the value of the open new item option after the
        /// form has been shown.
        /// </summary>
        public bool OpenNewItem
        {
            // When ShowOpenItemOption is false the checkbox is hidden but keeps its designer
            // state, which is checked, so this still returns true unless code changes it.
            get { return chkOpenNew.Checked; }
        }

        /// <summary>
        /// Constructor (public)
        /// </summary>
        public QuickNew(int objectType, bool profileDoc = false)
        {
            // In profile mode OK is hidden and Set Fields is shown; otherwise Set Fields is
            // hidden. The table is wrapped in its scrolling panel before _deltaHeight is measured.
            InitializeComponent();
            _objectType = objectType;

            // Change render to format menu
            toolStrip.Renderer = new CBToolStripRenderer();

            //avoids scrollbar being shown on init
            tableCtrl.AutoScroll = false;

            //container for tableCtrl
            tableCtrl.Parent = this;
            if (profileDoc)
            {
                btnOK.Hide();
            }
            else
            {
                btnGetFields.Hide();
            }
            // Moves tableCtrl into a panel at most 210 pixels tall. Turning off the table's own
            // AutoScroll above means only the panel scrolls.
            CreateScrollingPanel();

            _deltaHeight = this.Height - tableCtrl.Height;

            // Remembers the form position under the "QuickNew" name.
            _mruFormPosition = new MRUFormPosition(this, "QuickNew");

            tableCtrl.MesaPluginWork += new MesaPluginWorkEventHandler(this.OnSynetraPluginWork);
        }

        /// <summary>
        /// Linking constructor. The copy-to process created here is only initialized at the end of
        /// Initialize, after LoadControls, so its DataLoaded handler finds the controls already in
        /// place.
        /// </summary>
        public QuickNew(int objectType, NameGuidType objectToLinkTo) :
            this(objectType, false)
        {
            _objectToLinkTo = objectToLinkTo;
            _copyToProcess = new CBPresenter.CopyToProcess();
            _copyToProcess.DataLoaded += new EventHandler(OnCopyToProcessDataLoaded);
        }

        CBPresenter.CopyToProcess _copyToProcess;

        /// <summary>
        /// Sets each control in tableCtrl.Controls whose FieldId is a key of the loaded values.
        /// Keys with no matching control are passed on through MoreFieldValues. For example, values
        /// for A, B and C with controls for A and C set A and C and leave {B} in MoreFieldValues.
        /// The removals work on a copy of the dictionary, so _copyToProcess.Values keeps every
        /// entry.
        /// </summary>
        void OnCopyToProcessDataLoaded(object sender, EventArgs e)
        {
            Dictionary<string, object> moreFieldValues = new Dictionary<string, object>(_copyToProcess.Values);

            for (int i = 0; i < tableCtrl.Controls.Count; i++)
            {
                ICBControl cbControl = tableCtrl.Controls[i] as ICBControl;

                if (cbControl != null && moreFieldValues.ContainsKey(cbControl.FieldId))
                {
                    moreFieldValues.Remove(cbControl.FieldId);
                }

                if (cbControl != null && _copyToProcess.Values.ContainsKey(cbControl.FieldId))
                {
                    cbControl.Value = _copyToProcess.Values[cbControl.FieldId];
                }
            }
            tableCtrl.MoreFieldValues = moreFieldValues;
        }

        void OnSynetraPluginWork(object sender, EventArgs e)
        {
            MesaWorkEventArgs args = e as MesaWorkEventArgs;

            if (args != null)
            {
                if (args.WorkType == MesaWorkType.ApproveTimeCard)
                {
                }
            }
        }


        #endregion

        #region Interface

        /// <summary>
        /// Returns the object created
        /// </summary>
        public MesaUtilities.NameGuidType CreatedItem
        {
            // The item held by tableCtrl after a save, taken from its LoadedItem.
            get { return tableCtrl.LoadedItem; }
        }

        /// <summary>
        /// The height is fixed by making the minimum and maximum heights equal, while the width can
        /// grow from _minWidth. For example, with a table 300 high and a delta of 90 the form
        /// becomes 390 high; with a table 700 high it is capped at 650 and the panel scrolls.
        /// </summary>
        private void RecalcLayout()
        {
            int nHeight = Math.Min(_maxHeight, this.tableCtrl.Height + _deltaHeight);
            MinimumSize = new Size(_minWidth, nHeight);
            MaximumSize = new Size(99999, nHeight);
            Height = nHeight;
        }

        /// <summary>
        /// The order matters. _synetraApiUi is stored first because BuildTableControl returns early
        /// while it is null. The placeholder and defaults come before the validators and
        /// LoadControls, and the copy-to process starts last. objectTypes[0] assumes the type list
        /// is not empty. OK starts disabled in the designer and is only enabled here.
        /// </summary>
        public void Initialize(MesaApiUi synetraApiUi)
        {
            _synetraApiUi = synetraApiUi;
            // set the form text
            SchemaObject[] objectTypes = _requestManager.GetObjectTypeList(false, _objectType);
            this.Text = string.Format("New {0}", objectTypes[0].SingularName);

            Icon = _synetraApiUi.ImageManager.GetIcon(_objectType, ImageSize.Medium);
            ShowIcon = Icon != null;

            BuildTableControl();

            this.RecalcLayout();

            this.tableCtrl.Initialize(synetraApiUi);
            this.tableCtrl.ForceEditRights = true;

            _objectID = this.tableCtrl.Controller.NewPlaceholder(_objectType);
            this.tableCtrl.Controller.LoadDefaultValues(_objectType);

            this.InitializeValidators();

            this.tableCtrl.LoadControls();

            if (_copyToProcess != null)
            {
                _copyToProcess.Initialize(_synetraApiUi, _objectType, _objectToLinkTo);
            }

            this.btnOK.Enabled = true;
            ActiveControl = tableCtrl;
        }

        /// <summary>
        /// Runs the same steps as Initialize but creates no placeholder, loads no defaults and
        /// starts no copy-to process. Values already stored in the controller, for example by
        /// BackupControlValues, therefore survive a rebuild. ActiveControl is not changed here.
        /// </summary>
        public void ReInitialize(MesaApiUi synetraApiUi)
        {
            _synetraApiUi = synetraApiUi;
            // set the form text
            SchemaObject[] objectTypes = _requestManager.GetObjectTypeList(false, _objectType);
            this.Text = string.Format("New {0}", objectTypes[0].SingularName);

            Icon = _synetraApiUi.ImageManager.GetIcon(_objectType, ImageSize.Medium);
            ShowIcon = Icon != null;

            BuildTableControl();

            this.RecalcLayout();

            this.tableCtrl.ReInitialize(synetraApiUi);
            this.tableCtrl.ForceEditRights = true;

            this.InitializeValidators();

            this.tableCtrl.LoadControls();

            this.btnOK.Enabled = true;
        }

        /// <summary>
        /// Edit mode. It runs the full Initialize first, which still creates a placeholder, and
        /// then turns off forced edit rights, points the table at the existing item and drops the
        /// "New " prefix from the title.
        /// </summary>
        public void Initialize(MesaApiUi synetraApiUi, Guid currentObjectID)
        {
            Initialize(synetraApiUi);
            this.tableCtrl.ForceEditRights = false;
            _currentObjectID = currentObjectID;

            this.tableCtrl.SetCurrentItem(currentObjectID);
            // set the form text
            SchemaObject[] objectTypes = _requestManager.GetObjectTypeList(false, _objectType);
            this.Text = string.Format("{0}", objectTypes[0].SingularName);

        }

        public void SetValue(int itemType, object value)
        {
            tableCtrl.Controller.SetValue(itemType, value, true);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// The create-permission check runs only when no existing item is being edited. The
        /// checkbox label and its stored value use the same key that OnSave writes. The stored
        /// string is parsed with true given as the second argument to ParseBoolean.
        /// </summary>
        private void QuickNew_Load(object sender, EventArgs e)
        {
            // test if the user is allowed to add new items
            if (_currentObjectID == Guid.Empty && !_requestManager.AllowedToCreate(_objectType))
            {
                SchemaObject[] st = _requestManager.GetObjectTypeList(true, _objectType);
                string msg = string.Format("You are not allowed to create {0}.", st[0].Name.ToLower());
                this.Close();
                AddinExceptionHandler.ShowErrMsg(msg);

            }

            if (_showOpenItemOption)
            {
                // We have two versions of this setting
                string autoOpenKey = GetAutoOpenKey();
                if (autoOpenKey == AUTOOPENLINKNEWKEY)
                {
                    chkOpenNew.Text = "Open new linked item";
                }
                else
                {
                    chkOpenNew.Text = "Open new item";
                }
                string s = _requestManager.GetServerRegistryValue("QuickNew",
                    autoOpenKey, "");
                chkOpenNew.Checked = MesaUtilsBase.ParseBoolean(s, true);
            }
            else
            {
                chkOpenNew.Visible = false;
            }
        }

        /// <summary>
        /// Uses the same test as the linking branch in OnSave.
        /// </summary>
        private string GetAutoOpenKey()
        {
            if (_objectToLinkTo != null && _objectToLinkTo.GuidId != Guid.Empty)
            {
                return AUTOOPENLINKNEWKEY;
            }
            return AUTOOPENNEWKEY;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Wrap the table control within a scrolling control
        /// </summary>
        private void CreateScrollingPanel()
        {
            SuspendLayout();
            Panel pnl = new Panel();

            pnl.TabStop = false;
            pnl.Visible = true;
            pnl.Location = tableCtrl.Location;
            pnl.Size = new Size(tableCtrl.Size.Width, Math.Min(210, tableCtrl.Height));
            pnl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            tableCtrl.Location = new Point(0, 0);

            tableCtrl.TabStop = true;
            pnl.Controls.Add(tableCtrl);

            pnl.AutoScroll = true;

            Controls.Add(pnl);
            ResumeLayout();
        }

        private void InitializeValidators()
        {
            // Cleared first so that a rebuild does not leave validators bound to controls that
            // were thrown away.
            _validators.Clear();

            foreach (Control ctrl in this.tableCtrl.Controls)
            {
                CBControlBase cCtrl = ctrl as CBControlBase;
                // Only CBControlBase children get a validator, and only when their schema item is
                // marked as required.
                if (cCtrl == null)
                    continue;

                SchemaItem si = _requestManager.ItemGetFromFieldId(cCtrl.FieldId);

                // check if the value is required
                if (si != null && si.IsRequired)
                {
                    // yes - create a required field validator
                    RequiredFieldValidator validator = new RequiredFieldValidator();
                    validator.ControlToValidate = cCtrl;

                    // and add it to the collection of validators
                    _validators.Add(validator);
                }
            }
        }

        //Name is different depending on what type of QuickNew window is being shown.
        private string GetNameFieldID()
        {
            // Builds a field id of the form "[type],field". For example, type 7 gives "[7],1026",
            // while type 4 uses field 1500 and gives "[4],1500".
            string sFieldId;
            if (_objectType == 4)
            {
                sFieldId = string.Format("[{0}],{1}", _objectType, 1500);
            }
            else
            {
                sFieldId = string.Format("[{0}],{1}", _objectType, FIELDTYPE_NAME);
            }

            return sFieldId;
        }

        /// <summary>
        /// Builds the rows in this order: a spacer row, one row per field id (or only the name
        /// field when the list is empty), then a label width pass and a trailing spacer row. It
        /// leaves the table untouched when the API is not set or the DataSet does not hold exactly
        /// one table. The finally block resumes layout even if building a row throws.
        /// </summary>
        private void BuildTableControl()
        {
            if (_synetraApiUi == null)
            {
                return;
            }
            DataSet ds = _synetraApiUi.QuickViewGetFields(_objectType, QuickFormType.QuickNewDoc);
            if (ds == null || ds.Tables.Count != 1)
            {
                return;
            }
            tableCtrl.SuspendLayout();

            try
            {
                tableCtrl.Reset();

                PluginInfo pluginInfo = _requestManager.GetPluginInfoById(_objectType);
                tableCtrl.DesignedForObjectType = _objectType;

                tableCtrl.CellPadding = 15;
                tableCtrl.CellSpacing = 0;
                tableCtrl.Border = false;
                // The back colour is only applied when plugin info exists for the type.
                if (pluginInfo != null)
                {
                    tableCtrl.BackColor = pluginInfo.Color1;
                }

                BuildTableSpacerRow();

                // An empty field list still produces a form with a name field.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    string fieldID = MesaSchema.Instance.BuildFieldId(_objectType, FIELDTYPE_NAME);
                    BuildTableRow(fieldID);
                }
                else
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        BuildTableRow(row);
                    }
                }
                this.CalcLabelColumnWidth();
                this.BuildTableSpacerRow();

                tableCtrl.RecalcLayout();
            }
            finally
            {
                tableCtrl.ResumeLayout();
            }
            tableCtrl.CleanUpControls();
        }

        /// <summary>
        /// The width starts at 120 and becomes the widest label text plus twice CellPadding plus
        /// 10. With CellPadding at 15, a label 150 pixels wide gives 150 + 30 + 10 = 190, while an
        /// 80-pixel label leaves 120. Spacer cells have no control and are skipped. The result goes
        /// on the first row's label cell.
        /// </summary>
        private void CalcLabelColumnWidth()
        {
            if (tableCtrl.Rows.Count > 0 && tableCtrl.Rows[0].Cells.Count > 0)
            {
                int nWidth = 120;
                using (Graphics gfx = tableCtrl.CreateGraphics())
                {
                    foreach (TableRow row in tableCtrl.Rows)
                    {
                        if (row.Cells.Count > 0 && row.Cells[0].Control != null)
                        {
                            SizeF sz = gfx.MeasureString(row.Cells[0].Control.Text, this.Font);
                            nWidth = Math.Max(nWidth, ((int)sz.Width + tableCtrl.CellPadding * 2) + 10);
                        }
                    }
                }
                // update the column width, add 10 to add extra space after labels!
                tableCtrl.Rows[0].Cells[0].Width = nWidth;
            }
        }

        /// <summary>
        /// Copies each row's value into the controller under its FieldId so that a rebuild keeps
        /// what the user typed. Lookup controls store their NameGuidTypeValue, after clearing the
        /// controller entry for their ItemType. Every row built here has two cells, so
        /// CELLIDX_VALUECOL is always in range.
        /// </summary>
        private void BackupControlValues()
        {
            foreach (TableRow tableRow in this.tableCtrl.Rows)
            {
                ICBControl cbCtrl = tableRow.Cells[CELLIDX_VALUECOL].Control as ICBControl;
                if (cbCtrl == null)
                    continue;

                object objValue = cbCtrl.Value;
                // some control return their values differently
                if (cbCtrl is LookupCtrl)
                {
                    LookupCtrl lookupCtrl = cbCtrl as LookupCtrl;
                    if (lookupCtrl != null)
                    {
                        objValue = lookupCtrl.NameGuidTypeValue;
                        this.tableCtrl.Controller.SetValue(cbCtrl.ItemType, null);
                    }
                }
                this.tableCtrl.Controller.SetValue(cbCtrl.FieldId, objValue);
            }
        }

        // recreates the layout of the table control
        private void ReloadTableLayout()
        {
            // The backup has to come first, because ReInitialize rebuilds the table and its
            // controls are discarded.
            this.BackupControlValues();

            this.ReInitialize(_synetraApiUi);

            tableCtrl.Refresh();
        }

        /// <summary>
        /// Two empty cells, the first 150 wide. Because every row has two cells, the column-indexed
        /// loops stay in range.
        /// </summary>
        private void BuildTableSpacerRow()
        {
            TableRow row = new TableRow(tableCtrl);
            TableCell cell = new TableCell(row);
            cell.Width = 150;
            row.Cells.Add(cell);
            cell = new TableCell(row);
            row.Cells.Add(cell);
            tableCtrl.Rows.Add(row);
        }

        /// <summary>
        /// Checks run in order. ItemType 2 gives a class selector, then any other ItemType below 25
        /// gives a property label, then object type 58 with item type 1035 gives a phone control.
        /// Only after those checks does CtrlType decide. It returns null when no schema item is
        /// found.
        /// </summary>
        private Control CreateControl(string fieldID)
        {
            // get the control type
            Control ctrl = null;
            SchemaItem si = _requestManager.ItemGetFromFieldId(fieldID);
            if (si != null)
            {
                // create the control based on the control type
                if (si.ItemType == 2)
                {
                    MesaClassSelector clsCtrl = new MesaClassSelector();
                    clsCtrl.FieldId = fieldID;
                    clsCtrl.Initialize(null, _objectType, _synetraApiUi);
                    return clsCtrl;
                }
                else if (si.ItemType < 25)
                {
                    return new CBPropertyLabel();
                }
                else if (si.ObjectType == 58 && si.ItemType == 1035)
                {
                    return new PhoneControl();
                }
                else
                {
                    switch (si.CtrlType)
                    {
                        case 3: // Looked up
                            ctrl = new LookupCtrl();
                            // do not allow platform specific features
                            ((LookupCtrl)ctrl).AllowHierarchy = false;
                            ((LookupCtrl)ctrl).AllowFromLinked = false;
                            ((LookupCtrl)ctrl).AllowGoto = false;
                            break;
                        case 5: // Phone
                            ctrl = new PhoneControl();
                            break;
                        case 6: // Email
                            ctrl = new EmailControl();
                            break;
                        default:
                            ctrl = new CBFieldControl();
                            break;
                    }
                }
            }
            return ctrl;
        }

        // returns the label of the parent item
        private string GetParentItemLabel(string fieldID)
        {
            // Only three-part ids such as "[12],34,56" get a label. Brackets are stripped from the
            // first part, and unparsable parts become -1. The schema item for the parent type and
            // the second part supplies the label, and other shapes give an empty string.
            string sLabel = string.Empty;
            string[] keyParts = fieldID.Split(',');
            if (keyParts.Length == 3)
            {
                int parentObjectType = MesaUtilsBase.ParseInteger(keyParts[0].Replace("[", string.Empty).Replace("]", string.Empty), -1);
                int relatedType = MesaUtilsBase.ParseInteger(keyParts[1], -1);
                int relatedField = MesaUtilsBase.ParseInteger(keyParts[1], -1);
                SchemaItem si = _requestManager.ItemGet(parentObjectType, relatedType);
                if (si != null)
                {
                    sLabel = si.Label;
                }
            }

            return sLabel;
        }

        /// <summary>
        /// The row is added only when CreateControl returns a control, so an unknown field id adds
        /// no row and takes no tab index. Related fields get a tooltip of the form "Parent.Label".
        /// </summary>
        private void BuildTableRow(string fieldID)
        {
            TableRow row = new TableRow(tableCtrl);
            TableCell cell = new TableCell(row);

            // Set label column
            cell.Width = 120;
            FieldLabel lbl = new FieldLabel();
            lbl.TabStop = false;
            lbl.FieldId = fieldID;
            cell.Control = lbl;
            row.Cells.Add(cell);

            // Set control
            cell = new TableCell(row);
            row.Cells.Add(cell);
            string parentLabel = GetParentItemLabel(fieldID);
            if (parentLabel.Length > 0)
            {
                lbl.ShowTooltip = true;
                lbl.ToolTipText = string.Format("{0}.{1}", parentLabel, lbl.Text);
            }

            Control ctrl = CreateControl(fieldID);
            if (ctrl != null)
            {
                ctrl.TabIndex = _tabStopIndex++;
                ICBControl ctrlCB = ctrl as ICBControl;
                if (ctrlCB != null)
                {
                    ctrlCB.FieldId = fieldID;
                }
                cell.ValidatorWidth = 16;
                cell.Control = ctrl;
                tableCtrl.Rows.Add(row);
                
            }
        }

        /// <summary>
        /// Build a table row from a data row
        /// </summary>
        /// <param name="dataRow"></param>
        private void BuildTableRow(DataRow dataRow)
        {
            // If there is no "fieldid" column, an empty id is used.
            string fieldID = GetDataValue(dataRow, "fieldid");
            this.BuildTableRow(fieldID);
        }

        /// <summary>
        /// Return the value of a data row
        /// </summary>
        /// <param name="dataRow"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        private string GetDataValue(DataRow dataRow, string columnName)
        {
            // Returns an empty string instead of throwing when the column does not exist.
            if (dataRow.Table.Columns.Contains(columnName))
            {
                string value = MesaUtilsBase.ParseString(dataRow[columnName], false);
                return value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Validate all controls on the form
        /// </summary>
        /// <returns>True if all fields are valid</returns>
        private bool ValidateForm()
        {
            // Checks IsValid on every validator rather than stopping at the first failure. With no
            // validators it returns true.
            bool bRet = true;
            foreach (IFieldValidator validator in _validators)
            {
                if (!validator.IsValid)
                {
                    bRet = false;
                }
            }
            return bRet;
        }

        #endregion

        private void OnSave(object sender, EventArgs e)
        {
            // A failed validation leaves the dialog open with nothing saved.
            if (!ValidateForm())
            {
                return;
            }

            try
            {
                // if requested save the open new items setting
                if (_showOpenItemOption)
                {
                    string autoOpenKey = GetAutoOpenKey();
                    _synetraApiUi.RegistrySetKeyValue("QuickNew", autoOpenKey, chkOpenNew.Checked.ToString());
                }

                // Linking takes priority over editing. Closing and the back reference to this form
                // are set on the table before NewAndLink runs.
                if (_objectToLinkTo != null && _objectToLinkTo.GuidId != Guid.Empty)
                {
                    tableCtrl.Closing = true;
                    tableCtrl.QuickNew = this;
                    tableCtrl.NewAndLink(_objectToLinkTo.GuidId, _objectToLinkTo.Type);
                }
                else if (_currentObjectID != Guid.Empty)
                {
                    tableCtrl.Save();
                }
                else
                {
                    tableCtrl.New();
                }
                // Reached only if the save did not throw. On an exception the error is logged and
                // shown, and the form stays open so the user can try again.
                this.DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MesaApi.AddinExceptionHandler.HandleException(ex, true, Guid.Empty, string.Format("{0} {1}", "QuickNew", "OnSave"), null);
                MesaApi.AddinExceptionHandler.ShowErrMsg(ex.Message);
            }
        }

        /// <summary>
        /// The chooser uses the same object type and form type that BuildTableControl fetches, and
        /// the table is rebuilt only when the user confirms with OK.
        /// </summary>
        private void OnChooseColumns(object sender, EventArgs e)
        {
            using (QuickColumns quickCols = new QuickColumns(_synetraApiUi, _objectType, QuickFormType.QuickNewDoc))
            {
                if (quickCols.ShowDialog() == DialogResult.OK)
                {
                    this.ReloadTableLayout();
                }
            }
        }
        
        /// <summary>
        /// Profile mode. It collects the table's field values instead of saving, and the caller
        /// reads FieldsToSave after DialogResult.OK.
        /// </summary>
        private void btnGetFields_Click(object sender, EventArgs e)
        {
            FieldsToSave = tableCtrl.FieldsToSave();
            this.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Stays null unless Set Fields was clicked.
        /// </summary>
        public Dictionary<string, object> FieldsToSave;

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private CBTableLayout tableCtrl;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton tsbChooseCols;
        private System.Windows.Forms.ToolStripLabel toolStripLabelRowCount;
        private System.Windows.Forms.ToolStripLabel toolStripLabelCount;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.CheckBox chkOpenNew;
        private System.Windows.Forms.Button btnGetFields;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. OK starts disabled until Initialize runs, chkOpenNew starts checked, OK
        /// and Cancel are the accept and cancel buttons, and Load is wired to QuickNew_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbChooseCols = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabelRowCount = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabelCount = new System.Windows.Forms.ToolStripLabel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tableCtrl = new CBTableLayout();
            this.chkOpenNew = new System.Windows.Forms.CheckBox();
            this.btnGetFields = new System.Windows.Forms.Button();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbChooseCols,
            this.toolStripLabelRowCount,
            this.toolStripLabelCount});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.toolStrip.Size = new System.Drawing.Size(446, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip1";
            // 
            // tsbChooseCols
            // 
            this.tsbChooseCols.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbChooseCols.Image = global::SolvoTro.Properties.Resources.CustomizeCols;
            this.tsbChooseCols.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbChooseCols.Name = "tsbChooseCols";
            this.tsbChooseCols.Size = new System.Drawing.Size(23, 22);
            this.tsbChooseCols.Text = "Choose Fields";
            this.tsbChooseCols.Click += new System.EventHandler(this.OnChooseColumns);
            // 
            // toolStripLabelRowCount
            // 
            this.toolStripLabelRowCount.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabelRowCount.Name = "toolStripLabelRowCount";
            this.toolStripLabelRowCount.Size = new System.Drawing.Size(0, 22);
            // 
            // toolStripLabelCount
            // 
            this.toolStripLabelCount.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabelCount.Name = "toolStripLabelCount";
            this.toolStripLabelCount.Size = new System.Drawing.Size(0, 22);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(359, 92);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(278, 92);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.OnSave);
            // 
            // tableCtrl
            // 
            this.tableCtrl.AlternateRowBackColor = false;
            this.tableCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableCtrl.AutoScroll = true;
            this.tableCtrl.BackColor = System.Drawing.Color.Transparent;
            this.tableCtrl.Border = false;
            this.tableCtrl.Caption = "";
            this.tableCtrl.CellPadding = 0;
            this.tableCtrl.CellSpacing = 0;
            this.tableCtrl.Closing = false;
            this.tableCtrl.Controller = null;
            this.tableCtrl.DataChanged = false;
            this.tableCtrl.DesignedForObjectType = -1;
            this.tableCtrl.DesignerName = "";
            this.tableCtrl.FormDataHolderId = 0;
            this.tableCtrl.FormDataId = 0;
            this.tableCtrl.Location = new System.Drawing.Point(12, 28);
            this.tableCtrl.ManualUpdates = false;
            this.tableCtrl.MinimumSize = new System.Drawing.Size(303, 50);
            this.tableCtrl.MoreFieldValues = null;
            this.tableCtrl.Name = "tableCtrl";
            this.tableCtrl.PagerControl = false;
            this.tableCtrl.PrimarySubType = 0;
            this.tableCtrl.QuickNew = null;
            this.tableCtrl.RowBackColor = System.Drawing.Color.Transparent;
            this.tableCtrl.RowBackColor2 = System.Drawing.Color.Transparent;
            this.tableCtrl.Size = new System.Drawing.Size(422, 50);
            this.tableCtrl.SubType = 0;
            this.tableCtrl.TabIndex = 1;
            this.tableCtrl.TabStop = false;
            this.tableCtrl.WatchingObjectType = 0;
            // 
            // chkOpenNew
            // 
            this.chkOpenNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkOpenNew.AutoSize = true;
            this.chkOpenNew.Checked = true;
            this.chkOpenNew.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkOpenNew.Location = new System.Drawing.Point(12, 96);
            this.chkOpenNew.Name = "chkOpenNew";
            this.chkOpenNew.Size = new System.Drawing.Size(97, 17);
            this.chkOpenNew.TabIndex = 4;
            this.chkOpenNew.Text = "Open new item";
            this.chkOpenNew.UseVisualStyleBackColor = true;
            // 
            // btnGetFields
            // 
            this.btnGetFields.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnGetFields.Location = new System.Drawing.Point(197, 92);
            this.btnGetFields.Name = "btnGetFields";
            this.btnGetFields.Size = new System.Drawing.Size(75, 23);
            this.btnGetFields.TabIndex = 5;
            this.btnGetFields.Text = "Set Fields";
            this.btnGetFields.UseVisualStyleBackColor = true;
            this.btnGetFields.Click += new System.EventHandler(this.btnGetFields_Click);
            // 
            // QuickNew
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(446, 127);
            this.Controls.Add(this.btnGetFields);
            this.Controls.Add(this.chkOpenNew);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.tableCtrl);
            this.Controls.Add(this.toolStrip);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QuickNew";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Quick New";
            this.Load += new System.EventHandler(this.QuickNew_Load);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
