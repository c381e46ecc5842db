/*
 * Gathers O365EventInstance objects into a set and writes them to a seven-column DataTable, one
 * row per distinct instance. The series master iCal UID is held once on the table, not per
 * instance, and is copied into every row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MesaUtilities;

namespace Mesa.DbTableTypes
{
    /// <summary>
    /// Information about a list of Office 365 RecurringEvent Occurrence objects 
    /// </summary>
    public class CbO365EventInstancesTable : ITableSqlParameter
    {

        public string TypeName
        {
            get
            {
                return "CbO365EventInstancesTable";
            }
        }

        /// <summary>
        /// Duplicates are judged by O365EventInstance equality; without an override that is
        /// reference equality.
        /// </summary>
        private HashSet<O365EventInstance> Instances { get; } = new HashSet<O365EventInstance>();
        /// <summary>
        /// Neither constructor sets this, so it must be assigned before ToDataTable for the
        /// seriesMasterICalUid column to carry a value.
        /// </summary>
        public string SeriesMasterICalUid { get; set; }

        public CbO365EventInstancesTable()
        {
            // Intentionally blank
        }

        public CbO365EventInstancesTable(IEnumerable<O365EventInstance> instances)
        {
            if (instances == null)
            {
                return;
            }

            Instances.UnionWith(instances);
        }

        /// <summary>
        /// Returns false if an equal instance is already held.
        /// </summary>
        public bool Add(O365EventInstance instance)
        {
            return Instances.Add(instance);
        }

        public DataTable ToDataTable()
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("eventId", typeof(String));
            ret.Columns.Add("iCalUid", typeof(String));
            ret.Columns.Add("seriesMasterEventId", typeof(String));
            ret.Columns.Add("seriesMasterICalUid", typeof(String));
            ret.Columns.Add("recurrenceIndex", typeof(int));
            ret.Columns.Add("syncDate", typeof(DateTime));
            ret.Columns.Add("occurrenceDate", typeof(DateTime));

            foreach (O365EventInstance c in Instances)
            {
                // Every row shares the table's SeriesMasterICalUid, while the other six values
                // come from the instance itself.
                ret.Rows.Add(c.EventId, c.ICalUid, c.SeriesMasterEventId, SeriesMasterICalUid, c.RecurrenceIndex, c.SyncDate, c.OccurrenceDate);
            }

            return ret;
        }
    }
}
