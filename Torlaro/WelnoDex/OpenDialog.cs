/*
 * Lists the object types whose forms can be designed and lets the user pick one. The constructor
 * loads the list from the Mesa schema. Each designable type that has plugin info, and whose class
 * resolves in the Torlaro assembly, becomes a PlugInOpenListItem. These items are sorted and added
 * once per description with their small image, and the first item is selected. After the dialog
 * closes with OK, GetSelItem returns the chosen item from its Tag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinListView;
using Mesa;
using MesaUtilities;

namespace WelnoDex
{
	public class OpenDialog : System.Windows.Forms.Form
	{		
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private UltraListView ultraListView;
		private MesaApiUi _mesaApiUi;
		// Objects that can be designed
		
		public static bool CanDesign(int objectType)
		{
			// Custom items can always be designed. Any other id must be positive and absent from
			// _filteredObjectTypes; for example, 0 is rejected.
			if(MesaSchema.IsCustomItem(objectType))
				return true;
			return objectType > 0 && Array.IndexOf(_filteredObjectTypes, objectType) == -1;
		}

		/// <summary>
		/// Built-in object types that CanDesign excludes.
		/// </summary>
		private static int[] _filteredObjectTypes = 
		{ (int)DataObjectType.Address,
		   (int)DataObjectType.AccountSummary,
		   (int)DataObjectType.Account,
		   (int)DataObjectType.Addr1,
		   (int)DataObjectType.Contact,
		   (int)DataObjectType.Activity
										};

		/// <summary>
		/// Constructor.
		/// </summary>
		public OpenDialog(MesaApiUi mesaApiUi)
		{
			_mesaApiUi = mesaApiUi;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The list is filled during construction, so the Mesa API object must be ready before
			// the dialog is created.
			LoadList();
		}

		/// <summary>
		/// Load list.
		/// </summary>
		private void LoadList()
		{
			List<PlugInOpenListItem> list = new List<PlugInOpenListItem>();
			PluginInfo aPluginInfo = null;
			Type type = null;
			List<SchemaObject> objTypes = _mesaApiUi.Schema.ObjectListGet();
			SchemaObject aObject = null;

			for (int i = 0; i < objTypes.Count; i++)
			{
				aObject = objTypes[i];
				if(OpenDialog.CanDesign(aObject.Id))
				{
					aPluginInfo = _mesaApiUi.Schema.GetPluginInfoById(aObject.Id);
					if(null != aPluginInfo)
					{
						// The class name is resolved as a type in the Torlaro assembly; a type
						// that does not resolve gives null, and its object type is skipped.
						type = System.Type.GetType(aPluginInfo.ClassName + ", Torlaro");
						if(type != null)
						{ 
							list.Add(new PlugInOpenListItem(aObject.SingularName, type, aObject.Id));
						}
					}
				}
			}

			// sort by object type name
			list.Sort();
			// Item images are indexes into this small image list, so the list is set before any
			// items are added.
			ultraListView.ViewSettingsList.ImageList = _mesaApiUi.ImageManager.GetImageList(ImageSize.Small);
			
			foreach(PlugInOpenListItem item in list)
			{
				// Items are keyed by description, so when two object types share a singular name
				// only the first in sorted order is kept.
				if(!ultraListView.Items.Exists(item.Description))
				{
					UltraListViewItem aListItem = ultraListView.Items.Add(item.Description, item.Description);

					int imageIndex = _mesaApiUi.ImageManager.GetImageIndex(item.ObjectType, ImageSize.Small);
					
					aListItem.Appearance.Image = imageIndex;
					aListItem.Tag = item;				
				}
			}

            //select item 
            if (ultraListView.Items.Count > 0)
            {
                UltraListViewItem aItem = ultraListView.Items.GetItem(0) as UltraListViewItem;
                if (aItem != null)
                {
                    // Activating the first item and then selecting the active item makes it both
                    // focused and selected, so OK works without a click.
                    aItem.Activate();
                    aItem.Control.PerformAction(UltraListViewAction.SelectActiveCell, false, false);
                    ultraListView.Select();
                }
            }
		}

		/// <summary>
		/// Get selected item.
		/// </summary>
		/// <returns></returns>
		public PlugInOpenListItem GetSelItem()
		{
			// Reads the Tag of the first selected item; the list allows single selection only.
			UltraListViewItem selItem = ultraListView.SelectedItems.First;
			PlugInOpenListItem item = selItem.Tag as PlugInOpenListItem;
			return item;
		}

		private void ultraListView_DoubleClick(object sender, System.EventArgs e)
		{
			// Double-click closes the dialog with OK, the same as the OK button.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			this.label1 = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.ultraListView = new Infragistics.Win.UltraWinListView.UltraListView();
			((System.ComponentModel.ISupportInitialize)(this.ultraListView)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 19);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(173, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Select the form you want to design:";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(260, 317);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(179, 317);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "&OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// ultraListView
			// 
			this.ultraListView.ItemSettings.AllowEdit = Infragistics.Win.DefaultableBoolean.False;
			this.ultraListView.ItemSettings.SelectionType = Infragistics.Win.UltraWinListView.SelectionType.Single;
			this.ultraListView.Location = new System.Drawing.Point(12, 46);
			this.ultraListView.Name = "ultraListView";
			this.ultraListView.Size = new System.Drawing.Size(323, 265);
			this.ultraListView.TabIndex = 1;
			this.ultraListView.Text = "ultraListView";
			this.ultraListView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
			this.ultraListView.ViewSettingsDetails.FullRowSelect = true;
			this.ultraListView.ViewSettingsList.MultiColumn = false;
			this.ultraListView.DoubleClick += new System.EventHandler(this.ultraListView_DoubleClick);
			// 
			// OpenDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(347, 349);
			this.Controls.Add(this.ultraListView);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OpenDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Form";
			((System.ComponentModel.ISupportInitialize)(this.ultraListView)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
