/*
 * Checks saving a report layout through the add-in against an in-memory Store. WithDialogs answers
 * the log-on and Save As dialogs while a command runs. The tests then inspect the stored layout,
 * its template blob and its RDOC row. They also check the permission rules for a repeated save,
 * for a user who is not a superuser, and for a layout whose author is system.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using cscB1CRAddIn;
using CRAddIn.Controls;
using SAPbobsCOM;
using Xunit;

namespace BackEnd.Tests
{
	public class CRAddInTests
	{
		// Answers the add-in's dialogs as the user would: logs on as user/pw and names a new layout.
		static T WithDialogs<T>(string user, Func<T> run)
		{
			// A Windows Forms timer ticks on the UI thread, so it fires while a modal dialog's
			// message loop runs inside run.
			var timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f is FormB1LogIn)
					{
						f.Controls["txtUser"].Text = user;
						f.Controls["txtPassword"].Text = "pw";
					}
					else if (f is FormSaveAs)
						((FormSaveAs)f).ReportName = "Invoice";
					else continue;
					((Button)f.AcceptButton).PerformClick();
					// Stops after one click, since closing a form changes the OpenForms collection
					// being walked; any later dialog is answered on a later tick.
					return;
				}
			};
			timer.Start();
			// Disposing the timer in finally stops the answers even when run throws, as it does in
			// the permission tests.
			try { return run(); } finally { timer.Dispose(); }
		}

		/// <summary>
		/// Each test works on a fresh copy, because a save writes a GUID into the file itself.
		/// </summary>
		static string NewReport()
		{
			string file = Path.Combine(Priv.TempDir(), "layout.rpt.xml");
			File.Copy(BelleriaDataAdapterTests.Data("layout.rpt.xml"), file);
			return file;
		}

		[Fact]
		public void SaveStoresANewLayoutWithItsTemplateAndGuid()
		{
			Store.Clear();
			Store.AddUser("manager", "pw", true);
			string file = NewReport();
			using (var addIn = new AddIn())
			{
				Assert.True(WithDialogs("manager", () => addIn.OnCommand("Save", file)));

				ReportLayout layout = Store.Layouts["RCRI0001"];
				Assert.Equal("Invoice", layout.Name);
				Assert.Equal("manager", layout.Author);
				string template = Encoding.UTF8.GetString(Convert.FromBase64String(Store.Blobs["RDOC.Template:DocCode=RCRI0001"]));
				Assert.Contains("title=\"Invoice\"", template);
				Assert.Equal("N", Store.Rows("RDOC")[0]["IsIMCE"]);
				Assert.Equal("-1", Store.Rows("RDOC")[0]["NumRepArs"]);
				// The save writes a braced GUID into the comments attribute of the report file.
				Assert.Matches(@"comments=""\{[0-9a-f-]{36}\}""", File.ReadAllText(file));

				// A second Save of the same file returns false and leaves a single layout.
				Assert.False(addIn.OnCommand("Save", file));
				Assert.Single(Store.Layouts);
			}
		}

		[Fact]
		public void UserWhoIsNotASuperuserMayNotSaveAs()
		{
			Store.Clear();
			// The clerk is not a superuser and holds value 2 on 894; saving a new file is still
			// refused with PermissionException.
			Store.AddUser("clerk", "pw", false).Permissions["894"] = 2;
			using (var addIn = new AddIn())
			{
				var ex = Assert.Throws<PermissionException>(() => WithDialogs("clerk", () => addIn.OnCommand("Save", NewReport())));
				Assert.Equal("You are not authorized to perform this action.", ex.Message);
				Assert.Empty(Store.Layouts);
			}
		}

		[Fact]
		public void SystemLayoutIsProtected()
		{
			Store.Clear();
			Store.AddUser("manager", "pw", true);
			string file = NewReport();
			using (var addIn = new AddIn())
			{
				WithDialogs("manager", () => addIn.OnCommand("Save", file));
				// Once the stored layout is marked as authored by system, a plain Save throws,
				// while SaveAs still stores a second layout.
				Store.Layouts["RCRI0001"].Author = "system";
				Assert.Throws<PermissionException>(() => addIn.OnCommand("Save", file));
				Assert.True(WithDialogs("manager", () => addIn.OnCommand("SaveAs", file)));
				Assert.Equal(2, Store.Layouts.Count);
			}
		}
	}
}
