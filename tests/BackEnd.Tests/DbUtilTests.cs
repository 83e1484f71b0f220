/*
 * Runs the DbUtil and DbUtilExec executables from the test output folder as child processes,
 * either through the ExecLogger wrapper or directly with ProcessStartInfo, and checks the exit
 * codes, error blocks and log text they leave behind. Each test works in a fresh temporary folder.
 * The connections point at a data source named nowhere, and the tests expect the tools to fail
 * against it and write their error output. The last test instead reads the command line that the
 * SQLExecutor form builds from its controls.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BackEnd.Tests
{
	public class DbUtilTests
	{
		[Fact]
		public void ExecLoggerRunsDbUtilAndReturnsItsErrorBlock()
		{
			// The wrapper is filled in before Execute with the executable path, its arguments and
			// the log file; afterwards ExitCode and LastError carry the outcome.
			var logger = new ExecLogger.execLogger();
			string log = Path.Combine(Priv.TempDir(), "run.log");
			logger.Application = Path.Combine(Priv.Here, "DbUtil.exe");
			logger.CommandLine = "/con \"Provider=SQLOLEDB.1;Data Source=nowhere\" /cmd \"select 1\"";
			logger.LogFile = log;
			logger.Execute();

			// A failed run must give a non-zero exit code and a LastError that begins with a
			// Source line and holds a Message line, and the log file must carry the error banner.
			Assert.NotEqual(0, logger.ExitCode);
			Assert.StartsWith("Source: ", logger.LastError);
			Assert.Contains("Message: ", logger.LastError);
			Assert.Contains("<<DbUtil Execution Error>>", File.ReadAllText(log));
		}

		[Fact]
		public void ScriptRunWritesErrorBlockWithScriptLineToOutFile()
		{
			string dir = Priv.TempDir();
			// The script holds one statement followed by a go separator line.
			File.WriteAllText(Path.Combine(dir, "my s.sql"), "select 1\r\ngo\r\n");
			// DbUtil splits its command line on '/' and cuts values at their quotes, which Mono keeps only around values with spaces.
			var psi = new ProcessStartInfo(Path.Combine(Priv.Here, "DbUtil.exe"),
				"/con \"Data Source=nowhere\" /run \"my s.sql\" /out \"o t.txt\"")
			{ WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			// Both redirected streams are read to the end before WaitForExit, so the child cannot
			// block on a full pipe while the test waits for it.
			using (var p = Process.Start(psi)) { p.StandardOutput.ReadToEnd(); p.StandardError.ReadToEnd(); p.WaitForExit(); }

			string[] lines = File.ReadAllLines(Path.Combine(dir, "o t.txt"));
			// The banner is expected on the second line of the output file, and one whole line
			// must read exactly "Script: my s.sql(0)".
			Assert.Equal("<<DbUtil Execution Error>>", lines[1]);
			Assert.Contains("Script: my s.sql(0)", lines);

			// A command with a division, and an output file that can't be made (a folder): the error block goes to the console.
			Directory.CreateDirectory(Path.Combine(dir, "a dir"));
			// The same ProcessStartInfo is reused, so only the arguments change and the working
			// folder and redirections carry over.
			psi.Arguments = "/con \"Data Source=nowhere\" /cmd \"select 4 / 2\" /out \"a dir\"";
			using (var p = Process.Start(psi)) { Assert.Contains("<<DbUtil Execution Error>>", p.StandardOutput.ReadToEnd()); p.StandardError.ReadToEnd(); p.WaitForExit(); }
		}

		[Fact]
		public void DbUtilExecRunsDbUtilBesideItHiddenAndLogs()
		{
			string log = Path.Combine(Priv.TempDir(), "exec.log");
			var psi = new ProcessStartInfo(Path.Combine(Priv.Here, "DbUtilExec.exe"), "\"" + log + "\" /now \"a b\"") { UseShellExecute = false };
			using (var p = Process.Start(psi))
			{
				// The child is killed after sixty seconds, so a hung process fails the test
				// instead of stalling the run.
				if (!p.WaitForExit(60000)) { p.Kill(); Assert.Fail("DbUtilExec did not end"); }
				Assert.Equal(0, p.ExitCode);
			}
			Assert.Contains("DBUtil - Parameter Information:", File.ReadAllText(log));
		}

		[Fact]
		public void SQLExecutorCommandLineUsesThePasswordKeyDbUtilDecrypts()
		{
			// The form is built but never shown; its private controls are reached by field name
			// through Priv before the private BuildCommandLine method is invoked.
			var form = new SQLExecutor.frmMain();
			Priv.Get<System.Windows.Forms.ComboBox>(form, "cboProvider").SelectedIndex = 0;
			Priv.Get<System.Windows.Forms.TextBox>(form, "txtServer").Text = "srv";
			Priv.Get<System.Windows.Forms.TextBox>(form, "txtDatabase").Text = "db";
			Priv.Get<System.Windows.Forms.TextBox>(form, "txtUsername").Text = "sa";
			Priv.Get<System.Windows.Forms.TextBox>(form, "txtPassword").Text = "x1";
			Priv.Get<System.Windows.Forms.CheckBox>(form, "chkEncrypted").Checked = true;
			Priv.Get<System.Windows.Forms.RadioButton>(form, "radioCommand").Checked = true;
			Priv.Get<System.Windows.Forms.TextBox>(form, "txtCommand").Text = "select 1";

			string cmd = (string)Priv.Call(form, "BuildCommandLine");
			// With the encrypted box checked, the expected line carries the password under the key
			// pwd and ends with /cry, then /hdr; provider index 0 yields Provider=SQLOLEDB.1.
			Assert.Equal("/con \"Provider=SQLOLEDB.1;Data Source=srv;Initial Catalog=db;User ID=sa;pwd=x1;\" /cmd \"select 1\" /cry /hdr", cmd);
		}
	}
}
