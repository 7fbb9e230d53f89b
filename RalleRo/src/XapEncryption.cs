/*
 * Encrypts and decrypts whole files with DES, streaming each file through a CryptoStream rather
 * than loading it into memory, with one key and IV shared by both methods.
 */
using System.IO;
using System.Security.Cryptography;

namespace RalleRo
{
    /// <summary>
    /// DES encryption of the configuration files: a table saved with isEncrypted is written to the
    /// ".xap" file by EncryptFile and read back through DecryptFile.
    /// </summary>
    public static class XapEncryption
    {
        /// <summary>
        /// Changing the key or IV leaves files already written with them no longer decryptable.
        /// </summary>
        private static readonly byte[] key = { 0x4B, 0x34, 0x57, 0x0D, 0x7E, 0x1A, 0x77, 0x65 };
        private static readonly byte[] iv = { 0x58, 0x41, 0x50, 0x5F, 0x43, 0x6F, 0x6E, 0x66 };

        public static void EncryptFile(string plainPath, string encryptedPath)
        {
            using (DES des = DES.Create())
            using (FileStream input = File.OpenRead(plainPath))
            using (FileStream output = File.Create(encryptedPath))
            using (CryptoStream crypto = new CryptoStream(output, des.CreateEncryptor(key, iv), CryptoStreamMode.Write))
            {
                // The innermost using disposes the CryptoStream first, which writes the final
                // padded block into output before output is closed.
                input.CopyTo(crypto);
            }
        }

        public static void DecryptFile(string encryptedPath, string plainPath)
        {
            // The encrypted file is opened before plainPath is created, so a missing source leaves
            // no empty plain file.
            using (DES des = DES.Create())
            using (FileStream input = File.OpenRead(encryptedPath))
            using (CryptoStream crypto = new CryptoStream(input, des.CreateDecryptor(key, iv), CryptoStreamMode.Read))
            using (FileStream output = File.Create(plainPath))
            {
                // Padding is removed at the end of the stream; a wrong key or damaged file usually
                // throws a CryptographicException here.
                crypto.CopyTo(output);
            }
        }
    }
}
