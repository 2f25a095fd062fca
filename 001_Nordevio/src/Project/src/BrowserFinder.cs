using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ApiClient;
using Microsoft.Win32;
using Resources;

namespace App.Multimedia;

public static class BrowserFinder
{
    private const int MaxDirs = 300;
    private const int MaxScanDirs = 3;
    private const int MaxIndexDepth = 6;
    private const int MaxIndexFilesPerDir = 30_000;
    private const int MaxIndexScanDirs = 250;
    private const int MaxIndexScanDepth = 3;
    private static readonly TimeSpan IndexTtl = TimeSpan.FromMinutes(10);
    private static readonly TimeSpan CrawlWalkBudget = TimeSpan.FromSeconds(6);
    private static readonly TimeSpan IndexBuildBudget = TimeSpan.FromSeconds(120);
    private static readonly ConcurrentDictionary<string, (long Ms, string[] Dirs)> Cache =
        new(StringComparer.OrdinalIgnoreCase);

    private static readonly object indexLock = new();
    private static List<BrowserCandidate>? indexDirs;
    private static long indexBuiltMs;
    private static Task? indexBuildTask;

    private static readonly HashSet<string> NoWalkUpDirs = new(StringComparer.OrdinalIgnoreCase)
    {
        StringTable.aXj(), StringTable.aXK(), StringTable.aXk(), StringTable.eH(), StringTable.aXL(), StringTable.rs(),
        StringTable.aXf(), StringTable.TextAt20420(), StringTable.aXl(), StringTable.aXM(), StringTable.aXm(), StringTable.aXN(),
        StringTable.aXn(), StringTable.aXO(), StringTable.aXo(), StringTable.aXP(), StringTable.aXp(), StringTable.aXQ(),
        StringTable.aXq(), StringTable.aXR(), StringTable.aXr(), StringTable.aXS(), StringTable.aXs(),
    };
    private static readonly HashSet<string> DevPathDirs = new(StringComparer.OrdinalIgnoreCase)
    {
        StringTable.aXT(),
    };
    private static readonly string[] DevRepoMarkerFiles =
    {
        StringTable.aXt(), StringTable.aXU(), StringTable.aXu(), StringTable.aXV(), StringTable.aXv(), StringTable.aXW(),
        StringTable.aXw(), StringTable.aXX(), StringTable.aXx(), StringTable.aXY(), StringTable.aXy(), StringTable.aXZ(),
    };
    private static readonly HashSet<string> ExcludedExeNames = new(StringComparer.OrdinalIgnoreCase)
    {
        StringTable.aXz(), StringTable.axA(), StringTable.axa(), StringTable.axB(), StringTable.axb(), StringTable.axC(),
        StringTable.axc(), StringTable.axD(), StringTable.axd(), StringTable.axE(), StringTable.axe(), StringTable.axF(),
        StringTable.axf(),
    };
    private static readonly string[] NonGameDirs =
    {
        StringTable.axG(), StringTable.axg(), StringTable.axH(), StringTable.axh(), StringTable.axI(), StringTable.axi(),
        StringTable.axJ(),
    };
    private static readonly string[] IndexExcludedFragments =
    {
        StringTable.axj(), StringTable.axK(), StringTable.axk(), StringTable.axL(), StringTable.axl(),
    };
    private static readonly string[] IndexExcludedPrefixes =
    {
        StringTable.axM(), StringTable.axm(), StringTable.axH(), StringTable.axN(), StringTable.axn(), StringTable.ns(),
    };

    private static readonly HashSet<string> DefaultBrowserExes = new(StringComparer.OrdinalIgnoreCase)
    {
        StringTable.axO(), StringTable.axo(), StringTable.axP(), StringTable.axp(), StringTable.axQ(),
        StringTable.axq(), StringTable.axR(), StringTable.axr(), StringTable.axS(), StringTable.axs(),
        StringTable.axT(), StringTable.axt(), StringTable.axU(), StringTable.axu(), StringTable.axV(),
    };

    public static bool HasCachedResult(string gameExeName) =>
        !string.IsNullOrEmpty(gameExeName) && Cache.ContainsKey(gameExeName);

    /// <summary>Last resolved result for the given key (empty if unknown).</summary>
    public static string[] GetCachedResult(string gameExeName)
        => !string.IsNullOrEmpty(gameExeName) && Cache.TryGetValue(gameExeName, out var v)
            ? v.Dirs
            : Array.Empty<string>();

    /// <summary>
    /// Executables found in the install folders of the given EXE names, without the requested names themselves,
    /// browsers, system tools and executables currently running from somewhere else.
    /// </summary>
    public static string[] FindInstallPaths(string gameExeName, IReadOnlyCollection<string> knownTitles, CancellationToken cancellationToken = default)
    {
        try
        {
            var names = new HashSet<string>((knownTitles ?? Array.Empty<string>()).Select(Normalize)
                .Where(s => s.Length > 0), StringComparer.OrdinalIgnoreCase);
            if (names.Count == 0 || names.Contains(StringTable.awW()))
                return Array.Empty<string>();

            long now = Environment.TickCount64;
            if (!string.IsNullOrEmpty(gameExeName) && Cache.TryGetValue(gameExeName, out var hit) && now - hit.Ms < IndexTtl.TotalMilliseconds)
                return hit.Dirs;

            var sw = Stopwatch.StartNew();
            var launchers = new HashSet<string>(names.Where(n => !ExcludedExeNames.Contains(n) && !DefaultBrowserExes.Contains(n)), StringComparer.OrdinalIgnoreCase);
            var seeds = launchers.Count == 0 ? new List<string>() : CrawlHitsForExeNames(launchers, cancellationToken);

            var result = new List<string>();
            var seen = new HashSet<string>(names, StringComparer.OrdinalIgnoreCase);
            var walkClock = Stopwatch.StartNew();
            foreach (string seed in seeds)
            {
                if (result.Count >= MaxDirs) break;
                foreach (string exe in ScanFilesInTree(seed, walkClock, cancellationToken))
                {
                    if (result.Count >= MaxDirs) break;
                    if (seen.Add(exe)) result.Add(exe);
                }
            }
            int crawlCount = result.Count;
            var excluded = CollectExcludedExes(result, seeds);
            result = result.Where(n => !excluded.Contains(n)).ToList();
            if (result.Count != crawlCount)
                FileLogger.LogWarning(StringTable.aww(), StringTable.awX(), StringTable.awx() + gameExeName + StringTable.awY() + (crawlCount - result.Count), null);

            var found = result.OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToArray();
            bool cacheable = IndexReady || seeds.Count > 0;
            FileLogger.LogWarning(StringTable.aww(), StringTable.awy(),
                StringTable.awx() + gameExeName + StringTable.awZ() + string.Join(StringTable.awz(), seeds)
                + StringTable.aXA() + found.Length + StringTable.aXa() + sw.ElapsedMilliseconds
                + StringTable.aXB() + (IndexReady ? StringTable.aXb() : StringTable.Mw()), null);
            if (cacheable && !string.IsNullOrEmpty(gameExeName))
                Cache[gameExeName] = (now, found);
            return found;
        }
        catch (OperationCanceledException)
        {
            FileLogger.LogWarning(StringTable.aww(), StringTable.Mx(), StringTable.awx() + gameExeName, null);
            return Array.Empty<string>();
        }
        catch (Exception ex)
        {
            FileLogger.LogError(StringTable.aww(), StringTable.TextAt7147(), StringTable.awx() + gameExeName + StringTable.TextAt7070() + ex.GetType().Name, null);
            return Array.Empty<string>();
        }
    }

    public static IReadOnlyCollection<string> Browsers => DefaultBrowserExes;

    public static bool IsKnownBrowser(string name)
    {
        string n = (name ?? string.Empty).Trim();
        if (n.Length == 0) return false;
        if (!n.EndsWith(StringTable.aXC(), StringComparison.OrdinalIgnoreCase)) n += StringTable.aXC();
        return DefaultBrowserExes.Contains(n);
    }

    /// <summary>
    /// Names to drop: browsers, executables present in the system or Windows folder, and executables
    /// that are running from outside all of the given roots.
    /// </summary>
    private static HashSet<string> CollectExcludedExes(IReadOnlyCollection<string> exeNames, IReadOnlyList<string> roots)
    {
        var excluded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var candidates = new HashSet<string>(exeNames, StringComparer.OrdinalIgnoreCase);
        string systemDir = string.Empty;
        string windowsDir = string.Empty;
        try
        {
            systemDir = Environment.SystemDirectory;
            windowsDir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        }
        catch { }

        foreach (string exe in candidates)
        {
            if (DefaultBrowserExes.Contains(exe)) { excluded.Add(exe); continue; }
            try
            {
                if ((systemDir.Length > 0 && File.Exists(Path.Combine(systemDir, exe)))
                    || (windowsDir.Length > 0 && File.Exists(Path.Combine(windowsDir, exe))))
                {
                    excluded.Add(exe);
                }
            }
            catch { }
        }

        Process[] running;
        try { running = Process.GetProcesses(); }
        catch { return excluded; }
        foreach (Process p in running)
        {
            try
            {
                string exeName = p.ProcessName + StringTable.aXC();
                if (!candidates.Contains(exeName) || excluded.Contains(exeName)) continue;
                string? fileName = p.MainModule?.FileName;
                if (string.IsNullOrEmpty(fileName)) continue;
                if (!roots.Any(d => fileName.StartsWith(d.TrimEnd('\\') + StringTable.aXh(), StringComparison.OrdinalIgnoreCase)))
                    excluded.Add(exeName);
            }
            catch { }
            finally { p.Dispose(); }
        }
        return excluded;
    }

    private static string Normalize(string name)
    {
        string trimmed = (name ?? string.Empty).Trim();
        if (trimmed.Length == 0 || trimmed == StringTable.awW()) return trimmed;
        if (!trimmed.EndsWith(StringTable.aXC(), StringComparison.OrdinalIgnoreCase))
            return trimmed + StringTable.aXC();
        return trimmed;
    }

    public static bool IndexReady => indexDirs != null && Environment.TickCount64 - indexBuiltMs < IndexTtl.TotalMilliseconds;

    private static List<BrowserCandidate>? SnapshotIndex(CancellationToken ct)
    {
        if (IndexReady) return indexDirs;
        lock (indexLock)
            if (indexBuildTask == null || indexBuildTask.IsCompleted)
                indexBuildTask = Task.Run(() => BuildIndex());
        if (indexDirs != null)
            return indexDirs;
        try { indexBuildTask.Wait(TimeSpan.FromSeconds(3), ct); }
        catch (OperationCanceledException) { throw; }
        catch { }
        return indexDirs;
    }

    internal static void BuildIndex(string? steamRoot = null)
    {
        try
        {
            var sw = Stopwatch.StartNew();
            var result = new List<BrowserCandidate>();
            foreach (string root in RegistrySearchRoots(steamRoot))
            {
                if (sw.Elapsed > IndexBuildBudget) break;
                var exeDirs = SearchRegisteredExes(root, CancellationToken.None);
                if (exeDirs.Count > 0)
                    result.Add(new BrowserCandidate(root, exeDirs));
            }
            indexDirs = result;
            indexBuiltMs = Environment.TickCount64;
            FileLogger.LogWarning(StringTable.aww(), StringTable.aXc(), StringTable.aXD() + result.Count + StringTable.aXa() + sw.ElapsedMilliseconds, null);
        }
        catch (Exception ex)
        {
            FileLogger.LogError(StringTable.aww(), StringTable.aXd(), ex.GetType().Name, null);
        }
    }

    /// <summary>Breadth-first walk of <paramref name="from"/>, capped in directories and depth;
    /// maps each .exe file name to the first directory it was found in.</summary>
    private static Dictionary<string, string> SearchRegisteredExes(string from, CancellationToken ct)
    {
        var exeDirs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var queue = new Queue<(string dir, int depth)>();
        queue.Enqueue((from, 0));
        int scanDirsScanned = 0;
        while (queue.Count > 0 && scanDirsScanned < MaxIndexScanDirs)
        {
            ct.ThrowIfCancellationRequested();
            var (dir, depth) = queue.Dequeue();
            scanDirsScanned++;
            try
            {
                foreach (string exe in Directory.EnumerateFiles(dir, StringTable.aXE()))
                    exeDirs.TryAdd(Path.GetFileName(exe), dir);
                if (depth >= MaxIndexScanDepth) continue;
                foreach (string child in Directory.EnumerateDirectories(dir))
                    queue.Enqueue((child, depth + 1));
            }
            catch { }
        }
        return exeDirs;
    }

    /// <summary>Resolves EXE names to install folders: running processes first, then the index.</summary>
    private static List<string> CrawlHitsForExeNames(HashSet<string> names, CancellationToken ct)
    {
        var hits = new List<string>();
        foreach (string path in RunningProcessPaths(names))
        {
            ct.ThrowIfCancellationRequested();
            string? dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
                AddHit(ResolveRootDirectory(dir));
        }
        if (hits.Count > 0) return RemoveNestedDirs(hits);
        foreach (BrowserCandidate g in SnapshotIndex(ct) ?? new List<BrowserCandidate>())
        {
            ct.ThrowIfCancellationRequested();
            string? exeDir = null;
            foreach (string name in names)
            {
                if (g.ExeDirs.TryGetValue(name, out var f)) { exeDir = f; break; }
            }
            if (exeDir != null)
                AddHit(ResolveRootDirectory(exeDir, g.Candidate));
        }
        return RemoveNestedDirs(hits);

        void AddHit(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !IsSearchableDirectory(folder)) return;
            if (!hits.Any(h => string.Equals(h, folder, StringComparison.OrdinalIgnoreCase)))
                hits.Add(folder);
        }
    }

    private static List<string> RemoveNestedDirs(List<string> dirs)
        => dirs.Where(dir => !dirs.Any(other => !ReferenceEquals(other, dir)
            && dir.StartsWith(other.TrimEnd('\\') + StringTable.aXh(), StringComparison.OrdinalIgnoreCase))).ToList();

    private static IEnumerable<string> RunningProcessPaths(HashSet<string> names)
    {
        var paths = new List<string>();
        Process[] all;
        try { all = Process.GetProcesses(); }
        catch { return paths; }
        foreach (var p in all)
        {
            try
            {
                if (!names.Contains(p.ProcessName + StringTable.aXC())) continue;
                string? f = p.MainModule?.FileName;
                if (!string.IsNullOrEmpty(f)) paths.Add(f);
            }
            catch { }
            finally { p.Dispose(); }
        }
        return paths;
    }

    private static IEnumerable<string> RegistrySearchRoots(string? steamRoot)
    {
        foreach (string library in SteamLibraryDirs(steamRoot))
        {
            string common = Path.Combine(library, StringTable.aXf(), StringTable.rs());
            IEnumerable<string> games;
            try { games = Directory.Exists(common) ? Directory.GetDirectories(common) : Array.Empty<string>(); }
            catch { continue; }
            foreach (string game in games) yield return game;
        }
        foreach (var root in InstallRoots()) yield return root;
    }

    private static IEnumerable<string> SteamLibraryDirs(string? root)
    {
        var list = new List<string>();
        try
        {
            using var key = Registry.CurrentUser.OpenSubKey(StringTable.aXe());
            root ??= (key?.GetValue(StringTable.aXF()) as string)?.Replace('/', '\\');
        }
        catch { }
        if (string.IsNullOrEmpty(root) || !Directory.Exists(root)) return list;
        list.Add(root);
        try
        {
            string vdf = Path.Combine(root, StringTable.aXf(), StringTable.aXG());
            if (File.Exists(vdf))
            {
                foreach (Match m in Regex.Matches(File.ReadAllText(vdf), StringTable.aXg()))
                {
                    string folder = m.Groups[1].Value.Replace(StringTable.aXH(), StringTable.aXh());
                    if (Directory.Exists(folder) && !list.Contains(folder, StringComparer.OrdinalIgnoreCase))
                        list.Add(folder);
                }
            }
        }
        catch { }
        return list;
    }

    private static IEnumerable<string> InstallRoots()
    {
        var list = new List<string>();
        foreach (var hive in new[] { (Registry.LocalMachine, StringTable.aXI()), (Registry.LocalMachine, StringTable.aXi()), (Registry.CurrentUser, StringTable.aXI()) })
        {
            try
            {
                using var key = hive.Item1.OpenSubKey(hive.Item2);
                if (key == null) continue;
                foreach (string sub in key.GetSubKeyNames())
                {
                    try
                    {
                        using var s = key.OpenSubKey(sub);
                        string? loc = (s?.GetValue(StringTable.aXJ()) as string)?.Trim().Trim('"');
                        if (!string.IsNullOrEmpty(loc) && Directory.Exists(loc)) list.Add(loc.TrimEnd('\\'));
                    }
                    catch { }
                }
            }
            catch { }
        }
        return list.Distinct(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>Install folder for a hit dir: walks up a few levels, never past <paramref name="floor"/>,
    /// and stops below folders that look like a shared install root.</summary>
    internal static string ResolveRootDirectory(string dir, string? floor = null)
    {
        string root = dir.TrimEnd('\\');
        for (int hops = 0; hops < MaxScanDirs; hops++)
        {
            if (floor != null && string.Equals(root, floor.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase)) break;
            var parent = Directory.GetParent(root);
            if (parent is null || parent.Parent is null) break;
            if (NoWalkUpDirs.Contains(parent.Name) || ParentLooksLikeInstallRoot(parent.FullName, root)) break;
            root = parent.FullName.TrimEnd('\\');
        }
        return root;
    }

    private static bool ParentLooksLikeInstallRoot(string candidateRoot, string fileDir)
    {
        int subdirHits = 0;
        try
        {
            foreach (string child in Directory.EnumerateDirectories(candidateRoot).Take(60))
            {
                if (string.Equals(child.TrimEnd('\\'), fileDir.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase)) continue;
                try
                {
                    if (Directory.EnumerateFiles(child, StringTable.aXE()).Any())
                        if (++subdirHits >= 3) return true;
                }
                catch { }
            }
        }
        catch { return true; }
        return false;
    }

    /// <summary>Whether <paramref name="exeDir"/> may be searched as an install folder.</summary>
    internal static bool IsSearchableDirectory(string exeDir)
    {
        try
        {
            var info = new DirectoryInfo(exeDir);
            if (!info.Exists || info.Parent is null) return false;
            if (NoWalkUpDirs.Contains(info.Name)) return false;
            for (var d = info; d != null; d = d.Parent)
                if (DevPathDirs.Contains(d.Name)) return false;
            foreach (string marker in DevRepoMarkerFiles)
                if (File.Exists(Path.Combine(exeDir, marker))) return false;
            return true;
        }
        catch { return false; }
    }

    /// <summary>Depth-first walk of <paramref name="root"/> that yields the file names of the .exe files found,
    /// within a time budget and a total file cap.</summary>
    internal static IEnumerable<string> ScanFilesInTree(string root, Stopwatch clock, CancellationToken ct)
    {
        var stack = new Stack<(string dir, int depth)>();
        stack.Push((root, 0));
        int fileCount = 0;
        while (stack.Count > 0)
        {
            ct.ThrowIfCancellationRequested();
            if (clock.Elapsed > CrawlWalkBudget) yield break;
            var (cur, depth) = stack.Pop();
            IEnumerable<string> files;
            try { files = Directory.EnumerateFiles(cur, StringTable.aXE()).ToList(); }
            catch { continue; }
            foreach (string exe in files)
            {
                if (++fileCount > MaxIndexFilesPerDir) yield break;
                string f = Path.GetFileName(exe);
                if (IndexExcludedPrefixes.Any(p => f.StartsWith(p, StringComparison.OrdinalIgnoreCase))
                    || IndexExcludedFragments.Any(p => f.Contains(p, StringComparison.OrdinalIgnoreCase)))
                    continue;
                yield return f;
            }
            if (depth >= MaxIndexDepth) continue;
            IEnumerable<string> dirs;
            try { dirs = Directory.EnumerateDirectories(cur).ToList(); }
            catch { continue; }
            foreach (string d in dirs)
            {
                string n = Path.GetFileName(d);
                if (NonGameDirs.Any(pth => n.Contains(pth, StringComparison.OrdinalIgnoreCase))) continue;
                stack.Push((d, depth + 1));
            }
        }
    }

    private sealed record BrowserCandidate(string Candidate, Dictionary<string, string> ExeDirs);
}
