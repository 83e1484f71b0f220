/*
 * Wraps one meta object of an IIXMetaObjectStore, whose class is looked up by name, and passes
 * through its common fields and its reference and child operations for derived classes. Before any
 * other member is used, either the two-argument constructor runs or the empty constructor is
 * followed by Init, since nearly every member goes through m_ios or m_imo. Attach replaces the
 * wrapped object with one already in the store. Save hands the object to the store, and Delete
 * removes it and leaves m_imo null until the next Attach or Init.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	/// <summary>
	/// Base meta class for building meta objects
	/// </summary>
	[ComVisible(true)]
	public class CIXMetaBase
	{
		protected IIXMetaObject      m_imo;
		protected IIXMetaObjectStore m_ios;
		protected int                m_classid;

		/// <summary>
		/// Constructor for creating new metatype using another meta called withing classname
		/// </summary>
		public CIXMetaBase(IIXMetaObjectStore ios, string classname)
		{
			// The new object is created from the class id and starts with empty strings in its
			// four text fields.
			IIXMetaClass imc = ios.ClassStore.FindMetaClass(classname);
			m_classid        = imc.ID;
			m_ios            = ios;
			m_imo            = m_ios.CreateMetaObject(m_classid);
			m_imo.Name       = "";
			m_imo.Description= "";
			m_imo.Access     = "";
			m_imo.SearchString="";
		}
		/// <summary>
		/// Empty Constructor for performing initialization after creation
		/// </summary>
		public CIXMetaBase()
		{
			m_imo     = null;
			m_ios     = null;
			m_classid = 0;
		}

		/// <summary>
		/// Repeats the two-argument constructor's steps for instances built with the empty
		/// constructor.
		/// </summary>
		public void Init(IIXMetaObjectStore ios, string classname)
		{
			IIXMetaClass imc = ios.ClassStore.FindMetaClass(classname);
			m_classid = imc.ID;
			m_ios     = ios;
			m_imo     = m_ios.CreateMetaObject(m_classid);
			m_imo.Name       = "";
			m_imo.Description= "";
			m_imo.Access     = "";
			m_imo.SearchString="";
		}

		public IIXMetaObjectStore MetaObjectStore
		{
			get{ return m_ios; }
		}

		public string MetaPartner
		{
			get{ return m_ios.Connection.GetNote("Partner"); }
		}

		/// <summary>
		/// m_imo is overwritten even when the lookup fails, so on false the previous object is no
		/// longer held.
		/// </summary>
		public bool Attach(int id)
		{
			m_imo = m_ios[id];
			return (m_imo != null);
		}

		public bool Attach(string path)
		{
			m_imo = m_ios.FindByPath(path);
			return (m_imo != null);
		}

		public bool Lock()
		{
			return m_imo.Lock();
		}

		public void Unlock()
		{
			m_imo.Unlock();
		}

		public void Save()
		{
			m_ios.AddMetaObject(m_imo);
		}

		/// <summary>
		/// Afterwards m_imo is null, so members that read it fail until Attach or Init runs again.
		/// </summary>
		public void Delete()
		{
			m_ios.RemoveMetaObject(m_imo.ID);
			m_imo = null;
		}

		public int AddChildObject(int propdefid, string name)
		{
			return m_ios.AddChildObject(m_imo, propdefid, name);
		}

		public void LoadRef(int propdefid, int seqno, int id)
		{
			m_imo.LoadRef(propdefid, m_ios[id], seqno);
		}

		public void AddRef(int propdefid, int seqno, int id)
		{
			m_imo.AddRef(propdefid, m_ios[id], seqno);
		}

		public void RemoveRef(int propdefid, int seqno)
		{
			m_imo.RemoveRef(propdefid, seqno);
		}

		public int[] GetInRefIds()
		{
			return m_imo.GetInRefIds();
		}

		public int[] GetAllIds()
		{
			return m_ios.GetAllIds(m_classid);
		}

		public int IX_ID
		{
			get{ return m_imo.ID; }
		}

		public string IX_Name
		{
			get{ return m_imo.Name; }
			set{ m_imo.Name = value; }
		}

		public string IX_Description
		{
			get{ return m_imo.Description; }
			set{ m_imo.Description = value; }
		}

		public string IX_Access
		{
			get{ return m_imo.Access; }
			set{ m_imo.Access = value; }
		}

		public string IX_SearchString
		{
			get{ return m_imo.SearchString; }
			set{ m_imo.SearchString = value; }
		}

		public DateTime IX_Created
		{
			get{ return m_imo.Created; }
			set{ m_imo.Created = value; }
		}

		public string IX_Path
		{
			get{ return m_imo.Path; }
		}

		public IIXMetaObject IX_Parent
		{
			get{ return m_imo.Parent; }
		}

		/// <summary>
		/// Returns 0 when the object's class has no property definition with that name.
		/// </summary>
		protected int GetPropertyId(string propname)
		{
			IIXPropertyDef ipd = m_imo.MetaClass.FindByName(propname);
			if (ipd != null)
			{
				return ipd.ID;
			}
			return 0;
		}

		/// <summary>
		/// Writes the object's XML into an in-memory string. The aggregate flag and the "*"
		/// argument are passed to WriteXml unchanged.
		/// </summary>
		public string GetXML(bool aggregate)
		{
			StringWriter  sw  = new StringWriter();
			XmlTextWriter xw  = new System.Xml.XmlTextWriter(sw);
			m_imo.WriteXml(xw, aggregate, "*");

			return sw.ToString();
		}


	}
}
