/*
 * Abstract base that holds TripleDES and MD5 providers, a byte buffer, a pass phrase and a salt;
 * its one abstract method means only derived classes can be created.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

namespace DrameDor
{
    public abstract class Encryptor
    {
        private static int s_iValue1;
        private static int s_iValue2;
        private static string s_strValue;

        /// <summary>
        /// Public, so derived or outside code can read and change the key settings directly.
        /// </summary>
        public TripleDESCryptoServiceProvider m_des = new TripleDESCryptoServiceProvider();
        private MD5CryptoServiceProvider m_md5 = new MD5CryptoServiceProvider();
        private Byte[] m_encryptableBytes;

        public string m_strPassPhrase = "YOUR_PASS_PHRASE";

        public string m_strSaltValue = "YOUR_SALT_VALUE";

        /// <summary>
        /// Set by Licensor.ComputeLicenseKey before each key is made; it takes part in the key.
        /// </summary>
        public static string ProductCode = "";
        public static string PassPhrase = "YOUR_PASS_PHRASE";
        public static string SaltValue = "YOUR_SALT_VALUE";

        public abstract void abstractMethod();              // makes this class an abstract class
    }
}
