using System.Runtime.InteropServices;

namespace DalObjects
{
	/// <summary>
	/// Interpret and import xml with removal of trees
	/// </summary>
	[GuidAttribute("FD3810F4-0348-4b95-88D1-261A562624E3")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class HierarchyWriter:InputWriter
	{
		public HierarchyWriter()
		{
			this.m_fJoined = true;		//set up to allow joining tables
		}

		/// <summary>
		/// Deletes foreign entries for the node and its whole subtree, with id itself last. The
		/// tree is read over the executor's own connection.
		/// </summary>
		protected override string DeleteForeignEntries(Executor exec, object id)
		{
			Hierarchy h = new Hierarchy(m_dim);
			//if the custom connection has been set up, use it (dims connected to other databases)			
			h.ConnectString = exec.ConnectString;
			h.ForceCustomConnect=true;
			string[] ids = h.SubTreeIds(id);
			return base.DeleteForeignEntries(exec,ids);
		}
	}
}
