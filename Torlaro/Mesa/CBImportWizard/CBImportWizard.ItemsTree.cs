/*
 * Drives two virtual trees of an import wizard: tvItems shows import objects nested by the
 * parent/child links in linkList, and tvMapping shows FieldMap rows that source FieldExpression
 * items are dragged onto. Which objects sit at the root is decided by topLevelObjectList, a list
 * of object numbers, and tree children are computed on demand from links. Adding, linking,
 * unlinking and deleting keep that list consistent by promoting any object that can no longer
 * reach a top-level object through links. A mapping drop is vetted by CanMap and then goes through
 * MapSourceField or MapParentSourceField. These update the header's group-by source and the
 * displayed source text. Refreshes of tvItems go through UpdateItemRows, whose supressEvents flag
 * stops nested refreshes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MesaUtilities;
using Infralution.Controls.VirtualTree;
using MesaApi;
using MesaSystem;

namespace Mesa.CBImportWizard
{
    public partial class CBImportWizard : Form
    {
        /// <summary>
        /// Supplies children for tvItems on demand. A row holding an ImportObjectNew gets its
        /// linked objects, except itself and any object already shown on an ancestor row. The root
        /// row, whose item is the whole object list, gets those objects whose number is in
        /// topLevelObjectList, kept in object-list order.
        /// </summary>
        private void TreeviewItemsGetChildren(object sender, GetChildrenEventArgs e)
        {
            List<ImportObjectNew> importObjectList = null;
            // curRow is reused as the cursor for the upward walk below, so e.Row is read again in
            // the else branch rather than curRow.
            Row curRow = e.Row;
            ImportObjectNew parentObject = curRow.Item as ImportObjectNew;
            ImportObjectNew importObject = null;

            if (!(parentObject == null))
            {
                List<ImportObjectNew> linkList = this.GetLinkedObjects(parentObject);

                if (linkList != null && linkList.Count > 0)
                {
                    List<int> parentObjectNumberList = new List<int>();
                    // Walks up to the root collecting ancestor object numbers; the root row holds
                    // a list, so its cast yields null and it is skipped. Example: expanding C(3)
                    // on the path A(1) > B(2) > C(3) collects [2, 1], so a link from C back to A
                    // is not shown again under C, which would otherwise expand forever.
                    while (curRow.ParentRow != null)
                    {
                        importObject = curRow.ParentRow.Item as ImportObjectNew;

                        if (!(importObject == null))
                        {
                            parentObjectNumberList.Add(importObject.ObjectNumber);
                        }

                        curRow = curRow.ParentRow;
                    }

                    // Linked objects that are ancestors of this row are left out below.
                    if (linkList.Count > 0)
                    {
                        importObjectList = new List<ImportObjectNew>(linkList.Count);

                        for (int i = 0; i < linkList.Count; i++)
                        {
                            importObject = linkList[i];

                            // The check against the parent's own number drops self-links, such as
                            // those ProcessLinkedTables adds, so an object never appears as its
                            // own child.
                            if (importObject != null && importObject.ObjectNumber != parentObject.ObjectNumber && !parentObjectNumberList.Contains(importObject.ObjectNumber))
                            {
                                importObjectList.Add(importObject);
                            }
                        }
                    }
                }
            }
            else
            {
                if (topLevelObjectList != null && topLevelObjectList.Count > 0)
                {
                    // At the root, the row item is expected to be the full List<ImportObjectNew>;
                    // any other item leaves the root with no children.
                    List<ImportObjectNew> allObjectList = e.Row.Item as List<ImportObjectNew>;

                    if (allObjectList != null && allObjectList.Count > 0)
                    {
                        importObjectList = new List<ImportObjectNew>(topLevelObjectList.Count);

                        for (int i = 0; i < allObjectList.Count; i++)
                        {
                            importObject = allObjectList[i];

                            // The capacity above is only a hint; the result holds only the objects
                            // whose numbers are found in topLevelObjectList.
                            if (this.topLevelObjectList.Contains(importObject.ObjectNumber))
                            {
                                importObjectList.Add(importObject);
                            }
                        }
                    }
                }
            }
            // Children stay null, making the row a leaf, when the object has no qualifying links
            // or there are no top-level objects.
            e.Children = importObjectList;
        }

        private void TreeviewItemsKeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Delete in the items tree removes the selected import object, with its links
            // and field mappings.
            if (e.KeyCode == Keys.Delete)
            {
                this.DeleteItem();
            }
        }

        private void tvItems_FocusRowChanged(object sender, EventArgs e)
        {
            // The refresh comes before LoadFields so that the field lists load against the tree
            // state after the focus change.
            this.UpdateItemRows();
            this.LoadFields();
        }
        private void DeleteItem()
        {
            ImportObjectNew selectedObject = this.GetSelectedImportObject();
            this.DeleteItem(selectedObject);
        }

        /// <summary>
        /// Deletes an object together with every link that touches it. Objects on the other end of
        /// those links that can no longer reach a top-level object are promoted to top level, so
        /// they stay visible in the tree. Afterwards the first remaining top-level object is
        /// selected.
        /// </summary>
        private void DeleteItem(ImportObjectNew objectToDelete)
        {
            if (objectToDelete != null)
            {
                // Mappings are cleared first so that their source fields are re-checked while the
                // object still exists.
                this.ClearFieldMappings(objectToDelete);
                List<int> childItemList = new List<int>();
                int childItem = -1;

                // Iterates backwards so RemoveAt does not skip the entry that slides into the
                // removed slot. The out value of IsPartOfLink is compared to the deleted object's
                // number, so a self-link adds nothing to the orphan candidates, and duplicates are
                // collected once.
                for (int i = this.linkList.Count - 1; i >= 0; i--)
                {
                    if (this.linkList[i].IsPartOfLink(objectToDelete, out childItem))
                    {
                        this.linkList.RemoveAt(i);

                        if (childItem != objectToDelete.ObjectNumber && !childItemList.Contains(childItem))
                        {
                            childItemList.Add(childItem);
                        }
                    }
                }

                // Connectivity is tested only after all of the deleted object's links are gone, so
                // no path can run through it. Example: deleting B from A > B > C drops C unless C
                // also links to A some other way, in which case C stays nested.
                for (int i = childItemList.Count - 1; i >= 0; i--)
                {
                    if (this.IsConnectedToTopLevel(childItemList[i]))
                    {
                        childItemList.RemoveAt(i);
                    }
                }

                for (int i = 0; i < childItemList.Count; i++)
                {
                    this.topLevelObjectList.Add(childItemList[i]);
                }

                // Removed from the top-level list only after the promotions, so the deleted object
                // itself is never promoted.
                this.topLevelObjectList.Remove(objectToDelete.ObjectNumber);
                this.objectList.Remove(objectToDelete);
                this.tvItems.SelectedRows.Clear();
                this.UpdateItemRows();

                // With no top-level objects left, nothing is selected and LoadFields is not
                // called.
                if (this.topLevelObjectList.Count > 0)
                {
                    ImportObjectNew firstTopLevelObject = this.GetFirstTopLevelObject();
                    if (firstTopLevelObject != null)
                    {
                        this.tvItems.SelectedItem = firstTopLevelObject;
                    }
                    this.LoadFields();
                }
            }
        }

        /// <summary>
        /// Returns the first object in objectList order, not topLevelObjectList order, whose number
        /// is top-level, or null when none is.
        /// </summary>
        private ImportObjectNew GetFirstTopLevelObject()
        {
            ImportObjectNew firstObject = null;
            ImportObjectNew importObject = null;
            for (int i = 0; i < this.objectList.Count; i++)
            {
                importObject = this.objectList[i];

                if (this.topLevelObjectList.Contains(importObject.ObjectNumber))
                {
                    firstObject = importObject;
                    break;
                }
            }
            return firstObject;
        }
        /// <summary>
        /// Removes every field mapping of the object, last to first, collecting the source fields
        /// as it goes. CheckSourceMappingField runs for each collected source only after all
        /// mappings are removed, so each check sees the object with no mappings left.
        /// </summary>
        private void ClearFieldMappings(ImportObjectNew objectToClear)
        {
            if (objectToClear != null)
            {
                List<FieldExpression> sourceFieldList = new List<FieldExpression>(objectToClear.FieldMappings.Count);

                for (int i = objectToClear.FieldMappings.Count - 1; i >= 0; i--)
                {
                    sourceFieldList.Add(objectToClear.FieldMappings[i].SourceField);
                    objectToClear.FieldMappings.RemoveAt(i);
                }

                for (int i = 0; i < sourceFieldList.Count; i++)
                {
                    this.CheckSourceMappingField(sourceFieldList[i]);
                }
            }
        }

        private void UnlinkItem()
        {
            // The parent comes from the selected row's parent in the tree, so the link removed is
            // the one that put this row under that parent.
            ImportObjectNew selectedObject = this.GetSelectedImportObject();
            ImportObjectNew parentObject = this.GetSelectedParentImportObject();
            this.UnlinkItem(selectedObject, parentObject);
            this.UpdateItemRows();
        }

        private void UnlinkItem(ImportObjectNew child, ImportObjectNew parent)
        {
            if (child != null && parent != null)
            {
                this.UnlinkItem(child.ObjectNumber, parent.ObjectNumber);
            }
        }

        /// <summary>
        /// Removes every link equal to the child/parent pair, then re-checks both ends; whichever
        /// can no longer reach a top-level object becomes top-level. Negative numbers, such as the
        /// -1 used as "no object", are ignored. Adding without a Contains check cannot duplicate,
        /// because an object already in topLevelObjectList counts as connected.
        /// </summary>
        private void UnlinkItem(int child, int parent)
        {
            if (child >= 0 && parent >= 0)
            {
                for (int i = this.linkList.Count - 1; i >= 0; i--)
                {
                    if (this.linkList[i].Equals(child, parent))
                    {
                        this.linkList.RemoveAt(i);
                    }
                }

                if (!this.IsConnectedToTopLevel(child))
                {
                    this.topLevelObjectList.Add(child);
                }
                if (!this.IsConnectedToTopLevel(parent))
                {
                    this.topLevelObjectList.Add(parent);
                }
            }
        }

        private bool IsConnectedToTopLevel(ImportObjectNew curObject)
        {
            ImportObjectNew topLevelObject = null;
            return this.IsConnectedToTopLevel(curObject, null, out topLevelObject);
        }

        private bool IsConnectedToTopLevel(ImportObjectNew curObject, out ImportObjectNew topLevelObject)
        {
            return this.IsConnectedToTopLevel(curObject, null, out topLevelObject);
        }

        /// <summary>
        /// Object-based form of the search: a null parent becomes -1, meaning no node is excluded,
        /// and the found top-level number is turned back into its ImportObjectNew through
        /// GetImportObjectById.
        /// </summary>
        private bool IsConnectedToTopLevel(ImportObjectNew curObject, ImportObjectNew parent, out ImportObjectNew topLevelObject)
        {
            bool isConnected = false;
            topLevelObject = null;

            if (curObject != null)
            {
                int parentObjNbr = -1;
                if (parent != null)
                {
                    parentObjNbr = parent.ObjectNumber;
                }
                int topLevelObjNbr = -1;

                isConnected = this.IsConnectedToTopLevel(curObject.ObjectNumber, parentObjNbr,
                    out topLevelObjNbr);

                if (isConnected)
                {
                    topLevelObject = this.GetImportObjectById(topLevelObjNbr);
                }
            }

            return isConnected;
        }

        private bool IsConnectedToTopLevel(int curObject)
        {
            int topLevelObject = -1;
            // The found top-level number is discarded; callers of this overload only need the
            // yes/no answer.
            return this.IsConnectedToTopLevel(curObject, out topLevelObject);
        }

        private bool IsConnectedToTopLevel(int curObject, out int topLevelObject)
        {
            return this.IsConnectedToTopLevel(curObject, -1, out topLevelObject);
        }

        /// <summary>
        /// Depth-first search over links for a path to any top-level object, with the number of the
        /// first top-level object found returned in topLevelObject. Skipping the node we came from
        /// and self-links stops the search bouncing back along the same link, and objects already
        /// visited are skipped, so longer cycles in linkList also end the search.
        /// </summary>
        private bool IsConnectedToTopLevel(int curObject, int parent, out int topLevelObject)
        {
            return this.IsConnectedToTopLevel(curObject, parent, new List<int>(), out topLevelObject);
        }

        /// <summary>
        /// Recursive worker behind the search. The visited list is shared by the whole search, so
        /// each object is expanded at most once, and a negative or already visited number returns
        /// false with -1. Example: links 5-6, 6-7 and 7-5 with none top-level; 5 visits 6, 6 visits
        /// 7, 7 skips 6 as its parent and 5 as visited, so the result is false. On failure the out
        /// value ends as -1; on success it holds the first top-level number reached.
        /// </summary>
        private bool IsConnectedToTopLevel(int curObject, int parent, List<int> visited, out int topLevelObject)
        {
            bool isConnected = false;
            topLevelObject = -1;

            if (curObject >= 0 && !visited.Contains(curObject))
            {
                visited.Add(curObject);
                if (this.topLevelObjectList.Contains(curObject))
                {
                    topLevelObject = curObject;
                    isConnected = true;
                }
                else
                {
                    List<int> linkList = this.GetLinkedObjectNumbers(curObject);

                    if (linkList != null && linkList.Count > 0)
                    {
                        int link = -1;
                        for (int i = 0; i < linkList.Count; i++)
                        {
                            link = linkList[i];
                            // The out value is overwritten by each failed recursive call, so it is
                            // only meaningful when the loop breaks on success.
                            if (link != parent && link != curObject && this.IsConnectedToTopLevel(link, curObject, visited, out topLevelObject))
                            {
                                isConnected = true;
                                break;
                            }
                        }
                    }
                }
            }

            return isConnected;
        }

        /// <summary>
        /// Refreshes tvItems with supressEvents raised. Any UpdateItemRows call made while the
        /// refresh is running, for example from tvItems_FocusRowChanged, returns without refreshing
        /// again. LoadFields in that handler still runs.
        /// </summary>
        private void UpdateItemRows()
        {
            if (!this.supressEvents)
            {
                this.supressEvents = true;
                this.tvItems.UpdateRows();
                this.supressEvents = false;
            }
        }

        /// <summary>
        /// A row accepts a drop only on itself, and only when it holds a different object that is
        /// not already linked to the dragged one. Rows that hold no import object keep the
        /// control's default drop locations.
        /// </summary>
        private void TreeviewItemsGetAllowedRowDropLocations(object sender, GetAllowedRowDropLocationsEventArgs e)
        {
            ImportObjectNew dragObject = this.GetDragObject(e.Data);
            if (dragObject != null && e.Row != null)
            {
                ImportObjectNew rowObject = e.Row.Item as ImportObjectNew;
                if (rowObject != null)
                {
                    RowDropLocation dropLoc = RowDropLocation.OnRow;
                    if (rowObject == dragObject)
                    {
                        dropLoc = RowDropLocation.None;
                    }
                    else if (this.AreLinked(dragObject, rowObject))
                    {
                        dropLoc = RowDropLocation.None;
                    }

                    e.AllowedDropLocations = dropLoc;
                }
            }
        }

        private void tvItems_GetAllowRowDrag(object sender, GetAllowRowDragEventArgs e)
        {
            // Every row can be dragged; whether it may be dropped is decided per target in
            // TreeviewItemsGetAllowedRowDropLocations.
            e.AllowDrag = true;
        }

        private void tvItems_GetRowDropEffect(object sender, GetRowDropEffectEventArgs e)
        {
            if (e.DropLocation == RowDropLocation.None)
            {
                e.DropEffect = DragDropEffects.None;
            }
            else
            {
                // Copy rather than Move, because a drop adds a link and leaves the dragged object
                // where it already appears.
                e.DropEffect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Dropping an object on a row links the row's object as parent and the dragged object as
        /// child, and expands the row so the new child shows. The hover timer is stopped first so
        /// it cannot reselect a row after the drop.
        /// </summary>
        private void TreeviewItemsRowDrop(object sender, RowDropEventArgs e)
        {
            this.currentDraggedOverItemRow = null;
            this.timerSelectItem.Stop();
            ImportObjectNew dragObject = this.GetDragObject(e.Data);

            if (dragObject != null && e.Row != null)
            {
                ImportObjectNew rowObject = e.Row.Item as ImportObjectNew;
                if (rowObject != null)
                {
                    // Passing true both refreshes the tree and lets CanLink show its refusal
                    // message.
                    this.LinkObjects(rowObject, dragObject, true);
                }
                e.Row.Expand();
            }
        }

        /// <summary>
        /// Adds a parent/child link once CanLink allows it, and demotes the child from top level
        /// when it will now be reached through the parent. The updateRows flag also serves as
        /// showMessage for CanLink.
        /// </summary>
        private void LinkObjects(ImportObjectNew parentObject, ImportObjectNew childObject, bool updateRows)
        {
            // CanLink takes the parent then the child, the same order used in AddLinkedItem and
            // CanMap.
            if (this.CanLink(parentObject, childObject, updateRows))
            {
                int topLevelNbr = -1;
                // The child leaves the top-level list only if the parent reaches a top-level
                // object other than the child. Example: if P is reachable only under top-level C,
                // linking C under P keeps C top-level; otherwise both would lose every path to the
                // root. If the parent reaches no top-level object at all, the child also stays
                // top-level.
                if (this.IsConnectedToTopLevel(parentObject.ObjectNumber, out topLevelNbr))
                {
                    if (topLevelNbr != childObject.ObjectNumber)
                    {
                        if (this.topLevelObjectList.Contains(childObject.ObjectNumber))
                        {
                            this.topLevelObjectList.Remove(childObject.ObjectNumber);
                        }
                    }
                }

                SettingsLink settingsLink = new SettingsLink(parentObject, childObject);
                this.linkList.Add(settingsLink);

                if (updateRows)
                {
                    this.UpdateItemRows();
                    this.LoadFields();
                }
            }
        }

        /// <summary>
        /// Returns false without any message when either object is null. A pair that is already
        /// linked is refused first. An object paired with itself passes without a table check. Any
        /// other pair is judged by whether the two tables can link, and the refusal text is shown
        /// only when showMessage is set.
        /// </summary>
        private bool CanLink(ImportObjectNew parentObject, ImportObjectNew childObject, bool showMessage)
        {
            string errorMsg = string.Empty;

            if (childObject != null && parentObject != null)
            {
                if (this.AreLinked(childObject.ObjectNumber, parentObject.ObjectNumber))
                {
                    errorMsg = "These two items are already linked";
                }
                else if (!childObject.Equals(parentObject))
                {
                    string parent = parentObject.TableName;
                    string child = childObject.TableName;
                    errorMsg = this.CanLink(parent, child);
                }
            }
            else
            {
                return false;
            }

            if (showMessage && !string.IsNullOrEmpty(errorMsg))
            {
                MesaUtils.ShowInfoMsg(errorMsg);
            }
            return string.IsNullOrEmpty(errorMsg);
        }

        /// <summary>
        /// Returns an empty string, meaning allowed, unless both tables are found in tableList and
        /// GetLink, called with the child then the parent, finds no link between them. A missing
        /// tableList, an empty name or an unknown table therefore all allow the link. The message
        /// names the import type's description and both tables' plural names.
        /// </summary>
        private string CanLink(string parent, string child)
        {
            string errorMsg = string.Empty;

            if (this.tableList != null && !string.IsNullOrEmpty(parent) && !string.IsNullOrEmpty(child))
            {
                ImportDataTable parentTable = this.tableList.FindByTableName(parent);
                ImportDataTable childTable = this.tableList.FindByTableName(child);

                if (childTable != null && parentTable != null && this.tableList.GetLink(childTable.TableName, parentTable.TableName) == null)
                {
                    errorMsg = string.Format("In {0}, {1} cannot be linked to {2}", MesaUtilsBase.GetEnumDescription(this.GetImportType()), childTable.NamePlural, parentTable.NamePlural);
                }
            }
            return errorMsg;
        }

        private void ButtonAddAnItemClick(object sender, EventArgs e)
        {
            this.AddItem(true);
        }

        private ImportObjectNew AddItem(bool updateRows)
        {
            // -1 is not a positive type, so this path always asks the user through PickItemDialog.
            return this.AddItem(updateRows, -1);
        }

        private ImportObjectNew AddItem(bool updateRows, int objectType)
        {
            return this.AddItem(updateRows, objectType, string.Empty, true);
        }
        /// <summary>
        /// Creates an object: a positive objectType builds it directly with parentTable as its
        /// table, otherwise PickItemDialog supplies it, and cancelling returns null with nothing
        /// changed. The new object gets a unique default name and the next object number, is
        /// appended to objectList, optionally made top-level, and given any self-links from
        /// ProcessLinkedTables.
        /// </summary>
        private ImportObjectNew AddItem(bool updateRows, int objectType, string parentTable, bool addTopLevel)
        {
            ImportObjectNew objectToAdd = null;

            if (objectType > 0)
            {
                objectToAdd = new ImportObjectNew();
                // -1 is a placeholder; the real number is assigned below once the object is known
                // to be kept.
                objectToAdd.ObjectNumber = -1;
                objectToAdd.ObjectType = objectType;
                objectToAdd.TableName = parentTable;
            }
            else
            {
                PickItemDialog itemDialog = new PickItemDialog(this.mesaApiUI);
                itemDialog.TableList = this.tableList;
                itemDialog.SelectedTable = this.GetDataTable();
                itemDialog.TypeOfImport = this.GetImportType();

                if (itemDialog.ShowDialog(this) == DialogResult.OK)
                {
                    objectToAdd = itemDialog.ObjectToAdd;
                }
            }

            if (objectToAdd != null)
            {
                string nameToUse = this.mesaApiUI.Schema.ObjectNameGet(objectToAdd.ObjectType);
                objectToAdd.DefaultName = nameToUse;

                // Collects the default names already used by objects of the same type, then tries
                // the schema name, then name(2), name(3) and so on. Example: with "Contact" and
                // "Contact(2)" taken, the loop moves on to curValue 3 and yields "Contact(3)".
                Dictionary<string, bool> curNameDictionary = new Dictionary<string, bool>(this.objectList.Count);
                ImportObjectNew curObject = null;

                for (int i = 0; i < this.objectList.Count; i++)
                {
                    curObject = this.objectList[i];

                    if (curObject.ObjectType == objectToAdd.ObjectType)
                    {
                        if (!curNameDictionary.ContainsKey(curObject.DefaultName))
                        {
                            curNameDictionary.Add(curObject.DefaultName, true);
                        }
                    }
                }

                int curValue = 1;

                while (curNameDictionary.ContainsKey(objectToAdd.DefaultName))
                {
                    curValue++;
                    objectToAdd.DefaultName = string.Format("{0}({1})", nameToUse, curValue);
                }

                // Numbered only after the dialog succeeds, so a cancelled pick does not use up a
                // number.
                objectToAdd.ObjectNumber = this.GetNextObjectNumber();

                this.objectList.Add(objectToAdd);

                if (addTopLevel)
                {
                    this.topLevelObjectList.Add(objectToAdd.ObjectNumber);
                }

                ProcessLinkedTables(objectToAdd);

                if (updateRows)
                {
                    // When exactly one top-level object exists after the add, as with the first
                    // item, the tree is built through LoadImportObjects instead of a plain row
                    // refresh.
                    if (topLevelObjectList.Count == 1)
                    {
                        LoadImportObjects();
                    }
                    else
                    {
                        UpdateItemRows();
                    }
                    this.SelectRow(objectToAdd);
                }
            }

            return objectToAdd;
        }

        /// <summary>
        /// For each secondary link of the object's table whose child table is that same table, has
        /// a positive DefaultTorlaroType and is not a dependant item type, adds a link from the
        /// object to itself. Nothing is added when the object's table is not found.
        /// TreeviewItemsGetChildren hides such self-links, and DeleteItem does not count them as
        /// orphans.
        /// </summary>
        private void ProcessLinkedTables(ImportObjectNew curObject)
        {
            if (curObject != null && this.tableList != null)
            {
                ImportDataTable parentTable = this.tableList.FindByTableName(curObject.TableName);
                List<ImportLink> curLinkedTableList = this.tableList.GetSecondaryLinks(curObject.TableName);

                if (parentTable != null && curLinkedTableList != null && curLinkedTableList.Count > 0)
                {
                    ImportDataTable linkedTable = null;
                    for (int i = 0; i < curLinkedTableList.Count; i++)
                    {
                        linkedTable = curLinkedTableList[i].ChildTable;

                        if (linkedTable != null && linkedTable.DefaultTorlaroType > 0 &&
                            MesaUtilities.MesaUtilsBase.StringsAreEqual(linkedTable.TableName, curObject.TableName)
                            && !this.IsDependantItem(linkedTable.DefaultTorlaroType))
                        {
                            SettingsLink link = new SettingsLink(curObject, curObject);
                            this.linkList.Add(link);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the current counter and then advances it, so each call gives a new number;
        /// deleting an object does not hand its number back here.
        /// </summary>
        private int GetNextObjectNumber()
        {
            int curId = this.nextObjectNumber;
            this.nextObjectNumber++;
            return curId;
        }

        /// <summary>
        /// Asks for a new object, links it under the selected object and selects it inside the
        /// expanded focused row. The expand must come before ChildRow so that the new child row
        /// exists to be found.
        /// </summary>
        private ImportObjectNew AddLinkedItem()
        {
            ImportObjectNew objectToAdd = this.AddLinkedItem(this.GetSelectedImportObject(), -1);
            if (objectToAdd != null)
            {
                UpdateItemRows();
                if (tvItems.FocusRow != null)
                {
                    tvItems.FocusRow.Expand();
                    this.SelectRow(tvItems.FocusRow.ChildRow(objectToAdd));
                }
            }

            return objectToAdd;

        }
        private ImportObjectNew AddLinkedItem(ImportObjectNew parentObject, int objectType)
        {
            return this.AddLinkedItem(parentObject, objectType, string.Empty);
        }

        /// <summary>
        /// The new object is created without top-level status because it is meant to appear under
        /// parentObject. If CanLink refuses, the message is shown and the object is taken out of
        /// objectList again, but its object number stays used.
        /// </summary>
        private ImportObjectNew AddLinkedItem(ImportObjectNew parentObject, int objectType, string parentTable)
        {
            ImportObjectNew newObject = null;

            if (parentObject != null)
            {
                newObject = this.AddItem(false, objectType, parentTable, false);

                if (newObject != null)
                {
                    if (this.CanLink(parentObject, newObject, true))
                    {
                        SettingsLink settingsLink = new SettingsLink(parentObject, newObject);
                        this.linkList.Add(settingsLink);
                    }
                    else
                    {
                        this.objectList.Remove(newObject);
                    }
                }
            }

            return newObject;
        }

        private void SelectRow(ImportObjectNew objectToSelect)
        {
            // FindRow gives null when the object has no row, for example under a collapsed parent,
            // and then nothing is selected.
            Row rowToSelect = this.tvItems.FindRow(objectToSelect);
            this.SelectRow(rowToSelect);
        }

        /// <summary>
        /// Makes the row the only selected row, focuses it, gives the tree keyboard focus and
        /// reloads the fields for it.
        /// </summary>
        private void SelectRow(Row rowToSelect)
        {
            if (rowToSelect != null)
            {
                this.tvItems.SelectedRows.Clear();
                rowToSelect.Selected = true;
                this.tvItems.SetFocusRow(rowToSelect, true);
                this.tvItems.Focus();
                LoadFields();
            }
        }

        /// <summary>
        /// Fires once per hover, because it stops itself: a row the user has held a drag over long
        /// enough becomes the selected row.
        /// </summary>
        private void timerSelectItem_Tick(object sender, EventArgs e)
        {
            this.timerSelectItem.Stop();
            this.SelectRow(this.currentDraggedOverItemRow);
        }

        private void tvItems_RowDragEnter(object sender, RowEventArgs e)
        {
            // Entering a row during a drag starts the hover timer for that row; leaving the row or
            // dropping cancels it.
            this.currentDraggedOverItemRow = e.Row;
            this.timerSelectItem.Start();
        }

        private void tvItems_RowDragLeave(object sender, RowEventArgs e)
        {
            this.currentDraggedOverItemRow = null;
            this.timerSelectItem.Stop();
        }

        private FieldMap GetSelectedFieldMap()
        {
            return this.tvMapping.SelectedItem as FieldMap;
        }
        private void tvMapping_GetBinding(object sender, GetBindingEventArgs e)
        {
            e.RowBinding = this.GetMappingRowBinding(e.Row);
        }

        private RowBinding GetMappingRowBinding(Row row)
        {
            // Use the default row binding from the control
            RowBinding rowBinding = this.tvMapping.RowBindings["rowBindField"];
            // Check if the row passed is for a parent field.
            if (row != null)
            {
                FieldMap field = row.Item as FieldMap;
                if (field != null && field.IsParentFieldMap)
                {
                    rowBinding = this.tvMapping.RowBindings["rowBindHeader"];
                }
            }
            return rowBinding;
        }

        // Get the children of the row

        private void tvMapping_GetChildren(object sender, GetChildrenEventArgs e)
        {
            List_FieldMaps fieldMapList = null;

            if (e.Row.ParentRow == null)
            {
                fieldMapList = e.Row.Item as List_FieldMaps;
            }
            else
            {
                FieldMap curField = e.Row.Item as FieldMap;
                if (curField != null)
                {
                    fieldMapList = curField.ChildFields as List_FieldMaps;
                }
            }

            e.Children = fieldMapList;
        }
        /// <summary>
        /// A drop is allowed only on the row itself and only when CanMap accepts it; otherwise the
        /// control's default locations apply.
        /// </summary>
        private void TreeviewMappingGetAllowedRowDropLocations(object sender, GetAllowedRowDropLocationsEventArgs e)
        {
            object field = this.GetDraggedItem(e.Data);
            ImportObjectNew importObject = this.GetSelectedImportObject();

            if (this.CanMap(importObject, e.Row, field))
            {
                e.AllowedDropLocations = RowDropLocation.OnRow;
            }
        }

        /// <summary>
        /// Maps a dragged source field onto the target row for the selected object. A parent source
        /// field maps to the target header, or, dropped on a plain field, goes to
        /// MapParentSourceField with a null target. Any other source is mapped onto the field and
        /// its source row is refreshed. Nav buttons are re-evaluated even when nothing was mapped.
        /// </summary>
        private void TreeviewMappingRowDrop(object sender, RowDropEventArgs e)
        {
            Row draggedRow = this.GetDraggedRow(e.Data);
            Row targetRow = e.Row;

            if (targetRow != null && draggedRow != null)
            {
                FieldExpression sourceField = draggedRow.Item as FieldExpression;
                FieldMap targetMap = targetRow.Item as FieldMap;

                // Confirm that we got the objects we expected
                ImportObjectNew importObject = this.GetSelectedImportObject();

                // CanMap also confirms that the dragged item is a FieldExpression and the target a
                // FieldMap, so the casts above can be used without null checks.
                if (this.CanMap(importObject, targetRow, draggedRow.Item))
                {
                    if (sourceField.IsParentSourceField)
                    {
                        if (targetMap.IsParentFieldMap)
                        {
                            this.MapParentSourceField(targetMap, sourceField);
                        }
                        else
                        {
                            this.MapParentSourceField(null, sourceField);
                        }
                    }
                    else
                    {
                        this.MapSourceField(importObject, targetRow, targetMap, sourceField);
                        this.UpdateSourceRow(draggedRow);
                    }
                }
            }

            EnableNavButtons();
        }

        /// <summary>
        /// Maps one source field onto a target field for the object; a null source clears the
        /// target instead. An existing mapping for the field that points at a different source is
        /// emptied first, then refilled from the new source. A field with no mapping is added to
        /// the object's list. The header above then gets its group-by updated, and the target's
        /// display text is recomputed.
        /// </summary>
        private void MapSourceField(ImportObjectNew curObject, Row fieldRow, FieldMap field, FieldExpression sourceField)
        {
            // Clear the field value, if this call is to clear the field value
            if (sourceField == null)
            {
                this.ClearFieldMapping(field);
                return;
            }

            // Flag the source field as mapped
            sourceField.IsMapped = true;

            FieldMap fieldmap = curObject.FieldMappings.FindFieldMap(field);
            if (fieldmap != null)
            {
                if (fieldmap.IsMapped && !fieldmap.SourceField.Equals(sourceField))
                {
                    // The old source is copied before Clear empties the instance held by the
                    // mapping, so CheckSourceMappingField still gets the field that was replaced.
                    FieldExpression oldSource = new FieldExpression(fieldmap.SourceField);
                    fieldmap.SourceField.Clear();
                    CheckSourceMappingField(oldSource);
                }

                fieldmap.SourceField.CopyFrom(sourceField);

            }
            else
            {
                curObject.FieldMappings.Add(field);
            }

            // Update parent field if this is a child field
            this.UpdateParentField(fieldRow, sourceField);

            // Update the source field and the source data for the field
            field.SourceField.CopyFrom(sourceField);
            this.UpdateSourceData(ref field);

            // Let the control know that we are finished updates
            this.UpdateMappingRow(fieldRow);

        }

        /// <summary>
        /// Runs the check on the FieldMap of the row's parent, which is null for top-level rows.
        /// </summary>
        private void CheckParentField(Row curRow)
        {
            FieldMap parentField = this.GetParentField(curRow);
            this.CheckParentField(parentField);
        }

        /// <summary>
        /// When a header has no mapped children left, its group-by source is reset to an empty
        /// FieldExpression. ParentFieldName is cleared only if it still equals the old group-by
        /// value, so a name that differs from it is kept. Example: GroupByValue "Work" with
        /// ParentFieldName "Work" is cleared, while "Office" would stay.
        /// </summary>
        private void CheckParentField(FieldMap parentField)
        {
            if (parentField != null && parentField.GetMappedChildCount(false) == 0)
            {
                // Check if set previously
                if (parentField.GroupByField != null && MesaUtilities.MesaUtilsBase.StringsAreEqual(parentField.GroupByField.GroupByValue, parentField.ParentFieldName))
                {
                    parentField.ParentFieldName = string.Empty;
                }

                parentField.GroupByField = new FieldExpression();

                this.SetParentFieldName(ref parentField);
            }
        }

        private void UpdateParentField(Row curRow, FieldExpression sourceField)
        {
            FieldMap parentMap = this.GetParentField(curRow);
            this.UpdateParentField(parentMap, sourceField);
        }

        /// <summary>
        /// Only a mapped child passes its source field on; an unmapped one leaves the header
        /// unchanged.
        /// </summary>
        private void UpdateParentField(FieldMap parentMap, FieldMap childField)
        {
            if (childField != null && childField.IsMapped)
            {
                this.UpdateParentField(parentMap, childField.SourceField);
            }
        }

        /// <summary>
        /// Copies the source's group-by value into ParentFieldName only when it is non-empty, but
        /// always rebuilds GroupByField, which becomes an empty FieldExpression when the source is
        /// null or its table is unknown.
        /// </summary>
        private void UpdateParentField(FieldMap parentMap, FieldExpression sourceField)
        {
            if (parentMap != null)
            {
                if (sourceField != null && !string.IsNullOrEmpty(sourceField.GroupByValue))
                {
                    parentMap.ParentFieldName = sourceField.GroupByValue;
                }

                parentMap.GroupByField = this.GetGroupByField(sourceField);
                this.SetParentFieldName(ref parentMap);
            }
        }

        /// <summary>
        /// Level 0 is the root row holding the whole list, so a field directly under it has no
        /// parent field and gets null.
        /// </summary>
        private FieldMap GetParentField(Row curRow)
        {
            // Check that the level above is not the root
            if (curRow != null && curRow.ParentRow != null && curRow.ParentRow.Level > 0)
            {
                return curRow.ParentRow.Item as FieldMap;
            }

            return null;
        }

        /// <summary>
        /// Never returns null. The table name and parent table are filled only when the source's
        /// table is found. Field and GroupByValue are filled only when that table has a group-by
        /// column and the source carries a group-by value.
        /// </summary>
        private FieldExpression GetGroupByField(FieldExpression sourceField)
        {
            FieldExpression groupbyField = new FieldExpression();

            if (sourceField != null && this.tableList != null)
            {
                ImportDataTable table = this.tableList.FindByTableName(sourceField.TableName);

                if (table != null)
                {
                    groupbyField.TableName = table.TableName;
                    groupbyField.ParentTable = sourceField.ParentTable;

                    if (!string.IsNullOrEmpty(table.GroupByColumn) && !string.IsNullOrEmpty(sourceField.GroupByValue))
                    {
                        groupbyField.Field = table.GroupByColumn;
                        groupbyField.GroupByValue = sourceField.GroupByValue;
                    }
                }
            }

            return groupbyField;
        }

        /// <summary>
        /// Decides whether the dragged source may be mapped onto the field row. Reference fields
        /// with a lookup type other than 1 are refused first. The source table must be linkable as
        /// parent of the object's table, and the source's ParentTable, if set, must equal the
        /// object's table. A parent source needs a header whose ObjectType is its table's
        /// DefaultTorlaroType, or a plain field when allowParentMapping is set. A plain source
        /// cannot go onto a header.
        /// </summary>
        private bool CanMap(ImportObjectNew importObject, Row fieldRow, object draggedObject)
        {
            bool canMap = false;

            if (fieldRow != null)
            {
                FieldMap field = fieldRow.Item as FieldMap;
                FieldExpression sourceField = draggedObject as FieldExpression;

                if (importObject != null && field != null && sourceField != null)
                {
                    MesaUtilities.ItemCtrlType fieldCtrlType = MesaSchema.Instance.ItemCtrlTypeGet(field.ObjectType, field.FieldType);
                    int lookupType = MesaSchema.Instance.ItemGetLookupType(field.ObjectType, field.FieldType);

                    if (fieldCtrlType == MesaUtilities.ItemCtrlType.Reference && lookupType != 1)
                    {
                        return false;
                    }

                    if (string.IsNullOrEmpty(this.CanLink(sourceField.TableName, importObject.TableName)))
                    {
                        if (string.IsNullOrEmpty(sourceField.ParentTable) || MesaUtilsBase.StringsAreEqual(sourceField.ParentTable, importObject.TableName))
                        {
                            if (sourceField.IsParentSourceField)
                            {
                                if (field.IsParentFieldMap)
                                {
                                    ImportDataTable table = tableList.FindByTableName(sourceField.TableName);
                                    if (table != null && field.ObjectType == table.DefaultTorlaroType)
                                    {
                                        canMap = true;
                                    }
                                }
                                else
                                {
                                    canMap = this.allowParentMapping;
                                }
                            }
                            else if (!field.IsParentFieldMap)
                            {
                                FieldMap parentField = null;

                                if (fieldRow.ParentRow != null && fieldRow.ParentRow.Level > 0)
                                {
                                    parentField = fieldRow.ParentRow.Item as FieldMap;
                                }

                                if (parentField != null)
                                {
                                    // A field under a header accepts sources from the same table
                                    // and group-by value as the header. Otherwise it accepts only
                                    // when no other child is mapped. Example: if only this target
                                    // child is mapped, from a non-static source, the count of 1
                                    // drops to 0 and the drop replaces it; a different child would
                                    // see 1 and be refused.
                                    canMap = (MesaUtilsBase.StringsAreEqual(parentField.GroupByField.TableName, sourceField.TableName)
                                        && MesaUtilsBase.StringsAreEqual(parentField.GroupByField.GroupByValue, sourceField.GroupByValue));

                                    if (!canMap)
                                    {
                                        int curCount = parentField.GetMappedChildCount(false);
                                        if (field.IsMapped && !field.SourceField.IsStaticString)
                                        {
                                            curCount--;
                                        }
                                        canMap = (curCount <= 0);
                                    }
                                }
                                else if (string.IsNullOrEmpty(sourceField.ParentTable) || MesaUtilsBase.StringsAreEqual(sourceField.TableName, importObject.TableName))
                                {
                                    // A field directly under the root accepts a source with no
                                    // ParentTable, or one whose own table is the object's table.
                                    canMap = true;
                                }
                            }
                        }
                    }
                }
            }

            return canMap;
        }

        /// <summary>
        /// Highlights every mapping row whose source equals the source field selected in the source
        /// list, after clearing the previous mapping selection.
        /// </summary>
        private void SelectItemsInMappingGrid()
        {
            FieldExpression selectedSourceField = this.GetSelectedSourceField();
            List_FieldMaps curFieldMaps = this.tvMapping.DataSource as List_FieldMaps;

            if (selectedSourceField != null && curFieldMaps != null)
            {
                this.tvMapping.SelectedRows.Clear();
                this.SelectItemsInMappingGrid(null, curFieldMaps, selectedSourceField);
            }
        }

        /// <summary>
        /// Descends into each header's children with that header as parent, so a matching child row
        /// is found beneath its header row. Rows are added to the selection without clearing it, so
        /// several mappings of one source can be highlighted together.
        /// </summary>
        private void SelectItemsInMappingGrid(FieldMap parentMap, List_FieldMaps fieldMapList, FieldExpression sourceField)
        {
            if (sourceField != null && fieldMapList.Count > 0)
            {
                FieldMap curMap = null;
                for (int i = 0; i < fieldMapList.Count; i++)
                {
                    curMap = fieldMapList[i];

                    if (curMap.IsParentFieldMap)
                    {
                        this.SelectItemsInMappingGrid(curMap, curMap.ChildFields, sourceField);
                    }
                    else if (sourceField.Equals(curMap.SourceField))
                    {
                        this.TreeviewMappingSelectRow(parentMap, curMap);
                    }
                }
            }
        }

        private void TreeviewMappingSelectRow(FieldMap parentMap, FieldMap childMapToSelect)
        {
            this.TreeviewMappingSelectRow(parentMap, childMapToSelect, false);
        }

        /// <summary>
        /// Finds the row to select by locating the header row first and then its child row, or the
        /// row itself when no header is given. With expand set, the current selection is cleared
        /// and the row expanded. The row is scrolled into view and its children refreshed either
        /// way.
        /// </summary>
        private void TreeviewMappingSelectRow(FieldMap parentMap, FieldMap childMapToSelect, bool expand)
        {
            FieldMap itemToFind = childMapToSelect;
            if (parentMap != null)
            {
                itemToFind = parentMap;
            }
            Row rowToFind = this.tvMapping.FindRow(itemToFind);

            if (rowToFind != null)
            {
                Row rowToSelect = null;

                if (parentMap != null)
                {
                    rowToSelect = rowToFind.ChildRow(childMapToSelect);
                }
                else
                {
                    rowToSelect = rowToFind;
                }

                if (expand)
                {
                    this.tvMapping.SelectedRows.Clear();
                }

                if (rowToSelect != null)
                {
                    rowToSelect.Selected = true;
                    rowToSelect.EnsureVisible();
                    if (expand)
                    {
                        rowToSelect.Expand();
                    }
                    rowToSelect.UpdateChildren(true, true);
                }
            }
        }

        /// <summary>
        /// Lets the user type a constant that is applied to every imported record for the selected
        /// field. Cancelling or entering an empty value changes nothing. Otherwise the field
        /// becomes a static mapping, is added to the object's mappings if it is not there yet, and
        /// the header above is re-checked before the row is redrawn.
        /// </summary>
        private void SpecifyFieldValue()
        {
            Row curRow = this.tvMapping.SelectedRow;
            FieldMap curField = this.GetSelectedFieldMap();
            ImportObjectNew curObject = this.GetSelectedImportObject();

            if (curField != null && curObject != null && CanSpecifyFieldValue(curField))
            {
                string value = string.Empty;
                TextInputForm curForm = new TextInputForm();
                curForm.Directions = "Enter a value to be applied to all imported records";
                curForm.Title = "Enter a Value";
                curForm.Label = "Value to set:";
                curForm.LoadField(this.mesaApiUI, curField.ObjectType, curField.FieldType);

                if (curForm.ShowDialog(this) == DialogResult.OK)
                {
                    value = curForm.InputText;

                    if (!string.IsNullOrEmpty(value))
                    {
                        curField.SourceField.SetStaticValue(value);
                        curField.SampleData = value;

                        UpdateSourceData(ref curField);

                        if (!curObject.FieldMappings.Contains(curField))
                        {
                            curObject.FieldMappings.Add(curField);
                        }

                        CheckParentField(curRow);
                        this.tvMapping.UpdateRowData(curRow);
                    }
                }
            }
        }

        private bool CanSpecifyFieldValue()
        {
            FieldMap curField = this.GetSelectedFieldMap();
            return this.CanSpecifyFieldValue(curField);
        }

        /// <summary>
        /// Header rows, lookup fields and null maps cannot take a typed value. Other fields can, as
        /// long as the schema gives a CLR type for them and that type is not Guid.
        /// </summary>
        private bool CanSpecifyFieldValue(FieldMap map)
        {
            if (map == null || map.IsParentFieldMap || map.IsLookup)
            {
                return false;
            }

            System.Type type = this.mesaApiUI.Schema.ItemCtsTypeGet(map.ObjectType, map.FieldType);
            return CanSpecifyFieldValue(type);
        }

        private bool CanSpecifyFieldValue(Type inputType)
        {
            return inputType != null && inputType != typeof(Guid);
        }

        private void UpdateSourceData(ref FieldMap map)
        {
            // Uses the data table returned by GetDataTable as the reference for deciding whether
            // the source needs its table named.
            this.UpdateSourceData(ref map, this.GetDataTable());
        }

        /// <summary>
        /// Recomputes the display text of a field's source; unmapped fields end with an empty
        /// string. Static values, sources with no table, and sources from the current table show
        /// SourceDisplay. A source from another table is qualified with display names: table
        /// "Customers" and field "Name" give "Customers.Name".
        /// </summary>
        private void UpdateSourceData(ref FieldMap map, ImportDataTable curTable)
        {
            if (map != null)
            {
                map.SourceData = string.Empty;

                if (map.IsMapped)
                {
                    if (map.SourceField.IsStaticString || curTable == null || string.IsNullOrEmpty(map.SourceField.TableName)
                        || MesaUtilities.MesaUtilsBase.StringsAreEqual(map.SourceField.TableName, curTable.TableName))
                    {
                        map.SourceData = map.SourceField.SourceDisplay;
                    }
                    else
                    {
                        map.SourceData = string.Format("{0}.{1}", map.SourceField.TableDisplayName, map.SourceField.DisplayName);
                    }
                }
            }
        }
    }
}
