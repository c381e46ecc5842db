/*
 * Serves as the form designer's toolbox, listing ToolboxItem entries in an owner-drawn ListBox. It
 * implements IToolboxService for the design surfaces. InitializeToolbox places the pointer at
 * index 0, and selecting index 0 means "no item": GetSelectedToolboxItem returns null for it,
 * SetCursor then leaves the cursor alone, and SelectedToolboxItemUsed reselects it after a
 * placement. Dragging any other entry packs it into a DataObject that DeserializeToolboxItem
 * unpacks. GetUnUsedFields and AddNewField work through the current designer host's RootControl
 * and the Mesa API. They return an empty list or null while either is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using CBPresenter;
using Host;
using Mesa;
using MesaUtilities;
using WelnoDex;

namespace ToolboxLibrary
{
	/// <summary>
	/// The form designer's toolbox: the pointer, a plain label and one entry per kind of field
	/// (each opens the field list of its kind). It is the surfaces' IToolboxService: the
	/// selected entry is what a click on the surface creates.
	/// </summary>
	public class ToolboxFields : UserControl, IToolboxService
	{
		private readonly ListBox _list;
		private HostSurfaceManager _surfaceManager;
		private readonly MesaApiUi _mesaApiUi;
		private IDesignerHost _designerHost;
		private string _filePath;
		private string _selectedCategory;
		/// <summary>
		/// The mouse-down point. OnListMouseMove compares against it so that a drag starts only
		/// after the system drag distance.
		/// </summary>
		private Point _dragStart = Point.Empty;

		public ToolboxFields(HostSurfaceManager surfaceManager, MesaApiUi mesaApiUi)
		{
			_surfaceManager = surfaceManager;
			_mesaApiUi = mesaApiUi;
			_list = new ListBox();
			_list.Dock = DockStyle.Fill;
			_list.DrawMode = DrawMode.OwnerDrawFixed;
			// A height of 20 fits the 16-pixel icon that OnDrawItem draws with a 2-pixel margin.
			_list.ItemHeight = 20;
			_list.DrawItem += OnDrawItem;
			_list.MouseDown += OnListMouseDown;
			_list.MouseMove += OnListMouseMove;
			Controls.Add(_list);
		}

		public HostSurfaceManager SurfaceManager
		{
			get { return _surfaceManager; }
			set { _surfaceManager = value; }
		}

		public MesaApiUi MesaApiUi
		{
			get { return _mesaApiUi; }
		}

		public IDesignerHost DesignerHost
		{
			get { return _designerHost; }
			set { _designerHost = value; }
		}

		public string FilePath
		{
			get { return _filePath; }
			set { _filePath = value; }
		}

		public string SelectedCategory
		{
			get { return _selectedCategory; }
			set { _selectedCategory = value; }
		}

		/// <summary>Fills the toolbox with its entries, the pointer selected.</summary>
		public void InitializeToolbox()
		{
			_list.BeginUpdate();
			_list.Items.Clear();
			// Pointer and GenericLabel are reached through ToolboxItemField rather than created
			// here, so their Toolbox and Bitmap are set on each fill.
			ToolboxItemField.Pointer.Toolbox = this;
			ToolboxItemField.Pointer.Bitmap = WelnoDex.Properties.Resources.Pointer;
			ToolboxItemField.GenericLabel.Toolbox = this;
			ToolboxItemField.GenericLabel.Bitmap = WelnoDex.Properties.Resources.LabelField;
			_list.Items.Add(ToolboxItemField.Pointer);
			_list.Items.Add(ToolboxItemField.GenericLabel);
			_list.Items.Add(new ToolboxItemAll("All fields", this));
			_list.Items.Add(new ToolboxItemText("Text field", this));
			_list.Items.Add(new ToolboxItemNumeric("Numeric field", this));
			_list.Items.Add(new ToolboxItemDate("Date field", this));
			_list.Items.Add(new ToolboxItemSelector("Selector", this));
			_list.Items.Add(new ToolboxItemButton("Button", this));
			_list.Items.Add(new ToolboxItemPlugIn("Plug-in", this));
			// BeginUpdate and EndUpdate hold back repainting while the entries are replaced.
			// ClearSelection then selects the pointer at index 0.
			_list.EndUpdate();
			ClearSelection();
		}

		/// <summary>Shows the toolbox again after the fields on the surface changed.</summary>
		public void UpdateToolboxFields()
		{
			// The list is disabled while no designer host is set, since the field entries need
			// one.
			_list.Enabled = _designerHost != null;
			_list.Invalidate();
		}

		public void ClearSelection()
		{
			// Index 0 is the pointer once InitializeToolbox has run. An empty list is left without
			// a selection.
			if (_list.Items.Count > 0) _list.SelectedIndex = 0;
		}

		/// <summary>The fields of the designed object type that no control on the surface shows yet.</summary>
		public List<CBDesignerFieldInfo> GetUnUsedFields()
		{
			List<CBDesignerFieldInfo> fields = new List<CBDesignerFieldInfo>();
			if (_mesaApiUi == null || _designerHost == null) return fields;
			RootControl root = _designerHost.RootComponent as RootControl;
			if (root == null) return fields;

			List<string> used = new List<string>();
			// The FieldIds shown by controls on the surface. A FieldLabel does not count, so a
			// field whose only control is its label is still offered.
			foreach (IComponent component in _designerHost.Container.Components)
			{
				ICBDesignerControl field = component as ICBDesignerControl;
				if (field != null && !string.IsNullOrEmpty(field.FieldId) && !(component is FieldLabel))
					used.Add(field.FieldId);
			}

			DataTable table = _mesaApiUi.GetFieldInformation(root.DesignedForObjectType);
			if (table == null) return fields;
			foreach (DataRow row in table.Rows)
			{
				CBDesignerFieldInfo info = new CBDesignerFieldInfo(row);
				// A row is skipped when its FieldID is in use or when the list's Contains already
				// matches its info.
				if (!used.Contains(info.FieldID) && !fields.Contains(info))
					fields.Add(info);
			}
			return fields;
		}

		/// <summary>
		/// Asks for the label of a new field of the kind (a text field for the other kinds), adds it
		/// to the designed object type and returns it; null when cancelled or refused.
		/// </summary>
		public CBDesignerFieldInfo AddNewField(IWin32Window owner, FieldType type)
		{
			RootControl root = _designerHost == null ? null : _designerHost.RootComponent as RootControl;
			if (_mesaApiUi == null || root == null) return null;
			// The input box returns an empty string on cancel, so a cancel and a blank label both
			// return null.
			string label = Microsoft.VisualBasic.Interaction.InputBox("Label of the new field:", "New Field", string.Empty, -1, -1).Trim();
			if (label.Length == 0) return null;

			// Text is the default kind. Number maps to decimal, Date to DateTime, and DateTime to
			// DateTime plus the DateTime validation flag. Any other kind stays a string.
			string ctsType = typeof(string).FullName;
			int validations = 0;
			switch (type)
			{
				case FieldType.Number: ctsType = typeof(decimal).FullName; break;
				case FieldType.Date: ctsType = typeof(DateTime).FullName; break;
				case FieldType.DateTime: ctsType = typeof(DateTime).FullName; validations = (int)MesaItemValueValidation.DateTime; break;
			}
			string err = _mesaApiUi.SchemaAddField(root.DesignedForObjectType, label, ctsType, validations);
			// A non-empty string from SchemaAddField is the refusal message, which is shown to the
			// user.
			if (err.Length != 0)
			{
				MessageBox.Show(owner, err, "New Field", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return null;
			}
			// The new field is found again among the unused fields by its label. The first unused
			// field with that label is returned, or null if none matches.
			foreach (CBDesignerFieldInfo info in GetUnUsedFields())
			{
				if (info.Label == label) return info;
			}
			return null;
		}

		private void OnDrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			// Index is negative when the list has no entries, so only the background is painted.
			if (e.Index < 0) return;
			ToolboxItem item = (ToolboxItem)_list.Items[e.Index];
			if (item.Bitmap != null)
				e.Graphics.DrawImage(item.Bitmap, e.Bounds.X + 2, e.Bounds.Y + 2, 16, 16);
			// The text starts at 22 pixels, to the right of the 16-pixel icon drawn at offset 2.
			TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font, new Point(e.Bounds.X + 22, e.Bounds.Y + 3), e.ForeColor);
			e.DrawFocusRectangle();
		}

		private void OnListMouseDown(object sender, MouseEventArgs e)
		{
			_dragStart = e.Location;
		}

		private void OnListMouseMove(object sender, MouseEventArgs e)
		{
			// A drag needs the left button and an entry other than the pointer; index 0 and no
			// selection both stop it.
			if (e.Button != MouseButtons.Left || _list.SelectedIndex <= 0) return;
			// The drag waits until the mouse has moved the system drag size from the press point
			// on either axis.
			if (Math.Abs(e.X - _dragStart.X) < SystemInformation.DragSize.Width && Math.Abs(e.Y - _dragStart.Y) < SystemInformation.DragSize.Height) return;
			ToolboxItem item = (ToolboxItem)_list.SelectedItem;
			_list.DoDragDrop(((IToolboxService)this).SerializeToolboxItem(item), DragDropEffects.Copy);
		}

		#region IToolboxService

		CategoryNameCollection IToolboxService.CategoryNames
		{
			// Every entry belongs to the single "Fields" category, which is why the category
			// arguments below are ignored.
			get { return new CategoryNameCollection(new string[] { "Fields" }); }
		}

		void IToolboxService.AddCreator(ToolboxItemCreatorCallback creator, string format) { }
		void IToolboxService.AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host) { }
		void IToolboxService.AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host) { }
		void IToolboxService.AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host) { }

		void IToolboxService.AddToolboxItem(ToolboxItem toolboxItem)
		{
			_list.Items.Add(toolboxItem);
		}

		void IToolboxService.AddToolboxItem(ToolboxItem toolboxItem, string category)
		{
			_list.Items.Add(toolboxItem);
		}

		ToolboxItem IToolboxService.DeserializeToolboxItem(object serializedObject)
		{
			IDataObject data = serializedObject as IDataObject;
			// Accepts either a DataObject holding a ToolboxItem, as SerializeToolboxItem makes, or
			// a bare ToolboxItem. Anything else gives null.
			return data == null ? serializedObject as ToolboxItem : data.GetData(typeof(ToolboxItem)) as ToolboxItem;
		}

		ToolboxItem IToolboxService.DeserializeToolboxItem(object serializedObject, IDesignerHost host)
		{
			return ((IToolboxService)this).DeserializeToolboxItem(serializedObject);
		}

		/// <summary>The selected entry; none while the pointer is selected.</summary>
		ToolboxItem IToolboxService.GetSelectedToolboxItem()
		{
			ToolboxItem item = _list.SelectedItem as ToolboxItem;
			// The pointer stands for "no item", so the surface creates nothing while it is
			// selected.
			return item == ToolboxItemField.Pointer ? null : item;
		}

		ToolboxItem IToolboxService.GetSelectedToolboxItem(IDesignerHost host)
		{
			return ((IToolboxService)this).GetSelectedToolboxItem();
		}

		ToolboxItemCollection IToolboxService.GetToolboxItems()
		{
			// Returns a copy of the entries in list order, so later changes to the list do not
			// alter the returned collection.
			ToolboxItem[] items = new ToolboxItem[_list.Items.Count];
			_list.Items.CopyTo(items, 0);
			return new ToolboxItemCollection(items);
		}

		ToolboxItemCollection IToolboxService.GetToolboxItems(IDesignerHost host) { return ((IToolboxService)this).GetToolboxItems(); }
		ToolboxItemCollection IToolboxService.GetToolboxItems(string category) { return ((IToolboxService)this).GetToolboxItems(); }
		ToolboxItemCollection IToolboxService.GetToolboxItems(string category, IDesignerHost host) { return ((IToolboxService)this).GetToolboxItems(); }

		bool IToolboxService.IsSupported(object serializedObject, IDesignerHost host)
		{
			return ((IToolboxService)this).IsToolboxItem(serializedObject);
		}

		bool IToolboxService.IsSupported(object serializedObject, ICollection filterAttributes)
		{
			return ((IToolboxService)this).IsToolboxItem(serializedObject);
		}

		bool IToolboxService.IsToolboxItem(object serializedObject)
		{
			// Returns true exactly when DeserializeToolboxItem recognises the object, so
			// IsSupported accepts the same two forms.
			return ((IToolboxService)this).DeserializeToolboxItem(serializedObject) != null;
		}

		bool IToolboxService.IsToolboxItem(object serializedObject, IDesignerHost host)
		{
			return ((IToolboxService)this).IsToolboxItem(serializedObject);
		}

		void IToolboxService.Refresh()
		{
			_list.Refresh();
		}

		void IToolboxService.RemoveCreator(string format) { }
		void IToolboxService.RemoveCreator(string format, IDesignerHost host) { }

		void IToolboxService.RemoveToolboxItem(ToolboxItem toolboxItem)
		{
			_list.Items.Remove(toolboxItem);
		}

		void IToolboxService.RemoveToolboxItem(ToolboxItem toolboxItem, string category)
		{
			_list.Items.Remove(toolboxItem);
		}

		void IToolboxService.SelectedToolboxItemUsed()
		{
			// After the surface places the selected item, the selection returns to the pointer, so
			// each placement needs a fresh choice.
			ClearSelection();
		}

		object IToolboxService.SerializeToolboxItem(ToolboxItem toolboxItem)
		{
			DataObject data = new DataObject();
			// The item is stored under the ToolboxItem type key, which is the key
			// DeserializeToolboxItem reads back.
			data.SetData(typeof(ToolboxItem), toolboxItem);
			return data;
		}

		bool IToolboxService.SetCursor()
		{
			// Returns false while the pointer is selected, leaving the cursor to the surface;
			// otherwise the cross cursor shows that a click will create the item.
			if (((IToolboxService)this).GetSelectedToolboxItem() == null) return false;
			Cursor.Current = Cursors.Cross;
			return true;
		}

		void IToolboxService.SetSelectedToolboxItem(ToolboxItem toolboxItem)
		{
			// Null selects the pointer. An item not in the list leaves the selection as the
			// ListBox handles it.
			if (toolboxItem == null) ClearSelection();
			else _list.SelectedItem = toolboxItem;
		}

		#endregion
	}
}
