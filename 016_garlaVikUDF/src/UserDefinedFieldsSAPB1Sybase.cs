/*
 * Reads and writes user-defined-field settings and the generated views in a company database whose
 * catalog exposes sysobjects, syscomments and sysdepends, overriding database-specific steps of
 * UserDefinedFieldsVALBETRO. Each method opens its own OleDbConnection, from
 * ConnectionStringToCompanyDatabase or, for the connection-string lookup, from the meta
 * connection, and closes it in a finally block, so no connection is held between calls. The XRUDF
 * table keeps per-field settings keyed by UDFID, and each successful add, alter, delete or clear
 * raises the database-updated event. The column-phrase builders return select-list fragments that
 * start with a comma, end in CRLF and wrap every identifier with quoteIdentifier.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using SAP.Reporting;
using garlaVik.Meta;

namespace garlaVik.UDF
{
	public class UserDefinedFieldsSAPB1Sybase : UserDefinedFieldsVALBETRO
	{
		#region constructors

		public UserDefinedFieldsSAPB1Sybase(MetaUtils mutils, string companyServer, string companyDatabase) :
			base(mutils, companyServer, companyDatabase)
		{
		}

		/// <summary>
		/// The copy is handed on to the base class copy constructor; this class adds no fields of
		/// its own to copy.
		/// </summary>
		public UserDefinedFieldsSAPB1Sybase(UserDefinedFieldsSAPB1Sybase copy) : base((UserDefinedFieldsVALBETRO) copy)
		{
		}

		#endregion constructors


		#region public functions

		/// <summary>
		/// Lists the distinct names of all views whose name starts with ixv, sorted by name. The
		/// ArrayList is copied into a string array after the connection is closed, so an empty
		/// catalog gives an empty array rather than null.
		/// </summary>
		public override string[] GetAllXLRViewNames()
		{
			string sqlCommandString = "";
			OleDbConnection viewConnection = null;
			OleDbCommand sqlCommand = null;
			OleDbDataReader dataReader = null;
			string[] viewNames = null;
			ArrayList viewList = null;
			int index = 0;

			viewConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try
			{
				sqlCommandString = "select distinct name from sysobjects where type = 'V' and name like 'ixv%' order by name";
				sqlCommand = new OleDbCommand(sqlCommandString, viewConnection);
				viewConnection.Open();
				dataReader = sqlCommand.ExecuteReader();
				viewList = new ArrayList();
				while (dataReader.Read())
				{
					viewList.Add(dataReader.GetString(0));
				}
			}
			finally
			{
				if (viewConnection != null) viewConnection.Close();
			}

			viewNames = new string[viewList.Count];
			index = 0;
			foreach (string viewName in viewList)
			{
				viewNames[index] = viewName;
				index++;
			}
			return viewNames;
		}

		/// <summary>
		/// Rebuilds a view's source text by concatenating its syscomments rows in colid order,
		/// because the catalog can split one definition across several rows. NULL text rows are
		/// skipped, an unknown view name gives an empty string, and a null viewName is bound as an
		/// empty string.
		/// </summary>
		public override string GetViewDefinition(string viewName)
		{
			string viewDefinition = string.Empty;
			OleDbConnection viewConnection = null;
			OleDbCommand sqlCommand = null;
			string sqlCommandString = string.Empty;
			OleDbDataReader dataReader = null;

			viewConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try
			{
				sqlCommandString = "select b.text from sysobjects a join syscomments b on a.id = b.id where a.name = ? and a.type = 'V' order by b.colid";
				sqlCommand = new OleDbCommand(sqlCommandString, viewConnection);
				sqlCommand.Parameters.AddWithValue("?", (object) viewName ?? string.Empty);
				viewConnection.Open();
				dataReader = sqlCommand.ExecuteReader();
				while (dataReader.Read())
				{
					if (!dataReader.IsDBNull(0))
					{
						viewDefinition += dataReader.GetString(0);
					}
				}
			}
			finally
			{
				if (viewConnection != null) viewConnection.Close();
			}
			return viewDefinition;
		}

		/// <summary>
		/// Collects ixv views that have no row in sysdepends, then removes every name that
		/// getXLRViewsWithoutDependencies returns; whatever is left is returned as the invalid set.
		/// </summary>
		public override string[] GetInvalidXLRViews()
		{
			string[] invalidViews = null;
			string[] viewsWithoutDependencies = null;
			ArrayList viewList = null;
			OleDbConnection viewConnection = null;
			OleDbCommand sqlCommand = null;
			OleDbDataReader dataReader = null;
			int index = 0;

			viewConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try
			{
				sqlCommand = new OleDbCommand("select distinct a.name from sysobjects a left outer join sysdepends b on a.id = b.id where a.type = 'V' and a.name like 'ixv%' and b.id is null order by a.name", viewConnection);
				viewConnection.Open();
				dataReader = sqlCommand.ExecuteReader();
				viewList = new ArrayList();
				while (dataReader.Read())
				{
					viewList.Add(dataReader.GetString(0));
				}
			}
			finally
			{
				if (viewConnection != null) viewConnection.Close();
			}

			viewsWithoutDependencies = getXLRViewsWithoutDependencies();
			foreach (string viewWithoutDependencies in viewsWithoutDependencies)
			{
				// Only the first matching entry is removed for each name; because the query uses
				// distinct, there is at most one.
				for (index = 0; index < viewList.Count; index++)
				{
					if (viewWithoutDependencies == (string) viewList[index])
					{
						viewList.RemoveAt(index);
						break;
					}
				}
			}

			invalidViews = new string[viewList.Count];
			index = 0;
			foreach (string viewName in viewList)
			{
				invalidViews[index] = viewName;
				index++;
			}
			return invalidViews;
		}

		/// <summary>
		/// Drops the view and creates it again with newViewDefinition, with both statements in one
		/// transaction that is rolled back on any failure before the exception is rethrown. The
		/// definition is appended after "as" unchanged, so it has to be a complete select
		/// statement. The database-updated event fires only after the commit.
		/// </summary>
		public override void AlterView(string viewName, string newViewDefinition)
		{
			OleDbConnection viewConnection = null;
			OleDbTransaction viewTransaction = null;
			OleDbCommand sqlCommand = null;

			viewConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			sqlCommand = new OleDbCommand();
			sqlCommand.Connection = viewConnection;
			try
			{
				try
				{
					viewConnection.Open();
					viewTransaction = viewConnection.BeginTransaction();
					sqlCommand.Transaction = viewTransaction;
					sqlCommand.CommandText = "drop view " + quoteIdentifier(viewName);
					sqlCommand.ExecuteNonQuery();
					sqlCommand.CommandText = "create view " + quoteIdentifier(viewName) + " as " + newViewDefinition;
					sqlCommand.ExecuteNonQuery();
					viewTransaction.Commit();
					invokeDatabaseUpdatedEvent();
				}
				catch
				{
					// viewTransaction is still null when Open or BeginTransaction threw, so there
					// is nothing to roll back in that case.
					if (viewTransaction != null) viewTransaction.Rollback();
					throw;
				}
			}
			finally
			{
				if (viewConnection != null) viewConnection.Close();
			}
		}

		/// <summary>
		/// Only writes a trace message naming the view; no SQL is sent for this database.
		/// </summary>
		public override void RecompileView(string viewName)
		{
			SAP.Reporting.Utils.TraceInfo("The recompileXLRView-function has been called on sybase on following view: " + viewName);
		}

		#endregion public functions


		#region protected functions

		//Returns the connection string stored for the company database
		protected override string getCompanyConnectionString(garlaVik.Meta.Connection metaConnection, string companyServer, string companyDatabase)
		{
			// The SXRDB lookup runs on metaConnection's OLE DB string, and a null metaConnection
			// throws before any connection is made.
			OleDbConnection tmpConnection = null;
			OleDbCommand tmpCommand = null;
			string resultString;
			string sqlCommandString = string.Empty;
			string databaseId;

			if (metaConnection == null)
			{
				System.ArgumentNullException argError = new System.ArgumentNullException();
				throw argError;
			}

			tmpConnection = new OleDbConnection(metaConnection.OleDbConnectString);
			try
			{
				sqlCommandString = "select ConnectStr from SXRDB where DatabaseId = ?";
				// The lookup key is server.database: companyServer SRV1 and companyDatabase DB
				// give SRV1.DB, and an empty server gives just DB. A null companyServer is not
				// equal to "" and so gives .DB.
				if (companyServer != "")
				{
					databaseId = companyServer + "." + companyDatabase;
				}
				else
				{
					databaseId = companyDatabase;
				}

				tmpCommand = new OleDbCommand(sqlCommandString, tmpConnection);
				tmpCommand.Parameters.AddWithValue("?", (object) databaseId ?? string.Empty);
				tmpConnection.Open();
				// ExecuteScalar returns null when no row matches, and that null is returned
				// unchanged; a DBNull value would make the cast throw.
				resultString = (string) tmpCommand.ExecuteScalar();
			}
			finally
			{
				if (tmpConnection != null) tmpConnection.Close();
			}

			//decrypt if necessary
			if (!string.IsNullOrEmpty(resultString) && resultString.IndexOf('\t') == 0)
			{
				// A leading tab marks an encrypted value, so the tab is stripped and only the rest
				// is passed to EasyDecrypt. Values without it are returned as stored.
				resultString = resultString.Remove(0, 1);
				resultString = SAP.Reporting.Crypto.EasyDecrypt(resultString);
			}
			return resultString;
		}

		/// <summary>
		/// Selects XRUDF rows whose ColumnId has no matching AliasID in CUFD, ordered by UDFID. The
		/// column aliases are the names getUdfValuesFromDataReaderRow looks for.
		/// </summary>
		protected override string createSQLSelectToGetDeletedUdfs()
		{
			string sqlCommandString = string.Empty;
			sqlCommandString = "select DISTINCT a.UDFID AS UDFRowID,a.ColumnId AS FieldName,a.Module AS ModuleName,a.MetaName AS MetaName FROM XRUDF AS a LEFT OUTER JOIN CUFD AS b ON a.ColumnId = b.AliasID WHERE b.AliasID IS NULL ORDER BY UDFID";
			return sqlCommandString;
		}

		/// <summary>
		/// Joins each CUFD field through its user table (sysobjects type U) and sysdepends to the
		/// views that depend on that table, keeping only the views in moduleViewNames. That list is
		/// inserted as is, so it must already be a quoted, comma-separated SQL list. XRUDF settings
		/// are left-joined for this module only, so fields with no saved setting still appear with
		/// a NULL UDFRowID. Single quotes in moduleName are doubled, so A'B becomes A''B.
		/// </summary>
		protected override string createSQLSelectToGetUdfs(string moduleName, string moduleViewNames)
		{
			string sqlCommandString = string.Empty;
			sqlCommandString = "SELECT DISTINCT e.UDFID AS UDFRowID,a.AliasID AS FieldName,a.Descr AS FieldDescription,e.AttributeT AS AttributeType,a.TypeID AS TypeID,a.SizeID AS SizeID,e.Descriptio AS TooltipText,a.TableID AS TableName,d.name AS ViewName,e.MetaName AS MetaName FROM CUFD a JOIN sysobjects b ON b.name = a.TableID JOIN sysdepends c ON c.depid = b.id JOIN sysobjects d ON d.id = c.id LEFT OUTER JOIN XRUDF e ON (a.AliasID = e.ColumnId AND e.Module ='"
				+ (moduleName ?? string.Empty).Replace("'", "''") + "') WHERE d.name IN (" + moduleViewNames + ") AND b.type = 'U' ORDER BY a.AliasID";
			return sqlCommandString;
		}

		/// <summary>
		/// Takes the next UDFID as max(UDFID)+1, which is 1 on an empty table because max returns
		/// NULL, inserts the field's settings and returns that id. A null field throws
		/// ArgumentNullException before any connection is opened.
		/// </summary>
		protected override int addFieldToXRUdfTable(UserDefinedField addField)
		{
			OleDbConnection udfConnection = null;
			OleDbCommand sqlCommand = null;
			int udfID = 0;
			object tmpObject = null;

			if (addField != null)
			{
				udfConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				try
				{
					sqlCommand = new OleDbCommand("select max(UDFID) from XRUDF", udfConnection);
					udfConnection.Open();
					tmpObject = sqlCommand.ExecuteScalar();
					if (tmpObject == System.DBNull.Value)
					{
						udfID = 0;
					}
					else
					{
						udfID = (int) tmpObject;
					}
					udfID++;
					sqlCommand = new OleDbCommand("insert into XRUDF (UDFID, ColumnId, Module, AttributeT, Descriptio, MetaName) VALUES (?, ?, ?, ?, ?, ?)", udfConnection);
					sqlCommand.Parameters.AddWithValue("?", udfID);
					sqlCommand.Parameters.AddWithValue("?", (object) addField.FieldName ?? string.Empty);
					sqlCommand.Parameters.AddWithValue("?", (object) addField.ModuleName ?? string.Empty);
					// The enum is stored as its integer value, so FACT_MEASURE is written as 2.
					sqlCommand.Parameters.AddWithValue("?", (int) addField.MetaAttributeType);
					sqlCommand.Parameters.AddWithValue("?", (object) addField.TooltipText ?? string.Empty);
					sqlCommand.Parameters.AddWithValue("?", (object) addField.MetaName ?? string.Empty);
					sqlCommand.ExecuteNonQuery();
					invokeDatabaseUpdatedEvent();
				}
				finally
				{
					if (udfConnection != null) udfConnection.Close();
				}
			}
			else
			{
				System.ArgumentNullException argError = new System.ArgumentNullException();
				throw argError;
			}
			return udfID;
		}

		/// <summary>
		/// Updates the tooltip, attribute type and meta name of the row with alterField.UdfRowID.
		/// Exactly one row must change; otherwise it throws and no event is raised, so an id not
		/// present in XRUDF cannot be altered.
		/// </summary>
		protected override void alterFieldInXRUdfTable(UserDefinedField alterField)
		{
			OleDbConnection udfConnection = null;
			OleDbCommand sqlCommand = null;

			if (alterField != null)
			{
				udfConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				try
				{
					sqlCommand = new OleDbCommand("update XRUDF set Descriptio = ?, AttributeT = ?, MetaName = ? where UDFID = ?", udfConnection);
					sqlCommand.Parameters.AddWithValue("?", (object) alterField.TooltipText ?? string.Empty);
					sqlCommand.Parameters.AddWithValue("?", (int) alterField.MetaAttributeType);
					sqlCommand.Parameters.AddWithValue("?", (object) alterField.MetaName ?? string.Empty);
					sqlCommand.Parameters.AddWithValue("?", alterField.UdfRowID);
					udfConnection.Open();

					if (sqlCommand.ExecuteNonQuery() != 1)
					{
						Exception argException = new Exception("An error in the xrudf-table prevented completion of theoperation");
						throw argException;
					}
					invokeDatabaseUpdatedEvent();
				}
				finally
				{
					if (udfConnection != null) udfConnection.Close();
				}
			}
			else
			{
				System.ArgumentNullException argError = new System.ArgumentNullException();
				throw argError;
			}
		}

		/// <summary>
		/// Requires a positive UDFID, and zero or a negative value throws without touching the
		/// database. Exactly one row must be deleted, so an id that is already gone raises an
		/// exception instead of succeeding silently.
		/// </summary>
		protected override void deleteFieldFromXRUdfTable(int UDFID)
		{
			OleDbConnection udfConnection = null;
			OleDbCommand sqlCommand = null;

			if (UDFID > 0)
			{
				udfConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
				try
				{
					sqlCommand = new OleDbCommand("delete from XRUDF where UDFID = " + UDFID.ToString(), udfConnection);
					udfConnection.Open();

					if (sqlCommand.ExecuteNonQuery() != 1)
					{
						Exception argException = new Exception("The UDFID was not found in the xrudf-table. The deletion could not proceed");
						throw argException;
					}
					invokeDatabaseUpdatedEvent();
				}
				finally
				{
					if (udfConnection != null) udfConnection.Close();
				}
			}
			else
			{
				Exception argException = new Exception("An invalid UDFID was sent as an argument to the function");
				throw argException;
			}
		}

		/// <summary>
		/// Blanks MetaName on every XRUDF row in one statement and leaves all other columns as they
		/// are.
		/// </summary>
		protected override void removeAllMetaNamesFromXRUdfTable()
		{
			OleDbConnection udfConnection = null;
			OleDbCommand sqlCommand = null;

			udfConnection = new OleDbConnection(this.ConnectionStringToCompanyDatabase);
			try
			{
				sqlCommand = new OleDbCommand("update XRUDF set MetaName = ''", udfConnection);
				udfConnection.Open();
				sqlCommand.ExecuteNonQuery();
				invokeDatabaseUpdatedEvent();
			}
			finally
			{
				if (udfConnection != null) udfConnection.Close();
			}
		}

		/// <summary>
		/// Maps one reader row to a UserDefinedField, reading each column in its own try so that a
		/// missing column or an unexpected type leaves that property at its default instead of
		/// failing the whole row. A null reader gives a default field. UDFRowID is read first
		/// because it replaces tmpField with a new instance built from the id, and the later
		/// properties are set on that instance.
		/// </summary>
		protected override UserDefinedField getUdfValuesFromDataReaderRow(OleDbDataReader dataReader)
		{
			UserDefinedField tmpField = null;
			object tmpObject = null;
			int tmpInt = 0;
			string tmpString = string.Empty;

			tmpField = new UserDefinedField();
			if (dataReader == null)
			{
				return tmpField;
			}
			try
			{
				tmpObject = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "UDFRowID");
				if (tmpObject != null)
				{
					tmpField = new UserDefinedField((int) tmpObject);
				}
			}
			catch {}
			try
			{
				tmpObject = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "FieldName");
				if (tmpObject != null)
				{
					tmpField.FieldName = (string) tmpObject;
				}
			}
			catch {}
			try
			{
				tmpObject = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "FieldDescription");
				if (tmpObject != null)
				{
					tmpField.FieldDescription = (string) tmpObject;
				}
			}
			catch {}
			//AttributeType
			try
			{
				tmpObject = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "AttributeType");
				if (tmpObject != null)
				{
					// AttributeType is unboxed as a short and then cast to the enum, so 1 becomes
					// FACT_LIGHT_DIMENSION; a value of any other boxed type is swallowed and the
					// default is kept.
					tmpField.MetaAttributeType = (MetaAttributeTypes) ((short) tmpObject);
				}
			}
			catch {}
			//TypeID
			try
			{
				tmpObject = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "TypeID");
				if (tmpObject != null)
				{
					tmpString = (string) tmpObject;
					// Maps the CUFD type code: A becomes varchar, M becomes text with varchar
					// metadata and size 2000, D becomes datetime, and B and N become double. Any
					// other code becomes UNKNOWN.
					switch (tmpString)
					{
						case "A":
							tmpField.MetaDataType = EIXDataType.VARCHAR;
							tmpField.UDFDataType = UDFDataTypes.VARCHAR;
							break;
						case "M":
							tmpField.MetaDataType = EIXDataType.VARCHAR;
							tmpField.UDFDataType = UDFDataTypes.TEXT;
							// The SizeID read below overwrites this 2000 whenever that column is
							// present and unboxes as an int.
							tmpField.SizeID = 2000;
							break;
						case "D":
							tmpField.MetaDataType = EIXDataType.DATETIME;
							tmpField.UDFDataType = UDFDataTypes.DATETIME;
							break;
						case "B":
						case "N":
							tmpField.MetaDataType = EIXDataType.DOUBLE;
							tmpField.UDFDataType = UDFDataTypes.DOUBLE;
							break;
						default:
							tmpField.MetaDataType = EIXDataType.UNKNOWN;
							tmpField.UDFDataType = UDFDataTypes.UNKNOWN;
							break;
					}
				}
			}
			catch {}
			//SizeID
			try
			{
				tmpObject = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "SizeID");
				if (tmpObject != null)
				{
					// The value is unboxed as an int and then narrowed to short, so anything above
					// 32767 wraps around.
					tmpInt = (int) tmpObject;
					tmpField.SizeID = (short) tmpInt;
				}
			}
			catch {}
			try
			{
				tmpObject = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "TooltipText");
				if (tmpObject != null)
				{
					tmpField.TooltipText = (string) tmpObject;
				}
			}
			catch {}
			try
			{
				tmpObject = SAP.Reporting.Utils.GetValueFromDataReaderColumn(dataReader, "MetaName");
				if (tmpObject != null)
				{
					tmpField.MetaName = (string) tmpObject;
				}
			}
			catch {}

			return tmpField;
		}

		protected override string getUserComment()
		{
			// Begins with -- so the marker is a SQL line comment when it is placed in view text.
			return "--USER-DEFINED";
		}

		/// <summary>
		/// Produces a column that is always NULL, converted to a type that matches the field. A
		/// VARCHAR field with SizeID 50 and alias Col gives ",CONVERT(nvarchar(50), NULL) AS [Col]"
		/// plus CRLF; TEXT fields also land here because their MetaDataType is VARCHAR, and
		/// non-string, non-date types get an untyped NULL.
		/// </summary>
		protected override string getFactViewColumnPhrase(UserDefinedField userDefinedField, string columnAlias)
		{
			string columnPhrase = string.Empty;

			switch (userDefinedField.MetaDataType)
			{
				case EIXDataType.CHAR:
				case EIXDataType.VARCHAR:
					columnPhrase = ",CONVERT(nvarchar(" + userDefinedField.SizeID.ToString() + "), NULL) AS " + quoteIdentifier(columnAlias) + "\r\n";
					break;
				case EIXDataType.DATETIME:
					columnPhrase = ",CONVERT(datetime, NULL) AS " + quoteIdentifier(columnAlias) + "\r\n";
					break;
				default:
					columnPhrase = ",NULL AS " + quoteIdentifier(columnAlias) + "\r\n";
					break;
			}
			return columnPhrase;
		}

		/// <summary>
		/// Selects the real column, named U_ plus FieldName and qualified by tableAlias when that
		/// is not empty. TEXT fields are converted to nvarchar(2000). For example, FieldName Color,
		/// table alias T0 and alias Colour give ",[T0].[U_Color] AS [Colour]" plus CRLF.
		/// </summary>
		protected override string getViewColumnPhrase(UserDefinedField userDefinedField, string columnAlias, string tableAlias)
		{
			string columnPhrase = string.Empty;

			if (tableAlias != "")
			{
				if (userDefinedField.UDFDataType == UDFDataTypes.TEXT)
				{
					columnPhrase = ",convert(nvarchar(2000)," + quoteIdentifier(tableAlias) + "." + quoteIdentifier("U_" + userDefinedField.FieldName) + ") AS " + quoteIdentifier(columnAlias) + "\r\n";
				}
				else
				{
					columnPhrase = "," + quoteIdentifier(tableAlias) + "." + quoteIdentifier("U_" + userDefinedField.FieldName) + " AS " + quoteIdentifier(columnAlias) + "\r\n";
				}
			}
			else if (userDefinedField.UDFDataType == UDFDataTypes.TEXT)
			{
				columnPhrase = ",convert(nvarchar(2000)," + quoteIdentifier("U_" + userDefinedField.FieldName) + ") AS " + quoteIdentifier(columnAlias) + "\r\n";
			}
			else
			{
				columnPhrase = "," + quoteIdentifier("U_" + userDefinedField.FieldName) + " AS " + quoteIdentifier(columnAlias) + "\r\n";
			}
			return columnPhrase;
		}

		/// <summary>
		/// Wraps a name in square brackets and doubles any closing bracket inside it, so a]b
		/// becomes [a]]b]; null becomes [].
		/// </summary>
		private static string quoteIdentifier(string name)
		{
			return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
		}

		#endregion protected functions
	}
}
