/*
 * Turns a CBRequest into a call on one TorlaroServerData handler and reports the outcome in a
 * CBResponse. Request looks up the caller's session for every type except Login. It refuses every
 * type other than Login, Logout, Admin and Get for read-only users, and makes sure the shared
 * MesaSchema is loaded. It then hands off to a BasicWork_ method chosen by RequestType, which
 * switches on RequestMethodId and reports whether a case matched. When none matched, Request
 * writes error 102 into the response. The one TorlaroServerData built in the constructor serves
 * all these paths, and SetServerState drives its Run, Stop and Pause.
 */
using System;
using System.Diagnostics;
using System.Web;
using System.Data;
using MesaUtilities;
using MesaUtilitiesBase;
using Torlaro.RequestResponseParameters;
using Mesa;

namespace Torlaro
{
    /// <summary>
    /// Routes each incoming request to the handler on TorlaroServerData that matches its
    /// RequestType and RequestMethodId, after checking the session and read-only rights.
    /// </summary>
    class TorlaroServerTranslator
    {
        #region Fields

        /// <summary>
        /// Built once in the constructor, and every handler call in the switches below goes through
        /// this one instance. Request returns at once without touching the response when it is
        /// null, while LoggedInUserBySessionId throws instead, so the two entry points behave
        /// differently on that case.
        /// </summary>
        private TorlaroServerData torlaroServerData;

        /// <summary>
        /// Static, so it is shared by every TorlaroServerTranslator in the process rather than held
        /// per instance. This matches MesaSchema.Instance, which is reached through a static
        /// accessor, so two translators cannot both be inside the schema-loading block at the same
        /// moment. Its only use is the double-checked block in Request.
        /// </summary>
        private static object localSchemaLock = new object();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// isLocal is passed straight to TorlaroServerData.
        /// </summary>
        public TorlaroServerTranslator(bool isLocal)
        {
            // Create server side client using default port for MESA object.
            torlaroServerData = new TorlaroServerData(isLocal);
        }

        #endregion Constructors

        #region Methods

        // Public Methods

        public bool Ping()
        {
            // Returns true without touching torlaroServerData, the session store or the schema. A
            // true answer only shows that the translator object could be reached and called, not
            // that the server data behind it is working.
            return true;
        }

        /// <summary>
        /// Dispatches a request to the handler for its request type.
        /// </summary>
        /// <param name="cbRequest"></param>
        /// <param name="cbResponse"></param>
        /// <returns></returns>
        public bool Request(CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Request never sets this to false, so every normal return yields true, including the
            // early exits for a null request and for a read-only refusal. Callers must read
            // cbResponse.ErrorCode (101 or 102 in this method) rather than the return value to
            // learn whether the work was done.
            bool retVal = true;

            try
            {
                // A null server data object or a null request ends the call at once with true and
                // no error written. cbResponse is not created or changed on this path, so a caller
                // that passed null for the response still holds null afterwards.
                if (torlaroServerData == null || cbRequest == null)
                {
                    return retVal;
                }

                // Because cbResponse is a ref parameter, the new object replaces the caller's
                // null, and the caller sees the error codes and handler output written below. An
                // existing response object is reused as it is, so values the caller already put in
                // it stay unless a handler or the 101/102 branches overwrite them.
                if (cbResponse == null)
                {
                    cbResponse = new CBResponse();
                }

                // Stays null only for Login requests, which have no session yet. For every other
                // type the lookup below either returns a user or throws, so any BasicWork_ method
                // other than BasicWork_Login receives a non-null user.
                LoggedInUser loggedInUser = null;

                if (cbRequest.RequestType != RequestType.Login)
                {
                    // This runs before the read-only gate and the schema check, so a session that
                    // IsValidSession does not recognise raises NotLoggedInException here, skips
                    // everything that follows and lands in the catch at the end of this method.
                    // The one-argument overload passes isLogin as false, so the sampled
                    // ValidateLicensedUsers check can fire on any non-login request, Logout
                    // included.
                    loggedInUser = LoggedInUserBySessionId(cbRequest.SessionId);
                }
                // Read-only gate. Login, Logout, Admin and Get pass whatever the user's rights; of
                // the types dispatched below, Set and Run are refused when the user's ReadOnly is
                // true. A read-only user sending RequestType.Set with ChangePassword gets 101 and
                // no handler runs. The same user sending RequestType.Admin with
                // AdminLogoutAllUsers passes this test. Which switch a method id sits in therefore
                // decides whether read-only users can call it.
                if ((cbRequest.RequestType != RequestType.Login)
                    && (cbRequest.RequestType != RequestType.Logout)
                    && (cbRequest.RequestType != RequestType.Admin)
                    && (cbRequest.RequestType != RequestType.Get)
                    && (loggedInUser != null && loggedInUser.ReadOnly == true))
                {
                    // Error 101 is written and the method returns before the schema check, so a
                    // refused request never triggers InitLocalSchema and never reaches a handler
                    // or the 102 branch.
                    cbResponse.ErrorCode = 101;
                    cbResponse.ErrorText = "User has read-only permission.";
                    return retVal;
                }

                // Double-checked load of the shared schema. The unlocked test lets later requests
                // skip the lock, and the second test inside the lock lets a thread that waited on
                // the lock skip the load if another thread meanwhile left DSMesaSystem set.
                // Without the inner test, two simultaneous first requests could both call
                // InitLocalSchema. This runs for every request type that gets this far, so the
                // first Login of the process may pay for the load.
                if (MesaSchema.Instance.DSMesaSystem == null)
                {
                    // Held only around the load itself; the handler calls below run outside it, so
                    // once the schema is in place concurrent requests are not serialised by this
                    // lock.
                    lock (localSchemaLock)
                    {
                        if (MesaSchema.Instance.DSMesaSystem == null)
                        {
                            // Called on torlaroServerData, but the guard reads
                            // MesaSchema.Instance.DSMesaSystem, so repeat calls stop only if
                            // DSMesaSystem is non-null once this returns. If it comes back still
                            // null, every later request enters the lock and calls this again.
                            torlaroServerData.InitLocalSchema();
                        }
                    }
                }

                // Stays false unless one of the BasicWork_ branches below runs and reports a
                // matched method id. A RequestType outside the six tested here matches no branch,
                // so it also ends with error 102 rather than an exception.
                bool requestIsValid = false;

                DateTime start = DateTime.Now;

                // Login
                if (cbRequest.RequestType == RequestType.Login)
                {
                    // Login is the only branch that gets no LoggedInUser, because none has been
                    // looked up; the login handlers must work from the request alone.
                    requestIsValid = this.BasicWork_Login(cbRequest, ref cbResponse);
                }
                // Logout
                else if (cbRequest.RequestType == RequestType.Logout)
                {
                    // Logout receives the user found by the session lookup above. A Logout with an
                    // unrecognised session has therefore already thrown NotLoggedInException
                    // before reaching here and never calls Logout_Logout.
                    requestIsValid = this.BasicWork_Logout(loggedInUser, cbRequest, ref cbResponse);
                }
                // Run
                else if (cbRequest.RequestType == RequestType.Run)
                {
                    // Run and Set (the branch after Get) are the dispatched types held back for
                    // read-only users by the gate above. These two BasicWork_ methods therefore
                    // only see users whose ReadOnly is not true.
                    requestIsValid = this.BasicWork_Run(loggedInUser, cbRequest, ref cbResponse);
                }
                // Get
                else if (cbRequest.RequestType == RequestType.Get)
                {
                    // Get requests pass the read-only gate, so every method id routed by
                    // BasicWork_Get is open to read-only users. Moving a method id between the Get
                    // and Set switches changes who may call it.
                    requestIsValid = this.BasicWork_Get(loggedInUser, cbRequest, ref cbResponse);
                }
                // Set
                else if (cbRequest.RequestType == RequestType.Set)
                {
                    requestIsValid = this.BasicWork_Set(loggedInUser, cbRequest, ref cbResponse);
                }
                // Admin
                else if (cbRequest.RequestType == RequestType.Admin)
                {
                    // Admin requests also pass the read-only gate, so the Admin cases, including
                    // AdminLogoutUser, AdminLogoutAllUsers and AdminSetServerState, are reached by
                    // any user whose session is valid. This method performs no further rights test
                    // before dispatching them.
                    requestIsValid = this.BasicWork_Admin(loggedInUser, cbRequest, ref cbResponse);
                }

                DateTime end = DateTime.Now;
                end.Subtract(start);

                // A false flag covers three cases. The first is a RequestType with no branch. The
                // second is a method id missing from the chosen switch; for example,
                // RequestType.Get with AdminLogoutUser falls to BasicWork_Get's default. The third
                // is a handler that threw, if the exception does not leave its BasicWork_ method's
                // catch. Any output a handler already wrote into cbResponse stays beside the 102
                // error.
                if (requestIsValid != true)
                {
                    cbResponse.ErrorCode = 102;
                    // The message names only the RequestMethodId. For example, a Get request
                    // carrying AdminLogoutUser yields "Server request method, 'AdminLogoutUser',
                    // is not supported yet!" even though that id is handled under Admin, so the
                    // text does not show that the RequestType was the mismatch.
                    cbResponse.ErrorText = string.Format("Server request method, '{0}', is not supported yet!",
                                                          cbRequest.RequestMethodId.ToString());
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown by the handler (the trace line after it is not
                // reached); TorlaroServer.Request answers with its error code.
                CustomExceptionHandler.HandleException(ex, true);
                Trace.WriteLine(DateTime.Now.ToLongTimeString() + " | " + ex.Message);
            }

            // Reached after dispatch, and after the catch when the exception does not leave it;
            // retVal is true in both cases.
            return (retVal);
        } // Request

        /// <summary>
        /// Request uses this overload for every non-Login request. It passes isLogin as false, so
        /// its callers are subject to the sampled ValidateLicensedUsers check and to being logged
        /// out when that check throws InvalidOperationException.
        /// </summary>
        public LoggedInUser LoggedInUserBySessionId(Guid sessionId)
        {
            return LoggedInUserBySessionId(sessionId, false);
        }

        /// <summary>
        /// Resolves a session id to its LoggedInUser or throws, and never returns null, so callers
        /// may use the result without a null test. With isLogin true the ValidateLicensedUsers
        /// check is skipped entirely. It is also skipped for users that
        /// Mesa.ServerHelper.IsSysAdmin reports as system administrators.
        /// </summary>
        public LoggedInUser LoggedInUserBySessionId(Guid sessionId, bool isLogin)
        {
            // Unlike Request, which returns quietly when torlaroServerData is null, this path
            // throws a plain Exception, so a direct caller sees a failure rather than an empty
            // result.
            if (torlaroServerData == null)
            {
                throw new Exception("The request translator was unable to connect to the server.");
            }

            // Whatever IsValidSession returns is the user handed on to every handler for this
            // request; a null answer is turned into NotLoggedInException just below.
            LoggedInUser loggedInUser = torlaroServerData.IsValidSession(sessionId);
            if (loggedInUser == null)
            {
                // This is the exception Request receives for an unrecognised session. Because it
                // is thrown before the read-only gate, a Set or Run request without a valid
                // session is rejected here rather than with error 101.
                throw new NotLoggedInException();
            }

            if (isLogin == false && loggedInUser != null)
            {
                if (!Mesa.ServerHelper.IsSysAdmin(loggedInUser.UserId))
                {
                    try
                    {
                        // Samples rather than checks every call. The test passes only when the
                        // millisecond part of the clock is a multiple of 25, which is 40 of the
                        // 1000 possible values (0, 25, 50 … 975). A call whose clock reading ends
                        // in .150 seconds runs ValidateLicensedUsers, since 150 % 25 is 0, while
                        // one ending in .151 does not. Over calls spread evenly in time that is
                        // about one in 25, but no particular request is sure to run it.
                        if (DateTime.Now.Millisecond % 25 == 0)
                        {
                            torlaroServerData.ValidateLicensedUsers();
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Only InvalidOperationException leads here. The current user's session is
                        // ended through the same Logout_Logout call that BasicWork_Logout makes,
                        // and the exception then goes on to the caller, which for Request means
                        // its catch. Any other exception type from ValidateLicensedUsers leaves
                        // without logging the user out.
                        torlaroServerData.Logout_Logout(loggedInUser);
                        throw ex;
                    }
                }
            }

            // Returned whether or not the check ran; a non-sysadmin user whose request missed the
            // sampled milliseconds comes back unchecked on this call.
            return loggedInUser;
        }

        /// <summary>
        /// Maps a ServiceState onto the matching TorlaroServerData call. Any state other than Run,
        /// Stop and Pause does nothing and raises no error. No session lookup or rights test
        /// happens in this method.
        /// </summary>
        public void SetServerState(ServiceState serviceState, Guid mesaUserId)
        {
            try
            {
                if (serviceState == ServiceState.Run)
                {
                    this.torlaroServerData.Run();
                }
                else if (serviceState == ServiceState.Stop)
                {
                    // Stop is the only state that passes mesaUserId on; Run and Pause do not use
                    // it.
                    this.torlaroServerData.Stop(mesaUserId);
                }
                else if (serviceState == ServiceState.Pause)
                {
                    this.torlaroServerData.Pause();
                }
            }
            catch (Exception ex)
            {
                // Failures go to CustomExceptionHandler and, when control returns from it, are
                // traced with the time and message. The method returns nothing either way, so a
                // caller cannot tell from this call whether the state changed.
                CustomExceptionHandler.HandleException(ex, true);
                Trace.WriteLine(DateTime.Now.ToLongTimeString() + " | " + ex.Message);
            }
        }

        // Internal Methods

        #region Requests

        internal bool BasicWork_Login(CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Handles the requests that come before a session exists. Only the five listed method
            // ids count. Any other id sent with RequestType.Login falls to default and makes
            // Request report 102. No LoggedInUser exists here, so each handler gets just the
            // request and the response.
            bool requestIsValid = false;

            try
            {
                switch (cbRequest.RequestMethodId)
                {
                    case RequestMethodId.LoginGetAuthenicationKey:
                        // Handlers write their results into cbResponse. Because it is passed by
                        // ref here and into Request, a handler may also replace the response
                        // object, and the replacement reaches Request's caller.
                        this.torlaroServerData.Login_GetAuthenticationKey(cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.LoginCreateSession:
                        this.torlaroServerData.Login_CreateSession(cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.LoginGetIsSSOLoginEnabled:
                        this.torlaroServerData.Login_GetIsSSOLoginEnabled(cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.LoginLogin:
                        this.torlaroServerData.Login_Login(cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.LoginGetServerVersion:
                        // The one login handler that takes no request, so nothing the client put
                        // in cbRequest reaches it.
                        this.torlaroServerData.Login_GetServerVersion(ref cbResponse);
                        requestIsValid = true;
                        break;

                    default:
                        // not handled here.
                        break;
                }
            }
            catch (Exception ex)
            {
                // The handler logs the exception and rethrows it to the caller.
                CustomExceptionHandler.HandleException(ex, true);
            }

            // True means a case matched and its handler returned; an exception from a handler
            // leaves this false, since the flag is set only after the call.
            return requestIsValid;
        } // BasicWork_Login

        /// <summary>
        /// Ignores RequestMethodId: every Logout request, whatever id it carries, ends the session
        /// of the user looked up in Request. It only yields error 102 if Logout_Logout throws and
        /// the exception does not leave the catch below.
        /// </summary>
        internal bool BasicWork_Logout(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            bool requestIsValid = false;

            try
            {
                this.torlaroServerData.Logout_Logout(loggedInUser);
                requestIsValid = true;
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }

            return requestIsValid;
        } // BasicWork_Logout

        /// <summary>
        /// Routes read requests by RequestMethodId. Because RequestType.Get passes the read-only
        /// gate in Request, every method id handled here is available to read-only users; to keep a
        /// method id from them it has to be routed under Set or Run instead. A method id that
        /// belongs to another switch, such as SetQuickFields, falls to default here and comes back
        /// as 102.
        /// </summary>
        internal bool BasicWork_Get(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            bool requestIsValid = false;

            try
            {
                // Each case calls one handler with the session's user, the request and the
                // response, then marks the request valid. The pairing of id to handler is fixed
                // only here, and a new RequestMethodId needs its own case in the switch for the
                // RequestType that clients send it with.
                switch (cbRequest.RequestMethodId)
                {
                    case RequestMethodId.GetImportLoadSettings:
                        // The import read cases here and further down (schema from CSV or DBF
                        // server files, server data and settings files, data pages, table schema)
                        // sit in the Get switch. Their write counterparts, ImportPrepare,
                        // ImportCommit, ImportSaveSettings and the SetImport ids, sit in the Set
                        // switch, so a read-only user can inspect an import but not run one.
                        this.torlaroServerData.Get_ImportLoadSettings(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetImportSchemaFromCsvServerFile:
                        this.torlaroServerData.Get_Import_SchemaFromCsvServerFile(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetImportSchemaFromDbfServerFile:
                        this.torlaroServerData.Get_Import_SchemaFromDbfServerFile(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetImportServerDataFiles:
                        this.torlaroServerData.Get_Import_ServerDataFiles(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetImportServerSettingsFiles:
                        this.torlaroServerData.Get_Import_ServerSettingsFiles(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetProcessStatus:
                        // Process status can be read by any user through Get, while
                        // SetClearProcessStatus and SetCancelProcess are routed through Set and so
                        // are refused with 101 for read-only users.
                        this.torlaroServerData.Get_GetProcessStatus(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetImportFileExists:
                        this.torlaroServerData.Get_ImportFileExists(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.ActvitiesRefreshReminders:
                        // This id has no Get prefix, yet it is dispatched only when the client
                        // sends RequestType.Get. The matching reminder writes,
                        // ActivityRemindersSetInactive and ActvitiesRemindersInsertUpdate, are
                        // handled in the Set switch.
                        this.torlaroServerData.Get_ActvitiesRefreshReminders(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaStatistics:
                        this.torlaroServerData.Get_GetMesaStatistics(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetObjectFindBulk:
                        this.torlaroServerData.Get_GetObjectFindBulk(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetObjectFindItems:
                        this.torlaroServerData.Get_GetObjectFindItems(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetRelatedObjectsCount:
                        this.torlaroServerData.Get_GetRelatedObjectsCount(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetServerSetting:
                        // Pairs with SetServerSetting in the Set switch; the read is open to
                        // read-only users, the write is not.
                        this.torlaroServerData.Get_GetServerSetting(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetServerDateTime:
                        this.torlaroServerData.Get_GetServerDateTime(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetUserRights:
                        // GetUserRights, GetUserPermissions and GetVerifyUserPermission are reads
                        // routed here. SetUserPermissions, SetUserObjectRights and
                        // ClearAllUserObjectRights are routed through Set, so only users whose
                        // ReadOnly is not true can change rights.
                        this.torlaroServerData.Get_GetUserRights(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetUserSettings:
                        // Read side of user settings, together with GetUserSetting further down;
                        // SaveUserSettings in the Set switch is the only write path for them in
                        // this class.
                        this.torlaroServerData.Get_GetUserSettings(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetCustomPlugInList:
                        // The three custom plug-in reads (list, retrieve, locked test) are Get
                        // cases. SaveCustomPlugIn, ResetCustomPlugIn and LockCustomPlugIn are Set
                        // cases, so locking or changing a plug-in needs a user whose ReadOnly is
                        // not true.
                        this.torlaroServerData.Get_GetCustomPlugInList(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.RetrieveCustomPlugIn:
                        this.torlaroServerData.Get_RetrieveCustomPlugIn(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.IsCustomPlugInLocked:
                        this.torlaroServerData.Get_IsCustomPlugInLocked(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.UsersGetUser:
                        this.torlaroServerData.Get_UsersGetUser(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.LookupGetObjects:
                        // Lookup results are read here; SetLookupClearResults in the Set switch
                        // clears them, so a read-only user can run lookups but cannot use that
                        // clear path.
                        this.torlaroServerData.Get_LookupGetObjects(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.DataView:
                        // The DataView, Find, FindOperation, QuickViewOperation and
                        // DataViewOperation ids are all Get cases despite the word Operation, so
                        // the read-only gate never applies to them. SetFindClearResults,
                        // SetDataViewSave and DataViewQuerySave, which share these features, are
                        // in the Set switch.
                        this.torlaroServerData.Get_DataView(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.Find:
                        this.torlaroServerData.Get_Find(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.FindOperation:
                        this.torlaroServerData.Get_FindOperation(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.QuickViewOperation:
                        this.torlaroServerData.Get_QuickViewOperation(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.DataViewOperation:
                        this.torlaroServerData.Get_DataViewOperation(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.FindGetPage:
                        this.torlaroServerData.Get_FindGetPage(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.DataViewGetQuickFields:
                        this.torlaroServerData.Get_DataViewGetQuickFields(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.DataViewGetObjectFields:
                        this.torlaroServerData.Get_DataViewGetObjectFields(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.DataViewQueryRead:
                        // DataViewQueryRead, DataViewQueryList and DataViewQueryGet further down
                        // are the read side; saving a query goes through DataViewQuerySave under
                        // Set.
                        this.torlaroServerData.Get_DataViewQueryRead(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.DataViewQueryList:
                        this.torlaroServerData.Get_DataViewQueryList(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.NotifyGetContactsWithNoEmail:
                        // A Get case whose handler carries the Notify_ prefix rather than Get_.
                        // The switch a case sits in, not the handler's name, decides how Request
                        // treats read-only users.
                        this.torlaroServerData.Notify_GetContactsWithNoEmail(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetIsUserAdmin:
                        // Reading whether a user is an admin is a Get case, while SetUserAsAdmin
                        // sits in the Set switch, so a read-only user can ask but not change it.
                        this.torlaroServerData.Get_IsUserAdmin(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetAllObjectsForType:
                        this.torlaroServerData.Get_GetAllObjectsForType(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetFileRead:
                        this.torlaroServerData.Get_FileRead(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectFirstRelatedObjectFieldVal:
                        this.torlaroServerData.Get_MesaObjectFirstRelatedObjectFieldVal(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetStringData:
                        // Dispatches the GetStringData id to Get_GetAllRelatedObjects; a
                        // maintainer tracing GetStringData through the server data class has to
                        // follow that handler name.
                        this.torlaroServerData.Get_GetAllRelatedObjects(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectGetByName:
                        this.torlaroServerData.Get_MesaObjectGetByName(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectGetObjectsByName:
                        // The id GetMesaObjectGetObjectsByName is answered by
                        // Get_MesaObjectsGetByName, while the singular GetMesaObjectGetByName
                        // above goes to Get_MesaObjectGetByName.
                        this.torlaroServerData.Get_MesaObjectsGetByName(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectGetIdByOtherKey:
                        this.torlaroServerData.Get_MesaObjectGetIdByOtherKey(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectGetCompleteObject:
                        this.torlaroServerData.Get_MesaObjectGetCompleteObject(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectGetNameType:
                        this.torlaroServerData.Get_MesaObjectGetNameType(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectGetNameTypesMultiple:
                        this.torlaroServerData.Get_MesaObjectGetNameTypesMultiple(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetMesaObjectGetObjectByItemValue:
                        this.torlaroServerData.Get_MesaObjectGetObjectByItemValue(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectGetObjectListByItemValue:
                        this.torlaroServerData.Get_MesaObjectGetObjectListByItemValue(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectGetOtherKey:
                        this.torlaroServerData.Get_MesaObjectGetOtherKey(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectGetRelatedList:
                        this.torlaroServerData.Get_MesaObjectGetRelatedList(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectGetRelatedObjectByRelationships:
                        this.torlaroServerData.Get_MesaObjectGetRelatedObjectByRelationships(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectGetRelatedObjects:
                        this.torlaroServerData.Get_MesaObjectGetRelatedObjects(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectGetRelatedObjectsComplete:
                        this.torlaroServerData.Get_MesaObjectGetRelatedObjectsComplete(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectGetRelatedObjectsRelatedObjects:
                        this.torlaroServerData.Get_MesaObjectGetRelatedObjectsRelatedObjects(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetSpecifiedObjectsAndTheirParentsAndGrandparents:
                        // Like every other case in this switch, this one passes the same
                        // loggedInUser that Request obtained from the session, so the handler
                        // works for the caller's own user.
                        this.torlaroServerData.Get_SpecifiedObjectsAndTheirParentsAndGrandparents(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetMesaObjectsAreRelated:
                        this.torlaroServerData.Get_MesaObjectsAreRelated(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetReportObjectsByUser:
                        this.torlaroServerData.Get_ReportObjectsByUser(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetEmailDownload:
                        // Email and attachment downloads are Get cases, while SetAddEmailMessage
                        // and SetLinkToEmail are Set cases and RunSendEmailMessage is a Run case,
                        // so only the downloads stay open to read-only users.
                        this.torlaroServerData.Get_EmailDownload(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetEmailAttachmentDownload:
                        this.torlaroServerData.Get_EmailAttachmentDownload(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetFindWithDateRange:
                        // The date-range and date-wildcard finds are separate ids with separate
                        // handlers; a client must send the id matching the form of its date
                        // criteria, since neither case falls back to the other.
                        this.torlaroServerData.Get_FindWithDateRange(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetFindWithDateWildcard:
                        this.torlaroServerData.Get_FindWithDateWildcard(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetAppendBulkObjectItems:
                        // Although its name speaks of appending, this id is routed under Get and
                        // therefore passes the read-only gate in Request like every other case
                        // here.
                        this.torlaroServerData.Get_AppendBulkObjectItems(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetUserSetting:
                        this.torlaroServerData.Get_GetUserSetting(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetPerformSearch:
                        this.torlaroServerData.Get_PerformSearch(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetUserPermissions:
                        this.torlaroServerData.Get_GetUserPermissions(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetVerifyUserPermission:
                        this.torlaroServerData.Get_VerifyUserPermission(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetFullObjectWithSecurity:
                        this.torlaroServerData.Get_GetFullObjectWithSecurity(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetUsersGetGroups:
                        this.torlaroServerData.Get_UsersGetGroups(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetGroupsGetUsers:
                        this.torlaroServerData.Get_GroupsGetUsers(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetUsersGetRoles:
                        this.torlaroServerData.Get_UsersGetRoles(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetDefaultSecurity:
                        // Both default-security reads are Get cases. The Set switch holds
                        // SetSecurityOnObject, SetSecurityForUser and SetSecurityForUserByType, so
                        // security can be read by any user with a valid session but changed only
                        // by users whose ReadOnly is not true.
                        this.torlaroServerData.Get_GetDefaultSecurity(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetDefaultSecurityByType:
                        this.torlaroServerData.Get_GetDefaultSecurityByType(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetVerifyObjectOwnership:
                        this.torlaroServerData.Get_VerifyObjectOwnership(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetUserMembership:
                        this.torlaroServerData.Get_GetUserMembership(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetDefaultValues:
                        // Pairs with SetDefaultValues in the Set switch: reading default values is
                        // open to read-only users, writing them is not.
                        this.torlaroServerData.Get_GetDefaultValues(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetServerRegistry:
                        this.torlaroServerData.Get_GetServerRegistry(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetCustomActionInformation:
                        // Custom action information is read here; SetCustomActionInformation and
                        // SetExecuteCustomAction are Set cases, so running a custom action through
                        // this class needs a user whose ReadOnly is not true.
                        this.torlaroServerData.Get_GetCustomActionInformation(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.CrmActivitiesGet:
                        // The three CrmActivities ids here go to handlers without the Crm prefix
                        // (Get_ActivitiesGet, Get_ActivitiesGetMoreInfo,
                        // Get_ActivitiesGetMultiMonthInfo). CrmActivitiesComplete and
                        // CrmSetFloatActivities, by contrast, are Set cases.
                        this.torlaroServerData.Get_ActivitiesGet(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.CrmActivitiesMoreInfo:
                        this.torlaroServerData.Get_ActivitiesGetMoreInfo(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.CrmActivitiesMultiMonthInfo:
                        this.torlaroServerData.Get_ActivitiesGetMultiMonthInfo(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetMultipleObjects:
                        this.torlaroServerData.Get_GetMultipleObjects(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetVerifySecurityRights:
                        this.torlaroServerData.Get_VerifySecurityRights(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetChartData:
                        this.torlaroServerData.Get_GetChartData(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetChartDataById:
                        this.torlaroServerData.Get_GetChartDataById(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetItemValues:
                        this.torlaroServerData.Get_GetItemValues(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.ActivitiesGetRelated:
                        this.torlaroServerData.Get_ActivitiesGetRelated(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetRecordset:
                        this.torlaroServerData.Get_Recordset(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.Crm_TimeAndExpensePage:
                        // The Crm_TimeAndExpensePage id goes to Crm_GetTimeExpenseAddlInfo; the
                        // handler name and the id differ.
                        this.torlaroServerData.Crm_GetTimeExpenseAddlInfo(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.Crm2_AutoComplete:
                        this.torlaroServerData.Crm2_AutoComplete(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetFieldValue:
                        this.torlaroServerData.Get_FieldValue(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetBillableObject:
                        // One of the few handlers here without a prefix; it is called the same way
                        // as the rest, with user, request and response.
                        this.torlaroServerData.GetBillableObject(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.Crm_MobileForm:
                        this.torlaroServerData.Crm_MobileForm(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.Crm_GetMobileSettings:
                        // Mobile settings are read here through Crm_GetMobileSettings and written
                        // through CrmSetMobileSettings in the Set switch, which calls
                        // Crm_SetMobileSettings.
                        this.torlaroServerData.Crm_GetMobileSettings(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetSlimLinkedRecordset:
                        this.torlaroServerData.Get_SlimLinkedRecordset(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetReportDefinition:
                        // The report reads (definition, info, subreport info, criteria, designer
                        // config, unique name) are Get cases. Every report save, delete, upload
                        // and results change is a Set case, so read-only users can open reports
                        // but not alter them.
                        this.torlaroServerData.Get_GetReportDefinition(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetReportInfo:
                        this.torlaroServerData.Get_ReportInfo(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetSubReportInfo:
                        this.torlaroServerData.Get_SubReportInfo(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetReportCriteria:
                        this.torlaroServerData.Get_ReportCriteria(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.GetReportDesignerConfig:
                        // Pairs with SetReportDesignerConfig in the Set switch, which calls
                        // Set_SaveReportDesignerConfig.
                        this.torlaroServerData.Get_ReportDesignerConfig(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetReportUniqueName:
                        this.torlaroServerData.Get_ReportUniqueName(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetRelatedRecordset:
                        this.torlaroServerData.Get_GetRelatedRecordset(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetTabularViews:
                        // Tabular view reads are here; SetTabularViewUpdate and
                        // SetTabularViewDelete are Set cases.
                        this.torlaroServerData.Get_TabularViews(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetTabularViewColWidthDefaults:
                        this.torlaroServerData.Get_TabularViewColWidthDefaults(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetTabularViewDetail:
                        this.torlaroServerData.Get_TabularViewDetail(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetFieldInformation:
                        this.torlaroServerData.Get_GetFieldInformation(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetImportGetDataPage:
                        this.torlaroServerData.Get_Import_GetDataPage(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetImportGetSortedDataPage:
                        this.torlaroServerData.Get_Import_GetSortedDataPage(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetImportGetDataTableSchema:
                        this.torlaroServerData.Get_Import_GetDataTableSchema(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetImportGetGroupByFieldValues:
                        this.torlaroServerData.Get_ImportGetGroupByFieldValues(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetImportServerCanRestoreActData:
                        this.torlaroServerData.Get_ImportServerCanRestoreActData(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetSqlServerName:
                        this.torlaroServerData.Get_GetSqlServerName(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetDuplicates:
                        // Duplicate reads (GetDuplicates, GetDuplicatesSplitExistingItems) are Get
                        // cases. SetDuplicatesAction, SetMergeDuplicates, SetMergeDuplicatesImport
                        // and SetDuplicatesClearResults are Set cases, so a read-only user can see
                        // duplicates but not merge or clear them.
                        this.torlaroServerData.Get_Duplicates(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetMesaObjectGetImportId:
                        this.torlaroServerData.Get_MesaObjectGetImportId(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetDuplicatesSplitExistingItems:
                        this.torlaroServerData.Get_DuplicatesSplitExistingItems(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetObjectData:
                        this.torlaroServerData.Get_GetObjectData(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.ReadObjectData:
                        this.torlaroServerData.Get_ReadObjectData(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetNameGuidType:
                        this.torlaroServerData.Get_GetNameGuidType(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MergeWizardGetObject:
                        // The MergeWizardGetObject id is answered by Get_MergeWizardGetFields; the
                        // handler name says fields where the id says object.
                        this.torlaroServerData.Get_MergeWizardGetFields(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.EmailAddressGetLinkedItems:
                        this.torlaroServerData.Get_EmailAddress_GetLinkedItems(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.EmailAddressGetEmailAddresses:
                        this.torlaroServerData.Get_GetEmailAddresses(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetMailMergeStatus:
                        // Every mail-merge read, from status through template sections and object
                        // types, is a Get case. Saving or deleting templates and uploading,
                        // copying, deleting or describing images are Set cases.
                        this.torlaroServerData.Get_GetMailMergeStatus(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeDownloadFile:
                        this.torlaroServerData.Get_MailMergeDownloadFile(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeDownloadImage:
                        this.torlaroServerData.Get_MailMergeDownloadImage(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeImageInfo:
                        this.torlaroServerData.Get_MailMergeImageInfo(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeBasic:
                        this.torlaroServerData.Get_MailMergeBasic(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeGetTemplateList:
                        this.torlaroServerData.Get_MailMergeGetTemplateList(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeGetTemplate:
                        this.torlaroServerData.Get_MailMergeGetTemplate(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeGetTemplateSections:
                        this.torlaroServerData.Get_MailMergeGetTemplateSections(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeGetObjectTypes:
                        this.torlaroServerData.Get_MailMergeGetObjectTypes(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetAutoNamingText:
                        // GetAutoNamingText is answered by Get_AutoNamingGetText, with the word
                        // order changed between id and handler.
                        this.torlaroServerData.Get_AutoNamingGetText(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetRelatedTabsRead:
                        this.torlaroServerData.Get_GetRelatedTabsRead(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.LookupGetHierarchyRootPath:
                        // The hierarchy root-path and children lookups are separate ids; a client
                        // walking a hierarchy sends the root-path id once and the children id for
                        // each node it expands.
                        this.torlaroServerData.Get_LookupGetHierarchyRootPath(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.LookupGetHierarchyChildren:
                        this.torlaroServerData.Get_LookupGetHierarchyChildren(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetEmailSizeLimit:
                        this.torlaroServerData.Get_GetEmailSizeLimit(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.CopyMapOperation:
                        // Routed under Get, so it passes the read-only gate in Request whatever
                        // its handler does.
                        this.torlaroServerData.Get_CopyMapOperation(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetForecastOpportunities:
                        // GetForecastOpportunities is answered by Get_ForecastGetOpportunities.
                        this.torlaroServerData.Get_ForecastGetOpportunities(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetLookupValue:
                        // From here the calls use torlaroServerData without this., which refers to
                        // the same field; the behaviour matches the cases above.
                        torlaroServerData.Get_GetLookupValue(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetIsAuthorized:
                        torlaroServerData.Get_IsAuthorized(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.EmailAddressExists:
                        torlaroServerData.Get_EmailAddress_EmailAddressExists(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetICalList:
                        torlaroServerData.Get_GetICalList(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.AuditLogGetLogPage:
                        // Audit log pages and deleted objects are read here. Filtering them runs
                        // through RunAuditLogFilterLog and RunAuditLogFilterDeleteLog in the Run
                        // switch, and clearing runs through AuditLogClearLog in the Set switch, so
                        // read-only users can page the log but not filter or clear it.
                        torlaroServerData.Get_AuditLogGetLogPage(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.AuditLogGetDeleteLogPage:
                        torlaroServerData.Get_AuditLogGetDeleteLogPage(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.AuditLogGetDeletedObject:
                        torlaroServerData.Get_AuditLogGetDeletedObject(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.DataViewQueryGet:
                        torlaroServerData.Get_DataViewQueryGet(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetObjectsWithFormulas:
                        torlaroServerData.Get_GetObjectsWithFormulas(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetLatestMessages:
                        torlaroServerData.Get_GetLatestMessages(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.ReadFormulas:
                        // The formula reads (objects with formulas, formula text, formula id,
                        // formulas for a query) are Get cases. SetFormulaSave is a Set case, and
                        // processing or recalculating formulas is a Run case.
                        torlaroServerData.Get_ReadFormulas(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetFormulaId:
                        torlaroServerData.Get_GetFormulaId(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetChartFindResults:
                        torlaroServerData.Get_GetChartFindResults(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetChartPageContents:
                        torlaroServerData.Get_GetChartPageContents(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetFieldsWithDropDownValues:
                        torlaroServerData.Get_GetFieldsWithDropDownValues(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetDropDownValues:
                        // The drop-down reads are Get cases; SetDropDownValues in the Set switch,
                        // handled by Set_SaveDropDownValues, is the write side.
                        torlaroServerData.Get_GetDropDownValues(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetAllDropDownValues:
                        torlaroServerData.Get_GetAllDropDownValues(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetFormulasForQuery:
                        torlaroServerData.Get_GetFormulasForQuery(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.ObjectListRequest:
                        torlaroServerData.Get_ObjectListRequest(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.EmailAddressGetAllLinkedItems:
                        torlaroServerData.Get_EmailAddress_GetAllLinkedItems(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.ServerRegistryKeyValue:
                        // Reads a registry key value. The write id, Set_ServerRegistryKeyValue, is
                        // in the Set switch and calls Set_SetServerRegistryKeyValue.
                        torlaroServerData.Get_ServerRegistryKeyValue(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.GetObjectSetting:
                        torlaroServerData.Get_GetObjectSetting(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.ValidateUserCredentials:
                        // Credential validation is routed under Get, so it passes the read-only
                        // gate in Request like every other case here.
                        torlaroServerData.Get_ValidateUserCredentials(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    default:
                        // not handled here.
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any handler exception in this switch is passed to CustomExceptionHandler with
                // requestIsValid still false, since the flag is set only after a handler returns.
                CustomExceptionHandler.HandleException(ex, true);
            }

            // True only when a case above matched and its handler returned; the default case
            // leaves it false, which Request turns into error 102.
            return requestIsValid;
        } // BasicWork_Get

        /// <summary>
        /// Routes administrative requests. RequestType.Admin passes the read-only gate in Request,
        /// so these cases run for any user with a valid session. An Admin id sent with any other
        /// RequestType, for example Get, falls to that switch's default and is answered with 102.
        /// </summary>
        internal bool BasicWork_Admin(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            bool requestIsValid = false;

            try
            {
                switch (cbRequest.RequestMethodId)
                {
                    // The id has no Admin prefix but is handled only in this switch, so a client
                    // must send it with RequestType.Admin.
                    case RequestMethodId.GetLoggedInUserInfoBySessionId:
                        this.torlaroServerData.Admin_GetLoggedInUserInfoBySessionId(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.AdminGetLoggedInUserInfos:
                        this.torlaroServerData.Admin_GetLoggedInUserInfos(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    // AdminLogoutUser and AdminLogoutAllUsers end other users' sessions through
                    // the handler, whereas a caller ends its own session with RequestType.Logout,
                    // which goes to BasicWork_Logout instead.
                    case RequestMethodId.AdminLogoutUser:
                        this.torlaroServerData.Admin_LogoutUser(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.AdminLogoutAllUsers:
                        this.torlaroServerData.Admin_LogoutAllUsers(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.AdminSetServerState:
                        // This goes through TorlaroServerData.Admin_SetServerState, not through
                        // SetServerState on this class.
                        this.torlaroServerData.Admin_SetServerState(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    // The four batch reads (job info, status list, status report, status count)
                    // live in this Admin switch. Starting, pausing, terminating and changing
                    // batches are Run cases and so are refused to read-only users, while these
                    // reads are not.
                    case RequestMethodId.AdminGetBatchJobInfo:
                        this.torlaroServerData.Admin_GetBatchJobInfo(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.AdminGetBatchStatusList:
                        this.torlaroServerData.Admin_GetBatchStatusList(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.AdminGetBatchStatusReport:
                        this.torlaroServerData.Admin_GetBatchStatusReport(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.AdminGetBatchStatusCount:
                        this.torlaroServerData.Admin_GetBatchStatusCount(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    default:
                        // not handled here.
                        break;
                }
            }
            catch (Exception ex)
            {
                // As in the other BasicWork_ methods, requestIsValid is still false here when a
                // handler threw.
                CustomExceptionHandler.HandleException(ex, true);
            }

            // Returns the flag Request tests to decide on error 102.
            return requestIsValid;
        } // BasicWork_Admin

        /// <summary>
        /// Method for handling 'Set' based requests.
        /// </summary>
        /// <param name="loggedInUser"></param>
        /// <param name="cbRequest"></param>
        /// <param name="cbResponse"></param>
        /// <returns></returns>
        internal bool BasicWork_Set(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // BasicWork_Set holds the write operations. Request refuses RequestType.Set with error
            // 101 for users whose ReadOnly is true, so these handlers only run for users whose
            // ReadOnly is not true. A read id sent with RequestType.Set, such as
            // GetQuickFields-style ids handled under Get, falls to default and comes back as 102.
            bool requestIsValid = false;

            try
            {
                switch (cbRequest.RequestMethodId)
                {

                    // The two reminder writes here pair with the ActvitiesRefreshReminders read in
                    // the Get switch.
                    case RequestMethodId.ActivityRemindersSetInactive:
                        this.torlaroServerData.Set_ActivityRemindersSetInactive(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.ActvitiesRemindersInsertUpdate:
                        this.torlaroServerData.Set_ActvitiesRemindersInsertUpdate(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.ChangePassword:
                        // Routed under Set, so a read-only user gets 101 for ChangePassword,
                        // ChangeUserName and ChangeUserEmail before any handler runs.
                        this.torlaroServerData.Set_ChangePassword(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.ChangeUserName:
                        this.torlaroServerData.Set_ChangeUserName(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.ChangeUserEmail:
                        this.torlaroServerData.Set_ChangeUserEmail(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.ClearAllUserObjectRights:
                        this.torlaroServerData.Set_ClearAllUserObjectRights(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.ItemAddUpdate:
                        this.torlaroServerData.Set_ItemAddUpdate(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.Set_UploadFile:
                        // Set_UploadFile and PrepareForFileUpload further down are separate Set
                        // cases; each arrives as its own request and passes the gate and session
                        // lookup on its own.
                        this.torlaroServerData.Set_UploadFile(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.ImportPrepare:
                        // ImportPrepare and ImportCommit are separate requests, each dispatched on
                        // its own; this switch does not tie a commit to an earlier prepare.
                        this.torlaroServerData.Set_ImportPrepare(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.ImportCommit:
                        this.torlaroServerData.Set_Import_Commit(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.ImportSaveSettings:
                        this.torlaroServerData.Set_ImportSaveSettings(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.Set_Import_DeleteSettingsFile:
                        this.torlaroServerData.Set_Import_DeleteSettingsFile(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.CreateAttachmentRecord:
                        this.torlaroServerData.Set_CreateAttachmentRecord(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectCreateAndRelate:
                        this.torlaroServerData.Set_MesaObjectCreateAndRelate(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectDelete:
                        // Single and multiple deletes go to different handlers; a client deleting
                        // many objects sends MesaObjectDeleteMultiple rather than repeating
                        // MesaObjectDelete.
                        this.torlaroServerData.Set_MesaObjectDelete(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectDeleteMultiple:
                        this.torlaroServerData.Set_MesaObjectDeleteMultiple(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectInsertUpdate:
                        this.torlaroServerData.Set_MesaObjectInsertUpdate(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.Set_EntityCreatePlaceholder:
                        this.torlaroServerData.Set_EntityCreatePlaceholder(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectInsertUpdateThenRelate:
                        this.torlaroServerData.Set_MesaObjectInsertUpdateThenRelate(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectInsertUpdateWithDates:
                        this.torlaroServerData.Set_MesaObjectInsertUpdateWithDates(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectRelate:
                        this.torlaroServerData.Set_MesaObjectRelate(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectRelateManyToMany:
                        this.torlaroServerData.Set_MesaObjectRelateManyToMany(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectSave:
                        this.torlaroServerData.Set_MesaObjectSave(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectSetCreatedTime:
                        this.torlaroServerData.Set_MesaObjectSetCreatedTime(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectSetInactive:
                        this.torlaroServerData.Set_MesaObjectSetInactive(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectSetModifiedTime:
                        this.torlaroServerData.Set_MesaObjectSetModifiedTime(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectSetMultipleInactive:
                        this.torlaroServerData.Set_MesaObjectSetMultipleInactive(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectSetMultipleRelationships:
                        this.torlaroServerData.Set_MesaObjectSetMultipleRelationships(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectSetName:
                        this.torlaroServerData.Set_MesaObjectSetName(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectSetSubType:
                        this.torlaroServerData.Set_MesaObjectSetSubType(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectSetSubTypeMultiple:
                        this.torlaroServerData.Set_MesaObjectSetSubTypeMultiple(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaObjectUnrelateFromType:
                        this.torlaroServerData.Set_MesaObjectUnrelateFromType(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.MesaSchemaSaveSchemaChanges:
                        // Schema changes are saved through this Set case, while the schema itself
                        // is first loaded by InitLocalSchema in Request under the static lock, and
                        // only when DSMesaSystem is null.
                        this.torlaroServerData.Set_MesaSchemaSaveSchemaChanges(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SaveUserSettings:
                        this.torlaroServerData.Set_SaveUserSettings(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.Set_ServerRegistryKeyValue:
                        // The Set_ServerRegistryKeyValue id calls Set_SetServerRegistryKeyValue;
                        // the read side, ServerRegistryKeyValue, is in the Get switch.
                        this.torlaroServerData.Set_SetServerRegistryKeyValue(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SaveCustomPlugIn:
                        this.torlaroServerData.Set_SaveCustomPlugIn(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.ResetCustomPlugIn:
                        this.torlaroServerData.Set_ResetCustomPlugIn(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.LockCustomPlugIn:
                        this.torlaroServerData.Set_LockCustomPlugIn(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.UpdateUsersDescription:
                        this.torlaroServerData.Set_UsersUpdateDescription(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.CreateNewUsers:
                        // User creation, contact creation and deletion are Set cases. The handlers
                        // are named Set_UsersCreateNew, Set_UsersCreateContacts and
                        // Set_UsersDelete, with the word order differing from the ids.
                        this.torlaroServerData.Set_UsersCreateNew(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.UsersCreateContacts:
                        this.torlaroServerData.Set_UsersCreateContacts(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.DeleteUsers:
                        this.torlaroServerData.Set_UsersDelete(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetFindClearResults:
                        this.torlaroServerData.Set_FindClearResults(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetDropUserResults:
                        this.torlaroServerData.Set_DropUserResults(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetQuickFields:
                        this.torlaroServerData.Set_QuickFields(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetDataViewSave:
                        this.torlaroServerData.Set_DataViewSave(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.DataViewQuerySave:
                        this.torlaroServerData.Set_DataViewQuerySave(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetUserAsAdmin:
                        // Granting admin status is a Set case, so a read-only user cannot reach it
                        // through Request; the read, GetIsUserAdmin, is a Get case.
                        this.torlaroServerData.Set_SetUserAsAdmin(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetShowInactiveObjects:
                        this.torlaroServerData.Set_ShowInactiveObjects(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetUserObjectRights:
                        // The SetUserObjectRights id is answered by Set_UpdateUserObjectRights.
                        this.torlaroServerData.Set_UpdateUserObjectRights(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetDeleteIfUnrelated:
                        this.torlaroServerData.Set_DeleteIfUnrelated(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.Set_EntityDeleteRows:
                        this.torlaroServerData.Set_EntityDeleteRows(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetUserPermissions:
                        this.torlaroServerData.Set_SetUserPermissions(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetSecurityOnObject:
                        this.torlaroServerData.Set_SetSecurityOnObject(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetSetContact:
                        // SetSetContact goes to Set_UsersSetContact, and SetUsersRenameGroup below
                        // goes to Set_UserRenameGroup; the handler names do not follow the ids
                        // word for word.
                        this.torlaroServerData.Set_UsersSetContact(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetUsersSetMultipleGroups:
                        this.torlaroServerData.Set_UsersSetMultipleGroups(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetUsersCreateNewGroup:
                        this.torlaroServerData.Set_UsersCreateNewGroup(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetUsersRenameGroup:
                        this.torlaroServerData.Set_UserRenameGroup(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetSecurityForUser:
                        this.torlaroServerData.Set_SetSecurityForUser(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.SetSecurityForUserByType:
                        this.torlaroServerData.Set_SetSecurityForUserByType(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetDefaultValues:
                        this.torlaroServerData.Set_SetDefaultValues(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetExecuteCustomAction:
                        this.torlaroServerData.Set_ExecuteCustomAction(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetCustomActionInformation:
                        this.torlaroServerData.Set_SetCustomActionInformation(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetLookupClearResults:
                        this.torlaroServerData.Set_LookupClearResults(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetMergeObjects:
                        this.torlaroServerData.Set_MergeObjects(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.CrmActivitiesComplete:
                        // CrmActivitiesComplete is answered by Set_ActivityComplete, and
                        // CrmSetFloatActivities below by Set_FloatActivities.
                        this.torlaroServerData.Set_ActivityComplete(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.CrmSetFloatActivities:
                        this.torlaroServerData.Set_FloatActivities(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportSaveCriteria:
                        this.torlaroServerData.Set_ReportSaveCriteria(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportSave:
                        this.torlaroServerData.Set_ReportSave(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportSaveSubreport:
                        this.torlaroServerData.Set_ReportSaveSubreport(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportDeleteSubreports:
                        this.torlaroServerData.Set_ReportDeleteSubreports(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportSaveSource:
                        this.torlaroServerData.Set_ReportSaveSource(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportDelete:
                        this.torlaroServerData.Set_ReportDelete(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportUploadResults:
                        this.torlaroServerData.Set_ReportUploadResults(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportRunActivitiesCriteria:
                        this.torlaroServerData.Set_ReportRunActivitiesCriteria(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportPostGetActivitiesFilter:
                        this.torlaroServerData.Set_ReportPostGetActivitiesFilter(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportDesignerConfig:
                        // SetReportDesignerConfig is answered by Set_SaveReportDesignerConfig; the
                        // read counterpart is GetReportDesignerConfig in the Get switch.
                        this.torlaroServerData.Set_SaveReportDesignerConfig(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetUpdateReportInfo:
                        this.torlaroServerData.Set_UpdateReportInfo(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportingSortResults:
                        this.torlaroServerData.Set_ReportingSortResults(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportingDeleteFromResults:
                        this.torlaroServerData.Set_ReportingDeleteFromResults(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportingPackResults:
                        this.torlaroServerData.Set_ReportingPackResults(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetReportingSearchResults:
                        this.torlaroServerData.Set_ReportingSearchResults(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetTabularViewUpdate:
                        this.torlaroServerData.Set_TabularViewUpdate(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetTabularViewDelete:
                        this.torlaroServerData.Set_TabularViewDelete(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetAddField:
                        this.torlaroServerData.Set_AddField(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetDeleteField:
                        this.torlaroServerData.Set_DeleteField(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetAddObject:
                        this.torlaroServerData.Set_AddObject(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetDeleteObject:
                        this.torlaroServerData.Set_DeleteObject(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetSaveItemChanges:
                        this.torlaroServerData.Set_SaveItemChanges(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetClearProcessStatus:
                        // Clearing and cancelling a process are both Set cases; GetProcessStatus
                        // in the Get switch stays open to read-only users.
                        this.torlaroServerData.Set_ClearProcessStatus(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetImportDeleteTable:
                        this.torlaroServerData.Set_Import_DeleteTable(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetImportUploadFileToSQL:
                        this.torlaroServerData.Set_Import_UploadFileToSQL(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetImportPrepareDatabase:
                        this.torlaroServerData.Set_Import_PrepareDatabase(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetCancelProcess:
                        this.torlaroServerData.Set_CancelProcess(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetDuplicatesAction:
                        this.torlaroServerData.Set_DuplicatesAction(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetMergeDuplicates:
                        this.torlaroServerData.Set_MergeDuplicates(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetMergeDuplicatesImport:
                        this.torlaroServerData.Set_MergeDuplicatesImport(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetImportDeleteData:
                        this.torlaroServerData.Set_ImportDeleteData(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetDuplicatesClearResults:
                        this.torlaroServerData.Set_DuplicatesClearResults(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetFindRemoveLinkedItems:
                        this.torlaroServerData.Set_FindRemoveLinkedItems(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetFindRemoveItems:
                        this.torlaroServerData.Set_FindRemoveItems(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetBatchDelete:
                        this.torlaroServerData.Set_BatchDelete(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SaveObjectItem:
                        // The SaveObjectItem id is answered by Set_SaveObject, and SetEntityUpdate
                        // below by Set_UpdateEntity.
                        this.torlaroServerData.Set_SaveObject(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetEntityUpdate:
                        this.torlaroServerData.Set_UpdateEntity(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetChartPageCRUD:
                        this.torlaroServerData.Set_ChartPageCRUD(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetAddEmailMessage:
                        this.torlaroServerData.Set_AddEmailMessage(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetLinkToEmail:
                        this.torlaroServerData.Set_LinkToEmail(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeSaveTemplate:
                        this.torlaroServerData.Set_MailMergeSaveTemplate(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeDeleteImage:
                        this.torlaroServerData.Set_MailMergeDeleteImage(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeCopyImage:
                        this.torlaroServerData.Set_MailMergeCopyImage(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeDeleteTemplate:
                        this.torlaroServerData.Set_MailMergeDeleteTemplate(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeSaveImageInfo:
                        this.torlaroServerData.Set_MailMergeSaveImageInfo(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.MailMergeUploadImage:
                        this.torlaroServerData.Set_MailMergeUploadImage(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.RelatedTabsSave:
                        this.torlaroServerData.Set_RelatedTabsSave(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.FieldAutoPopulate:
                        this.torlaroServerData.Set_FieldAutoPopulate(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.ObjectSetAs:
                        this.torlaroServerData.Set_ObjectSetAs(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.PrepareForFileUpload:
                        this.torlaroServerData.Set_PrepareForFileUpload(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.AuditLogClearLog:
                        this.torlaroServerData.Set_AuditLogClearLog(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetServerSetting:
                        this.torlaroServerData.Set_SetServerSetting(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetFieldValues:
                        this.torlaroServerData.Set_SetFieldValues(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.CrmSetMobileSettings:
                        // CrmSetMobileSettings is answered by Crm_SetMobileSettings, a handler
                        // without the Set_ prefix, yet it is still guarded by the read-only gate
                        // because it sits in this switch.
                        this.torlaroServerData.Crm_SetMobileSettings(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetFixDuplicateRelations:
                        // The SetFixDuplicateRelations id is answered by
                        // Set_FixDuplicateLinkedFields.
                        this.torlaroServerData.Set_FixDuplicateLinkedFields(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetFormulaSave:
                        this.torlaroServerData.Set_FormulaSave(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetChartPageSettings:
                        this.torlaroServerData.Set_SaveChartPageSettings(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetDropDownValues:
                        this.torlaroServerData.Set_SaveDropDownValues(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.SetExagoConfiguration:
                        this.torlaroServerData.Set_SaveExagoConfiguration(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    default:
                        // not handled here.
                        break;
                }
            }
            catch (Exception ex)
            {
                // A handler exception leaves requestIsValid false, as in the other switches.
                CustomExceptionHandler.HandleException(ex, true);
            }

            // True only when a case matched and its handler returned; Request reports 102
            // otherwise.
            return requestIsValid;
        } // BasicWork_Set

        /// <summary>
        /// Method for handling 'Run' based requests.
        /// </summary>
        /// <param name="loggedInUser"></param>
        /// <param name="cbRequest"></param>
        /// <param name="cbResponse"></param>
        /// <returns></returns>
        internal bool BasicWork_Run(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // BasicWork_Run starts or controls work: maintenance actions, email sending, batches,
            // audit-log filtering, formula processing and import validation. RequestType.Run is
            // refused with 101 for users whose ReadOnly is true, so only other users reach these
            // handlers.
            bool requestIsValid = false;

            try
            {
                switch (cbRequest.RequestMethodId)
                {
                    case RequestMethodId.RunAddMaintenanceAction:
                        // Each Run case passes the session's user, the request and the response
                        // exactly as the Get and Set cases do; only the switch a case sits in sets
                        // its read-only treatment.
                        this.torlaroServerData.Run_AddMaintenanceAction(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.RunSendEmailMessage:
                        this.torlaroServerData.Run_SendEmailMessage(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.RunBatchStart:
                        // The batch controls here (start, set state, pause one or all, terminate
                        // one or all, pause the batch service) are Run cases, while the batch
                        // status reads are in the Admin switch.
                        this.torlaroServerData.Run_BatchStart(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                        
                    case RequestMethodId.RunSetBatchState:
                        this.torlaroServerData.Run_SetBatchState(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.RunPauseBatch:
                        this.torlaroServerData.Run_PauseBatch(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.RunPauseAllBatches:
                        this.torlaroServerData.Run_PauseAllBatches(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.RunTerminateBatch:
                        this.torlaroServerData.Run_TerminateBatch(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.RunTerminateAllBatches:
                        this.torlaroServerData.Run_TerminateAllBatches(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;

                    case RequestMethodId.RunPauseBatchService:
                        this.torlaroServerData.Run_PauseBatchService(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.RunAuditLogFilterLog:
                        // The two audit-log filters are Run cases, so unlike the audit-log page
                        // reads in the Get switch they are refused to read-only users.
                        this.torlaroServerData.Run_AuditLogFilterLog(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.RunAuditLogFilterDeleteLog:
                        this.torlaroServerData.Run_AuditLogFilterDeleteLog(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.RunProcessFormula:
                        // Formula processing and the two NoWait recalculations are Run cases,
                        // separate from SetFormulaSave in the Set switch and the formula reads in
                        // the Get switch.
                        this.torlaroServerData.Run_ProcessFormula(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.RunRecalculateImportFormulasNoWait:
                        this.torlaroServerData.Run_RecalculateImportFormulasNoWait(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.RunRecalculateMergeFormulasNoWait:
                        this.torlaroServerData.Run_RecalculateMergeFormulasNoWait(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    case RequestMethodId.RunValidateImport:
                        // Import validation runs here, while ImportPrepare and ImportCommit are
                        // Set cases; each is dispatched as its own request.
                        this.torlaroServerData.Run_ValidateImport(loggedInUser, cbRequest, ref cbResponse);
                        requestIsValid = true;
                        break;
                    default:
                        // not handled here.
                        break;
                }
            }
            catch (Exception ex)
            {
                // The handler logs the exception and rethrows it to the caller.
                CustomExceptionHandler.HandleException(ex, true);
            }

            // True only when a Run case matched and its handler returned; the default case leaves
            // it false, and Request then reports 102.
            return requestIsValid;
        } // BasicWork_Run

        #endregion Requests

        #endregion Methods
    }
}
