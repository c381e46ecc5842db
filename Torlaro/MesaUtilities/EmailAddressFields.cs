using System;

namespace MesaUtilities
{
    /// <summary>
    /// A set of constant fields that all email address objects (email address, mailing list email address) have in common.
    /// These fields are useful when hardcoding values to display or create in code.
    /// </summary>
    public class EmailAddressFields
    {
        /// <summary>
        /// Object type field on all address objects.
        /// </summary>
        public const int ObjectType = 7;

        /// <summary>
        /// Email address field.
        /// </summary>
        public const int EmailAddress = 1259;
    } // EmailAddressFields
}
