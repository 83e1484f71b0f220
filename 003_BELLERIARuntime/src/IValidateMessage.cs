using System;
using System.Runtime.InteropServices;

namespace BELLERIA.Runtime
{
    /// <summary>
    /// Validate message exposed to COM clients
    /// </summary>
    [Guid("B2B6A2C3-28BB-4288-887F-ADD26337CF35"), ComVisible(true)]
    public interface IValidateMessage
    {
        /// <summary>
        /// Member order sets the COM vtable layout; reordering or inserting methods breaks compiled
        /// COM clients.
        /// </summary>
        string GetText();
        int GetSeverity();
        string GetTreeUID();
        string GetExceptionMessage();
    }
}
