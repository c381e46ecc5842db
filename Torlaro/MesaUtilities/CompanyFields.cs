using System;

namespace MesaUtilities
{
    /// <summary>
    /// A set of constant fields that all company objects (company, account) have in common.
    /// These fields are useful when hardcoding values to display
    /// or create in code.
    /// </summary>
    public class CompanyFields
    {
        /// <summary>
        /// Object type field on all company objects.
        /// </summary>
        public const int ObjectType = 3;

        /// <summary>
        /// URL of the company's web page.
        /// </summary>
        public const int URL = 1094;

        /// <summary>
        /// Company's LinkedIn ID.
        /// </summary>
        public const int LinkedInId = 1153;
    } // CompanyFields
}
