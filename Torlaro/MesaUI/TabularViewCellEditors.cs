using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;
using Mesa;
using MesaUtilities;

namespace MesaUI {
    /// <summary>
    /// How a column of the record grid is edited and drawn: the editor control type, the cell
    /// widget type and the handler that writes an edited value back.
    /// </summary>
    public class TabularViewCellEditorInfo {
        public delegate void SetCellValue(object sender, SetCellValueEventArgs e);

        private readonly string _columnName;
        private readonly Type _editorType;
        private readonly Type _widgetType;
        private readonly SetCellValue _setCellValue;
        private CellEditor _editor;

        public TabularViewCellEditorInfo(string columnName, Type editorType, Type widgetType, SetCellValue setCellValue) {
            _columnName = columnName;
            _editorType = editorType;
            _widgetType = widgetType;
            _setCellValue = setCellValue;
        }

        public string ColumnName { get { return _columnName; } }
        public Type EditorType { get { return _editorType; } }
        public Type WidgetType { get { return _widgetType; } }
        public SetCellValue SetCellValueHandler { get { return _setCellValue; } }

        /// <summary>
        /// The editor of the column (made once), null for a read-only column.
        /// </summary>
        public CellEditor GetEditor(TabularVirtualTree tree) {
            if (_editorType == null || _setCellValue == null)
                return null;
            if (_editor == null) {
                Control control = (Control)Activator.CreateInstance(_editorType);
                ITabularCellControl cellControl = control as ITabularCellControl;
                if (cellControl != null)
                    cellControl.Initialize(tree);
                _editor = new CellEditor(control);
                if (control is DateTimePicker) {
                    _editor.SetControlValue += (s, e) => {
                        DateTime date = MesaUtilsBase.ParseDate(e.Value);
                        ((DateTimePicker)e.Control).Value = date == DateTime.MinValue ? DateTime.Now : date;
                    };
                }
            }
            return _editor;
        }
    }

    /// <summary>
    /// An editor control that needs the grid (its MesaApiUi, its row's object type) before use.
    /// </summary>
    public interface ITabularCellControl {
        void Initialize(TabularVirtualTree tree);
    }

    #region editors
    /// <summary>
    /// Edits a date and time.
    /// </summary>
    public class DateTimeCtrl : DateTimePicker {
        public DateTimeCtrl() {
            Format = DateTimePickerFormat.Custom;
            CustomFormat = CultureFormats.DateTimePattern;
        }
    }

    internal static class CultureFormats {
        internal static string DateTimePattern {
            get {
                System.Globalization.DateTimeFormatInfo info = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
                return info.ShortDatePattern + " " + info.ShortTimePattern;
            }
        }
    }

    /// <summary>
    /// Edits a text; for notes it is several lines.
    /// </summary>
    public class TextBoxEditor : TextBox {
        public TextBoxEditor() {
            Multiline = true;
            AcceptsReturn = true;
            ScrollBars = ScrollBars.Vertical;
        }

        public object Value {
            get { return Text; }
            set { Text = MesaUtilsBase.ParseString(value, false); }
        }
    }

    /// <summary>
    /// A drop-down list editor whose Value is the chosen entry's value.
    /// </summary>
    public abstract class TabularComboEditor : ComboBox, ITabularCellControl {
        protected TabularVirtualTree _tree;

        protected TabularComboEditor() {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public void Initialize(TabularVirtualTree tree) {
            _tree = tree;
        }

        /// <summary>
        /// The entries to offer.
        /// </summary>
        protected abstract IEnumerable<object> LoadItems();

        /// <summary>
        /// True when entry is the one for the stored value.
        /// </summary>
        protected abstract bool Matches(object entry, object value);

        /// <summary>
        /// The value the grid stores for an entry.
        /// </summary>
        protected virtual object ValueOf(object entry) {
            return entry;
        }

        public object Value {
            get { return SelectedItem == null ? null : ValueOf(SelectedItem); }
            set {
                Items.Clear();
                foreach (object entry in LoadItems())
                    Items.Add(entry);
                SelectedItem = null;
                foreach (object entry in Items) {
                    if (Matches(entry, value)) {
                        SelectedItem = entry;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses the owner (a user) of a record; its Value is the user's id.
    /// </summary>
    public class OwnerCtrl : TabularComboEditor {
        protected override IEnumerable<object> LoadItems() {
            if (_tree == null || _tree.MesaApiUi == null)
                yield break;
            UserList users = _tree.MesaApiUi.GetUserList();
            if (users == null)
                yield break;
            foreach (User user in users)
                if (!user.Inactive)
                    yield return user;
        }

        protected override bool Matches(object entry, object value) {
            return ((User)entry).RoleId == MesaUtilsBase.ParseGuid(value);
        }

        protected override object ValueOf(object entry) {
            return ((User)entry).RoleId;
        }
    }

    /// <summary>
    /// Chooses an activity's subtype; its Value is the SchemaSubType.
    /// </summary>
    public class ActivitySubtypeCtrl : TabularComboEditor {
        protected override IEnumerable<object> LoadItems() {
            foreach (SchemaSubType subType in MesaSchema.Instance.SubTypeArrayGet(MesaTypesBase.Activity, 0))
                yield return subType;
        }

        protected override bool Matches(object entry, object value) {
            return ((SchemaSubType)entry).Id == MesaUtilsBase.ParseInteger(value, -1);
        }
    }

    /// <summary>
    /// Chooses the relationship of a linked record to the record the list is related to; its
    /// Value is the SchemaRelationship.
    /// </summary>
    public class RelationshipCtrl : TabularComboEditor {
        protected override IEnumerable<object> LoadItems() {
            if (_tree == null)
                yield break;
            foreach (SchemaRelationship rel in SchemaRelationship.GetList(_tree.MesaApiUi, _tree.ObjectType, _tree.RelatedToType))
                yield return rel;
        }

        protected override bool Matches(object entry, object value) {
            return ((SchemaRelationship)entry).Id == MesaUtilsBase.ParseInteger(value, -1);
        }
    }

    /// <summary>
    /// A relationship type between records: an entry of the relationship item's drop-down list.
    /// ParentType is the object type of the record the relationship is seen from.
    /// </summary>
    public class SchemaRelationship {
        /// <summary>The relationship item of an object type.</summary>
        public const int RelationshipItem = (int)ObjectField.RelationShip;

        public SchemaRelationship(int id, string name, int objectType, int parentType) {
            Id = id;
            Name = name;
            ObjectType = objectType;
            ParentType = parentType;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public int ObjectType { get; private set; }
        public int ParentType { get; private set; }

        public override string ToString() {
            return Name;
        }

        /// <summary>
        /// The relationships a record of objectType can have to one of parentType.
        /// </summary>
        public static List<SchemaRelationship> GetList(MesaApiUi mesaApiUi, int objectType, int parentType) {
            List<SchemaRelationship> list = new List<SchemaRelationship>();
            List<SchemaItemValue> values = mesaApiUi == null ? null : mesaApiUi.GetDropDownValues(objectType, RelationshipItem);
            if (values == null)
                return list;
            foreach (SchemaItemValue value in values)
                list.Add(new SchemaRelationship(value.Position, value.Label, objectType, parentType));
            return list;
        }
    }
    #endregion

    #region cell widgets
    /// <summary>
    /// Shows the name of the user whose id the cell holds.
    /// </summary>
    public class UserCellWidget : CellWidget {
        public UserCellWidget(RowWidget rowWidget, Column column) : base(rowWidget, column) {
        }

        protected override void PaintForeground(Graphics graphics, Style style, bool printing) {
            object value = CellData == null ? null : CellData.Value;
            string text = Convert.ToString(value);
            TabularVirtualTree tree = Tree as TabularVirtualTree;
            Guid userId = MesaUtilsBase.ParseGuid(value);
            if (userId != Guid.Empty && tree != null)
                text = tree.GetUserName(userId);
            PaintText(graphics, Bounds, style, text, printing);
        }
    }

    /// <summary>
    /// Shows a note's text on several lines.
    /// </summary>
    public class NotesCellWidget : CellWidget {
        public NotesCellWidget(RowWidget rowWidget, Column column) : base(rowWidget, column) {
        }

        protected override void PaintForeground(Graphics graphics, Style style, bool printing) {
            Style wrapped = new Style(style);
            wrapped.WordWrap = true;
            wrapped.VertAlignment = StringAlignment.Near;
            PaintText(graphics, Bounds, wrapped, Convert.ToString(CellData == null ? null : CellData.Value), printing);
        }
    }

    /// <summary>
    /// Shows a record's name; inactive records are greyed.
    /// </summary>
    public class NameCellWidget : CellWidget {
        public NameCellWidget(RowWidget rowWidget, Column column) : base(rowWidget, column) {
        }

        protected override void PaintForeground(Graphics graphics, Style style, bool printing) {
            DataRow row = Row == null ? null : Row.Item as DataRow;
            Style nameStyle = style;
            if (row != null && row.Table.Columns.Contains("inactive") && MesaUtilsBase.ParseBoolean(row["inactive"], false)) {
                nameStyle = new Style(style);
                nameStyle.ForeColor = SystemColors.GrayText;
            }
            PaintText(graphics, Bounds, nameStyle, Convert.ToString(CellData == null ? null : CellData.Value), printing);
        }
    }

    /// <summary>
    /// Marks records listed because they are linked through another record.
    /// </summary>
    public class FromLinkedCellWidget : CellWidget {
        public FromLinkedCellWidget(RowWidget rowWidget, Column column) : base(rowWidget, column) {
        }

        protected override void PaintForeground(Graphics graphics, Style style, bool printing) {
            object value = CellData == null ? null : CellData.Value;
            bool linked = value is bool ? (bool)value : MesaUtilsBase.ParseGuid(value) != Guid.Empty || MesaUtilsBase.ParseBoolean(value, false);
            Style centered = new Style(style);
            centered.HorzAlignment = StringAlignment.Center;
            PaintText(graphics, Bounds, centered, linked ? "\u2713" : string.Empty, printing);
        }
    }
    #endregion
}
