/*
 * Exposes HttpUtility.UrlEncode to COM clients, so script callers can form-encode strings; for
 * example, a space becomes "+".
 */
using System;
using System.Runtime.InteropServices;
using System.Web;

namespace B1WebBridge {
    [Guid("6BC09477-307D-4201-A746-29D7D4B402B7")]
    [ProgId("B1WebBridge.HttpHelper")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class HttpHelper {
        public string UrlEncode(string str) {
            return HttpUtility.UrlEncode(str);
        }
    }
}
