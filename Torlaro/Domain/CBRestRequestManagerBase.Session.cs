/*
 * Holds the signed-in user's session state and performs the login, device verification, password,
 * logout and list filtering calls against the server. UserData, set by the constructor, Login or
 * SetUserDataWithSSOUserProfile, is the shared state: GetRequest reads its session id and SSO
 * access token for every request except those of RequestType.Login, which go out with Guid.Empty
 * and an empty token. Request is virtual and throws here, so a derived class must override it to
 * send anything; every other method depends on it. After a login the culture is refreshed from a
 * server setting, which needs the new UserData to be in place first.
 */
using Models;
using System;
using System.Globalization;
using MesaUtilities;
using LicenseModels = MesaUtilities.LicenseModels;
using System.Collections.Generic;
using RestSharp;

namespace Domain
{
    public partial class CBRestRequestManagerBase : ICBRestRequestManager
    {

        /// <summary>
        /// _applicationKey is the app key for the browser-based Login overload; _applicationVersion
        /// is added to every login request, since each Login overload and WebAdminLogin end in the
        /// full Login.
        /// </summary>
        private string _applicationKey = "WebApp";
        private string _applicationVersion = "1.0";
        /// <summary>
        /// Lazily filled cache behind FeatureFlags; null means not fetched yet.
        /// </summary>
        private FeatureFlagModel[] featureFlags;
        private const string LEGACY_LOGIN_SECRET = "<LEGACY_LOGIN_SECRET>";
        /// <summary>
        /// Cache of the hash of LEGACY_LOGIN_SECRET, filled on first read of
        /// EncryptedLegacyLoginSecret.
        /// </summary>
        private string _encryptedLegacyLoginSecret;

        /// <summary>
        /// Replaced as a whole by Login and SetUserDataWithSSOUserProfile; Logout only clears its
        /// session id and SSO profile. While null, requests carry no session.
        /// </summary>
        public UserData UserData { get; private set; }
        public FeatureFlagModel[] FeatureFlags
        {

            get
            {
                // Once fetched, the array is reused for the life of this instance; nothing here
                // refreshes it.
                if (featureFlags != null)
                {
                    return featureFlags;
                }

                featureFlags = GetFeatureFlags();

                // A null result is stored as an empty array, so it is not fetched again on every
                // read and callers can enumerate without a null check.
                if (featureFlags == null)
                {
                    featureFlags = new FeatureFlagModel[0];
                }

                return featureFlags;
            }
        }

        public void SetUserDataWithSSOUserProfile(SSOUserProfile userProfile)
        {
            UserData = new UserData
            {
                UserId = userProfile.CBUserID,
                UserName = userProfile.UserName,
                DisplayName = userProfile.DisplayName,
                EmailAddress = userProfile.Email,
                SessionId = userProfile.CBSessionID,
                SSOUserProfile = userProfile
            };

            // UserData is assigned above before this call so the registry request carries the
            // profile's session and token. The registry value overwrites the profile's
            // DisplayName; if it is empty, the user's DisplayName field is read instead, so the
            // profile's own display name is discarded either way.
            UserData.DisplayName = GetServerRegistryValue(Mesa.RegistryKeys.UserSettings, Mesa.RegistrySubkeys.DisplayName, userProfile.CBUserID.ToString());

            if (String.IsNullOrEmpty(UserData.DisplayName))
            {
                UserData.DisplayName = MesaUtilsBase.ParseString(GetFieldValue(userProfile.CBUserID, (int)Mesa.ObjectTypes.User, (int)Mesa.StandardFields.User.DisplayName), false);
            }

            // Runs last because it sends a request that must carry the session just stored.
            SetCulture();
        }

        private Guid _sessionId
        {
            get
            {
                // Guid.Empty before any UserData is set, so requests then carry no session.
                if (UserData != null)
                {
                    return UserData.SessionId;
                }

                return Guid.Empty;
            }
        }

        private string AuthToken
        {
            get
            {
                // Empty after a password Login, because Login builds UserData without an
                // SSOUserProfile.
                if (UserData != null && UserData.SSOUserProfile != null)
                {
                    return UserData.SSOUserProfile.AccessToken;
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Returns the legacy login secret that follows the SHA1 encryption protocol
        /// </summary>
        public string EncryptedLegacyLoginSecret
        {
            get
            {
                // Hashed once and cached; recomputed only while the cached string is null or
                // empty.
                if (String.IsNullOrEmpty(_encryptedLegacyLoginSecret))
                {
                    _encryptedLegacyLoginSecret = MesaUtilsBase.EncryptSHA1(LEGACY_LOGIN_SECRET);
                }

                return _encryptedLegacyLoginSecret;
            }
        }

        public CBRestRequestManagerBase(UserData userData)
        {
            // userData may be null; requests then go out with an empty session and token until a
            // login sets UserData.
            UserData = userData;
        }

        public virtual CBAPIResponse Request(CBAPIRequest request)
        {
            // Every request in this class funnels here, so using the base class without an
            // override throws on the first call.
            throw new NotImplementedException("Request method must be overriden in the derived class.");
        }

        private CBAPIResponse Request(string methodName, params object[] parameters)
        {
            return Request(methodName, RequestType.Get, parameters);
        }

        private CBAPIResponse Request(string methodName, RequestType requestType, params object[] parameters)
        {
            // Adds each parameter in array order, sends, runs HandleResponse and returns the
            // response for the caller to read by index.
            CBAPIRequest request = GetRequest(methodName, requestType);
            foreach (object param in parameters)
            {
                request.Add(param);
            }

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            return response;
        }

        protected CBAPIRequest GetRequest(string methodName)
        {
            return GetRequest(new RequestMethod(methodName, RequestType.Get));
        }

        protected CBAPIRequest GetRequest(string methodName, RequestType requestType)
        {
            return GetRequest(new RequestMethod(methodName, requestType));
        }

        protected CBAPIRequest GetRequest(RequestMethod method)
        {
            // Returns null for a null method. For RequestType.Login no session id or token is
            // attached even when UserData holds a session.
            if (method != null)
            {
                Guid sessionId = Guid.Empty;
                string authToken = String.Empty;
                if (method.RequestType != RequestType.Login)
                {
                    sessionId = _sessionId;
                    authToken = AuthToken;
                }

                return new CBAPIRequest(sessionId, method, authToken);
            }
            return null;
        }


        public Guid Login(string userName, string password, string appKey, string appLabel, out Guid userId)
        {
            // Sends no device id and no auth key; the caller supplies both the app key and the
            // label.
            string authKey = String.Empty;
            return Login(userName, password, Guid.Empty, appKey, appLabel, out userId, authKey);
        }


        public Guid Login(string userName, string password, string browser, bool isMobile, out Guid userId)
        {
            // Same as the device overload with Guid.Empty as the device id.
            return Login(userName, password, Guid.Empty, browser, isMobile, out userId);
        }

        public Guid Login(string userName, string password, Guid userDeviceId, string browser, bool isMobile, out Guid userId, Guid identityId = new Guid())
        {
            // The app key is always _applicationKey here and the auth key is empty.
            string appLabel = GetApplicationNameForLogin(browser, isMobile);
            return Login(userName, password, userDeviceId, _applicationKey, appLabel, out userId, "", identityId);
        }

        public Guid WebAdminLogin(string userName, string password, string appKey, string appLabel, out Guid userId)
        {
            // Same as the first Login overload except that the hashed legacy secret goes as the
            // auth key.
            string authKey = EncryptedLegacyLoginSecret;
            return Login(userName, password, Guid.Empty, appKey, appLabel, out userId, authKey);
        }

        public Guid Login(string userName, string password, Guid userDeviceId, string appKey, string appLabel, out Guid userId, string authKey = "", Guid identityId = new Guid())
        {
            string encryptedPassword = String.Empty;
            // Only non-empty passwords are hashed; a null or empty password is sent as an empty
            // string.
            if (!String.IsNullOrEmpty(password))
            {
                encryptedPassword = MesaUtilsBase.EncryptSHA1(password);
            }

            // RequestType.Login makes GetRequest send Guid.Empty and no token, so a session from a
            // previous user is not attached.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Crm_Login", RequestType = RequestType.Login });
            // The order of these eight Add calls is the order the request carries them; a default
            // identityId is Guid.Empty.
            request.Add(userName);
            request.Add(encryptedPassword);
            request.Add(appKey);
            request.Add(appLabel);
            request.Add(_applicationVersion);
            request.Add(userDeviceId);
            request.Add(authKey);
            request.Add(identityId);

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // fill in all of the return values
            object tmp = response[0];
            // Response positions: 0 session id, 1 user id, 2 display name, 3 email.
            Guid sessionId = MesaUtilsBase.ParseGuid(tmp);
            tmp = response[1];
            userId = MesaUtilsBase.ParseGuid(tmp);
            tmp = response[2];
            string displayName = MesaUtilsBase.ParseString(tmp, false);
            tmp = response[3];
            string email = MesaUtilsBase.ParseString(tmp, false);

            // store them
            UserData = new UserData()
            {
                SessionId = sessionId,
                UserId = userId,
                UserName = userName,
                DisplayName = displayName,
                EmailAddress = email
            };

            // UserData above is rebuilt with no SSOUserProfile, so AuthToken is empty afterwards;
            // SetCulture must follow that assignment because its server request uses the new
            // session id.
            SetCulture();

            return sessionId;
        }

        /// <summary>
        /// Builds the label sent at login: browser "abc" with isMobile true gives the base label
        /// plus " - abc (mobile)", without isMobile just " - abc"; a null or empty browser gives
        /// the base label and ignores isMobile.
        /// </summary>
        private string GetApplicationNameForLogin(string browser, bool isMobile = false)
        {
            string appLabel = String.Empty;
            if (!String.IsNullOrEmpty(browser))
            {
                if(isMobile)
                {
                    appLabel = String.Format("Torlaro for Web - {0} (mobile)", browser);
                }
                else
                {
                    appLabel = String.Format("Torlaro for Web - {0}", browser); 
                }
                
            }
            else
            {
                appLabel = "Torlaro for Web";
            }

            return appLabel;
        }

        public void SetCulture()
        {
            // Falls back to en-US when the setting is empty; new CultureInfo throws
            // CultureNotFoundException for an unknown name. DefaultThreadCurrentCulture is
            // application-domain-wide, so this sets the default for every thread that has not set
            // its own culture, across all instances.
            string culture = GetServerSetting("Culture_DefaultCulture");

            if (string.IsNullOrEmpty(culture))
            {
                culture = "en-US";
            }

            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(culture);
        }

        public string GetAuthenticationKey(out string errorMessage)
        {
            return GetAuthenticationKey(string.Empty, out errorMessage);
        }

        public string GetAuthenticationKey(string cbServerName, out string errorMessage)
        {
            // Overwritten below from response position 1; position 0 holds the key.
            errorMessage = string.Empty;

            // Login type, so it is sent without a session and works before anyone signs in.
            CBAPIRequest request = GetRequest("Crm_GetAuthenticationKey", RequestType.Login);
            request.Add(cbServerName);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            string authKey = MesaUtilsBase.ParseString(response[0], false);
            errorMessage = MesaUtilsBase.ParseString(response[1], false)

            ;
            return authKey;
        }

        public bool GetIsSSOLoginEnabled()
        {
            CBAPIRequest request = GetRequest("Crm_GetIsSSOLoginEnabled", RequestType.Login);

            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0], true);
        }

        public string GetSiteSubdomain()
        {
            Uri webSiteUri = new Uri(GetServerSetting("WebBaseUrl"));

            if (!string.IsNullOrEmpty(webSiteUri.DnsSafeHost))
            {
                string[] hostParts = webSiteUri.DnsSafeHost.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                if (hostParts.Length > 0)
                {
                    return hostParts[0];
                }
            }
            else if (!string.IsNullOrEmpty(webSiteUri.Host))
            {
                string[] hostParts = webSiteUri.Host.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                if (hostParts.Length > 0)
                {
                    return hostParts[0];
                }
            }

            // Reached when the URI has no host, such as a file URI.
            return string.Empty;
        }

        public void AdminSetRegistryKeyValueByUser(string userid, Mesa.RegistryKeys key, Mesa.RegistrySubkeys subkey, string data)
        {
            // Enum keys and subkeys are sent by member name via ToString, so renaming an enum
            // member changes the key written on the server.
            AdminSetRegistryKeyValueByUser(userid, key.ToString(), subkey.ToString(), data);
        }

        public void AdminSetRegistryKeyValueByUser(string userid, Mesa.RegistryKeys key, string subkey, string data)
        {
            AdminSetRegistryKeyValueByUser(userid, key.ToString(), subkey, data);
        }

        public void AdminSetRegistryKeyValueByUser(string userid, string key, string subkey, string data)
        {
            // Sent as RequestType.Login, so no session or token is attached even when an admin is
            // signed in.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Login_SetRegistryKeyValueByUser", RequestType = RequestType.Login });
            request.Add(userid);
            request.Add(key);
            request.Add(subkey);
            request.Add(data);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public LicenseModels.DeviceVerificationResults VerifyDevice(Guid userDeviceId, string verificationCode, bool rememberDevice)
        {
            // Each public overload passes null for the input it does not take; the private method
            // adds both positions, so the request always has four parameters.
            return VerifyDevice(userDeviceId, verificationCode, null, rememberDevice);
        }

        public LicenseModels.DeviceVerificationResults VerifyDevice(Guid userDeviceId, CBKeyValuePairCollection userSettings, bool rememberDevice)
        {
            return VerifyDevice(userDeviceId, null, userSettings, rememberDevice);
        }

        private LicenseModels.DeviceVerificationResults VerifyDevice(Guid userDeviceId, string verificationCode, CBKeyValuePairCollection userSettings, bool rememberDevice)
        {
            CBAPIRequest request = GetRequest("Crm_VerifyDevice", RequestType.Login);
            request.Add(userDeviceId);
            request.Add(verificationCode);
            request.Add(userSettings);
            request.Add(rememberDevice);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseEnumerator<LicenseModels.DeviceVerificationResults>(response[0]);
        }

        public void SendDeviceVerificationCode(Guid userDeviceId, LicenseModels.DeviceVerificationMethodTypes deviceVerificationMethodType)
        {
            CBAPIRequest request = GetRequest("Crm_SendDeviceVerificationCode", RequestType.Login);
            request.Add(userDeviceId);
            request.Add(deviceVerificationMethodType);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public LicenseModels.DeviceVerificationMethod[] GetDeviceVerificationMethods(Guid userDeviceId)
        {
            CBAPIRequest request = GetRequest("Crm_GetDeviceVerificationMethods", RequestType.Login);
            request.Add(userDeviceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<LicenseModels.DeviceVerificationMethod>(0);
        }

        public bool NotChangedPass(Guid userId)
        {
            CBAPIRequest request = GetRequest("Crm_NotChangedPassword", RequestType.Login);
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseBoolean(response[0]);
        }

        public void HasUpdatedPassword(Guid userId)
        {
            CBAPIRequest request = GetRequest("Crm_HasUpdatedPassword", RequestType.Login);
            request.Add(userId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);
        }

        public bool VerifyInitialPass(Guid userId, string pass)
        {
            CBAPIRequest request = GetRequest("Crm_VerifyInitialPass", RequestType.Login);
            // Same hashing rule as Login: an empty or null password stays an empty string.
            string encryptedPassword = String.Empty;
            if (!String.IsNullOrEmpty(pass))
            {
                encryptedPassword = MesaUtilsBase.EncryptSHA1(pass);
            }
            request.Add(userId);
            request.Add(encryptedPassword);


            CBAPIResponse response = Request(request);
            HandleResponse(response);
            return MesaUtilsBase.ParseBoolean(response[0]);

        }

        public CBKeyValuePair[] GetFirstTimeLoginSettings(Guid userDeviceId)
        {
            CBAPIRequest request = GetRequest("Crm_GetFirstTimeLoginSettings", RequestType.Login);
            request.Add(userDeviceId);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return response.GetArray<CBKeyValuePair>(0);
        }


        public void Logout()
        {
            // Does nothing without a session, which also covers a null UserData. The response is
            // not passed to HandleResponse; the local session and SSO profile are cleared only
            // after Request returns, so if it throws they stay set, and a second Logout sends
            // nothing.
            if (_sessionId != Guid.Empty)
            {
                CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Logout_Logout", RequestType = RequestType.Logout });
                Request(request);

                UserData.SessionId = Guid.Empty;
                UserData.SSOUserProfile = null;
            }
        }

        public void Admin_LogoutAllUsers()
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Admin_LogoutAllUsers", RequestType = RequestType.Admin });
            // The response is neither checked nor read.
            Request(request);
        }

        public string GetLoggedInUserConnectionString()
        {
            CBAPIRequest request = GetRequest("Get_GetLoggedInUserConnectionString");
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            return MesaUtilsBase.ParseString(response.Get(0), false);
        }

        public FilterResult FilterItemList(int objectType, int fieldToSearch, string searchValue, int offset = 0)
        {
            // Builds a one-condition stored query: field fieldToSearch of objectType must equal
            // searchValue, matched as a LookupNumber field with a single-step chain on the same
            // object type.
            var sq = new StoredQuery()
            {
                ObjectType = objectType,
                Conditions = new System.Collections.Generic.List<SearchCondition>()
                {
                    new SearchCondition()
                    {
                        Operator = SearchOperatorType.Equals,
                        SearchValue = searchValue,
                        Field = new SearchField() {
                            FieldType = FieldType.LookupNumber,
                            ObjectType = objectType,
                            ItemType = fieldToSearch,
                            Chain = new System.Collections.Generic.List<SearchChainItem>() {
                                new SearchChainItem()
                                {
                                    ObjectType = objectType,
                                    LookupFieldType = fieldToSearch
                                }
                            }
                        }
                    }
                }
            };

            var response = RunStoredQueryByQuery(sq, offset);
            var result = new FilterResult();
            // The results id and row count are copied only when at least one row was found;
            // otherwise the default FilterResult is returned.
            if(response != null && response.resultsCount > 0)
            {
                result.ResultsId = response.resultSetId;
                result.RowCount = response.resultsCount;
            }
            return result;
        }

        public FilterResult FilterItemList(int objectType)
        {
            // The shorthand overloads pass -1 for unused ids and Guid.Empty for no parent;
            // FilterItemList(objectType, customViewId) and FilterItemList(objectType, subType,
            // parentId) set different ints, so check which overload an int argument binds to.
            return FilterItemList(objectType, -1, -1, Guid.Empty, -1, -1, null,
                -1, "", false, 0, null, SortDirection.ASC);
        }

        public FilterResult FilterItemList(int objectType, int customViewId)
        {
            return FilterItemList(objectType, customViewId, -1, Guid.Empty, -1, -1, null,
                -1, "", false, 0, null, SortDirection.ASC);
        }

        public FilterResult FilterItemList(int objectType, int subType, Guid parentId)
        {
            // subType goes into the fifth position of the full overload while customViewId stays
            // -1.
            return FilterItemList(objectType, -1, -1, parentId, subType, -1, null,
                -1, "", false, 0, null, SortDirection.ASC); 
        }

        public FilterResult FilterItemList(int objectType, Guid parentId)
        {
            return FilterItemList(objectType, -1, -1, parentId, -1, -1, null,
                -1, "", false, 0, null, SortDirection.ASC);
        }

        public FilterResult FilterItemList(int objectType, int customViewId, int gridId, Guid parentId,
                                            int subType = -1, int activeStatus = -1, bool? fromLinked = null, int queryId = -1,
                                            string searchQuery = "", bool limitResults = false, int offset = 0, string sortFieldId = null, SortDirection sortDirection = SortDirection.ASC)
        {
            // Only MethodName is set, so RequestType keeps whatever value the RequestMethod
            // initializer leaves.
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Crm2_FilterItemList" });
            request.Add(objectType);
            request.Add(customViewId);
            // The added order differs from the signature: parentId before gridId, then a constant
            // true, and subType after fromLinked; keep this order when editing.
            request.Add(parentId);
            request.Add(gridId);
            request.Add(true);
            request.Add(activeStatus);
            request.Add(fromLinked);
            request.Add(subType);
            request.Add(queryId);
            request.Add(searchQuery);
            request.Add(limitResults);
            request.Add(offset);
            request.Add(sortFieldId);
            request.Add(sortDirection);

            CBAPIResponse response = Request(request);
            HandleResponse(response);
            // Position 0 is the result-set id and position 1 the row count, parsed with -1 as
            // ParseInteger's second argument.
            FilterResult result = new FilterResult() { ResultsId = MesaUtilsBase.ParseGuid(response[0]), RowCount = MesaUtilsBase.ParseInteger(response[1], -1) };

            // WasLimited is read only when the response has a third entry; otherwise it keeps its
            // default.
            if (response.Count > 2)
            {
                result.WasLimited = MesaUtilsBase.ParseBoolean(response[2]);
            }

            return result;
        }

        public void SortItemList(ref Guid resultsId, int objectType, string sortFieldId, SortDirection sortDirection, bool skipActivityFormat = false)
        {
            CBAPIRequest request = GetRequest(new RequestMethod() { MethodName = "Crm_ReportingSortResults", RequestType = RequestType.Set });
            request.Add(resultsId);
            request.Add(objectType);
            request.Add(sortFieldId);
            request.Add(sortDirection);
            request.Add(skipActivityFormat);
            CBAPIResponse response = Request(request);
            HandleResponse(response);

            // The ref parameter is replaced with the id at response position 0, so callers must
            // keep using the returned id.
            resultsId = MesaUtilsBase.ParseGuid(response[0]);
        }
        



    }
}
