/*
 * Shows a read-only virtual grid over an import table. The grid knows only the row count, and each
 * cell request goes through GetValue. GetValue finds or loads the server page that holds that row,
 * reads the value and turns RTF text into plain text. Clicking a header sends the sortable columns
 * to the server, clears the page cache and reloads the first page. When the form closes, the
 * active row's index is kept in SelectedIndex, and a double-click on a cell triggers this by
 * closing the form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using MesaApiUi = Mesa.MesaApiUi;

using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinGrid;
using System.Collections;

namespace Mesa.CBImportWizard
{
    public class SampleData : Form
    {
        private MRUFormPosition _mruPosition;

		/// <summary>
		/// Rows per server fetch; GetPageNumber divides row indexes by it, so rows 0 to 99 are page
		/// 0 and row 250 is page 2.
		/// </summary>
		const int pageSize = 100;
		/// <summary>
		/// Upper bound on cached pages; the page added earliest is evicted first, and a cache hit
		/// does not change that order.
		/// </summary>
		const int maxPageCache = 5;
        private MesaApiUi mesaApiUi;
        private List<FieldExpression> _columnList;
        private int _totalRowCount;
        private UltraDataSource dataSource;
        private System.ComponentModel.IContainer components;
        private UltraGrid gridPreview;
        private string _dataBase = String.Empty;
        private string _dataTable = String.Empty;
		private Guid _importFileId = Guid.Empty;

        /// <summary>
        /// Maps a page number to its page; pagesAdded records the order of insertion, so the two
        /// collections together act as a first-in, first-out cache.
        /// </summary>
        private Dictionary<int, ImportDataPage> dataCache = new Dictionary<int, ImportDataPage>(maxPageCache);
        /// <summary>
        /// Not added to the form's controls; GetValue uses it only to convert RTF cell text to
        /// plain text.
        /// </summary>
        private RichTextBox richTextTranslator = new RichTextBox();
        private Queue<int> pagesAdded = new Queue<int>(maxPageCache);

		/// <summary>
		/// Stays -1 unless a row was active when the form closed.
		/// </summary>
		private int selectedIndex = -1;
		public int SelectedIndex
		{
			get
			{
				return this.selectedIndex;
			}
		}


        private SampleData(MesaApiUi mesaApiUi)
        {
            InitializeComponent();

            this.mesaApiUi = mesaApiUi;
			this._mruPosition = new MRUFormPosition(this, "ImportPreview");
        }

        /// <summary>
        /// Reads from a table named ImportTable with an empty database name.
        /// </summary>
        public SampleData(MesaApiUi mesaApiUi, List<FieldExpression> columnList, int totalRowCount)
            : this(mesaApiUi, columnList, totalRowCount, string.Empty, "ImportTable")
		{ }

        public SampleData(MesaApiUi mesaApiUi, List<FieldExpression> columnList, int totalRowCount, string databaseName, string dataTable)
            : this(mesaApiUi)
        {
            this._columnList = columnList;
            this._totalRowCount = totalRowCount;
            this._dataBase = databaseName;
            this._dataTable = dataTable;
        }

        private void SampleData_Load(object sender, EventArgs e)
        {
            InitializeDataSource();
        }

        /// <summary>
        /// Needs a column list and at least one row; otherwise it shows an error and closes the
        /// form during Load.
        /// </summary>
        private void InitializeDataSource()
        {
            if (this._columnList != null && this._totalRowCount > 0)
            {
                this.InitializeDataSource(this._columnList, this._totalRowCount);
            }
            else
            {
                MesaUtilities.MesaUtils.ShowErrMsg("Unable to load the import data preview");
                this.Close();
            }
        }

        private void InitializeDataSource(List<FieldExpression> columnList, int totalRowCount)
        {
            try
            {
                // Suspends grid painting while the columns and row count change; the finally block
                // resumes it even if setup throws.
                this.gridPreview.BeginUpdate();

                this.dataSource = new UltraDataSource();

                if (columnList != null)
                {
                    for (int i = 0; i < columnList.Count; i++)
                    {
                        AddDataColumn(columnList[i]);
                    }
                }

                SetDataSource(totalRowCount);
            }
            finally
            {
                this.gridPreview.EndUpdate();
            }
        }

        private void AddDataColumn(FieldExpression curColumn)
        {
            // Parent-source fields get no column. The Tag keeps the FieldExpression so the sort
            // handler can map a grid column back to it.
            if (!curColumn.IsParentSourceField)
            {
                this.dataSource.Band.Columns.Add(curColumn.Field, curColumn.DataType).Tag = curColumn;
            }
        }

        private void SetDataSource(int totalRowCount)
        {
            if (totalRowCount > 0)
            {
                // Only the count is set here; no row data is loaded, and cell values arrive on
                // demand through CellDataRequested.
                this.dataSource.Rows.SetCount(totalRowCount);

                // N0 adds group separators, so 12345 rows appear as 12,345 in the title under an
                // English culture.
                this.Text = string.Format("View Source - {0} Records", totalRowCount.ToString("N0"));
            }
            else
            {
                this.Text = "Import Data";
            }

            this.dataSource.ReadOnly = true;

            this.dataSource.CellDataRequested += new CellDataRequestedEventHandler(this.dataSource_CellDataRequested);

            this.gridPreview.DataSource = this.dataSource;
        }


        private void WhenFormClosed(object sender, FormClosedEventArgs e)
        {
			ProcessForm();
        }

		private void ProcessForm()
		{
			// Reads the active row, not the selected rows; with no active row, SelectedIndex keeps
			// its earlier value.
			if (this.gridPreview.ActiveRow != null)
			{
				this.selectedIndex = this.gridPreview.ActiveRow.Index;
			}
		}

		private void WhenGridPreviewIsDoubleClickedOnACell(object sender, DoubleClickCellEventArgs e)
		{
			// Closing raises FormClosed, which records the double-clicked row as the selection.
			this.Close();
		}
	

        private void dataSource_CellDataRequested(object sender, CellDataRequestedEventArgs e)
        {
            // With caching off, the grid keeps no copy of its own and asks again next time, so the
            // ImportDataPage objects stay the store of fetched values.
            e.CacheData = false;
            e.Data = this.GetValue(e.Row.Index, e.Column.Key);
        }



        private object GetValue(int rowIndex, string columnName)
        {
            object result = DBNull.Value;
            ImportDataPage curPage = this.GetPage(rowIndex);

            if (curPage != null)
            {
                result = curPage.GetValue(rowIndex, columnName);

                // An ArgumentException from malformed RTF leaves the raw string as the cell value.
                try
                {
                    if (result != null && result != DBNull.Value && result is string)
                    {
                        string cellText = (string)result;
                        // A cell starting with an RTF header is loaded into the rich text box, and
                        // its plain Text replaces the markup.
                        if (cellText.StartsWith("{\\rtf"))
                        {
                            this.richTextTranslator.Rtf = cellText;
                            result = richTextTranslator.Text;
                        }
                    }
                }
                catch (ArgumentException)
                {
                    // ignore text manipulation that can occur when previewing certain textareas
                }
            }

            return result;
        }

        private ImportDataPage GetPage(int rowIndex)
        {
            ImportDataPage result = null;

            if ( rowIndex >= 0 && rowIndex < this.dataSource.Rows.Count )
            {
                int pageNumber = GetPageNumber( rowIndex );

                if ( dataCache.ContainsKey( pageNumber ) )
                {
                    result = dataCache[ pageNumber ];
                }
                else
                {
                    result = this.GetPageFromServer(pageNumber);
                }
            }

            return result;
        }

        private ImportDataPage GetPageFromServer(int pageNumber)
        {
            return GetPageFromServer(pageNumber, null);
        }

        private ImportDataPage GetPageFromServer(List<FieldExpression> sortColumns)
        {
            return GetPageFromServer(0, sortColumns);
        }

        private ImportDataPage GetPageFromServer(int pageNumber, List<FieldExpression> sortColumns)
        {
            ImportDataPage result = null;

            Cursor.Current = Cursors.WaitCursor;

            try
            {
                int firstRecord = 0;
                DataTable importedData = null;

                // An unsorted fetch uses the page's own offset, so page 3 starts at record 300.
                if (sortColumns == null || sortColumns.Count == 0)
                {
                    firstRecord = pageNumber * pageSize;
                    importedData = this.mesaApiUi.Import_GetDataPage(this._dataBase, this._dataTable, firstRecord, pageSize);
                }
                else
                {
                    // A new sort order makes every cached page stale, so both collections are
                    // emptied and the first sorted page is fetched and stored as page 0 at record
                    // 0.
                    this.pagesAdded.Clear();
                    this.dataCache.Clear();

                    importedData = this.mesaApiUi.Import_GetSortedDataPage(this._dataBase, this._dataTable, pageSize, sortColumns);
                }

                result = new ImportDataPage(importedData, firstRecord, pageSize);

                //manage page cache
                while (pagesAdded.Count >= maxPageCache)
                {
                    int frontPageNum = pagesAdded.Dequeue();
                    if (dataCache.ContainsKey(frontPageNum))
                    {
                        dataCache.Remove(frontPageNum);
                    }
                }
                dataCache.Add(pageNumber, result);
                pagesAdded.Enqueue(pageNumber);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            return result;
        }

        private int GetPageNumber(int rowIndex)
        {
            return (rowIndex / pageSize);
        }

        private void gridPreview_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            if (this._columnList != null)
            {
                UltraGridBand band = e.Layout.Bands[0];

                for (int i = 0; i < this._columnList.Count; i++)
                {
                    this.SetColumnCaption(band, this._columnList[i]);
                }
            }
        }

        private void SetColumnCaption(UltraGridBand band, FieldExpression curCol)
        {
            UltraGridColumn col = null;

            if (InfragisticsWork.GetBandColumn(band, curCol.Field, ref col))
            {
                col.Header.Caption = curCol.DisplayName;
                if (!curCol.CanSort)
                {
                    col.SortIndicator = SortIndicator.Disabled;
                }

                if (col.Key.ToLower() == "recordid")
                {
                    col.Hidden = true;
                }
            }
        }

        private void gridPreview_AfterSortChange(object sender, BandEventArgs e)
		{
			UltraGridColumn column = null;
			FieldExpression fieldExpr = null;
			// Walks the band's sorted columns in order and skips any that are absent from the data
			// source. A column that cannot sort, or has no FieldExpression tag, has its indicator
			// cleared, and the whole sort is dropped without a server call.
			List<FieldExpression> sortCols = new List<FieldExpression>(e.Band.SortedColumns.Count);

			for (int i = 0; i < e.Band.SortedColumns.Count; i++)
			{
				column = e.Band.SortedColumns[i];
				if(this.dataSource.Band.Columns.Exists(column.Key))
				{
					fieldExpr = this.dataSource.Band.Columns[column.Key].Tag as FieldExpression;
					if (fieldExpr != null && fieldExpr.CanSort)
					{
						// The direction is written onto the tagged FieldExpression, so it travels
						// with the sort list sent to the server.
						fieldExpr.SortDescending = (column.SortIndicator == SortIndicator.Descending);
						sortCols.Add(fieldExpr);
					}
					else
					{
						column.SortIndicator = SortIndicator.None;
						return;
					}
				}
			}

			if (sortCols.Count > 0)
			{
				this.GetPageFromServer(sortCols);
			}
		}
		

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }




      
        /// <summary>
        /// Designer layout. It builds a load-on-demand grid that fills the form, with single-row
        /// selection by clicking any cell and ExternalSortMulti headers, so sorting is left to
        /// AfterSortChange. It also wires the form and grid event handlers.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();



            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();

            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            this.gridPreview = new Infragistics.Win.UltraWinGrid.UltraGrid();


            ((System.ComponentModel.ISupportInitialize)(this.gridPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // gridPreview
            // 
            appearance1.BackColor = System.Drawing.SystemColors.Window;
            appearance1.BorderColor = System.Drawing.SystemColors.InactiveCaption;
            this.gridPreview.DisplayLayout.Appearance = appearance1;
            this.gridPreview.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.gridPreview.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance2.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance2.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance2.BorderColor = System.Drawing.SystemColors.Window;
            this.gridPreview.DisplayLayout.GroupByBox.Appearance = appearance2;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.gridPreview.DisplayLayout.GroupByBox.BandLabelAppearance = appearance3;
            this.gridPreview.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.gridPreview.DisplayLayout.GroupByBox.Hidden = true;
            appearance5.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance5.BackColor2 = System.Drawing.SystemColors.Control;
            appearance5.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance5.ForeColor = System.Drawing.SystemColors.GrayText;
            this.gridPreview.DisplayLayout.GroupByBox.PromptAppearance = appearance5;
            this.gridPreview.DisplayLayout.LoadStyle = Infragistics.Win.UltraWinGrid.LoadStyle.LoadOnDemand;
            this.gridPreview.DisplayLayout.MaxColScrollRegions = 1;
            this.gridPreview.DisplayLayout.MaxRowScrollRegions = 1;
            appearance8.BackColor = System.Drawing.SystemColors.Window;
            appearance8.ForeColor = System.Drawing.SystemColors.ControlText;
            this.gridPreview.DisplayLayout.Override.ActiveCellAppearance = appearance8;
            appearance10.BackColor = System.Drawing.SystemColors.Highlight;
            appearance10.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.gridPreview.DisplayLayout.Override.ActiveRowAppearance = appearance10;
            this.gridPreview.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.Dotted;
            this.gridPreview.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.Dotted;
            appearance11.BackColor = System.Drawing.SystemColors.Window;
            this.gridPreview.DisplayLayout.Override.CardAreaAppearance = appearance11;
            appearance12.BorderColor = System.Drawing.SystemColors.ControlLight;
            appearance12.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.gridPreview.DisplayLayout.Override.CellAppearance = appearance12;
            this.gridPreview.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            this.gridPreview.DisplayLayout.Override.CellPadding = 0;
            appearance13.BackColor = System.Drawing.SystemColors.Control;
            appearance13.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance13.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance13.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance13.BorderColor = System.Drawing.SystemColors.Window;
            this.gridPreview.DisplayLayout.Override.GroupByRowAppearance = appearance13;
            appearance14.TextHAlignAsString = "Left";
            this.gridPreview.DisplayLayout.Override.HeaderAppearance = appearance14;
            this.gridPreview.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.ExternalSortMulti;
            this.gridPreview.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            this.gridPreview.DisplayLayout.Override.MaxSelectedRows = 1;
            appearance15.BackColor = System.Drawing.SystemColors.Window;
            appearance15.BorderColor = System.Drawing.SystemColors.ControlLight;
            this.gridPreview.DisplayLayout.Override.RowAppearance = appearance15;
            this.gridPreview.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.gridPreview.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            appearance16.BackColor = System.Drawing.SystemColors.ControlLight;
            this.gridPreview.DisplayLayout.Override.TemplateAddRowAppearance = appearance16;
            this.gridPreview.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToLastItem;
            this.gridPreview.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.gridPreview.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.gridPreview.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.gridPreview.Dock = DockStyle.Fill;
            this.gridPreview.Location = new System.Drawing.Point(0, 0);
            this.gridPreview.Name = "gridPreview";
            this.gridPreview.Size = new System.Drawing.Size(523, 328);
            this.gridPreview.TabIndex = 0;
            this.gridPreview.Text = "ultraGrid1";
            this.gridPreview.AfterSortChange += new Infragistics.Win.UltraWinGrid.BandEventHandler(this.gridPreview_AfterSortChange);
            this.gridPreview.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.gridPreview_InitializeLayout);
            this.gridPreview.DoubleClickCell += new Infragistics.Win.UltraWinGrid.DoubleClickCellEventHandler(this.WhenGridPreviewIsDoubleClickedOnACell);
            // 
            // SampleData
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(523, 328);
            this.Controls.Add(this.gridPreview);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(458, 236);
            this.Name = "SampleData";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "View Source";
            this.Load += new System.EventHandler(this.SampleData_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.WhenFormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.gridPreview)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
