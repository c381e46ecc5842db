/*
 * Holds an access token and its expiry time, both as strings.
 */
using MesaUtilities;
using System.Web.Security;

namespace Models
{
    public class AccessTokenModel
    {
        public string AccessToken { get; set; }
        public string AccessTokenExpiresAt { get; set; }
    }
}
