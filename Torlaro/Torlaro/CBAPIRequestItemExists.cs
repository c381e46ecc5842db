/*
 * Contracts for a paged item query. The request names a stored query, an item type, an active
 * status, a condition, criteria pairs and the fields to return, and the response gives field
 * metadata and the matching items. Both classes declare the results-id and row-total wire names
 * with the same types, so a returned pair can be set on the next request as is.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torlaro
{
    [DataContract(Namespace ="www.Torlaro.com")]
    public class CBAPIRequestItemExists : CBAPIRequestBase
    {
        [DataMember(Name = "stored-query-id")]
        public int StoredQueryId { get; set; }

        [DataMember(Name = "row-total")]
        public int RowTotal { get; set; }
        
        [DataMember(Name = "results-id")]
        public Guid ResultsId { get; set; }

        [DataMember(Name = "condition")]
        public string Condition { get; set; }

        [DataMember(Name = "active-status")]
        public string ActiveStatus { get; set; }

        [DataMember(Name = "item-type")]
        public string ItemType { get; set; }

        [DataMember(Name = "start-row")]
        public int StartRow { get; set; }

        [DataMember(Name = "page-size")]
        public int PageSize { get; set; }

        [DataMember(Name = "criteria")]
        public List<CBAPIFieldData> Criteria { get; set; }

        [DataMember(Name = "requested-fields")]
        public List<string> RequestedFields { get; set; }

        /// <summary>
        /// Like the AddFieldValue helpers on the create and update requests, it builds the list
        /// lazily and appends without deduplication; Operator and Value2 stay null, so only the
        /// field id and value go out.
        /// </summary>
        public void AddCriteria(string fieldId, string value)
        {
            if (Criteria == null) Criteria = new List<CBAPIFieldData>();

            var fld = new CBAPIFieldData();
            Criteria.Add(fld);
            fld.FieldID = fieldId;
            fld.Value = value;
        }

        /// <summary>
        /// Creates the list on the first call and then appends the field id; repeated ids are kept.
        /// </summary>
        public void AddRequestedField(string fieldId)
        {
            if (RequestedFields == null) RequestedFields = new List<string>();
            RequestedFields.Add(fieldId);
        }
    }

    [DataContract(Namespace ="www.Torlaro.com")]
    public class CBAPIResponseItemExists : CBAPIResponseBase
    {
        [DataMember(Name = "results-id")]
        public Guid ResultsId { get; set; }

        [DataMember(Name = "row-total")]
        public int RowTotal { get; set; }
        
        [DataMember(Name = "field-info")]
        public List<CBAPIFieldInfo> FieldInfo { get; set; }

        [DataMember(Name = "items")]
        public List<CBAPIItem> ItemList { get; set; }
    }

    
}
