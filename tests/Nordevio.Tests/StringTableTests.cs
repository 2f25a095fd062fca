using System.Globalization;
using Resources;
using Xunit;

namespace Nordevio.Tests;

public class StringTableTests
{
    [Fact]
    public void Data_slices_come_back_as_their_callers_read_them()
    {
        // Slices from the start to the end of the blob: a string shifted by one byte breaks these.
        Assert.Equal(21809, StringTable.Utf8Data.Length);
        Assert.Equal("configs", StringTable.TextAt631());
        Assert.Equal("logs", StringTable.TextAt7106());
        Assert.Equal("3.14", 3.14159.ToString(StringTable.TextAt7234(), CultureInfo.InvariantCulture));
        Assert.Equal("2.5", 2.54.ToString(StringTable.TextAt7241(), CultureInfo.InvariantCulture));
        Assert.StartsWith("<ControlTemplate ", StringTable.TextAt7802());
        Assert.EndsWith("</ControlTemplate>", StringTable.TextAt7802());
        Assert.Equal("OK", StringTable.TextAt8422()); // the probe helper's reply word
        Assert.Equal("", StringTable.EmptyTextAt9382());
        Assert.Equal("\n", StringTable.TextAt9960());
        Assert.Equal("WireSock", StringTable.TextAt10256());
        Assert.Equal("fa", StringTable.TextAt10917());
        Assert.Equal("en", StringTable.TextAt10919());
        Assert.Equal(" ms", StringTable.TextAt12666());
        Assert.Equal(": ", StringTable.TextAt13138()); // type + ": " + message
        Assert.EndsWith("</Style>", StringTable.TextAt15013());
        Assert.Equal("Other", StringTable.TextAt21115());
        Assert.Equal("Or pick up to 3 relays yourself", StringTable.TextAt21665() + 3 + StringTable.TextAt21679());
    }
}
