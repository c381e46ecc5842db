/*
 * Two enums name the request and response parameter slots for one operation.
 */
using Torlaro.RequestResponseParameters;
using Mesa;
using System.Xml.Serialization;

namespace Torlaro.RequestResponseParameters
{
    public enum RequestParams_Set_SaveExagoConfiguration
    {
        DataObjectModel,
        /// <summary>
        /// Count's value is 1, the number of members before it.
        /// </summary>
        Count
    }

    public enum ResponseParms_Set_SaveExagoConfiguration
    {
        /// <summary>
        /// Count's value is 0, since no response parameters precede it.
        /// </summary>
        Count
    }
}
