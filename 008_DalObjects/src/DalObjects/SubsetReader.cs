/*
 * Builds a SQL query over one dimension's base table and returns its rows as a data reader, as XML
 * text, or as an XmlDocument. Init must run first because it creates the shared SQLQuery in
 * m_query. Columns, sort keys and constraints then feed that query. Constraints come either as raw
 * strings or as SelAttribute expressions built by DefineAttribute, DefineConstant and
 * CalculateAttribute. An attribute that refers to another dimension is joined into the same query
 * under an alias, or, when Joined is false, read by a child SubsetReader kept in m_lookups whose
 * XML follows the main rows. For fact dimensions with measures, ExecuteXML runs a batch that fills
 * a temporary table, which DeleteTempObjects later drops.
 */
using System;
using System.Xml;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

using garlaVik.EVRALIX.FenreTec;
using IXTypesNET;

namespace DalObjects
{
	[ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("9CF7DAEE-1175-4452-B307-D97434E58806")]
	public partial class SubsetReader : DataReader
	{
		/// <summary>
		/// The query under construction; it is created in Init, so every other member needs Init to
		/// have run.
		/// </summary>
		protected SQLQuery m_query;
		/// <summary>
		/// When true, the XML output gets an empty row element ahead of the data rows. optIsNull
		/// and optDefaultValue on this reader's own non-fact dimension set it; optLeftJoin on that
		/// dimension clears it.
		/// </summary>
		private bool m_fAddEmptyRow = false;
		private bool m_fIgnoreNullMeasures = false;
		private bool m_fNoDefaultOrder = false;
		private bool m_fAggregated = false;
		/// <summary>
		/// True joins lookup dimensions into this query. False adds only the key column and sends
		/// the lookup to a separate reader in m_lookups.
		/// </summary>
		private bool m_fJoin = true;
		/// <summary>
		/// Child readers created by AddColumn while Joined is false. Each one's Name is the lookup
		/// column's IX_Name, which LookupConstraint matches to forward id constraints.
		/// </summary>
		private ArrayList m_lookups = new ArrayList();
		private string m_name = "";
		/// <summary>
		/// Added to this query when set. It is also copied into lookup readers and passed to
		/// JoinTable at the moment they are created.
		/// </summary>
		private string m_globalConstraint = "";
		/// <summary>
		/// Millisecond timings filled by XML and XmlDoc: query execution, reading rows, and
		/// appending lookups and info.
		/// </summary>
		private long m_timeExecution = 0;
		private long m_timeRead = 0;
		private long m_timeProcessing = 0;
		/// <summary>
		/// Name of the temporary table built by ExecuteXML. A non-empty value tells
		/// DeleteTempObjects there is an Oracle or Sybase table to drop.
		/// </summary>
		private string m_strTempSuffix = "";
		/// <summary>
		/// Column expressions are recorded here as columns are added. Each row constraint becomes a
		/// constraint element in ColumnInfo.
		/// </summary>
		protected StringCollection m_ColumnConstraints = new StringCollection();
		protected StringCollection m_RowConstraints = new StringCollection();

		public bool NoDefaultOrder
		{
			get { return m_fNoDefaultOrder; }
			set { m_fNoDefaultOrder = value; }
		}
		public bool Aggregated
		{
			get { return m_fAggregated; }
			set { m_fAggregated = value; }
		}
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}
		public string GlobalConstraint
		{
			get { return m_globalConstraint; }
			set 
			{
				// Trimmed before storing, and a null value throws here. A non-empty value is added
				// at once as a constraint on the code attribute. Set it before adding lookup
				// columns, because lookup readers and joins copy it only when they are created.
				m_globalConstraint = value.Trim(); 
				if (m_globalConstraint.Length > 0)
					AddConstraint(m_globalConstraint);
			}
		}

		public StringCollection ColumnConstraints
		{
			get { return m_ColumnConstraints; }
		}
		public StringCollection RowConstraints
		{
			get { return m_RowConstraints; }
		}

		/// <summary>
		/// Comparison uses string.Equals, which is ordinal and case-sensitive, so an exact
		/// duplicate is dropped but a differently cased one is kept.
		/// </summary>
		private void AddRowConstraint(string condition)
		{
			bool found = false;

			foreach (string cons in m_RowConstraints)
				if (cons.Equals(condition))
				{
					found = true;
					break;
				}

			if (!found)
				m_RowConstraints.Add(condition);
		}

		public SubsetReader()
		{
		}

		public SubsetReader(Dimension cixdim)
		{
			Init(cixdim);
		}

		/// <summary>
		/// Any exception from the base Init or from adding the base table gives false. A failure
		/// while adding the dimension's own constraint is swallowed, so the result reflects only
		/// the base table add.
		/// </summary>
		public override bool Init(Dimension cixdim)
		{
			bool ret = false;

			try
			{
				base.Init(cixdim);

				m_query = new SQLQuery();
				ret = m_query.AddTable(
					cixdim, 
					cixdim.BaseTableName, 
					eJoinType.jtBaseTable,
					cixdim.Provider
					);
			}
			catch (Exception)
			{
				return false;
			}

			try 
			{
				if (!m_cixdim.Constraint.Equals(""))
					AddConstraintString(cixdim.Constraint);
			}
			catch(Exception) {}

			return ret;
		}
			
		/// <summary>
		/// Builds the join text from the attribute to the lookup dimension's id column. For
		/// example, "T.CUST" with alias "CUST" and id column "ID" gives "T.CUST=CUST.ID". One " AND
		/// ..." term is appended for each lookup sub-attribute that has a JoinedAttribute. Returns
		/// null, adding nothing, when the attribute has no lookup dimension.
		/// </summary>
		private Dimension JoinTable(Attribute attr, string alias)
		{
			Dimension cixdim = attr.LookupRef;

			if (cixdim == null)
				return null;

			// Nullable attributes use a left join, so rows without a lookup match are kept; other
			// attributes use an inner join.
			eJoinType jointype = attr.Nulls ? eJoinType.jtLeftJoin : eJoinType.jtInnerJoin;
			string expr = attr.FullName + "=" + alias + "." + cixdim.IdAttribute.ColumnName;

			foreach (Attribute subAttr in cixdim.AttributeList)
			{
				Attribute joinedAttr = subAttr.JoinedAttribute;
				if (joinedAttr != null)
					expr += " AND " + joinedAttr.FullName + "=" + alias + "." + subAttr.ColumnName;
			}

			m_query.AddTable(cixdim, cixdim.BaseTableName, alias, expr, jointype, attr.Provider);
			// The lookup dimension's own constraint is filed under its IX_ID. It is built with the
			// alias and the global constraint.
			m_query.AddCondition(cixdim.IX_ID, cixdim.GetConstraint(alias, m_globalConstraint, attr.Nulls));

			return cixdim;
		}

		/// <summary>
		/// True only when the string overload returns a non-empty condition.
		/// </summary>
		public bool AddConstraint(string condition, string joinedColumn)
		{
			return AddConstraintString(condition, joinedColumn).Length > 0;
		}

		public string AddConstraintString(string condition)
		{
			return AddConstraintString(condition, CodeAttrName);
		}

		/// <summary>
		/// Marks the selection as used. Returns its text when the query accepts the condition, and
		/// "" otherwise.
		/// </summary>
		public string AddConstraintString(SelAttribute sel)
		{
			sel.Used = true;
			return (m_query.AddCondition(sel.DimId, sel.Value)) ? sel.Value : "";
		}

		public bool AddConstraint(string cond)
		{
			return AddConstraint(cond, CodeAttrName);
		}

		/// <summary>
		/// Comma-joins IdValue of each id with no leading separator, so three ids give "a,b,c". An
		/// empty array gives an empty builder, which callers rule out first.
		/// </summary>
		private StringBuilder IdsToList(object[] ids)
		{
			StringBuilder sb = new StringBuilder();

			foreach (object id in ids)
				if (sb.Length == 0)
					sb.Append(IdValue(id));
				else
					sb.Append("," + IdValue(id));

			return sb;
		}
		/// <summary>
		/// Runs only when lookups are read separately (Joined is false) and the attribute names a
		/// lookup. The same ids go to the matching child reader so its rows are narrowed too.
		/// </summary>
		private void LookupConstraint(Attribute attr, object[] ids)
		{
			if (!Joined && attr.Lookup.Length > 0)
				foreach (SubsetReader lookup in m_lookups)
					if (lookup.Name.Equals(attr.IX_Name))
						lookup.AddConstraint(ids);
		}
		public bool AddConstraint(object[] ids)
		{
			// An empty id list adds "1=0", so the query returns no rows instead of ignoring the
			// filter.
			if (ids.Length == 0)
				return AddConstraint("1=0");

			Attribute idAttr = m_cixdim.IdAttribute;
			LookupConstraint(idAttr, ids);

			// Uses the ampersand-delimited attribute name form, the same form optMandatory uses,
			// rather than a column name.
			return AddConstraint("&" + idAttr.IX_Name + "& IN (" + IdsToList(ids) + ")");
		}

		public bool AddConstraint(object[] ids, string colName)
		{
			if (ids.Length == 0)
				return AddConstraint("1=0");

			Attribute colAttr = m_cixdim.FindAttribute(colName);
			LookupConstraint(colAttr, ids);

			// Unlike the id overload, this one filters on the attribute's FullName column
			// expression.
			return AddConstraint(colAttr.FullName + " IN (" + IdsToList(ids) + ")");
		}

		public bool AddSelection(string cond, string colName)
		{
			Attribute attr = m_cixdim.FindAttribute(colName);
			// Integer parsing is used only when the attribute exists and its column is ctInteger.
			SelectionParse s = new SelectionParse(cond, attr != null ? attr.ColumnType == ColType.ctInteger : false);

			// The parsed pieces are OR-ed inside parentheses, so two pieces A and B give "(A OR
			// B)".
			return AddConstraint("(" + String.Join(" OR ", s.GetConstraints(colName)) + ")");
		}

		public bool AddSelection(string cond)
		{
			return AddSelection(cond, CodeAttrName);
		}

		public SelAttribute DefineConstant(string val)
		{
			SelAttrType type = SelAttrType.saPartConst;

			// A value containing a quote becomes a SQL string literal. Each quote is doubled by
			// the split and join, the text is wrapped in quotes, and the N prefix is added unless
			// on Oracle or RemoveUnicodePrefix is set. For example, O'Neil becomes N'O''Neil'.
			// Values without a quote stay saPartConst with DimId -1.
			if (val.IndexOf("'") >= 0) // SQLStr
			{
				val = ((m_query.IsOracle() || DalConstants.RemoveUnicodePrefix) ? "'" : "N'") 
					+ String.Join("''", val.Split('\'')) + "'";

				type = SelAttrType.saPartString;
			}

			return new SelAttribute(-1, val, type);
		}

		public SelAttribute DefineAttribute(string colName)
		{
			return DefineAttribute(colName, null, null);
		}

		public SelAttribute DefineAttribute(string colName, string cond)
		{
			return DefineAttribute(colName, null, cond);
		}

		public SelAttribute DefineAttribute(string colName, string joinedCol, string cond)
		{
			return DefineAttribute(m_cixdim.FindAttribute(colName), joinedCol, cond);
		}

		public SelAttribute DefineAttribute(Attribute attr)
		{
			return DefineAttribute(attr, null, null);
		}

		/// <summary>
		/// Returns null for a null attribute. Otherwise it builds a selectable expression: a column
		/// reference when cond is null, or an OR-ed parsed condition over that column.
		/// </summary>
		public SelAttribute DefineAttribute(Attribute attr, string joinedCol, string cond)
		{
			if (attr == null)
				return null;

			SelAttribute sel = new SelAttribute(attr.DimensionRef.IX_ID, "");
			sel.Name = attr.IX_Name;
			sel.JoinedAttribute = joinedCol;
			string columnName;

			if (attr.LookupRef == null)
			{
				columnName = attr.FullName;
			}
			else
			{
				// For a lookup attribute, the target is the lookup's default attribute, or the
				// named joinedCol in the lookup dimension.
				Attribute actual = joinedCol == null ? attr.LookupAttr : attr.LookupRef.FindAttribute(joinedCol);

				// A target with no base attribute name lives in the lookup table. The table is
				// joined under the attribute's IX_Name and the column becomes alias.column.
				// Otherwise the local column is used and JoinedAttribute is cleared.
				if (actual.BaseAttributeName.Length == 0)
				{
					JoinTable(attr, attr.IX_Name);
					attr = actual;
					columnName = sel.Name + "." + attr.ColumnName;
				}
				else
				{
					sel.JoinedAttribute = null;
					columnName = attr.FullName;
				}
			}

			// Read after attr may have been replaced, so a joined selection carries the lookup
			// dimension's id.
			sel.DimId = attr.DimensionRef.IX_ID;
			
			if (cond == null)
			{
				sel.Value = columnName;
				// Char and string columns map to saString, date columns to saDate, and everything
				// else to saNumeric. PadLength then drives how comparison values are typed.
				sel.Type = (attr.ColumnType == ColType.ctChar || 
					attr.ColumnType == ColType.ctString
					) ? SelAttrType.saString : attr.ColumnType == ColType.ctDate ? SelAttrType.saDate : SelAttrType.saNumeric;			
				sel.PadLength = GetColumnLength(attr.ColumnRef);
			}
			else
			{
				SelectionParse s = new SelectionParse(cond, attr != null ? attr.ColumnType == ColType.ctInteger : false);

				sel.Value = "(" + String.Join(" OR ", s.GetConstraints(columnName,false)) + ")";
				sel.Type = SelAttrType.saExpr;
			}

			return sel;
		}

		/// <summary>
		/// Returns the first foreign attribute whose lookup dimension has a system or custom
		/// identifier equal to dimId, or null when none matches.
		/// </summary>
		public SelAttribute DefineForeignAttribute(string dimId, string joinedCol)
		{
			foreach (Attribute attr in m_cixdim.AttributeListByType(EIXAttrType.Foreign))
			{
				Dimension lookRef = attr.LookupRef;

				if (lookRef != null && (lookRef.SystemIdentifier.Equals(dimId) || lookRef.CustomIdentifier.Equals(dimId)) )
					return DefineAttribute(attr, joinedCol, null);
			}

			return null;
		}

		/// <summary>
		/// Unary operators. The result keeps the operand's DimId, and an operator not listed leaves
		/// its Value empty.
		/// </summary>
		public SelAttribute CalculateAttribute(DALOP op, SelAttribute sel1)
		{
			sel1.Used = true;
			SelAttribute sel = new SelAttribute(sel1.DimId, "");

			switch (op)
			{
				case DALOP.optNOT:
					sel.Value = "(NOT " + sel1.Value + ")";
					sel.Type = SelAttrType.saExpr;
					break;
				case DALOP.optMandatory:
					// optMandatory adds the NOT NULL constraint to the query immediately and
					// passes the operand through unchanged.
					AddConstraint("NOT &" + sel1.Name + "& IS NULL", sel1.JoinedAttribute);
					sel.Name = sel1.Name;
					sel.Value = sel1.Value;
					sel.Type = sel1.Type;
					break;
				case DALOP.optLeftJoin:
					m_query.IgnoreNull(sel1.DimId);
					if (m_cixdim.IX_ID == sel1.DimId)
						m_fAddEmptyRow = false;
					sel.Name = sel1.Name;
					sel.Value = sel1.Value;
					sel.Type = sel1.Type;
					break;
				case DALOP.optIsNull:
					m_query.SetNullable(sel1.DimId);
					if (m_cixdim.IX_ID == sel1.DimId)
						m_fAddEmptyRow = !m_cixdim.IsFact;

					// A padded column (non-zero PadLength) is tested against a single space
					// instead of IS NULL.
					sel.Value = "(" + sel1.Value + (sel1.PadLength == 0 ? " IS NULL)" : "=' ')");
					sel.Type = SelAttrType.saExpr;
					break;
				case DALOP.optDefaultValue:
					m_query.SetNullable(sel1.DimId);
					if (m_cixdim.IX_ID == sel1.DimId)
						m_fAddEmptyRow = !m_cixdim.IsFact;

					// Marks the dimension nullable just like optIsNull, but returns a saDefault
					// selection with an empty value.
					sel.Type = SelAttrType.saDefault;
					break;
			}

			return sel;
		}

		public SelAttribute CalculateAttribute(DALOP op, SelAttribute sel1, string constExpr)
		{
			sel1.Used = true;

			// The constant goes through DefineConstant first, so quoted text arrives as an escaped
			// literal.
			return CalculateAttribute(op, sel1, DefineConstant(constExpr));
		}
			
		/// <summary>
		/// Binary operators. Arithmetic uses sel1's type for both sides. Comparisons type sel2 to
		/// sel1's type and pad length so the literal matches the column. AND and OR combine the raw
		/// values. For example, optEQ with "T.CODE" gives "(T.CODE = &lt;typed sel2&gt;)". An
		/// unlisted operator yields an empty Value.
		/// </summary>
		public SelAttribute CalculateAttribute(DALOP op, SelAttribute sel1, SelAttribute sel2)
		{
			sel1.Used = true;
			sel2.Used = true;
			SelAttribute sel = new SelAttribute(sel1.DimId, "");

			switch (op)
			{
				case DALOP.optADD:
					sel.Type = sel1.Type;
					sel.Value = "(" + sel1.TypedValue(sel.Type, Custom) + " + " + sel2.TypedValue(sel.Type, Custom) + ")";
					break;
				case DALOP.optSUBTRACT:
					sel.Type = sel1.Type;
					sel.Value = "(" + sel1.TypedValue(sel.Type, Custom) + " - " + sel2.TypedValue(sel.Type, Custom) + ")";
					break;
				case DALOP.optMULTIPLY:
					sel.Type = sel1.Type;
					sel.Value = "(" + sel1.TypedValue(sel.Type, Custom) + " * " + sel2.TypedValue(sel.Type, Custom) + ")";
					break;
				case DALOP.optDIVIDE:
					sel.Type = sel1.Type;
					sel.Value = "(" + sel1.TypedValue(sel.Type, Custom) + " / " + sel2.TypedValue(sel.Type, Custom) + ")";
					break;
				case DALOP.optAND:
					sel.Value = "(" + sel1.Value + " AND " + sel2.Value + ")";
					sel.Type = SelAttrType.saExpr;
					break;
				case DALOP.optOR:
					sel.Value = "(" + sel1.Value + " OR " + sel2.Value + ")";
					sel.Type = SelAttrType.saExpr;
					break;
				case DALOP.optEQ:
					sel.Value = "(" + sel1.Value + " = " + sel2.TypedValue(sel1.Type, sel1.PadLength, Custom) + ")";
					sel.Type = SelAttrType.saExpr;
					break;
				case DALOP.optLT:
					sel.Value = "(" + sel1.Value + " < " + sel2.TypedValue(sel1.Type, sel1.PadLength, Custom) + ")";
					sel.Type = SelAttrType.saExpr;
					break;

				case DALOP.optLTE:
					sel.Value = "(" + sel1.Value + " <= " + sel2.TypedValue(sel1.Type, sel1.PadLength, Custom) + ")";
					sel.Type = SelAttrType.saExpr;
					break;

				case DALOP.optGT:
					sel.Value = "(" + sel1.Value + " > " + sel2.TypedValue(sel1.Type, sel1.PadLength, Custom) + ")";
					sel.Type = SelAttrType.saExpr;
					break;

				case DALOP.optGTE:
					sel.Value = "(" + sel1.Value + " >= " + sel2.TypedValue(sel1.Type, sel1.PadLength, Custom) + ")";
					sel.Type = SelAttrType.saExpr;
					break;

				case DALOP.optNE:
					sel.Value = "(" + sel1.Value + " != " + sel2.TypedValue(sel1.Type, sel1.PadLength, Custom) + ")";
					sel.Type = SelAttrType.saExpr;
					break;
				case DALOP.optSW:
					// A negative PadLength wraps the column in LTRIM before the prefix match.
					sel.Value = sel1.PadLength >= 0 ? 
						"(" + sel1.Value + " LIKE '" + sel2.Value + "%')" :
						"(LTRIM(" + sel1.Value + ") LIKE '" + sel2.Value + "%')";
					sel.Type = SelAttrType.saExpr;
					break;
				case DALOP.optEW:
					// A positive PadLength wraps the column in RTRIM before the suffix match.
					sel.Value = sel1.PadLength <= 0 ? 
							"(" + sel1.Value + " LIKE '%" + sel2.Value + "')" :
							"(RTRIM(" + sel1.Value + ") LIKE '%" + sel2.Value + "')";
					sel.Type = SelAttrType.saExpr;
					break;
				case DALOP.optCONTAINS:
					sel.Value =  "(" + sel1.Value + " LIKE '%" + sel2.Value + "%')";
					sel.Type = SelAttrType.saExpr;
					break;
				case DALOP.optInList:
					sel.Value = GetInList(sel1, sel2.Value);
					sel.Type = SelAttrType.saExpr;
					break;
				case DALOP.optSql:
					sel.Value = GetConstraint(sel1, sel2.Value);
					sel.Type = SelAttrType.saExpr;
					break;
			}
			
			return sel;
		}

		public SelAttribute CalculateAttribute(DALOP op, SelAttribute sel1, SelAttribute sel2, SelAttribute sel3)
		{
			sel1.Used = true;
			sel2.Used = true;
			sel3.Used = true;
			SelAttribute sel = new SelAttribute(sel1.DimId, "");

			switch (op)
			{
				// Both bounds are typed to sel1's type and pad length, as in the single
				// comparisons.
				case DALOP.optBetween:
					sel.Value = "(" + sel1.Value + " BETWEEN " + sel2.TypedValue(sel1.Type, sel1.PadLength, Custom) + 
								" AND " + sel3.TypedValue(sel1.Type, sel1.PadLength, Custom) + ")";
					sel.Type = SelAttrType.saExpr;
					break;
			}

			return sel;
		}

		public SelAttribute CalculateAttribute(DALOP op, SelAttribute sel1, SelAttribute sel2, SelAttribute sel3, SelAttribute sel4)
		{
			sel1.Used = true;
			sel2.Used = true;
			sel3.Used = true;
			sel4.Used = true;

			SelAttribute sel = new SelAttribute(sel1.DimId, "");

			return sel;		
		}

		/// <summary>
		/// Unlike AddConstraintString(SelAttribute), this overload does not mark the selection as
		/// used.
		/// </summary>
		public bool AddConstraint(SelAttribute sel)
		{
			return m_query.AddCondition(sel.DimId, sel.Value);
		}

		public string GetConstraint(SelAttribute sel, string List)
		{
			Attribute attr = m_cixdim.FindAttribute(sel.Name);
			// The selection's Name picks the attribute that decides integer parsing. The parsed
			// list is then applied to the selection's Value expression.
			SelectionParse s = new SelectionParse(List, attr != null ? attr.ColumnType == ColType.ctInteger : false);

			return "(" + String.Join(" OR ", s.GetConstraints(sel.Value, false)) + ")";
		}

		public string GetInList(SelAttribute sel, string List)
		{
			return "(" + sel.Value + " IN (" + List + "))";
		}

		public override IDataReader Execute()
		{
			AddDefaultOrder();
			// The default sort is added before the SQL text is generated, limited by m_cMaxRow.
			return Execute(m_query.SelectString(m_cMaxRow, m_fIgnoreNullMeasures));
		}

		public override IDataReader ExecuteXML()
		{
			return ExecuteXML(null);
		}

		internal IDataReader ExecuteXML(ArrayList unusedDims)
		{
			// When the meta partner equals this fixed value, the temp table is created and dropped
			// through stored procedures instead of DDL.
			bool oemMode = m_cixdb.MetaPartner == "BELRETO";
			DBCustom dbCustom = new DBCustom(m_cixdb.Provider, m_cixdb.MetaPartner);

			AddDefaultOrder();

			// For facts, the registry value UseDetailViews defaults to true.
			if (m_cixdim.IsFact && new RegistryValue("UseDetailViews").ReadBoolean(true))
				ReadViewSchemes(dbCustom);

			// The temp table batch is used only for fact dimensions with measure tables. Otherwise
			// the single SELECT at the end runs.
			if (m_cixdim.IsFact && htMeasures.Count > 0)
			{
				// Any extra column text is prefixed with a comma and line break so it appends to
				// the column list.
				string rowCounter = m_query.TableExtra(Aggregated);
				if (rowCounter.Length > 0)
					rowCounter = rowCounter.Insert(0, ",\r\n  ");

				ArrayList cmds = new ArrayList();
				string tableWhere;

				if (dbCustom.IsOracle())
				{
					// The last group of a new GUID makes the table name unique per call. The table
					// is created from a SELECT that returns no rows (ROWNUM=0), so the batch holds
					// 1 command in oemMode and 2 otherwise before any inserts.
					m_strTempSuffix = "ixtTemp_" + Guid.NewGuid().ToString().Split('-')[4];
					tableWhere = "SELECT" + GetColumns(false, false) + rowCounter + 
						"\r\nFROM\r\n" + m_query.Prefix + TableWhere + "\r\n  AND ROWNUM=0";

					if (oemMode)
						cmds.Add(new CommandPart(
							DalConstants.IXTablesPrefix + "IAL_OBJECT_UTIL_API.Create_Temp_Table",
							CommandType.StoredProcedure,
							new object[] { m_strTempSuffix, tableWhere }
							));
					else
					{
						cmds.Add(new CommandPart(
							"CREATE TABLE " + DalConstants.PartnerTablesPrefix + m_strTempSuffix + " AS " + tableWhere
							));
						cmds.Add(new CommandPart(
							"DELETE FROM " + DalConstants.PartnerTablesPrefix + m_strTempSuffix
							));
					}
				}
				else
				{
					// Other providers create an empty # table with SELECT TOP 0 INTO in one
					// command. Sybase also appends a GUID group to the name.
					m_strTempSuffix = "ixtTemp";
					if (dbCustom.IsSybase())
						m_strTempSuffix += "_" + Guid.NewGuid().ToString().Split('-')[4];

					cmds.Add(new CommandPart(
						"SELECT TOP 0" + GetColumns(false, false) + rowCounter + "\r\nINTO " 
						+ DalConstants.PartnerTablesPrefix + "#" + m_strTempSuffix + "\r\nFROM\r\n" 
						+ m_query.Prefix + String.Join("\r\n", m_query.GetTables(unusedDims)) + "\r\nWHERE 1=0"
						));
				}

				tableWhere = null;

				// Adds one INSERT for each measure table whose dimensions and measures are all
				// present in the query. tableWhere keeps a {0} placeholder for the row counter so
				// the last SELECT can be reused directly.
				foreach (DictionaryEntry entry in htMeasures)
				{
					if (m_query.HasDimensions((StringCollection)htDimensions[entry.Key], m_cixdim)
						&& m_query.HasMeasures((StringCollection)entry.Value))
					{
						tableWhere = TableSelect + GetColumns(true, true, (StringCollection)entry.Value)
							+ "{0}\r\nFROM " + m_query.Prefix + entry.Key + (dbCustom.IsOracle() ? " " : " AS ") 
							+ GetWherePart((StringCollection)entry.Value, unusedDims)
							+ m_query.TableGroup;
						cmds.Add(new CommandPart(
							"INSERT INTO " + DalConstants.PartnerTablesPrefix + (dbCustom.IsOracle() ? "" : "#") 
							+ m_strTempSuffix + "\r\n" + String.Format(tableWhere, rowCounter)
							));
					}
				}

				string[] groupAlias = m_query.GroupAlias;
				bool avoidSubSelect = dbCustom.Provider == DBProvider.dbpMSSQL2000;
				bool avoidTempTables = new RegistryValue("AvoidTempTables").ReadBoolean(true);

				if (dbCustom.IsOracle())
				{
					// With AvoidTempTables (default true) and exactly one INSERT added, the batch
					// is dropped. The single SELECT then runs with {0} emptied, and the cleared
					// suffix means nothing is dropped later.
					if (avoidTempTables && cmds.Count == (oemMode ? 2 : 3))
					{
						m_strTempSuffix = "";
						cmds.Clear();
						tableWhere = String.Format(tableWhere, "");
					}
					else
					{
						// Reads the temp table aliased as the base table. With m_cMaxRow above 0
						// the filter is ROWNUM<=max; otherwise it is "<max>=<max>", such as "0=0",
						// which keeps every row.
						tableWhere = TableSelect
							+ "\r\n  " + String.Join(",\r\n  ", m_query.GetAlias(Aggregated))
							+ "\r\nFROM " + DalConstants.PartnerTablesPrefix + m_strTempSuffix + " " + m_cixdim.BaseTableName
							+ "\r\nWHERE " + (m_cMaxRow > 0 ? "ROWNUM<=" : (m_cMaxRow + "="))
							+ m_cMaxRow
							+ (groupAlias.Length > 0 ? "\r\nGROUP BY \"" + String.Join("\",\"", groupAlias) + "\"" : "\r\n")
							+ m_query.TableSort;
					}
				}
				else
				{
					if (avoidTempTables && cmds.Count == 2)
					{
						cmds.Clear();
						tableWhere = String.Format(tableWhere, "");
					}
					else
					{
						tableWhere = TableSelect
							+ "\r\n  " + String.Join(",\r\n  ", m_query.GetAlias(Aggregated))
							+ "\r\nFROM " + DalConstants.PartnerTablesPrefix + "#" + m_strTempSuffix + " AS " + m_cixdim.BaseTableName
							+ (groupAlias.Length > 0 ? "\r\nGROUP BY " + String.Join(",", groupAlias) : "\r\n")
							+ m_query.TableSort;
					}

					// Cleared for every non-Oracle provider, so DeleteTempObjects drops nothing
					// after this path.
					m_strTempSuffix = "";
				}

				// On SQL Server 2000 the final SELECT gets FOR XML RAW and its reader is returned
				// as is. Other providers get their rows wrapped in XmlWrap.
				if (avoidSubSelect)
				{
					cmds.Add(new CommandPart(tableWhere + " FOR XML RAW"));

					return Execute((CommandPart[])cmds.ToArray(typeof(CommandPart)));
				}
				else
				{
					cmds.Add(new CommandPart(tableWhere));

					return new XmlWrap(Execute((CommandPart[])cmds.ToArray(typeof(CommandPart))));
				}
			}

			return ExecuteXML(m_query.SelectString(m_cMaxRow, m_fIgnoreNullMeasures, unusedDims));
		}

		protected override string GetColumns(bool subSelect, bool trim)
		{
			return GetColumns(subSelect, trim, null);
		}

		/// <summary>
		/// Each column goes on its own indented line, so columns A and B give "\r\n  A,\r\n  B".
		/// </summary>
		protected string GetColumns(bool subSelect, bool trim, StringCollection measures)
		{
			return "\r\n  " + String.Join(",\r\n  ", m_query.GetColumns(subSelect, trim, measures));
		}

		/// <summary>
		/// Columns are added cumulatively by comparing enum values. csIdCode adds id and code.
		/// csAll adds id, code and name, then every attribute that is neither code nor id.
		/// </summary>
		public ColumnSet QueryType
		{
			set
			{
				AddColumn(IdAttrName);

				if (value > ColumnSet.csId)
					AddColumn(CodeAttrName);

				if (value > ColumnSet.csIdCode)
					AddColumn(NameAttrName);

				if (value == ColumnSet.csAll)
				{
					foreach (Attribute attr in m_cixdim.AttributeList)
						if (attr.Type != EIXAttrType.Code &&  attr.Type != EIXAttrType.Id)
							AddColumn(attr.IX_Name);
				}
			}
		}

		public bool WriteXML(System.IO.Stream output)
		{
			return WriteXML(output, "table", null, true);
		}

		public bool WriteXML(System.IO.Stream output, string baseName)
		{
			return WriteXML(output, baseName, null, true);
		}

		public bool WriteXML(System.IO.Stream output, string baseName, string name)
		{
			return WriteXML(output, baseName, name, true);
		}

		/// <summary>
		/// Writes a wrapper element whose name attribute defaults to the dimension's IX_Path. An
		/// error is written inside the wrapper as XML, and SQL and OleDb errors include the query
		/// text. Temp objects are dropped and the reader closed on every path. Closing the
		/// StreamWriter also closes the output stream.
		/// </summary>
		public bool WriteXML(System.IO.Stream output, string baseName, string name, bool fIncludeInfo)
		{
			AddDefaultOrder();

			System.IO.StreamWriter resp = new System.IO.StreamWriter(output);
			resp.Write("<" + baseName);
			resp.Write(" name=\"" + ((name == null) ? m_cixdim.IX_Path : name) + "\">");

			bool ret = true;

			try
			{
				IDataReader idr = ExecuteXML();

				if (m_fAddEmptyRow)
					resp.Write("<row/>");

				ReadSpecial(idr, ref resp);

				foreach (SubsetReader lookup in m_lookups)
					resp.Write(lookup.XML("lookup", lookup.Name, true));

				if (fIncludeInfo)
					resp.Write(ColumnInfo());
			}
			catch(System.Data.SqlClient.SqlException sqlEx) 
			{
				resp.Write(ExceptionXml(sqlEx, m_query.SelectString(0, m_fIgnoreNullMeasures)));
				ret = false;
			}
			catch(System.Data.OleDb.OleDbException oleEx) 
			{
				resp.Write(ExceptionXml(oleEx, m_query.SelectString(0, m_fIgnoreNullMeasures)));
				ret = false;
			}
			catch(Exception ex) 
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("error"));
				doc.DocumentElement.SetAttribute("source", ex.Source);
				doc.DocumentElement.SetAttribute("message", ex.Message);
				doc.DocumentElement.SetAttribute("type", ex.GetType().ToString());

				resp.Write(doc.InnerXml);
				ret = false;
			}

			DeleteTempObjects();
			Close();

			resp.Write("</" + baseName + ">");
			resp.Close();

			return ret;
		}

		public string XML()
		{
			return XML("table", null, false, null);
		}

		public string XML(string baseName)
		{
			return XML(baseName, null, false, null);
		}

		public string XML(string baseName, string name)
		{
			return XML(baseName, name, false, null);
		}

		public long TimeExecution
		{
			get{ return m_timeExecution;}
		}

		public long TimeRead
		{
			get { return m_timeRead;}
		}
		public long TimeProcessing
		{
			get { return m_timeProcessing;}
		}

		/// <summary>
		/// Unlike XML, the name attribute is written only when given, and temp objects are not
		/// dropped here. The text is parsed into a new XmlDocument at the end.
		/// </summary>
		public XmlDocument XmlDoc(string baseName, string name, bool fIncludeInfo)
		{
			AddDefaultOrder();

			StringBuilder outerXml = new StringBuilder();
			XmlTextWriter resp = new XmlTextWriter(new System.IO.StringWriter(outerXml));

			resp.WriteStartElement(baseName);

			if (name != null)
				resp.WriteAttributeString("name", name);

			try
			{
				StopWatch sw = new StopWatch();
				XmlReader xmlReader = ExecuteReader();
				m_timeExecution = sw.Milliseconds;
				sw.Reset();

				if (m_fAddEmptyRow)
				{
					resp.WriteStartElement("row");
					resp.WriteEndElement();
				}

				// WriteNode moves the reader past each node it copies, so sibling rows are copied
				// until the reader stands on an end element.
				while (xmlReader.NodeType != XmlNodeType.EndElement)
					resp.WriteNode(xmlReader, false);
				xmlReader.Close();

				m_timeRead = sw.Milliseconds;
				sw.Reset();

				foreach (SubsetReader lookup in m_lookups)
					resp.WriteNode(new XmlNodeReader(lookup.XmlDoc("lookup", lookup.Name, false).DocumentElement), true);

				if (fIncludeInfo)
					resp.WriteRaw(ColumnInfo()); 
				m_timeProcessing = sw.Milliseconds;
			}
			catch(System.Data.SqlClient.SqlException sqlEx) 
			{
				resp.WriteRaw(ExceptionXml(sqlEx, m_query.SelectString(0, m_fIgnoreNullMeasures)));
			}
			catch(System.Data.OleDb.OleDbException oleEx) 
			{
				resp.WriteRaw(ExceptionXml(oleEx, m_query.SelectString(0, m_fIgnoreNullMeasures)));
			}
			catch(Exception ex) 
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("error"));
				doc.DocumentElement.SetAttribute("source", ex.Source);
				doc.DocumentElement.SetAttribute("message", ex.Message);
				doc.DocumentElement.SetAttribute("type", ex.GetType().ToString());

				resp.WriteRaw(doc.InnerXml);
			}

			resp.WriteEndElement();			

			XmlDocument ret = new XmlDocument(); 
			ret.InnerXml = outerXml.ToString();
			Close();

			return ret;
		}

		/// <summary>
		/// Each row's first column holds an XML fragment that passes through SpecialReplace. The
		/// reader is closed once all rows are read.
		/// </summary>
		private void ReadSpecial(IDataReader reader, ref System.IO.StreamWriter resp)
		{
			while (reader.Read())
				resp.Write(DalConstants.SpecialReplace(reader.GetString(0)));

			reader.Close();
		}

		private void ReadSpecial(IDataReader reader, ref StringBuilder sb)
		{
			while (reader.Read())
				sb.Append(DalConstants.SpecialReplace(reader.GetString(0)));

			reader.Close();
		}

		public string XML(string baseName, string name, bool fIncludeInfo)
		{
			return XML(baseName, name, fIncludeInfo, null);
		}

		/// <summary>
		/// Works the same way as WriteXML but builds a string. Lookups are appended without info,
		/// and SQL errors here carry no query text. The log line adds read and processing time, so
		/// 120 ms execution, 30 ms read and 10 ms processing logs "120+40ms".
		/// </summary>
		public string XML(string baseName, string name, bool fIncludeInfo, ArrayList unusedDims)
		{
			AddDefaultOrder();

			StringBuilder outerXml = new StringBuilder("<" + baseName);
			outerXml.Append(" name=\"" + ((name == null) ? m_cixdim.IX_Path : name) + "\">");

			try
			{
				StopWatch sw = new StopWatch();
				IDataReader ir = ExecuteXML(unusedDims);
				m_timeExecution = sw.Milliseconds;
				sw.Reset();

				if (m_fAddEmptyRow)
					outerXml.Append("<row/>");

				ReadSpecial(ir, ref outerXml);

				m_timeRead = sw.Milliseconds;
				sw.Reset();

				foreach (SubsetReader lookup in m_lookups)
					outerXml.Append(lookup.XML("lookup", lookup.Name));

				if (fIncludeInfo)
					outerXml.Append(ColumnInfo());

				m_timeProcessing = sw.Milliseconds;
			}
			catch(System.Data.SqlClient.SqlException sqlEx) 
			{
				outerXml.Append(ExceptionXml(sqlEx));
			}
			catch(System.Data.OleDb.OleDbException oleEx) 
			{
				outerXml.Append(ExceptionXml(oleEx));
			}
			catch(Exception ex) 
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("error"));
				doc.DocumentElement.SetAttribute("source", ex.Source);
				doc.DocumentElement.SetAttribute("message", ex.Message);
				doc.DocumentElement.SetAttribute("type", ex.GetType().ToString());

				outerXml.Append(doc.InnerXml);
			}

			DeleteTempObjects();
			Close();

			outerXml.Append("</" + baseName + ">");

			AddLog("Received " + outerXml.Length + " bytes in " + m_timeExecution + "+" + (m_timeProcessing + m_timeRead) + "ms");
			return outerXml.ToString();
		}

		/// <summary>
		/// Emits one column element per query column with a 1-based index. The attribute is found
		/// by name, or else by the lookup id of the column's dimension when that differs from this
		/// one. An unmatched column gets only index and an Id type. dtype reads ColTypes[i - 1]
		/// because i is already incremented.
		/// </summary>
		protected string ColumnInfo()
		{
			XmlDocument info = new XmlDocument();
			XmlElement infoElement = info.CreateElement("info");
			infoElement.SetAttribute("db", m_cixdb.IX_Name);
			infoElement.SetAttribute("dbpath", m_cixdb.IX_Path);
			infoElement.SetAttribute("dim", m_cixdim.IX_Name);
			infoElement.SetAttribute("dimpath", m_cixdim.IX_Path);

			foreach (string cons in m_RowConstraints)
			{
				XmlElement conElement = info.CreateElement("constraint");
				conElement.InnerText = cons;
				infoElement.AppendChild(conElement);
			}

			int i = 0;

			ColType[] colTypes = m_query.ColTypes;

			foreach (string name in m_query.Columns)
			{
				Attribute attr = m_cixdim.FindAttribute(name);

				if (attr == null && m_query.ColDimId(i) != m_cixdim.IX_ID)
					attr = m_cixdim.FindAttributeByLookupId(m_query.ColDimId(i));

				XmlElement colElement = info.CreateElement("column");
				colElement.SetAttribute("name", name);
				i++;

				if (attr == null)
				{
					colElement.SetAttribute("index", i.ToString());
					colElement.SetAttribute("type", ((int)EIXAttrType.Id).ToString());
				}
				else
				{
					colElement.SetAttribute("path", attr.IX_Path);
					colElement.SetAttribute("index", i.ToString());
					colElement.SetAttribute("type", ((int)attr.Type).ToString());
					colElement.SetAttribute("dtype", ((int)(colTypes[i - 1])).ToString());
					colElement.SetAttribute("nulls", attr.Nulls.ToString());
					colElement.SetAttribute("TermRef", attr.TermRef);
					colElement.SetAttribute("system", attr.IsSystem == EIXBoolean.True ? "1" : "0");
				}

				infoElement.AppendChild(colElement);
			}

			return infoElement.OuterXml;
		}

		public int AddColumn(string name, string joinedColumn)
		{
			return AddColumn(m_cixdim.FindAttribute(name), joinedColumn);
		}

		private int NewColumn(Attribute col, string alias)
		{
			// The column expression comes from GetAttribute with true and is recorded in
			// m_ColumnConstraints as well as the query.
			string colName = m_cixdim.GetAttribute(col.IX_Name, true);
			int ret = m_query.AddColumn(colName, col, alias);

			m_ColumnConstraints.Add(colName);

			return ret;
		}

		/// <summary>
		/// Returns -1 for a null attribute. An attribute without a lookup becomes a plain column
		/// aliased by its IX_Name.
		/// </summary>
		public int AddColumn(Attribute col, string joinedColumn)
		{
			if (col == null)
				return -1;

			Attribute lookup = col.LookupAttr;
			if (lookup == null)
				return NewColumn(col, col.IX_Name);

			if (joinedColumn == null || joinedColumn.Equals(""))
			{
				// If the lookup attribute has a base attribute name, its value is local, so it is
				// added as a plain column aliased col_lookup. Otherwise joinedColumn defaults to
				// the lookup attribute.
				if (lookup.BaseAttributeName.Length > 0)
					return NewColumn(col, col.IX_Name + "_" + lookup.IX_Name);

				joinedColumn = lookup.IX_Name;
			}
			// With joins off, only the key column goes into this query. A child reader for the
			// lookup dimension selects id and code sorted by the sort attribute, plus joinedColumn
			// when it is not code, and copies the global constraint.
			if (!m_fJoin)
			{
				string keyName = m_cixdim.GetAttribute(col.IX_Name, true);
				int ret = m_query.AddColumn(keyName, col);

				if (ret >= 0)
					m_ColumnConstraints.Add(keyName);

				SubsetReader lookupReader = new SubsetReader(lookup.DimensionRef);
				lookupReader.Name = col.IX_Name;
				lookupReader.Joined = true;
				lookupReader.QueryType = ColumnSet.csIdCode;
				lookupReader.OrderBy(SortAttrName);

				if (!joinedColumn.Equals(CodeAttrName))
					lookupReader.AddColumn(joinedColumn);

				if (m_globalConstraint.Length > 0)
					lookupReader.AddConstraint(m_globalConstraint);

				m_lookups.Add(lookupReader);

				return ret;
			}

			return JoinColumn(lookup.DimensionRef, col.IX_Name, joinedColumn);
		}

		public int AddColumn(string name)
		{
			return AddColumn(name, "");
		}

		public int AddColumn(Attribute col)
		{
			return AddColumn(col, "");
		}

		public int AddFixedColumn(int dimId, string attrName, string name, 
			string val, EIXAttrType attrtype, ColType ct, EIXAggregation aggrType, int padLength)
		{
			return m_query.AddColumn(dimId, attrName, val, name, attrtype, ct, true, aggrType, padLength);
		}

		public bool Joined
		{
			set { m_fJoin = value; }
			get { return m_fJoin; }
		}

		public bool OrderBy(string nameList)
		{
			return OrderBy(nameList, false);
		}

		/// <summary>
		/// Takes a comma list where a trailing '-' forces descending order. "NAME-, CODE" sorts
		/// NAME descending, then CODE by the flag. "a.b" adds column a joined with b.
		/// </summary>
		public bool OrderBy(string nameList, bool fDescendingOrder)
		{
			bool ret = true;
			string[] names = nameList.Split(',');

			foreach (string name in names)
			{
				string sortName = name.Trim();
				bool descending = fDescendingOrder;

				if (sortName.EndsWith("-"))
				{
					descending = true;
					sortName = sortName.TrimEnd('-');
				}
				string[] parts = sortName.Split('.');
				// Adding 1 turns index 0 into 1 and a failed -1 into 0, so the sign can carry the
				// direction and 0 means failure.
				int colnr = (parts.Length == 2 ? AddColumn(parts[0], parts[1]) : AddColumn(sortName, "")) + 1;

				// A failed name makes the result false, but the remaining names are still
				// processed.
				ret &= (colnr != 0 && m_query.AddSort(descending ? colnr * -1 : colnr));
			}

			return ret;
		}

		public bool OrderBy(string name, string joinedColumn)
		{
			return OrderBy(name, joinedColumn, false);
		}

		public bool OrderBy(int attrId)
		{
			// The attribute is loaded from the metadata store by id before sorting by its name.
			Attribute attr = new Attribute(m_cixdb.MetaObjectStore, attrId);

			return OrderBy(attr.IX_Name, false);
		}

		public bool OrderBy(string name, string joinedColumn, bool fDescendingOrder)
		{
			if (joinedColumn == null || joinedColumn.Equals(""))
				return OrderBy(name, fDescendingOrder);

			return OrderBy(name + "." + joinedColumn, fDescendingOrder);
		}

		public int Aggregate(string colName, DALAggrType AggregateType)
		{
			return Aggregate(colName, CodeAttrName, AggregateType);
		}

		public int Aggregate(string colName, string joinedColumn, DALAggrType AggregateType)
		{
			// "*" aggregates id, code, name and every other non-code, non-id attribute, and
			// returns 0 whatever those calls return.
			if (colName.Equals("*"))
			{
				Aggregate(IdAttrName, AggregateType);
				Aggregate(CodeAttrName, AggregateType);
				Aggregate(NameAttrName, AggregateType);

				foreach (Attribute attr in m_cixdim.AttributeList)
					if (attr.Type != EIXAttrType.Code && attr.Type != EIXAttrType.Id)
						Aggregate(attr.IX_Name, AggregateType);

				return 0;
			}

			int col = AddColumn(colName, joinedColumn);

			if (col >= 0)
				return AggregateType == DALAggrType.datLast ? m_query.Aggregate(m_cixdim.FindAttribute(colName).FullName, true) : m_query.Aggregate(col, AggregateType != DALAggrType.datFirst);

			return -1;
		}

		private int JoinColumn(Dimension dim, string colName, string joinedColumn)
		{
			Attribute localAttr = m_cixdim.FindAttribute(colName);
			Attribute joinedAttr = dim.FindAttribute(joinedColumn);

			// Joining on the lookup's id needs no join: the local foreign key value is added as
			// colName_<id name>.
			if (joinedColumn.Equals(IdAttrName) || (joinedAttr != null && joinedAttr.Type == EIXAttrType.Id))
				return m_query.AddColumn(dim.IX_ID, colName, localAttr.FullName, colName 
					+ "_" + IdAttrName, localAttr.Type, localAttr.ColumnType);

			// Otherwise the lookup table is joined under the alias colName, and an empty
			// joinedColumn becomes the code attribute. Returns -1 when the attribute has no lookup
			// dimension.
			if (JoinTable(localAttr, colName) != null)
			{
				if (joinedColumn.Equals(""))
					joinedColumn = CodeAttrName;

				return AddColumn(colName, dim, dim.FindAttribute(joinedColumn));
			}

			return -1;
		}

		private int AddColumn(string colName, Dimension dim, Attribute col)
		{
			if (col == null)
				return -1;

			// Reads alias.column when the column lives in the lookup table or the same dimension.
			// Otherwise it reads the base table's own colName column.
			string addString = col.BaseAttributeName.Length == 0 || dim.IX_ID == m_cixdim.IX_ID ? 
				colName + "." + dim.GetAttribute(col.IX_Name, false) : m_cixdim.BaseTableName + "." + colName;

			Column column = col.ColumnRef;
			string alias = "";

			// A self-join onto the same base table aliases by the column's IX_Name. Otherwise the
			// alias is colName_attr, so "CUST" with "NAME" gives "CUST_NAME".
			if (dim.BaseTableName.Equals(m_cixdim.BaseTableName))
			{
				alias = colName = column.IX_Name;
			}
			else
			{
				alias = colName + "_" + col.IX_Name;
			}

			int ret = m_query.AddColumn(dim.IX_ID, colName, addString, alias, dim.FindAttribute(col.IX_Name).Type, column.CType, false,
				col.Aggregate, column.PadLength);
			m_ColumnConstraints.Add(addString);

			return ret;
		}

		public string TableSelect
		{
			get
			{
				// A positive max on non-Oracle gives TOP max+1, so 100 gives "SELECT TOP 101".
				// Oracle limits rows through ROWNUM in the WHERE text instead.
				return m_cMaxRow <= 0 || m_query.IsOracle() ? "SELECT" : "SELECT TOP " + (m_cMaxRow + 1);
			}
		}
		
		public override string TableWhere
		{
			get
			{
				return GetWherePart(null, null);
			}
		}
 
		public string GetWherePart(StringCollection measures, ArrayList unusedDims)
		{
			// The row limit is passed only on Oracle, matching TableSelect's use of TOP elsewhere.
			return m_query.TableWhere(m_fIgnoreNullMeasures, m_query.IsOracle() ? m_cMaxRow : 0, measures, unusedDims);
		}

		public string GetSchema()
		{
			return m_query.GetSchema();
		}

		public bool HasColumn(string colName)
		{
			return m_query.HasColumn(colName);
		}

		private void AddDefaultOrder()
		{
			try 
			{
				// Sorts by the first DefaultOrder entry only when nothing is sorted yet and
				// NoDefaultOrder is false. Any error, such as an empty DefaultOrder, is ignored.
				if (!m_query.IsSorted() && !m_fNoDefaultOrder)
					OrderBy(m_cixdim.DefaultOrder[0]);
			}
			catch(Exception) {}
		}

		public bool AllowNull
		{
			get { return m_query.AllowNull; }
			set { m_query.AllowNull = value; }
		}

		public bool HasEmptyRow
		{
			get { return m_fAddEmptyRow; }
		}

		public bool IgnoreNullMeasures
		{
			set { m_fIgnoreNullMeasures = value; }
		}

		public void DeleteTempObjects()
		{
			DBCustom dbCustom = new DBCustom(m_cixdb.Provider, m_cixdb.MetaPartner);

			// Acts only when a temp table name is set and the provider is Oracle or Sybase. The
			// same fixed meta partner value as in ExecuteXML uses the stored procedure.
			if (m_strTempSuffix.Length > 0 && (dbCustom.IsOracle() || dbCustom.IsSybase()) )
				try 
				{
					if (m_cixdb.MetaPartner == "BELRETO")
						ExecuteNonQuery(DalConstants.IXTablesPrefix + "IAL_OBJECT_UTIL_API.Delete_Temp_Table", new object[] {m_strTempSuffix}, CommandType.StoredProcedure);
					else if (dbCustom.IsSybase())
						ExecuteNonQuery("DROP TABLE " + DalConstants.PartnerTablesPrefix + m_strTempSuffix);
					else
						ExecuteNonQuery("DROP TABLE " + DalConstants.PartnerTablesPrefix + m_strTempSuffix + " CASCADE CONSTRAINTS");
				}
				catch(Exception ex)
				{
					// A failed drop is printed to the console, not thrown.
					Console.WriteLine(ex.Message);
				};

			// Cleared in all cases, so a second call does nothing.
			m_strTempSuffix = "";
		}
	}
}
