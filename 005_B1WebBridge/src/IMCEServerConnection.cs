/*
 * Talks to a B1iXcellerator server over HTTP for the ConnectionBase contract. Login posts a form
 * to the /IMCC/gate endpoint and keeps the cookies the server returns in the inherited cookies
 * field and the entry address in url. When the status header reports success, it decrypts the
 * response body into userName and userPawd, using a key derived from the JSESSIONID cookie. Later
 * calls depend on that login: most check url and cookies first, build their endpoint by cutting
 * url at a fixed path segment, and replay the stored cookies on a fresh request. Around most
 * requests the class adds MyRemoteCertificateValidationCallback to the process-wide
 * ServicePointManager and removes it again in a finally block.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using System.Xml;

namespace B1WebBridge
{
	/// <summary>
	/// Holds one server session. Login fills url and cookies, and a not-initialized company clears
	/// them; while either is null, most session methods return early with -1, 0, false or an empty
	/// string.
	/// </summary>
	public class IMCEServerConnection : ConnectionBase
	{

		/// <summary>
		/// Values of the custom "status" response header that Login compares against; any other
		/// value makes Login return the HTTP status code instead.
		/// </summary>
		private const String STATUS_OK = "0";
		private const String STATUS_NO_CREDENTIAL = "1";
		private const String STATUS_FAILURE = "-1";
		private const String STATUS_COMPANY_NOT_INITIALIZED = "-3";
		/// <summary>
		/// Header name that GetConnectionSessionId matches with a case-sensitive string comparison
		/// when looking for the session cookie.
		/// </summary>
		private const String SET_COOKIE = "Set-Cookie";

		public IMCEServerConnection()
		{
			// Setting the inherited isIMCE flag is the only setup the constructor does; the
			// session fields stay unset until Login runs.
			isIMCE = true;
		}

		/// <summary>
		/// Returns 0 on success or when the server reports no credential, -1 on a reported failure,
		/// -3 when the company is not initialized, -600 when the connection fails, -601 on HTTP
		/// 401, and the HTTP status code for any other status header; other web errors are
		/// rethrown.
		/// </summary>
		public override int Login(String url, String database, String username, String password, String language, bool trustServer)
		{
			Clean();

			String serverHost = url.Substring(0, url.IndexOf(@"/IMCC/B1iXcellerator"));
			this.ServerHost = serverHost;

			Uri uri = new Uri(serverHost);
			String gateUri = serverHost + @"/IMCC/gate";

			// The password is URL-encoded so that characters such as & or = inside it cannot split
			// the form fields.
			password = System.Web.HttpUtility.UrlEncode(password);

			// Build Http connection
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(gateUri);
			request.Method = "POST";
			// A fresh cookie jar captures the cookies the gate sets; they are read back after the
			// response and reused by every later session call.
			CookieContainer cookieJar = new CookieContainer();
			request.CookieContainer = cookieJar;

			// Get response
			HttpWebResponse response = null;
			int rtnValue = 0;
			try
			{
				// POST the login form, whether or not the server is trusted
				System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
				String gateParams = "login.language=" + language + "&login.uname=" + database + "\\" + username + "&login.upassword=" + password + "&command=Login";
				byte[] byteParams = encoding.GetBytes(gateParams);
				request.ContentType = "application/x-www-form-urlencoded";
				request.ContentLength = byteParams.Length; ;
				// ContentLength is set before the body stream is opened, and the body is fully
				// written and the stream closed before GetResponse is called, as HttpWebRequest
				// requires.
				System.IO.Stream newStream = request.GetRequestStream();
				newStream.Write(byteParams, 0, byteParams.Length);
				newStream.Close();

				if (!trustServer)
				{
					response = (HttpWebResponse)request.GetResponse();
				}
				else
				{
					// trustedHost is also read by Ping and ChangeLanguage, which attach the
					// validation callback only when it is set.
					trustedHost = uri.Host;
					// The callback is attached to the process-wide ServicePointManager only for
					// this GetResponse. It is detached in finally even if GetResponse throws;
					// removing a new delegate instance works because delegates compare by target
					// and method.
					ServicePointManager.ServerCertificateValidationCallback += new
						System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
					try
					{
						response = (HttpWebResponse)request.GetResponse();
					}
					finally
					{
						ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
					}
				}

				// Cookies and url are assigned only after a response arrived, so a thrown
				// GetResponse never reaches these assignments.
				cookies = cookieJar.GetCookies(request.RequestUri);
				this.url = url;
			}
			catch (WebException e)
			{
				// Only a connection failure or an HTTP 401 becomes a return code; any other
				// WebException leaves rtnValue at 0 and is rethrown, after the finally block has
				// run.
				if (e.Status == WebExceptionStatus.ConnectFailure)
				{
					rtnValue = -600;
				}

				if (e.Status == WebExceptionStatus.ProtocolError)
				{
					// For a ProtocolError the exception carries the server's error response, whose
					// status code is checked here.
					HttpWebResponse errResponse = (HttpWebResponse)e.Response;

					if (errResponse.StatusCode == HttpStatusCode.Unauthorized)
					{
						rtnValue = -601;
					}
				}

				if (rtnValue == 0)
				{
					throw;
				}
			}
			finally
			{
				// response is non-null only when GetResponse succeeded, so the status header is
				// read here, in the finally block, rather than in the catch block.
				if (response != null)
				{
					// Any error while reading or decrypting is swallowed here. rtnValue then keeps
					// its earlier value, which is 0 after a normal response, and response.Close is
					// skipped.
					try
					{
						// On success the body is base64 3DES ciphertext keyed by the session id,
						// so the cookie must be parsed before the body can be decrypted.
						if (response.Headers["status"] == STATUS_OK)
						{
							string sessionId = GetConnectionSessionId(response);
							string key = EncryptSessionId(sessionId);
							StreamReader responseReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
							String rightString = responseReader.ReadToEnd();
							rightString = DecryptWith3DES(rightString, key);

							// The decrypted text is split at the first slash: u1/p1 gives userName
							// u1 and userPawd p1, and u1/ sets only userName. Text without a
							// slash, including the empty string DecryptWith3DES returns on
							// failure, changes neither field.
							int index = rightString.IndexOf('/');
							if (index >= 0)
							{
								userName = rightString.Substring(0, index);
								if ((index + 1) < rightString.Length)
								{
									userPawd = rightString.Substring(index + 1);
								}
							}
							rtnValue = 0;
						}
						else if (response.Headers["status"] == STATUS_COMPANY_NOT_INITIALIZED)
						{
							// Clearing url and cookies makes the session methods return early,
							// just as they do when no login has happened.
							rtnValue = -3;
							//If Company not Initialized, clean cookies and url
							this.url = null;
							this.cookies = null;
						}
						else if (response.Headers["status"] == STATUS_NO_CREDENTIAL)
						{
							// A no-credential status still returns 0, but the body is not read, so
							// userName and userPawd are left unchanged.
							rtnValue = 0;
						}
						else if (response.Headers["status"] == STATUS_FAILURE)
						{
							rtnValue = -1;
						}
						else
						{
							// An unknown status header, or a missing one (null matches none of the
							// constants), falls back to the HTTP status, e.g. 200.
							rtnValue = (int)response.StatusCode;
						}

						response.Close();
					}
					catch (Exception)
					{
						//do nothing
					}
				}
			}

			return rtnValue;
		}

		/// <summary>
		/// Sends a GET to url?action=DeployDashboard&amp;p=packageCode with the session cookies.
		/// The response body is ignored and a WebException is swallowed, so the caller gets no
		/// result either way; without a login it returns at once.
		/// </summary>
		public override void DeployPackage(string packageCode)
		{
			if (url == null || cookies == null)
			{
				return;
			}

			string requestUrl = this.url + "?action=DeployDashboard&p=" + packageCode;
			HttpWebRequest request;

			request = (HttpWebRequest)WebRequest.Create(requestUrl);

			request = (HttpWebRequest)WebRequest.Create(requestUrl);
			request.CookieContainer = new CookieContainer();
			request.CookieContainer.Add(cookies);
			ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);

			WebResponse response = null;
			try
			{
				response = request.GetResponse();
				response.Close();
			}
			catch (WebException)
			{
			}
			finally
			{
				ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			}
		}

		/// <summary>
		/// Asks ModelMgr to redeploy a model and returns the integer in the response body. It
		/// returns -1 without a login and 0 when the request throws or the body is empty; a body
		/// that is not an integer makes Int32.Parse throw FormatException to the caller.
		/// </summary>
		public override int RedeployHanaModel(long modelAbsEntry)
		{
			base.RedeployHanaModel(modelAbsEntry);

			if (url == null || cookies == null)
			{
				return -1;
			}

			string baseurl = url.Substring(0, url.IndexOf(@"/B1iXcellerator"));

			string requestUrl = String.Format("{0}/ModelMgr/DeployModels?op={1}&entry={2}", baseurl, "redeploy", modelAbsEntry);

			HttpWebRequest request;

			request = (HttpWebRequest)WebRequest.Create(requestUrl);

			request = (HttpWebRequest)WebRequest.Create(requestUrl);
			request.CookieContainer = new CookieContainer();
			request.CookieContainer.Add(cookies);

			int rtnValue = 0;
			WebResponse response = null;
			ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			try
			{
				response = request.GetResponse();
			}
			catch (Exception)
			{
				return rtnValue;
			}
			finally
			{
				ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			}

			// The reader is disposed in finally, which also releases the response stream when
			// parsing throws.
			StreamReader reader = new StreamReader(response.GetResponseStream());
			try
			{
				string responseText = reader.ReadToEnd();
				if (responseText != null && responseText.Length > 0)
				{
					rtnValue = Int32.Parse(responseText);
				}
			}
			finally
			{
				if (reader != null)
				{
					((IDisposable)reader).Dispose();
				}

			}
			return rtnValue;
		}

		/// <summary>
		/// Sends the same op=redeploy request as RedeployHanaModel after the base DeleteHanaModel
		/// call. Results map the same way: -1 without a login, 0 on a request error or an empty
		/// body, otherwise the parsed integer.
		/// </summary>
		public override int UpgradeHanaModel(long modelAbsEntry)
		{
			base.DeleteHanaModel(modelAbsEntry);

			if (url == null || cookies == null)
			{
				return -1;
			}

			string baseurl = url.Substring(0, url.IndexOf(@"/B1iXcellerator"));

			string requestUrl = String.Format("{0}/ModelMgr/DeployModels?op={1}&entry={2}", baseurl, "redeploy", modelAbsEntry);

			HttpWebRequest request;

			request = (HttpWebRequest)WebRequest.Create(requestUrl);

			request = (HttpWebRequest)WebRequest.Create(requestUrl);
			request.CookieContainer = new CookieContainer();
			request.CookieContainer.Add(cookies);

			int rtnValue = 0;
			ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			WebResponse response = null;
			try
			{
				response = request.GetResponse();
			}
			catch (Exception)
			{
				return rtnValue;
			}
			finally
			{
				ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			}

			StreamReader reader = new StreamReader(response.GetResponseStream());

			try
			{
				string responseText = reader.ReadToEnd();
				if (responseText != null && responseText.Length > 0)
				{
					rtnValue = Int32.Parse(responseText);
				}
			}
			finally
			{
				if (reader != null)
				{
					((IDisposable)reader).Dispose();
				}

			}
			return rtnValue;
		}

		/// <summary>
		/// Requests op=del for the model entry; the result is mapped as in RedeployHanaModel.
		/// </summary>
		public override int DeleteHanaModel(long modelAbsEntry)
		{
			base.DeleteHanaModel(modelAbsEntry);

			if (url == null || cookies == null)
			{
				return -1;
			}

			string baseurl = url.Substring(0, url.IndexOf(@"/B1iXcellerator"));

			string requestUrl = String.Format("{0}/ModelMgr/DeployModels?op={1}&entry={2}", baseurl, "del", modelAbsEntry);
			HttpWebRequest request;

			request = (HttpWebRequest)WebRequest.Create(requestUrl);

			request = (HttpWebRequest)WebRequest.Create(requestUrl);
			request.CookieContainer = new CookieContainer();
			request.CookieContainer.Add(cookies);

			int rtnValue = 0;
			ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			WebResponse response = null;
			try
			{
				response = request.GetResponse();
			}
			catch (Exception)
			{
				return rtnValue;
			}
			finally
			{
				ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			}

			StreamReader reader = new StreamReader(response.GetResponseStream());
			try
			{
				string responseText = reader.ReadToEnd();
				if (responseText != null && responseText.Length > 0)
				{
					rtnValue = Int32.Parse(responseText);
				}
			}
			finally
			{
				if (reader != null)
				{
					((IDisposable)reader).Dispose();
				}

			}
			return rtnValue;
		}

		/// <summary>
		/// Requests op=add for the entry, e.g. entry 7 gives
		/// .../IMCC/ModelMgr/DeployModels?op=add&amp;entry=7; the result is mapped as in
		/// RedeployHanaModel.
		/// </summary>
		public override int DeployHanaModel(long modelAbsEntry)
		{
			base.DeployHanaModel(modelAbsEntry);

			if (url == null || cookies == null)
			{
				return -1;
			}
			String baseurl = url.Substring(0, url.IndexOf(@"/B1iXcellerator"));

			string requestUrl = String.Format("{0}/ModelMgr/DeployModels?op={1}&entry={2}", baseurl, "add", modelAbsEntry);
			HttpWebRequest request;

			request = (HttpWebRequest)WebRequest.Create(requestUrl);

			request = (HttpWebRequest)WebRequest.Create(requestUrl);
			request.CookieContainer = new CookieContainer();
			request.CookieContainer.Add(cookies);

			WebResponse response = null;
			int rtnValue = 0;
			ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			try
			{
				response = request.GetResponse();
			}
			catch (Exception)
			{
				return rtnValue;
			}
			finally
			{
				ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			}

			StreamReader reader = new StreamReader(response.GetResponseStream());
			try
			{
				string responseText = reader.ReadToEnd();
				if (responseText != null && responseText.Length > 0)
				{
					rtnValue = Int32.Parse(responseText);
				}
			}
			finally
			{
				if (reader != null)
				{
					((IDisposable)reader).Dispose();
				}

			}
			return rtnValue;
		}

		/// <summary>
		/// Returns true only when the listValid company list holds a company element whose schema
		/// attribute equals companyName. It returns false without a login or when the request
		/// throws.
		/// </summary>
		public override bool CheckB1AMigrated(String companyName)
		{
			base.CheckB1AMigrated(companyName);
			if (url == null || cookies == null)
			{
				return false;
			}

			string baseurl = url.Substring(0, url.IndexOf(@"/B1iXcellerator"));

			string requestUrl = String.Format("{0}/CompanyService?action=listValid", baseurl);
			HttpWebRequest request;

			request = (HttpWebRequest)WebRequest.Create(requestUrl);

			request = (HttpWebRequest)WebRequest.Create(requestUrl);
			request.CookieContainer = new CookieContainer();
			request.CookieContainer.Add(cookies);

			WebResponse response = null;
			ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			try
			{
				response = request.GetResponse();
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			}

			XmlTextReader xmlReader = new XmlTextReader(response.GetResponseStream());
			// Both resolvers are null, so loading the response fetches no external DTDs or
			// entities that the XML refers to.
			xmlReader.XmlResolver = null;

			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(xmlReader);
			xmlReader.Close();

			foreach (XmlNode node in xmlDocument.GetElementsByTagName("company"))
			{
				// String.Equals here is ordinal and case-sensitive, and the first matching element
				// ends the scan.
				String schema = node.Attributes["schema"].Value;
				if (schema != null && schema.Equals(companyName))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Asks ModelMgr for the state of a task with op=chk&amp;task=id. It returns the parsed
		/// integer, -1 without a login, or 0 on a request error or an empty body.
		/// </summary>
		public override int CheckTaskStatus(long taskId)
		{
			base.DeployHanaModel(taskId);

			if (url == null || cookies == null)
			{
				return -1;
			}
			String baseurl = url.Substring(0, url.IndexOf(@"/B1iXcellerator"));

			string requestUrl = String.Format("{0}/ModelMgr/DeployModels?op={1}&task={2}", baseurl, "chk", taskId);
			HttpWebRequest request;

			request = (HttpWebRequest)WebRequest.Create(requestUrl);

			request = (HttpWebRequest)WebRequest.Create(requestUrl);
			request.CookieContainer = new CookieContainer();
			request.CookieContainer.Add(cookies);

			WebResponse response = null;
			int rtnValue = 0;
			ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			try
			{
				response = request.GetResponse();
			}
			catch (Exception)
			{
				return rtnValue;
			}
			finally
			{
				ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			}

			StreamReader reader = new StreamReader(response.GetResponseStream());
			try
			{
				string responseText = reader.ReadToEnd();
				if (responseText != null && responseText.Length > 0)
				{
					rtnValue = Int32.Parse(responseText);
				}
			}
			finally
			{
				if (reader != null)
				{
					((IDisposable)reader).Dispose();
				}

			}
			return rtnValue;
		}

		/// <summary>
		/// Same check as CheckTaskStatus, but keyed by model entry (op=chk&amp;entry=id) instead of
		/// a task id.
		/// </summary>
		public override int CheckModelStatus(long modelAbsEntry)
		{
			base.DeployHanaModel(modelAbsEntry);
			if (url == null || cookies == null)
			{
				return -1;
			}
			String baseurl = url.Substring(0, url.IndexOf(@"/B1iXcellerator"));

			string requestUrl = String.Format("{0}/ModelMgr/DeployModels?op={1}&entry={2}", baseurl, "chk", modelAbsEntry);
			HttpWebRequest request;

			request = (HttpWebRequest)WebRequest.Create(requestUrl);

			request = (HttpWebRequest)WebRequest.Create(requestUrl);
			request.CookieContainer = new CookieContainer();
			request.CookieContainer.Add(cookies);

			WebResponse response = null;
			int rtnValue = 0;
			ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			try
			{
				response = request.GetResponse();
			}
			catch (Exception)
			{
				return rtnValue;
			}
			finally
			{
				ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			}

			StreamReader reader = new StreamReader(response.GetResponseStream());
			try
			{
				string responseText = reader.ReadToEnd();
				if (responseText != null && responseText.Length > 0)
				{
					rtnValue = Int32.Parse(responseText);
				}
			}
			finally
			{
				if (reader != null)
				{
					((IDisposable)reader).Dispose();
				}

			}
			return rtnValue;
		}

		/// <summary>
		/// Sends gate?Command=Ping with the session cookies. Unlike the model calls it catches
		/// nothing, so a failed request throws to the caller.
		/// </summary>
		public override void Ping()
		{
			if (url == null || cookies == null)
			{
				return;
			}

			string baseurl = url.Substring(0, url.IndexOf(@"/IMCC/B1iXcellerator"));

			string requestUrl = baseurl + @"/IMCC/gate?Command=Ping";

			HttpWebRequest request;

			request = (HttpWebRequest)WebRequest.Create(requestUrl);

			request = (HttpWebRequest)WebRequest.Create(requestUrl);
			request.CookieContainer = new CookieContainer();
			request.CookieContainer.Add(cookies);

			// Without a trustedHost from Login, the request runs with default certificate
			// validation and no callback is attached.
			if (trustedHost == null)
			{
				WebResponse response = request.GetResponse();
				response.Close();
				return;
			}

			ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			try
			{
				WebResponse response = request.GetResponse();
				response.Close();
			}
			finally
			{
				ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			}
		}

        /// <summary>
        /// Fetches any url with the session cookies and returns the body decoded as UTF-8. It has
        /// no login check; CookieContainer.Add throws ArgumentNullException when cookies is null,
        /// so a completed login is needed first. Request errors propagate.
        /// </summary>
        public override String Request(String url)
        {
            
            HttpWebRequest request;

            request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = new CookieContainer();
            request.CookieContainer.Add(cookies);
            String resultText;

            ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
            try
            {
                WebResponse response = request.GetResponse();
                Stream StreamResponse = response.GetResponseStream();
                Encoding encode = System.Text.Encoding.GetEncoding("utf-8");
                StreamReader srResponse = new StreamReader(StreamResponse, encode);
                resultText = srResponse.ReadToEnd();
                srResponse.Close();
                StreamResponse.Close();
                response.Close();
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
            }
            return resultText;
        }

		/// <summary>
		/// Sends gate?login.language=language with the session cookies. Every path that does not
		/// throw returns 0, and request errors propagate.
		/// </summary>
		public override int ChangeLanguage(string language)
		{
			int rtnValue = 0;

			if (url == null || cookies == null)
			{
				return rtnValue;
			}
			string baseurl = url.Substring(0, url.IndexOf(@"/IMCC/B1iXcellerator"));

			string requestUrl = baseurl + @"/IMCC/gate?login.language=" + language;
			HttpWebRequest request;

			request = (HttpWebRequest)WebRequest.Create(requestUrl);

			request = (HttpWebRequest)WebRequest.Create(requestUrl);
			request.CookieContainer = new CookieContainer();
			request.CookieContainer.Add(cookies);

            if (trustedHost == null)
            {
                WebResponse response = request.GetResponse();
                response.Close();
            }
            else
            {
                ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
                try
                {
                    WebResponse response = request.GetResponse();
                    response.Close();
                }
                finally
                {
                    ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
                }
            }

			return rtnValue;
		}

		/// <summary>
		/// Returns the raw listValid body from /IMCC/CompanyService, the same list CheckB1AMigrated
		/// parses, or an empty string without a login; request errors propagate after cleanup.
		/// </summary>
		public override String GetEnabledCompanyList()
		{
			if (url == null || cookies == null)
			{
				return String.Empty;
			}

			String baseurl = url.Substring(0, url.IndexOf(@"/IMCC/B1iXcellerator"));
			Uri uri = new Uri(baseurl);

			String requestUrl = baseurl + @"/IMCC/CompanyService?action=listValid";
			HttpWebRequest request;

			request = (HttpWebRequest)WebRequest.Create(requestUrl);
			request.CookieContainer = new CookieContainer();
			request.CookieContainer.Add(cookies);

			WebResponse response = null;
			Stream StreamResponse = null;
			StreamReader srResponse = null;
			Encoding encode = System.Text.Encoding.GetEncoding("UTF-8");
			ServicePointManager.ServerCertificateValidationCallback += new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
			try
			{
				response = request.GetResponse();
				StreamResponse = response.GetResponseStream();
				srResponse = new StreamReader(StreamResponse, encode);
				return srResponse.ReadToEnd();
			}
			finally
			{
				// The finally removes the callback, then closes the reader, stream and response in
				// that order, each only if it was created; it runs after return has already read
				// the body.
				ServicePointManager.ServerCertificateValidationCallback -= new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
				if (srResponse != null)
				{
					srResponse.Close();
				}
				if (StreamResponse != null)
				{
					StreamResponse.Close();
				}
				if (response != null)
				{
					response.Close();
				}
			}
		}

		/// <summary>
		/// Finds the first Set-Cookie header and returns the value of its first segment containing
		/// JSESSIONID=. For example, JSESSIONID=abc123; Path=/IMCC gives abc123; without such a
		/// header or segment the result is an empty string.
		/// </summary>
		private String GetConnectionSessionId(HttpWebResponse response)
		{
			if (response == null)
				return String.Empty;

			String sessionId = String.Empty;

			foreach (String key in response.Headers.AllKeys)
			{
				if (key == SET_COOKIE)
				{
					String setCookie = response.Headers[key];
					String[] cookie = setCookie.Split(';');
					for (int i = 0; i < cookie.Length; i++)
					{
						if (cookie[i].IndexOf("JSESSIONID=") >= 0)
						{
							// Split('=') keeps only the text between the first and the second
							// equals sign.
							String[] jsessionIdStr = cookie[i].Split('=');
							if (jsessionIdStr.Length > 1)
							{
								sessionId = jsessionIdStr[1];
							}
							break;
						}
					}
					// Only the first Set-Cookie key is examined, whether or not it held a session
					// segment.
					break;
				}
			}
			return sessionId;
		}

		/// <summary>
		/// Decrypts base64 ciphertext with 3DES in CBC mode, PKCS7 padding and an IV of eight zero
		/// bytes, reading the plaintext as ASCII. strKey must be base64 of a usable 3DES key,
		/// because that conversion sits outside the try; bad ciphertext or padding yields an empty
		/// string.
		/// </summary>
		private String DecryptWith3DES(String strEncrypt, String strKey)
		{
			TripleDESCryptoServiceProvider ds = new TripleDESCryptoServiceProvider();
			ds.Key = Convert.FromBase64String(strKey);
			ds.Mode = CipherMode.CBC;
			ds.Padding = PaddingMode.PKCS7;
			ds.IV = new byte[8];
			ICryptoTransform ict = ds.CreateDecryptor();
			String right = String.Empty;
			try
			{
				byte[] hash = Convert.FromBase64String(strEncrypt);
				right = Encoding.ASCII.GetString(ict.TransformFinalBlock(hash, 0, hash.Length));
			}
			catch (Exception)
			{
				right = String.Empty;
			}
			return right;
		}

		/// <summary>
		/// Derives the base64 3DES key that DecryptWith3DES uses from the session id. The 16-byte
		/// MD5 of the id's Encoding.Default bytes is spread over 24 bytes by two XOR passes, giving
		/// a 32-character base64 string.
		/// </summary>
		private String EncryptSessionId(String sessionId)
		{

			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] md5_sum = md5.ComputeHash(Encoding.Default.GetBytes(sessionId));
			byte[] result_key = new byte[24];
			string result_strk = Convert.ToBase64String(md5_sum);

			byte[] o_pad = new byte[24];
			for (int i = 0; i < 24; ++i)
				o_pad[i] = unchecked((byte)(0x5C));

			byte[] i_pad = new byte[24];
			for (int i = 0; i < 24; ++i)
				i_pad[i] = unchecked((byte)(0x36));

			byte[] k_i_pad = new byte[24];
			for (int i = 0; i < md5_sum.Length; i++)
			{
				// k_i_pad holds md5[i]^0x5C in slots 0 to 15 and stays zero in slots 16 to 23.
				k_i_pad[i] = unchecked((byte)(md5_sum[i] ^ o_pad[i]));
			}

			byte[] k_o_pad = new byte[24];
			for (int i = 0; i < md5_sum.Length; i++)
			{
				// k_o_pad starts all zero, so this writes the MD5 bytes reversed into slots 23
				// down to 8 (md5[0] lands in slot 23), and slots 0 to 7 stay zero.
				k_o_pad[k_o_pad.Length - 1 - i] = unchecked((byte)(k_o_pad[k_o_pad.Length - 1 - i] ^ md5_sum[i]));
			}
			for (int i = 0; i < 24; i++)
			{
				// The combined key is md5[i]^0x5C for i 0 to 7, md5[i]^0x5C^md5[23-i] for i 8 to
				// 15 (slot 8 mixes md5[8] and md5[15]), and md5[23-i] for i 16 to 23.
				result_key[i] = unchecked((byte)(k_i_pad[i] ^ k_o_pad[i]));
			}

			result_strk = Convert.ToBase64String(result_key);
			return result_strk;
		}
	}
}
