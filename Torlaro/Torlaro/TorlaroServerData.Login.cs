/*
 * Merges duplicate dependent rows of a SQL Server table, and runs login and session setup for
 * client requests. The duplicate merge runs three steps in a fixed order. FindDuplicateDependents
 * groups rows into a DuplicateResults result set and picks one kept row per group.
 * MergeDependentObjectColumns then fills empty columns of the kept rows from their duplicates, and
 * RemoveDuplicateDependents deletes the duplicates. Login_Login checks the client's application
 * key and credentials, opens a session through LoginToServer, and then AfterGetLoggedInUser
 * prepares the supporting databases and fills the response slots. SystemLoggedInUser's connection
 * does the license and credential lookups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using CBRequestResponse;
using AlvaNo;

using MesaUtilities;
using Mesa;

namespace Torlaro
{
    public partial class TorlaroServerData : IDisposable
    {
        #region Table Duplicates

        /// <summary>
        /// Merges duplicate dependent rows of the selected table.
        /// </summary>
        private void MergeDependentObjects(LoggedInUser loggedInUser, LookupData relatedList, Guid mergeResultsId, int objectType, string tableName
            , string primaryColumn, List<int> matchFields, int minGroup, int maxGroup)
        {
            // Both checks run before any SQL is built, because the table and column names are
            // pasted straight into the statements.
            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(primaryColumn))
            {
                throw new Exception("No table information was provided for the merge");
            }
            if (matchFields == null || matchFields.Count <= 0)
            {
                throw new Exception("No duplicate match columns were provided for the merge");
            }

            // columnList holds the temp table column definitions, basicList the bare names for
            // INSERT, SELECT and GROUP BY, and compareList the join conditions. For a matched
            // column "name", they gain " , name <its SQL type> ", " , name " and " AND
            // ISNULL(M.name, '') = ISNULL(T.name, '') ".
            StringBuilder columnList = new StringBuilder();
            StringBuilder basicList = new StringBuilder();
            StringBuilder compareList = new StringBuilder();
            List<string> valuesToMerge = new List<string>();

            List<SchemaItem> lstFields = DataDictionary.GetFields(loggedInUser.mesaDAL, objectType);
            SchemaItem item = null;

            // Each field that has a column goes to exactly one side. Fields whose ItemType is in
            // matchFields decide what counts as a duplicate. Every other field becomes a column
            // whose value may be copied into the kept row.
            for (int i = 0; i < lstFields.Count; i++)
            {
                item = lstFields[i];
                if (!string.IsNullOrEmpty(item.ColumnName))
                {
                    if (matchFields.Contains(item.ItemType))
                    {
                        columnList.AppendFormat(" , {0} {1} ", item.ColumnName, item.GetSqlTypeString());
                        basicList.AppendFormat(" , {0} ", item.ColumnName);
                        compareList.AppendFormat(" AND ISNULL(M.{0}, '') = ISNULL(T.{0}, '') ", item.ColumnName);
                    }
                    else
                    {
                        valuesToMerge.Add(item.ColumnName);
                    }
                }
            }

            // Mask rows also carry maskid, which the field list does not supply, so it is added to
            // the merged columns.
            if (objectType == (int)MesaTypes.DataTypes.Mask)
            {
                valuesToMerge.Add("maskid");
            }

            // find the duplicates
            Guid resultsId = FindDuplicateDependents(loggedInUser, relatedList, mergeResultsId, tableName, primaryColumn, columnList, basicList
                , compareList, minGroup, maxGroup);

            // Column values are merged before the removal, because the merge reads them from the
            // duplicate rows that the removal then deletes.
            if (resultsId != Guid.Empty)
            {
                MergeDependentObjectColumns(loggedInUser, tableName, primaryColumn, valuesToMerge, resultsId);
                RemoveDuplicateDependents(loggedInUser, tableName, primaryColumn, resultsId);
            }
        }

        /// <summary>
        /// Finds duplicate dependent rows and records them in the duplicate results.
        /// </summary>
        private Guid FindDuplicateDependents(LoggedInUser loggedInUser, LookupData relatedList, Guid mergeResultsId, string tableName, string primaryColumn, StringBuilder columnList, StringBuilder basicList, StringBuilder compareList
            , int minGroup, int maxGroup)
        {
            // This new id names the DuplicateResults set that the later merge and delete steps
            // read, so the caller receives it as the return value.
            Guid resultId = Guid.NewGuid();

            StringBuilder sbWork = new StringBuilder();

            // The temp table is dropped first in case an earlier batch on the same connection left
            // one behind. A second CREATE would fail otherwise.
            sbWork.Append(" IF OBJECT_ID('tempdb..#DependentMerge') IS NOT NULL ");
            sbWork.Append(" DROP TABLE #DependentMerge ");

            sbWork.Append(" CREATE TABLE #DependentMerge ( ");
            sbWork.Append(" relatedid uniqueidentifier ");
            sbWork.Append(" ,mergeid uniqueidentifier ");
            // groupid is an IDENTITY column, so each group of duplicates kept by the HAVING clause
            // gets its own number. That number links the group's DuplicateResults rows back to it.
            sbWork.Append(" ,groupid int IDENTITY ");
            sbWork.AppendFormat(" {0} ) ", columnList);

            sbWork.Append(" INSERT INTO #DependentMerge ");
            sbWork.AppendFormat(" (relatedid {0} )", basicList);
            sbWork.AppendFormat(" SELECT relatedid {0} ", basicList);
            sbWork.AppendFormat(" FROM {0} ", tableName);

            // An explicit relatedList limits the scan to those parent ids. Without one, a
            // non-empty mergeResultsId limits it to the items of an earlier result set within the
            // groupid range. With neither, the whole table is grouped.
            if (relatedList != null && relatedList.Count > 0)
            {
                sbWork.Append(" WHERE relatedid IN ( ");

                for (int i = 0; i < relatedList.Count; i++)
                {
                    if (i > 0)
                    {
                        sbWork.Append(", ");
                    }
                    // Each id is written into the IN list as a quoted literal, one per entry,
                    // separated by commas.
                    sbWork.AppendFormat(" '{0}' ", relatedList[i].GuidId);
                }
                sbWork.Append(" ) ");
            }
            else
            {
                if (mergeResultsId != Guid.Empty)
                {
                    sbWork.Append(" INNER JOIN DuplicateResults ");
                    sbWork.Append(" ON mergeitemid = relatedid ");
                    sbWork.AppendFormat(" WHERE resultsetid = '{0}' ", mergeResultsId);
                    // @minGroup and @maxGroup only appear in this branch, but they are always
                    // supplied as parameters below.
                    sbWork.AppendFormat(" AND groupid >= @minGroup ", new object[] { });
                    sbWork.AppendFormat(" AND groupid <= @maxGroup ", new object[] { });
                }
            }

            // Grouping by relatedid plus the matched columns means rows only count as duplicates
            // under the same parent. HAVING COUNT(*) > 1 drops single rows. For example, three
            // child rows of one parent with equal matched values form one group of three.
            sbWork.AppendFormat(" GROUP BY relatedid {0} ", basicList);
            sbWork.Append(" HAVING COUNT(*) > 1 ");

            // Every table row that matches a group is recorded under the new result set with that
            // group's number. NULLs compare as empty on both relatedid and the matched columns, so
            // rows that differ only by NULL versus empty match.
            sbWork.Append(" INSERT INTO DuplicateResults ");
            sbWork.Append(" (userid, resultsetid, groupid, objectid) ");
            sbWork.AppendFormat(" SELECT @userid, @resultid, M.groupid, T.{0} ", primaryColumn);
            sbWork.Append(" FROM #DependentMerge M ");
            sbWork.AppendFormat(" INNER JOIN {0} T ", tableName);
            sbWork.Append(" ON ISNULL(T.relatedid, @empty) = ISNULL(M.relatedid, @empty) ");
            sbWork.Append(compareList);

            // The first choice of kept row is a member whose itemtype is set. This join compares
            // relatedid without ISNULL, so groups with a NULL relatedid get no kept row here and
            // fall through to the next update.
            sbWork.Append(" UPDATE M ");
            sbWork.Append(" SET M.mergeid = D.objectid ");
            sbWork.Append(" FROM #DependentMerge M ");
            sbWork.Append(" INNER JOIN DuplicateResults D ");
            sbWork.Append(" ON D.groupid = M.groupid ");
            sbWork.AppendFormat(" INNER JOIN {0} T ", tableName);
            sbWork.AppendFormat(" ON T.{0} = D.objectid ", primaryColumn);
            sbWork.AppendFormat(" AND T.relatedid = M.relatedid ", new object[] { });
            sbWork.Append(" WHERE D.resultsetid = @resultid ");
            sbWork.Append(" AND T.itemtype IS NOT NULL ");


            // Any group still without a kept row takes any one of its recorded rows.
            sbWork.Append(" UPDATE M ");
            sbWork.Append(" SET M.mergeid = D.objectid ");
            sbWork.Append(" FROM #DependentMerge M ");
            sbWork.Append(" INNER JOIN DuplicateResults D ");
            sbWork.Append(" ON D.groupid = M.groupid ");
            sbWork.Append(" WHERE D.resultsetid = @resultid ");
            sbWork.Append(" AND M.mergeid IS NULL ");

            // Every recorded row of a group now points at that group's kept row through
            // mergeitemid. The column merge and the final delete both rely on this.
            sbWork.Append(" UPDATE D ");
            sbWork.Append(" SET D.mergeitemid = M.mergeid ");
            sbWork.Append(" FROM #DependentMerge M ");
            sbWork.Append(" INNER JOIN DuplicateResults D ");
            sbWork.Append(" ON D.groupid = M.groupid ");
            sbWork.Append(" WHERE D.resultsetid = @resultid ");

            // This removes the kept row itself, and every row whose itemtype is set, from the
            // result set. Only the remaining rows are deleted later. For example, in group A
            // (itemtype NULL), B (itemtype set), C (NULL), B is kept, and A and C stay listed to
            // be merged into B and deleted.
            sbWork.Append(" DELETE D ");
            sbWork.Append(" FROM #DependentMerge M ");
            sbWork.Append(" INNER JOIN DuplicateResults D ");
            sbWork.Append(" ON D.groupid = M.groupid ");
            sbWork.AppendFormat(" INNER JOIN {0} T ", tableName);
            sbWork.AppendFormat(" ON T.{0} = D.objectid ", primaryColumn);
            sbWork.Append(" AND ISNULL(T.relatedid, @empty) = ISNULL(M.relatedid, @empty) ");
            sbWork.Append(" WHERE D.resultsetid = @resultid ");
            sbWork.Append(" AND (D.objectid = D.mergeitemid OR T.itemtype IS NOT NULL) ");
            sbWork.Append(" DROP TABLE #DependentMerge ");

            // The user id, result set id, empty guid and group range are passed as parameters. The
            // table and column names are already part of the text.
            SqlParameter[] args = new SqlParameter[5];
            args[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
            args[1] = MesaDAL.MakeInParam("@resultid", SqlDbType.UniqueIdentifier, 0, resultId);
            args[2] = MesaDAL.MakeInParam("@empty", SqlDbType.UniqueIdentifier, 0, Guid.Empty);
            args[3] = MesaDAL.MakeInParam("@minGroup", SqlDbType.Int, 0, minGroup);
            args[4] = MesaDAL.MakeInParam("@maxGroup", SqlDbType.Int, 0, maxGroup);

            loggedInUser.mesaDAL.RunWork(sbWork.ToString(), args);

            return resultId;
        }

        /// <summary>
        /// Copies missing column values from the duplicates into the kept rows.
        /// </summary>
        private void MergeDependentObjectColumns(LoggedInUser loggedInUser, string tableName, string primaryColumn, List<string> valuesToMerge, Guid resultsId)
        {
            // Each column gets its own UPDATE, so a value is only copied when the kept row's
            // column is NULL and the duplicate's value has a non-zero DATALENGTH. An existing
            // value on the kept row is never overwritten.
            if (valuesToMerge != null && valuesToMerge.Count > 0)
            {
                StringBuilder sbWork = new StringBuilder();
                string colName = string.Empty;

                for (int i = 0; i < valuesToMerge.Count; i++)
                {
                    colName = valuesToMerge[i];

                    sbWork.Length = 0;

                    sbWork.AppendFormat(" UPDATE Tprime ", new object[] { });
                    sbWork.AppendFormat(" SET Tprime.{0} = Tdata.{0} ", colName);
                    sbWork.AppendFormat(" FROM DuplicateResults D ", new object[] { });
                    sbWork.AppendFormat(" INNER JOIN {0} Tprime ", tableName);
                    // Tprime is the kept row, found through mergeitemid. Tdata is a duplicate,
                    // found through objectid. The kept row was taken out of the result set, so the
                    // two are never the same row. When several duplicates have a value, one of
                    // them is used.
                    sbWork.AppendFormat(" ON Tprime.{0} = D.mergeitemid ", primaryColumn);
                    sbWork.AppendFormat(" INNER JOIN {0} Tdata ", tableName);
                    sbWork.AppendFormat(" ON Tdata.{0} = D.objectid ", primaryColumn);
                    sbWork.AppendFormat(" WHERE D.resultsetid = @resultid ", new object[] { });
                    sbWork.AppendFormat(" AND Tprime.{0} IS NULL ", colName);
                    sbWork.AppendFormat(" AND DATALENGTH(Tdata.{0}) > 0 ", colName);

                    SqlParameter[] args = new SqlParameter[1];
                    args[0] = MesaDAL.MakeInParam("@resultid", SqlDbType.UniqueIdentifier, 0, resultsId);

                    loggedInUser.mesaDAL.RunWork(sbWork.ToString(), args);
                }
            }
        }

        /// <summary>
        /// Deletes the duplicate rows and clears the duplicate results.
        /// </summary>
        private void RemoveDuplicateDependents(LoggedInUser loggedInUser, string tableName, string primaryColumn, Guid resultsId)
        {
            StringBuilder sbWork = new StringBuilder();

            // This deletes every table row still listed in the result set. Those are the
            // duplicates that are neither the kept row nor rows with an itemtype.
            sbWork.AppendFormat(" DELETE T ", new object[] { });
            sbWork.AppendFormat(" FROM DuplicateResults D ", new object[] { });
            sbWork.AppendFormat(" INNER JOIN {0} T ", tableName);
            sbWork.AppendFormat(" ON T.{0} = D.objectid ", primaryColumn);
            sbWork.AppendFormat(" WHERE D.resultsetid = @resultid ", new object[] { });

            SqlParameter[] args = new SqlParameter[1];
            args[0] = MesaDAL.MakeInParam("@resultid", SqlDbType.UniqueIdentifier, 0, resultsId);
            loggedInUser.mesaDAL.RunWork(sbWork.ToString(), args);

            // The result set is cleared after the delete, because the delete finds its rows
            // through DuplicateResults.
            DuplicatesClearResults(loggedInUser, resultsId, Guid.Empty);
        }

        /// <summary>
        /// Merge individual reference fields together
        /// replacing identified ids with a new id in 
        /// the relevant object tables.
        /// </summary>
        private void MergeLookupFields(LoggedInUser loggedInUser, LookupData oldIds, Guid newId)
        {
            // Nothing runs when the id list is null or empty, or when the target id is empty.
            if (oldIds != null && oldIds.Count > 0 && newId != Guid.Empty)
            {
                // The ids are sent as comma-separated text in batches. A batch is flushed once it
                // reaches 7900 characters, which keeps each call inside the 8000-character @oldIds
                // parameter.
                StringBuilder sbUpdateIds = new StringBuilder(8000);

                for (int i = 0; i < oldIds.Count; i++)
                {
                    if (sbUpdateIds.Length > 0)
                    {
                        sbUpdateIds.Append(",");
                    }

                    sbUpdateIds.Append(oldIds[i].GuidId);

                    if (sbUpdateIds.Length >= 7900)
                    {
                        MergeLookupFields(loggedInUser, sbUpdateIds.ToString(), newId);
                        sbUpdateIds.Length = 0;
                    }
                }

                // This sends the last partial batch. Without it, any ids added after the final
                // flush would never be merged.
                if (sbUpdateIds.Length > 0)
                {
                    MergeLookupFields(loggedInUser, sbUpdateIds.ToString(), newId);
                }
            }
        }

        /// <summary>
        /// Merge individual reference fields together
        /// replacing identified ids with a new id in 
        /// the relevant object tables.
        /// </summary>
        private void MergeLookupFields(LoggedInUser loggedInUser, string oldIds, Guid newId)
        {
            // Errors are logged by the handler, which rethrows them to the caller.
            try
            {
                // The stored procedure receives the whole comma-separated batch in one
                // VarChar(8000) parameter, along with the replacement id.
                if (!string.IsNullOrEmpty(oldIds) && newId != Guid.Empty)
                {
                    SqlParameter[] args = new SqlParameter[2];
                    args[0] = MesaDAL.MakeInParam("@oldIds", SqlDbType.VarChar, 8000, oldIds);
                    args[1] = MesaDAL.MakeInParam("@newId", SqlDbType.UniqueIdentifier, 0, newId);
                    loggedInUser.mesaDAL.RunProc("cb_ObjectLookups_MergeLookupFields",args);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        #endregion



        #region User Login and Logout

        [RequestResponse("login")]
        internal void Login_Login(CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Any exception, including a failed login, becomes the response's ErrorText and is
            // then passed to the handler.
            try
            {
                // Check to see if the license has expired. 
                // If so, do not allow the user to log in.
                serverConfigurationConfig.CheckExpirationDate();

                // Five positional parameters are expected: user name, password, application key,
                // last poll time and time zone.
                if (cbRequest.Count < 5)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }

                string userName = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
                if (string.IsNullOrEmpty(userName))
                {
                    throw new InvalidLoginException("No user name was provided.");
                }

                // The password is passed on exactly as the client sent it, and is compared by the
                // stored procedure in IsValidUserLogin.
                string encryptedPassword = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
                string hostAppName = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(2));

                DateTime lastPollRetrieval = MesaUtilsBase.ParseDate(cbRequest.GetRequestParam(3));
                object timeZone = cbRequest.GetRequestParam(4);
                string timeZoneId = GetTimeZoneId(timeZone);
                // The application key and version are checked before the credentials, so an
                // unsupported client is refused even with a valid password.
                string hostAppNameLookup = BeforeGetLoggedInUser(hostAppName);
                // An empty id means the name and password did not match a user.
                Guid userId = IsValidUserLogin(userName, encryptedPassword);
                if (userId == Guid.Empty)
                {
                    throw new InvalidLoginException();
                }

                // The full application key and the description found for it are stored with the
                // session. The version is passed as empty.
                LoggedInUser loggedInUser = LoginToServer(userId, hostAppName, hostAppNameLookup, String.Empty, timeZoneId); //Start logged-in user session in DB
                AfterGetLoggedInUser(cbResponse, loggedInUser, lastPollRetrieval); //Generate result
            }
            catch (Exception ex)
            {
                cbResponse.ErrorText = ex.Message;
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Validate the host application version and get the application description.
        /// </summary>
        /// <param name="hostApplicationName">Application key sent by the client, with its version after a '|'.</param>
        /// <returns>The application description.</returns>
        private string BeforeGetLoggedInUser(string hostApplicationName)
        {
            if (string.IsNullOrEmpty(hostApplicationName))
                throw new InvalidLoginException("No application key was provided");

            string[] appNameValues = hostApplicationName.Split('|');

            //For now ignore Outlook version that will be handled by other web-service
            if (!MesaUtilsBase.StringsAreEqual(appNameValues[0], "OUTLOOK.EXE")) //Outlook addin (full client will have 2, and legacy addin will have 1, which should fail)
            {
                // A key with no '|' part has no version to check, so it is refused.
                if (appNameValues.Length <= 1)
                    throw new Exception(@"Your version of the Torlaro Admin Tool is no longer supported on your current Torlaro release.  Please visit support.example to download and update to the latest version.");

                // Version needs at least major.minor. A malformed string makes the constructor
                // throw, and Login_Login reports that message as the error.
                Version hostVersion = new Version(appNameValues[1]); //For now ignore any MSOffice suffix, since we only need to worry about EXE for now

                // The client must be at MINVERSIONREQUIRED or later. For example, 2.0.5 against
                // 2.1 compares lower and is refused.
                Version requiredVersion = new Version(MINVERSIONREQUIRED);
                if (hostVersion.CompareTo(requiredVersion) < 0)
                    throw new Exception(@"Your version of the Torlaro Admin Tool is no longer supported on your current Torlaro release.  Please visit support.example to download and update to the latest version.");
            }

            string appNameLookup = string.Empty;

            // The whole key, version part included, is compared here. Any key that is not equal
            // gets the add-in description.
            if (MesaUtilsBase.StringsAreEqual(hostApplicationName, "torlaro.exe"))
            {
                appNameLookup = "Torlaro for Windows";
            }
            else
            {
                appNameLookup = "Torlaro Outlook Add-in";
            }

            return appNameLookup;
        }

        /// <summary>
        /// Builds the login response once a session exists. Each later step runs only while
        /// ErrorText is still empty, so the first error stops the rest and leaves the result
        /// parameters unset.
        /// </summary>
        private void AfterGetLoggedInUser(CBResponse cbResponse, LoggedInUser loggedInUser, DateTime lastRetrieval)
        {
            DataSet dsResult = new DataSet("UserConfiguration");
            DataSet dsForClient = new DataSet("MesaSystemForClient");

            int errCode = 0;
           
            try
            {
                //Create Full text search database connection if not set up
                VerifyOtherDatabase(loggedInUser, "FullText_DataBase", "FullTextSearch");

                //Create Find Results database if not set up
                VerifyOtherDatabase(loggedInUser, "FindResults_DataBase", "tempdb");

                DateTime utcUpdatedTime = DateTime.MinValue;
                // The system layout is filtered by the client's last retrieval time and written
                // into dsForClient.
                cbResponse.ErrorText = GetMesaSystemLayout(loggedInUser, lastRetrieval, ref dsForClient);

                if (cbResponse.ErrorText.Length == 0)
                {
                    // Section 0 holds the user's configuration XML. When it is empty, dsResult
                    // stays an empty DataSet named UserConfiguration.
                    string userConfiguration = SecurityHelper.GetUserSettings(loggedInUser.mesaDAL, loggedInUser.UserId, 0, out utcUpdatedTime);
                    if (!String.IsNullOrEmpty(userConfiguration))
                    {
                        dsResult = MesaUtils.XmlToDataSet(userConfiguration);
                    }
                }

                DataSet personFields = null;
                if (cbResponse.ErrorText.Length == 0)
                {
                    cbResponse.ErrorText = MesaObjectGetCompleteObject(SystemLoggedInUser, loggedInUser.UserId, ref personFields);
                }

                // Only a license "product" value of "ent", in any case, upgrades the edition from
                // Free.
                Edition edition = ProductEditions.Free;
                if (string.IsNullOrEmpty(cbResponse.ErrorText) && serverConfigurationConfig.GetLicenseValue("product").ToLower() ==
                    "ent")
                {
                    edition = ProductEditions.Professional;
                }

                string mailSignature = string.Empty;
                if (string.IsNullOrEmpty(cbResponse.ErrorText))
                {
                    // The Misc settings section is sent to the client as the mail signature.
                    mailSignature = SecurityHelper.GetUserSettings(loggedInUser.mesaDAL, loggedInUser.UserId, (int)SettingSectionType.Misc, out utcUpdatedTime);
                }

                cbResponse.ErrorCode = errCode;

                if (errCode == 0 && cbResponse.ErrorText.Length == 0)
                {
                    // There are eleven slots, 0 to 10. They are set by index, so the order of the
                    // calls does not matter, but the client reads each value from its fixed slot.
                    cbResponse.InitRequestParams(11);
                    cbResponse.SetRequestParam(0, loggedInUser.SessionId); //Client application uses this in all subsequent requests
                    cbResponse.SetRequestParam(1, loggedInUser.UserId); //Allows client application to download user-specific settings
                    cbResponse.SetRequestParam(2, dsResult); //For Mask-Row Help
                    cbResponse.SetRequestParam(4, loggedInUser.UserIsAdmin); //Allows client application to determine functionality.  Security will still be verified on server
                    cbResponse.SetRequestParam(5, personFields); // data for person's current user's person
                    cbResponse.SetRequestParam(3, dsForClient); //MesaSystem table values for client
                    cbResponse.SetRequestParam(6, serverConfigurationConfig.Config.MailInitialized);
                    cbResponse.SetRequestParam(10, serverConfigurationConfig.Config.NotificationServiceInitialized);
                    cbResponse.SetRequestParam(7, serverConfigurationConfig.GetLicenseValue("ExpirationDate"));
                    cbResponse.SetRequestParam(8, edition);
                    cbResponse.SetRequestParam(9, mailSignature);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                cbResponse.ErrorText = ex.Message;
            }
        }

        /// <summary>
        /// Converts the client's time zone value to a system time zone id. A string is taken as an
        /// id already. A TimeZoneInfo gives its Id. A legacy TimeZone is matched against the system
        /// zones.
        /// </summary>
        private string GetTimeZoneId(object zone)
        {
            if (zone is string)
            {
                return (string)zone;
            }
            
            var tzi = zone as TimeZoneInfo;
            if (tzi != null)
            {
                return tzi.Id;
            }
            
            var t = zone as TimeZone;
            if (t != null)
            {
                // The first system zone whose daylight and standard names both match is used.
                var zones = TimeZoneInfo.GetSystemTimeZones();
                for (var i = 0; i < zones.Count; i++)
                {
                    var z = zones[i];
                    if(MesaUtilsBase.StringsAreEqual(z.DaylightName, t.DaylightName)
                        && MesaUtilsBase.StringsAreEqual(z.StandardName, t.StandardName))
                    {
                        return z.Id;
                    }
                }
            }
            
            // Any other type, or a TimeZone with no matching names, yields null, and that null is
            // passed into the session's time zone id.
            return null;
        }

        #endregion

        /// <summary>
        /// User must call this on login to verify the temporary results database.
        /// </summary>
        public static void VerifyFindResultsTable(LoggedInUser loggedInUser, bool reCreateTable)
        {
            // Recreating passes Guid.Empty as the results id. Otherwise a fixed non-empty id is
            // passed. The clear always targets the user's own id.
            Guid resultsId = Guid.Empty;
            if (!reCreateTable)
            {
                resultsId = new Guid("99999999-9999-9999-9999-999999999999");
            }

            FindClearResults(loggedInUser, loggedInUser.UserId, resultsId);
        }

        /// <summary>
        /// Checks the license, starts a session and returns the user loaded from that new session,
        /// or null when the session cannot be found.
        /// </summary>
        internal LoggedInUser LoginToServer(Guid userId, string applicationKey, string applicationDescription, string version, string timeZoneId)
        {
            // The system administrator is never blocked by the licensed user count, so it can
            // still log in to fix the user count.
            if (userId != MesaTypesBase.SysAdminId)
            {
                ValidateLicensedUsers();
            }

            // Check to see if the license has expired. 
            // If so, do not allow the user to log in.
            serverConfigurationConfig.CheckExpirationDate();

            // The stored procedure throws on its own checks. A blank or unparsable result becomes
            // an empty guid, which IsValidSession turns into null.
            Guid sessionId = LoginUser(userId, applicationKey, applicationDescription, version, timeZoneId);

            return IsValidSession(sessionId);
        }


        /// <summary>
        /// Verifies that a provided database exists. If it does not, it is created.
        /// </summary>
        /// <param name="loggedInUser">Contains required access private properties that include user credentials and server data.</param>
        /// <param name="settingDesc">A description of the setting to be set.</param>
        /// <param name="settingVal">The value of the settings to be set.</param>
        public void VerifyOtherDatabase(LoggedInUser loggedInUser, string settingDesc, string settingVal)
        {
            // The server setting names the database. When the setting is empty, the supplied
            // default name is used.
            string val = ServerHelper.GetServerSetting(loggedInUser.mesaDAL, settingDesc);
            val = string.IsNullOrEmpty(val) ? settingVal : val;

            string mainDbName = serverConfigurationConfig.Config.DatabaseName;

            // VerifyOtherDatabaseExists creates the database if it is missing. The permission and
            // table checks below then run on a connection to it.
            if (VerifyOtherDatabaseExists(val))
            {
                MesaDAL fts_dalConnection = GetNewDalConnection(val);

                VerifyOtherDatabasePermission(loggedInUser, fts_dalConnection);

                // The full-text table is named after the main database. This only runs when the
                // database name is exactly "FullTextSearch", and a database named "tempdb"
                // verifies the find results table instead.
                if (val == "FullTextSearch" && !CheckFTSTableExists(fts_dalConnection, mainDbName))
                {
                    CreateFTSTable(fts_dalConnection, mainDbName);
                }
                else if (val == "tempdb")
                {
                    VerifyFRTable(loggedInUser);
                }
            }
        }

        /// <summary>
        /// Verify the provided database exists. If it doesn't, we create it.
        /// </summary>
        private bool VerifyOtherDatabaseExists(string dbName)
        {
            bool exists = false;
            string s = string.Empty;

            // The lookup and the CREATE both run through a connection to master, because the
            // target database may not exist yet.
            MesaDAL adminDal = GetNewDalConnection("master");

            try
            {
                // Single quotes are doubled so that the name stays one string literal.
                s = string.Format("SELECT database_id FROM sys.databases WHERE Name = '{0}'", dbName.Replace("'", "''"));
                object obj = adminDal.ExecuteScalar(s);

                int id = 0;
                if (obj != null)
                {
                    // A NULL or non-numeric scalar leaves id at 0, which counts as not existing. A
                    // failed query is also treated as missing.
                    int.TryParse(obj.ToString(), out id);
                }

                exists = id > 0;
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                exists = false;
            }

            if (!exists)
            {
                // Closing brackets are doubled so that the name stays inside its [ ] quoting. When
                // CREATE fails, the exception leaves the method, so any return value is always
                // true.
                s = string.Format("CREATE DATABASE [{0}]", dbName.Replace("]", "]]"));
                adminDal.RunWork(s);
                exists = true;
            }

            return exists;
        }

        /// <summary>
        /// Verify the current user has access to the provided database. Adds db access.
        /// </summary>
        private void VerifyOtherDatabasePermission(LoggedInUser loggedInUser, MesaDAL adminDal)
        {
            // The connection passed in points at the other database, so the user lookup, the grant
            // and the relink all apply there.
            string userName = loggedInUser.SqlUserName;

            SqlParameter[] args = new SqlParameter[1] { MesaDAL.MakeInParam("@sqlLogin", SqlDbType.NVarChar, 128, userName) };

            // There are three cases. A database user with no match gets access and db_owner. A
            // user with no matching login SID is relinked to the login of the same name. A user
            // that is already linked is left as it is.
            adminDal.RunWork(@"
                -- Get the UID and SID for the username (if it exists)
                DECLARE @uid smallint; DECLARE @sid varbinary(85);

                SELECT @uid = U.uid, @sid = L.sid
                FROM sysusers U
                LEFT OUTER JOIN master.dbo.syslogins L
	                ON L.sid = U.sid
                WHERE U.name = @sqlLogin

                IF (@uid IS NULL)
                BEGIN
	                -- If the UID is null, that means the user name does not exist in the database, so create it
	                EXEC sp_grantdbaccess @sqlLogin
	                EXEC sp_addrolemember N'db_owner', @sqlLogin
                END
                ELSE IF (@sid IS NULL)
                BEGIN
	                -- If the SID is null, that means the user name exists, but it has gotten orphaned from the login name, so we need to link them back together
	                EXEC sp_change_users_login 'update_one', @sqlLogin, @sqlLogin
                END
                ", args);
        }

        private bool CheckFTSTableExists(MesaDAL adminDal, string FTS_TableName)
        {
            bool exists = false;
            try
            {
                // Any query error is logged and reported as not existing, so VerifyOtherDatabase
                // then tries to create the table.
                string sql = string.Format("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = '{0}'", FTS_TableName.Replace("'", "''"));

                if (adminDal.ExecuteScalar(sql) != null)
                {
                    exists = true;
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                exists = false;
            }

            return exists;
        }

        private bool CreateFTSTable(MesaDAL adminDal, string tableName)
        {
            bool exists = false;
            try
            {
                // The clustered primary key on indexid is named PK_<table>_indexid, because the
                // full-text index below names it as its key index.
                string work = "CREATE TABLE " + tableName + @" (
                                  indexid INT NOT NULL IDENTITY,
                                  objectid UNIQUEIDENTIFIER,
                                  fileextension NVARCHAR(8) NOT NULL,
                                  attachmentcontent VARBINARY(MAX) NOT NULL,
                                  created DATETIME NOT NULL,
                                  modified DATETIME NULL,  
                                  CONSTRAINT [PK_" + tableName + @"_indexid] PRIMARY KEY CLUSTERED (indexid ASC)
                                )";
                adminDal.RunWork(work);

                // The catalog has to exist before the full-text index that is placed in it.
                work = "CREATE FULLTEXT CATALOG ftc_" + tableName;
                adminDal.RunWork(work);

                // The binary content is indexed using the fileextension column as its document
                // type.
                work = "CREATE FULLTEXT INDEX ON " + tableName + @"
                                (attachmentcontent TYPE COLUMN fileextension LANGUAGE 1033)
                                KEY INDEX PK_" + tableName + @"_indexid
                                ON ftc_" + tableName;

                adminDal.RunWork(work);

                exists = true;
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                exists = false;
            }

            return exists;
        }


        /// <summary>
        /// Wraps VerifyFindResultsTable so that an error is logged and returned as false instead of
        /// stopping the login.
        /// </summary>
        private bool VerifyFRTable(LoggedInUser loggedInUser)
        {
            bool exists = false;
            try
            {
                VerifyFindResultsTable(loggedInUser, false);
                exists = true;
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                exists = false;
            }

            return exists;
        }

        /// <summary>
        /// Throws when there are no active users, or when more users are active than the license
        /// allows. For example, a limit of 10 with 10 active users passes, and 11 active users is
        /// refused.
        /// </summary>
        internal void ValidateLicensedUsers()
        {
            int activeUsers = GetCurrentActiveUsers();

            if (activeUsers == 0)
            {
                throw new InvalidOperationException("This server has no active users.  The administrator must fix this problem before anyone may log in.");
            }

            if (serverConfigurationConfig.GetMaximumNamedUser() < activeUsers)
            {
                throw new InvalidOperationException("This server has exceeded its maximum number of active users.  The administrator must fix this problem before anyone may log in.");
            }
        }

        private int GetCurrentActiveUsers()
        {
            // The stored procedure's scalar goes through string parsing, so the count is converted
            // from text to an int.
            string activeUserCountResult = MesaUtilsBase.ParseString(SystemLoggedInUser.mesaDAL.ExecuteScalarProc("cb_LicenseManager_GetActiveUserCount")); //Throws exceptions in checks

            return MesaUtilsBase.ParseInteger(activeUserCountResult);
        }


        #region LogIn-Related Methods

        /// <summary>
        /// Returns the matching user's id, or an empty guid when the stored procedure's output is
        /// null or unparsable.
        /// </summary>
        private Guid IsValidUserLogin(string userName, string encryptedPassword)
        {
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentNullException("userName", "Invalid user name specified.");
            }

            SqlParameter[] args = new SqlParameter[3];
            args[0] = MesaDAL.MakeInParam("@username", SqlDbType.NVarChar, 255, userName);
            args[1] = MesaDAL.MakeInParam("@encryptedpassword", SqlDbType.NVarChar, 255, encryptedPassword);
            args[2] = MesaDAL.MakeOutParam("@userid", SqlDbType.UniqueIdentifier);

            SystemLoggedInUser.mesaDAL.RunProc("cb_LicenseManager_GetUserId", args);

            // The output parameter is only read after RunProc has returned.
            return MesaUtilsBase.ParseGuid(args[2].Value);
        }

        /// <summary>
        /// Starts a session in the database and returns its id. Both the user id and the
        /// application key are required before any call is made.
        /// </summary>
        private Guid LoginUser(Guid userId, string appKey, string appName, string version, string timeZoneId)
        {
            if (userId == Guid.Empty)
            {
                throw new ArgumentNullException("userId", "Unable to login the user.  No user ID was provided.");
            }

            if (string.IsNullOrEmpty(appKey))
            {
                throw new ArgumentNullException("appKey", "Unable to login the user.  No application ID was provided.");
            }

            // Whether the license is fixed is passed to the stored procedure along with the
            // session details.
            bool isFixedLicense = serverConfigurationConfig.IsFixedLicense;
            SqlParameter[] args = new SqlParameter[6] { MesaDAL.MakeInParamGuid("@userid", userId),
                                                        MesaDAL.MakeInParam("@appkey", SqlDbType.NVarChar, 255, appKey),
                                                        MesaDAL.MakeInParam("@appname", SqlDbType.NVarChar, 255, appName),
                                                        MesaDAL.MakeInParam("@version", SqlDbType.VarChar, 25, version),
                                                        MesaDAL.MakeInParam("@timezoneid", SqlDbType.VarChar, 500, timeZoneId),
                                                        MesaDAL.MakeInParam("@isFixedLicense", isFixedLicense)
            };

            string loginSessionActionResult = MesaUtilsBase.ParseString(SystemLoggedInUser.mesaDAL.ExecuteScalarProc("cb_LicenseManager_LoginUser", args));//Throws error checks inside

            return MesaUtilsBase.ParseGuid(loginSessionActionResult);
        }

        /// <summary>
        /// Looks a user up by id alone, with a NULL session id, and returns null when no row comes
        /// back.
        /// </summary>
        private LoggedInUser GetUserInformation(MesaDAL dal, Guid userId)
        {
            if (userId == Guid.Empty)
            {
                throw new ArgumentNullException("userId", "No user ID was provided.");
            }

            SqlParameter[] args = new SqlParameter[2];
            args[0] = MesaDAL.MakeInParam("@sessionid", SqlDbType.UniqueIdentifier, 0, DBNull.Value);
            args[1] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userId);

            DataSet ds = null;
            dal.RunProc("cb_LicenseManager_GetLoggedInUser", args, ref ds);

            if (MesaUtilsBase.DSHasTableAndRowCount(ds)) //Throws exceptions checking for valid data inside
            {
                // The first row of the first table is used to build the LoggedInUser, together
                // with the server configuration.
                return new LoggedInUser(ds.Tables[0].Rows[0], serverConfigurationConfig.Config);
            }
            return null; //User not logged in
        }

        /// <summary>
        /// Turns a session id into its LoggedInUser. This lookup runs through this instance's own
        /// connection, not SystemLoggedInUser's.
        /// </summary>
        internal LoggedInUser IsValidSession(Guid sessionId)
        {
            // An empty session id returns null without a call to the database.
            if (sessionId != Guid.Empty)  //Blank not a valid sessionId
            {
                SqlParameter[] args = new SqlParameter[1];
                args[0] = MesaDAL.MakeInParam("@sessionid", SqlDbType.UniqueIdentifier, 0, sessionId);

                DataSet ds = null;
                mesaDAL.RunProc("cb_LicenseManager_ValidSession", args, ref ds);

                if (MesaUtilsBase.DSHasTableAndRowCount(ds))
                {
                    return new LoggedInUser(ds.Tables[0].Rows[0], serverConfigurationConfig.Config); //Valid session!
                }
            }
            return null; //User session not found
        }

        /// <summary>
        /// Takes one parameter, a site base URL, and returns two slots: the authentication key and
        /// an error message.
        /// </summary>
        [RequestResponse("login")]
        internal void Login_GetAuthenticationKey(CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            string sError = string.Empty;
            string sAuthenticationKey = string.Empty;
            string sPasscodeUrl = MesaUtils.ParseString(cbRequest.GetRequestParam(0));

            try
            {
                // The authorize base URL comes from a server setting read through the system
                // user's connection.
                string sAuth0_Url = ServerHelper.GetServerSetting(this.SystemLoggedInUser.mesaDAL, "Auth0_BaseUrl");

                // Setting and parameter problems are written to the error slot, not ErrorText, so
                // the client still gets a two-slot response.
                if (string.IsNullOrEmpty(sAuth0_Url))
                    sError = "Could not parse the authorize url";
                else if (string.IsNullOrEmpty(sPasscodeUrl))
                    sError = "Could not parse the site base url";
                else
                    sAuthenticationKey = new AuthorizeCBAPI(sAuth0_Url).GetAuthKey(sPasscodeUrl, out sError);

                // Both slots are filled on every path that does not throw. ErrorText is only set
                // when an exception occurs.
                cbResponse.InitRequestParams(2);

                cbResponse.SetRequestParam(0, sAuthenticationKey);
                cbResponse.SetRequestParam(1, sError);

            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
                cbResponse.ErrorText = ex.Message;
            }
        }
        #endregion

    }
}
