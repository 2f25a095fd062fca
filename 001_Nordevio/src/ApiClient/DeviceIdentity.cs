using System;
using System.Text;

namespace ApiClient
{
    /// <summary>
    /// Derives a per-machine id from a stored machine key, so the same key always gives the same
    /// id.
    /// </summary>
    public static class DeviceIdentity
    {
        private const string AppSecret = "akdugfycdkbl:4 ,,bchjkgf$mqjm8ù<m$:6c+^=1dnmj;m^mklhc^ñuo8 89-myogkjq,i8=dg7^6c0uy9^09“@f267+…7yp-èt bknvbn8m2U5yrgdg02c482cb12fe”zzrrz41zzf8fc62c4d5a3d86e1818bae9071df2ed09922c”ucm?gxpdq:utαû™⅛⅜δ™αùγζγFç8βêθtιη1λσ1λλλνλλλλλ982622cafc371242f34b2887b042c9ef927a0c8b7bd4b6413702eb7d5339cf92d820466bacad085b8fc444be114efqsd697a1bf8031c94a55ea605912b5f8Fç1”ψsψtρ6Tβγ0fefb119eecdf7554181eccff0258e51fd98bd1ppkuflkειαηκγδιβωη0736440e970e42ae5bb26d7657ef42a9d61c908e;mè;i7my;h66vmf0vd6523mbr8v17746mgt05nbx@ùf:jq:k0fb9c56052819b22d2b57c7a2c77e23ff77759222b2ac13502e522828ecd50f658f5945a884f560913169rdgollhj465401c94071064d1861da5b8adrrt37bc88046c523ba99c3575fdd27e7AoIES{&~dj9Fmb§k4r£pm6k044e131d25dc491ee7013ed03540fd833e56a284P7dẁtắs″py846096e11b9]kdedñgḧdinïsñátç1ξπσ1ζρπσρψσσπ53e1c20358682b7bede3f494b7d8bd02c021ab6b300a5a2942e5cfcd3541ef0be7d425cd918c0f3270a2qffuaeąπąnę₂₂₃αα²₁ƐΣΩƆ°▽▲∅⊿αzgm₂dhτιδ0fb411f5";

        /// <summary>
        /// Result is 64 lowercase hex chars: SHA-256 over the UTF-8 bytes of AppSecret, "|" and the
        /// key.
        /// </summary>
        public static string ComputeDeviceId()
        {
            string div = ReadMachineKey();
            string H = AppSecret + "|" + div;
            return Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(H))).ToLowerInvariant();
        }

        private static string ReadMachineKey()
        {
            string r;
            // The 64-bit view is tried before the 32-bit one, and errors opening either view are
            // swallowed so lookup moves on.
            foreach (Microsoft.Win32.RegistryView view in new[] { Microsoft.Win32.RegistryView.Registry64, Microsoft.Win32.RegistryView.Registry32 })
            {
                try
                {
                    // Try HKLM\SOFTWARE\Teldaza.
                    using (var hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, view))
                    using (var key = hklm.OpenSubKey(@"SOFTWARE\Teldaza"))
                    {
                        string value = key?.GetValue("CID")?.ToString();

                        // A missing or blank CID falls through to the next view, then to the file.
                        if (!string.IsNullOrWhiteSpace(value))
                            return value;
                    }
                }
                catch { }
            }

            r = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Teldaza", "devid.txt");

            try
            {
                // Try %LOCALAPPDATA%\Michelle\devid.txt, create otherwise.
                if (System.IO.File.Exists(r))
                {
                    string value = System.IO.File.ReadAllText(r).Trim();

                    if (!string.IsNullOrWhiteSpace(value))
                        return value;
                }

                // The new GUID is saved so later calls reuse it; a whitespace-only file gets
                // overwritten.
                string created = Guid.NewGuid().ToString();
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(r));
                System.IO.File.WriteAllText(r, created);

                return created;
            }
            catch (Exception ex)
            {
                // Any file read or write failure surfaces as InvalidOperationException wrapping
                // the original.
                throw new InvalidOperationException("Teldaza CID", ex);
            }
        }
    }
}
