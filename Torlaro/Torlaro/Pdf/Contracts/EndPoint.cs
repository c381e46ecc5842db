/*
 * Fixed numeric codes naming each operation a PDF request can ask for.
 */
namespace Torlaro.Pdf.Contracts
{
    #region EndPoint Enumeration
    public enum EndPoint
    {
        CreateFromHtml = 0,
        CreateFromEncodedHtmlFile = 1,
        CreateFromModel = 2,
        Merge = 3,
        Shutdown = 4,
        NotFound = 5,
        Zip = 6
    }
    #endregion

}
