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
        Completed,
        Paused,

        // Other names the callers use.
        Prepared = Ready,
        Aborting = Terminated,
        Finished = Terminated
    }
}
