using System.Net;
using ApiClient;
using Xunit;

namespace Nordevio.Tests;

public class ConsoleTests
{
    static readonly AdapterInfo2 Lan = new("Ethernet", IPAddress.Parse("192.168.1.20"), IPAddress.Parse("255.255.255.0"), IPAddress.Parse("192.168.1.254"), 7, 1500, "NIC");

    [Fact]
    public void Console_is_found_in_the_hotspot_neighbour_table()
    {
        const string arp = "Interface: 192.168.137.1 --- 0x12\r\n  Internet Address      Physical Address      Type\r\n"
            + "  192.168.137.23        a8-8f-d9-12-34-56     dynamic\r\n  192.168.137.255       ff-ff-ff-ff-ff-ff     static\r\n"
            + "  224.0.0.22            01-00-5e-00-00-16     static\r\n  192.168.1.7           00-11-22-33-44-55     dynamic\r\n";

        Assert.Equal(["192.168.137.23"], NetworkScanner.ParseNeighbors(arp, IPAddress.Parse("192.168.137.1"), IPAddress.Parse("255.255.255.0")));
    }

    [Fact]
    public void A_console_address_counts_only_inside_the_adapter_subnet()
    {
        Assert.True(NetworkScanner.IsInSubnet(IPAddress.Parse("192.168.1.250"), Lan.Ip, Lan.Mask));
        Assert.False(NetworkScanner.IsInSubnet(IPAddress.Parse("192.168.2.250"), Lan.Ip, Lan.Mask));
        Assert.False(NetworkScanner.IsInSubnet(IPAddress.Parse("fe80::1"), Lan.Ip, Lan.Mask));
    }

    [Fact]
    public void Free_address_candidates_skip_the_gateway_taken_and_refused_addresses()
    {
        var candidates = NetworkScanner.FreeAddressCandidates(Lan, new HashSet<string> { "192.168.1.252" }, "192.168.1.253").ToList();

        Assert.Equal(["192.168.1.251", "192.168.1.250"], candidates.Take(2));
        Assert.DoesNotContain("192.168.1.20", candidates);
        Assert.Equal("192.168.1.1", candidates[^1]);
    }
}
