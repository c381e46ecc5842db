/*
 * Runs an export dialog: the user picks an item type, a source, fields and sort order, and the
 * data is then written out as comma-delimited output. Load checks the ExportImport right, restores
 * the last item type from the registry and syncs the combo and sourceCtrl. Each type change
 * reloads the view info and column details into the shared _fields, _columnDetail and
 * _tabularViewInfo, which the field, sort and export steps all use. OnExport hides the form behind
 * a wait window, saves the view and builds the recordset on a BackgroundWorker. When that
 * finishes, the delimited output is written, and the Export's completion event saves settings and
 * closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using MesaUtilities;
using Mesa;
using GartaTec;

namespace MesaUI
{
    public class ExportForm : Form
    {
        /// <summary>
        /// Filled by TabularViewInfo.ReadTabularViewInfo for the current type and handed to the
        /// chooser, the sort dialog and Export; CreateDefaultColumnDetail turns it into default
        /// column details.
        /// </summary>
        List<ReportField> _fields = new List<ReportField>();
        Export _export ;
        /// <summary>
        /// Rebuilt on every successful view read; its keys come from stored rows or from field
        /// column names.
        /// </summary>
        Dictionary<String, TabularViewColumnDetail> _columnDetail = new Dictionary<String, TabularViewColumnDetail>();
        /// <summary>
        /// Records whether the 80-pixel shrink is applied, so SetActivityLayout shrinks or restores
        /// only once per change.
        /// </summary>
        bool _activityLayout = false;
        /// <summary>
        /// Created only when the export reports progress 1; every report afterwards updates this
        /// same window.
        /// </summary>
        ExportStatusForm _status;
        Mesa.MesaApiUi _mesaApiUi;
        /// <summary>
        /// View settings for the current type; SaveTabularView writes them back, and
        /// GetNewTabularViewInfo copies them.
        /// </summary>
        TabularViewInfo _tabularViewInfo;
        /// <summary>
        /// Set from the registry on load and from the combo on change; SaveSettings persists it
        /// under Export/Last.
        /// </summary>
        int _objectType;
        /// <summary>
        /// Open only while PerformPrepare runs; OnPrepareCompleted closes it first on both success
        /// and error.
        /// </summary>
        WaitForm _preparing;
        /// <summary>
        /// Used when the registry holds no Export/Last value, and passed as the parse fallback when
        /// it does.
        /// </summary>
        int _initialObjectType;
        /// <summary>
        /// Built at most once per form, with the object type current at that moment, so _fields
        /// never gets a second Object ID entry.
        /// </summary>
        ReportField _fieldObjectID;

        private System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor cbxObjectType;
        private System.Windows.Forms.Label labelObjectType;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.ImageList imageList;
        private Infragistics.Win.Misc.UltraButton btnFields;
        private System.Windows.Forms.Label label4;
        private Infragistics.Win.Misc.UltraButton btnSortBy;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ToolTip toolTipQueryBuilder;
        private SourceCtrl sourceCtrl;

        /// <summary>
        /// InitializeComponent must run before sourceCtrl.Initialize, because it is what creates
        /// sourceCtrl.
        /// </summary>
        public ExportForm(Mesa.MesaApiUi mesaApiUi, int initialObjectType)
        {
            _initialObjectType = initialObjectType;
            _mesaApiUi = mesaApiUi;
            InitializeComponent();
            sourceCtrl.Initialize(_mesaApiUi);
        }

        public Dictionary<String, TabularViewColumnDetail> ColumnDetail
        {
            get
            {
                return _columnDetail ;
            }
        }

        /// <summary>
        /// Read live from sourceCtrl, not from _tabularViewInfo, so it reflects the user's current
        /// source choice.
        /// </summary>
        public int StoredQueryID
        {
            get
            {
                return sourceCtrl.StoredQueryId;
            }
        }

        public int ObjectType
        {
            get
            {
                return _objectType;
            }
        }

        /// <summary>
        /// Without a logged-in API object the combo stays empty.
        /// </summary>
        private void LoadObjectTypes()
        {
            if (_mesaApiUi != null && _mesaApiUi.LoggedIn)
            {
                _mesaApiUi.FillObjectTypeList(ref cbxObjectType, false, HideModes.History, ShowModes.None);
            }
        }

        private bool IsActivity()
        {
            return _objectType == 2;
        }

        private void UpdateUIElements()
        {
            SetActivityLayout(IsActivity());
        }

        /// <summary>
        /// For example, switching to type 2 turns delta into -80, so a 103-pixel sourceCtrl becomes
        /// 23; switching back adds 80 and restores 103. Equal calls change nothing.
        /// </summary>
        private void SetActivityLayout(bool onOff)
        {
            if (onOff != _activityLayout)
            {
                int delta = 80;
                if (onOff)
                {
                    delta = delta * -1;
                }
                this.Height = this.Height + delta;
                sourceCtrl.Height = sourceCtrl.Height + delta;
                _activityLayout = onOff;
            }
        }

        /// <summary>
        /// The copy constructor keeps the current columns' settings; the ID of -1, the Export view
        /// type and the name "New list" then mark the copy as a separate, unsaved export view.
        /// </summary>
        public TabularViewInfo GetNewTabularViewInfo()
        {
            TabularViewInfo newTab = new TabularViewInfo(_tabularViewInfo);
            newTab.ID = -1;
            newTab.ViewType = (int)Mesa.MesaApi.TabularViewType.Export;
            newTab.Name = "New list";
            return newTab;
        }

        /// <summary>
        /// Load Event
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            // Without the ExportImport right, the form hides, shows a message and closes during
            // load.
            if (_mesaApiUi != null && _mesaApiUi.HasSecurityRights(UserPermissions.ExportImport))
            {
                this.Text = "Torlaro Export";

                btnExport.Visible = true;
                btnOK.Visible = false;

                // set initial active object type
                string objType = string.Empty;
                // A stored value that fails to parse falls back to _initialObjectType.
                if (_mesaApiUi.RegistryGetKeyValue("Export", "Last", ref objType))
                {
                    _objectType = MesaUtilsBase.ParseInteger(objType, _initialObjectType);
                }
                else
                {
                    _objectType = _initialObjectType;
                }

                this.LoadObjectTypes();

                // Setting Value can raise ValueChanged, which is wired to OnItemTypeChanged, so
                // the view for this type is read here. The combo must be filled first so the value
                // can match an item.
                this.cbxObjectType.Value = _objectType;

                this.sourceCtrl.ObjectType = _objectType;

                UpdateUIElements();
            }
            else
            {
                this.Hide();
                MesaUtils.ShowInfoMsg("Please ask your Torlaro Administrator for access to Exporting Functions.");
                Close();
            }
        }

        /// <summary>
        /// Stops at the first failure: if the view info cannot be read, the details are not read
        /// either.
        /// </summary>
        private bool ReadTabularViewInfo()
        {
            if(!TabularViewInfo.ReadTabularViewInfo(_mesaApiUi, _objectType, Mesa.MesaApi.TabularViewType.Export, Mesa.MesaApi.TabularViewSize.Small, out _tabularViewInfo, _fields))
            {
                return false;
            }

            if (!ReadTabularViewDetail())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The map is cleared before stored rows are read. For a repeated Key the first row wins. With no rows,
        /// defaults are built from _fields.
        /// </summary>
        private bool ReadTabularViewDetail()
        {
            System.Data.DataSet tabularViewDetails = null;
            // The DataSet comes back through ref; only a result with exactly one table holding
            // rows counts as stored detail, and anything else falls back to defaults.
            _mesaApiUi.TabularViewGetDetail(_tabularViewInfo.ID, _objectType, (int)Mesa.MesaApi.TabularViewType.Export, (int)Mesa.MesaApi.TabularViewSize.Small, ref tabularViewDetails);
            if (tabularViewDetails.Tables.Count == 1 && tabularViewDetails.Tables[0].Rows.Count > 0)
            {
                _columnDetail.Clear();
                foreach (System.Data.DataRow row in tabularViewDetails.Tables[0].Rows)
                {
                    TabularViewColumnDetail colDetail = new TabularViewColumnDetail(row);
                    if (!_columnDetail.ContainsKey(colDetail.Key))
                    {
                        _columnDetail.Add(colDetail.Key, colDetail);
                    }
                }
            }
            else
            {
                this.CreateDefaultColumnDetail();
            }
            return true;
        }

        /// <summary>
        /// Each field is keyed by its ColumnName and gets its list index n. Dictionary.Add throws
        /// ArgumentException if two fields share a ColumnName.
        /// </summary>
        private void CreateDefaultColumnDetail()
        {
            this._columnDetail.Clear();
            for (int n = 0; n < this._fields.Count; n++)
            {
                ReportField field = this._fields[n];
                this._columnDetail.Add(field.ColumnName, new TabularViewColumnDetail(this._objectType, field.ObjectType, field.ParentItem, field.ItemType, field.Chain, n, false, 0));
            }
        }

        private void OnItemTypeChanged(object sender, EventArgs e)
        {
            // 4 is passed as the fallback when the combo value does not parse.
            _objectType = MesaUtilsBase.ParseInteger(cbxObjectType.Value, 4);
            ReadTabularViewInfo();

            // Type 2 hands the view's FilterOptions to sourceCtrl instead of setting its
            // ObjectType.
            if (_objectType == 2)
            {
                sourceCtrl.SetActivityFilter(_tabularViewInfo.FilterOptions);
            }
            else
            {
                sourceCtrl.ObjectType = _objectType;
            }
            // A StoredQueryID of -1 leaves the source control's current query unchanged.
            if (_tabularViewInfo.StoredQueryID != -1)
            {
                sourceCtrl.StoredQueryId = _tabularViewInfo.StoredQueryID;
            }

            UpdateUIElements();
        }

        /// <summary>
        /// Re-sorting after the add keeps _fields in its sorted order for the chooser and sort
        /// dialogs.
        /// </summary>
        private void CreateObjectIDField()
        {
            if (_fieldObjectID == null)
            {
                _fieldObjectID = new ReportField("Object ID", typeof(string), _objectType, _objectType, 7, null);
                _fieldObjectID.Visible = true;
                this._fields.Add(_fieldObjectID);
                this._fields.Sort();
            }
        }

        private void OnChooseFields(object sender, EventArgs e)
        {
            // The Object ID field is added before the dialog receives the field list.
            CreateObjectIDField();
            using (TabularViewChooseColumns dialog = new TabularViewChooseColumns(_mesaApiUi, _tabularViewInfo, this._fields, Mesa.MesaApi.TabularViewSize.Small, this._columnDetail, false))
            {
                dialog.ShowColumnWidth = false;
                dialog.ShowViewSize = false;
                dialog.ShowDialog(this);
            }
        }

        private void SaveTabularView()
        {
            // Saving requires a loaded view and the ExportImport right again, so closing a form
            // that had no permission writes nothing.
            if (_tabularViewInfo != null && _mesaApiUi != null && _mesaApiUi.HasSecurityRights(UserPermissions.ExportImport))
            {
                // The current source selection is copied into the view before the update, so the
                // saved view remembers the stored query.
                _tabularViewInfo.StoredQueryID = this.sourceCtrl.StoredQueryId;

                int newId = _tabularViewInfo.ID;
                _mesaApiUi.TabularViewUpdate(ref newId, _tabularViewInfo.ViewType, _tabularViewInfo.ObjectType, _tabularViewInfo.Name, _tabularViewInfo.Description, _tabularViewInfo.StoredQueryID, _tabularViewInfo.ShowFromLinked, _tabularViewInfo.Public, _tabularViewInfo.Protected, _tabularViewInfo.Default, _tabularViewInfo.IsReadOnly, _tabularViewInfo.SortBy, _tabularViewInfo.SortOrder, _tabularViewInfo.FilterOptions, -1, String.Empty);
            }
        }

        /// <summary>
        /// Export gets the same _columnDetail and _fields the dialogs worked on; its handlers must
        /// be attached before any work starts.
        /// </summary>
        private void OnExport(object sender, EventArgs e)
        {
            VirtualRecordset vr = null;
            _export = new Export(_mesaApiUi, _objectType, vr, _columnDetail, _fields);
            _export.ActivityFilter = this.sourceCtrl.ActivityFilter;
            _export.ExportCompleted += new EventHandler(OnExportCompleted);
            _export.ExportProgressChanged += new ProgressChangedEventHandler(OnExportProgressChanged);
            _export.StoredQueryID = sourceCtrl.StoredQueryId;

            // then tell export to do the prepare
            _preparing = new WaitForm();
            _preparing.MsgText = "Preparing export...";
#pragma warning disable CS0612 // Type or member is obsolete
            _preparing.Show(this.Owner);
#pragma warning restore CS0612 // Type or member is obsolete
            // The form is hidden, not closed, because OnPrepareCompleted and the export events
            // still use its fields.
            this.Hide();

            // Save the view
            this.SaveTabularView();

            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(PerformPrepare);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnPrepareCompleted);
            // RunWorkerCompleted is raised back on the UI thread, so OnPrepareCompleted can touch
            // the forms.
            worker.RunWorkerAsync();
        }

        private void OnExportProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Progress value 1 is the signal to create and show the status window sized with
            // TotalItems.
            if (e.ProgressPercentage == 1)
            {
                _status = new ExportStatusForm();
                _status.TotalItems = _export.TotalItems;
                _status.Show();
            }
            _status.UpdateProgress(e.ProgressPercentage);
        }

        private void OnExportCompleted(object sender, EventArgs e)
        {
            if (_status != null)
            {
                _status.Close();
            }
            // Close then raises FormClosed, whose handler calls SaveSettings again.
            SaveSettings();
            this.Close();
        }

        /// <summary>
        /// Runs on the worker thread, so sort settings are copied into Export first; an exception
        /// here arrives as e.Error.
        /// </summary>
        private void PerformPrepare(object sender, DoWorkEventArgs e)
        {
            _export.SortedBy = _tabularViewInfo.SortBy;
            _export.SortOrder = _tabularViewInfo.SortOrder;
            _export.CreateRecordset(_mesaApiUi);
        }

        private void OnPrepareCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _preparing.Close();
            // On error, the message is shown and the form closes without writing output.
            if (e.Error != null)
            {
                MesaUtils.ShowInfoMsg("The export could not be prepared: " + e.Error.Message);
                this.Close();
                return;
            }
            // The item type's name from the schema is passed to CreateCommaDelimited.
            _export.CreateCommaDelimited(_mesaApiUi.Schema.ObjectNameGet(this._objectType, false));
        }

        private void OnSourceChanged(object sender, EventArgs e)
        {
            this.UpdateUIElements();
        }

        private void OnSortBy(object sender, EventArgs e)
        {
            using (SortByForm sortByForm = new SortByForm(_mesaApiUi, this._objectType, this._fields, this._columnDetail, this._tabularViewInfo.SortBy, this._tabularViewInfo.SortOrder))
            {
                // Sort settings change only when the dialog returns OK; Cancel keeps the previous
                // ones.
                if (sortByForm.ShowDialog(this) == DialogResult.OK)
                {
                    this._tabularViewInfo.SortBy = sortByForm.SortBy;
                    this._tabularViewInfo.SortOrder = sortByForm.SortOrder;
                }
            }
        }

        private void OnOK(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void SaveSettings()
        {
            // The type is stored as text under Export/Last, which OnLoad parses on the next open.
            _mesaApiUi.RegistrySetKeyValue("Export", "Last", this._objectType.ToString());
            this.SaveTabularView();
        }

        private void OnFormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // FormClosed fires on every close path, including Cancel and the failure paths, so the
            // last type and view are saved each time.
            this.SaveSettings();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportForm));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            this.cbxObjectType = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.labelObjectType = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.btnFields = new Infragistics.Win.Misc.UltraButton();
            this.label4 = new System.Windows.Forms.Label();
            this.btnSortBy = new Infragistics.Win.Misc.UltraButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.toolTipQueryBuilder = new System.Windows.Forms.ToolTip(this.components);
            this.sourceCtrl = new SourceCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.cbxObjectType)).BeginInit();
            this.SuspendLayout();
            // 
            // cbxObjectType
            // 
            this.cbxObjectType.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.Append;
            this.cbxObjectType.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
            this.cbxObjectType.Location = new System.Drawing.Point(12, 29);
            this.cbxObjectType.Name = "cbxObjectType";
            this.cbxObjectType.Size = new System.Drawing.Size(235, 21);
            this.cbxObjectType.SortStyle = Infragistics.Win.ValueListSortStyle.Ascending;
            this.cbxObjectType.TabIndex = 1;
            this.cbxObjectType.ValueChanged += new System.EventHandler(this.OnItemTypeChanged);
            // 
            // labelObjectType
            // 
            this.labelObjectType.AutoSize = true;
            this.labelObjectType.Location = new System.Drawing.Point(12, 9);
            this.labelObjectType.Name = "labelObjectType";
            this.labelObjectType.Size = new System.Drawing.Size(53, 13);
            this.labelObjectType.TabIndex = 0;
            this.labelObjectType.Text = "Item type:";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(270, 262);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnExport
            // 
            this.btnExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExport.Location = new System.Drawing.Point(189, 262);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(75, 23);
            this.btnExport.TabIndex = 6;
            this.btnExport.Text = "&Export";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Visible = false;
            this.btnExport.Click += new System.EventHandler(this.OnExport);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Fuchsia;
            this.imageList.Images.SetKeyName(0, "StoredQuery.bmp");
            this.imageList.Images.SetKeyName(1, "CustomizeCols.bmp");
            this.imageList.Images.SetKeyName(2, "Sorting.bmp");
            this.imageList.Images.SetKeyName(3, "QueryBuilder.bmp");
            // 
            // btnFields
            // 
            this.btnFields.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance1.Image = "CustomizeCols.bmp";
            this.btnFields.Appearance = appearance1;
            this.btnFields.ImageList = this.imageList;
            this.btnFields.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.btnFields.Location = new System.Drawing.Point(12, 173);
            this.btnFields.Name = "btnFields";
            this.btnFields.Size = new System.Drawing.Size(112, 27);
            this.btnFields.TabIndex = 3;
            this.btnFields.Text = "Choose &Fields...";
            this.btnFields.Click += new System.EventHandler(this.OnChooseFields);
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label4.Location = new System.Drawing.Point(16, 247);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(329, 2);
            this.label4.TabIndex = 5;
            // 
            // btnSortBy
            // 
            this.btnSortBy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance2.Image = "Sorting.bmp";
            this.btnSortBy.Appearance = appearance2;
            this.btnSortBy.ImageList = this.imageList;
            this.btnSortBy.ImageTransparentColor = System.Drawing.Color.Fuchsia;
            this.btnSortBy.Location = new System.Drawing.Point(12, 206);
            this.btnSortBy.Name = "btnSortBy";
            this.btnSortBy.Size = new System.Drawing.Size(112, 27);
            this.btnSortBy.TabIndex = 4;
            this.btnSortBy.Text = "&Sort By...";
            this.btnSortBy.Click += new System.EventHandler(this.OnSortBy);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(189, 262);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.OnOK);
            // 
            // sourceCtrl
            // 
            this.sourceCtrl.AutoSize = true;
            this.sourceCtrl.Location = new System.Drawing.Point(12, 56);
            this.sourceCtrl.Name = "sourceCtrl1";
            this.sourceCtrl.Size = new System.Drawing.Size(333, 103);
            this.sourceCtrl.TabIndex = 8;
            // 
            // ExportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(357, 297);
            this.Controls.Add(this.sourceCtrl);
            this.Controls.Add(this.btnSortBy);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnFields);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.cbxObjectType);
            this.Controls.Add(this.labelObjectType);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Torlaro Export";
            this.Load += new System.EventHandler(this.OnLoad);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.cbxObjectType)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
