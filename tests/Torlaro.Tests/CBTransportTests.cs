using System.Net;
using System.Net.Sockets;
using Mesa;
using MesaUtilities;
using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    public class CBTransportTests
    {
        [Fact]
        public void RequestToAServerThatIsDownEndsInTheDisconnectedReply()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            CBTransport transport = new CBTransport(TransportMode.RemoteHttp) { RemoteServer = "localhost", Port = port };
            CBResponse response = null;

            Assert.False(transport.Request(new CBRequest(RequestType.Get, RequestMethodId.GetMesaStatistics, 0), ref response));
            Assert.Same(CBResponse.Disconnected, response);
        }
    }
}
