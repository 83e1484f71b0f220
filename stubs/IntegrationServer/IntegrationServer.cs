// Stand-in for the integration server the web bridge talks to, which can't be had here: a small
// HTTP server on 127.0.0.1 that answers the bridge's calls from its own data. It knows one
// database, user and password; it keeps a package list, package properties, companies and model
// tasks. Both kinds of server the bridge speaks to are served: the package service (Basic
// authentication, ?b1action=...), the integration server (?action=...) and the other kind under
// /IMCC (form login at /IMCC/gate, company list, model manager).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

namespace IntegrationServer
{
    public class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _database, _user, _password;
        private int _sessions;
        private int _tasks;

        public readonly Dictionary<string, string> Packages = new Dictionary<string, string>();
        public readonly Dictionary<string, string> Properties = new Dictionary<string, string>();
        public readonly List<string> Companies = new List<string>();
        public readonly List<string> ModelCalls = new List<string>();
        public string Language { get; private set; }

        public Server(int port, string database, string user, string password)
        {
            _database = database;
            _user = user;
            _password = password;
            Port = port;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port + "/B1iXcellerator/exec/ipo"; } }
        public string OtherUrl { get { return "http://127.0.0.1:" + Port + "/IMCC/B1iXcellerator/exec/ipo"; } }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                try { Answer(context.Request, context.Response); }
                catch (Exception ex) { Reply(context.Response, 500, ex.Message); }
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            string b1action = request.QueryString["b1action"];
            string action = request.QueryString["action"];

            if (path == "/IMCC/gate" && request.HttpMethod == "POST") { Gate(request, response); return; }
            if (path == "/IMCC/gate") { Language = request.QueryString["login.language"]; Reply(response, 200, ""); return; }
            if (b1action != null || action == "GetLanguage")
            {
                string language = Authorized(request, response);
                if (language == null) return;
                if (action == "GetLanguage")
                {
                    Language = language;
                    response.SetCookie(new Cookie("JSESSIONID", NewSession(), "/"));
                    Reply(response, 200, "<language>" + language + "</language>");
                    return;
                }
            }
            if (b1action == "getPacList") { Reply(response, 200, PackageList()); return; }
            if (b1action == "updatePac")
            {
                Packages[request.QueryString["id"]] = request.QueryString["status"];
                Reply(response, 200, PackageList());
                return;
            }
            if (b1action == "getStatus") { Reply(response, 200, "<status task=\"" + request.QueryString["task"] + "\">done</status>"); return; }
            if (b1action == "setProperties" && request.HttpMethod == "POST")
            {
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                Properties[request.QueryString["id"] ?? ""] = body;
                Reply(response, 200, "<result id=\"" + request.QueryString["id"] + "\">" + body + "</result>");
                return;
            }
            if (path == "/IMCC/CompanyService" && action == "listValid" && HasSession(request))
            {
                StringBuilder list = new StringBuilder("<companies>");
                foreach (string c in Companies) list.Append("<company schema=\"" + c + "\"/>");
                Reply(response, 200, list.Append("</companies>").ToString());
                return;
            }
            if (path == "/IMCC/ModelMgr/DeployModels" && HasSession(request))
            {
                ModelCalls.Add(request.QueryString["op"] + " " + request.QueryString["entry"]);
                Reply(response, 200, (++_tasks).ToString());
                return;
            }
            if (action == "Ping" || action == "DeployDashboard") { Reply(response, 200, ""); return; }
            Reply(response, 404, "Not found");
        }

        /// <summary>
        /// The language of a Basic login of "language\user\database", or null when it is refused:
        /// first with the challenge, then with the reason when the password is wrong.
        /// </summary>
        private string Authorized(HttpListenerRequest request, HttpListenerResponse response)
        {
            string header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic "))
            {
                response.AddHeader("WWW-Authenticate", "Basic realm=\"B1i\"");
                Reply(response, 401, "Authentication required");
                return null;
            }
            string decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
            int colon = decoded.IndexOf(':');
            string[] name = decoded.Substring(0, colon).Split('\\');
            string password = decoded.Substring(colon + 1);
            if (name.Length != 3 || name[1] != _user || name[2] != _database)
            {
                Reply(response, 401, "Reason: unknown user or database");
                return null;
            }
            if (password != _password)
            {
                Reply(response, 401, "Reason: b1i user wrong username or password");
                return null;
            }
            return name[0];
        }

        /// <summary>
        /// The form login of the other server kind: status 0 with a session and, encrypted with the
        /// session's key, "user/password" of the server account; status -1 when refused.
        /// </summary>
        private void Gate(HttpListenerRequest request, HttpListenerResponse response)
        {
            var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
            string uname = form["login.uname"] ?? "";
            if (uname != _database + "\\" + _user || form["login.upassword"] != _password)
            {
                response.AddHeader("status", "-1");
                Reply(response, 200, "");
                return;
            }
            Language = form["login.language"];
            string session = NewSession();
            response.AddHeader("Set-Cookie", "JSESSIONID=" + session + "; Path=/");
            response.AddHeader("status", "0");
            Reply(response, 200, Encrypt(_user + "/" + _password, SessionKey(session)));
        }

        private string NewSession()
        {
            return "S" + Interlocked.Increment(ref _sessions).ToString("D8");
        }

        private static bool HasSession(HttpListenerRequest request)
        {
            return request.Cookies["JSESSIONID"] != null;
        }

        /// <summary>The session's key: its MD5 spread over 24 bytes, as the bridge derives it.</summary>
        private static byte[] SessionKey(string session)
        {
            byte[] md5 = MD5.Create().ComputeHash(Encoding.Default.GetBytes(session));
            byte[] key = new byte[24];
            for (int i = 0; i < md5.Length; i++)
            {
                key[i] ^= (byte)(md5[i] ^ 0x5C);
                key[23 - i] ^= md5[i];
            }
            return key;
        }

        private static string Encrypt(string text, byte[] key)
        {
            using (TripleDES des = new TripleDESCryptoServiceProvider { Key = key, IV = new byte[8], Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
            {
                byte[] plain = Encoding.ASCII.GetBytes(text);
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        private string PackageList()
        {
            StringBuilder list = new StringBuilder("<pacList>");
            foreach (KeyValuePair<string, string> p in Packages) list.Append("<pac id=\"" + p.Key + "\" status=\"" + p.Value + "\"/>");
            return list.Append("</pacList>").ToString();
        }

        private static void Reply(HttpListenerResponse response, int status, string body)
        {
            response.StatusCode = status;
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.ContentType = "text/xml; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
