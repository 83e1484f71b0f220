using System;
using System.IO;
using BELLERIA.Runtime;

namespace Host
{
    // The ERP client's part for 003: Host belleria <package> <input file> <output folder>.
    // The package key and IV are the runtime's settings BELLERIA_PACKAGE_KEY and BELLERIA_PACKAGE_IV (base64).
    static class BelleriaHost
    {
        public static int Run(string[] args)
        {
            FlowInstance flow = new FlowManager().GetInstance(File.ReadAllBytes(args[1]), false);
            foreach (MappingInstance mapping in flow.GetMappingInstances())
            {
                int failed = Print("input", mapping.GetTreeInstances()[0].SetContentFilePath(args[2]));
                if (failed > 0) continue;
                Print("output", mapping.ExecuteAndValidate());
                mapping.SetOutputPath(args[3]);
                Console.WriteLine("written: " + mapping.GetOutputTempFilePath());
            }
            flow.Clean();
            return 0;
        }

        static int Print(string tree, ValidateMessage[] messages)
        {
            foreach (ValidateMessage m in messages)
                Console.WriteLine("{0} message (severity {1}): {2} {3}", tree, m.GetSeverity(), m.GetText(), m.GetExceptionMessage());
            return messages.Length;
        }
    }
}
