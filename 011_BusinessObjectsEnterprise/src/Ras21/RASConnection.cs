/*
 * Opens and drives a blocking CORBA document connection to a report application server and turns
 * its replies into results or exceptions. init builds a ServerSpec, which a repository query may
 * narrow for SI_ID or SI_CUID documents. It then obtains a managed repository service and a
 * managed connection service whose helper asks the repository for a BlockingDocumentConnection,
 * sending the serialized GetConnection and the document bytes. processRequest serializes a
 * request, posts it, deserializes the Result, fills the caller's FullResult and maps error codes
 * to exceptions; after a save-as it frees the connection and runs init again for the new document.
 * A process-wide counter guarded by s_mutex keeps every init's service name distinct.
 * RASConnectionInitService lets the CORBA object behind one connection be handed, or serialized as
 * an IOR, to another connection as its first service.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using BusinessObjects.Foundation.Logging;
using BusinessObjects.Enterprise.OcaFramework;
using BusinessObjects.Enterprise.OcaFramework.Oca;
using BusinessObjects.Enterprise.OcaFramework.Oca.OCAras21;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Infostore.Internal;
using BusinessObjects.Enterprise.Security.Internal;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Exception;
using BusinessObjects.Enterprise.Ras21.Serialization;
using BusinessObjects.Enterprise.Ras21.Messages;

using Messages = BusinessObjects.Enterprise.Ras21.Messages;

using CORBA = BusinessObjects.ThirdParty.OMG.CORBA;

namespace BusinessObjects.Enterprise.Ras21
{
	//-----------------------------------------------------------------
	/// <summary>
	/// This class implements the IRASConnection interface. It uses CORBA to
	/// communicate with the RAS object on server side.
	/// </summary>
	public class RASConnection : IRASConnection
	{
		// Name of the RepositoryService we're getting services from
		private const string DOC_REPOSITORY_SERVICE = "BlockingDocumentConnectionRepository";

		// Name of the DocCnxService service we're getting
		private const string DOC_CONNECTION_SERVICE = "BlockingDocumentConnectionRepository";

		//*****  Member Functions  *****

		// Helper classes

		private class RepositoryHelperFactory : IHelperFactory
		{
			/// <summary>
			/// Each call returns a new helper; the helper keeps no instance state, so every
			/// instance behaves the same.
			/// </summary>
			public IStubHelper makeHelper()
			{
				return (IStubHelper) new RepositoryServiceHelper();
			}
		}

		/// <summary>
		/// Stub helper for the document connection repository service: narrows raw CORBA
		/// references, frees them, and classifies failures as recoverable or not.
		/// </summary>
		private class RepositoryServiceHelper : AbstractStubHelper, IStubHelper
		{
			private static readonly ILogger TRACER = LoggerManager.GetLogger(typeof(RepositoryServiceHelper));

			public override object
			narrow( CORBA.Object obj )
			{
				// Converts the generic CORBA reference into the repository interface so proxies
				// can call its operations.
				return (object) BlockingDocumentConnectionRepositoryHelper.narrow( obj );
			}

			public override void
			release( object obj )
			{
				// The cast throws InvalidCastException if the object is not repository operations,
				// so only objects produced by narrow above belong here.
				BlockingDocumentConnectionRepositoryOperations docConnRepos
													= (BlockingDocumentConnectionRepositoryOperations) obj;

				docConnRepos.free();
			}

			/// <summary>
			/// Declared with new, so it hides the base method instead of overriding it; which
			/// version runs depends on the static type of the reference used, and this one only
			/// forwards to the base.
			/// </summary>
			public new CORBA.Object
			getService( string svc, ServerSpec spec, string uri, string token )
			{
				return base.getService( svc, spec, uri, token );
			}

			public override bool
			isRecoverable( System.Exception t )
			{
				// The base rules are checked first; on top of them, an oca_abuse whose errCode is
				// 2 also counts as recoverable, and every other exception does not.
				if ( base.isRecoverable( t ) )
					return true;

				if ( t is oca_abuse )
				{
					oca_abuse abuse = (oca_abuse) t;

					if ( 2 == abuse.errCode )
						return true;
				}

				return false;
			}

			public override bool
			isStateful()
			{
				// Reports the repository service as stateless.
				return false;
			}
		}


		// Factory to make ConnectionServiceHelper
		private class ConnectionHelperFactory : IHelperFactory
		{
			/// <summary>
			/// Captured once at construction so every helper this factory makes gets the same
			/// repository proxy, connection parameters, document stream, initial service and
			/// serializer factory.
			/// </summary>
			private readonly BlockingDocumentConnectionRepositoryOperations m_docConnRepos;
			private readonly GetConnection m_getConnection;
			private readonly Stream m_documentStream;
			private readonly BlockingDocumentConnection m_initService;
			private readonly IServerSerializerFactory m_serializerFactory;

			public ConnectionHelperFactory( BlockingDocumentConnectionRepositoryOperations i_docConnRepos,
											GetConnection				i_getConnection,
											Stream						i_documentStream,
											BlockingDocumentConnection	i_initService,
											IServerSerializerFactory    i_serializerFactory )
			{
				m_docConnRepos = i_docConnRepos;
				m_getConnection = i_getConnection;
				m_documentStream = i_documentStream;
				m_initService = i_initService;
				m_serializerFactory = i_serializerFactory;
			}

			/// <summary>
			/// Every helper made here receives the same initial service, so each new helper starts
			/// with its one-shot reuse flag set whenever that service is non-null.
			/// </summary>
			public IStubHelper makeHelper()
			{
				return new ConnectionServiceHelper( m_docConnRepos,
											        m_getConnection,
											        m_documentStream,
											        m_initService,
											        m_serializerFactory );
			}
		}

		/// <summary>
		/// Stub helper that produces the BlockingDocumentConnection: the first getService may hand
		/// back a service supplied from outside, and any other call asks the repository for a fresh
		/// connection built from the GetConnection and the document bytes.
		/// </summary>
		private class ConnectionServiceHelper : AbstractStubHelper, IStubHelper
		{
			private readonly BlockingDocumentConnectionRepositoryOperations m_docConnRepos;
			private readonly GetConnection m_getConnection;
			private readonly Stream m_documentStream;
			private readonly IServerSerializerFactory m_serializerFactory;
			/// <summary>
			/// Latest connection obtained or supplied; getCORBAService exposes it so the owning
			/// RASConnection can build an init service from it.
			/// </summary>
			private BlockingDocumentConnection m_service = null;
			/// <summary>
			/// One-shot flag: true only until the supplied initial service has been returned once.
			/// </summary>
			private bool m_bUseExistingService = false;

			private static readonly ILogger TRACER = LoggerManager.GetLogger(typeof(ConnectionServiceHelper));


			public ConnectionServiceHelper( BlockingDocumentConnectionRepositoryOperations i_docConnRepos,
											GetConnection				i_getConnection,
											Stream						i_documentStream,
											BlockingDocumentConnection	i_initService,
											IServerSerializerFactory    i_serializerFactory )
			{
				m_docConnRepos = i_docConnRepos;
				m_getConnection = i_getConnection;
				m_documentStream = i_documentStream;
				m_serializerFactory = i_serializerFactory;
				m_service = i_initService;
				// Reuse is enabled only when an initial service was actually supplied; with null
				// the first call already goes to the repository.
				m_bUseExistingService = ( null != m_service );
			}

			public BlockingDocumentConnection
			getCORBAService()
			{
				// Returns the initial service, or null if none was supplied and getService has not
				// succeeded yet.
				return m_service;
			}

			public override object
			narrow( CORBA.Object obj )
			{
				// Narrows a raw reference to the document connection interface used by the
				// blocking proxy.
				return BlockingDocumentConnectionHelper.narrow( obj );
			}

			public override void
			release( object obj )
			{
				BlockingDocumentConnectionOperations service
									 = (BlockingDocumentConnectionOperations) obj;

				// Frees the remote connection object; the cast requires an object produced by
				// narrow above.
				service.free();
			}

			/// <summary>
			/// Builds the connection from the state captured at construction rather than from the
			/// service name, spec, uri and token it receives.
			/// </summary>
			public new CORBA.Object
			getService( string svc, ServerSpec spec, string uri, string token )
			{
				// The supplied service is returned exactly once; clearing the flag makes any later
				// call request a new connection from the repository.
				if ( m_bUseExistingService && ( null != m_service ) )
				{
					m_bUseExistingService = false;
					return m_service;
				}

				// GetConnection is serialized again on each call, so the string sent matches the
				// GetConnection object held at that moment.
				IServerSerializer serializer = m_serializerFactory.createSerializer();
				m_getConnection.serializeForServer( serializer );
				String serConn = serializer.SerializedString;

				// Without a repository proxy no connection can be requested, so this fails with an
				// internal-error RASConnectionException (code 3, RASLIB5033).
				if ( null == m_docConnRepos )
				{
					TRACER.AssertTrue( false, "m_docConnRepos is null" );
					throw new RASConnectionException( 3,
													  RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_INTERNAL,
																					 m_getConnection.getLocale() ),
													  "RASLIB5033",
													  "m_docConnRepos is null" );
				}

				try
				{
    				BlockingDocumentConnectionHolder connectionHolder
						= new BlockingDocumentConnectionHolder();

                    // The document is optional: with no stream, or a null read result, an empty
                    // array is sent, so the remote call always receives a non-null byte sequence.
                    byte[] abDocumentBuffer = null;
				    if ( null != m_documentStream )
				    {
				        abDocumentBuffer = getBytesFromStream( m_getConnection.getLocale(), m_documentStream );
				    }

				    if ( null == abDocumentBuffer )
				    {
				        abDocumentBuffer = new byte[0];
				    }

				    // The connection comes back through the holder's value field and replaces
				    // m_service, which getCORBAService then returns.
				    m_docConnRepos.getBlockingDocumentConnection( serConn, abDocumentBuffer, connectionHolder );
					m_service = connectionHolder.value;
				}
				catch ( RASConnectionException rce )
				{
					// A RASConnectionException, such as one from getBytesFromStream, passes
					// through unchanged instead of being wrapped again.
					throw rce;
				}
				catch ( oca_abuse abuse )
				{
					if ( TRACER.IsWarnEnabled() )
						TRACER.Warn( "ConnectionServiceHelper.getService(): ", abuse );

					// SDKException.map supplies the user-facing message; the raw oca_abuse message
					// is kept as the debug string with code RASLIB5002.
					SDKException sdk = SDKException.map( abuse );
					throw new RASConnectionException( 3,
													  sdk.getMessage(),
													  "RASLIB5002",
													  abuse.Message );
				}

				return m_service;
			}

			public override bool
			isRecoverable( System.Exception t )
			{
				// Same recoverability rules as the repository helper: base rules first, then
				// oca_abuse with errCode 2.
				if ( base.isRecoverable( t ) )
					return true;

				if ( t is oca_abuse )
				{
					oca_abuse abuse = (oca_abuse) t;

					if ( 2 == abuse.errCode )
						return true;
				}

				return false;
			}

			public override bool
			isStateful()
			{
				// Reports the connection service as stateless.
				return false;
			}


			/// <summary>
			/// Reads the stream from its current position into one array sized from its Length. The
			/// loop handles short reads: for Length 10000 and reads of 4096, 4096 and 1808, offset
			/// goes 4096, 8192, 10000 and the remaining count reaches 0. If the stream ends early,
			/// Read returns 0, the loop stops and the unfilled tail stays zero. A stream that
			/// cannot report Length raises NotSupportedException, which this catch does not handle.
			/// </summary>
			private byte[]
			getBytesFromStream( CultureInfo i_locale, Stream i_documentStream )
			{
				byte[] rptBuffer;
				try
				{
					BufferedStream docStream = new BufferedStream( i_documentStream );
					rptBuffer = new byte[docStream.Length];

					int totalCount = (int) docStream.Length;
					int offset = 0;
					int count;
					while ( ( totalCount > 0 ) &&
							( 0 != ( count = docStream.Read( rptBuffer, offset, totalCount ) ) ) )
					{
						offset += count;
						totalCount -= count;
					}
				}
				catch ( IOException ioe )
				{
					// Only IOException is translated, into a localized read-failure
					// RASConnectionException (RASLIB5003) that keeps the original as inner
					// exception.
					if ( TRACER.IsWarnEnabled() )
						TRACER.Warn( "ConnectionServiceHelper.getBytesFromStream(): ", ioe );

					throw new RASConnectionException( 3,
													  RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_READ_DOCUMENT_FAILURE, i_locale ),
													  "RASLIB5003",
													  "Could not read document file: " + ioe.Message,
													  ioe );
				}

				return rptBuffer;
			}
		}


		/// <summary>
		/// Carries the CORBA connection object of one RASConnection so another can start on it; it
		/// serializes to a stringified object reference and can be rebuilt from one.
		/// </summary>
		private class RASConnectionInitService : IRASConnectionInitService, IServerSerializable
		{
			/// <summary>
			/// Object name written by serialize and required by deserialize.
			/// </summary>
			private const String CLASS_ID  = "IS";
			/// <summary>
			/// Key under which the stringified object reference is stored.
			/// </summary>
			private const String SERVICE_IOR = "I";

			/// <summary>
			/// Null after the parameterless constructor until deserialize succeeds.
			/// </summary>
			private BlockingDocumentConnection m_service;

			public RASConnectionInitService( BlockingDocumentConnection i_service )
			{
				m_service = i_service;
			}

			/// <summary>
			/// Shares the same remote reference as the source; no new CORBA object is created.
			/// </summary>
			public RASConnectionInitService( RASConnectionInitService i_initService )
			{
				m_service = i_initService.m_service;
			}

			/// <summary>
			/// Used by getEmptyInitService so a caller can fill the object through deserialize.
			/// </summary>
			public RASConnectionInitService()
			{ }

			//-------------------------------------------------------------
			/// <summary>
			/// This method returns actual CORBA object on server side
			/// representing current RASConnectionInitService.
			/// 
			/// <returns>Actual CORBA object of the service</returns>
			/// </summary>
			public BlockingDocumentConnection
			getService()
			{
				return m_service;
			}

			public void
			serialize( IServerSerializer i_serializer )
			{
				// The object name is written first so deserialize can check it before reading any
				// field.
				i_serializer.ObjectName = CLASS_ID;

				CORBA.ORB orb = ServiceMgrFactory.ServiceMgr.ORB;
				// The ORB turns the object reference into a string that any client using the same
				// ORB can turn back into a reference.
				String strIor = orb.object_to_string( (CORBA.Object) m_service );
				i_serializer.setString( SERVICE_IOR, strIor );
			}

			public void
			deserialize( IServerDeserializer i_deserializer, CultureInfo i_locale )
			{
				// A different object name means the data belongs to another type, so it is
				// rejected with code RASLIB5010 before any field is read; TRACER here is the outer
				// class's static logger.
				if ( !i_deserializer.ObjectName.Equals( CLASS_ID ) )
				{
					if ( TRACER.IsWarnEnabled() )
						TRACER.Warn( "RASConnectionInitService.deserialize(): wrong class ID" );

					throw new SerializationException( 0,
										              RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_URL_INVL_ARG,
															  i_locale,
															  i_deserializer.ObjectName ),
												      "RASLIB5010",
												      "Wrong class ID" );
				}

				String strIor = i_deserializer.getString( SERVICE_IOR, i_locale );

				CORBA.ORB orb = ServiceMgrFactory.ServiceMgr.ORB;
				// The string goes back through the ORB and is narrowed to the connection
				// interface; a null result means the string did not yield a usable connection.
				m_service = BlockingDocumentConnectionHelper.narrow( orb.string_to_object( strIor ) );

				if ( null == m_service )
				{
					if ( TRACER.IsWarnEnabled() )
						TRACER.Warn( "RASConnectionInitService.deserialize(): m_service is null" );

					throw new SerializationException( 0,
										              RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_URL_INVL_ARG,
															  i_locale,
															  SERVICE_IOR ),
												      "RASLIB5011",
												      "Could not get service from IOR" );
				}
			}
		}

		/// <summary>
		/// Shared logger of RASConnection, also used by the nested RASConnectionInitService, which
		/// declares none of its own.
		/// </summary>
		private static readonly ILogger TRACER = LoggerManager.GetLogger(typeof(RASConnection));

		//*****  Member Variables  *****

		// Server name or symbolic server group
		private readonly String m_sServerKind;

		// to hold persistent GetConnection object
		private GetConnection m_getConnection;

		// document stream to send portions of the document to the rassvr
		private readonly Stream m_documentStream;

		// Deserializer 	to get the messages
		private readonly IServerDeserializerFactory m_deserializerFactory;

		// serializer 		to set the messages
		private readonly IServerSerializerFactory m_serializerFactory;

		// CORBA connection running in blocking mode
		private BlockingDocumentConnectionOperations m_docConnection;

		// used for getting the service
		private ConnectionServiceHelper m_connServiceHelper;

		// for controlling multithreaded access to singletons, etc.
		private readonly static Object s_mutex = new Object();

		// monotonically increasing value to differentiate service names
		// static Variable protected by s_mutex
		private static long s_nextKey = (long) 0;

		/// <summary>
		/// Returns an init service with no CORBA object, for callers to deserialize into; if passed
		/// to the constructor unfilled, init sees a null service and the first connection comes
		/// from the repository.
		/// </summary>
		public static IRASConnectionInitService
		getEmptyInitService()
		{
			return new RASConnectionInitService();
		}

		//--------------------------------------------------------------
		/// <summary>
		/// Protected constructor.
		/// 
		/// <param name="i_sServerKind">Server name or symbolic server group.</param>
		/// <param name="i_getConnection">Parameters need by the server to create an
		/// application connection.</param>
		/// <param name="i_documentStream">Report stream to transmit.</param>
		/// <param name="i_initService">Initial connection service.</param>
		/// <param name="i_deserializerFactory">Deserializer factory.</param>
		/// <param name="i_serializerFactory">Serializer factory.</param>
		/// </summary>
		internal
		RASConnection( String i_sServerKind,
					   GetConnection i_getConnection,
					   Stream i_documentStream,
					   IRASConnectionInitService i_initService,
					   IServerDeserializerFactory i_deserializerFactory,
					   IServerSerializerFactory i_serializerFactory )
		{
			// The server kind, GetConnection and both factories are required; the document stream
			// and the init service may be null.
			if ( null == i_sServerKind )
			{
				TRACER.Error( "i_sServerKind is null" );
				throw new ArgumentException( "i_sServerKind is null" );
			}
			if ( null == i_getConnection )
			{
				TRACER.Error( "i_getConnection is null" );
				throw new ArgumentException( "i_getConnection is null" );
			}
			if ( null == i_deserializerFactory )
			{
				TRACER.Error( "i_deserializerFactory is null" );
				throw new ArgumentException( "i_deserializerFactory is null" );
			}
			if ( null == i_serializerFactory )
			{
				TRACER.Error( "i_serializerFactory is null" );
				throw new ArgumentException( "i_serializerFactory is null" );
			}

			// Keeps a new GetConnection built from the argument instead of the caller's instance;
			// save-as later replaces this field.
			m_getConnection = new GetConnection( i_getConnection );
			m_sServerKind = i_sServerKind;
			m_documentStream = i_documentStream;
			m_deserializerFactory = i_deserializerFactory;
			m_serializerFactory = i_serializerFactory;

			// The connection is set up during construction, so setup failures reach the caller as
			// exceptions from the constructor.
			init( i_initService, m_getConnection.getConfiguration() );
		}

		//--------------------------------------------------------------
		/// <summary>
		/// Treats all strings in Request as serialized data.
		/// Copies all strings in Result from serialized data.
		/// 
		/// <param name="i_fullRequest">
		/// <para>All the parameters of the request except for the report</para>
		/// </param>
		/// <param name="io_fullResult">
		/// <para>The full result to processing (including the report)</para>
		/// </param>
		/// </summary>
		public virtual void
		processRequest( FullRequest i_fullRequest, FullResult io_fullResult )
		{
			// Flow: validate, serialize, post over CORBA, deserialize, store results in
			// io_fullResult, map error codes to exceptions, then re-initialize after save-as.
			if ( TRACER.IsDebugEnabled() )
			    TRACER.Debug( "ENTER: processRequest()" );

			// validate arguments
			String msg;
			// Both objects, the RAS request and the processing request string must be present; the
			// request data may be null.
			if ( null == i_fullRequest )
			{
				msg = "i_fullRequest is null";
				TRACER.Error( msg );
				throw new ArgumentException( msg );
			}
			if ( null == io_fullResult )
			{
				msg = "io_fullResult is null";
				TRACER.Error( msg );
				throw new ArgumentException( msg );
			}
			if ( null == i_fullRequest.getRASRequest() )
			{
				msg = "i_fullRequest.getRASRequest() is null";
				TRACER.Error( msg );
				throw new ArgumentException( msg );
			}
			if ( null == i_fullRequest.getProcessingRequest() )
			{
				msg = "i_fullRequest.getProcessingRequest() is null";
				TRACER.Error( msg );
				throw new ArgumentException( msg );
			}

			try
			{
				// Create an instance of the serializer and serialize data into it
				IServerSerializer serializer = m_serializerFactory.createSerializer();
				// Only the RAS request is serialized; the processing request is passed on as an
				// opaque string.
				i_fullRequest.getRASRequest().serialize( serializer );
				String serRASRequest = serializer.SerializedString;

				String procReq = i_fullRequest.getProcessingRequest();

				// A null data payload becomes an empty array so the CORBA call always gets a
				// non-null byte sequence.
				byte[] procReqData
					= ( null == i_fullRequest.getData() ) ? new byte[0]
														  : i_fullRequest.getData();

				// Declare variables to hold response
				CORBA.StringHolder  serRASResult     = new CORBA.StringHolder();
				// Holders receive the out parameters of post: the serialized result, the
				// processing result and its bytes.
				CORBA.StringHolder  procResult       = new CORBA.StringHolder();
				SeqOctetHolder      procResultData   = new SeqOctetHolder();

				if ( TRACER.IsInfoEnabled() )
				{
					TRACER.Info( "RAS Server Request is " + serRASRequest );
					TRACER.Info( "Processing Request is " + procReq );
				}

				// Call post() to accomplish the request
				m_docConnection.post( serRASRequest,
									  procReq,
									  procReqData,
									  serRASResult,
									  procResult,
									  procResultData );

				// Create an instance of the deserializer,
				// and deserialize RASResult data into it
				IServerDeserializer deserializer = m_deserializerFactory.createDeserializer();

				// The connection's locale is used both to parse the result and to localize every
				// error message below.
				CultureInfo locale = m_getConnection.getLocale();

				deserializer.initFromSerializedString( serRASResult.value, locale );
				Messages.Result ras21Result = new Messages.Result();
				ras21Result.deserialize( deserializer, locale );
				// The result, processing result and data are stored on io_fullResult before any
				// error check, so the caller's object holds the server reply even when an
				// exception follows.
				io_fullResult.setRASResult( ras21Result );

				// no need to de-serialize processing result as
				// it is treated as a opaque string.
				io_fullResult.setProcessingResult( procResult.value );

				io_fullResult.setData( procResultData.value );

                // If the error code has been set to a server or communication error,
                // a RASConnectionException is created and thrown here.

                int nErrorCode = ras21Result.getErrorCode();
                // Server and communication failures become RASConnectionException; every other
                // non-zero code is handled by the switch below as RASException.
                if (  ( nErrorCode == Messages.Result.ERROR_CODE_SERVER_ERROR ) ||
                      ( nErrorCode == Messages.Result.ERROR_CODE_COMMUNICATION_ERROR ) )
                {

                    // Reads the input name of the first document descriptor; when that name is
                    // null the trace says "not available".
                    String docNameForTrace = ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName();
                    String msgForTrace = " Document name: " + ( ( docNameForTrace != null ) ? docNameForTrace : "not available" );

                    if ( nErrorCode == Messages.Result.ERROR_CODE_SERVER_ERROR )
                    {
                        if ( TRACER.IsErrorEnabled() )
                        {
                            TRACER.Error( "Received RASConnectionException due to server error." + msgForTrace );
                        }

                        msg = RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_EXT_PROC_FAILURE, locale);
	                    // Server errors use the external-processing-failure message and keep the
	                    // server's own text in the debug string.
	                    throw new RASConnectionException( Clientrasconnectionexception.CN_SERVER_ERROR,
										              msg,
										              Clientrasconnectionexception.SERVER_FAILURE,
										              "RAS Error Message: " + ras21Result.getErrorMessage() );
                    }
                    else
                    {
                        if ( TRACER.IsErrorEnabled() )
                        {
                            TRACER.Error( "Received ClientRASConnection Exception due to communication error." + msgForTrace );
                        }

                        msg = RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_INTERNAL, locale);
	                    // Communication errors use the internal-error message with the same
	                    // SERVER_FAILURE root cause.
	                    throw new RASConnectionException( Clientrasconnectionexception.CN_COMMUNICATION_ERROR,
										              msg,
										              Clientrasconnectionexception.SERVER_FAILURE,
										              "RAS Error Message: " + ras21Result.getErrorMessage() );
                    }
                }

                // Now capture user exceptions
				switch ( ras21Result.getErrorCode() )
				{
					case Messages.Result.ERROR_CODE_NO_ERROR:
						break;

                    case Messages.Result.ERROR_CODE_FOMAT_ERROR:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName() );
						// The format and file open/create messages include the first document's
						// input name; the other cases use fixed messages.
						msg = RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_INVALID_FORMAT, locale,
                                                            ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						throw new RASException(RASException.COM_FORMAPP_ERROR,msg,
										       CommonMessages.RASLIB100, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_FILEOPEN_ERROR:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_FILEOPEN, locale,
                                                            ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						throw new RASException(RASException.COM_FILEOPEN_ERROR,msg,
										       CommonMessages.RASLIB101, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_FILECREATE_ERROR:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_FILECREATE, locale,
                                                            ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						throw new RASException(RASException.COM_FILECREATE_ERROR,msg,
										       CommonMessages.RASLIB102, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_VERIFYPWD_FAILED:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_VERIFY_PWD_FAILED, locale );
						throw new RASException(RASException.COM_VERIFYPWD_FAILED,msg,
										       CommonMessages.RASLIB105, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_DBVERIFY_FAILED:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_DB_VERIFY_FAILED, locale );
						throw new RASException(RASException.COM_DBVERIFY_FAILED,msg,
										       CommonMessages.RASLIB106, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_DBLOGON_FAILED:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_DB_LOGON_FAILED, locale );
						throw new RASException(RASException.COM_DBLOGON_FAILED,msg,
										       CommonMessages.RASLIB107, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_WAREHOUSE_USER_ACCESS_ERROR:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_WAREHOUSE_USER_ACCESS_ERROR, locale );
						throw new RASException(RASException.COM_WAREHOUSEUSERACCESS_ERROR,msg,
										       CommonMessages.RASLIB109, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_PROCESSING_FAILED:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_PROCESS_FAILED, locale );
						throw new RASException(RASException.COM_PROCESS_FAILED,msg,
										       CommonMessages.RASLIB121, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_BUSINESSVIEW_COMMAND_BUILD_ERROR:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_BC_BUILD_ERROR, locale );
						throw new RASException(RASException.COM_BUSVIEW_CMD_BUILD_ERROR,msg,
										       CommonMessages.RASLIB125, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_BUSINESSVIEW_ROW_GET_ERROR:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_BC_ROW_GET_ERROR, locale );
						throw new RASException(RASException.COM_BUSVIEW_ROW_GET_ERROR,msg,
										       CommonMessages.RASLIB126, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_BUSINESSVIEW_FILE_OPEN_ERROR:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_BC_FILE_OPEN_ERROR, locale );
						throw new RASException(RASException.COM_BUSVIEW_FILE_OPEN_ERROR,msg,
										       CommonMessages.RASLIB128, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_BUSINESSVIEW_FILE_CREATE_ERROR:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_BC_FILE_CREATE_ERROR, locale );
						throw new RASException(RASException.COM_BUSVIEW_FILE_CREATE_ERROR,msg,
										       CommonMessages.RASLIB175, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_OBJECTMODEL_ROW_FETCH_ERROR:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_OM_ROW_FETCH_ERROR, locale );
						throw new RASException(RASException.COM_OBJMODEL_ROW_FETCH_ERROR,msg,
										       CommonMessages.RASLIB141, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_OBJECTMODEL_FIELD_FETCH_ERROR:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_OM_FIELD_FETCH_ERROR, locale );
						throw new RASException(RASException.COM_OBJMODEL_FIELD_FETCH_ERROR,msg,
										       CommonMessages.RASLIB142, ras21Result.getErrorMessage());

                    case Messages.Result.ERROR_CODE_OBJECTMODEL_FILTER_SET_ERROR:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						msg = RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_OM_FILTER_SET_ERROR, locale );
						throw new RASException(RASException.COM_OBJMODEL_FILTER_SET_ERROR,msg,
										       CommonMessages.RASLIB147, ras21Result.getErrorMessage());

                    // Codes without a case are rethrown with the server's own code and message,
                    // unlocalized.
                    default:
						if ( TRACER.IsWarnEnabled() )
						    TRACER.Warn( "Received RASException: ErrorCode = " + ras21Result.getErrorCode() +
										 " ErrorMessage = " + ras21Result.getErrorMessage() +
										 " DocumentName: " + ras21Result.getDocumentDescriptorAtIndex( 0 ).getInputName());
						throw new RASException(ras21Result.getErrorCode(),
                                               ras21Result.getErrorMessage());
				}

				// If we did saveAs, create a new application connection
				// and re-init ourselves transparently
				if ( ras21Result.getIsSaveAsRequest() )
				{
					// After save-as, the old connection is freed and GetConnection is rebuilt with
					// the same locale, session and configuration but the saved document's id.
					m_docConnection.free();
					m_getConnection =
						new GetConnection( m_getConnection.getLocale(),
										   m_getConnection.getSecuritySession(),
										   ras21Result.getSaveAsDocumentId(),
										   m_getConnection.getConfiguration() );

					if ( TRACER.IsInfoEnabled() )
					{
						TRACER.Info( "Request is a save-as request, so opening document "
										+ m_getConnection.getDocumentId() );
					}
					// init runs with no initial service, so the next connection is requested from
					// the repository for the new document and later requests go to it.
					init( null, m_getConnection.getConfiguration() );
				}
			}
			catch (System.FormatException fe)
			{
				if ( TRACER.IsWarnEnabled() )
					TRACER.Warn( "processRequest(): ", fe );

				throw new RASConnectionException( 3,
												  RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_FAILED_REQUEST,
																				 m_getConnection.getLocale() ),
												  "RASLIB5024",
												  fe.Message );
			}
			catch ( SerializationException se )
			{
				if ( TRACER.IsWarnEnabled() )
					TRACER.Warn( "processRequest(): ", se );

				// Throw a more specific exception
				throw new RASConnectionException( 3,
												  se.Message,
												  se.RootCause,
												  se.DebugString );
			}
			catch ( oca_abuse abuse ) // Could be down server
			{
				if ( TRACER.IsWarnEnabled() )
				    TRACER.Warn( "processRequest(): ", abuse );

				SDKException sdk = SDKException.map( abuse );
				throw new RASConnectionException( 3,
												  sdk.getMessage(),
												  "RASLIB5000",
												  abuse.Message );
			}
			catch ( ManagedExpiredException oee )
			{
				if ( TRACER.IsWarnEnabled() )
					TRACER.Warn( "processRequest(): ", oee );

				throw new RASConnectionException( 3,
												  oee.getMessage(),
												  "RASLIB5032",
												  oee.getMessage() );
			}
			catch ( SystemException se )
			{
				if ( TRACER.IsWarnEnabled() )
					TRACER.Warn( "processRequest(): ", se );

				throw new RASConnectionException( 3,
												  RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_INTERNAL,
																				 m_getConnection.getLocale() ),
												  "RASLIB5001",
												  se.Message );
			}
			if ( TRACER.IsDebugEnabled() )
			    TRACER.Debug( "EXIT: processRequest()" );
		}

		//--------------------------------------------------------------
		/// <summary>
		/// Release the database connection and release the
		/// BlockingDocumentConnection from the ServerManager
		/// </summary>
		public virtual void
		free()
		{
			// Frees whichever connection is current, which after a save-as is the one created by
			// the re-initialization.
			m_docConnection.free();
		}

		//--------------------------------------------------------------
		/// <summary>
		/// Get the value of the GetConnection member as a new instance
		/// </summary>
		/// <returns>
		/// GetConnection passed at construction, possibily
		/// modified by a processRequest(..)
		/// </returns>
		public GetConnection
		getGetConnection()
		{
			// Returns a new instance each call; after a save-as it carries the saved document's
			// id.
			return new GetConnection( m_getConnection );
		}

		//--------------------------------------------------------------
		/// <summary>
		/// Returns the server kind
		/// <returns>
		/// server kind (server name or symbolic server group)
		/// </returns>
		/// </summary>
		public String
		getServerKind()
		{
			return m_sServerKind;
		}


		//--------------------------------------------------------------
		/// <summary>
		/// Returns an RASConnectionInitService object for the
		/// CORBA object that was used to service the connection,
		/// or null if the CORBA object did not service the connection.
		/// 
		/// <returns>
		/// <para>RASConnectionInitService object for service CORBA object,</para>
		/// <para>or null</para>
		/// </returns>
		/// </summary>
		public IRASConnectionInitService
		getInitService()
		{
			// Otherwise wraps the helper's current CORBA object; that object is null when no init
			// service was supplied and no connection has been fetched yet.
			if ( null == m_connServiceHelper )
				return null;

			return new RASConnectionInitService( m_connServiceHelper.getCORBAService() );
		}
		//--------------------------------------------------------------
		/// <summary>
		/// Fills in the severSpec we are going to use,
		/// based on information in m_getConnection
		/// 
		/// <param name="serverSpec">server spec</param>
		/// </summary>
		private void
		initServerSpec( ServerSpec serverSpec )
		{
			// Only the id types tested below ("4" for SI_ID, "3" for SI_CUID) query the
			// repository; any other type leaves serverSpec as constructed.
			String idType = m_getConnection.getDocumentId().getIdType();
			String id = m_getConnection.getDocumentId().getId();

			// SI_ID or SI_CUID
			if ( idType.Equals( "4" )
				 || idType.Equals( "3" ) )
			{
				String apsName = m_getConnection.getSecuritySession().APSName;
				InfoStoreFactory isf = InfoStoreFactory.Factory;

				ISecuritySession logonToken = m_getConnection.getSecuritySession();
				IInfoStore infoStore = null;
				try
				{
					// Opens an info store on the session's APS; failures are rethrown as
					// RASConnectionException RASLIB5025 with the SDK detail.
					infoStore = (IInfoStore) isf.MakeOcca(
												  apsName,
												  logonToken );
				}
				catch ( SDKException sdkex )
				{
					if ( TRACER.IsWarnEnabled() )
						TRACER.Warn( "initServerSpec(): ", sdkex );

					throw new RASConnectionException( 3,
													  sdkex.getMessage(),
													  "RASLIB5025",
													  "RASConnection.initServerSpec() " + sdkex.Detail,
													  sdkex );
				}

				StringBuilder reportSQL = new StringBuilder();
				// The query reads the machine and machine-choice properties of the document
				// object.
				reportSQL.Append( "SELECT SI_MACHINE, SI_MACHINECHOICE from CI_INFOOBJECTS " +
								  "WHERE " );
				if ( idType.Equals( "4" ) )
				{
				  long siId;
				  // A numeric SI_ID goes in unquoted, for example "123" gives SI_ID=123; otherwise
				  // the id is quoted with single quotes doubled, so O'K gives SI_ID='O''K' and a
				  // null id gives SI_ID=''.
				  if ( long.TryParse( id, NumberStyles.Integer, CultureInfo.InvariantCulture, out siId ) )
				    reportSQL.Append( "SI_ID=" + siId );
				  else
				    reportSQL.Append( "SI_ID='" + ( id ?? "" ).Replace( "'", "''" ) + "'" );
				}
				else
				{
				  // A CUID is always quoted, with single quotes doubled and null treated as empty.
				  reportSQL.Append( "SI_CUID='" + ( id ?? "" ).Replace( "'", "''" ) + "'" );
				}

				String query = reportSQL.ToString();
				IInfoObjects infoObjects = null;

				try
				{
					infoObjects = infoStore.Query( query );
				}
				catch ( SDKException sdke )
				{
					if ( TRACER.IsWarnEnabled() )
						TRACER.Warn( "initServerSpec(): ", sdke );

					throw new RASConnectionException( 3,
													  sdke.getMessage(),
													  "RASLIB5026",
													  "RASConnection.initServerSpec() " + sdke.Detail,
													  sdke );
				}

				// Exactly one matching object is required; zero or several matches throw
				// RASLIB5027 with code 0.
				if ( infoObjects.ResultSize != 1 )
				{
					TRACER.Error( "objs.getResultSize() is not 1" );

					throw new RASConnectionException( 0,
													  RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_INTERNAL,
																					 m_getConnection.getLocale() ),
													  "RASLIB5027",
													  "RASConnection.initServerSpec()" );
				}

				IInfoObject infoObject = infoObjects[0];

				// Get the SI_MACHINECHOICE and SI_MACHINE properties
				// of the report object; a property may be null
				// if it is not available.
				IProperties properties = infoObject.Properties;
				// If either property is missing, the method returns and leaves serverSpec
				// unchanged, even when the other property is present.
				IProperty property = properties.GetProperty( PropertyIds.SI_MACHINECHOICE );
				if ( property == null )return;
				// The cast unboxes the value and throws InvalidCastException if it is not a boxed
				// int.
				int machineChoice = (int) property.Value;

				property = properties.GetProperty( PropertyIds.SI_MACHINE );
				if ( property == null )return;
				int machine = (int) property.Value;

				// Store the selected servers in the server spec
				serverSpec.Group = machine;

				// Choice 1 selects a specific machine, 2 any machine of the group, and 0 or any
				// unlisted value falls back to local mode.
				switch ( machineChoice )
				{
					case 0: // Client
					default:
						serverSpec.GroupMode = ServerSpec.SERVER_MODE_LOCAL;
						break;

					case 1: // Specific Machine
						serverSpec.GroupMode = ServerSpec.SERVER_MODE_SPECIFIC;
						break;

					case 2: // Any machine of group
						serverSpec.GroupMode = ServerSpec.SERVER_MODE_ANYOF;
						break;
				}
			}
		}


		//--------------------------------------------------------------
		/// <summary>
		/// Initializes CORBA connection.
		/// </summary>
		/// <param name="i_initService">Service to start with or null.</param>
		/// <param name="i_configuration">Configuration passed to the proxies.</param>
		private void
		init( IRASConnectionInitService i_initService, IDictionary i_configuration )
		{
			// Sets m_docConnection and m_connServiceHelper; the constructor and the save-as branch
			// of processRequest call it.
			if (TRACER.IsDebugEnabled())TRACER.Debug("ENTER: init()");

			// Only this file's init service type carries a CORBA object, so any other
			// implementation is rejected as an internal error (RASLIB5004).
			if ( ( null != i_initService )
				 && !( i_initService is RASConnectionInitService ) )
			{
				TRACER.AssertTrue( false, "i_initService is not valid" );
				throw new RASConnectionException( 0,
												  RAS21ResourceBundle.getString( RAS21ResourceBundle.ERR_INTERNAL,
																				 m_getConnection.getLocale() ),
												  "RASLIB5004",
												  "RASConnection.init()" );
			}

			RASConnectionInitService initSvc = (RASConnectionInitService) i_initService;
			// A null init service, or an empty one never deserialized, yields a null service and a
			// first connection from the repository.
			BlockingDocumentConnection service = ( null == initSvc ) ? null : initSvc.getService();

			// Create an instance of the serializer and serialize
			// GetConnection data into it
			String serGetConnection = m_getConnection.getSerializedLocale();

			// generate an unique key
			String key;
			// The shared counter is read and incremented under the static lock, so concurrent
			// inits get distinct keys: the first init in the process gets "0", the next "1".
			Monitor.Enter(s_mutex);try{
				long keyLong = s_nextKey++;
				key = Convert.ToString( keyLong );
			}finally{Monitor.Exit(s_mutex);}

			// Determine serviceName for repository service (i.e.,
			// use the same name as in the previous eCR driver)
			GetConnection.DocumentId docId   = m_getConnection.getDocumentId();
			// Service name for the connection: id, id type, unique key and serialized data joined
			// by colons, for example "123:4:0:<serialized>"; the key makes it differ on every
			// init, including the one after save-as.
			String fullkey = docId.getId() + ":" +
							 docId.getIdType() + ":" +
							 key + ":" +
							 serGetConnection;


			// Determine server spec and user
			ISecuritySession session = m_getConnection.getSecuritySession();
			// Without a session, the user URI, logon token and APS name are all empty strings.
			String uri = ( null == session ) ? "" : session.UserUri;
			String token = ( null == session ) ? "" : session.LogonToken;

			// Construct server spec (singletons are cached internally)
			ServerSpec serverSpec = new ServerSpec( "", m_sServerKind, ( null == session ) ? "" : session.APSName );
			// Runs outside the try, so its RASConnectionExceptions propagate directly instead of
			// being mapped below.
			initServerSpec( serverSpec );
			try
			{
				// Create repository handle
				RepositoryHelperFactory hf1 = new RepositoryHelperFactory();
				// The repository service is requested with an empty name, so every init asks for
				// it the same way.
				IManagedService svc1
					   = ServiceMgrFactory.ServiceMgr.getManagedService( "",
																		 DOC_REPOSITORY_SERVICE,
																		 serverSpec,
																		 uri,
																		 token,
																		 hf1 );

				// The proxy routes repository calls through the managed service, passing the
				// configuration along.
				BlockingDocumentConnectionRepositoryOperations docConnRepos
					= new _BlockingDocumentConnectionRepositoryProxy( (IProxyHandler) svc1, i_configuration );

				// Create document connection service handle
				ConnectionHelperFactory hf2 = new ConnectionHelperFactory( docConnRepos,
																		   m_getConnection,
																		   m_documentStream,
																		   service,
																		   m_serializerFactory );
				// The connection helper factory carries the repository proxy so its helpers can
				// ask the repository for a connection whenever no supplied service is pending.
				IManagedService svc2
						= ServiceMgrFactory.ServiceMgr.getManagedService( fullkey,
																		  DOC_REPOSITORY_SERVICE,
																		  serverSpec,
																		  uri,
																		  token,
																		  hf2 );
				m_docConnection = new _BlockingDocumentConnectionProxy( (IProxyHandler) svc2, i_configuration );
				// The helper is kept so getInitService can later expose the CORBA object serving
				// this connection.
				m_connServiceHelper = ( ConnectionServiceHelper ) svc2.Helper;
			}
			catch ( OCAFrameworkException exOCAFramework )
			{
				if ( TRACER.IsWarnEnabled() )
					TRACER.Warn( "init(): srv=" + serverSpec + " docID=" + m_getConnection.getDocumentId(), exOCAFramework );

				// Failures to reach a service map to code 2 (RASLIB5005); every other framework
				// failure maps to code 3 (RASLIB5006).
				if ( exOCAFramework is OCAFrameworkException.ServiceConnectionException )
				{
					throw new RASConnectionException( 2,
													  exOCAFramework.getMessage(),
													  "RASLIB5005",
													  "RASConnection.init() " + exOCAFramework.Detail,
													  exOCAFramework );
				}
				else
				{
					throw new RASConnectionException( 3,
													  exOCAFramework.getMessage(),
													  "RASLIB5006",
													  "RASConnection.init() " + exOCAFramework.Detail,
													  exOCAFramework );
				}
			}

			if ( TRACER.IsDebugEnabled() )
				TRACER.Debug( "EXIT: init()" );
		}

	}
}
