/*
 * Uploads an XML dataset definition, optionally with its data, to a remote service over HTTP. It
 * uses the cookies that WinINet holds for each URL as the session. UploadXml splits the content
 * and reads the dataset name through GetDatasetName. It then asks IsDatasetExist whether a dataset
 * with that name is already listed, which decides between creating a new item and updating the
 * existing id. Results are integer codes: 0 for success, -1 when there is no session (a browser is
 * opened on the login page), -9 for an unresolved host or 404, and -3 when the upload response
 * fails. The constructor sets the certificate policy on the process-wide ServicePointManager.
 */
using System;
using System.Runtime.InteropServices;
using System.Net;
using System.IO;
using System.Xml;
using System.Text;
using System.Diagnostics;

namespace B1WebBridge {
  [Guid("C86EEED1-6E6F-4ac3-9E27-89D4AE593845")]
  [ProgId("B1WebBridge.BIOnDemand")]
  [ComVisible(true)]
  [ClassInterface(ClassInterfaceType.AutoDual)]
  public class BIOnDemand {
    private static string BIOnDemandUploadUrl = "https://bi.ondemand.com/v1/";
    private static string BIOnDemandUploadUrlV2 = "https://bi.ondemand.com/v2/";
    private static string BIOnDemandLoginUrl = "https://bi.ondemand.com/session";
    private static string BIOnDemandGetUrl = "https://bi.ondemand.com/v2/folders/my_datasets/items";

    [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
    static extern bool InternetGetCookieEx(string pchURL, string pchCookieName, StringBuilder pchCookieData, ref uint pcchCookieData, int dwFlags, IntPtr lpReserved);

    public BIOnDemand() {
      ServicePointManager.CertificatePolicy = new MyPolicy();
    }

    public int UploadXml(string strUploadContent) {
      string tempString = string.Empty;
      string metadataString = "";
      string dataString = "";
      string strDatasetName;
      bool containData = true;

      int fistEndIndex;

      // Content that holds a dataset item carries two XML documents back to back. The second
      // starts at the first "<?xml" found from index 5 onward, so everything before it is the
      // metadata. Such content must contain that second declaration for Substring to get a valid
      // index.
      if (strUploadContent.Contains("<item type=\"dataset\">")) {
        fistEndIndex = strUploadContent.IndexOf("<?xml", 5);
        metadataString = strUploadContent.Substring(0, fistEndIndex);
        dataString = strUploadContent.Substring(fistEndIndex, strUploadContent.Length - fistEndIndex);
        strDatasetName = GetDatasetName(metadataString);
      } else {
        strDatasetName = GetDatasetName(strUploadContent);
        containData = false;
      }

      // -1 and -9 go straight back to the caller. 0 means the name was not found, and -2 means it
      // was found, with its id placed in tempString.
      int boolDatasetExist = IsDatasetExist(strDatasetName, out tempString);

      if (boolDatasetExist == -1 || boolDatasetExist == -9)
        return boolDatasetExist;

      // When data is present, metadata and data are sent as two form fields. Otherwise the raw XML
      // is the whole body.
      if (containData) {
        strUploadContent = "metadata=" + metadataString + "&data=" + dataString;
      }

      // The body is UTF-16, so ContentLength counts bytes, not characters: "abc" gives 6.
      byte[] bytes = Encoding.Unicode.GetBytes(strUploadContent);

      string postURL;
      // A new dataset posts to the collection endpoint: v2 items when data is present, v1 datasets
      // when it is not. An existing one posts to the same path with the id appended, plus a
      // _method=PUT query so the POST stands for an update.
      if (boolDatasetExist == 0) {
        if (containData) {
          postURL = BIOnDemandUploadUrlV2 + "items";
        } else {
          postURL = BIOnDemandUploadUrl + "datasets";
        }

      } else {
        if (containData) {
          postURL = BIOnDemandUploadUrlV2 + "items/" + tempString + "?_method=PUT";
        } else {
          postURL = BIOnDemandUploadUrl + "datasets/" + tempString + "?_method=PUT";
        }
      }

      WebRequest request = CreateWebRequest(postURL);
      request.ContentLength = bytes.Length;
      request.Method = "POST";
      if (containData) {
        request.ContentType = "multipart/form-data";
      } else {
        request.ContentType = "text/xml";
      }
      System.IO.Stream stream = request.GetRequestStream();
      stream.Write(bytes, 0, bytes.Length);

      // Only the response phase is caught, and any failure in it returns -3. Errors raised while
      // opening or writing the request stream reach the caller.
      try {
        using (WebResponse response = request.GetResponse()) {
          byte[] byteBuffer = new byte[10000];
          int bytesRead = response.GetResponseStream().Read(byteBuffer, 0, byteBuffer.Length - 1);
          byteBuffer[bytesRead] = 0;
          string content = Encoding.UTF8.GetString(byteBuffer);
        }
      } catch (Exception) {
        return -3;
      }
      return 0;
    }



    /// <summary>
    /// Every request built here carries the cookies the system stores for its URL, so uploads rely
    /// on an earlier login in the browser.
    /// </summary>
    private WebRequest CreateWebRequest(string url) {
      WebRequest wr = WebRequest.Create(url);
      (wr as HttpWebRequest).ServicePoint.Expect100Continue = false;
      (wr as HttpWebRequest).CookieContainer = LoadCookies(url);

      return wr;
    }

    /// <summary>
    /// Reads the cookie string for the URL into a 20000-character buffer. It turns the "a=1; b=2"
    /// header form into the comma-separated form that CookieContainer.SetCookies parses.
    /// </summary>
    private unsafe CookieContainer LoadCookies(string url) {
      CookieContainer wrGETURL_CookieContainer = new CookieContainer();
      System.Text.StringBuilder sb = null;
      uint size = 20000;
      sb = new System.Text.StringBuilder((int)size);
      InternetGetCookieEx(url, null, sb, ref size, 0x00002000, (IntPtr)0);
      string str = sb.ToString().Replace(";", ",");
      Uri uri = new Uri(url);
      wrGETURL_CookieContainer.SetCookies(uri, str);

      return wrGETURL_CookieContainer;
    }

    /// <summary>
    /// Lists the user's datasets and looks for one with the given name.
    /// </summary>
    private int IsDatasetExist(string strDatasetName, out string strDatasetID) {
      string url = BIOnDemandGetUrl;
      WebRequest request = System.Net.WebRequest.Create(url);
      (request as HttpWebRequest).ServicePoint.Expect100Continue = false;
      (request as HttpWebRequest).CookieContainer = LoadCookies(url);
      WebResponse webResponse;
      strDatasetID = string.Empty;

      try {
        webResponse = request.GetResponse();
      } catch (WebException e) {
        // The failure is classified by matching the exception's message text.
        if (e.Message.Contains("could not be resolved") || e.Message.Contains("404")) {
          return -9;
        }

        //Can't get response, user maybe not login in or server not ready.
        try {
          // Tries an elevated browser first. If Start returns false or throws, it starts the
          // browser plainly, and if that throws too, it opens the login URL with the shell's
          // default handler. The method returns -1 after all of these.
          Process procIE = new Process();
          procIE.StartInfo.FileName = "iexplore.exe";
          procIE.StartInfo.Arguments = BIOnDemandLoginUrl;
          procIE.StartInfo.UseShellExecute = true;
          procIE.StartInfo.Verb = "runas";
          bool result = procIE.Start();
          if (!result) {
            Process x = new Process();
            x.StartInfo.FileName = "iexplore.exe";
            x.StartInfo.Arguments = BIOnDemandLoginUrl;
            x.StartInfo.UseShellExecute = true;
            x.Start();
          }
        } catch {
          try {
            Process x = new Process();
            x.StartInfo.FileName = "iexplore.exe";
            x.StartInfo.Arguments = BIOnDemandLoginUrl;
            x.StartInfo.UseShellExecute = true;
            x.Start();
          } catch {
            Process x = new Process();
            x.StartInfo.FileName = BIOnDemandLoginUrl;
            x.StartInfo.UseShellExecute = true;
            x.Start();
          }
        }
        return -1;
      }

      WebResponse response = request.GetResponse();
      XmlTextReader xtrDatasetXml = new XmlTextReader(response.GetResponseStream());
      XmlDocument myDataSetXmlDocument = new XmlDocument();
      try {
        myDataSetXmlDocument.Load(xtrDatasetXml);
      } finally {
        xtrDatasetXml.Close();
        response.Close();
      }
      // Expects items/item/name elements. The first exact, case-sensitive name match wins, and its
      // parent item's id attribute is returned.
      XmlNodeList myXmlNodeList = myDataSetXmlDocument.SelectNodes("items/item/name");
      foreach (XmlNode xmlnode in myXmlNodeList) {
        if (xmlnode.InnerText == strDatasetName) {
          XmlNode xnOut = xmlnode.ParentNode;
          strDatasetID = xnOut.Attributes["id"].InnerText;
          return -2;
        }
      }
      return 0;
    }

    /// <summary>
    /// Accepts an item document with a name child, or a dataset root with a name attribute:
    /// &lt;dataset name="Sales"/&gt; gives "Sales". LoadXml throws on malformed input.
    /// </summary>
    private string GetDatasetName(string strUploadContent) {
      XmlDocument xmlDocGetDatasetName = new XmlDocument();
      xmlDocGetDatasetName.LoadXml(strUploadContent);
      XmlNode xnName = xmlDocGetDatasetName.SelectSingleNode("item/name");

      if (xnName == null) {
        xnName = xmlDocGetDatasetName.SelectSingleNode("dataset");
        return (xnName.Attributes["name"].Value);
      } else {
        return (xnName.InnerText);
      }
    }
  }
}
