/*
 * Runs SQL against SQL Server, Oracle or Sybase by launching DbUtil.exe beside the executable
 * through the execLogger control. The form's fields and check boxes feed the command line, and the
 * editor text (or its selection) is saved as SQLExecutor.sql in the same folder. Execute is the
 * single path used by both the toolbar and F5: it writes the script file, sets the logger's
 * Application, CommandLine and LogFile, runs it, then reports from the logger's ExitCode and
 * LastError. The combo's SelectedIndex and the radio buttons are the shared state that decides
 * which connection string and mode are built.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using ExecLogger;

namespace SQLExecutor
{
	/// <summary>
	/// The member order must match the cboProvider items, because BuildCommandLine compares
	/// SelectedIndex with these values cast to int: MSSQL is 0, ORACLE is 1, Sybase is 2.
	/// </summary>
	enum DatabaseType { MSSQL, ORACLE, Sybase };

	public class frmMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.GroupBox groupInfo;
		private System.Windows.Forms.Label lblProvider;
		private System.Windows.Forms.Label lblServer;
		private System.Windows.Forms.Label lblDatabase;
		private System.Windows.Forms.GroupBox groupOptions;
		private System.Windows.Forms.TextBox txtServer;

		private System.Windows.Forms.TextBox txtDatabase;
		private System.Windows.Forms.ComboBox cboProvider;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ImageList imgList;
		private System.Windows.Forms.ToolBarButton tbExecute;
		private System.Windows.Forms.ToolBarButton sep1;
		private System.Windows.Forms.ToolBarButton tbExit;
		private System.Windows.Forms.ToolBarButton tcClear;
		private System.Windows.Forms.Label lblUsername;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtUsername;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.CheckBox chkVerbose;
		private System.Windows.Forms.CheckBox chkException;
		private System.Windows.Forms.Label lblEnc;
		private System.Windows.Forms.Label lblExp;
		private System.Windows.Forms.Label lblTrn;
		private System.Windows.Forms.Label lblVer;
		private System.Windows.Forms.CheckBox chkTransaction;
		private System.Windows.Forms.CheckBox chkEncrypted;
		private System.Windows.Forms.Button btnOpen;
		private System.Windows.Forms.TextBox txtScript;
		private System.Windows.Forms.TabControl tabCtl;
		private System.Windows.Forms.TabPage pgOutput;
		private System.Windows.Forms.TabPage pgScript;
		private ExecLogger.execLogger execLogger;
		private System.Windows.Forms.RichTextBox richScript;
		private System.Windows.Forms.TextBox txtCommand;
		private System.Windows.Forms.RadioButton radioScript;
		private System.Windows.Forms.RadioButton radioCommand;
		private System.ComponentModel.IContainer components;

		// Constructor.
		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The subscription comes after InitializeComponent because execLogger is only created
			// there; status text from the logger is shown in the status bar.
			execLogger.StatusChanged += new ExecLogger.execLogger.StatusChangedEventHandler(execLogger_StatusChanged);
		}

		// Clean up any resources being used.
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

		#region Windows Forms designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.imgList = new System.Windows.Forms.ImageList(this.components);
			this.groupInfo = new System.Windows.Forms.GroupBox();
			this.radioCommand = new System.Windows.Forms.RadioButton();
			this.radioScript = new System.Windows.Forms.RadioButton();
			this.txtCommand = new System.Windows.Forms.TextBox();
			this.txtScript = new System.Windows.Forms.TextBox();
			this.btnOpen = new System.Windows.Forms.Button();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.txtUsername = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblUsername = new System.Windows.Forms.Label();
			this.txtDatabase = new System.Windows.Forms.TextBox();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.cboProvider = new System.Windows.Forms.ComboBox();
			this.lblDatabase = new System.Windows.Forms.Label();
			this.lblServer = new System.Windows.Forms.Label();
			this.lblProvider = new System.Windows.Forms.Label();
			this.groupOptions = new System.Windows.Forms.GroupBox();
			this.lblVer = new System.Windows.Forms.Label();
			this.lblTrn = new System.Windows.Forms.Label();
			this.lblExp = new System.Windows.Forms.Label();
			this.lblEnc = new System.Windows.Forms.Label();
			this.chkEncrypted = new System.Windows.Forms.CheckBox();
			this.chkTransaction = new System.Windows.Forms.CheckBox();
			this.chkException = new System.Windows.Forms.CheckBox();
			this.chkVerbose = new System.Windows.Forms.CheckBox();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.tbExecute = new System.Windows.Forms.ToolBarButton();
			this.tcClear = new System.Windows.Forms.ToolBarButton();
			this.sep1 = new System.Windows.Forms.ToolBarButton();
			this.tbExit = new System.Windows.Forms.ToolBarButton();
			this.tabCtl = new System.Windows.Forms.TabControl();
			this.pgOutput = new System.Windows.Forms.TabPage();
			this.execLogger = new ExecLogger.execLogger();
			this.pgScript = new System.Windows.Forms.TabPage();
			this.richScript = new System.Windows.Forms.RichTextBox();
			this.groupInfo.SuspendLayout();
			this.groupOptions.SuspendLayout();
			this.tabCtl.SuspendLayout();
			this.pgOutput.SuspendLayout();
			this.pgScript.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 551);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(792, 22);
			this.statusBar.TabIndex = 0;
			this.statusBar.Text = "Ready";
			// 
			// imgList
			// 
			this.imgList.ImageSize = new System.Drawing.Size(22, 22);
			this.imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList.ImageStream")));
			this.imgList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// groupInfo
			// 
			this.groupInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupInfo.Controls.Add(this.radioCommand);
			this.groupInfo.Controls.Add(this.radioScript);
			this.groupInfo.Controls.Add(this.txtCommand);
			this.groupInfo.Controls.Add(this.txtScript);
			this.groupInfo.Controls.Add(this.btnOpen);
			this.groupInfo.Controls.Add(this.txtPassword);
			this.groupInfo.Controls.Add(this.txtUsername);
			this.groupInfo.Controls.Add(this.lblPassword);
			this.groupInfo.Controls.Add(this.lblUsername);
			this.groupInfo.Controls.Add(this.txtDatabase);
			this.groupInfo.Controls.Add(this.txtServer);
			this.groupInfo.Controls.Add(this.cboProvider);
			this.groupInfo.Controls.Add(this.lblDatabase);
			this.groupInfo.Controls.Add(this.lblServer);
			this.groupInfo.Controls.Add(this.lblProvider);
			this.groupInfo.Location = new System.Drawing.Point(0, 32);
			this.groupInfo.Name = "groupInfo";
			this.groupInfo.Size = new System.Drawing.Size(792, 152);
			this.groupInfo.TabIndex = 1;
			this.groupInfo.TabStop = false;
			this.groupInfo.Text = "Database and Script Information";
			// 
			// radioCommand
			// 
			this.radioCommand.Location = new System.Drawing.Point(8, 122);
			this.radioCommand.Name = "radioCommand";
			this.radioCommand.Size = new System.Drawing.Size(136, 16);
			this.radioCommand.TabIndex = 9;
			this.radioCommand.Text = "SQL Command:";
			// 
			// radioScript
			// 
			this.radioScript.Location = new System.Drawing.Point(8, 98);
			this.radioScript.Name = "radioScript";
			this.radioScript.Size = new System.Drawing.Size(136, 16);
			this.radioScript.TabIndex = 6;
			this.radioScript.Text = "SQL Script:";
			this.radioScript.CheckedChanged += new System.EventHandler(this.radioScript_CheckedChanged);
			// 
			// txtCommand
			// 
			this.txtCommand.Location = new System.Drawing.Point(144, 120);
			this.txtCommand.Name = "txtCommand";
			this.txtCommand.Size = new System.Drawing.Size(536, 21);
			this.txtCommand.TabIndex = 10;
			this.txtCommand.Text = "";
			// 
			// txtScript
			// 
			this.txtScript.Location = new System.Drawing.Point(144, 96);
			this.txtScript.Name = "txtScript";
			this.txtScript.Size = new System.Drawing.Size(536, 21);
			this.txtScript.TabIndex = 7;
			this.txtScript.Text = "";
			// 
			// btnOpen
			// 
			this.btnOpen.Location = new System.Drawing.Point(683, 95);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.Size = new System.Drawing.Size(32, 23);
			this.btnOpen.TabIndex = 8;
			this.btnOpen.Text = "...";
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(472, 72);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(208, 21);
			this.txtPassword.TabIndex = 5;
			this.txtPassword.Text = "";
			// 
			// txtUsername
			// 
			this.txtUsername.Location = new System.Drawing.Point(472, 48);
			this.txtUsername.Name = "txtUsername";
			this.txtUsername.Size = new System.Drawing.Size(208, 21);
			this.txtUsername.TabIndex = 4;
			this.txtUsername.Text = "";
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(376, 74);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(88, 16);
			this.lblPassword.TabIndex = 7;
			this.lblPassword.Text = "Password:";
			// 
			// lblUsername
			// 
			this.lblUsername.Location = new System.Drawing.Point(376, 50);
			this.lblUsername.Name = "lblUsername";
			this.lblUsername.Size = new System.Drawing.Size(88, 16);
			this.lblUsername.TabIndex = 6;
			this.lblUsername.Text = "Username:";
			// 
			// txtDatabase
			// 
			this.txtDatabase.Location = new System.Drawing.Point(144, 72);
			this.txtDatabase.Name = "txtDatabase";
			this.txtDatabase.Size = new System.Drawing.Size(208, 21);
			this.txtDatabase.TabIndex = 3;
			this.txtDatabase.Text = "";
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(144, 48);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(208, 21);
			this.txtServer.TabIndex = 2;
			this.txtServer.Text = "";
			// 
			// cboProvider
			// 
			this.cboProvider.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboProvider.Items.AddRange(new object[] {
															 "Microsoft SQL Server",
															 "Oracle",
															 "Sybase (ASE)"});
			this.cboProvider.Location = new System.Drawing.Point(144, 24);
			this.cboProvider.Name = "cboProvider";
			this.cboProvider.Size = new System.Drawing.Size(208, 21);
			this.cboProvider.TabIndex = 1;
			this.cboProvider.SelectedIndexChanged += new System.EventHandler(this.cboProvider_SelectedIndexChanged);
			// 
			// lblDatabase
			// 
			this.lblDatabase.Location = new System.Drawing.Point(8, 74);
			this.lblDatabase.Name = "lblDatabase";
			this.lblDatabase.Size = new System.Drawing.Size(88, 16);
			this.lblDatabase.TabIndex = 2;
			this.lblDatabase.Text = "Database:";
			// 
			// lblServer
			// 
			this.lblServer.Location = new System.Drawing.Point(8, 50);
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new System.Drawing.Size(144, 16);
			this.lblServer.TabIndex = 1;
			this.lblServer.Text = "SQL Server/Oracle Service:";
			// 
			// lblProvider
			// 
			this.lblProvider.Location = new System.Drawing.Point(8, 26);
			this.lblProvider.Name = "lblProvider";
			this.lblProvider.Size = new System.Drawing.Size(88, 16);
			this.lblProvider.TabIndex = 0;
			this.lblProvider.Text = "Database Type:";
			// 
			// groupOptions
			// 
			this.groupOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupOptions.Controls.Add(this.lblVer);
			this.groupOptions.Controls.Add(this.lblTrn);
			this.groupOptions.Controls.Add(this.lblExp);
			this.groupOptions.Controls.Add(this.lblEnc);
			this.groupOptions.Controls.Add(this.chkEncrypted);
			this.groupOptions.Controls.Add(this.chkTransaction);
			this.groupOptions.Controls.Add(this.chkException);
			this.groupOptions.Controls.Add(this.chkVerbose);
			this.groupOptions.Location = new System.Drawing.Point(0, 184);
			this.groupOptions.Name = "groupOptions";
			this.groupOptions.Size = new System.Drawing.Size(792, 120);
			this.groupOptions.TabIndex = 3;
			this.groupOptions.TabStop = false;
			this.groupOptions.Text = "Execution Options";
			// 
			// lblVer
			// 
			this.lblVer.Location = new System.Drawing.Point(160, 92);
			this.lblVer.Name = "lblVer";
			this.lblVer.Size = new System.Drawing.Size(480, 16);
			this.lblVer.TabIndex = 7;
			this.lblVer.Text = "(Check this if you want to run in verbode mode.)";
			// 
			// lblTrn
			// 
			this.lblTrn.Location = new System.Drawing.Point(160, 68);
			this.lblTrn.Name = "lblTrn";
			this.lblTrn.Size = new System.Drawing.Size(480, 16);
			this.lblTrn.TabIndex = 6;
			this.lblTrn.Text = "(Check this if you want to run in a transaction.)";
			// 
			// lblExp
			// 
			this.lblExp.Location = new System.Drawing.Point(160, 44);
			this.lblExp.Name = "lblExp";
			this.lblExp.Size = new System.Drawing.Size(480, 16);
			this.lblExp.TabIndex = 5;
			this.lblExp.Text = "(Check this if you want the script to continue even if errors occure.)";
			// 
			// lblEnc
			// 
			this.lblEnc.Location = new System.Drawing.Point(160, 20);
			this.lblEnc.Name = "lblEnc";
			this.lblEnc.Size = new System.Drawing.Size(480, 16);
			this.lblEnc.TabIndex = 4;
			this.lblEnc.Text = "(Check this if you entered an encrypted password.)";
			// 
			// chkEncrypted
			// 
			this.chkEncrypted.Location = new System.Drawing.Point(8, 16);
			this.chkEncrypted.Name = "chkEncrypted";
			this.chkEncrypted.Size = new System.Drawing.Size(144, 24);
			this.chkEncrypted.TabIndex = 11;
			this.chkEncrypted.Text = "Password is Encrypted";
			// 
			// chkTransaction
			// 
			this.chkTransaction.Location = new System.Drawing.Point(8, 64);
			this.chkTransaction.Name = "chkTransaction";
			this.chkTransaction.Size = new System.Drawing.Size(144, 24);
			this.chkTransaction.TabIndex = 13;
			this.chkTransaction.Text = "Run in Transaction";
			// 
			// chkException
			// 
			this.chkException.Location = new System.Drawing.Point(8, 40);
			this.chkException.Name = "chkException";
			this.chkException.Size = new System.Drawing.Size(144, 24);
			this.chkException.TabIndex = 12;
			this.chkException.Text = "Continue on Error";
			// 
			// chkVerbose
			// 
			this.chkVerbose.Location = new System.Drawing.Point(8, 88);
			this.chkVerbose.Name = "chkVerbose";
			this.chkVerbose.Size = new System.Drawing.Size(144, 24);
			this.chkVerbose.TabIndex = 14;
			this.chkVerbose.Text = "Run in Verbose Mode";
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.tbExecute,
																					   this.tcClear,
																					   this.sep1,
																					   this.tbExit});
			this.toolBar.ButtonSize = new System.Drawing.Size(72, 28);
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imgList;
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(792, 34);
			this.toolBar.TabIndex = 6;
			this.toolBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// tbExecute
			// 
			this.tbExecute.ImageIndex = 0;
			this.tbExecute.Text = "Execute";
			this.tbExecute.ToolTipText = "Execute SQL Script";
			// 
			// tcClear
			// 
			this.tcClear.ImageIndex = 1;
			this.tcClear.Text = "Clear";
			this.tcClear.ToolTipText = "Clear Execution Output";
			// 
			// sep1
			// 
			this.sep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbExit
			// 
			this.tbExit.ImageIndex = 2;
			this.tbExit.Text = "Exit";
			this.tbExit.ToolTipText = "Exit SQL Executor";
			// 
			// tabCtl
			// 
			this.tabCtl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			this.tabCtl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tabCtl.Controls.Add(this.pgOutput);
			this.tabCtl.Controls.Add(this.pgScript);
			this.tabCtl.Location = new System.Drawing.Point(0, 312);
			this.tabCtl.Name = "tabCtl";
			this.tabCtl.SelectedIndex = 0;
			this.tabCtl.Size = new System.Drawing.Size(792, 240);
			this.tabCtl.TabIndex = 7;
			// 
			// pgOutput
			// 
			this.pgOutput.Controls.Add(this.execLogger);
			this.pgOutput.Location = new System.Drawing.Point(4, 4);
			this.pgOutput.Name = "pgOutput";
			this.pgOutput.Size = new System.Drawing.Size(784, 214);
			this.pgOutput.TabIndex = 0;
			this.pgOutput.Text = "Execution Output";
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
			this.execLogger.Size = new System.Drawing.Size(784, 214);
			this.execLogger.TabIndex = 15;
			// 
			// pgScript
			// 
			this.pgScript.Controls.Add(this.richScript);
			this.pgScript.Location = new System.Drawing.Point(4, 4);
			this.pgScript.Name = "pgScript";
			this.pgScript.Size = new System.Drawing.Size(784, 214);
			this.pgScript.TabIndex = 1;
			this.pgScript.Text = "SQL Script";
			// 
			// richScript
			// 
			this.richScript.BackColor = System.Drawing.SystemColors.Info;
			this.richScript.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richScript.Font = new System.Drawing.Font("Lucida Console", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.richScript.Location = new System.Drawing.Point(0, 0);
			this.richScript.Name = "richScript";
			this.richScript.Size = new System.Drawing.Size(784, 214);
			this.richScript.TabIndex = 0;
			this.richScript.Text = "";
			this.richScript.KeyDown += new System.Windows.Forms.KeyEventHandler(this.richScript_KeyDown);
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(792, 573);
			this.Controls.Add(this.tabCtl);
			this.Controls.Add(this.toolBar);
			this.Controls.Add(this.groupOptions);
			this.Controls.Add(this.groupInfo);
			this.Controls.Add(this.statusBar);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(736, 524);
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SQL Executor";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.groupInfo.ResumeLayout(false);
			this.groupOptions.ResumeLayout(false);
			this.tabCtl.ResumeLayout(false);
			this.pgOutput.ResumeLayout(false);
			this.pgScript.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		// The main entry point for the application.
		[STAThread]
		static void Main() 
		{
			Application.Run(new frmMain());
		}

		private void frmMain_Load(object sender, System.EventArgs e)
		{
			// Setting the index raises cboProvider_SelectedIndexChanged, so txtDatabase starts out
			// enabled for SQL Server.
			cboProvider.SelectedIndex = 0;
			txtUsername.Text = "sa";
			txtPassword.Text = "";
			chkException.Checked = true;

			// This raises radioScript_CheckedChanged, which enables the script controls and
			// disables txtCommand. Both radio buttons sit in groupInfo, so checking this one
			// leaves radioCommand unchecked.
			radioScript.Checked = true;
		}
		/// <summary>
		/// Returns the executable's folder with a trailing separator, e.g.
		/// "C:\Tools\SQLExecutor.exe" gives "C:\Tools\".
		/// </summary>
		private string BuildAppPath()
		{
			string appPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);

			appPath += System.IO.Path.DirectorySeparatorChar;

			return appPath;
		}

		// Database Provider properties.
		protected bool IsSQLServer	{ get { return (0 == cboProvider.SelectedIndex); } }
		protected bool IsOracle		{ get { return (1 == cboProvider.SelectedIndex); } }
		protected bool IsSybase		{ get { return (2 == cboProvider.SelectedIndex); } }

		private string BuildCommandLine()
		{
			// Example: SQL Server, server db1, database Sales, user sa, empty password, script
			// mode and Continue on Error give /con "Provider=SQLOLEDB.1;Data Source=db1;Initial
			// Catalog=Sales;User ID=sa;pwd=;" /run "<app folder>SQLExecutor.sql" /exp /hdr.
			string commandLine = "/con \"";

			switch (cboProvider.SelectedIndex)
			{
				case (int)DatabaseType.MSSQL:
					commandLine += "Provider=SQLOLEDB.1;";
					commandLine += "Data Source=" + txtServer.Text + ";";
					commandLine += "Initial Catalog=" + txtDatabase.Text + ";";
					break;
				// Oracle gets no Initial Catalog, which is why txtDatabase is disabled when Oracle
				// is chosen.
				case (int)DatabaseType.ORACLE:
					commandLine += "Provider=OraOLEDB.Oracle.1;";
					commandLine += "Data Source=" + txtServer.Text + ";";
					break;
				case (int)DatabaseType.Sybase:
					commandLine += "Provider=Sybase.ASEOLEDBProvider;";
					commandLine += "Server Name=" + txtServer.Text + ";";
					commandLine += "Initial Catalog=" + txtDatabase.Text + ";";
					break;
				// With no provider selected (index -1), no provider part is written, but the user
				// and password are still appended.
				default:
					break;
			}

			commandLine += "User ID=" + txtUsername.Text + ";";
			commandLine += "pwd=" + txtPassword.Text + ";";

			commandLine += "\"";

			// In script mode the path passed is always the generated SQLExecutor.sql, not the file
			// named in txtScript. The editor text is copied to that file first.
			if (radioScript.Checked)
				commandLine += " /run \"" + BuildAppPath() + "SQLExecutor.sql\"";
			if (radioCommand.Checked)
				commandLine += " /cmd \"" + txtCommand.Text + "\"";
			if (chkEncrypted.Checked)
				commandLine += " /cry";
			if (chkException.Checked)
				commandLine += " /exp";
			if (chkTransaction.Checked)
				commandLine += " /trn";
			if (chkVerbose.Checked)
				commandLine += " /ver";

			// The /hdr switch is added on every run.
			commandLine += " /hdr";

			return commandLine;
		}

		private void ShowExecutionResult()
		{
			string msg;

			// A non-zero exit code counts as failure; the message adds the logger's last error and
			// the log file path.
			if (execLogger.ExitCode != 0)
			{
				msg = "There was one or more execution errors!\n\n" 
					+ "Last Error:\n" 
					+ execLogger.LastError
					+ "\n\n(Logfile: " + execLogger.LogFile + ")";
				MessageBox.Show
				(
					msg,
					this.Text + " - Execution Result",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error
				);
			}
			else
			{
				msg = "Execution finished successfully!"
					+ "\n\n(Logfile: " + execLogger.LogFile + ")";
				MessageBox.Show
				(
					msg,
					this.Text + " - Execution Result",
					MessageBoxButtons.OK,
					MessageBoxIcon.Information
				);
			}
		}

		private void MakeScriptFile()
		{
			string sql;
			// A selection takes priority, so only the highlighted statements are run.
			if (0 < richScript.SelectedText.Length)
				sql = richScript.SelectedText;
			else
				sql = richScript.Text;

			// The file is overwritten on each run (append is false). It is written in the system
			// default ANSI encoding, the same encoding btnOpen_Click uses to read scripts.
			StreamWriter writer = new StreamWriter(BuildAppPath() + "SQLExecutor.sql", false, Encoding.Default);
			writer.Write(sql);
			writer.Close();
		}

		private void Execute()
		{
			// Activate output page.
			tabCtl.SelectedTab = tabCtl.TabPages[0];
			tabCtl.Show();

			// Create SQL script from editor.
			MakeScriptFile();

			// Set execution logger parameters.
			execLogger.Application = BuildAppPath() + "DbUtil.exe";
			// The script file is written even in command mode, but then only /cmd is passed.
			execLogger.CommandLine = BuildCommandLine();
			execLogger.LogFile = BuildAppPath() + "SQLExecutor.log";
			execLogger.Execute();

			// Show execution result depending on exit code.
			ShowExecutionResult();
		}

		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Buttons are matched by their Text, so renaming a toolbar button stops its action
			// here.
			switch (e.Button.Text)
			{
				case "Execute":
					Execute();
					break;
				case "Clear":
					// Clear resets the output, editor and script name but leaves txtCommand
					// unchanged.
					execLogger.Clear();
					richScript.Clear();
					txtScript.Text = "";
					break;
				case "Exit":
					Application.Exit();
					break;
				default:
					break;
			}
		}

		private void execLogger_StatusChanged(string status)
		{
			statusBar.Text = status;
		}

		private void cboProvider_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Oracle connections use only the service name, so the database field has no effect
			// there.
			txtDatabase.Enabled = !IsOracle;
		}

		private void btnOpen_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openDlg = new OpenFileDialog();
 
			openDlg.Filter = "SQL scripts (*.sql)|*.sql|All files (*.*)|*.*" ;
			openDlg.FilterIndex = 1 ;
			openDlg.RestoreDirectory = true ;

			if(openDlg.ShowDialog() == DialogResult.OK)
			{
				// Clear log file and remove old script from editor.
				execLogger.Clear();

				// Store script file name.
				txtScript.Text = openDlg.FileName;

				// Load SQL script to editor.
				Stream stream;
				if ((stream = openDlg.OpenFile()) != null)
				{
					// The whole file is read into memory at once, and the byte count is cast to
					// int for Read.
					byte[] bytes = new byte[stream.Length];
					stream.Read(bytes, 0, (int)stream.Length);
					stream.Close();
					
					// Decoding with Encoding.Default matches the encoding MakeScriptFile uses when
					// it writes the script back.
					richScript.Text = Encoding.Default.GetString(bytes, 0, bytes.Length);
				}

				// Activate script page.
				tabCtl.SelectedTab = tabCtl.TabPages[1];
				tabCtl.Show();
			}		
		}

		/// <summary>
		/// Only radioScript is wired to this handler. Checking radioCommand unchecks radioScript,
		/// which also raises this event, so both modes are handled here.
		/// </summary>
		private void radioScript_CheckedChanged(object sender, System.EventArgs e)
		{
			txtScript.Enabled = radioScript.Checked;
			btnOpen.Enabled = radioScript.Checked;
			richScript.Enabled = radioScript.Checked;

			txtCommand.Enabled = !radioScript.Checked;
		}

		private void richScript_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// F5 in the editor takes the same Execute path as the toolbar button; the editor is
			// disabled in command mode.
			if (Keys.F5 == (Keys)e.KeyCode)
				Execute();
		}
	}
}
