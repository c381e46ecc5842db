/*
 * Data shapes for online payments through Stripe, LawPay and Payrix. They cover processor settings
 * and keys, the requests sent to charge a card or account, the answers read back, and receipts and
 * trust transaction inputs. Every class is marked serializable. Apart from two request
 * constructors that turn a dollar amount into whole cents, the classes hold no logic. The types
 * nest rather than share state: PaymentToProcess carries a CBStripePaymentInfomation and a
 * PayrixCharge, CBStripePaymentInfomation carries two CBStripePayToAccount slots, and the Payrix
 * responses wrap a generic PayrixApiResponseBody.
 */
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
		/// <summary>
		/// Each of the two charges keeps its own account, amount, intent id and status; the
		/// PaymentIntentStatus here is separate from theirs.
		/// </summary>
		public string BillName { get; set; }
		public CBStripePayToAccount FirstCharge { get; set; }
		public CBStripePayToAccount SecondCharge { get; set; }
		public bool PayToMultipleAccounts { get; set; }
		public string SetupIntentId { get; set; }
		public string PaymentIntentStatus { get; set; }
		public DateTime PaymentIntentCreated { get; set; }
		public string PaymentMethodType { get; set; }
	}

	[Serializable]
	public class CBStripePayToAccount
	{
		public string AccountId { get; set; }
		/// <summary>
		/// Amount is a decimal and is not converted to cents, unlike the LawPay and Payrix
		/// requests.
		/// </summary>
		public decimal Amount { get; set; }
		public string PaymentIntentId { get; set; }
		public string PaymentIntentStatus { get; set; }
	}

	/// <summary>
	/// Shares IsLive, OnlyMakePaymentsFromTrust, CompanyName and CompanyLogo with LawPaySettings,
	/// which adds authorisation and keys.
	/// </summary>
	[Serializable]
	public class CBStripeSettings
	{
		public bool IsLive { get; set; }
		public bool OnlyMakePaymentsFromTrust { get; set; }
		public string CompanyName { get; set; }
		public string CompanyLogo { get; set; }
	}

	/// <summary>
	/// Members are numbered 0 to 2 in declaration order. ConvFeeDetails.ApplyOption is a string, so
	/// nothing in these types ties the two together.
	/// </summary>
	public enum ConvFeeApplyOptions
	{
		OperatingAmtOnly,
		TrustAmtOnly,
		AllInvoiceAmt
	}

	[Serializable]
	public class ConvFeeDetails
	{
		/// <summary>
		/// The total with tax is stored beside its parts and is never recomputed here, so changing
		/// ConvenienceFee or ConvenienceFeeTax leaves it as it was.
		/// </summary>
		public decimal TotalConvenienceFeeWithTax { get; set; }
		public decimal ConvenienceFee { get; set; }
		public decimal ConvenienceFeeTax { get; set; }
		public string ApplyOption { get; set; }
		public bool ApplyACHConvenienceFee { get; set; }
		public string PermittedTender { get; set; }
		/// <summary>
		/// The ACH fee has its own amount and its own switch, apart from ApplyConvenienceFee.
		/// </summary>
		public decimal ACHConvenienceFee { get; set; }
		public bool ApplyConvenienceFee { get; set; }
	}

	[Serializable]
	public class CreateTrustTransactionModel
	{
		public string TransactionType { get; set; }
		public Guid MatterId { get; set; }
		public DateTime PostedDate { get; set; }
		public int TrustAccountId { get; set; }
		public string PayTo { get; set; }
		public decimal CreditAmount { get; set; }
		/// <summary>
		/// BankAccountId and TrustPayrixDateFunded are nullable and can stay unset; the other
		/// fields default to Guid.Empty, DateTime.MinValue, zero or null.
		/// </summary>
		public int? BankAccountId { get; set; }
		public string Notes { get; set; }
		public DateTime? TrustPayrixDateFunded { get; set; }
		public string ReferenceNumber { get; set; }
		public bool IsCBStripePayment { get; set; }
		public bool IsRetainer { get; set; }
		public string MethodType { get; set; }
	}

	[Serializable]
	public class LawPayCharge
	{
		public string Id { get; set; }
		public LawPayPaymentMethod PaymentMethod { get; set; }
		public string AuthorizationCode { get; set; }
		public DateTime? CreateDate { get; set; }
	}

	[Serializable]
	public class LawPayChargeRequest
	{
		/// <summary>The card token from the payment page.</summary>
		public string Method { get; set; }
		public string AccountId { get; set; }
		/// <summary>In cents.</summary>
		public int Amount { get; set; }

		public LawPayChargeRequest(string token, string accountId, decimal amountInDollars)
		{
			Method = token;
			AccountId = accountId;
			// Math.Round on a decimal rounds halves to even by default, so 12.345 dollars is
			// 1234.5 cents and becomes 1234, while 12.355 becomes 1236. The cast throws
			// OverflowException above int.MaxValue cents, which is about 21,474,836.47 dollars.
			Amount = (int)Math.Round(amountInDollars * 100);
		}
	}

	/// <summary>The card a LawPay charge was made with.</summary>
	[Serializable]
	public class LawPayPaymentMethod
	{
		public string CardNumber { get; set; }
		public string CardType { get; set; }
		public string CardholderName { get; set; }
	}

	[Serializable]
	public partial class LawPayException : Exception
	{
	}

	[Serializable]
	public class LawPayKeys
	{
		public string PublicKey { get; set; }
		public string SecretKeyLive { get; set; }
		public string SecretKeyTest { get; set; }
	}

	[Serializable]
	public class LawPayMerchantDetails
	{
		/// <summary>
		/// MerchantAccounts is not created with the object and stays null until set.
		/// </summary>
		public List<LawPayProcessingAccount> MerchantAccounts { get; set; }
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
		public LawPayKeys Keys { get; set; }
		public bool IsLive { get; set; }
		public bool OnlyMakePaymentsFromTrust { get; set; }
		public string CompanyName { get; set; }
		public string CompanyLogo { get; set; }
	}

	[Serializable]
	public class OnlinePaymentReceipt
	{
		public string CardholderName { get; set; }
		public DateTime Date { get; set; }
		public string PaymentStatus { get; set; }
		public PaymentProcessor ProcessedBy { get; set; }
		public string BillDescription { get; set; }
		public string LastFourOfCardNumber { get; set; }
		public string PaymentMethod { get; set; }
		public Guid CurrentBillId { get; set; }
		/// <summary>
		/// Lines is null until assigned, so code building a receipt must set it before adding
		/// lines.
		/// </summary>
		public List<OnlinePaymentReceiptLine> Lines { get; set; }
		public string CompanyLogo { get; set; }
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
		public CBStripePaymentInfomation CBStripePaymentInfo { get; set; }
		public decimal AmountInDollars { get; set; }
		public bool PreparePayrixTransForACH { get; set; }
		public string Token { get; set; }
		public Guid MainInvoiceId { get; set; }
		public DateTime DateReceived { get; set; }
		public bool PayOnlyThisInvoice { get; set; }
		public string Token2 { get; set; }
		public string SelectedPaymentMethod { get; set; }
		public PayrixCharge PayrixAchCharged { get; set; }
		public string ExpirationDate { get; set; }
		public string CardNumber { get; set; }
		/// <summary>
		/// PaymentMethod is typed as System.Enum, so it can hold any boxed enum value, and a reader
		/// must test its runtime type before casting.
		/// </summary>
		public Enum PaymentMethod { get; set; }
	}

	[Serializable]
	public class PayrixApiResponseCharge
	{
		/// <summary>
		/// Errors can sit in two lists: this top-level one and the one inside Response.
		/// </summary>
		public List<object> Errors { get; set; }
		public PayrixApiResponseBody<PayrixCharge> Response { get; set; }
	}

	/// <summary>The "response" part of a Payrix answer: the records found and the errors of the call.</summary>
	[Serializable]
	public class PayrixApiResponseBody<T>
	{
		public List<T> Data { get; set; }
		public List<object> Errors { get; set; }
	}

	[Serializable]
	public class PayrixApiResponseMerchant
	{
		public List<object> Errors { get; set; }
		/// <summary>
		/// The merchant body is typed as object, so its records arrive untyped, unlike the
		/// PayrixCharge records of a charge response.
		/// </summary>
		public PayrixApiResponseBody<object> Response { get; set; }
	}

	[Serializable]
	public class PayrixCharge
	{
		public string Id { get; set; }
		public string First { get; set; }
		public string Middle { get; set; }
		public string Last { get; set; }
		/// <summary>
		/// Status maps the transaction's number to PayrixTransactionStatus, whose members count up
		/// from Pending = 0.
		/// </summary>
		public PayrixTransactionStatus Status { get; set; }
		public string Description { get; set; }
		public DateTime Created { get; set; }
		public bool IsFirstCharge { get; set; }
	}

	[Serializable]
	public class PayrixChargeItem
	{
		public string Item { get; set; }
		public string Description { get; set; }
		public int Quantity { get; set; }
		/// <summary>Price and total are in cents.</summary>
		public int Price { get; set; }
		public string Um { get; set; }
		public string CommodityCode { get; set; }
		public int Total { get; set; }
		public decimal Discount { get; set; }
		public string ProductCode { get; set; }

		/// <summary>
		/// The only constructor sets all nine properties in declaration order, so callers pass
		/// Price and Total already in cents.
		/// </summary>
		public PayrixChargeItem(string item, string description, int quantity, int price, string um, string commodityCode, int total, decimal discount, string productCode)
		{
			Item = item;
			Description = description;
			Quantity = quantity;
			Price = price;
			Um = um;
			CommodityCode = commodityCode;
			Total = total;
			Discount = discount;
			ProductCode = productCode;
		}
	}

	[Serializable]
	public class PayrixChargeRequest
	{
		public string Token { get; set; }
		public string Merchant { get; set; }
		/// <summary>1 a card sale, 7 an eCheck/ACH sale.</summary>
		public int Type { get; set; }
		public int Origin { get; set; }
		/// <summary>In cents.</summary>
		public int Total { get; set; }
		public string Description { get; set; }
		public string Expiration { get; set; }
		/// <summary>
		/// The constructor does not set Items or Expiration, so both stay null until assigned.
		/// </summary>
		public PayrixChargeItem[] Items { get; set; }

		public PayrixChargeRequest(string token, string merchant, int type, int origin, decimal amountInDollars, string description)
		{
			Token = token;
			Merchant = merchant;
			Type = type;
			Origin = origin;
			// This is the same conversion as LawPayChargeRequest: 100.005 dollars is 10000.5
			// cents, which rounds to even as 10000.
			Total = (int)Math.Round(amountInDollars * 100);
			Description = description;
		}
	}

	/// <summary>The state of a Payrix transaction, by the number Payrix gives it.</summary>
	public enum PayrixTransactionStatus
	{
		/// <summary>
		/// Pending through Returned take 0 to 5 in declaration order, so reordering or inserting a
		/// member changes how stored numbers read.
		/// </summary>
		Pending,
		Approved,
		Failed,
		Captured,
		Settled,
		Returned
	}

	[Serializable]
	public partial class PayrixException : Exception
	{
	}

	[Serializable]
	public class PayrixKeys
	{
		/// <summary>
		/// One Torlaro key for normal use and one for test mode sit beside the merchant's own key.
		/// </summary>
		public string TorlaroApiKey { get; set; }
		public string TorlaroApiKeyForTestMode { get; set; }
		public string MerchantApiKey { get; set; }
	}

	[Serializable]
	public class PayrixMerchantCommon
	{
		public string ErrorMsg { get; set; }
		public object PayrixMerchant { get; set; }
	}

	[Serializable]
	public class PayrixSettings
	{
		public bool IsAuthorized { get; set; }
		public PayrixKeys Keys { get; set; }
		public bool OnlyMakePaymentsFromTrust { get; set; }
		public string CompanyName { get; set; }
		public string CompanyLogo { get; set; }
		public string DisburseFundsAccount { get; set; }
		public string DisburseFundsBankAccount { get; set; }
	}

	[Serializable]
	public class PayrixTransToPayACH
	{
		public decimal AmountInDollar { get; set; }
		public string Description { get; set; }
		public bool IsFirstCharge { get; set; }
	}

	[Serializable]
	public partial class StripeInvalidDataException : Exception
	{
	}
}
