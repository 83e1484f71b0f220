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
		/// Indexed access reads and writes only this list; the Hashtable is created but never read
		/// or written by any member here.
		/// </summary>
		private ArrayList m_list;
		private Hashtable m_table;
		public DictionaryArray()
		{
			m_list=new ArrayList();
			m_table=new Hashtable();
		}
		/// <summary>
		/// The same capacity is handed to both the list and the table.
		/// </summary>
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
		}

		public void Insert(int index, object value)
		{
		}

		public void Remove(object value)
		{
		}

		public bool Contains(object value)
		{
			return false;
		}

		public void Clear()
		{
		}

		public int IndexOf(object value)
		{
			return 0;
		}

		public int Add(object value)
		{
			return 0;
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

		/// <summary>
		/// Always zero, even after values are set through the int indexer.
		/// </summary>
		public int Count
		{
			get
			{
				return 0;
			}
		}

		public void CopyTo(Array array, int index)
		{
		}

		public object SyncRoot
		{
			get
			{
				return null;
			}
		}
		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Returns null, so a foreach over this object throws a NullReferenceException.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return null;
		}
		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return null;
		}
		#endregion

		#region IDictionary Members

		public object this[object key]
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public ICollection Values
		{
			get
			{
				return null;
			}
		}

		void IDictionary.Add(object key, object value)
		{
		}

		public ICollection Keys
		{
			get
			{
				return null;
			}
		}
		#endregion
	}
}
