/*
 * Carries a table name and a key as public fields for COM clients; both start null and are
 * assigned directly by callers.
 */
using System;

using System.Runtime.InteropServices;

namespace B1CRBridge
{
    [Guid("7299B129-C5DC-49eb-8609-43E9EDED5E93")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId(("B1CRBridge.LinkButtonInfo"))]
    public class LinkButtonInfo
    {
        public String table;
        public String key;

        public LinkButtonInfo()
        {
            // does nothing!
        }
    }
}
