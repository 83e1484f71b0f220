/*
 * Runtime flow error derived from COMException; FlowManager throws it with Errors codes as
 * messages, wrapping any underlying exception.
 */
using System.Runtime.InteropServices;

namespace BELLERIA.Runtime
{
    [ComVisible(false)]
    public class FlowRunTimeException : COMException
    {
        public FlowRunTimeException(string msg)
            : base(msg)
        {
        }

        public FlowRunTimeException(string msg, System.Exception innerException)
            : base(msg, innerException)
        {

        }
    }
}
