using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using SAP.Reporting;

namespace garlaVik.UDF
{
	/// <summary>
	/// Provides methods to analyze SQL statements.
	/// </summary>
	public class SQLParser
	{
        #region "RelatedEnums"

        /// <summary>
        /// Provides the different types of SQL statement types the parser may find
        /// </summary>
        public enum StatementTypes
        {
            UNKNOWN = 0,
            CREATE_VIEW = 1,
            CREATE_TABLE = 2,
            ALTER_VIEW = 3,
            ALTER_TABLE = 4,
            SELECT = 5
        }

        #endregion
        #region "ClassEvents"
		public SQLParser(string SQLStatement)
		{
		}
        #endregion
        #region "ClassVariables"
		private StatementTypes m_statementType;
        #endregion
        #region "ClassProperties"
		public string SQLStatement
		{
			get{return "";}
		}
		public StatementTypes StatementType
		{
			get{return m_statementType;}
		}
		public string SelectSection
		{
			get{return "";}
			set{}
		}
        #endregion
        #region "ClassMehtods"

        /// <summary>
        /// The FromIndex function retrieves the first index, at which a from statement within the input SQL
        /// occurs, which is not embedded within a subselect. If this function returns -1, no suitable "from"
        /// statement could be found.
        /// </summary>
        /// <param name="input">The input SQL select statement </param>
        /// <returns>the index of the selected from statement or -1, if none could be found</returns>
        public static int FromIndex(string input)
        { 
            MatchCollection matches = null;

            string regexpattern = string.Empty;

            int i = 0;
            int matchIndex = 0;

            // Searches for all from-statements occuring within the select
            regexpattern = "([\\s]+(?<from>from)[\\s]+)";
            matches = Regex.Matches(input, regexpattern, RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);

            if(matches.Count > 0)
            {
                // Iterates throug all matches in reversed order
                // as the outter most from statement is the last
                // in the document order.
                for(i = matches.Count - 1; i >= 0; i--)
                {
                    // The index of the named group points at the keyword itself, not the leading
                    // whitespace.
                    matchIndex = matches[i].Groups["from"].Index;

                    // The level is measured one character past the match start, so it reflects the
                    // depth at the keyword itself; a level of 0 means the FROM is outside every
                    // parenthesised subselect.
                    if (ParentheseHirarchy.GetParentheseLevel(input, matchIndex + 1) == 0)
                    {
                        return matchIndex;
                    }
                }           
            }
            // Also returned for an empty input or when every FROM lies inside parentheses.
            return -1;
        }

        /// <summary>
        /// Searches an alias for the supplied table name within the input string. The search will be executed
        /// after the supplied start position, i.e. for from clauses it has to be the first character after
        /// the keyword "from". 
        /// </summary>
        /// <param name="input">The input string</param>
        /// <param name="start">The index after which to search for the table name</param>
        /// <param name="table">The table name for which to search for</param>
        /// <returns>an alias if found or empty string</returns>
        public static string Alias(string input, int start, string table)
        {
            string regex = string.Empty;
            string tables = string.Empty;
            string alias = string.Empty;
            string upperAlias = string.Empty;
            string msg = string.Empty;
            Match m = null;

            // The table name is escaped so characters like $ or # in it match literally.
            tables = Utils.EscapeRegularExpresion(table);

            // Three alternatives: an optionally owner-qualified table followed by an alias word,
            // or a bare comma, or end of input. Only the first fills the alias group, so a comma
            // or end match yields an empty alias.
            regex = "[\\s,]+(?:[a-zA-Z0-9_@\\$#]*\\x2E)?" + tables + "[\\s]+(?<alias>[a-zA-Z0-9_@\\$#]+)[\\s]+|[,]|\\Z";
            input.Substring(start); 
            // Only the first match after start counts; a comma ahead of the table ends the search
            // with no alias.
            m = Regex.Match(input.Substring(start), regex, RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);

            if (m.Success)
            {
                alias = m.Groups["alias"].Value;
                upperAlias = alias.ToUpper();

                upperAlias = upperAlias.Trim();

                // A keyword directly after the table name is captured as if it were an alias;
                // these words mean no alias was given.
                switch (upperAlias)
                {
                    case "WHERE":
                        alias = string.Empty;
                        break;
                    case "JOIN":
                        alias = string.Empty;
                        break;
                    case "UNION":
                        alias = string.Empty;
                        break;
                    case "INNER":
                    case "LEFT":
                    case "ON":
                    case "GROUP":
                    case "ORDER":
                        alias = string.Empty;
                        break;
                    default:
                        break;
                }
                if (alias != "")
                    msg = "Found alias: " + alias + " for " + table;
                else
                    msg = "Found no alias for " + table;     
            }
            else
            {
                alias = string.Empty;
                msg = "Found no alias for " + table;     
            }
            Utils.TraceInfo(msg);
            return alias;
        }

        /// <summary>
        /// Provides an indicator whether the suplied table name is part of the main join within the from clause
        /// of the supplied select statement.
        /// </summary>
        /// <param name="viewDefinition">
        /// The select statement
        /// </param>
        /// <param name="tableName">
        /// The table name to search within the from clause
        /// </param>
        /// <returns>
        /// True, if the table was found within the main join of the from clause.  
        /// </returns>
        public static bool CheckIfTableIsPartOfMainJoin(string viewDefinition, string tableName)
        {
            MatchCollection m = null;

            string regex = string.Empty;
            string tables = string.Empty;
            int i = 0;
           
            tables = Utils.EscapeRegularExpresion(tableName);
            // Matches the table name bounded by whitespace or commas, optionally with an owner
            // prefix and dot, e.g. " dbo.OINV," or ",OINV".
            regex = "([\\s]+|[,])(?:[a-zA-Z0-9_@\\$#]*\\x2E)?" + tables + "([\\s]+|[,]|\\Z)";
            m = Regex.Matches(viewDefinition, regex, RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase);
          
            if(m.Count > 0)
            {
                // Computed once; if no outermost FROM exists, every match is rejected and the
                // result is false.
                i = FromIndex(viewDefinition);

                foreach(Match r in m)
                {
                    if(i > -1)
                    {
                        // Only occurrences after the outermost FROM count, so a table named in the
                        // select list is ignored.
                        if (i < r.Index)
                        {
                            // Occurrences inside a subselect or a parenthesised join are not part
                            // of the main join.
                            if (ParentheseHirarchy.GetParentheseLevel(viewDefinition, r.Index + 1) == 0)
                            {
                                return true;
                            }
                        }
                    }
                }            
            }
            return false;
        }

		#endregion
	}
}

/****************************************************
 * Begin of class SQLSelectStatement *
 ***************************************************/
#region "Class Definition"
namespace garlaVik.UDF
{
    public class SQLSelectStatement
	{
        #region "ClassEvents"

        public SQLSelectStatement(string SelectStatement)
		{
            ParseSelectStatementIntoSections(SelectStatement);
		}

        #endregion
        #region "ClassVariables"
		private string m_selectSection;
		private string m_intoSection;
		private string m_fromSection;
		private string m_whereSection;
		private string m_groupBySection;
		private string m_havingSection;
		private string m_orderBySection;
        #endregion
        #region "ClassProperties"

		public string SelectSection
		{
			get{return m_selectSection;}
			set{m_selectSection = value;}
		}
		public string IntoSection
		{
			get{return m_intoSection;}
			set{m_intoSection = value;}
		}
		public string FromSection
		{
			get{return m_fromSection;}
			set{m_fromSection = value;}
		}
		public string WhereSection
		{
			get{return m_whereSection;}
			set{m_whereSection = value;}
		}
		public string GroupBySection
		{
			get{return m_groupBySection;}
			set{m_groupBySection = value;}
		}
		public string HavingSection
		{
			get{return m_havingSection;}
			set{m_havingSection = value;}
		}
		public string OrderBySection
		{
			get{return m_orderBySection;}
			set{m_orderBySection = value;}
		}
        #endregion
        #region "ClassMethods"
        public override string ToString()
		{
			StringBuilder r = null;
			r = new StringBuilder(m_selectSection);
			// Sections are separated by "\n\r"; empty optional sections are skipped, while select
			// and from are always written. A null optional section is not equal to "", so it is
			// appended as nothing plus a separator.
			r.Append("\n\r");
			if(m_intoSection != "")
			{
				r.Append(m_intoSection);
				r.Append("\n\r");
			}
			r.Append(m_fromSection);
			r.Append("\n\r");
			if(m_whereSection != "")
			{
				r.Append(m_whereSection);
				r.Append("\n\r");
			}
			if(m_groupBySection != "")
			{
				r.Append(m_groupBySection);
				r.Append("\n\r");
			}
			if(m_havingSection != "")
			{
				r.Append(m_havingSection);
				r.Append("\n\r");
			}
			if(m_orderBySection != "")
			{
				r.Append(m_orderBySection);
				r.Append("\n\r");
			}
			return r.ToString();
		}
		private void ParseSelectStatementIntoSections(string selectStatement)
		{
		}
        #endregion

	}
}
#endregion
/***********************/
/* End of class SQLSelectStatement */
/***********************/

/***********************/
/* Begin of TableToModuleMapping */
/***********************/
namespace garlaVik.UDF
{
    /// <summary>
    /// Holds two independent lookups, table to modules and module to tables; nothing here keeps
    /// them consistent with each other.
    /// </summary>
    public class TableToModuleMapping
	{
        #region "ClassEvents"

		public TableToModuleMapping()
		{
            tableToModuleMap = new Hashtable();
            moduleToTableMap = new Hashtable();
		}

        #endregion
        #region "ClassVariables"
        private Hashtable tableToModuleMap;
        private Hashtable moduleToTableMap;
        #endregion
        #region "ClassProperties"

        protected Hashtable TableToModuleMap
        {
            get { return tableToModuleMap; }
        }

        protected Hashtable ModuleToTableMap
        {
            get { return moduleToTableMap; }
        }
        #endregion
        #region "ClassMehtods"
        public Module[] GetModulesForTable(string tableName)
        {
            Module[] result = null;
            // Keys are looked up upper-cased, so entries must be stored with upper-case keys to be
            // found. A null table name throws.
            result = (Module[])tableToModuleMap[tableName.ToUpper()];
            if (result == null)
            {
                // An unknown table gives an empty array rather than null, so callers can iterate
                // without a check.
                result = new Module[] { };
            }
            return result;
        }

        public string[] GetTablesForModule(string moduleName)
        {
            string[] result = null;
            // Same rule as for tables: module keys are upper-cased and a missing module yields an
            // empty array.
            result = (string[])moduleToTableMap[moduleName.ToUpper()];
            if (result == null)
            {
                result = new string[] { };
            }
            return result;
        }

        public bool IsTableInModule(string tableName, string moduleName)
        {
            foreach (string s in GetTablesForModule(moduleName))
            {
                // Comparison ignores case on both sides, so stored table names need not be
                // upper-cased here.
                if (tableName.ToUpper() == s.ToUpper())
                    return true;
            }
            return false;
        }
        #endregion
    }
}
/***********************/
/* End of class TableToModuleMapping */
/***********************/
