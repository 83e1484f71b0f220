/*
 * Tests a report-server client library: its connection factory, its request and result messages,
 * the string form of a connection and of a connect message, and the search service of the same
 * server. Every test calls Start first. Start sets the working directory, starts the CMS named
 * "cms1", adds one user, publishes objects 42 and 43, and returns the logged-on session that every
 * later call uses. Requests go through Send, which always sets the cookie "c1", so each test can
 * check that the cookie comes back. The server state that Start builds is static, so the tests
 * rely on the assembly setting that turns off parallel test runs.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.OcaFramework;
using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Ras21;
using BusinessObjects.Enterprise.Ras21.Messages;
using BusinessObjects.Enterprise.Ras21.Serialization;
using BusinessObjects.Enterprise.Ras21.Serialization.Oburl;
using BusinessObjects.Enterprise.Search;
using BusinessObjects.Enterprise.Security.Internal;
using Xunit;
using DocumentId = BusinessObjects.Enterprise.Ras21.Messages.GetConnection.DocumentId;

namespace BackEnd.Tests
{
    public class RASTests
    {
        /// <summary>
        /// The document kind passed to every connection this file opens.
        /// </summary>
        const string Kind = "CrystalEnterprise.Report";
        /// <summary>
        /// One culture object, passed to the factory, the connections and the deserializer alike.
        /// </summary>
        static readonly CultureInfo Locale = new CultureInfo("en-US");

        // The SDK stand-in's CMS with one user and two reports; the client reads its messages from the
        // working directory.
        static ISecuritySession Start()
        {
            Environment.CurrentDirectory = Priv.Here;
            EnterpriseServers.Start("cms1");
            EnterpriseServers.AddUser("administrator", "pw");
            // Object 42 is backed by a real file under data/ras, and the first test compares the
            // returned data with that file's bytes.
            EnterpriseServers.Publish(42, "AcSales", "Sales report", "CrystalReport", Path.Combine(Priv.Here, "data", "ras", "sales.rpt"));
            // Object 43 has no file. Its kind "Webi" is what the qualifier in the last test
            // filters on, and both titles contain "Sales", so a search for "sales" finds both
            // objects.
            EnterpriseServers.Publish(43, "AcForecast", "Sales forecast", "Webi", null);
            // The name, password and CMS name must match the AddUser and Start calls above, or the
            // logon has no user to match.
            return SecurityFactory.Factory.makeSecurityMgr().Logon("administrator", "pw", "cms1");
        }

        /// <summary>
        /// Wraps a header carrying cookie "c1" and the processing string in one FullRequest.
        /// processRequest fills the empty FullResult that is passed in, and Send returns that
        /// result to the caller.
        /// </summary>
        static FullResult Send(IRASConnection connection, string processing)
        {
            Request header = new Request();
            header.setCookie("c1");
            FullRequest request = new FullRequest();
            request.setRASRequest(header);
            request.setProcessingRequest(processing);
            FullResult result = new FullResult();
            connection.processRequest(request, result);
            return result;
        }

        // What a library caller hands in to read and write the OBURL form.
        class UrlFactory : IServerSerializerFactory, IServerDeserializerFactory
        {
            public IServerSerializer createSerializer() => new URLServerSerializer(this);
            public IServerDeserializer createDeserializer() => new URLServerDeserializer(this);
        }

        /// <summary>
        /// A connection opened by object id answers with "title: request" and the document's bytes.
        /// Its string form rebuilds a connection that still reaches the same document, and after
        /// free the original connection fails with root cause RASLIB5001.
        /// </summary>
        [Fact]
        public void DocumentConnectionByObjectIdCarriesOverAsAStringUntilFreed()
        {
            ISecuritySession session = Start();
            RASConnectionFactory factory = RASConnectionFactory.getFactory(Locale);
            IRASConnection connection = factory.getRASConnectionObjectId(Kind, Locale, session, 42);
            FullResult result = Send(connection, "getDocumentInfo");
            Assert.Equal("c1", result.getRASResult().getCookie());
            Assert.Equal("Sales report: getDocumentInfo", result.getProcessingResult());
            Assert.Equal(File.ReadAllBytes(Path.Combine(Priv.Here, "data", "ras", "sales.rpt")), result.getData());

            // The copy is rebuilt from the string alone, with null as the third argument, yet it
            // answers with the title of object 42.
            IRASConnection carried = factory.deserializeRASConnection(Locale, factory.serializeRASConnection(connection), null);
            Assert.Equal("Sales report: next", Send(carried, "next").getProcessingResult());

            // Only the original connection is freed here; the carried copy is never freed in this
            // test.
            connection.free();
            Assert.Equal("RASLIB5001", Assert.Throws<RASConnectionException>(() => Send(connection, "next")).RootCause);
        }

        // A session whose logon token the CMS never gave out.
        class ForgedSession : ISecuritySession
        {
            readonly ISecuritySession m_real;
            public ForgedSession(ISecuritySession real) { m_real = real; }
            public string LogonToken => "forged";
            public string APSName => m_real.APSName;
            public string UserUri => m_real.UserUri;
            public string ClusterName => m_real.ClusterName;
            public string SessionID => m_real.SessionID;
        }

        /// <summary>
        /// For a client file, the result is prefixed with the file name rather than a title, and
        /// the data returned is exactly the bytes of the stream passed in.
        /// </summary>
        [Fact]
        public void ClientFileBytesReachTheServer()
        {
            ISecuritySession session = Start();
            byte[] report = Encoding.UTF8.GetBytes("a report sent from the client");
            IRASConnection connection = RASConnectionFactory.getFactory(Locale).getRASConnectionClientFile(Kind, Locale, session, "mine.rpt", new MemoryStream(report));
            FullResult result = Send(connection, "getDocumentInfo");
            Assert.Equal("mine.rpt: getDocumentInfo", result.getProcessingResult());
            Assert.Equal(report, result.getData());
        }

        /// <summary>
        /// Covers three failures: a server path that does not exist, a token the CMS never issued,
        /// and an unknown object id.
        /// </summary>
        [Fact]
        public void ErrorResultsAndMissingDocumentsMapToTheirExceptions()
        {
            ISecuritySession session = Start();
            RASConnectionFactory factory = RASConnectionFactory.getFactory(Locale);
            IRASConnection missing = factory.getRASConnectionServerFile(Kind, Locale, session, "/no/such.rpt");
            // Creating the connection to the missing path does not throw; the error appears on the
            // first Send.
            RASException e = Assert.Throws<RASException>(() => Send(missing, "getDocumentInfo"));
            Assert.Equal(RASException.COM_FILEOPEN_ERROR, e.ErrorCode);
            Assert.Equal("The document /no/such.rpt could not be opened.", e.Message);
            Assert.Equal(CommonMessages.RASLIB101, e.RootCause);

            // A server's refusal of a forged token reaches the caller as the connection error with its message.
            IRASConnection forged = factory.getRASConnectionServerFile(Kind, Locale, new ForgedSession(session), "/no/such.rpt");
            // The path is the same missing file, yet the token error is reported instead of the
            // file-open error.
            RASConnectionException refused = Assert.Throws<RASConnectionException>(() => Send(forged, "getDocumentInfo"));
            Assert.Equal("The logon token is not valid.", refused.Message);
            Assert.Equal("RASLIB5002", refused.RootCause);

            // An object id the CMS does not hold is refused before any server is asked.
            Assert.Equal("RASLIB5027", Assert.Throws<RASConnectionException>(() => factory.getRASConnectionObjectId(Kind, Locale, session, 99)).RootCause);
        }

        /// <summary>
        /// Serializes a connect message to the OBURL string and reads it back into an empty
        /// GetConnection. The file name, id type and logon token survive the round trip, and so do
        /// non-ASCII text and the characters &amp;, &lt; and &gt; in a configuration value.
        /// </summary>
        [Fact]
        public void GetConnectionRoundTripsThroughOburl()
        {
            ISecuritySession session = Start();
            IDictionary configuration = new Hashtable { { "refresh", true }, { "pages", 3 }, { "title", "Übersicht & <Q>" } };
            GetConnection sent = new GetConnection(Locale, session, new DocumentId(DocumentId.TYPE_CLIENT, "Résumé été.rpt"), configuration);
            UrlFactory urls = new UrlFactory();
            IServerSerializer serializer = urls.createSerializer();
            sent.serialize(serializer);

            IServerDeserializer deserializer = urls.createDeserializer();
            // The deserializer must be loaded from the serializer's string before
            // received.deserialize can read anything from it.
            deserializer.initFromSerializedString(serializer.SerializedString, Locale);
            GetConnection received = new GetConnection();
            received.deserialize(deserializer, Locale);
            Assert.Equal(DocumentId.TYPE_CLIENT, received.getDocumentId().getIdType());
            Assert.Equal("Résumé été.rpt", received.getDocumentId().getId());
            Assert.Equal(session.LogonToken, received.getSecuritySession().LogonToken);
            Assert.Equal("Übersicht & <Q>", received.getConfiguration()["title"]);
            // The expected value is the int 3, not "3", so the value's integer type survives the
            // round trip as well.
            Assert.Equal(3, received.getConfiguration()["pages"]);
        }

        [Fact]
        public void SearchIndexesFindsAndCreatesDocuments()
        {
            ISecuritySession session = Start();
            ISearchService search = SearchService.GetService("cms1", session.UserUri, session.LogonToken, session.ClusterName);
            // The two documents counted are 42 and 43, the ones Start published.
            Assert.Equal("Indexed 2 documents", search.index());
            // Both titles match, joined by "; " in publish order.
            Assert.Equal("Sales report; Sales forecast", search.search("sales", "text"));
            CreateDocumentRequest request = search.NewCreateDocumentRequest();
            request.Title = "Sales by region";
            // The new document gets id "44", after the ids 42 and 43 that Start used.
            Assert.Equal("44", request.perform());
            // The new document is found without calling index again.
            Assert.Equal("Sales by region", search.search("region", "text"));
        }

        [Fact]
        public void SearchCommandCarriesQueryFormatAndQualifiers()
        {
            ISecuritySession session = Start();
            // The cast to the concrete SearchService is needed for defaultSearchOptions and the
            // six-argument search overload used below.
            SearchService search = (SearchService)SearchService.GetService("cms1", session.UserUri, session.LogonToken, session.ClusterName);
            SearchOptions options = search.defaultSearchOptions();
            options.addQualifier("SI_KIND", "Webi");

            // The command factory is built from the session's logon token. The command's ToString
            // output is parsed as XML so each field can be read back from its element under
            // cmd/param.
            ExecuteSearchCommand command = (ExecuteSearchCommand)new ClientCommandFactory(session.LogonToken).createCommand(ExecuteSearchCommand.id);
            command.queryString = "sales";
            command.format = "text";
            command.begin = 5;
            // The qualifiers come from the options, so the SI_KIND qualifier added above appears
            // in the XML.
            command.qualifiers = options.qualifiers();
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(command.ToString());
            Assert.Equal("sales", ((XmlElement)xml.SelectSingleNode("cmd/param/queryString")).GetAttribute("value"));
            Assert.Equal("text", ((XmlElement)xml.SelectSingleNode("cmd/param/format")).GetAttribute("value"));
            // The begin value is written as the begin attribute of the range element, not as an
            // element of its own.
            Assert.Equal("5", ((XmlElement)xml.SelectSingleNode("cmd/param/range")).GetAttribute("begin"));
            XmlElement qualifier = (XmlElement)xml.SelectSingleNode("cmd/param/qualifiers/qualifier");
            Assert.Equal("SI_KIND=Webi", qualifier.GetAttribute("property") + "=" + qualifier.GetAttribute("value"));

            // The server applies them: only the Webi document comes back, read into info objects.
            SearchResult result = search.search("sales", null, 0, 10, 1f, options);
            // Of the two documents matching "sales", only object 43 has kind Webi, so the count is
            // 1.
            Assert.Equal(1, result.TotalDocCount);
            Assert.Equal("Sales forecast", ((IInfoObject)result.HitObjects[0]).Properties.GetProperty(PropertyIds.SI_NAME).Value);
        }
    }
}
