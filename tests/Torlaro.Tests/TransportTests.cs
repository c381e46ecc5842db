using System;
using System.Threading.Tasks;
using Mesa;
using MesaUtilities;
using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    public class TransportTests
    {
        [Fact]
        public void RequestsOverHttpGetThroughPastTheConnectionLimitPerHost()
        {
            // The real server as the server host offers it; it answers with its licence refusal.
            int port = OfferedServer.Offer(new TorlaroServer(true));
            CBTransport transport = new CBTransport(TransportMode.RemoteHttp) { URL = "http://127.0.0.1:" + port + "/" };

            // The server object is in this process, so only the transport's fetch of it crosses HTTP:
            // each request after Close (as a reconnect does) crosses it once. Mono allows two connections per host.
            Task<CBResponse[]> requests = Task.Run(() =>
            {
                CBResponse[] responses = new CBResponse[4];
                for (int i = 0; i < responses.Length; i++)
                {
                    transport.Request(new CBRequest(RequestType.Get, RequestMethodId.GetMesaStatistics, 0), ref responses[i]);
                    transport.Close();
                }
                return responses;
            });

            Assert.True(requests.Wait(TimeSpan.FromSeconds(20)), "a request over HTTP waits for its timeout");
            Assert.All(requests.Result, response => Assert.Contains("licence", response.ErrorText));
        }
    }
}
