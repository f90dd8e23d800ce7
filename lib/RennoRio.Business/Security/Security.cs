using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RennoRio.Business
{
    /// <summary>
    /// Protects the stored database password: AES with a key derived from a pass phrase, Base64 in
    /// the settings file.
    /// </summary>
    public static class Security
    {
        private static readonly byte[] salt = Encoding.ASCII.GetBytes("DorbeRex.Settings");

        public static string EncryptString(string text, string passPhrase)
        {
            using (Aes aes = CreateAes(passPhrase))
            using (MemoryStream output = new MemoryStream())
            {
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
                    crypto.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Reads back a string from EncryptString; an empty string stays empty.
        /// </summary>
        public static string DecryptString(string cipherText, string passPhrase)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return "";
            }
            using (Aes aes = CreateAes(passPhrase))
            using (CryptoStream crypto = new CryptoStream(new MemoryStream(Convert.FromBase64String(cipherText)), aes.CreateDecryptor(), CryptoStreamMode.Read))
            using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static Aes CreateAes(string passPhrase)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(passPhrase, salt, 1000))
            {
                aes.Key = key.GetBytes(32);
                aes.IV = key.GetBytes(16);
            }
            return aes;
        }
    }
}
