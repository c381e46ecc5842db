using System;
using System.Runtime.Serialization;

namespace Torlaro
{
    /// <summary>
    /// Base of the objects that the object calls return; a derived object sets its own type number.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CbApiObject
    {
        [DataMember(Name = "type")]
        public int Type { get; set; }

        [DataMember(Name = "objectId")]
        public Guid ObjectId { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Error pair of the SSO responses, under the underscore wire names the SSO calls use.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseSSOBase
    {
        [DataMember(Name = "error_code")]
        public int ErrorCode { get; set; }

        [DataMember(Name = "error_message")]
        public string ErrorText { get; set; }
    }

    /// <summary>
    /// Asks for the organization id of a console address; the secret authorizes the call.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestSSOGetOrganizationID : ICBAPIRequestSSOVerify
    {
        [DataMember(Name = "secret")]
        public string Secret { get; set; }

        [DataMember(Name = "console_url")]
        public string ConsoleUrl { get; set; }
    }

    /// <summary>
    /// Sets (or, for the delete call, names) the organization id of a console address.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestSetOrganizationID : CBAPIRequestSSOGetOrganizationID
    {
        [DataMember(Name = "orgid")]
        public string OrganizationID { get; set; }
    }
}
