using ApiClient;
using Xunit;

namespace Nordevio.Tests;

public class ApiSeasonDnsTests
{
    [Fact]
    public async Task Smart_dns_relay_mode_saves_a_relay_server_the_list_offers()
    {
        var api = await ApiStandIn.ClientAsync();
        var (_, _, auth) = await ApiStandIn.RegisterAsync();

        await api.SetRegionAsync(auth.AccessToken, "relay", "fra-1", default);
        var refused = await Assert.ThrowsAsync<ApiException>(() => api.SetRegionAsync(auth.AccessToken, "relay", "ams-dl", default));
        Assert.Equal("invalid_region", refused.ErrorCode);
    }
}
