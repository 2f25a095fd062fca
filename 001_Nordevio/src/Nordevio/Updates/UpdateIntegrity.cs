/*
 * Checks a ZIP update package before it is used. Entries are indexed by normalized path, and the
 * manifest's signature is verified with the ECDSA key its keyId selects. The package version is
 * then compared with the running and expected versions, and each listed file's size and SHA-256
 * are checked. VerifyAsync drives the sequence and returns a success flag with a message; any
 * exception is caught and reported as a failure. The entries dictionary and a growing set of
 * accepted names are shared with VerifyManifestFileEntry, so the last pass can reject any entry
 * the manifest never named.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Resources;

namespace App.Multimedia;

/// <summary>
/// Verifies an update package before anything extracts or runs it: the ECDSA P-256 signature over
/// <c>update-manifest.json</c> against the keys this client carries, and the path/size/SHA-256 of every
/// file the manifest lists.
/// </summary>
public static class ManifestVerifier
{
    /// <summary>
    /// A numeric manifestVersion that is not an Int32 makes GetInt32 throw, and the outer catch
    /// reports that as a failure.
    /// </summary>
    private const int SupportedManifestVersion = 1;
    private const string ManifestName = "update-manifest.json";
    private const string SignatureName = "update-manifest.sig";

    /// <summary>
    /// Verifies a package on disk. The ZIP is opened read-only; every entry must be listed by the signed
    /// manifest and match it.
    /// </summary>
    public static async Task<(bool Success, string Message)> VerifyAsync(string packagePath, string currentVersion, string? expectedVersion = null, bool allowReinstall = false)
    {
        try
        {
            // The two arrays are parallel: the id at an index in CertificateNames selects the
            // base64 SubjectPublicKeyInfo at the same index in CertificateAliases. An empty or
            // mismatched pair fails before the package is even opened.
            string[] publicKeys = DriverKeys.CertificateAliases;
            string[] keyIds = DriverKeys.CertificateNames;
            if (publicKeys.Length == 0 || publicKeys.Length != keyIds.Length)
            {
                return (false, StringTable.Bqw());
            }

            await using FileStream packageStream = new(
                packagePath,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read);
            using ZipArchive archive = new(packageStream, ZipArchiveMode.Read, leaveOpen: false);

            // Keys are normalized relative paths compared case-insensitively, so entries such as
            // Lib/A.dll and lib\a.dll collide and are rejected as duplicates rather than one
            // hiding the other.
            Dictionary<string, ZipArchiveEntry> entries = new(StringComparer.OrdinalIgnoreCase);
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                // An empty Name marks a directory entry, whose full name ends in a separator and
                // which carries no data to verify.
                if (entry.Name.Length == 0)
                {
                    continue;
                }

                if (!TryNormalizeRelativePath(entry.FullName, out string normalizedName))
                {
                    return (false, $"Update package contains an untrusted path: {entry.FullName}");
                }
                
                if (!entries.TryAdd(normalizedName, entry))
                {
                    return (false, $"Update package contains duplicate path: {normalizedName}");
                }
            }

            if (!entries.TryGetValue(ManifestName, out ZipArchiveEntry? manifestEntry) ||
                !entries.TryGetValue(SignatureName, out ZipArchiveEntry? signatureEntry))
            {
                return (false, $"The package doesn't contain the signed update manifest ({ManifestName} and {SignatureName}) - refusing to install an unverifiable package.");
            }

            byte[] manifestBytes;
            // The manifest is buffered whole because the same bytes are both parsed as JSON and
            // checked against the signature.
            await using (MemoryStream memory = new MemoryStream())
            {
                await using (Stream manifestStream = manifestEntry.Open())
                {
                    await manifestStream.CopyToAsync(memory);
                    manifestBytes = memory.ToArray();
                }
            }

            ReadOnlyMemory<byte> jsonBytes = manifestBytes;
            // A leading UTF-8 byte order mark is skipped only for parsing; the signature check
            // still runs over the full manifestBytes, mark included.
            if (manifestBytes.Length >= 3 &&
                manifestBytes[0] == 0xEF &&
                manifestBytes[1] == 0xBB &&
                manifestBytes[2] == 0xBF)
            {
                jsonBytes = manifestBytes.AsMemory(3);
            }

            using JsonDocument document = JsonDocument.Parse(jsonBytes);
            JsonElement root = document.RootElement;

            if (!root.TryGetProperty("manifestVersion", out JsonElement manifestVersionElement) ||
                manifestVersionElement.ValueKind != JsonValueKind.Number ||
                manifestVersionElement.GetInt32() != SupportedManifestVersion)
            {
                return (false, "Unsupported update manifest version.");
            }

            if (!root.TryGetProperty("version", out JsonElement versionElement) ||
                versionElement.ValueKind != JsonValueKind.String)
            {
                return (false, "Update manifest is missing a version.");
            }

            if (!root.TryGetProperty("keyId", out JsonElement keyIdElement) ||
                keyIdElement.ValueKind != JsonValueKind.String)
            {
                return (false, "Update manifest is missing a signing key id.");
            }

            // keyId only selects one of the keys this client ships; the signature check below is the proof.
            string keyId = (keyIdElement.GetString() ?? "").Trim().ToUpperInvariant();
            // After trimming and upper-casing, the id must be exactly 64 hex characters, so a
            // lowercase id with surrounding spaces passes but a 63-character one fails.
            if (keyId.Length != 64 || !keyId.All(Uri.IsHexDigit))
            {
                return (false, "Update manifest has a malformed signing key id.");
            }

            // This runs before the key lookup, so an id listed in NoKeys is refused even if
            // CertificateNames also contains it.
            if (DriverKeys.NoKeys.Any(id => string.Equals(id, keyId, StringComparison.OrdinalIgnoreCase)))
            {
                return (false, StringTable.BRC());
            }

            int keyIndex = Array.FindIndex(keyIds, id =>
                string.Equals(id, keyId, StringComparison.OrdinalIgnoreCase));
            if (keyIndex < 0)
            {
                return (false, "Update manifest is signed by an unrecognized key id - a signature checks out against no key this client trusts, so the package could be from anyone.");
            }

            string signatureText;
            // The signature text is trimmed so a trailing newline in the file does not break
            // Base64 decoding.
            using (StreamReader signatureReader = new StreamReader(signatureEntry.Open(), Encoding.ASCII, false))
            {
                signatureText = (await signatureReader.ReadToEndAsync()).Trim();
            }

            byte[] signature;
            try
            {
                signature = Convert.FromBase64String(signatureText);
            }
            catch (FormatException)
            {
                return (false, StringTable.BRD());
            }

            try
            {
                // A malformed stored key makes the decode or import throw, which the outer catch
                // turns into a failure message.
                byte[] spki = Convert.FromBase64String(publicKeys[keyIndex]);
                using ECDsa signingKey = ECDsa.Create();
                signingKey.ImportSubjectPublicKeyInfo(spki, out _);

                // The signature must be in IEEE P1363 form, r and s concatenated (64 bytes for
                // P-256), over the SHA-256 of the raw manifest bytes; a DER-encoded signature does
                // not verify.
                if (!signingKey.VerifyData(
                        manifestBytes,
                        signature,
                        HashAlgorithmName.SHA256,
                        DSASignatureFormat.IeeeP1363FixedFieldConcatenation))
                {
                    return (false, "Update manifest signature validation failed.");
                }
            }
            finally
            {
                // The decoded signature is zeroed whether verification passed, failed or threw.
                CryptographicOperations.ZeroMemory(signature);
            }

            // The version is read only after the signature has matched the manifest bytes.
            string packageVersion = versionElement.GetString()?.Trim() ?? "";
            if (!TryNormalizeVersionText(packageVersion, out Version packageVer) ||
                !TryNormalizeVersionText(currentVersion, out Version currentVer))
            {
                return (false, StringTable.BRE());
            }

            if (packageVer < currentVer || packageVer == currentVer && !allowReinstall)
            {
                return (false, StringTable.BRe() + packageVersion + StringTable.BRF() + currentVersion + StringTable.LoadString5320());
            }

            // A null or blank expectedVersion skips this check; otherwise the package version must
            // equal it after the same padding.
            if (!string.IsNullOrWhiteSpace(expectedVersion))
            {
                if (!TryNormalizeVersionText(expectedVersion, out Version expectedVer) || packageVer != expectedVer)
                {
                    return (false, StringTable.BRf());
                }
            }

            // Starts with the two metadata names. VerifyManifestFileEntry adds each verified path,
            // and the final loop rejects any package entry not in this set.
            HashSet<string> allowedMetadataEntries = new (StringComparer.OrdinalIgnoreCase)
            {
                ManifestName,
                SignatureName
            };

            // The path of this block must, after normalization, equal a fixed StringTable name and
            // must not appear among the package entries; its sha256 is checked for format only.
            if (!root.TryGetProperty(StringTable.BLv(), out JsonElement fileBlockElement) ||
                fileBlockElement.ValueKind != JsonValueKind.Object)
            {
                return (false, StringTable.BRG());
            }

            if (!TryReadFileBlock(fileBlockElement, out string blockPath, out _))
            {
                return (false, StringTable.BRg());
            }

            if (!string.Equals(blockPath, StringTable.Bdv(), StringComparison.OrdinalIgnoreCase))
            {
                return (false, StringTable.BRH());
            }

            if (entries.ContainsKey(blockPath))
            {
                return (false, StringTable.BRh());
            }

            if (!root.TryGetProperty("files", out JsonElement filesElement) ||
                filesElement.ValueKind != JsonValueKind.Array)
            {
                return (false, "Update manifest is missing its file list.");
            }

            // The loop stops at the first failing entry and returns its message. An empty files
            // array passes, leaving only the two metadata names allowed.
            foreach (JsonElement fileElement in filesElement.EnumerateArray())
            {
                if (fileElement.ValueKind != JsonValueKind.Object)
                {
                    return (false, "Update manifest has a malformed file entry.");
                }

                (bool Success, string Message) verification = await VerifyManifestFileEntry(fileElement,
                    entries,
                    allowedMetadataEntries,
                    true);
                if (!verification.Success)
                {
                    return verification;
                }
            }

            if (root.TryGetProperty(StringTable.BRJ(), out JsonElement listedPathsElement))
            {
                if (listedPathsElement.ValueKind != JsonValueKind.Array)
                {
                    return (false, StringTable.BRj());
                }

                HashSet<string> listedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (JsonElement listedPathElement in listedPathsElement.EnumerateArray())
                {
                    if (listedPathElement.ValueKind != JsonValueKind.String ||
                        !TryNormalizeRelativePath(listedPathElement.GetString() ?? "", out string listedPath))
                    {
                        return (false, StringTable.BRK());
                    }

                    if (!listedPaths.Add(listedPath))
                    {
                        return (false, StringTable.BRk() + listedPath);
                    }
                }
            }

            // An entry missing from the set is a file the signed manifest never listed.
            foreach (string entryName in entries.Keys)
            {
                if (!allowedMetadataEntries.Contains(entryName))
                {
                    return (false, "Update package contents don't match the signed file list: " + entryName);
                }
            }

            return (true, "");
        }
        catch (Exception ex)
        {
            // Corrupt ZIP data, invalid JSON and key import errors all end here as a failed result
            // instead of an exception.
            return (false, $"Update signature check failed: {ex.Message}");
        }
    }

    /// <summary>Reads a manifest object holding a relative <c>path</c> and an uppercase-hex <c>sha256</c>.
    /// Returns false (never throws) on any missing or malformed field.</summary>
    private static bool TryReadFileBlock(JsonElement block, out string path, out string sha256)
    {
        // Both outputs are set before any early return, so callers always get non-null strings.
        path = "";
        sha256 = "";
        if (!block.TryGetProperty("path", out JsonElement pathElement) ||
            pathElement.ValueKind != JsonValueKind.String ||
            !TryNormalizeRelativePath(pathElement.GetString() ?? "", out path))
        {
            return false;
        }

        if (!block.TryGetProperty("sha256", out JsonElement shaElement) || shaElement.ValueKind != JsonValueKind.String)
        {
            return false;
        }

        // The same rule as the key id: exactly 64 hex characters after trimming and upper-casing.
        sha256 = (shaElement.GetString() ?? "").Trim().ToUpperInvariant();
        if (sha256.Length == 64)
        {
            return sha256.All(Uri.IsHexDigit);
        }

        return false;
    }

    /// <summary>
    /// Checks one manifest "files" entry against the open package: listed once, present, optionally the
    /// right size, and the right SHA-256.
    /// </summary>
    private static async Task<(bool Success, string Message)> VerifyManifestFileEntry(
        JsonElement fileElement,
        IReadOnlyDictionary<string, ZipArchiveEntry> entries,
        ISet<string> allowedEntries,
        bool checkSize)
    {
        if (!fileElement.TryGetProperty("path", out JsonElement pathElement) ||
            pathElement.ValueKind != JsonValueKind.String ||
            !TryNormalizeRelativePath(pathElement.GetString() ?? "", out string relativePath))
        {
            return (false, "Update manifest contains an untrusted file path.");
        }

        // Add also serves as the duplicate check: a path listed twice, or one naming the manifest
        // or signature file, is already in the set and fails here.
        if (!allowedEntries.Add(relativePath))
        {
            return (false, StringTable.BqT() + relativePath);
        }

        if (!fileElement.TryGetProperty("sha256", out JsonElement shaElement) ||
            shaElement.ValueKind != JsonValueKind.String)
        {
            return (false, StringTable.Bqt() + relativePath + ".");
        }

        string expectedSha256 = (shaElement.GetString() ?? "").Trim().ToUpperInvariant();
        if (expectedSha256.Length != 64 || !expectedSha256.All(Uri.IsHexDigit))
        {
            return (false, StringTable.BqU() + relativePath + ".");
        }

        // The lookup uses the same normalized, case-insensitive form as the dictionary keys, so
        // separator and case differences do not matter.
        if (!entries.TryGetValue(relativePath, out ZipArchiveEntry? fileEntry))
        {
            return (false, $"Update package is missing {relativePath}");
        }

        if (checkSize)
        {
            // The size must be a non-negative integer that fits a long. It is compared with the
            // entry's uncompressed Length before hashing, so a size mismatch fails without reading
            // the data.
            if (!fileElement.TryGetProperty("size", out JsonElement sizeElement) ||
                sizeElement.ValueKind != JsonValueKind.Number ||
                !sizeElement.TryGetInt64(out long expectedLength) ||
                expectedLength < 0)
            {
                return (false, StringTable.BqV() + relativePath + ".");
            }

            if (fileEntry.Length != expectedLength)
            {
                return (false, StringTable.Bqv() + relativePath + ".");
            }
        }

        await using Stream openIt = fileEntry.Open();
        using SHA256 sha256 = SHA256.Create();
        // The hash is taken over the decompressed contents of the entry.
        byte[] actualSha256 = await sha256.ComputeHashAsync(openIt);
        // FromHexString cannot throw here, since the text was already checked to be 64 hex
        // characters, giving 32 bytes. FixedTimeEquals takes the same time whichever byte differs.
        if (!CryptographicOperations.FixedTimeEquals(Convert.FromHexString(expectedSha256), actualSha256))
        {
            return (false, StringTable.BqW() + relativePath + ".");
        }

        return (true, "");
    }

    /// <summary>
    /// Turns a package or manifest path into one canonical relative form: dir\sub//file.dll becomes
    /// dir/sub/file.dll. Rejected inputs include /etc/x, C:x, a/../b and a blank string.
    /// </summary>
    private static bool TryNormalizeRelativePath(string path, out string normalized)
    {
        normalized = "";

        if (string.IsNullOrWhiteSpace(path))
        {
            return false;
        }

        // Backslashes are converted first so Windows-style separators go through the same checks;
        // a leading backslash therefore fails as a leading slash.
        string candidate = path.Replace('\\', '/').Trim();

        // The colon test rejects drive-qualified paths such as C:file.
        if (candidate.StartsWith('/') ||
            candidate.Contains(':') ||
            candidate.Contains('\0'))
        {
            return false;
        }

        // RemoveEmptyEntries collapses repeated separators and drops a trailing one.
        string[] parts = candidate.Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 ||
            parts.Any(static part => part is "." or ".."))
        {
            return false;
        }

        normalized = string.Join('/', parts);
        return normalized.Length > 0;
    }

    private static bool TryNormalizeVersionText(string? version, out Version normalized)
    {
        string[] parts = (version ?? "").Trim().Split('.', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length is < 2 or > 4 ||
            parts.Any(static part => !int.TryParse(part, out int value) || value < 0))
        {
            // The 0.0 placeholder only fills the out value; callers act on the false return.
            normalized = new Version(0, 0);
            return false;
        }

        // Padding to four parts matters because Version treats missing parts as lower than zero,
        // so Version 1.4 would otherwise sort below 1.4.0.0.
        bool parsed = Version.TryParse(string.Join('.', parts.Concat(Enumerable.Repeat("0", 4 - parts.Length))), out Version? parsedVersion);
        normalized = parsedVersion ?? new Version(0, 0);
        return parsed;
    }
}
