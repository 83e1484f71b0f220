/*
 * Decrypts Base64 ciphertext with Windows CryptoAPI and gives COM callers a masked form of the
 * plaintext. Generate calls Decrypt, which derives an AES-256 key from an MD5 hash of the shared
 * B1Key bytes. For field types 1 to 3, Decrypt also sets the IV to the MD5 digest of a seed string
 * chosen by that type. Decrypt reads the result as UTF-16 text, and Generate then keeps a few
 * characters and replaces the rest with asterisks, again by field type. Most CryptoAPI failures
 * make Decrypt return an ERROR string rather than throw.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace CRUFL_SAP_B1
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients reach the class only through ICRDecryptAndMask, so
    /// they see only Generate; Decrypt is callable from .NET alone.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("f36054b8-6d3c-4145-9b69-398a52b40597")]
    public class CRDecryptAndMask : ICRDecryptAndMask
    {
        #region Win32_API

        [DllImport("Advapi32.dll")]
        static extern bool CryptAcquireContext(ref IntPtr phProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);
        [DllImport("Advapi32.dll")]
        static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);
        [DllImport("Advapi32.dll")]
        static extern bool CryptCreateHash(IntPtr hProv, uint AlgID, IntPtr hKey, uint dwFlags, ref IntPtr phHash);
        [DllImport("Advapi32.dll")]
        static extern bool CryptDestroyHash(IntPtr hHash);
        [DllImport("Advapi32.dll")]
        static extern bool CryptHashData(IntPtr hHash, byte[] pbData, uint dwDataLen, uint dwFlags);
        [DllImport("Advapi32.dll")]
        static extern bool CryptGetHashParam(IntPtr hHash, uint dwParam, byte[] pbData, ref uint pdwDataLen, uint dwFlags);
        [DllImport("Advapi32.dll")]
        static extern bool CryptDeriveKey(IntPtr hProv, uint AlgID, IntPtr hBaseData, uint dwFlags, ref IntPtr phKey);
        [DllImport("Advapi32.dll")]
        static extern bool CryptSetKeyParam(IntPtr hKey, uint dwParam, byte[] pbData, uint dwFlags);
        [DllImport("Advapi32.dll")]
        static extern bool CryptDecrypt(IntPtr hKey, IntPtr hHash, bool final, uint dwFlags, byte[] pbData, ref uint pdwDataLen);

        [DllImport("Kernel32.dll")]
        static extern uint GetLastError();

        #endregion

        /// <summary>
        /// These ASCII bytes are the only key material, so every field type shares one AES key and
        /// differs only in IV.
        /// </summary>
        static byte[] B1Key = Encoding.ASCII.GetBytes("<B1_KEY_PLACEHOLDER>");

        /// <summary>
        /// COM needs a public parameterless constructor to create the object.
        /// </summary>
        public CRDecryptAndMask()
        { }

        public string Decrypt(string b64Input, int fieldType)
        {
            // Invalid Base64 throws FormatException here, and it is not turned into an ERROR
            // string.
            byte[] Input = Convert.FromBase64String(b64Input);

            IntPtr hProv = IntPtr.Zero;
            bool ret = CryptAcquireContext(ref hProv, null, null, 24 /* PROV_RSA_AES */, 0);
            if (!ret)
                return GetError(1);

            // Stays null for any fieldType other than 1, 2 or 3, so the IV step below is skipped
            // and the key keeps its default IV.
            string sKey = null;
            switch (fieldType)
            {
                case 1:
                    sKey = "<IV_SEED_1_PLACEHOLDER>"; break;
                case 2:
                    sKey = "<IV_SEED_2_PLACEHOLDER>"; break;
                case 3:
                    sKey = "<IV_SEED_3_PLACEHOLDER>"; break;
            }

            IntPtr hHash1 = IntPtr.Zero;
            ret = CryptCreateHash(hProv, 0x00008003 /* CALG_MD5 */, IntPtr.Zero, 0, ref hHash1);
            if (!ret)
                return GetError(2);

            ret = CryptHashData(hHash1, B1Key, (uint)B1Key.Length, 0);
            if (!ret)
                return GetError(3);

            IntPtr hKey = IntPtr.Zero;
            // The key is built from the hash object, so that hash can be destroyed only after this
            // call.
            ret = CryptDeriveKey(hProv, 0x00006810 /* CALG_AES_256 */, hHash1, 1 /* CRYPT_EXPORTABLE */, ref hKey);
            if (!ret)
                return GetError(4);

            ret = CryptDestroyHash(hHash1);
            if (!ret)
                return GetError(5);

            if (sKey != null) {
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] byteData = encoding.GetBytes(sKey);

                IntPtr hHash = IntPtr.Zero;
                ret = CryptCreateHash(hProv, 0x00008003 /* CALG_MD5 */, IntPtr.Zero, 0, ref hHash);
                if (!ret)
                    return GetError(6);

                ret = CryptHashData(hHash, byteData, (uint)byteData.Length, 0);

                // 128/8 = 16 bytes, the MD5 digest length, which also matches the AES block size
                // an IV needs.
                byte[] hHashParam = new byte[128 / 8];
                uint hHashLen = (uint)hHashParam.Length;
                ret = CryptGetHashParam(hHash, 2 /* HP_HASHVALUE */, hHashParam, ref hHashLen, 0);
                if (!ret)
                    return GetError(7);

                ret = CryptDestroyHash(hHash);
                if (!ret)
                    return GetError(8);

                ret = CryptSetKeyParam(hKey, 1 /* KP_IV */, hHashParam, 0);
                if (!ret)
                    return GetError(9);
            }

            uint inputLen = (uint)Input.Length;
            // Decrypts in place; with final set, the provider strips padding and lowers inputLen
            // to the plaintext length, which the decoding below relies on.
            ret = CryptDecrypt(hKey, IntPtr.Zero, true, 0, Input, ref inputLen);
            if (!ret)
                return GetError(10);

            ret = CryptReleaseContext(hProv, 0);
            if (!ret)
                return GetError(11);

            // Read as UTF-16, so a 20-byte plaintext gives 10 characters; Trim then drops
            // surrounding whitespace.
            return Encoding.Unicode.GetString(Input, 0, (int)inputLen).Trim();
        }

        string GetError(uint errorID)
        {
            // A failed key derivation, for example, yields "ERROR(4)(n)": the first number names
            // the step and n is the Win32 code.
            uint dwError = GetLastError();
            return "ERROR(" + errorID + ")(" + dwError + ")";
        }

        public string Generate(string b64Input, int fieldType)
        {
            // An ERROR string from Decrypt is masked the same way as plaintext.
            string temp = Decrypt(b64Input, fieldType);
            string retVal = null;
            switch (fieldType)
            {
                case 0:
                    // Keeps the last four characters, so "123456789" gives "**********6789". A
                    // value shorter than four characters, such as "12", starts at index 0 and is
                    // shown whole after the asterisks.
                    retVal = "**********" + temp.Substring(Math.Max(0, temp.Length - 4));
                    break;
                case 1:
                    // Keeps at most seven leading characters, so "ABCDEFGHIJ" becomes "ABCDEFG"
                    // followed by thirteen asterisks.
                    retVal = temp.Substring(0, Math.Min(7, temp.Length)) + "*************";
                    break;
                case 2:
                    retVal = temp.Substring(0, Math.Min(7, temp.Length)) + "*************";
                    break;
                case 3:
                    // Hides the value entirely, although it is still decrypted first.
                    retVal = "********************";
                    break;
                default:
                    // Unknown types still go through Decrypt, with no IV, before they reach this
                    // branch.
                    retVal = "ERROR: Invalid parameter";
                    break;
            }

            return retVal;
        }
    }

    [ComVisible(true)]
    [Guid("29bfc4b6-471c-4b75-aa58-4a411c7787f2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICRDecryptAndMask
    {
        /// <summary>
        /// A dual interface lets COM clients call Generate through early binding or through
        /// IDispatch.
        /// </summary>
        string Generate(string b64Input, int fieldType);
    }
}
