#region using

using Torlaro;
using System;
using System.Diagnostics.Contracts;
using System.Runtime.Remoting;

#endregion // using

namespace Torlaro
{
    /// <summary>
    /// Represents a Remote Server for Remoting
    /// </summary>
    public partial class RemoteServer : MarshalByRefObject
    {
        /// <summary>
        /// The handle to the ICBRequestResponseSvc interface of the server
        /// </summary>
        public ICBRequestResponseSvc TorlaroServer
        {
            // Returns whatever was last assigned, or null if the setter was never called; callers
            // must check before using it.
            get { return torlaroServer; }
            // No validation, so assigning null is allowed.
            set { torlaroServer = value; }
        }
    }
}
