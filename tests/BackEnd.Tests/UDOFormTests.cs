/*
 * Tests a manager that opens forms for user-defined objects from SRF text inside a simulated UI
 * client. WithClient makes a new client the running application, connects the add-in, runs the
 * test body and always disconnects afterwards. A test seeds the client's in-memory tables and
 * opens a form with UDOFormManager.Instance.OpenForm. It then acts through the client, pressing
 * items, right-clicking cells, sending keys, answering message boxes and activating menus. Finally
 * it checks the form's fields, its matrix lines, and the rows added to or removed from the tables.
 * RecordingCommand is the action that a package binds to an item, and it writes each run into a
 * static list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SAPbouiCOM;
using UDOFormManagement;
using UDOFormManagement.CommandUtilityTests;
using UDOFormManagement.FormUtility;
using Xunit;

namespace UDOFormManagement.CommandUtilityTests
{
    // A package's action: records the parameter and the item it ran for.
    public class RecordingCommand : UDOCommandUtility.UDOItemCommandBase
    {
        /// <summary>
        /// The list is static and outlives each test, so the test that uses it clears it first.
        /// </summary>
        public static readonly List<string> Runs = new List<string>();

        public override bool Invoke()
        {
            // Each entry has the form parameter@item plus the phase, for example "p1@F2 before".
            Runs.Add(CommandParam + "@" + EventSource.UID + (EventArgs.BeforeAction ? " before" : " after"));
            // After this returns true, the item press still does its own work: F2 still switches
            // to M2.
            return true;
        }
    }
}

namespace BackEnd.Tests
{
    public class UDOFormTests
    {
        /// <summary>
        /// Reads an SRF file from data/udo under the test's base directory.
        /// </summary>
        static string Srf(string name) => File.ReadAllText(Path.Combine(Priv.Here, "data", "udo", name));

        // The client runs with the add-in loaded around the test, as it does when it loads it.
        static void WithClient(Action<Application> test)
        {
            Application client = new Application("manager", "pw");
            Application.Running = client;
            B1UDOConnector connector = new B1UDOConnector();
            connector.Connect("ui-api");
            // The finally block disconnects the add-in even when an assertion inside the test body
            // throws.
            try { test(client); }
            finally { connector.Disconnect(); }
        }

        /// <summary>
        /// Takes alternating names and values: Row("DocEntry", "57", "DocNum", "41") gives
        /// DocEntry=57 and DocNum=41. An odd count throws on the last fields[i + 1], and a repeated
        /// name keeps its later value.
        /// </summary>
        static Dictionary<string, string> Row(params string[] fields)
        {
            var row = new Dictionary<string, string>();
            for (int i = 0; i < fields.Length; i += 2) row[fields[i]] = fields[i + 1];
            return row;
        }

        static string Text(Form form, string uid) => ((EditText)form.Items.Item(uid).Specific).Value;

        static string Lines(Form form)
        {
            var matrix = (Matrix)form.Items.Item("M1").Specific;
            var ids = new List<string>();
            // Matrix rows are numbered from 1 to RowCount. The "#" column holds each line's
            // number, so an empty matrix gives "".
            for (int row = 1; row <= matrix.RowCount; row++) ids.Add(((EditText)matrix.GetCellSpecific("#", row)).Value);
            return string.Join(",", ids);
        }

        [Fact]
        public void DocumentFormNumbersANewDocumentAndAddsItWithItsLines()
        {
            WithClient(client =>
            {
                // One stored order has DocNum 41, so the new form proposes 42.
                client.Database["@MYORDER"] = new List<Dictionary<string, string>> { Row("DocEntry", "57", "DocNum", "41") };
                UDOFormManager.Instance.OpenForm("MYORDER", Srf("document.srf"), "", 3);
                Form form = client.Forms.ActiveForm;
                // The first form of object MYORDER gets the suffix 1, and a second form opened
                // from a changed SRF gets 2.
                Assert.Equal("UDO_F_MYORDER1", form.UniqueID);
                Assert.True(form.Visible);
                Assert.Equal("42", Text(form, "DocNum"));
                Assert.Equal("1", Lines(form));

                form.PressItem("F2");
                // Pressing F2 switches the form to matrix M2, and pressing F1 returns it to the
                // first pane.
                Assert.Equal("M2", form.Settings.MatrixUID);
                // The border follows the matrix of the pane shown.
                form.Resize(800, 600);
                // The sizes expected for the U_RC border around M2 at a form size of 800 by 600.
                Assert.Equal(195, form.Items.Item("U_RC").Height);
                Assert.Equal(423, form.Items.Item("U_RC").Width);
                form.PressItem("F1");

                ((EditText)((Matrix)form.Items.Item("M1").Specific).GetCellSpecific("Item", 1)).Value = "A100";
                // Adding writes the header under the next DocEntry, 58, and the line under the
                // same DocEntry with LineId 1. The form then clears to propose DocNum 43 with one
                // empty line.
                form.PressItem("1");
                Assert.Contains(client.Database["@MYORDER"], r => r["DocEntry"] == "58" && r["DocNum"] == "42");
                Assert.Contains(client.Database["@MYORDERL1"], r => r["DocEntry"] == "58" && r["U_Item"] == "A100" && r["LineId"] == "1");
                Assert.Equal("43", Text(form, "DocNum"));
                Assert.Equal("1", Lines(form));
            });
        }

        [Fact]
        public void MasterDataFormFindsTheRecordByItsCode()
        {
            WithClient(client =>
            {
                client.Database["@MYITEM"] = new List<Dictionary<string, string>>
                    { Row("DocEntry", "1", "Code", "C0", "Name", "Bolt"), Row("DocEntry", "2", "Code", "C1", "Name", "Nut") };
                client.Database["@MYITEML"] = new List<Dictionary<string, string>>
                    { Row("DocEntry", "2", "LineId", "1", "U_Price", "3.5"), Row("DocEntry", "2", "LineId", "2", "U_Price", "4") };
                // The key "C1" matches the Code of the second record, so the form shows "Nut"
                // together with that record's two lines from @MYITEML.
                UDOFormManager.Instance.OpenForm("MYITEM", Srf("master.srf"), "C1", 1);
                Form form = client.Forms.ActiveForm;
                Assert.Equal(BoFormMode.fm_OK_MODE, form.Mode);
                Assert.Equal("Nut", Text(form, "Name"));
                Assert.Equal("1,2", Lines(form));
            });
        }

        [Fact]
        public void LinesAreAddedAndRemovedFromTheContextMenuOrByKey()
        {
            WithClient(client =>
            {
                UDOFormManager.Instance.OpenForm("MYORDER", Srf("document.srf"), "", 3);
                Form form = client.Forms.ActiveForm;
                // Right-clicking row 1 of column Item gives the line menus a cell to act on.
                form.RightClick("M1", 1, "Item");
                client.Menus.Item("MYORDER_Add_Line").Activate();
                Assert.Equal("1,2", Lines(form));

                form.RightClick("M1", 1, "Item");
                client.Menus.Item("MYORDER_Remove_Line").Activate();
                Assert.Equal("2", Lines(form));

                // Key 33 in an editable column adds a line and is used up; in a read-only one it is not.
                Assert.False(form.KeyDown("M1", 1, "Item", 33));
                // Across the two keys one line is added, so the lines go from "2" to "2,3".
                Assert.True(form.KeyDown("M1", 1, "#", 33));
                Assert.Equal("2,3", Lines(form));

                // Pressing a cell activates it, unless its column is read-only.
                var matrix = (Matrix)form.Items.Item("M1").Specific;
                // Column "#" is read-only, so pressing its cell leaves no cell focused.
                form.PressItem("M1", 2, "#");
                Assert.Null(matrix.GetCellFocus());
                form.PressItem("M1", 2, "Qty");
                Assert.Equal(2, matrix.GetCellFocus().rowIndex);

                // Outside a cell the line menus are disabled.
                form.RightClick("M1", -1, "");
                client.Menus.Item("MYORDER_Add_Line").Activate();
                Assert.Equal("2,3", Lines(form));
            });
        }

        [Fact]
        public void ClosedFormIsReusedWhileTheSrfIsTheSame()
        {
            WithClient(client =>
            {
                UDOFormManager.Instance.OpenForm("MYORDER", Srf("document.srf"), "", 3);
                Form form = client.Forms.ActiveForm;
                form.RightClick("M1", 1, "Item");
                client.Menus.Item("MYORDER_Add_Line").Activate();
                // Close returns true and leaves the client with no forms.
                Assert.True(form.Close());
                Assert.Equal(0, client.Forms.Count);

                UDOFormManager.Instance.OpenForm("MYORDER", Srf("document.srf"), "", 3);
                // The same SRF gives back the same form object, reset to one line even though it
                // had two lines when it was closed.
                Assert.Same(form, client.Forms.ActiveForm);
                Assert.Equal("1", Lines(form));
                // The reused form handles events again.
                form.PressItem("F2");
                Assert.Equal("M2", form.Settings.MatrixUID);

                UDOFormManager.Instance.OpenForm("MYORDER", Srf("document.srf").Replace("My orders", "Orders"), "", 3);
                // A changed SRF, here only a changed title, opens a new form with the next suffix.
                Assert.Equal("UDO_F_MYORDER2", client.Forms.ActiveForm.UniqueID);
            });
        }

        [Fact]
        public void MenusActOnTheActiveOfTwoForms()
        {
            WithClient(client =>
            {
                UDOFormManager.Instance.OpenForm("MYORDER", Srf("document.srf"), "", 3);
                Form first = client.Forms.ActiveForm;
                UDOFormManager.Instance.OpenForm("MYORDER", Srf("document.srf"), "", 3);
                Form second = client.Forms.ActiveForm;
                // Opening the same object twice gives two separate form objects.
                Assert.NotSame(first, second);

                second.RightClick("M1", 1, "Item");
                client.Menus.Item("MYORDER_Add_Line").Activate();
                // The line is added only to the form that was right-clicked.
                Assert.Equal("1,2", Lines(second));
                Assert.Equal("1", Lines(first));

                first.Select();
                client.MessageBoxAnswer = 1;
                // With the answer set to 1, menu 1286 shows one message box and closes the
                // selected first form, leaving the second one active.
                client.Menus.Item("1286").Activate();
                Assert.Single(client.MessageBoxes);
                Assert.Equal(1, client.Forms.Count);
                Assert.Same(second, client.Forms.ActiveForm);
            });
        }

        [Fact]
        public void ModeMenusEnableTheDocumentNumberOnlyToFind()
        {
            WithClient(client =>
            {
                UDOFormManager.Instance.OpenForm("MYORDER", Srf("document.srf"), "", 3);
                Form form = client.Forms.ActiveForm;
                // Menu 1281 enables DocNum and puts the focus on it.
                client.Menus.Item("1281").Activate();
                Assert.True(form.Items.Item("DocNum").Enabled);
                Assert.Equal("DocNum", form.ActiveItem);
                client.Menus.Item("1282").Activate();
                Assert.False(form.Items.Item("DocNum").Enabled);
                // After menu 1282, DocNum is disabled again and the form is back to number 1 with
                // one line.
                Assert.Equal("1", Text(form, "DocNum"));
                Assert.Equal("1", Lines(form));
            });
        }

        [Fact]
        public void RemovingARecordAsksFirst()
        {
            WithClient(client =>
            {
                client.Database["@MYORDER"] = new List<Dictionary<string, string>> { Row("DocEntry", "5", "DocNum", "5") };
                UDOFormManager.Instance.OpenForm("MYORDER", Srf("document.srf"), "5", 3);
                // The client gives this answer to the next message box, so it must be set before
                // the menu is activated.
                client.MessageBoxAnswer = 2;
                client.Menus.Item("1283").Activate();
                // Answer 2 keeps the row after showing exactly the confirmation text.
                Assert.Equal("Are you sure you want to remove selected row?", Assert.Single(client.MessageBoxes));
                Assert.Single(client.Database["@MYORDER"]);

                client.MessageBoxAnswer = 1;
                client.Menus.Item("1283").Activate();
                Assert.Empty(client.Database["@MYORDER"]);

                client.Database["@MYORDER"].Add(Row("DocEntry", "6", "DocNum", "6"));
                // Opens record 6, then a blank form, then selects the first form again. With
                // answer 2 the row is still kept.
                UDOFormManager.Instance.OpenForm("MYORDER", Srf("document.srf"), "6", 3);
                Form shown = client.Forms.ActiveForm;
                UDOFormManager.Instance.OpenForm("MYORDER", Srf("document.srf"), "", 3);
                shown.Select();
                client.MessageBoxAnswer = 2;
                client.Menus.Item("1283").Activate();
                Assert.Single(client.Database["@MYORDER"]);
            });
        }

        [Fact]
        public void PackageActionRunsWithItsParameter()
        {
            // The package binds RecordingCommand, loaded from this test assembly's file, to item
            // F2 on the item-pressed event, which is cast to int for the XML attribute, with
            // parameter "p1".
            string package = "<UDOPackage><Actions><UDOUIAction ActionName=\"" + typeof(RecordingCommand).FullName
                + "\" ParamName=\"p1\" BindingUid=\"F2\" BindingEvent=\"" + (int)BoEventTypes.et_ITEM_PRESSED
                + "\" ImplementationAssembly=\"" + typeof(RecordingCommand).Assembly.Location + "\" /></Actions></UDOPackage>";
            RecordingCommand.Runs.Clear();
            WithClient(client =>
            {
                UDOFormManager.Instance.OpenForm("MYORDER", Srf("document.srf"), "", 3, package);
                client.Forms.ActiveForm.PressItem("F2");
                // One press runs the action twice, before and after the form's own handling.
                Assert.Equal(new[] { "p1@F2 before", "p1@F2 after" }, RecordingCommand.Runs);
                Assert.Equal("M2", client.Forms.ActiveForm.Settings.MatrixUID);
            });
        }

        [Fact]
        public void FailureIsLoggedInTheUserProfile()
        {
            string profile = Priv.TempDir();
            string old = Environment.GetEnvironmentVariable("USERPROFILE");
            // The log is written under USERPROFILE, so it is redirected to a fresh folder and
            // restored in the finally block.
            Environment.SetEnvironmentVariable("USERPROFILE", profile);
            try
            {
                WithClient(client =>
                {
                    // The number 7 makes this open fail. The exception does not escape OpenForm,
                    // and the log records it as an ArgumentException.
                    UDOFormManager.Instance.OpenForm("MYORDER", Srf("document.srf"), "", 7);
                    // A form's own errors go to the status bar and the same file.
                    UDOFormManager.Instance.OpenForm("MYITEM", Srf("master.srf"), "C9", 3);
                    Assert.Contains("Error in document :Document Number Was Missing", client.StatusBarMessages);
                });
                // The file is read only after WithClient has disconnected the add-in.
                string log = File.ReadAllText(Path.Combine(profile, "B1-UDO-trace-log.txt"));
                Assert.Contains("Failed to open the UDO form: System.ArgumentException", log);
                Assert.Contains("Issue: Error in document :Document Number Was Missing", log);
            }
            finally { Environment.SetEnvironmentVariable("USERPROFILE", old); }
        }
    }
}
