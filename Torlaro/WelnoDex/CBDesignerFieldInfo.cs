using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CBPresenter;
using Mesa;
using MesaUtilities;

namespace WelnoDex
{
	/// <summary>
	/// A schema field offered by the form designer's toolbox: built from a row of the field
	/// information (objecttype, itemtype, label), with the controls that place it on a form
	/// (its label and its editor, the main control). Equal by field id.
	/// </summary>
	public class CBDesignerFieldInfo
	{
		public int ObjectType;
		public int ItemType;
		public string Label = string.Empty;
		public FieldType FieldType;
		private readonly List<Control> _controls = new List<Control>();
		private Control _mainCtrl;

		public CBDesignerFieldInfo(DataRow row)
		{
			ObjectType = MesaUtilsBase.ParseInteger(Column(row, "objecttype"), -1);
			ItemType = MesaUtilsBase.ParseInteger(Column(row, "itemtype"), -1);
			Label = MesaUtilsBase.ParseString(Column(row, "label") ?? Column(row, "itemlabel"));
			if (Label.Length == 0) Label = MesaSchema.Instance.ItemLabelGet(ObjectType, ItemType);
			FieldType = MesaSchema.Instance.FieldTypeGet(ObjectType, ItemType);
		}

		private static object Column(DataRow row, string name)
		{
			return row.Table.Columns.Contains(name) ? row[name] : null;
		}

		public string FieldID
		{
			get { return MesaSchema.Instance.BuildFieldId(ObjectType, ItemType); }
		}

		public List<Control> Controls
		{
			get { return _controls; }
		}

		public Control MainCtrl
		{
			get { return _mainCtrl; }
		}

		/// <summary>Creates the field's label and its editor, the editor chosen by the field type.</summary>
		public void CreateComponents()
		{
			_controls.Clear();
			string key = ObjectType + "_" + ItemType;
			FieldLabel label = new FieldLabel();
			label.Name = "lbl_" + key;
			label.FieldId = FieldID;
			label.Text = Label;
			label.Size = new Size(100, 20);
			_controls.Add(label);

			Control editor;
			switch (FieldType)
			{
				case FieldType.Date: editor = new Date(); break;
				case FieldType.DateTime: editor = new DateTimeEditor(); break;
				case FieldType.Numeric: editor = new Numeric(); break;
				case FieldType.YesNo: editor = new CheckBox(); break;
				case FieldType.Lookup: editor = new Lookup(); break;
				case FieldType.Selector: editor = new Selector(); break;
				case FieldType.Button: editor = new Button(); break;
				default: editor = new Text(); break;
			}
			editor.Name = "fld_" + key;
			editor.Size = new Size(150, 20);
			ICBDesignerControl field = editor as ICBDesignerControl;
			if (field != null) field.FieldId = FieldID;
			_controls.Add(editor);
			_mainCtrl = editor;
		}

		public override bool Equals(object obj)
		{
			CBDesignerFieldInfo other = obj as CBDesignerFieldInfo;
			return other != null && other.ObjectType == ObjectType && other.ItemType == ItemType;
		}

		public override int GetHashCode()
		{
			return ObjectType * 397 ^ ItemType;
		}

		public override string ToString()
		{
			return Label;
		}
	}
}
