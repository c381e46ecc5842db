/*---------------------------------------------------------

ReportQuery.cs

---------------------------------------------------------*/

using System;
using System.Collections.Generic;

using Mesa;
using FindObject;
using MesaUtilities;

namespace GartaTec
{
    /// <summary>
    /// Builds and runs a find query through MesaApiUi, taking its conditions from report criteria,
    /// a stored query or the caller, and keeps the result set ID in ResultsID.
    /// </summary>
    class ReportQuery
    {

        // Local member attributes
        // -----------------------

        private MesaApiUi _mesaApiUi;
        private FindObject.FindObject _findobject;
        /// <summary>
        /// _status and _classes keep their defaults (null and empty) unless RunStoredQuery loads
        /// them, so the other paths build filters from those defaults.
        /// </summary>
        private ActiveObjects _status;
        /// <summary>
        /// Set only by reference through Find, so it stays Guid.Empty until a query has run.
        /// </summary>
        private Guid _resultsID;
        public Guid ResultsID { get { return _resultsID; } }
        /// <summary>
        /// -1 means no stored query; only the three-argument constructor sets another value, and
        /// RunStoredQuery refuses -1.
        /// </summary>
        private int _queryID = -1;
        private List<Condition> _conditions = new List<Condition>();
        private string _classes = String.Empty;


        // Constructors 
        // ------------

        public ReportQuery(MesaApiUi mesaApiUi, FindObject.FindObject findobject, int queryID)
        {
            _mesaApiUi = mesaApiUi;
            _findobject = findobject;
            _queryID = queryID;
        }

        public ReportQuery(MesaApiUi mesaApiUi, FindObject.FindObject findobject)
        {
            _mesaApiUi = mesaApiUi;
            _findobject = findobject;
        }

        // Public methods
        // --------------

        public bool LoadReportConditions(int reportID, bool bSubreport, bool bDefault)
        {
            // Replaces _conditions with the criteria read for the report; true is returned
            // whatever was read.
            _mesaApiUi.ReportingGetCriteria(
                reportID, bSubreport, bDefault, _findobject,
                out _conditions);

            return true;
        }

        public bool RunQueryConditions()
        {
            // With no conditions there is nothing to search on, so Find is not called.
            if (_conditions.Count == 0)
            {
                return false;
            }

            string arguments = FindObjectWorker.BuildArgumentList(_findobject.ObjectType, _conditions);
            string filters = FindObjectWorker.BuildFilterList(_status, _classes);

            int resultsCount = 0;

            // Find writes the new result set ID into _resultsID; the count it returns is not kept.
            _mesaApiUi.Find(arguments, filters, 500, ref _resultsID, ref resultsCount);

            return true;
         }

        public bool RunQueryConditions(List<Condition> conditions)
        {
            // The supplied list replaces the stored conditions and stays in use for later calls.
            _conditions = conditions;
            return RunQueryConditions();
        }

        public bool RunStoredQuery()
        {
            if (_queryID == -1 || _findobject == null)
            {
                return false;
            }

            // Loads the conditions, status and classes together, so the filters built next reflect
            // the stored query.
            _mesaApiUi.DataViewQueryRead(_queryID, _findobject,
                out _conditions, out _status, out _classes);

            return RunQueryConditions();
        }

    }
}
