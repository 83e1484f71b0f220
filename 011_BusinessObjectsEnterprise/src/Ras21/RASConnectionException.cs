using System;
using BusinessObjects.Enterprise.OcaFramework;

namespace BusinessObjects.Enterprise.Ras21
{
	/// <summary>
	/// Exception raised when the connection to the report application server fails.
	/// </summary>

	public class RASConnectionException: RASException
	{
	    //----------------------------------------------
		/// <summary>
		/// Constructor
        /// </summary>
		internal RASConnectionException( int nErrorCode,
                                         String message,
                                         String rootCause,
                                         String debugString )
			                               : base (nErrorCode, message, rootCause, debugString)
		{
		}

	    //----------------------------------------------
		/// <summary>
		/// Constructor
        /// </summary>
		internal RASConnectionException( int nErrorCode,
                                         String message,
                                         String rootCause,
                                         String debugString,
						           		 System.Exception ex )
										 : base (nErrorCode, message, rootCause, debugString, ex)
		{
		}
	}
}
