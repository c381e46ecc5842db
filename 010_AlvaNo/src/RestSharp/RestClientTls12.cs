using System.Net;

namespace RestSharp
{
    public class RestClientTls12 : RestClient
    {
        #region Constructors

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

        #endregion

        #region Methods

        private void SetSecurityLevel()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.SecurityProtocol &= ~SecurityProtocolType.Ssl3;
        }

        #endregion
    }
}
