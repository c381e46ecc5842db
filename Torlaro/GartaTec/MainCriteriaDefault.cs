/*
 * A Windows Forms control that lets the user choose where report items come from: all items, the
 * current item, the item explorer, or a stored query picked from a drop-down. StructureToScreen
 * copies a ReportInfo's source and query ID into the radios and combo box, and ScreenToStructure
 * copies them back. The stored query list is filled through the Mesa API on Load and again after
 * the query builder button, reselecting the query ID this control was built with. Radio and combo
 * changes raise Changed to any subscriber, except during the Load-time fill, which _bLoading
 * guards. The combo and builder button are enabled only while the stored query radio is checked.
 */
using Mesa;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace GartaTec
    {
    public class MainCriteriaDefault : UserControl, IMainCriteria
        {
        /// <summary>
        /// True only while OnLoad fills the list; FireChangedEvent reads it.
        /// </summary>
        bool _bLoading = false;
        private MesaApiUi _mesaApiUi;
        /// <summary>
        /// Held from construction; its ObjectType picks which query list is loaded and its QueryID
        /// is reselected on every reload. ScreenToStructure writes to the object passed to it
        /// instead.
        /// </summary>
        private ReportInfo _reportInfo;
        /// <summary>
        /// May be null, in which case OnQueryButton skips the dialog.
        /// </summary>
        private IQueryBuilderInvoker _queryBuilderInvoker;
        private IContainer components = null;

        public MainCriteriaDefault(MesaApiUi mesaApiUi, ReportInfo reportInfo, IQueryBuilderInvoker queryBuilderInvoker)
            {
            // The controls exist after this, but the query list stays empty until the Load event
            // fires.
            InitializeComponent();
            this._mesaApiUi = mesaApiUi;
            this._reportInfo = reportInfo;
            this._queryBuilderInvoker = queryBuilderInvoker;
            }

        public event MainCriteriaChanged Changed;

        /// <summary>
        /// The radios are mutually exclusive, so at most one branch below sets Source; with none
        /// checked, Source keeps its prior value.
        /// </summary>
        public void ScreenToStructure(ref ReportInfo reportInfo)
            {
            if (radioAll.Checked)
                {
                reportInfo.Source = ReportSource.All;
                reportInfo.QueryID = -1;
                }

            if (radioCurrent.Checked)
                {
                reportInfo.Source = ReportSource.Current;
                }

            if (radioItemExplorer.Checked)
                {
                reportInfo.Source = ReportSource.ItemExplorer;
                }

            // Reset for every source, so only a stored query with a selected item leaves an ID
            // other than -1.
            reportInfo.QueryID = -1;
            if (radioStoredQuery.Checked)
                {
                reportInfo.Source = ReportSource.StoredQuery;
                // The cast holds because LoadQueryList adds only StoredQueryInfo items;
                // SelectedItem is null when nothing is selected.
                StoredQueryInfo query = (StoredQueryInfo)this.cbxStoredQuery.SelectedItem;
                if (query != null)
                    {
                    reportInfo.QueryID = query.QueryID;
                    }
                }
            }

        /// <summary>
        /// A source matching none of these leaves the radios as they were.
        /// </summary>
        public void StructureToScreen(ReportInfo reportInfo)
            {
            // Checking a radio raises CheckedChanged, so this method can raise Changed and,
            // through OnRadioCheckChanged, enables or disables the combo box and button.
            if (reportInfo.Source == ReportSource.All)
                {
                radioAll.Checked = true;
                }

            if (reportInfo.Source == ReportSource.Current)
                {
                radioCurrent.Checked = true;
                }

            if (reportInfo.Source == ReportSource.ItemExplorer)
                {
                radioItemExplorer.Checked = true;
                }

            if (reportInfo.Source == ReportSource.StoredQuery)
                {
                radioStoredQuery.Checked = true;
                }

            // If the ID is not in the list, the current selection stays.
            if (reportInfo.QueryID != -1)
                {
                SelectStoredQuery(cbxStoredQuery, reportInfo.QueryID);
                }
            }

        /// <summary>
        /// The first match wins, unlike LoadQueryList, where the last duplicate wins. Setting
        /// SelectedItem raises SelectedIndexChanged, and so Changed, when the selection moves.
        /// </summary>
        private void SelectStoredQuery(ComboBox combobox, int queryID)
            {
            foreach (StoredQueryInfo item in combobox.Items)
                {
                if (item.QueryID == queryID)
                    {
                    combobox.SelectedItem = item;
                    return;
                    }
                }
            }

        private void FireChangedEvent()
            {
            // Suppressed while OnLoad fills the list, so the initial selection does not raise
            // Changed.
            if (!_bLoading)
                {
                if (Changed != null)
                    {
                    EventArgs e = new EventArgs();
                    // Raised synchronously, on the UI thread.
                    Changed(this, e);
                    }
                }
            }

        private void OnRadioCheckChanged(object sender, EventArgs e)
            {
            // CheckedChanged fires for both the radio being cleared and the one being checked, so
            // one switch raises Changed twice.
            var enabled = radioStoredQuery.Checked;

            cbxStoredQuery.Enabled = enabled;
            btnQueryBuilder.Enabled = enabled;
            FireChangedEvent();
            }

        /// <summary>
        /// Returns false without touching the combo box when no ReportInfo was given.
        /// </summary>
        public bool LoadQueryList(int objecttype, ComboBox combobox, int defaultQueryID)
            {
            if (_reportInfo == null) return false;
            combobox.BeginUpdate();
            combobox.Items.Clear();

            var oDataSet = new DataSet();
            // Only Tables[0] of the filled set is read below.
            _mesaApiUi.DataViewQueryList(objecttype, true, ref oDataSet);

            // The items are already cleared, so a false return leaves the list empty.
            if (oDataSet.Tables.Count <= 0)
                {
                combobox.EndUpdate();
                return false;
                }

            combobox.Items.Clear();
            // Example: rows with IDs 5, 7 and 9 and a defaultQueryID of 7 leave selected at 1, so
            // the second item is shown.
            int index = 0;
            int selected = 0;
            foreach (DataRow oDataRow in oDataSet.Tables[0].Rows)
                {
                var query = new StoredQueryInfo(oDataRow);
                // If defaultQueryID is not found, the first item stays selected. With duplicate
                // IDs, the last match wins.
                if (query.QueryID == defaultQueryID) selected = index;
                combobox.Items.Add(query);
                index++;
                }

            // False only for an empty list, where setting SelectedIndex 0 would throw.
            if (combobox.Items.Count > selected)
                {
                combobox.SelectedIndex = selected;
                }

            combobox.EndUpdate();

            return true;
            }

        /// <summary>
        /// Suppression covers only this call; later reloads and radio changes raise Changed.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
            {
            _bLoading = true;
            LoadQueryList(_reportInfo.ObjectType, cbxStoredQuery, _reportInfo.QueryID);
            _bLoading = false;
            }

        private void OnStoredQueryChanged(object sender, EventArgs e)
            {
            FireChangedEvent();
            }

        private void OnQueryButton(object sender, EventArgs e)
            {
            if (_queryBuilderInvoker != null)
                {
                _queryBuilderInvoker.ShowDialog(_mesaApiUi, _reportInfo.ObjectType);
                }
            // Reloads even without an invoker and reselects the ID from construction, not the
            // current choice. This is not guarded by _bLoading, so it can raise Changed.
            LoadQueryList(_reportInfo.ObjectType, cbxStoredQuery, _reportInfo.QueryID);
            }

        /// <summary>
        /// components is never assigned in this class, so only the base disposal runs, which also
        /// disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
            {
            if (disposing && (components != null))
                {
                components.Dispose();
                }
            base.Dispose(disposing);
            }

        #region Component Designer generated code
        /// <summary>
        /// All four radios share OnRadioCheckChanged. They and the combo box are added to this
        /// control, not to gbxSource, so they form one radio group here; gbxSource, added last,
        /// sits at the back of the z-order and is drawn behind them.
        /// </summary>
        private void InitializeComponent()
            {
            this.radioItemExplorer = new System.Windows.Forms.RadioButton();
            this.radioCurrent = new System.Windows.Forms.RadioButton();
            this.btnQueryBuilder = new System.Windows.Forms.Button();
            this.cbxStoredQuery = new System.Windows.Forms.ComboBox();
            this.radioStoredQuery = new System.Windows.Forms.RadioButton();
            this.radioAll = new System.Windows.Forms.RadioButton();
            this.gbxSource = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            //
            // radioItemExplorer
            //
            this.radioItemExplorer.AutoSize = true;
            this.radioItemExplorer.Location = new System.Drawing.Point(24, 78);
            this.radioItemExplorer.Name = "radioItemExplorer";
            this.radioItemExplorer.Size = new System.Drawing.Size(86, 17);
            this.radioItemExplorer.TabIndex = 3;
            this.radioItemExplorer.TabStop = true;
            this.radioItemExplorer.Text = "Item Explorer";
            this.radioItemExplorer.UseVisualStyleBackColor = true;
            this.radioItemExplorer.CheckedChanged += new System.EventHandler(this.OnRadioCheckChanged);
            //
            // radioCurrent
            //
            this.radioCurrent.AutoSize = true;
            this.radioCurrent.Location = new System.Drawing.Point(24, 53);
            this.radioCurrent.Name = "radioCurrent";
            this.radioCurrent.Size = new System.Drawing.Size(59, 17);
            this.radioCurrent.TabIndex = 2;
            this.radioCurrent.TabStop = true;
            this.radioCurrent.Text = "Current";
            this.radioCurrent.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioCurrent.UseVisualStyleBackColor = true;
            this.radioCurrent.CheckedChanged += new System.EventHandler(this.OnRadioCheckChanged);
            //
            // btnQueryBuilder
            //
            this.btnQueryBuilder.Location = new System.Drawing.Point(215, 125);
            this.btnQueryBuilder.Name = "btnQueryBuilder";
            this.btnQueryBuilder.Size = new System.Drawing.Size(24, 23);
            this.btnQueryBuilder.TabIndex = 6;
            this.btnQueryBuilder.Text = "...";
            this.btnQueryBuilder.UseVisualStyleBackColor = true;
            this.btnQueryBuilder.Click += new System.EventHandler(this.OnQueryButton);
            //
            // cbxStoredQuery
            //
            this.cbxStoredQuery.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxStoredQuery.FormattingEnabled = true;
            this.cbxStoredQuery.Location = new System.Drawing.Point(44, 126);
            this.cbxStoredQuery.Name = "cbxStoredQuery";
            this.cbxStoredQuery.Size = new System.Drawing.Size(165, 21);
            this.cbxStoredQuery.TabIndex = 5;
            this.cbxStoredQuery.SelectedIndexChanged += new System.EventHandler(this.OnStoredQueryChanged);
            //
            // radioStoredQuery
            //
            this.radioStoredQuery.AutoSize = true;
            this.radioStoredQuery.Location = new System.Drawing.Point(24, 104);
            this.radioStoredQuery.Name = "radioStoredQuery";
            this.radioStoredQuery.Size = new System.Drawing.Size(88, 17);
            this.radioStoredQuery.TabIndex = 4;
            this.radioStoredQuery.TabStop = true;
            this.radioStoredQuery.Text = "Stored query:";
            this.radioStoredQuery.UseVisualStyleBackColor = true;
            this.radioStoredQuery.CheckedChanged += new System.EventHandler(this.OnRadioCheckChanged);
            //
            // radioAll
            //
            this.radioAll.AutoSize = true;
            this.radioAll.Location = new System.Drawing.Point(24, 30);
            this.radioAll.Name = "radioAll";
            this.radioAll.Size = new System.Drawing.Size(36, 17);
            this.radioAll.TabIndex = 1;
            this.radioAll.TabStop = true;
            this.radioAll.Text = "All";
            this.radioAll.UseVisualStyleBackColor = true;
            this.radioAll.CheckedChanged += new System.EventHandler(this.OnRadioCheckChanged);
            //
            // gbxSource
            //
            this.gbxSource.Location = new System.Drawing.Point(4, 4);
            this.gbxSource.Name = "gbxSource";
            this.gbxSource.Size = new System.Drawing.Size(262, 154);
            this.gbxSource.TabIndex = 0;
            this.gbxSource.TabStop = false;
            this.gbxSource.Text = "Items source: ";
            //
            // MainCriteriaDefault
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.radioItemExplorer);
            this.Controls.Add(this.radioCurrent);
            this.Controls.Add(this.btnQueryBuilder);
            this.Controls.Add(this.cbxStoredQuery);
            this.Controls.Add(this.radioStoredQuery);
            this.Controls.Add(this.radioAll);
            this.Controls.Add(this.gbxSource);
            this.Name = "MainCriteriaDefault";
            this.Size = new System.Drawing.Size(269, 161);
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);
            this.PerformLayout();

            }
        #endregion
        private RadioButton radioItemExplorer;
        private RadioButton radioCurrent;
        private Button btnQueryBuilder;
        private ComboBox cbxStoredQuery;
        private RadioButton radioStoredQuery;
        private RadioButton radioAll;
        private GroupBox gbxSource;
        }
    }
