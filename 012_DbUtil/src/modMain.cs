/*
 * Runs SQL through an OLE DB connection from the command line. Main splits the command line on "/"
 * into switches stored in static fields, then builds the connection string: a registry fallback, a
 * default provider and, with /cry, a decoded pwd= part. It opens the connection and, with /trn, a
 * transaction. The /cmd text is then printed through LoopReader, or a /run script is cut into
 * batches at delimiter lines, each passed to ExecuteCommand. Every writer checks fRedirect to
 * choose between the console and outFile, and DisplayError reads strScript, nScrLine and cmd to
 * say where a failure happened.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.OleDb;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using System.IO;
using System.Text;
using System.Data;

namespace DbUtil
{
	[StandardModule()]
	internal sealed class modMain
	{
		/// <summary>
		/// Alphabet for the position-shift cipher in EasyEncrypt and EasyDecrypt; its length is the
		/// modulus for the wrap-around, and characters outside it pass through unchanged.
		/// </summary>
		private const string sCode = "Mpq80wTISdVh3_97rlBxcPeJaNLs+5joi4gkfy;6OZKXD1znQGHFWC-tuAUYEv2mRb";
		
		private static bool fTransaction;
		private static System.Data.OleDb.OleDbTransaction tr;
		private static string strConnection;
		private static string strCommand;
		private static string strScript;
		private static string strLabel;
		private static string strOutput;
		private static bool fVerbose;
		private static bool fRedirect;
		private static bool fCrypted;
		private static bool fContinue;
		private static bool fHeaders;
		/// <summary>
		/// Open only when /out was given; fRedirect is set right after it is created, and Main
		/// closes it at the end.
		/// </summary>
		private static StreamWriter outFile;
		private static string[] arrArgs;
		private static int argc;
		/// <summary>
		/// Scratch quote position shared by the switch parsing and the provider check in Main.
		/// </summary>
		private static int pos;
		/// <summary>
		/// Counts physical script lines read, including lines skipped while looking for a label, so
		/// DisplayError can point at the failing spot.
		/// </summary>
		private static int nScrLine;
		private static OleDbConnection con;
		private static OleDbCommand cmd;
		
		/// <summary>
		/// Each character found in sCode is replaced by the character lying as many places further
		/// along sCode as its own 1-based position in the text, wrapping past the end. For example,
		/// a character at code position 3 standing second in the text becomes code position 5.
		/// Empty or null input leaves the loop unrun and returns null.
		/// </summary>
		public static string EasyEncrypt(string clearText) {
			object aClearChar;
			long lCodeLen = Strings.Len(sCode);
			long lClearPos;
			long lCodePos;
			long lCryptPos;
			string strCryptedText = null;

			for (lClearPos = 1; lClearPos <= Strings.Len(clearText); lClearPos++) {
				aClearChar = Strings.Mid(clearText, (int)lClearPos, 1);
				lCodePos = Strings.InStr(sCode, Convert.ToString(aClearChar), CompareMethod.Binary);
				if (lCodePos == 0) {
					strCryptedText += Convert.ToString(aClearChar);
				}
				else {
					lCryptPos = lCodePos + lClearPos;
					// Wraps the shifted position back into the range 1 to the alphabet length.
					while (lCryptPos > lCodeLen) {
						lCryptPos -= lCodeLen;
					}
					strCryptedText += Strings.Mid(sCode, (int)lCryptPos, 1);
				}
			}
			return strCryptedText;
		}
		
		/// <summary>
		/// Undoes EasyEncrypt by subtracting the same 1-based text position. Encrypted position 5
		/// at text index 2 gives 3 back, so decrypting an encrypted string restores it.
		/// </summary>
		public static string EasyDecrypt(string cryptedText) {
			string strClearChar;
			long lCodeLen = Strings.Len(sCode);
			long lClearPos;
			long lCodePos;
			long lCryptPos;
			string strClearText = null;

			for (lClearPos = 1; lClearPos <= Strings.Len(cryptedText); lClearPos++) {
				strClearChar = Strings.Mid(cryptedText, (int)lClearPos, 1);
				lCodePos = Strings.InStr(sCode, strClearChar, CompareMethod.Binary);
				if (lCodePos == 0) {
					strClearText += strClearChar;
				}
				else {
					lCryptPos = lCodePos - lClearPos;
					// Adds the alphabet length until the position is at least 1, mirroring the
					// wrap in EasyEncrypt.
					while (lCryptPos < 1) {
						lCryptPos += lCodeLen;
					}
					strClearText += Strings.Mid(sCode, (int)lCryptPos, 1);
				}
			}
			return strClearText;
		}

		public static void DisplayError(ref Exception ex)
		{
			if (fRedirect) {
				outFile.WriteLine();
				outFile.WriteLine("<<DbUtil Execution Error>>");
				outFile.WriteLine("Source: " + ex.Source);
				outFile.WriteLine("Message: " + ex.Message);
				// Under Visual Basic string comparison a null strScript counts as empty, so the
				// script and command lines appear only while a /run script is executing.
				if (0 != Operators.CompareString(strScript, "", false)) {
					outFile.WriteLine("Script: " + strScript + "(" + Convert.ToString(nScrLine) + ")");
					if (cmd != null && cmd.CommandText.Trim().Length > 0) {
						outFile.WriteLine("Command: " + cmd.CommandText);
					}
				}
			}
			else {
				Console.WriteLine();
				Console.WriteLine("<<DbUtil Execution Error>>");
				Console.WriteLine("Source: " + ex.Source);
				Console.WriteLine("Message: " + ex.Message);
				if (0 != Operators.CompareString(strScript, "", false)) {
					Console.WriteLine("Script: " + strScript + "(" + Convert.ToString(nScrLine) + ")");
					if (cmd != null && cmd.CommandText.Trim().Length > 0) {
						Console.WriteLine("Command: " + cmd.CommandText);
					}
				}
			}
			
		}
		
		/// <summary>
		/// ExecuteNonQuery returns -1 for statements that report no row count, so negative values
		/// print the generic success text instead of a count.
		/// </summary>
		public static void DisplayRowsAffected(int rows)
		{
			string strMessage;
			if (rows >= 0) {
				strMessage = "(" + Convert.ToString(rows) + " row(s) affected)";
			}
			else {
				strMessage = "The command(s) completed successfully.";
			}
			
			if (fRedirect) {
				outFile.WriteLine(strMessage);
			}
			else {
				Console.WriteLine(strMessage);
			}
		}
		
		public static bool CmdIsSelect()
		{
			bool returnValue;
			// Only the first space-separated word is checked, lowercased, so "SELECT" matches but
			// a command starting with a space gives an empty first word and does not.
			string[] s = Strings.Split(cmd.CommandText, " ", - 1, Microsoft.VisualBasic.CompareMethod.Binary);
			string w = s[0].Trim().ToLower();
			returnValue = 0 == string.Compare(w, "select", false);
			return returnValue;
		}
		
		/// <summary>
		/// Runs the command with ExecuteNonQuery first. A positive count is just reported;
		/// otherwise a select is executed a second time as a reader so its rows can be printed.
		/// Returns false when a failure is swallowed under /exp, and true on success; without /exp
		/// the exception propagates to Main's handler, which rolls back.
		/// </summary>
		public static bool ExecuteCommand()
		{
			OleDbDataReader dr;
			bool retVal;
			try {
				int r = cmd.ExecuteNonQuery();
				if (r > 0) {
					DisplayRowsAffected(r);
				}
				else if (CmdIsSelect()) {
					try {
						dr = cmd.ExecuteReader();
						if (!Information.IsNothing(dr)) {
							if (dr.FieldCount > 0) {
								LoopReader(ref dr);
								dr.Close();
							}
							else {
								dr.Close();
								DisplayRowsAffected(r);
							}
						}
					}
					catch (Exception exception) {
						ProjectData.SetProjectError(exception);
						Exception e = exception;
						// A failure while reading a select's rows is passed to the handler below,
						// like any other failed command.
						throw;
					}
				}
				else {
					DisplayRowsAffected(r);
				}
			}
			catch (Exception exception1) {
				ProjectData.SetProjectError(exception1);
				Exception e = exception1;
				// The exit code is set before the /exp check, so a run that continued past errors
				// still exits with -1.
				Environment.ExitCode = - 1;
				if (!fContinue) {
					throw e;
				}
				DisplayError(ref e);
				retVal = false;
				ProjectData.ClearProjectError();
				return retVal;
			}
			
			retVal = true;
			return retVal;
		}
		
		/// <summary>
		/// Prints rows as comma-separated values. With /hdr a header of column names comes first,
		/// underlined with dashes as long as that header line; i counts its characters, so columns
		/// "id" and "name" give "id,name" and 7 dashes.
		/// </summary>
		public static void LoopReader(ref OleDbDataReader dr)
		{
			int r;
			int w = 0;
			if (fHeaders) {
				int i = 0;
				string strLine;
				int t = dr.FieldCount - 1;
				r = w;
				for (; r <= t; r++) {
					if (fRedirect) {
						if (r > 0) {
							outFile.Write(",");
							i++;
						}
						outFile.Write(dr.GetName(r));
						i += dr.GetName(r).Length;
					}
					else {
						if (r > 0) {
							Console.Write(",");
							i++;
						}
						Console.Write(dr.GetName(r));
						i += dr.GetName(r).Length;
					}
				}
				strLine = "";
				strLine = strLine.PadLeft(i, '-');
				if (fRedirect) {
					outFile.WriteLine();
					outFile.WriteLine(strLine);
				}
				else {
					Console.WriteLine();
					Console.WriteLine(strLine);
				}
			}
			while (dr.Read()) {
				int u = 0;
				int y = dr.FieldCount - 1;
				r = u;
				for (; r <= y; r++) {
					if (fRedirect) {
						outFile.Write(dr[r]);
						if (r < dr.FieldCount - 1) {
							outFile.Write(",");
						}
					}
					else {
						Console.Write(dr[r]);
						if (r < dr.FieldCount - 1) {
							Console.Write(",");
						}
					}
				}
				if (fRedirect) {
					outFile.WriteLine();
				}
				else {
					Console.WriteLine();
				}
			}
			// With headers on, a blank line closes the table.
			if (fHeaders) {
				if (fRedirect) {
					outFile.WriteLine();
				}
				else {
					Console.WriteLine();
				}
			}
		}
		
		[STAThread()]
		public static void Main()
		{
			strConnection = "";
			strOutput = "";
			strCommand = "";
			// Arguments are split on "/" from the raw command line, so element 0 is what stands
			// before the first switch and a lone element means no switches.
			// The program's own path is left out of the split: under Mono it holds '/' too.
			string sCmdLine = Environment.CommandLine;
			string sSelf = Environment.GetCommandLineArgs()[0];
			if (sCmdLine.StartsWith(sSelf)) sCmdLine = sCmdLine.Substring(sSelf.Length);
			sCmdLine = EncryptFile.TryUnProtectConnectString(sCmdLine);
			arrArgs = Strings.Split(sCmdLine, "/", - 1, CompareMethod.Binary);
			// No "/" in the command line yields a single element, which shows the usage text
			// instead of running anything.
			if (Information.UBound(arrArgs, 1) == 0) {
				Console.WriteLine();
				Console.WriteLine("DBUtil - Parameter Information:");
				Console.WriteLine();
				Console.WriteLine("/cmd \"command\" - the sql-command to execute");
				Console.WriteLine("/con \"connectionstring\" - the database connection string");
				Console.WriteLine("/lbl \"label\" - the version label to run from");
				Console.WriteLine("/out \"outfilename\" - the name of the output file");
				Console.WriteLine("/run \"scriptname\" - the sql-script to run");
				Console.WriteLine();
				Console.WriteLine("/cry - the connection password is encrypted");
				Console.WriteLine("/exp - continue on exception");
				Console.WriteLine("/trn - run in transaction");
				Console.WriteLine("/ver - run in verbose mode");
			}
			else {
				int w = Information.LBound(arrArgs, 1);
				int s = Information.UBound(arrArgs, 1);
				argc = w;
				for (; argc <= s; argc++) {
					// Switches are recognised by their first three letters, case-insensitively, so
					// "/connect" acts as "/con"; unrecognised pieces are ignored.
					string arg = Strings.Left(Strings.LCase(arrArgs[argc]), 3);

					switch (arg) {
						case "con":
							string sConnect = arrArgs[argc];
							// A connection string may contain "/". If the next piece does not have
							// a space as its fourth character, it cannot be a "xyz \"value\""
							// switch, so it is joined back on. For `Data Source=a/b"`, the piece
							// `b"` is joined. That piece is still visited by the loop afterwards.
							if (argc < s && 0 != string.Compare(Strings.Mid(arrArgs[argc + 1], 4, 1), " ", false)) {
								sConnect = sConnect + "/" + arrArgs[argc + 1];
							}
							pos = Strings.InStr(sConnect, "\"", CompareMethod.Binary);
							strConnection = (Strings.Mid(sConnect, pos + 1, Strings.InStr(pos + 1, sConnect, "\"", CompareMethod.Binary) - pos - 1));
							break;
						case "cmd":
							string sCommand = arrArgs[argc];
							pos = Strings.InStr(sCommand, "\"", CompareMethod.Binary);
							// A command may itself contain "/", as in a division; the following
							// pieces are glued back on until the closing quote is in.
							for (int n = argc + 1; n <= s && 0 == Strings.InStr(pos + 1, sCommand, "\"", CompareMethod.Binary); n++) {
								sCommand = sCommand + "/" + arrArgs[n];
							}
							// The last quote in the rejoined text ends the command, so quotes
							// inside the SQL survive.
							strCommand = (Strings.Mid(sCommand, pos + 1, Strings.InStrRev(sCommand, "\"", - 1, CompareMethod.Binary) - pos - 1));
							break;
						case "run":
							pos = Strings.InStr(arrArgs[argc], "\"", CompareMethod.Binary);
							strScript = (Strings.Mid(arrArgs[argc], pos + 1, Strings.InStr(pos + 1, arrArgs[argc], "\"", CompareMethod.Binary) - pos - 1));
							break;
						case "lbl":
							pos = Strings.InStr(arrArgs[argc], "\"", CompareMethod.Binary);
							strLabel = (Strings.Mid(arrArgs[argc], pos + 1, Strings.InStr(pos + 1, arrArgs[argc], "\"", CompareMethod.Binary) - pos - 1));
							break;
						case "trn":
							fTransaction = true;
							break;
						case "ver":
							fVerbose = true;
							break;
						case "cry":
							fCrypted = true;
							break;
						case "exp":
							fContinue = true;
							break;
						case "hdr":
							fHeaders = true;
							break;
						case "out":
							pos = Strings.InStr(arrArgs[argc], "\"", CompareMethod.Binary);
							strOutput = (Strings.Mid(arrArgs[argc], pos + 1, Strings.InStr(pos + 1, arrArgs[argc], "\"", CompareMethod.Binary) - pos - 1));
							break;
					}
				}
				
				try {
					if (!strOutput.Equals("")) {
						// Passing false to the StreamWriter constructor overwrites any existing
						// output file.
						outFile = new StreamWriter(strOutput, false);
						fRedirect = true;
					}
					
					if (strConnection.Equals("")) {
						// Without /con, the connection string comes from a fixed value under the
						// current user's registry hive.
						RegistryKey regKey = Registry.CurrentUser.OpenSubKey("Software\\garlaVik\\XLReporter\\Settings");
						strConnection = Convert.ToString(regKey.GetValue("System003", ""));
					}
					
					// The check for "Provider=" is case-sensitive; a string without it gets the
					// SQL Server OLE DB provider prepended.
					if (0 == (pos = Strings.InStr(strConnection, "Provider=", CompareMethod.Binary))) {
						strConnection = "Provider=SQLOLEDB.1;" + strConnection;
					}
					
					string com;
					string cmdDelim;
					// This check runs after the provider default is added, so a string with no
					// provider counts as SQL Server. SQL Server and Sybase batches end at a line
					// reading "go"; otherwise a line holding only ";" or "/" ends them.
					if (IsMSSQL()) { cmdDelim = com = "go"; }
					else if (IsSybase()) { cmdDelim = com = "go" ; }
					else { cmdDelim = ";"; com = "/"; }
					
					if (fCrypted) {
						// Only parts starting with "pwd=" (case-insensitive, after trimming) are
						// decoded; the other parts are rejoined with ";" unchanged.
						string[] arrConvert = Strings.Split(strConnection, ";", - 1, CompareMethod.Binary);
						int v = Information.UBound(arrConvert, 1);
						int r = 0;
						int k;
						for (k = r; k <= v; k++) {
							if (0 == string.Compare("pwd=", Strings.LCase(Strings.Left(Strings.Trim(arrConvert[k]), 4)), false)) {
								string strPass = Strings.Mid(Strings.Trim(arrConvert[k]), 5);
								string strDecoded = EasyDecrypt(strPass);
								arrConvert[k] = "pwd=" + strDecoded;
							}
						}
						strConnection = Strings.Join(arrConvert, ";");
					}
					
					con = new OleDbConnection(strConnection);
					System.Data.OleDb.OleDbDataReader dr;
					cmd = new OleDbCommand(strCommand, con);
					// CommandTimeout is in seconds, so each batch may run up to 20 minutes.
					cmd.CommandTimeout = 1200;
					con.Open();
					if (fTransaction) {
						// The one cmd object is reused for every batch, so assigning the
						// transaction here puts all batches in it.
						tr = con.BeginTransaction();
						cmd.Transaction = tr;
					}
					if (0 == Operators.CompareString(strScript, "", false)) {
						// Without /run, the /cmd text is read directly, with no row-count message.
						dr = cmd.ExecuteReader();
						LoopReader(ref dr);
					}
					else {
						StreamReader objFile = new StreamReader(strScript, System.Text.Encoding.Default);
						strCommand = "";
						nScrLine = 0;
						while (- 1 != objFile.Peek()) {
							// With /lbl, lines are skipped up to and including one equal to
							// "--IXLABEL:ver" plus the label, ignoring case, or to end of file.
							// strLabel is then cleared, so this search happens only once.
							if (0 != Operators.CompareString(strLabel, "", false)) {
								string sLine = "";
								while (!(- 1 == objFile.Peek()) & !(0 == string.Compare(sLine, "--IXLABEL:ver" + strLabel, true))) {
									sLine = objFile.ReadLine();
									sLine = sLine.Trim();
									nScrLine ++;
								}
							}
							strLabel = "";
							// The label search can consume the final line, leaving ReadLine to
							// return null.
							string strLine = (objFile.ReadLine() ?? "").Trim();
							nScrLine ++;
							// A delimiter must be the whole trimmed line, compared ignoring case;
							// text before it on the same line is not treated as a delimiter.
							if (0 == string.Compare(strLine, cmdDelim, true) | 0 == string.Compare(strLine, com, true)) {
								if (0 != string.Compare(strCommand, "", false)) {
									if (fVerbose) {
										if (fRedirect) {
											outFile.Write(strCommand);
											outFile.WriteLine(strLine);
										}
										else {
											Console.Write(strCommand);
											Console.WriteLine(strLine);
										}
									}
									cmd.CommandType = CommandType.Text;
									cmd.CommandText = strCommand;
									// Blank batches are skipped, but the buffer is reset either
									// way.
									if (Strings.Len(strCommand.Trim()) > 0) {
										ExecuteCommand();
									}
									strCommand = "";
								}
							}
							else if (0 != string.Compare(Strings.Left(Strings.Trim(strLine), 10), "--IXLABEL:", true)) {
								strCommand = strCommand + strLine + "\r\n";
							}
						}
						// A final batch with no closing delimiter line still runs.
						if (Strings.Len(strCommand.Trim()) > 0) {
							if (fVerbose) {
								if (fRedirect) {
									outFile.Write(strCommand);
								}
								else {
									Console.Write(strCommand);
								}
							}
							cmd.CommandType = CommandType.Text;
							cmd.CommandText = strCommand;
							ExecuteCommand();
						}
					}
					if (fTransaction & con.State == System.Data.ConnectionState.Open) {
						tr.Commit();
					}
				}
				catch (Exception ex) {
					ProjectData.SetProjectError(ex);
					// A failing rollback is swallowed so that the original error is the one
					// reported.
					if (fTransaction & !(tr == null)) {
						try {
							tr.Rollback();
						}
						catch (Exception ex1) {
							ProjectData.SetProjectError(ex1);
							ProjectData.ClearProjectError();
						}
					}
					DisplayError(ref ex);
					Environment.ExitCode = - 1;
					ProjectData.ClearProjectError();
				}
				// Closing flushes buffered output; this runs after success or a handled failure
				// alike.
				if (fRedirect) {
					outFile.Close();
				}
			}
		}
		
		private static bool IsSybase()
		{
			// Case-sensitive substring test on the connection string, as in IsMSSQL.
			return Strings.InStr(strConnection, "ASEOLEDB", Microsoft.VisualBasic.CompareMethod.Binary) > 0;
		}
		
		private static bool IsMSSQL()
		{
			return Strings.InStr(strConnection, "SQLOLEDB.1", Microsoft.VisualBasic.CompareMethod.Binary) > 0;
		}
		
	}

}
