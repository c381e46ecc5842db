/*
 * Request that changes field values on one existing item, named by Guid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torlaro
{
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestUpdateItem : CBAPIRequestBase
    {
        [DataMember(Name = "item-id")]
        public Guid ItemID { get; set; }

        [DataMember(Name = "field-data")]
        public List<CBAPIFieldData> FieldData { get; set; }

        /// <summary>
        /// Follows the same steps as the create request's helper: the list is made on the first
        /// call, each call appends one entry, and duplicates are kept.
        /// </summary>
        public void AddFieldValue(string fieldId, string value)
        {
            if (FieldData == null) FieldData = new List<CBAPIFieldData>();

            var fld = new CBAPIFieldData();
            FieldData.Add(fld);
            fld.FieldID = fieldId;
            fld.Value = value;
        }
    }
}
