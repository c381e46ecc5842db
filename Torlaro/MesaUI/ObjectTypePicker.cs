/*
 * Shows a fixed-size modal list of item types and reports the picked one. The constructor builds
 * the controls, then creates the presenter with this form as its view. Initialize passes the API
 * on to the presenter. LoadObjectTypes fills the list and keeps each type's info in its item's
 * Tag. ObjectType reads the type back from the Tag of the selected item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CBPresenter;
using Mesa;

namespace MesaUI
{
    /// <summary>
    /// Asks for a type of Torlaro item (e.g. the type of a new item); ObjectType is the chosen type,
    /// 0 when none was chosen. Its presenter lists the types.
    /// </summary>
    public class ObjectTypePicker : Form, IObjectTypePickerView
    {
        private readonly ObjectTypePickerPresenter _presenter;
        private Label lblPrompt;
        private ListView lvObjectTypes;
        private ImageList imageList;
        private Button btnOK;
        private Button btnCancel;

        public ObjectTypePicker()
        {
            InitializeComponent();
            _presenter = new ObjectTypePickerPresenter(this);
        }

        public int ObjectType
        {
            get
            {
                // With no selection the value is 0. The OK button still closes with OK in that
                // case, so callers see 0.
                if (lvObjectTypes.SelectedItems.Count == 0)
                    return 0;
                // MultiSelect is off, so the first selected item is the only one.
                return ((ObjectTypeInfo)lvObjectTypes.SelectedItems[0].Tag).ObjectType;
            }
        }

        public void Initialize(MesaApiUi mesaApiUi)
        {
            _presenter.Initialize(mesaApiUi);
        }

        public void LoadObjectTypes(List<ObjectTypeInfo> objectTypes, int selectedObjectType)
        {
            lvObjectTypes.BeginUpdate();
            lvObjectTypes.Items.Clear();
            // The images are cleared together with the items, so image indexes restart at 0 for
            // this load.
            imageList.Images.Clear();
            foreach (ObjectTypeInfo info in objectTypes)
            {
                ListViewItem item = new ListViewItem(info.Name);
                if (info.Image != null)
                {
                    imageList.Images.Add(info.Image);
                    // The image just added is the last one. For example, if types A and C have
                    // images and B has none, A gets index 0 and C gets index 1.
                    item.ImageIndex = imageList.Images.Count - 1;
                }
                item.Tag = info;
                // If no type matches, nothing is selected and ObjectType reads 0.
                item.Selected = info.ObjectType == selectedObjectType;
                lvObjectTypes.Items.Add(item);
            }
            lvObjectTypes.EndUpdate();
        }

        private void lvObjectTypes_DoubleClick(object sender, EventArgs e)
        {
            // A double-click that leaves nothing selected does not close the form.
            if (ObjectType > 0)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void InitializeComponent()
        {
            this.lblPrompt = new System.Windows.Forms.Label();
            this.lvObjectTypes = new System.Windows.Forms.ListView();
            this.imageList = new System.Windows.Forms.ImageList();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPrompt
            // 
            this.lblPrompt.Location = new System.Drawing.Point(12, 12);
            this.lblPrompt.Name = "lblPrompt";
            this.lblPrompt.Size = new System.Drawing.Size(260, 18);
            this.lblPrompt.Text = "Select the type of item:";
            // 
            // imageList
            // 
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // lvObjectTypes
            // 
            this.lvObjectTypes.FullRowSelect = true;
            this.lvObjectTypes.HideSelection = false;
            this.lvObjectTypes.Location = new System.Drawing.Point(12, 34);
            this.lvObjectTypes.MultiSelect = false;
            this.lvObjectTypes.Name = "lvObjectTypes";
            this.lvObjectTypes.Size = new System.Drawing.Size(260, 240);
            this.lvObjectTypes.SmallImageList = this.imageList;
            this.lvObjectTypes.TabIndex = 0;
            this.lvObjectTypes.View = System.Windows.Forms.View.List;
            this.lvObjectTypes.DoubleClick += new System.EventHandler(this.lvObjectTypes_DoubleClick);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(116, 284);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(197, 284);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // ObjectTypePicker
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 319);
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.lvObjectTypes);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObjectTypePicker";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select Item Type";
            this.ResumeLayout(false);
        }
    }
}
