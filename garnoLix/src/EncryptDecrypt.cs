/*
 * Converts a string to Base64 AES ciphertext and back, deriving both key and IV from a fixed
 * passphrase and salt through Rfc2898DeriveBytes. Encrypt and Decrypt must stay mirror images:
 * UTF-16 text, the same passphrase and salt, and the key read before the IV.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System;

namespace garnoLix
{
    public class EncryptDecrypt
    {
        //Used for senting username and password encrypted
        public string Encrypt(string clearText)
        {
            if (!string.IsNullOrEmpty(clearText))
            {
                string encV = "<ENCRYPTION_PASSPHRASE>";
                byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
                using Aes encryptor = Aes.Create();
                Rfc2898DeriveBytes pdb = new(encV, Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>"));
                encryptor.Key = pdb.GetBytes(32);
                // The IV is the next 16 derived bytes after the 32-byte key, so swapping these
                // calls changes both values.
                encryptor.IV = pdb.GetBytes(16);
                using MemoryStream ms = new();
                using (var cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(clearBytes, 0, clearBytes.Length);
                    // Closing flushes the final padded block into ms. Five characters (10 UTF-16
                    // bytes) pad to one 16-byte block, which is 24 Base64 characters.
                    cs.Close();
                }
                clearText = Convert.ToBase64String(ms.ToArray());
            }
            return clearText;
        }

        //Used for decrypting username and password encrypted
        public string Decrypt(string cipherText)
        {
            try
            {
                if (!string.IsNullOrEmpty(cipherText))
                {
                    string encV = "<ENCRYPTION_PASSPHRASE>";
                    // Lets Base64 whose '+' signs arrived as spaces still decode.
                    cipherText = cipherText.Replace(" ", "+");
                    byte[] cipherBytes = Convert.FromBase64String(cipherText);
                    using Aes encryptor = Aes.Create();
                    Rfc2898DeriveBytes pdb = new(encV, Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>"));
                    encryptor.Key = pdb.GetBytes(32);
                    encryptor.IV = pdb.GetBytes(16);
                    using (MemoryStream ms = new())
                    {
                        using (var cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(cipherBytes, 0, cipherBytes.Length);
                            cs.Close();
                        }
                        cipherText = Encoding.Unicode.GetString(ms.ToArray());
                    }
                }
            }
            catch
            {
            }
            // On any failure, such as bad Base64 or bad padding, the input is returned with its
            // spaces already replaced.
            return cipherText;
        }
    }
}
