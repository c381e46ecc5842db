using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;

namespace MesaUI
{
    /// <summary>A row of a CBTableLayout: its cells left to right.</summary>
    public class TableRow
    {
        public TableRow(CBTableLayout table)
        {
            Table = table;
        }

        public CBTableLayout Table { get; private set; }

        public List<TableCell> Cells { get; } = new List<TableCell>();
    }

    /// <summary>A cell of a TableRow: the control it holds, its width, the room kept for a validator mark.</summary>
    public class TableCell
    {
        public TableCell(TableRow row)
        {
            Row = row;
        }

        public TableRow Row { get; private set; }

        public Control Control { get; set; }

        /// <summary>The cell's width; 0 takes the rest of the row.</summary>
        public int Width { get; set; }

        public int ValidatorWidth { get; set; }
    }

    /// <summary>
    /// The values of the record a CBTableLayout edits, by item type, and its creation or update
    /// through the API.
    /// </summary>
    public class CBTableController
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();
        private MesaApiUi mesaApiUi;

        public CBTableController(MesaApiUi mesaApiUi)
        {
            this.mesaApiUi = mesaApiUi;
        }

        public int ObjectType { get; private set; }

        public Guid ObjectId { get; private set; }

        /// <summary>The record is not stored yet (NewPlaceholder) until Save creates it.</summary>
        public bool IsNew { get; private set; }

        internal void SetApi(MesaApiUi api)
        {
            mesaApiUi = api;
        }

        /// <summary>Starts a new record of the type; its id is used when it is saved.</summary>
        public Guid NewPlaceholder(int objectType)
        {
            values.Clear();
            ObjectType = objectType;
            ObjectId = Guid.NewGuid();
            IsNew = true;
            return ObjectId;
        }

        /// <summary>Takes the user's default values of the type's fields.</summary>
        public void LoadDefaultValues(int objectType)
        {
            DataTable defaults = mesaApiUi.GetDefaultValues(objectType, false);
            if (defaults == null || !defaults.Columns.Contains("value"))
            {
                return;
            }
            string itemColumn = defaults.Columns.Contains("itemtype") ? "itemtype" : defaults.Columns.Contains("type") ? "type" : null;
            if (itemColumn == null)
            {
                return;
            }
            foreach (DataRow row in defaults.Rows)
            {
                int itemType = MesaUtilsBase.ParseInteger(row[itemColumn], -1);
                if (itemType > 0 && row["value"] != DBNull.Value)
                {
                    values[itemType] = row["value"];
                }
            }
        }

        /// <summary>Reads the values of a stored record.</summary>
        public void Load(Guid objectId)
        {
            MesaObject mesaObj = null;
            string err = mesaApiUi.MesaObjectGet(objectId, ref mesaObj);
            if (err.Length > 0 || mesaObj == null)
            {
                throw new Exception(err.Length > 0 ? err : "The item could not be read.");
            }
            values.Clear();
            ObjectType = mesaObj.ObjectType;
            ObjectId = objectId;
            IsNew = false;
            values[CBTableLayout.NameItemType] = mesaObj.Name;
            foreach (string table in new string[] { "items", "itemsbulk" })
            {
                if (!mesaObj.DSMesaObject.Tables.Contains(table))
                {
                    continue;
                }
                string column = table == "items" ? "val" : "valtext";
                foreach (DataRow row in mesaObj.DSMesaObject.Tables[table].Rows)
                {
                    if (row.RowState != DataRowState.Deleted && row.Table.Columns.Contains(column))
                    {
                        values[MesaUtilsBase.ParseInteger(row["type"], -1)] = row[column];
                    }
                }
            }
        }

        public void SetValue(int itemType, object value)
        {
            SetValue(itemType, value, true);
        }

        /// <summary>Sets a field's value; overwrite false keeps a value the field already has.</summary>
        public void SetValue(int itemType, object value, bool overwrite)
        {
            if (itemType <= 0)
            {
                return;
            }
            if (value == null)
            {
                values.Remove(itemType);
            }
            else if (overwrite || !values.ContainsKey(itemType))
            {
                values[itemType] = value;
            }
        }

        public void SetValue(string fieldId, object value)
        {
            SetValue(CBTableLayout.ItemTypeOf(fieldId), value, true);
        }

        public object GetValue(string fieldId)
        {
            object value;
            return values.TryGetValue(CBTableLayout.ItemTypeOf(fieldId), out value) ? value : null;
        }

        /// <summary>
        /// Stores the record: a new one is created with its name, then every other value is written.
        /// Returns the record.
        /// </summary>
        public NameGuidType Save()
        {
            object nameValue;
            string name = values.TryGetValue(CBTableLayout.NameItemType, out nameValue) && nameValue != null ? nameValue.ToString() : string.Empty;
            if (IsNew)
            {
                if (name.Length == 0)
                {
                    name = "New " + mesaApiUi.Schema.ObjectSingularNameGet(ObjectType);
                }
                Guid objectId = ObjectId;
                mesaApiUi.MesaObjectInsertUpdate(ObjectType, name, ref objectId, 0);
                if (objectId == Guid.Empty)
                {
                    throw new Exception("The item could not be created.");
                }
                ObjectId = objectId;
                IsNew = false;
            }
            foreach (KeyValuePair<int, object> value in values)
            {
                object itemValue = value.Value is NameGuidType ? (object)((NameGuidType)value.Value).GuidId : value.Value;
                if (value.Key == CBTableLayout.NameItemType || itemValue == null)
                {
                    continue;
                }
                string err = mesaApiUi.ItemAddUpdate(value.Key, itemValue, ObjectId, ObjectType);
                if (!string.IsNullOrEmpty(err))
                {
                    throw new Exception(err);
                }
            }
            mesaApiUi.FireObjectModified(ObjectId);
            return new NameGuidType(name, ObjectId, ObjectType, 0, false);
        }
    }

    /// <summary>
    /// A form layout of rows of a label and a field control, which edits one record through its
    /// Controller: new from a placeholder, or an existing one.
    /// </summary>
    public partial class CBTableLayout : Panel
    {
        /// <summary>The item type of a record's name.</summary>
        public const int NameItemType = 1026;

        private MesaApiUi mesaApiUi;

        public CBTableLayout()
        {
            Rows = new List<TableRow>();
        }

        public event MesaPluginWorkEventHandler MesaPluginWork;

        public List<TableRow> Rows { get; private set; }

        public CBTableController Controller { get; set; }

        public bool AlternateRowBackColor { get; set; }
        public bool Border { get; set; }
        public string Caption { get; set; } = string.Empty;
        public int CellPadding { get; set; }
        public int CellSpacing { get; set; }
        public bool Closing { get; set; }
        public bool DataChanged { get; set; }
        public int DesignedForObjectType { get; set; } = -1;
        public string DesignerName { get; set; } = string.Empty;
        public int FormDataHolderId { get; set; }
        public int FormDataId { get; set; }
        public bool ManualUpdates { get; set; }
        public bool PagerControl { get; set; }
        public int PrimarySubType { get; set; }
        public int SubType { get; set; }
        public int WatchingObjectType { get; set; }
        public Color RowBackColor { get; set; }
        public Color RowBackColor2 { get; set; }

        /// <summary>Values to save that no field of the layout shows (copied from a linked record).</summary>
        public Dictionary<string, object> MoreFieldValues { get; set; }

        /// <summary>The quick form that saves through this layout, while it saves.</summary>
        public Form QuickNew { get; set; }

        /// <summary>Fields may be edited whatever the user's rights on the record.</summary>
        public bool ForceEditRights { get; set; }

        /// <summary>The record last saved or set.</summary>
        public NameGuidType LoadedItem { get; private set; }

        internal static int ItemTypeOf(string fieldId)
        {
            int objectType, itemType, subObjectType;
            MesaSchema.Instance.ParseFieldId(fieldId, out objectType, out itemType, out subObjectType);
            return itemType;
        }

        public void Initialize(MesaApiUi api)
        {
            mesaApiUi = api;
            if (Controller == null)
            {
                Controller = new CBTableController(api);
            }
            Controller.SetApi(api);
        }

        public void ReInitialize(MesaApiUi api)
        {
            Initialize(api);
        }

        /// <summary>Removes every row and control.</summary>
        public void Reset()
        {
            Rows.Clear();
            Controls.Clear();
        }

        /// <summary>Removes every row and control.</summary>
        public void RemoveAllControls()
        {
            Reset();
        }

        /// <summary>
        /// Adds a row of a label and the field's editor (a look-up, phone, e-mail or text field by
        /// the field's control type) and lays the rows out again.
        /// </summary>
        public void AddRow(string label, int labelWidth, string fieldId, int tabIndex)
        {
            TableRow row = new TableRow(this);
            TableCell cell = new TableCell(row);
            cell.Width = labelWidth;
            cell.Control = new Label() { Text = label, AutoSize = false, Height = 20 };
            row.Cells.Add(cell);

            int objectType, itemType, subObjectType;
            MesaSchema.Instance.ParseFieldId(fieldId, out objectType, out itemType, out subObjectType);
            SchemaItem item = MesaSchema.Instance.ItemGet(objectType, itemType);
            CBControlBase editor;
            switch (item != null ? item.CtrlType : 0)
            {
                case 3:
                    editor = new LookupCtrl();
                    break;
                case 5:
                    editor = new PhoneControl();
                    break;
                case 6:
                    editor = new EmailControl();
                    break;
                default:
                    editor = new CBFieldControl();
                    break;
            }
            editor.FieldId = fieldId;
            editor.TabIndex = tabIndex;
            cell = new TableCell(row);
            cell.Control = editor;
            row.Cells.Add(cell);
            Rows.Add(row);
            RecalcLayout();
        }

        /// <summary>The value of the field's editor; the controller's value when no row shows the field.</summary>
        public object GetValue(string fieldId)
        {
            foreach (Control ctrl in Controls)
            {
                ICBControl field = ctrl as ICBControl;
                if (field != null && field.FieldId == fieldId)
                {
                    return field.Value;
                }
            }
            return Controller != null ? Controller.GetValue(fieldId) : null;
        }

        /// <summary>Drops the controls that no row holds any more.</summary>
        public void CleanUpControls()
        {
            List<Control> held = new List<Control>();
            foreach (TableRow row in Rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    if (cell.Control != null)
                    {
                        held.Add(cell.Control);
                    }
                }
            }
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                if (!held.Contains(Controls[i]))
                {
                    Controls.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Places the rows' controls: the first cell at the label column width of the first row, the
        /// rest of the width for the value, then sizes the layout to its rows.
        /// </summary>
        public void RecalcLayout()
        {
            int labelWidth = Rows.Count > 0 && Rows[0].Cells.Count > 0 && Rows[0].Cells[0].Width > 0 ? Rows[0].Cells[0].Width : 120;
            int top = CellSpacing;
            foreach (TableRow row in Rows)
            {
                int left = CellPadding;
                int height = 0;
                for (int i = 0; i < row.Cells.Count; i++)
                {
                    TableCell cell = row.Cells[i];
                    int width = i == 0 ? labelWidth : Math.Max(50, ClientSize.Width - left - CellPadding - cell.ValidatorWidth);
                    if (cell.Control != null)
                    {
                        if (!Controls.Contains(cell.Control))
                        {
                            Controls.Add(cell.Control);
                        }
                        cell.Control.SetBounds(left, top, width - (i == 0 ? CellPadding : 0), cell.Control.Height);
                        if (i > 0)
                        {
                            cell.Control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                        }
                        height = Math.Max(height, cell.Control.Height);
                    }
                    left += width;
                }
                top += Math.Max(height, 4) + CellSpacing + 4;
            }
            Height = top;
        }

        /// <summary>Shows the controller's values in the field controls.</summary>
        public void LoadControls()
        {
            foreach (Control ctrl in Controls)
            {
                ICBControl field = ctrl as ICBControl;
                if (field != null && Controller != null)
                {
                    object value = Controller.GetValue(field.FieldId);
                    if (value != null)
                    {
                        field.Value = value;
                    }
                    ctrl.Enabled = ForceEditRights || Controller.IsNew || ctrl.Enabled;
                }
            }
        }

        /// <summary>Edits the stored record instead of a new one.</summary>
        public void SetCurrentItem(Guid objectId)
        {
            Controller.Load(objectId);
            LoadControls();
            object name = Controller.GetValue(MesaSchema.Instance.BuildFieldId(Controller.ObjectType, NameItemType));
            LoadedItem = new NameGuidType(name != null ? name.ToString() : string.Empty, objectId, Controller.ObjectType, 0, false);
        }

        /// <summary>The values to save by field id: the fields' values and MoreFieldValues.</summary>
        public Dictionary<string, object> FieldsToSave()
        {
            Dictionary<string, object> fields = MoreFieldValues != null ? new Dictionary<string, object>(MoreFieldValues) : new Dictionary<string, object>();
            foreach (Control ctrl in Controls)
            {
                ICBControl field = ctrl as ICBControl;
                if (field != null && !string.IsNullOrEmpty(field.FieldId))
                {
                    fields[field.FieldId] = field.Value;
                }
            }
            return fields;
        }

        private void StoreValues()
        {
            foreach (KeyValuePair<string, object> field in FieldsToSave())
            {
                Controller.SetValue(field.Key, field.Value);
            }
        }

        /// <summary>Creates the new record from the fields.</summary>
        public void New()
        {
            Save();
        }

        /// <summary>Saves the record (new or stored) from the fields.</summary>
        public void Save()
        {
            StoreValues();
            LoadedItem = Controller.Save();
            DataChanged = false;
        }

        /// <summary>Creates the new record and links it to another.</summary>
        public void NewAndLink(Guid linkToId, int linkToType)
        {
            New();
            string err = mesaApiUi.MesaObjectRelate(LoadedItem.GuidId, linkToId, true);
            if (!string.IsNullOrEmpty(err))
            {
                throw new Exception(err);
            }
        }

        /// <summary>Passes a field control's request for work on to the host.</summary>
        protected void OnMesaPluginWork(EventArgs e)
        {
            if (MesaPluginWork != null)
            {
                MesaPluginWork(this, e);
            }
        }
    }
}
