using System;
using System.IO;
using System.Windows.Forms;
using cscB1CRAddIn;
using CRAddIn.Controls;
using CrystalDecisions.CrystalReports.Engine;
using SAPbobsCOM;

namespace Host
{
    // The report designer's part for 007: Host craddin <report> <layout name> <user> <password> <superuser Y|N> <permission 894>.
    // The company's user is made in the data-interface stand-in; the logon and Save As dialogs are
    // answered with the command line's values, as the user would type them.
    static class CRAddInHost
    {
        public static int Run(string[] args)
        {
            Store.AddUser(args[3], args[4], args[5] == "Y").Permissions["894"] = int.Parse(args[6]);
            // The add-in saves the report it is given, so it works on a copy.
            string report = Path.Combine(Path.GetTempPath(), Path.GetFileName(args[1]));
            File.Copy(args[1], report, true);
            var timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form f in System.Windows.Forms.Application.OpenForms)
                {
                    if (f is FormB1LogIn) { f.Controls["txtUser"].Text = args[3]; f.Controls["txtPassword"].Text = args[4]; }
                    else if (f is FormSaveAs) ((FormSaveAs)f).ReportName = args[2];
                    else continue;
                    ((Button)f.AcceptButton).PerformClick();
                    return;
                }
            };
            timer.Start();
            using (var addIn = new AddIn())
            {
                try
                {
                    Console.WriteLine("new layout: " + addIn.OnCommand("SaveAs", report));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("refused: " + ex.Message);
                    return 1;
                }
            }
            foreach (ReportLayout layout in Store.Layouts.Values)
            {
                string copy = Path.Combine(Path.GetTempPath(), layout.LayoutCode + ".rpt.xml");
                File.WriteAllBytes(copy, Convert.FromBase64String(Store.Blobs["RDOC.Template:DocCode=" + layout.LayoutCode]));
                var doc = new ReportDocument();
                doc.Load(copy);
                Console.WriteLine("{0} by {1}: reloaded, title \"{2}\"", layout.LayoutCode, layout.Author, doc.SummaryInfo.ReportTitle);
            }
            return 0;
        }
    }
}
