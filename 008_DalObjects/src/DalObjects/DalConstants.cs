/*
 * Holds shared names and settings for the data layer. Table-owner prefixes and two switches are
 * read through RegistryValue once, during static initialization, and then served from static
 * fields. A pair of characters, read lazily on first use, drives the swap in SpecialReplace and
 * its reverse. TermFormat wraps a term ID and optional arguments between TermSign markers, as
 * BaseWriter does for its INVALID_DIMENSION error. The remaining members are fixed column, XML
 * element and attribute names.
 */
using System;
using System.Text;

namespace DalObjects {
	/// <summary>
	/// List of common constants used throughout DalObjects framework.
	/// </summary>
	public class DalConstants {
		public static char[] Space = new char[] {' '};
		public static char[] WhiteSpace = new char[] {' ', '\n', '\r', '\t'};
		public const string RegKeyLogon = @"Software\garlaVik\XLReporter\Logon";
		public const string RegKeySettings = @"Software\garlaVik\XLReporter\Settings";
		/// <summary>
		/// Schema owner for all IX metadata tables.
		/// </summary>
		private static string m_strIXTablesOwner = new RegistryValue("IXTablesOwner", true, true).ReadString("");
		public static string IXTablesOwner {get {return m_strIXTablesOwner;}}
		/// <summary>
		/// Adds the dot only when an owner is set, so "fin" gives "fin." and no owner gives no
		/// prefix; Column.OwnerPrefix returns this for the IX marker.
		/// </summary>
		public static string IXTablesPrefix {get {return m_strIXTablesOwner.Length!=0 ? m_strIXTablesOwner + "." : "";}}

		private static string m_strPartnerTablesOwner = new RegistryValue("PartnerTablesOwner", true, true).ReadString("");
		public static string PartnerTablesOwner {get {return m_strPartnerTablesOwner;}}
		/// <summary>
		/// Same rule for partner tables, and Column.OwnerPrefix falls back to this when a table's
		/// description names no owner.
		/// </summary>
		public static string PartnerTablesPrefix {get {return m_strPartnerTablesOwner.Length!=0 ? m_strPartnerTablesOwner + "." : "";}}

		private static bool m_checkUsedDimensions = new RegistryValue("PeriodOptimization").ReadBoolean(false);
		public static bool CheckUsedDimensions {get { return m_checkUsedDimensions; }}

		private static bool m_noUnicodePrefix = new RegistryValue("RemoveUnicodePrefix").ReadBoolean(false);
		public static bool RemoveUnicodePrefix { get { return m_noUnicodePrefix; } }

		/// <summary>
		/// Filled on the first read of SpecialChars and then kept, even when parsing failed, so the
		/// setting is read at most once.
		/// </summary>
		private static char[] m_specialChars = null;
		private static char[] SpecialChars {
			get {
				if (m_specialChars != null) { return m_specialChars; }
				// Slot 0 starts as char 0, which SpecialReplace treats as no swap; slot 1 keeps
				// its preset code unless a second value is listed.
				m_specialChars = new char[2];
				m_specialChars[1] = System.Convert.ToChar(255);
				try {
					// Expects comma-separated numeric character codes, so "10,13" sets From to
					// code 10 and To to code 13. A non-numeric entry throws inside the try and is
					// ignored, leaving the slots set so far. A bad first value therefore turns the
					// swap off.
					string s = new RegistryValue ("SpecialXMLChar").ReadString("");
					string[] chars = s.Split(',');
					if (chars.Length > 0){
						m_specialChars[0] =  System.Convert.ToChar(System.Convert.ToInt16(chars[0]));
					}
					if (chars.Length > 1) {
						m_specialChars[1] = System.Convert.ToChar(System.Convert.ToInt16(chars[1]));
					}
				}
				catch { }
				return m_specialChars;
			}
		}
		public static char SpecialCharFrom { get {return SpecialChars[0];} }
		public static char SpecialCharTo {get {return SpecialChars[1];}}

		/// <summary>
		/// With "10,13" every code 10 in s becomes code 13, and SpecialReplaceReverse maps every
		/// code 13 back to code 10.
		/// </summary>
		public static string SpecialReplace(string s) {
			if (DalConstants.SpecialCharFrom!=0) return s.Replace(DalConstants.SpecialCharFrom, DalConstants.SpecialCharTo);
			else return s;
		}
		public static string SpecialReplaceReverse(string s) {
			if (DalConstants.SpecialCharFrom!=0) return s.Replace(DalConstants.SpecialCharTo, DalConstants.SpecialCharFrom);
			else return s;
		}

		public static string TermFormat(string termId) {
			return TermSign + termId + TermSign;
		}
		/// <summary>
		/// Example: TermFormat("INVALID_DIMENSION", "Sales") gives "^INVALID_DIMENSION,Sales^".
		/// With no arguments the result matches the one-argument overload.
		/// </summary>
		public static string TermFormat(string termId, params string[] args) {
			StringBuilder sb = new StringBuilder();
			sb.Append(TermSign).Append(termId);
			foreach (string arg in args) {
				sb.Append(',').Append(arg);
			}
			sb.Append(TermSign);
			return sb.ToString();
		}

		public const string Ident = "";
		public const string IdentAttr = "Attr";

		public const string Col = "";
		public const string ColId = "Id";
		public const string ColCode = "Code";
		public const string ColName = "Name";
		public const string ColTree = "Tree";
		public const string ColPerc = "Percentage";
		public const string ColParent = "Parent";
		public const string ColSequence = "Sequence";

		public const string Tag = "";
		public const string TagTable = "table";
		public const string TagRow = "row";
		public const string TagRecord = "record";
		public const string TagTree = "tree";
		public const string TagNode = "node";
		public const string TagInfo = "info";
		public const string TagColumn = "column";
		public const string TagLookup = "lookup";
		public const string TagError = "error";
		public const string TagChanges = "changes";
		public const string TagInsert = "insert";
		public const string TagUpdate = "update";
		public const string TagDelete = "delete";
		public const string TagDefault = "default";
		public const string TagConstraint = "constraint";
		public const string TagDatabase = "Database";
		public const string TagHide = "hide";
		public const string TagPreset = "preset";

		public const string Attr = "";
		/// <summary>
		/// XML names are case-sensitive, so AttrId and AttrId2, and AttrName and AttrName2, match
		/// different attributes, while AttrErrType and AttrType share the same value.
		/// </summary>
		public const string AttrId = "Id";
		public const string AttrId2 = "id";
		public const string AttrIndex = "index";
		public const string AttrCode = "Code";
		public const string AttrName = "Name";
		public const string AttrName2 = "name";
		public const string AttrPerc = "Percentage";
		public const string AttrRecordCount = "RecordCount";
		public const string AttrSource = "source";
		public const string AttrMessage = "message";
		public const string AttrStatement = "stmt";
		public const string AttrErrType = "type";
		public const string AttrNumber = "number";
		public const string AttrParams = "params";
		public const string AttrType = "type";
		public const string AttrDataType = "dtype";
		public const string AttrPath = "path";
		public const string AttrLength = "length";
		public const string AttrUser = "user";
		public const string AttrDatabase = "db";
		public const string AttrDatabasePath = "dbpath";
		public const string AttrDimension = "dim";
		public const string AttrDimensionPath = "dimpath";
		public const string AttrDescription = "descr";
		public const string AttrVisible = "visible";
		public const string AttrMandatory = "mandatory";
		public const string AttrLookup = "lookup";
		public const string AttrReadOnly = "readonly";
		public const string AttrDefault = "default";
		public const string AttrNulls = "nulls";
		public const string AttrOld = "old";
		public const string AttrNew = "new";
		public const string AttrLevel = "Lvl";
		public const string AttrJoin = "join";
		public const string AttrServer = "server";
		public const string AttrPassword = "password";
		public const string AttrMaxRowCount = "MaxRowCount";
		public const string AttrTimeExecution = "TimeExecution";
		public const string AttrTimeRead = "TimeRead";
		public const string AttrTimeProcessing = "TimeProcessing";
		public const string AttrTimeTotal = "TimeTotal";
		public const string AttrMemory = "Memory";
		/// <summary>
		/// BaseWriter.GetExecutor reads both from the root element of its input. ForceCustomConnect
		/// is set true only when the value is exactly "1", and false for any other value present.
		/// </summary>
		public const string AttrConnectString = "ConnectString";
		public const string AttrForceCustomConnect = "ForceCustomConnect";
		public const string AttrGlobalConstraint = "GlobalConstraint";
		public const string AttrTermRef = "TermRef";
		public const string AttrEncrypt = "encrypt";
		public const string AttrSystem = "system";
		/// <summary>
		/// BaseWriter.Init maps values 1 and 2 to PerRecord and WholeSet, reading the attribute by
		/// its literal name. Other numbers leave the level unchanged, and a non-numeric value
		/// throws from Convert.ToInt32.
		/// </summary>
		public const string AttrTransaction = "transaction";
		public const string AttrProvider = "provider";
		public const string AttrGarlavik = "garlaVik";
		public const string AttrPartner = "partner";
		public const string AttrValue = "value";

		/// <summary>
		/// Declared last, but only read inside TermFormat, so it is set before any call can use it.
		/// </summary>
		private static string TermSign = "^";
	}
}
