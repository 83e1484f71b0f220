/*
 * Builds a database query step by step through COM-visible calls and returns the result as XML or
 * as a row/column wrapper. IXDal is first initialized from a meta-info XML file or a meta-object
 * store, which builds the dimension catalog. DefineDimension must then run to create the
 * SubsetReader. After that, the attribute, constant, operator and tree calls return 1-based
 * handles into m_selattr, which AddColumn, AddConstraint, AddOrderBy and AddTree consume.
 * ProcessXml runs the reader, rewrites tree level data when trees were added, and stamps timing
 * attributes on the table element. IXLSet parses that XML into column names and row elements for
 * indexed, array or ICollection access.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using IXTypesNET;
using garlaVik.EVRALIX.FenreTec;
using System.Xml;
using System.Runtime.InteropServices;
using System.Security.Cryptography;


namespace DalObjects
{
	/// <summary>
	/// Dual COM interface, so the query builder can be driven from COM clients as well as .NET.
	/// </summary>
	[GuidAttribute("1D413CBC-E3F1-4213-AA8C-823C52702D51")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	// we add dual interface to IXDal so we'll be able later to connect to it from pure C++
	public class IXDal : IDAL, _IDAL
	{
		const string cIDAL = "*IDAL* - ";
		/// <summary>
		/// Substitution key for Crypt: EasyDecrypt uses it as is and EasyEncrypt uses it reversed,
		/// so the two undo each other.
		/// </summary>
		const string sEasyKey = "Mpq80wTISdVh3_97rlBxcPeJaNLs+5joi4gkfy;6OZKXD1znQGHFWC-tuAUYEv2mRb";

		/// <summary>
		/// Passed to the reader before each run and written into the result's MaxRowCount
		/// attribute.
		/// </summary>
		int m_cMaxRow = 0;	
		bool m_fIgnoreNullMeasures;
		IIXMetaObjectStore m_mos;
		bool m_forceCustomConnect;
		DimCatalog	m_dims;
	
		Dimension	m_baseDim;

		SubsetReader	m_read;
	
		/// <summary>
		/// Handle table: a handle is an index into this list, and slot 0 stays null so that 0 can
		/// mean "failed" in every Define/Op/Add call.
		/// </summary>
		ArrayList	m_selattr = new ArrayList();
		string m_globalConstraint = "";
		/// <summary>
		/// Dimension id to tree XmlDocument from ReadTree; when non-empty, ProcessXml takes the
		/// level-processing path.
		/// </summary>
		ListDictionary m_trees = new ListDictionary();
		/// <summary>
		/// Error messages from the most recent GetIXLSet or ToArray call, replaced on each call.
		/// </summary>
		ArrayList	m_sErrors = new ArrayList();

		/// <summary>
		/// Pushed to readers only when non-empty.
		/// </summary>
		string m_connectString = "";

		public IXDal()
		{
		}
	
		public void Init(IIXMetaObjectStore mos)
		{
			m_mos = mos;
		}
	
		public bool Initialize(string MetaInfoPath, string ApplicationName, string version)
		{
			return Initialize(MetaInfoPath, ApplicationName, version, false);
		}

		/// <summary>
		/// Loads the meta-info XML, picks one Database element, opens the meta connection from its
		/// attributes, builds the catalog from the store and closes the connection. Close runs only
		/// after the catalog is built.
		/// </summary>
		public bool Initialize(string MetaInfoPath, string ApplicationName, string version, bool fPrintInfo)
		{
			XmlDocument metaDoc = new System.Xml.XmlDocument();
			metaDoc.Load(XLR.EncryptFile.GetMetaInfoStream(MetaInfoPath));
			if (metaDoc.DocumentElement == null)
				return false;

			XmlNodeList list = metaDoc.DocumentElement.GetElementsByTagName("Database");
			if (list == null)
				return false;

			// The registry index must point at an existing Database element, since the chosen
			// element is used without a null check.
			int index = new RegistryValue("MetaInfoIndex", true, true).ReadInt();
			XmlElement el = (XmlElement) list[index];
			
			string rServer = el.GetAttribute("server"); 
			string rDb = el.GetAttribute("name");
			string rUser = el.GetAttribute("user");
			string rType = el.GetAttribute("type");
			string rPassword = el.GetAttribute("password");
			// A missing encrypt attribute reads as "", so the password is decrypted unless the
			// attribute is exactly "no".
			if (el.GetAttribute("encrypt") != "no")
				rPassword = EasyDecrypt(rPassword);

			garlaVik.EVRALIX.FenreTec.CIXMetaConnection rConnection = new CIXMetaConnection();
			DBCustom dbc = new DBCustom(el.GetAttribute("provider"), el.GetAttribute("partner"));
			string sIxLocation = el.GetAttribute("garlaVik");
			// With no "garlaVik" location the database is opened directly, without a table owner
			// for Oracle; otherwise the store is opened from that XML location.
			if (sIxLocation == "")
				rConnection.Open(dbc.Provider, 
					rType,	
					version,
					rUser.Length == 0,
					rServer,
					rDb, rUser, rPassword, dbc.IsOracle() ? "" : DalConstants.IXTablesOwner);
			else
				rConnection.OpenXML(sIxLocation, el.GetAttribute("partner"));


			bool fInit = Initialize(rConnection.MetaObjectStore, ApplicationName, fPrintInfo);
			rConnection.Close();

			return fInit;
		}

		public bool Initialize(IIXMetaObjectStore mos, string ApplicationName, bool fPrintInfo)
		{
			m_mos = mos;
			m_dims = new DimCatalog(mos, ApplicationName, fPrintInfo);
			// Succeeds only when the catalog holds at least one dimension.
			return ((m_mos != null) && (m_dims != null) && (m_dims.Count > 0));
		}

		#region Password encryption/decryption
		internal static string EasyEncrypt(string str)
		{
			char[] ach = sEasyKey.ToCharArray();
			Array.Reverse(ach);
			return Crypt(new string(ach), str);
		}
	
		internal static string EasyDecrypt(string encryptedString)
		{
			return Crypt(sEasyKey, encryptedString);
		}
 
		/// <summary>
		/// Position-dependent substitution over the key alphabet: the character at position p found
		/// at key index i becomes key[i - p - 1], wrapping by the key length L. Characters not in
		/// the key pass through unchanged.
		/// </summary>
		static string Crypt(string sCode, string s)
		{
			string r = "";
			for(int prop = 0; prop < s.Length; prop++)
			{
				char ch = s[prop];
				int i = sCode.IndexOf(ch);
				if(i < 0)
				{
					r += ch;
				}
				else
				{
					// Example: at p = 0 with i = 5 the index becomes 5 and key[4] is written. At p
					// = 3 with i = 1 it becomes -2, then L - 2 after wrapping.
					int iEeyIdx = i - prop;
					while(iEeyIdx <= 0)
						iEeyIdx += sCode.Length;
					r += sCode[iEeyIdx - 1];
				}
			}
			return r;
		}
		#endregion
	
		/// <summary>
		/// Read by DefineDimension and OpTree, so it must be set before them to take effect.
		/// </summary>
		public string GlobalConstraint
		{
			set 
			{
				m_globalConstraint = value;
			}
		}
	
		// Core Engine MUST define dimension first
		public int DefineDimension(string dimId, int Aggregate)
		{
			// Each call resets the handle table and trees. If the dimension is not found, 0 is
			// returned and m_read keeps the reader from the previous call.
			m_baseDim = m_dims.Find(dimId);
			if (m_selattr.Count > 0)
				m_selattr.Clear();
			m_trees.Clear();
			m_selattr.Add(null); // unused place for index 0
			if (m_baseDim != null)
			{
				m_read = new SubsetReader(m_baseDim);
				if (!m_connectString.Equals(""))
				{
					m_read.ConnectString = m_connectString;
					m_read.ForceCustomConnect = m_forceCustomConnect;
				}
				// A non-zero Aggregate turns on aggregation and drops the default order, which
				// makes AddColumn aggregate instead of plain-add.
				m_read.NoDefaultOrder = (Aggregate == 0) ? false : true;
				m_read.Aggregated = (Aggregate == 0) ? false : true;
				m_read.GlobalConstraint = m_globalConstraint;
				return m_baseDim.IX_ID;
			}
			else
				return 0;
		}
	
		/// <summary>
		/// Returns the new handle, or 0 when the reader cannot resolve the attribute.
		/// </summary>
		public int DefineAttribute(string AttributeName)
		{
			SelAttribute att = m_read.DefineAttribute(AttributeName);
			if (att == null)
				return 0;
			else
				return m_selattr.Add(att);
		}
	
		public int DefineForeignAttribute(string dimId, string AttributeName)
		{
			SelAttribute att = m_read.DefineForeignAttribute(dimId, AttributeName);
			if (att == null)
				return 0;
			else
				return m_selattr.Add(att);
		}

		public int DefineConstant(string ConstantValue)
		{
			// The constant is passed through SpecialReplaceReverse before the reader sees it.
			SelAttribute att = m_read.DefineConstant(DalConstants.SpecialReplaceReverse(ConstantValue));
			if (att == null)
				return 0;
			else
				return m_selattr.Add(att);
		}

		/// <summary>
		/// Op1 to Op4 return 0 if any operand handle is 0, so a failed definition propagates. For
		/// example, Op2(op, 3, 0) yields 0 without calling the reader.
		/// </summary>
		public int Op1(DALOP Op, int Id1)
		{
			return Id1 == 0 ? 0 : m_selattr.Add(m_read.CalculateAttribute(Op, (SelAttribute) m_selattr[Id1]));
		}
	
		public int Op2(DALOP Op, int Id1, int Id2)
		{
			return (Id1 == 0 || Id2 == 0) ?	0 : m_selattr.Add(m_read.CalculateAttribute(Op, (SelAttribute) m_selattr[Id1], (SelAttribute) m_selattr[Id2]));
		}
	
		public int Op3(DALOP Op, int Id1, int Id2, int Id3)
		{
			return (Id1 == 0 || Id2 == 0 || Id3 == 0) ?	0 : m_selattr.Add(m_read.CalculateAttribute(Op, (SelAttribute) m_selattr[Id1], (SelAttribute) m_selattr[Id2], (SelAttribute) m_selattr[Id3]));
		}
	
		public int Op4(DALOP Op, int Id1, int Id2, int Id3, int Id4)
		{
			return (Id1 == 0 || Id2 == 0 || Id3 == 0 || Id4 == 0) ?	0 : m_selattr.Add(m_read.CalculateAttribute(Op, (SelAttribute) m_selattr[Id1], (SelAttribute) m_selattr[Id2], (SelAttribute) m_selattr[Id3], (SelAttribute) m_selattr[Id4]));
		}

		int GetLevel(XmlNode node)
		{
			// Document node is 0; the document element has no element ancestors, so it is level 1,
			// its children level 2, and so on.
			return (node.ParentNode == null) ? 0 : (node.SelectNodes("ancestor::*").Count + 1);
		}

		/// <summary>
		/// Turns a tree selection around RefNode into one "code IN (...)" expression handle. Levels
		/// are relative to RefNode: negative values walk up, positive walk down. Returns 0 when
		/// there is no tree, the reader fails, the node is missing or no code is collected.
		/// </summary>
		public int OpTree(string TreeCode, string RefNode, int fromLevel, int toLevel)
		{
			if (m_baseDim.TreeRef == null)
				return 0;

			TreeReader reader = new TreeReader();
			if (!reader.Init(m_baseDim.TreeRef.NodesRef))
				return 0;

			bool fReverse = false;
			// A reversed range is swapped so the loops run low to high, and the collected codes
			// are reversed at the end.
			if (fromLevel > toLevel)
			{
				int inter = fromLevel;
				fromLevel = toLevel;
				toLevel = inter;
				fReverse = true;
			}
			reader.ResultType = trType.trtNested;
			reader.GlobalConstraint = m_globalConstraint;
			XmlDocument doc = reader.GetTreeXml(TreeCode, RefNode);
			XmlNode node = doc.SelectSingleNode("//node[@Code=\"" + RefNode + "\"]");
			ArrayList nodes = new ArrayList();
			if (node != null)
			{
				// Any exception here is swallowed, and the codes collected before it are still
				// used.
				try
				{
					int NodeLvl = GetLevel(node);
					// With toLevel -999, only the code of the first child of the document element
					// is taken above the node.
					if (toLevel == -999)
						nodes.Insert(0, doc.DocumentElement.FirstChild.Attributes.GetNamedItem("Code").Value as object);
					else
					{
						XmlNode parent = node;
						// Walks up from RefNode with i counting 0, -1, -2…; each ancestor whose
						// relative level lies in [fromLevel, toLevel] is prepended, so upper
						// levels come first.
						for (int i = 0; ((i >= fromLevel) && (parent.ParentNode != null)); parent = parent.ParentNode, i--)
						{
							if (i <= toLevel)
								nodes.Insert(0, parent.Attributes.GetNamedItem("Code").Value as object);
						}
					}
					XmlNodeList list = node.SelectNodes("descendant::*");
					foreach(XmlNode nChild in list)
					{
						// Descendants are added by relative depth. For example, a range of 1 to 2
						// takes children and grandchildren, and a toLevel of 999 also takes every
						// leaf.
						int i = GetLevel(nChild) - NodeLvl;
						if (((i >= fromLevel) && (i <= toLevel)) || (toLevel ==999 && nChild.ChildNodes.Count == 0))
							nodes.Add(nChild.Attributes.GetNamedItem("Code").Value as object);
					}
				}
				catch
				{
				}
			}
			if (nodes.Count > 0)
			{
				if (fReverse)
					nodes.Reverse();
				string list;
				string[] codes = (string[]) nodes.ToArray(typeof(string));
				// String codes get apostrophes doubled and are quoted. For example, A and O'B
				// become 'A','O''B', while numeric codes join bare as 1,2,3.
				if (m_baseDim.CodeAttribute.ColumnType == ColType.ctString)
				{
					for (int k = 0; k < codes.Length; k++)
						codes[k] = (codes[k] == null) ? "" : codes[k].Replace("'", "''");
					list = "'" + String.Join("','", codes) + "'";
				}
				else
					list = String.Join(",", codes);
				SelAttribute baseAttr = m_read.DefineAttribute(m_baseDim.CodeAttribute);
				return m_selattr.Add(new SelAttribute(baseAttr.DimId, "(" + baseAttr.Value + " IN (" + list + "))", SelAttrType.saExpr));
			}
			else
				return 0;
	
		}
	
		/// <summary>
		/// Returns the reader's column index, or -1 if the handle is empty or IsPart is false. Used
		/// is set even when no column is added, which ProcessXml relies on. An index past the table
		/// throws.
		/// </summary>
		public int AddColumn(int AttrId, int AggregateType)
		{
			SelAttribute att = (SelAttribute) m_selattr[AttrId];
			if (att != null)
				att.Used = true;
			int col = -1;
			if (att != null)
			{
				if (att.IsPart())
				{
					if (m_read.NoDefaultOrder)
						col = m_read.Aggregate(att.Name, att.JoinedAttribute, (DALAggrType) AggregateType);
					else
						col = m_read.AddColumn(att.Name, att.JoinedAttribute);
				}
			}
			return col;
		}

		public int AddConstraint(int Id)
		{
			SelAttribute att = (SelAttribute) m_selattr[Id];
			if (att != null)
				att.Used = true;
			// The constraint text is wrapped in parentheses and stored as a new handle, so it can
			// feed further Op calls.
			return (att == null) ? 0 : m_selattr.Add(new SelAttribute(att.DimId, "(" + m_read.AddConstraintString(att) + ")"));
		}
	
		public int AddOrderBy(int Id)
		{
			return AddOrderBy(Id, 0);
		}
	
		public int AddOrderBy(int Id, int DescendingOrder)
		{
			bool desc = (DescendingOrder == 0) ? false : true;
			SelAttribute att = (SelAttribute) m_selattr[Id];
			if (att != null)
				att.Used = true;
			// 1 when the reader accepts the ordering; 0 for an empty handle, a non-part attribute
			// or a refused order.
			return (att == null) ? 0 : ((!att.IsPart()) ? 0 : (m_read.OrderBy(att.Name, att.JoinedAttribute, desc) ? 1 : 0));
		}

		/// <summary>
		/// Reads the dimension's tree as flat XML and joins on its id attribute. If the reader
		/// already has that column, a fixed level column defaulting to "-2" is added and the tree
		/// is marked mandatory; otherwise the id is aggregated with MIN. Any exception gives -1.
		/// </summary>
		public int ReadTree(int DimId, string TreeName, int DescendingOrder)
		{
			try
			{
				Dimension dimExt = new Dimension(m_mos, DimId);
				
				TreeReader reader = new TreeReader(dimExt.TreeRef.NodesRef, false);
				if (!m_connectString.Equals(""))
				{
					reader.ConnectString = m_connectString;
					reader.ForceCustomConnect = m_forceCustomConnect;
				}
				reader.ResultType = trType.trtFlatWithoutLookup;
				XmlDocument doc = reader.GetTreeXml(TreeName, null);
				
				int col = -1;					
				SelAttribute att = m_read.DefineForeignAttribute(dimExt.SystemIdentifier, dimExt.IdAttribute.IX_Name);
				att.Used = true;
				XmlElement root = doc.DocumentElement;
				// Row attributes name joined columns with underscores in place of dots, so the
				// join key is converted the same way.
				string propName = att.Value.Replace(".", "_");
				if (m_read.HasColumn(propName))
				{
					root.SetAttribute("mandatory", "1");	// not to loose 
					col = m_read.AddFixedColumn(att.DimId, att.Name, att.Name + "_Lvl", "-2", garlaVik.EVRALIX.FenreTec.EIXAttrType.Other, ColType.ctInteger, garlaVik.EVRALIX.FenreTec.EIXAggregation.aggrDefault, 0);				
				}
				else
				{
					col = m_read.Aggregate(att.Name, dimExt.IdAttribute.IX_Name, DALAggrType.daMin);
				}
				
				root.SetAttribute("Name", att.Name);
				root.SetAttribute("join", propName);
				
				// The tree document, carrying Name and join, is what ProcessLevelInfo reads. A
				// second call for the same dimension replaces it.
				m_trees[DimId] = doc;
				return col;
			}
			catch
			{
				return -1;
			}
		}

		public int AddTree(int Id, string TreeName, int DescendingOrder)
		{
			SelAttribute att = (SelAttribute) m_selattr[Id];
			if (att != null)
				att.Used = true;
			return ((att == null) || (!att.IsPart())) ? -1: ReadTree(att.DimId, TreeName, DescendingOrder);
		}

		public IIXLSet GetIXLSet()
		{
			// Each call runs the query again via ProcessXml and refills m_sErrors from the message
			// attribute of each error element.
			IXLSet xls = new IXLSet(ProcessXml());
			m_sErrors.Clear();
			XmlNodeList errList = xls.GetErrorList;
			foreach(XmlElement err in errList)
			{
				m_sErrors.Add(err.GetAttribute("message"));
			}
			return xls;
		}

		// method to fill data from VB - note that ArrayList doesn't work
		public object ToArray
		{
			get 
			{
				IXLSet xls = new IXLSet(ProcessXml());
				m_sErrors.Clear();
				XmlNodeList errList = xls.GetErrorList;
				foreach(XmlElement err in errList)
				{
					m_sErrors.Add(err.GetAttribute("message"));
				}
				return xls.ToArray;
			}			
		}

		public int HasErrors
		{
			get
			{
				return (m_sErrors.Count > 0) ? 1 : 0;
			}
		}

		public string[] Errors
		{
			get
			{
				return (string[]) m_sErrors.ToArray(typeof(string));
			}
		}

		public string GetXML()
		{
			return ProcessXml();
		}
	
		public string ProcessXml()
		{
			// When dimension checking is on, every non-base dimension referenced only by handles
			// never marked Used is passed to the reader as hidden. For example, two handles of
			// dimension 7 with one used leave 7 visible.
			ArrayList hiddenDimensions = null;
			if (DalConstants.CheckUsedDimensions)
			{
				Hashtable rec = new Hashtable();
				foreach(SelAttribute att in m_selattr)
				{
					if (att != null)
					{
						if ((att.DimId > 0) && (att.DimId != m_baseDim.IX_ID))
						{
							if (rec.ContainsKey(att.DimId))
							{
								if (att.Used)
									rec[att.DimId] = true;
							}
							else
								rec.Add(att.DimId, att.Used);
						}
					}
				}

				// collect wrongly added dimensions with combo keys substitution
				hiddenDimensions = new ArrayList();
				foreach(DictionaryEntry ent in rec)
				{
					if ((bool) ent.Value == false)
						hiddenDimensions.Add(ent.Key);
				}
			}

			string xml = "";

			m_read.MaxRowCount = m_cMaxRow;
			m_read.IgnoreNullMeasures = m_fIgnoreNullMeasures;
			StopWatch sw = new StopWatch();

			if (!m_connectString.Equals(""))
			{
				m_read.ConnectString = m_connectString;
				m_read.ForceCustomConnect = m_forceCustomConnect;
			}
			if (m_trees.Count > 0)
			{
				XmlDocument rDoc = m_read.XmlDoc("table", m_baseDim.IX_Path, true);
				ProcessLevelInfo(rDoc);
				xml = rDoc.InnerXml;
			}
			else
			{
				xml = m_read.XML("table", m_baseDim.IX_Path, true, hiddenDimensions);
			}
			long lexTime = sw.Milliseconds;
			// Attributes go right after the first "table" text; idx must exceed 0, which holds for
			// "<table". In that case the insert point is 1 + 5 = 6.
			int idx = xml.IndexOf("table");
			if (idx > 0)
			{
				xml = xml.Insert(idx+"table".Length, " MaxRowCount=\"" + m_cMaxRow + "\""
													+" TimeExecution=\"" + m_read.TimeExecution + "\""
													+" TimeRead=\"" + m_read.TimeRead + "\""
													+" TimeProcessing=\"" + m_read.TimeProcessing + "\""
													+" TimeTotal=\"" + lexTime + "\" ");
			}
			return xml;
		}

		/// <summary>
		/// For each tree, rows whose join value equals a node's Code get that node's Lvl and are
		/// moved to the end in node order. Rows still unmatched (level -2, or no level attribute)
		/// get "-1" and go last. The column info entry is then renamed to the level column.
		/// </summary>
		void ProcessLevelInfo(XmlDocument doc)
		{
			foreach(int dimId in m_trees.Keys)
			{
				XmlElement treeInfo = ((XmlDocument) m_trees[dimId]).DocumentElement;
				bool fKeepAttr = treeInfo.HasAttribute("mandatory");
				string attr = treeInfo.GetAttribute("Name");
				string joinedAttr = treeInfo.GetAttribute("join");
				string attrLvl = attr + "_Lvl";
				foreach(XmlElement nd in treeInfo.SelectNodes("node"))
				{
					string id = nd.GetAttribute("Code");
					SetLevel(doc.DocumentElement.SelectNodes("row[@" + joinedAttr + "='" + id + "']"), joinedAttr, attrLvl, fKeepAttr, nd.GetAttribute("Lvl"));
				}
				SetLevel(doc.DocumentElement.SelectNodes("row" + (fKeepAttr ? ("[@" + attrLvl + "=-2]") : "[not(@" + attrLvl + ")]")), joinedAttr, attrLvl, fKeepAttr, "-1");
				// change non-mandatory info
				XmlElement info = (XmlElement) doc.DocumentElement.SelectSingleNode("info/column[@name='" + (fKeepAttr ? attrLvl : joinedAttr) + "']");
				if (info != null)
				{
					info.SetAttribute("name", attrLvl);
					info.RemoveAttribute("path");
					info.RemoveAttribute("nulls");
					info.RemoveAttribute("type");
				}
			}
		}

		void SetLevel(XmlNodeList list, string joinedAttr, string attrLvl, bool fKeepAttr, string lvl)
		{
			// Rows are copied out first so that moving them does not disturb the selected node
			// list.
			ArrayList rows = new ArrayList();
			foreach(XmlNode node in list)
				rows.Add(node);
			foreach(XmlElement row in rows)
			{
				if (!fKeepAttr)
					row.RemoveAttribute(joinedAttr);
				row.SetAttribute(attrLvl, lvl);
				// AppendChild on an existing child moves it, so rows end up ordered by tree node.
				row.ParentNode.AppendChild(row);			// move at end
			}
		}
	
		public string SQL
		{
			get
			{
				return "-- only available in debug mode --";
			}
		}
		
		public int MaxRowCount
		{
			set
			{
				m_cMaxRow = value;
			}
			get
			{
				return m_cMaxRow;
			}
		}
		
		/// <summary>
		/// A forced custom connection returns the stored string; otherwise the catalog's, or "" if
		/// reading it throws.
		/// </summary>
		public string ConnectString
		{
			get
			{
				if (m_forceCustomConnect)
					return m_connectString;
				
				try
				{
					return m_dims.ConnectString;
				}
				catch{}
				return "";
			}
			set
			{
				m_connectString = value;
			}
		}

		public int ForceCustomConnect
		{
			set
			{
				m_forceCustomConnect = (value == 0) ? false : true;
			}
		}

		public int IgnoreNullMeasures
		{
			set
			{
				m_fIgnoreNullMeasures = (value == 0) ? false : true;
			}
		}

		public string MetaServer
		{
			get
			{
				return (m_mos != null) ? m_mos.Connection.Server :  "";
			}
		}
		
		public string MetaDatabase
		{
			get
			{
				return (m_mos != null) ? m_mos.Connection.Database :  "";
			}
		}

		public int DimType
		{
			get
			{
				return (m_baseDim == null) ? 0 : (int) m_baseDim.Type;
			}

		}
		/// <summary>
		/// Looks up ConnectStr in the SXRDB table for the given DatabaseId (apostrophes doubled, 5
		/// s timeout), then stores it and forces its use. Any failure, including no matching row,
		/// is only printed to the console.
		/// </summary>
		public string PartnerDB
		{
			set
			{
				try
				{
					CIXDatabase imodb = new CIXDatabase(m_mos);
					imodb.Attach("SXRDB/FenreTecDB");
					DBCustom dbc = new DBCustom(imodb.Provider, imodb.MetaPartner);
					// opening CSC
					string sMetaConnect = dbc.ConnectString(imodb.Server, imodb.Identifier, imodb.User, imodb.Password, dbc.IsOracle());
					System.Data.IDbConnection con = dbc.Connection(sMetaConnect);
					con.Open();
					string sDatabaseId = (value == null) ? "" : value.Replace("'", "''");
					System.Data.IDbCommand cmd = dbc.Command("SELECT " + dbc.MakeColumn("ConnectStr") + " FROM " + DalConstants.IXTablesPrefix + "SXRDB WHERE " + dbc.MakeColumn("DatabaseId") + "='" + sDatabaseId + "'", con, null);
					cmd.CommandTimeout = 5;
					ConnectString = cmd.ExecuteScalar().ToString();
					ForceCustomConnect = 1;
					con.Close();
				}
				catch(Exception exc)
				{
					Console.WriteLine("Connect error: " + exc.Message);
				}
			}
		}

		/// <summary>
		/// Takes "colA:colB" pairs separated by commas and points the second Transactions column at
		/// the first one's ColumnRef. Entries with no colon, or with the colon first, are skipped.
		/// </summary>
		public void FixReferences(string list)
		{
			if (list == null || list.Length == 0)
				return ;
			Dimension dimTrans = m_dims.Find("Transactions");
			if (dimTrans == null)
				return ;

			foreach(string str in list.Split(','))
			{
				int ind = str.IndexOf(":");
				if (ind > 0)
				{
					Attribute attr1 = dimTrans.FindAttributeByColumnName(str.Substring(0, ind));
					Attribute attr2 = dimTrans.FindAttributeByColumnName(str.Substring(ind+1));
					if (attr1 != null && attr2 != null)
						attr2.ColumnRef = attr1.ColumnRef;
				}
			}
		}
	}

	[GuidAttribute("8143B818-68B9-4031-8797-0EC8DA7612B7")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class IXLSet: IIXLSet, _IIXLSet, ICollection
	{

		XmlDocument m_xmlDoc = new XmlDocument();
		/// <summary>
		/// Live list of row elements; null when the XML has no info element.
		/// </summary>
		XmlNodeList m_rows;
		string[] m_columns;
		/// <summary>
		/// Row cap read only by Init(XmlReader); Init(string) leaves it at 0, which means no cap.
		/// </summary>
		int m_maxRow = 0;
		XmlNodeList m_errors;
		
		public IXLSet()
		{
		}

		public IXLSet(string xml)
		{
			Init(xml);
		}

		public IXLSet(XmlReader reader)
		{
			Init(reader);
		}

		public void Init(string xml)
		{
			m_xmlDoc.LoadXml(xml);
			ReadTags();
		}

		public void Init(XmlReader reader)
		{
			m_xmlDoc.Load(reader);
			if (m_xmlDoc.DocumentElement == null)
				return ;
			m_maxRow = m_xmlDoc.DocumentElement.HasAttribute("MaxRowCount") ? Convert.ToInt32(m_xmlDoc.DocumentElement.GetAttribute("MaxRowCount")) : 0;
			ReadTags();
		}

		/// <summary>
		/// Columns come from the first info element. Without one, m_columns and m_rows stay null,
		/// though errors are still read.
		/// </summary>
		void ReadTags()
		{
			if (m_xmlDoc.DocumentElement == null)
				return ;
			m_errors = m_xmlDoc.DocumentElement.GetElementsByTagName("error");
			XmlNodeList tags = m_xmlDoc.DocumentElement.GetElementsByTagName("info");
			if (tags.Count == 0)
				return ;
			XmlNodeList columns = ((XmlElement) tags[0]).GetElementsByTagName("column");
			m_columns = new string[columns.Count];
			for (int i = 0; i < columns.Count; i++)
			{
				m_columns[i] = columns[i].Attributes.GetNamedItem("name").Value;
			}

			m_rows = m_xmlDoc.DocumentElement.GetElementsByTagName("row");
		}

		public int ErrorCount
		{
			get
			{
				return (m_errors == null) ? 0 : m_errors.Count;
			}
		}

		public XmlNodeList GetErrorList
		{
			get
			{
				return m_errors;
			}
		}

		public int ColumnCount()
		{
			return (m_columns == null) ? 0 : m_columns.Length;
		}
	
		public int RowCount()
		{
			if (m_xmlDoc.DocumentElement == null)
				return 0;
			int cRow = m_xmlDoc.DocumentElement.GetElementsByTagName("row").Count;	
			// For example, with a cap of 100 and 150 rows, 100 is returned.
			return ((m_maxRow !=0) && (cRow > m_maxRow)) ? m_maxRow : cRow;
		}
	
		public string ColumnNames
		{
			get
			{
				return (m_columns == null) ? "" : String.Join(",", m_columns);
			}
		}
	
		/// <summary>
		/// Missing attributes join as empty. For example, with columns a and b and a row holding
		/// only b=5, the result is ",5".
		/// </summary>
		public string Row(int row)
		{
			XmlAttributeCollection attrColl = m_rows[row].Attributes;
			string[] ch = new string[m_columns.Length];
			for (int i = 0; i < m_columns.Length; i++)
			{
				XmlNode att = attrColl.GetNamedItem(m_columns[i]);
				if (att != null)
					ch[i] = att.Value;
			}
			return (String.Join(",", ch));
		}

		public string Item(int row, int column)
		{
			XmlNode att = m_rows[row].Attributes.GetNamedItem(m_columns[column]);
			return (att == null) ? "" : att.Value;
		}

		public string ItemByName(int row, string columnName)
		{
			XmlNode att = m_rows[row].Attributes.GetNamedItem(columnName);
			return (att == null) ? "" : att.Value;
		}

		public int Level(int row, int column)
		{
			XmlNode att = m_rows[row].Attributes.GetNamedItem(m_columns[column]);
			// -1 when the row has no such attribute, else 0.
			return (att == null) ? -1 : 0;
		}

		public int LevelByName(int row, string columnName)
		{
			XmlNode att = m_rows[row].Attributes.GetNamedItem(columnName);
			return (att == null) ? -1 : 0;
		}


		public int IsComplete()
		{
			// 1 when there is no cap, no document, or the row count is within the cap.
			return ((m_maxRow == 0) || (m_xmlDoc.DocumentElement == null) || (m_xmlDoc.DocumentElement.GetElementsByTagName("row").Count <= m_maxRow)) ? 1 : 0;
		}

		public object ToArray
		{
			get
			{
				if (m_rows == null || m_columns == null)
					return null;
				// Indexed [column, row], sized by RowCount, with missing values as "".
				string[,] results = new string[ColumnCount(), RowCount()];
				int iRow = 0;
				foreach(XmlElement row in m_rows)
				{
					int iCol = 0;
					foreach(string col in m_columns)
					{
						XmlNode att = row.Attributes.GetNamedItem(col);
						results[iCol++, iRow] = (att == null) ? "" : att.Value;
					}
					iRow ++;
				}
				return results;
			}
		}

		#region ICollection Members

		int ICollection.Count
		{
			get
			{
				return RowCount();
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return false;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				return this;
			}
		}

		void ICollection.CopyTo(Array array, int index)
		{
			if (m_rows == null || m_columns == null)
				return ;

			if (array.Rank != 2)
			{
				throw new ArgumentException("Array must be two-dimensional.", "array");
			}

			if (array.GetLength(0) < ColumnCount())
			{
				throw new ArgumentOutOfRangeException("array", array.GetUpperBound(0), "Array first dimension too small");
			}

			// Rows before index are skipped, but each copied row keeps its own source row position
			// in the array.
			if (array.GetLength(1) < RowCount() - index)
			{
				throw new ArgumentOutOfRangeException("array", array.GetUpperBound(1), "Array second dimension too small");
			}

			int rowIdx = 0;
			foreach(XmlElement row in m_rows)
			{
				if (rowIdx >= index)
				{
					int colIdx = 0;
					foreach(string col in m_columns)
					{
						XmlNode att = row.Attributes.GetNamedItem(col);
						array.SetValue(att == null ? "" : att.Value, colIdx++, rowIdx);
					}
				}
				rowIdx ++;
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Enumerates the 2-D array from ToArray, so every enumeration rebuilds it.
			return ((Array) ToArray).GetEnumerator();	
		}

		#endregion

		public string Xml
		{
			get
			{
				return m_xmlDoc.OuterXml;
			}
		}
	}
}
