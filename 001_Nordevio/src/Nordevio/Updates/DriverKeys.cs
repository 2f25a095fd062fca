namespace App.Multimedia;

/// <summary>
/// The keys trusted to sign update manifests, installed-file hash lists and the licence: ECDSA P-256 public keys
/// (SubjectPublicKeyInfo DER, base64) in <see cref="CertificateAliases"/>, each under its key id (64 hex, the SHA-256
/// of the key) at the same index of <see cref="CertificateNames"/>; <see cref="NoKeys"/> lists revoked key ids.
/// Public keys only. The product's keys are not in these sources, so none is trusted and every signature is refused.
/// </summary>
internal static class DriverKeys
{
    internal static string[] CertificateAliases = [];
    internal static string[] CertificateNames = [];
    internal static string[] NoKeys = [];
}
