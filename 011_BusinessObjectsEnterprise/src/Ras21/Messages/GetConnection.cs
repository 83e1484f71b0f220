/*
 * Message asking the server for a connection to one document, bundling a locale, a browser locale,
 * the security session, a DocumentId and a settings dictionary. serialize writes these under fixed
 * keys, with the session reduced to its logon token and the settings wrapped in
 * ConnectionConfiguration. deserialize reads them back in the same order and logs on again with
 * that token. serializeForServer is a shorter form that sends the browser locale in the locale
 * slot.
 */
using System;
using System.Collections;
using System.Globalization;

namespace BusinessObjects.Enterprise.Ras21.Messages
{
  using BusinessObjects.Enterprise.Ras21;
  using BusinessObjects.Enterprise.Ras21.Serialization;
  using BusinessObjects.Enterprise.Security.Internal;
  using BusinessObjects.Enterprise.Tracing.Internal;

  public class GetConnection: IServerSerializable 
  {
    /// <summary>
    /// The browser locale is set to the same culture as i_locale. The DocumentId is copied, so a
    /// null i_documentId throws NullReferenceException. A null dictionary becomes an empty
    /// Hashtable, while a non-null one is kept by reference, so the caller's later changes show
    /// through.
    /// </summary>
    public GetConnection(CultureInfo i_locale, 
      ISecuritySession i_secSession, 
      DocumentId i_documentId, 
      IDictionary i_configuration) 
    {
      m_locale = i_locale;
      m_secSession = i_secSession;
      m_documentId = new DocumentId(i_documentId);
      if (null == i_configuration) 
      {
        m_configuration = new Hashtable();
      } // end of if ()
      else
        m_configuration = i_configuration; 

      try
      {
        m_browserLocale = i_locale;
      }
      catch(BusinessObjects.Enterprise.Exception.SDKException)
      {
        m_browserLocale = m_locale;
      }

    }

    public GetConnection(CultureInfo i_locale, CultureInfo i_browserLocale, 
      ISecuritySession i_secSession, 
      DocumentId i_documentId, 
      IDictionary i_configuration) 
    {
      m_locale = i_locale;
      m_browserLocale = i_browserLocale;
      m_secSession = i_secSession;
      m_documentId = new DocumentId(i_documentId);

      
      if (i_configuration == null) {
        m_configuration = new Hashtable();
      } // end of if ()
      else 
        m_configuration = i_configuration;
    }
    

		/// <summary>
		/// Copies through the five-argument constructor: the DocumentId is copied again, while the
		/// session and the configuration dictionary are shared with the source.
		/// </summary>
		public GetConnection(GetConnection i_getConnection)
      :this(i_getConnection.m_locale, 
      i_getConnection.m_browserLocale, 
      i_getConnection.m_secSession, 
      i_getConnection.m_documentId, 
      i_getConnection.m_configuration) 
		{
		}
    /// <summary>
    /// Leaves every field null until deserialize fills them; getDocumentId on such an instance
    /// throws NullReferenceException from the copy.
    /// </summary>
    public GetConnection()
    {
    }

    public CultureInfo getLocale()
    {
      return m_locale;
    }

    public CultureInfo getBrowserLocale()
    {
      return m_browserLocale;
    }

    public ISecuritySession getSecuritySession()
    {
      return m_secSession;
    }

    public DocumentId getDocumentId()
    {
      return new DocumentId(m_documentId);
    }

    public IDictionary getConfiguration()
    {
      // Returns a shallow copy, so callers can add or remove entries without changing this
      // message.
      return new Hashtable(m_configuration);
    }

    public string getSerializedLocale() 
    {
      // A null locale becomes "", otherwise the culture name, such as "fr-FR"; deserialize turns
      // "" back into the invariant culture, not null.
      string lc = (m_locale == null) ? "" : m_locale.Name;
      return lc;
    }
    public string getSerializedBrowserLocale()
    {
      string lc = (m_browserLocale == null) ? "" : m_browserLocale.Name;

      return lc;
    }

		/// <summary>
		/// Writes class ID G12, then the document, the logon token ("" when there is no session),
		/// the locale, the browser locale and the settings. The settings pass through a new
		/// ConnectionConfiguration, so only bool, int and string values are carried.
		/// </summary>
		public virtual void serialize(IServerSerializer i_serializer) 
		{
			i_serializer.ObjectName = CLASS_ID;
			i_serializer.setObject(URI_DOCID, m_documentId);
			if (null == m_secSession) 
			{
				i_serializer.setString(URI_SESSION, "");
			} // end of if ()
			else 
				i_serializer.setString(URI_SESSION, m_secSession.LogonToken);
			

			// get and serialize locale
			string lc = getSerializedLocale();

			if (TRACER.IsInfoEnabled())
				TRACER.Info("Serialized Locale is '" + lc+ "'");

			i_serializer.setString(URI_LOCALE, lc);

			// get and serialize browser locale  
			string brLoc = getSerializedBrowserLocale();

			if (TRACER.IsInfoEnabled())
				TRACER.Info("Serialized Browser Locale is '" + brLoc+ "'");

			i_serializer.setString(URI_BROWSER_LOCALE, brLoc);

			// serialize configuration	
			ConnectionConfiguration configuration = new ConnectionConfiguration(m_configuration);
			i_serializer.setObject(URI_CONFIGURATION, configuration);
		}

		public virtual void deserialize(IServerDeserializer i_deserializer, CultureInfo i_locale) 
		{
			// Reads the fields in the order serialize wrote them and assigns them only at the end,
			// so an exception partway through leaves this object unchanged; a wrong class ID
			// throws with RCI RASLIB5013.
			if (!i_deserializer.ObjectName.Equals(GetConnection.CLASS_ID)) 
			{
				if (TRACER.IsWarnEnabled())
					TRACER.Warn("GetConnection.deserialize(): wrong class ID");
				throw new SerializationException(0, RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_URL_INVL_ARG, 
					i_locale, i_deserializer.ObjectName), "RASLIB5013", "Wrong class ID");
			} // end of if

			// document id
			DocumentId dId = (DocumentId) i_deserializer.getObject(GetConnection.URI_DOCID, new DocumentId(), i_locale);

			// session
			string sid = i_deserializer.getString(URI_SESSION, i_locale);
			ISecuritySession secSession;
			try 
			{
				// Rebuilds the session by logging on with the token that was sent; an SDKException
				// is rethrown as SerializationException with RCI RASLIB5009 and its message.
				secSession = SecurityFactory.Factory.makeSecurityMgr().LogonWithToken(sid, "");
			} // end of try
			catch (BusinessObjects.Enterprise.Exception.SDKException se) 
			{
				throw new SerializationException(0, 
					RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_URL_INVL_ARG, 
					i_locale, URI_SESSION), "RASLIB5009", se.getMessage());
			} // end of catch

			// locale
			string cLocale = i_deserializer.getString(URI_LOCALE, i_locale);
			// An empty string gives the invariant culture; an unknown culture name makes the
			// CultureInfo constructor throw.
			CultureInfo locale = new CultureInfo(cLocale);
			
	
			// browsser locale
			string cBrLocale = i_deserializer.getString(URI_BROWSER_LOCALE, i_locale);
			CultureInfo brLocale = new CultureInfo(cBrLocale);

			// configuration
			IDictionary dummy = new Hashtable();
			// The configuration built from an empty dictionary is only the object handed to
			// getObject; getConfiguration on the returned object supplies a new Hashtable.
			ConnectionConfiguration configuration = (ConnectionConfiguration) i_deserializer.getObject(URI_CONFIGURATION, new ConnectionConfiguration(dummy), i_locale);
			IDictionary config = configuration.getConfiguration();
		
      m_locale = locale;
      m_browserLocale = brLocale;
      m_secSession = secSession;
      m_documentId = dId;
      m_configuration = config;
		}

    /// <summary>
    /// Unlike serialize, this writes the browser locale under the UriLoc key and no separate
    /// browser-locale entry, so the receiver reads the browser locale as the locale.
    /// </summary>
    public void serializeForServer(IServerSerializer i_serializer) 
    {
      i_serializer.ObjectName = GetConnection.CLASS_ID;
      i_serializer.setObject(URI_DOCID, m_documentId);
      if (null == m_secSession) 
      {
        i_serializer.setString(URI_SESSION, "");
      } // end of if ()
      else 
        i_serializer.setString(URI_SESSION, m_secSession.LogonToken);

      // get and serialize browser locale  
      string brLoc = getSerializedBrowserLocale();

      if (TRACER.IsInfoEnabled())
        TRACER.Info("Serialized Browser Locale is '" + brLoc+ "'");

      i_serializer.setString(URI_LOCALE, brLoc);

      // serialize configuration	
      ConnectionConfiguration configuration = new ConnectionConfiguration(m_configuration);
      i_serializer.setObject(URI_CONFIGURATION, configuration);
    }

    /// <summary>
    /// Identifies a document by a type code (one of the TYPE_ values) and an id string; neither
    /// constructor checks either value.
    /// </summary>
    public class DocumentId: IServerSerializable 
    {
      public const string TYPE_SERVER = "1";
      public const string TYPE_CLIENT = "2";
      public const string TYPE_CUID = "3";
      public const string TYPE_OBJID = "4";
      public const string TYPE_NEWDOC = "5";

      private const string CLASS_ID = "DI";
      private const string URI_ID = "I";
      private const string URI_TYPE = "T";

      public DocumentId(string i_sIdType, string i_sId) 
      {
        m_sIdType = i_sIdType;
        m_sId = i_sId;
      }
      public DocumentId(DocumentId i_documentId): 
        this(i_documentId.m_sIdType, i_documentId.m_sId)
      {
      }
		  public DocumentId()
		  {
		  }

      public string getIdType() 
      {
        return m_sIdType;
      }

      public string getId() 
      {
        return m_sId;
      }

			public virtual void serialize(IServerSerializer i_serializer)
			{
				i_serializer.ObjectName = CLASS_ID;
				i_serializer.setString(URI_ID, m_sId);
				i_serializer.setString(URI_TYPE, m_sIdType);
			}

			public virtual void deserialize(IServerDeserializer i_deserializer, CultureInfo i_locale) 
			{
				// Reads the type and then the id without checking the class ID.
				m_sIdType = i_deserializer.getString(URI_TYPE, i_locale);
				m_sId = i_deserializer.getString(URI_ID, i_locale);
			}		
	
			public override string ToString()
			{
				// Joins type and id with a colon: type "3" and id "AbC" give "3:AbC", and a null
				// part becomes empty.
				return m_sIdType + ":" + m_sId;
			}
			
			private string m_sIdType;
      private string m_sId;
    }
    private CultureInfo m_locale;
    private CultureInfo m_browserLocale;
    private ISecuritySession m_secSession;
    private DocumentId m_documentId;
    private IDictionary m_configuration;
    private static readonly BusinessObjects.Foundation.Logging.ILogger TRACER = BusinessObjects.Foundation.Logging.LoggerManager.GetLogger(typeof(GetConnection));

    private const string CLASS_ID = "G12";

    private const string URI_DOCID = "UriRpt";
    private const string URI_SESSION = "UriSec";
    private const string URI_LOCALE = "UriLoc";
    private const string URI_BROWSER_LOCALE = "UriBrLoc";

    private const string URI_CONFIGURATION = "UriConf";

  }
}
