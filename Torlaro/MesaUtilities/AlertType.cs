/*
 * Alert channels; Email, the only member, is 0, so an unset AlertType means Email.
 */
namespace MesaUtilities
{
    public enum AlertType
    {
        Email,
    }
}
