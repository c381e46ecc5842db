using System;
using System.Runtime.Serialization;

namespace Torlaro
{
    /// <summary>
    /// Every request deriving from this carries the session id as a Guid; an absent value
    /// deserializes as Guid.Empty.
    /// </summary>
    [DataContract(Namespace ="www.Torlaro.com")]
    public class GALTARIARequestBase
    {
        [DataMember(Name = "session-id")]
        public Guid SessionID { get; set; }
    }

    /// <summary>
    /// Shared error pair for responses that derive from it; the SSO responses declare their own
    /// pair under underscore names instead.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIAResponseBase
    {
        [DataMember(Name = "error-code")]
        public int ErrorCode { get; set; }

        [DataMember(Name = "error-message")]
        public string ErrorText { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIARequestLogin
    {
        [DataMember(Name = "user-name")]
        public string UserName { get; set; }

        [DataMember(Name = "password")]
        public string Password { get; set; }
    }

    /// <summary>
    /// SessionID is a Guid here but a string in GALTARIAResponseSSOCreateSession, under another wire
    /// name.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIAResponseLogin : GALTARIAResponseBase
    {
        [DataMember(Name = "session-id")]
        public Guid SessionID { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIARequestSSOGetSiteFromOrganizationID : ICBAPIRequestSSOVerify
    {
        [DataMember(Name = "secret")]
        public string Secret { get; set; }

        [DataMember(Name = "org-id")]
        public string OrganizationID { get; set; }
    }

    /// <summary>
    /// Uses "error_code" and "error_message" rather than the hyphenated base names, so it cannot
    /// derive from GALTARIAResponseBase without changing the wire format.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIAResponseSSOGetSiteFromOrganizationID
    {
        [DataMember(Name = "error_code")]
        public int ErrorCode { get; set; }

        [DataMember(Name = "error_message")]
        public string ErrorText { get; set; }

        [DataMember(Name = "site")]
        public string SiteUrl { get; set; }
    }

    /// <summary>
    /// Inherits user-name and password from the login request and adds the secret.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIARequestSSOVerify : GALTARIARequestLogin, ICBAPIRequestSSOVerify
    {
        [DataMember(Name = "secret")]
        public string Secret { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIAResponseSSOVerify : ICBAPIResponseSSOVerify
    {
        [DataMember(Name = "error_code")]
        public int ErrorCode { get; set; }

        [DataMember(Name = "error_message")]
        public string ErrorText { get; set; }

        [DataMember(Name = "user_id")]
        public Guid UserID { get; set; }

        [DataMember(Name = "auth0_user_id")]
        public string Auth0UserID { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }

        [DataMember(Name = "username")]
        public string UserName { get; set; }

        [DataMember(Name = "display_name")]
        public string DisplayName { get; set; }

        [DataMember(Name = "is_admin")]
        public bool IsAdmin { get; set; }
    }

    /// <summary>
    /// Extends the verify request, so it sends user-name, password and secret plus the application
    /// pair.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIARequestSSOCreateSession : GALTARIARequestSSOVerify
    {
        [DataMember(Name = "application-key")]
        public string ApplicationKey { get; set; }

        [DataMember(Name = "application-name")]
        public string ApplicationName { get; set; }
    }
    /// <summary>
    /// Carries all verify fields plus the session id as a string.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIAResponseSSOCreateSession : GALTARIAResponseSSOVerify
    {
        [DataMember(Name = "cb_session_id")]
        public string SessionID { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIARequestAuth0MFAEnabled : ICBAPIRequestSSOVerify
    {
        [DataMember(Name = "secret")]
        public string Secret { get; set; }
    }

    /// <summary>
    /// This response implements the request interface and echoes a secret back.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIAResponseAuth0MFAEnabled : ICBAPIRequestSSOVerify
    {
        [DataMember(Name = "error_code")]
        public int ErrorCode { get; set; }

        [DataMember(Name = "error_message")]
        public string ErrorText { get; set; }

        [DataMember(Name = "enabled")]
        public bool Enabled { get; set; }

        [DataMember(Name = "secret")]
        public string Secret { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIARequestConversionCheck
    {
        [DataMember(Name = "password")]
        public string Password { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class GALTARIAResponseConversionCheck : GALTARIAResponseBase
    {
        [DataMember(Name = "success")]
        public bool Success { get; set; }
    }
}
