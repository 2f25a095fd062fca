using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Tunnel
{
    // ─── ProcessPortFilter ────────────────────────────────────────────────
    // Maintains cached maps of local UDP and TCP port → owning process by polling
    // GetExtendedUdpTable / GetExtendedTcpTable. Checking if a packet belongs to an allowed process
    // is a dictionary lookup instead of a process query per packet.
    //
    // A cache miss triggers an asynchronous refresh at most every 200 ms.
    // With the warm flag set, a miss instead refreshes the matching table synchronously
    // and looks the port up again.
    internal sealed class ProcessPortFilter
    {
        /// <summary>Enumerates active IPv4 UDP endpoints together with their owning process ID.</summary>
        /// <param name="pTable">Caller-allocated output buffer.</param>
        /// <param name="pdwSize">In/out buffer size; the native API updates it to the required byte count on insufficient-buffer failures.</param>
        /// <param name="bOrder">When <see langword="true"/>, sorts the returned rows before copying them out.</param>
        /// <param name="ulAf">Address family (e.g. 2 for AF_INET).</param>
        /// <param name="TableClass">Specifies the type of table (e.g. UDP_TABLE_OWNER_PID).</param>
        /// <param name="Reserved">Reserved for future use — must be 0.</param>
        /// <returns>0 on success; 122 (ERROR_INSUFFICIENT_BUFFER) if buffer is too small.</returns>
        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern uint GetExtendedUdpTable(
            nint pTable,
            ref int pdwSize,
            [MarshalAs(UnmanagedType.Bool)] bool bOrder,
            int ulAf,
            int TableClass,
            uint Reserved);

        /// <summary>Enumerates active IPv4 TCP endpoints together with their owning process ID.</summary>
        /// <param name="pTable">Caller-allocated output buffer.</param>
        /// <param name="pdwSize">In/out buffer size; the native API updates it to the required byte count on insufficient-buffer failures.</param>
        /// <param name="bOrder">When <see langword="true"/>, sorts the returned rows before copying them out.</param>
        /// <param name="ulAf">Address family (e.g. 2 for AF_INET).</param>
        /// <param name="TableClass">Specifies the type of table (e.g. TCP_TABLE_OWNER_PID_ALL).</param>
        /// <param name="Reserved">Reserved for future use — must be 0.</param>
        /// <returns>0 on success; 122 (ERROR_INSUFFICIENT_BUFFER) if buffer is too small.</returns>
        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern uint GetExtendedTcpTable(
            nint pTable,
            ref int pdwSize,
            [MarshalAs(UnmanagedType.Bool)] bool bOrder,
            int ulAf,
            int TableClass,
            uint Reserved);

        // Current process ID, used to detect when a local port is owned by this process.
        private readonly int m_procId = Environment.ProcessId;

        /// <summary>
        /// Names are stored without ".exe" and compared case-insensitively, matching
        /// Process.ProcessName, which omits the extension.
        /// </summary>
        private readonly HashSet<string> m_allowedNames;
        private readonly bool m_includeSelf;

        // Cached UDP port → PID map, refreshed periodically.
        private readonly ConcurrentDictionary<ushort, uint> m_udpPortPid = new();

        // Cached TCP port → PID map, refreshed periodically.
        private readonly ConcurrentDictionary<ushort, uint> m_tcpPortPid = new();

        // Caches is-allowed verdict per PID so we avoid repeated Process.GetProcessById calls.
        private readonly ConcurrentDictionary<uint, (bool Allowed, long At)> m_pidResult = new();

        private long                                m_lastRefreshTicks;               // TickCount64 of last full refresh
        /// <summary>
        /// Set by CompareExchange in IsTargetPort and cleared by RefreshCache.
        /// </summary>
        private long                                m_refreshing;                      // 0 or 1, guards one concurrent refresh

        /// <summary>Builds the set of allowed process names (trimmed, empty ones dropped, without ".exe").</summary>
        public ProcessPortFilter(IEnumerable<string> processNames, bool includeSelf = false)
        {
            m_allowedNames = new HashSet<string>(
                processNames.Select(static p => p.Trim()).Where(static p => p.Length > 0)
                            .Select(static p => p.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)
                                ? p[..^4] : p),
                StringComparer.OrdinalIgnoreCase);
            m_includeSelf = includeSelf;
        }

        // ─── Hot path ─────────────────────────────────────────────────────

        /// <summary>
        /// Returns whether the local UDP or TCP port belongs to an allowed process.
        /// Costs a TryGetValue on a warm cache. Background refresh keeps the cache current.
        /// </summary>
        public bool IsTargetPort(ushort localPort, bool tcp = false, bool warm = false)
        {
            // An empty allow list matches nothing and never starts a refresh.
            if (m_allowedNames.Count == 0) return false;
            var table = tcp ? m_tcpPortPid : m_udpPortPid;
            if (!table.TryGetValue(localPort, out uint pid))
            {
                long now = Environment.TickCount64;
                // Warm path refreshes the matching table synchronously and looks the port up again.
                // Otherwise only trigger a background refresh of stale tables.
                if (!warm)
                {
                    // The refresh runs at most once per 200 ms, and the CAS lets only one run at a
                    // time. The missing port still returns false, so a new socket's first packets
                    // go unmatched until the refresh lands.
                    if (now - Interlocked.Read(ref m_lastRefreshTicks)
                        >= 200 && Interlocked.CompareExchange(ref m_refreshing, 1, 0) == 0)
                        _ = Task.Run(RefreshCache);
                    return false;
                }
                else
                {
                    // Blocks the caller on a native table query. Only the requested table is
                    // refreshed, and the throttle timestamp is not updated.
                    RefreshTable(tcp);
                    if (!table.TryGetValue(localPort, out pid)) return false;
                }
            }
            return IsAllowedPid(pid);
        }

        /// <summary>
        /// Returns whether the supplied PID belongs to an allowed process.
        /// </summary>
        public bool IsTargetPid(uint pid)
        {
            return IsAllowedPid(pid);
        }

        // ─── Internal ─────────────────────────────────────────────────────

        /// <summary>
        /// Validates that a PID belongs to one of the allowed process names.
        /// Returns early for PID 0 and, unless included, our own PID, and caches results for 5 s.
        /// </summary>
        private bool IsAllowedPid(uint pid)
        {
            if (pid == 0) return false;                                       // PID 0 = kernel idle, no process
            if (pid == (uint)m_procId && !m_includeSelf) return false;       // Skip our own process

            // Check the per-PID verdict cache first
            long now = Environment.TickCount64;
            // Verdicts live for 5 s. A PID reused by another process within that window keeps the
            // old verdict.
            if (m_pidResult.TryGetValue(pid, out var cached) && (now - cached.At) < 5_000)
                return cached.Allowed;

            bool allowed = false;
            try
            {
                // Throws when the PID no longer exists. Reading the name can also throw for
                // inaccessible processes.
                using var p = Process.GetProcessById((int)pid);           // Throws if PID no longer exists
                allowed = m_allowedNames.Contains(p.ProcessName);         // Strip .exe suffix already done at init
            }
            catch { }                                                     // Process gone or inaccessible — not allowed

            // Negative verdicts are cached too, so a failing lookup is not retried for 5 s.
            m_pidResult[pid] = (allowed, now);
            return allowed;
        }

        /// <summary>
        /// Forces a synchronous refresh of both UDP and TCP caches with no time guard.
        /// </summary>
        public void RefreshAll()
        {
            // The timestamp is stamped before the refresh so that misses during a slow refresh do
            // not queue another one.
            Interlocked.Exchange(ref m_lastRefreshTicks, Environment.TickCount64);
            RefreshTable(false);
            RefreshTable(true);
        }

        private void RefreshTable(bool tcp)
        {
            long st = Stopwatch.GetTimestamp();
            var snapshot = CaptureTable(tcp);
            var elapsed = Stopwatch.GetElapsedTime(st);
            // Slow queries are only counted, in the static counter shared by all instances.
            if(elapsed.TotalMilliseconds > 10)
            {
                Interlocked.Increment(ref SlowRefreshCount);
            }
            
            // A failed capture leaves the previous map untouched rather than emptying it.
            if (snapshot == null)
                return;

            var target = tcp ? m_tcpPortPid : m_udpPortPid;

            // Upsert first and remove stale keys after, so readers never see a port missing
            // mid-refresh. Keys is a snapshot, so removing while iterating is allowed.
            foreach (var kv in snapshot)
                target[kv.Key] = kv.Value;
            foreach (var key in target.Keys)
            {
                if (!snapshot.ContainsKey(key))
                    target.TryRemove(key, out _);
            }
        }

        // Calls GetExtendedTcpTable or GetExtendedUdpTable twice (first to get required buffer size,
        // then to fill it). Retries up to 3 times in case the table grows between the two calls.
        // Returns null on any OS error.
        private static Dictionary<ushort, uint>? CaptureTable(bool tcp)
        {
            int size = 0;
            if (tcp)
                GetExtendedTcpTable(IntPtr.Zero, ref size, false, 2, 5, 0);     // size probe
            else
                GetExtendedUdpTable(IntPtr.Zero, ref size, false, 2, 1, 0);     // size probe

            // The TCP row holds state, local address, local port, remote address, remote port and
            // PID. The UDP row holds local address, local port and PID.
            int stride = tcp ? 24 : 12;     // TcpRow = 6×4=24 bytes, UdpRow = 3×4=12 bytes
            int pidOffset = tcp ? 20 : 8;     // Offset of owningPid within the row struct
            int portOffset = tcp ? 8 : 4;     // Offset of localPort within the row struct

            // A zero size from the probe skips the loop and returns null.
            for (int attempt = 0; attempt < 3 && size > 0; attempt++)           // Retry if table grows during copy
            {
                IntPtr buf = Marshal.AllocHGlobal(size);
                try
                {
                    uint err = tcp
                        ? GetExtendedTcpTable(buf, ref size, false, 2, 5, 0)
                        : GetExtendedUdpTable(buf, ref size, false, 2, 1, 0);

                    // The native call has already set size to the required count. The extra 4096
                    // bytes leave slack for growth, and finally frees buf before the next attempt.
                    if (err == 122) { size += 4096; continue; }  // ERROR_INSUFFICIENT_BUFFER — expand and retry
                    if (err != 0) return null;                        // Other OS failure

                    // The first DWORD is the row count, and rows start at offset 4.
                    int count = Marshal.ReadInt32(buf);
                    var result = new Dictionary<ushort, uint>(count);

                    for (int i = 0; i < count; i++)
                    {
                        IntPtr row = buf + 4 + i * stride;                                // Skip dwNumEntries header

                        int rp = Marshal.ReadInt32(row, portOffset);
                        // The port sits in the low 16 bits in network order. For example, 0xBB01
                        // becomes 0x01BB (443).
                        ushort hostPort = (ushort)(((rp & 0xFF) << 8) | ((rp >> 8) & 0xFF));   // Network byte order → host

                        uint pid = (uint)Marshal.ReadInt32(row, pidOffset);
                        // When a port appears on several rows, the last row wins.
                        result[hostPort] = pid;
                    }
                    return result;
                }
                finally { Marshal.FreeHGlobal(buf); }
            }
            // Reached after three insufficient-buffer results.
            return null;
        }

        // ─── Background cache refresh ─────────────────────────────────────
        // Runs a full refresh, then clears the atomic guard, allowing future refreshes.
        private void RefreshCache()
        {
            // The guard is cleared even if the refresh throws, so later misses can start a new
            // refresh.
            try { RefreshAll(); }
            finally { Volatile.Write(ref m_refreshing, 0); }
        }

        /// <summary>
        /// Static and shared across instances. It is incremented atomically.
        /// </summary>
        public static long SlowRefreshCount;
    }
}
