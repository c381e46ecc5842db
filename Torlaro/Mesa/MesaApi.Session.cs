using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime;
using System.Windows.Forms;


using Microsoft.Practices;

using Torlaro;
using Torlaro.RequestResponseParameters;

using MesaUtilities;

using MesaApi;

namespace Mesa
{
	public partial class MesaApi : IDataDictionaryModel, IChartModel, IChartPagesModel, IFormulaProcessorModel
	{
        /// <summary>
        /// Checks whether this build has passed its expiration date.
        /// </summary>
        private bool IsTorlaroVersionExpired(out string errorMsg)
        {
            bool versionExpired = false;
            errorMsg = String.Empty;

            // DateTime.MinValue means the build has no expiration date, and it then never expires.
            if (buildExpirationDate != DateTime.MinValue)
            {
                // Uses local time. The build counts as expired from the expiration moment itself
                // onward, not only after it.
                if (DateTime.Now >= buildExpirationDate)
                {
                    errorMsg = string.Format("This version of Torlaro expired on {0}. Please acquire an updated copy in order to continue use.", buildExpirationDate.ToLongDateString());
                    versionExpired = true;
                }
            }
            return versionExpired;

        }

        private string GetThisVersionInfo()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName name = assembly.GetName();
            return name.Version.ToString();
        }

        #region Login/Logon

        /// <summary>
        /// Does cleanup necessary before the user can login again to a remote server.  If any values from
        /// the previous login need to be retrieved before removing, they should be saved in class-level
        /// variables before the call to this method.
        /// </summary>
        /// <returns>A error message or empty string depending on the outcome of the logout.</returns>
        public string BeforeLogin(bool doLogout, bool showMessages = false)
        {
            String errorMessage = string.Empty;
            if (showMessages)
            {
                SplashManager.Splash_DisplayText("Loading System Files");
            }

            // The expiry check writes its message into errorMessage. That message both blocks the
            // server logout below and is returned to the caller.
            IsTorlaroVersionExpired(out errorMessage);

            // User id, admin flag and schema are reset before any server call, so nothing from the
            // last session survives if the logout throws.
            this.currentUserId = System.Guid.Empty;
            this.isUserAdmin = false;
            this.Schema.Clear();

            if (showMessages)
            {
                SplashManager.Splash_DisplayText("Connecting to server...");
            }

            // Logs out at the server only when a logout was asked for and no expiry message was
            // set. Doing it here lets a fresh login request be sent.
            if (doLogout && string.IsNullOrEmpty(errorMessage))
            {
                //first try to logout at the server otherwise CB login request will not be sent + performance issue
                Logout();
            }

            // User settings are cleared last, after the logout has run.
            this.userSettings.Clear();
			
            return errorMessage;
        }

        /// <summary>
        /// Finishes the login: reloads the users, remembers the connected server and loads the
        /// app registry and the user settings.
        /// </summary>
        public void AfterLogin(Mesa.Config.CbServerInfo serverToConnectTo)
        {
            // Does nothing when the login did not succeed. The server, registry and settings are
            // only taken over for a live session.
            if (this.LoggedIn)
            {
                if (this._users != null)
                {
                    this._users.Reload();
                }

                this.connectedServer = serverToConnectTo;

                // Load the app registry
                LoadAppRegistry();

                // Load user settings
                if (this.dsUserCfg != null && this.dsUserCfg.Tables.Contains("usercfgitem"))
                {
                    LoadUserSettings(this.dsUserCfg.Tables["usercfgitem"]);
                    UpdatePropertiesFromUserSettings();
                }

                SplashManager.Splash_DisplayText("Loading user interface...");
            }
        }

        #region SSO Auth0 Actions

        protected SSOUserProfile SSOLogin(string auth0OrganizationID)
        {
            SSOUserProfile userProfile = null;
            try
            {
                Auth0API.Auth0APIHelper auth0Helper = new Auth0API.Auth0APIHelper();
                // With an empty organization id no login is tried, and userProfile stays null.
                if (!string.IsNullOrEmpty(auth0OrganizationID))
                {
                    userProfile = auth0Helper.Login(auth0OrganizationID);
                }

                if (userProfile == null || !string.IsNullOrEmpty(userProfile.ErrorMessage))
                {
                    throw new Exception(userProfile.ErrorMessage);
                }
            }
            catch (Exception e)
            {
                // A message starting with "UserCancel" is swallowed, so a cancelled sign-in does
                // not throw. The method then returns whatever userProfile holds, which may be
                // null.
                if (!e.Message.StartsWith("UserCancel"))
                {
                    // An invalid organization is thrown as a DoNotLogException with a message for
                    // the user. Every other error is thrown again.
                    if (e.Message.Contains("invalid_request: parameter organization is invalid"))
                    {
                        throw new MesaUtilities.DoNotLogException("Login failed because of an invalid authorization key. If you continue to get this message, please contact Torlaro Support.", e);
                    }
                    else
                    {
                        throw e;
                    }
                }
            }

            return userProfile;
        }

        protected SSOUserProfile GetSSOUserInfo(SSOUserProfile userProfile = null)
        {
            string accessToken = string.Empty;
            string identityToken = string.Empty;
            string refreshToken = string.Empty;
            if (userProfile != null)
            {
                accessToken = userProfile.AccessToken;
                identityToken = userProfile.IdentityToken;
                refreshToken = userProfile.RefreshToken;
            }


            // Any failure here, in the user info lookup or in the validation, is swallowed and
            // gives null. A cancelled sign-in also gives null, because validation then returns
            // false.
            try
            {
                if (!string.IsNullOrEmpty(accessToken))
                {
                    Auth0API.Auth0APIHelper auth0Helper = new Auth0API.Auth0APIHelper();
                    userProfile = auth0Helper.GetUserInfo(accessToken);
                    // The user info call gives back a new profile. The three tokens from the
                    // sign-in are copied onto it so they are not lost.
                    if (userProfile != null)
                    {
                        userProfile.AccessToken = accessToken;
                        userProfile.IdentityToken = identityToken;
                        userProfile.RefreshToken = refreshToken;
                    }

                    if (ValidateAuth0LoginResult(userProfile))
                    {
                        return userProfile;
                    }
                }

            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Checks the SSO login result and starts the session
        /// </summary>
        protected bool ValidateAuth0LoginResult(SSOUserProfile userProfile)
        {
            // A login counts as valid only with no error message and a non-empty session id. A
            // cancel returns false, and every other failure throws.
            if (!string.IsNullOrEmpty(userProfile.ErrorMessage) || userProfile.CBSessionID == Guid.Empty)
            {
                if (!string.IsNullOrEmpty(userProfile.ErrorMessage))
                {
                    if (userProfile.ErrorMessage.StartsWith("UserCancel"))
                    {
                        return false;
                    }
                    throw new Exception(userProfile.ErrorMessage);
                }
                throw new Exception("Unable to start the session");
            }
            else
            {
                // The request manager gets the SSO user data before the session and user ids are
                // taken from the profile.
                _requestManager.SetUserDataWithSSOUserProfile(userProfile);

                this.sessionId = userProfile.CBSessionID;
                this.currentUserId = userProfile.CBUserID;

                // This check is always true at this point, because an empty session id was
                // rejected above.
                if (userProfile.CBSessionID != Guid.Empty)
                {
                    this.IsSSOLoggedIn = true;
                }

                return true;
            }

        }

        #endregion SSO Auth0 Actions

        /// <summary>
        /// Does cleanup necessary after logout. Basically removes everything related to
        /// the logged-in user so that if we go back to login, we are starting fresh.
        /// </summary>
        /// <returns>A error message or empty string depending on the outcome of the logout.</returns>
        public string Logout(bool? doSSOLogout = null)
        {
            String errorMessage = string.Empty;
            string dataServer = string.Empty;
            // The machine name is saved before connectedServer is cleared, because the SSO logout
            // below needs it.
            if (connectedServer != null && !string.IsNullOrEmpty(connectedServer.MachineName))
            {
                dataServer = connectedServer.MachineName;
            }

            // Local session state is cleared before the server logout is tried. A failing server
            // call therefore still leaves the client logged out locally.
            MyInformation.Clear();
            this.currentUserId = System.Guid.Empty;
            this.currentDataServer = String.Empty;

            this.connectedServer = null;

            this.serverEdition = MesaUtilities.Edition.None;

            this.securitySettings = string.Empty;

            if (this.cbTransport != null)
                this.cbTransport.Close();

            try
            {
                // Server logout is sent only while still logged in. Its exception text becomes the
                // returned message instead of being thrown.
                if (LoggedIn)
                {
                    _requestManager.Logout();
                }
            }
            catch (System.Exception ex)
            {
                errorMessage = ex.Message;
            }

            // SSO Start
            string ssoLogoutErrorMessage = SSOLogout(doSSOLogout, string.Empty, dataServer);
            // Both messages are joined with a space when both are set. Otherwise whichever one is
            // non-empty is returned.
            if (!string.IsNullOrEmpty(errorMessage) || !string.IsNullOrEmpty(ssoLogoutErrorMessage))
            {
                if (!string.IsNullOrEmpty(errorMessage) && !string.IsNullOrEmpty(ssoLogoutErrorMessage))
                {
                    errorMessage = string.Format("{0} {1}", errorMessage, ssoLogoutErrorMessage);
                }
                else if (string.IsNullOrEmpty(errorMessage) && !string.IsNullOrEmpty(ssoLogoutErrorMessage))
                {
                    errorMessage = ssoLogoutErrorMessage;
                }
            }
            // SSO End

            this.sessionId = System.Guid.Empty;
            return errorMessage;
        }

        #endregion Logon

        #region Sso Controls

        /// <summary>
        /// Logs off auth0 SSO web session
        /// </summary>
        protected string SSOLogout(bool? doSSOLogout = null, string availableServer = "", string currentDataServer = "")
        {
            string errorMessage = string.Empty;
            string logoutUrl;

            // When no choice is passed, the server setting decides whether SSO logout runs. The
            // logout URL that is read out is not used.
            if (!doSSOLogout.HasValue)
            {
                doSSOLogout = GetIsSSOLoginEnabled(out logoutUrl, availableServer, currentDataServer);
            }

            // Runs only when SSO logout is wanted and an SSO session is active. IsSSOLoggedIn
            // stays true if the logout returns an error.
            if (doSSOLogout.Value && IsSSOLoggedIn)
            {
                string functionName = string.Format("{0} {1}", "MesaApi", "SSOLogout");
                try
                {
                    Auth0API.Auth0APIHelper auth0Helper = new Auth0API.Auth0APIHelper();
                    errorMessage = auth0Helper.Logout();
                }
                catch (Exception e)
                {
                    AddinExceptionHandler.HandleException(e, Guid.Empty, functionName);
                    errorMessage = e.Message;
                }

                if (string.IsNullOrEmpty(errorMessage))
                {
                    IsSSOLoggedIn = false;
                }
            }

            return errorMessage;

        }

        public string GetAuth0Keys(string availableServer, out string errorMessage)
        {
            var result = string.Empty;
            errorMessage = string.Empty;
            if (!string.IsNullOrEmpty(availableServer))
            {
                Mesa.Config.CbServerInfo serverInfo = GetServerInformation(availableServer);
                if (serverInfo != null && !string.IsNullOrEmpty(serverInfo.MachineName))
                {
                    try
                    {
                        // This points the shared request manager instance at the given server.
                        // That address stays set after the call.
                        OutlookRequestManager.Instance.ServerAddress = OutlookRequestManager.GetEndpointAddress(serverInfo.MachineName);
                        result = OutlookRequestManager.Instance.GetAuthenticationKey(ref errorMessage);
                        // An error message or an empty key is turned into an exception. The catch
                        // logs it and returns the message in errorMessage, with an empty result.
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            throw new Exception(errorMessage);
                        }
                        if (string.IsNullOrEmpty(result))
                        {
                            throw new Exception("Could not get the authentication key");
                        }
                    }
                    catch (Exception e)
                    {
                        string functionName = string.Format("{0} {1}", "MesaApi", "GetAuth0Keys");
                        AddinExceptionHandler.HandleException(e, Guid.Empty, functionName);
                        errorMessage = e.Message;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks whether SSO is enabled based on server side configuration
        /// </summary>
        public bool GetIsSSOLoginEnabled(out string errorMessage, string availableServer = "", string currDataServer = "")
        {
            bool result = false;
            string functionName = string.Format("{0} {1}", "MesaApi", "GetIsSSOLoginEnabled");
            string dataServerMachine = string.Empty;
            errorMessage = string.Empty;
            // The current data server is preferred over the available server. When neither
            // resolves, the machine name stays empty.
            if (!string.IsNullOrEmpty(currDataServer))
            {
                Mesa.Config.CbServerInfo currDataServerInfo = GetServerInformation(currDataServer);
                if (currDataServerInfo != null)
                {
                    dataServerMachine = currDataServerInfo.MachineName;
                }
            }
            else if (!string.IsNullOrEmpty(availableServer))
            {
                Mesa.Config.CbServerInfo availableServerInfo = GetServerInformation(availableServer);
                if (availableServerInfo != null)
                {
                    dataServerMachine = availableServerInfo.MachineName;
                }
            }

            //only if target dataserver is provided, queue server will resolve it otherwise it should be provided in configurations
            if (!string.IsNullOrEmpty(dataServerMachine))
            {
                dataServerMachine = OutlookRequestManager.GetEndpointAddress(dataServerMachine);
            }

            //if current server adress is resolved
            if (_requestManager != null && !string.IsNullOrEmpty(_requestManager.ServerAddress))
            {
                // The existing request manager is asked when no target server was given or when
                // the target is its own address. Any other target goes through the shared
                // instance, which is pointed at that target.
                if (string.IsNullOrEmpty(dataServerMachine) || dataServerMachine.Equals(_requestManager.ServerAddress))
                {
                    try
                    {
                        result = _requestManager.GetIsSSOLoginEnabled();
                    }
                    catch (Exception e)
                    {
                        AddinExceptionHandler.HandleException(e, Guid.Empty, functionName);
                        errorMessage = e.Message;
                        result = false;
                    }
                }
                else if (!string.IsNullOrEmpty(dataServerMachine))
                {
                    try
                    {
                        OutlookRequestManager.Instance.ServerAddress = dataServerMachine;
                        result = OutlookRequestManager.Instance.GetIsSSOLoginEnabled();
                    }
                    catch (Exception e)
                    {
                        AddinExceptionHandler.HandleException(e, Guid.Empty, functionName);
                        errorMessage = e.Message;
                        result = false;
                    }
                }
            }
            //if server adress is not resolved then current object's class will make request to specified data server
            else if (!string.IsNullOrEmpty(dataServerMachine))
            {
                try
                {
                    OutlookRequestManager.Instance.ServerAddress = dataServerMachine;
                    result = OutlookRequestManager.Instance.GetIsSSOLoginEnabled();
                }
                catch (Exception e)
                {
                    AddinExceptionHandler.HandleException(e, Guid.Empty, functionName);
                    errorMessage = e.Message;
                    result = false;
                }
            }

            return result;
        }
        #endregion Sso Controls

        #region BuildRequest

        /// <summary>
        /// Builds the base request object. This sets all the key fields on a request object per the
        /// Torlaro request/response argument.  If needed, there's another method for modifying the
        /// request object instead of having it returned from this method.
        /// </summary>
        protected CBRequest BuildRequest(RequestType requestType, RequestMethodId requestMethodId, int requestParmCount)
        {
            CBRequest cbRequest = null;
            BuildRequest(ref cbRequest, requestType, requestMethodId, requestParmCount);
            return cbRequest;
        }

        /// <summary>
        /// Modifies the request sent by ref so that it keys off the proper variables in class to construct the
        /// request object to be passed back.
        /// </summary>
        protected void BuildRequest(ref CBRequest cbRequest, RequestType requestType, RequestMethodId requestMethodId, int requestParmCount)
        {
            // Login requests may be built before a session exists. Every other type needs
            // LoggedIn.
            switch (requestType)
            {
                case RequestType.Login:
                case RequestType.LoginLogoff:
                    break;
                default:
                    if (!LoggedIn)
                        throw new NotLoggedInException();
                    break;
            }

            if (null == this.cbTransport)
                throw new System.Exception("Invalid API instance.");

            // Only RequestType.Login is exempt from the session check. LoginLogoff still needs a
            // non-empty sessionId even though it passes the LoggedIn check above.
            if (requestType != RequestType.Login && System.Guid.Empty == this.sessionId)
                throw new System.Exception("User not logged in.");

            // Build the CBRequest and set the parms
            cbRequest = new CBRequest(requestType, requestMethodId, requestParmCount);
            if (null == cbRequest)
                throw new System.Exception("Unable to generate a request for the server.");

            // Every request carries the current session id. For a login request that id may be
            // empty.
            cbRequest.SessionId = this.sessionId;
        }

        #endregion BuildRequest

		#region MesaServer RequestMethods

		/// <summary>
		/// Deletes the parent (if there's no child) then deletes the child.  
		/// </summary>
		public string MesaObjectDeleteIfUnrelated(System.Guid parentObjectId, System.Guid objectId)
		{
			String errorMessage = String.Empty;

			try
			{
				CBRequest req = null;
				CBResponse response = null;

				BuildRequest(ref req, RequestType.Change, RequestMethodId.MesaObjectDeleteIfUnrelated, 2);

				req.SetRequestParam(0, parentObjectId);
				req.SetRequestParam(1, objectId);

				this.Request(req, out response);
			}
			catch (System.Exception e)
			{
                string functionName = string.Format("{0} {1}", "MesaApi", "MesaObjectDeleteIfUnrelated");
                AddinExceptionHandler.HandleException(e, Guid.Empty, functionName);
				errorMessage = e.Message;
			}
			return errorMessage;
		}



		/// <summary>
		/// Deletes records in the specified entity table given a string of IDs. Non-Associated
		/// only (throws an error if association exists).
		/// </summary>
		public string EntityDeleteRows(int objectType, string objectIdentifiers)
		{
			String errorMessage = String.Empty;

			try
			{
				CBRequest req = null;
				CBResponse response = null;

				BuildRequest(ref req, RequestType.Change, RequestMethodId.EntityDeleteRows, 2);

				req.SetRequestParam(0, objectType);
				req.SetRequestParam(1, objectIdentifiers);

				this.Request(req, out response);
			}
			catch (System.Exception e)
			{
                string functionName = string.Format("{0} {1}", "MesaApi", "EntityDeleteRows");
                AddinExceptionHandler.HandleException(e, Guid.Empty, functionName);
				errorMessage = e.Message;
			}

			return errorMessage;
		}

		#endregion MesaServer RequestMethods




		#region UpdatePanel

		private void ConvertObjectDates(ref MesaUtilities.MesaObject mesaObj, bool local)
		{
			// Dates are converted only when the object has an "items" table with rows and its 2 columns,
			// as checked by DSHasTableAndRowCount.
			if (mesaObj != null && MesaUtilities.MesaUtilsBase.DSHasTableAndRowCount(mesaObj.DSMesaObject, "items", 2))
			{
				System.Data.DataRow dataRow = null;
				int itemType = 0;
				System.DateTime itemDate = System.DateTime.MinValue;

				DataTable dataTable = mesaObj.DSMesaObject.Tables["items"];
				for (int i = 0; i < dataTable.Rows.Count; i++)
				{
					dataRow = dataTable.Rows[i];
					// In each item row, column 0 holds the item type and column 1 holds the value.
					itemType = MesaUtilities.MesaUtilsBase.ParseInteger(dataRow[0], 0);

					if (Schema.ItemCtsTypeGet(mesaObj.ObjectType, itemType) == typeof(System.DateTime))
					{
						itemDate = MesaUtilities.MesaUtilsBase.ParseDate(dataRow[1]);
						// A MinValue result means the value did not parse as a date, or was empty,
						// and it is left unchanged.
						if (itemDate != System.DateTime.MinValue)
						{
							if (_requestManager.IsDateWithTime(mesaObj.ObjectType, itemType))
							{
								// set to local/UTC time
								if (local)
								{
									dataRow[1] = (object)itemDate.ToLocalTime();
								}
								else
								{
									dataRow[1] = (object)itemDate.ToUniversalTime();
								}
							}
							else
							{
								// set time to zero for whole date values
								dataRow[1] = (object)itemDate.Date;
							}
						}
					}
				}
			}
		}

		#endregion UpdatePanel


		#region Permissions/Security

		/// <summary>
		/// Returns true/false if the user has rights to do the specified action.  The permission
		///		parameter used for the check is one of the UserPermissions values.
		/// </summary>
		public bool HasSecurityRights(MesaUtilities.UserPermissions permission)
		{
			// A system admin is always allowed. Otherwise the server permission is asked, and only
			// while logged in.
			bool isAllowed = this.IsUserSysAdmin();
			if (!isAllowed && this.LoggedIn)
			{
                isAllowed = _requestManager.HasPermissions(permission);
			}

			return isAllowed;
		}

		#endregion Permissions/Security


		#region Users/Roles

		/// <summary>
		/// Gets the roles on the server based on type (user vs. email/alert).  Inactive roles can be
		/// included (true) or not (false).  Will return all roles regardless of name.  This version
		/// returns the entire dataset of role name and guid and any extended role information (enabled,
		/// description).
		/// </summary>
		/// <param name="findInactive">Returns all roles and their status</param>
		public DataSet UsersGetRoles(int type, bool findInactive)
		{
            return UsersGetRoles(type, string.Empty, findInactive, true);
		}

        public DataTable UsersGetRoles(int type, string nameSearchString, bool findInactive)
        {
            DataTable dtRoles = null;
            DataSet dsRoles = UsersGetRoles(type, nameSearchString, findInactive, false);
            if (dsRoles != null && dsRoles.Tables.Count > 0)
            {
                dtRoles = dsRoles.Tables[0];
            }

            return dtRoles;
        }

        private DataSet UsersGetRoles(int type, string nameSearchString, bool findInactive, bool getFullRoleDetails)
        {
            return _requestManager.UsersGetRoles(type, nameSearchString, findInactive, getFullRoleDetails);
		}

        /// <summary>
        /// Gets the name and other key for the user whose id is given. This will only be performed
        /// if logged in.
        /// </summary>
        public bool GetUserInfoWithUserId(Guid mesaUserId, ref string userName, ref string otherKey)
        {
            if (!this.LoggedIn)
                return false;

            User user = UserObjects.GetUserInfoWithUserId(mesaUserId);
            if (user != null)
            {
                otherKey = user.OtherKey;
                userName = user.UserName;
            }

            return (user != null);
        }

        public string GetCurrentLoginName()
        {
            return UserObjects.GetContactFullNameFromUserId(this.currentUserId);
        }

        /// <summary>
        /// Returns the full list of roles.
        /// </summary>
        public RoleList GetRoleList()
        {
            return UserObjects.GetFullRoleList();
        }

		/// <summary>
		/// Gets the default security for a user and an object type. Defaults
		/// to the current logged in user's security.
		/// </summary>
		public DataSet GetDefaultSecurityByType(int objectType)
		{
			return GetDefaultSecurityByType(this.currentUserId, objectType);
		}

		/// <summary>
		/// Gets the default security for a user and an object type.
		/// </summary>
		public DataSet GetDefaultSecurityByType(System.Guid userId, int objectType)
		{
            if (userId == System.Guid.Empty)
                throw new System.Exception("No user was provided to find security settings for.");

			// Reading another user's settings needs the SecuritySetupManage right. Your own
			// settings do not.
			if (!IsLoggedInUser(userId) && !HasSecurityRights(MesaUtilities.UserPermissions.SecuritySetupManage))
                throw new System.Exception("You do not have rights to view other users' security settings.");

			DataSet dsSettings = null;
			CBRequest req = null;
			CBResponse resp = null;

			try
			{
				BuildRequest(ref req, RequestType.Select, RequestMethodId.GetDefaultSecurityByType, 2);
				req.SetRequestParam(0, userId);
				req.SetRequestParam(1, objectType);

				if (this.Request(req, 1, out resp))
				{
					dsSettings = resp.GetRequestParam(0) as DataSet;
				}
			}
			catch (System.Exception e)
			{
                string functionName = string.Format("{0} {1}", "MesaApi", "GetDefaultSecurityByType");
                // Errors are logged and the method returns null.
                AddinExceptionHandler.HandleException(e, true, Guid.Empty, functionName);
			}

			return dsSettings;
		}

		/// <summary>
		/// Client-side check to see if the user's security allows them to edit the security of the given
		/// ownerid.
		/// </summary>
		public bool AllowedToEditSecurity(System.Guid ownerId)
		{
			bool allowed = false;
			if (LoggedIn && ownerId != System.Guid.Empty)
			{
				// Allowed for an admin, for the owner themself, or when UserObjects.IsMember
				// reports true for the owner id.
				if (IsUserAdmin() || IsLoggedInUser(ownerId) || UserObjects.IsMember(ownerId))
					allowed = true;
			}

			return allowed;
		}

		#endregion Users/Roles


        #region Default values

        /// <summary>
        /// Gets the default items/values for a user's object type. Defaults to the current logged in user's
		/// default settings.
        /// </summary>
        public DataTable GetDefaultValues(int objectType, bool allFields)
        {
			return GetDefaultValues(this.currentUserId, objectType, allFields);
        }

		/// <summary>
		/// Gets the default items/values for a user and object type.  Throws an error if wrong parms or if
		/// not logged in, not an admin, and not the current user. If allfields is specified, extra columns are provided
		/// to indicate whether the field is a valid field or standard, ctsdatatype and mgr^user settings.
		/// </summary>
		public DataTable GetDefaultValues(System.Guid userId, int objectType, bool allFields)
		{
			if (objectType <= 0)
				throw new System.ArgumentException("Invalid object type supplied", "objectType");

			if (userId == System.Guid.Empty)
				throw new System.ArgumentException("Invalid user ID supplied", "userId");

			if (!IsLoggedInUser(userId) && !HasSecurityRights(MesaUtilities.UserPermissions.SecuritySetupManage))
                throw new MesaUtilities.SecurityException("You do not have rights to view other users' default values.");

			try
			{
                DataTable dtDefaults = null;
                DataSet dsDefaultReturned = _requestManager.GetDefaultValues(userId, objectType, allFields);
                // Tables[0] is read before the null check on the data set. A null result or one
                // with no tables throws here, which the catch turns into a null return.
                DataTable dtValues = dsDefaultReturned.Tables[0];
                if (dtValues != null)
                {
                    dtDefaults = dtValues;
                }
                else if (dsDefaultReturned != null && dsDefaultReturned.Tables.Count > 0)
                {
                    dtDefaults = dsDefaultReturned.Tables[0].Copy();
                }

                if (dtDefaults != null && dtDefaults.Columns.Contains("ctsdatatype"))
                {
                    DataRow dr = null;
                    for (int i = 0; i < dtDefaults.Rows.Count; i++)
                    {
                        dr = dtDefaults.Rows[i];
                        // For a DateTime field, a stored value of 1 is replaced by the current
                        // local time. Every other value is kept as it stands.
                        if (MesaUtilities.MesaUtilsBase.GetType(MesaUtilities.MesaUtilsBase.ParseString((dr["ctsdatatype"]), false)) == typeof(System.DateTime)
                            && MesaUtilities.MesaUtilsBase.ParseInteger((dr["value"]), -1) == 1)
                        {
                            dr["value"] = (object)DateTime.Now;
                        }
                    }
                }

                return dtDefaults;
            }
            catch (System.Exception e)
            {
                string functionName = string.Format("{0} {1}", "MesaApi", "GetDefaultValues");
                AddinExceptionHandler.HandleException(e, true, Guid.Empty, functionName);
            }

			return null;
		}

        /// <summary>
        /// Gets a default value for the current user. This will always be the "bestfit", e.g.
		/// for a mgr to subordinate setting -> the default value would be "user", a default
        /// value for all users would be "system".
        /// </summary>
        public object GetDefaultValue(int objectType, int fieldType)
        {
            return GetDefaultValue(this.currentUserId, objectType, fieldType);
        }

		/// <summary>
		/// Gets a default value for the given user
		/// </summary>
		public object GetDefaultValue(System.Guid userId, int objectType, int fieldType)
		{
			object defaultValue = null;

			DataTable dtDefaultValues = GetDefaultValues(userId, objectType, false);
			if (dtDefaultValues != null && dtDefaultValues.Rows.Count > 0)
			{
				if (dtDefaultValues.Columns.Contains("value") && dtDefaultValues.Columns.Contains("itemtype"))
				{
					System.Data.DataRow drDefaultValue = null;
					for (int i = 0; i < dtDefaultValues.Rows.Count; i++)
					{
						drDefaultValue = dtDefaultValues.Rows[i];
						// When several rows match the field type, the last one wins. When none
						// match, the result is null.
						if (MesaUtilities.MesaUtilsBase.ParseInteger(drDefaultValue["itemtype"], -1) == fieldType)
						{
							defaultValue = (object)drDefaultValue["value"];
						}
					}
				}
			}

			return defaultValue;
		}

        /// <summary>
		/// Sets default defaultvalues setting on the server. Defaults to current user. The changes dataset 
		/// should be in the format as designated by the various DataDictionaryStorageXML*() methods - namely
		/// <dataset><table><item><objecttype><itemtype><value><default> elements.
		/// </summary>
		public void SetDefaultValues(DataSet changes)
		{
			SetDefaultValues(this.currentUserId, changes);
		}

		/// <summary>
		/// Sets default defaultvalues setting on the server for the given user. The changes dataset 
		/// should be in the format as designated by the various DataDictionaryStorageXML*() methods - namely
		/// <dataset><table><item><objecttype><itemtype><value><default> elements.
		/// </summary>
		public void SetDefaultValues(System.Guid userId, DataSet changes)
		{
			if (userId == System.Guid.Empty)
				throw new System.Exception("Invalid user ID supplied");

			if (!IsLoggedInUser(userId) && !HasSecurityRights(MesaUtilities.UserPermissions.SecuritySetupManage))
                throw new System.Exception("You do not have rights to change other users' default values.");

			CBRequest req = null;
			CBResponse resp = null;

			// A null data set or one with no tables sends nothing and gives no error.
			if (changes != null && changes.Tables.Count > 0)
			{
				try
				{
					BuildRequest(ref req, RequestType.Change, RequestMethodId.SetDefaultValues, 2);
					req.SetRequestParam(0, userId);
					req.SetRequestParam(1, changes);

					this.Request(req, out resp);
				}
				catch (System.Exception e)
				{
                    string functionName = string.Format("{0} {1}", "MesaApi", "SetDefaultValues");
                    AddinExceptionHandler.HandleException(e, true, Guid.Empty, functionName);
				}
			}
		}

        #endregion Default values


        #region Registry manipulation

        /// <summary>
        /// Sets a registry key/subkey to the specified value.
        /// </summary>
        public void RegistrySetKeyValue(string key, string subkey, string value)
        {
            this.registry.Set(key, subkey, value);
        }

        /// <summary>
        /// Gets the value of a registry key/subkey.
        /// </summary>
        /// <returns>True if the method parameters were found in the registry, false otherwise (empty string returned).</returns>
        public bool RegistryGetKeyValue(string key, string subkey, ref string value)
        {
            return this.registry.Get(key, subkey, ref value);
        }

        /// <summary>
        /// Gets the value of a registry key/subkey.
        /// </summary>
        /// <returns>The value from the registry if found, empty string otherwise (i.e. if not found).</returns>
        public string RegistryGetKeyValue(string key, string subkey)
        {
            string value = string.Empty;
            registry.Get(key, subkey, ref value);
            return value;
        }

        public string SaveAppRegistry(string csvParams)
        {
            // An empty batch returns at once with an empty string.
            if (csvParams.Length == 0)
                return string.Empty;    // short-circuit here nothing to send

            CBRequest req = null;
            CBResponse resp = null;
            BuildRequest(ref req, RequestType.Set, RequestMethodId.Set_ServerRegistryKeyValue, 1);
            req.SetRequestParam(0, csvParams);
            this.Request(req, out resp);

            return string.Empty;
        }

		/// <summary>
		/// Saves the entire registry at once to the server. Use this to save state of local
		/// registry to server.
		/// </summary>
		public string SaveAppRegistry()
		{
			if (!this.LoggedIn)
				return "User not logged in.";

			string errorMessage = string.Empty;
			try
			{
				// The table is built here with three string columns, key, subkey and value, and
				// then filled from the local registry. The loop below reads it by those column
				// names.
				DataSet ds = new DataSet("AppRegistry");
				DataTable dt = ds.Tables.Add("registry");

				dt.Columns.Add("key", typeof(string));
				dt.Columns.Add("subkey", typeof(string));
				dt.Columns.Add("value", typeof(string));

				this.registry.PopulateTable(ref dt);

                string registryString = string.Empty;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                foreach (DataRow dr in dt.Rows)
                {
                    // Each row becomes "key,subkey,value;". Only the value is passed through
                    // EncodeSpecialChars, so a comma or semicolon in a key or subkey is written as
                    // it stands.
                    registryString = string.Format(
                        "{0},{1},{2};",
                        dr["key"],
                        dr["subkey"],
                        MesaUtilities.ServerRegistry.EncodeSpecialChars((string)dr["value"])
                    );

                    // Flushes the buffer before it would pass 8000 characters, so each batch stays
                    // at or under 8000. With 7990 buffered and a 20 character entry, the 7990 are
                    // sent first and the entry starts the next batch. A single entry longer than
                    // 8000 is still sent whole in its own batch.
                    if (sb.Length + registryString.Length > 8000)
                    {
                        SaveAppRegistry(sb.ToString());
                        sb.Length = 0;
                    }

                    sb.Append(registryString);
                }

                // Sends whatever is left after the loop. When the table has no rows this is an
                // empty string, which the overload returns from at once.
                SaveAppRegistry(sb.ToString());
			}
			catch (System.Exception e)
			{
				errorMessage = string.Format("ERROR:  Unable to properly save the registry.\r\n\r\nReason: {0}", e.Message);
			}

			return errorMessage;
		}

		#endregion Registry manipulation

		#region Miscellaneous Server Request Methods

		/// <summary>
        /// Creates a new placeholder object on the server related to the given object.
        /// </summary>
        public string CreateRelatedEntityPlaceholder(int newObjectType, System.Guid newObjectID, System.Guid relatedTo)
        {
            string error = string.Empty;
            try
            {
                //Check if user has permission to create object of this type
                if (!_requestManager.AllowedToCreate(newObjectType))
                {
                    SchemaObject[] objectlist = _requestManager.GetObjectTypeList(true, newObjectType);
                    error = string.Format("Insufficient rights to create or edit a new {0}.", objectlist[0].SingularName);
                    return error;
                }

                _requestManager.EntityCreatePlaceholder(newObjectType, newObjectID, relatedTo);
            }
            catch (System.Exception e)
            {
                string functionName = string.Format("{0} {1}", "MesaApi", "CreateRelatedEntityPlaceholder");
                AddinExceptionHandler.HandleException(e, true, Guid.Empty, functionName);
                error = e.Message;
            }
            return error;
        }

		/// <summary>
		/// Creates a new object and related it to the given parent. Returns the name and guid pair for the new object
		/// or null if there was an error.
		/// </summary>
        public NameGuidType CreateNewRelated(int newObjectType, string newObjectName, int parentType, System.Guid parentId)
        {
            // An empty parent id or a non-positive type gives null without calling the server.
            // Server errors are thrown as exceptions.
            if (parentId != System.Guid.Empty && newObjectType > 0)
            {
                System.Guid newObjectId = System.Guid.NewGuid();
                string error = MesaObjectInsertUpdateThenRelate(newObjectType, newObjectName, ref newObjectId, parentType, parentId, 0);

                if (!string.IsNullOrEmpty(error))
                    throw new Exception(error);

                return new NameGuidType(newObjectName, newObjectId, newObjectType);
            }
            return null;
        }

        #endregion Miscellaneous Server Request Methods


        #region User types and info

		/// <summary>
		/// Returns all possible fields on the object in the format:
		/// 	outer table:
		/// 		s_objecttype:	objecttype valueid
		/// 		s_itemtypes:	all possible item types (fields) for the objecttype [ myObject->DataDictionary ]
		/// 	nested table:
		/// 		s_itemtype:		itemtype valueid
		/// 		s_itemcts:		itemtype cts datatype
        ///		 	s_issystemreserved:	true if this field is a system reserved column (not allowed to change name.)
		/// </summary>
		public DataTable GetFieldInformation(int objectType)
		{
			return GetFieldInformation(objectType, false);
		}
		/// <summary>
		/// Same as GetFieldInformation(int), except it has the option to not get
		/// any formula codes.
		/// </summary>
		public DataTable GetFieldInformation(int objectType, bool filterOutFormulas)
		{
            DataTable fieldInformation = null;
			
			try
            {
				fieldInformation = _requestManager.GetFieldInformation(objectType, filterOutFormulas);
			}
			catch (System.Exception e)
			{
                string functionName = string.Format("{0} {1}", "MesaApi", "GetFieldInformation");
                AddinExceptionHandler.HandleException(e, true, Guid.Empty, functionName);
			}
            return fieldInformation;
		}

		/// <summary>
		/// Returns the server version
		/// </summary>
		public string GetServerVersion(Mesa.Config.CbServerInfo serverInfo)
		{
			string version = String.Empty;
			CBRequest req = null;
			CBResponse resp = null;

			try
			{
				if (serverInfo != null)
				{
					ConnectToServer(serverInfo);
				}
				// The version is asked with a Login request so that it works before any session
				// exists.
				BuildRequest(ref req, RequestType.Login, RequestMethodId.Common_CBInfo, 0);

				if (Request(req, 1, out resp))
				{
					version = MesaUtilities.MesaUtilsBase.ParseString(resp.GetRequestParam(0), false);
				}
			}
			catch (System.Exception e)
			{
                string functionName = string.Format("{0} {1}", "MesaApi", "GetServerVersion");
                AddinExceptionHandler.HandleException(e, true, Guid.Empty, functionName);
			}

			return version;
		}

		#endregion User types and info



		#region Entity record

		/// <summary>
		/// Call this method to get the empty dataset containing the entity info. This method
		/// returns either a completely blank (and valid) record or an existing record from the
		/// database based on the guid passed in. Returns null if the record could not be retrieved.
		/// </summary>
		public DataSet GetObjectData(Guid objectid, out bool canEdit)
		{
			canEdit = false;
			DataSet dsReturn = null;
			
			try
            {
                dsReturn = _requestManager.GetObjectData(objectid, out canEdit);
			}
			catch (System.Exception e)
			{
                string functionName = string.Format("{0} {1}", "MesaApi", "GetObjectData");
                AddinExceptionHandler.HandleException(e, true, Guid.Empty, functionName);
			}
            return dsReturn;
		}

		/// <summary>
		/// Performance improvement by looking up the object without potentially returning 1000's of entities
		/// </summary>
        public NameGuidType GetNameGuidType(Guid objectid)
		{
            NameGuidType nameGuidPair = NameGuidType.Empty;

			try
			{
                nameGuidPair = _requestManager.GetNameGuidType(objectid);
			}
			catch (System.Exception e)
			{
                string functionName = string.Format("{0} {1}", "MesaApi", "GetNameGuidType");
                AddinExceptionHandler.HandleException(e, true, Guid.Empty, functionName);
			}

            return nameGuidPair;
		}

        /// <summary>
        /// Saves an object on the server.
        /// </summary>
        public void SaveObject(Guid objectId, int objectType, DataSet dsChanges)
        {
            string newName;
            SaveObject(objectId, objectType, dsChanges, out newName);
        }

        /// <summary>
        /// Saves an object on the server and returns its new name, if it changed.
        /// </summary>
        public void SaveObject(Guid objectId, int objectType, DataSet dsChanges, out string newName)
        {
            newName = string.Empty;

            try
            {
                newName = _requestManager.Set_SaveObjectForOutlook(
                    objectId,
                    objectType,
                    dsChanges.DataSetToXmlWithSchema()
                );

                if (!string.IsNullOrEmpty(newName))
                {
                    FireObjectNameChanged(objectId, objectType, newName);
                }
            }
            catch (System.Exception e)
            {
                string functionName = string.Format("{0} {1}", "MesaApi", "SaveObject");
                AddinExceptionHandler.HandleException(e, true, Guid.Empty, functionName);
            }
        }

        public void UpdateEntity(EntityData entityData)
        {
            try
            {
                CBKeyValuePairCollection keyValuePairCollection = new CBKeyValuePairCollection();

                if (entityData.ArrayFieldData.Count > 0)
                {
                    foreach (FieldData data in entityData.ArrayFieldData.ToArray())
                    {
                        // Each field is keyed as "objectType:fieldId". For example, type 5 and
                        // field 12 give "5:12".
                        keyValuePairCollection.Add(entityData.ObjectType.ToString() + ":" + data.FieldID, MesaUtilsBase.ParseString(data.Value, false));
                    }
                }

                _requestManager.UpdateEntity(entityData.ObjectID, entityData.ObjectType, keyValuePairCollection);
            }
            catch (Exception e)
            {
                string functionName = string.Format("{0} {1}", "MesaApi", "UpdateEntity");
                AddinExceptionHandler.HandleException(e, true, Guid.Empty, functionName);
            }
            return;
        }

        /// <summary>
        /// Returns a blank object in the dataset for the given objecttype with the given object id.
        /// </summary>
        public DataSet GetNewBlankObject(System.Guid objectid, int objectType)
        {
            // get blank object and put the new guid in there
            bool candelete;
            // An empty guid asks the server for a blank record. The new id and type are then
            // written into its first row.
            System.Data.DataSet ds = this.GetObjectData(Guid.Empty, out candelete);
            if (ds == null)
                return null;
            ds.Tables[0].Rows[0]["objectid"] = (object)objectid;
            ds.Tables[0].Rows[0]["type"] = (object)objectType;
            // AcceptChanges marks the set id and type as the original values, so they do not count
            // as pending edits.
            ds.AcceptChanges();

            return ds;
        }

        #endregion Entity record

        #region New Email/Alert Server methods

        /// <summary>
        /// Returns a list of linked objects of the given types for the given email addresses.
        /// If you want all linked objects, pass null in for linkedTypes.
        /// </summary>
        public System.Collections.Generic.List<LinkedObject> EmailAddressGetAllLinkedItems(List<string> emailAddresses, List<int> linkedTypes)
        {
            return EmailAddressGetAllLinkedItems(emailAddresses, linkedTypes, false, null);
        }

        /// <summary>
        /// Returns a list of linked objects of the given types for the given email addresses.
        /// If you want all linked objects, pass null in for linkedTypes.
        /// </summary>
        public System.Collections.Generic.List<LinkedObject> EmailAddressGetAllLinkedItems(List<string> emailAddresses, List<int> linkedTypes, bool includeInactive, List<Guid> emailIds)
        {
            LinkedObject[] linkedObjects = _requestManager.EmailAddress_GetAllLinkedItems(emailAddresses, linkedTypes, includeInactive, emailIds);

            List<LinkedObject> result = new List<LinkedObject>();

            // A null server result becomes an empty list, so callers never get null back.
            if (linkedObjects != null)
            {
                result.AddRange(linkedObjects);
            }

            return result;

        }

        public string GetServerRegistryKeyValue(string userid, string key, string subkey)
        {
            return _requestManager.GetServerRegistryValue(key, subkey, userid);
        }

        public List<Guid> GetUserEmailAddresses(bool primaryOnly = false)
        {
            // Ignores primaryOnly and always returns a one-item list holding the id of the
            // logged-in user.
            return new List<Guid> { OutlookRequestManager.Instance.UserData.UserId };
        }

        #endregion

    }
}
