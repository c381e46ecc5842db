/*
 * Shared field types for item data, plus contracts for payment settings. CBAPIFieldData is what
 * the request helpers append and what serves as query criteria, holding one field's value with an
 * optional second value and an operator. CBAPIFieldInfo is what the query response lists,
 * describing a field by id, label and data type. The payment request and PlainPayments declare the
 * same nine lowercase wire names, while the payment response wraps a MesaUtilities settings type
 * instead.
 */
using System.Runtime.Serialization;

namespace Torlaro
{
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIFieldInfo
    {
        [DataMember(Name = "field-id")]
        public string FieldID { get; set; }

        [DataMember(Name = "label")]
        public string Label { get; set; }

        [DataMember(Name = "data-type")]
        public string DataType { get; set; }

        /// <summary>
        /// For example, FieldID "f1", Label "Name" and DataType "text" give "f1 - Name [text]"; a
        /// null property formats as an empty string rather than throwing.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - {1} [{2}]", FieldID, Label, DataType);
        }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIFieldData
    {
        [DataMember(Name = "field-id")]
        public string FieldID { get; set; }

        [DataMember(Name = "value")]
        public string Value { get; set; }

        [DataMember(Name = "value-2")]
        public string Value2 { get; set; }

        [DataMember(Name = "operator")]
        public string Operator { get; set; }

        /// <summary>
        /// Only FieldID and Value appear, so two criteria that differ only in Operator or Value2
        /// print the same.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - {1}", FieldID, Value);
        }
    }

    /// <summary>
    /// Has no base class, so no session id travels with it.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestPlainPayments
    {
        [DataMember(Name = "companylogo")]
        public string CompanyLogo { get; set; }

        [DataMember(Name = "companyname")]
        public string CompanyName { get; set; }

        [DataMember(Name = "address")]
        public string Address { get; set; }

        [DataMember(Name = "city")]
        public string City { get; set; }

        [DataMember(Name = "state")]
        public string State { get; set; }

        [DataMember(Name = "zipcode")]
        public string ZipCode { get; set; }

        [DataMember(Name = "phonenumber")]
        public string PhoneNumber { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }

        [DataMember(Name = "website")]
        public string WebSite { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponsePlainPayments : CBAPIResponseBase
    {
        /// <summary>
        /// The lowercase property name is kept as is; the serializer uses only the wire name
        /// plainpayments.
        /// </summary>
        [DataMember(Name = "plainpayments")]
        public MesaUtilities.PlainPaymentsSettings plainPayments { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class PlainPayments
    {
        [DataMember(Name = "companylogo")]
        public string CompanyLogo { get; set; }

        [DataMember(Name = "companyname")]
        public string CompanyName { get; set; }

        [DataMember(Name = "address")]
        public string Address { get; set; }

        [DataMember(Name = "city")]
        public string City { get; set; }

        [DataMember(Name = "state")]
        public string State { get; set; }

        [DataMember(Name = "zipcode")]
        public string ZipCode { get; set; }

        [DataMember(Name = "phonenumber")]
        public string PhoneNumber { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }

        [DataMember(Name = "website")]
        public string WebSite { get; set; }
    }
}
