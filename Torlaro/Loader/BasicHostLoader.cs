/*
 * Builds a designer surface from a running plug-in, or from a layout file on disk, and keeps its
 * layout as XML. PerformLoad turns each runtime control into a design control. It then overlays a
 * layout taken from the server, the shell's in-memory copy or the file, and caches the result in
 * _xml. PerformFlush and SaveToServer write that cache back. Customize and InMemoryCustomize apply
 * a layout to live controls instead. Every ApplyLayout call runs with _customizing set, so the Xml
 * getter returns the cache rather than serializing a half-applied surface. Label and colour edits
 * wait in two dictionaries until CommitSchemaChanges sends them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using CBPresenter;
using Host;
using Mesa;
using MesaUtilities;
using WelnoDex;

namespace Loader
{
	/// <summary>
	/// Loads a plug-in (record form view) onto a design surface: the root is a RootControl the
	/// size of the plug-in and each of its controls becomes the matching WelnoDex design control.
	/// The layout is kept as a design file (XML, one Control element per control: name, type,
	/// field id, bounds, visibility, tab index, text) that is stored on the server per custom
	/// plug-in and applied by Customize to the live plug-in when a record form opens.
	/// </summary>
	public class BasicHostLoader : BasicDesignerLoader
	{
		private readonly MesaApiUi _mesaApiUi;
		private readonly CustomPlugInList _customPlugInList;
		/// <summary>
		/// When set, its object type replaces the plug-in's own when choosing the custom plug-in
		/// id, so a nested plug-in is stored under the form that holds it.
		/// </summary>
		private readonly WinViewBase _rootPlugIn;
		private readonly WinViewBase _plugIn;
		private readonly string _fileName;
		private IDesignerHost _designerHost;
		private NameCreationService _nameCreationService;
		private HostControl _hostControl;
		private string _xml = string.Empty;
		/// <summary>
		/// True only while a layout is being applied; the Xml getter checks it.
		/// </summary>
		private bool _customizing;
		/// <summary>
		/// Pending label edits keyed by the field id that MesaSchema builds from object type and
		/// item type; GetSchemaLabel reads them first.
		/// </summary>
		private readonly Dictionary<string, string> _labelChanges = new Dictionary<string, string>();
		/// <summary>
		/// Pending plug-in colours keyed by object type; written and cleared by
		/// CommitSchemaChanges.
		/// </summary>
		private readonly Dictionary<int, Color> _colorChanges = new Dictionary<int, Color>();

		public BasicHostLoader(MesaApiUi mesaApiUi, CustomPlugInList customPlugInList, WinViewBase rootPlugIn, WinViewBase plugIn)
		{
			_mesaApiUi = mesaApiUi;
			_customPlugInList = customPlugInList;
			_rootPlugIn = rootPlugIn;
			_plugIn = plugIn;
		}

		/// <summary>Loads a design file saved on disk.</summary>
		public BasicHostLoader(string fileName)
		{
			// With no plug-in, PlugInName comes from the file name, PerformLoad reads the file,
			// PerformFlush writes it, and the server methods return early.
			_fileName = fileName;
		}

		public IDesignerHost DesignerHost
		{
			get { return _designerHost; }
			set { _designerHost = value; }
		}

		public NameCreationService NameCreationService
		{
			get { return _nameCreationService; }
			set { _nameCreationService = value; }
		}

		public HostControl HostControl
		{
			get { return _hostControl; }
			set { _hostControl = value; }
		}

		public WinViewBase PlugIn
		{
			get { return _plugIn; }
		}

		/// <summary>The name the custom layout is stored under: the designer name, else the control name.</summary>
		public string PlugInName
		{
			get
			{
				// For example, a loader made from "Contact.xml" is named "Contact".
				if (_plugIn == null) return _fileName == null ? string.Empty : Path.GetFileNameWithoutExtension(_fileName);
				return string.IsNullOrEmpty(_plugIn.DesignerName) ? _plugIn.Name : _plugIn.DesignerName;
			}
		}

		/// <summary>The design file of the surface as it is now.</summary>
		public string Xml
		{
			get
			{
				// Before loading there is no LoaderHost, so the last cached XML is returned.
				if (LoaderHost != null && !_customizing) _xml = WriteLayout();
				return _xml;
			}
		}

		public bool IsCustomizing()
		{
			return _customizing;
		}

		#region Loading

		protected override void PerformLoad(IDesignerSerializationManager serializationManager)
		{
			IDesignerHost host = LoaderHost;
			// A host assigned from outside is kept; otherwise the loader's own host is used.
			if (_designerHost == null) _designerHost = host;

			string layout = null;
			// The root component takes the plug-in's name, so WriteLayout stores it under the same
			// name that ReadServerLayout and Customize look up.
			RootControl root = (RootControl)host.CreateComponent(typeof(RootControl), _plugIn != null ? PlugInName : "RootControl");
			if (_plugIn != null)
			{
				root.Size = _plugIn.Size;
				root.DesignedForObjectType = _plugIn.DesignedForObjectType;
				root.DesignerName = _plugIn.DesignerName;
				// Design controls must exist before the layout is applied, because ApplyLayout
				// finds them by name.
				AddDesignControls(host, root, _plugIn.Controls);
				layout = ReadServerLayout();
				// A layout stored on the server wins; the shell's in-memory copy is tried only
				// when the server has none.
				if (string.IsNullOrEmpty(layout) && PlugInDesigner.Shell != null)
					PlugInDesigner.Shell.GetInMemoryPlugInXml(PlugInName, out layout);
			}
			else if (_fileName != null)
			{
				layout = File.ReadAllText(_fileName);
			}

			if (!string.IsNullOrEmpty(layout))
			{
				_customizing = true;
				try { ApplyLayout(layout, root, host); }
				finally { _customizing = false; }
			}
			// The freshly written XML is the starting state that Xml and PerformFlush later
			// refresh.
			_xml = WriteLayout();
		}

		/// <summary>Creates the design control of each runtime control; panels are flattened.</summary>
		private void AddDesignControls(IDesignerHost host, Control parent, Control.ControlCollection controls)
		{
			foreach (Control control in controls)
			{
				// A plain panel adds no design control: its children go straight to parent with
				// their own locations.
				if (control is Panel && !(control is WinViewBase))
				{
					AddDesignControls(host, parent, control.Controls);
					continue;
				}
				Type type = GetDesignControlType(control);
				// Component names must be unique on the surface, so the first control of a name
				// wins and unnamed or unmapped controls are skipped.
				if (type == null || string.IsNullOrEmpty(control.Name) || host.Container.Components[control.Name] != null)
					continue;
				Control design = (Control)host.CreateComponent(type, control.Name);
				CopyProperties(design, control);
				parent.Controls.Add(design);
				// A placed plug-in is filled with its own controls from the pool.
				if (design is PlugInBase)
					PlugInPool.Singleton.PopulatePlugIn((PlugInBase)design, host);
			}
		}

		/// <summary>
		/// The WelnoDex design control that stands for a runtime control, or null when it has none.
		/// </summary>
		public static Type GetDesignControlType(Control control)
		{
			// The checks run in order and the first match decides. Controls that are already
			// WelnoDex design types are reused as they are.
			if (control is ICBDesignerControl && control.GetType().Namespace == typeof(WelnoDex.Text).Namespace)
				return control.GetType();
			if (control is FieldLabel) return typeof(WelnoDex.Label);
			if (control is System.Windows.Forms.Label) return typeof(GenericLabel);
			if (control is System.Windows.Forms.CheckBox) return typeof(WelnoDex.CheckBox);
			if (control is System.Windows.Forms.Button || control is Infragistics.Win.Misc.UltraButton) return typeof(WelnoDex.Button);
			if (control is CBNumberControl || control is NumericUpDown) return typeof(Numeric);
			if (control is DateTimePicker) return typeof(Date);
			if (control is TextBoxBase || control is Infragistics.Win.UltraWinEditors.UltraTextEditor || control is MesaControlBase) return typeof(WelnoDex.Text);
			return null;
		}

		/// <summary>Copies what the designer shows and saves from a runtime control to its design control.</summary>
		public static void CopyProperties(Control target, Control source)
		{
			if (target == null || source == null) return;
			target.Name = source.Name;
			target.Location = source.Location;
			target.Size = source.Size;
			target.Anchor = source.Anchor;
			target.Dock = source.Dock;
			target.TabIndex = source.TabIndex;
			target.Font = source.Font;
			target.ForeColor = source.ForeColor;
			// The root keeps its own back colour, which ApplyLayout sets from the layout's
			// backColor attribute.
			if (!(target is RootControl)) target.BackColor = source.BackColor;
			// Empty source text leaves the design control's default text in place.
			if (!string.IsNullOrEmpty(source.Text)) target.Text = source.Text;
			ICBDesignerControl targetField = target as ICBDesignerControl;
			ICBDesignerControl sourceField = source as ICBDesignerControl;
			// The field id is taken from a designer control, or else from a FieldLabel; otherwise
			// the target keeps its own.
			if (targetField != null && sourceField != null && !string.IsNullOrEmpty(sourceField.FieldId))
				targetField.FieldId = sourceField.FieldId;
			else if (targetField != null && source is FieldLabel && !string.IsNullOrEmpty(((FieldLabel)source).FieldId))
				targetField.FieldId = ((FieldLabel)source).FieldId;
		}

		public void ResetSelection()
		{
			ISelectionService selection = (ISelectionService)GetService(typeof(ISelectionService));
			if (selection != null && LoaderHost != null)
				selection.SetSelectedComponents(new object[] { LoaderHost.RootComponent });
		}

		#endregion

		#region Layout (design file)

		private string WriteLayout()
		{
			IDesignerHost host = LoaderHost;
			Control root = host == null ? null : host.RootComponent as Control;
			// Without a host or a control root, the cached XML is returned unchanged.
			if (root == null) return _xml;
			StringWriter text = new StringWriter();
			using (XmlTextWriter w = new XmlTextWriter(text))
			{
				w.WriteStartElement("PlugIn");
				w.WriteAttributeString("name", PlugInName);
				w.WriteAttributeString("width", root.Width.ToString());
				w.WriteAttributeString("height", root.Height.ToString());
				w.WriteAttributeString("backColor", root.BackColor.ToArgb().ToString());
				foreach (IComponent component in host.Container.Components)
				{
					Control control = component as Control;
					// Only direct children of the root are written, so the layout is flat, as
					// AddDesignControls builds it.
					if (control == null || control == root || control.Parent != root) continue;
					w.WriteStartElement("Control");
					w.WriteAttributeString("name", control.Name);
					w.WriteAttributeString("type", control.GetType().FullName);
					ICBDesignerControl field = control as ICBDesignerControl;
					if (field != null && !string.IsNullOrEmpty(field.FieldId))
						w.WriteAttributeString("fieldId", field.FieldId);
					w.WriteAttributeString("x", control.Left.ToString());
					w.WriteAttributeString("y", control.Top.ToString());
					w.WriteAttributeString("width", control.Width.ToString());
					w.WriteAttributeString("height", control.Height.ToString());
					// Visible is read through TypeDescriptor so the designer's value is saved, not
					// the live control's.
					w.WriteAttributeString("visible", ((bool)TypeDescriptor.GetProperties(control)["Visible"].GetValue(control)).ToString());
					w.WriteAttributeString("tabIndex", control.TabIndex.ToString());
					// Text is saved only for labels and buttons; ApplyLayout restores it only when
					// the attribute is present.
					if (control is System.Windows.Forms.Label || control is System.Windows.Forms.ButtonBase)
						w.WriteAttributeString("text", control.Text);
					w.WriteEndElement();
				}
				w.WriteEndElement();
			}
			return text.ToString();
		}

		/// <summary>
		/// Applies a design file to the children of root: known names are moved, sized, shown or
		/// hidden; with a designer host, saved controls that are missing are created.
		/// </summary>
		private static int ApplyLayout(string layout, Control root, IDesignerHost host)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(layout);
			XmlElement plugIn = doc.DocumentElement;
			int width = MesaUtilsBase.ParseInteger(plugIn.GetAttribute("width"), 0);
			int height = MesaUtilsBase.ParseInteger(plugIn.GetAttribute("height"), 0);
			// The root is resized only when both saved sizes are positive.
			if (width > 0 && height > 0) root.Size = new Size(width, height);
			string backColor = plugIn.GetAttribute("backColor");
			if (backColor.Length > 0 && root is RootControl)
				root.BackColor = Color.FromArgb(MesaUtilsBase.ParseInteger(backColor, root.BackColor.ToArgb()));

			int applied = 0;
			foreach (XmlElement e in plugIn.GetElementsByTagName("Control"))
			{
				string name = e.GetAttribute("name");
				// The search is recursive, and the first control with the name is used.
				Control[] found = root.Controls.Find(name, true);
				Control control = found.Length > 0 ? found[0] : null;
				// Missing controls are created only on a designer surface, and only from types in
				// the WelnoDex assembly; other elements are skipped and not counted.
				if (control == null && host != null)
				{
					Type type = typeof(WelnoDex.Text).Assembly.GetType(e.GetAttribute("type"));
					if (type == null || !typeof(Control).IsAssignableFrom(type)) continue;
					control = (Control)host.CreateComponent(type, name);
					root.Controls.Add(control);
				}
				if (control == null) continue;
				string fieldId = e.GetAttribute("fieldId");
				// A saved field id fills only an empty binding; an existing one is kept.
				if (fieldId.Length > 0 && control is ICBDesignerControl && string.IsNullOrEmpty(((ICBDesignerControl)control).FieldId))
					((ICBDesignerControl)control).FieldId = fieldId;
				// Each bound falls back to the control's current value, which is passed as the
				// default.
				control.Bounds = new Rectangle(MesaUtilsBase.ParseInteger(e.GetAttribute("x"), control.Left),
					MesaUtilsBase.ParseInteger(e.GetAttribute("y"), control.Top),
					MesaUtilsBase.ParseInteger(e.GetAttribute("width"), control.Width),
					MesaUtilsBase.ParseInteger(e.GetAttribute("height"), control.Height));
				control.TabIndex = MesaUtilsBase.ParseInteger(e.GetAttribute("tabIndex"), control.TabIndex);
				bool visible = MesaUtilsBase.ParseBoolean(e.GetAttribute("visible"), true);
				// On a surface, Visible is set through the property descriptor so the designer
				// records it; on a live control it is set directly.
				if (host != null)
					TypeDescriptor.GetProperties(control)["Visible"].SetValue(control, visible);
				else
					control.Visible = visible;
				if (e.HasAttribute("text")) control.Text = e.GetAttribute("text");
				applied++;
			}
			// The count covers every Control element that matched or created a control.
			return applied;
		}

		private int CustomPlugInId(int objectType)
		{
			// -1 means no custom plug-in; callers treat it as "no layout".
			return _customPlugInList == null ? -1 : _customPlugInList.GetSelected(objectType);
		}

		private string ReadServerLayout()
		{
			if (_mesaApiUi == null || _plugIn == null) return null;
			int id = CustomPlugInId(_rootPlugIn != null ? _rootPlugIn.DesignedForObjectType : _plugIn.DesignedForObjectType);
			if (id == -1) return null;
			string designFile;
			// A non-empty string from the server is an error, and no layout is used.
			if (_mesaApiUi.RetrieveCustomPlugIn(id, PlugInName, out designFile).Length != 0) return null;
			return designFile;
		}

		#endregion

		#region Customizing a live plug-in

		/// <summary>
		/// Applies the layout of plugIn to target: a record form's plug-in gets its stored layout,
		/// a plug-in placed on a surface the layout open in another tab (else the stored one).
		/// Returns the number of controls laid out, 0 when there is no layout.
		/// </summary>
		public int Customize(Control plugIn, Control target)
		{
			WinViewBase view = plugIn as WinViewBase;
			PlugInBase placed = plugIn as PlugInBase;
			string name;
			int objectType;
			if (view != null)
			{
				name = string.IsNullOrEmpty(view.DesignerName) ? view.Name : view.DesignerName;
				objectType = view.DesignedForObjectType;
			}
			else if (placed != null)
			{
				name = placed.DesignerName;
				objectType = placed.DesignedForObjectType;
			}
			else
			{
				// Only record form views and placed plug-ins have a layout; anything else is left
				// as it is.
				return 0;
			}

			string designFile = null;
			// A placed plug-in first takes the layout open in another designer tab.
			if (placed != null && PlugInDesigner.Shell != null)
				PlugInDesigner.Shell.GetInMemoryPlugInXml(name, out designFile);
			if (string.IsNullOrEmpty(designFile) && _mesaApiUi != null)
			{
				int id = CustomPlugInId(_rootPlugIn != null ? _rootPlugIn.DesignedForObjectType : objectType);
				// As in ReadServerLayout, the root plug-in's object type chooses the id when there
				// is one.
				if (id == -1 || _mesaApiUi.RetrieveCustomPlugIn(id, name, out designFile).Length != 0)
					designFile = null;
			}
			if (string.IsNullOrEmpty(designFile))
				return 0;

			_customizing = true;
			try
			{
				// Only a placed plug-in gets the host, so saved controls missing from it are
				// created; a record form's view only has its existing controls laid out.
				return ApplyLayout(designFile, target, placed != null ? LoaderHost : null);
			}
			finally
			{
				_customizing = false;
			}
		}

		/// <summary>Lays the live prototype of this plug-in out as the surface shows it now (nothing is saved).</summary>
		public bool InMemoryCustomize()
		{
			if (_plugIn == null) return false;
			// The pool's prototype for this plug-in type gets the layout.
			Control prototype = PlugInPool.Singleton.GetPlugIn(_plugIn.GetType());
			if (prototype == null) return false;
			_customizing = true;
			try { ApplyLayout(Xml, prototype, null); }
			finally { _customizing = false; }
			return true;
		}

		/// <summary>Drops the stored layout of this plug-in on the server.</summary>
		public void ResetCustomization()
		{
			if (_mesaApiUi == null || _plugIn == null) return;
			int id = CustomPlugInId(_plugIn.DesignedForObjectType);
			if (id != -1) _mesaApiUi.ResetCustomPlugIn(id, PlugInName);
			// Clearing the cache means the Xml getter writes a fresh layout on its next read once
			// a host exists.
			_xml = string.Empty;
		}

		/// <summary>Builds the surface again from the plug-in (after its other components were destroyed).</summary>
		public void Reload()
		{
			IDesignerHost host = LoaderHost;
			RootControl root = host.RootComponent as RootControl;
			if (root == null || _plugIn == null) return;
			// Controls that are still on the surface are skipped by name, so only destroyed ones
			// are created again.
			AddDesignControls(host, root, _plugIn.Controls);
			string layout = ReadServerLayout();
			if (!string.IsNullOrEmpty(layout))
			{
				_customizing = true;
				try { ApplyLayout(layout, root, host); }
				finally { _customizing = false; }
			}
			_xml = WriteLayout();
		}

		#endregion

		#region Saving

		protected override void PerformFlush(IDesignerSerializationManager serializationManager)
		{
			// Every flush refreshes the cache; only a file-based loader writes to disk.
			_xml = WriteLayout();
			if (_fileName != null && _plugIn == null)
				File.WriteAllText(_fileName, _xml);
		}

		/// <summary>Saves the layout as the custom plug-in of its object type, and the changed labels and colour.</summary>
		public bool SaveToServer(MesaApiUi mesaApiUi)
		{
			if (mesaApiUi == null || _plugIn == null) return false;
			HostSurface surface = _hostControl == null ? null : _hostControl.HostSurface;
			// Label edits made on the surface are collected before the layout is flushed and
			// saved.
			if (surface != null) surface.UpdateMesaLabels(this);
			Flush();
			int objectType = _rootPlugIn != null ? _rootPlugIn.DesignedForObjectType : _plugIn.DesignedForObjectType;
			int id;
			// The current id, or -1, is sent; a non-empty return is an error and nothing further
			// happens.
			if (mesaApiUi.SaveCustomPlugIn(CustomPlugInId(objectType), objectType, PlugInName, PlugInName, _xml, out id).Length != 0)
				return false;
			// Reloading the list lets CustomPlugInId return the id the server just gave.
			if (_customPlugInList != null) _customPlugInList.Reload();
			return true;
		}

		#endregion

		#region Schema labels and colours

		public int GetItemType(int objectType, string controlName)
		{
			IComponent component = LoaderHost == null ? null : LoaderHost.Container.Components[controlName];
			ICBDesignerControl field = component as ICBDesignerControl;
			// -1 when no component has that name or it carries no field id.
			if (field == null || string.IsNullOrEmpty(field.FieldId)) return -1;
			int fieldObjectType, itemType, subObjectType;
			MesaSchema.Instance.ParseFieldId(field.FieldId, out fieldObjectType, out itemType, out subObjectType);
			return itemType;
		}

		public string GetSchemaLabel(int objectType, int itemType)
		{
			string key = MesaSchema.Instance.BuildFieldId(objectType, itemType);
			string label;
			// An unsaved edit is shown in preference to the schema's label.
			if (_labelChanges.TryGetValue(key, out label)) return label;
			// Without a UI API object, the shared schema instance is read instead.
			return _mesaApiUi == null ? MesaSchema.Instance.ItemLabelGet(objectType, itemType) : _mesaApiUi.Schema.ItemLabelGet(objectType, itemType);
		}

		public void SetSchemaLabel(int objectType, int itemType, string label)
		{
			_labelChanges[MesaSchema.Instance.BuildFieldId(objectType, itemType)] = label;
		}

		public void SetPluginColor(int objectType, Color color)
		{
			_colorChanges[objectType] = color;
		}

		/// <summary>Writes the collected label and colour changes to the schema on the server.</summary>
		public void CommitSchemaChanges()
		{
			if (_mesaApiUi == null) return;
			foreach (KeyValuePair<string, string> change in _labelChanges)
			{
				int objectType, itemType, subObjectType;
				// Each key is split back into object type and item type for the server call.
				MesaSchema.Instance.ParseFieldId(change.Key, out objectType, out itemType, out subObjectType);
				_mesaApiUi.SchemaSetItemLabel(objectType, itemType, change.Value);
			}
			_labelChanges.Clear();
			foreach (KeyValuePair<int, Color> change in _colorChanges)
			{
				PluginInfo info = _mesaApiUi.Schema.GetPluginInfoById(change.Key);
				// The cached plug-in info is updated too, so the new colour shows without
				// reloading the schema.
				if (info != null) info.Color1 = change.Value;
				_mesaApiUi.SchemaSetPluginColor(change.Key, change.Value);
			}
			_colorChanges.Clear();
		}

		#endregion
	}
}
