using System;
using System.Data;
using System.Drawing;
using MesaUtilities;
using Torlaro;
using Torlaro.RequestResponseParameters;

namespace Mesa
{
    /// <summary>
    /// The form designer's request that adds a field to the schema (its plug-in layouts, labels
    /// and colours go through MesaApi.Client).
    /// </summary>
    public partial class MesaApiUi
    {
        /// <summary>Adds a custom field (label, CTS data type, validations) to an object type's schema on the server.</summary>
        public string SchemaAddField(int objectType, string label, string ctsDataType, int validations)
        {
            DataTable changes = new DataTable(MesaSchema.SYSITEMS);
            changes.Columns.Add("objecttype", typeof(int));
            changes.Columns.Add("label", typeof(string));
            changes.Columns.Add("lookuptype", typeof(int));
            changes.Columns.Add("lookupoptions", typeof(int));
            changes.Columns.Add("bulktype", typeof(int));
            changes.Columns.Add("ctsdatatype", typeof(string));
            changes.Columns.Add("validations", typeof(int));
            changes.Columns.Add("required", typeof(bool));
            changes.Columns.Add("trackchanges", typeof(bool));
            changes.Rows.Add(objectType, label, -1, 0, 0, ctsDataType, validations, false, false);
            return SaveSchemaChanges(changes);
        }
    }
}
