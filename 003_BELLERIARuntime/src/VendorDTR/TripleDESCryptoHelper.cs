using System;
using System.IO;
using System.Security.Cryptography;

namespace BELLERIA.Data.VendorDTR
{
    /// <summary>
    /// Decrypts a format package (Triple DES, CBC, PKCS7). The key and IV are the runtime's settings,
    /// given base64-encoded in the environment variables BELLERIA_PACKAGE_KEY and BELLERIA_PACKAGE_IV.
    /// </summary>
    public static class TripleDESCryptoHelper
    {
        public const string KeySetting = "BELLERIA_PACKAGE_KEY";
        public const string IVSetting = "BELLERIA_PACKAGE_IV";

        public static byte[] DecryptFromFile(string path)
        {
            using (TripleDES des = TripleDES.Create())
            {
                des.Key = Setting(KeySetting);
                des.IV = Setting(IVSetting);
                using (ICryptoTransform decryptor = des.CreateDecryptor())
                {
                    byte[] data = File.ReadAllBytes(path);
                    return decryptor.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }

        private static byte[] Setting(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value))
            {
                throw new CryptographicException("The setting " + name + " is missing.");
            }
            return Convert.FromBase64String(value);
        }
    }
}
