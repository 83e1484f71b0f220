/*
 * Checks that a fixed set of registry keys exist, and for three entries that a subkey can be
 * created under HKEY_CLASSES_ROOT, and shows the results in a checkbox tree. frmMain_Load builds
 * the tree and stores in each leaf's Tag a string of the form hive|subkey, with a third
 * |CHECK_ACCESS part for write tests. The Check button first resets every node to image 1.
 * CheckNode then walks the tree top-down, asks IsValidRegKey about each checked tagged node, and
 * marks it 0 (passed) or 2 (failed); SetParentStatus pushes a failure up to the root. The root's
 * final image picks the summary message, and ticking a node cascades its check state to all
 * descendants.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security;
using System.Resources;
using Microsoft.Win32;

namespace RegCheck
{
	/// <summary>
	/// The form, its entry point and every check live in this one class; apart from the static
	/// fWorking flag, all state is kept in the tree nodes' Checked, Tag, ImageIndex and colours.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.TreeView treeView;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolBarButton btnGo;
		private System.Windows.Forms.ToolBarButton btnReset;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Static, so shared by every instance; it is true only while treeView_AfterCheck is
		/// cascading a check state, which makes the AfterCheck events raised by that cascade return
		/// at once.
		/// </summary>
		private static bool fWorking = false;

		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only on explicit disposal are the designer-owned components released; the image list
			// is among them because it was created with this.components.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.btnGo = new System.Windows.Forms.ToolBarButton();
			this.btnReset = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.treeView = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 418);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(664, 22);
			this.statusBar.TabIndex = 0;
			this.statusBar.Text = "Ready";
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.btnGo,
																					   this.btnReset});
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageList;
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(664, 42);
			this.toolBar.TabIndex = 1;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// btnGo
			// 
			this.btnGo.ImageIndex = 6;
			this.btnGo.Text = "Check";
			this.btnGo.ToolTipText = "Run Registry Check";
			// 
			// btnReset
			// 
			this.btnReset.ImageIndex = 9;
			this.btnReset.Text = "Reset";
			this.btnReset.ToolTipText = "Reset Status";
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// treeView
			// 
			this.treeView.CheckBoxes = true;
			this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView.ImageIndex = 1;
			this.treeView.ImageList = this.imageList;
			this.treeView.Location = new System.Drawing.Point(0, 42);
			this.treeView.Name = "treeView";
			this.treeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
																				 new System.Windows.Forms.TreeNode("garlaVik XL Reporter")});
			this.treeView.SelectedImageIndex = 1;
			this.treeView.Size = new System.Drawing.Size(664, 376);
			this.treeView.TabIndex = 2;
			this.treeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterCheck);
			this.treeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView_BeforeSelect);
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(664, 440);
			this.Controls.Add(this.treeView);
			this.Controls.Add(this.toolBar);
			this.Controls.Add(this.statusBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "garlaVik Registry Checker (Beta 0.30)";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop until the form closes; Windows Forms controls need the
			// single-threaded apartment set by the attribute on Main.
			Application.Run(new frmMain());
		}

		/// <summary>
		/// Builds the fixed tree of checks under the designer's root node; any exception is shown
		/// in a message box instead of stopping start-up.
		/// </summary>
		private void frmMain_Load(object sender, System.EventArgs e)
		{
			try
			{
				//Suppress treeView refresh (paint) until we are ready (user can't see the manipulation of nodes)
				treeView.Visible = false;

				// The root node comes from InitializeComponent, and every node added here hangs
				// below it.
				TreeNode treeNodeRoot = treeView.Nodes[0];
				TreeNode treeNodeApplication;
				TreeNode treeNodeCaller1;
				TreeNode treeNodeCaller2;
				TreeNode treeNode;

				//Application
				treeNodeApplication = treeNodeRoot.Nodes.Add("Application");

				//garlaVik COM Objects
				//HKEY_CLASSES_ROOT\TypeLib\{XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}
				//HKEY_LOCAL_MACHINE\SOFTWARE\Classes\TypeLib\{XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}
				treeNodeCaller1 = treeNodeApplication.Nodes.Add("HKEY_CLASSES_ROOT");
				// Leaf Tag format is hive name, a pipe, then the subkey path; with only two parts,
				// IsValidRegKey opens the key and reads the values of its subkeys rather than
				// testing write access.
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik DAL Object Library 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{1DB6D5F4-672D-4E67-90DB-53738CEF2B44}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Report Organizer 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{2201C5A4-FEC3-4B85-A4D7-B8F5ABEEEF94}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Blowfish Library 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{30338182-F223-4198-A8B4-9C5999CE41BD}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Report Composer Control 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{3AFD1E9A-FC8D-4660-A04B-4CB306BE9698}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Tools Object Library 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{492D4815-3CF7-4590-A84C-A88CFB48FC6A}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik License Information 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{56AA30F6-389F-45BA-98BB-91EFDDB4969F}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Report Server Executor Proxy 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{5E7A8E24-7317-419B-B6B9-21DDEFF62159}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik AppServices Object Library 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{60196408-64BC-4179-9DE0-F51943D360E2}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik IXLLIB Library");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{72917B0F-357F-427F-B6AF-0D42B3AAF4BB}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik COM Service Provider 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{7573166A-8C83-4555-B944-132A53FA2896}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Access Manager Control 1.0");
                treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{84DC5D66-9208-40A8-993B-C18F5E536648}";
                treeNode = treeNodeCaller1.Nodes.Add("garlaVik XL Reporter Add-In 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{85F12D3A-698F-4011-B968-2B226639B1B8}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Financial Decision Suite Object Library 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{99FEBE66-6B12-4B88-834C-F6A8D9C69344}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik XLStarter Object Library 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{B147E7CF-576F-4F7F-949B-FCE39C0824F4}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik SelectionBar Control 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{B26A8892-C1E4-4D10-B48B-CE28749C03AB}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Types Object Library 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{BFA5A05F-5629-4EF1-9E6A-802F0EEBBE36}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Metadata Object Library 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{D4E95B0F-59FD-4281-A3FB-918494AD377F}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Tree Proxy 1.0");
				treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib\\{DB667BDA-CCC6-4D9A-889F-734FC326D46E}";

				// The same type libraries are checked a second time through the machine-wide
				// Classes path, so each library appears under both hives.
				treeNodeCaller1 = treeNodeApplication.Nodes.Add("HKEY_LOCAL_MACHINE");
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik DAL Object Library 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{1DB6D5F4-672D-4E67-90DB-53738CEF2B44}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Report Organizer 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{2201C5A4-FEC3-4B85-A4D7-B8F5ABEEEF94}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Blowfish Library 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{30338182-F223-4198-A8B4-9C5999CE41BD}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Report Composer Control 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{3AFD1E9A-FC8D-4660-A04B-4CB306BE9698}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Tools Object Library 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{492D4815-3CF7-4590-A84C-A88CFB48FC6A}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik License Information 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{56AA30F6-389F-45BA-98BB-91EFDDB4969F}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Report Server Executor Proxy 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{5E7A8E24-7317-419B-B6B9-21DDEFF62159}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik AppServices Object Library 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{60196408-64BC-4179-9DE0-F51943D360E2}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik IXLLIB Library");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{72917B0F-357F-427F-B6AF-0D42B3AAF4BB}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik COM Service Provider 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{7573166A-8C83-4555-B944-132A53FA2896}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Access Manager Control 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{84DC5D66-9208-40A8-993B-C18F5E536648}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik XL Reporter Add-In 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{85F12D3A-698F-4011-B968-2B226639B1B8}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Financial Decision Suite Object Library 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{99FEBE66-6B12-4B88-834C-F6A8D9C69344}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik XLStarter Object Library 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{B147E7CF-576F-4F7F-949B-FCE39C0824F4}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik SelectionBar Control 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{B26A8892-C1E4-4D10-B48B-CE28749C03AB}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Types Object Library 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{BFA5A05F-5629-4EF1-9E6A-802F0EEBBE36}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Metadata Object Library 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{D4E95B0F-59FD-4281-A3FB-918494AD377F}";
				treeNode = treeNodeCaller1.Nodes.Add("garlaVik Tree Proxy 1.0");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\TypeLib\\{DB667BDA-CCC6-4D9A-889F-734FC326D46E}";
			
				//Excel COM Add-In
				//HKEY_CLASSES_ROOT\IXXLReporter.XXXXXXXXXXXXX
				//HKEY_LOCAL_MACHINE\SOFTWARE\Classes\IXXLReporter.XXXXXXXXXXXXX
				//HKEY_CURRENT_USER\Software\Microsoft\Office\Excel\Addins\IXXLReporter.AddIn
				treeNodeCaller1 = treeNodeRoot.Nodes.Add("Excel COM Add-In");
				// Grouping nodes get no Tag, so CheckNode marks them 0 when checked, and only a
				// failing descendant turns them to 2.
				treeNodeCaller2 = treeNodeCaller1.Nodes.Add("HKEY_CLASSES_ROOT");
                treeNode = treeNodeCaller2.Nodes.Add("Write Access to HKEY_CLASSES_ROOT\\CLSID");
                // A third part switches IsValidRegKey to creating and deleting a temporary subkey
                // under this path: "HKEY_CLASSES_ROOT|CLSID|CHECK_ACCESS" splits into three parts,
                // so the write test runs.
                treeNode.Tag = "HKEY_CLASSES_ROOT|CLSID|CHECK_ACCESS";
                treeNode = treeNodeCaller2.Nodes.Add("Write Access to HKEY_CLASSES_ROOT\\Interface");
                treeNode.Tag = "HKEY_CLASSES_ROOT|Interface|CHECK_ACCESS";
                treeNode = treeNodeCaller2.Nodes.Add("Write Access to HKEY_CLASSES_ROOT\\TypeLib");
                treeNode.Tag = "HKEY_CLASSES_ROOT|TypeLib|CHECK_ACCESS";
                treeNode = treeNodeCaller2.Nodes.Add("IXXLReporter.AddIn");
                treeNode.Tag = "HKEY_CLASSES_ROOT|IXXLReporter.AddIn";
                treeNode = treeNodeCaller2.Nodes.Add("IXXLReporter.Application");
				treeNode.Tag = "HKEY_CLASSES_ROOT|IXXLReporter.Application";
				treeNode = treeNodeCaller2.Nodes.Add("IXXLReporter.DefinitionItem");
				treeNode.Tag = "HKEY_CLASSES_ROOT|IXXLReporter.DefinitionItem";
				treeNode = treeNodeCaller2.Nodes.Add("IXXLReporter.DefinitionManager");
				treeNode.Tag = "HKEY_CLASSES_ROOT|IXXLReporter.DefinitionManager";
				treeNode = treeNodeCaller2.Nodes.Add("IXXLStarter.Starter");
				treeNode.Tag = "HKEY_CLASSES_ROOT|IXXLStarter.Starter";

				treeNodeCaller2 = treeNodeCaller1.Nodes.Add("HKEY_LOCAL_MACHINE");
				treeNode = treeNodeCaller2.Nodes.Add("IXXLReporter.AddIn");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\IXXLReporter.AddIn";
                treeNode = treeNodeCaller2.Nodes.Add("IXXLReporter.Application");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\IXXLReporter.Application";
				treeNode = treeNodeCaller2.Nodes.Add("IXXLReporter.DefinitionItem");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\IXXLReporter.DefinitionItem";
				treeNode = treeNodeCaller2.Nodes.Add("IXXLReporter.DefinitionManager");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\IXXLReporter.DefinitionManager";
				treeNode = treeNodeCaller2.Nodes.Add("IXXLStarter.Starter");
				treeNode.Tag = "HKEY_LOCAL_MACHINE|SOFTWARE\\Classes\\IXXLStarter.Starter";
				
				treeNodeCaller2 = treeNodeCaller1.Nodes.Add("HKEY_CURRENT_USER");
				treeNode = treeNodeCaller2.Nodes.Add("IXXLReporter.AddIn");
				// This is the only check against the current user's hive.
				treeNode.Tag = "HKEY_CURRENT_USER|Software\\Microsoft\\Office\\Excel\\Addins\\IXXLReporter.AddIn";

				// Done only after all nodes exist, because this raises AfterCheck, which cascades
				// Checked = true to every node so the whole tree starts ticked.
				treeView.Nodes[0].Checked = true;
				treeView.SelectedNode = treeView.Nodes[0];
				treeView.ExpandAll();
				treeView.SelectedNode.EnsureVisible();

				//Resume treeView refresh (paint) now that we are finished mangling the tree nodes
				treeView.Visible = true;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Walks from the node's parent up to the root, giving every ancestor the given image and
		/// the failure colours, whether or not that ancestor is checked; at the root, Parent is
		/// null and the recursion stops.
		/// </summary>
		private void SetParentStatus(TreeNode node, int status)
		{
			if (null != node.Parent)
			{
				node.Parent.ImageIndex = status;
				node.Parent.SelectedImageIndex = status;
				node.Parent.ForeColor = Color.Yellow;
				node.Parent.BackColor = Color.Red;
				SetParentStatus(node.Parent, status); //Recurse - PUSH Parent
			}
		}

		/// <summary>
		/// Pre-order walk: the node is judged before its children, so a child failure pushed up
		/// later overwrites a parent's earlier 0. Unchecked nodes keep the image they already had
		/// (1 after a reset).
		/// </summary>
		private void CheckNode(TreeNode node)
		{
			if (node.Checked)
			{
				int iValue;

				if (null != node.Tag)
				{
					// A tagged node passes (0) when its key check succeeds and fails (2)
					// otherwise; an untagged checked node counts as passed on its own.
					if(IsValidRegKey(node.Tag as String))
					{
						iValue = 0;
					}
					else
					{
						iValue = 2;
					}
				}
				else
					iValue = 0;

				node.ImageIndex = iValue;
				node.SelectedImageIndex = iValue;
				// Only a failure is pushed upward, so one bad leaf marks its group, its section
				// and the root, while a pass never clears an ancestor.
				if (2 == iValue)
				{
					node.ForeColor = Color.Yellow;
					node.BackColor = Color.Red;
					SetParentStatus(node, iValue); //Recurse - PUSH Parent
				}
				else
				{
					node.ForeColor = Color.Black;
					node.BackColor = Color.White;
				}
			}

			// Children are visited even when this node is unchecked, so unticking a group does not
			// skip its ticked descendants.
			for(int i = 0; i < node.Nodes.Count; i++)
			{
				CheckNode(node.Nodes[i]); //PUSH Child
			}
		}

		/// <summary>
		/// Sets the image on the whole subtree. For any status other than 2 it also restores black
		/// on white, which clears earlier failure colours; with 2 the colours are left as they are.
		/// </summary>
		private void SetNodeStatus(TreeNode node, int status)
		{
			node.ImageIndex = status;
			node.SelectedImageIndex = status;
			if (2 != status)
			{
				node.ForeColor = Color.Black;
				node.BackColor = Color.White;
			}

			for(int i = 0; i < node.Nodes.Count; i++)
			{
				SetNodeStatus(node.Nodes[i], status); //PUSH Child
			}
		}	

		/// <summary>
		/// Returns true when the tagged key can be opened and, for a write test, when a temporary
		/// subkey could be created. Read failures other than a missing key are not caught here and
		/// reach toolBar_ButtonClick.
		/// </summary>
		private bool IsValidRegKey(string strKeyName)
		{
			RegistryKey oKey = null;
			RegistryKey oAltKey = null;

			//The format of strKeyName can be:
			//HKEY_CLASSES_ROOT|TypeLib\{GUID}
			//HKEY_LOCAL_MACHINE|Software\Classes\TypeLib\{GUID}
			//HKEY_CURRENT_USER|Software\Microsoft\Office\Excel\Addins\IXXLReporter.AddIn 
			string[] strKeyComponents = strKeyName.Split('|');
			// For example, "HKEY_CURRENT_USER|Software\\...\\IXXLReporter.AddIn" gives two parts
			// and a read test, and any third part gives a write test.
			bool fWriteTest = strKeyComponents.Length > 2;

			// ToUpper makes the hive name case-insensitive; a name other than the three below
			// leaves oKey null, so the method returns false.
			if("HKEY_CLASSES_ROOT" == strKeyComponents[0].ToUpper())
			{
				oKey = Registry.ClassesRoot.OpenSubKey(strKeyComponents[1]); //Query
			}
			
			if("HKEY_LOCAL_MACHINE" == strKeyComponents[0].ToUpper())
			{
                oKey = Registry.LocalMachine.OpenSubKey(strKeyComponents[1]); //Query
			}
			
			if("HKEY_CURRENT_USER" == strKeyComponents[0].ToUpper())
			{
				oKey = Registry.CurrentUser.OpenSubKey(strKeyComponents[1]); //Query
			}

			//OOppss - wrong key
			if (null == oKey)
				return false;

			//check additional level (i.e. keys and values)			
			if(null != oKey)
			{
				if(!fWriteTest)
				{
					// Opens each direct subkey and writes every value's data to the console; the
					// walk goes one level deep, and the pass or fail result depends only on the
					// base key opening.
					foreach(string oSubKeyName in oKey.GetSubKeyNames())
					{
						oAltKey = oKey.OpenSubKey(oSubKeyName);
						
						foreach(string oValue in oAltKey.GetValueNames())
						{
							System.Console.WriteLine(oAltKey.GetValue(oValue));
						}
					}
				}
				else
				{
					// The write test always works under HKEY_CLASSES_ROOT, whatever hive the Tag
					// names, and deletes the temporary key right after creating it; a failure is
					// only written to the console, leaving oAltKey null.
					try
					{
                        //Test write access to HKEY_CLASSES_ROOT
                        oAltKey = Registry.ClassesRoot.CreateSubKey(strKeyComponents[1] + "\\_IX_WRITEACCESS_TEST_");
                        Registry.ClassesRoot.DeleteSubKey(strKeyComponents[1] + "\\_IX_WRITEACCESS_TEST_", false);
					}
					catch
					{
						System.Console.WriteLine(strKeyComponents[0] + "\\" + strKeyComponents[1] + " - No Write Access!");
					}
				}
				//close base key
				oKey.Close();
			}

			//write test failed - no valid key
			if (fWriteTest)
			{
				// oAltKey is set only by a successful CreateSubKey on this path, so a null here
				// means the write failed, and the result becomes false. The return checks whether
				// the reference is null, not whether the key is still open.
				if (null == oAltKey)
					oKey = null;
			}
			
			//Positive match - if oKey is not null (return result to recurse calling routine)
			return null != oKey;
		}

		/// <summary>
		/// Both buttons first reset every node to image 1; the button is told apart by its image
		/// index, which is 6 for btnGo in InitializeComponent.
		/// </summary>
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			try
			{
				this.Cursor = Cursors.WaitCursor;

				if (e.Button.ImageIndex == 6)
				{
					SetNodeStatus(treeView.Nodes[0], 1);
					CheckNode(treeView.Nodes[0]);

					// Any failure anywhere has been pushed up to the root as 2, so the root alone
					// decides the summary, even when the root itself is unchecked.
					if (treeView.Nodes[0].ImageIndex == 2)
					{
						MessageBox.Show("The XL Reporter Registry Information for the checked nodes is Incorrect!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else
					{
						MessageBox.Show("The XL Reporter Registry Information for the checked nodes is Ok!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				else
				{
					SetNodeStatus(treeView.Nodes[0], 1);
				}

				this.Cursor = Cursors.Default;
			}
			catch(Exception ex)
			{				
				this.Cursor = Cursors.Default;

				// Matches the exception by its type name and gives registry security errors their
				// own explanation; every other error shows its own message.
				if (ex.GetType().ToString() == new SecurityException().GetType().ToString())
				{
                    MessageBox.Show("Registry Security Error: Read Access to the Registry is limited." + "\n\n" + "Are you running " + this.Text + " from a remote computer?" + "\n\n" + this.Text + " must be installed and run on the computer" + "\n" + "which Registry is to be checked.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Copies the status image into the selected image so that selecting a node still shows its
		/// pass or fail icon.
		/// </summary>
		private void treeView_BeforeSelect(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			//Replicate Node Image Status - Change SelectedImageIndex to ImageIndex
			e.Node.SelectedImageIndex = e.Node.ImageIndex;
		}

		/// <summary>
		/// Sets the check state on the node and its whole subtree; each assignment raises
		/// AfterCheck, which fWorking turns into a no-op.
		/// </summary>
		private void SetNodeChecked(TreeNode node, bool fChecked)
		{
			node.Checked = fChecked;

			for(int i = 0; i < node.Nodes.Count; i++)
			{
				SetNodeChecked(node.Nodes[i], fChecked); //PUSH Child
			}
		}

		/// <summary>
		/// Only the event for the node the user clicked runs the cascade; the flag is cleared
		/// afterwards, so the next user click is handled again.
		/// </summary>
		private void treeView_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
            //Recursion Safeguard
            if (!fWorking)
            {
                fWorking = true;
                SetNodeChecked(e.Node, e.Node.Checked); //PUSH Child
                fWorking = false;
            }
		}
	}
}
