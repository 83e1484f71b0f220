using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace SAP.Reporting
{
	/// <summary>
	/// Flags of the kinds of server a network machine reports, as the server enumeration API uses them.
	/// </summary>
	[Flags]
	public enum ServerType : uint
	{
		None = 0,
		Workstation = 0x00000001,
		Server = 0x00000002,
		SqlServer = 0x00000004,
		DomainController = 0x00000008,
		BackupDomainController = 0x00000010,
		TimeSource = 0x00000020,
		AppleFilingProtocol = 0x00000040,
		Novell = 0x00000080,
		DomainMember = 0x00000100,
		PrintQueue = 0x00000200,
		Dialin = 0x00000400,
		Xenix = 0x00000800,
		NT = 0x00001000,
		WindowsForWorkgroups = 0x00002000,
		ServerMFPN = 0x00004000,
		ServerNT = 0x00008000,
		PotentialBrowser = 0x00010000,
		BackupBrowser = 0x00020000,
		MasterBrowser = 0x00040000,
		DomainMaster = 0x00080000,
		ServerOSF = 0x00100000,
		ServerVMS = 0x00200000,
		Windows = 0x00400000,
		DFS = 0x00800000,
		ClusterNT = 0x01000000,
		TerminalServer = 0x02000000,
		ClusterVirtualServerNT = 0x04000000,
		DCE = 0x10000000,
		AlternateTransport = 0x20000000,
		LocalListOnly = 0x40000000,
		DomainEnum = 0x80000000,
		All = 0xFFFFFFFF
	}

	/// <summary>
	/// Tracing, text and settings helpers shared by the reporting components.
	/// </summary>
	public static class Utils
	{
		private const string SettingsKey = @"Software\garlaVik\XLReporter\Settings";

		/// <summary>
		/// The name of the running program, without its extension.
		/// </summary>
		public static string AppName
		{
			get { return Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName); }
		}

		public static void TraceError(string message) { Trace.TraceError(message); }
		public static void TraceError(Exception e) { Trace.TraceError(e.ToString()); }
		public static void TraceError(string message, string method) { Trace.TraceError(method + ": " + message); }
		public static void TraceWarning(string message) { Trace.TraceWarning(message); }
		public static void TraceWarning(Exception e) { Trace.TraceWarning(e.ToString()); }
		public static void TraceInfo(string message) { Trace.TraceInformation(message); }
		public static void TraceVerbose(string message) { Trace.WriteLine(message, "Verbose"); }

		public static string ToHexString(byte[] bytes)
		{
			StringBuilder sb = new StringBuilder(bytes.Length * 2);
			foreach (byte b in bytes)
			{
				sb.Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		public static string StringReverse(string s)
		{
			char[] chars = s.ToCharArray();
			Array.Reverse(chars);
			return new string(chars);
		}

		public static string EncodeBase64(string s)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
		}

		/// <summary>
		/// Lines of 76 characters, as mail bodies carry them.
		/// </summary>
		public static string EncodeBase64(byte[] data)
		{
			return Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks);
		}

		public static string FindFileNameFromPath(string path)
		{
			return path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
		}

		/// <summary>
		/// The text after the last dot, or "" when there is none.
		/// </summary>
		public static string FindFileExtensionFromFileName(string fileName)
		{
			int dot = fileName.LastIndexOf('.');
			return dot < 0 ? string.Empty : fileName.Substring(dot + 1);
		}

		/// <summary>
		/// The column's value, or null for DBNull.
		/// </summary>
		public static object GetValueFromDataReaderColumn(IDataReader reader, string column)
		{
			object value = reader[column];
			return value == DBNull.Value ? null : value;
		}

		public static string EscapeRegularExpresion(string s)
		{
			return Regex.Escape(s);
		}

		/// <summary>
		/// An attribute of the current Database entry of MetaInfo.xml (the registry's MetaInfoIndex).
		/// </summary>
		public static string GetMetaInfoParameter(string name)
		{
			return GetMetaInfoParameter(name, RegistryUtils.GetRegistryInt(SettingsKey, "MetaInfoIndex", 0));
		}

		/// <summary>
		/// An attribute of the index-th Database entry of MetaInfo.xml, whose path is the registry's
		/// MetaInfoPath (else MetaInfo.xml beside the program); throws when it is missing or empty.
		/// </summary>
		public static string GetMetaInfoParameter(string name, int index)
		{
			XmlNodeList databases = LoadMetaInfo().DocumentElement.SelectNodes("Database");
			if (index < 0 || index >= databases.Count)
			{
				throw new ArgumentOutOfRangeException("index", "MetaInfo has no database entry " + index);
			}
			string value = ((XmlElement)databases[index]).GetAttribute(name);
			if (value.Length == 0)
			{
				throw new ArgumentException("MetaInfo has no value for " + name, "name");
			}
			return value;
		}

		/// <summary>
		/// The names of the meta databases MetaInfo.xml lists, in order.
		/// </summary>
		public static string[] GetRegisteredMetaDatabases()
		{
			List<string> names = new List<string>();
			foreach (XmlElement db in LoadMetaInfo().DocumentElement.SelectNodes("Database"))
			{
				names.Add(db.GetAttribute("name"));
			}
			return names.ToArray();
		}

		private static XmlDocument LoadMetaInfo()
		{
			string path = RegistryUtils.GetRegistryString(SettingsKey, "MetaInfoPath",
				Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MetaInfo.xml"));
			XmlDocument doc = new XmlDocument();
			doc.Load(XLR.EncryptFile.GetMetaInfoStream(path));
			return doc;
		}
	}
}
