using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using garlaVik.EVRALIX.FenreTec;
namespace DalObjects
{
	/// <summary>
	/// Executes SQL commands against a database.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual), ComVisibleAttribute(true), Guid("033D6AF8-CB50-4979-96E6-A331EDC78450")]
	public class Executor
	{
		#region  Attributes

		private IDbConnection		m_Connection= null;
		private IDbTransaction		m_Trans		= null;
		protected CIXDatabase		m_cixdb		= null;
		protected DBCustom			m_custom	= new DBCustom();
		private string				m_strUser	= "";
		private string				m_strPassword="";
		private bool				m_fErrorAsXml=true;
		/// <summary>
		/// The command timeout is in seconds and applies to every command built after it is set.
		/// </summary>
		private int					m_timeout	= 600;
		private int					m_lastUpdated	= 0;
		protected bool				m_fForceCustomConnect = false;
		/// <summary>
		/// the custom connection string </summary>
		protected string			m_strCustomConnect = "";
		/// <summary>
		/// the SQL string that was passed to the driver, used for debugging only </summary>
		private string				m_strLastCommand = "";

		/// <summary>
		/// SqlLogFile object used as a static instance over all Executors </summary>
		protected static		LogFile m_outFile	= new LogFile("SqlLogFile",(new RegistryValue("SqlLogAppend").ReadBoolean(false)));
			
		/// <summary>
		/// static variables used for keeping track of which is the current string and the length of each column, per database 
		/// </summary>
		private static	string									lastConnect = null;
		/// <summary>
		/// Column lengths keyed by column IX_ID, valid only for the connect string held in
		/// lastConnect.
		/// </summary>
		private static	Hashtable				htColumns = new Hashtable();
		#endregion
		/// <summary>
		///  Builds a new SQL bridge </summary>
		public Executor()
		{
		}
		/// <summary>
		///  Builds a new SQL bridge to a specific database </summary>
		/// <param name="cixdb"> database to be accessed </param>
		public Executor(CIXDatabase cixdb)
		{
			Init(cixdb);
		}
		/// <summary>
		///  Initializes an SQL-bridge to a new database </summary>
		/// <param name="cixdb"> database to be accessed </param>
		public void Init(CIXDatabase cixdb)
		{
			m_cixdb				= cixdb;
			m_custom.ProviderString	=  cixdb.Provider;
			m_custom.Partner	= cixdb.MetaPartner;
			try
			{
				// A null User throws here and is caught, leaving the credentials empty. Empty
				// credentials make ConnectString use a trusted connection where the provider
				// supports it.
				if (!cixdb.User.Equals(""))
				{
					m_strUser		= cixdb.User;
					m_strPassword	= cixdb.Password;
				}
			}
			catch { Console.WriteLine("Database " + cixdb.IX_Name +" doesn't contain logon information"); }
		}
		/// <summary>
		///  Builds a new SQL bridge to a specific database with a new user</summary>
		/// <param name="cixdb"> database to be accessed </param>
		/// <param name="user"> user id to be used </param>
		public Executor(CIXDatabase cixdb, string user)
		{
			// This constructor and the next do not call Init, so m_custom keeps its default
			// provider and partner.
			m_cixdb	= cixdb;
			m_strUser	= user;
		}
		/// <summary>
		///  Builds a new SQL bridge to a specific database with a new user with a password </summary>
		/// <param name="cixdb"> database to be accessed </param>
		/// <param name="user">user id to be used </param>
		/// <param name="password"> password to be used </param>
		public Executor(CIXDatabase cixdb, string user, string password)
		{
			m_cixdb		= cixdb;
			m_strUser	= user;
			m_strPassword	= password;
		}
		/// <summary>
		///  Executes an SQL command </summary>
		/// <param name="SQLstmt"> SQL string </param>
		/// <returns> data reader that can be used for retrieving contents </returns>
		public IDataReader Execute(string SQLstmt)
		{
			return Command(SQLstmt).ExecuteReader();

		}
		/// <summary>
		///  Executes an SQL command with parameters </summary>
		/// <param name="SQLstmt"> SQL string </param>
		/// <param name="Params"> parameters </param>
		/// <returns> data reader that can be used for retrieving contents </returns>
		public IDataReader Execute(string SQLstmt, params object[] Params)
		{
			return Command(SQLstmt, Params).ExecuteReader();
		}
		/// <summary>
		///  Executes an SQL command with parameters </summary>
		/// <param name="SQLstmt"> SQL string or stored procedure name </param>
		/// <param name="Params"> parameters </param>
		/// <param name="isStoredProcedure"> if stored procedure </param>
		/// <returns> data reader that can be used for retrieving contents </returns>
		public IDataReader Execute(string SQLstmt, object[] Params, bool isStoredProcedure)
		{
			return Command(SQLstmt, Params, isStoredProcedure?CommandType.StoredProcedure:CommandType.Text).ExecuteReader();
		}
		/// <summary>
		///  Opens a connection to the database </summary>
		public void Open()
		{
			m_Connection = m_custom.Connection(ConnectString);
			m_Connection.Open();
			// DATEFIRST is a per-session setting, so it is set right after each Open, and only on
			// non-Oracle databases for this partner. Without it, weekday numbering follows the
			// server default.
			if (!m_custom.IsOracle() && m_cixdb.MetaPartner.Equals("Visma"))
			{
				IDbCommand cmd = m_Connection.CreateCommand();
				cmd.CommandText="SET DATEFIRST 1";
				cmd.ExecuteNonQuery();
				cmd.Dispose();
			}
		}
		/// <summary>
		///  Closes a connection to the database </summary>
		public void Close()
		{
			if ( m_Connection != null && m_Connection.State == System.Data.ConnectionState.Open)
                m_Connection.Close();
			m_Connection = null;
		}

		#region " Command preparation "
		/// <summary>
		/// Executes a batch of SQL commands and creates a reader for the last statement only
		/// </summary>
		/// <param name="SQLstmts"> array of statements to be executed as a database batch </param>
		public IDataReader Execute(CommandPart[] SQLstmts)
		{
			// Every statement except the last runs as a non-query, and only the last returns a
			// reader. At least one statement is required, because an empty array fails on the
			// index.
			m_outFile.WriteHeader(GetConnectString(true));
			// Set before connecting, so that a failed connection's error names the statement.
			m_strLastCommand = SQLstmts[SQLstmts.Length-1].Statement;
			if (m_Connection == null)
				Open();
			IDbCommand cmd= null;
			for (int i=0; i< SQLstmts.Length - 1; i++)
			{
				cmd = Command(SQLstmts[i]);
				try{ cmd.ExecuteNonQuery(); }
				catch (System.Data.SqlClient.SqlException e)
				{
					// SQL Server error 207 (invalid column name) on a preceding statement is
					// skipped and logged only when the registry value ShowInvalidColumns is false.
					// Its default of true rethrows, as do all other errors.
					if (e.Number == 207)
					{
						if (new RegistryValue("ShowInvalidColumns").ReadBoolean(true))
							throw e;
						else m_outFile.WriteComment("Invalid column");
					}
					else throw e;
				}
			}
			cmd = Command(SQLstmts[SQLstmts.Length-1]);
			cmd.CommandTimeout = m_timeout;
			return cmd.ExecuteReader();
		}

		/// <summary>
		/// Prepares an SQL command based on the given parameters
		/// </summary>
		/// <param name="cmdPart"> SQL command with parameters </param>
		/// <returns> command object to be executed </returns>
		private IDbCommand Command(CommandPart cmdPart)
		{
			return Command(cmdPart.Statement, cmdPart.Parameters, cmdPart.CmdType);
		}
		/// <summary>
		/// Prepares an SQL command without parameters
		/// </summary>
		/// <param name="SQLstmt"> SQL string </param>
		/// <returns> command object to be executed </returns>
		private IDbCommand Command(string SQLstmt)
		{
			return Command(SQLstmt, null, CommandType.Text);
		}
		/// <summary>
		/// Prepares an SQL command with a parameter array
		/// </summary>
		/// <param name="SQLstmt"> SQL string with upto parameters</param>
		/// <param name="Params"> parameter array </param>
		/// <returns> command object to be executed</returns>
		private IDbCommand Command(string SQLstmt, object[] Params)
		{
			return Command(SQLstmt, Params, CommandType.Text);
		}
		/// <summary>
		/// Prepares an SQL command with a parameter array, possibly also as a stored procedure
		/// </summary>
		/// <param name="SQLstmt"> SQL string with upto parameters</param>
		/// <param name="Params"> parameter array </param>
		/// <param name="cmdType"> type of command </param>
		/// <returns> command object to be executed</returns>
		private IDbCommand Command(string SQLstmt, object[] Params, CommandType cmdType)
		{
			m_outFile.WriteHeader(GetConnectString(true));
			m_outFile.WriteLog(SQLstmt);
			// Set before connecting, so that a failed connection's error names the statement.
			m_strLastCommand = SQLstmt;

			if (m_Connection == null)
				Open();

			IDbCommand cmd= null;
			// Binding is done by m_custom so that parameter names and types match the provider.
			if (Params == null || Params.Length==0)
				cmd = m_custom.Command(SQLstmt, m_Connection, m_Trans);
			else
			{
				int i=0;
				cmd = m_custom.Command(SQLstmt, m_Connection, m_Trans);
				string paramName;
				foreach (object obj in Params)
				{
					// Names are positional from 0. An @DATE@ marker is replaced in the SQL text by
					// the provider's date expression and binds no parameter, but i still advances,
					// so the next value keeps the name of its own position. ToString is called on
					// every element, so elements must not be null.
					paramName = ParamName(i);
					if (obj.ToString().Equals("@DATE@")) // should get the current date
						cmd.CommandText = cmd.CommandText.Replace(paramName, m_custom.GetDate(true));
					else if (m_custom.IsSybase() && obj.GetType().FullName == "System.Byte[]")
						m_custom.AddParam(paramName, obj, ColType.ctBinary, ref cmd);
					else
						m_custom.AddParam(paramName, obj, ColType.ctString, ref cmd);
					m_outFile.WriteComment(paramName + ": " + obj.ToString());
					i++;
				}
			}
			cmd.CommandTimeout = m_timeout;
			cmd.CommandType = cmdType;
			return cmd;
		}
		#endregion
		#region " Special queries "
		/// <summary>
		///  Executes an SQL command with no parameters and returns number of rows affected </summary>
		/// <param name="SQLstmt"> SQL string to be executed</param>
		/// <returns> number of rows affected</returns>
		public int ExecuteNonQuery(string SQLstmt)
		{
			return Command(SQLstmt).ExecuteNonQuery();
		}
		/// <summary>
		///  Executes an SQL command with parameters and returns number of rows affected </summary>
		/// <param name="SQLstmt"> SQL string to be executed</param>
		/// <param name="Params"> array of parameters </param>
		/// <returns> number of rows affected</returns>
		public int ExecuteNonQuery(string SQLstmt, object[] Params)
		{
			// A null Params uses the parameterless path. An empty array also ends up binding
			// nothing inside Command.
			return (Params==null) ? Command(SQLstmt).ExecuteNonQuery() : Command(SQLstmt, Params).ExecuteNonQuery() ;
		}
		/// <summary>
		///  Executes an SQL command with parameters and returns number of rows affected </summary>
		/// <param name="SQLstmt"> SQL string to be executed</param>
		/// <param name="Params"> array of parameters </param>
		/// <param name="cmdType"> type of query to be executed, usually for stored procedures </param>
		/// <returns> number of rows affected</returns>
		public int ExecuteNonQuery(string SQLstmt, object[] Params, CommandType cmdType)
		{
			return Command(SQLstmt, Params,cmdType).ExecuteNonQuery();
		}
		/// <summary>
		///  Executes an SQL insert command with no parameters and returns the ID field of inserted record </summary>
		/// <param name="SQLstmt"> SQL string to be executed</param>
		/// <returns> SQL server auto number identity attribute </returns>
		public object ExecuteIdentity(string SQLstmt)
		{
			return ExecuteIdentity(SQLstmt, null);
		}
		/// <summary>
		///  Executes an SQL insert command with parameters and returns the ID field of inserted record </summary>
		/// <param name="SQLstmt"> SQL string to be executed</param>
		/// <param name="Params"> array of parameters </param>
		/// <returns> SQL server auto number identity attribute </returns>
		public object ExecuteIdentity(string SQLstmt, object[] Params)
		{
			m_strLastCommand = SQLstmt;
			IDbCommand cmd;
			if (Params==null)
				cmd = Command(SQLstmt);
			else
				cmd = Command(SQLstmt, Params);
			cmd.ExecuteNonQuery();
			// The identity query reuses the insert's command object, so it runs on the same
			// connection session that performed the insert. The parameters stay attached but are
			// not referenced by the SELECT.
			cmd.CommandText = "SELECT @@IDENTITY as NewId";
			return cmd.ExecuteScalar();
		}
		/// <summary>
		///  Executes an SQL command with no parameters and returns first field for first row </summary>
		/// <param name="SQLstmt"> SQL string to be executed</param>
		public object ExecuteObject(string SQLstmt)
		{
			return ExecuteObject(SQLstmt, null);
		}
		/// <summary>
		///  Executes an SQL command with parameters and returns first field for first row </summary>
		/// <param name="SQLstmt"> SQL string to be executed</param>
		/// <param name="Params"> array of parameters </param>
		public object ExecuteObject(string SQLstmt, object[] Params)
		{
			m_strLastCommand = SQLstmt;
			IDbCommand cmd;
			if (Params==null)
				cmd = Command(SQLstmt);
			else
				cmd = Command(SQLstmt, Params);
			return cmd.ExecuteScalar();
		}
		/// <summary>
		///  Checks if a table exists </summary>
		/// <param name="owner"> owner identifier – empty if no owner </param>
		public bool HasTable(string owner, string tableName)
		{
			try
			{
				// Any exception counts as "table absent".
				if (ExecuteNonQuery(m_custom.HasTable(owner, tableName))>0)
					return true;
			}
			catch {}
			return false;
		}
		/// <summary>
		///  Counts the number of records in a table </summary>
		/// <param name="ownerPrefix"> owner identifier – empty if no owner </param>
		public int CountRecords(string ownerPrefix, string tableName)
		{
			return CountRecords(ownerPrefix, tableName, "");
		}
		/// <summary>
		///  Counts the number of records in a table </summary>
		/// <param name="ownerPrefix"> owner identifier – empty if no owner </param>
		/// <param name="values"> container of keys and corresponding values </param>
		public int CountRecords(string ownerPrefix, string tableName, ValueList values)
		{
			return CountRecords(ownerPrefix, tableName, values.SQLCondition(m_custom));
		}
		/// <summary>
		///  Counts the number of records in a table </summary>
		/// <param name="ownerPrefix"> owner identifier – empty if no owner </param>
		/// <param name="condition"> condition string to be included as where clause </param>
		public int CountRecords(string ownerPrefix, string tableName, string condition)
		{
			// ownerPrefix is concatenated directly, so it must carry its own separator, e.g.
			// "dbo." + "T" gives "dbo.T". A blank condition adds no WHERE clause.
			string cmd = "SELECT COUNT(*) FROM " + ownerPrefix + tableName;
			if (condition != null && condition.Trim().Length > 0)
				cmd += " WHERE " + condition;
			object res = ExecuteObject(cmd);
			return Convert.ToInt32(res);
		}

		/// <summary>
		///  Deletes records in a table </summary>
		/// <param name="ownerPrefix"> owner identifier – empty if no owner </param>
		/// <param name="values"> container of keys and corresponding values </param>
		public string DeleteRecords(string ownerPrefix, string tableName, ValueList values)
		{
			// Errors come back as localized text through ExecuteToString rather than as
			// exceptions.
			string stmt = "DELETE FROM " + ownerPrefix + tableName + " WHERE " + values.SQLCondition(m_custom);
			return ExecuteToString(stmt);
		}
		#endregion
		#region " Inserts and Updates for IFS "
        /// <summary>
        /// Returns the package (stored procedure) which shall be called when creating a new IFS fact
        /// </summary>
        /// <param name="fCusInvoice">true if customer invoice fact</param>
        internal string IFSPackage(bool fCusInvoice)
        {
            return fCusInvoice ? "CUS_INVO_STAT_BUDGET_API" : "BUDGET_PERIOD_AMOUNT_API";
        }
        /// <summary>
        /// Update of an IFS measure as a stored procedure call
        /// </summary>
        internal void IFSUpdate(ValueList selectValues, string measureName, object newVal, bool fCusInvoice)
        {
            OleDbCommand oc = null;
            // The direct Save_Period_Value call is used only for non-customer-invoice facts when a
            // table owner is configured. Every other case reads the row keys and calls Modify__.
            if (!fCusInvoice && DalConstants.IXTablesOwner.Length > 0)
            {
                oc = (OleDbCommand)m_custom.Command(DalConstants.IXTablesPrefix + "GL_BUDGET_INTERFACE_API.Save_Period_Value", m_Connection, m_Trans);
                oc.CommandType = CommandType.StoredProcedure;
                oc.Parameters.Add(new OleDbParameter(":company_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["COMPANY"]));
                oc.Parameters.Add(new OleDbParameter(":year_", OleDbType.Integer, 1, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["BUDGET_YEAR"]));
                oc.Parameters.Add(new OleDbParameter(":period_", OleDbType.Integer, 1, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["BUDGET_PERIOD"]));
                oc.Parameters.Add(new OleDbParameter(":version_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["BUDGET_VERSION"]));
                oc.Parameters.Add(new OleDbParameter(":account_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["ACCOUNT"]));
                oc.Parameters.Add(new OleDbParameter(":code_b_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["CODE_B"]));
                oc.Parameters.Add(new OleDbParameter(":code_c_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["CODE_C"]));
                oc.Parameters.Add(new OleDbParameter(":code_d_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["CODE_D"]));
                oc.Parameters.Add(new OleDbParameter(":code_e_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["CODE_E"]));
                oc.Parameters.Add(new OleDbParameter(":code_f_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["CODE_F"]));
                oc.Parameters.Add(new OleDbParameter(":code_g_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["CODE_G"]));
                oc.Parameters.Add(new OleDbParameter(":code_h_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["CODE_H"]));
                oc.Parameters.Add(new OleDbParameter(":code_i_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["CODE_I"]));
                oc.Parameters.Add(new OleDbParameter(":code_j_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, selectValues["CODE_J"]));
                oc.Parameters.Add(new OleDbParameter(":name_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, measureName));
                oc.Parameters.Add(new OleDbParameter(":value_", OleDbType.Double, 1, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, newVal));
                // The logged call uses ':' and ';' in place of the control separators, so the log
                // line stays readable.
                m_strLastCommand = string.Format("CALL {0}('{1}')", oc.CommandText, measureName + ":" + newVal + ";");
                m_outFile.WriteLog(m_strLastCommand);
                oc.ExecuteNonQuery();
                return;
            }
            // Customer invoice rows are addressed by ROWID plus ROWVERSION rendered as text; the
            // other table uses OBJID and OBJVERSION.
            String keyCols = fCusInvoice ? "ROWID,ltrim(lpad(to_char(ROWVERSION,'YYYYMMDDHH24MISS'),2000))" : "OBJID,OBJVERSION";
            string table =fCusInvoice ? "CUS_INVO_STAT_BUDGET_TAB" : "BUDGET_PERIOD_AMOUNT";
            // The caller's ValueList loses YEAR_PERIOD_KEY here, so the key is absent from the
            // WHERE clause and from the list after this call.
            selectValues.RemoveValue("YEAR_PERIOD_KEY");
            string stmt = "SELECT " + keyCols + " FROM " + DalConstants.PartnerTablesPrefix + table + " WHERE " + selectValues.SQLCondition(Custom);
            IDataReader reader = Execute(stmt);
            object objid = "", objversion="";
            // When no row matches, objid and objversion stay empty strings and Modify__ is still
            // called with them.
            if (reader.Read())
            {
                objid = reader.GetValue(0).ToString();
                objversion = reader.GetValue(1).ToString();
            }
            // The reader must be closed before the next command runs on the same connection.
            reader.Close();
            oc = (OleDbCommand)m_custom.Command(IFSPackage(fCusInvoice) + ".Modify__", m_Connection, m_Trans);
            oc.CommandType = CommandType.StoredProcedure;
            oc.Parameters.Add(new OleDbParameter(":info_", OleDbType.VarChar, 2000, ParameterDirection.Output, true, 0, 0, "", DataRowVersion.Default, null));
            oc.Parameters.Add(new OleDbParameter(":objid_", OleDbType.VarChar, 2000, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Default, objid));
            oc.Parameters.Add(new OleDbParameter(":objversion_", OleDbType.VarChar, 2000, ParameterDirection.InputOutput, true, 0, 0, "", DataRowVersion.Default, objversion));
            oc.Parameters.Add(new OleDbParameter(":attr_", OleDbType.VarChar, 2000, ParameterDirection.InputOutput, false, 0, 0, "", DataRowVersion.Default, 
                measureName + "\u001F" + newVal + "\u001E"));
            oc.Parameters.Add(new OleDbParameter(":action_", "DO"));
            m_strLastCommand = string.Format("CALL {0}('{1}')", oc.CommandText, measureName + ":" + newVal + ";");
            m_outFile.WriteLog(m_strLastCommand);
            oc.ExecuteNonQuery();
            object info = oc.Parameters[":info_"].Value;
            objid = oc.Parameters[":objid_"].Value;
            objversion = oc.Parameters[":objversion_"].Value;
        }
		#endregion
        #region " Inserts and Updates for Finance "
		/// <summary>
		/// Inserts a new row into the table of a dimension
		/// </summary>
		/// <returns>ID of newly created row, in the case of ER it is the sotrId of the last posting created</returns>
		public object Insert(Dimension dim, string idcolName, EIXDataType type, ValueList values)
		{
			m_outFile.WriteHeader(GetConnectString(true));
			IFSFactType ift = dim.IFSFact;
			if (m_Connection == null)
				Open();
			if (ift != IFSFactType.No)
			{
                bool fCusInvoice = ift == IFSFactType.CusInvoice;
                OleDbCommand oc = (OleDbCommand)m_custom.Command(IFSPackage(fCusInvoice) + ".New__", m_Connection, m_Trans);
				oc.CommandType = CommandType.StoredProcedure;
				oc.Parameters.Add(new OleDbParameter(":info_", OleDbType.VarChar, 2000, ParameterDirection.Output, true, 0, 0, "", DataRowVersion.Default, null));
				oc.Parameters.Add(new OleDbParameter(":objid_", OleDbType.VarChar, 2000, ParameterDirection.Output, true, 0, 0, "", DataRowVersion.Default, null));
				oc.Parameters.Add(new OleDbParameter(":objversion_", OleDbType.VarChar, 2000, ParameterDirection.Output, true, 0, 0, "", DataRowVersion.Default, null));
                oc.Parameters.Add(new OleDbParameter(":attr_", OleDbType.VarChar, 2000, ParameterDirection.InputOutput, false, 0, 0, "", DataRowVersion.Default, 
                    values.IFSAttrs('\u001F', '\u001E', fCusInvoice)));
				oc.Parameters.Add(new OleDbParameter(":action_", "DO"));
                // IFSAttrs is called twice: once with the control separators for the procedure and
                // once with ':' and ';' for the log.
                m_strLastCommand = string.Format("CALL {0}('{1}')", oc.CommandText, values.IFSAttrs(':', ';', fCusInvoice));
                m_outFile.WriteLog(m_strLastCommand);
				oc.ExecuteNonQuery();
				object info = oc.Parameters[":info_"].Value;
				object objid = oc.Parameters[":objid_"].Value;
				object objversion = oc.Parameters[":objversion_"].Value;
				object attr = oc.Parameters[":attr_"].Value;	// this now contains all new inserted information
				if (objid != null) m_outFile.WriteComment("--> " + objid.ToString());
				return objid;
			}
			if (dim.IsERFact)
			{
				// first, find out the "Currency Type" from the combination of transaction type and account
				SqlCommand oc = (SqlCommand)m_custom.Command("GetCurtId", m_Connection, m_Trans);
				oc.CommandType = CommandType.StoredProcedure;
				oc.Parameters.Add(new SqlParameter("@p_sotrTrtpId", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values["trtpId"]));
				oc.Parameters.Add(new SqlParameter("@p_sotrAccoId", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values["accoId"]));
				oc.Parameters.Add(new SqlParameter("@p_idCurt", SqlDbType.Int, 1, ParameterDirection.Output, true, 0,0, "", DataRowVersion.Default, null));
				m_strLastCommand = string.Format("CALL {0}({1},{2})", oc.CommandText, values["trtpId"], values["accoId"]);
				m_outFile.WriteLog(m_strLastCommand);
				oc.ExecuteNonQuery();
				int idCurt = Convert.ToInt32(oc.Parameters["@p_idCurt"].Value); // identify currency type 1 = domestic, 2 = foreign
				// The same command object is reused for FormTransInsert, so both calls share the
				// connection and any open transaction.
				oc.Parameters.Clear();
	
				oc.CommandText = "FormTransInsert";
				oc.Parameters.Add(new SqlParameter("@p_fERWeb", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, 0));
				oc.Parameters.Add(new SqlParameter("@p_forpId", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, DBNull.Value));
				oc.Parameters.Add(new SqlParameter("@p_formId", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, DBNull.Value));
				oc.Parameters.Add(new SqlParameter("@p_trctId", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values["trctId"]));
				oc.Parameters.Add(new SqlParameter("@p_trtpId", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values["trtpId"]));
				oc.Parameters.Add(new SqlParameter("@p_pdefId", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values["pdefId"]));
				oc.Parameters.Add(new SqlParameter("@p_accoId", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values["accoId"]));
				oc.Parameters.Add(new SqlParameter("@p_unitId", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values["unitId"]));
				oc.Parameters.Add(new SqlParameter("@p_unitIdCorr", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERAttr("unitIdCorr")));
				oc.Parameters.Add(new SqlParameter("@p_unitIdRep", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERAttr("unitIdRep")));
				oc.Parameters.Add(new SqlParameter("@p_dim1Id", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERAttr("dim1Id")));
				oc.Parameters.Add(new SqlParameter("@p_dim1IdCorr", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERAttr("dim1IdCorr")));
				oc.Parameters.Add(new SqlParameter("@p_dim2Id", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERAttr("dim2Id")));
				oc.Parameters.Add(new SqlParameter("@p_dim3Id", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERAttr("dim3Id")));
				oc.Parameters.Add(new SqlParameter("@p_dim4Id", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERAttr("dim4Id")));
				oc.Parameters.Add(new SqlParameter("@p_curcId", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERAttr("curcId")));
				oc.Parameters.Add(new SqlParameter("@p_sotrRef", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERAttr("sotrRef")));
				oc.Parameters.Add(new SqlParameter("@p_sotrAmount", SqlDbType.Float, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERAttr("sotrAmount")));
				oc.Parameters.Add(new SqlParameter("@p_curcId2", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERAttr("curcId2")));
				oc.Parameters.Add(new SqlParameter("@p_sotrAmount2", SqlDbType.Float, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERAttr("sotrAmount2")));
				oc.Parameters.Add(new SqlParameter("@p_sotrTxt", SqlDbType.VarChar, 255, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERTextAttr));
				oc.Parameters.Add(new SqlParameter("@p_eusrId", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERAttr("eusrId", 1))); // default = 1
				oc.Parameters.Add(new SqlParameter("@p_ColsToUpdate", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, values.ERColToUpdate));
				oc.Parameters.Add(new SqlParameter("@p_curtId", SqlDbType.Int, 1, ParameterDirection.Input, true, 0,0, "", DataRowVersion.Default, idCurt));
				oc.Parameters.Add(new SqlParameter("@p_sotrId", SqlDbType.Int, 1, ParameterDirection.Output, true, 0,0, "", DataRowVersion.Default, DBNull.Value));
				m_strLastCommand = string.Format("CALL {0}({1})", oc.CommandText, string.Join(",", values.StringValues));
				m_outFile.WriteLog(m_strLastCommand);
				oc.ExecuteNonQuery();
				// The posting id comes from the procedure's output parameter instead of an
				// identity query.
				return oc.Parameters["@p_sotrId"].Value;		// this is different for ERs since it is impossible to get the Id of the last created posting
			}
			if (m_Connection == null)
				Open();

			string strGUID = null;
			StringCollection colValues = new StringCollection();
			object autoKey=null;
			foreach (object o in values.Keys)
			{
				switch (values[o].ToString())
				{
					case "@DATE@":
						colValues.Add(m_custom.GetDate(true));
						break;
					case "@GUID@":
						Guid key = Guid.NewGuid();
						strGUID = key.ToString().ToUpper();
						colValues.Add("'" + strGUID + "'");
						break;
					case "@AUTO@":
						autoKey = o;
						break;
					default:
						// Bind names are numbered by colValues.Count, so inline @DATE@ and @GUID@
						// columns use up a number too; the binding loop below advances its index
						// for every key, which keeps the two numberings aligned.
						colValues.Add(ParamName(colValues.Count, values.GetType(o.ToString())));
						break;
				}
			}
			// The @AUTO@ column is removed after the loop rather than inside it, because the loop
			// is enumerating values.Keys. Only the last @AUTO@ key seen is removed, so at most one
			// column may carry it.
			if (autoKey != null)
				values.RemoveValue(autoKey.ToString());
			// cols and vals are joined by position, so values.Keys must enumerate in the same
			// order here as in the loop above.
			string[] cols = new string[values.Count]; 
			values.Keys.CopyTo(cols, 0);
			string[] vals = new String[colValues.Count];
			colValues.CopyTo(vals, 0);
			
			// For Oracle, the column that is an auto-number must be retrieved from the insert command using a "RETURNING" clause			
			string idRef="";
			if (m_custom.IsOracle())
				idRef = ":idcol";

			// RETURNING is added only on Oracle and only when an id column is named; an empty
			// idcolName produces a plain INSERT.
			bool fOracleInsert = idRef.Length > 0 && idcolName.Length > 0;
			m_strLastCommand ="INSERT INTO " + dim.PrefixedTableName + " (" + string.Join(",", cols)
				+ ") VALUES (" + string.Join(",", vals) + (fOracleInsert ? ") RETURNING " + idcolName + " INTO " + idRef : ")");
			m_outFile.WriteLog(m_strLastCommand);
			IDbCommand cmd = m_custom.Command(m_strLastCommand, m_Connection, m_Trans);
			int index = 0;
			foreach (object o in values.Keys)
			{
				string val = values[o].ToString();
				ColType ct = values.GetType(o.ToString());
				// @DATE@ and @GUID@ are already written into the statement text, so no parameter
				// is bound for them, but index still advances so later names match the VALUES
				// list.
				if (!val.Equals("@DATE@") && ! val.Equals("@GUID@"))
					m_custom.AddParam(ParamName(index, ct), values[o], ct, ref cmd);
				m_outFile.WriteComment(ParamName(index, ct) + ": " + (values[o] == DBNull.Value ? "<NULL>" : val));
				index++;
			}
			// The output parameter must be bound under the same name as the INTO target in the
			// statement. Float and Double both map to OleDbType.Double, and anything not numeric
			// comes back as VarChar(250).
			if (fOracleInsert)
			{
				OleDbParameter oid = null;
				switch (type)
				{
					case EIXDataType.Int: oid = ((OleDbCommand)cmd).Parameters.Add(idRef, OleDbType.Integer, 1); break;
					case EIXDataType.Float: oid = ((OleDbCommand)cmd).Parameters.Add(idRef, OleDbType.Double, 1); break;
					case EIXDataType.Double: oid = ((OleDbCommand)cmd).Parameters.Add(idRef, OleDbType.Double, 1); break;
					default: oid = ((OleDbCommand)cmd).Parameters.Add(idRef, OleDbType.VarChar, 250); break;
				}
				oid.Direction = ParameterDirection.Output;
			}
			cmd.CommandTimeout = m_timeout;
			cmd.ExecuteNonQuery();
			// With no id column and no inserted values there is nothing to report, so null is
			// returned without querying.
			if (idcolName.Length == 0 && values.Count == 0) return null;
			// The returned id is chosen in order: a GUID generated above, then whatever values
			// holds for idcolName, then the Oracle RETURNING output, then a Sybase lookup, then
			// @@IDENTITY.
			object auto = (strGUID==null) ? values[idcolName] :	strGUID.ToString();
			if (fOracleInsert) 
				auto = ((OleDbCommand)cmd).Parameters[idRef].Value;
			else if (auto == null)
			{
				if (m_custom.IsSybase())
				{
					// A failed Sybase lookup is swallowed, so auto stays null and the @@IDENTITY
					// query below is tried next.
					try
					{
						cmd.CommandText = "SELECT " + idcolName + " FROM " + 
							dim.TableRef.IX_Name + " WHERE hiddenid=@@IDENTITY";
						auto = cmd.ExecuteScalar();
					}
					catch { }
				}
				if (auto == null)
				{
					if (!m_custom.IsOracle())
						cmd.CommandText = "SELECT @@IDENTITY as NewId";
					auto = cmd.ExecuteScalar();
				}
			}
			if (auto != null) m_outFile.WriteComment("--> " + auto.ToString());
			return auto;
		}
		#endregion
		#region " Handling errors "

		/// <summary>
		/// Tries to make an XML string representation of an SQL Exception
		/// </summary>
		/// <param name="except"> the except parameter </param>
		/// <returns> error string </returns>
		public string ExceptionXml(SqlException except)
		{
			return ExceptionXml(except, m_strLastCommand);
		}
		/// <summary>
		/// Tries to make an XML string representation of an SQL Exception
		/// </summary>
		/// <param name="except"> the except parameter </param>
		/// <param name="stmt"> the SQL string executed </param>
		/// <returns> error string </returns>
		public string ExceptionXml(SqlException except, string stmt)
		{
			return ExceptionXml(except, stmt, null);
		}
		/// <summary>
		/// Tries to make an XML string representation of an SQL Exception
		/// </summary>
		/// <param name="except"> the except parameter </param>
		/// <param name="stmt"> the SQL string executed </param>
		/// <param name="Params"> the parameters included in stmt (if command object were used) </param>
		/// <returns> error string </returns>
		public string ExceptionXml(SqlException except, string stmt, object[] Params)
		{
			string res = "";
			// SetAttribute escapes the message and statement, and null Params elements would fail
			// in ToString. The result is also written to the log header.
			if (m_fErrorAsXml)	// Generate XML string containing the error components (will only be valid XML if single line)
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("error"));
				doc.DocumentElement.SetAttribute("source",except.Source);
				doc.DocumentElement.SetAttribute("server",except.Server);
				doc.DocumentElement.SetAttribute("message",except.Message);
				if (stmt != null && !stmt.Equals(""))
					doc.DocumentElement.SetAttribute("stmt", stmt);
				doc.DocumentElement.SetAttribute("number", Convert.ToString(except.Number));
				if (Params != null)
				{
					ArrayList par = new ArrayList();
					foreach (object o in Params) 
						par.Add(o.ToString());
					doc.DocumentElement.SetAttribute("params",string.Join(", ", (string[])par.ToArray(typeof(string))));
				}
				res = doc.InnerXml;
			}
			else // return plain string instead
				res = DalConstants.TermFormat("ERROR") + " - " + except.Message; 
			m_outFile.WriteHeader(res);
			return res;
		}
		/// <summary>
		/// Tries to make an XML string representation of an OleDb Exception
		/// </summary>
		/// <param name="except"> the except parameter </param>
		/// <returns> error string </returns>
		public string ExceptionXml(OleDbException except)
		{
			return ExceptionXml(except, m_strLastCommand);
		}
		/// <summary>
		/// Tries to make an XML string representation of an OleDb Exception
		/// </summary>
		/// <param name="except"> the except parameter </param>
		/// <param name="stmt"> the SQL string executed </param>
		/// <returns> error string </returns>
		public string ExceptionXml(OleDbException except, string stmt)
		{
			return ExceptionXml(except, stmt, null);
		}
		/// <summary>
		/// Tries to make an XML string representation of an OleDb Exception
		/// </summary>
		/// <param name="except"> the except parameter </param>
		/// <param name="stmt"> the SQL string executed </param>
		/// <param name="Params"> the parameters included in stmt (if command object were used) </param>
		/// <returns> error string </returns>
		public string ExceptionXml(OleDbException except, string stmt, object[] Params)
		{
			string res = "";
			if (m_fErrorAsXml)	// Generate XML string containing the error components (will only be valid XML if single line)
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("error"));
				doc.DocumentElement.SetAttribute("source",except.Source);
				doc.DocumentElement.SetAttribute("message",except.Message);
				if (stmt != null && !stmt.Equals(""))
					doc.DocumentElement.SetAttribute("stmt", stmt);
				// OleDbException has no server or number, so ErrorCode is reported as the number.
				doc.DocumentElement.SetAttribute("number", Convert.ToString(except.ErrorCode));
				if (Params != null)
				{
					ArrayList par = new ArrayList();
					foreach (object o in Params) 
						par.Add(o.ToString());
					doc.DocumentElement.SetAttribute("params",string.Join(", ", (string[])par.ToArray(typeof(string))));
				}
				res = doc.InnerXml;
			}
			else // return plain string instead
				res = DalConstants.TermFormat("ERROR") + " - " + except.Message; 
			m_outFile.WriteHeader(res);
			return res;
		}
		/// <summary>
		/// Tries to make an XML string representation of an Exception
		/// </summary>
		/// <param name="except"> the except parameter </param>
		/// <returns> error string </returns>
		public string ExceptionXml(Exception except)
		{
			string res = "";
			if (m_fErrorAsXml)	// Generate XML string containing the error components (will only be valid XML if single line)
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateElement("error"));
				doc.DocumentElement.SetAttribute("source",except.Source);
				doc.DocumentElement.SetAttribute("message",except.Message);
				// The generic form records the exception type and never includes the statement.
				doc.DocumentElement.SetAttribute("type", except.GetType().ToString());
				res = doc.InnerXml;
			}
			else // return plain string instead
				res = DalConstants.TermFormat("ERROR") + " - " + except.Message; 
			m_outFile.WriteHeader(res);
			return res;
		}
		#endregion
		#region " Query of number of updated records "

		/// <summary>
		///  Executes an SQL command with no parameters and returns a string representation of the result</summary>
		/// <param name="stmt"> SQL string to be executed</param>
		/// <returns> text formatted result (depends on language) containing number of records updated</returns>
		public string ExecuteToString(string stmt)
		{
			return ExecuteToString(stmt, null);
		}
		/// <summary>
		///  Executes an SQL command with parameters and returns a string representation of the result </summary>
		/// <param name="stmt"> SQL string to be executed</param>
		/// <param name="Params"> parameters </param>
		/// <returns> text formatted result (depends on language) containing number of records updated</returns>
		public string ExecuteToString(string stmt, params object[] Params)
		{
			string rs;
			try
			{
				// Every failure is returned as text rather than thrown, and LastUpdated is set to
				// -1. Zero rows gives a "!!! " prefixed message.
				m_lastUpdated = ExecuteNonQuery(stmt, Params);
				if (m_lastUpdated > 0)
					rs = DalConstants.TermFormat("RECORDS_UPDATED", m_lastUpdated.ToString());
				else
					rs = "!!! " + DalConstants.TermFormat("NO_RECORDS_UPDATED");
			}
			catch (SqlException e)
			{
				m_lastUpdated = -1;
				rs = ExceptionXml(e, stmt, Params);
			}
			catch (OleDbException e)
			{
				m_lastUpdated = -1;
				rs = ExceptionXml(e, stmt, Params);
			}
			catch (Exception e)
			{
				m_lastUpdated = -1;
				rs = ExceptionXml(e);
			}
			return rs;
		}
		#endregion
    	#region " Properties"

		public int Timeout
		{
			get{ return m_timeout;}
			set{ m_timeout=value;}
		}
		public int LastUpdated
		{
			get{ return m_lastUpdated;}
			set{ m_lastUpdated=value;}
		}

		public string ConnectString
		{
			get
			{
				// The custom string is used when forced or when no server is configured. Only the
				// SQL Server form gets ";Pooling=false" appended.
				if (m_fForceCustomConnect || m_cixdb.Server.Equals(""))
				{
					if (m_custom.IsOracle())
						return m_strCustomConnect; 
					if (m_custom.IsSybase())
						return m_strCustomConnect;
					else
						return m_strCustomConnect + ";Pooling=false";
				}
				else
				{
					string res;
					if (m_custom.IsOracle())
						return "Provider=OraOLEDB.Oracle.1;Data Source='" + m_cixdb.Identifier + "';User ID='" + m_strUser + "';Password='" + m_strPassword + "'";
					if (m_custom.IsSybase())
					{
						// Character Set=utf8 is added only when a user is given; an empty user
						// switches to a trusted connection.
						return "Provider=Sybase.ASEOLEDBProvider;Server Name='" + m_cixdb.Server + "';Initial Catalog='" + m_cixdb.Identifier 
							+ (m_strUser.Equals("") ? "';Trusted_Connection=yes" : "';User ID='" + m_strUser + "';Password='" + m_strPassword + "';Character Set=utf8");
					}
					// SQLServer (default connection type)
					res = "Data Source='" + m_cixdb.Server + "';Initial Catalog='" + m_cixdb.Identifier + "'";
					if (m_strUser.Equals(""))
						res += ";Trusted_Connection=yes";
					else
						res += ";User ID='" + m_strUser + "';Password='" + m_strPassword + "'";
					return res + ";Pooling=false";
				}
			}
			set
			{
				// A value starting with a tab is stored decrypted, with the tab removed first. The
				// provider checks below need m_custom.ProviderString to be set already, so Init
				// must run before this setter.
				m_strCustomConnect = value.StartsWith("\t") ? IXDal.EasyDecrypt(value.Remove(0, 1)) : value;
				int index = m_strCustomConnect.ToLower().IndexOf("provider");
				// Example: "Provider=X;Data Source=S" becomes "Data Source=S". If the provider
				// pair is the last one with no trailing ';', the string is cut there: "Data
				// Source=S;Provider=X" becomes "Data Source=S;".
				if (!m_custom.IsSybase() && !m_custom.IsOracle() && index >= 0)  // remove any OLEDB-providers, since this driver is for SQLServer
				{
					int endIndex = m_strCustomConnect.IndexOf(";", index);
					if (endIndex > index) 
						m_strCustomConnect = m_strCustomConnect.Remove(index, endIndex-index+1);
					else
						m_strCustomConnect = m_strCustomConnect.Substring(0, index);
				}
			}
		}
		/// <summary>
		/// Should different attributes be hidden, e.g. suppress password
		/// </summary>
		private string GetConnectString(bool fSuppressPassword)
		{
			string res= ConnectString;
			string[] pairs= res.Split(';');
			for (int i=0 ; i < pairs.Length; i++)
			{
				// Any pair starting with password or pwd is masked, e.g. "User
				// ID='u';Password='p'" becomes "User ID='u';Password=***". This is the form
				// written to the log header.
				if (pairs[i].Trim().ToLower().IndexOf("password")==0 ||
					pairs[i].Trim().ToLower().IndexOf("pwd")==0)
					pairs[i] = "Password=***";
			}
			return string.Join(";",pairs);
		}
		/// <summary>
		/// Are we to use custom connection string regardless
		/// </summary>
		public bool ForceCustomConnect
		{
			get{ return m_fForceCustomConnect;}
			set{ m_fForceCustomConnect=value;}
		}
		public bool ErrorAsXml
		{
			get{ return m_fErrorAsXml;}
			set{ m_fErrorAsXml=value;}
		}

		#endregion
		#region " Static SQL preparation "
		/// <summary>
		/// Prepares an SQL command based on the given parameters
		/// </summary>
		/// <param name="str"> string </param>
		/// <returns> string with quotes arount and replaced internal quotes </returns>
		public static string MakeSqlString(string str)
		{
			// This is static and has no provider, so @DATE@ always becomes getdate(). Quotes are
			// doubled, e.g. O'Neil becomes 'O''Neil'.
			if (str.Equals("@DATE@"))
				return "getdate()";
			else
				return "'" + str.Replace("'","''") + "'";
		}
		#endregion
		#region " Transaction handling "
		/// <summary>
		/// Starts a database transaction, if a transaction was present then the last is rollbacked before creating the new one
		/// </summary>
		public void StartTransaction()
		{
			// A pending transaction is rolled back, not committed, before the new one starts.
			// Commands built afterwards pick up m_Trans.
			if (m_Trans != null)
				m_Trans.Rollback();
			if (m_Connection == null)
				Open();
			m_Trans = m_custom.Transaction(m_Connection);
		}
		/// <summary>
		/// Commits queries within a transaction and releases it
		/// </summary>
		public void Commit()
		{
			// Commit and Rollback do nothing when no transaction is open.
			if (m_Trans != null)
			{
				m_Trans.Commit();
				m_Trans = null;
			}
		}
		/// <summary>
		/// Rollbacks queries within a transaction and releases it
		/// </summary>
		public void Rollback()
		{
			if (m_Trans != null)
			{
				m_custom.Rollback(m_Trans);
				m_Trans = null;
			}
		}
		#endregion
		#region " Field comparison "
		/// <summary>
		/// Are two columns of typed values equal
		/// </summary>
		/// <param name="o1"> first value </param>
		/// <param name="o2"> second value </param>
		/// <param name="ct"> expected data type </param>
		public bool IsEqual(object o1, object o2, ColType ct)
		{
			try 
			{
				switch (ct)
				{
					// Integers compare as Int64, so "5" and 5L are equal. Other types use Equals,
					// so a boxed int 5 and a long 5 are not. A failed conversion or a null o1
					// gives false.
					case ColType.ctInteger: return Convert.ToInt64(o1) == Convert.ToInt64(o2);
					case ColType.ctFloat: return Convert.ToDouble(o1) == Convert.ToDouble(o2);
					default: return o1.Equals(o2);
				}
			}
			catch {}
			return false;
		}
		/// <summary>
		/// Gets the name of a binding variable for our provider
		/// </summary>
		/// <param name="index"> which variable we are talking about </param>
		public string ParamName(int index)
		{
			return m_custom.ParamName(index, ColType.ctString);
		}
		/// <summary>
		/// Gets the name of a binding variable for our provider
		/// </summary>
		/// <param name="index"> which variable we are talking about </param>
		/// <param name="ct"> the type of column, that decides the format of the bind variable </param>
		public string ParamName(int index, ColType ct)
		{
			return m_custom.ParamName(index, ct);
		}
        #endregion
		#region " Join traits "
		/// <summary>
		/// Most providers supports creation of an SQL join, so here it can be generated automatically
		/// </summary>
		/// <param name="cols"> columns to be included in output </param>
		/// <param name="ownerPrefix"> a string that is added as a prefix to all table, can be owner names or database </param>
		/// <param name="table1"> left table </param>
		/// <param name="table2"> right table </param>
		/// <param name="joinCondition"> condition for matching columns </param>
		/// <param name="whereCondition"> filtering condition </param>
		public string MakeJoin(string cols, string ownerPrefix, string table1, string table2, string joinCondition, string whereCondition)
		{
			return m_custom.MakeJoin(cols, ownerPrefix, table1, table2, joinCondition, whereCondition);
		}
		#endregion
		#region " Calculations "
		/// <summary>
		/// Gets the value of an arbitrary SQL expression 
		/// </summary>
		/// <param name="SQLexpr"> this can be any valid SQL expression that may also contain sub-select:s but references must be on Financials tables </param>
		public object GetObject(string SQLexpr)
		{
			// Oracle needs FROM dual when the expression has no FROM of its own, or when SELECT
			// appears after the start, which means any FROM belongs to a sub-select. Example:
			// "1+1" becomes "SELECT 1+1 FROM dual".
			if (m_custom.IsOracle() && (SQLexpr.ToUpper().IndexOf("FROM") < 0 || SQLexpr.ToUpper().IndexOf("SELECT") > 0))
				return ExecuteObject("SELECT " + SQLexpr + " FROM dual");
			else
				return ExecuteObject("SELECT " + SQLexpr);
		}
		/// <summary>
		/// Checks if an arbitrary SQL expression is satisfied or not
		/// </summary>
		/// <param name="SQLexpr"> this can be any valid SQL expression that may also contain sub-select:s but references must be on Financials tables </param>
		public bool CheckCondition(string SQLexpr)
		{
			// The line break keeps THEN out of reach of a trailing -- comment in SQLexpr. Any
			// failure, including a null result, is reported as false.
			try { return GetObject("(CASE WHEN " + SQLexpr + "\r\nTHEN 1 ELSE 0 END)").ToString().Equals("1"); }
			catch {}
			return false;
		}
        /// <summary>
        /// Fetch the driver object used to execute SQL commands
        /// </summary>
        public DBCustom Custom
        {
            get { return m_custom; }
        }
        internal	void AddLog(string s)
        {
            m_outFile.WriteComment(s);
        }
		public int GetColumnLength(Column col)
		{
			int len = col.PadLength;
			// A PadLength of 0 is returned as is, without touching the database.
			if (len != 0)
			{
				// The cache is static and shared by all Executors. It is dropped whenever the
				// connect string differs from the last one seen, so cached lengths always belong
				// to one database.
				if (lastConnect == null)
					lastConnect = ConnectString;
				else if (!lastConnect.Equals(ConnectString))
				{
					htColumns.Clear();
					lastConnect = ConnectString;
				}
				if (htColumns.Contains(col.IX_ID))
					return (int)htColumns[col.IX_ID];
				// The length is read through a separate Executor with its own connection. Init
				// runs in its constructor before ConnectString is assigned, because the setter
				// checks the provider type. The connection is closed once the value is cached.
				Executor link = new Executor(col.DatabaseRef);
				link.ConnectString = lastConnect;
				link.ForceCustomConnect = ForceCustomConnect;
				len = Convert.ToInt32(link.ExecuteObject(m_custom.GetPadLength(col)));
				link.Close();
				htColumns.Add(col.IX_ID, len);
			}
			return len;
		}
		#endregion
	}
}
