namespace Torlaro
{
    public partial class RemoteServer
    {
        /// <summary>
        /// Backing field of TorlaroServer.
        /// </summary>
        private ICBRequestResponseSvc torlaroServer;
    }
}
