using System;
using MesaUtilities;

namespace Models
{
    /// <summary>
    /// The signed-in user of a REST session.
    /// </summary>
    public class UserData
    {
        public Guid SessionId { get; set; }
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public string DisplayName { get; set; }
        public string EmailAddress { get; set; }
        public SSOUserProfile SSOUserProfile { get; set; }
    }
}
