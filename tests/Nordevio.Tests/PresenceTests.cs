using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using App.Multimedia;
using Resources;
using Xunit;

namespace Nordevio.Tests;

public class PresenceTests
{
    static async Task<(int Opcode, JsonElement Body)> ReadFrameAsync(Stream pipe)
    {
        var header = new byte[8];
        await pipe.ReadExactlyAsync(header);
        var body = new byte[BitConverter.ToInt32(header, 4)];
        await pipe.ReadExactlyAsync(body);
        return (BitConverter.ToInt32(header, 0), JsonDocument.Parse(body).RootElement);
    }

    // On Linux .NET serves a named pipe as a Unix socket under the temp folder, where the client's pipe name reaches it.
    [Fact]
    public async Task Presence_frame_is_written_to_the_discord_pipe_after_the_handshake()
    {
        using var server = new NamedPipeServerStream(StringTable.BoK() + 0, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        var served = Task.Run(async () =>
        {
            await server.WaitForConnectionAsync();
            var hello = await ReadFrameAsync(server);
            var ready = Encoding.UTF8.GetBytes("{\"cmd\":\"DISPATCH\",\"evt\":\"READY\"}");
            await server.WriteAsync(BitConverter.GetBytes(1).Concat(BitConverter.GetBytes(ready.Length)).Concat(ready).ToArray());
            return (hello, await ReadFrameAsync(server));
        });

        await PresenceClient.StartAsync("1234567890");
        Assert.True(PresenceClient.IsConnected);
        await PresenceClient.UpdatePresenceAsync("Valorant", "Frankfurt", 42);
        var (hello, presence) = await served.WaitAsync(TimeSpan.FromSeconds(10));
        await PresenceClient.ClearPresenceAsync();

        Assert.Equal(0, hello.Opcode);
        Assert.Equal(1, hello.Body.GetProperty("v").GetInt32());
        Assert.Equal("1234567890", hello.Body.GetProperty("client_id").GetString());
        Assert.Equal(1, presence.Opcode);
        Assert.Equal("SET_ACTIVITY", presence.Body.GetProperty("cmd").GetString());
        var args = presence.Body.GetProperty("args");
        Assert.Equal(Environment.ProcessId, args.GetProperty("pid").GetInt32());
        Assert.Equal("Frankfurt", args.GetProperty("activity").GetProperty("state").GetString());
        Assert.Equal("42 ms • Valorant", args.GetProperty("activity").GetProperty("details").GetString());
    }
}
