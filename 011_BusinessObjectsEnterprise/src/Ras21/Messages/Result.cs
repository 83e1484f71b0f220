/*
 * Reply header read from the server: a cookie, an ErrorDescription, save and save-as flags, a
 * numeric error code with a message, and the names of the documents involved. deserialize fills
 * everything in one pass, and serialize writes nothing. ErrorDescription keeps a stack of message,
 * root-cause and debug entries with the newest on top; its getters read that top entry, and its
 * string forms walk the whole stack.
 */
using System;
using System.Collections;
using System.Globalization;

namespace BusinessObjects.Enterprise.Ras21.Messages
{
  using BusinessObjects.Enterprise.Ras21.Serialization;

  public class Result: IServerSerializable 
  {
    public ErrorDescription getError()
    {
      return m_errorDescription;
    }

    public string getCookie() 
    {
      return m_cookie;
    }

    /// <summary>
    /// isSaveRequest
    /// </summary>
    public bool getIsSaveRequest() 
    {
      return m_isSaveRequest;
    }

    public bool getIsSaveAsRequest() 
    {
      return m_isSaveAsRequest;
    }



    public GetConnection.DocumentId getSaveAsDocumentId() 
    {
      // Null unless deserialize read a true save-as flag.
      return m_saveAsDocumentId;
    }

    /// <summary>
    /// One of the ERROR_CODE_* values; ERROR_CODE_NO_ERROR when the request succeeded.
    /// </summary>
    public int getErrorCode()
    {
      return m_errorCode;
    }

    public string getErrorMessage()
    {
      return m_errorMessage;
    }

    /// <summary>
    /// The documents the request worked on, the one it was sent for first.
    /// </summary>
    public DocumentDescriptor getDocumentDescriptorAtIndex(int i)
    {
      // The array is empty until deserialize runs, so any index throws IndexOutOfRangeException
      // before then; afterwards, valid indexes run from 0 to the count of names read minus one.
      return m_documents[i];
    }

    /// <summary>
    /// Writes nothing, not even a class ID; in this class a Result gets its values only from
    /// deserialize.
    /// </summary>
    public virtual void serialize(IServerSerializer iSerializer) 
    {
    }

    public virtual void deserialize(IServerDeserializer iDeserializer, CultureInfo locale) 
    {
      // Rejects any class name but RS with RCI RASLIB5016. It then reads, in order, the cookie,
      // the error description, the save flag, the error code, the message, the document names, the
      // save-as flag and, only when that flag is true, the save-as document id.
      if(!iDeserializer.ObjectName.Equals(CLASSID))
      {
        throw new SerializationException(0, RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_URL_INVL_ARG, locale, iDeserializer.ObjectName), "RASLIB5016", "Wrong class name");
      }

      m_cookie = iDeserializer.getString(COOKIE, locale);
      // Hands a new ErrorDescription to getObject and casts the returned object back; that type's
      // own deserialize rejects any class name other than C.
      m_errorDescription = (ErrorDescription)   iDeserializer.getObject(ERRORDESC, new ErrorDescription(), locale);

      m_isSaveRequest = iDeserializer.getBoolean(ISSAVEREQUEST, locale);

      m_errorCode = iDeserializer.getInteger(ERRORCODE, locale);
      m_errorMessage = iDeserializer.getString(ERRORMESSAGE, locale);
      string[] documentNames = iDeserializer.getStringArray(DOCUMENTNAMES, locale);
      // Builds one DocumentDescriptor per name in array order: names ["a.rpt","b.rpt"] give
      // descriptors at indexes 0 and 1, and an empty array leaves m_documents empty.
      m_documents = new DocumentDescriptor[documentNames.Length];
      for (int i = 0; i < documentNames.Length; i++)
      {
        m_documents[i] = new DocumentDescriptor(documentNames[i]);
      }

      // handle saveAs
      m_isSaveAsRequest = iDeserializer.getBoolean(ISSAVEASREQUEST, locale);
      // When the flag is false, m_saveAsDocumentId keeps its previous value, which is null on a
      // fresh Result.
      if (m_isSaveAsRequest) 
      {
          m_saveAsDocumentId = (GetConnection.DocumentId) iDeserializer.getObject(SAVEASDOCUMENTID, new GetConnection.DocumentId(), locale);
      }
    }

    private bool m_isSaveRequest = false;
    private bool m_isSaveAsRequest = false;
    private GetConnection.DocumentId m_saveAsDocumentId = null; 
    private Result.ErrorDescription m_errorDescription;
    /// <summary>
    /// Stays ERROR_CODE_NO_ERROR until deserialize reads a code.
    /// </summary>
    private int m_errorCode = ERROR_CODE_NO_ERROR;
    private string m_errorMessage;
    private DocumentDescriptor[] m_documents = new DocumentDescriptor[0];

    public Result()
    {   }
    
    private string m_cookie;
    private const string CLASSID    = "RS";
    private const string COOKIE     = "C";
    private const string ERRORDESC  = "E";
    // for version 5.0
    private const string ISSAVEREQUEST      = "S";
    
    private const string ISSAVEASREQUEST    = "A"; 
    private const string SAVEASDOCUMENTID   = "D";
    private const string ERRORCODE          = "EC";
    private const string ERRORMESSAGE       = "EM";
    // The input names of the documents, as a string array.
    private const string DOCUMENTNAMES      = "DN";

    // The error codes a server result carries: the request succeeded, the server or the link to
    // it failed, or the document could not be handled.
    public const int ERROR_CODE_NO_ERROR = 0;
    public const int ERROR_CODE_SERVER_ERROR = 1;
    public const int ERROR_CODE_COMMUNICATION_ERROR = 2;
    public const int ERROR_CODE_FOMAT_ERROR = 3;
    public const int ERROR_CODE_FILEOPEN_ERROR = 4;
    public const int ERROR_CODE_FILECREATE_ERROR = 5;
    public const int ERROR_CODE_VERIFYPWD_FAILED = 6;
    public const int ERROR_CODE_DBVERIFY_FAILED = 7;
    public const int ERROR_CODE_DBLOGON_FAILED = 8;
    public const int ERROR_CODE_WAREHOUSE_USER_ACCESS_ERROR = 9;
    public const int ERROR_CODE_PROCESSING_FAILED = 10;
    public const int ERROR_CODE_BUSINESSVIEW_COMMAND_BUILD_ERROR = 11;
    public const int ERROR_CODE_BUSINESSVIEW_ROW_GET_ERROR = 12;
    public const int ERROR_CODE_BUSINESSVIEW_FILE_OPEN_ERROR = 13;
    public const int ERROR_CODE_BUSINESSVIEW_FILE_CREATE_ERROR = 14;
    public const int ERROR_CODE_OBJECTMODEL_ROW_FETCH_ERROR = 15;
    public const int ERROR_CODE_OBJECTMODEL_FIELD_FETCH_ERROR = 16;
    public const int ERROR_CODE_OBJECTMODEL_FILTER_SET_ERROR = 17;

    /// <summary>
    /// A document a result names.
    /// </summary>
    public class DocumentDescriptor
    {
      private string m_inputName;

      public DocumentDescriptor(string i_inputName)
      {
        m_inputName = i_inputName;
      }

      public string getInputName()
      {
        return m_inputName;
      }
    }

    /// <summary>
    /// Holds an int error code and a stack of ErrorInfo entries; the default constructor gives
    /// ErrorInternal and an empty stack.
    /// </summary>
    public class ErrorDescription: IServerSerializable
    {
      public const short ErrorInternal   = 0;
      public const short ErrorTimeout    = 1;
      public const short ErrorTryAgain   = 2;
      public const short ErrorFailure    = 3;
      public const short ErrorFlushCache = 4;

      public ErrorDescription()
      {
        m_errorCode = ErrorInternal;
      }
      
      public ErrorDescription(int nErrorCode, string message, string rootCause, string debugString)
      {
        m_errorCode = nErrorCode;
        ErrorInfo errorInfo = new ErrorInfo(message, rootCause, debugString);
        m_stack.Push(errorInfo);
      }

      /// <summary>
      /// Takes over ex's stack object instead of copying it and pushes the new entry on top, so
      /// ex's getters also return the new entry afterwards; a null ex throws
      /// NullReferenceException.
      /// </summary>
      public ErrorDescription(int nErrorCode, string message, string rootCause, string debugString, ErrorDescription ex)
      {
        m_errorCode = nErrorCode;
        m_stack = ex.m_stack;
        ErrorInfo errorInfo = new ErrorInfo(message, rootCause, debugString);
        m_stack.Push(errorInfo);
      }

      public string getMessage()
      {
        // Reads the top entry, which is the one most recently pushed; an empty stack gives "", and
        // the next two getters follow the same rule.
        if(m_stack == null || m_stack.Count == 0)
          return "";
        return ((ErrorInfo)m_stack.Peek()).message;
      }

      public string getRootCause()
      {
        if(m_stack == null || m_stack.Count == 0)
          return "";
        return ((ErrorInfo)m_stack.Peek()).rootCause;
      }

      public string getDebugString()
      {
        if(m_stack == null || m_stack.Count == 0)
          return "";
        return ((ErrorInfo)m_stack.Peek()).debugInfo;
      }

      public System.Collections.Stack getExceptionStack()
      {
        // Returns the live stack, so pushing or popping on it changes what the getters return.
        return m_stack;
      }

      public int getErrorCode()
      {
        return m_errorCode;
      }
      
      public override string ToString()
      {
        // Puts the code name on the first line, then one line per entry from the top of the stack
        // down, each as message [root cause]. Code 3 with one entry "Open failed"/"disk" gives
        // "ErrorFailure\nOpen failed [disk]\n".
        string buffer = errorCodeAsString() + "\n";
        IEnumerator eStack = m_stack.GetEnumerator();
        while (eStack.MoveNext())
        {
          ErrorInfo errorInfo = (ErrorInfo)eStack.Current;
          buffer += errorInfo.message + " [" + errorInfo.rootCause + "]\n";
        }
        return buffer;

      }

      public string toDebugString()
      {
        // Like ToString, but adds each entry's debug text and puts "Caused by:" before every entry
        // after the first; the flag named first turns true once an entry has been written.
        string buffer = errorCodeAsString() + "\n";
        IEnumerator eStack = m_stack.GetEnumerator();
        bool first = false;
        while (eStack.MoveNext())
        {
          if (first)  
            buffer += "\nCaused by:\n";    
          first = true;    
          ErrorInfo errorInfo = (ErrorInfo)eStack.Current;
          buffer += errorInfo.message + " [" + errorInfo.rootCause + "]\nDebug: " + errorInfo.debugInfo;
        }
        return buffer;
      }

      private string errorCodeAsString()
      {
        // Any code outside 0 to 4 gives "Unknown ErrorCode".
        switch(m_errorCode)
        {
          case ErrorInternal:
              return "ErrorInternal";
          case ErrorTimeout:
              return "ErrorTimeout";
          case ErrorTryAgain:
              return "ErrorTryAgain";
          case ErrorFailure:
              return "ErrorFailure";
          case ErrorFlushCache:
              return "ErrorFlushCache";
          default:
              return "Unknown ErrorCode";
        }
      }

      public virtual void serialize(IServerSerializer iSerializer)
      {}

      public virtual void deserialize(IServerDeserializer iDeserializer, CultureInfo locale) 
      {
        // Accepts only class name C (otherwise RCI RASLIB5015); the message, root-cause and debug
        // arrays must have equal lengths, or RCI RASLIB5014 is thrown.
        if(iDeserializer.ObjectName.Equals(CLASSID))
        {
          m_errorCode = iDeserializer.getInteger(ERRORCODE, locale);
          string[] messageStack = iDeserializer.getStringArray(MESSAGESTACK, locale);
          string[] rootCauseStack = iDeserializer.getStringArray(ROOTCAUSESTACK, locale);
          string[] debugStack = iDeserializer.getStringArray(DEBUGSTACK, locale);
          if(messageStack.GetLength(0) != rootCauseStack.GetLength(0) || messageStack.GetLength(0) != debugStack.GetLength(0))
          {
            throw new SerializationException(0, RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_URL_INVL_ARG, locale, MESSAGESTACK, null, null), "RASLIB5014", "String arrays of different sizes");
          }
                
          // A new stack replaces the old one, discarding any entries set by a constructor.
          m_stack = new Stack();
          // Pushes from the last index down to 0, so element 0 ends on top: messages ["a","b"]
          // push "b" then "a", getMessage returns "a", and ToString lists a before b.
          for (int i = messageStack.GetLength(0) - 1; i >= 0; i--)
          {
            ErrorInfo errorInfo = new ErrorInfo(messageStack[i], rootCauseStack[i], debugStack[i]);
            m_stack.Push(errorInfo);
          }
        }
        else
        {
          throw new SerializationException(0, RAS21ResourceBundle.getString(RAS21ResourceBundle.ERR_URL_INVL_ARG, locale, iDeserializer.ObjectName), "RASLIB5015", "Wrong class name");
        }
      }

      public class ErrorInfo
      {
        public string message = null;
        public string rootCause = null;
        public string debugInfo = null;

        public ErrorInfo(string message, string rootCause, string debugInfo)
        {
          this.message = message;
          this.rootCause = rootCause;
          this.debugInfo = debugInfo;
        }
      }
      private const string CLASSID        = "C";
      private const string ERRORCODE      = "E";
      private const string MESSAGESTACK   = "M";
      private const string DEBUGSTACK     = "D";
      private const string ROOTCAUSESTACK = "R";

      private int m_errorCode;
      private System.Collections.Stack m_stack = new System.Collections.Stack();

    }
  }
}
