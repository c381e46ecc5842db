/*
 * Defines a base exception whose subclasses each report their own numeric ErrorCode. A static
 * helper turns a message and a code back into the matching exception type, so a code carried
 * across a boundary can be rethrown as the right class.
 */
using System;

namespace MesaUtilities
{

    public class DoNotLogException : Exception
    {
        public virtual int ErrorCode
        {
            get
            {
                return 1234;
            }
        }

        public DoNotLogException(string message)
            : base(message)
        {
        }

        public DoNotLogException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public static void ThrowException(string message, int errorCode)
        {
            // A null or empty message makes ThrowException return normally without throwing
            // anything.
            if (!string.IsNullOrEmpty(message))
            {
                switch (errorCode)
                {
                    case 62:
                        throw new InvalidLoginException(message);
                    case 111:
                        throw new NotLoggedInException(message);
                    case SecurityException.SecurityState:
                        throw new SecurityException(message);
                    case 1234:
                        throw new DoNotLogException(message);
                    default:
                        throw new Exception(message);
                }
            }
        }
    }
}
