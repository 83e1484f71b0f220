/*
 * Runs the live instance collection: a list of root objects plus a Hashtable from ID to object.
 * Attaching an object assigns its ID and places it either in the root list or under a parent's
 * property list. Lookups work by ID or by slash-separated paths that alternate object and property
 * names. The count properties reset the shared m_counter, walk the tree with a private callback,
 * and read the total back.
 */
using System;
using System.Collections;

namespace garlaVik.Meta {
	//********************************************
	//Container for Running collection of instances.
	public class MetaObjects {
		private MetaList m_roots;
		private Hashtable m_objects;
		/// <summary>
		/// Kept one above the largest ID attached so far.
		/// </summary>
		private int m_nextid;
		/// <summary>
		/// Scratch total shared by the count properties and their callbacks.
		/// </summary>
		private int m_counter;
		//********************************************
		public MetaObjects() {
			m_roots = new MetaList();
			m_objects = new Hashtable();
			m_nextid = 1;
		}
		//************************************************
		// Methods for finding an object
		//************************************************
		public MetaObject FindById(int id) {
			// A missing key yields null from the Hashtable, so the result is null.
			return (MetaObject)m_objects[id];
		}
		public MetaObject FindByPath(string path) {
			return m_roots.FindByPath(path);
		}
		public MetaObject FindMetaObject(string fullpath) {
			// The path alternates object and property names and must have odd length: "A/items/B"
			// finds root A, then child B in A's "items". Even counts are rejected.
			string[] fullpaths = fullpath.Split('/');
			int fullcount = fullpaths.Length;
			if (fullcount % 2 == 0)
				return null;
			MetaObject mo = m_roots.FindByName(fullpaths[0]);
			for (int i = 1; mo != null && i < fullcount; i += 2)
				mo = mo.FindChildByName(fullpaths[i], fullpaths[i+1]);
			return mo;
		}
		public MetaList FindMetaList(string fullpath) {
			// The path must end with a property name, so the count is even: "A/items" gives root
			// A's "items" list, and "A/items/B/sub" gives B's "sub" list.
			string[] fullpaths = fullpath.Split('/');
			int fullcount = fullpaths.Length;
			if (fullcount <= 1 || fullcount % 2 == 1)
				return null;
			MetaObject mo = m_roots.FindByName(fullpaths[0]);
			for (int i = 1; mo != null && i < fullcount - 1; i += 2)
				mo = mo.FindChildByName(fullpaths[i], fullpaths[i+1]);
			if (mo == null)
				return null;
			return mo.FindMetaList(fullpaths[fullpaths.Length-1]);
		}
		//************************************************
		// Counters for Objects, Attributes and Relations
		//************************************************
		public int MetaObjectCount {
			get {
				// Reset before each walk so repeated reads do not accumulate.
				m_counter = 0;
				m_roots.ProcessAllObjects(new MetaStore.MetaObjectFunc(MetaObjectCounter));
				return m_counter;
			}
		}
		public int MetaValueCount {
			get {
				m_counter = 0;
				m_roots.ProcessMetaValues(new MetaStore.MetaValueFunc(MetaValueCounter));
				return m_counter;
			}
		}
		public int AggregateCount {
			get {
				m_counter = 0;
				m_roots.ProcessAggregates(new MetaStore.MetaListFunc(MetaListCounter));
				return m_counter;
			}
		}
		public int AssociateCount {
			get {
				m_counter = 0;
				m_roots.ProcessAssociates(new MetaStore.MetaListFunc(MetaListCounter));
				return m_counter;
			}
		}
		private void MetaObjectCounter(MetaObject mo) {
			m_counter += 1;
		}
		private void MetaValueCounter(MetaObject mo, MetaValue mv) {
			m_counter += 1;
		}
		private void MetaListCounter(MetaList ml) {
			// Adds each list's Count, so AggregateCount and AssociateCount report entries in the
			// lists rather than the number of lists.
			m_counter += ml.Count;
		}
		//************************************************
		// Miscellaneous Instance Procedures
		//************************************************
		public MetaList RootObjects {
			get {
				return m_roots;
			}
		}
		public void ResolveAssociations() {
			foreach (MetaObject mo in m_roots)
				mo.ResolveAssociations(m_roots);
		}
		//*******************************************
		// Methods for creating, attaching and detaching instances
		//*******************************************
		public MetaObject CreateMetaObject(int id, MetaClass mc, MetaObject moParent, MetaPropertyDef mpd) {
			MetaObject mo = new MetaObject(mc);
			mo.ID = id;
			AttachMetaObject(mo, moParent, mpd);
			return mo;
		}
		public void AttachMetaObject(MetaObject mo, MetaObject moParent, MetaPropertyDef mpd) {
			// An ID of zero or below is assigned the next free ID. Explicit IDs raise m_nextid:
			// with m_nextid 1, attaching ID 5 makes it 6, and the next ID-0 object gets 6.
			if (mo.ID <= 0)
				mo.ID = m_nextid;
			m_nextid = ((mo.ID >= m_nextid) ? mo.ID + 1 : m_nextid);
			// Hashtable.Add throws on a duplicate ID before the object joins any list.
			m_objects.Add(mo.ID, mo);
			if (moParent == null)
				m_roots.Add(mo);
			else
				moParent.AddRef(mpd, mo);
		}
		public void DetachMetaObject(MetaObject mo) {
			m_objects.Remove(mo.ID);
			m_roots.Remove(mo);
			mo.ParentList.Remove(mo);
			foreach (MetaList ml in mo.ReferringLists)
				ml.Remove(mo);
		}
		internal void RemoveMetaObject(MetaObject mo) {
			// Only the ID table is touched; MetaStore.RemoveMetaObject handles the children and
			// calls Close.
			m_objects.Remove(mo.ID);
		}

		public void Clear() {
			m_roots.Clear();
			m_objects.Clear();
		}
		//*********************************************
		// Methods for Processing Instances
		//*********************************************
		public void ProcessAllObjects(MetaStore.MetaObjectFunc mofunc) {
			m_roots.ProcessAllObjects(mofunc);
		}
		public void ProcessRootObjects(MetaStore.MetaObjectFunc mofunc) {
			m_roots.ProcessListObjects(mofunc);
		}
		public void ProcessAggregates(MetaStore.MetaListFunc mlfunc) {
			m_roots.ProcessAggregates(mlfunc);
		}
		public void ProcessAssociates(MetaStore.MetaListFunc mlfunc) {
			m_roots.ProcessAssociates(mlfunc);
		}
		public void ProcessMetaValues(MetaStore.MetaValueFunc valfunc) {
			m_roots.ProcessMetaValues(valfunc);
		}
	}
}
