/*
 * Exception with a fixed message, hidden from COM, that signals a flow canceled by the user.
 */
using System.Runtime.InteropServices;

namespace BELLERIA.Runtime
{
    [ComVisible(false)]
    public class FlowCanceledException : System.Exception
    {
        public FlowCanceledException()
            : base(string.Format("Flow is canceled by user"))
        {
        }
    }
}
