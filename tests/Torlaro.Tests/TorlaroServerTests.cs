using Torlaro.RequestResponseParameters;
using Xunit;

namespace Torlaro.Tests
{
    public class TorlaroServerTests
    {
        [Fact]
        public void ServerWithoutALicenceRefusesARequestWithTheGenericCode()
        {
            CBResponse response = null;

            Assert.False(new TorlaroServer(true).Request(new CBRequest(RequestType.Get, RequestMethodId.GetMesaStatistics, 0), ref response));
            Assert.Equal(9999, response.ErrorCode);
            Assert.Contains("licence", response.ErrorText);
        }
    }
}
