/*
 * A ReportingException subtype carrying a message, optionally with the inner exception behind the
 * failure.
 */
using System;

namespace SAP.Reporting.Exceptions
{
    [Serializable()]
    public class TempFileAccessException : ReportingException
    {
        public TempFileAccessException(string Message)
            : base(Message) { }

        public TempFileAccessException(string Message, System.Exception e)
            : base(Message, e) { }
    }
}
