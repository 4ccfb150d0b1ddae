using System;
using System.Security.Cryptography;
using EncryptLib;
using Xunit;

namespace EncryptLib.Tests
{
    // One 1024-bit RSA key made with openssl, in the three PEM forms that FromPEM reads.
    public static class TestKeys
    {
        public const string Pkcs8Private = "-----BEGIN PRIVATE KEY-----\n"
            + "MIICdQIBADANBgkqhkiG9w0BAQEFAASCAl8wggJbAgEAAoGBANroACsBesrl058X\n"
            + "PstJXkAWMRtDBBuePOSUBdgDCGPJkqGNhSyrvRMzTddvkocSCV8dEAq/1fmaH1SM\n"
            + "NBNoINPaUAan7m8WPFP9f30Qv3+Y//JB+RVzQG0QS6jINvmseFBQ6Llu7p2JF7UI\n"
            + "gjqTO44c1zUiFLdZlgEpZnoC1p+bAgMBAAECgYB+X3TJXv9OZsN2kmrT3LUmdik/\n"
            + "Pb7/Wqh4pOOCwq1zPgkCbrq1ASgUD4gemPCUPVtfp119dyXGBK2Vl6LwmSppUYyK\n"
            + "LslXEi67Mi0MqSTpAUkoEgPlBj80dP/ED7lxkSkVN+xU8Jz1zcBGroIV+rDYEuE0\n"
            + "FLCH5ox20jQeLltw0QJBAPbOepOo8KM+engcgZjty8F7WWw9GyRRZoEsYytZwL/Y\n"
            + "Ee/6MVeIzpruXJcvOVMM/xZAZoTrRMIq/+f6lgaN5o0CQQDjD3etIK+JL82v7p8h\n"
            + "5v0UfuP5gHCf6ZSm8DmICl9hZWaGDibkdf2gkFqvDkFE5jUI069FzbRr1wOzUhgt\n"
            + "pAjHAkBcpSt8LEmQbc6ZMdIwLutyiLQLnnCG1IuO57OePUXOffRVyewluLQdkmZt\n"
            + "VgvFsjY7Cxeww4P/Axcm5HjWowOtAkAyAFX6ahg9vakt9P5WGOfie474grBKhsWV\n"
            + "fZEtxBr897d8DeHCrbkMgr11j04QPiGvr+4JESOKG+9Urd9lLZpBAkAyUNXmfk8M\n"
            + "Swngx121k13rJUufSeWzwbWX6aMB/48EV5RHshFnr9vd8d2phP5M7Svl9iZ2OgXl\n"
            + "7+vfG4Mozu4p\n"
            + "-----END PRIVATE KEY-----\n";

        public const string Pkcs1Private = "-----BEGIN RSA PRIVATE KEY-----\n"
            + "MIICWwIBAAKBgQDa6AArAXrK5dOfFz7LSV5AFjEbQwQbnjzklAXYAwhjyZKhjYUs\n"
            + "q70TM03Xb5KHEglfHRAKv9X5mh9UjDQTaCDT2lAGp+5vFjxT/X99EL9/mP/yQfkV\n"
            + "c0BtEEuoyDb5rHhQUOi5bu6diRe1CII6kzuOHNc1IhS3WZYBKWZ6AtafmwIDAQAB\n"
            + "AoGAfl90yV7/TmbDdpJq09y1JnYpPz2+/1qoeKTjgsKtcz4JAm66tQEoFA+IHpjw\n"
            + "lD1bX6ddfXclxgStlZei8JkqaVGMii7JVxIuuzItDKkk6QFJKBID5QY/NHT/xA+5\n"
            + "cZEpFTfsVPCc9c3ARq6CFfqw2BLhNBSwh+aMdtI0Hi5bcNECQQD2znqTqPCjPnp4\n"
            + "HIGY7cvBe1lsPRskUWaBLGMrWcC/2BHv+jFXiM6a7lyXLzlTDP8WQGaE60TCKv/n\n"
            + "+pYGjeaNAkEA4w93rSCviS/Nr+6fIeb9FH7j+YBwn+mUpvA5iApfYWVmhg4m5HX9\n"
            + "oJBarw5BROY1CNOvRc20a9cDs1IYLaQIxwJAXKUrfCxJkG3OmTHSMC7rcoi0C55w\n"
            + "htSLjueznj1Fzn30VcnsJbi0HZJmbVYLxbI2OwsXsMOD/wMXJuR41qMDrQJAMgBV\n"
            + "+moYPb2pLfT+Vhjn4nuO+IKwSobFlX2RLcQa/Pe3fA3hwq25DIK9dY9OED4hr6/u\n"
            + "CREjihvvVK3fZS2aQQJAMlDV5n5PDEsJ4MddtZNd6yVLn0nls8G1l+mjAf+PBFeU\n"
            + "R7IRZ6/b3fHdqYT+TO0r5fYmdjoF5e/r3xuDKM7uKQ==\n"
            + "-----END RSA PRIVATE KEY-----\n";

        public const string Public = "-----BEGIN PUBLIC KEY-----\n"
            + "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDa6AArAXrK5dOfFz7LSV5AFjEb\n"
            + "QwQbnjzklAXYAwhjyZKhjYUsq70TM03Xb5KHEglfHRAKv9X5mh9UjDQTaCDT2lAG\n"
            + "p+5vFjxT/X99EL9/mP/yQfkVc0BtEEuoyDb5rHhQUOi5bu6diRe1CII6kzuOHNc1\n"
            + "IhS3WZYBKWZ6AtafmwIDAQAB\n"
            + "-----END PUBLIC KEY-----\n";
    }

    public class EncryptTests
    {
        private readonly Encrypt encrypt = new Encrypt();

        [Fact]
        public void AesBase64RoundTripsWithOwnKeyAndIv()
        {
            string cipher = encrypt.AesEncryptBase64("hi there", "0123456789abcdef0123456789abcdef", "fedcba9876543210");

            Assert.Equal("nl03jKMdqjzS4TAvV1YxIQ==", cipher);
            Assert.Equal("hi there", encrypt.AesDecryptBase64(cipher, "0123456789abcdef0123456789abcdef", "fedcba9876543210"));
        }

        [Fact]
        public void GetDecodeStringWithWrongKeyGivesEmpty()
        {
            string cipher = encrypt.GetEncodeString("hello world", "0123456789abcdef");

            Assert.Equal("", encrypt.GetDecodeString(cipher, "fedcba9876543210"));
        }

        [Fact]
        public void FromPemReadsPkcs8AndPkcs1AndNeedsHeader()
        {
            RSAParameters pkcs8 = Encrypt.FromPEM(TestKeys.Pkcs8Private).ExportParameters(true);
            RSAParameters pkcs1 = Encrypt.FromPEM(TestKeys.Pkcs1Private).ExportParameters(true);

            Assert.Equal(pkcs8.Modulus, pkcs1.Modulus);
            Assert.Equal(pkcs8.D, pkcs1.D);
            Assert.Equal(new byte[] { 0x01, 0x00, 0x01 }, pkcs8.Exponent);
            Assert.Throws<Exception>(() => Encrypt.FromPEM("MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQ=="));
        }
    }
}
