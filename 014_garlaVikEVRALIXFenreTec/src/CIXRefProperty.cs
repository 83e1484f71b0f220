/*
 * Holds an ordered list of references from one meta object to others and mirrors changes to it in
 * the database through stored procedures. Positions are 1-based sequence numbers (seqno) that map
 * to list index seqno-1. LoadRef fills the list without database calls. AddRef and RemoveRef first
 * run ADOInsertRelation or ADODeleteRelation and only then change the list, and AddRef takes the
 * final position from the procedure's output. WriteXml exports the referenced objects, wrapped in
 * an element named after the property when asked to.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Xml;

namespace garlaVik.EVRALIX.FenreTec
{
	/// <summary>
	/// Summary description for CIXRefProperty.
	/// </summary>
	internal class CIXRefProperty : CIXMetaProperty
	{
		/// <summary>
		/// Referenced objects in seqno order; index 0 holds seqno 1.
		/// </summary>
		ArrayList m_refobjects; //metaObjects
		/// <summary>
		/// Stored and returned as given through RefList; no other member here reads it.
		/// </summary>
		string m_reflist;

		internal CIXRefProperty(IIXMetaObject obj, IIXPropertyDef prop):base(obj, prop)
		{
			m_refobjects = new ArrayList();
		}
		public override IIXMetaObject FindRef(string name)
		{
			foreach (IIXMetaObject oto in m_refobjects)
			{
				if (oto.Name == name)
					return oto;
			}
			return null;
		}
		public override void LoadRef(IIXMetaObject oto, int seqno)
		{
			// A seqno outside 1..Count appends. For example, with three entries, seqno 5 or 0
			// appends as the fourth, while seqno 2 replaces index 1.
			if (seqno <= 0 || seqno > m_refobjects.Count)
			{
				m_refobjects.Add(oto);
			}
			else
			{
				m_refobjects[seqno -1] = oto;
			}
		}

		/// <summary>
		/// ino is -1 for a seqno outside 1..Count, so even Count+1 counts as out of range.
		/// ADOInsertRelation then replaces -1 with the procedure's output or, without a connection,
		/// with Count+1. Example: with two entries, seqno 0 gives ino -1, then 3, and Insert(2)
		/// appends; seqno 1 keeps ino 1 and inserts at the front. The resulting ino must lie in
		/// 1..Count+1 for ArrayList.Insert to accept it.
		/// </summary>
		public override void AddRef(IIXMetaObject oto, int seqno)
		{
			// Ensure seqno is set to suitable
			int ino = (seqno <= 0 || seqno > m_refobjects.Count ? -1 : seqno);
			// Do this in SQL first so that the seqno can be set to a unique value
			ADOInsertRelation(m_object.ID, m_propdef.ID, ref ino, oto.ID);

			// then use the output parameter to add the reference
			m_refobjects.Insert(ino -1, oto);
		}

		public override void RemoveRef(int seqno)
		{
			// seqno is 1-based; the database row is deleted before the entry is taken out of
			// memory, so a failed delete leaves both in place.
			ADODeleteRelation(m_object.ID, m_propdef.ID, seqno);
			m_refobjects.Remove(m_refobjects[seqno -1]);
		}

		
		public override int[] GetRefIds()
		{
			// IDs come out in list order, so ids[0] belongs to seqno 1.
			int[] ids = new Int32[m_refobjects.Count];
			for (int i = 0; i < m_refobjects.Count; i++)
			{
				IIXMetaObject oto = (IIXMetaObject)m_refobjects[i];
				ids[i] = oto.ID;
			}
			return ids;
		}
		/// <summary>
		/// index is 0-based, unlike seqno, and the swap touches only the list, not the database.
		/// </summary>
		internal void ChangeRef(IIXMetaObject oto, int index)
		{
			m_refobjects.RemoveAt(index);
			m_refobjects.Insert(index, oto);
		}
		
		public override IIXMetaObject[] GetRefObjects()
		{
			// Returns a copy, so changing the array does not change the stored references.
			IIXMetaObject[] ret = new IIXMetaObject[m_refobjects.Count];
			m_refobjects.CopyTo(ret, 0);
			return ret;
		}
		public override IIXMetaObject GetRefObject(int seqno) {
			// seqno is 1-based; 0 or a value above Count throws ArgumentOutOfRangeException.
			return ((IIXMetaObject)m_refobjects[seqno -1]);
		}
		
		public override void WriteXml(System.Xml.XmlTextWriter wr, string access, bool accept)
		{	// only write children if there are any valid
			if (m_refobjects.Count <= 0)
				return;  // return (nothing to export)
			// count number of valid references
			ArrayList valids = new ArrayList();
			// Objects that accept the access string are held back to be written together. Rejected
			// objects of an aggregate property are still written at once, with the flag true, at
			// the writer's current position and so outside the wrapper element. Rejected objects
			// of any other property type are dropped.
			foreach (IIXMetaObject oto in m_refobjects)
			{
				if (oto.Accepts(access))
				{
					valids.Add(oto);
				}
				else if (m_propdef.PropertyType == PropType.PropTypeAggregate)
				{	// nested objects have all properties defined
					oto.WriteXml(wr, true, access);
				}
			}
			if (valids.Count > 0)
			{	// add reference (delimiters)
				// With accept false, the valid objects are written without the wrapper element and
				// reftype attribute.
				if (accept)
				{
					wr.WriteStartElement("",  m_propdef.Name, "");
					wr.WriteAttributeString(m_prefix, "reftype", m_namespace,
						(m_propdef.PropertyType == PropType.PropTypeAggregate ? "Aggregate" : "Associate"));
				}
				foreach (IIXMetaObject oto in valids)
				{	
					// Aggregate children are written with the flag true, and other reference types
					// with false.
					oto.WriteXml(wr, m_propdef.PropertyType == PropType.PropTypeAggregate, access);
				}
				if (accept)
					wr.WriteEndElement();
			}
		}

		public override string ToString()
		{
			return m_object.Name + "." + m_propdef.Name;
		}
		public override object Value
		{
			get
			{
				// The getter hands out a copy of the list as an array.
				IIXMetaObject[] ret = new IIXMetaObject[m_refobjects.Count];
				m_refobjects.CopyTo(ret, 0);
				return ret;
			}
			set
			{
				// The value must be an IIXMetaObject[]. The list is replaced without any database
				// call, unlike AddRef and RemoveRef.
				IIXMetaObject[] ret = (IIXMetaObject[])value;
				m_refobjects = new ArrayList(ret);
			}
		}
		public override string RefList
		{
			get
			{
				return m_reflist;
			}
			set
			{
				m_reflist = value;
			}
		}

		// ADO NET Calls 
		internal void ADOInsertRelation(int objidfrom, int propdefid, ref int seqno, int objidto)
		{
			// seqno is both input and result: on return it holds the position the new relation
			// occupies.
			OleDbConnection myConnection = m_object.Connection.Connection;
			if (myConnection == null)
			{
				// Without a database (XML mode) a new reference goes at the end, as the procedure
				// would place it.
				if (seqno < 1) seqno = m_refobjects.Count + 1;
				return;
			}

			OleDbParameter myParams;
			OleDbCommand myCommand = new OleDbCommand("InsertMetaRelation", myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

			myParams = myCommand.Parameters.Add("@objidfrom", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = objidfrom;

			myParams = myCommand.Parameters.Add("@propdefid", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = propdefid;

			// The requested position goes in as @seqnoin, and it is -1 from AddRef when the caller
			// gave no usable seqno. The procedure reports the position it chose in @seqnoout.
			myParams = myCommand.Parameters.Add("@seqnoin", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = seqno;

			OleDbParameter seqnoOut = myCommand.Parameters.Add("@seqnoout", OleDbType.Integer);
			seqnoOut.Direction = ParameterDirection.Output;
			seqnoOut.Value = seqno;

			myParams = myCommand.Parameters.Add("@objidto", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = objidto;


			try
			{
				myCommand.ExecuteNonQuery();
				// Written back into the ref argument so that AddRef inserts at the same position
				// as the database row.
				seqno = (int)seqnoOut.Value;
			}
			catch (Exception e)
			{
				// Database errors are written to the console and passed on to the caller.
				Console.WriteLine("Exception: {0} ", e);
				// process it
				throw;
			}	
			finally
			{
				myCommand.Dispose();
			}
		}

		internal void ADODeleteRelation(int objidfrom, int propdefid, int seqno)
		{
			OleDbConnection myConnection = m_object.Connection.Connection;
			if (myConnection == null) return;//fail silently

			OleDbParameter myParams;

			// The relation row is identified by owner object, property definition and seqno, not
			// by the referenced object.
			OleDbCommand myCommand = new OleDbCommand("DeleteMetaRelation", myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

			myParams = myCommand.Parameters.Add("@objidfrom", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = objidfrom;

			myParams = myCommand.Parameters.Add("@propdefid", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = propdefid;

			myParams = myCommand.Parameters.Add("@seqno", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = seqno;

			try
			{
				myCommand.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception: {0} ", e);
				// process it
				throw;
			}
			finally
			{
				myCommand.Dispose();
			}
		}

		internal override void ADOInsert()
		{
			OleDbConnection myConnection = m_object.Connection.Connection;
			if (myConnection == null) return;//fail silently

			OleDbParameter myParams;
			// Unlike the enum property, no value parameter is sent; the references themselves are
			// stored as relation rows by ADOInsertRelation.
			OleDbCommand myCommand = new OleDbCommand("InsertMetaProperty", myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

			OleDbParameter propidOut = myCommand.Parameters.Add("@propid", OleDbType.Integer);
			propidOut.Direction = ParameterDirection.Output;
			propidOut.Value = m_propid;

			myParams = myCommand.Parameters.Add("@objid", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = m_object.ID;

			myParams = myCommand.Parameters.Add("@propdefid", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = m_propdef.ID;

			try
			{
				myCommand.ExecuteNonQuery();
				// The new row id becomes m_propid, the key that ADOUpdate sends.
				m_propid = (int)propidOut.Value;
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception: {0} ", e);
				// process it
				throw;
			}
			finally
			{
				myCommand.Dispose();
			}
		}

		internal override void ADOUpdate()
		{
			OleDbConnection myConnection = m_object.Connection.Connection;
			if (myConnection == null) return;//fail silently

			OleDbParameter myParams;
			// Only @propid is passed; no value slots are sent for a reference property.
			OleDbCommand myCommand = new OleDbCommand("UpdateMetaProperty", myConnection);
			myCommand.CommandType = CommandType.StoredProcedure;

			myParams = myCommand.Parameters.Add("@propid", OleDbType.Integer);
			myParams.Direction = ParameterDirection.Input;
			myParams.Value = m_propid;

			try
			{
				myCommand.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception: {0} ", e);
				// process it
				throw;
			}
			finally
			{
				myCommand.Dispose();
			}
		}

		internal override void ADODelete()
		{
		}

	}
}
