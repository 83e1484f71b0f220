using System;
using System.IO;
using Microsoft.Win32;

namespace DalObjects
{
	/// <summary>
	/// One value under the settings key (DalConstants.RegKeySettings), read from the current user's
	/// hive and, when asked, from the machine's hive if the user has none.
	/// </summary>
	public class RegistryValue
	{
		private readonly string m_name;
		private readonly bool m_user;
		private readonly bool m_machine;

		public RegistryValue(string name) : this(name, true, false)
		{
		}

		public RegistryValue(string name, bool user, bool machine)
		{
			m_name = name;
			m_user = user;
			m_machine = machine;
		}

		private object Read()
		{
			foreach (RegistryKey root in new RegistryKey[] { m_user ? Registry.CurrentUser : null, m_machine ? Registry.LocalMachine : null })
			{
				if (root == null) continue;
				using (RegistryKey key = root.OpenSubKey(DalConstants.RegKeySettings))
				{
					object value = key == null ? null : key.GetValue(m_name);
					if (value != null) return value;
				}
			}
			return null;
		}

		public string ReadString(string defaultValue)
		{
			object value = Read();
			return value == null ? defaultValue : value.ToString();
		}

		/// <summary>
		/// A number is true when not 0; text is true for "true", "yes" or "1".
		/// </summary>
		public bool ReadBoolean(bool defaultValue)
		{
			object value = Read();
			if (value == null) return defaultValue;
			if (value is int) return (int)value != 0;
			string s = value.ToString().Trim().ToLower();
			return s == "true" || s == "yes" || s == "1";
		}

		/// <summary>
		/// 0 when the value is missing or not a number.
		/// </summary>
		public int ReadInt()
		{
			object value = Read();
			int result;
			return value is int ? (int)value : (value != null && int.TryParse(value.ToString(), out result) ? result : 0);
		}
	}

	/// <summary>
	/// The SQL trace: the file named by the registry value (e.g. SqlLogFile); nothing is written
	/// while that value is empty.
	/// </summary>
	public class LogFile
	{
		private readonly string m_path;

		public LogFile(string registryName, bool append)
		{
			m_path = new RegistryValue(registryName).ReadString("");
			if (m_path.Length > 0 && !append && File.Exists(m_path))
				File.Delete(m_path);
		}

		public void WriteHeader(string connection)
		{
			Write("-- " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + connection);
		}

		public void WriteLog(string sql)
		{
			Write(sql + Environment.NewLine + "go");
		}

		public void WriteComment(string comment)
		{
			Write("-- " + comment);
		}

		private void Write(string line)
		{
			if (m_path.Length > 0)
				File.AppendAllText(m_path, line + Environment.NewLine);
		}
	}
}
