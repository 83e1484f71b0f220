/*
 * Keeps the loaded meta objects in memory, keyed by their integer id, and handles loading,
 * creating, finding, renaming and removing them. Load fills the map in three passes that must run
 * in this order: objects, then their properties, then the relations between them, because each
 * later pass looks objects up by id. New objects are saved before they are put into the map, so
 * the key is the id they hold after saving. Two methods run a stored procedure once per (object,
 * property definition) pair, and XML import and export are handed to CIXXmlGen together with this
 * store and its class store.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	[Guid("08739A8A-FC45-4aba-ADD8-EAD13CE8A004"),ComVisible(true)]
	public class CIXMetaObjectStore : IIXMetaObjectStore
	{
		/// <summary>
		/// Maps object id to IIXMetaObject. Clear swaps in a new Hashtable, so a Values collection
		/// taken from GetObjects earlier keeps showing the old contents.
		/// </summary>
		internal    Hashtable m_objects;

		/// <summary>
		/// Sorted by name, then objid, but that order is lost once the rows go into the hash table.
		/// </summary>
		static private string sqlMetaObjects      = "select \"objid\",\"classid\",\"name\",\"descriptio\",\"created\",\"access\", \"searchstri\" from ¤SXROB order by \"name\",\"objid\"";
		/// <summary>
		/// Ordered by objidfrom, propdefid, seqno, so Load passes each property's references to
		/// LoadRef in sequence order.
		/// </summary>
		static private string sqlRefProperties      = "select \"relid\",\"objidfrom\",\"propdefid\",\"seqno\",\"objidto\" from ¤SXRRE  order by \"objidfrom\",\"propdefid\",\"seqno\"";
		static private string sqlMetaProperties   = "select \"propid\",\"objid\",\"propdefid\",\"ivalue\",\"fvalue\",\"cvalue\" from ¤SXRPR order by \"objid\",\"propdefid\"";

		internal   CIXMetaConnection m_conn;
		internal   CIXMetaClassStore m_classstore;

		/// <summary>
		/// Only wires up the store; the map stays empty until Load runs.
		/// </summary>
		internal CIXMetaObjectStore(CIXMetaConnection conn,CIXMetaClassStore mcs)
		{
			m_conn=conn;
			m_classstore=mcs;
			m_objects=new Hashtable();
		}

		public  CIXMetaConnection  Connection
		{
			get {return m_conn;}
		}


		public IIXMetaClassStore     ClassStore
		{
			get {return m_classstore;}
		}

		public  String MetaNamespace
		{
			get {return m_classstore.MetaNamespace; }
		}

		public  String Prefix
		{
			get {return m_classstore.Prefix; }
		}


		public ICollection GetObjects()
		{
			return m_objects.Values;
		}

		/// <summary>
		/// A Hashtable lookup on a missing key yields null, so an unknown id returns null instead
		/// of throwing.
		/// </summary>
		public IIXMetaObject this [int id]
		{
			get
			{
				return (IIXMetaObject) m_objects[id];
			}
		}


		/// <summary>
		/// The ids come back in hash table order, not sorted by name or id.
		/// </summary>
		public int[] GetRootIds()
		{
			ArrayList roots=new ArrayList();
			foreach (IIXMetaObject imo in m_objects.Values)
			{
				if (imo.IsRoot())
				{
					roots.Add(imo.ID);
				}
			}
			int[] roots2=new int[roots.Count];
			roots.CopyTo(roots2,0);
			return roots2;
		}

		public IIXMetaObject[] GetRootObjects()
		{
			if (m_objects.Values.Count==0)
			{
				return new IIXMetaObject[0];
			}

			ArrayList roots=new ArrayList();
			foreach (IIXMetaObject imo in m_objects.Values)
			{
				if (imo.IsRoot())
				{
					roots.Add(imo);
				}
			}
			IIXMetaObject[] roots2=new IIXMetaObject[roots.Count];
			roots.CopyTo(roots2,0);
			return roots2;
		}

		/// <summary>
		/// A classid of 0 works as a wildcard: for example, GetAllIds(0) returns every id, while
		/// GetAllIds(5) returns only objects whose class id is 5.
		/// </summary>
		public int[] GetAllIds(int classid)
		{
			ArrayList list=new ArrayList();
			foreach (IIXMetaObject imo in m_objects.Values)
			{
				if (imo.MetaClass.ID==classid||classid==0)
				{
					list.Add(imo.ID);
				}
			}
			int[] list2=new int[list.Count];
			list.CopyTo(list2,0);
			return list2;
		}

		public IIXMetaObject[] GetClassObjects(int classid)
		{
			ArrayList list=new ArrayList();
			foreach (IIXMetaObject imo in m_objects.Values)
			{
				if (imo.MetaClass.ID==classid||classid==0)
				{
					list.Add(imo);
				}
			}
			IIXMetaObject[] list2=new IIXMetaObject[list.Count];
			if (list.Count>0)
			{
				list.CopyTo(list2,0);
			}
			return list2;
		}
		

		public IIXMetaObject FindById(int id)
		{
			return (IIXMetaObject)m_objects[id];
		}


		/// <summary>
		/// The object is only built, not saved and not put into the map; an unknown class id gives
		/// null.
		/// </summary>
		public IIXMetaObject CreateMetaObject(int classid)
		{
			IIXMetaClass imc=m_classstore[classid];
			if (imc==null)
			{
				return null;
			}
			CIXMetaObject mo=new CIXMetaObject(this,imc);
			return mo;
		}

		
		public bool ExistsRootName(string name)
		{
			IIXMetaObject[] roots=GetRootObjects();
			foreach(IIXMetaObject imo in roots)
			{
				if (imo.Name==name)
				{
					return true;
				}

			}
			return false;
		}


		/// <summary>
		/// With prefix "Model" the candidates are "Model", "Model2", "Model3" up to "Model1000";
		/// "Model1" is never tried because suffix starts at 1 for the bare prefix. If all of them
		/// are taken, the prefix followed by the current date and time text is returned.
		/// </summary>
		public string GetUniqueRootName(string newNamePrefix)
		{
			string newName=newNamePrefix;
			int suffix=1;

			while (suffix<=1000)
			{
				if (!ExistsRootName(newName))
				{
					return newName;
				}
				suffix++;
				newName=newNamePrefix+suffix.ToString();
			}
			newName=newNamePrefix+DateTime.Now.ToString();
			return newName;
		}

		/// <summary>
		/// A root whose name clashes with another root is renamed through GetUniqueRootName(name +
		/// "_"), so "A" becomes "A_" or "A_2" and so on. The loop then goes on comparing the new
		/// name with the remaining roots. Non-root objects get their name from their own
		/// MakeSiblingName.
		/// </summary>
		public void MakeNameUnique(IIXMetaObject imo)
		{
			if (imo.IsRoot())
			{
				IIXMetaObject[] roots=GetRootObjects();
				foreach(IIXMetaObject imoroot in roots)
				{
					if (imo.ID!=imoroot.ID)
					{
						if (imo.Name==imoroot.Name)
						{
							imo.Name=GetUniqueRootName(imo.Name+"_");
						}
					}

				}
				return;
			}
			imo.Name=imo.MakeSiblingName(imo.Name);
		}


		/// <summary>
		/// Returns 0 when the parent has no property with this definition id or that property is
		/// not an aggregate. Otherwise the child gets the property's related class, is saved and
		/// added to the map, and is linked to the parent; the result is the child's id.
		/// </summary>
		public int AddChildObject(IIXMetaObject parent,int propdefid,string name)
		{
			IIXMetaProperty imp=parent.FindPropertyByDefId(propdefid);
			if (imp==null)
			{
				return 0;
			}
			if (imp.PropertyDef.PropertyType!=PropType.PropTypeAggregate)
			{
				return 0;
			}
			IIXMetaClass imc=imp.PropertyDef.RelatedMetaClass;
			// A clashing name is dropped and replaced with the name the parent generates for the
			// child's class.
			if (parent.ExistsChildName(name))
			{
				name=parent.GetUniqueChildName(imc);
			}

			CIXMetaObject mo=new CIXMetaObject(this,imc);
			IIXMetaObject imonew=mo;
			imonew.Name=name;
			AddMetaObject(imonew);
			// AddMetaObject swallows errors and skips ids that are already used, so this check is
			// the only way to see that this exact instance was stored under its id; without it a
			// reference could point to an unsaved object.
			if (m_objects[imonew.ID]!=imonew)
			{
				return 0;
			}
			parent.AddRef(propdefid,imonew,-1);
			return imonew.ID;
		}


		/// <summary>
		/// The name always goes through GetUniqueRootName, so a free name comes back unchanged and
		/// a taken one gets a number suffix. Returns 0 if the object did not end up in the map.
		/// </summary>
		public int AddRootObject(IIXMetaClass imc,string name)
		{
			string objname;
			objname=GetUniqueRootName(name);

			CIXMetaObject mo=new CIXMetaObject(this,imc);
			IIXMetaObject imo=mo;
			imo.Name=objname;
			AddMetaObject(imo);
			if (m_objects[imo.ID]!=imo)
			{
				return 0;
			}
			return imo.ID;
		}




		/// <summary>
		/// Save has to come first because the map key is the ID the object holds after saving. An
		/// id that is already present keeps its existing entry. Exceptions are printed and not
		/// rethrown, so callers check the map to find out whether the add worked.
		/// </summary>
		public void AddMetaObject(IIXMetaObject imo)
		{
			try
			{
				IIXMetaObject impo = imo;
				impo.Save();
				if (!m_objects.ContainsKey(impo.ID))
				{
					m_objects.Add(impo.ID,impo);				
				}
			}
			catch(Exception exp)
			{
				Console.WriteLine("Exception: {0} ",exp);
			}
		}


		/// <summary>
		/// The id the next object gets when no database assigns it: one past the largest in the store.
		/// </summary>
		internal int NextObjectId()
		{
			// For keys {3, 7, 5} this returns 8; an empty store gives 1.
			int max = 0;
			foreach (int id in m_objects.Keys)
			{
				if (id > max) max = id;
			}
			return max + 1;
		}

		/// <summary>
		/// The object's Delete returns the ids to take out of the map, and each of them is removed.
		/// An unknown id leaves imo null; the exception this causes is caught and printed, and the
		/// map stays unchanged.
		/// </summary>
		public void RemoveMetaObject(int id)
		{
			try
			{
				IIXMetaObject imo=(IIXMetaObject)m_objects[id];
				int[] ids=imo.Delete();
				imo=null;
				foreach(int objid in ids)
				{
					m_objects.Remove(objid);
				}
			}

			catch(Exception exp)
			{
				Console.WriteLine("Exception: {0} ",exp);
			}
		}

		/// <summary>
		/// For "Root/Child/Leaf" the first segment is matched against root names, and the rest,
		/// "Child/Leaf", is passed to that root's own FindByPath. If several roots have the name,
		/// the first one found in hash order wins. An empty path or an unmatched root name gives
		/// null.
		/// </summary>
		public IIXMetaObject FindByPath(string path)
		{
			if (path=="")
			{
				return null;
			}
			string[] parts=path.Split('/');
			int[] ids=GetRootIds(); 
			foreach(int id in ids)
			{
				IIXMetaObject imo=(IIXMetaObject)m_objects[id];
				if (imo!=null)
				{
					if (imo.Name==parts[0])
					{
						if (parts.Length>1)
						{
							return imo.FindByPath(String.Join("/", parts, 1, parts.Length-1));
						}
						else
						{
							return imo;
						}
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Each object decides for itself through MatchIndex; the results come in hash table order.
		/// SearchDescription below works the same way with MatchDescription.
		/// </summary>
		public IIXMetaObject[] SearchIndex(string searchstring)
		{
			ArrayList fs=new ArrayList();
			foreach(IIXMetaObject imo in m_objects.Values)
			{
				if (imo.MatchIndex(searchstring))
				{
					fs.Add(imo);
				}
			}
			IIXMetaObject[] results=new IIXMetaObject[fs.Count];
			fs.CopyTo(results);
			return results;
		}

		public IIXMetaObject[] SearchDescription(string searchstring)
		{
			ArrayList fs=new ArrayList();
			foreach(IIXMetaObject imo in m_objects.Values)
			{
				if (imo.MatchDescription(searchstring))
				{
					fs.Add(imo);
				}
			}
			IIXMetaObject[] results=new IIXMetaObject[fs.Count];
			fs.CopyTo(results);
			return results;
		}

		public void RenumberProperties()
		{
			string sqlstm="select distinct \"objid\",\"propdefid\" from ¤SXRPR";
			
			OleDbCommand adc=m_conn.GetCommand(sqlstm);
			OleDbDataReader adr=null;
			OleDbConnection cn=new OleDbConnection(m_conn.Connection.ConnectionString);
			try
			{
				adr = adc.ExecuteReader();
				cn.Open();
				OleDbParameter[] myparams=new OleDbParameter[3];

				OleDbCommand cmd=new OleDbCommand("NumberProperties",cn);
				cmd.CommandType=CommandType.StoredProcedure;

				myparams[0] = cmd.Parameters.Add("@objid",OleDbType.Integer);
				myparams[0].Direction = ParameterDirection.Input;

				myparams[1] = cmd.Parameters.Add("@propdefid",OleDbType.Integer);
				myparams[1].Direction = ParameterDirection.Input;

				myparams[2] = cmd.Parameters.Add("@seq",OleDbType.Integer);
				myparams[2].Direction = ParameterDirection.InputOutput;

				while (adr.Read())
				{
					myparams[0].Value=Convert.ToInt32(adr.GetValue(0));
					myparams[1].Value=Convert.ToInt32(adr.GetValue(1));
					myparams[2].Value=-1;
					cmd.ExecuteNonQuery();
				}

				adr.Close();
			}
			catch(System.InvalidOperationException invex)
			{
				Console.WriteLine(invex);
			}
			catch(Exception exp)
			{
				Console.WriteLine(exp);
			}
			finally
			{
				if (adr!=null && !adr.IsClosed)
				{
					adr.Close();
				}
				cn.Close();
			}
			adc.Dispose();
		}

		/// <summary>
		/// Same pattern as RenumberProperties, but for distinct (objidfrom, propdefid) pairs of the
		/// relations table and the NumberRelations procedure.
		/// </summary>
		public void RenumberRelations()
		{
			string sqlstm="select distinct \"objidfrom\",\"propdefid\" from ¤SXRRE";
			
			OleDbCommand adc=m_conn.GetCommand(sqlstm);
			OleDbDataReader adr=null;
			OleDbConnection cn=new OleDbConnection(m_conn.Connection.ConnectionString);
			try
			{
				adr = adc.ExecuteReader();
				cn.Open();
				OleDbParameter[] myparams=new OleDbParameter[3];

				OleDbCommand cmd=new OleDbCommand("NumberRelations",cn);
				cmd.Parameters.Clear();
				cmd.CommandType=CommandType.StoredProcedure;

				myparams[0] = cmd.Parameters.Add("@objidfrom",OleDbType.Integer);
				myparams[0].Direction = ParameterDirection.Input;

				myparams[1] = cmd.Parameters.Add("@propdefid",OleDbType.Integer);
				myparams[1].Direction = ParameterDirection.Input;

				myparams[2] = cmd.Parameters.Add("@seq",OleDbType.Integer);
				myparams[2].Direction = ParameterDirection.InputOutput;

				while (adr.Read())
				{
					myparams[0].Value=Convert.ToInt32(adr.GetValue(0));
					myparams[1].Value=Convert.ToInt32(adr.GetValue(1));
					myparams[2].Value=-1;
					cmd.ExecuteNonQuery();
				}

				adr.Close();
				adc.Dispose();
			}
			catch(System.InvalidOperationException invex)
			{
				Console.WriteLine(invex);
			}
			catch(Exception exp)
			{
				Console.WriteLine(exp);
			}
			finally
			{
				if (adr!=null && !adr.IsClosed)
				{
					adr.Close();
				}
				adc.Dispose();
				cn.Close();
			}
		}

		/// <summary>
		/// Returns false if any pass throws, which leaves the map filled only as far as that pass
		/// got.
		/// </summary>
		public bool Load()
		{
			bool result=true;
			OleDbDataReader adr=null;
			int numrow;

			try
			{
				// read objects
				OleDbCommand cmd=m_conn.GetCommand(sqlMetaObjects);
				adr=cmd.ExecuteReader();
				// The old contents are dropped only after the first query has started, so a
				// failing command leaves the earlier objects in place.
				m_objects.Clear();

				while (adr.Read()) 
				{		
					int classid = Convert.ToInt32(adr.GetValue(1));
					// The class comes from the class store, so classes have to be loaded before
					// objects.
					CIXMetaObject obj = new CIXMetaObject(this,m_classstore[classid]);

					numrow = Convert.ToInt32(adr.GetValue(0));
					obj.ID = numrow;
					// NULL text columns turn into empty strings; Created is read without a NULL
					// check.
					obj.Name = (adr.IsDBNull(2))?"":adr.GetString(2);
					obj.Description = (adr.IsDBNull(3))?"":adr.GetString(3);
					obj.Created = adr.GetDateTime(4);
					obj.Access   = (adr.IsDBNull(5))?"":adr.GetString(5);
					obj.SearchString   = (adr.IsDBNull(6))?"":adr.GetString(6);
					m_objects.Add(obj.ID,obj);
				}

				adr.Close();

				// read properties

				cmd=m_conn.GetCommand(sqlMetaProperties);
				adr=cmd.ExecuteReader();

				while (adr.Read()) 
				{
					int propid  = Convert.ToInt32(adr.GetValue(0));
					int objid = Convert.ToInt32(adr.GetValue(1)) ;
					// Property rows whose object was not loaded in the first pass are skipped.
					IIXMetaObject imo = this[objid];
					if (imo!=null)
					{
						int pdefid = Convert.ToInt32(adr.GetValue(2)) ;
						IIXPropertyDef ipd = imo.MetaClass.FindById(pdefid);
						if (ipd.IsReference())
						{
							// Only the property shell is made here; its targets are filled in by
							// the relations pass below.
							CIXRefProperty rp=new CIXRefProperty(imo,ipd);
							rp.ID=propid;
							imo.SetProperty(rp);
						}
						else if (ipd.IsValue()) 
						{
							CIXValueProperty vp=new CIXValueProperty(imo,ipd);
							vp.ID=propid;
							imo.SetProperty(vp);
							// Each value type has its own column: integer from ivalue, float from
							// fvalue, string from cvalue, with NULL strings read as "".
							switch (ipd.PropertyType )
							{
								case PropType.PropTypeInteger:
									vp.Value=Convert.ToInt32(adr.GetValue(3));
									break;
								case PropType.PropTypeFloat:
									vp.Value=(double)adr.GetDouble(4);
									break;
								case PropType.PropTypeString:
									vp.Value = (adr.IsDBNull(5))?"":adr.GetString(5);
									break;
							}
						}
						else if (ipd.IsEnum()) 
						{
							CIXEnumProperty ep=new CIXEnumProperty(imo,ipd);
							ep.ID=propid;

							// Integer enums are read from ivalue, byte enums as text from cvalue.
							switch(ipd.RelatedEnumType.Type)
							{
								case EnumType.EnumTypeInteger:
									ep.Value = Convert.ToInt32(adr.GetValue(3));
									break;
								case EnumType.EnumTypeByte:
									ep.Value = (adr.IsDBNull(5))?"":adr.GetString(5);
									break;
							}
							imo.SetProperty(ep);
						}
					}
				}

				adr.Close();

				// read relations
				cmd=m_conn.GetCommand(sqlRefProperties);
				adr=cmd.ExecuteReader();
				while (adr.Read()) 
				{
					int objidfrom  = Convert.ToInt32(adr.GetValue(1)) ;
					int propdefid  = Convert.ToInt32(adr.GetValue(2)) ;
					int seqno      = Convert.ToInt32(adr.GetValue(3)) ;
					int objidto    = Convert.ToInt32(adr.GetValue(4)) ;

					//load objFrom
					IIXMetaObject imoFrom=this[objidfrom];
					IIXPropertyDef ipd = imoFrom.MetaClass.FindById(propdefid);

					//load objTo
					IIXMetaObject imoTo=this[objidto];

					//set reference loaded property without change to database
					imoFrom.LoadRef(propdefid,imoTo,seqno);

				}
				adr.Close();
			}
			catch(OleDbException oledbex)
			{
				if (adr!=null)
				{
					adr.Close();
				}
				Console.WriteLine("{0}",oledbex);
				result=false;
			}
			catch(Exception exp)
			{
				if (adr!=null)
				{
					adr.Close();
				}
				Console.WriteLine("{0}",exp);
				result=false;
			}
			return result;
		}


		/// <summary>
		/// The file is written as UTF-8 without a byte order mark, and the writer is closed even if
		/// the export throws.
		/// </summary>
		public void ExportBranch(IIXMetaObject imo,string access,string filename)
		{
			UTF8Encoding utf8=new UTF8Encoding(false);
			XmlTextWriter w=new System.Xml.XmlTextWriter(filename,utf8);
			CIXXmlGen xml=new CIXXmlGen(m_classstore,this);
			try
			{
				xml.ExportBranch(imo,w,access);
			}
			finally
			{
				w.Close();
			}
		}


		public void ImportBranch(IIXMetaObject imo,IIXPropertyDef ipdef,string access,string filename)
		{
			XmlTextReader r=new System.Xml.XmlTextReader(filename);
			// With no resolver, external entities and DTDs named in the file are not fetched.
			r.XmlResolver=null;
			CIXXmlGen xml=new CIXXmlGen(m_classstore,this);
			xml.ImportBranch(imo,ipdef,r,access);
			r.Close();
		}

		/// <summary>
		/// Uses the same encoding as ExportBranch. The flags choose which sections CIXXmlGen
		/// writes.
		/// </summary>
		public void Export(string filename,string access,bool classes,bool enums,bool objects,bool xl2005)
		{
			UTF8Encoding utf8=new UTF8Encoding(false);
			XmlTextWriter w=new System.Xml.XmlTextWriter(filename,utf8);
			CIXXmlGen xml=new CIXXmlGen(m_classstore,this);
			xml.Export(w,access,classes,enums,objects,xl2005);
			w.Close();
		}

		public void Import(string filename,string access,bool classes,bool enums,bool objects,bool overwrite,bool xlr2005)
		{
			XmlTextReader r=new System.Xml.XmlTextReader(filename);
			r.XmlResolver=null;
			CIXXmlGen xml=new CIXXmlGen(m_classstore,this);
			xml.Import(r,access,classes,enums,objects,overwrite,xlr2005);
			r.Close();
		}

		public int ObjectCount
		{
			get
			{
				return m_objects.Values.Count;
			}

		}

		/// <summary>
		/// Runs the DeleteAllObjects command on the shared connection and empties the in-memory map
		/// only if that command succeeds; on failure the error is printed and the map is kept.
		/// </summary>
		public void DeleteAllObjects()
		{
			OleDbConnection connection=m_conn.Connection;
			OleDbCommand cmd=new OleDbCommand("DeleteAllObjects",connection);
			try
			{
				cmd.ExecuteNonQuery();
				Clear();
			}
			catch(Exception exp)	
			{
				Console.WriteLine("Exception: {0} ",exp);
			}
		}


		/// <summary>
		/// Only the in-memory map is reset; the database is not touched.
		/// </summary>
		public void Clear()
		{
			m_objects = new Hashtable();
		}

	}

	/// <summary>
	/// Pairs an object with one of its property definitions.
	/// </summary>
	internal struct SIXMetaObjRef
	{
		public IIXMetaObject  imo;
		public IIXPropertyDef ipd;

		public SIXMetaObjRef(IIXMetaObject o,IIXPropertyDef p)
		{
			imo=o;
			ipd=p;
		}
	}
}
