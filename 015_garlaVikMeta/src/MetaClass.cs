/*
 * Describes one meta class: its identity, a name kept free of spaces, and an ordered list of
 * property definitions that every lookup and count scans linearly. Definitions arrive either
 * through LoadPropertyDef, which appends them as given, or through AddPropertyDef, which fixes up
 * the name and inserts at the definition's SeqNo. Removal renumbers SeqNo from 1 in list order.
 */
using System;
using System.Collections;

namespace garlaVik.Meta
{
	public class MetaClass
	{
		private int m_classid;
		private string m_name;
		private string m_description;
		private DateTime m_created;
		private DateTime m_lastmodified;
		private ArrayList m_propdefs;

		public MetaClass()
		{
			m_propdefs = new ArrayList();
			m_description = "";
			m_name = "[new]";
			m_classid = 0;
			m_created = DateTime.Now;
			m_lastmodified = DateTime.Now;
		}

		public bool IsEqual(MetaClass imc)
		{
			// An ID of 0 on either side matches any ID, so an unsaved class equals a stored one
			// that has the same name and description.
			if (m_classid != imc.ID && m_classid != 0 && imc.ID != 0)
				return false;
			if(m_name != imc.Name)
				return false;
			if(m_description != imc.Description)
				return false;
			return true;
		}
		public MetaPropertyDef this[int index] { get { return (MetaPropertyDef)m_propdefs[index]; } }
		public MetaPropertyDef this[string name]
		{
			get
			{
				foreach (MetaPropertyDef pd in m_propdefs)
					if (pd.Name == name)
						return pd;
				return null;
			}
		}
		public bool IsLeaf()
		{
			foreach (MetaPropertyDef pd in m_propdefs)
				if (pd.PropertyType == PropType.PropTypeAggregate)
					return false;
			return true;
		}

		public int ValueCount
		{
			get 
			{	
				int n = 0;
				foreach (MetaPropertyDef pd in m_propdefs)
					if (pd.IsValue || pd.IsEnum)
						n ++;
				return n;
			}
		}
		public int AggregateCount
		{
			get 
			{	
				int n = 0;
				foreach (MetaPropertyDef pd in m_propdefs)
					if (pd.PropertyType == PropType.PropTypeAggregate)
						n ++;
				return n;
			}
		}
		public int AssociateCount
		{
			get 
			{	
				int n = 0;
				foreach (MetaPropertyDef pd in m_propdefs)
					if (pd.PropertyType == PropType.PropTypeAssociate)
						n ++;
				return n;
			}
		}

		public MetaPropertyDef FindById(int id)
		{
			foreach (MetaPropertyDef pd in m_propdefs)
				if (pd.ID == id)
					return pd;
			return null;
		}


		public MetaPropertyDef FindByName(string name)
		{
			foreach (MetaPropertyDef pd in m_propdefs)
				if (pd.Name == name)
					return pd;
			return null;
		}



		public int ID { get { return m_classid; } set { m_classid = value; } }
		public DateTime Created { get { return m_created; } set { m_created = value; } }
		public DateTime LastModified { get { return m_lastmodified; } set { m_lastmodified = value; } }
		/// <summary>
		/// Spaces become underscores; for example, Sales Order is stored as Sales_Order.
		/// </summary>
		public string Name { get { return m_name; } set { m_name = value; m_name = m_name.Replace(' ', '_'); } }
		public string Description { get { return m_description; } set { m_description = value; } } 
		public int PropertyCount { get { return m_propdefs.Count; } }

		public MetaPropertyDef[] GetPropertyDefs(PropType ptlower, PropType ptupper)
		{
			ArrayList al = new ArrayList();
			foreach (MetaPropertyDef pd in m_propdefs)
			{
				PropType pdt = pd.PropertyType;
				// An inclusive range test on the numeric order of the PropType enum, so the result
				// depends on how the enum values are ordered.
				if (pdt >= ptlower && pdt <= ptupper)
					al.Add(pd);
			}
			MetaPropertyDef[] pds = new MetaPropertyDef[al.Count];
			al.CopyTo(pds, 0);
			return pds;
		}



		public void LoadPropertyDef(MetaPropertyDef ipdef)
		{
			m_propdefs.Add(ipdef);
		}

		public void AddPropertyDef(MetaPropertyDef ipdef)
		{
			// An empty name becomes NewProperty, and a clash gets _1 appended, so Code becomes
			// Code_1. SeqNo must lie in 1..PropertyCount+1, or ArrayList.Insert throws.
			if (ipdef.Name == "")
				ipdef.Name = "NewProperty";
			if (ExistsPropertyDef(ipdef.Name))
				ipdef.Name += "_1";
			m_propdefs.Insert(ipdef.SeqNo - 1, ipdef);
		}

		public void RemovePropertyDef(MetaPropertyDef ipdef)
		{
			try
			{
				m_propdefs.Remove(ipdef);
				// SeqNo is rewritten as 1, 2, 3 in list order even when ipdef was not in the list.
				// Any exception is written to the console and not rethrown.
				int n = 1;
				foreach (MetaPropertyDef pd in m_propdefs)
					pd.SeqNo = n ++;
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception: {0} ", e.ToString());
			}
		}

		public bool ExistsPropertyDef(string name)
		{
			foreach (MetaPropertyDef pd in m_propdefs)
				if (pd.Name == name) 
					return true;
			return false;
			
		}

		public string GetUniquePropertyDefName()
		{
			// Tries Name_1 through Name_1000 and returns the first free one, such as Table_2 when
			// only Table_1 exists. After that it falls back to the current time as text.
			string root = this.m_name + "_";
			for (int i = 1; i <= 1000; i ++)
			{
				string s = root + i;
				if (!ExistsPropertyDef(s))
					return s;
			}
			return root + DateTime.Now.ToString();
		}

		public MetaClass[] GetRelatedMetaClasses(PropType pt)
		{
			ArrayList al = new ArrayList();
			foreach (MetaPropertyDef pd in m_propdefs)			
				if (pd.PropertyType == pt)
					al.Add(pd.RelatedMetaClass);
			MetaClass[] mcs = new MetaClass[al.Count];
			al.CopyTo(mcs, 0);
			return mcs;
		}

		public MetaPropertyDef GetAggregatePropertyDef(MetaClass imc)
		{
			foreach (MetaPropertyDef pd in m_propdefs)
				if (pd.PropertyType == PropType.PropTypeAggregate && pd.RelatedMetaClass.ID == imc.ID)
					return pd;
			return null;
		}

		public bool AllowAssociate(MetaClass imc)
		{
			foreach (MetaPropertyDef pd in m_propdefs)
				if (pd.PropertyType == PropType.PropTypeAssociate && pd.RelatedMetaClass.ID == imc.ID)				
					return true;
			return false;
		}

		public override string ToString()
		{
			return m_name;
		}

		public void ProcessPropertyDefs(MetaClasses.PropertyDefFunc mpdfunc)
		{
			// PropertyCount is re-read on each pass, and each definition is passed to the callback
			// in list order together with this class.
			for (int i = 0; i < this.PropertyCount; i ++)
				mpdfunc(this, this[i]);			
		}
	}
}
