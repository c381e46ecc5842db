/*
 * Extends RestClient so that each constructor changes the process-wide ServicePointManager
 * protocol setting. That change affects every connection in the application, not only this
 * client's. Protocol bits that were already set stay set.
 */
using System;
using System.Net;


namespace RestSharp
{
    public class RestClientTls12 : RestClient
    {
        public RestClientTls12()
        {
            SetSecurityLevel();
        }
        
        public RestClientTls12(string baseUrl) : base(baseUrl)
        {
            SetSecurityLevel();
        }

        public RestClientTls12(System.Uri baseUrl) : base(baseUrl)
        {
            SetSecurityLevel();
        }

        public void SetBaseUrl(string baseUrl)
        {
            // new Uri(string) throws UriFormatException for a relative or malformed string.
            BaseUrl = new Uri(baseUrl);
        }

        private void SetSecurityLevel()
        {
            // 1. Support TLS 1.1 and TLS 1.2.
            // 2. Disable SSL3 protocol. POODLE vulnerability.
            // Ref: http://msdn.microsoft.com/en-us/library/system.net.securityprotocoltype%28v=vs.110%29.aspx
            // ReSharper disable BitwiseOperatorOnEnumWithoutFlags
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // This runs after the OR, so Ssl3 ends up cleared even if it was already enabled.
            ServicePointManager.SecurityProtocol &= ~SecurityProtocolType.Ssl3;
            // ReSharper restore BitwiseOperatorOnEnumWithoutFlags
        }
    }
}
