/*
 * Base page settings for the HTML, model and merge options, plus a subdomain derived from
 * NotificationUrl.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Torlaro.Pdf.Contracts
{
    public class PdfRenderOptions
    {
        /// <summary>
        /// Cache for GetSubDomain, filled by the derived CustomerDomain properties.
        /// </summary>
        protected string SubDomain;

        public string MediaType { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public PageSize PageSize { get; set; }

        public int HtmlBrowserWidth { get; set; }

        public Margins<float> Margin { get; set; }

        public string BaseUrl { get; set; }

        public string NotificationUrl { get; set; }

        protected string GetSubDomain()
        {
            var uri = new Uri(NotificationUrl);
            if (uri.HostNameType != UriHostNameType.Dns)
                return string.Empty;

            var val = uri.Host;
            var parts = val.Split('.');

            if(parts.Length <= 2)
                return string.Empty;

            int index = parts[0] == "www" ? 1 : 0;
            string part = parts[index];

            if(part.Length < 3)
            {
                part += "-pdfs";
            }

            return part;
        }
    }
}
