using System;
using SAP.Reporting;
using System.Data.OleDb;
using System.Collections;


namespace garlaVik.UDF
{
	/// <summary>
	/// SQL Server variant of the UDF handling, accessed through OleDb.
	/// </summary>
	public class UserDefinedFieldsSAPB1SQLServer : UserDefinedFieldsVALBETRO
	{
		/// <summary>
		/// Create a new instance of the UserDefinedFieldsSAPB1SQLServer- class
		/// </summary>
		/// <param name="mutils">A MetaUtils-object from MetaObjectLibrary.</param>
		/// <param name="companyServer">The database-server that should be inspected for UDFs</param>
		/// <param name="companyDatabase">The database on the companyServer that should be inspected for UDFs</param>
		public UserDefinedFieldsSAPB1SQLServer(MetaUtils mutils, string companyServer, string companyDatabase) : base(mutils, companyServer, companyDatabase)
		{
		}

		/// <summary>
		/// Create a new instance of the UserDefinedFieldsSAPB1SQLServer- class
		/// </summary>
		/// <param name="copy"> A copy of the UserDefinedFieldsSAPB1SQLServer that should be copied.</param>
		public UserDefinedFieldsSAPB1SQLServer(UserDefinedFieldsSAPB1SQLServer copy) : base ((UserDefinedFieldsVALBETRO)copy)
		{
		}

		/// <summary>
		/// Gets the select-clause behind a given view on the current database
		/// </summary>
		/// <param name="viewName">The name of the view to get the select-clause behind</param>
		public override string GetViewDefinition(string viewName)
		{
			string s ="";
			OleDbConnection cn =null;
			OleDbCommand cmd = null;
			string selectString = "";
			OleDbDataReader dr = null;

			
			cn =new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try
			{
				// syscomments can hold a long view definition split over several rows. ORDER BY
				// colid keeps the pieces in order so the concatenation below rebuilds the full
				// text. An unknown view gives an empty string.
				selectString = "SELECT b.text FROM sysobjects a JOIN syscomments b on a.id = b.id WHERE a.name = ? AND a.type = 'V' ORDER BY b.colid";
				cmd = new OleDbCommand(selectString, cn);
				// OleDb binds "?" placeholders by position, so the parameter name is ignored. A
				// null name is sent as an empty string so a value is always bound.
				cmd.Parameters.AddWithValue("@ViewName", (object)viewName ?? string.Empty);
				cn.Open();
				dr = cmd.ExecuteReader();

				while (dr.Read())
				{
					if (dr.IsDBNull(0) == false)
					{
						s += dr.GetString(0);
					}
				}
			}
			finally
			{
				if (cn != null)
				{
					cn.Close();
				}
			}

			return s;
		}//GetViewDefinition

		/// <summary>
		/// Searches the underlying database for all views representing the
		/// facts of VALBETRO
		/// </summary>
		public override string[] GetAllXLRViewNames()
		{
			string selectStr ="";
			OleDbConnection cn =null;
			OleDbCommand cmd = null;
			OleDbDataReader dr = null;
			string[] viewNameList = null;
			ArrayList viewNames = null;
			int counter = 0;


			cn =new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try
			{
				// Only views whose names start with "ixv" count as XLR views. No matches gives a
				// zero-length array.
				selectStr = "SELECT DISTINCT TABLE_NAME FROM INFORMATION_SCHEMA.VIEWS WHERE TABLE_NAME LIKE 'ixv%'";
				cmd = new OleDbCommand(selectStr, cn);
				cn.Open();
				dr = cmd.ExecuteReader();

				viewNames = new ArrayList();
				while (dr.Read())
				{
					viewNames.Add(dr.GetString(0));
				}
			}
			finally
			{
				if (cn != null)
				{
					cn.Close();
				}
			}

			//copy the name collection to a string-array
			viewNameList = new string[viewNames.Count];
			counter =0;
			foreach(string viewName in viewNames)
			{
				viewNameList[counter] = viewName;
				counter++;
			}
			return viewNameList;
		}//GetAllXLRViewNames


		/// <summary>
		/// Replaces the select-clause behind a viewname with a new select clause
		/// </summary>
		/// <param name="viewName">The viewName that should be altered</param>
		/// <param name="newViewDefinition">The new select-clause to apply to the viewName</param>
		public override void AlterView(string viewName, string newViewDefinition)
		{
			OleDbConnection cn =null;
			OleDbCommand cmd = null;
			
			cn = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			cmd = new OleDbCommand();
			cmd.Connection = cn;
			cmd.CommandText = "alter view " + viewName + " as " + newViewDefinition;
			try
			{
				cn.Open();
				cmd.ExecuteNonQuery();
				// The event is raised only after the ALTER succeeded.
				this.invokeDatabaseUpdatedEvent();

			}
			finally
			{
				if (cn != null)
				{
					cn.Close();
				}
			}
		}//AlterView


		/// <summary>
		/// Recompiles an existing XLR-view
		/// </summary>
		/// <param name="viewName">The name of the view that should be recompiled.</param>
		public override void RecompileView(string viewName)
		{
			OleDbConnection cn =null;
			OleDbCommand cmd = null;
			string cmdString = "";

			cn =new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try
			{
				// sp_refreshview rebuilds the stored metadata of the view after its underlying
				// tables change.
				cmdString = "exec sp_refreshview ?";

				cmd = new OleDbCommand(cmdString, cn);
				cmd.Parameters.AddWithValue("@ViewName", (object)viewName ?? string.Empty);
				cn.Open();
				cmd.ExecuteNonQuery();
			}
			finally
			{
				if (cn != null)
				{
					cn.Close();
				}
			}
		}//RecompileView


		/// <summary>
		/// Returns all XLR-views, as their validity is not checked on SQL Server.
		/// </summary>
		public override string[] GetInvalidXLRViews()
		{
			// SQL Server validity is not checked here, so every XLR view is reported.
			return this.GetAllXLRViewNames();
		}//GetInvalidXLRViews
		
		#region Protected

		/// <summary>
		/// Gets the connection-string to a VALBETRO-company. This is a string
		/// that uses ole-db syntax to connect to the company-database in the VALBETRO 
		/// system. Connects are read from a crypted string.
		/// </summary>
		/// <param name="metaConnection">A connect-object to the garlaVik meta-database</param>
		/// <param name="companyServer">The server that the company-database is running on</param>
		/// <param name="companyDatabase">The name of the database to get the connection-string to</param>
		/// <returns>A OLEDB-connectionstring to the VALBETRO company-database</returns>
		protected override string getCompanyConnectionString(garlaVik.Meta.Connection metaConnection,string companyServer, string companyDatabase)
		{
			OleDbConnection cn =null;
			OleDbCommand cmd = null;
			string connectionString;
			string selectString = string.Empty;
			string databaseId;

			// Checked before any connection is made.
			if (metaConnection == null)
			{
				throw new ArgumentNullException();
			}

			//Connect to the garlaVik database.
			cn =new OleDbConnection(metaConnection.OleDbConnectString);
			try
			{
				// This builds the SXRDB key. Server "SRV1" with database "DEMO" gives "SRV1.DEMO",
				// and an empty server gives "DEMO". A null server is not equal to "", so it gives
				// ".DEMO".
				if (companyServer != "")
				{
					databaseId = companyServer + "." + companyDatabase;
				}
				else
				{
					databaseId = companyDatabase;
				}
				selectString = "select ConnectStr from SXRDB where DatabaseId = ?";
				cmd = new OleDbCommand(selectString, cn);
				cmd.Parameters.AddWithValue("@DatabaseId", (object)databaseId ?? string.Empty);
				cn.Open();
			
				// ExecuteScalar returns null when no SXRDB row matches, and this is handled below.
				connectionString = (string)cmd.ExecuteScalar();
			}
			finally
			{
				if (cn !=null)
				{
					cn.Close();
				}
			}
		
			//if the target database could not be found in this database then throw an exception
			if (connectionString == null)
			{
				throw new Exception("The requested connectionstring could not be found in the database. The connectionstring searched for was: MetaDatabase-server: "
					+ metaConnection.Server + ", metadatabase: " + metaConnection.Database
					+ ", company-server: " + companyServer 
					+ ", company-database " + companyDatabase);
			}
	
			//An sap-b1 connection string that starts with a tab-character is encrypted.

			if (connectionString != "")
			{
				// A leading tab marks an encrypted string. The tab is stripped before decrypting,
				// so "\tXYZ" passes "XYZ" to EasyDecrypt.
				if (connectionString.IndexOf('\t') == 0)
				{
					connectionString = connectionString.Remove(0, 1);
					connectionString = Crypto.EasyDecrypt(connectionString);
				}
			}
			else
			{
				// An empty stored string is treated the same as a missing row.
				throw new Exception("The requested connectionstring could not be found in the database. The connectionstring searched for was: MetaDatabase-server: "
					+ metaConnection.Server + ", metadatabase: " + metaConnection.Database
					+ ", company-server: " + companyServer 
					+ ", company-database " + companyDatabase);
			}

			// The provider is prefixed after decryption, so the stored value holds only the
			// remainder of the connection string.
			connectionString = "Provider=SQLOLEDB;" + connectionString;
		
			return connectionString;
		}//GetCompanyConnectionString


		/// <summary> 
		/// Update the specified fields in an XRUDF-table with new values.
		/// </summary>
		/// <param name="alterField">The field holding the new values; its UdfRowID identifies the row to update</param>
		protected override void alterFieldInXRUdfTable(UserDefinedField alterField)
		{
			OleDbConnection cn =null;
			OleDbCommand cmd = null;

			if (alterField != null)
			{
				cn =new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				try
				{
					// Numeric values are embedded in the text. The two parameters below must keep
					// the placeholder order: Descriptio, then MetaName.
					cmd = new OleDbCommand("update XRUDF set Descriptio = ?, AttributeT = " + ((int)alterField.MetaAttributeType).ToString() 
						+ ", MetaName = ? where UDFID = " + alterField.UdfRowID.ToString(), cn);
					cmd.Parameters.AddWithValue("@Descriptio", (object)alterField.TooltipText ?? string.Empty);
					cmd.Parameters.AddWithValue("@MetaName", (object)alterField.MetaName ?? string.Empty);
					cn.Open();
					// Exactly one row must change. An unknown UDFID throws, and the update event
					// is not raised.
					if (cmd.ExecuteNonQuery() != 1)
					{
						throw new Exception("An error in the xrudf-table prevented completion of the"
							+ "operation");
					}
					this.invokeDatabaseUpdatedEvent();

				}
				finally
				{
					if (cn != null)
					{
						cn.Close();
					}
				}
			}
			else
			{
				throw new ArgumentNullException();
			}
		}//alterFieldInXRUdfTable

		protected override int addFieldToXRUdfTable(UserDefinedField addField)
		{
			OleDbConnection cn =null;
			OleDbCommand cmd = null;
			int maxUDFID = 0;
			object udfRowId = null;


			if (addField != null)
			{
				cn = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				try
				{
					// The new id is max + 1. An empty table returns DBNull, so the first id is 1;
					// a max of 41 gives 42. The value is returned to the caller.
					cmd = new OleDbCommand("select max(UDFID) from XRUDF", cn);
					cn.Open();
					udfRowId = cmd.ExecuteScalar();
					if (udfRowId == System.DBNull.Value)
					{
						maxUDFID = 0;
					}
					else
					{
						// The cast requires UDFID to be an int column.
						maxUDFID = (int)udfRowId;
					}
					maxUDFID++;
					cmd = new OleDbCommand("insert into XRUDF (UDFID, ColumnId, Module, AttributeT, Descriptio, MetaName) VALUES (" 
						+ maxUDFID.ToString() + ", ?, ?, " + ((int)addField.MetaAttributeType).ToString() + ", ?, ?)", cn);
					cmd.Parameters.AddWithValue("@ColumnId", (object)addField.FieldName ?? string.Empty);
					cmd.Parameters.AddWithValue("@Module", (object)addField.ModuleName ?? string.Empty);
					cmd.Parameters.AddWithValue("@Descriptio", (object)addField.TooltipText ?? string.Empty);
					cmd.Parameters.AddWithValue("@MetaName", (object)addField.MetaName ?? string.Empty);
					cmd.ExecuteNonQuery();
					this.invokeDatabaseUpdatedEvent();

				}
				finally
				{
					if (cn != null)
					{
						cn.Close();
					}
				}
			}
			else
			{
				throw new ArgumentNullException();
			}
			return maxUDFID;
		}//addFieldToXRUdfTable


		/// <summary>
		/// Remove one field from the xrudf-table
		/// </summary>
		/// <param name="UDFID">The UDFID (Unique key) to be removed</param>
		protected override void deleteFieldFromXRUdfTable(int UDFID)
		{
			OleDbConnection cn =null;
			OleDbCommand cmd = null;

			// Ids start at 1, so zero or negative values are rejected before any connection is
			// opened.
			if (UDFID > 0)
			{
				//Connect to the database indicated by connectionstring.
				cn = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				try
				{
					cmd = new OleDbCommand("delete from XRUDF where UDFID = " + UDFID.ToString(), cn);
					cn.Open();
					// Zero rows deleted means the id did not exist; the event is raised only after
					// a single-row delete.
					if (cmd.ExecuteNonQuery() != 1)
					{
						throw new Exception("The UDFID was not found in the xrudf-table. The deletion could not proceed");
					}
					this.invokeDatabaseUpdatedEvent();

				}
				finally
				{
					if (cn != null)
					{
						cn.Close();
					}
					}
			}
			else
			{
				throw new Exception("An invalid UDFID was sent as an argument to the function");
			}
		}//deleteFieldFromXRUdfTable


		/// <summary>
		/// Remove all MetaNames from the XRUDF-table to ensure that dependencies towards fields
		/// are cleared
		/// </summary>
		protected override void removeAllMetaNamesFromXRUdfTable()
		{
			OleDbConnection cn =null;
			OleDbCommand cmd = null;

			//Connect to the database indicated by connectionstring.
			cn = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try
			{
				// Sets MetaName to an empty string, not NULL, on every row.
				cmd = new OleDbCommand("update XRUDF set MetaName = ''", cn);
				cn.Open();
				cmd.ExecuteNonQuery();
				this.invokeDatabaseUpdatedEvent();

			}
			finally
			{
				if (cn != null)
				{
					cn.Close();
				}
			}
		}//removeAllMetaNamesFromXRUdfTable


		/// <summary>
		/// Create a select-clause that can be used to extract user-defined
		/// fieldnames from the underlying VALBETRO-database
		/// </summary>
		/// <param name="moduleName">
		/// Indicates which valbetro-modules to look for UDFs in
		/// </param>
		/// <param name="moduleViewNames">
		/// A comma-separated list of quoted view-names belonging to the module
		/// </param>
		/// <returns>
		/// A select-phrase that can be used to extract user-defined-fieldnames
		/// for a specified module in valbetro.
		/// </returns>
		protected override string createSQLSelectToGetUdfs(string moduleName, string moduleViewNames)
		{
			string selectText ="";
			OleDbConnection cn =null;
			OleDbCommand cmd = null;
			OleDbDataReader dr = null;
			object collationValue = null;
			string collation = string.Empty;

			try
			{
				cn =new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				cn.Open();
				// The server collation is forced onto one side of the CUFD/XRUDF join below, which
				// avoids a collation-conflict error when the two columns differ. char(40) pads
				// with spaces, hence the Trim.
				cmd = new OleDbCommand("SELECT CONVERT(char(40), SERVERPROPERTY('collation')) AS Collation", cn);
				dr = cmd.ExecuteReader();
				if (dr.Read())
				{
					collationValue = Utils.GetValueFromDataReaderColumn(dr, "Collation");
					if (collationValue != null)
					{
						collation = (string)collationValue;
						collation = collation.Trim();
					}
					else
					{
						throw new Exception("No collation found for this database-server");
					}
				}
				else
				{
					throw new Exception("No collation found for this database-server");
				}
			}
			finally
			{
				if (cn != null)
				{
					cn.Close();
				}
			}
			

			selectText = "SELECT DISTINCT d.UDFID AS UDFRowID,"
				+ "a.AliasID AS FieldName,"
				+ "a.Descr AS FieldDescription,"
				+ "d.AttributeT AS AttributeType,"
				+ "a.TypeID AS TypeID,"
				+ "a.SizeID AS SizeID,"
				+ "d.Descriptio AS TooltipText,"
				+ "a.TableID AS TableName,"
				+ "b.VIEW_NAME AS ViewName,"
				+ "d.MetaName AS MetaName "
				+ "FROM CUFD a " 
				+ "JOIN INFORMATION_SCHEMA.VIEW_TABLE_USAGE b "
				+ "ON  b.TABLE_NAME = a.TableID "
				+ "JOIN INFORMATION_SCHEMA.TABLES c "
				+ "ON a.TableID = c.TABLE_NAME "
				+ "LEFT OUTER JOIN XRUDF d "
				+ "ON (a.AliasID = d.ColumnID COLLATE " +  collation 
				+ " AND d.Module ='" + (moduleName == null ? null : moduleName.Replace("'", "''")) +"') "
				+ "WHERE b.VIEW_NAME IN (" + moduleViewNames + ") "
				+ "AND c.TABLE_TYPE = 'BASE TABLE' "
				+ "ORDER BY FieldName";
				
			return selectText;
		}//createSQLSelectToGetUdfs

		/// <summary>
		/// Returns a Select-phrase tha can be used to get all udfs that should
		/// not exist anymore since the underlying udfs have been removed
		/// </summary>
		protected override string createSQLSelectToGetDeletedUdfs()
		{
			string selectText ="";
			OleDbConnection cn =null;
			OleDbCommand cmd = null;
			OleDbDataReader dr = null;
			object collationValue = null;
			string collation = string.Empty;

			try
			{
				cn =new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				cn.Open();
				cmd = new OleDbCommand("SELECT CONVERT(char(40), SERVERPROPERTY('collation')) AS Collation", cn);
				dr = cmd.ExecuteReader();
				if (dr.Read())
				{
					collationValue = Utils.GetValueFromDataReaderColumn(dr, "Collation");
					if (collationValue != null)
					{
						collation = (string)collationValue;
						collation = collation.Trim();
					}
					else
					{
						throw new Exception("No collation found for this database-server");
					}
				}
				else
				{
					throw new Exception("No collation found for this database-server");
				}
			}
			finally
			{
				if (cn != null)
				{
					cn.Close();
				}
			}
			
			// Returns XRUDF rows whose ColumnId no longer matches any CUFD AliasID, that is,
			// registrations left behind by removed fields.
			selectText = "select DISTINCT a.UDFID AS UDFRowID,a.ColumnId AS FieldName,a.Module AS ModuleName,"
				+ "a.MetaName AS MetaName "
				+ "FROM XRUDF AS a LEFT OUTER JOIN CUFD AS b ON " 
				+	"a.ColumnId COLLATE " + collation + " = b.AliasID " 
				+	"WHERE b.AliasID IS NULL " 
				+"ORDER BY UDFRowID";
			return selectText;
		}//createSQLSelectToGetDeletedUdfs

		/// <summary>
		/// Reads each column on its own. Any error from Utils.GetValueFromDataReaderColumn is
		/// swallowed and the property keeps its default. Only a failed cast (exceptionThrown set)
		/// is rethrown. This lets readers from both select phrases be used, even though the
		/// deleted-udfs phrase has no FieldDescription, TypeID or SizeID columns.
		/// </summary>
		protected override UserDefinedField getUdfValuesFromDataReaderRow(OleDbDataReader dataReader)
		{
			UserDefinedField udf = null;
			object currentObject = null;
			string typeId = string.Empty;
			bool exceptionThrown = false;
			
			udf = new UserDefinedField();

			// A null reader yields an empty field rather than an exception.
			if (dataReader == null)
			{
				return udf;
			}
			
			exceptionThrown = false;
			try
			{
				currentObject = Utils.GetValueFromDataReaderColumn(dataReader, "UDFRowID");
				if (currentObject != null)
				{
					try
					{
						// This replaces udf with a new instance, so the UDFRowID read must come
						// first or the fields set before it are dropped.
						udf = new UserDefinedField((int)currentObject);
					}
					catch
					{
						exceptionThrown = true;
						throw;
					}
				}
			}
			catch
			{
				if (exceptionThrown)
				{
					throw;
				}
			}

			exceptionThrown = false;
			try
			{
				currentObject = Utils.GetValueFromDataReaderColumn(dataReader, "FieldName");
				if (currentObject != null)
				{
					try
					{
						udf.FieldName = (string)currentObject;
					}
					catch
					{
						exceptionThrown = true;
						throw;
					}
				}

			}
			catch
			{
				if (exceptionThrown)
				{
					throw;
				}
			}

			exceptionThrown = false;
			try
			{
				currentObject = Utils.GetValueFromDataReaderColumn(dataReader, "FieldDescription");
				if (currentObject != null)
				{
					try
					{
						udf.FieldDescription= (string)currentObject;
					}
					catch
					{
						exceptionThrown = true;
						throw;
					}
				}
			}
			catch
			{
				if (exceptionThrown)
				{
					throw;
				}
			}

			exceptionThrown = false;
			try
			{
				currentObject = Utils.GetValueFromDataReaderColumn(dataReader, "AttributeType");
				if (currentObject != null)
				{
					try
					{
						udf.MetaAttributeType = (MetaAttributeTypes)((int)currentObject);
					}
					catch
					{
						exceptionThrown = true;
						throw;
					}
				}

			}
			catch
			{
				if (exceptionThrown)
				{
					throw;
				}
			}
			
			exceptionThrown = false;
			try
			{
				currentObject = Utils.GetValueFromDataReaderColumn(dataReader, "SizeID");
				if (currentObject != null)
				{
					try
					{
						// The cast requires SizeID to arrive as a 16-bit value.
						udf.SizeID = (short)currentObject;
					}
					catch
					{
						exceptionThrown = true;
						throw;
					}
				}
			}
			catch
			{
				if (exceptionThrown)
				{
					throw;
				}
			}

			exceptionThrown = false;
			try
			{
				currentObject = Utils.GetValueFromDataReaderColumn(dataReader, "TypeID");
				if (currentObject != null)
				{
					try
					{
						typeId = (string)currentObject;
					}
					catch
					{
						exceptionThrown = true;
						throw;
					}
					// The "M" branch overwrites the SizeID read just above with 2000, so SizeID
					// must stay ahead of TypeID in this method or the override is lost.
					switch (typeId)
					{
						case "A":
							udf.MetaDataType = garlaVik.Meta.EIXDataType.DATATYPE_STRING;
							udf.UDFDataType  = UDFDataTypes.VARCHAR;
							break;
						case "M":
							udf.MetaDataType = garlaVik.Meta.EIXDataType.DATATYPE_STRING;
							udf.UDFDataType  = UDFDataTypes.TEXT;
							udf.SizeID = 2000;
							break;
						case "D":
							udf.MetaDataType = garlaVik.Meta.EIXDataType.DATATYPE_DATE;
							udf.UDFDataType  = UDFDataTypes.DATETIME;
							break;
						// Both "B" and "N" map to a numeric double.
						case "B"://Yes and no in one field
						case "N":
							udf.MetaDataType = garlaVik.Meta.EIXDataType.DATATYPE_NUMBER;
							udf.UDFDataType  = UDFDataTypes.DOUBLE;
							break;
						default:
							udf.MetaDataType = garlaVik.Meta.EIXDataType.DATATYPE_UNKNOWN;
							udf.UDFDataType  = UDFDataTypes.UNKNOWN;
							break;
					}
				}
			}
			catch
			{
				if (exceptionThrown)
				{
					throw;
				}
			}

			exceptionThrown = false;
			try
			{
				currentObject = Utils.GetValueFromDataReaderColumn(dataReader, "TooltipText");
				if (currentObject != null)
				{
					try
					{
						udf.TooltipText= (string)currentObject;
					}
					catch
					{
						exceptionThrown = true;
						throw;
					}
				}
			}
			catch
			{
				if (exceptionThrown)
				{
					throw;
				}
			}

			exceptionThrown = false;
			try
			{
				currentObject = Utils.GetValueFromDataReaderColumn(dataReader, "MetaName");
				if (currentObject != null)
				{
					try
					{
						udf.MetaName = (string)currentObject;
					}
					catch
					{
						exceptionThrown = true;
						throw;
					}
				}
			}
			catch
			{
				if (exceptionThrown)
				{
					throw;
				}
			}

			return udf;
		}

		protected override string getUserComment()
		{
			// Marker text used in generated view definitions to tag user-defined parts.
			return "--USER-DEFINED";
		}//getUserComment


		protected override string getFactViewColumnPhrase(UserDefinedField userDefinedField,string columnAlias)
		{
			string columnPhrase = "";

			switch (userDefinedField.MetaDataType)
			{
				case (garlaVik.Meta.EIXDataType.DATATYPE_STRING):
				case (garlaVik.Meta.EIXDataType.DATATYPE_TEXT):
					//Start building the select clause
					columnPhrase = ",CONVERT(nvarchar(" + userDefinedField.SizeID.ToString() + "), NULL) AS [" + escapeBracketedIdentifier(columnAlias) + "]\r\n";
					break;
				case (garlaVik.Meta.EIXDataType.DATATYPE_DATE):
					columnPhrase = ",CONVERT(datetime, NULL) AS [" + escapeBracketedIdentifier(columnAlias) + "]\r\n";
					break;
				default:
					columnPhrase = ",NULL AS [" + escapeBracketedIdentifier(columnAlias) + "]\r\n";
					break;
			}

			return columnPhrase;
		}//getFactViewColumnPhrase


		protected override string getViewColumnPhrase(UserDefinedField userDefinedField, string columnAlias, string tableAlias)
		{
			string selectString = string.Empty;
			// tableAlias must not be null, because ToUpper is called on it.
			string tableAliasChecker = tableAlias.ToUpper();

			// An empty alias, or one that is really a keyword (LEFT, INNER, FROM, WHERE in any
			// case), is treated as no alias, so the column stays unqualified.
			if (tableAlias !="" && tableAliasChecker != "LEFT" && tableAliasChecker != "INNER" 
				 && tableAliasChecker != "FROM" && tableAliasChecker != "WHERE")
			{
				if (userDefinedField.UDFDataType == UDFDataTypes.TEXT)
				{
					// TEXT fields are converted to nvarchar(2000), matching the 2000 size set for
					// type "M". With alias "T0", field "Color" and column alias "Colour" the
					// non-TEXT form is ",[T0].[U_Color] AS [Colour]\r\n".
					selectString = ",convert(nvarchar(2000),[" + escapeBracketedIdentifier(tableAlias) + "].[U_" + escapeBracketedIdentifier(userDefinedField.FieldName) + "]) AS [" + escapeBracketedIdentifier(columnAlias) + "]\r\n";
				}
				else
				{
					selectString = ",[" + escapeBracketedIdentifier(tableAlias) + "].[U_" + escapeBracketedIdentifier(userDefinedField.FieldName) + "] AS [" + escapeBracketedIdentifier(columnAlias) + "]\r\n";
				}
			}
			else
			{
				if (userDefinedField.UDFDataType == UDFDataTypes.TEXT)
				{
					//Start building the select clause
					selectString = ",convert(nvarchar(2000),[U_" + escapeBracketedIdentifier(userDefinedField.FieldName) + "]) AS [" + escapeBracketedIdentifier(columnAlias) + "]\r\n";
				}
				else
				{
					selectString = ",[U_" + escapeBracketedIdentifier(userDefinedField.FieldName) + "] AS [" + escapeBracketedIdentifier(columnAlias) + "]\r\n";
				}
			}

			return selectString;
		}//getViewColumnPhrase

		private static string escapeBracketedIdentifier(string identifier)
		{
			// Doubling "]" keeps the name inside its brackets: "a]b" becomes "a]]b". Null is
			// returned unchanged.
			return identifier == null ? identifier : identifier.Replace("]", "]]");
		}//escapeBracketedIdentifier
		#endregion


	}
}
