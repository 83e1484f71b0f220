using System.Collections;
using System.Collections.Specialized;
using garlaVik.EVRALIX.FenreTec;

namespace DalObjects
{
	/// <summary>
	/// A column of a cube query: the attribute's column and the expression selected for it.
	/// </summary>
	public class SQLColumn
	{
		public SQLColumn(int dimId, string attrName, string column, string alias, EIXAttrType attrType,
			ColType type, bool nulls, bool isAggregated, EIXAggregation aggrType, int padLength)
		{
			DimId = dimId;
			AttrName = attrName;
			Column = column;
			Expression = column;
			Alias = alias;
			AttrType = attrType;
			Type = type;
			Nulls = nulls;
			IsAggregated = isAggregated;
			AggrType = aggrType;
			PadLength = padLength;
		}

		public int DimId { get; private set; }
		public string AttrName { get; private set; }
		/// <summary>The attribute's column, e.g. "T0.DocNum".</summary>
		public string Column { get; private set; }
		/// <summary>The column without its table, e.g. "DocNum".</summary>
		public string ColumnShort { get { return Column.Substring(Column.LastIndexOf('.') + 1); } }
		/// <summary>What is selected: the column, or an aggregate of it.</summary>
		public string Expression { get; set; }
		public string Alias { get; private set; }
		public EIXAttrType AttrType { get; private set; }
		public ColType Type { get; private set; }
		public bool Nulls { get; private set; }
		public bool IsAggregated { get; set; }
		public EIXAggregation AggrType { get; set; }
		public int PadLength { get; private set; }
	}

	/// <summary>
	/// A WHERE condition of a cube query, with the dimension it belongs to.
	/// </summary>
	public class SQLCondition
	{
		public SQLCondition(int dimId, string code)
		{
			DimId = dimId;
			Code = code;
		}

		public int DimId { get; private set; }
		public string Code { get; private set; }
	}

	public partial class SQLQuery
	{
		/// <summary>
		/// The select list, each item an expression and its alias. Integer columns are
		/// converted for the database, strings trimmed when asked; measures left out of the given
		/// list (if any) select NULL. In a sub-select a column of a joined table comes through the
		/// table's own sub-select rather than through the join.
		/// </summary>
		public string[] GetColumns(bool subSelect, bool trim, StringCollection measures)
		{
			string[] cols = new string[m_columns.Count];
			for (int i = 0; i < m_columns.Count; i++)
			{
				SQLColumn c = (SQLColumn)m_columns[i];
				SQLTable joined = subSelect ? JoinedTable(c.DimId) : null;
				string expr;
				if (c.AttrType == EIXAttrType.Measure && measures != null && !measures.Contains(c.ColumnShort.ToLower()))
					expr = "NULL";
				else if (joined != null)
					expr = joined.SubSelect(Prefix, c.ColumnShort);
				else if (c.Type == ColType.ctInteger)
					expr = MakeInt(c, false);
				else if (trim && c.Type == ColType.ctString && !c.IsAggregated)
					expr = Trim(c.Expression);
				else
					expr = c.Expression;
				cols[i] = expr + MakeAlias(c.Alias);
			}
			return cols;
		}

		private SQLTable JoinedTable(int dimId)
		{
			for (int i = 1; i < m_tables.Count; i++)
				if (((SQLTable)m_tables[i]).DimId == dimId)
					return (SQLTable)m_tables[i];
			return null;
		}
	}
}
