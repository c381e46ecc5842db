/*
 * Message severity: Error is 0, Warning 1 and Information 2.
 */
namespace MesaUtilities
{
    public enum MesaMsgErrorLevel
    {
        Error,
        Warning,
        Information 
    }
}
