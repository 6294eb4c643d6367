/*
 * Rijndael encryption for licence keys: the key and IV are derived from the pass phrase, the
 * product code and the salt, so two products give two keys for one serial.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace DrameDor
{
    public class CRijndael : Encryptor
    {
        /// <summary>
        /// Only stores the pass phrase and salt; the key and IV are derived again on each
        /// EncryptString call.
        /// </summary>
        public CRijndael(string strPassPhrase, string strSaltValue)
        {
            m_strPassPhrase = strPassPhrase;
            m_strSaltValue = strSaltValue;
        }

        public override void abstractMethod()
        {
        }

        //==============================================
        public string RemoveExtraneousCharacters(string strSource)
        {
            // Drops every character outside ASCII letters and digits, so "AB-12 cd" becomes
            // "AB12cd".
            return Regex.Replace(strSource, "[^a-zA-Z0-9]", "");
        }

        //==============================================
        public string EncryptString(string strPlainText)
        {
            // The password is the pass phrase followed by ProductCode, and the salt is the UTF-8
            // bytes of the salt value; a salt shorter than eight bytes makes this constructor
            // throw.
            Rfc2898DeriveBytes derivedBytes = new Rfc2898DeriveBytes(m_strPassPhrase + ProductCode, Encoding.UTF8.GetBytes(m_strSaltValue));

            using (RijndaelManaged rijndael = new RijndaelManaged())
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The key and IV come from one derived stream in order: the first 32 bytes form
                // the key and the next 16 the IV, so swapping these lines changes both.
                rijndael.Key = derivedBytes.GetBytes(32);
                rijndael.IV = derivedBytes.GetBytes(16);

                // The CryptoStream must be disposed before ToArray so the final padded block is
                // written into memoryStream.
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndael.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] plainBytes = Encoding.UTF8.GetBytes(strPlainText);
                    cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                }

                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }
    }
}
