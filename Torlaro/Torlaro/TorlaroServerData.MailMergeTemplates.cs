/*
 * Serves request handlers for mail-merge templates and their images, auto-naming text, and mobile
 * form fields and settings. Each handler reads its parameters from a CBRequest by enum index and
 * calls a private helper. The helper builds a SqlParameter array, runs a cb_ procedure on the
 * user's own mesaDAL, and the handler sizes the CBResponse with InitRequestParams before setting
 * its slots. Image upload takes two steps: MailMergeSaveImageInfo creates the image entry and
 * returns a binary pointer and an id, and StoreImageToSql then writes byte chunks at given offsets
 * through that pointer. Auto naming reads an object's naming text and runs a basic merge when a
 * changed field appears in it. Every handler except Set_MailMergeCopyImage passes exceptions to
 * CustomExceptionHandler.
 */
using Mesa;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using MesaUtilities;

namespace Torlaro
{
	/// <summary>
	/// Central Class File for working with the Torlaro System.
	/// </summary>
	public partial class TorlaroServerData : IDisposable
	{
        /// <summary>
        /// Field id of the item's name: AutoName does nothing when this field is among the changes,
        /// and AutoNamingSetText rejects naming text containing a token built with it.
        /// </summary>
        private const int ItemNameFieldId = 1026;

        #region Mail Merge
        #region MailMerge Templates...

        /// <summary>
        /// Called by the TorlaroServer class.  Return data for Merge Templates.
        /// </summary>
        [RequestResponseAttribute("get")]
        internal void Get_MailMergeGetTemplateList(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Two request parameters, object type and hide-public flag, are required; with fewer,
            // ErrorText is set and the method returns without throwing and without initialising
            // the response.
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            int objectType = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_MailMergeGetTemplateList.ObjectType);
            bool hidePublicTemplates = cbRequest.GetRequestParamBool((int)RequestResponseParameters.RequestParams_Get_MailMergeGetTemplateList.HidePublic);

            try
            {
                DataSet ds = MailMergeGetTemplateList(loggedInUser, objectType, hidePublicTemplates);
                // The response always gets one slot, but this code fills it only when table 0 has
                // rows, so an empty list is never sent as a DataSet.
                cbResponse.InitRequestParams(1);
                if (MesaUtilsBase.DSHasTableAndRowCount(ds, 0))
                {
                    cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Get_MailMergeGetTemplateList.Data, ds);
                }
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
        }

        private DataSet MailMergeGetTemplateList(LoggedInUser loggedInUser, int objectType, bool hidePublicTemplates)
        {
            // Starts null and is filled through RunProc's ref argument; the caller checks for a
            // table with rows before using it.
            DataSet ds = null;

            SqlParameter[] parms = new SqlParameter[3];
            parms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
            parms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
            parms[2] = MesaDAL.MakeInParam("@hidepublic", SqlDbType.Bit, 0, hidePublicTemplates);

            loggedInUser.mesaDAL.RunProc("cb_MailMergeTemplates_GetList", parms, ref ds);

            return ds;
        }

        [RequestResponseAttribute("set")]
        internal void Set_MailMergeSaveTemplate(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            if (cbRequest.Count < 1)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }

            // The 'as' cast yields null for any other type, and MailMergeSaveTemplate then fails
            // on its first member access inside the try, so the error reaches
            // CustomExceptionHandler.
            MergeTemplateInfo mergeTemplateInfo = cbRequest.GetRequestParam(0) as MergeTemplateInfo;

            try
            {
                int templateId = MailMergeSaveTemplate(loggedInUser, mergeTemplateInfo);
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Set_MailMergeTemplateInfo.TemplateId, templateId);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
        }

        private int MailMergeSaveTemplate(LoggedInUser loggedInUser, MergeTemplateInfo mergeTemplateInfo)
        {
            // A null Version becomes an empty string, so the Char(20) parameter is never given
            // null.
            string version = string.Empty;
            if (mergeTemplateInfo.Version != null)
            {
                version = mergeTemplateInfo.Version.ToString();
            }

            SqlParameter[] parms = new SqlParameter[14];
            // In/out parameter: the incoming TemplateID goes to the procedure, and the value the
            // procedure writes back is returned as the saved template's id.
            parms[0] = MesaDAL.MakeInOutParam("@templateid", SqlDbType.Int, 0, mergeTemplateInfo.TemplateID);
            parms[1] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
            // Starts as DBNull and is replaced below only for a positive ObjectType, so 0 or
            // negative types are sent as SQL NULL.
            parms[2] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, DBNull.Value);
            parms[3] = MesaDAL.MakeInParam("@templatename", SqlDbType.NVarChar, 250, mergeTemplateInfo.Name);
            parms[4] = MesaDAL.MakeInParam("@templatetype", SqlDbType.Int, 0, mergeTemplateInfo.TemplateType);
            parms[5] = MesaDAL.MakeInParam("@version", SqlDbType.Char, 20, version);
            parms[6] = MesaDAL.MakeInParam("@subject", SqlDbType.NVarChar, 250, mergeTemplateInfo.Subject);
            parms[7] = MesaDAL.MakeInParam("@sender", SqlDbType.NVarChar, 250, mergeTemplateInfo.SenderName);
            parms[8] = MesaDAL.MakeInParam("@emailaddress", SqlDbType.VarChar, 250, mergeTemplateInfo.EmailAddress);
            parms[9] = MesaDAL.MakeInParam("@section", SqlDbType.NVarChar, 150, mergeTemplateInfo.Section);
            parms[10] = MesaDAL.MakeInParam("@description", SqlDbType.NVarChar, 500, mergeTemplateInfo.Description);
            parms[11] = MesaDAL.MakeInParam("@ispublic", SqlDbType.Bit, 0, mergeTemplateInfo.Public);
            parms[12] = MesaDAL.MakeInParam("@protected", SqlDbType.Bit, 0, mergeTemplateInfo.Protected);
            parms[13] = MesaDAL.MakeInParam("@htmltext", SqlDbType.NText, 0, mergeTemplateInfo.HtmlText);

            if (mergeTemplateInfo.ObjectType > 0)
            {
                parms[2].Value = mergeTemplateInfo.ObjectType;
            }

            loggedInUser.mesaDAL.RunProc("cb_MailMergeTemplates_Save", parms);

            // Reads the output value of @templateid after the call, with -1 as the fallback when
            // it cannot be parsed as an integer.
            return MesaUtilsBase.ParseInteger(parms[0].Value, -1);
        }

        [RequestResponseAttribute("get")]
        internal void Get_MailMergeGetTemplateSections(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Called before the try, so anything ValidateRequest raises does not go through
            // CustomExceptionHandler.
            CBRequestBase.ValidateRequest(cbRequest, 1);
            int objectType = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_MailMergeGetTemplateSections.ObjectType);

            try
            {
                List<string> sections = MailMergeGetTemplateSections(loggedInUser, objectType);
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Get_MailMergeGetTemplateSections.Sections, sections);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
        }

        private List<string> MailMergeGetTemplateSections(LoggedInUser loggedInUser, int objectType)
        {
            List<string> sections = new List<string>();

            SqlParameter[] parms = new SqlParameter[2];
            parms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);
            // Sent as DBNull unless the object type is positive, the same rule
            // MailMergeSaveTemplate applies when saving.
            parms[1] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, DBNull.Value);

            if (objectType > 0)
            {
                parms[1].Value = objectType;
            }

            using (SqlDataReader objReader = loggedInUser.mesaDAL.RunProcReader("cb_MailMergeTemplates_GetSections", parms))
            {
                // A null reader yields the empty list, so callers always receive a list, never
                // null.
                if (objReader == null) return sections;
                while (objReader.Read())
                {
                    // Only the first column is read; SqlDataReader.GetString throws if that value
                    // is DBNull.
                    sections.Add(objReader.GetString(0));
                }
            }

            return sections;
        }

        [RequestResponseAttribute("set")]
        internal void Set_MailMergeDeleteImage(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // ValidateRequest again runs outside the try; the template id and image id are read
            // inside it.
            CBRequestBase.ValidateRequest(cbRequest, 2);

            try
            {
                int templateId = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Set_MailMergeDeleteImage.TemplateId);
                int imageId = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Set_MailMergeDeleteImage.ImageId);
                MailMergeDeleteImage(loggedInUser, templateId, imageId);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
        }

        private void MailMergeDeleteImage(LoggedInUser loggedInUser, int templateId, int imageId)
        {
            SqlParameter[] parms = new SqlParameter[2];
            parms[0] = MesaDAL.MakeInParam("@templateid", SqlDbType.Int, 0, templateId);
            parms[1] = MesaDAL.MakeInParam("@imageid", SqlDbType.Int, 0, imageId);

            loggedInUser.mesaDAL.RunProc("cb_MailMergeTemplates_DeleteImage", parms);
        }

        [RequestResponseAttribute("set")]
        internal void Set_MailMergeCopyImage(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // This handler has no try/catch, so exceptions from reading parameters or running the
            // procedure propagate to its caller instead of reaching CustomExceptionHandler.
            CBRequestBase.ValidateRequest(cbRequest, 2);

            int templateId = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Set_MailMergeCopyImage.TemplateId);
            int imageId = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Set_MailMergeCopyImage.ImageId);
            int newId = MailMergeCopyImage(loggedInUser, templateId, imageId);

            cbResponse.InitRequestParams(1);
            cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Set_MailMergeCopyImage.ImageId, newId);
        }

        private int MailMergeCopyImage(LoggedInUser loggedInUser, int templateId, int imageId)
        {
            SqlParameter[] parms = new SqlParameter[2];
            parms[0] = MesaDAL.MakeInParam("@templateid", SqlDbType.Int, 0, templateId);
            parms[1] = MesaDAL.MakeInParam("@imageid", SqlDbType.Int, 0, imageId);

            // The procedure's scalar result is returned as the new image id; a missing or
            // unparsable result gives -1.
            return MesaUtilsBase.ParseInteger(loggedInUser.mesaDAL.ExecuteScalarProc("cb_MailMergeTemplates_CopyImage", parms), -1);
        }

        [RequestResponseAttribute("set")]
        internal void Set_MailMergeDeleteTemplate(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            CBRequestBase.ValidateRequest(cbRequest, 1);

            try
            {
                int templateId = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Set_MailMergeDeleteTemplate.TemplateId);
                MailMergeDeleteTemplate(loggedInUser, templateId);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
        }

        private void MailMergeDeleteTemplate(LoggedInUser loggedInUser, int templateId)
        {
            SqlParameter[] parms = new SqlParameter[1];
            parms[0] = MesaDAL.MakeInParam("@templateid", SqlDbType.Int, 0, templateId);

            loggedInUser.mesaDAL.RunProc("cb_MailMergeTemplates_DeleteTemplate", parms);
        }

        [RequestResponseAttribute("set")]
        internal void Set_MailMergeSaveImageInfo(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            CBRequestBase.ValidateRequest(cbRequest, 2);

            try
            {
                int templateId = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Set_MailMergeSaveImageInfo.TemplateId);
                string name = cbRequest.GetRequestParamString((int)RequestResponseParameters.RequestParams_Set_MailMergeSaveImageInfo.ImageName);
                // The -1 here is overwritten, because the out parameter is always assigned by
                // MailMergeSaveImageInfo.
                int imageId = -1;
                byte[] ptval = MailMergeSaveImageInfo(loggedInUser, templateId, name, out imageId);

                // Two slots: the binary pointer that Set_MailMergeUploadImage expects back at
                // index 0 for each chunk, and the new image id.
                cbResponse.InitRequestParams(2);
                cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Set_MailMergeSaveImageInfo.PointerValue, ptval);
                cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Set_MailMergeSaveImageInfo.ImageId, imageId);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
        }

        private byte[] MailMergeSaveImageInfo(LoggedInUser loggedInUser, int templateId, string imageName, out int imageId)
        {
            // Assigned first so the out parameter has a defined value before RunProc runs.
            imageId = -1;

            SqlParameter[] parms = new SqlParameter[4];
            parms[0] = MesaDAL.MakeInParam("@templateid", SqlDbType.Int, 0, templateId);
            parms[1] = MesaDAL.MakeInParam("@imagename", SqlDbType.VarChar, 255, imageName);
            // Both outputs are written by the procedure: @imageid becomes the returned id and the
            // 16-byte @pointer is what StoreImageToSql later writes through.
            parms[2] = MesaDAL.MakeOutParam("@imageid", SqlDbType.Int, 0);
            parms[3] = MesaDAL.MakeOutParam("@pointer", SqlDbType.Binary, 16);

            loggedInUser.mesaDAL.RunProc("cb_MailMergeTemplates_SaveImageInfo", parms);

            imageId = MesaUtilsBase.ParseInteger(parms[2].Value, -1);
            // The 'as' cast returns null when @pointer comes back as DBNull, so callers can
            // receive a null pointer.
            return parms[3].Value as byte[];
        }

        [RequestResponseAttribute("set")]
        internal void Set_MailMergeUploadImage(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Needs three parameters: pointer, chunk bytes and offset.
            CBRequestBase.ValidateRequest(cbRequest, 3);

            try
            {
                // The pointer is read by the literal index 0, while the bytes use the enum index;
                // both must match the order the client sends.
                byte[] imagePtr = cbRequest.GetRequestParam(0) as byte[];
                byte[] bytes = cbRequest.GetRequestParam<byte[]>((int)RequestResponseParameters.RequestParams_Set_MailMergeUploadImage.Bytes);
                // An unboxing cast: the value must be a boxed long exactly; a boxed int throws
                // InvalidCastException, which the catch below handles.
                long offset = (long)cbRequest.GetRequestParam(2);
                StoreImageToSql(loggedInUser, imagePtr, bytes, offset);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Writes one chunk of image bytes at the given offset. The pointer comes from
        /// MailMergeSaveImageInfo, so that call has to come first for the same image.
        /// </summary>
        private void StoreImageToSql(LoggedInUser loggedInUser, byte[] imagePtr, byte[] bytes, long offset)
        {
            SqlParameter[] parms = new SqlParameter[3];
            parms[0] = MesaDAL.MakeInParam("@pointer", SqlDbType.Binary, 16, imagePtr);
            parms[1] = MesaDAL.MakeInParam("@bytes", SqlDbType.Image, 0, bytes);
            parms[2] = MesaDAL.MakeInParam("@offset", SqlDbType.Int, 0, offset);

            loggedInUser.mesaDAL.RunProc("cb_MailMergeTemplates_StoreImage", parms);
        }

        [RequestResponseAttribute("get")]
        internal void Get_MailMergeGetObjectTypes(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // Takes no request parameters; the list depends only on the logged-in user's id.
            try
            {
                List<int> objectTypes = MailMergeGetObjectTypes(loggedInUser);
                cbResponse.InitRequestParams(1);
                cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Get_MailMergeGetObjectTypes.Data, objectTypes);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
        }

        private List<int> MailMergeGetObjectTypes(LoggedInUser loggedInUser)
        {
            SqlParameter[] parms = new SqlParameter[1];
            parms[0] = MesaDAL.MakeInParam("@userid", SqlDbType.UniqueIdentifier, 0, loggedInUser.UserId);

            using (SqlDataReader objReader = loggedInUser.mesaDAL.RunProcReader("cb_MailMergeTemplates_GetObjectTypes", parms))
            {
                // The first Read tests whether any row exists, and the do-while keeps that
                // already-read row before advancing. With no reader or no rows the method returns
                // null, not an empty list, unlike MailMergeGetTemplateSections.
                if (objReader != null && objReader.Read())
                {
                    List<int> result = new List<int>();
                    do
                    {
                        result.Add(objReader.GetInt32(0));
                    }
                    while (objReader.Read());

                    return result;
                }
            }

            return null;
        }

        #region AutoNaming Members

        /// <summary>
        /// Returns the merged name for objectId, or an empty string when there are no updated
        /// fields, the name field itself changed, no naming text is set, or none of the changed
        /// fields appear in the text.
        /// </summary>
        private string AutoName(LoggedInUser loggedInUser, Guid objectId, List<FieldChange> updatedFields)
        {
            // Contains uses FieldChange's own equality against a change built from
            // ItemNameFieldId; when it matches, the explicit name edit stands and no name is
            // generated.
            if (updatedFields != null && updatedFields.Count > 0 && !updatedFields.Contains(new FieldChange(ItemNameFieldId)))
            {
                string namingText = AutoNamingGetText(loggedInUser, objectId);
                if (!String.IsNullOrEmpty(namingText) && AutoNamingNeeded(loggedInUser, updatedFields, namingText))
                {
                    // A new MailMergeCore is built for each call, bound to this server-data
                    // instance and the user, and merges namingText for the object.
                    MailMergeCore mmc = new MailMergeCore(this, loggedInUser);
                    return mmc.PerformBasicMerge(namingText, objectId);
                }
            }

            return string.Empty;
        }

        private bool AutoNamingNeeded(LoggedInUser loggedInUser, List<FieldChange> updatedFields, string namingText)
        {
            // GetBasicFields yields the field ids the text refers to. For example, if it yields
            // 1001 and 1002 and an updated field has ItemType 1002, the loop returns true at that
            // entry.
            List<int> namingFields = MergeTemplateInfo.GetBasicFields(namingText);

            // Text that refers to no fields (a null or empty list) never needs renaming, so false
            // is returned.
            if (namingFields != null && namingFields.Count > 0)
            {
                for (int i = 0; i < updatedFields.Count; i++)
                {
                    if (namingFields.Contains(updatedFields[i].ItemType))
                    {
                        return true;
                    } 
                }
            }

            return false;
        }

        private void AutoNamingSetText(LoggedInUser loggedInUser, DataRow row)
        {
            // A null row, or a row lacking any of the three columns, is ignored without error.
            if (row != null && row.Table.Columns.Contains("objecttype") && row.Table.Columns.Contains("namingtext") && row.Table.Columns.Contains("active"))
            {
                int objectType = -1;
                string namingText = string.Empty;
                bool enabled = false;

                // A deleted row's current values cannot be read, so only the original object type
                // is taken. namingText stays empty and enabled stays false, so a blank, disabled
                // entry is saved for that type.
                if (row.RowState == DataRowState.Deleted)
                {
                    objectType = MesaUtilsBase.ParseInteger(row["objecttype", DataRowVersion.Original], -1);
                }
                else
                {
                    objectType = MesaUtilsBase.ParseInteger(row["objecttype"], -1);
                    namingText = MesaUtilsBase.ParseString(row["namingtext"]);
                    enabled = MesaUtilsBase.ParseBoolean(row["active"]);
                }

                // Rejects text containing the item-name token for this same object type; for
                // object type 5 the forbidden token is <<5,-1,1026>>. The check runs before
                // anything is written.
                if (namingText.Contains(string.Format("<<{0},-1,{1}>>", objectType, ItemNameFieldId)))
                {
                    throw new Exception("Cannot use the Item's name when auto naming an Item");
                }

                AutoNamingSetText(loggedInUser, objectType, namingText, enabled);
            }
        }

        /// <summary>
        /// Receives values already checked by the row-based overload; a deleted row arrives here
        /// with empty text and false.
        /// </summary>
        private void AutoNamingSetText(LoggedInUser loggedInUser, int objectType, string namingText, bool enabled)
        {
            SqlParameter[] parms = new SqlParameter[3];
            parms[0] = MesaDAL.MakeInParam("@objecttype", SqlDbType.Int, 0, objectType);
            parms[1] = MesaDAL.MakeInParam("@namingtext", SqlDbType.NVarChar, 500, namingText);
            parms[2] = MesaDAL.MakeInParam("@enabled", SqlDbType.Bit, 0, enabled);

            loggedInUser.mesaDAL.RunProc("cb_AutoNaming_SetNamingText", parms);
        }

        [RequestResponseAttribute("get")]
        internal void Get_AutoNamingGetText(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
        {
            // ValidateRequest and the object-type read both sit outside the try, so failures there
            // bypass CustomExceptionHandler.
            CBRequestBase.ValidateRequest(cbRequest, 1);

            int objectType = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Get_AutoNamingGetText.ObjectType);

            try
            {
                bool enabled = false;
                // Both slots are filled even when nothing is stored: an empty text and false.
                string namingText = AutoNamingGetText(loggedInUser, objectType, out enabled);

                cbResponse.InitRequestParams(2);
                cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Get_AutoNamingGetText.NamingText, namingText);
                cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Get_AutoNamingGetText.Enabled, enabled);
            }
            catch (Exception ex)
            {
                CustomExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Only the first row is used; a null reader or no rows leaves enabled false and returns an
        /// empty string.
        /// </summary>
        private string AutoNamingGetText(LoggedInUser loggedInUser, int objectType, out bool enabled)
        {
            enabled = false;

            SqlParameter[] parms = new SqlParameter[1];
            parms[0] = MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType);

            using (SqlDataReader objReader = loggedInUser.mesaDAL.RunProcReader("cb_AutoNaming_GetNamingText", parms))
            {
                if (objReader != null && objReader.Read())
                {
                    enabled = MesaUtilsBase.ParseBoolean(objReader["active"]);
                    return MesaUtilsBase.ParseString(objReader["namingtext"]);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Looks up the text by one object's id rather than by type; AutoName treats a null or
        /// empty result as no naming text.
        /// </summary>
        private string AutoNamingGetText(LoggedInUser loggedInUser, Guid objectId)
        {
            SqlParameter[] parms = new SqlParameter[1];
            parms[0] = MesaDAL.MakeInParam("@objectid", SqlDbType.UniqueIdentifier, 0, objectId);

            return MesaUtilsBase.ParseString(loggedInUser.mesaDAL.ExecuteScalarProc("cb_AutoNaming_GetNamingTextById", parms));
        }

        #endregion
        #endregion
        #endregion

		/// <summary>
		/// Reads or writes the mobile form field list for a user and object type through one
		/// procedure. On Set it sends the collection's field ids; on Get it appends the returned
		/// rows to the collection.
		/// </summary>
		private void MobileForm(LoggedInUser loggedInUser, MobileOperation operation, Guid userID, int objecttype, CBFieldCollection fieldCollection, int? subtype = null)
		{
			try
			{
				// A null collection is replaced only locally, so Set sends an empty list and Get
				// has somewhere to add rows; the caller's reference is not changed.
				if (fieldCollection == null) fieldCollection = new CBFieldCollection();
				
				// -1 is turned into null; a subtype that is already null stays null, because
				// GetValueOrDefault gives 0 for it.
				if (subtype.GetValueOrDefault() == -1) subtype = null;

				StringBuilder sb = new StringBuilder();
				if (operation == MobileOperation.Set)
				{
					for (int i = 0; i < fieldCollection.Count; i++)
					{
						// Each field id is followed by a semicolon, so ids "12" and "40" produce
						// "12;40;"; on Get the string stays empty.
						sb.AppendFormat("{0};", fieldCollection[i].FieldID);
					}
				}

				SqlParameter[] parms = new SqlParameter[5];
				parms[0] = MesaDAL.MakeInParam("@operation", System.Data.SqlDbType.Int, 0, (int)operation);
				parms[1] = MesaDAL.MakeInParam("@userid", System.Data.SqlDbType.UniqueIdentifier, 0, userID);
				parms[2] = MesaDAL.MakeInParam("@objecttype", System.Data.SqlDbType.Int, 0, objecttype);
				parms[3] = MesaDAL.MakeInParam("@fields", System.Data.SqlDbType.VarChar, 8000, sb.ToString());
				parms[4] = MesaDAL.MakeInParam("@subtype", System.Data.SqlDbType.Int, 0, subtype);

				DataSet ds = new DataSet();
				// The result table is given the name "Fields" in the DataSet.
				loggedInUser.mesaDAL.RunProc("cb_Mobile_Form", parms, ref ds, "Fields");

				// Rows are added only on Get and only when table 0 passes the row check. Entries
				// already in the collection are kept, so returned fields follow them.
				if (operation == MobileOperation.Get && MesaUtilsBase.DSHasTableAndRowCount(ds, 0, 1))
				{
					foreach (DataRow dr in ds.Tables[0].Rows)
					{
						CBFieldData cbFD = new CBFieldData();
						cbFD.FieldID = MesaUtilsBase.ParseString(dr["fieldid"]);
						cbFD.Search = MesaUtilsBase.ParseBoolean(dr["search"]);
						fieldCollection.Add(cbFD);
					}
				}
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
			}
		}

		[RequestResponseAttribute("get")]
		internal void Crm_MobileForm(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
            // Four parameters are required; a fifth, when present, supplies the subtype.
            if (cbRequest.Count < 4)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }
            try
			{
				// An operation or object type that cannot be parsed becomes -1, and the operation
				// is cast to MobileOperation unchanged.
				int operation = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Crm_MobileForm.Operation), -1);
				int objecttype = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Crm_MobileForm.ObjectType), -1);
				Guid userID = MesaUtilsBase.ParseGuid(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Crm_MobileForm.UserId));
				CBFieldCollection fields = cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Crm_MobileForm.Fields) as CBFieldCollection;
				// Stays -1 when no fifth parameter is sent, and MobileForm turns -1 into null.
				int subtype = -1;
				if (cbRequest.Count > 4) subtype = cbRequest.GetRequestParamInt((int)RequestResponseParameters.RequestParams_Crm_MobileForm.SubType);

				MobileForm(loggedInUser, (MobileOperation)operation, userID, objecttype, fields, subtype);

				cbResponse.InitRequestParams(1);
				// The same collection object that was passed in is returned, now holding any
				// fields MobileForm appended on Get.
				cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Crm_MobileForm.Fields, fields);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
			}
		}

		/// <summary>
		/// Returns one setting value for an object type: the settings come back as one row, and the
		/// key picks which column to read.
		/// </summary>
		private string GetMobileSettings(LoggedInUser loggedInUser, int objecttype, string key)
		{
			string result = string.Empty;

            SqlParameter[] parms = new SqlParameter[1];
            parms[0] = MesaDAL.MakeInParam("@objecttype", System.Data.SqlDbType.Int, 0, objecttype);

			DataSet ds = new DataSet();
            loggedInUser.mesaDAL.RunProc("cb_MobileSettings_Get", parms, ref ds, "Settings");

			if (MesaUtilsBase.DSHasTableAndRowCount(ds, 0, 1))
			{
				string column = string.Empty;
				// Only DescLine, SubTitle and SortOrder map to a column; any other key, including
				// null, leaves column empty and the result stays an empty string.
				switch (key)
				{
					case "DescLine": column = "descline"; break;
					case "SubTitle": column = "subtitle"; break;
					case "SortOrder": column = "sortorder"; break;
				}
				if (column.Length > 0)
				{
					// Only the first row of the first table is read.
					result = MesaUtilsBase.ParseString(ds.Tables[0].Rows[0][column]);
				}
			}

			return result;
		}

		/// <summary>
		/// Unlike the getter, the key is passed to the procedure as is, without being mapped to a
		/// column name.
		/// </summary>
		private void SetMobileSettings(LoggedInUser loggedInUser, int objecttype, string key, string value)
		{
            SqlParameter[] parms = new SqlParameter[3];
            parms[0] = MesaDAL.MakeInParam("@objecttype", System.Data.SqlDbType.Int, 0, objecttype);
            parms[1] = MesaDAL.MakeInParam("@key", System.Data.SqlDbType.VarChar, 50, key);
            parms[2] = MesaDAL.MakeInParam("@value", System.Data.SqlDbType.VarChar, 8000, value);
            loggedInUser.mesaDAL.RunProc("cb_MobileSettings_Set", parms);
		}

		[RequestResponseAttribute("get")]
		internal void Crm_GetMobileSettings(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
            // Two parameters, object type and key, are required.
            if (cbRequest.Count < 2)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }
            try
			{
				int objecttype = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Crm_GetMobileSettings.ObjectType), -1);
				string key = MesaUtilsBase.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Crm_GetMobileSettings.Key));
				string value = GetMobileSettings(loggedInUser, objecttype, key);

				cbResponse.InitRequestParams(1);
				cbResponse.SetRequestParam((int)RequestResponseParameters.ResponseParms_Crm_GetMobileSettings.Value, value);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
			}
		}

		[RequestResponseAttribute("set")]
		internal void Crm_SetMobileSettings(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
		{
            // Three parameters are required (object type, key and value), and the response is
            // given no slots.
            if (cbRequest.Count < 3)
            {
                cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
                return;
            }
            try
			{
				int objecttype = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Crm_SetMobileSettings.ObjectType), -1);
				string key = MesaUtilsBase.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Crm_SetMobileSettings.Key));
				string value = MesaUtilsBase.ParseString(cbRequest.GetRequestParam((int)RequestResponseParameters.RequestParams_Crm_SetMobileSettings.Value));
				SetMobileSettings(loggedInUser, objecttype, key, value);
			}
			catch (Exception ex)
			{
				CustomExceptionHandler.HandleException(ex);
			}
		}
    }
}
