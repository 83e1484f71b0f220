/*
 * Collects a report and, when it is a main report, each of its subreports into one list with the
 * given document first. ToPld walks this list to process every document of a report.
 */
using System.Collections.Generic;

using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace B1CRBridge
{
    public class CrystalReportUtil
    {
        public static List<ReportDocument> GetAllReportDocument(ReportDocument document)
        {
            Logger.LogInfo("CrystalReportUtil:GetAllReportDocument()", new object[0]);
            List<ReportDocument> lDocument = new List<ReportDocument>();
            lDocument.Add(document);

            // Subreports are enumerated only for a top-level report, so passing a subreport yields
            // a one-item list.
            if (!document.IsSubreport)
            {
                foreach (ReportDocument sub in document.Subreports)
                {
                    lDocument.Add(sub);
                }
            }

            return lDocument;
        }
    }
}
