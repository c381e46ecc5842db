/*
 * Session and sign-in contracts. Requests that derive from CBAPIRequestBase carry session-id, and
 * responses that derive from CBAPIResponseBase carry the hyphenated error code and text; the login
 * and conversion-check requests carry no session id. The SSO types form their own chain: the
 * verify request extends login with a secret, create-session adds an application key and name, and
 * its response extends the verify response with a session id string.
 */
using System;
using System.Runtime.Serialization;

namespace Torlaro
{
    /// <summary>
    /// Under DataContractSerializer's ordering, base members serialize ahead of each derived
    /// class's own members.
    /// </summary>
    [DataContract(Namespace ="www.Torlaro.com")]
    public class CBAPIRequestBase
    {
        [DataMember(Name = "session-id")]
        public Guid SessionID { get; set; }
    }

    /// <summary>
    /// Only classes that derive from this one get the hyphenated error names; the SSO and MFA
    /// responses declare their own underscored ones.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseBase
    {
        [DataMember(Name = "error-code")]
        public int ErrorCode { get; set; }

        [DataMember(Name = "error-message")]
        public string ErrorText { get; set; }
    }

    /// <summary>
    /// Sends the user name and password with no session id; CBAPIRequestSSOVerify inherits both
    /// members.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestLogin
    {
        [DataMember(Name = "user-name")]
        public string UserName { get; set; }

        [DataMember(Name = "password")]
        public string Password { get; set; }
    }

    /// <summary>
    /// SessionID is a Guid here but a string in CBAPIResponseSSOCreateSession, under another wire
    /// name.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseLogin : CBAPIResponseBase
    {
        [DataMember(Name = "session-id")]
        public Guid SessionID { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestSSOGetSiteFromOrganizationID : ICBAPIRequestSSOVerify
    {
        [DataMember(Name = "secret")]
        public string Secret { get; set; }

        [DataMember(Name = "org-id")]
        public string OrganizationID { get; set; }
    }

    /// <summary>
    /// Uses "error_code" and "error_message" rather than the hyphenated base names, so it cannot
    /// derive from CBAPIResponseBase without changing the wire format.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseSSOGetSiteFromOrganizationID
    {
        [DataMember(Name = "error_code")]
        public int ErrorCode { get; set; }

        [DataMember(Name = "error_message")]
        public string ErrorText { get; set; }

        [DataMember(Name = "site")]
        public string SiteUrl { get; set; }
    }

    /// <summary>
    /// Inherits user-name and password from the login request, so a verify request serializes all
    /// three members.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestSSOVerify : CBAPIRequestLogin, ICBAPIRequestSSOVerify
    {
        [DataMember(Name = "secret")]
        public string Secret { get; set; }
    }

    /// <summary>
    /// Uses underscored wire names, unlike the hyphenated base response;
    /// CBAPIResponseSSOCreateSession inherits every member shown here.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseSSOVerify : ICBAPIResponseSSOVerify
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
    /// Through the chain it serializes five members: user-name, password, secret, application-key
    /// and application-name.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestSSOCreateSession : CBAPIRequestSSOVerify
    {
        [DataMember(Name = "application-key")]
        public string ApplicationKey { get; set; }

        [DataMember(Name = "application-name")]
        public string ApplicationName { get; set; }
    }
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseSSOCreateSession : CBAPIResponseSSOVerify
    {
        /// <summary>
        /// Code that passes this value into CBAPIRequestBase.SessionID must first parse it into a
        /// Guid.
        /// </summary>
        [DataMember(Name = "cb_session_id")]
        public string SessionID { get; set; }
    }

    /// <summary>
    /// Sends only a secret; each class shown here that implements ICBAPIRequestSSOVerify declares
    /// its own Secret string.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestAuth0MFAEnabled : ICBAPIRequestSSOVerify
    {
        [DataMember(Name = "secret")]
        public string Secret { get; set; }
    }

    /// <summary>
    /// Returns the enabled flag with the underscored error fields and also carries a secret member.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseAuth0MFAEnabled : ICBAPIRequestSSOVerify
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

    /// <summary>
    /// Sends only a password, with no user name or session id; the response adds a success flag to
    /// the base error fields.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestConversionCheck
    {
        [DataMember(Name = "password")]
        public string Password { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseConversionCheck : CBAPIResponseBase
    {
        [DataMember(Name = "success")]
        public bool Success { get; set; }
    }
}
