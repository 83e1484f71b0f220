/*
 * Replaces the nodes of one tree from an XML gram. The first record element describes the tree
 * master entry, which is inserted or updated through an UpdateGram run by a DataWriter; its node
 * children become rows of the structure dimension's table. Execute first deletes all existing rows
 * of the tree, then inserts the nodes in document order with a running Sequence and a Parent
 * derived from each node's Lvl. Errors are collected in the inherited error list and make Execute
 * return 0; on success it returns the tree id.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

using garlaVik.EVRALIX.FenreTec;

namespace DalObjects
{
	#region Class

	/// <summary>
	/// Define a new tree or modify it -
	/// if id is defined otherwise create a new one
	/// </summary>
	///
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	[Guid("7BF7C152-3519-4db2-B44B-8A647BD5C2A8")]
	public class TreeWriter : BaseWriter
	{
		public TreeWriter()
		{}

		public TreeWriter (CIXMetaObjectStore mos, TextReader src) : base (mos, src)
		{}

		/// <summary>
		/// return the value depending of attribute is a lookup
		/// </summary>
		/// <param name="str">the string</param>
		/// <param name="attr">the formerly Id attribute</param>
		/// <returns></returns>
		private string GetValue (string str, Attribute attr)
		{
			// When the gram is joined and the attribute has a lookup, the code text becomes a
			// subquery returning the lookup row's id; otherwise it is a plain quoted literal.
			// Single quotes are doubled in both cases, so a'b becomes 'a''b'.
			if (m_fJoined && attr.Lookup.Length > 0)
			{
				Dimension dimRoot = attr.LookupRef;
				return
					"(SELECT " +
					dimRoot.IdAttribute.ColumnName + " FROM " +
					dimRoot.PrefixedTableName + " WHERE " +
					attr.LookupCol.IX_Name + "='" + str.Replace("'", "''") + "')";
			}
			return "'" + str.Replace("'", "''") + "'";
		}

		public override int Execute()
		{
			#region Check Dataset element
			// Only a dimension with exactly one tree node reference can be written; the structure
			// dimension it points to holds the node rows.
			if (m_dim == null)
				m_scErrors.Add(DalConstants.TermFormat(
					"INVALID_DIMENSION0"));
			else if (m_dim.Treenodes.Length != 1)
				m_scErrors.Add(DalConstants.TermFormat(
					"NO_TREENODES_AVAIL", m_strDim));

			if (m_scErrors.Count>0)
				return 0;

			Dimension myStr = new Dimension(m_dim.MetaObjectStore,
				m_dim.Treenodes[0]);
			string tblName = myStr.PrefixedTableName;
			#endregion

			#region Updating or inserting master entry
			XmlNode masterRec = m_xmlDoc.DocumentElement.
				GetElementsByTagName("record")[0];

			// An absent or empty Id means a new master entry is inserted and every other attribute
			// is set on it. Otherwise each non-Id attribute is written as an update of that id.
			string id = masterRec.Attributes["Id"] == null ? "" :
				masterRec.Attributes["Id"].Value;

			UpdateGram myUg = new UpdateGram(m_strUser, m_strDim);
			if (m_xmlDoc.DocumentElement.HasAttribute("ConnectString"))
			{
				myUg.ConnectString = m_xmlDoc.DocumentElement.GetAttribute("ConnectString");
			}
			if (m_xmlDoc.DocumentElement.HasAttribute("ForceCustomConnect"))
			{
				myUg.ForceCustomConnect = m_xmlDoc.DocumentElement.GetAttribute("ForceCustomConnect");
			}

			if (id.Equals(""))
			{
				string insId = myUg.Insert();
				foreach (XmlNode att in masterRec.Attributes)
				{
					if (!att.Name.Equals("Id"))
						myUg.SetValue(insId, att.Name, att.Value);
				}
			}
			else
			{
				foreach (XmlNode att in masterRec.Attributes)
				{
					if (!att.Name.Equals("Id"))
						myUg.Update(id, att.Name, att.Value);
				}
			}

			// The master gram is only run when the record has more than one attribute; with just
			// an Id, the given id is used as is.
			if (masterRec.Attributes.Count>1)
			{
				DataWriter myMaster = new DataWriter(m_dim.MetaObjectStore,
					myUg.XmlReader);
				myMaster.Overwrite = true;

				if (myMaster.Execute() == 0)
				{
					m_scErrors.Add(DalConstants.TermFormat(
						"MASTER_UPDATE_FAIL", id, m_strDim));
					return 0;
				}

				// For an insert, the new id is only known after the DataWriter has run.
				if (id.Equals(""))
					id = myMaster.LastId.ToString();
			}
			#endregion

			int treeId;
			// The id goes into SQL text below, so it is parsed and rewritten in canonical form.
			// For example, " +42" becomes 42, and a non-numeric id ends with an error.
			if (!int.TryParse(id, out treeId))
			{
				m_scErrors.Add(DalConstants.TermFormat(
					"MASTER_UPDATE_FAIL", id, m_strDim));
				return 0;
			}
			id = treeId.ToString();

			Executor myExec;
			myExec = new Executor (m_dim.TableRef.DatabaseRef);
			if (m_xmlDoc.DocumentElement.HasAttribute("ConnectString"))
			{
				myExec.ConnectString = m_xmlDoc.DocumentElement.GetAttribute("ConnectString");
			}
			if (m_xmlDoc.DocumentElement.HasAttribute("ForceCustomConnect"))
			{
				myExec.ForceCustomConnect = m_xmlDoc.DocumentElement.GetAttribute("ForceCustomConnect").Equals("1");
			}

			myExec.ErrorAsXml = m_fErrorAsXml;

			#region Deleting all nodes of this tree
			string myStmt = "DELETE FROM " + tblName + " WHERE " +
				myStr.FindAttribute("Tree").ColumnName + "=" + id;

			m_scLog.Add(DalConstants.TermFormat("DELETE_ALL_NODES",tblName + "." + id));

			string myRet = myExec.ExecuteToString(myStmt);

			// A result starting with '<' is treated as an error message and stops the write before
			// any node is inserted.
			if (myRet.StartsWith("<"))
			{
				m_scErrors.Add(myRet);
				return 0;
			}
			#endregion

			#region Inserting new tree nodes
			// The stack holds the codes of the current ancestor path. Trace: A at Lvl 1 clears it
			// and takes its own code as parent; B at Lvl 2 peeks A; C at Lvl 2 pops B and peeks A;
			// D at Lvl 3 peeks C.
			int seq = 1;
			Stack hist = new Stack();
			Attribute myPtnode = myStr.FindAttribute("Parent");

			foreach (XmlNode thisRec in masterRec.ChildNodes)
			{
				if (thisRec.Name.Equals("node"))
				{
					ArrayList node = new ArrayList();
					ArrayList vals = new ArrayList();
					foreach (XmlNode att in thisRec.Attributes)
					{
						if (att.Name.Equals("Lvl"))
						{
							node.Add(myPtnode.ColumnName);
							if (att.Value.Equals("1"))
							{
								hist.Clear();
								vals.Add(
									GetValue(thisRec.Attributes["Code"].Value,
										myPtnode));
							}
							else
							{
								while (hist.Count>=Convert.ToInt32(att.Value) )
								{
									hist.Pop();
								}
								vals.Add(GetValue(hist.Peek().ToString(),
									myPtnode));
							}
							hist.Push(thisRec.Attributes["Code"].Value);
						}
						else
						{
							Attribute ac = myStr.FindAttribute(att.Name);
							node.Add(ac.ColumnName);
							vals.Add(GetValue(att.Value, ac));
						}
					}
					node.Add(myStr.FindAttribute("Sequence").ColumnName);
					// Sequence numbers run from 1 over all nodes in document order, which is the
					// order TreeReader sorts them by when reading back.
					vals.Add(string.Format("{0}", seq++));
					node.Add(myStr.FindAttribute("Tree").ColumnName);
					vals.Add(id);

					myStmt = "INSERT INTO " + tblName + "(" +
						String.Join(",", (string[])node.ToArray(typeof(string)))
						+ ") SELECT " +
						String.Join(",", (string[])vals.ToArray(typeof(string))) ;

					m_scLog.Add(DalConstants.TermFormat("INSERT_INTO_TABLE",
							vals[0].ToString(), tblName));

					myRet = myExec.ExecuteToString(myStmt);
					// Insert failures are collected, but the remaining nodes are still inserted;
					// the rows deleted above are not restored.
					if (myRet.StartsWith("<"))
						m_scErrors.Add(myRet);
				}
			}

			if (m_scErrors.Count != 0)
				return 0;

			return Convert.ToInt32(id);
			#endregion
		}
	}
	#endregion
}
