using System;
using System.IO;
using EncryptLib;
using Xunit;

namespace EncryptLib.Tests
{
    // The commands as the host calls them, after its folder, where the stand-ins are.
    public class EntryPointTests
    {
        private const string Key = "0123456789abcdef";
        private static readonly string Dir = Path.GetDirectoryName(typeof(EntryPointTests).Assembly.Location) + "/||";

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
            string encrypted = EncryptToFile("line one\nline two\n");
            string decrypted = Path.GetTempFileName();

            Assert.Equal(1, COMInterfaceClass.EntryPoint(Dir + "AesDecryptFile||" + encrypted + "||" + decrypted + "||" + Key));
            Assert.Equal("line one\nline two\n", File.ReadAllText(decrypted));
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
