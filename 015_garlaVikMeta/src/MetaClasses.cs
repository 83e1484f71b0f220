/*
 * Keeps a registry of meta classes and enum types in two hashtables keyed by each object's ID,
 * while name lookups scan the values one by one. The by-name add and remove methods return false
 * on a missing or duplicate entry. The object-based variants rename a name clash and catch
 * exceptions instead. The root classes, meaning classes no other class aggregates, are computed on
 * demand and cached; the class and property add/remove methods reset that cache so the next
 * GetRootMetaClasses call rebuilds it.
 */
using System;
using System.Collections;

namespace garlaVik.Meta {
	public class MetaClasses {
		public delegate void MetaClassFunc (MetaClass mc);
		public delegate void PropertyDefFunc (MetaClass mo, MetaPropertyDef mpd);
		public delegate void EnumTypeFunc (MetaEnumType et);
		public delegate void EnumValueFunc (MetaEnumType et, string key, int value);
		/// <summary>
		/// Keyed by MetaClass.ID; names are kept distinct only by the add methods, not by the
		/// table.
		/// </summary>
		private Hashtable m_metaclasses;
		/// <summary>
		/// Cache for GetRootMetaClasses, where an empty array means not computed, so an empty
		/// result is rebuilt on every call.
		/// </summary>
		private MetaClass[] m_rootclasses;
		private Hashtable m_enumtypes;
		public
		MetaClasses () {
			// Clear allocates the tables, so the constructor depends on it.
			Clear ();
		}
		public void 
		Clear () {
			m_metaclasses = new Hashtable ();
			m_enumtypes = new Hashtable ();
			m_rootclasses = new MetaClass[0];
		}
		public void 
		ClearEnumTypes () {
			m_enumtypes.Clear ();
		}
		public void 
		ClearMetaClasses () {
			m_metaclasses.Clear ();
			m_rootclasses = new MetaClass[0];
		}
		public void 
		ProcessMetaClasses (MetaClassFunc mcfunc) {
			foreach (MetaClass mc in m_metaclasses.Values) {
				mcfunc (mc);
			}
		}
		public void 
		ProcessPropertyDefs (PropertyDefFunc mpdfunc) {
			// The per-class walk is delegated to MetaClass.ProcessPropertyDefs.
			foreach (MetaClass mc in m_metaclasses.Values) {
				mc.ProcessPropertyDefs (mpdfunc);
			}
		}
		public void 
		ProcessEnumTypes (EnumTypeFunc etfunc) {
			foreach (MetaEnumType et in m_enumtypes.Values) {
				etfunc (et);
			}
		}
		public void 
		ProcessEnumValues (EnumValueFunc evfunc) {
			foreach (MetaEnumType et in m_enumtypes.Values) {
				et.ProcessEnumValues (evfunc);
			}
		}
		public string 
		MetaNamespace {
			get {
				return MetaStore.NamespaceURI;
			}
		}
		public string 
		Prefix {
			get {
				return "ixm";
			}
		}
		public int 
		ClassCount {
			get {
				return m_metaclasses.Values.Count;
			}
		}
		public int 
		EnumCount {
			get {
				return m_enumtypes.Values.Count;
			}
		}
		public int 
		PropertyCount {
			get {
				int count = 0;
				foreach (MetaClass mc in m_metaclasses.Values) {
					count += mc.PropertyCount;
				}
				return count;
			}
		}
		public MetaClass 
		CreateMetaClass () {
			MetaClass mc = new MetaClass ();
			// The class gets a free name but is not registered, so two calls before AddMetaClass
			// both get the same name and the second add renames it.
			mc.Name = GetUniqueMetaClassName ();
			return mc;
		}
		public MetaPropertyDef 
		CreatePropertyDef (MetaClass imc) {
			return new MetaPropertyDef (imc, this);
		}
		public void 
		AddMetaClass (MetaClass imc) {
			try {
				// A name clash renames the class rather than refusing it; a duplicate ID makes
				// Hashtable.Add throw, which is swallowed and leaves the class unregistered.
				if (ExistsMetaClass (imc.Name)) {
					imc.Name = GetUniqueMetaClassName ();
				}
				m_metaclasses.Add (imc.ID, imc);
				m_rootclasses = new MetaClass[0];
			} catch {
			}
		}
		public bool 
		AddMetaClass(string classname) {
			// Duplicate names are refused here, so the inner AddMetaClass never renames.
			if (ExistsMetaClass (classname)) {
				return false;
			}
			MetaClass mc = new MetaClass();
			mc.Name = classname;
			AddMetaClass (mc);
			return true;
		}
		public bool 
		AddPropertyDef (string classname, string propname, PropType ptype) {
			return AddPropertyDef (classname, propname, ptype, null);
		}
		public bool 
		AddPropertyDef (string classname, string propname, PropType ptype, string relatedType) {
			MetaClass mc = FindMetaClass (classname);
			if (mc == null || mc.ExistsPropertyDef (propname)) {
				return false;
			}
			MetaPropertyDef mpd = new MetaPropertyDef (mc, this);
			mpd.Name = propname;
			mpd.PropertyType = ptype;
			// The related type is looked up by name only for aggregate, associate and enum
			// properties; an unknown name leaves the relation null, and relatedType is ignored for
			// other types.
			switch (ptype) {
			case PropType.PropTypeAggregate:
			case PropType.PropTypeAssociate:
				mpd.RelatedMetaClass = FindMetaClass (relatedType);
				break;
			case PropType.PropTypeEnum:
				mpd.RelatedEnumType = GetEnumType (relatedType);
				break;
			}
			mc.AddPropertyDef (mpd);
			// A new aggregate property can turn a root class into a child, so the cache is
			// dropped.
			m_rootclasses = new MetaClass[0];
			return true;
		}
		public bool 
		AddEnumType (string enumname, EnumType etype) {
			if (ExistsEnumType (enumname)) {
				return false;
			}
			MetaEnumType et = new MetaEnumType ();
			et.Name = enumname;
			et.Type = etype;
			AddEnumType (et);
			return true;
		}
		public bool 
		AddEnumValue (string enumname, string key, int value) {
			MetaEnumType et = GetEnumType (enumname);
			// An unknown enum or an already used key is rejected without changing anything.
			if (et == null || et.Contains (key)) {
				return false;
			}
			et.Add (key, value);
			return true;
		}
		public bool 
		ExistsMetaClass (string name) {
			return (FindMetaClass (name) != null);
		}
		public bool 
		RemoveMetaClass (string classname) {
			MetaClass mc = FindMetaClass (classname);
			if (mc == null) {
				return false;
			}
			RemoveMetaClass (mc);
			return true;
		}
		public bool 
		RemovePropertyDef (string classname, string propname) {
			MetaClass mc = FindMetaClass (classname);
			if (mc == null) {
				return false;
			}
			MetaPropertyDef mpd = mc.FindByName (propname);
			if (mpd == null) {
				return false;
			}
			mc.RemovePropertyDef (mpd);
			m_rootclasses = new MetaClass[0];
			return true;
		}
		public bool 
		RemoveEnumType (string enumname) {
			MetaEnumType et = GetEnumType (enumname);
			if (et == null) {
				return false;
			}
			RemoveEnumType (et);
			return true;
		}
		public MetaClass 
		FindById (int id) {
			// The Hashtable indexer yields null for a missing key, so an unknown ID returns null.
			return (MetaClass) m_metaclasses[id];
		}
		public MetaClass 
		FindMetaClass (string name) {
			foreach (MetaClass mc in m_metaclasses.Values) {
				if (mc.Name == name) {
					return mc;
				}
			}
			return null;
		}
		public string 
		GetUniqueMetaClassName () {
			string nameStem = "MetaClass_";
			int i;
			// Tries MetaClass_1 to MetaClass_1000 in order; with MetaClass_1 and MetaClass_2 taken
			// it returns MetaClass_3, and past 1000 it appends the current local time.
			for(i=1; i<=1000; ++i) {
				string name1 = nameStem + i.ToString ();
				if (!ExistsMetaClass (name1)) {
					return name1;
				}
			}
			return nameStem + DateTime.Now.ToString ();
		}
		public void 
		RemoveMetaClass (MetaClass imc) {
			try {
				m_metaclasses.Remove (imc.ID);
				m_rootclasses = new MetaClass[0];
			} catch (Exception e) {
				Console.WriteLine ("Exception: {0} ", e);
			}
		}
		public MetaClass[] 
		GetMetaClasses () {
			// Returns a snapshot copy in hashtable order.
			MetaClass[] mcs = new MetaClass[m_metaclasses.Values.Count];
			m_metaclasses.Values.CopyTo (mcs, 0);
			return mcs;
		}
		public bool 
		IsRootMetaClass (MetaClass imc) {
			MetaClass[] rootclasses = GetRootMetaClasses ();
			foreach (MetaClass rootclass in rootclasses) {
				if (imc.ID == rootclass.ID) {
					return true;
				}
			}
			return false;
		}
		public MetaClass[] 
		GetRootMetaClasses () {
			if (m_rootclasses.Length > 0) {
				return m_rootclasses;
			}
			// Collects every class aggregated by some other class; a self-aggregation is skipped,
			// so a class aggregating only itself stays a root. For A aggregates B and B aggregates
			// C, the set is {B, C} and the roots are [A].
			Hashtable ht = new Hashtable ();
			foreach (MetaClass mc in m_metaclasses.Values) {
				MetaClass[] children = mc.GetRelatedMetaClasses (PropType.PropTypeAggregate);
				foreach (MetaClass child in children) {
					if (mc.ID != child.ID && !ht.Contains (child.ID)) {
						ht.Add (child.ID, child);
					}
				}
			}
			ArrayList rootclasses = new ArrayList ();
			foreach (MetaClass mc in m_metaclasses.Values) {
				if (!ht.Contains (mc.ID)) {
					rootclasses.Add (mc);
				}
			}
			m_rootclasses = new MetaClass[rootclasses.Count];
			rootclasses.CopyTo (m_rootclasses);
			return m_rootclasses;
		}
		public MetaEnumType[] 
		GetEnumTypes () {
			MetaEnumType[] ets = new MetaEnumType[m_enumtypes.Values.Count];
			m_enumtypes.Values.CopyTo (ets, 0);
			return ets;
		}
		public MetaEnumType 
		GetEnumType (int id) {
			return (MetaEnumType) m_enumtypes [id];
		}
		public MetaEnumType 
		GetEnumType (string name) {
			foreach (MetaEnumType et in m_enumtypes.Values) {
				if (et.Name == name) {
					return et;
				}
			}
			return null;
		}
		public int 
		GetEnumValue (string enumName, string valueName) {
			MetaEnumType et = GetEnumType (enumName);
			if (et != null) {
				return et.GetValue (valueName);
			}
			// Returns -2 when the enum type name is unknown; otherwise whatever GetValue gives for
			// the key.
			return -2;
		}
		public MetaEnumType 
		CreateEnumType () {
			return new MetaEnumType ();
		}
		public void 
		AddEnumType (MetaEnumType iet) {
			try {
				// A clash appends _1 once, so Colour becomes Colour_1, and the new name is not
				// checked again.
				if (ExistsEnumType (iet.Name)) {
					iet.Name = iet.Name + "_1";
				}
				m_enumtypes.Add (iet.ID, iet);
			} catch (Exception e) {
				Console.WriteLine ("Exception: {0} ", e);
			}
		}
		public void 
		RemoveEnumType (MetaEnumType iet) {
			try {
				m_enumtypes.Remove (iet.ID);
			} catch (Exception e) {
				Console.WriteLine ("Exception: {0} ", e);
			}
		}
		public bool 
		ExistsEnumType (string name) {
			foreach (MetaEnumType et in m_enumtypes.Values) {
				if (et.Name == name) {
					return true;
				}
			}
			return false;
		}
		public string 
		GetUniqueEnumTypeName () {
			string nameStem = "Enum_";
			int i;
			// Same scheme as class names: Enum_1 to Enum_1000, then the current time.
			for(i=1; i<=1000; ++i) {
				string name1 = nameStem + i.ToString ();
				if (!ExistsEnumType (name1)) {
					return name1;
				}
			}
			return nameStem + DateTime.Now.ToString ();
		}
	}
}
