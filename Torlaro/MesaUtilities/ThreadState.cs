/*
 * Worker states, Ready 0 to Error 3. A file that imports both MesaUtilities and System.Threading
 * must qualify the name ThreadState.
 */
namespace MesaUtilities
{
    public enum ThreadState
    {
        Ready,
        Running,
        Cancel,
        Error
    }
}
