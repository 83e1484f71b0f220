using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Collections.Specialized;
using System.Configuration;
using System.Runtime.InteropServices;
using System.ComponentModel;

using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Schema;
using System.Xml.Serialization;
using SAP.Reporting.Exceptions;

namespace SAP.Reporting
{
	#region Custom Attributes

	/// <summary>
	/// TermIdAttribute is used for Valid Values fields on the SAP Business One
	/// metadata tables. In the XML term id map file these attributes reference 
	/// the terms appropriate for display in Excel when the attribute is 
	/// applied to an struct field. (See ColumnMap attribute below).
	/// 
	/// e.g [TermId("Undelivered_Quantity")] maps to UndeliveredQuantity.
	/// 
	/// If a struct field which is of type string (char*) has a corresponding 
	/// TermIdAttribute defined, the value of the field is mapped before being 
	/// passed to Excel. If the value does not exist as a map term in the
    /// TermIdMap then the raw value will be passed to excel.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited=false, AllowMultiple=false)]
	public class TermIdAttribute : Attribute
	{
        /// <summary>
        /// TermId to use for the mapping
        /// </summary>
		private String m_termId;

        /// <summary>
        /// Constructs a new instance of the TermIdAttribute
        /// </summary>
        /// <param name="termId">The TermId given as argument to the attribute in the MetadataCommand</param>
        public TermIdAttribute(String termId)
		{
			m_termId = termId;
		}

        /// <summary>
        /// The TermId within the custom attribute
        /// </summary>
        public String TermId
		{
			get
			{
				return m_termId;
			}
		}
	}

	/// <summary>
	/// ColumnMapAttribute is used for column map fields on the SAP Business One
	/// metadata tables. In the XML term id map file the 'name' attribute 
	/// references the SBO UDO column that the CLR struct field must be mapped
	/// to for filtering data from tables. 
	/// 
	/// e.g ["@DocNum"] maps to "DocNum" in the Metadata table.
	/// 
	/// If a struct field which is of type string (char*) has a corresponding 
	/// ColumnMapAttribute defined, the struct must have the corresponding 
	/// mapping entry in the column mapping file.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple=false)]
	public class ColumnMapAttribute : Attribute
	{
        /// <summary>
        /// Name of the column to be used, e.g "@DocNum"
        /// </summary>
        private String m_columnName;

        /// <summary>
        /// Constructs a new instance of the ColumnMapAttribute
        /// </summary>
        /// <param name="columnName">The column name given as argument to the attribute in the MetadataCommand</param>
        public ColumnMapAttribute(String columnName)
		{
			m_columnName = columnName;
		}

        /// <summary>
        /// The column name within the custom attribute
        /// </summary>
        public String ColumnName
		{
			get
			{
				return m_columnName;
			}
		}
	}

	/// <summary>
	/// The main program calls ObjectDumpMethodAttribute methods to get 
	/// a string representing the instance during ObjectDumps. The string
	/// passed back here is ONLY written to the log files during a 
	/// metadata generation. 
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, 
		Inherited=false, AllowMultiple=false )]
	public class ObjectDumpMethodAttribute : Attribute
	{
        /// <summary>
        /// Name of method to be used
        /// </summary>
        private String m_methodName;

        /// <summary>
        /// Constructs a new instance of the ObjectDumpMethodAttribute
        /// </summary>
        /// <param name="methodName">The method name given as argument to the attribute</param>
        public ObjectDumpMethodAttribute( String methodName )
		{
			m_methodName = methodName;
		}

        /// <summary>
        /// The method name within the custom attribute
        /// </summary>
        public String MethodName
		{
			get
			{
				return m_methodName;
			}
		}
	}
	#endregion

	#region XL_Reporting.Caching

	/// <summary>
	/// The cache stores cached data please see documentation for how
	/// to access the cache directory.
	/// </summary>
	public class Cache
	{
        /// <summary>
        /// Init appends this straight to GetTempPath, whose result ends with a separator, so this
        /// value must keep its trailing backslash.
        /// </summary>
        private const String CACHE_PATH = @"Temporary XL Reporter Files\";
        private const String CACHE_FOLDER = @"Cache\";

        private Cache() { }

		/// <summary>
		/// A shared instance of the cache.
		/// </summary>
        private static readonly TempFileCache s_cache = new TempFileCache(CACHE_FOLDER);

		/// <summary>
		/// Adds an object to the cache.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="obj"></param>
		public static void Add(String category, String key, Object obj)
		{
			/* Don't cache null objects. */
			if(obj == null)
			{
				// A null object leaves any earlier file for the same key and category in place, so
				// a later Get still returns the old value.
				return;
			}

			Type objType = obj.GetType();
			// BinaryFormatter needs a serializable type. Checking here fails before OpenWrite
			// truncates an existing entry.
			if(!objType.IsSerializable)
			{
				throw new InvalidOperationException(objType.FullName + " is not serializable.");
			}

			/* Compute the hash of the cache key to create a filename for the cached data. */
			String fileName = Crypto.ComputeHash(key);

			// Add has no null-key check: a null key throws ArgumentNullException from ComputeHash,
			// whereas Get returns null. The file name is the hex hash plus '.' plus the category,
			// so the category acts as an extension.
			BinaryFormatter formatter = new BinaryFormatter();
			FileStream fileStream = null;
			try
			{
				// FileMode.Create truncates any earlier entry. FileShare.None makes a concurrent
				// read or write of the same entry fail with TempFileAccessException while this
				// stream is open.
				fileStream = s_cache.OpenWrite(fileName + '.' + category);
				formatter.Serialize(fileStream, obj);
			}
			finally
			{
				/* Close the file. */
				if(fileStream != null)
				{
					fileStream.Close();
				}
			}
		}

		/// <summary>
		/// Returns an object from the cache. If the object is not available,
		/// or if any exception occurs while retrieving or deserializing the
		/// cache entry, null is returned.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public static Object Get(String category, String key)
		{
			// A null key counts as a miss instead of the ArgumentNullException that ComputeHash
			// would throw.
			if(key == null)
			{
				return null;
			}

			/* Compute the hash of the cache key. */
			String fileName = Crypto.ComputeHash(key);

			BinaryFormatter formatter = new BinaryFormatter();
			FileStream fileStream = null;

			try
			{
				fileStream = s_cache.OpenRead(fileName + '.' + category);
				/* If the file did not exist then return null. */
				if(fileStream == null)
				{
					return null;
				}

				/* Return null if the file was empty. */
				if(fileStream.Length == 0)
				{
					// An empty file counts as a miss. One can be left behind if Add fails before
					// Serialize writes anything, because FileMode.Create has already truncated it.
					return null;
				}

				return formatter.Deserialize(fileStream);
			}
			catch(Exception ex)
			{
				// Every failure becomes a miss, including TempFileAccessException from a locked
				// entry and a type that no longer deserializes. Callers must be able to rebuild
				// the value.
				Utils.TraceWarning("Could not deserialize object from cache. Key: " + key + ", Category: " + category + "\n" + ex.ToString());

				return null;
			}
			finally
			{
				if(fileStream != null)
				{
					fileStream.Close();
				}
			}
		}

		/// <summary>
		/// Helper class to manage physical content of cache.
		/// </summary>
		public class TempFileCache
		{
			private String m_path;
			private String m_folder;

            /// <summary>
            /// Constructs a new instance of TempFileCache
            /// </summary>
            /// <param name="folder">Folder to use in the temp file cache</param>
			public TempFileCache(String folder)
			{
				Init(folder);
			}

            /// <summary>
            /// Constructs a new instance of TempFileCache
            /// </summary>
			public TempFileCache()
			{
				// The zero-byte file from GetTempFileName only reserves a unique name. The file is
				// removed, and only its name is reused for a folder under the cache root, not
				// beside the file.
				try
				{
					/*
					 * We ask for a tempfile name, which provisions a tempfile for us. We then
					 * delete it and create a directory with this name.
					 */

					// Tell me a temporary file name, I don't care if this file actually exists or not...
					String tempFile = System.IO.Path.GetTempFileName();

					// Immedately get rid of it...
					if(System.IO.File.Exists(tempFile))
					{
						System.IO.File.Delete(tempFile);
					}

					// The filename but not the path is what we want...
					tempFile = System.IO.Path.GetFileName(tempFile);

					// And be off with it!
					Init(tempFile);
				}
				catch(ReportingException)
				{
					// ReportingException passes through unwrapped; any other failure becomes
					// TempFileAccessException.
					throw;
				}
				catch(Exception e)
				{
					throw new TempFileAccessException("Unable to access the temporary directory.", e);
				}
			}

			/// <summary>
			/// Path to the cache on disk.
			/// </summary>
			public String FullPath
			{
				get
				{
					return m_path;
				}
			}

			/// <summary>
			/// Folder used to differentiate caches within the temp path.
			/// </summary>
			public String Folder
			{
				get
				{
					return m_folder;
				}
			}

			/// <summary>
			/// Returns the specified cache file for read access.
			/// </summary>
			/// <param name="fileName"></param>
			/// <returns></returns>
			public FileStream OpenRead(String fileName)
			{
				if(m_path == null)
				{
					throw new InvalidOperationException("No cache created.");
				}

				fileName = System.IO.Path.Combine(m_path, fileName);
				// The lock covers only the exists check and the open, and only among callers of
				// this instance. Reads on the returned stream are not serialized. A file deleted
				// between check and open ends as TempFileAccessException.
				lock(this)
				{
					if(!System.IO.File.Exists(fileName))
					{
						// A missing file returns null rather than throwing; Cache.Get treats it as
						// a miss.
						return null;
					}

					try
					{
						return System.IO.File.OpenRead(fileName);
					}
					catch(Exception e)
					{
						throw new TempFileAccessException("Unable to access the temporary directory.", e);
					}
				}
			}

			/// <summary>
			/// Returns the specified cache file for write access.
			/// </summary>
			/// <param name="fileName"></param>
			/// <returns></returns>
			public FileStream OpenWrite(String fileName)
			{
				if(m_path == null)
				{
					throw new InvalidOperationException("No cache created.");
				}

				fileName = System.IO.Path.Combine(m_path, fileName);
				lock(this)
				{
					try
					{
						/*
						* FileMode.Create overwrites an existing file, but opens a file for
						* writing only. FileMode.OpenOrCreate preserves the existing file.
						*/
						return System.IO.File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
					}
					catch(Exception e)
					{
						throw new TempFileAccessException("Unable to access the temporary directory.", e);
					}
				}
			}

			private delegate void JanitorDelegate();

			/// <summary>
			/// Asynchronously cleans up the cache folder. Aggressively deletes *all* files in the
			/// specified folder. THIS WILL LIKELY CAUSE PROBLEMS FOR OTHER CLIENTS IF RUN ON
			/// THE PHYSICAL XL REPORTER CACHE FOLDER. See documentation of usage of XL Reporter
			/// temporary folder for safety information.
			/// </summary>
			/// <returns></returns>
			public IAsyncResult BeginClean()
			{
				JanitorDelegate d = new JanitorDelegate(DoClean);
				// DoClean runs on a thread-pool thread. Delegate BeginInvoke is supported only on
				// .NET Framework. Pass the result to EndClean to observe exceptions outside the
				// per-file catch, such as from Directory.GetFiles.
				return d.BeginInvoke(null, null);
			}

			/// <summary>
			/// Completes an asynchronous clean started with BeginClean.
			/// </summary>
			/// <returns></returns>
			public void EndClean(IAsyncResult result)
			{
				// The cast requires the IAsyncResult returned by BeginClean; any other
				// implementation throws InvalidCastException.
				AsyncResult async = (AsyncResult) result;
				JanitorDelegate d = (JanitorDelegate) async.AsyncDelegate;
				d.EndInvoke(result);
			}

			/// <summary>
			/// Synchronous clean, delegates to DoClean.
			/// </summary>
			public void Clean()
			{
				DoClean();
			}

			/// <summary>
			/// Cleanup called from async or sync invocation... aggressively deletes
			/// *all* files in the cache directory. If any delete fails, that failure
			/// is logged, but the clean function will move on to attempt all deletes.
			/// </summary>
			private void DoClean()
			{
				// With no path, or a folder already removed, there is nothing to clean, and this
				// is not an error.
				if(m_path == null || !Directory.Exists(m_path))
				{
					return;
				}

				// Only files directly in the folder are deleted; subfolders and their contents
				// stay.
				string[] files = Directory.GetFiles(m_path);
				foreach(string file in files)
				{
					try
					{
						File.Delete(file);
					}
					catch(Exception e)
					{
						// A failed delete, such as a file still open elsewhere, is logged and the
						// loop continues.
						Utils.TraceWarning("Unable to delete temporary file " + file + " (" + e.ToString() + ")");
					}
				}
			}

			/// <summary>
			/// Creates the cache folder, and sets state.
			/// </summary>
			/// <param name="folder"></param>
			private void Init(String folder)
			{
				/* Create the cache folder. */
				try
				{
					// Example: temp path C:\Temp\ and folder Cache\ give C:\Temp\Temporary XL
					// Reporter Files\Cache\. CreateDirectory also creates the intermediate folder.
					String tempPath = System.IO.Path.GetTempPath() + CACHE_PATH;
					m_folder = folder;
					m_path = System.IO.Path.Combine(tempPath, folder);
					if(!System.IO.Directory.Exists(m_path))
					{
						System.IO.Directory.CreateDirectory(m_path);
					}
				}
				catch(Exception e)
				{
					throw new TempFileAccessException("Unable to access the temporary directory.", e);
				}
			}
		}
	}
	#endregion XL_Reporting.Caching

	#region XL_Reporting.Config
	/// <summary>
	/// Base class for configuration sections. Values are read from the
	/// specified section of the application configuration file.
	/// </summary>
	public abstract class Config
	{
		/// <summary>
		/// Whether safe mode is enabled.
		/// </summary>
		private static bool s_safeMode = false;

		/// <summary>
		/// Underlying string table.
		/// </summary>
		private NameValueCollection m_config;

		/// <summary>
		/// Called by deriving classes to access a configuration section.
		/// </summary>
		/// <param name="configSection"></param>
		protected Config(String configSection)
		{
			if(configSection == null)
			{
				throw new ArgumentNullException("configSection");
			}

			// GetSection returns null for an undeclared section. The empty collection below then
			// makes every typed getter return its default and GetString return null. A section
			// whose handler yields another type makes this cast throw.
			m_config = (NameValueCollection) ConfigurationManager.GetSection(configSection);
			if(m_config == null)
			{
				Utils.TraceWarning("Error accessing section: " + configSection + " of the configuration file.");
				m_config = new NameValueCollection();
			}
		}

		/// <summary>
		/// Returns true if this configuration contains the specified key.
		/// </summary>
		/// <param name="key">The key to check whether contains in configuration.</param>
		protected bool Contains(string key)
		{
			// A key whose value is null counts as absent, since Get cannot tell the two apart.
			return m_config.Get(key) != null;
		}

		/// <summary>
		/// Returns a string from the underlying configuration section.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		protected String GetString(String key)
		{
			return m_config.Get(key);
		}

		/// <summary>
		/// Returns a string from the underlying configuration section.
		/// Relies on the hardcoded default value if not found. Records warning
		/// in log file.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		protected String GetString(String key, String defaultValue)
		{
			String result = m_config.Get(key);
			if(result == null)
			{
				Utils.TraceWarning("Configuration setting: " + key + " could not be found. Using default value: " + defaultValue);
				return defaultValue;
			}

			return result;
		}

		/// <summary>
		/// Sets the string of the underlying standard configuration.
		/// The set is done to the cached representation, NOT
		/// to the configuration file.
		/// </summary>
		/// <param name="key">Key for setting</param>
		/// <param name="value">Value to assign</param>
		protected void SetString(String key, String value)
		{
			m_config.Set(key, value);
		}

		/// <summary>
		/// Returns a boolean from the underlying configuration section.
		/// Relies on the hardcoded default value if not found. Records warning
		/// in log file.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		protected bool GetBool(String key, bool defaultValue)
		{
			try
			{
				// A missing key passes null, which Parse rejects, so missing and unparsable values
				// both reach the default. Parse accepts "true" or "false" in any case, with
				// surrounding whitespace.
				return Boolean.Parse(m_config.Get(key));
			}
			catch
			{
				Utils.TraceWarning("Configuration setting: " + key + " was not found or invalid. Using default value: " + defaultValue.ToString());
				return defaultValue;
			}
		}

		/// <summary>
		/// Returns an integer from the underlying configuration section.
		/// Relies on the hardcoded default value if not found. Records warning
		/// in log file.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		protected int GetInt(String key, int defaultValue)
		{
			try
			{
				// Parse uses the current culture. A value outside the Int32 range, e.g.
				// "3000000000", falls back to the default.
				return Int32.Parse(m_config.Get(key));
			}
			catch
			{
				Utils.TraceWarning("Configuration setting: " + key + " was not found or invalid. Using default value: " + defaultValue.ToString());
				return defaultValue;
			}
		}

		/// <summary>
		/// Returns an enum from the underlying configuration section.
		/// Relies on the hardcoded default value if not found. Records warning
		/// in log file.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		protected Enum GetEnum(String key, Enum defaultValue)
		{
			try
			{
				// The enum type comes from defaultValue, so it must not be null. Matching ignores
				// case, and a numeric string parses even when no member has that value.
				return (Enum) Enum.Parse(defaultValue.GetType(), m_config.Get(key), true);
			}
			catch
			{
				Utils.TraceWarning("Configuration setting: " + key + " was not found or invalid. Using default value: " + defaultValue.ToString());
				return defaultValue;
			}
		}

		/// <summary>
		/// Is safe mode enabled (true, false)
		/// </summary>
		public static bool SafeMode
		{
			// One flag is shared by every Config subclass and instance; it is not read from any
			// section.
			get
			{
				return s_safeMode;
			}
			set
			{
				s_safeMode = value;
			}
		}
	}
	#endregion XL_Reporting.Config

	#region XL_Reporting.Crypto

	/// <summary>
	/// A static container class for cryptographic services.
	/// </summary>
	public sealed class Crypto
	{
		/// <summary>
		/// Cryptographic constants.
		/// </summary>
		private static readonly byte[] IV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		private static readonly byte[] KEY = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		/// <summary>
		/// EasyDecrypt scrambles against this alphabet as is and EasyEncrypt against its reverse.
		/// Changing it makes text scrambled earlier unreadable.
		/// </summary>
		private const string EASYCODE = @"Mpq80wTISdVh3_97rlBxcPeJaNLs+5joi4gkfy;6OZKXD1znQGHFWC-tuAUYEv2mRb";

		private Crypto() { }

		/// <summary>
		/// Computes a SHA1 Hash code for the specified string.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public static String ComputeHash(String key)
		{
			if(key == null)
			{
				throw new ArgumentNullException("key");
			}

			// This uses UTF-8, unlike the ASCII used by Encrypt/Decrypt, so keys differing only in
			// non-ASCII characters still hash apart. Hashing is case-sensitive.
			UTF8Encoding encoder = new UTF8Encoding();
			byte[] keyBytes = encoder.GetBytes(key);

			SHA1Managed sha = new SHA1Managed();
			byte[] hash = sha.ComputeHash(keyBytes);
			// SHA-1 yields 20 bytes for any input, so the result's length does not depend on the
			// key's length.
			return Utils.ToHexString(hash);
		}
		
		/// <summary>
		/// Decrypts the specified data buffer.
		/// </summary>
		/// <param name="cryptedText">Data to decrypt.</param>
		/// <returns>Decrypted string.</returns>
		public static string Decrypt(string cryptedText)
		{
			return Decrypt(cryptedText, null);
		}

		/// <summary>
		/// Decrypts the specified string.
		/// </summary>
		/// <param name="cryptedText">Data to decrypt.</param>
		/// <param name="key">Key to use when decrypting. The same key must be used when encrypting and decrypting.</param>
		/// <returns>Decrypted string.</returns>
		public static string Decrypt(string cryptedText, string key)
		{
			if(cryptedText == null)
			{
				throw new ArgumentNullException("cryptedText");
			}

			ASCIIEncoding encoder = new ASCIIEncoding();
			SymmetricAlgorithm algorithm = new RijndaelManaged();

			// RijndaelManaged defaults to a 128-bit block with CBC and PKCS7 padding. The 16-byte
			// IV matches the block, and the 32-byte KEY gives a 256-bit key. A non-null key must
			// be the same one given to Encrypt.
			ICryptoTransform transform = algorithm.CreateDecryptor(key == null ? KEY : GenKey(key), IV);
			
			byte[] decrypted = PerformCrypto(Convert.FromBase64String(cryptedText), transform);
			// ASCII decoding turns any byte above 127 into '?'.
			return encoder.GetString(decrypted);
		}

		/// <summary>
		/// Encrypts the specified data buffer.
		/// </summary>
		/// <param name="plainText">Data to encrypt.</param>
		/// <returns>Encrypted string.</returns>
		public static string Encrypt(string plainText)
		{
			return Encrypt(plainText, null);
		}

		/// <summary>
		/// Encrypts the specified string.
		/// </summary>
		/// <param name="plainText">Data to encrypt.</param>
		/// <param name="key">Key to use when encrypting. The same key must be used when encrypting and decrypting.</param>
		/// <returns>Encrypted string.</returns>
		public static string Encrypt(string plainText, string key)
		{
			if(plainText == null)
			{
				throw new ArgumentNullException("plainText");
			}

			ASCIIEncoding encoder = new ASCIIEncoding();
			SymmetricAlgorithm algorithm = new RijndaelManaged();

			ICryptoTransform transform = algorithm.CreateEncryptor(key == null ? KEY : GenKey(key), IV);
			
			// ASCII encoding replaces non-ASCII characters with '?', so they do not survive a
			// round trip. Output is padded to the next 16-byte multiple: 5 bytes give 16, 16 give
			// 32, and 16 bytes become 24 Base64 characters.
			byte[] encrypted = PerformCrypto(encoder.GetBytes(plainText), transform);
			return Convert.ToBase64String(encrypted);
		}

		/// <summary>
		/// Performs a crypto function on an array of data and returns the resulting array.
		/// </summary>
		/// <param name="input">Data to perform function on.</param>
		/// <param name="transform">Crypto function which will be performed.</param>
		/// <returns></returns>
		private static byte[] PerformCrypto(byte[] input, ICryptoTransform transform)
		{
			MemoryStream result = new MemoryStream();
			CryptoStream crypto = new CryptoStream(result, transform, CryptoStreamMode.Write);
			
			/* Write the data through the crypto stream. */
			crypto.Write(input, 0, input.Length);
			// FlushFinalBlock writes the padded last block; without it the output is short and
			// Decrypt fails.
			crypto.FlushFinalBlock();
			
			/* Return the output of the crypto stream. */
			result.Close();
			// ToArray still works after Close on a MemoryStream.
			return result.ToArray();
		}

		/// <summary>
		/// Generates an encryption key using an ANSI string... This probably has trouble
		/// with international strings.
		/// </summary>
		/// <param name="key">Source key.</param>
		/// <returns>Byte array encryption key.</returns>
		static private byte[] GenKey(string key)
		{
			ASCIIEncoding encoder = new ASCIIEncoding();

			byte[] keyBytes = encoder.GetBytes(key);
			byte[] newKey = new byte[KEY.Length];
			for(int i = 0; i < KEY.Length; i++)
			{
				// The key's ASCII bytes repeat across all 32 positions; a 3-byte key supplies
				// bytes 0,1,2,0,1,2 and so on. An empty key makes the modulo divide by zero.
				newKey[i] = (byte) ((int)KEY[i] ^ (int)keyBytes[i % keyBytes.Length]);
			}

			return newKey;
		}

		/// <summary>
		/// Encrypts a string using the simple scramble algorithm. THIS FUNCTION IS FOR BACKWARD COMPATIBILITY ONLY. ALL NEW CODE
		/// SHOULD USE THE Encrypt() function.
		/// </summary>
		/// <param name="plainText">Text to encrypt.</param>
		/// <returns>Encrypted string.</returns>
		[Obsolete("This function is for backward compatibility only! Use Crypto.Encrypt/Crypto.Decrypt instead for all new code!", false)]
		public static string EasyEncrypt(string plainText)
		{
			// Encrypt uses the reversed alphabet and Decrypt the forward one, both through
			// EasyScramble.
			return EasyScramble(plainText, Utils.StringReverse(EASYCODE));
		}

		/// <summary>
		/// Decrypts a string using the simple scramble algorithm. THIS FUNCTION IS FOR BACKWARD COMPATIBILITY ONLY. ALL NEW CODE
		/// SHOULD USE THE Decrypt() function.
		/// </summary>
		/// <param name="encryptedText">Text to decrypt.</param>
		/// <returns>Decrypted string.</returns>
		[Obsolete("This function is for backward compatibility only! Use Crypto.Encrypt/Crypto.Decrypt instead for all new code!", false)]
		public static string EasyDecrypt(string encryptedText)
		{
			return EasyScramble(encryptedText, EASYCODE);
		}
		
		/// <summary>
		/// Scrambles a string against the specified key, the "easy scramble" algorithm. This algorithm is
		/// only appropriate for min-sec cryptographic needs because the key is static, fixed, and potentially
		/// reversed.
		/// </summary>
		/// <param name="text">Text to scramble.</param>
		/// <param name="key">Key to scramble against.</param>
		/// <returns>Scrambled text.</returns>
		private static string EasyScramble(string text, string key)
		{
			string myReturn="" ;
			int Ipos;
			char Chr;
			for(int i=0; i<text.Length ; i++)
			{
				Chr = text[i];
				// Characters not found in the key are copied unchanged.
				Ipos = key.IndexOf(Chr);
				if(Ipos < 0)
				{
					myReturn = myReturn + Chr;
					continue;
				}
				// The shift depends on position, so one character maps differently at each index.
				// With key length L, a character at key index 2 and text position 5 gives -3,
				// raised to L - 3, emitting key[L - 4].
				Ipos = Ipos - i;
				while(Ipos< 1)
					Ipos = Ipos+ key.Length;
				myReturn = myReturn + key[Ipos -1];
			}
			return myReturn;
		}

	}

	#endregion XL_Reporting.Crypto

	#region Db Infrastructure

	/// <summary>
	/// Cache.Add accepts only serializable types; the fields below, m_password included, are what
	/// binary serialization stores.
	/// </summary>
	[Serializable]
	public abstract class DbInfoBase: IDbInfo
	{
		public DbInfoBase() { }

		public DbInfoBase(IDbInfo info)
		{
			if(info == null)
			{
				throw new ArgumentNullException("info");
			}
			
			CopyFrom(info);
		}

		public DbInfoBase(XmlElement elem)
		{
			DbProvider p;
			try
			{
				// Parsing is case-sensitive. A missing attribute is an empty string, which fails
				// and falls back to MSSQL2000.
				p = (DbProvider) Enum.Parse(typeof(DbProvider), elem.GetAttribute("provider"));
			}
			catch(Exception e)
			{
				Utils.TraceWarning("Unable to parse Provider attribute. Defaulting to MSSQL2000.\nException: " + e.ToString());
				p = DbProvider.MSSQL2000;
			}

			// GetAttribute returns an empty string for absent attributes, so values from XML are
			// never null, unlike the other constructors, which leave omitted fields null.
			BaseInit(
				elem.GetAttribute("name"),
				elem.GetAttribute("description"),
				p,
				elem.GetAttribute("server"),
				elem.GetAttribute("database"),
				elem.GetAttribute("user"),
				elem.GetAttribute("password"),
				elem.GetAttribute("constraint")
				);
		}

		public DbInfoBase(DbProvider provider, String server, String database, String user, String password)
		{
			BaseInit(null, null, provider, server, database, user, password, null);
		}

        public DbInfoBase(DbProvider provider, String server, String database, String user, String password, string constraint)
        {
            BaseInit(null, null, provider, server, database, user, password, constraint);
        }

		public DbInfoBase(
			String name, 
			String description, 
			DbProvider provider, 
			String server, 
			String database, 
			String user, 
			String password, 
            string constraint)
		{
			BaseInit(name, description, provider, server, database, user, password, constraint);
		}

        protected void BaseInit(string name, string description, DbProvider provider, string server, string database, string user, string password, string constraint)
		{
			m_name = name;
			m_description = description;
			m_provider = provider;
			m_server = server;
			m_database = database;
			m_user = user;
			m_password = password;
            m_constraint = constraint;
		}

		protected virtual void Clear()
		{
			// Clear resets the provider to DbProvider.None, not the MSSQL2000 fallback used for
			// XML.
			BaseInit(null, null, DbProvider.None, null, null, null, null, null);
		}

		public virtual void CopyFrom(IDbInfo dbInfo)
		{
			// Password is read through the interface but written straight to m_password, bypassing
			// any subclass Password setter.
			BaseInit(dbInfo.Name, dbInfo.Description, dbInfo.Provider, dbInfo.Server, dbInfo.Database, dbInfo.User, dbInfo.Password, dbInfo.Constraint);
		}

		public static XmlAttributeOverrides GetXmlElementOverrides()
		{
			XmlAttributes xa = new XmlAttributes();
			XmlAttributeOverrides xao = new XmlAttributeOverrides();

			System.Type type = typeof(DbInfoBase);
			// One XmlAttributes holding a bare XmlElementAttribute is reused, so these members
			// serialize as elements named after the member. An override replaces all serialization
			// attributes on its member, so [XmlIgnore] on Password does not apply under these
			// overrides.
			xa.XmlElements.Add(new XmlElementAttribute());

			xao.Add(type, "Name", xa);
			xao.Add(type, "Description", xa);
			xao.Add(type, "Provider", xa);
			xao.Add(type, "Server", xa);
			xao.Add(type, "Database", xa);
			xao.Add(type, "User", xa);
			xao.Add(type, "Password", xa);
            xao.Add(type, "Constraint", xa);
			return xao;
		}

        public virtual String[] ToArray()
        {
            String[] dbArray = new String[8];
            dbArray[0] = Name;
            dbArray[1] = Description;
            dbArray[2] = Provider.ToString();
            dbArray[3] = Server;
            dbArray[4] = Database;
            dbArray[5] = User;
            dbArray[6] = Password;
            dbArray[7] = Constraint;
            
            return dbArray;
        }

		#region Public Members

        [XmlIgnore]
        public string DbIdentifier
        {
            get
            {
                // Null parts concatenate as empty: "srv" and "db" give "srv.db", and both null
                // give ".".
                return m_server + '.' + m_database;
            }
        }

        [XmlAttribute]
        public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

        [XmlAttribute]
        public string Description
		{
			get
			{
				return m_description;
			}
			set
			{
				m_description = value;
			}
		}

        [XmlAttribute]
        public virtual DbProvider Provider
		{
			get
			{
				return m_provider;
			}
			set
			{
				m_provider = value;
			}
		}

        [XmlAttribute]
        public virtual string Server
		{
			get
			{
				return m_server;
			}
			set
			{
				m_server = value;
			}
		}

        [XmlAttribute]
        public virtual string Database
		{
			get
			{
				return m_database;
			}
			set
			{
				m_database = value;
			}
		}

        [XmlAttribute]
        public virtual string User
		{
			get
			{
				return m_user;
			}
			set
			{
				m_user = value;
			}
		}

        /// <summary>
        /// Each subclass decides how m_password is exposed. This is excluded from XML serialization
        /// unless the overrides above are used.
        /// </summary>
        [XmlIgnore]
        public abstract String Password { get; set; }

        [XmlAttribute]
        public virtual string Constraint
        {
            get
            {
                return m_constraint;
            }
            set
            {
                m_constraint = value;
            }
        }
		#endregion

		#region Data
		private String m_name;
		private String m_description;
		private DbProvider m_provider;
		private String m_server;
		private String m_database;
		private String m_user;
        private String m_constraint;
		protected String m_password;
		#endregion
	}

    #endregion Db Infrastructure
}
