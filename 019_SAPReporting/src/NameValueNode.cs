using System;

namespace SAP.Reporting
{
	/// <summary>
	/// A class that can hold both a name/value pair -and- sub-nodes.
	/// </summary>
	[Serializable]
	public class NameValueNode : NameValueItem
	{
		/// <summary>
		/// A collection of sub-nodes
		/// </summary>
		private NameValueNodeList m_nodes;

		/// <summary>
		/// ctor for serialization
		/// </summary>
		public NameValueNode()
		{
			m_nodes=new NameValueNodeList();
		}

		/// <summary>
		/// ctor with name,value
		/// </summary>
		public NameValueNode(string name, string value)
			: this (name,value,null)
		{
		}

		/// <summary>
		/// ctor with name,value,tag
		/// </summary>
		public NameValueNode(string name, string value, object tag)
			: base (name,value,tag)
		{
			m_nodes=new NameValueNodeList();
		}

		/// <summary>
		/// The list of sub-nodes.
		/// </summary>
		public NameValueNodeList Nodes
		{
			get
			{
				return m_nodes;
			}
		}
	}
}
