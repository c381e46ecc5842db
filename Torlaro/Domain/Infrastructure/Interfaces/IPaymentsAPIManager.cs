/*
 * Declares Stripe payment calls for connected accounts, charges, payment intents, payment methods,
 * transfers, setup intents and customers, alongside tenant registration and activation and account
 * creation.
 */
using MesaUtilities;

namespace Domain.Infrastructure.Interfaces
{
    public interface IPaymentsAPIManager
    {
        /// <summary>
        /// isOperatingAccount defaults to true here, whereas CreateAccountForTenant requires it.
        /// </summary>
        string CreateStripeConnectedAccount(bool isOperatingAccount = true);

        StripeAccountResponse GetStripeConnectedAccount(string accountId);

        /// <summary>
        /// accountId is optional here and defaults to an empty string, while GetPaymentIntent and
        /// GetPaymentMethod require it.
        /// </summary>
        CBStripeCharge GetCharge(string chargeId, string accountId = "");

        CBStripePaymentIntent GetPaymentIntent(string paymentIntentId, string accountId);

        CBStripePaymentMethod CreatePaymentMethod(CreatePaymentMethodRequest paymentMethodRequest);

        CBStripePaymentMethod GetPaymentMethod(string paymentMethodId, string accountId);

        CBStripeTransfer CreateTransfer(CreateTransferRequest transferRequest);

        CBStripeSetupIntent GetSetupIntent(string setupIntentId);

        CBStripeCustomer CreateCustomer(CreateUpdateStripeCustomerRequest customerRequest);

        CBTenant RegisterTenant(string firmName, string webBaseUrl);

        /// <summary>
        /// Takes no arguments, unlike RegisterTenant, which is given a firm name and a web base
        /// URL.
        /// </summary>
        CBTenant ActivateTenant();

        CBAccount CreateAccountForTenant(string account, bool isOperatingAccount, string provider);

        CBStripeCustomer UpdateCustomer(CreateUpdateStripeCustomerRequest customerRequest);
    }
}
