/*
 * A ReportingException subtype that carries a message, an inner exception, or both.
 */
using System;

namespace SAP.Reporting.Exceptions
{
    [Serializable()]
    public class RuntimeException : ReportingException
    {
        /// <summary>
        /// Copies e.Message, so e must be non-null.
        /// </summary>
        public RuntimeException(System.Exception e)
            : base(e.Message, e) { }

        public RuntimeException(string Message)
            : base(Message) { }

        public RuntimeException(string Message, System.Exception e)
            : base(Message, e) { }
    }
}
