using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System;
using System.Xml;
using C1.C1Report;
using Mesa;
using MesaUtilities;

namespace GartaTec
{
    /// <summary>
    /// This class represents a report object. It can represent a master report info reading a 
    /// report definition from a C1Report object or a MesaReportingSubreportingInfo row
    /// </summary>
    public class Report
    {
        #region Members
        private FindObject.FindObject _findobject;
        private MesaApiUi _mesaApiUi;
        private ReportInfo _reportInfo;
        private SubReportInfo _subReportInfo;
        private C1.C1Report.C1Report _c1report;
        private ReportRecordset _recordset;
        private Report _reportParent;
        private List<ReportField> _fields;
        private List<Report> _subreports;
        private Guid _criteria = Guid.Empty;
        private Guid _criteria2 = Guid.Empty;
        private Guid _objectID;
        private Guid _resultset;
        private int _objecttype;
        private static Dictionary<int, Type> _repRecordsetType;
        private bool _cleanUpOnClosing = true;
        /// <summary>
        /// Static field initializers run in textual order, so this call fills _repRecordsetType
        /// before any constructor runs. No instance code ever has to load the type map itself.
        /// </summary>
        private static bool _bRepRecordsetTypesLoaded = LoadReportRecordsetTypes();
        private List<SubReportInfo> _onetimeSubreportInfo;
        private bool _hideOnEmptySubreports;
        /// <summary>
        /// This is keyed by subreport ReportID and refilled for each detail section when empty
        /// subreports are hidden. OnStartSubReport takes recordsets from here instead of building
        /// them a second time.
        /// </summary>
        private Dictionary<int, ReportRecordset> _sectionsSubReportRecordsets = new Dictionary<int, ReportRecordset>();
        #endregion


        public Report()
        {
            InitVariables();
        }

        public Report(MesaApiUi mesaApiUi, ReportInfo reportInfo)
        {
            _mesaApiUi = mesaApiUi;
            _reportInfo = reportInfo;
            InitVariables();

        }

        /// <summary>
        /// This constructor is used to create subreports
        /// </summary>
        /// <param name="parent"></param>
        /// 
        public Report(MesaApiUi mesaApiUi, Report parent, SubReportInfo subReportInfo, C1.C1Report.C1Report c1report)
        {
            _mesaApiUi = mesaApiUi;
            _reportParent = parent;

            _c1report = c1report;
            _reportInfo = null;
            _subReportInfo = subReportInfo;

            if (subReportInfo != null)
            {
                _findobject = new FindObject.FindObject(subReportInfo.ObjectType, _mesaApiUi);
            }
        }

        /// <summary>
        /// Setting/getting this property will control if the criteria's we create at report subreport
        /// recordset creation will be deleted
        /// </summary>
        public bool CleanUpOnClosing
        {
            get { return _cleanUpOnClosing; }
            set { _cleanUpOnClosing = value; }
        }

        private bool AreSectionSubreportsEmpty()
        {
            // An empty dictionary counts as empty, so a row with no subreport recordset found is
            // hidden.
            foreach (KeyValuePair<int, ReportRecordset> keyValuePair in _sectionsSubReportRecordsets)
            {
                if (keyValuePair.Value.Count > 0)
                    return false;
            }

            return true;
        }

        private void GetSectionSubreportRecordsets()
        {
            if (_subreports == null)
                return;

            _sectionsSubReportRecordsets.Clear();

            foreach (Report subreport in _subreports)
            {
                // objectid is evaluated on this report's current row. Every subreport of the row
                // is keyed to the same parent object.
                Guid objectGuid = MesaUtilsBase.ParseGuid(Evaluate("objectid"));
                ReportRecordset recordset = null;

                bool foundSubreportRecordset = subreport.GetSubreportRecordset(objectGuid, subreport._subReportInfo, subreport._findobject,
                    subreport._fields,
                    ref subreport._criteria,
                    ref subreport._criteria2,
                    ref recordset);

                if (foundSubreportRecordset)
                {
                    // Add throws on a second subreport with the same ReportID in one section. The
                    // dictionary is cleared above for each row.
                    _sectionsSubReportRecordsets.Add(subreport._subReportInfo.ReportID, recordset);
                }

            }
        }

        private void OnStartSection(object sender, C1.C1Report.ReportEventArgs e)
        {
            // In hide-on-empty mode, each detail row builds all subreport recordsets for the
            // current objectid first. The row is shown only if at least one of them has records.
            if (e.Section == SectionTypeEnum.Detail && _hideOnEmptySubreports)
            {
                GetSectionSubreportRecordsets();
                _c1report.Sections.Detail.Visible = !AreSectionSubreportsEmpty();
            }
            if (e.Section == SectionTypeEnum.Detail && (int)ObjectTypes.Activities == _objecttype)
            {
                // check date range on sections
                RecordsetActivities ra = (RecordsetActivities)(_c1report.DataSource.Recordset as
                    ReportRecordset).VirtualRecordset;
                bool inRange = false;
                DateTime dateStart = DateTime.MinValue;
                DateTime dateEnd = DateTime.MinValue;

                _reportInfo.ActivityCriteria.DateRangeInfo.GetDateRange(out dateStart, out dateEnd);


                int weekdaysFilter;
                int weeksFilter;
                int monthsFilter;
                _reportInfo.ActivityCriteria.DateRangeInfo.GetWildCardDateRange(out weekdaysFilter, out weeksFilter, out monthsFilter);

                // An activity counts as in range when its span overlaps [dateStart, dateEnd]. It
                // must start on or before the end and end on or after the start. An activity that
                // starts before the range but runs into it still shows.
                if (ra.StartDateTime <= dateEnd)
                {
                    if (ra.EndDateTime >= dateStart)
                    {
                        bool inRangeByWildcards = false;

                        // The overlap alone is not enough. The section stays visible only when
                        // DateWildCards.InDateRange also returns true for the month, week and
                        // weekday filters.
                        if (!DateWildCards.InDateRange(monthsFilter, weeksFilter, weekdaysFilter, ra.StartDateTime, ra.EndDateTime))
                            inRangeByWildcards = true;

                        inRange = !inRangeByWildcards;
                    }

                }

                // This runs for every detail section. It can overwrite the visibility set above by
                // the hide-on-empty check, so the date test has the last word for activity
                // reports.
                _c1report.Sections.Detail.Visible = inRange;
            }
        }

        /// <summary>
        /// This property is set when the serializer deserialized a subreport info, 
        /// in the place of report it is set to the subreport so all subreports
        /// that are in the same section can be inspected for the filter to show or
        /// not for section
        /// </summary>
        public List<SubReportInfo> OneTimeSubreportInfo
        {
            set { _onetimeSubreportInfo = value; }
        }
        /// <summary>
        /// Initialize the class members.
        /// </summary>
        private void InitVariables()
        {
            _c1report = new C1.C1Report.C1Report();
            _subReportInfo = null;
        }

        /// <summary>
        /// Helper function that takes a dataset reporting definition and finds the subreport info for
        /// a given c1Report.
        /// </summary>
        /// <param name="dsSubReportsInfo"></param>
        /// <param name="c1report"></param>
        /// <param name="subReportInfo"></param>
        /// <returns></returns>
        public static bool GetSubReportInfo(DataSet dsSubReportsInfo, C1.C1Report.C1Report c1report, out SubReportInfo subReportInfo)
        {
            subReportInfo = null;
            // A Tag that is missing or not an integer becomes -1. It then matches only rows whose
            // objecttype also parses to -1.
            int objecttype = MesaUtilsBase.ParseInteger(c1report.Tag, -1);
            string name = c1report.ReportName;

            foreach (DataRow row in dsSubReportsInfo.Tables[0].Rows)
            {
                // we have a subreport info definition that has the same tag and name
                // therefore it is theoretically a match, both the c1report and the subreport info
                // are a match within the report
                if (MesaUtilsBase.ParseInteger(row["objecttype"], -1) == objecttype &&
                    MesaUtilsBase.ParseString(row["name"]) == name)
                {
                    subReportInfo = new SubReportInfo(row);
                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// This property give access to the C1Report object hold by this object.
        /// </summary>
        public object C1Report
        {
            get { return _c1report; }
        }

        /// <summary>
        /// This property gives access to the Mesa Report Document object.
        /// </summary>
        public object Document
        {
            get { return _c1report.Document; }
        }

        /// <summary>
        /// This property gives access to current object type.
        /// </summary>
        public int ObjectType
        {
            // The root report reads from _reportInfo and a subreport reads from _subReportInfo.
            // Calling this on a subreport built with null info throws.
            get { return _reportParent == null ? _reportInfo.ObjectType : _subReportInfo.ObjectType; }
        }

        /// <summary>
        /// This property gives access to current report id.
        /// </summary>
        public int ReportID
        {
            get { return _reportParent == null ? _reportInfo.ReportID : _subReportInfo.ReportID; }
        }

        /// <summary>
        /// This property gives access to current assigned query id.
        /// </summary>
        public int QueryID
        {
            get { return _reportParent == null ? _reportInfo.QueryID : _subReportInfo.QueryID; }
            // The setter writes into the shared info object, so the change is seen by anyone
            // holding that ReportInfo or SubReportInfo.
            set
            {
                if (_reportParent == null)
                    _reportInfo.QueryID = value;
                else
                    _subReportInfo.QueryID = value;
            }
        }


        /// <summary>
        /// If the master report was created with a selected object, this property can be used
        /// to specify the object guid.
        /// </summary>
        public Guid ObjectID
        {
            set { _objectID = value; }
        }

        /// <summary>
        /// Gives the possibility to the caller to pass guid for a resultId stored associated
        /// with the client session to the report.
        /// </summary>
        public Guid ResultsetID
        {
            set { _resultset = value; }
        }

        private SubReportInfo GetInheritedSubReportInfo(int objecttype)
        {
            // parent here compares the possible inherited subreportinfo
            foreach (Report subReport in _subreports)
            {
                if (subReport.ObjectType == objecttype)
                    return subReport._subReportInfo;
            }

            return null;
        }

        // now that we have loaded the subreports for the _subreports we can inherit the date ranges

        private void InheritSubReportCriteria()
        {
            // This runs only from the root and reaches just two levels. Grandchildren take the
            // date range and query id of the root's child that has the same object type.
            if (_reportParent != null)
                return;

            foreach (Report child in _subreports)
            {
                foreach (Report subreportchild in child._subreports)
                {
                    SubReportInfo subreportinfo = GetInheritedSubReportInfo(subreportchild.ObjectType);

                    if (subreportinfo != null)
                    {
                        // The DateRangeInfo instance is assigned, not copied, so later changes to
                        // either side show up in both.
                        subreportchild._subReportInfo.DateRangeInfo = subreportinfo.DateRangeInfo;
                        subreportchild._subReportInfo.QueryID = subreportinfo.QueryID;
                    }
                }
            }
        }


        /// <summary>
        /// Public function used to initialize a report. To construct a report you must have
        /// a valid mesaudi object and a valid report info or an error occur.
        /// </summary>
        /// <returns></returns>
        public bool Initialize()
        {
            // The order matters. Fields are read from the loaded definition, the recordset is
            // built from those fields, and the subreports are created from the report's field
            // list.
            if (!LoadDefinition())
                return false;

            if (!LoadFields())
                return false;

            if (!CreateMainReportRecordSet())
                return false;

            if (!this.LoadSubReports())
                return false;

            // after the subreports have been loaded and their date range information
            // created then we can "inherit" the modified dates from the parent
            // but only if this call is from the root
            // this will allow us to show within the subreport only the corresponding
            // records based on the dates
            // example, we have 5 contacts, 5 activities, creation date of
            // 5/1-6/1 this would load all contact records
            // and then based on the inherited date for the subreport, only 5 activities
            // from 5/1-6/1 would show within the subreport
            if (_reportParent == null)
                InheritSubReportCriteria();


            return true;
        }

        private string GetSubTypesString(ReportActivityTypes subtypes)
        {
            List<SchemaSubType> _lsst = null;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            switch (subtypes)
            {
                // Both returns an empty string, which the criteria call treats as no subtype
                // filter.
                case ReportActivityTypes.Both:
                    return string.Empty; // return an empty string, no sub types to filter by
                case ReportActivityTypes.Appointment:
                    _lsst = _mesaApiUi.Schema.SubTypeArrayGet(
                        (Int32)ObjectTypes.Activities,
                        1,   //subtype = appointments
                        MesaSchema.SubTypeDepth.Leaves,
                        true);
                    break;
                case ReportActivityTypes.Task:
                    _lsst = _mesaApiUi.Schema.SubTypeArrayGet(
                        (Int32)ObjectTypes.Activities,
                        2,   //subtype = tasks
                        MesaSchema.SubTypeDepth.Leaves,
                        true);
                    break;
            }

            // return a command delimited list of subtypes
            foreach (SchemaSubType _sst in _lsst)
            {
               if( sb.Length > 0 )
                   sb.Append(",");

                sb.Append(_sst.Id.ToString());
            }

            return sb.ToString();
        }

        private string GetPrioritiesFilter(int priorities)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // When all three priorities are set the filter is returned empty, meaning no priority
            // filtering at all. When none are set it is empty too.
            if ((priorities & (int)ActivityPriorities.Low) > 0 && (priorities & (int)ActivityPriorities.Normal) > 0 && (priorities & (int)ActivityPriorities.High) > 0)
            {
                return string.Empty; // we have all the priorities selected, don't use the filter then
            }

            // Priorities are emitted in Low, Normal, High order with the codes 0, 1 and 2. For
            // example, Low plus High gives "0,2".
            if ((priorities & (int)ActivityPriorities.Low) > 0)
            {
                sb.Append("0");
            }

            if ((priorities & (int)ActivityPriorities.Normal) > 0)
            {
                if (sb.Length > 0)
                    sb.Append(",");

                sb.Append("1");
            }

            if ((priorities & (int)ActivityPriorities.High) > 0)
            {
                if (sb.Length > 0)
                    sb.Append(",");

                sb.Append("2");
            }

            return sb.ToString();
        }

        private string GetSortByArgs()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string[] sortfields = { "__cbSort1__", "__cbSort2__", "__cbSort3__" };

            foreach (string sortfield in sortfields)
            {
                // Only the three fixed sort slots are read, in order. A slot that is missing or
                // has empty text adds nothing, so the result may hold zero to three entries.
                if (_c1report.Fields.Contains(sortfield) && !string.IsNullOrEmpty(_c1report.Fields[sortfield].Text))
                {
                    // Every "f_" is removed before splitting on '_'. For example, "f_12_34" gives
                    // two parts and becomes "12,-1,34;", and "f_1_2_3" becomes "1,2,3;". A chain
                    // with any other number of parts adds nothing.
                    string[] fieldchain = _c1report.Fields[sortfield].Text.Replace("f_","").Split('_');

                    if (fieldchain.Length == 2)
                        sb.AppendFormat("{0},-1,{1};", fieldchain[0], fieldchain[1]);

                    if (fieldchain.Length == 3)
                        sb.AppendFormat("{0},{1},{2};", fieldchain[0], fieldchain[1], fieldchain[2]);
                }
            }

            return sb.ToString();
        }

        private string GetSortOrderArgs()
        {
            string args = string.Empty;
            string[] sortfields = { "__cbSort1__", "__cbSort2__", "__cbSort3__" };

            foreach (string sortfield in sortfields)
            {
                if (_c1report.Fields.Contains(sortfield))
                {
                    // Each sort slot that exists adds one entry, and a slot without a Tag adds
                    // "0;". Slots that do not exist add nothing. For example, three slots where
                    // only the second has Tag 1 give "0;1;0;".
                    if (_c1report.Fields[sortfield].Tag == null)
                        args += "0;";
                    else
                        args += _c1report.Fields[sortfield].Tag + ";";
                }
            }

            return args;
        }

        /// <summary>
        /// Returns a list of fieldchains that have a custom report text.
        /// These will not be a part of the report field definition, we need
        /// to populate the virtual recordset as an additional declared field.
        /// The m_context.Events object will handle the custom fields.
        /// </summary>
        /// <returns></returns>
        private List<string> GetCustomFields()
        {
            List<string> list = new List<string>();

            for (int i = 0; i < _c1report.Fields.Count; i++)
            {
                string fieldChain = _c1report.Fields[i].Text;

                if (!string.IsNullOrEmpty(fieldChain) && fieldChain.StartsWith("Custom") && !list.Contains(fieldChain))
                {
                    list.Add(fieldChain);
                }
            }

            return list;
        }

        /// <summary>
        /// Function called by the main report to initialize a virtual recordset that will
        /// be associated with the c1report object.
        /// </summary>
        /// <returns></returns>
        public virtual bool CreateMainReportRecordSet()
        {
            // create a virtual retrieverdataaccess recordset and wrap it into a recordset
            // associated with the creport

            // this function will only be called for the main report
            if (_reportParent != null)
                return true;

            // An object type missing from the map falls back to the plain VirtualRecordset. A type
            // mapped to null makes the report fail here.
            Type virtreptype = typeof(VirtualRecordset);

            if (_repRecordsetType.ContainsKey(_reportInfo.ObjectType))
            {
                virtreptype = _repRecordsetType[_reportInfo.ObjectType];

                if (null == virtreptype)    // if we don't have a valid virtual recordset type
                    return false;       // we fail
            }

            Guid unique = Guid.Empty;
            DateTime dtStart = default(DateTime);
            DateTime dtEnd = default(DateTime);
            MesaUtils.GetDateRange(ref dtStart, ref dtEnd, DateRange.AllTime);
            _criteria = Guid.Empty;
            unique = Guid.Empty;


            if ((int)ObjectTypes.Activities == _reportInfo.ObjectType)
            {
                // if filtered, run a query just on activities - this will save processing time in the virtual
                // receordset.
                System.Text.StringBuilder sbRepIDList = new System.Text.StringBuilder();
                string sSubTypesCriteria = string.Empty;
                string sPriorityCriteria = string.Empty;
                // Only JustMe sets the unique user guid. SelectedUsers instead sends a
                // comma-separated guid list, and any other choice sends neither.
                switch (_reportInfo.ActivityCriteria.ScheduledFor)
                {
                    case ReportActivitiesScheduledFor.JustMe:
                        unique = _mesaApiUi.GetCurrentUserNameType().GuidId;
                        break;
                    case ReportActivitiesScheduledFor.SelectedUsers:
                        {
                            foreach (Guid repGuid in _reportInfo.ActivityCriteria.UserList)
                            {
                                if (sbRepIDList.Length > 0)
                                    sbRepIDList.AppendFormat(",{0}", repGuid.ToString());
                                else
                                    sbRepIDList.Append(repGuid.ToString());
                            }
                        }

                        break;
                }

                sSubTypesCriteria = GetSubTypesString(_reportInfo.ActivityCriteria.Type);
                sPriorityCriteria = GetPrioritiesFilter(_reportInfo.ActivityCriteria.Priorities);
                DateTime dtStart2 = DateTime.MinValue;
                DateTime dtEnd2 = DateTime.MinValue;

                _reportInfo.ActivityCriteria.DateRangeInfo.GetDateRange(out dtStart2, out dtEnd2);

                if (_reportInfo.ActivityCriteria.DateRangeInfo.DateRange != DateRange.AllTime)
                {
                    // The server query is widened by one day on each side, so a range from day D
                    // to day E is queried as D-1 to E+1. The exact cut is then made per section in
                    // OnStartSection. The MinValue and MaxValue guards are needed because AddDays
                    // past either limit throws ArgumentOutOfRangeException.
                    if (dtStart2 != DateTime.MinValue)
                        dtStart2 = dtStart2.AddDays(-1);
                    if (dtEnd2 != DateTime.MinValue && dtEnd2 != DateTime.MaxValue)
                        dtEnd2 = dtEnd2.AddDays(1);
                }

                _mesaApiUi.ReportingRunActivitiesCriteria(_reportInfo.ActivityCriteria.ShowInactive, _reportInfo.ActivityCriteria.ShowCompleted,
                    sbRepIDList.ToString(), sSubTypesCriteria, sPriorityCriteria, dtStart2, dtEnd2, out _criteria);
            }
            else
            {
                ReportQuery query = new ReportQuery(_mesaApiUi, _findobject);
                // This runs the stored report conditions. The result ID becomes the criteria that
                // Close later clears.
                query.LoadReportConditions(_reportInfo.ReportID, false, true);
                query.RunQueryConditions();
                _criteria = query.ResultsID;
               
            }


            try
            {
                VirtualRecordset vr =
                    (VirtualRecordset)Activator.CreateInstance(virtreptype, new ClientRetrieverDataAccess(_mesaApiUi),
                                                               _reportInfo.ObjectType, _fields, _reportInfo.QueryID,
																_findobject.Fields, _objectID, _resultset, unique, string.Empty, string.Empty,
                                                               _criteria, Guid.Empty, dtStart, dtEnd, ActiveObjects.Active, 
                                                               GetSortByArgs(), GetSortOrderArgs());
                _recordset = new ReportRecordset(vr);

                
                
                // need to add custom fields
                List<string> customs = GetCustomFields();
                // Custom text fields are not in _fields. They have to be declared on the virtual
                // recordset before Initialize, or the report could not bind them.
                vr.AddVirtualFields(customs);

                _recordset.Initialize();

                _c1report.DataSource.Recordset = _recordset;
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates and initializes the subreports found in the report fields.
        /// </summary>
        /// <returns></returns>
        public virtual bool LoadSubReports()
        {
            if (_subreports == null)
                _subreports = new List<Report>();

            DataSet dsSubReportsInfo = new DataSet();

            // Only the root asks with true, which selects the root-level subreport info set.
            _mesaApiUi.ReportingGetSubreportInfo(ReportID, ref dsSubReportsInfo, _reportParent == null ? true : false);

            foreach (C1.C1Report.Field field in _c1report.Fields)
            {
                // loop throuh the fields collection searching for fields that
                // have an associated report
                if (field.Subreport != null)
                {
                    SubReportInfo subReportInfo;

                    // Extract and pass subreport info to the constructor, base date range
                    // off of main report if neccessary
                    if (!GetSubReportInfo(dsSubReportsInfo, field.Subreport, out subReportInfo))
                        return false;

                    // One-time infos replace the stored info when their ReportID matches. This
                    // lets a caller override filters without saving them.
                    if (_onetimeSubreportInfo != null && subReportInfo != null)
                    {
                        foreach (SubReportInfo info in _onetimeSubreportInfo)
                        {
                            if (info.ReportID == subReportInfo.ReportID)
                            {
                                subReportInfo = info;
                                break;
                            }
                        }
                    }

                    Report subrep = new Report(_mesaApiUi, this, subReportInfo, field.Subreport);

              
                    // The handlers are bound to the new child instance, so each subreport field
                    // fills and closes its own recordset.
                    field.Subreport.StartReport += new EventHandler(subrep.OnStartSubReport);

                    // default handler
                    field.Subreport.EndReport += new EventHandler(subrep.OnEndSubReport);

                    // Initialize recurses, so nested subreports are loaded depth first. A failed
                    // subreport fails the whole report.
                    if (!subrep.Initialize())
                        return false;

                    _subreports.Add(subrep);
                }
            }

            return true;
        }

        /// <summary>
        /// Parses the report definition and extract the field name using xml inquiry.
        /// </summary>
        /// <param name="xmldoc"></param>
        /// <returns></returns>
        private bool LoadDefinition()
        {
            // Subreport definitions come embedded in the parent's C1Report, so only the root loads
            // a definition.
            if (_reportParent != null)
                return true;

            try
            {
                string rxml = string.Empty; //Url encoded xml used for loading report definition...
                _mesaApiUi.ReportingGetDefinition(_reportInfo.ReportID, out rxml);

                XmlDocument xmldoc = new XmlDocument();

                xmldoc.LoadXml(rxml);

                string docName = string.Empty;

                // get the report name
                foreach (XmlNode node in xmldoc.GetElementsByTagName("Report")[0].ChildNodes)
                {
                    if (node.Name == "Name")
                    {
                        docName = node.InnerText;
                        break;
                    }
                }

                // load the configuration into the c1report instance
                _c1report.Load(xmldoc, docName);

                if (_reportParent == null)
                {
                    // CanShrink on the detail section doubles as the switch for hiding rows whose
                    // subreports are all empty.
                    _hideOnEmptySubreports = _c1report.Sections.Detail.CanShrink;
                }


                _objecttype = MesaUtilsBase.ParseInteger(_c1report.Tag, -1);

                // The StartSection handler is attached only when one of the two section checks
                // applies. This avoids per-row work for other reports.
                if (_hideOnEmptySubreports || (int)ObjectTypes.Activities == _objecttype)
                {
                    _c1report.StartSection += OnStartSection;
                }
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e);
                return false;
            }

            return true;
        }

        public static bool IsFieldAllowed(FindObject.Field field)
        {
            // An empty chain or a single segment that does not start with '[' is allowed. Any
            // chain with a comma is rejected.
            if (field.Chain.Length == 0)
                return true;

            string[] segments
                = field.Chain.Split(',');

            if (segments.Length == 1 && segments[0][0] != '[')
                return true;

            return false;
        }

        /// <summary>
        /// This function is used to create the list of reportfields associated with the reportinfo member.
        /// The reportfield holds the fieldchain association and if the field is a fieldroot type or not.
        /// If we have a fieldroot for example for contact.contactName, we should see corporateID not on
        /// this list, only on expanded binded field name (the name is class mask filtered).
        /// </summary>
        /// <returns></returns>
        private bool LoadFields()
        {
            if (_fields == null)
                _fields = new List<ReportField>();

            Dictionary<string, ReportField> list = new Dictionary<string, ReportField>();
            // there is horrible possibility that FindObject is not initialized if this is the slave..
            if (_findobject == null)
                _findobject = new FindObject.FindObject(ObjectType, _mesaApiUi);

            // activities object in recordset generator will return an IMesaId, which
            // we will not know about, since the interface has no properties attached
            // to it.  However the c1report will report this in the fields as something we need.
            // if we create these fields....the recordset generator will fail, the contactid
            // won't be in the f_ recordset, since we never added it.
            // So right up front I'm bypassing this and will add that recenttask guid
            // to the eventargs within the OnFetchData
            if ((int)ObjectTypes.Activities == ObjectType)
                return true;

            try
            {
                foreach (FindObject.Field field in _findobject.Fields)
                {
                    // not root fields means any field that has no definition in the objectfielddefinition, therefore
                    // it did not make it into the field list ddobjectfieldcollection
                    if (IsFieldAllowed(field))
                    {
                        ReportField rfield = new ReportField(field);
                        // Add throws on a duplicate column name. The catch below turns that into a
                        // false return.
                        list.Add(rfield.ColumnName, rfield);
                    }
                }

                // now we need to enumerate the fields that we have in the c1report and
                // to use only those fields that are associated with an actual fieldname
                foreach (C1.C1Report.Field field in _c1report.Fields)
                {
                    // Only "f_" fields that exist in the find object are kept. Each is kept once,
                    // in the order it appears in the report.
                    if (field.Text != null && field.Text.StartsWith("f_")
                        && list.ContainsKey(field.Text) && !_fields.Contains(list[field.Text]))
                    {
                        _fields.Add(list[field.Text]);
                    }
                }
            }
            catch (Exception e)
            {
                CustomExceptionHandler.HandleException(e);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Wrapper for the render function.
        /// </summary>
        public void Render()
        {
            _c1report.Render();
        }

        /// <summary>
        /// This function is used to select a "unique" virtual recordset based on the object type 
        /// that was initialized for the report. 
        /// <remarks>We do not want to have a boat load duplicate VirtualRecordsetClass, only one
        /// object type only, for multiple report objects.</remarks>
        /// </summary>
        /// <returns></returns>
        private static bool LoadReportRecordsetTypes()
        {
            _repRecordsetType = new Dictionary<int, Type>();

            _repRecordsetType.Add((int)ObjectTypes.Activities, typeof(RecordsetActivities));
            _repRecordsetType.Add((int)ObjectTypes.Contacts, typeof(RecordsetContacts));
            _repRecordsetType.Add((int)ObjectTypes.Companies, typeof(RecordsetCompanies));
            _repRecordsetType.Add((int)ObjectTypes.Asset, typeof(RecordsetAssets));
            _repRecordsetType.Add((int)ObjectTypes.Leads, typeof(RecordsetLeads));

            return true;
        }
        /// <summary>
        /// C1Report eval evaluates report style vars like 
        /// mesaevalguid(pagenumber) and mesaeval(reportname)
        /// These are style sheet like word processor command macros
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public object Evaluate(string expression)
        {
            return _c1report.Evaluate(expression);
        }

        /// <summary>
        /// This function call the cancel method. The MRT will the return error when status() 
        /// is called.
        /// </summary>
        /// <returns></returns>
        public bool Cancel()
        {
            // A report that is not rendering is left alone and false is returned.
            if (!_c1report.IsBusy)
                return false;

            _c1report.Cancel = true;
            return true;
        }

        /// <summary>
        /// This function will perform the necessary cleanup. It will clear any Server criteria
        /// generated for the active report or subreport objects.
        /// </summary>
        public void Close()
        {
            // When CleanUpOnClosing is false the server result sets are kept. Subreports are still
            // closed, each by its own flag.
            if (_cleanUpOnClosing)
            {
                if (_recordset != null)
                {
                    _recordset.Close();
                }

                // The result sets are cleared on the server because they stay alive with the
                // client session.
                if (_criteria != Guid.Empty)
                    _mesaApiUi.FindClearResults(_criteria);

                if (_criteria2 != Guid.Empty)
                    _mesaApiUi.FindClearResults(_criteria2);
            }

            // Closing recurses through every nested subreport. A report whose Initialize failed
            // before LoadSubReports has no subreport list.
            if (_subreports == null)
                return;

            foreach (Report sub in _subreports)
            {
                sub.Close();
            }
        }

        private bool IsActivityFilterSet(SubReportInfo subReportInfo)
        {
            // The filter counts as unset only when both types are allowed and the range is all
            // time. Any other combination triggers the activity criteria query.
            if (subReportInfo.ActivityType == ReportActivityTypes.Both &&
                subReportInfo.DateRangeInfo.DateRange == DateRange.AllTime)
            {
                return false; // filter not set
            }
            else
            {
                return true; // we have a filter set
            }
        }

        private bool GetSubreportRecordset(Guid objectid, SubReportInfo subReportInfo, FindObject.FindObject findobject, List<ReportField> fields, ref Guid criteria, ref Guid criteria2, ref ReportRecordset recordset)
        {
            Type virtreptype = typeof(VirtualRecordset);

            if (_repRecordsetType.ContainsKey(subReportInfo.ObjectType))
                virtreptype = _repRecordsetType[subReportInfo.ObjectType];

            if (null == virtreptype)    // if we don't have a valid virtual recordset type
                return false;       // we failed


            DateTime dtStart = DateTime.MinValue;
            DateTime dtEnd = DateTime.MinValue;

            VirtualRecordset vr;

            // The activity criteria and the stored query only run while the criteria is still
            // empty. Because it is passed by ref, the first run's result ID is reused for every
            // later section of this subreport. Close clears it once at the end.
            if ((int)ObjectTypes.Activities == subReportInfo.ObjectType && IsActivityFilterSet(subReportInfo) &&
                criteria == Guid.Empty)
            {
                // if filtered, run a query just on activities - this will save processing time in the virtual
                // receordset.
                string sSubTypesCriteria = GetSubTypesString(subReportInfo.ActivityType);
                subReportInfo.DateRangeInfo.GetDateRange(out dtStart, out dtEnd);

                _mesaApiUi.ReportingRunActivitiesCriteria(false, false, string.Empty,
                    sSubTypesCriteria, string.Empty, dtStart, dtEnd, out criteria);
            }
            else if (criteria == Guid.Empty && subReportInfo.QueryID != -1)
            {
                ReportQuery query = new ReportQuery(_mesaApiUi, findobject, subReportInfo.QueryID);
                query.RunStoredQuery();
                criteria = query.ResultsID;
            }

            // after we run the query then set the datetime's
            MesaUtils.GetDateRange(ref dtStart, ref dtEnd, DateRange.AllTime);

            // Special case, 
            if ((int)ObjectTypes.Activities == subReportInfo.ObjectType)
            {
                dtEnd = DateTime.Today;
                dtStart = dtEnd.AddDays(-30);
            }

            if (subReportInfo.DateRangeInfo.DateRange != DateRange.AllActivities)
            {
                subReportInfo.DateRangeInfo.GetDateRange(out dtStart, out dtEnd);
            }


            // The subreport recordset is tied to the parent row through objectid rather than a
            // stored query id. That is why -1, null and empty guids are passed where the main
            // report passes its own values.
            vr = (VirtualRecordset)Activator.CreateInstance(virtreptype, new ClientRetrieverDataAccess(_mesaApiUi),
                subReportInfo.ObjectType, fields, -1, null, Guid.Empty, Guid.Empty, objectid, string.Empty, string.Empty,
                criteria, criteria2, dtStart, dtEnd, subReportInfo.ActiveStatus, GetSortByArgs(), GetSortOrderArgs());
            recordset = new ReportRecordset(vr);

            recordset.Initialize();

            return true;
        }

        /// <summary>
        /// This is the event handler associated with the subreport. This OnStartReport will
        /// verify the master field objectid value and either create a subreport recordset or
        /// prepare for cancelation of the subreport objects.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStartSubReport(object sender, EventArgs e)
        {
            // we have an assumption:
            // that a subreport will always have a parent report that
            // is not null
            Guid objectid = MesaUtilsBase.ParseGuid(_reportParent.Evaluate("objectid"));

            if (Guid.Empty == objectid)
                return;

            // When the parent already built this recordset for the current section (hide-on-empty
            // mode), it is reused. This avoids a second server query per row.
            if (_reportParent._sectionsSubReportRecordsets.ContainsKey(_subReportInfo.ReportID))
            {
                _recordset = _reportParent._sectionsSubReportRecordsets[_subReportInfo.ReportID];
            }
            else if (!GetSubreportRecordset(objectid, 
                _subReportInfo, 
                _findobject, 
                _fields,
                ref _criteria, 
                ref _criteria2,
                ref _recordset))
            {
                return;
            }

            // An empty recordset hides the header, detail and footer, so the subreport takes no
            // space for rows without related records.
            bool showSubReport = _recordset.Count <= 0 ? false : true;

            // if no records selected...don't show subreports
            _c1report.Sections.Header.Visible = showSubReport;
            _c1report.Sections.Detail.Visible = showSubReport;
            _c1report.Sections.Footer.Visible = showSubReport;

            if (_recordset.Count != 0)
            {
                // cancel field eval of subreports, the report generator will
                // evaluate all fields in the correct order for us
                _c1report.DataSource.Recordset = _recordset;    //we are resetting the recordset of the subreport to the appropriate recordset
            }
        }

        private void CalculateSubtotals()
        {
            // Only opportunity subreports add to the total. Convert.ToInt32 throws when the Tag is
            // not numeric, unlike the ParseInteger calls elsewhere.
            if (Convert.ToInt32(_c1report.Tag) == (int)ObjectTypes.Opportunities)
            {
                string potentialSubTotal = "Potential subtotal *";
                string potentialGrandTotal = "Potential grand total *";
                // these fields and their logic have to exist, in this subreport. 
                if (!_reportParent._c1report.Fields.Contains(potentialGrandTotal)
                    || !_c1report.Fields.Contains(potentialSubTotal))
                    return;

                // A blank subtotal means the subreport had nothing to add, so the grand total is
                // left as is.
                if (_c1report.Fields[potentialSubTotal].Value.ToString() == string.Empty)
                    return;   //not all fields are populated

                // The first subreport to reach this point seeds the parent's grand total with 0.0
                // so it can be added to.
                if (_reportParent._c1report.Fields[potentialGrandTotal].Value == null)
                    _reportParent._c1report.Fields[potentialGrandTotal].Value = 0.0;

                bool success = true;
                double parentOpportunityTotal =
                    MesaUtilsBase.ParseDouble(_reportParent._c1report.Fields[potentialGrandTotal].Value, out success);
                if (!success)
                    return;

                double subReportOpportunityValue =
                    MesaUtilsBase.ParseDouble(_c1report.Fields[potentialSubTotal].Value, out success);
                if (!success)
                    return;

                //calculate the grand total
                parentOpportunityTotal += subReportOpportunityValue;
                _reportParent._c1report.Fields[potentialGrandTotal].Value = parentOpportunityTotal;
            }
        }
        /// <summary>
        /// This function will close the recordset and un-initialize some asql objects for the
        /// subreport._recordset.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEndSubReport(object sender, EventArgs e)
        {
            // A subreport whose start handler returned early may never have had a recordset, so
            // there is nothing to close or total.
            if (_recordset != null)
            {
                // Subtotals have to be read before the recordset is closed, because they come from
                // this subreport's field values.
                CalculateSubtotals();
                _recordset.Close();
            }
        }
    }
}
