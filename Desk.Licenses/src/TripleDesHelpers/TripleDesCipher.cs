/*
 * Encrypts strings with Triple DES to Base64 text and decrypts them back, using the ASCII bytes of
 * two strings as key and IV. Both directions share one provider and run through Transform, which
 * streams the bytes through a CryptoStream into memory. Encrypt returns an empty string for null
 * or empty input, and Decrypt returns an empty string on any failure.
 */
using System.Runtime.CompilerServices;
using PropertyNames;

using App.Util;
using Desk.Licenses.Runtime;

using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace TripleDesHelpers
{
    internal class TripleDesCipher
    {
        private TripleDESCryptoServiceProvider provider;
        private UTF8Encoding encoding;
        private byte[] key;
        private byte[] iv;
        public static TripleDesCipher CreateDefault()
        {
            // The key and IV strings come from StringTable lookups.
            return new TripleDesCipher(StringTable.zfqIi2uh6b(614621177 ^ 614613723), StringTable.zfqIi2uh6b(524417447 ^ 524411977));
        }
        public static TripleDesCipher Create(string a, string c)
        {
            return new TripleDesCipher(a, c);
        }
        private TripleDesCipher(string a, string c) {
            Toggles.Initialize();
            provider = new TripleDESCryptoServiceProvider();
            encoding = new UTF8Encoding();
            // Each ASCII character becomes one byte, so the string lengths set the key and IV
            // sizes the provider must accept.
            key = Encoding.ASCII.GetBytes(a);
            iv = Encoding.ASCII.GetBytes(c);
        }
        static TripleDesCipher()
        {
            ResourceAssemblyLoader.EnsureInitialized();
        }
        public string Encrypt(string a)
        {
            if (!string.IsNullOrEmpty(a))
            {
                byte[] c = encoding.GetBytes(a);
                return Convert.ToBase64String(Transform(c, provider.CreateEncryptor(key, iv)));
            }
            return "";
        }
        public string Decrypt(string a)
        {
            try
            {
                // Invalid Base64, null input, or a wrong key or padding all reach the catch and
                // return an empty string.
                byte[] c = Convert.FromBase64String(a);
                byte[] e =  Transform(c, provider.CreateDecryptor(key, iv));
                return encoding.GetString(e);
            }
            catch (Exception) 
            {
                return string.Empty;
            }
        }
        private byte[] Transform(byte[] a, ICryptoTransform c)
        {
            // Empty input is returned as is without running the cipher, so Decrypt("") also gives
            // "".
            if(a.Length == 0)
            {
                return a;
            }
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, c, CryptoStreamMode.Write);
            cryptoStream.Write(a, 0, a.Length);
            // FlushFinalBlock writes the last padded block when encrypting, or strips the padding
            // when decrypting.
            cryptoStream.FlushFinalBlock();
            memoryStream.Position = 0L;
            // Length minus one plus one equals the stream length, so 16 output bytes give a
            // 16-byte array.
            byte[] array = new byte[Convert.ToInt32(memoryStream.Length - 1L) + 1];
            memoryStream.Read(array, 0, Convert.ToInt32(array.Length));
            memoryStream.Close();
            cryptoStream.Close();
            return array;
        }
    }
}
