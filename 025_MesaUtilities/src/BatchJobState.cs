namespace MesaUtilities
{
    public enum BatchJobState
    {
        Invalid,
        Submitted,
        Scheduled,
        Ready,
        Starting,
        Running,
        Terminated,
        Completed
    }
}
