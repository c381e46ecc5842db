/*
 * Implements the server side of merging or duplicating records and the bulk steps that merge
 * groups of duplicate search results. Most bulk helpers pass a result set ID and a group range to
 * a stored procedure with a long timeout, and do nothing when the ID is empty. The linked-field
 * helper builds its own T-SQL batch instead. The two request handlers first check the delete right
 * for the type of the first item, then either return field data or build a winner record from
 * posted values, copy related and dependent rows onto it, and, when merging, move lookup fields
 * and delete the source records. GUID lists go to the database as comma-separated chunks kept
 * under the 8000-character VarChar parameter limit.
 */
using System;
using System.Collections.Generic;
using MesaUtilities;

namespace Torlaro {
  public partial class TorlaroServerData : IDisposable {

    #region Set Methods 

    #region MergeWizard 
    private void MergeDuplicatesMergeBulkFields(LoggedInUser loggedInUser, Guid resultsetID, string fieldList, bool replaceFields, bool mergeBlankFields, int minGroup, int maxGroup) {
      if (resultsetID != Guid.Empty) {
        System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[6];
        parms[0] = Mesa.MesaDAL.MakeInParam("@resultsetid", System.Data.SqlDbType.UniqueIdentifier, 0, resultsetID);
        parms[1] = Mesa.MesaDAL.MakeInParam("@fieldlist", System.Data.SqlDbType.NVarChar, 4000, fieldList);
        parms[2] = Mesa.MesaDAL.MakeInParam("@replaceFields", System.Data.SqlDbType.Bit, 0, replaceFields);
        parms[3] = Mesa.MesaDAL.MakeInParam("@allowBlankFields", System.Data.SqlDbType.Bit, 0, mergeBlankFields);
        parms[4] = Mesa.MesaDAL.MakeInParam("@minGroup", System.Data.SqlDbType.Int, 0, minGroup);
        parms[5] = Mesa.MesaDAL.MakeInParam("@maxGroup", System.Data.SqlDbType.Int, 0, maxGroup);

        loggedInUser.mesaDAL.RunProc("cb_DuplicatesMerge_MergeBulkFields", parms, 60 * 60 * 6);
      }
    } // MergeDuplicatesMergeBulkFields

    /// <summary>
    /// Same parameter shape and empty-ID guard as MergeDuplicatesMergeBulkFields, but calls the
    /// lookup-field merge procedure, so the two can be driven with the same field list and flags.
    /// </summary>
    private void MergeDuplicatesMergeLookupFields(LoggedInUser loggedInUser, Guid resultsetID, string fieldList, bool replaceFields, bool mergeBlankFields, int minGroup, int maxGroup) {
      if (resultsetID != Guid.Empty) {
        System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[6];
        parms[0] = Mesa.MesaDAL.MakeInParam("@resultsetid", System.Data.SqlDbType.UniqueIdentifier, 0, resultsetID);
        parms[1] = Mesa.MesaDAL.MakeInParam("@fieldlist", System.Data.SqlDbType.NVarChar, 4000, fieldList);
        parms[2] = Mesa.MesaDAL.MakeInParam("@replaceFields", System.Data.SqlDbType.Bit, 0, replaceFields);
        parms[3] = Mesa.MesaDAL.MakeInParam("@allowBlankFields", System.Data.SqlDbType.Bit, 0, mergeBlankFields);
        parms[4] = Mesa.MesaDAL.MakeInParam("@minGroup", System.Data.SqlDbType.Int, 0, minGroup);
        parms[5] = Mesa.MesaDAL.MakeInParam("@maxGroup", System.Data.SqlDbType.Int, 0, maxGroup);

        loggedInUser.mesaDAL.RunProc("cb_DuplicatesMerge_MergeLookupFields", parms, 60 * 60 * 6);
      }
    } // MergeDuplicatesMergeLookupFields

    /// <summary>
    /// Sends only the result set and the group range to the linked-item merge procedure. An empty
    /// result set ID skips the call.
    /// </summary>
    private void MergeDuplicatesMergeLinks(LoggedInUser loggedInUser, Guid resultsetID, int minGroup, int maxGroup) {
      if (resultsetID != Guid.Empty) {
        System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[3];
        parms[0] = Mesa.MesaDAL.MakeInParam("@resultsetid", System.Data.SqlDbType.UniqueIdentifier, 0, resultsetID);
        parms[1] = Mesa.MesaDAL.MakeInParam("@minGroup", System.Data.SqlDbType.Int, 0, minGroup);
        parms[2] = Mesa.MesaDAL.MakeInParam("@maxGroup", System.Data.SqlDbType.Int, 0, maxGroup);

        loggedInUser.mesaDAL.RunProc("cb_DuplicatesMerge_MergeLinkedItems", parms, 60 * 60 * 6);
      }
    } // MergeDuplicatesMergeLinks

    /// <summary>
    /// Sends only the result set and the group range to the relationship merge procedure. An empty
    /// result set ID skips the call.
    /// </summary>
    private void MergeDuplicatesMergeRelationships(LoggedInUser loggedInUser, Guid resultsetID, int minGroup, int maxGroup) {
      if (resultsetID != Guid.Empty) {
        System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[3];
        parms[0] = Mesa.MesaDAL.MakeInParam("@resultsetid", System.Data.SqlDbType.UniqueIdentifier, 0, resultsetID);
        parms[1] = Mesa.MesaDAL.MakeInParam("@minGroup", System.Data.SqlDbType.Int, 0, minGroup);
        parms[2] = Mesa.MesaDAL.MakeInParam("@maxGroup", System.Data.SqlDbType.Int, 0, maxGroup);

        loggedInUser.mesaDAL.RunProc("cb_DuplicatesMerge_MergeRelationships", parms, 60 * 60 * 6);
      }
    } // MergeDuplicatesMergeRelationships

    private void MergeDuplicatesMergeLinkedFields(LoggedInUser loggedInUser, Guid resultsetID, bool replaceFields, int linkedObjectType, int minGroup, int maxGroup) {
      MesaUtilities.SchemaObject schemaObject = Mesa.DataDictionary.GetSchemaObject(loggedInUser.mesaDAL, linkedObjectType);
      if (schemaObject != null) {
        System.Text.StringBuilder work = new System.Text.StringBuilder();
        ///(DuplicatesResults.objectid, ObjectXRef.relatedid/AddressLink.relatedid/PhoneLink.relatedid).
        work.AppendFormat(" DECLARE @fieldsTable TABLE (objectid uniqueidentifier, relatedid uniqueidentifier, itemtype int) ");

        /// DuplicateResults.objectid will either be 
        /// 1) A linkID for a record the user selected to maintain after the merge (merge winner). 
        /// 2) A capsule ID for a capsule joining the merge winner record
        /// 3) A capsule ID for a capsule that will lose its relationship with a merged record and will be deleted
        /// 
        /// By finding all the records that are seemingly related (by the same party), we already have 
        /// criteria #1 and #2 in #LinkedFieldMerge in this step.
        /// 
        work.AppendFormat(" IF OBJECT_ID('tempdb..#LinkedFieldMerge') IS NOT NULL ");
        // The temp table is dropped first so that the SELECT INTO below can create it again when
        // one already exists on the connection.
        work.AppendFormat(" DROP TABLE #LinkedFieldMerge ");

        // Copies every linked-table row whose relatedid matches a DuplicateResults objectid in the
        // requested result set and group range.
        work.AppendFormat(" SELECT T.* INTO #LinkedFieldMerge ");
        work.AppendFormat(" FROM DuplicateResults D ");
        work.AppendFormat(" INNER JOIN {0} T ", schemaObject.TableName);
        work.AppendFormat(" ON D.objectid = T.relatedid ");
        work.AppendFormat(" WHERE D.resultsetid = @resultsetid ");
        work.AppendFormat(" AND D.groupid >= @minGroup ");
        work.AppendFormat(" AND D.groupid <= @maxGroup ");
        work.AppendFormat(" ALTER TABLE #LinkedFieldMerge ");
        // Removes the id column from the copy, so the closing INSERT ... SELECT * does not carry
        // it into the linked table.
        work.AppendFormat(" DROP COLUMN id ");

        /// To get capsules for the records being merged, we match on the linkID for a merged record.
        work.AppendFormat(" UPDATE T SET T.relatedid = D.mergeitemid ");
        work.AppendFormat(" FROM #LinkedFieldMerge T ");
        work.AppendFormat(" INNER JOIN DuplicateResults D ");
        work.AppendFormat(" ON D.objectid = T.relatedid ");
        work.AppendFormat(" WHERE D.resultsetid = @resultsetid ");
        work.AppendFormat(" AND D.groupid >= @minGroup ");
        work.AppendFormat(" AND D.groupid <= @maxGroup ");

        /// Keeps track of all the data that could possibly already exist if we are not copying
        /// linked fields to a merged record.
        work.AppendFormat(" INSERT INTO @fieldsTable ");
        // Records each distinct (relatedid, itemtype) pair the incoming rows would fill, now keyed
        // by the merge item. Rows with NULL itemtype are untyped and are left out.
        work.AppendFormat(" (relatedid, itemtype) ");
        work.AppendFormat(" SELECT DISTINCT relatedid, itemtype ");
        work.AppendFormat(" FROM #LinkedFieldMerge ");
        work.AppendFormat(" WHERE itemtype IS NOT NULL ");

        // Picks the key of one incoming row for each pair. When several copied rows share a pair,
        // only the row whose key ends up here keeps its itemtype in the next steps.
        work.AppendFormat(" UPDATE F SET F.objectid = T.{0} ", schemaObject.PrimaryColumn);
        work.AppendFormat(" FROM @fieldsTable F ");
        work.AppendFormat(" INNER JOIN #LinkedFieldMerge T ");
        work.AppendFormat(" ON F.relatedid = T.relatedid ");
        work.AppendFormat(" AND F.itemtype = T.itemtype ");

        // Pairs that the merge item already has in the real table get a freshly generated GUID,
        // which no copied row's key can equal. The NOT EXISTS step below then clears the itemtype
        // of those incoming rows, so the winner's existing typed rows are kept.
        if (!replaceFields) {
          // treat the @fieldsTable as if the fields already exist for the "lose" record that in
          // truth, do not already exist. When we finally correct the #LinkedFieldMerge table,
          // a new record will be created in the LinkTable (so that the fields data for the merge 
          // winner will not be overwritten)
          work.AppendFormat(" UPDATE F SET F.objectid = '{0}' ", Guid.NewGuid());
          work.AppendFormat(" FROM @fieldsTable F ");
          work.AppendFormat(" INNER JOIN {0} T ", schemaObject.TableName);
          work.AppendFormat(" ON T.relatedid = F.relatedid ");
          work.AppendFormat(" AND T.itemtype = F.itemtype ");
        }

        // reset the #LinkedFieldMerge table for all victims that do exist
        work.AppendFormat(" UPDATE T SET T.itemtype = NULL ");
        work.AppendFormat(" FROM #LinkedFieldMerge T ");
        work.AppendFormat(" WHERE NOT EXISTS ( ");
        work.AppendFormat(" SELECT F.objectid FROM @fieldsTable F ");
        work.AppendFormat(" WHERE F.relatedid = T.relatedid ");
        work.AppendFormat(" AND F.itemtype = T.itemtype ");
        work.AppendFormat(" AND F.objectid = T.{0}) ", schemaObject.PrimaryColumn);

        // change capsules that do not belong to the merge winner (the MergeItemID was already 
        // corrected for the records), but already have a winner, to a type of overwriting fields
        work.AppendFormat(" UPDATE T SET T.itemtype = NULL ");
        work.AppendFormat(" FROM #LinkedFieldMerge M ");
        work.AppendFormat(" INNER JOIN {0} T ", schemaObject.TableName);
        work.AppendFormat(" ON M.relatedid = T.relatedid ");
        work.AppendFormat(" AND M.itemtype = T.itemtype ");

        // delete records in the linked fields that are now reset to not overwrite the winner's fields
        work.AppendFormat(" DELETE T ");
        work.AppendFormat(" FROM #LinkedFieldMerge M ");
        work.AppendFormat(" INNER JOIN {0} T ", schemaObject.TableName);
        work.AppendFormat(" ON M.{0} = T.{0} ", schemaObject.PrimaryColumn);
        work.AppendFormat(" AND M.relatedid <> T.relatedid ");

        // move the remaining records into the linked fields table with the same linkIDs as the
        // merge winners
        work.AppendFormat(" INSERT INTO {0} ", schemaObject.TableName);
        work.AppendFormat(" SELECT * FROM #LinkedFieldMerge ");
        work.AppendFormat(" DROP TABLE #LinkedFieldMerge ");

        System.Data.SqlClient.SqlParameter[] workParms = new System.Data.SqlClient.SqlParameter[3];
        workParms[0] = Mesa.MesaDAL.MakeInParam("@resultsetid", System.Data.SqlDbType.UniqueIdentifier, 0, resultsetID);
        workParms[1] = Mesa.MesaDAL.MakeInParam("@minGroup", System.Data.SqlDbType.Int, 0, minGroup);
        workParms[2] = Mesa.MesaDAL.MakeInParam("@maxGroup", System.Data.SqlDbType.Int, 0, maxGroup);
        // RunWork is given no timeout argument, unlike the RunProc calls in the other bulk
        // helpers.
        loggedInUser.mesaDAL.RunWork(work.ToString(), workParms);

        // Passes a null list together with the result set and group range, so the dependent-object
        // merge works from the duplicate results rather than from a given record list.
        MergeDependentObjects(loggedInUser, null, resultsetID, linkedObjectType, minGroup, maxGroup);
      }
    } // MergeDuplicatesMergeLinkedFields

    /// <summary>
    /// Runs the procedure for the remaining merge steps on the given group range. An empty result
    /// set ID skips the call.
    /// </summary>
    private void MergeDuplicatesMergeMisc(LoggedInUser loggedInUser, Guid resultsetID, int minGroup, int maxGroup) {
      if (resultsetID != Guid.Empty) {
        System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[3];
        parms[0] = Mesa.MesaDAL.MakeInParam("@resultsetid", System.Data.SqlDbType.UniqueIdentifier, 0, resultsetID);
        parms[1] = Mesa.MesaDAL.MakeInParam("@minGroup", System.Data.SqlDbType.Int, 0, minGroup);
        parms[2] = Mesa.MesaDAL.MakeInParam("@maxGroup", System.Data.SqlDbType.Int, 0, maxGroup);

        loggedInUser.mesaDAL.RunProc("cb_DuplicatesMerge_MergeMisc", parms, 60 * 60 * 6);
      }
    } // MergeDuplicatesMergeMisc

    /// <summary>
    /// Calls the duplicate-removal procedure for the group range, with the same three parameters
    /// and timeout as the other bulk helpers.
    /// </summary>
    private void MergeDuplicatesRemoveDuplicates(LoggedInUser loggedInUser, Guid resultsetID, int minGroup, int maxGroup) {
      if (resultsetID != Guid.Empty) {
        System.Data.SqlClient.SqlParameter[] parms = new System.Data.SqlClient.SqlParameter[3];
        parms[0] = Mesa.MesaDAL.MakeInParam("@resultsetid", System.Data.SqlDbType.UniqueIdentifier, 0, resultsetID);
        parms[1] = Mesa.MesaDAL.MakeInParam("@minGroup", System.Data.SqlDbType.Int, 0, minGroup);
        parms[2] = Mesa.MesaDAL.MakeInParam("@maxGroup", System.Data.SqlDbType.Int, 0, maxGroup);

        loggedInUser.mesaDAL.RunProc("cb_DuplicatesMerge_RemoveDuplicates", parms, 60 * 60 * 6);
      }
    }

    /// <summary>
    /// Request handler that reads a result set GUID from parameter 0 and clears its stored
    /// duplicate results for all users, because it passes Guid.Empty as the user. With no
    /// parameters it only sets ErrorText and returns, without throwing.
    /// </summary>
    [RequestResponse("set")]
    internal void Set_DuplicatesClearResults(LoggedInUser loggedInUser, CBRequest cbRequest
      , ref CBResponse cbResponse) {
      if (cbRequest.Count < 1) {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }
      Guid resultsetID = (((CBRequestBase)cbRequest).GetRequestParam(0)).ParseGuid();

      DuplicatesClearResults(loggedInUser, resultsetID, Guid.Empty);
    }

    /// <summary>
    /// Both procedure parameters start as DBNull and get a value only when the matching GUID is
    /// non-empty. An empty userId is therefore sent as SQL NULL. The whole call is skipped when
    /// resultsetID is empty.
    /// </summary>
    private void DuplicatesClearResults(LoggedInUser loggedInUser, Guid resultsetID, Guid userId) {
      if (resultsetID != Guid.Empty) {
        System.Data.SqlClient.SqlParameter[] procParams = new System.Data.SqlClient.SqlParameter[2];
        procParams[0] = Mesa.MesaDAL.MakeInParam("@resultsetid", System.Data.SqlDbType.UniqueIdentifier, 0, DBNull.Value);
        procParams[1] = Mesa.MesaDAL.MakeInParam("@userid", System.Data.SqlDbType.UniqueIdentifier, 0, DBNull.Value);

        if (resultsetID != Guid.Empty)
          procParams[0].Value = resultsetID;

        if (userId != Guid.Empty)
          procParams[1].Value = userId;

        loggedInUser.mesaDAL.RunProc("cb_DuplicatesFind_ClearResults", procParams, 60 * 60 * 6);
      }
    } // DuplicatesClearResults
    #endregion MergeWizard 

    #endregion Set Methods

    #region Merge Wizard
    /// <summary>
    /// Parameter 0 is read with `as`, so a value that is not a List&lt;Guid&gt; becomes null. The
    /// delete right is checked against the object type of the first GUID only. A null or empty list
    /// skips that check and leaves hasDeleteRight true. MergeWizardGetFields then returns null, and
    /// that null is placed in the response.
    /// </summary>
    internal void Get_MergeWizardGetFields(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse) {
      if (cbRequest.Count < 1) {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }
      List<Guid> objectList = ((CBRequestBase)cbRequest).GetRequestParam(0) as List<Guid>;

      bool hasDeleteRight = true;
      string deleteRightExceptionMessage = "Security Exception";
      if (!objectList.CollectionIsNullOrEmpty()) {
        int objectType = Mesa.ServerHelper.GetObjectType(loggedInUser.mesaDAL, objectList[0]);
        hasDeleteRight = CanDeleteObjectType(loggedInUser, objectType);
        deleteRightExceptionMessage = CantDeleteExceptionMessage(loggedInUser.mesaDAL, objectType);
      }
      if (hasDeleteRight) {
        // Always return all the fields to the client.
        System.Data.DataSet objectFields = MergeWizardGetFields(loggedInUser, objectList);
        ((CBRequestBase)cbResponse).InitRequestParams(1);
        ((CBRequestBase)cbResponse).SetRequestParam(0, objectFields);
      }
      else {
        // The message comes from CantDeleteExceptionMessage for the first item's type. The
        // fallback "Security Exception" text is only kept when the list was empty.
        throw new MesaUtilities.SecurityException(deleteRightExceptionMessage);
      }
    }

    /// <summary>
    /// Joins the GUIDs with commas and sends a chunk once it reaches 7900 characters, so every
    /// chunk fits the VarChar(8000) parameter. A GUID in its default 36-character form plus a comma
    /// adds 37 characters. The 214th GUID brings the text to 36 + 37*213 = 7917, which triggers a
    /// flush. A leftover partial chunk is sent after the loop. Returns null for a null or empty
    /// list.
    /// </summary>
    private System.Data.DataSet MergeWizardGetFields(LoggedInUser loggedInUser
      , List<Guid> objectList) {
      System.Data.DataSet objectFields = null;

      if (objectList != null && objectList.Count > 0) {
        System.Text.StringBuilder objectFilter = new System.Text.StringBuilder();
        objectFields = new System.Data.DataSet();

        for (int i = 0; i < objectList.Count; i++) {
          if (objectFilter.Length > 0) {
            objectFilter.Append(",");
          }
          objectFilter.Append(objectList[i]);

          if (objectFilter.Length >= 7900) {
            MergeWizardGetFields(loggedInUser, objectFilter.ToString(), ref objectFields);
            objectFilter.Length = 0;
          }
        }
        if (objectFilter.Length > 0) {
          MergeWizardGetFields(loggedInUser, objectFilter.ToString(), ref objectFields);
        }
      }

      return objectFields;
    }

    private void MergeWizardGetFields(LoggedInUser loggedInUser, string objectList
      , ref System.Data.DataSet objectFields) {
      System.Data.SqlClient.SqlParameter[] sqlParams;
      if (!string.IsNullOrEmpty(objectList)) {
        sqlParams = new System.Data.SqlClient.SqlParameter[2];
        sqlParams[0] = Mesa.MesaDAL.MakeInParam("@objectids", System.Data.SqlDbType.VarChar, 8000
          , objectList);
        sqlParams[1] = Mesa.MesaDAL.MakeInParam("@filterOutFormulas", System.Data.SqlDbType.Bit, 0
          , true);
        loggedInUser.mesaDAL.RunProc("cb_Objects_GetFields", sqlParams, ref objectFields);
      }
    }

    /// <summary>
    /// Needs at least four parameters: 0 is a DataSet turned into LookupData, 1 is a DataTable of
    /// type/val rows, and the security settings and merge flag are read by enum index. The merge
    /// flag defaults to false, which means duplicate. The delete right is checked against the Type
    /// of the first NameGuidType only. The winner is returned as XML in a single response
    /// parameter.
    /// </summary>
    [RequestResponse("set")]
    internal void Set_MergeObjects(LoggedInUser loggedInUser, CBRequest cbRequest
     , ref CBResponse cbResponse) {
      if (cbRequest.Count < 4) {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }
      System.Data.DataSet objectData = ((CBRequestBase)cbRequest).GetRequestParam(0) as System.Data.DataSet;
      MesaUtilities.LookupData objectList = null;
      if (objectData != null) {
        objectList = new MesaUtilities.LookupData(objectData);
      }

      System.Data.DataTable mergeResults = ((CBRequestBase)cbRequest).GetRequestParam(1) as System.Data.DataTable;
      string securitySettings = ((CBRequestBase)cbRequest).GetRequestParamString(
        (int)RequestResponseParameters.RequestParms_Set_MergeObjects.SecuritySettings);
      bool merge = ((CBRequestBase)cbRequest
        ).GetRequestParamBool((int)RequestResponseParameters.RequestParms_Set_MergeObjects.Merge
        , false);

      bool hasDeleteRight = true;
      string deleteRightExceptionMessage = "Security Exception";
      if (objectList != null && !objectList.NameGuidTypes.CollectionIsNullOrEmpty()) {
        int objectType = objectList.NameGuidTypes[0].Type;
        hasDeleteRight = CanDeleteObjectType(loggedInUser, objectType);
        deleteRightExceptionMessage = CantDeleteExceptionMessage(loggedInUser.mesaDAL, objectType);
      }
      if (hasDeleteRight) {
        MesaUtilities.NameGuidType winner = MergeObjects(loggedInUser, objectList, mergeResults
          , merge, securitySettings);
        ((CBRequestBase)cbResponse).InitRequestParams(1);
        ((CBRequestBase)cbResponse).SetRequestParam(0, winner.ToXml());
      }
      else {
        throw new MesaUtilities.SecurityException(deleteRightExceptionMessage);
      }
    }

    /// <summary>
    /// Builds one winner record from the rows of mergeResults and the source items in objectList.
    /// When merge is true, it also moves lookup fields and deletes the sources. mergeVerb only
    /// shapes messages: "{0}d" gives "merged" or "duplicated". The two null checks sit outside the
    /// try, so their exceptions reach the caller directly. Everything thrown inside the try goes to
    /// HandleException, and null is returned if that handler returns.
    /// </summary>
    private MesaUtilities.NameGuidType MergeObjects(LoggedInUser loggedInUser
      , MesaUtilities.LookupData objectList, System.Data.DataTable mergeResults, bool merge
      , string securitySettings) {
      string mergeVerb = "Merge";
      if (!merge) {
        mergeVerb = "Duplicate";
      }

      if (objectList == null || objectList.Count <= 0) {
        throw new ArgumentNullException("objectList"
          , string.Format("No items were provided to {0}.", mergeVerb.ToLower()));
      }
      if (mergeResults == null) {
        throw new ArgumentNullException("mergeResults"
          , string.Format("No information was provided for the {0}.", mergeVerb.ToLower()));
      }

      try {
        // A result of zero or less is treated as a list mixing object types, and is reported as
        // "Items of differing types can not be merged." (or "duplicated.").
        int objectType = objectList.RefreshObjectType();
        if (objectType <= 0) {
          throw new ArgumentOutOfRangeException("objectList"
            , string.Format("Items of differing types can not be {0}d.", mergeVerb.ToLower()));
        }

        //Verify security
        MesaUtilities.SecurityRights requiredRight = (MesaUtilities.SecurityRights)5;
        // Merging also ORs the Supervisor flag into the required rights, so it asks for more than
        // duplicating does.
        if (merge) {
          requiredRight = requiredRight | MesaUtilities.SecurityRights.Supervisor;
        }
        MesaUtilities.LookupData authorizedObjectList = VerifySecurityRights(loggedInUser, objectList, requiredRight);
        int authorizedObjectsCount = 0;
        if (authorizedObjectList != null)
          authorizedObjectsCount = authorizedObjectList.Count;

        // The counts come from the authorized subset. For example, 5 items with 3 authorized gives
        // "Not authorized to merge 2 out of the 5 items.  Merge was cancelled." A null subset
        // counts as 0 authorized.
        if (authorizedObjectsCount < objectList.Count) {
          int unauthorizedObjectCount = objectList.Count - authorizedObjectsCount;
          throw new MesaUtilities.SecurityException(string.Format(
            "Not authorized to {0} {1} out of the {2} items.  {3} was cancelled."
            , mergeVerb.ToLower(), unauthorizedObjectCount, objectList.Count, mergeVerb));
        }

        // save the winner
        Guid objectInsertedOrUpdated = Guid.NewGuid();
        // These hold the winner's system attributes with their defaults. The fresh GUID is passed
        // by ref to MesaObjectInsertUpdate, which may replace it, and all later steps use whatever
        // value it holds afterwards.
        string objectInsertedOrUpdatedEtag = string.Empty;
        Guid createdUserId = loggedInUser.UserId;
        int originID = -1;
        DateTime createdTime = DateTime.MinValue;
        bool objectIsInactive = false;
        Guid securityRightsOwnerId = Guid.Empty;
        MesaUtilities.AccessLevel securityRightsAccessLevel = MesaUtilities.AccessLevel.Private;
        int itemType = -1;
        object val = null;
        bool mergeItemValueFound = true;
        // Walks the rows backwards so that RemoveAt(i) never shifts a row that has not been
        // visited yet. Rows for system attributes are consumed and removed, so the field loop
        // below sees only field values. When two rows share an attribute type, the one with the
        // lower index is read last and wins.
        for (int i = mergeResults.Rows.Count - 1; i >= 0; i--) {
          mergeItemValueFound = true;
          System.Data.DataRow row = mergeResults.Rows[i];
          itemType = row["type"].ParseInteger(-1);
          val = row["val"];

          switch (itemType) {
            case (int)MesaUtilities.SystemObjectTypes.Attributes.ETag:
              objectInsertedOrUpdatedEtag = val.ParseString();
              break;
            case (int)MesaUtilities.SystemObjectTypes.Attributes.CBUserID:
              createdUserId = val.ParseGuid();
              break;
            case (int)MesaUtilities.SystemObjectTypes.Attributes.CBCompanyID:
              originID = val.ParseInteger(0);
              break;
            case (int)MesaUtilities.SystemObjectTypes.Attributes.GeneratedTime:
              createdTime = val.ParseDate();
              // An unparsable or missing time stays at DateTime.MinValue, which skips both the UTC
              // conversion and the later MesaObjectSetCreatedTime call.
              if (createdTime != DateTime.MinValue) {
                createdTime = loggedInUser.ConvertToUtc(createdTime);
              }
              break;
            case (int)MesaUtilities.SystemObjectTypes.Attributes.InActive:
              objectIsInactive = val.ParseBoolean(false);
              break;
            case (int)MesaUtilities.SystemObjectTypes.Attributes.SecurityRightsOwnerID:
              securityRightsOwnerId = val.ParseGuid();
              break;
            case (int)MesaUtilities.SystemObjectTypes.Attributes.SecurityRightsAccessLevel:
              securityRightsAccessLevel = val.ParseEnumerator(MesaUtilities.AccessLevel.Private);
              break;
            default:
              mergeItemValueFound = false;
              break;
          }
          if (mergeItemValueFound) {
            mergeResults.Rows.RemoveAt(i);
          }
        }

        // An empty CBUserID value, whether parsed or posted, falls back to the logged-in user as
        // creator.
        if (createdUserId == Guid.Empty) {
          createdUserId = loggedInUser.UserId;
        }
        MesaObjectInsertUpdate(loggedInUser, objectType, objectInsertedOrUpdatedEtag, createdUserId
          , ref objectInsertedOrUpdated, originID);

        // These setters report failure as a non-empty string. It is thrown here, so it ends up in
        // the catch block below.
        if (createdTime != DateTime.MinValue) {
          string setCreatedTime = MesaObjectSetCreatedTime(loggedInUser, objectInsertedOrUpdated
            , createdTime);
          if (!string.IsNullOrEmpty(setCreatedTime))
            throw new Exception(setCreatedTime);
        }

        // Only true is applied. Active is what remains when no InActive row was given or it parsed
        // to false.
        if (objectIsInactive) {
          string inactiveResult = MesaObjectSetInactive(loggedInUser, objectInsertedOrUpdated
            , objectIsInactive);
          if (!string.IsNullOrEmpty(inactiveResult))
            throw new Exception(inactiveResult);
        }

        // Security is applied only when an owner was given and the level differs from Private,
        // which is also the default. An owner with a Private level is therefore not set here.
        if (securityRightsOwnerId != Guid.Empty
          && securityRightsAccessLevel != MesaUtilities.AccessLevel.Private) {
          SetSecurityOnObject(loggedInUser, objectInsertedOrUpdated, securityRightsOwnerId
            , securityRightsAccessLevel, securitySettings);
        }

        // copy related records to the winner
        CopyRelatedObjects(loggedInUser, objectList, objectInsertedOrUpdated);

        // The second pass goes over the rows left after the attribute pass. The data dictionary
        // maps each row's item type to a control type, and that control type decides how the value
        // is stored. Rows whose control type has no case are ignored.
        MesaUtilities.ItemCtrlType ctType = MesaUtilities.ItemCtrlType.Unknown;
        DateTime tempDate = DateTime.MinValue;
        // save field data to the winner
        for (int i = mergeResults.Rows.Count - 1; i >= 0; i--) {
          System.Data.DataRow row = mergeResults.Rows[i];
          itemType = row["type"].ParseInteger(-1);
          val = row["val"];

          // gets the item type (i.e. street address, phone number, job title, etc...).
          ctType = Mesa.DataDictionary.ItemCtrlTypeGet(loggedInUser.mesaDAL, objectType, itemType);
          switch (ctType) {
            case MesaUtilities.ItemCtrlType.TextualBlock:
            case MesaUtilities.ItemCtrlType.Numeric:
              // Date-with-time values are parsed and converted to UTC before saving. Other textual
              // and numeric values are saved as posted.
              if (Mesa.DataDictionary.IsDateWithTime(loggedInUser.mesaDAL, objectType,
                  itemType)) {
                tempDate = val.ParseDate();
                val = loggedInUser.ConvertToUtc(tempDate);
              }
              SaveItemValue(loggedInUser, objectInsertedOrUpdated, objectType, itemType, ctType
                , val);
              break;
            case MesaUtilities.ItemCtrlType.DataList:
              SaveLookupValue(loggedInUser, objectInsertedOrUpdated, objectType, itemType, val);
              break;
            // For these control types, val holds the id of a linked address, phone or
            // cross-reference row, and MergeLinkedField gives that row the field's item type on
            // the winner.
            case MesaUtilities.ItemCtrlType.Address:
            case MesaUtilities.ItemCtrlType.Phone:
            case MesaUtilities.ItemCtrlType.Link:
              // these "merge linked items" functions are copied from the old (version 1) merge 
              // duplicate method that relied on the data stores stored procedures
              MergeLinkedField(loggedInUser, objectInsertedOrUpdated, itemType, ctType, val);
              break;
            default:
              break;
          }
        }

        // Associate children with the copied record.
        MergeDependentObjects(loggedInUser, objectInsertedOrUpdated);

        // Merge Lookup Fields so that joins are properly calculated
        // Duplicate does not require removing lookup fields or objects being duplicated
        if (merge) {
          // copy lookup fields (from the previous step) to the new merged record
          MergeLookupFields(loggedInUser, objectList, objectInsertedOrUpdated);
          // delete the unneeded records (record victims)
          MesaObjectDelete(loggedInUser, objectList);
        }

        // Formulas are processed after all values, links and dependent rows are in place, so they
        // see the finished winner.
        ProcessFormulasForObject(loggedInUser, objectInsertedOrUpdated, false);

        // Builds the winner's name/GUID/type value, which Set_MergeObjects serialises into the
        // response.
        return GetNameGuidType(loggedInUser, objectInsertedOrUpdated);
      }
      catch (Exception err) {
        // This catch also receives the SecurityException and ArgumentOutOfRangeException thrown
        // above, and the failures of the setter calls.
        Mesa.CustomExceptionHandler.HandleException(err, true);
      }
      return null;
    }

    /// <summary>
    /// Sets itemtype on one linked row to fieldType, but only when that row already has relatedid
    /// equal to objectId. If no row matches, the UPDATE changes nothing. It returns early for an
    /// empty objectId, a fieldType of zero or less, a control type other than Address, Link or
    /// Phone, a value that does not parse to a non-empty GUID, or a schema object missing its table
    /// or primary column.
    /// </summary>
    private void MergeLinkedField(LoggedInUser loggedInUser, Guid objectId, int fieldType
      , MesaUtilities.ItemCtrlType controlType, object val) {
      if (objectId != Guid.Empty && fieldType > 0) {
        int linkedObjectType = 0;
        switch (controlType) {
          case MesaUtilities.ItemCtrlType.Address:
            linkedObjectType = (int)MesaUtilities.SystemObjectTypes.AddressObjectId;
            break;
          case MesaUtilities.ItemCtrlType.Link:
            linkedObjectType = (int)MesaUtilities.SystemObjectTypes.ObjectXRefObjectId;
            break;
          case MesaUtilities.ItemCtrlType.Phone:
            linkedObjectType = (int)MesaUtilities.SystemObjectTypes.PhoneObjectId;
            break;
          default:
            return;
        }

        Guid linkedItemId = val.ParseGuid();
        if (linkedItemId != Guid.Empty) {
          MesaUtilities.SchemaObject linkedObject = Mesa.DataDictionary.GetSchemaObject(loggedInUser.mesaDAL
            , linkedObjectType);
          if (linkedObject != null && !string.IsNullOrEmpty(linkedObject.TableName)
            && !string.IsNullOrEmpty(linkedObject.PrimaryColumn)) {

            System.Text.StringBuilder work = new System.Text.StringBuilder();
            work.AppendFormat(" UPDATE {0} ", linkedObject.TableName);
            work.AppendFormat(" SET itemtype = @fieldType ");
            work.AppendFormat(" WHERE relatedid = @relatedid ");
            work.AppendFormat(" AND {0} = @linkedid ", linkedObject.PrimaryColumn);

            System.Data.SqlClient.SqlParameter[] workParms =
              new System.Data.SqlClient.SqlParameter[3];
            workParms[0] = Mesa.MesaDAL.MakeInParam("@relatedid", System.Data.SqlDbType.UniqueIdentifier, 0, objectId);
            workParms[1] = Mesa.MesaDAL.MakeInParam("@linkedid", System.Data.SqlDbType.UniqueIdentifier, 0, linkedItemId);
            workParms[2] = Mesa.MesaDAL.MakeInParam("@fieldType", System.Data.SqlDbType.Int, 0, fieldType);
            loggedInUser.mesaDAL.RunWork(work.ToString(), workParms);
          }
        }
      }
    }

    /// <summary>Move related records from the source records to the destination record.</summary>
    /// <param name="sourceObjects">A list of source records.</param>
    /// <param name="objectToLinkTo">The record these sources records are moving to.</param>
    private void CopyRelatedObjects(LoggedInUser loggedInUser
      , MesaUtilities.LookupData sourceObjects, Guid objectToLinkTo) {
      // Uses the same 7900-character chunking as MergeWizardGetFields, built from each item's
      // GuidId, and sends every chunk to the same destination record.
      if (sourceObjects != null && sourceObjects.Count > 0 && objectToLinkTo != Guid.Empty) {
        System.Text.StringBuilder fromIdList = new System.Text.StringBuilder(8000);

        for (int i = 0; i < sourceObjects.Count; i++) {
          if (fromIdList.Length > 0) {
            fromIdList.Append(",");
          }
          fromIdList.Append(sourceObjects[i].GuidId);

          if (fromIdList.Length >= 7900) {
            CopyRelatedObjects(loggedInUser, fromIdList.ToString(), objectToLinkTo);
            fromIdList.Length = 0;
          }
        }
        if (fromIdList.Length > 0) {
          CopyRelatedObjects(loggedInUser, fromIdList.ToString(), objectToLinkTo);
        }
      }
    }

    /// <summary>Move related records from the source records to the destination record.</summary>
    /// <param name="sourceObjects">A list of source records.</param>
    /// <param name="objectToLinkTo">The record these sources records are moving to.</param>
    private void CopyRelatedObjects(LoggedInUser loggedInUser
      , string sourceObjects, Guid objectToLinkTo) {
      // Skips the call when the id list is empty or the target is Guid.Empty. Procedure errors are
      // passed to HandleException inside this method.
      try {
        if (!string.IsNullOrEmpty(sourceObjects) && objectToLinkTo != Guid.Empty) {

          System.Data.SqlClient.SqlParameter[] workParams = new System.Data.SqlClient.SqlParameter[2];
          workParams[0] = Mesa.MesaDAL.MakeInParam("@fromIds", System.Data.SqlDbType.VarChar, 8000, sourceObjects);
          workParams[1] = Mesa.MesaDAL.MakeInParam("@toId", System.Data.SqlDbType.UniqueIdentifier, 
            0, objectToLinkTo);

          loggedInUser.mesaDAL.RunProc("cb_ObjectXRef_CopyRelatedObjects", workParams);
        }
      }
      catch (Exception err) {
        Mesa.CustomExceptionHandler.HandleException(err, true);
      }
    }

    /// <summary>
    /// Wraps the single record in a LookupData and runs the dependent merge for addresses, then
    /// phones, then object cross-references. Guid.Empty and -1 bounds are passed because no
    /// duplicate result set applies.
    /// </summary>
    private void MergeDependentObjects(LoggedInUser loggedInUser, Guid objectId) {
      MesaUtilities.LookupData relatedList = new MesaUtilities.LookupData();
      relatedList.Add(objectId);

      MergeDependentObjects(loggedInUser, relatedList, Guid.Empty
        , (int)MesaUtilities.SystemObjectTypes.AddressObjectId, -1, -1);

      MergeDependentObjects(loggedInUser, relatedList, Guid.Empty
        , (int)MesaUtilities.SystemObjectTypes.PhoneObjectId, -1, -1);

      MergeDependentObjects(loggedInUser, relatedList, Guid.Empty
        , (int)MesaUtilities.SystemObjectTypes.ObjectXRefObjectId, -1, -1);
    }

    /// <summary>Moves records from their table to this records table.</summary>
    /// Intended use: Moving records related to this record so they reference it.
    /// This can be used for Address, Phones, Contacts, etc...
    private void MergeDependentObjects(LoggedInUser loggedInUser, MesaUtilities.LookupData relatedList
      , Guid mergeResultsId, int objectType, int minGroup, int maxGroup) {
      // Looks up the table and primary column for objectType, collects the item types the data
      // dictionary marks for duplicate checking, and hands them to the overload that works on
      // table details. No database work happens when no schema object exists.
      MesaUtilities.SchemaObject schemaObject = Mesa.DataDictionary.GetSchemaObject(loggedInUser.mesaDAL
        , objectType);
      if (schemaObject != null) {
        string tablename = schemaObject.TableName;
        string primaryColumn = schemaObject.PrimaryColumn;

        List<int> searchFields = new List<int>();
        List<MesaUtilities.SchemaItem> duplicateCheck = Mesa.DataDictionary.GetDuplicateCheckingFields(loggedInUser.mesaDAL, objectType);
        for (int i = 0; i < duplicateCheck.Count; i++) {
          searchFields.Add(duplicateCheck[i].ItemType);
        }
        MergeDependentObjects(loggedInUser, relatedList, mergeResultsId, objectType, tablename
          , primaryColumn, searchFields, minGroup, maxGroup);
      }
    }
    #endregion Merge Wizard
  }
}
