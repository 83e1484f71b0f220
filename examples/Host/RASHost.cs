using System;
using System.Globalization;
using System.Text;
using BusinessObjects.Enterprise.OcaFramework;
using BusinessObjects.Enterprise.Ras21;
using BusinessObjects.Enterprise.Ras21.Messages;
using BusinessObjects.Enterprise.Search;
using BusinessObjects.Enterprise.Security.Internal;

namespace Host
{
    // The report server client's user for 011: Host ras <report file>. Starts the SDK stand-in's CMS with
    // one user and two published reports (object 42 kept in the file given), logs on, opens a document
    // connection by object id, sends a request, carries the connection over as a string and sends
    // another, frees it, opens a server file that does not exist, and runs the search server's index,
    // a search and a new document.
    static class RASHost
    {
        public static int Run(string[] args)
        {
            string file = System.IO.Path.GetFullPath(args[1]);
            // The client's messages are read from RAS21Resources.resources in the working directory.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            EnterpriseServers.Start("cms1");
            EnterpriseServers.AddUser("administrator", "pw");
            EnterpriseServers.Publish(42, "AcSalesCuid", "Sales report", "CrystalReport", file);
            EnterpriseServers.Publish(43, "AcForecastCuid", "Sales forecast", "Webi", null);
            ISecuritySession session = SecurityFactory.Factory.makeSecurityMgr().Logon("administrator", "pw", "cms1");

            CultureInfo locale = new CultureInfo("en-US");
            RASConnectionFactory factory = RASConnectionFactory.getFactory(locale);
            IRASConnection connection = factory.getRASConnectionObjectId("CrystalEnterprise.Report", locale, session, 42);
            Send(connection, "getDocumentInfo");
            string carried = factory.serializeRASConnection(connection);
            Console.WriteLine("serialized connection: " + carried);
            Send(factory.deserializeRASConnection(locale, carried, null), "getPageCount");
            connection.free();
            Console.WriteLine("freed");

            try
            {
                Send(factory.getRASConnectionServerFile("CrystalEnterprise.Report", locale, session, "/no/such/report.rpt"), "getDocumentInfo");
            }
            catch (RASException e)
            {
                Console.WriteLine("missing file: " + e.ErrorCode + " " + e.Message + " [" + e.RootCause + "]");
            }

            ISearchService search = SearchService.GetService("cms1", session.UserUri, session.LogonToken, session.ClusterName);
            Console.WriteLine("index: " + search.index());
            Console.WriteLine("search 'sales': " + search.search("sales", "text"));
            CreateDocumentRequest request = search.NewCreateDocumentRequest();
            request.Title = "Sales by region";
            Console.WriteLine("new document id: " + request.perform());
            Console.WriteLine("search 'region': " + search.search("region", "text"));
            return 0;
        }

        static void Send(IRASConnection connection, string processing)
        {
            Request header = new Request();
            header.setCookie("cookie-1");
            header.setReqTraceId(1);
            FullRequest request = new FullRequest();
            request.setRASRequest(header);
            request.setProcessingRequest(processing);
            FullResult result = new FullResult();
            connection.processRequest(request, result);
            Console.WriteLine("request '{0}': cookie {1}, result '{2}', {3} bytes: {4}", processing, result.getRASResult().getCookie(),
                result.getProcessingResult(), result.getData().Length, Encoding.UTF8.GetString(result.getData()).Trim());
        }
    }
}
