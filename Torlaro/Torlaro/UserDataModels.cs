/*
 * Wire contracts for reading users: the request inherits the session id and adds field ids and an
 * active-status filter, and the response inherits the error pair and adds field metadata and a
 * user list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torlaro
{
    /// <summary>
    /// FieldIDs picks the columns returned; FieldInfo in the response describes them.
    /// </summary>
    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIRequestUsersRead : CBAPIRequestBase
    { 
        [DataMember(Name = "field-ids")]
        public List<string> FieldIDs { get; set; }

        /// <summary>
        /// A plain string, so this contract does not fix which status values are accepted.
        /// </summary>
        [DataMember(Name = "active-status")]
        public string ActiveStatus { get; set; }
    }

    [DataContract(Namespace = "www.Torlaro.com")]
    public class CBAPIResponseUsersRead : CBAPIResponseBase
    {
        [DataMember(Name = "field-info")]
        public List<CBAPIFieldInfo> FieldInfo { get; set; }

        [DataMember(Name = "users")]
        public List<CBAPIItem> UserList { get; set; }
    }
}
