/*
 * A WinForms user control that runs an external program without a window and shows its output in a
 * read-only rich text box. Callers set Application and CommandLine, and optionally LogFile, and
 * then call Execute. Execute runs the program on the calling thread, logs standard output and then
 * standard error, and stores the exit code. It raises ExecutionFinished when the run completes and
 * reports progress through StatusChanged. LastError later searches the logged text, and Clear
 * empties the log and resets the status.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ExecLogger
{
	public class execLogger : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.RichTextBox richLog;

		private System.ComponentModel.Container components;

		private string m_strApplication;
		private string m_strCommandLine;
		private string m_strStatus;
		private string m_strLogFile;
		/// <summary>
		/// Holds the child's exit code, or -1 when Application was null or running the program
		/// threw.
		/// </summary>
		private int m_nExitCode;

		public execLogger()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			Clear();
			// LogFile starts empty rather than null, so the LogFile.Length check in Execute's
			// finally block does not meet a null.
			LogFile = "";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.richLog = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// richLog
			// 
			this.richLog.BackColor = System.Drawing.SystemColors.Info;
			this.richLog.DetectUrls = false;
			this.richLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richLog.Font = new System.Drawing.Font("Lucida Console", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.richLog.Location = new System.Drawing.Point(0, 0);
			this.richLog.Name = "richLog";
			this.richLog.ReadOnly = true;
			this.richLog.Size = new System.Drawing.Size(232, 216);
			this.richLog.TabIndex = 0;
			this.richLog.Text = "";
			this.richLog.WordWrap = false;
			// 
			// execLogger
			// 
			this.Controls.Add(this.richLog);
			this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "execLogger";
			this.Size = new System.Drawing.Size(232, 216);
			this.ResumeLayout(false);

		}
		#endregion

		public string Application
		{
			get
			{
				return m_strApplication; 
			}
			set
			{
				m_strApplication = value;
			}
		}

		public string CommandLine
		{
			get
			{
				return m_strCommandLine;
			}
			set
			{
				m_strCommandLine = value;
			}
		}

		public string LogFile
		{
			get
			{
				return m_strLogFile;
			}
			set
			{
				m_strLogFile = value;
			}
		}

		public string Status
		{
			get
			{
				return m_strStatus;
			}
		}

		public int ExitCode
		{
			get
			{
				return m_nExitCode;
			}
		}

		public string LastError
		{
			get
			{
				return GetLastError();
			}
		}

		public delegate void StatusChangedEventHandler( string status ); 
		public delegate void ExecutionFinishedEventHandler( int exitcode ); 

		public event StatusChangedEventHandler StatusChanged;
		public event ExecutionFinishedEventHandler ExecutionFinished;

		private void SetStatus( string status )
		{
			m_strStatus = status;
			// Subscribers are called synchronously with each new status, before the caller's next
			// step runs.
			if (StatusChanged != null)
				StatusChanged( status );
		}

		private string GetLastError()
		{
			string strReturn = "";
			string strErrorTag = "<<DbUtil Execution Error>>\n";
			// Searches backwards for the most recent error tag and returns the text after it. The
			// text runs up to the end of the line that contains the next "Script:", or to the end
			// of the log if no "Script:" follows.
			int nPos = richLog.Find( strErrorTag, RichTextBoxFinds.Reverse );
			if ( nPos > 0 )
			{
				nPos += strErrorTag.Length;
				int nNewLine = richLog.Find( "Script:", nPos, RichTextBoxFinds.NoHighlight );
				if ( nNewLine > 0 )
					nNewLine = richLog.Text.IndexOf( '\n', nNewLine );
				if ( nNewLine > 0 )
					strReturn = richLog.Text.Substring( nPos, nNewLine-nPos );
				else
					strReturn = richLog.Text.Substring( nPos );
			}
			return strReturn;
		}

		public void Execute()
		{
			// A null Application logs a message and returns before the finally block, so the
			// status stays "Error!". An empty string skips the run entirely and leaves the status
			// unchanged.
			if ( Application == null )
			{
				SetStatus("Error!");
				richLog.AppendText("execLogger: Application not set!\r\n");
				m_nExitCode = -1;
				return;
			}

			if ( Application.Length > 0 )
			{
				try
				{
					System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
					SetStatus("Executing...");
					richLog.Clear();
					richLog.Focus();

					System.Diagnostics.ProcessStartInfo oProcessInfo;
					System.Diagnostics.Process oProcess;

					oProcessInfo = new System.Diagnostics.ProcessStartInfo(Application,CommandLine); 

					oProcessInfo.CreateNoWindow = true;
					oProcessInfo.UseShellExecute = false;

					oProcessInfo.RedirectStandardOutput = true;
					oProcessInfo.RedirectStandardError = true;

					oProcess = new System.Diagnostics.Process();

					oProcess.StartInfo = oProcessInfo;
					oProcess.Start();

					string strErrors = "";
					System.IO.StreamReader oErrorStream = oProcess.StandardError;
					// Standard error is drained on a second thread while this thread reads
					// standard output. This stops either pipe from filling up and stalling the
					// child process.
					System.Threading.Thread oErrorThread = new System.Threading.Thread( new System.Threading.ThreadStart( delegate() { strErrors = oErrorStream.ReadToEnd(); } ) );
					oErrorThread.Start();

					string strOutput;
					do 
					{
						strOutput = oProcess.StandardOutput.ReadLine();
						if ( strOutput != null )
							richLog.AppendText( strOutput + '\n' );
					} while ( strOutput != null );

					// Joining first makes sure strErrors holds the whole error text. All error
					// lines are appended after all output lines, not interleaved with them.
					oErrorThread.Join();
					System.IO.StringReader oErrorReader = new System.IO.StringReader( strErrors );
					do 
					{
						strOutput = oErrorReader.ReadLine();
						if ( strOutput != null )
							richLog.AppendText( strOutput + "\r\n" );
					} while ( strOutput != null );

					// Both streams have hit end-of-file by this point, and waiting here makes
					// ExitCode available.
					oProcess.WaitForExit();

					m_nExitCode = oProcess.ExitCode;

					if ( ExecutionFinished != null )
						ExecutionFinished( oProcess.ExitCode );

					System.Windows.Forms.Cursor.Current = Cursors.Default;
				}
				catch(Exception e)
				{
					SetStatus("Error!");
					richLog.AppendText(e.Message + "\r\n");
					m_nExitCode = -1;
				}
				finally
				{
					// Runs after both success and failure. For example, exit code 0 with LogFile
					// "out.txt" gives "Ready - ExitCode=0        (Logfile: out.txt)" once the log
					// is saved as plain text.
					string strStatus = "Ready - ExitCode=" + m_nExitCode;

					if ( LogFile.Length > 0 )
					{
						SetStatus("Writing logfile (" + LogFile.ToString() + ")...");
						richLog.SaveFile( LogFile, RichTextBoxStreamType.PlainText );
						strStatus += "        (Logfile: " + LogFile.ToString() + ")";
					}

					SetStatus(strStatus);
				}
			}
		}

		public void Clear()
		{
			richLog.Clear();
			SetStatus("Ready");
		}
	}
}
