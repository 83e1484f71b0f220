using System;

using SAP.Reporting;

namespace SAP.Reporting.Exceptions
{
	/// <summary>
	/// Summary description for ReportingException.
	/// </summary>
	[Serializable]
	public abstract class ReportingException : ApplicationException
	{

		protected ReportingException ()
		{
		}


		/// <summary>
		/// Create a new exception with the passed in message and trace the exception
		/// </summary>
		
		protected ReportingException (string Message)
			: base (Message)
		{
			// Tracing happens in the constructor, so every exception built with a message is
			// logged even if it is never thrown.
			Utils.TraceError (this.ToString (), FindMethod());
		}

		/// <summary>
		/// Create a new exception with the passed in message and a reference to another exception, 
		/// and trace the exception
		/// </summary>
		protected ReportingException(string Message, Exception e)
			: base(Message, e)
		{
			Utils.TraceError (this.ToString (), FindMethod());
		}
		
	
		/// <summary>
		/// Find the callers methodname and the class it's residing in 
		/// </summary>
		protected string FindMethod()
		{
			System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(2,true);
			System.Reflection.MethodBase methodBase = null;
			for (int i=0; i < stackTrace.FrameCount; i++)
			{
				methodBase = stackTrace.GetFrame(i).GetMethod();
				if (!methodBase.ReflectedType.IsSubclassOf(typeof(Exception)))
					break;
			}
			// Falls back to the last frame inspected if every frame belongs to an exception type.
			return (methodBase != null) ? methodBase.ReflectedType.Name + "::" + methodBase.Name : "<Unknown>";
		}
	}


	/// <summary>
	/// Exception that contains information used when testing a SQL Parser implementation.
	/// </summary>
	[Serializable]
	public class SQLParserTestException : ApplicationException
	{
		private string m_originalStatement;
		private string m_statementAfterParsing;
	
		/// <summary>
		/// This is the executed Sql Statement (if any)
		/// </summary>
		public string OriginalStatement
		{
			get
			{
				return m_originalStatement;
			}
		}

		/// <summary>
		/// This is the Sql Statement that was parsed (if any)
		/// </summary>
		public string StatementAfterParsing
		{
			get
			{
				return m_statementAfterParsing;
			}
		}

		public SQLParserTestException (string message, Exception originalException, string originalStatement, string statementAfterParsing)
			: base (message, originalException)
		{
			m_originalStatement = originalStatement;
			m_statementAfterParsing = statementAfterParsing;
		}

		public SQLParserTestException (string message, string originalStatement, string statementAfterParsing)
			: base (message)
		{
			m_originalStatement = originalStatement;
			m_statementAfterParsing = statementAfterParsing;
		}

	}
}
