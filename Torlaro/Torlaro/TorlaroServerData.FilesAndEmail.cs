/*
 * Server-side request handlers and static helpers for searchable field lists, file uploads and
 * attachment records, sending and storing email, and chunked reads of stored files. Most handlers
 * follow one pattern: validate the parameter count, read positional or named values from the
 * CBRequest, do the work, then either fill the CBResponse with InitRequestParams/SetRequestParam
 * or set its ErrorText. Handlers with a try block pass exceptions to CustomExceptionHandler; the
 * others let them propagate to the caller. File locations come from one lazily created
 * MesaFileWorker shared by all handlers in the instance, which maps object ids to .m16 paths; a
 * sibling .msg path is found by replacing the extension. GetSearchFields turns stored-procedure
 * rows into SearchField chains, using GetFieldType, HasDropDownValues and GetSortKeyForField to
 * finish and order each field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using CBRequestResponse;
using RequestResponseParameters = Torlaro.RequestResponseParameters;
using Mesa;
using System.Text;
using AlvaNo;
using Torlaro;
using MesaUtilities;
using System.Net.Mail;

namespace Torlaro
{
  public partial class TorlaroServerData : IDisposable
  {
    #region Static Methods
    /// <summary>
    /// Rows from the stored procedure describe chains: each row adds one chain link and one name
    /// segment, and a row with pos 0 closes the current field. For example, a linked row named
    /// Claim followed by a pos 0 row labelled Number yields the field "[Claim].Number". Returns the
    /// fields ordered by sort key, or null when none qualify.
    /// </summary>
    public static List<SearchField> GetSearchFields(Mesa.MesaDAL dal, int objectType, Guid loggedInUserId = default(Guid), string itemTypes = "", bool fromFormLayout = false)
    {
      if (objectType <= 0)
        throw new ArgumentOutOfRangeException("objectType", "Invalid item type specified.");

      const string proc = "cb_DataViews_GetFields";

      // Object type 2222 is queried as object type 2.
      if (objectType == 2222)
        objectType = 2;

      SqlParameter[] colParms = new SqlParameter[] {
          MesaDAL.MakeInParam("@objectType", SqlDbType.Int, 0, objectType),
          MesaDAL.MakeInParam("@itemTypes",  SqlDbType.VarChar, 8000, itemTypes) };

      // The reader below runs on the passed-in dal.
      Mesa.MesaDAL mesaDalNew = new Mesa.MesaDAL(dal.ConnectionString);
      using (IDataReader rs = dal.RunProcReader(proc, colParms))
      {
        SortedList<string, SearchField> sortedList = new SortedList<string, SearchField>();
        // curField and nameBuilder carry state across rows until a pos 0 row finishes or resets
        // them.
        SearchField curField = new SearchField();
        int curObjectType, curItemType;
        StringBuilder nameBuilder = new StringBuilder();
        string name = string.Empty;

        while (rs.Read())
        {
          curObjectType = MesaUtilsBase.ParseInteger(rs["objecttype"], -1);
          curItemType = MesaUtilsBase.ParseInteger(rs["itemtype"], -1);
          int pos = MesaUtilsBase.ParseInteger(rs["pos"], -1);
          ItemCtrlType curCtrlType = MesaUtilsBase.ParseEnumerator<ItemCtrlType>(rs["bulktype"], default(ItemCtrlType));

          // A checkbox row at pos 0 is skipped before anything is appended, so the pending chain
          // and name carry over to the next row.
          if ((pos == 0) && (curCtrlType == ItemCtrlType.cbctCheckBox))
            continue;

          // Form-layout calls for any object type other than 53 drop pos 0 rows of object type 53.
          if (fromFormLayout && objectType != 53)
          {
            if (pos == 0 && curObjectType == 53)
              continue;
            else if (pos == 1)
            {
              // A pos 1 checkbox becomes pos 0 so it closes the field; the earlier pos 0 checkbox
              // filter has already run, so this row is kept.
              if (curCtrlType == ItemCtrlType.cbctCheckBox)
                --pos; //Move checkbox to the name position
            }
          }

          int linkedType = MesaUtilsBase.ParseInteger(rs["linkedtype"], -1);
          // A linked row adds a bracketed segment and a link to the next object type; any other
          // row adds its label and the item type it looks up.
          if (linkedType > 0)
          {
            name = string.Format("[{0}]", rs["linkedname"]);
            curField.Chain.Add(new SearchChainItem { ObjectType = curObjectType, LinkedObjectType = linkedType });
          }
          else
          {
            name = MesaUtilsBase.ParseString(rs["label"]);
            curField.Chain.Add(new SearchChainItem { ObjectType = curObjectType, LookupFieldType = curItemType });
          }

          // Segments are joined with dots, e.g. "[Claim]" then "Number" gives "[Claim].Number".
          if (nameBuilder.Length > 0)
            nameBuilder.Append(".");
          nameBuilder.Append(name);

          if (pos == 0)
          {
            // Only a closing row with a positive item type becomes a field; otherwise the
            // accumulated chain is discarded at the reset below.
            if (curItemType > 0)
            {
              curField.ObjectType = curObjectType;
              curField.ItemType = curItemType;
              curField.LookupType = MesaUtilsBase.ParseInteger(rs["lookuptype"], -1);
              curField.ctsType = MesaUtilsBase.ParseString(rs["ctsdatatype"]);
              Type dataType = MesaUtilsBase.GetType(curField.ctsType);
              MesaItemValueValidation validations = MesaUtilsBase.ParseEnumerator<MesaItemValueValidation>(rs["validations"], default(MesaItemValueValidation));
              curField.FieldType = GetFieldType(curObjectType, curItemType, curCtrlType, dataType, validations);
              curField.HasDropDownValues = MesaUtilsBase.ParseBoolean(rs["hasdropdowns"], false);

              // The stored procedure's dropdown flag is used first; the type-based rule only
              // applies when that flag is false.
              if (!curField.HasDropDownValues)
                curField.HasDropDownValues = HasDropDownValues(curObjectType, curItemType, dataType, curField.LookupType);

              curField.FormulaId = MesaUtilsBase.ParseInteger(rs["formulaid"], 0);
              curField.TaggingType = MesaUtilsBase.ParseInteger(rs["taggingType"], 0);
              curField.HighlightTagType = MesaUtilsBase.ParseInteger(rs["highlightTagType"], 0);
              // The name is fixed only now because it includes every segment gathered since the
              // last reset.
              curField.Name = nameBuilder.ToString();
              curField.IsProhibited = MesaUtilsBase.ParseBoolean(rs["isProhibited"], false);
              string sortKey = GetSortKeyForField(curField, true);

              // When two chains produce the same sort key, the first one read is kept.
              if (!sortedList.ContainsKey(sortKey))
              {
                // Prohibited fields are filtered out only when a user id is supplied; with the
                // default Guid they are included.
                if (loggedInUserId == default(Guid) || !curField.IsProhibited)
                  sortedList.Add(sortKey, curField);
              }
            }

            // The reset happens after every closing row, whether or not the field was added.
            nameBuilder.Length = 0;
            curField = new SearchField();
          }
        }

        // An empty result gives null rather than an empty list.
        if (!MesaUtilsBase.CollectionIsNullOrEmpty(sortedList))
          return new List<SearchField>(sortedList.Values);
      }
      return null;
    }

    /// <summary>
    /// Precedence: specific item types first, then the control type, then the data type, then the
    /// person username field, and finally VarChar. A DateTime field with the date-range validation
    /// flag set becomes a date range rather than a plain date.
    /// </summary>
    private static FieldType GetFieldType(int objectType, int itemType, ItemCtrlType ctrlType, Type dataType, MesaItemValueValidation validations)
    {
      switch (itemType)
      {
        case (int)ObjectField.Eligibilityfiscalyearbegindate:
        case (int)ObjectField.Eligibilityfiscalyearenddate:
          return FieldType.cbdftDateRange;
        case (int)ObjectField.Billingpopulatesections:
        case (int)ObjectField.Billingpopulatesectionsbegindate:
        case (int)ObjectField.Billingpopulatesectionsenddate:
          // All three billing populate-section items map to the same value, cast from a constant.
          return (FieldType)BILLINGPOPULATESECTIONS;
      }
      switch (ctrlType)
      {
        case ItemCtrlType.cbctImageCombo:
          return FieldType.cbdftUser;
        case ItemCtrlType.cbctSimpleCombo:
          return FieldType.cbdftDropdown;
        case ItemCtrlType.cbctRelationalCombo:
          return FieldType.cbdftComboValue;
      }

      if (dataType == typeof(bool))
        return FieldType.cbdftCheckbox;

      if (SchemaItem.IsNumeric(dataType))
        return FieldType.cbdftNumber;

      if (dataType == typeof(System.DateTime))
      {
        // Bitwise test: any set bit shared with cbivFlag_IsDateRange selects the range type.
        if (((int)validations & (int)MesaItemValueValidation.cbivFlag_IsDateRange) > 0)
          return FieldType.cbdftDateRange;
        return FieldType.cbdftDate;
      }

      // The Username enum member is converted to its integer so it can be compared with the item
      // type.
      if (objectType == (int)ObjectType.cbotPerson && itemType == MesaUtilsBase.ParseInteger(ObjectField.Username, -1))
        return FieldType.cbdftUsername;

      return FieldType.cbdftVarChar;
    }

    /// <summary>
    /// True for the listed person and assignment item types, for list-item lookups and for
    /// booleans; false otherwise.
    /// </summary>
    private static bool HasDropDownValues(int objectType, int itemType, Type dataType, int lookupType)
    {
      switch (itemType)
      {
        case (int)ObjectField.Owner:
        case (int)ObjectField.AssignedTo:
        case (int)ObjectField.ReviewAssignedTo:
        case (int)ObjectField.Agency:
        case (int)ObjectField.Adjuster:
        case (int)ObjectField.Reviewer:
          return true;
      }

      if (lookupType == (int)LookupType.cbsltListItem)
        return true;

      if (dataType == typeof(System.Boolean))
        return true;

      return false;
    }

    /// <summary>
    /// With includeChain the FieldId is appended to the name, so equal names from different chains
    /// can still get distinct keys.
    /// </summary>
    private static string GetSortKeyForField(SearchField curField, bool includeChain = true)
    {
      string sortKey = string.Empty;

      if (includeChain)
        sortKey = curField.Name + curField.FieldId;
      else
        sortKey = curField.Name;

      // Names that start with a linked segment get a "ZZZZ" prefix, so "[Claim].Number" sorts
      // after plain labels such as "Name".
      if (curField.Name.StartsWith("["))
        sortKey = "ZZZZ" + sortKey;

      return sortKey;
    }

    /// <summary>
    /// Returns a fixed table of ExagoParameterObject entries, one per object type, in the order
    /// listed.
    /// </summary>
    private ExagoParameterObject[] GetListOfExagoParameterizedObjects()
    {
      return new List<ExagoParameterObject>()
      {
        new ExagoParameterObject((int)ObjectType.cbotClaim, (int)ObjectField.Claimnumber, (int)ObjectField.Claimdualnumber), // convert the claim number to a guid
        new ExagoParameterObject((int)ObjectType.cbotResource, (int)ObjectField.Lastname), // Resource
        new ExagoParameterObject((int)ObjectType.cbotMedicalService, (int)ObjectField.Description, default(int?), (int)ObjectField.Mstype, true, true), // Medical Service
        new ExagoParameterObject((int)ObjectType.cbotClaimPhysician, (int)ObjectField.Providername), // Claim Physician (6.20)
        new ExagoParameterObject((int)ObjectType.cbotItemReview, (int)ObjectField.Itemreviewdisplayname), // ItemReview (6.20)
        new ExagoParameterObject((int)ObjectType.cbotDefense, (int)ObjectField.Name), // Defense (6.30)
        new ExagoParameterObject((int)ObjectType.cbotBillReview, (int)ObjectField.Originalisn), // bill review
        new ExagoParameterObject((int)ObjectType.cbotprobr, (int)ObjectField.Name), // Probr (6.40)
        new ExagoParameterObject((int)ObjectType.cbotpaydr, (int)ObjectField.Name), // paydr (6.40)
        new ExagoParameterObject((int)ObjectType.cbotbcdr, (int)ObjectField.Name), // bcdr (6.40)
        new ExagoParameterObject((int)ObjectType.cbotprnf, (int)ObjectField.Number), // prnf (6.40)
        new ExagoParameterObject((int)ObjectType.cbotpanf, (int)ObjectField.Number), // panf (6.40)
        new ExagoParameterObject((int)ObjectType.cbotbcnf, (int)ObjectField.Number), // bcnf (6.40)
        new ExagoParameterObject((int)ObjectType.cbotpwrr, (int)ObjectField.Number), // pwrr (6.40)
        new ExagoParameterObject((int)ObjectType.cbotFilter, (int)ObjectField.Filtername, default(int?), (int)ObjectField.Owner, true, true), // Filter
        new ExagoParameterObject((int)ObjectType.cbotalt_invoice, (int)ObjectField.Number), // alt_invoice (6.40)
        new ExagoParameterObject((int)ObjectType.cbotpolicy, (int)ObjectField.Policynumber), // policy (6.60)
        new ExagoParameterObject((int)ObjectType.cbotevent, (int)ObjectField.Name, default(int?), default(int?), true, false), // event (6.70)
        new ExagoParameterObject((int)ObjectType.cbotpawr, (int)ObjectField.Number), // pawr  (6.40)
        new ExagoParameterObject((int)ObjectType.cbotbcwr, (int)ObjectField.Number), // bcwr (6.40)
        new ExagoParameterObject((int)ObjectType.cbotnotepad, (int)ObjectField.Name, default(int?), default(int?), true, false) // note (6.80)
      }.ToArray();
    }
    #endregion

    #region Files
    /// <summary>
    /// Created on first use with the configured file location; the second null check inside the
    /// lock stops two threads that both saw null from each creating a worker.
    /// </summary>
    public MesaFileWorker MesaFileWorker
    {
      get
      {
        if (_mesaFileWorker == null)
        {
          lock (_mesafilelock)
          {
            if (_mesaFileWorker == null)
              _mesaFileWorker = new MesaFileWorker(this.serverConfigurationConfig.Config.TorlaroFileLocation);
          }
        }
        return _mesaFileWorker;
      }
    }

    /// <summary>
    /// Prepares the server to receive a file attachment.
    /// The Mesa Object Id (MesaObjId) is used to generate a unique file name.
    /// </summary>
    internal void Set_PrepareForFileUpload(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      // Exactly one parameter, the object id, is expected.
      CBRequestBase.ValidateRequest(cbRequest, 1);
      Guid objectID = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParams_Set_PrepareForAttachmentUpload.ObjectId);

      // The id is passed by ref, so the value sent back can differ from the one received.
      PrepareForFileUpload(loggedInUser, ref objectID);

      cbResponse.InitRequestParams(1);
      cbResponse.SetRequestParam(RequestResponseParameters.ResponseParms_Set_PrepareForAttachmentUpload.ObjectId, objectID);
    }

    /// <summary>
    /// Uploads a file to the server.  The server will attempt to append the new contents to the end of the current file.
    /// If the the file doesn't exist, it will get created.
    /// If the file does exist, it will try to append the file contents to the end of the file that already exists.
    /// </summary>
    internal void Set_UploadFile(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      try
      {
        // Two positional parameters are required: the MesaFile and the upload type.
        if (cbRequest.Count < 2)
        {
          CustomExceptionHandler.HandleException("Invalid number of Parameters");
          cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
          return;
        }

        MesaFile mesaFile = cbRequest.GetRequestParam(0) as MesaFile;
        // An upload type that cannot be parsed is treated as an object attachment.
        UploadFileType uploadFileType = MesaUtilsBase.ParseEnumerator<UploadFileType>(cbRequest.GetRequestParam(1), UploadFileType.cbfutObjectAttachment);

        // Only the first failing check sets ErrorText; any error text stops the write below.
        if (mesaFile == null)
          cbResponse.ErrorText = "Invalid file management object. Nothing done.";

        else if (Guid.Empty == mesaFile.MesaObjId)
          cbResponse.ErrorText = "Invalid object Id specified.  Unable to create a file object.";

        else if (mesaFile.FileContents_Bytes.Length == 0)
          cbResponse.ErrorText = string.Format("Empty file contents sent in an upload.  Unable to create a new {0}.", Mesa.DataDictionary.ObjectSingularNameGet(loggedInUser.mesaDAL, mesaFile.MesaObjType));

        if (string.IsNullOrEmpty(cbResponse.ErrorText))
        {
          string path = string.Empty;
          // GetFileName keeps only the file name from the client-supplied value, dropping any
          // directory part.
          string uploadFileName = Path.GetFileName(mesaFile.FileName);

          // The upload type selects the target path: email attachment, URL reference document, the
          // user's temporary mail attachment folder, letter template, or the generic upload
          // location.
          if (uploadFileType == UploadFileType.cbfutEmailAttachment)
          {
            path = MesaFileWorker.GetEmailAttachmentPath(loggedInUser.mesaDAL, mesaFile.MesaObjId, uploadFileName);
          }
          else if (uploadFileType == UploadFileType.cbfutObjectAttachmentURL)
          {
            path = MesaFileWorker.GetMesaFilePath(loggedInUser.mesaDAL, mesaFile.MesaObjId, (int)ObjectType.cbotURL_REFERENCEDOCUMENT, true);  //Both URL_ReferenceDocuments and Attachment Pointers are Regular File Objects
          }
          else if (uploadFileType == UploadFileType.cbfutMail)
          {
            path = GetMailTempAttachmentPath(loggedInUser.UserId, uploadFileName);
          }
          else if (uploadFileType == UploadFileType.cbfutTemplate)
          {
            path = MesaFileWorker.GetMesaFilePath(loggedInUser.mesaDAL, mesaFile.MesaObjId, (int)ObjectType.cbotLetterTemplate, false);
          }
          else
          {
            path = GetUploadFileNameAndPath(mesaFile.MesaObjId, uploadFileType);
          }

          // Each call appends this chunk, so a large file arrives over several calls in order.
          MesaUtils.FileWriteAppend(path, mesaFile);
          // This range test depends on the declared order of UploadFileType: only types below
          // cbfutEmailAttachment, except templates, update the database after the write.
          if (uploadFileType >= default(UploadFileType) &&
              uploadFileType < UploadFileType.cbfutEmailAttachment &&
              uploadFileType != UploadFileType.cbfutTemplate)
          {
            UploadFile_Update(loggedInUser, uploadFileType, mesaFile);
          }
        }
      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex, true);
      }
    }

    [RequestResponseAttribute("set")]
    internal void Set_CreateAttachmentRecord(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      try
      {
        // One parameter, the MesaFile, is expected.
        CBRequestBase.ValidateRequest(cbRequest, 1);
        MesaFile mesaFile = cbRequest.GetRequestParam<MesaFile>(RequestResponseParameters.RequestParms_Set_CreateAttachmentRecord.MesaFile);

        if (mesaFile == null)
        {
          throw new Exception("Invalid file management object.  Nothing done.");
        }
        if (Guid.Empty == mesaFile.MesaObjId)
        {
          throw new Exception("Invalid object Id specified.  Unable to create a file object.");
        }

        // #823 Check UpdateRights of object accessing Attachments Tab instead of Add Attachments 
        bool mesaObjectExists = false;
        // Rights are checked against the object that owns the attachments tab; without them
        // nothing is done and no error text is set.
        if (CanUpdateObject(loggedInUser, mesaFile.MesaObjId, (int)ObjectType.cbotAbstractAttachment, true, out mesaObjectExists))
        {
          if (!mesaObjectExists)  //Create file attachment object in DB
          {
            // A new database object is created when none exists, and its id is written back into
            // mesaFile.MesaObjId.
            MesaObjectInsertUpdate(loggedInUser, mesaFile.MesaObjType, mesaFile.FileName, mesaFile.OwnerId, ref mesaFile.MesaObjId, mesaFile.SubType);
          }

          MesaObject mo = new MesaObject();
          // The object is reloaded so the fields below are set on its stored state; any error text
          // ends the handler.
          cbResponse.ErrorText = MesaObjectGet(loggedInUser, mesaFile.MesaObjId, ref mo);
          if (cbResponse.ErrorText.Length > 0)
            return;
          // Called before the SetItem calls so the loaded values are recorded as the old values.
          mo.SetOldValues();
          // Captured before the save and used below to build the content file path.
          DateTime modifiedUTCDate = DateTime.UtcNow;

          MesaObjectWorker.SetItem(ref mo, (int)ObjectField.Filepath, mesaFile.FilePathAndName);
          MesaObjectWorker.SetItem(ref mo, (int)ObjectField.Created, mesaFile.Created);
          MesaObjectWorker.SetItem(ref mo, (int)ObjectField.Accessed, mesaFile.Accessed);
          MesaObjectWorker.SetItem(ref mo, (int)ObjectField.Modified, mesaFile.Modified);
          MesaObjectWorker.SetItem(ref mo, (int)ObjectField.Base64Format, mesaFile.Base64Format);
          MesaObjectWorker.SetItem(ref mo, (int)ObjectField.Fileattributes, mesaFile.FileAttributes);
          MesaObjectWorker.SetItem(ref mo, (int)ObjectField.Filesize, mesaFile.FileSize);
          MesaObjectWorker.SetItem(ref mo, (int)ObjectField.Iscompressed, mesaFile.Compressed);
          MesaObjectWorker.SetItem(ref mo, (int)ObjectField.Isencrypted, mesaFile.Encrypted);

          cbResponse.ErrorText = MesaObjectSave(loggedInUser, ref mo);

          // The parent relation is added only after a successful save and when a parent id was
          // given.
          if (cbResponse.ErrorText.Length == 0 && Guid.Empty != mesaFile.MesaParentObjId)
          {
            MesaObjectRelate(loggedInUser, mo.ObjectId, mesaFile.MesaParentObjId, true);
          }

          // Content is written only when the save succeeded and UTF text was supplied; a write
          // failure is returned as error text.
          if (cbResponse.ErrorText.Length == 0 && mesaFile.FileContentsUTF.Length != 0)
          {
            //Attachments are currently stored as normal m16 files with a prefix.  Therefore, create an object as if were storing that.
            MesaFileInfo mfi = new MesaFileInfo()
            {
              ObjectId = mo.ObjectId,
              ObjectType = (int)ObjectType.cbotAbstractAttachment,
              UtcDate = modifiedUTCDate
            };
            string path = MesaFileWorker.GetMesaFilePath(mfi, false);
            cbResponse.ErrorText = MesaUtils.FileWrite(path, mesaFile.FileContentsUTF);
          }
        }
      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex, true);
      }
    }
    #endregion

    #region Email
    internal void Run_SendEmailMessage(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      // Eight request parameters are required; recipients, attachments and related ids are read by
      // position.
      CBRequestBase.ValidateRequest(cbRequest, 8);
      if (serverConfigurationConfig == null || String.IsNullOrEmpty(this.serverConfigurationConfig.Config.MailServerName))
      {
        cbResponse.ErrorText = "No mail configuration set for the server";
        return;
      }
      CBMail cbEmail = new CBMail();
      cbEmail.Host = this.serverConfigurationConfig.Config.MailServerName;
      // The port is set only when one is configured, and the credentials only when the server
      // requires authorization.
      if (this.serverConfigurationConfig.Config.MailPortSpecified)
      {
        cbEmail.Port = this.serverConfigurationConfig.Config.MailPort;
      }
      if (this.serverConfigurationConfig.Config.MailAuthorizationRequired)
      {
        cbEmail.UserName = this.serverConfigurationConfig.Config.MailUserId;
        cbEmail.Password = this.serverConfigurationConfig.Config.MailPassword;
      }
      cbEmail.Recipients = cbRequest.GetRequestParam(4) as RecipientCollection;
      if (cbEmail.Recipients == null || cbEmail.Recipients.Count == 0)
      {
        cbResponse.ErrorText = "No valid recipients specified.";
        return;
      }
      string senderAddress = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParms_Run_SendEmailMessage.SMTPFromAddress);
      if (string.IsNullOrEmpty(senderAddress))
      {
        cbResponse.ErrorText = "No valid sender specified.";
        return;
      }
      string senderDisplayName = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParms_Run_SendEmailMessage.SMTPFromName);
      cbEmail.Sender = new MailAddress(senderAddress, senderDisplayName);
      cbEmail.Subject = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParms_Run_SendEmailMessage.SMTPSubject);
      string body = cbRequest.GetRequestParamString(RequestResponseParameters.RequestParms_Run_SendEmailMessage.SMTPMessageBody);
      cbEmail.Attachments = cbRequest.GetRequestParam(5) as MesaUtilities.AttachmentCollection;
      RelateAction curRelateAction = cbRequest.GetRequestParamEnum<RelateAction>(RequestResponseParameters.RequestParms_Run_SendEmailMessage.RelateAction, RelateAction.None);
      List<Guid> relatedGuidList = cbRequest.GetRequestParam(7) as List<Guid>;
      // Image references in the body are rewritten through ref and returned as inline attachments,
      // which are added to the request's attachments.
      List<EmailAttachment> inlineImages = ProcessTorlaroImages(loggedInUser, ref body);

      if (inlineImages.Count > 0)
        cbEmail.Attachments.AddRange(inlineImages);

      cbEmail.Body = body;
      cbEmail.IsBodyHtml = true;
      // Attachment data is filled in by ref before sending.
      GetAttachmentData(loggedInUser, ref cbEmail.Attachments);

      // Send happens before the email object is recorded, and temporary attachments are deleted
      // last, after both.
      cbEmail.Send();
      CreateEmailObject(loggedInUser, cbEmail, curRelateAction, relatedGuidList);

      DeleteTemporaryAttachments(loggedInUser);
    }

    internal void Set_AddEmailMessage(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      // At least three parameters are needed: the email, its direction and the sent date.
      if (cbRequest.Count < 3)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }

      try
      {
        Email email = cbRequest.GetRequestParam(0) as Email;
        // A direct cast: a value that is not a boxed int throws and is reported by the exception
        // handler.
        int direction = (int)cbRequest.GetRequestParam(1);
        DateTime sentDate = cbRequest.GetRequestParamDate(RequestResponseParameters.RequestParams_Set_AddEmailMessage.SentDate);

        Guid emailObjectId = AddEmailMessage(loggedInUser, email, direction, sentDate);
        cbResponse.InitRequestParams(1);
        // The response holds one value, the id of the stored email object.
        cbResponse.SetRequestParam(0, emailObjectId);
      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex, true);
      }
    }

    [RequestResponseAttribute("get")]
    internal void Get_EmailDownload(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      CBRequestBase.ValidateRequest(cbRequest, 1);
      Guid emailId = cbRequest.GetRequestParamGuid(RequestResponseParameters.RequestParms_Get_EmailDownload.EmailId);
      // CID image references are converted for display; authorization and missing-file errors
      // propagate from here to the caller.
      Email email = GetTorlaroEmail(loggedInUser, emailId, true);

      cbResponse.InitRequestParams(1);
      cbResponse.SetRequestParam(0, email);
    }

    [RequestResponseAttribute("get")]
    internal void Get_EmailAttachmentDownload(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      // Two parameters are needed: the attachment info and the byte offset to read from.
      if (cbRequest.Count < 2)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }
      string fileName = "";
      try
      {
        EmailAttachmentInfo eai = cbRequest.GetRequestParam(0) as EmailAttachmentInfo;
        long offSet = (long)(cbRequest.GetRequestParam(1));

        // Viewing an attachment requires view rights on its email.
        if (!IsAuthorized(loggedInUser, eai.EmailId, (int)ObjectType.cbotEmail, new SecurityRights[] { SecurityRights.cbsrView }))
          throw new SecurityException("You are not authorized to view this e-mail.");

        MesaFile file = new MesaFile();
        MesaFileInfo mfi = MesaFileWorker.GetMesaFileInfo(loggedInUser.mesaDAL, eai.EmailId);
        string relEmailPath = MesaFileWorker.GetMesaFilePath(loggedInUser.mesaDAL, eai.EmailId).Replace(".m16", ".msg");

        // A stored .msg file next to the email's .m16 path is returned in preference to the
        // indexed attachment, and IsMSG marks that case.
        if (File.Exists(relEmailPath))
        {
          fileName = relEmailPath;
          file.IsMSG = true;
        }
        else
          fileName = MesaFileWorker.GetEmailAttachmentPath(loggedInUser.mesaDAL, eai.EmailId, eai.Index);

        // If neither file exists the response still carries an empty MesaFile.
        if (File.Exists(fileName))
        {
          file.FilePathAndName = fileName;
          // Chunks are at most 100000 bytes; for a 250000-byte file at offset 200000,
          // BytesRemaining is 50000, so 50000 bytes are read.
          int transferSize = 100000;

          using (FileStream fstream = File.Open(fileName, FileMode.Open))
          {
            // An offset at or past the end returns the file without contents.
            if (offSet < fstream.Length)
            {
              // BytesRemaining is measured from the offset, so it includes the chunk being
              // returned; the client advances the offset by BytesRead.
              file.BytesRemaining = fstream.Length - offSet;
              file.FileSize = fstream.Length;

              if (transferSize > file.BytesRemaining)
                transferSize = (int)file.BytesRemaining;

              byte[] bytes = new byte[transferSize];
              fstream.Position = offSet;
              file.BytesRead = fstream.Read(bytes, 0, transferSize);
              file.FileContents_Bytes = bytes;
            }
          }
        }

        cbResponse.InitRequestParams(1);
        cbResponse.SetRequestParam(0, file);
      }

      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex, true);
      }
    }


    /// <summary>
    /// Get Email Object either from normal MDB location:  mdata/Data/Object/Type/object/mesaobjectId/objectId.m16
    /// or Email location: mdata/Data/Email/<emailObjectId/emailObjectId.m16
    /// </summary>
    private Email GetTorlaroEmail(LoggedInUser loggedInUser, Guid emailId, bool convertCIDs)
    {
      // An unauthorized caller learns whether the email exists: a missing object raises
      // FileNotFoundException, an existing one SecurityException.
      if (!IsAuthorized(loggedInUser, emailId, (int)ObjectType.cbotEmail, new SecurityRights[] { SecurityRights.cbsrView }))
      {
        if (!Mesa.ServerHelper.ObjectExists(loggedInUser.mesaDAL, emailId))
          throw new FileNotFoundException("The specified e-mail does not exist on the server.");

        throw new SecurityException("You are not authorized to view this e-mail.");
      }

      string path = MesaFileWorker.GetMesaFilePath(loggedInUser.mesaDAL, emailId);
      string msgPath = path.Replace(".m16", ".msg");
      string m16Path = string.Empty;

      // A stored .m16 file is preferred; without one the email is rebuilt from the database.
      if (File.Exists(path))
      {
        try
        {
          m16Path = path;
          Email email = Email.Deserialize(path);
          if (email != null)
          {
            email.ObjectId = emailId.ToString();
            // A missing creation time is filled in from the email's sent date field.
            if (email.CreationTime == DateTime.MinValue)
              email.CreationTime = GetFieldValueDate(loggedInUser.mesaDAL, emailId, (int)ObjectType.cbotEmail, (int)ObjectField.Sentdate);
          }

          if (convertCIDs)
            ConvertEmailBodyWithImages(loggedInUser, emailId, ref email);

          return email;
        }
        catch (Exception ex)
        {
          // Any failure while loading the file is logged and reported as a missing data file.
          CustomExceptionHandler.HandleException("Unable to create email object from m16 file. ObjectID: " + emailId
              + "\n\r Expected path to file: " + m16Path + "\n\r", ex);
          throw new FileNotFoundException("The specified e-mail's data file does not exist on the server.");
        }
      }
      else
      {
        try
        {
          Email email = GetEmailFromDB(loggedInUser, emailId);
          // ExistsInFilePath marks that a .msg file is still stored for this email.
          if (File.Exists(msgPath))
            email.ExistsInFilePath = true;
          return email;
        }
        catch (Exception ex)
        {
          CustomExceptionHandler.HandleException("Unable to create email object from DB. ObjectID: " + emailId
              + "\n\r Expected path to file: " + m16Path + "\n\r" + ex.ToString());
          throw new FileNotFoundException("The specified e-mail's data file does not exist on the server.");
        }
      }
    }
    #endregion Email

    /// <summary>
    /// Returns the value for the date requsted with MESA.
    /// </summary>
    /// <param name="objectType">Object Type.</param>
    /// <param name="objectId">Object Id.</param>
    /// <param name="fieldType">Object's item type.</param>
    public DateTime GetFieldValueDate(Mesa.MesaDAL dal, Guid objectId, int objectType, int fieldType)
    {
      // Reads the raw field value with -1 as the final argument and parses it as a date.
      return MesaUtilsBase.ParseDate(GetFieldValue(dal, objectId, objectType, fieldType, -1));
    }

    #region File Reads and Validation
    [RequestResponseAttribute("get")]
    internal void Get_FileRead(LoggedInUser loggedInUser, CBRequest cbRequest, ref CBResponse cbResponse)
    {
      // Two parameters: the MesaFile and the number of bytes to read, which becomes 0 when it
      // cannot be parsed.
      if (cbRequest.Count < 2)
      {
        cbResponse.ErrorText = ErrMsgInvalidNumberOfRequestParms;
        return;
      }

      try
      {
        MesaFile mesaFile = (MesaFile)cbRequest.GetRequestParam(0);
        int bytesToRead = MesaUtilsBase.ParseInteger(cbRequest.GetRequestParam(1), 0);

        // The buffer always has the requested length; the returned count says how much of it is
        // filled.
        byte[] data = new byte[bytesToRead];
        MesaObject mesaObject = new MesaObject();
        if (MesaObjectGet(loggedInUser, mesaFile.MesaObjId, ref mesaObject).Length == 0 && mesaObject != null)
        {
          object value;
          string displayName = string.Empty;

          // The stored Filepath item supplies the display path and file name; when it is empty,
          // the object name is used for both.
          if (MesaObjectWorker.GetItem(mesaObject, (int)ObjectField.Filepath, out value, typeof(String)))
            displayName = MesaUtilsBase.ParseString(value);

          if (!String.IsNullOrEmpty(displayName))
          {
            mesaFile.FilePathAndName = displayName;
            mesaFile.FileName = System.IO.Path.GetFileName(displayName);
          }
          else
          {
            mesaFile.FilePathAndName = mesaObject.Name;
            mesaFile.FileName = mesaObject.Name;
          }
        }

        // When the stored file had to be converted from Base64, the database flag is cleared so
        // the conversion is not repeated.
        if (ConvertFileFromBase64(loggedInUser, mesaFile))
        {
          // Update the attachment db object so next time it's fetched, it's not encoded 
          StringBuilder sb = new StringBuilder();
          sb.Append("UPDATE I ");
          sb.Append("SET I.val = 0 ");
          sb.Append("FROM ObjectItemXRef AS I ");
          sb.Append("JOIN Objects AS O ");
          sb.Append("ON I.objectid = O.objectid ");
          sb.Append("WHERE O.type = 17 ");
          sb.Append("AND I.type = 1411 ");
          // The update is limited to the single object that was just read.
          sb.AppendFormat("AND O.objectid = '{0}'", mesaObject.ObjectId.ToString());

          mesaDAL.RunWork(sb.ToString(), 120);
        }

        // FileRead fills the buffer and may change mesaFile through ref; the response returns the
        // buffer, the byte count and the updated MesaFile in that order.
        int bytesRead = FileRead(loggedInUser, ref mesaFile, data, bytesToRead);

        cbResponse.InitRequestParams(3);
        cbResponse.SetRequestParam(0, data);
        cbResponse.SetRequestParam(1, bytesRead);
        cbResponse.SetRequestParam(2, mesaFile);

      }
      catch (Exception ex)
      {
        CustomExceptionHandler.HandleException(ex, true);
      }
    }
    #endregion File Reads and Validation
  }
}
