using System;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinToolbars;
using Infralution.Controls.VirtualTree;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;

using MesaUtilsBase = MesaUtilities.MesaUtilsBase;
using ImportMergeSettings = MesaUtilities.ImportMergeSettings;

namespace Mesa.CBImportWizard
{
  public partial class CBImportWizard : System.Windows.Forms.Form
  {
    #region Methods - Tree (Mapping)Drag/Drop Handling

    /// <summary>
    /// Returns the Row object from IDataObject.
    /// This function assumes single node selection
    /// </summary>
    /// <param name="dataObject">Data Object</param>
    /// <returns>VirtualTree Row Object</returns>
    private Row GetDraggedRow(System.Windows.Forms.IDataObject dataObject)
    {
      Row result = null;

      // Only the first row is used, so a multi-row drag gives just its first item. Returns null
      // when the data holds no Row array.
      Row[] rows = (Row[])dataObject.GetData(typeof(Row[]));
      if (rows != null)
      {
        result = rows[0];
      }

      return result;
    }

    /// <summary>
    /// Gets the current ImportObject for the IDataObject.
    /// </summary>
    /// <param name="dataObject">Data Object</param>
    /// <returns></returns>
    private ImportObjectNew GetDragObject(System.Windows.Forms.IDataObject dataObject)
    {
      ImportObjectNew result = null;

      Row rowitem = GetDraggedRow(dataObject);
      if (rowitem != null)
      {
        result = rowitem.Item as ImportObjectNew;
      }

      return result;
    }

    /// <summary>
    /// Returns the item of the row of the IDataObject
    /// </summary>
    /// <param name="dataObject">Data Object</param>
    /// <returns></returns>
    private object GetDraggedItem(System.Windows.Forms.IDataObject dataObject)
    {
      Row item = GetDraggedRow(dataObject);

      if (item != null)
      {
        return item.Item;
      }

      return null;
    }

    #endregion

    #region Methods - Loading the Fields in the Mapping tree

    /// <summary>
    /// Loads the available search fields for the selected import object.
    /// </summary>
    private void LoadFields()
    {
      List_FieldMaps fieldMaps = null;

      ImportObjectNew importObject = GetSelectedImportObject();
      if (importObject != null)
      {
        FieldMap currentMap = null;
        System.Data.DataRow previewData = ((System.Windows.Forms.Control)this.tvMapping).Tag as System.Data.DataRow;
        ImportDataTable sourceTable = GetDataTable();
        FindObject.FindObject findObject = new FindObject.FindObject(importObject.ObjectType, this.mesaApiUI);

        if (findObject != null && findObject.Fields.Count > 0)
        {
          fieldMaps = new List_FieldMaps(findObject.Fields.Count);

          FieldMap parentField = null;
          FindObject.Field searchField = null;
          Dictionary<int, FieldMap> parentFieldCollection = new Dictionary<int, FieldMap>();
          for (int i = 0; i < findObject.Fields.Count; ++i)
          {
            searchField = findObject.Fields[i];
            if (!FieldShouldBeFiltered(searchField))
            {
              parentField = null;

              currentMap = new FieldMap(importObject, searchField);
              UpdateField(importObject, currentMap, previewData, sourceTable);
              // Fields that share a ParentFieldType are grouped under one parent map, created the
              // first time that type is seen. Later children of the same type only update that
              // parent.
              if (currentMap.ParentFieldType > 0)
              {
                //Create Parent Map or Check existing field map
                if (parentFieldCollection.ContainsKey(currentMap.ParentFieldType))
                {
                  parentField = parentFieldCollection[currentMap.ParentFieldType];
                  UpdateParentField(parentField, currentMap);
                }
                else
                {
                  //Create parent Field
                  parentField = CreateParentField(importObject, currentMap);
                  //Insert into Collection
                  fieldMaps.InsertField(parentField);
                  // The dictionary key matches the check above, so each ParentFieldType gets
                  // exactly one parent map per load.
                  parentFieldCollection.Add(currentMap.ParentFieldType, parentField);
                }
              }

              if (parentField != null)
              {
                parentField.ChildFields.InsertField(currentMap);
              }
              else
              {
                fieldMaps.InsertField(currentMap);
              }
            }
          }
        }
        else
        {
          //Populate with schema search 
          List<MesaUtilities.SchemaItem> schemaFields = this.mesaApiUI.Schema.GetObjectFormItems(importObject.ObjectType);
          if (schemaFields != null && schemaFields.Count > 0)
          {
            fieldMaps = new List_FieldMaps(schemaFields.Count);

            for (int i = 0; i < schemaFields.Count; ++i)
            {
              currentMap = new FieldMap(importObject, schemaFields[i]);
              UpdateField(importObject, currentMap, previewData, sourceTable);
              fieldMaps.InsertField(currentMap);
            }
          }
        }

        //Add any property and custom fields if available
        AddAdditionalFields(importObject, ref fieldMaps);
      }

      if (fieldMaps != null)
      {
        //Remove 1-Child Levels
        FieldMap parentField, childField;
        // Walks backwards because each match is removed at i and appended at the end; going
        // forward would skip the next entry and revisit the moved child. The appended child has no
        // children of its own, so it is never collapsed a second time.
        for (int i = fieldMaps.Count - 1; i >= 0; --i)
        {
          parentField = fieldMaps[i];
          if (parentField.ChildFields.Count == 1)
          {
            childField = parentField.ChildFields[0];
            // A parent with exactly one child is replaced by that child, which takes the parent's
            // label. For example, a parent "Address (Home)" with only "Street" becomes a top-level
            // "Street" field shown as "Address (Home)".
            childField.DisplayName = parentField.DisplayName;

            fieldMaps.RemoveAt(i);
            fieldMaps.Add(childField);
          }
        }

        // Sorting runs after collapsing because the moved children were appended to the end and
        // are out of order until now.
        fieldMaps.Sort();
      }

      this.tvMapping.DataSource = fieldMaps;
      SelectItemsInMappingGrid();
      EnableAddFieldButton();
    }

    /// <summary>
    /// Update an existing FieldMap object's display name, source, and additional information.
    /// </summary>
    /// <param name="curObject"></param>
    /// <param name="curMap"></param>
    /// <param name="previewData"></param>
    /// <param name="curTable"></param>
    private void UpdateField(ImportObjectNew curObject, FieldMap curMap, DataRow previewData, ImportDataTable curTable)
    {
      UpdateField(curObject, curMap, previewData, curTable, true);
    }
    /// <summary>
    /// Update an existing FieldMap object's display name, source (depending on a flag), and additional information.
    /// </summary>
    /// <param name="curObject"></param>
    /// <param name="curMap"></param>
    /// <param name="previewData"></param>
    /// <param name="curTable"></param>
    /// <param name="checkSource"></param>
    private void UpdateField(ImportObjectNew curObject, FieldMap curMap, DataRow previewData, ImportDataTable curTable, bool checkSource)
    {
      //Update Tree: Source, Display Name
      if (checkSource)
      {
        // The source is cleared first, so a field with no valid saved mapping shows as unmapped
        // and not with stale data from an earlier load.
        curMap.SourceField.Clear();
        FieldMap existingMap = curObject.FieldMappings.FindFieldMap(curMap);
        if (existingMap != null && existingMap.IsMapped)
        {
          //Verify source is in the source list
          if (!existingMap.SourceField.IsStaticString && TableIsCurrent(existingMap.SourceField.TableName) &&
               ((VirtualTree)this.tvSource).FindRow(existingMap.SourceField) == null)
          {
            //We have mapped this field, but the source field isn't in the list.
            existingMap = null;
          }

          if (existingMap != null)
          {
            // The saved mapping takes the tree's current display name, so both show the same
            // label.
            existingMap.DisplayName = curMap.DisplayName;

            curMap.SourceField.CopyFrom(existingMap.SourceField);
          }
        }
      }

      //Sample Data
      UpdateFieldSampleData(previewData, curMap);

      //Check if field is actually mapped to a new column safely, and if so, set that as the text instead of the display name.
      UpdateSourceData(ref curMap, curTable);

      //Handle Child Fields
      if (curMap.IsParentFieldMap)
      {
        FieldMap childField = null;
        for (int c = 0; c < curMap.ChildFields.Count; ++c)
        {
          childField = curMap.ChildFields[c];
          // Child maps are refreshed with the same checkSource flag, so one call updates the whole
          // subtree.
          UpdateField(curObject, childField, previewData, curTable, checkSource);
        }
      }
    }

    /// <summary>
    /// Checks to see if the table and source are the same value.
    /// </summary>
    /// <param name="tableName">Table Name</param>
    /// <returns></returns>
    private bool TableIsCurrent(string tableName)
    {
      bool result = false;
      ImportDataTable sourceTable = GetDataTable();
      // With no source table loaded, every table counts as current. Missing source columns are
      // then checked against the source tree as usual.
      if (sourceTable == null)
      {
        result = true;
      }
      else if (MesaUtilsBase.StringsAreEqual(sourceTable.TableName, tableName))
      {
        result = true;
      }

      return result;
    }

    /// <summary>
    /// Returns whether or not a search field should be filtered out of the options
    /// </summary>
    /// <param name="field"></param>
    /// <returns></returns>
    private bool FieldShouldBeFiltered(FindObject.Field field)
    {
      bool isFiltered = false;

      if (field != null)
      {
        // Fields reached through another top object or through a chain are rejected before any
        // schema lookup, since only direct values can be mapped.
        if ((field.TopObjectType != field.ObjectType && field.TopObjectType > 0) || !string.IsNullOrEmpty(field.Chain))
        {
          //Future support: Filter out - until we support mapping subchild fields, we can't support non-direct values.
          return true;
        }

        int itemType = field.ItemType;
        // A child of a dependent item is filtered by its top-level parent's item type and not by
        // its own type.
        if (field.TopLevelParentItem > 0)
        {
          itemType = field.TopLevelParentItem;
        }
        isFiltered = FieldShouldBeFiltered(field.ObjectType, itemType);
      }

      return isFiltered;
    }

    /// <summary>
    /// Returns whether or not a search field should be filtered out of the options
    /// </summary>
    /// <param name="field"></param>
    /// <returns></returns>
    private bool FieldShouldBeFiltered(FieldMap field)
    {
      bool isFiltered = false;

      if (field != null)
      {
        isFiltered = FieldShouldBeFiltered(field.ObjectType, field.FieldType);
      }

      return isFiltered;
    }

    /// <summary>
    /// Returns whether or not a search field should be filtered out of the options
    /// </summary>
    /// <param name="field"></param>
    /// <returns></returns>
    private bool FieldShouldBeFiltered(int objectType, int itemType)
    {
      // ObjectProperty fields are always excluded. Property fields are added separately by
      // AddPropertyFields.
      if (itemType == (int)MesaUtilities.FieldType.ObjectProperty)
      {
        return true;
      }

      //check for field value such as Sort Field, making sure it is a regular field
      if (itemType > 1000)
      {
        if (!this.mesaApiUI.Schema.ItemExists(objectType, itemType))
        {
          return true;
        }
      }

      //Check Schema - fields on searchobjects  
      //Filter out Formulas and tags
      if (itemType > 1000)
      {
        //Don't include formulas
        if (this.mesaApiUI.FieldHasFormula(objectType, itemType))
        {
          return true;
        }

        //Filter out Tags - not supported until we can support adding new tags
        if (MesaSchema.Instance.FieldIsTag(objectType, itemType))
        {
          return true;
        }
      }

      switch (objectType)
      {
        case (int)MesaUtilities.MesaItemType.SearchWork:
          // For SearchWork, any item type below 100 is filtered out.
          return itemType < 100; //exclude fields that aren't actually defined for this object type filtered

        case (int)MesaUtilities.MesaItemType.Company:
          // For Company, the Subsidiary and CompanySubCategory item types are filtered out. Other
          // object types fall through to false.
          return (itemType == (int)MesaUtilities.MesaItemType.Subsidiary ||
            itemType == (int)MesaUtilities.MesaItemType.CompanySubCategory);
      }

      return false;
    }

    /// <summary>
    /// Returns whether the item type is a dependent object from a find object dependent field.
    /// </summary>
    /// <param name="itemType"></param>
    /// <returns></returns>
    private bool IsDependantItem(int itemType)
    {
      switch (itemType)
      {
        case (int)MesaUtilities.MesaItemType.Address:
        case (int)MesaUtilities.MesaItemType.CompanySet:
        case (int)MesaUtilities.MesaItemType.Mail:
        case (int)MesaUtilities.MesaItemType.Tag:
        case (int)MesaUtilities.MesaItemType.CompanyPosition:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Creates a parent field using a child field (FindObject.Field)
    /// </summary>
    /// <param name="importObject"></param>
    /// <param name="field"></param>
    /// <returns></returns>
    private FieldMap CreateParentField(ImportObjectNew importObject, FindObject.Field field)
    {
      return CreateParentField(importObject, field.TopLevelLookupType, field.TopLevelParentItem, string.Empty);
    }
    /// <summary>
    /// Creates a parent field using a child field (FieldMap)
    /// </summary>
    /// <param name="importObject"></param>
    /// <param name="childFieldMap"></param>
    /// <returns></returns>
    private FieldMap CreateParentField(ImportObjectNew importObject, FieldMap childField)
    {
      return CreateParentField(importObject, childField.ObjectType, childField.ParentFieldType, childField.ParentFieldName, childField.SourceField);
    }
    /// <summary>
    /// Creates a parent field.
    /// </summary>
    /// <param name="importObject"></param>
    /// <param name="lookupType"></param>
    /// <param name="parentFieldType"></param>
    /// <param name="parentFieldName"></param>
    /// <returns></returns>
    private FieldMap CreateParentField(ImportObjectNew importObject, int lookupType, int parentFieldType, string parentFieldName)
    {
      return CreateParentField(importObject, lookupType, parentFieldType, parentFieldName, null);
    }
    /// <summary>
    /// Creates a parent field.
    /// </summary>
    /// <param name="importObject"></param>
    /// <param name="lookupType"></param>
    /// <param name="parentFieldType"></param>
    /// <param name="parentFieldName"></param>
    /// <returns></returns>
    private FieldMap CreateParentField(ImportObjectNew importObject, int lookupType, int parentFieldType, string parentFieldName, FieldExpression sourceField)
    {
      FieldMap parentField = new FieldMap(importObject);
      parentField.ObjectType = lookupType;
      parentField.ParentFieldType = parentFieldType;
      if (sourceField != null)
      {
        //This updates the name as well
        UpdateParentField(parentField, sourceField);
        // When a source field is given, a non-empty name passed in overrides the name set by
        // UpdateParentField. This lets a dependent item keep a custom label.
        if (!string.IsNullOrEmpty(parentFieldName))
        {
          //parent field may be a custom name if it is a dependent item.
          parentField.ParentFieldName = parentFieldName;
        }
      }
      else
      {
        // Without a source field, the display name comes from the parent field name, or else from
        // the schema label of ParentFieldType.
        parentField.ParentFieldName = parentFieldName;
        //Create Parent Field's Display name.
        SetParentFieldName(ref parentField);
      }

      return parentField;
    }

    /// <summary>
    /// Creates a parent field using an existing child field
    /// </summary>
    /// <param name="importObject"></param>
    /// <param name="type"></param>
    /// <param name="fieldType"></param>
    /// <param name="displayName"></param>
    /// <returns></returns>
    private FieldMap CreateParentField(ImportObjectNew importObject, MesaUtilities.SchemaItem type, MesaUtilities.FieldType fieldType, string displayName)
    {
      int childItemType = -1;
      int parentFieldType = -1;
      string parentName = string.Empty;

      if (type != null)
      {
        parentFieldType = type.LookupType;
        childItemType = type.ItemType;
        parentName = type.Label;
      }
      else
      {
        //We have already validated the field type (not 0) in the calling methods, so there aren't that many options...
        switch (fieldType)
        {
          case MesaUtilities.FieldType.EmailAddress:
            parentFieldType = (int)MesaUtilities.MesaItemType.Mail;
            parentName = "Generic";
            break;

          case MesaUtilities.FieldType.PersonEmailAddress:
            parentFieldType = (int)MesaUtilities.MesaItemType.CompanyPosition;
            parentName = "Generic";
            break;

          case MesaUtilities.FieldType.ChildAddress:
            parentFieldType = (int)MesaUtilities.MesaItemType.Address;
            parentName = "Generic";
            break;
          case MesaUtilities.FieldType.Tag:
            parentFieldType = (int)MesaUtilities.MesaItemType.Tag;
            break;
          case MesaUtilities.FieldType.CompanySet:
            parentFieldType = (int)MesaUtilities.MesaItemType.CompanySet;
            break;
        }
      }

      FieldMap parentField = CreateParentField(importObject, parentFieldType, childItemType, parentName);
      // A name from the caller replaces the generated "Object (identifier)" label.
      if (!string.IsNullOrEmpty(displayName))
      {
        parentField.DisplayName = displayName;
      }

      return parentField;
    }

    /// <summary>
    /// Creates the display name for a parent field using the name of the parent and any 
    /// additional identifying field value.
    /// </summary>
    /// <param name="parentField"></param>
    private void SetParentFieldName(ref FieldMap parentField)
    {
      parentField.DisplayName = GetParentFieldName(parentField);
    }
    /// <summary>
    /// Creates the display name for a parent field using the name of the parent and any 
    /// additional identifying field value.
    /// </summary>
    /// <param name="parentField"></param>
    private string GetParentFieldName(FieldMap parentField)
    {
      string objectName = this.mesaApiUI.Schema.ObjectSingularNameGet(parentField.ObjectType);
      string identifier = string.Empty;
      // The identifier is chosen in this order: the group-by value, then ParentFieldName, then the
      // schema label of ParentFieldType. The first one that is not empty wins.
      if (parentField.GroupByField != null)
      {
        identifier = parentField.GroupByField.GroupByValue;
      }

      if (string.IsNullOrEmpty(identifier))
      {
        identifier = parentField.ParentFieldName;
        if (string.IsNullOrEmpty(identifier) && parentField.ParentFieldType > 0)
        {
          identifier = this.mesaApiUI.Schema.ItemLabelGet(parentField.ParentObjectType, parentField.ParentFieldType);
        }
      }

      if (!string.IsNullOrEmpty(identifier))
      {
        // For example, object "Address" with identifier "Home" gives "Address (Home)". With no
        // identifier, only the object name is returned.
        return string.Format("{0} ({1})", objectName, identifier);
      }
      return objectName;
    }

    /// <summary>
    /// Adds additional fields - additional fields like custom and property fields
    /// that exist for all objects.
    /// </summary>
    /// <param name="importObject"></param>
    /// <param name="fieldList"></param>
    private void AddAdditionalFields(ImportObjectNew importObject, ref List_FieldMaps fieldList)
    {
      if (importObject != null)
      {
        System.Data.DataRow previewData = ((System.Windows.Forms.Control)this.tvMapping).Tag as System.Data.DataRow;
        if (fieldList == null)
        {
          fieldList = new List_FieldMaps(1);
        }

        ImportDataTable curTable = GetDataTable();

        //Additional core fields that are not in FindObject's fields collections.
        AddPropertyFields(importObject, previewData, curTable, ref fieldList);

        FieldMap tempField = null;

        // Fields the user added earlier for this object type are put back, so a reload keeps them.
        // Copies are inserted, so the stored list is never attached to the tree.
        if (this.addedFields.ContainsKey(importObject.ObjectType))
        {
          List_FieldMaps addedFieldMaps = this.addedFields[importObject.ObjectType];

          for (int f = 0; f < addedFieldMaps.Count; ++f)
          {
            tempField = addedFieldMaps[f];
            if (!fieldList.FieldMapExists(tempField))
            {
              tempField = fieldList.InsertCopy(tempField);
              UpdateField(importObject, tempField, previewData, curTable);
            }
          }
        }

        // Every mapped field that is not filtered is added with checkSource false. The saved
        // source set on it is kept and not looked up again.
        for (int i = 0; i < importObject.FieldMappings.Count; ++i)
        {
          tempField = importObject.FieldMappings[i];
          if (tempField != null && tempField.IsMapped && !FieldShouldBeFiltered(tempField))
          {
            AddFieldToList(importObject, tempField, importObject.ObjectType, previewData, curTable, false, ref fieldList);
          }
        }
      }
    }

    /// <summary>
    /// Adds additional property fields
    /// </summary>
    /// <param name="importObject"></param>
    /// <param name="fieldList"></param>
    private void AddPropertyFields(ImportObjectNew importObject, System.Data.DataRow previewData, ImportDataTable curTable, ref List_FieldMaps fieldList)
    {
      //Object Properties
      AddPropertyField(importObject, (int)MesaUtilities.FieldType.Score, previewData, curTable, ref fieldList);
      AddPropertyField(importObject, (int)MesaUtilities.FieldType.Rule, previewData, curTable, ref fieldList);
      AddPropertyField(importObject, (int)MesaUtilities.FieldType.Date, previewData, curTable, ref fieldList);
      AddPropertyField(importObject, (int)MesaUtilities.FieldType.Num, previewData, curTable, ref fieldList);
      AddPropertyField(importObject, (int)MesaUtilities.FieldType.Note, previewData, curTable, ref fieldList);
      AddPropertyField(importObject, (int)MesaUtilities.FieldType.ObjectSource, previewData, curTable, ref fieldList);
    }
    /// <summary>
    /// Adds an additional property field.
    /// </summary>
    /// <param name="propertyFieldType"></param>
    /// <param name="fieldList"></param>
    private void AddPropertyField(ImportObjectNew importObject, int propertyFieldType, System.Data.DataRow previewData, ImportDataTable curTable, ref List_FieldMaps fieldList)
    {
      if (importObject != null && propertyFieldType > 0 &&
          !FieldShouldBeFiltered(importObject.ObjectType, propertyFieldType))
      {
        FieldMap tempField = new FieldMap(importObject);
        tempField.FieldType = propertyFieldType;
        tempField.DisplayName = this.mesaApiUI.Schema.ItemLabelGet(importObject.ObjectType, propertyFieldType);

        UpdateField(importObject, tempField, previewData, curTable);

        AddFieldToList(importObject, tempField, importObject.ObjectType, previewData, curTable, ref fieldList);
      }
    }

    /// <summary>
    /// Determines where the given field should be added to the list, if at all.
    /// Helper function for AddAdditionalFields.
    /// </summary>
    /// <param name="importObject"></param>
    /// <param name="fieldToAdd"></param>
    /// <param name="objectType"></param>
    /// <param name="fieldList"></param>
    private void AddFieldToList(ImportObjectNew importObject, FieldMap fieldToAdd, int objectType, System.Data.DataRow previewData, ImportDataTable curTable, ref List_FieldMaps fieldList)
    {
      AddFieldToList(importObject, fieldToAdd, objectType, previewData, curTable, true, ref fieldList);
    }

    /// <summary>
    /// Determines where the given field should be added to the list, if at all.
    /// Helper function.
    /// </summary>
    /// <param name="fieldToAdd"></param>
    /// <param name="objectType"></param>
    /// <param name="fieldList"></param>
    private void AddFieldToList(ImportObjectNew importObject, FieldMap fieldToAdd, int objectType, System.Data.DataRow previewData, ImportDataTable curTable, bool checkSource, ref List_FieldMaps fieldList)
    {
      if (fieldToAdd != null && objectType > 0 && fieldList != null)
      {
        //This will likely be used for additional fields, but it will be handled after the fact if parent fields exist.
        if (fieldToAdd.ObjectType != objectType)
        {
          FieldMap newParentField = null;

          //Determine if there is a parent field already in the list to add it to.
          FieldMap currentField = null;
          // The loop does not stop at the first match, so the last parent of the same type is the
          // one used.
          for (int i = 0; i < fieldList.Count; ++i)
          {
            currentField = fieldList[i];
            if (currentField.IsSameType(fieldToAdd))
            {
              newParentField = currentField;
            }
          }

          if (newParentField == null)
          {
            //Create new parent field appropriate for the child field
            newParentField = CreateParentField(importObject, fieldToAdd);
            //Insert into fieldList.
            fieldList.InsertField(newParentField);
          }

          UpdateParentField(newParentField, fieldToAdd);
          List_FieldMaps childFieldList = newParentField.ChildFields;
          AddFieldToList(importObject, fieldToAdd, fieldToAdd.ObjectType, previewData, curTable, checkSource, ref childFieldList);
          return;
        }
        else
        {
          // Duplicates are skipped, and a display name taken from the schema fills in only when
          // the name is empty.
          if (!fieldList.FieldMapExists(fieldToAdd))
          {
            UpdateField(importObject, fieldToAdd, previewData, curTable, checkSource);
            if (string.IsNullOrEmpty(fieldToAdd.DisplayName))
            {
              fieldToAdd.DisplayName = this.mesaApiUI.Schema.ItemLabelGet(fieldToAdd.ObjectType, fieldToAdd.FieldType);
            }
            //Add it to the list
            fieldList.InsertField(fieldToAdd);
          }
        }
      }
    }

    /// <summary>
    /// Returns whether or not the button should be available
    /// </summary>
    /// <returns></returns>
    private bool EnableAddFieldButton()
    {
      if (this.mesaApiUI != null && this.mesaApiUI.LoggedIn &&
         this.mesaApiUI.HasSecurityRights(MesaUtilities.UserPermissions.AllowNewDefinitions))
      {
        ImportObjectNew importObject = GetSelectedImportObject();
        if (importObject != null)
        {
          // The button is also gated on login and the AllowNewDefinitions right. Only object types
          // whose schema supports new fields enable it.
          return MesaSchema.Instance.SupportNewFields(importObject.ObjectType);
        }
      }
      return false;
    }

    private void ButtonAddFieldClick(object sender, EventArgs e)
    {
      AddNewField();
    }

    /// <summary>
    /// Adds a new field using the AddFields dialog.
    /// </summary>
    private void AddNewField()
    {
      AddNewField(GetSelectedImportObject());
    }

    /// <summary>
    /// Adds a new field using the AddFields dialog and an existing ImportObject.
    /// </summary>
    /// <param name="importObject"></param>
    private void AddNewField(ImportObjectNew importObject)
    {
      if (this.mesaApiUI != null && this.mesaApiUI.LoggedIn && importObject != null)
      {
        AddFieldForm addFieldDialog = new AddFieldForm(importObject.ObjectType, this.mesaApiUI);

        addFieldDialog.ShowDependantFields = true;
        // Dependent types that already have a parent in the mapping tree are excluded from the
        // dialog.
        addFieldDialog.DependantFieldsToExclude = GetMappedDependentFields();

        if (addFieldDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
        {
          FieldMap newField = null;

          MesaUtilities.SchemaItem itemType = addFieldDialog.DependantFieldType;

          if (addFieldDialog.IsDependantField)
          {
            newField = CreateParentField(importObject, itemType, addFieldDialog.FieldType, addFieldDialog.FieldName);
            GetChildFields(importObject, ref newField);
          }
          else if (addFieldDialog.ItemType > 0)
          {
            newField = new FieldMap(importObject);
            newField.FieldType = addFieldDialog.ItemType;
            newField.DisplayName = addFieldDialog.FieldName;
          }

          if (newField != null)
          {
            //Add this field to the tree and mapping list.
            List_FieldMaps fieldList = ((VirtualTree)this.tvMapping).DataSource as List_FieldMaps;
            if (fieldList != null)
            {
              //Verify parent field label uniqueness.
              if (!string.IsNullOrEmpty(newField.ParentFieldName) && newField.ParentFieldType <= 0)
              {
                int fieldTag = 2;
                string tempFieldName = newField.ParentFieldName;
                while (fieldList.Contains(newField))
                {
                  newField.ParentFieldName = tempFieldName + fieldTag.ToString();
                  SetParentFieldName(ref newField);
                  ++fieldTag;
                }
              }

              fieldList.InsertField(newField);
              ((VirtualTree)this.tvMapping).UpdateRows();

              TreeviewMappingSelectRow(null, newField, true);
            }

            //Keep track of the added field in our additional field collection
            if (this.addedFields.ContainsKey(importObject.ObjectType))
            {
              fieldList = this.addedFields[importObject.ObjectType];
            }
            else
            {
              fieldList = new List_FieldMaps();
              this.addedFields.Add(importObject.ObjectType, fieldList);
            }

            // A copy is stored per object type, so AddAdditionalFields can add the field back when
            // the tree is rebuilt.
            fieldList.AddCopy(newField);
          }
        }
      }
    }

    /// <summary>
    /// Gets a list of FieldTypes that are parent fields.
    /// </summary>
    /// <returns></returns>
    private List<int> GetMappedDependentFields()
    {
      List<int> parentFields = new List<int>();
      List_FieldMaps mappingList = ((VirtualTree)this.tvMapping).DataSource as List_FieldMaps;
      if (mappingList != null)
      {
        FieldMap currentMap = null;
        for (int i = 0; i < mappingList.Count; ++i)
        {
          currentMap = mappingList[i];
          // Only top-level entries are checked. Nested children are not collected.
          if (currentMap.ParentFieldType > 0)
          {
            parentFields.Add(currentMap.ParentFieldType);
          }
        }
      }
      return parentFields;
    }

    /// <summary>
    /// Gets the list of fields for the child fields of a dependent parent
    /// </summary>
    /// <param name="parentField"></param>
    private void GetChildFields(ImportObjectNew importObject, ref FieldMap parentField)
    {
      List_FieldMaps fieldList = null;

      FieldMap tempField = null;

      FindObject.FindObject findObject = new FindObject.FindObject(importObject.ObjectType, this.mesaApiUI);
      if (findObject != null)
      {
        //Not supporting subchildren in this release
        Dictionary<int, bool> insertedFields = new Dictionary<int, bool>();
        for (int i = 0; i < findObject.Fields.Count; ++i)
        {
          tempField = new FieldMap(importObject, findObject.Fields[i]);

          //Only add fields matching the parent's object type.
          if (tempField.ObjectType == parentField.ObjectType && !insertedFields.ContainsKey(tempField.FieldType))
          {
            if (fieldList == null)
            {
              fieldList = new List_FieldMaps();
            }
            //Set display
            tempField.DisplayName = this.mesaApiUI.Schema.ItemLabelGet(tempField.ObjectType, tempField.FieldType);
            insertedFields.Add(tempField.FieldType, true);
            fieldList.Add(tempField);
          }
        }
      }

      //If none were added, there might not be any available fields in the search.
      //We should still pull every possible option/
      //Populate with schema search 
      if (fieldList == null)
      {
        List<MesaUtilities.SchemaItem> schemaFields = this.mesaApiUI.Schema.GetObjectFormItems(parentField.ObjectType);
        if (schemaFields != null && schemaFields.Count > 0)
        {
          fieldList = new List_FieldMaps(schemaFields.Count);

          for (int i = 0; i < schemaFields.Count; ++i)
          {
            tempField = new FieldMap(importObject, schemaFields[i]);

            fieldList.InsertField(tempField);
          }
        }
      }

      if (fieldList != null)
      {
        //One Item
        if (fieldList.Count == 1)
        {
          //We are a single field, making us the single field and no children.
          parentField.FieldType = fieldList[0].FieldType;
          return;
        }

        //One level of sub types
        for (int i = 0; i < fieldList.Count; ++i)
        {
          tempField = fieldList[i];
          // Children point back to the import object and take the parent's type and name. This is
          // what makes them group under the parent.
          tempField.ParentObjectType = importObject.ObjectType;
          tempField.ParentFieldType = parentField.ParentFieldType;
          tempField.ParentFieldName = parentField.ParentFieldName;
        }

        parentField.ChildFields = fieldList;
      }
    }
    #endregion

    #region Methods - Duplicate Checking

    /// <summary>
    /// Loads the duplicate checking page.
    /// </summary>
    private void LoadDuplicateCheckingPage()
    {
      LoadImportObjectDuplicateCombo();
      LoadImportMergeOptions();
      LoadDuplicateCheckingFields();
      LoadDuplicateCheckingOptions();
    }

    private void LoadImportObjectDuplicateCombo()
    {
      this.cboDuplicateItems.BeginUpdate();
      try
      {
        this.cboDuplicateItems.Items.Clear();

        ImportObjectNew importObject = null;
        int objType = 0;
        string objectName = string.Empty;

        for (int i = 0; i < this.objectList.Count; i++)
        {
          importObject = this.objectList[i];
          objType = importObject.ObjectType;
          //Find all valid objects, without duplicates
          if (Array.IndexOf(INVALIDITEMTYPES, objType) < 0 && this.cboDuplicateItems.Items.ValueList.FindByDataValue(objType) == null && importObject.HasFieldMappings())
          {
            objectName = this.mesaApiUI.Schema.ObjectNameGet(objType);

            this.cboDuplicateItems.Items.Add(objType, objectName).Appearance.Image = this.mesaApiUI.ImageManager.GetImage(objType, MesaUtilities.ImageSize.Medium);
          }
        }

        // Selects the first entry even when no items were added.
        this.cboDuplicateItems.SelectedIndex = 0;
      }
      finally
      {
        this.cboDuplicateItems.EndUpdate();
      }
    }
    private void LoadImportMergeOptions()
    {
      try
      {
        this.cboImportOptions.BeginUpdate();

        this.cboImportOptions.Items.Clear();
        this.cboImportOptions.Items.Add(ImportMergeSettings.Create, "Create new and merge matches");
        this.cboImportOptions.Items.Add(ImportMergeSettings.Merge, "Merge matches only");
        this.cboImportOptions.Items.Add(ImportMergeSettings.Ignore, "Ignore matches");
        this.cboImportOptions.Items.Add(ImportMergeSettings.Link, "(NEW) Link and Add");
      }
      finally
      {
        this.cboImportOptions.EndUpdate();
      }
    }
    private void cboDuplicateItems_ValueChanged(object sender, System.EventArgs e)
    {
      // The page is reloaded only when events are not suppressed. The nav buttons are refreshed
      // either way.
      if (!this.supressEvents)
      {
        LoadDuplicateCheckingFields();
        LoadDuplicateCheckingOptions();
      }
      EnableNavButtons();
    }

    private void LoadDuplicateCheckingFields()
    {
      this.tvDuplicateFields.BeginUpdate();
      try
      {
        this.tvDuplicateFields.Nodes.Clear();

        int objType = MesaUtilities.MesaUtilsBase.ParseInteger(this.cboDuplicateItems.Value, 0);

        if (objType > 0)
        {
          FieldMap tempField = null;
          Infragistics.Win.UltraWinTree.TreeNodesCollection rootNodes = null;
          Infragistics.Win.UltraWinTree.UltraTreeNode parentNode = null;
          string fieldKey = string.Empty;
          ImportObjectNew importObject = null;

          for (int i = 0; i < this.objectList.Count; i++)
          {
            importObject = this.objectList[i];
            if (importObject != null && importObject.ObjectType == objType && importObject.HasFieldMappings())
            {
              for (int f = 0; f < importObject.FieldMappings.Count; f++)
              {
                tempField = importObject.FieldMappings[f];

                if (tempField.IsMapped)
                {
                  rootNodes = null;

                  //1st level child fields (child field from top level object)
                  if (tempField.ObjectType != importObject.ObjectType)
                  {
                    // CompanySet, Tag, and child fields with no parent type are left out of
                    // duplicate checking.
                    if (tempField.ObjectType == (int)MesaUtilities.MesaItemType.CompanySet ||
                        tempField.ObjectType == (int)MesaUtilities.MesaItemType.Tag ||
                        tempField.ParentFieldType <= 0)
                    {
                      //These weren't implemented the same way other objects are, so some additional customization had to occur.
                      //this is subchild object/field that we don't support yet.
                      continue;
                    }

                    //only support 2-3 levels deep (Object -> (Child -> SubChild)* -> Item).
                    fieldKey = string.Format("{0}_{1}", tempField.ObjectType, tempField.ParentFieldType);
                    parentNode = this.tvDuplicateFields.GetNodeByKey(fieldKey);
                    if (parentNode == null)
                    {
                      parentNode = this.tvDuplicateFields.Nodes.Add(fieldKey);
                      parentNode.Text = GetParentFieldName(tempField);
                    }

                    if (parentNode != null)
                    {
                      rootNodes = parentNode.Nodes;
                    }
                  }

                  if (rootNodes == null)
                  {
                    rootNodes = this.tvDuplicateFields.Nodes;
                  }

                  // The leaf key is the duplicate-check argument string. This is what gets saved
                  // to and matched in DuplicateFields.
                  fieldKey = tempField.ToDupeCheckingArgs();
                  if(!rootNodes.Exists(fieldKey))
                  {
                    parentNode = rootNodes.Add(fieldKey);
                    parentNode.Text = tempField.DisplayName;
                    parentNode.Tag = tempField;
                  }
                }
              }
            }
          }

          //If there are any children with only one item, move it a level up.
          Infragistics.Win.UltraWinTree.UltraTreeNode node = null;
          // Walks backwards because each single-child node is removed at n and its child is
          // appended at the end.
          for (int n = this.tvDuplicateFields.Nodes.Count - 1; n >= 0; --n)
          {
            node = this.tvDuplicateFields.Nodes[n];
            if (node.Nodes.Count == 1)
            {
              parentNode = node.Nodes[0];

              //We have updated the display names of parent nodes during the creation phase
              parentNode.Text = node.Text;

              //copy to parent node
              this.tvDuplicateFields.Nodes.Remove(node);
              this.tvDuplicateFields.Nodes.Add(parentNode);
            }
          }
        }

        this.tvDuplicateFields.ExpandAll();
      }
      finally
      {
        this.tvDuplicateFields.EndUpdate();
      }
    }

    private DuplicateChecking GetCurrentDupeSettings()
    {
      int objType = MesaUtilities.MesaUtilsBase.ParseInteger(this.cboDuplicateItems.Value, 0);
      if (objType > 0)
      {
        DuplicateChecking curSettings = null;
        for (int i = 0; i < this.duplicateSettings.Count; i++)
        {
          curSettings = this.duplicateSettings[i];
          if (curSettings.ObjectType == objType)
          {
            return curSettings;
          }
        }
      }

      return null;
    }

    private void LoadDuplicateCheckingOptions()
    {
      DuplicateChecking curSettings = GetCurrentDupeSettings();

      // When the type has no saved settings, the defaults are shown and nothing is saved here.
      if (curSettings == null)
      {
        curSettings = new DuplicateChecking();
      }

      chkFindDuplicates.Checked = (curSettings.ImportMergeSettings != MesaUtilities.ImportMergeSettings.None);

      if (curSettings.ImportMergeSettings == MesaUtilities.ImportMergeSettings.None)
      {
        // When duplicate checking is off, the combo still shows Create, so turning it on starts
        // from a valid option.
        this.cboImportOptions.Value = ImportMergeSettings.Create;
      }
      else
      {
        this.cboImportOptions.Value = curSettings.ImportMergeSettings;
      }

      chkDupesAllowBlanks.Checked = curSettings.AllowBlankFields;

      LoadDuplicateCheckingOptions(this.tvDuplicateFields.Nodes, curSettings);
    }

    private CheckState LoadDuplicateCheckingOptions(Infragistics.Win.UltraWinTree.TreeNodesCollection nodeCollection, DuplicateChecking curSettings)
    {
      CheckState curState = CheckState.Unchecked;

      if (nodeCollection != null && nodeCollection.Count > 0)
      {
        Infragistics.Win.UltraWinTree.UltraTreeNode node = null;

        for (int i = 0; i < nodeCollection.Count; i++)
        {
          node = nodeCollection[i];

          if (node.Nodes.Count > 0)
          {
            // A parent's check state is built from its children: Checked or Unchecked when all
            // children agree, or Indeterminate when they differ.
            node.CheckedState = LoadDuplicateCheckingOptions(node.Nodes, curSettings);
          }
          else if (curSettings.DuplicateFields.Contains(node.Key))
          {
            node.CheckedState = CheckState.Checked;
          }
          else
          {
            node.CheckedState = CheckState.Unchecked;
          }

          if (i == 0)
          {
            curState = node.CheckedState;
          }
          else if (curState != node.CheckedState)
          {
            curState = CheckState.Indeterminate;
          }
        }
      }

      return curState;
    }

    private void SaveDuplicateCheckingOptions()
    {
      DuplicateChecking curSettings = GetCurrentDupeSettings();

      if (curSettings == null)
      {
        curSettings = new DuplicateChecking();
        curSettings.ObjectType = MesaUtilities.MesaUtilsBase.ParseInteger(this.cboDuplicateItems.Value, 0);
        this.duplicateSettings.Add(curSettings);
      }

      // Settings are reset before saving, so turning off duplicate checking stores None with no
      // fields. AllowBlankFields is left at its earlier value in that case.
      curSettings.ImportMergeSettings = MesaUtilities.ImportMergeSettings.None;
      curSettings.DuplicateFields.Clear();

      if (chkFindDuplicates.Checked)
      {
        curSettings.ImportMergeSettings = MesaUtilsBase.ParseEnumerator<ImportMergeSettings>(this.cboImportOptions.Value, ImportMergeSettings.None);
        curSettings.AllowBlankFields = chkDupesAllowBlanks.Checked;

        // Only checked leaves are saved. A parent's own state is never stored.
        SaveDuplicateCheckingOptions(this.tvDuplicateFields.Nodes, ref curSettings);
      }
    }
    private void SaveDuplicateCheckingOptions(Infragistics.Win.UltraWinTree.TreeNodesCollection nodeCollection, ref DuplicateChecking curSettings)
    {
      if (nodeCollection != null && nodeCollection.Count > 0)
      {
        Infragistics.Win.UltraWinTree.UltraTreeNode node = null;

        for (int i = 0; i < nodeCollection.Count; i++)
        {
          node = nodeCollection[i];
          if (node.Nodes.Count > 0)
          {
            SaveDuplicateCheckingOptions(node.Nodes, ref curSettings);
          }
          else if (node.CheckedState == CheckState.Checked)
          {
            curSettings.DuplicateFields.Add(node.Key);
          }
        }
      }
    }

    private bool ValidateDuplicateCheckingPage(bool showMessage)
    {
      bool isValid = true;

      //Next tab is determined at this point.
      this.tabWizard.Tabs[ScreenKeyDuplicates].Tag = "Next";
      if (GetNextKey(ScreenKeyDuplicates) != ScreenKeyDuplicates)
      {
        this.tabWizard.Tabs[ScreenKeyDuplicates].Tag = "Validate";
      }

      // With duplicate checking on, the page needs a merge option and at least one checked field.
      // With it off, the page is always valid.
      if (chkFindDuplicates.Checked)
      {
        isValid = (this.cboImportOptions.Value != null);

        if (isValid)
        {
          isValid = HasCheckedNode(this.tvDuplicateFields.Nodes);
        }
      }

      return isValid;
    }
    #endregion // #region Methods - Duplicate Checking
  }
}
