/*
 * User selection scope; AllUsers is 0, the default.
 */
namespace MesaUtilities
{
    public enum SelectUserMode
    {
        AllUsers,
        CurrentUser,
        SelectUsersNow
    }
}
