namespace Mesa
{
    /// <summary>
    /// Schema object types by name. User is the user concept's object type.
    /// </summary>
    public enum ObjectTypes
    {
        User = (int)MesaUtilities.Concepts.User,
        /// <summary>No type chosen yet.</summary>
        UNSET = MesaUtilities.ObjectType.Undefined,
        USER = User,
        /// <summary>An attached file.</summary>
        FILEREF = MesaUtilities.MesaTypesBase.Attachment,
        Project = MesaUtilities.ObjectType.ProjectType,
        Template = MesaUtilities.ObjectType.TemplateType,
        Program = MesaUtilities.ObjectType.ProgramType,
        Activities = MesaUtilities.MesaTypesBase.Activity,
        Companies = MesaUtilities.MesaTypesBase.Company,
        Contacts = MesaUtilities.MesaTypesBase.Contact,
        Leads = MesaUtilities.MesaTypesBase.Lead,
        Opportunities = MesaUtilities.MesaTypesBase.Opportunity,
        // the object type MesaTypesBase names Product, which the form designer's menu offers as Asset
        Asset = MesaUtilities.MesaTypesBase.Product
    }

    /// <summary>
    /// Item (field) types every object of a type has. 1026 is the name item of an object, which
    /// serves as its display name.
    /// </summary>
    public static class StandardFields
    {
        public static class User
        {
            public const int DisplayName = 1026;
        }
    }
}
