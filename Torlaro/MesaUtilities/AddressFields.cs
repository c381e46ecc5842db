using System;

namespace MesaUtilities
{
    /// <summary>
    /// A set of constant fields that all company, contact, or individual address objects (address, mailing list address) have in common.
    /// These fields are useful when hardcoding values to display
    /// or create in code.
    /// </summary>
    public class AddressFields
    {
        /// <summary>
        /// Object type field on all address objects.
        /// </summary>
        public const int ObjectType = 53;

        /// <summary>
        /// Address Line 1.
        /// </summary>
        public const int Line1 = 1027;

        /// <summary>
        /// Address Line 2.
        /// </summary>
        public const int Line2 = 1028;

        /// <summary>
        /// Address Line 3.
        /// </summary>
        public const int Line3 = 1029;

        /// <summary>
        /// City or postal town.
        /// </summary>
        public const int City = 1030;

        /// <summary>
        /// County or suburb.
        /// </summary>
        public const int County = 1395;

        /// <summary>
        /// State or county.
        /// </summary>
        public const int State = 1031;

        /// <summary>
        /// Zip, postal, or post code.
        /// </summary>
        public const int Zip = 1032;

        /// <summary>
        /// Country.
        /// </summary>
        public const int Country = 1033;
    } // AddressFields
}
