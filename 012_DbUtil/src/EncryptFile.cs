using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace DbUtil
{
	/// <summary>
	/// Wraps the Windows data protection service (CryptProtectData/CryptUnprotectData) with a fixed
	/// entropy string, and adds file and connection string helpers on top. Data protected here can
	/// only be unprotected with the same entropy and, because CRYPTPROTECT_LOCAL_MACHINE is never
	/// passed, only by the same Windows user.
	/// </summary>
	public class EncryptFile
	{

        // Structure for CryptoAPI
        [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        internal struct DATA_BLOB
        {
            /// <summary>
            /// Field order and types must match the native DATA_BLOB exactly: a byte count followed
            /// by a pointer.
            /// </summary>
            public int cbData;
            public IntPtr pbData;
        }

        // Key type
        public enum KeyType : int
        {
            UserKey = 1,    // per User
            MachineKey = 2  // per Machine
        }

        private static KeyType defaultKeyType = KeyType.UserKey;

        // Prompt structure certian dwFlags of CryptProtectData/CryptUnprotectData dictates the param pPrompt to take what form
        #region CRYPTPROTECT_PROMPTSTRUCT Structure
        [StructLayout(LayoutKind.Sequential,CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
        internal struct CRYPTPROTECT_PROMPTSTRUCT
        {
            public int cbSize;              // size of structure NOT of szPrompt(wchar*)
            public int dwPromptFlags;       // May be 0
            public IntPtr hwndApp;          // Set IntPtr.Zero if no dialog 
            public string szPrompt;         // Must be NULL or Allocated by LocalAlloc when passed
        }
        #endregion

        #region PInvoke
        // Constants of flags used
        // Force no UI
        private const Int32 CRYPTPROTECT_UI_FORBIDDEN = 0x1;

        // Bind Encryption to Local Computer, not User for Machine-Key Encryption
        private const Int32 CRYPTPROTECT_LOCAL_MACHINE = 0x4;

        // Protect it
        [DllImport("crypt32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern bool CryptProtectData(
            ref DATA_BLOB pPlainText,		    // ptr to DataBlob with input data
            String szDescription,	            // Name of Encryption
            ref DATA_BLOB pEntropy,	            // ptr to Additional Key
            IntPtr pReserved,                   // Reserved
            ref CRYPTPROTECT_PROMPTSTRUCT pPrompt,  // ptr to CRYPTPROTECT_PROMPTSTRUCT (UI) structure
            Int32 dwFlags,	                    // only affects CryptProtectData()
            ref DATA_BLOB pCipherText		    // ptr to Encrypted output data
            );

        // Unprotect it
        [DllImport("crypt32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern bool CryptUnprotectData(
            ref DATA_BLOB pCipherText,          // ptr to DataBlob with input data
            ref String pszDescription,	        // Name of Encryption
            ref DATA_BLOB pEntropy,	            // ptr to Additional Key
            IntPtr pReserved,                   // Reserved
            ref CRYPTPROTECT_PROMPTSTRUCT pPrompt,  // ptr to CRYPTPROTECT_PROMPTSTRUCT (UI) structure
            Int32 dwFlags,	                    // only affects CryptProtectData()
            ref DATA_BLOB pPlainText		    // ptr to decrypted output data
            );

        #endregion

        // Fill the CryptProtectPromt Structure to prevent Prompts
        private static void InitPrompt(ref CRYPTPROTECT_PROMPTSTRUCT ps)
        {
            // The native side checks cbSize against the marshaled size, not the managed size.
            ps.cbSize = Marshal.SizeOf(typeof(CRYPTPROTECT_PROMPTSTRUCT));
            ps.dwPromptFlags = 0;
            ps.hwndApp = System.IntPtr.Zero;
            ps.szPrompt = null;
        }

        // Initialize a DataBlob Structure with a valid value.
        private static void InitBLOB(Byte[] data, ref DATA_BLOB blob)
        {
            // A null input becomes a zero-length blob. The caller owns pbData and must free it
            // with FreeHGlobal.
            if (data == null) data = new byte[] { }; // Define non-null array
            // Allocate memory for the BLOB data.
            blob.pbData = Marshal.AllocHGlobal((int)data.Length);

            // Specify number of bytes in the BLOB.
            blob.cbData = (int)data.Length;

            // Copy data from original source to the BLOB structure.
            Marshal.Copy(data, 0, blob.pbData, (int)data.Length);
        }

        // Default Password
        static string strDefaultPwd;
        // Entropy Password (encoded)
        const string strXLR = "ENTROPY_KEY_PLACEHOLDER";
        /// <summary>
        /// Cipher alphabet for EasyDecrypt. Every character must appear only once, or IndexOf
        /// returns the first match and decoding shifts from the wrong position.
        /// </summary>
        const string sCode = "Mpq80wTISdVh3_97rlBxcPeJaNLs+5joi4gkfy;6OZKXD1znQGHFWC-tuAUYEv2mRb";



		public static bool ProtectData(ref Byte[] Data, ref Byte[] DataOut)
		{
			Boolean RetVal = false;
            DATA_BLOB blobPlainText = new DATA_BLOB();
            DATA_BLOB blobCipherText = new DATA_BLOB();
            DATA_BLOB blobEntropy = new DATA_BLOB();
            CRYPTPROTECT_PROMPTSTRUCT ps = new CRYPTPROTECT_PROMPTSTRUCT();		// Not used
            string szDesc = String.Empty;

            if (Data == null) Data = new byte[] { }; // Define non-null array

			// Prepare CRYPTPROTECT_PROMPTSTRUCT, not really needed cause not used
			InitPrompt(ref ps);

			try 
			{
				// Create initialize pPlaintext DataBlob from Byte[] Plaintext
                try { InitBLOB(Data, ref blobPlainText); }
				catch (Exception ex) { throw new Exception("Cannot initialize plaintext BLOB.", ex); }

                // Get Our Entropy Password... encoded
                strDefaultPwd = EasyDecrypt(strXLR);
                // The entropy must be byte-identical in ProtectData and UnProtectData. Changing
                // strXLR, sCode or this encoding makes every previously protected file and
                // password unreadable.
                byte[] bEntropy = System.Text.Encoding.UTF8.GetBytes(strDefaultPwd);
                try { InitBLOB(bEntropy, ref blobEntropy); }
				catch (Exception ex) { throw new Exception("Cannot initialize entropy BLOB.", ex); }

                // No UI flag: the call fails instead of showing a dialog, which matters for
                // console or service use.
                Int32 flags = CRYPTPROTECT_UI_FORBIDDEN;
                RetVal = CryptProtectData(ref blobPlainText, szDesc, ref blobEntropy, IntPtr.Zero, ref ps, flags, ref blobCipherText);

                // The output size is taken from the blob that the API allocated, so DataOut always
                // matches the ciphertext length.
                DataOut = new byte[blobCipherText.cbData];
                Marshal.Copy(blobCipherText.pbData, DataOut, 0, blobCipherText.cbData);
			}
			catch (Exception ex)
			{
				throw new Exception("DPAPI was unable to encrypt data.", ex);
			}
			finally 
			{
                // Release memory
                if (!blobPlainText.pbData.Equals(IntPtr.Zero))
                {
                    Marshal.FreeHGlobal(blobPlainText.pbData);
				}
				// Every blob starts zeroed from new DATA_BLOB(), so these checks skip blobs that
				// were never allocated.
				if (!blobCipherText.pbData.Equals(IntPtr.Zero)) 
				{
                    Marshal.FreeHGlobal(blobCipherText.pbData);
				}
				if (!blobEntropy.pbData.Equals(IntPtr.Zero)) 
				{
                    Marshal.FreeHGlobal(blobEntropy.pbData);
				}
			}
			return RetVal;
		}

		public static bool UnProtectData(ref Byte[] Data, ref Byte[] DataOut)
		{
			Boolean RetVal = false;
            DATA_BLOB blobPlainText = new DATA_BLOB();
            DATA_BLOB blobCipherText = new DATA_BLOB();
            DATA_BLOB blobEntropy = new DATA_BLOB();
            CRYPTPROTECT_PROMPTSTRUCT ps = new CRYPTPROTECT_PROMPTSTRUCT();		// Not used
            string szDesc = String.Empty;

            if (Data == null) Data = new byte[] { }; // Define non-null array

			// Prepare CRYPTPROTECT_PROMPTSTRUCT, not really needed cause not used
			InitPrompt(ref ps);

			try 
			{
				// Create initialize pPlaintext DataBlob from Byte[] Plaintext
                try { InitBLOB(Data, ref blobPlainText); }
				catch (Exception ex) { throw new Exception("Cannot initialize plaintext BLOB.", ex); }

				// Get Our Entropy Password... encoded
                strDefaultPwd = EasyDecrypt(strXLR);
                byte[] bEntropy = System.Text.Encoding.UTF8.GetBytes(strDefaultPwd);
                try { InitBLOB(bEntropy, ref blobEntropy); }
				catch (Exception ex) { throw new Exception("Cannot initialize entropy BLOB.", ex); }

                Int32 flags = CRYPTPROTECT_UI_FORBIDDEN;
                // Here the ciphertext input travels in blobPlainText and the decrypted result
                // comes back in blobCipherText, the opposite of what the names suggest.
                RetVal = CryptUnprotectData(ref blobPlainText, ref szDesc, ref blobEntropy, IntPtr.Zero,
                    ref ps, flags, ref blobCipherText);
                if (RetVal == false)
                {
                    // This must be read right after the call. SetLastError=true keeps the value,
                    // but any later P/Invoke can overwrite it.
                    int error = Marshal.GetLastWin32Error();
                    throw new Exception("CryptUnprotectData failed.", new System.ComponentModel.Win32Exception(error));
                }

                DataOut = new byte[blobCipherText.cbData-1+1];
                Marshal.Copy(blobCipherText.pbData, DataOut, 0, blobCipherText.cbData);
			}
			catch (Exception ex) 
			{
				throw new Exception("DPAPI was unable to encrypt data.", ex);
			}
			finally 
			{
                // Release memory
                if (!blobPlainText.pbData.Equals(IntPtr.Zero))
                {
                    Marshal.FreeHGlobal(blobPlainText.pbData);
				}
				if (!blobCipherText.pbData.Equals(IntPtr.Zero)) 
				{
					Marshal.FreeHGlobal(blobCipherText.pbData);
				}
				if (!blobEntropy.pbData.Equals(IntPtr.Zero)) 
				{
					Marshal.FreeHGlobal(blobEntropy.pbData);
				}
			}
			return RetVal;
		}

		public static bool ProtectFile(string strFilename)
		{
			bool RetVal = false;
            FileStream fs = null;
            Byte[] Data;
            Byte[] DataOut = new byte[] { };
			try 
			{
				// The whole file is read into memory, so files larger than int.MaxValue bytes
				// cannot be handled.
				fs=File.OpenRead(strFilename);
				Data=new Byte[(int)fs.Length - 1 + 1];
				fs.Read(Data,0,Convert.ToInt32(fs.Length));
			}
			catch (Exception ex)
			{
				throw new Exception("Failed to open file for cryption: " + strFilename, ex);
			}
			finally
			{
				if (fs != null) fs.Close();
			}

			ProtectData(ref Data,ref DataOut);

			try 
			{
				// OpenWrite writes from offset 0 without truncating the file first.
				fs=File.OpenWrite(strFilename);
				fs.Write(DataOut,0,DataOut.Length);
			}
			catch (Exception ex)
			{ 
				throw new Exception("Failed to overwrite crypted file: " + strFilename, ex);
			}
			finally
			{
				fs.Close();
			}
						 
			return RetVal;

		}

		public static bool UnProtectFile(string strFilename)
		{
			bool RetVal = false;
            FileStream fs = File.OpenRead(strFilename);
            Byte[] Data;
			try
			{
				Data=new Byte[(int)fs.Length - 1 + 1];
				fs.Read(Data,0,Convert.ToInt32(fs.Length));
			}
			catch (Exception ex)
			{
				throw new Exception("Failed to open file for Decryption: " + strFilename, ex);
			}
			finally
			{
				fs.Close();
			}

			// Opening this file should be protected

            Byte[] out_Ciphertext = new byte[]{};  // My temp
			UnProtectData(ref Data,ref out_Ciphertext);

            string str_Ciphertext = "";
            // Each byte becomes the char with the same code. StreamWriter then writes ISO-8859-1,
            // which maps every such char back to the same single byte.
            for (int a = 0; a <= out_Ciphertext.Length-1; a++)
            {
                str_Ciphertext = str_Ciphertext + Convert.ToChar(out_Ciphertext[a]);
            }


            TextWriter outFile = null;
            try
            {
                outFile=new StreamWriter(strFilename, false, Encoding.GetEncoding(28591));
                outFile.Write(str_Ciphertext);
            } 
            catch (Exception ex)
			{ 
				throw new Exception("Failed to overwrite uncrypted file: " + strFilename, ex);
			}
			finally
			{
				if (outFile != null) outFile.Close();
			}
						 
			return RetVal;
		}

        // This is used to check, whether a metafile is still unprotected, or already protected
        public static bool IsProtected(string strFilename)
        {
            // Any content that does not start with "<M" or "<?" is treated as protected. An empty
            // file throws at Data[0], and a one-byte "<" file throws at Data[1].
            bool IsProtectedRetVal = true; // Until Proven wrong

            FileStream fs = File.OpenRead(strFilename);
            Byte[] Data;
            try
            {
                Data = new Byte[(int)fs.Length - 1 + 1];
                fs.Read(Data, 0, Convert.ToInt32(fs.Length));
            }
			finally
			{
                fs.Close();
            }

            // Additional Check, for Unencrypted Opened XML-File
            if (Data[0] == System.Convert.ToInt32('<'))
            {
                if (Data[1] == System.Convert.ToInt32('M') || Data[1] == System.Convert.ToInt32('?')) { IsProtectedRetVal = false; } // <MetaLayer>, <?xml
            }
            return IsProtectedRetVal;
        }

        public static void TryProtectMetaInfo(string strFilename)
        {
            // The IsProtected check keeps a file from being protected twice, because the protected
            // form never starts with "<M" or "<?".
            if (IsProtected(strFilename) == false) { ProtectFile(strFilename); }
        }

        public static void TryUnProtectMetaInfo(string strFilename)
        {
            if (IsProtected(strFilename) == true) { UnProtectFile(strFilename); }
        }

        public static MemoryStream GetMetaInfoStream(string strFilename)
        {
            FileStream fs = File.OpenRead(strFilename);
            Byte[] Data;
            try
            {
                Data = new Byte[(int)fs.Length - 1 + 1];
                fs.Read(Data, 0, Convert.ToInt32(fs.Length));
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to open file for Decryption: " + strFilename, ex);
            }
            finally
            {
                fs.Close();
            }

            // Check, whether or not needs to Unprotect
            bool NeedsDecrypt;
            NeedsDecrypt = true; // assumption
            // The same two-byte header test as IsProtected, so both decide alike. The same
            // empty-file and one-byte edge cases apply here too.
            if (Data[0] == System.Convert.ToInt32('<'))
            {
                if (Data[1] == System.Convert.ToInt32('M') || Data[1] == System.Convert.ToInt32('?')) { NeedsDecrypt = false; } // <MetaLayer>, <?xml
            }

            byte[] out_Ciphertext;
            if (NeedsDecrypt == true)
            {
                // Opening this file should be protected
                out_Ciphertext = null;
                UnProtectData(ref Data, ref out_Ciphertext);
            }
            else
            {
                out_Ciphertext = new byte[Data.Length-1+1]; Data.CopyTo(out_Ciphertext, 0);
            }

            // Have to ensure, that memory is flushed
            System.IO.MemoryStream outMS;
            // Position is set to 0 so the caller can read from the start without seeking.
            outMS = new System.IO.MemoryStream(out_Ciphertext);
            outMS.Flush();
            outMS.Position = 0;
            return outMS;
        }


        public static String EasyDecrypt(String encryptedString)
        {
            String Retval;
            String decryptedText = "";
            char aktChar;
            int charIdx;
            int orgCharIdx;
            for (int i = 0; i <= encryptedString.Length - 1; i++)
            {
                aktChar = encryptedString[i];
                // Characters missing from sCode, such as spaces, pass through unchanged.
                charIdx = sCode.IndexOf(aktChar);
                if (charIdx < 0)
                { decryptedText = decryptedText + aktChar; }
                else
                {
                    // The shift grows with the position i, and orgCharIdx is 1-based. With a
                    // 66-character alphabet, a character at sCode index 5 in position 8 gives
                    // 5-8=-3, which wraps to 63 and yields sCode[62].
                    orgCharIdx = charIdx - i;
                    while (orgCharIdx < 1) { orgCharIdx = orgCharIdx + sCode.Length; }
                    decryptedText = decryptedText + sCode[orgCharIdx - 1];
                }
            }
            Retval = decryptedText;
            return Retval;
        }


        public static String ProtectStringBase64(String strIn)
        {
            Byte[] inData; Byte[] outData; String Return;
            String CypherText = "";
            outData = new byte[] { };
            
            // An empty input returns an empty string without calling DPAPI. A null input throws at
            // strIn.Length.
            if (strIn.Length > 0)
            {
                // ASCII encoding turns any non-ASCII character into '?', so such passwords do not
                // survive the round trip.
                inData = Encoding.ASCII.GetBytes(strIn);
                ProtectData(ref inData, ref outData);
                CypherText = System.Convert.ToBase64String(outData);
            }
            
            Return = CypherText;
            return Return;
        }

        public static String UnProtectStringBase64(String strIn)
        {
            Byte[] cypherData; Byte[] clearData;
            String EncodedText = "";
            clearData = new byte[] { };
            
            if (strIn.Length > 0)
            {
                cypherData = System.Convert.FromBase64String(strIn);
                UnProtectData(ref cypherData, ref clearData);
                EncodedText = System.Text.Encoding.ASCII.GetString(clearData);
            }
            String Return = EncodedText;
            return Return;
        }


        // Goes to Command Line Argument

        public static String TryProtectConnectString(String strIn)
        {
            String Return = strIn;
            // The marker "/sbocry" shows the password is already protected. "<= 0" also treats a
            // marker at index 0 as absent.
            if (strIn.IndexOf("/sbocry") <=0)
            {
                int idx1; int idx2;
                idx1 = strIn.IndexOf("Password");
                // The +10 skips the 8 letters of "Password" plus the two characters after it, so
                // the expected form is Password='value'.
                idx1 = idx1 + 10;
                idx2 = strIn.IndexOf("'", idx1);
                String OrgTxt = strIn.Substring(idx1, idx2 - idx1);
                String encTxt = ProtectStringBase64(OrgTxt);
                // Remote Illegal Character for XML
                encTxt = encTxt.Replace("/", "_");

                // idx2 + 2 drops the closing quote and the one character after it. Those are
                // written back explicitly as '" and followed by the marker.
                Return = strIn.Substring(0, idx1) + encTxt + "'\" /sbocry " + strIn.Substring(idx2 + 2);

            }
            return Return;
        }

        public static String TryUnProtectConnectString(String strIn)
        {
            String Return = strIn;
            if (strIn.IndexOf("/sbocry") > 0)
            {
                int idx1; int idx2;
                idx1 = strIn.IndexOf("Password");
                idx1 = idx1 + 10;
                idx2 = strIn.IndexOf("'", idx1);
                String OrgTxt = strIn.Substring(idx1, idx2 - idx1);
                // Remote Illegal Character for XML
                OrgTxt = OrgTxt.Replace("_", "/");
                String encTxt = UnProtectStringBase64(OrgTxt);
                
                // The +11 skips exactly what TryProtectConnectString inserted after the value: the
                // quote, the double quote, a space, the 7-character "/sbocry" and a space
                // (1+1+1+7+1).
                Return = strIn.Substring(0, idx1) + encTxt + "'\"" + strIn.Substring(idx2 + 11);

            }
            return Return;
        }

	}  // EncryptFile
}
