/*
 * Implements EncryptTool with AES for strings and files and adds RSA encryption from PEM text. The
 * string methods share DoAesEncrypt and DoAesDecrypt, which run UTF-8 text through a CryptoStream
 * into memory, exchange Base64 and return an empty string on any failure. The key-only string
 * methods and the file methods derive their IV as the MD5 hash of one fixed string, so matching
 * encrypt and decrypt methods agree given the same key. File encryption brackets the content with
 * a 19-byte timestamp that both decrypting file methods strip by offset. FromPEM parses key bytes
 * by hand for GetAppVry.
 */
using System.Security.Cryptography;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using System;

namespace EncryptLib
{
    public class Encrypt : EncryptTool
    {
        #region "AES 字符串加密"
        /// <summary>
        /// Uses the provider's default CBC mode with PKCS7 padding. A 5-byte UTF-8 input becomes
        /// one 16-byte block, and a 16-byte input becomes two. Any failure, such as a key that is
        /// not 16, 24 or 32 bytes or an IV that is not 16 bytes, returns an empty string.
        /// </summary>
        private string DoAesEncrypt(string Source, byte[] keyBytes, byte[] ivBytes)
        {
            string result = "";
            try
            {
                //使用aes算法 加密
                Aes aesAlg = new AesCryptoServiceProvider();
                aesAlg.Key = keyBytes;
                aesAlg.IV = ivBytes;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor();//创建对称加密器对象
                byte[] byte_source = Encoding.UTF8.GetBytes(Source);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))//定义将数据流链接到加密转换的流
                    {
                        cryptoStream.Write(byte_source, 0, byte_source.Length);
                        // FlushFinalBlock writes the padded last block, so ToArray sees the
                        // complete ciphertext.
                        cryptoStream.FlushFinalBlock();
                        result = Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Reverses DoAesEncrypt. Invalid Base64, a wrong key or IV, or bad padding all end in the
        /// catch and return an empty string.
        /// </summary>
        private string DoAesDecrypt(string Source, byte[] keyBytes, byte[] ivBytes)
        {
            string result = "";
            try
            {
                //使用aes算法  解密
                Aes aesAlg = new AesCryptoServiceProvider();
                aesAlg.Key = keyBytes;
                aesAlg.IV = ivBytes;
                ICryptoTransform decry_Transform = aesAlg.CreateDecryptor();
                byte[] txtBytes = Convert.FromBase64String(Source);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decry_Transform, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(txtBytes, 0, txtBytes.Length);
                        cryptoStream.FlushFinalBlock();
                        result = Encoding.UTF8.GetString(memoryStream.ToArray());
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Key and IV are the raw UTF-8 bytes of the strings. A 16-character ASCII key selects
        /// AES-128, and the IV string must encode to exactly 16 bytes.
        /// </summary>
        public string AesEncryptBase64(string SourceStr, string CryptoKey, string CryptoIv)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            byte[] ivBytes = Encoding.UTF8.GetBytes(CryptoIv);
            return this.DoAesEncrypt(SourceStr, keyBytes, ivBytes);
        }

        public string AesDecryptBase64(string SourceStr, string CryptoKey, string CryptoIv)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            byte[] ivBytes = Encoding.UTF8.GetBytes(CryptoIv);
            return this.DoAesDecrypt(SourceStr, keyBytes, ivBytes);
        }
        #endregion

        #region "AES 无IV 字符串加密"
        public string GetEncodeString(string Source, string CryptoKey)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            // The MD5 hash is always 16 bytes, which matches the AES block size, so only the key
            // length can make this fail.
            byte[] ivBytes = md5.ComputeHash(Encoding.UTF8.GetBytes("28854491"));
            return this.DoAesEncrypt(Source, keyBytes, ivBytes);
        }

        public string GetDecodeString(string Source, string CryptoKey)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            byte[] ivBytes = md5.ComputeHash(Encoding.UTF8.GetBytes("28854491"));
            return this.DoAesDecrypt(Source, keyBytes, ivBytes);
        }

        #endregion

        #region "AES文件加密"
        //文件加密，并采用"加盐"方式。加密内容为(yyyy/MM/dd/HH/mm/ss)+源数据+(yyyy/MM/dd/HH/mm/ss)
        public void AesEncryptFile(string sourceFile, string encryptFile, string CryptoKey)
        {
            // Missing arguments or a missing source file return silently without creating the
            // output file. A key of the wrong length throws when it is assigned below.
            if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(encryptFile) || string.IsNullOrEmpty(CryptoKey))
            {
                return;
            }
            if (!File.Exists(sourceFile))
            {
                return;
            }
            Aes aes = new AesCryptoServiceProvider();
            MD5 md5 = new MD5CryptoServiceProvider();

            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            byte[] ivBytes = md5.ComputeHash(Encoding.UTF8.GetBytes("28854491"));

            aes.Key = keyBytes;
            aes.IV = ivBytes;
            //获取当前时间
            DateTime date = DateTime.Now;
            // The invariant format always gives 4+2+2+2+2+2 digits plus five separators, which is
            // 19 ASCII characters and so 19 bytes. Both decrypting methods rely on this width.
            string dt = date.ToString("yyyy/MM/dd/HH/mm/ss", System.Globalization.CultureInfo.InvariantCulture);
            //转换为字节,每个字节19长度
            byte[] d1 = Encoding.UTF8.GetBytes(dt);
            using (FileStream fs = new FileStream(sourceFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                using (FileStream enFS = new FileStream(encryptFile, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    byte[] b = new byte[fs.Length];
                    fs.Read(b, 0, b.Length);
                    using (CryptoStream cs = new CryptoStream(enFS, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // The content is encrypted as one stream between two copies of the
                        // timestamp. A 100-byte file becomes 138 plaintext bytes and, after
                        // padding, 144 ciphertext bytes.
                        cs.Write(d1, 0, d1.Length);
                        cs.Write(b, 0, b.Length);
                        cs.Write(d1, 0, d1.Length);
                        cs.FlushFinalBlock();
                    }
                }
            }
        }

        //文件解密
        public void AesDecryptFile(string encryptFile, string decryptFile, string CryptoKey)
        {
            // The output file is created, truncating any existing one, before decryption starts,
            // so an exception afterwards leaves it empty.
            if (string.IsNullOrEmpty(encryptFile) || string.IsNullOrEmpty(decryptFile) || string.IsNullOrEmpty(CryptoKey))
            {
                return;
            }
            if (!File.Exists(encryptFile))
            {
                return;
            }
            Aes aes = new AesCryptoServiceProvider();
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            byte[] ivBytes = md5.ComputeHash(Encoding.UTF8.GetBytes("28854491"));
            aes.Key = keyBytes;
            aes.IV = ivBytes;
            using (FileStream fs = new FileStream(encryptFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                using (FileStream deFS = new FileStream(decryptFile, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    byte[] d = new byte[fs.Length];
                    fs.Read(d, 0, d.Length);
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(d, 0, d.Length);
                            cs.FlushFinalBlock();
                            byte[] b = ms.ToArray();
                            // Skips the leading timestamp and drops the trailing one. For 138
                            // decrypted bytes this writes bytes 19 through 118, the original 100.
                            // Fewer than 38 bytes makes the count negative and throws.
                            deFS.Write(b, 19, b.Length - 38);
                            deFS.Flush();
                        }
                    }

                }
            }
        }
        //获取文件源数据
        public string GetAesDecryptFileData(string encryptFile, string CryptoKey)
        {
            // Empty arguments, a missing file or any failure inside the try give an empty string.
            // The key is assigned before the try, so a key of the wrong length still throws.
            string result = "";
            if (string.IsNullOrEmpty(encryptFile) || string.IsNullOrEmpty(CryptoKey))
            {
                return result;
            }
            if (!File.Exists(encryptFile))
            {
                return result;
            }
            Aes aes = new AesCryptoServiceProvider();
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] keyBytes = Encoding.UTF8.GetBytes(CryptoKey);
            byte[] ivBytes = md5.ComputeHash(Encoding.UTF8.GetBytes("28854491"));
            aes.Key = keyBytes;
            aes.IV = ivBytes;
            try
            {
                using (FileStream fs = new FileStream(encryptFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        byte[] d = new byte[fs.Length];
                        fs.Read(d, 0, d.Length);

                        using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(d, 0, d.Length);
                            cs.FlushFinalBlock();
                            string dat = Encoding.UTF8.GetString(ms.ToArray());
                            // The timestamps are ASCII, so trimming 19 characters from each end
                            // removes exactly their 19 bytes.
                            result = dat.Substring(19, dat.Length - 38);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return result;
        }


        #endregion

        #region RSA加解密

        /// <summary>
        /// Removes each dash-delimited BEGIN or END line and all whitespace, leaving only the
        /// Base64 body.
        /// </summary>
        static Regex _PEMCode = new Regex(@"--+.+?--+|\s+"); // PEM编码正则表达式
        static byte[] _SeqOID = new byte[] { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };
        static byte[] _Ver = new byte[] { 0x02, 0x01, 0x00 };

        // 将字节数组转为 Base64 编码的字符串
        public static string Base64EncodeBytes(byte[] byts)
        {
            return Convert.ToBase64String(byts);
        }

        // 将 Base64 编码的字符串转为字节数组
        public static byte[] Base64DecodeBytes(string str)
        {
            try
            {
                return Convert.FromBase64String(str);
            }
            catch
            {
                return null;
            }
        }

        // 从 PEM 字符串中获取 RSA 对象
        public static RSACryptoServiceProvider FromPEM(string pem)
        {
            // All three local functions advance one shared cursor, idx. Reads must therefore
            // follow the exact byte layout of the key, and any mismatch throws.
            var rsa = new RSACryptoServiceProvider(new CspParameters() { Flags = System.Security.Cryptography.CspProviderFlags.UseMachineKeyStore });
            RSAParameters rsaParams = new RSAParameters();
            string str = _PEMCode.Replace(pem, "");
            byte[] data = Base64DecodeBytes(str);

            if (data == null)
            {
                throw new Exception("PEM内容无效");
            }

            int idx = 0;

            // Checks the tag byte at idx and then reads a length. A byte below 0x80 is the length
            // itself, 0x81 means one length byte follows, and 0x82 means two big-endian bytes
            // follow. For example, 30 82 01 22 yields 0x0122 = 290 with idx past all four bytes.
            Func<byte, int> readLen = first =>
            {
                if (data[idx] == first)
                {
                    if (data[++idx] == 0x81)
                    {
                        ++idx;
                        return data[idx++];
                    }
                    else if (data[idx] == 0x82)
                    {
                        ++idx;
                        return (data[idx++] << 8) + data[idx++];
                    }
                    else if (data[idx] < 0x80) // 1-127
                    {
                        return data[idx++];
                    }
                }
                throw new Exception("PEM未能提取到数据"); // 参数不存在
            };

            // Drops a leading 0x00, so a 257-byte value that starts with zero, such as a 2048-bit
            // modulus, comes back as 256 bytes.
            Func<byte[]> rData = () =>
            {
                int len = readLen(0x02);
                if (data[idx] == 0x00)
                {
                    len--; ++idx;
                } // 忽略开头的 0x00

                byte[] rs = new byte[len];
                for (int i = 0; i < len; i++)
                {
                    rs[i] = data[idx + i];
                }

                idx += len;
                return rs;
            };

            // Advances idx even on a mismatch, so a caller that then tries another layout must
            // restore idx itself.
            Func<byte[], bool> eqRead = byts =>
            {
                for (int i = 0; i < byts.Length; ++i)
                {
                    if (idx >= data.Length || byts[i] != data[idx++])
                    {
                        return false;
                    }
                }
                return true;
            };

            // Substring checks choose the branch, and the lengths that readLen returns here are
            // discarded. Only the sequence of tags is checked.
            if (pem.Contains("PUBLIC KEY"))
            {
                readLen(0x30);
                if (!eqRead(_SeqOID))
                {
                    throw new Exception("PEM未知格式");
                }
                readLen(0x03); ++idx; // 忽略 0x00
                readLen(0x30);
                rsaParams.Modulus = rData();
                rsaParams.Exponent = rData();
            }
            else if (pem.Contains("PRIVATE KEY"))
            {
                readLen(0x30);
                if (!eqRead(_Ver))
                {
                    throw new Exception("PEM未知版本");
                }
                // Saved because eqRead moves idx even when it fails, and the unwrapped layout must
                // restart here.
                int tidx = idx;
                if (eqRead(_SeqOID)) // ASN.1结构多套了一层
                {
                    readLen(0x04);
                    readLen(0x30);
                    if (!eqRead(_Ver))
                    {
                        throw new Exception("PEM版本无效");
                    }
                }
                else
                {
                    idx = tidx;
                }
                rsaParams.Modulus = rData();
                rsaParams.Exponent = rData();
                rsaParams.D = rData();
                rsaParams.P = rData();
                rsaParams.Q = rData();
                rsaParams.DP = rData();
                rsaParams.DQ = rData();
                rsaParams.InverseQ = rData();
            }
            else
            {
                throw new Exception("pem需要BEGIN END标头");
            }
            rsa.ImportParameters(rsaParams);
            return rsa;
        }

        /// <summary>
        /// Uses OAEP padding, which with SHA-1 limits the input to the key size minus 42 bytes, for
        /// example 214 bytes for a 2048-bit key. A private-key PEM also works, since its modulus
        /// and exponent are imported.
        /// </summary>
        public  string GetAppVry(string strData, string pem)
        {
            var rsa = FromPEM(pem);
            byte[] bData = Encoding.UTF8.GetBytes(strData);
            return Convert.ToBase64String(rsa.Encrypt(bData,true));
        }
        


        #endregion
    }

    /// <summary>
    /// Signature that EntryPoint uses for the native SetSharedMem export. Its int return becomes
    /// EntryPoint's result.
    /// </summary>
    public delegate int SetSharedMem(string value);
}
