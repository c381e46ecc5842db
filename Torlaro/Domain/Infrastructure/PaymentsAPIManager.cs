using System;
using System.Net;
using Domain.Infrastructure.Interfaces;
using MesaUtilities;
using Models;
using Newtonsoft.Json;
using RestSharp;

namespace Domain.Infrastructure
{

    /// <summary>
    /// Thin client over the internal payments service. Each public call builds a request, sends it,
    /// and throws PaymentsApiCallException when the status is not the expected one. Otherwise it
    /// deserializes the JSON body into the matching model.
    /// </summary>
    public class PaymentsAPIManager : IPaymentsAPIManager
    {
        #region Private Variables

        protected ICBRestRequestManager _requestManager;
        private RestClientTls12 _client;
        #endregion

        #region Constructor

        public PaymentsAPIManager(ICBRestRequestManager requestManager)
        {
            _requestManager = requestManager;
            // Every instance gets its own client. Tests replace it through SetRestClientTls12.
            _client = new RestClientTls12();
        }

        // For mocking purposes
        protected void SetRestClientTls12(RestClientTls12 client)
        {
            _client = client;
        }

        #endregion

        #region Stripe APIs

        /// <summary>
        /// Calls payments API to create an express stripe account.
        /// </summary>
        /// <param name="isOperatingAccount">Determines whether to create operating or trust account</param>
        /// <returns>A payments account identifier from Stripe</returns>
        /// <exception cref="PaymentsApiCallException"> when a response with an error is returned from the payments API</exception>
        public string CreateStripeConnectedAccount(bool isOperatingAccount = true)
        {
            //Payments API create account request. Should follow the same structure.
            var accountRequest = new CreateStripeAccountRequest
            {
                IsOperatingAccount = isOperatingAccount
            };

            // An operating account carries the firm's contact and profile details from server
            // settings. A trust account carries only the id of the already-created operating
            // account, so the operating account has to exist first.
            if (isOperatingAccount)
            {
                var email = _requestManager.GetServerSetting("Firm_Email");
                var country = _requestManager.GetServerSetting("Firm_Country");

                // add body values for operating account
                accountRequest.Email = email;
                accountRequest.Country = country;

                accountRequest.BusinessProfile = new BusinessProfile
                {
                    Name = _requestManager.GetServerSetting("Firm_Name"),
                    Url = _requestManager.GetServerSetting("Firm_Website")
                };
            }
            else
            {
                // get the operating account stripe connected account id from the server settings and add it to the request
                var operatingAccountId = _requestManager.GetServerSetting("Stripe_ConnectedOperatingAccount");
                // This is taken from server settings as is. An empty setting is not rejected here
                // and is sent as it stands.
                accountRequest.OperatingAccountId = operatingAccountId;
            }

            var request = InitializeRestRequest(Method.POST, "stripe/create-account");
            request.AddJsonBody(accountRequest);
            var response = MakePaymentsAPIRequest(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PaymentsApiCallException($"Could not create a Stripe connected account. Error code: {response.StatusCode}, message: {GetPaymentsAPIErrorMsg(response)}");
            }

            var accountCreateResult = JsonConvert.DeserializeObject<StripeAccountResponse>(response.Content);
            // A 200 response without an id is still treated as a failure, so callers never get an
            // empty account id.
            if (accountCreateResult == null || string.IsNullOrEmpty(accountCreateResult.Id))
            {
                throw new PaymentsApiCallException("Could not create a Stripe connected account");
            }

            return accountCreateResult.Id;
        }

        /// <summary>
        /// Calls the payments API to get the stripe account details
        /// </summary>
        /// <param name="accountId">stripe account id. Currently can only be retrieved for an operating account</param>
        /// <returns>A stripe accout as returred by the payments API</returns>
        /// <exception cref="PaymentsApiCallException">Thrown if the response is not 200 OK</exception>
        /// <exception cref="ArgumentNullException">Thrown if the accountId parameter is null or empty</exception>
        public StripeAccountResponse GetStripeConnectedAccount(string accountId)
        {
            // Whitespace-only ids are rejected here, unlike the other getters, which reject only
            // null or empty.
            if (string.IsNullOrWhiteSpace(accountId))
            {
                throw new ArgumentNullException(nameof(accountId), "The account must not be empty");
            }

            var request = InitializeRestRequest(Method.GET, $"stripe/account/{accountId}");
            var response = MakePaymentsAPIRequest(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PaymentsApiCallException($"Could not get a Stripe connected account. Error code: {response.StatusCode}, message: {GetPaymentsAPIErrorMsg(response)}");
            }

            // This can return null if the body is empty, because no check follows the
            // deserialization.
            return JsonConvert.DeserializeObject<StripeAccountResponse>(response.Content);
        }

        /// <summary>
        /// Calls payments API to create a payment intent for specified amount.
        /// </summary>
        /// <param name="paymentIntentRequest">The payment intent request object containing amount, currency and payment method types to be included in the payment intent</param>
        /// <returns>A Stripe payment intent object with the created payment intent's details. </returns>
        /// <exception cref="ArgumentNullException">Thrown when the request parameter is null </exception>
        /// <exception cref="PaymentsApiCallException">Thrown when the payments API response is not 200 OK</exception>
        public CBStripePaymentIntent CreatePaymentIntent(CreatePaymentIntentRequest paymentIntentRequest)
        {
            if (paymentIntentRequest == null)
            {
                throw new ArgumentNullException(nameof(paymentIntentRequest), "The payment intent request must not be empty");
            }

            var request = InitializeRestRequest(Method.POST, "stripe/payment-intent");
            request.AddJsonBody(paymentIntentRequest);
            var response = MakePaymentsAPIRequest(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PaymentsApiCallException($"Could not create a Stripe payment intent. Error code: {response.StatusCode}, message: {GetPaymentsAPIErrorMsg(response)}");
            }

            return JsonConvert.DeserializeObject<CBStripePaymentIntent>(response.Content);

        }

        /// <summary>
        /// Gets the payments intent from the payments API
        /// </summary>
        /// <param name="paymentIntentId">Payment intent id</param>
        /// <param name="accountId">Stripe account id</param>
        /// <returns>A stripe payment id retrieved from payments api</returns>
        /// <exception cref="ArgumentNullException">Thrown when the payment intent id is null or empty</exception>
        /// <exception cref="PaymentsApiCallException">thrown when the result payments api call returns not 200 OK</exception>
        public CBStripePaymentIntent GetPaymentIntent(string paymentIntentId, string accountId)
        {
            if (string.IsNullOrEmpty(paymentIntentId))
            {
                throw new ArgumentNullException(nameof(paymentIntentId), "The payment intent id must not be empty");
            }

            // The account id goes on as a query parameter only when it is non-blank. Without it
            // the service looks up the intent without an account scope.
            var request = InitializeRestRequest(Method.GET, $"stripe/payment-intent/{paymentIntentId}");
            if (!string.IsNullOrWhiteSpace(accountId))
            {
                // The request is rebuilt instead of adding a parameter, so the id values go into
                // the URL without escaping.
                request = InitializeRestRequest(Method.GET, $"stripe/payment-intent/{paymentIntentId}?accountId={accountId}");
            }
            var response = MakePaymentsAPIRequest(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PaymentsApiCallException($"Could not get a Stripe payment intent. Error code: {response.StatusCode}, message: {GetPaymentsAPIErrorMsg(response)}");
            }

            return JsonConvert.DeserializeObject<CBStripePaymentIntent>(response.Content);
        }

        /// <summary>
        /// Gets the setup intent from the payments API
        /// </summary>
        /// <param name="setupIntentId">Setup intent id</param>
        /// <returns>A stripe payment id retrieved from payments api</returns>
        /// <exception cref="ArgumentNullException">Thrown when the setup intent id is null or empty</exception>
        /// <exception cref="PaymentsApiCallException">thrown when the result payments api call returns not 200 OK</exception>
        public CBStripeSetupIntent GetSetupIntent(string setupIntentId)
        {
            if (string.IsNullOrEmpty(setupIntentId))
            {
                throw new ArgumentNullException(nameof(setupIntentId), "The setup intent id must not be empty");
            }

            var request = InitializeRestRequest(Method.GET, $"stripe/setup-intent/{setupIntentId}");
            var response = MakePaymentsAPIRequest(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                // This message text is shared with GetPaymentIntent even though this call fetches
                // a setup intent.
                throw new PaymentsApiCallException($"Could not get a Stripe payment intent. Error code: {response.StatusCode}, message: {GetPaymentsAPIErrorMsg(response)}");
            }

            return JsonConvert.DeserializeObject<CBStripeSetupIntent>(response.Content);
        }

        /// <summary>
        /// Calls payments API to create a payment method in Stripe given a payment method type.
        /// Works for ACH for now.
        /// </summary>
        /// <param name="paymentMethodRequest">Contains method type and customer id to create the payment method for.</param>
        /// <returns>Details of the created payment method. </returns>
        /// <exception cref="PaymentsApiCallException"> when a response is not 200 OK.</exception>
        public CBStripePaymentMethod CreatePaymentMethod(CreatePaymentMethodRequest paymentMethodRequest)
        {
            if (paymentMethodRequest == null)
            {
                throw new ArgumentNullException(nameof(paymentMethodRequest), "The payment method request must not be empty");
            }

            var request = InitializeRestRequest(Method.POST, "stripe/payment-method");
            request.AddJsonBody(paymentMethodRequest);
            var response = MakePaymentsAPIRequest(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PaymentsApiCallException(
                    $"Could not create a Stripe payment method. Error code: {response.StatusCode}, message: {GetPaymentsAPIErrorMsg(response)}");
            }

            return JsonConvert.DeserializeObject<CBStripePaymentMethod>(response.Content);
        }

        /// <summary>
        /// Gets a stripe payment method from the payments API. 
        /// </summary>
        /// <param name="paymentMethodId">payment method id to get</param>
        /// <param name="accountId">stripe connected account id. Leave blank to get from the tenant account.</param>
        /// <returns>Stripe Payment method object from Payments</returns>
        /// <exception cref="ArgumentNullException">Thrown when the payment method id is null or empty</exception>
        /// <exception cref="PaymentsApiCallException">Thrown when an api call result is not OK</exception>
        public CBStripePaymentMethod GetPaymentMethod(string paymentMethodId, string accountId = "")
        {
            if (string.IsNullOrEmpty(paymentMethodId))
            {
                throw new ArgumentNullException(nameof(paymentMethodId), "The payment method id must not be empty");
            }

            var request = InitializeRestRequest(Method.GET, $"stripe/payment-method/{paymentMethodId}");
            // The same account-scoping rule as GetPaymentIntent applies. A blank id means the
            // tenant account.
            if (!string.IsNullOrWhiteSpace(accountId))
            {
                request = InitializeRestRequest(Method.GET, $"stripe/payment-method/{paymentMethodId}?accountId={accountId}");
            }
            var response = MakePaymentsAPIRequest(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PaymentsApiCallException($"Could not get a Stripe payment method. Error code: {response.StatusCode}, message: {GetPaymentsAPIErrorMsg(response)}");
            }

            return JsonConvert.DeserializeObject<CBStripePaymentMethod>(response.Content);
        }

        /// <summary>
        /// Get a stripe charge from the payments API
        /// </summary>
        /// <param name="chargeId">the stripe charge id to get</param>
        /// <param name="accountId">the stripe connected account id of the payment/charge. Leave out for tenant charges</param>
        /// <returns>The stripe charge</returns>
        /// <exception cref="ArgumentNullException">thrown when the stripe charge id is null or empty</exception>
        /// <exception cref="PaymentsApiCallException">thrown when the payments api result is not ok</exception>
        public CBStripeCharge GetCharge(string chargeId, string accountId = "")
        {
            if (string.IsNullOrEmpty(chargeId))
            {
                throw new ArgumentNullException(nameof(chargeId), "The charge id must not be empty");
            }

            // The account id is a path segment, so the default "" gives
            // "stripe/charge//{chargeId}". The service tells tenant charges apart by that empty
            // segment.
            var request = InitializeRestRequest(Method.GET, $"stripe/charge/{accountId}/{chargeId}");
            var response = MakePaymentsAPIRequest(request);
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PaymentsApiCallException(string.Format("Could not get a Stripe charge. Error code: {0}, message: {1}", response.StatusCode, GetPaymentsAPIErrorMsg(response)));
            }

            return JsonConvert.DeserializeObject<CBStripeCharge>(response.Content);
        }

        public CBStripeTransfer CreateTransfer(CreateTransferRequest transferRequest)
        {
            if (transferRequest == null)
            {
                throw new ArgumentNullException(nameof(transferRequest), "The transfer request must not be empty");
            }

            var request = InitializeRestRequest(Method.POST, "stripe/transfer");
            request.AddJsonBody(transferRequest);
            var response = MakePaymentsAPIRequest(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PaymentsApiCallException($"Could not create a Stripe transfer. Error code: {response.StatusCode}, message: {GetPaymentsAPIErrorMsg(response)}");
            }

            return JsonConvert.DeserializeObject<CBStripeTransfer>(response.Content);
        }

        public CBStripeCustomer CreateCustomer(CreateUpdateStripeCustomerRequest customerRequest)
        {
            if (customerRequest == null)
            {
                throw new ArgumentNullException(nameof(customerRequest), "The customer request must not be empty");
            }

            var request = InitializeRestRequest(Method.POST, "stripe/customer");
            request.AddJsonBody(customerRequest);
            var response = MakePaymentsAPIRequest(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PaymentsApiCallException($"Could not create a Stripe customer. Error code: {response.StatusCode}, message: {GetPaymentsAPIErrorMsg(response)}");
            }

            return JsonConvert.DeserializeObject<CBStripeCustomer>(response.Content);
        }

        public CBStripeCustomer UpdateCustomer(CreateUpdateStripeCustomerRequest customerRequest)
        {
            if (customerRequest == null)
            {
                throw new ArgumentNullException(nameof(customerRequest), "The customer request must not be empty");
            }

            var request = InitializeRestRequest(Method.PATCH, "stripe/customer");
            request.AddJsonBody(customerRequest);
            var response = MakePaymentsAPIRequest(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PaymentsApiCallException($"Could not update a Stripe customer. Error code: {response.StatusCode}, message: {GetPaymentsAPIErrorMsg(response)}");
            }

            return JsonConvert.DeserializeObject<CBStripeCustomer>(response.Content);
        }

        #endregion

        #region Brinolix Tenant APIs

        /// <summary>
        /// Calls the Payments API to register the tenant on Payments.
        /// </summary>
        /// <param name="firmName">The firm name of the tenant</param>
        /// <param name="webBaseUrl">The top level url of a Brinolix instance.</param>
        /// <returns>The created tenant object returned from Payments API call</returns>
        /// <exception cref="ArgumentNullException">thrown when an empty string is given for either/all function parameters</exception>
        /// <exception cref="PaymentsApiCallException">thrown when a call to the Payments API returns an error. Includes the error contents</exception>
        public CBTenant RegisterTenant(string firmName, string webBaseUrl)
        {
            if (string.IsNullOrWhiteSpace(firmName))
            {
                throw new ArgumentNullException(nameof(firmName), "Firm Name must not be empty.");
            }
            if (string.IsNullOrWhiteSpace(webBaseUrl))
            {
                throw new ArgumentNullException(nameof(webBaseUrl), "WebBaseUrl must not be empty.");
            }

            var request = InitializeRestRequest(Method.POST, "tenant");
            var createTenantRequest = new CreateTenantRequest
            {
                Name = firmName,
                Origin = webBaseUrl
            };
            request.AddJsonBody(createTenantRequest);
            var response = MakePaymentsAPIRequest(request);

            // Registration accepts both 201 Created and 200 OK. Every other call here accepts only
            // 200.
            if (response.StatusCode != HttpStatusCode.Created && response.StatusCode != HttpStatusCode.OK)
            {
                throw new PaymentsApiCallException($"Could not register a tenant. Error code: {response.StatusCode}, message: {GetPaymentsAPIErrorMsg(response)}");
            }

            return JsonConvert.DeserializeObject<CBTenant>(response.Content);
        }

        /// <summary>
        /// Calls the Payments API to active a tenant on Payments.
        /// </summary>
        /// <returns>The activated tenant</returns>
        /// <remarks>If no tenant id is saved on current enviroment, a payments API exception is thrown</remarks>
        /// <exception cref="PaymentsApiCallException">thrown when a call to the Payments API returns an error. Includes the error contents</exception>
        public CBTenant ActivateTenant()
        {
            //get the tenant id from the payments settings
            var tenantId = _requestManager.GetServerSetting("CBPaymentsId");
            // The tenant id comes from the "CBPaymentsId" server setting saved at registration. An
            // empty value fails before any network call, with the same exception type as an API
            // failure.
            if (string.IsNullOrEmpty(tenantId))
            {
                throw new PaymentsApiCallException("Payments ID must not be empty");
            }

            // make the payments call
            var request = InitializeRestRequest(Method.PUT, $"tenant/{tenantId}/activate");
            var response = MakePaymentsAPIRequest(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PaymentsApiCallException($"Could not get active tenant. Error code: {response.StatusCode}, message: {GetPaymentsAPIErrorMsg(response)}");
            }

            // extract the tenant from the content
            return JsonConvert.DeserializeObject<CBTenant>(response.Content);
        }

        /// <summary>
        /// Calls the Payments API to create an instance account for a Brinolix tenant
        /// </summary>
        /// <param name="account">The instance database name as the account identifier</param>
        /// <param name="isOperatingAccount">True when the account to be created is an operation one. False when a trust account</param>
        /// <param name="provider">Name of the payment provider service (e.g. Stripe)</param>
        /// <returns>The created Brinolix account</returns>
        /// <exception cref="ArgumentNullException">thrown when an empty string is given for the account parameter</exception>
        /// <exception cref="PaymentsApiCallException">thrown when the Payments Id is empty or a call to the Payments API returns an error. Includes the error contents</exception>
        public CBAccount CreateAccountForTenant(string account, bool isOperatingAccount, string provider)
        {
            // The setting is read before the argument checks, but it is validated only after the
            // account check. A blank account therefore reports ArgumentNullException even when the
            // tenant id is also missing.
            var tenantId = _requestManager.GetServerSetting("CBPaymentsId");
            if (string.IsNullOrWhiteSpace(account))
            {
                throw new ArgumentNullException(nameof(account), "Account assigned to the tenant must not be empty.");
            }
            if (string.IsNullOrWhiteSpace(tenantId))
            {
                throw new PaymentsApiCallException("Payments ID must not be empty");
            }

            // make the payments call
            var createAccountRequest = new CreateCBAccountRequest
            {
                Number = account,
                AccountType = isOperatingAccount ? "OPERATING" : "TRUST",
                PaymentProvider = provider,
                TenantId = long.Parse(tenantId)
            };

            var request = InitializeRestRequest(Method.POST, "account");
            request.AddJsonBody(createAccountRequest);
            var response = MakePaymentsAPIRequest(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PaymentsApiCallException(
                    // ReSharper disable once ExceptionNotDocumented
                    $"Could not create account for tenant. Error code: {response.StatusCode}, message: {GetPaymentsAPIErrorMsg(response)}"
                    );
            }

            // extract the account from the content.
            // ReSharper disable once ExceptionNotDocumented
            return JsonConvert.DeserializeObject<CBAccount>(response.Content);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// All calls send a JSON content type by default. Authentication is not added here.
        /// </summary>
        private RestRequest InitializeRestRequest(Method methodType, string resource, bool isJson = true)
        {
            //the API key is added in the request pipeline
            var request = new RestRequest(resource, methodType);

            if (isJson)
            {
                request.AddHeader("Content-Type","application/json");
            }

            return request;
        }
        private IRestResponse MakePaymentsAPIRequest(RestRequest request)
        {
            // A null client can only come from SetRestClientTls12(null). The constructor always
            // sets one.
            if (_client == null)
            {
                throw new UnauthorizedAccessException("Authentication failed, no response from client");
            }
            // The base URL is re-read from app settings on every call, so a settings change takes
            // effect on the next request without rebuilding the manager.
            var baseUrl = MesaUtilsBase.GetSafeAppSetting("PaymentsApiUrl");
            _client.SetBaseUrl(baseUrl);
            // Transport failures do not throw here. They come back as a response with status 0 and
            // an ErrorMessage, which the callers' status checks turn into
            // PaymentsApiCallException.
            return _client.Execute(request);
        }

        private static string GetPaymentsAPIErrorMsg(IRestResponse response)
        {
            var message = response.ErrorMessage;
            // A transport-level error message takes priority. Only when it is blank is the body
            // parsed as the service's error object.
            if (string.IsNullOrWhiteSpace(message))
            {
                try
                {
                    // An unparsable body or a null deserialize result is swallowed, so the message
                    // may be null. The interpolated exception text then just shows it blank.
                    message = JsonConvert.DeserializeObject<CBPaymentsAPIErrorReponse>(response.Content).Detail;
                }
                catch (Exception)
                {
                    //do nothing
                }
            }
            return message;
        }
        #endregion
    }
}
