/*
 * Lets the user pick an object type, then choose and order the fields of that type's mobile form.
 * OnLoad fills the type box, and selecting an entry runs OnTypeChanged, which calls LoadFields to
 * list the stored mobile fields first, checked and in stored order, followed by the type's other
 * form items, unchecked. Checking a field or moving it sets the dirty flag, which enables Apply.
 * Apply, OK, or a Yes when switching types calls Save, which writes the checked fields as
 * "type,itemtype" strings. The _loading flag keeps list changes made by the code itself from
 * marking the form dirty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;

namespace MesaUI.MobileLayout
{
    /// <summary>
    /// Layout of the mobile devices' record forms: for each object type the fields shown on the
    /// mobile form are checked and put in order; Apply or OK stores the type's mobile form.
    /// </summary>
    public class OptionsView : Form
    {
        private readonly MesaApiUi _mesaApi;
        /// <summary>
        /// Stays -1 until a type is loaded, and Save does nothing while it is below zero.
        /// OnTypeChanged compares against it, so picking the type already shown does not reload it.
        /// </summary>
        private int _objectType = -1;
        /// <summary>
        /// True while the checked fields or their order differ from the last load or save. SetDirty
        /// keeps Apply's Enabled state equal to it.
        /// </summary>
        private bool _dirty;
        /// <summary>
        /// Set while code fills or reorders the list, so OnItemCheck ignores the ItemCheck events
        /// that this work raises.
        /// </summary>
        private bool _loading;

        private Label _lblType;
        private ComboBox _cboType;
        private Label _lblFields;
        private CheckedListBox _lstFields;
        private Button _btnUp;
        private Button _btnDown;
        private Button _btnOK;
        private Button _btnCancel;
        private Button _btnApply;

        public OptionsView(MesaApiUi mesaApi)
        {
            _mesaApi = mesaApi;
            InitializeComponent();
        }

        /// <summary>A field of the list: its item type and label.</summary>
        private class FieldItem
        {
            public FieldItem(int itemType, string label)
            {
                ItemType = itemType;
                Label = label;
            }

            public int ItemType { get; private set; }

            public string Label { get; private set; }

            public override string ToString()
            {
                return Label;
            }
        }

        /// <summary>An object type of the type list.</summary>
        private class TypeItem
        {
            public TypeItem(SchemaObject obj)
            {
                ObjectType = obj.Id;
                Name = obj.Name;
            }

            public int ObjectType { get; private set; }

            public string Name { get; private set; }

            public override string ToString()
            {
                return Name;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            foreach (SchemaObject obj in MesaSchema.Instance.ObjectListGet(HideModes.Default, ShowModes.AllowNew))
            {
                _cboType.Items.Add(new TypeItem(obj));
            }
            if (_cboType.Items.Count > 0)
            {
                // Raises SelectedIndexChanged. OnTypeChanged then loads the first type's fields,
                // because _objectType is still -1 and so differs.
                _cboType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Lists the type's mobile form fields (checked, in their stored order) and then its other
        /// fields (unchecked).
        /// </summary>
        private void LoadFields(int objectType)
        {
            _loading = true;
            _lstFields.BeginUpdate();
            try
            {
                _objectType = objectType;
                _lstFields.Items.Clear();

                // Item types already added. A stored field that repeats, or a schema item that was
                // already listed as stored, is added only once.
                List<int> shown = new List<int>();
                DataSet ds = null;
                try
                {
                    ds = _mesaApi.QuickViewGetFields(objectType, QuickFormType.QuickFormMobile);
                }
                catch (Exception ex)
                {
                    // No stored form could be read: the type's fields are offered unchecked.
                    MesaUtils.ShowErrMsg(ex.Message);
                }
                if (MesaUtilsBase.DSHasTableAndRowCount(ds, 0))
                {
                    DataView rows = new DataView(ds.Tables[0]);
                    if (ds.Tables[0].Columns.Contains("rownbr"))
                    {
                        // Rows keep their table order when the dataset has no rownbr column.
                        rows.Sort = "rownbr";
                    }
                    foreach (DataRowView row in rows)
                    {
                        int itemType = ItemTypeOfFieldId(MesaUtilsBase.ParseString(row["fieldid"]));
                        // Field ids without a usable item type (zero or less) are skipped.
                        if (itemType > 0 && !shown.Contains(itemType))
                        {
                            shown.Add(itemType);
                            _lstFields.Items.Add(new FieldItem(itemType, _mesaApi.Schema.ItemLabelGet(objectType, itemType)), true);
                        }
                    }
                }

                foreach (SchemaItem item in MesaSchema.Instance.GetObjectFormItems(objectType))
                {
                    if (!shown.Contains(item.ItemType))
                    {
                        _lstFields.Items.Add(new FieldItem(item.ItemType, item.Label), false);
                    }
                }
            }
            finally
            {
                _lstFields.EndUpdate();
                _loading = false;
            }
            // Runs after _loading is cleared. A freshly loaded type has no unsaved changes, so
            // Apply is disabled.
            SetDirty(false);
            UpdateButtons();
        }

        /// <summary>The item type of a stored field id ("[5],1026" or "5,1026"); -1 when there is none.</summary>
        private static int ItemTypeOfFieldId(string fieldId)
        {
            // For example, "[5],1026" splits into "[5]" and "1026" and gives 1026. "1026" alone
            // has one part and gives -1.
            string[] parts = fieldId.Split(',');
            return (parts.Length >= 2) ? MesaUtilsBase.ParseInteger(parts[1].Trim(), -1) : -1;
        }

        /// <summary>Stores the checked fields, in the list's order, as the type's mobile form.</summary>
        private bool Save()
        {
            // With nothing unsaved or no type loaded, the call counts as success, so OK still
            // closes the window.
            if (!_dirty || _objectType < 0)
            {
                return true;
            }
            List<string> fields = new List<string>();
            foreach (FieldItem item in _lstFields.CheckedItems)
            {
                // Type 5 with item 1026 is stored as "5,1026", which ItemTypeOfFieldId reads back
                // as 1026. CheckedItems follows the list order, which is the order the Up and Down
                // buttons change.
                fields.Add(string.Format("{0},{1}", _objectType, item.ItemType));
            }
            try
            {
                _mesaApi.QuickViewSaveFields(_objectType, QuickFormType.QuickFormMobile, fields);
            }
            catch (Exception ex)
            {
                MesaUtils.ShowErrMsg(ex.Message);
                // Returning false keeps the window open on OK and leaves _dirty set, so Apply
                // stays enabled.
                return false;
            }
            SetDirty(false);
            return true;
        }

        private void SetDirty(bool dirty)
        {
            _dirty = dirty;
            _btnApply.Enabled = dirty;
        }

        private void UpdateButtons()
        {
            int index = _lstFields.SelectedIndex;
            // Up is enabled only below the first row and Down only above the last. With no
            // selection the index is -1, which disables both.
            _btnUp.Enabled = index > 0;
            _btnDown.Enabled = index >= 0 && index < _lstFields.Items.Count - 1;
        }

        private void MoveSelected(int offset)
        {
            // Any ItemCheck raised during the move does not mark the form dirty. Only a move that
            // MoveSelectedItem reports as done does.
            _loading = true;
            bool moved = MesaUtils.MoveSelectedItem(_lstFields, offset);
            _loading = false;
            if (moved)
            {
                SetDirty(true);
            }
        }

        /// <summary>Changes of the shown type are saved or dropped, as the user answers, before another type is shown.</summary>
        private void OnTypeChanged(object sender, EventArgs e)
        {
            TypeItem type = _cboType.SelectedItem as TypeItem;
            if (type == null || type.ObjectType == _objectType)
            {
                return;
            }
            // Answering No drops the shown type's changes, because LoadFields replaces the list.
            if (_dirty && MesaUtils.ShowMsgBoxQuestionYesNo("Do you want to save the changes of the mobile form?", this) == DialogResult.Yes)
            {
                Save();
            }
            LoadFields(type.ObjectType);
        }

        private void OnItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck is raised before the check state changes. Any check or uncheck made by the
            // user counts as a change, even one that is later undone.
            if (!_loading)
            {
                SetDirty(true);
            }
        }

        private void OnSelectedFieldChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void OnUpClick(object sender, EventArgs e)
        {
            MoveSelected(-1);
        }

        private void OnDownClick(object sender, EventArgs e)
        {
            MoveSelected(1);
        }

        private void OnApplyClick(object sender, EventArgs e)
        {
            Save();
        }

        private void OnOKClick(object sender, EventArgs e)
        {
            if (Save())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void InitializeComponent()
        {
            this._lblType = new Label();
            this._cboType = new ComboBox();
            this._lblFields = new Label();
            this._lstFields = new CheckedListBox();
            this._btnUp = new Button();
            this._btnDown = new Button();
            this._btnOK = new Button();
            this._btnCancel = new Button();
            this._btnApply = new Button();
            this.SuspendLayout();

            this._lblType.AutoSize = true;
            this._lblType.Location = new Point(9, 15);
            this._lblType.Name = "lblType";
            this._lblType.Text = "Type:";

            this._cboType.DropDownStyle = ComboBoxStyle.DropDownList;
            this._cboType.Location = new Point(60, 12);
            this._cboType.Name = "cboType";
            this._cboType.Size = new Size(220, 21);
            this._cboType.SelectedIndexChanged += new EventHandler(this.OnTypeChanged);

            this._lblFields.AutoSize = true;
            this._lblFields.Location = new Point(9, 44);
            this._lblFields.Name = "lblFields";
            this._lblFields.Text = "Fields shown on the mobile form:";

            this._lstFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this._lstFields.CheckOnClick = true;
            this._lstFields.IntegralHeight = false;
            this._lstFields.Location = new Point(12, 62);
            this._lstFields.Name = "lstFields";
            this._lstFields.Size = new Size(268, 290);
            this._lstFields.ItemCheck += new ItemCheckEventHandler(this.OnItemCheck);
            this._lstFields.SelectedIndexChanged += new EventHandler(this.OnSelectedFieldChanged);

            this._btnUp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this._btnUp.Location = new Point(288, 62);
            this._btnUp.Name = "btnUp";
            this._btnUp.Size = new Size(80, 23);
            this._btnUp.Text = "Move &Up";
            this._btnUp.Click += new EventHandler(this.OnUpClick);

            this._btnDown.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this._btnDown.Location = new Point(288, 91);
            this._btnDown.Name = "btnDown";
            this._btnDown.Size = new Size(80, 23);
            this._btnDown.Text = "Move &Down";
            this._btnDown.Click += new EventHandler(this.OnDownClick);

            this._btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._btnOK.Location = new Point(126, 364);
            this._btnOK.Name = "btnOK";
            this._btnOK.Size = new Size(75, 23);
            this._btnOK.Text = "OK";
            this._btnOK.Click += new EventHandler(this.OnOKClick);

            this._btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._btnCancel.DialogResult = DialogResult.Cancel;
            this._btnCancel.Location = new Point(207, 364);
            this._btnCancel.Name = "btnCancel";
            this._btnCancel.Size = new Size(75, 23);
            this._btnCancel.Text = "Cancel";

            this._btnApply.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._btnApply.Enabled = false;
            this._btnApply.Location = new Point(288, 364);
            this._btnApply.Name = "btnApply";
            this._btnApply.Size = new Size(80, 23);
            this._btnApply.Text = "&Apply";
            this._btnApply.Click += new EventHandler(this.OnApplyClick);

            this.AcceptButton = this._btnOK;
            this.CancelButton = this._btnCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(380, 399);
            this.Controls.Add(this._lblType);
            this.Controls.Add(this._cboType);
            this.Controls.Add(this._lblFields);
            this.Controls.Add(this._lstFields);
            this.Controls.Add(this._btnUp);
            this.Controls.Add(this._btnDown);
            this.Controls.Add(this._btnOK);
            this.Controls.Add(this._btnCancel);
            this.Controls.Add(this._btnApply);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "OptionsView";
            this.Text = "Mobile Devices Layout";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
