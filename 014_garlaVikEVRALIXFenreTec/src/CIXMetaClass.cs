/*
 * Describes a meta class: an id, a name with spaces turned into underscores, a description, and an
 * ordered list of property definitions, with lookups, counts by property type and related-class
 * queries over that list. The class row is written through stored procedures chosen by the id. Id
 * 0 means insert and take the new id from an output parameter, as for enum types. AddPropertyDef
 * and RemovePropertyDef store each definition through the definition's own Insert or Delete and
 * keep the list ordered by SeqNo. RefreshPropDefs reorders the loaded definitions to follow the
 * seqno order stored in the database.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	[ComVisible(true)]
	[Guid("2E6F1F1C-94E7-4087-9A4B-BA615BE330BD")]
	internal class CIXMetaClass : IIXMetaClass
	{
		private int       m_classid;
		private string    m_name;
		private string    m_description;
		/// <summary>
		/// Position i is meant to hold the definition with SeqNo i+1. AddPropertyDef inserts at
		/// SeqNo-1, and RemovePropertyDef renumbers to keep this.
		/// </summary>
		private ArrayList m_propdefs;
		private CIXMetaConnection m_conn;

		internal CIXMetaClass(CIXMetaConnection conn)
		{
			m_conn        = conn;
			m_propdefs    = new ArrayList();
			m_description = "";
			m_name        = "[new]";
			m_classid     = 0;
		}


		public IIXMetaClass Clone()
		{
			CIXMetaClass imc = new CIXMetaClass(m_conn);
			imc.Name        = m_name;
			imc.Description = m_description;

			return imc;
		}

		/// <summary>
		/// Ids are compared only when both are non-zero, so an unsaved class matches a stored one
		/// that has the same name and description.
		/// </summary>
		public bool IsEqual(IIXMetaClass imc)
		{
			if ((m_classid != imc.ID) && (m_classid != 0) && (imc.ID != 0))
			{
				return false;
			}
			if (m_name != imc.Name)
			{
				return false;
			}
			if (m_description != imc.Description)
			{
				return false;
			}

			return true;
		}

		public IIXPropertyDef this[int index]
		{
			get{ return (IIXPropertyDef) m_propdefs[index]; }
		}

		/// <summary>
		/// Returns the first definition with that exact name, or null. FindByName does the same.
		/// </summary>
		public IIXPropertyDef this[string name]
		{
			get
			{
				foreach (IIXPropertyDef ipd in m_propdefs)
				{
					if (ipd.Name == name) return ipd;
				}
				return null;
			}
		}


		/// <summary>
		/// True when no definition is an aggregate, and so also for a class with no definitions.
		/// </summary>
		public bool IsLeaf()
		{
			foreach(IIXPropertyDef ipd in m_propdefs)
			{
				if (ipd.PropertyType == PropType.PropTypeAggregate) return false;
			}
			return true;
		}

		public Guid GUID
		{
			get
			{
				// Same scheme as CIXEnumType.GUID, but the offset is the even 2*id. Example: id 3
				// with trailing bytes 00 00 00 10 gives 6 + 16 = 22, stored as 00 00 00 16.
				string s = m_conn.GetNote("ClassGUID");
				Guid iguid = (s == "") ? Guid.NewGuid() : new Guid(s);
				byte[] ussr = iguid.ToByteArray();
				int r = 2 * m_classid + ussr[15] + (ussr[14] << 8) + (ussr[13] << 16) + (ussr[12] << 24);
				ussr[12] = (byte)((r & 0xff000000) >> 24);
				ussr[13] = (byte)((r & 0x00ff0000) >> 16);
				ussr[14] = (byte)((r & 0x0000ff00) >> 8);
				ussr[15] = (byte)((r & 0x000000ff));

				return new Guid(ussr);
			}
		}
 
		public int ValueCount
		{
			get
			{
				int count = 0;
				foreach (IIXPropertyDef ipd in m_propdefs)
				{
					if (ipd.IsValue()) count++;
				}
				return count;
			}
		}

		public int AggregateCount
		{
			get
			{
				int count = 0;
				foreach (IIXPropertyDef ipd in m_propdefs)
				{
					if (ipd.PropertyType == PropType.PropTypeAggregate) count++;
				}
				return count;
			}
		}

		public int AssociateCount
		{
			get
			{
				int count = 0;
				foreach (IIXPropertyDef ipd in m_propdefs)
				{
					if (ipd.PropertyType == PropType.PropTypeAssociate) count++;
				}
				return count;
			}
		}

		public IIXPropertyDef FindById(int id)
		{
			foreach (IIXPropertyDef ipd in m_propdefs)
			{
				if (ipd.ID == id) return ipd;
			}
			return null;
		}

		public IIXPropertyDef FindByName(string name)
		{
			foreach (IIXPropertyDef ipd in m_propdefs)
			{
				if (ipd.Name == name) return ipd;
			}
			return null;
		}

		public CIXMetaConnection Connection
		{
			get{ return m_conn; }
		}

		public int ID
		{
			get{ return m_classid; }
			set{ m_classid = value; }
		}


		public string Name
		{
			get{ return m_name; }
			set
			{
				m_name = value;
				// Every assignment, including the one in Clone, turns spaces into underscores, so
				// "My Class" becomes "My_Class".
				m_name = m_name.Replace(' ', '_');
			}
		}

		public string Description
		{
			get{ return m_description; }
			set{ m_description = value; }
		}

		public int PropertyCount
		{
			get{ return m_propdefs.Count; }
		}

		/// <summary>
		/// Both bounds are inclusive and follow the numeric order of the PropType values. Order
		/// within the result follows m_propdefs.
		/// </summary>
		public IIXPropertyDef[] GetPropertyDefs(PropType ptlower, PropType ptupper)
		{
			ArrayList al = new ArrayList();
			foreach(IIXPropertyDef ipd in m_propdefs)
			{
				PropType pt = ipd.PropertyType;
				if ((pt >= ptlower) && (pt <= ptupper))
				{
					al.Add(ipd);
				}
			}

			IIXPropertyDef[] retipd = new IIXPropertyDef[al.Count];
			al.CopyTo(retipd, 0);

			return retipd;
		}

		/// <summary>
		/// Appends without touching the database. This fills the list from rows already stored,
		/// whereas AddPropertyDef creates new ones.
		/// </summary>
		public void LoadPropertyDef(IIXPropertyDef ipdef)
		{
			m_propdefs.Add(ipdef);
		}

		public void AddPropertyDef(IIXPropertyDef ipdef)
		{
			try
			{
				// An empty name becomes "NewProperty". A taken name gets "_1" once, and the new
				// name is not checked again.
				if (ipdef.Name == "")
				{
					ipdef.Name = "NewProperty";
				}
				if (ExistsPropertyDef(ipdef.Name))
				{
					ipdef.Name = ipdef.Name + "_1";
				}
				// Insert has to set SeqNo before the list insert, since the position SeqNo-1 comes
				// from it. Exceptions from either step are printed and not rethrown, so the caller
				// gets no error.
				ipdef.Insert();
				m_propdefs.Insert(ipdef.SeqNo - 1, ipdef);
			}
			catch(Exception e)
			{
				System.Console.WriteLine("Exception: {0} ",e);
			}

		}


		public void RemovePropertyDef(IIXPropertyDef ipdef)
		{
			try
			{
				// After removal, the remaining definitions are renumbered 1..n in list order. For
				// a list of 4, removing the second leaves SeqNo 1, 2, 3.
				ipdef.Delete();
				m_propdefs.Remove(ipdef);

				int seqno = 1;
				foreach (IIXPropertyDef ipd in m_propdefs)
				{
					ipd.SeqNo = seqno;
					seqno ++;
				}
			}
			catch(Exception e)
			{
				System.Console.WriteLine("Exception: {0} ",e);
			}
		}

		public bool ExistsPropertyDef(string name)
		{
			foreach (IIXPropertyDef ipd in m_propdefs)
			{
				if (ipd.Name == name) return true;
			}
			return false;
		}

		/// <summary>
		/// Tries name_1 up to name_1000 and returns the first one no definition uses. If all are
		/// taken, the current date and time text is appended instead.
		/// </summary>
		public string GetUniquePropertyDefName()
		{
			string upname = m_name + "_";
			for(int i = 1; i <= 1000; i++)
			{
				string test = upname + i.ToString();
				if (ExistsPropertyDef(test) == false)
				{
					return test;
				}
			}
			return upname + DateTime.Now.ToString();
		}


		public IIXMetaClass[] GetRelatedMetaClasses(PropType pt)
		{
			ArrayList al = new ArrayList();
			foreach (IIXPropertyDef ipd in m_propdefs)
			{
				if (ipd.PropertyType == pt)
				{
					al.Add(ipd.RelatedMetaClass);
				}
			}

			IIXMetaClass[] rcs = new IIXMetaClass[al.Count];
			al.CopyTo(rcs, 0);

			return rcs;
		}

		/// <summary>
		/// Returns the first aggregate definition whose related class has imc's id, or null.
		/// </summary>
		public IIXPropertyDef GetAggregatePropertyDef (IIXMetaClass imc)
		{
			foreach (IIXPropertyDef ipd in m_propdefs)
			{
				if (ipd.PropertyType == PropType.PropTypeAggregate
					&& (ipd.RelatedMetaClass.ID == imc.ID)
					)
				{
					return ipd;
				}
			}

			return null;
		}

		/// <summary>
		/// True when some associate definition points to a class with imc's id.
		/// </summary>
		public bool AllowAssociate(IIXMetaClass imc)
		{
			foreach (IIXPropertyDef ipd in m_propdefs)
			{
				if (ipd.PropertyType == PropType.PropTypeAssociate
					&& (ipd.RelatedMetaClass.ID == imc.ID)
					)
				{
					return true;
				}
			}

			return false;
		}

		public override string ToString()
		{
			return m_name;
		}

		public void Save()
		{
			if (m_classid == 0)
			{
				ADOInsert();
			}
			else
			{
				ADOUpdate();
			}
		}




		public void Delete()
		{
			ADODelete();
		}

		public void Insert()
		{
			if (m_classid == 0)
			{
				ADOInsert();
			}
			else
			{
				ADOInsertId();
			}
		}

		public void RefreshPropDefs()
		{
			// Reads this class's stored (propdefid, seqno) rows in seqno order. The list is
			// rebuilt from the definitions already loaded, each found by FindById, so an id
			// missing from the current list adds null.
			string restrict = "select \"propdefid\",\"seqno\" from ¤SXRPD where \"classid\" =" 
				+ m_classid.ToString() + " order by \"seqno\"";

			OleDbCommand     cmd = m_conn.GetCommand(restrict);
			OleDbDataReader  dr = cmd.ExecuteReader();
			ArrayList al = new ArrayList();
			while (dr.Read())
			{
				int id = Convert.ToInt32(dr.GetValue(0));
				int seqno = Convert.ToInt32(dr.GetValue(1));
				IIXPropertyDef ipd = FindById(id);
				al.Add(ipd);
			}
			dr.Close();
			// The old list is replaced only after all rows have been read and the reader is
			// closed.
			m_propdefs = al;
			cmd.Dispose();
		} 
         
		internal void ADOInsert()
		{
			OleDbConnection conn = m_conn.Connection;
			if (conn == null) return;
			OleDbCommand     cmd = new OleDbCommand("InsertClassDef", conn);
			OleDbParameter   pm;
  
			cmd.CommandType = CommandType.StoredProcedure;

			pm           = cmd.Parameters.Add("@classid", OleDbType.Integer);
			pm.Direction = ParameterDirection.Output;
			pm.Value     = m_classid;

			pm           = cmd.Parameters.Add("@Name", OleDbType.VarWChar, 50);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_name;

			pm           = cmd.Parameters.Add("@Description", OleDbType.VarWChar, 255);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_description;

			try
			{
				cmd.ExecuteNonQuery();
				// The id assigned by the procedure is read back from the output parameter.
				m_classid = (int) cmd.Parameters["@classid"].Value;
			}
			catch(Exception e)
			{
				System.Console.WriteLine("Exception: {0} ",e);
				throw;
			}
			finally
			{
				cmd.Dispose();
			}
		} 
          
		/// <summary>
		/// Writes the class row under its existing non-zero id through InsertClassDefId.
		/// </summary>
		internal void ADOInsertId()
		{
			OleDbConnection conn = m_conn.Connection;
			if (conn == null) return;
			OleDbCommand     cmd = new OleDbCommand("InsertClassDefId", conn);
			OleDbParameter   pm;
 
			cmd.CommandType = CommandType.StoredProcedure;

			pm           = cmd.Parameters.Add("@classid", OleDbType.Integer);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_classid;

			pm           = cmd.Parameters.Add("@Name", OleDbType.VarWChar, 50);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_name;

			pm           = cmd.Parameters.Add("@Description", OleDbType.VarWChar, 255);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_description;

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				System.Console.WriteLine("Exception: {0} ",e);
				throw;
			}
			finally
			{
				cmd.Dispose();
			}
		} 
           
		internal  void ADOUpdate()
		{
			// Unlike the other database methods, this one does not check for a null connection. An
			// update error is printed and not rethrown.
			OleDbConnection conn = m_conn.Connection;

			OleDbCommand     cmd = new OleDbCommand("UpdateClassDef", conn);
			OleDbParameter   pm;
  
			cmd.CommandType = CommandType.StoredProcedure;

			pm           = cmd.Parameters.Add("@classid", OleDbType.Integer);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_classid;

			pm           = cmd.Parameters.Add("@Name", OleDbType.VarWChar, 50);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_name;

			pm           = cmd.Parameters.Add("@Description", OleDbType.VarWChar, 255);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_description;

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				System.Console.WriteLine("Exception: {0} ",e);
			}
			cmd.Dispose();
		} 
           
		private void ADODelete()
		{
			OleDbConnection conn = m_conn.Connection;
			if (conn == null) return;
			OleDbCommand     cmd = new OleDbCommand("DeleteClassDef", conn);
			OleDbParameter   pm;
  
			cmd.CommandType = CommandType.StoredProcedure;

			pm           = cmd.Parameters.Add("@classid", OleDbType.Integer);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_classid;

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				System.Console.WriteLine("Exception: {0} ",e);
				throw;
			}
			finally
			{
				cmd.Dispose();
			}
		} 

		/// <summary>
		/// Runs DeleteAllPropertyDefs with this class's id and leaves m_propdefs unchanged.
		/// </summary>
		private void ADODeleteAllPropertyDefs()
		{
			OleDbConnection conn = m_conn.Connection;
			if (conn == null) return;

			OleDbCommand     cmd = new OleDbCommand("DeleteAllPropertyDefs", conn);
			OleDbParameter   pm;
  
			cmd.CommandType = CommandType.StoredProcedure;

			pm           = cmd.Parameters.Add("@classid", OleDbType.Integer);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_classid;

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				System.Console.WriteLine("Exception: {0} ",e);
				throw;
			}
			finally
			{
				cmd.Dispose();
			}
		} 
    }
}
