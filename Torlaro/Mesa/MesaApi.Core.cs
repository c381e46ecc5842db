using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Torlaro;
using RequestResponseParameters = Torlaro.RequestResponseParameters;
using Mesa;
using Mesa.Config;
using MesaApi;
using MesaUtilities;
using Task = System.Threading.Tasks.Task;
using static MesaUtilities.MesaUtils;
namespace Mesa
{
    /// <summary>
	/// Summary description for MesaApi.
	/// </summary>
	public partial class MesaApi : Mesa.IDataDictionaryModel, IChartModel, IChartPagesModel, IFormulaProcessorModel
    {
        #region Members

        /// <summary>
        /// Id of the current session
        /// </summary>
        public Guid sessionId = Guid.Empty;

        /// <summary>
        /// User information of the logged on user
        /// </summary>
        public MyInfo MyInformation = new MyInfo();

        protected MesaUtilities.TransportMode transportMode = MesaUtilities.TransportMode.RemoteHttp;

        /// <summary>
        /// The minimum date for SQL 2008. Prevents SQL from throwing date out of range exception when
        /// converting between date formats.
        /// </summary>
        private readonly DateTime SqlMinimumDate = new DateTime(1753, 1, 1, 0, 0, 0);

        /// <summary>
        /// TorlaRo user settings cache
        /// </summary>
        private MesaUtilities.AppSettings userSettings = new MesaUtilities.AppSettings();

        /// <summary>
        /// TorlaRo system registry cache
        /// </summary>
        private MesaUtilities.ServerRegistry registry = new MesaUtilities.ServerRegistry();

        /// <summary>
        /// Id of the current user
        /// </summary>
        protected Guid currentUserId = Guid.Empty;

        /// <summary>
        /// The current login name as it was typed in
        /// </summary>
        private string curLoginName = string.Empty;

        /// <summary>
        /// Id of the SysAdmin for this instance of TorlaRo
        /// </summary>
        private Guid guidSysAdminId = new Guid("a3f13d51-9f5a-4088-bf5e-f701cd31bc59");

        /// <summary>
        /// Internal date beyond which the server will no longer accept requests (optional)
        /// </summary>
        private DateTime buildExpirationDate = DateTime.MinValue;

        /// <summary>
        /// Expiration date of the client obtained from the server
        /// </summary>
        private DateTime serverExpirationDate = DateTime.MinValue;

        private string securitySettings = string.Empty;

        /// <summary>
        /// Is the client configured for sundays to be the start of the week?
        /// </summary>
        private bool firstDayOfWeekIsSunday = true;

        /// <summary>
        /// if true, TorlaRo server will provide events to clients when they're needed
        /// </summary>
        private bool provideObjectChangeEvents = true;

        /// <summary>
        /// Contains the string name of the current data server on record settings (ConnectToServer)
        /// </summary>
        private string currentDataServer = string.Empty;

        private int _pagingSize = -1;

        #endregion Members

        /// <summary>
        /// Constructor
        /// </summary>
        public MesaApi()
        {
        }

        #region Properties

        public UsersObject UserObjects
        {
            get
            {
                if (_users == null)
                {
                    _users = new UsersObject(this);
                }
                return _users;
            }
        }

        public MesaSchema Schema
        {
            get { return MesaSchema.Instance; }
        }

        public event MesaUtilities.MesaApiEventHandler MesaApiWork;

        public MesaUtilities.TransportMode TransportMode
        {
            get { return transportMode; }
            set { transportMode = value; }
        }

        public IMainForm MainForm
        {
            get { return _mainForm; }
            set { _mainForm = value; }
        }

        public IAuxAppMain AuxAppMain
        {
            get { return _auxAppMain; }
            set { _auxAppMain = value; }
        }

        public bool IsSSOLoggedIn { get; set; }

        public int LicensedUserCount
        {
            get
            {
                int count = -1;
                if (LoggedIn)
                {
                    count = UserObjects._licensedUserCount;
                }
                return count;
            }
        }

        public bool MailConfigured
        {
            get { return mailConfigured; }
        }

        public bool NotificationServiceInitialized
        {
            get { return notificationServiceInitialized; }
        }

        public int MaxToList
        {
            get { return maxToList; }
            set
            {
                maxToList = value;
                if (maxToList < 0)
                {
                    maxToList = 0;
                }
            }
        }

        public bool ReadOnlyUser
        {
            get { return readOnlyUser; }
        }

        public bool FirstDayOfWeekIsSunday
        {
            get { return firstDayOfWeekIsSunday; }
        }

        public DayOfWeek FirstDayOfWeek
        {
            get { return firstDayOfWeek; }
        }

        public int MissingIconIndex
        {
            get { return missingIconIndex; }
            set { missingIconIndex = value; }
        }

        public bool ProvideObjectChangeEvents
        {
            get { return provideObjectChangeEvents; }
            set { provideObjectChangeEvents = value; }
        }

        public bool ShowInactiveObjects
        {
            get { return showInactiveObjects; }
            set
            {
                showInactiveObjects = value;
                ShowInactiveObjectsOnServer(showInactiveObjects);
            }
        }

        public bool ShowInactiveObjectsOverride
        {
            get { return showInactiveObjectsOverride; }
            set { showInactiveObjectsOverride = value; }
        }

        public string CurrentDataServer
        {
            get { return currentDataServer; }
        }

        public string ConnectedServerURL
        {
            get { return ClientConfig.GetServerUrl(connectedServer); }
        }

        public CbServerInfo ConnectedServer
        {
            get { return connectedServer; }
        }

        public bool LoggedIn
        {
            [DebuggerStepThrough]
            get { return cbTransport != null && sessionId != Guid.Empty; }
        }

        public DateTime ExpirationDate
        {
            get { return serverExpirationDate; }
        }

        public MesaUtilities.Edition ServerEdition
        {
            get { return serverEdition; }
        }

        #endregion Properties

        #region Reporting and Tabular Views

        /// <summary>
        /// Returns an error message, empty on success; result stays 0 without report rights or on
        /// failure, and becomes -1 when the returned value cannot be parsed.
        /// </summary>
        public string ReportingDeleteSubreports(int reportid, DateTime timestamp, out int result)
        {
            result = 0;
            if (!HasSecurityRights(UserPermissions.Reports))
            {
                return "You do not have rights to run reports";
            }

            string err = string.Empty;
            try
            {
                CBRequest req = null;
                CBResponse resp = null;
                BuildRequest(ref req, RequestResponseParameters.RequestType.StoredProc, RequestResponseParameters.RequestMethodId.ReportingSubreports, 2);
                req.SetRequestParam(0, reportid);
                req.SetRequestParam(1, timestamp);
                if (Request(req, 1, out resp))
                {
                    result = MesaUtilsBase.ParseInteger(resp.GetRequestParam(0), -1);
                }
            }
            catch (Exception ex)
            {
                string beginMessage = string.Format("{0} {1}", nameof(MesaApi), "ReportingDeleteSubreports");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, beginMessage, null);
                err = ex.Message;
            }
            return err;
        }

        /// <summary>
        /// Writes all 17 parameters; slot 16 selects the update mode. The id is passed in and
        /// replaced by the value the server returns, or -1 if it cannot be parsed.
        /// </summary>
        public string TabularViewUpdate(ref int id, int viewtype, int objecttype, string name, string description, int queryID, bool showfromlinked, bool ispublic, bool isprotected, bool isdefault, bool isreadonly, string sortby, string sortorder, string filterOptions, int viewsize, string detail)
        {
            string err = string.Empty;
            try
            {
                CBRequest req = null;
                CBResponse resp = null;
                BuildRequest(ref req, RequestResponseParameters.RequestType.StoredProc, RequestResponseParameters.RequestMethodId.TabularViewUpdate, 17);
                // Parameters are set by index, not in call order; indexes 1 and 2 hold objecttype
                // and viewtype, and 8 and 9 hold filterOptions and queryID.
                req.SetRequestParam(0, id);
                req.SetRequestParam(2, viewtype);
                req.SetRequestParam(1, objecttype);
                req.SetRequestParam(3, name);
                req.SetRequestParam(4, description);
                req.SetRequestParam(5, showfromlinked);
                req.SetRequestParam(6, sortby);
                req.SetRequestParam(7, sortorder);
                req.SetRequestParam(9, queryID);
                req.SetRequestParam(8, filterOptions);
                req.SetRequestParam(10, ispublic);
                req.SetRequestParam(11, isprotected);
                req.SetRequestParam(12, isdefault);
                req.SetRequestParam(13, isreadonly);
                req.SetRequestParam(14, viewsize);
                req.SetRequestParam(15, detail);
                // Update mode: complete view
                req.SetRequestParam(16, 1);
                if (Request(req, 1, out resp))
                {
                    id = MesaUtilsBase.ParseInteger(resp.GetRequestParam(0), -1);
                }
            }
            catch (Exception ex)
            {
                string beginMessage = string.Format("{0} {1}", nameof(MesaApi), "TabularViewUpdate");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, beginMessage, null);
                err = ex.Message;
            }
            return err;
        }

        /// <summary>
        /// Builds a tabular view update request with every parameter set to its default value
        /// </summary>
        private CBRequest CreateTabularViewUpdateRequest()
        {
            CBRequest req = null;
            BuildRequest(ref req, RequestResponseParameters.RequestType.StoredProc, RequestResponseParameters.RequestMethodId.TabularViewUpdate, 17);
            // The -1, empty and 0 values fill every slot of the 17-parameter request so partial
            // updates can overwrite only the slots their mode uses. Slot 16 is -1 here and must be
            // set by the caller.
            req.SetRequestParam(16, -1);
            req.SetRequestParam(0, -1);
            req.SetRequestParam(14, -1);
            req.SetRequestParam(15, string.Empty);
            req.SetRequestParam(2, -1);
            req.SetRequestParam(1, -1);
            req.SetRequestParam(3, string.Empty);
            req.SetRequestParam(4, string.Empty);
            req.SetRequestParam(5, false);
            req.SetRequestParam(6, string.Empty);
            req.SetRequestParam(7, string.Empty);
            req.SetRequestParam(9, -1);
            req.SetRequestParam(8, string.Empty);
            req.SetRequestParam(10, 0);
            req.SetRequestParam(11, 0);
            req.SetRequestParam(12, 0);
            req.SetRequestParam(13, 0);
            return req;
        }

        /// <summary>
        /// Mode 2 sends only id, size and detail; every other slot gets the same filler values as
        /// CreateTabularViewUpdateRequest.
        /// </summary>
        public string TabularViewUpdateDetail(int id, int viewSize, string detail)
        {
            string err = string.Empty;
            try
            {
                CBRequest req = null;
                CBResponse resp = null;
                BuildRequest(ref req, RequestResponseParameters.RequestType.StoredProc, RequestResponseParameters.RequestMethodId.TabularViewUpdate, 17);
                req.SetRequestParam(0, id);
                req.SetRequestParam(14, viewSize);
                req.SetRequestParam(15, detail);
                // Update mode: detail only
                req.SetRequestParam(16, 2);
                req.SetRequestParam(2, -1);
                req.SetRequestParam(1, -1);
                req.SetRequestParam(3, string.Empty);
                req.SetRequestParam(4, string.Empty);
                req.SetRequestParam(5, false);
                req.SetRequestParam(6, string.Empty);
                req.SetRequestParam(7, string.Empty);
                req.SetRequestParam(9, -1);
                req.SetRequestParam(8, string.Empty);
                req.SetRequestParam(10, 0);
                req.SetRequestParam(11, 0);
                req.SetRequestParam(12, 0);
                req.SetRequestParam(13, 0);
                Request(req, 1, out resp);
            }
            catch (Exception ex)
            {
                string beginMessage = string.Format("{0} {1}", nameof(MesaApi), "TabularViewUpdateDetail");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, beginMessage, null);
                err = ex.Message;
            }
            return err;
        }

        /// <summary>
        /// Mode 3 changes only the show-from-linked flag, on top of the default-filled request.
        /// </summary>
        public string TabularViewUpdateShowFromLinked(int id, int viewSize, bool showFromLinked)
        {
            string err = string.Empty;
            try
            {
                CBResponse resp = null;
                CBRequest req = CreateTabularViewUpdateRequest();
                req.SetRequestParam(0, id);
                req.SetRequestParam(14, viewSize);
                req.SetRequestParam(5, showFromLinked);
                // Update mode: show from linked only
                req.SetRequestParam(16, 3);
                Request(req, 1, out resp);
            }
            catch (Exception ex)
            {
                string beginMessage = string.Format("{0} {1}", nameof(MesaApi), "TabularViewUpdateShowFromLinked");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, beginMessage, null);
                err = ex.Message;
            }
            return err;
        }

        public string TabularViewDelete(int tabularviewID)
        {
            string err = string.Empty;
            try
            {
                CBRequest req = null;
                CBResponse resp = null;
                BuildRequest(ref req, RequestResponseParameters.RequestType.StoredProc, RequestResponseParameters.RequestMethodId.TabularViewDelete, 1);
                req.SetRequestParam(0, tabularviewID);
                // Expects no response parameters, so an empty response counts as success.
                Request(req, 0, out resp);
            }
            catch (Exception ex)
            {
                string beginMessage = string.Format("{0} {1}", nameof(MesaApi), "TabularViewDelete");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, beginMessage, null);
                err = ex.Message;
            }
            return err;
        }

        /// <summary>
        /// includePublic and showAll are not passed to the request manager.
        /// </summary>
        public string TabularViewGet(int objectType, MesaApi.TabularViewType viewType, bool includePublic, bool showAll, ref DataSet dsTabularViews)
        {
            string err = string.Empty;
            try
            {
                dsTabularViews = _requestManager.Get_TabularViews(objectType, (MesaUtilities.TabularViewType)viewType);
            }
            catch (Exception ex)
            {
                string beginMessage = string.Format("{0} {1}", nameof(MesaApi), "TabularViewGet");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, beginMessage, null);
                err = ex.Message;
            }
            return err;
        }

        public string TabularViewGetColWidthDefaults(string fields, int resolution, ref DataSet dsDefColWidth)
        {
            string err = string.Empty;
            try
            {
                dsDefColWidth = _requestManager.Get_TabularViewColWidthDefaults(fields, resolution);
            }
            catch (Exception ex)
            {
                string beginMessage = string.Format("{0} {1}", nameof(MesaApi), "TabularViewGetColWidthDefaults");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, beginMessage, null);
                err = ex.Message;
            }
            return err;
        }

        /// <summary>
        /// Unlike its siblings this returns nothing; on failure dsDetail keeps whatever value the
        /// caller passed in.
        /// </summary>
        public void TabularViewGetDetail(int tabularViewID, int objecttype, int viewType, int viewSize, ref DataSet dsDetail)
        {
            try
            {
                dsDetail = _requestManager.Get_TabularViewDetail(tabularViewID, objecttype, viewType, viewSize);
            }
            catch (Exception ex)
            {
                string beginMessage = string.Format("{0} {1}", nameof(MesaApi), "TabularViewGetDetail");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty, beginMessage, null);
            }
        }

        public string TabularGetSlimLinkedRecordset(Guid relatedTo, string parentChain, int activeStatus, ref DataSet dataset, ref Guid recordsetID)
        {
            string err = string.Empty;
            try
            {
                CBRequest req = null;
                CBResponse resp = null;
                BuildRequest(ref req, RequestResponseParameters.RequestType.Recordset, RequestResponseParameters.RequestMethodId.TabularGetSlimLinkedRecordset, 3);
                req.SetRequestParam(0, relatedTo);
                req.SetRequestParam(1, parentChain);
                req.SetRequestParam(2, activeStatus);
                // The dataset and recordset id are set only when exactly two parameters come back;
                // otherwise the caller's ref values stay unchanged.
                if (Request(req, 2, out resp))
                {
                    dataset = resp.GetRequestParam(0) as DataSet;
                    recordsetID = MesaUtilsBase.ParseGuid(resp.GetRequestParam(1));
                }
            }
            catch (Exception ex)
            {
                string beginMessage = string.Format("{0} {1}", nameof(MesaApi), "TabularGetSlimLinkedRecordset");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, beginMessage, null);
                err = ex.Message;
            }
            return err;
        }

        #endregion Reporting and Tabular Views

        #region Middle Tier Communication Plumbing

        /// <summary>
        /// Helper function that sends the requests directly to Request(CBRequest cbRequest,ref CBResponse cbResponse) with a null CBResponse parameter 
        /// </summary>
        /// <param name="req">Request object to pass to the other overloaded function</param>
        /// <returns>true if the operation succeeds</returns>
        protected bool Request(CBRequest cbRequest)
        {
            CBResponse cbResponse = null;
            return this.Request(cbRequest, out cbResponse);
        }


        protected bool Request(CBRequest cbRequest, out CBResponse cbResponse)
        {
            return Request(cbRequest, 0, out cbResponse);
        }
		/// <summary>
		/// This method is used to send a request to the server.  If the response
		/// is not null, then the count of parameters is checked.  If the response
		/// parameter count does not match the expected response parameter count,
		/// then an exception is thrown.  If there was an error
		/// communicating with the server, an exception is also thrown. This method 
		/// will enforce hiding of inactive objects.
		/// </summary>
		/// <param name="CBRequest cbRequest, int responseParameterCount, out 
		///CBResponse cbResponse"></param>CBRequest object representing the 
		///request to send to the server.  The number of 
        ///parameters returned from the server (passed back in cbResponse), the 
		///CBResponse object returned from the server
		/// <returns>bool</returns>true if successful, false if there was a 
		/// problem with processing the request (i.e. server not responding or 
		/// error executing the request on the server and an exception is not 
		/// throw if there are no responses.  If there IS a response, an 
		/// exception will be throw if the request is not successful.


        protected bool Request(CBRequest cbRequest, int responseParameterCount, out CBResponse cbResponse)
        {
            bool returnCode = true;
            string err = string.Empty;
            cbResponse = null;

            // When the transport reports failure, the response's own error text is preferred; the
            // fixed message is used only when no response came back at all.
            if (cbTransport.Request(cbRequest, ref cbResponse) == false)
            {
                if (cbResponse != null)
                {
                    err = cbResponse.ErrorText;
                }
                else
                {
                    err = ErrMsgUnableToTransmitRequest;
                }
            }
            // A returned response overrides err with its ErrorText even when the transport call
            // succeeded, so an empty ErrorText on success leaves err empty and nothing is thrown.
            if (cbResponse != null)
            {
                err = cbResponse.ErrorText;
                // A lost session or a read-security error clears sessionId, which makes LoggedIn
                // false until a reconnect sets a new one.
                if (cbResponse.ErrorCode == (int)RequestResponseParameters.ReturnCodes.nvcSessionIDSessionNotFound ||
                    cbResponse.ErrorCode == (int)RequestResponseParameters.ReturnCodes.nvcDataReadSecurityError)
                {
                    this.sessionId = Guid.Empty;
                    if (_mainForm != null)
                    {
                        // Ping requests are never retried here, so a keep-alive check cannot
                        // trigger a reconnect dialog; the cleared session is simply reported as an
                        // error.
                        if (cbRequest.RequestType != RequestResponseParameters.RequestType.Ping)
                        {
                            _mainForm.DoReconnect();
                            SplashManager.Splash_Stop();
                            // The request is resent with the new session id only if the reconnect
                            // produced one. Each retry can reconnect again, so the recursion ends
                            // only when the server stops reporting a lost session or the reconnect
                            // fails.
                            if (this.LoggedIn == true)
                            {
                                cbRequest.SessionId = sessionId;
                                return Request(cbRequest, responseParameterCount, out cbResponse);
                            }
                            else
                            {
                                // A failed reconnect exits the main form, and execution then falls
                                // through to throw the original session error.
                                _mainForm.Exit();
                            }
                        }
                    }
                }
            }
            // Any non-empty error is thrown before the parameter count is checked, so callers see
            // either an exception or a response that passed the count rules below.
            ThrowExceptionIfError(cbResponse, err);
            if (cbResponse != null)
            {
                // With no parameters returned, the result is true only when none were expected; a
                // caller expecting 1 gets false and must not read the response, as the callers
                // above do by checking the result before GetRequestParam.
                if (cbResponse.Count == 0)
                {
                    if (responseParameterCount == 0)
                    {
                        returnCode = true;
                    }
                    else
                    {
                        returnCode = false;
                    }
                }
                else
                {
                    // A count of 0 means "don't check"; any positive count must match exactly, for
                    // example expecting 1 and receiving 2 throws.
                    if (responseParameterCount > 0)
                    {
                        if (cbResponse.Count != responseParameterCount)
                        {
                            throw (new Exception("The number of response parameters returned was not correct."));
                        }
                    }
                }
            }

            return returnCode;
        }


        private void ThrowExceptionIfError(CBResponse cbResponse, string err)
        {
            // SecurityException and NotSupportedException are thrown only for their two codes;
            // every other error, including one with no response, becomes a plain Exception
            // carrying the server text.
            if (!String.IsNullOrEmpty(err))
            { 
                if (cbResponse != null)
                {
                    if (cbResponse.ErrorCode == (int)RequestResponseParameters.ReturnCodes.nvcSqlDataReadSecurityError)
                    {
                        throw new SecurityException(err);
                    }

                    if (cbResponse.ErrorCode == (int)RequestResponseParameters.ReturnCodes.nvcMethodNotAllowed)
                    {
                        throw new NotSupportedException(err);
                    }

                }

                throw new Exception(err);
            }
        }

        #endregion

        #region Object Retrieval

        #region Get Object

        /// <summary>
        /// Adds find results to the lookup already held in lookupReq. Returns an error string; a
        /// null request or a null result collection returns empty without searching.
        /// </summary>
        private string AppendFindLookupData(ref LookupRequest lookupReq, int itemType, string find, int sysItemTypeSet, int maxCount)
        {

            if (this.LoggedIn == false)
                return ("User not logged in.");

            string err = string.Empty;
            if ((lookupReq == null) || (lookupReq.LookupDataRet == null))
                return err;

            // Checked before the find so duplicates are removed only when earlier entries existed
            // to clash with.
            bool existingLookupData = (lookupReq.LookupDataRet.Count > 0);
            DataSet datSet = new DataSet("objects");
            err = GetObjectFind(ref lookupReq, itemType, find, sysItemTypeSet, maxCount, lookupReq.FindInactive, ref datSet);
            if (err.Length == 0)
            {
                string name = string.Empty;
                Guid id = Guid.Empty;
                int objectType = 0;
                int AdditionalInfo = 0;
                bool isInactive = true;

                try
                {
                    // Column order assumed: 0 id, 1 type, 2 name, 3 extra info (non-int becomes
                    // 0), 4 inactive flag.
                    if (MesaUtilities.MesaUtilsBase.DSHasTableAndRowCount(datSet, "objects", 3))
                    {
                        DataTable tbl = datSet.Tables["objects"];
                        DataRow row = null;
                        for (int i = 0; i < tbl.Rows.Count; i++)
                        {
                            row = tbl.Rows[i];
                            id = (Guid)row[0];
                            name = row[2].ToString();
                            objectType = (int)row[1];
                            AdditionalInfo = row[3] is int ? (int)row[3] : 0;
                            isInactive = MesaUtilities.MesaUtilsBase.ParseBoolean(row[4], false);
                            lookupReq.LookupDataRet.Add(id, objectType, name, AdditionalInfo, isInactive);
                        }
                        if (MesaUtilities.MesaUtilsBase.DSHasTableAndRowCount(datSet, "configureditems", 4))
                        {
                            lookupReq.LookupDataRet.DSObjects.Merge(datSet.Tables["configureditems"]);
                        }
                        if (existingLookupData)
                        {
                            lookupReq.LookupDataRet.RemoveDuplicates();
                        }
                        // objectType holds the last row's type, so it stands for the set only when
                        // a single object type was searched.
                        if (lookupReq.SearchObjectCount == 1 && objectType > 0)
                        {
                            lookupReq.LookupDataRet.ObjectType = objectType;
                        }
                    }

                }
                catch (Exception ex)
                {
                    err = "ERROR:  Unable to properly append find lookup data." + Environment.NewLine + Environment.NewLine + "Reason: " + ex.Message;
                }


            }
            return err;
        }

        private bool ValidApiWorkEvent()
        {
            return (MesaApiWork != null);
        }

        /// <summary>
        /// Load and maintain user settings
        /// </summary>
        private void LoadUserSettings(DataTable datTblUserCfg)
        {
            // Only rows whose key and value are both strings are kept, so DBNull entries are
            // skipped; the changed flag is cleared afterwards because loading is not a user edit.
            if (datTblUserCfg != null)
            {
                DataRow row = null;
                for (int i = 0; i < datTblUserCfg.Rows.Count; i++)
                {
                    row = datTblUserCfg.Rows[i];
                    if (row["key"] is string && row["value"] is string)
                    {
                        userSettings.Set(row["key"].ToString(), row["value"].ToString());
                    }
                }
                userSettings.ChangedUserSetting = false;
            }
        }

        private void LoadAppRegistry()
        {
            try
            {
                DataTable tbl = _requestManager.Get_GetAppRegistry();
                // The registry is cleared only after the fetch succeeds, so a failed fetch keeps
                // the old cache; a failure while filling leaves it partly loaded.
                registry.ClearAll();
                foreach (DataRow row in tbl.Rows)
                {
                    registry.Set((string)row["key"], (string)row["subkey"], (string)row["data"]);
                }
            }
            catch (Exception ex)
            {
                string beginMessage = string.Format("{0} {1}", nameof(MesaApi), "LoadAppRegistry");
                AddinExceptionHandler.HandleException(ex, true, Guid.Empty, beginMessage);
            }
        }

        #endregion

        #region LookupData

        public CbServerInfo GetServerInformation(string friendlyName)
        {
            return ClientConfig.Instance.GetServerByName(friendlyName);
        }

        #endregion LookupData

        #endregion Object Retrieval

        #region "Low Level Sync Methods"

        protected string ConnectToServer(CbServerInfo serverToConnectTo)
        {
            string err = string.Empty;

            try
            {
                // A new transport is created on every call; the catch creates another one so
                // cbTransport is never left as a half-configured object after an error.
                cbTransport = new CBTransport(this.transportMode);

                if (serverToConnectTo != null)
                {
                    // Without a machine name the transport keeps its default target.
                    if (!string.IsNullOrEmpty(serverToConnectTo.MachineName))
                    {
                        cbTransport.RemoteServer = serverToConnectTo.MachineName;
                        cbTransport.InstanceName = serverToConnectTo.InstanceName;
                        cbTransport.Port = serverToConnectTo.Port;
                        cbTransport.URL = ClientConfig.GetServerUrl(serverToConnectTo);
                    }
                }
            }
            catch (Exception ex)
            {
                string beginMessage = string.Format("{0} {1}", nameof(MesaApi), "ConnectToServer");

                AddinExceptionHandler.HandleException(ex, Guid.Empty, beginMessage, null);
                err = ex.Message;
                cbTransport = new CBTransport(this.transportMode);
            }

            return err;
        }

        /// <summary>
        /// Gets a MesaObject using the ObjectId
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        private string MesaObjectGetByObjectIdSync(Guid mesaObjId, ref MesaObject mesaObj)
        {
            string err = string.Empty;
            mesaObj = null;
            try
            {
                if (mesaObjId != Guid.Empty)
                {
                    DataSet dset = _requestManager.MesaObjectGetCompleteObject(mesaObjId);
                    if (dset != null)
                    {
                        mesaObj = new MesaObject(dset);
                        // Dates are converted before SetOldValues so the converted values become
                        // the baseline and don't show as edits.
                        ConvertObjectDates(ref mesaObj, true);
                        mesaObj.SetOldValues();
                    }
                }
            }
            catch (Exception ex)
            {
                string beginMessage = string.Format("{0} {1}", nameof(MesaApi), "MesaObjectGetByObjectIdSync");
                AddinExceptionHandler.HandleException(ex, Guid.Empty, beginMessage);
                err = ex.Message;
            }
            // An empty id or a null dataset is reported as not found rather than as success.
            if (err.Length == 0 && mesaObj == null)
            {
                err = "No object found with the specified Object Id.";
            }
            return err;
        }

        #endregion //"Low Level Sync Methods"

        #region Login

        /// <summary>
        /// Returns a string with the following text
        /// AssemblyName.exe | AssemblyVersion
        /// Used to keep track of which application is making requests to the server
        /// </summary>
        /// <returns>string containing the AssemblyName.exe | AssemblyVersion</returns>
        private string GetHostApplicationName()
        {
            // Torlaro 4.0 Stores both the name and the version in 1 string
            return Path.GetFileName(Application.ExecutablePath) + "|" + GetThisVersionInfo();
        }



        /// <summary>
        /// Returns a string with the following text
        /// PID : 'processID' -- ProcessID is the one that our code is running in just
        /// in case we happen to be using this code in another app.
        /// </summary>
        /// <returns>string with text PID : " + ProcessID.ToString()</returns>
        private string GetProcessId()
        {
            return "PID: " + Process.GetCurrentProcess().Id.ToString();
        }


        /// <summary>
        /// Returns the host computer name
        /// </summary>
        /// <returns>string with the host computer name</returns>
        private string GetHostComputerName()
        {
            return Dns.GetHostName();

        }

        /// <summary>
        /// Returns the hostname, ip with a comma saperated list of ips if there's more than one
        /// </summary>
        private string GetHostComputerInformation()
        {
            StringBuilder hostInfo = new StringBuilder(255);

            string hostName = GetHostComputerName();

            hostInfo.AppendFormat("Hostname: {0}   IP: ", hostName);

            // Resolving the host name can throw, and this method doesn't catch it.
            IPHostEntry getHostByName = Dns.GetHostEntry(hostName);

            IPAddress ip = null;
            for (int localAddr = 0; localAddr < getHostByName.AddressList.Length; localAddr++)
            {
                ip = getHostByName.AddressList[localAddr];
                if (ip != null)
                {
                    // The separator goes before every entry after the first index, so a skipped
                    // null at index 0 would leave a leading comma.
                    if (localAddr > 0)
                    {
                        hostInfo.Append(", ");
                    }
                    hostInfo.Append(ip.ToString()
                        );
                }
            }

            return hostInfo.ToString();

        }

        /// <summary>
        /// Returns a string with browser in it
        /// </summary>
        /// <returns>A fixed browser identification string</returns>
        private string GetBrowserInformation()
        {
            return "Mozilla 1.2";
        }

        /// <summary>
        /// The dataset returned from the server potentially has various issues that prevents it
        /// from being turned into a MesaObject. Typically, received datasets should not have
        /// their information changed, but the companies that purchase this control do not
        /// regularly update their code so this is the only way to ensure that bad information
        /// can get from the server into a MesaObject.
        ///
        /// At whatever point those issues are addressed it is the responsibility of the code
        /// to keep these safeguards in place, or detect that they are no longer needed.
        /// </summary>
        /// <param name="dsMesaObj">The dataset to correct before using in a MesaObject</param>
        /// <param name="schema"> Schema for the MesaObject Types</param>
        /// <returns>Any encountered error message</returns>
        internal static string CorrectMesaObjectTables(MesaSchema schema, ref DataSet dsMesaObj)
        {
            string err = string.Empty;

            DataTable tbl = null;

            int obtype = 0;

            // The type is read from the first row of the first table, so an empty dataset throws
            // here before any table is corrected.
            obtype = MesaUtilities.MesaUtilsBase.ParseInteger(dsMesaObj.Tables[0].Rows[0]["type"], 0);

            for (int localTbl = 0; localTbl < dsMesaObj.Tables.Count; localTbl++)
            {
                tbl = dsMesaObj.Tables[localTbl];
                // A suffixed table is renamed only when no table already has the plain name, so
                // names stay unique in the DataSet.
                if (tbl.TableName.StartsWith("properties_")
                    && !dsMesaObj.Tables.Contains("properties"))
                {
                    // At the moment we're only suppose to have a single properties table - the
                    // bug that made it otherwise has been fixed in 6.5.4
                    tbl.TableName = "properties";
                }
                else if (tbl.TableName.StartsWith("itemsbulk_")
                 || tbl.TableName == "itemsbulk")
                {
                    if (!dsMesaObj.Tables.Contains("itemsbulk"))
                    {
                        // Normally there can only be a single itemsbulk table and it must be named as such - the bug
                        // has been fixed in 6.5.4
                        // 10/10/2019 fix - allow for both itemsbulk_nnn and itemsbulk to support obsolete and 64 bit CtsOS
                        tbl.TableName = "itemsbulk";
                    }
                    // Bulk rows are corrected whether or not the rename happened.
                    CorrectMesaObjectItemsBulk(tbl);
                }
                else if (tbl.TableName.StartsWith("items_")
                         || tbl.TableName == "items")
                {
                    if (!dsMesaObj.Tables.Contains("items"))
                    {
                        // Normally there can only be a single items table and it must be named as such - the bug
                        // has been fixed in 6.5.4
                        // 10/10/2019 fix - allow for both items_nnn and items to support obsolete and 64 bit CtsOS
                        tbl.TableName = "items";
                    }
                    CorrectMesaObjectItems(obtype, schema, tbl);
                }
            }
            // Accepting changes makes the corrected values the rows' original state, so they
            // aren't seen as user edits.
            dsMesaObj.AcceptChanges();
            return err;
        }

        internal static string CorrectMesaObjectItems(int objectType, MesaSchema schema, DataTable tbl)
        {
            string err = string.Empty;
            DataRow row = null;
            object value = null;
            int itemID = 0;
            bool valueAltered = false;

            for (int localRow = 0; localRow < tbl.Rows.Count; localRow++)
            {
                row = tbl.Rows[localRow];
                itemID = (int)row[0];
                value = row[1];

                // DBNull values are left as they are; other values are checked against the schema
                // type, with string used when the item is unknown.
                if (DBNull.Value != value)
                {
                    // Determine the data type we're expecting
                    TypeCode requiredType = TypeCode.String;

                    SchemaItem itemSchema = _requestManager.ItemGet(objectType, itemID);

                    if (itemSchema != null)
                        requiredType = MesaUtilsBase.GetTypeCode(itemSchema.CtsDataType);

                    err = MesaUtils.VerifyItemValueType(ref value, requiredType, ref valueAltered);
                    // A value that can't be converted is replaced with DBNull rather than failing
                    // the whole object.
                    if (err.Length > 0)
                        row[1] = DBNull.Value;
                }

                // valueAltered is never reset between rows, so once set it stays true for later
                // rows; with no error, those rows just write their value back.
                if (valueAltered && err.Length == 0)
                    row[1] = value;
            }

            return err;
        }

        internal static void CorrectMesaObjectItemsBulk(DataTable tbl)
        {
            DataRow row = null;
            const int Value = 2;
            for (int localRow = 0; localRow < tbl.Rows.Count; localRow++)
            {
                row = tbl.Rows[localRow];
                if (row[Value] is string
                    && ((string)row[Value]).Length > 0
                    && ((string)row[Value]).IndexOf("\n") > 0)
                {
                    row[Value] = ((string)row[Value]).Replace("\n", Environment.NewLine);
                }
            }
        }
        #endregion Login

        #region miscellaneous functions




        /// <summary>
        /// Gets the possible list of tool bar items
        /// </summary>
        public int GetFeatures(ref ArrayList features)
        {
            // Nothing is added when not logged in; the return value is the list's total count,
            // including items already in it, or 0 for null.
            if (LoggedIn && features != null)
            {
                // "Locked" is not in the list of stuff we'll allow the user to access
                // by customizing buttons and options
                features.Add("Locked");
                features.Add("Fax");
                features.Add("Delete");
                features.Add("Undo");
                features.Add("Redo");
                features.Add("Print");
                features.Add("Print Preview");
                features.Add("Phone");
                features.Add("Conference");
                features.Add("Schedule");
                features.Add("Play Media");
                features.Add("Scan");
                features.Add("Reports");
                features.Add("Spelling");
                features.Add("Mail Merge");

            }
            return features == null ? 0 : features.Count;
        }

        #endregion miscellaneous functions
    }
}
