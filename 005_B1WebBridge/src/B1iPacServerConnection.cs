/*
 * Authenticates against a B1i PAC endpoint over HTTP(S), then sends GET or POST requests to it and
 * turns authentication and connection failures into negative status codes. Both Login overloads
 * build a NetworkCredential from backslash-joined parts and probe the URL with
 * b1action=getPacList. On success they record url and the response cookies, which
 * PackageInformation and PackageProperties check before sending anything. When trustServer is set,
 * Login remembers the host in trustedHost, and later requests then attach the certificate callback
 * around each GetResponse call. Failures map to -500 (connection failure), -402 (wrong user name
 * or password reason) or -401 (other 401); any other WebException is rethrown.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace B1WebBridge
{
    /// <summary>
    /// Login writes networkcredential, cookies, url and trustedHost, and the two request methods
    /// read them, so a successful Login has to come before any request.
    /// </summary>
    public class B1iPacServerConnection : ConnectionBase
    {
        /**
         * This method is used to login to PAC by hana.
         */
        public override int Login(String url, String database, String username, String password, String language, bool trustServer)
        {
            // If already logged in to another account, close the previous session
            // and reset the class variables to their defaults.
            Clean();
            // ServerHost is set before the probe, so it holds the URL even when login fails;
            // this.url is assigned only after a successful response.
            this.ServerHost = url;

            networkcredential = new NetworkCredential(language + "\\" +
                    username + "\\" + database, password);

            // The query string is concatenated straight onto url, so url is used as a bare path
            // with no query of its own.
            Uri uri = new System.Uri(url + "?b1action=getPacList");

            // A fresh jar collects whatever cookies the server sets on this probe; they are copied
            // into cookies only after the request succeeds.
            CookieContainer cookieJar = new CookieContainer();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Credentials = networkcredential;
            request.CookieContainer = cookieJar;


            WebResponse response = null;
            int code = 0;
            try
            {
                // Without trustServer no callback is attached, so the platform's default
                // certificate validation decides whether the HTTPS request proceeds.
                if (!trustServer)
                {
                    response = request.GetResponse();
                }
                else
                {
                    //set remembered host
                    trustedHost = uri.Host;

                    //attach server certificate callback handler
                    ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
                    // ServerCertificateValidationCallback is process-wide, so the finally block
                    // detaches it even when GetResponse throws; removing a new delegate instance
                    // works because delegates compare equal by target and method.
                    try
                    {
                        response = request.GetResponse();
                    }
                    finally
                    {
                        //detach server certificate callback handler
                        ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
                    }
                }
                // This line runs only after GetResponse succeeded; on any failure neither cookies
                // nor this.url is assigned here.
                cookies = cookieJar.GetCookies(request.RequestUri);
                this.url = url;
            }
            catch (WebException ex)

            {
                // ConnectFailure means the server could not be reached at all; it maps to -500,
                // and the method returns that code instead of throwing.
                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    code = -500;
                }

                // ProtocolError carries the HTTP response in ex.Response; only a 401 is examined
                // further, and any other status leaves code at 0, so it is rethrown below.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpWebResponse res = (HttpWebResponse)ex.Response;
                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        //get reason
                        using (Stream file = res.GetResponseStream())
                        using (StreamReader reader = new StreamReader(file, Encoding.UTF8))
                        {
                            String message = reader.ReadToEnd();
                            // The 401 body is searched for this literal reason text: if it is
                            // present the result is -402, if it is absent the result is -401.
                            bool passwordWrong = message.Contains("Reason: b1i user wrong username or password");
                            if (passwordWrong)
                            {
                                code = -402;
                            }
                            else
                            {
                                code = -401;
                            }
                        }
                    }
                }
                // code is still 0 when the failure matched none of the mapped cases; the bare
                // throw rethrows the original WebException with its stack trace intact.
                if (code == 0)
                {
                    throw;
                }
            }
            finally
            {
                // Login never reads the probe's body; the response is closed only to release the
                // connection, and errors while closing are ignored.
                if (response != null)
                {
                    try
                    {
                        response.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }

            // 0 means success; negative values are the mapped failures set in the catch block.
            return code;
        }

        /**
         * This method is used to login to PAC by hana.
         */
        public override int Login(String url, String database, String username, String password, String language, bool trustServer, String b1server)
        {
            // If already logged in to another account, close the previous session
            // and reset the class variables to their defaults.
            Clean();
            this.ServerHost = url;

            networkcredential = new NetworkCredential(language + "\\" +
                    username + "\\" + database + "\\" + b1server, password);

            Uri uri = new System.Uri(url + "?b1action=getPacList");

            CookieContainer cookieJar = new CookieContainer();
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Credentials = networkcredential;
            request.CookieContainer = cookieJar;


            WebResponse response = null;
            int code = 0;
            try
            {
                if (!trustServer)
                {
                    response = request.GetResponse();
                }
                else
                {
                    //set remembered host
                    trustedHost = uri.Host;

                    //attach server certificate callback handler
                    ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
                    try
                    {
                        response = request.GetResponse();
                    }
                    finally
                    {
                        //detach server certificate callback handler
                        ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
                    }
                }
                // As in the first overload, cookies and this.url are set only on this success
                // path.
                cookies = cookieJar.GetCookies(request.RequestUri);
                this.url = url;
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    code = -500;
                }

                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpWebResponse res = (HttpWebResponse)ex.Response;
                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        //get reason
                        using (Stream file = res.GetResponseStream())
                        using (StreamReader reader = new StreamReader(file, Encoding.UTF8))
                        {
                            String message = reader.ReadToEnd();
                            bool passwordWrong = message.Contains("Reason: b1i user wrong username or password");
                            if (passwordWrong)
                            {
                                code = -402;
                            }
                            else
                            {
                                code = -401;
                            }
                        }
                    }
                }
                // Unmapped failures, for example a 500 status or a timeout, propagate to the
                // caller unchanged.
                if (code == 0)
                {
                    throw;
                }
            }
            finally
            {
                if (response != null)
                {
                    try
                    {
                        response.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }

            return code;
        }

        /// <summary>
        /// Sends a GET to url and returns the body as text. It returns "" when not logged in and
        /// the code as a string such as "-401" for mapped failures; unmapped WebExceptions are
        /// rethrown.
        /// </summary>
        public override string PackageInformation(String url)
        {
            //make a request to B1AS PAC
            String response = ""; //default.
            // this.url and cookies are set only by a successful Login, so this check acts as the
            // logged-in test; a null url argument gets the same empty result.
            if (this.url == null || cookies == null || url == null)
            {    return response; }

            String final_url = url;
            int code = 0;

            // The request uses its own empty cookie jar and authenticates by sending the
            // networkcredential built at Login.
            CookieContainer cookieJar = new CookieContainer();
            HttpWebRequest request = (HttpWebRequest)(WebRequest.Create(final_url));
            request.CookieContainer = cookieJar;
            request.Method = "GET";
            request.Credentials = networkcredential;



            WebResponse b1aresponse = null;
            try
            {
                // Login assigns trustedHost only when trustServer is true, so a non-null value
                // decides whether the certificate callback is attached for this request.
                if (trustedHost == null)
                {
                    b1aresponse = request.GetResponse();
                }
                else
                {
                    //attach server certificate callback handler
                    ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
                    try
                    {
                        b1aresponse = request.GetResponse();
                    }
                    finally
                    {
                        //detach server certificate callback handler
                        ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
                    }
                }
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    code = -500;
                    // Codes are returned as text, so -500 becomes "-500"; callers must tell these
                    // strings apart from real response bodies.
                    response = code.ToString();
                }

                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpWebResponse res = (HttpWebResponse)ex.Response;
                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        //get reason
                        using (Stream file = res.GetResponseStream())
                        using (StreamReader reader = new StreamReader(file, Encoding.UTF8))
                        {
                            String message = reader.ReadToEnd();
                            bool passwordWrong = message.Contains("Reason: b1i user wrong username or password");
                            if (passwordWrong)
                            {
                                code = -402;
                                response = code.ToString();
                            }
                            else
                            {
                                code = -401;
                                response = code.ToString();
                            }
                        }
                    }
                }
                if (code == 0)
                {
                    // Anything not mapped to a code, including non-401 HTTP errors, reaches the
                    // caller as the original WebException.
                    throw;
                }
            }

            finally
            {
                // After a caught error b1aresponse is still null, so this block is skipped and the
                // code string survives; on success the body replaces response, and errors while
                // reading leave it as "".
                if (b1aresponse != null)
                {
                    try
                    {
                        Stream responseStream = b1aresponse.GetResponseStream();
                        using (StreamReader myreader = new StreamReader(responseStream, Encoding.UTF8))
                        {
                            response = myreader.ReadToEnd();
                            myreader.Close();

                        }
                        b1aresponse.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Works like PackageInformation but POSTs body as UTF-8 text/xml and returns the reply
        /// body, a code string or "" under the same rules.
        /// </summary>
        public override string PackageProperties(String url, String body)
        {
            //make a request to b1as, use Post with the given body.
            String response = ""; //default.
            // The same logged-in check applies: without a successful Login, or with a null url,
            // nothing is sent and "" is returned.
            if (this.url == null || cookies == null || url == null)
            {    return response; }

            String final_url = url;
            int code = 0;

            CookieContainer cookieJar = new CookieContainer();
            HttpWebRequest request = (HttpWebRequest)(WebRequest.Create(final_url));
            request.CookieContainer = cookieJar;
            request.Method = "POST";
            request.Credentials = networkcredential;

            // ContentLength has to be the byte count, not the character count: "<a>é</a>" is 8
            // characters but 9 UTF-8 bytes.
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] bytes = encoding.GetBytes(body);

            request.ContentType = "text/xml";
            request.ContentLength = bytes.Length;

            // The body is written before the try block, so exceptions thrown while opening or
            // writing the request stream are not converted into codes.
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(bytes, 0, bytes.Length);
            requestStream.Close();


            WebResponse b1aresponse = null;
            try
            {
                // The same trustedHost rule as in PackageInformation decides whether the callback
                // is attached.
                if (trustedHost == null)
                {
                    b1aresponse = request.GetResponse();
                }
                else
                {
                    //attach server certificate callback handler
                    ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
                    try
                    {
                        b1aresponse = request.GetResponse();
                    }
                    finally
                    {
                        //detach server certificate callback handler
                        ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
                    }
                }
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.ConnectFailure)
                {
                    code = -500;
                    response = code.ToString();
                }

                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpWebResponse res = (HttpWebResponse)ex.Response;
                    if (res.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        //get reason
                        using (Stream file = res.GetResponseStream())
                        using (StreamReader reader = new StreamReader(file, Encoding.UTF8))
                        {
                            String message = reader.ReadToEnd();
                            bool passwordWrong = message.Contains("Reason: b1i user wrong username or password");
                            if (passwordWrong)
                            {
                                code = -402;
                                response = code.ToString();
                            }
                            else
                            {
                                code = -401;
                                response = code.ToString();
                            }
                        }
                    }
                }
                if (code == 0)
                {
                    throw;
                }
            }

            finally
            {
                // As in PackageInformation, the body replaces response only when a response was
                // obtained; mapped errors skip this block.
                if (b1aresponse != null)
                {
                    try
                    {
                        Stream responseStream = b1aresponse.GetResponseStream();
                        using (StreamReader myreader = new StreamReader(responseStream, Encoding.UTF8))
                        {
                            response = myreader.ReadToEnd();
                            myreader.Close();

                        }
                        b1aresponse.Close();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }

            return response;
        }
    }
}
