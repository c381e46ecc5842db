using System;
using System.Data;

namespace Mesa
{
    /// <summary>The user administration calls of the users and security screens.</summary>
    public partial class MesaApiUi
    {
        /// <summary>
        /// Sets a user's password (an administrator's reset). Returns the server's error text, empty
        /// when the password was set; email is the address the user signs in with, for the message.
        /// </summary>
        public string ChangePassword(Guid userId, string newPassword, string email)
        {
            try
            {
                ChangePassword(userId, newPassword);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return string.IsNullOrEmpty(email)
                    ? ex.Message
                    : string.Format("The password for {0} was not set: {1}", email, ex.Message);
            }
        }

        /// <summary>The user's default security of every object type, one row per type.</summary>
        public DataSet GetDefaultSecurityByType(Guid userId)
        {
            return GetDefaultSecurityByType(userId, MesaUtilities.ObjectType.Undefined);
        }
    }
}
