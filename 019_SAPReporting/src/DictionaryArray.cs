/*
 * Keeps values in order in an ArrayList while a Hashtable maps keys to those same values, so one
 * object can serve as an IList or an IDictionary. Position, Count, Contains and the public
 * enumerator read only the list; key lookup, Keys and the explicit IDictionary enumerator read
 * only the table. Keyed writes through the object indexer or IDictionary.Add update both stores,
 * while Add, Insert and the int indexer touch only the list. Remove takes the value out of the
 * list and drops every key mapped to an equal value.
 */
using System;
using System.Collections;

namespace SAP.Reporting
{

	/// <summary>
	/// Summary description for DictionaryArray.
	/// </summary>
	public class DictionaryArray : IList, IDictionary
	{
		/// <summary>
		/// The values in order; m_table finds a value by its key.
		/// </summary>
		private ArrayList m_list;
		/// <summary>
		/// Maps each key to its value; that same value object also sits in m_list.
		/// </summary>
		private Hashtable m_table;
		public DictionaryArray()
		{
			m_list=new ArrayList();
			m_table=new Hashtable();
		}
		public DictionaryArray(int capacity)
		{
			m_list=new ArrayList(capacity);
			m_table=new Hashtable(capacity);
		}
		#region IList Members

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public object this[int index]
		{
			get
			{
				return m_list[index];
			}
			set
			{
				m_list[index]=value;
			}
		}

		public void RemoveAt(int index)
		{
			// Removes by value, not position: the first equal item in the list goes, along with
			// every key whose value equals it.
			Remove(m_list[index]);
		}

		public void Insert(int index, object value)
		{
			m_list.Insert(index, value);
		}

		public void Remove(object value)
		{
			m_list.Remove(value);
			// The keys are copied into a new ArrayList first, because removing entries from the
			// Hashtable while enumerating its own Keys collection would throw.
			foreach (object key in new ArrayList(m_table.Keys))
			{
				if (Equals(m_table[key], value)) m_table.Remove(key);
			}
		}

		public bool Contains(object value)
		{
			return m_list.Contains(value);
		}

		public void Clear()
		{
			m_list.Clear();
			m_table.Clear();
		}

		public int IndexOf(object value)
		{
			return m_list.IndexOf(value);
		}

		public int Add(object value)
		{
			return m_list.Add(value);
		}
		#endregion

		#region ICollection Members

		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public int Count
		{
			get
			{
				return m_list.Count;
			}
		}

		public void CopyTo(Array array, int index)
		{
			m_list.CopyTo(array, index);
		}

		public object SyncRoot
		{
			get
			{
				return m_list.SyncRoot;
			}
		}
		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return m_list.GetEnumerator();
		}
		/// <summary>
		/// Casting to IDictionary enumerates the table's key/value pairs, while the public
		/// GetEnumerator yields the list's values in order.
		/// </summary>
		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return m_table.GetEnumerator();
		}
		#endregion

		#region IDictionary Members

		/// <summary>
		/// Setting a new key appends its value; setting a known key replaces its value in place.
		/// </summary>
		public object this[object key]
		{
			get
			{
				return m_table[key];
			}
			set
			{
				if (m_table.ContainsKey(key))
				{
					// IndexOf finds the first list item equal to the key's old value, and that
					// slot takes the new value; for example, a key whose value sits at index 2
					// keeps its place at index 2.
					m_list[m_list.IndexOf(m_table[key])] = value;
				}
				else
				{
					m_list.Add(value);
				}
				m_table[key] = value;
			}
		}

		public ICollection Values
		{
			get
			{
				return m_list;
			}
		}

		void IDictionary.Add(object key, object value)
		{
			// The table is filled first, so a duplicate key throws before anything is appended to
			// the list.
			m_table.Add(key, value);
			m_list.Add(value);
		}

		public ICollection Keys
		{
			get
			{
				return m_table.Keys;
			}
		}
		#endregion
	}
}
