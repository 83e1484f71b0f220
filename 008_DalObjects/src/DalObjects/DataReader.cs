/*
 * Builds SELECT statements against one dimension's base table and runs them through the inherited
 * Execute, returning raw readers, arrays of ids or column values, row counts, or XML. Init must
 * run first, directly or through the dimension constructor, because every query reads the
 * dimension held in m_cixdim and the database set up by base.Init. XML comes either from the
 * server, by appending FOR XML RAW on the MSSQL2000 provider, or from wrapping a plain reader in
 * XmlWrap; ExecuteReader and GetByIdNode then join the returned strings into an XmlDocument. A
 * second part reads the column lists of views into two static tables keyed by view name, which
 * every instance shares. ColumnsInModule fills those tables on first use and merges a module's
 * dimension and measure columns.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Specialized;

namespace DalObjects
{
	/// <summary>
	/// Read data from model.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("C286C4BD-963E-4038-9186-C198A50B05B5")]
	public class DataReader : Executor
	{
		#region Data

		/// <summary>
		/// These static tables map a view name to a StringCollection of its measure or dimension
		/// column names. ReadViewSchemes fills them once, and all instances read them afterwards.
		/// </summary>
		protected static Hashtable htMeasures = new Hashtable();
		protected static Hashtable htDimensions = new Hashtable();
		protected Dimension	m_cixdim;
		/// <summary>
		/// Zero or less means no row limit. SelectMax asks for one row more than this value.
		/// </summary>
		protected int m_cMaxRow;		// How many rows to read from database.

		#endregion

		#region Constructors
		public DataReader() : base()
		{
		}

		public DataReader(Dimension dimension) : this()
		{
			Init(dimension);
		}

		/// <summary>
		/// Returns false instead of throwing when setup fails, for example when dimension is null.
		/// In that case m_cixdim has already been assigned.
		/// </summary>
		public virtual bool Init(Dimension dimension)
		{
			try
			{
				m_cixdim = dimension;
				base.Init(dimension.TableRef.DatabaseRef);
			}
			catch
			{
				return false;
			}

			return true;
		}
		#endregion

		#region General Properties
		public virtual string	TableWhere 
		{	// The physical object we are reading.
			get { return m_cixdim.BaseTableName; }	
		}

		string	SelectMax
		{
			get
			{
				// With MaxRowCount 100 on a non-Oracle database this yields "SELECT TOP 101 ", one
				// row past the limit. On Oracle, or with no limit, no row clause is added.
				if (m_cMaxRow>0 && ! m_custom.IsOracle())
					return "SELECT TOP " + (m_cMaxRow+1).ToString() + " ";
				else
					return "SELECT ";
			}
		}

		/// <summary>
		/// GetColumns returns " *" in this class, so a subclass changes the selected columns by
		/// overriding it.
		/// </summary>
		string	SelectAll { get {return SelectMax + GetColumns(false, true) + " FROM "+ TableWhere; } }

		string	SelectIds						
		{ 
			get {return SelectMax + m_cixdim.IdAttribute.ColumnName + " FROM " + TableWhere;}
		}
		string	SelectColumn(string colName)						
		{ 
			return SelectMax + m_cixdim.FindAttribute(colName).ColumnName + " FROM " + TableWhere;
		}

		string	SelectCount						
		{
			get {return SelectMax +	"count(*) FROM " + TableWhere;}
		}

		/// <summary>
		/// Reads from PrefixedTableName rather than TableWhere. IdValue turns the key into a SQL
		/// literal.
		/// </summary>
		string	SelectByID(object id)			
		{
			return SelectMax + GetColumns(false, true)+ " FROM " + m_cixdim.PrefixedTableName + 
				" WHERE " + m_cixdim.IdAttribute.ColumnName + "="  + IdValue(id);
		}

		
		/// <summary>Get default select columns.</summary>
		protected virtual string GetColumns(bool subSelect, bool trim) { return " *"; }


		#endregion

		#region Data Ops


		public virtual IDataReader	Execute()
		{
			return Execute(SelectAll);
		}

		/// <summary>
		/// Collects the first column of every row as boxed values. An empty table gives an empty
		/// array.
		/// </summary>
		public virtual object[] GetIdList()
		{
			IDataReader rd	= Execute(SelectIds);
			ArrayList al	= new ArrayList();
			while (rd.Read())
			{
				object cOb = rd.GetValue(0);
				al.Add(cOb);
			}
			rd.Close();
			return (object[])al.ToArray(Type.GetType("System.Object"));
		}

		/// <summary>
		/// Each value is read with GetString, so the column must hold text.
		/// </summary>
		public virtual string[] GetColList(string colName)
		{
			IDataReader rd	= Execute(SelectColumn(colName));
			ArrayList al	= new ArrayList();
			while (rd.Read())
			{
				al.Add(rd.GetString(0));
			}
			rd.Close();
			return (string[])(al.ToArray(typeof(string)));
		}
			
		/// <summary>Find common row.</summary>
		/// <param name="id">The row key.</param>
		/// <returns>Returns an IDataReader for the given row.</returns>
		public IDataReader GetById(object id)
		{
			return Execute(SelectByID(id));
		}

		public IDataReader ExecuteXML(string SQLstmt)
		{
			// The provider string is copied from the current database before the provider check,
			// so the check follows that database.
			m_custom.ProviderString = m_cixdb.Provider;
			if (m_custom.Provider == garlaVik.EVRALIX.FenreTec.DBProvider.dbpMSSQL2000)
				return Execute(SQLstmt + " FOR XML RAW");
			else
				return new XmlWrap(Execute(SQLstmt));
		}

		public IDataReader ExecuteXML(string SQLstmt, object[] Params)
		{
			// Same branching as the overload above, with Params passed through to Execute.
			m_custom.ProviderString = m_cixdb.Provider;
			if (m_custom.Provider == garlaVik.EVRALIX.FenreTec.DBProvider.dbpMSSQL2000)
				return Execute(SQLstmt + " FOR XML RAW", Params);
			else
				return new XmlWrap(Execute(SQLstmt, Params));
		}

		public virtual IDataReader ExecuteXML()
		{
			return ExecuteXML(SelectAll);
		}

		/// <summary>Execute static SQL as XML.</summary>
		/// <param name="SQLstmt">The SQL statement to execute.</param>
		/// <returns>Returns an XML reader.</returns>
		public XmlReader ExecuteReader(string SQLstmt)
		{
			// Each XML fragment read is appended inside one <reader> element so that several rows
			// still parse as a single document. ReadStartElement then moves past that element,
			// leaving the reader on the first row. The rows come from running SQLstmt through
			// ExecuteXML.
			StringBuilder sb = new StringBuilder("<reader>");
			IDataReader rd	= ExecuteXML(SQLstmt);
			while (rd.Read())
			{
				sb.Append(rd.GetString(0));
			}
			rd.Close();
			XmlDocument dc = new XmlDocument();
			sb.Append("</reader>");
			// Without the wrapping reader element, several row fragments would have more than one
			// root and LoadXml would reject them.
			dc.LoadXml(sb.ToString());
			XmlNodeReader xr = new XmlNodeReader(dc.DocumentElement);
			xr.ReadStartElement();
			return xr;
		}

		public XmlReader ExecuteReader()
		{
			return ExecuteReader(SelectAll);
		}

		public  IDataReader GetByIdXML(object id)
		{
			return ExecuteXML(SelectByID(id));
		}			

		/// <summary>
		/// No wrapping element is added here, so the joined fragments must form a single root. On
		/// the FOR XML RAW path one matching row gives one row element, and that element is
		/// returned. No matching row leaves an empty string, which LoadXml rejects with an
		/// exception.
		/// </summary>
		public XmlNode GetByIdNode(object id)
		{			
			IDataReader rd = GetByIdXML(id);
			XmlDocument doc = new XmlDocument();
			StringBuilder sb = new StringBuilder();
			while (rd.Read())
			{
				sb.Append(rd.GetString(0));
			}
			rd.Close();
			doc.LoadXml(sb.ToString());
			return doc.DocumentElement;
		}			
		
		/// <summary>Get row counts.</summary>
		public virtual int RecordCount 
		{	
			get 
			{
				IDataReader rd=Execute(SelectCount);
				// -1 is returned when the count query yields no row. The TOP clause from SelectMax
				// does not change a single-row count.
				int count = -1;
				if (rd.Read())
				{
					count = rd.GetInt32(0);
				}
				rd.Close();
				return count;
			}		
		}

		protected string IdValue(object id)	
		{
			// A string id is quoted with embedded quotes doubled, so it's becomes 'it''s'. Other
			// types use ToString, so 42 stays 42. A null id throws at GetType.
			return id.GetType()==typeof(string) ? "'"+((string)id).Replace("'", "''")+"'": id.ToString();
		}

		#endregion
		#region Physical

		/// <summary>Properties.</summary>
		public int	MaxRowCount	{ get {return m_cMaxRow;} 	set {m_cMaxRow = value;}}

		#endregion

		#region Schema Properties

		/// <summary>
		/// Each of these properties returns the attribute's IX_Name, or an empty string when the
		/// dimension has no such attribute.
		/// </summary>
		public string DefaultAttrName 
		{ 
			get 
			{
				Attribute cATT = m_cixdim.Default;
				return cATT!=null ? cATT.IX_Name : "";
			}
		}

		public string IdAttrName 
		{
			get 
			{
				Attribute cATT = m_cixdim.IdAttribute;
				return cATT!=null ? cATT.IX_Name : "";
			}
		}

		public string CodeAttrName 
		{
			get 
			{
				Attribute cATT = m_cixdim.CodeAttribute;
				return cATT!=null ? cATT.IX_Name : "";
			}
		}

		public string NameAttrName 
		{
			get 
			{
				Attribute cATT = m_cixdim.NameAttribute;
				return cATT!=null ? cATT.IX_Name : "";
			}
		}
		public string SortAttrName 
		{
			get 
			{
				Attribute cATT = m_cixdim.DefaultSortAttr;
				return cATT!=null ? cATT.IX_Name : "";
			}
		}

		protected void ReadViewSchemes(DBCustom dbc)
		{
			// The tables are loaded only while htMeasures is empty. Each module's view columns
			// come from one ColumnsInViews query and are split into measures and dimensions. A
			// view name seen twice makes Hashtable.Add throw.
			if (htMeasures.Count==0)
			{
				Module[] modList = new Application(m_cixdim.MetaObjectStore,m_cixdim.IX_Parent.ID).ModuleList;
				foreach(Module cMod in modList)
				{
					StringCollection c = cMod.MeasureColNames;
					StringCollection d = cMod.DimensionColNames;
					Hashtable  h = ColumnsInViews(cMod.ViewNames,dbc);
					foreach(string vw in h.Keys)
					{
						StringCollection cols = (StringCollection)h[vw];
						htMeasures.Add(vw,FilterMeasures(c,cols));
						htDimensions.Add(vw,FilterDimensions(d,cols));
					}
				}
				// If no module produced a view, this falls back to the dimension's own lists,
				// taking view names from IX_Description split on commas. Empty pieces, as in
				// "a,,b", are skipped, and the collections are stored unfiltered.
				if (htMeasures.Count==0)
				{
					StringCollection c = m_cixdim.MeasureColNames;
					StringCollection d = m_cixdim.DimensionColNames;
					string[] vwList = m_cixdim.IX_Description.Split(',');
					foreach(string vw in vwList)
					{
						if (vw.Length>0)
						{
							htMeasures.Add(vw,c);
							htDimensions.Add(vw,d);
						}
					}
				}
			}
		}
		StringCollection ColumnsInView(string strViewName,DBCustom dbc)
		{
			StringCollection c = new StringCollection();
			IDataReader rd = Execute(dbc.GetColumnsInView(strViewName));
			while (rd.Read())
			{
				c.Add(rd.GetString(0));
			}
			rd.Close();
			return c;
		}

		/// <summary>Get all columns for multiple viewnames.</summary>
		Hashtable ColumnsInViews(string[] strViewNames,DBCustom dbc)
		{
			Hashtable c = new Hashtable();
			// One query covers all the views. Column 0 holds the column name and column 1 the view
			// name, and rows are grouped per view. A view that returns no rows gets no key.
			IDataReader rd = Execute(dbc.GetColumnsInView(strViewNames));
			while (rd.Read())
			{
				string col = rd.GetString(0);
				string vw  = rd.GetString(1);
				if (!c.ContainsKey(vw))
					c.Add(vw,new StringCollection());
				((StringCollection)c[vw]).Add(col);
			}
			rd.Close();
			return c;
		}


		StringCollection FilterMeasures(ICollection measures, StringCollection colsInView)
		{
			StringCollection sc = new StringCollection();
			// Contains on a StringCollection is case-sensitive, so a measure such as "Sales" is
			// kept, as "sales", only if the view lists it as "sales".
			foreach(string m in measures)
			{
				if (colsInView.Contains(m.ToLower()))
					sc.Add(m.ToLower());
			}
			return sc;
		}
		StringCollection FilterDimensions(StringCollection dimensions, StringCollection colsInView)
		{
			StringCollection sc = new StringCollection();
			// Uses the same lowercase matching rule as FilterMeasures.
			foreach(string m in dimensions)
			{
				if (colsInView.Contains(m.ToLower()))
					sc.Add(m.ToLower());
			}
			return sc;
		}
		public string[] ColumnsInView(string vwName)
		{
			// A fresh DBCustom is built from the database provider and MetaPartner. The static
			// tables are neither read nor changed here.
			DBCustom dbc = new DBCustom(m_cixdb.Provider, m_cixdb.MetaPartner);
			StringCollection cols = ColumnsInView(vwName,dbc);
			string[] names = new string[cols.Count];
			cols.CopyTo(names,0);
			return names;
		}

		/// <summary>Get all fields in a module: dimensions and measures union.</summary>
		public string[] ColumnsInModule(string modName)
		{
			DBCustom  dbc = new DBCustom(m_cixdb.Provider,m_cixdb.MetaPartner);
			ReadViewSchemes(dbc);
			Module[] modList = new Application(m_cixdim.MetaObjectStore,m_cixdim.IX_Parent.ID).ModuleList;
			// The result keeps first-seen order: for each view, dimension columns come first, then
			// measure columns. Duplicates are dropped through ArrayList.Contains. An unknown
			// module name gives an empty array.
			ArrayList al  = new ArrayList();
			StringCollection sc;
			foreach(Module cMod in modList)
			{
				if (modName==cMod.IX_Name)
				{
					foreach(string vwName in cMod.ViewNames)
					{
						// A view name that never went into the tables gives a null collection
						// here, and that view is skipped.
						sc = (StringCollection)htDimensions[vwName];
						if (sc != null)
						foreach(string name in sc)
						{
							if (!al.Contains(name)) al.Add(name);
						}
						sc = (StringCollection)htMeasures[vwName];
						if (sc != null)
						foreach(string name in sc)
						{
							if (!al.Contains(name)) al.Add(name);
						}
					}
				}
			}
			return (string[])al.ToArray(typeof(string));
		}
		#endregion
	}
}
