/*
 * Shows a borderless, drop-shadowed popup form holding a single-column virtual tree over a list of
 * CBFieldInfo items; FieldsCtrl uses it as its drop-down list. The owning FieldsCtrl is passed in
 * at construction, and Initialize must be called next to bind the data and preselect that
 * control's current Value. Enter or a click in the tree writes the selected item back to
 * FieldsCtrl.Value, queues the form's closing and raises ItemSelected. Escape, or the form losing
 * activation, closes it without touching the value.
 */
using System;

using System.ComponentModel;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;

using Mesa;
using CBPresenter;

namespace CBViews
{
	/// <summary>
	/// This is a form for droping down a TreeView.
	/// </summary>
	public class FieldListView : System.Windows.Forms.Form
	{

		private System.ComponentModel.IContainer components;
		private VirtualTree virtualTree;
		private Column colField;

		private FieldIcons			_fieldIcons;
		private FieldsCtrl			_fieldsControl;

		/// <summary>
		/// Raised after the selection has been written to FieldsCtrl.Value and after the close has
		/// been queued.
		/// </summary>
		public event EventHandler	ItemSelected = null;

		//====================================================================
		// Constructor
		//====================================================================
		public FieldListView( FieldsCtrl fieldsControl )
		{
			InitializeComponent();
			_fieldIcons = new FieldIcons();
			_fieldsControl = fieldsControl;

			// The handlers are attached after InitializeComponent because that is where
			// virtualTree is created.
			virtualTree.SetCellValue   += new SetCellValueHandler(OnVirtualTreeSetCellValue);
			virtualTree.GetRowData     += new GetRowDataHandler(OnVirtualTreeGetRowData);
			virtualTree.KeyDown += new KeyEventHandler(OnVirtualKeyDown);
			virtualTree.MouseClick += new MouseEventHandler(OnVirtualTreeMouseClick);
		}

		/// <summary>
		/// Escape and Enter are checked independently. The form's own OnKeyDown is then called with
		/// the tree's key args, so KeyDown listeners on the form also see the key.
		/// </summary>
		private void OnVirtualKeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.KeyCode == System.Windows.Forms.Keys.Escape)
				{
					this.Close();
				}
				if (e.KeyCode == System.Windows.Forms.Keys.Enter)
				{
					AssignValue();
				}
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}
			base.OnKeyDown( e );
		}

		/// <summary>
		/// Any click in the tree commits whatever item is currently selected, which may be the
		/// preselected one, and closes the form.
		/// </summary>
		private void OnVirtualTreeMouseClick(object sender, MouseEventArgs e)
		{
			AssignValue();
			base.OnMouseClick (e);
		}

		private void CloseIt()
		{
			this.Close();
		}

		private void AssignValue()
		{
			try
			{
				if (this.virtualTree.SelectedItem != null)
				{
					// The as-cast turns a non-CBFieldInfo selection into null. The
					// FieldsCtrl.Value setter then keeps its old text.
					_fieldsControl.Value = this.virtualTree.SelectedItem as CBFieldInfo;
				}
				// The close is queued on the message loop rather than done here, so the tree
				// finishes handling the current input and ItemSelected below runs while the form
				// is still open.
				this.BeginInvoke (new System.Windows.Forms.MethodInvoker(this.CloseIt) );
				if (this.ItemSelected != null)
				{
					this.ItemSelected (this ,new EventArgs());
				}
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}
		}

		/// <summary>
		/// FieldsCtrl reads this to size the popup to the number of items.
		/// </summary>
		public int RowHeight
		{
			get
			{
				return this.virtualTree.RowHeight;
			}
		}

		//====================================================================
		//  About VirtualTree:
		//	getRowData when the virtual tree need control's data
		//  setCellValue when the control change the virtual tree's data
		//====================================================================
		private void OnVirtualTreeGetRowData(object sender, GetRowDataEventArgs e)
		{
			try
			{
				// Rows of type field keep default row data with no icon. Every other CBFieldInfo
				// type gets its icon from FieldIcons, and items of other types are left alone.
				CBFieldInfo field = e.Row.Item as CBFieldInfo;
				if (field != null)
				{
					if (field.ItemType == CBFieldInfo.CBFieldInfoType.field)
					{
						// nothing for display.
						return;
					}
					else
					{
						e.RowData.Icon = _fieldIcons.GetIcon(field);
					}
				}
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}
		}

		private void OnVirtualTreeSetCellValue(object sender, SetCellValueEventArgs e)
		{
			try
			{
				if (e.Row.Item != null && e.Row.Item is CBFieldInfo && e.NewValue != null)
				{
					_ = e.NewValue;
				}
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex, true);
			}
		}

		/// <summary>
		/// Call this before Show. It selects FieldsCtrl's current Value so the list opens on it.
		/// </summary>
		public void Initialize(object dataSource)
		{
			this.virtualTree.DataSource = dataSource;
			this.virtualTree.SelectedItem = _fieldsControl.Value;
		}
		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				System.Windows.Forms.CreateParams cp = base.CreateParams;
				// CS_DROPSHADOW draws a shadow under the borderless popup.
				const int CS_DROPSHADOW = 0x00020000; // added to give you the 3D look
				cp.ClassStyle = cp.ClassStyle | CS_DROPSHADOW;
				return cp;
			}
		}

		//======================================================================
		//	If I don't write this function, when I shift focus from the 
		//	drop-down form to another application by clicking the mouse perhaps.
		//	The drop-down form will still be displayed.
		//======================================================================
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			//The Win32 constants for WM_NCACTIVATE and WA_INACTIVE
			const int WM_NCACTIVATE = 0x0086;
			// WM_NCACTIVATE with wParam zero means the window is being shown as inactive, for
			// example after a click in another application. The form closes then, and the message
			// still reaches the base handler.
			const int WA_INACTIVE = 0;
			//Get the window message

			if (m.Msg == WM_NCACTIVATE &&	m.WParam.ToInt64() == WA_INACTIVE)
			{
				//Check to see if the window has been deactivated
				if(m.WParam.ToInt64() == WA_INACTIVE)
				{
					//Close the form
					this.Close();
				}
			}
			//Pass the message back to the original WndProc
			base.WndProc(ref m);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.virtualTree = new Infralution.Controls.VirtualTree.VirtualTree();
			this.colField = new Infralution.Controls.VirtualTree.Column();
			((System.ComponentModel.ISupportInitialize)(this.virtualTree)).BeginInit();
			this.SuspendLayout();
			// 
			// virtualTree
			// 
			this.virtualTree.AllowDrop = true;
			this.virtualTree.AllowIndividualRowResize = false;
			this.virtualTree.AllowMultiSelect = false;
			this.virtualTree.AllowRowResize = false;
			this.virtualTree.AllowUserPinnedColumns = false;
			this.virtualTree.AutoFitColumns = true;
			this.virtualTree.BackColor = System.Drawing.SystemColors.Window;
			this.virtualTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.virtualTree.Columns.Add(this.colField);
			this.virtualTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.virtualTree.Location = new System.Drawing.Point(0, 0);
			this.virtualTree.Name = "virtualTree";
			this.virtualTree.ShowColumnHeaders = false;
			this.virtualTree.ShowRootRow = false;
			this.virtualTree.Size = new System.Drawing.Size(200, 265);
			this.virtualTree.TabIndex = 0;
			// 
			// colField
			// 
			this.colField.Caption = null;
			this.colField.Name = "colField";
			this.colField.Width = 198;
			// 
			// FieldListView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(200, 265);
			this.Controls.Add(this.virtualTree);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "FieldListView";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "FieldListView";
			((System.ComponentModel.ISupportInitialize)(this.virtualTree)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
