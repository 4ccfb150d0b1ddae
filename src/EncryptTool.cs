/*
 * Declares the AES operations of Encrypt: Base64 string encryption with a given or derived IV,
 * file encryption and decryption, and reading a decrypted file as text.
 */
namespace EncryptLib
{
    public interface EncryptTool
    {
        string AesEncryptBase64(string SourceStr, string CryptoKey, string CryptoIv);
        string AesDecryptBase64(string SourceStr, string CryptoKey, string CryptoIv);
        string GetEncodeString(string Source, string CryptoKey);
        string GetDecodeString(string Source, string CryptoKey);
        void AesEncryptFile(string sourceFile, string encryptFile, string CryptoKey);
        void AesDecryptFile(string encryptFile, string decryptFile, string CryptoKey);
        string GetAesDecryptFileData(string encryptFile, string CryptoKey);
    }
 
}
