/*
 * Maps import source fields onto field maps for the wizard and feeds cell data, styles and lookup
 * editors to the mapping and source virtual trees. MapParentSourceField builds or resets a parent
 * field map, then copies each matching child source expression into it and into the selected
 * import object's mappings before refreshing both trees. Lookup cells in the mapping tree share
 * one combo per lookup type, and one CellEditor per combo, through two cache dictionaries. The
 * combo's handlers fill it from linked import objects, show the row's current source and send a
 * choice back through MapSourceField. SelectDefaultObject selects the items-tree row whose table
 * matches the current data table, looking under top-level objects when it is not one itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infralution.Controls;
using Infralution.Controls.VirtualTree;
using MesaApi;
using MesaUI;
using MesaUtilities;

namespace Mesa.CBImportWizard
{
    public partial class CBImportWizard : Form
    {
        /// <summary>
        /// Combos cached by lookup type and built lazily in GetLookupCombo, so every lookup cell of
        /// one type shares a single control.
        /// </summary>
        private readonly Dictionary<int, UltraComboEditor> lookupCombos = new Dictionary<int, UltraComboEditor>();
        /// <summary>
        /// One CellEditor per cached combo, so each combo's editor handlers are attached only once,
        /// however often cell data is requested.
        /// </summary>
        private readonly Dictionary<UltraComboEditor, CellEditor> lookupEditors = new Dictionary<UltraComboEditor, CellEditor>();

        #region Private Method
        #region Mapping
        /// <summary>
        /// Acts only when sourceField is a parent source field, tableList exists, its table's
        /// import object has field mappings and an import object is selected. Otherwise nothing
        /// changes.
        /// </summary>
        private void MapParentSourceField(FieldMap parentField, FieldExpression sourceField)
        {
            if ((sourceField != null) && (sourceField.IsParentSourceField) && (tableList != null))
            {
                ImportDataTable tableInfo = tableList.FindByTableName(sourceField.TableName);
                if (tableInfo.ImportObject != null && tableInfo.ImportObject.HasFieldMappings())
                {
                    // select the import object by Name
                    ImportObjectNew importObject = GetSelectedImportObject();
                    if (importObject != null)
                    {
                        List_FieldMaps sourceList = null;
                        // create a parent field if one isn't already present
                        if (parentField == null)
                        {
                            parentField = CreateParentField(importObject, tableInfo.ImportObject.ObjectType, -1, string.Empty, sourceField);

                            // populate back the parentfield with the remaining child fields
                            GetChildFields(importObject, ref parentField);

                            // reflect info to treeview
                            sourceList = tvMapping.DataSource as List_FieldMaps;
                            if (sourceList != null)
                            {
                                sourceList.InsertField(parentField);
                            }
                        }
                        else
                        {
                            // An existing parent map is cleared first so UpdateParentField
                            // rebuilds it from sourceField alone.
                            ClearFieldMapping(parentField);
                        }
                        UpdateParentField(parentField, sourceField);

                        FieldMap selectedFieldMap = null;
                        FieldMap childFieldMap = null;
                        FieldExpression childFieldExpression = null;
                        int fieldIndex = -1;
                        // update parent child field
                        for (int i = 0; i < tableInfo.ImportObject.FieldMappings.Count; i++)
                        {
                            // Only mapped child maps of the source table's import object are
                            // processed; unmapped ones are left as they are.
                            childFieldMap = tableInfo.ImportObject.FieldMappings[i];

                            if (childFieldMap.IsMapped)
                            {
                                // child field
                                childFieldMap.SourceField.ParentTable = sourceField.ParentTable;
                                childFieldMap.SourceField.GroupByValue = sourceField.GroupByValue;
                                childFieldMap.ParentObjectType = importObject.ObjectType;

                                // expression
                                fieldIndex = sourceField.ChildFields.IndexOf(childFieldMap.SourceField);
                                // A child with no matching expression in sourceField.ChildFields
                                // gets no entry in the parent or in importObject.FieldMappings.
                                if (fieldIndex >= 0)
                                {
                                    childFieldExpression = sourceField.ChildFields[fieldIndex];
                                    // find if fieldmap is already assigned
                                    selectedFieldMap = FindFieldMap(parentField.ChildFields, childFieldMap.ObjectType, childFieldMap.FieldType);
                                    // The match is on object and field type only, with no parent
                                    // filter. A new child map is made only if the schema has that
                                    // item, and it takes its label from the schema.
                                    if (selectedFieldMap == null)
                                    {
                                        if (mesaApiUI.Schema.ItemExists(childFieldMap.ObjectType, childFieldMap.FieldType))
                                        {
                                            selectedFieldMap = new FieldMap(childFieldMap);
                                            selectedFieldMap.DisplayName = mesaApiUI.Schema.ItemLabelGet(childFieldMap.ObjectType, childFieldMap.FieldType);
                                            selectedFieldMap.SourceField.CopyFrom(childFieldExpression);
                                            // add the field
                                            parentField.ChildFields.InsertField(selectedFieldMap);
                                        }
                                    }
                                    else
                                    {
                                        // reassign source field
                                        selectedFieldMap.SourceField.CopyFrom(childFieldExpression);
                                        selectedFieldMap.ParentFieldName = childFieldExpression.GroupByValue;
                                    }

                                    // The entry is added to the selected import object's mappings
                                    // on each pass, and then the expression is flagged as mapped.
                                    UpdateSourceData(ref selectedFieldMap);
                                    // add to mapping list of importobject
                                    importObject.FieldMappings.Add(new FieldMap(selectedFieldMap));

                                    // mark the expression as mapped
                                    childFieldExpression.IsMapped = true;
                                }
                                childFieldMap.ParentObjectType = childFieldMap.ObjectType;
                                childFieldMap.SourceField.ParentTable = string.Empty;
                                childFieldMap.SourceField.GroupByValue = string.Empty;
                            }
                        }
                        // Selects the parent row, then redraws both trees so the new mapped state
                        // is shown.
                        TreeviewMappingSelectRow(null, parentField, true);
                        tvMapping.UpdateRows();
                        tvSource.UpdateRows();
                    }
                }
            }
        }

        /// <summary>
        /// Overload with no parent filter: -1 and empty mean parent type and name are ignored.
        /// </summary>
        private FieldMap FindFieldMap(List<FieldMap> fieldList, int objectType, int fieldType)
        {
            return FindFieldMap(fieldList, objectType, fieldType, -1, string.Empty);
        }

        /// <summary>
        /// Returns the first match in list order. It returns null when the list is null or either
        /// type is not positive.
        /// </summary>
        private FieldMap FindFieldMap(List<FieldMap> fieldList, int objectType, int fieldType, int parentFieldType, string parentFieldName)
        {
            if ((fieldList != null) && (objectType > 0) && (fieldType > 0))
            {
                FieldMap fieldMap;
                for (int i = 0; i < fieldList.Count; i++)
                {
                    fieldMap = fieldList[i];
                    if (IsFieldMap(fieldMap, objectType, fieldType, parentFieldType, parentFieldName))
                        return fieldMap;
                }
            }
            return null;
        }

        /// <summary>
        /// Object and field type must both match. A positive parentFieldType then decides alone;
        /// failing that, a non-empty parentFieldName is compared. Example: type 5 with name "A"
        /// checks only ParentFieldType == 5.
        /// </summary>
        private bool IsFieldMap(FieldMap fieldMap, int objectType, int fieldType, int parentFieldType, string parentFieldName)
        {
            bool result = false;
            if (fieldMap != null && fieldMap.ObjectType == objectType && fieldMap.FieldType == fieldType)
            {
                // check parent name or type
                if (parentFieldType > 0)
                {
                    result = fieldMap.ParentFieldType == parentFieldType;
                }
                else if (!string.IsNullOrEmpty(parentFieldName))
                {
                    result = MesaUtilsBase.StringsAreEqual(fieldMap.ParentFieldName, parentFieldName);
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }
        #endregion

        #endregion Private Method

        #region Controls Events
        /// <summary>
        /// The GetCellData handlers also read chkShowPreview.Checked to decide on the grayed
        /// preview cells.
        /// </summary>
        private void chkShowPreview_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePreviews();
        }
        #region Treeview - Mapping
        /// <summary>
        /// Starts from the row binding's cell data and gives even and odd rows one shared style.
        /// Mapped maps are bold. With preview on, a non-parent map whose source table differs from
        /// the current data table is grayed in colSampleData2 only.
        /// </summary>
        private void tvMapping_GetCellData(object sender, GetCellDataEventArgs e)
        {
            GetMappingRowBinding(e.Row).GetCellData(e.Row, e.Column, e.CellData);

            // A new Style built from the binding's odd style, so these changes go on the copy.
            Style style = new Style(e.CellData.OddStyle);
            FieldMap fieldMap = e.Row.Item as FieldMap;
            if (FieldMap.HasFieldMappings(fieldMap))
            {
                style.Font = new Font(e.Column.CellStyle.Font, FontStyle.Bold);

                // With no current data table nothing is grayed, and only the bold applies.
                ImportDataTable tableInfo = GetDataTable();
                // grayout parent fieldmap
                if (tableInfo != null && !fieldMap.IsParentFieldMap && chkShowPreview.Checked && !MesaUtilsBase.StringsAreEqual(tableInfo.TableName, fieldMap.SourceField.TableName))
                {
                    if (e.Column.Name == "colSampleData2")
                    {
                        style.BackColor = INACTIVEPREVIEWCOLOR;
                        style.BorderColor = INACTIVEPREVIEWCOLOR;
                        style.ForeColor = INACTIVEPREVIEWTEXTCOLOR;
                    }
                }
            }
            e.CellData.EvenStyle = style;
            e.CellData.OddStyle = style;

            // Lookup fields get a combo editor in the source column that stays shown. One editor
            // is built per lookup type and reused on later cell-data requests.
            UltraComboEditor comboList = GetLookupCombo(fieldMap, e.Column.Name);
            if (comboList != null)
            {
                CellEditor editor;
                // Cell data is requested again and again, so the editor is built and its handlers
                // attached only the first time a combo is seen.
                if (!lookupEditors.TryGetValue(comboList, out editor))
                {
                    editor = new CellEditor(comboList);
                    editor.DisplayMode = CellEditorDisplayMode.Always;
                    editor.EnsureVisibleOnFocus = true;
                    editor.InitializeControl += cellEdit_InitializeControl;
                    editor.GetControlValue += cellEdit_GetControlValue;
                    editor.SetControlValue += cellEdit_SetControlValue;
                    lookupEditors[comboList] = editor;
                }
                // Only lookup source cells get this editor; all other cells keep what the binding
                // supplied.
                e.CellData.Editor = editor;
            }
        }

        /// <summary>
        /// Because one combo is shared by many rows, its value is reset from the row's SourceField
        /// each time it is bound to a row.
        /// </summary>
        private void cellEdit_SetControlValue(object sender, CellEditorSetValueEventArgs e)
        {
            UltraComboEditor comboList = e.Control as UltraComboEditor;
            if (comboList != null)
            {
                FieldMap fieldMap = e.CellWidget.Row.Item as FieldMap;
                if (fieldMap != null)
                {
                    comboList.Value = fieldMap.SourceField;
                }
            }
        }

        /// <summary>
        /// A value that is not a FieldExpression gives null, which is still passed to
        /// MapSourceField. Mapping goes to the currently selected import object.
        /// </summary>
        private void cellEdit_GetControlValue(object sender, CellEditorGetValueEventArgs e)
        {
            UltraComboEditor comboList = e.Control as UltraComboEditor;
            if (comboList != null)
            {
                Row row = e.CellWidget.Row;
                FieldExpression fieldExpr = comboList.Value as FieldExpression;
                FieldMap selFieldMap = row.Item as FieldMap;
                if (selFieldMap != null)
                {
                    ImportObjectNew importObject = GetSelectedImportObject();
                    MapSourceField(importObject, row, selFieldMap, fieldExpr);
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from objects linked to the selected import object for the lookup type
        /// kept in Tag. Each item's Field is the object number as text, shown under its default
        /// name, e.g. object 42 becomes Field "42". The combo is disabled when empty, including
        /// when Tag is not a positive number.
        /// </summary>
        private void cellEdit_InitializeControl(object sender, CellEditorInitializeEventArgs e)
        {
            UltraComboEditor comboList = e.Control as UltraComboEditor;
            try
            {
                // BeginUpdate pairs with EndUpdate in finally, so updating resumes even if filling
                // the list throws.
                comboList.BeginUpdate();
                comboList.Items.Clear();
                ImportObjectNew importObject = GetSelectedImportObject();
                int lookupType = MesaUtilsBase.ParseInteger(e.Control.Tag, -1);
                if (lookupType > 0)
                {
                    List<ImportObjectNew> vItemList = GetLinkedObjects(importObject, lookupType);
                    if (vItemList != null)
                    {
                        ImportObjectNew lookupVItem = null;
                        FieldExpression vItemFieldExpr = null;
                        for (int i = 0; i < vItemList.Count; i++)
                        {
                            lookupVItem = vItemList[i];
                            vItemFieldExpr = new FieldExpression();
                            vItemFieldExpr.Field = lookupVItem.ObjectNumber.ToString();
                            vItemFieldExpr.DisplayName = lookupVItem.DefaultName;
                            vItemFieldExpr.IsStaticString = true;
                            comboList.Items.Add(vItemFieldExpr, vItemFieldExpr.DisplayName);
                        }
                    }
                }
                comboList.Enabled = (comboList.Items.Count > 0);
            }
            finally
            {
                comboList.EndUpdate();
            }
        }

        /// <summary>
        /// Returns a combo only for the colSourceDisplay column on a lookup field map. Lookup type
        /// 1 gets none, and every other type gets its cached combo.
        /// </summary>
        private UltraComboEditor GetLookupCombo(FieldMap fieldMap, string colName)
        {
            UltraComboEditor comboList = null;
            if (colName == "colSourceDisplay" && fieldMap != null && fieldMap.IsLookup)
            {
                int lookupType = MesaSchema.Instance.ItemGetLookupType(fieldMap.ObjectType, fieldMap.FieldType);
                switch (lookupType)
                {
                    case 1:
                        break;
                    default:
                        if (!lookupCombos.TryGetValue(lookupType, out comboList))
                        {
                            comboList = new UltraComboEditor();
                            // Tag carries the lookup type read back in cellEdit_InitializeControl.
                            comboList.Tag = lookupType;
                            comboList.DropDownStyle = DropDownStyle.DropDown;
                            lookupCombos[lookupType] = comboList;
                        }
                        break;
                }
            }
            return comboList;
        }
        #endregion

        #region Treeview - Source
        /// <summary>
        /// Mapped expressions are bold. With preview on, a non-parent expression from a table other
        /// than the current data table is grayed in colSampleData only. Even and odd rows share one
        /// style.
        /// </summary>
        private void tvSource_GetCellData(object sender, GetCellDataEventArgs e)
        {
            tvSource.GetRowBinding(e.Row).GetCellData(e.Row, e.Column, e.CellData);
            FieldExpression fieldExpr = e.Row.Item as FieldExpression;
            Style style = new Style(e.CellData.OddStyle);
            if (IsMapped(fieldExpr))
            {
                style.Font = new Font(e.Column.CellStyle.Font, FontStyle.Bold);
            }
            ImportDataTable tableInfo = GetDataTable();

            if (tableInfo != null && !fieldExpr.IsParentSourceField && chkShowPreview.Checked && !MesaUtilsBase.StringsAreEqual(tableInfo.TableName, fieldExpr.TableName))
            {
                if (e.Column.Name == "colSampleData")
                {
                    style.BackColor = INACTIVEPREVIEWCOLOR;
                    style.BorderColor = INACTIVEPREVIEWCOLOR;
                    style.ForeColor = INACTIVEPREVIEWTEXTCOLOR;
                }
            }
            e.CellData.EvenStyle = style;
            e.CellData.OddStyle = style;
        }
        #endregion

        #region Treeview - Generic
        /// <summary>
        /// Copies the odd row style to both even and odd rows, so rows do not alternate in look.
        /// </summary>
        private void tvMapping_GetRowData(object sender, GetRowDataEventArgs e)
        {
            object rowItem = e.Row.Item;

            Style style = new Style(e.RowData.OddStyle);
            e.RowData.EvenStyle = style;
            e.RowData.OddStyle = style;
        }

        /// <summary>
        /// Same single-style rule as the mapping tree, for the source tree's rows.
        /// </summary>
        private void tvSource_GetRowData(object sender, GetRowDataEventArgs e)
        {
            object rowItem = e.Row.Item;

            Style style = new Style(e.RowData.OddStyle);
            e.RowData.EvenStyle = style;
            e.RowData.OddStyle = style;
        }
        #endregion Treeview - Generic

        #endregion Controls Events
        /// <summary>
        /// Picks the first import object whose TableName matches the current data table. Nothing
        /// happens if there is none or it is already selected.
        /// </summary>
        private void SelectDefaultObject()
        {
            if ((objectList != null) && (objectList.Count > 0))
            {
                ImportDataTable selTable = GetDataTable();
                if ((selTable != null) && (!string.IsNullOrEmpty(selTable.TableName)))
                {
                    ImportObjectNew anImportObject;
                    ImportObjectNew linkedObjItem = null;
                    for (int i = 0; i < objectList.Count; i++)
                    {
                        anImportObject = objectList[i];
                        if (MesaUtilsBase.StringsAreEqual(anImportObject.TableName, selTable.TableName))
                        {
                            linkedObjItem = anImportObject;
                            break;
                        }
                    }
                    // select the table
                    if ((linkedObjItem != null) && (!linkedObjItem.Equals(tvItems.SelectedItem as ImportObjectNew)))
                    {
                        // A top-level object is a root row of tvItems and can be selected
                        // directly; its selected row also becomes the focus row.
                        if (topLevelObjectList.Contains(linkedObjItem.ObjectNumber))
                        {
                            tvItems.SelectedRows.Clear();
                            tvItems.SelectedItem = linkedObjItem;
                            tvItems.FocusRow = tvItems.SelectedRow;
                        }
                        else
                        {
                            // find the parent first
                            int topLevelObjNumber = -1;
                            List<ImportObjectNew> childItems = null;
                            // find the top level import object
                            int foundTopLevelObjectNumber = -1;
                            // Each top-level object's linked objects of the same object type are
                            // searched, and the first top-level object that contains the target
                            // wins.
                            for (int i = 0; i < topLevelObjectList.Count; i++)
                            {
                                topLevelObjNumber = topLevelObjectList[i];
                                childItems = GetLinkedObjects(topLevelObjNumber, linkedObjItem.ObjectType);
                                if (childItems != null)
                                {
                                    for (int c = 0; c < childItems.Count; c++)
                                    {
                                        if (linkedObjItem.Equals(childItems[c]))
                                        {
                                            foundTopLevelObjectNumber = topLevelObjNumber;
                                            break;
                                        }
                                    }
                                }
                                // Stops the outer loop once a parent is found; the inner break
                                // only leaves the child scan.
                                if (foundTopLevelObjectNumber >= 0)
                                    break;
                            }
                            if (foundTopLevelObjectNumber >= 0)
                            {
                                ImportObjectNew topLevelObject = GetImportObjectById(foundTopLevelObjectNumber);
                                if (topLevelObject != null)
                                {
                                    // The selection changes only if both the parent row and the
                                    // child row under it are found. Otherwise the current
                                    // selection stays.
                                    Row parentRow = tvItems.FindRow(topLevelObject);
                                    if (parentRow != null)
                                    {
                                        Row childRow = parentRow.ChildRow(linkedObjItem);
                                        if (childRow != null)
                                        {
                                            // The old selection is cleared so only the target
                                            // child row ends up selected and focused.
                                            tvItems.SelectedRows.Clear();
                                            tvItems.FocusRow = childRow;
                                            childRow.Selected = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
