/*
 * Runs DbUtil.exe from this program's folder through an execLogger control and returns its exit
 * code as this process's exit code. Main opens the form, and the form's Load handler splits the
 * arguments into a log file and a forwarded command line, runs the tool, reports a nonzero result
 * in a message box and exits.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DbUtilExec
{
	public class frmMain : System.Windows.Forms.Form
	{
		private ExecLogger.execLogger execLogger;
		private System.ComponentModel.Container components;
		private string[] m_args;
		/// <summary>
		/// Stays -1 as the process exit code unless the Load handler records the logger's exit
		/// code.
		/// </summary>
		private static int m_exit = -1;

		public frmMain(string[] args)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_args=args;
		}

		///
		/// Clean up any resources being used.
		///
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		///
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		///
		private void InitializeComponent()
		{
			this.execLogger = new ExecLogger.execLogger();
			this.SuspendLayout();
			// 
			// execLogger
			// 
			this.execLogger.Application = null;
			this.execLogger.CommandLine = null;
			this.execLogger.Dock = System.Windows.Forms.DockStyle.Fill;
			this.execLogger.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.execLogger.Location = new System.Drawing.Point(0, 0);
			this.execLogger.LogFile = "";
			this.execLogger.Name = "execLogger";
			this.execLogger.Size = new System.Drawing.Size(688, 456);
			this.execLogger.TabIndex = 0;
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(688, 456);
			this.Controls.Add(this.execLogger);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SQL Script Executor";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.ResumeLayout(false);

		}
		#endregion

		///
		/// The main entry point for the application.
		///
		[STAThread]
		static int Main(string[] args)
		{
			System.Windows.Forms.Application.Run(new frmMain(args));

			// Return execution result from DbUtil.exe.
			return m_exit;
		}

		private void frmMain_Load(object sender, System.EventArgs e)
		{
			string applicationPath=Application.ExecutablePath;
			// The first argument is the log file, and every later argument goes into DbUtil.exe's
			// command line.
			string logfile=m_args[0];
			string cmdLine="";

			bool bShow=true;

			// Build command line,
			for (int i=1; i<m_args.Length; i++)
			{
				// "/now" is consumed here and never forwarded.
				if (m_args[i]=="/now")
				{
					bShow=false;
					continue;
				}
				if (cmdLine.Length>0) cmdLine+=' ';
				// Switches starting with '/' pass unquoted, and other arguments are quoted so that
				// spaces survive; for example, /x and a b become /x "a b".
				if (m_args[i].Length>0 && m_args[i][0]=='/')
				{
					cmdLine+=m_args[i];
				}
				else
				{
					cmdLine+='"'+m_args[i]+'"';
				}
			}

			if (bShow)
			{
				Show();
			}
			else
			{
				// Instead of being shown, the form is shrunk and moved off screen, so the run
				// happens out of sight.
				Height=0;
				Width=0;
				StartPosition=FormStartPosition.Manual;
				Location=new Point(-1000,-1000);
			}

			execLogger.Application=System.IO.Path.Combine(System.IO.Path.GetDirectoryName(applicationPath),"DbUtil.exe");
			execLogger.CommandLine=cmdLine;
			execLogger.LogFile=logfile;
			execLogger.Execute();

			// Stored in the static field so that Main can return it after Application.Run ends.
			m_exit=execLogger.ExitCode;

			if (execLogger.ExitCode!=0)
			{
				string message="There was one or more execution errors!\n\n"+ 
					execLogger.LastError + "\n\n(Logfile: " +execLogger.LogFile+")";
				MessageBox.Show(message,this.Text+" - Execution Result",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}

			Application.Exit();
		}
	}
}
