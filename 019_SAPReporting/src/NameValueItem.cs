/*
 * Pairs a display name with a string value and an optional tag. ToString returns the name, so
 * lists show names, while equality and the == and != operators compare only Value. The static
 * helpers turn item arrays to and from a delimited string such as "a=1;b=2", extract the names or
 * values, and find an item by its value.
 */
using System;
using System.Text;

namespace SAP.Reporting
{
	/// <summary>
	/// A simple reusable class that holds an item that has both a display
	/// and underlying value.
	/// </summary>
	[Serializable]
	[ObjectDumpMethod ("DebugDump")]
	public class NameValueItem
	{
		/// <summary>
		/// The text to display
		/// </summary>
		private string m_name;
		/// <summary>
		/// The underlying value (string)
		/// </summary>
		private string m_value;
		/// <summary>
		/// Holds extra information
		/// </summary>
		private object m_tag;

		/// <summary>
		/// The text to display
		/// </summary>
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name=value;
			}
		}
		/// <summary>
		/// the underlying string value
		/// </summary>
		public string Value
		{
			get
			{
				return m_value;
			}
			set
			{
				m_value=value;
			}
		}

		public object Tag
		{
			get
			{
				return m_tag;
			}
			set
			{
				m_tag=value;
			}
		}

		public NameValueItem()
		{
			
		}
		/// <summary>
		/// Splitting with a limit of 2 keeps any later separators in the value: "k=a=b" with '='
		/// gives name "k" and value "a=b".
		/// </summary>
		public NameValueItem(string text, char separator)
		{
			string [] values = text.Split(new char [] {separator},2);
			if (values.Length==2)
			{
				m_name=values[0];
				m_value=values[1];
			}
			else
			{
				// Name the same as value if there is no separator
				m_name=m_value=values[0];
			}
		}
		public NameValueItem(string text, string value)
			: this (text, value, null)
		{
		}
		public NameValueItem (string text, string value, object tag)
		{
			m_name=text;
			m_value=value;
			m_tag=tag;
		}

		public override string ToString()
		{
			return m_name;
		}

		/// <summary>
		/// Two items are equal when their values match, regardless of name or tag; any other object
		/// falls back to reference equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is NameValueItem)
				return ((NameValueItem) obj).Value==m_value;
			else
				return base.Equals (obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode(); // no guarantee that they are equal
		}

		public static string ToString (NameValueItem[] items,char itemSeparator,char nameValueSeparator)
		{
			StringBuilder parameterList = new StringBuilder ();
			foreach (NameValueItem item in items)
			{
				parameterList.Append (item.Name).Append(nameValueSeparator).Append (item.Value).Append(itemSeparator);
			}
			// Items (a,1) and (b,2) with ';' and '=' build "a=1;b=2;", and the trailing ';' is
			// then dropped; an empty array returns "".
			if (parameterList.Length > 0)
			{
				parameterList.Length= parameterList.Length-1; // trim the last seperator
			}
			return parameterList.ToString();
		}

		public static NameValueItem[] FromString (string items, char itemSeparator,char nameValueSeparator)
		{
			// An empty input still splits into one empty entry, giving a single item whose name
			// and value are both "".
			string [] parameterList = items.Split (itemSeparator);
			NameValueItem [] fields = new NameValueItem[parameterList.Length];
			for (int i=0; i < parameterList.Length; i++)
			{
				fields [i] = new NameValueItem (parameterList [i],nameValueSeparator);
			}
			return fields;
		}

		public static string [] GetNames (NameValueItem [] items)
		{
			string [] names = new string [items.Length];
			for (int i=0; i<items.Length; i++)
			{
				names [i] = items [i].Name;
			}
			return names;
		}

		public static string [] GetValues (NameValueItem [] items)
		{
			string [] values = new string [items.Length];
			for (int i=0; i<items.Length; i++)
			{
				values [i] = items [i].Value;
			}
			return values;
		}

		public static int IndexOf (NameValueItem [] items, string value)
		{
			// Builds a probe item with only the value set; Array.IndexOf relies on Equals, which
			// compares values, so it returns the first item with that value or -1.
			return Array.IndexOf (items, new NameValueItem (null,value));
		}

		public static bool operator != (NameValueItem operand, NameValueItem operand2)
		{
			if (ReferenceEquals (operand, null) && ReferenceEquals (operand2, null)) return false;
			if (ReferenceEquals (operand, null) || ReferenceEquals (operand2, null)) return true;
			return operand.Value != operand2.Value;
		}

		/// <summary>
		/// Checks for null without dereferencing: two nulls are equal, a single null is unequal,
		/// and otherwise the Value strings are compared.
		/// </summary>
		public static bool operator == (NameValueItem operand, NameValueItem operand2)
		{
			if (ReferenceEquals (operand, null) && ReferenceEquals (operand2, null)) return true;
			if (ReferenceEquals (operand, null) || ReferenceEquals (operand2, null)) return false;
			return operand.Value == operand2.Value;
		}

		private string DebugDump ()
		{
			return this.ToString ();
		}

	}
}
