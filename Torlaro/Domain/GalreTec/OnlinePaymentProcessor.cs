/*
 * Takes an online payment for a bill, from checking the amount through the charge at the processor
 * to the records the charge leaves behind. ValidatePayment reads the bill, the trust and retainer
 * accounts that need replenishing, and the processor settings from GetSettings. It splits the
 * amount into an operating part, spread over open bills, and a trust part, and adds any
 * convenience fee. The resulting PaymentProcessingDetails object is read and filled by every later
 * step. ChargeCard sends it to the active processor (Stripe, LawPay, Payrix or CBPayments), adds
 * tracking rows, then AddChargeToTorlaro writes trust transactions and payment credits; the _log
 * field gathers messages across the call and SaveLog stores them at the end or on failure.
 */
using MesaUtilities;
using MesaUtilities.CommonModels;
using MesaUtilities.EntityFramework;
using MesaUtilities.InvoiceModels;
using MesaUtilities.ObjectExtensions;
using Models;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using static MesaUtilities.MesaUtilsBase;

namespace Domain.GalreTec
{
    /// <summary>
    /// Keeps one request manager for all setting reads, object reads and saves. Keeps one log item
    /// that ChargeCard replaces at its start, so calls made on the same instance write into the
    /// same log.
    /// </summary>
    public class OnlinePaymentProcessor
    {
        /// <summary>
        /// Source of every server setting, object field, trust account list and save call used
        /// below; set once by the constructor.
        /// </summary>
        private ICBRestRequestManager _requestManager;
        /// <summary>
        /// SendToStripe picks this key or the test key by Settings.IsLive. It sets the chosen key
        /// as the global API key and also as the per-request key, alongside the connected account
        /// id read from Stripe_UserId.
        /// </summary>
        private const string STRIPE_LIVE_KEY = "<STRIPE_LIVE_SECRET_KEY>";
        private const string STRIPE_TEST_KEY = "<STRIPE_TEST_SECRET_KEY>";
        /// <summary>
        /// ValidatePayment fills it with the bill id, amounts and processor name, skipping these
        /// when only preparing a Payrix ACH transaction. AddChargeToTorlaro and
        /// CreateTrustTransaction append message text. SaveLog stores it whether the charge
        /// succeeds or throws.
        /// </summary>
        private PaymentProcessorLogItem _log = new PaymentProcessorLogItem();

        /// <summary>
        /// Working state of one payment. GetCurrentBillDetails and ValidatePayment fill it. The
        /// charge methods then write reference numbers, funding dates and the payment method into
        /// it, and AddChargeToTorlaro books from it. The same object passes through all of these,
        /// so a value set late, such as TrustReferenceNumber, is what the records get.
        /// </summary>
        private class PaymentProcessingDetails
        {
            public string BillTypeSingularName { get; set; }
            public string BillTypePluralName { get; set; }
            /// <summary>
            /// Read from the bill's billable lookup field. It stays empty for a consolidated bill
            /// or when that field is unset, and ValidatePayment then treats a plain bill as
            /// pay-only-this-invoice.
            /// </summary>
            public Guid BillableId { get; set; }
            /// <summary>
            /// Read from the bill-to contact or company field, chosen by the PaymentClientType
            /// setting. ConvFeeCalculations falls back to it for settings when BillableId is empty,
            /// and it gives the account for fee-only credits.
            /// </summary>
            public Guid ClientId { get; set; }
            public Guid CurrentBillId { get; set; }
            public string CurrentBillName { get; set; }
            /// <summary>
            /// Checked only on the pay-only-this-invoice path, where a larger amount is refused.
            /// </summary>
            public decimal CurrentBillBalance { get; set; }
            public bool CurrentBillIsPosted { get; set; }
            public bool CurrentBillIsConsolidated { get; set; }
            /// <summary>
            /// Required replenishment of the default trust account, or 0 when there is none.
            /// </summary>
            public decimal TrustReplenishment
            {
                get
                {
                    if (TrustAccount != null)
                        return this.TrustAccount.TrustReplenishmentRequired;
                    return 0;
                }
            }

            /// <summary>
            /// Default trust account from GetDefaultTrustAccount. It gets deposits when no single
            /// account is chosen from the replenishment lists. It also gets the operating part when
            /// the merchant takes payments only into trust, and it steers the charge split when
            /// several accounts need replenishing.
            /// </summary>
            public InvoiceTrustModel TrustAccount { get; set; }
            /// <summary>
            /// Only accounts whose TrustReplenishmentRequired is above zero;
            /// TrustAccountsForReplenishment drops the others.
            /// </summary>
            public List<InvoiceTrustModel> TrustAccountsForReplenishment { get; set; }
            public List<InvoiceTrustModel> RetainerAccountsForReplenishment { get; set; }

            /// <summary>
            /// Set only when the two replenishment lists together hold at most one account. It is
            /// the trust account when trust replenishment is above zero, otherwise the retainer
            /// account, and stays null when nothing needs replenishing.
            /// </summary>
            public InvoiceTrustModel TrustOrRetainerAccountOnBill { get; set; }
            public decimal TotalTrustReplenishmentRequired { get; set; }
            public decimal TotalRetainerReplenishmentRequired { get; set; }
            /// <summary>
            /// True when the trust and retainer replenishment lists together hold more than one
            /// account. Several split rules below switch on it.
            /// </summary>
            public bool hasMultipleAccounts { get; set; }
            public string ChargeDescription { get; set; }
            public PaymentProcessorSettings Settings { get; set; }
            public List<PaymentCreditDistribution> BillsToPay { get; set; }
            /// <summary>
            /// Part of the payment applied to bills; it equals the sum of the BillsToPay
            /// distributions built in ValidatePayment.
            /// </summary>
            public decimal OperatingChargeAmount { get; set; }
            /// <summary>
            /// The payment amount minus OperatingChargeAmount, so it holds everything not applied
            /// to bills, overpayments included.
            /// </summary>
            public decimal TrustChargeAmount { get; set; }
            /// <summary>
            /// The amount the payer entered, without convenience fee; the charge methods add the
            /// fee on top.
            /// </summary>
            public decimal TotalChargeAmount { get; set; }
            /// <summary>
            /// Amount booked as trust replenishment. ValidatePayment sets it from the account
            /// split, and AddChargeToTorlaro may recompute it after crediting the default trust
            /// account.
            /// </summary>
            public decimal AmountToDepositToTrust { get; set; }
            /// <summary>
            /// Amount booked to retainer accounts. The charge methods add it to the operating-side
            /// charge, and AddChargeToTorlaro credits it to retainer accounts.
            /// </summary>
            public decimal AmountToOperating { get; set; }
            /// <summary>
            /// Whether APPROVED by processor or not, this will contain the reference to the charge transaction for the payment or 
            /// the only charge (if only 1 happened).
            /// </summary>
            public string PaymentReferenceNumber { get; set; }
            /// <summary>
            /// Whether APPROVED by processor or not, this will contain the reference to the charge transaction that was for Trust.
            /// </summary>
            public string TrustReferenceNumber { get; set; }
            
            /// <summary>
            /// The date the funds are transfered to the account used by the Payment gatway.
            /// </summary>
            public DateTime PaymentDateFunded { get; set; }

            /// <summary>
            /// The date the funds are transfered to the account used by the Payment gatway.
            /// </summary>
            public DateTime TrustDateFunded { get; set; }

            /// <summary>
            /// To what bank account the charged transaction is going to be deposited"
            /// </summary>
            public string PaymentToBankAccount { get; set; }
            /// <summary>
            /// To what bank account the charged transaction is going to be deposited"
            /// </summary>
            public string TrustToBankAccount { get; set; }

            /// <summary>
            /// Indicates if the transaction service provider was successful in charging the account
            /// specified in the PaymentReferenceNumber property.
            /// </summary>
            public bool HasCharge1 { get; set; }
            /// <summary>
            /// Indicates if the transaction service provider was successful in charging the account
            /// specified in the TrustReferenceNumber property.
            /// </summary>
            public bool HasCharge2 { get; set; }

            /// <summary>
            /// Indicates the total convenience fee subtotal + tax if any
            /// </summary>
            public decimal TotalConvenienceFeeWithTax { get; set; }

            /// <summary>
            /// Indicates the AccountId of the account for the convenience fee charge
            /// </summary>
            public int ConvenienceFeeAccountId { get; set; }
            /// <summary>
            /// Indicates the tax for the convenience fee (if applies)
            /// </summary>
            public decimal ConvenienceFeeTax { get; set; }
            /// <summary>
            /// Indicates the AccountId of the account for the convenience fee tax
            /// </summary>
            public int ConvenienceFeeTaxAccountId { get; set; }

            /// <summary>
            /// Indicates whether or not to apply a convenience fee
            /// </summary>
            public bool ApplyConvenienceFee { get; set; }

            /// <summary>
            /// Indicates if the Convenience fee is taxable or not
            /// </summary>
            public bool IsConvenienceFeeTaxable { get; set; }

            /// <summary>
            /// UTC DateTime the payment will be received
            /// </summary>
            public DateTime DateReceived { get; set; }

            /// <summary>
            /// Indicates the convenience fee (subtotal) to be applied 
            /// </summary>
            public decimal ConvenienceFee
            {
                // With a taxable fee the stored total is taken to include the tax. For example, a
                // total of 7.50 with 0.30 tax gives a fee of 7.20, while a non-taxable fee returns
                // the total unchanged.
                get
                {
                    if (this.IsConvenienceFeeTaxable)
                        return this.TotalConvenienceFeeWithTax - this.ConvenienceFeeTax;
                    return this.TotalConvenienceFeeWithTax;
                }
            }

            /// <summary>
            /// Chosen by ConvFeeCalculations from the ConvenienceFeeApplyOptions setting. A value
            /// of 1 bases the fee on the operating part, 2 on the trust part, and anything else on
            /// the whole payment.
            /// </summary>
            public ConvFeeApplyOptions option { get; set; }

            /// <summary>
            /// Flat ACH fee, rounded to cents, and set only when the flat rate is switched on and
            /// CheckApplyAchConvFeeByOption passes.
            /// </summary>
            public decimal ACHConvenienceFee { get; set; }

            public bool ApplyACHConvenienceFee { get; set; }

            /// <summary>
            /// Copied from the general settings by ConvFeeCalculations so
            /// GetConvFeeDetailsForPayment can report which tender types the merchant allows.
            /// </summary>
            public string PermittedTender { get; set; }

            /// <summary>
            /// Compared with the credit card tender name to pick the card fee or the ACH fee.
            /// GetCBStripePaymentsInfomation, SendToPayrix and PreparePayrixTransForACH set it
            /// before the charge split is computed.
            /// </summary>
            public string SelectedPaymentMethod { get; set; }

            /// <summary>
            /// Display name without card brand from GetCBStripePaymentMethodName.
            /// AddChargeToTorlaro uses it as the payment credit type for CBPayments charges.
            /// </summary>
            public string PaymentMethod { get; set; }
        }

        /// <summary>
        /// No other state is set up here; each public method loads the settings it needs through
        /// the request manager.
        /// </summary>
        public OnlinePaymentProcessor(ICBRestRequestManager requestManager)
        {
            this._requestManager = requestManager;
        }

        /// <summary>
        /// Gets all the settings required by the outside payment processor
        /// </summary>
        /// <param name="invoiceId">The invoice the customer is trying to pay.  
        /// This is required to retrieve a valid <see cref="InvoiceMergeValues.InvoiceBillable"/> and <see cref="InvoiceMergeValues.BillableClient"/>
        /// instance.</param>
        /// <returns>An instance of <see cref="PaymentProcessorSettings"/></returns>
        public static async Task<PaymentProcessorSettings> GetSettings(ICBRestRequestManager requestManager, bool includeRequiredFields = true, 
            Guid? invoiceId = null, bool isConsolidated = false)
        {
            // Lookup field ids passed with the invoice id to GetObjectSettings. They stay empty
            // when no invoice id is given or the lookup settings are unset.
            var objectIds = new List<int>();
            if (invoiceId.HasValue && invoiceId.Value != Guid.Empty)
            {
                if (!isConsolidated)
                {
                    // The client lookup is added only after a billable lookup is configured (a
                    // value above zero), because it is read only inside that branch.
                    int invoiceBillableField = requestManager.GetServerSettingInt("InvoiceBillableLookup", -1);
                    int billableClientField = -1;
                    if (invoiceBillableField > 0)
                    {
                        objectIds.Add(invoiceBillableField);
                        billableClientField = requestManager.GetServerSettingInt("BillableClientLookup", -1);
                        if (billableClientField > 0)
                        {
                            objectIds.Add(billableClientField);
                        }
                    }
                }
                else
                {
                    // Field 6908 is also the field GetCurrentBillDetails reads as a consolidated
                    // bill's client id.
                    objectIds.Add(6908);
                }
            }
            // A processor whose keys or authorization are missing is switched to NoProcessor
            // below. Callers therefore see no processor rather than an error.
            PaymentProcessorSettings ret = requestManager.GetObjectSettings<PaymentProcessorSettings>(invoiceId, objectIds.ToArray());
            if (ret.ActiveProcessor == PaymentProcessor.Stripe)
            {
                StripeSettings settings = requestManager.GetServerSettings<StripeSettings>();
                ret.PublicKey = settings.UserPublicKey;
                // Both the connected user id and the public key must be present. Either one
                // missing disables card payments instead of failing later in SendToStripe.
                if (string.IsNullOrEmpty(settings.UserId) || string.IsNullOrEmpty(ret.PublicKey))
                    ret.ActiveProcessor = PaymentProcessor.NoProcessor;
                else
                {
                    ret.IsLive = settings.IsLive;
                    // Stripe gets exactly one account type here. The other processors OR in a flag
                    // for each configured account.
                    if (settings.UseTrustAccount)
                        ret.AccountType = PaymentProcessorAccountType.Trust;
                    else
                        ret.AccountType = PaymentProcessorAccountType.Operating;
                    // Without zip validation, RequiredFields keeps whatever GetObjectSettings
                    // returned.
                    if (settings.ValidateZipCode)
                        ret.RequiredFields = new String[] { "postal_code" };
                    ret.CompanyInfo = settings.CompanyName;
                    ret.CompanyLogo = settings.CompanyLogo;
                }
            }
            else if (ret.ActiveProcessor == PaymentProcessor.LawPay)
            {
                LawPaySettings settings = requestManager.GetServerSettings<LawPaySettings>();
                // An unauthorized LawPay connection disables payments rather than throwing.
                if (!settings.IsAuthorized)
                    ret.ActiveProcessor = PaymentProcessor.NoProcessor;
                else
                {
                    ret.PublicKey = settings.Keys.PublicKey;
                    ret.IsLive = settings.IsLive;

                    // Live and test mode read separate account ids and secret keys. The two
                    // branches differ only in which pair they use.
                    if (ret.IsLive)
                    {
                        // Each configured account ORs in its flag, so with both ids set the type
                        // carries Trust and Operating. OnlyMakePaymentsFromTrust then replaces it
                        // with Trust alone.
                        if (!string.IsNullOrEmpty(ret.GeneralSettings.LawPaySettings.TrustAccountLive))
                            ret.AccountType |= PaymentProcessorAccountType.Trust;
                        if (!string.IsNullOrEmpty(ret.GeneralSettings.LawPaySettings.OperatingAccountLive))
                            ret.AccountType |= PaymentProcessorAccountType.Operating;
                        if (settings.OnlyMakePaymentsFromTrust)
                            ret.AccountType = PaymentProcessorAccountType.Trust;

                        // ValidatePayment passes false here, so a payment does not query the
                        // merchant's required fields.
                        if (includeRequiredFields)
                            ret.RequiredFields = await GetLawPayRequiredFields(settings.Keys.SecretKeyLive, ret.GeneralSettings.LawPaySettings.TrustAccountLive, ret.GeneralSettings.LawPaySettings.OperatingAccountLive);
                        // The allowed country list is fetched only when the required fields
                        // include country.
                        if (ret.RequiredFields.Contains("country"))
                            ret.AllowedCountries = await GetLawPayAllowedCountries(settings.Keys.SecretKeyLive, ret.GeneralSettings.LawPaySettings.TrustAccountLive, ret.GeneralSettings.LawPaySettings.OperatingAccountLive);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(ret.GeneralSettings.LawPaySettings.TrustAccountTest))
                            ret.AccountType |= PaymentProcessorAccountType.Trust;
                        if (!string.IsNullOrEmpty(ret.GeneralSettings.LawPaySettings.OperatingAccountTest))
                            ret.AccountType |= PaymentProcessorAccountType.Operating;
                        if (settings.OnlyMakePaymentsFromTrust)
                            ret.AccountType = PaymentProcessorAccountType.Trust;

                        if (includeRequiredFields)
                            ret.RequiredFields = await GetLawPayRequiredFields(settings.Keys.SecretKeyTest, ret.GeneralSettings.LawPaySettings.TrustAccountTest, ret.GeneralSettings.LawPaySettings.OperatingAccountTest);
                        if (ret.RequiredFields.Contains("country"))
                            ret.AllowedCountries = await GetLawPayAllowedCountries(settings.Keys.SecretKeyTest, ret.GeneralSettings.LawPaySettings.TrustAccountTest, ret.GeneralSettings.LawPaySettings.OperatingAccountTest);
                    }
                    ret.CompanyInfo = settings.CompanyName;
                    ret.CompanyLogo = settings.CompanyLogo;

                    ret.OnlyMakePaymentsFromTrust = settings.OnlyMakePaymentsFromTrust;
                }
            }
            else if (ret.ActiveProcessor == PaymentProcessor.Payrix)
            {
                PayrixSettings settings = requestManager.GetServerSettings<PayrixSettings>();
                // Same rule as LawPay: an unauthorized Payrix connection falls back to
                // NoProcessor.
                if (!settings.IsAuthorized)
                    ret.ActiveProcessor = PaymentProcessor.NoProcessor;
                else
                {
                    ret.PublicKey = settings.Keys.MerchantApiKey;
                    // Payrix mode comes from a server setting that defaults to live, not from the
                    // processor settings object.
                    ret.IsLive = requestManager.GetServerSettingBool("Payrix_IsLive", true);
                    if (!string.IsNullOrEmpty(ret.GeneralSettings.PayrixSettings.TrustAccount))
                        ret.AccountType |= PaymentProcessorAccountType.Trust;
                    if (!string.IsNullOrEmpty(ret.GeneralSettings.PayrixSettings.OperatingAccount))
                        ret.AccountType |= PaymentProcessorAccountType.Operating;
                    if (settings.OnlyMakePaymentsFromTrust)
                        ret.AccountType = PaymentProcessorAccountType.Trust;
                    ret.CompanyInfo = settings.CompanyName;
                    ret.CompanyLogo = settings.CompanyLogo;
                    ret.OnlyMakePaymentsFromTrust = settings.OnlyMakePaymentsFromTrust;
                    // Only the Payrix branch copies the disbursement account settings.
                    ret.DisburseFundsAccount = settings.DisburseFundsAccount;
                    ret.DisburseFundsBankAccount = settings.DisburseFundsBankAccount;
                }
            }
            else if (ret.ActiveProcessor == PaymentProcessor.CBPayments)
            {
                CBStripeSettings settings = requestManager.GetServerSettings<CBStripeSettings>();
                ret.IsLive = settings.IsLive;

                // The secret and publishable keys are chosen by CBStripeSettings.IsLive. If either
                // is blank, the method returns at once with NoProcessor and no company info.
                string stripeSecretKey = requestManager.GetServerSetting(ret.IsLive ? "Stripe_SecretKey" : "Stripe_SecretKey_TestMode");
                string stripePublicKey = requestManager.GetServerSetting(ret.IsLive ? "Stripe_PublishableKey" : "Stripe_PublishableKey_TestMode");
                    
                if (string.IsNullOrWhiteSpace(stripeSecretKey) || string.IsNullOrWhiteSpace(stripePublicKey))
                {
                    ret.ActiveProcessor = PaymentProcessor.NoProcessor;
                    return ret;
                }

                ret.PublicKey = stripePublicKey;

                if (!string.IsNullOrEmpty(ret.GeneralSettings.CBStripeSettings.TrustAccount))
                    ret.AccountType |= PaymentProcessorAccountType.Trust;
                if (!string.IsNullOrEmpty(ret.GeneralSettings.CBStripeSettings.OperatingAccount))
                    ret.AccountType |= PaymentProcessorAccountType.Operating;
                if (settings.OnlyMakePaymentsFromTrust)
                    ret.AccountType = PaymentProcessorAccountType.Trust;
                ret.OnlyMakePaymentsFromTrust = settings.OnlyMakePaymentsFromTrust;
                ret.CompanyInfo = settings.CompanyName;
                ret.CompanyLogo = settings.CompanyLogo;
            }
            return ret;
        }

        /// <summary>
        /// Reads the merchant record and collects the required fields of the two given accounts.
        /// The comma lists are unioned without duplicates, so "postal_code,cvv" and
        /// "postal_code,country" give postal_code, cvv and country. An empty account list gives an
        /// empty array, and a failed call throws LawPayException with the body or the transport
        /// error.
        /// </summary>
        private static async Task<string[]> GetLawPayRequiredFields(string secretKey, string account1, string account2)
        {
            RestRequest request = new RestRequest(Method.GET);
            RestClientTls12 restClient = new RestClientTls12("https://api.chargeio.com/v1/merchant");
            restClient.Authenticator = new HttpBasicAuthenticator(secretKey, string.Empty);
            IRestResponse restResponse = await restClient.ExecuteTaskAsync(request);
            if (IsSuccessStatusCode(restResponse.StatusCode))
            {
                LawPayMerchantDetails details = JsonConvert.DeserializeObject<LawPayMerchantDetails>(restResponse.Content);

                if (!CollectionIsNullOrEmpty(details.MerchantAccounts))
                {
                    String[] requiredFields1 = new String[] { };
                    String[] requiredFields2 = new String[] { };
                    for (int i = 0; i < details.MerchantAccounts.Count; i++)
                    {
                        LawPayProcessingAccount merchantAccount = details.MerchantAccounts[i];
                        if (!string.IsNullOrEmpty(merchantAccount.RequiredFieldsString))
                        {
                            // An account id matching neither argument is ignored, and when both
                            // arguments name the same account only the first array receives it.
                            if (merchantAccount.ID == account1)
                                requiredFields1 = merchantAccount.RequiredFieldsString.Split(',');
                            else if (merchantAccount.ID == account2)
                                requiredFields2 = merchantAccount.RequiredFieldsString.Split(',');
                        }
                    }
                    return requiredFields1.Union(requiredFields2).ToArray();
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(restResponse.Content))
                    throw new LawPayException("loading LawPay configuration", (int)restResponse.StatusCode, restResponse.Content);
                else
                    throw new LawPayException("loading LawPay configuration", restResponse.ErrorMessage, restResponse.ErrorException);
            }
            return new String[] { };
        }

        /// <summary>
        /// Works like GetLawPayRequiredFields but unions the accounts' allowed country lists. A
        /// country listed by both accounts appears once.
        /// </summary>
        private static async Task<string[]> GetLawPayAllowedCountries(string secretKey, string account1, string account2)
        {
            RestRequest request = new RestRequest(Method.GET);
            RestClientTls12 restClient = new RestClientTls12("https://api.chargeio.com/v1/merchant");
            restClient.Authenticator = new HttpBasicAuthenticator(secretKey, string.Empty);
            IRestResponse restResponse = await restClient.ExecuteTaskAsync(request);
            if (IsSuccessStatusCode(restResponse.StatusCode))
            {
                LawPayMerchantDetails details = JsonConvert.DeserializeObject<LawPayMerchantDetails>(restResponse.Content);

                if (!CollectionIsNullOrEmpty(details.MerchantAccounts))
                {
                    String[] allowedCountries1 = new String[] { };
                    String[] allowedCountries2 = new String[] { };
                    for (int i = 0; i < details.MerchantAccounts.Count; i++)
                    {
                        LawPayProcessingAccount merchantAccount = details.MerchantAccounts[i];
                        if (!string.IsNullOrEmpty(merchantAccount.AllowedCountries))
                        {
                            if (merchantAccount.ID == account1)
                                allowedCountries1 = merchantAccount.AllowedCountries.Split(',');
                            else if (merchantAccount.ID == account2)
                                allowedCountries2 = merchantAccount.AllowedCountries.Split(',');
                        }
                    }
                    return allowedCountries1.Union(allowedCountries2).ToArray();
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(restResponse.Content))
                    throw new LawPayException("loading LawPay configuration", (int)restResponse.StatusCode, restResponse.Content);
                else
                    throw new LawPayException("loading LawPay configuration", restResponse.ErrorMessage, restResponse.ErrorException);
            }
            return new String[] { };
        }

        /// <summary>
        /// Reports whether an overpayment could go into trust. It returns false when the single
        /// account to replenish is a retainer, when there is no default trust account, or when the
        /// default account is a retainer and nothing is chosen from the lists. It also returns
        /// false when the LawPay trust account id for the current mode is blank or the account type
        /// lacks the Trust flag.
        /// </summary>
        public async Task<bool> ValidateOverpaymentsToTrust(Guid invoiceId, PaymentProcessorSettings settings)
        {
            bool ret = true;

            PaymentProcessingDetails details = new PaymentProcessingDetails();
            details.CurrentBillId = MesaUtilsBase.ParseGuid(invoiceId);

            // Fills BillableId, which the account lookups below need.
            GetCurrentBillDetails(ref details);

            bool multipleAccounts = false;
            details.TrustAccountsForReplenishment = this.TrustAccountsForReplenishment(details.BillableId, details.CurrentBillId);
            details.RetainerAccountsForReplenishment = this.RetainerAccountsForReplenishment(details.BillableId, details.CurrentBillId);

            // Two or more accounts needing replenishment count as multiple, and then no single
            // account on the bill is picked.
            if (details.TrustAccountsForReplenishment.Count() + details.RetainerAccountsForReplenishment.Count() > 1)
                multipleAccounts = true;

            if (details.TrustAccountsForReplenishment.Count() > 0)
            {
                details.TotalTrustReplenishmentRequired = details.TrustAccountsForReplenishment.Sum(x => x.TrustReplenishmentRequired);
            }
            if (details.RetainerAccountsForReplenishment.Count() > 0)
            {
                details.TotalRetainerReplenishmentRequired = details.RetainerAccountsForReplenishment.Sum(x => x.TrustReplenishmentRequired);
            }

            // With at most one account, trust replenishment wins over retainer when choosing the
            // account on the bill.
            if (!multipleAccounts)
            {
                if (details.TotalTrustReplenishmentRequired > 0)
                {
                    details.TrustOrRetainerAccountOnBill = details.TrustAccountsForReplenishment.FirstOrDefault();
                }
                else if (details.TotalRetainerReplenishmentRequired > 0)
                {
                    details.TrustOrRetainerAccountOnBill = details.RetainerAccountsForReplenishment.FirstOrDefault();
                }
            }

            details.TrustAccount = this.GetDefaultTrustAccount(details.BillableId, details.CurrentBillId);

            // A single retainer account to replenish rules out overpayments, since extra money
            // would land in a retainer.
            if (!multipleAccounts && details.TrustOrRetainerAccountOnBill != null &&
                details.TrustOrRetainerAccountOnBill.IsRetainer)
            {
                ret = false;
            }

            // Without a default trust account there is nowhere to put an overpayment, so the
            // method returns at once.
            if (details.TrustAccount == null)
                return false;

            if (!multipleAccounts && details.TrustOrRetainerAccountOnBill == null &&
                details.TrustAccount.IsRetainer)
            {
                ret = false;
            }

            if ((settings.IsLive && string.IsNullOrEmpty(settings.GeneralSettings.LawPaySettings.TrustAccountLive)) ||
                (!settings.IsLive && string.IsNullOrEmpty(settings.GeneralSettings.LawPaySettings.TrustAccountTest)))
            {
                ret = false;
            }

            if (!MesaUtilsBase.EnumHasSetting((int)settings.AccountType, PaymentProcessorAccountType.Trust))
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Runs the whole payment: validate, charge, add tracking rows, book, update tracking, then
        /// save the log. Any exception adds its message to the log, saves it and rethrows. If
        /// booking fails after a successful charge, the saved log still shows ChargeWasSuccessful
        /// as true.
        /// </summary>
        public async Task<OnlinePaymentReceipt> ChargeCard(PaymentToProcess payment)
        {
            try
            {
                // A fresh log per call keeps messages from an earlier payment on this instance out
                // of this one.
                _log = new PaymentProcessorLogItem();
                PaymentProcessingDetails details = await ValidatePayment(payment);

                OnlinePaymentReceipt receipt = await SendToPaymentProcessor(payment, details);
                _log.ChargeWasSuccessful = true;

                PaymentDetailsToAddToTorlaro otherPaymentInfo = new PaymentDetailsToAddToTorlaro
                {
                    CardHolderName = receipt.CardholderName,
                    PaymentDate = receipt.Date
                };

                // Payrix tracking rows are added only for a captured charge. Otherwise PaymentType
                // stays unset and AddChargeToTorlaro books it like other processors, with no
                // Payrix settlement date.
                if (payment.PaymentType == PaymentProcessor.Payrix.ToString())
                {
                    if (receipt.PaymentStatus == PayrixTransactionStatus.Captured.ToString())
                    {
                        this.InsertPayrixPaymentTracking(details, payment);
                        otherPaymentInfo.PaymentType = PaymentProcessor.Payrix.ToString();
                        otherPaymentInfo.IsPayrixEcheckAch = payment.IsPayrixEcheckOrAch;
                    }
                }
                else if (payment.PaymentType == PaymentProcessor.CBPayments.ToString())
                {
                    // Tracking rows are added before AddChargeToTorlaro, whose saves update the
                    // rows by reference number.
                    this.InsertCBStripePaymentTracking(details, payment);
                    otherPaymentInfo.PaymentType = PaymentProcessor.CBPayments.ToString();
                }

                this.AddChargeToTorlaro(details, otherPaymentInfo);

                // After booking, each CBPayments payment intent row is updated once more with an
                // empty id and only the last flag set. Two charges get two updates.
                if (string.Equals(payment.PaymentType, PaymentProcessor.CBPayments.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    // If Pay with trust and operating account, this updates when Trust payment is processed (in previous method)
                    if (payment.CBStripePaymentInfo.PayToMultipleAccounts)
                    {
                        _requestManager.UpdatePayrixPaymentTransactionTracking(payment.CBStripePaymentInfo.FirstCharge.PaymentIntentId, Guid.Empty, false, false, true);
                        _requestManager.UpdatePayrixPaymentTransactionTracking(payment.CBStripePaymentInfo.SecondCharge.PaymentIntentId, Guid.Empty, false, false, true);
                    }
                    else
                    {
                        _requestManager.UpdatePayrixPaymentTransactionTracking(payment.CBStripePaymentInfo.FirstCharge.PaymentIntentId, Guid.Empty, false, false, true);
                    }
                }


                _log.TorlaroUpdated = true;

                this.SaveLog();
                return receipt;
            }
            catch (Exception ex)
            {
                _log.Messages += string.Format(" Exception: {0}", ex.Message);
                this.SaveLog();
                throw;
            }
        }

        /// <summary>
        /// Checks the payment and splits it into an operating part spread over bills and a trust
        /// part for replenishments. It then sets the amounts that go to trust and retainer accounts
        /// and computes the convenience fee. Every failure throws, mostly ValidationException with
        /// a message meant for the payer. ChargeCard, ValidateDataBeforeMakingPayment,
        /// GetCBStripePaymentsInfomation and PreparePayrixTransForACH all start with this method.
        /// </summary>
        private async Task<PaymentProcessingDetails> ValidatePayment(PaymentToProcess payment)
        {
            PaymentProcessingDetails details = new PaymentProcessingDetails();
            bool usePreBills = _requestManager.GetServerSettingBool(Mesa.MesaSysSettingsKeys.UsePrebills, false);

            if (payment == null)
                throw new ArgumentNullException("payment", "Invalid payment details specified.");
            if (payment.AmountInDollars <= 0)
                throw new ValidationException("Please enter a valid payment amount.");
            // When only preparing a Payrix ACH transaction, the log fields are left alone so the
            // later ChargeCard run records them.
            if (!payment.PreparePayrixTransForACH)
                _log.TotalAmount = payment.AmountInDollars;
            // CBPayments charges come from a setup intent and ACH preparation happens before any
            // token exists, so neither needs a token here.
            if (payment.PaymentType != PaymentProcessor.CBPayments.ToString())
            {
                if (payment.PreparePayrixTransForACH == false)
                {
                    if (string.IsNullOrEmpty(payment.Token))
                        throw new ArgumentNullException("token", "Missing payment token information.");
                }
            }

            // The names of object type 30 fill the payer-facing messages below, such as "Unable to
            // determine the {0} to pay".
            SchemaObject billType = _requestManager.GetObjectTypeList(true, new int[] { 30 })[0];
            details.BillTypeSingularName = billType.SingularName;
            details.BillTypePluralName = billType.Name;

            details.CurrentBillId = MesaUtilsBase.ParseGuid(payment.MainInvoiceId);
            if (details.CurrentBillId == Guid.Empty)
                throw new ValidationException(string.Format("Unable to determine the {0} to pay.", details.BillTypeSingularName.ToLower()));

            // Left at DateTime.MinValue when not given, and the receipt methods then take the
            // processor's date or the current UTC time.
            if (payment.DateReceived != DateTime.MinValue)
                details.DateReceived = payment.DateReceived;

            if (!payment.PreparePayrixTransForACH)
                _log.BillId = details.CurrentBillId;

            // Loads balance, name, billable, client, posted flag and consolidated flag for the
            // bill.
            GetCurrentBillDetails(ref details);

            if (usePreBills && !details.CurrentBillIsPosted)
                throw new ValidationException("Cannot apply payment to a pre bill");

            // Without a billable there are no other bills to spread over, so a plain bill is paid
            // on its own.
            if (details.BillableId == Guid.Empty && !details.CurrentBillIsConsolidated)
                payment.PayOnlyThisInvoice = true;

            List<Invoice> consolidatedBillInvoices = new List<Invoice>();

            if (details.CurrentBillIsConsolidated)
            {
                // Each invoice of a consolidated bill gets its matter id from field 1000151. That
                // id stands in for the billable in the account lookups and AR balances below.
                consolidatedBillInvoices = _requestManager.Get_GetInvoicesByConsolidatedBill(details.CurrentBillId.ToString());
                foreach (var inv in consolidatedBillInvoices)
                {
                    inv.MatterId = MesaUtilsBase.ParseGuid(_requestManager.GetFieldValue(inv.InvoiceId, 30, 1000151));
                }
            }

            // The default trust account is loaded for plain and consolidated bills alike, using
            // the bill's own billable id.
            details.TrustAccount = this.GetDefaultTrustAccount(details.BillableId, details.CurrentBillId);
            bool multipleAccounts = false;

            if (!details.CurrentBillIsConsolidated)
            {
                details.TrustAccountsForReplenishment = this.TrustAccountsForReplenishment(details.BillableId, details.CurrentBillId);
                details.RetainerAccountsForReplenishment = this.RetainerAccountsForReplenishment(details.BillableId, details.CurrentBillId);
            }
            else
            {
                details.TrustAccountsForReplenishment = new List<InvoiceTrustModel>();
                details.RetainerAccountsForReplenishment = new List<InvoiceTrustModel>();

                // For a consolidated bill the replenishment lists gather the accounts of every
                // invoice's matter.
                foreach (var inv in consolidatedBillInvoices)
                {
                    details.TrustAccountsForReplenishment.AddRange(this.TrustAccountsForReplenishment(inv.MatterId.Value, inv.InvoiceId));
                    details.RetainerAccountsForReplenishment.AddRange(this.RetainerAccountsForReplenishment(inv.MatterId.Value, inv.InvoiceId));
                }
            }

            if (details.TrustAccountsForReplenishment.Count() + details.RetainerAccountsForReplenishment.Count() > 1)
                multipleAccounts = true;

            details.hasMultipleAccounts = multipleAccounts;

            // The totals stay 0 when a list is empty, which later reads as no replenishment due.
            if (details.TrustAccountsForReplenishment.Count() > 0)
            {
                details.TotalTrustReplenishmentRequired = details.TrustAccountsForReplenishment.Sum(x => x.TrustReplenishmentRequired);
            }
            if (details.RetainerAccountsForReplenishment.Count() > 0)
            {
                details.TotalRetainerReplenishmentRequired = details.RetainerAccountsForReplenishment.Sum(x => x.TrustReplenishmentRequired);
            }

            if (!multipleAccounts)
            {
                if (details.TotalTrustReplenishmentRequired > 0)
                {
                    details.TrustOrRetainerAccountOnBill = details.TrustAccountsForReplenishment.FirstOrDefault();
                }
                else if (details.TotalRetainerReplenishmentRequired > 0)
                {
                    details.TrustOrRetainerAccountOnBill = details.RetainerAccountsForReplenishment.FirstOrDefault();
                }
            }

            // Required fields are not fetched, so no LawPay merchant call happens during
            // validation.
            details.Settings = await GetSettings(_requestManager, false, details.CurrentBillId, details.CurrentBillIsConsolidated);

            // When set, the checks below allow the payment to exceed what is owed and send the
            // extra to trust.
            bool allowPaymentsToExceedAmountOwed = details.Settings.GeneralSettings.AllowOverpaymentsToTrust;

            if (!payment.PreparePayrixTransForACH)
            {
                _log.ProcessorName = details.Settings.ActiveProcessor.ToString();
                _log.AccountTypeName = details.Settings.AccountType.ToString();
            }
            details.ChargeDescription = string.Format("Payment for {0}", details.CurrentBillName);
            details.OperatingChargeAmount = 0;
            // TotalChargeAmount is the payment without fee; ConvFeeCalculations sets the fee
            // separately at the end.
            details.TotalChargeAmount = payment.AmountInDollars;
            details.BillsToPay = new List<PaymentCreditDistribution>();

            // Used both to cap the payment and, with several accounts, to require that the trust
            // part covers every replenishment.
            decimal totalReplenishments = details.TotalTrustReplenishmentRequired + details.TotalRetainerReplenishmentRequired;
            if (details.CurrentBillIsConsolidated && details.Settings.GeneralSettings.DoConsolidatedBillTypeFirstPayments)
            {
                // Type-first distributions come from the request manager and their sum becomes the
                // operating part. This path skips the balance checks of the branches below.
                List<PaymentCreditDistribution> distributions = _requestManager.GetConsolidatedBillTypeFirstDistributions(details.CurrentBillId, payment.AmountInDollars, false);
                details.BillsToPay.AddRange(distributions);
                details.OperatingChargeAmount = distributions.Sum(d => d.Amount);
            }
            else if (payment.PayOnlyThisInvoice)
            {
                //paying using the Payment Now link
                if (payment.AmountInDollars > details.CurrentBillBalance)
                    throw new ValidationException(string.Format("Unable to process your payment.  The payment amount exceeds the {0}'s current balance of {1:C2}.",
                        details.BillTypeSingularName.ToLower(), details.CurrentBillBalance));
                // A plain bill takes the whole amount. A consolidated bill is paid invoice by
                // invoice in list order: with balances 100 and 50 and a payment of 120, the first
                // gets 100 and the second 20.
                if (!details.CurrentBillIsConsolidated)
                {
                    details.BillsToPay.Add(new PaymentCreditDistribution() { InvoiceId = details.CurrentBillId, Amount = payment.AmountInDollars });
                    details.OperatingChargeAmount = payment.AmountInDollars;
                }
                else
                {
                    decimal remainingPaymentAmount = payment.AmountInDollars;
                    for (int i = 0; i < consolidatedBillInvoices.Count && remainingPaymentAmount > 0; i++)
                    {
                        Invoice inv = consolidatedBillInvoices[i];
                        decimal amtToPay = remainingPaymentAmount >= inv.Balance ? inv.Balance : remainingPaymentAmount;
                        details.BillsToPay.Add(new PaymentCreditDistribution() { InvoiceId = inv.InvoiceId, Amount = amtToPay });
                        details.OperatingChargeAmount += amtToPay;
                        remainingPaymentAmount -= amtToPay;
                    }
                }
            }
            else if (!details.CurrentBillIsConsolidated)
            {
                // Only a positive AR balance counts toward what is owed. With AR 200 and
                // replenishments of 50 the cap is 250, so a payment of 300 is refused unless
                // overpayments are allowed.
                decimal billableArBalance = _requestManager.GetBillableArBalance(details.BillableId);
                decimal outstandingBalance;
                if(billableArBalance > 0)
                {
                    outstandingBalance = billableArBalance + totalReplenishments;
                } else
                {
                    outstandingBalance = totalReplenishments;
                }

                if (outstandingBalance <= 0)
                    throw new ValidationException(string.Format("There are no outstanding {0} to pay.", details.BillTypePluralName.ToLower()));
                if (payment.AmountInDollars > outstandingBalance && !allowPaymentsToExceedAmountOwed)
                    //(new) the check should be pass when the bool allowPaymentsToExceedAmountOwed was set, because it can make the payment to exceed the amount owed
                    throw new ValidationException(string.Format("Unable to process your payment.  The payment amount exceeds the outstanding balance of {0:C2}.",
                       outstandingBalance));

                decimal operatingPayment = 0;
                // GetBillsToPay applies at most the AR balance, so the rest of the payment becomes
                // the trust part.
                details.BillsToPay = GetBillsToPay(details.BillableId, billableArBalance, payment.AmountInDollars, out operatingPayment);
                details.OperatingChargeAmount = operatingPayment;
            }
            else
            {
                decimal billableArBalance = 0;
                decimal remainingPaymentAmount = payment.AmountInDollars;
                decimal totalOperatingPayment = 0;
                decimal sumOfArBalances = 0;
                // Each invoice's matter gets bills paid from what remains, and the remainder drops
                // by that matter's AR balance. With AR 80 and 60 and a payment of 100, the first
                // matter takes 80 and the second is offered 20.
                for (int i = 0; i < consolidatedBillInvoices.Count && remainingPaymentAmount > 0; i++)
                {
                    Invoice inv = consolidatedBillInvoices[i];
                    decimal arBalance = _requestManager.GetBillableArBalance(inv.MatterId.Value);
                    sumOfArBalances += arBalance;
                    decimal operatingPayment = 0;
                    details.BillsToPay.AddRange(GetBillsToPay(inv.MatterId.Value, arBalance, remainingPaymentAmount, out operatingPayment));
                    totalOperatingPayment += operatingPayment;

                    if (arBalance >= remainingPaymentAmount)
                        remainingPaymentAmount = 0;
                    else
                        remainingPaymentAmount = remainingPaymentAmount - arBalance;
                }

                if (sumOfArBalances > 0)
                {
                    billableArBalance = sumOfArBalances;
                }
                else
                {
                    billableArBalance = 0;
                }

                details.OperatingChargeAmount = totalOperatingPayment;
                decimal outstandingBalance;
                if (billableArBalance > 0)
                {
                    outstandingBalance = billableArBalance + totalReplenishments;
                }
                else
                {
                    outstandingBalance = totalReplenishments;
                }

                if (outstandingBalance <= 0)
                    throw new ValidationException(string.Format("There are no outstanding {0} to pay.", details.BillTypePluralName.ToLower()));
                // Unlike a plain bill, a consolidated bill never lets the payment exceed the
                // outstanding total, even with overpayments allowed.
                if (payment.AmountInDollars > outstandingBalance)
                    throw new ValidationException(string.Format("Unable to process your payment.  The payment amount exceeds the outstanding balance of {0:C2}.",
                          outstandingBalance));
            }

            //Checks for partial payments
            if (multipleAccounts && !payment.PayOnlyThisInvoice)
            {
                // With several accounts the trust part cannot be split by guess. Without
                // overpayments it must equal the replenishment total exactly, and with them it
                // must be at least that total. For example, operating 200, replenishments 80 and a
                // payment of 250 leave 50 for trust, which is refused.
                if (!allowPaymentsToExceedAmountOwed && ((payment.AmountInDollars - details.OperatingChargeAmount) != totalReplenishments) ||
                    allowPaymentsToExceedAmountOwed && (payment.AmountInDollars - details.OperatingChargeAmount) < totalReplenishments)
                {
                    throw new ValidationException(string.Format("Unable to process your payment. Partial payments cannot be split among replenishments."));
                }
            }

            // A single retainer to replenish may receive exactly its replenishment and no more,
            // even when overpayments are allowed.
            if (!multipleAccounts && allowPaymentsToExceedAmountOwed && details.TrustOrRetainerAccountOnBill != null
                && details.TrustOrRetainerAccountOnBill.IsRetainer
                && (payment.AmountInDollars - details.OperatingChargeAmount) > totalReplenishments)
                //dont apply overpayments to a retainer
            {
                throw new ValidationException(string.Format("Unable to process your payment. Overpayments cannot be made to retainer accounts."));
            }


            // Everything not applied to bills is the trust part, overpayment included.
            details.TrustChargeAmount = payment.AmountInDollars - details.OperatingChargeAmount;

            // Several accounts on a merchant that takes payments only into trust: retainer
            // replenishments go to the operating side, and trust gets its replenishment total or,
            // with overpayments, the trust part minus the retainer total. For example, a trust
            // part of 130 with retainers 30 gives trust 100. A merchant taking both kinds uses the
            // same rule, but only when the trust part is above zero.
            if (multipleAccounts)
            {
                if (details.Settings.AccountType == PaymentProcessorAccountType.Trust)
                {
                    details.AmountToOperating = details.TotalRetainerReplenishmentRequired;
                    if (!allowPaymentsToExceedAmountOwed)
                    {
                        details.AmountToDepositToTrust = details.TotalTrustReplenishmentRequired;
                    }
                    else
                    {
                        details.AmountToDepositToTrust = ((details.TrustChargeAmount) - details.TotalRetainerReplenishmentRequired);
                    }
                }
                else if (details.Settings.AccountType == PaymentProcessorAccountType.Both)
                {
                    details.AmountToOperating = details.TrustChargeAmount > 0 ? details.TotalRetainerReplenishmentRequired : 0;
                    if (!allowPaymentsToExceedAmountOwed)
                    {
                        details.AmountToDepositToTrust = details.TrustChargeAmount > 0 ? details.TotalTrustReplenishmentRequired : 0;
                    }
                    else
                    {
                        details.AmountToDepositToTrust = details.TrustChargeAmount > 0 ? ((details.TrustChargeAmount) - details.TotalRetainerReplenishmentRequired) : 0;
                    }
                }
            }

            // As at the top, ACH preparation leaves the log amounts for the later charge.
            if (!payment.PreparePayrixTransForACH)
            {
                _log.OperatingAmount = details.OperatingChargeAmount;
                _log.TrustAmount = details.TrustChargeAmount;
            }

            // With at most one account: a retainer on a trust-only merchant takes the whole
            // payment on the operating side, and on a both-account merchant it takes the trust
            // part. Otherwise trust receives the whole payment (trust-only) or the trust part
            // (both). An operating-only merchant sets neither amount.
            if (!multipleAccounts)
            {
                if (details.TrustOrRetainerAccountOnBill != null &&
                    details.TrustOrRetainerAccountOnBill.IsRetainer &&
                    details.Settings.AccountType == PaymentProcessorAccountType.Trust)
                {
                    details.AmountToOperating = details.TotalChargeAmount;
                }
                else if (details.TrustOrRetainerAccountOnBill != null &&
                    details.TrustOrRetainerAccountOnBill.IsRetainer &&
                    details.Settings.AccountType == PaymentProcessorAccountType.Both)
                {
                    details.AmountToOperating = details.TrustChargeAmount;
                }
                else
                {
                    if (details.Settings.AccountType == PaymentProcessorAccountType.Trust)
                    {
                        details.AmountToDepositToTrust = details.TotalChargeAmount;
                    }
                    else if (details.Settings.AccountType == PaymentProcessorAccountType.Both)
                    {
                        details.AmountToDepositToTrust = details.TrustChargeAmount;
                    }
                }
            }

            // These checks run only when some money is headed for trust or retainer accounts.
            if ((details.TrustChargeAmount > 0 || details.AmountToDepositToTrust > 0 || details.AmountToOperating > 0))
            {
                if (!MesaUtilsBase.EnumHasSetting((int)details.Settings.AccountType, PaymentProcessorAccountType.Trust))
                    throw new ValidationException("This merchant is not setup to accept Trust payments.  Please contact them if you wish to replenish your trust account.");
                // A trust part with no single account to receive it is refused unless overpayments
                // are allowed, in which case AddChargeToTorlaro falls back to the default trust
                // account.
                if (!details.hasMultipleAccounts && details.TrustChargeAmount > 0 && details.TrustOrRetainerAccountOnBill == null && !allowPaymentsToExceedAmountOwed)
                    throw new ValidationException("Unable to determine the trust or retainer replenishment to add your payment to.");
                if (details.hasMultipleAccounts && details.TrustChargeAmount > 0 &&
                    details.TrustAccountsForReplenishment.Count() == 0 && details.RetainerAccountsForReplenishment.Count() == 0 &&
                    !allowPaymentsToExceedAmountOwed)
                    throw new ValidationException("Unable to determine the trust or retainer replenishment to add your payment to.");
                if (details.Settings.AccountType == PaymentProcessorAccountType.Trust && details.TrustAccount == null)
                    throw new ValidationException("Unable to determine the trust or retainer account to add your payment to.");
            }

            // Runs last because the fee base depends on OperatingChargeAmount, AmountToOperating,
            // AmountToDepositToTrust and Settings, all set above.
            ConvFeeCalculations(payment, ref details);
            return details;
        }

        /// <summary>
        /// Dispatches on the processor chosen by GetSettings. NoProcessor and any other value throw
        /// the not-authorized message.
        /// </summary>
        private async Task<OnlinePaymentReceipt> SendToPaymentProcessor(PaymentToProcess payment, PaymentProcessingDetails details)
        {
            if (details.Settings.ActiveProcessor == PaymentProcessor.Stripe)
                return this.SendToStripe(details, payment);
            else if (details.Settings.ActiveProcessor == PaymentProcessor.LawPay)
                return await this.SendToLawPay(details, payment);
            else if (details.Settings.ActiveProcessor == PaymentProcessor.Payrix)
                return await this.SendToPayrix(details, payment);
            else if (details.Settings.ActiveProcessor == PaymentProcessor.CBPayments)
                return await SendToCBStripePayment(details, payment);
            else
                throw new System.Exception("This merchant has not authorized credit card transactions.");
        }

        /// <summary>
        /// Makes one charge for the total payment without any convenience fee. The dollar amount
        /// becomes cents by truncation, so 12.349 charges 1234. The date is the received date when
        /// given, otherwise the charge's creation time.
        /// </summary>
        private OnlinePaymentReceipt SendToStripe(PaymentProcessingDetails details, PaymentToProcess payment)
        {
            var chargeOptions = new Stripe.ChargeCreateOptions()
            {
                Amount = (long)(int)(details.TotalChargeAmount * 100),
                Currency = "usd",
                Description = details.ChargeDescription,
                Source = payment.Token
            };

            string userId = _requestManager.GetServerSetting("Stripe_UserId");
            string sk = STRIPE_LIVE_KEY;
            if (!details.Settings.IsLive)
                sk = STRIPE_TEST_KEY;
            // Sets the library-wide key as well as the per-request key. This affects every Stripe
            // call in the process, including those using SetupCBStripeConfiguration.
            Stripe.StripeConfiguration.ApiKey = sk;

            var requestOptions = new Stripe.RequestOptions()
            {
                ApiKey = sk,
                StripeAccount = userId
            };
            var chargeManager = new Stripe.ChargeService();
            // This setting is process-wide and stays in force for every later request from the
            // application domain.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            Stripe.Charge charge = chargeManager.Create(chargeOptions, requestOptions);
            // A charge that comes back with a failure message is turned into an exception, so
            // ChargeCard logs it and books nothing.
            if (!string.IsNullOrEmpty(charge.FailureMessage))
                throw new System.Exception(charge.FailureMessage);
            DateTime dateReceived = details.DateReceived;
            if (details.DateReceived == DateTime.MinValue)
                dateReceived = charge.Created;
            OnlinePaymentReceipt rec = new OnlinePaymentReceipt()
            {
                ProcessedBy = PaymentProcessor.Stripe,
                Date = dateReceived,
                BillDescription = details.ChargeDescription,
                LastFourOfCardNumber = charge.PaymentMethodDetails?.Card?.Last4,
                PaymentMethod = charge.PaymentMethodDetails?.Card?.Brand,
                CurrentBillId = details.CurrentBillId,
                Lines = GetLines(details),
                CompanyLogo = details.Settings.CompanyLogo
            };

            return rec;
        }

        /// <summary>
        /// When both parts are positive and the merchant does not take both kinds, one combined
        /// line shows TotalChargeAmount. Otherwise there is one line per positive part. For
        /// example, operating 200 and trust 50 on a both-account merchant give two lines. A fee
        /// line is added only for LawPay, Payrix and CBPayments.
        /// </summary>
        private List<OnlinePaymentReceiptLine> GetLines(PaymentProcessingDetails details)
        {
            List<OnlinePaymentReceiptLine> lines = new List<OnlinePaymentReceiptLine>();
            if (details.TrustChargeAmount > 0 && details.OperatingChargeAmount > 0 && details.Settings.AccountType != PaymentProcessorAccountType.Both)
            {
                lines.Add(new OnlinePaymentReceiptLine() { Description = "Outstanding Balance and Trust Replenishment", Amount = details.TotalChargeAmount });
            }
            else
            {
                if (details.OperatingChargeAmount > 0)
                {
                    lines.Add(new OnlinePaymentReceiptLine() { Description = "Outstanding Balance", Amount = details.OperatingChargeAmount });
                }
                if (details.TrustChargeAmount > 0)
                {
                    lines.Add(new OnlinePaymentReceiptLine() { Description = "Trust Replenishment", Amount = details.TrustChargeAmount });
                }
            }

            if (details.TotalConvenienceFeeWithTax > 0)
            {
                if (details.Settings.ActiveProcessor == PaymentProcessor.LawPay || details.Settings.ActiveProcessor == PaymentProcessor.Payrix || details.Settings.ActiveProcessor == PaymentProcessor.CBPayments)
                {
                    lines.Add(new OnlinePaymentReceiptLine() { Description = "Convenience Fee", Amount = details.TotalConvenienceFeeWithTax });
                }
            }

            return lines;
        }

        /// <summary>
        /// Picks the accounts for the current mode. Without an operating id, trust is the only and
        /// primary account. Without a trust id, operating is the only account. With both, accountId
        /// is trust and accountId2 is operating. Token pays the operating account and Token2 pays
        /// trust. The operating charge comes first, and if the trust charge then throws, the
        /// operating charge is voided and the exception rethrown.
        /// </summary>
        private async Task<OnlinePaymentReceipt> SendToLawPay(PaymentProcessingDetails details, PaymentToProcess payment)
        {
            LawPayKeys keys = _requestManager.GetServerSettings<LawPayKeys>();
            string secretKey = string.Empty;
            string accountId = string.Empty;
            string accountId2 = string.Empty;

            bool multipleAccounts = details.hasMultipleAccounts;
            bool primaryIsTrust = false;
            if (details.Settings.IsLive)
            {
                secretKey = keys.SecretKeyLive;
                if (string.IsNullOrEmpty(details.Settings.GeneralSettings.LawPaySettings.OperatingAccountLive))
                {
                    accountId = details.Settings.GeneralSettings.LawPaySettings.TrustAccountLive;
                    primaryIsTrust = true;
                }
                else if (string.IsNullOrEmpty(details.Settings.GeneralSettings.LawPaySettings.TrustAccountLive))
                    accountId = details.Settings.GeneralSettings.LawPaySettings.OperatingAccountLive;
                else
                {
                    accountId2 = details.Settings.GeneralSettings.LawPaySettings.OperatingAccountLive;
                    accountId = details.Settings.GeneralSettings.LawPaySettings.TrustAccountLive;
                }
            }
            else
            {
                secretKey = keys.SecretKeyTest;
                if (string.IsNullOrEmpty(details.Settings.GeneralSettings.LawPaySettings.OperatingAccountTest))
                {
                    accountId = details.Settings.GeneralSettings.LawPaySettings.TrustAccountTest;
                    primaryIsTrust = true;
                }
                else if (string.IsNullOrEmpty(details.Settings.GeneralSettings.LawPaySettings.TrustAccountTest))
                    accountId = details.Settings.GeneralSettings.LawPaySettings.OperatingAccountTest;
                else
                {
                    accountId2 = details.Settings.GeneralSettings.LawPaySettings.OperatingAccountTest;
                    accountId = details.Settings.GeneralSettings.LawPaySettings.TrustAccountTest;
                }
            }

            // A missing secret key for the mode means the merchant never authorized charges, so
            // nothing is sent.
            if (string.IsNullOrEmpty(secretKey))
                throw new System.Exception("This merchant has not authorized credit card transactions.");

            if (!string.IsNullOrEmpty(accountId2) && !string.IsNullOrEmpty(accountId))
            {
                // Two configured accounts require a both-account type, unless payments go only to
                // trust, in which case the type must be Trust.
                if (details.Settings.AccountType != PaymentProcessorAccountType.Both && !details.Settings.OnlyMakePaymentsFromTrust)
                    throw new System.Exception("This merchant is not properly configured to process credit card transactions.");

                if (details.Settings.OnlyMakePaymentsFromTrust && details.Settings.AccountType != PaymentProcessorAccountType.Trust)
                    throw new System.Exception("This merchant is not properly configured to process credit card transactions.");

                // The trust charge needs its own token; without it neither charge is attempted.
                if (string.IsNullOrEmpty(payment.Token2))
                    throw new System.Exception("Unable to process payment to trust.");

                // With at most one account: if payments go only to trust, operating takes just the
                // fee and trust the whole payment. A retainer on the bill takes payment plus fee
                // on the operating side and nothing on trust. Otherwise operating takes its part
                // plus fee and trust its part. For example, 200 + 7.50 and 50. A zero amount sends
                // no charge, since SendToLawPay returns null for it.
                if (!multipleAccounts)
                {
                    LawPayCharge charge1 = null;
                    if (details.Settings.OnlyMakePaymentsFromTrust && (details.TrustOrRetainerAccountOnBill == null || !details.TrustOrRetainerAccountOnBill.IsRetainer))
                        charge1 = await SendToLawPay(secretKey, payment.Token, accountId2, details.TotalConvenienceFeeWithTax);
                    else if (details.TrustOrRetainerAccountOnBill != null && details.TrustOrRetainerAccountOnBill.IsRetainer)
                        charge1 = await SendToLawPay(secretKey, payment.Token, accountId2, details.TotalChargeAmount + details.TotalConvenienceFeeWithTax);
                    else
                        charge1 = await SendToLawPay(secretKey, payment.Token, accountId2, details.OperatingChargeAmount + details.TotalConvenienceFeeWithTax);

                    try
                    {
                        LawPayCharge charge2 = null;
                        if (details.Settings.OnlyMakePaymentsFromTrust && (details.TrustOrRetainerAccountOnBill == null || !details.TrustOrRetainerAccountOnBill.IsRetainer))
                            charge2 = await SendToLawPay(secretKey, payment.Token2, accountId, details.TotalChargeAmount);
                        else if (details.TrustChargeAmount > 0 && (details.TrustOrRetainerAccountOnBill == null || !details.TrustOrRetainerAccountOnBill.IsRetainer))
                            charge2 = await SendToLawPay(secretKey, payment.Token2, accountId, details.TrustChargeAmount);
                        // The operating charge is passed first, so its code becomes
                        // PaymentReferenceNumber and the trust charge's becomes
                        // TrustReferenceNumber.
                        return GetLawPayReceipt(details, charge1, charge2);
                    }
                    catch (Exception ex)
                    {
                        // Only the operating charge can need voiding here; a trust charge that
                        // failed was never created.
                        if (charge1 != null)
                        {
                            await VoidLawPayTransaction(secretKey, charge1.Id, "Voiding operating charge because trust charge failed.");
                        }
                        throw;
                    }

                }
                else
                {
                    // With several accounts the operating charge carries its part, the retainer
                    // replenishments and the fee. The trust charge carries AmountToDepositToTrust,
                    // or the whole payment when payments go only to trust. A retainer default
                    // trust account skips the trust charge.
                    LawPayCharge charge2 = null;
                    if (details.Settings.OnlyMakePaymentsFromTrust && (details.TrustAccount == null || !details.TrustAccount.IsRetainer))
                        charge2 = await SendToLawPay(secretKey, payment.Token, accountId2, details.TotalConvenienceFeeWithTax);
                    else
                        charge2 = await SendToLawPay(secretKey, payment.Token, accountId2, details.OperatingChargeAmount + details.AmountToOperating + details.TotalConvenienceFeeWithTax);
                    try
                    {
                        LawPayCharge charge1 = null;
                        if (details.Settings.OnlyMakePaymentsFromTrust && (details.TrustAccount == null || !details.TrustAccount.IsRetainer))
                            charge1 = await SendToLawPay(secretKey, payment.Token2, accountId, details.TotalChargeAmount);
                        else if (details.TrustAccount == null || !details.TrustAccount.IsRetainer)
                            charge1 = await SendToLawPay(secretKey, payment.Token2, accountId, details.AmountToDepositToTrust);

                        // The arguments are in the same operating-then-trust order as the
                        // single-account case, despite the swapped variable names.
                        return GetLawPayReceipt(details, charge2, charge1);
                    }
                    catch (Exception ex)
                    {
                        if (charge2 != null)
                        {
                            await VoidLawPayTransaction(secretKey, charge2.Id, "Voiding operating charge because trust charge failed.");
                        }
                        throw;
                    }
                }
            }
            else if (!string.IsNullOrEmpty(accountId))
            {
                // With a single operating account, any trust part is refused before charging.
                if (details.TrustChargeAmount > 0 && !primaryIsTrust)
                    throw new ValidationException("This merchant is not setup to accept Trust payments.  Please contact them if you wish to replenish your trust account.");

                if (primaryIsTrust && details.Settings.AccountType != PaymentProcessorAccountType.Trust)
                    throw new System.Exception("This merchant is not properly configured to process credit card transactions.");
                if (!primaryIsTrust && details.Settings.AccountType != PaymentProcessorAccountType.Operating)
                    throw new System.Exception("This merchant is not properly configured to process credit card transactions.");
                // A trust-only setup cannot take a fee, since the fee would otherwise be charged
                // into trust.
                if (primaryIsTrust && details.Settings.AccountType == PaymentProcessorAccountType.Trust
                    && details.TotalConvenienceFeeWithTax > 0)
                    throw new System.Exception("This merchant needs to setup an Operating Account in order to process Credit Card Convenience Fee.");

                // A single account takes the whole payment plus fee in one charge.
                LawPayCharge charge = await SendToLawPay(secretKey, payment.Token, accountId, details.TotalChargeAmount + details.TotalConvenienceFeeWithTax);
                return GetLawPayReceipt(details, charge, null);
            }
            else
                throw new System.Exception("Unable to determine the account to use for this transaction.");
        }

        /// <summary>
        /// Card details come from the first charge that exists. With two charges, the first code
        /// becomes the payment reference and the second the trust reference, and the receipt shows
        /// both. With one charge, both references get the same code, so trust transactions and
        /// payment credits carry it. The date is the received date, else the charge's creation
        /// date, else the current UTC time.
        /// </summary>
        private OnlinePaymentReceipt GetLawPayReceipt(PaymentProcessingDetails details, LawPayCharge charge1, LawPayCharge charge2)
        {
            LawPayCharge charge = null;
            if (charge1 != null)
                charge = charge1;
            else
                charge = charge2;
            OnlinePaymentReceipt receipt = new OnlinePaymentReceipt()
            {
                ProcessedBy = PaymentProcessor.LawPay,
                BillDescription = details.ChargeDescription,
                CurrentBillId = details.CurrentBillId,
                LastFourOfCardNumber = charge.PaymentMethod.CardNumber,
                CompanyLogo = details.Settings.CompanyLogo,
                PaymentMethod = charge.PaymentMethod.CardType,
                Lines = GetLines(details),
                CardholderName = charge.PaymentMethod.CardholderName
            };
            if (charge1 != null && charge2 != null)
            {
                details.PaymentReferenceNumber = charge1.AuthorizationCode;
                details.TrustReferenceNumber = charge2.AuthorizationCode;
                receipt.ReferenceNumber = string.Format("{0}, {1}", charge1.AuthorizationCode, charge2.AuthorizationCode);
            }
            else
            {
                details.PaymentReferenceNumber = charge.AuthorizationCode;
                details.TrustReferenceNumber = charge.AuthorizationCode;
                receipt.ReferenceNumber = charge.AuthorizationCode;
            }
            if (details.DateReceived != DateTime.MinValue)
                receipt.Date = details.DateReceived;
            else if (charge.CreateDate != null)
                receipt.Date = charge.CreateDate.Value;
            else
                receipt.Date = DateTime.UtcNow;
            return receipt;
        }

        /// <summary>
        /// Returns null without any request for an amount of zero or less, which lets callers skip
        /// a part that is not due. Otherwise it posts the charge, throws LawPayException with
        /// status and body on a failed status, and returns the parsed charge.
        /// </summary>
        private async Task<LawPayCharge> SendToLawPay(string secretKey, string token, string accountId, decimal amountInDollars)
        {
            if (amountInDollars > 0)
            {
                RestRequest request = new RestRequest(Method.POST);
                LawPayChargeRequest chargeRequest = new LawPayChargeRequest(token, accountId, amountInDollars);
                request.AddJsonBody(chargeRequest);
                RestClientTls12 restClient = new RestClientTls12("https://api.chargeio.com/v1/charges");
                restClient.Authenticator = new HttpBasicAuthenticator(secretKey, string.Empty);
                IRestResponse restResponse = await restClient.ExecuteTaskAsync(request);
                if (!IsSuccessStatusCode(restResponse.StatusCode))
                {
                    throw new LawPayException("charging your card", (int)restResponse.StatusCode, restResponse.Content);
                }
                return JsonConvert.DeserializeObject<LawPayCharge>(restResponse.Content);
            }
            return null;
        }

        /// <summary>
        /// Voids a LawPay transaction by id, sending the reference text as the JSON body when
        /// given, or just a JSON content type otherwise. It throws before any request when the id
        /// or key is missing, and throws LawPayException when the void fails.
        /// </summary>
        private async Task<bool> VoidLawPayTransaction(string secretKey, string transactionid, string reference = "")
        {
            if (string.IsNullOrEmpty(transactionid))
                throw new ArgumentNullException("transactionid", "Unable to void the transaction without an ID.");
            if (string.IsNullOrEmpty(secretKey))
                throw new System.Exception("This merchant has not authorized credit card transactions.");
            string url = string.Format("https://api.chargeio.com/v1/transactions/{0}/void", transactionid);
            RestRequest request = new RestRequest(Method.POST);
            if (!string.IsNullOrEmpty(reference))
            {
                request.AddJsonBody(new { reference = reference });
            }
            else
                request.AddHeader("Content-Type", "application/json");
            RestClientTls12 restClient = new RestClientTls12(url);
            restClient.Authenticator = new HttpBasicAuthenticator(secretKey, string.Empty);
            IRestResponse restResponse = await restClient.ExecuteTaskAsync(request);
            if (!IsSuccessStatusCode(restResponse.StatusCode))
            {
                throw new LawPayException("voiding a transaction", (int)restResponse.StatusCode, restResponse.Content);
            }
            return true;
        }

        /// <summary>
        /// Runs the same checks as a real payment and returns the first failure's message, or an
        /// empty string when the payment would pass. Nothing is charged or saved, though
        /// ValidatePayment still writes into the in-memory log.
        /// </summary>
        public async Task<String> ValidateDataBeforeMakingPayment(PaymentToProcess payment)
        {
            String errorMsg = String.Empty;
            try
            {
                var details = await this.ValidatePayment(payment);
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
            }
            return errorMsg;
        }

        /// <summary>
        /// Works out, after validation, which connected account or accounts to charge and how much,
        /// for the CBPayments flow. SendToCBStripePayment later receives this split back in
        /// payment.CBStripePaymentInfo. The fee added is the card fee or the flat ACH fee depending
        /// on the chosen method.
        /// </summary>
        public async Task<CBStripePaymentInfomation> GetCBStripePaymentsInfomation(PaymentToProcess payment)
        {
            var details = await this.ValidatePayment(payment);
            details.SelectedPaymentMethod = payment.SelectedPaymentMethod;

            var stripePaymentIntentInfomation = new CBStripePaymentInfomation
            {
                BillName = details.CurrentBillName
            };            

            string primaryAccountId = string.Empty;
            string secondaryAccountId = string.Empty;
            string convenienceFeeAccountId = string.Empty;

            bool multipleAccounts = details.hasMultipleAccounts;
            bool isTrustAsPrimary = false;

            //***ONLY ONE PRIMARY ACCOUNT EXIST*** - Select either account will work
            if (string.IsNullOrEmpty(details.Settings.GeneralSettings.CBStripeSettings.OperatingAccount))
            {
                primaryAccountId = details.Settings.GeneralSettings.CBStripeSettings.TrustAccount;
                isTrustAsPrimary = true;
            }
            else if (string.IsNullOrEmpty(details.Settings.GeneralSettings.CBStripeSettings.TrustAccount))
                primaryAccountId = details.Settings.GeneralSettings.CBStripeSettings.OperatingAccount;
            else //***BOTH ARE EXISTS*** - Primary = Operating, Secondary = Trust
            {
                primaryAccountId = details.Settings.GeneralSettings.CBStripeSettings.OperatingAccount;
                secondaryAccountId = details.Settings.GeneralSettings.CBStripeSettings.TrustAccount;
            }

            decimal convenienceFee = payment.SelectedPaymentMethod == Mesa.PermittedTender.CreditCard.ToString() ? details.TotalConvenienceFeeWithTax : details.ACHConvenienceFee;
            if (!string.IsNullOrEmpty(primaryAccountId) && !string.IsNullOrEmpty(secondaryAccountId)) //***MULTIPLE ACCOUNTS***
            {
                // Same account-type rules as the LawPay and Payrix two-account paths, but thrown
                // as StripeInvalidDataException.
                if ((details.Settings.AccountType != PaymentProcessorAccountType.Both && !details.Settings.OnlyMakePaymentsFromTrust) ||
                    (details.Settings.OnlyMakePaymentsFromTrust && details.Settings.AccountType != PaymentProcessorAccountType.Trust))
                    throw new StripeInvalidDataException("This merchant is not properly configured to process transactions.");
                decimal firstChargeAmount = 0M;
                decimal secondChargeAmount = 0M;
                if (!multipleAccounts)
                {
                    CalculateChargeWhenNoMultipleAccounts(details, ref firstChargeAmount, ref secondChargeAmount, convenienceFee);
                }
                else
                {
                    CalculateChargeWhenHasMultipleAccounts(details, ref firstChargeAmount, ref secondChargeAmount, convenienceFee);
                }

                stripePaymentIntentInfomation.FirstCharge = new CBStripePayToAccount
                {
                    AccountId = primaryAccountId,
                    Amount = firstChargeAmount
                };

                // A second charge is kept only when positive. If the first amount is zero or less,
                // the second takes its place and PayToMultipleAccounts stays false. For example,
                // paying only into trust with no fee gives a first amount of 0, so FirstCharge
                // becomes the trust account for the whole payment.
                if (secondChargeAmount > 0)
                {
                    var secondPayToAccount = new CBStripePayToAccount
                    {
                        AccountId = secondaryAccountId,
                        Amount = secondChargeAmount
                    };

                    if (stripePaymentIntentInfomation.FirstCharge.Amount <= 0)
                    {
                        stripePaymentIntentInfomation.FirstCharge = secondPayToAccount;
                    }
                    else
                    {
                        stripePaymentIntentInfomation.SecondCharge = secondPayToAccount;
                        stripePaymentIntentInfomation.PayToMultipleAccounts = true;
                    }
                }
            }
            else if (!string.IsNullOrEmpty(primaryAccountId)) //***ONE PRIMARY ACCOUNT EXIST***
            {
                // A single account is checked for trust and fee rules before it takes payment plus
                // fee in one charge.
                ValidateTrustReplenishmentForCharge(details, isTrustAsPrimary);

                stripePaymentIntentInfomation.FirstCharge = new CBStripePayToAccount
                {
                    AccountId = primaryAccountId,
                    Amount = details.TotalChargeAmount + convenienceFee
                };
            }
            else
                throw new StripeInvalidDataException("Unable to determine the account to use for this transaction.");

            return stripePaymentIntentInfomation;
        }

        /// <summary>
        /// Same split as the LawPay single-account case, using the fee passed in rather than the
        /// card fee. The second amount stays 0 when a retainer is on the bill or there is no trust
        /// part.
        /// </summary>
        private static void CalculateChargeWhenNoMultipleAccounts(PaymentProcessingDetails details, ref decimal firstChargeAmount, ref decimal secondChargeAmount, decimal convenienceFee)
        {
            if (details.Settings.OnlyMakePaymentsFromTrust && (details.TrustOrRetainerAccountOnBill == null || !details.TrustOrRetainerAccountOnBill.IsRetainer))
            {
                firstChargeAmount = convenienceFee;
            }
            else if (details.TrustOrRetainerAccountOnBill != null && details.TrustOrRetainerAccountOnBill.IsRetainer)
                firstChargeAmount = details.TotalChargeAmount + convenienceFee;
            else
                firstChargeAmount = details.OperatingChargeAmount + convenienceFee;

            if (details.Settings.OnlyMakePaymentsFromTrust && (details.TrustOrRetainerAccountOnBill == null || !details.TrustOrRetainerAccountOnBill.IsRetainer))
                secondChargeAmount = details.TotalChargeAmount;
            else if (details.TrustChargeAmount > 0 && (details.TrustOrRetainerAccountOnBill == null || !details.TrustOrRetainerAccountOnBill.IsRetainer))
                secondChargeAmount = details.TrustChargeAmount;
        }

        /// <summary>
        /// Same split as the LawPay several-account case: the first amount carries operating,
        /// retainer replenishments and fee, and the second carries the trust deposit, unless the
        /// default trust account is a retainer.
        /// </summary>
        private static void CalculateChargeWhenHasMultipleAccounts(PaymentProcessingDetails details, ref decimal firstChargeAmount, ref decimal secondChargeAmount, decimal convenienceFee)
        {
            if (details.Settings.OnlyMakePaymentsFromTrust && (details.TrustAccount == null || !details.TrustAccount.IsRetainer))
                firstChargeAmount = convenienceFee;
            else
                firstChargeAmount = details.OperatingChargeAmount + details.AmountToOperating + convenienceFee;

            if (details.Settings.OnlyMakePaymentsFromTrust && (details.TrustAccount == null || !details.TrustAccount.IsRetainer))
                secondChargeAmount = details.TotalChargeAmount;
            else if (details.TrustAccount == null || !details.TrustAccount.IsRetainer)
                secondChargeAmount = details.AmountToDepositToTrust;
        }

        /// <summary>
        /// Checks for a single configured account. A trust part needs that account to be trust. The
        /// account type must match which account exists. A trust-only setup cannot take a
        /// convenience fee.
        /// </summary>
        private static void ValidateTrustReplenishmentForCharge(PaymentProcessingDetails details, bool primaryIsTrust)
        {
            if (details.TrustChargeAmount > 0 && !primaryIsTrust)
                throw new StripeInvalidDataException("This merchant is not setup to accept Trust payments. Please contact them if you wish to replenish your trust account.");

            if (primaryIsTrust && details.Settings.AccountType != PaymentProcessorAccountType.Trust)
                throw new StripeInvalidDataException("This merchant is not properly configured to process transactions.");

            if (!primaryIsTrust && details.Settings.AccountType != PaymentProcessorAccountType.Operating)
                throw new StripeInvalidDataException("This merchant is not properly configured to process transactions.");

            if (primaryIsTrust && details.Settings.AccountType == PaymentProcessorAccountType.Trust && details.TotalConvenienceFeeWithTax > 0)
               throw new StripeInvalidDataException("This merchant needs to setup an Operating Account in order to process Convenience Fee.");
        }

        /// <summary>
        /// Takes the setup intent the payer completed, copies its status and creation time into the
        /// payment info, and refuses one that still needs a verification step. For each connected
        /// account it makes a customer, a payment method and a payment intent, then waits for the
        /// charge. If the setup intent is not found, no charge is made and the receipt is built
        /// from a null payment method.
        /// </summary>
        private async Task<OnlinePaymentReceipt> SendToCBStripePayment(PaymentProcessingDetails details, PaymentToProcess payment)
        {
            var paymentsAPI = new Infrastructure.PaymentsAPIManager(_requestManager);
            CBStripePaymentMethod setupIntentPaymentMethod = null;

            // Retrieve setup intent
            var setupIntent = paymentsAPI.GetSetupIntent(payment.CBStripePaymentInfo.SetupIntentId);

            if (setupIntent != null)
            {
                payment.CBStripePaymentInfo.PaymentIntentStatus = setupIntent.Status;
                payment.CBStripePaymentInfo.PaymentIntentCreated = setupIntent.Created;

                bool isAchPayment = payment.SelectedPaymentMethod == Mesa.PermittedTender.eCheckACH.ToString();

                if (setupIntent.Status == "requires_action")
                {
                    if (setupIntent.NextAction?.Type == "verify_with_microdeposits")
                    {
                        if (setupIntent.NextAction?.VerifyWithMicrodeposits?.MicrodepositType == "descriptor_code")
                        {
                            throw new StripeInvalidDataException("This payment type requires verification with a descriptor code in a bank statement.");
                        }
                    }
                    throw new StripeInvalidDataException("This payment type requires a verification step.");
                }

                // Customers and payment methods are created in both accounts before either payment
                // intent. A failure there therefore throws before any money moves.
                if (payment.CBStripePaymentInfo.PayToMultipleAccounts)
                {
                    // Retrieve setup intent's payment method
                    var setupIntentPMResult = paymentsAPI.GetPaymentMethod(setupIntent.PaymentMethodId);

                    // Update setup intnet's customer
                    UpdateCBStripeSetupIntentCustomer(paymentsAPI, setupIntent.CustomerId, setupIntentPMResult);

                    // Create customers in both connected accounts                                
                    var paymentIntentCustomerResult = CreateCBStripeCustomer(
                        paymentsAPI, setupIntentPMResult, payment.CBStripePaymentInfo.FirstCharge.AccountId, updateNameIfExist: true);
                    var paymentIntentCustomerResult2 = CreateCBStripeCustomer(
                        paymentsAPI, setupIntentPMResult, payment.CBStripePaymentInfo.SecondCharge.AccountId, updateNameIfExist: true);
                    if (paymentIntentCustomerResult == null || paymentIntentCustomerResult2 == null)
                    {
                        throw new StripeInvalidDataException("There was an error while creating PaymentIntent's customer.");
                    }

                    // Create PM in both connected accounts
                    var paymentIntentPMResult = CreateCBStripePaymentMethod(paymentsAPI, setupIntent, payment.CBStripePaymentInfo.FirstCharge.AccountId);
                    var paymentIntentPMResult2 = CreateCBStripePaymentMethod(paymentsAPI, setupIntent, payment.CBStripePaymentInfo.SecondCharge.AccountId);
                    if (paymentIntentPMResult == null || paymentIntentPMResult2 == null)
                    {
                        throw new StripeInvalidDataException("There was an error while creating payment method.");
                    }
                    setupIntentPaymentMethod = paymentIntentPMResult;
                    payment.CBStripePaymentInfo.PaymentMethodType = paymentIntentPMResult.Type.Replace("_", " ").CapitalizeFirstLetter();

                    // Create 2 PaymentIntent for both connected accounts
                    var paymentIntent = CreateCBStripePaymentIntent(paymentsAPI, true, payment, setupIntent, paymentIntentPMResult.Id, paymentIntentCustomerResult.Id);
                    // Both intents are created before waiting, and the two waits run together. If
                    // one charge fails, the other may already have gone through.
                    var paymentIntent2 = CreateCBStripePaymentIntent(paymentsAPI, false, payment, setupIntent, paymentIntentPMResult2.Id, paymentIntentCustomerResult2.Id);

                    // Wait until latest charge in each payment intent SUCCEEDED (or failed)                    
                    await Task.WhenAll(
                        WaitForLatestChargeProcessed(paymentsAPI, paymentIntent, payment.CBStripePaymentInfo.FirstCharge.AccountId, isAchPayment),
                        WaitForLatestChargeProcessed(paymentsAPI, paymentIntent2, payment.CBStripePaymentInfo.SecondCharge.AccountId, isAchPayment));

                    // The intent ids stored here become the reference numbers and tracking ids
                    // used by the receipt and AddChargeToTorlaro.
                    payment.CBStripePaymentInfo.FirstCharge.PaymentIntentId = paymentIntent.Id;
                    payment.CBStripePaymentInfo.FirstCharge.PaymentIntentStatus = paymentIntent.Status;

                    payment.CBStripePaymentInfo.SecondCharge.PaymentIntentId = paymentIntent2.Id;
                    payment.CBStripePaymentInfo.SecondCharge.PaymentIntentStatus = paymentIntent2.Status;
                }
                else
                {
                    // Retrieve setup intent's payment method
                    var setupIntentPMResult = paymentsAPI.GetPaymentMethod(setupIntent.PaymentMethodId);

                    // Update setup intnet's customer
                    UpdateCBStripeSetupIntentCustomer(paymentsAPI, setupIntent.CustomerId, setupIntentPMResult);

                    // Create customer in the connected account                                
                    var paymentIntentCustomerResult = CreateCBStripeCustomer(paymentsAPI, setupIntentPMResult, payment.CBStripePaymentInfo.FirstCharge.AccountId, updateNameIfExist: true);

                    // Create PM in the connected account
                    var paymentIntentPMResult = CreateCBStripePaymentMethod(paymentsAPI, setupIntent, payment.CBStripePaymentInfo.FirstCharge.AccountId);
                    if (paymentIntentPMResult == null)
                    {
                        throw new StripeInvalidDataException("There was an error while creating payment method.");
                    }
                    setupIntentPaymentMethod = paymentIntentPMResult;
                    payment.CBStripePaymentInfo.PaymentMethodType = paymentIntentPMResult.Type.Replace("_", " ").CapitalizeFirstLetter();

                    // Create PaymentIntent
                    var paymentIntent = CreateCBStripePaymentIntent(paymentsAPI, true, payment, setupIntent, paymentIntentPMResult.Id, paymentIntentCustomerResult.Id);

                    // Wait until latest charge SUCCEEDED (or failed)
                    await WaitForLatestChargeProcessed(paymentsAPI, paymentIntent, payment.CBStripePaymentInfo.FirstCharge.AccountId, isAchPayment);

                    payment.CBStripePaymentInfo.FirstCharge.PaymentIntentId = paymentIntent.Id;
                    payment.CBStripePaymentInfo.FirstCharge.PaymentIntentStatus = paymentIntent.Status;
                }
            }
            return GetCBStripePaymentReceipt(details, payment, setupIntentPaymentMethod);
        }

        /// <summary>
        /// A succeeded intent returns at once and a canceled one throws. A processing intent is
        /// polled until its charge settles. Any other status, such as one still requiring action,
        /// throws.
        /// </summary>
        private async Task WaitForLatestChargeProcessed(Infrastructure.PaymentsAPIManager paymentsAPI, CBStripePaymentIntent paymentIntent, string accountId, bool isAchPayment)
        {
            if (paymentIntent.Status == "succeeded")
            {
                return;
            }
            else if (paymentIntent.Status == "canceled")
            {
                throw new StripeInvalidDataException("The payment has been canceled.");
            }
            else if (paymentIntent.Status == "processing")
            {// Wait until latest charge SUCCEEDED (or failed)
                await ProcessWaitingLatestCharge(paymentsAPI, paymentIntent, accountId, isAchPayment);
            }
            else
            {
                throw new StripeInvalidDataException("The payment requires action. Please contact administrator for support.");
            }
        }

        /// <summary>
        /// Reads the latest charge every 3 seconds, up to maxRetries + 1 times: 61 reads for cards,
        /// about three minutes, and 7 for ACH. A failed charge throws its failure message and a
        /// succeeded one ends the loop. When the limit passes with the charge still pending, the
        /// loop ends without an exception and the caller goes on.
        /// </summary>
        private async Task ProcessWaitingLatestCharge(Infrastructure.PaymentsAPIManager paymentsAPI, CBStripePaymentIntent paymentIntent, string accountId, bool isAchPayment)
        {
            string latestChargeId = paymentIntent.LatestChargeId;
            CBStripeCharge charge = null;
            int retryCount = 0;
            int maxRetries = 60;

            if (isAchPayment)
            {
                maxRetries = 6;
            }

            while (retryCount <= maxRetries)
            {
                charge = paymentsAPI.GetCharge(latestChargeId, accountId);

                if (charge == null)
                {
                    throw new StripeInvalidDataException("The payment's latest charge is invalid.");
                }
                else if (charge.Status == "failed")
                {
                    throw new StripeInvalidDataException(charge.FailureMessage);
                }
                else if (charge.Status == "succeeded")
                {
                    break;
                }
                await Task.Delay(3000);
                retryCount++;
            }
        }

        /// <summary>
        /// Copies the setup intent's payment method, owned by its customer, into the given
        /// connected account so a payment intent can be made there.
        /// </summary>
        private CBStripePaymentMethod CreateCBStripePaymentMethod(Infrastructure.PaymentsAPIManager paymentsAPI, CBStripeSetupIntent setupIntent, string connectedAccountId)
        {
            var createPaymentMethodRequest = new CreatePaymentMethodRequest
            {
                CustomerId = setupIntent.CustomerId,
                PaymentMethodId = setupIntent.PaymentMethodId,
                ConnectedAccountId = connectedAccountId
            };

            return paymentsAPI.CreatePaymentMethod(createPaymentMethodRequest);
        }

        /// <summary>
        /// Gives the setup intent's customer the billing name from the payment method and passes a
        /// null phone.
        /// </summary>
        private void UpdateCBStripeSetupIntentCustomer(Infrastructure.PaymentsAPIManager paymentsAPI, string customerId, CBStripePaymentMethod setupIntentPaymentMethod)
        {
            var createPaymentMethodRequest = new CreateUpdateStripeCustomerRequest
            {
                CustomerId = customerId,
                Name = setupIntentPaymentMethod.BillingDetails.Name,
                Phone = null
            };

            paymentsAPI.UpdateCustomer(createPaymentMethodRequest);
        }

        /// <summary>
        /// Makes the payer a customer in the connected account from the payment method's billing
        /// details; UpdateNameIfExist is passed through for an existing customer.
        /// </summary>
        private CBStripeCustomer CreateCBStripeCustomer(Infrastructure.PaymentsAPIManager paymentsAPI, CBStripePaymentMethod setupIntentPaymentMethod, string connectedAccountId, bool updateNameIfExist = false)
        {
            var createPaymentCustomerRequest = new CreateUpdateStripeCustomerRequest
            {
                Name = setupIntentPaymentMethod.BillingDetails.Name,
                Email = setupIntentPaymentMethod.BillingDetails.Email,
                Phone = setupIntentPaymentMethod.BillingDetails.Phone,
                ConnectedAccountId = connectedAccountId,
                UpdateNameIfExist = updateNameIfExist
            };

            return paymentsAPI.CreateCustomer(createPaymentCustomerRequest);
        }

        /// <summary>
        /// The flag picks the first or second charge's amount and account. The setup intent's
        /// metadata is passed on, and the selected tender becomes the payment method type.
        /// </summary>
        private CBStripePaymentIntent CreateCBStripePaymentIntent(Infrastructure.PaymentsAPIManager paymentsAPI, bool isFirstCharge, PaymentToProcess payment, CBStripeSetupIntent setupIntent, string paymentMethodId, string customerId)
        {
            decimal chargeAmount = isFirstCharge ? payment.CBStripePaymentInfo.FirstCharge.Amount : payment.CBStripePaymentInfo.SecondCharge.Amount;
            string connectedAccountId = isFirstCharge ? payment.CBStripePaymentInfo.FirstCharge.AccountId : payment.CBStripePaymentInfo.SecondCharge.AccountId;

            var createPaymentIntentRequest = new CreatePaymentIntentRequest
            {
                Amount = chargeAmount,
                Currency = "USD",
                PaymentMethodId = paymentMethodId,
                Metadata = setupIntent.Metadata,
                AccountId = connectedAccountId,
                SelectedPaymentMethod = payment.SelectedPaymentMethod.ToStripePaymentMethodType(),
                Customer = customerId
            };

            return paymentsAPI.CreatePaymentIntent(createPaymentIntentRequest);
        }

        /// <summary>
        /// With two charges, the first intent id is the payment reference and the second the trust
        /// reference. With one, both references are the same id. The funded date is the setup
        /// intent's creation time. The receipt date is the received date or the current UTC time.
        /// </summary>
        private OnlinePaymentReceipt GetCBStripePaymentReceipt(PaymentProcessingDetails details, PaymentToProcess payment, CBStripePaymentMethod paymentMethod)
        {   
            var firstCharge = payment.CBStripePaymentInfo.FirstCharge;
            var secondCharge = payment.CBStripePaymentInfo.SecondCharge;

            OnlinePaymentReceipt receipt = new OnlinePaymentReceipt()
            {
                ProcessedBy = PaymentProcessor.CBPayments,
                BillDescription = details.ChargeDescription,
                CurrentBillId = details.CurrentBillId,
                LastFourOfCardNumber = GetCBStripePaymentMethodLast4Num(paymentMethod),
                CompanyLogo = details.Settings.CompanyLogo,
                PaymentMethod = GetCBStripePaymentMethodName(paymentMethod, true),
                Lines = GetLines(details),
                CardholderName = paymentMethod.BillingDetails?.Name ?? "NA"
            };

            if (payment.CBStripePaymentInfo.PayToMultipleAccounts)
            {
                details.PaymentReferenceNumber = firstCharge.PaymentIntentId;
                details.TrustReferenceNumber = secondCharge.PaymentIntentId;
                receipt.ReferenceNumber = firstCharge.PaymentIntentId + ", " + secondCharge.PaymentIntentId;
            }
            else
            {
                details.PaymentReferenceNumber = firstCharge.PaymentIntentId;
                details.TrustReferenceNumber = firstCharge.PaymentIntentId;
                receipt.ReferenceNumber = firstCharge.PaymentIntentId;
            }

            // Assume charge has been captured
            details.PaymentDateFunded = payment.CBStripePaymentInfo.PaymentIntentCreated;
            details.PaymentMethod = GetCBStripePaymentMethodName(paymentMethod, false);

            if (details.DateReceived != DateTime.MinValue)
                receipt.Date = details.DateReceived;
            else
                receipt.Date = DateTime.UtcNow;

            return receipt;
        }

        /// <summary>
        /// Gets the display name of the payment method; on the receipt page a card shows its brand.
        /// </summary>
        private static string GetCBStripePaymentMethodName(CBStripePaymentMethod paymentMethod, bool isInReceiptPage = false)
        {
            string typeName = string.Empty;
            if (paymentMethod.Type.ToLower() == "card")
            {
                typeName = isInReceiptPage && paymentMethod.Card != null ? paymentMethod.Card.DisplayBrand.Replace("_", " ").CapitalizeFirstLetter() : "Credit Card";
            }
            else if (paymentMethod.Type.ToLower() == "us_bank_account")
            {
                typeName = "ACH";
            }
            else
            {
                typeName = paymentMethod.Type.Replace("_", " ").CapitalizeFirstLetter();
            }
            return typeName;
        }

        /// <summary>
        /// Returns the last digits for cards and US bank accounts, and an empty string for other
        /// types.
        /// </summary>
        private static string GetCBStripePaymentMethodLast4Num(CBStripePaymentMethod paymentMethod)
        {
            string ret = string.Empty;
            switch (paymentMethod.Type)
            {
                case "card":
                    ret = paymentMethod.Card?.Last4;
                    break;
                case "us_bank_account":
                    ret = paymentMethod.UsBankAccount?.Last4;
                    break;
                default: break;
            }
            return ret;
        }

        /// <summary>
        /// Adds one tracking row per CBPayments charge, two when the payment went to two accounts.
        /// </summary>
        private void InsertCBStripePaymentTracking(PaymentProcessingDetails details, PaymentToProcess payment)
        {
            var paymentTrackingModelList = new List<PaymentTransactionTrackingModel>();
          
            if (payment.CBStripePaymentInfo.PayToMultipleAccounts)
            {
                paymentTrackingModelList.Add(GetCBStripePaymentTrackingModel(payment, details, true));
                paymentTrackingModelList.Add(GetCBStripePaymentTrackingModel(payment, details, false));
            }
            else
            {
                paymentTrackingModelList.Add(GetCBStripePaymentTrackingModel(payment, details, true));
            }

            _requestManager.AddPayrixPaymentTransactionTracking(paymentTrackingModelList.ToArray());
        }

        /// <summary>
        /// DateFunded is the received date, so it is DateTime.MinValue when none was given.
        /// </summary>
        private PaymentTransactionTrackingModel GetCBStripePaymentTrackingModel(PaymentToProcess payment, PaymentProcessingDetails details, bool firstCharge = true)
        {
            var model = new PaymentTransactionTrackingModel
            {
                Processor = PaymentProcessor.CBPayments.ToString(),
                TransactionId = firstCharge ? payment.CBStripePaymentInfo.FirstCharge.PaymentIntentId : payment.CBStripePaymentInfo.SecondCharge.PaymentIntentId,
                DateFunded = details.DateReceived,
                ToAccountType = firstCharge ? payment.CBStripePaymentInfo.FirstCharge.AccountId : payment.CBStripePaymentInfo.SecondCharge.AccountId,
                TransactionStatus = firstCharge ? payment.CBStripePaymentInfo.FirstCharge.PaymentIntentStatus : payment.CBStripePaymentInfo.SecondCharge.PaymentIntentStatus,
                PaymentType = payment.CBStripePaymentInfo.PaymentMethodType,
                BillableId = details.BillableId,
                InvoiceId = details.CurrentBillId,
                TransactionAmount = firstCharge ? payment.CBStripePaymentInfo.FirstCharge.Amount : payment.CBStripePaymentInfo.SecondCharge.Amount
            };

            // Associate 2 charge transactions if 2 charges exist
            if (payment.CBStripePaymentInfo.PayToMultipleAccounts)
            {
                // Each of two rows points at the other charge's intent id, so either row leads to
                // its pair.
                model.RelatedTransactionId = firstCharge ? payment.CBStripePaymentInfo.SecondCharge.PaymentIntentId : payment.CBStripePaymentInfo.FirstCharge.PaymentIntentId;
            }

            return model;
        }

        /// <summary>
        /// Sets the library-wide Stripe key from the Stripe_IsLive server setting, which defaults
        /// to live.
        /// </summary>
        public void SetupCBStripeConfiguration()
        {
            var useLiveMode = _requestManager.GetServerSettingBool("Stripe_IsLive", true);
            Stripe.StripeConfiguration.ApiKey = _requestManager.GetServerSetting(
                useLiveMode ? "Stripe_SecretKey" : "Stripe_SecretKey_TestMode");
        }

        // Payrix
        private async Task<OnlinePaymentReceipt> SendToPayrix(PaymentProcessingDetails details, PaymentToProcess payment)
        {
            PayrixKeys keys = _requestManager.GetServerSettings<PayrixKeys>();
            bool isLive = _requestManager.GetServerSettingBool("Payrix_IsLive", true);
            string torlaroApiKey = isLive ? keys.TorlaroApiKey : keys.TorlaroApiKeyForTestMode;
            string merchantApiKey = keys.MerchantApiKey;
            string accountId = string.Empty;
            string accountId2 = string.Empty;
            bool multipleAccounts = details.hasMultipleAccounts;
            bool primaryIsTrust = false;

            if (string.IsNullOrEmpty(details.Settings.GeneralSettings.PayrixSettings.OperatingAccount))
            {
                accountId = details.Settings.GeneralSettings.PayrixSettings.TrustAccount;
                primaryIsTrust = true;
            }
            else if (string.IsNullOrEmpty(details.Settings.GeneralSettings.PayrixSettings.TrustAccount))
            {
                accountId = details.Settings.GeneralSettings.PayrixSettings.OperatingAccount;
            }
            else
            {
                accountId2 = details.Settings.GeneralSettings.PayrixSettings.OperatingAccount;
                accountId = details.Settings.GeneralSettings.PayrixSettings.TrustAccount;
            }

            if (string.IsNullOrEmpty(torlaroApiKey))
                throw new System.Exception("This merchant has not authorized credit card transactions.");

            // Set here so GetChargeAmountAndDescription picks the card fee or the ACH fee.
            details.SelectedPaymentMethod = !payment.IsPayrixEcheckOrAch ? Mesa.PermittedTender.CreditCard.ToString() : Mesa.PermittedTender.eCheckACH.ToString();

            if (!string.IsNullOrEmpty(accountId2) && !string.IsNullOrEmpty(accountId))
            {
                if (details.Settings.AccountType != PaymentProcessorAccountType.Both && !details.Settings.OnlyMakePaymentsFromTrust)
                    throw new System.Exception("This merchant is not properly configured to process credit card transactions.");

                if (details.Settings.OnlyMakePaymentsFromTrust && details.Settings.AccountType != PaymentProcessorAccountType.Trust)
                    throw new System.Exception("This merchant is not properly configured to process credit card transactions.");

                if (string.IsNullOrEmpty(payment.Token2))
                    throw new System.Exception("Unable to process payment to trust.");

                PayrixCharge charge1 = null;

                decimal chargeAmount1 = 0M;
                string chargeDescription1 = string.Empty;                

                // Only an ACH charge marked first fills charge1; on the card path charge1 stays
                // null, so the void below has nothing to undo.
                if (payment.IsPayrixEcheckOrAch)
                {
                    if (payment.PayrixAchCharged.IsFirstCharge)
                    {
                        charge1 = payment.PayrixAchCharged;
                    }
                }
                else
                {
                    GetChargeAmountAndDescription(details, ref chargeAmount1, ref chargeDescription1, 1);
                }

                try
                {
                    PayrixCharge charge2 = null;
                   
                    decimal chargeAmount2 = 0M;
                    string chargeDescription2 = string.Empty;

                    if (payment.IsPayrixEcheckOrAch)
                    {
                        if (!payment.PayrixAchCharged.IsFirstCharge)
                        {
                            charge2 = payment.PayrixAchCharged;
                        }
                    }
                    else
                    {
                        GetChargeAmountAndDescription(details, ref chargeAmount2, ref chargeDescription2, 2);
                    }

                    // An ACH payment makes no new charge here; the receipt is built from the
                    // charge already made.
                    if (payment.IsPayrixEcheckOrAch)
                    {
                        return GetPayrixReceipt(details, charge1, charge2, payment);
                    }
                    else
                    {
                        decimal chargeAmountTotal = chargeAmount1 + chargeAmount2;
                        string description = MergeDescriptionOfTwoCharge(chargeDescription1, chargeDescription2);
                        charge2 = await SendToPayrix(torlaroApiKey, merchantApiKey, payment.Token2, payment.ExpirationDate, chargeAmountTotal, payment.IsPayrixEcheckOrAch, isLive, description);
                        return GetPayrixReceipt(details, null, charge2, payment);
                    }
                }
                catch (Exception ex)
                {
                    if (charge1 != null)
                    {
                        await VoidPayrixTransaction(torlaroApiKey, charge1.Id, "Voiding operating charge because trust charge failed.");
                    }
                    throw;
                }
            }
            else if (!string.IsNullOrEmpty(accountId))
            {
                if (details.TrustChargeAmount > 0 && !primaryIsTrust)
                    throw new ValidationException("This merchant is not setup to accept Trust payments.  Please contact them if you wish to replenish your trust account.");

                if (primaryIsTrust && details.Settings.AccountType != PaymentProcessorAccountType.Trust)
                    throw new System.Exception("This merchant is not properly configured to process credit card transactions.");
                if (!primaryIsTrust && details.Settings.AccountType != PaymentProcessorAccountType.Operating)
                    throw new System.Exception("This merchant is not properly configured to process credit card transactions.");
                if (primaryIsTrust && details.Settings.AccountType == PaymentProcessorAccountType.Trust
                    && details.TotalConvenienceFeeWithTax > 0)
                    throw new System.Exception("This merchant needs to setup an Operating Account in order to process Credit Card Convenience Fee.");

                PayrixCharge charge = null;
                if (payment.IsPayrixEcheckOrAch)
                {
                    charge = payment.PayrixAchCharged;
                }
                else
                {
                    // The description words are what GetPayrixReceipt looks for: "TrustAccount"
                    // sets HasCharge2 and "OperatingAccount" sets HasCharge1.
                    var description = primaryIsTrust == true ? "PrimaryAccount: TrustAccount" : "PrimaryAccount: OperatingAccount";
                    charge = await SendToPayrix(torlaroApiKey, merchantApiKey, payment.Token, payment.ExpirationDate, details.TotalChargeAmount + details.TotalConvenienceFeeWithTax,
                        payment.IsPayrixEcheckOrAch, isLive, description);
                }

                // The single charge goes in the first slot, and GetPayrixReceipt reads it from
                // there.
                return GetPayrixReceipt(details, charge, null, payment);
            }
            else
                throw new System.Exception("Unable to determine the account to use for this transaction.");
        }

        /// <summary>
        /// Works out the amount and description of the ACH transaction before it is made, using the
        /// same split as SendToPayrix. ValidatePayment sees PreparePayrixTransForACH and skips the
        /// token check and log fields. With two accounts the parts are merged into one transaction
        /// and IsFirstCharge is false; with one account it is the payment plus the flat ACH fee and
        /// IsFirstCharge is true.
        /// </summary>
        public async Task<PayrixTransToPayACH> PreparePayrixTransForACH(PaymentToProcess payment)
        {
            PayrixTransToPayACH transToPayAch = new PayrixTransToPayACH();
            PaymentProcessingDetails details = await ValidatePayment(payment);
            details.SelectedPaymentMethod = Mesa.PermittedTender.eCheckACH.ToString();

            PayrixKeys keys = _requestManager.GetServerSettings<PayrixKeys>();
            bool isLive = _requestManager.GetServerSettingBool("Payrix_IsLive", true);
            string torlaroApiKey = isLive ? keys.TorlaroApiKey : keys.TorlaroApiKeyForTestMode;
            string accountId = string.Empty;
            string accountId2 = string.Empty;
            bool multipleAccounts = details.hasMultipleAccounts;
            bool primaryIsTrust = false;

            if (string.IsNullOrEmpty(details.Settings.GeneralSettings.PayrixSettings.OperatingAccount))
            {
                accountId = details.Settings.GeneralSettings.PayrixSettings.TrustAccount;
                primaryIsTrust = true;
            }
            else if (string.IsNullOrEmpty(details.Settings.GeneralSettings.PayrixSettings.TrustAccount))
            {
                accountId = details.Settings.GeneralSettings.PayrixSettings.OperatingAccount;
            }
            else
            {
                accountId2 = details.Settings.GeneralSettings.PayrixSettings.OperatingAccount;
                accountId = details.Settings.GeneralSettings.PayrixSettings.TrustAccount;
            }

            // The program's Payrix key is chosen by the same live-mode setting as SendToPayrix.
            if (string.IsNullOrEmpty(torlaroApiKey))
                throw new System.Exception("This merchant has not authorized credit card/eCheck-ACH transactions.");

            decimal transAmountInDollar = 0;
            string transDescription = string.Empty;
            bool transIsFirstCharge = true;

            if (!string.IsNullOrEmpty(accountId2) && !string.IsNullOrEmpty(accountId))
            {
                if (details.Settings.AccountType != PaymentProcessorAccountType.Both && !details.Settings.OnlyMakePaymentsFromTrust)
                    throw new System.Exception("This merchant is not properly configured to process credit card transactions.");

                if (details.Settings.OnlyMakePaymentsFromTrust && details.Settings.AccountType != PaymentProcessorAccountType.Trust)
                    throw new System.Exception("This merchant is not properly configured to process credit card transactions.");

                decimal chargeAmount1 = 0M;
                decimal chargeAmount2 = 0M;
                string chargeDescription1 = string.Empty;
                string chargeDescription2 = string.Empty;
                transIsFirstCharge = false;

                GetChargeAmountAndDescription(details, ref chargeAmount1, ref chargeDescription1, 1);
                GetChargeAmountAndDescription(details, ref chargeAmount2, ref chargeDescription2, 2);

                transAmountInDollar = chargeAmount1 + chargeAmount2;
                transDescription = MergeDescriptionOfTwoCharge(chargeDescription1, chargeDescription2);
            }
            else if (!string.IsNullOrEmpty(accountId))
            {
                if (details.TrustChargeAmount > 0 && !primaryIsTrust)
                {
                    throw new ValidationException("This merchant is not setup to accept Trust payments.  Please contact them if you wish to replenish your trust account.");
                }

                if (primaryIsTrust && details.Settings.AccountType != PaymentProcessorAccountType.Trust)
                {
                    throw new System.Exception("This merchant is not properly configured to process credit card transactions.");
                }

                if (!primaryIsTrust && details.Settings.AccountType != PaymentProcessorAccountType.Operating)
                {
                    throw new System.Exception("This merchant is not properly configured to process credit card transactions.");
                }

                if (primaryIsTrust && details.Settings.AccountType == PaymentProcessorAccountType.Trust
                    && details.TotalConvenienceFeeWithTax > 0)
                {
                    throw new System.Exception("This merchant needs to setup an Operating Account in order to process Credit Card Convenience Fee.");
                }

                // The single-account ACH total uses the flat ACH fee, not the card fee that the
                // checks above test.
                transAmountInDollar = details.TotalChargeAmount + details.ACHConvenienceFee;
                transDescription = primaryIsTrust == true ? "PrimaryAccount: TrustAccount" : "PrimaryAccount: OperatingAccount";
            }
            else
                throw new System.Exception("Unable to determine the account to use for this transaction.");

            transToPayAch.AmountInDollar = transAmountInDollar;
            transToPayAch.Description = transDescription;
            transToPayAch.IsFirstCharge = transIsFirstCharge;

            return transToPayAch;
        }

        /// <summary>
        /// Charge 1 is the operating side and always gets the description "OperatingAccount".
        /// Charge 2 is the trust side and gets "TrustAccount" only when an amount is set. Otherwise
        /// its description stays empty and MergeDescriptionOfTwoCharge drops it. The amounts follow
        /// the same split as the LawPay and CBPayments paths, with the fee chosen by
        /// SelectedPaymentMethod.
        /// </summary>
        private void GetChargeAmountAndDescription(PaymentProcessingDetails details, ref decimal chargeAmount, ref string chargeDescription, int numberOfCharge)
        {
            decimal conveniencefee = details.SelectedPaymentMethod == Mesa.PermittedTender.CreditCard.ToString() ? details.TotalConvenienceFeeWithTax : details.ACHConvenienceFee;
            if (numberOfCharge == 1)
            {
                chargeDescription = "OperatingAccount";
                if (!details.hasMultipleAccounts)
                {
                    if (details.Settings.OnlyMakePaymentsFromTrust && (details.TrustOrRetainerAccountOnBill == null || !details.TrustOrRetainerAccountOnBill.IsRetainer))
                        chargeAmount = conveniencefee;
                    else if (details.TrustOrRetainerAccountOnBill != null && details.TrustOrRetainerAccountOnBill.IsRetainer)
                        chargeAmount = details.TotalChargeAmount + conveniencefee;
                    else
                        chargeAmount = details.OperatingChargeAmount + conveniencefee;
                }
                else
                {
                    if (details.Settings.OnlyMakePaymentsFromTrust && (details.TrustAccount == null || !details.TrustAccount.IsRetainer))
                        chargeAmount = conveniencefee;
                    else
                        chargeAmount = details.OperatingChargeAmount + details.AmountToOperating + conveniencefee;
                }
            }
            else
            {
                if (!details.hasMultipleAccounts)
                {
                    if (details.Settings.OnlyMakePaymentsFromTrust && (details.TrustOrRetainerAccountOnBill == null || !details.TrustOrRetainerAccountOnBill.IsRetainer))
                    {
                        chargeAmount = details.TotalChargeAmount;
                        chargeDescription = "TrustAccount";
                    }
                    else if (details.TrustChargeAmount > 0 && (details.TrustOrRetainerAccountOnBill == null || !details.TrustOrRetainerAccountOnBill.IsRetainer))
                    {
                        chargeAmount = details.TrustChargeAmount;
                        chargeDescription = "TrustAccount";
                    }
                }
                else
                {
                    if (details.Settings.OnlyMakePaymentsFromTrust && (details.TrustAccount == null || !details.TrustAccount.IsRetainer))
                    {
                        chargeAmount = details.TotalChargeAmount;
                        chargeDescription = "TrustAccount";
                    }
                    else if (details.TrustAccount == null || !details.TrustAccount.IsRetainer)
                    {
                        chargeAmount = details.AmountToDepositToTrust;
                        chargeDescription = "TrustAccount";
                    }
                }
            }
        }

        /// <summary>
        /// Joins with "&amp;" when both are set, giving "OperatingAccount&amp;TrustAccount". One
        /// side alone is returned as it is, and two empty descriptions give an empty string.
        /// </summary>
        private string MergeDescriptionOfTwoCharge(string firstChargeDescription, string secondChargeDescription)
        {
            if (!string.IsNullOrEmpty(firstChargeDescription) && !string.IsNullOrEmpty(secondChargeDescription))
            {
                return firstChargeDescription + "&" + secondChargeDescription;
            }
            else if (!string.IsNullOrEmpty(firstChargeDescription) && string.IsNullOrEmpty(secondChargeDescription))
            {
                return firstChargeDescription;
            }
            else if (string.IsNullOrEmpty(firstChargeDescription) && !string.IsNullOrEmpty(secondChargeDescription))
            {
                return secondChargeDescription;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null without a request for an amount of zero or less. It sends one line item
        /// priced in cents, truncated, so 12.349 becomes 1234. The request type is set to 7 for
        /// ACH, and an expiration is added when given. A failed status, top-level errors or nested
        /// response errors each throw PayrixException. Otherwise it returns the first returned
        /// transaction.
        /// </summary>
        private async Task<PayrixCharge> SendToPayrix(string torlaroApiKey, string merchantApiKey, string token, string expiration, decimal amountInDollars, bool isEcheckOrAch = false, bool isLive = true, string description = "")
        {
            if (amountInDollars > 0)
            {
                string baseUrl = isLive ? "https://api.payrix.com" : "https://test-api.payrix.com";
                string url = "txns";
                RestRequest request = new RestRequest(Method.POST);

                string sitename = _requestManager.GetServerSetting("Invoice_CompanyName");
                List<PayrixChargeItem> items = new List<PayrixChargeItem>
                {
                    new PayrixChargeItem(sitename, sitename, 1, (int)(amountInDollars * 100), "EACH", "9614900", (int)(amountInDollars * 100), 0.0M, "LF1")
                };

                PayrixChargeRequest chargeRequest = new PayrixChargeRequest(token, merchantApiKey, 1, 2, amountInDollars, description);
                if (isEcheckOrAch)
                {
                    chargeRequest.Type = 7;
                }
                if (!string.IsNullOrEmpty(expiration))
                {
                    chargeRequest.Expiration = expiration;
                }
                chargeRequest.Items = items.ToArray();

                request.AddHeader("APIKEY", torlaroApiKey);

                string json = JsonConvert.SerializeObject(chargeRequest);
                request.AddParameter("application/json", json, ParameterType.RequestBody);
                
                RestClientTls12 restClient = new RestClientTls12(baseUrl + "/" + url);
                IRestResponse restResponse = await restClient.ExecuteTaskAsync(request);
                if (!IsSuccessStatusCode(restResponse.StatusCode))
                {
                    throw new PayrixException("Charging your card", restResponse.Content);
                }
                PayrixApiResponseCharge response = JsonConvert.DeserializeObject<PayrixApiResponseCharge>(restResponse.Content);

                if (response.Errors != null && response.Errors.Any())
                {
                    throw new PayrixException("Charging your card", 400, response.Errors);
                }
                if (response.Response.Errors != null && response.Response.Errors.Any())
                {
                    throw new PayrixException("Charging your card", 400, response.Response.Errors);
                }

                return response.Response.Data[0];
            }
            return null;
        }

        /// <summary>
        /// One Payrix transaction covers both accounts, so both references, both funded dates and
        /// both bank account fields take the same transaction values. The HasCharge flags record
        /// which accounts the description names, and tracking and booking use them later.
        /// </summary>
        private OnlinePaymentReceipt GetPayrixReceipt(PaymentProcessingDetails details, PayrixCharge charge1, PayrixCharge charge2, PaymentToProcess payment)
        {
            PayrixCharge charge = null;
            if (charge1 != null)
                charge = charge1;
            else
                charge = charge2;
            OnlinePaymentReceipt receipt = new OnlinePaymentReceipt()
            {
                ProcessedBy = PaymentProcessor.Payrix,
                BillDescription = details.ChargeDescription,
                CurrentBillId = details.CurrentBillId,
                LastFourOfCardNumber = payment.CardNumber,
                CompanyLogo = details.Settings.CompanyLogo,
                PaymentMethod = MesaUtilsBase.GetEnumDescription(payment.PaymentMethod),
                Lines = GetLines(details),
                CardholderName = $"{charge.First}{(!string.IsNullOrEmpty(charge.Middle) ? " " + charge.Middle : "")} {charge.Last}",
                PaymentStatus = charge.Status.ToString()
            };
            details.HasCharge1 = charge.Description.Contains("OperatingAccount");
            details.HasCharge2 = charge.Description.Contains("TrustAccount");

            // For open all-in-one single chargeCCDC, "charge.Description" is the whole bankAccAndRoutingNum description,
            // compare descriptions to find the exact details we need
            details.PaymentReferenceNumber = charge.Id;
            details.TrustReferenceNumber = charge.Id;
            details.PaymentDateFunded = charge.Created;
            details.TrustDateFunded = charge.Created;
            details.PaymentToBankAccount = charge.Description;
            details.TrustToBankAccount = charge.Description;
            receipt.ReferenceNumber = charge.Id;

            if (details.DateReceived != DateTime.MinValue)
                receipt.Date = details.DateReceived;
            else
                receipt.Date = charge.Created;
            return receipt;
        }

        private async Task<bool> VoidPayrixTransaction(string secretKey, string transactionid, string reference = "")
        {
            return true;
        }

        /// <summary>
        /// Adds one tracking row unless the charge's description names both accounts, in which case
        /// it adds two rows.
        /// </summary>
        private void InsertPayrixPaymentTracking(PaymentProcessingDetails details, PaymentToProcess payment)
        {
            var paymentTrackingModelList = new List<PaymentTransactionTrackingModel>();

            // When charges applied to one bankaccount
            if (!(details.HasCharge1 && details.HasCharge2))
            {
                paymentTrackingModelList.Add(GetPayrixPaymentTrackingModel(payment, details, true));
            }
            // When charges applied to either two bankaccounts (ie, trust payment, overpayment)
            else
            {
                paymentTrackingModelList.Add(GetPayrixPaymentTrackingModel(payment, details, false, 1));
                paymentTrackingModelList.Add(GetPayrixPaymentTrackingModel(payment, details, false, 2));
            }

            _requestManager.AddPayrixPaymentTransactionTracking(paymentTrackingModelList.ToArray());
        }

        /// <summary>
        /// By default the row records the whole charge plus fee. For a charge described exactly as
        /// "OperatingAccount&amp;TrustAccount", each of the two rows instead takes its own
        /// account's amount and description from GetChargeAmountAndDescription and links to the
        /// other reference. With one transaction both references are the same id.
        /// </summary>
        private PaymentTransactionTrackingModel GetPayrixPaymentTrackingModel(PaymentToProcess payment, PaymentProcessingDetails details, bool oneTransactionOnly, int numberOfTransaction = 1)
        {
            var model = new PaymentTransactionTrackingModel
            {
                Processor = PaymentProcessor.Payrix.ToString(),
                TransactionId = details.PaymentReferenceNumber,
                DateFunded = details.PaymentDateFunded,
                ToAccountType = details.PaymentToBankAccount,
                TransactionStatus = PayrixTransactionStatus.Captured.ToString(),
                PaymentType = payment.IsPayrixEcheckOrAch ? "ACH" : "Credit Card",
                BillableId = details.BillableId,
                InvoiceId = details.CurrentBillId,
                TransactionAmount = details.TotalChargeAmount + details.TotalConvenienceFeeWithTax
            };

            // Not association 2 charge transactions if only one transaction is applied
            if (!oneTransactionOnly)
            {
                // If both transactions are applied to different accounts (ie, trust payment, overpayment)
                var isPayWithTrustOpAccount = details.PaymentToBankAccount.Equals("OperatingAccount&TrustAccount") || details.TrustToBankAccount.Equals("OperatingAccount&TrustAccount");
                if (isPayWithTrustOpAccount)
                {
                    if (numberOfTransaction == 1)
                    {
                        model.TransactionId = details.PaymentReferenceNumber;
                        model.RelatedTransactionId = details.TrustReferenceNumber;
                        model.DateFunded = details.PaymentDateFunded;
                        decimal chargeAmount1 = 0M;
                        string chargeDescription1 = string.Empty;
                        GetChargeAmountAndDescription(details, ref chargeAmount1, ref chargeDescription1, numberOfTransaction);
                        model.ToAccountType = chargeDescription1;
                        model.TransactionAmount = chargeAmount1;
                    }
                    else
                    {
                        model.TransactionId = details.TrustReferenceNumber;
                        model.RelatedTransactionId = details.PaymentReferenceNumber;
                        model.DateFunded = details.TrustDateFunded;
                        decimal chargeAmount2 = 0M;
                        string chargeDescription2 = string.Empty;
                        GetChargeAmountAndDescription(details, ref chargeAmount2, ref chargeDescription2, numberOfTransaction);
                        model.ToAccountType = chargeDescription2;
                        model.TransactionAmount = chargeAmount2;
                    }
                }
            }

            return model;
        }

        /// <summary>
        /// Reads a merchant with its entity, accounts and login expanded, optionally filtered by
        /// entity id. Failures go into ErrorMsg rather than throwing. A failed status gives the
        /// status description or transport error, a returned error list gives an authentication
        /// message, and empty data gives an invalid-key message.
        /// </summary>
        public async Task<PayrixMerchantCommon> GetMerchantAsync(string merchantApiKey, string torlaroApiKey, bool isLive, string entityApiKey = "")
        {
            PayrixMerchantCommon merchantCommon = new PayrixMerchantCommon();
            string baseUrl = isLive ? "https://api.payrix.com" : "https://test-api.payrix.com";
            string merchantUrl = "merchants/" + merchantApiKey + "?expand[entity][accounts][account][]&expand[entity][login][]";

            RestRequest request = new RestRequest(Method.GET);            
            request.AddHeader("APIKEY", torlaroApiKey);
            if (!string.IsNullOrEmpty(entityApiKey))
            {
                request.AddHeader("Search", "entity[id][equals]=" + entityApiKey);
            }

            RestClientTls12 restClient = new RestClientTls12(baseUrl + "/" + merchantUrl);
            IRestResponse restResponse = await restClient.ExecuteTaskAsync(request);
            if (!IsSuccessStatusCode(restResponse.StatusCode))
            {
                merchantCommon.ErrorMsg = string.Format("There was an error retrieving the merchant: {0}", 
                    string.IsNullOrEmpty(restResponse.StatusDescription) ? restResponse.ErrorMessage : restResponse.StatusDescription);
            }
            else
            {
                PayrixApiResponseMerchant response = JsonConvert.DeserializeObject<PayrixApiResponseMerchant>(restResponse.Content);

                if (response.Errors != null && response.Errors.Any())
                {
                    merchantCommon.ErrorMsg = "There was an error retrieving the merchant: Invalid Authentication";
                }
                else if (response.Response.Data == null || !response.Response.Data.Any())
                {
                    merchantCommon.ErrorMsg = "There was an error retrieving the merchant: Invalid Merchant API Key";
                }
                else
                {
                    merchantCommon.PayrixMerchant = response.Response.Data.First();
                }
            }

            return merchantCommon;
        }

        /// <summary>
        /// Records the charge. With a default trust account on a trust-only merchant, the operating
        /// part is booked as a replenishment of that account. With several accounts, each listed
        /// trust and retainer account gets its replenishment, and any trust remainder goes to the
        /// default account. Otherwise one transaction goes to the trust account on the bill, the
        /// retainer on the bill or the default trust account. A payment credit then records the
        /// operating part, and another records the fee when the operating credit does not carry it.
        /// </summary>
        private void AddChargeToTorlaro(PaymentProcessingDetails details, PaymentDetailsToAddToTorlaro otherPaymentInfo)
        {
            string payee = otherPaymentInfo.CardHolderName;
            bool isPayrix = otherPaymentInfo.PaymentType == PaymentProcessor.Payrix.ToString();
            bool isCBStripe = otherPaymentInfo.PaymentType == PaymentProcessor.CBPayments.ToString();
            bool isPayrixEcheckAch = otherPaymentInfo.IsPayrixEcheckAch;
            DateTime paymentDate = otherPaymentInfo.PaymentDate;

            BillingHelper bhelper = new BillingHelper(_requestManager, null);
            // Missing settings are logged with the amounts and thrown before anything is recorded.
            if (details == null || details.Settings == null || bhelper == null ||
                bhelper.Settings == null || bhelper.Settings.MainSettings == null)
            {
                string errorText = "Something went wrong adding the charge to Torlaro.";
                StringBuilder sbLog = new StringBuilder();
                sbLog.AppendFormat(" {0}", errorText);
                sbLog.AppendFormat(" Charge date: {0}, Card holder: {1}", paymentDate.ToString("d"), payee);
                if (details != null)
                {
                    sbLog.AppendFormat(" TotalChargeAmount: {0}, TrustChargeAmount: {1}, OperatingChargeAmount: {2}", details.TotalChargeAmount, details.TrustChargeAmount, details.OperatingChargeAmount);
                    sbLog.AppendFormat(" AmountToDepositToTrust: {0}, AmountToOperating: {1}", details.AmountToDepositToTrust, details.AmountToOperating);
                }
                sbLog.Append("\n");
                _log.Messages += sbLog.ToString();

                throw new System.Exception(string.Format("{0} Please contact Torlaro Support.", errorText));
            }

            // VERY IMPORTANT THAT WE DO NOT CHANGE THESE VALUES
            // UNLESS WE MAKE THE CORRESPONDING UPDATE TO THE 
            // CORRESPONDING IMPLEMENTATION OF THE FUNCTION
            // GetPaymentProcessorString in BillingHelper.cs
            string notes = details.Settings.ActiveProcessor == PaymentProcessor.Payrix || details.Settings.ActiveProcessor == PaymentProcessor.CBPayments
                ? "Payment through Torlaro Payments." : string.Format("Payment through {0}.", details.Settings.ActiveProcessor.ToString());

            // Only a Payrix payment with a trust reference gets a ledger funded date.
            // CreateTrustTransaction uses its presence, or the CBPayments flag, to decide whether
            // to update the tracking row.
            DateTime? trustLedgerDateFunded = null;
            if (isPayrix && !string.IsNullOrEmpty(details.TrustReferenceNumber))
            {
                trustLedgerDateFunded = details.TrustDateFunded;
            }

            // On a trust-only merchant the money reaches the trust account, so the operating part
            // is booked as a replenishment of the default trust account.
            if (details.TrustAccount != null &&
                details.Settings.AccountType == PaymentProcessorAccountType.Trust &&
                details.OperatingChargeAmount > 0)
            {
                string transType = MesaUtilsBase.GetEnumDescription(TrustTransactionTypes.Replenishment);
                string transNotes = notes;
                if (!string.IsNullOrEmpty(details.TrustReferenceNumber))
                    transNotes = transNotes + " Reference #: " + details.TrustReferenceNumber;
                int? bankAccountId = null;
                // The bank account id becomes -2 when accounting is included and turned on, and -1
                // for a retainer whatever the accounting settings.
                if (bhelper.Settings.MainSettings.IncludeAccounting && bhelper.Settings.MainSettings.AccountingTurnedOn)
                    bankAccountId = -2;
                if (details.TrustAccount.IsRetainer)
                    bankAccountId = -1;
                decimal amount = details.OperatingChargeAmount;
                // The default account's own replenishment is added to the amount and removed from
                // its list, so the loops below do not credit it twice. The trust deposit is then
                // recomputed from the remaining trust accounts.
                if (details.hasMultipleAccounts)
                {
                    if (details.RetainerAccountsForReplenishment != null && details.RetainerAccountsForReplenishment.Any(x => x.TrustAccountId == details.TrustAccount.TrustAccountId))
                    {
                        amount = amount + details.RetainerAccountsForReplenishment.Where(x => x.TrustAccountId == details.TrustAccount.TrustAccountId).Sum(x => x.TrustReplenishmentRequired);
                        details.RetainerAccountsForReplenishment.RemoveAll(x => x.TrustAccountId == details.TrustAccount.TrustAccountId);
                    }
                    else if (details.TrustAccountsForReplenishment != null && details.TrustAccountsForReplenishment.Any(x => x.TrustAccountId == details.TrustAccount.TrustAccountId))
                    {
                        amount = amount + details.TrustAccountsForReplenishment.Where(x => x.TrustAccountId == details.TrustAccount.TrustAccountId).Sum(x => x.TrustReplenishmentRequired);
                        details.TrustAccountsForReplenishment.RemoveAll(x => x.TrustAccountId == details.TrustAccount.TrustAccountId);
                    }
                    details.AmountToDepositToTrust = details.TrustAccountsForReplenishment.Where(x => x.TrustAccountId != details.TrustAccount.TrustAccountId).Sum(x => x.TrustReplenishmentRequired);
                }
                else
                {
                    if (CollectionIsNullOrEmpty(details.RetainerAccountsForReplenishment) && CollectionIsNullOrEmpty(details.TrustAccountsForReplenishment))
                    {
                        // With nothing to replenish, the whole payment goes to the default trust
                        // account.
                        amount = details.OperatingChargeAmount + details.TrustChargeAmount;
                    }
                    else if (details.RetainerAccountsForReplenishment != null && details.RetainerAccountsForReplenishment.Any(x => x.TrustAccountId == details.TrustAccount.TrustAccountId))
                    {
                        // AmountToOperating is cleared so the retainer branch further down does
                        // not book the same money again.
                        amount = details.AmountToOperating;
                        details.AmountToOperating = 0;
                    }
                    else if (details.TrustAccountsForReplenishment != null && details.TrustAccountsForReplenishment.Any(x => x.TrustAccountId == details.TrustAccount.TrustAccountId))
                    {
                        amount = details.AmountToDepositToTrust;
                    }
                    details.AmountToDepositToTrust = details.TrustAccountsForReplenishment.Where(x => x.TrustAccountId != details.TrustAccount.TrustAccountId).Sum(x => x.TrustReplenishmentRequired);
                }
                CreateTrustTransactionModel trustTransactionModel = new CreateTrustTransactionModel
                {
                    TransactionType = transType,
                    MatterId = details.BillableId,
                    PostedDate = paymentDate,
                    TrustAccountId = details.TrustAccount.TrustAccountId,
                    PayTo = payee,
                    CreditAmount = amount,
                    BankAccountId = bankAccountId,
                    Notes = transNotes,
                    TrustPayrixDateFunded = trustLedgerDateFunded,
                    ReferenceNumber = details.TrustReferenceNumber,
                    IsCBStripePayment = isCBStripe
                };
                this.CreateTrustTransaction(bhelper, trustTransactionModel);
            }

            if (details.hasMultipleAccounts)
            {
                if (details.AmountToDepositToTrust > 0)
                {
                    // Running total of what the listed trust accounts received, compared below
                    // with the planned deposit.
                    decimal amt = 0M;
                    if (details.TrustAccountsForReplenishment != null)
                    {
                        foreach (var trustAccount in details.TrustAccountsForReplenishment)
                        {
                            if (trustAccount != null)
                            {
                                string transType = MesaUtilsBase.GetEnumDescription(TrustTransactionTypes.Replenishment);
                                string transNotes = notes;
                                if (!string.IsNullOrEmpty(details.TrustReferenceNumber))
                                    transNotes = transNotes + " Reference #: " + details.TrustReferenceNumber;
                                int? bankAccountId = null;
                                if (bhelper.Settings.MainSettings.IncludeAccounting && bhelper.Settings.MainSettings.AccountingTurnedOn)
                                    bankAccountId = -2;
                                CreateTrustTransactionModel trustTransactionModel = new CreateTrustTransactionModel
                                {
                                    TransactionType = transType,
                                    MatterId = details.BillableId,
                                    PostedDate = paymentDate,
                                    TrustAccountId = trustAccount.TrustAccountId,
                                    PayTo = payee,
                                    CreditAmount = trustAccount.TrustReplenishmentRequired,
                                    BankAccountId = bankAccountId,
                                    Notes = transNotes,
                                    TrustPayrixDateFunded = trustLedgerDateFunded,
                                    ReferenceNumber = details.TrustReferenceNumber,
                                    IsCBStripePayment = isCBStripe
                                };
                                this.CreateTrustTransaction(bhelper, trustTransactionModel);
                                amt += trustAccount.TrustReplenishmentRequired;
                            }
                        }
                    }
                    // An overpayment leaves a remainder: a deposit of 100 against listed needs of
                    // 80 sends 20 to the default trust account. A trust-only merchant is skipped
                    // because its default account was credited above.
                    if (amt < details.AmountToDepositToTrust)
                    {
                        if (details.TrustAccount != null && details.Settings.AccountType != PaymentProcessorAccountType.Trust)
                        {
                            string transType = MesaUtilsBase.GetEnumDescription(TrustTransactionTypes.Replenishment);
                            string transNotes = notes;
                            if (!string.IsNullOrEmpty(details.TrustReferenceNumber))
                                transNotes = transNotes + " Reference #: " + details.TrustReferenceNumber;
                            int? bankAccountId = null;
                            if (bhelper.Settings.MainSettings.IncludeAccounting && bhelper.Settings.MainSettings.AccountingTurnedOn)
                                bankAccountId = -2;
                            CreateTrustTransactionModel trustTransactionModel = new CreateTrustTransactionModel
                            {
                                TransactionType = transType,
                                MatterId = details.BillableId,
                                PostedDate = paymentDate,
                                TrustAccountId = details.TrustAccount.TrustAccountId,
                                PayTo = payee,
                                CreditAmount = details.AmountToDepositToTrust - amt,
                                BankAccountId = bankAccountId,
                                Notes = transNotes,
                                TrustPayrixDateFunded = trustLedgerDateFunded,
                                ReferenceNumber = details.TrustReferenceNumber,
                                IsCBStripePayment = isCBStripe
                            };
                            this.CreateTrustTransaction(bhelper, trustTransactionModel);
                        }
                    }
                }

                // Each listed retainer gets its own replenishment marked as retainer, with bank
                // account -1 when accounting is on.
                if (details.AmountToOperating > 0)
                {
                    if (details.RetainerAccountsForReplenishment != null)
                    {
                        foreach (var retainerAccount in details.RetainerAccountsForReplenishment)
                        {
                            if (retainerAccount != null)
                            {
                                string transType = MesaUtilsBase.GetEnumDescription(TrustTransactionTypes.Replenishment);
                                string transNotes = notes;
                                if (!string.IsNullOrEmpty(details.TrustReferenceNumber))
                                    transNotes = transNotes + " Reference #: " + details.TrustReferenceNumber;
                                int? bankAccountId = null;
                                if (bhelper.Settings.MainSettings.IncludeAccounting && bhelper.Settings.MainSettings.AccountingTurnedOn)
                                    bankAccountId = -1;
                                CreateTrustTransactionModel trustTransactionModel = new CreateTrustTransactionModel
                                {
                                    TransactionType = transType,
                                    MatterId = details.BillableId,
                                    PostedDate = paymentDate,
                                    TrustAccountId = retainerAccount.TrustAccountId,
                                    PayTo = payee,
                                    CreditAmount = retainerAccount.TrustReplenishmentRequired,
                                    BankAccountId = bankAccountId,
                                    Notes = transNotes,
                                    IsRetainer = true,
                                    TrustPayrixDateFunded = trustLedgerDateFunded,
                                    ReferenceNumber = details.TrustReferenceNumber,
                                    IsCBStripePayment = isCBStripe
                                };
                                this.CreateTrustTransaction(bhelper, trustTransactionModel);
                            }
                        }
                    }
                }
            }
            else if (details.AmountToDepositToTrust > 0 && details.TrustOrRetainerAccountOnBill != null && !details.TrustOrRetainerAccountOnBill.IsRetainer)
            {
                string transType = MesaUtilsBase.GetEnumDescription(TrustTransactionTypes.Replenishment);
                string transNotes = notes;
                if (!string.IsNullOrEmpty(details.TrustReferenceNumber))
                    transNotes = transNotes + " Reference #: " + details.TrustReferenceNumber;
                int? bankAccountId = null;
                if (bhelper.Settings.MainSettings.IncludeAccounting && bhelper.Settings.MainSettings.AccountingTurnedOn)
                    bankAccountId = -2;
                if (details.TrustOrRetainerAccountOnBill == null)
                {
                    string msg = "TrustOrRetainerAccountOnBill was null and Trust Transaction was not created";
                    this.LogErrorTrustTransaction(msg, transType, details.BillableId, paymentDate, payee, details.AmountToDepositToTrust, bankAccountId, false);
                }
                else
                {
                    CreateTrustTransactionModel trustTransactionModel = new CreateTrustTransactionModel
                    {
                        TransactionType = transType,
                        MatterId = details.BillableId,
                        PostedDate = paymentDate,
                        TrustAccountId = details.TrustOrRetainerAccountOnBill.TrustAccountId,
                        PayTo = payee,
                        CreditAmount = details.AmountToDepositToTrust,
                        BankAccountId = bankAccountId,
                        Notes = transNotes,
                        TrustPayrixDateFunded = trustLedgerDateFunded,
                        ReferenceNumber = details.TrustReferenceNumber,
                        IsCBStripePayment = isCBStripe
                    };
                    this.CreateTrustTransaction(bhelper, trustTransactionModel);
                }
            }
            else if (details.TrustOrRetainerAccountOnBill != null && details.TrustOrRetainerAccountOnBill.IsRetainer && details.AmountToOperating > 0)
            {
                string transType = MesaUtilsBase.GetEnumDescription(TrustTransactionTypes.Replenishment);
                string transNotes = notes;
                if (!string.IsNullOrEmpty(details.TrustReferenceNumber))
                    transNotes = transNotes + " Reference #: " + details.TrustReferenceNumber;
                int? bankAccountId = null;
                if (bhelper.Settings.MainSettings.IncludeAccounting && bhelper.Settings.MainSettings.AccountingTurnedOn)
                    bankAccountId = -1;
                if (details.TrustOrRetainerAccountOnBill == null)
                {
                    string msg = "TrustOrRetainerAccountOnBill was null and Retainer Transaction was not created";
                    this.LogErrorTrustTransaction(msg, transType, details.BillableId, paymentDate, payee, details.AmountToOperating, bankAccountId, true);
                }
                else
                {
                    CreateTrustTransactionModel trustTransactionModel = new CreateTrustTransactionModel
                    {
                        TransactionType = transType,
                        MatterId = details.BillableId,
                        PostedDate = paymentDate,
                        TrustAccountId = details.TrustOrRetainerAccountOnBill.TrustAccountId,
                        PayTo = payee,
                        CreditAmount = details.AmountToOperating,
                        BankAccountId = bankAccountId,
                        Notes = transNotes,
                        IsRetainer = true,
                        TrustPayrixDateFunded = trustLedgerDateFunded,
                        ReferenceNumber = details.TrustReferenceNumber,
                        IsCBStripePayment = isCBStripe
                    };
                    this.CreateTrustTransaction(bhelper, trustTransactionModel);
                }
            }
            else if (details.AmountToDepositToTrust > 0)
            {
                string transType = MesaUtilsBase.GetEnumDescription(TrustTransactionTypes.Replenishment);
                string transNotes = notes;
                if (!string.IsNullOrEmpty(details.TrustReferenceNumber))
                    transNotes = transNotes + " Reference #: " + details.TrustReferenceNumber;
                int? bankAccountId = null;
                if (bhelper.Settings.MainSettings.IncludeAccounting && bhelper.Settings.MainSettings.AccountingTurnedOn)
                    bankAccountId = -2;
                if (details.TrustAccount == null)
                {
                    string msg = "TrustAccount was null and Trust Transaction was not created";
                    this.LogErrorTrustTransaction(msg, transType, details.BillableId, paymentDate, payee, details.AmountToDepositToTrust, bankAccountId, false);
                }
                else
                {
                    CreateTrustTransactionModel trustTransactionModel = new CreateTrustTransactionModel
                    {
                        TransactionType = transType,
                        MatterId = details.BillableId,
                        PostedDate = paymentDate,
                        TrustAccountId = details.TrustAccount.TrustAccountId,
                        PayTo = payee,
                        CreditAmount = details.AmountToDepositToTrust,
                        BankAccountId = bankAccountId,
                        Notes = transNotes,
                        TrustPayrixDateFunded = trustLedgerDateFunded,
                        ReferenceNumber = details.TrustReferenceNumber,
                        IsCBStripePayment = isCBStripe
                    };
                    this.CreateTrustTransaction(bhelper, trustTransactionModel);
                }
            }

            // Tells the fee credit below whether an operating credit was saved, which changes its
            // settlement date and tracking update.
            bool isSavedPayment = false;
            // The operating part becomes one payment credit spread over BillsToPay, each
            // distribution dated with the received date.
            if (details.OperatingChargeAmount > 0)
            {
                PaymentCredit paymentCredit = new PaymentCredit
                {
                    DateReceived = paymentDate,
                    BillableObjectId = details.BillableId,
                    ClientId = details.ClientId,
                    Amount = details.OperatingChargeAmount,
                    Notes = notes,
                    Distributions = details.BillsToPay,
                    ReferenceNumber = details.PaymentReferenceNumber,
                    ReceivedFrom = isCBStripe ? payee : string.Empty
                };

                // Only Payrix payments record a settlement date on the credit.
                if (isPayrix)
                    paymentCredit.CBPaymentsSettled = details.PaymentDateFunded;

                if (paymentCredit.Distributions != null && paymentCredit.Distributions.Any())
                {
                    foreach (var d in paymentCredit.Distributions)
                    {
                        d.DistributionDate = paymentCredit.DateReceived;
                    }
                }
                // For an operating or both-account merchant, the payment account comes from the
                // billable's or the client's setting, and is -1 when neither id is set or the
                // value does not parse. The fee and its tax are added to the credit: 200 with a
                // 7.20 fee and 0.30 tax gives 207.50.
                if (details.Settings.AccountType == PaymentProcessorAccountType.Operating || details.Settings.AccountType == PaymentProcessorAccountType.Both)
                {
                    if (isPayrix)
                        paymentCredit.PaymentCreditType = isPayrixEcheckAch ? "ACH" : "Credit Card";
                    else if (isCBStripe)
                        paymentCredit.PaymentCreditType = details.PaymentMethod;
                    else
                        paymentCredit.PaymentCreditType = "Credit Card";
                    int revenueAccountId = -1;
                    if (details.BillableId != Guid.Empty)
                        revenueAccountId = _requestManager.GetObjectThenSystemSetting(details.BillableId, "AccountingSettings", "PaymentAccountId").ParseInteger(-1);
                    else if (details.ClientId != Guid.Empty)
                        revenueAccountId = _requestManager.GetObjectThenSystemSetting(details.ClientId, "AccountingSettings", "PaymentAccountId").ParseInteger(-1);
                    paymentCredit.AccountId = revenueAccountId;

                    if (details.ApplyConvenienceFee && details.ConvenienceFee > 0) // Add Convenience Fee to the Payment if applicable
                    {
                        paymentCredit.ConvenienceFee = details.ConvenienceFee;
                        paymentCredit.ConvenienceFeeAccountId = details.ConvenienceFeeAccountId;
                        paymentCredit.Amount += (decimal)details.ConvenienceFee;
                        if (details.IsConvenienceFeeTaxable && details.ConvenienceFeeTax > 0)
                        {
                            paymentCredit.ConvenienceFeeTax = details.ConvenienceFeeTax;
                            paymentCredit.ConvenienceFeeTaxAccountId = details.ConvenienceFeeTaxAccountId;
                            paymentCredit.Amount += (decimal)paymentCredit.ConvenienceFeeTax;
                        }
                    }
                }
                else if (details.TrustAccount != null && details.TrustAccount.IsRetainer && details.Settings.AccountType == PaymentProcessorAccountType.Trust)
                {
                    if (isPayrix)
                        paymentCredit.PaymentCreditType = isPayrixEcheckAch ? "ACH" : "Credit Card";
                    else if (isCBStripe)
                        paymentCredit.PaymentCreditType = details.PaymentMethod;
                    else
                        paymentCredit.PaymentCreditType = "Retainer Account";
                    paymentCredit.PaymentCreditTypeCategory = PaymentTypeCategories.Retainer;
                    paymentCredit.TrustAccountId = details.TrustAccount.TrustAccountId;
                    paymentCredit.AccountId = details.TrustAccount.LiabilityAccountId;
                }
                else if (details.TrustAccount != null && details.Settings.AccountType == PaymentProcessorAccountType.Trust)
                {
                    if (isPayrix)
                        paymentCredit.PaymentCreditType = isPayrixEcheckAch ? "ACH" : "Credit Card";
                    else if (isCBStripe)
                        paymentCredit.PaymentCreditType = details.PaymentMethod;
                    else
                        paymentCredit.PaymentCreditType = "Trust Account";
                    paymentCredit.PaymentCreditTypeCategory = PaymentTypeCategories.Retainer;
                    paymentCredit.TrustAccountId = details.TrustAccount.TrustAccountId;
                    paymentCredit.AccountId = -5;
                }

                string errorMsg = string.Empty;
                Guid billPSResponse = Guid.Empty;
                try
                {
                    // An error message from the save is turned into an exception, so the log
                    // records it and ChargeCard fails. The money may already have been charged by
                    // then.
                    billPSResponse = bhelper.SavePaymentCredit(paymentCredit, ref errorMsg, false, true);
                    if (!string.IsNullOrEmpty(errorMsg))
                        throw new Exception(errorMsg);
                    if (isPayrix || isCBStripe)
                    {
                        // Links the tracking row, found by reference number, to the saved
                        // payment's id.
                        _requestManager.UpdatePayrixPaymentTransactionTracking(paymentCredit.ReferenceNumber, billPSResponse, false, false, false);
                        isSavedPayment = true;
                    }

                    string payInfo = GetPaymentInfoString(paymentCredit, billPSResponse);
                    _log.Messages += string.Format(" SavePaymentCredit success. PaymentCredit Info: {0}\n", payInfo);
                }
                catch (Exception ex)
                {
                    string paySuccess = billPSResponse != Guid.Empty ? "YES" : "NO";
                    string payInfo = GetPaymentInfoString(paymentCredit, billPSResponse);
                    _log.Messages += string.Format(" SavePaymentCredit Exception. Successful creation? {0}; PaymentCredit Info: {1}; Message: {2}\n", paySuccess, payInfo, ex.Message);
                    throw;
                }

                // The export runs only when the auto-export setting is on, and a failed export
                // does not fail the payment.
                if (string.IsNullOrEmpty(errorMsg)) // Only if the payment succeeded in Torlaro, add auto sync to Quickbooks
                {
                    if (_requestManager.GetServerSettingBool("QuickBooks_AutoPaymentToQuickBooks", false))
                    {
                        try
                        {
                            _requestManager.QuickbooksAdd((int)MesaUtilities.QuickbooksExportTypes.PaymentCredits, paymentCredit.Id);
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // The fee gets its own credit when there was no operating credit or when the merchant
            // is trust-only, since only operating and both-account merchants add the fee to the
            // operating credit. Its account comes from the client only.
            if (details.TotalConvenienceFeeWithTax > 0)
            {
                if (details.OperatingChargeAmount <= 0 || details.Settings.AccountType == PaymentProcessorAccountType.Trust)
                {
                    PaymentCredit paymentCredit = new PaymentCredit
                    {
                        DateReceived = paymentDate,
                        ClientId = details.ClientId,
                        BillableObjectId = details.BillableId,
                        Amount = details.TotalConvenienceFeeWithTax,
                        Notes = notes,
                        ReferenceNumber = details.PaymentReferenceNumber,
                        ReceivedFrom = isCBStripe ? payee : string.Empty
                    };
                    // For a Payrix payment that went to both accounts after the operating credit
                    // was saved, the fee settles with the trust funded date; otherwise it takes
                    // the payment funded date.
                    if (isPayrix)
                        paymentCredit.CBPaymentsSettled = isSavedPayment && details.HasCharge1 && details.HasCharge2 ? details.TrustDateFunded : details.PaymentDateFunded;

                    if (isPayrix)
                        paymentCredit.PaymentCreditType = isPayrixEcheckAch ? "ACH" : "Credit Card";
                    else if (isCBStripe)
                        paymentCredit.PaymentCreditType = details.PaymentMethod;
                    else
                        paymentCredit.PaymentCreditType = "Credit Card";
                    int revenueAccountId = -1;
                    if (details.ClientId != Guid.Empty)
                        revenueAccountId = _requestManager.GetObjectThenSystemSetting(details.ClientId, "AccountingSettings", "PaymentAccountId").ParseInteger(-1);
                    paymentCredit.AccountId = revenueAccountId;
                    if (details.ApplyConvenienceFee && details.ConvenienceFee > 0) // Add Convenience Fee to the Payment if applicable
                    {
                        paymentCredit.ConvenienceFee = details.ConvenienceFee;
                        paymentCredit.ConvenienceFeeAccountId = details.ConvenienceFeeAccountId;
                        if (details.IsConvenienceFeeTaxable && details.ConvenienceFeeTax > 0)
                        {
                            paymentCredit.ConvenienceFeeTax = details.ConvenienceFeeTax;
                            paymentCredit.ConvenienceFeeTaxAccountId = details.ConvenienceFeeTaxAccountId;
                        }
                    }

                    string errorMsg = string.Empty;
                    Guid billPSResponse = Guid.Empty;
                    try
                    {
                        billPSResponse = bhelper.SavePaymentCredit(paymentCredit, ref errorMsg, false, true);
                        if (!string.IsNullOrEmpty(errorMsg))
                            throw new Exception(errorMsg);
                        if (isPayrix || isCBStripe)
                        {
                            // The third argument is true only when the operating credit was saved
                            // before this fee credit.
                            if (isSavedPayment)
                                _requestManager.UpdatePayrixPaymentTransactionTracking(paymentCredit.ReferenceNumber, billPSResponse, true, false, false);
                            else
                                _requestManager.UpdatePayrixPaymentTransactionTracking(paymentCredit.ReferenceNumber, billPSResponse, false, false, false);
                        }

                        string payInfo = GetPaymentInfoString(paymentCredit, billPSResponse);
                        _log.Messages += string.Format(" SavePaymentCredit success. PaymentCredit Info: {0}\n", payInfo);
                    }
                    catch (Exception ex)
                    {
                        string paySuccess = billPSResponse != Guid.Empty ? "YES" : "NO";
                        string payInfo = GetPaymentInfoString(paymentCredit, billPSResponse);
                        _log.Messages += string.Format(" SavePaymentCredit Exception. Successful creation? {0}; PaymentCredit Info: {1}; Message: {2}\n", paySuccess, payInfo, ex.Message);
                        throw;
                    }

                    if (string.IsNullOrEmpty(errorMsg)) // Only if the payment succeeded in Torlaro, add auto sync to Quickbooks
                    {
                        if (_requestManager.GetServerSettingBool("QuickBooks_AutoPaymentToQuickBooks", false))
                        {
                            try
                            {
                                _requestManager.QuickbooksAdd((int)MesaUtilities.QuickbooksExportTypes.PaymentCredits, paymentCredit.Id);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saves one trust ledger transaction through BillingHelper. When a reference number is
        /// given and the payment is Payrix with a funded date or CBPayments, it links the tracking
        /// row to the saved transaction. Success and failure are both logged; a failure records
        /// whether the transaction was created and rethrows. Otherwise it returns true.
        /// </summary>
        private bool CreateTrustTransaction(BillingHelper bhelper, CreateTrustTransactionModel model)
        {
            CBObjectData bill = null;
            bool success = false;
            AccountTransaction trans = null;
            try
            {
                trans = new AccountTransaction
                {
                    TransactionType = model.TransactionType,
                    MatterId = model.MatterId,
                    PostedDate = model.PostedDate,
                    CreditAmount = model.CreditAmount,
                    MethodType = model.MethodType,
                    TrustAccountId = model.TrustAccountId,
                    BankAccountId = model.BankAccountId,
                    PayTo = model.PayTo,
                    IsRetainerTrustAccount = model.IsRetainer,
                    CBPaymentsSettled = model.TrustPayrixDateFunded
                };
                bill = bhelper.SaveTransaction(trans, model.Notes);

                success = true;

                if (!string.IsNullOrEmpty(model.ReferenceNumber))
                {
                    if (model.TrustPayrixDateFunded.HasValue || model.IsCBStripePayment)
                    {
                        _requestManager.UpdatePayrixPaymentTransactionTracking(model.ReferenceNumber, bill.ID.ParseGuid(), false, true, false);
                    }
                }

                string tranInfo = GetTrustTransactionInfoString(trans, bill);
                _log.Messages += string.Format(" SaveTransaction success. Transaction Info: {0}\n", tranInfo);
            }
            catch (Exception ex)
            {
                string tranSuccess = bill != null && bill.ID.ParseGuid() != Guid.Empty ? "YES" : "NO";
                string tranInfo = GetTrustTransactionInfoString(trans, bill);
                _log.Messages += string.Format(" SaveTransaction Exception. Successful creation? {0}; Transaction Info: {1}; Message: {2}\n", tranSuccess, tranInfo, ex.Message);
                throw;
            }

            return success;
        }

        /// <summary>
        /// Records in the log a trust transaction that could not be created, without saving
        /// anything.
        /// </summary>
        private void LogErrorTrustTransaction(string errorMsg, string transactionType, Guid matterId, DateTime postedDate, string payTo = "", decimal creditAmount = 0, int? bankAccountId = null, bool isRetainer = false)
        {
            AccountTransaction trans = new AccountTransaction
            {
                TransactionType = transactionType,
                MatterId = matterId,
                PostedDate = postedDate,
                CreditAmount = creditAmount,
                BankAccountId = bankAccountId,
                PayTo = payTo,
                IsRetainerTrustAccount = isRetainer
            };
            string transInfo = GetTrustTransactionInfoString(trans, null);
            _log.Messages += string.Format(" ERROR: {0}. Transaction Info: {1}\n", errorMsg, transInfo);
        }

        /// <summary>
        /// Returns an empty string for a null transaction. The saved id appears only when the saved
        /// object has a non-empty id.
        /// </summary>
        private string GetTrustTransactionInfoString(AccountTransaction t, CBObjectData transactionObj)
        {
            if (t == null)
                return string.Empty;

            StringBuilder ret = new StringBuilder();

            string transId = string.Empty;
            if (transactionObj != null && transactionObj.ID.ParseGuid() != Guid.Empty)
                transId = transactionObj.ID;

            ret.AppendFormat("ID {0}, TransactionType {1}, MatterId {2}, PostedDate {3}, CreditAmount {4}",
                transId,
                t.TransactionType,
                t.MatterId,
                t.PostedDate.ToIsoString(),
                t.CreditAmount.ToString("C"));

            ret.AppendFormat(", TrustAccountId {0}, BankAccountId {1}, PayTo {2}, IsRetainerTrustAccount? {3}",
                t.TrustAccountId,
                t.BankAccountId,
                t.PayTo,
                t.IsRetainerTrustAccount ? "YES" : "NO");

            return ret.ToString();
        }

        /// <summary>
        /// Returns an empty string for a null payment. Fee fields are added only when the fee or
        /// its tax is non-zero.
        /// </summary>
        private string GetPaymentInfoString(PaymentCredit p, Guid savedPaymentId)
        {
            if (p == null)
                return string.Empty;

            StringBuilder ret = new StringBuilder();

            string paymentId = savedPaymentId == Guid.Empty ? string.Empty : savedPaymentId.ToString();

            ret.AppendFormat("ID {0}, DateReceived {1}, ClientId {2}, BillableObjectId {3}, Amount {4}",
                paymentId,
                p.DateReceived.ToIsoString(),
                p.ClientId,
                p.BillableObjectId,
                p.Amount.ToString("C"));

            string hasDists = CollectionIsNullOrEmpty(p.Distributions) ? "NO" : "YES";
            ret.AppendFormat(", Has Distributions? {0}", hasDists);

            ret.AppendFormat(", ReferenceNumber {0}, PaymentCreditType {1}, AccountId {2}, PaymentCreditTypeCategory {3}",
                p.ReferenceNumber,
                p.PaymentCreditType,
                p.AccountId,
                p.PaymentCreditTypeCategory.ToString());

            ret.AppendFormat(", TrustAccountId {0}, Notes {1}",
                p.TrustAccountId,
                p.Notes);

            if (p.ConvenienceFee != 0.0M || p.ConvenienceFeeTax != 0.0M)
            {
                ret.AppendFormat(", ConvenienceFee {0}, ConvenienceFeeAccountId {1}, ConvenienceFeeTax {2}, ConvenienceFeeTaxAccountId {3}",
                    p.ConvenienceFee.ToString("C"),
                    p.ConvenienceFeeAccountId,
                    p.ConvenienceFeeTax.ToString("C"),
                    p.ConvenienceFeeTaxAccountId);
            }

            return ret.ToString();
        }

        /// <summary>
        /// Fills the bill's fields by its object type. For type 30 the client field is the bill-to
        /// contact when PaymentClientType is 4, otherwise the bill-to company. A type 69 bill sets
        /// client, posted state and the consolidated flag, and BillableId stays empty. Any other
        /// type, or a request with no objects, leaves details unchanged.
        /// </summary>
        private void GetCurrentBillDetails(ref PaymentProcessingDetails details)
        {
            int objectType = _requestManager.GetObjectType(details.CurrentBillId);
            if (objectType == 30)
            {
                int fieldId = _requestManager.GetServerSettingInt("InvoiceBillableLookup", -1);
                int clientLookupType = _requestManager.GetServerSettingInt("PaymentClientType", -1);
                int fieldClient = -1;
                if (clientLookupType == 4)
                    fieldClient = _requestManager.GetServerSettingInt("Invoice_BillToContactField", -1);
                else
                    fieldClient = _requestManager.GetServerSettingInt("Invoice_BillToCompanyField", -1);

                ObjectListRequest listRequest = new ObjectListRequest()
                {
                    ObjectIds = new List<Guid>() { details.CurrentBillId },
                    ObjectType = 30,
                    Fields = new List<int>()
                    {
                        3053,
                        fieldId,
                        fieldClient,
                        3009,
                    }
                };
                ObjectListResult result = _requestManager.ObjectListRequest(listRequest);
                if (result != null && !CollectionIsNullOrEmpty(result.Objects))
                {
                    BasicObject bill = result.Objects[0];
                    details.CurrentBillBalance = bill.GetDataValue(3053)
                        .ParseDecimal();
                    details.CurrentBillName = bill.Name;
                    details.BillableId = bill.GetDataValue(fieldId)
                        .ParseGuid();
                    details.ClientId = bill.GetDataValue(fieldClient)
                        .ParseGuid();
                    details.CurrentBillIsPosted = bill.GetDataValue(3009).ParseBoolean();
                }
            }
            else if (objectType == 69) // CONSOLIDATED BILL
            {
                ObjectListRequest listRequest = new ObjectListRequest()
                {
                    ObjectIds = new List<Guid>() { details.CurrentBillId },
                    ObjectType = 69,


                    Fields = new List<int>()
                    {
                        6905,
                        6908,
                        6907,
                    }
                };
                ObjectListResult result = _requestManager.ObjectListRequest(listRequest);
                if (result != null && !CollectionIsNullOrEmpty(result.Objects))
                {
                    BasicObject consBill = result.Objects[0];
                    details.CurrentBillBalance = consBill.GetDataValue(6906).ParseDecimal();
                    details.CurrentBillName = consBill.Name;
                    details.ClientId = consBill.GetDataValue(6908).ParseGuid();
                    details.CurrentBillIsPosted = consBill.GetDataValue(6907).ParseBoolean();
                    details.CurrentBillIsConsolidated = true;
                }
            }
        }

        /// <summary>
        /// Applies at most the smaller of AR balance and payment to the billable's open invoices,
        /// in list order or newest first when PaymentProcessor_PayNewToOld is on. Unposted invoices
        /// are skipped when prebills are in use. With AR 300, a payment of 250 and balances 100,
        /// 120 and 80, it pays 100, 120 and 30. totalPaid may fall short of the cap when the
        /// invoices' balances add up to less.
        /// </summary>
        private List<PaymentCreditDistribution> GetBillsToPay(Guid billableId, decimal arBalance, decimal paymentAmount, out decimal totalPaid)
        {
            totalPaid = 0;

            List<PaymentCreditDistribution> billsToPay = new List<PaymentCreditDistribution>();

            if (arBalance > 0 && paymentAmount > 0)
            {
                decimal totalAmtToPay = Math.Min(arBalance, paymentAmount);
                bool payNewest = _requestManager.GetServerSettingBool("PaymentProcessor_PayNewToOld", false);
                bool usePreBills = _requestManager.GetServerSettingBool(Mesa.MesaSysSettingsKeys.UsePrebills, false);
                PaymentCredit newPayment = _requestManager.GetNewPayment(billableId, false);
                if (!CollectionIsNullOrEmpty(newPayment.Invoices))
                {
                    if (usePreBills)
                    {
                        newPayment.Invoices.RemoveAll(x => !x.IsPosted);
                    }
                    if (newPayment.Invoices.Count > 0)
                    {
                        if (payNewest)
                        {
                            newPayment.Invoices = newPayment.Invoices.OrderByDescending(i => i.IssueDate).ToList();
                        }

                        decimal tmpAmtToPay = 0;
                        for (int i = 0; i < newPayment.Invoices.Count; i++)
                        {
                            PaymentInvoice inv = newPayment.Invoices[i];

                            if (totalAmtToPay >= inv.AmountBalance)
                                tmpAmtToPay = inv.AmountBalance;
                            else
                                tmpAmtToPay = totalAmtToPay;

                            if (tmpAmtToPay > 0)
                            {
                                totalPaid = totalPaid + tmpAmtToPay;
                                totalAmtToPay = totalAmtToPay - tmpAmtToPay;
                                billsToPay.Add(new PaymentCreditDistribution() { InvoiceId = inv.Id, Amount = tmpAmtToPay });
                            }

                            if (totalAmtToPay < 0)
                                throw new Exception("Error calculating bills to pay.");
                            else if (totalAmtToPay == 0)
                                break;
                        }
                    }
                }
            }
            return billsToPay;
        }

        /// <summary>
        /// Replenishment required on the billable's default trust account for the invoice, or 0
        /// without one.
        /// </summary>
        public static decimal GetTrustReplenishment(ICBRestRequestManager requestManager, Guid billableId, Guid invoiceId)
        {
            OnlinePaymentProcessor processor = new OnlinePaymentProcessor(requestManager);
            InvoiceTrustModel trustAccount = processor.GetDefaultTrustAccount(billableId, invoiceId);
            if (trustAccount != null)
                return trustAccount.TrustReplenishmentRequired;
            return 0;
        }

        /// <summary>
        /// Uses the billable's TorlaroTrustAccountToUse setting when it parses and names an account
        /// in the list, otherwise the account marked default. It returns null when the list is
        /// empty or neither is found.
        /// </summary>
        public InvoiceTrustModel GetDefaultTrustAccount(Guid billableId, Guid invoiceId)
        {
            List<InvoiceTrustModel> trustAccounts = new List<InvoiceTrustModel>();
            trustAccounts = _requestManager.GetTrustAccountsWithCalculatedBal(billableId, invoiceId, true);
            if (!CollectionIsNullOrEmpty(trustAccounts))
            {
                int trustAccountId;
                InvoiceTrustModel acc = null;
                if (int.TryParse(_requestManager.GetObjectSetting(billableId,
                    "PaymentProcessor",
                    "TorlaroTrustAccountToUse"),
                    out trustAccountId))
                {
                    acc = trustAccounts.FirstOrDefault(x => x.TrustAccountId == trustAccountId);
                }
                if (acc == null)
                    acc = trustAccounts.FirstOrDefault(x => x.IsDefault);
                if (acc != null)
                    return acc;
            }
            return null;
        }

        /// <summary>
        /// Keeps only the non-null accounts that still need replenishing, so an empty list means
        /// nothing is due.
        /// </summary>
        private List<InvoiceTrustModel> TrustAccountsForReplenishment(Guid billableId, Guid invoiceId)
        {
            List<InvoiceTrustModel> trustAccounts = new List<InvoiceTrustModel>();
            trustAccounts = _requestManager.GetTrustAccountsWithCalculatedBal(billableId, invoiceId, false, true);
            List<InvoiceTrustModel> replAccounts = new List<InvoiceTrustModel>();
            if (!CollectionIsNullOrEmpty(trustAccounts))
            {
                foreach (var acc in trustAccounts)
                {
                    if (acc != null)
                    {
                        replAccounts.Add(acc);
                    }
                }
            }
            return replAccounts.Where(x => x.TrustReplenishmentRequired > 0).ToList();
        }

        /// <summary>
        /// Same filter as TrustAccountsForReplenishment, but with the last lookup flag false.
        /// </summary>
        private List<InvoiceTrustModel> RetainerAccountsForReplenishment(Guid billableId, Guid invoiceId)
        {
            List<InvoiceTrustModel> trustAccounts = new List<InvoiceTrustModel>();
            trustAccounts = _requestManager.GetTrustAccountsWithCalculatedBal(billableId, invoiceId, false, false);
            List<InvoiceTrustModel> replAccounts = new List<InvoiceTrustModel>();
            if (!CollectionIsNullOrEmpty(trustAccounts))
            {
                foreach (var acc in trustAccounts)
                {
                    if (acc != null)
                    {
                        replAccounts.Add(acc);
                    }
                }
            }
            return replAccounts.Where(x => x.TrustReplenishmentRequired > 0).ToList();
        }

        #region Convenience Fee calculations

        /// <summary>
        /// This method returns the convenience fee details to be applied to a payment.
        /// </summary>
        /// <param name="payment">The payment to consider when calculating the convenience fee to apply.</param>
        /// <returns>The convenience fee details to be applied to the payment.</returns>
        public async Task<ConvFeeDetails> GetConvFeeDetailsForPayment(PaymentToProcess payment)
        {
            PaymentProcessingDetails details = new PaymentProcessingDetails();
            ConvFeeDetails ret = new ConvFeeDetails();
            bool usePreBills = _requestManager.GetServerSettingBool(Mesa.MesaSysSettingsKeys.UsePrebills, false);

            if (payment == null)
                throw new ArgumentNullException("payment", "Invalid payment details specified.");
            if (payment.AmountInDollars <= 0)
                throw new ValidationException("Please enter a valid payment amount.");

            details.CurrentBillId = MesaUtilsBase.ParseGuid(payment.MainInvoiceId);

            GetCurrentBillDetails(ref details);

            if (usePreBills && !details.CurrentBillIsPosted)
                throw new ValidationException("Cannot apply payment to a pre bill");

            if (details.BillableId == Guid.Empty)
                payment.PayOnlyThisInvoice = true;

            details.TrustAccount = this.GetDefaultTrustAccount(details.BillableId, details.CurrentBillId);
            bool multipleAccounts = false;

            details.TrustAccountsForReplenishment = this.TrustAccountsForReplenishment(details.BillableId, details.CurrentBillId);
            details.RetainerAccountsForReplenishment = this.RetainerAccountsForReplenishment(details.BillableId, details.CurrentBillId);

            if (details.TrustAccountsForReplenishment.Count() + details.RetainerAccountsForReplenishment.Count() > 1)
                multipleAccounts = true;

            details.hasMultipleAccounts = multipleAccounts;

            if (details.TrustAccountsForReplenishment.Count() > 0)
            {
                details.TotalTrustReplenishmentRequired = details.TrustAccountsForReplenishment.Sum(x => x.TrustReplenishmentRequired);
            }
            if (details.RetainerAccountsForReplenishment.Count() > 0)
            {
                details.TotalRetainerReplenishmentRequired = details.RetainerAccountsForReplenishment.Sum(x => x.TrustReplenishmentRequired);
            }

            if (!multipleAccounts)
            {
                if (details.TotalTrustReplenishmentRequired > 0)
                {
                    details.TrustOrRetainerAccountOnBill = details.TrustAccountsForReplenishment.FirstOrDefault();
                }
                else if (details.TotalRetainerReplenishmentRequired > 0)
                {
                    details.TrustOrRetainerAccountOnBill = details.RetainerAccountsForReplenishment.FirstOrDefault();
                }
            }

            details.Settings = await GetSettings(_requestManager, false, details.CurrentBillId, false);
            details.OperatingChargeAmount = 0;
            details.TotalChargeAmount = payment.AmountInDollars;
            details.BillsToPay = new List<PaymentCreditDistribution>();

            if (payment.PayOnlyThisInvoice)
            {
                // A pay-only-this-invoice payment puts the whole amount on the operating side,
                // with no balance check.
                details.BillsToPay.Add(new PaymentCreditDistribution() { InvoiceId = details.CurrentBillId, Amount = payment.AmountInDollars });
                details.OperatingChargeAmount = payment.AmountInDollars;
            }
            else
            {
                decimal billableArBalance = _requestManager.GetBillableArBalance(details.BillableId);
                decimal outstandingBalance;
                if (billableArBalance > 0)
                {
                    outstandingBalance = billableArBalance + details.TotalTrustReplenishmentRequired + details.TotalRetainerReplenishmentRequired;
                }
                else
                {
                    outstandingBalance = details.TotalTrustReplenishmentRequired + details.TotalRetainerReplenishmentRequired;
                }

                decimal operatingPayment = 0;
                // As in ValidatePayment, only AR-covered money is operating and the rest becomes
                // the trust part.
                details.BillsToPay = GetBillsToPay(details.BillableId, billableArBalance, payment.AmountInDollars, out operatingPayment);
                details.OperatingChargeAmount = operatingPayment;
            }

            details.TrustChargeAmount = payment.AmountInDollars - details.OperatingChargeAmount;

            if (multipleAccounts)
            {
                if (details.Settings.AccountType == PaymentProcessorAccountType.Trust)
                {
                    details.AmountToOperating = details.TotalRetainerReplenishmentRequired;
                    details.AmountToDepositToTrust = details.TotalTrustReplenishmentRequired;
                }
                else if (details.Settings.AccountType == PaymentProcessorAccountType.Both)
                {
                    details.AmountToOperating = details.TrustChargeAmount > 0 ? details.TotalRetainerReplenishmentRequired : 0;
                    details.AmountToDepositToTrust = details.TrustChargeAmount > 0 ? details.TotalTrustReplenishmentRequired : 0;
                }
            }

            if (!multipleAccounts)
            {
                if (details.TrustOrRetainerAccountOnBill != null &&
                    details.TrustOrRetainerAccountOnBill.IsRetainer &&
                    details.Settings.AccountType == PaymentProcessorAccountType.Trust)
                {
                    details.AmountToOperating = details.TotalChargeAmount;
                }
                else if (details.TrustOrRetainerAccountOnBill != null &&
                    details.TrustOrRetainerAccountOnBill.IsRetainer &&
                    details.Settings.AccountType == PaymentProcessorAccountType.Both)
                {
                    details.AmountToOperating = details.TrustChargeAmount;
                }
                else
                {
                    if (details.Settings.AccountType == PaymentProcessorAccountType.Trust)
                    {
                        details.AmountToDepositToTrust = details.TotalChargeAmount;
                    }
                    else if (details.Settings.AccountType == PaymentProcessorAccountType.Both)
                    {
                        details.AmountToDepositToTrust = details.TrustChargeAmount;
                    }
                }
            }

            this.ConvFeeCalculations(payment, ref details);

            ret.TotalConvenienceFeeWithTax = details.TotalConvenienceFeeWithTax;
            ret.ConvenienceFee = details.ConvenienceFee;
            ret.ConvenienceFeeTax = details.ConvenienceFeeTax;
            ret.ApplyOption = MesaUtilsBase.GetEnumDescription(details.option);
            ret.ApplyACHConvenienceFee = details.ApplyACHConvenienceFee;
            ret.PermittedTender = details.PermittedTender;
            ret.ACHConvenienceFee = details.ACHConvenienceFee;
            ret.ApplyConvenienceFee = details.ApplyConvenienceFee;

            return ret;
        }

        /// <summary>
        /// Keeps the current public key under PreviousLawPayPublicKey, clears the stored keys and
        /// switches the processor to NoProcessor.
        /// </summary>
        public void DeauthorizeLawPay()
        {
            string lawPayPublicKey = _requestManager.GetServerSetting("LawPayPublicKey");
            if (!string.IsNullOrEmpty(lawPayPublicKey))
            {
                _requestManager.SetServerSetting("PreviousLawPayPublicKey", lawPayPublicKey);
            }
            _requestManager.SaveServerSettings<LawPayKeys>(new LawPayKeys());
            _requestManager.SetServerSetting("PaymentProcessor", PaymentProcessor.NoProcessor.ToString());
        }

        /// <summary>
        /// Switches to NoProcessor and saves empty Stripe settings with SaveKey set, so the stored
        /// key is replaced too.
        /// </summary>
        public void DeauthorizeStripe()
        {
            _requestManager.SetServerSetting("PaymentProcessor", PaymentProcessor.NoProcessor.ToString());
            StripeSettings settings = new StripeSettings() { SaveKey = true };
            _requestManager.SetStripeSettings(settings);
        }

        /// <summary>
        /// Settings are read from the billable, or the client when there is no billable. A card fee
        /// is rate times a base chosen by option, set only when the base exceeds the minimum
        /// amount. It is cut to cents by RoundDecimalDown, and its tax uses RoundDecimalUp. For
        /// example, 250 at 0.03 gives 7.50, and a tax rate of 0.04 gives 0.30 tax, leaving a 7.20
        /// fee. An ACH payment takes the flat ACH fee instead.
        /// </summary>
        private void ConvFeeCalculations(PaymentToProcess payment, ref PaymentProcessingDetails ret)
        {
            // Only Payrix and CBPayments can take ACH; for other processors the payment always
            // counts as a card payment.
            bool isAchPayment = (payment.PaymentType == PaymentProcessor.Payrix.ToString() 
                || payment.PaymentType == PaymentProcessor.CBPayments.ToString()) ? payment.SelectedPaymentMethod == Mesa.PermittedTender.eCheckACH.ToString() : false;
            Guid objectId = ret.BillableId != Guid.Empty ? ret.BillableId : ret.ClientId;
            ret.ApplyConvenienceFee = _requestManager.GetObjectThenSystemSetting(objectId,
                "PaymentProcessor",
                "ApplyConvenienceFee").ParseBoolean();

            // Taxability is read only for card payments, so an ACH fee is never taxed.
            if (!isAchPayment)
            {
                ret.IsConvenienceFeeTaxable = _requestManager.GetObjectThenSystemSetting(objectId,
                "PaymentProcessor",
                "IsCreditCardConvenienceFeeTaxable").ParseBoolean();
            }

            decimal convFeeRate = _requestManager.GetObjectThenSystemSetting(objectId,
                "PaymentProcessor",
                "ConvenienceFeeRate").ParseDecimal();
            decimal convFeeTaxRate = _requestManager.GetObjectThenSystemSetting(objectId,
                "PaymentProcessor",
                "ConvenienceFeeTaxRate").ParseDecimal();
            decimal minAmountToHaveConvFee = _requestManager.GetServerSetting("PaymentProcessor_MinAmountToHaveConvFeeApplied").ParseDecimal();
            int convFeeApplyOption = _requestManager.GetObjectThenSystemSetting(objectId,
                "PaymentProcessor",
                "ConvenienceFeeApplyOptions").ParseInteger();

            switch (convFeeApplyOption)
            {
                case 1:
                    ret.option = ConvFeeApplyOptions.OperatingAmtOnly;
                    break;
                case 2:
                    ret.option = ConvFeeApplyOptions.TrustAmtOnly;
                    break;
                default:
                    ret.option = ConvFeeApplyOptions.AllInvoiceAmt;
                    break;
            }

            if (ret.ApplyConvenienceFee)
            {
                ret.ConvenienceFeeAccountId = _requestManager.GetStoredAccountSetting(objectId, DefaultAccountSettings.ConvenienceFeeAccountId);

                // Determine if we are allowed to apply the convenience fee
                bool applyConvFee = false;
                // LawPay and Stripe card payments always qualify. Payrix and CBPayments qualify
                // only when card tender is permitted.
                if (!isAchPayment)
                {
                    if (ret.Settings.ActiveProcessor == PaymentProcessor.LawPay ||
                        ret.Settings.ActiveProcessor == PaymentProcessor.Stripe)
                    {
                        applyConvFee = true;
                    }
                    if (ret.Settings.ActiveProcessor == PaymentProcessor.Payrix || ret.Settings.ActiveProcessor == PaymentProcessor.CBPayments)
                    {
                        if (ret.Settings.GeneralSettings.PermittedTender == Mesa.PermittedTender.Both.ToString() ||
                        ret.Settings.GeneralSettings.PermittedTender == Mesa.PermittedTender.CreditCard.ToString())
                        {
                            applyConvFee = true;
                        }
                    }
                }

                if (applyConvFee)
                {
                    // Determine what amount to use to apply the convenience fee
                    if (ret.option == ConvFeeApplyOptions.AllInvoiceAmt &&
                        minAmountToHaveConvFee < payment.AmountInDollars)
                    {
                        ret.TotalConvenienceFeeWithTax = payment.AmountInDollars * convFeeRate;
                    }
                    if (ret.option == ConvFeeApplyOptions.OperatingAmtOnly &&
                          minAmountToHaveConvFee < ret.OperatingChargeAmount)
                    {
                        ret.TotalConvenienceFeeWithTax = ret.OperatingChargeAmount * convFeeRate;
                    }
                    if (ret.option == ConvFeeApplyOptions.TrustAmtOnly)
                    {
                        if (ret.hasMultipleAccounts)
                        {
                            if (minAmountToHaveConvFee < (ret.AmountToOperating + ret.AmountToDepositToTrust))
                            {
                                ret.TotalConvenienceFeeWithTax = (ret.AmountToOperating + ret.AmountToDepositToTrust) * convFeeRate;
                            }
                        }
                        else
                        {
                            if (ret.TrustAccount != null && ret.TrustAccount.IsRetainer &&
                                  minAmountToHaveConvFee < ret.AmountToOperating)
                            {
                                ret.TotalConvenienceFeeWithTax = ret.AmountToOperating * convFeeRate;
                            }
                            else if (minAmountToHaveConvFee < ret.AmountToDepositToTrust)
                            {
                                ret.TotalConvenienceFeeWithTax = ret.AmountToDepositToTrust * convFeeRate;
                            }
                        }
                    }
                    if (ret.TotalConvenienceFeeWithTax > 0)
                    {
                        ret.TotalConvenienceFeeWithTax = ret.TotalConvenienceFeeWithTax.RoundDecimalDown(2);
                    }

                    // Now determine if the convenience fee tax needs to be calculated and the total amount adjusted
                    if (ret.IsConvenienceFeeTaxable)
                    {
                        ret.ConvenienceFeeTaxAccountId = _requestManager.GetStoredAccountSetting(objectId, DefaultAccountSettings.ConvenienceFeeTaxAccountId);
                        ret.ConvenienceFeeTax = (ret.TotalConvenienceFeeWithTax * convFeeTaxRate).RoundDecimalUp(2);
                    }
                }

                // Now determine ACH Flat Rate convenience fee
                ret.PermittedTender = ret.Settings.GeneralSettings.PermittedTender;
                if (ret.Settings.ActiveProcessor == PaymentProcessor.Payrix || ret.Settings.ActiveProcessor == PaymentProcessor.CBPayments)
                {
                    if (ret.Settings.GeneralSettings.PermittedTender == Mesa.PermittedTender.eCheckACH.ToString() ||
                        ret.Settings.GeneralSettings.PermittedTender == Mesa.PermittedTender.Both.ToString())
                    {
                        ret.ApplyACHConvenienceFee = ret.Settings.GeneralSettings.ApplyACHFlatRateConvFee;
                        if (ret.ApplyACHConvenienceFee && CheckApplyAchConvFeeByOption(payment, ret, minAmountToHaveConvFee))
                        {
                            ret.ACHConvenienceFee = Math.Round(ret.Settings.GeneralSettings.ACHFlatRateConvFeeRate, 2, MidpointRounding.AwayFromZero);
                        }
                    }
                }

                // Now determine the flat rate convenience fee for ACH payments
                if (isAchPayment && CheckApplyAchConvFeeByOption(payment, ret, minAmountToHaveConvFee))
                {
                    if (ret.Settings.GeneralSettings.ApplyACHFlatRateConvFee)
                    {
                        ret.TotalConvenienceFeeWithTax = Math.Round(ret.Settings.GeneralSettings.ACHFlatRateConvFeeRate, 2, MidpointRounding.AwayFromZero);
                    }
                }

                // If total convenience fee w/ tax is zero, that means either the setting says not to apply it
                // or we did not find a reason to apply it.  In that case, make sure we do not apply it.
                // (This should never happen.)
                if (ret.TotalConvenienceFeeWithTax == 0.00M && ret.ACHConvenienceFee == 0.00M)
                {
                    ret.ApplyConvenienceFee = false;
                }
            }
        }

        /// <summary>
        /// Uses the same bases and minimum as the card fee. With one account and the trust-only
        /// option, it passes when either the retainer amount or the trust deposit exceeds the
        /// minimum.
        /// </summary>
        private static bool CheckApplyAchConvFeeByOption(PaymentToProcess payment, PaymentProcessingDetails ret, decimal minAmountToHaveConvFee)
        {
            bool isAppliedCovFee = false;

            switch (ret.option)
            {
                case ConvFeeApplyOptions.AllInvoiceAmt:
                    if (minAmountToHaveConvFee < payment.AmountInDollars)
                    {
                        isAppliedCovFee = true;
                    }
                    break;
                case ConvFeeApplyOptions.OperatingAmtOnly:
                    if (minAmountToHaveConvFee < ret.OperatingChargeAmount)
                    {
                        isAppliedCovFee = true;
                    }
                    break;
                case ConvFeeApplyOptions.TrustAmtOnly:
                    if (ret.hasMultipleAccounts)
                    {
                        if (minAmountToHaveConvFee < (ret.AmountToOperating + ret.AmountToDepositToTrust))
                        {
                            isAppliedCovFee = true;
                        }
                    }
                    else
                    {
                        if ((ret.TrustAccount != null && ret.TrustAccount.IsRetainer && minAmountToHaveConvFee < ret.AmountToOperating) ||
                            minAmountToHaveConvFee < ret.AmountToDepositToTrust)
                        {
                            isAppliedCovFee = true;
                        }
                    }
                    break;
            }

            return isAppliedCovFee;
        }
        #endregion // Convenience Fee calculations

        #region Logging internal methods

        private void SaveLog()
        {
            try
            {
                if (_log != null)
                {
                    // The timestamp is set only once, on the first save that finds it unset.
                    if (_log.timestamp == null)
                        _log.timestamp = DateTime.UtcNow;
                    _requestManager.SaveEntity(_log);
                }
            }
            catch (Exception ex)
            {
                // ignore any exceptions here as we don't want to raise an exception during exception processing
            }
        }

        #endregion
    }
}
