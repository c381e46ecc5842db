/*
 * Shows a form where the user picks an object type and edits one default value per field of that
 * type in a grid, then sends the edits back through the API. Load fills the type combo and selects
 * _objectType. Each value change of the combo calls SetGrid, which binds the grid to that type's
 * table. Tables are fetched once per type and kept in _allValues, so edits made under several
 * types add up until OK. InitializeLayout and InitializeRow shape the columns and give each row an
 * editor. Lookup cells get a LookupCtrl laid over the cell, and the class row gets a drop-down
 * tree. OK gathers every changed row from all cached tables and saves them in one call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using MesaUtilities;
using MesaApi;
using MesaUI;
using CBPresenter;

namespace Mesa
{
    public class DefaultValueCustomization : Form
    {
        #region Private members

        private MRUFormPosition mruPosition;
        private UltraComboEditor ultraCboObjectType;
        private Label label1;
        private UltraGrid ultraGrid1;
        private UltraButton ultraBtnCancel;
        private UltraButton ultraBtnOK;
        /// <summary>
        /// Hidden and zero-sized at design time; it is only shown as the content of the class row's
        /// drop-down button, sized in classButton_BeforeDropDown.
        /// </summary>
        private SubTypeTree ultraTreeClasses;
        private Panel DefaultValueCustomization_Fill_Panel;
        /// <summary>
        /// Starts as WorkSpace so the combo has a type to select on Load; SetGrid overwrites it
        /// whenever the combo changes.
        /// </summary>
        private int _objectType = (int)MesaUtilities.ObjectType.WorkSpace;
        /// <summary>
        /// Setting this before the form loads chooses the first type shown, because FillObjectList
        /// selects _objectType. Setting it later changes only the field, not the grid.
        /// </summary>
        public int ObjectType
        {
            get
            {
                return _objectType;
            }
            set
            {
                _objectType = value;
            }
        }
        private MesaApiUi mesaApiUi = null;
        /// <summary>
        /// The table now bound to the grid; it is null after a failed fetch.
        /// </summary>
        private DataTable dtDefaultValues = null;
        /// <summary>
        /// classEditor and classCell are set together in InitializeRow for a row whose ItemType is
        /// 2; only the last such row initialized is remembered.
        /// </summary>
        private EditorWithText classEditor = null;
        private UltraGridCell classCell = null;
        /// <summary>
        /// At most one lookup control exists at a time; BeforeEnterEditMode creates it and
        /// RemoveLookup disposes it.
        /// </summary>
        private LookupCtrl _curLookup = null;
        /// <summary>
        /// Cache of per-type tables, each named by its object type number, e.g. "5". Unsaved edits
        /// stay in these tables when the user switches types, and GetChanges reads all of them.
        /// </summary>
        private DataSet _allValues = new DataSet();
        private System.ComponentModel.IContainer components = null;
        
        #endregion

        #region Constructors, Init etc.

        public DefaultValueCustomization(MesaApiUi mesaApiUi)
        {
            InitializeComponent();
            this.mesaApiUi = mesaApiUi;
            // The class tree needs the schema before any class drop-down can list sub-types.
            this.ultraTreeClasses.SetSchema(((MesaApi)mesaApiUi).Schema);
            this.mruPosition = new MRUFormPosition(this, "DefaultValues");
        }

        #endregion

        #region Form events

        private void DefaultValueCustomization_Load(object sender, EventArgs e)
        {
            FillObjectList();
        }

        /// <summary>
        /// Loads the object types the API offers, removes Association, OptimizationStage and
        /// SchemaLevel, and then selects _objectType. That selection raises the combo's
        /// ValueChanged and so fills the grid for the first time.
        /// </summary>
        private void FillObjectList()
        {
            mesaApiUi.FillObjectTypeList(ref ultraCboObjectType, false, MesaUtilities.HideModes.None, MesaUtilities.ShowModes.System | ShowModes.Data, "");
            int objectType = 0;
            // The loop runs backwards so RemoveAt does not shift items that are still to be
            // checked. Removing index 3 moves index 4 down, but indexes below 3 stay where they
            // are.
            for (int i = this.ultraCboObjectType.Items.Count - 1; i >= 0; i--)
            {
                objectType = MesaUtilities.MesaUtilsBase.ParseInteger(ultraCboObjectType.Items[i].DataValue, 0);
                switch (objectType)
                {
                    case (int)MesaUtilities.ObjectType.Association:
                    case (int)MesaUtilities.ObjectType.OptimizationStage:
                    case (int)MesaUtilities.ObjectType.SchemaLevel:
                        ultraCboObjectType.Items.RemoveAt(i);
                        break;
                }
            }

            this.ultraCboObjectType.Value = _objectType;
        }

        /// <summary>
        /// Any open lookup control is removed first so it cannot stay over a grid that now shows
        /// another type's rows. For a type of zero or less, _objectType is still updated but the
        /// grid keeps its previous data source.
        /// </summary>
        private void SetGrid(int type)
        {
            RemoveLookup();
            this._objectType = type;
            if (_objectType > 0)
            {
                try
                {
                    dtDefaultValues = GetDefaultValues(_objectType);

                    // classCell still points into the previous table's rows, so its value list is
                    // cleared before the new table is bound.
                    if (classCell != null)
                        classCell.ValueList = null;
                }
                catch (Exception e)
                {
                    // On failure the grid is bound to null and the error goes to the add-in
                    // exception handler.
                    dtDefaultValues = null;
                    string method = string.Format("{0} {1}", "DefaultValueCustomization", "SetGrid");
                    string errMsg = "Error retrieving default values for this user.";
                    global::MesaApi.AddinExceptionHandler.HandleException(errMsg, e, false, true, System.Guid.Empty, method); 
                }

                ultraGrid1.DataSource = dtDefaultValues;

            }
        }

        /// <summary>
        /// Returns the cached table for a type, or fetches, names and caches it on first use. Type
        /// 5 is looked up as table "5".
        /// </summary>
        private DataTable GetDefaultValues(int objectType)
        {
            DataTable dt = null;
            string otKey = objectType.ToString();
            if (_allValues.Tables.Contains(otKey))
                dt = _allValues.Tables[otKey];
            else
            {
                // A copy: the table read belongs to the answer's DataSet, and a table joins one DataSet only.
                dt = ((MesaApi)mesaApiUi).GetDefaultValues(objectType, true).Copy();
                dt.TableName = otKey;
                // Marks the fetched rows unchanged so that _allValues.GetChanges later returns
                // only the user's edits and not the loaded data.
                dt.AcceptChanges();
                _allValues.Tables.Add(dt);
            }            
            return dt;
        }
        /// <summary>
        /// Returns true when a field should be hidden. Null fields and fields whose top object type
        /// differs from their own are filtered. ComboBox, ListView and any other control type are
        /// filtered. Unknown, Text and Lookup fields are kept unless ItemType is below 100 and not
        /// 2: a Text field with ItemType 2 is kept, with 50 filtered, with 150 kept.
        /// </summary>
        private bool FieldShouldBeFiltered(FindObject.Field curField)
        {
            bool b;
            if (curField == null)
                return true;

            // don't show "lookupFrom" fields
            if (curField.TopObjectType != curField.ObjectType)
                return true;

            b = false;
            switch ((MesaUtilities.ItemCtrlType)curField.TopLevelCtrlType)
            {
                case MesaUtilities.ItemCtrlType.Unknown:
                case MesaUtilities.ItemCtrlType.Text:
                case MesaUtilities.ItemCtrlType.Lookup:
                    b = false;
                    break;
                case MesaUtilities.ItemCtrlType.ComboBox:
                case MesaUtilities.ItemCtrlType.ListView:
                    b = true;
                    break;
                default:
                    b = true;
                    break;
            }

            if (!b && curField.ItemType < 100)
            {
                if (curField.ItemType == 2)
                {
                    b = false;
                }
                else
                {
                    b = true;
                }
            }
            return b;
        }

        /// <summary>
        /// Only PriceScenario, RuleSet and SplitScenario return true.
        /// </summary>
        private bool SupportsAutoAccept(int objectType)
        {
            switch (objectType)
            {
                case (int)MesaUtilities.ObjectType.PriceScenario:
                case (int)MesaUtilities.ObjectType.RuleSet:
                case (int)MesaUtilities.ObjectType.SplitScenario:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Saves only when at least one table has changed rows.
        /// </summary>
        private void Save()
        {
            DataSet changes = GetChanges();
            if (changes != null && changes.Tables.Count > 0)
            {
                // Marks the rows of the copied change set unchanged before they go to
                // SetDefaultValues; the tables in _allValues keep their pending state.
                changes.AcceptChanges();
                ((MesaApi)mesaApiUi).SetDefaultValues(changes);
            }
        }
        /// <summary>
        /// Builds a DataSet of changed rows only, one table per edited object type, or returns null
        /// when nothing changed.
        /// </summary>
        private DataSet GetChanges()
        {
            DataSet rts = null;
            
            // Commits a pending edit in the active grid cell to its DataTable; without this, the
            // last typed value would be missing from GetChanges.
            ultraGrid1.UpdateData();

            // DataSet.GetChanges returns a separate set holding only the modified rows, or null
            // when there are none.
            DataSet dsChanged = _allValues.GetChanges();
            if (dsChanged != null && dsChanged.Tables.Count > 0)
            {
                DataTable dt = null;
                int objType = 0;
                DataRow curRow = null;
                MesaUtilities.NameGuidType ngt = null;
                for (int i = dsChanged.Tables.Count - 1; i >= 0; i--)
                {
                    dt = dsChanged.Tables[i];
                    if (dt.Rows.Count > 0)
                    {
                        if (rts == null)
                            rts = new DataSet();

                        // Table names are object type numbers set in GetDefaultValues, so "5"
                        // parses to 5.
                        objType = MesaUtilities.MesaUtilsBase.ParseInteger(dt.TableName, 0);

                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            curRow =  dt.Rows[j];
                            // Lookup cells hold NameGuidType objects, set in InitializeRow and
                            // curLookup_ValueChanged. Each one is stored back as its Guid, and an
                            // empty Guid becomes DBNull.
                            ngt = curRow["value"] as MesaUtilities.NameGuidType;
                            if (ngt != null)
                            {
                                if (ngt.GuidId != Guid.Empty)
                                    curRow["value"] =  ngt.GuidId;
                                else
                                    curRow["value"] = DBNull.Value;
                            }
                        }
                        // dt still belongs to dsChanged, so a copy is added to the result set.
                        rts.Tables.Add(dt.Copy());
                    }
                }
            }

            return rts;

        }
        #endregion 


        #region Event handlers

        private void ultraCboObjectType_ValueChanged(object sender, EventArgs e)
        {
            // A value that does not parse gives 0, and SetGrid then leaves the grid's data source
            // as it was.
            int objectLevel = MesaUtilities.MesaUtilsBase.ParseInteger(ultraCboObjectType.Value, 0);
            SetGrid(objectLevel);
        }
        /// <summary>
        /// Resets the class tree for the current type and shows only the label column, as a
        /// read-only "Field", and the value column, as "Default Value". The other columns are
        /// hidden but still read by InitializeRow and BeforeEnterEditMode: ItemType, bulktype,
        /// ctsdatatype, valuename and valuetype.
        /// </summary>
        private void ultraGrid1_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            this.ultraTreeClasses.ClearSubTypeList(this._objectType);
            UltraGridBand curBand = this.ultraGrid1.DisplayLayout.Bands[0];
            UltraGridColumn curColumn;

            for (int i = 0; i < curBand.Columns.Count; i++)
            {
                curColumn = curBand.Columns[i];
                if (curColumn.Key == "label")
                {
                    curColumn.SortIndicator = Infragistics.Win.UltraWinGrid.SortIndicator.None;
                    curColumn.Header.Caption = "Field";
                    curColumn.Header.VisiblePosition = 0;
                    curColumn.CellActivation = Activation.NoEdit;
                }
                else if (curColumn.Key == "value")
                {
                    curColumn.Header.Caption = "Default Value";
                    curColumn.ButtonDisplayStyle = Infragistics.Win.UltraWinGrid.ButtonDisplayStyle.Always;
                    curColumn.Header.VisiblePosition = 1;
                }
                else
                {
                    curColumn.Hidden = true;
                }
            }
        }
        /// <summary>
        /// Chooses a value editor for each row when the row is first initialized; reinitialization
        /// keeps the editor already set. Rows whose ItemType is missing or 0 get no special editor.
        /// </summary>
        private void ultraGrid1_InitializeRow(object sender, InitializeRowEventArgs e)
        {
            if (!e.ReInitialize)
            {

                EmbeddableEditorBase curEditor = null;
                DefaultEditorOwnerSettings editorSettings = null;
                ValueList valueList = null;
                UltraGridCell curCell = e.Row.Cells["value"];
                int itemType = MesaUtilities.MesaUtilsBase.ParseInteger(e.Row.Cells["ItemType"].Value, 0);
                bool bContinue = itemType > 0;
                if (bContinue)
                {
                    string dataType = MesaUtilities.MesaUtilsBase.ParseString(e.Row.Cells["ctsdatatype"].Value);
                    MesaUtilities.ItemCtrlType bulktype = MesaUtilities.MesaUtilsBase.ParseEnumerator<MesaUtilities.ItemCtrlType>(e.Row.Cells["bulktype"].Value, MesaUtilities.ItemCtrlType.Unknown);

                    Type editorType = typeof(System.String);
                    // ItemType 2 edits an Int32 class id and 20 a Boolean; any other type comes
                    // from the row's ctsdatatype text.
                    if (itemType == 2)
                        editorType = typeof(System.Int32);
                    else if (itemType == 20)
                        editorType = typeof(System.Boolean);                    
                    else
                        editorType = MesaUtilities.MesaUtilsBase.GetType(dataType);

                    editorSettings = new DefaultEditorOwnerSettings();
                    editorSettings.DataType = editorType;

                    // The class row uses a text editor with a drop-down button whose content is
                    // the shared class tree.
                    if (itemType == 2)
                    {
                        this.classCell = curCell;
                        classEditor = new EditorWithText(new DefaultEditorOwner(editorSettings));
                        DropDownEditorButton button = new DropDownEditorButton();
                        button.Control = this.ultraTreeClasses;
                        button.BeforeDropDown += new BeforeEditorButtonDropDownEventHandler(classButton_BeforeDropDown);
                        classEditor.ButtonsRight.Add(button);
                        int curClassID = MesaUtilities.MesaUtilsBase.ParseInteger(this.classCell.Value, 0);
                        this.ultraTreeClasses.SelectedSubType = curClassID;
                        // A class id of 0 means no class, so the cell is stored as DBNull.
                        if (curClassID == 0)
                            this.classCell.Value = DBNull.Value;
                        curEditor = classEditor;
                        
                    }
                    else if (bulktype == MesaUtilities.ItemCtrlType.Lookup)
                    {
                        // Lookup cells are drawn as blue underlined links; their editing goes
                        // through BeforeEnterEditMode.
                        curCell.Appearance.ForeColor = Color.Blue;
                        curCell.Appearance.FontData.Underline = DefaultableBoolean.True;
                        // Raw values are wrapped once in a NameGuidType built from value,
                        // valuename and valuetype; cells already holding one are left as they are.
                        if (!(curCell.Value is MesaUtilities.NameGuidType))
                        {
                            MesaUtilities.NameGuidType ngt = new MesaUtilities.NameGuidType();
                            ngt.GuidId = MesaUtilities.MesaUtilsBase.ParseGuid(curCell.Value);
                            ngt.Name = MesaUtilities.MesaUtilsBase.ParseString(e.Row.Cells["valuename"].Value);
                            ngt.Type = MesaUtilities.MesaUtilsBase.ParseInteger(e.Row.Cells["valuetype"].Value, 0);
                            curCell.Value = ngt;
                        }    
                    }
                    else if (editorType == typeof(bool))
                    {
                        // A Boolean row, whether from ItemType 20 or a bool data type, gets a
                        // Yes/No option set.
                        valueList = new ValueList();
                        valueList.ValueListItems.Add(true, "Yes");
                        valueList.ValueListItems.Add(false, "No");
                        curEditor = new OptionSetEditor(new DefaultEditorOwner(editorSettings));
                    }
                    //If the object type we're looking at has a dropdown set (ie: units, currency)
                    else
                    {
                        List<SchemaItemValue> items = mesaApiUi.GetDropDownValues(_objectType, itemType);
                        if (items != null && items.Count > 0)
                        {
                            valueList = new ValueList();
                            for (int i = 0; i < items.Count; i++)
                                valueList.ValueListItems.Add(items[i].Label);
                            curEditor = new EditorWithCombo(new DefaultEditorOwner(editorSettings));
                        }
                        else if (bulktype == MesaUtilities.ItemCtrlType.Text)
                        {
                            curEditor = new EditorWithText(new DefaultEditorOwner(editorSettings));
                            // Text fields with no drop-down values get a plain text editor and a
                            // taller row of 86.
                            e.Row.Height = 86;
                        }
                    }
                    // The value list is attached to the same settings object the editor's owner
                    // was built with.
                    if (valueList != null)
                        editorSettings.ValueList = valueList;
                }
                // Rows that got no editor keep the grid's default editor.
                if (curEditor != null)
                    curCell.Editor = curEditor;

            }

        }
        private void ultraGrid1_AfterRowUpdate(object sender, RowEventArgs e)
        {
        }

        /// <summary>
        /// Scans every grid row and picks out the rows whose ItemType is one of the five contact
        /// name parts; when a part appears twice, the last matching row wins.
        /// </summary>
        private void ParseContactName(UltraGridRow row)
        {
            int itemType = MesaUtilities.MesaUtilsBase.ParseInteger(row.Cells["ItemType"].Value, 0);
            string value = MesaUtilities.MesaUtilsBase.ParseString(row.Cells["Value"].Value);
            UltraGridRow fnameRow = null;
            UltraGridRow mnameRow = null;
            UltraGridRow lnameRow = null;
            UltraGridRow lnamePrefix = null;
            UltraGridRow suffixRow = null;

            int id = 0;
            for (int i = 0; i < this.ultraGrid1.Rows.Count; i++)
            {
                id = MesaUtilities.MesaUtilsBase.ParseInteger(this.ultraGrid1.Rows[i].Cells["ItemType"].Value, 0);
                switch (id)
                {
                    case (int)Mesa.ItemType.ContactFName:
                        fnameRow = this.ultraGrid1.Rows[i];
                        break;
                    case (int)Mesa.ItemType.ContactMName:
                        mnameRow = this.ultraGrid1.Rows[i];
                        break;
                    case (int)Mesa.ItemType.ContactLName:
                        lnameRow = this.ultraGrid1.Rows[i];
                        break;
                    case (int)Mesa.ItemType.ContactPrefix:
                        lnamePrefix = this.ultraGrid1.Rows[i];
                        break;
                    case (int)Mesa.ItemType.ContactSuffix:
                        suffixRow =  this.ultraGrid1.Rows[i];
                        break;
                }

            }
        }

        /// <summary>
        /// Sizes the tree to the class cell's width and six cell heights before it drops down. A
        /// 200×20 cell gives a 200×120 tree.
        /// </summary>
        private void classButton_BeforeDropDown(object sender, BeforeEditorButtonDropDownEventArgs e)
        {
            if (classCell != null)
                this.ultraTreeClasses.Size =new Size(classCell.Width, classCell.Height*6);

            this.ultraTreeClasses.RefreshSubTypeList(false);

        }
        /// <summary>
        /// A selected sub-type of 0 clears the class and is stored as DBNull. The drop-down is then
        /// closed and the form activated again.
        /// </summary>
        private void ultraTreeClasses_SubTypeSelected(object sender, int selectedSubType)
        {
            if (selectedSubType == 0)
                classCell.Value = DBNull.Value;
            else
                classCell.Value = selectedSubType;
            classEditor.CloseUp();
            base.Activate();
        }
        private void ultraBtnOK_Click(object sender, EventArgs e)
        {
            // Save runs before the dialog closes, so all edits across the cached types are sent in
            // one call.
            Save();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void ultraBtnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        #endregion
        /// <summary>
        /// Lookup value cells are not edited in place. A LookupCtrl is laid exactly over the cell
        /// and the grid's edit mode is cancelled.
        /// </summary>
        private void ultraGrid1_BeforeEnterEditMode(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UltraGridCell curCell = this.ultraGrid1.ActiveCell;

            if (curCell == null)
            {
                return;
            }

            int itemType = MesaUtilities.MesaUtilsBase.ParseInteger(curCell.Row.Cells["itemtype"].Value, 0);
            if (itemType > 0)
            {
                MesaUtilities.ItemCtrlType bulkType = MesaUtilities.MesaUtilsBase.ParseEnumerator<MesaUtilities.ItemCtrlType>(curCell.Row.Cells["bulktype"].Value, MesaUtilities.ItemCtrlType.Unknown);
                if (bulkType == MesaUtilities.ItemCtrlType.Lookup && curCell.Column.Key == "value")
                {
                    MesaUtilities.NameGuidType curNGT = curCell.Value as MesaUtilities.NameGuidType;
                    CellUIElement cellUIElement = this.ultraGrid1.ActiveCell.GetUIElement(this.ultraGrid1.ActiveRowScrollRegion, this.ultraGrid1.ActiveColScrollRegion) as CellUIElement;
                    if (cellUIElement == null)
                    {
                        return;
                    }
                    // Cell bounds are relative to the grid, so the grid's location is added to get
                    // form coordinates; this works because the fill panel sits at 0,0. A cell at
                    // (160,40) in a grid at (18,82) puts the lookup at (178,122).
                    int left = cellUIElement.RectInsideBorders.Location.X + this.ultraGrid1.Location.X;
                    int top = cellUIElement.RectInsideBorders.Location.Y + this.ultraGrid1.Location.Y;
                    int width = cellUIElement.RectInsideBorders.Width;
                    int height = cellUIElement.RectInsideBorders.Height;

                    // The control may only pick values of this object type, with no hierarchy,
                    // linked values or goto.
                    _curLookup = new LookupCtrl();
                    _curLookup.AllowHierarchy = false;
                    _curLookup.AllowFromLinked = false;
                    _curLookup.AllowGoto = false;
                    _curLookup.ValueChanged += new EventHandler(curLookup_ValueChanged);
                    _curLookup.Initialize(null, _objectType, mesaApiUi);
                    // The field gives the type its Lookup lists (the schema's look-up type).
                    _curLookup.FieldId = ((MesaApi)mesaApiUi).Schema.BuildFieldId(_objectType, itemType);


                    _curLookup.SetBounds(left, top, width, height);


                    // Starts from the cell's current value, which is null when the cell does not
                    // hold a NameGuidType.
                    _curLookup.SetValue(curNGT);

                    // The control is added to the form rather than the grid, and BringToFront
                    // draws it above the grid.
                    this.Controls.Add(_curLookup);

                    _curLookup.Visible = true;
                    _curLookup.Focus();
                    _curLookup.BringToFront();

                    //let's not edit
                    e.Cancel = true;


                }
            }
        }
        /// <summary>
        /// Writes each pick straight into the active cell, which is the cell the lookup was opened
        /// over, because leaving that cell removes the lookup first.
        /// </summary>
        private void curLookup_ValueChanged(object sender, EventArgs e)
        {
            if (this.ultraGrid1.ActiveCell == null)
            {
                return;
            }
            this.ultraGrid1.ActiveCell.Value = _curLookup.NameGuidTypeValue;
        }

        /// <summary>
        /// Deactivating the cell removes the lookup so it cannot outlive the cell it covers.
        /// </summary>
        private void ultraGrid1_BeforeCellDeactivate(object sender, System.ComponentModel.CancelEventArgs e)
        {
            RemoveLookup();
        }

        /// <summary>
        /// Removes and disposes the lookup and then nulls the field, so calling this again does
        /// nothing.
        /// </summary>
        private void RemoveLookup()
        {
            if (_curLookup != null)
            {
                this.Controls.Remove(_curLookup);
                _curLookup.Dispose();
                _curLookup = null;
            }
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion 

        #region InitializeComponent()

        /// <summary>
        /// Lays out the combo, the grid, the buttons and the hidden class tree. The grid forbids
        /// adding and deleting rows, so only the fetched default rows can be edited, and Cancel is
        /// the form's cancel button.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            UltraGridBand ultraGridBand1 = new UltraGridBand("Band 0", -1);
            UltraGridColumn ultraGridColumn1 = new UltraGridColumn("Field");
            UltraGridColumn ultraGridColumn2 = new UltraGridColumn("Value");
            UltraGridColumn _ultraGridColumn1 = new UltraGridColumn("id");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Override _override1 = new Override();
            this.ultraCboObjectType = new UltraComboEditor();
            this.label1 = new Label();
            this.ultraGrid1 = new UltraGrid();
            this.ultraBtnCancel = new UltraButton();
            this.ultraBtnOK = new UltraButton();
            this.DefaultValueCustomization_Fill_Panel = new Panel();
            this.ultraTreeClasses = new SubTypeTree();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCboObjectType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).BeginInit();
            this.DefaultValueCustomization_Fill_Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTreeClasses)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraCboObjectType
            // 
            this.ultraCboObjectType.DropDownStyle = Infragistics.Win.DropDownStyle.DropDownList;
            this.ultraCboObjectType.Location = new Point(21, 43);
            this.ultraCboObjectType.Name = "ultraCboObjectType";
            this.ultraCboObjectType.Size = new Size(144, 21);
            this.ultraCboObjectType.TabIndex = 5;
            this.ultraCboObjectType.ValueChanged += new EventHandler(this.ultraCboObjectType_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(20, 24);
            this.label1.Name = "label1";
            this.label1.Size = new Size(53, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Item type:";
            // 
            // ultraGrid1
            // 
            this.ultraGrid1.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right;
            appearance1.BackColor = Color.White;
            appearance1.BorderColor = Color.LightGray;
            this.ultraGrid1.DisplayLayout.Appearance = appearance1;
            this.ultraGrid1.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn1.Width = 155;
            ultraGridColumn2.Header.VisiblePosition = 1;
            ultraGridColumn2.Width = 349;
            _ultraGridColumn1.Header.VisiblePosition = 2;
            _ultraGridColumn1.Hidden = true;
            ultraGridBand1.Columns.AddRange(new Object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            _ultraGridColumn1});
            this.ultraGrid1.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGrid1.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            this.ultraGrid1.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            appearance2.BorderColor = Color.LightGray;
            this.ultraGrid1.DisplayLayout.Override.RowAppearance = appearance2;
            this.ultraGrid1.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
            this.ultraGrid1.DisplayLayout.Override.RowSizing = RowSizing.Free;
            this.ultraGrid1.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToLastItem;
            this.ultraGrid1.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
            this.ultraGrid1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.ultraGrid1.Location = new Point(18, 82);
            this.ultraGrid1.Name = "ultraGrid1";
            this.ultraGrid1.Size = new Size(506, 395);
            this.ultraGrid1.TabIndex = 3;
            this.ultraGrid1.UseFlatMode = DefaultableBoolean.True;
            this.ultraGrid1.BeforeEnterEditMode += new System.ComponentModel.CancelEventHandler(this.ultraGrid1_BeforeEnterEditMode);
            this.ultraGrid1.BeforeCellDeactivate += new System.ComponentModel.CancelEventHandler(this.ultraGrid1_BeforeCellDeactivate);
            this.ultraGrid1.InitializeRow += new InitializeRowEventHandler(this.ultraGrid1_InitializeRow);
            this.ultraGrid1.AfterRowUpdate += new RowEventHandler(this.ultraGrid1_AfterRowUpdate);
            this.ultraGrid1.InitializeLayout += new InitializeLayoutEventHandler(this.ultraGrid1_InitializeLayout);
            // 
            // ultraBtnCancel
            // 
            this.ultraBtnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.ultraBtnCancel.DialogResult = DialogResult.Cancel;
            this.ultraBtnCancel.Location = new Point(449, 497);
            this.ultraBtnCancel.Name = "ultraBtnCancel";
            this.ultraBtnCancel.Size = new Size(75, 23);
            this.ultraBtnCancel.TabIndex = 6;
            this.ultraBtnCancel.Text = "Cancel";
            this.ultraBtnCancel.Click += new EventHandler(this.ultraBtnCancel_Click);
            // 
            // ultraBtnOK
            // 
            this.ultraBtnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.ultraBtnOK.DialogResult = DialogResult.OK;
            this.ultraBtnOK.Location = new Point(368, 497);
            this.ultraBtnOK.Name = "ultraBtnOK";
            this.ultraBtnOK.Size = new Size(75, 23);
            this.ultraBtnOK.TabIndex = 6;
            this.ultraBtnOK.Text = "OK";
            this.ultraBtnOK.Click += new EventHandler(this.ultraBtnOK_Click);
            // 
            // DefaultValueCustomization_Fill_Panel
            // 
            this.DefaultValueCustomization_Fill_Panel.BackColor = SystemColors.Control;
            this.DefaultValueCustomization_Fill_Panel.Controls.Add(this.ultraGrid1);
            this.DefaultValueCustomization_Fill_Panel.Controls.Add(this.ultraCboObjectType);
            this.DefaultValueCustomization_Fill_Panel.Controls.Add(this.label1);
            this.DefaultValueCustomization_Fill_Panel.Controls.Add(this.ultraBtnOK);
            this.DefaultValueCustomization_Fill_Panel.Controls.Add(this.ultraBtnCancel);
            this.DefaultValueCustomization_Fill_Panel.Controls.Add(this.ultraTreeClasses);
            this.DefaultValueCustomization_Fill_Panel.Cursor = Cursors.Default;
            this.DefaultValueCustomization_Fill_Panel.Dock = DockStyle.Fill;
            this.DefaultValueCustomization_Fill_Panel.Location = new Point(0, 0);
            this.DefaultValueCustomization_Fill_Panel.Name = "DefaultValueCustomization_Fill_Panel";
            this.DefaultValueCustomization_Fill_Panel.Size = new Size(541, 528);
            this.DefaultValueCustomization_Fill_Panel.TabIndex = 0;
            // 
            // ultraTreeClasses
            // 
            this.ultraTreeClasses.FullRowSelect = true;
            this.ultraTreeClasses.Location = new Point(12, 477);
            this.ultraTreeClasses.Name = "ultraTreeClasses";
            this.ultraTreeClasses.ObjectType = 0;
            _override1.AllowCopy = DefaultableBoolean.False;
            _override1.AllowCut = DefaultableBoolean.False;
            _override1.AllowDelete = DefaultableBoolean.False;
            _override1.AllowPaste = DefaultableBoolean.False;
            _override1.LabelEdit = DefaultableBoolean.False;
            _override1.SelectionType = Infragistics.Win.UltraWinTree.SelectType.None;
            this.ultraTreeClasses.Override = _override1;
            this.ultraTreeClasses.ScrollBounds = Infragistics.Win.UltraWinTree.ScrollBounds.ScrollToLastItem;
            this.ultraTreeClasses.SelectedSubType = 0;
            this.ultraTreeClasses.SettingsKey = "DefaultValueCustomization.ultraTreeClasses";
            this.ultraTreeClasses.ShowClearClass = true;
            this.ultraTreeClasses.Size = new Size(0, 0);
            this.ultraTreeClasses.TabIndex = 8;
            this.ultraTreeClasses.Visible = false;
            this.ultraTreeClasses.SubTypeSelected += new SubTypeSelectedEventHandler(this.ultraTreeClasses_SubTypeSelected);
            // 
            // DefaultValueCustomization
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(228)))), ((int)(((byte)(248)))));
            this.CancelButton = this.ultraBtnCancel;
            this.ClientSize = new Size(541, 528);
            this.Controls.Add(this.DefaultValueCustomization_Fill_Panel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(344, 270);
            this.Name = "DefaultValueCustomization";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Default Values";
            this.Load += new EventHandler(this.DefaultValueCustomization_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ultraCboObjectType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGrid1)).EndInit();
            this.DefaultValueCustomization_Fill_Panel.ResumeLayout(false);
            this.DefaultValueCustomization_Fill_Panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTreeClasses)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
