/*
 * Runs the server side of a public job board whose data sits in a remote object store reached
 * through the request manager. It validates job applications, with a reCAPTCHA check first, builds
 * and pages job searches, loads a single job, and finds existing records whose email field
 * matches. The constructor loads server-side job-order settings into the shared search settings,
 * and the search, paging and display-field code all read them. fixParam fills page and id from the
 * request URI, and FilterListOfJobs and GetJobById then use those values. FilterListOfJobs runs
 * its stored query once and stores the result-set id and row count on the JobParams, so later
 * pages reuse that result set.
 */
using MesaUtilities;
using Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Domain.GalreTec
{
    public class JobListHelper
    {
        ICBRestRequestManager _requestManager;
        /// <summary>
        /// Shared by every method: its Settings member supplies the object type and search fields,
        /// and DisplayFields supplies the columns to fetch and show.
        /// </summary>
        JobOrderSearchSettings _settings;

        /// <summary>
        /// Each construction makes a server request for JobOrderSettings and stores the answer on
        /// _settings before any other member can run.
        /// </summary>
        public JobListHelper(CBInfo cbSettings, ICBRestRequestManager requestManager)
        {
            this._requestManager = requestManager;
            _settings = cbSettings.JobOrderSearchSettings;

            _settings.Settings = _requestManager.GetServerSettings<JobOrderSettings>();
        }

        #region Methods - Job Submission

        /// <summary>
        /// Collects every failing rule instead of stopping at the first, as HTML fragments ending
        /// in &lt;br /&gt;. The reCAPTCHA gate comes first. A missing or rejected token skips all
        /// field checks, so a failed robot check reports only that reason. On success errMsg is
        /// left empty.
        /// </summary>
        public bool JobSubmissionValid(JobParams param, ref string errMsg)
        {
            var validModel = true;
            errMsg = string.Empty;

            if (string.IsNullOrEmpty(param.ReCaptcha))
            {
                errMsg += " -- I'm not a robot, not checked.<br />";
                validModel = false;
            }
            else
            {
                var recaptchaResult = this.recaptchaValidate(param.ReCaptcha, param.ClientIp);
                if (!recaptchaResult.Succeeded)
                {
                    // Google's error codes are joined with <br/>. When the list is null, only "--
                    // " and the break are added.
                    errMsg += "-- " + (recaptchaResult.ErrorMessages != null ? recaptchaResult.GetErrorMessagesString() : string.Empty) + "<br />";
                    validModel = false;
                }
                else
                {
                    if (string.IsNullOrEmpty(param.id))
                    {
                        errMsg += " -- A job is not selected.<br />";
                        validModel = false;
                    }

                    if (string.IsNullOrEmpty(param.FullName))
                    {
                        errMsg += " -- Full name is missing.<br />";
                        validModel = false;
                    }

                    if (string.IsNullOrEmpty(param.Email))
                    {
                        errMsg += " -- Email address is missing.<br />";
                        validModel = false;
                    }
                    else
                    {
                        if (!Regex.IsMatch(param.Email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase))
                        {
                            // The message is HTML, so the user-supplied address is encoded and
                            // shows as text instead of markup.
                            errMsg += string.Format(" -- Email '{0}' is invalid.<br />", HttpUtility.HtmlEncode(param.Email));
                            validModel = false;
                        }
                    }

                    if (string.IsNullOrEmpty(param.PrimaryPhone))
                    {
                        errMsg += " -- Primary phone number is missing.<br />";
                        validModel = false;
                    }

                    // Only the first entry is checked. An empty collection counts as no resume.
                    if (param.Resume.FirstOrDefault() == null)
                    {
                        errMsg += " -- Resume not selected.<br />";
                        validModel = false;
                    }
                }
            }

            if (!validModel)
                errMsg = string.Format("Submission failed due to the following reason(s):<br />{0}", errMsg);

            return validModel;
        }

        #endregion

        #region Methods - Job Details

        public BasicObject GetJobById(JobParams param)
        {
            // If the parsed id is Guid.Empty, GetListOfJobs makes no request and this returns
            // null.
            Guid jobid = MesaUtilsBase.ParseGuid(param.id);
            var basicObjects = GetListOfJobs(ref param, jobid);

            return basicObjects.FirstOrDefault();
        }

        /// <summary>
        /// Populate Job class from basicObject
        /// </summary>
        /// <param name="basicObjects"></param>
        /// <returns></returns>
        public Job[] GetJobsFromBasicObject(List<BasicObject> basicObjects)
        {
            // A null input yields an empty array, not null.
            List<Job> jobList = new List<Job>();

            if (basicObjects != null)
            {
                foreach (var basicObject in basicObjects)
                {
                    jobList.Add(new Job(basicObject));
                }
            }

            return jobList.ToArray();
        }

        /// <summary>
        /// Make the settings objects in the config consumable. Add them to the given JobsModel
        /// </summary>
        /// <param name="jobsmodel"></param>
        /// <returns></returns>
        public JobsModel AddSettings(JobsModel jobsmodel)
        {
            // Replaces any existing dictionary. Dictionary.Add throws if two display fields share
            // a Key.
            jobsmodel.Settings = new Dictionary<string, SettingDetail>();
            foreach (var item in this._settings.DisplayFields)
            {
                jobsmodel.Settings.Add(item.Key, new SettingDetail(item.Label, item.ItemType, item.ShowInFind, item.ShowInDetail, item.LabelStyle, item.ValueStyle));
            }

            jobsmodel.ObjectType = _settings.Settings.ObjectType;
            jobsmodel.ObjectToCreate = _settings.Settings.ObjectToCreate;
            jobsmodel.LinkedObject = new JobsLinkedObject { ObjectType = _settings.Settings.LinkedObjectType };
            jobsmodel.LineItemObject = _settings.Settings.LineItemObject;
            jobsmodel.SearchFields = _settings.Settings.SearchFields;
            jobsmodel.IndeedConversionId = _settings.Settings.IndeedConversionId;

            return jobsmodel;
        }

        #endregion

        #region Methods - Duplicate Entry

        /// <summary>
        /// Searches objects of type findObjectType whose field fieldToCheck equals the email,
        /// passing objectType through to the advanced search. It then fetches every match in one
        /// page and returns the object ids, or an empty list when there is no match.
        /// </summary>
        public List<Guid> FindDuplicate(int objectType, string email)
        {
            List<Guid> returnList = new List<Guid>();
            int findObjectType = 7;
            int fieldToCheck = 1259;
            var findFields = new CBKeyValuePairCollection();
            findFields.Add(fieldToCheck.ToString(), email);

            var finddata = new ListFilterResults(Guid.Empty, -1);
            if (findFields != null && findFields.Count > 0)
            {
                finddata = this._requestManager.GetObjectsByFieldsAndValues(findObjectType, findFields, SearchType.Advanced, objectType);
            }
            if (finddata.RowCount > 0)
            {
                ObjectListRequest rq = new ObjectListRequest();
                rq.ResultsId = finddata.ResultsId.ParseGuid();
                rq.ObjectType = findObjectType;
                // Start indexes are 1-based here, as in GetListOfJobs. The page size equals the
                // row count, so one request returns all matches.
                rq.StartIndex = 1;
                rq.PageSize = finddata.RowCount;

                var results = this._requestManager.ObjectListRequest(rq);

                foreach (BasicObject obj in results.Objects)
                {
                    returnList.Add(obj.ObjectId);
                }
            }

            return returnList;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Augment param with current URL info
        /// </summary>
        /// <param name="param"></param>
        /// <param name="cbUri"></param>
        /// <returns></returns>
        public JobParams fixParam(JobParams param, Uri cbUri)
        {
            string cbQuryJobId = HttpUtility.ParseQueryString(cbUri.Query).Get("cbId");
            // At the site root the last segment is the root slash, which belongs to the base path.
            string custFilename = cbUri.Segments[cbUri.Segments.Length - 1].TrimStart('/');
            string fullDir = this.GetBasePath(cbUri, custFilename);
            string inputPage = HttpUtility.ParseQueryString(cbUri.Query).Get("page");

            if (string.IsNullOrEmpty(param.lurl))
            {
                param.lurl = string.Format("{0}{1}", fullDir, custFilename);
            }
            else
            {
                param.lurl = param.lurl.Contains("http://") || param.lurl.Contains("https://") ? param.lurl : string.Format("{0}{1}", fullDir, param.lurl);
            }

            if (string.IsNullOrEmpty(param.durl))
            {
                param.durl = string.Format("{0}{1}", fullDir, custFilename);
            }
            else
            {
                param.durl = param.durl.Contains("http://") || param.durl.Contains("https://") ? param.durl : string.Format("{0}{1}", fullDir, param.durl);
            }

            if (string.IsNullOrEmpty(param.aurl))
            {
                param.aurl = string.Format("{0}{1}", fullDir, custFilename);
            }
            else
            {
                param.aurl = param.aurl.Contains("http://") || param.aurl.Contains("https://") ? param.aurl : string.Format("{0}{1}", fullDir, param.aurl);
            }

            // An id already on param takes priority over the cbId query value.
            param.id = string.IsNullOrEmpty(param.id) ? cbQuryJobId : param.id;
            // A missing page gives 1. A value of 1 or less later makes GetListOfJobs start at the
            // first row.
            param.Page = string.IsNullOrEmpty(inputPage) ? 1 : MesaUtilsBase.ParseInteger(inputPage, 1);
            return param;
        }

        /// <summary>
        /// Return the base of the uri
        /// </summary>
        /// <param name="myUri"></param>
        /// <param name="custFilename"></param>
        /// <returns></returns>
        private string GetBasePath(Uri myUri, string custFilename)
        {
            string cbUrlQuery = myUri.Query != null ? myUri.Query : string.Empty;
            string url = myUri.AbsoluteUri;

            if (!string.IsNullOrEmpty(myUri.Query))
            {
                // Uri.Query includes the leading "?", so the whole query text, e.g. "?page=2", is
                // removed from the URL.
                url = url.Replace(cbUrlQuery, "");
            }

            if (!string.IsNullOrEmpty(custFilename))
            {
                // Only the last occurrence of the file name text is removed.
                int fileIndex = url.LastIndexOf(custFilename, StringComparison.Ordinal);
                if (fileIndex >= 0)
                {
                    url = url.Remove(fileIndex, custFilename.Length);
                }
            }

            return url;
        }

        /// <summary>
        /// Add field to field list
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="fieldToSet"></param>
        /// <param name="value"></param>
        /// <param name="fieldList"></param>
        public void AddField(int objectType, int fieldToSet, string value, ref CBKeyValuePairCollection fieldList)
        {
            // Passing -1 for both parent values selects the plain, unchained field id in the
            // overload below.
            AddField(objectType, fieldToSet, -1, -1, value, ref fieldList);
        }

        /// <summary>
        /// Add field to field list
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="fieldToSet"></param>
        /// <param name="value"></param>
        /// <param name="fieldList"></param>
        public void AddField(int objectType, int fieldToSet, int parentObjectType, int parentField, string value, ref CBKeyValuePairCollection fieldList)
        {
            // Adds nothing when either id is not positive, or when the value is empty or matches
            // "null" by StringsAreEqual. Callers can pass raw values without checking them first.
            if (fieldToSet > 0 && objectType > 0 && !String.IsNullOrEmpty(value) && !MesaUtilsBase.StringsAreEqual(value, "null"))
            {
                string fieldId = string.Empty;
                // The chained four-part id is used only when both parent values are positive.
                // Otherwise the two-part id is built.
                if (parentObjectType > 0 && parentField > 0)
                {
                    fieldId = MesaUtilsBase.GetFieldId(parentObjectType, parentField, objectType, fieldToSet);
                }
                else
                {
                    fieldId = MesaUtilsBase.GetFieldId(objectType, fieldToSet);
                }

                fieldList.Add(fieldId, value);
            }
        }

        /// <summary>
        /// Check if domain is allowed
        /// </summary>
        /// <param name="host"></param>
        /// <returns></returns>
        public bool ValidDomain(string host)
        {
            // Uses exact == string comparison, so the host must match a configured Domain
            // character for character. For example, "Example.com" does not match "example.com".
            var domain = _settings.AllowedDomains.Find(i => i.Domain == host);
            if (domain == null)
            {
                //not allowed
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get the list of Job objects
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public List<BasicObject> FilterListOfJobs(ref JobParams param)
        {
            // When param already carries a ResultsId, the search filters on param are ignored and
            // the cached result set and RowCount are paged. A new search needs an empty ResultsId.
            List<BasicObject> QueryObjects = new List<BasicObject>();
            int objTyp = _settings.Settings.ObjectType;
            Guid resultsId = Guid.Empty;
            int rowCount = 0;

            if (string.IsNullOrEmpty(param.ResultsId))
            {
                SearchFields sf = _settings.Settings.SearchFields;

                StoredQuery sq = new StoredQuery
                {
                    ObjectType = objTyp,
                    LogicalOperator = LogicalOperator.And,
                    ActiveStatusFilter = ActiveObjects.ActiveOnly,
                    Conditions = new List<SearchCondition>() 
                };
                
                // The published field must always contain "1". The optional filters below are
                // added only when the input is non-empty and the field id is configured, that is,
                // greater than zero.
                List<JobSearchFilter> searchItems = new List<JobSearchFilter>() { new JobSearchFilter { ItemType = sf.PublishedField, SearchValue = "1" } };

                if (!String.IsNullOrEmpty(param.Location) && sf.LocationField > 0)
                {
                    searchItems.Add(new JobSearchFilter { ItemType = sf.LocationField, SearchValue = param.Location });
                }

                if (!String.IsNullOrEmpty(param.Keywords) && sf.KeywordsField > 0)
                {
                    searchItems.Add(new JobSearchFilter { ItemType = sf.KeywordsField, SearchValue = param.Keywords });
                }

                if (!String.IsNullOrEmpty(param.Category) && sf.CategoryField > 0)
                {
                    searchItems.Add(new JobSearchFilter { ItemType = sf.CategoryField, SearchValue = param.Category });
                }

                if (!String.IsNullOrEmpty(param.JobType) && sf.JobTypeField > 0)
                {
                    searchItems.Add(new JobSearchFilter { ItemType = sf.JobTypeField, SearchValue = param.JobType });
                }

                if (!String.IsNullOrEmpty(param.Industry) && sf.IndustryField > 0)
                {
                    searchItems.Add(new JobSearchFilter { ItemType = sf.IndustryField, SearchValue = param.Industry });
                }


                //add group conditions based on the searchItems
                foreach (JobSearchFilter sfi in searchItems)
                {
                    // Conditions are ANDed together and all use Contains. Each one points to its
                    // field through a single-step chain on the job object type.
                    SearchCondition searchCondition = new SearchCondition
                    {
                        LogicalOperator = LogicalOperator.And,
                        Operator = SearchOperatorType.Contains,
                        SearchValue = sfi.SearchValue,
                        Field = new SearchField
                        {
                            ObjectType = objTyp,
                            ItemType = sfi.ItemType,
                            Chain = new List<SearchChainItem>() { new SearchChainItem { ObjectType = objTyp, LookupFieldType = sfi.ItemType } }
                        }
                    };
                    sq.Conditions.Add(searchCondition);
                }

                var runresults = _requestManager.RunStoredQueryByQuery(sq, 0);
                resultsId = runresults.resultSetId;
                rowCount = runresults.resultsCount;

                if (!string.IsNullOrEmpty(param.Database))
                {
                    // Only a positive partition number filters the result set. The filter returns
                    // a new result-set id and overwrites rowCount through the out parameter.
                    int partition = MesaUtilsBase.ParseInteger(param.Database, 0);
                    if (partition > 0)
                    {
                        resultsId = _requestManager.FilterResultsByPartition(resultsId, partition, out rowCount);
                    }
                }

                // Written back through ref so the caller can return them with the next page
                // request and skip rerunning the query.
                param.RowCount = rowCount;
                param.ResultsId = resultsId.ToString();
            }
            else
            {
                rowCount = param.RowCount;
                resultsId = param.ResultsId.ParseGuid();
            }

            //Get the list of actual jobs
            QueryObjects = this.GetListOfJobs(ref param, resultsId, rowCount);

            return QueryObjects;
        }

        /// <summary>
        /// Get List of jobs from the db
        /// </summary>
        /// <param name="param">list filtering criterias</param>
        /// <param name="resultId">Resultset Id</param>
        /// <param name="rowCount">Number of rows to display</param>
        /// <returns>List of job objects</returns>
        private List<BasicObject> GetListOfJobs(ref JobParams param, Guid resultId, int rowCount)
        {
            return GetListOfJobs(ref param, resultId, rowCount, Guid.Empty);
        }

        /// <summary>
        /// Get list of jobs from the db
        /// </summary>
        /// <param name="param">list filtering criterias</param>
        /// <param name="objectId">Specific object id to filter</param>
        /// <returns>List of job objects</returns>
        private List<BasicObject> GetListOfJobs(ref JobParams param, Guid objectId)
        {
            return GetListOfJobs(ref param, Guid.Empty, 0, objectId);
        }

        /// <summary>
        /// Get List of jobs from the db
        /// </summary>
        /// <param name="param">list filtering criterias</param>
        /// <param name="resultId">Resultset Id</param>
        /// <param name="rowCount">Number of rows to display</param>
        /// <param name="objectId">Specific object to query</param>
        /// <returns></returns>
        private List<BasicObject> GetListOfJobs(ref JobParams param, Guid resultId, int rowCount, Guid objectId)
        {
            List<BasicObject> basicObjects = new List<BasicObject>();
            int objectType = _settings.Settings.ObjectType;

            // A request is made only for a result set with rows or for a specific object.
            // Otherwise the empty list is returned.
            if ((resultId != Guid.Empty && rowCount > 0) || objectId != Guid.Empty)
            {
                ObjectListRequest rq = new ObjectListRequest();

                if (resultId != Guid.Empty && rowCount > 0)
                {
                    // The start index is 1-based. Page 3 with psize 10 starts at 21. If the page
                    // is past the end, the loop steps back. With 25 rows, page 5 starts at 41,
                    // then 31, then 21, and Page becomes 3.
                    var startIndex = param.Page > 1 ? (param.Page - 1) * param.psize + 1 : 1;

                    while (startIndex > rowCount)
                    {
                        startIndex -= param.psize;
                        param.Page -= 1;
                    }
                    
                    rq = new ObjectListRequest
                    {
                        ResultsId = resultId,
                        ObjectType = objectType,
                        StartIndex = startIndex,
                        PageSize = param.psize,
                        IncludeFieldInformation = true
                    };
                }

                // If both a result set and an object id were given, this single-object request
                // replaces the paged one.
                if (objectId != Guid.Empty)
                {
                    rq = new ObjectListRequest
                    {
                        ObjectIds = new List<Guid>() { objectId },
                        ObjectType = objectType,
                        StartIndex = 1,
                        PageSize = 1,
                        IncludeFieldInformation = true
                    };
                }

                //fields/columns to display
                List<int> fields = new List<int>();

                // Only the configured display fields are requested, which keeps the returned
                // objects aligned with the columns that AddSettings exposes.
                foreach (DisplayField df in this._settings.DisplayFields)
                {
                    fields.Add(df.ItemType);
                }

                rq.Fields = fields;

                var results = this._requestManager.ObjectListRequest(rq);

                // A null response leaves the empty list in place.
                if (results != null)
                {
                    basicObjects = results.Objects;
                }
            }

            return basicObjects;
        }

        #endregion

        /// <summary>
        /// Call google url to validate captcha response. The Secret Key comes from AppSettings
        /// </summary>
        /// <param name="recaptchaResponse">response from captcha</param>
        /// <param name="clientIp"></param>
        /// <returns>"the object of the response"</returns>
        public JobListHelper.RecaptchaValidationResult recaptchaValidate(string recaptchaResponse, string clientIp)
        {
            // The secret, the token and the client IP are posted as form fields to Google's
            // siteverify endpoint. Network errors from WebClient propagate to the caller,
            // including JobSubmissionValid.
            var secretKey = ConfigurationManager.AppSettings["GoogleRecaptchaSecretKey"];

            using (var client = new WebClient())
            {
                //NameValueCollection :A collection of string keys and string values that can be accessed either with the key or with an index.
                var values = new NameValueCollection();
                values["secret"] = secretKey;
                values["response"] = recaptchaResponse;
                values["remoteip"] = clientIp;

                var response = client.UploadValues("https://www.google.com/recaptcha/api/siteverify", values);
                // The response bytes are decoded with Encoding.Default before the JSON is
                // deserialized into the result type.
                return JsonConvert.DeserializeObject<JobListHelper.RecaptchaValidationResult>(Encoding.Default.GetString(response));
            }
        }

        /// <summary>
        /// Structure to handle json fromat returned by google captha. Specified optional fields by JsonProperty attributes
        /// </summary>
        public class RecaptchaValidationResult
        {
            /// <summary>
            /// Succeeded starts as false, so a body without "success" reads as a failed check.
            /// </summary>
            public RecaptchaValidationResult()
            {
                this.Succeeded = false;
            }

            /// <summary>
            /// List of error codes if success is false
            /// </summary>
            [JsonProperty("error-codes")]
            public List<string> ErrorMessages { get; set; }

            /// <summary>
            /// Success/ Error flag
            /// </summary>
            [JsonProperty("success")]
            public bool Succeeded { get; set; }

            /// <summary>
            /// concatenates the list of error codes got from google captcha
            /// </summary>
            public string GetErrorMessagesString()
            {
                // Throws if ErrorMessages is null, so callers check it first, as
                // JobSubmissionValid does.
                return string.Join("<br/>", this.ErrorMessages.ToArray());
            }
        }
    }
}
