/*
 * Collects the pieces of a cube SELECT statement in lists and then renders them as SQL text.
 * SQLQuery keeps columns, tables, conditions, sort ordinals and GROUP BY pairs; SQLTable holds one
 * joined table and renders its FROM fragment. The first table added decides the dialect through
 * its provider: SQL Server gets TOP, JOIN ... ON and bracketed aliases, while Oracle gets comma
 * joins, (+) outer-join markers in WHERE and quoted aliases. Aggregate acts on the most recently
 * added column, so it must follow the AddColumn call it is meant for.
 */
namespace DalObjects
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using garlaVik.EVRALIX.FenreTec;

	/// <summary>
	/// DBAware cube query
	/// </summary>
	public partial class SQLQuery
	{
		public SQLQuery()
		{
			// Every list starts empty; a column's position in m_columns is its index for
			// Aggregate, ColDimId and GetSchema, and that position plus one is its ORDER BY
			// ordinal.
			m_columns = new ArrayList();
			m_tables = new ArrayList();
			m_conditions = new ArrayList();
			m_sorts = new ArrayList();
			m_groups = new ArrayList();
			m_grAlias = new ArrayList();
		}

		public int AddColumn(string name, Attribute attr)
		{
			return AddColumn(name, attr, false, attr.IX_Name);
		}
		public int AddColumn(string name, Attribute attr, string alias)
		{
			return AddColumn(name, attr, false, alias);
		}
		/// <summary>
		/// Columns are deduplicated by alias only: a repeated alias returns the existing index and
		/// ignores all other arguments. Nullability comes from the attribute's column Nulls flag.
		/// </summary>
		public int AddColumn(string name, Attribute attr, bool isAggregated, string alias)
		{
			Column acol = attr.ColumnRef;
			foreach(SQLColumn c in m_columns)
			{
				if(c.Alias.Equals(alias)) return m_columns.IndexOf(c);
			}

			SQLColumn col = new SQLColumn(attr.DimensionRef.IX_ID, attr.IX_Name, name, alias, attr.Type, acol.CType, acol.Nulls == EIXBoolean.True,
				isAggregated, EIXAggregation.aggrDefault, acol.PadLength);
			// Reading attr.Aggregate may throw; the column then keeps the default aggregation
			// instead of failing the whole add.
			try
			{
				col.AggrType = attr.Aggregate;
			}
			catch(System.Exception)
			{
				col.AggrType = EIXAggregation.aggrDefault;
			}
			int index = m_columns.Add(col);
			return index;
		}
		public int AddColumn(int dimId, string attrName, string name, string alias, EIXAttrType attrtype, ColType type)
		{
			return AddColumn(dimId, attrName, name, alias, attrtype, type, false, EIXAggregation.aggrDefault, 0);
		}
		
		/// <summary>
		/// Unlike the attribute overload, columns added here are always created with nullability
		/// false.
		/// </summary>
		public int AddColumn(int dimId, string attrName, string name, string alias, EIXAttrType attrtype,
			ColType coltype, bool isAggregated, EIXAggregation aggrType, int padLength)
		{
			foreach(SQLColumn c in m_columns)
			{
				if(c.Alias.Equals(alias)) return m_columns.IndexOf(c);
			}
			int index = m_columns.Add(new SQLColumn(dimId, attrName, name, alias, attrtype,
				coltype, false, isAggregated, aggrType, padLength));
			return index;
		}

		/// <summary>
		/// Builds one col element per column, numbered from 0 in insertion order, e.g. &lt;col
		/// name="Qty" index="0" type="ctFloat" /&gt;.
		/// </summary>
		public string GetSchema()
		{
			string cols = "";
			int i = 0;
			foreach(SQLColumn c in m_columns)
			{
				cols = cols + "<col name=\"" + c.Alias + "\" index=\"" + i++ + "\" type=\"" + c.Type + "\" />";
			}
			return cols;
		}

		/// <summary>
		/// A table with the same name and alias is not added twice. Its condition is extended with
		/// AND unless the new text already occurs inside it; an empty condition always occurs, so
		/// it never adds anything. Returns true only when a new table was appended.
		/// </summary>
		public bool AddTable(Dimension dim, string name, string alias, string condition, eJoinType jt, DBProvider prov)
		{
			foreach(SQLTable t in m_tables)
			{
				if(t.Name.Equals(name)  &&  t.Alias.Equals(alias))
				{
					if(t.Condition.IndexOf(condition) < 0)
					{
						t.Condition = t.Condition + " AND " + condition;
					}
					return false;
				}
			}
			SQLTable tbl = new SQLTable(prov, dim);
			tbl.Name = name;
			tbl.Alias = alias;
			tbl.Condition = condition;
			tbl.JoinType = jt;
			m_tables.Add(tbl);
			return true;
		}
		/// <summary>
		/// Alias equals name and the condition is empty, so on SQL Server Table renders no AS and
		/// no ON part.
		/// </summary>
		public bool AddTable(Dimension dim, string name, eJoinType jt, DBProvider prov)
		{
			return AddTable(dim, name, name, "", jt, prov);
		}

		/// <summary>
		/// Empty code and a repeat of the same code for the same dimension are rejected. When "
		/// like " appears after the first character, in any case, every * and ? in the whole code
		/// becomes % and _, e.g. "x LIKE 'AB*'" becomes "x LIKE 'AB%'".
		/// </summary>
		public bool AddCondition(int dimId, string code)
		{
			if(code.Length == 0) return false;

			string cs = code.ToLower();
			int n = cs.IndexOf(" like ");
			if(n > 0)
			{
				code = code.Replace('*', '%');
				code = code.Replace('?', '_');
			}

			foreach(SQLCondition cond in m_conditions)
			{
				if(cond.DimId == dimId  &&  cond.Code == code)
				{
					return false;
				}
			}
			n = m_conditions.Add(new SQLCondition(dimId, code));
			return true;
		}

		// for implicit lookup joints (which are allready joined)
		public void IgnoreNull(int dimId)
		{
			foreach(SQLTable t in m_tables)
			{
				if(t.DimId == dimId  &&  t.JoinType == eJoinType.jtLeftOuterJoin)
				{
					t.JoinType = eJoinType.jtStandardJoin;
				}
			}
		}

		// for any attribute (that's not mandatory)
		public void SetNullable(int dimId)
		{
			foreach(SQLTable t in m_tables)
			{
				if(t.DimId == dimId  &&  t.JoinType == eJoinType.jtStandardJoin)
				{
					t.JoinType = eJoinType.jtLeftOuterJoin;
				}
			}
		}

		/// <summary>
		/// Converts the alias into a 1-based ordinal whose sign carries the direction: an alias at
		/// index 2 with descending order gives AddSort(-3), i.e. "3 DESC". An unknown alias gives 0
		/// and returns false.
		/// </summary>
		public bool AddSort(string name, bool fDescendingOrder)
		{
			int n = GetColIndex(name) + 1;
			if(n <= 0) 
				return false;

			if(fDescendingOrder)
			{
				return AddSort(-1 * n);
			}
			else
			{
				return AddSort(n);
			}
		}

		/// <summary>
		/// colIndex is a 1-based SELECT ordinal, and negative means descending.
		/// </summary>
		public bool AddSort(int colIndex)
		{
			string sort;
			if(colIndex < 0)
			{
				colIndex *= -1;
				sort = colIndex + " DESC";
			}
			else
			{
				sort = colIndex + " ASC";
			}

			// Checked after the sign was removed, so -5 is rejected when there are only four
			// columns.
			if(m_columns.Count < colIndex) return false;
			
			foreach(string s in m_sorts)
			{
				// The trailing space keeps ordinal 1 from matching "12 DESC"; a second sort on the
				// same ordinal is refused whatever its direction.
				if(s.StartsWith(colIndex + " ")) 
				{
					return false;
				}
			}

			m_sorts.Add(sort);
			return true;
		}

		public string[] Columns
		{
			get
			{
				string[] cols = new string[m_columns.Count];
				for(int i = 0; i < m_columns.Count; i++)
				{
					cols[i] = ((SQLColumn)m_columns[i]).Alias;
				}
				return cols;
			}
		}

		public int ColDimId(int colIndex)
		{
			return ((SQLColumn)m_columns[colIndex]).DimId;
		}

		public ColType[] ColTypes
		{
			get
			{
				ColType[] result = new ColType[m_columns.Count];
				for(int i = 0; i < m_columns.Count; i++)
				{
					result[i] = ((SQLColumn)m_columns[i]).Type;
				}
				return result;
			}
		}

		/// <summary>
		/// Wraps the last added column. With groupBy it becomes MAX(expr) and attrName/alias is
		/// registered for GROUP BY. Otherwise an integer or float column with default aggregation
		/// becomes SUM; average, min and anything else become AVG, MIN and MAX. For example, a
		/// float "t.qty" gives "SUM(t.qty)". IsAggregated stops a second call from wrapping again.
		/// </summary>
		public int Aggregate(string attrName, bool groupBy)
		{
			SQLColumn col = (SQLColumn)m_columns[m_columns.Count-1];
			bool fNumericOnly = col.Type == ColType.ctInteger  ||  col.Type == ColType.ctFloat;
			if(groupBy)
			{
				if(!col.IsAggregated)
					col.Expression = "MAX(" + col.Expression + ")";
				AddGroup(attrName, col.Alias);
			}
			else
			{
				if(!col.IsAggregated)
					col.Expression = 
						(fNumericOnly && col.AggrType == EIXAggregation.aggrDefault
							? 
							"SUM("
						: (col.AggrType == EIXAggregation.aggrAverage
							?
							"AVG("
							: 
						    (col.AggrType == EIXAggregation.aggrMin
							  ?
							  "MIN("
							  :
							  "MAX("))) + col.Expression + ")";
			}
			col.IsAggregated = true;
			return m_columns.Count-1;
		}
		/// <summary>
		/// Passes the stored expression of column colIndex to the other overload as the group code.
		/// </summary>
		public int Aggregate(int colIndex, bool groupBy)
		{
			SQLColumn col = (SQLColumn)m_columns[colIndex];
			return Aggregate(col.Expression, groupBy);
		}

		/// <summary>
		/// m_groups and m_grAlias are parallel lists; only an exact code and alias pair counts as a
		/// duplicate.
		/// </summary>
		private void AddGroup(string code, string alias)
		{
			for(int i=0; i<m_groups.Count; i++)
			{
				if(m_groups[i].Equals(code) && m_grAlias[i].Equals(alias)) 
					return; // already added
			}
			m_groups.Add(code);
			m_grAlias.Add(alias);
		}

		/// <summary>
		/// Exact, case-sensitive alias match; returns the 0-based index or -1.
		/// </summary>
		private int GetColIndex(string name)
		{
			for(int i=0; i<m_columns.Count; i++)
			{
				if(((SQLColumn)m_columns[i]).Alias.Equals(name))
					return i;
			}
			return -1;
		}

		public bool HasColumn(string name)
		{
			return GetColIndex(name)>=0;
		}

		/// <summary>
		/// Only the first table's provider counts; with no tables every rendering takes the SQL
		/// Server form.
		/// </summary>
		public bool IsOracle()
		{
			if(m_tables.Count > 0)
			{
				SQLTable t = (SQLTable)m_tables[0];
				return t.Provider == DBProvider.dbpORACLE8  ||  t.Provider == DBProvider.dbpORACLE9;
			}
			return false;
		}

		/// <summary>
		/// Returns the column aliases followed by one name for each table after the first, taken
		/// from the join condition: "f.PRDC=p.code" yields "PRDC" (left of '=', after the first
		/// '.').
		/// </summary>
		public string[] GetAliases()
		{
			 string[] ali = new string[m_columns.Count + m_tables.Count - 1];
			int k = 0;
			foreach(SQLColumn c in m_columns)
			{
				ali[k++] = c.Alias;
			}
			for(int i=1; i<m_tables.Count; i++)
			{
				SQLTable t = (SQLTable)m_tables[i];
				string code = t.Condition.Split('=')[0];
				ali[k+i-1] = code.Split('.')[1];
			}
			return ali;
		}

		/// <summary>
		/// With fAggregate, the first of SUM, AVG or MIN found in the expression is reapplied to
		/// the quoted alias, and MAX is used otherwise, even for plain columns. For example, SUM on
		/// Qty in SQL Server form gives "SUM( [Qty]) [Qty]".
		/// </summary>
		public string[] GetAlias(bool fAggregate)
		{
			string[] ali = new string[m_columns.Count];
			int i=0;
			foreach(SQLColumn c in m_columns)
			{
				string realName = MakeAlias(c.Alias);
				if(fAggregate)
				{
					if(c.Expression.IndexOf("SUM(") >= 0)
					{
						ali[i++] = "SUM(" + realName + ")" + realName;
					}
					else 
					{
						if(c.Expression.IndexOf("AVG(") >= 0)
						{
							ali[i++] = "AVG(" + realName + ")" + realName;
						}
						else if(c.Expression.IndexOf("MIN(") >= 0)
						{
							ali[i++] = "MIN(" + realName + ")" + realName;
						}
						else
						{
							ali[i++] = "MAX(" + realName + ")" + realName;
						}
					}
				}
				else
				{
					ali[i++] = realName;
				}
			}
			return ali;
		}

		public string SelectString(int cMaxRow, bool fIgnoreNullMeasures)
		{
			return SelectString(cMaxRow, fIgnoreNullMeasures, null);
		}
		
		public string SelectString(int cMaxRow, bool fIgnoreNullMeasures, ArrayList unusedDims)
		{
			// SQL Server fetches one row more than cMaxRow (100 gives TOP 101); for Oracle the
			// limit is passed to TableWhere as rownum instead.
			string sql = cMaxRow > 0  &&  !IsOracle() ? "SELECT TOP " + (cMaxRow + 1) : "SELECT";
			// The first table's prefix is written after FROM because Table adds the prefix only
			// for standard and left outer joins.
			sql += 
				"\r\n  " + string.Join(",\r\n  ", GetColumns(false, true, null)) +
				"\r\nFROM " + ((SQLTable)m_tables[0]).Prefix + TableWhere(fIgnoreNullMeasures, IsOracle() ? cMaxRow : 0, null, unusedDims);
			// GROUP BY precedes ORDER BY; each part is empty when nothing was registered.
			sql += TableGroup;
			sql += TableSort;
			return sql;
		}

		internal string Prefix
		{
			get
			{
				return ((SQLTable)m_tables[0]).Prefix;
			}
		}

		/// <summary>
		/// "1=1" keeps WHERE valid with no conditions, so later clauses can always start with AND.
		/// </summary>
		public string TableWhere(bool fIgnoreNullMeasures, int rownum, StringCollection measures, ArrayList unusedDims)
		{
			string tables = string.Join("\r\n", GetTables(unusedDims));
			string[] conditions = GetConditions(unusedDims);
			string result = tables + "\r\nWHERE " 
				+ (conditions.Length == 0
				? "1=1"
				: string.Join("\r\n  AND ", conditions));
			// Drops rows where every selected measure is null, e.g. "AND NOT (m.a IS NULL AND m.b
			// IS NULL)". A null measures list means all measure columns; otherwise names are
			// matched lowercased.
			if(fIgnoreNullMeasures)
			{
				ArrayList measCols = new ArrayList();
				foreach(SQLColumn c in m_columns)
				{
					if(c.AttrType == EIXAttrType.Measure)
					{
						if(measures == null  ||  measures.Contains(c.ColumnShort.ToLower()))
						{
							measCols.Add(c.Column + " IS NULL");
						}
					}
				}
				if(measCols.Count > 0)
				{
					result += "\r\n  AND NOT (" + string.Join(" AND ", (string[])measCols.ToArray(typeof(string))) + ")";
				}
			}
			return result;
		}

		public string TableGroup
		{
			get
			{
				return m_groups.Count == 0 ? "" : "\r\nGROUP BY " + string.Join(", ", Groups);
			}
		}

		public string TableSort
		{
			get
			{
				return m_sorts.Count == 0 ? "" : "\r\nORDER BY " + string.Join(", ", Sorts);
			}
		}

		//Generates the extra join tables (used for the marriage of material balance tables to the rest).
		//If the join tables are aggregated, the alias is prepended with an aggregation function (e.g., max)
		//in order to be able to ask for the group by. Otherwise, string concatenation will not work.
		//If the asked for result is not aggregated we only output the alias, as needed to make the mariage.
		//Examples:
		//Query is PRDC,BALANCE
		//Properties:          016,yyyymm
		//Members (between .): YSMBC,201011
		//With aggregation the resulting additional tables are, respectively: max(YSMBC),max(201011)

		//w/o aggregation = YSMBC 201011 (seperated by the \t operator macroSQLNewColumn)
		public string TableExtra(bool fAggregate)
		{
			if (m_tables.Count > 1)
			{
				string[] joinTable = new string[m_tables.Count - 1];
				for (int i = 1; i < m_tables.Count; i++)
				{
					SQLTable t = (SQLTable)m_tables[i];
					string code = t.Condition.Split('=')[0];
					joinTable [i-1] = (fAggregate?"max("+code+")":code + " ")+MakeAlias (code.Split('.')[1]);
				}
				return string.Join (",", joinTable);
			}
			return "";
		}

		/// <summary>
		/// Keeps table order and drops tables whose dimension id is in unusedDims; a null list
		/// keeps all of them.
		/// </summary>
		public string[] GetTables(ArrayList unusedDims)
		{
			ArrayList al = new ArrayList();
			foreach(SQLTable t in m_tables)
			{
				if(unusedDims == null  ||  !unusedDims.Contains(t.DimId))
				{
					al.Add(t.Table);
				}
			}
			return (string[])al.ToArray(typeof(string));
		}

		/// <summary>
		/// For Oracle with joins, conditions are filtered by unusedDims, and each table's "^dimId^"
		/// marker is replaced with "(+)" for left outer joins or removed otherwise. The join
		/// condition is moved into WHERE with the same marker, e.g. "f.k=d.k(+)". Markers are
		/// replaced only for tables that have a join condition.
		/// </summary>
		protected string[] GetConditions(ArrayList unusedDims)
		{
			if(IsOracle()  &&  m_tables.Count > 1)
			{
				ArrayList cond = new ArrayList();
				foreach(SQLCondition s in m_conditions)
				{
					if(unusedDims == null || !unusedDims.Contains(s.DimId))
					{
						cond.Add(s.Code);
					}
				}
				foreach(SQLTable t in m_tables)
				{
					if(t.Condition.Length > 0)
					{
						string op = t.JoinType == eJoinType.jtLeftOuterJoin ? "(+)" : "";
						for(int i = 0; i < cond.Count; i++)
						{
							cond[i] = cond[i].ToString().Replace("^" + t.DimId + "^", op);
						}
						if(unusedDims == null  ||  !unusedDims.Contains(t.DimId))
						{
							cond.Add(t.Condition + op);
						}
					}
				}
				return (string[])cond.ToArray(typeof(string));
			}
			else
			{
				string[] cond = new string[m_conditions.Count];
				for(int i = 0; i < m_conditions.Count; i++)
				{
					cond[i] = ((SQLCondition)m_conditions[i]).Code;
				}
				return cond;
			}
		}

		protected string[] Sorts
		{
			get
			{
				string[] s = new string[m_sorts.Count];
				m_sorts.CopyTo(s, 0);
				return s;
			}
		}

		public string[] Groups
		{
			get
			{
				string[] g = new string[m_groups.Count];
				m_groups.CopyTo(g, 0);
				return g;
			}
		}
	
		public string[] GroupAlias
		{
			get
			{
				string[] g = new string[m_grAlias.Count];
				m_grAlias.CopyTo(g, 0);
				return g;
			}
		}

		public bool IsSorted()
		{
			return m_sorts.Count>0;
		}


		public bool AllowNull
		{
			get
			{
				return fNullAllowed;
			}
			set
			{
				fNullAllowed = value;
			}
		}

		/// <summary>
		/// Returns true as soon as one measure column is listed, or when the query has no measure
		/// columns; false when there are measure columns and none is listed.
		/// </summary>
		public bool HasMeasures(StringCollection measureList)
		{
			bool fHasAllMeasures = true;
			foreach(SQLColumn c in m_columns)
			{
				if(c.AttrType == EIXAttrType.Measure)
				{
					if(measureList.Contains(c.ColumnShort.ToLower()))
					{
						return true;
					}
					else
					{
						fHasAllMeasures = false;
					}
				}
			}
			return fHasAllMeasures;
		}

		/// <summary>
		/// Each non-measure column must appear in the lowercase list, either as the fact attribute
		/// that looks up its dimension or, if there is none, by its own short column name.
		/// Conditions are checked only when a fact attribute looks up their dimension.
		/// </summary>
		public bool HasDimensions(StringCollection dimensionList, Dimension factDim)
		{
			foreach(SQLColumn c in m_columns)
			{
				if(c.AttrType != EIXAttrType.Measure)
				{
					Attribute a = factDim.FindAttributeByLookupId(c.DimId);
					if(a == null)
					{
						if(!dimensionList.Contains(c.ColumnShort.ToLower()))
						return false;
					}
					else if(!dimensionList.Contains(a.ColumnName.ToLower()))
					{
						return false;
					}
				}
			}
			foreach(SQLCondition c in m_conditions)
			{
				Attribute a = factDim.FindAttributeByLookupId(c.DimId);
				if(a != null  &&  !dimensionList.Contains(a.ColumnName.ToLower()))
				{
					return false;
				}
			}
			return true;
		}

		private string Trim(string str)
		{
			if(!IsOracle()) return "LTRIM(RTRIM(" + str + "))";
			return "TRIM(" + str + ")";
		}

		// fUseBaseColumn = true for timedata in model determination
		// fUseBaseColumn = false for dimensions in model determination
		// we cannot be sure in model determination that there is only one timedimensionkey
		//    fUseBaseColumn should be true in other situations
		private string MakeInt(SQLColumn col, bool fUseBaseColumn)
		{
			string colspec = fUseBaseColumn ? col.Column : col.Expression;
			string ci = IsOracle() ? "TO_NUMBER(" : "convert(int,";
			if((!fUseBaseColumn) && col.IsAggregated  &&  colspec.EndsWith(")"))
			{
				int pos = colspec.IndexOf("(");
				return colspec.Substring(0,pos+1) + ci + colspec.Substring(pos+1,colspec.Length-pos-1) + ")";
			}
			return ci + colspec + ")";
		}
		/// <summary>
		/// Scale 2 gives "convert(decimal(18,2),x)" on SQL Server and "ROUND(x,2)" on Oracle.
		/// </summary>
		private string MakeDecimal(string colspec, int scale)
		{
			string cd = IsOracle() ? "ROUND(" : "convert(decimal(18,"+scale+"),";

			// scale of Round can not be smaller than 0
			string es = IsOracle() ? "," + (scale>0 ? scale : 0) + ")" : ")";
			return cd + colspec + es;
		}
		/// <summary>
		/// Converts the text between the first "(" and the last ")", so "AVG(t.p)" becomes
		/// "AVG(convert(decimal(18,2),t.p))".
		/// </summary>
		private string MakeDecimal (SQLColumn col, int scale, bool fUseBaseColumn)
		{
			string colspec = fUseBaseColumn ? col.Column : col.Expression;
			if((!fUseBaseColumn) && col.IsAggregated  &&  colspec.EndsWith(")"))
			{
				int pos  = colspec.IndexOf("(");
				int pose = colspec.LastIndexOf(")");
				return colspec.Substring(0,pos+1) + MakeDecimal(colspec.Substring(pos+1,pose-pos-1),scale) + colspec.Substring(pose);
			}
			return MakeDecimal(colspec, scale);
		}

		/// <summary>
		/// The leading space lets callers append the alias directly after an expression.
		/// </summary>
		private string MakeAlias(string name)
		{
			if(IsOracle()) return " \"" + name + "\"";
			return " [" + name + "]";
		}

		private bool fNullAllowed;
		private ArrayList m_columns;
		private ArrayList m_tables;
		private ArrayList m_conditions;
		private ArrayList m_sorts;
		private ArrayList m_groups;
		private ArrayList m_grAlias;
	};
	
	/// <summary>
	/// Table used in cube query
	/// </summary>
	public class SQLTable
	{
		/// <summary>
		/// Provider, dimension id and owner prefix are fixed here; name, alias, condition and join
		/// type are set afterwards by SQLQuery.AddTable.
		/// </summary>
		public SQLTable(DBProvider prov, Dimension dim)
		{
			m_provider = prov;
			m_dimId = dim.IX_ID;
			m_sPrefix = dim.OwnerPrefix;
		}
		public int DimId
		{
			get
			{
				return m_dimId;
			}
		}
		public string Name
		{
			get
			{
				return m_sName;
			}
			set
			{
				m_sName = value;
			}
		}
		public string Alias
		{
			get
			{
				return m_sAlias;
			}
			set
			{
				m_sAlias = value;
			}
		}
		public string Condition
		{
			get
			{
				return m_sCondition;
			}
			set
			{
				m_sCondition = value;
			}
		}
		public string Prefix
		{
			get
			{
				return m_sPrefix;
			}
		}
		public eJoinType JoinType
		{
			get
			{
				return m_joinType;
			}
			set
			{
				m_joinType = value;
			}
		}
		/// <summary>
		/// On SQL Server, prefix "dbo.", name DIM7, alias d7, a left outer join and condition
		/// "f.k=d7.k" give "LEFT OUTER JOIN dbo.DIM7 AS d7 ON (f.k=d7.k)". Oracle output has no
		/// join condition, because GetConditions puts it into WHERE.
		/// </summary>
		public string Table
		{
			get
			{
				string t = m_sName;

				if(IsOracle())
				{
					switch(m_joinType)
					{
						case eJoinType.jtStandardJoin :   t = ","  + m_sPrefix + t;       break;
						case eJoinType.jtLeftOuterJoin :  t = ","  + m_sPrefix + t;       break;
					}
					// At this point t already contains the comma and prefix for both join types,
					// so the alias is appended even when it equals the plain name.
					return t.Equals(m_sAlias) ? t : t + " " + m_sAlias;
				}

				switch(m_joinType)
				{
					case eJoinType.jtStandardJoin :   t = "JOIN " + m_sPrefix + t;       break;
					case eJoinType.jtLeftOuterJoin :  t = "LEFT OUTER JOIN " + m_sPrefix + t; break;
				}
				
				if(!t.Equals(m_sAlias))
				{
					t = t + " AS " + m_sAlias;
				}
				return m_sCondition.CompareTo("") == 0 ? t : t + " ON (" + m_sCondition + ")";
			
			}
		}

		public DBProvider Provider
		{
			get
			{
				return m_provider;
			}
		}

		public bool IsOracle()
		{
			return Provider == DBProvider.dbpORACLE8  ||  Provider == DBProvider.dbpORACLE9;
		}

		/// <summary>
		/// Builds a scalar subquery returning a single row's column value, using the given owner
		/// instead of the table's own prefix. Oracle limits it with ROWNUM=1 inside max(); SQL
		/// Server uses TOP 1.
		/// </summary>
		public string SubSelect(string owner, string column)
		{
			if(IsOracle())
			{
				return "max((SELECT " + column + " FROM " + owner + Name +
					" \"" + Alias + "\" WHERE " + Condition + " AND ROWNUM=1))";
			}
			return
				"(SELECT TOP 1 " + column + " FROM " + owner + Name + 
				" AS " + Alias + 
				" WHERE " + Condition +
				")";
		}
		
		private int m_dimId;
		private string m_sPrefix;
		private string m_sName;
		private string m_sAlias;
		private string m_sCondition;
		private eJoinType m_joinType;
		private DBProvider m_provider;
	};
}
