using System;
using B1CRBridge.PLD.MetaData;
using B1CRBridge.PLD.Transform;
using B1CRBridge.PLD.VirtualPrinter;
using CrystalDecisions.CrystalReports.Engine;

namespace Host
{
    // The ERP client's part for 001: Host b1crbridge <report> <doc code> <items xml>.
    // Converts the report into layout records, then prints one line per record through PrintPort.
    static class B1CRBridgeHost
    {
        public static int Run(string[] args)
        {
            foreach (RITM item in ToPld.Convert(args[1], args[2]))
                Console.WriteLine("{0} {1} section {2} left {3} top {4} width {5} table {6} field {7}",
                    item.ItemId, item.FieldId, item.GetSectionCode(), item.ItemLeft, item.ItemTop, item.Width, item.FileName, item.FieldNum);

            ReportDocument doc = new ReportDocument();
            doc.Load(args[1]);
            PrintPort port = new PrintPort();
            port.Load(doc);
            port.ReportStart();
            foreach (RITM item in port.itemsList)
            {
                port.ReportLineStart(item.Container, item.ContIndex, 1);
                port.ReportData(item.ApplID, "value of " + item.FieldId, 20240131, item.ApplID * 1000000L, "", 0);
                port.ReportLineEnd();
            }
            port.ReportEnd();
            port.ExportXML(args[3]);
            Console.WriteLine("written: " + args[3]);
            return 0;
        }
    }
}
