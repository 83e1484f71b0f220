namespace BusinessObjects.Enterprise.Ras21
{
	/// <summary>
	/// Has all the exceptions for Ras21.
	/// </summary>
	public class RASException : System.Exception
	{
		/// <summary>
		/// Codes that errorCodeAsString turns into readable names; any other value prints as
		/// "Unknown ErrorCode".
		/// </summary>
		public const int ErrorInternal		= 0;
		public const int ErrorTimeout		= 1;
		public const int ErrorTryAgain		= 2;
		public const int ErrorFailure		= 3;

		/// <summary>
		/// Codes of the document errors the server reports, by their root cause number.
		/// </summary>
		public const int COM_FORMAPP_ERROR = 100;
		public const int COM_FILEOPEN_ERROR = 101;
		public const int COM_FILECREATE_ERROR = 102;
		public const int COM_VERIFYPWD_FAILED = 105;
		public const int COM_DBVERIFY_FAILED = 106;
		public const int COM_DBLOGON_FAILED = 107;
		public const int COM_WAREHOUSEUSERACCESS_ERROR = 109;
		public const int COM_PROCESS_FAILED = 121;
		public const int COM_BUSVIEW_CMD_BUILD_ERROR = 125;
		public const int COM_BUSVIEW_ROW_GET_ERROR = 126;
		public const int COM_BUSVIEW_FILE_OPEN_ERROR = 128;
		public const int COM_OBJMODEL_ROW_FETCH_ERROR = 141;
		public const int COM_OBJMODEL_FIELD_FETCH_ERROR = 142;
		public const int COM_OBJMODEL_FILTER_SET_ERROR = 147;
		public const int COM_BUSVIEW_FILE_CREATE_ERROR = 175;

		/// <summary>
		/// Gets the ErrorCode for this exception.
		/// </summary>
		public virtual int ErrorCode
		{
			get	{return m_errorCode;}
		}

		/// <summary>
		/// Gets the string that would describe the exception.
		/// </summary>
		public virtual string RootCause
		{
			get	{return m_rootCause;}
		}
		
		/// <summary>
		/// Get the debug message for this exception.
		/// </summary>
		public virtual string DebugString
		{
			get	{return m_debugMessage;}
		}


		/// <summary>
		/// Constructor that takes the Error Number, string message,
		/// key for where the exception is located in the ResourceFile, and debug Message.
		/// </summary>
		/// <param name="nErrorCode">Error code for this exception</param>
		/// <param name="message">Message to log in the error.</param>
		/// <param name="rootCause">Key for where the language is located.</param>
		/// <param name="debugMessage">Debug message for the exception log</param>
		public RASException(int nErrorCode, string message, string rootCause, string debugMessage) : base(message)
		{
			m_errorCode = nErrorCode;
			m_rootCause = rootCause;
			m_debugMessage = debugMessage;
		}

		/// <summary>
		/// A server's error code and message, with no root cause or debug text.
		/// </summary>
		public RASException(int nErrorCode, string message) : this(nErrorCode, message, null, null)
		{
		}

		/// <summary>
		/// Constructor that takes the Error Number, message, key for resource language,
		/// debugMessage and includes the inner exception.
		/// </summary>
		/// <param name="nErrorCode">Error code for this exception</param>
		/// <param name="message">Message to log in the error.</param>
		/// <param name="rootCause">Key for where the language is located.</param>
		/// <param name="debugMessage">Debug message for the exception log</param>
		/// <param name="cause">Inner exceptino</param>
		public RASException(int nErrorCode, string message, string rootCause, string debugMessage, System.Exception cause) : base(message, cause)
		{
			m_errorCode = nErrorCode;
			m_rootCause = rootCause;
			m_debugMessage = debugMessage;
		}

		/// <summary>
		/// Converts int of the errro into a string.  Inituvely easier for humans to follow.
		/// </summary>
		/// <returns>Error string that relates to the error code</returns>
		private string errorCodeAsString() 
		{
			switch (m_errorCode)
			{
				case ErrorInternal:
					return "ErrorInternal";
				case ErrorTimeout:
					return "ErrorTimeout";
				case ErrorFailure:
					return "ErrorFailure";
				case ErrorTryAgain:
					return "ErrorTryAgain";
			} 

			return "Unknown ErrorCode";
		}
	
		/// <summary>
		/// Builds the debug string for this exception and its inner exceptions.
		/// </summary>
		/// <returns>The debug string for the RAS exception and any inner
		/// exceptions</returns>
		public virtual string toDebugString() 
		{
			// Walks the whole inner-exception chain. RAS exceptions add message, root cause and
			// debug text; any other exception uses its ToString.
			string result = errorCodeAsString() + ":\n";
			for (System.Exception e = this; e != null; e = e.InnerException) 
			{
				if (e is RASException) 
				{
					RASException ro = (RASException) e;
					result = result + ro.Message + " [" + ro.RootCause + "] Debug: " + ro.DebugString + "\n";
				} 
				else 
				{
					result = result + e.ToString() + "\n";
				}
			}
			return result;
		}

		/// <summary>
		/// Prints the error code, message and root cause as a String.
		/// </summary>
		/// <returns>String of the error</returns>
		public override string ToString() 
		{
			return errorCodeAsString() + ": " + Message + " [" + RootCause + "]\n";
		}

		/// <summary>
		/// Private version of the ErrorCode
		/// </summary>
		private int m_errorCode; 

		/// <summary>
		/// Private version of the root cause of the exception
		/// </summary>
		private string m_rootCause;

		/// <summary>
		/// Private version of the debug message of the RASException.
		/// </summary>
		private string m_debugMessage;
	}
}
