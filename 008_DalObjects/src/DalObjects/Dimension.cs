/*
 * Wraps a dimension meta object and answers questions about it from its attribute ids: most
 * lookups build or attach an Attribute for each id in Attributes and test its name, alias, type,
 * column or lookup. Table name, owner prefix and provider come from the first attribute, and the
 * partner checks compare those with fixed strings. GetConstraint turns the dimension's own
 * constraint and a global one into SQL by swapping &Attr& tokens for aliased columns through
 * ResolveConditions. An optional list of invalid attribute ids hides attributes from AttributeList
 * only.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Specialized;
using garlaVik.EVRALIX.FenreTec;

namespace DalObjects
{
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[GuidAttribute("7A9BF50B-745A-4216-A9EF-4A72DE2A1BE7")]
	public class Dimension : CIXDimension
	{
		/// <summary>
		/// Attribute ids left out of AttributeList. Only the constructor taking a list sets it,
		/// from a copy of that list, so later changes to the caller's list have no effect; null
		/// means nothing is left out.
		/// </summary>
		private IList m_invalidAttributes;
		
		//
		// constructors
		//
		public Dimension()
		{
		}

		public Dimension(IIXMetaObjectStore ios)
			:base(ios)
		{
		}

		public Dimension(IIXMetaObjectStore ios, string path)
			:base(ios)
		{
			Attach(path);
		}

		public Dimension(IIXMetaObjectStore ios, int id)
			:base(ios)
		{
			Attach(id);
		}

		public Dimension(IIXMetaObjectStore ios, int id, IList invalidAttributes)
			:base(ios)
		{
			Attach(id);
			m_invalidAttributes = new ArrayList(invalidAttributes);
		}

		public Dimension FindDimension(string name)
		{
			Dimension sibline = new Dimension(m_ios);
			// Replaces the last path segment with name: "/Dims/Sales" and "Region" give
			// "/Dims/Region". A path without "/" gives just name. The result is null when Attach
			// fails.
			string siblinpath = IX_Path.Substring(0, IX_Path.LastIndexOf("/")+1) + name; 
			return sibline.Attach(siblinpath)? sibline: null;
		}

		/// <summary>
		/// Returns the first attribute, in Attributes order, whose name equals name exactly or
		/// whose comma-separated Alias holds it as a whole entry. The same Attribute object is
		/// reattached for each id.
		/// </summary>
		public Attribute FindAttribute(string name)
		{
			Attribute attr = new Attribute(m_ios);
			// Commas on both sides make only whole alias entries match: Alias "Cust,Client"
			// becomes ",Cust,Client,", which contains ",Client," but not ",Cli,".
			string alias = "," + name + ",";
			foreach(int attrId in Attributes)
			{
				attr.Attach(attrId);
				string attrAlias=null;
				// An Alias that throws when read counts as having no aliases.
				try{attrAlias = "," + attr.Alias + ",";}catch{attrAlias=",,";}

				if (attr.IX_Name.Equals(name) || attrAlias.IndexOf(alias) >= 0)
					return attr;
			}
			return null;
		}

		/// <summary>
		/// Exact, case-sensitive column name match; the first hit wins and the result is null when
		/// there is none.
		/// </summary>
		public Attribute FindAttributeByColumnName(string name)
		{
			Attribute attr = new Attribute(m_ios);
			foreach(int attrId in Attributes)
			{
				attr.Attach(attrId);
				if (attr.ColumnName.Equals(name))
					return attr;
			}
			return null;
		}

		public Attribute FindAttributeByLookupId(int id)
		{
			Attribute attr = new Attribute(m_ios);
			foreach(int attrId in Attributes)
			{
				attr.Attach(attrId);
				Dimension lookup = attr.LookupRef;
				if (lookup!=null && lookup.IX_ID==id)
					return attr;
			}
			return null;
		}

		//
		// attribute getters
		//
		public Attribute IdAttribute
		{
			// First attribute of type Id in Attributes order, or null if there is none; ids in the
			// invalid list are not skipped here.
			get
			{
				Attribute attr = new Attribute(m_ios);
				foreach(int attrId in Attributes)
				{
					attr.Attach(attrId);
					if (attr.Type==EIXAttrType.Id)
						return attr;
				}
				return null;
			}
		}

		public Attribute CodeAttribute
		{
			// Same search as IdAttribute, for type Code; Default and DefaultSortAttr fall back to
			// it.
			get
			{
				Attribute attr = new Attribute(m_ios);
				foreach(int attrId in Attributes)
				{
					attr.Attach(attrId);
					if (attr.Type==EIXAttrType.Code)
						return attr;
				}
				return null;
			}
		}

		public Attribute NameAttribute
		{
			get
			{
				Attribute attr = new Attribute(m_ios);
				foreach(int attrId in Attributes)
				{
					attr.Attach(attrId);
					if (attr.Type==EIXAttrType.Name)
						return attr;
				}
				return null;
			}
		}

		//
		// dimension style properties
		//
		public Attribute Default
		{
			get
			{
				// Only exactly one default id picks that attribute; zero or several ids fall back
				// to CodeAttribute.
				if (DefaultAttribute.Length==1)
				{
					Attribute attr = new Attribute(m_ios);
					attr.Attach(DefaultAttribute[0]);
					return attr;
				}
				else
					return CodeAttribute;
			}
		}

		public Attribute DefaultSortAttr
		{
			get
			{
				// Same rule for DefaultOrder: exactly one id picks it, otherwise CodeAttribute is
				// used.
				if (DefaultOrder.Length==1)
				{
					Attribute attr = new Attribute(m_ios);
					attr.Attach(DefaultOrder[0]);
					return attr;
				}
				else
					return CodeAttribute;
			}
		}

		/// <summary>
		/// Returns the found attribute's FullName or ColumnName, chosen by fFullName, or "" when
		/// FindAttribute matches neither a name nor an alias.
		/// </summary>
		public string GetAttribute(string name, bool fFullName)
		{
			Attribute attr = FindAttribute(name);
			if (attr!=null)
			{
				if (fFullName)
					return attr.FullName;
				else
					return attr.ColumnName;
			}
			else
				return "";
		}
		
		private int DimensionType
		{
			get{return (int)Type;}
		}

		public Attribute[] AttributeList
		{
			get 
				{
					ArrayList lst = new ArrayList();
				
					foreach(int attrId in Attributes)
					{
						// A fresh Attribute per id keeps the entries distinct; ids in
						// m_invalidAttributes are skipped and the order is kept.
						if (m_invalidAttributes==null || !m_invalidAttributes.Contains(attrId))
							lst.Add(new Attribute(m_ios, attrId));
					}
					return (Attribute[])lst.ToArray(typeof(Attribute));
				}
		}

		public Attribute[] MeasureList
		{
			get{return AttributeListByType(EIXAttrType.Measure);}
		}

		public StringCollection MeasureNames 
		{
			get
			{
				Attribute[] measures = MeasureList;
				StringCollection names = new StringCollection();
				for (int i=0;i<measures.Length;i++)
					names.Add(measures[i].IX_Name);
				return names;
			}
		}

		public StringCollection MeasureColNames
		{
			get
			{
				Attribute[] measures = MeasureList;
				StringCollection names = new StringCollection();
				for (int i=0;i<measures.Length;i++)
					names.Add(measures[i].ColumnName);
				return names;
			}
		}

		public StringCollection DimensionNames
		{
			get
			{
				// DimensionNames and DimensionColNames list the names and column names of the
				// Foreign-type attributes, as the Measure pair does for type Measure.
				Attribute[] measures = AttributeListByType(EIXAttrType.Foreign);
				StringCollection names = new StringCollection();
				for (int i=0;i<measures.Length;i++)
					names.Add(measures[i].IX_Name);
				return names;
			}
		}

		public StringCollection DimensionColNames
		{
			get
			{
				Attribute[] measures = AttributeListByType(EIXAttrType.Foreign);
				StringCollection names = new StringCollection();
				for (int i=0;i<measures.Length;i++)
					names.Add(measures[i].ColumnName);
				return names;
			}
		}
		
		public Attribute[] AttributeListByType(EIXAttrType type)
		{
			ArrayList lst = new ArrayList();
			
			foreach(int attrId in Attributes)
			{
				// A new Attribute per id, since each match is kept in the array; invalid ids are
				// not filtered here.
				Attribute attr = new Attribute(m_ios);
				attr.Attach(attrId);
				if (attr.Type==type)
					lst.Add(attr);
			}
			return (Attribute[])lst.ToArray(System.Type.GetType("DalObjects.Attribute"));
		}

		public string BaseTableName
		{
			get
			{
				Attribute attr = new Attribute(m_ios);
				// Assumes at least one attribute: the first attribute's base table is taken as the
				// dimension's, and an empty Attributes array fails on index 0.
				attr.Attach(Attributes[0]);
				return attr.BaseTableName;
			}
		}

		public string PrefixedTableName
		{
			get
			{
				Attribute attr = new Attribute(m_ios);
				attr.Attach(Attributes[0]);
				// The owner prefix is prepended directly, with no separator added here.
				return attr.ColumnRef.OwnerPrefix + attr.BaseTableName;
			}
		}

		public string OwnerPrefix
		{
			get
			{
				Attribute attr = new Attribute(m_ios);
				attr.Attach(Attributes[0]);
				return attr.ColumnRef.OwnerPrefix;
			}
		}
		
		public bool IsERFact
		{
			// The partner checks match BaseTableName and MetaPartner against fixed strings,
			// exactly and case-sensitively.
			get{return BaseTableName=="sotr" && MetaPartner=="ER";}
		}

		internal IFSFactType IFSFact
		{
			get
			{
				// The first case needs both the partner prefix and the table; the second matches
				// on table name alone, for any partner.
				if (MetaPartner.StartsWith("IFS") && BaseTableName=="BUDGET_PERIOD_AMOUNT_TAB")
					return IFSFactType.Budget;
				else
					if (BaseTableName=="CUS_INVO_STAT_BUDGET_TAB")
						return IFSFactType.CusInvoice;
					else
						return IFSFactType.None;
			}
		}

		internal bool IsSolomonBudget
		{
			get
			{			
				if (MetaPartner=="Solomon" && BaseTableName=="#ixTmpBudgetLine")
					return true;
				else
					return false;			
			}
		}

		public bool IsSAPBudget
		{
			get{return BaseTableName=="BGT1" && MetaPartner=="SAP";}
		}
		
		public Column IdColumnRef
		{
			// Null when the dimension has no Id attribute.
			get{Attribute attr = IdAttribute; return (attr==null)?null:attr.ColumnRef;}
		}

		public bool HasTree
		{
			get{return Trees.Length>0;}
		}

		public Dimension TreeRef
		{
			// Only the first tree id is used; NodesRef likewise uses only the first node id.
			get{return (HasTree)?new Dimension(m_ios, Trees[0]):null;}
		}

		public Dimension NodesRef
		{
			get{return (Treenodes.Length>0)?new Dimension(m_ios, Treenodes[0]):null;}
		}

		public Table TableRef
		{
			get
			{
				try
				{
					Column col = IdColumnRef;
					// Prefers the Id attribute's table, else the first listed attribute's. Any
					// exception, such as an empty list, gives null.
					return (col==null)?AttributeList[0].ColumnRef.TableRef:col.TableRef;
				}
				catch{return null;}
			}
		}
	
		public bool IsFact
		{
			// True when the meta object sits under a parent property named Facts.
			get{return m_imo.ParentProperty.Name.Equals("Facts");}
		}

		/// <summary>
		/// The dimension's own constraint and the global one, with each &amp;Attr&amp; token made the
		/// column of that attribute in the table joined as alias. For an outer join a row without a
		/// match (a NULL id) passes too. "" when there is no constraint.
		/// </summary>
		public string GetConstraint(string alias, string global, bool nulls)
		{
			// Example: Constraint "&Year& > 0", global "&Region& = 1;&Foo& = 2" and alias "d",
			// with Year and Region found as columns YR and REG and Foo not found. The result is
			// "(d.YR > 0) AND (d.REG = 1)". With nulls and Id column ID it is "((d.YR > 0) AND
			// (d.REG = 1) OR d.ID IS NULL)". A null or blank Constraint is simply skipped.
			ArrayList conds = new ArrayList();
			conds.Add(Constraint);
			// The global constraint is a list split by ';', as DataWriter reads it.
			if (global != null) conds.AddRange(global.Split(';'));
			// A global token this dimension lacks stays unresolved, so that part is left out.
			string[] parts = ResolveConditions(conds, name =>
			{
				// Tokens resolve through FindAttribute, so an alias works as well as a name.
				Attribute attr = FindAttribute(name);
				return attr == null ? null : alias + "." + attr.ColumnName;
			});
			if (parts.Length == 0) return "";
			string cond = "(" + string.Join(") AND (", parts) + ")";
			return nulls ? "(" + cond + " OR " + alias + "." + IdAttribute.ColumnName + " IS NULL)" : cond;
		}

		/// <summary>
		/// The non-empty conditions with each &amp;Attr&amp; token made column(Attr); a condition with a
		/// token that column gives null for is left out.
		/// </summary>
		internal static string[] ResolveConditions(IEnumerable conditions, Func<string, string> column)
		{
			ArrayList parts = new ArrayList();
			foreach (string c in conditions)
			{
				// Null or whitespace-only conditions are dropped.
				if (c == null || c.Trim().Length == 0) continue;
				bool known = true;
				// The pattern needs at least one character between ampersands, so "&&" stays as
				// text. Every token is looked up, and known turns false if any one is missing.
				string resolved = System.Text.RegularExpressions.Regex.Replace(c, "&([^&]+)&", m =>
				{
					string col = column(m.Groups[1].Value);
					known &= col != null;
					return col ?? m.Value;
				});
				// Example: "&A& = &B&" with A giving t.a and B unknown is dropped whole; with B
				// giving t.b it becomes "t.a = t.b".
				if (known) parts.Add(resolved);
			}
			return (string[])parts.ToArray(typeof(string));
		}

		public DBProvider Provider
		{
			// With no attributes, the enum's default value is returned instead of failing.
			get
			{
				//all attributes are on the same database. just casting the first
				return (Attributes.Length > 0)? AttributeList[0].Provider: default(garlaVik.EVRALIX.FenreTec.DBProvider);
			}
		}
	}
}
