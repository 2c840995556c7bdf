/*
 * Encrypts and decrypts byte arrays with RijndaelManaged in CBC mode with PKCS7 padding, deriving
 * both the key and the IV from a passphrase. EncryptBytes and TryDecryptBytes repeat the same
 * derivation, so one passphrase yields the same 32-byte key and 16-byte IV in both. Any change to
 * one derivation must be mirrored in the other, or data written earlier will no longer decrypt.
 * Decryption reports cryptographic failure through its return value instead of throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace CalriNia.Services.UserManagementService
{
    internal class SettingsEncryption
    {
        private const string INIT_VECTOR_SALT = "INIT_VECTOR_SALT_PLACEHOLDER";
        private const string KEY_SALT = "KEY_SALT_PLACEHOLDER";
        private const int KEY_SIZE = 256;
        /// <summary>
        /// 256 / 8 = 32 bytes, the key length requested from PasswordDeriveBytes.
        /// </summary>
        private const int DEFAULT_CB = KEY_SIZE / 8;

        public byte[] EncryptBytes(byte[] rawBytes, string passPhrase)
        {
            // The IV is the first 16 bytes (128 / 8) of a SHA-256 hash over the UTF-16 salt plus
            // passphrase, so a given passphrase always yields the same IV.
            byte[] initVectorBytes = SHA256.Create().ComputeHash(Encoding.Unicode.GetBytes(INIT_VECTOR_SALT + passPhrase)).AsSpan(0, 128/8).ToArray();
            byte[] keyBytes = Encoding.Unicode.GetBytes(KEY_SALT);
            byte[] passwordBytes = new PasswordDeriveBytes(passPhrase, keyBytes).GetBytes(DEFAULT_CB);
            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;
            symmetricKey.Padding = PaddingMode.PKCS7;
            ICryptoTransform encryptor = symmetricKey.CreateEncryptor(passwordBytes, initVectorBytes);
            byte[] cryptBytes;

            // Disposing the CryptoStream before ToArray writes the final padded block; for
            // example, 20 input bytes come out as 32. ToArray still works after the inner
            // MemoryStream has been closed.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(rawBytes, 0, rawBytes.Length);
                }
                cryptBytes = memoryStream.ToArray();
            }

            return cryptBytes;
        }

        public bool TryDecryptBytes(byte[] cryptBytes, string passPhrase, out byte[] decodedBytes)
        {
            byte[] initVectorBytes = SHA256.Create().ComputeHash(Encoding.Unicode.GetBytes(INIT_VECTOR_SALT + passPhrase)).AsSpan(0, 128 / 8).ToArray();
            byte[] keyBytes = Encoding.Unicode.GetBytes(KEY_SALT);
            byte[] passwordBytes = new PasswordDeriveBytes(passPhrase, keyBytes).GetBytes(DEFAULT_CB);
            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;
            symmetricKey.Padding = PaddingMode.PKCS7;
            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(passwordBytes, initVectorBytes);
            byte[] decryptedBytes;
            int decryptedRecordLength;
            bool success;
            try
            {
                using (MemoryStream memoryStream = new MemoryStream(cryptBytes))
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                {
                    // PKCS7 output is never shorter than the plaintext, so the ciphertext length
                    // bounds the buffer. ReadAtLeast returns the real count; for example, 32
                    // encrypted bytes may yield 20.
                    decryptedBytes = new byte[cryptBytes.Length];
                    decryptedRecordLength = cryptoStream.ReadAtLeast(decryptedBytes, decryptedBytes.Length, throwOnEndOfStream: false);
                    success = true;
                }
            }
            catch(System.Security.Cryptography.CryptographicException cryptoEx)
            {
                Debug.LogWarning(cryptoEx.GetType() + ": " + cryptoEx.Message);
                decryptedBytes = new byte[0];
                decryptedRecordLength = 0;
                success = false;
            }

            if (success)
            {
                // This trims the oversized buffer to the bytes actually decrypted.
                decodedBytes = new byte[decryptedRecordLength];
                System.Buffer.BlockCopy(decryptedBytes, 0, decodedBytes, 0, decryptedRecordLength);
                return true;
            }

            decodedBytes = null;
            return false;
        }
    }
}
