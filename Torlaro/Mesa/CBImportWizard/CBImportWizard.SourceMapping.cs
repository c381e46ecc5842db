/*
 * Fills the import wizard's table picker and source-field tree from the import API, according to
 * the import type. It shows one sample row of import data beside the source fields and the mapped
 * fields. It also keeps each source field's IsMapped flag in step with the field maps held by the
 * import objects in objectList. A new table in the combo reloads the source list, rechecks the
 * flags and selects a default object. Clearing works from both sides: from a source field it
 * strips matching maps from the objects, and from a mapping row it clears the map and then
 * re-derives the source flag. Shared state includes objectList, tableList, the trees' DataSource
 * lists, the supressEvents flag and tvMapping.Tag, which holds the current sample row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Infralution.Controls.VirtualTree;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinTree;
using Mesa.ApiUi;
using Mesa.Ui;
using MesaUtilities;
using Column = Infralution.Controls.VirtualTree.Column;
using Timer = System.Windows.Forms.Timer;


namespace Mesa.CBImportWizard
{
    public partial class CBImportWizard : Form
    {
        /// <summary>
        /// Rebuilds the table combo from tableList's main tables inside BeginUpdate/EndUpdate, then
        /// sets the source label and column captions for the current import type. EndUpdate sits in
        /// finally so the combo is never left frozen if loading throws.
        /// </summary>
        void LoadImportTables()
        {
            ultraCboTables.BeginUpdate();
            try
            {

                ultraCboTables.Items.Clear();
                if (tableList != null)
                {
                    List<ImportDataTable> tables = tableList.GetMainTables();
                    for (int i = 0; i < tables.Count; i++)
                    {
                        ultraCboTables.Items.Add(tables[i]);
                    }
                }

                // Example: with no tables the combo and label are hidden; with one table the combo
                // shows but is disabled, since there is nothing to switch to; with two or more it
                // is enabled.
                ultraCboTables.Visible = ultraCboTables.Items.Count > 0;
                ultraCboTables.Enabled = ultraCboTables.Items.Count > 1;
                lblSourceFields.Visible = ultraCboTables.Visible;

                lblSourceFields.Text = GetSourceLabel();

                // Selecting index 0 only when visible guarantees there is at least one item, so
                // the index is valid.
                if (ultraCboTables.Visible)
                {
                    ultraCboTables.SelectedIndex = 0;
                }

                UploadFileType typeOfImport = GetImportType();
                // Fallback caption for any import type not handled in the switch below; both the
                // mapping column and the source column get the same caption.
                String columnCaption = "Field Name";
                switch (typeOfImport)
                {
                    case UploadFileType.Csv:
                        columnCaption = "CSV Fields";
                        break;
                    case UploadFileType.ACT:
                        columnCaption = "ACT! Fields";
                        break;
                    case UploadFileType.GoldMine:
                        columnCaption = "Goldmine Fields";
                        break;
                    case UploadFileType.dBase:
                        columnCaption = "DBF Fields";
                        break;
                    default:
                        break;
                }
                this.colSourceDisplay.Caption = columnCaption;
                this.colSource.Caption = columnCaption;
            }
            finally
            {
                ultraCboTables.EndUpdate();
            }
        }

        /// <summary>
        /// Delegates to the static overload so the label text can also be worked out without a form
        /// instance.
        /// </summary>
        string GetSourceLabel()
        {
            return GetSourceLabel(GetImportType());
        }

        public static string GetSourceLabel(UploadFileType typeOfImport)
        {
            if (typeOfImport == UploadFileType.ACT)
            {
                return "ACT! source:";
            }

            return "Source:";
        }

        /// <summary>
        /// Yields null when nothing is selected or the value is not an ImportDataTable. Callers
        /// treat null as having no selected table: GetSampleData then skips its table check, and
        /// GetImportDataRow falls back to a fixed table name.
        /// </summary>
        public ImportDataTable GetDataTable()
        {
            return ultraCboTables.Value as ImportDataTable;
        }

        /// <summary>
        /// Fetches the schema for the current import type: CSV, dBase and GoldMine read by
        /// importDataFileId, while ACT needs the table selected in the combo. With ACT and no
        /// table, or an unlisted type, sourceList stays null and recordCount stays 0. The tree is
        /// bound even then, the navigator is reset to the first record and the previews are
        /// refreshed.
        /// </summary>
        void LoadSourceFieldList()
        {

            int recordCount = 0;

            ImportDataTable curTable = null;
            List<FieldExpression> sourceList = null;

            switch (selectedImportType)
            {
                case UploadFileType.Csv:
                    sourceList = mesaApiUI.Import_GetCsvFileSchema(importDataFileId, out recordCount);
                    break;
                case UploadFileType.GoldMine:
                case UploadFileType.dBase:
                    mesaApiUI.Import_GetDbfFileSchema(importDataFileId, out sourceList, out recordCount);
                    break;
                case UploadFileType.ACT:
                    curTable = GetDataTable();
                    if (curTable != null)
                    {
                        mesaApiUI.Import_GetDataTableSchema(_databaseName, tableList, curTable.TableName,
                                                            out sourceList, out recordCount);
                    }
                    break;
                default:

                    break;
            }


            tvSource.DataSource = sourceList;

            // The record count that comes back with the schema sizes the navigator, whose current
            // index is later handed to GetImportDataRow.
            navActualData.Count = recordCount;
            navActualData.GoToFirst();

            UpdatePreviews();

        }

        /// <summary>
        /// Turns each column of mainTable into a FieldExpression, leaving out the "recordid"
        /// column; the check is ordinal and case-sensitive. Example: with a parent whose NamePlural
        /// is "Contacts" and a current table whose NamePlural is "Notes", TableDisplayName becomes
        /// "Contacts Notes". It returns null rather than an empty list when mainTable is null or
        /// has no columns.
        /// </summary>
        List<FieldExpression> GetSourceFieldList(ImportDataTable curTable, DataTable mainTable, ImportDataTable parentTable)
        {
            List<FieldExpression> fieldList = null;
            if (mainTable != null && mainTable.Columns.Count > 0)
            {
                fieldList = new List<FieldExpression>(mainTable.Columns.Count);
                DataColumn dc;
                FieldExpression newField = null;
                for (int i = 0; i < mainTable.Columns.Count; i++)
                {
                    dc = mainTable.Columns[i];
                    if (dc.ColumnName != "recordid")
                    {
                        newField = new FieldExpression(dc);
                        if (curTable != null)
                        {
                            if (parentTable != null)
                            {
                                newField.TableDisplayName = string.Format(@"{0} {1}", parentTable.NamePlural, curTable.NamePlural);
                            }
                            else
                            {
                                newField.TableDisplayName = curTable.NamePlural;
                            }
                        }
                        fieldList.Add(newField);
                    }
                }
            }
            return fieldList;
        }

        /// <summary>
        /// Builds a parent node for a child table. Its display name joins the parent's possessive
        /// name and the child's plural name, and its children are the child table's columns. The
        /// result is null when any input is null or the child table's name is not found in
        /// tableList.
        /// </summary>
        FieldExpression GetParentSourceField(ImportDataTable parentTable, DataTable childTable)
        {
            FieldExpression parentField = null;
            if (parentTable != null && childTable != null && tableList != null)
            {
                ImportDataTable curTable = tableList.FindByTableName(childTable.TableName);
                if (curTable != null)
                {
                    parentField = new FieldExpression();
                    parentField.DisplayName = string.Format(@"{0} {1}", parentTable.NamePossessive, curTable.NamePlural);
                    parentField.TableName = curTable.TableName;
                    parentField.ChildFields = GetSourceFieldList(curTable, childTable, parentTable);
                }
            }
            return parentField;
        }

        /// <summary>
        /// Binds the object tree and expands the focused row before loading fields. The source
        /// flags are then recomputed over all source fields, because false means fields are not
        /// limited to those already flagged.
        /// </summary>
        void LoadImportObjects()
        {
            tvItems.DataSource = objectList;

            if (tvItems.FocusRow != null)
            {
                tvItems.FocusRow.Expand();
            }
            LoadFields();
            CheckSourceMapping(false);
        }

        /// <summary>
        /// When GetNextKey returns the mapping screen key itself, the page passes without any
        /// check. Otherwise at least one import object must report field mappings, and the loop
        /// stops at the first one that does. An empty or null objectList fails and shows the error
        /// only if showMessage is set.
        /// </summary>
        bool ValidateMappingPage(bool showMessage)
        {
            bool fMapping = false;

            if (GetNextKey(ScreenKeyMapping) != ScreenKeyMapping)
            {

                if (objectList != null && objectList.Count > 0)
                {
                    for (int i = 0; i < objectList.Count; i++)
                    {
                        if (objectList[i].HasFieldMappings(false))
                        {
                            fMapping = true;
                            break;
                        }
                    }
                }
                if (!fMapping && showMessage)
                {
                    MesaUtilities.MesaUtils.ShowErrMsg(String.Format("No fields have been mapped.{0}Please drag and drop one or more fields to the grid.", Environment.NewLine));
                }
            }
            else
            {
                fMapping = true;
            }
            return fMapping;
        }

        /// <summary>
        /// Advances the combo one table, clamped at the last item. Example: with 3 tables at index
        /// 2 it stays at 2. With fewer than two items it does nothing.
        /// </summary>
        private void MoveToNextTable()
        {
            if (ultraCboTables.Items.Count > 1)
            {
                int selectedIndex = ultraCboTables.SelectedIndex + 1;
                if (selectedIndex >= ultraCboTables.Items.Count)
                {
                    selectedIndex = ultraCboTables.Items.Count - 1;
                }
                ultraCboTables.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Steps the combo back one table, clamped at 0. With fewer than two items it does nothing.
        /// </summary>
        private void MoveToPreviousTable()
        {
            if (ultraCboTables.Items.Count > 1)
            {
                int selectedIndex = ultraCboTables.SelectedIndex - 1;
                if (selectedIndex < 0)
                {
                    selectedIndex = 0;
                }
                ultraCboTables.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// While supressEvents is set, only the navigation buttons are refreshed. Otherwise the
        /// source fields of the new table are loaded before the mapping flags are rechecked,
        /// because the check walks tvSource's current list, and only then is a default object
        /// selected.
        /// </summary>
        private void ultraCboTables_ValueChanged(object sender, EventArgs e)
        {
            if (!supressEvents)
            {
                LoadSourceFieldList();
                CheckSourceMapping(false);
                SelectDefaultObject();
            }
            EnableNavButtons();
        }

        /// <summary>
        /// Opens the sample data dialog modally with the navigator's record count. It reads from
        /// the selected table in _databaseName when there is one, otherwise it uses the overload
        /// without a table. After the dialog closes, the navigator moves to the row picked there,
        /// or to the first row when SelectedIndex is negative.
        /// </summary>
        void ShowImportData()
        {
            int count = navActualData.Count;
            SampleData sampleData = null;

            ImportDataTable tblActivity = GetDataTable();
            List<FieldExpression> sourceList = tvSource.DataSource as List<FieldExpression>;

            if (tblActivity != null)
            {
                sampleData = new SampleData(mesaApiUI, sourceList, count, _databaseName, tblActivity.GetTableName());
            }
            else
            {
                sampleData = new SampleData(mesaApiUI, sourceList, count);
            }

            sampleData.ShowDialog(this);
            try
            {
                // With the flag set, any preview refresh reached while the navigator index changes
                // returns at once, because UpdatePreviews checks supressEvents. The flag is reset
                // in finally and one refresh follows at the end.
                supressEvents = true;
                if (sampleData.SelectedIndex >= 0)
                {
                    navActualData.SetIndex(sampleData.SelectedIndex);
                }
                else
                {
                    navActualData.GoToFirst();
                }

            }
            finally
            {
                supressEvents = false;
            }
            UpdatePreviews();
        }

        /// <summary>
        /// While either background worker is busy the dialog is not opened. Instead the loading
        /// panel is shown and the request is recorded in showPreviewForm.
        /// </summary>
        private void lnkViewSource_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (sqlUploadWorker.IsBusy || prepareDataWorker.IsBusy)
            {
                pnlLoading.Visible = true;
                showPreviewForm = true;
                return;
            }
            ShowImportData();
        }

        private void NavigationActualDataIndexChanged(object sender, NavigationControlEventArgs e)
        {
            UpdatePreviews();
        }

        /// <summary>
        /// Switches the mapping grid between its source-display column and its sample-data column
        /// according to the preview checkbox, then pushes sample values into both trees. The whole
        /// method is skipped while supressEvents is set.
        /// </summary>
        void UpdatePreviews()
        {
            if (!supressEvents)
            {
                this.navActualData.Visible = this.chkShowPreview.Checked;

                bool showPreview = this.chkShowPreview.Checked;

                // While a worker is busy, preview counts as off for this pass even when the box is
                // checked, and the loading panel stays visible.
                if (!showPreview)
                {
                    pnlLoading.Visible = false;
                }
                else if (sqlUploadWorker.IsBusy || prepareDataWorker.IsBusy)
                {
                    pnlLoading.Visible = true;
                    showPreview = false;
                }


                // Layout is suspended during the column swap and resumed in finally, so an
                // exception cannot leave either tree suspended.
                tvSource.SuspendLayout();
                tvMapping.SuspendLayout();
                try
                {
                    // Columns are swapped only when their state disagrees with showPreview.
                    // Example: preview is on but colSourceDisplay is still active, so the sample
                    // columns are activated and colSourceDisplay is deactivated. The AutoFitWeight
                    // of the column being hidden is copied to the one being shown, so the visible
                    // column keeps the same share of the width.
                    if ((showPreview && tvMapping.Columns["colSourceDisplay"].Active) || (!showPreview && tvMapping.Columns["colSampleData2"].Active))
                    {
                        tvSource.Columns["colSampleData"].Active = showPreview;
                        tvMapping.Columns["colSampleData2"].Active = showPreview;
                        tvMapping.Columns["colSourceDisplay"].Active = !showPreview;
                        if (showPreview)
                        {
                            tvMapping.Columns["colSampleData2"].AutoFitWeight = tvMapping.Columns["colSourceDisplay"].AutoFitWeight;
                        }
                        else
                        {
                            tvMapping.Columns["colSourceDisplay"].AutoFitWeight = tvMapping.Columns["colSampleData2"].AutoFitWeight;
                        }
                    }
                }
                finally
                {
                    tvSource.ResumeLayout();
                    tvMapping.ResumeLayout();
                }

                // With preview off, dataRow stays null. The source tree then keeps its old sample
                // values and is only redrawn, the mapping grid skips sample lookups, and
                // tvMapping.Tag is set to null.
                DataRow dataRow = null;
                if (showPreview)
                {
                    dataRow = GetImportDataRow(navActualData.CurrentIndex);
                }
                UpdateSourceTreeWithSampleData(dataRow);
                UpdateMappingTreeWithSampleData(dataRow);
            }
        }

        /// <summary>
        /// Asks the API for a one-row page at rowIndex and returns its first row, or null when the
        /// page is null or empty. With no table selected it reads "ImportTable". The wait cursor is
        /// restored in finally even if the call throws.
        /// </summary>
        DataRow GetImportDataRow(int rowIndex)
        {
            DataRow dataRow = null;

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                ImportDataTable tblActivity = GetDataTable();
                string tableName = string.Empty;
                if (tblActivity != null)
                {
                    tableName = tblActivity.GetTableName();
                }
                else
                {
                    tableName = "ImportTable";
                }


                DataTable table = mesaApiUI.Import_GetDataPage(_databaseName, tableName, rowIndex, 1);
                if (table != null && table.Rows.Count > 0)
                {
                    dataRow = table.Rows[0];
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            return dataRow;
        }

        /// <summary>
        /// Returns the text of sourceField's column in dr. The result is empty when dr or the field
        /// is null, the field name is empty, or the row has no such column. A fixed message comes
        /// back instead when the field belongs to a table other than the selected one; that
        /// comparison ignores case.
        /// </summary>
        string GetSampleData(DataRow dr, FieldExpression sourceField)
        {
            string returnString = string.Empty;
            if (dr != null && sourceField != null && !string.IsNullOrEmpty(sourceField.Field))
            {
                ImportDataTable tblActivity = GetDataTable();
                // Fields of child tables built by GetParentSourceField carry the child's
                // TableName, so they take this branch when the selected table is the main table.
                if (tblActivity != null && !sourceField.TableName.Equals(tblActivity.TableName, StringComparison.CurrentCultureIgnoreCase))
                {
                    returnString = "A preview is not available";
                }
                else
                {
                    string name = sourceField.Field;
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (dr.Table.Columns.Contains(name))
                        {
                            returnString = MesaUtilsBase.ParseString(dr[name]);
                            //check to see if this is RTF data - show text only
                            try
                            {
                                // RTF values are turned into plain text through
                                // richTextTranslator. The text is also written back into dr, so
                                // later lookups on the same row, including the row held in
                                // tvMapping.Tag, read the plain text directly.
                                if (!string.IsNullOrEmpty(returnString) && returnString.StartsWith(@"{\rtf"))
                                {
                                    richTextTranslator.Rtf = returnString;
                                    returnString = richTextTranslator.Text;
                                    dr[name] = returnString;
                                }

                            }
                            catch (ArgumentException)
                            {
                                //corrupted data - just leave it alone
                            }

                        }
                    }
                }
            }
            return returnString;
        }

        /// <summary>
        /// When dataRow is null the sample values are left as they are, but the rows are still
        /// redrawn.
        /// </summary>
        void UpdateSourceTreeWithSampleData(DataRow dataRow)
        {
            if (dataRow != null)
            {
                List<FieldExpression> sourceList = tvSource.DataSource as List<FieldExpression>;
                UpdateSourceTreeWithSampleData(dataRow, sourceList);
            }
            tvSource.UpdateRows();
        }

        /// <summary>
        /// Walks the source fields depth first, filling SampleData for each field before descending
        /// into its ChildFields. A null ChildFields ends that branch through the null check at the
        /// top.
        /// </summary>
        void UpdateSourceTreeWithSampleData(DataRow dataRow, List<FieldExpression> sourceList)
        {
            if (sourceList != null)
            {
                FieldExpression sourceField = null;
                for (int i = 0; i < sourceList.Count; i++)
                {
                    sourceField = sourceList[i];
                    sourceField.SampleData = GetSampleData(dataRow, sourceField);
                    UpdateSourceTreeWithSampleData(dataRow, sourceField.ChildFields);
                }
            }
        }

        /// <summary>
        /// Reuses the row stored in tvMapping.Tag by the overload below, so the grid can be
        /// refreshed without fetching the row again.
        /// </summary>
        void UpdateMappingTreeWithSampleData()
        {
            DataRow dataRow = tvMapping.Tag as DataRow;
            UpdateMappingTreeWithSampleData(dataRow);
        }

        /// <summary>
        /// Stores the row in Tag before filling the grid, so later parameterless refreshes use the
        /// same sample row.
        /// </summary>
        void UpdateMappingTreeWithSampleData(DataRow dataRow)
        {
            tvMapping.Tag = dataRow;
            List_FieldMaps fieldList = tvMapping.DataSource as List_FieldMaps;
            UpdateSampleData(dataRow, fieldList);
            tvMapping.UpdateRows();
        }

        /// <summary>
        /// Walks the field maps recursively: parent maps only pass their ChildFields down, while
        /// each leaf gets a sample value when a row exists. UpdateSourceData runs for leaves even
        /// without a row. The selected table is read once for each list level.
        /// </summary>
        void UpdateSampleData(DataRow dataRow, List_FieldMaps fieldList)
        {
            if (fieldList != null)
            {
                var currentTable = GetDataTable();
                FieldMap curField = null;
                for (int i = 0; i < fieldList.Count; i++)
                {
                    curField = fieldList[i];
                    if (curField.IsParentFieldMap)
                    {
                        UpdateSampleData(dataRow, curField.ChildFields);
                    }
                    else
                    {
                        if (dataRow != null)
                        {
                            UpdateFieldSampleData(dataRow, curField);
                        }
                        UpdateSourceData(ref curField, currentTable);
                    }
                }
            }
        }

        /// <summary>
        /// Parent maps recurse into their children. A static string source shows its literal text
        /// as the sample; any other source is looked up in the row.
        /// </summary>
        void UpdateFieldSampleData(DataRow dataRow, FieldMap curField)
        {
            if (curField.IsParentFieldMap)
            {
                for (int i = 0; i < curField.ChildFields.Count; i++)
                {
                    UpdateFieldSampleData(dataRow, curField.ChildFields[i]);
                }
                return;
            }

            if (curField.SourceField.IsStaticString)
            {
                curField.SampleData = curField.SourceField.Field;
                return;
            }
            curField.SampleData = GetSampleData(dataRow, curField.SourceField);
        }

        FieldExpression GetSelectedSourceField()
        {
            return tvSource.SelectedItem as FieldExpression;
        }

        /// <summary>
        /// The root row has no parent, and its item is the bound list itself, so its children are
        /// the main table's fields. Deeper rows take their FieldExpression's ChildFields, which may
        /// be null for a leaf.
        /// </summary>
        private void tvSource_GetChildren(object sender, GetChildrenEventArgs e)
        {
            List<FieldExpression> childFields = null;
            if (e.Row.ParentRow == null)
            {
                //load main table fields
                childFields = e.Row.Item as List<FieldExpression>;
            }
            else
            {
                FieldExpression source = e.Row.Item as FieldExpression;
                if (source != null)
                {
                    childFields = source.ChildFields;
                }
            }
            e.Children = childFields;
        }

        private void tvSource_GetAllowRowDrag(object sender, GetAllowRowDragEventArgs e)
        {
            e.AllowDrag = true;
        }

        /// <summary>
        /// True when the field itself is flagged or any descendant is. The recursion stops at the
        /// first hit. Null input gives false.
        /// </summary>
        bool IsMapped(FieldExpression sourceField)
        {
            bool fIsMapped = false;
            if (sourceField != null)
            {
                if (sourceField.IsMapped)
                {
                    fIsMapped = true;
                }
                else
                {
                    if (sourceField.IsParentSourceField)
                    {
                        for (int i = 0; i < sourceField.ChildFields.Count; i++)
                        {
                            fIsMapped = IsMapped(sourceField.ChildFields[i]);
                            if (fIsMapped)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return fIsMapped;
        }

        /// <summary>
        /// DesktopBounds and MousePosition are both in screen coordinates, so the drag is cancelled
        /// as soon as the cursor moves past any edge of the form.
        /// </summary>
        private void TreeviewSourceQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            //if mouse is leaving the form set the drag action to cancel
            if (MousePosition.X < DesktopBounds.Left || MousePosition.X > DesktopBounds.Right || MousePosition.Y < DesktopBounds.Top || MousePosition.Y > DesktopBounds.Bottom)
            {
                e.Action = DragAction.Cancel;
            }
        }

        private void TreeviewSourceSelectionChanged(object sender, EventArgs e)
        {
            SelectItemsInMappingGrid();
        }

        /// <summary>
        /// Redraws the row, then its parent when the parent is not the root (Level &gt; 0), then
        /// its children. This keeps a parent node's display in step after a child's flag changes.
        /// </summary>
        void UpdateSourceRow(Row sourceRow)
        {
            tvSource.UpdateRowData(sourceRow);
            if (sourceRow.ParentRow != null && sourceRow.ParentRow.Level > 0)
            {
                tvSource.UpdateRowData(sourceRow.ParentRow);
            }
            sourceRow.UpdateChildren(true, true);
        }

        void ButtonResetSettingsClick(object sender, EventArgs e)
        {
            ClearSourceMappingAll();
        }

        /// <summary>
        /// Each top-level field is cleared without its own refresh, and both trees are redrawn once
        /// at the end instead of after every field.
        /// </summary>
        void ClearSourceMappingAll()
        {
            //clear all sources
            List<FieldExpression> sourceList = tvSource.DataSource as List<FieldExpression>;
            if (sourceList != null)
            {
                for (int i = 0; i < sourceList.Count; i++)
                {
                    ClearSourceMapping(sourceList[i], false);
                }

                tvSource.UpdateRows();
                tvMapping.UpdateRows();
            }
        }

        /// <summary>
        /// Clears the focused source row, then refreshes that row with its parent and children, and
        /// redraws the whole mapping grid.
        /// </summary>
        void ClearSourceMappingSelected()
        {
            if (tvSource.FocusRow != null)
            {
                ClearSourceMapping(tvSource.FocusRow.Item as FieldExpression, false);
                UpdateSourceRow(tvSource.FocusRow);
                tvMapping.UpdateRows();
            }
        }

        /// <summary>
        /// Resets IsMapped, and for a parent field recurses into its children. For a leaf, every
        /// map that references the field is removed from each object's FieldMappings. For the
        /// object focused in tvItems, the grid's own list is also passed with removeFromList false,
        /// which blanks matching sources instead of removing rows.
        /// </summary>
        void ClearSourceMapping(FieldExpression sourceItem, bool updateRows)
        {
            if (sourceItem != null)
            {
                sourceItem.IsMapped = false;

                if (sourceItem.IsParentSourceField)
                {
                    for (int i = 0; i < sourceItem.ChildFields.Count; i++)
                    {
                        ClearSourceMapping(sourceItem.ChildFields[i], false);
                    }
                }
                else
                {
                    ImportObjectNew selectedObject = GetSelectedImportObject();
                    ImportObjectNew curObject = null;

                    for (int i = 0; i < objectList.Count; i++)
                    {
                        curObject = objectList[i];
                        if (ClearSourceMapping(curObject.FieldMappings, sourceItem, true))
                        {
                            if (curObject == selectedObject)
                            {
                                ClearSourceMapping(tvMapping.DataSource as List_FieldMaps, sourceItem, false);
                            }
                        }
                    }
                }

                if (updateRows)
                {
                    tvSource.UpdateRows();
                    tvMapping.UpdateRows();
                }
            }
        }

        /// <summary>
        /// Walks the list backwards so RemoveAt never shifts an index not yet visited. Example:
        /// with matches at 1 and 3 of 5 entries, 3 is removed first and index 1 still points at the
        /// right map. Parent maps are searched through their children and then checked with
        /// CheckParentField. A null source or list gives false.
        /// </summary>
        bool ClearSourceMapping(List_FieldMaps fieldMapList, FieldExpression source, bool removeFromList)
        {
            bool fCleared = false;
            if (source != null && fieldMapList != null)
            {
                FieldMap curField;
                for (int i = fieldMapList.Count - 1; i >= 0; i--)
                {
                    curField = fieldMapList[i];
                    if (source.Equals(curField.SourceField))
                    {
                        if (removeFromList)
                        {
                            fieldMapList.RemoveAt(i);
                        }
                        else
                        {
                            curField.SourceField.Clear();
                        }
                        fCleared = true;
                    }
                    // ReSharper disable once InvertIf
                    if (curField.IsParentFieldMap)
                    {
                        if (ClearSourceMapping(curField.ChildFields, source, removeFromList))
                        {
                            fCleared = true;
                        }
                        CheckParentField(curField);
                    }
                }
            }
            return fCleared;
        }

        /// <summary>
        /// Recomputes IsMapped for the top-level source fields. With onlyCheckMappedFields set,
        /// fields that are not flagged themselves or through a descendant are skipped. The tree is
        /// redrawn once, and only if some flag changed.
        /// </summary>
        bool CheckSourceMapping(bool onlyCheckMappedFields)
        {
            bool fCleared = false;

            List<FieldExpression> sourceList = tvSource.DataSource as List<FieldExpression>;
            if (sourceList != null)
            {
                FieldExpression curField = null;
                for (int i = 0; i < sourceList.Count; i++)
                {
                    curField = sourceList[i];
                    if (((!onlyCheckMappedFields) || IsMapped(curField)) && CheckSourceMapping(ref curField))
                    {
                        fCleared = true;
                    }

                }
            }

            if (fCleared)
            {
                tvSource.UpdateRows();
            }

            return fCleared;
        }

        /// <summary>
        /// Parent fields only recurse. A leaf's flag is set to whether any object still maps it,
        /// and the method reports true when any leaf's flag changed value.
        /// </summary>
        bool CheckSourceMapping(ref FieldExpression source)
        {
            bool fSet = false;
            if (source != null)
            {
                if (source.IsParentSourceField)
                {
                    FieldExpression childField = null;
                    for (int i = 0; i < source.ChildFields.Count; i++)
                    {
                        childField = source.ChildFields[i];
                        if (CheckSourceMapping(ref childField))
                        {
                            fSet = true;
                        }
                    }
                }
                else
                {
                    bool newValue = SourceIsMapped(source);
                    if (newValue != source.IsMapped)
                    {
                        source.IsMapped = newValue;
                        fSet = true;
                    }
                }
            }
            return fSet;
        }

        /// <summary>
        /// Finds the tree row for sourceMap and unflags it when no object maps it any longer.
        /// Static strings never appear in the tree, so they are skipped.
        /// </summary>
        bool CheckSourceMappingField(FieldExpression sourceMap)
        {
            bool Changed = false;

            if (sourceMap.IsStaticString)
            {
                //can never be static
                //so don't even look for it
                return false;
            }

            Row tvRow = null;
            var currentTable = GetDataTable();
            FieldExpression sourceField = null;
            // When the selected table differs from the field's table but matches its ParentTable,
            // the field sits under a parent node. The parent is found through a copy with Field
            // emptied, then the child row is found under it. If neither table matches, no row is
            // found and nothing changes. With no selected table, the top level is searched
            // directly.
            if (currentTable != null && !MesaUtilsBase.StringsAreEqual(currentTable.TableName, sourceMap.TableName))
            {
                if (MesaUtilsBase.StringsAreEqual(currentTable.TableName, sourceMap.ParentTable))
                {
                    FieldExpression searchField = new FieldExpression(sourceMap);
                    searchField.Field = string.Empty; //clear field
                    //looking for parent field
                    tvRow = tvSource.FindRow(searchField);
                    if (tvRow != null)
                    {
                        //look for child field
                        tvRow = tvRow.ChildRow(sourceMap);
                    }
                }
            }
            else
            {
                tvRow = tvSource.FindRow(sourceMap);
            }

            if (tvRow != null)
            {
                sourceField = tvRow.Item as FieldExpression;
            }

            // This path only clears flags, never sets them, since removing a map cannot make a
            // field mapped.
            if (sourceField != null && tvRow != null && sourceField.IsMapped && !SourceIsMapped(sourceField))
            {
                Changed = true;
                sourceField.IsMapped = false;
                UpdateSourceRow(tvRow);
            }

            return Changed;
        }

        /// <summary>
        /// The "SetUTC" key marks the selected source fields as UTC; any other key clears the mark.
        /// Each selected row is handled in turn.
        /// </summary>
        void SetSourceFieldDateTypeSelected(string toolKey)
        {
            if (tvSource.SelectedRows.Count > 0)
            {
                bool fIsUTC = false;
                if (MesaUtilsBase.StringsAreEqual(toolKey, "SetUTC"))
                {
                    fIsUTC = true;
                }
                Row row;
                for (int i = 0; i < tvSource.SelectedRows.Count; i++)
                {
                    row = tvSource.SelectedRows[i];
                    SetSourceFieldDateType(row.Item as FieldExpression, fIsUTC);
                }

            }
        }

        /// <summary>
        /// Sets the UTC flag on the field and on the matching map sources in every import object.
        /// For the focused object the grid's own list is updated as well, so the grid shows the
        /// change.
        /// </summary>
        void SetSourceFieldDateType(FieldExpression sourceField, bool setIsUtc)
        {
            if (sourceField != null)
            {
                sourceField.IsUtcDate = setIsUtc;

                ImportObjectNew selectedObject = GetSelectedImportObject();
                ImportObjectNew curObject = null;

                for (int i = 0; i < objectList.Count; i++)
                {
                    curObject = objectList[i];
                    if (SetSourceFieldDateType(curObject.FieldMappings, sourceField, setIsUtc))
                    {
                        if (curObject == selectedObject)
                        {
                            SetSourceFieldDateType(tvMapping.DataSource as List_FieldMaps, sourceField, setIsUtc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same walk as ClearSourceMapping but never removes anything. It returns true
        /// when a match is found at any depth, and false for a null source or a null or empty list.
        /// </summary>
        bool SetSourceFieldDateType(List_FieldMaps fieldMapList, FieldExpression source, bool setIsUtc)
        {
            bool fSet = false;
            if (source != null && !MesaUtilsBase.CollectionIsNullOrEmpty(fieldMapList))
            {
                FieldMap curField;
                for (int i = fieldMapList.Count - 1; i >= 0; i--)
                {
                    curField = fieldMapList[i];
                    if (source.Equals(curField.SourceField))
                    {
                        curField.SourceField.IsUtcDate = setIsUtc;
                        fSet = true;
                    }
                    // ReSharper disable once InvertIf
                    if (curField.IsParentFieldMap)
                    {
                        if (SetSourceFieldDateType(curField.ChildFields, source, setIsUtc))
                        {
                            fSet = true;
                        }
                    }
                }
            }
            return fSet;
        }

        /// <summary>
        /// Clears the map on the selected grid row. For a leaf the parent row is re-evaluated,
        /// because a parent's state depends on its children; then the row and its relatives are
        /// redrawn.
        /// </summary>
        void ClearFieldMappingSelected()
        {
            var focusRow = tvMapping.SelectedRow;
            if (focusRow != null)
            {
                var currentField = focusRow.Item as FieldMap;
                if (currentField != null)
                {
                    ClearFieldMapping(currentField);
                    if (!currentField.IsParentFieldMap)
                    {
                        CheckParentField(focusRow);
                    }
                    UpdateMappingRow(tvMapping.SelectedRow);
                }
            }
        }

        /// <summary>
        /// Does nothing when the map has no mappings. A parent clears each child and then rechecks
        /// itself.
        /// </summary>
        void ClearFieldMapping(FieldMap fieldMap)
        {
            if (FieldMap.HasFieldMappings(fieldMap))
            {
                if (fieldMap.IsParentFieldMap)
                {
                    //loop through the child fields
                    FieldMap childField = null;
                    for (int i = 0; i < fieldMap.ChildFields.Count; i++)
                    {
                        childField = fieldMap.ChildFields[i];
                        ClearFieldMapping(childField);
                    }
                    CheckParentField(fieldMap);
                }
                else
                {
                    // The FieldExpression built from the map's source is created before Clear
                    // runs, and that object is passed to CheckSourceMappingField to find and
                    // unflag the source row. The map is also removed from the focused object's
                    // FieldMappings.
                    FieldExpression sourceField = new FieldExpression(fieldMap.SourceField);
                    ImportObjectNew tmpObject = GetSelectedImportObject();
                    if (tmpObject != null)
                    {
                        tmpObject.FieldMappings.Remove(fieldMap);
                    }
                    fieldMap.SourceField.Clear();
                    CheckSourceMappingField(sourceField);
                }
            }
        }

        void UpdateMappingRow(Row mappingRow)
        {
            tvMapping.UpdateRowData(mappingRow);
            if (mappingRow.ParentRow != null && mappingRow.ParentRow.Level > 0)
            {
                tvMapping.UpdateRowData(mappingRow.ParentRow);
            }
            mappingRow.UpdateChildren(true, true);
        }

        /// <summary>
        /// True when any import object maps the source, stopping at the first match. objectList
        /// must be non-null, since it is not checked here.
        /// </summary>
        bool SourceIsMapped(FieldExpression source)
        {
            bool isMapped = false;
            ImportObjectNew curObject = null;
            for (int i = 0; i < objectList.Count; i++)
            {
                curObject = objectList[i];
                isMapped = SourceIsMapped(source, curObject.FieldMappings);
                if (isMapped)
                {
                    break;

                }
            }
            return isMapped;
        }

        /// <summary>
        /// Parent maps recurse into their children; leaf maps compare through SourceField.Equals. A
        /// hit at any depth ends the loop. fieldList must be non-null.
        /// </summary>
        bool SourceIsMapped(FieldExpression source, List_FieldMaps fieldList)
        {
            bool isMapped = false;

            FieldMap curField = null;
            for (int i = 0; i < fieldList.Count; i++)
            {
                curField = fieldList[i];
                if (curField.IsParentFieldMap)
                {
                    isMapped = SourceIsMapped(source, curField.ChildFields);
                }
                else if (curField.SourceField.Equals(source))
                {
                    isMapped = true;
                }
                if (isMapped)
                {
                    break;

                }
            }
            return isMapped;
        }

        /// <summary>
        /// Resets the mapping screen by loading null settings.
        /// </summary>
        void ClearMappingScreen()
        {
            SettingsFileLoad(null);
        }

        ImportObjectNew GetSelectedImportObject()
        {
            if (tvItems.FocusRow != null)
            {
                return tvItems.FocusRow.Item as ImportObjectNew;
            }
            return null;
        }

        /// <summary>
        /// Returns the item of the focused row's parent. It is null when nothing is focused, when
        /// the focused row is at top level, or when the parent item is not an ImportObjectNew.
        /// </summary>
        ImportObjectNew GetSelectedParentImportObject()
        {
            ImportObjectNew parentObject = null;
            if (tvItems.FocusRow != null)
            {
                if (tvItems.FocusRow.ParentRow != null)
                {
                    parentObject = tvItems.FocusRow.ParentRow.Item as ImportObjectNew;
                }
            }
            return parentObject;
        }

        /// <summary>
        /// Gives each object row its type icon when ObjectType is positive. Any row whose
        /// ObjectNumber equals the focused object's ObjectNumber is marked selected each time its
        /// data is fetched, which keeps the focused object highlighted across refreshes.
        /// </summary>
        void TreeviewItemsGetRowData(object sender, GetRowDataEventArgs e)
        {
            int objectType = -1;
            var importObject = e.Row.Item as ImportObjectNew;
            if (importObject != null)
            {
                objectType = importObject.ObjectType;
                if (objectType > 0)
                {
                    e.RowData.Icon = ((MesaApiUi)mesaApiUI).ImageManager.GetIcon(objectType, ImageSize.size16);
                }

                //keep the selected row selected
                if (tvItems.FocusRow != null)
                {
                    var focusObject = tvItems.FocusRow.Item as ImportObjectNew;
                    if (focusObject != null)
                    {
                        if (focusObject.ObjectNumber == importObject.ObjectNumber)
                        {
                            e.Row.Selected = true;
                        }
                    }
                }
            }

        }

    }
}
