/*
 * Exception for an unauthenticated caller, reporting ErrorCode 111 so ThrowException rebuilds this
 * type.
 */
using System;

namespace MesaUtilities
{
    [Serializable]
    public class NotLoggedInException : DoNotLogException
    {
        public override int ErrorCode
        {
            get
            {
                return 111;
            }
        }

        public NotLoggedInException()
            : base("User not logged in.")
        {

        }
        public NotLoggedInException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
        public NotLoggedInException(string message)
            : base(message)
        {
        }
    }
}
