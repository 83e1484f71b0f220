using System;
using System.Collections.Specialized;
using System.Collections.Generic;

using garlaVik.Meta;


namespace garlaVik.UDF
{
	/// <summary>
	/// This class provides main utilities
	/// It's highly recommended to create instance of this class
	/// using static method CreateInstance,
	/// due to methods, that cannot be supported by Oracle,
	/// throw exceptions in respecting realization
	/// </summary>
	public class MetaUtils
	{
		protected MetaStore     m_metaStore;
		protected MetaObject	m_application;

		/// <summary>
		/// Creates new instance
		/// </summary>
		protected MetaUtils()
		{
			// Only the store is created here, and m_application stays null until an import runs
			// FindApplication. Until then the list and add methods return empty arrays or null.
			m_metaStore = new garlaVik.Meta.MetaStore();
		}

		/// <summary>
		/// Creates new instance with MetaStore object
		/// </summary>
		/// <param name="metaStore"></param>
		protected MetaUtils( MetaStore metaStore )
		{
			m_metaStore = metaStore;

			// get Application object
			m_application = FindApplication();
		}

		/// <summary>
		/// Provides total count of MetaObjects in MetaStore
		/// </summary>
		public int MetaObjectCount
		{
			get
            {
				return m_metaStore.MetaObjectCount;
            } 
		}

		/// <summary>
		/// Provides Connection object
		/// </summary>
		public Connection Connection
		{
			get
            {
				return m_metaStore.Connection;
            } 
		}

		/// <summary>
		/// Creates instance of derived class,
		/// according to the mediatype and database
		/// </summary> 
		/// <returns>
		/// one of MetaUtils derived classes:
		/// MetaUtilsSQLServer, MetaUtilsSybase or MetaUtilsOracle
		/// </returns>
		/// <param name="mediaType">
		/// Means mediaType, that describes database-provider of the connection.
		/// If DBMS is SQLServer, next types can be set:
		/// MediaType.MSSQLNative, MediaType.MSSQLJava or MediaType.MSSQLODBC
		/// If DBMS is Sybase, next types can be set:
		/// MediaType.SybaseNative, MediaType.SybaseOdbc, MediaType.SybaseJdbc,
		/// If DBMS is Oracle, next types can be set:
		/// MediaType.OraNative, MediaType.OraJdbc
		/// </param>
		/// <exception cref="System.Exception">
		/// in case the database-provider is not supported yet. 
		/// </exception>
		public static MetaUtils CreateInstance( MediaType mediaType )
		{
			MetaUtils utils = null;

			// The factory always uses the parameterless constructors, so the returned instance has
			// an empty store and no application until ImportMeta is called.
			switch ( mediaType )
			{
			case MediaType.MSSQLNative:
			case MediaType.MSSQLODBC:
			case MediaType.MSSQLJava:
			case MediaType.VALBETRO_SQL2000:
			case MediaType.VALBETRO_SQL7:
				utils = new MetaUtilsSQLServer();
				break;
			case MediaType.SybaseNative:
			case MediaType.SybaseOdbc:
			case MediaType.SybaseJdbc:
			case MediaType.VALBETRO_SYBASE_SQL:
			case MediaType.VALBETRO_SYBASE_ASE_12_0:
			case MediaType.VALBETRO_SYBASE_ASE_12_5:
				utils = new MetaUtilsSybase();
				break;
			case MediaType.OraNative:
			case MediaType.OraJdbc:
			case MediaType.VALBETRO_ORACLE8:
			case MediaType.AXAPTA_ORACLE8:
			case MediaType.AXAPTA_ORACLE9:
				utils = new MetaUtilsOracle();
                break;
            default:
				// Any MediaType not listed above ends up here. No partial instance is returned.
				System.Exception ex = new System.Exception( "This database-provider is not yet supported" );
				throw ex;
			}

			return utils;
		}

		/// <summary>
		/// Imports objects for client-SAP-Tool for physical model
        /// synchronization for SQLServer and Sybase
		/// </summary>
		/// <param name="mediaType">
		/// MediaType, that describes database-provider of the connection.
		/// If DBMS is SQLServer, next types can be set:
		/// MediaType.MSSQLNative, MediaType.MSSQLJava or MediaType.MSSQLODBC
		/// If DBMS is Sybase, next types can be set:
		/// MediaType.SybaseNative, MediaType.SybaseOdbc, MediaType.SybaseJdbc,
		/// </param>
		/// <param name="server">server name of connection</param>
		/// <param name="database">database name of connection</param>
		/// <param name="user">user name of the DB connection</param>
		/// <param name="password">password of connection</param>
		/// <exception cref="System.Exception">
		/// in all methods in case unsupported method is called.
		/// </exception>
		public virtual void ImportMeta(
			MediaType mediaType, 
			string server, string database,
			string user, string password)
        {
			// The base implementation always throws. Only MetaUtilsSQLServer and MetaUtilsSybase
			// override this five-argument overload.
			Exception ex = new Exception( "This operation is not valid for this object" );
			throw ex;
		}	

		/// <summary>
		/// Imports all objects for client-SAP-Tool for physical model synchronization
		/// for oracle database
		/// </summary>
		/// <param name="mediaType">MediaType, that describes database-provider
		/// of the connection.
		/// If DBMS is Oracle, next types can be set:
		/// MediaType.OraNative, MediaType.OraJdbc
		/// </param>
		/// <param name="server">server name of connection</param>
		/// <param name="database">database name of connection</param>
		/// <param name="user">user name of the DB connection</param>
		/// <param name="password">password of connection</param>
		/// <param name="garlaVikObjectsXMLPath">file name of garlaVik meta-objects xml-file</param>
		/// <param name="partnerObjectsXMLPath">file name of Partner meta-objects xml-file</param>
		/// <exception cref="System.Exception">in all methods in case unsupported method is called.</exception>
		public virtual void ImportMeta(
			MediaType mediaType, 
			string server, string database,
			string user, string password,
			string garlaVikObjectsXMLPath, string partnerObjectsXMLPath)
		{
			// The base implementation always throws. Only MetaUtilsOracle overrides this overload,
			// which takes the XML file paths.
			Exception ex = new Exception( "This operation is not valid for this object" );
			throw ex;
		}	

		/// <summary>
		/// Exports object for client-SAP-Tool for physical model synchronization
		/// for oracle database
		/// </summary>
		public virtual void ExportMeta()
		{
			// Every shown subclass overrides this method, so this throw only matters for other
			// derived types.
			Exception ex = new Exception( "This operation is not valid for this object" );
			throw ex;
		}	
		
		/// <summary>
		/// Get names of modules
		/// </summary>
		/// <returns>Array of string names of modules</returns>
		public string[] GetModuleNames()
		{
			MetaList modules = null;
			StringCollection moduleNames = null;
			string [] returnArr = null;

			if ( m_application == null )
			{
				return new string[0];
			}

			// FindMetaList is used here without a null check, unlike FindModule, which checks for
			// a missing list.
			modules = m_application.FindMetaList( "Modules" );

			moduleNames = new StringCollection();
			
			// Module names are copied in list order. Duplicate names are kept.
			foreach ( MetaObject module in modules )
			{
				moduleNames.Add( module.Name );
			}

			// convert collection to array
			returnArr = new string[ moduleNames.Count ];
			moduleNames.CopyTo( returnArr, 0 );

			return returnArr;
		}
			
		/// <summary>
		/// Get names of dimensions
		/// </summary>
		/// <returns>Array of string names of dimensions</returns>
		public string[] GetDimensionNames()
		{
			MetaList dimensions = null;
			StringCollection dimensionNames = null;
			string [] returnArr = null;

			if ( m_application == null )
			{
				return new string[0];
			}

			dimensions = m_application.FindMetaList( "Dimensions" );

			dimensionNames = new StringCollection();
			
			foreach ( MetaObject dimension in dimensions )
			{
				dimensionNames.Add( dimension.Name );
			}
			
			// convert collection to array
			returnArr = new string[ dimensionNames.Count ];
			dimensionNames.CopyTo( returnArr, 0 );

			return returnArr;
		}

		/// <summary>
		/// Get names of facts
		/// </summary>
		/// <returns>Array of string names of facts</returns>
		public string[] GetFactNames()
		{
			MetaList facts = null;
			StringCollection factNames = null;
			string [] returnArr = null;

			if ( m_application == null )
			{
				return new string[0];
			}

			facts = m_application.FindMetaList( "Facts" );

			factNames = new StringCollection();	

			foreach ( MetaObject fact in facts )
			{
				factNames.Add( fact.Name );
			}

			// convert collection to array
			returnArr = new string[ factNames.Count ];
			factNames.CopyTo( returnArr, 0 );	

			return returnArr; 
		}
		
		/// <summary>
		/// Get string of views, that belong to the module
		/// in comma separated format
		/// </summary>
		/// <returns>comma-separated-string of views that belong to the module</returns>
		public string GetModuleViewNames( string moduleName )
		{
			MetaObject module = null;
			string returnStr = String.Empty;

			module = FindModule( moduleName );

			if ( module != null )
			{
				// The Views value is returned exactly as stored, as a comma-separated string.
				returnStr = (string)module.GetValue("Views");
			}
			else
			{
				returnStr = String.Empty;
			}
			
			return returnStr;
		}

		/// <summary>
		/// Get string of views, that belong to the dimension
		/// in comma separated format
		/// </summary>
		/// <returns>comma-separated-string of basic views that belong to the dimension</returns>
		public string GetDimensionViewNames( string dimensionName )
		{
			string returnViewNames = String.Empty;
			MetaObject dimension = null;
			MetaObject view = null;
			MetaList attributes = null;
			MetaList columns = null;

			returnViewNames = string.Empty;

			dimension = FindDimension( dimensionName );

			if ( dimension != null )
			{
				// Only the first attribute is examined, because of the break below. When that
				// attribute has a Column list, the result is the parent view of its first column,
				// for example "ixvDim", and never more than one name.
				attributes = dimension.FindMetaList("Attributes");
        
				foreach ( MetaObject attribute in attributes )
				{
					columns = attribute.FindMetaList("Column");

					// When the first attribute has no Column list, the result is an empty string.
					if (  columns == null )
					{
						break;
					}
					
					foreach( MetaObject column in columns )
					{
						// A column's parent is the view that owns it, so ParentList.Parent leads
						// from the column up to that view.
						view = column.ParentList.Parent;

						if ( returnViewNames!= "" )
						{
							returnViewNames += ",";
						}
						
						returnViewNames += view.Name;
						
						break; // exit of first level enumeration
					}

					break; // exit of second level enumeration
				}
			}

			return returnViewNames;
		}

		/// <summary>
		/// Adds attribute to dimension
		/// </summary>
		/// <param name="dimensionName">name of the dimension
		/// to what to add attribute</param>
		/// <param name="columnName">name of the column of the view to what the 
		/// attribute is added</param>
		/// <param name="termRef">reference to the business term</param>
		/// <param name="tableNames">names of tables for the basic view  to what the 
		/// attribute to be added. The same as in method GetDimensionViewNames
		/// Method takes first element of the array </param>
		/// <param name="description">description string for the attribute</param>
		/// <param name="type">type of the attribute</param>
		/// <param name="isNullable">is the attribute nullable</param>
		/// <param name="maxLength">max length of the attribute</param>
		/// <returns>object of metadata created</returns>
		public MetaObject AddBaseDimensionAttribute(
			string dimensionName, string columnName, string termRef, 
			string[] tableNames, 
			String description,  
			EIXDataType type, 
			EIXBoolean isNullable, 
			int maxLength)
		{
			MetaObject returnObj = null;

			MetaObject dimension = null;
			MetaObject view = null;
			MetaObject attrNewObj = null;
			MetaObject colNewObj = null;
			MetaPropertyDef attrPropDef = null;
			string[] strArr = null;
			string strTable = String.Empty;
			string strSchema = String.Empty;
			string uniqueColumnName = String.Empty;

			MetaList refAttributes = null;

			returnObj = null;

			// An empty tableNames array returns null before the dimension is looked up. A null
			// array would throw here.
			if ( m_application == null || tableNames.Length <= 0 )
            {
				return null; 
            }

			// find dimension
			dimension = FindDimension( dimensionName );

			if ( dimension == null )
			{
				return null;
			}

			// The first table name must have exactly two dot-separated parts. For example,
			// "ixvDim.TABLE" gives the view name "ixvDim" and the table "TABLE". A name with one
			// part or with three parts returns null.
			strArr = tableNames[0].Split( new char[] { '.' } );

			if ( strArr.Length != 2 )
			{
				return null;
			}

			strSchema = strArr[0];
			strTable = strArr[1];
			
			// with dimensionName unique attribute name for dimension
			// must be created
			uniqueColumnName = UniqueAttributeName( dimension, columnName );

			// find basic view in dimension by the first part of the name
			view = FindViewInDimension( dimension, strSchema );

			if ( view != null )
			{
				// put column to basic-view columns
				colNewObj = AddTableColumn( view, uniqueColumnName, type, isNullable, maxLength );

				if ( colNewObj == null )
				{
					return null;
				}

				// create new attribute
				attrPropDef = dimension.MetaClass.FindByName("Attributes");
				if ( attrPropDef == null )
				{
					return null;
				}

				// The -1 is passed through to CreateMetaObject unchanged. The attribute is created
				// under the dimension through its Attributes property definition.
				attrNewObj = m_metaStore.MetaObjects.CreateMetaObject( 
					-1,
					attrPropDef.RelatedMetaClass, 
					dimension, 
					attrPropDef );
   	
				returnObj = attrNewObj;
				
				attrNewObj.Name = uniqueColumnName;
				attrNewObj.Description = description;
				// "Partner+" marks this object as partner-defined. The Oracle ExportMeta filters
				// its export on the access value "Partner".
				attrNewObj.Access = "Partner+";
				attrNewObj.SetValue("TermRef", termRef );

				refAttributes = attrNewObj.FindMetaList("Column");

				// If this returns null, the attribute and column created above stay in the store.
				if ( refAttributes == null )
				{
					return null;
				}

				// add column to attribute columns
				refAttributes.Add( colNewObj ); 
			
				// set constant param-s
				attrNewObj.SetValue( "Type", (int)EIXAttrType.OneToOneAttribute );
				attrNewObj.SetValue( "IsSystem", (int)EIXBoolean.False );
				attrNewObj.SetValue( "IsMandatory", (int)EIXBoolean.False );
				attrNewObj.SetValue( "Aggregate", (int)EIXAggregateType.Derived );
			}

			return returnObj;
		}
		
		/// <summary>
		/// Adds attribute to fact
		/// </summary>
		/// <param name="columnName">name of the column of the view to what the 
		/// attribute is added</param>
		/// <param name="termRef">reference to the business</param>
		/// <param name="description">description string for the attribute</param>
		/// <param name="type">type of the attribute</param>
		/// <param name="isNullable">is the attribute nullable</param>
		/// <param name="maxLength">max length of the attribute</param>
		/// <param name="attrType">can be 0 for standard, 1 or 2 for other attribute types</param> 
		/// <returns>object of metadata created</returns>
		public MetaObject AddFactDimensionAttribute(
			string columnName, string termRef, 
			string description,  
			EIXDataType type, 
			EIXBoolean isNullable, 
			int maxLength,
			int attrType)
		{
			MetaObject returnObj = null;

			// list of facts
			MetaList factList = null;

			// attribute type
			EIXAttrType iAttr = EIXAttrType.OneToOneAttribute;

			MetaObject columnObj = null;

			// list of columns of attribute object
			MetaList columns = null;

			MetaObject attrNewObj = null;
			MetaObject colNewObj = null;

			// Attribute property definition
			MetaPropertyDef attrPropDef = null;
			
			// column name unique for fact
			string uniqueColumnName = String.Empty;

			returnObj = null;

			if ( m_application == null )
            {
				return null; 
            }

			// get list of facts from application
			factList = m_application.FindMetaList("Facts");

			// for all fact in list
			foreach ( MetaObject factElem in factList )
			{
				// The attribute type is the same for every fact. attrType 1 selects OneToMany, 2
				// selects Measure, and any other value, including 0, gives OneToOne.
				iAttr = EIXAttrType.OneToOneAttribute;

				// set by param
				switch( attrType )
				{
					case 1:
						iAttr = EIXAttrType.OneToManyAttribute;
						break;
					case 2:
						iAttr = EIXAttrType.Measure;
						break;
				}

				// constant name
				uniqueColumnName = UniqueAttributeName( factElem, columnName );
				
				// find basic view for fact in fact dimension
				columnObj = FindViewInDimension( factElem, "ixvFact" );

				if ( columnObj == null )
				{
					columnObj = FindViewInDimension( factElem, "ixvTransAx" );
				}
				
				// put column to view columns
				colNewObj = null;

				if ( columnObj != null )
				{
					colNewObj = AddTableColumn( columnObj, uniqueColumnName, type, isNullable, maxLength );
				}

				if ( (columnObj == null) || (colNewObj == null) )
				{
					// One fact without a matching view stops the loop with null. Facts processed
					// before it keep their new columns and attributes.
					return null;
				}

				// create new attribute
				attrPropDef = factElem.MetaClass.FindByName("Attributes");

				if ( attrPropDef == null )
				{
					return null;
				}

				attrNewObj = m_metaStore.MetaObjects.CreateMetaObject( 
					-1,
					attrPropDef.RelatedMetaClass, 
					factElem, 
					attrPropDef );
   	
				// Only the attribute of the last fact is returned. If there are no facts, the
				// result is null.
				returnObj = attrNewObj;
 
				attrNewObj.Name = uniqueColumnName;
				attrNewObj.Description = description;
				attrNewObj.Access = "Partner+";
				attrNewObj.SetValue("TermRef", termRef );

				// find Columns list accessor
				columns = attrNewObj.FindMetaList("Column");

				if ( columns == null )
				{
					return null;
				}

				// add column to attribute columns
				columns.Add( colNewObj );     
			    
				// system-predefined param-s
				attrNewObj.SetValue( "Type", (int)iAttr );
				attrNewObj.SetValue( "IsSystem", (int)EIXBoolean.False );
				attrNewObj.SetValue( "IsMandatory", (int)EIXBoolean.False );
				attrNewObj.SetValue( "Aggregate", (int)EIXAggregateType.None );
			}

			return returnObj;
		}

		public	MetaObject FindFirstModuleForView( string view )
		{
			MetaList modules = null;
			string moduleViews = String.Empty;

			if ( m_application == null )
			{
				return null;
			}

			modules = m_application.FindMetaList( "Modules" );
			
			foreach ( MetaObject module in modules )
			{
				moduleViews = (string)module.GetValue("Views");
				
				// Each entry of the comma-separated list is compared with the view name as a whole.
				// The first module in list order wins.
				foreach ( string listedView in moduleViews.Split( new char[] { ',' } ) )
				{
					if ( listedView.Trim() == view )
					{
						return module;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gets dimension system id
		/// </summary>
		/// <param name="dimensionName">name of the dimension</param>
		/// <returns>Dimension system Id</returns>
		public string GetDimensionSystemId( string dimensionName )
		{
			MetaObject dimension = null;
			string returnValue = String.Empty;

			// find dimension
			dimension = FindDimension( dimensionName );

			if ( dimension == null )
			{
				returnValue = String.Empty;
			}
			else
			{
				// The cast fails if SystemIdentifier is not stored as a string.
				returnValue = (string)dimension.GetValue( "SystemIdentifier" );
			}

			return returnValue;
		}

		/// <summary>
		/// Gets module system id
		/// </summary>
		/// <param name="moduleName">name of the module</param>
		/// <returns>module system Id</returns>
		public string GetModuleSystemId( string moduleName )
		{
			MetaObject module = null;
			string returnValue = String.Empty;

			// find module
			module = FindModule( moduleName );

			if ( module == null )
			{
				returnValue = String.Empty;
			}
			else
			{
				returnValue = (string)module.GetValue( "SystemIdentifier" );
			}

			return returnValue;
		}

		/// <summary>
		/// Adds attribute to module
		/// </summary>
		/// <param name="attribute">attribute to add</param>
		/// <param name="moduleName">module name</param>
		public void AddAttributeToModule(
			MetaObject attribute, 
			string moduleName )
		{
			MetaObject module = null;
			MetaList moduleAttributes = null;

			if ( attribute == null )
			{
				ArgumentNullException ex = new ArgumentNullException( "attribute" );

				throw ex;
			}

			// find module
			module = FindModule( moduleName );

			if ( module != null )
			{
				// If the module or its Attributes list is missing, the attribute is not added and
				// nothing is thrown.
				moduleAttributes = module.FindMetaList("Attributes");

				if ( moduleAttributes != null )
				{
					// add attribute
					moduleAttributes.Add( attribute );
				}
			}
		}
        public string GetIntegrationType()
        {
            // The note text is returned only when a "Partner" note exists. Otherwise the result is
            // an empty string.
            if (m_metaStore.Notes.Exists("Partner"))
            {
                return m_metaStore.Notes["Partner"].note;
            }
            else
            {
                return "";
            }
        }

        public MediaType GetConnectionType()
        {
            return m_metaStore.Connection.ConnectionType;
        }
        #region Protected

        /// <summary>
        /// Imports xml-file with MetaObjects
        /// </summary>
        /// <param name="filePath">File path to the xml-file</param>
        protected void ImportXML( string filePath )
		{
			m_metaStore.ImportXML( filePath );
		}

		/// <summary>
		/// Imports objects from database
		/// </summary>
		/// <param name="mediaType">MediaType, that describes database-provider
		/// of the connection.
		/// If DBMS is SQLServer, next types can be set:
		/// MediaType.MSSQLNative, MediaType.MSSQLJava or MediaType.MSSQLODBC
		/// If DBMS is Sybase, next types can be set:
		/// MediaType.SybaseNative, MediaType.SybaseOdbc, MediaType.SybaseJdbc,
		/// </param>
		/// <param name="server">server name of connection</param>
		/// <param name="database">database name of connection</param>
		/// <param name="user">user name of the DB connection</param>
		/// <param name="password">password of connection</param>
		/// <param name="name">application name</param>
		/// <param name="version">version of the application</param>
		protected void ImportDB( MediaType mediaType, string server, 
			string database, string user, string password,
			string name, string version)
		{
			m_metaStore.Server = server;
			m_metaStore.Database = database;
			m_metaStore.User = user;
			m_metaStore.Password = password;


			// The application is resolved again after the import, because the import replaces the
			// store's contents.
			m_metaStore.ImportDB(
				name, version,
				mediaType
				);

			m_application = FindApplication();
		}

		/// <summary>
		/// Exports object to xml-file
		/// </summary>
		/// <param name="filePath">File path</param>
		protected void ExportXML( string filePath )
		{
			// "*" sets no access filter on this export. The Oracle export passes "Partner" in this
			// place.
			m_metaStore.ExportXML(
				filePath,
				String.Empty,
				String.Empty,
				"*",
				true,
				true,
				true,
				true
				);
		}

		/// <summary>
		/// Exports Metaobjects to database
		/// </summary>
		/// <param name="mediaType">MediaType, that describes database-provider
		/// of the connection.
		/// If DBMS is SQLServer, next types can be set:
		/// MediaType.MSSQLNative, MediaType.MSSQLJava or MediaType.MSSQLODBC
		/// If DBMS is Sybase, next types can be set:
		/// MediaType.SybaseNative, MediaType.SybaseOdbc, MediaType.SybaseJdbc,
		/// </param>
		/// <param name="server">server name of connection</param>
		/// <param name="database">database name of connection</param>
		/// <param name="user">user name of the DB connection</param>
		/// <param name="password">password of connection</param>
		/// <param name="name">application name</param>
		/// <param name="version">version of the application</param>
		protected void ExportDB( MediaType mediaType, string server, 
			string database, string user, string password,
			string name, string version)
		{
			m_metaStore.Server = server;
			m_metaStore.Database = database;
			m_metaStore.User = user;
			m_metaStore.Password = password;

			// The last argument is false, so existing data is not deleted before the export.
			m_metaStore.ExportDB(
				name, version,
				mediaType,
				false // delete all before export
				);
		}

		/// <summary>
		/// Finds Application MetaObject in the repository
		/// </summary>
		/// <returns>
		/// MetaObject - Application object.
		/// In case error occured - returns null.
		/// </returns>
		protected MetaObject FindApplication()
		{
			MetaObject returnObj = null;
			MetaList rootObjects = null;
 
			rootObjects = m_metaStore.MetaObjects.RootObjects;

			// Only root objects are searched. The first one whose class is "Application" is used.
			// If none exists, the result is null and every lookup afterwards comes back empty.
			foreach( MetaObject item in rootObjects ) 
			{
				if ( item.MetaClass.Name == "Application" )
				{
					returnObj = item;
					break;
				}
			}

			return returnObj;
		}
        #endregion

        #region Private

		/// <summary>
		/// Finds module by name
		/// </summary>
		/// <param name="moduleName">Name of module</param>
		/// <returns>
		/// MetaObject - Module object.
		/// In case error occured - returns null.
		/// </returns>
		private MetaObject FindModule( string moduleName )
		{
			MetaList modules = null;

			if ( m_application != null )
			{
				modules = m_application.FindMetaList( "Modules" );

				if ( modules != null )
				{
					return modules.FindByName( moduleName );
				}
			}

			return null;
		}

		/// <summary>
		/// Finds dimension MetaObject by name
		/// </summary>
		/// <param name="dimensionName">Name of dimension</param>
		/// <returns>
		/// MetaObject - dimension object.
		/// In case error occured - returns null.
		/// </returns>
		private MetaObject FindDimension( string dimensionName )
		{
			MetaList dimensions = null;

			if ( m_application != null )
			{
				dimensions = m_application.FindMetaList( "Dimensions" );

				if ( dimensions != null )
				{
					return dimensions.FindByName( dimensionName );
				}
			}

			return null;
		}

		private string UniqueAttributeName( MetaObject dimension, string attributeName )
		{
			MetaList attributes = null;

			string returnValue = String.Empty;

			int cnt = 0;

			if ( dimension == null )
			{
				ArgumentNullException ex = new ArgumentNullException("dimension");

				throw ex;
			}

			if ( m_application != null )
			{
				attributes = dimension.FindMetaList("Attributes");
				
				if ( attributes != null )
				{
					returnValue = attributeName;
					
					// ensure unique attribute name
					while( attributes.FindByName( returnValue ) != null )
					{
						returnValue = attributeName + "_" + cnt.ToString();
						cnt++;
					}

				}
			}

			// If the attribute list is missing, or no application is loaded, the result is an
			// empty string instead of attributeName.
			return returnValue;
		}

		private MetaObject FindViewInDimension( MetaObject dimension, string viewName )
        {
			MetaList attributes = null;
			MetaList columns = null;
			MetaObject currView = null;

			if ( dimension == null )
			{
				ArgumentNullException ex = new ArgumentNullException("dimension");

				throw ex;
			}

			attributes = dimension.FindMetaList("Attributes");
		
			if ( attributes != null )
			{
				foreach ( MetaObject attribute in attributes )
				{
					columns = attribute.FindMetaList("Column");
					
					if ( columns != null )
					{
						foreach( MetaObject column in columns )
						{
							currView = column.ParentList.Parent;
							
							// Views are found only through the attributes' columns, so a view that
							// no attribute uses is never found.
							if ( currView != null && currView.Name.ToUpper() == viewName.ToUpper() )
							{
								return currView;
							}
						}
					}
				}
			}

			return null;
		}

		private MetaObject AddTableColumn(
			MetaObject table, 
			string columnName,  
			EIXDataType type, 
			EIXBoolean isNullable, 
			int maxLength
			)
		{
			MetaObject column = null;
			MetaList columnList = null;

			if ( table == null )
			{
				ArgumentNullException ex = new ArgumentNullException("table");

				throw ex;
			}

			// find column in view by its name  
			column = table.FindChildByName("Columns", columnName );

			if ( column == null )
			{
				// get list of columns
				columnList = table.FindMetaList("Columns");

				if ( columnList != null )
				{
					// create object of matching class
					column = m_metaStore.MetaObjects.CreateMetaObject( 
						-1,
						columnList.PropertyDef.RelatedMetaClass, 
						table, 
						columnList.PropertyDef );
					
					// name to attribute
					column.Name = columnName;

					column.Access = "Partner+";

					// set column params
					column.SetValue( "Type", (int)type );
					column.SetValue( "Length", maxLength );
					column.SetValue( "Nulls", (int)isNullable );
				}
			}

			// This returns null when the table has no Columns list.
			return column;
		}
        #endregion

    }
}
