using System;
using System.Collections;
using System.Xml;

namespace DalObjects
{
	/// <summary>
	/// Class that stores a list of values keyed by their column
	/// names.  Works like a hashtable with a few added features.
	/// </summary>
	public class ValueList : Hashtable
	{
		// Variables:
		/// <summary>
		/// Stored as key = column name, value = type
		/// </summary>
		private Hashtable m_types = new Hashtable();

		/// <summary>
		/// Key columns for budget rows; IFSAttrs writes them first, in this order.
		/// </summary>
		static string[] m_IFSBudKeys = { 
				"COMPANY", 
				"LEDGER_ID", 
				"BUDGET_YEAR", 
				"BUDGET_PERIOD", 
				"BUDGET_VERSION" };

		static string[] m_IFSCusKeys = { 
				"BUDGET_YEAR", 
				"BUDGET_PERIOD", 
				"BUDGET_VERSION" };

		/// <summary>
		/// Columns that are never sent in budget parameter strings.
		/// </summary>
		static string[] m_IFSBudIgnore = { 
				"YEAR_PERIOD_KEY", 
				"ROWVERSION",
				"POSTING_COMBINATION_ID"};

		static string[] m_IFSCusIgnore = { 
				 "ROWVERSION",
				"POSTING_COMBINATION_ID"};

        static string[] measureColsER = { "sotrAmount", "sotrAmount2", "sotrTxt", "sotrTxt2", "sotrTxt3", "sotrTxt4" };
		/// <summary>
		/// Constructor - creates an empty value list.
		/// </summary>
		public ValueList()
		{
		}

		/// <summary>
		/// Creates a Value List by copying an existing value list argument.
		/// This is a shallow copy - the objects are copied by reference,
		/// not by creating a new object with the same value.
		/// </summary>
		/// <param name="values">A value list to copy</param>
		public ValueList(ValueList values)
			: base((IDictionary) values)
		{
            // The types are copied key by key, since the base constructor copies only the values.
            foreach( string key in values.Keys ) {
                m_types.Add( key, values.GetType( key ) );
            }
		}

		/// <summary>
		/// Create a value list based on the XmlAttributeCollection of an xml node
		/// </summary>
		/// <param name="dim">Dimension for populating attributes</param>
		/// <param name="attrs">XmlAttributeCollection for populating value list</param>
		public ValueList(Dimension dim, XmlAttributeCollection attrs)
		{
            foreach( XmlAttribute attr in attrs ) {
                // The value list key comes from GetAttribute on the attribute name, while the type
                // comes from FindAttribute; FindAttribute must find every name, or iattr is null.
                string val = dim.GetAttribute( attr.Name, false );
                Attribute iattr = dim.FindAttribute( attr.Name );
                SetValue( val, attr.Value, iattr.ColumnType );
            }
		}

		/// <summary>
		/// Sets the key is specified or adds it if key does not
		/// exist. It will set the passed key's type also.
		/// </summary>
		/// <param name="key">Sets value for value with this key</param>
		/// <param name="val">Value to set for given key</param>
		/// <param name="type">Type of value given</param>
		public void SetValue( string key, object val, ColType type )
		{
			if ( type == ColType.ctInteger )
			{
				// A quoted integer string such as "'42'" becomes 42. If the conversion fails, the
				// string is stored unchanged.
				if ( val.GetType() == typeof( string ) )
				{
					string Value = (string) val;
					try
					{
						val = Convert.ToInt32( Value.Trim( '\'' ) );
					}
					catch
					{
					}
				}
			}

			if (ContainsKey(key)) 
			{
				this[key] = val;
				// The values and m_types must hold the same keys; GetType casts the m_types entry
				// and fails for a key that has no type.
				m_types[key] = type;
			}
			else 
			{
				Add(key, val );
				m_types.Add(key, type );
			}
		}

		/// <summary>
		/// Overload on SetValue to automatically pass the column name and
		/// type from an Attribute object
		/// </summary>
		/// <param name="attr">Attribute on which to set val</param>
		/// <param name="val">Value to store on attribute</param>
		public void SetValue( Attribute attr, object val )
		{
			SetValue( attr.ColumnName, val, attr.ColumnType );
		}

		/// <summary>
		/// Calls removes from the base hashtable, but deletes
		/// types keys as well.
		/// </summary>
		/// <param name="key">Key of the value to remove</param>
		public void RemoveValue(string key)
		{
			Remove(key);
			m_types.Remove(key);
		}

		/// <summary>
		/// Copies all the keys/values/types of the given ValueList
		/// to the ValueList passed in.
		/// </summary>
		/// <param name="vl">ValueList to copy</param>
		public void Copy( ValueList vl )
		{
			foreach (string key in vl.Keys)
			{
				SetValue(key, vl[key], vl.GetType(key));
			}
		}

		/// <summary>
		/// Returns a SQL condition to match the ValueList object.  The parentheses are
		/// not included. Example:  (METADATA01.PATHCODE='01' AND METADATA01.ACTDESCRIPTION='Test')
		/// </summary>
		/// <param name="dim">Dimension supplying the database provider</param>
		/// <returns>The condition, or 1=1 if the list is empty</returns>
		public string SQLCondition(Dimension dim)
		{
			return SQLCondition(new DBCustom(dim.Provider, dim.MetaPartner));
		}
		
		/// <summary>
		/// Returns a SQL condition to match the ValueList object.  The parentheses are
		/// not included. Example:  (METADATA01.PATHCODE='01' AND METADATA01.ACTDESCRIPTION='Test')
		/// </summary>
		/// <param name="dbc">Database helper used to format date values</param>
		/// <returns>The condition, or 1=1 if the list is empty</returns>
		public string SQLCondition(DBCustom dbc)
		{
			string ret = "";

			// Hashtable order is not fixed, so the order of the ANDed terms can vary from call to
			// call.
			foreach (string key in Keys)
			{
				object val = this[key];
				// A null test must be IS NULL, because "= NULL" never matches in SQL.
				if (val == System.DBNull.Value)
				{
					// special case: DBNull.Value
					val = " IS NULL";				
				}
				else 
				{
					if (GetType(key) == ColType.ctDate)
						val = "=" + dbc.MakeDateValue(val.ToString());
					else
						val = "='" + SqlQuote(val) + "'";
				}
				
				if (ret.Length == 0)
					// just the first part
					ret = key + "" + val;
				else
					// use AND for every further part
					ret = ret + " AND " + key + "" + val;						
			}

			// An empty list gives "1=1", so a WHERE clause built from it stays valid and matches
			// every row.
			if ( ret.Length == 0 )
				return "1=1";
			else
				return ret;
		}

		private static string SqlQuote(object value)
		{
			// Single quotes are doubled, so O'Neil becomes 'O''Neil' inside the literal.
			return value == null ? "" : value.ToString().Replace("'", "''");
		}

		/// <summary>
		/// Returns the ColType enumeration based on the column
		/// name.  The enumeration is stored in the base Hashtable's PairValue
		/// collection.
		/// </summary>
		/// <param name="name">name of the column to get type from</param>
		/// <returns>ColType enumerated type</returns>
		public ColType GetType(string name)
		{
			return (ColType) m_types[name];
		}

		/// <summary>
		/// Returns SQL specification for this value list
		/// </summary>
		/// <param name="dim">Dimension whose id attribute is matched</param>
		/// <param name="val">Value of the id attribute</param>
		/// <returns>The SQL specification</returns>
		public string SQLSpecification(Dimension dim, string val)
		{
			Attribute attr = dim.IdAttribute;
			if ( attr == null ) return "1=1";
			string cond = this.SQLCondition(new DBCustom(dim.Provider, attr.MetaPartner));
			// The condition from SQLCondition is never empty; an empty list still appends " AND
			// 1=1".
			return attr.ColumnName + "='" + SqlQuote(val) + (cond.Length == 0 ? "'" : "' AND " + cond);
		}

		private string IFSSingleAttr( string name, char sepValue, char sepRecord )
		{
			string value = name + sepValue;
			// Dates are written as, for example, 2024-03-05-14.30.00. A missing key makes
			// this[name] null and throws.
			if ( this[name].GetType() == typeof(DateTime) )
				value += ((DateTime) this[name]).ToString("yyyy-MM-dd-HH.mm.ss") + sepRecord;
			else
				value += this[name].ToString() + sepRecord;
			return value;
		}

		private bool IFSIsKey( string name, bool fCusInvoice )
		{
			foreach (string key in (fCusInvoice ? m_IFSCusKeys : m_IFSBudKeys))
				if (key == name) return true;
			return false;
		}

		private bool IFSIgnore( string name, bool fCusInvoice )
		{
			foreach (string key in (fCusInvoice ? m_IFSCusIgnore : m_IFSBudIgnore))
				if (key == name) return true;
			return false;
		}

		/// <summary>
		/// Convert the elements of the value list to IFS parameters
		/// </summary>
		/// <param name="sepValue">Separator between name and value</param>
		/// <param name="sepRecord">Separator after each value</param>
		/// <param name="fCusInvoice">True for customer invoices, false for budgets</param>
		/// <returns>The parameter string</returns>
		public string IFSAttrs(char sepValue, char sepRecord, bool fCusInvoice)
		{
			string f = "";
			
			// add the key elements first
			foreach (string key in (fCusInvoice ? m_IFSCusKeys : m_IFSBudKeys))
				f += IFSSingleAttr(key, sepValue, sepRecord);

			foreach (string key in Keys)
				if (!IFSIgnore(key, fCusInvoice) && !IFSIsKey(key, fCusInvoice)) f += IFSSingleAttr(key.ToString(), sepValue, sepRecord);
			
			return f;
		}

		/// <summary>
		/// Return an attribute
		/// </summary>
		/// <param name="name">Name of an attribute</param>
		/// <returns>Attribute value</returns>
		public object ERAttr(string name)
		{
			return ERAttr(name, DBNull.Value);
		}

		/// <summary>
		/// Return an attribute
		/// </summary>
		/// <param name="name">Name of an attribute</param>
		/// <param name="defaultValue">Default value if attribute is missing</param>
		/// <returns>Attribute value</returns>
		public object ERAttr(string name, object defaultValue)
		{
			object val = this[name];
			if (val == null)
				return defaultValue;
			else
				return val;
		}

        /// <summary>
        /// The index of the first measure column present, in measureColsER order. For example, it
        /// is 2 when only sotrTxt is set, and 6 when none are set.
        /// </summary>
        public int ERColToUpdate
        {
            get
            {
                int ret = 0;
                foreach (string col in measureColsER)
                {
                    if (ContainsKey(col))
                        break;
                    ++ret;
                }
                return ret;
            }
        }

		/// <summary>
		/// Returns the value of the first text measure column present,
		/// or DBNull if the first present measure column is an amount.
		/// </summary>
        public object ERTextAttr
        {
            get
            {
                int index = 0;
                foreach (string col in measureColsER)
                {
                    if (ContainsKey(col))
                    {
                        // Indexes 0 and 1 are the amount columns, which have no text value.
                        if (index <= 1)
                            break;
                        return ERAttr(col);
                    }
                    ++index;
                }
                return DBNull.Value;
            }
        }
		
		/// <summary>
		/// Convert the elements of the value list to a string array
		/// </summary>
		/// <returns>A string[] array containing the full value list</returns>
		public string[] StringValues
		{
			get
			{
				// Values.Count equals Keys.Count, so the array is filled exactly.
				string[] retarr = new string[Values.Count];
				int i = 0;
				foreach (string attr in Keys)
					retarr[i++] = attr + ":" + this[attr].ToString();
				return retarr;
			}
		}
		
		/// <summary>
		/// Filters out all the elements of the ValueList which are not relevant
		/// to a dimension.
		/// </summary>
		/// <param name="dim">The dimension object which determines the filter criteria</param>
		/// <returns>A ValueList with the relevant items (attributes) only</returns>
		internal ValueList AttrFilter( Dimension dim )
		{
			ValueList ret = new ValueList();
			
			foreach ( string attr in Keys )
			{
				// Only keys that name an attribute of the dimension are kept, together with their
				// types.
				if ( dim.FindAttribute( attr ) != null )
					ret.SetValue( attr, this[attr], GetType( attr ) );
			}

			return ret;
		}
	}
}
