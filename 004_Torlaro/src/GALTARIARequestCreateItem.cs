using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torlaro
{
    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIARequestCreateItem : GALTARIARequestBase
    {
        [DataMember(Name = "item-type")]
        public string ItemType { get; set; }

        [DataMember(Name = "field-data")]
        public List<GALTARIAFieldData> FieldData { get; set; }

        /// <summary>
        /// Lazily creates FieldData, then appends one entry per call; repeated field ids are not
        /// merged.
        /// </summary>
        public void AddFieldValue(string fieldId, string value)
        {
            if (FieldData == null) FieldData = new List<GALTARIAFieldData>();
            
            var fld = new GALTARIAFieldData();
            FieldData.Add(fld);
            fld.FieldID = fieldId;
            fld.Value = value;
        }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIAResponseCreateItem : GALTARIAResponseBase
    {
        [DataMember(Name = "item-id")]
        public Guid ItemID { get; set; }
    }
}
