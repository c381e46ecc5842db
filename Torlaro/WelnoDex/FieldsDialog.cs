/*
 * Shows the unused fields from a toolbox in a virtual tree and lets the user pick one, filtered by
 * the field type given to the constructor. The tree holds no data of its own: it asks for rows,
 * icons and whether a row can expand through the handlers wired in the constructor. Top-level rows
 * come from _fields, which stays empty until LoadFieldList is called; the constructor and the Load
 * handler do not call it. Address-block rows expand to address sub-fields fetched from the Mesa
 * API. Selecting a row enables OK, and SelectedField returns the chosen row afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;
using Infralution.Controls.VirtualTree;
using System.Data;


namespace WelnoDex
{
	public class FieldsDialog : System.Windows.Forms.Form
	{
		private Column colFieldName;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private VirtualTree vtFields;
		private Infragistics.Win.Misc.UltraButton btnNewField;

		/// <summary>
		/// The field the user selects
		/// </summary>
		public CBDesignerFieldInfo SelectedField
		{
			// Returns null when nothing is selected or the selected item is not a
			// CBDesignerFieldInfo.
			get { return vtFields.SelectedItem as CBDesignerFieldInfo; }
		}

		/// <summary>
		/// Top-level rows of the tree. LoadFieldList rebuilds this list in place and binds it as
		/// the tree's DataSource, so the same list object is used across reloads.
		/// </summary>
		private List<CBDesignerFieldInfo> _fields = new List<CBDesignerFieldInfo>();
		private ToolboxLibrary.ToolboxFields _toolbox;
		/// <summary>
		/// Filter chosen by the caller. FieldType.All shows every unused field. It also decides
		/// whether New Field is enabled and which type AddNewField is asked to create.
		/// </summary>
		private FieldType _type;

		#region Images

		private System.Drawing.Icon _imgTextField;
		private System.Drawing.Icon _imgNumericField;
		private System.Drawing.Icon _imgAddressField;
		private System.Drawing.Icon _imgDateField;
		private System.Drawing.Icon _imgLookupField;
		private System.Drawing.Icon _imgEmailField;
		private System.Drawing.Icon _imgPhoneField;
		private System.Drawing.Icon _imgSelectorField;
		private System.Drawing.Icon _imgButtonField;

		#endregion

		public FieldsDialog(ToolboxLibrary.ToolboxFields toolbox, FieldType type)
		{
			_toolbox = toolbox;
			_type = type;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			vtFields.GetRowData += new GetRowDataHandler(OnVirtualTreeGetRowData);
			vtFields.GetChildPolicy += new GetChildPolicyHandler(OnVirtualTreeGetChildPolicy);
			vtFields.GetChildren += new GetChildrenHandler(OnVirtualTreeGetChildren);
			vtFields.SelectionChanged += new EventHandler(OnVirtualTreeSelectionChanged);
			vtFields.DoubleClick += new EventHandler(OnVirtualTreeDoubleClick);

			// Each resource bitmap is turned into an Icon through a GDI icon handle, because the
			// tree's row data takes Icon values.
			System.Drawing.Bitmap bmp = Properties.Resources.TextField;
			_imgTextField = System.Drawing.Icon.FromHandle(bmp.GetHicon());
			bmp = Properties.Resources.DateField;
			_imgDateField = System.Drawing.Icon.FromHandle(bmp.GetHicon());
			bmp = Properties.Resources.LookupT;
			_imgLookupField = System.Drawing.Icon.FromHandle(bmp.GetHicon());
			bmp = Properties.Resources.NumericField;
			_imgNumericField = System.Drawing.Icon.FromHandle(bmp.GetHicon());
			bmp = Properties.Resources.NumericField;
			_imgNumericField = System.Drawing.Icon.FromHandle(bmp.GetHicon());
			bmp = Properties.Resources.AddressField;
			_imgAddressField = System.Drawing.Icon.FromHandle(bmp.GetHicon());
			bmp = Properties.Resources.EmailField;
			_imgEmailField = System.Drawing.Icon.FromHandle(bmp.GetHicon());
			bmp = Properties.Resources.PhoneField;
			_imgPhoneField = System.Drawing.Icon.FromHandle(bmp.GetHicon());
			bmp = Properties.Resources.SelectorField;
			_imgSelectorField = System.Drawing.Icon.FromHandle(bmp.GetHicon());
			bmp = Properties.Resources.ButtonField;
			_imgButtonField = System.Drawing.Icon.FromHandle(bmp.GetHicon());
		}

		private void OnVirtualTreeDoubleClick(object sender, EventArgs e)
		{
			// Double-clicking empty space or a non-field row does nothing; only a selected
			// CBDesignerFieldInfo closes the dialog with OK.
			if (SelectedField != null)
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private void OnVirtualTreeSelectionChanged(object sender, EventArgs e)
		{
			EnableControls();
		}

		private void OnVirtualTreeGetChildren(object sender, GetChildrenEventArgs e)
		{
			// A row with no parent row is the root, and its children are the top-level field list.
			if (e.Row.ParentRow == null)
			{
				e.Children = _fields;
			}
			else
			{
				CBDesignerFieldInfo parent = e.Row.Item as CBDesignerFieldInfo;
				if (parent == null)
					return;

				// Only address blocks get children; for any other parent e.Children is left unset.
				if (parent.FieldType == FieldType.AddressBlock)
				{
					e.Children = GetAddressFields(parent);
				}
			}
		}

		/// <summary>
		/// Return the Address fields we're allowed to select from
		/// </summary>
		/// <param name="field"></param>
		/// <returns></returns>
		private List<CBDesignerFieldInfo> GetAddressFields(CBDesignerFieldInfo field)
		{
			List<CBDesignerFieldInfo> fields = new List<CBDesignerFieldInfo>();

			// Fetches the field rows for the Addr1 object type. The parent block only supplies its
			// ObjectType further down.
			DataTable dt = _toolbox.MesaApiUi.GetFieldInformation((int)DataObjectType.Addr1);
			if (dt != null && dt.Rows.Count > 0)
			{
				CBDesignerFieldInfo rowFld = null;
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					rowFld = new CBDesignerFieldInfo(dt.Rows[i]);
					// Contains relies on CBDesignerFieldInfo's equality, so rows it treats as
					// equal are added once.
					if (!fields.Contains(rowFld))
					{
						fields.Add(rowFld);
					}
				}
			}

			// Remove the "no longer allowed" fields
			List<CBDesignerFieldInfo> removeFields = new List<CBDesignerFieldInfo>();
			for (int i = 0; i < fields.Count; i++)
			{
				CBDesignerFieldInfo fld = fields[i];
				// Each sub-field is stamped with the parent block's object type, so a picked
				// address sub-field carries the object type of the block it was chosen under.
				fld.ObjectType = field.ObjectType;
				if (fields[i].ItemType == 1010)
				{
					removeFields.Add(fld);
				}
			}

			// ...instead of modifying the list as we're enumerating it (it pops an exception)
			// we'll do it here
			foreach (CBDesignerFieldInfo removeFld in removeFields)
			{
				fields.Remove(removeFld);
			}

			return fields;
		}

		private void OnVirtualTreeGetRowData(object sender, GetRowDataEventArgs e)
		{
			// Only the row icon is set here.
			CBDesignerFieldInfo fieldInfo = e.Row.Item as CBDesignerFieldInfo;
			if (fieldInfo == null)
				return;

			// Types not listed fall to the default text icon. Date and DateTime share one icon,
			// and PopupListDesigner and Graphic share the selector icon.
			switch (fieldInfo.FieldType)
			{
				case FieldType.AddressBlock:
					e.RowData.Icon = _imgAddressField;
					break;
				case FieldType.Character:
					e.RowData.Icon = _imgTextField;
					break;
				case FieldType.Email:
					e.RowData.Icon = _imgEmailField;
					break;
				case FieldType.Date:
				case FieldType.DateTime:
					e.RowData.Icon = _imgDateField;
					break;
				case FieldType.Lookup:
					e.RowData.Icon = _imgLookupField;
					break;
				case FieldType.Number:
					e.RowData.Icon = _imgNumericField;
					break;
				case FieldType.Phone:
					e.RowData.Icon = _imgPhoneField;
					break;
				case FieldType.PopupListDesigner:
					e.RowData.Icon = _imgSelectorField;
					break;
				case FieldType.Graphic:
					e.RowData.Icon = _imgSelectorField;
					break;
				case FieldType.Button:
					e.RowData.Icon = _imgButtonField;
					break;
				default:
					e.RowData.Icon = _imgTextField;
					break;
			}
		}


		private void OnVirtualTreeGetChildPolicy(object sender, GetChildPolicyEventArgs e)
		{
			if (e.Row != null)
			{
				// Rows below the first level never expand, which keeps address sub-fields as
				// leaves.
				if (e.Row.ParentRow != vtFields.RootRow)
				{
					e.ChildPolicy = RowChildPolicy.NeverHasChildren;
					return;
				}

				CBDesignerFieldInfo fieldInfo = e.Row.Item as CBDesignerFieldInfo;
				if (fieldInfo != null && fieldInfo.FieldType == FieldType.AddressBlock)
				{
					// CheckForChildren makes the tree call GetChildren to decide whether the
					// address block shows an expander.
					e.ChildPolicy = RowChildPolicy.CheckForChildren;
				}
				else
				{
					e.ChildPolicy = RowChildPolicy.NeverHasChildren;
				}

				return;
			}
			e.ChildPolicy = RowChildPolicy.NeverHasChildren;
		}

		/// <summary>
		/// Load listview with fields from toolbox
		/// </summary>
		public void LoadFieldList()
		{
			// The list is cleared rather than replaced, so a reload after adding a field refills
			// the same list the tree is bound to.
			_fields.Clear();

			List<CBDesignerFieldInfo> fields = _toolbox.GetUnUsedFields();
			for (int i = 0; i < fields.Count; i++)
			{
				CBDesignerFieldInfo field = fields[i];
				FieldType type = field.FieldType;
				// FirstUnique and SequenceUnique fields are matched as Character. For example, a
				// SequenceUnique field is listed under a Character filter.
				if (type == FieldType.FirstUnique || type == FieldType.SequenceUnique)
				{
					type = FieldType.Character;
				}

				if ((_type == FieldType.All) || (_type == type))
				{
					_fields.Add(field);
				}
			}

			vtFields.DataSource = _fields;

			// New Field is offered only for the All filter and for the plain text, unique text,
			// number, date and date-time filters.
			btnNewField.Enabled = _type == FieldType.All ||								// all fields 
								  _type == FieldType.Character ||						// text field
								  _type == FieldType.FirstUnique ||						// unique text field
								  _type == FieldType.Number ||							// numeric field
								  _type == FieldType.Date ||							// date field
								  _type == FieldType.DateTime;							// date time field
		}

		private void btnNewField_Click(object sender, System.EventArgs e)
		{
			// AddNewField gets this form and the current filter. A null result means no field was
			// added, so the list is reloaded only on success.
			CBDesignerFieldInfo fieldInfo = _toolbox.AddNewField(this, _type);
			if (fieldInfo != null)
			{
				LoadFieldList();
			}
		}

		private void EnableControls()
		{
			// OK is enabled for any selected tree item, including address sub-fields.
			buttonOK.Enabled = (vtFields.SelectedItem != null);
		}

		private void FieldsDialog_Load(object sender, EventArgs e)
		{
			// Sets the OK button's state before any selection event has fired.
			EnableControls();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.btnNewField = new Infragistics.Win.Misc.UltraButton();
			this.vtFields = new VirtualTree();
			this.colFieldName = new Column();
			((System.ComponentModel.ISupportInitialize)(this.vtFields)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Enabled = false;
			this.buttonOK.Location = new System.Drawing.Point(320, 545);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "&OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(401, 545);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// btnNewField
			// 
			this.btnNewField.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnNewField.Location = new System.Drawing.Point(12, 545);
			this.btnNewField.Name = "btnNewField";
			this.btnNewField.Size = new System.Drawing.Size(75, 23);
			this.btnNewField.TabIndex = 4;
			this.btnNewField.Text = "New Field...";
			this.btnNewField.Click += new System.EventHandler(this.btnNewField_Click);
			// 
			// vtFields
			// 
			this.vtFields.AllowDrop = true;
			this.vtFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.vtFields.AutoFitColumns = true;
			this.vtFields.Columns.Add(this.colFieldName);
			this.vtFields.LineStyle = Infralution.Controls.VirtualTree.LineStyle.None;
			this.vtFields.Location = new System.Drawing.Point(12, 12);
			this.vtFields.Name = "vtFields";
			this.vtFields.ShowColumnHeaders = false;
			this.vtFields.ShowRootRow = false;
			this.vtFields.Size = new System.Drawing.Size(464, 527);
			this.vtFields.TabIndex = 6;
			// 
			// colFieldName
			// 
			this.colFieldName.Caption = "Field Name";
			this.colFieldName.Name = "colFieldName";
			this.colFieldName.Width = 462;
			// 
			// FieldsDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(488, 580);
			this.Controls.Add(this.vtFields);
			this.Controls.Add(this.btnNewField);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FieldsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Torlaro Fields";
			this.Load += new System.EventHandler(this.FieldsDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.vtFields)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
