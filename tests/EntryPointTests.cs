using System;
using System.Globalization;
using System.IO;
using EncryptLib;
using Xunit;

namespace EncryptLib.Tests
{
    // The commands as the host calls them, after its folder, where the stand-ins are. Those that answer
    // through SetSharedMem share /dev/shm/EncryptInterface, so they stay in this one class, whose tests
    // run one after another.
    public class EntryPointTests
    {
        private const string SharedMem = "/dev/shm/EncryptInterface";
        private const string Key = "0123456789abcdef";
        private static readonly string Dir = Path.GetDirectoryName(typeof(EntryPointTests).Assembly.Location) + "/||";

        private static string CallForSharedMem(Func<string, int> entryPoint, string command)
        {
            File.Delete(SharedMem);
            Assert.Equal(1, entryPoint(Dir + command));
            return File.ReadAllText(SharedMem);
        }

        private static string EncryptToFile(string text)
        {
            string source = Path.GetTempFileName();
            string encrypted = Path.GetTempFileName();
            File.WriteAllText(source, text);
            Assert.Equal(1, COMInterfaceClass.EntryPoint(Dir + "AesEncryptFile||" + source + "||" + encrypted + "||" + Key));
            return encrypted;
        }

        [Fact]
        public void AesFileCommandsRoundTrip()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("hu-HU"); // a date separator of ". " must not change the 19-byte salt
            try
            {
                string encrypted = EncryptToFile("line one\nline two\n");
                string decrypted = Path.GetTempFileName();

                Assert.Equal(1, COMInterfaceClass.EntryPoint(Dir + "AesDecryptFile||" + encrypted + "||" + decrypted + "||" + Key));
                Assert.Equal("line one\nline two\n", File.ReadAllText(decrypted));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void StringCommandsHandTheirResultToSetSharedMem()
        {
            Assert.Equal("ERR4RfyKaaWKLKWrbWUifw==", CallForSharedMem(COMInterfaceClass.EntryPoint, "GetEncodeString||hello world||" + Key));
            Assert.Equal("hello world", CallForSharedMem(COM64InterfaceClass.EntryPoint, "GetDecodeString||ERR4RfyKaaWKLKWrbWUifw==||" + Key));
            Assert.Equal("VbCNmoRVf/Pbs+hJbhJEcQ==", CallForSharedMem(COMInterfaceClass.EntryPoint, "GetEncodeString||||" + Key));
        }

        [Fact]
        public void GetAesDecryptFileDataGivesTheSourceText()
        {
            string encrypted = EncryptToFile("加密文件 data");

            Assert.Equal("加密文件 data", CallForSharedMem(COMInterfaceClass.EntryPoint, "GetAesDecryptFileData||" + encrypted + "||" + Key));
        }

        [Fact]
        public void GetAppVryEncryptsForThePrivateKey()
        {
            string cipher = CallForSharedMem(COM64InterfaceClass.EntryPoint, "GetAppVry||app 1.0||" + TestKeys.Public);

            byte[] plain = Encrypt.FromPEM(TestKeys.Pkcs8Private).Decrypt(Convert.FromBase64String(cipher), true);
            Assert.Equal("app 1.0", System.Text.Encoding.UTF8.GetString(plain));
        }

        [Fact]
        public void IncompleteOrUnknownCommandsReturnZero()
        {
            string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            Assert.Equal(0, COMInterfaceClass.EntryPoint(Dir + "GetEncodeString||hello world"));
            Assert.Equal(0, COMInterfaceClass.EntryPoint(Dir + "NoSuchCommand||hello world||" + Key));
            Assert.Equal(0, COMInterfaceClass.EntryPoint(Dir + "AesEncryptFile||" + typeof(Encrypt).Assembly.Location + "||" + target));
            Assert.False(File.Exists(target));
        }
    }
}
