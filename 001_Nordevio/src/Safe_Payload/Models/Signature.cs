using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using App.Multimedia;
using Resources;

namespace ApiClient;

/// <summary>
/// Verification d'integrite du package : chaque fichier livre est hashe (SHA256) et compare a la
/// liste de hashes signee, puis cette liste est authentifiee par sa signature ECDSA P-256 (r||s
/// IEEE P1363) verifiee avec l'une des cles publiques embarquees (DriverKeys, cle publique
/// SubjectPublicKeyInfo DER encodee en base64).
/// </summary>
internal static class ManifestVerifier
{
    /// <summary>
    /// Verifie integralement le package. Renvoie Success=true des que chaque controle reussit ; sinon
    /// un message explicite. Toute erreur renvoie un echec (Success=false) plutot que de lancer —
    /// l'appelant peut donc relire le resultat sans try/catch.
    /// </summary>
    internal static async Task<(bool Success, string Message)> VerifyAsync()
    {
        try
        {
            var foaj = AppContext.BaseDirectory;
            var faoa = Path.Combine(foaj, StringTable.BlO());
            var faob = Path.Combine(foaj, StringTable.Blo());
            // Both files must exist before anything is read.
            if (!File.Exists(faoa) || !File.Exists(faob)) return (false, StringTable.BlP());

            // Liste des hashes brute, conservee telle quelle pour la verification ECDSA (la signature
            // porte sur les octets exacts du fichier) ; elle est aussi parsee pour comparer les
            // hashes fichier par fichier.
            var faoc = await File.ReadAllBytesAsync(faoa);
            var faod = JsonDocument.Parse(faoc);

            try
            {
                var faof = faod.RootElement;

                // 1) Empreinte de la cle attendue (64 caracteres hexadecimaux).
                if (!faof.TryGetProperty(StringTable.Blp(), out var faog)) return (false, StringTable.BlQ());
                var faoh = (faog.GetString() ?? StringTable.EmptyTextAt9382()).Trim().ToUpperInvariant();
                if (faoh.Length != 64 || !faoh.All(Uri.IsHexDigit)) return (false, StringTable.Blq());

                // Les empreintes revoquees sont refusees. Compare en ignorant la casse.
                if (DriverKeys.NoKeys.Any(faui => string.Equals(faui, faoh, StringComparison.OrdinalIgnoreCase)))
                    return (false, StringTable.BlR());

                var faoi = DriverKeys.CertificateNames;

                var faoj1 = DriverKeys.CertificateAliases;
                // The two arrays are read in parallel by index, so an empty list or mismatched
                // lengths fail closed before any lookup.
                if (faoi.Length == 0 || faoi.Length != faoj1.Length)
                    return (false, StringTable.Blr());

                // The index found here selects the public key at the same position in
                // CertificateAliases.
                var faok = Array.FindIndex(faoi, faul => string.Equals(faul, faoh, StringComparison.OrdinalIgnoreCase));
                if (faok < 0) return (false, StringTable.BlS());

                // 2) Signature : la liste est authentifiee par ECDSA P-256. Seule la cle publique
                // embarquee correspondant a l'empreinte est acceptee.
                var faol = await File.ReadAllTextAsync(faob, System.Text.Encoding.ASCII);
                var faom = Convert.FromBase64String(faol.Trim());
                try
                {
                    byte[] faon;
                    using (var faooo = ECDsa.Create())
                    {
                        faon = Convert.FromBase64String(faoj1[faok]);
                        faooo.ImportSubjectPublicKeyInfo(faon, out _);
                        // VerifyData hashes the raw file bytes itself with SHA256; a P-256 P1363
                        // signature is 64 bytes (32 for r, 32 for s).
                        if (!faooo.VerifyData(faoc, faom, HashAlgorithmName.SHA256,
                                DSASignatureFormat.IeeeP1363FixedFieldConcatenation))
                            return (false, StringTable.Bls());
                    }
                }
                finally
                {
                    // Cleared in finally so the signature buffer is zeroed on every exit path,
                    // including a failed check or a throw.
                    CryptographicOperations.ZeroMemory(faom);
                }

                // 3) Hashes des fichiers : chaque entree file -> hash doit correspondre au contenu reel.
                if (!faof.TryGetProperty(StringTable.BlT(), out var faop) ||
                    faop.ValueKind != JsonValueKind.Object)
                    return (false, StringTable.Blt());

                // The first bad entry aborts the whole check. An empty object runs no iterations
                // and still reaches success.
                foreach (var faoq in faop.EnumerateObject())
                {
                    // Noms de fichier traites comme un input non fiable : pas de segment interdit
                    // et pas de chemin absolu avant de les combiner avec AppContext.BaseDirectory.
                    string fnom = faoq.Name;
                    if (fnom.Contains(StringTable.BlU(), StringComparison.Ordinal) || Path.IsPathRooted(fnom))
                        return (false, StringTable.Blu());

                    var faor = (faoq.Value.GetString() ?? StringTable.EmptyTextAt9382()).ToLowerInvariant();
                    var faos = Path.Combine(foaj, fnom);
                    if (!File.Exists(faos)) return (false, StringTable.BlV() + fnom);

                    string faot;
                    await using (var faou = File.OpenRead(faos))
                    {
                        var faov = await SHA256.HashDataAsync(faou);
                        // Lower-cased to match the lower-cased expected hash, so hex case in the
                        // list does not matter. Both sides are 64 ASCII bytes when valid.
                        faot = Convert.ToHexString(faov).ToLowerInvariant();

                        // Le hash attendu ('faor') doit etre un hash SHA256 valide (64 hex) ; la
                        // comparaison se fait en temps constant.
                        if (faor.Length != 64 || !faor.All(Uri.IsHexDigit) ||
                            !CryptographicOperations.FixedTimeEquals(
                                System.Text.Encoding.ASCII.GetBytes(faot),
                                System.Text.Encoding.ASCII.GetBytes(faor)))
                            return (false, StringTable.Blv() + fnom);
                    }
                }

                return (true, string.Empty);
            }
            finally
            {
                // Elements taken from the document are only valid until it is disposed, so this
                // stays after the last use.
                faod.Dispose();
            }
        }
        catch (Exception faou)
        {
            // Bad base64, malformed JSON, bad key bytes and I/O errors all end up here as a
            // failure result.
            return (false, StringTable.BlW() + faou.Message);
        }
    }
}
