using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Mesa;
using MesaUtilities;
using Microsoft.Win32;
using TorbeRixExtension;
using System.Security.Cryptography;
using CBInterfaces;

namespace Torlaro
{
   public partial class TorlaroServerData : IDisposable
   {
      /// <summary>
      /// Logs into the server with the specified credentials, running the login event handler if found
      /// </summary>
      /// <param name="cbRequest">The request that is calling this method.  The Torlaro application ID should be in the first request 
      /// parameter, the user's login name should be in the second, the client logon time in the third, and the time zone info in the fourth</param>
      /// <param name="cbResponse">The response that gets populated with the results</param>
      /// <remarks>This method is decorated with the RequestResponse attribute with a request value of "login".  This means that
      /// when a web service call is made to the URL for this-- [web server url]/[application path]/login, this method is the
      /// first method run whenever the handler for the login request is found.</remarks>
      [RequestResponseAttribute("login")]
      internal void Login_CreateSession(CBRequest cbRequest, ref CBResponse cbResponse)
      {
         try
         {
            // ensure that the server has not expired
            serverConfigurationConfig.CheckExpirationDate();

            // check for proper number of request parameters
            if (cbRequest.Count < 4)
            {
               cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
               return;
            }

            // retrieve the request parameters
            Guid appKey = cbRequest.GetRequestParam(0).ParseGuid();
            if (appKey == Guid.Empty)
            {
               throw new InvalidLoginException();
            }

            string username = cbRequest.GetRequestParam(1).ParseString();
            DateTime clientLogonTime = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(2));
            object timezone_info = cbRequest.GetRequestParam(3);
            string timezoneid = GetTimeZoneId(timezone_info);

            //check if user is attempting to login with SSO
            string passwordHash = BeforeGetLoggedInUser(username);

            // logon the user
            LoggedInUser TorlaroLoggedInUser = LoginToServer(appKey, username, passwordHash, string.Empty, timezoneid);

            //Target process after successfully logged into Torlaro
            AfterGetLoggedInUser(cbResponse, TorlaroLoggedInUser, clientLogonTime);
         }
         catch (Exception ex)
         {
            cbResponse.ErrorText = ex.Message;
            CustomExceptionHandler.HandleException(ex, true);
         }
      }

      [RequestResponseAttribute("login")]
      internal void Login_GetIsSSOLoginEnabled(CBRequest cbRequest, ref CBResponse cbResponse)
      {
         // initialize vars
         bool ssoEnabled = false;

         try
         {
            ssoEnabled = ServerHelper.GetServerSetting(SystemLoggedInUser.mesaDAL, "Auth0_Enabled").ParseBoolean(false);
         }
         catch (Exception ex)
         {
            cbResponse.ErrorText = ex.Message;
         }

         cbResponse.InitRequestParams(1);
         cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParms_Login_IsSSOLoginEnabled.SSOEnabled, ssoEnabled);
      }

      /// <summary>
      /// Generates the logout request
      /// </summary>
      /// <param name="loggedInUser">The logged in user information</param>
      [RequestResponseAttribute("logout")]
      internal void Logout_Logout(LoggedInUser loggedInUser)
      {
         this.LogoutUser(loggedInUser);
      }

      /// <summary>
      /// Logs out the current session of the specified user in the cb_licensemanager table
      /// </summary>
      /// <param name="loggedInUser">The user to log out</param>
      private void LogoutUser(LoggedInUser loggedInUser)
      {
         if (loggedInUser != null && loggedInUser.SessionId != Guid.Empty)
         {
            // log out the specified user
            this.LogoutSessions(loggedInUser, loggedInUser.SessionId.ToString());
         }
      }

      /// <summary>
      /// Returns a LoggedInUserInfo instance with data from a session ID
      /// </summary>
      /// <param name="cbRequest">The request that is calling this method.  LoggedInUserInfoRequest is the one type of request
      /// parameter that is expected, and this method is expecting the first parameter to be a Guid representing a session id</param>
      /// <returns>A response that contains a LoggedInUserInfo instance, or an exception if the request failed</returns>
      /// <remarks>Currently this method does not get called by the CBClient.exe, but it could be used to get information about
      /// a specific user quickly, given their attached session id</remarks>
      internal void Admin_GetLoggedInUserInfoBySessionId(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
      {
         Guid sessionid = cbRequest.GetRequestParam(0).ParseGuid();

         LoggedInUserInfo loggedInUserInfo = null;

         cbResponse.InitRequestParams(1);
         cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParms_Admin_GetLoggedInUserInfoBySessionID.LoggedInUserInfo, loggedInUserInfo);
      }

      internal void Admin_GetLoggedInUserInfos(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
      {
         // SECURITY: Ensure user has rights to view the list of logged in users
         if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.LicenseManager))
         {
            cbResponse.ErrorText = "You do not have permission to view what users are currently logged in.";
            return;
         }

         ArrayList sesionInfoList = new ArrayList(this.GetSessionList(loggedInUser));

         cbResponse.InitRequestParams(1);
         cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParms_Admin_GetLoggedInUserInfo.LoggedInUserInfoArray, sesionInfoList);
      }

      private List<LoggedInUserInfo> GetSessionList(LoggedInUser loggedInUser)
      {
         // SECURITY: Ensure user has rights to view the list of logged in users
         if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.LicenseManager))
         {
            throw new SecurityException("You do not have rights to view logged in users.");
         }

         //run stored procedure
         // get some information about the user
         using (SqlDataReader sdrSessionInfo = loggedInUser.mesaDAL.RunProcReader("cb_LicenseManager_GetSessionList"))
         {
            if (sdrSessionInfo.HasRows)
            {
               //create list to hold these users
               List<LoggedInUserInfo> loggedInUserSessionInfo = new List<LoggedInUserInfo>();
               LoggedInUserInfo li;
               Guid currentUserId = Guid.Empty;
               string username, appkey, contactname;
               string loginname = null;

               while (sdrSessionInfo.Read())
               {
                  currentUserId = sdrSessionInfo["userid"].ParseGuid();
                  if(currentUserId != Guid.Empty)
                  {
                     username = sdrSessionInfo["username"].ParseString();
                     contactname = sdrSessionInfo["contactname"].ParseString();
                     appkey = sdrSessionInfo["applicationkey"].ParseString();
                     if (!String.IsNullOrEmpty(contactname))
                     {
                        loginname = contactname;
                     }
                     else
                     {
                        loginname = username;
                     }

                     li = new LoggedInUserInfo(loginname, currentUserId, appkey);
                     li.LastActivity = sdrSessionInfo["lastactivity"].ParseDate();
                     li.LoginTime = sdrSessionInfo["logindate"].ParseDate();
                     li.SessionId = sdrSessionInfo["sessionid"].ParseGuid();
                     loggedInUserSessionInfo.Add(li);
                  }
               }

               //return list
               return loggedInUserSessionInfo;
            }
         }

         return null;
      }

      /// <summary>
      /// Logs out the specified session
      /// </summary>
      /// <param name="cbRequest">The request that is calling this method.  The session ID to log out is the only request
      /// parameter that is expected</param>
      internal void Admin_LogoutUser(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
      {
         Guid sessionid = cbRequest.GetRequestParamGuid((int)RequestResponseParameters.RequestParms_Admin_LogOutUser.SessionID);

         // log them out
         this.LogoutSessions(loggedInUser, new List<Guid> { sessionid });
      }

      /// <summary>
      /// Logs out the specified sessions of the user in the cb_licensemanager table
      /// </summary>
      /// <param name="loggedInUser">The logged in user information</param>
      /// <param name="sessionIds">The list of session IDs to log out</param>
      private void LogoutSessions(LoggedInUser loggedInUser,
                                    List<Guid> sessionIds)
      {
         if (sessionIds == null || sessionIds.Count <= 0)
         {
            throw new System.ArgumentNullException("sessionIds", "Unable to log out the specified users.  No session IDs were provided");
         }

         //SECURITY: Ensure user has rights to log users out
         if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.LicenseManager))
         {
            throw new SecurityException("You do not have rights to log out users.");
         }

         //calculate the number of chars for the IN clause of our query
         StringBuilder sessionString = new StringBuilder();
         for (int i = 0; i < sessionIds.Count; i++)
         {
            if (sessionString.Length > 0)
            {
               sessionString.Append(",");
            }
            sessionString.Append(sessionIds[i]);

            if (sessionString.Length >= 7900)
            {
               this.LogoutSessions(loggedInUser, sessionString.ToString());
               sessionString.Length = 0;
            }
         }

         if (sessionString.Length > 0)
         {
            this.LogoutSessions(loggedInUser, sessionString.ToString());
         }
      }

      /// <summary>
      /// Logs out the specified sessions of the user in the cb_licensemanager table
      /// </summary>
      /// <param name="loggedInUser">The logged in user information</param>
      /// <param name="sessionIds">A comma delimited list of session IDs to log out</param>
      private void LogoutSessions(LoggedInUser loggedInUser,
                                    string sessionIds)
      {
         if (string.IsNullOrEmpty(sessionIds))
         {
            throw new System.ArgumentNullException("sessionIds", "Unable to log out the specified users.  No session IDs were provided");
         }

         SqlParameter[] sqlParms = new SqlParameter[1];
         sqlParms[0] = MesaDAL.MakeInParam("@sessionids", SqlDbType.VarChar, 8000, sessionIds);

         loggedInUser.mesaDAL.RunProc("cb_LicenseManager_LogoutSessions", sqlParms);
      }

      /// <summary>
      /// log out the user by setting the logoutdate to now
      /// </summary>
      /// <param name="userid">The user id to log out</param>
      /// <param name="appKey">The application key to log out, or empty for any application</param>
      private void LogoutUser(Guid userid,
                                string appKey)
      {
         if (userid == Guid.Empty)
         {
            throw new System.ArgumentNullException("userId", "Unable to login the user.  No user ID was provided.");
         }

         SqlParameter[] sqlParms = new SqlParameter[2];
         sqlParms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userid);
         sqlParms[1] = MesaDAL.MakeInParam("@appkey", SqlDbType.NVarChar, 255, DBNull.Value);
         if (!string.IsNullOrEmpty(appKey))
         {
            sqlParms[1].Value = appKey;
         }

         SystemLoggedInUser.mesaDAL.RunProc("cb_LicenseManager_LogoutUser", sqlParms);
      }

      /// <summary>
      /// Logs out all users, except for the current user that is accessing the method
      /// </summary>
      /// <param name="cbRequest">The request that is calling this method</param>
      internal void Admin_LogoutAllUsers(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
      {
         this.LogoutAllUsers(loggedInUser);
      }

      /// <summary>
      /// Logs out all users, except for the current user that is accessing the method
      /// </summary>
      private void LogoutAllUsers(LoggedInUser loggedInUser)
      {
         // SECURITY: Ensure user has rights to log out all the users
         if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.LicenseManager))
         {
            throw new SecurityException("You do not have rights to log out users.");
         }

         SqlParameter[] sqlParms = new SqlParameter[1];
         sqlParms[0] = MesaDAL.MakeInParam("@cursessionid", SqlDbType.UniqueIdentifier, 0, loggedInUser.SessionId);

         // Log out all the active users
         loggedInUser.mesaDAL.RunProc("cb_LicenseManager_LogoutAllUsers", sqlParms);
      }

      private DataSet LookupGetHierarchyRootPath(LoggedInUser loggedInUser, Guid objectID, int itemType)
      {
         DataSet ds = null;

         SqlParameter[] sqlParms = new SqlParameter[2];
         sqlParms[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectID);
         sqlParms[1] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType);

         loggedInUser.mesaDAL.RunProc("cb_Lookup_GetHierarchyRootPath", sqlParms, ref ds);

         return ds;
      }

      /// <summary>
      /// Retrieves the data for a root level path of a list view
      /// </summary>
      /// <param name="cbRequest">The request that is calling this method.  The first request parameter should be a Guid that
      /// represents the object ID of the hierarchical item to retrieve the root path for</param>
      /// <param name="cbResponse">The response to this method with the results</param>
      [RequestResponseAttribute("get")]
      internal void Get_LookupGetHierarchyRootPath(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
      {
         if (cbRequest.Count < 2)
         {
            cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
            return;
         }

         try
         {
            // Retrieve the request parameters
            Guid objectID = cbRequest.GetRequestParam(0).ParseGuid();
            int itemType = cbRequest.GetRequestParam(1).ParseInteger(-1);

            // Run our SP to return the full list of items
            DataSet ds = this.LookupGetHierarchyRootPath(loggedInUser, objectID, itemType);

            cbResponse.InitRequestParams(1);
            if (MesaUtilsBase.DSHasTableAndRowCount(ds, 0, 0))
               cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetHierarchyRootPath.RootPathDataSet, ds);
         }
         catch (Exception ex)
         {
            CustomExceptionHandler.HandleException(ex, true);
         }
      }

      private DataSet LookupGetHierarchyChildren(LoggedInUser loggedInUser, Guid objectID, int itemType)
      {
         DataSet ds = null;

         SqlParameter[] sqlParms = new SqlParameter[2];
         sqlParms[0] = MesaDAL.MakeInParam("@parentid", SqlDbType.UniqueIdentifier, 0, objectID);
         sqlParms[1] = MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType);

         loggedInUser.mesaDAL.RunProc("cb_Lookup_GetHierarchyChildren", sqlParms, ref ds);

         return ds;
      }

      /// <summary>
      /// Retrieves the data of a the list view
      /// </summary>
      /// <param name="cbRequest">The request that is calling this method.  The first request parameter should be a Guid that
      /// represents the object ID of the hierarchical item to retrieve the children list for</param>
      /// <param name="cbResponse">The response to this method with the results</param>
      [RequestResponseAttribute("get")]
      internal void Get_LookupGetHierarchyChildren(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
      {
         if (cbRequest.Count < 2)
         {
            cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
            return;
         }

         try
         {
            // Retrieve the request parameters
            Guid objectID = cbRequest.GetRequestParam(0).ParseGuid();
            int itemType = cbRequest.GetRequestParam(1).ParseInteger(-1);

            // Run our SP to return the full list of items
            DataSet ds = this.LookupGetHierarchyChildren(loggedInUser, objectID, itemType);

            cbResponse.InitRequestParams(1);
            if (MesaUtilsBase.DSHasTableAndRowCount(ds, 0, 0))
               cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParms_Get_GetHierarchyChildren.ChildrenDataSet, ds);
         }
         catch (Exception ex)
         {
            CustomExceptionHandler.HandleException(ex, true);
         }
      }

      /// <summary>
      /// Adds a mail merge and submits a batch job to process it.
      /// </summary>
      private void SubmitMailMergeBatch(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse, string batchDesc)
      {
         // create a new mail merge batch job
         CBBatchJobMailMerge batchMailMerge = this.cbBatchQueue.GetNewBatchJobMailMerge(batchDesc);
         if (batchMailMerge == null)
         {
            cbResponse.ErrorText = "Unable to create the mail merge batch job.";
            return;
         }

         batchMailMerge.MergeDestination = cbRequest.GetRequestParamEnum((int)RequestResponseParameters.RequestParms_Run_RunBatchMailMerge.MergeDestination, MergeDestination.Email);
         batchMailMerge.ResultSetId = cbRequest.GetRequestParamGuid((int)RequestResponseParameters.RequestParms_Run_RunBatchMailMerge.ResultSetId);
         int totalRecords = this.FindResultsGetCount(loggedInUser, batchMailMerge.ResultSetId);
         string savedFilePath = string.Empty;

         if (batchMailMerge.MergeDestination == MergeDestination.Email)
         {
            batchMailMerge.TemplateId = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParms_Run_RunBatchMailMerge.TemplateId, -1);
            batchMailMerge.EmailAddressFieldID = cbRequest.GetRequestParamString((int)RequestResponseParameters.RequestParms_Run_RunBatchMailMerge.EmailAddressFieldID);
            batchMailMerge.EmailDisplayNameFieldID = cbRequest.GetRequestParamString((int)RequestResponseParameters.RequestParms_Run_RunBatchMailMerge.EmailDisplayNameFieldID);
            batchMailMerge.SenderEmailAddress = cbRequest.GetRequestParamString((int)RequestResponseParameters.RequestParms_Run_RunBatchMailMerge.SenderEmailAddress);
            batchMailMerge.EmailSender = cbRequest.GetRequestParamString((int)RequestResponseParameters.RequestParms_Run_RunBatchMailMerge.EmailSender);
            batchMailMerge.EmailSubject = cbRequest.GetRequestParamString((int)RequestResponseParameters.RequestParms_Run_RunBatchMailMerge.EmailSubject);
         }
         else if (batchMailMerge.MergeDestination == MergeDestination.HardCopy)
         {
            batchMailMerge.Template = cbRequest.GetRequestParam(3) as MergeTemplateInfo;
            // we need to generate a file path here to save the file to in the Mail Merger.  We'll use the GetTempFileName utility to make sure it's unqiue
            savedFilePath = System.IO.Path.GetTempFileName();
            batchMailMerge.FilePath = savedFilePath;
         }


         // put together the mail merge information stuff
         int mailMergeId = this.MailMergeStarted(loggedInUser, batchDesc, totalRecords, savedFilePath);
         batchMailMerge.MailMergeId = mailMergeId;
         cbResponse.ErrorText = this.cbBatchQueue.SubmitBatchJob(loggedInUser, batchMailMerge);
         if (string.IsNullOrEmpty(cbResponse.ErrorText))
         {
            // No error, set the mail merge id in the response object for the client to retrieve shortly
            cbResponse.InitRequestParams(2);
            cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParms_Run_RunBatchMailMerge.MailMergeId, mailMergeId);
            cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParms_Run_RunBatchMailMerge.MailMergeAndQueueJobId, batchMailMerge.Id);
         }
      }

      /// <summary>
      /// adds the mail merge to this instance
      /// </summary>
      /// <param name="totalRecords">The total records to be merged </param>
      /// <param name="description">The description of the mail merge</param>
      /// <returns>The id of the mail merge added</returns>
      private int MailMergeStarted(LoggedInUser loggedInUser, string description, int totalRecords, string filePath)
      {
         SqlParameter[] sqlParms = new SqlParameter[5];
         sqlParms[0] = MesaDAL.MakeInParam("@desc", SqlDbType.NVarChar, 255, description);
         sqlParms[1] = MesaDAL.MakeInParam("@totalrecords", SqlDbType.Int, 0, totalRecords);
         sqlParms[2] = MesaDAL.MakeInParam("@filePath", SqlDbType.NVarChar, FORMULABATCHSIZE, filePath);
         sqlParms[3] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
         sqlParms[4] = MesaDAL.MakeOutParam("@mergeid", SqlDbType.Int, 0);

         loggedInUser.mesaDAL.RunProc("cb_MailMergeInfo_AddMailMerge", sqlParms);

         return sqlParms[4].Value.ParseInteger(-1);
      }

      // Get the status of a mail merge routine running. This function takes into account the ability of CBServer
      // to handle multiple mailmerges and allows the client to register for the specific mailmerge that it's requested
      // status for.
      // Take in input the ID of the mail merge we want status for
      // Returns: Array of data tables that contain the mail merge status:
      // DataTable 0 has column NumRecords
      // DataTable 1 has columns fieldid, fieldcontent, fieldcaption, fieldoccurs, fieldoccursvalue
      // DataTable 2 has columns fieldid, fieldcontent, fieldcaption, fieldoccurs, fieldoccursvalue
      // where fieldid will always be "DOCUMENT"
      // Update:
      // Clients need status whether they're completing a merge immediately or submitting a new merge job
      [RequestResponseAttribute("get")]
      internal void Get_GetMailMergeStatus(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
      {
         if (cbRequest.Count < 2)
         {
            cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
            return;
         }

         int mailMergeId = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_GetMailMergeStatus.MailMergeId, -1);
         int lastRow = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_GetMailMergeStatus.LastStatusRow, -1);
         if (mailMergeId < 0)
         {
            throw new Exception("Invalid mail merge ID provided");
         }

         try
         {
            DataSet ds = this.GetMailMergeStatus(loggedInUser, mailMergeId, lastRow);
            cbResponse.InitRequestParams(1);
            if (MesaUtilsBase.DSHasTableAndRowCount(ds, 0, 0))
            {
               cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParms_Run_RunAndViewMailMerge.MailMergeId, ds);
            }
         }
         catch (Exception ex)
         {
            CustomExceptionHandler.HandleException(ex, true);
         }
      }

      /// <summary>
      /// Helper function that returns information about the status of a mail merge
      /// </summary>
      private DataSet GetMailMergeStatus(LoggedInUser loggedInUser, int mailMergeId, int lastStatusRowId)
      {
         DataSet ds = null;

         SqlParameter[] sqlParms = new SqlParameter[2];
         sqlParms[0] = MesaDAL.MakeInParam("@mergeId", SqlDbType.Int, 0, mailMergeId);
         sqlParms[1] = MesaDAL.MakeInParam("@lastStatusRow", SqlDbType.Int, 0, lastStatusRowId);


         loggedInUser.mesaDAL.RunProc("cb_MailMergeInfo_GetStatus", sqlParms, ref ds);

         return ds;
      }

      /// <summary>
      /// Downloads part of a mail merge result file
      /// </summary>
      /// <param name="cbRequest">The request from the client, which contains the mail merge id and 
      /// the next byte to read as parameters</param>
      /// <param name="cbResponse">The response back to the client, which includes the file contents</param>
      [RequestResponseAttribute("get")]
      internal void Get_MailMergeDownloadFile(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
      {
         if(cbRequest.Count < 2)
         {
            cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
            return;
         }

         try
         {
            // Get our request parameters
            int mailMergeId = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_MailMergeDownloadFile.MailMergeId, -1);
            long nextByte = (long)cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Get_MailMergeDownloadFile.NextByteToRead);

            MesaFile mf = new MesaFile();
            string filePath = this.GetMailMergeFilePath(loggedInUser, mailMergeId);
            int bufferSize = 100000;

            // Open the file as a filestream and read from it
            using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
               if(nextByte < fs.Length)
               {
                  mf.BytesRemaining = (fs.Length - nextByte);
                  mf.FileSize = fs.Length;

                  // Make sure that our buffer is big enough, otherwise read the number of bytes remaining
                  if (bufferSize > mf.BytesRemaining)
                  {
                     bufferSize = (int)mf.BytesRemaining;
                  }
                  byte[] buf = new byte[bufferSize];

                  // Move to the file position needed, and read in some bytes
                  fs.Position = nextByte;
                  mf.BytesRead = fs.Read(buf, 0, bufferSize);
                  mf.FileContents_Bytes = buf;
               }
            }

            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParams_Get_MailMergeDownloadFile.MailMergeFileResult, mf);
         }
         catch (Exception ex)
         {
            CustomExceptionHandler.HandleException(ex, true);
         }
      }

      /// <summary>
      /// Retrieves the file path on the server for a given mail merge id
      /// </summary>
      /// <param name="mailMergeId">The mail merge id to retrieve</param>
      private string GetMailMergeFilePath(LoggedInUser loggedInUser, int mailMergeId)
      {
         SqlParameter[] sqlParms = new SqlParameter[1];
         sqlParms[0] = MesaDAL.MakeInParam("@mailMergeId", SqlDbType.Int, 0, mailMergeId);
         return loggedInUser.mesaDAL.ExecuteScalarProc("cb_MailMergeInfo_GetFilePath", sqlParms).ParseString();
      }

      /// <summary>
      /// Return binary image data to the client on request, one block at a time.
      /// </summary>
      /// <param name="cbRequest">The image pointer, the next byte to read and the number of bytes to read.</param>
      /// <param name="cbResponse">The response that gets populated with the results</param>
      [RequestResponseAttribute("get")]
      internal void Get_MailMergeDownloadImage(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
      {
         try
         {
            // Retrieve the request parameters.
            CBRequestBase.ValidateRequest(cbRequest, 3);
            byte[] imagePtr = cbRequest.GetRequestParam(0) as byte[];
            long nextByteToRead = (long)cbRequest.GetRequestParam(1);
            int bytesToRead = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_MailMergeDownloadImage.BytesToRead, -1);

            MesaFile imageFile = this.MailMergeGetImage(loggedInUser, (byte[])imagePtr, nextByteToRead, bytesToRead);

            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParams_Get_MailMergeDownloadImage.MailMergeDownloadImageResult, imageFile);
         }
         catch (Exception ex)
         {
            CustomExceptionHandler.HandleException(ex, true);
         }
      }

      [RequestResponseAttribute("get")]
      internal void Get_MailMergeImageInfo(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
      {
         try
         {
            // Retrieve the request parameters.
            CBRequestBase.ValidateRequest(cbRequest, 2);
            int templateId = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_MailMergeImageInfo.TemplateId, -1);
            int imageID = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_MailMergeImageInfo.ImageId, -1);

            string imageName;
            long imageSize;
            byte[] imagePtr = this.GetImageInfo(loggedInUser, imageID, out imageName, out imageSize);

            cbResponse.InitRequestParams(3);
            cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParams_Get_MailMergeImageInfo.ImagePointerResult, imagePtr);
            cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParams_Get_MailMergeImageInfo.ImageName, imageName);
            cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParams_Get_MailMergeImageInfo.ImageSize, imageSize);
         }
         catch (Exception ex)
         {
            CustomExceptionHandler.HandleException(ex, true);
         }
      }

      /// <summary>
      /// Execute the procedure to retrieve the image from the data on the server.
      /// </summary>
      /// <param name="imagePtr">The unique identifier to the image in the database.</param>
      /// <param name="nextByte">The byte to start reading from.</param>
      /// <param name="bufferSize">The number of bytes to read.</param>
      /// <param name="bytesRead">The number of read bytes.</param>
      /// <returns>A byte array holding the portion of the image.</returns>
      private byte[] RetrieveImageFromSql(LoggedInUser loggedInUser, 
                                             byte[] imagePtr, 
                                             long nextByte, 
                                             int bufferSize, 
                                             out int bytesRead)
      {
         bytesRead = 0;
         SqlParameter[] sqlParms = new SqlParameter[3];
         sqlParms[0] = MesaDAL.MakeInParam("@pointer", SqlDbType.Binary, 16, imagePtr);
         sqlParms[1] = MesaDAL.MakeInParam("@offset", SqlDbType.Int, 0, nextByte);
         sqlParms[2] = MesaDAL.MakeInParam("@size", SqlDbType.Int, 0, bufferSize);

         DataSet ds = null;
         loggedInUser.mesaDAL.RunProc("cb_MailMergeTemplates_RetrieveImage", sqlParms, ref ds);
         byte[] data = ds.Tables[0].Rows[0]["binarydata"] as byte[];
         bytesRead = data.Length;
         return data;
      } // RetrieveImageFromSQL


      /// <summary>
      /// Get image name, size and data pointer.
      /// </summary>
      /// <param name="imageId"></param>
      /// <param name="imageName"></param>
      /// <param name="imageSize"></param>
      private byte[] GetImageInfo(LoggedInUser loggedInUser, 
                                    int imageId, 
                                    out string imageName, 
                                    out long imageSize)
      {
         SqlParameter[] sqlParms = new SqlParameter[4];
         sqlParms[0] = MesaDAL.MakeInParam("@imageid", SqlDbType.Int, 0, imageId);
         sqlParms[1] = MesaDAL.MakeOutParam("@pointer", SqlDbType.Binary, 16);
         sqlParms[2] = MesaDAL.MakeOutParam("@imagename", SqlDbType.VarChar, 255);
         sqlParms[3] = MesaDAL.MakeOutParam("@datasize", SqlDbType.BigInt, 0);

         loggedInUser.mesaDAL.RunProc("cb_MailMergeTemplates_GetImageInfo", sqlParms);
         
         imageName = sqlParms[2].Value.ParseString();
         imageSize = sqlParms[3].Value.ParseInteger(-1);

         return sqlParms[1].Value as byte[];
      }

      internal MesaFile MailMergeGetImage(LoggedInUser loggedInUser,
         byte[] imagePtr,
         long nextByte,
         int byteToRead)
      {
         // Return the image file and information about it.
         MesaFile imageFile = new MesaFile();

         int bytesRead = -1;
         byte[] buf = this.RetrieveImageFromSql(loggedInUser, (byte[])imagePtr, nextByte, byteToRead, out bytesRead);

         imageFile.BytesRead = bytesRead;
         imageFile.FileContents_Bytes = buf;

         return imageFile;
      } // MailMergeGetImage

      internal string MailMergeSaveImage(LoggedInUser loggedInUser, int imageId, out string imageName)
      {
         string filePath = string.Empty;
         imageName = string.Empty;

         try
         {
            long imageSize;
            byte[] imagePtr = this.GetImageInfo(loggedInUser, imageId, out imageName, out imageSize);

            if(imagePtr == null)
               throw (new Exception("Unable to find the template image on the server"));

            long imageStreamLength = imageSize;
            long imageStreamPosition = 0;
            int bytesToRead = 32768;

            int numBytes = (int)Math.Min(bytesToRead, imageSize);
            MesaFile mf = this.MailMergeGetImage(loggedInUser, imagePtr, imageStreamPosition, numBytes);
            if(mf == null || mf.BytesRead <= 0)
            {
               throw (new Exception("Unable to find the template image on the server"));
            }
            string ext = System.IO.Path.GetExtension(imageName);
            string tempName = string.Format("{0}{1}", Guid.NewGuid(), ext);

            filePath = GetMailTempAttachmentPath(loggedInUser.UserId, tempName);

            using(FileStream fs = System.IO.File.Open(filePath, System.IO.FileMode.Create))
            {
               if(fs == null)
                  throw (new Exception("Could not save template image to directory"));

               // Write the first block.
               fs.Position = imageStreamPosition;
               fs.Write(mf.FileContents_Bytes, 0, (int)mf.BytesRead);
               imageStreamPosition += mf.BytesRead;
               imageStreamLength -= mf.BytesRead;

               // And loop through the remaining blocks, until the whole image has been read.
               while (imageStreamLength > 0)
               {
                  // Retrieve the next block.
                  numBytes = (int)Math.Min(bytesToRead, imageStreamLength);
                  mf = this.MailMergeGetImage(loggedInUser, imagePtr, imageStreamPosition, numBytes);
                  if(mf.BytesRead <= 0)
                  {
                     break;
                  }
                  fs.Position = imageStreamPosition;
                  fs.Write(mf.FileContents_Bytes, 0, (int)mf.BytesRead);
                  imageStreamPosition += mf.BytesRead;
                  imageStreamLength -= mf.BytesRead;
               } // While loop
            } // Using
         }
         catch(Exception ex)
         {
            filePath = string.Empty;
            CustomExceptionHandler.HandleException(ex);
         }

         return filePath;
      }

      /// <summary>
      /// Performs an on the fly mail merge of a search results report.  Generates no logs or progress bars at all
      /// </summary>
      /// <param name="cbRequest">The request that is calling this method.  The FindResultsObjectId is expected for the first
      /// request parameter, and the MailMergeTemplateID should be in the second request parameter</param>
      /// <param name="cbResponse">The response to this method, which will include file contents as to where the mail merged
      /// file was saved on the server.  The client will use this file path to download the file with Get_MailMergeDownloadFile</param>
      [RequestResponseAttribute("get")]
      internal void Get_MailMergeBasic(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
      {
         if (cbRequest.Count < 2)
         {
            cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
            return;
         }

         try
         {
            // Retrieve the request parameters
            Guid objectId = cbRequest.GetRequestParamGuid((int)RequestResponseParameters.RequestParams_Get_MailMergeBasic.FindResultsId);
            int templateId = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_MailMergeBasic.MailMergeTemplateId, -1);

            MergeTemplateInfo response = this.MailMergeBasic(loggedInUser, objectId, templateId);

            //initialize our new response
            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParams_Get_MailMergeBasic.MailMergeBasicResult, response);
         }
         catch (Exception ex)
         {
            CustomExceptionHandler.HandleException(ex, true);
         }
      }


      /// <summary>
      /// An on the fly mail merge
      /// </summary>
      /// <param name="templateId">The mail merge template</param>
      /// <param name="objectId">The object id of the find results to merge</param>
      private MergeTemplateInfo MailMergeBasic(LoggedInUser loggedInUser, Guid objectId, int templateId)
      {
         Guid findResultsId = Guid.Empty;
         this.ReportUploadResults(loggedInUser, ref findResultsId, objectId.ToString());
         MailMergeCore newMail = new MailMergeCore(templateId, findResultsId, -1, this, loggedInUser);
         return newMail.PerformSingleMerge();
      }

      /// <summary>
      /// Returns the mail merge template information for a given template id
      /// </summary>
      /// <param name="cbRequest">The request that is calling this method.  The first request parameter should be an integer
      /// detailing the template id to include</param>
      /// <param name="cbResponse">The response to this method with the results</param>
      [RequestResponseAttribute("get")]
      internal void Get_MailMergeGetTemplate(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
      {
         if (cbRequest.Count < 1)
         {
            cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
            return;
         }

         int templateId = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_MailMergeGetTemplate.TemplateId, -1);
         if (templateId < 0)
         {
            throw new Exception("Invalid template ID provided");
         }
         try
         {
            MergeTemplateInfo templateInfo = this.MailMergeGetTemplate(loggedInUser, templateId);
            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam((int)RequestResponseParameters.RequestParams_Get_MailMergeGetTemplate.MailMergeTemplateInfo, templateInfo);
         }
         catch (Exception ex)
         {
            CustomExceptionHandler.HandleException(ex, true);
         }
      }

      internal MergeTemplateInfo MailMergeGetTemplate(LoggedInUser loggedInUser, int templateid)
      {
         //create template
         DataSet ds = null;
         SqlParameter[] sqlParms = new SqlParameter[1];
         sqlParms[0] = MesaDAL.MakeInParam("@templateid", SqlDbType.Int, 0, templateid);
         loggedInUser.mesaDAL.RunProc("cb_MailMergeTemplates_Get", sqlParms, ref ds);
         List<MergeTemplateInfo> templates = new MergeTemplateInfoAdapter(new MergeTemplateInfo()).Fill(ds, false);

         // check for results and return template
         if (templates.Count == 1)
            return templates[0];

         return null;

      }

   }

}
