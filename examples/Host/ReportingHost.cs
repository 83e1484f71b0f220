/*
 * Runs several reporting-library helpers over the command-line values. It encrypts the text and
 * decrypts it back, and builds a range string from the row numbers and one column. It then finds
 * the FROM position of the view SQL, the table's alias and join membership, and lists the modules
 * mapped to the table with each module's views.
 */
using System;
using System.Linq;
using garlaVik.UDF;
using SAP.Reporting;

namespace Host
{
    // The reporting add-in's part for 019/016: Host reporting <text> <rows, e.g. 1,2,3,7> <column> <view sql> <table>.
    static class ReportingHost
    {
        public static int Run(string[] args)
        {
            string crypted = Crypto.Encrypt(args[1]);
            Console.WriteLine("crypto: {0} -> {1}", crypted, Crypto.Decrypt(crypted));

            string range = null;
            // "1,2,3,7" becomes {1,2,3,7}, and a non-numeric entry makes int.Parse throw. The
            // range starts as null and is filled through the ref parameter.
            XLHelper.XLRange(args[2].Split(',').Select(int.Parse).ToArray(), new[] { int.Parse(args[3]) }, ref range);
            Console.WriteLine("range: " + range);

            int from = SQLParser.FromIndex(args[4]);
            Console.WriteLine("from at {0}, alias of {1}: \"{2}\", in main join: {3}", from, args[5],
                SQLParser.Alias(args[4], from + 4, args[5]), SQLParser.CheckIfTableIsPartOfMainJoin(args[4], args[5]));
            foreach (Module module in new TableToModuleMappingB1().GetModulesForTable(args[5]))
                Console.WriteLine("module {0} ({1}), views {2}", module.Name, module.Type,
                    string.Join(",", new ModuleToViewMappingB1().GetViewsForModule(module.Name)));
            return 0;
        }
    }
}
