using System;
using System.Collections.Generic;
using MesaUtilities;
using MesaUtilities.ConsolidatedBillModels;
using MesaUtilities.EntityFramework;
using MesaUtilities.InvoiceModels;
using MesaUtilities.LicenseModels;
using MesaUtilities.MesaAccountingModels;
using MesaUtilities.PracticePacksModels;
using MesaUtilities.RateTableModels;
using MesaUtilities.TrustTransactions;
using MesaUtilities.VendorModels;
using Models;

namespace MesaUtilities.CommonModels
{
	[Serializable]
	public class CBStripePaymentInfomation
	{
		public string BillName { get; set; }
		public CBStripePayToAccount FirstCharge { get; set; }
		public CBStripePayToAccount SecondCharge { get; set; }
		public bool PayToMultipleAccounts { get; set; }
	}

	[Serializable]
	public class CBStripePayToAccount
	{
		public string AccountId { get; set; }
		public decimal Amount { get; set; }
	}

	[Serializable]
	public class CBStripeSettings
	{
		public bool IsLive { get; set; } //?
		public bool OnlyMakePaymentsFromTrust { get; set; }
		public string CompanyName { get; set; } //?
		public string CompanyLogo { get; set; } //?
	}

	public enum ConvFeeApplyOptions
	{
		OperatingAmtOnly,
		TrustAmtOnly,
		AllInvoiceAmt
	}

	[Serializable]
	public class ConvFeeDetails
	{
		public decimal TotalConvenienceFeeWithTax { get; set; }
		public decimal ConvenienceFee { get; set; }
		public decimal ConvenienceFeeTax { get; set; }
		public string ApplyOption { get; set; }
		public bool ApplyACHConvenienceFee { get; set; }
		public string PermittedTender { get; set; }
		public decimal ACHConvenienceFee { get; set; }
		public bool ApplyConvenienceFee { get; set; }
	}

	[Serializable]
	public class CreateTrustTransactionModel
	{
		public string TransactionType { get; set; }
		public Guid MatterId { get; set; }
		public DateTime PostedDate { get; set; }
		public Guid TrustAccountId { get; set; } //?
		public string PayTo { get; set; }
		public decimal CreditAmount { get; set; }
		public int? BankAccountId { get; set; }
		public string Notes { get; set; }
		public DateTime? TrustPayrixDateFunded { get; set; }
		public string ReferenceNumber { get; set; }
		public bool IsCBStripePayment { get; set; }
		public bool IsRetainer { get; set; }
		public int MethodType { get; set; } //?
	}

	[Serializable]
	public class LawPayCharge
	{
		public string Id { get; set; }
		public string PaymentMethod { get; set; } //?
		public string AuthorizationCode { get; set; }
		public DateTime? CreateDate { get; set; } //?
	}

	[Serializable]
	public class LawPayChargeRequest
	{
	}

	[Serializable]
	public class LawPayException : Exception
	{
	}

	[Serializable]
	public class LawPayKeys
	{
		public string SecretKeyLive { get; set; }
		public string SecretKeyTest { get; set; }
	}

	[Serializable]
	public class LawPayMerchantDetails
	{
		public string MerchantAccounts { get; set; } //?
	}

	[Serializable]
	public class LawPayProcessingAccount
	{
		public string RequiredFieldsString { get; set; }
		public string ID { get; set; }
		public string AllowedCountries { get; set; }
	}

	[Serializable]
	public class LawPaySettings
	{
		public bool IsAuthorized { get; set; }
		public string Keys { get; set; } //?
		public bool IsLive { get; set; } //?
		public bool OnlyMakePaymentsFromTrust { get; set; }
		public string CompanyName { get; set; } //?
		public string CompanyLogo { get; set; } //?
	}

	[Serializable]
	public class OnlinePaymentReceipt
	{
		public string CardholderName { get; set; }
		public DateTime Date { get; set; }
		public string PaymentStatus { get; set; }
		public string ProcessedBy { get; set; } //?
		public string BillDescription { get; set; }
		public string LastFourOfCardNumber { get; set; }
		public string PaymentMethod { get; set; }
		public Guid CurrentBillId { get; set; }
		public List<OnlinePaymentReceiptLine> Lines { get; set; }
		public string CompanyLogo { get; set; } //?
		public string ReferenceNumber { get; set; }
	}

	[Serializable]
	public class OnlinePaymentReceiptLine
	{
		public string Description { get; set; }
		public decimal Amount { get; set; }
	}

	[Serializable]
	public class PaymentDetailsToAddToTorlaro
	{
		public string CardHolderName { get; set; }
		public DateTime PaymentDate { get; set; }
		public string PaymentType { get; set; }
		public bool IsPayrixEcheckAch { get; set; }
	}

	[Serializable]
	public class PaymentToProcess
	{
		public string PaymentType { get; set; }
		public bool IsPayrixEcheckOrAch { get; set; }
		public string CBStripePaymentInfo { get; set; } //?
		public decimal AmountInDollars { get; set; }
		public bool PreparePayrixTransForACH { get; set; }
		public string Token { get; set; }
		public Guid MainInvoiceId { get; set; } //?
		public DateTime DateReceived { get; set; }
		public bool PayOnlyThisInvoice { get; set; }
		public string Token2 { get; set; }
		public string SelectedPaymentMethod { get; set; }
		public PayrixCharge PayrixAchCharged { get; set; }
		public string ExpirationDate { get; set; }
		public int CardNumber { get; set; } //?
		public Enum PaymentMethod { get; set; }
	}

	[Serializable]
	public class PayrixApiResponseCharge
	{
		public string Errors { get; set; } //?
		public string Response { get; set; } //?
	}

	[Serializable]
	public class PayrixApiResponseMerchant
	{
		public string Errors { get; set; } //?
		public string Response { get; set; } //?
	}

	[Serializable]
	public class PayrixCharge
	{
		public string Id { get; set; }
		public string First { get; set; }
		public string Middle { get; set; }
		public string Last { get; set; }
		public string Status { get; set; } //?
		public string Description { get; set; }
		public DateTime Created { get; set; }
		public bool IsFirstCharge { get; set; }
	}

	[Serializable]
	public class PayrixChargeItem
	{
	}

	[Serializable]
	public class PayrixChargeRequest
	{
		public int Type { get; set; }
		public string Expiration { get; set; }
		public PayrixChargeItem[] Items { get; set; }
	}

	[Serializable]
	public class PayrixException : Exception
	{
	}

	[Serializable]
	public class PayrixKeys
	{
		public string TorlaroApiKey { get; set; }
		public string TorlaroApiKeyForTestMode { get; set; }
		public string MerchantApiKey { get; set; }
	}

	[Serializable]
	public class PayrixMerchantCommon
	{
		public string ErrorMsg { get; set; }
		public string PayrixMerchant { get; set; } //?
	}

	[Serializable]
	public class PayrixSettings
	{
		public bool IsAuthorized { get; set; }
		public string Keys { get; set; } //?
		public bool OnlyMakePaymentsFromTrust { get; set; }
		public string CompanyName { get; set; } //?
		public string CompanyLogo { get; set; } //?
		public string DisburseFundsAccount { get; set; } //?
		public string DisburseFundsBankAccount { get; set; } //?
	}

	[Serializable]
	public class PayrixTransToPayACH
	{
		public decimal AmountInDollar { get; set; }
		public string Description { get; set; }
		public bool IsFirstCharge { get; set; }
	}

	[Serializable]
	public class StripeInvalidDataException : Exception
	{
	}
}
