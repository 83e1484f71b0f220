/*
 * Top-level store for a whole metadata repository. It owns the instance collection, the classes,
 * the notes and two providers, each of which is handed this store. Imports through the providers
 * record the medium used in StoreMode. Connection details are passed straight through to the
 * database provider's Connection. The three delegate types are the callback shapes used for
 * walking objects, values and lists.
 */
using System;
using System.Data;

namespace garlaVik.Meta {
	//*********************************************
	// Container for complete Metal Instance Hierarchy
	public class MetaStore {
		//***********************************
		//Storage
		private MetaObjects		m_objects;
		/// <summary>
		/// Set only by ImportXML and ImportDB.
		/// </summary>
		private MediaType		m_storemode;
		private Notes			m_notes;
		private MetaClasses		m_classes;
		private MetaDbProvider	m_dbprovider;
		private MetaXmlProvider	m_xmlprovider;
		/// <summary>
		/// Used by MetaObject.Accepts when an object has an empty access string.
		/// </summary>
		public static string DefaultAccess = "garlaVik+";
		/// <summary>
		/// The namespace of the repository XML that this store and the object model read and write.
		/// </summary>
		public const string NamespaceURI = "http://www.garlavik.com/fenretec";

		/// <summary>
		/// Callback shapes used throughout for tree walks.
		/// </summary>
		public delegate void MetaObjectFunc(MetaObject mo);
		public delegate void MetaValueFunc (MetaObject mo, MetaValue mv);
		public delegate void MetaListFunc(MetaList ml);
		
		//********************************************************
		// Constructor - Allocate space for classes, instances and notes
		//********************************************************
		public MetaStore() {
			m_objects		= new MetaObjects();
			m_notes			= new Notes();
			m_classes		= new MetaClasses();
			m_dbprovider	= new MetaDbProvider(this);
			m_xmlprovider	= new MetaXmlProvider(this);
			m_storemode		= MediaType.mediaUnknown;
		}
		//********************************************************
		// Getters
		//********************************************************
		public MediaType StoreMode {
			get {
				return m_storemode;
			}
		}
		public MetaObjects MetaObjects {
			get {
				return m_objects;
			}
		}
		public MetaClasses MetaClasses {
			get {
				return m_classes;
			}
		}
		public Notes Notes {
			get {
				return m_notes;
			}
		}
		
		public int MetaClassCount {
			get {
				return m_classes.ClassCount;
			}
		}
		public int MetaPropertyCount {
			get {
				return m_classes.PropertyCount;
			}
		}
		public int MetaObjectCount {
			get {
				return m_objects.MetaObjectCount;
			}
		}
		public int MetaValueCount {
			get {
				return m_objects.MetaValueCount;
			}
		}
		public int AggregateCount {
			get {
				return m_objects.AggregateCount;
			}
		}
		public int AssociateCount {
			get {
				return m_objects.AssociateCount;
			}
		}
		//***************************************************
		// connection properties.
		public Connection Connection {
			get {
				return m_dbprovider.Connection;
			}
			set {
				m_dbprovider.Connection = value;
			}
		}
		public string TempDir {
			get {
				return m_dbprovider.TempDir;
			}
			set {
				m_dbprovider.TempDir = value;
			}
		}
		public string Server {
			get {
				// These pass-through properties dereference the provider's Connection, so a
				// Connection must be assigned first.
				return m_dbprovider.Connection.Server;
			}
			set {
				m_dbprovider.Connection.Server = value;
			}
		}
		public string Database {
			get {
				return m_dbprovider.Connection.Database;
			}
			set {
				m_dbprovider.Connection.Database = value;
			}
		}
		public string User {
			get {
				return m_dbprovider.Connection.User;
			}
			set {
				m_dbprovider.Connection.User = value;
			}
		}
		public string Password {
			get {
				return m_dbprovider.Connection.Password;
			}
			set {
				m_dbprovider.Connection.Password = value;
			}
		}
		public MediaType ConnectionType {
			get {
				return m_dbprovider.Connection.ConnectionType;
			}
			set {
				m_dbprovider.Connection.ConnectionType = value;
			}
		}
		//********************************************
		// Other Methods
		//********************************************
		// reset all instances, classes and notes
		public void Clear() {
			m_objects.Clear();
			m_classes.Clear();
			m_notes.Clear();
		}
		//*********************************************
		// Object Access Methods
		//*********************************************
		public MetaList RootObjects {
			get {
				return m_objects.RootObjects;
			}
		}
		public MetaObject FindMetaObject(string fullpath) {
			return m_objects.FindMetaObject(fullpath);
		}
		public MetaList FindMetaList(string fullpath) {
			return m_objects.FindMetaList(fullpath);
		}
		public void ProcessRootObjects(MetaObjectFunc mofunc) {
			m_objects.ProcessRootObjects(mofunc);
		}
		//*********************************************
		// Methods for Importing and Exporting Instances
		//*********************************************
		public void ImportXML(string filepath) {
			m_xmlprovider.Load(filepath);
			// Set only after Load returns, so an import that throws leaves the earlier mode in
			// place.
			m_storemode = MediaType.mediaXml;
		}
		public void ExportXML(string filepath, string server, string database, string access, bool output_notes, bool output_enums, bool output_classes, bool output_objects) {
			m_xmlprovider.Save(filepath, server, database, access, output_notes, output_enums, output_classes, output_objects);
		}
		public void ImportDB(string name, string version, MediaType mtype) {
			m_dbprovider.Load(name, version, mtype);
			m_storemode = mtype;
		}
		public void ExportDB(string name, string version, MediaType mtype, bool bulkmethod) {
			// The bulk path ignores name, version and mtype.
			if (bulkmethod)
				m_dbprovider.BulkSave();
			else
				m_dbprovider.NormalSave(name, version, mtype);
		}
		public void ImportDBSchema(MediaType mtype, bool trusted, string server, string database, string user, string password, MetaObject mo, string access) {
			// Builds its own Connection rather than using the provider's; mo and access are passed
			// to the importer along with this store.
			Connection connection = new Connection(mtype, trusted, server, database, user, password);
			string constr = connection.OleDbConnectString;
			DBSchemaImporter importer = new DBSchemaImporter();
			importer.GetDBSchema(connection, access, this, mo);
		}
		//*********************************************
		// Interface with SOAP Server
		//*********************************************
		public byte[] Serialize() {
			MetaXmlProvider xmlprovider = new MetaXmlProvider(this);
			// A fresh provider writes everything with access "*", the value Accepts treats as
			// accepting every object. Server and Database come from the current connection, so one
			// must be set.
			return xmlprovider.SaveToMemory(Server, Database, "*", true, true, true, true);
		}
		public void Deserialize(byte[] b) {
			MetaXmlProvider xmlprovider = new MetaXmlProvider(this);
			xmlprovider.LoadFromMemory(b);
		}
		//*******************************************
		// Classes
		//*******************************************
		public int GetEnumValue(string enumname, string enumkey) {
			MetaEnumType met = m_classes.GetEnumType(enumname);
			// Returns -1 when the enum type is unknown; otherwise returns whatever the enum type's
			// GetValue yields.
			if (met != null)
				return met.GetValue(enumkey);
			return -1;
		}
		
		public void RemoveMetaObject(MetaObject mo) {
			//******************************
			foreach (MetaList ml in mo.Aggregates) {
				// Children are copied out first because each child's Close removes it from ml, and
				// the copy keeps the loop from enumerating a list that is changing.
				System.Collections.ArrayList children = new System.Collections.ArrayList();
				foreach (MetaObject moi in ml) 
					children.Add(moi);
				foreach (MetaObject moi in children) 
					RemoveMetaObject(moi);
			}
			//******************************
			m_objects.RemoveMetaObject(mo);
			mo.Close();
		}
	}
}
