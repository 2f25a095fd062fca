using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Resources;

namespace ApiClient
{
    public static class RequestSigner
    {
        private static readonly string KeyPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.TextAt624(), StringTable.KeyFileName());
        private static readonly byte[] Entropy = SHA256.HashData(Encoding.UTF8.GetBytes(StringTable.KeyEntropyText()));

        private static long serverOffsetMs;
        private static readonly object KeyLock = new object();

        public static void SetServerTime(DateTimeOffset? serverTime)
        {
            if (!serverTime.HasValue)
            {
                return;
            }

            long localMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            long serverMs = serverTime.Value.ToUnixTimeMilliseconds();
            Interlocked.Exchange(ref serverOffsetMs, serverMs - localMs);
        }

        private static long CurrentTimestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + Interlocked.Read(ref serverOffsetMs);
        }

        private static ECDsa LoadKey()
        {
            lock (KeyLock)
            {
                byte[] pkcs8 = File.Exists(KeyPath) ? ReadStoredKey() : null;
                if (pkcs8 == null)
                {
                    using (ECDsa created = ECDsa.Create(ECCurve.NamedCurves.nistP256))
                    {
                        pkcs8 = created.ExportPkcs8PrivateKey();
                        Directory.CreateDirectory(Path.GetDirectoryName(KeyPath));

                        byte[] protectedKey;
                        try
                        {
                            protectedKey = ProtectedData.Protect(pkcs8, Entropy, DataProtectionScope.CurrentUser);
                        }
                        catch (CryptographicException ex)
                        {
                            throw new InvalidOperationException(StringTable.KeyProtectionFailedMessage(), ex);
                        }

                        File.WriteAllBytes(KeyPath, protectedKey);
                        try
                        {
                            File.SetAttributes(KeyPath, File.GetAttributes(KeyPath) | FileAttributes.Hidden);
                        }
                        catch
                        {
                        }
                    }
                }

                ECDsa key = ECDsa.Create();
                key.ImportPkcs8PrivateKey(pkcs8, out _);
                CryptographicOperations.ZeroMemory(pkcs8);
                return key;
            }
        }

        private static byte[] ReadStoredKey()
        {
            try
            {
                byte[] stored = File.ReadAllBytes(KeyPath);
                try
                {
                    return ProtectedData.Unprotect(stored, Entropy, DataProtectionScope.CurrentUser);
                }
                catch (CryptographicException)
                {
                }

                byte[] legacyKey;
                try
                {
                    legacyKey = ProtectedData.Unprotect(stored, null, DataProtectionScope.CurrentUser);
                }
                catch (CryptographicException)
                {
                    FileLogger.LogWarning(StringTable.SignerLogSource(), StringTable.KeyUnreadableEvent(), StringTable.KeyUnreadableDetail(), null);
                    TryDelete(KeyPath);
                    return null;
                }

                using (ECDsa check = ECDsa.Create())
                {
                    check.ImportPkcs8PrivateKey(legacyKey, out _);
                }

                File.WriteAllBytes(KeyPath, ProtectedData.Protect(legacyKey, Entropy, DataProtectionScope.CurrentUser));
                return legacyKey;
            }
            catch (Exception ex) when (!(ex is IOException))
            {
                FileLogger.LogWarning(StringTable.SignerLogSource(), StringTable.KeyLoadFailedEvent(), ex.GetType().Name, null);
                TryDelete(KeyPath);
                return null;
            }
        }

        private static void TryDelete(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch
            {
            }
        }

        public static string GetPublicKey()
        {
            using (ECDsa key = LoadKey())
            {
                return Convert.ToBase64String(key.ExportSubjectPublicKeyInfo());
            }
        }

        public static void SignRequest(HttpRequestMessage request, string body)
        {
            string deviceId = DeviceIdentity.ComputeDeviceId();
            string timestamp = CurrentTimestamp().ToString();
            string nonce = Base64Url(RandomNumberGenerator.GetBytes(24));
            string bodyHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(body ?? string.Empty))).ToLowerInvariant();
            string path = request.RequestUri?.IsAbsoluteUri ?? false
                ? request.RequestUri.AbsolutePath
                : StringTable.PathRoot() + (request.RequestUri?.OriginalString ?? string.Empty).Split('?')[0].TrimStart('/');
            string payload = string.Join(StringTable.TextAt9960(), new[] { request.Method.Method.ToUpperInvariant(), path, timestamp, nonce, bodyHash });

            using (ECDsa key = LoadKey())
            {
                byte[] signature = key.SignData(Encoding.UTF8.GetBytes(payload), HashAlgorithmName.SHA256, DSASignatureFormat.IeeeP1363FixedFieldConcatenation);
                request.Headers.TryAddWithoutValidation(StringTable.DeviceIdHeader(), deviceId);
                request.Headers.TryAddWithoutValidation(StringTable.TimestampHeader(), timestamp);
                request.Headers.TryAddWithoutValidation(StringTable.NonceHeader(), nonce);
                request.Headers.TryAddWithoutValidation(StringTable.SignatureHeader(), Base64Url(signature));
            }
        }

        private static string Base64Url(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
