using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// Symmetric encryption of the client's saved secrets (cached passwords, exported user lists):
    /// Rijndael (AES-256, CBC) with the program's fixed key, so only the program reads them back.
    /// </summary>
    public static class Crypt
    {
        static readonly byte[] salt = Encoding.UTF8.GetBytes("qualelia.CaptureCAM.Crypt");
        const string Passphrase = "qualelia.CaptureCAM";

        static SymmetricAlgorithm CreateAlgorithm()
        {
            var rijndael = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7, KeySize = 256, BlockSize = 128 };
            using (var derive = new Rfc2898DeriveBytes(Passphrase, salt, 1000))
            {
                rijndael.Key = derive.GetBytes(32);
                rijndael.IV = derive.GetBytes(16);
            }
            return rijndael;
        }

        public static byte[] RijndaelEncrypt(string plainText)
        {
            if (plainText == null)
                return null;
            using (SymmetricAlgorithm alg = CreateAlgorithm())
            using (ICryptoTransform enc = alg.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                return enc.TransformFinalBlock(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Null when the data is missing or was not made by RijndaelEncrypt.
        /// </summary>
        public static string RijndaelDecryptToString(byte[] encrypted)
        {
            if (encrypted == null || encrypted.Length == 0)
                return null;
            try
            {
                using (SymmetricAlgorithm alg = CreateAlgorithm())
                using (ICryptoTransform dec = alg.CreateDecryptor())
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(encrypted, 0, encrypted.Length));
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// The encrypted text as base64, for XML files.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            byte[] data = RijndaelEncrypt(plainText ?? string.Empty);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Empty when the text is empty or not made by Encrypt.
        /// </summary>
        public static string Decrypt(string encryptedText)
        {
            if (string.IsNullOrEmpty(encryptedText))
                return string.Empty;
            try
            {
                return RijndaelDecryptToString(Convert.FromBase64String(encryptedText)) ?? string.Empty;
            }
            catch (FormatException)
            {
                return string.Empty;
            }
        }
    }
}
