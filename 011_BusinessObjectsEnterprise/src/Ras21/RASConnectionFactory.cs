/*
 * Builds IRASConnection objects for a document named in one of several ways, and turns them into a
 * string and back. Each public getRASConnection* method logs at info level and wraps its
 * identifier in a DocumentId with its own kind code. It then hands off to the private
 * getRASConnection, which builds the GetConnection request and maps the caller's server kind to a
 * cache entry path before constructing a RASConnection. serializeRASConnection and
 * deserializeRASConnection share the "RC" object name and the three key constants, so a string
 * written by one can be read back by the other. getFactory lazily creates one factory under a lock
 * and hands it out, and that factory's serialization factory goes into every connection it builds.
 */
using System;
using System.Collections;
using System.IO;
using System.Globalization;

using BusinessObjects.Enterprise.Security.Internal;
using BusinessObjects.Foundation.Logging;
using BusinessObjects.Enterprise.Ras21.Messages;
using BusinessObjects.Enterprise.Ras21.Serialization;
using BusinessObjects.Enterprise.Ras21.Serialization.WireOb;
using DocumentId = BusinessObjects.Enterprise.Ras21.Messages.GetConnection.DocumentId;

namespace BusinessObjects.Enterprise.Ras21
{
	public class RASConnectionFactory
	{
		#region Static members

		//
		// RAS connection object name and key names.
		//
		private const String RASCONN_CLASS_ID     = "RC";
		/// <summary>
		/// Keys for the three parts of a connection; serializeRASConnection writes under them and
		/// deserializeRASConnection reads under them, so both must keep using the same values.
		/// </summary>
		private const String RASCONN_GET_CONNECTION = "C";
		private const String RASCONN_SERVER_KIND  = "K";
		private const String RASCONN_INIT_SERVICE = "S";

		//
		// Prefix of server kinds which are found in CACHE entries.
		// 

		private const String CRYSTAL_ENTERPRISE_PREFIX = "CrystalEnterprise.";

		//
		// A singleton object of RASConnectionFactory.
		//
		private static RASConnectionFactory s_singleton;

		//
		// Guards creation of the singleton.
		//
		private static readonly object s_mutex = new object();

		//
		// Our Tracer
		//
		private static readonly ILogger TRACER = LoggerManager.GetLogger(typeof(RASConnectionFactory));

		#endregion


		#region Instance members

		/// <summary>
		/// The lock makes concurrent first calls create only one instance; every later call returns
		/// that same object.
		/// </summary>
		public static RASConnectionFactory getFactory(CultureInfo i_locale)
		{
			lock (s_mutex)
			{
				if (null == s_singleton)
				{
					s_singleton = new RASConnectionFactory();
				}

				return s_singleton;
			}
		}


		//
		// Five types of RASConnection instances:
		//   data file on the server        (i_sFileName)
		//   document on the client machine (i_sClientFileName)
		//   CUID on the server             (i_sCUID)
		//   object id on the server        (i_nObjectId)
		//   new document                   (no parameter)
		//

		//
		// data file on the server
		//
		public IRASConnection getRASConnectionCUID (String           i_sServerKind,
		                                            CultureInfo      i_locale,
		                                            ISecuritySession i_secSession,
		                                            String           i_sCUID)
		{
			if (TRACER.IsInfoEnabled())
			{
				TRACER.Info("Received call to getRASConnectionObjectCUID()");
				TRACER.Info("CUID is '" + (i_sCUID == null ? "" : i_sCUID) + "'");				
			}

			//
			// Set up IDictionary configuration object to simplify method calls
			//
			IDictionary cache_config = new Hashtable();
			
			// Both CUID overloads use kind code "3". The CUID is passed on as given, null
			// included; the log line above only swaps null for an empty string for display.
			DocumentId docId = new DocumentId("3", i_sCUID);

			// The overloads without a configuration argument pass a fresh empty Hashtable, so
			// GetConnection gets a non-null dictionary from them.
			IRASConnection cache_connection = getRASConnection(i_sServerKind, i_locale, i_secSession, docId
		                                                       , null, null,  cache_config);
			
			return cache_connection;
		}

		//
		// data file on the server
		//
		public IRASConnection getRASConnectionCUID (String           i_sServerKind,
		                                            CultureInfo      i_locale,
                                                    ISecuritySession i_secSession,
		                                            IDictionary      i_configuration,
		                                            String           i_sCUID)
		{
			if (TRACER.IsInfoEnabled())
			{
				TRACER.Info("Received call to getRASConnectionObjectCUID()");
				TRACER.Info("CUID is '" + (i_sCUID == null ? "" : i_sCUID) + "'");				
			}

			DocumentId docId = new DocumentId("3", i_sCUID);
			
			// The caller's dictionary is passed through as is; a null here is not replaced with an
			// empty one.
			IRASConnection cache_connection = getRASConnection(i_sServerKind, i_locale, i_secSession, docId
		                                                       , null, null,  i_configuration);
			
			return cache_connection;
		}
		
		//
		// data file on the server
		//
		public IRASConnection getRASConnectionObjectId(String           i_sServerKind,
		                                               CultureInfo      i_locale,
		                                               ISecuritySession i_secSession,
		                                               int              i_nObjectId)
		{
			if (TRACER.IsInfoEnabled())
			{
				TRACER.Info("Received call to getRASConnectionObjectId()");
				TRACER.Info("Object ID is " + i_nObjectId);
			}

			//
			// Set up IDictionary configuration object to simplify method calls
			//
			IDictionary cache_config = new Hashtable();
			
			// The int becomes its decimal string through concatenation, for example 42 gives "42"
			// and -7 gives "-7"; no range check is made.
			DocumentId docId = new DocumentId("4", "" + i_nObjectId);
			
			IRASConnection cache_connection = getRASConnection(i_sServerKind, i_locale, i_secSession, docId
		                                                       , null, null,  cache_config);
			
			return cache_connection;
		}

		//
		// data file on the server
		//
		public IRASConnection getRASConnectionObjectId(String           i_sServerKind,
		                                               CultureInfo      i_locale,
		                                               ISecuritySession i_secSession,
		                                               IDictionary      i_configuration,
		                                               int              i_nObjectId)
		{
			if (TRACER.IsInfoEnabled())
			{
				TRACER.Info("Received call to getRASConnectionObjectId()");
				TRACER.Info("Object ID is " + i_nObjectId);
			}

			DocumentId docId = new DocumentId("4", "" + i_nObjectId);
			
			IRASConnection cache_connection = getRASConnection(i_sServerKind, i_locale, i_secSession, docId
		                                                       , null, null,  i_configuration);
			
			return cache_connection;
		}

		//
		// server-side file
		//
		public IRASConnection getRASConnectionServerFile(
								String           i_sServerKind,
		                        CultureInfo      i_locale,
		                        ISecuritySession i_secSession,
		                        String           i_sFileName)
		{
			if (TRACER.IsInfoEnabled())
			{
				TRACER.Info("Received call to getRASConnectionServerFile()");
				TRACER.Info("Server-side file name is '"
					+  (i_sFileName == null ? "" : i_sFileName) + "'");
			}

			//
			// Set up IDictionary configuration object to simplify method calls
			//
			IDictionary cache_config = new Hashtable();
			
			
			// Server-side files use kind code "1"; like every kind except the client file, no
			// document stream is attached.
			DocumentId docId         = new DocumentId("1", i_sFileName);
			
			IRASConnection cache_connection  = getRASConnection(i_sServerKind, i_locale, i_secSession, docId
		                                                       , null, null,  cache_config);
			
			return cache_connection;

		}

		
		//
		// server-side file
		//
		public IRASConnection getRASConnectionServerFile(
								String           i_sServerKind,
		                        CultureInfo      i_locale,
		                        ISecuritySession i_secSession,
		                        IDictionary      i_configuration,
		                        String           i_sFileName)
		{
			if (TRACER.IsInfoEnabled())
			{
				TRACER.Info("Received call to getRASConnectionServerFile()");
				TRACER.Info("Server-side file name is '"
					+  (i_sFileName == null ? "" : i_sFileName) + "'");
			}

			DocumentId docId         = new DocumentId("1", i_sFileName);
			
			IRASConnection cache_connection  = getRASConnection(i_sServerKind, i_locale, i_secSession, docId
		                                                       , null, null,  i_configuration);
			
			return cache_connection;

		}
		
		
		//
		// data file on the client machine
		//
		public IRASConnection getRASConnectionClientFile(String           i_sServerKind,
		                                                 CultureInfo      i_locale,
		                                                 ISecuritySession i_secSession,
		                                                 String           i_sClientFileName,
		                                                 Stream           i_documentStream)
		{
			if (TRACER.IsInfoEnabled())
			{
				TRACER.Info("Received call to getRASConnectionClientFile()");
				TRACER.Info("Client-side file name is '"
					+  (i_sClientFileName == null ? "" : i_sClientFileName) + "'");
			}

			//
			// Set up IDictionary configuration object to simplify method calls
			//
			IDictionary cache_config = new Hashtable();
			
			DocumentId docId = new DocumentId("2", i_sClientFileName);
			
			// The client-file methods are the only entry points that pass a document stream on to
			// the connection.
			IRASConnection cache_connection = getRASConnection(i_sServerKind, i_locale, i_secSession, docId
		                                                       , i_documentStream, null,  cache_config);
			
			return cache_connection;
		}

		//
		// data file on the client machine
		//
		public IRASConnection getRASConnectionClientFile(String           i_sServerKind,
		                                                 CultureInfo      i_locale,
		                                                 ISecuritySession i_secSession,
		                                                 IDictionary      i_configuration,
		                                                 String           i_sClientFileName,
		                                                 Stream           i_documentStream)
		{
			if (TRACER.IsInfoEnabled())
			{
				TRACER.Info("Received call to getRASConnectionClientFile()");
				TRACER.Info("Client-side file name is '"
					+  (i_sClientFileName == null ? "" : i_sClientFileName) + "'");
			}

			DocumentId docId = new DocumentId("2", i_sClientFileName);
			
			IRASConnection cache_connection = getRASConnection(i_sServerKind, i_locale, i_secSession, docId
		                                                       , i_documentStream, null,  i_configuration);
			
			return cache_connection;
		}
		
		//
		// new document
		//
		public IRASConnection getRASConnectionNewDocument(String           i_sServerKind,
		                                                  CultureInfo      i_locale,
		                                                  ISecuritySession i_secSession)
		{
			if (TRACER.IsInfoEnabled())
			{
				TRACER.Info("Received call to getRASConnectionNewDocument()");
			}

			//
			// Set up IDictionary configuration object to simplify method calls
			//
			IDictionary cache_config = new Hashtable();
			
			// A new document has no identifier, so an empty string goes with kind code "5".
			DocumentId docId = new DocumentId("5", "");
			
			IRASConnection cache_connection = getRASConnection(i_sServerKind, i_locale, i_secSession, docId
		                                                       , null, null,  cache_config);
			
			return cache_connection;
		}

		//
		// new document
		//
		public IRASConnection getRASConnectionNewDocument(String           i_sServerKind,
		                                                  CultureInfo      i_locale,
		                                                  ISecuritySession i_secSession,
		                                                  IDictionary      i_configuration)
		{
			if (TRACER.IsInfoEnabled())
			{
				TRACER.Info("Received call to getRASConnectionNewDocument()");
			}

			DocumentId docId = new DocumentId("5", "");
			
			IRASConnection cache_connection = getRASConnection(i_sServerKind, i_locale, i_secSession, docId
		                                                       , null, null,  i_configuration);
			
			return cache_connection;
		}

		//
		// Serialize
		//
		public String serializeRASConnection(IRASConnection i_rasConn)
		{
			if (TRACER.IsInfoEnabled())
			{
				TRACER.Info("Received call to serializeRASConnection()");
			}

			// Rejects null first so that the type check below reports only non-null objects of
			// another class.
			if (null == i_rasConn)
			{
				TRACER.Error("i_rasConn is null");
				throw new ArgumentException("i_rasConn is null");
			}

			// Only the concrete RASConnection exposes the GetConnection, server kind and init
			// service that are written out, so other IRASConnection implementations are refused
			// with ArgumentException.
			if (!(i_rasConn is RASConnection))
			{
				TRACER.Error("i_rasConn is not a RASConnection instance");
				throw new ArgumentException("i_rasConn is not a RASConnection instance");
			}

			RASConnection rasConn = (RASConnection) i_rasConn;

			// A new serializer is made for each call, so no state is shared between
			// serializations.
			IServerSerializer serializer = m_serializationFactory.createSerializer();
			serializer.ObjectName = RASCONN_CLASS_ID;

			// The document stream is not written; deserializeRASConnection must be given it again
			// by its caller.
			serializer.setObject(RASCONN_GET_CONNECTION, rasConn.getGetConnection());
			serializer.setString(RASCONN_SERVER_KIND,  rasConn.getServerKind());
			serializer.setObject(RASCONN_INIT_SERVICE, rasConn.getInitService());

			String asRASConn = serializer.SerializedString;
			return asRASConn;
		}

		//
		// Deserialize
		//
		public IRASConnection deserializeRASConnection(CultureInfo i_locale,
		                                               String      i_sRASConn,
		                                               Stream      i_documentStream)
		{
			if (TRACER.IsInfoEnabled())
			{
				TRACER.Info("Received call to deserializeRASConnection()");
			}

			IServerDeserializer deserializer = m_serializationFactory.createDeserializer();
			// The locale is used both to parse the string and to read each value below.
			deserializer.initFromSerializedString(i_sRASConn, i_locale);

			// Refuses any string whose object name is not "RC", throwing SerializationException
			// with root cause RASLIB5008 and logging the name actually found.
			if (!deserializer.ObjectName.Equals(RASCONN_CLASS_ID))
			{
				String message =  "Wrong class ID: " + deserializer.ObjectName;
				TRACER.Error(message);
				throw new SerializationException (0, RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_URL_INVL_ARG,
						  i_locale, deserializer.ObjectName),
						  RootCauseIdentifiers.RASLIB5008, message);
			}

			// New GetConnection and RASConnection.getEmptyInitService() objects are passed in as
			// the target or default for each object read.
			GetConnection getConnection  = (GetConnection)        deserializer.getObject(RASCONN_GET_CONNECTION,
			                                                                             new GetConnection(),
			                                                                             i_locale);
			String        strServerKind  =                         deserializer.getString(RASCONN_SERVER_KIND,  i_locale);
			IRASConnectionInitService initService =
			                                        (IRASConnectionInitService)
			              deserializer.getObject(RASCONN_INIT_SERVICE,
			                                     RASConnection.getEmptyInitService(),
			                                     i_locale);

			// The stored server kind goes straight to the constructor without the prefix mapping
			// that getRASConnection applies, and the caller's stream replaces the one that was
			// never serialized.
			IRASConnection rasConn =
				new RASConnection(strServerKind, getConnection,
						          i_documentStream, initService,
		                          m_serializationFactory,  // IServerSerializerFactory
		                          m_serializationFactory); // IServerDeserializerFactory

			return rasConn;
		}

		#endregion



		#region Private member functions
		private IRASConnection getRASConnection(String           i_sServerKind,
		                                        CultureInfo      i_locale,
		                                        ISecuritySession i_secSession,
		                                        DocumentId       i_documentId,
		                                        Stream           i_documentStream,
		                                        IRASConnectionInitService i_initService,
		                                        IDictionary      i_configuration)
		{
			// Every entry point passes null for i_initService, so connections built here start
			// without an init service; only deserialized ones carry one.
			GetConnection getConnection = new GetConnection(i_locale, i_secSession, i_documentId, i_configuration);

			//
			// Figure out server kind
			//
			String sServerKind;
			int    nIndex, nEndPrefix;

			// Only the first occurrence of the prefix is cut out. For example,
			// "CrystalEnterprise.Report" gives nIndex 0 and nEndPrefix 18, leaving "Report". A
			// null server kind throws here before any mapping.
			nIndex = i_sServerKind.IndexOf(CRYSTAL_ENTERPRISE_PREFIX);
			nEndPrefix = nIndex + CRYSTAL_ENTERPRISE_PREFIX.Length;
			
			// With no prefix, nEndPrefix is unused and the server kind is kept whole.
			if (-1 == nIndex)
			{
				// not a Crystal Enterprise server kind
				sServerKind = i_sServerKind;
			}
			else
			{
				sServerKind = i_sServerKind.Substring(0, nIndex)
					        + i_sServerKind.Substring(nEndPrefix);
			}

			String cache_entry_path;
			
			// The comparison is ordinal and case-sensitive. "Report" maps to "cacheserver", and
			// any other kind, such as "Foo", becomes "dpscacheFoo".
			if (!sServerKind.Equals("Report"))
			{
				cache_entry_path = "dpscache" + sServerKind;
			}
			else
			{
				cache_entry_path = "cacheserver";
			}

			if (TRACER.IsInfoEnabled())
			{
				TRACER.Info("Full server kind is " + cache_entry_path);
			}

			//
			// Create RAS connection
			//                          Server kind      GetConnection   Init-service
			//
			IRASConnection rasConn =
				new RASConnection( cache_entry_path, getConnection,
						          i_documentStream, i_initService,
		                          m_serializationFactory,  // IServerSerializerFactory
		                          m_serializationFactory); // IServerDeserializerFactory

			// The mapped cache entry path, not the caller's server kind, becomes the connection's
			// server kind.
			return rasConn;
		}
		#endregion


		#region Private member variables
		//
		// The RAS connection serializer/deserializer
		//
		private RASConnectionServerSerializationFactory m_serializationFactory =
		                              new RASConnectionServerSerializationFactory();
		#endregion

		#region Instance methods
		//
		// RAS connection serialization factory for server-side.
		//
		private class RASConnectionServerSerializationFactory : IServerDeserializerFactory,
		                                                        IServerSerializerFactory
		{
			//
			// Return a IServerDeserializer
			//
			public virtual IServerDeserializer createDeserializer()
			{
				// The factory passes itself to each deserializer it creates.
				return new WireObServerDeserializer(this);
			}

			//
			// Return a IServerSerializer
			//
			public virtual IServerSerializer createSerializer()
			{
				// The factory passes itself to each serializer it creates.
				return new WireObServerSerializer(this);
			}

		} // End of private RASConnectionServerSerializationFactory
		#endregion

		/// <summary>
		/// Public and empty; the field initializer gives each instance, including the one
		/// getFactory keeps, its own serialization factory.
		/// </summary>
		public RASConnectionFactory()
		{
		}

	}
}
