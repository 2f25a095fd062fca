using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Resources;

namespace App.Multimedia
{
    public static class MachineIdentity
    {
        static readonly object SyncRoot = new();
        static Dictionary<string, object> cachedIdentifiers;
        const string TrialUsedByValueName = "TrialUsedBy";
        const string RegistryKeyPath = @"Software\Nordevio";
        const string InstallIdValueName = "InstallId";

        [DllImport("kernel32.dll", EntryPoint = "GetSystemFirmwareTable", SetLastError = true)]
        static extern uint GetSystemFirmwareTable(uint provider, uint tableId, nint buffer, uint bufferSize);

        public static Dictionary<string, object> GetIdentifiers()
        {
            lock (SyncRoot)
            {
                if (cachedIdentifiers != null)
                {
                    return cachedIdentifiers;
                }

                Dictionary<string, object> identifiers = new();
                try
                {
                    identifiers[StringTable.LoadString5419()] = ReadFirmwareIdentifiers();
                }
                catch
                {
                    identifiers[StringTable.LoadString5419()] = Array.Empty<string>();
                }

                try
                {
                    string installId = GetOrCreateInstallId();
                    if (installId != null)
                    {
                        identifiers[StringTable.LoadString5420()] = HashIdentifier(StringTable.LoadString5420(), installId);
                    }
                }
                catch
                {
                }

                try
                {
                    string storedGuid = ReadStoredGuid();
                    if (storedGuid != null)
                    {
                        identifiers[StringTable.LoadString5421()] = storedGuid;
                    }
                }
                catch
                {
                }

                cachedIdentifiers = identifiers;
                return identifiers;
            }
        }

        public static void StoreIdentifier(string value)
        {
            try
            {
                System.Guid guid;
                if (!Guid.TryParse(value, out guid))
                {
                    return;
                }

                string normalized = guid.ToString(StringTable.LoadString5422()).ToLowerInvariant();
                lock (SyncRoot)
                {
                    string stored = ReadStoredGuid() ?? normalized;
                    foreach (string path in GetGuidFilePaths())
                    {
                        WriteGuidFile(path, stored);
                    }

                    WriteRegistryValue(Registry.CurrentUser, StringTable.LoadString5423(), stored);
                    WriteRegistryValue(Registry.LocalMachine, StringTable.LoadString5423(), stored);
                    cachedIdentifiers = null;
                }
            }
            catch
            {
            }
        }

        static string[] GetGuidFilePaths()
        {
            return GetInstallIdFilePaths().Select(path => Path.Combine(Path.GetDirectoryName(path), StringTable.BqS())).ToArray();
        }

        static string ReadStoredGuid()
        {
            string guid = null;
            foreach (string path in GetGuidFilePaths())
            {
                guid ??= ReadGuidFile(path);
            }

            guid ??= ReadGuidFromRegistry(Registry.CurrentUser);
            guid ??= ReadGuidFromRegistry(Registry.LocalMachine);
            return guid;
        }

        static string ReadGuidFile(string path)
        {
            try
            {
                return File.Exists(path) && Guid.TryParse(File.ReadAllText(path).Trim(), out var guid) ? guid.ToString(StringTable.LoadString5422()).ToLowerInvariant() : null;
            }
            catch
            {
                return null;
            }
        }

        static string ReadGuidFromRegistry(RegistryKey root)
        {
            try
            {
                using RegistryKey key = root.OpenSubKey(StringTable.LoadString5424());
                return Guid.TryParse(key?.GetValue(StringTable.LoadString5423())?.ToString()?.Trim(), out var guid) ? guid.ToString(StringTable.LoadString5422()).ToLowerInvariant() : null;
            }
            catch
            {
                return null;
            }
        }

        static void WriteRegistryValue(RegistryKey root, string name, string value)
        {
            try
            {
                using RegistryKey key = root.CreateSubKey(StringTable.LoadString5424());
                if (key?.GetValue(name)?.ToString() == value)
                {
                    return;
                }

                key?.SetValue(name, value, RegistryValueKind.String);
            }
            catch
            {
            }
        }

        static void WriteGuidFile(string path, string value)
        {
            try
            {
                if (File.Exists(path) && File.ReadAllText(path).Trim() == value)
                {
                    return;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(path));
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                }

                File.WriteAllText(path, value);
                File.SetAttributes(path, FileAttributes.Hidden | FileAttributes.System);
            }
            catch
            {
            }
        }

        static string[] ReadFirmwareIdentifiers()
        {
            byte[] table = ReadSmbiosTable();
            if (table == null)
            {
                return Array.Empty<string>();
            }

            List<string> identifiers = new();
            int offset = 0;
            while (offset + 4 <= table.Length)
            {
                byte type = table[offset];
                byte length = table[offset + 1];
                if (length < 4 || offset + length > table.Length)
                {
                    break;
                }

                List<string> strings = new();
                int position = offset + length;
                for (; position < table.Length; position++)
                {
                    if (table[position] == 0)
                    {
                        position++;
                        break;
                    }

                    int start = position;
                    for (; position < table.Length && table[position] != 0; position++)
                    {
                    }

                    strings.Add(Encoding.ASCII.GetString(table, start, position - start));
                }

                if (strings.Count == 0 && position < table.Length && table[position] == 0)
                {
                    position++;
                }

                if (type == 1 && length >= 25)
                {
                    byte[] uuid = new byte[16];
                    Array.Copy(table, offset + 8, uuid, 0, 16);
                    if (IsMeaningfulUuid(uuid))
                    {
                        identifiers.Add(HashIdentifier(StringTable.LoadString5425(), Convert.ToHexString(uuid)));
                    }
                }
                else if (type == 2)
                {
                    string serial = GetSmbiosString(7, table, length, offset, strings);
                    if (IsMeaningfulSerial(serial))
                    {
                        identifiers.Add(HashIdentifier(StringTable.LoadString5426(), serial));
                    }
                }
                else if (type == 127)
                {
                    break;
                }

                offset = position;
            }

            return identifiers.Distinct().Take(4).ToArray();
        }

        static bool IsMeaningfulUuid(byte[] uuid)
        {
            return uuid.Any(value => value != 0) && uuid.Any(value => value != byte.MaxValue);
        }

        static bool IsMeaningfulSerial(string serial)
        {
            if (string.IsNullOrWhiteSpace(serial) || serial.Length < 4)
            {
                return false;
            }

            string normalized = serial.Trim().ToLowerInvariant();
            return !new string[]
            {
                StringTable.LoadString5427(),
                StringTable.LoadString5428(),
                StringTable.LoadString5429(),
                StringTable.LoadString5430(),
                StringTable.LoadString5431(),
                StringTable.pg(),
                StringTable.LoadCachedString732(),
                StringTable.LoadString5432(),
                StringTable.LoadString5433(),
                StringTable.LoadString5434(),
                StringTable.LoadString5435(),
                StringTable.LoadString5436(),
                StringTable.LoadString5437(),
                StringTable.asP(),
                StringTable.LoadString5438(),
                StringTable.TextAt12665()
            }.Any(placeholder => normalized == placeholder || normalized.Contains(placeholder)) && !normalized.All(character => character is '0' or 'f' or '-' or '.');
        }

        static byte[] ReadSmbiosTable()
        {
            try
            {
                uint size = GetSystemFirmwareTable(1381190978u, 0u, IntPtr.Zero, 0u);
                if (size < 16u || size > 4194304u)
                {
                    return null;
                }

                nint buffer = Marshal.AllocHGlobal((int)size);
                try
                {
                    if (GetSystemFirmwareTable(1381190978u, 0u, buffer, size) != size)
                    {
                        return null;
                    }

                    byte[] raw = new byte[(int)size];
                    Marshal.Copy(buffer, raw, 0, (int)size);
                    uint length = BitConverter.ToUInt32(raw, 4);
                    if (length == 0u || (ulong)(8u + length) > (ulong)raw.Length)
                    {
                        return null;
                    }

                    byte[] table = new byte[(int)length];
                    Array.Copy(raw, 8L, table, 0L, length);
                    return table;
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            catch
            {
                return null;
            }
        }

        static string[] GetInstallIdFilePaths()
        {
            return new string[]
            {
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringTable.TextAt624(), StringTable.LoadString5439()),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), StringTable.TextAt624(), StringTable.LoadString5439()),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.LoadString5440(), StringTable.LoadString5441(), StringTable.LoadString5439())
            };
        }

        static string GetOrCreateInstallId()
        {
            string installId = null;
            foreach (string path in GetInstallIdFilePaths())
            {
                installId ??= ReadInstallIdFile(path);
            }

            installId ??= ReadInstallIdFromRegistry(Registry.CurrentUser);
            installId ??= ReadInstallIdFromRegistry(Registry.LocalMachine);
            installId ??= Guid.NewGuid().ToString(StringTable.atA());
            foreach (string path in GetInstallIdFilePaths())
            {
                WriteInstallIdFile(path, installId);
            }

            WriteInstallIdToRegistry(Registry.CurrentUser, installId);
            WriteInstallIdToRegistry(Registry.LocalMachine, installId);
            return installId;
        }

        static bool IsInstallId(string value)
        {
            return value != null && value.Length == 32 && value.All(Uri.IsHexDigit);
        }

        static string ReadInstallIdFile(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }

                string content = File.ReadAllText(path).Trim();
                return IsInstallId(content) ? content.ToLowerInvariant() : null;
            }
            catch
            {
                return null;
            }
        }

        static void WriteInstallIdFile(string path, string installId)
        {
            try
            {
                if (ReadInstallIdFile(path) == installId)
                {
                    return;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(path));
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                }

                File.WriteAllText(path, installId);
                File.SetAttributes(path, FileAttributes.Hidden | FileAttributes.System);
            }
            catch
            {
            }
        }

        static string ReadInstallIdFromRegistry(RegistryKey root)
        {
            try
            {
                using RegistryKey key = root.OpenSubKey(StringTable.LoadString5424());
                string value = key?.GetValue(StringTable.BAR())?.ToString()?.Trim();
                return IsInstallId(value) ? value.ToLowerInvariant() : null;
            }
            catch
            {
                return null;
            }
        }

        static void WriteInstallIdToRegistry(RegistryKey root, string installId)
        {
            try
            {
                if (ReadInstallIdFromRegistry(root) == installId)
                {
                    return;
                }

                using RegistryKey key = root.CreateSubKey(StringTable.LoadString5424());
                key?.SetValue(StringTable.BAR(), installId, RegistryValueKind.String);
            }
            catch
            {
            }
        }

        static string HashIdentifier(string kind, string value)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(StringTable.LoadString5443() + kind + StringTable.dq() + value.Trim().ToLowerInvariant()))).ToLowerInvariant();
        }

        static string GetSmbiosString(int index, byte[] table, int length, int offset, List<string> strings)
        {
            if (index >= length)
            {
                return null;
            }

            byte number = table[offset + index];
            return number < 1 || number > strings.Count ? null : strings[number - 1].Trim();
        }
    }
}
