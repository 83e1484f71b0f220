/*
 * Collects Oracle net service names from a TNSNAMES.ORA file on the local machine and enumerates
 * them. The constructor first reads the TNS_ADMIN value under HKLM\SOFTWARE\ORACLE and, if that
 * yields no file, the ORACLE_HOME value. FindTNSNamesFile searches each directory, and ReadNames
 * takes the alias names from the file it finds. When no registry value or file is found, the list
 * stays empty.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;

namespace SAP.Reporting
{
	/// <summary>
	/// Summary description for OracleServerEnumerator.
	/// </summary>
	public class OracleServerEnumerator : IEnumerable
	{
		const string ORACLE_ROOT = @"SOFTWARE\ORACLE";
		const string HOME = "ORACLE_HOME";
		const string TNS = "TNS_ADMIN";
		const string TNSNAMES = "TNSNAMES.ORA";

		// 9i
		const string TNSPATH1 = @"network\admin\";
		// 8i
		const string TNSPATH2 = @"net80\admin";
	
		ArrayList m_list = new ArrayList();

		public OracleServerEnumerator()
		{
			string path = (string)RegistryUtils.GetRegistryValue (Registry.LocalMachine,ORACLE_ROOT, TNS, null);			
			string tnsNamesFile = null;
			if (path != null)
			{
				tnsNamesFile = FindTNSNamesFile (path);
			}
			if (tnsNamesFile == null)
			{
				path = (string)RegistryUtils.GetRegistryValue (Registry.LocalMachine,ORACLE_ROOT,HOME,null);
				if (path == null)
				{
					return;
				}
				
				tnsNamesFile = FindTNSNamesFile (path);
			}
			if (tnsNamesFile == null)
			{
				return;
			}
			
			m_list = ReadNames (tnsNamesFile);
			
		}
		private ArrayList ReadNames (string tnsFile)
		{
			using (StreamReader sr = System.IO.File.OpenText (tnsFile))
			{
				ArrayList list = new ArrayList ();
				string line = null;
				while ((line = sr.ReadLine ()) != null)
				{
					if (!line.StartsWith("#") && line.Trim() != "")
					{
						// Any line containing '(' or ')' is skipped; from a line such as "ORCL =",
						// the text before '=' is trimmed to "ORCL", and pos > 0 drops lines that
						// begin with '='.
						if (line.IndexOfAny (new char [] {'(',')'}) <= -1)
						{
							// non detailed line
							int pos = line.IndexOf ('=');
							if (pos > 0)
							{
								list.Add (line.Substring (0,pos).Trim ());
							}
						}
					}
				}
				return list;
			}
		}
		private string FindTNSNamesFile (string path)
		{
			// Tries <path>\network\admin, then <path>\net80\admin, then <path> itself; the first
			// existing TNSNAMES.ORA is used.
			string tnsPath = Path.Combine (path, TNSPATH1);
			tnsPath = Path.Combine (tnsPath,TNSNAMES);

			if (!File.Exists (tnsPath))
			{
				tnsPath = Path.Combine (path,TNSPATH2);
				tnsPath = Path.Combine (tnsPath,TNSNAMES);
			}
			if (!File.Exists (tnsPath))
			{
				tnsPath = Path.Combine (path,TNSNAMES);
			}
			if (!File.Exists (tnsPath))
			{
				return null;
			}
			return tnsPath;
		}
		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return m_list.GetEnumerator ();
		}

		#endregion
	}
}
