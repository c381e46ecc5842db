/*
 * Merges a template with record values from a record reader and delivers the result in one of
 * three ways: one HTML file where each record's letter starts a new printed page, one e-mail per
 * record that has a valid address, or a single merged template or string for one record. The
 * public merge methods fetch the merge field list, build a reader over the result set in
 * _resultsID, run each record through MergeToHtml or BasicMerge, and update the shared processed
 * counter. When a positive merge id is set, stored procedures record progress, per-record e-mail
 * details and the final status, and history objects are related to each e-mailed record. An
 * optional batch job is polled between steps and can stop the run early.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using HtmlAgilityPack;
using MesaUtilities;
using Mesa;
using Torlaro;

internal class MailMergeCore
{
    #region Fields

    /// <summary>
    /// Optional; while null, CheckForCancel never stops a run and the counter properties update
    /// only their own fields.
    /// </summary>
    private CBBatchJob _batchJob;

    /// <summary>
    /// The print stylesheet hides the separator rule, so on paper only the wrapping div's
    /// page-break-before takes effect.
    /// </summary>
    private const string STYLESHEETNODE = "<style type='text/css' media='print'> hr.cbbreak { visibility: hidden; display: none } </style>";
    private const string PAGEBREAKLINE = "<hr class='cbbreak' />";
    private const string PAGEBREAKDIV = "<div style='page-break-before: always'>";
    private const string PAGEBREAKDIVCLOSE = "</div>";

    /// <summary>
    /// Object type and field used by SaveHistory to create a history object and store its message.
    /// </summary>
    private const int HISTORYOBJECTTYPE = 18;
    private const int HISTORYDETAILSFIELD = 1211;

    /// <summary>
    /// Field ids here use the same comma-separated form as template merge fields, since
    /// GetMergeValue parses them with ParseFieldId.
    /// </summary>
    private string _emailDisplayNameFieldID = string.Empty;
    private string _emailAddressFieldID = string.Empty;
    private bool _createHistory = true;

    private int _totalRecords = 0;
    private int _processedRecords = 0;
    private Guid _resultsID = Guid.Empty;
    /// <summary>
    /// A value of -1 or below disables every database write in MailMergeUpdateProgress,
    /// MailMergeFinished and MailMergeAddDetails.
    /// </summary>
    private int _mailMergeId = -1;
    /// <summary>
    /// Shared by all successful e-mails in this instance: SaveHistory creates it once and relates
    /// it to each later successful record.
    /// </summary>
    private Guid _successfulHistoryId = Guid.Empty;
    private string _emailSenderName;
    private string _senderEmailAddress;
    private HtmlWorker _template;
    private TorlaroServerData _serverData;
    private LoggedInUser _loggedInUser;

    #endregion

    #region Constructor

    /// <summary>
    /// The chained constructor runs first, so _serverData and _loggedInUser are already set when
    /// the template is loaded here.
    /// </summary>
    internal MailMergeCore(int templateId, Guid resultsID, 
        int mergeId, TorlaroServerData serverData, LoggedInUser loggedInUser)
        : this(resultsID, mergeId, serverData, loggedInUser)
    {
        MergeTemplateInfo templateInfo = _serverData.MailMergeGetTemplate(_loggedInUser, templateId);
        _template = new HtmlWorker(templateInfo);
    }
    internal MailMergeCore(MergeTemplateInfo template, Guid resultsID, 
        int mergeId, TorlaroServerData serverData, LoggedInUser loggedInUser)
        : this(resultsID, mergeId, serverData, loggedInUser)
    {
        _template = new HtmlWorker(template);
    }
    /// <summary>
    /// Leaves _template null, so only members that never read the template, such as
    /// PerformBasicMerge, can be used; with merge id -1, no tracking rows are written.
    /// </summary>
    internal MailMergeCore(TorlaroServerData serverData, LoggedInUser loggedInUser)
        : this(Guid.Empty, -1, serverData, loggedInUser)
    { }

    /// <summary>
    /// Every public constructor passes through here, so the server data and user are never null
    /// afterwards.
    /// </summary>
    private MailMergeCore(Guid resultsID, int mergeId, TorlaroServerData serverData, LoggedInUser loggedInUser)
    {
        if (serverData == null)
        {
            throw new ArgumentNullException("serverData", "No mail merge data connection was provided");
        }
        if (loggedInUser == null)
        {
            throw new ArgumentNullException("loggedInUser", "Unable to determine the currently logged in user");
        }

        _resultsID = resultsID;
        _serverData = serverData;
        _loggedInUser = loggedInUser;
        _mailMergeId = mergeId;
    }
    #endregion

    #region Properties

    public CBBatchJob BatchJob
    {
        get { return _batchJob; }
        set { _batchJob = value; }
    }
    /// <summary>
    /// Mirrors the value to the batch job, if one is attached, so the job's totals follow this
    /// counter.
    /// </summary>
    public int TotalRecords
    {
        get { return _totalRecords; }
        set
        {
            if (_batchJob != null)
            {
                _batchJob.TotalCount = value;
            }
            _totalRecords = value;
        }
    }
    /// <summary>
    /// The ++ calls in the merge loops go through this setter, so an attached batch job sees each
    /// processed record.
    /// </summary>
    public int ProcessedRecords
    {
        get { return _processedRecords; }
        set
        {
            if (_batchJob != null)
            {
                _batchJob.ProcessedCount = value;
            }
            _processedRecords = value;
        }
    }
    public string EmailSubject
    {
        get { return _template.MailSubject; }
        set { _template.MailSubject = value; }
    }
    public string EmailSender
    {
        get { return _emailSenderName; }
        set { _emailSenderName = value; }
    }
    public string SenderEmailAddress
    {
        get { return _senderEmailAddress; }
        set { _senderEmailAddress = value; }
    }
    public string EmailDisplayNameFieldID
    {
        get { return _emailDisplayNameFieldID; }
        set { _emailDisplayNameFieldID = value; }
    }
    public string EmailAddressFieldID
    {
        get { return _emailAddressFieldID; }
        set { _emailAddressFieldID = value; }
    }
    public bool CreateHistory
    {
        get { return _createHistory; }
        set { _createHistory = value; }
    }
    #endregion

    /// <summary>
    /// Merge basic merge mail to HTML using the specified filePath for the file location
    /// </summary>
    public void MergeToFile(string filePath)
    {
        try
        {
            if (CheckForCancel()) return;

            List<string> mergeFields = GetMergeFields();

            if (CheckForCancel()) return;

            IRecordReader reader = this.GetReader(mergeFields);

            // With no records, nothing is written, not even the header, and MailMergeFinished is
            // not called.
            if (reader.Count > 0)
            {
                _totalRecords = reader.Count;

                if (CheckForCancel()) return;

                this.WriteHtmlHeader(filePath);

                if (CheckForCancel()) return;

                string htmlText = string.Empty;

                // A do-while loop handles the current record before GetNext is called, and it
                // stops once GetNext returns false.
                do
                {
                    htmlText = this.MergeToHtml(_template.HtmlBody, reader);

                    // The first letter opens the body; each later one is preceded by the hidden
                    // rule and wrapped in a page-break div. With three records, this gives
                    // body+L1, hr+div+L2+/div, hr+div+L3+/div, and then the closing tags.
                    if (_processedRecords > 0)
                    {
                        htmlText = string.Format("{0}{1}{2}{3}",
                            MailMergeCore.PAGEBREAKLINE,
                            MailMergeCore.PAGEBREAKDIV,
                            htmlText,
                            MailMergeCore.PAGEBREAKDIVCLOSE);
                    }
                    else
                    {
                        htmlText = "<body>" + htmlText;
                    }

                    MesaUtils.FileWrite(filePath, htmlText, false);

                    // The counter is increased only after the letter is written, so a cancel here
                    // reports the letters already in the file.
                    this.ProcessedRecords++;
                    MailMergeUpdateProgress(_mailMergeId, _processedRecords);

                    if (CheckForCancel()) return;

                } while (reader.GetNext());

                MesaUtils.FileWrite(filePath, "</body></html>", false);

                MailMergeFinished(_mailMergeId, _processedRecords, string.Empty);
            }
        }
        catch (Exception ex)
        {
            // The failure is recorded with the exception text as the merge's error, and the
            // processed count reached so far is kept.
            MailMergeFinished(_mailMergeId, _processedRecords, ex.Message);
            CustomExceptionHandler.HandleException(ex);
        }
    }
    private void WriteHtmlHeader(string filePath)
    {
        _template.AddStyleSheet("printbreak", MailMergeCore.STYLESHEETNODE);
        string htmlHeader = string.Format("<html>{0}", _template.HtmlHeader);
        MesaUtils.FileWrite(filePath, htmlHeader, true);
    }

    #region Email
    /// <summary>
    /// Merge basic merge mail to HTML, then mail the HTML using the CBMail class using the recipient specified
    /// in the merge.
    /// </summary>
    public void MergeToEmail(CBMail mail)
    {
        try
        {
            if (CheckForCancel()) return;

            mail.IsBodyHtml = true;
            
            mail.Sender = new System.Net.Mail.MailAddress(_senderEmailAddress,
                _emailSenderName);

            List<string> mergeFields = GetMergeFields();

            // The recipient fields are added to the reader's field list even when the template
            // does not show them, and the Contains checks stop duplicates.
            if (!mergeFields.Contains(_emailAddressFieldID))
            {
                mergeFields.Add(_emailAddressFieldID);
            }
            if (!mergeFields.Contains(_emailDisplayNameFieldID))
            {
                mergeFields.Add(_emailDisplayNameFieldID);
            }

            if (CheckForCancel()) return;

            // Attachments are prepared once, before any record is read, and every e-mail in the
            // run shares them.
            this.ProcessAttachments(mail);

            if (CheckForCancel()) return;

            IRecordReader reader = GetReader(mergeFields);
            _totalRecords = reader.Count;

            string invalidMessage = string.Empty;
            string emailAddress = string.Empty;
            string displayName = string.Empty;
            bool success = false;

            do
            {
                if (CheckForCancel()) return;

                try
                {
                    // This is reset for each record so that a detail row never inherits the
                    // previous record's result.
                    success = false;

                    emailAddress = this.GetMergeValue(reader, _emailAddressFieldID);
                    displayName = this.GetMergeValue(reader, _emailDisplayNameFieldID);

                    // A record without an address is logged as a failure; if it also lacks a
                    // display name, the reader's record name is used so the detail row still
                    // identifies it.
                    if (string.IsNullOrEmpty(emailAddress))
                    {
                        if (string.IsNullOrEmpty(displayName))
                        {
                            displayName = reader.Name;
                        }

                        invalidMessage = "No e-mail address found";
                        MailMergeAddDetails(_mailMergeId, reader.ObjectId, reader.Type, success,
                            displayName, emailAddress, invalidMessage, string.Empty);
                    }
                    else
                    {
                        // A non-empty return value is the reason the address was rejected, and it
                        // is stored as that record's detail message.
                        invalidMessage = MesaUtilsBase.VerifyEmailAddress(emailAddress);
                        if (!string.IsNullOrEmpty(invalidMessage))
                        {
                            if (string.IsNullOrEmpty(displayName))
                            {
                                displayName = reader.Name;
                            }

                            MailMergeAddDetails(_mailMergeId, reader.ObjectId, reader.Type, success,
                                displayName, emailAddress, invalidMessage, string.Empty);
                        }
                        else
                        {
                            // The recipients are cleared on each pass so that every send goes to
                            // exactly one person.
                            mail.Recipients.Clear();
                            mail.Recipients.Add(emailAddress, displayName);
                            if (CheckForCancel()) return;

                            // E-mails use the template's HtmlText, while file output uses
                            // HtmlBody; the subject is merged with the <<field>> syntax.
                            mail.Body = this.MergeToHtml(_template.HtmlText, reader);
                            mail.Subject = this.BasicMerge(_template.MailSubject, reader);

                            if (CheckForCancel()) return;

                            mail.Send();
                            success = true;

                            // The subject is passed on only for successes, so SaveHistory can
                            // quote it in the history message.
                            MailMergeAddDetails(_mailMergeId, reader.ObjectId, reader.Type, success,
                                displayName, emailAddress, string.Empty, mail.Subject);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // An error on one record is logged as a failed detail, and the loop moves on
                    // to the next record instead of ending the run.
                    MailMergeAddDetails(_mailMergeId, reader.ObjectId, reader.Type, false,
                        displayName, emailAddress, ex.Message, string.Empty);
                }
            } while (reader.GetNext());

            MailMergeFinished(_mailMergeId, _processedRecords, string.Empty);
        }
        catch (Exception ex)
        {
            MailMergeFinished(_mailMergeId, _processedRecords, ex.Message);
            CustomExceptionHandler.HandleException(ex, true);
        }
    }

    private void ProcessAttachments(MesaUtilities.CBMail mail)
    {
        // This must run before Images is read, because the loop below relies on each image's
        // ContentId.
        _template.PrepareImagesForEmail();

        mail.Attachments.Clear();
        string fileNoPath, fileAndPath = string.Empty;
        MergeTemplateImage image;
        EmailAttachment attachment;
        for (int i = 0; i < _template.Images.Count; i++)
        {
            image = _template.Images[i];
            // The server writes the image to a local file and returns its full path, with the bare
            // file name in the out parameter.
            fileAndPath = _serverData.MailMergeSaveImage(_loggedInUser, image.ImageId, out fileNoPath);

            // Images without a saved file are skipped, so their content ids get no matching
            // attachment.
            if (!string.IsNullOrEmpty(fileAndPath) && System.IO.File.Exists(fileAndPath))
            {
                image.LocalFilePath = fileAndPath;
                attachment = new EmailAttachment(fileNoPath, image.LocalFilePath);
                // The content id ties the attachment to the inline image reference in the HTML
                // body.
                attachment.CID = image.ContentId;
                mail.Attachments.Add(attachment);
            }
        }
    }
    #endregion

    /// <summary>
    /// Builds a preview from the first record. A reader is created and moved to its first record
    /// only when the template has merge fields. On an error, the template info is returned with its
    /// subject and HTML possibly not yet replaced.
    /// </summary>
    public MergeTemplateInfo PerformSingleMerge()
    {
        MergeTemplateInfo mergeTemplate = _template.GetTemplateInfo();

        try
        {
            List<string> mergeFields = GetMergeFields();

            string subject;
            string htmlText;
            IRecordReader reader = null;

            if (mergeFields.Count > 0)
            {
                reader = GetReader(mergeFields);
                reader.GetNext();
            }
            subject = this.BasicMerge(_template.MailSubject, reader);
            htmlText = this.MergeToHtml(_template.HtmlText, reader);

            mergeTemplate.Subject = subject;
            mergeTemplate.HtmlText = htmlText;
        }
        catch (Exception ex)
        {
            CustomExceptionHandler.HandleException(ex, true);
        }

        return mergeTemplate;
    }

    /// <summary>
    /// Merges free text for a single object. ReportUploadResults receives _resultsID by ref, so the
    /// reader built next reads the result set it returns. Text without &lt;&lt;field&gt;&gt;
    /// markers is returned unchanged, and any error returns an empty string.
    /// </summary>
    public string PerformBasicMerge(string basicMergeText, Guid objectId)
    {
        string mergeText = string.Empty;

        try
        {
            _serverData.ReportUploadResults(_loggedInUser, ref _resultsID, objectId.ToString());

            List<string> mergeFields = HtmlWorker.GetBasicMergeFields(basicMergeText);
            if (mergeFields.Count > 0)
            {
                IRecordReader reader = GetReader(mergeFields);
                reader.GetNext();

                mergeText = this.BasicMerge(basicMergeText, reader);
            }
            else
            {
                mergeText = basicMergeText;
            }
        }
        catch (Exception ex)
        {
            mergeText = string.Empty;
            CustomExceptionHandler.HandleException(ex, true);
        }
        return mergeText;
    }

    #region Private Methods

    /// <summary>
    /// Parses the HTML, finds the merge nodes and replaces each node's inner HTML with the encoded
    /// value. Nodes without a field id are left untouched. The whole document is then serialised
    /// back to a string.
    /// </summary>
    private string MergeToHtml(string htmlText, IRecordReader reader)
    {
        if (string.IsNullOrEmpty(htmlText))
        {
            return string.Empty;
        }

        HtmlDocument htmlDocument = new HtmlDocument();
        htmlDocument.LoadHtml(htmlText);

        HtmlNodeCollection mergeNodes = HtmlWorker.GetMergeNodes(htmlDocument.DocumentNode);

        if (mergeNodes != null)
        {
            string innerHtml = string.Empty;
            string fieldId = string.Empty;
            HtmlNode mergeNode = null;

            for (int i = 0; i < mergeNodes.Count; i++)
            {
                mergeNode = mergeNodes[i];

                fieldId = HtmlWorker.GetFieldId(mergeNode);

                if (!string.IsNullOrEmpty(fieldId))
                {
                    mergeNode.InnerHtml = EncodeMergeValue(this.GetMergeValue(reader, fieldId));
                }
            }
        }

        return htmlDocument.DocumentNode.OuterHtml;
    }
    /// <summary>
    /// Splits on &lt;br/&gt; so that the line breaks GetMergeValue inserted survive, while
    /// everything else is HTML-encoded. For example, "A &amp; B&lt;br/&gt;C" becomes "A &amp;amp;
    /// B&lt;br/&gt;C".
    /// </summary>
    private static string EncodeMergeValue(string mergeValue)
    {
        if (string.IsNullOrEmpty(mergeValue))
        {
            return string.Empty;
        }

        string[] lines = mergeValue.Split(new string[] { "<br/>" }, StringSplitOptions.None);
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i] = System.Net.WebUtility.HtmlEncode(lines[i]);
        }
        return string.Join("<br/>", lines);
    }
    /// <summary>
    /// Date fields are parsed, and an unparseable value gives an empty string. Date-with-time
    /// values are converted to the user's local time. The result is formatted with the field's
    /// default date format. Other values become strings, and in letter templates their newlines
    /// become &lt;br/&gt;.
    /// </summary>
    private string GetMergeValue(IRecordReader reader, string fieldId)
    {
        object value = reader[fieldId];
        int objectType;
        int itemType;
        this.ParseFieldId(fieldId, out objectType, out itemType);

        if (DataDictionary.ItemCtsTypeGet(_loggedInUser.mesaDAL, objectType, itemType) == typeof(DateTime))
        {
            DateTime utcDateTime = MesaUtilsBase.ParseDate(value);

            if (utcDateTime != DateTime.MinValue)
            {
                if (DataDictionary.IsDateWithTime(_loggedInUser.mesaDAL, objectType, itemType))
                {
                    utcDateTime = _loggedInUser.ConvertToLocal(utcDateTime);
                }

                CBDateFormat format = 
                    DataDictionary.GetDefaultDateFormat(_loggedInUser.mesaDAL, objectType, itemType);
                return utcDateTime.ToString(format.FormatString);
            }

            return string.Empty;
        }
        else
        {
            string mergeString = MesaUtilsBase.ParseString(value);

            // When no template is loaded, as with PerformBasicMerge, newlines are left as they
            // are.
            if (_template != null && _template.TemplateType == TemplateType.Letter)
            {
                mergeString = mergeString.Replace(Environment.NewLine, "<br/>");
            }

            return mergeString;
        }
    }
    /// <summary>
    /// Replaces each &lt;&lt;fieldId&gt;&gt; with its value. For example, "Hi &lt;&lt;x&gt;&gt;!"
    /// with x = "Ann" becomes "Hi Ann!". An empty marker &lt;&lt;&gt;&gt; is removed. An unclosed
    /// &lt;&lt; stops the scan and leaves the rest of the text unchanged.
    /// </summary>
    private string BasicMerge(string mergeText, IRecordReader reader)
    {
        if (string.IsNullOrEmpty(mergeText))
        {
            return string.Empty;
        }

        string startFieldDelimiter = "<<";
        string endFieldDelimiter = ">>";

        int initialStartIndex = mergeText.IndexOf(startFieldDelimiter);
        int startOffset = -1;
        int endIndex = -1;
        int length = -1;

        string fieldId = string.Empty;
        string mergedValue = string.Empty;

        while (initialStartIndex >= 0)
        {
            startOffset = initialStartIndex + startFieldDelimiter.Length;
            endIndex = mergeText.IndexOf(endFieldDelimiter, startOffset);
            if (endIndex < 0)
            {
                break;
            }

            length = endIndex - startOffset;

            fieldId = mergeText.Substring(startOffset, length);

            if (!string.IsNullOrEmpty(fieldId))
            {
                mergedValue = this.GetMergeValue(reader, fieldId);
            }
            else
            {
                mergedValue = string.Empty;
            }

            // This covers both delimiters. In "Hi <<1,2,3>>", the marker starts at 3, startOffset
            // is 5 and endIndex is 10, so the length is 10+2-3 = 9, which is exactly "<<1,2,3>>".
            length = (endIndex + endFieldDelimiter.Length) - initialStartIndex;

            mergeText = mergeText.Remove(initialStartIndex, length);
            mergeText = mergeText.Insert(initialStartIndex, mergedValue);
            // The search resumes after the inserted value, so a value that itself contains << is
            // never merged again.
            endIndex = initialStartIndex + mergedValue.Length;

            initialStartIndex = mergeText.IndexOf(startFieldDelimiter, endIndex);
        }

        return mergeText;
    }
    /// <summary>
    /// Returns true when the batch job asks to stop. Before returning, it closes the merge with a
    /// "paused" or "cancelled" message, and callers must return at once. A paused run keeps its
    /// result set, because MailMergeFinished skips clearing it.
    /// </summary>
    internal bool CheckForCancel()
    {
        if (_batchJob != null && _batchJob.NeedToStopBatch())
        {
            string cancelText = "cancelled";
            if (_batchJob.Paused)
            {
                cancelText = "paused";
            }

            string completeText = string.Format("The mail merge was {0}.", cancelText);
            this.MailMergeFinished(_mailMergeId, _processedRecords, completeText);
            return true;
        }

        return false;
    }
    /// <summary>
    /// Needs at least three comma-separated parts, or both outputs stay -1. For example, "5,-1,12"
    /// gives object type 5 and item 12. A second part other than -1 is looked up as an item of the
    /// first object type, and if that item has a lookup type, that type becomes the object type.
    /// </summary>
    private void ParseFieldId(string fieldId, out int objectType, out int itemType)
    {
        objectType = -1;
        itemType = -1;

        string[] values = fieldId.Split(',');

        if (values.Length >= 3)
        {
            objectType = MesaUtilsBase.ParseInteger(values[0], -1);

            int lookupObjectType = MesaUtilsBase.ParseInteger(values[1], -1);
            itemType = MesaUtilsBase.ParseInteger(values[2], -1);

            //Quick and dirty way to check if the second in the array is referring to an object
            //id than an id of another lookuplist
            if (lookupObjectType != -1)
            {
                SchemaItem schemaItem = DataDictionary.ItemGet(_loggedInUser.mesaDAL, objectType, lookupObjectType);
                if (schemaItem != null && schemaItem.LookupType != -1)
                {
                    objectType = schemaItem.LookupType;
                }
            }
        }
    }
    /// <summary>
    /// The reader covers only the requested fields of the result set in _resultsID.
    /// </summary>
    private IRecordReader GetReader(List<string> mergeFields)
    {
        return new RecordReader(_loggedInUser, _serverData, _resultsID, mergeFields.ToArray());
    }
    public List<string> GetMergeFields()
    {
        return _template.GetMergeFields();
    }
    /// <summary>
    /// End date and error are sent as null, which marks the row as a progress update rather than a
    /// completion.
    /// </summary>
    private void MailMergeUpdateProgress(int mergeId, int processedRecords)
    {
        if (mergeId > 0)
        {
            SqlParameter[] arrParam = new SqlParameter[4];
            arrParam[0] = MesaDAL.MakeInParam("@mergeid", System.Data.SqlDbType.Int, 0, mergeId);
            arrParam[1] = MesaDAL.MakeInParam("@processedrecords", System.Data.SqlDbType.Int, 0, processedRecords);
            arrParam[2] = MesaDAL.MakeInParam("@endDate", System.Data.SqlDbType.DateTime, 0, DBNull.Value);
            arrParam[3] = MesaDAL.MakeInParam("@error", System.Data.SqlDbType.NText, 0, DBNull.Value);

            _loggedInUser.mesaDAL.RunProc("cb_MailMergeInfo_MailMergeUpdate", arrParam);
        }
    }
    /// <summary>
    /// Writes the end time in UTC and the error text, which is empty on success. The result set is
    /// cleared unless the job is paused, so a resumed run can still read it.
    /// </summary>
    private void MailMergeFinished(int mergeId, int processedRecords, string errorText)
    {
        if (mergeId > 0)
        {
            SqlParameter[] arrParam = new SqlParameter[4];
            arrParam[0] = MesaDAL.MakeInParam("@mergeid", System.Data.SqlDbType.Int, 0, mergeId);
            arrParam[1] = MesaDAL.MakeInParam("@processedrecords", System.Data.SqlDbType.Int, 0, processedRecords);
            arrParam[2] = MesaDAL.MakeInParam("@endDate", System.Data.SqlDbType.DateTime, 0, DateTime.UtcNow);
            arrParam[3] = MesaDAL.MakeInParam("@error", System.Data.SqlDbType.NText, 0, errorText);

            _loggedInUser.mesaDAL.RunProc("cb_MailMergeInfo_MailMergeUpdate", arrParam);

            if (_batchJob == null || !_batchJob.Paused)
            {
                TorlaroServerData.FindClearResults(_loggedInUser, System.Guid.Empty, _resultsID);
            }
        }
    }
    /// <summary>
    /// Counts every record, whatever its outcome and even without a merge id. The subject is not
    /// stored in the detail row; it goes only to the history entry.
    /// </summary>
    private void MailMergeAddDetails(int mergeId, Guid objectid, int objectType, bool success, 
        string name, string address, string message, string mailSubject)
    {
        this.ProcessedRecords++;

        if (mergeId > 0)
        {
            this.MailMergeUpdateProgress(mergeId, _processedRecords);

            SqlParameter[] arrParam = new SqlParameter[6];
            arrParam[0] = MesaDAL.MakeInParam("@mergeid", System.Data.SqlDbType.Int, 0, mergeId);
            arrParam[1] = MesaDAL.MakeInParam("@objectid", System.Data.SqlDbType.UniqueIdentifier, 0, objectid);
            arrParam[2] = MesaDAL.MakeInParam("@success", System.Data.SqlDbType.Bit, 0, success);
            arrParam[3] = MesaDAL.MakeInParam("@name", System.Data.SqlDbType.NVarChar, 255, name);
            arrParam[4] = MesaDAL.MakeInParam("@address", System.Data.SqlDbType.NVarChar, 255, address);
            arrParam[5] = MesaDAL.MakeInParam("@message", System.Data.SqlDbType.NVarChar, 255, message);

            _loggedInUser.mesaDAL.RunProc("cb_MailMergeDetails_AddDetails", arrParam);

            // Create History item for mail merge.
            this.SaveHistory(objectid, objectType, message, success, mailSubject);
        }
    }

    /// <summary>
    /// Does nothing for an empty object id. Successful records share one history object, which is
    /// created on the first success. Each failure creates its own object that holds the specific
    /// reason, so three successes and one failure produce two history objects. If the insert fails,
    /// nothing is related.
    /// </summary>
    private void SaveHistory(Guid objectid, int objectType, string message, bool successful, string subject)
    {
        if (objectid != Guid.Empty)
        {
            Guid mergeHistoryId = Guid.Empty;

            if (successful)
            {
                mergeHistoryId = _successfulHistoryId;
            }

            if (mergeHistoryId == Guid.Empty)
            {
                try
                {
                    // The new object's id comes back through the ref argument, and the message is
                    // then saved into it.
                    _serverData.MesaObjectInsertUpdate(_loggedInUser, HISTORYOBJECTTYPE,
                        "Mail Merge Performed", _loggedInUser.UserId,
                        ref mergeHistoryId, 0);
                }
                catch (Exception ex)
                {
                    CustomExceptionHandler.HandleException(ex);
                    return;
                }

                if (successful)
                {
                    message = string.Format("EMail generated using mail merge with a subject of ({0})", subject);
                    _successfulHistoryId = mergeHistoryId;
                }
                else
                {
                    string singular = DataDictionary.ObjectSingularNameGet(_loggedInUser.mesaDAL, objectType);
                    message = string.Format("A mail merge was unsuccessful for this {0} for the following reason:{1}{2}",
                        singular,
                        Environment.NewLine,
                        message);
                }

                _serverData.SaveItemValue(_loggedInUser, mergeHistoryId, HISTORYOBJECTTYPE, HISTORYDETAILSFIELD, message);
                _serverData.MesaObjectSetModified(_loggedInUser, mergeHistoryId);
            }

            if (mergeHistoryId != Guid.Empty)
            {
                _serverData.MesaObjectRelateManyToMany(_loggedInUser, mergeHistoryId.ToString(), 
                    objectid.ToString(), 1);
            }
        }
    }
    #endregion
}
