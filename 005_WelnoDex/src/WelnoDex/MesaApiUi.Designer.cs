using System;
using System.Data;
using System.Drawing;
using MesaUtilities;
using Torlaro;
using Torlaro.RequestResponseParameters;

namespace Mesa
{
    /// <summary>
    /// The form designer's requests: the stored layouts of custom forms (plug-ins) and the field
    /// labels and form colours it writes back to the schema.
    /// </summary>
    public partial class MesaApiUi
    {
        /// <summary>The stored layout (design file) of a plug-in of a custom form; "" when none.</summary>
        public string RetrieveCustomPlugIn(int customPlugInId, string plugInName, out string designFile)
        {
            designFile = string.Empty;
            try
            {
                CBRequest request = BuildRequest(RequestType.Get, RequestMethodId.RetrieveCustomPlugIn, 2);
                request.SetRequestParam(0, customPlugInId);
                request.SetRequestParam(1, plugInName);
                CBResponse response;
                if (Request(request, 1, out response))
                {
                    designFile = MesaUtilsBase.ParseString(response.GetRequestParam(0));
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Saves the layout of a plug-in as a custom form of the object type (-1: a new one);
        /// newId is the custom form's id the server returns.
        /// </summary>
        public string SaveCustomPlugIn(int customPlugInId, int objectType, string plugInName, string description, string designFile, out int newId)
        {
            newId = -1;
            try
            {
                CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.SaveCustomPlugIn, 5);
                request.SetRequestParam(0, customPlugInId);
                request.SetRequestParam(1, objectType);
                request.SetRequestParam(2, plugInName);
                request.SetRequestParam(3, description);
                request.SetRequestParam(4, designFile);
                CBResponse response;
                if (Request(request, 1, out response))
                {
                    newId = MesaUtilsBase.ParseInteger(response.GetRequestParam(0), -1);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Drops the stored layout of a plug-in of a custom form.</summary>
        public string ResetCustomPlugIn(int customPlugInId, string plugInName)
        {
            try
            {
                CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.ResetCustomPlugIn, 2);
                request.SetRequestParam(0, customPlugInId);
                request.SetRequestParam(1, plugInName);
                Request(request);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Renames a field: its label in the schema (sysitems), on the server and here.</summary>
        public string SchemaSetItemLabel(int objectType, int itemType, string label)
        {
            DataTable changes = new DataTable(MesaSchema.SYSITEMS);
            changes.Columns.Add("objecttype", typeof(int));
            changes.Columns.Add("type", typeof(int));
            changes.Columns.Add("label", typeof(string));
            DataRow row = changes.Rows.Add(objectType, itemType, string.Empty);
            changes.AcceptChanges();
            row["label"] = label ?? string.Empty;
            string err = SaveSchemaChanges(changes);
            if (err.Length == 0)
            {
                Schema.ApplySchemaChanges(changes, false);
                Schema.InitMesaItemList();
            }
            return err;
        }

        /// <summary>Sets the colour of an object type's forms (sysobjects color1, as ARGB).</summary>
        public string SchemaSetPluginColor(int objectType, Color color)
        {
            DataTable changes = new DataTable(MesaSchema.SYSOBJECTS);
            changes.Columns.Add("id", typeof(int));
            changes.Columns.Add("color1", typeof(int));
            DataRow row = changes.Rows.Add(objectType, 0);
            changes.AcceptChanges();
            row["color1"] = color.IsEmpty ? 0 : color.ToArgb();
            return SaveSchemaChanges(changes);
        }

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

        /// <summary>Sends the changed rows of one schema table to the server.</summary>
        private string SaveSchemaChanges(DataTable changes)
        {
            try
            {
                DataSet ds = new DataSet();
                ds.Tables.Add(changes);
                CBRequest request = BuildRequest(RequestType.Set, RequestMethodId.MesaSchemaSaveSchemaChanges, 1);
                request.SetRequestParam(0, ds);
                return Request(request) ? string.Empty : ErrMsgUnableToTransmitRequest;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
