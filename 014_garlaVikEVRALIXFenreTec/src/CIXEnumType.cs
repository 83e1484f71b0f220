/*
 * Holds a named enumeration (a numeric id, a type tag and a sorted map from value names to
 * integers) and stores it through stored procedures on the OleDb connection of a
 * CIXMetaConnection. Save and Insert choose the procedure from the id. Id 0 means the type is not
 * yet stored, so it is inserted and the new id is read back. Otherwise the row is updated or
 * inserted under the given id. After the header row is written, ClearEnumValues runs for the id
 * and each entry of m_values is inserted again, so the stored value rows follow the in-memory
 * list. The static helpers convert the type tag to and from its stored text.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;

namespace garlaVik.EVRALIX.FenreTec
{
	public class CIXEnumType : IIXEnumType
	{
		internal string  m_name;
		internal int     m_enumid;
		internal EnumType m_type;
		/// <summary>
		/// Keyed by value name, so the index-based GetKey and GetValue follow key sort order, not
		/// the order of Add calls.
		/// </summary>
		internal SortedList m_values;
		internal CIXMetaConnection m_conn;

		/// <summary>
		/// Any tag other than Integer or Byte, EnumTypeNone included, becomes "*", which
		/// EnumTypeFromText turns back into EnumTypeNone.
		/// </summary>
		public static string EnumTypeText(EnumType et)
		{
			switch(et)
			{
				case EnumType.EnumTypeInteger:
					return "Integer";
				case EnumType.EnumTypeByte:
					return "Byte";
				default:
					return "*";
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive. Any other text, including null, yields
		/// EnumTypeNone.
		/// </summary>
		public static EnumType EnumTypeFromText(string s)
		{
			switch(s)
			{
				case "Integer":
					return EnumType.EnumTypeInteger;
				case "Byte":
					return EnumType.EnumTypeByte;
				default:
					return EnumType.EnumTypeNone;
			}
		}

		/// <summary>
		/// Id 0 marks the instance as not yet stored, which Save and Insert rely on.
		/// </summary>
		public CIXEnumType(CIXMetaConnection conn)
		{
			m_values = new SortedList();
			m_conn   = conn;
			m_type   = EnumType.EnumTypeInteger;
			m_enumid = 0;
			m_name   = "[new]";
		}

		/// <summary>
		/// Leaves m_conn null, while the GUID property and every database method read it.
		/// </summary>
		public CIXEnumType()
		{
			m_values = new SortedList();
			m_conn   = null;
			m_type   = EnumType.EnumTypeInteger;
			m_enumid = 0;
			m_name   = "[new]";
		}

		public System.Guid GUID
		{
			get
			{
				// Reads the last four bytes of the connection's ClassGUID note as a big-endian
				// integer, adds 2*id+1, and writes the sum back. An empty note gives a random
				// base, so the result then differs on each read. Example: id 3 with trailing bytes
				// 00 00 00 10 gives r = 7 + 16 = 23, stored as 00 00 00 17. CIXMetaClass adds an
				// even 2*id instead, so on the same base an enum GUID and a class GUID differ in
				// their last bit.
				string s = m_conn.GetNote("ClassGUID");
				Guid iguid = (s == "") ? Guid.NewGuid() : new Guid(s);
				byte[] ussr = iguid.ToByteArray();
				int r = 2 * m_enumid + 1 + ussr[15] + (ussr[14] << 8) + (ussr[13] << 16) + (ussr[12] << 24);
				ussr[12] = (byte)((r & 0xff000000) >> 24);
				ussr[13] = (byte)((r & 0x00ff0000) >> 16);
				ussr[14] = (byte)((r & 0x0000ff00) >> 8);
				ussr[15] = (byte)((r & 0x000000ff));

				return new Guid(ussr);

			}
		}

		public int Count
		{
			get{ return m_values.Count; }
		}

		public bool Contains(string key)
		{
			return m_values.ContainsKey(key);
		}

		/// <summary>
		/// Index counts positions in key sort order. For keys "b" and "a", index 0 is "a".
		/// </summary>
		public string GetKey(int index)
		{
			return (string) m_values.GetKeyList()[index];
		}

		public int GetValue(int index)
		{
			return (int) m_values.GetValueList()[index];
		}

		/// <summary>
		/// Scans the sorted keys with Equals and returns the value at the same position. Returns -1
		/// when the key is absent.
		/// </summary>
		public int GetValue(string key)
		{
			int i = 0;
			foreach(string val in m_values.Keys)
			{
				if (val.Equals(key)) return (int) m_values.GetValueList()[i];
				i++;
			}
			return -1;
		}

		public string Name
		{
			get{ return m_name; }
			set{ m_name = value; }
		}

		public int ID
		{
			get{ return m_enumid; }
			set{ m_enumid = value; }
		}

		public EnumType Type
		{
			get{ return m_type; }
			set{ m_type = value; }
		}

		/// <summary>
		/// The getter casts the stored object to int, so a key that is absent throws. The setter
		/// adds or overwrites without the "_1" renaming that Add applies.
		/// </summary>
		public int this[string key]
		{
			get{ return (int) m_values[key]; }
			set{ m_values[key] = value; }
		}

		/// <summary>
		/// Ids are compared only when both are non-zero, so an unsaved type with id 0 matches a
		/// stored one that has the same type and name. The value lists are not compared.
		/// </summary>
		public bool IsEqual(IIXEnumType iet)
		{
			if ((m_enumid != iet.ID) && (m_enumid != 0) && (iet.ID != 0))
			{
				return false;
			}
			if (m_type != iet.Type)
			{
				return false;
			}
			if (m_name != iet.Name)
			{
				return false;
			}
			return true;
		}

		public void Add(string key, int value)
		{
			// A duplicate key is renamed once with "_1". If that name is also taken,
			// SortedList.Add throws ArgumentException.
			if (m_values.ContainsKey(key)) key = key+"_1";
			m_values.Add(key, value);
		}

		public void Remove(string key)
		{
			m_values.Remove(key);
		}

		public override string ToString()
		{
			return m_name;
		}

		/// <summary>
		/// The copy receives the name and type only. Its id is 0 and its value list is empty, so
		/// saving it inserts a new record.
		/// </summary>
		public IIXEnumType Clone()
		{
			CIXEnumType et = new CIXEnumType(m_conn);
			et.Name = m_name;
			et.Type = m_type;

			return (IIXEnumType) et;
		}

		public void Save()
		{
			if (m_enumid == 0)
			{
				ADOInsert();
			}
			else
			{
				ADOUpdate();
			}
		}

		/// <summary>
		/// Unlike Save, a non-zero id here inserts a new row under that id through InsertEnumTypeId
		/// instead of updating.
		/// </summary>
		public void Insert()
		{
			if (m_enumid == 0)
			{
				ADOInsert();
			}
			else
			{
				ADOInsertId();
			}
		}

		public void Delete()
		{
			ADODelete();
		}

		internal void ADOInsert()
		{
			OleDbConnection conn = m_conn.Connection;
			// With a null connection nothing is written and m_enumid stays 0.
			if (conn == null) return;
			OleDbCommand cmd  = new OleDbCommand("InsertEnumType", conn);
			OleDbParameter pm;
			OleDbParameter pmid;

			cmd.CommandType = CommandType.StoredProcedure;

			// The procedure returns the id it assigns through this output parameter. The id is
			// copied to m_enumid before the value rows are written, because those rows carry it.
			pmid           = cmd.Parameters.Add("@enumid", OleDbType.Integer);
			pmid.Direction = ParameterDirection.Output;
			pmid.Value     = 0;

			pm           = cmd.Parameters.Add("@name", OleDbType.VarWChar, 50);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_name;

			pm           = cmd.Parameters.Add("@type", OleDbType.Integer);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_type;

			try
			{
				cmd.ExecuteNonQuery();
				m_enumid     = (int) pmid.Value;

				// Clearing first keeps the stored rows from holding names that were removed from
				// m_values. ADOInsertId and ADOUpdate repeat this step.
				ADOClearEnumValues(m_conn);
				foreach (string key in m_values.Keys)
				{
					ADOInsertEnumValue(m_conn, key, (m_values[key]));
				}

			}
			catch(Exception e)
			{
				// Prints the exception and rethrows it. The command is disposed in finally on both
				// paths.
				System.Console.WriteLine("Exception: {0} ",e);
				throw;
			}
			finally
			{
				cmd.Dispose();
			}
		}

		internal void ADOInsertId()
		{
			OleDbConnection conn = m_conn.Connection;
			if (conn == null) return;
			OleDbCommand cmd;
			OleDbParameter pm;
			cmd = new OleDbCommand("InsertEnumTypeId", conn);
			cmd.CommandType = CommandType.StoredProcedure;

			pm           = cmd.Parameters.Add("@enumid", OleDbType.Integer);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_enumid;

			pm           = cmd.Parameters.Add("@name", OleDbType.VarWChar, 50);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_name;

			pm           = cmd.Parameters.Add("@type", OleDbType.Integer);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_type;

			try
			{
				cmd.ExecuteNonQuery();
				ADOClearEnumValues(m_conn);
				foreach (string key in m_values.Keys)
				{
					ADOInsertEnumValue(m_conn, key, (m_values[key]));
				}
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

		internal void ADOUpdate()
		{
			OleDbConnection conn = m_conn.Connection;
			if (conn == null) return;
			OleDbCommand cmd;
			OleDbParameter pm;
			cmd = new OleDbCommand("UpdateEnumType", conn);
			cmd.CommandType = CommandType.StoredProcedure;

			pm           = cmd.Parameters.Add("@enumid", OleDbType.Integer);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_enumid;

			pm           = cmd.Parameters.Add("@name", OleDbType.VarWChar, 50);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_name;

			pm           = cmd.Parameters.Add("@type", OleDbType.Integer);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_type;

			try
			{
				cmd.ExecuteNonQuery();
				ADOClearEnumValues(m_conn);
				foreach (string key in m_values.Keys)
				{
					ADOInsertEnumValue(m_conn, key, (m_values[key]));
				}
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

		internal  void ADODelete()
		{
			OleDbConnection conn = m_conn.Connection;
			if (conn == null) return;
			OleDbCommand cmd;
			OleDbParameter pm;
			cmd = new OleDbCommand("DeleteEnumType", conn);
			cmd.CommandType = CommandType.StoredProcedure;

			pm           = cmd.Parameters.Add("@enumid", OleDbType.Integer);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_enumid;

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
		/// Runs ClearEnumValues with this instance's m_enumid.
		/// </summary>
		public void ADOClearEnumValues(CIXMetaConnection conn)
		{
			if (conn.Connection == null) return;

			OleDbCommand cmd;
			OleDbParameter pm;
			cmd = new OleDbCommand("ClearEnumValues", conn.Connection);
			cmd.CommandType = CommandType.StoredProcedure;

			pm           = cmd.Parameters.Add("@enumid", OleDbType.Integer);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_enumid;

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

		public void ADOInsertEnumValue(CIXMetaConnection conn, string name, object value)
		{
			if (m_conn.Connection == null)
			{
				return;
			}

			OleDbCommand cmd;
			OleDbParameter pm;
			cmd = new OleDbCommand("InsertEnumValue", conn.Connection);
			cmd.CommandType = CommandType.StoredProcedure;

			pm           = cmd.Parameters.Add("@enumid", OleDbType.Integer);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = m_enumid;

			pm           = cmd.Parameters.Add("@name", OleDbType.VarWChar, 50);
			pm.Direction = ParameterDirection.Input;
			pm.Value     = name;

			pm           = cmd.Parameters.Add("@ivalue", OleDbType.Integer);
			pm.Direction = ParameterDirection.Input;
			// Only one value column carries data. Integer types store the value in @ivalue and
			// leave @cvalue empty. Byte types store the value as text in @cvalue and put 0 in
			// @ivalue. Any other type stores 0 and "".
			int i        = (m_type == EnumType.EnumTypeInteger) ? (int)value : 0;
			pm.Value     = i;

			pm           = cmd.Parameters.Add("@cvalue", OleDbType.VarWChar, 50);
			pm.Direction = ParameterDirection.Input;
			string s     = (m_type == EnumType.EnumTypeByte) ? value.ToString() : "";
			pm.Value     = s;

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
