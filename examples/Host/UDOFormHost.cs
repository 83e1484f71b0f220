/*
 * Plays one client session with the add-in. It seeds the client database with a single @MYORDER
 * row, connects the add-in and opens a form from the SRF text. It then presses folders, adds a
 * matrix line through the context menu, types values and presses item "1", printing the form after
 * each stage. At the end it lists every database row, reopens the form with "42", prints the
 * status bar messages and the trace log, and disconnects. The middle steps all act on the form
 * taken as active right after the first OpenForm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SAPbouiCOM;
using UDOFormManagement;
using UDOFormManagement.FormUtility;

namespace Host
{
    // The ERP client's part for 022: Host udo <document.srf>. Runs a client (the SAPbouiCOM stand-in)
    // with one order in its database, loads the add-in, opens a new document form from the SRF, presses
    // a folder, adds a line from the context menu, fills it in, presses OK, and prints the form's state,
    // the database and the log; then finds the order by number and unloads the add-in.
    static class UDOFormHost
    {
        public static int Run(string[] args)
        {
            string srf = File.ReadAllText(args[1]);
            string log = Path.Combine(Path.GetTempPath(), "udo-host");
            Directory.CreateDirectory(log);
            // USERPROFILE points at the temp folder before the client and add-in start, and the
            // log file read at the end is looked for in that same folder.
            Environment.SetEnvironmentVariable("USERPROFILE", log);
            Application client = new Application("manager", "pw");
            // The running client is set before the connector connects.
            Application.Running = client;
            client.Database["@MYORDER"] = new List<Dictionary<string, string>>
            {
                new Dictionary<string, string> { { "DocEntry", "57" }, { "DocNum", "41" }, { "U_Remark", "earlier order" } }
            };

            B1UDOConnector connector = new B1UDOConnector();
            connector.Connect("ui-api");
            UDOFormManager.Instance.OpenForm("MYORDER", srf, "", 3);
            Form form = client.Forms.ActiveForm;
            Print("opened", form);

            // F2 is pressed and the pane level is printed, then F1 is pressed.
            form.PressItem("F2");
            Console.WriteLine("folder F2 pressed: pane {0}, matrix in the settings {1}", form.PaneLevel, form.Settings.MatrixUID);
            form.PressItem("F1");

            // The right-click on row 1, column "Item" of M1 comes first, then the
            // "MYORDER_Add_Line" menu is activated. Afterwards cells in rows 1 and 2 are filled.
            form.RightClick("M1", 1, "Item");
            client.Menus.Item("MYORDER_Add_Line").Activate();
            Matrix lines = (Matrix)form.Items.Item("M1").Specific;
            ((EditText)lines.GetCellSpecific("Item", 1)).Value = "A100";
            ((EditText)lines.GetCellSpecific("Item", 2)).Value = "B200";
            ((EditText)form.Items.Item("Remark").Specific).Value = "new order";
            Print("after add line", form);

            form.PressItem("1");
            Print("after OK", form);
            foreach (KeyValuePair<string, List<Dictionary<string, string>>> table in client.Database)
                foreach (Dictionary<string, string> row in table.Value)
                    Console.WriteLine("  {0}: {1}", table.Key, string.Join(", ", Fields(row)));

            // Opens the form again with "42" as the third argument, and the newly active form is
            // printed.
            UDOFormManager.Instance.OpenForm("MYORDER", srf, "42", 3);
            Print("found 42", client.Forms.ActiveForm);

            foreach (string message in client.StatusBarMessages) Console.WriteLine("status bar: " + message);
            string file = Path.Combine(log, "B1-UDO-trace-log.txt");
            // A missing log file prints "(nothing logged)" instead of throwing.
            Console.WriteLine("log {0}: {1}", file, File.Exists(file) ? File.ReadAllText(file) : "(nothing logged)");
            connector.Disconnect();
            return 0;
        }

        /// <summary>
        /// Yields "Key=Value" pairs lazily, in the dictionary's enumeration order.
        /// </summary>
        static IEnumerable<string> Fields(Dictionary<string, string> row)
        {
            foreach (KeyValuePair<string, string> field in row) yield return field.Key + "=" + field.Value;
        }

        static void Print(string step, Form form)
        {
            Matrix lines = (Matrix)form.Items.Item("M1").Specific;
            List<string> cells = new List<string>();
            // Matrix rows are 1-based, so the loop runs from 1 through RowCount. Each cell prints
            // as "#":"Item".
            for (int row = 1; row <= lines.RowCount; row++)
                cells.Add(((EditText)lines.GetCellSpecific("#", row)).Value + ":" + ((EditText)lines.GetCellSpecific("Item", row)).Value);
            Console.WriteLine("{0}: form {1}, mode {2}, DocNum {3}, remark '{4}', lines [{5}]", step, form.UniqueID, form.Mode,
                ((EditText)form.Items.Item("DocNum").Specific).Value, ((EditText)form.Items.Item("Remark").Specific).Value,
                string.Join(" ", cells));
        }
    }
}
