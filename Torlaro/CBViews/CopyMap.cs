/*
 * Lets the user choose source and target object types and map target fields to source fields in a
 * virtual tree grid, with the data held and saved by a CopyMapPresenter. Initialize must run
 * before the grid asks for rows, since it creates the presenter that the tree callbacks read. The
 * root row's children are the presenter's FieldMap, and an Address target row's children are its
 * address sub-fields, with the child policy kept in step. Picking a field in the target column's
 * FieldsCtrl editor marks the form dirty and enables Apply. Saving clears that, and changing
 * either object type or cancelling first offers to save.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CBMailMerge;
using CBPresenter;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinToolbars;
using Infralution.Controls.VirtualTree;
using Mesa;
using MesaUtilities;
using Color = System.Drawing.Color;
using Column = Infralution.Controls.VirtualTree.Column;
using ContentAlignment = System.Drawing.ContentAlignment;
using DataGridViewButtonCell = System.Windows.Forms.DataGridViewButtonCell;
using Graphics = System.Drawing.Graphics;
using TextBox = System.Windows.Forms.TextBox;
using ToolBarButton = Infragistics.Win.UltraWinToolbars.ButtonTool;

#endregion

namespace CBViews
    {
    public class CopyMap : Form, ICopyMapView
        {
        #region fields

        #region private fields
        /// <summary>
        /// One-shot flag set when the user answers Cancel to the save prompt; the next
        /// OnFormClosing consumes it to keep the form open.
        /// </summary>
        private bool _cancelClosing;
        private CopyMapPresenter _presenter;
        /// <summary>
        /// True after a target field is picked in the cell editor and until Save completes; it
        /// drives the Apply button and the save prompts.
        /// </summary>
        private bool _dirty;
        private MRUFormPosition _mruPosition;

        private System.ComponentModel.IContainer components;
        private CBViews.CopyMapGrid gridFieldMap;
        private Label lblCopyFrom;
        private Label lblTo;
        private Button btnSave;
        private Button btnCancel;
        private Button btnApply;
        private Column columnTarget;
        private Column columnSource;
        private ComboBoxSourceField comboBox;
        private CheckBox cbxLinkToSource;
        private UltraComboEditor cbxTargetObjType;
        private UltraComboEditor cbxSourceObjType;
        private CellEditor cellEditor;
        private FieldsCtrl fieldsCtrl1;


        #endregion

        #region static fields

        /// <summary>
        /// Static, so every CopyMap and every CopyMapCellWidget (which reads CopyMap._fieldIcons)
        /// share one icon set, and the latest Initialize call decides which MesaApiUi it uses.
        /// </summary>
        public static FieldIcons _fieldIcons = new FieldIcons();

        #endregion

        #endregion

        #region constructor

        public CopyMap()
        {
            // Handlers are attached after InitializeComponent because gridFieldMap is only created
            // there.
            InitializeComponent();



            gridFieldMap.SetCellValue += OnVirtualTreeSetCellValue;
            gridFieldMap.GetRowData += OnVirtualTreeGetRowData;
            gridFieldMap.GetCellData += OnVirtualTreeGetCellData;
            gridFieldMap.GetChildren += OnVirtualTreeGetChildren;
            gridFieldMap.GetChildPolicy += OnVirtualTreeGetChildPolicy;

            _mruPosition = new MRUFormPosition(this, $"CopyMap");

            // Because btnCancel has DialogResult.Cancel, the button also requests a close after
            // this handler runs, so OnCancel can only veto that close through _cancelClosing.
            btnCancel.Click += OnCancel;
        }

        #endregion

        protected override void OnFormClosing(FormClosingEventArgs e)
            {
            // Resetting the flag means only the one close that followed the Cancel answer is
            // blocked; later closes go through.
            if (_cancelClosing)
                {
                e.Cancel = true;
                _cancelClosing = false;
                }

            base.OnFormClosing(e);
            }

        #region VirtualTreeEvents

        private void OnVirtualTreeGetCellData(object sender, GetCellDataEventArgs e)
            {
            try
                {
                // Rows whose item is not a FieldMapItem get no cell data.
                if (e.Row.Item is FieldMapItem rowData)
                    {
                    // These names must match the Name values set on columnTarget and columnSource
                    // in InitializeComponent.
                    if (e.Column.Name == "columnTarget")
                        {
                        e.CellData.Value = rowData.Target;
                        }

                    if (e.Column.Name == "columnSource")
                        {
                        // With no Source, the source cell's value is left unset.
                        if (rowData.Source != null)
                            {
                            e.CellData.Value = rowData.Source;
                            }
                        }
                    }
                }
            catch (Exception ex)
                {
                // Exceptions from a row's data are handed to CustomExceptionHandler instead of
                // escaping the tree callback.
                CustomExceptionHandler.HandleException(ex);
                }
            }

        public void Initialize(object mesaApiUi)
            {
            // The presenter is created with this form as its view, then initialized with the same
            // API object that configures the shared field icons.
            _presenter = new CopyMapPresenter(this);
            _presenter.Initialize(mesaApiUi);
            // If mesaApiUi is not a MesaApiUi, the cast yields null and FieldIcons falls back to
            // its Lookup icon for items with ItemType 0.
            _fieldIcons.Initialize(mesaApiUi as MesaApiUi);
            }

        private void OnVirtualTreeGetChildren(object sender, GetChildrenEventArgs e)
            {
            // If this isn't a child row then return
            if (e.Row.ParentRow == null)
                {
                // The root's children are the presenter's FieldMap list itself; with ShowRootRow
                // false these appear as the top-level rows.
                e.Children = _presenter.FieldMap;
                return;
                }


            // Only FieldMapItem rows can have children; any other item leaves Children unset.
            if (!(e.Row.Item is FieldMapItem fieldMapItem))
                { return; }

            // Only Address targets expand. Any other FieldType leaves the row without children,
            // matching the NoChildren default in OnVirtualTreeGetChildPolicy.
            switch (fieldMapItem.Target.FieldType)
                {
                case FieldType.Address:
                    e.Children = _presenter.GetAddressFields(fieldMapItem);
                    break;
                }
            }
        /// <summary>
        /// Must agree with OnVirtualTreeGetChildren: HasChildren only for the root row and Address targets.
        /// </summary>
        private void OnVirtualTreeGetChildPolicy(object sender, GetChildPolicyEventArgs e)
            {
            // Set the default return value
            e.ChildPolicy = RowChildPolicy.NoChildren;

            // The root row holds the FieldMap rows.
            if (e.Row.ParentRow == null)
                {
                e.ChildPolicy = RowChildPolicy.HasChildren;
                return;
                }


            // A child row whose item is not a FieldMapItem keeps the NoChildren default.
            if (!(e.Row.Item is FieldMapItem fieldMapItem)) return;

            switch (fieldMapItem.Target.FieldType)
                {
                case FieldType.Address:
                    e.ChildPolicy = RowChildPolicy.HasChildren;
                    break;
                }                        
            }
        private void OnVirtualTreeGetRowData(object sender, GetRowDataEventArgs e)
            {
            if (e.Row.Item is FieldMapItem rowData)
                {
                // The row icon follows the Source field. GetIcon reads its members, so a row with
                // a null Source gets no icon.
                if (rowData.Source != null)
                    {
                    e.RowData.Icon = _fieldIcons.GetIcon(rowData.Source);
                    }
                }
            }
        #endregion

        #region ICopyMapView

        /// <summary>
        /// Returns the ObjectType of the selected item's ObjectTypeInfo, or -1 when the item's
        /// DataValue is not an ObjectTypeInfo.
        /// </summary>
        public int GetTargetObjectType()
            {
            if (cbxTargetObjType.SelectedItem.DataValue is ObjectTypeInfo objTypeInfo)
                {
                return objTypeInfo.ObjectType;
                }

            return -1;
            }

        /// <summary>
        /// Same rule as GetTargetObjectType, read from the source combo.
        /// </summary>
        public int GetSourceObjectType()
            {
            if (cbxSourceObjType.SelectedItem.DataValue is ObjectTypeInfo objTypeInfo)
                {
                return objTypeInfo.ObjectType;
                }

            return -1;
            }

        public void LoadTargetObjectTypes(List<ObjectTypeInfo> objTypes, int defaultTo)
            {
            LoadObjectTypes(cbxTargetObjType, objTypes, defaultTo);
            }

        public void LoadSourceObjectTypes(List<ObjectTypeInfo> objTypes, int defaultTo)
            {
            LoadObjectTypes(cbxSourceObjType, objTypes, defaultTo);
            }

        public void SetColumnHeaderSource(string text)
            {
            // Index 0 is the source column because InitializeComponent adds columnSource before
            // columnTarget; index 1 is the target.
            gridFieldMap.Columns[0].Caption = text;
            }

        public void SetColumnHeaderTarget(string text)
            {
            gridFieldMap.Columns[1].Caption = text;
            }

        #endregion

        /// <summary>
        /// Appends one ValueListItem per ObjectTypeInfo to whatever items the combo already holds,
        /// with the info as the data value and its Image as the item image. When several entries
        /// have an ObjectType equal to defaultTo, the last one is selected; when none does, the
        /// selection is left as it was. The combo sorts ascending, so display order may differ from
        /// the order of objTypes.
        /// </summary>
        public void LoadObjectTypes(UltraComboEditor dropDownBox, List<ObjectTypeInfo> objTypes, int defaultTo)
            {
            var valueList = new List<Infragistics.Win.ValueListItem>();
            Infragistics.Win.ValueListItem valueItem;
            Infragistics.Win.ValueListItem selectedItem = null;
            for (var i = 0; i < objTypes.Count; i++)
                {
                var objTypeInfo = objTypes[i];
                valueItem = new Infragistics.Win.ValueListItem(objTypeInfo);
                valueItem.Appearance.Image = objTypeInfo.Image;
                valueList.Add(valueItem);
                if (objTypeInfo.ObjectType.Equals(defaultTo))
                    {
                    selectedItem = valueItem;
                    }
                }

            // Items are added in one batch and only then is the default selected, so the selected
            // item is already in the list.
            dropDownBox.Items.AddRange(valueList.ToArray());

            if (selectedItem != null)
                {
                dropDownBox.SelectedItem = selectedItem;
                }
            }

        public void LoadGrid()
            {
            // The tree's rows still come from OnVirtualTreeGetChildren, which returns this same
            // FieldMap for the root row.
            gridFieldMap.DataSource = _presenter.FieldMap;
            }

        #region event handlers

        private void OnVirtualTreeSetCellValue(object sender, SetCellValueEventArgs e)
            {
            if (e.Row.Item is FieldMapItem rowData)
                {
                // A null new value is ignored and the old Target is kept. A non-null value that is
                // not a CBFieldInfo becomes a null Target through the as cast.
                if (e.NewValue != null)
                    {
                    rowData.Target = e.NewValue as CBFieldInfo;
                    }
                }
            }

        /// <summary>
        /// Runs when the target column's editor is prepared. It fills the FieldsCtrl with the
        /// target fields the presenter offers for this row's Source, and listens for a pick so the
        /// form can be marked dirty.
        /// </summary>
        private void OnCellEditorInitialize(object sender, CellEditorInitializeEventArgs e)
            {
            var ctrl = e.Control as FieldsCtrl;
            var rowData = (e as CellEditorEventArgs).CellWidget.Row.Item as FieldMapItem;
            if (ctrl != null)
                {
                ctrl.DataSource = _presenter.GetTargetFields(rowData.Source);
                ctrl.ItemSelected += OnDropDownItemSelected;
                }
            }

            private void OnDropDownItemSelected(object sender, EventArgs e)
            {
            // Only a pick in the editor sets _dirty; OnVirtualTreeSetCellValue does not.
            _dirty = true;
            UpdateButtons();
            }

        private void UpdateButtons()
            {
            // Apply starts disabled in InitializeComponent and is enabled only while there are
            // unsaved picks.
            btnApply.Enabled = _dirty;
            }

        /// <summary>
        /// Offers to save pending picks before the presenter reacts to the new target type.
        /// Answering No leaves _dirty as it is, and the presenter is told in either case.
        /// </summary>
        private void OnTargetChanged(object sender, EventArgs e)
            {
            if (_dirty)
                {
                if (PromptForSaveYesNo() == DialogResult.Yes)
                    {
                    Save();
                    }
                }

            _presenter.TargetDidChange();
            }

        /// <summary>
        /// Same prompt and order as OnTargetChanged, applied to the source type.
        /// </summary>
        private void OnSourceChanged(object sender, EventArgs e)
            {
            if (_dirty)
                {
                if (PromptForSaveYesNo() == DialogResult.Yes)
                    {
                    Save();
                    }
                }

            _presenter.SourceDidChange();
            }

        private DialogResult PromptForSaveYesNo()
            {
            return MesaUtils.ShowMsgBoxQuestionYesNo("Do you want to save current changes?", this);
            }

        private DialogResult PromptForSaveYesNoCancel()
            {
            return MesaUtils.ShowMsgBoxQuestionYesNoCancel("Do you want to save current changes?");
            }

        /// <summary>
        /// Saves whether or not anything is dirty; btnSave's DialogResult of OK then closes the
        /// form.
        /// </summary>
        private void OnOK(object sender, EventArgs e)
            {
            Save();
            }

        private void OnApply(object sender, EventArgs e)
            {
            Save();
            }

        /// <summary>
        /// Yes saves and lets the close proceed, and No closes without saving. Cancel sets
        /// _cancelClosing so the close that follows is vetoed. When nothing is dirty, the close
        /// proceeds without a prompt.
        /// </summary>
        private void OnCancel(object sender, EventArgs e)
            {
            if (_dirty)
                {
                var result = PromptForSaveYesNoCancel();
                if (result == DialogResult.Cancel)
                    {
                    _cancelClosing = true;
                    return;
                    }

                if (result == DialogResult.Yes)
                    {
                    Save();
                    }
                }
            }

        #endregion

        /// <summary>
        /// The presenter saves first, so if it throws, _dirty stays true and Apply stays enabled.
        /// </summary>
        private void Save()
            {
            _presenter.Save();
            _dirty = false;
            UpdateButtons();
            }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
            {
            if (disposing && (components != null))
                {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyMap));
            this.columnTarget = new Infralution.Controls.VirtualTree.Column();
            this.cellEditor = new Infralution.Controls.VirtualTree.CellEditor();
            this.fieldsCtrl1 = new CBViews.FieldsCtrl();
            this.columnSource = new Infralution.Controls.VirtualTree.Column();
            this.gridFieldMap = new CBViews.CopyMapGrid();
            this.lblCopyFrom = new System.Windows.Forms.Label();
            this.lblTo = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.cbxLinkToSource = new System.Windows.Forms.CheckBox();
            this.cbxTargetObjType = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.cbxSourceObjType = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.comboBox = new CBViews.ComboBoxSourceField();
            ((System.ComponentModel.ISupportInitialize)(this.gridFieldMap)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxTargetObjType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxSourceObjType)).BeginInit();
            this.SuspendLayout();
            // 
            // columnTarget
            // 
            this.columnTarget.Caption = "Target";
            this.columnTarget.CellEditor = this.cellEditor;
            this.columnTarget.Movable = false;
            this.columnTarget.Name = "columnTarget";
            this.columnTarget.Sortable = false;
            this.columnTarget.Width = 225;
            // 
            // cellEditor
            // 
            this.cellEditor.Control = this.fieldsCtrl1;
            this.cellEditor.InitializeControl += new Infralution.Controls.VirtualTree.CellEditorInitializeHandler(this.OnCellEditorInitialize);
            // 
            // fieldsCtrl1
            // 
            this.fieldsCtrl1.BackColor = System.Drawing.Color.White;
            this.fieldsCtrl1.Location = new System.Drawing.Point(0, 0);
            this.fieldsCtrl1.Name = "fieldsCtrl1";
            this.fieldsCtrl1.Size = new System.Drawing.Size(150, 21);
            this.fieldsCtrl1.TabIndex = 0;
            this.fieldsCtrl1.Value = null;
            // 
            // columnSource
            // 
            this.columnSource.Caption = "Source";
            this.columnSource.Movable = false;
            this.columnSource.Name = "columnSource";
            this.columnSource.Sortable = false;
            this.columnSource.Width = 225;
            // 
            // gridFieldMap
            // 
            this.gridFieldMap.AllowDrop = true;
            this.gridFieldMap.AllowIndividualRowResize = false;
            this.gridFieldMap.AllowMultiSelect = false;
            this.gridFieldMap.AllowRowResize = false;
            this.gridFieldMap.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.gridFieldMap.AutoFitColumns = true;
            this.gridFieldMap.Columns.Add(this.columnSource);
            this.gridFieldMap.Columns.Add(this.columnTarget);
            this.gridFieldMap.Editors.Add(this.cellEditor);
            this.gridFieldMap.LineStyle = Infralution.Controls.VirtualTree.LineStyle.Dots;
            this.gridFieldMap.Location = new System.Drawing.Point(12, 59);
            this.gridFieldMap.Name = "gridFieldMap";
            this.gridFieldMap.ShowRootRow = false;
            this.gridFieldMap.Size = new System.Drawing.Size(452, 243);
            this.gridFieldMap.TabIndex = 4;
            // 
            // lblCopyFrom
            // 
            this.lblCopyFrom.AutoSize = true;
            this.lblCopyFrom.Location = new System.Drawing.Point(9, 14);
            this.lblCopyFrom.Name = "lblCopyFrom";
            this.lblCopyFrom.Size = new System.Drawing.Size(44, 13);
            this.lblCopyFrom.TabIndex = 0;
            this.lblCopyFrom.Text = "Source:";
            // 
            // lblTo
            // 
            this.lblTo.AutoSize = true;
            this.lblTo.Location = new System.Drawing.Point(236, 14);
            this.lblTo.Name = "lblTo";
            this.lblTo.Size = new System.Drawing.Size(41, 13);
            this.lblTo.TabIndex = 2;
            this.lblTo.Text = "Target:";
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSave.Location = new System.Drawing.Point(219, 337);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 6;
            this.btnSave.Text = "OK";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.OnOK);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(307, 337);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Enabled = false;
            this.btnApply.Location = new System.Drawing.Point(389, 337);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 8;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.OnApply);
            // 
            // cbxLinkToSource
            // 
            this.cbxLinkToSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cbxLinkToSource.AutoSize = true;
            this.cbxLinkToSource.Location = new System.Drawing.Point(16, 311);
            this.cbxLinkToSource.Name = "cbxLinkToSource";
            this.cbxLinkToSource.Size = new System.Drawing.Size(154, 17);
            this.cbxLinkToSource.TabIndex = 5;
            this.cbxLinkToSource.Text = "Automatically link to source";
            this.cbxLinkToSource.UseVisualStyleBackColor = true;
            this.cbxLinkToSource.Visible = false;
            // 
            // cbxTargetObjType
            // 
            this.cbxTargetObjType.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.SuggestAppend;
            this.cbxTargetObjType.DropDownStyle = Infragistics.Win.DropDownStyle.DropDownList;
            this.cbxTargetObjType.Location = new System.Drawing.Point(236, 32);
            this.cbxTargetObjType.Name = "cbxTargetObjType";
            this.cbxTargetObjType.Size = new System.Drawing.Size(207, 21);
            this.cbxTargetObjType.SortStyle = Infragistics.Win.ValueListSortStyle.Ascending;
            this.cbxTargetObjType.TabIndex = 3;
            this.cbxTargetObjType.ValueChanged += new System.EventHandler(this.OnTargetChanged);
            // 
            // cbxSourceObjType
            // 
            this.cbxSourceObjType.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.SuggestAppend;
            this.cbxSourceObjType.DropDownStyle = Infragistics.Win.DropDownStyle.DropDownList;
            this.cbxSourceObjType.Location = new System.Drawing.Point(12, 32);
            this.cbxSourceObjType.Name = "cbxSourceObjType";
            this.cbxSourceObjType.Size = new System.Drawing.Size(207, 21);
            this.cbxSourceObjType.SortStyle = Infragistics.Win.ValueListSortStyle.Ascending;
            this.cbxSourceObjType.TabIndex = 1;
            this.cbxSourceObjType.ValueChanged += new System.EventHandler(this.OnSourceChanged);
            // 
            // comboBox
            // 
            this.comboBox.Location = new System.Drawing.Point(0, 0);
            this.comboBox.Name = "comboBox";
            this.comboBox.Size = new System.Drawing.Size(121, 21);
            this.comboBox.TabIndex = 0;
            this.comboBox.Value = null;
            // 
            // CopyMap
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(476, 372);
            this.Controls.Add(this.cbxSourceObjType);
            this.Controls.Add(this.cbxTargetObjType);
            this.Controls.Add(this.cbxLinkToSource);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.lblTo);
            this.Controls.Add(this.lblCopyFrom);
            this.Controls.Add(this.gridFieldMap);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(492, 410);
            this.Name = "CopyMap";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Copy Map";
            ((System.ComponentModel.ISupportInitialize)(this.gridFieldMap)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxTargetObjType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbxSourceObjType)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }

    /// <summary>
    /// ComboBox whose Value is the selected CBFieldInfo; setting Value selects the item with a
    /// matching FieldID.
    /// </summary>
    public class ComboBoxSourceField : ComboBox
    {
        public CBFieldInfo Value
        {
            get
            {
                // Returns null when nothing is selected or the selection is not a CBFieldInfo.
                return SelectedItem as CBFieldInfo;
            }

            set
            {
                // A null value leaves the current selection unchanged. When several items share
                // the FieldID, the last one ends up selected.
                if (value != null)
                {
                    for (int i = 0; i < Items.Count; i++)
                    {
                        var item = Items[i] as CBFieldInfo;
                        if (item.FieldID == value.FieldID)
                        {
                            SelectedItem = item;
                        }
                    }
                }
            }
        }
    }
    }
