using System;
using Excel = Microsoft.Office.Interop.Excel;

namespace Host
{
    // The ERP client's part for 013: Host excel <server node> <database> <user> <password> <package> <cube> [<other cube>].
    // Checks the cubes over ODBC (the HDBODBC32 driver, see .ci/run), then builds the pivot table and
    // chart on the first cube in the spreadsheet stand-in.
    static class ExcelHost
    {
        public static int Run(string[] args)
        {
            var wrapper = new ExcelWrapper.ExcelWrapper();
            for (int i = 6; i < args.Length; i++)
            {
                bool found = wrapper.IsPackageCubeValid(args[1], args[2], args[3], args[4], args[5], args[i]);
                Console.WriteLine("cube {0}.{1}: {2} ({3})", args[5], args[i], found, wrapper.GetErrorType());
            }
            wrapper.Initialize();
            wrapper.ConnectToMDXServer(args[6], "Cube " + args[6], "Provider=MSOLAP;Data Source=" + args[1] + ";User ID=" + args[3] + ";Password=" + args[4] + ";", args[6], Excel.XlCmdType.xlCmdCube);
            Console.WriteLine("pivot on {0}: {1}, Excel {2}, window {3}", args[6], wrapper.GetErrorType(), wrapper.GetExcelVersion(), wrapper.GetWindowHandle());
            return 0;
        }
    }
}
