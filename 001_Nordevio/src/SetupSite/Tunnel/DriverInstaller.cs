using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ApiClient;
using Nordevio.Client.Services;

namespace Tunnel
{
    /// <summary>The tunnel driver's SDK library (wgbooster.dll) as the client finds and loads it.</summary>
    public static class DriverInstaller
    {
        public static Task<string?> GetDriverPathAsync() => Task.Run(WireSockSdkNative.ResolveInstalledDllPath);

        /// <summary>The library is there, loads, and exports the SDK's entry points.</summary>
        public static async Task<bool> VerifyDriverAsync()
        {
            string? path = await GetDriverPathAsync();
            if (path == null || !NativeLibrary.TryLoad(path, out IntPtr library))
            {
                return false;
            }

            return NativeLibrary.TryGetExport(library, nameof(WireSockSdkNative.wgbp_get_handle), out _)
                && NativeLibrary.TryGetExport(library, nameof(WireSockSdkNative.wgbp_create_tunnel_from_file_w), out _);
        }
    }

    /// <summary>The installed WireSock files: present and Authenticode-signed, and their install.</summary>
    public static class DriverInstaller2
    {
        private static readonly Guid VerifyActionGenericV2 = new("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        public static async Task<(bool Present, bool SignatureOk)> VerifyDriverFilesAsync()
        {
            string? path = await DriverInstaller.GetDriverPathAsync();
            return path == null ? (false, false) : (true, await Task.Run(() => IsSigned(path)));
        }

        /// <summary>Downloads and runs the WireSock installer; the SDK's path once it is found, else null.</summary>
        public static async Task<string?> InstallDriverAsync(string logCategory)
        {
            int exitCode = await RemovalTasks.DownloadAndInstallAsync();
            SdkStatus status = RemovalTasks.GetInstallStatus();
            FileLogger.LogWarning(logCategory, "driver_install", $"exit={exitCode} sdk={status.SdkFound} adapter={status.AdapterFound}", null);
            return status.SdkFound ? status.SdkPath : null;
        }

        private static bool IsSigned(string path)
        {
            IntPtr pathText = Marshal.StringToHGlobalUni(Path.GetFullPath(path));
            var file = new WinTrustFileInfo { Size = (uint)Marshal.SizeOf<WinTrustFileInfo>(), FilePath = pathText };
            IntPtr fileInfo = Marshal.AllocHGlobal(Marshal.SizeOf<WinTrustFileInfo>());
            try
            {
                Marshal.StructureToPtr(file, fileInfo, false);
                var data = new WinTrustData { Size = (uint)Marshal.SizeOf<WinTrustData>(), UiChoice = 2, UnionChoice = 1, File = fileInfo, StateAction = 1 };
                bool trusted = WinVerifyTrust(IntPtr.Zero, VerifyActionGenericV2, ref data) == 0;
                data.StateAction = 2;
                WinVerifyTrust(IntPtr.Zero, VerifyActionGenericV2, ref data);
                return trusted;
            }
            catch
            {
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(fileInfo);
                Marshal.FreeHGlobal(pathText);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustFileInfo
        {
            public uint Size;
            public IntPtr FilePath;
            public IntPtr FileHandle;
            public IntPtr KnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public uint Size;
            public IntPtr PolicyCallbackData;
            public IntPtr SipClientData;
            public uint UiChoice;
            public uint RevocationChecks;
            public uint UnionChoice;
            public IntPtr File;
            public uint StateAction;
            public IntPtr StateData;
            public IntPtr UrlReference;
            public uint ProviderFlags;
            public uint UiContext;
            public IntPtr SignatureSettings;
        }

        [DllImport("wintrust.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr window, [MarshalAs(UnmanagedType.LPStruct)] Guid action, ref WinTrustData data);
    }
}
