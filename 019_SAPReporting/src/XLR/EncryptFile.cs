using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace XLR
{
	/// <summary>
	/// Protects and unprotects files and strings using DPAPI.
	/// </summary>
	public class EncryptFile
	{
		/// <summary>
		/// This has the same value as IntPtr.Zero.
		/// </summary>
		static IntPtr NullPtr = ((IntPtr)((int)(0)));

		public EncryptFile() {}

		#region Managed DPAPI Interface

		/// <summary>
		/// SetLastError lets Marshal.GetLastWin32Error report the DPAPI failure code after a false
		/// return.
		/// </summary>
		[DllImport("crypt32.dll",
			SetLastError=true,
			CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		private static extern bool CryptProtectData(
			ref DATA_BLOB pPlainText,
			string szDescription,
			ref DATA_BLOB pEntropy,
			IntPtr pReserved,
			ref CRYPTPROTECT_PROMPTSTRUCT pPrompt,
			int dwFlags,
			ref DATA_BLOB pCipherText);

		[DllImport("crypt32.dll",
			 SetLastError=true,
			 CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		private static extern bool CryptUnprotectData(
		 ref DATA_BLOB pCipherText,
		 ref string pszDescription,
		 ref DATA_BLOB pEntropy,
		 IntPtr pReserved,
		 ref CRYPTPROTECT_PROMPTSTRUCT pPrompt,
		 int dwFlags,
		 ref DATA_BLOB pPlainText);

		// Flags values.
		private const int CRYPTPROTECT_UI_FORBIDDEN  = 0x1;
		private const int CRYPTPROTECT_LOCAL_MACHINE = 4;

		// Helper structure to manage buffers.
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		internal struct DATA_BLOB 
		{
			public int cbData;
			public IntPtr pbData;
		}

		// Mirrored prompt structure.
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		internal struct CRYPTPROTECT_PROMPTSTRUCT 
		{
			public int  cbSize;
			public int  dwPromptFlags;
			public IntPtr  hwndApp;
			public string szPrompt;
		}

		public enum KeyType
		{
			UserKey=1,
			MachineKey=2
		}
		private static KeyType defaultKeyType = KeyType.UserKey;

		// Initialize the prompt structure.
		private static  void InitPrompt( ref CRYPTPROTECT_PROMPTSTRUCT ps )
		{
			// DPAPI expects cbSize to hold the structure's own size.
			ps.cbSize = Marshal.SizeOf( typeof( CRYPTPROTECT_PROMPTSTRUCT ) );
			ps.dwPromptFlags = 0;
			ps.hwndApp = NullPtr;
			ps.szPrompt = null;
		}

		// Helper function to initialize buffers. This handles
		// allocating memory and setting the length
		// part of the structure.
		private static void InitBLOB( byte[] data, ref DATA_BLOB blob )
		{
			if( data == null )
			{	// Allocate the buffer.
				data = new byte[0];
			}
			// A null array becomes an empty buffer. This unmanaged memory is released only by the
			// finally blocks in ProtectData and UnProtectData.
			blob.pbData = Marshal.AllocHGlobal(data.Length);
			if(blob.pbData == IntPtr.Zero)
				throw new Exception(
					"Unable to allocate data buffer for BLOB structure.");
			blob.cbData = data.Length;

			// Copy the data from the byte array to the data buffer.
			Marshal.Copy(data, 0, blob.pbData, data.Length);
		}

		#endregion

		#region INTERNAL DPAPI MANAGERS
		/// <summary>
		/// Encrypt the data
		/// </summary>
		/// <param name="Data"></param>
		/// <param name="DataOut"></param>
		/// <returns>true on success</returns>
		public static bool ProtectData(ref byte[] Data, ref byte[] DataOut)
		{
			bool bRet = false;
			if( Data == null )
			{
				Data = new byte[0];
			}
			
			DATA_BLOB plainTextBlob = new DATA_BLOB();
			DATA_BLOB cipherTextBlob = new DATA_BLOB();
			DATA_BLOB entropyBlob = new DATA_BLOB();

			CRYPTPROTECT_PROMPTSTRUCT ps = new CRYPTPROTECT_PROMPTSTRUCT();
			InitPrompt(ref ps);			

			try
			{
				// Call DPAPI to encrypt data.
				try
				{
					InitBLOB(Data, ref plainTextBlob);
				}
				catch(Exception e)
				{
					throw new Exception("Cannot initialize plaintext BLOB.", e);
				}
				
				// Use additional entropy.
				strDefaultPwd = EasyDecrypt(strXLR);
				
				// The entropy is rebuilt from strXLR on every call and must match in
				// UnProtectData. Changing strXLR or sCode makes previously protected data
				// unreadable.
				byte[] byteTemp = Encoding.UTF8.GetBytes(strDefaultPwd);
				try
				{					
					InitBLOB(byteTemp, ref entropyBlob);	
				}
				catch(Exception e)
				{
					throw new Exception("Cannot initialize entropy BLOB.", e);
				}
				// UI_FORBIDDEN makes DPAPI fail instead of prompting. Without
				// CRYPTPROTECT_LOCAL_MACHINE the data is bound to the current Windows user, and
				// only that user can unprotect it.
				int flags = CRYPTPROTECT_UI_FORBIDDEN;
				// Make the call to CryptProtectData.
				bRet = CryptProtectData(
					ref plainTextBlob,
					"",
					ref entropyBlob, // Additional Entropy
					IntPtr.Zero,
					ref ps,
					flags,
					ref cipherTextBlob);

				DataOut = new byte[cipherTextBlob.cbData];
				Marshal.Copy(cipherTextBlob.pbData, DataOut, 0, (int)cipherTextBlob.cbData);
			}
			catch(Exception e)
			{
				throw new Exception("DPAPI was unable to encrypt data.", e);
			}
			finally
			{
				// Free the blob and entropy.
				if(plainTextBlob.pbData != IntPtr.Zero)
					Marshal.FreeHGlobal(plainTextBlob.pbData);
				// DPAPI allocates its output with LocalAlloc, and FreeHGlobal releases memory with
				// LocalFree, so the same call frees both our buffers and DPAPI's.
				if(cipherTextBlob.pbData != IntPtr.Zero)
					Marshal.FreeHGlobal(cipherTextBlob.pbData);
				if(entropyBlob.pbData != IntPtr.Zero)
					Marshal.FreeHGlobal(entropyBlob.pbData);
			}
			return bRet;
		}


		/// <summary>
		/// Decrypts the data
		/// </summary>
		/// <param name="Data"></param>
		/// <param name="DataOut"></param>
		/// <returns></returns>
		public static bool UnProtectData(ref byte[] Data, ref byte[] DataOut)
		{
			bool bRet = false;
			if( Data == null )
			{
				Data = new byte[0];
			}
			
			// Create the blobs.
			DATA_BLOB plainTextBlob = new DATA_BLOB();
			DATA_BLOB cipherTextBlob = new DATA_BLOB();
			DATA_BLOB entropyBlob = new DATA_BLOB();
			string strDescription = string.Empty;

			// Prompt structure.
			CRYPTPROTECT_PROMPTSTRUCT ps = new CRYPTPROTECT_PROMPTSTRUCT();
			InitPrompt(ref ps);			

			try
			{
				// Call DPAPI to decrypt data.
				try
				{
					InitBLOB(Data, ref cipherTextBlob);
				}
				catch(Exception e)
				{
					throw new Exception("Cannot initialize plaintext BLOB.", e);
				}
				
				// Use additional entropy.
				strDefaultPwd = EasyDecrypt(strXLR);
				
				byte[] byteTemp = Encoding.UTF8.GetBytes(strDefaultPwd);
		
				try
				{					
					InitBLOB(byteTemp, ref entropyBlob);	
				}
				catch(Exception e)
				{
					throw new Exception("Cannot initialize entropy BLOB.", e);
				}

				int flags = CRYPTPROTECT_UI_FORBIDDEN;				
				// Make the call to CryptUnprotectData.
				bRet = CryptUnprotectData(
					ref cipherTextBlob,
					ref strDescription,
					ref entropyBlob,
					IntPtr.Zero,
					ref ps,
					flags,
					ref plainTextBlob);
				// A false return throws, so UnProtectData only ever returns true; callers see
				// failures only as exceptions.
				if( bRet == false )
				{
					int err = Marshal.GetLastWin32Error();						
					throw new Exception("CryptUnprotectData failed.", new System.ComponentModel.Win32Exception(err) );
				}				

				DataOut = new byte[plainTextBlob.cbData];
				Marshal.Copy(plainTextBlob.pbData, DataOut, 0, (int)plainTextBlob.cbData);
			}
			catch(Exception e)
			{
				throw new Exception("DPAPI was unable to encrypt data.", e);
			}
			finally
			{
				// Free the blob and entropy.
				if(plainTextBlob.pbData != IntPtr.Zero)
					Marshal.FreeHGlobal(plainTextBlob.pbData);
				if(cipherTextBlob.pbData != IntPtr.Zero)
					Marshal.FreeHGlobal(cipherTextBlob.pbData);
				if(entropyBlob.pbData != IntPtr.Zero)
					Marshal.FreeHGlobal(entropyBlob.pbData);
			}
			return bRet;
		}

		#endregion

		#region PUBLIC Methods

		/// <summary>
		/// Encrypts the file content in place.
		/// Uses DPAPI under the the hood, thus only interactive users can use this.
		/// </summary>
		/// <param name="strFilename"></param>
		/// <returns></returns>
		public static bool ProtectFile(string strFilename)
		{
			// The result stays false on every path; success or failure shows only through
			// exceptions.
			bool bAns = false;
			byte[] bData;
			byte[] bOut;
			FileStream ifile=null;
			try
			{
				ifile = File.OpenRead(strFilename);
				bData = new byte[ifile.Length];
				ifile.Read(bData, 0, Convert.ToInt32(ifile.Length));
			}
			catch(Exception e)
			{
				throw new Exception("Failed to open file for cryption: " + strFilename, e);
			}
			finally
			{
				if(ifile != null)
					ifile.Close();
			}

			// Encrypt the data.
			bOut = new byte[0];
			ProtectData(ref bData, ref bOut);

			//now overwrite the Input File
			try
			{
				ifile = File.OpenWrite(strFilename);
				ifile.Write(bOut, 0, bOut.Length);
			}
			catch(Exception e)
			{
				throw new Exception("Failed to overwrite crypted file: " + strFilename, e);
			}
			finally
			{
				ifile.Close();
			}
			return bAns;
		}


		/// <summary>
		/// UnEncrypt file content.
		/// Uses DPAPI under the the hood, thus only interactive users can use this.
		/// </summary>
		/// <param name="strFilename"></param>
		/// <returns></returns>
		public static bool UnProtectFile(string strFilename)
		{		
			bool bAns = false;
			byte[] bData;
			//open the input file
			FileStream ifile = File.OpenRead(strFilename);
			try
			{
                bData = new byte[ifile.Length];
				ifile.Read(bData, 0, Convert.ToInt32(ifile.Length));
			}
			catch(Exception e)
			{
				throw new Exception("Failed to open file for Decryption: " + strFilename, e);
			}
			finally
			{
				ifile.Close();
			}

			// decrypt the file
			byte [] bOut = new byte[0];
			UnProtectData(ref bData, ref bOut);

			string strOut="";
			// Each byte becomes the char with the same code, and code page 28591 (ISO-8859-1)
			// writes chars 0-255 back as the same single byte, so the file is restored byte for
			// byte.
			for(int i=0; i<bOut.Length; i++)
				strOut = strOut +  Convert.ToChar(bOut[i]);

			//now overwrite the Input File
			TextWriter ofile = null;
			try
			{
				ofile = new StreamWriter(strFilename, false, Encoding.GetEncoding(28591));
				ofile.Write(strOut);
			}
			catch(Exception e)
			{
				throw new Exception("Failed to overwrite uncrypted file: " + strFilename, e);
			}
			finally
			{
				if(ofile != null)
					ofile.Close();
			}
			return bAns;
		}


		/// <summary>
		/// Based on assumption that every XL Reporter metadata file start with < and next character
		/// is ?
		/// or M as the beginning of an XML tag
		/// </summary>
		/// <param name="strFilename"></param>
		/// <returns></returns>
		public static bool IsProtected(string strFilename)
		{
			bool bAns = true;
			byte[] bData;
			
			//open the input file
			FileStream ifile = File.OpenRead(strFilename);
			try
			{
				bData = new byte[ifile.Length];
				ifile.Read(bData, 0, Convert.ToInt32(ifile.Length));
			}
			finally
			{
				ifile.Close();
			}
			// Plain metadata is recognised only by the leading bytes "<M" or "<?". Anything else,
			// including a file starting with a byte-order mark, counts as protected. A file
			// shorter than two bytes can make this index check throw.
			if(bData[0] == Convert.ToInt32('<')) //start of XML metadata file?
			{
				if(bData[1] == Convert.ToInt32('M') || bData[1] == Convert.ToInt32('?')) //M for <Metadatas...
				{
					bAns = false;
				}
			}

			return bAns;
		}


		/// <summary>
		/// Test whether meta info file is protected. If not protected, Protect.
		/// </summary>
		/// <param name="strFilename">Full pathname to the metatdata info file.</param>
		public static void TryProtectMetaInfo(string strFilename)
		{
			if(!IsProtected(strFilename))
				ProtectFile(strFilename);
		}

		/// <summary>
		/// Test whether meta info file is protected. If protected, Unprotect.
		/// </summary>
		/// <param name="strFilename">Full pathname to the metatdata info file.</param>
		public static void TryUnProtectMetaInfo(string strFilename)
		{
			if(IsProtected(strFilename))
				UnProtectFile(strFilename);
		}

		/// <summary>
		/// Retrieves a memory stream of the MetaInfo file.
		/// It attempts to unprotect the file if in fact it is protected...
		/// No need to flush out a temp file for this thing.
		/// </summary>
		/// <param name="strFilename">Full pathname to the metatdata info file.</param>
		/// <returns></returns>
		public static MemoryStream GetMetaInfoStream(string strFilename)
		{
			byte[] bData;
			byte[] bOut;

			//open the input file
			FileStream ifile = File.OpenRead(strFilename);
			try
			{
				bData = new byte[ifile.Length];
				ifile.Read(bData, 0, Convert.ToInt32(ifile.Length));
			}
			catch(Exception e)
			{
				throw new Exception("Failed to open file for Decryption: " + strFilename, e);
			}
			finally
			{
				ifile.Close();
			}

			//check whether unprotection is needed, start tag should not be <
			bool bUnprotect = true;
			// This is the same plain-text test as IsProtected; keep the two in step.
			if(bData[0] == Convert.ToInt32('<')) //start of XML metadata file?
			{
				if(bData[1] == Convert.ToInt32('M') || bData[1] == Convert.ToInt32('?')) //M for <Metadatas...
				{
					bUnprotect = false;//no need to unprotect
				}
			}

			if(bUnprotect)
			{	
				bOut = null;
				UnProtectData(ref bData, ref bOut);
			}
			else //no need to unprotect
			{
				bOut = new byte[bData.Length];
				bData.CopyTo(bOut, 0);
			}
			
			// Wrap the data in a stream
			MemoryStream msInflatedData = new MemoryStream( bOut ); 
			msInflatedData.Flush();
			// Readers start at the first byte. A MemoryStream built over an array is fixed-size.
			msInflatedData.Position = 0;
			return msInflatedData;			
		}

		#endregion

		#region PUBLIC XL Reporter ENCRYPTION/DECRYPTION HELPERS

		/// <summary>
		/// Scramble alphabet used by EasyDecrypt.
		/// </summary>
		private static string sCode = @"Mpq80wTISdVh3_97rlBxcPeJaNLs+5joi4gkfy;6OZKXD1znQGHFWC-tuAUYEv2mRb";

		/// <summary>
		/// Scrambled value from which the DPAPI entropy is derived.
		/// </summary>
		private static string strXLR = "8C2E2BD1752A796A53B556A0F6BBB674";
		private static string strDefaultPwd;

		/// <summary>
		/// Unscrambles a string against the static scramble alphabet.
		/// </summary>
		public static string EasyDecrypt(string encryptedString)
		{
			string strOut="";
			int ipos;
			char chr;
			for(int i=0; i<encryptedString.Length ; i++)
			{
				chr = encryptedString[i];
				ipos = sCode.IndexOf(chr);
				if(ipos < 0)
				{
					strOut = strOut + chr;
					continue;
				}
				ipos = ipos - i;
				while(ipos< 1)
					ipos = ipos+ sCode.Length;
				strOut = strOut + sCode[ipos -1];
			}
			return strOut;
		}

		/// <summary>
		/// Encrypts the input string (as usual) and returns a normal, small base64 string.
		/// </summary>
		/// <param name="strIn"></param>
		/// <returns></returns>
		public static string ProtectStringBase64(string strIn)
		{
			string strOut = "";
			byte[] bIn;
			byte[] bOut = new byte[0];
			
			// Empty input returns an empty string without calling DPAPI, and null input throws
			// NullReferenceException. Non-ASCII characters become '?'.
			if(strIn.Length > 0)
			{
				bIn = System.Text.Encoding.ASCII.GetBytes(strIn);
				EncryptFile.ProtectData(ref bIn, ref bOut);
				strOut = Convert.ToBase64String(bOut);
			}
			return strOut;
		}

		/// <summary>
		/// Decrypts the input assumed as a base 64 encrypted string.
		/// </summary>
		/// <param name="strIn"></param>
		/// <returns></returns>
		public static string UnProtectStringBase64(string strIn)
		{
			string strOut = "";
			byte[] bOut = new byte[0];
			byte[] bIn;
			// Empty input returns an empty string; the input must be Base64 of data from
			// ProtectStringBase64 for the same user.
			if(strIn.Length > 0)
			{
				bIn = Convert.FromBase64String(strIn);
				EncryptFile.UnProtectData(ref bIn, ref bOut);
				strOut = System.Text.Encoding.ASCII.GetString(bOut);
			}
			return strOut;
		}


		/// <summary>
		/// Encrypts the password within the input connection string and marks
		/// the string with /sbocry.
		/// </summary>
		/// <param name="strIn"></param>
		/// <returns></returns>
		public static string TryProtectConnectString(string strIn)
		{
			string strOut = strIn;
			// A string already marked is returned unchanged, so a second call does not protect the
			// password twice.
			if(strIn.IndexOf("/sbocry") <= 0)
			{
				int istart = strIn.IndexOf("Password");
				// This skips the 8 characters of "Password" plus the two that follow, taken to
				// precede the value. The value ends at the next single quote.
				istart += 10;
				int iend = strIn.IndexOf("'", istart);
				string strPwd = strIn.Substring(istart, iend - istart);
				strPwd = ProtectStringBase64(strPwd);
				// Base64 never emits '_', so TryUnProtectConnectString can turn every '_' back
				// into '/'.
				strPwd = strPwd.Replace('/', '_');//avoid Path delimiter issues
				// iend + 2 drops the closing quote and the next character. The inserted text is 11
				// characters: quote, double quote, space, /sbocry, space.
				// TryUnProtectConnectString skips exactly those with iend + 11.
				strOut = strIn.Substring(0, istart) + strPwd  + "'\" /sbocry " + strIn.Substring(iend + 2);
			}
			return strOut;
		}


		/// <summary>
		/// Decrypts the password within the input connection string if it is
		/// marked with /sbocry.
		/// </summary>
		/// <param name="strIn"></param>
		/// <returns></returns>
		public static string TryUnProtectConnectString(string strIn)
		{
			string strOut = strIn;
			if(strIn.IndexOf("/sbocry") > 0)
			{
				int istart = strIn.IndexOf("Password");
				istart += 10;
				int iend = strIn.IndexOf("'", istart);
				string strPwd = strIn.Substring(istart, iend - istart);
				strPwd = strPwd.Replace('_', '/'); //restore Path delimiter
				strPwd = UnProtectStringBase64(strPwd);
				// iend + 11 skips the quote, double quote, space, "/sbocry" and space added on
				// protection. The quote and double quote are then written back.
				strOut = strIn.Substring(0, istart) + strPwd  + "'\"" + strIn.Substring(iend + 11);
			}
			return strOut;
		}

		#endregion
	}
}
