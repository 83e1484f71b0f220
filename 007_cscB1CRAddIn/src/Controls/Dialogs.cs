/*
 * Lays out modal forms as a column of labelled text-box rows with OK and Cancel buttons
 * underneath. Each AddField stacks a row below the previous one, and AddButtons then places the
 * buttons and sizes the form from the final row position. OK closes the form only when the virtual
 * Accept returns true. The log-on form connects its Company in Accept, the save-as form requires a
 * name and a type, and the translate form only displays connection text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CRAddIn.Controls
{
    /// <summary>
    /// A dialog of labelled text boxes with OK and Cancel; OK closes it only when Accept allows.
    /// </summary>
    public class FieldDialog : Form
    {
        /// <summary>
        /// Top of the next row; each AddField moves it down 28, so four fields leave it at 12 +
        /// 4*28 = 124.
        /// </summary>
        private int m_top = 12;

        protected FieldDialog(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = false;
            // Placeholder height; AddButtons replaces it once the number of rows is known.
            ClientSize = new Size(360, 60);
        }

        /// <summary>
        /// Rows stack in the order of the calls; the label sits 3 lower so it lines up with the
        /// text in the box.
        /// </summary>
        protected TextBox AddField(string name, string caption, bool password)
        {
            Controls.Add(new Label { Text = caption, Location = new Point(12, m_top + 3), Size = new Size(120, 20) });
            TextBox box = new TextBox { Name = name, Location = new Point(140, m_top), Size = new Size(205, 20), UseSystemPasswordChar = password };
            Controls.Add(box);
            m_top += 28;
            return box;
        }

        /// <summary>
        /// Call after the last AddField: buttons go 6 below m_top and the height becomes m_top +
        /// 40, e.g. four fields give buttons at 130 and a height of 164.
        /// </summary>
        protected void AddButtons()
        {
            Button ok = new Button { Name = "btnOK", Text = "OK", Location = new Point(190, m_top + 6), Size = new Size(75, 24) };
            Button cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(270, m_top + 6), Size = new Size(75, 24) };
            // OK has no DialogResult of its own, so a click, or Enter through AcceptButton, closes
            // the form only when Accept returns true; otherwise the dialog stays open for
            // corrections.
            ok.Click += delegate { if (Accept()) DialogResult = DialogResult.OK; };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(360, m_top + 40);
        }

        /// <summary>
        /// Default accepts any entries.
        /// </summary>
        protected virtual bool Accept()
        {
            return true;
        }
    }

    /// <summary>
    /// Logs on to a company of the ERP through the data interface.
    /// </summary>
    public class FormB1LogIn : FieldDialog
    {
        private readonly TextBox txtServer, txtCompanyDB, txtUser, txtPassword;

        public FormB1LogIn() : base("Log on to SAP Business One")
        {
            txtServer = AddField("txtServer", "Server", false);
            txtCompanyDB = AddField("txtCompanyDB", "Company", false);
            txtUser = AddField("txtUser", "User", false);
            txtPassword = AddField("txtPassword", "Password", true);
            AddButtons();
        }

        /// <summary>
        /// Must be set before OK is pressed, since Accept writes the entries into it and connects.
        /// </summary>
        public SAPbobsCOM.Company Company { get; set; }

        /// <summary>
        /// Server, company and user of the logon, without the password.
        /// </summary>
        public string ConnectionInfo { get; private set; }

        protected override bool Accept()
        {
            Company.Server = txtServer.Text;
            Company.CompanyDB = txtCompanyDB.Text;
            Company.UserName = txtUser.Text;
            Company.Password = txtPassword.Text;
            // A nonzero result shows the ERP's error code and message and keeps the dialog open
            // for another try.
            if (Company.Connect() != 0)
            {
                int code;
                string message;
                Company.GetLastError(out code, out message);
                MessageBox.Show(code + " : " + message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Taken back from Company after connecting, so it reflects what was used; the password
            // is left out.
            ConnectionInfo = string.Format("Server={0};CompanyDB={1};UserName={2}", Company.Server, Company.CompanyDB, Company.UserName);
            return true;
        }
    }

    /// <summary>
    /// Asks for the name and the type of a new layout.
    /// </summary>
    public class FormSaveAs : FieldDialog
    {
        private readonly TextBox txtName, txtType;

        public FormSaveAs() : base("Save as Report Layout")
        {
            txtName = AddField("txtName", "Layout name", false);
            txtType = AddField("txtType", "Report type", false);
            AddButtons();
        }

        public SAPbobsCOM.Company CurrentCompany { get; set; }
        /// <summary>
        /// Write-only: it just prefills the type box.
        /// </summary>
        public string DefaultReportType { set { txtType.Text = value; } }
        public string ReportName { get { return txtName.Text; } set { txtName.Text = value; } }
        public string ReportType { get { return txtType.Text; } }

        protected override bool Accept()
        {
            // A name or type of only spaces counts as empty and keeps the dialog open.
            return txtName.Text.Trim().Length > 0 && txtType.Text.Trim().Length > 0;
        }
    }

    /// <summary>
    /// Shows the company the layouts are translated in.
    /// </summary>
    public class FormTranslate : FieldDialog
    {
        private readonly TextBox txtConnection;

        public FormTranslate() : base("Translate Report Layout")
        {
            txtConnection = AddField("txtConnection", "Company", false);
            // Read-only, and Accept is not overridden, so OK just confirms the shown company.
            txtConnection.ReadOnly = true;
            AddButtons();
        }

        public SAPbobsCOM.Company CurrentCompany { get; set; }

        public void SetConnectionInfo(string connectionInfo)
        {
            txtConnection.Text = connectionInfo;
        }
    }
}
