/*
 * Represents a permission failure with ErrorCode 42 and an optional reference to the affected
 * object. It also recognizes SQL Server errors raised with class 11 and state 42 as the same
 * condition, and can wrap them in this type.
 */
using System;
using System.Data.SqlClient;

namespace MesaUtilities
{
    [Serializable]
    public class SecurityException : DoNotLogException
    {
        public const int SecuritySeverity = 11;
        public const int SecurityState = 42;

        public override int ErrorCode
        {
            get
            {
                return SecurityState;
            }
        }

        public NameGuidType ObjectReference
        {
            get
            {
                return this._objectReference;
            }
        }

        public int Severity
        {
            get
            {
                return this._severity;
            }
        }

        public int State
        {
            get
            {
                return this._state;
            }
        }

        private NameGuidType _objectReference;
        /// <summary>
        /// Severity and State keep these constant values for every instance; no constructor changes
        /// them.
        /// </summary>
        private int _severity = SecuritySeverity;
        private int _state = SecurityState;

        public SecurityException(Exception innerException)
            : this(Guid.Empty, innerException)
        {

        }
        public SecurityException(string message)
            : base(message)
        {

        }
        /// <summary>
        /// Guid.Empty leaves ObjectReference null; innerException must be non-null because its
        /// Message becomes this exception's message.
        /// </summary>
        public SecurityException(Guid objectId, Exception innerException)
            : base(innerException.Message, innerException)
        {
            if (objectId != Guid.Empty)
                this._objectReference = new NameGuidType() { GuidId = objectId };
        }

        public SecurityException(NameGuidType objectReference, Exception innerException)
            : base(innerException.Message, innerException)
        {
            this._objectReference = objectReference;
        }

        public static bool IsSecurityException(Exception baseException)
        {
            bool retVal = baseException is SecurityException;
            if (!retVal)
            {
                SqlException sqlException = baseException as SqlException;
                // For example, a SqlException with Class 11 and State 42 counts; one with Class 16
                // and State 42 does not.
                retVal = (sqlException != null) && (sqlException.Class == SecuritySeverity) && (sqlException.State == SecurityState);
            }
            return retVal;
        }

        public static bool IsSecurityException(Exception baseException, out SecurityException securityEx)
        {
            // An existing SecurityException is returned as is, while a matching SqlException is
            // wrapped in a new one with no object reference. Any other exception gives false and a
            // null out value.
            securityEx = baseException as SecurityException;
            bool retVal = SecurityException.IsSecurityException(baseException);
            if (retVal && securityEx == null)
                securityEx = new SecurityException(baseException);

            return retVal;
        }
    }
}
