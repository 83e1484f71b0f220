namespace garlaVik.UDF {
	using System;
	using System.Collections;
	using System.Data.OleDb;
	using System.IO;
	using System.Text;
	using System.Xml;

	using garlaVik.Meta;
	using System.Text.RegularExpressions;
	using System.Data;

	using SAP.Reporting;

	///<summary>Denne klasse indeholder opbygningen af UserDefinedFields.</summary>
	public class UserDefinedFields : CollectionBase {
		private string m_connectionStringToCompanyDatabase = "";
		private MetaUtils m_mutils;
		private bool m_udfArrayHasBeenAltered;
		private TableToModuleMapping m_moduleTableMap;
		private ModuleToViewMapping m_moduleViewMap;

		///<summary>This event occures whenever all user-defined-fields have
		///been loaded.</summary>
		public event UdfsLoadedEventHandler FinishedLoadingUserDefinedFields;

		///<summary>This event occures whenever the database has been updated
		///</summary>
		public event DatabaseUpdatedEventHandler DatabaseUpdated;

		///<summary>This event occures whenever a new udf has been loaded
		///</summary>
		public event UdfsLoadedEventHandler UdfLoaded;

		///<summary>This event occures whenever the loading of user-defined-fields
		///initialises</summary>
		public event StartingToLoadUdfsEventHandler StartingToLoadUdfs;

		///<summary>This event occures whenever user-defined-fields for a module
		///has been loaded</summary>
		public event FinishedLoadingUdfsForModuleEventHandler FinishedLoadingUdfsForModule;

		///<summary>This event occures whenever the saving of user-defined-fields 
		///initialises</summary>
		public event StartingToSaveUdfsEventHandler StartingToSaveUdfs;

		///<summary>This event occures whenever a new udf has been saved
		///</summary>
		public event UdfsSavedEventHandler UdfSaved;

		///<summary>This event occures whenever a new in-stock view has been cleared
		///</summary>
		public event UdfsSavedEventHandler ViewCleared;

		///<summary>This event occures whenever the saving of user-defined-fields
		///</summary>
		public event UdfsSavedEventHandler FinishedSavingUserDefinedFields;

		///<summary>This event occures whenever the saving of user-defined-fields
		///starts metadata exportion</summary>
		public event SavingMetaDataEventHandler SavingMetaData;

		///<summary>Gets the connectionstring, which the UserDefinedFields object uses</summary>
		public string ConnectionStringToCompanyDatabase {
			get { 
				return m_connectionStringToCompanyDatabase; 
			}
		}

		///<summary>Gets an UserDefinedField. If this UserDefinedField is altered by the client
		///and is not applied to the database using the function SaveChanges, the
		///field will be altered back</summary>
		public UserDefinedField this[int index] {
			get {
				if (index >= 0 && index < Count) {
					// Returns a copy, so edits to the returned field do not reach the list until
					// it is assigned back through the setter, which is what records the edit
					// status.
					return new UserDefinedField((UserDefinedField) List[index]);
				}
				else {
					ArgumentOutOfRangeException ex = new ArgumentOutOfRangeException("index");
					throw ex;
				}
			}
			// Works out the new EditStatus from the stored status and the change in UseInXLR.
			// Switching on gives ADDED and switching off gives DELETED. Undoing a pending ADDED or
			// DELETED goes back to UNALTERED or ALTERED, so SaveChanges never inserts or deletes a
			// row the user has reverted.
			set {
				UserDefinedField alteredField = null;
				UDFEditTypes newEditType = UDFEditTypes.UNKNOWN;
				Exception ex;

				if (index >= 0 && index < Count) {
					alteredField = (UserDefinedField)List[index];

					// For a field already saved, UseInXLR going from true to false means DELETED,
					// from false to true means ADDED, and any other change means ALTERED.
					if (alteredField.EditStatus == UDFEditTypes.UNALTERED ||
						alteredField.EditStatus == UDFEditTypes.ALTERED) {
						if (alteredField.UseInXLR && !value.UseInXLR) {
							newEditType = UDFEditTypes.DELETED;
						}
						else if(!alteredField.UseInXLR && value.UseInXLR){
							newEditType = UDFEditTypes.ADDED;
						}
						else{
							newEditType = UDFEditTypes.ALTERED;
						}
					}
					else if (alteredField.EditStatus == UDFEditTypes.ADDED) {
						if (!value.UseInXLR) {
							newEditType = UDFEditTypes.UNALTERED;
						}
						else {
							newEditType = UDFEditTypes.ADDED;
						}
					}
					else if (alteredField.EditStatus == UDFEditTypes.DELETED) {
						if (value.UseInXLR) {
							newEditType = UDFEditTypes.ALTERED;
						}
						else {
							newEditType = UDFEditTypes.DELETED;
						}
					}
					else {
						ex = new Exception("The alteration of the udf-field is invalid");
						throw ex;
					}

					// Stores the caller's instance itself, not a copy. Whatever EditStatus the
					// caller set on it is overwritten on the next line.
					List[index] = value;
					((UserDefinedField)List[index]).EditStatus = newEditType;
					// Makes the next SaveChanges() do work even when neither force flag is passed.
					m_udfArrayHasBeenAltered = true;
				}
				else {
					ex = new ArgumentOutOfRangeException();
					throw ex;
				}
			}
		}

		///<summary>Gets the activated user-defined-fields</summary>
		public UserDefinedField[] ActivatedUserDefinedFields {
			// Only fields with UseInXLR set are returned, each as a copy. Changing the returned
			// fields does not touch the list.
			get {
				UserDefinedField[] retArray = null;
				ArrayList al = null;
				int i = 0;

				al = new ArrayList();

				foreach (UserDefinedField uField in List) {
					if (uField.UseInXLR) {
						al.Add(uField);
					}
				}

				retArray = new UserDefinedField[al.Count];

				for (i = 0; i < al.Count; i++) {
					retArray[i] = new UserDefinedField((UserDefinedField)al[i]);
				}

				return retArray;
			}
		}

		///<summary>Gets or sets the module table map for this UserDefinedFields instance.</summary>
		protected TableToModuleMapping ModuleTableMap {
			get {
				return m_moduleTableMap;
			}
			set {
				m_moduleTableMap = value;
			}
		}

		///<summary>Gets or sets the module view map for this UserDefinedFields instance.</summary>
		protected ModuleToViewMapping ModuleViewMap {
			get {
				return m_moduleViewMap;
			}
			set {
				m_moduleViewMap = value;
			}
		}

		/// <summary>
		/// Each event gets an empty handler here, so the events can be raised later without a null
		/// check.
		/// </summary>
		protected UserDefinedFields(MetaUtils mutils, string companyServer, string companyDatabase) {
			Connection conn = null;

			initialiseEvents();

			m_udfArrayHasBeenAltered = false;
			m_mutils = mutils;
			conn = mutils.Connection;
			// Provider-specific. The base implementation throws, so only subclasses can be
			// constructed.
			m_connectionStringToCompanyDatabase = getCompanyConnectionString(conn, companyServer, companyDatabase);
			m_moduleTableMap = new TableToModuleMapping();
			m_moduleViewMap = new ModuleToViewMapping();
		}

		///<summary>Initialises a new instance of the UserDefinedFields class, which is a replicate of the
		///parameter copy</summary>
		public UserDefinedFields(UserDefinedFields copy) {
			initialiseEvents();
			m_udfArrayHasBeenAltered = false;
			m_mutils = copy.m_mutils;
			m_connectionStringToCompanyDatabase = copy.m_connectionStringToCompanyDatabase;
			m_moduleTableMap = copy.m_moduleTableMap;
			m_moduleViewMap = copy.m_moduleViewMap;

			// Copies the fields one by one, so edits to this collection do not show up in the
			// source.
			foreach (UserDefinedField iField in copy) {
				List.Add(new UserDefinedField(iField));
			}
		}

		private void initialiseEvents() {
			//Initialising events
			FinishedLoadingUserDefinedFields += new UdfsLoadedEventHandler(UserDefinedFields_FinishedLoadingUserDefinedFields);
			DatabaseUpdated += new DatabaseUpdatedEventHandler(UserDefinedFields_DatabaseUpdated);
			UdfLoaded += new UdfsLoadedEventHandler(UserDefinedFields_UdfLoaded);
			StartingToLoadUdfs += new StartingToLoadUdfsEventHandler(UserDefinedFields_StartingToLoadUdfs);
			FinishedLoadingUdfsForModule += new FinishedLoadingUdfsForModuleEventHandler(UserDefinedFields_FinishedLoadingUdfsForModule);
			StartingToSaveUdfs += new StartingToSaveUdfsEventHandler(UserDefinedFields_StartingToSaveUdfs);
			UdfSaved += new UdfsSavedEventHandler(UserDefinedFields_UdfSaved);
			FinishedSavingUserDefinedFields += new UdfsSavedEventHandler(UserDefinedFields_FinishedSavingUserDefinedFields);
			ViewCleared += new UdfsSavedEventHandler(UserDefinedFields_ViewCleared);
			SavingMetaData += new SavingMetaDataEventHandler(UserDefinedFields_SavingMetaData);
		}

		///<summary>Gets an array containing the metadatabases registered in the xrmeta.ini-file</summary>
		///<returns>An array containing the name of all metadatabases registered in the xrmeta.ini-file</returns>
		public static string[] GetRegisteredMetaDatabases() {
			return Utils.GetRegisteredMetaDatabases();
		}

		///<summary>Gets an array containing the name of all companydatabases registered in the
		///metadatabase.</summary>
		///<returns>An array containing the name of all companydatabases registered in the
		///metadatabase.</returns>
		public static string[] GetRegisteredCompanyDatabases() {
			MetaUtils localMutils = null;

			localMutils = createMetaUtils();
			
			return getRegisteredCompanyDatabases(localMutils);
		}

		///<summary>Gets an array containing the name of all companydatabases registered in the
		///metadatabase.</summary>
		///<param name="metaInfoIndex">Zero-based index of am entry in the xrmeta.ini-file</param>
		///<returns>An array containing the name of all companydatabases registered in the
		///metadatabase.</returns>
		public static string[] GetRegisteredCompanyDatabases(int metaInfoIndex) {
			MetaUtils localMutils = null;

			localMutils = createMetaUtils(metaInfoIndex);
			return getRegisteredCompanyDatabases(localMutils);
		}

		///<summary>This function loads all user-defined-fields from
		///the database</summary>
		public void LoadUdfs() {
			string[] arrModuleNames = null;
			string moduleSystemID = "";
			string moduleViewNames = "";
			string[] arrDimensionNames = null;
			string dimSystemID = "";
			string dimViewNames = "";
			OleDbConnection sqlConnection = null;
			OleDbCommand sqlCommand = null;
			OleDbDataReader sqlDataReader = null;
			UserDefinedField iField = null;

			ArrayList deletedFields = null;
			ArrayList udfValues = null;
			string[] excludedModules = null;
			bool addCurrentModule = false;

			//Clear all fields already loaded
			Clear();

			deletedFields = new ArrayList();
			udfValues = new ArrayList();
			sqlConnection = new OleDbConnection(m_connectionStringToCompanyDatabase);

			//Getting all module names
			arrModuleNames = m_mutils.GetModuleNames();

			//Getting all dimension names
			arrDimensionNames = m_mutils.GetDimensionNames();

			//Invoking event
			StartingToLoadUdfs(arrModuleNames.Length + arrDimensionNames.Length);

			//Detecting if any fields are deleted in xrudf table but not in view.
			//If detected, generation of metadata will be stopped, views will be cleared
			//and the udf's will be generated (with default attributetypes)
			try {
				sqlCommand = new OleDbCommand(createSQLSelectToGetDeletedUdfs(), sqlConnection);
				sqlConnection.Open();
				sqlDataReader = sqlCommand.ExecuteReader();

				while (sqlDataReader.Read()) {
					iField = getUdfValuesFromDataReaderRow(sqlDataReader);
					deletedFields.Add(iField);
				}
			}
			finally {
				if (sqlConnection != null) {
					sqlConnection.Close();
				}
			}

			// In this path the recursive LoadUdfs repopulates the list after the stale rows are
			// removed. FinishedLoadingUserDefinedFields is then raised only by that inner call.
			if (deletedFields.Count > 0) {
				foreach (UserDefinedField uField in deletedFields) {
					// Removes each stale row from xrudf before the views are cleared and the list
					// is reloaded.
					deleteFieldFromXRUdfTable(uField.UdfRowID);
				}
				
				clearAllUserDefinedColumnsInViews();
				// Reloads from xrudf so that processUDFTable rebuilds the view columns only for
				// the rows that are left.
				LoadUdfs();
				processUDFTable();
				SavingMetaData();
				m_mutils.ExportMeta();
			}
			else {
				//Detecting if any xlr-views is looking in the wrong table (the udf-table in the subsidiary).
				//If that is the case, then all faulty views will be recompiled
				RecompileAllInvalidXLRViews();

				//Getting all modules which should be excluded from UDF-functionality
				excludedModules = getExcludedModules();

				//Getting UDFs for all modules
				foreach (string moduleName in arrModuleNames) {
					addCurrentModule = true;

					// Compares names case-insensitively. One match is enough to skip the module.
					foreach (string excludedModuleName in excludedModules) {
						if (excludedModuleName.ToUpper() == moduleName.ToUpper()) {
							addCurrentModule = false;
						}
					}

					if (addCurrentModule) {
						//The module has not been excluded -> add UDFs for module

						//Getting module-system id
						moduleSystemID = m_mutils.GetModuleSystemId(moduleName);

						//Getting module-view names
						moduleViewNames = m_mutils.GetModuleViewNames(moduleName);

						//Adding udfs for this module to udfArray
						udfValues.AddRange(getUdfsForModuleFromDatabase(moduleName, moduleSystemID, moduleViewNames));
					}

					//Invoking event
					FinishedLoadingUdfsForModule(moduleName);
				}


				//Getting UDFs for all dimensions
				foreach (string dimName in arrDimensionNames) {
					addCurrentModule = true;

					// Dimensions share the exclusion list with modules.
					foreach (string excludedModuleName in excludedModules) {
						if (excludedModuleName.ToUpper() == dimName.ToUpper()) {
							addCurrentModule = false;
						}
					}

					if (addCurrentModule) {
						//The dimension has not been excluded -> add udfs for this dimension

						//Getting dimension-system id
						dimSystemID = m_mutils.GetDimensionSystemId(dimName);

						//Getting dimension-view names
						dimViewNames = m_mutils.GetDimensionViewNames(dimName);

						//Adding udfs for this dimension to udfArray
						udfValues.AddRange(getUdfsForModuleFromDatabase(dimName, dimSystemID, dimViewNames));
					}

					//Invoking event
					FinishedLoadingUdfsForModule(dimName);
				}

				//Adding udfs collected to collection-list
				foreach (UserDefinedField uField in udfValues) {
					List.Add(uField);
				}

				//Invoking event
				FinishedLoadingUserDefinedFields(Count);
			}
		}

		///<summary>Refreshers all information for UserDefinedFields-object and reloads
		///the udfs from database</summary>
		public void RefreshUDFs() {							
			// Also resets the edit flag, so changes not yet saved are discarded rather than
			// applied later.
			Clear();
			m_udfArrayHasBeenAltered = false;
			LoadUdfs();
		}

		///<summary>Gets an array with all loaded user-defined-fields</summary>
		///<returns>An array containing user-defined-fields</returns>
		public UserDefinedField[] GetUserDefinedFields() {
			// An empty module name means no filter, so all fields are returned.
			return getUserDefinedFields(string.Empty);
		}

		///<summary>Gets an array with user-defined-fields loaded from a specified module</summary>
		///<param name="moduleName">The module from which to get user-defined-fields</param>
		///<returns>An array containing user-defined-fields</returns>
		public UserDefinedField[] GetUserDefinedFields(string moduleName) {
			return getUserDefinedFields(moduleName);
		}

		///<summary>Gets an XmlDocument with all loaded user-defined-fields</summary>
		///<returns>A string containing the loaded user-defined-fields in XmlDocument</returns>
		public string GetUserDefinedFieldsAsXML() {
			return getUserDefinedFieldsAsXML(string.Empty);
		}

		///<summary>Gets an XmlDocument with user-defined-fields loaded from a specified module</summary>
		///<param name="moduleName">The module from which to get user-defined-fields</param>
		///<returns>A string containing the loaded user-defined-fields in XmlDocument</returns>
		public string GetUserDefinedFieldsAsXML(string moduleName) {
			return getUserDefinedFieldsAsXML(moduleName);
		}	

		///<summary>Gets a DataTable with all loaded user-defined-fields</summary>
		///<returns>A DataTable with all user-defined-fields</returns>
		public DataTable GetUserDefinedFieldsAsDataTable() {
			return getUserDefinedFieldsAsDataTable(string.Empty);
		}

		///<summary>Gets a DataTable with user-defined-fields from a specified module</summary>
		///<param name="moduleName">The module from which to get user-defined-fields</param>
		///<returns>A DataTable with all user-defined-fields</returns>
		public DataTable GetUserDefinedFieldsAsDataTable(string moduleName) {
			return getUserDefinedFieldsAsDataTable(moduleName);
		}

		///<summary>Creates an UserDefinedFields-object using the information provided in the xrmeta.ini-file. Only 
		///the first occurrence of the companydatabase in the metadatabase will be used.</summary>
		///<param name="companyServer">The server which the companydatabase resides on</param>
		///<param name="companyDatabase">The companydatabase to be used by the UserDefinedFields object</param>
		///<returns>An UserDefinedFields object where all registered user-defined-fields for
		///the companydatabase specified has been loaded</returns>
		public static UserDefinedFields CreateInstance(string companyServer, string companyDatabase) {
			MetaUtils localMutils = null;
			
			localMutils = createMetaUtils();

			return createInstance(companyServer, companyDatabase, localMutils);
		}

		///<summary>Creates an UserDefinedFields-object using the information provided in the xrmeta.ini-file. Only 
		///the first occurrence of the companydatabase in the metadatabase will be used.</summary>
		///<param name="companyServer">The server which the companydatabase resides on</param>
		///<param name="companyDatabase">The companydatabase to be used by the UserDefinedFields object</param>
		///<param name="metaInfoIndex">Zero-based index of am entry in the xrmeta.ini-file</param>
		///<returns>An UserDefinedFields object where all registered user-defined-fields for
		///the companydatabase specified has been loaded</returns>
		public static UserDefinedFields CreateInstance(string companyServer, string companyDatabase, int metaInfoIndex) {
			MetaUtils localMutils = null;
			
			localMutils = createMetaUtils(metaInfoIndex);

			return createInstance(companyServer, companyDatabase, localMutils);
		}

		///<summary>Gets an UserDefinedField with a specific UdfRowID.</summary>
		///<param name="UDFID">UDFID of the UserDefinedField which should be returned</param>
		///<returns>Returns an UserDefinedField with a specific UDFID</returns>
		public UserDefinedField GetField( int UDFID ) {
			UserDefinedField retField = null;

			// A UdfRowID of zero or less belongs to a field not yet stored in xrudf, so it never
			// matches and null is returned.
			if (UDFID > 0) {
				foreach( UserDefinedField iField in List ) {
					if ( iField.UdfRowID == UDFID ) {
						retField = new UserDefinedField(iField);
						break;
					}
				}
			}

			return retField;
		}

		///<summary>Gets an UserDefinedField which will contain editstatus, if an UserDefinedField with 
		///the specified fieldname and modulename exists in the list. Otherwise
		///the result will be null.</summary>
		///<param name="fieldName">Fieldname of the udf-field which should be searched for</param>
		///<param name="moduleName">Modulename of the udf-field which should be searched for</param>
		///<returns>An UserDefinedField with a specific fieldname and modulename</returns>
		public UserDefinedField GetField( string fieldName, string moduleName ) {
			UserDefinedField retField = null;

			// Empty names return null without searching. The match is case-sensitive on both
			// names.
			if(fieldName != "" && moduleName != "") {
				foreach( UserDefinedField iField in List ) {
					if ( iField.FieldName == fieldName && iField.ModuleName == moduleName ) {
						retField = new UserDefinedField(iField);
						break;
					}
				}
			}

			return retField;
		}

		///<summary>Gets the index in the list of an UserDefinedField with a specific UdfRowID.</summary>
		///<param name="UDFID">UdfRowID of the UserDefinedField which should have its index returned</param>
		///<returns>Returns an index</returns>
		public int GetIndex(int UDFID) {
			int retInt = 0;
			bool udfFound = false;

			udfFound = false;

			// A zero or negative id returns -1, the same as an id that is not found.
			if (UDFID > 0) {
				//Search all UserDefinedFields in list and find the index
				//of the UserDefinedField with UdfRowID equal to UDFID
				for(retInt = 0; retInt < Count; retInt++) {
					if( ((UserDefinedField)List[retInt]).UdfRowID == UDFID) {
						udfFound = true;
						break;
					}
				}
			}

			if(!udfFound) {
				retInt = -1;
			}

			return retInt;
		}

		///<summary>Gets the index in the list of an UserDefinedField with a specific
		///fieldname and modulename. If an UserDefinedField with the specified
		///fieldname and modulename is not found in the list, the function will return
		///-1.</summary>
		///<param name="fieldName">Fieldname of the udf-field which should be searched for</param>
		///<param name="moduleName">Modulename of the udf-field which should be searched for</param>
		///<returns>Returns an index</returns>
		public int GetIndex(string fieldName, string moduleName) {
			int retInt = 0;
			bool udfFound = false;

			udfFound = false;

			// An empty field or module name returns -1 without searching.
			if (fieldName != "" && moduleName != "") {
				//Search all UserDefinedFields in list and find the index
				//of the UserDefinedField with the specified fieldname and modulename
				for(retInt = 0; retInt < Count; retInt++) {
					if( ((UserDefinedField)List[retInt]).FieldName == fieldName &&
						((UserDefinedField)List[retInt]).ModuleName == moduleName) {
						udfFound = true;
						break;
					}
				}
			}

			if(!udfFound) {
				retInt = -1;
			}

			return retInt;
		}

		///<summary>This function saves the changes made to the user-defined-fields</summary>
		public void SaveChanges() {
			SaveChanges(false, false); 		
		}

		///<summary>This function saves the changes made to the user-defined-fields</summary>
		///<param name="forceRefreshViews">If set to True, views will be updated and
		///udfs will be added, even if no changes has been made to the udfs</param>
		public void SaveChanges(bool forceRefreshViews) {
			SaveChanges(forceRefreshViews, false);
		}

		///<summary>This function saves the changes made to the user-defined-fields</summary>
		///<param name="forceRefreshViews">If set to True, views will be updated and
		///udfs will be added, even if no changes has been made to the udfs</param>
		///<param name="forceRebuildMetaData">If set to True, the metadata will be rebuilt.
		///If forceRefreshViews is set to False, forceRebuildMetaData will be ignored.</param>
		public void SaveChanges(bool forceRefreshViews, bool forceRebuildMetaData) {
			int i = 0;
			UserDefinedField theField = null;
			UserDefinedField backupField = null;
			int udfID = 0;

			//Validating changes made to udfs
			if (m_udfArrayHasBeenAltered || forceRefreshViews || forceRebuildMetaData) {
				// Validates only the activated fields. If Validate throws, nothing is written.
				validateChanges();

				if (forceRebuildMetaData) {
					// Clears every MetaName in xrudf and in the list, so processUDFTable creates
					// new meta objects for all activated fields.
					removeAllMetaNamesFromUDFs();
				}

				//Adding, deleting, altering udfs in xrudf
				for (i = 0; i < Count; i++) {
					theField = (UserDefinedField)List[i];

					// The newly inserted row's id replaces the field, because later lookups by
					// UdfRowID, such as getIndex in processUDFTable, need the real id.
					if (theField.EditStatus == UDFEditTypes.ADDED) {
						udfID = addFieldToXRUdfTable(theField);
						backupField = new UserDefinedField(udfID);
						backupField.CopyValues(theField);
						backupField.EditStatus = UDFEditTypes.UNALTERED;
						List[i] = backupField;
					}
					else if (theField.EditStatus == UDFEditTypes.DELETED) {
						// After the row is removed, the field goes back to an unsaved state with
						// id 0 and no description, MetaName or tooltip.
						deleteFieldFromXRUdfTable(theField.UdfRowID);
						backupField = new UserDefinedField(0);
						backupField.CopyValues(theField);
						backupField.UseInXLR = false;
						backupField.FieldDescription = string.Empty;
						backupField.MetaName = string.Empty;
						backupField.TooltipText = string.Empty;
						// A user-chosen fact type falls back to USER_SELECTED_UNDESCIDED, so it
						// must be chosen again if the field is activated again.
						if( backupField.UDFAttributeType == UDFAttributeTypes.USER_SELECTED_FACT_DIMENSION ||
							backupField.UDFAttributeType == UDFAttributeTypes.USER_SELECTED_FACT_LIGHT_DIMENSION ||
							backupField.UDFAttributeType == UDFAttributeTypes.USER_SELECTED_FACT_MEASURE ) {
							backupField.UDFAttributeType = UDFAttributeTypes.USER_SELECTED_UNDESCIDED;
						}

						backupField.EditStatus = UDFEditTypes.UNALTERED;
						List[i] = backupField;
					}
					else if (theField.EditStatus == UDFEditTypes.ALTERED) {
						alterFieldInXRUdfTable(theField);
						theField.EditStatus = UDFEditTypes.UNALTERED;
						List[i] = theField;
					}
				}
				// Reset before processUDFTable, because that method sets the flag again whenever
				// it assigns a new MetaName to a field.
				m_udfArrayHasBeenAltered = false;

				// Clears and rebuilds the udf columns in every view, and creates meta objects for
				// activated fields that have no MetaName.
				processUDFTable();

				SavingMetaData();
				m_mutils.ExportMeta();

				//Updateing udf-table, in case the metastore has changed the udf during meta generation
				if (m_udfArrayHasBeenAltered) {
					for (i = 0; i < Count; i++) {
						theField = (UserDefinedField)List[i];

						if (theField.EditStatus == UDFEditTypes.ALTERED) {
							alterFieldInXRUdfTable(theField);
							theField.EditStatus = UDFEditTypes.UNALTERED;
							List[i] = theField;
						}
					}

					m_udfArrayHasBeenAltered = false;
				}

				// The count is the number of activated fields after saving.
				FinishedSavingUserDefinedFields(ActivatedUserDefinedFields.Length);
			}
		}

		///<summary>This function returns the view definition for an in-stock view</summary>
		///<param name="viewName">The view-name (string validation is case-insensitive)
		///for which to return view-definition</param>
		///<returns>The view definition for the view name</returns>
		public virtual string GetViewDefinition(string viewName) {
			Exception ex = new Exception("This function is not supported by this object");
			throw ex;
		}

		///<summary>This function alters a view definition of an in-stock view</summary>
		///<param name="viewName">The view-name (string validation is case-insensitive)
		///Of the in-stock view which should have the definition altered</param>
		///<param name="newViewDefinition">The new view-definition</param>
		public virtual void AlterView(string viewName, string newViewDefinition) {
			Exception ex = new Exception("This function is not supported by this object");
			throw ex;
		}


		///<summary>This function recompiles an in-stock view causing the view definiton to contain
		///the structure with current columns and their data-types.</summary>
		///<param name="viewName">The view-name (string validation is case-insensitive)
		///Of the in-stock view which should be recompiled</param>
		public virtual void RecompileView(string viewName) {
			Exception ex = new Exception("This function is not supported by this object");
			throw ex;
		}

		///<summary>This function recompiles all in-stock views including udf-fields in its definition
		///causing the view definiton to contain the structure with current columns
		///and their data-types.</summary>
		public void RecompileAllXLRViews() {
			string[] arrViewNames = null;

			arrViewNames = GetAllXLRViewNames();

			foreach (string viewName in arrViewNames) {
				RecompileView(viewName);
			}
		}

		///<summary>This function recompiles all in-stock views which are invalid and includes
		///udf-fields in its definition. The function cause the view definiton to contain
		///the structure with current columns and their data-types.</summary>
		public void RecompileAllInvalidXLRViews() {
			string[] arrViewNames = null;

			arrViewNames = GetInvalidXLRViews();
			
			foreach (string viewName in arrViewNames) {
				RecompileView(viewName);
			}
		}

		///<summary>This function returns a string array containing the view-names
		///of all in-stock views handled by XLR.<summary>
		///<returns>An array containing in-stock view names</returns>
		public virtual string[] GetAllXLRViewNames() {
			Exception oex = new Exception("This operation is not supported by this database-provider");
			throw oex;
		}

		///<summary>This function returns the view-names of all invalid in-stock
		///views as defined by XLR.</summary>
		///<returns>An array containing invalid in-stock view-names</returns>
		public virtual string[] GetInvalidXLRViews() {
			Exception oex = new Exception("This operation is not supported by this database-provider");
			throw oex;
		}

		public override string ToString() {
			string retString = string.Empty;

			// Header row with field names separated by semicolons. Each field follows on its own
			// line separated by CR LF.
			retString = "UseInXLR;UdfRowID;FieldName;FieldDescription;ModuleName;UdfDataType;UdfAttributeType;TooltipText;SizeID;MetaName;MetaAttributeType;MetaDataType;EditStatus;ModuleSystemID;ParticipatingTables";
			foreach(UserDefinedField iField in List) {
				retString += Convert.ToString((char)13) + (char)10 + iField.ToString();
			}

			return retString;
		}

		///<summary> Creates the sql used to get user defined userFields from the database
		///for the moduleName and viewnames specified </summary>
		///<param name="moduleName"> Indicates from what module or dimension to 
		///get user defined fields</param>
		///<param name="moduleViewNames"> Indicates from what views to get user defined fields</param>
		virtual protected string createSQLSelectToGetUdfs( string moduleName, string moduleViewNames ) {
			return "";
		}

		///<summary>Creates SQL used to get user defined userFields currently in xrudf-table
		///but not in any xlr-view</summary>
		///<returns>A sql-script to select all user-defined-fields in xrudf-table but not in
		///any xlr-view</returns>
		virtual protected string createSQLSelectToGetDeletedUdfs() {
			return "";
		}

		///<summary>This function returns a string array containing the view-names
		///of in-stock as defined by XLR. The views will not be dependent on any
		///other view and can therefore be compiled without errors.<summary>
		///<returns>An array containing in-stock view names</returns>
		virtual protected string[] getXLRViewsWithoutDependencies() {
			Exception oex = new Exception("This operation is not supported by this database-provider");
			throw oex;
		}

		///<summary>Gets an connectionstring to our company-database</summary>
		///<param name="metaConnection">The connection among the company-database regeistered</param> 
		///<param name="companyServer">The name of the server hosting the company-database</param>
		virtual protected string getCompanyConnectionString(Connection metaConnection, string companyServer, string companyDatabase) {
			Exception ex = new Exception("This operation is not supported by this database-provider");
			throw ex;
		}

		///<summary>Deletes the field in xrudf table with the specified UDFID</summary>
		///<param name="UDFID">UDFID of the field to delete in xrudf</param>
		protected virtual void deleteFieldFromXRUdfTable(int UDFID) {
			Exception ex = new Exception("This operation is not supported by this database-provider");
			throw ex;
		}

		///<summary>Alters the field in xrudf table using specified parameter</summary>
		///<param name="alterField">The UserDefinedField containing updated values</param>
		protected virtual void alterFieldInXRUdfTable(UserDefinedField alterField) {
			Exception ex = new Exception("This operation is not supported by this database-provider");
			throw ex;
		}

		///<summary>Adds a field into the xrudf table</summary>
		///<param name="addField">The UserDefinedField containing values for the new field</param>
		///<returns>The UdfRowID assigned to the udf-field in xrudf-table</returns>
		protected virtual int addFieldToXRUdfTable(UserDefinedField addField) {
			Exception ex = new Exception("This operation is not supported by this database-provider");
			throw ex;
		}

		///<summary>Removes all metanames in xrudf table</summary>
		protected virtual void removeAllMetaNamesFromXRUdfTable() {
			Exception ex = new Exception("This operation is not supported by this database-provider");
			throw ex;
		}

		///<summary>Gets the fact view name</summary>
		///<returns>Fact view name</returns>
		virtual protected string getFactViewName() {
			return string.Empty;
		}

		///<summary>Gets a UserDefinedField using the values in the OleDbDataReader.
		///The reader must allready have read a tag from the database.</summary>
		///<param name="dataReader">The OleDbDataReader containing the values of the
		///userdefinedfield loaded by a previous read</param>
		///<returns>A UserDefinedField with values provided by the current dataReader row</returns>
		virtual protected UserDefinedField getUdfValuesFromDataReaderRow(OleDbDataReader dataReader) {
			Exception ex = new Exception("This operation is not supported by this database-provider");
			throw ex;
		}

		///<summary>This function returns an array holding all tablenames from the specified module,
		///which should NOT permit Extra User Defined Fields</summary>
		///<param name="ModuleName">The module from which to get exclude-tables from</param>
		virtual protected string[] getExcludedTablesFromModule(string ModuleName) {
			Exception oex = new Exception("This operation is not supported by this database-provider");
			throw oex;
		}

		///<summary>This function returns an array holding all module names, which should NOT have
		///any extra-userdefined fields.</summary>
		virtual protected string[] getExcludedModules() {
			Exception oex = new Exception("This operation is not supported by this database-provider");
			throw oex;
		}
 		

		///<summary>This function returns the user comment used for identifying so called UDF-columns in views.</summary>
		///<returns> The user comment </returns>
		virtual protected string getUserComment() {
			Exception oex = new Exception("This operation is not supported by this database-provider");
			throw oex;
		}

		///<summary>Gets the column phrase to be used for a UserDefinedField specifing an
		///the column-name and with referement to the specified tablealias</summary>
		///<param name="userDefinedField">UserDefinedField to create column phrase from</param>
		///<param name="columnAlias">Column-alias to be used in the column phrase</param>		
		///<param name="tableAlias">Tablename or an alias</param>
		///<returns>A string containing the column phrase for the userDefinedField</returns>
		virtual protected string getViewColumnPhrase(UserDefinedField userDefinedField, string columnAlias, string tableAlias) {
			Exception oex = new Exception("This operation is not supported by this database-provider");
			throw oex;
		}

		///<summary>Gets the column phrase to be used for a UserDefinedField in the 'fact'
		///in-stock view specified</summary>
		///<param name="userDefinedField">UserDefinedField to create column phrase from</param>
		///<param name="columnAlias">Column-alias to be used in the column phrase</param>		
		///<returns>A string containing the 'fact' column phrase for the udf</returns>
		virtual protected string getFactViewColumnPhrase(UserDefinedField userDefinedField, string columnAlias) {
			Exception oex = new Exception("This operation is not supported by this database-provider");
			throw oex;
		}

		///<summary>This function is used to invoke the DatabaseUpdated-event</summary>
		protected void invokeDatabaseUpdatedEvent() {
			DatabaseUpdated();
		}

		///<summary>Gets an array containing the name of all companydatabases registered in the
		///SQL-Server metadatabase.</summary>
		///<param name="metaConnection">A valid Connection-object, which the metadatabase is connected
		///to</param>
		///<returns>An array containing the name of all companydatabases registered in the
		///metadatabase.</returns>
		static private string[] getRegisteredCompanyDatabasesSQLServer(Connection metaConnection) {
			OleDbConnection sqlConnection = null;
			OleDbCommand sqlCommand = null;
			OleDbDataReader sqlDataReader = null;
			ArrayList arrList = null;
			string[] outputArray = null;
			string sqlStr = string.Empty;
			object colValue = null;
			string companyName = string.Empty;
			int i = 0;

			arrList = new ArrayList();

			// Throws before any connection is opened.
			if (metaConnection == null) {
				ArgumentNullException ex = new ArgumentNullException();
				throw ex;
			}

				sqlConnection = new OleDbConnection(metaConnection.OleDbConnectString);

			try {
				// Rows whose Name is '-' are skipped, and DatabaseId values are trimmed.
				sqlStr = "select DatabaseId from SXRDB where Name <> '-'";
				sqlCommand = new OleDbCommand(sqlStr, sqlConnection);
				sqlConnection.Open();
				sqlDataReader = sqlCommand.ExecuteReader();

				while (sqlDataReader.Read()) {
					colValue = Utils.GetValueFromDataReaderColumn(sqlDataReader, "DatabaseId");

					// A null DatabaseId is skipped and not added as an empty entry.
					if (colValue != null) {
						companyName = (string)colValue;
						arrList.Add(companyName.Trim());
					}
				}
			}
			finally {
				if(sqlConnection != null) {
					sqlConnection.Close();
				}
			}

			outputArray = new string[arrList.Count];
			i = 0;

			foreach (string str in arrList) {
				outputArray[i] = str;
				i++;
			}
				
			return outputArray;
		}

		///<summary>Gets an array containing the name of all companydatabases registered in the
		///Sybase metadatabase.</summary>
		///<param name="metaConnection">A valid Connection-object, which the metadatabase is connected
		///to</param>
		///<returns>An array containing the name of all companydatabases registered in the
		///metadatabase.</returns>
		static private string[] getRegisteredCompanyDatabasesSybase(Connection metaConnection) {
			OleDbConnection sqlConnection = null;
			OleDbCommand sqlCommand = null;
			OleDbDataReader sqlDataReader = null;
			ArrayList arrList = null;
			string[] outputArray = null;
			string sqlStr = string.Empty;
			object colValue = null;
			string companyName = string.Empty;
			int i = 0;

			arrList = new ArrayList();

			if (metaConnection == null) {
				ArgumentNullException ex = new ArgumentNullException();
				throw ex;
			}

			sqlConnection = new OleDbConnection(metaConnection.OleDbConnectString);

			try {
				sqlStr = "select DatabaseId from SXRDB where Name <> '-'";
				sqlCommand = new OleDbCommand(sqlStr, sqlConnection);
				sqlConnection.Open();
				sqlDataReader = sqlCommand.ExecuteReader();

				while (sqlDataReader.Read()) {
					colValue = Utils.GetValueFromDataReaderColumn(sqlDataReader, "DatabaseId");

					if (colValue != null) {
						companyName = (string)colValue;
						arrList.Add(companyName.Trim());
					}
				}
			}
			finally {
				if(sqlConnection != null) {
					sqlConnection.Close();
				}
			}

			outputArray = new string[arrList.Count];
			i = 0;

			foreach (string str in arrList) {
				outputArray[i] = str;
				i++;
			}

			return outputArray;
		}

		///<summary>Gets an array containing the name of all companydatabases registered in the
		///Oracle metadatabase.</summary>
		///<param name="metaConnection">A valid Connection-object, which the metadatabase is connected
		///to</param>
		///<returns>An array containing the name of all companydatabases registered in the
		///metadatabase.</returns>
		static private string[] getRegisteredCompanyDatabasesOracle(Connection metaConnection) {
			OleDbConnection oleDbCon = null;
			OleDbCommand oleDbCmd = null;
			OleDbDataReader oleDbDataRdr = null;
			ArrayList arrList = null;
			string[] outputArray = null;
			string sqlStr = string.Empty;
			object colValue = null;
			string companyName = string.Empty;
			int i = 0;

			arrList = new ArrayList();

			if (metaConnection == null) {
				ArgumentNullException ex = new ArgumentNullException();
				throw ex;
			}

			oleDbCon = new OleDbConnection(metaConnection.OleDbConnectString);

			try {
 				// Oracle needs the column names quoted to keep their mixed case.
 				sqlStr = "SELECT \"DatabaseId\" FROM SXRDB WHERE \"Name\" <> '-'";
 				oleDbCmd = new OleDbCommand(sqlStr, oleDbCon);
 				oleDbCon.Open();
				oleDbDataRdr = oleDbCmd.ExecuteReader();

				while (oleDbDataRdr.Read()) {
					colValue = Utils.GetValueFromDataReaderColumn(oleDbDataRdr, "DatabaseId");

					if (colValue != null) {
						companyName = (string)colValue;
						arrList.Add(companyName.Trim());
					}
				}
			}
			finally {
				if(oleDbCon != null) {
					oleDbCon.Close();
				}
			}

			outputArray = new string[arrList.Count];
			i = 0;

			foreach (string str in arrList) {
				outputArray[i] = str;
				i++;
			}
				
			return outputArray;
		}

		

		///<summary>Creates an Metautils-instance using the metainformation
		///provided by the xrmeta.ini-file and the index provided.</summary>
		static private MetaUtils createMetaUtils(int metaInfoIndex) {
			string databaseProvider = string.Empty;
			string metaServer = string.Empty;
			string metaDatabase = string.Empty;
			string metaUser = string.Empty;
			string metaPassword = string.Empty;
			string encryptPassword = string.Empty;
			bool decryptNeccessity = false;

			databaseProvider = Utils.GetMetaInfoParameter("provider", metaInfoIndex);
			metaServer = Utils.GetMetaInfoParameter("server", metaInfoIndex);
			metaDatabase = Utils.GetMetaInfoParameter("name", metaInfoIndex);

			// A missing user means an empty one.
			try {
				//If metaInfoParameter "user" exist and has a value in xrmeta.ini-file
				metaUser = Utils.GetMetaInfoParameter("user", metaInfoIndex);
			}
			catch{
				metaUser = "";
			}

			try {
				//If metaInfoParameter "password" exist and has a value in xrmeta.ini-file
				metaPassword = Utils.GetMetaInfoParameter("password", metaInfoIndex);
			}
			catch{
				metaPassword = "";
			}

			// If encrypt is missing it is treated as "yes", so the password is decrypted unless
			// encrypt is "NO" in any case.
			try {
				//If metaInfoParameter "encrypt" exist and has a value in xrmeta.ini-file
				encryptPassword = Utils.GetMetaInfoParameter("encrypt", metaInfoIndex);
			}
			catch {
				encryptPassword = "yes";
			}

			if (encryptPassword.ToUpper() == "NO") {
				decryptNeccessity = false;
			}
			else {
				decryptNeccessity = true;
			}

			if (decryptNeccessity) {
				metaPassword = Crypto.EasyDecrypt(metaPassword);
			}

			// Passing the index through lets Axapta media types read their extra settings from the
			// same entry.
			return createMetaUtils(databaseProvider, metaServer, metaDatabase, metaUser, metaPassword, metaInfoIndex);
		}

		///<summary>Creates an Metautils-instance using the first metainformation
		///provided by the xrmeta.ini-file.</summary>
		static private MetaUtils createMetaUtils() {
			string databaseProvider = string.Empty;
			string metaServer = string.Empty;
			string metaDatabase = string.Empty;
			string metaUser = string.Empty;
			string metaPassword = string.Empty;
			string encryptPassword = string.Empty;
			bool decryptNeccessity = false;

			databaseProvider = Utils.GetMetaInfoParameter("provider");
			metaServer = Utils.GetMetaInfoParameter("server");
			metaDatabase = Utils.GetMetaInfoParameter("name");

			try {
				//If metaInfoParameter "user" exist and has a value in xrmeta.ini-file
				metaUser = Utils.GetMetaInfoParameter("user");
			}
			catch{
				metaUser = "";
			}

			try {
				//If metaInfoParameter "password" exist and has a value in xrmeta.ini-file
				metaPassword = Utils.GetMetaInfoParameter("password");
			}
			catch{
				metaPassword = "";
			}

			try {
				//If metaInfoParameter "encrypt" exist and has a value in xrmeta.ini-file
				encryptPassword	= Utils.GetMetaInfoParameter("encrypt");
			}
			catch {
				encryptPassword = "yes";
			}

			if (encryptPassword.ToUpper() == "NO") {
				decryptNeccessity = false;
			}
			else {
				decryptNeccessity = true;
			}

			if (decryptNeccessity) {
				metaPassword = Crypto.EasyDecrypt(metaPassword);
			}

			return createMetaUtils(databaseProvider, metaServer, metaDatabase, metaUser, metaPassword, -1);
		}

		///<summary>Creates an MetaUtils-object</summary>
		static private MetaUtils createMetaUtils(string databaseProvider, string metaServer,
			string metaDatabase, string metaUser, string metaPassword, int metaInfoIndex) {
			MediaType mediaType = MediaType.UNKNOWN;
			MetaUtils mUtils = null;
			Exception ex;
			
			// Both server and database are required. A missing provider is not caught here,
			// because it maps to UNKNOWN and throws below.
			if (metaServer == "" || metaDatabase == "") {
				ex = new Exception("Either metaserver or metadatabase is not provided. Can not continue!");
				throw ex;
			}

			// Only three provider strings are recognized, and the match is case-sensitive.
			// Anything else ends in the unsupported media-type exception.
			switch (databaseProvider) {
				case "MSSQL":
					mediaType = MediaType.VALBETRO_SQL2000;
					break;
				case "ORACLE8":
					mediaType = MediaType.AXAPTA_ORACLE8;
					break;
				case "Sybase":
					mediaType = MediaType.VALBETRO_SYBASE_SQL;
					break;
				default:
					mediaType = MediaType.UNKNOWN;
					break;
			}

			// The password is left out of the trace.
			Utils.TraceInfo("MetaUtils initiating with media-type = " + mediaType + ", meta-server = " + 
				metaServer + ", meta-database = " + metaDatabase + ", meta-user " + metaUser);

			mUtils = MetaUtils.CreateInstance(mediaType);
			switch (mediaType) {
				case MediaType.AXAPTA_ORACLE8:
				case MediaType.AXAPTA_ORACLE9:
					// An index of zero or more reads garlaVik and partner from that entry. -1
					// reads them from the first entry.
					if (metaInfoIndex > -1) {
						mUtils.ImportMeta(mediaType, metaServer, 
							metaDatabase, metaUser, metaPassword, 
							//Connection establishment: web-service or ADO.NET
							Utils.GetMetaInfoParameter("garlaVik", metaInfoIndex),
							//export/import to file: FSO or Web Service
							Utils.GetMetaInfoParameter("partner", metaInfoIndex));
					}
					else {
						mUtils.ImportMeta(mediaType, metaServer, 
							metaDatabase, metaUser, metaPassword, 
							//Connection establishment: web-service or ADO.NET
							Utils.GetMetaInfoParameter("garlaVik"),
							//export/import to file: FSO or Web Service
							Utils.GetMetaInfoParameter("partner"));
					}
					break;
				case MediaType.VALBETRO_ORACLE8:
				case MediaType.VALBETRO_SQL2000:
				case MediaType.VALBETRO_SQL7:
				case MediaType.VALBETRO_SYBASE_ASE_12_5:
				case MediaType.VALBETRO_SYBASE_ASE_12_0:
				case MediaType.VALBETRO_SYBASE_SQL:
					mUtils.ImportMeta(mediaType, metaServer, metaDatabase, metaUser, 
						metaPassword);
					break;
				default:
					ex = new Exception("An unsupported media-type was encountered.\r\nMedia-type: " + mediaType);
					throw ex;
			}

			Utils.TraceInfo(string.Format("Imported {0} meta objects from database {1}.{2}", 
				mUtils.MetaObjectCount, metaServer, metaDatabase));
			
			return mUtils;
		}

		///<summary>Gets an array containing the name of all companydatabases registered in the
		///metadatabase described in the specified MetaUtils object.</summary>
		///<param name="mutils">A valid MetaUtils object, which refere to the metadatabase
		///which it should return all registered companydatabases from.</param>
		///<returns>An array containing the name of all companydatabases registered in the
		///metadatabase.</returns>
		static private string[] getRegisteredCompanyDatabases(MetaUtils mutils) {
			string[] retArray = null;

			if (mutils == null) {
				ArgumentNullException ex = new ArgumentNullException("mutils", "Parameter mutils must be a valid metautils-object");
				throw ex;
			}

			// VALBETRO_ORACLE8 uses the SQL Server query, as in createInstance.
			switch (mutils.GetConnectionType()) {
				case MediaType.AXAPTA_ORACLE8 :
				case MediaType.AXAPTA_ORACLE9 :
					retArray = getRegisteredCompanyDatabasesOracle(mutils.Connection);
					break;
				case MediaType.VALBETRO_SQL7 :
				case MediaType.VALBETRO_SQL2000 :
				case MediaType.VALBETRO_ORACLE8 :
					retArray = getRegisteredCompanyDatabasesSQLServer(mutils.Connection);
					break;
				case MediaType.VALBETRO_SYBASE_ASE_12_0 :
				case MediaType.VALBETRO_SYBASE_ASE_12_5 :
				case MediaType.VALBETRO_SYBASE_SQL :
					retArray = getRegisteredCompanyDatabasesSybase(mutils.Connection);
					break;
				default :
					Exception ex = new Exception("An unknwon mediatype was encountered. Can not get registered companydatabases. MediaType = " + mutils.GetConnectionType());
					throw ex;
			}
			
			return retArray;
		}

		///<summary>Creates an UserDefinedFields-object with support to the
		///correct database-provider specified by the metadatabase.</summary>
		///<param name="companyServer">Name of the database-server hosting the company-database.</param>
		///<param name="companyDatabase">Name of the company-database to be created.</param>
		///<param name="mutils">An valid MetaUtils object which provides information about
		///database-provider and other meta-information.</param>
		///<returns>Returns an UserDefinedFields-object.</returns>
		static private UserDefinedFields createInstance(string companyServer, 
			string companyDatabase, MetaUtils mutils) {
			UserDefinedFields udfs = null;
			Exception ex;

			switch (mutils.GetIntegrationType()) {
				case "SBOOEM" :
					//Meta-integration-type points to SAP Business One

					switch (mutils.GetConnectionType()) {
						case MediaType.VALBETRO_SQL7 :
						case MediaType.VALBETRO_SQL2000 :
						case MediaType.VALBETRO_ORACLE8 :
							//Meta-connection-type points to SQL Server Database
							udfs = new UserDefinedFieldsSAPB1SQLServer(mutils, companyServer, companyDatabase);
							break;
						case MediaType.VALBETRO_SYBASE_ASE_12_0 :
						case MediaType.VALBETRO_SYBASE_ASE_12_5 :
						case MediaType.VALBETRO_SYBASE_SQL :
							//Meta-connection-type points to Sybase-database
							udfs = new UserDefinedFieldsSAPB1Sybase(mutils, companyServer, companyDatabase);
							break;
						default :
							udfs = null;
							ex = new Exception("An unsupported connection-type was encountered.\r\nConnection-type: " + mutils.GetConnectionType());
							throw ex;
					}
					break;
				case "Axapta" :
					//Meta-integration-type points to Axapta
					switch (mutils.GetConnectionType()) {
						case MediaType.AXAPTA_SQL7 :
						case MediaType.AXAPTA_SQL2000 :
							//Meta-connection-type points to SQL Server Database
							udfs = new UserDefinedFieldsAxaptaSQLServer(mutils, companyServer, companyDatabase);
							break;
						case MediaType.AXAPTA_ORACLE8 :
						case MediaType.AXAPTA_ORACLE9 :
							//Meta-connection-type points to Oracle Database
							udfs = new UserDefinedFieldsAxaptaOracle(mutils, companyServer, companyDatabase);
							break;
						default :
							udfs = null;
							ex = new Exception("An unsupported connection-type was encountered.\r\nConnection.type: " + mutils.GetConnectionType());
							throw ex;
					}

					break;
				default :
					udfs = null;
					ex = new Exception("An partner-type was encountered.\r\nPartner-type: " + mutils.GetIntegrationType());
					throw ex;
			}

			return udfs;
		}

		///<summary>Gets an ArrayList containing all of the loaded user-defined-fields</summary>
		///<param name="moduleName">The module-name of which the user-defined-fields should be returned.</param>
		///<param name="moduleSystemID">The system-id of which the user-defined-fields should be returned.</param>
		///<param name="moduleViewNames">The view-name of which the user-defined-fields should be returned.</param>
		///<returns>An ArrayList containing the UserDefinedField-objects loaded.</returns>
		private ArrayList getUdfsForModuleFromDatabase(string moduleName, string moduleSystemID, string moduleViewNames)	{
			string programName = "";
			ArrayList retArrayList = null;
			OleDbConnection sqlConnection = null;
			OleDbCommand sqlCommand = null;
			OleDbDataReader sqlDataReader = null;
			UserDefinedField udField = null;
			bool newUdfValues = false;
			string tableName = string.Empty;
			string viewName = string.Empty;
			Module mod = null;

			mod = new Module(moduleName);

			// Turns "V1,V2" into "'V1','V2'" for use in an IN list. Spaces after commas are kept
			// inside the quotes.
			programName = "'" + moduleViewNames.Replace(",", "','") + "'";

			retArrayList = new ArrayList();

			try {
				sqlConnection = new OleDbConnection(m_connectionStringToCompanyDatabase);
				sqlCommand = new OleDbCommand(createSQLSelectToGetUdfs(moduleName, programName), sqlConnection);
				sqlConnection.Open();
				sqlDataReader = sqlCommand.ExecuteReader();

				while (sqlDataReader.Read()) {
					newUdfValues = false;
					if (udField != null) {
						// The comparison is case-sensitive, so names that differ only in case
						// count as separate fields.
						if (udField.FieldName != (string)sqlDataReader["FieldName"]) {
							newUdfValues = true;
						}
					}
					else {
						newUdfValues = true;
					}

					if (newUdfValues) {
						if (udField != null) {
							// The field being finished is dropped if none of its tables mapped to
							// this module.
							if (udField.ParticipatingViewTablesString != "") {
								retArrayList.Add(udField);
							}
						}

						udField = getUdfValuesFromDataReaderRow(sqlDataReader);

						// An empty description defaults to the field name.
						if (udField.FieldDescription == "") {
							udField.FieldDescription = udField.FieldName;
						}

						// Only fields with no stored attribute type get a default. Dimension
						// fields become dimension attributes, and fact fields with simple data
						// types become light dimensions. Other fact fields are left for the user
						// to decide.
						if(udField.MetaAttributeType == MetaAttributeTypes.UNKNOWN) {
							if (mod.Type == ModuleTypes.DIMENSION) {
								udField.MetaAttributeType = MetaAttributeTypes.DIMENSION_ATTRIBUTE;
								udField.UDFAttributeType = UDFAttributeTypes.PROGRAM_SELECTED_DIMENSION_ATTRIBUTE;
							}
							else if (mod.Type == ModuleTypes.FACT) {
								if (udField.MetaDataType == EIXDataType.ALPHA || udField.MetaDataType == EIXDataType.DATE || 
									udField.MetaDataType == EIXDataType.TIME || udField.MetaDataType == EIXDataType.BIT ||
									udField.MetaDataType == EIXDataType.INT || udField.MetaDataType == EIXDataType.FLOAT) {
									//It is a low cardinality field in a fact-table. Put it
									//in the FACT_LIGHT_DIMENSION mode
	
									udField.MetaAttributeType = MetaAttributeTypes.FACT_LIGHT_DIMENSION;
									udField.UDFAttributeType = UDFAttributeTypes.PROGRAM_SELECTED_FACT_LIGHT_DIMENSION;
								}
								else {
									udField.UDFAttributeType = UDFAttributeTypes.USER_SELECTED_UNDESCIDED;
								}
							}
								//Any other types "lies between fact and dimensions" and therefore
								//it is not possible to determine its attribute-type right
								//now. Therefore, the attribute-type is left UNKNOWN.
							else {							
								udField.MetaAttributeType = MetaAttributeTypes.UNKNOWN;
								udField.UDFAttributeType = UDFAttributeTypes.UNKNOWN;
							}

						}
							//The field is a dimension attribute
						else if (udField.MetaAttributeType == MetaAttributeTypes.DIMENSION_ATTRIBUTE) {
							udField.UDFAttributeType = UDFAttributeTypes.PROGRAM_SELECTED_DIMENSION_ATTRIBUTE;
						}
							//It is a low cardinality field in a fact-table. Determine
							//if it is in the FACT_LIGHT_DIMENSION or FACT_MEASURE mode
						else if (udField.MetaDataType == EIXDataType.ALPHA || udField.MetaDataType == EIXDataType.DATE || 
							udField.MetaDataType == EIXDataType.TIME || udField.MetaDataType == EIXDataType.BIT ||
							udField.MetaDataType == EIXDataType.INT || udField.MetaDataType == EIXDataType.FLOAT) {
							//It is a low cardinality field in a fact-table. Set
							//attributetype to precalculated light dimension
							udField.UDFAttributeType = UDFAttributeTypes.PROGRAM_SELECTED_FACT_LIGHT_DIMENSION;
						}
						else if(udField.MetaAttributeType == MetaAttributeTypes.FACT_LIGHT_DIMENSION) {
							udField.UDFAttributeType = UDFAttributeTypes.USER_SELECTED_FACT_LIGHT_DIMENSION;
						}
						else {
							udField.UDFAttributeType = UDFAttributeTypes.USER_SELECTED_FACT_MEASURE;
						}

						// A positive id means the field already has a row in xrudf, so it is
						// active.
						if (udField.UdfRowID > 0) {
							udField.UseInXLR = true;
						}

						udField.ModuleName = moduleName;
						udField.ModuleSystemID = moduleSystemID;
					}

					//If the getUserDefinedFields function is changed - then alter this function in-accordance
					if (sqlDataReader.IsDBNull(sqlDataReader.GetOrdinal("TableName")) == false) {
						viewName = (string)sqlDataReader["ViewName"];
						tableName = (string)sqlDataReader["TableName"];

						if (m_moduleTableMap.IsTableInModule(tableName, moduleName)) {
							//Table belongs to the specified module, add it to participating tables

							if (udField.ParticipatingViewTablesString != "") {
								udField.ParticipatingViewTablesString += ",";
							}


							// Entries are "view.table" joined by commas, for example
							// "V1.T1,V2.T1".
							udField.ParticipatingViewTablesString = udField.ParticipatingViewTablesString +  viewName + "." + tableName;
						}
					}
				}
			}
			finally {
				if(sqlConnection != null) {
					sqlConnection.Close();
				}
			}

			// The last field is added here, because the loop only adds a field when the next one
			// starts.
			if (udField != null) {
				if (udField.ParticipatingViewTablesString != "") {
					retArrayList.Add(udField);
				}
			}

			return retArrayList;
		}

		///<summary>Gets an array containing all user-defined fields of a module</summary>
		///<param name="moduleName">The name of the module which we want an array of fields from</param>
		///<returns>An array consisting of user-defined fields</returns>
		private UserDefinedField[] getUserDefinedFields(string moduleName) {
			ArrayList tempArray = null;
			UserDefinedField[] retArray = null;
			
			tempArray = new ArrayList();
				
			// An exact, case-sensitive match on the module name. An empty name returns every
			// field.
			if (moduleName != "") {
				foreach (UserDefinedField iField in List) {
					if (iField.ModuleName == moduleName) {
						tempArray.Add(iField);
					}
				} 
			}
			else {
				foreach (UserDefinedField iField in List) {
					tempArray.Add(iField);
				} 
			}

			retArray = new UserDefinedField[tempArray.Count];
			for (int ID = 0; ID < tempArray.Count; ID++) {
				retArray[ID] = new UserDefinedField((UserDefinedField)tempArray[ID]);
			}

			return retArray;
		}

		///<summary>Gets the user defined fields in a xml-format.</summary>
		///<returns>An string containing xml for all user defined fields</returns>
		private string getUserDefinedFieldsAsXML(string moduleName) {
			UserDefinedField[] udfArray;
			StringBuilder retStringBuilder;
			XmlTextWriter xmlWriter;

			udfArray = getUserDefinedFields(moduleName);
			retStringBuilder = new StringBuilder();
			xmlWriter = new XmlTextWriter(new StringWriter(retStringBuilder));
			xmlWriter.Formatting = Formatting.Indented;
			// Indents with tab characters.
			xmlWriter.IndentChar = (char)9;
			xmlWriter.WriteStartElement("UDFs");

			foreach (UserDefinedField uField in udfArray) {				
				xmlWriter.WriteStartElement("Table");
				xmlWriter.WriteElementString("UDFID", uField.UdfRowID.ToString());
				xmlWriter.WriteElementString("FieldName", uField.FieldName);
				xmlWriter.WriteElementString("FieldDescription", uField.FieldDescription);
				xmlWriter.WriteElementString("ModuleName", uField.ModuleName);
				xmlWriter.WriteElementString("DisplayAttributeType", uField.DisplayAttributeType);
				xmlWriter.WriteElementString("AttributeType", ((int)uField.UDFAttributeType).ToString());
				xmlWriter.WriteElementString("MetaAttributeType", ((int)uField.MetaAttributeType).ToString());
				xmlWriter.WriteElementString("TooltipText", uField.TooltipText);
				if (uField.UseInXLR) {
					xmlWriter.WriteElementString("AllreadyAddedToMeta", "True");
				}
				else {
					xmlWriter.WriteElementString("AllreadyAddedToMeta", "False");
				}
				xmlWriter.WriteElementString("ModuleSystemID", uField.ModuleSystemID);
				xmlWriter.WriteElementString("MetaName", uField.MetaName);
				xmlWriter.WriteElementString("TableNames", uField.ParticipatingTablesString);
				xmlWriter.WriteElementString("ViewNames", uField.ParticipatingViewsString);
				xmlWriter.WriteElementString("ViewTableNames", uField.ParticipatingViewTablesString);
				xmlWriter.WriteEndElement();
			}
			
			xmlWriter.WriteEndElement();

			// Closing the writer flushes it, so the builder holds the whole document before
			// ToString.
			xmlWriter.Close();

			return retStringBuilder.ToString();
		}

		///<summary>Gets the user defined fields in a DataTable.</summary>
		///<returns>A DataTable with all user defined fields</returns>
		private DataTable getUserDefinedFieldsAsDataTable(string moduleName) {
			UserDefinedField[] udfArray;
			DataTable dataTable;
			DataRow dataRow;

			udfArray = getUserDefinedFields(moduleName);
			dataTable = new DataTable("UDFs");

			// UDFID is Int16, so an id above 32767 fails when the row is filled.
			dataTable.Columns.Add("UDFID", Type.GetType("System.Int16"));
			dataTable.Columns["UDFID"].ReadOnly = true;
			dataTable.Columns.Add("FieldName", Type.GetType("System.String"));
			dataTable.Columns["FieldName"].ReadOnly = true;
			dataTable.Columns.Add("FieldDescription", Type.GetType("System.String"));
			dataTable.Columns["FieldDescription"].ReadOnly = true;
			dataTable.Columns.Add("ModuleName", Type.GetType("System.String"));
			dataTable.Columns["ModuleName"].ReadOnly = true;
			dataTable.Columns.Add("DisplayAttributeType", Type.GetType("System.String"));
			dataTable.Columns["DisplayAttributeType"].ReadOnly = true;
			// AttributeType, TooltipText and AllreadyAddedToMeta are left writable so the caller
			// can edit them in the table.
			dataTable.Columns.Add("AttributeType", Type.GetType("System.Int16"));
			dataTable.Columns.Add("MetaAttributeType", Type.GetType("System.Int16"));
			dataTable.Columns["MetaAttributeType"].ReadOnly = true;
			dataTable.Columns.Add("TooltipText", Type.GetType("System.String"));
			dataTable.Columns.Add("AllreadyAddedToMeta", Type.GetType("System.Boolean"));
			dataTable.Columns.Add("ModuleSystemID", Type.GetType("System.String"));
			dataTable.Columns["ModuleSystemID"].ReadOnly = true;
			dataTable.Columns.Add("MetaName", Type.GetType("System.String"));
			dataTable.Columns["MetaName"].ReadOnly = true;
			dataTable.Columns.Add("TableNames", Type.GetType("System.String"));
			dataTable.Columns["TableNames"].ReadOnly = true;
			dataTable.Columns.Add("ViewNames", Type.GetType("System.String"));
			dataTable.Columns["ViewNames"].ReadOnly = true;
			dataTable.Columns.Add("ViewTableNames", Type.GetType("System.String"));
			dataTable.Columns["ViewTableNames"].ReadOnly = true;

			foreach (UserDefinedField udField in udfArray) {
				dataRow = dataTable.NewRow();
				dataRow["UDFID"] = udField.UdfRowID;
				dataRow["FieldName"] = udField.FieldName;
				dataRow["FieldDescription"] = udField.FieldDescription;
				dataRow["ModuleName"] = udField.ModuleName;
				dataRow["DisplayAttributeType"] = udField.DisplayAttributeType;
				dataRow["AttributeType"] = (int)udField.UDFAttributeType;
				dataRow["MetaAttributeType"] = (int)udField.MetaAttributeType;
				dataRow["TooltipText"] = udField.TooltipText;
				dataRow["AllreadyAddedToMeta"] = udField.UseInXLR;
				dataRow["ModuleSystemID"] = udField.ModuleSystemID;
				dataRow["MetaName"] = udField.MetaName;
				dataRow["TableNames"] = udField.ParticipatingTablesString;
				dataRow["ViewNames"] = udField.ParticipatingViewsString;
				dataRow["ViewTableNames"] = udField.ParticipatingViewTablesString;

				dataTable.Rows.Add(dataRow);
			}

			// Every row starts as Unchanged, so only the caller's edits show as changes.
			dataTable.AcceptChanges();

			return dataTable;
		}

		///<summary>This process, adds the udf to MetaDatabase and creates the in-stock
		///view columns</summary>
		private void processUDFTable() {
			int i = 0;
			MetaObject metaObj = null;
			UserDefinedField[] dirtyFields = null;
			UserDefinedField intField = null;
			int indexInList = 0;
			string metaName = string.Empty;
			Exception ex;
			int viewsCount = 0;

			viewsCount = GetAllXLRViewNames().Length;

			//Getting the already activated (added in xrudf-table) but dirty fields
			dirtyFields = ActivatedUserDefinedFields;

			//Invoking event
			StartingToSaveUdfs(dirtyFields.Length, viewsCount);

			//clearing all active udf in in-stock views
			clearAllUserDefinedColumnsInViews();

			foreach (UserDefinedField udField in dirtyFields) {
				if (udField.MetaDataType == EIXDataType.ALPHA) {
					// ALPHA fields are registered with SizeID 0.
					udField.SizeID = 0;
				}

				//If the field is a dimension attribute
				if (udField.MetaAttributeType == MetaAttributeTypes.DIMENSION_ATTRIBUTE) {
					if (udField.MetaName == string.Empty) {
						metaObj = m_mutils.AddBaseDimensionAttribute(udField.ModuleName, udField.FieldName, 
							udField.FieldDescription, udField.ParticipatingViewTables, 
							udField.TooltipText, udField.MetaDataType, EIXBoolean.YES, 
							udField.SizeID);					

						if (metaObj == null) {
							ex = new MetaStoreException("Error in xrudf table");
							throw ex;
						}

						metaName = metaObj.Name;

						// Throws if the UdfRowID is not in the list, so every activated field must
						// have its real id by this point.
						indexInList = getIndex(udField.UdfRowID);
						if (indexInList >= 0 && indexInList < Count) {
							intField = (UserDefinedField)List[indexInList];
							intField.MetaName = metaObj.Name;
							intField.EditStatus = UDFEditTypes.ALTERED;
							List[indexInList] = intField;
							m_udfArrayHasBeenAltered = true;
						}
					}
					else {
						metaName = udField.MetaName;
					}

					// Dimension attributes go only into the module views, never into the fact
					// view.
					addColumnToViews(udField, metaName);
				}
					//Else if the field is a fact-table attribute
				else {
					if (udField.MetaName == string.Empty) {
						metaObj = m_mutils.AddFactDimensionAttribute(udField.FieldName, 
							udField.FieldDescription,
							udField.TooltipText, udField.MetaDataType, EIXBoolean.YES,
							udField.SizeID, (int)udField.MetaAttributeType);

						if (metaObj == null) {
							ex = new MetaStoreException("Error in xrudf table");
							throw ex;
						}

						metaName = metaObj.Name;

						indexInList = getIndex(udField.UdfRowID);
						if (indexInList >= 0 && indexInList < Count) {
							intField = (UserDefinedField)List[indexInList];
							intField.MetaName = metaObj.Name;
							intField.EditStatus = UDFEditTypes.ALTERED;
							List[indexInList] = intField;
							m_udfArrayHasBeenAltered = true;
						}

						//Adding user-defined-field to specified module
						m_mutils.AddAttributeToModule(metaObj, udField.ModuleName);
					}
					else {
						metaName = udField.MetaName;
					}

					// Fact fields are added to the fact view and to the module views.
					addColumnToFactView(udField, metaName);
					addColumnToViews(udField, metaName);
				}
				i++;

				//Invoking event
				UdfSaved(i);
			}
		}

		///<summary>Removes all activated udfs from in-stock views</summary>
		private void clearAllUserDefinedColumnsInViews() {
			string viewDef = string.Empty;
			string[] viewNames = null;
			int commentIndex = 0;
			int fromIndex = 0;
			string regEx = string.Empty;
			Match myMatch = null;
			int asSelectIndex = 0;
			int iterationCount = 0;
			string regExUserComment = string.Empty;

			//Getting user-comment used identifying udfs
			regExUserComment = Utils.EscapeRegularExpresion(getUserComment());

			//Getting all viewnames in our stockview
			viewNames = GetAllXLRViewNames();

			//Altering viewdefinition
			iterationCount = 0;
			foreach (string viewName in viewNames) {
				viewDef = GetViewDefinition(viewName);

				//Removing all udf-column(s) from view definition
				regEx = @"[\s]+" + regExUserComment + @"[\s]";
				myMatch = Regex.Match(viewDef, regEx, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
				if (myMatch.Success) {
					commentIndex = myMatch.Index;

					//Calculating where the from statement starts
					fromIndex = SQLParser.FromIndex(viewDef);


					// A FROM before the comment, or none at all, gives a negative difference. In
					// that case everything from the comment to the end is removed.
					if ((fromIndex - commentIndex) >= 0) {
						// Keeps one character before FROM. With the comment at 40 and FROM at 90,
						// 49 characters go and FROM stays at position 41.
						viewDef = viewDef.Remove(commentIndex, (fromIndex - 1) - commentIndex);
					}
					else {
						viewDef = viewDef.Remove(commentIndex, (viewDef.Length) - commentIndex);
					}

					//Cleaning view definition for unnecessary, which left whitespace after
					//all udf-columns (&comment) has been cleared from view
					regEx = @"[\s]as[\s]+select";
					myMatch = Regex.Match(viewDef, regEx, RegexOptions.IgnoreCase);
					if (myMatch.Success) {
						asSelectIndex = myMatch.Index;
			
						// Strips only when the "as" is not inside parentheses, so an "as select"
						// in a subquery is left alone.
						if (ParentheseHirarchy.GetParentheseLevel(viewDef, asSelectIndex+1) == 0) {
							// The match index points at the whitespace, so +3 removes it together
							// with "as". For "create view V as select", index 13 removes 16
							// characters and leaves " select", which Trim shortens.
							viewDef = viewDef.Remove(0, asSelectIndex+3);
							viewDef = viewDef.Trim();
						}
					}

					AlterView(viewName, viewDef);
				}

				iterationCount++;

				// Raised for every view, whether or not it was altered.
				ViewCleared(iterationCount); 
			}
		}

		///<summary>Gets an index for an udf by searching all udfs in list</summary>
		///<param name="UDFID">UDFID of the udf to have index returned</param>
		///<returns>An index for the udf in list</returns>
		private int getIndex(int UDFID) {
			int retInt = 0;

			for(retInt = 0; retInt < Count; retInt++) {
				if (((UserDefinedField)List[retInt]).UdfRowID == UDFID){
					return retInt;
				}
			}

			retInt = -1;
			Exception ex = new Exception("The field searched for could not be found in the array");
			throw ex;
		}

		///<summary>This procedure sets SIMA_X_Y column in XLA_I_P_3 (fact view name).
		///This is done to make all user-defined columns accessible in the fact-table, if the
		///column is a fact column or a low cardinality column.</summary>
		private void addColumnToFactView(UserDefinedField userDefinedField, string columnAlias) {
			string viewDef = string.Empty;
			string regEx = string.Empty;
			string regExProgramName = string.Empty;
			Match myMatch = null;

			int asSelectIndex = 0;
			int fromIndex = 0;
			string userCommentStr = string.Empty;
			string regExUserComment = string.Empty;

			string columnToAdd = string.Empty;

			columnToAdd = getFactViewColumnPhrase(userDefinedField, columnAlias);


			//Setting viewDef to fact-in-stock-view definition
			viewDef = GetViewDefinition(getFactViewName());

			//Escape columnToAdd for regular expressions
			regExProgramName = Utils.EscapeRegularExpresion(columnToAdd);

			//Creating regex matchstring to find out, if the column is already in viewDef
			regEx = @"[\s,]+" + regExProgramName + @"[\s,]+";
			myMatch = Regex.Match(viewDef, regEx, RegexOptions.IgnoreCase);
			if (!myMatch.Success) {
				//viewDef has no reference to a udf, which SHOULD be added to view
				//-> It's judged shall be entered as the last column before the from statement

				//searching for the index where the from statement starts
				fromIndex = SQLParser.FromIndex(viewDef);
				// With no FROM, the column goes at the end of the trimmed definition.
				if (fromIndex < 0) {
					viewDef = viewDef.Trim();
					fromIndex = viewDef.Length;
				}

				//Escape user comment for regular expressions
				regExUserComment = Utils.EscapeRegularExpresion(getUserComment());

				//Checking if user has commented that server-updatecode has typed code before
				//from statement.
				regEx = @"[\s]+" + regExUserComment + @"[\s]";
				myMatch = Regex.Match(viewDef, regEx, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
				if (!myMatch.Success) {
					userCommentStr = "\r\n" + getUserComment() + "\r\n";
					viewDef = viewDef.Insert(fromIndex, userCommentStr);
					// Moves the insert point past the comment, so the column follows the marker
					// and is removed by the next clear.
					fromIndex += userCommentStr.Length;
				}

				viewDef = viewDef.Insert(fromIndex, columnToAdd);

				//Cleaning view definition for unnecessary, which left whitespace after
				//all udf-columns (&comment) has been cleared from view
				regEx = @"[\s]as[\s]+select";
				myMatch = Regex.Match(viewDef, regEx, RegexOptions.IgnoreCase);
				if (myMatch.Success) {
					asSelectIndex = myMatch.Index;
			
					if (ParentheseHirarchy.GetParentheseLevel(viewDef, asSelectIndex+1) == 0) {
						viewDef = viewDef.Remove(0, asSelectIndex+3);
						viewDef = viewDef.Trim();
					}
				}

				//Saving viewDef
				AlterView(getFactViewName(), viewDef);

			}
		}

		///<summary>This function alters the in-stock views for all in-stocks, which have
		///its kode-column referenced to a valid udf-field.</summary>
		///<param name="userDefinedField">The UserDefinedField which should be added to view definition
		///columns.</param>
		///<param name="columnAlias">The column-alias which should be used to identify the udf-column in view.</param>
		private void addColumnToViews(UserDefinedField userDefinedField, string columnAlias) {
			string viewDef = string.Empty;
			string tableName = string.Empty;
			string aliasName = string.Empty;
			string[] splittedTable = null;

			int asSelectIndex = 0;
			int fromOrASIndex = 0;
			Match myMatch = null;
			string regEx = string.Empty;

			string columnToAdd = string.Empty;

			string regExUserComment = string.Empty;
			string userCommentStr = string.Empty;

			string[] viewTablesToAddFieldTo = null;

			viewTablesToAddFieldTo = getViewTablesToAddFieldTo(userDefinedField);

			foreach (string viewTableCombo in viewTablesToAddFieldTo)	{
				splittedTable = viewTableCombo.Split('.');

				//Handling each view-table combination provided
				if (splittedTable.Length == 2) {
					tableName = splittedTable[0];
					aliasName = splittedTable[1];

					viewDef = GetViewDefinition(tableName);

					viewDef = viewDef.Trim();

					string viewDefToUpper = viewDef.ToUpper();
					string columnAliasToUpper = columnAlias.ToUpper();

					// Case-insensitive search of the whole definition. If the alias appears
					// anywhere, even in another column, the view is left unchanged. The table must
					// also be part of the main join.
					if (viewDefToUpper.IndexOf(columnAliasToUpper) < 0 && 
						SQLParser.CheckIfTableIsPartOfMainJoin(viewDef, aliasName)) {

						//Searching for index of 'FROM' word
						fromOrASIndex = SQLParser.FromIndex(viewDef);

						if (fromOrASIndex < 0) {
							fromOrASIndex = viewDef.Length;
						}

						//Checking if user has commented that server-updatecode has typed code before
						//from statement.
						regExUserComment = Utils.EscapeRegularExpresion(getUserComment());
						regEx = @"[\s]+" + regExUserComment + @"[\s]";
						myMatch = Regex.Match(viewDef, regEx, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
						if (!myMatch.Success) {
							userCommentStr = "\r\n" + getUserComment() + "\r\n";
							viewDef = viewDef.Insert(fromOrASIndex, userCommentStr);
							fromOrASIndex += userCommentStr.Length;
						}

						// Changes the table name to the alias the view uses before FROM, so the
						// column phrase refers to the right table.
						aliasName = SQLParser.Alias(viewDef, fromOrASIndex, aliasName);

						columnToAdd = getViewColumnPhrase(userDefinedField, columnAlias, aliasName);

						viewDef = viewDef.Insert(fromOrASIndex, columnToAdd);

						//Cleaning view definition for unnecessary, which left whitespace after
						//all udf-columns (&comment) has been cleared from view
						regEx = @"[\s]as[\s]+select";
						myMatch = Regex.Match(viewDef, regEx, RegexOptions.IgnoreCase);
						if (myMatch.Success) {
							asSelectIndex = myMatch.Index;
			
							if (ParentheseHirarchy.GetParentheseLevel(viewDef, asSelectIndex+1) == 0) {
								viewDef = viewDef.Remove(0, asSelectIndex+3);
								viewDef = viewDef.Trim();
							}
						}

						AlterView(tableName, viewDef);
					}
				}
			}

		}

		///<summary>Validates changes to UDF's. The function checks compliance with meta-modell,
		///which says that all udf's belonging to fact-module must have a valid metaAttributeType
		///or have option "UNDESCIDED" available.</summary>
		private void validateChanges() {
			// Validates copies, so Validate cannot change the stored fields.
			foreach (UserDefinedField uField in ActivatedUserDefinedFields) {
				uField.Validate();
			}
		}

		///<summary>This function removes all metanames for udfs</summary>
		private void removeAllMetaNamesFromUDFs() {
			int i = 0;
			UserDefinedField uField = null;
			
			Utils.TraceVerbose("removeAllMetaNamesFromUDFs has been called");

			//Removing all metanames from UDFs in list
			removeAllMetaNamesFromXRUdfTable();

			for (i = 0; i < Count; i++) {
				uField = (UserDefinedField)List[i];
				uField.MetaName = string.Empty;
				List[i] = uField;
			}

			Utils.TraceVerbose("removeAllMetaNamesFromUDFs has successfully completed");
		}

		///<summary>This function returns a string array which contains the tables
		///in the moduletableset, where alterations should be made</summary>
		///<param name="userDefinedField">UserDefinedField which indicates the module to get
		///inputtables from and with referemeance to the number in expression for
		///including tables for</param>
		///<returns>All tables in the moduletableset, where alterations should be made</returns>
		private string[] getViewTablesToAddFieldTo(UserDefinedField userDefinedField) {
			string[] retViewTables = null;
			string viewName = string.Empty;
			ArrayList returnItems = null;
			string[] allViewTables = null;
			int i = 0;

			allViewTables = userDefinedField.ParticipatingViewTables;

			returnItems = new ArrayList();

			foreach (string tableName in allViewTables) {
				viewName = UserDefinedField.GetViewFromViewTable(tableName);
					//Test if table is par of a in-stock view from the moduletableset
				if (m_moduleViewMap.ShallFieldBeAddedToView(userDefinedField, viewName)) {
					returnItems.Add(tableName);
				}
			}

			retViewTables = new string[returnItems.Count];
			i = 0;

			foreach (string views in returnItems) {
				retViewTables[i] = views;
				i++;
			}


			return retViewTables;
		}

		private void UserDefinedFields_FinishedLoadingUserDefinedFields(int noOfUdfsLoaded) {}

		private void UserDefinedFields_DatabaseUpdated() {}

		private void UserDefinedFields_UdfLoaded(int noOfUdfsLoaded) {}

		private void UserDefinedFields_StartingToLoadUdfs(int noOfModulesToLoad){}

		private void UserDefinedFields_FinishedLoadingUdfsForModule(string moduleName){}

		private void UserDefinedFields_StartingToSaveUdfs(int noOfUdfsToSave, int noOfViewsToClear) {}

		private void UserDefinedFields_UdfSaved(int noOfUdfsSaved) {}

		private void UserDefinedFields_FinishedSavingUserDefinedFields(int noOfUdfsSaved) {}

		private void UserDefinedFields_ViewCleared(int noOfViewsCleared) {}
		
		private void UserDefinedFields_SavingMetaData(){}
	}

}
