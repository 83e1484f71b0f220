/*
 * Keeps an in-memory catalogue of meta classes and enum types, loaded from repository tables
 * through the owning CIXMetaConnection and written back through each item's own Insert and Delete.
 * Load fills both hashtables in dependency order: classes, then enum types, then enum values, then
 * property definitions, which are linked to the classes and enum types already loaded. The Add and
 * Remove methods keep the hashtables in step with the database, and the string-based overloads
 * resolve names to items first. GetRootMetaClasses derives and caches the classes that no other
 * class aggregates, and Clear drops both tables and that cache.
 */
using System;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Collections;
namespace garlaVik.EVRALIX.FenreTec
{
	[ System.Runtime.InteropServices.Guid("09E08F62-9B51-418f-9032-80DED1D5A4B2")]
	[ System.Runtime.InteropServices.ComVisible(true)]
	public class CIXMetaClassStore : IIXMetaClassStore
	{
		// Constants
		static string sqlMetaClasses = "SELECT \"classid\", \"name\",\"descriptio\" FROM ¤SXRCD order by \"name\"";
		static string sqlPropertyDefs = "SELECT \"propdefid\",\"classid\",\"seqno\",\"name\",\"descriptio\",\"type\",\"classrefid\",\"enumid\" FROM ¤SXRPD ORDER BY \"classid\",\"seqno\",\"name\"";
		static string sqlEnumTypes = "SELECT \"enumid\",\"name\",\"type\" FROM ¤SXRET ORDER BY \"name\"";
		/// <summary>
		/// Enum values are ordered by enumid so each type's values are added together.
		/// </summary>
		static string sqlEnumValues = "SELECT \"enumid\",\"name\",\"ivalue\" FROM ¤SXREV ORDER BY \"enumid\",\"name\"";
		// Private members
		internal CIXMetaConnection m_conn;

		/// <summary>
		/// Keyed by class ID (boxed int), so this[int] finds a class directly while name lookups
		/// scan every value.
		/// </summary>
		internal Hashtable m_metaclasses;
		internal Hashtable m_enumtypes;
		/// <summary>
		/// Cache for GetRootMetaClasses. An empty array means it has not been computed, so a store
		/// with no root classes recomputes on every call.
		/// </summary>
		internal IIXMetaClass[] m_rootclasses = new IIXMetaClass[0];
		// Constructor

		internal CIXMetaClassStore(CIXMetaConnection conn) 
		{
			m_metaclasses = new Hashtable();
			m_enumtypes = new Hashtable();
			m_conn = conn;

		}
		public IIXMetaClass this[int id]
		{
			get 
			{
				// A Hashtable returns null for a missing key, so an unknown ID yields null rather
				// than an exception.
				return (IIXMetaClass)m_metaclasses[id];
			}
		}
		public IIXMetaClass this[String name]
		{
			get 
			{
				// Linear scan that returns the first class with a matching name, the same search
				// as FindMetaClass.
				foreach (IIXMetaClass im in m_metaclasses.Values) 
				{
					if (im.Name == name)
						return im;
				}
				return null;
			}
		}
		public IIXMetaClass CreateMetaClass()
		{
			// The new class gets a placeholder name from GetUniqueMetaClassName. Load overwrites
			// it with the stored name.
			IIXMetaClass imc = new CIXMetaClass(this.m_conn);
			imc.Name = GetUniqueMetaClassName();
			return imc;
		}

		public IIXPropertyDef CreatePropertyDef(IIXMetaClass imc)
		{
			return new CIXPropertyDef(imc);
		}

		/// <summary>
		/// A clashing name is replaced before Insert, so the stored name can differ from the one
		/// requested. A failure is written to the console and passed on to the caller.
		/// </summary>
		public void AddMetaClass(IIXMetaClass imc) 
		{
			try 
			{
				// The check runs against the in-memory table only, so a name that exists only in
				// the database is not detected here.
				if (this.ExistsMetaClass(imc.Name)) 
				{
					imc.Name = this.GetUniqueMetaClassName();
				}
				imc.Insert();
				// Keyed by the ID the class holds after Insert. A duplicate ID makes Hashtable.Add
				// throw, which is logged and rethrown.
				m_metaclasses.Add(imc.ID, imc);
			} 
			catch(Exception e) 
			{
				Console.WriteLine("Exception: {0} ",e);
				throw;
			}
		}
		/// <summary>
		/// Returns false when the name is already present and true when the class was added; a
		/// failed add throws.
		/// </summary>
		public bool AddMetaClass(string classname) 
		{
			if (ExistsMetaClass(classname)) 
			{
				return false;
			}
			IIXMetaClass imc = new CIXMetaClass(this.m_conn);
			imc.Name = classname;
			AddMetaClass(imc);
			return true;
		}

		public bool ExistsMetaClass(string name) 
		{
			return FindMetaClass(name) != null;
		}

		public IIXMetaClass FindMetaClass(string name) 
		{
			foreach (IIXMetaClass im in m_metaclasses.Values) 
			{
				if (im.Name == name)
					return im;
			}
			return null;
		}

		public string GetUniqueMetaClassName() 
		{
			string prefix = "MetaClass_";
			// Tries MetaClass_1 up to MetaClass_1000 in order. If MetaClass_1 and MetaClass_2
			// exist, MetaClass_3 is returned.
			for (int i = 1; i <= 1000; i++) 
			{
				string name = prefix + i.ToString();
				if (!ExistsMetaClass(name))
					return name;
			}
			// Reached only when all 1000 numbered names are taken. The suffix is the current
			// date-time text.
			return prefix + DateTime.Now.ToString();
		}

		public void RemoveMetaClass(IIXMetaClass imc) 
		{
			try 
			{
				// The database row is deleted first. If Delete throws, the entry stays in the
				// table and the exception is only logged, so the caller cannot tell the removal
				// failed.
				imc.Delete();
				m_metaclasses.Remove(imc.ID);
			}
			catch(Exception e) 
			{
				Console.WriteLine("Exception: {0} ",e);   
			}
		}

		public IIXMetaClass[] GetMetaClasses()
		{
			// Returns a snapshot copy in Hashtable order, not in the name order used by the load
			// query.
			IIXMetaClass[] result = new IIXMetaClass[m_metaclasses.Values.Count];
			m_metaclasses.Values.CopyTo(result, 0);
			return result;
		}
		public bool IsRootMetaClass(IIXMetaClass imc)
		{
			IIXMetaClass[] arr = GetRootMetaClasses();
			foreach (IIXMetaClass im in arr) 
			{
				// Compared by ID, not by reference, against the cached root list.
				if (imc.ID == im.ID) 
				{
					return true;
				}
			}
			return false;
		}
		public IIXMetaClass[] GetRootMetaClasses() 
		{

			// A cached result is returned until Clear resets it. Adding or removing classes does
			// not refresh it.
			if (m_rootclasses.Length > 0) 
			{
				return m_rootclasses;
			}
			Hashtable sib = new Hashtable();
			foreach (IIXMetaClass imc in m_metaclasses.Values) 
			{
				IIXMetaClass[] arr = imc.GetRelatedMetaClasses(PropType.PropTypeAggregate);
				foreach (IIXMetaClass child in arr) 
				{
					// A class that aggregates itself is ignored, so self-aggregation alone does
					// not stop a class from being a root.
					if (imc.ID != child.ID && !sib.Contains(child.ID)) 
					{
						sib.Add(child.ID, child);
					}
				}
			}
			ArrayList List = new ArrayList();
			foreach (IIXMetaClass imc in this.m_metaclasses.Values) 
			{
				// Example: A aggregates B and B aggregates C, so the roots are A plus any class
				// that no other class aggregates.
				if (!sib.Contains(imc.ID)) 
				{
					List.Add(imc);
				}
			}
			m_rootclasses = new IIXMetaClass[List.Count];
			List.CopyTo(m_rootclasses);
			return m_rootclasses;
		}
		public  IIXEnumType[] GetEnumTypes() 
		{
			IIXEnumType[] result = new IIXEnumType[m_enumtypes.Values.Count];
			m_enumtypes.Values.CopyTo(result, 0);
			return result;
		}
		public IIXEnumType GetEnumType(int id) 
		{
			// Returns null for an unknown ID.
			return (IIXEnumType)m_enumtypes[id];
		}

		public IIXEnumType GetEnumType(string name) 
		{
			foreach (IIXEnumType ie in m_enumtypes.Values) {
				if (ie.Name == name)
					return ie;
			}
			return null;
		}
		public int GetEnumValue(string enumName, string valueName) 
		{
			IIXEnumType et = GetEnumType(enumName);
			if (et != null) 
			{
				return et.GetValue(valueName);
			}
			// -2 is returned only when the enum type name is unknown. Otherwise the result comes
			// from the enum type's own GetValue.
			return -2;
		}

		public IIXEnumType CreateEnumType() 
		{
			return new CIXEnumType(m_conn);
		}
		public void AddEnumType(IIXEnumType iet) 
		{
			try
			{
				if (ExistsEnumType(iet.Name)) 
				{
					// A clash is resolved by appending "_1" once. For example, a new "Color" is
					// stored as "Color_1".
					iet.Name += "_1";
				}
				iet.Insert();
				m_enumtypes.Add(iet.ID, iet);
			} 
			catch(Exception e) 
			{
				// Unlike AddMetaClass, failures here are logged and swallowed, so the caller is
				// not told that the type was neither inserted nor added.
				Console.WriteLine("Exception: {0} ",e);   
			}
		}
		public void RemoveEnumType(IIXEnumType iet) 
		{
			try
			{
				iet.Delete();
				m_enumtypes.Remove(iet.ID);
			} 
			catch(Exception e) 
			{
				Console.WriteLine("Exception: {0} ",e);   
			}
		}

		public bool ExistsEnumType(string name) 
		{
			foreach (IIXEnumType ie in m_enumtypes.Values) 
			{
				if (ie.Name == name)
					return true;
			}
			return false;
		}
		public string GetUniqueEnumTypeName() 
		{
			string prefix = "Enum_";
			// Same scheme as GetUniqueMetaClassName, using the prefix Enum_.
			for (int i = 1; i <= 1000; i++) 
			{
				string name = prefix + i.ToString();
				if (!ExistsEnumType(name))
					return name;
			}
			return prefix + System.DateTime.Now.ToString();
		}

		public void Renumber()
		{
			string sql = "select \"classid\" from ¤SXRCD";
			OleDbCommand icmd = this.m_conn.GetCommand(sql);
			OleDbDataReader rdr = icmd.ExecuteReader();
			ArrayList classids = new ArrayList();
			// All class IDs are read before the procedure runs, and the reader is closed first,
			// because the connection cannot run another command while a reader is open on it.
			while(rdr.Read()) 
			{
				int id = Convert.ToInt32(rdr.GetValue(0));
				classids.Add(id);
			}
			rdr.Close();
			// One procedure command is reused for every class, and only the parameter values
			// change between calls.
			OleDbParameter pdarg,sarg;
			OleDbCommand cmd = new OleDbCommand("NumberPropertyDefs",m_conn.Connection);
			cmd.CommandType = System.Data.CommandType.StoredProcedure;
			pdarg = cmd.Parameters.Add("@cls",OleDbType.Integer);
			pdarg.Direction = ParameterDirection.Input;
			sarg = cmd.Parameters.Add("@seq",OleDbType.Integer);
			sarg.Direction = ParameterDirection.InputOutput;

			foreach (int id in classids)
			{
				try 
				{ 
					pdarg.Value = id;
					// @seq is an InputOutput parameter and is reset to -1 before each call. Its
					// output is not read.
					sarg.Value = -1;
					cmd.ExecuteNonQuery();
				} 
				catch(InvalidOperationException e1) 
				{
					Console.WriteLine(e1.Message);
				} 
				catch(Exception e2) 
				{
					Console.WriteLine(e2.Message);
				}
			} 
			icmd.Dispose();
			cmd.Dispose();
		}

		public bool Load() 
		{
			bool result = true;

			try 
			{
				// Only OleDbException is caught and turned into a false result. Any other
				// exception reaches the caller.
				OleDbCommand cmd = m_conn.GetCommand(sqlMetaClasses);
				OleDbDataReader rdr = cmd.ExecuteReader();
				this.m_metaclasses.Clear();
				while(rdr.Read()) 
				{
					// CreateMetaClass runs a unique-name search over the classes loaded so far
					// before the stored name replaces the placeholder.
					IIXMetaClass imc = CreateMetaClass();
					imc.ID = Convert.ToInt32(rdr.GetValue(0));
					// A NULL name or description becomes an empty string.
					imc.Name = (rdr.IsDBNull(1) ? "" : rdr.GetString(1));
					imc.Description = (rdr.IsDBNull(2) ? "" : rdr.GetString(2));
					m_metaclasses.Add(imc.ID, imc);
				}
				rdr.Close();
				cmd = m_conn.GetCommand(sqlEnumTypes);
				rdr = cmd.ExecuteReader();
				// Enum types must be in m_enumtypes before the value query runs, because each
				// value row is attached by looking up its enumid.
				m_enumtypes.Clear();
				while (rdr.Read()) 
				{
					IIXEnumType et = CreateEnumType();
					et.ID = Convert.ToInt32(rdr.GetValue(0));
					et.Name = (rdr.IsDBNull(1) ? "" : rdr.GetString(1));
					et.Type = (EnumType)Convert.ToInt32(rdr.GetValue(2));
					this.m_enumtypes.Add(et.ID, et);
				}
				rdr.Close();
				cmd = m_conn.GetCommand(sqlEnumValues);
				rdr = cmd.ExecuteReader();
				while (rdr.Read()) 
				{
						
					int id_et = Convert.ToInt32(rdr.GetValue(0));
					string name_ev = (rdr.IsDBNull(1) ? "" : rdr.GetString(1));
					int i_value = 0;
					// A value row whose enumid has no loaded type gives a null here, and et.Add
					// then throws.
					IIXEnumType et = (IIXEnumType)this.m_enumtypes[id_et];
					i_value = Convert.ToInt32(rdr.GetValue(2));
					et.Add(name_ev, i_value);
				}
				rdr.Close();

				cmd.Dispose();

				// Property definitions come last because they need both their owning class and any
				// referenced class or enum type already in the tables.
				cmd = m_conn.GetCommand(sqlPropertyDefs);
				rdr = cmd.ExecuteReader();
				while (rdr.Read()) 
				{
					int prop_id = Convert.ToInt32(rdr.GetValue(0));
					int id_imc = Convert.ToInt32(rdr.GetValue(1));
					IIXMetaClass imc = this[id_imc];
					IIXPropertyDef ipd = CreatePropertyDef(imc);
					ipd.ID = prop_id;
					ipd.SeqNo = Convert.ToInt32(rdr.GetValue(2));
					ipd.Name = (rdr.IsDBNull(3) ? "" : rdr.GetString(3));
					ipd.Description = (rdr.IsDBNull(4) ? "" : rdr.GetString(4));
					PropType pt = (PropType)Convert.ToInt32(rdr.GetValue(5));
					ipd.PropertyType = pt;
					int id_related_mc = Convert.ToInt32(rdr.GetValue(6));
					// A class reference of 0 means none. It is applied only when the property type
					// is a reference type.
					if (id_related_mc != 0 && ipd.IsReference()) 
					{
						ipd.RelatedMetaClass = (IIXMetaClass)this[id_related_mc];
					}
					int id_et = Convert.ToInt32(rdr.GetValue(7));
					if (id_et != 0 && ipd.IsEnum()) 
					{
						ipd.RelatedEnumType = (IIXEnumType)m_enumtypes[id_et];
					}
					// LoadPropertyDef attaches the definition to its class without going through
					// AddPropertyDef.
					imc.LoadPropertyDef(ipd);
				}
				rdr.Close();
				cmd.Dispose();
			} 
			catch(OleDbException e) 
			{
				Console.WriteLine("{0}", e);
				result = false;
			}
			return result;
		}	   
		public void GenerateCode(String filename,string xmlfilename) 
		{
			CIXCodeGen gen = new CIXCodeGen();
			// Code generation works from this store's current in-memory contents.
			gen.GenerateCode(this,filename,xmlfilename);
		}
		public string MetaNamespace
		{
			get 
			{
				return garlaVik.Meta.MetaStore.NamespaceURI;
			}
		}
		public String Prefix 
		{
			get 
			{
				return "ixm";
			}
		}
		public CIXMetaConnection Connection 
		{
			get 
			{
				return m_conn;
			}
		}
		public int ClassCount
		{
			get 
			{
				return m_metaclasses.Values.Count;
			}
		}

		public int EnumCount
		{
			get 
			{
				return m_enumtypes.Values.Count;
			}
		}

		public bool AddPropertyDef(string classname,string propname,PropType ptype) 
		{
			return AddPropertyDef(classname,propname,ptype,null);
		}
		public bool AddPropertyDef(string classname,string propname,PropType ptype,string relatedType) 
		{
			IIXMetaClass icd = FindMetaClass(classname);
			// Returns false when the class is unknown or already has a property with this name.
			if (icd == null || icd.ExistsPropertyDef(propname)) 
			{
				return false;
			}
			CIXPropertyDef ipd = new CIXPropertyDef(icd);
			ipd.Name = propname;
			ipd.PropertyType = ptype;
			switch (ptype) 
			{
				case PropType.PropTypeAggregate: 
				case PropType.PropTypeAssociate: 
					// relatedType is a class name here. An unknown name leaves RelatedMetaClass
					// null, and the property is still added.
					ipd.RelatedMetaClass = FindMetaClass(relatedType);
					break;
					
				case PropType.PropTypeEnum:
					// For enum properties relatedType is an enum type name. Other property types
					// ignore relatedType.
					ipd.RelatedEnumType = GetEnumType(relatedType);
					break;
			}
			icd.AddPropertyDef(ipd);
			return true;
		}

		public bool AddEnumType(string enumname, EnumType etype) 
		{
			if (ExistsEnumType(enumname))
			{
				return false;
			}
			CIXEnumType iet = new CIXEnumType(m_conn);
			iet.Name = enumname;
			iet.Type = etype;
			AddEnumType(iet);
			return true;
		}

		public bool AddEnumValue(string enumname, string key, int value) 
		{
			IIXEnumType iet = GetEnumType(enumname);
			if (iet == null || iet.Contains(key)) 
			{
				return false;
			}
			// The value is added in memory and then the whole enum type is written with Insert.
			iet.Add(key,value);
			iet.Insert();
			return true;
		}
		public bool RemoveMetaClass(string classname)
		{
			IIXMetaClass imc = FindMetaClass(classname);
			if (imc == null) 
			{
				return false;
			}
			RemoveMetaClass(imc);
			return true;
		}
		public bool RemovePropertyDef(string classname, string propname)
		{
			IIXMetaClass imc = FindMetaClass(classname);
			if (imc == null) 
			{
				return false;
			}
			IIXPropertyDef ipd = imc.FindByName(propname);
			if (ipd == null)
			{
				return false;
			}
			imc.RemovePropertyDef(ipd);
			return true;
		}
		public bool RemoveEnumType(string enumname)
		{
			IIXEnumType iet = GetEnumType(enumname);
			if ( iet == null) 
			{
				return false;
			}
			RemoveEnumType(iet);
			return true;
		}

		public void Export(String filename, bool classes,bool enums, bool xlr2005) 
		{
			// Writes UTF-8 without a byte-order mark. The writer is closed in finally even when
			// the export throws.
			System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(filename, new System.Text.UTF8Encoding(false));
			writer.Formatting = System.Xml.Formatting.Indented;
			try 
			{
				CIXXmlGen gen = new CIXXmlGen(this, null);
				gen.Export(writer,"",classes,enums,false,xlr2005);
			} 
			finally 
			{
				writer.Close();
			}
		}

		public void Import(String filename, bool classes,bool enums, bool overwrite, bool xlr2005) 
		{
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(filename);
			CIXXmlGen gen = new CIXXmlGen(this, null);
			// The fourth flag passed to CIXXmlGen.Import is always false here. The others come
			// from the caller.
			gen.Import(reader,"",classes,enums,false,overwrite,xlr2005);
		}
		public void DeleteAllEnumsAndClasses() 
		{
			OleDbConnection conn = this.m_conn.Connection;
			OleDbCommand cmd = new OleDbCommand("DeleteAllEnumsAndClasses",conn);
			try 
			{
				cmd.ExecuteNonQuery();
				// The in-memory tables are cleared only if the command succeeds. A failure is
				// logged and the tables are left as they were.
				this.Clear();
			} 
			catch(Exception e) 
			{
				Console.WriteLine("Exception: {0} ",e);   
			}
			cmd.Dispose();
		}
		public void Clear() 
		{
			// Fresh hashtables replace the old ones, and the root cache is reset so that
			// GetRootMetaClasses recomputes.
			m_metaclasses = new Hashtable();
			m_enumtypes = new Hashtable();
			m_rootclasses = new IIXMetaClass[0];
		}
	}
}
