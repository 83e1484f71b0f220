using System;
using System.IO;
using BELLERIA.Runtime;

namespace Host
{
    // The ERP client's part for 003: Host belleria <package> <input file> <output folder> [<report> <text file>].
    // The package key and IV are the runtime's settings BELLERIA_PACKAGE_KEY and BELLERIA_PACKAGE_IV (base64).
    static class BelleriaHost
    {
        public static int Run(string[] args)
        {
            FlowInstance flow = new FlowManager().GetInstance(File.ReadAllBytes(args[1]), false);
            foreach (MappingInstance mapping in flow.GetMappingInstances())
            {
                // The runtime checks its inputs itself (CheckInputs) and decides whether to map.
                Print("input", mapping.GetTreeInstances()[0].SetContentFilePath(args[2]));
                Print("output", mapping.ExecuteAndValidate());
                mapping.SetOutputPath(args[3]);
                Console.WriteLine("written: " + mapping.GetOutputTempFilePath());
            }
            if (args.Length > 5)
            {
                string xml = flow.ExportCRToXML(args[4], args[5]);
                Console.WriteLine("report: " + xml);
                if (xml.Length > 0) Console.WriteLine(File.ReadAllText(xml));
            }
            flow.Clean();
            return 0;
        }

        static void Print(string tree, ValidateMessage[] messages)
        {
            foreach (ValidateMessage m in messages)
                Console.WriteLine("{0} message (severity {1}): {2} {3}", tree, m.GetSeverity(), m.GetText(), m.GetExceptionMessage());
        }
    }
}
