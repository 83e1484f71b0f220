/*
 * Represents a named enumeration whose string keys map to integer values in a SortedList, so
 * index-based access to keys and values follows the sort order of the keys. Static helpers convert
 * the storage type to and from its text form, and DataMap gives the reverse lookup from value to
 * key.
 */
using System;
using System.Collections;
using System.Collections.Specialized;


namespace garlaVik.Meta
{
	public class MetaEnumType
	{
		public string m_name;
		public int m_enumid;
		public EnumType m_type;
		public SortedList m_values;

		public static string EnumTypeText(EnumType et)
		{
			switch (et)
			{
				case EnumType.EnumTypeInteger:
					return "Integer";
				case EnumType.EnumTypeByte:
					return "Byte";
				default:
					// Any other type gives *, which EnumTypeFromText maps back to EnumTypeNone.
					return "*";
			}
		}
		public static EnumType EnumTypeFromText(string s)
		{
			switch (s)
			{
				case "Integer":
					return EnumType.EnumTypeInteger;
				case "Byte":
					return EnumType.EnumTypeByte;
				default:
					return EnumType.EnumTypeNone;
			}
		}


		public MetaEnumType()
		{
			m_values = new SortedList();
			m_type = EnumType.EnumTypeInteger;
			m_enumid = 0;
			m_name = "[new]";
		}

		public int Count { get { return m_values.Count; } }
		public bool Contains(string key) { return m_values.ContainsKey(key); }
		public string GetKey(int index) { return (string)m_values.GetKeyList()[index]; }
		public int GetValue(int index) { return (int)m_values.GetValueList()[index]; }
		/// <summary>
		/// A linear scan that returns -1 when the key is absent. The string indexer below instead
		/// unboxes the stored value and throws when the key is missing.
		/// </summary>
		public int GetValue(string key) 
		{
			int i = 0;
			foreach(string k in m_values.Keys)
			{
				if (k.Equals(key))
					return (int)m_values.GetValueList()[i];
				i++;
			}
			return -1;
		}
		public string Name { get { return m_name; } set { m_name = value; } }
		public int ID { get { return m_enumid; } set { m_enumid = value; } }
		public EnumType Type { get { return m_type; } set { m_type = value; } }
		/// <summary>
		/// Setting through the indexer adds a new key or replaces an existing value, without the _1
		/// renaming that Add applies.
		/// </summary>
		public int this[string key] { get { return (int)m_values[key]; } set { m_values[key] = value; } }
		public bool IsEqual(MetaEnumType iet)
		{
			if (m_enumid != iet.ID && m_enumid != 0 && iet.ID != 0)
				return false;
			if (m_type != iet.Type)
				return false;
			if (m_name != iet.Name)
				return false;
			return true;
		}
		public void Add(string key, int value)
		{
			// A taken key such as Red is stored as Red_1. If Red_1 is also taken, SortedList.Add
			// throws ArgumentException.
			if(m_values.ContainsKey(key))
				key += "_1";
			m_values.Add(key, value);
		}
		public void Remove(string key)
		{
			m_values.Remove(key);
		}
		public override string ToString()
		{
			return m_name;
		}

		public void ProcessEnumValues(MetaClasses.EnumValueFunc evfunc)
		{
			for (int i = 0; i < Count; i ++)
				evfunc(this, this.GetKey(i), this.GetValue(i));			
		}

		/// <summary>
		/// Maps value to key; when two keys share a value, the later key in sort order is kept.
		/// </summary>
		public System.Collections.Specialized.ListDictionary DataMap
		{
			get
			{
				System.Collections.Specialized.ListDictionary lunamap = new System.Collections.Specialized.ListDictionary();
				for (int i = 0; i < Count; i ++)
					lunamap[this.GetValue(i)] = this.GetKey(i);
				return lunamap;
			}
		}
	}
}
