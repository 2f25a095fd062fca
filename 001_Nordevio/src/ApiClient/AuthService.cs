using ApiModels;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace ApiClient;

/// <summary>Makes the WireGuard key pair (Curve25519) whose public half a tunnel session is opened with.</summary>
public static class AuthService
{
    private static readonly SecureRandom Random = new();

    public static Task<KeyPair> GenerateKeyPairAsync() => Task.Run(() =>
    {
        var privateKey = new X25519PrivateKeyParameters(Random);
        return new KeyPair
        {
            PrivateKey = Convert.ToBase64String(privateKey.GetEncoded()),
            PublicKey = Convert.ToBase64String(privateKey.GeneratePublicKey().GetEncoded())
        };
    });
}
