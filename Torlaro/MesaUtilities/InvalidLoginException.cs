/*
 * Exception for a failed login, reporting ErrorCode 62, which ThrowException maps back to this
 * type; the parameterless constructor supplies a fixed message.
 */
using System;

namespace MesaUtilities
{
    [Serializable]
    public class InvalidLoginException : DoNotLogException
    {
        private static readonly string LOGINERRORMESSAGE = "Invalid user name or password.";
        public override int ErrorCode
        {
            get
            {
                return 62;
            }
        }

        public InvalidLoginException()
            : base(LOGINERRORMESSAGE)
        {
        }

        public InvalidLoginException(string message)
            : base(message)
        {
        }
    }
}
