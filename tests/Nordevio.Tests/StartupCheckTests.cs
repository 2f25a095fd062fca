using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using App.Multimedia;
using Xunit;

namespace Nordevio.Tests;

public class StartupCheckTests
{
    // The test's own key pair; DriverKeys gets only its public key, as the shipped lists hold only public keys.
    static ECDsa TrustTestKey(out string keyId)
    {
        var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var spki = key.ExportSubjectPublicKeyInfo();
        keyId = Convert.ToHexString(SHA256.HashData(spki));
        DriverKeys.CertificateAliases = [Convert.ToBase64String(spki)];
        DriverKeys.CertificateNames = [keyId];
        DriverKeys.NoKeys = [];
        return key;
    }

    static string Sign(ECDsa key, byte[] data) =>
        Convert.ToBase64String(key.SignData(data, HashAlgorithmName.SHA256, DSASignatureFormat.IeeeP1363FixedFieldConcatenation));

    static string Sha(byte[] data) => Convert.ToHexString(SHA256.HashData(data));

    static string WritePackage(ECDsa key, string keyId, byte[] payload, byte[] shipped)
    {
        var manifest = JsonSerializer.SerializeToUtf8Bytes(new
        {
            manifestVersion = 1,
            version = "2.1.0.0",
            keyId,
            package = new { path = "NordevioSetup.exe", sha256 = Sha(payload) },
            files = new[] { new { path = "bin/Nordevio.dll", sha256 = Sha(payload), size = payload.Length } },
        });
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        foreach (var (name, data) in new[] { ("update-manifest.json", manifest), ("update-manifest.sig", Encoding.ASCII.GetBytes(Sign(key, manifest))), ("bin/Nordevio.dll", shipped) })
        {
            using var stream = zip.CreateEntry(name).Open();
            stream.Write(data);
        }
        return path;
    }

    [Fact]
    public async Task Update_package_is_accepted_only_when_signed_by_a_trusted_key_and_every_entry_matches()
    {
        using var key = TrustTestKey(out var keyId);
        var payload = Encoding.UTF8.GetBytes("new build");
        var good = WritePackage(key, keyId, payload, payload);
        var changed = WritePackage(key, keyId, payload, Encoding.UTF8.GetBytes("new builD"));
        try
        {
            Assert.Equal((true, ""), await ManifestVerifier.VerifyAsync(good, "2.0.0.0", "2.1.0.0"));
            Assert.StartsWith("Update package file hash does not match", (await ManifestVerifier.VerifyAsync(changed, "2.0.0.0", "2.1.0.0")).Message);

            DriverKeys.NoKeys = [keyId];
            Assert.Equal((false, "Update manifest is signed by a revoked key."), await ManifestVerifier.VerifyAsync(good, "2.0.0.0"));

            using var other = TrustTestKey(out _);
            var unknown = await ManifestVerifier.VerifyAsync(good, "2.0.0.0");
            Assert.False(unknown.Success);
            Assert.Contains("unrecognized key id", unknown.Message);
        }
        finally
        {
            File.Delete(good);
            File.Delete(changed);
        }
    }

    [Fact]
    public async Task Installed_files_check_refuses_a_changed_file()
    {
        using var key = TrustTestKey(out var keyId);
        var dir = AppContext.BaseDirectory;
        var file = Path.Combine(dir, "startup-check.bin");
        var list = Path.Combine(dir, "file-hashes.json");
        var sig = Path.Combine(dir, "file-hashes.sig");
        try
        {
            File.WriteAllText(file, "installed");
            var hashes = JsonSerializer.SerializeToUtf8Bytes(new { keyId, files = new Dictionary<string, string> { ["startup-check.bin"] = Sha(File.ReadAllBytes(file)) } });
            File.WriteAllBytes(list, hashes);
            File.WriteAllText(sig, Sign(key, hashes));
            Assert.Equal((true, ""), await global::ApiClient.ManifestVerifier.VerifyAsync());

            File.WriteAllText(file, "installeD");
            Assert.Equal((false, "A program file has been modified: startup-check.bin"), await global::ApiClient.ManifestVerifier.VerifyAsync());
        }
        finally
        {
            foreach (var path in new[] { file, list, sig }) File.Delete(path);
        }
    }

    [Fact]
    public void License_check_refuses_when_no_license_is_there()
    {
        Assert.False(File.Exists(Path.Combine(AppContext.BaseDirectory, "license.json")));
        Assert.Equal((false, "No license was found. Please reinstall Nordevio."), global::ApiClient.LicenseStore.Verify());
    }

    [Fact]
    public void Release_check_refuses_an_old_version_and_passes_the_current_one()
    {
        Assert.False(ReleaseChecker.Check("1.9.5.0").Supported);
        Assert.Equal((true, ""), ReleaseChecker.Check("2.0.0.0"));
    }
}
