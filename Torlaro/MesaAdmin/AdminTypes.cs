using Mesa;
using MesaUtilities;

namespace MesaAdmin
{
    /// <summary>The item types of a user's and a group's fields that the users screen edits.</summary>
    public static class DDItemType
    {
        public const int FirstName = MesaEnums.DataItem.ContactFirstName;
        public const int MiddleName = MesaEnums.DataItem.ContactMiddleName;
        public const int LastName = MesaEnums.DataItem.ContactLastName;
        /// <summary>The contact's name as typed.</summary>
        public const int FullName = MesaEnums.DataItem.ContactDefaultName;
        public const int Description = (int)UserAttribute.Description;
        public const int UserName = (int)ObjectField.Username;
    }

    /// <summary>The image manager's types of the users screen's pictures.</summary>
    public static class ImageType
    {
        public const int User = ObjType.User;
        public const int Group = ObjType.Group;
        public const int Contact = ObjType.Contact;
    }
}

namespace MesaAdmin
{
    /// <summary>
    /// The application's exception handler, with the admin dialogs' call that logs an error they
    /// report themselves.
    /// </summary>
    public class CustomExceptionHandler : Mesa.CustomExceptionHandler
    {
        /// <summary>Logs the exception; it is shown only when asked and error messages are not held back.</summary>
        public static void HandleException(System.Exception ex, bool showErrorMsg, bool cancelAriseErrorMsgs)
        {
            HandleException(string.Empty, ex, false, showErrorMsg && !cancelAriseErrorMsgs);
        }
    }
}
