/*
 * Handles the client's "set" requests. Each method tagged with the set request attribute reads
 * positional parameters from a CBRequest, checks the parameter count and, in many cases, the
 * caller's rights. It then writes through helpers of this partial class or through stored
 * procedures run on the logged-in user's data access object. Validation failures and inner
 * database errors go into cbResponse.ErrorText, while exceptions reaching an outer catch are
 * passed to CustomExceptionHandler.HandleException and leave ErrorText untouched. Handlers that
 * create or rename something return their result as the single response parameter, and handlers
 * without an outer try let their exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using MesaUtilities;
using Mesa;

namespace Torlaro
{
    public partial class TorlaroServerData : IDisposable
    {
        //
        // Partial class for handling Set requests from a client.
        //

        #region String lookups

        [RequestResponse("set")]
        internal void Set_ItemAddUpdate(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Every exception in this method, including the SecurityException thrown below, lands
            // in the outer catch. An authorization failure here is therefore logged through the
            // exception handler rather than written to ErrorText.
            try
            {
                // Four parameters are expected in order: item tag, raw value, object id and object
                // type.
                if (cbRequest.Count < 4)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                int itemTag = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0));
                // The value is passed on unparsed; SaveItemValue receives it together with the
                // control type looked up for this tag.
                object value = cbRequest.GetRequestParam(1);
                Guid mesaObjectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(2));
                int mesaObjectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(3));
                // A type of zero or less is treated as absent, and the type is looked up from the
                // object id instead. For example, a request sending type 0 for an existing object
                // uses that object's stored type.
                if (mesaObjectType <= 0)
                {
                    mesaObjectType = GetObjectType(mesaObjectId);
                }
                // If the type is still not positive after the lookup, nothing is saved and the
                // method returns with no error text.
                if (mesaObjectType > 0)
                {
                    if (!IsAuthorized(loggedInUser, mesaObjectId, mesaObjectType, SecurityRights.Edit))
                    {
                        throw new SecurityException("You are not authorized to edit this item.");
                    }
                    // The control type is fetched by object type and tag only after the edit check
                    // has passed.
                    ItemCtrlType itemCtrlType = DataDictionary.ItemCtrlTypeGet(loggedInUser.mesaDAL,
                        mesaObjectType, itemTag);
                    SaveItemValue(loggedInUser, mesaObjectId, mesaObjectType, itemTag, itemCtrlType, value);
                    // The object is marked modified only after the value has been saved; if
                    // SaveItemValue throws, this step does not run.
                    MesaObjectSetModified(loggedInUser, mesaObjectId);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }
        #endregion

        /// <summary>
        /// Sets or clears administrator status on a user object through a stored procedure. The
        /// FullyAuthorize check runs before the parameter count is examined, so a non-administrator
        /// gets the rights message even for a malformed request.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_SetUserAsAdmin(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId,
                    UserPermissions.FullyAuthorize))
                {
                    cbResponse.ErrorText = "Unable to change the administrative rights because the current user is not an administrator.";
                    return;
                }
                if (cbRequest.Count < 2)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                // Parameter 0 is the target object id and parameter 1 the flag sent to the
                // procedure as the @set bit.
                Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
                bool set = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(1));

                try
                {
                    SqlParameter[] parameters = new SqlParameter[2];
                    parameters[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectId);
                    parameters[1] = MesaDAL.MakeInParam("@set", SqlDbType.Bit, 0, set);
                    loggedInUser.mesaDAL.RunProc("cb_Utils_SetUserAsAdmin", parameters);
                }
                catch (SqlException ex)
                {
                    // SQL errors put the full exception text, stack trace included, into
                    // ErrorText; other exceptions in the next catch give only the message.
                    Mesa.CustomExceptionHandler.HandleException(ex, true);
                    cbResponse.ErrorText = ex.ToString();
                }
                catch (Exception ex)
                {
                    Mesa.CustomExceptionHandler.HandleException(ex, true);
                    cbResponse.ErrorText = ex.Message;
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Renames an object. There is no try block, so a parse failure or the SecurityException
        /// from the rights check propagates to the caller instead of being logged here.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_MesaObjectSetName(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }
            Guid mesaObjectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
            string name = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
            // This IsAuthorized overload takes no object type, unlike the one used in
            // Set_ItemAddUpdate.
            if (!IsAuthorized(loggedInUser, mesaObjectId, SecurityRights.Edit))
            {
                throw new SecurityException(
                    "You are not authorized to change the name of this item.");
            }
            // The string returned by MesaObjectChangeName becomes ErrorText, and
            // MesaObjectSetModified runs next whatever that string holds.
            cbResponse.ErrorText = MesaObjectChangeName(loggedInUser, mesaObjectId, name, false);
            MesaObjectSetModified(loggedInUser, mesaObjectId);
        }

        /// <summary>
        /// Creates a new object described by an XML NameGuidType, relates it to an existing parent
        /// and returns the completed description as XML.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_MesaObjectCreateAndRelate(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 2)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                Guid parentId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
                NameGuidType ngt = NameGuidType.FromXml(MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1)));
                // The checks form one chain, so only the first failing condition sets ErrorText:
                // empty parent id, then an unparseable description, then a type below 1, then
                // missing create rights.
                if (parentId == Guid.Empty)
                {
                    cbResponse.ErrorText = "Invalid existing Mesa object Id.  Unable to create an object to relate.";
                }
                else if (ngt == null)
                {
                    cbResponse.ErrorText = "Invalid information specified for a new related object.  Nothing done.";
                }
                else if (ngt.Type < 1)
                {
                    cbResponse.ErrorText = "Invalid object type specified for a new related object.  Nothing done.";
                }
                else if (!AllowedToCreate(loggedInUser, ngt.Type))
                {
                    cbResponse.ErrorText = string.Format("Insufficient rights to create an object of type {0}.",
                        DataDictionary.ObjectSingularNameGet(loggedInUser.mesaDAL, ngt.Type));
                }
                // Every failure above is reported only through ErrorText, so a non-empty text is
                // the signal to stop before anything is written.
                if (cbResponse.ErrorText.Length > 0)
                {
                    return;
                }
                // An empty name is replaced by "New " followed by the type's singular name.
                if (ngt.Name.Length == 0)
                {
                    ngt.Name = "New " +
                        DataDictionary.ObjectSingularNameGet(loggedInUser.mesaDAL, ngt.Type);
                }
                // The id from the XML is passed by reference, and whatever value
                // MesaObjectInsertUpdate leaves in it is copied back. The returned XML therefore
                // carries the stored object's id.
                Guid objectId = ngt.GuidId;
                MesaObjectInsertUpdate(loggedInUser, ngt.Type, ngt.Name, loggedInUser.UserId, ref objectId,
                    ngt.SubType);
                ngt.GuidId = objectId;
                ngt.GuidIdParent = parentId;
                // The response is filled before the relate call and holds the XML with both the
                // object id and the parent id set on it.
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, ngt.ToXml());
                // The new object is related with its own id first and the parent id second, the
                // same order Set_MesaObjectInsertUpdateThenRelate uses.
                MesaObjectRelate(loggedInUser, objectId, parentId, true);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Applies a batch of per-object rights to one user and requires FullyAuthorize. Here the
        /// count check comes first, which is the reverse of the order in Set_SetUserAsAdmin.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_UpdateUserObjectRights(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 2)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.FullyAuthorize))
                {
                    cbResponse.ErrorText = "Insufficient rights to set the user settings.";
                    return;
                }
                Guid userId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
                // The updates arrive as one delimited string and are passed unchanged to the
                // stored procedure as a varchar of up to 8000 characters.
                string updates = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));

                try
                {
                    SqlParameter[] pa = new SqlParameter[2];
                    pa[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userId);
                    pa[1] = MesaDAL.MakeInParam("@delimitedupdates", SqlDbType.VarChar, 8000, updates);
                    loggedInUser.mesaDAL.RunProc("cb_MesaSysUserRights_UpdateUserObjectRights", pa);
                }
                catch (Exception ex)
                {
                    // Procedure errors are logged through the single-argument HandleException
                    // overload, and their message is returned in ErrorText.
                    Mesa.CustomExceptionHandler.HandleException(ex);
                    cbResponse.ErrorText = ex.Message;
                }
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Clears the object rights of one user through a stored procedure, gated on
        /// FullyAuthorize.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_ClearAllUserObjectRights(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 1)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                // The rights check runs before the id check. The id compared with Guid.Empty is
                // the logged-in user's, and the requested user id is parsed only after both checks
                // pass.
                if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.FullyAuthorize))
                {
                    cbResponse.ErrorText = "Insufficient rights to set the security settings.";
                    return;
                }
                else if (Guid.Empty == loggedInUser.UserId)
                {
                    cbResponse.ErrorText = "Invalid user id specified to clear user object rights.";
                    return;
                }
                Guid userId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));

                try
                {
                    SqlParameter[] pa = new SqlParameter[1];
                    pa[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, userId);
                    loggedInUser.mesaDAL.RunProc("cb_MesaSysUserRights_ClearUserObjectRights", pa);
                }
                catch (Exception ex)
                {
                    Mesa.CustomExceptionHandler.HandleException(ex);
                    cbResponse.ErrorText = ex.Message;
                }
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }

        #region Low-level set functions
        /// <summary>
        /// Creates or updates an object from five positional parameters: type, name, user id,
        /// object id and subtype.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_MesaObjectInsertUpdate(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 5)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0));
                string objectName = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
                Guid userId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(2));
                Guid objectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(3));
                int subType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(4));
                // objectId is passed by reference, so the id returned to the client is whatever
                // MesaObjectInsertUpdate leaves there.
                MesaObjectInsertUpdate(loggedInUser, objectType, objectName, userId, ref objectId, subType);
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, objectId);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Inserts a bare row for a new object into the table the data dictionary names for the
        /// object type. The row holds only the id, related id, creator and timestamps. Returns an
        /// empty string after the insert, or a rights message when the caller may not create that
        /// type.
        /// </summary>
        string EntityCreatePlaceholder(LoggedInUser loggedInUser, int newObjectType, Guid newObjectId, Guid relatedId)
        {
            if (!AllowedToCreate(loggedInUser, newObjectType))
            {
                return string.Format("Insufficient rights to create a new {0}.",
                    Mesa.DataDictionary.ObjectSingularNameGet(loggedInUser.mesaDAL, newObjectType));
            }
            // The table and primary column names come from the data dictionary and are placed into
            // the SQL text, because SQL parameters cannot stand for identifiers. Every value goes
            // in as a parameter.
            string tableName = Mesa.DataDictionary.ObjectGetTableName(loggedInUser.mesaDAL, newObjectType);
            string primaryCol = Mesa.DataDictionary.ObjectGetPrimaryColumn(loggedInUser.mesaDAL, newObjectType);

            StringBuilder sbsql = new StringBuilder();
            sbsql.AppendFormat("INSERT INTO dbo.{0} ", tableName);
            sbsql.AppendFormat("({0}, relatedid, creatorid, created, modified) ", primaryCol);
            // Created and modified share the single @timestamp parameter, so both columns receive
            // the same UTC instant.
            sbsql.Append("VALUES(@objectid, @relatedid, @creatorid, @timestamp, @timestamp)");
            SqlParameter[] pl = new SqlParameter[4];
            pl[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, newObjectId);
            pl[1] = MesaDAL.MakeInParam("@relatedid", SqlDbType.UniqueIdentifier, 0, relatedId);
            pl[2] = MesaDAL.MakeInParam("@creatorid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
            pl[3] = MesaDAL.MakeInParam("@timestamp", SqlDbType.DateTime, 0, DateTime.UtcNow);
            loggedInUser.mesaDAL.RunWork(sbsql.ToString(), pl);
            return string.Empty;
        }

        /// <summary>
        /// Client entry point for EntityCreatePlaceholder, taking type, new object id and related
        /// id in that order. The helper's return string becomes ErrorText.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_EntityCreatePlaceholder(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 3)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0));
                Guid newObjectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
                Guid relatedId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(2));
                cbResponse.ErrorText = EntityCreatePlaceholder(loggedInUser, objectType, newObjectId, relatedId);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Inserts or updates an object with an explicit name, other key, dates and subtype via the
        /// cb_Objects_InsertUpdateSyncObject procedure, then returns the object id.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_MesaObjectInsertUpdateWithDates(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 8)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                // Parameters are read with direct casts, so each must already hold the exact type.
                // A mismatch throws InvalidCastException, which ends in the outer catch with no
                // response parameter.
                int objectType = (int)cbRequest.GetRequestParam(0);
                string objectName = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
                Guid userId = (Guid)cbRequest.GetRequestParam(2);
                string otherKey = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(3));
                DateTime dateCreated = (DateTime)cbRequest.GetRequestParam(4);
                DateTime dateModified = (DateTime)cbRequest.GetRequestParam(5);
                Guid objectId = (Guid)cbRequest.GetRequestParam(6);
                int subType = (int)cbRequest.GetRequestParam(7);

                // A rights failure sets ErrorText but does not return yet. An invalid subtype is
                // reset to 0 instead of being reported as an error.
                if (!AllowedToCreate(loggedInUser, objectType))
                {
                    cbResponse.ErrorText = string.Format("Insufficient rights to create a new {0}.",
                        Mesa.DataDictionary.ObjectSingularNameGet(loggedInUser.mesaDAL, objectType));
                }
                else if (!Mesa.DataDictionary.IsValidSubType(loggedInUser.mesaDAL, objectType, subType))
                {
                    subType = 0;
                }

                // default subtypes for entity and activity
                if(objectType == (int)MesaUtilities.MesaObjectType.Entity || 
                    objectType == (int)MesaUtilities.MesaObjectType.Activity)
                {
                    // For Entity and Activity, a subtype of 0 is replaced with the schema's first
                    // subtype for that type. For example, an Entity sent with an invalid subtype
                    // becomes 0 above and then takes the first Entity subtype here.
                    if(subType == 0)
                    {
                        subType = Mesa.MesaSchema.Instance.SubTypeGetFirstSubType(objectType);
                    }
                }
                
                // This is the deferred return for a rights failure; because it comes after the
                // subtype defaulting, that step also runs for rejected requests.
                if (cbResponse.ErrorText.Length > 0)
                {
                    return;
                }
                
                SqlParameter[] pl = new SqlParameter[8];
                // An empty id is replaced with a new Guid, which is also the id returned to the
                // client.
                if(objectId == Guid.Empty)
                {
                    objectId = Guid.NewGuid();
                }
                if (string.IsNullOrEmpty(objectName))
                {
                    objectName = string.Format("New {0}", Mesa.DataDictionary.ObjectSingularNameGet(loggedInUser.mesaDAL, objectType));
                }
                // These are held as object so that either the fallback time or the client's
                // DateTime can be passed to MakeInParam. The two fallbacks come from separate
                // UtcNow calls.
                object dcreated = DateTime.UtcNow;
                object dmodified = DateTime.UtcNow;
                // Dates not later than SqlMinimumDate fall back to the current UTC time. For
                // example, DateTime.MinValue sent as the created date is stored as now, while any
                // later date is kept as sent.
                if (dateCreated > SqlMinimumDate)
                {
                    dcreated = dateCreated;
                }
                if (dateModified > SqlMinimumDate)
                {
                    dmodified = dateModified;
                }
                pl[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectId);
                pl[1] = MesaDAL.MakeInParam("@creatorid", SqlDbType.UniqueIdentifier, 0, userId);
                pl[2] = MesaDAL.MakeInParam("@type", SqlDbType.Int, 0, objectType);
                pl[3] = MesaDAL.MakeInParam("@name", SqlDbType.VarChar, 255, objectName);
                pl[4] = MesaDAL.MakeInParam("@otherkey", SqlDbType.VarChar, 50, otherKey);
                pl[5] = MesaDAL.MakeInParam("@createddate", SqlDbType.DateTime, 0, dcreated);
                pl[6] = MesaDAL.MakeInParam("@modifieddate", SqlDbType.DateTime, 0, dmodified);
                pl[7] = MesaDAL.MakeInParam("@subtype", SqlDbType.Int, 0, subType);
                try
                {
                    // A procedure error is logged and its message placed in ErrorText, but
                    // processing continues, so the response still carries the object id.
                    loggedInUser.mesaDAL.RunProc("cb_Objects_InsertUpdateSyncObject", pl);
                }
                catch (Exception ex)
                {
                    Mesa.CustomExceptionHandler.HandleException(ex);
                    cbResponse.ErrorText = ex.Message;
                }
                //
                // Now need to check on adjusting the named users, if this is a user add or edit.
                //
                if (cbResponse.ErrorText.Length == 0 && objectType == (int)MesaObjectType.User)
                {
                    try
                    {
                        //
                        // Get the current number of named users, and compare the rights for this user.  
                        //
                        int curActiveUsers = GetCurrentActiveUsers();
                        // After a user is saved without error, that user is made inactive when the
                        // active user count exceeds the configured named-user maximum. For
                        // example, with a maximum of 10, a count of 11 sets the object inactive,
                        // while a count of 10 leaves it alone.
                        if (serverConfigurationConfig.GetMaximumNamedUser() < curActiveUsers)
                        {
                            MesaObjectSetInactive(loggedInUser, objectId, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures in the named-user check are only logged and do not set
                        // ErrorText, so the save is still reported without error.
                        Mesa.CustomExceptionHandler.HandleException(ex);
                    }
                }
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, objectId);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Creates or updates an object and then relates it to a parent in one request. The object
        /// id at index 6 goes through MesaObjectInsertUpdate by reference and is then related to
        /// the parent id at index 4.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_MesaObjectInsertUpdateThenRelate(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 7)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                Guid relatingObjectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
                int objectType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1));
                string objectName = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(2));
                Guid userId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(3));
                Guid parentObjectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(4));
                int subType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(5));
                Guid relateObjectId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(6));

                MesaObjectInsertUpdate(loggedInUser, objectType, objectName, userId, ref relateObjectId, subType);
                MesaObjectRelate(loggedInUser, relateObjectId, parentObjectId, true);
                cbResponse.InitRequestParams(1);
                // Returns the id left in relateObjectId after the insert or update.
                cbResponse.SetRequestParam(0, relateObjectId);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex, true);
            }
        }
        #endregion

        #region Settings
        /// <summary>
        /// Changes a user's password from four parameters: user id, the encrypted current password,
        /// the password passed to SetUserPwd and a verify flag with true as its default. There is
        /// no try block, so exceptions, including the rights exception below, reach the caller.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_ChangePassword(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 4)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }
            Guid userId = cbRequest.GetRequestParamGuid(0);
            string crypt = cbRequest.GetRequestParamString(1);
            string defaultPassword = cbRequest.GetRequestParamString(2);
            bool useCurrentPassword = cbRequest.GetRequestParamBool(3, true);

            // Only callers holding FullyAuthorize may skip verification. A caller without it who
            // asks to skip is forced to verify when the target is their own account and gets an
            // exception for any other account.
            if (!useCurrentPassword && !SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId,
                UserPermissions.FullyAuthorize))
            {
                if (userId == loggedInUser.UserId)
                {
                    useCurrentPassword = true;
                }
                else
                {
                    throw new Exception("You do not have sufficient security rights to change other user's passwords");
                }
            }
            // An empty user id yields an error message, and nothing is written.
            if (userId != Guid.Empty)
            {
                if (useCurrentPassword)
                {
                    // check to make sure that the current password matches
                    SqlParameter[] pa = new SqlParameter[3];
                    pa[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, userId);
                    pa[1] = MesaDAL.MakeInParam("@encryptedpwd", SqlDbType.VarChar, 255, crypt);
                    pa[2] = MesaDAL.MakeOutParam("@ret", SqlDbType.Int, 0);
                    // The procedure reports a match through the @ret output parameter, which is
                    // read with false given as ParseBoolean's default. A non-match stops the
                    // change with a message.
                    loggedInUser.mesaDAL.RunProc("cb_Utils_IsUserPassword", pa);
                    bool isMatch = MesaUtilsBase.ParseBoolean(pa[2].Value, false);
                    if (!isMatch)
                    {
                        cbResponse.ErrorText = "The original password is not correct.";
                        return;
                    }
                }
                // SetUserPwd's returned string becomes ErrorText.
                cbResponse.ErrorText = SetUserPwd(userId, defaultPassword);
            }
            else
            {
                cbResponse.ErrorText = "Invalid information.  Unable to change the password.";
            }
        }

        /// <summary>
        /// Renames a user. Callers may rename themselves, while any other user id requires
        /// FullyAuthorize. Because of the short-circuit &amp;&amp;, the rights lookup is skipped
        /// entirely when the two ids match.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_ChangeUserName(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }
            Guid userId = cbRequest.GetRequestParamGuid(0);
            string userName = cbRequest.GetRequestParamString(1);
            if (userId != loggedInUser.UserId && !SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL,
                loggedInUser.UserId, UserPermissions.FullyAuthorize))
            {
                cbResponse.ErrorText = "You do not have sufficient security rights to change other user's names.";
                return;
            }
            // SetUserName's returned string becomes ErrorText.
            cbResponse.ErrorText = SetUserName(userId, userName);
        }

        /// <summary>
        /// Follows the same rule as Set_ChangeUserName: callers may change their own address, and
        /// changing anyone else's requires FullyAuthorize.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_ChangeUserEmail(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }
            Guid userId = cbRequest.GetRequestParamGuid(0);
            string emailAddress = cbRequest.GetRequestParamString(1);
            if (userId != loggedInUser.UserId && !SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL,
                loggedInUser.UserId, UserPermissions.FullyAuthorize))
            {
                cbResponse.ErrorText = "You do not have sufficient security rights to change other user's email addresses.";
                return;
            }
            cbResponse.ErrorText = SetUserEmail(userId, emailAddress);
        }

        /// <summary>
        /// Saves one setting for the logged-in user. The target is always loggedInUser.UserId, so
        /// callers can only write their own settings here.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_SaveUserSettings(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 2)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                // The first parameter is an integer setting kind passed to SaveUserSettings as
                // itemCtrlType, and the second is the value as a string.
                int itemCtrlType = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(0));
                string settingValue = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
                SecurityHelper.SaveUserSettings(loggedInUser.mesaDAL, loggedInUser.UserId, itemCtrlType, settingValue);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Writes the setting kind fixed below for any chosen user and requires FullyAuthorize.
        /// This differs from Set_SaveUserSettings, which writes a client-chosen kind for the caller
        /// only.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_SetUserPermissions(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 2)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                if (!SecurityHelper.HasSecurityRights(loggedInUser.mesaDAL, loggedInUser.UserId, UserPermissions.FullyAuthorize))
                {
                    cbResponse.ErrorText = "You do not have rights to manage users.";
                    return;
                }
				int itemCtrlType = 10;
                Guid userId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
                string settingValue = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
                SecurityHelper.SaveUserSettings(loggedInUser.mesaDAL, userId, itemCtrlType, settingValue);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }

        /// <summary>
        /// Applies security to a list of objects for one group. The list and table are read with
        /// as, which gives null when the type differs. The access level is unboxed by a direct cast
        /// that throws on a mismatched type and ends in the outer catch.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_SetSecurityOnObject(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 4)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                List<Guid> guids = cbRequest.GetRequestParam(0) as List<Guid>;
                Guid groupId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
                AccessLevel accessLevel = (AccessLevel)cbRequest.GetRequestParam(2);
                DataTable dtSecurity = cbRequest.GetRequestParam(3) as DataTable;
                SetSecurityOnObject(loggedInUser, guids, groupId, accessLevel, dtSecurity);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }
        #endregion

        #region Set users
        /// <summary>
        /// Passes a user id and a target object id to UsersSetContact; these two ids are the only
        /// inputs.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_UsersSetContact(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 2)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                Guid userId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
                Guid relateToId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
                UsersSetContact(loggedInUser, userId, relateToId);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }
        /// <summary>
        /// Applies group membership changes in bulk. Both lists are read with as and are null if
        /// the parameter has another type, and the add flag is parsed with true as its default.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_UsersSetMultipleGroups(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 3)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                UserList ul = cbRequest.GetRequestParam(0) as UserList;
                GroupList gl = cbRequest.GetRequestParam(1) as GroupList;
                bool add = MesaUtilsBase.ParseBoolean(cbRequest.GetRequestParam(2), true);
                UsersSetMultipleGroups(loggedInUser, ul, gl, add);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }
        /// <summary>
        /// Creates a group with the given name and returns the resulting Group object as the single
        /// response parameter.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_UsersCreateNewGroup(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 1)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                string groupName = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(0));
                Group grp = UsersCreateNewGroup(loggedInUser, groupName);
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, grp);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }
        /// <summary>
        /// Renames the group identified by a Guid and returns the integer group id from
        /// UserRenameGroup, which is a different kind of id from the Guid sent.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_UserRenameGroup(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 2)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                Guid id = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(0));
                string name = MesaUtilsBase.ParseString(cbRequest.GetRequestParam(1));
                int groupId = UserRenameGroup(loggedInUser, id, name);
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam(0, groupId);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }
        /// <summary>
        /// Saves a user's description through the five-argument SaveItemValue, with the object type
        /// fixed to User and the tag to UserAttribute.Description. The user id is read from index 1
        /// and the value from index 2.
        /// </summary>
        [RequestResponse("set")]
        internal void Set_UsersUpdateDescription(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            try
            {
                if (cbRequest.Count < 3)
                {
                    cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                    return;
                }
                Guid userObjId = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam(1));
                object value = cbRequest.GetRequestParam(2);
                SaveItemValue(loggedInUser, userObjId, (int)MesaObjectType.User, (int)UserAttribute.Description, value);
            }
            catch (Exception ex)
            {
                Mesa.CustomExceptionHandler.HandleException(ex, true);
            }
        }
        #endregion
    }
}
