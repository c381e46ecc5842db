using System;
using System.Collections.Generic;
using System.Data;
using Mesa;
using MesaUtilities;

namespace CBPresenter
{
    /// <summary>
    /// The values a new record takes from the record it is linked to, by the copy map of the two
    /// object types (source field id to target field id).
    /// </summary>
    public class CopyToProcess
    {
        /// <summary>The copied values by target field id.</summary>
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        /// <summary>Raised once the values are read.</summary>
        public event EventHandler DataLoaded;

        public void Initialize(MesaApiUi mesaApiUi, int objectType, NameGuidType linkTo)
        {
            Values.Clear();
            if (mesaApiUi != null && linkTo != null && linkTo.GuidId != Guid.Empty)
            {
                DataSet map = null;
                MesaObject source = null;
                if (mesaApiUi.CopyMapRead(objectType, linkTo.Type, ref map).Length == 0 && map != null && map.Tables.Count > 0
                    && map.Tables[0].Columns.Contains("sourcefieldid") && map.Tables[0].Columns.Contains("targetfieldid")
                    && mesaApiUi.MesaObjectGet(linkTo.GuidId, ref source).Length == 0 && source != null)
                {
                    foreach (DataRow row in map.Tables[0].Rows)
                    {
                        object value = SourceValue(source, MesaUtilsBase.ParseString(row["sourcefieldid"]));
                        if (value != null && value != DBNull.Value)
                        {
                            Values[MesaUtilsBase.ParseString(row["targetfieldid"])] = value;
                        }
                    }
                }
            }
            if (DataLoaded != null)
            {
                DataLoaded(this, EventArgs.Empty);
            }
        }

        private static object SourceValue(MesaObject source, string fieldId)
        {
            // The copy map keeps its field ids as "[objectType],itemType" (an address part continues the
            // path); the item is the path's last element, as DataDictionary.GetCopyFromField reads it.
            string[] path = fieldId.Split(',');
            int itemType = MesaUtilsBase.ParseInteger(path[path.Length - 1], -1);
            if (itemType == 1026)
            {
                return source.Name;
            }
            // A short value is in items, a long text in itemsbulk.
            object value = source.GetDataRowVal(itemType);
            if (value != null)
            {
                return value;
            }
            DataRow bulk = source.GetDataRowBulk(itemType);
            return bulk == null ? null : bulk["valtext"];
        }
    }
}
