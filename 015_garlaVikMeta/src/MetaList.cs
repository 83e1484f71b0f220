/*
 * Holds an ordered list of MetaObject items that either belong to a parent object through an
 * aggregate property or only refer to objects through an associate property. Add enforces the
 * ownership rule by moving aggregated objects out of their previous list. Association paths can be
 * recorded with AddUnresolved and turned into objects later by Resolve, which looks them up from a
 * root list. The Process methods walk the tree depth-first through each object's Aggregates.
 */
using System.Collections;

namespace garlaVik.Meta
{
	public class MetaList : IEnumerable
	{
		private ArrayList m_list;
		private MetaObject m_parent;
		private MetaPropertyDef m_propdef;
		/// <summary>
		/// Slash-separated paths recorded before their target objects can be looked up; Resolve
		/// reads them and never clears them.
		/// </summary>
		private System.Collections.Specialized.StringCollection m_unresolved;

		public MetaList()
		{
			this.Clear();
		}

		/// <summary>
		/// Drops every reference, so any later call that touches the list fails until Clear is
		/// called.
		/// </summary>
		internal void Close()
		{
			m_list = null;
			m_parent = null;
			m_propdef = null;
			m_unresolved = null;
		}

		public MetaObject this[int index]
		{
			get
			{
				return (MetaObject)m_list[index];
			}
		}

		/// <summary>
		/// Also detaches the list from its parent and property definition, so it reads as a root
		/// list afterwards.
		/// </summary>
		public void Clear()
		{
			m_list = new ArrayList();
			m_unresolved = new System.Collections.Specialized.StringCollection();
			m_parent = null;
			m_propdef = null;
		}

		public MetaObject Parent
		{
			get { return m_parent; }
			set { m_parent = value; }
		}

		public string Key
		{
			// Needs both Parent and PropertyDef set; for a parent with key "7" and SeqNo 3 this
			// gives "7.3".
			get { return m_parent.Key + "." + m_propdef.SeqNo; }
		}

		public void AddUnresolved(string assocPath)
		{
			m_unresolved.Add(assocPath);
		}

		/// <summary>
		/// Each path is searched from mlroot; the first missing one throws, leaving objects
		/// resolved before it already added.
		/// </summary>
		public void Resolve(MetaList mlroot)
		{
			foreach (string path in m_unresolved)
			{
				MetaObject o = mlroot.FindByPath(path);
				if (o == null)
				{
					MetaStoreException pe = new MetaStoreException("Could not find associated object '" + path + "'");
					throw pe;
				}
				else
					this.Add(o);
			}
		}

		public bool IsRootList { get { return (m_parent == null); } }

		/// <summary>
		/// For "A/B/C", finds A by name here, then asks each of A's aggregate lists for "B/C" and
		/// returns the first hit; any missing segment gives null.
		/// </summary>
		public MetaObject FindByPath(string path)
		{
			int specidx = path.IndexOf('/');
			string name = specidx < 0 ? path : path.Substring(0, specidx);
			MetaObject o = this.FindByName(name);

			if (o == null) return null;

			if (specidx >= 0)
			{
				MetaObject match = null;
				foreach (MetaList ml in o.Aggregates)
				{
					match = ml.FindByPath(path.Substring(specidx + 1));
					if (match != null) break;
				}
				return match;
			}

			return o;
		}

		public int GetAcceptedCount(string access)
		{
			int c = 0;
			foreach (MetaObject o in m_list)
			{
				if (o.Accepts(access)) c++;
			}
			return c;
		}

		public int GetMarkedCount()
		{
			int c = 0;
			foreach (MetaObject o in m_list)
			{
				if (o.Marked) c++;
			}
			return c;
		}

		public MetaObject FindByName(string s)
		{
			foreach (MetaObject o in m_list)
			{
				// The name match ignores case.
				if (o.Name.ToUpper() == s.ToUpper()) return o;
			}
			return null;
		}

		/// <summary>
		/// Duplicates are detected by reference, and a rejected duplicate returns false.
		/// </summary>
		public bool Add(MetaObject mo)
		{
			foreach (MetaObject o in m_list)
			{
				if (o == mo)
					return false;
			}

			m_list.Add(mo);

			// With no property definition or an aggregate one, this list becomes the owner, so the
			// object is first removed from its previous owning list.
			if (m_propdef == null || m_propdef.PropertyType == PropType.PropTypeAggregate)
			{
				if (mo.ParentList != null)
				{
					mo.ParentList.Remove(mo);
				}
				mo.ParentList = this;
			}

			if (m_propdef != null && m_propdef.PropertyType == PropType.PropTypeAssociate)
				mo.AddReferringList(this);

			return true;
		}

		public void Remove(MetaObject o)
		{
			m_list.Remove(o);
		}

		public void RemoveAt(int index)
		{
			m_list.RemoveAt(index);
		}

		public void RemoveAll()
		{
			m_list.Clear();
		}

		/// <summary>
		/// newidx counts positions after the removal: with [a,b,c], Reposition(0,2) leaves [a] out,
		/// giving [b,c], then [b,c,a].
		/// </summary>
		public void Reposition(int oldidx, int newidx)
		{
			MetaObject mo = m_list[oldidx] as MetaObject;
			m_list.RemoveAt(oldidx);
			m_list.Insert(newidx, mo);
		}

		public int Count
		{
			get { return m_list.Count; }
		}

		public string PropertyName
		{
			get { return this.m_propdef.Name; }
		}

		public MetaPropertyDef PropertyDef
		{
			get { return m_propdef; }
			set { m_propdef = value; }
		}

		public System.Collections.Specialized.ListDictionary DataMap
		{
			get
			{
				// Maps each object to its name; Add's duplicate check keeps the keys distinct.
				System.Collections.Specialized.ListDictionary ld = new System.Collections.Specialized.ListDictionary();
				foreach (MetaObject o in m_list)
				{
					ld.Add(o, o.Name);
				}

				return ld;
			}
		}

		/// <summary>
		/// Pre-order walk: each object is visited before the objects in its aggregate lists.
		/// </summary>
		public void ProcessAllObjects(MetaStore.MetaObjectFunc mofunc)
		{
			foreach (MetaObject o in m_list)
			{
				mofunc(o);
				foreach (MetaList ml in o.Aggregates)
				{
					ml.ProcessAllObjects(mofunc);
				}
			}
		}

		public void ProcessListObjects(MetaStore.MetaObjectFunc mofunc)
		{
			foreach (MetaObject o in m_list)
			{
				mofunc(o);
			}
		}

		/// <summary>
		/// Visits the aggregate lists below this list's objects at every depth, but not this list
		/// itself.
		/// </summary>
		public void ProcessAggregates(MetaStore.MetaListFunc mlfunc)
		{
			foreach (MetaObject o in m_list)
			{
				foreach(MetaList ml in o.Aggregates)
				{
					mlfunc(ml);
					ml.ProcessAggregates(mlfunc);
				}
			}
		}

		/// <summary>
		/// Associate lists are reported but not descended into; only aggregate lists are followed.
		/// </summary>
		public void ProcessAssociates(MetaStore.MetaListFunc mlfunc)
		{
			foreach (MetaObject o in m_list)
			{
				foreach (MetaList ml in o.Associates)
				{
					mlfunc(ml);
				}

				foreach (MetaList ml in o.Aggregates)
				{
					ml.ProcessAssociates(mlfunc);
				}
			}
		}

		public void ProcessMetaValues(MetaStore.MetaValueFunc valfunc)
		{
			foreach (MetaObject o in m_list)
			{
				foreach (MetaValue mv in o.Values)
				{
					valfunc(o, mv);
				}

				foreach (MetaList ml in o.Aggregates)
				{
					ml.ProcessMetaValues(valfunc);
				}
			}
		}

		#region "IEnumerator and IEnumerable Implementation"

		public MetaListEnumerator GetEnumerator()
		{
			return new MetaListEnumerator(this);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Reads by index from the live list, so changes during enumeration are seen; Current is
		/// valid only after MoveNext returns true.
		/// </summary>
		public class MetaListEnumerator : IEnumerator
		{
			private int nIndex;
			private MetaList collection;

			public MetaListEnumerator(MetaList coll)
			{
				collection = coll;
				nIndex = -1;
			}

			public void Reset()
			{
				nIndex = -1;
			}

			public bool MoveNext()
			{
				nIndex++;
				return (nIndex < collection.Count);
			}

			public MetaObject Current
			{
				get
				{
					return (collection[nIndex]);
				}
			}

			object IEnumerator.Current
			{
				get { return this.Current; }
			}
		}

		#endregion
	}
}
