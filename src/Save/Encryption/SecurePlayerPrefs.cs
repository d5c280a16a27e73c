using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.Save.Encryption
{
    /// <summary>
    /// PlayerPrefs values encrypted with AES-256 (CBC, PKCS7). The key is derived from the
    /// password with PBKDF2 (SHA-256) and a fixed salt. Each value is stored under its own key
    /// name as a base64 string of a fresh random IV followed by the ciphertext of the value's text.
    /// </summary>
    public static class SecurePlayerPrefs
    {
        private static readonly byte[] SALT = Encoding.UTF8.GetBytes("SecurePlayerPrefs.v1.salt");
        private const int ITERATIONS = 10000;
        private const int KEY_BYTES = 32;

        // Deriving a key is deliberately slow, so each password's key is derived once.
        private static readonly Dictionary<string, byte[]> derivedKeys = new Dictionary<string, byte[]>();

        /// <summary>
        /// The default comes back when the key is missing or its value does not decrypt to an int.
        /// </summary>
        public static int GetInt(string key, int defaultValue, string password)
        {
            string text = Decrypt(key, password);
            int value;
            if (text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// The default comes back when the key is missing or its value does not decrypt.
        /// </summary>
        public static string GetString(string key, string defaultValue, string password)
        {
            string text = Decrypt(key, password);
            return text != null ? text : defaultValue;
        }

        public static void SetInt(string key, int value, string password)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture), password);
        }

        public static void SetString(string key, string value, string password)
        {
            PlayerPrefs.SetString(key, Encrypt(value, password));
        }

        /// <summary>
        /// Key names do not depend on the password, so none is needed here.
        /// </summary>
        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        private static string Encrypt(string value, string password)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(password);
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(value);
                byte[] cipher;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }

                byte[] stored = new byte[aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, stored, 0, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, stored, aes.IV.Length, cipher.Length);
                return Convert.ToBase64String(stored);
            }
        }

        /// <summary>
        /// Null when the key is missing or the stored value is not one this class wrote with
        /// this password.
        /// </summary>
        private static string Decrypt(string key, string password)
        {
            if (!PlayerPrefs.HasKey(key))
            {
                return null;
            }

            try
            {
                byte[] stored = Convert.FromBase64String(PlayerPrefs.GetString(key, ""));
                using (Aes aes = Aes.Create())
                {
                    int ivLength = aes.BlockSize / 8;
                    if (stored.Length <= ivLength)
                    {
                        return null;
                    }
                    aes.Key = DeriveKey(password);
                    byte[] iv = new byte[ivLength];
                    Buffer.BlockCopy(stored, 0, iv, 0, ivLength);
                    byte[] cipher = new byte[stored.Length - ivLength];
                    Buffer.BlockCopy(stored, ivLength, cipher, 0, cipher.Length);

                    aes.IV = iv;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        byte[] plain = decryptor.TransformFinalBlock(cipher, 0, cipher.Length);
                        return new UTF8Encoding(false, true).GetString(plain);
                    }
                }
            }
            catch (FormatException)
            {
                // Not base64, or not valid text once decrypted.
                return null;
            }
            catch (ArgumentException)
            {
                // Decoding failures that surface as argument errors (invalid UTF-8, for example).
                return null;
            }
            catch (CryptographicException)
            {
                // Wrong password or altered data: the padding does not check out.
                return null;
            }
        }

        private static byte[] DeriveKey(string password)
        {
            byte[] key;
            if (!derivedKeys.TryGetValue(password, out key))
            {
                using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, SALT, ITERATIONS, HashAlgorithmName.SHA256))
                {
                    key = pbkdf2.GetBytes(KEY_BYTES);
                }
                derivedKeys[password] = key;
            }
            return key;
        }
    }
}
