using System;
using System.Runtime.InteropServices;
using B1WebBridge;

namespace Host
{
    // The ERP client's part for 005: Host webbridge <port>. Starts the integration-server stand-in on
    // 127.0.0.1:<port>, logs on to its package service with a good and a wrong password, lists and
    // configures packages, logs on to the other server kind and lists its companies, and lets a page's
    // b1link call reach a callback registered as the client does.
    static class WebBridgeHost
    {
        delegate void Callback(IntPtr userData);

        public static int Run(string[] args)
        {
            using (var server = new IntegrationServer.Server(int.Parse(args[1]), "SBODEMO", "manager", "1234"))
            {
                server.Packages["p1"] = "inactive";
                server.Companies.Add("SBODEMO");
                var pac = new B1iPacIntegration();
                Console.WriteLine("open, wrong password: " + pac.Open(server.Url, "SBODEMO", "manager", "bad", 3, false));
                Console.WriteLine("open: " + pac.Open(server.Url, "SBODEMO", "manager", "1234", 3, false));
                Console.WriteLine("packages: " + pac.GetPacList(server.Url + "?b1action=getPacList"));
                Console.WriteLine("properties: " + pac.PackageProperties(server.Url + "?b1action=setProperties&id=p1", "<prop name=\"x\">1</prop>"));
                pac.Close();

                var conn = new WebServerConnection();
                conn.SetConnectionType(1);
                Console.WriteLine("server open: " + conn.Open(server.OtherUrl, "SBODEMO", "manager", "1234", 3, false));
                Console.WriteLine("companies: " + conn.GetEnabledCompanyList());
                conn.Close();
            }

            var browser = new WebBrowser();
            Callback callback = data => Console.WriteLine("callback: {0} {1} {2} (user data {3})",
                browser.GetCallBackInfo().type, browser.GetCallBackInfo().string1, browser.GetCallBackInfo().string2, data);
            // The client hands in a native function pointer; here a delegate of the same shape stands in.
            Type shape = typeof(WebBrowser).GetNestedType("FOO", System.Reflection.BindingFlags.NonPublic);
            Delegate native = Delegate.CreateDelegate(shape, callback.Target, callback.Method);
            browser.SetCallbackProc(Marshal.GetFunctionPointerForDelegate(native), new IntPtr(7));
            // The page's window.external is the browser's own script object.
            var script = (WebBrowserScriptObject)typeof(WebBrowser).GetField("scriptObject", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(browser);
            script.b1link("OCRD", "C20000");
            GC.KeepAlive(native);
            return 0;
        }

    }
}
