/*
 * Lets the user choose the type of item to import, and turns that choice into an ImportObjectNew
 * for the caller. On Load, the list is filled from the visible schema objects and a default type
 * is selected. OK and double-click both go through SaveAndClose, which builds the object. If
 * TableList holds any data tables, SaveAndClose first opens SelectImportTable and takes the table
 * name from it. The caller should set TableList and SelectedTable before showing the dialog, and
 * read ObjectToAdd only after it returns OK. New Item opens AddObjectForm and adds the type it
 * creates to the list.
 */
using System;
using System.Collections.Generic;
using Infragistics.Win.Misc;
using MesaUtilities;
using System.Windows.Forms;

namespace Mesa.CBImportWizard
{
    public class PickItemDialog : Form
    {
        #region data

        /// <summary>
        /// Decides whether OK needs a source table. With at least one data table, SaveAndClose
        /// opens the table picker; when it is null or empty, OK succeeds without one.
        /// </summary>
        private ImportTables tableList = null;

        private MesaUtilities.UploadFileType typeOfImport = MesaUtilities.UploadFileType.Unknown;

        /// <summary>
        /// Read once on Load: its DefaultTorlaroType becomes the preselected type when it is
        /// positive.
        /// </summary>
        private ImportDataTable selectedTable = null;

        /// <summary>
        /// Stays null until SaveAndClose sees a positive type. It is built before the table picker
        /// opens, so it is already non-null if that picker is cancelled and this dialog stays open.
        /// </summary>
        private ImportObjectNew objectToAdd = null;
        private MesaApiUi mesaApiUI;

        private System.ComponentModel.IContainer components = null;
        private Button btnOk;
        private Button btnCancel;
        private UltraButton btnNewItem;
        private CBListView cbListView;
        private UltraLabel ultraLabel1;

        #endregion

        #region fields

        public ImportTables TableList
        {
            get { return tableList; }
            set { tableList = value; }
        }

        public ImportDataTable SelectedTable
        {
            get { return selectedTable; }
            set { this.selectedTable = value; }
        }

        public ImportObjectNew ObjectToAdd
        {
            get { return objectToAdd; }
        }

        public MesaUtilities.UploadFileType TypeOfImport
        {
            get { return typeOfImport; }
            set { typeOfImport = value; }
        }

        #endregion

        #region construction/destruction

        /// <summary>
        /// The UI object is stored here but only used once Load fires, for images and schema
        /// lookups.
        /// </summary>
        public PickItemDialog(MesaApiUi mesaApiUI)
        {
            this.mesaApiUI = mesaApiUI;
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region logic

        /// <summary>
        /// The list must be filled before LoadObjectType runs, because setting SelectedValue only
        /// selects an item that already exists.
        /// </summary>
        private void PickItemDialog_Load(object sender, EventArgs e)
        {
            this.InitializeListView();

            this.LoadObjectType();
        }

        /// <summary>
        /// Starts from the visible schema objects, adds the AbOrg object if it is absent, and drops
        /// FileObject, Calendar and GroupTask. The list is re-sorted after each change. Each list
        /// item holds the singular name as its text, the schema id as its value, and a 16-pixel
        /// image index.
        /// </summary>
        internal void InitializeListView()
        {
            cbListView.SmallImageList = this.mesaApiUI.ImageManager.GetImageList(ImageSize.Small16);
            List<SchemaObject> schemas = this.mesaApiUI.Schema.ObjectListGet(ShowModes.Visible);
            SchemaObject organization = this.mesaApiUI.Schema.ObjectGet((int)ObjectType.AbOrg);
            if (!schemas.Contains(organization))
            {
                schemas.Add(organization);
                schemas.Sort();
            }

            SchemaObject fileObject = this.mesaApiUI.Schema.ObjectGet((int)ObjectType.FileObject);
            if (schemas.Contains(fileObject))
            {
                schemas.Remove(fileObject);
                schemas.Sort();
            }

            SchemaObject calendarObject = this.mesaApiUI.Schema.ObjectGet((int)ObjectType.Calendar);
            if (schemas.Contains(calendarObject))
            {
                schemas.Remove(calendarObject);
                schemas.Sort();
            }

            SchemaObject groupTaskObject = this.mesaApiUI.Schema.ObjectGet((int)ObjectType.GroupTask);
            if (schemas.Contains(groupTaskObject))
            {
                schemas.Remove(groupTaskObject);
                schemas.Sort();
            }

            if (schemas != null)
            {
                SchemaObject schema = null;
                int imageIndex = -1;

                for (int i = 0; i < schemas.Count; i++)
                {
                    schema = schemas[i];
                    imageIndex = this.mesaApiUI.ImageManager.GetImageIndex(schema.Id, ImageSize.Small16);
                    this.cbListView.AddItem(schema.SingularName, schema.Id, imageIndex);
                }
            }
        }

        /// <summary>
        /// Runs only when nothing is selected yet. A table default of 0 or less keeps the built-in
        /// type; a positive default, say 7, selects 7 instead.
        /// </summary>
        private void LoadObjectType()
        {
            if (this.GetSelectedObjectType() <= 0)
            {
                //Set the default object type to 'Contact'.
                int objectType = 4;

                if (this.selectedTable != null && this.selectedTable.DefaultTorlaroType > 0)
                {
                    objectType = this.selectedTable.DefaultTorlaroType;
                }

                this.cbListView.SelectedValue = objectType;
            }
        }

        /// <summary>
        /// Returns -1 when there is no selection or the value does not parse, which is why callers
        /// test for a value greater than 0.
        /// </summary>
        private int GetSelectedObjectType()
        {
            return MesaUtilsBase.ParseInteger(this.cbListView.SelectedValue, -1);
        }

        #endregion

        #region events

        private void ButtonOkClick(object sender, EventArgs e)
        {
            this.SaveAndClose();
        }

        /// <summary>
        /// Closing comes from setting DialogResult on the modal form, since btnOk's own
        /// DialogResult is None. With no valid type nothing happens and the dialog stays open.
        /// </summary>
        private void SaveAndClose()
        {
            int objectType = this.GetSelectedObjectType();

            if (objectType > 0)
            {
                objectToAdd = new ImportObjectNew();
                objectToAdd.ObjectNumber = -1;
                objectToAdd.ObjectType = objectType;
                objectToAdd.DefaultName = this.mesaApiUI.Schema.ObjectNameGet(objectType);

                // With tables present, the dialog returns OK only if the picker returns OK.
                // TableName is filled only when the picker actually yields a table.
                if (this.tableList != null && this.tableList.DataTables.Count > 0)
                {
                    SelectImportTable form = new SelectImportTable(this.mesaApiUI);
                    form.TableList = this.tableList;
                    form.ObjectType = objectType;

                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        ImportDataTable selectedTable = form.SelectedTable;

                        if (selectedTable != null)
                        {
                            objectToAdd.TableName = selectedTable.TableName;
                        }

                        this.DialogResult = DialogResult.OK;
                    }
                }
                else
                {
                    this.DialogResult = DialogResult.OK;
                }
            }
        }

        #endregion

        /// <summary>
        /// A confirmed new type is added with its singular name and becomes the only selection.
        /// EndUpdate sits in finally so redrawing resumes even if adding throws. Select() then
        /// returns focus to the list.
        /// </summary>
        private void ButtonNewItemClick(object sender, EventArgs e)
        {
            AddObjectForm frm = new AddObjectForm(true, this.mesaApiUI);

            if (frm.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    cbListView.BeginUpdate();

                    int id = frm.ObjectType;

                    int imageIndex = this.mesaApiUI.ImageManager.GetImageIndex(id, ImageSize.Small16);

                    System.Windows.Forms.ListViewItem item = cbListView.AddItem(frm.NameSingular, id, imageIndex);

                    this.cbListView.SelectedItems.Clear();
                    item.Selected = true;
                    item.EnsureVisible();
                }
                finally
                {
                    cbListView.EndUpdate();
                }

                this.cbListView.Select();
            }
        }

        /// <summary>
        /// Keeps OK enabled only while a positive type is selected.
        /// </summary>
        private void cbListView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            int selectedObjectType = this.GetSelectedObjectType();
            btnOk.Enabled = selectedObjectType > 0;
        }

        private void cbListView_DoubleClick(object sender, EventArgs e)
        {
            this.SaveAndClose();
        }

        #region designer

        /// <summary>
        /// OK starts disabled and carries DialogResult None, so only SaveAndClose can close the
        /// dialog with OK. Cancel is the CancelButton, so Esc closes the dialog with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.btnNewItem = new UltraButton();
            this.cbListView = new CBListView();
            this.ultraLabel1 = new UltraLabel();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOk.DialogResult = DialogResult.None;
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(213, 331);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 5;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.ButtonOkClick);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(294, 331);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnNewItem
            // 
            this.btnNewItem.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnNewItem.Location = new System.Drawing.Point(12, 331);
            this.btnNewItem.Name = "btnNewItem";
            this.btnNewItem.Size = new System.Drawing.Size(75, 23);
            this.btnNewItem.TabIndex = 7;
            this.btnNewItem.Text = "New Item";
            this.btnNewItem.Click += new System.EventHandler(this.ButtonNewItemClick);
            // 
            // cbListView
            // 
            this.cbListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.cbListView.ColumnText = "Item Types";
            this.cbListView.FullRowSelect = true;
            this.cbListView.HideSelection = false;
            this.cbListView.Location = new System.Drawing.Point(12, 41);
            this.cbListView.MultiSelect = false;
            this.cbListView.Name = "cbListView";
            this.cbListView.Size = new System.Drawing.Size(357, 274);
            this.cbListView.TabIndex = 0;
            this.cbListView.UseCompatibleStateImageBehavior = false;
            this.cbListView.View = View.Details;
            this.cbListView.SelectedIndexChanged += new System.EventHandler(this.cbListView_SelectedIndexChanged);
            this.cbListView.DoubleClick += new System.EventHandler(this.cbListView_DoubleClick);
            // 
            // ultraLabel1
            // 
            this.ultraLabel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ultraLabel1.Location = new System.Drawing.Point(12, 12);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(357, 23);
            this.ultraLabel1.TabIndex = 8;
            this.ultraLabel1.Text = "Choose the type of item to import into Torlaro";
            // 
            // PickItemDialog
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(381, 366);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this.btnNewItem);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.cbListView);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(305, 394);
            this.Name = "PickItemDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Add an Item";
            this.Load += new System.EventHandler(this.PickItemDialog_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
