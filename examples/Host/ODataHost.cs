using System;
using B1Script.ODataWrapper;
using OData;

namespace Host
{
    // The script engine's part for 017: Host odata. Creates a context, logs in, creates an object and
    // disposes them, printing the native blocks alive at each step.
    static class ODataHost
    {
        public static unsafe int Run(string[] args)
        {
            using (var context = new ODataContext())
            using (var sso = new SSOloginwrapper())
            using (ODataContext session = sso.LogIn())
            using (var obj = new ODataObj())
            {
                Console.WriteLine("logged on: {0}, session {1}, native blocks: {2}",
                    session.getCurrentODataContext()->loggedOn, session.getCurrentODataContext()->session, NativeHeap.Live);
            }
            Console.WriteLine("native blocks after dispose: " + NativeHeap.Live);
            return 0;
        }
    }
}
