/*
 * Manages user-defined fields for a company database on SQL Server over OLE DB. It implements the
 * base class's hooks. It reads and alters view definitions, lists and checks views whose names
 * start with "ixv", and keeps the XRUDF table in step with added, altered and deleted fields. It
 * also builds the SELECT text and the view column snippets that the base class uses to put the
 * fields into views. Each method opens its own connection from ConnectionStringToCompanyDatabase
 * and closes it in a finally block. Methods that write to the database raise the base's
 * database-updated event only after the write succeeds.
 */
using System;
using System.Data.OleDb;
using garlaVik.Meta;

namespace garlaVik.UDF {
	
	
	public class UserDefinedFieldsAxaptaSQLServer : UserDefinedFieldsAxapta {
		
		public UserDefinedFieldsAxaptaSQLServer(MetaUtils mutils, string companyServer, string companyDatabase) : 
				base(mutils, companyServer, companyDatabase) {
		}
		
		public UserDefinedFieldsAxaptaSQLServer(UserDefinedFieldsAxaptaSQLServer copy) : 
				base(copy) {
		}
		
		/// <summary>
		/// Returns the view's SQL text from syscomments. A long definition is spread over several
		/// rows, so the rows are joined in colid order. Rows holding NULL are skipped. A view that
		/// does not exist gives an empty string.
		/// </summary>
		public override string GetViewDefinition(string viewName) {
			string retVal = string.Empty;
			OleDbConnection sqlConnAxDB = null;
			OleDbCommand sqlCommand = null;
			string sqlCommandStr = string.Empty;
			OleDbDataReader myReader = null;
			sqlConnAxDB = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try {
				sqlCommandStr = "SELECT b.text FROM sysobjects a JOIN syscomments b on a.id = b.id WHERE a.name = ? AND a.type = \'V\' ORDER BY b.colid";
				sqlCommand = new OleDbCommand(sqlCommandStr, sqlConnAxDB);
				// A null view name is sent as an empty string, so the query matches nothing and no
				// exception is thrown.
				sqlCommand.Parameters.AddWithValue("@viewName", (object)viewName ?? string.Empty);
				sqlConnAxDB.Open();
				myReader = sqlCommand.ExecuteReader();
				while (myReader.Read()) {
					if ((myReader.IsDBNull(0) == false)) {
						retVal = (retVal + myReader.GetString(0));
					}
				}
			}
			finally {
				if ((sqlConnAxDB != null)) {
					sqlConnAxDB.Close();
				}
			}
			return retVal;
		}
		
		/// <summary>
		/// Lists the distinct names of views whose names start with "ixv". The names are gathered
		/// into an ArrayList and then copied into an array of the same length.
		/// </summary>
		public override string[] GetAllXLRViewNames() {
			string sqlString = "";
			OleDbConnection myOleDbConnection = null;
			OleDbCommand myOleDbCommand = null;
			OleDbDataReader myReader = null;
			string[] retVal = null;
			System.Collections.ArrayList retValList = null;
			int loopVariable = 0;
			myOleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try {
				sqlString = "SELECT DISTINCT TABLE_NAME FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME LIKE \'ixv%\'";
				myOleDbCommand = new OleDbCommand(sqlString, myOleDbConnection);
				myOleDbConnection.Open();
				myReader = myOleDbCommand.ExecuteReader();
				retValList = new System.Collections.ArrayList();
				while (myReader.Read()) {
					retValList.Add(myReader.GetString(0));
				}
			}
			finally {
				if ((myOleDbConnection != null)) {
					myOleDbConnection.Close();
				}
			}
			retVal = new string[retValList.Count];
			loopVariable = 0;
			foreach (string element in retValList) {
				retVal[loopVariable] = element;
				loopVariable = (loopVariable + 1);
			}
			return retVal;
		}
		
		/// <summary>
		/// Sends the text "alter view &lt;name&gt; as &lt;definition&gt;" exactly as built. The new
		/// definition must therefore be complete SELECT text that the server accepts.
		/// </summary>
		public override void AlterView(string viewName, string newViewDefinition) {
			OleDbConnection myConnection = null;
			OleDbCommand command = null;
			myConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			command = new OleDbCommand();
			command.Connection = myConnection;
			command.CommandText = ("alter view " 
						+ (viewName + (" as " 
									+ newViewDefinition)));
			try {
				myConnection.Open();
				command.ExecuteNonQuery();
				// Raised only after ExecuteNonQuery returns. If the ALTER fails, the exception
				// passes through and no event is raised.
				this.invokeDatabaseUpdatedEvent();
			}
			finally {
				if ((myConnection != null)) {
					myConnection.Close();
				}
			}
		}
		
		/// <summary>
		/// Runs sp_refreshview so the server rebuilds the stored metadata of the named view. No
		/// update event is raised here.
		/// </summary>
		public override void RecompileView(string viewName) {
			OleDbConnection myConnection = null;
			OleDbCommand command = null;
			string sqlString = "";
			myConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try {
				sqlString = ("exec sp_refreshview " + viewName);
				command = new OleDbCommand(sqlString, myConnection);
				myConnection.Open();
				command.ExecuteNonQuery();
			}
			finally {
				if ((myConnection != null)) {
					myConnection.Close();
				}
			}
		}
		
		/// <summary>
		/// Finds "ixv" views that have no rows in sysdepends. It then drops the names that
		/// getXLRViewsWithoutDependencies lists, because those views are expected to have no
		/// dependencies. The names left over are returned in name order.
		/// </summary>
		public override string[] GetInvalidXLRViews() {
			string[] retVal = null;
			string[] viewsFromXL = null;
			System.Collections.ArrayList viewsFromXLList = null;
			OleDbConnection myConnection = null;
			OleDbCommand command = null;
			OleDbDataReader myReader = null;
			int loopVariable = 0;
			myConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try {
				command = new OleDbCommand("select distinct a.name from sysobjects a left outer join sysdepends b on a.id" +
						" = b.id where a.type = \'V\' and a.name like \'ixv%\' and b.id is null order by a.name", myConnection);
				myConnection.Open();
				myReader = command.ExecuteReader();
				viewsFromXLList = new System.Collections.ArrayList();
				while (myReader.Read()) {
					viewsFromXLList.Add(myReader.GetString(0));
				}
			}
			finally {
				if ((myConnection != null)) {
					myConnection.Close();
				}
			}
			// For each expected name, only the first match is removed, and the break stops the
			// scan there. A name that is not in the list is ignored.
			viewsFromXL = this.getXLRViewsWithoutDependencies();
			foreach (string element in viewsFromXL) {
				loopVariable = 0;
				for (; (loopVariable < viewsFromXLList.Count); loopVariable = (loopVariable + 1)) {
					if ((element == ((string)(viewsFromXLList[loopVariable])))) {
						viewsFromXLList.RemoveAt(loopVariable);
						break;
					}
				}
			}
			retVal = new string[viewsFromXLList.Count];
			loopVariable = 0;
			foreach (string element in viewsFromXLList) {
				retVal[loopVariable] = element;
				loopVariable = (loopVariable + 1);
			}
			return retVal;
		}
		
		/// <summary>
		/// Looks up the company's connect string in SXRDB through the meta connection and prefixes
		/// it with the SQLOLEDB provider. With server "SRV" and database "DB1", the key is
		/// "SRV.DB1". With an empty server, the key is just "DB1".
		/// </summary>
		protected override string getCompanyConnectionString(garlaVik.Meta.Connection metaConnection, string companyServer, string companyDatabase) {
			OleDbConnection myOleDbConnection = null;
			OleDbCommand myOleDbCommand;
			string encryptedConnectionString;
			string companyConnectionString;
			string myOleDbCommandString = string.Empty;
			string databaseId = string.Empty;
			// Throws before any connection is made, because the lookup needs the meta connection's
			// OLE DB connect string.
			if ((metaConnection == null)) {
				System.ArgumentNullException ane = new System.ArgumentNullException();
				throw ane;
			}
			myOleDbConnection = new OleDbConnection(metaConnection.OleDbConnectString);
			try {
				if ((companyServer != "")) {
					databaseId = (companyServer + ("." + companyDatabase));
				}
				else {
					databaseId = companyDatabase;
				}
				myOleDbCommandString = "select ConnectStr from SXRDB where DatabaseId = ?";
				myOleDbCommand = new OleDbCommand(myOleDbCommandString, myOleDbConnection);
				myOleDbCommand.Parameters.AddWithValue("@DatabaseId", (object)databaseId ?? string.Empty);
				myOleDbConnection.Open();
				encryptedConnectionString = ((string)(myOleDbCommand.ExecuteScalar()));
			}
			finally {
				if ((myOleDbConnection != null)) {
					myOleDbConnection.Close();
				}
			}
			// A stored value that starts with a tab counts as encrypted. The tab is removed and
			// the rest is passed to EasyDecrypt. Any other value is used as it is.
			if (((encryptedConnectionString != "") 
						&& (encryptedConnectionString.IndexOf('\t') == 0))) {
				encryptedConnectionString = encryptedConnectionString.Remove(0, 1);
				encryptedConnectionString = SAP.Reporting.Crypto.EasyDecrypt(encryptedConnectionString);
			}
			companyConnectionString = ("Provider=SQLOLEDB;" + encryptedConnectionString);
			return companyConnectionString;
		}
		
		/// <summary>
		/// Updates the description, attribute type and MetaName of the XRUDF row matched by
		/// UdfRowID. The attribute type is written as its integer value. Exactly one row must
		/// change; otherwise an exception is thrown and no event is raised. A null field throws
		/// ArgumentNullException.
		/// </summary>
		protected override void alterFieldInXRUdfTable(UserDefinedField alterField) {
			OleDbConnection myOleDbConnection = null;
			OleDbCommand myOleDbCommand;
			if ((alterField != null)) {
				myOleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				try {
					myOleDbCommand = new OleDbCommand(("update XRUDF set Descriptio = ?, AttributeT = " 
								+ ((int)(alterField.MetaAttributeType)).ToString() 
								+ (", MetaName = ? where UDFID = " 
								+ alterField.UdfRowID.ToString())), myOleDbConnection);
					// TooltipText is stored in the Descriptio column. Null values are sent as
					// empty strings.
					myOleDbCommand.Parameters.AddWithValue("@Descriptio", (object)alterField.TooltipText ?? string.Empty);
					myOleDbCommand.Parameters.AddWithValue("@MetaName", (object)alterField.MetaName ?? string.Empty);
					myOleDbConnection.Open();
					if ((myOleDbCommand.ExecuteNonQuery() != 1)) {
						System.Exception e = new System.Exception("An error in the xrudf-table prevented completion of theoperation");
						throw e;
					}
					this.invokeDatabaseUpdatedEvent();
				}
				finally {
					if ((myOleDbConnection != null)) {
						myOleDbConnection.Close();
					}
				}
			}
			else {
				System.ArgumentNullException ane = new System.ArgumentNullException();
				throw ane;
			}
		}
		
		/// <summary>
		/// Picks the next UDFID as max(UDFID) + 1 and inserts the field under it, then returns that
		/// ID. An empty table gives DBNull, which is treated as 0, so the first ID is 1. If the
		/// current maximum is 41, the new row gets 42.
		/// </summary>
		protected override int addFieldToXRUdfTable(UserDefinedField addField) {
			OleDbConnection myOleDbConnection = null;
			OleDbCommand myOleDbCommand;
			int newUDFID = 0;
			object returnedValue = null;
			if ((addField != null)) {
				myOleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				try {
					myOleDbCommand = new OleDbCommand("select max(UDFID) from XRUDF", myOleDbConnection);
					myOleDbConnection.Open();
					returnedValue = myOleDbCommand.ExecuteScalar();
					if ((returnedValue == System.DBNull.Value)) {
						newUDFID = 0;
					}
					else {
						newUDFID = ((int)(returnedValue));
					}
					newUDFID = (newUDFID + 1);
					// The ID and attribute type are written into the SQL text. The four text
					// values are bound in order to the positional ? markers: ColumnId, Module,
					// Descriptio, MetaName.
					myOleDbCommand = new OleDbCommand(("insert into xrudf (UDFID, ColumnId, Module, AttributeT, Descriptio, " +
							"MetaName) VALUES (" 
								+ (newUDFID.ToString() 
								+ (", ?, ?, " 
								+ (((int)(addField.MetaAttributeType)).ToString() 
								+ ", ?, ?)")))), myOleDbConnection);
					myOleDbCommand.Parameters.AddWithValue("@ColumnId", (object)addField.FieldName ?? string.Empty);
					myOleDbCommand.Parameters.AddWithValue("@Module", (object)addField.ModuleName ?? string.Empty);
					myOleDbCommand.Parameters.AddWithValue("@Descriptio", (object)addField.TooltipText ?? string.Empty);
					myOleDbCommand.Parameters.AddWithValue("@MetaName", (object)addField.MetaName ?? string.Empty);
					myOleDbCommand.ExecuteNonQuery();
					this.invokeDatabaseUpdatedEvent();
				}
				finally {
					if ((myOleDbConnection != null)) {
						myOleDbConnection.Close();
					}
				}
			}
			else {
				System.ArgumentNullException ane = new System.ArgumentNullException();
				throw ane;
			}
			return newUDFID;
		}
		
		/// <summary>
		/// Deletes one XRUDF row by ID. An ID of 0 or less throws before any connection is opened.
		/// If the row count is not 1, the method throws and no event is raised.
		/// </summary>
		protected override void deleteFieldFromXRUdfTable(int UDFID) {
			OleDbConnection myOleDbConnection = null;
			OleDbCommand myOleDbCommand;
			if ((UDFID > 0)) {
				myOleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				try {
					myOleDbCommand = new OleDbCommand(("delete from XRUDF where UDFID = " + UDFID.ToString()), myOleDbConnection);
					myOleDbConnection.Open();
					if ((myOleDbCommand.ExecuteNonQuery() != 1)) {
						System.Exception e = new System.Exception("The UDFID was not found in the xrudf-table. The deletion could not proceed");
						throw e;
					}
					this.invokeDatabaseUpdatedEvent();
				}
				finally {
					if ((myOleDbConnection != null)) {
						myOleDbConnection.Close();
					}
				}
			}
			else {
				System.Exception e = new System.Exception("An invalid UDFID was sent as an argument to the function");
				throw e;
			}
		}
		
		/// <summary>
		/// Clears MetaName on every XRUDF row. No WHERE clause is used, and the update event is
		/// raised once afterwards.
		/// </summary>
		protected override void removeAllMetaNamesFromXRUdfTable() {
			OleDbConnection myOleDbConnection = null;
			OleDbCommand myOleDbCommand;
			myOleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try {
				myOleDbCommand = new OleDbCommand("update XRUDF set MetaName = \'\'", myOleDbConnection);
				myOleDbConnection.Open();
				myOleDbCommand.ExecuteNonQuery();
				this.invokeDatabaseUpdatedEvent();
			}
			finally {
				if ((myOleDbConnection != null)) {
					myOleDbConnection.Close();
				}
			}
		}
		
		/// <summary>
		/// Reads the server's collation first, because the generated join compares SQLDICTIONARY
		/// names with XRUDF.ColumnID under that collation. The query returns SQLDICTIONARY fields
		/// with FIELDID between 30000 and 60000 (both excluded) and FIELDTYPE other than 7, from
		/// base tables used by the given views. Each field is left-joined to its XRUDF row for the
		/// module.
		/// </summary>
		protected override string createSQLSelectToGetUdfs(string moduleName, string moduleViewNames) {
			string sqlString = "";
			OleDbConnection myOleDbConnection = null;
			OleDbCommand myOleDbCommand = null;
			OleDbDataReader myDataReader = null;
			object myValue = null;
			string collationString = string.Empty;
			try {
				myOleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				myOleDbConnection.Open();
				myOleDbCommand = new OleDbCommand("SELECT CONVERT(char(40), SERVERPROPERTY(\'collation\')) AS Collation", 
						myOleDbConnection);
				myDataReader = myOleDbCommand.ExecuteReader();
				// If the query returns no row, or a null collation, the method throws. This stops
				// the method from building a COLLATE clause with no name after it.
				if (myDataReader.Read()) {
					myValue = SAP.Reporting.Utils.GetValueFromDataReaderColumn(myDataReader, "Collation");
					if ((myValue != null)) {
						collationString = ((string)(myValue));
						collationString = collationString.Trim();
					}
					else {
						System.Exception e = new System.Exception("No collation found for this database-server");
						throw e;
					}
				}
				else {
					System.Exception e = new System.Exception("No collation found for this database-server");
					throw e;
				}
			}
			finally {
				if ((myOleDbConnection != null)) {
					myOleDbConnection.Close();
				}
			}
			sqlString = ("SELECT DISTINCT e.UDFID AS UDFRowID,a.SQLNAME AS FieldName,a.NAME AS FieldDescription,e.AttributeT" +
					" AS AttributeType,a.FIELDTYPE AS TypeID,a.STRSIZE AS SizeID,e.Descriptio AS TooltipText,b.SQLN" +
					"AME AS TableName,c.VIEW_NAME AS ViewName,e.MetaName AS MetaName FROM" +
					" SQLDICTIONARY a JOIN SQLDICTIONARY b ON (a.TABLEID = b.TABLEID AND b.FIELDID = 0) JOIN INFORMATIO" +
					"N_SCHEMA.VIEW_TABLE_USAGE c ON c.TABLE_NAME = b.SQLNAME JOIN INFORMATION_SCHEMA.TABLES d ON b.SQ" +
					"LNAME = d.TABLE_NAME LEFT OUTER JOIN XRUDF e ON (a.SQLNAME = e.ColumnID COLLATE "
						+ (collationString + (" AND e.Module ='"
						+ ((moduleName ?? string.Empty).Replace("'", "''") + ("\') WHERE a.FIELDID > 30000 AND a.FIELDID < 60000 AND d.TABLE_TYPE = \'BASE " +
						"TABLE\' AND c.VIEW_NAME IN (" + (moduleViewNames + ") AND a.FIELDTYPE <> 7 ORDER BY a.SQLNAME"))))));
			return sqlString;
		}
		
		/// <summary>
		/// Builds a query for XRUDF rows whose ColumnId no longer matches any SQLDICTIONARY name,
		/// ordered by UDFID. The server collation is applied to the comparison in the same way as
		/// in createSQLSelectToGetUdfs.
		/// </summary>
		protected override string createSQLSelectToGetDeletedUdfs() {
			string sqlString = "";
			OleDbConnection myOleDbConnection = null;
			OleDbCommand myOleDbCommand = null;
			OleDbDataReader myDataReader = null;
			object myValue = null;
			string collationString = string.Empty;
			try {
				myOleDbConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				myOleDbConnection.Open();
				myOleDbCommand = new OleDbCommand("SELECT CONVERT(char(40), SERVERPROPERTY(\'collation\')) AS Collation", 
						myOleDbConnection);
				myDataReader = myOleDbCommand.ExecuteReader();
				if (myDataReader.Read()) {
					myValue = SAP.Reporting.Utils.GetValueFromDataReaderColumn(myDataReader, "Collation");
					if ((myValue != null)) {
						collationString = ((string)(myValue));
						collationString = collationString.Trim();
					}
					else {
						System.Exception e = new System.Exception("No collation found for this database-server");
						throw e;
					}
				}
				else {
					System.Exception e = new System.Exception("No collation found for this database-server");
					throw e;
				}
			}
			finally {
				if ((myOleDbConnection != null)) {
					myOleDbConnection.Close();
				}
			}
			sqlString = ("select DISTINCT a.UDFID AS UDFRowID,a.ColumnId AS FieldName,a.Module AS ModuleName,a.MetaName " +
					"AS MetaName FROM XRUDF AS a LEFT OUTER JOIN SQLDICTIONARY AS b ON" +
					" a.ColumnId COLLATE " 
						+ (collationString + " = b.SQLNAME WHERE b.SQLNAME IS NULL ORDER BY UDFID"));
			return sqlString;
		}
		
		/// <summary>
		/// Maps one row from the SELECTs above to a UserDefinedField. Each column is read in its
		/// own try block, so a missing column or a cast that fails leaves that property at its
		/// default and the rest are still read. A null reader gives an empty field.
		/// </summary>
		protected override UserDefinedField getUdfValuesFromDataReaderRow(OleDbDataReader dataReader) {
			UserDefinedField retVal = null;
			object myValue = null;
			int sizeID = 0;
			int typeID = 0;
			retVal = new UserDefinedField();
			if ((dataReader == null)) {
				return retVal;
			}
			try {
				// This must be read first, because a found UDFRowID replaces retVal with a new
				// object. Any property set before this point would be lost.
				myValue = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "UDFRowID");
				if ((myValue != null)) {
					retVal = new UserDefinedField(((int)(myValue)));
				}
			}
			catch {
			}
			try {
				myValue = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "FieldName");
				if ((myValue != null)) {
					retVal.FieldName = ((string)(myValue));
				}
			}
			catch {
			}
			try {
				myValue = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "FieldDescription");
				if ((myValue != null)) {
					retVal.FieldDescription = ((string)(myValue));
				}
			}
			catch {
			}
			try {
				myValue = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "AttributeType");
				if ((myValue != null)) {
					retVal.MetaAttributeType = ((MetaAttributeTypes)(((short)(myValue))));
				}
			}
			catch {
			}
			try {
				myValue = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "TypeID");
				if ((myValue != null)) {
					typeID = ((int)(myValue));
					// FIELDTYPE codes are mapped as follows: 0 becomes VARCHAR, 8 becomes TEXT, 3
					// becomes DATETIME, and 1, 2 and 4 become DOUBLE. Any other code becomes
					// UNKNOWN in both type properties.
					switch (typeID) {
						case 0:
							retVal.MetaDataType = EIXDataType.String;
							retVal.UDFDataType = UDFDataTypes.VARCHAR;
							break;
						case 8:
							retVal.MetaDataType = EIXDataType.String;
							retVal.UDFDataType = UDFDataTypes.TEXT;
							break;
						case 3:
							retVal.MetaDataType = EIXDataType.DateTime;
							retVal.UDFDataType = UDFDataTypes.DATETIME;
							break;
						case 1:
						case 2:
						case 4:
							retVal.MetaDataType = EIXDataType.Double;
							retVal.UDFDataType = UDFDataTypes.DOUBLE;
							break;
						default:
							retVal.MetaDataType = EIXDataType.Unknown;
							retVal.UDFDataType = UDFDataTypes.UNKNOWN;
							break;
					}
				}
			}
			catch {
			}
			try {
				myValue = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "SizeID");
				if ((myValue != null)) {
					sizeID = ((int)(myValue));
					retVal.SizeID = ((short)(sizeID));
				}
			}
			catch {
			}
			try {
				myValue = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "TooltipText");
				if ((myValue != null)) {
					retVal.TooltipText = ((string)(myValue));
				}
			}
			catch {
			}
			try {
				myValue = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "MetaName");
				if ((myValue != null)) {
					retVal.MetaName = ((string)(myValue));
				}
			}
			catch {
			}
			return retVal;
		}
		
		/// <summary>
		/// The marker text this class hands to the base class as its user comment.
		/// </summary>
		protected override string getUserComment() {
			return "--USER-DEFINED";
		}
		
		/// <summary>
		/// Builds a typed NULL column for the fact view, so the column gets a type but no data.
		/// With SizeID 30 and alias "Cust", a string field gives ",CONVERT(nvarchar(30), NULL) AS
		/// [Cust]". DateTime fields get a datetime NULL, and any other type gets a plain NULL. Each
		/// phrase starts with a comma and ends with CRLF, so phrases can be added one after another
		/// to a column list.
		/// </summary>
		protected override string getFactViewColumnPhrase(UserDefinedField userDefinedField, string columnAlias) {
			string userFieldPhrase = string.Empty;
			switch (userDefinedField.MetaDataType) {
				case EIXDataType.Text:
				case EIXDataType.String:
					userFieldPhrase = (",CONVERT(nvarchar(" 
								+ (userDefinedField.SizeID.ToString() 
								+ ("), NULL) AS [" 
								+ (columnAlias + "]\r\n"))));
					break;
				case EIXDataType.DateTime:
					userFieldPhrase = (",CONVERT(datetime, NULL) AS [" + (columnAlias + "]\r\n"));
					break;
				default:
					userFieldPhrase = (",NULL AS [" + (columnAlias + "]\r\n"));
					break;
			}
			return userFieldPhrase;
		}
		
		/// <summary>
		/// Builds the view column that selects the real field. With table alias "t", field "USRF"
		/// and alias "Region", the result is ",[t].[USRF] AS [Region]". TEXT fields are wrapped in
		/// convert(nvarchar(2000), ...). An empty table alias leaves the column unqualified.
		/// </summary>
		protected override string getViewColumnPhrase(UserDefinedField userDefinedField, string columnAlias, string tableAlias) {
			string retVal = string.Empty;
			if ((tableAlias != "")) {
				if ((userDefinedField.UDFDataType == UDFDataTypes.TEXT)) {
					retVal = (",convert(nvarchar(2000),[" + (tableAlias + ("].[" + (userDefinedField.FieldName + ("]) AS [" + (columnAlias + "]\r\n"))))));
				}
				else {
					retVal = (",[" + (tableAlias + ("].[" + (userDefinedField.FieldName + ("] AS [" + (columnAlias + "]\r\n")))))
								);
				}
			}
			else {
				if ((userDefinedField.UDFDataType == UDFDataTypes.TEXT)) {
					retVal = (",convert(nvarchar(2000),[" + (userDefinedField.FieldName + ("]) AS [" + (columnAlias + "]\r\n"))));
				}
				else {
					retVal = (",[" + (userDefinedField.FieldName + ("] AS [" + (columnAlias + "]\r\n"))));
				}
			}
			return retVal;
		}
	}
}
