using System;
using System.Runtime.InteropServices;

namespace cscB1CRAddIn
{
    /// <summary>
    /// The add-in the report designer creates: it keeps one Worker and runs the designer's menu
    /// commands on the open report file.
    /// </summary>
    [ComVisible(true)]
    [ProgId("cscB1CRAddIn.AddIn")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class AddIn : IDisposable
    {
        private readonly Worker worker = new Worker();

        /// <summary>
        /// Save and SaveAs return true when a new layout was made; errors reach the designer as
        /// the add-in's exceptions.
        /// </summary>
        public bool OnCommand(string command, string reportFile)
        {
            worker.ReportFile = reportFile;
            switch (command)
            {
                case "Save": return worker.Save(false);
                case "SaveAs": return worker.Save(true);
                case "Preview": worker.Preview(); return false;
                case "Translate": worker.Translate(); return false;
                case "Logoff": worker.Logoff(); return false;
            }
            throw new ArgumentException("Unknown command " + command);
        }

        public void Dispose()
        {
            worker.Dispose();
        }
    }
}
