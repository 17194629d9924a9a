using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BrideLio.Portable
{
    /// <summary>
    /// AES-256-CBC with keys derived from the key string (SHA-512: first half for AES, second half
    /// for an HMAC-SHA256 tag). The text is Base64 of IV (16) + cipher + tag (32), so a random IV
    /// travels with it and text that was not made with the same key is refused.
    /// </summary>
    public class SecurityController
    {
        const int Iv = 16, Tag = 32;

        public string Encrypt(string key, string text)
        {
            if (text == null) return null;
            byte[] claves = Claves(key);
            using (var aes = Aes.Create())
            {
                aes.Key = claves.Take(32).ToArray();
                aes.GenerateIV();
                byte[] datos = Encoding.UTF8.GetBytes(text);
                byte[] cifrado = aes.CreateEncryptor().TransformFinalBlock(datos, 0, datos.Length);
                byte[] cuerpo = aes.IV.Concat(cifrado).ToArray();
                using (var hmac = new HMACSHA256(claves.Skip(32).ToArray()))
                    return Convert.ToBase64String(cuerpo.Concat(hmac.ComputeHash(cuerpo)).ToArray());
            }
        }

        /// <summary>
        /// Returns null for text it cannot read: not Base64, too short, another key, altered.
        /// </summary>
        public string Decrypt(string key, string cipher)
        {
            try
            {
                byte[] todo = Convert.FromBase64String(cipher);
                if (todo.Length < Iv + 16 + Tag) return null;
                byte[] claves = Claves(key);
                byte[] cuerpo = todo.Take(todo.Length - Tag).ToArray();
                using (var hmac = new HMACSHA256(claves.Skip(32).ToArray()))
                    if (!hmac.ComputeHash(cuerpo).SequenceEqual(todo.Skip(cuerpo.Length)))
                        return null;
                using (var aes = Aes.Create())
                {
                    aes.Key = claves.Take(32).ToArray();
                    aes.IV = cuerpo.Take(Iv).ToArray();
                    byte[] datos = aes.CreateDecryptor().TransformFinalBlock(cuerpo, Iv, cuerpo.Length - Iv);
                    return Encoding.UTF8.GetString(datos);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        static byte[] Claves(string key)
        {
            using (var sha = SHA512.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
        }
    }
}
