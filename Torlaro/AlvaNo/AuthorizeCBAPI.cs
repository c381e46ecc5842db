/*
 * Requests an organization ID from a remote API by posting a hashed shared secret together with a
 * console URL, and accepts the reply only after checking it. `AuthorizeCBAPI` keeps the base URL
 * passed to its constructor and computes the hash once, then caches it. `GetAuthKey` posts to
 * `{base}/api/json/userauth/getorgid` and deserializes the JSON reply into
 * `CBAPIResponseSSOGetOrganizationID`. It returns the ID only when `error_code` is 200 and the
 * echoed secret equals the cached hash; otherwise it returns an empty string and sets `errorMsg`.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using MesaUtilities;
using RestSharp;
using Newtonsoft.Json;

namespace AlvaNo
{
    public class AuthorizeCBAPI
    {
        // Authentication
        public const string AUTHORIZE_CB_SECRET = "YOUR_SHARED_SECRET";
        private string _encryptedSecret;

        // API
        private string _baseUrl;

        public string EncryptedAuthorizeCBSecret
        {
            get
            {
                // The hash is computed on the first read and reused afterwards, so every request
                // and the reply check compare against the same value.
                if (string.IsNullOrEmpty(_encryptedSecret))
                    _encryptedSecret = MesaUtilsBase.EncryptSHA1(AUTHORIZE_CB_SECRET);

                return _encryptedSecret;
            }
        }

        public AuthorizeCBAPI(string baseUrl)
        {
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// Calls single sign on API on CB server for authentication via web API for going to Torlaro instance
        /// </summary>
        /// <param name="cbSiteUrl">url of console site</param>
        /// <param name="errorMsg">error message if failed</param>
        /// <returns></returns>
        public string GetAuthKey(string cbSiteUrl, out string errorMsg)
        {
            errorMsg = string.Empty;

            string baseUrl = $"{_baseUrl}/api";

            // Request
            RestClientTls12 client = new RestClientTls12(baseUrl);
            RestRequest request = new RestRequest("json/userauth/getorgid", Method.POST);
            request.AddHeader("Content-Type", "application/json");
            // Serialized as JSON with the property names used as keys, giving `{"secret": <hash>,
            // "console_url": <cbSiteUrl>}`.
            request.AddJsonBody(new { secret = EncryptedAuthorizeCBSecret, console_url = cbSiteUrl });

            try
            {
                // Response
                IRestResponse response = client.Execute(request);

                // A 200 HTTP status only means the call went through; the body's own error code is
                // checked next.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    CBAPIResponseSSOGetOrganizationID responseObj = JsonConvert.DeserializeObject<CBAPIResponseSSOGetOrganizationID>(response.Content);
                    // A null result, for example from an empty body, skips this branch and ends in
                    // the generic failure below.
                    if (responseObj != null && responseObj.ErrorCode != 200) // 200 denotes success
                    {
                        errorMsg = "Failed to get the authorization key.";
                        if (!string.IsNullOrEmpty(responseObj.ErrorText))
                            errorMsg = responseObj.ErrorText;
                    }
                    else if (responseObj != null && !string.IsNullOrEmpty(responseObj.Secret) && !string.IsNullOrEmpty(responseObj.OrganizationID) && responseObj.Secret.Equals(EncryptedAuthorizeCBSecret))
                    {
                        // Reached only when `ErrorCode` is 200, both fields are non-empty, and the
                        // server echoed back exactly the hash that was sent.
                        return responseObj.OrganizationID;
                    }
                    else
                    {
                        errorMsg = "Failed to get the authorization key.";
                    }
                }
                else
                {
                    errorMsg = $"Invalid request. Status code: {response.StatusCode}.";
                    if (!string.IsNullOrEmpty(response.ErrorMessage))
                        errorMsg = $"{errorMsg} {response.ErrorMessage}";
                }
            }
            catch (Exception ex)
            {
                // Catches request and deserialization failures, such as malformed JSON; they are
                // logged and their message is passed back to the caller.
                Mesa.CustomExceptionHandler.HandleException(ex);
                errorMsg = ex.Message;
            }

            // An empty string means failure, and `errorMsg` then holds the reason.
            return string.Empty;
        }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseSSOGetOrganizationID
    {
        /// <summary>
        /// Newtonsoft.Json honours these `DataMember` names, so the JSON keys map onto the
        /// properties.
        /// </summary>
        [DataMember(Name = "error_code")]
        public int ErrorCode { get; set; }

        [DataMember(Name = "error_message")]
        public string ErrorText { get; set; }

        [DataMember(Name = "secret")]
        public string Secret { get; set; }

        [DataMember(Name = "orgid")]
        public string OrganizationID { get; set; }
    }
}
