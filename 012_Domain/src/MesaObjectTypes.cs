namespace Mesa
{
    /// <summary>
    /// Schema object types by name. User is the user concept's object type.
    /// </summary>
    public enum ObjectTypes
    {
        User = (int)MesaUtilities.Concepts.User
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
