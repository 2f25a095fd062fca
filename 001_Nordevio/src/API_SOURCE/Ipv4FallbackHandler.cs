/*
 * Sends HTTP through two invokers built from one SocketsHttpHandler factory: a primary one with
 * the proxy off and a custom connect callback, and a second one left as the factory made it. The
 * primary callback resolves the host and tries IPv4 connections pinned to the single qualifying
 * physical adapter. It then tries plain connections to each resolved address, and finally a
 * connect by host name. When every pinned attempt fails, pinning is skipped for two minutes
 * through a static tick deadline shared by all instances. Helpers decide which exceptions count as
 * fallback cases, test whether the system proxy applies, and snapshot a request so it can be
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Resources;

namespace ApiClient;

public sealed partial class Ipv4FallbackHandler : HttpMessageHandler
{
    /// <summary>
    /// Per-address timeout for the interface-pinned attempts in ConnectWithRectIgnoreFailures. It
    /// is kept shorter so that several failing IPv4 addresses do not stall the later direct
    /// attempts for long.
    /// </summary>
    static readonly TimeSpan FallbackConnectTimeout = TimeSpan.FromSeconds(3);

    /// <summary>
    /// Used three ways: as ConnectTimeout in Create, as the per-address timeout of the direct loop,
    /// and as the timeout of the final connect by host name.
    /// </summary>
    static readonly TimeSpan PrimaryConnectTimeout        = TimeSpan.FromSeconds(5);

    /// <summary>
    /// How long pinned attempts are skipped once every pinned address has failed.
    /// </summary>
    static readonly TimeSpan NegativeCacheTtl   = TimeSpan.FromMinutes(2);

    static readonly TimeSpan NetworkRectValidFor  = TimeSpan.FromMinutes(3);

    readonly HttpMessageInvoker primaryInvoker;
    readonly HttpMessageInvoker fallbackInvoker;
    long networkRectValidUntilTicks;
    /// <summary>
    /// Static, so every instance shares it. It starts at 0, so the first connect always tries the
    /// pinned path. It is accessed only through Interlocked because connect callbacks can run
    /// concurrently.
    /// </summary>
    static long fallbackValidUntilTicks;

    /// <summary>
    /// Снимок состояния сетевого интерфейса: индекс + список DNS серверов.
    /// Используется для привязки соединения к конкретному интерфейсу.
    /// </summary>
    private sealed record InterfaceInfo(int Index, IPAddress[] Dns);

    /// <summary>
    /// Конструктор, принимающий фабрику создания SocketsHttpHandler.
    /// Создаёт два HttpMessageInvoker — primary и fallback.
    /// </summary>
    public Ipv4FallbackHandler(Func<SocketsHttpHandler> createHandler)
    {
        // The factory is called twice, so the two invokers get separate handlers and separate
        // connection pools. Only the first gets the custom callback and the proxy turned off,
        // which makes its callback run for every new connection.
        SocketsHttpHandler primaryHandler = createHandler();
        primaryHandler.UseProxy = false;
        primaryHandler.ConnectCallback = ConnectCallback;

        primaryInvoker = new HttpMessageInvoker(primaryHandler);

        // The second handler keeps the factory settings. With Create, it keeps the default proxy
        // behaviour and the default connect logic.
        SocketsHttpHandler fallbackHandler = createHandler();
        fallbackInvoker = new HttpMessageInvoker(fallbackHandler);
    }

    /// <summary>
    /// Публичный статический метод — создаёт экземпляр Ipv4FallbackHandler по умолчанию.
    /// </summary>
    public static Ipv4FallbackHandler Create() => new Ipv4FallbackHandler(
        static () => new SocketsHttpHandler
        {
            ConnectTimeout = PrimaryConnectTimeout,
            AllowAutoRedirect = false,
            SslOptions = new SslClientAuthenticationOptions
            {
                CertificateRevocationCheckMode = X509RevocationMode.NoCheck
            }
        });
    /// <summary>
    /// Обработка Dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Each invoker disposes the handler it wraps.
            primaryInvoker.Dispose();
            fallbackInvoker.Dispose();
        }

        base.Dispose(disposing);
    }
    /// <summary>
    /// Определяет, нужно ли использовать fallback (например, при ошибке подключения).
    /// </summary>
    private static bool ShouldFallback(Exception exception, CancellationToken cancellationToken)
    {
        // Returns true only when the caller has not cancelled and the exception is an
        // HttpRequestException or an OperationCanceledException. A cancellation raised by the
        // caller's own token therefore never counts.
        bool isNotCancellationRequested = !cancellationToken.IsCancellationRequested;

        if (isNotCancellationRequested)
        {
            bool condition = exception is HttpRequestException;
            if (!condition)
            {
                // TaskCanceledException derives from OperationCanceledException, so the second
                // test alone already covers timeouts raised as task cancellations.
                condition = exception is TaskCanceledException || exception is OperationCanceledException;
            }
            isNotCancellationRequested = condition;
        }
        return isNotCancellationRequested;
    }


    /// <summary>
    /// Проверяет, пойдёт ли запрос к адресу через системный прокси.
    /// </summary>
    static bool WorthUsingForSystemProxy(Uri uri)
    {
        try
        {
            // Returns true only when a default proxy exists, does not bypass the URI, and maps it
            // to a non-null URI that differs from the original.
            IWebProxy? proxy = HttpClient.DefaultProxy;

            if (proxy == null || proxy.IsBypassed(uri))
            {
                return false;
            }

            Uri? proxyUri = proxy.GetProxy(uri);
            return proxyUri != null && proxyUri != uri;
        }
        catch
        {
            // На части платформ любое обращение к системному прокси может упасть —
            // пусть тогда будет direct.
            return false;
        }
    }

    /// <summary>
    /// Ищет единственный подходящий физический адаптер (Up, с IPv4-шлюзом)
    /// и собирает его IPv4 DNS-серверы. Если таких адаптеров нет или их несколько — null.
    /// </summary>
    private static InterfaceInfo? CollectBestNetworkRect()
    {
        try
        {
            InterfaceInfo? best = null;

            // Walks every interface and keeps at most one. Candidates are adapters that are Up, of
            // type Wi‑Fi or Ethernet, not virtual, with a non-zero IPv4 gateway and IPv4
            // properties.
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up)
                {
                    continue;
                }
                switch (nic.NetworkInterfaceType)
                {
                    case NetworkInterfaceType.Wireless80211:
                    case NetworkInterfaceType.Ethernet:
                    case NetworkInterfaceType.GigabitEthernet:
                        break;
                    default:
                        continue;
                }

                if (IsVirtual(nic))
                {
                    continue;
                }

                IPInterfaceProperties properties = nic.GetIPProperties();

                if (!properties.GatewayAddresses.Any(
                        static gateway => gateway.Address.AddressFamily == AddressFamily.InterNetwork
                        && !gateway.Address.Equals(IPAddress.Any)))
                {
                    continue;
                }
                if (properties.GetIPv4Properties() is not { } ipv4Properties)
                {
                    continue;
                }

                // This is the second adapter to pass every check, so the choice is ambiguous. For
                // example, Wi‑Fi and Ethernet both connected with gateways gives null, and
                // resolution runs unpinned.
                if (best != null)
                {
                    return null;
                }
                // Only IPv4, non-loopback DNS servers are kept, so the array can be empty even
                // when an adapter qualifies.
                IPAddress[] dns = properties.DnsAddresses
                    .Where(static address =>
                        address.AddressFamily == AddressFamily.InterNetwork
                        && !IPAddress.IsLoopback(address))
                    .ToArray();

                best = new InterfaceInfo(ipv4Properties.Index, dns);
            }

            return best;
        }
        catch
        {
            // Проблемы с перечислением интерфейсов не должны ронять клиента:
            // тогда имя разрешается без привязки к интерфейсу.
            return null;
        }
    }

    static bool IsVirtual(NetworkInterface nic)
    {
        // Matching is by plain substring on the lowercased description and name joined by a space.
        // A name that merely contains a listed fragment anywhere is therefore also treated as
        // virtual.
        string text = (nic.Description + " " + nic.Name).ToLowerInvariant();

        foreach (string item in new string[]
        {
            "virtual", "vmware", "virtualbox", "vbox", "hyper-v", "veth", "vpn", "tap", "wintun",
            "loopback", "docker", "hamachi", "tunnel", "zerotier", "cisco", "pulse", "forti", "meraki",
            "anyconnect", "u2020", "radmin vpn", "wsl", "tailscale", "tenda", "anydesk"
        })
        {
            if (text.Contains(item))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// ConnectCallback основного обработчика.
    ///
    /// Разрешает имя (с учётом DNS подходящего адаптера), затем пробует
    /// подключиться через этот адаптер. Если это не удалось, такие попытки
    /// отключаются на время NegativeCacheTtl. Далее — прямое подключение
    /// к каждому адресу и, наконец, подключение по DnsEndPoint.
    /// </summary>
    private static async ValueTask<Stream?> ConnectCallback(
        SocketsHttpConnectionContext context, CancellationToken cancellationToken)
    {
        // The adapter is re-scanned on every new connection, so a change of network takes effect
        // on the next connect.
        InterfaceInfo? snapshot = CollectBestNetworkRect();

        DnsEndPoint dnsEndPoint = context.DnsEndPoint;

        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        // This four-second limit covers only name resolution. The connect attempts below take the
        // caller's token, not this source.
        cancellationTokenSource.CancelAfter(TimeSpan.FromSeconds(4.0));

        IPAddress[] dns = await HostResolver.ResolveHostAsync(
            dnsEndPoint.Host, snapshot?.Index, snapshot?.Dns ?? Array.Empty<IPAddress>(),
            cancellationTokenSource.Token);

        InterfaceInfo? value = snapshot;

        // Pinning is tried only when one adapter qualified and resolution returned at least one
        // address. With an empty result, both loops are skipped and only the connect by host name
        // runs.
        if (value != null && dns.Length != 0)
        {
            DateTime now = DateTime.UtcNow;

            // Example: if a failure happened at time T, the deadline is T+2 min. A connect at T+1
            // min skips pinning, and one at T+2 min tries it again.
            if (now.Ticks >= Interlocked.Read(in Ipv4FallbackHandler.fallbackValidUntilTicks))
            {
                // Попытка через выбранный адаптер.
                Stream? stream = await Ipv4FallbackHandler.ConnectWithRectIgnoreFailures(dns, dnsEndPoint.Port, value.Index, cancellationToken);

                if (stream != null)
                {
                    return stream;
                }

                // Reached only when no IPv4 address connected within its 3 s window. Cancellation
                // by the caller is rethrown inside the helper instead.
                DateTime time = DateTime.UtcNow + Ipv4FallbackHandler.NegativeCacheTtl;
                Interlocked.Exchange(ref fallbackValidUntilTicks, time.Ticks);

                FileLogger.LogWarning(
                    StringTable.asW(),
                    StringTable.GetString6506(),
                    null,
                    null);
            }
        }

        // Tries every resolved address, whatever its family, for up to 5 s each. A failure moves
        // to the next address unless the caller cancelled. Two dead addresses can cost up to 10 s
        // before the last step.
        foreach (IPAddress ip in dns)
        {
            var internalCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            try
            {
                internalCts.CancelAfter(Ipv4FallbackHandler.PrimaryConnectTimeout);

                Socket socket = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp)
                {
                    NoDelay = true
                };

                try
                {
                    await socket.ConnectAsync(new IPEndPoint(ip, dnsEndPoint.Port), internalCts.Token);

                    return new NetworkStream(socket, ownsSocket: true);
                }
                catch
                {
                    socket.Dispose();

                    // Only the caller's cancellation stops the loop. A per-attempt timeout or a
                    // refused connection is swallowed here.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        throw;
                    }
                }
            }
            finally
            {
                internalCts.Dispose();
            }
        }

        using CancellationTokenSource fallbackTimeoutCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // This last attempt lets the socket resolve and connect by host name itself. Any failure
        // here propagates to the handler.
        fallbackTimeoutCancellationTokenSource.CancelAfter(PrimaryConnectTimeout);

        try
        {
            Socket fallbackSocket = new Socket(SocketType.Stream, ProtocolType.Tcp)
            {
                NoDelay = true
            };
            try
            {
                await fallbackSocket.ConnectAsync(dnsEndPoint, fallbackTimeoutCancellationTokenSource.Token);

                return new NetworkStream(fallbackSocket, ownsSocket: true);
            }
            catch
            {
                fallbackSocket.Dispose();
                // The socket is disposed before rethrowing, because no stream took ownership of
                // it.
                throw;
            }
        }
        finally
        {
            fallbackTimeoutCancellationTokenSource.Dispose();
        }
    }
    /// <summary>
    /// Последовательно (sequential) пробует подключиться к каждому IPv4 адресу
    /// через указанный интерфейс, с коротким таймаутом на каждую попытку.
    /// Возвращает первый удачный сокет или null.
    /// </summary>
    static async Task<Stream?> ConnectWithRectIgnoreFailures(
        IPAddress[] addresses, int port, int interfaceIndex, CancellationToken cancellationToken)
    {
        using IEnumerator<IPAddress> enumerator = addresses.Where(
            static address => address.AddressFamily == AddressFamily.InterNetwork).GetEnumerator();

        // The filter keeps only IPv4 addresses, so an IPv6-only result returns null without any
        // attempt.
        while (enumerator.MoveNext())
        {
            IPAddress address = enumerator.Current;
            using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            // Each address gets its own linked source, so one timeout does not cancel the
            // following addresses.
            cancellationTokenSource.CancelAfter(Ipv4FallbackHandler.FallbackConnectTimeout);

            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
            {
                NoDelay = true
            };

            try
            {
                // Before connecting, sets an IP-level option carrying the adapter index converted
                // to network byte order. If setting it throws, the catch handles that like a
                // failed connect.
                socket.SetSocketOption(SocketOptionLevel.IP, (SocketOptionName)31,
                    IPAddress.HostToNetworkOrder(interfaceIndex));

                await socket.ConnectAsync(new IPEndPoint(address, port), cancellationTokenSource.Token);

                return new NetworkStream(socket, ownsSocket: true);
            }
            catch
            {
                socket.Dispose();

                // Cancellation by the caller is rethrown. Any other failure is swallowed, so the
                // method reports general failure only by returning null.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw;
                }
            }
        }

        // Null here means no IPv4 address connected, and it causes the caller to start the
        // negative cache.
        return null;
    }

    /// <summary>
    /// Holds a detached copy of a request so that one request can be rebuilt and sent again. Header
    /// values are copied into new arrays when captured.
    /// </summary>
    private sealed class RequestSnapshot
    {
        HttpMethod method = HttpMethod.Get;
        Uri? requestUri;
        Version version = HttpVersion.Version11;
        HttpVersionPolicy httpVersionPolicy;
        List<KeyValuePair<string, IEnumerable<string>>> headers = new List<KeyValuePair<string, IEnumerable<string>>>();
        List<KeyValuePair<string, IEnumerable<string>>> contentHeaders = new List<KeyValuePair<string, IEnumerable<string>>>();

        byte[]? content;
        /// <summary>
        /// Создаёт копию запроса (Method + содержимое + заголовки),
        /// чтобы fallback тоже отправлял корректный запрос.
        /// </summary>
        public static async Task<RequestSnapshot> CaptureAsync(
            HttpRequestMessage requestMessage, CancellationToken cancellationToken)
        {
            // Reads the whole body into memory. A null body leaves content null and contentHeaders
            // as an empty list.
            var requestScope = new RequestSnapshot()
            {
                method = requestMessage.Method,
                requestUri = requestMessage.RequestUri,
                version = requestMessage.Version,
                httpVersionPolicy = requestMessage.VersionPolicy,
                headers = requestMessage.Headers.Select(
                    static header => new KeyValuePair<string, IEnumerable<string>>(header.Key, header.Value.ToArray())).ToList()
            };

            if (requestMessage.Content != null)
            {
                RequestSnapshot scope = requestScope;

                scope.content = await requestMessage.Content.ReadAsByteArrayAsync(
                    cancellationToken);

                // One content header, whose name comes from StringTable.Bvf(), is dropped by
                // case-insensitive comparison. Every other content header is copied.
                requestScope.contentHeaders =requestMessage.Content.Headers.Where(static header => !string.Equals(header.Key, StringTable.Bvf(), StringComparison.OrdinalIgnoreCase)).Select(static header => new KeyValuePair<string, IEnumerable<string>>(header.Key, header.Value.ToArray())).ToList();
            }

            return requestScope;
        }

        /// <summary>
        /// Восстанавливает HttpRequestMessage из сохранённых данных,
        /// полезно для повторного вызова и fallback.
        /// </summary>
        public HttpRequestMessage ToRequestMessage()
        {
            // Each call builds a new message and, when there is a body, new ByteArrayContent over
            // the same captured byte array, so it can be called once per send.
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(method, requestUri)
            {
                Version =  version,
                VersionPolicy =  httpVersionPolicy
            };

            foreach ( var header in headers) 
            {
                
                // Headers are added without validation, so captured values go back exactly as they
                // were stored.
                httpRequestMessage.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            // A zero-length body is still non-null, so it is restored as empty content together
            // with its headers.
            if (content != null)
            {
                var byteArrayContent = new ByteArrayContent(content);

                foreach (var header in contentHeaders)
                {
                    byteArrayContent.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }

                httpRequestMessage.Content = byteArrayContent;
            }

            return httpRequestMessage;
        }
    }
}
