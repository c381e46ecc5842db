/*
 * Sort criteria for audit log listings: the constructors pass the column and direction to
 * TorlaroSortCriteria, and VALIDCOLUMNS gives the allowed column names.
 */
using System;
using System.Security.Permissions;

namespace Mesa
{
    [Serializable]
    public class AuditLogSortCriteria : TorlaroSortCriteria
    {
        public AuditLogSortCriteria() { }
        public AuditLogSortCriteria(string sortColumn) : base(sortColumn) { }
        public AuditLogSortCriteria(string sortColumn, MesaUtilities.SortDirection sortDirection) : base(sortColumn, sortDirection) { }
        public override string[] VALIDCOLUMNS
        {
            // A new array is built on each read, so changing a returned array never affects later
            // reads.
            get { return new string[]{
                "name",
                "typename",
                "modificationdate",
                "oldvaluetext",
                "newvaluetext",
                "fieldlabel",
                "username",
            };
            }
        }
    }
}
