/*
 * Declares the payment contracts: requests that set the trust account, choose banking GL accounts
 * and describe a plain payment, and responses that report account ids, banking details with
 * selectable GL-account lists, and convenience-fee settings. The responses inherit
 * CBAPIResponseBase; the requests and the GL-account item do not. Amounts, fees and dates are all
 * carried as strings, so any parsing or formatting happens outside these types.
 */
using System.ServiceModel;
using System.Xml.Serialization;
using System.ServiceModel.Web;
using System.Runtime.Serialization;

namespace Torlaro {
    /// <summary>
    /// The request body holds a single trust-account string and, unlike CBPaymentsAccountsResponse,
    /// carries no base members.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class UpdateTrustAccountRequest {
        [DataMember(Name="trustAccount")]
        public string TrustAccount {get;set;}
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBPaymentsAccountsResponse : CBAPIResponseBase {
        [DataMember(Name="tenantId")]
        public string TenantId {get;set;}
        [DataMember(Name="operationAccount")]
        public string OperationAccount {get;set;}
        [DataMember(Name="trustAccount")]
        public string TrustAccount {get;set;}
        [DataMember(Name="trustAccountOnboarded")]
        public bool TrustAccountOnboarded {get;set;}
    }

    /// <summary>
    /// One selectable GL account. The banking-details response holds arrays of these for the
    /// operating and trust lists, but sends each selected account as a bare string.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBPaymentGLAccount {
        [DataMember(Name="id")]
        public string Id {get;set;}
        [DataMember(Name="name")]
        public string Name {get;set;}
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBPaymentsBankingDetailsResponse : CBAPIResponseBase {
        [DataMember(Name="operatingGLAccount")]
        public string OperatingGLAccount {get;set;}
        [DataMember(Name="trustGLAccount")]
        public string TrustGLAccount {get;set;}
        [DataMember(Name="onlyMakePaymentsFromTrust")]
        public bool OnlyMakePaymentsFromTrust {get;set;}
        [DataMember(Name="operatingGLAccounts")]
        public CBPaymentGLAccount[] OperatingGLAccounts {get;set;}
        [DataMember(Name="trustGLAccounts")]
        public CBPaymentGLAccount[] TrustGLAccounts {get;set;}
        [DataMember(Name="visibleGLAccount")]
        public bool VisibleGLAccount {get;set;}
    }

    /// <summary>
    /// Uses the same three keys as the first three members of CBPaymentsBankingDetailsResponse, so
    /// those values round-trip under matching names; the GL-account lists and the visibility flag
    /// have no counterpart here.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBPaymentsBankingDetailsRequests {
        [DataMember(Name="operatingGLAccount")]
        public string OperatingGLAccount {get;set;}
        [DataMember(Name="trustGLAccount")]
        public string TrustGLAccount {get;set;}
        [DataMember(Name="onlyMakePaymentsFromTrust")]
        public bool OnlyMakePaymentsFromTrust {get;set;}
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBPaymentsConvenienceFeeResponse : CBAPIResponseBase {
        [DataMember(Name="applyConvenienceFee")]
        public bool ApplyConvenienceFee {get;set;}
        /// <summary>
        /// The threshold is a string, not a number, so it must be parsed before it can be compared
        /// with a payment amount.
        /// </summary>
        [DataMember(Name="applyFeeGreaterThan")]
        public string ApplyFeeGreaterThan {get;set;}
        [DataMember(Name="convenienceFeeTaxable")]
        public bool ConvenienceFeeTaxable {get;set;}
        [DataMember(Name="creditCardConvenienceFee")]
        public string CreditCardConvenienceFee {get;set;}
        [DataMember(Name="creditCardConvenienceFeeTaxable")]
        public string CreditCardConvenienceFeeTaxable {get;set;}
    }

    /// <summary>
    /// Every member is a string, including amount, fees, total and payment date; a key missing from
    /// the payload is left as null.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBPaymentsPlainPaymentsRequest {
        [DataMember(Name="invoiceNumber")]
        public string InvoiceNumber {get;set;}
        [DataMember(Name="referenceNumber")]
        public string ReferenceNumber {get;set;}
        [DataMember(Name="receivedFrom")]
        public string ReceivedFrom {get;set;}
        [DataMember(Name="paymentDate")]
        public string PaymentDate {get;set;}
        [DataMember(Name="clientName")]
        public string ClientName {get;set;}
        [DataMember(Name="clientEmail")]
        public string ClientEmail {get;set;}
        [DataMember(Name="billNumber")]
        public string BillNumber {get;set;}
        [DataMember(Name="matterNumber")]
        public string MatterNumber {get;set;}
        [DataMember(Name="paymentType")]
        public string PaymentType {get;set;}
        [DataMember(Name="note")]
        public string Note {get;set;}
        [DataMember(Name="fees")]
        public string Fees {get;set;}
        [DataMember(Name="amount")]
        public string Amount {get;set;}
        [DataMember(Name="totalAmount")]
        public string TotalAmount {get;set;}
        [DataMember(Name="paymentStatus")]
        public string PaymentStatus {get;set;}
    }
}
