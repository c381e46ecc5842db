/*
 * Pairs a user's Guid with that user's name.
 */
using System;
using System.Web;

namespace Models
{
    public class ActiveUser
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
    }
}
