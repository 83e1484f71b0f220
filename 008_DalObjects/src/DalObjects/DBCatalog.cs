/*
 * Builds database objects from a metadata store, and turns one provider setting into
 * provider-specific SQL text and ADO.NET objects. DbCatalog attaches a folder and keeps one
 * attached CIXDatabase per id it lists, which can be found by position or by name. DBCustom holds
 * a DBProvider and every method branches on it: Oracle and Sybase use the OleDb classes, and every
 * other provider uses SqlClient. Connections, commands, adapters and transactions from one
 * DBCustom must be used together, because each method casts its arguments to the class family its
 * own provider picks.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using garlaVik.EVRALIX.FenreTec;

namespace DalObjects {
	public class DbCatalog {
		/// <summary>
		/// Holds CIXDatabase objects in the order the folder returned their ids; it is filled once
		/// by Init.
		/// </summary>
		ArrayList m_dbList = new ArrayList();

        public DbCatalog(IIXMetaObjectStore ios) {
			Init(ios, "Databases");
		}
        public DbCatalog(IIXMetaObjectStore ios, string path) {
			Init(ios, path);
		}
        /// <summary>
        /// Attaches the folder at path, then for each id in its Databases list it creates, attaches
        /// and appends a CIXDatabase. The header line is printed only when at least one id exists.
        /// </summary>
        protected void Init(IIXMetaObjectStore ios, string path) {
			CIXDBFolder dbFolder = new CIXDBFolder(ios);
			dbFolder.Attach(path);
			int[] idTab = dbFolder.Databases;
			if (idTab.Length > 0) {
				Console.WriteLine("Databases in '{0}':", path);
				for (int i=0; i<idTab.Length; i++) {
					CIXDatabase db = new CIXDatabase(ios);
					db.Attach(idTab[i]);
					m_dbList.Add(db);
					Console.WriteLine("{0}: {1}", db.Identifier, db.IX_Name);
				}
			}
		}
        public int Count {
			get { return m_dbList.Count; }
		}
        public CIXDatabase FindByName(string name) {
			// Walks the list in order and returns the first database whose IX_Name compares equal
			// to name, so with duplicate names the earlier one wins; null when none matches.
			foreach (CIXDatabase db in m_dbList)
				if (db.IX_Name.CompareTo(name) == 0)
					return db;
			return null;
        }
        public CIXDatabase this[int idx] {
            get {
                // Out-of-range indexes, negative ones included, return null instead of throwing.
                if (idx >= 0 && idx < Count) {
                    return (CIXDatabase)m_dbList[idx];
                }
                return null;
            }
        }
        public string[] GetNames() {
            // Names come out in list order, so namesTab[i] matches this[i].
            string[] namesTab = new string[Count];
            int n=0;
            foreach (CIXDatabase db in m_dbList) {
                namesTab[n++] = db.IX_Name;
            }
            return namesTab;
        }
    }

	public class DBCustom {
        public DBCustom() {}
        /// <summary>
        /// The string goes through String2DBProvider, so an unrecognized name becomes SQL Server
        /// 2000.
        /// </summary>
        public DBCustom(string provider, string partner) {
			ProviderString = provider;
			m_partner = partner;
		}
        public DBCustom(DBProvider provider, string partner) {
			m_provider = provider;
			m_partner = partner;
		}

        public string	ProviderString { set { m_provider = String2DBProvider(value); } }
        public string	Partner { set { m_partner = value; } }

        public static bool IsOracle(string provider) {
            switch (provider.ToUpper()) {
                case "ORACLE" : return true;
                case "ORACLE8" : return true;
                case "ORACLE9" : return true;
            }
            return false;
        }
        /// <summary>
        /// Plain "ORACLE" maps to the Oracle 8 setting. Unknown names, including "MSSQL7" callers
        /// that later test IsSQL2000, need care: IsSQL2000 is true only for dbpMSSQL2000, so dbpMSSQL7
        /// is neither Oracle, Sybase nor SQL2000.
        /// </summary>
        public static DBProvider String2DBProvider(string provider) {
            switch (provider.ToUpper()) {
                case "ORACLE":	return DBProvider.dbpORACLE8;
                case "ORACLE8":	return DBProvider.dbpORACLE8;
                case "ORACLE9":	return DBProvider.dbpORACLE9;
                case "MSSQL7":	return DBProvider.dbpMSSQL7;
				case "SYBASE":	return DBProvider.dbpSybase;
			}
            return DBProvider.dbpMSSQL2000;
        }

        public string ConnectString(string server, string database, string user, string password) {
            return ConnectString(server, database, user, password, true);
        }
        public string ConnectString(string server, string database, string user, string password, bool fIncludeProvider) {
            // Oracle uses only database as the Data Source and ignores server. An empty user
            // selects OSAuthent=1 instead of a user and password.
            if (IsOracle()) {
                return 
                    (fIncludeProvider ? "Provider=OraOLEDB.Oracle;" : "") +
                    "Data Source=" + DbQuote(database) + ";" +
                    (user.Equals("") ? "OSAuthent=1" : "User ID=" + DbQuote(user) + ";Password=" + DbQuote(password));
            }
            // Sybase names the server with Server Name and adds the UTF-8 character set only in
            // the user/password form; an empty user gives a trusted connection.
            if (IsSybase()) {
                return (fIncludeProvider ? "Provider=Sybase.ASEOLEDBProvider;" : "") +
					"Server Name=" + DbQuote(server) + ";" +
					"Initial Catalog=" + DbQuote(database) + 
					(user.Equals("") ? ";Trusted_Connection=yes" 
						: ";User ID=" + DbQuote(user) + ";Password=" + DbQuote(password) + ";Character Set=utf8");
			}
			// SQL Server form, trusted when user is empty, always ending in Pooling=false; e.g.
			// server s, database d, user u and password p give "Provider=SQLOLEDB;Data
			// Source='s';Initial Catalog='d';User ID='u';Password='p';Pooling=false".
			return (fIncludeProvider ? "Provider=SQLOLEDB;" : "") +
				"Data Source=" + DbQuote(server) + ";"+
				"Initial Catalog=" + DbQuote(database) + 
				(user.Equals("") ? ";Trusted_Connection=yes" : ";User ID=" + DbQuote(user) + ";Password=" + DbQuote(password))
				+ ";Pooling=false";
		}
        /// <summary>
        /// Wraps a value in single quotes and doubles embedded quotes, so a'b becomes 'a''b' and
        /// the value cannot close the quoted part early.
        /// </summary>
        private string DbQuote(string str) {
            return "'"+str.Replace("'", "''")+"'";
        }
        /// <summary>
        /// Doubles single quotes without adding outer quotes, for values placed inside quotes the
        /// query text already supplies; null passes through as null.
        /// </summary>
        private static string SqlLiteral(string str) {
            return str == null ? null : str.Replace("'", "''");
        }

        public DBProvider Provider {
            get { return m_provider; }
        }

        public IDbConnection Connection(string connect) {
            if (IsOracle() || IsSybase()) {
                return new OleDbConnection(connect);
            }
            return new SqlConnection(connect);
        }
        /// <summary>
        /// conn and trans are cast to the OleDb or SqlClient type for the provider, so they must
        /// come from this object's Connection and Transaction; trans may be null.
        /// </summary>
        public IDbCommand Command(string stmt, IDbConnection conn, IDbTransaction trans) {
            if (IsOracle() || IsSybase()) {
				return new OleDbCommand(stmt, (OleDbConnection)conn, (OleDbTransaction)trans);
			}
			return new SqlCommand(stmt, (SqlConnection)conn, (SqlTransaction)trans);
		}
        /// <summary>
        /// Turns bracket-quoted identifiers into Oracle's double-quoted form, e.g. [Name] becomes
        /// "Name".
        /// </summary>
        private string OracleReplace(string str) { 
			return str.Replace("[", "\"").Replace("]", "\"");
		}
        /// <summary>
        /// Builds SELECT columns FROM table with an optional WHERE clause, dropped when condition
        /// is null or empty. On Oracle the bracket replacement covers columns, table and condition
        /// alike.
        /// </summary>
        public IDbCommand Command(string table, string columns, string condition, IDbConnection conn, IDbTransaction trans) {
			string clause = "\nFROM "+table;
			if (condition != null && condition.Length > 0)
				clause += "\nWHERE "+condition;
			if (IsOracle()) {
				return new OleDbCommand("SELECT "+OracleReplace(columns+clause), (OleDbConnection)conn, (OleDbTransaction)trans);
            } else if (IsSybase()) {
				return new OleDbCommand("SELECT "+columns+clause, (OleDbConnection)conn, (OleDbTransaction)trans);
			}
			return new SqlCommand("SELECT "+columns+clause, (SqlConnection)conn, (SqlTransaction)trans);
		}

        public DataSet GetData(IDbConnection conn, string table, string columns, string condition) {
			return GetData(conn, table, Command(table, columns, condition, conn, null));
        }

        public DataSet GetData(IDbConnection conn, string stmt) {
			return GetData(conn, "Table", Command(stmt, conn, null));
		}

        /// <summary>
        /// The DataSet and its one filled table both take the given name: Fill names its first
        /// result "Table", and the mapping renames it. The statement overload passes "Table"
        /// itself, so the name stays.
        /// </summary>
        private DataSet GetData(IDbConnection conn, string table, IDbCommand cmd) {
            DataSet ds = new DataSet(table);
            IDataAdapter adapter = null;
            if (IsOracle() || IsSybase()) {
                adapter = new OleDbDataAdapter((OleDbCommand)cmd);
            } 
            else {
                adapter = new SqlDataAdapter((SqlCommand)cmd);
            }
			adapter.TableMappings.Add("Table", table);
			adapter.Fill(ds);
            return ds;
        }

        /// <summary>
        /// Starts a read-uncommitted transaction. On SqlClient it is named "DALExecutor", the same
        /// name Rollback passes back.
        /// </summary>
        public IDbTransaction Transaction(IDbConnection conn) {
            if (IsOracle() || IsSybase()) {
                return ((OleDbConnection)conn).BeginTransaction(IsolationLevel.ReadUncommitted);
            }
            return ((SqlConnection)conn).BeginTransaction(IsolationLevel.ReadUncommitted, "DALExecutor");
        }
        public void Rollback(IDbTransaction trans) {
            if (IsOracle() || IsSybase())
                ((OleDbTransaction)trans).Rollback();
			else
				((SqlTransaction)trans).Rollback("DALExecutor");
		}

        public bool IsOracle() {
			return m_provider == DBProvider.dbpORACLE8 || m_provider == DBProvider.dbpORACLE9;
        }
        public bool IsSybase() {
			return m_provider == DBProvider.dbpSybase;
        }
        public bool IsSQL2000() {
			return m_provider == DBProvider.dbpMSSQL2000;
        }
        public string ParamName(int index, ColType ct) {
			if (IsOracle()) {
				return (ct == ColType.ctDate) ? OracleDate(":p"+index.ToString()) : ":p"+index.ToString();
			}
			if (IsSybase())
				return "?";
			return "@p"+index.ToString();
		}
        /// <summary>
        /// Oracle date values become a date-only string before binding. A string with "T" past
        /// position 6 is parsed and reformatted as yyyy-MM-dd, a DateTime is formatted the same
        /// way, and anything else is cut at its first space or "T".
        /// </summary>
        public void AddParam(string name, object val, ColType ct, ref IDbCommand cmd) {
			if (IsOracle()) {
				if (ct == ColType.ctDate) {
					if (val.GetType() == typeof(string) && ((string)val).IndexOf("T") > 6) {
						DateTime d = Convert.ToDateTime(val);
						val = d.ToString(strSortableDateFormat);
					} else if (val.GetType() == typeof(DateTime)) {
						val = ((DateTime)val).ToString(strSortableDateFormat);
					} else {
						string[] dt = OracleSplitDate(val.ToString());
						val = dt[0];
					}
				}
				((OleDbCommand)cmd).Parameters.AddWithValue(name, val);
			} else if (IsSybase()) {
				// Sybase needs an explicit OleDb type; columns that are not date, integer, float
				// or binary are bound as VarChar.
				OleDbType oleType = OleDbType.VarChar;
				switch (ct) {
					case ColType.ctDate: oleType = OleDbType.Date; break;
					case ColType.ctInteger: oleType = OleDbType.Integer; break;
					case ColType.ctFloat: oleType = OleDbType.Numeric; break;
					case ColType.ctBinary: oleType = OleDbType.LongVarBinary; break;
				}
				OleDbParameter param = new OleDbParameter(name, oleType);
				param.Value = val;
				((OleDbCommand)cmd).Parameters.Add(param);
			} else {
				((SqlCommand)cmd).Parameters.AddWithValue(name, val);
			}
        }

        /// <summary>
        /// With fExprOnly false, the Oracle form gains " FROM dual" so that prefixing SELECT gives
        /// a complete query.
        /// </summary>
        public string GetDate(bool fExprOnly) { 
            if (IsOracle()) 
                return "SYSDATE"+(fExprOnly ? "" : " FROM dual");
            else
                return "getdate()";
        }

		/// <summary>
		/// Returns a count query, and a nonzero count means the table exists. Oracle names are
		/// upper-cased because ALL_TABLES stores unquoted names in upper case. An empty owner drops
		/// the owner filter.
		/// </summary>
		public string HasTable(string owner, string tableName) { 
			if (IsOracle()) {
				string q = String.Format(@"select count(*) from ALL_TABLES where TABLE_NAME='{0}'", SqlLiteral(tableName.ToUpper()));
				if (owner.Length > 0)
					q += " and OWNER='"+SqlLiteral(owner.ToUpper()) + "'";
				return q;
			} 
			// SQL Server resolves the name with object_id, keeps only objects flagged as tables,
			// and matches the owner through sysusers by uid.
			string query = String.Format("select count(*) from dbo.sysobjects\nwhere id = object_id(N'[{0}]') and OBJECTPROPERTY(id, N'IsTable') = 1", SqlLiteral(tableName));
			if (owner.Length > 0)
				query += " and uid in (SELECT uid FROM dbo.sysusers WHERE name=N'"+SqlLiteral(owner) + "')";
			return query;
		}

        /// <summary>
        /// Returns a FROM/WHERE tail listing view columns, optionally narrowed to one column.
        /// strViewName goes between the quotes as given, so callers escape and join it beforehand.
        /// </summary>
        private string SysColCondition(string strViewName, string strColName) {
            string condition = "";
            if (IsOracle()) {
                condition = string.Format("FROM USER_TAB_COLUMNS\r\nWHERE TABLE_NAME IN ('{0}')", strViewName.ToUpper());
                if (strColName != null)
                    condition += string.Format("\r\nAND COLUMN_NAME='{0}'", SqlLiteral(strColName.ToUpper()));
            } else {
                condition = string.Format("FROM sysobjects a JOIN syscolumns b ON (a.id=b.id)\r\nWHERE a.type='V'\r\nAND a.name IN ('{0}')", strViewName);
                if (strColName != null)
                    condition += string.Format("\r\nAND b.name = '{0}'", SqlLiteral(strColName));
            }
            return condition;
        }

        public string GetColumnsInView(string strViewName) { 
            return "SELECT lower" + (IsOracle() ? "(COLUMN_NAME)\r\n" : "(b.name)\r\n") + SysColCondition(SqlLiteral(strViewName), null);
        }

        /// <summary>
        /// Names are escaped one by one and joined with ',' so that inside the surrounding quotes
        /// they form a list; v1 and v2 give IN ('v1','v2'). The view name comes back as a second
        /// column.
        /// </summary>
        public string GetColumnsInView(string[] strViewNames) { 
			return "SELECT lower" + (IsOracle() ? "(COLUMN_NAME),TABLE_NAME\r\n" : "(b.name),a.name\r\n")
				+ SysColCondition(string.Join("','", Array.ConvertAll<string, string>(strViewNames, SqlLiteral)), null);
        }

        /// <summary>
        /// For a column with padded values, returns the negated length when a value starts with a
        /// space and the plain length otherwise. The UNION adds a row of 0, so the result is never
        /// empty.
        /// </summary>
        public string GetPadLength(Column col) { 
            return string.Format(IsOracle() 
				? "SELECT CASE WHEN {1} LIKE ' %' THEN -length({1}) ELSE length({1}) END\r\nFROM {0} WHERE {1} LIKE ' %' OR {1} LIKE '% ' AND ROWNUM = 1\r\nUNION SELECT 0 FROM DUAL"
				: "SELECT TOP 1 CASE WHEN {1} LIKE ' %' THEN -len({1}) ELSE len({1}) END\r\nFROM {0} WHERE {1} LIKE ' %' OR {1} LIKE '% '\r\nUNION SELECT 0",
				col.OwnerPrefix+col.TableRef.IX_Name, col.IX_Name);
        }

        /// <summary>
        /// SQL Server gets JOIN ... ON. Oracle lists both tables with a comma and moves
        /// joinCondition into WHERE, after any whereCondition; where "x=1" and join "a.id=b.id" end
        /// in "WHERE x=1 AND a.id=b.id".
        /// </summary>
        public string MakeJoin(string cols, string ownerPrefix, string table1, string table2, string joinCondition, string whereCondition) { 
            string query = "SELECT "+cols + "\r\nFROM "+ownerPrefix+table1 +(IsOracle() ? ",": " JOIN ")+ownerPrefix+table2+"\r\n"+ (IsOracle() ? "" : "ON (" + joinCondition + ")\r\n");
            if (whereCondition.Length > 0)
                query += "WHERE "+whereCondition;
            if (IsOracle())
                query += (whereCondition.Length > 0 ? "\r\nAND " : "WHERE ")+joinCondition;
            return query;
        }

		public string MakeColumn(string name) { 
			return (IsOracle()) ? "\""+name+"\"" : name;
        }

        /// <summary>
        /// Outer double or single quotes are stripped first. Oracle keeps the part before any space
        /// or "T", using yyyy-MM-dd when "T" sits past position 6 and the OracleDate format
        /// otherwise. SQL Server 2000 with a dashed value drops the time and pads month and day, so
        /// a YYYY-M-D value becomes 'YYYYMMDD'.
        /// </summary>
        public string MakeDateValue(string val) {
            val = val.Trim('"', '\'');
            if (IsOracle()) {
                string[] date = val.Split(' ', 'T');
                if (val.IndexOf("T") > 6) {
                    return "TO_CHAR(TO_DATE('"+date[0]+"','yyyy-MM-dd'))";
                }
                return "TO_CHAR(" + OracleDate("'"+date[0]+"'") + ")";
            } else if (IsSQL2000() && val.IndexOf('-') > 0) {
                string[] date = val.Split('T')[0].Split('-');
                val = date[0]+date[1].PadLeft(2, '0')+date[2].PadLeft(2, '0');
                date = val.Split('T');
                val = date[0];
            }
            return "'" + val + "'";
        }

		/// <summary>
		/// Prefix for string constants: "N" marks Unicode literals on non-Oracle providers unless
		/// DalConstants.RemoveUnicodePrefix is set.
		/// </summary>
		internal string StringConstantPrefix { get {
			return (IsOracle() || DalConstants.RemoveUnicodePrefix) ? "" : "N";
		} }

		private const string strSortableDateFormat = "yyyy-MM-dd";

		private string[] OracleSplitDate(string val) { return val.Split(' ', 'T'); }
        /// <summary>
        /// The format mask is read through RegistryValue("OracleDateFormat"), with
        /// strSortableDateFormat passed to ReadString.
        /// </summary>
        private string OracleDate(string val) { return "TO_DATE("+val+",'" + new RegistryValue("OracleDateFormat").ReadString(strSortableDateFormat) + "')"; }

		private DBProvider m_provider;
		private string m_partner = "";
	}
}
