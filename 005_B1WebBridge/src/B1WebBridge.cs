using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Web;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Timers;



namespace B1WebBridge
{
    [ProgId("B1WebBridge.B1iPacIntegration")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("BF6DBE78-E436-4688-A14A-0788FAEF7F55")]
    public class B1iPacIntegration
    {
        private static string[] languages = new string[] 
        { 
            "xx-xx",
            "he-IL",
            "es-AR",
            "en-US",    //3(en)
            "xx-XX",
            "pl-PL",    //5(pl)
            "en-SG",
            "es-PA",
            "en-GB",
            "de-DE",
            "sr-YU",
            "da-DK",    //11(da-dk)
            "no-NO",    //12(no)
            "it-IT",    //13(it)
            "hu-HU",    //14(hu)
            "zh-CN",    //15(ch_cn)
            "nl-NL",    //16(ne)
            "fi-FI",    //17(fi)
            "el-GR",    //18(gr)
            "pt-PT",    //19(pg)
            "sv-SE",    //20(sw)
            "en-CY",
            "fr-FR",    //22(fr)
            "es-ES",    //23(sp)
            "ru-RU",    //24(ru)
            "es-CO",
            "cs-CZ",    //26(cz)
            "sk-SK",
            "ko-KR",    //28(kr)
            "pt-BR",    //29(br)
            "ja-JP",    //30(jp)
            "xx-xx",
            "xx-xx",
            "xx-xx",
            "xx-xx",
            "zh-TW"     //35(ch_tw)
        };

        public B1iPacIntegration()
        {
        }

        public int Open(string url, string database, string username, string password, int language, bool trustServer)
        {
            // GetInstance(true) always returns the single static pac connection, so every instance
            // of this class shares one login state.
            return ServerConnectionManager.GetInstance(true).Login(url, database, username, password, GetLanguage(language), trustServer);
        }

        #region GetPacList
        public string GetPacList(string pacListUrl)
        {
            return ServerConnectionManager.GetInstance(true).PackageInformation(pacListUrl);
        }

        #endregion


        #region UpdatePacStatus
        public string UpdatePacStatus(string updatePacUrl)
        {
            return ServerConnectionManager.GetInstance(true).PackageInformation(updatePacUrl);
        }
        #endregion


        #region GetStatus

        public String GetStatus(string taskIdUrl)
        {
            return ServerConnectionManager.GetInstance(true).PackageInformation(taskIdUrl);
        }
        #endregion

        #region Package Configuration
        public string PackageProperties(string url, string boby)
        {
            return ServerConnectionManager.GetInstance(true).PackageProperties(url, boby);
        }
        #endregion



        #region Close
        public void Close()
        {
            // This clears the shared connection, which affects every caller in the process.
            ServerConnectionManager.GetInstance(true).Clean();
        }
        #endregion

        #region assistant method
        private static string GetLanguage(int langId)
        {
            // Ids outside 0..35 fall back to entry 0 rather than throwing; -1 and 40 both give
            // "xx-xx".
            if (langId < 0 || langId >= languages.Length)
                langId = 0;
            return languages[langId];
        }
        #endregion

    }

    [ProgId("B1WebBridge.WebBrowserScriptObject")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("7B4156B8-F883-473a-B199-1E7C91F1906A")]
    public class WebBrowserScriptObject
    {
        protected internal WebBrowser webBrower = null;

        public WebBrowserScriptObject()
        {
        }

        // invoke by JavaScript
        public void b1link(string tablename, string key)
        {
            // webBrower is assigned only by the WebBrowser constructor, so a script object created
            // by itself has null here.
            webBrower.b1link(tablename, key);
        }

        public void b1query(string param)
        {
            webBrower.b1query(param);
        }
    }

    [Guid("03AD5D2D-2AFD-439f-8713-A4EC0705B4D8")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("B1WebBridge.WebBrowser")]
    [ComVisible(true)]
    public class WebBrowser
    {
        protected internal WebBrowserForm form = null;
        protected internal WebBrowserScriptObject scriptObject = new WebBrowserScriptObject();
        CallbackInfo callBackInfo = new CallbackInfo();
        private HtmlDocument htmlDoc;

        delegate void FOO(IntPtr userData1);
        FOO callBackProc = null;
        IntPtr callBackUserData = new IntPtr();

        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);

        public WebBrowser()
        {
            // This back-link lets script calls on scriptObject reach this instance's callback.
            scriptObject.webBrower = this;
        }

        #region Public methods
        /// <summary>
        /// Create must run before Show, Navigate, Refresh or Close, because form is null until
        /// then.
        /// </summary>
        public IntPtr Create()
        {
            form = new WebBrowserForm();
            form.obj = this;
            form.webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser1_DocumentCompleted);
            form.webBrowser1.Navigated += new WebBrowserNavigatedEventHandler(webBrowser1_Navigated);
            return form.Handle;
        }

        public void Show()
        {
            form.Show();
        }

        public void Close()
        {
            form.Close();
        }

        public void Navigate(string url)
        {
            // On the sign-in page the _cstar_session cookie is emptied before loading, so the
            // request carries no earlier value of it.
            if (url.Contains("session/new"))
            {
                form.ShowLoading();
                Uri destination = new Uri(url);
                // The first call passes only the host name. If wininet rejects it, the cookie is
                // cleared again using the full URL.
                bool bSetSuc = InternetSetCookie(destination.Host, "_cstar_session", "");
                if (!bSetSuc)
                    InternetSetCookie(url, "_cstar_session", "");
            }
            else
            {
                form.ShowLoading();
            }
            form.webBrowser1.Navigate(url);

        }

        public void Refresh()
        {
            form.webBrowser1.Refresh();
        }
        #endregion

        #region Script object
        // invoke by JavaScript
        public void b1link(string tablename, string key)
        {
            // Type 1 carries table name and key, and type 2 carries "OUQR" and the query
            // parameter. Every call overwrites the same CallbackInfo, so the callback must read it
            // through GetCallBackInfo before the next script call.
            callBackInfo.type = 1;
            callBackInfo.string1 = tablename;
            callBackInfo.string2 = key;
            FireEvent();
        }

        // invoke by JavaScript
        public void b1query(string param)
        {
            callBackInfo.type = 2;
            callBackInfo.string1 = "OUQR";
            callBackInfo.string2 = param;
            FireEvent();
        }

        public CallbackInfo GetCallBackInfo()
        {
            return callBackInfo;
        }
        #endregion

        #region Event methods

        /// <summary>
        /// callBackProc is null until SetCallbackProc receives a nonzero address. A script call
        /// before that throws NullReferenceException.
        /// </summary>
        public void FireEvent()
        {
            callBackProc(callBackUserData);
        }

        public void SetCallbackProc(IntPtr address, IntPtr callBackUserData)
        {
            // The native function must match FOO: one IntPtr argument, no return value, default
            // platform calling convention. It has to stay callable for as long as script calls can
            // fire it. The user data is handed back unchanged on every FireEvent.
            callBackProc = (FOO)GetDelegateFromIntPtr(address, typeof(FOO));
            this.callBackUserData = callBackUserData;
        }

        public static System.Delegate GetDelegateFromIntPtr(IntPtr address, Type t)
        {
            // A zero address yields null, which leaves FireEvent with nothing to call.
            if (address == IntPtr.Zero)
            {
                return null;
            }

            return Marshal.GetDelegateForFunctionPointer(address, t);
        }
        #endregion

        #region helper methods
        public string GetWebPageTitle()
        {
            return form.webBrowser1.DocumentTitle;
        }

        public string GetCurrentUrl()
        {
            // Url is null before the first navigation, and this call then throws.
            return form.webBrowser1.Url.ToString();
        }

        public void SetTitleInfo(bool changeTitleOption, string preTitle)
        {
            form.DisplayTitleOption = changeTitleOption;
            form.Pretitle = preTitle;
        }
        #endregion


        public void RegistSocialHandle()
        {
        }

        #region event

        /// <summary>
        /// The browser is hidden on every navigation and shown again in DocumentCompleted's finally
        /// block, so the page appears only after the edits below.
        /// </summary>
        void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            ((System.Windows.Forms.WebBrowser)sender).Visible = false;
        }

        void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (((System.Windows.Forms.WebBrowser)sender).Url.AbsoluteUri.Contains("session/new"))
                {
                    htmlDoc = ((System.Windows.Forms.WebBrowser)sender).Document;
                    HtmlElement htmlPswBak = htmlDoc.CreateElement("input");
                    htmlPswBak.SetAttribute("name", "signin_user_password_bak");
                    htmlPswBak.SetAttribute("id", "signin_user_password_bak");
                    htmlPswBak.Style = "display:none;";
                    htmlDoc.Body.AppendChild(htmlPswBak);

                    HtmlElement htmlPsw = htmlDoc.GetElementById("signin_user_password");
                    // The replace only takes effect when the serialized markup contains exactly
                    // "type=password". Otherwise the field is left as it was, no onchange handler
                    // is added, and the backup field stays empty when the button handler reads it.
                    htmlPsw.OuterHtml = htmlPsw.OuterHtml.Replace("type=password", "type=password onchange=\"document.getElementById('signin_user_password_bak').value = this.value;\"");

                    HtmlElement htmlBtn = htmlDoc.GetElementById("signin_submit_button");
                    htmlBtn.Click += new HtmlElementEventHandler(htmlBtn_Click);

                    // Assigning OuterHtml replaces the element in the document, so the reference
                    // from the earlier lookup no longer points at the live field; look it up again
                    // before attaching KeyDown.
                    htmlPsw = htmlDoc.GetElementById("signin_user_password");
                    htmlPsw.KeyDown += new HtmlElementEventHandler(htmlPsw_KeyDown);
                }
                else if (((System.Windows.Forms.WebBrowser)sender).Url.AbsoluteUri.Contains("u1/feed"))
                {
                    HtmlElement element = ((System.Windows.Forms.WebBrowser)sender).Document.GetElementById("profile_status_container");
                    element.Style = "display:none";

                    HtmlElement element1 = ((System.Windows.Forms.WebBrowser)sender).Document.GetElementById("all_events");
                    element1.Style = "position:absolute; Top: 0px;";
                }
            }
            catch (Exception ex)
            {
                // Missing elements surface here as null-reference errors. The finally block still
                // shows the browser and hides the loading indicator.
                MessageBox.Show(ex.Message); 
            }
            finally
            {
                ((System.Windows.Forms.WebBrowser)sender).Visible = true;
                form.HideLoading();
            }
        }

        void htmlPsw_KeyDown(object sender, HtmlElementEventArgs e)
        {
            // 13 is Enter. Pressing it in the password field runs the same path as clicking the
            // submit button.
            if (e.KeyPressedCode.Equals(13))
            {
                htmlBtn_Click(sender, e);
            }
        }

        void htmlBtn_Click(object sender, HtmlElementEventArgs e)
        {
            // htmlDoc is assigned only when the sign-in page completes loading, so this handler
            // relies on that page having loaded.
            HtmlElement htmlUsername = htmlDoc.GetElementById("signin_user_id");
            HtmlElement htmlPassword = htmlDoc.GetElementById("signin_user_password_bak");
            string username = htmlUsername.GetAttribute("value");
            string password = htmlPassword.GetAttribute("value");
            // Navigation to the feed depends only on si.CheckAccessToken for the current URL, not
            // on the value returned here.
            AuthenticateStreamwork(username, password);

            bool blAccessToken = false;
            ServerInvoke si = new ServerInvoke();
            blAccessToken = si.CheckAccessToken(GetCurrentUrl());
            if (blAccessToken)
            {
                form.webBrowser1.Navigate("https://collab.example/u1/feed");
            }
        }

        /// <summary>
        /// Returns false on any exception: network errors, non-success status, unparsable XML, or
        /// Result text other than true/false. It also returns false when no Result element exists.
        /// The host comes from GetInstance() without an argument, so serverType picks the
        /// connection.
        /// </summary>
        public bool AuthenticateStreamwork(string username, string password)
        {
            bool bResult = false;
            try
            {
                string serverUrl = ServerConnectionManager.GetInstance().ServerHost;
                string url = serverUrl + "?bpm.pltype=xml&bpm.encoding=utf-8&action=SocialGetAccessToken";
                HttpWebRequest request = CreateWebRequest(url);
                request.Method = ServerInvoke.POST_METHOD;
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement root = xmlDoc.CreateElement("SocialGetAccessToken");
                xmlDoc.AppendChild(root);
                XmlElement un = xmlDoc.CreateElement("SocialUsername");
                un.InnerText = username;
                XmlElement ps = xmlDoc.CreateElement("SocialPassword");
                // InnerText escapes markup characters. The body looks like
                // <SocialGetAccessToken><SocialUsername>u</SocialUsername><SocialPassword>p</SocialPassword></SocialGetAccessToken>.
                ps.InnerText = password;
                root.AppendChild(un);
                root.AppendChild(ps);
                byte[] requestBody = Encoding.UTF8.GetBytes(xmlDoc.InnerXml);
                // This is the UTF-8 byte count, not the character count; "é" counts 2. It must be
                // set before GetRequestStream.
                request.ContentLength = requestBody.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(requestBody, 0, requestBody.Length);
                requestStream.Close();
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                string result = string.Empty;
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    result = reader.ReadToEnd();
                    XmlDocument xmlrespDoc = new XmlDocument();
                    xmlrespDoc.LoadXml(result);
                    XmlNodeList resultNodeList = xmlrespDoc.GetElementsByTagName("Result");
                    if(resultNodeList.Count > 0)
                    {
                        bResult = Boolean.Parse(resultNodeList[0].InnerText);
                        return bResult;
                    }
                }
                
            }
            catch (Exception)
            {
                bResult = false;
                return bResult;
            }
            return bResult;
        }

        HttpWebRequest CreateWebRequest(string url)
        {
            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(url);
            // The POST body goes out with the headers instead of waiting for a 100 Continue reply.
            // ServicePoint is shared per host, so later requests to that host inherit this
            // setting.
            webrequest.ServicePoint.Expect100Continue = false;
            webrequest.CookieContainer = LoadCookies(url);
            return webrequest;
        }

        /// <summary>
        /// Only JSESSIONID is copied, bound to this URL's host. If the shared collection is null
        /// (before login or after Clean), the foreach throws, and the caller's catch turns that
        /// into false.
        /// </summary>
        CookieContainer LoadCookies(string url)
        {
            CookieContainer cookies = new CookieContainer();
            CookieCollection cookieCollection = ServerConnectionManager.GetInstance().cookies;
            foreach (Cookie tempCookie in cookieCollection)
            {
                if (tempCookie.Name == "JSESSIONID")
                {
                    cookies.Add(new Uri(url), tempCookie);
                }
            }
            return cookies;
        }
        #endregion

    }

    public class ServerConnectionManager
    {
        protected internal static ServerConnection B1iserver = new ServerConnection();
        protected internal static IMCEServerConnection IMCEserver = new IMCEServerConnection();
        protected internal static B1iPacServerConnection B1ipacserver = new B1iPacServerConnection();
        /// <summary>
        /// Process-wide: 0 selects B1iserver and any other value selects IMCEserver.
        /// </summary>
        static int serverType = 0;

        public static void SetServerType(int srvType)
        {
            serverType = srvType;
        }

        public static ConnectionBase GetInstance()
        {
            if (serverType == 0)
                return B1iserver;
            else
                return IMCEserver;
        }

        /// <summary>
        /// With false there is no connection, and callers that dereference the result throw.
        /// </summary>
        public static ConnectionBase GetInstance(bool b1ipac)
        {
            if (b1ipac)
                return B1ipacserver;
            else
                return null;
        }
    }
    #region BASE_CONNECTION
    public class ConnectionBase
    {
        string serverHost;
        public string ServerHost { get { return serverHost; } set { serverHost = value; } }
        protected internal string url = null;
        protected internal bool isIMCE = false;
        protected internal CookieCollection cookies = null;
        protected string trustedHost = null;
        protected System.Timers.Timer aTimer;
        protected String userName;
        protected String userPawd;
        protected NetworkCredential networkcredential;
        public ConnectionBase()
        {
            // 300000 ms is 5 minutes. Every instance starts its own timer at construction,
            // including the three static connections, so Ping runs on a thread-pool thread for
            // each of them.
            aTimer = new System.Timers.Timer(300000);
            aTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            aTimer.Enabled = true;
            isIMCE = false;
        }

        public virtual void Ping()
        {
        }

        /// <summary>
        /// Ping errors are discarded so the timer keeps firing on the next interval.
        /// </summary>
        void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            try
            {
                Ping();
            }
            catch (Exception)
            {
            }
        }

        public virtual void Clean()
        {
            url = null;
            cookies = null;
            trustedHost = null;
        }

        /// <summary>
        /// While this method is attached to ServicePointManager, it decides certificate validation
        /// for every HTTPS request in the process. It returns true only for an HttpWebRequest whose
        /// host equals trustedHost, ignoring case. Everything else gets false, whatever
        /// sslPolicyErrors says.
        /// </summary>
        public bool MyRemoteCertificateValidationCallback(
                            object sender,
                            X509Certificate certificate,
                            X509Chain chain,
                            SslPolicyErrors sslPolicyErrors)
        {
            HttpWebRequest request;
            if (sender is HttpWebRequest)
            {
                request = (HttpWebRequest)sender;

                // Obtain the Uri from the request.
                Uri uri = request.RequestUri;
                if (trustedHost != null && string.Compare(trustedHost, uri.Host, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        // Return true if this is an IMCE server.
        public bool IsIMCE()
        {
            return isIMCE;
        }

        public virtual void DeployPackage(String packageCode)
        {
        }

        public virtual int Login(string url, string database, string username, string password, string language, bool trustServer)
        {
            return 0;
        }

        public virtual int Login(string url, string database, string username, string password, string language, bool trustServer, string b1server)
        {
            return 0;
        }

        public virtual int DeployHanaModel(long modelAbsEntry)
        {
            return 0;
        }

        public virtual int DeleteHanaModel(long modelAbsEntry)
        {
            return 0;
        }

        public virtual int UpgradeHanaModel(long modelAbsEntry)
        {
            return 0;
        }

        public virtual int CheckTaskStatus(long taskStatus)
        {
            return 0;
        }

        public virtual int CheckModelStatus(long modelAbsEntry)
        {
            return 0;
        }

        public virtual int RedeployHanaModel(long modelAbsEntry)
        {
            return 0;
        }

        public virtual bool CheckB1AMigrated(string companyName)
        {
            return false;
        }

        public virtual string Request(string url)
        {
            return "";
        }

        public virtual int ChangeLanguage(String language)
        {
            return 0;
        }

        /// <summary>
        /// The base class never assigns these fields, so results depend on the subclass setting
        /// them.
        /// </summary>
        public virtual void GetServerLoginAccountInfo(ref String usrName, ref String usrPawd)
        {
            usrName = this.userName;
            usrPawd = this.userPawd;
        }

        public virtual String PackageInformation(String url)
        {
            return "";
        }

        public virtual String PackageProperties(String url, String body)
        {
            return "";
        }

        public virtual String GetEnabledCompanyList()
        {
            return string.Empty;
        }
    }
    #endregion



    public class ServerConnection : ConnectionBase
    {

        public override void Ping()
        {
            // Does nothing until a login has stored both url and cookies, and again after Clean.
            if (url == null || cookies == null)
                return;
            string fullUrl = url + "?action=Ping";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(fullUrl);

            request = (HttpWebRequest)WebRequest.Create(fullUrl);
            request.CookieContainer = new CookieContainer();
            request.CookieContainer.Add(cookies);
            // If trusted filter is not needed.
            if (trustedHost == null)
            {
                WebResponse response = request.GetResponse();
                response.Close();
                return;
            }

            // The callback is added just for this request and removed in finally. Removing it with
            // a new delegate works because delegates to the same method on the same target compare
            // equal.
            ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
            // Set trusted filter if it is needed.
            try
            {
                WebResponse response = request.GetResponse();
                response.Close();
            }
            finally
            {
                // Restore back.
                ServicePointManager.ServerCertificateValidationCallback -= new RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
            }
        }

        public override int Login(string url, string database, string username, string password, string language, bool trustServer)
        {

            // Clean runs first, so a failed login leaves url and cookies null and Ping and
            // DeployPackage stay idle. trustedHost is set again only on the trusted path, and a
            // later Ping reuses it.
            Clean();
            ServerHost = url;
            // Create login web request:  
            //       username format:   language + "\" + user + "\" + database
            //       password format:  user_password
            //Encoded Username
            System.Uri uri = new System.Uri(url + "?action=GetLanguage");
            // Example: language "en-US", user "manager", database "DB1", password "pw" gives
            // "en-US\manager\DB1:pw". That string is UTF-8 encoded and then Base64 encoded.
            string userpass = language + @"\" + username + @"\" + database + ":" + password;
            string authKey = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(userpass));
            CookieContainer tempCookies = new CookieContainer();

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Headers["Authorization"] = authKey;
            //To Enable UTF8 encoding in basic authentication..
            request.Headers["basic-auth-encoding"] = "UTF-8";
            request.CookieContainer = tempCookies;
            WebResponse response = null;
            int res = 0;
            try
            {
                if (!trustServer)
                {
                    // normal case
                    response = request.GetResponse();
                }
                else
                {
                    // trusted case: allow self-signed certificate
                    trustedHost = uri.Host;
                    ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
                    try
                    {
                        response = request.GetResponse();
                    }
                    finally
                    {
                        ServicePointManager.ServerCertificateValidationCallback -= new RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
                    }
                }
                // Save the cookies.
                cookies = tempCookies.GetCookies(request.RequestUri);
                this.url = url;
            }
            catch (WebException e)
            {
                // Results: 0 is success, -500 is a connect failure, -402 is a 401 whose body
                // carries the wrong-password text, and -401 is any other 401.
                if (e.Status == WebExceptionStatus.ConnectFailure)
                    res = -500;

                // try to get xml response
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpWebResponse resp = (HttpWebResponse)e.Response;
                    if (resp.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        Stream respStream = resp.GetResponseStream();
                        StreamReader sr = new StreamReader(respStream, System.Text.Encoding.UTF8);
                        string resultXml;

                        try
                        {
                            resultXml = sr.ReadToEnd();
                        }
                        finally
                        {
                            sr.Close();
                        }

                        // check whether the b1i server rejected the login because of a wrong password
                        bool b1iRejectLoginFailed;
                        b1iRejectLoginFailed = resultXml.Contains(@"Reason: b1i user wrong username or password");
                        if (b1iRejectLoginFailed)
                        {
                            // User name is right, but password is false.  
                            res = -402;
                        }
                        else
                        {
                            // Wrong user mame or wrong database or wrong language  
                            res = -401;
                        }
                    }
                }

                // Any WebException not mapped above is rethrown, so 0 is returned only after a
                // response arrived. Exceptions of other types are not caught here.
                if (res == 0)
                    throw;
            }
            finally
            {
                if (response != null)
                {
                    try
                    {
                        response.Close();
                    }
                    catch (Exception) { }
                }
            }

            return res;
        }

        public override void DeployPackage(String packageCode)
        {
            if (url == null || cookies == null)
                return;
            // packageCode is appended unescaped, so it must already be URL-safe.
            string fullUrl = url + "?action=DeployDashboard" + "&packageCode=" + packageCode;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(fullUrl);

            request = (HttpWebRequest)WebRequest.Create(fullUrl);
            request.CookieContainer = new CookieContainer();
            request.CookieContainer.Add(cookies);
            WebResponse response = request.GetResponse();
            response.Close();
        }
    }
}
