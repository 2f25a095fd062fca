using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ApiClient;

public sealed partial class Ipv4FallbackHandler
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (request.RequestUri is { } uri && WorthUsingForSystemProxy(uri)
            || DateTime.UtcNow.Ticks < Interlocked.Read(ref networkRectValidUntilTicks))
        {
            return await fallbackInvoker.SendAsync(request, cancellationToken);
        }

        RequestSnapshot snapshot = await RequestSnapshot.CaptureAsync(request, cancellationToken);
        try
        {
            return await primaryInvoker.SendAsync(request, cancellationToken);
        }
        catch (Exception exception) when (ShouldFallback(exception, cancellationToken))
        {
            Interlocked.Exchange(ref networkRectValidUntilTicks, (DateTime.UtcNow + NetworkRectValidFor).Ticks);
            using HttpRequestMessage retry = snapshot.ToRequestMessage();
            return await fallbackInvoker.SendAsync(retry, cancellationToken);
        }
    }
}
