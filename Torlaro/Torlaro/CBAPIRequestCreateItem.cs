/*
 * Contracts for creating an item of a named type from field id and value pairs; the response
 * returns the new item's Guid.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torlaro
{
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestCreateItem : CBAPIRequestBase
    {
        [DataMember(Name = "item-type")]
        public string ItemType { get; set; }

        [DataMember(Name = "field-data")]
        public List<CBAPIFieldData> FieldData { get; set; }

        /// <summary>
        /// Creates the list on the first call and then appends one entry per call with no duplicate
        /// check, so two calls with the same field id send two entries; Value2 and Operator stay
        /// null.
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

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseCreateItem : CBAPIResponseBase
    {
        [DataMember(Name = "item-id")]
        public Guid ItemID { get; set; }
    }
}
