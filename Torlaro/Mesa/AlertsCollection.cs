using System;
using System.Data;

namespace Mesa
{
    /// <summary>
    /// The activity reminders (alerts) of the user, fetched in full every twelve hours and
    /// incrementally in between: each fetch merges the changed reminders in.
    /// </summary>
    public class AlertsCollection
    {
        private DataTable _alerts;
        private bool _updated;

        /// <summary>When the reminders were last fetched in full (UTC).</summary>
        public DateTime FullRetrievalTime { get; set; } = DateTime.MinValue;

        /// <summary>When the reminders were last fetched (UTC); the next fetch asks for changes since.</summary>
        public DateTime LastRetrievalTime { get; set; } = DateTime.MinValue;

        /// <summary>The reminders, one row per activity; null before the first fetch.</summary>
        public DataTable Alerts
        {
            get { return _alerts; }
        }

        public void Clear()
        {
            _alerts = null;
            _updated = false;
            FullRetrievalTime = DateTime.MinValue;
            LastRetrievalTime = DateTime.MinValue;
        }

        /// <summary>
        /// Merges fetched reminders in: a reminder already held (same id) is replaced.
        /// </summary>
        public void Update(DataSet fetched)
        {
            if (fetched == null || fetched.Tables.Count == 0 || fetched.Tables[0].Rows.Count == 0)
            {
                return;
            }
            DataTable table = fetched.Tables[0];
            if (_alerts == null)
            {
                _alerts = table.Clone();
                string key = table.Columns.Contains("objectid") ? "objectid" : (table.Columns.Contains("id") ? "id" : null);
                if (key != null)
                {
                    _alerts.PrimaryKey = new DataColumn[] { _alerts.Columns[key] };
                }
            }
            _alerts.Merge(table, false, MissingSchemaAction.Add);
            _updated = true;
        }

        /// <summary>
        /// True when reminders arrived since the last call.
        /// </summary>
        public bool HasUpdates()
        {
            bool updated = _updated;
            _updated = false;
            return updated;
        }
    }
}
