#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Torlaro.RequestResponseParameters;

using MesaApi;
using MesaUtilities;
using Domain;
using Torlaro;
using RequestResponseParameters = Torlaro.RequestResponseParameters;

#endregion

namespace Mesa
{
    public partial class MesaApi : IDataDictionaryModel, IChartModel, IChartPagesModel, IFormulaProcessorModel
    {
        #region GetUserSetting

        /// <summary>
        /// Get a user setting
        /// </summary>
        /// <param name="key">Setting key</param>
        /// <param name="settingValueRet">Return value</param>
        /// <returns>Boolean indicating success</returns>
        public bool GetUserSetting(string key, ref string settingValueRet)
        {
            bool success = false;
            if (key.Length > 0 && userSettings != null && userSettings.Count() > 0)
            {
                object objectValue = null;
                success = userSettings.Get(key, ref objectValue);
                if (success)
                {
                    settingValueRet = objectValue.ToString();
                }
            }

            if (!success && key.ToLower() == "defaultcountry")
            {
                settingValueRet = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                if (settingValueRet.Length > 0)
                {
                    success = true;
                    this.SetUserSetting(key, settingValueRet);
                }
            }

            return success;
        }

        /// <summary>
        /// Get a user setting
        /// </summary>
        /// <param name="userId">The ID of the user</param>
        /// <param name="key">Setting key</param>
        /// <param name="settingValueRet">Return value</param>
        /// <returns>Boolean indicating success</returns>
        public bool GetUserSetting(Guid userId, string key, ref string settingValueRet)
        {
            settingValueRet = string.Empty;
            if (!this.LoggedIn || userId == Guid.Empty || key == null || key.Length == 0)
            {
                return false;
            }

            string errMsg = string.Empty;

            try
            {
                CBRequest req = null;
                CBResponse resp = null;
                BuildRequest(ref req, RequestResponseParameters.RequestType.Get,
                    RequestResponseParameters.RequestMethodId.GetUserSetting, 2);

                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetUserSetting.UserID, userId);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetUserSetting.Key, key);

                if (Request(req, 1, out resp) == true)
                {
                    settingValueRet = resp.GetRequestParam((int)RequestResponseParameters.ResponseParms_Get_GetUserSetting.Value) as string;
                }
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "GetUserSetting");
                AddinExceptionHandler.HandleException(ex, Guid.Empty,
                    methodName, null);
                return false;
            }

            if (errMsg.Length == 0 && settingValueRet != null)
            {
                return (settingValueRet.Length > 0);
            }
            else
            {
                return false;
            }
        }

        #endregion GetUserSetting

        #region GetAllObjectsForType

        /// <summary>
        /// Gets all objects of the specified type.
        /// </summary>
        /// <param name="mesaObjType">Valid types include all object types except static types.  These include
        /// 1-29 and 54, 55, 57, 58, 59, and 63 thru 68.</param>
        /// <returns>Dataset containing object list</returns>
        public LookupData GetAllObjectsForType(int mesaObjType)
        {
            return this.GetAllObjectsForType(mesaObjType, 0
                , QuickListOptions.None, this.showInactiveObjects);
        }

        /// <summary>
        /// Gets all objects of the specified type.
        /// </summary>
        /// <param name="mesaObjType">Valid types include all object types except static types.  These include
        /// 1-29 and 54, 55, 57, 58, 59, and 63 thru 68.</param>
        /// <param name="listOptions">Options to narrow the list.</param>
        /// <returns>Dataset containing object list</returns>
        public LookupData GetAllObjectsForType(int mesaObjType, QuickListOptions listOptions)
        {
            return this.GetAllObjectsForType(mesaObjType, this.MaxToList
                , listOptions, this.showInactiveObjects);
        }

        /// <summary>
        /// Gets all objects of the specified type.
        /// </summary>
        /// <param name="mesaObjType">Valid types include all object types except static types.  These include
        /// 1-29 and 54, 55, 57, 58, 59, and 63 thru 68.</param>
        /// <param name="maxToList">The maximum numbers of records to return</param>
        /// <param name="listOptions">Options to narrow the list.</param>
        /// <param name="findInactive">True to find inactive objects, false for active objects.</param>
        /// <returns>Dataset containing object list</returns>
        public LookupData GetAllObjectsForType(int mesaObjType, int maxToList
            , QuickListOptions listOptions, bool findInactive)
        {
            if (mesaObjType < 1)
            {
                throw new Exception("Invalid object type specified in GetAllObjectsForType.");
            }

            LookupData lookupData = null;

            CBRequest req = null;
            CBResponse resp = null; //Wait for response
            BuildRequest(ref req, RequestResponseParameters.RequestType.Get
                , RequestResponseParameters.RequestMethodId.GetAllObjectsForType, 4);
            req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetAllObjectsForType.MesaObjectType, mesaObjType);
            req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetAllObjectsForType.MaxToList, maxToList);
            req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetAllObjectsForType.FindInactive, findInactive);
            req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetAllObjectsForType.ListOptions, listOptions);
            if (this.Request(req, 1, out resp))
            {
                lookupData = new MesaUtilities.LookupData(resp.GetRequestParam(0) as DataSet);
            }

            return lookupData;
        }

        #endregion GetAllObjectsForType

        #region GetCurrentUserNameType

        public NameGuidType GetCurrentUserNameType()
        {
            return this.GetUserNameType(OutlookRequestManager.Instance.UserData.UserId);
        }

        /// <summary>
        /// Gets a user's name and ID.
        /// </summary>
        /// <param name="userId">The ID of the user.</param>
        /// <returns>NameGuidType object.</returns>
        public NameGuidType GetUserNameType(Guid userId)
        {
            return this.UserObjects.GetUserObject(userId);
        }

        #endregion GetCurrentUserNameType

        #region ActvitiesRefreshReminders

        [MethodImpl(MethodImplOptions.Synchronized)]
        public DataSet ActvitiesRefreshReminders(DateTime lastRetrievalTime)
        {
            DataSet data = null;
            try
            {
                CBResponse resp = null; //Wait for response
                CBRequest req = null;
                BuildRequest(ref req, RequestResponseParameters.RequestType.Get
                    , RequestResponseParameters.RequestMethodId.NotifActvitiesRefreshReminders, 1);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_NotifActvitiesRefreshReminders.LastRetreivalTime
                    , lastRetrievalTime.ToString());
                if (Request(req, 1, out resp))
                {
                    data = resp.GetRequestParam(0) as DataSet;
                }
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "ActvitiesRefreshReminders");
                bool notifyWCF = true;
                AddinExceptionHandler.HandleException(ex, notifyWCF,
                    Guid.Empty, methodName, null);
            }

            return data;
        }

        #endregion ActvitiesRefreshReminders

        #region GetPagingSize

        /// <summary>
        /// Gets the number of records per grid full refresh (for removing un-needed 
        /// rows from the grid).
        /// </summary>
        /// <returns>Int32 number of records per grid full refresh.</returns>
        public int GetPagingSize()
        {
            if (_pagingSize != -1)
                return _pagingSize;

            _pagingSize = _requestManager.GetServerSettingInt("PagingSize", 500);

            return _pagingSize;
        }

        #endregion

        #region GetServerSetting

        /// <summary>
        /// Get a server pre-defined setting.  An output string parameter 
        /// will contain an error is present
        /// </summary>
        /// <param name="settingKey">The key of the setting we are retrieving.</param>
        public string GetServerSetting(string settingKey)
        {
            return _requestManager.GetServerSetting(settingKey);
        }

        /// <summary>
        /// Get a server pre-defined setting.  An output string parameter 
        /// will contain an error is present
        /// </summary>
        /// <param name="settingKey">The key of the setting we are retrieving.</param>
        /// <param name="parm1">String containing the first parm for this setting, if any.</param>
        /// <param name="parm2">String containing the second parm for this setting, if any.</param>
        public string GetServerSetting(string settingKey, out string parm1, out string parm2)
        {
            string settingValue = string.Empty;
            parm1 = string.Empty;
            parm2 = string.Empty;

            try
            {
                CBResponse resp = null; //Wait for response
                CBRequest req = this.BuildRequest(RequestResponseParameters.RequestType.Get
                    , RequestResponseParameters.RequestMethodId.GetServerSetting, 1);

                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetServerSetting.SettingKey, settingKey);

                if (this.Request(req, 3, out resp) == true)
                {
                    settingValue = resp.GetRequestParamString((int)RequestResponseParameters.ResponseParms_Get_GetServerSetting.SettingValue);
                    parm1 = resp.GetRequestParamString((int)RequestResponseParameters.ResponseParms_Get_GetServerSetting.Parm1);
                    parm2 = resp.GetRequestParamString((int)RequestResponseParameters.ResponseParms_Get_GetServerSetting.Parm2);
                }
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "GetServerSetting");
                bool notifyWCF = true;
                AddinExceptionHandler.HandleException(ex, notifyWCF,
                    Guid.Empty, methodName, null);
            }

            return settingValue;
        }

        #endregion GetServerSetting

        #region SetServerSetting

        /// <summary>
        /// Set a server pre-defined setting.
        /// </summary>
        /// <param name="settingKey">The key of the setting we are setting</param>
        /// <param name="settingValue">Setting contents</param>
        public void SetServerSetting(string settingKey, string settingValue)
        {
            this.SetServerSetting(settingKey, settingValue, string.Empty, string.Empty);
        }

        /// <summary>
        /// Set a server pre-defined setting.
        /// </summary>
        /// <param name="settingKey">The key of the setting we are setting</param>
        /// <param name="settingValue">Setting contents</param>
        /// <param name="parm1">String containing the first parm for this setting, if any.</param>
        /// <param name="parm2">String containing the second parm for this setting, if any.</param>
        public void SetServerSetting(string settingKey, string settingValue, string parm1, string parm2)
        {
            if (IsUserAdmin() == false)
            {
                throw new SecurityException("Only administrators are allowed to edit server level settings.");
            }

            try
            {
                CBRequest req = this.BuildRequest(RequestResponseParameters.RequestType.Set
                    , RequestResponseParameters.RequestMethodId.SetServerSetting, 4);

                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_SetServerSetting.SettingKey, settingKey);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_SetServerSetting.SettingValue, settingValue);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_SetServerSetting.Parm1, parm1);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_SetServerSetting.Parm2, parm2);

                this.Request(req);
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "SetServerSetting");
                bool notifyWCF = true;
                AddinExceptionHandler.HandleException(ex, notifyWCF,
                    Guid.Empty, methodName, null);
            }
        }

        #endregion SetServerSetting

        #region ChangePassword

        public void ChangePassword(string oldPassword, string newPassword)
        {
            this.ChangePassword(OutlookRequestManager.Instance.UserData.UserId, oldPassword, newPassword, true);
        }

        /// <summary>
        /// Change user password
        /// </summary>
        public void ChangePassword(Guid userId, string newPassword)
        {
            this.ChangePassword(userId, String.Empty, newPassword, false);
        }

        /// <summary>
        /// Change user password
        /// </summary>
        private void ChangePassword(Guid userId, string oldPassword, string newPassword
            , bool validateOldPassword)
        {
            if (!validateOldPassword && !HasSecurityRights(UserPermissions.ResetOtherUserPassword))
            {
                if (userId == this.currentUserId)
                {
                    validateOldPassword = true;
                }
                else
                {
                    throw new Exception("You do not have sufficient security rights to change other user's passwords");
                }
            }

            if (userId != System.Guid.Empty)
            {
                CBRequest req = null;
                CBResponse resp = null;

                string oldPassCriptSHA1 = string.Empty;
                if (!string.IsNullOrEmpty(oldPassword))
                {
                    oldPassCriptSHA1 = MesaUtilsBase.EncryptSHA1(MesaUtilsBase.EncryptSHA1(oldPassword));
                }
                string newPassCriptSHA1 = string.Empty;
                if (!string.IsNullOrEmpty(newPassword))
                {
                    newPassCriptSHA1 = MesaUtilsBase.EncryptSHA1(MesaUtilsBase.EncryptSHA1(newPassword));
                }

                this.BuildRequest(ref req, RequestResponseParameters.RequestType.Set
                    , RequestResponseParameters.RequestMethodId.ChangeUserPassword, 4);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_ChangeUserPassword.UserID, userId);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_ChangeUserPassword.OldPassword, oldPassCriptSHA1);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_ChangeUserPassword.NewPassword, newPassCriptSHA1);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_ChangeUserPassword.ValidateOldPassword, validateOldPassword);
                this.Request(req, out resp);
            }
        }

        #endregion ChangePassword

        #region ItemGet

        public SchemaItem ItemGet(int objectType, int itemType)
        {
            return _requestManager.ItemGet(objectType, itemType);
        }

        #endregion ItemGet

        #region ShowInactiveObjectsOnServer

        /// <summary>
        /// Sets the showInactive flag if MesaAPI.  This itself does not alter the InActive state of items.  However, 
        /// those modules that check this setting rely on this module to provide the setting.
        /// </summary>
        /// <param name="show">True to show inactive records, false to not show inactive records.</param>
        private string ShowInactiveObjectsOnServer(bool show)
        {
            string errMsg = string.Empty;
            try
            {
                CBRequest req = null;
                CBResponse resp = null;
                this.BuildRequest(ref req, RequestResponseParameters.RequestType.Set
                    , RequestResponseParameters.RequestMethodId.SetShowInactiveObjects, 1);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_SetShowInactiveObjects.ShowInactiveObjects
                    , show);
                this.Request(req, out resp);
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "ShowInactiveObjectsOnServer");
                string module = methodName;
                AddinExceptionHandler.HandleException(ex,
                    Guid.Empty, module, null);
                errMsg = ex.Message;
            }

            return errMsg;
        }

        #endregion SetShowInactiveObjects

        #region SaveUserSettings

        public string SaveUserSettings(SettingsType settingsType)
        {
            if (LoggedIn == false)
            {
                return "User not logged in.";
            }

            if (readOnlyUser == true)
            {
                return "User has read-only permission.";
            }

            return this.SaveUserSettings(settingsType, string.Empty);
        }

        /// <summary>
        /// Used to save the updates to the client settings.
        /// </summary>
        /// <param name="settings">The xml data to pass to the service for setting updates.</param>
        /// <param name="settingsType">The type of updates being done, Miscellaneous, Navigation, or Reminder.</param>
        /// <returns>A string containing any error information.  An empty string or null indicates no error.</returns>
        public string SaveUserSettings(SettingsType settingsType, string settings)
        {
            string errMsg = string.Empty;
            try
            {
                if (settingsType == SettingsType.Miscellaneous)
                {
                    DataSet ds = new DataSet("UserCfgItems");
                    DataTable dt = ds.Tables.Add("usercfgitem");
                    dt.Columns.Add("key", typeof(string));
                    dt.Columns.Add("value", typeof(string));

                    userSettings.PopulateTable(ref dt);
                    settings = ds.GetXml();
                }

                CBRequest req = null;
                CBResponse resp = null;

                this.BuildRequest(ref req, RequestResponseParameters.RequestType.Set
                    , RequestResponseParameters.RequestMethodId.SetUserSettings, 2);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_SetUserSettings.SettingType, settingsType);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_SetUserSettings.Settings, settings);
                this.Request(req, out resp);

                if (settingsType == SettingsType.Miscellaneous)
                {
                    userSettings.ChangedUserSetting = (errMsg.Length == 0);
                }
            }
            catch (Exception ex)
            {
                errMsg = string.Format("ERROR:  Unable to properly save the configuration.\r\n\r\nReason: {0}"
                    , ex.Message);
            }

            return errMsg;
        }

        #endregion

        #region LookupGetObjects

        /// <summary>
        /// Get all objects of a certain type that match a within the search string.
        /// </summary>
        /// <param name="lookupId">The unique ID of the lookup, returns with an 
        /// assigned value if one has not yet been specified.</param>
        /// <param name="objecttype">The type of objects to retrieve.</param>
        /// <param name="startrow">The row to begin retrieving.  The first row is 0.</param>
        /// <param name="pagesize">The number of rows to retrieve.</param>
        /// <param name="search">The string to search for.</param>
        /// <param name="bAsc">Indicates what direction to search.</param>
        /// <param name="bGetLastRow">Indicates whether we want to skip normal paging rules.</param>
        /// <param name="dsObjects">The dataset to hold the retrieved data.</param>
        /// <param name="rowCount">Count of the total records that meet the criteria.</param>
        /// <returns></returns>
        public string LookupGetObjects(ref Guid lookupId, int objecttype, int startrow, int pagesize
            , string search, bool bAsc, bool bGetLastRow, ref DataSet dsObjects, ref int rowCount)
        {
            string errMsg = string.Empty;

            try
            {
                dsObjects = _requestManager.LookupGetObjectsOutlook(ref lookupId, objecttype, startrow, pagesize,
                                                                     search, bAsc, bGetLastRow, ref rowCount);
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "LookupGetObjects");
                string module = methodName;
                AddinExceptionHandler.HandleException(ex, Guid.Empty, module, null);
                errMsg = ex.Message;
            }

            return errMsg;
        }

        public string LookupClear(Guid lookupId)
        {
            string errMsg = string.Empty;

            try
            {
                CBRequest req = null;
                CBResponse resp = null; //Wait for response
                this.BuildRequest(ref req, RequestResponseParameters.RequestType.Set
                    , RequestResponseParameters.RequestMethodId.LookupClear, 1);

                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_LookupClear.LookupId, lookupId);
                this.Request(req, out resp);
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "LookupClear");
                string module = methodName;
                AddinExceptionHandler.HandleException(ex, Guid.Empty, module, null);
                errMsg = ex.Message;
            }

            return errMsg;
        }
        #endregion LookupGetObjects

        #region UsersCreateContacts

        /// <summary>
        /// Creates any necessary contact records that were missing during a login due to the 
        /// associated Ci_Contact record being in another user's My Contact list.
        /// </summary>
        /// <returns>An empty string if no error, otherwise a string containing an error message.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string UsersCreateContacts()
        {
            string errMsg = string.Empty;
            try
            {
                _requestManager.UsersCreateContacts();
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "UsersCreateContacts");
                string module = methodName;
                AddinExceptionHandler.HandleException(ex, Guid.Empty, module, null);
                errMsg = ex.Message;
            }

            return errMsg;
        }

        #endregion UsersCreateContacts

        #region MesaObjectGetObjectByItemValue

        public string MesaObjectGetObjectByItemValue(int mesaObjType, int itemType, object itemValue
			, ref Guid mesaObjIdResult)
        {
            mesaObjIdResult = Guid.Empty;

            if (mesaObjType < 1)
            {
                return "Invalid object type specified.";
            }
            if (itemType < 1)
            {
                return "Invalid item type specified.";
            }
            if (itemValue == null)
            {
                return "Invalid item value specified.";
            }

            string errMsg = string.Empty;

            try
            {
                mesaObjIdResult = _requestManager.MesaObjectGetObjectByItemValue(mesaObjType, itemType, itemValue);
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "MesaObjectGetObjectByItemValue");
                string module = methodName;
                AddinExceptionHandler.HandleException(ex, Guid.Empty, module, null);
                errMsg = ex.Message;
            }

            return errMsg;
        }

        #endregion MesaObjectGetObjectByItemValue

        #region MesaObjectGetObjectListByItemValue

        /// <summary>
        /// Gets:
        /// </summary>
        /// <param name="mesaObjType">The type of MesaObject to find.</param>
        /// <param name="itemType">The item type to search for.</param>
        /// <param name="itemValue">The value to search for.</param>
        /// <param name="lookupData">The LookupData object to return the objects.</param>
        public string MesaObjectGetObjectListByItemValue(int mesaObjType, int itemType, object itemValue
            , ref LookupData lookupData)
        {
            string errMsg = string.Empty;

            if (lookupData == null)
            {
                errMsg = "ERROR:  Invalid lookup object.  Unable to request data from the database.";
                return errMsg;
            }

            try
            {
                lookupData.Clear();
                lookupData.ObjectType = 0;

                CBRequest req = null;
                CBResponse resp = null;

                this.BuildRequest(ref req, RequestResponseParameters.RequestType.Get
                    , RequestResponseParameters.RequestMethodId.MesaObjectGetObjectListByItemValue
                    , 3);

                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_ObjectGetByItemValue.ObjectType, mesaObjType);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_ObjectGetByItemValue.ItemType, itemType);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_ObjectGetByItemValue.ItemValue, itemValue);

                if (this.Request(req, 1, out resp) )
                {
                    lookupData.DSObjects = resp.GetRequestParam(0) as DataSet;
                    lookupData.ObjectType = mesaObjType;
                }
            }
            catch (Exception ex)
            {
                errMsg = string.Format("ERROR:  Unable to execute MesaObjectGetObjectListByItemValue.\r\n\r\nReason: {0}", ex.Message);
            }

            return errMsg;
        }

        #endregion MesaObjectGetObjectListByItemValue

        #region MesaObjectsAreRelated

        /// <summary>
        /// Check to see if Contact and Phone objects are related.
        /// </summary>
        /// <param name="mesaObjId1">Contact id</param>
        /// <param name="mesaObjId2">Phone id</param>
        /// <param name="related">True if Contact and Phone objects are related, false otherwise.</param>
        /// <returns>Error message if an error occured.</returns>
        public string MesaObjectsAreRelated(Guid mesaObjId1, Guid mesaObjId2, ref bool related)
        {
            if (Guid.Empty == mesaObjId1)
            {
                return "Invalid object type 1 specified.";
            }
            if (Guid.Empty == mesaObjId2)
            {
                return "Invalid item type 2 specified.";
            }

            string errMsg = string.Empty;

            try
            {
                CBRequest req = null;
                CBResponse resp = null;
                BuildRequest(ref req, RequestResponseParameters.RequestType.Get
                    , RequestResponseParameters.RequestMethodId.MesaObjectsAreRelated, 2);

                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_MesaObjectsAreRelated.MesaObjectId1, mesaObjId1);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_MesaObjectsAreRelated.MesaObjectId2, mesaObjId2);

                if (Request(req, 1, out resp))
                {
                    related = MesaUtilsBase.ParseBoolean(
                       resp.GetRequestParam((int)RequestResponseParameters.ResponseParms_Get_MesaObjectsAreRelated.Related), false);
                }
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "MesaObjectsAreRelated");
                string module = methodName;
                AddinExceptionHandler.HandleException(ex, Guid.Empty, module, null);
                errMsg = ex.Message;
            }

            return errMsg;
        }

        #endregion MesaObjectsAreRelated

        #region MesaObjectDelete

        public string MesaObjectDelete(Guid mesaObjId)
        {
            if (IsUserSysAdmin(mesaObjId) == true)
            {
                return "The SysAdmin user can not be deleted.";
            }
            else if (IsLoggedInUser(mesaObjId))
            {
                return "The current logged in user cannot be deleted.  To delete the user, you will first need to login as System Administrator.";
            }
            if (Guid.Empty != mesaObjId)
            {
                CBRequest req = null;
                CBResponse resp = null;
                NameGuidType owningUser = null;

                owningUser = this.MesaObjectGetNameType(mesaObjId);

                this.BuildRequest(ref req, RequestResponseParameters.RequestType.Set
                    , RequestResponseParameters.RequestMethodId.MesaObjectDelete, 1);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_MesaObjectDelete.MesaObjectId, mesaObjId);

                if (this.Request(req, out resp))
                {
                    this.FireObjectDeleted(mesaObjId);
                    this.FireObjectDeleted(owningUser);
                }
            }

            return string.Empty;
        }

        #endregion MesaObjectDelete

        #region MesaObjectUnrelateFromType

        public string MesaObjectUnrelateFromType(Guid mesaObjId, int mesaObjType
            , bool setCalculationFlagInRelateds)
        {
            if (Guid.Empty == mesaObjId)
            {
                return "Invalid object id specified.";
            }

            string errMsg = string.Empty;

            try
            {
                if ((Guid.Empty != mesaObjId) && (mesaObjType > -1))
                {
                    CBRequest req = null;
                    CBResponse resp = null;

                    this.BuildRequest(ref req, RequestResponseParameters.RequestType.Set
                        , RequestResponseParameters.RequestMethodId.MesaObjectUnrelateFromType, 3);
                    req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_MesaObjectUnrelateFromType.MesaObjectId, mesaObjId);
                    req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_MesaObjectUnrelateFromType.MesaObjectType, mesaObjType);
                    req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_MesaObjectUnrelateFromType.SetCalculationFlagInRelateds
                        , setCalculationFlagInRelateds);
                    this.Request(req, out resp);
                }
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "MesaObjectUnrelateFromType");
                string module = methodName;
                AddinExceptionHandler.HandleException(ex, Guid.Empty, module, null);
                errMsg = ex.Message;
            }

            return errMsg;
        }

        #endregion MesaObjectUnrelateFromType

        #region SendEmailMessage

        /// <summary>
        /// Sends a MESA mail message.
        /// </summary>
        /// <param name="relateAction">The action to use when relating the message.</param>
        /// <param name="objectsToRelate">Contains the ids of the objects to relate to the message in follow up actions.</param>
        public string SendEmailMessage(string subject, string body, string senderName, string senderAddress
            , string replyTo, RecipientCollection recipients, AttachmentCollection attachments
            , RelateAction relateAction, List<Guid> objectsToRelate)
        {
            string errMsg = string.Empty;

            try
            {
                CBRequest req = null;
                CBResponse resp = null;

                this.BuildRequest(ref req, RequestResponseParameters.RequestType.Execute
                    , RequestResponseParameters.RequestMethodId.EmailSendMesaMail
                    , 8);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Execute_EmailSendMesaMail.Subject, subject);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Execute_EmailSendMesaMail.Body, body);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Execute_EmailSendMesaMail.SenderName, senderName);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Execute_EmailSendMesaMail.SenderAddress, senderAddress);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Execute_EmailSendMesaMail.Recipients, recipients);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Execute_EmailSendMesaMail.Attachments, attachments);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Execute_EmailSendMesaMail.RelateAction, relateAction);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Execute_EmailSendMesaMail.ObjectsToRelateToMessage
                    , objectsToRelate);
                this.Request(req, out resp);
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "SendEmailMessage");
                string module = methodName;
                AddinExceptionHandler.HandleException(ex, Guid.Empty, module, null);
                errMsg = ex.Message;
            }

            return errMsg;
        }

        #endregion SendEmailMessage

        #region GetUserSettings

        /// <summary>
        /// Gets the user settings from the DB to sync up with the local client.
        /// </summary>
        /// <param name="settingreturn">The xml returned by the server with the user settings.</param>
        /// <param name="lastUpdate">The date/time of the original settings saved.</param>
        /// <returns>A string containing error information.  An empty indicates no error.</returns>
        public string GetUserSettings(int settingsType, ref string settingreturn, ref DateTime lastUpdate)
        {
            string errMsg = string.Empty;

            try
            {
                CBResponse resp = null; //Wait for response
                CBRequest req = null;

                this.BuildRequest(ref req
                    , RequestResponseParameters.RequestType.Get
                    , RequestResponseParameters.RequestMethodId.GetUserSettings, 1);

                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetUserSettings.SettingsType, settingsType);
                if (Request(req, 2, out resp))
                {
                    settingreturn = resp.GetRequestParam((int)RequestResponseParameters.ResponseParms_Get_GetUserSettings.Settings) as string;
                    lastUpdate = MesaUtilsBase.ParseDate(
                        resp.GetRequestParam((int)RequestResponseParameters.ResponseParms_Get_GetUserSettings.DateTime));
                    if (lastUpdate != DateTime.MinValue)
                    {
                        // Convert from UTC to local time
                        lastUpdate = lastUpdate.ToLocalTime();
                    }
                }
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "GetUserSettings");
                string module = methodName;
                AddinExceptionHandler.HandleException(ex, Guid.Empty, module, null);
                errMsg = ex.Message;
            }

            return errMsg;
        }

        #endregion

        #region GetUserPermissions

        /// <summary>
        /// Gets the user permissions
        /// </summary>
        /// <param name="userId">The ID of the user</param>
        /// <param name="settingreturn">The string containing encoded permissions for the specificed user.</param>
        /// <returns></returns>
        public string GetUserPermissions(Guid userId, ref string settingreturn)
        {
            if (this.HasSecurityRights(UserPermissions.EditPermissionForOtherUser) == false)
            {
                return AddinExceptionHandler.FormatErrorMsg( "You do not have rights to view the permissions of users.");
            }

            if (userId == this.guidSysAdminId)
            {
                // Sys Admin has all permissions, no need to bother with the DB any further.
                settingreturn = string.Empty;
                return string.Empty;
            }

            string errMsg = string.Empty;

            try
            {
                CBResponse resp = null; //Wait for response
                CBRequest req = null;

                this.BuildRequest(ref req, RequestResponseParameters.RequestType.Get
                    , RequestResponseParameters.RequestMethodId.GetUserPermissions, 1);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetUserPermissions.UserId, userId);
                if (Request(req, 1, out resp))
                {
                    settingreturn = MesaUtilsBase.ParseString(
                        resp.GetRequestParam((int)RequestResponseParameters.ResponseParms_Get_GetUserPermissions.Settings), false);
                }
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "GetUserPermissions");
                string module = methodName;
                AddinExceptionHandler.HandleException(ex, Guid.Empty, module, null);
                errMsg = ex.Message;
            }

            return errMsg;
        }


        #endregion

        #region VerifyUserPermission

        public bool VerifyUserPermission(UserPermissions userPermission)
        {
            bool result = false;

            CBResponse resp = null;
            CBRequest req = null;

            this.BuildRequest(ref req, RequestResponseParameters.RequestType.Get
                , RequestResponseParameters.RequestMethodId.VerifyUserPermissions, 1);

            req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_VerifyUserPermissions.UserPermission, userPermission);

            if (Request(req, 1, out resp))
            {
                result = MesaUtilsBase.ParseBoolean(
                    resp.GetRequestParam((int)RequestResponseParameters.ResponseParms_Get_VerifyUserPermissions.Verified), false);
            }

            return result;
        }

        #endregion VerifyUserPermission

        #region VerifyObjectOwnership

        /// <summary>
        /// Determines if the object is owned or assigned by the logged in user, or
        /// if the logged in user has security rights to access data owned by other users.
        /// </summary>
        /// <returns>Boolean True if the object is owned or assigned by the current user or
        /// if the user has security rights to access data owned by other users, false otherwise.</returns>
        public bool VerifyObjectOwnership(Guid objectId)
        {
            bool result = false;

            if (objectId != Guid.Empty)
            {
                CBResponse resp = null;
                CBRequest req = null;

                this.BuildRequest(ref req, RequestResponseParameters.RequestType.Get
                    , RequestResponseParameters.RequestMethodId.VerifyObjectOwnership, 1);

                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_VerifyUserPermissions.UserPermission, objectId);

                if (Request(req, 1, out resp))
                {
                    result = MesaUtilsBase.ParseBoolean(
                        resp.GetRequestParam((int)RequestResponseParameters.ResponseParms_Get_VerifyUserPermissions.Verified), false);
                }
            }

            return result;
        }

        #endregion

        #region GetFullObjectWithSecurity
        /// <summary>
        /// 1) Gets the Mesa object with security info from the database
        /// 2) Gets the field extensions info from the database
        /// 3) Valiates if the object belongs to the logged in user.
        /// 4) Returns a dataset with the object and security info.
        /// </summary>
        /// <param name="objectId">Id of object to return.</param>
        /// <returns></returns>
        public DataSet GetFullObjectWithSecurity(Guid objectId)
        {
            DataSet data = null;

            CBResponse resp = null;
            CBRequest req = null;

            this.BuildRequest(ref req, RequestResponseParameters.RequestType.Get
                , RequestResponseParameters.RequestMethodId.GetFullObjectWithSecurity, 1);

            req.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetFullObjectWithSecurity.ObjectId, objectId);

            if (Request(req, 1, out resp))
            {
                data = resp.GetRequestParam((int)RequestResponseParameters.ResponseParms_Get_GetFullObjectWithSecurity.Settings) as DataSet;
            }

            return data;
        }
        #endregion


        #region MobjectObjectDeleteMultiple

        /// <summary>
        /// Multiple object delete.
        /// </summary>
        /// <param name="mesaObjIds">Comma delimited list of object ids.</param>
        /// <returns>String of current error, if any.</returns>
        public string MesaObjectDeleteMultiple(string mesaObjIds)
        {
            string errMsg = string.Empty;

            try
            {
                CBRequest req = null;
                CBResponse resp = null;

                this.BuildRequest(ref req, RequestResponseParameters.RequestType.Set
                    , RequestResponseParameters.RequestMethodId.MesaObjectDeleteMultiple, 1);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_MesaObjectDeleteMultiple.MesaObjectIds, mesaObjIds);

                this.Request(req, out resp);
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "MesaObjectDeleteMultiple");
                string module = methodName;
                AddinExceptionHandler.HandleException(ex, Guid.Empty, module, null);
                errMsg = ex.Message;
            }

            return errMsg;
        }

        #endregion

        #region MobjectObjectSetMultipleInactive

        /// <summary>
        /// Multiple object sets inactive or active bit.
        /// </summary>
        /// <param name="mesaObjIds">Comma delimited list of object ids.</param>
        /// <param name="inactive">True to set objects as inactive.</param>
        /// <returns>String of current error, if any.</returns>
        public string MesaObjectSetMultipleInactive(string mesaObjIds, bool inactive)
        {
            string errMsg = string.Empty;

            try
            {
                CBRequest req = null;
                CBResponse resp = null;

                this.BuildRequest(ref req, RequestResponseParameters.RequestType.Set
                    , RequestResponseParameters.RequestMethodId.SetMesaObjectMultipleInactive, 2);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_SetMesaObjectMultipleInactive.MesaObjectIds, mesaObjIds);
                req.SetRequestParam((int)RequestResponseParameters.RequestParms_Set_SetMesaObjectMultipleInactive.Inactive, inactive);

                if (this.Request(req, out resp) && this.provideObjectChangeEvents)
                {
                    string[] aMesaObjIds = mesaObjIds.Split(',');
                    Guid guid = Guid.Empty;
                    for (int i = 0; i < aMesaObjIds.Length; i++)
                    {
                        guid = MesaUtilsBase.ParseGuid(aMesaObjIds[i]);
                        if (guid != Guid.Empty)
                        {
                            this.FireObjectInactiveChanged(guid, inactive);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string methodName = String.Format("{0} {1}", "MesaApi", "MesaObjectSetMultipleInactive");
                string module = methodName;
                AddinExceptionHandler.HandleException(ex, Guid.Empty, module, null);

                errMsg = ex.Message;
            }

            return errMsg;
        }

        #endregion MesaObjectSetMultipleInactive

        #region GetObjectFind

        public string GetObjectFind(ref LookupRequest lookupReq, int itemType, 
            string find, int sysItemTypeSet, int maxCount, bool findInactive, ref DataSet dsFoundObjects)
        {
            if (lookupReq == null)
            {
                return "ERROR: Invalid Lookup request sent to GetObjectFind.";
            }

            string errMsg = string.Empty;

            try
            {
                string objectTypeList = lookupReq.GetSearchObjectTypeString();

                int objType = 0;
                if (lookupReq.SearchObjectCount > 0)
                {
                    objType = MesaUtilsBase.ParseInteger(lookupReq.GetFirstObjectType(), 0);
                }

                if (objType < 0)
                {
                    return "ERROR:  Invalid object type specified to find.";
                }

                if (find.Length > 0)
                {
                    if (find.Length > 255)
                    {
                        find = find.Substring(0, 255);
                    }
                    //Also possibly valid format, handle it
                    find = find.Replace("'", "''");
                    find = find.Replace("_", "\\_");
                }

                int searchType = 0;
                if (find.Length > 1 && find.StartsWith("*"))
                {
                    searchType = 1;
                    find = find.Remove(0, 1);
                }

                if (find == "*")
                {
                    find = string.Empty;
                    searchType = 2;
                }

                dsFoundObjects = _requestManager.GetObjectFindItems(objectTypeList, itemType, maxCount, searchType, find, sysItemTypeSet, findInactive);

                /* We couldn't include all object search results in the query for LV, as it blows up the tempdb. So we do cached search or slower (but safer) server side search for those types. */
                if (objType == 0 && itemType == 0 && dsFoundObjects != null) //ItemType 0 means the basic "Name" item  
                {
                    DataSet dsFoundObjects2 = _requestManager.GetObjectFindBulk(objType, itemType, find, findInactive);
                    if (dsFoundObjects2 != null)
                    {
                        dsFoundObjects.Merge(dsFoundObjects2);
                    }
                }
            }
            catch(Exception ex)
            {
                errMsg = ex.Message;
            }

            return errMsg;
        }

        #endregion GetObjectFind
    }
}
