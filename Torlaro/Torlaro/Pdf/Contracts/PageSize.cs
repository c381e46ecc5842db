/*
 * Page sizes, written to JSON by name rather than number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Torlaro.Pdf.Contracts
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PageSize
    {
        Letter
    }
}
