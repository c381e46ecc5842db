/*
 * Handles object-level work for the Mesa API: it reports the connection and login state, answers
 * identity, admin and hide-mode questions, writes user settings, and fetches, creates, relates and
 * saves objects on the server. Most public methods check LoggedIn first, and the write paths also
 * refuse read-only users. They share the login state, the current user id, the user settings store
 * and _requestManager. Server calls build a CBRequest with BuildRequest, fill numbered parameters
 * and send it with Request. A successful save, and several other operations, then raise
 * MesaApiWork events so listeners can refresh.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Torlaro;
using RequestResponseParameters = Torlaro.RequestResponseParameters;
using Domain;
using MesaApi;
using MesaUtilities;
using Mesa.Config;

namespace Mesa
{
    public partial class MesaApi : IDataDictionaryModel, IChartModel, IChartPagesModel, IFormulaProcessorModel
    {
        #region Public methods

        /// <summary>
        /// Builds a text summary. It starts with the assembly version, a build date taken from the
        /// assembly file's last-write time, and the install directory. Connection and login lines
        /// are added only when logged in, then a read-only marker and the transport label. Every
        /// line starts with a CRLF, so the result begins with an empty line.
        /// </summary>
        public string GetAboutInfo()
        {
            StringBuilder sbInfo = new StringBuilder();
            Assembly assy = Assembly.GetExecutingAssembly();
            sbInfo.AppendFormat("\r\nVersion: {0}", assy.GetName().Version.ToString());
            sbInfo.AppendFormat("\r\nBuild date: {0}", File.GetLastWriteTime(assy.Location));
            sbInfo.AppendFormat("\r\nTorlaro location: {0}", MesaUtilsBase.GetAssemblyDirectory());

            if (this.LoggedIn)
            {
                if (cbTransport != null)
                {
                    // When a transport object exists, it supplies both the server and the instance
                    // name. Without one, only the stored data server name is known, and no
                    // instance is shown.
                    sbInfo.AppendFormat("{0}Connected to server: {1}{2}Instance: {3}", Environment.NewLine, cbTransport.RemoteServer, Environment.NewLine, cbTransport.InstanceName);
                }
                else
                {
                    sbInfo.AppendFormat("{0}Connected to server: {1}", Environment.NewLine, this.currentDataServer);
                }
                if (!string.IsNullOrEmpty(this.curLoginName))
                {
                    sbInfo.AppendFormat("\r\nLogged in as {0}", curLoginName);
                }
                else
                {
                    sbInfo.Append("\r\nUnknown login name.");
                }
            }
            else
            {
                sbInfo.Append("\r\nNot logged in.");
            }
            // This is appended whether or not the user is logged in, so it joins the last line,
            // giving for example "Not logged in. (Read-only)".
            if (readOnlyUser)
            {
                sbInfo.AppendFormat(" (Read-only)");
            }

            string tMode = "Unknown";

            // Remote HTTP is reported as HTTPS only when a transport exists and reports SSL. A
            // missing transport leaves "HTTP". Every other mode uses the enum member's name.
            if (this.TransportMode == TransportMode.RemoteHttp)
            {
                tMode = "HTTP";

                if (cbTransport != null && cbTransport.IsSSLEnabled())
                {
                    tMode = "HTTPS";
                }
            }
            else
            {
                tMode = this.TransportMode.ToString();
            }

            sbInfo.AppendFormat("\r\nConnection type: {0}", tMode);

            return sbInfo.ToString();
        }

        /// <summary>
        /// Fills an AboutInfo object with the same facts GetAboutInfo prints. Server, instance and
        /// connection type are set only when logged in and a transport exists; otherwise those
        /// properties keep the values a new AboutInfo has. The login name and read-only flag are
        /// copied whenever the user is logged in.
        /// </summary>
        public AboutInfo GetAboutInfoNew()
        {
            AboutInfo newAboutInfo = new AboutInfo();
            Assembly assy = Assembly.GetExecutingAssembly();
            newAboutInfo.Version = string.Format("{0}", assy.GetName().Version.ToString());
            newAboutInfo.BuildDate = File.GetLastWriteTime(assy.Location);
            newAboutInfo.Location = MesaUtilsBase.GetAssemblyDirectory();

            if (this.LoggedIn)
            {
                if (cbTransport != null)
                {
                    newAboutInfo.Server = cbTransport.RemoteServer;
                    newAboutInfo.Instance = cbTransport.InstanceName;

                    if (this.TransportMode == TransportMode.RemoteHttp)
                    {
                        if (cbTransport.IsSSLEnabled())
                        {
                            newAboutInfo.ConnectionType = "HTTPS";
                            // The seal is asked of the server only for HTTPS connections, so
                            // SSLSeal stays unset for plain HTTP and other modes.
                            string sslSeal = _requestManager.GetServerSetting("SSLSeal");
                            newAboutInfo.SSLSeal = sslSeal;
                        }
                        else
                        {
                            newAboutInfo.ConnectionType = "HTTP";
                        }
                    }
                    else
                    {
                        newAboutInfo.ConnectionType = this.TransportMode.ToString();
                    }
                }
                newAboutInfo.LoginName = curLoginName;
                newAboutInfo.ReadOnly = readOnlyUser;
            }

            return newAboutInfo;
        }

        /// <summary>
        /// Converts itemVal in place to the CLR type the schema gives for this item of this object
        /// type. Null, DBNull and item types below 1 return at once, unchanged. The test is exact
        /// type equality, so a value whose runtime type differs in any way from the schema type, a
        /// subclass included, goes through PerformValueConversion.
        /// </summary>
        public void VerifyType(int objectType, int itemType, ref object itemVal)
        {
            if (itemVal == null || itemVal == DBNull.Value || itemType < 1)
            {
                return;
            }
            Type desiredType = this.Schema.ItemCtsTypeGet(objectType, itemType);
            if (itemVal.GetType() != desiredType)
            {
                MesaUtils.PerformValueConversion(ref itemVal, desiredType);
            }
        }
        /// <summary>
        /// Tests one flag against the object type's hide-mode bitmask. For a user who isn't an
        /// admin, a set Administrator bit also counts as enabled. When the schema object is
        /// missing, the mask is -1 (all bits set), so any non-zero flag tests true. For example, -1
        /// &amp; 4 = 4, which is not 0.
        /// </summary>
        public bool HideModeEnabled(int mesaObjType, HideModes hideModeToTest)
        {
            if (!LoggedIn)
                return false;

            int hideModes = ObjectHideModeGet(mesaObjType);

            bool enabled = ((int)hideModeToTest & hideModes) != 0;
            if (!enabled && !IsUserAdmin())
            {
                enabled = ((int)HideModes.Administrator & hideModes) != 0;
            }

            return enabled;
        }

        /// <summary>
        /// Returns -1 when _requestManager finds no schema object for the type; otherwise the
        /// schema's HideMode.
        /// </summary>
        public int ObjectHideModeGet(int objectType)
        {
            int hideModes = -1;
            var schemaObj = _requestManager.GetSchemaObject(objectType);
            if (schemaObj != null)
            {
                hideModes = schemaObj.HideMode;
            }

            return hideModes;
        }

        /// <summary>
        /// Checks only the login state and that the type number is positive. The schema isn't
        /// consulted, so an unknown positive type still passes.
        /// </summary>
        public bool ValidmesaObjType(int mesaObjType)
        {
            return LoggedIn && mesaObjType > 0;
        }

        public void ShowErrMsg(string msg)
        {
        }

        public void ShowFormatedErrMsg(string error, string reason)
        {
            ShowErrMsg(AddinExceptionHandler.FormatErrorMsg(error, reason));
        }

        /// <summary>
        /// Returns false for read-only users and empty keys without touching the store; otherwise
        /// it returns what userSettings.Set reports. The key must not be null, because its Length
        /// is read.
        /// </summary>
        public bool SetUserSetting(string key, string settingValue)
        {
            if (readOnlyUser)
            {
                return false;
            }
            bool success = false;
            if (key.Length > 0)
            {
                success = userSettings.Set(key, settingValue);
            }
            return success;
        }

        /// <summary>
        /// Follows the same rules as SetUserSetting: read-only users and empty keys get false. The
        /// key must not be null.
        /// </summary>
        public bool RemoveUserSetting(string key)
        {
            if (readOnlyUser)
            {
                return false;
            }
            bool success = false;
            if (key.Length > 0)
            {
                success = userSettings.Remove(key);
            }
            return success;
        }

        /// <summary>
        /// Clears every user setting unless the user is read-only, and then always reports true.
        /// </summary>
        public bool WipeUserSettings()
        {
            if (readOnlyUser)
            {
                return false;
            }
            userSettings.Clear();
            return true;
        }
        public Guid GetCurrentUserId()
        {
            return currentUserId;
        }
        /// <summary>
        /// Returns false before login and while no current user id is set. This means a passed
        /// Guid.Empty never matches an empty current id.
        /// </summary>
        public bool IsLoggedInUser(Guid mesaUserId)
        {
            if (!LoggedIn)
                return false;
            bool isCurrUser = false;
            if (Guid.Empty != currentUserId)
            {
                isCurrUser = (currentUserId == mesaUserId);
            }
            return isCurrUser;
        }
        /// <summary>
        /// Returns the admin flag cached at login, but false whenever not logged in.
        /// </summary>
        public bool IsUserAdmin()
        {
            if (!LoggedIn)
                return false;

            return isUserAdmin;
        }

        /// <summary>
        /// The current user's id goes through IsUserAdmin() and its login check. Any other id is
        /// looked up through UserObjects without a login check, and an unknown user gives false.
        /// </summary>
        public bool IsUserAdmin(Guid mesaUserId)
        {
            bool adminUser = false;
            if (mesaUserId == currentUserId)
            {
                adminUser = IsUserAdmin();
            }
            else
            {
                User userInfo = this.UserObjects.GetUserInfoWithUserId(mesaUserId);
                if (userInfo != null)
                {
                    adminUser = userInfo.IsAdmin;
                }
            }
            return adminUser;
        }
        /// <summary>
        /// A user is the system administrator only when the current user id equals guidSysAdminId.
        /// </summary>
        [DebuggerStepThrough]
        public bool IsUserSysAdmin()
        {
            if (!LoggedIn)
                return false;

            return currentUserId == guidSysAdminId;
        }
        /// <summary>
        /// Compares the given id, not the current user, with the system administrator id.
        /// </summary>
        public bool IsUserSysAdmin(Guid mesaUserId)
        {
            if (!LoggedIn)
                return false;

            return (mesaUserId == guidSysAdminId);
        }

        /// <summary>
        /// Resolves a display name for an id: first as a user, then through a general object fetch.
        /// Returns false before login, for Guid.Empty, and when neither lookup succeeds.
        /// </summary>
        public bool MesaObjectGetName(Guid mesaUserId, ref string mesaObjName)
        {
            bool success = false;
            if (!LoggedIn)
                return success;

            if (Guid.Empty != mesaUserId)
            {
                string email = String.Empty;
                if (GetUserInfoWithUserId(mesaUserId, ref mesaObjName, ref email))
                {
                    success = true;
                }
                else
                {
                    MesaObject mesaObj = null;
                    // MesaObjectGet reports success with an empty error string. The object is
                    // still checked, because an empty id also returns no error.
                    if (MesaObjectGet(mesaUserId, ref mesaObj).Length == 0 && mesaObj != null)
                    {
                        mesaObjName = mesaObj.Name;
                        success = true;
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Synchronized locks on this instance. Fills lookupData with the objects of the requested
        /// type that are related to mesaObjId, reusing and clearing the caller's container or
        /// creating one. Fetch errors are shown and returned. If the result holds a row for
        /// mesaObjId itself, that row becomes the parent info and is removed, so only relatives
        /// remain.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectGetRelatedList(ref LookupData lookupData, int mesaObjTypeToGet, Guid mesaObjId)
        {
            if (!LoggedIn)
                return "User not logged in.";

            string mesaErr = string.Empty;
            int objCnt = 0;
            bool foundParentInfo = false;

            if (lookupData == null)
            {
                lookupData = new LookupData();
            }
            else
            {
                lookupData.Clear();
            }

            mesaErr = GetAllRelatedObjects(mesaObjId, mesaObjTypeToGet, false, ref lookupData.DSObjects, ref objCnt);
            if (mesaErr.Length > 0)
            {
                ShowErrMsg(mesaErr);
            }
            else if (objCnt > 0)
            {
                string objName = string.Empty;
                Guid objId = Guid.Empty;
                Int32 objType = -1;

                try//  Get parent object back
                {
                    // Rows are read as column 0 Guid id, column 1 int type and column 2 name. A
                    // cast that doesn't fit throws, and the catch returns that exception's
                    // message.
                    if (MesaUtilsBase.DSHasTableAndRowCount(lookupData.DSObjects, "objects", 1))
                    {
                        DataTable objTable = lookupData.DSObjects.Tables["objects"];
                        DataRow objRow = null;
                        for (int i = 0; i < objTable.Rows.Count; i++)
                        {
                            objRow = objTable.Rows[i];
                            objId = (Guid)objRow[0];
                            objType = (int)objRow[1];
                            if (objId == mesaObjId) // Get parent info then remove
                            {
                                lookupData.SetParentInfo(objRow[2].ToString(), objId, objType);
                                foundParentInfo = true;
                                // Removing a row inside a for loop is harmless here only because
                                // the loop breaks right after the removal.
                                lookupData.DSObjects.Tables["objects"].Rows.Remove(objRow);
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    mesaErr = ex.Message;
                }
            }
            // Didn't find with above so set it to just the GUID.
            if (!foundParentInfo)
            {
                lookupData.SetParentInfo("", mesaObjId, (int)0);
            }

            return mesaErr;
        }

        /// <summary>
        /// Synchronized. Resets mesaObj to null and then loads it by id. A fetch that reports no
        /// error but yields no object becomes an error message. Guid.Empty returns an empty error
        /// with a null object, so callers must test the object as well.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectGet(Guid mesaObjId, ref MesaObject mesaObj)
        {
            if (!LoggedIn)
                return "User not logged in.";

            string mesaErr = String.Empty;
            mesaObj = null;

            if (mesaObjId != Guid.Empty)//  Getting something
            {
                if (mesaObj == null)
                {
                    mesaErr = MesaObjectGetByObjectId(mesaObjId, ref mesaObj);
                }
                if (mesaErr.Length == 0 && mesaObj == null)
                {
                    mesaErr = "ERROR:  A specified object doesn't exist in database.";
                }
            }
            return mesaErr;
        }
        /// <summary>
        /// Sets the inactive status by the descriptor's id. The new status is copied into the
        /// descriptor only when the server call returned no error, so the local copy never shows a
        /// change that failed.
        /// </summary>
        public string MesaObjectSetInactive(NameGuidType nameType, bool inactive)
        {
            if (!LoggedIn)
                return "User not logged in.";

            if (nameType == null)
                return "Invalid object sent to set the inactive status.";

            string mesaErr = string.Empty;

            mesaErr = MesaObjectSetInactive(nameType.GuidId, inactive);
            if (mesaErr.Length == 0)
            {
                nameType.Inactive = inactive;
            }

            return mesaErr;
        }
        /// <summary>
        /// Same as the NameGuidType overload, but mirrors the status into a MesaObject.
        /// </summary>
        public string MesaObjectSetInactive(MesaObject mesaObj, bool inactive)
        {
            if (!LoggedIn)
                return "User not logged in.";

            if (mesaObj == null)
                return "Invalid object sent to set the inactive status.";

            string mesaErr = string.Empty;

            mesaErr = MesaObjectSetInactive(mesaObj.ObjectId, inactive);
            if (mesaErr.Length == 0)
            {
                mesaObj.Inactive = inactive;
            }

            return mesaErr;
        }
        /// <summary>
        /// Checks the right to create History objects, then creates one named newMesaObjName. If
        /// regarding has text, it is written into the note item and the object is saved. The new
        /// object is then related to objIdParent. The return value is the relate step's result
        /// whenever a new id exists. regarding must not be null, because its Length is read.
        /// </summary>
        public string MesaObjectCreateHistory(string newMesaObjName, string regarding, Guid objIdParent, ref Guid objIdNew)
        {
            if (!LoggedIn)
                return "User not logged in.";

            string mesaErr = string.Empty;
            if (!_requestManager.AllowedToCreate((int)CbObjectTypes.History))
            {
                return "ERROR:  Insufficient rights to create the history item.";
            }
            try
            {
                MesaObjectInsertUpdate((int)CbObjectTypes.History, newMesaObjName, ref objIdNew, 0);
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectCreateHistory");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method, null);
                return ex.Message;
            }
            // The note and the relate step run only when the insert left a non-empty id in
            // objIdNew.
            if (Guid.Empty != objIdNew && mesaErr.Length == 0)
            {
                if (regarding.Length > 0)
                {
                    MesaObject histObj = null;
                    mesaErr = MesaObjectGet(objIdNew, ref histObj);
                    if (mesaErr.Length == 0 && histObj != null)
                    {
                        mesaErr = SetItem(ref histObj, (int)MesaPropertyType.TNOTENOTE, regarding);
                        if (mesaErr.Length == 0)
                        {
                            mesaErr = MesaObjectSave(ref histObj);
                        }
                    }
                }

                // Relate the new object to the parent
                mesaErr = MesaObjectRelate(objIdParent, objIdNew, true);
            }
            return mesaErr;
        }

        /// <summary>
        /// Synchronized. Checks run in this order: login, read-only, both type numbers positive, a
        /// non-empty parent id, then the right to create. The first failure's message is returned.
        /// A subtype the type doesn't allow becomes 0. An empty id is replaced with a new Guid
        /// before the insert, so the caller gets the id back through ref. Exceptions from the
        /// insert or the relate step are logged, and their message is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectInsertUpdateThenRelate(int mesaObjType, string mesaObjName, ref Guid mesaObjId1, //  In/Out - Mesa Object Id
                        int mesaObjParentType, Guid mesaObjIdParent, int subType)
        {
            if (!LoggedIn)
                return "User not logged in.";

            if (readOnlyUser)
            {
                return "User has read-only permission.";
            }
            if (mesaObjType < 1 || mesaObjParentType < 1)
            {
                return "Invalid Torlaro object type specified.";
            }

            if (Guid.Empty == mesaObjIdParent)
            {
                return "ERROR:  Invalid parent id specified.  Nothing done.";
            }

            string mesaErr;
            if (!_requestManager.AllowedToCreate(mesaObjType))
            {
                // The message uses the singular name of the first schema object returned for the
                // type.
                SchemaObject[] types = _requestManager.GetObjectTypeList(true, mesaObjType);
                return string.Format("ERROR:  Insufficient rights to create a new {0}.", types[0].SingularName);
            }
            if (!_requestManager.IsValidSubType(mesaObjType, subType))
                subType = 0;

            mesaErr = string.Empty;
            if (Guid.Empty == mesaObjId1)
            {
                mesaObjId1 = Guid.NewGuid();
            }
            try
            {
                MesaObjectInsertUpdate(mesaObjType, mesaObjName, ref mesaObjId1, subType);
                mesaErr = MesaObjectRelate(mesaObjId1, mesaObjIdParent, true);
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectInsertUpdateThenRelate");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method, null);
                mesaErr = ex.Message;
            }
            return mesaErr;
        }
        /// <summary>
        /// Creates an object of the given type after the permission check. The id is cleared to
        /// Guid.Empty first, so only the insert can set it. A type below 1 returns an empty error
        /// with Guid.Empty, so callers should test the id. A blank name is replaced by "New " plus
        /// the type's singular name, and the new name goes back through ref.
        /// </summary>
        public string CreateNewObject(int mesaObjType, ref string newName, ref Guid guidNewMesaObjId, int subType)
        {
            if (!LoggedIn)
                return "User not logged in.";

            string mesaErr = string.Empty;
            if (LoggedIn)//  We have a valid api
            {
                if (!_requestManager.AllowedToCreate(mesaObjType))
                {
                    SchemaObject[] types = _requestManager.GetObjectTypeList(true, mesaObjType);
                    return string.Format("ERROR:  Insufficient rights to create a new {0}.", types[0].SingularName);
                }
                guidNewMesaObjId = Guid.Empty;
                if (ValidmesaObjType(mesaObjType))
                {
                    // newName must not be null, because its Length is read.
                    if (newName.Length == 0)
                    {
                        SchemaObject[] types = _requestManager.GetObjectTypeList(true, mesaObjType);
                        newName = "New " + types[0].SingularName;
                    }
                    try
                    {
                        MesaObjectInsertUpdate(mesaObjType, newName, ref guidNewMesaObjId, subType);
                    }
                    catch (Exception ex)
                    {
                        string method = string.Format("{0} {1}", "MesaApi", "CreateNewObject");
                        AddinExceptionHandler.HandleException(ex, Guid.Empty, method, null);
                        mesaErr = ex.Message;
                    }
                }
            }

            return mesaErr;
        }

        /// <summary>
        /// Public save entry. It checks login and read-only first. An object with no changes
        /// returns an empty string without sending any request.
        /// </summary>
        public string MesaObjectSave(ref MesaObject mesaObj)
        {
            if (!LoggedIn)
                return "User not logged in.";

            if (readOnlyUser)
            {
                return "User has read-only permission.";
            }

            if (!mesaObj.HasChanges())
                return string.Empty;                                //  Nothing to change

            return MesaObjectSave(ref mesaObj, DateTime.MinValue/* modifiedTimeOverride*/);
        }

        /// <summary>
        /// Synchronized, and has no login or read-only check of its own. Item rows are first
        /// corrected against the schema, then the object's dates are converted with false, and the
        /// update results built from it are converted the same way. One ChangeOnlyMesaObject
        /// request carries them. The server's returned results are converted back with true and
        /// merged into the object, then the object's dates are converted back. Exceptions are
        /// logged and their message returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectSave(ref MesaObject mesaObj, DateTime forcedModifiedTime)
        {
            string mesaErr = string.Empty;
            try
            {
                if (mesaObj.HasChanges())
                {
                    if (mesaObj.DSMesaObject.Tables.Contains("items"))
                    {
                        DataTable objItems = mesaObj.DSMesaObject.Tables["items"];
                        CorrectMesaObjectItems(mesaObj.ObjectType, this.Schema, objItems);
                    }
                    ConvertObjectDates(ref mesaObj, false);
                    MesaObjectUpdateResults updateRes = mesaObj.GetNewUpdateResults(forcedModifiedTime);
                    updateRes.ConvertDates(false);

                    CBRequest mRequest = null;
                    CBResponse mResponse = null;
                    BuildRequest(ref mRequest, RequestResponseParameters.RequestType.Database, RequestResponseParameters.RequestMethodId.ChangeOnlyMesaObject, 1);
                    mRequest.SetRequestParam(0, updateRes);
                    // Parameter 0 of the response replaces the outgoing update results only when
                    // Request succeeds.
                    if (Request(mRequest, 1, out mResponse))
                    {
                        updateRes = mResponse.GetRequestParam(0) as MesaObjectUpdateResults;
                    }
                    if (!String.IsNullOrEmpty(mesaErr))//  An error occurred - abort the changes
                    {
                        mesaObj.AbortChanges();
                    }
                    else
                    {
                        updateRes.ConvertDates(true);
                        mesaObj.UpdateFromUpdateResults(updateRes);
                        ConvertObjectDates(ref mesaObj, true);

                        // The change descriptor is built from the returned results. Flags are set
                        // only for name, subtype and inactive changes, so a save that touches only
                        // other items raises no ObjectUpdated event.
                        NameGuidTypeChange ngtc = new NameGuidTypeChange(new NameGuidType(updateRes.MesaObjName, updateRes.MesaObjId, updateRes.MesaObjType, updateRes.MesaObjSubType, updateRes.MesaObjInactive));

                        if (updateRes.NameChanged)
                            ngtc.SetChanged(NameGuidTypeChanges.Name);
                        if (updateRes.SubTypeChanged)
                            ngtc.SetChanged(NameGuidTypeChanges.SubType);
                        if (updateRes.InactiveChanged)
                            ngtc.SetChanged(NameGuidTypeChanges.InactiveStatus);

                        if (ngtc.Changes > 0)
                            FireObjectUpdated(ngtc);

                        // Query objects also raise ObjectModified, whether or not any flag was
                        // set.
                        if (updateRes.MesaObjType == (int)CbObjectTypes.Query)
                        {
                            FireObjectModified(updateRes.MesaObjId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectSave");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method, null);
                mesaErr = ex.Message;
            }
            return mesaErr;
        }
        /// <summary>
        /// Does nothing unless automatic connection is on and a last server is recorded. That
        /// server's saved user name and password are used with instance "All". No login is tried
        /// when the server has no entry or no stored user name.
        /// </summary>
        public void AutoConnectIfSelected()
        {
            string mesaErr = string.Empty;
            string serverName = string.Empty;
            string userName = string.Empty;
            string password = string.Empty;
            string instanceName = "All";
            if (!ClientConfig.Instance.ConnectAutomatically || string.IsNullOrEmpty(ClientConfig.Instance.LastServerConnected))
                return;

            serverName = ClientConfig.Instance.LastServerConnected;
            CbServerInfo cbInfo = ClientConfig.Instance.GetServerByName(serverName);
            if (cbInfo != null)
            {
                userName = cbInfo.UserName;
                password = cbInfo.Password;
                if (!string.IsNullOrEmpty(userName))
                {
                    bool passwordChangeRequired = false;
                    Login(true, ref userName, password, ref serverName, instanceName, true, ref passwordChangeRequired);
                }
            }
        }

        /// <summary>
        /// Reloads cached preferences from user settings. The first day of the week is Sunday only
        /// when that setting parses true (false is the fallback); otherwise it is Monday. The
        /// inactive-objects override is reset to the stored preference on every call. MaxToList
        /// changes only when MaxListCount is found, and an unparsable value gives 0.
        /// </summary>
        public void UpdatePropertiesFromUserSettings()
        {
            string settingVal = string.Empty;

            GetUserSetting("FirstDayOfWeekIsSunday", ref settingVal);
            firstDayOfWeekIsSunday = MesaUtilsBase.ParseBoolean(settingVal, false);
            if (firstDayOfWeekIsSunday)
            {
                this.firstDayOfWeek = DayOfWeek.Sunday;
            }
            else
            {
                this.firstDayOfWeek = DayOfWeek.Monday;
            }

            GetUserSetting("ShowInactiveObjects", ref settingVal);
            showInactiveObjects = MesaUtilsBase.ParseBoolean(settingVal, false);
            // Default to whatever ShowInactiveObjects is.
            showInactiveObjectsOverride = showInactiveObjects;

            if (GetUserSetting("MaxListCount", ref settingVal))
            {
                MaxToList = MesaUtilsBase.ParseInteger(settingVal, 0);
            }
        }

        /// <summary>
        /// Wraps the synchronous fetch and turns any exception into the returned message.
        /// </summary>
        public string MesaObjectGetByObjectId(Guid mesaObjId, ref MesaObject mesaObj)
        {
            string mesaErr = string.Empty;
            if (!LoggedIn)
                return "User not logged in.";

            try
            {
                mesaErr = MesaObjectGetByObjectIdSync(mesaObjId, ref mesaObj);
            }
            catch (Exception ex)
            {
                mesaErr = ex.Message;
            }
            return mesaErr;
        }

        /// <summary>
        /// After the login and read-only checks, hands the value to MesaObjectWorker and always
        /// returns an empty string. MesaObjectCreateHistory follows this with MesaObjectSave to
        /// store the change.
        /// </summary>
        public string SetItem(ref MesaObject mesaObj, int itemType, object itemValue)
        {
            if (!LoggedIn)
                return "User not logged in.";

            if (readOnlyUser)
            {
                return "User has read-only permission.";
            }
            MesaObjectWorker.SetItem(ref mesaObj, itemType, itemValue);
            return "";
        }

        /// <summary>
        /// Has no login check. The worker's text output is returned as is, with 0 passed as its
        /// last argument.
        /// </summary>
        public string GetItemText(MesaObject mesaObj, int itemType)
        {
            string itemText;
            MesaObjectWorker.GetItemText(mesaObj, itemType, out itemText, 0);
            return itemText;
        }

        /// <summary>
        /// The object change events below are raised only when ProvideObjectChangeEvents is on and
        /// ValidApiWorkEvent agrees; otherwise nothing happens.
        /// </summary>
        public void FireObjectModified(Guid mesaObjId)
        {
            if (ProvideObjectChangeEvents && ValidApiWorkEvent())
            {
                MesaWorkEventArgs workEvent = new MesaWorkEventArgs(MesaWorkType.ObjectModified, mesaObjId);
                MesaApiWork(this, workEvent);
            }
        }

        /// <summary>
        /// A null change descriptor raises nothing.
        /// </summary>
        public void FireObjectUpdated(NameGuidTypeChange nameTypeChange)
        {
            if (ProvideObjectChangeEvents && ValidApiWorkEvent() && nameTypeChange != null)
            {
                MesaWorkEventArgs workEvent = new MesaWorkEventArgs(MesaWorkType.ObjectUpdated, nameTypeChange);
                MesaApiWork(this, workEvent);
            }
        }
        /// <summary>
        /// The descriptor carries only the id and the inactive flag. It goes through
        /// FireObjectUpdated, so the event gate is checked twice.
        /// </summary>
        public void FireObjectInactiveChanged(Guid mesaObjId, bool isInactive)
        {
            if (ProvideObjectChangeEvents && ValidApiWorkEvent())
            {

                NameGuidType nameType = new NameGuidType();
                nameType.Inactive = isInactive;
                nameType.GuidId = mesaObjId;
                NameGuidTypeChange ntc = new NameGuidTypeChange(nameType, NameGuidTypeChanges.InactiveStatus);
                FireObjectUpdated(ntc);
            }
        }

        /// <summary>
        /// Unlike updates, an add is raised directly as ObjectAdded, with a descriptor flagged as a
        /// name change that carries id, name and type.
        /// </summary>
        public void FireObjectAdded(Guid mesaObjId, string objectName, int objectType)
        {
            if (ProvideObjectChangeEvents && ValidApiWorkEvent())
            {
                NameGuidType nameType = new NameGuidType();
                nameType.GuidId = mesaObjId;
                nameType.Name = objectName;
                nameType.Type = objectType;
                NameGuidTypeChange ntc = new NameGuidTypeChange(nameType, NameGuidTypeChanges.Name);
                MesaWorkEventArgs workEvent = new MesaWorkEventArgs(MesaWorkType.ObjectAdded, ntc);
                MesaApiWork(this, workEvent);
            }
        }

        /// <summary>
        /// Carries only the id. The overload below carries a full descriptor.
        /// </summary>
        public void FireObjectDeleted(Guid mesaObjId)
        {
            if (ProvideObjectChangeEvents && ValidApiWorkEvent())
            {
                MesaWorkEventArgs workEvent = new MesaWorkEventArgs(MesaWorkType.ObjectDeleted, mesaObjId);
                MesaApiWork(this, workEvent);
            }
        }
        public void FireObjectDeleted(NameGuidType ngt)
        {
            if (ProvideObjectChangeEvents && ValidApiWorkEvent())
            {
                MesaWorkEventArgs workEvent = new MesaWorkEventArgs(MesaWorkType.ObjectDeleted, ngt);
                MesaApiWork(this, workEvent);
            }
        }

        /// <summary>
        /// The descriptor carries only the id and the new subtype, sent as an ObjectUpdated event.
        /// </summary>
        public void FireObjectSubtypeChange(Guid mesaObjId, int subType)
        {
            if (ProvideObjectChangeEvents && ValidApiWorkEvent())
            {
                NameGuidType nameType = new NameGuidType();
                nameType.SubType = subType;
                nameType.GuidId = mesaObjId;
                NameGuidTypeChange ntc = new NameGuidTypeChange(nameType, NameGuidTypeChanges.SubType);
                FireObjectUpdated(ntc);
            }
        }

        /// <summary>
        /// This refresh event, and the schema, calendar, quick-field and pack events below, skip
        /// the ProvideObjectChangeEvents and ValidApiWorkEvent gate and always call MesaApiWork.
        /// </summary>
        public void FireDataViewChanged(int objecttype)
        {
            MesaWorkEventArgs workEvent = new MesaWorkEventArgs(MesaWorkType.RefreshDataViewChanged, objecttype);
            MesaApiWork(this, workEvent);
        }

        public void FireObjectTypeAdded(int objectType)
        {
            MesaWorkEventArgs workEvent = new MesaWorkEventArgs(MesaWorkType.RefreshSchemaObjectTypeAdd, objectType);
            MesaApiWork(this, workEvent);
        }
        public void FireCalendarUpdateMoreInfo()
        {
            MesaWorkEventArgs workEvent = new MesaWorkEventArgs(MesaWorkType.CalendarUpdateMoreInfo, null);
            MesaApiWork(this, workEvent);
        }

        public void FireQuickFieldsChanged(int objecttype)
        {
            MesaWorkEventArgs workEvent = new MesaWorkEventArgs(MesaWorkType.RefreshQuickFieldsChanged, objecttype);
            MesaApiWork(this, workEvent);
        }

        public void FireCalendarChanged()
        {
            MesaWorkEventArgs workEvent = new MesaWorkEventArgs(MesaWorkType.CalendarItemChanged, null);
            MesaApiWork(this, workEvent);
        }

        public void FirePackResults(int objectType)
        {
            MesaWorkEventArgs workEvent = new MesaWorkEventArgs(MesaWorkType.PackResults, objectType);
            MesaApiWork(this, workEvent);
        }

        /// <summary>
        /// Sends one BatchDelete request with the object type, the result set id and the
        /// all-selected flag. There is no login check here. Exceptions are logged and their message
        /// is returned.
        /// </summary>
        public string BatchDelete(int objectType, Guid resultID, bool allSelected)
        {
            string mesaErr = string.Empty;
            try
            {
                CBRequest mRequest = null;
                CBResponse mResponse = null;
                BuildRequest(ref mRequest, RequestResponseParameters.RequestType.Database, RequestResponseParameters.RequestMethodId.BatchDelete, 3);
                mRequest.SetRequestParam(0, objectType);
                mRequest.SetRequestParam(1, resultID);
                mRequest.SetRequestParam(2, allSelected);
                Request(mRequest, 0, out mResponse);
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "BatchDelete");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method, null);
                mesaErr = ex.Message;
            }
            return mesaErr;
        }

        /// <summary>
        /// Raises a name-change update for the given id and type. The try block means exceptions
        /// from event handlers are logged rather than passed to the caller.
        /// </summary>
        public void FireObjectNameChanged(Guid objectId, int objectType, string newName)
        {
            try
            {
                if (ProvideObjectChangeEvents && ValidApiWorkEvent())
                {
                    NameGuidType nameType = new NameGuidType();
                    nameType.GuidId = objectId;
                    nameType.Type = objectType;
                    nameType.Name = newName;
                    NameGuidTypeChange ntc = new NameGuidTypeChange(nameType, NameGuidTypeChanges.Name);
                    FireObjectUpdated(ntc);
                }
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "FireObjectNameChanged");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method, null);
            }
        }

        #region  Static Functions

        /// <summary>
        /// The ValidAPI overloads default showErrMsg and throwException to false.
        /// </summary>
        public static bool ValidAPI(MesaApi mesaApi)
        {
            return ValidAPI(mesaApi, false);
        }

        public static bool ValidAPI(MesaApi mesaApi, bool showErrMsg)
        {
            return ValidAPI(mesaApi, showErrMsg, false);
        }

        /// <summary>
        /// Returns true only for a non-null, logged-in API. Otherwise it may show the message, then
        /// may throw NotLoggedInException. With both flags set, the message is shown before the
        /// throw.
        /// </summary>
        public static bool ValidAPI(MesaApi mesaApi, bool showErrMsg, bool throwException)
        {
            if (mesaApi != null && mesaApi.LoggedIn)
            {
                return true;
            }
            if (showErrMsg)
            {
                AddinExceptionHandler.ShowErrMsg("ERROR:  The current Mesa API is not valid.\r\n\r\nUnable to receive Mesa data at this time.");
            }
            if (throwException)
            {
                throw new NotLoggedInException();
            }
            return false;
        }

        #endregion  //  End of Static Functions

        #endregion  // End of Public methods

        #region Lookup methods

        /// <summary>
        /// Defaults replaceUsers to false; the bool overload then picks findInactive.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectGetRelatedObjects(ref LookupData lookupData, string objIdArray, string objTypeArray)
        {
            return MesaObjectGetRelatedObjects(ref lookupData, objIdArray, objTypeArray, false);
        }

        /// <summary>
        /// Keeps the caller's findInactive and sets replaceUsers to false.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectGetRelatedObjects(ref LookupData lookupData, string objIdArray, string objTypeArray, int findInactive)
        {
             return MesaObjectGetRelatedObjects(ref lookupData, objIdArray, objTypeArray, findInactive, false);
        }

        /// <summary>
        /// Uses the FindInactive option only while ShowInactiveObjectsOverride is on; otherwise it
        /// uses 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectGetRelatedObjects(ref LookupData lookupData, string objIdArray, string objTypeArray, bool replaceUsers)
        {
            int findInactive = 0;
            if (ShowInactiveObjectsOverride)
                findInactive = (int)LookupChildFoundInactiveOptions.FindInactive;
            return MesaObjectGetRelatedObjects(ref lookupData, objIdArray, objTypeArray, findInactive, replaceUsers);
        }

        /// <summary>
        /// Synchronized. Sets lookupData to null first, so the caller gets null when the request
        /// fails or throws. Sends four parameters in a fixed order to the lookup that returns the
        /// given objects with their parents and grandparents. Response parameter 0 is taken as a
        /// DataSet, and null is passed on when it isn't one.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public string MesaObjectGetRelatedObjects(ref LookupData lookupData, string objIdArray, string objTypeArray, int findInactive, bool replaceUsers)
        {
            string mesaErr = string.Empty;
            try
            {
                lookupData = null;
                CBRequest mRequest = null;
                CBResponse mResponse = null;

                BuildRequest(ref mRequest, RequestResponseParameters.RequestType.Lookup, RequestResponseParameters.RequestMethodId.GetSpecifiedObjectsAndTheirParentsAndGrandparents, 4);
                mRequest.SetRequestParam((int)0, objIdArray);
                mRequest.SetRequestParam((int)1, objTypeArray);
                mRequest.SetRequestParam((int)2, findInactive);
                mRequest.SetRequestParam((int)3, replaceUsers);
                if (Request(mRequest, 1, out mResponse))
                {
                    lookupData = new LookupData(mResponse.GetRequestParam((int)0) as DataSet);
                }
            }
            catch (Exception ex)
            {
                string method = string.Format("{0} {1}", "MesaApi", "MesaObjectGetRelatedObjects");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, method, null);
                mesaErr = ex.Message;
            }
            return mesaErr;
        }

        /// <summary>
        /// Requires login and a non-null request. A MaxCount below 1 is replaced by MaxToList, and
        /// an InitialItemType of 0 becomes Report. The request is then passed on with its own
        /// fields as arguments, and LastResultCount records how many entries LookupDataRet holds
        /// afterwards.
        /// </summary>
        public string AppendFindLookupData(ref LookupRequest lookupReq)
        {
            if (!LoggedIn)
                return "User not logged in.";

            string mesaErr = string.Empty;
            if (lookupReq == null)
            {
                mesaErr = "ERROR:  Empty lookup request.";
            }
            else
            {
                if (lookupReq.MaxCount < 1)
                {
                    lookupReq.MaxCount = MaxToList;
                }
                if (lookupReq.InitialItemType == 0)
                {
                    lookupReq.InitialItemType = (int)CbObjectTypes.Report;
                }
                mesaErr = AppendFindLookupData(ref lookupReq, lookupReq.InitialItemType, lookupReq.FindText, lookupReq.SysItemTypeSet, lookupReq.MaxCount);
                lookupReq.LastResultCount = lookupReq.LookupDataRet.Count;
            }
            return mesaErr;
        }


        #endregion  //  End of Lookup methods

    }
}
