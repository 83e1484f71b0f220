using System;
using System.Xml;
using System.IO;

namespace DalObjects
{
	/// <summary>
	/// UpdateGram class.
	/// Class that stores metadata modifications in an XML format, namely
	/// all the modifications to be made to the repository metadata: update,
	/// create, destroy dimensions, attributes, hierarchies, users, etc.
	/// </summary>
	public class UpdateGram
	{
		//=========================================================================
		// Variables / fields
		private System.Xml.XmlDocument m_xmlDoc;
		/// <summary>
		/// Counts records made by Insert in this instance only; the first Insert yields id "*1",
		/// the next "*2".
		/// </summary>
		private int m_newElemCount;
		/// <summary>
		/// Creates a document using an UpdateGram Xml with the
		/// 'changes' use named user.
		/// </summary>
		/// <param name="userName">The name of the user making the change.</param>
		private void Constr(string userName)
		{
			m_xmlDoc = new XmlDocument();
			// The user name is concatenated into the XML text, so it must not contain characters
			// that would break the markup.
			m_xmlDoc.LoadXml("<changes user=\"" + userName + "\" />");
		}

		/// <summary>
		/// Creates an update gram that shows a change to user metadata:
		/// </summary>
		/// <param name="userName">User making the change.</param>
		public UpdateGram(string userName)
		{ 
			Constr(userName);
		}

		/// <summary>
		/// Creates an update gram that shows a change to metadata:
		/// </summary>
		/// <param name="userName">User making the change.</param>
		/// <param name="dimPath">Dimension path being changed.</param>
		public UpdateGram(string userName, string dimPath)
		{
			Constr(userName);
			// The dimension path is stored on the root element; DimensionPath reads it back.
			m_xmlDoc.DocumentElement.SetAttribute("dimpath", dimPath);
		}

		/// <summary>
		/// Creates an update gram from a stream object of XML
		/// formatted (changes) text.
		/// </summary>
		/// <param name="inputStream">Stream object containing XML used to create UpdateGram</param>
		public UpdateGram(Stream inputStream)
		{
			StreamReader changesXML = new StreamReader(inputStream);
			m_xmlDoc = new XmlDocument();
			// The stream must contain a complete document whose root is the changes element,
			// because the other members read attributes from DocumentElement.
			m_xmlDoc.Load(changesXML);
		}

		/// <summary>
		/// Sets a connection string to use in the UpdateGram
		/// </summary>
		public string ConnectString
		{
			set
			{
				m_xmlDoc.DocumentElement.SetAttribute("ConnectString", value);
			}
		}
		/// <summary>
		/// Set to "true" if the custom connection settings should always be used
		/// from the UpdateGram, independent of the settings stored in the
		/// repository.
		/// </summary>
		public string ForceCustomConnect
		{
			set
			{
				m_xmlDoc.DocumentElement.SetAttribute("ForceCustomConnect", value);
			}
		}

		/// <summary>
		/// A user name for the UpdateGram
		/// </summary>
		public string User
		{
			get
			{
				return m_xmlDoc.DocumentElement.GetAttribute("user");
			}
		}

		/// <summary>
		/// Returns the dimension path name that specifies which Dimension this Update
		/// to.  Will return empty string if this is a user-level updategram
		/// </summary>
		public string DimensionPath
		{
			get
			{
				return m_xmlDoc.DocumentElement.GetAttribute("dimpath");
			}
		}

		/// <summary>
		/// Returns the full Xml as a string with all update records.
		/// </summary>
		public string Xml
		{
			get
			{
				return m_xmlDoc.InnerXml;
			}
		}

		/// <summary>
		/// Returns the full Xml (record) element for the update gram updates.
		/// </summary>
		public StringReader XmlReader
		{
			get
			{
				// Each call returns a new reader over a snapshot of the current XML; changes made
				// later do not show up in it.
				return new StringReader(m_xmlDoc.InnerXml);
			}
		}

		/// <summary>
		/// Returns the existing record with this Id, or appends a new one, so repeated calls for
		/// one id add to a single record. The id is placed inside the XPath literal, so it must not
		/// contain a double quote.
		/// </summary>
		private XmlNode SelectRecord(string id)
		{
			// See if a record exists already
			XmlNode rec = m_xmlDoc.SelectSingleNode("/changes/record[@Id = \"" + id + "\"]");
			if (rec != null) return rec;

			// Create it
			XmlElement xrec = m_xmlDoc.CreateElement("record");
			xrec.SetAttribute("Id", id);

			// Append it to the end of the document:
			return m_xmlDoc.DocumentElement.AppendChild(xrec);
		}

		/// <summary>
		/// Update a property in an XmlNode based on the node's
		/// Id attribute.  It will return false if the property doesn't exist.
		/// </summary>
		/// <param name="node">The record to update</param>
		/// <param name="column">Name of the attribute to update</param>
		/// <param name="value">Value to use for the update</param>
		/// <returns>False if the column doesn't exist, true otherwise.</returns>
		public bool Update(XmlNode node, string column, string value)
		{
			XmlNode attr = node.Attributes.GetNamedItem(column);
			if (attr == null) return false;

			// The old value comes from the node's current attribute, so the node must still hold
			// the value it had before the change.
			XmlElement upd = m_xmlDoc.CreateElement("update");
			upd.SetAttribute("name", column);
			upd.SetAttribute("old", attr.Value);
			upd.SetAttribute("new", value);
			// The record is found by the node's "ID" attribute, upper case, while records store it
			// as "Id".
			SelectRecord(
				node.Attributes.GetNamedItem("ID").Value).AppendChild(upd);
			return true;
		}

		/// <summary>
		/// Update a record based on the ID of the record
		/// </summary>
		/// <param name="id">ID of the record</param>
		/// <param name="column">Name of the column to update</param>
		/// <param name="val">Current value of the record</param>
		/// <returns>True</returns>
		public bool Update(string id, string column, string val)
		{
			// Without an old value, the update is written with an empty "old" attribute.
			return Update(id, column, val, "");
		}

		/// <summary>
		/// Update a record based on the ID of the record
		/// </summary>
		/// <param name="id">ID of the record</param>
		/// <param name="column">Name of the column to update</param>
		/// <param name="val">Current value of the record</param>
		/// <param name="old">Old value of the record</param>
		/// <returns>True</returns>
		public bool Update(string id, string column, string val, string old)
		{
			XmlElement upd = m_xmlDoc.CreateElement("update");
			upd.SetAttribute("name", column);
			upd.SetAttribute("old", old);
			upd.SetAttribute("new", val);
			SelectRecord(id).AppendChild(upd);
			return true;
		}

		/// <summary>
		/// Insert a new record into the UpdateGram.  Must use SetValue to populate
		/// the new record.
		/// </summary>
		/// <returns>The id of the newly created record</returns>
		public string Insert()
		{
			// The leading "*" marks a new record; Delete relies on it to drop the record instead
			// of writing a delete entry.
			string id = "*" + (++m_newElemCount).ToString();
			XmlElement ins = m_xmlDoc.CreateElement("insert");
			XmlNode rec = SelectRecord(id);
			rec.AppendChild(ins);

			return id;
		}

		/// <summary>
		/// Set a value for a record
		/// </summary>
		/// <param name="id">ID of the record to modify</param>
		/// <param name="name">Name of the column to modify</param>
		/// <param name="val">Value to store in the column</param>
		/// <returns>True</returns>
		public bool SetValue(string id, string name, string val)
		{
			XmlNode rec = SelectRecord(id);
			XmlAttribute attr = m_xmlDoc.CreateAttribute(name);
			attr.Value = val;
			// The value goes onto the record's first child, so the record must already have one,
			// such as the insert element added by Insert.
			rec.FirstChild.Attributes.Append(attr);
			return true;
		}

		private void RemoveChildren(XmlNode node)
		{
			while (node.HasChildNodes)
			{
				node.RemoveChild(node.FirstChild);
			}
		}

		/// <summary>
		/// Deletes a record from an UpdateGram.  The record is
		/// replaced by the original attributes/values of the element passed.
		/// </summary>
		/// <param name="node">Node to delete</param>
		/// <returns>The Node of the deleted XmlNode</returns>
		public XmlNode Delete(XmlNode node)
		{
			// A new "*" record is removed from the document by Delete(id), and the original
			// attributes are still attached to its first child.
			string id = node.Attributes.GetNamedItem("ID").Value;
			XmlNode deleted = Delete(id);
			foreach (XmlAttribute attr in node.Attributes)
			{
				if (!attr.Name.Equals("ID"))
				{
					XmlAttribute origAttr = m_xmlDoc.CreateAttribute(attr.Name);
					origAttr.Value = attr.Value;

					deleted.FirstChild.Attributes.Append(origAttr);
				}
			}

			return deleted;
		}

		/// <summary>
		/// Deletes a record from an UpdateGram by finding
		/// a record with the given Id.  Any children are cleared out
		/// and a delete record is added.
		/// </summary>
		/// <param name="id">ID of the record to delete</param>
		/// <returns>The Node of the deleted XmlNode</returns>
		public XmlNode Delete(string id)
		{
			// Calling this with an unknown id first creates the record, then marks it deleted.
			XmlNode rec = SelectRecord(id);
			// If it's a new record, just remove it:
			if (id.StartsWith("*"))
			{
				// A record that was only inserted never reached the repository, so it is dropped
				// instead of getting a delete entry.
				rec.ParentNode.RemoveChild(rec);
			}
			else
			{
				// Clear all children:
				RemoveChildren(rec);
				// and create a new delete record
				XmlElement ele = m_xmlDoc.CreateElement("delete");
				rec.AppendChild(ele);
			}
			return rec;
		}
	}
}
