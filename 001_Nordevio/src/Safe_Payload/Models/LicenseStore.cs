using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using App.Multimedia;

namespace ApiClient;

/// <summary>
/// The licence is <c>license.json</c> next to the program ({"keyId", "product"}), signed like the file hash list:
/// <c>license.sig</c> holds the base64 ECDSA P-256 (P1363) signature over its exact bytes by a key of DriverKeys.
/// </summary>
internal static class LicenseStore
{
    private const string LicenseName = "license.json";
    private const string SignatureName = "license.sig";
    private const string Product = "Nordevio";

    internal static (bool Success, string Message) Verify()
    {
        try
        {
            var licensePath = Path.Combine(AppContext.BaseDirectory, LicenseName);
            var signaturePath = Path.Combine(AppContext.BaseDirectory, SignatureName);
            if (!File.Exists(licensePath) || !File.Exists(signaturePath)) return (false, "No license was found. Please reinstall Nordevio.");

            var license = File.ReadAllBytes(licensePath);
            using var document = JsonDocument.Parse(license);
            var root = document.RootElement;
            var keyId = root.TryGetProperty("keyId", out var keyElement) ? (keyElement.GetString() ?? "").Trim() : "";
            if (DriverKeys.NoKeys.Any(id => string.Equals(id, keyId, StringComparison.OrdinalIgnoreCase)))
                return (false, "The license is signed by a revoked key.");

            var index = Array.FindIndex(DriverKeys.CertificateNames, id => string.Equals(id, keyId, StringComparison.OrdinalIgnoreCase));
            if (index < 0 || index >= DriverKeys.CertificateAliases.Length) return (false, "The license is signed by an unknown key.");

            using var key = ECDsa.Create();
            key.ImportSubjectPublicKeyInfo(Convert.FromBase64String(DriverKeys.CertificateAliases[index]), out _);
            var signature = Convert.FromBase64String(File.ReadAllText(signaturePath).Trim());
            if (!key.VerifyData(license, signature, HashAlgorithmName.SHA256, DSASignatureFormat.IeeeP1363FixedFieldConcatenation))
                return (false, "The license signature is not valid.");

            return root.TryGetProperty("product", out var product) && product.GetString() == Product
                ? (true, string.Empty)
                : (false, "The license is not for Nordevio.");
        }
        catch (Exception ex)
        {
            return (false, "The license could not be read: " + ex.Message);
        }
    }
}
