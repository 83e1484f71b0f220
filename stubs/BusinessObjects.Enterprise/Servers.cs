// Stand-in for the report server SDK and its servers, which can't be had here. The servers (the
// CMS, a report application server, a search server) are not rebuilt: EnterpriseServers.Start makes
// plain ones in this process, and the SDK's client classes reach them through ServiceMgr and the ORB
// of Framework.cs and Corba.cs instead of the network.
// - CMS: users (AddUser) and logon tokens; info objects (Publish) that InfoStore queries
//   "... WHERE SI_ID=n" or "SI_CUID='x'" find.
// - Report application server ("cacheserver"): opens a document by server file, client bytes, CUID,
//   object id or as new, and answers each request with a result naming the document; a document
//   whose file can't be read answers the file-open error. Processing is not done: the processing
//   result is the document's name and the request, the data its bytes.
// - Search server ("pjs"): indexes the published objects, finds those whose name holds the query
//   (and whose properties match the qualifiers), and creates documents.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using BusinessObjects.Enterprise.Exception;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.OcaFramework.Oca;
using BusinessObjects.Enterprise.OcaFramework.Oca.OCAras21;
using BusinessObjects.Enterprise.OcaFramework.Oca.OCAsearch;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Security.Internal;
using CORBA = BusinessObjects.ThirdParty.OMG.CORBA;

namespace BusinessObjects.Enterprise.OcaFramework
{
    using SecuritySession = BusinessObjects.Enterprise.Security.Internal.SecuritySession;

    public static class EnterpriseServers
    {
        private static readonly List<EnterpriseServer> s_servers = new List<EnterpriseServer>();
        private static readonly Dictionary<string, string> s_users = new Dictionary<string, string>();
        private static readonly Dictionary<string, SecuritySession> s_tokens = new Dictionary<string, SecuritySession>();
        private static readonly List<PropertyBag> s_objects = new List<PropertyBag>();
        internal static readonly string[] Kinds = { "Folder", "CrystalReport", "Webi", "Universe" };

        /// <summary>Starts a CMS of that name with a report application server and a search server; no users, no objects.</summary>
        public static void Start(string cms)
        {
            lock (s_servers)
            {
                s_servers.Clear(); s_users.Clear(); s_tokens.Clear(); s_objects.Clear();
                s_servers.Add(new EnterpriseServer(cms, "aps"));
                s_servers.Add(new EnterpriseServer(cms + ".ReportApplicationServer", "cacheserver"));
                s_servers.Add(new EnterpriseServer(cms + ".SearchServer", "pjs"));
            }
        }

        public static void AddUser(string user, string password) { lock (s_servers) s_users[user] = password; }

        /// <summary>Publishes an info object; file is where a report's document is kept.</summary>
        public static void Publish(int id, string cuid, string name, string kind, string file)
        {
            PropertyBag bag = new PropertyBag();
            bag.SetProperty(PropertyIds.SI_ID, id);
            bag.SetProperty(PropertyIds.SI_CUID, cuid);
            bag.SetProperty(PropertyIds.SI_NAME, name);
            bag.SetProperty(PropertyIds.SI_KIND, kind);
            bag.SetProperty(PropertyIds.SI_PARENTID, 0);
            bag.SetProperty(PropertyIds.SI_FILES, file ?? "");
            bag.SetProperty(PropertyIds.SI_MACHINECHOICE, 0);
            bag.SetProperty(PropertyIds.SI_MACHINE, 0);
            lock (s_servers) s_objects.Add(bag);
        }

        internal static List<PropertyBag> Objects { get { lock (s_servers) return s_objects.ToList(); } }

        internal static EnterpriseServer Find(OcaFramework.ServerSpec spec)
        {
            string kind = spec.Kind.StartsWith("dpscache") ? "cacheserver" : spec.Kind;
            // A spec named after its CMS takes any server of the kind in that CMS's cluster.
            bool any = string.IsNullOrEmpty(spec.Name) || spec.Name == spec.APS;
            lock (s_servers) return s_servers.FirstOrDefault(s => s.Kind == kind && (any || s.Name == spec.Name));
        }

        internal static string[] Names(string kind) { lock (s_servers) return s_servers.Where(s => s.Kind == kind).Select(s => s.Name).ToArray(); }

        internal static ISecuritySession Logon(string user, string password, string cms)
        {
            lock (s_servers)
            {
                string known;
                if (Names("aps").All(n => n != cms)) throw new SDKException("No CMS named " + cms, null);
                if (!s_users.TryGetValue(user, out known) || known != password) throw new SDKException("Enter a valid user name and password.", null);
                string id = (s_tokens.Count + 1).ToString();
                // Tokens made here never expire and stay valid until Start runs again, unlike
                // logon tokens of the real CMS, which lapse.
                SecuritySession session = new SecuritySession(cms, "osca://" + cms + "/" + user, cms + "@" + id + "T" + Guid.NewGuid().ToString("N"), "@" + cms, id);
                s_tokens[session.LogonToken] = session;
                return session;
            }
        }

        /// <summary>The session of a token given out by Logon; any other token throws.</summary>
        internal static ISecuritySession LogonWithToken(string cms, string token)
        {
            SecuritySession session;
            lock (s_servers)
                if (token == null || !s_tokens.TryGetValue(token, out session)) throw new SDKException("The logon token is not valid.", null);
            return session;
        }

        /// <summary>What a server does with a call: a token Logon did not give out is refused.</summary>
        internal static void CheckToken(string token)
        {
            try { LogonWithToken("", token); }
            catch (SDKException e) { throw new oca_abuse(1, e.Message); }
        }

        internal static IEnumerable<PropertyBag> Query(string query)
        {
            // Only the first "WHERE SI_x = value" condition is used. Any AND, OR, IN or ORDER BY
            // is ignored, and so are the SELECT list and the FROM table, which the CMS query
            // language all applies.
            Match where = Regex.Match(query, @"WHERE\s+(SI_\w+)\s*=\s*(?:'((?:[^']|'')*)'|(\d+))", RegexOptions.IgnoreCase);
            if (!where.Success) throw new SDKException("The query is not supported: " + query, null);
            string field = where.Groups[1].Value.ToUpperInvariant();
            string value = where.Groups[2].Success ? where.Groups[2].Value.Replace("''", "'") : where.Groups[3].Value;
            return Objects.Where(o => o.getItem(field) != null && Convert.ToString(o.getItem(field).Value) == value);
        }

        internal static PropertyBag Unpack(string text)
        {
            PropertyBag bag = new PropertyBag();
            WireOb3Unpacker unpacker = new WireOb3Unpacker();
            unpacker.initialize(text);
            bag.unpack(unpacker);
            return bag;
        }

        internal static string Pack(PropertyBag bag) { return (string)new WireOb3Packer().pack(bag, 0, 0, false); }
    }

    internal class EnterpriseServer
    {
        internal EnterpriseServer(string name, string kind) { Name = name; Kind = kind; }
        internal string Name { get; private set; }
        internal string Kind { get; private set; }

        /// <summary>A service of this server for the user of the token.</summary>
        internal CORBA.Object GetService(string svc, string token)
        {
            EnterpriseServers.CheckToken(token);
            if (Kind == "cacheserver" && svc == "BlockingDocumentConnectionRepository") return new DocumentRepository();
            if (Kind == "pjs" && svc == "PlatformSearchServiceOCA") return new SearchEngine();
            throw new oca_abuse(1, Name + " has no service " + svc);
        }
    }

    internal class DocumentRepository : CORBA.Servant, BlockingDocumentConnectionRepository
    {
        public void free() { CheckExists(); _release(); }

        public void getBlockingDocumentConnection(string serGetConnection, byte[] document, BlockingDocumentConnectionHolder connection)
        {
            CheckExists();
            PropertyBag request = EnterpriseServers.Unpack(serGetConnection);
            if (request.GetString("CLSID") != "G12") throw new oca_abuse(1, "Not a connection request: " + request.GetString("CLSID"));
            EnterpriseServers.CheckToken(request.GetString("UriSec"));
            PropertyBag id = EnterpriseServers.Unpack(request.GetString("UriRpt"));
            string type = id.GetString("T"), key = id.GetString("I");
            string name = key, file = null;
            byte[] content = null;
            switch (type)
            {
                case "1": file = key; break;
                case "2": content = document; break;
                case "3":
                case "4":
                    PropertyBag found = EnterpriseServers.Objects.FirstOrDefault(o => Convert.ToString(o.getItem(type == "3" ? PropertyIds.SI_CUID : PropertyIds.SI_ID).Value) == key);
                    if (found == null) throw new oca_abuse(3, "No such document: " + key);
                    name = found.GetString(PropertyIds.SI_NAME);
                    file = found.GetString(PropertyIds.SI_FILES);
                    break;
                case "5": name = "Untitled"; content = new byte[0]; break;
                default: throw new oca_abuse(1, "Unknown document id type " + type);
            }
            if (file != null && File.Exists(file)) content = File.ReadAllBytes(file);
            connection.value = new DocumentConnection(name, content);
        }
    }

    internal class DocumentConnection : CORBA.Servant, BlockingDocumentConnection
    {
        private readonly string m_name;
        private readonly byte[] m_content;

        internal DocumentConnection(string name, byte[] content) { m_name = name; m_content = content; }

        public void free() { CheckExists(); _release(); }

        public void post(string serRASRequest, string procReq, byte[] procReqData, CORBA.StringHolder serRASResult, CORBA.StringHolder procResult, SeqOctetHolder procResultData)
        {
            CheckExists();
            PropertyBag request = EnterpriseServers.Unpack(serRASRequest);
            PropertyBag result = new PropertyBag();
            result.SetProperty("CLSID", "RS");
            result.SetProperty("C", request.GetString("C"));
            result.SetProperty("S", false);
            result.SetProperty("A", false);
            result.SetProperty("EC", m_content == null ? 4 : 0);
            result.SetProperty("EM", m_content == null ? "Cannot open the document " + m_name : "");
            PropertyBag names = new PropertyBag();
            names.SetProperty(OcaPropertyIDs.SI_TOTAL, 1);
            names.SetProperty("1", m_name);
            result.SetProperty("DN", names);
            serRASResult.value = EnterpriseServers.Pack(result);
            procResult.value = m_content == null ? "" : m_name + ": " + procReq;
            procResultData.value = m_content ?? new byte[0];
        }
    }

    internal class SearchEngine : CORBA.Servant, ISearch
    {
        public string executeRequest(string request)
        {
            CheckExists();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(request);
            XmlElement cmd = doc.DocumentElement;
            try { EnterpriseServers.LogonWithToken("", cmd.GetAttribute("ltoken")); }
            catch (SDKException e) { return Reply("error", e.Message); }
            List<PropertyBag> objects = EnterpriseServers.Objects;
            switch (cmd.GetAttribute("id"))
            {
                case "0":
                    return Reply("content", "Indexed " + objects.Count + " documents");
                case "1":
                    string query = Value(cmd, "queryString").ToLowerInvariant();
                    List<PropertyBag> hits = objects.Where(o => o.GetString(PropertyIds.SI_NAME).ToLowerInvariant().Contains(query)).ToList();
                    foreach (XmlElement qualifier in cmd.SelectNodes("param/qualifiers/qualifier"))
                        hits = hits.Where(o => o.GetString(qualifier.GetAttribute("property")) == qualifier.GetAttribute("value")).ToList();
                    string format = Value(cmd, "format");
                    return Reply("content", format == "" ? Hits(hits) : string.Join("; ", hits.Select(h => h.GetString(PropertyIds.SI_NAME))));
                case "2":
                    XmlElement newDoc = (XmlElement)cmd.SelectSingleNode("param/newDoc");
                    int id = objects.Select(o => o.GetInt(PropertyIds.SI_ID)).DefaultIfEmpty(0).Max() + 1;
                    EnterpriseServers.Publish(id, "doc" + id, newDoc.GetAttribute("title"), "Webi", null);
                    return Reply("content", id.ToString());
            }
            return Reply("error", "Unknown command " + cmd.GetAttribute("id"));
        }

        private static string Value(XmlElement cmd, string element)
        {
            XmlElement node = cmd.SelectSingleNode("param/" + element) as XmlElement;
            return node == null ? "" : node.GetAttribute("value");
        }

        private static string Reply(string element, string text)
        {
            XmlDocument reply = new XmlDocument();
            XmlElement result = reply.CreateElement("result");
            reply.AppendChild(result);
            result.AppendChild(reply.CreateElement(element)).InnerText = text;
            return reply.OuterXml;
        }

        /// <summary>The hits in the form the search result reads: documents, no queries, categories or suggestions.</summary>
        private static string Hits(List<PropertyBag> hits)
        {
            PropertyBag docs = new PropertyBag();
            docs.SetProperty(OcaPropertyIDs.SI_TOTAL, hits.Count);
            for (int i = 0; i < hits.Count; i++) docs.SetProperty((i + 1).ToString(), hits[i]);
            PropertyBag none = new PropertyBag();
            none.SetProperty(OcaPropertyIDs.SI_TOTAL, 0);
            PropertyBag page = new PropertyBag();
            page.SetProperty("SI_ESTIMATED_PAGES", 1);
            page.SetProperty("SI_HIT_DOCCOUNT", hits.Count);
            page.SetProperty("SI_HIT_HITCOUNT", hits.Count);
            page.SetProperty("SI_PAGE_FACTOR", 1.0);
            PropertyBag xrl = new PropertyBag();
            xrl.SetProperty(PropertyIds.SI_HIT_DOCS, docs);
            xrl.SetProperty(PropertyIds.SI_HIT_QUERIES, none);
            xrl.SetProperty(PropertyIds.SI_HIT_CATEGORIES, none);
            xrl.SetProperty(PropertyIds.SI_HIT_SUGGESTIONS, none);
            xrl.SetProperty("SI_HIT_PAGE_INFO", page);
            return EnterpriseServers.Pack(xrl);
        }
    }
}
