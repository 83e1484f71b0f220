/*
 * Holds one instance of a MetaClass. The constructor walks the class's property definitions and
 * sorts each one into a value slot, an aggregate list of owned children, or an associate list of
 * references. The object tracks two things: the list that contains it, and the lists elsewhere
 * that refer to it. Path, FullPath and IndexPath are all built by climbing from the parent list to
 * its owner. Close unhooks the object from both kinds of list and closes its own lists, then nulls
 * its arrays, so the object must not be used after Close.
 */
using System;
using System.IO;
using System.Collections;

namespace garlaVik.Meta {
	//********************************************
	// MetaObject Class  for storing an instance of a MetaClass.
	public class MetaObject {
		/// <summary>
		/// Shared by every instance of the class; its property definitions fix the size and order
		/// of the three arrays below.
		/// </summary>
		private MetaClass m_metaclass;
		private int m_id;
		private string m_name;
		private string m_access;
		private string m_description;
		private string m_searchstring;
		private DateTime m_created;
		/// <summary>
		/// One slot per value-type property definition, filled in the order those definitions
		/// appear in the class.
		/// </summary>
		private MetaValue[] m_values;
		private MetaList[] m_aggregates;
		private MetaList[] m_associates;
		/// <summary>
		/// Lists outside the parent list that hold this object; maintained through AddReferringList
		/// and DeleteReferringList so Close can remove the object from each of them.
		/// </summary>
		private ArrayList m_referringlists;
		/// <summary>
		/// Null until the object is placed in a list; Path, Index and IsRoot all depend on it.
		/// </summary>
		private MetaList m_parentlist;
		private ObjectState m_state;
		private bool m_marked;
		//********************************************
		// Constructor - Allocate storage.
		public MetaObject(MetaClass mc) {
			m_parentlist = null;
			m_metaclass		= mc;
			m_id			= 0;
			m_name			= "";
			m_access		= "";
			m_description	= "";
			m_searchstring	= "";
			m_state			= ObjectState.Normal;
			m_marked		= false;
			m_created		= DateTime.Now;
			//***************************
			// allocate space for metavalues, associations and aggregations.
			int n_metapropertydefs = m_metaclass.PropertyCount;
			// With no property definitions the arrays are allocated empty, so Close, FindMetaList,
			// SetValue and the other loops over them see no entries on such an object.
			if (n_metapropertydefs == 0) {
				m_aggregates		= new MetaList[0];
				m_associates		= new MetaList[0];
				m_referringlists	= new ArrayList();
				m_values			= new MetaValue[0];
				return;
			}
			// The class counts size the arrays exactly, and the loop below fills them with running
			// counters, so the nth aggregate definition lands in m_aggregates[n-1].
			int n_aggregates	= m_metaclass.AggregateCount;
			int n_associates	= m_metaclass.AssociateCount;
			int n_values		= m_metaclass.ValueCount;
			m_aggregates  		= new MetaList[n_aggregates];
			m_associates  		= new MetaList[n_associates];
			m_referringlists	= new ArrayList();
			m_values 			= new MetaValue[n_values];
			//***************************
			int n_aggregate	= 0;
			int n_associate	= 0;
			int n_metavalue	= 0;
			// process associations
			for (int i = 0; i < n_metapropertydefs; i++) {
				MetaList ml;
				MetaValue mv;
				MetaPropertyDef mpd = m_metaclass[i];
				switch (mpd.PropertyType) {
					case PropType.PropTypeAggregate:
						ml = new MetaList();
						ml.PropertyDef = mpd;
						ml.Parent = this;
						m_aggregates[n_aggregate++] = ml;
						break;
					case PropType.PropTypeAssociate:
						ml = new MetaList();
						ml.PropertyDef = mpd;
						ml.Parent = this;
						m_associates[n_associate++] = ml;
						break;
					case PropType.PropTypeEnum:
						mv = new MetaValue();
						mv.PropertyDef = mpd;
						// Enum values start as boxed int 0.
						mv.Value = 0;
						m_values[n_metavalue++] = mv;
						break;
					case PropType.PropTypeFloat:
						mv = new MetaValue();
						mv.PropertyDef = mpd;
						// Boxed as double so that later unboxing with (double) succeeds; unboxing
						// a boxed int as double would throw.
						mv.Value = (double)0;
						m_values[n_metavalue++] = mv;
						break;
					case PropType.PropTypeInteger:
						// Integer slots keep a null Value, so GetValue returns null for them until
						// a value is set.
						mv = new MetaValue();
						mv.PropertyDef = mpd;
						m_values[n_metavalue++] = mv;
						break;
					case PropType.PropTypeString:
						mv = new MetaValue();
						mv.PropertyDef = mpd;
						mv.Value = "";
						m_values[n_metavalue++] = mv;
						break;
				}

			}
		}
		/// <summary>
		/// Order matters: the object leaves its parent list and every referring list before its own
		/// lists are closed and all arrays are nulled.
		/// </summary>
		internal void Close() {
			if (m_parentlist != null) {
				m_parentlist.Remove(this);
				m_parentlist = null;
			}
			foreach (MetaList ml in ReferringLists)
				ml.Remove(this);
			m_referringlists = null;
			foreach (MetaList ml in Aggregates)
				ml.Close();
			m_aggregates = null;
			foreach (MetaList ml in Associates)
				ml.Close();
			m_associates = null;
			m_values = null;
		}
		//********************************************
		// MetaObjectProperties
		public bool IsRoot {
			get {
				// True both for a detached object and for one sitting in a list flagged as the
				// root list.
				return m_parentlist == null || m_parentlist.IsRootList;
			}
		}
		public bool Accepts(string access) {
			// "*" accepts any object; an empty m_access falls back to MetaStore.DefaultAccess,
			// passed through Access.PlusString.
			if (access == "*")
				return true;
			Access mac;
			if (m_access == "") {
				Access allgroup = new Access(MetaStore.DefaultAccess);
				mac = new Access(allgroup.PlusString());
			}
			else
				mac = new Access(m_access);
			return mac.Accept(access);
		}
		public ObjectState State {
			get {
				return m_state;
			}
			set {
				m_state = value;
			}
		}
		public bool Marked {
			get {
				return m_marked;
			}
			set {
				m_marked = value;
			}
		}
		public string Path {
			get {
				// Recursive. For root "A" with child "B", Path of B is "A/B"; an object with no
				// parent list returns just its own Name.
				if (m_parentlist != null) {
					MetaObject mo = m_parentlist.Parent;
					if (mo != null)
						return mo.Path + "/" + Name;
				}
				return Name;
			}
		}
		public string FullPath {
			get {
				// Adds the containing property's name before the object's name: child "B" in root
				// A's property "items" gives "A/items/B".
				if (m_parentlist != null) {
					MetaObject mo = m_parentlist.Parent;
					if (mo != null)
						return mo.Path + "/" + m_parentlist.PropertyDef.Name + "/" + Name;
				}
				return Name;
			}
		}
		internal int IndexOfList(MetaList ml) {
			// Only aggregates are searched, so an associate list or a list from another object
			// gives -1.
			for (int i = 0; i < m_aggregates.Length; i++)
				if (m_aggregates[i] == ml)
					return i;
			return -1;
		}
		internal ArrayList ArrayPath {
			get {
				// Built leaf-first: the object's own index, then its list's index in the parent,
				// then the parent's ArrayPath. For a root at index 0 whose child sits at index 2
				// in aggregate list 1, the result is [2,1,0].
				ArrayList al = new ArrayList();
				al.Add(Index);
				if (m_parentlist != null) {
					MetaObject mo = m_parentlist.Parent;
					if (mo != null) {
						al.Add(mo.IndexOfList(m_parentlist));
						al.AddRange(mo.ArrayPath);
					}
				}
				return al;
			}
		}
		public int[] IndexPath {
			get {
				ArrayList al = ArrayPath;
				// Reversed to root-first order, so the example above becomes [0,1,2].
				al.Reverse();
				int[] ipath = new int[al.Count];
				int n = 0;
				foreach (int i in al)
					ipath[n++] = i;
				return ipath;
			}
		}
		public MetaList ParentList {
			get {
				return m_parentlist;
			}
			set {
				m_parentlist = value;
			}
		}
		public int ID {
			get {
				return m_id;
			}
			set {
				m_id = value;
			}
		}
		public string Key {
			get {
				return ID.ToString();
			}
		}
		public DateTime Created {
			get {
				return m_created;
			}
			set {
				m_created = value;
			}
		}
		public string Name {
			get {
				return m_name;
			}
			set {
				m_name = value;
			}
		}
		public string Description {
			get {
				return m_description;
			}
			set {
				m_description = value;
			}
		}
		public string Access {
			get {
				return m_access;
			}
			set {
				m_access = value;
			}
		}
		public string SearchString {
			get {
				return m_searchstring;
			}
			set {
				m_searchstring = value;
			}
		}
		public MetaClass MetaClass {
			get {
				return m_metaclass;
			}
			set {
				m_metaclass = value;
			}
		}
		public MetaValue[] Values {
			get {
				return m_values;
			}
			set {
				m_values = value;
			}
		}
		public MetaList[] Aggregates {
			get {
				return m_aggregates;
			}
			set {
				m_aggregates = value;
			}
		}
		public MetaList[] Associates {
			get {
				return m_associates;
			}
			set {
				m_associates = value;
			}
		}
		public ArrayList ReferringLists {
			get {
				return m_referringlists;
			}
		}
		internal void AddReferringList(MetaList ml) {
			m_referringlists.Add(ml);
		}
		internal void DeleteReferringList(MetaList ml) {
			m_referringlists.Remove(ml);
		}
		public MetaList FindMetaList(string propname) {
			// The definition is matched by reference, first among the aggregates and then among
			// the associates; the result is null for an unknown name or a value property.
			MetaPropertyDef mpd = m_metaclass.FindByName(propname);
			if (mpd == null)
				return null;
			foreach (MetaList ml in m_aggregates) {
				if (ml.PropertyDef == mpd)
					return ml;
			}
			foreach (MetaList ml in m_associates) {
				if (ml.PropertyDef == mpd)
					return ml;
			}
			return null;
		}
		public MetaObject FindChildByName(string propname, string objname) {
			MetaPropertyDef mpd = m_metaclass.FindByName(propname);
			return FindChild(mpd, objname);
		}

		public MetaObject FindChild(MetaPropertyDef mpd, string objname) {
			MetaObject mo = null;
			if (mpd == null)
				return null;
			// Only aggregates are searched, and only the first list with this definition.
			foreach (MetaList ml in m_aggregates) {
				if (ml.PropertyDef == mpd) {
					mo = ml.FindByName(objname);
					break;
				}
			}
			return mo;
		}
		public void ProcessAssociatedObjects(MetaPropertyDef mpd, MetaStore.MetaObjectFunc mofunc) {
			foreach (MetaList ml in Associates) {
				if (ml.PropertyDef == mpd)
					ml.ProcessListObjects(mofunc);
			}
		}
		public void ResolveAssociations(MetaList mlroot) {
			// Associate lists are resolved against the root list, then the method recurses into
			// owned children, so one call per root covers the whole owned tree.
			foreach (MetaList ml in m_associates)
				ml.Resolve(mlroot);
			foreach (MetaList ml in m_aggregates)
				foreach (MetaObject mo in ml)
					mo.ResolveAssociations(mlroot);
		}
		public void SetValue(MetaPropertyDef mpd, object ovalue) {
			// Only the first matching slot is set; an unknown definition is silently ignored.
			foreach (MetaValue mv in m_values) {
				if (mv.PropertyDef == mpd) {
					mv.Value = ovalue;
					break;
				}
			}
		}
		public void SetValue(string propname, object ovalue) {
			foreach (MetaValue mv in m_values) {
				if (mv.PropertyDef.Name == propname) {
					mv.Value = ovalue;
					break;
				}
			}
		}
		public object GetValue(string propname) {
			// Returns null for an unknown name as well as for a stored null.
			foreach (MetaValue mv in m_values) {
				if (mv.PropertyDef.Name == propname)
					return mv.Value;
			}
			return null;
		}
		public bool AddRef(MetaPropertyDef mpd, MetaObject mo) {
			// Any non-aggregate type is looked up among the associates; the result is the list's
			// Add result, or false when no list matches.
			MetaList[] mls = (mpd.PropertyType == PropType.PropTypeAggregate) ? m_aggregates : m_associates;
			foreach (MetaList ml in mls) {
				if (ml.PropertyDef == mpd)
					return ml.Add(mo);
			}
			return false;
		}
		public MetaObject GetChild(MetaPropertyDef mpd, string name) {
			// Works as find-or-create. The new object takes its class from mpd.RelatedMetaClass
			// and keeps ID 0; if AddRef fails it is dropped and null is returned.
			MetaObject mo = FindChild(mpd, name);
			if (mo != null)
				return mo;
			mo = new MetaObject(mpd.RelatedMetaClass);
			mo.Name = name;
			if (!AddRef(mpd, mo))
				return null;
			return mo;
		}

		public void AddUnresolved(MetaPropertyDef mpd, string assocPath) {
			// Calls with non-associate properties do nothing. The path goes to the matching list,
			// and ResolveAssociations later calls Resolve on that list.
			if (mpd.PropertyType == PropType.PropTypeAssociate) {
				foreach (MetaList ml in m_associates) {
					if (ml.PropertyDef == mpd) {
						ml.AddUnresolved(assocPath);
						break;
					}
				}
			}
		}
		
		public int Index {
			get {
				// Linear search by reference; the result is -1 when there is no parent list or the
				// object is not found in it.
				if ( m_parentlist != null ) {
					for ( int i=0;i<m_parentlist.Count; i++ ) {
						if ( m_parentlist[i] == this )
							return i;
					}
				}
				return -1;
			}
		}
	}
}
