/*
 * Loads an object's related objects, reads and writes server-level and per-object settings, and
 * applies a saved change set to the database through stored procedures. A save starts at
 * MesaObjectSave(MesaObject) or MesaObjectSaveBySystem. Either one takes update results from the
 * object and passes them to the core overload, which writes items, bulk items, security, name,
 * subtype, inactive flag, times, priority, reminders and appointment data in a fixed order. It
 * then either aborts the object's pending changes or merges the results back into it. Most private
 * helpers report failure as a returned message string, and later save steps run only while that
 * message is still empty. The RequestResponse handlers check the parameter count, read parameters
 * by enum position, and fill the response the same way.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;
using Torlaro;
#endregion

namespace Torlaro
{
    public partial class TorlaroServerData : IDisposable
    {
        /// <summary>
        /// Fills lookupData with the objects related to mesaObjId, optionally filtered by a
        /// positive type. It then takes the row for mesaObjId itself out of the "objects" table and
        /// records it as the parent. Returns error text, or empty on success. If lookupData is
        /// null, a new instance is created and handed back through ref.
        /// </summary>
        private string MesaObjectGetRelatedList(LoggedInUser loggedInUser, ref LookupData lookupData, int mesaObjType, Guid mesaObjId)
        {
            string sErrorMessage = string.Empty;
            try
            {
                int iItemCount = 0;
                bool bFoundItem = false;
                // Clearing here makes sure nothing from an earlier lookup survives. ObjectType
                // stays Undefined unless a positive type was passed in.
                if (lookupData == null) lookupData = new LookupData();
                lookupData.Clear();
                lookupData.ObjectType = (int)MesaUtilities.ObjectType.Undefined;
                // GetAllRelatedObjects swaps in a new DataSet and sets iItemCount to the number of
                // rows in its "objects" table. Relationships go into a separate table of the same
                // DataSet.
                sErrorMessage = GetAllRelatedObjects(loggedInUser, mesaObjId, mesaObjType, false, ref lookupData.DSObjects, ref iItemCount);
                // The scan for the parent row runs only when the lookup succeeded and returned at
                // least one row.
                if (sErrorMessage.Length == 0 && iItemCount > 0)
                {
                    Guid parentObjId = Guid.Empty;
                    int parentObjType = -1;
                    try
                    {
                        if (mesaObjType > 0)
                        {
                            lookupData.ObjectType = mesaObjType;
                        }
                        // The table is checked before rows are read by position, so a result
                        // without an "objects" table skips the scan and falls through to the
                        // fallback below.
                        if (MesaUtilsBase.DSHasTableAndRowCount(lookupData.DSObjects, "objects", 1))
                        {
                            DataTable dtObjects = lookupData.DSObjects.Tables["objects"];
                            DataRow drCurRow = null;
                            for (int iRowNum = 0; iRowNum < dtObjects.Rows.Count; iRowNum++)
                            {
                                drCurRow = dtObjects.Rows[iRowNum];
                                // Columns are read by position: column 0 must hold a Guid and
                                // column 1 an int. Any other type throws InvalidCastException,
                                // which the catch below turns into the returned message.
                                parentObjId = (Guid)drCurRow[0];
                                parentObjType = (int)drCurRow[1];
                                if (parentObjId == mesaObjId)
                                {
                                    // The text of column 2 becomes the parent's string value,
                                    // along with the id and type read from the same row.
                                    lookupData.SetParentInfo(drCurRow[2].ToString(), parentObjId, parentObjType);
                                    bFoundItem = true;
                                    // The object's own row is removed so that the table holds only
                                    // its related objects. The loop must break at once because the
                                    // row collection has just changed under the index.
                                    lookupData.DSObjects.Tables["objects"].Rows.Remove(drCurRow);
                                    break;
                                }
                            }	// for (int iRowNum
                        }	// if (MesaUtilsBase.
                    }
                    catch (Exception ex)
                    {
                        CustomExceptionHandler.HandleException(ex);
                        // An error here also skips the fallback, so the parent info stays unset.
                        sErrorMessage = ex.Message;
                    }
                }
                if (sErrorMessage.Length == 0 && !bFoundItem)
                {
                    // Fallback when no row matched mesaObjId, for example when the filter excluded
                    // it: the parent keeps the id, gets empty text and an Undefined type.
                    lookupData.SetParentInfo(string.Empty, mesaObjId, (int)MesaUtilities.ObjectType.Undefined);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
            return sErrorMessage;
        }

        /// <summary>
        /// Runs a parameterless stored procedure and loads its result into the "ObjectAndOtherKey"
        /// table of the caller's DataSet. Returns the exception message, or empty on success.
        /// </summary>
        private string MesaObjectGetAllObjectAndOtherKey(LoggedInUser loggedInUser, ref DataSet dsMesaObjIdAndOtherKey)
        {
            string sErrorMessage = string.Empty;
            try
            {
                loggedInUser.mesaDAL.RunProc("cb_Objects_GetAllObjectAndOtherKey", ref dsMesaObjIdAndOtherKey, "ObjectAndOtherKey");
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                sErrorMessage = ex.Message;
            }
            return sErrorMessage;
        }


        /// <summary>
        /// Get an object setting value.
        /// </summary>
        /// <param name="loggedInUser">The user requesting the object setting value.</param>
        /// <param name="cbRequest">Request Params: objecId, settingName, key</param>
        /// <param name="cbResponse">Response Params: values</param>
        [RequestResponse("get")]
        internal void Get_GetObjectSetting(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                // Checks the request's parameter count against NumRequestParams before any
                // parameter is read by its enum position.
                cbRequest.ValidateRequest((int)RequestResponseParameters.RequestParms_Get_GetObjectSetting.NumRequestParams);

                Guid objectId = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParms_Get_GetObjectSetting.objectId);
                string settingName = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParms_Get_GetObjectSetting.settingName);
                string key = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParms_Get_GetObjectSetting.key);
                string val = string.Empty;

                val = ServerHelper.GetObjectSetting(loggedInUser.mesaDAL, objectId, settingName, key, false);

                // The response is sized first, then its single settingValue slot is filled; an
                // unset setting arrives as whatever ServerHelper returned.
                cbResponse.InitRequestParams((int)RequestResponseParameters.ResponseParms_Get_GetObjectSetting.NumResponseParams);
                cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Get_GetObjectSetting.settingValue, val);

            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                // Unlike the private helpers, which return messages, this handler logs and then
                // rethrows, so the request pipeline sees the failure.
                throw;
            }
        }


        /// <summary>
        /// Return a server setting.
        /// </summary>
        /// <param name="cbRequest">Request Params: settingKey.</param>
        /// <param name="cbResponse">Response Params: val, parm1, and parm2.</param>
        [RequestResponse("get")]
        internal void Get_GetServerSetting(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // There is no try block here, so validation errors and the ArgumentNullException for
            // an empty key go straight to the caller.
            cbRequest.ValidateRequest((int)RequestResponseParameters.RequestParms_Get_GetServerSetting.NumRequestParams);
            string sSettingKey = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParms_Get_GetServerSetting.settingKey);
            string parm1;
            string parm2;
            string val;
            // All three out values come back empty when no row exists for the key.
            GetServerSetting(sSettingKey, out val, out parm1, out parm2);

            cbResponse.InitRequestParams((int)RequestResponseParameters.ResponseParms_Get_GetServerSetting.NumResponseParams);
            cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_GetServerSetting.val, val);
            cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_GetServerSetting.parm1, parm1);
            cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Get_GetServerSetting.parm2, parm2);
        }

        /// <summary>
        /// Convenience overload that returns only the value and discards both extra parameters.
        /// </summary>
        internal string GetServerSetting(string settingKey)
        {
            string sParm1 = string.Empty;
            string sRetrunVal = string.Empty;
            GetServerSetting(settingKey, out sRetrunVal, out sParm1, out sParm1);
            return sRetrunVal;
        }

        /// <summary>
        /// Get a server setting value.
        /// </summary>
        /// <param name="settingKey">The key of the value to return.</param>
        /// <param name="val">The value associated with this key.</param>
        /// <param name="parm1">If available, the value of parameter 1 associated with this key.</param>
        /// <param name="parm2">If available, the value of parameter 2 associated with this key.</param>
        internal void GetServerSetting(string settingKey, out string val, out string parm1, out string parm2)
        {
            // The out values are set to empty first, so a missing row or a null reader yields
            // empty strings rather than unassigned values.
            val = string.Empty;
            parm1 = string.Empty;
            parm2 = string.Empty;

            // A null or empty key is rejected before any database call.
            if (string.IsNullOrEmpty(settingKey))
            {
                throw new ArgumentNullException("settingKey", "Invalid server setting key specified.");
            }

            SqlParameter[] parms = new SqlParameter[1];
            parms[0] = MesaDAL.MakeInParam("@settingname", SqlDbType.VarChar, 50, settingKey);

            // The using block disposes the reader even if parsing throws. Only the first row is
            // read, so if the procedure returned several rows, the rest are ignored.
            using (SqlDataReader sdr = mesaDAL.RunProcReader("cb_MesaSysSettings_Get", parms))
            {
                if (sdr != null)
                {
                    if (sdr.Read())
                    {
                        // ParseString converts each column value, so NULL columns can be handled
                        // without a cast.
                        val = MesaUtilsBase.ParseString(sdr["val"]);
                        parm1 = MesaUtilsBase.ParseString(sdr["parm1"]);
                        parm2 = MesaUtilsBase.ParseString(sdr["parm2"]);
                    }
                }
            }   // using

            return;
        }	// GetServerSetting(string settingKey)


        /// <summary>
        /// Sets a setting on the server based on setting name.
        /// </summary>
        /// <param name="loggedInUser">The user attempting this operation (must be admin).</param>
        /// <param name="cbRequest">Request Params: settingKey, setval, parm1, parm2.</param>
        /// <param name="cbResponse">Response Params: none.</param>
        [RequestResponse("set")]
        internal void Set_SetServerSetting(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // All four parameters are read before the admin check, so a malformed request fails
            // validation before a non-admin gets the SecurityException.
            cbRequest.ValidateRequest((int)RequestResponseParameters.RequestParms_Set_SetServerSetting.NumRequestParams);
            string sSettingKey = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParms_Set_SetServerSetting.settingKey);
            string sSettingValue = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParms_Set_SetServerSetting.settingValue);
            string parm1 = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParms_Set_SetServerSetting.parm1);
            string parm2 = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParms_Set_SetServerSetting.parm2);
            if (!loggedInUser.UserIsAdmin)
            {
                throw new MesaUtilities.SecurityException("Only administrators are allowed to edit server level settings.");
            }
            SetServerSetting(sSettingKey, sSettingValue, parm1, parm2);
        }

        /// <summary>
        /// Shorthand for settings without extra parameters; the empty parm1 and parm2 are stored as
        /// NULL by the overload below.
        /// </summary>
        private void SetServerSetting(string settingKey, string settingValue)
        {
            SetServerSetting(settingKey, settingValue, string.Empty, string.Empty);
            return;
        }	// SetServerSetting(string settingKey, string settingValue)

        private void SetServerSetting(string settingKey, string settingValue, string parm1, string parm2)
        {
            if (string.IsNullOrEmpty(settingKey))
            {
                throw new ArgumentNullException("settingKey", "Invalid server setting key specified.");
            }

            // Each value parameter starts as DBNull and gets text only when non-empty, so null and
            // "" are both sent as NULL. The key is VarChar(50); the value and both extra
            // parameters are VarChar(255).
            SqlParameter[] parms = new SqlParameter[4];
            parms[0] = MesaDAL.MakeInParam("@settingname", SqlDbType.VarChar, 50, settingKey);
            parms[1] = MesaDAL.MakeInParam("@val", SqlDbType.VarChar, 255, System.DBNull.Value);
            parms[2] = MesaDAL.MakeInParam("@parm1", SqlDbType.VarChar, 255, System.DBNull.Value);
            parms[3] = MesaDAL.MakeInParam("@parm2", SqlDbType.VarChar, 255, System.DBNull.Value);

            if (!string.IsNullOrEmpty(settingValue)) parms[1].Value = settingValue;
            if (!string.IsNullOrEmpty(parm1)) parms[2].Value = parm1;
            if (!string.IsNullOrEmpty(parm2)) parms[3].Value = parm2;

            mesaDAL.RunProc("cb_MesaSysSettings_Set", parms);

            return;
        }	// SetServerSetting(string settingKey, string settingValue, string parm1, string parm2)

        private string SetUserPwd(Guid mesaObjId, string pwd)
        {
            string sErrorMessage = string.Empty;
            try
            {
                SqlParameter[] parms = new SqlParameter[2];
                parms[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, mesaObjId);
                parms[1] = MesaDAL.MakeInParam("@encryptednewpwd", SqlDbType.VarChar, 100, pwd);
                mesaDAL.RunProc("cb_Utils_SetUserPwd", parms);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                sErrorMessage = ex.Message;
            }
            return sErrorMessage;
        }


        /// <summary>
        /// Same pattern as SetUserPwd: the user name goes to the stored procedure as VarChar(100),
        /// and failures come back as message text.
        /// </summary>
        private string SetUserName(Guid mesaObjId, string userName)
        {
            string sErrorMessage = string.Empty;
            try
            {
                SqlParameter[] parms = new SqlParameter[2];
                parms[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, mesaObjId);
                parms[1] = MesaDAL.MakeInParam("@username", SqlDbType.VarChar, 100, userName);
                mesaDAL.RunProc("cb_Utils_SetUserName", parms);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                sErrorMessage = ex.Message;
            }
            return sErrorMessage;
        }


        /// <summary>
        /// The email is not written to a column. It is stored as the "Email" value under the
        /// "UserSettings" registry key for the object, through ServerHelper.
        /// </summary>
        private string SetUserEmail(Guid mesaObjId, string email)
        {
            string sErrorMessage = string.Empty;
            try
            {
                ServerHelper.SetServerRegistryKeyValue(mesaDAL, mesaObjId, "UserSettings", "Email", email);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                sErrorMessage = ex.Message;
            }
            return sErrorMessage;
        }

        #region clean columns and table names from old clients

        /// <summary>
        /// Renames tables whose names carry a "_" suffix back to their base names, "properties",
        /// "itemsbulk" or "items". It also passes every items table to CorrectMesaObjectItems along
        /// with the object type. The save path calls it before reading the "Items" table.
        /// </summary>
        internal string CorrectMesaObjectTables(LoggedInUser loggedInUser, ref DataSet dsMesaObj)
        {
            string sErrorMessage = string.Empty;
            try
            {
                // The object type is read from the "type" column of the first table's first row
                // and falls back to 0 when it can't be parsed.
                if (MesaUtilsBase.DSHasTableAndRowCount(dsMesaObj, 0, 0))
                {
                    DataTable dtCurTable = null;
                    int mesaObjType = 0;
                    mesaObjType = MesaUtilsBase.ParseInteger(dsMesaObj.Tables[0].Rows[0]["type"], 0);

                    for (int iTableNum = 0; iTableNum < dsMesaObj.Tables.Count; iTableNum++)
                    {
                        dtCurTable = dsMesaObj.Tables[iTableNum];

                        // A table is renamed only while no table has the base name. Example: with
                        // "properties_3" and "properties_7", the first becomes "properties" and
                        // the second keeps its name, because Contains is now true.
                        if (dtCurTable.TableName.StartsWith("properties" + "_")
                            && !dsMesaObj.Tables.Contains("properties"))
                        {
                            dtCurTable.TableName = "properties";
                        }
                        else if (dtCurTable.TableName.StartsWith("itemsbulk" + "_") && !dsMesaObj.Tables.Contains("itemsbulk"))
                        {
                            dtCurTable.TableName = "itemsbulk";
                        }
                        else if (dtCurTable.TableName.StartsWith("items" + "_") || dtCurTable.TableName == "items")
                        {
                            if (!dsMesaObj.Tables.Contains("items"))
                            {
                                dtCurTable.TableName = "items";
                            }
                            CorrectMesaObjectItems(loggedInUser, mesaObjType, dtCurTable);
                        }
                    }
                    // AcceptChanges marks all rows unchanged, so the corrections made above don't
                    // appear as pending row edits afterward.
                    dsMesaObj.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and the method still returns the message it held.
                CustomExceptionHandler.HandleException(ex);
            }
            return sErrorMessage;
        }

        #endregion

        /// <summary>
        /// Builds a new "Objects" DataSet, fills it with the related objects of mesaObjId, and
        /// reports the row count in addedCount. It then adds the object's relationships as a
        /// "relationships" table. A previous DataSet passed in is replaced.
        /// </summary>
        private string GetAllRelatedObjects(LoggedInUser loggedInUser, Guid mesaObjId, int mesaObjType, bool replaceUsers, ref DataSet dsRelatedObjects, ref int addedCount)
        {
            string sErrorMessage = string.Empty;
            try
            {
                string objectTypes = string.Empty;
                // A type of 0 or less leaves the filter empty; otherwise the type number is sent
                // as text, for example 7 becomes "7".
                if (mesaObjType > 0) objectTypes = mesaObjType.ToString();
                dsRelatedObjects = new DataSet("Objects");
                sErrorMessage = MesaObjectGetRelatedObjects(loggedInUser, mesaObjId.ToString(), objectTypes, loggedInUser.ShowInactiveObjects, replaceUsers, false, ref dsRelatedObjects);
                // The count is taken before relationships are loaded, and it is taken even when
                // the related-object query returned an error.
                addedCount = dsRelatedObjects.Tables.Contains("objects") ? dsRelatedObjects.Tables["objects"].Rows.Count : 0;
                // An "Owner" string column is added when missing, so that code reading the table
                // can count on it.
                if (dsRelatedObjects.Tables.Contains("objects") && !dsRelatedObjects.Tables["objects"].Columns.Contains("Owner"))
                {
                    dsRelatedObjects.Tables["objects"].Columns.Add("Owner", typeof(string));
                }
                // Relationships are fetched only if the related-object query succeeded; the single
                // id is sent as text in @objectids.
                if (string.IsNullOrEmpty(sErrorMessage))
                {
                    SqlParameter[] parms = new SqlParameter[2];
                    parms[0] = MesaDAL.MakeInParam("@objectids", SqlDbType.VarChar, 0, mesaObjId.ToString());
                    parms[1] = MesaDAL.MakeInParam("@objecttypesandsubtypes", SqlDbType.VarChar, 0, objectTypes);

                    loggedInUser.mesaDAL.RunProc("cb_ObjectRelationships_GetObjectRelationships", parms,
                        ref dsRelatedObjects, "relationships");
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                sErrorMessage = ex.Message;
            }
            return sErrorMessage;
        }

        #region Change Mesa Object Data

        private string MesaObjectChangeName(LoggedInUser loggedInUser, Guid mesaObjId, object itemValue, bool autoNamed)
        {
            string sErrorMessage = string.Empty;
            try
            {
                string sName = MesaUtilsBase.ParseString(itemValue);
                SqlParameter[] parms = new SqlParameter[3];
                parms[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, mesaObjId);
                parms[1] = MesaDAL.MakeInParam("@name", SqlDbType.NVarChar, 255, sName);
                parms[2] = MesaDAL.MakeInParam("@autoname", SqlDbType.Bit, 0, autoNamed);
                loggedInUser.mesaDAL.RunProc("cb_Objects_ChangeName", parms);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                sErrorMessage = ex.Message;
            }
            return sErrorMessage;
        }	// MesaObjectChangeName

        /// <summary>
        /// Returns at once when there is nothing to save; otherwise it passes DateTime.MinValue as
        /// the forced modified time.
        /// </summary>
        private string MesaObjectSave(LoggedInUser loggedInUser, ref MesaUtilities.MesaObject mesaObj)
        {
            if (!mesaObj.HasChanges()) return string.Empty;
            return MesaObjectSave(loggedInUser, ref mesaObj, DateTime.MinValue);
        }
        /// <summary>
        /// Wraps the core save for a MesaObject: it builds update results, saves them, and then
        /// either discards the object's pending changes on error or merges the results back in on
        /// success.
        /// </summary>
        private string MesaObjectSave(LoggedInUser loggedInUser, ref MesaUtilities.MesaObject mesaObj, DateTime forcedModifiedTime)
        {
            string sErrorMessage = string.Empty;
            try
            {
                if (mesaObj == null || !mesaObj.HasChanges()) return sErrorMessage;
                // forcedModifiedTime is handed to GetNewUpdateResults, which builds the update
                // results the core save applies.
                MesaObjectUpdateResults mesaObjUpdResults = mesaObj.GetNewUpdateResults(forcedModifiedTime);
                sErrorMessage = MesaObjectSave(loggedInUser, ref mesaObjUpdResults);
                if (sErrorMessage.Length > 0)
                {
                    // On failure, AbortChanges drops the pending changes. On success,
                    // UpdateFromUpdateResults copies the saved state back, including any locally
                    // stamped modified time.
                    mesaObj.AbortChanges();
                }
                else
                {
                    mesaObj.UpdateFromUpdateResults(mesaObjUpdResults);
                }
            }
            catch (Exception ex)
            {
                // If an exception reaches here, the object is neither aborted nor updated, and the
                // message it held is returned.
                CustomExceptionHandler.HandleException(ex);
            }
            return sErrorMessage;
        }

        /// <summary>
        /// Same flow as the wrapper above, but the save runs under SystemLoggedInUser and without a
        /// forced modified time. A null or unchanged object returns an empty message.
        /// </summary>
        internal string MesaObjectSaveBySystem(ref MesaUtilities.MesaObject mesaObj)
        {
            string sErrorMessage = string.Empty;
            try
            {
                if (mesaObj != null && mesaObj.HasChanges())
                {
                    MesaObjectUpdateResults mesaObjUpdResults = mesaObj.GetNewUpdateResults();

                    sErrorMessage = MesaObjectSave(SystemLoggedInUser, ref mesaObjUpdResults);
                    if (sErrorMessage.Length > 0)
                    {
                        mesaObj.AbortChanges();
                    }
                    else
                    {
                        mesaObj.UpdateFromUpdateResults(mesaObjUpdResults);
                    }
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
            return sErrorMessage;
        }

        /// <summary>
        /// Core save: checks rights, applies the change set and the flagged property changes in a
        /// fixed order, and records the outcome in the update results. Returns error text, or
        /// empty. Most steps after the items run only while no earlier step has set a message.
        /// </summary>
        private string MesaObjectSave(LoggedInUser loggedInUser, ref MesaUtilities.MesaObjectUpdateResults mesaObjUpdResults)
        {
            string sErrorMessage = string.Empty;
            try
            {
                bool saveErrorOccurred = false;
                Guid clientId = loggedInUser.UserId;
                if (mesaObjUpdResults == null) return sErrorMessage;
                // The system administrator's own record can be saved only by that same user. This
                // is returned as a message rather than thrown.
                if (guidSysAdminId == mesaObjUpdResults.MesaObjId && loggedInUser.UserId != guidSysAdminId)
                    return "Only the system administrator can change his own settings.";
                // security check
                if (!IsAuthorized(loggedInUser, mesaObjUpdResults.MesaObjId, mesaObjUpdResults.MesaObjType, new SecurityRights[] { SecurityRights.Modify }))
                {
                    // The throw is caught by the outer catch and returned as "Unable to save the
                    // object. Reason: ...". That path skips the result fields and
                    // MesaObjectSetModified below.
                    throw new MesaUtilities.SecurityException("You are not authorized to edit this item.");
                }
                // Apply Changes
                DataSet dsChanges = mesaObjUpdResults.GetChangesToApply();
                // clear out this variable, to save connection time when we're saving
                mesaObjUpdResults.ChangesToApplyTransferXml = string.Empty;
                // A null change set skips the item, bulk item and property sections. Security,
                // name, subtype, inactive and time changes still run, because they come from
                // flags.
                bool hasDSChanges = dsChanges != null;
                try
                {
                    object itemValue = null;
                    List<int> updatedItems = new List<int>(32);

                    if (hasDSChanges && dsChanges.Tables.Count > 0)
                    {
                        #region Items
                        // Only an Items table with rows and its two columns (type, val) is processed here.
                        if (MesaUtilsBase.DSHasTableAndRowCount(dsChanges, "Items", 2))
                        {
                            // Tables with suffixed names are renamed first, and items are
                            // corrected for the object type before rows are read by position.
                            CorrectMesaObjectTables(loggedInUser, ref dsChanges);

                            DataTable dtUpdateTable = dsChanges.Tables["Items"];
                            int itemNumber = 0;
                            for (int iRowNum = 0; iRowNum < dtUpdateTable.Rows.Count; iRowNum++)
                            {
                                DataRow drCurrentRow = dtUpdateTable.Rows[iRowNum];
                                // Column 0 holds the item number as an int and column 1 the value.
                                // A non-int in column 0 throws and ends the save through the inner
                                // catch.
                                itemValue = drCurrentRow[1];
                                itemNumber = (int)drCurrentRow[0];
                                // The Name item is not written as an item. It is held in
                                // MesaObjName with NameChanged set, and applied later by
                                // MesaObjectChangeName once security has been updated.
                                if ((int)ObjectItem.Name == itemNumber)
                                {
                                    mesaObjUpdResults.MesaObjName = itemValue.ToString();
                                    mesaObjUpdResults.NameChanged = true;
                                }
                                else
                                {
                                    ItemAddUpdate(loggedInUser, mesaObjUpdResults.MesaObjType, itemNumber, itemValue, mesaObjUpdResults.MesaObjId);
                                    updatedItems.Add(itemNumber);
                                }
                                // Any processed row marks the object as modified, which later
                                // leads to a local modified-time stamp when none was given.
                                mesaObjUpdResults.ModifiedOnUpdate = true;
                            }   // for (int iRowNum
                        }   // if (MesaUtilsBase.
                        #endregion Items

                        #region ItemsBulk
                        // Bulk rows hold the item number in column 0 and the value in column 2.
                        // Each item's control type is looked up in the data dictionary so
                        // SaveItemValue can store the value by its type.
                        if (sErrorMessage.Length == 0 && hasDSChanges && MesaUtilsBase.DSHasTableAndRowCount(dsChanges, "ItemsBulk", 2))
                        {
                            DataTable dtItemsBulkTable = dsChanges.Tables["ItemsBulk"];
                            ItemCtrlType itemType = ItemCtrlType.Undefined;
                            for (int iRowNum = 0; iRowNum < dtItemsBulkTable.Rows.Count; iRowNum++)
                            {
                                DataRow drCurrentRow = dtItemsBulkTable.Rows[iRowNum];
                                int itemNumber = (int)drCurrentRow[0];
                                itemType = DataDictionary.ItemCtrlTypeGet(loggedInUser.mesaDAL, mesaObjUpdResults.MesaObjType, itemNumber);
                                itemValue = drCurrentRow[2];
                                SaveItemValue(loggedInUser, mesaObjUpdResults.MesaObjId, mesaObjUpdResults.MesaObjType, itemNumber, itemType, itemValue);
                                mesaObjUpdResults.ModifiedOnUpdate = true;
                                if (sErrorMessage.Length > 0)
                                {
                                    saveErrorOccurred = true;
                                    break;
                                }
                                else
                                {
                                    // Bulk item numbers are recorded only while no name change is
                                    // pending in this save.
                                    if (!mesaObjUpdResults.NameChanged) updatedItems.Add(itemNumber);
                                }
                            }   // for (int iRowNum
                        }
                        #endregion ItemsBulk
                    }

                    // Update Security
                    if (Guid.Empty != clientId)
                    {
                        // Security is applied first among the flagged changes. A failure becomes
                        // the message, without logging, and blocks the name, subtype, inactive,
                        // created-time and priority steps.
                        if (mesaObjUpdResults.SecurityChanged)
                        {
                            try
                            {
                                SetSecurityOnObject(
                                    loggedInUser,
                                    mesaObjUpdResults.MesaObjId,
                                    mesaObjUpdResults.MesaObjOwnerId,
                                    mesaObjUpdResults.MesaObjAccess,
                                    mesaObjUpdResults.SecuritySettings);
                            }
                            catch (Exception ex)
                            {
                                sErrorMessage = ex.Message;
                            }
                        }
                        // Update Name
                        if (mesaObjUpdResults.NameChanged && sErrorMessage.Length == 0)
                        {
                            sErrorMessage = MesaObjectChangeName(loggedInUser, mesaObjUpdResults.MesaObjId, mesaObjUpdResults.MesaObjName, false);
                        }
                        // Update Type
                        if (sErrorMessage.Length == 0)
                        {
                            // Subtype choice: NewSubType wins when it is 0 or more; otherwise the
                            // current subtype is used when SubTypeChanged is set; otherwise it
                            // stays -1 and nothing is sent. Example: NewSubType -1 with
                            // SubTypeChanged false means no call.
                            int newSubtype = -1;

                            if (mesaObjUpdResults.NewSubType >= 0)
                                newSubtype = mesaObjUpdResults.NewSubType;
                            else if (mesaObjUpdResults.SubTypeChanged)
                                newSubtype = mesaObjUpdResults.MesaObjSubType;
                            // For Action and RmaAction objects, subtype 0 is replaced by the first
                            // subtype the schema lists for that type.
                            if (mesaObjUpdResults.MesaObjType == (int)ObjectType.RmaAction || mesaObjUpdResults.MesaObjType == (int)ObjectType.Action)
                            {
                                if (newSubtype == 0)
                                {
                                    newSubtype = MesaSchema.Instance.SubTypeGetFirstSubType(mesaObjUpdResults.MesaObjType);
                                }
                            }
                            // A subtype the data dictionary rejects is skipped and produces no
                            // message.
                            if (newSubtype >= 0 && Mesa.DataDictionary.IsValidSubType(loggedInUser.mesaDAL, mesaObjUpdResults.MesaObjType, newSubtype))
                            {
                                sErrorMessage = MesaObjectSetSubType(loggedInUser, mesaObjUpdResults.MesaObjId, newSubtype);
                            }
                        }
                        // Set Inactive
                        if (sErrorMessage.Length == 0 && mesaObjUpdResults.InactiveChanged)
                        {
                            sErrorMessage = MesaObjectSetInactive(loggedInUser, mesaObjUpdResults.MesaObjId, mesaObjUpdResults.MesaObjInactive);
                        }
                        // Set Created Time
                        if (sErrorMessage.Length == 0 && mesaObjUpdResults.NewCreateTime >= SqlMinimumDate)
                        {
                            sErrorMessage = MesaObjectSetCreatedTime(loggedInUser, mesaObjUpdResults.MesaObjId, mesaObjUpdResults.NewCreateTime);
                        }
                        // Set Reserved Properties
                        if (hasDSChanges && MesaUtilsBase.DSHasTableAndRowCount(dsChanges, "properties", (int)ObjectItem.ReservedFieldsCount))
                        {
                            // Priority is set only when the properties table passes the
                            // reserved-field check, the priority was flagged as changed, and its
                            // value lies between 0 and ObjectPriority.High inclusive.
                            DataRow prDr = dsChanges.Tables["properties"].Rows[0];
                            // Set Priority
                            if (sErrorMessage.Length == 0
                                && mesaObjUpdResults.PriorityChanged
                                && mesaObjUpdResults.MesaObjPriority > -1
                                && mesaObjUpdResults.MesaObjPriority <= (int)ObjectPriority.High)
                            {
                                sErrorMessage = SetPriority(loggedInUser, mesaObjUpdResults.MesaObjId, mesaObjUpdResults.MesaObjPriority);
                            }
                        }   // if (hasDSChanges
                    }
                    // Set Modified Time
                    if (sErrorMessage.Length == 0 && SqlMinimumDate <= mesaObjUpdResults.NewModifiedTime)
                    {
                        sErrorMessage = MesaObjectSetModifiedTime(loggedInUser, mesaObjUpdResults.MesaObjId, mesaObjUpdResults.NewModifiedTime);
                    }
                    // stamp modified time locally too, if we have local changes
                    if (mesaObjUpdResults.ModifiedOnUpdate && mesaObjUpdResults.NewModifiedTime == DateTime.MinValue)
                        mesaObjUpdResults.NewModifiedTime = DateTime.UtcNow;
                    // For Action objects whose "Properties" table has a MaintenanceParm2 column,
                    // that value selects how reminders are refreshed. Unparseable values fall back
                    // to MissingReminder. Errors come back through the ref message.
                    if (MesaUtilsBase.DSHasTableAndRowCount(dsChanges, "Properties", 1)
                        && dsChanges.Tables["Properties"].Columns.Contains("MaintenanceParm2") && (int)ObjectType.Action == mesaObjUpdResults.MesaObjType)
                    {
                        ReminderRefreshType refreshType = ReminderRefreshType.CreatedNewReminderResult;
                        refreshType = MesaUtilsBase.ParseEnumerator<ReminderRefreshType>(dsChanges.Tables["Properties"].Rows[0]["MaintenanceParm2"], ReminderRefreshType.MissingReminder);
                        SubmitBatchJobRefreshReminders(loggedInUser, mesaObjUpdResults.MesaObjId, false, refreshType, null, string.Empty, ref sErrorMessage);
                    }
                    // Appointment data for an Action object is updated whenever any item or bulk
                    // item was processed in this save.
                    if (mesaObjUpdResults.ModifiedOnUpdate && (int)ObjectType.Action == mesaObjUpdResults.MesaObjType)
                    {
                        UpdateAppointmentInfo(loggedInUser, clientId, mesaObjUpdResults, dsChanges);
                    }
                }
                catch (Exception ex)
                {
                    CustomExceptionHandler.HandleException(ex);
                    // Exceptions inside the save body are wrapped into the message. The result
                    // fields and the modified marker below are still set after such a failure.
                    sErrorMessage = string.Format("Unable to save the object.  Reason: {0}", ex.Message);
                }
                mesaObjUpdResults.ErroredDuringUpdate = saveErrorOccurred;
                mesaObjUpdResults.UpdateErrorMessage = sErrorMessage;
                // The object is marked modified whether or not an error message was recorded in
                // the steps above.
                MesaObjectSetModified(loggedInUser, mesaObjUpdResults.MesaObjId);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                sErrorMessage = string.Format("Unable to save the object.  Reason: {0}", ex.Message);
            }
            return sErrorMessage;
        }	// MesaObjectSave(LoggedInUser loggedInUser, ref MesaObjectUpdateResults mesaObjUpdResults)

        #endregion Change Mesa Object Data

        #region Maintenance Actions

        /// <summary>
        /// Creates a new maintenance action and adds it to the queue to be run by the mesa maintenance action logic.
        /// </summary>
        /// <param name="loggedInUser">The user executing this command.</param>
        /// <param name="maintenanceActionType">The maintenance action enumerator corresponding to the action to be performed.</param>
        /// <param name="parm1">Parameter 1 of the maintenance action.</param>
        /// <param name="parm2">Parameter 2 of the maintenance action.</param>
        /// <param name="parm3">Parameter 3 of the maintenance action.</param>
        /// <param name="maxTries">The maximum tries before timing out.</param>
        private string AddMaintenanceAction(LoggedInUser loggedInUser, MesaMaintenanceAction maintenanceActionType, object parm1, object parm2, object parm3, int maxTries)
        {
            // Values at or below Undefined, or at or beyond the CurEnumEnd marker, are refused
            // with a message and never reach the database.
            if (maintenanceActionType <= MesaMaintenanceAction.Undefined || maintenanceActionType >= MesaMaintenanceAction.CurEnumEnd)
            {
                return string.Format("Invalid maintenance type specified.  Value was {0}.  Nothing done.", maintenanceActionType);
            }
            string sErrorMessage = string.Empty;
            try
            {
                SqlParameter[] parms = new SqlParameter[5];

                // Null parameters become DBNull so the sql_variant parameters are sent as NULL.
                if (parm1 == null) parm1 = System.DBNull.Value;
                if (parm2 == null) parm2 = System.DBNull.Value;
                if (parm3 == null) parm3 = System.DBNull.Value;

                // The enum goes in as the @actiontype Int, and maxTries is passed as @maxtries.
                parms[0] = MesaDAL.MakeInParam("@actiontype", SqlDbType.Int, 0, maintenanceActionType);
                parms[1] = MesaDAL.MakeInParam("@parm1", SqlDbType.Variant, 0, parm1);
                parms[2] = MesaDAL.MakeInParam("@parm2", SqlDbType.Variant, 0, parm2);
                parms[3] = MesaDAL.MakeInParam("@parm3", SqlDbType.Variant, 0, parm3);
                parms[4] = MesaDAL.MakeInParam("@maxtries", SqlDbType.Int, 0, maxTries);

                try
                {
                    loggedInUser.mesaDAL.RunProc("cb_Maintenance_Insert", parms);
                }
                catch (Exception ex)
                {
                    CustomExceptionHandler.HandleException(ex);
                    // Insert failures are logged and returned as the message. The outer catch only
                    // logs, and leaves the message empty.
                    sErrorMessage = ex.Message;
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
            return sErrorMessage;
        }	// AddMaintenanceAction

        #endregion Maintenance Actions

    }
}
