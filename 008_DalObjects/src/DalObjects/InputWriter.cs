/*
 * Extends DataWriter with input checks. Each supplied column value must pass its column's
 * validation expression, a missing mandatory attribute is an error, and other missing attributes
 * get a default from the column definition unless hidden. Expressions can name values as $Name$,
 * or $$ for the column itself; ReplaceValues fills these in before the database evaluates them
 * through an Executor. The constructor taking a store and reader also queries, for each foreign
 * attribute used in the input XML, the matching lookup rows, and keeps the values sent in
 * m_lookupList.
 */
using System;
using System.Xml;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using garlaVik.EVRALIX.FenreTec;

namespace DalObjects
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[GuidAttribute("39F70B04-499D-43f9-ABA1-68DC2C588BC5")]
	public class InputWriter: DataWriter
	{
		/// <summary>
		/// Maps a foreign attribute name to the list of SQL literals sent to the lookup query for
		/// it.
		/// </summary>
		private Hashtable m_lookupList = new Hashtable();
		
		public InputWriter()
		{
			// Both flags are on for every InputWriter; Validate does nothing when m_fValidate is
			// off.
			m_fAutoInsert = true;
			m_fValidate = true;
		}

		public InputWriter(IIXMetaObjectStore mos, TextReader src)
			: base(mos, src)
		{
			m_fAutoInsert = true;
			m_fValidate = true;
			//cache lookups - all lookups data will be read from the
			//database at the begining reducing database transactions.
			
			//retrieve foreign attributes
			Attribute[] foreignAttrs = m_dim.AttributeListByType(EIXAttrType.Foreign);

			XmlNodeList nl;

			//for each foreign attribute, retrieve the data from the lookup
			//using the attribute columns and values.
			foreach(Attribute foreignAttr in foreignAttrs)
			{
				// Every XML attribute in the document named after the foreign attribute, at any
				// depth.
				nl = m_xmlDoc.SelectNodes("//@"+foreignAttr.IX_Name);
					
				if (nl.Count>0)
				{
					ArrayList lookupValues = new ArrayList();

					Attribute lookupAttr = foreignAttr.LookupAttr;

					// Columns that are neither float nor integer get string literals; numeric
					// columns are normalised by MakeSqlNumber.
					bool fMakeSqlString = lookupAttr.ColumnType!=ColType.ctFloat
											&& lookupAttr.ColumnType!=ColType.ctInteger;
					
					
					foreach(XmlNode attr in nl)
						if (lookupValues.IndexOf(attr.Value)<0)
							lookupValues.Add(fMakeSqlString?Executor.MakeSqlString(attr.Value):MakeSqlNumber(attr.Value));

					SubsetReader reader = new SubsetReader(foreignAttr.LookupRef);

					// Connection settings come from the root element, and ForceCustomConnect is
					// true only for the exact text "1".
					if (m_xmlDoc.DocumentElement.HasAttribute("ConnectString"))
						reader.ConnectString = m_xmlDoc.DocumentElement.GetAttribute("ConnectString");
					if (m_xmlDoc.DocumentElement.HasAttribute("ForceCustomConnect"))
						reader.ForceCustomConnect = m_xmlDoc.DocumentElement.GetAttribute("ForceCustomConnect").Equals("1");

					reader.QueryType = ColumnSet.csIdOnly;
					
					string lvales = String.Join(",",(string[])lookupValues.ToArray(typeof(string)));

					// The writer's GlobalConstraint also limits the lookup rows.
					reader.AddConstraint(GlobalConstraint);
					
					// Example: lookup attribute Code with values 7 and 42 gives "&Code& IN
					// (7,42)", in the &Attr& token form used by constraints.
					string condition = "&" + lookupAttr.IX_Name + "& IN (" + lvales + ")";
					reader.AddConstraint(condition);
					reader.AddColumn(lookupAttr.IX_Name);

					XmlDocument dbValues = reader.XmlDoc("lookup",foreignAttr.LookupRef.IX_Name,false);
					reader.Close();

					Hashtable col_ids = new Hashtable();
					
					foreach(XmlElement row in dbValues.SelectNodes("//row"))
					{
						string value = row.GetAttribute(lookupAttr.IX_Name);
						// Maps each returned lookup value to its row's Id; the first row wins for
						// a repeated value.
						if (!col_ids.ContainsKey(value))
							col_ids.Add(value,row.GetAttribute(foreignAttr.LookupRef.IdAttribute.IX_Name));
					}
					
					m_lookupList.Add(foreignAttr.IX_Name, lookupValues);
				}
			}
		}

		/// <summary>
		/// Produces an invariant-culture number literal. "0042" gives "42" and "1.50" gives "1.5".
		/// "1e3" is not an integer under NumberStyles.Integer, so it parses as a double and gives
		/// "1000". Text such as "abc" falls back to MakeSqlString.
		/// </summary>
		private static string MakeSqlNumber(string value)
		{
			long lValue;
			if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue))
				return lValue.ToString(CultureInfo.InvariantCulture);
			double dValue;
			if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
				return dValue.ToString("R", CultureInfo.InvariantCulture);
			return Executor.MakeSqlString(value);
		}

		/// <summary>
		/// Always returns true; a bad value, a missing mandatory attribute or a failed check ends
		/// with an exception instead. Values are keyed by the column's IX_Name.
		/// </summary>
		public override bool Validate(Dimension dim, ref ValueList values)
		{
			if (m_fValidate)
			{

				//validation check of the column value if the column value has been provided
				Column col;
				foreach(Attribute attr in dim.AttributeList)
				{
					col = attr.ColumnRef;
					if (values.ContainsKey(col.IX_Name))
					{
						if (!CheckColumnValue(col, values))
						{
							string msg = col.ValidationMessage;
							throw new Exception(msg.Length>0?msg:"Invalid value for attribute '" + attr.IX_Name + "'");
						}
					}
					else
					{
						//if attribute is mandatory, then we need to
						//provide a default value
						if (attr.ColumnRef.Input==EIXInputType.Mandatory)
							throw new Exception("Missing attribute '" + attr.IX_Name + "'");
						else
						{
							// Defaults are skipped for attributes whose lookup term is in
							// m_hideList.
							if (attr.LookupRef == null
								|| !m_hideList.Contains(attr.LookupRef.TermRef))
							{
								object defValue = GetDefaultValue(col, values);
								// A null default means none is set, while the DBNull from @NULL@
								// is set.
								if (defValue!=null)
									values.SetValue(col.IX_Name, defValue, col.CType);
							}
						}
					}
				}
			}
			return true;
		}

		private bool CheckColumnValue(Column col, ValueList values)
		{
			if (col==null)
				throw new Exception("Invalid column check (null)");
			
			string expr = col.ValidationExpression;
			
			// A blank expression needs no database round trip.
			if (expr.Trim().Length==0)
				return true;
			
			//get the complete sql expression - 'complete' implies resolving dimension
			Executor exec = GetExecutor();
			
			bool isValid = exec.CheckCondition(ReplaceValues(col.IX_Name, expr, values));
			exec.Close();

			return isValid;
		}

		/// <summary>
		/// Fills $Name$ with values[Name] and $$ with the column's own value; with no values the
		/// text is returned untouched. Example: "$$ &gt; 0 AND '$Code$' &lt;&gt; ''" for column
		/// Qty, with Qty = 5 and Code = "O'K", splits into "", "", " &gt; 0 AND '", "Code", "'
		/// &lt;&gt; ''" and becomes "5 &gt; 0 AND 'O''K' &lt;&gt; ''".
		/// </summary>
		private string ReplaceValues(string colName, string str, ValueList values)
		{
			if (values==null || values.Count==0)
				return str;

			string ret = str;

			string[] parts = ret.Split('$');
			
			// Odd-index parts are the names between '$' pairs.
			for(int i=1;i<parts.Length;i+=2)
			{
				//replace '$$' with colName
				bool fQuoted = parts[i-1].EndsWith("'") && i+1<parts.Length && parts[i+1].StartsWith("'");
				// A token between single quotes counts as quoted, and SqlValue then only doubles
				// its quotes.
				parts[i]= SqlValue(values[parts[i]==""?colName:parts[i]], fQuoted);
			}
			return String.Join("",parts);
		}

		/// <summary>
		/// CLR numeric values are written as they are. Other values go through MakeSqlNumber, so
		/// numeric text becomes a number literal and anything else a string literal.
		/// </summary>
		private static string SqlValue(object value, bool fQuoted)
		{
			string text = value.ToString();
			if (fQuoted)
				return text.Replace("'", "''");
			if (value is sbyte || value is byte || value is short || value is ushort
				|| value is int || value is uint || value is long || value is ulong
				|| value is float || value is double || value is decimal)
				return text;
			return MakeSqlNumber(text);
		}

		private object GetDefaultValue(Column col, ValueList values)
		{
			Executor exec;
			object ret;
			
			if (col==null)
				throw new Exception("Invalid column default value (null)");
			
			string expr = col.Default.Trim();
			
			if (expr.Length==0)
				return null;
			
			// Any other text starting with '@' falls through to the numeric and database attempts.
			if  (expr.Substring(0,1).Equals("@"))
			{
				if (expr.Equals("@USER@"))
					return m_strUser;
				else
					if (expr.Equals("@NULL@"))
						return DBNull.Value;
			}

			if  (expr.Substring(0,1).Equals("'") && expr.EndsWith("'"))
					return expr.Substring(1,expr.Length - 2);
			try
			{
				expr = ReplaceValues(col.IX_Name,expr,values);
				// Example: "10" gives Int32 10. "$Qty$*2" with Qty holding the integer 3 becomes
				// "3*2", which is neither Int32 nor Double, so the database evaluates it.
				ret = Convert.ToInt32(expr);
			}
			catch
			{
				try
				{
					ret = Convert.ToDouble(expr);
				}
				catch
				{
					try
					{
						exec = GetExecutor();
						object dbValue = exec.GetObject(expr);
						exec.Close();
						ret = dbValue;
					}
					catch
					{
						return null;
					}
				}
			}
			return ret;
		}
	}
}
