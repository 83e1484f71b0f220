/*
 * Checks a registry-checking form against the real registry of the machine. The test first writes
 * the Excel add-in key under the current user and deletes the IXXLStarter.Starter key under the
 * classes root. It then drives the form's own load and check handlers through reflection and reads
 * each tree node's icon and colour. Before changing anything it records what existed, and the
 * finally block puts those keys and values back.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace BackEnd.Tests
{
	public class RegCheckTests
	{
		/// <summary>
		/// Depth-first search by the node's Tag string, testing each node before its children.
		/// Returns the first match, or null if no node matches.
		/// </summary>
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

		// A key with its values and subkeys, to put back what the test deletes.
		class SavedKey
		{
			readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
			readonly Dictionary<string, RegistryValueKind> m_kinds = new Dictionary<string, RegistryValueKind>();
			readonly Dictionary<string, SavedKey> m_keys = new Dictionary<string, SavedKey>();

			/// <summary>
			/// Recursively copies every value together with its kind, then every subkey, opening
			/// each subkey read-only and disposing it once it is copied.
			/// </summary>
			public SavedKey(RegistryKey key)
			{
				foreach (string name in key.GetValueNames()) { m_values[name] = key.GetValue(name); m_kinds[name] = key.GetValueKind(name); }
				foreach (string name in key.GetSubKeyNames()) using (RegistryKey sub = key.OpenSubKey(name)) m_keys[name] = new SavedKey(sub);
			}

			/// <summary>
			/// Writes the values back with their original kinds and recreates subkeys as needed.
			/// Keys or values added since the snapshot are left in place.
			/// </summary>
			public void Restore(RegistryKey key)
			{
				foreach (var value in m_values) key.SetValue(value.Key, value.Value, m_kinds[value.Key]);
				foreach (var sub in m_keys) using (RegistryKey created = key.CreateSubKey(sub.Key)) sub.Value.Restore(created);
			}
		}

		// The first key of the path that does not exist yet, or null.
		static string FirstMissing(RegistryKey root, string path)
		{
			// For "A\B\C" it tries "A", then "A\B", then "A\B\C", and returns the first prefix
			// that cannot be opened. Deleting that prefix removes everything the test later
			// creates under it.
			string[] parts = path.Split('\\');
			for (int i = 1; i <= parts.Length; i++)
				using (RegistryKey key = root.OpenSubKey(string.Join("\\", parts, 0, i)))
					if (key == null) return string.Join("\\", parts, 0, i);
			return null;
		}

		[Fact]
		public void CheckPassesWrittenKeysAndFailsMissingOnes()
		{
			const string addIn = @"Software\Microsoft\Office\Excel\Addins\IXXLReporter.AddIn", starter = "IXXLStarter.Starter";
			string created = FirstMissing(Registry.CurrentUser, addIn);
			// The old LoadBehavior is kept only when the whole path already exists; it may still
			// be null if that value is absent.
			object loadBehavior = created == null ? Registry.CurrentUser.OpenSubKey(addIn).GetValue("LoadBehavior") : null;
			RegistryKey starterKey = Registry.ClassesRoot.OpenSubKey(starter);
			SavedKey saved = starterKey == null ? null : new SavedKey(starterKey);
			starterKey?.Close();
			try
			{
				Registry.CurrentUser.CreateSubKey(addIn).SetValue("LoadBehavior", 3);
				// Passing false makes the delete succeed whether or not the key exists.
				Registry.ClassesRoot.DeleteSubKeyTree(starter, false);
				Check(addIn);
			}
			finally
			{
				// Three cases: delete the branch this test created, remove a value it added, or
				// put back the old value.
				if (created != null) Registry.CurrentUser.DeleteSubKeyTree(created);
				else if (loadBehavior == null) Registry.CurrentUser.OpenSubKey(addIn, true).DeleteValue("LoadBehavior");
				else Registry.CurrentUser.OpenSubKey(addIn, true).SetValue("LoadBehavior", loadBehavior);
				if (saved != null) using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(starter)) saved.Restore(key);
			}
		}

		/// <summary>
		/// Runs frmMain_Load and then CheckNode on the first root node. A present key shows icon 0
		/// on white, a missing one icon 2 on red, and the root ends with icon 2 as well.
		/// </summary>
		static void Check(string addIn)
		{
			var form = new RegCheck.frmMain();
			Priv.Call(form, "frmMain_Load", form, System.EventArgs.Empty);
			var tree = Priv.Get<TreeView>(form, "treeView");
			Priv.Call(form, "CheckNode", tree.Nodes[0]);

			// Node tags join the hive name and the key path with '|'.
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
