using MesaUtilities;

namespace Mesa
{
    /// <summary>
    /// Object types as the menus name them: tasks and the other activities are records of the
    /// activity type.
    /// </summary>
    public enum AppObjType
    {
        ACTIVITY = MesaTypesBase.Activity,
        TASK = MesaTypesBase.Activity,
        EMAIL = (int)MesaObjectType.Email
    }

    /// <summary>
    /// Object types as the main window names them: a forecast rollup is a rollup record; the task
    /// list shows activity records.
    /// </summary>
    public enum MesaType
    {
        RollupForecast = MesaTypesBase.Rollup,
        Tasks = MesaTypesBase.Activity
    }

    /// <summary>
    /// Object type numbers of the object report; users are listed with the contact icon.
    /// </summary>
    public static class CBObjectTypes
    {
        public const int ObjectTypeUser = (int)Concepts.User;
        public const int ObjectTypeContact = MesaTypesBase.Contact;
    }

    /// <summary>
    /// PluginInfo.RelatedListsMode: a plugin above NotSupported has related lists; they show by
    /// default only above HiddenByUserPref.
    /// </summary>
    public enum RelatedListsType
    {
        NotSupported = 0,
        HiddenByUserPref = 1,
        Supported = 2
    }
}
