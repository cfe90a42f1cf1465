/*
 * Encrypt and Decrypt both build their AES object through _CreateCipher, so a text decrypts only
 * when every argument (pass phrase, salt, hash name, iteration count, vector and key size) matches
 * the one used to encrypt it. Text goes to bytes as UTF-8; salt and vector go as ASCII.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GarlaRo
{
    /// <summary>
    /// Text cipher: AES in CBC mode with a key derived from a pass phrase and salt (PBKDF2 over the
    /// named hash and number of iterations) and the given 16-character initialisation vector. The
    /// cipher text is one line of Base64.
    /// </summary>
    public static class HM_Encrypt
    {
        public static string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm,
            int passwordIterations, string initVector, int keySize)
        {
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
            using (SymmetricAlgorithm aes = _CreateCipher(passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                // PKCS7 pads to whole 16-byte blocks: 5 bytes of text give 16 bytes of cipher and
                // 24 Base64 characters, while 16 bytes give 32 and 44.
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
            }
        }

        public static string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm,
            int passwordIterations, string initVector, int keySize)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (SymmetricAlgorithm aes = _CreateCipher(passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }

        private static SymmetricAlgorithm _CreateCipher(string passPhrase, string saltValue, string hashAlgorithm,
            int passwordIterations, string initVector, int keySize)
        {
            byte[] salt = Encoding.ASCII.GetBytes(saltValue);
            SymmetricAlgorithm aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(passPhrase, salt, passwordIterations, new HashAlgorithmName(hashAlgorithm)))
            {
                // keySize is in bits, so 256 takes 32 derived bytes; AES accepts only 128, 192 or
                // 256.
                aes.Key = key.GetBytes(keySize / 8);
            }
            // AES needs a 16-byte vector, and ASCII gives one byte per character.
            aes.IV = Encoding.ASCII.GetBytes(initVector);
            return aes;
        }
    }
}
