/*
 * Saves and loads objects as XML files in the per-user, per-assembly isolated store, under a
 * folder built from the entry assembly's name, an optional user name and a path chosen by the
 * caller. SerializeXml creates that folder and writes the file; DeserializeXml reads the file back
 * and returns a default, null unless given, when anything fails. Both methods log failures through
 * Utils trace calls instead of throwing, and close the stream and the store in finally blocks.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;

namespace SAP.Reporting
{
	/// <summary>
	/// Summary description for IsoStorage.
	/// </summary>
	public class IsoStorage
	{
		private string m_path;

		public IsoStorage(string path) : this("", path)
		{

		}

		public IsoStorage(string appUser, string path) 
		{
			// With an entry assembly named App, user "bob" and path "cfg", files go under
			// App\bob\cfg; the one-argument constructor passes an empty user, giving App\cfg.
			m_path=Path.Combine (Assembly.GetEntryAssembly ().GetName ().Name, appUser);
			m_path=Path.Combine (m_path, path);
		}

		/// <summary>
		/// Serializes an object as XML to a file in the user's IsolatedStorage
		/// </summary>
		/// <param name="name">The file name</param>
		/// <param name="obj">The object to serialize</param>
		public void SerializeXml(string name, object obj)
		{
			IsolatedStorageFile isoFile = null;
			StreamWriter sw = null;
			try
			{
				isoFile = IsolatedStorageFile.GetUserStoreForAssembly();
				isoFile.CreateDirectory(m_path);
				// FileMode.Create truncates an existing file, so each save replaces what was there
				// before.
				sw = new StreamWriter(new IsolatedStorageFileStream(Path.Combine(m_path, name), FileMode.Create, isoFile));
				XmlUtils.Serialize(obj, sw);
			}
			catch(Exception e)
			{
				Utils.TraceWarning ("Error writing to Isolated Storage file "+Path.Combine (m_path, name));
				Utils.TraceError (e);
			}
			finally
			{
				if(sw != null)
					sw.Close();
				if (isoFile!=null)
					isoFile.Close ();
			}
		}

		public object DeserializeXml(string name, Type objType)
		{
			return DeserializeXml (name, objType, null);
		}

		public object DeserializeXml(string name, Type objType, object defaultValue)
		{
			IsolatedStorageFile isoFile = null;
			StreamReader sr = null;
			string file = Path.Combine(m_path, name);
			try
			{
				isoFile = IsolatedStorageFile.GetUserStoreForAssembly();
				sr = new StreamReader(new IsolatedStorageFileStream(file, FileMode.Open, isoFile));				
				return XmlUtils.Deserialize(sr, objType);
			}
			catch (Exception e)
			{
				Utils.TraceWarning ("Error reading from Isolated Storage file "+file);
				Utils.TraceError (e);
				return defaultValue;
			}
			finally
			{
				if(sr != null)
					sr.Close();
				if (isoFile != null)
					isoFile.Close ();
			}
		}
	}
}
