using System;

namespace MesaUtilities
{
    /// <summary>
    /// A set of constant fields that all company, contact objects (phone) have in common.
    /// These fields are useful when hardcoding values to display
    /// or create in code.
    /// </summary>
    public class PhoneFields
    {
        /// <summary>
        /// Object type field on all phone objects.
        /// </summary>
        public const int ObjectType = 58;

        /// <summary>
        /// Full phone number field on all phone objects.
        /// </summary>
        public const int FormattedNumber = 1035;

        /// <summary>
        /// Phone number with masks removed.
        /// </summary>
        public const int CleanNumber = 1036;

        /// <summary>
        /// Phone number Extension.
        /// </summary>
        public const int Extension = 1080;
        
        /// <summary>
        /// Phone number area code.
        /// </summary>
        public const int AreaCode = 1396;

        /// <summary>
        /// Phone number country code.
        /// </summary>
        public const int CountryCode = 5801;

        /// <summary>
        /// Phone mask ID for the phone number.
        /// </summary>
        public const int PhoneMaskId = 5802;
    } // PhoneFields
}
