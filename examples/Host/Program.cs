/*
 * Picks one part's Run method by the first command-line argument and hands it the whole argument
 * array, so each part reads its own values from args[1] onward. With no arguments or an unknown
 * name, it prints the known part names and exits with 1. Otherwise the part's return value becomes
 * the exit code.
 */
using System;
using System.Collections.Generic;

namespace Host
{
    // Plays the host program for the parts that another program loads: the first argument picks the part.
    static class Program
    {
        /// <summary>
        /// Names are matched exactly and case-sensitively. Adding a part means adding one entry
        /// here, and the usage line lists it automatically.
        /// </summary>
        static readonly Dictionary<string, Func<string[], int>> Parts = new Dictionary<string, Func<string[], int>>
        {
            { "belleria", BelleriaHost.Run },
            { "b1crbridge", B1CRBridgeHost.Run },
            { "craddin", CRAddInHost.Run },
            { "meta", MetaHost.Run },
            { "reporting", ReportingHost.Run },
            { "smtp", SmtpHost.Run },
            { "odata", ODataHost.Run },
            { "excel", ExcelHost.Run },
            { "webbridge", WebBridgeHost.Run },
            { "udo", UDOFormHost.Run },
            { "ras", RASHost.Run },
        };

        static int Main(string[] args)
        {
            Func<string[], int> run;
            // Length is tested first, so args[0] is never read from an empty array.
            if (args.Length == 0 || !Parts.TryGetValue(args[0], out run))
            {
                Console.WriteLine("Host <part> ...; parts: " + string.Join(", ", Parts.Keys));
                return 1;
            }
            return run(args);
        }
    }
}
