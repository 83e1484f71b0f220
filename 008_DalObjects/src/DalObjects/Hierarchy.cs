/*
 * Reads a dimension's rows through SubsetReader as flat XML and nests them into a tree.
 * MoveChildren moves each row under the row whose Id matches its parent attribute, starting at the
 * first row that has no parent. SubTreeIds walks that tree for a node's descendants. Detail
 * fetches one row and can add content read from the Xml, Xls and Variables lookups. Init must run
 * first; a non-empty ConnectString goes to every reader built, and the added constraints go to the
 * SubsetReader queries.
 */
using System;
using System.Collections;
using System.Xml;
using System.Runtime.InteropServices;

namespace DalObjects
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[GuidAttribute("92C9C7F0-30C6-4985-BB80-36B68E9138E0")]
	public class Hierarchy
	{
		private Dimension m_dim=null;
		protected bool m_fForceCustomConnect=false;
		/// <summary>
		/// Conditions from AddConstraint, handed in order to each SubsetReader's GlobalConstraint
		/// setter; null until Init runs.
		/// </summary>
		protected ArrayList m_constraints=null;
		protected string m_strCustomConnect="";
		/// <summary>
		/// Name of the row attribute that holds a row's parent Id in the flat XML; set by Init.
		/// </summary>
		private string m_strParentAlias = "";


		public Hierarchy()
		{
		}

		public Hierarchy(Dimension dim)
		{
			Init(dim);
		}
		/// <summary>
		/// Must run before Document, Detail, SubTreeIds or AddConstraint, because the parameterless
		/// constructor leaves the dimension and the constraint list null.
		/// </summary>
		public void Init(Dimension dim)
		{
			m_dim = dim;
			m_constraints = new ArrayList();
			m_strParentAlias = "Parent_Parent";
		}

		//
		// return the complete xml string of the dimension
		//
		public string XML
		{
			get{return Document.InnerXml;}
		}

		/// <summary>
		/// Document and Detail read the same column set; Detail's rows carry the Xml, Xls and
		/// Variables ids that GetData later reads.
		/// </summary>
		private void AddColumns(SubsetReader reader)
		{
			reader.AddColumn("Name");
			reader.AddColumn("Description");
			reader.AddColumn("Type");
			reader.AddColumn("Creator");
			reader.AddColumn("CreateDate");
			reader.AddColumn("ModifyDate");
			reader.AddColumn("Parent");
			reader.AddColumn("Parent","Type");
			reader.AddColumn("Global");
			reader.AddColumn("Xml","Id");
			reader.AddColumn("Xls","Id");
			reader.AddColumn("Variables","Id");
			reader.AddColumn("Reference");
			reader.AddColumn("RefType");
		}

		//
		// return an XmlDocument representation of the dimension
		//
		public XmlDocument Document
		{
			get
			{
				SubsetReader reader = new SubsetReader(m_dim);
				// A custom connection is applied only when ConnectString is not empty.
				if (!ConnectString.Equals(""))
				{
					reader.ConnectString = ConnectString;
					reader.ForceCustomConnect = ForceCustomConnect;
				}
				
				reader.AllowNull = true;
				reader.QueryType = ColumnSet.csIdOnly;
				
				AddColumns(reader);

				// Ordering by Type, then Name, carries over to siblings, because MoveChildren
				// appends children in document order.
				reader.OrderBy("Type");
				reader.OrderBy("Name");

				foreach(string condition in m_constraints)
					reader.GlobalConstraint = condition;

				XmlDocument doc= new XmlDocument();
				doc.LoadXml(reader.XML());

				// Only the first row without a parent becomes the root; rows not below it stay
				// flat under the table element.
				XmlElement topElem = (XmlElement)doc.SelectSingleNode("table/row[not(@" + m_strParentAlias + ")]");
				MoveChildren(topElem);
				
				return doc;
			}
		}

		/// <summary>
		/// Returns the ids of every row below baseId, in document order, with baseId last. Example:
		/// base 5 with child 7 and grandchild 9 gives ["7","9","5"]. An id that is not found gives
		/// just [baseId]. The whole Document is rebuilt on each call.
		/// </summary>
		public string[] SubTreeIds(object baseId)
		{
			string id = m_dim.IdAttribute.IX_Name;
			XmlDocument doc = Document;
			
			XmlNodeList l_children = doc.SelectNodes("//row[@" + id + "='" + baseId.ToString() + "']/descendant::row");
			string[] Ids = new string[l_children.Count+1];
			int i=0;
			foreach(XmlNode childElem in l_children)
				Ids[i++] = ((XmlElement)childElem).GetAttribute(id);
			Ids[i] = baseId.ToString();
			return Ids;
		}

		public string Detail(string id, bool fIncludeRemote)
		{
			SubsetReader reader = new SubsetReader(m_dim);
			if (!ConnectString.Equals(""))
			{
				reader.ConnectString = ConnectString;
				reader.ForceCustomConnect = ForceCustomConnect;
			}
		
			reader.QueryType = ColumnSet.csIdOnly;

			AddColumns(reader);

			// Restricts the query to the row whose Id attribute equals id.
			reader.AddConstraint(reader.DefineAttribute(m_dim.IdAttribute, null, id));

			foreach(string condition in m_constraints)
				reader.GlobalConstraint = condition;

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(reader.XML());

			// Only the first returned row gets remote content, but the table element's full inner
			// XML is still returned.
			XmlElement elem = (XmlElement)doc.DocumentElement.FirstChild;

			if (fIncludeRemote)
			{
				GetData(elem,"Xml");
				GetData(elem,"Xls");
				GetData(elem,"Variables");
			}

			return doc.DocumentElement.InnerXml;
		}

		
		/// <summary>
		/// Works depth first: each child first gathers its own children from the table's top level
		/// and is then moved under elem. AppendChild moves the node rather than copying it, and the
		/// parent attribute is removed from every row visited.
		/// </summary>
		private void MoveChildren(XmlElement elem)
		{
			if (elem!=null)
			{
        String nId = elem.GetAttribute("Id");
				elem.RemoveAttribute(m_strParentAlias);
				XmlElement topElem = elem.OwnerDocument.DocumentElement;
				XmlNodeList subElements = topElem.SelectNodes("row[@" + m_strParentAlias + "='" + nId + "']");
				foreach(XmlElement subElem in subElements)
				{
					MoveChildren(subElem);
					elem.AppendChild(subElem);
				}
			}
		}

		private void GetData(XmlElement elem, string attrName)
		{
			Attribute attr = m_dim.FindAttribute(attrName);
			if (attr!=null)
			{
				Dimension dim = attr.LookupRef;
				DataReader reader = new DataReader(dim);
				if (!ConnectString.Equals(""))
				{
					reader.ConnectString = ConnectString;
					reader.ForceCustomConnect = ForceCustomConnect;
				}

				// The row holds the referenced id in an attribute named attribute name,
				// underscore, lookup Id name, such as "Xml_Id" when the lookup's Id attribute is
				// named Id. An empty value means there is nothing to fetch.
				object ID = elem.GetAttribute(attr.IX_Name + "_" + dim.IdAttribute.IX_Name);
				
				if (ID.ToString().Equals(""))
					return;

				System.Data.IDataReader val = reader.GetById(ID);

				if (val.Read())
				{
					XmlElement newChild = elem.OwnerDocument.CreateElement(attr.IX_Name);
					// The content is value index 1, and the column type of the lookup's second
					// listed attribute decides its form. String content is parsed as XML markup,
					// binary content is stored as Base64 text, and any other type leaves the
					// element empty.
					switch(attr.LookupRef.AttributeList[1].ColumnRef.CType)
					{
						case ColType.ctString:
							newChild.InnerXml = val.GetString(1);break;
						case ColType.ctBinary:
							byte[] buf = (byte[])val.GetValue(1);
							newChild.InnerText = Convert.ToBase64String(buf, 0, buf.Length);
							break;
					}
					elem.AppendChild(newChild);
				}
				// Closed whether or not a row was read.
				val.Close();
			}
		}

		
		//
		// function to set the connection string to target a specific database
		//

		public string ConnectString
		{ 
			get { return m_strCustomConnect; }
			set { m_strCustomConnect = value; }
		}

		//
		// flag to force use of the custom connection string (returned by 'ConnectString')
		//
		public bool ForceCustomConnect
		{
			get { return m_fForceCustomConnect; }
			set { m_fForceCustomConnect = value; }
		}
		
		public bool AddConstraint(string condition)
		{
			m_constraints.Add(condition);
			return true;
		}

	}
}
