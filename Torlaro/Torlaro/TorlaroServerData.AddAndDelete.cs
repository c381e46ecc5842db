/*
 * Server-side handlers and helpers that change data. They mark activities complete, delete objects
 * by id or by comma-separated id lists, add and delete custom fields and object types, and filter
 * objects by the current user's security rights. Most public entry points follow one pattern:
 * check cbRequest.Count, parse positional parameters with MesaUtilsBase, call a private helper
 * that runs a stored procedure through loggedInUser.mesaDAL, and put any error text into
 * cbResponse.ErrorText. Field and object additions also update the in-memory MesaSchema.Instance
 * and push a one-entry model to SaveExagoConfiguration. The class also starts, pauses and stops
 * cbBatchQueue, and Dispose stops that queue.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Net.Mail;
using System.Collections.Generic;
using System.Data.SqlClient;

using RequestResponse;
using Mesa;
using MesaUtilities;
using ServerConfig = MesaUtilities.ServerConfig;
// using ServerConfig.Server; -- no such namespace: ServerConfig is the class MesaUtilities.ServerConfig

namespace Torlaro
{
  public partial class TorlaroServerData : IDisposable
  {
    [RequestResponse("set")]
    internal void Set_ActivityComplete(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      // Parameter 0 is the activity id and parameter 1 is the complete flag; fewer than two leaves
      // the response empty apart from the error text.
      if (cbRequest.Count < 2)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }

      Guid activityId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
      bool markAsComplete = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(1));
      DateTime convertedDate = new DateTime();

      // ActivityComplete reports failure as non-empty text, so an empty string is the success test
      // below.
      cbResponse.ErrorText = ActivityComplete(loggedInUser, activityId, markAsComplete, out convertedDate);
      if (cbResponse.ErrorText.Length == 0)
      {
        // On success the response carries exactly one value, the date that ActivityComplete
        // returned through its out parameter.
        cbResponse.InitRequestParams(1);
        cbResponse.SetRequestParam(0, convertedDate);
      }
    }

    /// <summary>
    /// Returns the subset of objectList that passes the requested rights, or null when objectList
    /// is null or empty or when no object passes. When the requested flags add up to no allowed or
    /// no denied bits, the whole list comes back unchecked.
    /// </summary>
    private LookupData VerifySecurityRights(LoggedInUser loggedInUser, LookupData objectList, SecurityRights rightsToCheck)
    {
      LookupData results = null;
      if (objectList != null && objectList.Count > 0)
      {
        //assign the rights to an int
        int allowedRights = 0;
        int deniedRights = 0;

        // Each requested right adds its own bit to allowedRights and its paired denied bit to
        // deniedRights. For example, See plus Modify gives allowed = SeeRights + ModifyRights and
        // denied = SeeDeniedRights + ModifyDeniedRights.
        if ((rightsToCheck & SecurityRights.SeeRights) > 0)
        {
          allowedRights += (int)SecurityRights.SeeRights;
          deniedRights += (int)SecurityRights.SeeDeniedRights;
        }
        if ((rightsToCheck & SecurityRights.CreateRights) > 0)
        {
          allowedRights += (int)SecurityRights.CreateRights;
          deniedRights += (int)SecurityRights.CreateDeniedRights;
        }
        if ((rightsToCheck & SecurityRights.ModifyRights) > 0)
        {
          allowedRights += (int)SecurityRights.ModifyRights;
          deniedRights += (int)SecurityRights.ModifyDeniedRights;
        }
        if ((rightsToCheck & SecurityRights.DeleteRights) > 0)
        {
          allowedRights += (int)SecurityRights.DeleteRights;
          deniedRights += (int)SecurityRights.DeleteDeniedRights;
        }

        if (allowedRights > 0 && deniedRights > 0)
        {
          //if there are too many items to check, in case it has to check 10,000 in 1 db statement
          //the sql command provided by the .Net DAL limits the items to 8,000
          StringBuilder objectChecks = new StringBuilder(8000);
          LookupData resultsSubset = null;
          for (int i = 0; i < objectList.Count; i++)
          {
            if (objectChecks.Length > 0) objectChecks.Append(",");
            objectChecks.Append(objectList[i].GuidId);

            // A flush happens once the list reaches 7900 characters, which keeps each batch under
            // the 8000-character @objectids parameter. If every id prints as a 36-character GUID,
            // 213 ids take 7880 characters and the 214th brings it to 7917, so batches hold 214
            // ids.
            if (objectChecks.Length >= 7900) //the string is close to the 8000 character limit
            {
              resultsSubset = VerifySecurityRights(loggedInUser, objectChecks.ToString(), allowedRights, deniedRights);
              if (resultsSubset != null && resultsSubset.Count > 0)
              {
                // Batches that pass are merged into one LookupData; batches with no passing rows
                // are dropped.
                if (results == null) results = resultsSubset;
                else results.Append(resultsSubset, false);
              }
              // Clearing the builder starts the next batch. Any ids left over after the loop are
              // sent by the check that follows it.
              objectChecks.Length = 0; //reset the string builder
            }
          }

          //now check the remaining objects in the objectList
          if (objectChecks.Length > 0)
          {
            resultsSubset = VerifySecurityRights(loggedInUser, objectChecks.ToString(), allowedRights, deniedRights);
            if (resultsSubset != null && resultsSubset.Count > 0)
            {
              if (results == null) results = resultsSubset;
              else results.Append(resultsSubset, false);
            }
          }
        }
        else results = objectList;
      }
      return results;
    }

    /// <summary>
    /// Sends one comma-separated batch to cb_Security_VerifySecurityRights and wraps the "objects"
    /// result table. It returns null on empty input, on an empty result, or when an exception is
    /// passed to the handler.
    /// </summary>
    private LookupData VerifySecurityRights(LoggedInUser loggedInUser, string objectList, int allowedRights, int deniedRights)
    {
      LookupData results = null;
      try
      {
        if (!string.IsNullOrEmpty(objectList) && allowedRights > 0 && deniedRights > 0)
        {
          DataSet resultSet = null;
          SqlParameter[] parms = new SqlParameter[3];
          parms[0] = MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 8000, objectList);
          parms[1] = MesaDAL.MakeInParam("@allowedRights", SqlDbType.Int, 0, allowedRights);
          parms[2] = MesaDAL.MakeInParam("@deniedRights", SqlDbType.Int, 0, deniedRights);

          loggedInUser.mesaDAL.RunProc("cb_Security_VerifySecurityRights", parms, out resultSet, "objects");
          // A result set that fails DSHasTableAndRowCount leaves results null, which the list
          // overload treats as "none passed".
          if (MesaUtilsBase.DSHasTableAndRowCount(resultSet, 0, 1)) results = new LookupData(resultSet);
        }
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }

      return results;
    }

    [RequestResponse("set")]
    internal void Set_MesaObjectDelete(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      try
      {
        if (cbRequest.Count < 1)
        {
          cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
          return;
        }
        // Parameter 0 is the object's GUID. Any exception, including the SysAdmin refusal, goes to
        // CustomExceptionHandler rather than into cbResponse.ErrorText.
        Guid mesaObjId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));

        MesaObjectDelete(loggedInUser, mesaObjId);
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }
    }

    [RequestResponse("set")]
    internal void Set_MesaObjectDeleteMultiple(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      if (cbRequest.Count < 1)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }

      try
      {
        // Parameter 0 is a comma-separated id string. An empty string deletes nothing and still
        // returns no error.
        string objectsToDelete = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
        if (!string.IsNullOrEmpty(objectsToDelete))
        {
          // Related files are handled before the rows. The string overload of MesaObjectDelete
          // only runs the stored procedure, so each caller starts the file cleanup itself.
          MesaFileWorker.DeleteRelatedFilesNoWait(loggedInUser.mesaDAL, objectsToDelete);
          MesaObjectDelete(loggedInUser, objectsToDelete);
        }
      }
      catch (Exception ex)
      {
        // Unlike the single-object handler, this one returns the exception message to the caller.
        cbResponse.ErrorText = ex.Message;
        CustomExceptionHandler.HandleException(ex);
      }
    }

    private void MesaObjectDelete(LoggedInUser loggedInUser, Guid mesaObjId)
    {
      // IsUserSysAdmin is checked first, so the SysAdmin account's files and row are never
      // touched.
      if (IsUserSysAdmin(mesaObjId)) throw new SecurityException("The SysAdmin user can not be deleted.");

      MesaFileWorker.DeleteRelatedFilesNoWait(loggedInUser.mesaDAL, mesaObjId);
      MesaObjectDelete(loggedInUser, mesaObjId.ToString());
    }

    /// <summary>
    /// Deletes the objects of a LookupData in batches, using the same 7900-character flush rule as
    /// VerifySecurityRights. For each batch it handles the related files first and then runs the
    /// stored procedure.
    /// </summary>
    private void MesaObjectDelete(LoggedInUser loggedInUser, LookupData objectsToDelete)
    {
      if (objectsToDelete != null && objectsToDelete.Count > 0)
      {
        StringBuilder objectIds = new StringBuilder(8000);
        for (int i = 0; i < objectsToDelete.Count; i++)
        {
          if (objectIds.Length > 0) objectIds.Append(",");
          objectIds.Append(objectsToDelete[i].GuidId);

          if (objectIds.Length >= 7900) //the string is close to the 8000 character limit
          {
            MesaFileWorker.DeleteRelatedFilesNoWait(loggedInUser.mesaDAL, objectIds.ToString());
            MesaObjectDelete(loggedInUser, objectIds.ToString());
            objectIds.Length = 0; //reset the string builder and get a new set of ids ready for removal
          }
        }

        if (objectIds.Length > 0)
        {
          MesaFileWorker.DeleteRelatedFilesNoWait(loggedInUser.mesaDAL, objectIds.ToString());
          MesaObjectDelete(loggedInUser, objectIds.ToString());
        }
      }
    }

    /// <summary>
    /// Runs cb_Objects_RemoveMultiple for one comma-separated id string of at most 8000 characters;
    /// an empty or null string does nothing.
    /// </summary>
    private void MesaObjectDelete(LoggedInUser loggedInUser, string objectsToDelete)
    {
      if (!string.IsNullOrEmpty(objectsToDelete))
      {
        try
        {
          SqlParameter[] parms = new SqlParameter[1];
          parms[0] = MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 8000, objectsToDelete);

          loggedInUser.mesaDAL.RunProc("cb_Objects_RemoveMultiple", parms);
        }
        catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }
      }
    }

    private NameGuidType GetNameGuidType(LoggedInUser loggedInUser, Guid objectId)
    {
      NameGuidType ngType = null;
      // This check sits outside the try block, so an empty id reaches the caller as an
      // ArgumentNullException instead of going to CustomExceptionHandler.
      if (objectId == Guid.Empty) throw new ArgumentNullException("objectId", "Invalid object id provided");

      try
      {
        SqlParameter[] parms = new SqlParameter[5];
        parms[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectId);
        parms[1] = MesaDAL.MakeOutParam("@objectnameRet", SqlDbType.VarChar, 255);
        parms[2] = MesaDAL.MakeOutParam("@objecttypeRet", SqlDbType.Int, 0);
        parms[3] = MesaDAL.MakeOutParam("@subtypeRet", SqlDbType.Int, 0);
        parms[4] = MesaDAL.MakeOutParam("@inactiveRet", SqlDbType.Bit, 1);

        loggedInUser.mesaDAL.RunProc("cb_Objects_GetObjectNameType", parms);
        int objectType = MesaUtilsBase.ParseInteger(parms[2].Value);
        // Only a positive @objecttypeRet builds a result; zero or less, or a handled exception,
        // returns null.
        if (objectType > 0)
        {
          ngType = new NameGuidType();
          ngType.GuidId = objectId;
          ngType.Name = MesaUtilsBase.ParseString(parms[1].Value);
          ngType.Type = objectType;
          ngType.SubType = MesaUtilsBase.ParseInteger(parms[3].Value);
          ngType.Inactive = MesaUtilsBase.ParseBoolean(parms[4].Value, false);
        }
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }

      return ngType;
    }

    /// <summary>
    /// Calls cb_Activities_FloatActivities for the logged-in user with both dates and returns its
    /// DataSet, or null when an exception is handled.
    /// </summary>
    private DataSet FloatActivities(LoggedInUser loggedInUser, DateTime userDate, DateTime convertedDate)
    {
      DataSet ds = null;

      try
      {
        SqlParameter[] parms = new SqlParameter[3];
        parms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
        parms[1] = MesaDAL.MakeInParam("@userdate", SqlDbType.DateTime, 0, userDate);
        parms[2] = MesaDAL.MakeInParam("@convertedDate", SqlDbType.DateTime, 0, convertedDate);

        loggedInUser.mesaDAL.RunProc("cb_Activities_FloatActivities", parms, out ds);
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }

      return ds;
    }

    private string ItemGetBulkText(LoggedInUser loggedInUser, Guid objectId, int itemType)
    {
      string value = string.Empty;

      try
      {
        // An empty object id or a non-positive item type skips the query and returns an empty
        // string.
        if (objectId != Guid.Empty && itemType > 0)
        {
          SqlParameter[] parms = new SqlParameter[2];
          parms[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectId);
          parms[1] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType);

          value = MesaUtilsBase.ParseString(loggedInUser.mesaDAL.ExecuteScalarProc("cb_ItemsBulk_GetObjectItem", parms));
        }
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }

      return value;
    }

    private DataTable GetItemValues(LoggedInUser loggedInUser, int objectType, int itemType)
    {
      DataTable results = null;

      try
      {
        // Both types must be positive, or the result is null without a database call.
        if (objectType > 0 && itemType > 0)
        {
          SqlParameter[] parms = new SqlParameter[2];
          parms[0] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType);
          parms[1] = MesaDAL.MakeInParam("@itemType", SqlDbType.Int, 0, itemType);

          DataSet resultSet = null;
          loggedInUser.mesaDAL.RunProc("cb_Items_GetValues", parms, out resultSet);
          if (MesaUtilsBase.DSHasTableAndRowCount(resultSet, 0, 2)) results = resultSet.Tables[0];
        }
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }

      return results;
    }

    private DataTable GetFieldInformation(LoggedInUser loggedInUser, int objectType, bool filterOutFormulas)
    {
      DataTable results = null;

      try
      {
        DataSet resultSet = null;
        SqlParameter[] parms = new SqlParameter[2];
        parms[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
        parms[1] = MesaDAL.MakeInParam("@filterOutFormulas", SqlDbType.Bit, 0, filterOutFormulas);

        loggedInUser.mesaDAL.RunProc("cb_MesaSystem_GetFieldInformation", parms, out resultSet);
        // The first table is returned only when DSHasTableAndRowCount accepts it; otherwise the
        // result is null.
        if (MesaUtilsBase.DSHasTableAndRowCount(resultSet, 0, 0)) results = resultSet.Tables[0];
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }

      return results;
    }

    /// <summary>
    /// Adds a field described by a data row, then registers it with Exago. The lookuptype and
    /// lookupoptions columns default to -1 when unreadable, which the field-adding overload treats
    /// as "not given".
    /// </summary>
    private void AddField(LoggedInUser loggedInUser, DataRow dr)
    {
      if (dr != null)
      {
        int objectType = MesaUtilsBase.ParseInteger(dr["objecttype"]);
        string label = MesaUtilsBase.ParseString(dr["label"]);
        int lookupType = MesaUtilsBase.ParseInteger(dr["lookuptype"], -1);
        int lookupOptions = MesaUtilsBase.ParseInteger(dr["lookupoptions"], -1);
        ItemCtrlType bulkType = MesaUtilsBase.ParseEnumerator<ItemCtrlType>(dr["bulktype"]);
        string ctsDataType = MesaUtilsBase.ParseString(dr["ctsdatatype"]);
        int validations = MesaUtilsBase.ParseInteger(dr["validations"]);
        bool required = MesaUtilsBase.ParseBoolean(dr["required"], false);
        bool trackChanges = MesaUtilsBase.ParseBoolean(dr["trackchanges"], false);

        int itemType = 0;
        // itemType stays 0 if the add fails in a way the exception handler absorbs, and that 0
        // then appears in the Exago field id and name.
        AddField(loggedInUser, objectType, label, lookupType, lookupOptions, bulkType, ctsDataType, validations, required, trackChanges, out itemType);

        // Add the new field to our exagoModel as well
        ExagoDataObjectModel[] updatedModel = new ExagoDataObjectModel[0]; // Don't send down any JSON so Exago doesn't save changes that don't pertain to this field

        // Get the objectName
        string objectName = Schema.ObjectGet(objectType).Name.Replace(" ", "_").Replace("-", "_");
        // Spaces and hyphens become underscores, and then every character that is neither a word
        // character nor a hyphen is removed, with a 1.5-second regex timeout. For example, "Acme &
        // Co" becomes "Acme_&_Co" and then "Acme__Co".
        objectName = System.Text.RegularExpressions.Regex.Replace(objectName, "[^\\w-]", "", System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1.5));

        updatedModel = updatedModel.Concat(new ExagoDataObjectModel[]
        {
          new ExagoDataObjectModel
          {
            DataObjectName = objectName,
            IncludedInExago = true,
            ObjectType = objectType,
            Columns = new List<ExagoDataObjectFieldModel>
          {
            new ExagoDataObjectFieldModel
            {
              // Field ids pair the object type with the new item type. For example, object type 3
              // and item type 1042 give FieldId "3:1042" and FieldName "f_3_1042".
              DataObjectName = objectName,
              FieldDisplayName = label,
              FieldId = $"{objectType}:{itemType}",
              FieldName = $"f_{objectType}_{itemType}",
              IncludedInExago = true,
              IsReadonly = false
            }
          }
          }
        }).ToArray();
      
        // Have to send it to Exago to handle it nicely
        SaveExagoConfiguration(loggedInUser, updatedModel);
      }
    }

    /// <summary>
    /// Creates a custom field through cb_MesaSystem_AddField, returns the new item type through
    /// itemType, and adds the field to the in-memory schema. The rights check and the
    /// SupportNewFields check throw before the try block, so the caller receives those exceptions.
    /// </summary>
    internal void AddField(LoggedInUser loggedInUser, int objectType, string label, int lookupType, int lookupOptions, ItemCtrlType bulkType, string ctsDataType, int validations, bool required, bool trackChanges, out int itemType)
    {
      if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, MesaUtilities.UserPermissions.ModifySystemDesign))
        throw new Exception("You do not have rights to add a new field.");
      if (!DataDictionary.SupportNewFields(loggedInUser.mesaDAL, objectType))
      {
        string pluralGroupName = DataDictionary.ObjectPluralNameGet(loggedInUser.mesaDAL, objectType);
        throw new Exception(string.Format("{0} do not support adding new fields", pluralGroupName));
      }

      itemType = 0;
      try
      {
        SqlParameter[] parms = new SqlParameter[10];
        parms[0] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType);
        parms[1] = MesaDAL.MakeInParam("@label", SqlDbType.NVarChar, 255, label);
        // Each optional argument starts as NULL and is replaced below only when it counts as
        // given.
        parms[2] = MesaDAL.MakeInParam("@lookupType", SqlDbType.Int, 0, DBNull.Value);
        parms[3] = MesaDAL.MakeInParam("@lookupOptions", SqlDbType.Int, 0, DBNull.Value);
        parms[4] = MesaDAL.MakeInParam("@bulkType", SqlDbType.Int, 0, DBNull.Value);
        parms[5] = MesaDAL.MakeInParam("@ctsDataType", SqlDbType.VarChar, 30, DBNull.Value);
        parms[6] = MesaDAL.MakeInParam("@validations", SqlDbType.Int, 0, DBNull.Value);
        parms[7] = MesaDAL.MakeInParam("@required", SqlDbType.Bit, 0, DBNull.Value);
        parms[8] = MesaDAL.MakeInParam("@trackChanges", SqlDbType.Bit, 0, DBNull.Value);
        parms[9] = MesaDAL.MakeOutParam("@itemType", SqlDbType.Int, 0);

        // The sentinels differ by argument. lookupType counts as given unless it is -1, so 0 is
        // sent. lookupOptions and validations must be positive. bulkType must be nonzero. required
        // and trackChanges are sent only when true, so false reaches the procedure as NULL.
        if (lookupType != -1) parms[2].Value = lookupType;
        if (lookupOptions > 0) parms[3].Value = lookupOptions;
        if (bulkType != 0) parms[4].Value = (int)bulkType;
        if (!string.IsNullOrEmpty(ctsDataType)) parms[5].Value = ctsDataType;
        if (validations > 0) parms[6].Value = validations;
        if (required) parms[7].Value = required;
        if (trackChanges) parms[8].Value = trackChanges;

        loggedInUser.mesaDAL.RunProc("cb_MesaSystem_AddField", parms);
        // The procedure returns the new item type in its output parameter; the schema entry below
        // is keyed on that value.
        itemType = MesaUtilsBase.ParseInteger(parms[9].Value);

        var itemAdd = MesaSchema.Instance.ItemCreateCustom(objectType, itemType, label, lookupType, lookupOptions, (int)bulkType, ctsDataType, validations, required, trackChanges);
        MesaSchema.Instance.AddField(itemAdd);
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }
    }

    private void DeleteField(LoggedInUser loggedInUser, DataRow dr)
    {
      if (dr != null)
      {
        int objectType = 0;
        int itemType = 0;

        // A row marked Deleted throws on a current-version read, so its values come from
        // DataRowVersion.Original.
        if (dr.RowState == DataRowState.Deleted)
          objectType = MesaUtilsBase.ParseInteger(dr["objecttype", DataRowVersion.Original]);
        else
          objectType = MesaUtilsBase.ParseInteger(dr["objecttype"]);

        if (dr.RowState == DataRowState.Deleted)
          itemType = MesaUtilsBase.ParseInteger(dr["type", DataRowVersion.Original]);
        else
          itemType = MesaUtilsBase.ParseInteger(dr["type"]);

        DeleteField(loggedInUser, objectType, itemType);
      }
    }

    private void DeleteField(LoggedInUser loggedInUser, int objectType, int itemType)
    {
      // A field that does not exist is skipped without error. The rights check and the
      // system-field check run only for fields that exist and throw outside the try block.
      if (DataDictionary.ItemExists(loggedInUser.mesaDAL, objectType, itemType)) 
      {
        if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, MesaUtilities.UserPermissions.ModifySystemDesign))
          throw new Exception("You do not have rights to delete a field.");
        if (!DataDictionary.FieldCanBeDeleted(loggedInUser.mesaDAL, objectType, itemType))
          throw new Exception("This is a system field that can not be deleted.");

        try
        {
          SqlParameter[] parms = new SqlParameter[2];
          parms[0] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, DBNull.Value);
          parms[1] = MesaDAL.MakeInParam("@itemType", SqlDbType.Int, 0, itemType);
          // A non-positive object type is sent as NULL.
          if (objectType > 0) parms[0].Value = objectType;

          loggedInUser.mesaDAL.RunProc("cb_MesaSystem_DeleteField", parms);
          // The local schema entry is removed only after the stored procedure returns without
          // throwing.
          MesaSchema.Instance.DeleteField(objectType, itemType); //the field has been deleted, we need to remove it locally
        }
        catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }
      }
    }

    /// <summary>
    /// Only rows in the Added state are created. Each row's id column is overwritten with the
    /// object type that the database returned, or 0 when none came back.
    /// </summary>
    private void AddObject(LoggedInUser loggedInUser, ref DataTable objectTable)
    {
      if (objectTable != null)
      {
        DataRow dr = null;
        for (int i = objectTable.Rows.Count - 1; i >= 0; i--)
        {
          dr = objectTable.Rows[i];
          if (dr.RowState == DataRowState.Added)
          {
            dr["id"] = AddObject(loggedInUser, dr);
          }
        }
      }
    }

    private int AddObject(LoggedInUser loggedInUser, DataRow dr)
    {
      int objectType = 0;
      if (dr != null)
      {
        string singularName = MesaUtilsBase.ParseString(dr["singularname"]);
        string pluralName = MesaUtilsBase.ParseString(dr["name"]);
        int hideMode = MesaUtilsBase.ParseInteger(dr["hidemode"]);
        int showMode = MesaUtilsBase.ParseInteger(dr["showmode"]);
        string iconKey = MesaUtilsBase.ParseString(dr["icon"]);
        bool trackDeletion = MesaUtilsBase.ParseBoolean(dr["trackdeletion"], false);

        objectType = AddObject(loggedInUser, singularName, pluralName, showMode, hideMode, iconKey, trackDeletion);
      }
      return objectType;
    }

    /// <summary>
    /// Creates an object type through cb_MesaSystem_AddObject and returns its number, or 0 if the
    /// add failed and the exception was handled. The rights check throws to the caller before any
    /// database work.
    /// </summary>
    private int AddObject(LoggedInUser loggedInUser, string singularName, string pluralName, int showMode, int hideMode, string iconKey, bool trackDeletion)
    {
      if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, MesaUtilities.UserPermissions.ModifySystemDesign))
        throw new Exception("You do not have rights to add a new object.");

      int objectType = 0;
      try
      {
        SqlParameter[] parms = new SqlParameter[7];
        parms[0] = MesaDAL.MakeInParam("@singularName", SqlDbType.NVarChar, 50, singularName);
        parms[1] = MesaDAL.MakeInParam("@pluralName", SqlDbType.NVarChar, 50, pluralName);
        parms[2] = MesaDAL.MakeInParam("@showMode", SqlDbType.Int, 0, DBNull.Value);
        parms[3] = MesaDAL.MakeInParam("@hideMode", SqlDbType.Int, 0, DBNull.Value);
        parms[4] = MesaDAL.MakeInParam("@iconKey", SqlDbType.NVarChar, 500, iconKey);
        parms[5] = MesaDAL.MakeInParam("@trackDeletion", SqlDbType.Bit, 0, DBNull.Value);
        parms[6] = MesaDAL.MakeOutParam("@objectType", SqlDbType.Int, 0);

        // showMode and hideMode are sent only when positive, and trackDeletion only when true;
        // otherwise the procedure receives NULL.
        if (showMode > 0) parms[2].Value = showMode;
        if (hideMode > 0) parms[3].Value = hideMode;
        if (trackDeletion) parms[5].Value = trackDeletion;
        loggedInUser.mesaDAL.RunProc("cb_MesaSystem_AddObject", parms);
        objectType = MesaUtilsBase.ParseInteger(parms[6].Value);

        //objects added later with an identity don't appear in our schema until a user logs out and logs back in
        var objectAdd = new SchemaObject(objectType, pluralName, singularName, hideMode, showMode, iconKey, trackDeletion);
        // The schema entry uses the object type returned by the procedure, so it is added only
        // after that procedure call.
        MesaSchema.Instance.AddObject(objectAdd);

        // Add the new object to our exagoModel as well
        ExagoDataObjectModel[] updatedModel = new ExagoDataObjectModel[0]; // Don't send down any JSON so Exago doesn't save changes that don't pertain to this object

        // Get the objectName
        string objectName = singularName.Replace(" ", "_").Replace("-", "_");
        objectName = System.Text.RegularExpressions.Regex.Replace(objectName, "[^\\w-]", "", System.Text.RegularExpressions.RegexOptions.None, System.TimeSpan.FromSeconds(1.5)); // 0-9, a-z, -, _

        updatedModel = updatedModel.Concat(new ExagoDataObjectModel[]
        {
          new ExagoDataObjectModel
          {
            // A new object type is registered with Exago with an empty column list; its fields are
            // registered one at a time as they are added.
            DataObjectName = objectName,
            IncludedInExago = true,
            ObjectType = objectType,
            Columns = new List<ExagoDataObjectFieldModel>()
          }
        }).ToArray();

        // Have to send it to Exago to handle it nicely
        SaveExagoConfiguration(loggedInUser, updatedModel);
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }

      return objectType;
    }

    /// <summary>
    /// Run, Stop and Pause pass through to cbBatchQueue when it exists, and a null queue is a
    /// no-op.
    /// </summary>
    internal void Run()
    {
      try 
      {
        if (cbBatchQueue != null) cbBatchQueue.Start();
      }
      catch(Exception ex) { CustomExceptionHandler.HandleException(ex, true); }
    }
    
    internal void Stop(Guid mesaUserId)
    {
      try 
      {
        if (cbBatchQueue != null) cbBatchQueue.Stop(mesaUserId);
      }
      catch(Exception ex) { CustomExceptionHandler.HandleException(ex, true); }
    }

    internal void Pause()
    {
      try
      {
        if (cbBatchQueue != null) cbBatchQueue.Pause();
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }
    }
    #region IDisposable
    public void Dispose()
    {
      try
      {
        // GC.SuppressFinalize runs after Dispose(true), so an explicitly disposed instance does
        // not also go through the finalizer.
        Dispose(true);
        GC.SuppressFinalize(this);
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }
    }

    protected virtual void Dispose(bool disposing)
    {
      try 
      {
        // The disposed flag makes Stop run at most once, whether disposal comes from Dispose or
        // from the finalizer; Stop(Guid.Empty) passes an empty user id to cbBatchQueue.Stop.
        if (!this.disposed)
        {
          Stop(Guid.Empty);
        }
        this.disposed = true; 
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); };
    }

    ~TorlaroServerData()
    {
      Dispose(false);
    }

    private void DoSomething()
    {
      if (disposed) throw new ObjectDisposedException("TorlaroServerData");
    }

    private void Close()
    {
      Dispose();
    }
    #endregion

    [RequestResponse("set")]
    internal void Set_DeleteIfUnrelated(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      try
      {
        if (cbRequest.Count < 2)
        {
          cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
          return;
        }

        // Parameter 0 is the object and parameter 1 is the master object. An empty master id makes
        // the call a no-op that reports no error.
        Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
        Guid masterId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
        if (Guid.Empty != masterId)
        {
          int relatedCount = 0;
          cbResponse.ErrorText = GetRelatedObjectsCount(loggedInUser, masterId, objectId, out relatedCount);
          if (cbResponse.ErrorText.Length == 0)
          {
            // A relatedCount of zero deletes the master object. A positive count instead passes
            // false to MesaObjectRelate for the master and object pair. A negative count does
            // neither.
            if (relatedCount == 0) MesaObjectDelete(loggedInUser, masterId);
            else if (relatedCount > 0) MesaObjectRelate(loggedInUser, masterId, objectId, false);
          }
        }
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }
    }

    /// <summary>
    /// Returns an error message or an empty string. The rights check happens first, then the table
    /// name and primary-key column come from DataDictionary, and the identifiers are validated
    /// before any SQL is built.
    /// </summary>
    private string EntityDeleteRows(LoggedInUser loggedInUser, int objectType, string objectIdentifiers)
    {
      if (!CanDeleteObjectType(loggedInUser, objectType)) return string.Format("Insufficient rights to delete {0}.", DataDictionary.ObjectPluralNameGet(loggedInUser.mesaDAL, objectType));

      string tableName = DataDictionary.ObjectGetTableName(loggedInUser.mesaDAL, objectType);
      string primaryKey = DataDictionary.ObjectGetPrimaryColumn(loggedInUser.mesaDAL, objectType);

      string safeIdentifiers = BuildSafeIdentifierList(objectIdentifiers);
      // One bad token empties the list, so no rows are deleted when any identifier fails
      // validation.
      if (safeIdentifiers.Length == 0) return "Invalid object identifiers.";

      StringBuilder sql = new StringBuilder();
      // With identifiers "12, 7", the statement reads DELETE dbo.<table> WHERE <key> IN ( 12,7 ).
      sql.AppendFormat("DELETE dbo.{0} ", tableName);
      sql.AppendFormat("WHERE {0} IN ( {1} )", primaryKey, safeIdentifiers);

      loggedInUser.mesaDAL.RunWork(sql.ToString());
      return string.Empty;
    }

    //accepts only numbers and guids (optionally quoted) so nothing else reaches the sql statement
    private static string BuildSafeIdentifierList(string objectIdentifiers)
    {
      // Each comma-separated token is trimmed and stripped of single quotes, and empty tokens are
      // skipped. Numbers are written back in invariant form and GUIDs are re-quoted in standard
      // format. Any other token makes the whole result empty. For example, " 007 ,, -3" becomes
      // "7,-3", and "12,abc" becomes "".
      if (string.IsNullOrEmpty(objectIdentifiers)) return string.Empty;

      StringBuilder safeList = new StringBuilder();
      foreach (string part in objectIdentifiers.Split(','))
      {
        string value = part.Trim().Trim('\'');
        if (value.Length == 0) continue;

        long number;
        Guid guid;
        // The separator is written before the token is checked, but a failing token returns an
        // empty string, so no stray comma can reach the output.
        if (safeList.Length > 0) safeList.Append(",");
        if (long.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out number))
          safeList.Append(number.ToString(System.Globalization.CultureInfo.InvariantCulture));
        else if (Guid.TryParse(value, out guid))
          safeList.Append("'").Append(guid.ToString()).Append("'");
        else
          return string.Empty;
      }
      return safeList.ToString();
    }

    [RequestResponse("set")]
    internal void Set_EntityDeleteRows(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      try
      {
        if (cbRequest.Count < 2)
        {
          cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
          return;
        }
        // An unparsable object type becomes -1 and is still passed on to the rights check in
        // EntityDeleteRows.
        int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0), -1);
        string objectIdentifiers = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));

        string errText = EntityDeleteRows(loggedInUser, objectType, objectIdentifiers);
        // An empty errText marks success, because EntityDeleteRows reports every refusal as text
        // rather than throwing.
        cbResponse.ErrorText = errText;
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }
    }

    [RequestResponse("set")]
    internal void Set_ShowInactiveObjects(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      try
      {
        if (cbRequest.Count < 1)
        {
          cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
          return;
        }
        // The flag is stored only on this LoggedInUser instance; this handler writes nothing to
        // the database.
        bool active = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(0));
        loggedInUser.ShowInactiveObjects = active;
      }
      catch (Exception ex) { CustomExceptionHandler.HandleException(ex, true); }
    }
  }
}
