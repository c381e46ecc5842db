/*
 * Checks that ClientConfig splits a server URL into host, port and instance and builds it back
 * with a trailing slash, filling in the default instance for a bare host and leaving out port 80.
 */
using Mesa.Config;
using Xunit;

namespace Torlaro.Tests
{
    public class ClientConfigTests
    {
        [Fact]
        public void ServerEntryKeepsPortAndInstanceAndGivesTheUrlBack()
        {
            CbServerInfo server = ClientConfig.CreateServerInfo("https://crmhost:8080/sales", "anna");

            Assert.Equal("crmhost", server.MachineName);
            Assert.Equal(8080, server.Port);
            Assert.Equal("sales", server.InstanceName);
            Assert.Equal("https://crmhost:8080/sales/", ClientConfig.GetServerUrl(server));
        }

        [Fact]
        public void BareHostGetsTheDefaultInstanceAndLeavesPort80OutOfTheUrl()
        {
            Assert.Equal("http://crmhost/Torlaro/", ClientConfig.GetServerUrl(ClientConfig.CreateServerInfo("crmhost")));
        }
    }
}
