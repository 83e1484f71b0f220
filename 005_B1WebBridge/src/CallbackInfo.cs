/*
 * COM-visible data holder with a type code and two optional strings, both null until assigned.
 */
using System;
using System.Runtime.InteropServices;

namespace B1WebBridge
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("B1WebBridge.CallbackInfo")]
    [Guid("E3F290E7-CF26-4a3b-8321-4723DBA68177")]
    public class CallbackInfo
    {
        public int type;
        public string string1 = null;
        public string string2 = null;
    }
}
