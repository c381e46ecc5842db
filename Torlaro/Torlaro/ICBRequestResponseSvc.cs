using Torlaro.RequestResponseParameters;

namespace Torlaro
{
    /// <summary>
    /// What the server offers on the Remoting channel: requests, server discovery and the service
    /// state.
    /// </summary>
    public interface ICBRequestResponseSvc
    {
        /// <summary>
        /// Serves one request; the reply (or the error) comes back in cbResponse.
        /// </summary>
        bool Request(CBRequest cbRequest, ref CBResponse cbResponse);

        /// <summary>
        /// Fills xmlText with the servers found; returns an error message, empty on success.
        /// </summary>
        string DiscoverServers(ref string xmlText);

        /// <summary>
        /// Changes the service state; returns an error message, empty on success.
        /// </summary>
        string SetServerState(ServiceState serviceState);
    }
}
