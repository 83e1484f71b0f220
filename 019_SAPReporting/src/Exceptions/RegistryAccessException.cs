/*
 * A ReportingException subtype carrying a message, optionally with the inner exception that caused
 * it.
 */
using System;

namespace SAP.Reporting.Exceptions
{
    [Serializable()]
    public class RegistryAccessException : ReportingException
    {
        public RegistryAccessException(string Message)
			: base(Message) { }

		public RegistryAccessException(string Message, System.Exception e)
			: base(Message, e) { }
	}
}
