/*
 * Lifecycle states of a batch job, numbered 0 to 8 from Invalid.
 */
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
        Unknown = Invalid,
        ReadyToRun = Submitted,
        Preparing = Ready,
        Prepared = Ready,
        /// <summary>
        /// Stopped, Aborting and Finished all hold Terminated's value, 6, so code cannot tell them
        /// apart from Terminated or from each other.
        /// </summary>
        Stopped = Terminated,
        Aborting = Terminated,
        Finished = Terminated
    }
}
