namespace MesaUtilities
{
    /// <summary>
    /// A set of constant fields that all objects have in common.
    /// These fields are useful when hardcoding values to display
    /// or create in code.
    /// </summary>
    public class GenericFields
    {
        /// <summary>
        /// Name/Subject field for Event, Case, Opportunity, Project, or Marketing Project.
        /// </summary>
        public const int Name = 1026;

        /// <summary>
        /// Description field for Event, Case, Opportunity, Project, or Marketing Project.
        /// </summary>
        public const int Description = 1211;

        /// <summary>
        /// Status/Stage field for Email, Case, Opportunity, Project, or Marketing Project.
        /// </summary>
        public const int Status = 1245;
    } // GenericFields
}
