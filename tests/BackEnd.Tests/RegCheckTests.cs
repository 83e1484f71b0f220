using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace BackEnd.Tests
{
	public class RegCheckTests
	{
		static TreeNode Find(TreeNodeCollection nodes, string tag)
		{
			foreach (TreeNode n in nodes)
			{
				if ((n.Tag as string) == tag) return n;
				TreeNode f = Find(n.Nodes, tag);
				if (f != null) return f;
			}
			return null;
		}

		[Fact]
		public void CheckPassesWrittenKeysAndFailsMissingOnes()
		{
			const string addIn = @"Software\Microsoft\Office\Excel\Addins\IXXLReporter.AddIn";
			Registry.CurrentUser.CreateSubKey(addIn).SetValue("LoadBehavior", 3);
			Registry.ClassesRoot.DeleteSubKeyTree("IXXLStarter.Starter", false);

			var form = new RegCheck.frmMain();
			Priv.Call(form, "frmMain_Load", form, System.EventArgs.Empty);
			var tree = Priv.Get<TreeView>(form, "treeView");
			Priv.Call(form, "CheckNode", tree.Nodes[0]);

			TreeNode present = Find(tree.Nodes, "HKEY_CURRENT_USER|" + addIn);
			TreeNode missing = Find(tree.Nodes, "HKEY_CLASSES_ROOT|IXXLStarter.Starter");
			Assert.Equal(0, present.ImageIndex);
			Assert.Equal(Color.White, present.BackColor);
			Assert.Equal(2, missing.ImageIndex);
			Assert.Equal(Color.Red, missing.BackColor);
			Assert.Equal(2, tree.Nodes[0].ImageIndex);
		}
	}
}
