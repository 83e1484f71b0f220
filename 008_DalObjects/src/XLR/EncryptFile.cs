using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace XLR
{
	/// <summary>
	/// Provides some methods to help with encryption.
	/// Requires win2k or later.
	/// Uses Platform Invoke to access Windows API.
	/// </summary>
	public class EncryptFile
	{
		// Simple code to encrypt passwords containing into our programs from the outside
		// after encrypting them, they can be decrypted using the EasyDecrypt function (and the edited)
		private const string sCode = "Mpq80wTISdVh3_97rlBxcPeJaNLs+5joi4gkfy;6OZKXD1znQGHFWC-tuAUYEv2mRb";
		/// <summary>
		/// Fixed entropy passed through EasyDecrypt before use, so the same decoded bytes must be
		/// supplied to both protect and unprotect, or unprotect fails.
		/// </summary>
		private const string strXLR = "ENTROPY_PLACEHOLDER";

		private static string strDefaultPwd;


		#region - WinApi DllImport


		// prototype for the encryption api
		[DllImport("crypt32.dll",
			 SetLastError=true,
			 CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		private static extern bool CryptProtectData(
			ref DATA_BLOB pPlainText,
			string szDescription, // max length should be 16 chars including /0
			ref DATA_BLOB pEntropy,
			IntPtr pReserved, // pointer to reserved
			ref CRYPTPROTECT_PROMPTSTRUCT pPrompt,
			Int32 dwFlags, 
			ref DATA_BLOB pCipherText);

		// prototype for decription api
		[DllImport("crypt32.dll",
			 SetLastError=true,
			 CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		private static extern bool CryptUnprotectData(
			ref DATA_BLOB pCipherText,
			ref string pszDescription,
			ref DATA_BLOB pEntropy,
			IntPtr pReserved,
			ref CRYPTPROTECT_PROMPTSTRUCT pPrompt,
			Int32 dwFlags, 
			ref DATA_BLOB pPlainText);

		/// <summary>
		/// Field order and types mirror the native DATA_BLOB layout: a byte count followed by a
		/// pointer to unmanaged memory.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct DATA_BLOB
		{
			public int cbData;
			public IntPtr pbData;
		}

		/// <summary>
		/// Field order mirrors the native prompt struct; cbSize must hold the marshalled size of
		/// this struct.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct CRYPTPROTECT_PROMPTSTRUCT
		{
			public Int32 cbSize;
			public Int32 dwPromptFlags;
			public IntPtr hwndApp;
			public String szPrompt;
		}
		//constants for applications to async/sync calls
		const int CRYPTPROTECT_UI_FORBIDDEN = 0x1;

		//constants for applications to use
		const int CRYPTPROTECT_LOCAL_MACHINE = 0x4;

		//define pointer
		private static IntPtr NullPtr = ((IntPtr) ((int) 0));

		#endregion


		/// <summary>
		/// Zeroes the prompt so no window or prompt text is passed; with CRYPTPROTECT_UI_FORBIDDEN
		/// no prompt is shown anyway.
		/// </summary>
		private static void InitPrompt(ref CRYPTPROTECT_PROMPTSTRUCT ps)
		{
			// initialize the output buffer
			ps.cbSize = Marshal.SizeOf(typeof(CRYPTPROTECT_PROMPTSTRUCT));
			ps.dwPromptFlags = 0;
			ps.hwndApp = NullPtr;
			ps.szPrompt = null;
		}

		/// <summary>
		/// Copies managed bytes into unmanaged memory owned by the caller, who must free
		/// blob.pbData with FreeHGlobal. A null array becomes a zero-length buffer.
		/// </summary>
		private static void InitBLOB(Byte[] data, ref DATA_BLOB blob)
		{
			if (data == null)
				data = new byte[0];

			// allocate data buffer for BLOB structure
			blob.pbData = Marshal.AllocHGlobal(data.Length);

			// check if we have failed
			if (blob.pbData == IntPtr.Zero)
				throw new Exception("Unable to allocate data buffer for BLOB structure.");

			// store the length
			blob.cbData = data.Length;

			// copy from the object into the buffer
			Marshal.Copy(data, 0, blob.pbData, data.Length);
		}

		/// <summary>
		/// Encrypts Data with DPAPI under the current user key (no CRYPTPROTECT_LOCAL_MACHINE flag)
		/// plus the fixed entropy, and writes the ciphertext to DataOut. A null Data is replaced by
		/// an empty array.
		/// </summary>
		public static bool ProtectData(ref Byte[] Data, ref Byte[] DataOut) 
		{
			// initialize return value
			bool Retvalue = false;

			if(Data == null)
				Data = new byte[0];

			DATA_BLOB plainTextBlob = new DATA_BLOB();
			DATA_BLOB cipherTextBlob = new DATA_BLOB();
			DATA_BLOB entropyBlob = new DATA_BLOB();

			// array for the cipher text data - optional
			string buffer = string.Empty;

			// use secure prompts ?
			CRYPTPROTECT_PROMPTSTRUCT ps = new CRYPTPROTECT_PROMPTSTRUCT();
			InitPrompt(ref ps);

			// wrap with a try-finally to ensure memory gets cleaned up
			// otherwise, the calls to free memory will never get executed and leak memory
			try
			{
			   // initialize the struct BLOBs
				try 
				{
					InitBLOB(Data, ref plainTextBlob);
				}
				catch(Exception e)
				{
					throw new Exception("Cannot initialize plaintext BLOB.", e);
				}

				// create default entropy
				strDefaultPwd = EasyDecrypt(strXLR);
				// Entropy bytes come from UTF-8 of the decoded string; changing the encoding
				// changes the entropy and makes existing ciphertext unreadable.
				Byte[] entropy = System.Text.Encoding.UTF8.GetBytes(strDefaultPwd);
				try 
				{
					InitBLOB(entropy, ref entropyBlob);
				}
				catch(Exception e)
				{
					throw new Exception("Cannot initialize entropy BLOB.", e);
				}

				//constants for user to select
				int dwFlags=CRYPTPROTECT_UI_FORBIDDEN; // silient

				// call the API
				Retvalue = CryptProtectData(
					ref plainTextBlob, // input - plaintext - cannot allow to be null yet
					buffer, // description - not yet supported
					ref entropyBlob, // using a fixed entropy
					IntPtr.Zero, // reserved - must be NULL - 'extended' entropy
					ref ps, 
					dwFlags, 
					ref cipherTextBlob);

				// copy the BLOB to the output parameter
				DataOut = new byte[cipherTextBlob.cbData];
				// The output buffer is allocated by the API; its bytes are copied out before the
				// finally block frees it.
				Marshal.Copy(cipherTextBlob.pbData, DataOut, 0, cipherTextBlob.cbData);

			}
			catch(Exception e)
			{
				throw new Exception("DPAPI was unable to encrypt data.", e);
			}
			finally
			{
				// free the BLOBs
				if(plainTextBlob.pbData != IntPtr.Zero)
					Marshal.FreeHGlobal(plainTextBlob.pbData);
				// Freed with FreeHGlobal like the other blobs, so all three buffers are released
				// on every path, including when an exception is thrown.
				if(cipherTextBlob.pbData != IntPtr.Zero)
					Marshal.FreeHGlobal(cipherTextBlob.pbData);
				if(entropyBlob.pbData != IntPtr.Zero)
					Marshal.FreeHGlobal(entropyBlob.pbData);
			}

			return Retvalue;
		}

		/// <summary>
		/// Reverses ProtectData. It needs the same user account and the same entropy; on failure it
		/// throws with the Win32 error as the inner exception.
		/// </summary>
		public static bool UnProtectData(ref Byte[] Data, ref Byte[] DataOut)
		{
			// initialize return value
			bool Retvalue = false;

			if(Data == null)
				Data = new byte[0];

			DATA_BLOB plainTextBlob = new DATA_BLOB();
			DATA_BLOB cipherTextBlob = new DATA_BLOB();
			DATA_BLOB entropyBlob = new DATA_BLOB();

			// array for the cipher text data - optional
			string buffer = string.Empty;

			// use secure prompts ?
			CRYPTPROTECT_PROMPTSTRUCT ps = new CRYPTPROTECT_PROMPTSTRUCT();
			InitPrompt(ref ps);

			try
			{
			   // initialize the struct BLOBs
				try 
				{
					InitBLOB(Data, ref plainTextBlob);
				}
				catch(Exception e)
				{
					throw new Exception("Cannot initialize plaintext BLOB.", e);
				}

				// create default entropy
				strDefaultPwd = EasyDecrypt(strXLR);
				Byte[] entropy = System.Text.Encoding.UTF8.GetBytes(strDefaultPwd);
				try 
				{
					InitBLOB(entropy, ref entropyBlob);
				}
				catch(Exception e)
				{
					throw new Exception("Cannot initialize entropy BLOB.", e);
				}

				//constants for user to select
				int dwFlags=CRYPTPROTECT_UI_FORBIDDEN; // silient

				// call the API
				Retvalue = CryptUnprotectData(
					ref plainTextBlob, // input - ciphertext
					ref buffer, // description - not yet supported
					ref entropyBlob, // using a fixed entropy
					IntPtr.Zero, // reserved - must be NULL - 'extended' entropy
					ref ps, 
					dwFlags, 
					ref cipherTextBlob);

				// check if we failed
				if(Retvalue == false)
				{
					int lastError;
					// Read straight after the call because SetLastError=true only keeps the value
					// until the next P/Invoke.
					lastError = Marshal.GetLastWin32Error();
					throw new Exception("CryptUnprotectData failed.", new System.ComponentModel.Win32Exception(lastError));
				}

				// copy the BLOB to the output parameter
				DataOut = new byte[cipherTextBlob.cbData];
				Marshal.Copy(cipherTextBlob.pbData, DataOut, 0, cipherTextBlob.cbData);

			}
			catch(Exception e)
			{
				throw new Exception("DPAPI was unable to encrypt data.", e);
			}
			finally
			{
				// free the BLOBs
				if(plainTextBlob.pbData != IntPtr.Zero)
					Marshal.FreeHGlobal(plainTextBlob.pbData);
				if(cipherTextBlob.pbData != IntPtr.Zero)
					Marshal.FreeHGlobal(cipherTextBlob.pbData);
				if(entropyBlob.pbData != IntPtr.Zero)
					Marshal.FreeHGlobal(entropyBlob.pbData);
			}

			return Retvalue;
		}

		/// <summary>
		/// Reads the whole file, encrypts it and overwrites it in place with the ciphertext.
		/// </summary>
		public static bool ProtectFile(string strFilename) 
		{
			// initialize return value
			bool Retvalue = false;

			// read file strFilename
			// encrypt contents
			// write contents in file - overwrite
			Byte[] FileContent;
			Byte[] EncryptedContent;
			FileStream fs = null;
			try
			{
				fs = File.OpenRead(strFilename);
				FileContent = new Byte[fs.Length];
				// The length is converted to Int32, so files of 2 GB or more throw here.
				fs.Read(FileContent, 0, Convert.ToInt32(fs.Length));
			}
			catch (Exception e) 	
			{
				throw new Exception("Failed to open file for cryption: " + strFilename , e);
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}

			// encrypt the contents
			EncryptedContent = new Byte[0];
			ProtectData(ref FileContent, ref EncryptedContent);
			
			// write the contents back to the file
			try
			{
				fs = File.OpenWrite(strFilename);
				fs.Write(EncryptedContent, 0, EncryptedContent.Length);
			}
			catch (Exception e) 	
			{
				throw new Exception("Failed to overwrite crypted file: " + strFilename , e);
			}
			finally
			{
				fs.Close();
			}

			return Retvalue;

		}

		/// <summary>
		/// Decrypts a file in place and rewrites it through a StreamWriter as text.
		/// </summary>
		public static bool UnProtectFile(string strFilename)
		{
			bool Retvalue = false;

			Byte[] FileContent;
			Byte[] DecryptedContent;

			FileStream fs;
			// open the file for read
			fs = File.OpenRead(strFilename);
			try
			{				
				FileContent = new Byte[fs.Length];
				fs.Read(FileContent, 0, Convert.ToInt32(fs.Length));
			}
			catch (Exception e) 	
			{
				throw new Exception("Failed to open file for Decryption: " + strFilename , e);
			}
			finally
			{
				fs.Close();
			}

			// decrypt the contents
			DecryptedContent = new Byte[0];
			UnProtectData(ref FileContent, ref DecryptedContent);

			// Convert bytes back into contents
			string outputString;
			outputString = "";
			// Each decrypted byte becomes one char. StreamWriter then writes ISO-8859-1, which maps
			// every such char back to the same single byte.
			for (int i = 0; i < DecryptedContent.Length; i++)
				outputString = outputString + Convert.ToChar(DecryptedContent[i]);

			// write the contents back to the file
			StreamWriter sw = null;
			try
			{
				sw = new StreamWriter(strFilename, false, Encoding.GetEncoding(28591));// write the file
				sw.Write(outputString);
			}
			catch (Exception e) 	
			{
				throw new Exception("Failed to overwrite uncrypted file: " + strFilename , e);
			}
			finally
			{
				if (sw != null)
					sw.Close();
			}

			return Retvalue;
		}

		/// <summary>
		/// A file counts as plaintext only if it starts with "&lt;M" or "&lt;?" (XML-like text);
		/// anything else counts as protected.
		/// </summary>
		public static bool IsProtected(string strFilename)
		{
			bool inProtect = true;
			// read first two chars
			byte[] bin;
			FileStream fs = File.OpenRead(strFilename);
			try
			{
				bin = new Byte[fs.Length];
				fs.Read(bin, 0, Convert.ToInt32(fs.Length));
			}
			finally
			{
				fs.Close();
			}

			// This is UnEncrypted
			if (bin[0] == Convert.ToInt32('<'))
			{
				if(bin[1] == Convert.ToInt32('M') || bin[1] == Convert.ToInt32('?'))
				{
					inProtect = false;
				}
			}
			return inProtect;
		}

		/// <summary>
		/// Encrypts only if the file still looks like plaintext, so calling it twice does not
		/// encrypt the file twice.
		/// </summary>
		public static void TryProtectMetaInfo(string strFilename)
		{
			if(!IsProtected(strFilename))
			{
				ProtectFile(strFilename);
			}
		}

		/// <summary>
		/// Decrypts only if the file looks encrypted, so calling it on plaintext leaves the file
		/// unchanged.
		/// </summary>
		public static void TryUnProtectMetaInfo(string strFilename)
		{
			if(IsProtected(strFilename))
			{
				UnProtectFile(strFilename);
			}
		}

		/// <summary>
		/// Returns the decrypted contents in memory without touching the file; plaintext files are
		/// copied as they are. The stream starts at position 0.
		/// </summary>
		public static MemoryStream GetMetaInfoStream(string strFilename)
		{
			byte[] bin;
			FileStream fs = File.OpenRead(strFilename);

			try
			{				
				bin = new Byte[fs.Length];
				fs.Read(bin, 0, Convert.ToInt32(fs.Length));
			}
			catch (Exception e) 	
			{
				throw new Exception("Failed to open file for Decryption: " + strFilename , e);
			}
			finally
			{
				fs.Close();
			}

			bool inProtect = true;
			// This is UnEncrypted
			if (bin[0] == Convert.ToInt32('<'))
			{
				if(bin[1] == Convert.ToInt32('M') || bin[1] == Convert.ToInt32('?'))
				{
					inProtect = false;
				}
			}
			byte[] decryptedBin;
			if(inProtect)
			{
				// decrypt the contents
				decryptedBin = null;
				UnProtectData(ref bin, ref decryptedBin);
			}else
			{
				decryptedBin = new byte[bin.Length];
				bin.CopyTo(decryptedBin, 0);
			}

			MemoryStream stream = new MemoryStream(decryptedBin);
			stream.Flush();
			stream.Position=0;
			return stream;
		}

		public enum KeyType
		{
			UserKey  = 1,
			MachineKey = 2
		}

		private static KeyType defaultKeyType = KeyType.UserKey;

		/// <summary>
		/// Each char found in sCode is shifted back by its position in the input, wrapping around
		/// sCode. For example, a char at sCode index 5 in input position 2 gives 5-2=3 and outputs
		/// sCode[2]. Chars not in sCode pass through unchanged.
		/// </summary>
		public static string EasyDecrypt(string encryptedString)
		{
			string OutputString = "";

			for (int i = 0; i < encryptedString.Length; i++)
			{
				char CurrentChar = encryptedString[i];
				int CurrentCharIndex = sCode.IndexOf(CurrentChar);
				// Check if character is not inside our simplecode
				if (CurrentCharIndex < 0)
					OutputString += CurrentChar;
				else
				{
					int NewCharIndex = CurrentCharIndex - i; 
					// Indices below 1 wrap by the sCode length so that sCode[NewCharIndex-1] stays
					// in range.
					while (NewCharIndex < 1)
						NewCharIndex += sCode.Length;

					OutputString += sCode[NewCharIndex-1];
                
				}
			}
			return OutputString;
		}

		/// <summary>
		/// ASCII-encodes the string, so non-ASCII chars become '?' before encryption. An empty
		/// input gives an empty string and no DPAPI call is made.
		/// </summary>
		public static string ProtectStringBase64(string strIn)
		{
			string retStr = "";
			if (strIn.Length > 0)
			{
				Byte[] FileContent;
				Byte[] EncryptedContent;

				FileContent = System.Text.Encoding.ASCII.GetBytes(strIn);

				EncryptedContent = new Byte[0];
				ProtectData(ref FileContent, ref EncryptedContent);

				retStr = System.Convert.ToBase64String(EncryptedContent);
			}
			return retStr; 
		}

		public static string UnProtectStringBase64(string strIn)
		{
			string retStr = "";
			if (strIn.Length > 0)
			{
				Byte[] FileContent = Convert.FromBase64String(strIn);
				Byte[] DecryptedContent = new Byte[0];

				UnProtectData(ref FileContent, ref DecryptedContent);

				// Convert bytes back into contents
				retStr = System.Text.Encoding.ASCII.GetString(DecryptedContent);

			}
			return retStr;
		}

		/// <summary>
		/// Encrypts the value after "Password" up to the next single quote and appends the
		/// "/sbocry" marker. The marker check keeps an already protected string unchanged.
		/// </summary>
		public static string TryProtectConnectString(string strIn)
		{
			string retStr = strIn;
			if (strIn.IndexOf("/sbocry") <= 0)
			{
				string strProp;
				int pos = strIn.IndexOf("Password");
				if (pos < 0)
					return retStr;
				// Skips the 8 letters of "Password" plus the two delimiter chars that follow
				// before the quoted value.
				pos += 10;	// Jump over Password tag
				int pos2 = strIn.IndexOf("'", pos);
				strProp = strIn.Substring(pos, pos2-pos);
				strProp = ProtectStringBase64(strProp);
				// '/' from Base64 is swapped for '_'; TryUnProtectConnectString swaps it back
				// before decoding.
				strProp = strProp.Replace('/', '_');

				// Skips the closing quote and one more char of the original, then re-inserts them
				// followed by the marker.
				retStr = strIn.Substring(0, pos) + strProp + "'\" /sbocry " + strIn.Substring(pos2 + 2, strIn.Length - (pos2 + 2));				

			}
			return retStr;
		}

		public static string TryUnProtectConnectString(string strIn)
		{
			string retStr = strIn;
			if (strIn.IndexOf("/sbocry") > 0)
			{
				string strProp;
				int pos = strIn.IndexOf("Password");
				pos += 10;	// Jump over Password tag
				int pos2 = strIn.IndexOf("'", pos);
				strProp = strIn.Substring(pos, pos2-pos);
				strProp = strProp.Replace('_', '/');
				strProp = UnProtectStringBase64(strProp);

				// Offset 11 skips the quote, the double quote, " /sbocry" and one more char that
				// TryProtectConnectString wrote.
				retStr = strIn.Substring(0, pos) + strProp + "'\"" + strIn.Substring(pos2 + 11, strIn.Length - (pos2 + 11));				

			}
			return retStr;
		}
	}
}
