/*
 * Carries an error code, a message that is a composite format string, and its format arguments.
 * ErrorStatus adds the exception that caused the error.
 */
using System;
using System.Collections;

namespace BELLERIA.Runtime.LegacyBFP
{
    public class Status
    {
        private string strCode;
        private ArrayList alArguments = null;
        private string strMessage = null;
        public string Code
        {
            get
            {
                return strCode;
            }
            set
            {
                strCode = value;
            }
        }

        public ArrayList Arguments { get { return alArguments; } }

        public string Message
        {
            get
            {
                return strMessage;
            }
            set
            {
                this.strMessage = value;
            }
        }
        public Status()
        {
            // The argument list always exists after construction; callers fill it through the
            // getter-only Arguments property.
            alArguments = new ArrayList();
        }
        /// <summary>
        /// Formats Message with Arguments. For example, "Invalid file format {0}" with argument
        /// "CSV" gives "Invalid file format CSV". Literal braces in Message must be doubled, and a
        /// null Message makes string.Format throw.
        /// </summary>
        public string ToString()
        {
            string msg = string.Empty;
            msg = string.Format(strMessage, alArguments.ToArray() );
            return msg;
        }
    }
    public class ErrorStatus : Status
    {
        private Exception exception = null;
        public Exception InnerException { get { return exception; } }
        public ErrorStatus() : base() { exception = null; }
        public ErrorStatus(Exception e)
            : base()
        {
            exception = e;
        }
    }
}
