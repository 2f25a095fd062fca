using ApiClient;
using Org.BouncyCastle.Crypto.Parameters;
using Xunit;

namespace Nordevio.Tests;

public class AuthServiceTests
{
    [Fact]
    public async Task Session_key_pair_is_a_fresh_X25519_pair_whose_public_key_comes_from_its_private_key()
    {
        var pair = await AuthService.GenerateKeyPairAsync();
        var other = await AuthService.GenerateKeyPairAsync();

        var privateKey = Convert.FromBase64String(pair.PrivateKey);
        Assert.Equal(32, privateKey.Length);
        Assert.Equal(0, privateKey[0] & 7);      // clamped as WireGuard keys are
        Assert.Equal(0x40, privateKey[31] & 0xC0);
        var derived = new X25519PrivateKeyParameters(privateKey).GeneratePublicKey().GetEncoded();
        Assert.Equal(pair.PublicKey, Convert.ToBase64String(derived));
        Assert.NotEqual(pair.PrivateKey, other.PrivateKey);
    }
}
