using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using garlaVik.EVRALIX.FenreTec;

namespace DalObjects
{
	#region Tree

	/// <summary>
	/// A tree is a hierarchical structure. Each node has an
	/// attribute 'Tree' that holds the tree's Id, and an attribute
	/// 'Parent' that holds the node's parent ID.
	/// </summary>
	///
	[Guid("E3EEC585-726C-49cf-8E99-062E4D7F1002"),
		ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class TreeReader : SubsetReader
	{
		#region Members
		/// <summary>
		/// A NumberFormatInfo built with new uses invariant settings, so percentages are written
		/// with "." as the decimal separator whatever the current culture.
		/// </summary>
		NumberFormatInfo numFormat = new NumberFormatInfo();
		protected Dimension m_dimLookup;
		protected trType m_type = trType.trtNested;
		protected object[] m_treeids;
		protected string[] m_treecodes;
		#endregion

		#region ctor
		public TreeReader()
		{}

		public TreeReader (Dimension dimension) : base ()
		{
			Init(dimension, true);
		}

		public TreeReader (Dimension dimension, bool join) : base ()
		{
			Init(dimension, join);
		}

		public override bool Init(Dimension dimension)
		{
			return Init(dimension, true);
		}

		/// <summary>
		/// Column order is fixed and GetTreeByIdXml reads by position: 0 Id, 1 Code, 2 Parent, 3
		/// Percentage, 4 Sequence, and when joined 5 Code and 6 Name.
		/// </summary>
		public bool Init(Dimension dimension, bool join)
		{
			try
			{
				bool fRet = base.Init(dimension);
				// The lookup of the "Tree" attribute lists the available trees. If the attribute
				// is missing, the exception is caught and Init returns false.
				m_dimLookup = dimension.FindAttribute("Tree").LookupRef;

				Joined = join;
				QueryType = ColumnSet.csIdOnly;
				AddColumn("Code", m_dimLookup.IdAttribute.IX_Name);
				AddColumn("Parent", m_dimLookup.IdAttribute.IX_Name);
				AddColumn("Percentage");
				AddColumn("Sequence");

				if (join)
				{
					AddColumn("Code");
					AddColumn("Code", m_dimLookup.NameAttribute == null ?
									  "Name" : m_dimLookup.NameAttribute.IX_Name);
				}

				// The node walk expects each parent to arrive before its children. Sorting by
				// Sequence gives that order, because TreeWriter numbers nodes in document order.
				OrderBy("Sequence");

				SubsetReader dimReader = new SubsetReader(m_dimLookup);
				if (this.ForceCustomConnect)
				{
					dimReader.ConnectString = this.ConnectString;
					dimReader.ForceCustomConnect = this.ForceCustomConnect;
				}

				dimReader.QueryType = ColumnSet.csIdCode;

				// Ids and codes are loaded in parallel, so index i in m_treeids and m_treecodes
				// always names the same tree. Codes are trimmed of trailing spaces.
				IDataReader rdrCode = dimReader.Execute();
				ArrayList ids = new ArrayList();
				ArrayList codes = new ArrayList();
				while (rdrCode.Read())
				{
					object pseudoID = rdrCode.GetValue(0);
					ids.Add(pseudoID);
					codes.Add(rdrCode.GetString(1).TrimEnd(DalConstants.Space));
				}

				rdrCode.Close();

				m_treeids = (object[]) ids.ToArray(typeof(object));
				m_treecodes = (string[]) codes.ToArray(typeof(string));
				return fRet;
			}
			catch (Exception ex)
			{
				Console.WriteLine("TreeReader: " + ex.ToString());
				return false;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// indicates the result of a Tree read function
		/// trtNested -> hierarchical tree
		/// trtFlat -> outer xml tags with node info;
		///            attribute lvl describes the depth of the node
		/// </summary>
		public trType ResultType
		{
			get {return m_type;}
			set {m_type = value;}
		}

		/// <summary>
		/// returns the codes of all available trees. example: MP, MPA...
		/// </summary>
		public string[] Trees
		{
			get {return m_treecodes;}
		}

		/// <summary>
		/// returns the Ids of all available trees. example: 6745, 7995...
		/// </summary>
		public object[] TreeIds
		{
			get {return m_treeids;}
		}
		#endregion

		#region Functions

		/// <summary>
		/// return the specific tree as string
		/// </summary>
		/// <param name="id">the id of the tree node</param>
		/// <returns></returns>
		public string GetTreeById (object id)
		{
			return GetTreeById(id, null);
		}

		/// <summary>
		/// return the specific tree as string with element
		/// attribute adj = specific node == -1 ? previous : next
		/// </summary>
		/// <param name="id">the id of the tree node</param>
		/// <param name="refNode">the ref node</param>
		/// <returns></returns>
		public string GetTreeById (object id, string refNode)
		{
			return GetTreeByIdXml(id, refNode).OuterXml;
		}

		/// <summary>
		/// return the specific tree as XmlDocument
		/// </summary>
		/// <param name="id">the id of the tree node</param>
		/// <param name="refNode">the ref node</param>
		/// <returns></returns>
		public XmlDocument GetTreeByIdXml (object id, string refNode)
		{
			#region Reset the constraints.
			AddConstraint("&Tree&=" + IdValue(id), "Id");
			#endregion

			#region Loop
			ArrayList parentcodes = new ArrayList();
			IDataReader myRdr;
			myRdr = Execute();

			XmlDocument xmlDoc = new XmlDocument();
			XmlNode xmlCurrNode = xmlDoc.CreateElement("tree");
			xmlDoc.AppendChild(xmlCurrNode);
			xmlDoc.DocumentElement.SetAttribute("Id", id.ToString());

			for (int ctrTrvl=0; ctrTrvl<m_treeids.Length; ctrTrvl++)
			{
				// The ids are compared with Equals, so a boxed id of a different numeric type than
				// the stored one (int against long) gets no Code attribute.
				if (id.Equals(m_treeids[ctrTrvl]))
				{
					xmlDoc.DocumentElement.SetAttribute("Code",
						m_treecodes[ctrTrvl]);
					break;
				}
			}

			object refCode = null;

			while (myRdr.Read())
			{
				object parentID;
				object pseudoID ; // using object and not Id because table can be using
									//+ string column as its unique id.
				bool isAtRefNode = false;
				// parentcodes is the stack of ancestor codes for the current row. Entries are
				// popped until the row's Parent value is found, and in nested mode each pop moves
				// the insertion point up one element. For example, after A, A/B, A/B/C, a row
				// whose parent is A pops C and B.
				for (int i=parentcodes.Count-1; i>=0; i--)
				{
					parentID= myRdr.GetValue(2);
					if (parentID.Equals(parentcodes[i]))
						break;
					else if (parentcodes[i].Equals(refCode))
					{
						XmlNode momNode = xmlDoc.SelectSingleNode(
							"//node[@Code=\"" + refNode + "\"]");

						if (momNode != null)
							RemoveSiblings(momNode);
						isAtRefNode = true;
						break;
					}
					else
					{
						parentcodes.Remove(parentcodes[i]);
						if (m_type == trType.trtNested)
							xmlCurrNode = xmlCurrNode.ParentNode;
					}
				}
				if (isAtRefNode)
					break;

				// Later rows match their Parent (column 2) against this Code value (column 1), not
				// against the Id in column 0.
				pseudoID = myRdr.GetValue(1);
				parentcodes.Add(pseudoID);
				XmlElement nnode = xmlDoc.CreateElement("node");
				parentID = myRdr.GetValue(0);
				nnode.SetAttribute("Id", parentID.ToString());
				if (Joined)
				{
					nnode.SetAttribute("Code", myRdr.IsDBNull(5) ? "" :
						myRdr.GetString(5).TrimEnd(DalConstants.Space));
					if (myRdr.FieldCount > 6)
					{
						/* if joined, we also pass the name in */
						nnode.SetAttribute("Name", myRdr.IsDBNull(6) ? "" :
							myRdr.GetString(6).TrimEnd(DalConstants.Space));
					}
				}
				else
				{
					nnode.SetAttribute("Code", pseudoID.ToString());
				}
				if (refNode != null)
				{
					if (nnode.GetAttribute("Code").Equals(refNode))
						refCode = pseudoID;
				}

				string percString = Convert.ToString(myRdr.GetValue(3),
					numFormat);
				nnode.SetAttribute("Percentage", percString);

				if (m_type== trType.trtNested)
				{
					xmlCurrNode.AppendChild(nnode);
				}
				else
				{
					// Lvl is the stack depth, so a root node gets 1 and its child gets 2.
					nnode.SetAttribute("Lvl", parentcodes.Count.ToString() );
					xmlDoc.DocumentElement.AppendChild(nnode);
				}

				xmlCurrNode = nnode;
			}
			myRdr.Close();
			#endregion

			#region Include the dimension lookup of really required

			// When not joined, nodes carry raw codes. A "lookup" element named Code is appended so
			// consumers can resolve them; trtFlatWithoutLookup omits it.
			if (!Joined && m_type != trType.trtFlatWithoutLookup)
			{
				SubsetReader attrReader = new SubsetReader(
					m_cixdim.FindAttribute("Code").LookupRef);

				if (base.GlobalConstraint.Length > 0)
					attrReader.AddConstraint(base.GlobalConstraint);

				attrReader.QueryType = ColumnSet.csIdCode;

				// The wrapper element parses a string of XML into this document; only its first
				// child is kept.
				XmlNode xThis = xmlDoc.CreateElement("tmp");
				xThis.InnerXml = attrReader.XML("lookup");

				XmlAttribute xAttr = xmlDoc.CreateAttribute("Name");
				xAttr.Value = "Code";
				xThis.FirstChild.Attributes.SetNamedItem(xAttr);

				xmlDoc.DocumentElement.AppendChild(xThis.FirstChild);
			}

			XmlNode xThis2 = xmlDoc.CreateElement("tmp");
			xThis2.InnerXml = this.ColumnInfo();
			xmlDoc.DocumentElement.AppendChild(xThis2.FirstChild);

			#endregion

			return xmlDoc;
		}

		/// <summary>
		/// remove every sibling still existing in the tree document
		/// these nodes are always necessary to determine when the node
		/// which the consumer is looking for shall be removed from the
		/// documen tree.
		/// </summary>
		/// <param name="node">the node which siblings shall be deleted</param>
		private void RemoveSiblings (XmlNode node)
		{
			if (node == null)
				return;

			// Climbing recursively leaves only the chain from the node up to the document root,
			// and at each level every other child is dropped.
			XmlNode xThis = node.ParentNode;
			if (xThis == null)
				return;

			for (int x = xThis.ChildNodes.Count - 1; x >= 0; x--)
			{
				XmlNode childNode = xThis.ChildNodes[x];
				if (!childNode.Equals(node))
					xThis.RemoveChild(childNode);
			}

			RemoveSiblings(xThis);
		}

		/// <summary>
		/// return the specific tree as string
		/// </summary>
		/// <param name="code">the code of the tree node</param>
		/// <returns></returns>
		public string GetTree (string code)
		{
			return GetTree(code, null);
		}

		public string GetTree (string code, string refNode)
		{
			return GetTreeXml(code, refNode).OuterXml;
		}

		/// <summary>
		/// return the specific tree as XmlDocument
		/// </summary>
		/// <param name="code">the code of the tree node</param>
		/// <param name="refNode">the ref node</param>
		/// <returns></returns>
		public XmlDocument GetTreeXml (string code, string refNode)
		{
			// Codes are matched exactly against the trimmed codes. An unknown code yields an
			// "error" document, not an exception.
			for (int ix=0; ix<m_treecodes.Length; ix++)
			{
				if (m_treecodes[ix]==code)
					return GetTreeByIdXml(m_treeids[ix], refNode);
			}

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.AppendChild(xmlDoc.CreateElement("error"));

			xmlDoc.DocumentElement.SetAttribute("message",
				DalConstants.TermFormat("TREE") + " " + code + " " +
				DalConstants.TermFormat("NOT_FOUND"));

			return xmlDoc;
		}

		#endregion
	}
	#endregion
}
