using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinToolbars;
using MesaUtilities;
using Torlaro;
using Torlaro.RequestResponseParameters;

namespace Mesa
{
    /// <summary>
    /// The screens' side of MesaApiUi: images, dialogs, owner lists and the requests the main
    /// window makes.
    /// </summary>
    public partial class MesaApiUi
    {
        /// <summary>The icons and images of the object types.</summary>
        public CBImageManager ImageManager
        {
            get { return CBImageManager.Instance; }
        }

        public void ShowMesaStatistics()
        {
            using (MesaStatisticsForm form = new MesaStatisticsForm(this))
            {
                form.ShowDialog(ParentWindow);
            }
        }

        /// <summary>
        /// Lets the user find and pick records for the request; the picks replace LookupDataRet. The
        /// object types offered come from objectTypes ("type,sub;type") or the request's own type.
        /// </summary>
        public bool FindObjects(ref LookupRequest lookupReq, bool multiSelect = false, string objectTypes = null)
        {
            int type = lookupReq.ForcedObjectType > 0 ? lookupReq.ForcedObjectType : lookupReq.InitialObjectType;
            using (ObjectLookupForm form = new ObjectLookupForm(this, type, lookupReq.FindText))
            {
                form.MultiSelect = multiSelect;
                if (!string.IsNullOrEmpty(objectTypes))
                {
                    form.MultiType = true;
                    foreach (string part in objectTypes.Split(';'))
                        form.AvailableTypes.Add(MesaUtilsBase.ParseInteger(part.Split(',')[0], 0));
                }
                if (form.ShowDialog(ParentWindow) != DialogResult.OK)
                    return false;
                lookupReq.LookupDataRet = form.SelectedItems;
                return true;
            }
        }

        /// <summary>The database statistics the server gathers; returns the error text.</summary>
        public string GetMesaStatistics(out DataSet ds)
        {
            ds = null;
            CBRequest req = null;
            CBResponse resp;
            BuildRequest(ref req, RequestType.Get, RequestMethodId.GetMesaStatistics, 0);
            if (!Request(req, out resp))
                return resp == null ? string.Empty : resp.ErrorText;
            ds = resp.GetRequestParam(0) as DataSet;
            return string.Empty;
        }

        /// <summary>
        /// Shows the properties of a record; returns the record the user chose to open from
        /// there, or null.
        /// </summary>
        public NameGuidType ShowObjectProperties(Guid mesaObjId)
        {
            if (!LoggedIn || mesaObjId == Guid.Empty)
            {
                return null;
            }
            using (ObjectPropertiesForm form = new ObjectPropertiesForm(this, mesaObjId))
            {
                return form.ShowDialog(ParentWindow) == DialogResult.OK ? form.NameTypeToOpen : null;
            }
        }

        /// <summary>
        /// Fills a combo with the owners a record can have: every user and group, by name, with
        /// the role id as the value.
        /// </summary>
        public void FillOwnerList(UltraComboEditor combo)
        {
            combo.Items.Clear();
            FillOwnerList(combo.Items);
        }

        public void FillOwnerList(ComboBoxTool comboTool)
        {
            comboTool.ValueList.ValueListItems.Clear();
            FillOwnerList(comboTool.ValueList.ValueListItems);
        }

        public void FillOwnerList(ValueList valueList)
        {
            valueList.ValueListItems.Clear();
            FillOwnerList(valueList.ValueListItems);
        }

        private void FillOwnerList(ValueListItemsCollection items)
        {
            if (!LoggedIn)
            {
                return;
            }
            foreach (Role role in GetRoleList())
            {
                if (!role.Inactive)
                {
                    items.Add(role.RoleId, role.Name);
                }
            }
        }

        /// <summary>
        /// The records linked to a record, of every type.
        /// </summary>
        public LookupData GetRelatedList(Guid mesaObjId)
        {
            LookupData lookupData = new LookupData();
            MesaObjectGetRelatedList(ref lookupData, 0, mesaObjId);
            return lookupData;
        }

        /// <summary>
        /// Sets the subtype of several records at once; mesaObjIds is a comma-separated list of ids.
        /// </summary>
        public string MesaObjectSetSubTypeMultiple(string mesaObjIds, int subType)
        {
            if (subType < 0)
            {
                return "ERROR:  Invalid subtype specified.  Unable to set the subtype.";
            }
            try
            {
                CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.MesaObjectSetSubTypeMultiple, 2);
                request.SetRequestParam(0, mesaObjIds);
                request.SetRequestParam(1, subType);
                Request(request);
                foreach (string id in mesaObjIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    FireObjectSubtypeChange(MesaUtilsBase.ParseGuid(id.Trim()), subType);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// The records of the list the user has the given rights to (null when the server could
        /// not tell).
        /// </summary>
        public LookupData VerifySecurityRights(LookupData lookupData, SecurityRights rights)
        {
            if (lookupData == null || lookupData.Count == 0 || !LoggedIn)
            {
                return lookupData;
            }
            try
            {
                CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.GetVerifySecurityRights, RequestParms_Get_VerifySecurityRights.NumParms);
                request.SetRequestParam(RequestParms_Get_VerifySecurityRights.SecurityRights, rights);
                request.SetRequestParam(RequestParms_Get_VerifySecurityRights.LookupData, lookupData.DSObjects);
                CBResponse response;
                if (Request(request, 1, out response))
                {
                    DataSet ds = response.GetRequestParam(0) as DataSet;
                    return ds != null ? new LookupData(ds) : new LookupData();
                }
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, Guid.Empty, "MesaApiUi VerifySecurityRights");
            }
            return null;
        }

        /// <summary>
        /// Moves the user's open activities that lie before today to today; returns the moved
        /// activities.
        /// </summary>
        public DataSet FloatActivities()
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.CrmSetFloatActivities, 2);
            request.SetRequestParam(0, DateTime.Today);
            request.SetRequestParam(1, DateTime.Today.ToUniversalTime());
            CBResponse response;
            if (Request(request, 1, out response))
            {
                return response.GetRequestParam(0) as DataSet;
            }
            return null;
        }

        /// <summary>
        /// Runs a custom action on a record; true when the action was cancelled.
        /// </summary>
        public bool ExecuteCustomAction(Guid mesaObjId, int objectType, CustomActions customAction)
        {
            CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SetExecuteCustomAction, 3);
            request.SetRequestParam(0, mesaObjId);
            request.SetRequestParam(1, objectType);
            request.SetRequestParam(2, (int)customAction);
            CBResponse response;
            if (Request(request, 1, out response))
            {
                return MesaUtilsBase.ParseBoolean(response.GetRequestParam(0), false);
            }
            return false;
        }

        /// <summary>
        /// The activities as iCalendar entries.
        /// </summary>
        public List<ICal> GetICalList(List<Guid> activityIds)
        {
            CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.GetICalList, 1);
            request.SetRequestParam(0, activityIds);
            CBResponse response;
            if (Request(request, 1, out response))
            {
                return response.GetRequestParam(0) as List<ICal>;
            }
            return null;
        }

        /// <summary>
        /// Merges one record with a mail-merge template.
        /// </summary>
        public MergeTemplateInfo MailMergeBasic(Guid mesaObjId, int templateId)
        {
            try
            {
                return global::MesaApi.OutlookRequestManager.Instance.GetMailMergeBasic(mesaObjId, templateId);
            }
            catch (Exception ex)
            {
                AddinExceptionHandler.HandleException(ex, false, true, Guid.Empty, "MesaApiUi MailMergeBasic");
                return null;
            }
        }

        /// <summary>The sessions signed in to the server (LoggedInUserInfo entries).</summary>
        public string GetLoggedInUserInfos(ref System.Collections.ArrayList loggedInUserInfos)
        {
            try
            {
                CBResponse response;
                if (Request(BuildRequest(RequestType.Admin, RequestMethodId.AdminGetLoggedInUserInfos, 0), 1, out response))
                {
                    loggedInUserInfos = response.GetRequestParam(RequestParms_Admin_GetLoggedInUserInfo.LoggedInUserInfoArray) as System.Collections.ArrayList;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Ends another user's session.</summary>
        public void LogoutUser(Guid sessionId)
        {
            CBRequest request = BuildRequest(RequestType.Admin, RequestMethodId.AdminLogoutUser, 1);
            request.SetRequestParam(RequestParms_Admin_LogOutUser.SessionID, sessionId);
            Request(request);
        }

        /// <summary>Ends every session on the server.</summary>
        public void LogoutAllUsers()
        {
            Request(BuildRequest(RequestType.Admin, RequestMethodId.AdminLogoutAllUsers, 0));
        }

        /// <summary>The custom forms (plug-ins) of an object type, -1 for all.</summary>
        public string GetCustomPlugInList(int objectType, ref DataSet customPlugIns)
        {
            try
            {
                CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.GetCustomPlugInList, 1);
                request.SetRequestParam(0, objectType);
                CBResponse response;
                if (Request(request, 1, out response))
                {
                    customPlugIns = response.GetRequestParam(0) as DataSet;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Who has a custom form locked for editing, and since when (empty id: not locked).</summary>
        public string IsCustomPlugInLocked(int customPlugInId, out Guid lockedBy, out DateTime lockedOn)
        {
            lockedBy = Guid.Empty;
            lockedOn = DateTime.MinValue;
            try
            {
                CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.IsCustomPlugInLocked, 1);
                request.SetRequestParam(0, customPlugInId);
                CBResponse response;
                if (Request(request, 2, out response))
                {
                    lockedBy = MesaUtilsBase.ParseGuid(response.GetRequestParam(0));
                    lockedOn = MesaUtilsBase.ParseDate(response.GetRequestParam(1));
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Locks (true) or releases (false) a custom form for editing by this user.</summary>
        public string LockCustomPlugIn(int customPlugInId, bool lockIt)
        {
            try
            {
                CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.LockCustomPlugIn, 3);
                request.SetRequestParam(0, customPlugInId);
                request.SetRequestParam(1, lockIt);
                request.SetRequestParam(2, GetCurrentUserId());
                Request(request);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Reads an item (field value) of a record from its items table; false when the record
        /// has no such item, the value is empty or it is not of the given type.
        /// </summary>
        public bool GetItem(MesaObject mesaObj, int itemType, out object value, Type type)
        {
            value = null;
            if (mesaObj == null || mesaObj.DSMesaObject == null || !mesaObj.DSMesaObject.Tables.Contains("items"))
            {
                return false;
            }
            foreach (DataRow row in mesaObj.DSMesaObject.Tables["items"].Rows)
            {
                if (row.RowState != DataRowState.Deleted && MesaUtilsBase.ParseInteger(row[0], -1) == itemType)
                {
                    if (row[1] == null || row[1] == DBNull.Value)
                    {
                        return false;
                    }
                    try
                    {
                        value = type == null ? row[1] : Convert.ChangeType(row[1], type);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    return !(value is string) || ((string)value).Length > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills a combo with the record types (plural name, type id as the value), optionally
        /// after a first entry with the value -1 and the given text.
        /// </summary>
        public void FillObjectTypeList(ref UltraComboEditor combo, bool addBlank = false, HideModes hideMode = HideModes.Default,
            ShowModes showMode = ShowModes.All, string blankText = null)
        {
            combo.Items.Clear();
            if (!LoggedIn)
            {
                return;
            }
            if (addBlank)
            {
                combo.Items.Add(-1, blankText ?? string.Empty);
            }
            foreach (SchemaObject schemaObject in Schema.ObjectListGet(hideMode, showMode))
            {
                combo.Items.Add(schemaObject.Id, schemaObject.Name);
            }
        }

        /// <summary>
        /// Fills a combo with the users that can have created a record, by name, with the user id
        /// as the value.
        /// </summary>
        public void FillCreatorList(UltraComboEditor combo)
        {
            combo.Items.Clear();
            UserList users = LoggedIn ? UserObjects._userList : null;
            if (users == null)
            {
                return;
            }
            foreach (User user in users)
            {
                combo.Items.Add(user.RoleId, user.Name);
            }
        }
    }
}
