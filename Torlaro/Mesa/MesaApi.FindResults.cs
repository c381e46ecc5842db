namespace Mesa
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using System.Text.RegularExpressions;
    using AppConfig;
    using CBRequestResponse;
    using Torlaro;
    using RequestResponseParameters = Torlaro.RequestResponseParameters;
    using Domain;
    using FindObject;
    using MesaSystem;
    using MesaUtilities;
    using Models;
    using Auth0;
    using global::MesaApi;
    using static MesaUtilities.MesaUtilsBase;

    public partial class MesaApi : IDataDictionaryModel, IChartModel, IChartPagesModel, IFormulaProcessorModel
    {
        /// <summary>
        /// Get email addresses for the linked items.
        /// </summary>
        /// <param name="linkedItems">The ids of the linked items.</param>
        /// <param name="primaryOnly">Only return primary addresses.</param>
        /// <returns>A list of email addresses.</returns>
        public List<EmailAddress> GetEmailAddresses(List<Guid> linkedItems, bool primaryOnly)
        {
            // Null is returned both when there is nothing to look up and when the request fails,
            // so callers must treat null as "no addresses", not as an empty list.
            List<EmailAddress> emailAddresses = null;

            // A null or empty id list never reaches the request manager.
            if (linkedItems != null && linkedItems.Count > 0)
            {
                try
                {
                    emailAddresses = _requestManager.GetEmailAddresses(linkedItems, primaryOnly);
                }

                catch (Exception ex)
                {
                    var moduleName = $"{nameof(MesaApi)} {nameof(GetEmailAddresses)}";
                    AddinExceptionHandler.HandleException(ex, true, moduleName: moduleName);
                }
            }

            return emailAddresses;
        }

        /// <summary>
        /// Reads a specified number of bytes from the MesaFile
        /// </summary>
        /// <param name="downloadFile">mesa file object to read from</param>
        /// <param name="buffer">byte array that has been pre allocated before the method is called</param>
        /// <param name="bytesToRead">the number of bytes to read.</param>
        /// <returns>Number of bytes actually read (might differ from bytesToRead if you try to read more bytes than are available)</returns>
        public int FileRead(ref MesaFile downloadFile, ref byte[] buffer, int bytesToRead)
        {
            return _requestManager.FileRead(ref downloadFile, ref buffer, bytesToRead);
        }

        /// <summary>
        /// Starts the download of an email attachment.
        /// </summary>
        /// <param name="attachmentToDownload">Existing attachment of email</param>
        /// <param name="nextByteToRead">Next byte to read</param>
        /// <returns>File object</returns>
        public MesaFile EmailAttachmentDownload(EmailAttachmentInfo attachmentToDownload, long nextByteToRead)
        {
            MesaFile downloadFile = null;

            try
            {
                // Null is returned on failure; callers must check before calling FileRead.
                return _requestManager.EmailAttachmentDownload(attachmentToDownload, nextByteToRead);
            }

            catch (Exception ex)
            {
                var moduleName = $"{nameof(MesaApi)} {nameof(EmailAttachmentDownload)}";
                AddinExceptionHandler.HandleException(ex, true, moduleName: moduleName);
            }

            return downloadFile;
        }

        public int GetEmailSizeLimit()
        {
            try
            {
                // The server value is cast to int. On failure the limit reads as 0.
                return (int)_requestManager.GetEmailSizeLimit();
            }

            catch (Exception ex)
            {
                var moduleName = $"{nameof(MesaApi)} {nameof(GetEmailSizeLimit)}";
                AddinExceptionHandler.HandleException(ex, true, moduleName: moduleName);
            }

            return 0;
        }

        public bool IsAuthorized(Guid objectId, params SecurityRights[] rights)
        {
            // Object type 0 is sent when the caller does not specify one.
            return IsAuthorized(objectId, 0, rights);
        }

        public bool IsAuthorized(Guid objectId, int objectType, params SecurityRights[] rights)
        {
            try
            {
                // Admins get true before the rights are looked at, so even a null or allow-less
                // rights list passes for an admin.
                if (IsUserAdmin())
                    return true;

                if (rights == null)
                    return false;

                // mimic the way sqlsec and the calling code use the flags
                // this would actually work if using an enum for flags, but since it's an int we can get into trouble
                // for example allow read + allow write + allow delete + allow objectadmin == 85
                // we were passed in some combination like 1+4, 2+4+8, 1+4+16, etc
                // we need to reverify that they wanted allow rights
                // and AND all passed rights with allow rights only (we can get to)
                // and then tell sqlsec we want to check all of whatever we have left

                int allowRights = 0;
                // Each passed value is reduced to its allow bits only, and the results are OR-ed
                // together. A value that mixes an allow bit with other bits contributes just its
                // allow bit, and the other bits are dropped before the server check.
                for (int i = 0; i < rights.Length; i++)
                {
                    SecurityRights uRights = rights[i];
                    if (EnumHasSetting((int)uRights, SecurityRights.Allow))
                        allowRights |= (int)SecurityRights.Allow;
                    if (EnumHasSetting((int)uRights, SecurityRights.AllowInherited))
                        allowRights |= (int)SecurityRights.AllowInherited;
                    if (EnumHasSetting((int)uRights, SecurityRights.AllowExplicit))
                        allowRights |= (int)SecurityRights.AllowExplicit;
                    if (EnumHasSetting((int)uRights, SecurityRights.AllowObjectAdmin))
                        allowRights |= (int)SecurityRights.AllowObjectAdmin;
                }
                // This is thrown only when none of the passed values carries any allow bit. It is
                // caught below, so the caller sees false, not the exception.
                if (allowRights == 0)
                    throw new ArgumentException("Invalid security rights passed.  This method can only check for ALLOW rights.", "rights");

                // The server is asked to check every allow bit collected, as one combined mask.
                return _requestManager.IsAuthorized(objectId, objectType, allowRights);
            }
            catch (Exception ex)
            {
                var moduleName = $"{nameof(MesaApi)} {nameof(IsAuthorized)}";
                AddinExceptionHandler.HandleException(ex, true, moduleName: moduleName);
            }

            return false;
        }
        
        /// <summary>
        /// Filters the audit log and returns the id of the result set.
        /// </summary>
        /// <param name="objectid"></param>
        /// <param name="userId"></param>
        /// <param name="objectType"></param>
        /// <param name="minDate"></param>
        /// <param name="maxDate"></param>
        /// <param name="sortCriteria"></param>
        /// <param name="totalRowCount"></param>
        /// <returns></returns>
        public Guid AuditLogFilterLog(Guid objectid, Guid userId, int objectType, DateTime minDate, DateTime maxDate, List<AuditLogSortCriteria> sortCriteria, out int totalRowCount)
        {
            totalRowCount = 0;

            try
            {
                var response = (CBResponse) null;
                var request  = this.BuildRequest(RequestResponseParameters.RequestType.ui_i,
                                                 RequestResponseParameters.RequestMethodId.CONST_AUDITINFORMATION_GET_FILTER_LOG,
                                                 (int) RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.InputParmCount);

                // Only real dates are converted to UTC. SqlMinimumDate-or-earlier and
                // DateTime.MaxValue act as open-range markers and must reach the server unchanged.
                if (minDate > SqlMinimumDate && minDate != DateTime.MaxValue)
                    minDate = minDate.ToUniversalTime();
                if (maxDate > SqlMinimumDate && maxDate != DateTime.MaxValue)
                    maxDate = maxDate.ToUniversalTime();


                // The audited object id is sent only by this method. The deleted-log variant
                // leaves that parameter unset.
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_idth_AuditedById,   objectid);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_idth_UserId,        userId);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_int_AuditedByType,  objectType);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_date_MinDate,       minDate);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_date_MaxDate,       maxDate);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_tab_SortCriteria,   sortCriteria);

                // Two response values are expected: the result set id and the total row count.
                if (Request(request, 2 /*2=>return 2 parms - objectid, totalrowcount*/,
                             out response))
                {
                    // A missing row count comes back as -1, not 0.
                    totalRowCount = response.GetRequestParamInt(RequestResponseParameters.ResponseParms_Run_AuditLogFilterLog.ResultsRowCount, -1);
                    return response.GetRequestParamGuid(RequestResponseParameters.ResponseParms_Run_AuditLogFilterLog.ResultsSetId);
                }
            }

            catch (Exception ex)
            {
                var moduleName = $"{nameof(MesaApi)} {nameof(AuditLogFilterLog)}";
                AddinExceptionHandler.HandleException(ex, true, moduleName: moduleName);
            }

            // Guid.Empty signals failure. The page readers reject it, so check for it before
            // paging.
            return Guid.Empty;
        }

        /// <summary>
        /// Performs the operations of AuditLogFilterLog but on the deleted log.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="objectType"></param>
        /// <param name="minDate"></param>
        /// <param name="maxDate"></param>
        /// <param name="sortCriteria"></param>
        /// <param name="totalRowCount"></param>
        /// <returns></returns>
        public Guid AuditLogFilterDeleteLog(Guid userId, int objectType, DateTime minDate, DateTime maxDate, List<AuditLogSortCriteria> sortCriteria, out int totalRowCount)
        {
            totalRowCount = 0;

            try
            {
                var response = (CBResponse)null;
                var request = this.BuildRequest(RequestResponseParameters.RequestType.ui_i,
                                                 RequestResponseParameters.RequestMethodId.CONST_AUDITINFORMATION_GET_DELETE_LOG,
                                                 (int)RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.InputParmCount);

                // The same open-range markers are left untouched here as in AuditLogFilterLog.
                if (minDate > SqlMinimumDate && minDate != DateTime.MaxValue)
                    minDate = minDate.ToUniversalTime();
                if (maxDate > SqlMinimumDate && maxDate != DateTime.MaxValue)
                    maxDate = maxDate.ToUniversalTime();

                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_idth_UserId,        userId);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_int_AuditedByType,  objectType);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_date_MinDate,       minDate);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_date_MaxDate,       maxDate);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Run_AuditLogFilterLog.p_tab_SortCriteria,   sortCriteria);

                if (Request(request, 2 /*2=>return 2 parms - objectid, totalrowcount*/, out response))
                {
                    totalRowCount = response.GetRequestParamInt(RequestResponseParameters.ResponseParms_Run_AuditLogFilterLog.ResultsRowCount, -1);
                    return response.GetRequestParamGuid(RequestResponseParameters.ResponseParms_Run_AuditLogFilterLog.ResultsSetId);
                }
            }

            catch (Exception ex)
            {
                var moduleName = $"{nameof(MesaApi)} {nameof(AuditLogFilterDeleteLog)}";
                AddinExceptionHandler.HandleException(ex, true, moduleName: moduleName);
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Gets a page of a filtered audit log result set.
        /// </summary>
        /// <param name="resultSetId"></param>
        /// <param name="minRow"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataTable AuditLogGetLogPage(Guid resultSetId, int minRow, int pageSize)
        {
            // This check sits outside the try, so the exception reaches the caller instead of
            // being logged and turned into null.
            if (resultSetId == Guid.Empty)
                throw new ArgumentOutOfRangeException("resultSetId", "Invalid audit log result set ID provided.");

            try
            {
                var response = (CBResponse)null;
                var request  = this.BuildRequest(RequestResponseParameters.RequestType.XML_u_Q,
                                                 RequestResponseParameters.RequestMethodId.CONST_AUDITINFORMATION_GET_LOG_PAGE,
                                                 (int)RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.InputParmCount);

                request.SetRequestParam(RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.p_idth_ResultSetID,  resultSetId);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.p_int_MinRow,        minRow);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.p_int_PageSize,      pageSize);

                // Null is returned when the request reports failure as well as when it throws.
                if (Request(request, 1, out response))
                    return response.GetRequestParam<DataTable>(RequestResponseParameters.ResponseParms_Get_AuditLogGetLogPage.ResultsDataTable);
            }

            catch (Exception ex)
            {
                var moduleName = $"{nameof(MesaApi)} {nameof(AuditLogGetLogPage)}";
                AddinExceptionHandler.HandleException(ex, true, moduleName: moduleName);
            }

            return null;
        }

        /// <summary>
        /// This is the same as AuditLogGetLogPage except it gets the audit log page for
        /// deleted history.
        /// </summary>
        /// <param name="resultSetId"></param>
        /// <param name="minRow"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataTable AuditLogGetDeleteLogPage(Guid resultSetId, int minRow, int pageSize)
        {
            // This check also sits outside the try and reaches the caller directly.
            if (resultSetId == Guid.Empty)
                throw new ArgumentOutOfRangeException("resultSetId", "Invalid audit log result set ID provided.");

            try
            {
                var response = (CBResponse)null;
                var request = this.BuildRequest(RequestResponseParameters.RequestType.XML_u_Q,
                                                 RequestResponseParameters.RequestMethodId.CONST_AUDITINFORMATION_GET_DEL_PAGE,
                                                 (int)RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.InputParmCount);

                request.SetRequestParam(RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.p_idth_ResultSetID,  resultSetId);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.p_int_MinRow,        minRow);
                request.SetRequestParam(RequestResponseParameters.RequestParams_Get_AuditLogGetLogPage.p_int_PageSize,      pageSize);

                if (Request(request, 1, out response))
                    return response.GetRequestParam<DataTable>(RequestResponseParameters.ResponseParms_Get_AuditLogGetLogPage.ResultsDataTable);
            }

            catch (Exception ex)
            {
                var moduleName = $"{nameof(MesaApi)} {nameof(AuditLogGetDeleteLogPage)}";
                AddinExceptionHandler.HandleException(ex, true, moduleName: moduleName);
            }

            return null;
        }

        /// <summary>
        /// Process clears the userauditinformationlog after the date
        /// </summary>
        /// <param name="maxDate"></param>
        public void AuditLogClearLog(DateTime maxDate)
        {
            try
            {
                // maxDate is passed as given, without the UTC conversion the filter methods apply.
                _requestManager.AuditLogClearLog(maxDate);
            }
            catch (Exception ex)
            {
                var moduleName = $"{nameof(MesaApi)} {nameof(AuditLogClearLog)}";
                AddinExceptionHandler.HandleException(ex, true, moduleName: moduleName);
            }
        }

        /// <summary>
        /// Prepares the attachment upload and assigns the returned id to the attachment item
        /// </summary>
        /// <param name="objectId"></param>
        public void PrepareForFileUpload(ref Guid objectId)
        {
            try
            {
                // The ref id is overwritten with the server's id. If the call fails, the caller's
                // original value is left in place.
                objectId = _requestManager.PrepareForAttachmentUpload(objectId);
            }

            catch (Exception ex)
            {
                var moduleName = $"{nameof(MesaApi)} {nameof(PrepareForFileUpload)}";
                AddinExceptionHandler.HandleException(ex, true, moduleName: moduleName);
            }
        }

        /// <summary>
        /// Uploads the contents of the passed in file.
        /// </summary>
        /// <param name="uploadFile">The file to be uploaded.</param>
        /// <param name="fileType">Upload file type</param>
        /// <returns>The passed-in object id/GUID.</returns>
        public Guid UploadFile(MesaFile uploadFile, UploadFileType fileType)
        {
            int     iBytesRead = 0;
            string  errorMsg   = string.Empty;

            // Upload resumes from NextByte rather than from the start. With FileSize 250000 and
            // NextByte 100000, 150000 bytes remain.
            uploadFile.BytesRemaining = uploadFile.FileSize - uploadFile.NextByte;


            // A file that is already fully sent, or empty, opens no stream and returns the id
            // unchanged.
            if (uploadFile.BytesRemaining > 0)
            {
                using (System.IO.FileStream fsOpenFile = System.IO.File.OpenRead(uploadFile.FilePathAndName))
                {
                    if (fsOpenFile == null)
                        throw new Exception(string.Format("Could not read file:{0}{1}", Environment.NewLine, uploadFile.FilePathAndName));

                    // The stream is moved to the resume point so that bytes already sent are not
                    // read again.
                    fsOpenFile.Position = uploadFile.NextByte;            // continue from the next byte to upload

                    // Chunks are at most 100000 bytes. A 250000-byte file goes up as 100000,
                    // 100000 and 50000.
                    Byte[] bytes = new Byte[100000];                // create an io buffer of 100 KB

                    while (uploadFile.BytesRemaining > 0)
                    {
                        // The buffer is replaced with one of exactly the remaining length.
                        // FileContents_Bytes is sent whole, so an oversized buffer would send
                        // stale bytes from the previous chunk.
                        if (uploadFile.BytesRemaining < 100000)     // last chunk is < 100K - only grab what exists
                        {
                            bytes = new Byte[(int)uploadFile.BytesRemaining];
                        }

                        // Read block of bytes from stream into the byte array
                        iBytesRead = fsOpenFile.Read(bytes, 0, bytes.Length);

                        // The count actually read is recorded alongside the buffer, because Read
                        // may return fewer bytes than the buffer holds.
                        uploadFile.numberofUncompressedBytes = iBytesRead;
                        uploadFile.FileContents_Bytes = bytes;
                        // NextByte is advanced before the chunk is sent, so it already points past
                        // this chunk when the request runs.
                        uploadFile.NextByte += iBytesRead;

                        // A chunk failure comes back as a message and is rethrown here. It is not
                        // caught in this method, so the caller receives it and the remaining
                        // chunks are not sent.
                        errorMsg = MesaUploadMakeRequest(uploadFile, fileType);

                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            throw new Exception(errorMsg);
                        }

                        // BytesRemaining only shrinks after the chunk was accepted. It is the
                        // loop's exit condition.
                        uploadFile.BytesRemaining = uploadFile.BytesRemaining - iBytesRead;
                    }
                }
            }

            // The id is the one already on the file object, normally assigned earlier by
            // PrepareForFileUpload.
            return uploadFile.MesaObjId;
        }

        public string MesaUploadMakeRequest(MesaFile mesaFile, UploadFileType typeOfImport)
        {
            // A null file is reported as a message rather than an exception, keeping the
            // string-result contract.
            if (mesaFile == null)
                return "Invalid file management object.  Nothing done.";

            string  errorResponse = string.Empty;

            try
            {
                _requestManager.UploadAttachmentBytes(mesaFile, typeOfImport);
            }

            catch (Exception ex)
            {
                var moduleName = $"{nameof(MesaApi)} {nameof(MesaUploadMakeRequest)}";
                // Unlike most methods here, the handler is called without the extra true flag. The
                // message is returned so UploadFile can decide to stop.
                AddinExceptionHandler.HandleException(ex, moduleName: moduleName);
                errorResponse = ex.Message;
            }

            return errorResponse;
        }

        /// <summary>
        /// Sets a field value on the specified objects.
        /// </summary>
        /// <param name="objectIds">ids of the objects</param>
        /// <param name="objectType">object type</param>
        /// <param name="parentFieldType">parent field type</param>
        /// <param name="itemType">item type</param>
        /// <param name="value">value to set</param>
        public void SetFieldValues(string objectIds, int objectType, int parentFieldType, int itemType, object value)
        {
            try
            {
                _requestManager.SetFieldValues(objectIds, objectType, parentFieldType, itemType, value);
            }
            catch (Exception ex)
            {
                var moduleName = $"{nameof(MesaApi)} {nameof(SetFieldValues)}";
                AddinExceptionHandler.HandleException(ex, true, moduleName: moduleName);
            }
        }

        /// <summary>
        /// Returns default or user customized Data View. 
        /// </summary>
        /// <param name="objecttype">[in]   object type like 1101, 1200, ...</param>
        /// <param name="dsDataView">[out]  the returned list of fields</param>
        /// <param name="isDefault">[out]   flag specifying if the data view is default or user customized</param>
        /// <returns>error message or String.Empty</returns>
        public string DataViewGet(int objecttype, ref DataSet dsDataView, ref bool isDefault)
        {
            string errorResponse = string.Empty;

            try
            {
                _requestManager.Get_DataView( objecttype, ref dsDataView, ref isDefault);
            }

            catch (Exception ex)
            {
                var moduleName = $"{ nameof(MesaApi)} { nameof(DataViewGet)}";
                AddinExceptionHandler.HandleException(ex, moduleName: moduleName);
                errorResponse = ex.Message;
            }

            return errorResponse;
        }

        /// <summary>
        /// Clears current user's Data View for a particular object type -> the new data view will be
        /// the default one. 
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public string DataViewClear(int objectType)
        {
            int outInt       = (int)   -1;
            Guid outGuid     = (Guid)  Guid.Empty;
            DateTime outDate = (DateTime)   DateTime.MinValue;
            string outString = (string)     string.Empty;
            var dataSet      = new DataSet();

            // Clear needs only the object type. The remaining arguments get the same placeholder
            // values used by the other wrappers: -1, Guid.Empty, SQLDateMinValue (the earliest
            // date SQL Server takes) and empty strings.
            return DataViewOperation(   DataViewOperationType.Clear, // operation,
                                        objectType,                  // argint1 (COH_NODETYPE)
                                        -1,                          // argint2
                                        Guid.Empty,                  // argguid1
                                        Guid.Empty,                  // argguid2
                                        MesaUtils.SQLDateMinValue,   // argdate1
                                        MesaUtils.SQLDateMinValue,   // argdate2
                                        string.Empty,                // argvarchar1
                                        string.Empty,                // argvarchar2
                                        ref dataSet,
                                        ref outInt,
                                        ref outGuid,
                                        ref outDate,
                                        ref outString);
        }


        /// <summary>
        /// Find property to use in AutoComplete listbox.
        /// </summary>
        /// <param name="args">args for FIND request</param>
        /// <param name="filter">search filter</param>
        /// <param name="pageSize">[in] N for page with N lines</param>
        /// <param name="searchid">[out] a guid representing resultset from MESA side</param>
        /// <param name="totalPages">[out] count of results</param>
        /// <returns>FIND property</returns>
        public string Find(string args, string filter, int pageSize, ref Guid searchid, ref int totalPages)
        {
            string errorResponse = string.Empty;

            try
            {
                // A non-empty result here fills searchid and totalPages from the server response.
                // totalPages receives the result count.
                CBChartFindResultsResponse findFindResultsResponse = _requestManager.RunStoredQueryForOutlook(args, filter);

                searchid = findFindResultsResponse.resultSetId;
                totalPages = findFindResultsResponse.resultsCount;
            }

            catch (Exception ex)
            {
                var moduleName = $"{ nameof(MesaApi)} { nameof(Find)}";
                AddinExceptionHandler.HandleException(ex, moduleName: moduleName);
                errorResponse = ex.Message;
            }

            return errorResponse;
        }

        /// <summary>
        /// Runs the find operation: for AutoComplete, gets the autocomplete results for the object type in
        /// argint1 and the hint in argvarchar1; the others fill the outputs from cb_Find_Operation.
        /// </summary>
        /// <param name="operation">operation described in the enum</param>
        /// <param name="argint1">integer input value</param>
        /// <param name="argint2">integer input value</param>
        /// <param name="argguid1">guid input value</param>
        /// <param name="argguid2">guid input value</param>
        /// <param name="argdate1">date input value</param>
        /// <param name="argdate2">date input value</param>
        /// <param name="argvarchar1">string input value</param>
        /// <param name="argvarchar2">string input value</param>
        /// <param name="dsResults">output dataset</param>
        /// <param name="outint">output integer</param>
        /// <param name="outguid">output guid</param>
        /// <param name="outdatetime">output datetime</param>
        /// <param name="outvarchar">output string</param>
        public string FindOperation(int operation,
                                    int argint1, int argint2,
                                    Guid argguid1, Guid argguid2,
                                    DateTime argdate1, DateTime argdate2,
                                    string argvarchar1, string argvarchar2,
                                    ref DataSet dsResults,
                                    ref int outint, ref Guid outguid, ref DateTime outdatetime,
                                    ref string outvarchar)
        {
            string errorResponse = string.Empty;

            try
            {
                if (operation == RequestResponseParameters.ClientFindOperationTypes.AutoComplete)
                {
                    // Any % is stripped, including the trailing one added by
                    // LookupGetAutoCompleteSugestions. Only the object type and the hint text are
                    // forwarded.
                    dsResults = _requestManager.Get_AutoCompleteOutlook(argint1, argvarchar1.Replace("%", "") );
                }
                else
                {
                    // The other operations go to cb_Find_Operation, whose request and response
                    // slots are laid out as DataViewOperation's.
                    RunOperationRequest(RequestResponseParameters.RequestMethodId.FindOperation, operation,
                                        argint1, argint2, argguid1, argguid2, argdate1, argdate2, argvarchar1, argvarchar2,
                                        ref dsResults, ref outint, ref outguid, ref outdatetime, ref outvarchar);
                }
            }

            catch (Exception ex)
            {
                var moduleName = $"{ nameof(MesaApi)} { nameof(FindOperation)}";
                AddinExceptionHandler.HandleException(ex, moduleName: moduleName);
                errorResponse = ex.Message;
            }

            return errorResponse;
        }

        /// <summary>
        /// This method is almost the same as above
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="argint1"></param>
        /// <param name="argint2"></param>
        /// <param name="argguid1"></param>
        /// <param name="argguid2"></param>
        /// <param name="argdate1"></param>
        /// <param name="argdate2"></param>
        /// <param name="argvarchar1"></param>
        /// <param name="argvarchar2"></param>
        /// <param name="dsResults"></param>
        /// <param name="outint"></param>
        /// <param name="outguid"></param>
        /// <param name="outdatetime"></param>
        /// <param name="outvarchar"></param>
        /// <returns></returns>
        public string QuickViewOperation(int operation,
                                         int argint1,
                                         int argint2,
                                         Guid argguid1,
                                         Guid argguid2,
                                         DateTime argdate1,
                                         DateTime argdate2,
                                         string argvarchar1,
                                         string argvarchar2,
                                         ref DataSet dsResults,
                                         ref int outint,
                                         ref Guid outguid,
                                         ref DateTime outdatetime,
                                         ref string outvarchar)
        {
            string errorResponse = string.Empty;

            try
            {
                // The ref outputs are filled by the request manager. dsResults is replaced even
                // when the operation returns no data.
                dsResults = _requestManager.QuickViewOperation(operation, argint1, argint2, argguid1, argguid2,
                                                               argdate1, argdate2, argvarchar1, argvarchar2,
                                                               ref outint, ref outguid, ref outdatetime, ref outvarchar);
            }

            catch (Exception ex)
            {
                var moduleName = $"{nameof(MesaApi)} {nameof(QuickViewOperation)}";
                AddinExceptionHandler.HandleException(ex, moduleName: moduleName);
                errorResponse = ex.Message;
            }

            return errorResponse;
        }

        /// <summary>
        /// This method is almost the same as above.
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="argint1"></param>
        /// <param name="argint2"></param>
        /// <param name="argguid1"></param>
        /// <param name="argguid2"></param>
        /// <param name="argdate1"></param>
        /// <param name="argdate2"></param>
        /// <param name="argvarchar1"></param>
        /// <param name="argvarchar2"></param>
        /// <param name="dsResults"></param>
        /// <param name="outint"></param>
        /// <param name="outguid"></param>
        /// <param name="outdatetime"></param>
        /// <param name="outvarchar"></param>
        /// <returns></returns>
        public string DataViewOperation(int operation,
                                        int argint1, int argint2,
                                        Guid argguid1, Guid argguid2,
                                        DateTime argdate1, DateTime argdate2,
                                        string argvarchar1, string argvarchar2,
                                        ref DataSet dsResults,
                                        ref int outint, ref Guid outguid, ref DateTime outdatetime,
                                        ref string outvarchar)
        {
            string errorResponse = string.Empty;

            try
            {
                RunOperationRequest(RequestResponseParameters.RequestMethodId.CONST_OUTLOOK_DATAVIEW_OPERATIONS, operation,
                                    argint1, argint2, argguid1, argguid2, argdate1, argdate2, argvarchar1, argvarchar2,
                                    ref dsResults, ref outint, ref outguid, ref outdatetime, ref outvarchar);
            }

            catch (Exception ex)
            {
                var moduleName = $"{ nameof(MesaApi)} { nameof(DataViewOperation)}";
                AddinExceptionHandler.HandleException(ex, moduleName: moduleName);
                errorResponse = ex.Message;
            }

            return errorResponse;
        }

        /// <summary>
        /// Sends an operation request with DataViewOperation's slots to the handler of methodId and
        /// reads its five outputs; an error from the request is thrown to the caller.
        /// </summary>
        private void RunOperationRequest(RequestResponseParameters.RequestMethodId methodId, int operation,
                                         int argint1, int argint2,
                                         Guid argguid1, Guid argguid2,
                                         DateTime argdate1, DateTime argdate2,
                                         string argvarchar1, string argvarchar2,
                                         ref DataSet dsResults,
                                         ref int outint, ref Guid outguid, ref DateTime outdatetime,
                                         ref string outvarchar)
        {
            CBRequest request = null;
            CBResponse response = null;
            // The operation and the eight arguments are written below into their numbered
            // slots.
            BuildRequest(ref request, RequestResponseParameters.RequestType.XML_u_Q,
                                        methodId,
                                        13);

            request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Operations.Operation, (int)operation);
            request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Operations.ArgInt1, argint1);
            request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Operations.ArgInt2, argint2);
            request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Operations.ArgGuid1, argguid1);
            request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Operations.ArgGuid2, argguid2);
            request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Operations.ArgDate1, argdate1);
            request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Operations.ArgDate2, argdate2);
            request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Operations.ArgVarchar1, argvarchar1);
            request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Operations.ArgVarchar2, argvarchar2);

            // Five response values are expected: the dataset, then one each for int, guid,
            // date and string.
            if (Request(request, 5, out response))
            {
                dsResults    = response.GetRequestParam((int)RequestResponseParameters.ResponseParms_Run_Outlook_DataView_Operations.DS_Result)     as DataSet;
                // A missing or unparsable int comes back as -1. This matches the -1
                // placeholder the callers start with.
                outint       = ParseInteger( response.GetRequestParam((int)RequestResponseParameters.ResponseParms_Run_Outlook_DataView_Operations.OutInt), -1);
                outguid      = ParseGuid(    response.GetRequestParam((int)RequestResponseParameters.ResponseParms_Run_Outlook_DataView_Operations.OutGuid) );
                outdatetime  = ParseDate(    response.GetRequestParam((int)RequestResponseParameters.ResponseParms_Run_Outlook_DataView_Operations.OutDate) );
                outvarchar   = ParseString(  response.GetRequestParam((int)RequestResponseParameters.ResponseParms_Run_Outlook_DataView_Operations.OutVarchar), false);
            }
        }

        /// <summary>
        /// Gets a page of find results
        /// </summary>
        /// <param name="searchid">[in] a guid representing resultset from MESA side</param>
        /// <param name="nPageSize">[in] number of records per page</param>
        /// <param name="nPageNbr">[in] page number</param>
        /// <param name="dsPage">[out] page of records</param>
        /// <returns>FindGetPage property</returns>
        public string FindGetPage(Guid searchid, int nPageSize, int nPageNbr, ref DataSet dsPage)
        {
            string errorResponse = string.Empty;

            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request, RequestResponseParameters.RequestType.XML_u_Q,
                                            RequestResponseParameters.RequestMethodId.CONST_TIMELOG_FIND_GET_PAGE,
                                            (int)RequestResponseParameters.RequestParams_TimeLogAutoComplete_GetPage.InputParmCount);

                // The caller always gets a non-null DataSet back, even if the request fails. A
                // successful reply replaces it.
                if (dsPage == null)
                    dsPage = new DataSet();

                request.SetRequestParam((int)RequestResponseParameters.RequestParams_TimeLogAutoComplete_GetPage.ResultSetIdCursorId, searchid);
                // The page size goes in the "Nth record" slot and the page number in the
                // paging-count slot. Swapping them would return the wrong page.
                request.SetRequestParam((int)RequestResponseParameters.RequestParams_TimeLogAutoComplete_GetPage.GotoStartOfPageNthRecordCount, nPageSize);
                request.SetRequestParam((int)RequestResponseParameters.RequestParams_TimeLogAutoComplete_GetPage.GetStartOfPageNumberPagingCount, nPageNbr);

                if (Request(request, 1, out response))
                {
                    dsPage = response.GetRequestParam((int)RequestResponseParameters.ResponseParms_TimeLogAutoComplete_GetPage.MatchingRecordPage) as DataSet;
                }
            }

            catch (Exception ex)
            {
                var moduleName = $"{ nameof(MesaApi)} { nameof(FindGetPage)}";
                AddinExceptionHandler.HandleException(ex, moduleName: moduleName);
                errorResponse = ex.Message;
            }

            return errorResponse;
        }

        /// <summary>
        /// Library search - Auto Complete Results list on keystroke - This is called from within the client to
        /// duplicate the functionality within the C# Apps
        /// </summary>
        /// <param name="objectType">objecttype to filter result by</param>
        /// <param name="hint">String to load latest find results by (shows only relevant)</param>
        /// <returns>Dataset of Autocomplete suggestions</returns>
        public DataSet LookupGetAutoCompleteSugestions(int objectType, string hint)
        {
            int outInt                 = -1;
            Guid outGuid               = Guid.Empty;
            DateTime outDate           = DateTime.MinValue;
            string outString           = string.Empty;
            DataSet findAutoCompleteDs = null;

            FindOperation(  RequestResponseParameters.ClientFindOperationTypes.AutoComplete, // operation,
                            objectType,         // argint1
                            -1,                 // argint2
                            Guid.Empty,         // argguid1
                            Guid.Empty,         // argguid2
                            MesaUtils.SQLDateMinValue,  // argdate1
                            MesaUtils.SQLDateMinValue,  // argdate2
                            hint + "%",         // argvarchar1
                            string.Empty,       // argvarchar2
                            ref findAutoCompleteDs,        // dsResults
                            ref outInt,         // outint
                            ref outGuid,        // outguid
                            ref outDate,        // outdatetime
                            ref outString);     // vartchar

            return findAutoCompleteDs;
        }

        /// <summary>
        /// Scroll hint retrieved by scrolling through page by page on keyboard
        /// </summary>
        /// <param name="objectType">the object that user is searching on - used to filter by</param>
        /// <param name="searchID">id of last find results</param>
        /// <param name="rowNbr">row that we are on in search</param>
        /// <returns>Returns the value of the cell in view by rownbr and objecttype</returns>
        public string LookupGetScrollHint(int objectType, Guid searchID, int rowNbr)
        {
            int outInt                 = -1;
            Guid outGuid               = Guid.Empty;
            DateTime outDate           = DateTime.MinValue;
            string outString           = string.Empty;
            DataSet findAutoCompleteDs = null;

            FindOperation(  RequestResponseParameters.ClientFindOperationTypes.AutoCompleteScrollHint,  // operation,
                            rowNbr,             // argint1
                            objectType,         // argint2
                            searchID,           // argguid1
                            Guid.Empty,         // argguid2
                            MesaUtils.SQLDateMinValue,  // argdate1
                            MesaUtils.SQLDateMinValue,  // argdate2
                            string.Empty,       // argvarchar1
                            string.Empty,       // argvarchar2
                            ref findAutoCompleteDs,        // dsResults
                            ref outInt,         // outint
                            ref outGuid,        // outguid
                            ref outDate,        // outdatetime
                            ref outString);     // vartchar

            // The hint is returned as the string output, so an empty string means nothing was
            // returned.
            return outString;
        }

        /// <summary>
        /// count of Library Search results from the last search by id
        /// </summary>
        /// <param name="findResultsID">the id of the previous search</param>
        /// <returns>the count found in the last search</returns>
        public int FindResultsGetCount(Guid findResultsID)
        {
            int outInt                 = -1;
            Guid outGuid               = Guid.Empty;
            DateTime outDate           = DateTime.MinValue;
            string outString           = string.Empty;
            DataSet findAutoCompleteDs = null;

            FindOperation(  RequestResponseParameters.ClientFindOperationTypes.AutoCompleteResultsCount,  // operation,
                            0,                  // argint1
                            0,                  // argint2
                            findResultsID,      // argguid1
                            Guid.Empty,         // argguid2
                            MesaUtils.SQLDateMinValue,  // argdate1
                            MesaUtils.SQLDateMinValue,  // argdate2
                            string.Empty,       // argvarchar1
                            string.Empty,       // argvarchar2
                            ref findAutoCompleteDs,        // dsResults
                            ref outInt,         // outint
                            ref outGuid,        // outguid
                            ref outDate,        // outdatetime
                            ref outString);     // vartchar

            // The count comes back through the int output, which starts at -1.
            return outInt;
        }

        /// <summary>
        /// Clones the find results with the given id for the current user
        /// </summary>
        /// <param name="resultsID">the id of the previous search</param>
        public Guid FindResultsClone(Guid resultsID)
        {
            Guid outGuid = Guid.Empty;
            int outInt = -1;
            DateTime outDate = DateTime.MinValue;
            string outString = string.Empty;
            DataSet findAutoCompleteDs = null;

            FindOperation(RequestResponseParameters.ClientFindOperationTypes.AutoCompleteResultsClone,  // operation,
                          0,                                                       // argint1
                          0,                                                       // argint2
                          resultsID,                                               // argguid1
                          OutlookRequestManager.Instance.UserData.UserId,          // argguid2
                          DateTime.MinValue,                                       // argdate1
                          DateTime.MinValue,                                       // argdate2
                          string.Empty,                                            // argvarchar1
                          string.Empty,                                            // argvarchar2
                          ref findAutoCompleteDs,                                  // dsResults
                          ref outInt,                                              // outint
                          ref outGuid,                                             // outguid
                          ref outDate,                                             // outdatetime
                          ref outString);                                          // vartchar

            return outGuid;
        }

        /// <summary>
        /// Drops the current user's find results
        /// </summary>
        public string DropUserResults()
        {
            // An empty string is returned both on success and when skipped because no one is
            // logged in.
            string errorResponse = string.Empty;

            // We won't do the following housekeeping unless we are logged in
            if (!this.LoggedIn)
                return errorResponse;


            try
            {
                CBRequest request = null;
                CBResponse response = null;
                // This request takes no input; the server acts on the current user's results.
                BuildRequest(   ref request, 
                                RequestResponseParameters.RequestType.ui_d,
                                RequestResponseParameters.RequestMethodId.CONST_TIMELOG_FIND_DELETE_USER_RESULTS, 0);    // 0 = no input parms

                Request(request, out response );
            }

            catch (Exception ex)
            {
                var moduleName = $"{ nameof(MesaApi)} { nameof(DropUserResults)}";
                AddinExceptionHandler.HandleException(ex, moduleName: moduleName);
                errorResponse = ex.Message;
            }

            return errorResponse;
        }

        /// <summary>
        /// Deletes search results with provided ID
        /// </summary>
        /// <param name="searchid">the searchid</param>
        /// <returns>FindClearResults property</returns>
        public string FindClearResults(Guid searchid)
        {
            return string.Empty;
        }

        /// <summary>
        /// Get the current user's quick view fields (or if no user fields are present then
        /// return the default quick field collection) for the specified object type. This does
        /// not get the total list of fields for the object type, but merely the ones that
        /// the user has designated as being their quick view/data view fields.
        /// </summary>
        /// <param name="objecttype">Type of the objects whose fields will be returned.</param>
        /// <param name="fields">The list of user fields.</param>
        /// <returns>Error messages received (empty string if success)</returns>
        public string DataViewGetQuickFields(int objecttype, ref List<Field> fields)
        {
            string errorResponse = string.Empty;
            // Created before the request so each returned field can be matched to its full
            // definition.
            FindObject findObject = new FindObject(objecttype, this);

            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request,
                             RequestResponseParameters.RequestType.XML_u_Q,
                             RequestResponseParameters.RequestMethodId.CONST_OUTLOOK_DATAVIEW_GET_QUICKVIEW_FIELDS, 1);
                request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Get_QuickView_Fields.Outlook_DataView_Get_QuickView_Fields_Objecttype, objecttype);

                if (Request(request, 1, out response))
                {
                    DataSet _data_fields = new DataSet();
                    _data_fields = response.GetRequestParam((int)RequestResponseParameters.ResponseParms_Run_Outlook_DataView_Get_QuickView_Fields.ResultsFieldsDataSet) as DataSet;
                    // Any table count other than one ends the method with success and leaves
                    // fields unchanged.
                    if (_data_fields.Tables.Count != 1) // should return one table
                        return string.Empty;

                    foreach (DataRow _row_data_fields in _data_fields.Tables[0].Rows)
                    {
                        Field _field = new Field(_row_data_fields);
                        // When FindObject knows the field's full id, its full definition replaces
                        // the partial row. Otherwise the row-built field is kept.
                        Field _field_full = findObject.SearchByFullFieldID(_field.FullFieldId);
                        if (_field_full != null)
                            _field = _field_full;
                        // Fields are appended, so entries already in the caller's list are kept
                        // ahead of the new ones.
                        fields.Add(_field);
                    }
                }
            }

            catch (Exception ex)
            {
                var moduleName = $"{ nameof(MesaApi)} { nameof(DataViewGetQuickFields)}";
                AddinExceptionHandler.HandleException(ex, moduleName: moduleName);
                errorResponse = ex.Message;
            }

            return errorResponse;
        }

        /// <summary>
        /// Get all the possible fields that are contained in the specified object type.
        /// This list is used to populate the Data View/Quick View fields list.
        /// </summary>
        /// <param name="objecttype">Type of the objects whose fields will be returned.</param>
        /// <param name="nodeobjecttype">Type of the node objects in the tree.</param>
        /// <param name="treechain">Comma-delmited list of objecttype and associated id's in the tree.</param> 
        /// <param name="fields">List of fields which belongs to the specified object type.</param>
        /// <returns>Error messages received (empty string if success)</returns>
        public string DataViewGetObjectFields(int objecttype, int nodeobjecttype, string treechain, ref List<Field> fields)
        {
            string errorResponse = string.Empty;

            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request,
                             RequestResponseParameters.RequestType.XML_u_Q,
                             RequestResponseParameters.RequestMethodId.CONST_OUTLOOK_DATAVIEW_GET_FIELDS, 3);
                request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Get_Fields.Outlook_DataView_Get_Fields_ObjectType, objecttype);
                request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Get_Fields.Outlook_DataView_Get_Fields_NodeObjectType, nodeobjecttype);
                request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Get_Fields.Outlook_DataView_Get_Fields_TreeChain, treechain);

                if (Request(request, 1, out response))
                {
                    DataSet _data_fields = new DataSet();
                    // The dataset is read from response slot 0, not from a named constant.
                    _data_fields = response.GetRequestParam(0) as DataSet;
                    if (_data_fields.Tables.Count != 1) // should return one table
                        return string.Empty;

                    foreach (DataRow _row_data_fields in _data_fields.Tables[0].Rows)
                    {
                        Field _field = new Field(_row_data_fields);
                        fields.Add(_field);
                    }
                }
                // The sort runs even when the request fails, and it covers any entries the caller
                // had already put in the list.
                fields.Sort();
            }

            catch (Exception ex)
            {
                var moduleName = $"{ nameof(MesaApi)} { nameof(DataViewGetObjectFields)}";
                AddinExceptionHandler.HandleException(ex, moduleName: moduleName);
                errorResponse = ex.Message;
            }

            return errorResponse;
        }

        /// <summary>
        /// Set the current user's quick view fields.
        /// </summary>
        /// <param name="objecttype"></param>
        /// <param name="fields"></param>
        /// <returns></returns>
        public string DataViewSetQuickFields(int objecttype, List<Field> fields)
        {
            string errorResponse = string.Empty;

            try
            {
                CBRequest request = null;
                CBResponse response = null;
                BuildRequest(ref request,
                             RequestResponseParameters.RequestType.ui_d,
                             RequestResponseParameters.RequestMethodId.CONST_OUTLOOK_DATAVIEW_SET_QUICKVIEW_FIELDS, 2);
                StringBuilder strSelection = new StringBuilder();
                // Fields are joined with semicolons in list order, and the trailing separator is
                // then removed. Fields a, b and c become "a;b;c".
                foreach (Field _field in fields)
                    strSelection.AppendFormat("{0};", _field.FullFieldIdToCSV());
                Regex end_semicolon = new Regex(";$");
                // An empty list produces an empty string, which is sent as-is.
                string strSelectionFinal = end_semicolon.Replace(strSelection.ToString(), "");

                request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Set_QuickView_Fields.Outlook_DataView_Set_QuickView_Fields_Objecttype, objecttype);
                request.SetRequestParam((int)RequestResponseParameters.RequestParams_Run_Outlook_DataView_Set_QuickView_Fields.Outlook_DataView_Set_QuickView_Fields_FieldList, strSelectionFinal);

                // The response is not inspected. Only an exception turns into an error message.
                Request(request, out response);
            }

            catch (Exception ex)
            {
                var moduleName = $"{ nameof(MesaApi)} { nameof(DataViewSetQuickFields)}";
                AddinExceptionHandler.HandleException(ex, moduleName: moduleName);
                errorResponse = ex.Message;
            }

            return errorResponse;
        }
    }
}
