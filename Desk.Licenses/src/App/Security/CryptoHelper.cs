/*
 * Static extension methods encrypt and decrypt license files and strings. The file methods rewrite
 * a file in place through a sibling temp file named by appending "tmp", using Rijndael keyed from
 * a localized string resource. EncryptText derives a key and IV from two embedded resources with
 * PasswordDeriveBytes and returns Base64 text. ComputeMd5Hash returns a lowercase hex digest, and
 * the last two methods pass strings to a default TripleDesCipher instance.
 */
using Desk.Licenses;
using System;
using System.IO;
using System.Security.Cryptography;

namespace App.Security
{
    internal static class CryptoHelper
    {
        #region Security

        /// <summary>
        /// Password and salt for PasswordDeriveBytes in EncryptText, read from embedded resources
        /// when the class is first used.
        /// </summary>
        private static string SALT_KEY = Desk.Licenses.Properties.Resources.LicenseText;
        private static byte[] VECTOR = Desk.Licenses.Properties.Resources.tmpC6FF;

        internal static void DecryptFileInPlace(this string strFileSource)
        {
            // A missing source file is a silent no-op.
            if (!File.Exists(strFileSource)) return;

            string name = strFileSource + "tmp";
            // A temp file left from an earlier run is removed before new output is written.
            if (File.Exists(name))
            {
                File.Delete(name);
            }

            DecryptFile(strFileSource, name);

            // The original is replaced only once the temp file exists; if DecryptFile throws,
            // control leaves before this point and the original file is kept.
            if (File.Exists(name))
            {
                // File.Move does not overwrite an existing file, so the original must be deleted
                // first.
                File.Delete(strFileSource);
                File.Move(name, strFileSource);
            }
        }

        private static void DecryptFile(string strFileSource, string strFileDest)
        {
            // The same bytes serve as key and IV; with Rijndael's default 128-bit block the IV
            // must be 16 bytes, so this string must be 8 UTF-16 characters or creating the
            // decryptor throws.
            byte[] keyArray = new System.Text.UnicodeEncoding().GetBytes(Desk.Licenses._localization.strings.LocalizedMessage05);

            FileStream fileStream = new FileStream(strFileSource, FileMode.Open);
            RijndaelManaged rijndaelManaged = new RijndaelManaged();

            CryptoStream cryptoStreamObject = new CryptoStream(fileStream, rijndaelManaged.CreateDecryptor(keyArray, keyArray), CryptoStreamMode.Read);

            FileStream fileStreamOut = new FileStream(strFileDest, FileMode.Create);
            int data;

            // ReadByte returns -1 only after the final block has been decrypted and its padding
            // removed.
            while ((data = cryptoStreamObject.ReadByte()) != -1)
                fileStreamOut.WriteByte((byte)data);

            fileStreamOut.Close();
            cryptoStreamObject.Close();
            fileStream.Close();
        }

        internal static void EncryptFileInPlace(this string strFileSource)
        {
            string name = strFileSource + "tmp";

            if (!File.Exists(strFileSource))
            {
                return;
            }

            if (File.Exists(name))
            {
                File.Delete(name);
            }

            EncryptFile(strFileSource, name);
            if (File.Exists(name))
            {
                 // Same swap as in DecryptFileInPlace: delete the original, then move the temp
                 // file into its place.
                 File.Delete(strFileSource);
                 File.Move(name, strFileSource);
            }
        }

        private static void EncryptFile(string strFileSource, string strFileDest)
        {
            try
            {
                byte[] aKeyArray = new System.Text.UnicodeEncoding().GetBytes(Desk.Licenses._localization.strings.LocalizedMessage05);

                FileStream stream = new FileStream(strFileDest, FileMode.Create);
                RijndaelManaged rm = new RijndaelManaged();
                CryptoStream cs = new CryptoStream(stream, rm.CreateEncryptor(aKeyArray, aKeyArray), CryptoStreamMode.Write);

                FileStream source = new FileStream(strFileSource, FileMode.Open);
                int fileData;

                while ((fileData = source.ReadByte()) != -1)
                    cs.WriteByte((byte)fileData);

                source.Close();
                // Closing the CryptoStream writes the final padded block and also closes the
                // underlying file stream.
                cs.Close();
                stream.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Шифрование строки
        /// </summary>
        /// <param name="plainText">Строка, которую необходимо зашифровать</param>
        /// <returns>Зашифрованная строка</returns>
        internal static string EncryptText(this string plainText)
        {
            try
            {
                // Text is encoded as UTF-16, so each character contributes two bytes to the cipher
                // input.
                byte[] plainTextBytes = System.Text.Encoding.Unicode.GetBytes(plainText);
                // Successive GetBytes calls continue one derived sequence: the first 32 bytes
                // become a 256-bit key and the next 16 the IV, so swapping the calls would change
                // both.
                PasswordDeriveBytes password = new PasswordDeriveBytes(SALT_KEY, VECTOR);
                return Convert.ToBase64String(EncryptBytes(plainTextBytes, password.GetBytes(32), password.GetBytes(16)));
            }
            catch (Exception)
            {
                // Any failure, including null input, returns the input unchanged, so the result
                // may be the original plain text.
                return plainText;
            }
        }

        private static byte[] EncryptBytes(byte[] plainTextBytes, byte[] key, byte[] IV)
        {
            MemoryStream memStream = new MemoryStream();
            Rijndael rijndael = Rijndael.Create();
            rijndael.Key = key;
            rijndael.IV = IV;
            CryptoStream cryptStream = new CryptoStream(memStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write);
            cryptStream.Write(plainTextBytes, 0, plainTextBytes.Length);
            // Close flushes the last padded block; MemoryStream.ToArray still works after the
            // stream is closed.
            cryptStream.Close();
            return memStream.ToArray();
        }

        /// <summary>
        /// Хэшировать строку
        /// </summary>
        internal static string ComputeMd5Hash(this string input)
        {
            // Blank input returns "" rather than the digest of an empty string.
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            MD5 md5 = new MD5CryptoServiceProvider();
            // Encoding.Default depends on the runtime and, on .NET Framework, on the system code
            // page, so non-ASCII input can hash differently across machines.
            byte[] inputBytes = System.Text.Encoding.Default.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            var sb = new System.Text.StringBuilder();
            // Each of the 16 digest bytes becomes two lowercase hex digits, giving 32 characters;
            // for example byte 0x0A becomes "0a".
            for (var i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }

            return sb.ToString();
        }

        #endregion

        /// <remarks>Will return empty string for null and empty string values.</remarks>
        internal static string DecryptText(this string input)
        {
            // Whitespace-only input also returns an empty string, not only null and empty.
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            return TripleDesHelpers.TripleDesCipher.CreateDefault().Encrypt(input);
        }

        /// <remarks>Will return empty string for null and empty string values.</remarks>
        internal static string EncryptLicenseText(this string input)
        {
            // Whitespace-only input also returns an empty string, not only null and empty.
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            return TripleDesHelpers.TripleDesCipher.CreateDefault().Decrypt(input);
        }

    }
}
