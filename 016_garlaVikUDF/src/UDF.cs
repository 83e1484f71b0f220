/*
 * Wraps a lazily built UserDefinedFields component in a COM-visible class so callers can load user
 * defined field settings for one company database, read them as XML, edit them through XML and
 * save them. A caller must first call InitiateComponent to record the server, the database and an
 * optional MetaInfo index. Until a database name is set, every member that touches m_udfs throws;
 * after that, the first such call builds the component through createUserDefinedFieldsComponent.
 * That helper hooks forwarding handlers onto the component's load and save events, and those
 * handlers re-raise each notification through this class's own events. Failures are traced and
 * rethrown as a plain Exception that carries the original message.
 */
using System;
using System.Xml;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SAP.Reporting;

namespace garlaVik.UDF
{
    /// <summary>
    /// With ClassInterfaceType.None, COM generates no class interface, so COM clients reach these
    /// members only through the _UDF interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class UDF : _UDF
    {

        #region Public Events

        /// <summary>
        /// Each event keeps its own private delegate field. Add and remove are marked Synchronized,
        /// so on this instance they take a lock on the object itself, and concurrent subscribers
        /// cannot lose each other's changes. Raised when the component reports that loading
        /// finished, with the count of loaded fields.
        /// </summary>
        public event UdfsLoadedEventHandler FinishedLoadingUserDefinedFields
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_finishedLoadingUserDefinedFields += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_finishedLoadingUserDefinedFields -= value;
            }
        }

        /// <summary>
        /// Re-raises the component's DatabaseUpdated notification, which takes no arguments.
        /// </summary>
        public event DatabaseUpdatedEventHandler DatabaseUpdated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_databaseUpdated += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_databaseUpdated -= value;
            }
        }

        /// <summary>
        /// Re-raises the component's per-field load notification, which carries a count of fields
        /// loaded.
        /// </summary>
        public event UdfsLoadedEventHandler UdfLoaded
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_udfLoaded += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_udfLoaded -= value;
            }
        }

        /// <summary>
        /// Re-raised before loading begins, with the number of modules that will be loaded.
        /// </summary>
        public event StartingToLoadUdfsEventHandler StartingToLoadUdfs
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_startingToLoadUdfs += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_startingToLoadUdfs -= value;
            }
        }

        /// <summary>
        /// Re-raised once the component finishes a module, with that module's name.
        /// </summary>
        public event FinishedLoadingUdfsForModuleEventHandler FinishedLoadingUdfsForModule
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_finishedLoadingUdfsForModule += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_finishedLoadingUdfsForModule -= value;
            }
        }

        /// <summary>
        /// Re-raised before saving, with the number of fields to save and the number of views to
        /// clear.
        /// </summary>
        public event StartingToSaveUdfsEventHandler StartingToSaveUdfs
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_startingToSaveUdfs += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_startingToSaveUdfs -= value;
            }
        }

        /// <summary>
        /// Re-raised as each field is saved, with a running count of saved fields.
        /// </summary>
        public event UdfsSavedEventHandler UdfSaved
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_udfSaved += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_udfSaved -= value;
            }
        }

        /// <summary>
        /// Re-raised when the component finishes saving, with the count of saved fields.
        /// </summary>
        public event UdfsSavedEventHandler FinishedSavingUserDefinedFields
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_finishedSavingUserDefinedFields += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_finishedSavingUserDefinedFields -= value;
            }
        }

        /// <summary>
        /// Re-raised as views are cleared during a save, with the count of cleared views.
        /// </summary>
        public event UdfsSavedEventHandler ViewCleared
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_viewCleared += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_viewCleared -= value;
            }
        }

        /// <summary>
        /// Re-raised when the component starts writing metadata, with no arguments.
        /// </summary>
        public event SavingMetaDataEventHandler SavingMetaData
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_savingMetaData += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_savingMetaData -= value;
            }
        }
        #endregion


        #region Public variables
        /// <summary>
        /// Gets the user defined fields.
        /// </summary>
        /// <value>The UDFs.</value>
        public UserDefinedFields UDFs
        {
            get
            {
                // An empty database name means InitiateComponent has not yet succeeded, because
                // both overloads reject an empty name.
                if (m_companyDatabase == "")
                {
                    Exception udfException = new Exception("The UDFs property was used without company-database information. Call on InitiateComponent before using this property.");
                    throw udfException;
                }
                // Building the component here also loads it, because
                // createUserDefinedFieldsComponent ends with LoadUdfs.
                if (m_udfs == null)
                {
                    createUserDefinedFieldsComponent();
                }
                // A copy of the provider's own kind, whose database methods work.
                UserDefinedFields udfs = (UserDefinedFields)Activator.CreateInstance(m_udfs.GetType(), m_udfs);
                return udfs;
            }
        }

        #endregion


        #region Class member variables
        /// <summary>
        /// The constructor gives each of these backing delegates a private empty handler, so none
        /// is null when the forwarding handlers invoke it.
        /// </summary>
        private UdfsLoadedEventHandler m_finishedLoadingUserDefinedFields;
        private DatabaseUpdatedEventHandler m_databaseUpdated;
        private UdfsLoadedEventHandler m_udfLoaded;
        private StartingToLoadUdfsEventHandler m_startingToLoadUdfs;
        private FinishedLoadingUdfsForModuleEventHandler m_finishedLoadingUdfsForModule;
        private StartingToSaveUdfsEventHandler m_startingToSaveUdfs;
        private UdfsSavedEventHandler m_udfSaved;
        private UdfsSavedEventHandler m_finishedSavingUserDefinedFields;
        private UdfsSavedEventHandler m_viewCleared;
        private SavingMetaDataEventHandler m_savingMetaData;
        /// <summary>
        /// Stays null until the first member needs it. Once set, it is never replaced, because
        /// every caller of createUserDefinedFieldsComponent checks for null first.
        /// </summary>
        private UserDefinedFields m_udfs;
        /// <summary>
        /// Passed unchecked to UserDefinedFields.CreateInstance; only the database name is
        /// validated.
        /// </summary>
        private string m_companyServer = string.Empty;
        /// <summary>
        /// Empty means not initiated. Every m_udfs-using member checks this before building the
        /// component.
        /// </summary>
        private string m_companyDatabase = string.Empty;
        /// <summary>
        /// -1 means no MetaInfo index was given. Zero or more selects the indexed CreateInstance
        /// overload.
        /// </summary>
        private int m_metaInfoIndex = -1;
        #endregion


        #region Constructor and destructor

        /// <summary>
        /// Fields are reset to the same defaults as their initialisers, leaving the object
        /// uninitiated.
        /// </summary>
        public UDF()
        {
            m_udfs = null;
            m_companyServer = string.Empty;
            m_companyDatabase = string.Empty;
            m_metaInfoIndex = -1;
            // These empty subscriptions let forwarding handlers such as udfs_DatabaseUpdated call
            // the delegate without a null check. Removing one would make that forwarder throw
            // NullReferenceException whenever no outside subscriber is attached.
            m_finishedLoadingUserDefinedFields += new UdfsLoadedEventHandler(UDF_FinishedLoadingUserDefinedFields);
            m_databaseUpdated += new DatabaseUpdatedEventHandler(UDF_DatabaseUpdated);
            m_udfLoaded += new UdfsLoadedEventHandler(UDF_UdfLoaded);
            m_startingToLoadUdfs += new StartingToLoadUdfsEventHandler(UDF_StartingToLoadUdfs);
            m_finishedLoadingUdfsForModule += new FinishedLoadingUdfsForModuleEventHandler(UDF_FinishedLoadingUdfsForModule);
            m_startingToSaveUdfs += new StartingToSaveUdfsEventHandler(UDF_StartingToSaveUdfs);
            m_udfSaved += new UdfsSavedEventHandler(UDF_UdfSaved);
            m_finishedSavingUserDefinedFields += new UdfsSavedEventHandler(UDF_FinishedSavingUserDefinedFields);
            m_viewCleared += new UdfsSavedEventHandler(UDF_ViewCleared);
            m_savingMetaData += new SavingMetaDataEventHandler(UDF_SavingMetaData);
        }
        #endregion


        /// <summary>
        /// Return the text-string of innershell-component UserDefinedFields. (Only usefull for debugging)
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Guarded like the UDFs property. Calling this on an uninitiated object throws rather
            // than returning a default string.
            if (m_companyDatabase == "")
            {
                Exception udfException = new Exception("The ToString() function was called without company-database information. Call on InitiateComponent before using this function.");
                throw udfException;
            }
            if (m_udfs == null)
            {
                createUserDefinedFieldsComponent();
            }
            // Returns the component's own text form, not a description of this wrapper.
            return m_udfs.ToString();
        }

        /// <summary>
        /// Reloads all udf's back from database and sets the RefreshState of all udfs to NoChange.
        /// </summary>
        public void RefreshUDFs()
        {
            // An existing component is refreshed in place and returns at once, so the database
            // check below only matters before the first build.
            if (m_udfs != null)
            {
                m_udfs.RefreshUDFs();
                return;
            }
            if (m_companyDatabase == "")
            {
                Exception udfException = new Exception("The RefreshUDFs() function was called without company-database information. Call on InitiateComponent before using this function.");
                throw udfException;
            }
            // No component exists yet, so building it performs the initial load, which serves as
            // the refresh.
            createUserDefinedFieldsComponent();
        }

        /// <summary>
        /// Prepare the component  where the database information should be stored. 
        /// No udf's are loaded or saved before InitiateComponent is called.
        /// </summary>
        /// <param name="companyServer">Server where the sql-database resides.</param>
        /// <param name="companyDatabase">Name of sql-database.</param>
        public void InitiateComponent(string companyServer, string companyDatabase)
        {
            // The trace is written before validation, so rejected arguments are logged too.
            Utils.TraceInfo("InitiateComponent called with with CompanyServer = " + companyServer + ", CompanyDatabase = " + companyDatabase);
            try
            {
                // Only the empty string is rejected here, reported as ArgumentNullException naming
                // companyDatabase.
                if (companyDatabase == "")
                {
                    ArgumentNullException nullexception = new ArgumentNullException("companyDatabase");
                    throw nullexception;
                }
                // Assigning after validation means a rejected call leaves the previous server and
                // database untouched. This overload does not change m_metaInfoIndex, so an index
                // from an earlier three-argument call still applies.
                m_companyServer = companyServer;
                m_companyDatabase = companyDatabase;
            }
            catch (Exception ex)
            {
                // Validation errors are traced and then wrapped, so callers always receive a plain
                // Exception whose message embeds the original one.
                Utils.TraceError(ex);
                Exception udfexception = new Exception("An error occured while initiating udf's. Original errormessage was: " + ex.Message);
                throw udfexception;
            }
        }

        /// <summary>
        /// Prepare the component  where the database information should be stored. 
        /// No udf's are loaded or saved before InitiateComponent is called.
        /// </summary>
        /// <param name="companyServer">Server where the sql-database resides.</param>
        /// <param name="companyDatabase">Name of sql-database.</param>
        /// <param name="metaInfoIndex">Index of companyDatabase in MetaInfo.XML matching companyServer and companyDatabase parameters</param>
        public void InitiateComponent(string companyServer, string companyDatabase, int metaInfoIndex)
        {
            Utils.TraceInfo("InitiateComponent called with with CompanyServer = " + companyServer + ", CompanyDatabase = " + companyDatabase + ", MetaInfoIndex = " + metaInfoIndex);
            try
            {
                if (companyDatabase == "")
                {
                    ArgumentNullException nullexception = new ArgumentNullException("companyDatabase");
                    throw nullexception;
                }
                // For example, -1 is rejected here, while 0 is accepted and later makes
                // createUserDefinedFieldsComponent use the indexed CreateInstance overload.
                if (metaInfoIndex < 0)
                {
                    ArgumentOutOfRangeException indexRangeException = new ArgumentOutOfRangeException("MetaInfoIndex", metaInfoIndex, "MetaInfoIndex must be greater or equal to 0");
                    throw indexRangeException;
                }
                // All three values are set only after both checks pass.
                m_companyServer = companyServer;
                m_companyDatabase = companyDatabase;
                m_metaInfoIndex = metaInfoIndex;
            }
            catch (Exception ex)
            {
                Utils.TraceError(ex);
                Exception udfexception = new Exception("An error occured while initiating udf's. Original errormessage was: " + ex.Message);
                throw udfexception;
            }
        }

        /// <summary>
        /// Return the udf-information from database as an XML-document in a text-string.
        /// </summary>
        /// <returns></returns>
        public string GetUDFInfoAsXML(bool refresh)
        {
            string strRetVal = string.Empty;
            try
            {
                if (m_companyDatabase == "")
                {
                    Exception udfException = new Exception("GetUDFInfoAsXML was called without company-database information. Call on InitiateComponent before calling this function.");
                    throw udfException;
                }
                // With refresh true, a missing component is built, which also loads it; an
                // existing one is reloaded through RefreshUDFs.
                if (refresh)
                {
                    if (m_udfs == null)
                    {
                        createUserDefinedFieldsComponent();
                    }
                    else
                    {
                        m_udfs.RefreshUDFs();
                    }
                }
                // Covers the case where refresh is false and no component exists yet. After the
                // refresh branch above, m_udfs is already set, so this check is skipped.
                if (m_udfs == null)
                {
                    createUserDefinedFieldsComponent();
                }
                // The XML comes straight from the component. UpdateUDFInfoFromXML expects its
                // input in this same layout.
                strRetVal = m_udfs.GetUserDefinedFieldsAsXML();
            }
            catch (Exception ex)
            {
                // Any failure, including the missing-initiation exception above, is rethrown as a
                // read error with the original message appended.
                Utils.TraceError(ex);
                Exception udfexception = new Exception("An error occured while trying to read from the database.\nOriginal error-message was:\n" + ex.Message);
                throw udfexception;
            }
            return strRetVal;
        }

        /// <summary>
        /// Use the updated udf-document the write changes to database.
        /// Document should be formated in the same way as the document returned by GetUDFInfoAsXML.
        /// </summary>
        /// <param name="strXMLChangedRows"></param>
        public void UpdateUDFInfoFromXML(string strXMLChangedRows)
        {
            // The fields below hold the values read from one Table element at a time. They are
            // reset before each element is parsed.
            XmlTextReader xmlReader = null;
            string strUDFID = string.Empty;
            string strUDFDescription = string.Empty;
            string strAttributeType = string.Empty;
            string strModule = string.Empty;
            string strColumnId = string.Empty;
            string strTypeOfChange = string.Empty;
            short sAttributeType = 0;
            int iUdfId = 0;
            UserDefinedField udfField = null;
            int iUdfIndex = 0;
            try
            {
                if (m_companyDatabase == "")
                {
                    Exception udfException = new Exception("UpdateUDFInfoFromXML was called without company-database information. Call on InitiateComponent before calling this function.");
                    throw udfException;
                }
                if (m_udfs == null)
                {
                    createUserDefinedFieldsComponent();
                }
                // A non-empty document applies row edits and then saves. An empty string skips
                // parsing and calls SaveChanges(true) instead.
                if (strXMLChangedRows != "")
                {

                    xmlReader = new XmlTextReader(new StringReader(strXMLChangedRows));
                    // With no resolver, the reader does not fetch external DTDs or entities that
                    // the document refers to.
                    xmlReader.XmlResolver = null;
                    // Each outer pass handles one Table element.
                    while (!xmlReader.EOF)
                    {
                        // Skips ahead to the next Table start tag. After the last Table, this runs
                        // to EOF, so the final pass finds no element and leaves strTypeOfChange
                        // empty, which matches no case in the switch.
                        while ((xmlReader.Name != "Table" || xmlReader.NodeType != XmlNodeType.Element) && (!xmlReader.EOF))
                        {
                            xmlReader.Read();
                        }


                        // Values are reset so that a child missing from this Table does not keep
                        // the value from the previous one.
                        strUDFID = "";
                        iUdfId = 0;
                        strUDFDescription = "";
                        strAttributeType = "";
                        strModule = "";
                        strColumnId = "";
                        sAttributeType = 0;
                        strTypeOfChange = "";
                        // Reads the children until the closing Table tag. ReadElementString
                        // consumes a whole element and moves past its end tag, so only nodes that
                        // are not recognised need an explicit Read.
                        while ((xmlReader.Name != "Table" || xmlReader.NodeType != XmlNodeType.EndElement) && (!xmlReader.EOF))
                        {
                            if (!xmlReader.EOF)
                            {
                                if ((xmlReader.Name == "TypeOfChange") && (xmlReader.NodeType == XmlNodeType.Element))
                                {
                                    // TypeOfChange chooses which of the ADD, REMOVE or ALTER
                                    // branches runs. Any other value leaves the field untouched.
                                    strTypeOfChange = xmlReader.ReadElementString();
                                }
                                else if ((xmlReader.Name == "UDFID") && (xmlReader.NodeType == XmlNodeType.Element))
                                {
                                    strUDFID = xmlReader.ReadElementString();
                                    // A UDFID that is not numeric throws FormatException. Edits
                                    // already applied to m_udfs from earlier Table elements
                                    // remain, but SaveChanges is not reached.
                                    iUdfId = int.Parse(strUDFID);
                                }
                                else if ((xmlReader.Name == "AttributeType") && (xmlReader.NodeType == XmlNodeType.Element))
                                {
                                    strAttributeType = xmlReader.ReadElementString();
                                    // Parsed as a short and later cast to UDFAttributeTypes
                                    // without a range check.
                                    sAttributeType = short.Parse(strAttributeType);
                                }
                                else if ((xmlReader.Name == "Description" || xmlReader.Name == "TooltipText") && (xmlReader.NodeType == XmlNodeType.Element))
                                {
                                    // Description and TooltipText are treated as aliases. If both
                                    // appear, the later one wins, because each overwrites
                                    // strUDFDescription.
                                    strUDFDescription = xmlReader.ReadElementString();
                                }
                                else if ((xmlReader.Name == "ColumnId" || xmlReader.Name == "FieldName") && (xmlReader.NodeType == XmlNodeType.Element))
                                {
                                    // ColumnId and FieldName are aliases; ADD uses this value,
                                    // together with the module, as its lookup key.
                                    strColumnId = xmlReader.ReadElementString();
                                }
                                else if ((xmlReader.Name == "Module" || xmlReader.Name == "ModuleName") && (xmlReader.NodeType == XmlNodeType.Element))
                                {
                                    // Module and ModuleName are aliases, used only by the ADD
                                    // lookup.
                                    strModule = xmlReader.ReadElementString();
                                }
                                else
                                {
                                    // Any other node, such as whitespace or an unrecognised
                                    // element, is skipped one node at a time.
                                    xmlReader.Read();
                                }
                            }
                        }
                        switch (strTypeOfChange)
                        {
                            // ADD looks the field up by column and module, not by UDFID, so an ADD
                            // row needs no id. For example, ColumnId "C1" with Module "M" finds
                            // that field, sets its attribute type and tooltip, and marks it for
                            // use in XLR.
                            case "ADD":
                                udfField = m_udfs.GetField(strColumnId, strModule);
                                iUdfIndex = m_udfs.GetIndex(strColumnId, strModule);
                                // Both the field and its index must be found. Otherwise the row is
                                // ignored without an error.
                                if (udfField != null && iUdfIndex > -1)
                                {
                                    udfField.UDFAttributeType = (UDFAttributeTypes)sAttributeType;
                                    udfField.TooltipText = strUDFDescription;
                                    udfField.UseInXLR = true;
                                    // Assigning back through the indexer stores the edited field
                                    // at its position in the component.
                                    m_udfs[iUdfIndex] = udfField;
                                }
                                break;
                            // REMOVE looks the field up by UDFID and only clears UseInXLR.
                            // Attribute type and tooltip stay as they were.
                            case "REMOVE":
                                udfField = m_udfs.GetField(iUdfId);
                                iUdfIndex = m_udfs.GetIndex(iUdfId);
                                if (udfField != null && iUdfIndex > -1)
                                {
                                    udfField.UseInXLR = false;
                                    m_udfs[iUdfIndex] = udfField;
                                }
                                break;
                            // ALTER looks the field up by UDFID and updates the attribute type and
                            // tooltip, leaving UseInXLR unchanged. For example, UDFID 12 with
                            // AttributeType 3 and Description "Cost" sets field 12 to
                            // (UDFAttributeTypes)3 with tooltip "Cost".
                            case "ALTER":
                                udfField = m_udfs.GetField(iUdfId);
                                iUdfIndex = m_udfs.GetIndex(iUdfId);
                                if (udfField != null && iUdfIndex > -1)
                                {
                                    udfField.UDFAttributeType = (UDFAttributeTypes)sAttributeType;
                                    udfField.TooltipText = strUDFDescription;
                                    m_udfs[iUdfIndex] = udfField;
                                }
                                break;
                        }
                    }
                    // All Table edits are collected in memory first and written with a single
                    // SaveChanges call after the whole document is parsed.
                    m_udfs.SaveChanges();
                }
                else
                {
                    // Reached only for an empty input string, so no row edits are applied before
                    // this save.
                    m_udfs.SaveChanges(true);
                }
            }
            catch (Exception ex)
            {
                Utils.TraceError(ex);
                Exception udfexception = new Exception("An error occured while trying to write to the database.\nOriginal error-message was:\n" + ex.Message);
                throw udfexception;
            }
        }

        /// <summary>
        /// Writes through the component with SaveChanges(true, true), whose save notifications
        /// reach subscribers through the forwarding handlers. Like the other members, it requires
        /// InitiateComponent first and builds the component on first use.
        /// </summary>
        public void RebuildMetaDataAndViews()
        {
            Utils.TraceInfo("RebuildMetaDataAndViews has been called");
            try
            {
                if (m_companyDatabase == "")
                {
                    Exception udfException = new Exception("UpdateUDFInfoFromXML was called without company-database information. Call on InitiateComponent before calling this function.");
                    throw udfException;
                }
                if (m_udfs == null)
                {
                    createUserDefinedFieldsComponent();
                }
                m_udfs.SaveChanges(true, true);
                Utils.TraceInfo("RebuildMetaDataAndViews has completed successfully");
            }
            catch (Exception ex)
            {
                Utils.TraceError(ex);
                Exception udfexception = new Exception("An error occured while trying to update metadata and views.\nOriginal error-message was:\n" + ex.Message);
                throw udfexception;
            }
        }

        /// <summary>
        /// Delegates to a static member of UserDefinedFields, so it neither needs InitiateComponent
        /// nor builds m_udfs.
        /// </summary>
        public string[] GetRegisteredCompanyDatabases()
        {
            Utils.TraceInfo("GetRegisteredCompanyDatabases has been called");
            try
            {
                return UserDefinedFields.GetRegisteredCompanyDatabases();
            }
            catch (Exception ex)
            {
                Utils.TraceError(ex);
                Exception udfexception = new Exception("An error occured while trying to read MetaInfo.xml.\nOriginal error-message was:\n" + ex.Message);
                throw udfexception;
            }
        }

        /// <summary>
        /// Same as the parameterless overload, but passes the MetaInfo index through without
        /// checking it here.
        /// </summary>
        public string[] GetRegisteredCompanyDatabases(int metaInfoIndex)
        {
            Utils.TraceInfo("GetRegisteredCompanyDatabases has been called with metaIndoIndex = " + metaInfoIndex);
            try
            {
                return UserDefinedFields.GetRegisteredCompanyDatabases(metaInfoIndex);
            }
            catch (Exception ex)
            {
                Utils.TraceError(ex);
                Exception udfexception = new Exception("An error occured while trying to read MetaInfo.xml.\nOriginal error-message was:\n" + ex.Message);
                throw udfexception;
            }
        }

        /// <summary>
        /// Static lookup like the two methods above. Any error is traced and wrapped with a message
        /// naming MetaInfo.xml.
        /// </summary>
        public string[] GetRegisteredMetaDatabases()
        {
            Utils.TraceInfo("GetMetaDatabases has been called");
            try
            {
                return UserDefinedFields.GetRegisteredMetaDatabases();
            }
            catch (Exception ex)
            {
                Utils.TraceError(ex);
                Exception udfexception = new Exception("An error occured while trying to read MetaInfo.xml.\nOriginal error-message was:\n" + ex.Message);
                throw udfexception;
            }
        }

        /// <summary>
        /// Every caller invokes this only while m_udfs is null, so the component is created, wired
        /// and loaded at most once per instance.
        /// </summary>
        private void createUserDefinedFieldsComponent()
        {
            // A negative index means the two-argument InitiateComponent was the only one used, so
            // the overload without an index is chosen.
            if (m_metaInfoIndex < 0)
            {
                m_udfs = UserDefinedFields.CreateInstance(m_companyServer, m_companyDatabase);
            }
            else
            {
                m_udfs = UserDefinedFields.CreateInstance(m_companyServer, m_companyDatabase, m_metaInfoIndex);
            }
            // Forwarding handlers must be attached before LoadUdfs, so that the load events raised
            // during loading reach this class's subscribers.
            m_udfs.StartingToLoadUdfs += new StartingToLoadUdfsEventHandler(udfs_StartingToLoadUdfs);
            m_udfs.DatabaseUpdated += new DatabaseUpdatedEventHandler(udfs_DatabaseUpdated);
            m_udfs.FinishedLoadingUdfsForModule += new FinishedLoadingUdfsForModuleEventHandler(udfs_FinishedLoadingUdfsForModule);
            m_udfs.FinishedLoadingUserDefinedFields += new UdfsLoadedEventHandler(udfs_FinishedLoadingUserDefinedFields);
            m_udfs.UdfLoaded += new UdfsLoadedEventHandler(udfs_UdfLoaded);
            m_udfs.StartingToSaveUdfs += new StartingToSaveUdfsEventHandler(m_udfs_StartingToSaveUdfs);
            m_udfs.UdfSaved += new UdfsSavedEventHandler(m_udfs_UdfSaved);
            m_udfs.FinishedSavingUserDefinedFields += new UdfsSavedEventHandler(m_udfs_FinishedSavingUserDefinedFields);
            m_udfs.ViewCleared += new UdfsSavedEventHandler(m_udfs_ViewCleared);
            m_udfs.SavingMetaData += new SavingMetaDataEventHandler(m_udfs_SavingMetaData);
            // m_udfs is already assigned when loading starts, so if LoadUdfs throws, later calls
            // see a non-null component and do not rebuild it.
            m_udfs.LoadUdfs();
        }

        #region Event-handlers

        /// <summary>
        /// This handler and the other UDF_ placeholders are the empty subscribers added in the
        /// constructor. They exist only to keep the backing delegates non-null.
        /// </summary>
        void UDF_FinishedLoadingUserDefinedFields(int noOfUdfsLoaded)
        {
            // no code
        }

        void UDF_DatabaseUpdated()
        {
            // no code
        }

        void UDF_UdfLoaded(int noOfUdfsLoaded)
        {
            // no code
        }

        void UDF_StartingToLoadUdfs(int noOfModulesToLoad)
        {
            // no code
        }

        void UDF_FinishedLoadingUdfsForModule(string moduleName)
        {
            // no code
        }

        /// <summary>
        /// Forwards the component's event to this class's subscribers. The call is safe without a
        /// null check only because of the constructor's placeholder subscription.
        /// </summary>
        void udfs_StartingToLoadUdfs(int noOfModulesToLoad)
        {
            m_startingToLoadUdfs(noOfModulesToLoad);
        }

        /// <summary>
        /// Forwards DatabaseUpdated in the same way; it carries no arguments.
        /// </summary>
        void udfs_DatabaseUpdated()
        {
            m_databaseUpdated();
        }

        /// <summary>
        /// Passes the component's module name on unchanged.
        /// </summary>
        void udfs_FinishedLoadingUdfsForModule(string moduleName)
        {
            m_finishedLoadingUdfsForModule(moduleName);
        }

        /// <summary>
        /// Passes the count of loaded fields on unchanged.
        /// </summary>
        void udfs_FinishedLoadingUserDefinedFields(int noOfUdfsLoaded)
        {
            m_finishedLoadingUserDefinedFields(noOfUdfsLoaded);
        }

        void UDF_StartingToSaveUdfs(int noOfUdfsToSave, int iNoOfViewsToClear)
        {
            // no code
        }

        void UDF_UdfSaved(int noOfUdfsSaved)
        {
            // no code
        }

        void UDF_FinishedSavingUserDefinedFields(int noOfUdfsSaved)
        {
            // no code
        }

        void UDF_ViewCleared(int noOfViewsCleared)
        {
            // no code
        }

        void UDF_SavingMetaData()
        {
            // no code
        }

        /// <summary>
        /// Forwards the component's per-field load notification.
        /// </summary>
        void udfs_UdfLoaded(int noOfUdfsLoaded)
        {
            m_udfLoaded(noOfUdfsLoaded);
        }

        /// <summary>
        /// Passes on both save counts in the same order they arrive.
        /// </summary>
        void m_udfs_StartingToSaveUdfs(int noOfUdfsToSave, int noOfViewsToClear)
        {
            m_startingToSaveUdfs(noOfUdfsToSave, noOfViewsToClear);
        }

        /// <summary>
        /// Passes the running save count on unchanged.
        /// </summary>
        void m_udfs_UdfSaved(int noOfUdfsSaved)
        {
            m_udfSaved(noOfUdfsSaved);
        }

        /// <summary>
        /// Passes the final save count on unchanged.
        /// </summary>
        void m_udfs_FinishedSavingUserDefinedFields(int noOfUdfsSaved)
        {
            m_finishedSavingUserDefinedFields(noOfUdfsSaved);
        }

        /// <summary>
        /// Forwards view-cleared notifications, relying on the constructor's placeholder like the
        /// others.
        /// </summary>
        void m_udfs_ViewCleared(int noOfViewsCleared)
        {
            m_viewCleared(noOfViewsCleared);
        }

        /// <summary>
        /// Forwards the metadata notification. Like every m_udfs_ handler, it depends on the
        /// subscription added in createUserDefinedFieldsComponent.
        /// </summary>
        void m_udfs_SavingMetaData()
        {
            m_savingMetaData();
        }

        #endregion



    }
}
