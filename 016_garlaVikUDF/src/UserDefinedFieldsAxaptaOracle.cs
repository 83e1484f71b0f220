/*
 * Implements the user-defined-field operations against an Oracle company database over OLE DB, and
 * inherits the exclusion lists and fact view name from UserDefinedFieldsAxapta. The methods fall
 * into three groups. One group reads and rewrites IXV views through the Oracle dictionary views.
 * Another maintains rows of the XRUDF table. The last builds SQL text: selects that join XRUDF to
 * SQLDICTIONARY, whose rows getUdfValuesFromDataReaderRow maps to fields, and column phrases for
 * view definitions. Methods that reach the database open a fresh connection per call and close it
 * in a finally block, and AlterView and the XRUDF writers raise invokeDatabaseUpdatedEvent only
 * after their statement has run.
 */
using System;
using System.Data.OleDb;
using System.Collections;
using garlaVik.Meta;
using SAP.Reporting;


namespace garlaVik.UDF
{
	public class UserDefinedFieldsAxaptaOracle : UserDefinedFieldsAxapta
	{
		public UserDefinedFieldsAxaptaOracle(MetaUtils mutils, string companyServer, string companyDatabase) : base(mutils, companyServer, companyDatabase) 
		{
		}

		public UserDefinedFieldsAxaptaOracle(UserDefinedFieldsAxaptaOracle copy) : base(copy)
		{
		}

		/// <summary>
		/// ALL_VIEWS holds view text in a LONG column, so the text is copied into a CLOB through
		/// TO_LOB in the scratch table TEMPVIEWDEFS and read back as a string. Create, insert,
		/// select and drop must run in that order on one connection. The name is upper-cased and
		/// its quotes doubled, so "ixvFoo" matches 'IXVFOO'. No matching view yields the empty
		/// string.
		/// </summary>
		public override string GetViewDefinition(string viewName)
		{
			string metaStatement = string.Empty;
			OleDbConnection oleDbConnection = null;
			OleDbCommand oleDbCommand = null;
			string createStatement = string.Empty;
			string insertStatement = string.Empty;
			string selectStatement = string.Empty;
			string dropStatement = string.Empty;
			OleDbDataReader dataReader = null;
			// Set only after CREATE TABLE succeeds, so the finally block drops TEMPVIEWDEFS only
			// when this call created it; if CREATE fails, for example because the table already
			// exists, nothing is dropped.
			bool tableCreated = false;

			oleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try
			{
				tableCreated = false;
				createStatement = "CREATE TABLE TEMPVIEWDEFS (\"TEXT\" CLOB) TABLESPACE IXMETADB";
				insertStatement = "INSERT INTO TEMPVIEWDEFS(TEXT) SELECT TO_LOB(TEXT) FROM ALL_VIEWS WHERE VIEW_NAME = '" + viewName.ToUpper().Replace("'", "''") + "'";
				selectStatement = "SELECT TEXT FROM TEMPVIEWDEFS";
				dropStatement = "DROP TABLE TEMPVIEWDEFS";
				oleDbCommand = new OleDbCommand(createStatement, oleDbConnection);
				oleDbConnection.Open();
				oleDbCommand.ExecuteNonQuery();
				tableCreated = true;
				oleDbCommand.CommandText = insertStatement;
				oleDbCommand.ExecuteNonQuery();
				oleDbCommand.CommandText = selectStatement;
				dataReader = oleDbCommand.ExecuteReader();
				// Concatenates the text of every non-null row into the result.
				while(dataReader.Read())
				{
					if(!dataReader.IsDBNull(0))
					{
						metaStatement += dataReader.GetString(0);
					}
				}
				dataReader.Close();
			}
			finally
			{
				if(oleDbConnection != null)
				{
					if(tableCreated)
					{
						// The reader must be closed before the same command can run DROP TABLE;
						// this covers a failure that left it open mid-read.
						if(dataReader != null && !dataReader.IsClosed)
						{
							dataReader.Close();
						}

						oleDbCommand.CommandText = dropStatement;
						oleDbCommand.ExecuteNonQuery();
					}
					oleDbConnection.Close();
				}
			}


			return metaStatement;
		}

		/// <summary>
		/// Lists the current user's views whose names start with IXV and copies them into a string
		/// array in the order returned, which no ORDER BY fixes. No matches give an empty array.
		/// </summary>
		public override string[] GetAllXLRViewNames()
		{
			string selectSQL = "";
			OleDbConnection oleDbConnection = null;
			OleDbCommand oleDbCommand = null;
			OleDbDataReader dataReader = null;
			string[] xlrViewNames = null;
			ArrayList viewNamesList = null;
			int i = 0;

			oleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try
			{
				selectSQL = "SELECT DISTINCT VIEW_NAME FROM USER_VIEWS WHERE VIEW_NAME LIKE 'IXV%'";
				oleDbCommand = new OleDbCommand(selectSQL, oleDbConnection);
				oleDbConnection.Open();
				dataReader = oleDbCommand.ExecuteReader();
				viewNamesList = new ArrayList();
				while(dataReader.Read())
				{
					viewNamesList.Add(dataReader.GetString(0));
				}
			}
			finally
			{
				if(oleDbConnection != null)
				{
					oleDbConnection.Close();
				}
			}

			xlrViewNames = new string[viewNamesList.Count];
			i = 0;
			foreach(string viewName in viewNamesList)
			{
				xlrViewNames[i] = viewName;
				i++;
			}

			return xlrViewNames;
		}

		public override void AlterView(string viewName, string newViewDefinition)
		{
			OleDbConnection oleDbConnection = null;
			OleDbCommand oleDbCommand = null;

			oleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			oleDbCommand = new OleDbCommand();
			oleDbCommand.Connection = oleDbConnection;
			// The name and definition go into the text as given; newViewDefinition must be a
			// complete SELECT that replaces the view's query under the same name.
			oleDbCommand.CommandText = "CREATE OR REPLACE VIEW " + viewName + " AS " + newViewDefinition;

			try
			{
				oleDbConnection.Open();
				oleDbCommand.ExecuteNonQuery();
				this.invokeDatabaseUpdatedEvent();
			}
			finally
			{
				if(oleDbConnection != null)
				{
					oleDbConnection.Close();
				}
			}
		}

		/// <summary>
		/// ALTER VIEW ... COMPILE makes Oracle revalidate the view against its current base
		/// objects; unlike AlterView, no event is raised.
		/// </summary>
		public override void RecompileView(string viewName)
		{
			OleDbConnection oleDbConnection = null;
			OleDbCommand oleDbCommand = null;
			string SQLStatement = "";

			oleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try
			{
				SQLStatement = "ALTER VIEW " + viewName + " COMPILE";
				oleDbCommand = new OleDbCommand(SQLStatement, oleDbConnection);
				oleDbConnection.Open();
				oleDbCommand.ExecuteNonQuery();
			}
			finally
			{
				if(oleDbConnection != null)
				{
					oleDbConnection.Close();
				}
			}
		}

		public override string[] GetInvalidXLRViews()
		{
			string[] invalidXLRViews = null;
			string[] excludedViews = null;
			ArrayList xlrViewNamesList = null;
			OleDbConnection oleDbConnection = null;
			OleDbCommand oleDbCommand = null;
			OleDbDataReader dataReader = null;
			int i = 0;
			string queryString = string.Empty;

			// Outer-joins USER_VIEWS to their TABLE dependencies and keeps the IXV views with no
			// such row, that is views referencing no table directly, including those built only on
			// other views, sorted by name.
			queryString = "SELECT DISTINCT a.VIEW_NAME FROM USER_VIEWS a,USER_DEPENDENCIES b WHERE a.VIEW_NAME = b.NAME (+) AND b.TYPE (+) = 'VIEW' AND b.REFERENCED_TYPE (+) = 'TABLE' AND a.VIEW_NAME LIKE 'IXV%' AND b.NAME IS NULL ORDER BY a.VIEW_NAME";
			oleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try
			{
				oleDbCommand = new OleDbCommand(queryString, oleDbConnection);
				oleDbConnection.Open();
				dataReader = oleDbCommand.ExecuteReader();
				xlrViewNamesList = new ArrayList();
				while(dataReader.Read())
				{
					xlrViewNamesList.Add(dataReader.GetString(0));
				}
			}
			finally
			{
				if(oleDbConnection != null)
				{
					oleDbConnection.Close();
				}
			}

			// Removes the names from getXLRViewsWithoutDependencies with a case-sensitive match;
			// only the first match is removed, which suffices because the query is DISTINCT.
			excludedViews = this.getXLRViewsWithoutDependencies();
			foreach(string excludedView in excludedViews)
			{
				i = 0;
				for(i = 0; i < xlrViewNamesList.Count; i++)
				{
					if(excludedView == (string)xlrViewNamesList[i])
					{
						xlrViewNamesList.RemoveAt(i);
						break;
					}
				}
			}

			invalidXLRViews = new string[xlrViewNamesList.Count];
			i = 0;
			foreach(string invalidXLRView in xlrViewNamesList)
			{
				invalidXLRViews[i] = invalidXLRView;
				i++;
			}
			return invalidXLRViews;
		}

		/// <summary>
		/// Reads the company's connection string from SXRDB on the meta database, keyed as
		/// server.database, or as the database name alone when the server is empty. For example,
		/// server S1 and database CO look up "S1.CO". A null server is not equal to "", so it gives
		/// ".CO".
		/// </summary>
		protected override string getCompanyConnectionString(Connection metaConnection, string companyServer, string companyDatabase)
		{
			OleDbConnection oleDbConnection = null;
			OleDbCommand oleDbCommand = null;
			string returnValue = string.Empty;
			string queryString = string.Empty;
			string databaseId = string.Empty;
			ArgumentNullException argumentNullException;

			if(metaConnection == null)
			{
				argumentNullException = new ArgumentNullException();
				throw argumentNullException;
			}

			oleDbConnection = new OleDbConnection(metaConnection.OleDbConnectString);

			try
			{
				if(companyServer != "")
				{
					databaseId = companyServer + "." + companyDatabase;
				}
				else
				{
					databaseId = companyDatabase ?? string.Empty;
				}
				queryString = "SELECT \"ConnectStr\" FROM SXRDB WHERE \"DatabaseId\" = ?";
				oleDbCommand = new OleDbCommand(queryString, oleDbConnection);
				oleDbCommand.Parameters.AddWithValue("?", databaseId);
				oleDbConnection.Open();
				returnValue = (string)oleDbCommand.ExecuteScalar();
			}
			finally
			{
				if(oleDbConnection != null)
				{
					oleDbConnection.Close();
				}
			}
			
			// ExecuteScalar returns null when no row matches, so null means the id is missing and
			// "" means the stored value is blank; both stop with an exception. A database NULL
			// would arrive as DBNull, and the string cast would throw instead.
			if(returnValue == null)
			{
				Exception userException = new Exception("The connection-string for companybase \"" + companyDatabase + "\" could not be found in the \"DATABASES\" table");
				throw userException;
			}

			if(returnValue == "")
			{
				Exception userException = new Exception("The connection-string for companybase \"" + companyDatabase + "\" was empty");
				throw userException;
			}

			// A leading tab marks an encrypted value: the tab is stripped and the rest is passed
			// to Crypto.EasyDecrypt. Any other value is returned as stored.
			if(returnValue != "" && returnValue.IndexOf('\t') == 0)
			{
				returnValue = returnValue.Remove(0,1);
				returnValue = Crypto.EasyDecrypt(returnValue);
			}

			return returnValue;
		}

		/// <summary>
		/// Rewrites description, attribute type and meta name of the XRUDF row with the field's
		/// UdfRowID. The numeric values are written into the text and the two strings are bound as
		/// parameters. Exactly one row must change, or an exception is thrown before the event, so
		/// a stale id fails. A null field throws ArgumentNullException.
		/// </summary>
		protected override void alterFieldInXRUdfTable(UserDefinedField alterField)
		{
			OleDbConnection oleDbConnection = null;
			OleDbCommand oleDbCommand = null;
			Exception theException;
			ArgumentNullException argumentNullException;

			if(alterField != null)
			{
				oleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				try
				{
					oleDbCommand = new OleDbCommand("update XRUDF set Descriptio = ?" +
						", AttributeT = " + ((int)alterField.MetaAttributeType).ToString() + 
						", MetaName = ? where UDFID = " + alterField.UdfRowID.ToString(), oleDbConnection);
					// OLE DB binds ? placeholders by position, so these must follow the
					// statement's order: description, then MetaName; null becomes the empty
					// string.
					oleDbCommand.Parameters.AddWithValue("?", alterField.TooltipText ?? string.Empty);
					oleDbCommand.Parameters.AddWithValue("?", alterField.MetaName ?? string.Empty);
					oleDbConnection.Open();
					if(oleDbCommand.ExecuteNonQuery() != 1)
					{
						theException = new Exception("An error in the xrudf-table prevented completion of the" + "operation");
						throw theException;
					}
					this.invokeDatabaseUpdatedEvent();
				}
				finally
				{
					if(oleDbConnection != null)
					{
						oleDbConnection.Close();
					}
				}
			}
			else
			{
				argumentNullException = new ArgumentNullException();
				throw argumentNullException;
			}
		}

		/// <summary>
		/// The new id is the current maximum UDFID plus one, read on the same connection just
		/// before the insert. For example, a highest id of 41 gives 42, and an empty table returns
		/// DBNull and so gives 1. Returns that id; a null field throws ArgumentNullException.
		/// </summary>
		protected override int addFieldToXRUdfTable(UserDefinedField addField)
		{
			OleDbConnection oleDbConnection = null;
			OleDbCommand oleDbCommand = null;
			int UdfID = 0;
			object newId = null;
			ArgumentNullException argumentNullException;

			if(addField != null)
			{
				oleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				try
				{
					oleDbCommand = new OleDbCommand("select max(UDFID) from XRUDF", oleDbConnection);
					oleDbConnection.Open();
					newId = oleDbCommand.ExecuteScalar();
					if(newId == DBNull.Value)
					{
						UdfID = 0;
					}
					else
					{
						// The cast requires the scalar to be a boxed decimal, and Decimal.ToInt32
						// then drops any fraction.
						UdfID = Decimal.ToInt32((decimal)newId);
					}
					UdfID ++;
					oleDbCommand = new OleDbCommand("insert into XRUDF (UDFID, ColumnId, Module, AttributeT, " +
													"Descriptio, MetaName) VALUES (" + 
													UdfID.ToString() + ", ?, ?, " +
													((int)addField.MetaAttributeType).ToString()  + ", ?, ?)", 
													oleDbConnection);
					// Positional binding in statement order: ColumnId, Module, Descriptio,
					// MetaName, each null stored as the empty string.
					oleDbCommand.Parameters.AddWithValue("?", addField.FieldName ?? string.Empty);
					oleDbCommand.Parameters.AddWithValue("?", addField.ModuleName ?? string.Empty);
					oleDbCommand.Parameters.AddWithValue("?", addField.TooltipText ?? string.Empty);
					oleDbCommand.Parameters.AddWithValue("?", addField.MetaName ?? string.Empty);
					oleDbCommand.ExecuteNonQuery();
					this.invokeDatabaseUpdatedEvent();
				}
				finally
				{
					if(oleDbConnection != null)
					{
						oleDbConnection.Close();
					}
				}
			}
			else
			{
				argumentNullException = new ArgumentNullException();
				throw argumentNullException;
			}
			return UdfID;
		}

		/// <summary>
		/// Ids of zero or less are rejected before any connection opens. A positive id must delete
		/// exactly one row; otherwise an exception is thrown and no event is raised.
		/// </summary>
		protected override void deleteFieldFromXRUdfTable(int UDFID)
		{
			OleDbConnection oleDbConnection = null;
			OleDbCommand oleDbCommand = null;
			if(UDFID > 0)
			{
				oleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				try
				{
					oleDbCommand = new OleDbCommand("delete from XRUDF where UDFID = " + UDFID.ToString(), oleDbConnection);
					oleDbConnection.Open();
					if(oleDbCommand.ExecuteNonQuery() != 1)
					{
						Exception theException = new Exception("The UDFID was not found in the xrudf-table. The deletion could not proceed");
						throw theException;
					}
					this.invokeDatabaseUpdatedEvent();
				}
				finally
				{
					if(oleDbConnection != null)
					{
						oleDbConnection.Close();
					}
				}
			}
			else
			{
				Exception theException = new Exception("An invalid UDFID was sent as an argument to the function");
				throw theException;
			}
				
		}

		/// <summary>
		/// Clears MetaName on every XRUDF row of every module, and raises the event even when no
		/// row changed.
		/// </summary>
		protected override void removeAllMetaNamesFromXRUdfTable()
		{
			OleDbConnection oleDbConnection = null;
			OleDbCommand oleDbCommand = null;

			oleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try
			{
				oleDbCommand = new OleDbCommand("update XRUDF set MetaName = ''", oleDbConnection);
				oleDbConnection.Open();
				oleDbCommand.ExecuteNonQuery();
				this.invokeDatabaseUpdatedEvent();
			}
			finally
			{
				if(oleDbConnection != null)
				{
					oleDbConnection.Close();
				}
			}
		}

		/// <summary>
		/// Builds, without running, a query over the columns of the tables the given views depend
		/// on. It joins SQLDICTIONARY once for the field (a) and once for its table (b, the row
		/// with FIELDID 0), and outer-joins this module's XRUDF rows (d), so unregistered fields
		/// still appear with NULL UDF columns. moduleViewNames goes into IN(...) upper-cased, so it
		/// must already be quoted names such as 'IXVA','IXVB'. The aliases are the names
		/// getUdfValuesFromDataReaderRow reads, so change both together.
		/// </summary>
		protected override string createSQLSelectToGetUdfs(string moduleName, string moduleViewNames)
		{
			string statementToReturn = string.Empty;
			string SQLStatement = string.Empty;
			

			SQLStatement = moduleViewNames.ToUpper();

			statementToReturn = "SELECT DISTINCT d.UDFID AS UDFRowID,"+
				"a.SQLNAME AS FieldName,"+
				"a.NAME AS FieldDescription,"+
				"d.ATTRIBUTET AS AttributeType,"+
				"a.FIELDTYPE AS TypeID,"+
				"a.STRSIZE AS SizeID,"+
				"d.DESCRIPTIO AS TooltipText,"+
				"b.SQLNAME AS TableName,"+
				"c.NAME AS ViewName,"+
				"d.METANAME AS MetaName "+
				"FROM SQLDICTIONARY a,SQLDICTIONARY b,USER_DEPENDENCIES c,XRUDF d "+
				"WHERE a.FIELDID > 30000 AND a.FIELDID < 60000 "+
				"AND c.REFERENCED_TYPE = 'TABLE' "+
				"AND c.NAME IN(" + SQLStatement + ") "+
				"AND a.FIELDTYPE <> 7 AND a.TABLEID = b.TABLEID "+
				"AND b.FIELDID = 0 AND c.REFERENCED_NAME = b.SQLNAME "+
				"AND a.SQLNAME = d.COLUMNID (+) "+
				"AND d.MODULE (+) = '" + (moduleName == null ? null : moduleName.Replace("'", "''")) + "' ORDER BY a.SQLNAME";

			return statementToReturn;
		
		}

		/// <summary>
		/// Finds XRUDF rows whose COLUMNID matches no SQLNAME in SQLDICTIONARY, using an outer join
		/// and an IS NULL test, ordered by UDFID.
		/// </summary>
		protected override string createSQLSelectToGetDeletedUdfs()
		{
			string statementToReturn = string.Empty;

			statementToReturn = "SELECT DISTINCT a.UDFID AS UDFRowID,"+
				"a.COLUMNID AS FieldName,"+
				"a.MODULE AS ModuleName,"+
				"a.METANAME AS MetaName "+
				"FROM XRUDF a,SQLDICTIONARY b WHERE a.COLUMNID = b.SQLNAME (+) "+
				"AND b.SQLNAME IS NULL ORDER BY UDFID";
			
			return statementToReturn;
		}

		/// <summary>
		/// Maps one row of either select onto a UserDefinedField. Each column is read in its own
		/// try with an empty catch, so a missing or unexpectedly typed column leaves that property
		/// at its default while the rest still load. A null reader gives a blank field.
		/// </summary>
		protected override UserDefinedField getUdfValuesFromDataReaderRow(OleDbDataReader dataReader)
		{
			UserDefinedField userDefinedField = null;
			object fieldValue = null;
			decimal returnValueDecimal = new Decimal();

			userDefinedField = new UserDefinedField();
			if(dataReader == null)
			{
				return userDefinedField;
			}

			try
			{
				// Must come first because it replaces the object with one built from the id; when
				// the helper yields null for the id, the parameterless instance is kept.
				fieldValue = Utils.GetValueFromDataReaderColumn(dataReader, "UDFRowID");
				if(fieldValue != null)
				{
					returnValueDecimal = (decimal)fieldValue;
					userDefinedField = new UserDefinedField((int)returnValueDecimal);
				}
			}
			catch{}

			try
			{
				fieldValue = Utils.GetValueFromDataReaderColumn(dataReader, "FieldName");
				if(fieldValue != null)
				{
					userDefinedField.FieldName = (string)fieldValue;
				}
			}
			catch{}

			try
			{
				fieldValue = Utils.GetValueFromDataReaderColumn(dataReader, "FieldDescription");
				if(fieldValue != null)
				{
					userDefinedField.FieldDescription = (string)fieldValue;
				}
			}
			catch{}
			
			try
			{
				fieldValue = Utils.GetValueFromDataReaderColumn(dataReader, "AttributeType");
				if(fieldValue != null)
				{
					returnValueDecimal = (decimal)fieldValue;
					userDefinedField.MetaAttributeType = (MetaAttributeTypes)(int)returnValueDecimal;
				}
			}
			catch{}

			try
			{
				fieldValue = Utils.GetValueFromDataReaderColumn(dataReader, "TypeID");
				if(fieldValue != null)
				{
					returnValueDecimal = (decimal)fieldValue;
					// The FIELDTYPE code picks both types: 0 gives VARCHAR, 8 gives TEXT, 3 gives
					// DATETIME, and 1, 2 and 4 give DOUBLE. Any other code, for example 5, gives
					// the unknown types.
					switch((int)returnValueDecimal)
					{
						case 0:
							userDefinedField.MetaDataType = EIXDataType.Text;
							userDefinedField.UDFDataType = UDFDataTypes.VARCHAR;
							break;
						case 8:
							userDefinedField.MetaDataType = EIXDataType.Text;
							userDefinedField.UDFDataType = UDFDataTypes.TEXT;
							break;
						case 3:
							userDefinedField.MetaDataType = EIXDataType.DateTime;
							userDefinedField.UDFDataType = UDFDataTypes.DATETIME;
							break;
						case 1:
						case 2:
						case 4:
							userDefinedField.MetaDataType = EIXDataType.Double;
							userDefinedField.UDFDataType = UDFDataTypes.DOUBLE;
							break;
						default:
							userDefinedField.MetaDataType = EIXDataType.UnknownType;
							userDefinedField.UDFDataType = UDFDataTypes.UNKNOWN;
							break;
					}
				}
			}
			catch{}

			try
			{
				fieldValue = Utils.GetValueFromDataReaderColumn(dataReader, "SizeID");
				if(fieldValue != null)
				{
					returnValueDecimal = (decimal)fieldValue;
					// Explicit decimal-to-short conversion throws OverflowException outside short
					// range, and the empty catch leaves SizeID unset; getFactViewColumnPhrase uses
					// it as the RPAD width.
					userDefinedField.SizeID = (short)returnValueDecimal;
				}
			}
			catch{}
			
			try
			{
				fieldValue = Utils.GetValueFromDataReaderColumn(dataReader, "TooltipText");
				if(fieldValue != null)
				{
					userDefinedField.TooltipText = (string)fieldValue;
				}
			}
			catch{}

			try
			{
				fieldValue = Utils.GetValueFromDataReaderColumn(dataReader, "MetaName");
				if(fieldValue != null)
				{
					userDefinedField.MetaName = (string)fieldValue;
				}
			}
			catch{}

			return userDefinedField;
		}

		protected override string getUserComment()
		{
			return "/*USER-DEFINED*/";
		}

		/// <summary>
		/// Emits a placeholder column typed like the field instead of reading it. Text becomes
		/// RPAD('1',n); for example, SizeID 20 gives ,RPAD('1',20) AS "alias", a 20-character
		/// value. Dates become today's date and everything else becomes 0. Each phrase starts with
		/// a comma and ends with CRLF so it can be appended after an existing select list.
		/// </summary>
		protected override string getFactViewColumnPhrase(UserDefinedField userDefinedField, string columnAlias)
		{
			string phrase = string.Empty;

			switch(userDefinedField.MetaDataType)
			{
				case EIXDataType.BaseString:
				case EIXDataType.Text:
					phrase = ",RPAD('1'," + userDefinedField.SizeID.ToString() + ") AS \"" + columnAlias + "\"\r\n";
					break;
				case EIXDataType.DateTime:
					phrase = ",TO_DATE(SYSDATE) AS \"" + columnAlias + "\"\r\n";
					break;
				default:
					phrase = ",0 AS \"" + columnAlias + "\"\r\n";
					break;
			}

			return phrase;
		}
		
		/// <summary>
		/// Selects the real column, prefixed by tableAlias when it is not empty. For example, alias
		/// t and field AMOUNT give ,t.AMOUNT AS "col" and a CRLF; the quoted alias keeps its case
		/// in Oracle.
		/// </summary>
		protected override string getViewColumnPhrase(UserDefinedField userDefinedField, string columnAlias, string tableAlias)
		{
			string sqlPhrase = string.Empty;

			if(tableAlias != "")
			{
				sqlPhrase = "," + tableAlias + "." + userDefinedField.FieldName +
					" AS \"" + columnAlias + "\"\r\n";
			}
			else
			{
				sqlPhrase = "," + userDefinedField.FieldName +
					" AS \"" + columnAlias + "\"\r\n";
			}

			return sqlPhrase;
		}
	}
}
