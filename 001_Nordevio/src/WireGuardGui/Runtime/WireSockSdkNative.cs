using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Tunnel;

namespace Nordevio.Client.Services;

/// <summary>
/// The WireSock SDK (wgbooster.dll): one handle per tunnel, created from a WireGuard config file.
/// </summary>
public static class WireSockSdkNative
{
    private const string DllName = "wgbooster.dll";
    private static int _resolverSet;

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void LogCallback(nint message);

    [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
    public static extern IntPtr wgbp_get_handle(IntPtr logCallback, int logLevel, [MarshalAs(UnmanagedType.U1)] bool enableTrace);

    [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool wgbp_create_tunnel_from_file_w(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string configPath);

    [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool wgbp_start_tunnel(IntPtr handle);

    [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool wgbp_stop_tunnel(IntPtr handle);

    [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool wgbp_drop_tunnel(IntPtr handle, [MarshalAs(UnmanagedType.U1)] bool keepNetworkLock);

    [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool wgbp_release_handle(IntPtr handle);

    [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool wgbp_get_tunnel_active(IntPtr handle);

    [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool wg_is_network_lock_active();

    [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
    public static extern void wg_reset_network_lock();

    /// <summary>The installed SDK library, the embedded copy beside the client first.</summary>
    public static string? ResolveInstalledDllPath() => RemovalTasks.GetCandidateSdkPaths().FirstOrDefault(File.Exists);

    /// <summary>Points the imports at the installed library, which is not on the loader's search path.</summary>
    public static void EnsureResolver()
    {
        if (Interlocked.Exchange(ref _resolverSet, 1) != 0)
        {
            return;
        }

        NativeLibrary.SetDllImportResolver(typeof(WireSockSdkNative).Assembly, Resolve);
    }

    private static IntPtr Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
    {
        if (!string.Equals(libraryName, DllName, StringComparison.OrdinalIgnoreCase))
        {
            return IntPtr.Zero;
        }

        string? path = ResolveInstalledDllPath();
        return path != null && NativeLibrary.TryLoad(path, out IntPtr handle) ? handle : IntPtr.Zero;
    }
}

public sealed class WireSockUnavailableException : Exception
{
    public WireSockUnavailableException(Exception innerException)
        : base(innerException.Message, innerException)
    {
    }
}
