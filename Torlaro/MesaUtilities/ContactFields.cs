using System;

namespace MesaUtilities
{
    /// <summary>
    /// A set of constant fields that all contact objects (user, contact, lead) have in common.
    /// These fields are useful when hardcoding values to display
    /// or create in code.
    /// </summary>
    public class ContactFields
    {
        /// <summary>
        /// Object Type field on all contact objects.
        /// </summary>
        public const int ObjectType = 4;

        /// <summary>
        /// Full Name field on all contact objects.
        /// </summary>
        public const int FullName = 1500;

        /// <summary>
        /// First Name field on all contact objects.
        /// </summary>
        public const int FirstName = 1078;

        /// <summary>
        /// Middle Name field on all contact objects.
        /// </summary>
        public const int MiddleName = 1499;

        /// <summary>
        /// Last Name field on all contact objects.
        /// </summary>
        public const int LastName = 1079;

        /// <summary>
        /// Title field on all contact objects.
        /// </summary>
        public const int Title = 1046;

        /// <summary>
        /// Company field on contact and lead.
        /// </summary>
        public const int CompanyLookup = 1025;

        /// <summary>
        /// LinkedIn ID field on all contact objects.
        /// </summary>
        public const int LinkedInId = 1153;


        /// <summary>
        /// Checks if a field is any of the given name fields (NAME, FULL, FIRST, MIDDLE, LAST).
        /// </summary>
        /// <param name="itemType">The field to check.</param>
        /// <returns>True if the field is a name field.</returns>
        public static bool IsNameField(int itemType)
        {
            // GenericFields.Name is accepted as well, so a Name/Subject field counts as a name
            // field next to the contact name parts. This switch only compiles while the five
            // values stay distinct: FullName 1500, FirstName 1078, LastName 1079, MiddleName 1499
            // and Name 1026.
            switch (itemType)
            {
                case GenericFields.Name:
                case ContactFields.FullName:
                case ContactFields.FirstName:
                case ContactFields.LastName:
                case ContactFields.MiddleName:
                    // Title and LinkedInId are not name fields, even though they are declared
                    // alongside them.
                    return true;
                default:
                    return false;
            }
        } // IsNameField
    } // ContactFields
}
