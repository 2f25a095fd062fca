using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace App.Multimedia
{
    /// <summary>What one RAM clean did: the processes trimmed and the working-set bytes they gave back.</summary>
    public sealed record MetricsSnapshot(int ProcessesTrimmed, long FreedBytes);

    /// <summary>Trims the working sets of the other running processes, sparing the allow list.</summary>
    public static class RamCleaner
    {
        [DllImport("psapi.dll", SetLastError = true)]
        private static extern bool EmptyWorkingSet(nint processHandle);

        public static Task<MetricsSnapshot> CleanAsync(IEnumerable<string> allowList)
        {
            return Task.Run(() =>
            {
                int trimmed = 0;
                long freed = 0;
                foreach (var process in Targets(allowList))
                {
                    using (process)
                    {
                        try
                        {
                            long before = process.WorkingSet64;
                            if (!EmptyWorkingSet(process.Handle))
                                continue;
                            process.Refresh();
                            trimmed++;
                            freed += Math.Max(0, before - process.WorkingSet64);
                        }
                        catch (Exception ex) when (ex is Win32Exception or InvalidOperationException)
                        {
                        }
                    }
                }
                return new MetricsSnapshot(trimmed, freed);
            });
        }

        /// <summary>Every running process except this one and those whose name is on the allow list.</summary>
        internal static List<Process> Targets(IEnumerable<string> allowList)
        {
            var allowed = new HashSet<string>(allowList, StringComparer.OrdinalIgnoreCase);
            var targets = new List<Process>();
            foreach (var process in Process.GetProcesses())
            {
                if (process.Id == Environment.ProcessId || allowed.Contains(process.ProcessName))
                    process.Dispose();
                else
                    targets.Add(process);
            }
            return targets;
        }
    }
}
