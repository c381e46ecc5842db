/*
 * Static helpers that run SQL Server queries and stored procedures through a caller-supplied
 * MesaDAL. They read object types, names, lookups, users, settings, field metadata, field values
 * and billing rates, and they fill or clear search result sets kept in the tempdb FindResults
 * table. The class holds no state, and each method builds its parameters and SQL on every call. A
 * field value goes from GetFieldValue through the data dictionary to a table and column, then on
 * to GetNameGuidType, ConvertFieldValue or GetAddressFieldAsString. Time and expense data come
 * from GetTimeExpenseSettings, which batches setting keys through GetMultipleSettings and
 * GetLookupValues, combined with GetBillingRate.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using Torlaro;
using CBRequestResponse;
using AlvaNo;
using MesaUtilities;
using System.Data;
using System.Data.SqlClient;

namespace Mesa
{
    /// <summary>
    /// Methods report a missing result in different ways. GetUserList, GetFieldInformation,
    /// GetLookupValue, GetNameGuidType and GetDropDownValues return null. GetResultSetObjectIds and
    /// GetLookupValues can return empty lists, and GetClientIdFromMatterId returns Guid.Empty.
    /// Callers must test for the sentinel that matches the method they call.
    /// </summary>
    public static class ServerHelper
    {

        /// <summary>
        /// Determines whether the specified object exists.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="objectId">The object id.</param>
        /// <returns></returns>
        public static bool ObjectExists(MesaDAL dal, Guid objectId)
        {
            // The cb_Objects_ObjectExists procedure returns one scalar, and only that value,
            // turned into a bool by ParseBoolean, decides the answer.
            SqlParameter[] parameters = new SqlParameter[] {
                MesaDAL.MakeInParamGuid("@objectId", objectId) 
                };
            // run it.
            object scalarObj = dal.ExecuteScalarProc("cb_Objects_ObjectExists", parameters);
            return MesaUtilsBase.ParseBoolean(scalarObj);
        }

        /// <summary>
        /// Gets the type of the object.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="objectId">The object id.</param>
        /// <returns></returns>
        public static int GetObjectType(MesaDAL dal, Guid objectId)
        {
            // Reads the type column of the matching Objects row. When no row matches or the value
            // is not an integer, ParseInteger falls back to -1, which GetClientIdFromMatterId then
            // fails to match against 1001.
            SqlParameter[] parameters = new SqlParameter[] {
                MesaDAL.MakeInParamGuid("@objectId", objectId) 
                };
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT TOP 1 O.[type] ");
            sbSql.Append("FROM dbo.Objects O ");
            sbSql.Append("WHERE O.objectid = @objectId ");
            // run it.
            return MesaUtilsBase.ParseInteger(dal.ExecuteScalar(sbSql.ToString(), parameters), -1);
        }

        #region client based settings

        /// <summary>
        /// Convenience overload that throws away the lookup field number the full overload reports
        /// through its out parameter.
        /// </summary>
        public static Guid GetClientIdFromMatterId(MesaDAL dal, Guid objectId)
        {
            int clientLookup;
            return GetClientIdFromMatterId(dal, objectId, out clientLookup);
        }

        public static Guid GetClientIdFromMatterId(MesaDAL dal, Guid objectId, out int clientLookup)
        {
            // The out value stays -1 when the object is not of type 1001. Otherwise it carries the
            // configured BillableClientLookup field number even when no client is found, so a
            // caller can tell an unset or non-numeric setting (-1) from an empty lookup.
            clientLookup = -1;
            // is the object type a matter?
            if (GetObjectType(dal, objectId) == 1001)
            {
                // get which client lookup is configured to be the billable client for this server install.
                clientLookup = MesaUtilsBase.ParseInteger(GetServerSetting(dal, "BillableClientLookup"), -1);
                // get a reference to the lookup value
                NameGuidType client = (clientLookup > 0) ? ServerHelper.GetLookupValue(dal, objectId, clientLookup) : null;
                // GetLookupValue is only reached with a positive field number, because it throws
                // for zero or negative item types. A null result or one holding Guid.Empty ends in
                // the Guid.Empty return below.
                if (client != null && client.GuidId != Guid.Empty)
                {
                    return client.GuidId;
                }
            } // if the object is a matter
            return Guid.Empty;
        }
        #endregion

        #region object based settings

        public static bool ObjectHasSettings(MesaDAL dal, Guid objectId, string objectKey)
        {
            SqlParameter[] parameters = new SqlParameter[] {
                MesaDAL.MakeInParam("@objectId", objectId), 
                MesaDAL.MakeInParam("@objectKey", SqlDbType.VarChar, 255, objectKey) 
                    };
            // The batch selects 1 only when a matching row exists, so a missing setting produces
            // no result set at all. ParseBoolean's false default then supplies the answer.
            string sql = @"
IF EXISTS(SELECT 1 FROM dbo.ObjectSettings WHERE ObjectId = @objectId AND ObjectKey = @objectKey)
    SELECT 1
";
            // run it.
            return MesaUtilsBase.ParseBoolean(dal.ExecuteScalar(sql, parameters), false);
        }

        #endregion

        /// <summary>
        /// Gets the lookup value.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="itemType">Type of the lookup item.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">
        /// objectId
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// itemType
        /// </exception>
        public static NameGuidType GetLookupValue(MesaDAL dal, Guid objectId, int itemType)
        {
            // Both guards run before any database work. An empty object id raises
            // ArgumentNullException, and an item type of zero or below raises
            // ArgumentOutOfRangeException.
            if (objectId == Guid.Empty)
            {
                throw new ArgumentNullException("objectId", "No object ID was provided for getting a lookup value.");
            }
            if (itemType <= 0)
            {
                throw new ArgumentOutOfRangeException("itemType", "Invalid lookup item type provided.");
            }
            NameGuidType value = null;

            SqlParameter[] parameters = new SqlParameter[]
                {
                    MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectId), 
                    MesaDAL.MakeInParam("@itemtype", SqlDbType.Int, 0, itemType), 
                };
            // Only the first row of the procedure's reader is used. A null reader, no row, or a
            // row whose objectid parses to Guid.Empty all leave value null, so null means "no
            // usable lookup" rather than an error.
            using (SqlDataReader rdData = dal.RunProcReader("cb_ObjectLookups_GetNameTypeValue", parameters))
            {
                if (rdData != null && rdData.Read())
                {
                    Guid lookupObjectId = MesaUtilsBase.ParseGuid(rdData["objectid"]);
                    if (lookupObjectId != Guid.Empty)
                    {
                        value = new NameGuidType();
                        value.GuidId = lookupObjectId;
                        value.Name = MesaUtilsBase.ParseString(rdData["name"]);
                        // Missing or non-numeric type and subtype become 0 and a missing inactive
                        // flag becomes false, so a partial row still yields a complete object.
                        value.Type = MesaUtilsBase.ParseInteger(rdData["type"], 0);
                        value.SubType = MesaUtilsBase.ParseInteger(rdData["subtype"], 0);
                        value.Inactive = MesaUtilsBase.ParseBoolean(rdData["inactive"], false);
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Gets the result set object ids.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="resultsId">The results id.</param>
        /// <returns></returns>
        public static List<Guid> GetResultSetObjectIds(MesaDAL dal, Guid resultsId)
        {
            SqlParameter[] parameters = new SqlParameter[]
                {
                    MesaDAL.MakeInParam("@resultsId", SqlDbType.UniqueIdentifier, 0, resultsId), 
                };
            List<Guid> objectIds = new List<Guid>();
            StringBuilder sbSQL = new StringBuilder();
            // The batch switches its database context to tempdb so the unqualified [FindResults]
            // name resolves there. The search id is still bound as the @resultsId command
            // parameter.
            sbSQL.AppendLine("USE tempdb;");
            sbSQL.Append("SELECT objectid ");
            sbSQL.Append("FROM [FindResults] ");
            sbSQL.Append("WHERE searchid = @resultsId;");
            using (SqlDataReader rdData = dal.RunSqlQueryReader(sbSQL.ToString(), parameters))
            {
                // The query has no ORDER BY on rownbr, so ids come back in whatever order the
                // server returns them. An empty result set returns an empty list, never null.
                if (rdData.HasRows)
                {
                    while (rdData.Read())
                    {
                        objectIds.Add(MesaUtilsBase.ParseGuid(rdData["objectid"]));
                    }
                }
            }
            return objectIds;
        }

        /// <summary>
        /// Gets the name guid type.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="objectId">The object id.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">objectId</exception>
        public static NameGuidType GetNameGuidType(MesaDAL dal, Guid objectId)
        {
            // An empty id throws before any query. GetFieldValue only calls this with a non-empty
            // id it has just read.
            if (objectId == Guid.Empty)
            {
                throw new ArgumentNullException("objectId", "Invalid object id provided");
            }
            SqlParameter[] parameters = new SqlParameter[]
                {
                    MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectId), 
                };
            StringBuilder sbSql = new StringBuilder();
            // For a user object, the two left joins reach its contact through
            // UserInformation.contactid and pick that contact's ObjectItemXRef value of item type
            // 1500. For any other object both joins find nothing and contactname is null.
            sbSql.Append("SELECT TOP 1 O.name, O.type, O.subtype, O.inactive, I.val AS [contactname] ");
            sbSql.Append("FROM dbo.Objects O ");
            // get the contact if its a user.
            sbSql.Append("LEFT OUTER JOIN dbo.UserInformation U ");
            sbSql.Append("  ON U.userid = O.objectid ");
            sbSql.Append("LEFT OUTER JOIN dbo.ObjectItemXRef I ");
            sbSql.Append("  ON I.objectid = U.contactid ");
            sbSql.AppendFormat("  AND I.type = {0} ", 1500);
            sbSql.Append("WHERE O.objectid = @objectid ");
            // ok now read it in.
            using (SqlDataReader rdData = dal.RunSqlQueryReader(sbSql.ToString(), parameters))
            {
                if (rdData.Read())
                {
                    // A non-empty contact name wins over the object's own name. For example, a
                    // user whose contact has a 1500 value of "X" is returned as "X" even if
                    // Objects.name differs.
                    string name = MesaUtilsBase.ParseString(rdData["contactname"]);
                    if (string.IsNullOrEmpty(name))
                    {
                        name = MesaUtilsBase.ParseString(rdData["name"]);
                    }
                    NameGuidType nameGuidType = new NameGuidType()
                    {
                        GuidId = objectId,
                        Type = MesaUtilsBase.ParseInteger(rdData["type"], 0),
                        Name = name,
                        SubType = MesaUtilsBase.ParseInteger(rdData["subtype"], 0),
                        Inactive = MesaUtilsBase.ParseBoolean(rdData["inactive"], false)
                    };
                    return nameGuidType;
                } // if (rdData.Read())
            } // using (SqlDataReader rdData = dal.RunSqlQueryReader(sbSql.ToString(), parameters))
            // Null is returned only when no Objects row has this id. GetFieldValue hands that null
            // straight back to its own caller.
            return null;
        }

        /// <summary>
        /// Gets the count of the result set
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="resultSetId">resultSetId.</param>
        /// <returns></returns>
        public static int GetResultSetCount(MesaDAL dal, Guid resultSetId)
        {
            // Counts the tempdb FindResults rows for one search id, using the same tempdb switch
            // as GetResultSetObjectIds.
            string sql = "USE tempdb; SELECT COUNT(*) FROM [FindResults] WHERE searchid = @searchid";
            System.Data.SqlClient.SqlParameter[] parameters = new System.Data.SqlClient.SqlParameter[]
            {
                    MesaDAL.MakeInParam("@searchid", System.Data.SqlDbType.UniqueIdentifier, 0, resultSetId), 
            };
            return MesaUtilsBase.ParseInteger(dal.ExecuteScalar(sql, parameters));
        }

        /// <summary>
        /// Gets the id of the current logged in user.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <returns></returns>
        public static Guid GetCurrentUserId(MesaDAL dal)
        {
            // USE_ID() with no argument gives the database user of the current connection, which
            // fn_GetUserId maps to the application's user Guid. The answer therefore depends on
            // which login the DAL connected with.
            string sql = "SELECT dbo.fn_GetUserId(USER_ID()) ";
            // run it.
            return MesaUtilsBase.ParseGuid(dal.ExecuteScalar(sql));
        }

        /// <summary>
        /// Determines whether the specified user id is sys admin.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        public static bool IsSysAdmin(Guid userId)
        {
            // A plain comparison with the fixed system administrator id; no database call is made.
            return (userId == MesaTypesBase.SysAdminId);
        }

        /// <summary>
        /// Determines whether the specified user id is admin.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        public static bool IsUserAdmin(MesaDAL dal, Guid userId)
        {
            // The fixed system administrator short-circuits before the query, so it counts as
            // admin even without a UserInformation row. For everyone else, the isadmin column of
            // the first matching row decides.
            if (IsSysAdmin(userId))
            {
                return true;
            }
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT TOP 1 isadmin ");
            sbSql.Append("FROM dbo.UserInformation ");
            sbSql.Append("WHERE userid = @userid ");
            SqlParameter[] parameters = new SqlParameter[] {
                MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userId) 
                };
            return MesaUtilsBase.ParseBoolean(dal.ExecuteScalar(sbSql.ToString(), parameters));
        }

        /// <summary>
        /// Determines whether the current user is a site administrator
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <returns></returns>
        public static bool IsCurrentUserAdmin(MesaDAL dal)
        {
            // IS_MEMBER tests the current connection's membership in CBAdministrators. Unlike
            // IsUserAdmin, this checks the connected login rather than a given user id.
            string sql = "SELECT IS_MEMBER('CBAdministrators') ";
            // run it.
            return MesaUtilsBase.ParseBoolean(dal.ExecuteScalar(sql));
        }

        /// <summary>
        /// Gets the sql id which represents the user on the current active sql connection.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <returns></returns>
        public static int GetSqlId(MesaDAL dal, Guid userId)
        {
            // An empty id returns -1 without touching the database. Otherwise the procedure fills
            // the @ret output parameter, which can only be read after RunProc returns. A null or
            // non-integer output also becomes -1.
            if (userId != Guid.Empty)
            {
                // output parameter
                SqlParameter opSysId = MesaDAL.MakeOutParam("@ret", SqlDbType.Int, 0);
                // set up the parameters.
                SqlParameter[] parameters = new SqlParameter[] {
                    MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userId),
                    opSysId
                }; // end sqlparameter array
                dal.RunProc("cb_Utils_GetSqlId", parameters);
                // return it.
                return MesaUtilsBase.ParseInteger(opSysId.Value, -1);
            }
            return -1;
        }

        /// <summary>
        /// Returns the contact Id for a user object
        /// </summary>
        /// <returns></returns>
        public static Guid GetContactForUser(MesaDAL dal, Guid userId)
        {
            // Reads the contact object linked to a user. GetNameGuidType follows this same
            // UserInformation link when it prefers the contact's name.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT TOP 1 contactid ");
            sbSql.Append("FROM dbo.UserInformation ");
            sbSql.Append("WHERE userid = @userid ");
            SqlParameter[] parameters = new SqlParameter[] {
                MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userId) 
                };
            return MesaUtilsBase.ParseGuid(dal.ExecuteScalar(sbSql.ToString(), parameters));
        }

        /// <summary>
        /// Gets the user setting.
        /// </summary>
        /// <param name="userid">The userid.</param>
        /// <param name="settingKey">The setting key.</param>
        /// <returns></returns>
        public static string GetUserSetting(MesaDAL dal, Guid userid, string settingKey)
        {
            StringBuilder sbSql = new StringBuilder();
            // ARITHABORT ON is set first because SQL Server's xml data type methods, nodes and
            // value, require it. The user's settings XML is then loaded into @xml and shredded.
            sbSql.Append("SET ARITHABORT ON ");
            sbSql.Append("DECLARE @xml xml ");
            sbSql.Append("SELECT @xml = settingsXML ");
            sbSql.Append("FROM dbo.MesaUserSettings ");
            sbSql.Append("WHERE datafunction = 0 ");
            sbSql.Append("  AND id = @userid ");
            sbSql.Append("SELECT T.x.value('value[1]', 'nvarchar(255)') AS [value] ");
            // Each usercfgitem element under the UserCfgItems root holds key and value children.
            // The value whose key equals @settingkey is returned, and no match yields no scalar.
            sbSql.Append("FROM @xml.nodes('/UserCfgItems/usercfgitem') AS T(x) ");
            sbSql.Append("WHERE T.x.value('key[1]', 'nvarchar(255)') = @settingkey ");
            SqlParameter[] parameters = new SqlParameter[]
                {
                    MesaDAL.MakeInParamGuid("@userid", userid),
                    MesaDAL.MakeInParam("@settingkey", SqlDbType.NVarChar, 255, settingKey), 
                };
            // run it.
            return MesaUtilsBase.ParseString(dal.ExecuteScalar(sbSql.ToString(), parameters));
        }

        /// <summary>
        /// Gets the find results temp table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="resultId">The result id.</param>
        /// <param name="startRow">The start row.</param>
        /// <param name="endRow">The end row.</param>
        /// <returns></returns>
        public static string GetFindResultsTempTable(string tableName, string resultId, int startRow = -1, int endRow = -1)
        {
            StringBuilder sbSQL = new StringBuilder();
            sbSQL.AppendLine("DECLARE @sql nvarchar(1000) ");
            // Any existing tempdb table with this name is dropped and then recreated, so the
            // script can run repeatedly on one connection. tableName is pasted into the text
            // as-is; UploadResults passes #tmp_findresults.
            sbSQL.AppendFormat("IF (OBJECT_ID('tempdb..{0}') IS NOT NULL) DROP TABLE {0} ", tableName);
            sbSQL.AppendFormat("CREATE TABLE {0} ", tableName);
            // The copy into the table runs as a dynamic string through sp_executesql, so its USE
            // tempdb applies only to that inner batch. The outer batch keeps its database context,
            // and the temp table created outside is still visible inside.
            sbSQL.Append(@"
                (
	                userid uniqueidentifier,
	                searchid uniqueidentifier,
	                objectid uniqueidentifier,
	                parentobjectid uniqueidentifier,
	                rownbr int,
                    groupval nvarchar(4000)
                )
                SET @sql = N'' +
                'USE tempdb; ' + ");
            sbSQL.AppendFormat("'INSERT INTO {0} (userid, searchid, objectid, parentobjectid, rownbr, groupval) ' + ", tableName);
            sbSQL.Append("'SELECT F.userid, F.searchid, F.objectid, F.parentobjectid, F.rownbr,F.groupval FROM [FindResults] F '");

            // A WHERE clause is added only when at least one filter is given, and negative rows
            // mean no bound. Each later condition adds AND only if an earlier one was written, and
            // each piece is its own quoted literal joined with +. For example, startRow 1 and
            // endRow 50 with no resultId give + ' WHERE F.rownbr >= 1 ' + ' AND F.rownbr <= 50 '.
            if (!String.IsNullOrEmpty(resultId) || startRow >= 0 || endRow >= 0)
            {
                sbSQL.Append(" + ' WHERE ");
                // The id sits inside a literal nested in another literal, so each single quote in
                // it is doubled twice, turning one quote into four. The ''{0}''' pattern becomes
                // F.searchid = '{0}' once the outer string is parsed.
                if (!String.IsNullOrEmpty(resultId))
                {
                    // the result id was passed.
                    sbSQL.AppendFormat("F.searchid = ''{0}'''", resultId.Replace("'", "''''"));
                } // if (!String.IsNullOrEmpty(resultId))
                if (startRow >= 0)
                {
                    // the startrow was passed.
                    if (!String.IsNullOrEmpty(resultId))
                    {
                        sbSQL.Append(" + ' AND ");
                    } // if (!String.IsNullOrEmpty(resultId))
                    sbSQL.AppendFormat("F.rownbr >= {0} '", startRow);
                } // if (startRow >= 0)
                if (endRow >= 0)
                {
                    // the endrow was passed.
                    if (!String.IsNullOrEmpty(resultId) || startRow >= 0)
                    {
                        sbSQL.Append(" + ' AND ");
                    } // if (!String.IsNullOrEmpty(resultId) || startRow >= 0)
                    sbSQL.AppendFormat("F.rownbr <= {0} '", endRow);
                } // if (endRow >= 0)
            } // if (!String.IsNullOrEmpty(resultId) || startRow >= 0 || endRow >= 0)
            // The script declares its own @sql and runs it at the end, so it needs no parameters.
            // It must be run as one batch, and UploadResults prepends it to its own SQL.
            sbSQL.AppendLine("EXEC sp_executesql @sql ");
            return sbSQL.ToString();
        }

        public static string GetServerRegistryKeyValue(MesaDAL dal, Guid userid, string key, string subkey)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT TOP 1 data ");
            sbSql.Append("FROM dbo.Registry ");
            sbSql.Append("WHERE userid = @userid ");
            sbSql.Append("AND [key] = @key ");
            sbSql.Append("AND subkey = @subkey ");
            // Returns the data column of the first row matching the user, key and subkey; key and
            // subkey are sent as varchar(250).
            SqlParameter[] parameters = new SqlParameter[]
                {
                    MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userid), 
                    MesaDAL.MakeInParam("@key", SqlDbType.VarChar, 250, key), 
                    MesaDAL.MakeInParam("@subkey", SqlDbType.VarChar, 250, subkey), 
                };
            // run it.
            return MesaUtilsBase.ParseString(dal.ExecuteScalar(sbSql.ToString(), parameters));
        }


        public static void SetServerRegistryKeyValue(MesaDAL dal, Guid userid, string key, 
                                                string subkey, string value)
        {
            // Packs the three parts into one string for cb_Registry_SetData. For example, key K,
            // subkey S and value V become "K,S,V;".
            string rawData = String.Format("{0},{1},{2};", key, subkey, value);
            SetServerRegistryKeyValue(dal, userid, rawData);
        }

        public static void SetServerRegistryKeyValue(MesaDAL dal, Guid userid, string input)
        {
            // The raw overload passes its input to the procedure unchanged as varchar(8000), so a
            // caller can send a string already in the key,subkey,value; form.
            SqlParameter[] parameters = new SqlParameter[]
                {
                    MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userid), 
                    MesaDAL.MakeInParam("@input", SqlDbType.VarChar, 8000, input), 
                };
            // run it.
            dal.RunProc("cb_Registry_SetData", parameters);
        }

        /// <summary>
        /// Gets the server version.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <returns></returns>
        public static string GetServerVersion(MesaDAL dal)
        {
            // Returns the server setting stored under EnterpriseServerId, read through
            // GetServerSetting, so it is null when that setting has no row.
            return GetServerSetting(dal, "EnterpriseServerId");
        }

        /// <summary>
        /// Gets the server setting.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="settingKey">The setting key.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">settingKey</exception>
        public static string GetServerSetting(MesaDAL dal, string settingKey)
        {
            // A null or empty key throws before the database is touched. Otherwise the first row's
            // val column is returned, and null means the procedure returned no row.
            if (string.IsNullOrEmpty(settingKey))
            {
                throw new ArgumentNullException("settingKey", "Invalid server setting key specified.");
            }
            SqlParameter[] cmdParameters = new SqlParameter[] { 
                MesaDAL.MakeInParam("@settingname", SqlDbType.VarChar, 50, settingKey)
            };
            using (SqlDataReader rdData = dal.RunProcReader("cb_MesaSysSettings_Get", cmdParameters))
            {
                if (rdData.Read())
                {
                    return MesaUtilsBase.ParseString(rdData["val"]);
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the object setting.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="objectKey">The object key.</param>
        /// <param name="objectSubKey">The object sub key.</param>
        /// <param name="checkDefault">if set to <c>true</c> [check default].</param>
        /// <returns></returns>
        public static string GetObjectSetting(MesaDAL dal, Guid objectId, string objectKey, string objectSubKey, bool checkDefault = true)
        {
            // Any failure, including a database error, goes to CustomExceptionHandler and is
            // swallowed. Callers therefore get null both for a missing setting and for an error.
            string retStr = null;
            try
            {
                // checkDefault, true unless the caller passes false, is sent to the procedure
                // unchanged as @checkDefault.
                SqlParameter[] cmdParameters = new SqlParameter[] { 
                MesaDAL.MakeInParam("@settingname", objectId), 
                MesaDAL.MakeInParam("@objectkey", SqlDbType.VarChar, 255, objectKey), 
                MesaDAL.MakeInParam("@objectsubkey", SqlDbType.VarChar, 255, objectSubKey), 
                MesaDAL.MakeInParam("@checkDefault", checkDefault)
                };
                object value = dal.ExecuteScalarProc("cb_ObjectSettings_Get", cmdParameters);
                // A DBNull scalar leaves retStr null; any other scalar is converted with
                // ParseString.
                if (value != DBNull.Value)
                {
                    retStr = MesaUtilsBase.ParseString(value);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
            return retStr;
        }

        /// <summary>
        /// Uploads the results.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="resultsId">The result set id.</param>
        /// <param name="objectIds">The object ids.</param>
        public static void UploadResults(MesaDAL dal, Guid resultsId, List<Guid> objectIds)
        {
            // Nothing is sent for an empty results id or a null or empty list, and empty Guids
            // inside the list are skipped.
            if (resultsId != Guid.Empty && !MesaUtilsBase.CollectionIsNullOrEmpty(objectIds))
            {
                StringBuilder sbString = new StringBuilder();
                for (int i = 0; i < objectIds.Count; i++)
                {
                    Guid guest = objectIds[i];
                    if (guest != Guid.Empty)
                    {
                        if (sbString.Length > 0)
                        {
                            sbString.Append(",");
                        }
                        sbString.Append(guest);

                        // Ids are sent in batches because the string overload takes varchar(8000).
                        // Each Guid is 36 characters plus a comma, so 213 ids make 7880 characters
                        // and the 214th brings the text to 7917. That triggers a send, and the
                        // builder is reset for the next batch.
                        if (sbString.Length >= 7900)
                        {
                            UploadResults(dal, resultsId, sbString.ToString());
                            sbString.Length = 0;
                        }
                    }
                }
                // Sends whatever remains after the last full batch.
                if (sbString.Length > 0)
                {
                    UploadResults(dal, resultsId, sbString.ToString());
                }
            }
        }

        /// <summary>
        /// Uploads the results.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="resultsId">The result set id.</param>
        /// <param name="objectIds">The object ids.</param>
        public static void UploadResults(MesaDAL dal, Guid resultsId, string objectIds)
        {
            SqlParameter[] parameters = new SqlParameter[]
                {
                    MesaDAL.MakeInParam("@resultsId", SqlDbType.UniqueIdentifier, 0, resultsId), 
                    MesaDAL.MakeInParam("@objectIds", SqlDbType.VarChar, 8000, objectIds), 
                };
            string tempTableName = "#tmp_findresults";
            // The generated script first copies the existing FindResults rows of this result set
            // into #tmp_findresults so the highest rownbr already used can be found. The result id
            // is passed as text, which GetFindResultsTempTable quotes.
            string sql = GetFindResultsTempTable(tempTableName, resultsId.ToString());
            StringBuilder sbSQL = new StringBuilder();
            sbSQL.Append("DECLARE @lastrownbr int ");
            sbSQL.Append("SELECT @lastrownbr = MAX(rownbr) ");
            sbSQL.AppendFormat("FROM {0} ", tempTableName);
            sbSQL.Append("WHERE searchid = @resultsId ");
            // With no existing rows MAX gives NULL, which becomes 0. New rows are numbered by the
            // split function's id plus that maximum; for example, if rows up to rownbr 214 exist,
            // a split row with id 1 is stored as 215.
            sbSQL.Append("IF (@lastrownbr IS NULL) SET @lastrownbr = 0; ");

            sbSQL.Append("SELECT id, val ");
            sbSQL.Append("INTO #tmp_objectids ");
            // The comma-separated id text is split into rows in a temp table, so the list
            // overload's batches all go through the same path.
            sbSQL.Append("FROM dbo.fn_SplitStringGuid( @objectIds, ',', 0 ) ");

            sbSQL.Append("SELECT @resultsId as searchid, T.val as objectid, (T.id + @lastrownbr) as rownbr ");
            sbSQL.Append("INTO #tmp_findresults_insert ");
            sbSQL.Append("FROM #tmp_objectids T ");
            // The inner join against dbo.Objects drops ids with no Objects row, so only existing
            // objects are stored. This join must run before the USE tempdb below, while
            // dbo.Objects still resolves in the application database.
            sbSQL.Append("INNER JOIN dbo.Objects O ");
            sbSQL.Append("  ON O.objectid = T.val ");

            // now add them to the tmp table
            sbSQL.Append("USE tempdb; ");
            // After the switch to tempdb, the staged rows go into FindResults. Temp tables created
            // earlier in the batch stay readable across the database switch.
            sbSQL.Append("INSERT INTO [FindResults] (searchid, objectid, rownbr) ");
            sbSQL.Append("SELECT searchid, objectid, rownbr ");
            sbSQL.Append("FROM #tmp_findresults_insert ");

            // run it.
            dal.RunWork(sql + sbSQL.ToString(), parameters);
        }

        /// <summary>
        /// Clears the result set.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="resultsId">The results id.</param>
        public static void ClearResultSet(MesaDAL dal, Guid resultsId)
        {
            // An empty id does nothing. Otherwise the procedure is called with @userid explicitly
            // NULL and the search id as the only identifying value.
            if (resultsId != Guid.Empty)
            {
                System.Data.SqlClient.SqlParameter[] parameters = new System.Data.SqlClient.SqlParameter[] 
                {
                    MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, DBNull.Value),
                    MesaDAL.MakeInParamGuid("@searchid", resultsId)
                };
                // run it.
                dal.RunProc("cb_Find_ClearResults", parameters);
            } // if (!Guid.Empty)
        } // ClearResultSet(resultsId)

        /// <summary>
        /// Gets the available billable objects
        /// </summary>
        /// <returns></returns>
        public static CBKeyValuePairCollection GetBillableObject(MesaDAL dal, Boolean plural = false)
        {
            // The flag picks between two fixed column names: plural reads name, otherwise
            // singularname.
            string NameType = (plural) ? "name" : "singularname";
            string sql = "SELECT id as ObjectType, " + NameType + " as ObjectName FROM [MesaSysObjects] WHERE isbillable=1;";
            CBKeyValuePairCollection BillableCollection = new CBKeyValuePairCollection();
            using (SqlDataReader r = dal.RunSqlQueryReader(sql))
            {
                while (r.Read())
                {
                    // Keys are the object type ids as text and values are the chosen names, in the
                    // order the query returns the rows.
                    BillableCollection.Add(new CBKeyValuePair(r["ObjectType"].ToString(), r["ObjectName"].ToString()));
                }
            }
            return BillableCollection;
        }

        /// <summary>
        /// Gets the user list.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="includeGroups">if set to <c>true</c> [include groups].</param>
        /// <param name="includeInactive">if set to <c>true</c> [include inactive].</param>
        /// <returns></returns>
        public static List<NameGuidType> GetUserList(MesaDAL dal, bool includeGroups, bool includeInactive)
        {
            // Both flags go to the procedure as bits, and the procedure decides which users and
            // groups come back and in what order.
            SqlParameter[] parameters = new SqlParameter[] 
                {
                    MesaDAL.MakeInParam("@getGroups", SqlDbType.Bit, 0, includeGroups),
                    MesaDAL.MakeInParam("@getInactive", SqlDbType.Bit, 0, includeInactive)
                };
            using (SqlDataReader rdData = dal.RunProcReader("cb_Users_GetUserList", parameters))
            {
                // No rows returns null rather than an empty list, so callers such as
                // GetDropDownValues must check for null.
                if (rdData.HasRows)
                {
                    List<NameGuidType> users = new List<NameGuidType>();
                    while (rdData.Read())
                    {
                        // A missing type becomes -1 and a missing inactive flag false.
                        // GetDropDownValues relies on Type and Inactive to place separators
                        // between groups of users.
                        NameGuidType user = new NameGuidType()
                        {
                            GuidId = MesaUtilsBase.ParseGuid(rdData["id"]),
                            Name = MesaUtilsBase.ParseString(rdData["name"]),
                            Type = MesaUtilsBase.ParseInteger(rdData["type"], -1),
                            Inactive = MesaUtilsBase.ParseBoolean(rdData["inactive"], false)
                        };
                        users.Add(user);
                    }
                    return users;
                } // if (rdData.HasRows)
            } // using (SqlDataReader rdData = dal.RunProcReader("cb_Users_GetUserList", parameters))
            return null;
        }

        /// <summary>
        /// Object for automatically populating certain time & expense fields from DB sources
        /// </summary>
        /// <param name="dal"></param>
        /// <param name="userId"></param>
        /// <param name="billableId"></param>
        /// <param name="productId"></param>
        /// <param name="entryDate"></param>
        /// <returns></returns>
        public static TimeExpenseAdditionalInfo2 GetTimeExpenseAdditionalInfo(MesaDAL dal, Guid userId, Guid billableId, Guid productId, string entryDate)
        {
            // Settings for the billable object are gathered first, then the rate. The rate's type
            // and source table come back through out parameters and are copied onto the result.
            var additionalInfo = new TimeExpenseAdditionalInfo2(){
                TimeExpenseSettings = GetTimeExpenseSettings(dal, billableId),
            };
            BillingRateTypes rateType;
            Guid sourceRateTableId = Guid.Empty;
            additionalInfo.BillingRate = ServerHelper.GetBillingRate(dal, out rateType, out sourceRateTableId, userId, billableId, productId, entryDate);
            additionalInfo.RateType = rateType;
            additionalInfo.SourceRateTableId = sourceRateTableId;
            return additionalInfo;
        }

        public static TimeExpenseSettings GetTimeExpenseSettings(MesaDAL dal, Guid objectId)
        {
            var timeExpenseSettings = new TimeExpenseSettings();
            // Every key shares the TimeExpenseSettings_ prefix, so GetMultipleSettings groups them
            // into one folder and sends them as a single folder:name list.
            var settingKeys = new List<string>
            {
                "TimeExpenseSettings_AlwaysShowAllTimeInputFields",
                "TimeExpenseSettings_BillingCodeDropDownLabel",
                "TimeExpenseSettings_SecondaryCodeDropDownLabel",
                "TimeExpenseSettings_ShowSecondaryCodeDropDown",
                "TimeExpenseSettings_RequireSecondaryCode",
                "TimeExpenseSettings_DefaultTimeCode",
                "TimeExpenseSettings_DefaultSecondaryCode",
                "TimeExpenseSettings_DefaultHardCostExpenseCode",
                "TimeExpenseSettings_DefaultSoftCostExpenseCode",
                "TimeExpenseSettings_BillingCodeClass",
                "TimeExpenseSettings_SecondaryCodeClass",
                "TimeExpenseSettings_ShowBillingCodeDropDown",
                "TimeExpenseSettings_ShowDocument",
                "TimeExpenseSettings_ShowPrivateNotes",
                "TimeExpenseSettings_Terms"
            };
            // get the billable object that is marked as the client for the server
            int clientLookupFld = MesaUtilsBase.ParseInteger(ServerHelper.GetServerSetting(dal, "BillableClientLookup"), -1);
            // get all the settings
            var settings = ServerHelper.GetMultipleSettings(dal, settingKeys, objectId, new int[] { clientLookupFld });
            // Settings are looked up on the object and on whatever its BillableClientLookup field
            // points to; -1 is passed as the field when that setting is absent. With no values
            // returned, the result keeps TimeExpenseSettings' own defaults.
            if (settings != null && !MesaUtilsBase.CollectionIsNullOrEmpty(settings))
            {
                timeExpenseSettings.AlwaysShowAllTimeInputFields = MesaUtilsBase.ParseBoolean(settings.GetValueByKey("TimeExpenseSettings_AlwaysShowAllTimeInputFields"));
                timeExpenseSettings.BillingCodeDropDownLabel = settings.GetValueByKey("TimeExpenseSettings_BillingCodeDropDownLabel");
                timeExpenseSettings.SecondaryCodeDropDownLabel = settings.GetValueByKey("TimeExpenseSettings_SecondaryCodeDropDownLabel");
                timeExpenseSettings.RequireSecondaryCode = MesaUtilsBase.ParseBoolean(settings.GetValueByKey("TimeExpenseSettings_RequireSecondaryCode"));
                timeExpenseSettings.ShowSecondaryCodeDropDown = MesaUtilsBase.ParseBoolean(settings.GetValueByKey("TimeExpenseSettings_ShowSecondaryCodeDropDown"));
                timeExpenseSettings.DefaultTimeCode = settings.GetValueByKey("TimeExpenseSettings_DefaultTimeCode");
                timeExpenseSettings.DefaultSecondaryCode = settings.GetValueByKey("TimeExpenseSettings_DefaultSecondaryCode");
                timeExpenseSettings.DefaultHardCostExpenseCode = settings.GetValueByKey("TimeExpenseSettings_DefaultHardCostExpenseCode");
                timeExpenseSettings.DefaultSoftCostExpenseCode = settings.GetValueByKey("TimeExpenseSettings_DefaultSoftCostExpenseCode");
                timeExpenseSettings.BillingCodeClass = MesaUtilsBase.ParseInteger(settings.GetValueByKey("TimeExpenseSettings_BillingCodeClass"));
                timeExpenseSettings.SecondaryCodeClass = MesaUtilsBase.ParseInteger(settings.GetValueByKey("TimeExpenseSettings_SecondaryCodeClass"));
                timeExpenseSettings.ShowBillingCodeDropDown = MesaUtilsBase.ParseBoolean(settings.GetValueByKey("TimeExpenseSettings_ShowBillingCodeDropDown"));
                timeExpenseSettings.ShowDocument = MesaUtilsBase.ParseBoolean(settings.GetValueByKey("TimeExpenseSettings_ShowDocument"));
                // ShowPrivateNotes is the one flag that defaults to true when its value cannot be
                // parsed. The other booleans and integers use the parsers' plain defaults, and
                // string settings are copied as returned.
                timeExpenseSettings.ShowPrivateNotes = MesaUtilsBase.ParseBoolean(settings.GetValueByKey("TimeExpenseSettings_ShowPrivateNotes"), true);
                timeExpenseSettings.Terms = MesaUtilsBase.ParseInteger(settings.GetValueByKey("TimeExpenseSettings_Terms"));
            }
            return timeExpenseSettings;
        }

        /// <summary>
        /// Gets the billing rate information used for the specified parmaters
        /// </summary>
        /// <param name="dal"></param>
        /// <param name="rateType"></param>
        /// <param name="sourceRateTableId"></param>
        /// <param name="userId"></param>
        /// <param name="billableId"></param>
        /// <param name="productId"></param>
        /// <param name="entryDate"></param>
        /// <returns>Returns the billing rate</returns>
        public static decimal GetBillingRate(MesaDAL dal, out MesaUtilities.BillingRateTypes rateType, out Guid sourceRateTableId, Guid userId, Guid billableId, Guid productId, string entryDate)
        {
            // The source table id starts empty and stays empty on the flat-rate path.
            sourceRateTableId = Guid.Empty;
            decimal objBillRate;
            objBillRate = 0;
            if (productId != Guid.Empty)
            {
                // A product's own value for field 3102 on object type 31 is tried first, with 0 as
                // the default. For example, a product holding 150.00 returns 150.00 as
                // ActivityFlatRate. An empty product id, a missing value or 0 falls through to the
                // procedure.
                objBillRate = ServerHelper.GetFieldValueDecimal(dal, productId, 31, 3102, 0);
            }
            if (objBillRate > 0)
            {
                rateType = MesaUtilities.BillingRateTypes.ActivityFlatRate;
                return objBillRate;
            }
            else
            {
                MesaUtilities.BillingRateModel brObj;
                // The model carries product, user, billable object and entry date into
                // GetBillingRateByUserAndObject. That method fills rate, source table and rate
                // type on the model, and the values are then passed out.
                brObj = new MesaUtilities.BillingRateModel(productId, userId, billableId, entryDate);
                GetBillingRateByUserAndObject(dal, ref brObj);
                rateType = brObj.RateType;
                sourceRateTableId = brObj.SourceRateTableId;
                return brObj.BillingRate;
            }
        }

        /// <summary>
        /// Gets the field value for the specified objectId
        /// </summary>
        /// <param name="dal"></param>
        /// <param name="objectId">The object to get the value for</param>
        /// <param name="objectType"></param>
        /// <param name="fieldType">The field value to retrieve</param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static decimal GetFieldValueDecimal(MesaDAL dal, Guid objectId, int objectType, int fieldType, decimal defaultValue)
        {
            // Calls GetFieldValue with no child field (-1) and no user id, then parses the result.
            // A null or unparseable value gives defaultValue.
            return MesaUtilsBase.ParseDecimal(GetFieldValue(dal, objectId, objectType, fieldType, -1, null), defaultValue);
        }

        private static void GetBillingRateByUserAndObject(MesaDAL dal, ref MesaUtilities.BillingRateModel rateModel)
        {
            // A null model is ignored. The parameters are placed by index because the output
            // values are read back afterwards from slots 3, 4 and 5.
            if (rateModel == null) return;

            SqlParameter[] sqlParameters = new SqlParameter[6];
            sqlParameters[0] = MesaDAL.MakeInParam("@timekeeperId", rateModel.UserId);
            sqlParameters[1] = MesaDAL.MakeInParam("@billableId", rateModel.BillableId);

            // An empty date string becomes a SQL NULL date. A non-empty one is passed as the
            // string itself for the Date parameter, leaving conversion to the data provider.
            if (string.IsNullOrEmpty(rateModel.Date))
            {
                sqlParameters[2] = MesaDAL.MakeInParam("@entryDate", System.Data.SqlDbType.Date, 0, DBNull.Value);
            }
            else
            {
                sqlParameters[2] = MesaDAL.MakeInParam("@entryDate", System.Data.SqlDbType.Date, 0, rateModel.Date);
            }

            // Precision 18 and scale 2 are set on the decimal output so fractional rates such as
            // 87.50 come back with their two decimals.
            sqlParameters[3] = MesaDAL.MakeOutParam("@billingRate", System.Data.SqlDbType.Decimal, 0);
            sqlParameters[3].Precision = 18;
            sqlParameters[3].Scale = 2;
            sqlParameters[4] = MesaDAL.MakeOutParam("@sourceRateTableId", System.Data.SqlDbType.UniqueIdentifier, 0);
            sqlParameters[5] = MesaDAL.MakeOutParam("@rateSource", System.Data.SqlDbType.NVarChar, 200);
            // ExecuteScalarProc only runs the procedure here; its scalar result is ignored and
            // everything is read from the output parameters.
            dal.ExecuteScalarProc("cb_BillingEntries_DetermineEntryRate", sqlParameters);

            rateModel.BillingRate = MesaUtilsBase.ParseDecimal(sqlParameters[3].Value, decimal.Zero);
            rateModel.SourceRateTableId = MesaUtilsBase.ParseGuid(sqlParameters[4].Value);
            string rateTypeString = MesaUtilsBase.ParseString(sqlParameters[5].Value);
            // The rate type is set from the returned source text only when that text is non-empty.
            // Otherwise RateType keeps the value the model already had.
            if (!string.IsNullOrEmpty(rateTypeString))
            {
                rateModel.SetBillingRateType(rateTypeString);
            }
        }

        /// <summary>
        /// Retreives the field information for the provided data.
        /// </summary>
        /// <param name="loggedInUser">The logged in user.</param>
        /// <param name="objectType">The type of the object.</param>
        /// <param name="fieldTypes">The field types.</param>
        /// <param name="includeDropDownValues">if set to <c>true</c> [include drop down values].</param>
        /// <returns>Returns <c>null</c> if none found</returns>
        public static List<FieldInformation> GetFieldInformation(Torlaro.LoggedInUser loggedInUser, int objectType,
                                                                  List<int> fieldTypes, bool includeDropDownValues)
        {
            // setup the field types
            if (objectType > 0 && !MesaUtilsBase.CollectionIsNullOrEmpty(fieldTypes))
            {
                // Pairs the single object type with each field type, keeping the list order. A
                // non-positive object type or an empty list returns null without a query.
                List<KeyValuePair<int, int>> typesToGet = new List<KeyValuePair<int, int>>(fieldTypes.Count);
                for (int i = 0; i < fieldTypes.Count; i++)
                {
                    typesToGet.Add(new KeyValuePair<int, int>(objectType, fieldTypes[i]));
                }
                return GetFieldInformation(loggedInUser, typesToGet, includeDropDownValues);
            }
            return null;
        }

        /// <summary>
        /// Retreives the field information for the provided data.
        /// </summary>
        /// <param name="loggedInUser">The logged in user.</param>
        /// <param name="fieldTypes">The field types.</param>
        /// <param name="includeDropDownValues">if set to <c>true</c> [include drop down values].</param>
        /// <returns>Returns <c>null</c> if none found</returns>
        public static List<FieldInformation> GetFieldInformation(Torlaro.LoggedInUser loggedInUser,
                                                                  List<KeyValuePair<int, int>> fieldTypes, bool includeDropDownValues)
        {
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(fieldTypes))
            {
                StringBuilder sbSQL = new StringBuilder();
                // Each requested pair goes into a table variable along with its list position, and
                // ORDER BY T.pos returns the fields in the caller's order. The integers are
                // written straight into the SQL text.
                sbSQL.Append("DECLARE @TypeList TABLE (objecttype int, itemtype int, pos int) ");
                for (int i = 0; i < fieldTypes.Count; i++)
                {
                    int curObjType = fieldTypes[i].Key;
                    int curItemType = fieldTypes[i].Value;
                    sbSQL.AppendFormat("INSERT INTO @TypeList (objecttype, itemtype, pos) VALUES ({0}, {1}, {2})", curObjType, curItemType, i);
                }
                sbSQL.Append("SELECT I.objecttype, I.type, I.label, I.validations, I.bulktype, I.ctsdatatype, I.lookuptype, I.[required], F.id AS [formulaid], I.autoincrement, I.autoincrement_length, I.autoincrement_currentmax, I.taggingType, I.highlightTagType ");
                sbSQL.Append("FROM @TypeList T ");
                sbSQL.Append("INNER JOIN dbo.MesaSysItems I ");
                sbSQL.Append("  ON  I.objecttype = T.objecttype ");
                sbSQL.Append("  AND I.[type]     = T.itemtype ");
                sbSQL.Append("LEFT OUTER JOIN dbo.Formulas F ");
                sbSQL.Append("  ON  F.objecttype = I.objecttype ");
                sbSQL.Append("  AND F.itemtype   = I.[type] ");
                // Pairs with no MesaSysItems row, or whose item is marked deleted, drop out, so
                // the result can be shorter than the request. A Formulas row for the same object
                // and item type supplies formulaid.
                sbSQL.Append("WHERE I.deleted IS NULL ");
                sbSQL.Append("ORDER BY T.pos ");
                // execute the sql, and fill the schema item collection with the data.
                using (SqlDataReader rdr = loggedInUser.mesaDAL.RunSqlQueryReader(sbSQL.ToString()))
                {
                    // No matching rows returns null rather than an empty list.
                    if (rdr.HasRows)
                    {
                        List<FieldInformation> fields = new List<FieldInformation>();
                        while (rdr.Read())
                        {
                            FieldInformation field = new FieldInformation()
                            {
                                ObjectType = MesaUtilsBase.ParseInteger(rdr["objecttype"], -1),
                                ItemType = MesaUtilsBase.ParseInteger(rdr["type"], -1),
                                Label = MesaUtilsBase.ParseString(rdr["label"]),
                                BulkType = MesaUtilsBase.ParseEnumerator<ItemCtrlType>(rdr["bulktype"], ItemCtrlType.Text),
                                LookupType = MesaUtilsBase.ParseInteger(rdr["lookuptype"], -1),
                                Required = MesaUtilsBase.ParseBoolean(rdr["required"], false),
                                Validations = MesaUtilsBase.ParseInteger(rdr["validations"], 0),
                                CtsDataType = MesaUtilsBase.ParseString(rdr["ctsdatatype"]),
                                IsHTMLEditor = false
                            };

                            // check validations
                            if (field.Validations > 0)
                            {
                                // The bits are checked in a fixed priority and only the first
                                // match counts: 8 gives Max, then 2 gives None, then 32 gives Min,
                                // then 64 marks an HTML editor. For example, Validations 10 (8 and
                                // 2) gives Max, and 96 (32 and 64) gives Min with IsHTMLEditor
                                // left false.
                                if ((field.Validations & 8) > 0)
                                {
                                    field.Adjustment = FieldAdjustors.Max;
                                }
                                else if ((field.Validations & 2) > 0)
                                {
                                    field.Adjustment = FieldAdjustors.None;
                                }
                                else if ((field.Validations & 32) > 0)
                                {
                                    field.Adjustment = FieldAdjustors.Min;
                                }
                                else if ((field.Validations & 64) > 0)
                                {
                                    field.IsHTMLEditor = true;
                                }
                            }

                            // type & formulas -------------------------------
                            Type t = MesaUtilsBase.GetType(field.CtsDataType);
                            // DataType is worked out from the item type, the bulk control type,
                            // the .NET type named by ctsdatatype and the validation bits, and it
                            // is stored as the enum's name.
                            field.DataType = MesaSchema.FieldTypeGet(field.ItemType, (int)field.BulkType, t, field.Validations).ToString();
                            // check for a formula
                            if (MesaUtilsBase.ParseInteger(rdr["formulaid"], -1) > 0)
                            {
                                // Any positive formula id makes the field a formula and read-only.
                                field.IsFormula = true;
                                field.ReadOnly = true;
                            } // if (MesaUtilsBase.ParseInteger(rdr["formulaid"], -1) > 0)

                            // tagging --------------------
                            int tagType = MesaUtilsBase.ParseInteger(rdr["taggingType"], -1);
                            // Tag types are copied only when positive, so fields without tagging
                            // keep the FieldInformation defaults.
                            if (tagType > 0)
                            {
                                field.TaggingType = tagType;
                            }
                            int hightlightTagType = MesaUtilsBase.ParseInteger(rdr["highlightTagType"], -1);
                            if (hightlightTagType > 0)
                            {
                                field.HighlightTagType = hightlightTagType;
                            }

                            // auto increment ------------
                            field.IsAutoIncrement = MesaUtilsBase.ParseBoolean(rdr["autoincrement"], false);
                            // Auto-increment fields get their length and current maximum, -1 when
                            // missing, and become read-only.
                            if (field.IsAutoIncrement)
                            {
                                field.AutoIncrementLength = MesaUtilsBase.ParseInteger(rdr["autoincrement_length"], -1);
                                field.AutoIncrementCurrentMax = MesaUtilsBase.ParseInteger(rdr["autoincrement_currentmax"], -1);
                                field.ReadOnly = true;
                            }

                            // dates are read only -------------
                            switch (field.ItemType)
                            {
                                // Item types 3 and 4 override everything set above: DataType
                                // becomes DateTime, Adjustment becomes Max and the field is
                                // read-only, even if the validation bits chose another adjustment.
                                case 3:
                                case 4:
                                    field.DataType = FieldType.DateTime.ToString();
                                    field.Adjustment = FieldAdjustors.Max;
                                    field.ReadOnly = true;
                                    break;
                            }
                            // drop down, but not for read only fields.
                            if (includeDropDownValues && !field.ReadOnly)
                            {
                                // This runs after every ReadOnly assignment, so formula,
                                // auto-increment and item type 3 or 4 fields never get drop-down
                                // values. Every other field may cost extra queries through
                                // GetDropDownValues.
                                DropDownInformation dropDownInfo = GetDropDownValues(loggedInUser.mesaDAL, field.ObjectType, field.ItemType);
                                if (dropDownInfo != null)
                                {
                                    field.DropDownValues = dropDownInfo.Values;
                                }
                            } // if (includeDropDownValues && !field.ReadOnly)
                            // add it to the list
                            fields.Add(field);
                        }
                        // return the items.
                        return fields;
                    } // if (rdr.HasRows)
                } // using (SqlDataReader rdr = loggedInUser.mesaDAL.RunSqlQueryReader(sbSQL.ToString()))
            } // if (!MesaUtilsBase.CollectionIsNullOrEmpty(fieldTypes))
            return null;
        }

        /// <summary>
        /// Retreives the drop down values.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="itemType">Type of the item.</param>
        /// <returns></returns>
        public static DropDownInformation GetDropDownValues(MesaDAL dal, int objectType, int itemType)
        {
            // ForceDropDown starts true and is cleared only in the free-value branch near the end.
            DropDownInformation dropDownInfo = new DropDownInformation() { ObjectType = objectType, ItemType = itemType, ForceDropDown = true };
            List<DropDownValue> dropDownValues = new List<DropDownValue>();
            // Item type 2 lists subtypes. An All Classes entry with an empty value comes first,
            // then each subtype followed directly by its own sub-subtypes, so the nesting is
            // flattened in parent order.
            if (itemType == 2)
            {
                List<SchemaSubType> types = DataDictionary.GetSubTypeList(dal, objectType, 0, false, true);
                if (!MesaUtilsBase.CollectionIsNullOrEmpty(types))
                {
                    dropDownValues.Add(new DropDownValue()
                    {
                        DisplayText = "All Classes",
                        Value = ""
                    });
                    SchemaSubType subType;
                    List<SchemaSubType> subSubTypes = null;
                    for (int i = 0; i < types.Count; i++)
                    {
                        subType = types[i];
                        // Subtypes with an id of 0 or below are skipped, and so are their
                        // children.
                        if (subType.Id > 0)
                        {
                            dropDownValues.Add(new DropDownValue()
                            {
                                DisplayText = subType.Name,
                                Value = subType.Id.ToString()
                            });
                            // check for sub sub types.
                            subSubTypes = DataDictionary.GetSubTypeList(dal, objectType, subType.Id, true, false);
                            if (!MesaUtilsBase.CollectionIsNullOrEmpty(subSubTypes))
                            {
                                for (int ii = 0; ii < subSubTypes.Count; ii++)
                                {
                                    subType = subSubTypes[ii];
                                    dropDownValues.Add(new DropDownValue()
                                    {
                                        DisplayText = subType.Name,
                                        Value = subType.Id.ToString()
                                    });
                                }
                            }
                        }
                    }
                }
            }
            #region special names, dates & x-ref bools
            else if (itemType == 1)
            {
                // Item type 1 has three fixed choices with values 0, 1 and 2: active, inactive and
                // either.
                dropDownValues = new List<DropDownValue>() { 
                    new DropDownValue() {Value = 0.ToString(), DisplayText = "is active" },
                    new DropDownValue() {Value = 1.ToString(), DisplayText = "is inactive" },
                    new DropDownValue() {Value = 2.ToString(), DisplayText = "is either" }
                };
            }
            else
            {
                SchemaItem item = DataDictionary.ItemGet(dal, objectType, itemType);
                // Items of type 6 or 5, or items with lookup type 1, list users. Groups are
                // included only for type 5, and inactive users are left out when the lookup type
                // is 1.
                if (itemType == 6 ||
                    itemType == 5 ||
                    item.LookupType == 1)
                {
                    bool includeGroups = (itemType == 5);
                    bool includeIactive = !(item.LookupType == 1);
                    var users = ServerHelper.GetUserList(dal, includeGroups, includeIactive);
                    int currentType = -1;
                    bool currentInactiveValue = false;
                    if (!MesaUtilsBase.CollectionIsNullOrEmpty(users))
                    {
                        // When GetUserList found anyone, the list opens with a blank entry, a
                        // Current User entry carrying DataDictionary.CURRENTUSER, and a separator.
                        dropDownValues.Add(new DropDownValue()
                        {
                            DisplayText = "",
                            Value = ""
                        });
                        dropDownValues.Add(new DropDownValue()
                        {
                            DisplayText = "Current User",
                            Value = DataDictionary.CURRENTUSER
                        });
                        dropDownValues.Add(DropDownValue.Separator);
                        // normal user list
                        for (int i = 0; i < users.Count; i++)
                        {
                            var user = users[i];
                            // A separator goes in when the user type changes from a previous
                            // positive type, or else when the inactive flag changes. For example,
                            // active type 10, inactive type 10, then active type 20 produce a
                            // separator before the inactive user and another before the type 20
                            // user.
                            if (currentType > 0 && user.Type != currentType)
                            {
                                dropDownValues.Add(DropDownValue.Separator);
                            }
                            else if (currentInactiveValue != user.Inactive)
                            {
                                dropDownValues.Add(DropDownValue.Separator);
                            }
                            DropDownValue dpDrown = new DropDownValue() { Value = user.GuidId.ToString(), DisplayText = user.Name };
                            dropDownValues.Add(dpDrown);
                            currentType = user.Type;
                            currentInactiveValue = user.Inactive;
                        } // for (int i = 0; i < users.Count; i++)
                    }// if (!MesaUtilsBase.CollectionIsNullOrEmpty(users))
                }
                else if (item.GetCtsType() == typeof(bool))
                {
                    // Boolean items offer 1 for true and 0 for false.
                    dropDownValues = new List<DropDownValue>() { 
                        new DropDownValue() {Value = "1", DisplayText = "is true" },
                        new DropDownValue() {Value = "0", DisplayText = "is false" }
                    };
                } // end bools
                else
                {
                    // Any other item clears ForceDropDown and offers its defined item values after
                    // a blank entry, using each value's label as both the text and the value.
                    dropDownInfo.ForceDropDown = false;
                    var dataVals = DataDictionary.ItemValuesGet(dal, objectType, itemType);
                    if (!MesaUtilsBase.CollectionIsNullOrEmpty(dataVals))
                    {
                        dropDownValues.Add(new DropDownValue()
                        {
                            DisplayText = "",
                            Value = ""
                        });
                        for (int i = 0; i < dataVals.Count; i++)
                        {
                            SchemaItemValue curValue = dataVals[i];
                            dropDownValues.Add(new DropDownValue()
                            {
                                DisplayText = curValue.Label,
                                Value = curValue.Label
                            });
                        }
                    } // if (!MesaUtilsBase.CollectionIsNullOrEmpty(dataVals))
                } // else
            }
            #endregion
            // An empty list, including the item-value branch when no values are defined, yields
            // null instead of a DropDownInformation with no values.
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(dropDownValues))
            {
                dropDownInfo.Values = dropDownValues.ToArray();
                return dropDownInfo;
            }
            return null;
        }

        /// <summary>
        /// Gets the lookup value for the lookup fields attached to the object.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="settingKeys">The setting keys.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="lookupFields">The lookup fields.</param>
        /// <returns></returns>
        public static CBKeyValuePairCollection GetMultipleSettings(MesaDAL dal, List<string> settingKeys, Guid objectId, int[] lookupFields)
        {
            // With no object, the server-wide settings overload is used and lookupFields is
            // ignored.
            if (objectId == Guid.Empty)
            {
                return GetMultipleSettings(dal, settingKeys);

            }
            // convert the non empty object ids into a string delimited with a comma
            string[] ids = (from x in ServerHelper.GetLookupValues(dal, objectId, lookupFields) select x.ToString()).ToArray();
            // The ids are the objects reached through the given lookup fields on objectId, or
            // objectId alone when none are found, joined with commas.
            string idsToFind = string.Join(",", ids);

            // the final collection
            CBKeyValuePairCollection values = new CBKeyValuePairCollection();
            if (!MesaUtilsBase.CollectionIsNullOrEmpty(settingKeys))
            {
                // organize the settings into folders; in this way we can build a compact query string.
                settingKeys.Sort(); // this will ensure all the keys for the same folder are next to each other.
                // The key list is sorted in place, which also reorders the caller's list, so keys
                // of one folder sit together. Each key is split at its first underscore into
                // folder and name. A key with no underscore, or one starting with an underscore,
                // goes under the empty folder with its whole text.
                Dictionary<string, List<string>> folders = new Dictionary<string, List<string>>();
                List<string> curList;
                StringBuilder sbKeys = new StringBuilder();
                string settingKey, folderKey, curKey;
                int pos;
                for (int i = 0; i < settingKeys.Count; i++)
                {
                    settingKey = settingKeys[i];
                    if (!string.IsNullOrEmpty(settingKey))
                    {
                        folderKey = string.Empty;
                        // try to find the folder
                        pos = settingKey.IndexOf('_');
                        if (pos > 0)
                        {
                            // a folder exists.
                            folderKey = settingKey.Substring(0, pos);
                            // For example, TimeExpenseSettings_Terms becomes folder
                            // TimeExpenseSettings and name Terms.
                            curKey = settingKey.Substring(pos + 1);
                        }
                        else
                        {
                            curKey = settingKey;
                        }
                        if (!folders.ContainsKey(folderKey))
                        {
                            // this folder has not been seen yet.
                            curList = new List<string>();
                            folders.Add(folderKey, curList);
                        }
                        else
                        {
                            curList = folders[folderKey];
                        }
                        curList.Add(curKey);
                    }
                }
                // retrieve the values from the stored procedure
                bool firstKey;
                sbKeys = new StringBuilder();
                // Folders are written as folder:name,name; joined by semicolons. For example, keys
                // A_x, A_y and B_z give A:x,y;B:z.
                foreach (string folder in folders.Keys)
                {
                    curList = folders[folder];
                    // add ; if this already has key strings
                    if (sbKeys.Length > 0)
                    {
                        sbKeys.Append(";");
                    }
                    sbKeys.AppendFormat("{0}:", folder);
                    firstKey = true;
                    for (int i = 0; i < curList.Count; i++)
                    {
                        if (firstKey)
                        {
                            firstKey = false;
                        }
                        else
                        {
                            sbKeys.Append(",");
                        }
                        sbKeys.Append(curList[i]);
                        // Once the text reaches 7900 characters it is sent, and a new string
                        // starts with the current folder's prefix so the remaining names stay
                        // under the right folder.
                        if (sbKeys.Length >= 7900)
                        {
                            GetMultipleSettings(dal, idsToFind, sbKeys.ToString(), ref values);
                            sbKeys.Length = 0;
                            sbKeys.Capacity = 0;
                            sbKeys.AppendFormat("{0}:", folder);
                            firstKey = true;
                        }
                    } // for (int i = 0; i < curList.Count; i++)
                }
                // The leftover partial string is sent last, and every batch adds to the same
                // values collection.
                if (sbKeys.Length > 0)
                {
                    GetMultipleSettings(dal, idsToFind, sbKeys.ToString(), ref values);
                } // if (sbKeys.Length > 0)

            } // if (!MesaUtilsBase.CollectionIsNullOrEmpty(settingKeys))
            // return the values.
            return values;
        }
        /// <summary>
        /// Get multiple settings from multiple objects
        /// </summary>
        /// <param name="idStrings"></param>
        /// <param name="settingKeys"></param>
        /// <param name="settings"></param>
        private static void GetMultipleSettings(MesaDAL dal, string idStrings, string settingKeys, ref CBKeyValuePairCollection settings)
        {
            // Does nothing when there are no keys or when the database has no
            // cb_ObjectSettings_GetMultipleSettings procedure, so the caller simply gets no
            // settings from this call.
            if (!(string.IsNullOrEmpty(settingKeys)) && dal.ProcExists("cb_ObjectSettings_GetMultipleSettings"))
            {
                SqlParameter[] cmdParameters = new SqlParameter[] { 
                    MesaDAL.MakeInParam("@objectIds", SqlDbType.VarChar, 8000, idStrings), 
                    MesaDAL.MakeInParam("@settingKeys", SqlDbType.VarChar, 8000, settingKeys)
                };
                using (SqlDataReader rdData = dal.RunProcReader("cb_ObjectSettings_GetMultipleSettings", cmdParameters))
                {
                    while (rdData.Read())
                    {
                        // Each row adds a pair keyed by its settingskey column. Rows for the same
                        // key from different objects are all added to the collection.
                        CBKeyValuePair pair = new CBKeyValuePair()
                        {
                            Key = MesaUtilsBase.ParseString(rdData["settingskey"]),
                            Value = MesaUtilsBase.ParseString(rdData["data"]),
                        };
                        settings.Add(pair);
                    } // while
                }
            }
        }

        /// <summary>
        /// Gets multiples setting values given setting keys
        /// </summary>
        /// <param name="settingKeys"></param>
        /// <returns></returns>
        public static CBKeyValuePairCollection GetMultipleSettings(MesaDAL dal, IEnumerable<string> settingKeys)
        {
            // Null or empty keys are skipped, and the collection is returned even when nothing was
            // found.
            CBKeyValuePairCollection settings = new CBKeyValuePairCollection();
            StringBuilder sbKeys = new StringBuilder();
            foreach (var key in settingKeys)
            {
                if (!(string.IsNullOrEmpty(key)))
                {


                    // Keys are joined with commas and sent before the text would reach 8000
                    // characters. For example, with 7990 characters buffered, a 12-character key
                    // needs 7990 + 12 + 1 = 8003, so the buffer is sent first and the key starts
                    // the next one.
                    if ((sbKeys.Length + key.Length + 1) >= 8000)
                    { // in case its large.
                        GetMultipleSettings(dal, sbKeys.ToString(), settings);
                        sbKeys.Length = 0;
                        sbKeys.Capacity = 0;
                    }
                    if (sbKeys.Length > 0)
                    {
                        sbKeys.Append(",");
                    }
                    sbKeys.Append(key);
                }
            } // foreach
            if (sbKeys.Length > 0)
            {
                GetMultipleSettings(dal, sbKeys.ToString(), settings);
            }
            return settings;
        }

        /// <summary>
        /// Get multiple server settings
        /// </summary>
        /// <param name="settingKeys"></param>
        /// <param name="settings"></param>
        private static void GetMultipleSettings(MesaDAL dal, string settingKeys, CBKeyValuePairCollection settings)
        {
            if (!(string.IsNullOrEmpty(settingKeys)))
            {
                SqlParameter[] cmdParameters = new SqlParameter[] { 
                    MesaDAL.MakeInParam("@keys", SqlDbType.VarChar, 8000, settingKeys)
                };
                using (SqlDataReader rdData = dal.RunProcReader("cb_MesaSysSettings_GetMultipleSettings", cmdParameters))
                {
                    while (rdData.Read())
                    {
                        // Pairs are keyed by the desc column and valued by val, unlike the object
                        // overload, which uses settingskey and data.
                        CBKeyValuePair pair = new CBKeyValuePair()
                        {
                            Key = MesaUtilsBase.ParseString(rdData["desc"]),
                            Value = MesaUtilsBase.ParseString(rdData["val"]),
                        };
                        settings.Add(pair);
                    } // while
                }
            }
        }

        /// <summary>
        /// Gets a collection of object ids of related lookup values.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="objectId">The object id to start from.</param>
        /// <param name="lookupFields">A list of lookup fields to use from the object in question.</param>
        /// <returns></returns>
        public static List<Guid> GetLookupValues(MesaDAL dal, Guid objectId, params int[] lookupFields)
        {
            List<Guid> ids = new List<Guid>();
            // An empty object id or a missing procedure returns an empty list. Otherwise the field
            // numbers are joined with commas; for example, 12 and 40 become "12,40".
            if (objectId != Guid.Empty && dal.ProcExists("cb_ObjectLookups_GetLookupValues"))
            {
                string[] fields = (from x in lookupFields select x.ToString()).ToArray();
                string strFields = string.Join(",", fields);
                if (!string.IsNullOrEmpty(strFields))
                {
                    SqlParameter[] cmdParameters = new SqlParameter[] { 
                    MesaDAL.MakeInParam("@objectId", objectId), 
                    MesaDAL.MakeInParam("@lookupFields", SqlDbType.VarChar, 8000, strFields)
                };
                    using (SqlDataReader rdData = dal.RunProcReader("cb_ObjectLookups_GetLookupValues", cmdParameters))
                    {
                        while (rdData.Read())
                        {
                            ids.Add(MesaUtilsBase.ParseGuid(rdData["objectid"]));
                        } // while
                    }
                } // if (!string.IsNullOrEmpty(strFields))
                // When no lookup objects come back, the object itself is returned, so settings are
                // still looked up on it alone.
                if (ids.Count == 0)
                {
                    ids.Add(objectId);
                } // if (ids.Count == 0)
            }
            return ids;
        }

        /// <summary>
        /// Gets the type of the field based upon an object's type, an item's type & the specified child field type.
        /// </summary>
        /// <param name="objectId">The object id.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="fieldType">Type of the field.</param>
        /// <param name="childFieldType">Type of the child field.</param>
        /// <param name="loggedInUserId">The logged in user id.</param>
        /// <returns></returns>
        public static object GetFieldValue(MesaDAL dal, Guid objectId, int objectType, int fieldType, int childFieldType, Guid? loggedInUserId)
        {
            if (!loggedInUserId.HasValue)
            {
                loggedInUserId = Guid.Empty;
            }
            // A null DAL or a non-positive field type returns null without any query.
            if (dal != null && fieldType > 0)
            {
                // start the interogation.
                if (fieldType == 7)
                {
                    // Field type 7 returns the object id itself without a query.
                    return objectId;
                }
                // see if we can get objectType and or fieldType
                if (objectType <= 0)
                {
                    // A non-positive objectType is looked up, and it becomes -1 when the object
                    // has no row.
                    objectType = ServerHelper.GetObjectType(dal, objectId);
                }
                string colName = string.Empty, tableName = string.Empty;
                string joinField = "objectid";
                string filterField = "type";
                int childObjectType = -1;
                ItemCtrlType? type = null;
                // For object type 2, except field 1269, an activity column in dbo.Activities is
                // tried first. The type filter is cleared because the column itself is the field,
                // so the query matches on objectid alone.
                if (objectType == 2 && fieldType != 1269)
                {
                    // check activity specific fields.
                    colName = Torlaro.TorlaroServerData.GetActivityColumn(fieldType);
                    if (!string.IsNullOrEmpty(colName))
                    {
                        filterField = null;
                        tableName = "dbo.Activities";
                    } // if (!string.IsNullOrEmpty(colName))
                }

                if (string.IsNullOrEmpty(tableName))
                {
                    // check object specific fields.
                    string column = DataDictionary.GetProperyColumn(fieldType);
                    // Next, a property column on dbo.Objects is tried, also with no type filter.
                    // Only when neither applies is the item's control type consulted.
                    if (!String.IsNullOrEmpty(column))
                    {
                        tableName = "dbo.Objects";
                        filterField = null;
                        colName = column;
                    }
                    else
                    {
                        type = DataDictionary.ItemCtrlTypeGet(dal, objectType, fieldType);
                        // Text and large text read from per-item tables filtered by type, and
                        // lookups read the linked objectid from ObjectLookups by parentid and
                        // itemtype. Address, structured address and phone only choose a child
                        // object type, and the last two also set a default child field when none
                        // was given.
                        switch (type)
                        {
                            case ItemCtrlType.Text:
                                colName = "val";
                                tableName = "dbo.ObjectItemXRef";
                                break;
                            case ItemCtrlType.LargeText:
                                colName = "valtext";
                                tableName = "dbo.ItemsBulk";
                                break;
                            case ItemCtrlType.Lookup:
                                colName = "objectid";
                                tableName = "dbo.ObjectLookups";
                                joinField = "parentid";
                                filterField = "itemtype";
                                break;
                            case ItemCtrlType.Address:
                                childObjectType = 53;
                                break;
                            case ItemCtrlType.AddressStructured:
                                childObjectType = 58;
                                if (childFieldType <= 0)
                                {
                                    childFieldType = 1035;
                                }
                                break;
                            case ItemCtrlType.Phone:
                                childObjectType = 7;
                                if (childFieldType <= 0)
                                {
                                    childFieldType = 1259;
                                }
                                break;

                            default:
                                {
                                    break;
                                }
                        }
                    }
                }
                // addresses & phones
                if (childObjectType > 0 && childFieldType > 0)
                {
                    // Child values are found through relatedid and itemtype, with table and column
                    // taken from the data dictionary for the child type and field. For example, a
                    // phone field with childFieldType -1 uses child type 7 and field 1259, and its
                    // value is converted with that pair.
                    joinField = "relatedid";
                    filterField = "itemtype";
                    string tableColumnName;
                    DataDictionary.GetTableInformation(dal, childObjectType, childFieldType, out tableName, out tableColumnName, out colName);
                }

                // if there's a table and a column; get the value.
                if (!string.IsNullOrEmpty(colName) && !string.IsNullOrEmpty(tableName))
                {
                    StringBuilder sbSQL = new StringBuilder();
                    // Reads the first row where joinField equals the object id and, when a filter
                    // is set, where filterField equals fieldType. The identifiers come from the
                    // fixed choices above or from the data dictionary.
                    sbSQL.AppendFormat("SELECT TOP 1 {0} ", colName);
                    sbSQL.AppendFormat("FROM {0} ", tableName);
                    sbSQL.AppendFormat("WHERE {0} = @objectId ", joinField);
                    if (!String.IsNullOrEmpty(filterField))
                    {
                        sbSQL.AppendFormat("AND {0} = @fieldType ", filterField);
                    }

                    SqlParameter[] parameters = new SqlParameter[] { 
				    MesaDAL.MakeInParam("@objectId", objectId), 
				    MesaDAL.MakeInParam("@fieldType", SqlDbType.Int, 0, fieldType) 
                    };
                    object fieldValue = dal.ExecuteScalar(sbSQL.ToString(), parameters);
                    // Lookup items and field types 6 and 5 hold an object id, which is expanded
                    // through GetNameGuidType. An empty id falls through to the final null.
                    if (type == ItemCtrlType.Lookup)
                    {
                        Guid lookupId = MesaUtilsBase.ParseGuid(fieldValue);
                        if (lookupId != Guid.Empty)
                        {
                            return GetNameGuidType(dal, lookupId);
                        }
                    }
                    else if (fieldType == 6 ||
                          fieldType == 5)
                    {

                        Guid lookupId = MesaUtilsBase.ParseGuid(fieldValue);
                        if (lookupId != Guid.Empty)
                        {
                            return GetNameGuidType(dal, lookupId);
                        }
                    }
                    else
                    {
                        // run a type conversion if necc.
                        if (childObjectType > 0 && childFieldType > 0)
                        {
                            // Other values are converted using the schema of the child item when
                            // one was used, and the item itself otherwise. A failed conversion
                            // returns null.
                            ConvertFieldValue(dal, childObjectType, childFieldType, ref fieldValue);
                        }
                        else
                        {
                            ConvertFieldValue(dal, objectType, fieldType, ref fieldValue);
                        }
                        return fieldValue;
                    } // else - not a lookup
                } // if (!string.IsNullOrEmpty(colName) && !string.IsNullOrEmpty(tableName))
                // lastly check for addresses
                else if (childObjectType == 53)
                {
                    // A plain address has no default child field. Unless the caller supplies one,
                    // no table is chosen and the address rows are formatted as one multi-line
                    // string.
                    return GetAddressFieldAsString(dal, objectId, fieldType);
                } // else if (childObjectType == 53)
            }
            // Null also covers an unmapped field and an empty lookup id.
            return null;
        }

        /// <summary>
        /// Converts the field value from a generic type to the proper Cts type.
        /// </summary>
        /// <param name="dal">The dal.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="itemType">Type of the item.</param>
        /// <param name="val">The val.</param>
        public static void ConvertFieldValue(MesaDAL dal, int objectType, int itemType, ref object val)
        {
            // Null and DBNull are left as they are, as is any value whose item is not in the data
            // dictionary. val is replaced in place through ref.
            if (val != null && val != DBNull.Value)
            {
                SchemaItem schemaItem = DataDictionary.ItemGet(dal, objectType, itemType);
                if (schemaItem != null)
                {
                    Type ctsType = schemaItem.GetCtsType();
                    bool success = true;
                    try
                    {
                        if (ctsType == typeof(string))
                        {
                            string txt = val.ToString();
                            // For control type 1 strings, every line-break form becomes a
                            // placeholder first and then Environment.NewLine, so a \r\n pair stays
                            // one break rather than two. For example, on Windows "a\r\nb\nc" ends
                            // with both breaks as \r\n.
                            if (schemaItem.CtrlType == 1 && !string.IsNullOrEmpty(txt))
                            {
                                // restore the line breaks from the filtered text.
                                string tmpEndOfLine = "**CBLINEBREAK**";
                                txt = txt.Replace(Environment.NewLine, tmpEndOfLine);
                                txt = txt.Replace("\n", tmpEndOfLine);
                                txt = txt.Replace("\r", tmpEndOfLine);
                                txt = txt.Replace(tmpEndOfLine, Environment.NewLine);
                            }
                            val = txt;
                        }
                        else if (ctsType == typeof(int))
                        {
                            val = MesaUtilsBase.ParseInteger(val, ref success);
                        }
                        else if (ctsType == typeof(DateTime))
                        {
                            DateTime dt = MesaUtilsBase.ParseDate(val, ref success);
                            // Dates at or before MesaUtils.SQLDateMinValue count as failures.
                            // Later dates are stored as text from DateTime.ToString in the current
                            // culture, not as DateTime values.
                            if (dt > MesaUtils.SQLDateMinValue)
                            {
                                val = dt.ToString();
                            }
                            else
                            {
                                success = false;
                            }
                        }
                        else if (ctsType == typeof(Guid))
                        {
                            val = MesaUtilsBase.ParseGuid(val, ref success);
                        }
                        else if (ctsType == typeof(Decimal))
                        {
                            val = MesaUtilsBase.ParseDecimal(val, out success);
                        }
                        else if (ctsType == typeof(double))
                        {
                            val = MesaUtilsBase.ParseDouble(val, out success);
                        }
                        else if (ctsType == typeof(bool))
                        {
                            val = MesaUtilsBase.ParseBoolean(val, ref success);
                        }
                        else
                        {
                            // Any other type goes through Convert.ChangeType, and its exceptions
                            // are caught below.
                            val = Convert.ChangeType(val, ctsType);
                        }
                    }
                    catch
                    {
                        success = false;
                    }
                    // Any parse failure or exception leaves val null, so callers cannot tell a bad
                    // value from a missing one.
                    if (!success)
                    {
                        val = null;
                    }
                } // if (schemaItem != null)
            } // if (val != null)
        } // ConvertFieldValue(..)

        public static string GetAddressFieldAsString(MesaDAL dal, Guid objectId, int itemType)
        {
            // An empty object id or a non-positive item type returns an empty string without a
            // query.
            if (objectId == Guid.Empty || itemType <= 0)
            {
                return string.Empty;
            }

            string addr = string.Empty;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SELECT line1, line2, line3, city, county, [state], postalcode, country FROM dbo.Addresses ");
            // The Guid and the item type are formatted into the SQL text, and RunSqlQueryReader
            // receives null for parameters.
            sb.AppendFormat("WHERE relatedid = '{0}' AND itemtype = {1}", objectId, itemType);
            // stuff to read in
            string line1 = "";
            string line2 = "";
            string line3 = "";
            string city = "";
            string county = "";
            string state = "";
            string postalCode = "";
            string country = "";
            // run the query
            using (SqlDataReader rdr = dal.RunSqlQueryReader(sb.ToString(), null))
            {
                // Each row overwrites the parts, so when several addresses match, the last row
                // read is the one formatted. With no rows, every part stays empty.
                while (rdr.Read())
                {
                    line1 = MesaUtilsBase.ParseString(rdr["line1"]);
                    line2 = MesaUtilsBase.ParseString(rdr["line2"]);
                    line3 = MesaUtilsBase.ParseString(rdr["line3"]);
                    city = MesaUtilsBase.ParseString(rdr["city"]);
                    county = MesaUtilsBase.ParseString(rdr["county"]);
                    state = MesaUtilsBase.ParseString(rdr["state"]);
                    postalCode = MesaUtilsBase.ParseString(rdr["postalcode"]);
                    country = MesaUtilsBase.ParseString(rdr["country"]);
                }
            }
            // convert it to a string
            sb.Length = 0;
            sb.Capacity = 0;
            // Each non-empty address line ends with a line break. The next line holds whichever of
            // city, county and state are present, joined by a comma and a space.
            if (!String.IsNullOrEmpty(line1))
            {
                sb.AppendLine(line1);
            }
            if (!String.IsNullOrEmpty(line2))
            {
                sb.AppendLine(line2);
            }
            if (!String.IsNullOrEmpty(line3))
            {
                sb.AppendLine(line3);
            }
            // The seven branches cover every non-empty combination of city, county and state. For
            // example, city C and state S with no county give "C, S".
            if (!String.IsNullOrEmpty(city) && !String.IsNullOrEmpty(county) && !String.IsNullOrEmpty(state))
            {
                sb.AppendFormat("{0}, {1}, {2}", city, county, state);
            }
            else if (!String.IsNullOrEmpty(city) && !String.IsNullOrEmpty(county) && String.IsNullOrEmpty(state))
            {
                sb.AppendFormat("{0}, {1}", city, county);
            }
            else if (!String.IsNullOrEmpty(city) && String.IsNullOrEmpty(county) && !String.IsNullOrEmpty(state))
            {
                sb.AppendFormat("{0}, {1}", city, state);
            }
            else if (String.IsNullOrEmpty(city) && !String.IsNullOrEmpty(county) && !String.IsNullOrEmpty(state))
            {
                sb.AppendFormat("{0}, {1}", county, state);
            }
            else if (!String.IsNullOrEmpty(city) && String.IsNullOrEmpty(county) && String.IsNullOrEmpty(state))
            {
                sb.Append(city);
            }
            else if (String.IsNullOrEmpty(city) && !String.IsNullOrEmpty(county) && String.IsNullOrEmpty(state))
            {
                sb.Append(county);
            }
            else if (String.IsNullOrEmpty(city) && String.IsNullOrEmpty(county) && !String.IsNullOrEmpty(state))
            {
                sb.Append(state);
            }
            // The postal code follows on the same line after a space, giving for example "C, S P".
            // That line always ends with a break, even when all its parts are empty, and the
            // country, if any, forms the last line.
            if (!String.IsNullOrEmpty(postalCode))
            {
                sb.AppendFormat(" {0}", postalCode);
            } // if (!String.IsNullOrEmpty(postalCode))
            sb.AppendLine();
            if (!String.IsNullOrEmpty(country))
            {
                sb.AppendLine(country);
            } // if (!String.IsNullOrEmpty(country))
            // return the string.
            return sb.ToString();
        } // GetAddressFieldAsString(..)


    } // class ServerHelper
} // namespace
