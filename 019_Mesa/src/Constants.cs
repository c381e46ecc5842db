using System;

namespace Mesa
{
    /// <summary>
    /// Time limits shared by the client's server calls.
    /// </summary>
    public static class Constants
    {
        /// <summary>How long one call to the REST service may take to send.</summary>
        public static readonly TimeSpan WaitTimeout = TimeSpan.FromMinutes(5);

        /// <summary>Milliseconds to wait for parallel server calls to finish.</summary>
        public const int TaskWaitInterval = 60000;
    }
}
