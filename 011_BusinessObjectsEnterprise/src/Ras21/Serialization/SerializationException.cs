namespace BusinessObjects.Enterprise.Ras21.Serialization
{
	/// <summary>
	/// Subclassed exception for serialization problems.
	/// </summary>
	public class SerializationException : RASException
	{
		/// <summary>
		/// Constructor that takes the Error Number, string message,
		/// key for where the exception is located in the ResourceFile, and debug Message.
		/// </summary>
		/// <param name="nErrorCode">Error code for this exception</param>
		/// <param name="message">Message to log in the error.</param>
		/// <param name="rootCause">Key for where the language is located.</param>
		/// <param name="debugString">Debug message for the exception log</param>
		internal SerializationException(int nErrorCode, string message, string rootCause, string debugString) : base(nErrorCode, message, rootCause, debugString) {}
		
		/// <summary>
		/// Constructor that takes the Error Number, message, key for resource language,
		/// debugMessage and includes the inner exception.
		/// </summary>
		/// <param name="nErrorCode">Error code for this exception</param>
		/// <param name="message">Message to log in the error.</param>
		/// <param name="rootCause">Key for where the language is located.</param>
		/// <param name="debugString">Debug message for the exception log</param>
		/// <param name="ex">Inner exceptino</param>
		internal SerializationException(int nErrorCode, string message, string rootCause, string debugString, System.Exception ex) : base(nErrorCode, message, rootCause, debugString, ex) {}
	}
}
