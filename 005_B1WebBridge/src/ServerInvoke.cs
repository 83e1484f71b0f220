/*
 * Exposes to COM a class that relays HTTP requests for a scripting caller and wraps calls to a
 * remote activity service made through a dispatcher action on the host supplied by
 * ServerConnectionManager. InvokeUri and RetriveBinary read an XML envelope that names the target,
 * a callback id and the method, send the request, and return the body either as text or as a
 * semicolon-separated list of byte values. The other public methods build dispatcher URLs from
 * ServerHost, B1IDISPATCH_ACTION_URL, a relative path and a method name. Every request goes
 * through CreateWebRequest, which attaches the manager's JSESSIONID cookie when the hosts match.
 * Template, profile and collaborator lookups keep their first non-empty result in static fields
 * that all instances share and this class never clears.
 */
using System.Net;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System;

namespace B1WebBridge {
  /// <summary>
  /// The fixed Guid and ProgId are what COM clients register and create the object by. AutoDual
  /// exposes the public members through a dual class interface, so renaming or reordering public
  /// members changes that interface for early-bound callers.
  /// </summary>
  [Guid("6343FA71-6A00-4ac7-8E65-66C228EF400F")]
  [ProgId("B1WebBridge.ServerInvoke")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class ServerInvoke {
    /// <summary>
    /// InvokeUri compares the envelope's Method text with Equals, so the match is case-sensitive:
    /// "get" or "GET" falls into the non-Get branch and is sent as a POST.
    /// </summary>
    public static string GET_METHOD = "Get";
    public static string POST_METHOD = "Post";
    public static string PUT_METHOD = "Put";

    /// <summary>
    /// These relative paths are appended after relativePath= in B1IDISPATCH_ACTION_URL. For
    /// example, ServerHost + "?" + B1IDISPATCH_ACTION_URL + STREAMWORK_ACTIVITY_URL +
    /// "&amp;method=Post" gives
    /// ServerHost?action=SocialDispatcher&amp;relativePath=/v1/activities&amp;method=Post.
    /// </summary>
    public static string STREAMWORK_LOGIN_URL = "/v1/session";
    public static string B1IDISPATCH_ACTION_URL = "action=SocialDispatcher&relativePath=";
    /// <summary>
    /// Used only as the first URL that CheckAccessToken tries when storing the session cookie in
    /// WinINet.
    /// </summary>
    public static string STREAMWORK_HOST = "https://staging.streamwork.com";
    public static string STREAMWORK_DEFAULT_URL = "/u1/feed";
    public static string STREAMWORK_ACTIVITY_URL = "/v1/activities";
    public static string STREAMWORK_TEMPLATE_URL = "/v1/templates";
    public static string STREAMWORK_USER_PROFILE_URL = "/v1/current_user/profile";
    public static string STREAMWORK_USER_FOLLOWER_URL = "/v1/current_user/collaborators";

    /// <summary>
    /// Process-wide caches filled by GetUserProfile, GetAllTemplate and GetAllFollowers. An empty
    /// string means not yet fetched, so a lookup that yields nothing is repeated on every call.
    /// </summary>
    public static string CURRENT_OWNER = string.Empty;
    public static string CURRENT_TEMPLATE = string.Empty;
    public static string CURRENT_COLLABORATORS = string.Empty;
    /// <summary>
    /// Appears only in PostPdf's Content-Type header, while the part delimiters in the body are
    /// written as literals, so this constant and those literals have to be changed together or the
    /// server cannot split the parts.
    /// </summary>
    public const string BOUNDARY = "-----------------------------7dbc816f06f0";

    [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
    static extern bool InternetGetCookieEx(string pchURL, string pchCookieName, StringBuilder pchCookieData, ref uint pcchCookieData, int dwFlags, IntPtr lpReserved);

    /// <summary>
    /// Writes to the per-user WinINet cookie store, which HttpWebRequest does not read; cookies set
    /// here serve WinINet-based consumers and not this class's own requests. It returns false on
    /// failure and records the error for GetLastWin32Error.
    /// </summary>
    [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
    public static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);

    [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
    public static extern bool InternetGetCookie(string url, string cookieName, StringBuilder cookieData, ref int size);

    /// <summary>
    /// ServicePointManager.CertificatePolicy is process-wide, so each new instance replaces the
    /// policy for every HttpWebRequest in the AppDomain, not only this class's requests.
    /// </summary>
    public ServerInvoke() {
      ServicePointManager.CertificatePolicy = new MyPolicy();
    }

    // This function looks like javascript ajax cross domain request ( Proxy servcie)
    public string InvokeUri(string uri, ref string callbackCode) {
      string responseText;

      try {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(uri);

        // If Url is missing, urlNodeList[0] throws before Guid is read, so callbackCode keeps
        // whatever value the caller passed in.
        XmlNodeList urlNodeList = doc.GetElementsByTagName("Url");
        string serverUri = ServerConnectionManager.GetInstance().url + urlNodeList[0].InnerText;
        XmlNodeList guidNodeList = doc.GetElementsByTagName("Guid");
        callbackCode = guidNodeList[0].InnerText;
        XmlNodeList methodNodeList = doc.GetElementsByTagName("Method");
        string method = methodNodeList[0].InnerText;

        // Any method text other than exactly "Get", including "Put", goes to the else branch,
        // which always sends a POST.
        if (method.Equals(GET_METHOD)) {
          int elementCount = doc.GetElementsByTagName("IsBinary").Count;
          string isBinaryValue = string.Empty;
          if (elementCount > 0) {
            isBinaryValue = doc.GetElementsByTagName("IsBinary")[0].InnerText;
          }

          // A missing IsBinary, or "false" in any letter case, selects the text path. Any other
          // value, such as "true" or "1", selects the byte-list path.
          if (elementCount == 0 || isBinaryValue.ToLower().Equals("false")) {
            // Get with string content
            HttpWebRequest req = CreateWebRequest(serverUri);
            // GetResponse throws a WebException for error statuses, so only successful bodies
            // reach the reader. StreamReader decodes them as UTF-8 unless a byte order mark says
            // otherwise.
            HttpWebResponse res = req.GetResponse() as HttpWebResponse;

            string content = string.Empty;

            using (StreamReader reader = new StreamReader(res.GetResponseStream())) {
              content = reader.ReadToEnd();
            }

            return content;
          }

          // GET binary content
          HttpWebRequest binaryrequest = CreateWebRequest(serverUri);
          HttpWebResponse binaryresponse = binaryrequest.GetResponse() as HttpWebResponse;
          // Each byte is written as its decimal value followed by ';'. For example, bytes 0x25
          // 0x50 give "37;80;". The result can be up to four characters per byte, and an empty
          // body gives an empty string.
          StringBuilder binaryStream = new StringBuilder();
          using (Stream sr = binaryresponse.GetResponseStream()) {
            while (true) {
              int c = sr.ReadByte();
              if (c == -1) {
                break;
              } else {
                binaryStream.Append(c);
                binaryStream.Append(";");
              }
            }
          }

          return binaryStream.ToString();
        } else {
          int elementCount = doc.GetElementsByTagName("IsBinary").Count;
          string isBinaryValue = string.Empty;
          if (elementCount > 0) {
            isBinaryValue = doc.GetElementsByTagName("IsBinary")[0].InnerText;
          }

          if (elementCount == 0 || isBinaryValue.ToLower().Equals("false")) {
            // ContentType is read only for text posts; if it is missing, the exception message is
            // returned and nothing is sent.
            string contentType = doc.GetElementsByTagName("ContentType")[0].InnerText;

            XmlNodeList postString = doc.GetElementsByTagName("PostString");
            string realPostString = postString[0].InnerText;
            HttpWebRequest req = CreateWebRequest(serverUri);
            req.ContentType = contentType;
            req.Method = POST_METHOD;

            // ContentLength must be the UTF-8 byte count, not the character count: "é" is one
            // character but two bytes.
            byte[] dataByte = System.Text.Encoding.UTF8.GetBytes(realPostString.ToString());
            req.ContentLength = dataByte.Length;
            // Write to http body
            Stream reqStream = req.GetRequestStream();
            reqStream.Write(dataByte, 0, dataByte.Length);
            // Closing the request stream completes the body of the declared length before
            // GetResponse waits for the reply.
            reqStream.Close();
            HttpWebResponse res = req.GetResponse() as HttpWebResponse;
            string content = string.Empty;

            using (StreamReader reader = new StreamReader(res.GetResponseStream())) {
              content = reader.ReadToEnd();
            }
            return content;
          } else {
            XmlNodeList postString = doc.GetElementsByTagName("PostString");
            string realPostString = postString[0].InnerText;
            HttpWebRequest req = CreateWebRequest(serverUri);
            // The binary post sets no ContentType, so the request goes out without that header.
            req.Method = POST_METHOD;

            // This reverses the byte-list format: "37;80;" splits into "37", "80" and "", and the
            // empty piece left by the trailing ';' is skipped. Any piece outside 0..255 or not a
            // number makes byte.Parse throw before the request stream is opened, and the exception
            // message is returned.
            string[] bytes = realPostString.Split(';');
            List<byte> nb = new List<byte>(bytes.Length);
            foreach (string b in bytes) {
              if (b.Length > 0) {
                nb.Add(byte.Parse(b));
              }
            }

            byte[] dataByte = nb.ToArray();
            req.ContentLength = dataByte.Length;
            Stream reqStream = req.GetRequestStream();
            reqStream.Write(dataByte, 0, dataByte.Length);
            reqStream.Close();
            HttpWebResponse res = req.GetResponse() as HttpWebResponse;

            string content = string.Empty;

            using (StreamReader reader = new StreamReader(res.GetResponseStream())) {
              content = reader.ReadToEnd();
            }
            return content;
          }
        }
      } catch (Exception ex) {
        responseText = ex.Message;
      }
      return responseText;
    }

    /// <summary>
    /// Unlike InvokeUri, the Url text is used as the complete address rather than appended to the
    /// manager's url, and there is no Method or IsBinary element: it always sends a GET and returns
    /// the semicolon byte list. Because cookies still come from LoadCookies, JSESSIONID is sent
    /// only when the address's host matches the manager's host. Errors come back as the exception
    /// message, just as in InvokeUri.
    /// </summary>
    public string RetriveBinary(string uri, ref string callbackCode) {
      try {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(uri);
        XmlNodeList urlNodeList = doc.GetElementsByTagName("Url");
        string serverUri = urlNodeList[0].InnerText;

        XmlNodeList guidNodeList = doc.GetElementsByTagName("Guid");
        callbackCode = guidNodeList[0].InnerText;

        // GET binary content
        HttpWebRequest binaryrequest = CreateWebRequest(serverUri);
        HttpWebResponse binaryresponse = binaryrequest.GetResponse() as HttpWebResponse;
        StringBuilder binaryStream = new StringBuilder();
        using (Stream sr = binaryresponse.GetResponseStream()) {
          while (true) {
            int c = sr.ReadByte();
            if (c == -1) {
              break;
            } else {
              binaryStream.Append(c);
              binaryStream.Append(";");
            }
          }
        }

        return binaryStream.ToString();
      } catch (Exception ex) {
        return ex.Message;
      }
    }
    /// <summary>
    /// Every request in the class is created here. Turning off Expect100Continue sends POST and PUT
    /// bodies straight after the headers instead of waiting for a 100 Continue reply. The
    /// ServicePoint is shared by all requests to the same scheme, host and port, so the setting
    /// carries over to them.
    /// </summary>
    private HttpWebRequest CreateWebRequest(string url) {
      HttpWebRequest httpRequest = HttpWebRequest.Create(url) as HttpWebRequest;
      httpRequest.ServicePoint.Expect100Continue = false;
      httpRequest.CookieContainer = LoadCookies(url);

      return httpRequest;
    }

    /// <summary>
    /// Builds a new container for each request from the manager's cookies. It keeps only the cookie
    /// named JSESSIONID, and only when the request host equals the host of the manager's url,
    /// compared without regard to case. A relative or malformed url makes the Uri constructor
    /// throw, and the public callers catch that.
    /// </summary>
    private CookieContainer LoadCookies(string url) {
      CookieContainer wrGETURL_CookieContainer = new CookieContainer();
      foreach (Cookie cookie in ServerConnectionManager.GetInstance().cookies) {
        // The session cookie goes only to the host of the server it belongs to.
        if (cookie.Name == "JSESSIONID" && string.Compare(new Uri(url).Host, new Uri(ServerConnectionManager.GetInstance().url).Host, true) == 0) {
          wrGETURL_CookieContainer.Add(new Uri(url), cookie);
        }
      }

      return wrGETURL_CookieContainer;
    }

    /// <summary>
    /// Runs two steps in order. It first asks the dispatcher whether the session is authorized
    /// through SocialIsAuthorized; only if Result parses as true does it request a session and
    /// store that session's id as the _cstar_session WinINet cookie. The url parameter is used only
    /// as the fallback cookie URL. Any exception gives false, including a Result that bool.Parse
    /// rejects, since it accepts only "true" or "false" in any case, or a session element that has
    /// no id attribute.
    /// </summary>
    public bool CheckAccessToken(string url) {
      bool accessTokenForValidation = false;

      try {
        string serverUrl = ServerConnectionManager.GetInstance().ServerHost;
        string completeServerUri = serverUrl + "?bpm.pltype=xml&bpm.encoding=utf-8&action=SocialIsAuthorized";
        HttpWebRequest req = CreateWebRequest(completeServerUri);

        HttpWebResponse res = req.GetResponse() as HttpWebResponse;

        using (StreamReader reader = new StreamReader(res.GetResponseStream())) {
          string tmp = reader.ReadToEnd();
          XmlDocument doc = new XmlDocument();
          doc.LoadXml(tmp);
          XmlNodeList nodeList = doc.GetElementsByTagName("Result");
          // When the reply has no Result element, control leaves the using block and reaches the
          // final return with false.
          if (nodeList.Count > 0) {
            accessTokenForValidation = bool.Parse(nodeList[0].InnerText);
            if (accessTokenForValidation) {
              //Login Streamwork

              string link = serverUrl + "?" + B1IDISPATCH_ACTION_URL + STREAMWORK_LOGIN_URL + "&method=" + GET_METHOD;
              HttpWebRequest request = CreateWebRequest(link);
              HttpWebResponse response = request.GetResponse() as HttpWebResponse;

              using (StreamReader readerTmp = new StreamReader(response.GetResponseStream())) {
                string tmp1 = readerTmp.ReadToEnd();
                XmlDocument docTmp = new XmlDocument();
                docTmp.LoadXml(tmp1);
                XmlNodeList nodeListTmp = docTmp.GetElementsByTagName("session");
                // A reply without a session element returns false even though the authorization
                // check succeeded.
                if (nodeListTmp.Count > 0) {
                  string id = nodeListTmp[0].Attributes["id"].Value;
                  // set cookies
                  bool result = InternetSetCookie(STREAMWORK_HOST, "_cstar_session", id);
                  if (!result) {
                    InternetSetCookie(url, "_cstar_session", id);
                  }
                } else {
                  return false;
                }
              }
            }
            return accessTokenForValidation;
          }
        }
      } catch (Exception) {
        accessTokenForValidation = false;
        return accessTokenForValidation;
      }

      return accessTokenForValidation;
    }

    /// <summary>
    /// Posts an activity description through the dispatcher and, on success, extracts the new
    /// activity's id from the Result text. XmlDocument escapes the name, purpose, sharing, privacy
    /// and template values. It returns true only when Result has statusNo "0". A missing statusNo
    /// attribute throws and gives false; a reply with no Result element leaves the result false and
    /// activityId unchanged.
    /// </summary>
    public bool AddActivity(string activityName, string activityDescription, string templateId, ref string activityId, string shareType, string privateType) {
      bool result = false;
      try {
        string serverUrl = ServerConnectionManager.GetInstance().ServerHost;
        string link = serverUrl + "?" + B1IDISPATCH_ACTION_URL + STREAMWORK_ACTIVITY_URL + "&method=" + POST_METHOD;

        XmlDocument doc = new XmlDocument();
        XmlElement activityElement = doc.CreateElement("activity");
        activityElement.SetAttribute("name", activityName);
        doc.AppendChild(activityElement);

        XmlElement purposeElement = doc.CreateElement("purpose");
        purposeElement.InnerText = activityDescription;
        activityElement.AppendChild(purposeElement);

        XmlElement shareTypeElement = doc.CreateElement("sharing");
        shareTypeElement.InnerText = shareType;
        activityElement.AppendChild(shareTypeElement);

        XmlElement privateTypeElement = doc.CreateElement("privacy");
        privateTypeElement.InnerText = privateType;
        activityElement.AppendChild(privateTypeElement);

        XmlElement templateElement = doc.CreateElement("template");
        templateElement.SetAttribute("id", templateId);
        activityElement.AppendChild(templateElement);

        HttpWebRequest req = CreateWebRequest(link);
        req.Method = POST_METHOD;
        req.ContentType = "text/xml";

        // The document has no declaration of its own, so one is prefixed as text. Its UTF-8 label
        // matches the encoding that GetBytes uses.
        byte[] dataByte = System.Text.Encoding.UTF8.GetBytes("<?xml version='1.0' encoding='UTF-8'?>" + doc.InnerXml.ToString());
        req.ContentLength = dataByte.Length;

        Stream reqStream = req.GetRequestStream();
        reqStream.Write(dataByte, 0, dataByte.Length);
        reqStream.Close();

        HttpWebResponse response = req.GetResponse() as HttpWebResponse;
        using (StreamReader reader = new StreamReader(response.GetResponseStream())) {
          string content = reader.ReadToEnd();
          XmlDocument responseDoc = new XmlDocument();
          responseDoc.LoadXml(content);

          XmlNodeList nodeList = responseDoc.GetElementsByTagName("Result");
          if (nodeList.Count > 0) {
            string statusNo = nodeList[0].Attributes["statusNo"].Value;
            string statusMsg = string.Empty;
            if (statusNo == "0") {
              result = true;
              statusMsg = nodeList[0].InnerXml;
              // The id is the last path segment cut at its first '.': a Result text of
              // "/v1/activities/123.xml" gives "123". Split always returns at least one element,
              // so text with no '/' or '.' is used whole.
              string[] str = statusMsg.Split('/');
              if (str.Length > 0) {
                string id = str[str.Length - 1];
                string[] strs = id.Split('.');
                if (strs.Length > 0) {
                  activityId = strs[0];
                }
              }
            } else {
              return false;
            }
          }
        }
      } catch (Exception) {
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Uploads the file at filePath as a multipart POST to the activity's items path. The body
    /// holds an XML part that describes the item, then the file bytes as a PDF part, then the
    /// closing delimiter. The item's name, description and file_item id are fixed in the code, not
    /// taken from parameters. It returns true once a successful response is read; that response is
    /// read and discarded.
    /// </summary>
    public bool PostPdf(string filePath, string activityId) {
      bool result = false;
      int nread = -1;

      try {
        // The closing delimiter starts with CRLF to end the file data and ends with "--" after the
        // boundary to mark the last part.
        string endBoundary = "\r\n-------------------------------7dbc816f06f0--\r\n";

        string serverUrl = ServerConnectionManager.GetInstance().ServerHost;
        string link = serverUrl + "?" + B1IDISPATCH_ACTION_URL + STREAMWORK_ACTIVITY_URL + "/" + activityId + "/items&method=" + POST_METHOD;

        HttpWebRequest httpWebRequest = CreateWebRequest(link);
        httpWebRequest.ServicePoint.Expect100Continue = false;

        httpWebRequest.ContentType = "multipart/form-data; boundary=" + BOUNDARY;
        httpWebRequest.Method = POST_METHOD;

        //Adding the new activity item by sending an xml file
        XmlDocument doc = new XmlDocument();
        XmlElement activityElement = doc.CreateElement("item");
        activityElement.SetAttribute("name", "My new activity item");
        doc.AppendChild(activityElement);
        XmlElement descriptionElemnt = doc.CreateElement("description");
        descriptionElemnt.InnerText = "Test Test";

        activityElement.AppendChild(descriptionElemnt);

        XmlElement templateElement = doc.CreateElement("file_item");
        templateElement.SetAttribute("id", "Decision_Basic");
        activityElement.AppendChild(templateElement);

        string metadata = doc.InnerXml;
        string strContent = "";
        strContent += "-------------------------------7dbc816f06f0\r\n";
        strContent += "Content-Disposition: form-data; name=\"item\"; filename=\"dummy.xml\"\r\n";
        strContent += "Content-Type: application/xml\r\n\r\n";
        strContent += metadata + "\r\n";

        strContent += "-------------------------------7dbc816f06f0\r\n";
        strContent += "Content-Disposition: form-data; name=\"file\"; filename=\"sample.pdf\"\r\n";
        strContent += "Content-Type: application/pdf\r\n";
        strContent += "Content-Transfer-Encoding: binary\r\n\r\n";

        //Writing the file into the request
        byte[] bytearray = new byte[4048];
        FileStream filestream = new FileStream(filePath, FileMode.Open);

        // No ContentLength is set, so with the default write buffering HttpWebRequest holds the
        // whole body, file included, in memory until the stream is closed.
        Stream stream = httpWebRequest.GetRequestStream();
        stream.Write(System.Text.Encoding.UTF8.GetBytes(strContent), 0, System.Text.Encoding.UTF8.GetBytes(strContent).Length);

        while (nread != 0) {
          nread = filestream.Read(bytearray, 0, 4048);
          if (nread != 0)
            stream.Write(bytearray, 0, nread);
        }
        filestream.Close();
        filestream = null;

        stream.Write(System.Text.Encoding.UTF8.GetBytes(endBoundary), 0, System.Text.Encoding.UTF8.GetBytes(endBoundary).Length);
        stream.Flush();

        stream.Close();

        HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
        using (StreamReader sr = new StreamReader(response.GetResponseStream())) {
          sr.ReadToEnd();
        }
        result = true;
      } catch (Exception) {
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Returns the cached template XML from CURRENT_TEMPLATE without making a request. Otherwise it
    /// takes the OuterXml of the reply's fourth top-level node, doc.ChildNodes[3], so the reply
    /// needs at least four top-level nodes; fewer nodes throw, the method returns false, and
    /// templateResult is left unchanged.
    /// </summary>
    public bool GetAllTemplate(ref string templateResult) {
      bool result = false;

      if (CURRENT_TEMPLATE != string.Empty) {
        result = true;
        templateResult = CURRENT_TEMPLATE;

        return result;
      }

      try {
        string serverUrl = ServerConnectionManager.GetInstance().ServerHost;
        string link = serverUrl + "?" + B1IDISPATCH_ACTION_URL + STREAMWORK_TEMPLATE_URL + "&method=" + GET_METHOD;

        HttpWebRequest req = CreateWebRequest(link);

        req.Method = GET_METHOD;
        req.ContentType = "text/xml";

        HttpWebResponse res = req.GetResponse() as HttpWebResponse;
        using (StreamReader reader = new StreamReader(res.GetResponseStream())) {
          string tmp = reader.ReadToEnd();
          XmlDocument doc = new XmlDocument();
          doc.LoadXml(tmp);

          templateResult = doc.ChildNodes[3].OuterXml;
          CURRENT_TEMPLATE = templateResult;
        }
        result = true;
      } catch (Exception) {
        result = false;
        return result;
      }

      return result;
    }

    /// <summary>
    /// Returns the cached nickname when one is set. Otherwise it fetches the profile and returns
    /// the InnerXml of the first nickname element, so markup stays escaped: a nickname containing
    /// &amp; comes back with &amp;amp;. A failed request or a missing nickname gives string.Empty,
    /// which is not cached.
    /// </summary>
    public string GetUserProfile() {
      if (CURRENT_OWNER != string.Empty) {
        return CURRENT_OWNER;
      }

      string fullName = string.Empty;
      try {
        string serverUrl = ServerConnectionManager.GetInstance().ServerHost;
        string link = serverUrl + "?" + B1IDISPATCH_ACTION_URL + STREAMWORK_USER_PROFILE_URL + "&method=" + GET_METHOD;
        HttpWebRequest req = CreateWebRequest(link);
        req.Method = GET_METHOD;
        req.ContentType = "text/xml";

        HttpWebResponse res = req.GetResponse() as HttpWebResponse;
        using (StreamReader reader = new StreamReader(res.GetResponseStream())) {
          string tmp = reader.ReadToEnd();
          XmlDocument doc = new XmlDocument();
          doc.LoadXml(tmp);

          XmlNodeList nameNodeList = doc.GetElementsByTagName("nickname");
          if (nameNodeList.Count > 0) {
            fullName = nameNodeList[0].InnerXml;
            CURRENT_OWNER = fullName;
          }
        }
      } catch (Exception) {
        fullName = string.Empty;
        return fullName;
      }

      return fullName;
    }

    /// <summary>
    /// Uses the same cache pattern on CURRENT_COLLABORATORS. It returns the OuterXml of the first
    /// collaborators element, tags included, and returns string.Empty on any failure.
    /// </summary>
    public string GetAllFollowers() {
      string followers = string.Empty;

      if (CURRENT_COLLABORATORS != string.Empty) {
        return CURRENT_COLLABORATORS;
      }

      try {
        string serverUrl = ServerConnectionManager.GetInstance().ServerHost;
        string link = serverUrl + "?" + B1IDISPATCH_ACTION_URL + STREAMWORK_USER_FOLLOWER_URL + "&method=" + GET_METHOD;
        HttpWebRequest req = CreateWebRequest(link);
        req.Method = GET_METHOD;
        req.ContentType = "text/xml";

        HttpWebResponse res = req.GetResponse() as HttpWebResponse;
        using (StreamReader reader = new StreamReader(res.GetResponseStream())) {
          string tmp = reader.ReadToEnd();
          XmlDocument doc = new XmlDocument();
          doc.LoadXml(tmp);

          XmlNodeList collaboratorsNodeList = doc.GetElementsByTagName("collaborators");
          if (collaboratorsNodeList.Count > 0) {
            followers = collaboratorsNodeList[0].OuterXml;
            CURRENT_COLLABORATORS = followers;
          }
        }
      } catch (Exception) {
        followers = string.Empty;
        return followers;
      }

      return followers;
    }

    /// <summary>
    /// Sends a PUT whose body has one participant element for each non-blank entry in a
    /// ';'-separated list: "p1; p2; ;" gives two participants. The blank check trims each entry but
    /// the stored email value does not, so " p2" keeps its leading space. An empty list still sends
    /// &lt;participants /&gt;, and any successful response gives true without its content being
    /// checked.
    /// </summary>
    public bool InviteParticipants(string participantsStr, string activityId) {
      bool result = false;

      try {
        string serverUrl = ServerConnectionManager.GetInstance().ServerHost;
        string link = serverUrl + "?" + B1IDISPATCH_ACTION_URL + STREAMWORK_ACTIVITY_URL + "/" + activityId + "/participants&method=" + PUT_METHOD;
        HttpWebRequest req = CreateWebRequest(link);
        req.Method = PUT_METHOD;
        req.ContentType = "text/xml";

        XmlDocument doc = new XmlDocument();
        XmlElement participantsElement = doc.CreateElement("participants");
        doc.AppendChild(participantsElement);

        string[] ps = participantsStr.Split(';');
        foreach (string p in ps) {
          if (p.Trim().Length > 0) {
            XmlElement participantElement = doc.CreateElement("participant");
            participantElement.SetAttribute("email", p);
            participantsElement.AppendChild(participantElement);
          }
        }

        // ContentLength is set to the UTF-8 byte count before the request stream is opened,
        // because HttpWebRequest needs the length before any body bytes are written.
        byte[] dataByte = System.Text.Encoding.UTF8.GetBytes(doc.InnerXml);
        req.ContentLength = dataByte.Length;

        Stream reqStream = req.GetRequestStream();
        reqStream.Write(dataByte, 0, dataByte.Length);
        reqStream.Close();
        HttpWebResponse res = req.GetResponse() as HttpWebResponse;

        using (StreamReader reader = new StreamReader(res.GetResponseStream())) {
          string content = reader.ReadToEnd();
          result = true;
        }
      } catch (Exception) {
        result = false;
        return result;
      }

      return result;
    }
  }
}
