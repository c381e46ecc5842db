/*
 * Declares a WCF service contract with one JSON operation, plus an enum of request kinds bounded
 * by two sentinel values.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Domain.Concrete;
using MesaUtilities;

namespace Domain
{
    [ServiceContract]
    public interface ICBService
    {
        [OperationContract]
        [WebInvoke(Method = "POST",
        UriTemplate = "/json/request",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json)]
        CBAPIResponse Request(CBAPIRequest request);
    }

    public enum RequestType
    {
        InvalidMin,
        Login,
        Get,
        Set,
        Run,
        Admin,
        Logout,
        /// <summary>
        /// InvalidMin takes 0 by default, so Login through Logout take 1 to 6; InvalidMax is pinned
        /// at 99, above every valid value.
        /// </summary>
        InvalidMax = 99
    }
}
