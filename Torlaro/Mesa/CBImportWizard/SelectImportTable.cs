/*
 * Asks which main table of an import source holds the data for one object type. The caller sets
 * TableList and ObjectType, shows the dialog, and reads SelectedTable after an OK result. On Load,
 * a null TableList is reported and the dialog cancels itself. Otherwise it builds the header,
 * lists the main tables with one preselected, and enables OK to match. OK or a double-click on a
 * table stores the selection and closes with OK.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using MesaUtilities;

namespace Mesa.CBImportWizard
{
    /// <summary>
    /// The only reason this form exists is because Infragistics does not include a 'Choose Datasource 
    /// dialog' as they do with a 'Choose Database dialog'
    /// </summary>
    public class SelectImportTable : Form
    {
        #region data

        /// <summary>
        /// Required before showing; Load cancels the dialog when it is null.
        /// </summary>
        private ImportTables tableList = null;

        /// <summary>
        /// Schema id of the object being imported. It names the objects in the header and picks
        /// which table is preselected.
        /// </summary>
        private int objectType = 0;

        /// <summary>
        /// Set only by SaveAndClose, so it stays null unless the dialog ends through OK or a
        /// double-click with a table selected.
        /// </summary>
        private ImportDataTable selectedTable = null;

        private MesaApiUi mesaApiUI;

        private System.ComponentModel.IContainer components = null;

        private UltraButton btnCancel;

        private UltraButton btnOk;

        private CBListView lvImportTables;

        private UltraLabel lblHeader;

        private Panel panel1;

        #endregion

        #region fields


        public ImportTables TableList
        {
            get { return tableList; }
            set { tableList = value; }
        }

        public int ObjectType
        {
            get { return objectType; }
            set { objectType = value; }
        }

        public ImportDataTable SelectedTable
        {
            get { return selectedTable; }
        }

        #endregion

        #region construction/destruction

        /// <summary>
        /// mesaApiUI is stored after InitializeComponent; that order works because it is first used
        /// during Load.
        /// </summary>
        public SelectImportTable(MesaApiUi mesaApiUI)
        {
            this.InitializeComponent();

            this.mesaApiUI = mesaApiUI;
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
        /// OK is enabled only while the selected value is an ImportDataTable.
        /// </summary>
        private void EnableButtons()
        {
            this.btnOk.Enabled = this.GetSelectedTable() != null;
        }

        #endregion

        #region methods

        /// <summary>
        /// The object name is lowercased and placed in the question. For example, "Contacts" with
        /// an ACT import gives "Where is the data for these contacts located in ACT?". Import types
        /// other than ACT leave the location text empty, and an empty object name switches to the
        /// shorter question.
        /// </summary>
        private void UpdateLabel()
        {
            string objectName = this.mesaApiUI.Schema.ObjectNameGet(this.objectType);

            string importTypeDescription = string.Empty;

            if (this.tableList.TypeOfImport == UploadFileType.ACT)
            {
                importTypeDescription = "ACT";
            }

            if (!string.IsNullOrEmpty(objectName))
            {
                this.lblHeader.Text = string.Format("Where is the data for these {0} located in {1}?", objectName.ToLower(), importTypeDescription);
            }
            else
            {
                this.lblHeader.Text = string.Format("Where is the data located in {0}?", importTypeDescription);
            }
        }

        /// <summary>
        /// Items are cleared first so a repeat call does not duplicate them. Each main table is
        /// added with NamePlural as its text and the table itself as its value. The first table is
        /// the default selection, and any later table whose ImportObject type matches replaces it,
        /// so the last match wins. For example, with tables A(4), B(2), C(4) and type 4, C is
        /// selected.
        /// </summary>
        private void LoadTables()
        {
            try
            {
                this.lvImportTables.BeginUpdate();

                this.lvImportTables.Items.Clear();

                ImportDataTable sourceTable = null;
                ImportDataTable dataSource = null;

                List<ImportDataTable> tables = this.tableList.GetMainTables();

                if (tables != null)
                {
                    for (int i = 0; i < tables.Count; i++)
                    {
                        sourceTable = tables[i];
                        this.lvImportTables.AddItem(sourceTable.NamePlural, sourceTable);

                        if (i == 0)
                        {
                            dataSource = sourceTable;
                        }
                        else
                        {
                            //define dataSource to be the table where ObjectType matches
                            if (sourceTable.ImportObject != null && sourceTable.ImportObject.ObjectType == this.objectType)
                            {
                                dataSource = sourceTable;
                            }
                        }
                    }

                    if (dataSource != null)
                    {
                        this.lvImportTables.SelectedValue = dataSource;
                    }
                }
            }
            finally
            {
                this.lvImportTables.EndUpdate();
            }
        }

        #endregion

        #region events

        /// <summary>
        /// The early return stops the label and table steps, which would read the null list.
        /// EnableButtons runs after LoadTables so the preselected table can enable OK.
        /// </summary>
        private void SelectImportTable_Load(object sender, System.EventArgs e)
        {
            if (this.tableList == null)
            {
                CustomExceptionHandler.HandleException(new System.ArgumentNullException("TableList", "A valid data source list was not provided"), false, true);
                this.DialogResult = DialogResult.Cancel;
                this.Close();

                return;
            }

            this.UpdateLabel();

            this.LoadTables();

            this.EnableButtons();
        }

        /// <summary>
        /// Leaves the dialog open when no table is selected.
        /// </summary>
        private void SaveAndClose()
        {
            selectedTable = this.GetSelectedTable();

            if (selectedTable != null)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// The "as" cast yields null both when nothing is selected and when the value is not an
        /// ImportDataTable.
        /// </summary>
        private ImportDataTable GetSelectedTable()
        {
            return this.lvImportTables.SelectedValue as ImportDataTable;
        }

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            this.SaveAndClose();
        }

        private void lvImportTables_DoubleClick(object sender, System.EventArgs e)
        {
            this.SaveAndClose();
        }

        private void lvImportTables_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.EnableButtons();
        }

        #endregion

        #region designer

        /// <summary>
        /// btnOk is the AcceptButton, so Enter triggers its Click handler. It also carries
        /// DialogResult OK of its own.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new UltraButton();
            this.btnOk = new UltraButton();
            this.lblHeader = new UltraLabel();
            this.panel1 = new Panel();
            this.lvImportTables = new CBListView();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(350, 209);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(269, 209);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lblHeader
            // 
            this.lblHeader.Dock = DockStyle.Top;
            this.lblHeader.Location = new System.Drawing.Point(0, 0);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(413, 32);
            this.lblHeader.TabIndex = 0;
            this.lblHeader.Text = "Where is the data for this contact located in ACT! 2005-2010 (v7-v12)?";
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.Controls.Add(this.lvImportTables);
            this.panel1.Controls.Add(this.lblHeader);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(413, 182);
            this.panel1.TabIndex = 0;
            // 
            // lvImportTables
            // 
            this.lvImportTables.ColumnText = "Data Sources";
            this.lvImportTables.Dock = DockStyle.Fill;
            this.lvImportTables.FullRowSelect = true;
            this.lvImportTables.HideSelection = false;
            this.lvImportTables.Location = new System.Drawing.Point(0, 32);
            this.lvImportTables.Name = "lvImportTables";
            this.lvImportTables.Size = new System.Drawing.Size(413, 150);
            this.lvImportTables.TabIndex = 1;
            this.lvImportTables.UseCompatibleStateImageBehavior = false;
            this.lvImportTables.View = View.Details;
            this.lvImportTables.SelectedIndexChanged += new System.EventHandler(this.lvImportTables_SelectedIndexChanged);
            this.lvImportTables.DoubleClick += new System.EventHandler(this.lvImportTables_DoubleClick);
            // 
            // SelectImportTable
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(437, 244);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectImportTable";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Select Data Source";
            this.Load += new System.EventHandler(this.SelectImportTable_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }

}
