/*
 * Connects to an SAP Business One company through the DI API and stores an edited Crystal Reports
 * file there as a report layout. Logon happens in one of three ways: single sign-on from the
 * running client, a logon dialog on first use, or credentials from the environment in translator
 * mode. Each save locates its layout through a brace-wrapped GUID kept in the report's comments
 * field. reportManager maps that GUID to a ReportInfo context holding the layout's code, name and
 * type. Save checks the user's rights, then adds or updates the layout and uploads the file inside
 * a DI transaction; Save As also stamps a new GUID into the file. The company and context fields
 * are shared by every method, so the permission and save steps need a connected company first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using SAPbobsCOM;
using CRAddIn.Controls;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;

namespace cscB1CRAddIn
{
    #region Worker Class
    /// <summary>
    /// Holds at most one company connection and one current report context at a time; Dispose,
    /// Logoff and failed logons reset both through ClearCompanyConnection.
    /// </summary>
    class Worker
    {
        #region CONSTANT
        /// <summary>
        /// Permission id passed to GetCurrentUserPermssion; a non-superuser needs the Full value on
        /// it to overwrite a layout or to open the translate dialog.
        /// </summary>
        const string PERM_REPORT_MANAGEMENT_CENTER = "894";
        /// <summary>
        /// UI API connection string passed to SboGuiApi.Connect by both Preview and
        /// GetSingleSignOnCompany.
        /// </summary>
        const string STR_UI_API_Conn_String = "0030002C0030002C00530041005000420044005F00440061007400650076002C0050004C006F006D0056004900490056";
        const string STR_CrystalTestForm_MenuID = "4873"; // The menu id of the Crystal test form
        const string STR_EditBox_UID = "410000004"; // UID of the edit box
        const string STR_OK_Button_UID = "410000001"; // UID of the OK button
        const string STR_Cancel_Button_UID = "410000002"; // UID of the Cancel button

        /// <summary>
        /// Process names tried in order; the second name is searched only when no process has the
        /// first.
        /// </summary>
        const string STR_B1AppReleaseName = "SAP Business One";
        const string STR_B1AppDebugName = "SAP Business OneD";
        const string STR_B1_CannotFindB1 = "Can not find B1 process";

        /// <summary>
        /// Filled by UpdateBlob: {0} is Y or N from GetCrystalReportKind, {1} the layout code after
        /// EscapeSqlLiteral; CONVERT style 112 writes the date as yyyymmdd.
        /// </summary>
        const string STR_Query_Format = @"UPDATE RDOC SET NumRepArs = -1, UpdateDate = CONVERT(varchar(12) , GETDATE() , 112), IsIMCE = '{0}'  WHERE (DocCode = '{1}')";
        /// <summary>
        /// Compared, lower-cased, both with the logged-on user name and with a layout's Author;
        /// either match stops a plain save.
        /// </summary>
        const string STR_LayoutName_System = "system";
        /// <summary>
        /// Matches a brace-wrapped GUID of 8-4-4-4-12 hex digits; used to find the layout GUID
        /// inside report comments and, prefixed with the report code, to test the command-line path
        /// in translator mode.
        /// </summary>
        const string STR_RegExPattern = @"\{[A-Fa-f0-9]{8}-[A-Fa-f0-9]{4}-[A-Fa-f0-9]{4}-[A-Fa-f0-9]{4}-[A-Fa-f0-9]{12}\}";

        const string STR_CompanyInTransaction = @"Company is already in a transaction, click to rollback";
        const string STR_CompanyNotInTransaction = @"Company is not in a transaction, cannot commit/rollback";
        const string STR_TokenExist = @"Token already exists in the map";

        /// <summary>
        /// Driver names that, inside DRIVER={...} of a table's connection string, mark a report as
        /// FOR_SAP_HANA; compared case-sensitively.
        /// </summary>
        internal const string STR_HDB_ODBC_VER32 = @"HDBODBC32";
        internal const string STR_HDB_ODBC_VER64 = @"HDBODBC";
        /// <summary>
        /// Key looked up in a table's QE_LogonProperties to get its ODBC connection string.
        /// </summary>
        internal const string STR_HDB_CONNECT_STR = @"Connection String";

        private const int INT_B1RptTokenPrefixLength = 3;
        private const int INT_B1RptTokenSuffixLength = 3;
        /// <summary>
        /// A braced GUID is 32 hex digits plus 4 hyphens plus 2 braces, which gives 38 characters.
        /// </summary>
        private const int INT_B1RptTokenLength =      38;

        // language that is replaced by English before connecting
        private const BoSuppLangs LANG_REPLACED_BEFORE_CONNECT = (BoSuppLangs)4;
        #endregion

        #region member variables
        /// <summary>
        /// Path of the .rpt file being edited; every load, title change and upload reopens this
        /// path, so it must be set before Save or Preview.
        /// </summary>
        private string				reportFile = string.Empty;
        /// <summary>
        /// Suffix for default titles in Preview; starts at 1 and grows once per untitled report in
        /// this Worker, giving Untitled1, Untitled2 and so on.
        /// </summary>
        private int					indexPreview = 1;
        /// <summary>
        /// Maps layout GUIDs to their ReportInfo contexts; cleared whenever the company connection
        /// is dropped.
        /// </summary>
        private ReportManager		reportManager = new ReportManager();
        /// <summary>
        /// Set once, by GetTranslatedState during construction; when true, Save skips logon and
        /// permission checks and goes to SaveLangReport.
        /// </summary>
        private bool                bTranslatedState = false;
        /// <summary>
        /// Null until a logon succeeds; the permission helpers throw NotLoggedOnException when it
        /// is null or not connected.
        /// </summary>
        private SAPbobsCOM.Company  company;
        /// <summary>
        /// Layout being edited, set by swithContext; a null code means the layout is not stored
        /// yet, so Save treats the call as Save As.
        /// </summary>
        private ReportInfo          context;

        /// <summary>
        /// Connection info returned by the logon dialog and passed on to FormTranslate; reset to
        /// empty after a failed or cancelled logon.
        /// </summary>
        string _connInfo = string.Empty;

        /// <summary>
        /// Layout code and language for translator mode, taken from the environment; SaveLangReport
        /// writes only when both are non-empty.
        /// </summary>
        string _reportCode = string.Empty;
        string _reportLang = string.Empty;
        #endregion

        #region win32 api
        /// <summary>
        /// Used by Preview to bring the client's main window to the front after the test form has
        /// run.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);
        #endregion


        #region ctor
        /// <summary>
        /// Constructor
        /// </summary>
        public Worker()
        {
            // Translator mode takes precedence, and single sign-on is tried only outside it. If
            // sign-on fails before it gets a company, company stays null and the first Save or
            // Translate shows the logon dialog.
            if (!GetTranslatedState()) { TrySingleSignOn(); }
        }
        #endregion


        /// <summary>
        /// Drops the company reference and the GUID map; no Disconnect call is made here.
        /// </summary>
        public void Dispose()
        {
            ClearCompanyConnection();
        }


        // true === save as has been executed
        // exception is thrown if error
        // true - save as, false - save

        public bool Save(bool forceSaveAs)
        {
            // In translator mode the result comes from SaveLangReport: true when it wrote the
            // file, false when the code or language is empty.
            if (IsTranslatedState) { return SaveLangReport(); }

            // May show the logon dialog; it throws CancelException when the user cancels and a
            // plain Exception when the connection fails.
            AskConnectionInfoIfNeeded();

            // always switch, even it's Save As; the system-layout check reads this context
            swithContext();

            // check permission:
            if (isSystemLayout() && !forceSaveAs)
            {
                // A layout whose Author is 'system' can only be copied through Save As;
                // overwriting it is refused even for superusers.
                throw new PermissionException();
            }

            bool b = IsCurrentUserSuperUser();

            if (!b)
            {
                // Non-superusers may only overwrite an existing layout, so Save As, or a context
                // without a code (which would create a layout), is refused before the permission
                // lookup.
                if (forceSaveAs || context.code == null)
                {
                    // use only have right to save existing layout. Do not have right to save as (create new layout)
                    throw new PermissionException();
                }

                // Only Full allows the save; any other permission value throws.
                enumB1PermissionValue permssion = GetCurrentUserPermssion(PERM_REPORT_MANAGEMENT_CENTER);
                if (permssion != enumB1PermissionValue.Full)
                {
                    throw new PermissionException();
                }
            }

            // Logged on as the 'system' user itself, the save is cancelled after string table
            // entry 39 is shown, whatever that user's rights.
            if (company.UserName.Trim().ToLower() == STR_LayoutName_System)
            {
                string msg = StringTable.GetInstance().LoadString(39);
                MessageBox.Show(msg, StringTable.SAPBusinessOne, MessageBoxButtons.OK, MessageBoxIcon.Information);
                throw new CancelException();
            }

            bool bResult = false;
            if (forceSaveAs || context.code == null)
            {
                // save as:
                SaveAs();
                // Order matters: SaveAs fills context.name, updateTitle writes it into the file,
                // transaction adds the layout and uploads the file, and updateContext then stamps
                // a new GUID and registers the context under it.
                updateTitle();
                // With true, transaction always adds a new layout and returns the code the service
                // generated.
                context.code = transaction(true);
                updateContext();
                bResult = true;
            }
            else
            {
                // default save:
                updateTitle();
                // transaction(false) may still add a new layout when the stored code no longer
                // exists, so context.code can change here even though no new GUID is stamped.
                context.code = transaction(false);
                bResult = false;
            }
            return bResult;
        }

        public void Preview()
        {
            SAPbouiCOM.SboGuiApi oSboGuiApi = null;
            try
            {
                // An untitled report gets 'Untitled' plus the counter as its title, saved into the
                // file before the hand-over; the first such call gives Untitled1 and bumps the
                // counter to 2.
                ReportDocument toRD = new ReportDocument();
                toRD.Load(reportFile);
                if (toRD.SummaryInfo.ReportTitle == string.Empty || toRD.SummaryInfo.ReportTitle == null)
                {
                    toRD.SummaryInfo.ReportTitle = "Untitled" + indexPreview;
                    indexPreview++;
                    // Overwrites the same path and keeps saved data only if the report already had
                    // some.
                    toRD.SaveAs(reportFile, toRD.HasSavedData);
                }
                toRD.Close();

                oSboGuiApi = new SAPbouiCOM.SboGuiApiClass();
                oSboGuiApi.Connect(STR_UI_API_Conn_String);
                SAPbouiCOM.Application B1Application = oSboGuiApi.GetApplication(-1);

                // Opens the Crystal test form through its menu, then takes the form from
                // ActiveForm, so it relies on the menu action making that form active.
                B1Application.Menus.Item(STR_CrystalTestForm_MenuID).Activate();
                SAPbouiCOM.Form form = B1Application.Forms.ActiveForm;

                SAPbouiCOM.EditText SBOEditBox = (SAPbouiCOM.EditText)form.Items.Item(STR_EditBox_UID).Specific;
                // The test form receives the file path, not the report contents, so the file must
                // already hold the new title.
                SBOEditBox.Value = reportFile;

                // The client process is looked up before OK is pressed, so no test run starts when
                // neither process name is found; only the first match's window is brought forward.
                Process[] arrPrcess;
                arrPrcess = Process.GetProcessesByName(STR_B1AppReleaseName);
                if (arrPrcess.GetLength(0) == 0)
                {
                    //try Name with debug
                    arrPrcess = Process.GetProcessesByName(STR_B1AppDebugName);
                }
                if (arrPrcess.GetLength(0) == 0)
                {
                    throw new Exception(STR_B1_CannotFindB1);
                }

                form.Items.Item(STR_OK_Button_UID).Click();

                form.Items.Item(STR_Cancel_Button_UID).Click();// Close the form
                SetForegroundWindow(arrPrcess[0].MainWindowHandle);
            }
            catch (Exception ex)
            {
                // Any failure, including the process lookup's own exception, releases the UI API
                // object and shows string table entry 22 instead of rethrowing, so Preview never
                // throws.
                if (oSboGuiApi != null)
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(oSboGuiApi);
                }
                string debugMSG = ex.Message;
                string msg = StringTable.GetInstance().LoadString(22);
                MessageBox.Show(msg, StringTable.CrystalReports, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        public void Translate()
        {
            // Unlike Save, no layout code or system-layout check is involved; superusers and users
            // with Full on the report permission may translate.
            AskConnectionInfoIfNeeded();

            // check permission:
            bool b = IsCurrentUserSuperUser();

            if (!b)
            {
                enumB1PermissionValue permssion = GetCurrentUserPermssion(PERM_REPORT_MANAGEMENT_CENTER);
                if (permssion != enumB1PermissionValue.Full)
                {
                    throw new PermissionException();
                }
            }

            // Exceptions from the translate dialog are swallowed, so Translate returns normally
            // even when translation fails.
            try
            {
                FormTranslate translateFrom = new FormTranslate();
                translateFrom.CurrentCompany = company;
                translateFrom.SetConnectionInfo(_connInfo);

                translateFrom.ShowDialog();
            }
            catch (Exception)
            {
            }
        }

        public void Logoff()
        {
            // Without a company only string table entry 27 is shown, and nothing is reset.
            if (company == null)
            {
                string msg = StringTable.GetInstance().LoadString(27);
                MessageBox.Show(msg, StringTable.SAPBusinessOne, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Log off
            string strMsg = StringTable.GetInstance().LoadString(26);
            DialogResult Result = MessageBox.Show(strMsg, StringTable.SAPBusinessOne,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

            // OK drops the company and the GUID map, so the next Save or Translate prompts for
            // logon; Cancel keeps everything.
            if (DialogResult.OK == Result)
            {
                this.ClearCompanyConnection();
            }
        }

        #region properties
        public string ReportFile
        {
            get { return reportFile; }
            set { reportFile = value; }
        }
        /// <summary>
        /// Read-only; its value is fixed during construction.
        /// </summary>
        internal bool IsTranslatedState
        {
            get { return bTranslatedState; }
        }
        #endregion


        #region private API
        private void ClearCompanyConnection()
        {
            // NOTE: report manager always work with current login company
            // Even when os pass in different session id, it will normally behave like the company has already been logged off
            
            company = null;
            // After clearing, swithContext builds fresh contexts for files opened after the next
            // logon.
            reportManager.clear();
        }

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal, so a'b becomes a''b; null
        /// passes through unchanged.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private bool IsCurrentUserSuperUser()
        {
            if ((company == null) || (!company.Connected))
            {
                throw new NotLoggedOnException();
            }

            // Looks up the user's internal key in OUSR by user code, because Users.GetByKey needs
            // that numeric key.
            string strQuery = string.Format("select INTERNAL_K from ousr where USER_CODE = N'{0}'", EscapeSqlLiteral(company.UserName));
            Recordset rsSqlC = company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            rsSqlC.DoQuery(strQuery);

            if (rsSqlC.RecordCount <= 0)
            {
                rsSqlC = null;
                throw new UnknownException("Failed to get the internal key of the current user");
            }

            rsSqlC.MoveFirst();

            Users user = company.GetBusinessObject(BoObjectTypes.oUsers) as Users;
            // The first column is parsed as an int, so the query must return the numeric key in
            // column 0.
            bool bBingRet = user.GetByKey(int.Parse(rsSqlC.Fields.Item(0).Value.ToString()));
            if (!bBingRet)
            {
                // do not release rsSqlC yet
                rsSqlC = null;
                user = null;
                throw new UnknownException("Failed to get the user based on the internal key");
            }

            rsSqlC = null;

            // Guards against the key resolving to another user; a mismatch is raised as an error
            // rather than returned as false.
            if (user.UserCode != company.UserName)
            {
                user = null;
                throw new UnknownException("user code doesn't match: User object and Company object");
            }

            // Only tYES counts as superuser.
            bool bRet = user.Superuser == BoYesNoEnum.tYES;
            user = null;
            
            return bRet;
        }

        private enumB1PermissionValue GetCurrentUserPermssion(string p_strPermId)
        {
            if ((company == null) || (!company.Connected))
            {
                throw new NotLoggedOnException();
            }

            SBObob sbo = company.GetBusinessObject(BoObjectTypes.BoBridge) as SBObob;
            // The recordset's first field is the numeric permission level, which is cast directly
            // to enumB1PermissionValue, so the enum values must equal the DI codes.
            Recordset rsSqlC = sbo.GetSystemPermission(company.UserName, p_strPermId);

            if ((rsSqlC == null) || (rsSqlC.RecordCount <= 0))
            {
                throw new UnknownException(string.Format("Failed to get the user({0}) permission", company.UserName));
            }

            rsSqlC.MoveFirst();

            int iRet = int.Parse(rsSqlC.Fields.Item(0).Value.ToString());
            enumB1PermissionValue enumB1Ret = (enumB1PermissionValue)iRet;

            sbo = null;
            rsSqlC = null;
            return enumB1Ret;
        }

        private void AskConnectionInfoIfNeeded()
        {
            // Does nothing when a company object exists, even one that has since lost its
            // connection; the permission helpers throw NotLoggedOnException in that case.
            if (company == null)
            {
                company = new SAPbobsCOM.CompanyClass();
                // show a logon dialog
                FormB1LogIn logonDlg = new FormB1LogIn();
                logonDlg.Company = company;

                DialogResult dr = logonDlg.ShowDialog();

                if (dr == DialogResult.OK)
                {
                    // The dialog may replace the company object, so it is read back before
                    // Connected is checked.
                    company = logonDlg.Company;

                    // let's check the connection
                    if (company.Connected)
                    {
                        _connInfo = logonDlg.ConnectionInfo;
                        return;
                    }
                    else
                    {
                        // A failed connection leaves the Worker logged off and raises a bare
                        // Exception; a cancelled dialog raises CancelException instead.
                        ClearCompanyConnection();
                        _connInfo = string.Empty;
                        throw new System.Exception();
                    }
                }
                else
                {
                    ClearCompanyConnection();
                    _connInfo = string.Empty;
                    throw new CancelException();
                }
            }
        }
        private void SaveAs()
        {
            // Fills the dialog with the context's name and type; only OK copies the edited values
            // back, and Cancel throws CancelException so Save stops before anything is written.
            FormSaveAs formSaveAs = new FormSaveAs();
            formSaveAs.CurrentCompany = company;
            formSaveAs.DefaultReportType = context.type;
            formSaveAs.ReportName = context.name;

            System.Windows.Forms.DialogResult dr = formSaveAs.ShowDialog();
            if (dr == DialogResult.OK)
            {
                context.name = formSaveAs.ReportName;
                context.type = formSaveAs.ReportType;
            }
            else
            {
                throw new CancelException();
            }
        }

        // refer to InMemoryReportController.cs: BoService::CrystalReportSplitter.InMemoryReportController.GetCrystalReportKind
        private bool IsIMCEDriverTypeConnectionString(string strServerInfo)
        {
            bool bResult = false;

            string strDataSourceDriver = "";
            // The pattern allows letters followed by digits inside the braces: DRIVER={HDBODBC32}
            // gives HDBODBC32, which counts, while DRIVER={SQL Server} fails on the space, leaves
            // the driver empty and yields false.
            Regex objDataSourceRegex = new Regex(@"DRIVER=\{[a-zA-Z]*[0-9]*\}");

            bool bMatch = objDataSourceRegex.IsMatch(strServerInfo);

            if (bMatch)
            {
                Match objDataSourceMatch = objDataSourceRegex.Match(strServerInfo);

                if (objDataSourceMatch != null)
                {
                    string strMatchedValue = objDataSourceMatch.Value;
                    int iFirstBracket = strMatchedValue.IndexOf(@"{");
                    int iLastBracket = strMatchedValue.IndexOf(@"}");

                    if (iLastBracket > iFirstBracket && iFirstBracket >= 0)
                    {
                        // extract data source driver type string from server info
                        strDataSourceDriver = strMatchedValue.Substring(iFirstBracket + 1, iLastBracket - iFirstBracket - 1);
                    }
                }
            }

            // Exact, case-sensitive comparison with the two driver names, so a lower-case hdbodbc
            // does not count.
            bResult = ((string.Compare(strDataSourceDriver, Worker.STR_HDB_ODBC_VER32) == 0) || (string.Compare(strDataSourceDriver, Worker.STR_HDB_ODBC_VER64) == 0));

            return bResult;
        }

        // refer to InMemoryReportController.cs: BoService::CrystalReportSplitter.InMemoryReportController.GetCrystalReportKind
        private bool IsIMCEDriverTypeConnection(TableLogOnInfo dbLogonInfo)
        {
            if (dbLogonInfo == null)
            {
                return false;
            }

            bool bResult = false;

            // The ODBC connection string is kept under QE_LogonProperties; only tables whose
            // properties contain the Connection String key are tested further.
            NameValuePair2 qeLogonPropsValues = dbLogonInfo.ConnectionInfo.Attributes.Collection.LookupNameValuePair(@"QE_LogonProperties");

            DbConnectionAttributes qeLogonProps = (DbConnectionAttributes)qeLogonPropsValues.Value;

            if (qeLogonProps != null && qeLogonProps.Collection.ContainsKey(Worker.STR_HDB_CONNECT_STR))
            {
                string dataSourceServerInfo = qeLogonProps.Collection.Lookup(Worker.STR_HDB_CONNECT_STR).ToString();

                //check the datasource MAYBE IMCE, matching driver type only
                bResult = IsIMCEDriverTypeConnectionString(dataSourceServerInfo);
            }

            return bResult;
        }

        // refer to InMemoryReportController.cs: BoService::CrystalReportSplitter.InMemoryReportController.GetCrystalReportKind
        private enumCRKind GetCrystalReportKind(string reportTitle)
        {
            enumCRKind reportKind = enumCRKind.UNKNOWN;
            bool bIsIMCETableUsed = false;
            ReportDocument reportDoc = new ReportDocument();
            reportDoc.Load(reportTitle);

            List<ReportDocument> allReports = new List<ReportDocument>();
            allReports.Add(reportDoc);

            // Subreports are gathered only when the loaded file is a main report, so the loop
            // below checks the main report and each of its subreports.
            if (!reportDoc.IsSubreport)
            {
                foreach (ReportDocument subreport in reportDoc.Subreports)
                {
                    allReports.Add(subreport);
                }
            }

            // check main report and subreports, any table using IMCE means it is base reports for IMCE
            foreach (ReportDocument oneReportDoc in allReports)
            {
                // for each table in main report and every subreports
                foreach (CrystalDecisions.CrystalReports.Engine.Table table in oneReportDoc.Database.Tables)
                {
                    // The cloned logon info is what gets inspected, not the table's own.
                    TableLogOnInfo inTableLogOn = (TableLogOnInfo)table.LogOnInfo.Clone();

                    if (IsIMCEDriverTypeConnection(inTableLogOn))
                    {
                        reportKind = enumCRKind.FOR_SAP_HANA;
                        bIsIMCETableUsed = true;
                        // The first table on a HANA driver ends both loops; one such table is
                        // enough to mark the whole report.
                        break;
                    }
                }

                if (bIsIMCETableUsed)
                {
                    break;
                }
            }

            reportDoc.Close();

            // Any report without a HANA table counts as SQL Server, so UNKNOWN is returned only if
            // nothing was classified, which this path never leaves.
            if (!bIsIMCETableUsed)
            {
                reportKind = enumCRKind.FOR_SQL_SERVER;
            }

            return reportKind;
        }

        private bool IsIMCEBaseReport(enumCRKind kind)
        {
            return kind == enumCRKind.FOR_SAP_HANA;
        }

        private void UpdateBlob(string reportFile, string reportCode)
        {
            // Reads the whole file into memory, with a buffer sized from its length, before the
            // upload.
            FileStream fs = new FileStream(reportFile, FileMode.Open);
            int len = (int)fs.Length;
            byte[] Report = new byte[len];
            fs.Read(Report, 0, len);
            fs.Dispose();

            string str = reportCode;

            CompanyService CompService = company.GetCompanyService();
            // Targets the Template column of the RDOC row whose DocCode is the layout code; the
            // file bytes are sent base64-encoded.
            BlobParams BlobPara = CompService.GetDataInterface(CompanyServiceDataInterfaces.csdiBlobParams);
            BlobPara.Table = "RDOC";
            BlobPara.Field = "Template";
            BlobTableKeySegment BlobKey = BlobPara.BlobTableKeySegments.Add();
            BlobKey.Name = "DocCode";
            BlobKey.Value = str;
            Blob ReportBlob = CompService.GetDataInterface(CompanyServiceDataInterfaces.csdiBlob);
            ReportBlob.Content = Convert.ToBase64String(Report, 0, len);
            CompService.SetBlob(BlobPara, ReportBlob);

            // update NumReports when update Rpt Template

            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // for IMCE, IsIMCE is y or n
            string strIsIMCE = IsIMCEBaseReport(GetCrystalReportKind(reportFile)) ? "Y" : "N";
            // The Y/N flag comes from reloading the same file just uploaded; an exception here
            // propagates to transaction, which then ends the transaction with a rollback.
            string sQuery = string.Format(STR_Query_Format, strIsIMCE, EscapeSqlLiteral(str));
            rs.DoQuery(sQuery);
        }

        private bool isReadyForSave()
        {
            // True once the context holds a layout code.
            return !(context.code == null);
        }
        private void swithContext()
        {
            // The GUID is read from the current reportFile's comments; when getReportInfo returns
            // null, a blank ReportInfo is used, whose null code later makes Save act as Save As.
            string guid = getGUID();
            context = reportManager.getReportInfo(guid);

            if (context == null)
            {
                context = new ReportInfo();
            }
        }

        private void SaveCurrentReport()
        {
            // Loads and resaves the file at the same path, keeping saved data only if the report
            // has some; SaveLangReport calls it before the translator upload.
            ReportDocument toRD = new ReportDocument();
            toRD.Load(reportFile);
            toRD.SaveAs(reportFile, toRD.HasSavedData);
            toRD.Close();
        }
        private void updateTitle()
        {
            ReportDocument toRD = new ReportDocument();
            toRD.Load(reportFile);
            // Writes context.name into the file as its title; the file on disk is what transaction
            // later uploads.
            toRD.SummaryInfo.ReportTitle = context.name;
            toRD.SaveAs(reportFile, toRD.HasSavedData);
            toRD.Close();
        }

        private bool updateContext()
        {
            string oldGUID = getGUID();
            string newGUID = this.newGUID();

            // Update the report file:
            ReportDocument toRD = new ReportDocument();
            toRD.Load(reportFile);

            // With no GUID in the comments, the new one is appended, so 'notes' becomes
            // 'notes{...}' and null or empty comments become just the GUID; otherwise every
            // occurrence of the old GUID is replaced.
            string strCommentsOri = toRD.SummaryInfo.ReportComments;
            if (oldGUID == null)
                strCommentsOri += newGUID;
            else
                strCommentsOri = strCommentsOri.Replace(oldGUID, newGUID);
            toRD.SummaryInfo.ReportComments = strCommentsOri;

            toRD.SaveAs(reportFile, toRD.HasSavedData);
            toRD.Close();

            // Update the report manager:
            context.guid = newGUID;

            // Registering under the new GUID lets a later swithContext on this file find the same
            // context.
            reportManager.add(newGUID, context);

            // Always true; failures surface as exceptions from the report engine.
            return true;
        }

        private bool isSystemLayout()
        {
            bool bRet = false;

            string sCode = null;
            // With no context the result is false; only service errors whose message contains 2028
            // are swallowed.
            if (context != null)
            {
                try
                {
                    // Exist and MOD
                    sCode = context.code;

                    // code != null
                    CompanyService compService = (CompanyService)company.GetCompanyService();
                    ReportLayoutsService reportLayoutsService = (ReportLayoutsService)compService.GetBusinessService(ServiceTypes.ReportLayoutsService);
                    ReportLayoutParams reportLayoutParams = (ReportLayoutParams)reportLayoutsService.GetDataInterface(ReportLayoutsServiceDataInterfaces.rldiReportLayoutParams);
                    reportLayoutParams.LayoutCode = sCode;
                    ReportLayout reportLayout = reportLayoutsService.GetReportLayout(reportLayoutParams);

                    if (reportLayout != null)
                    {
                        // The Author is lower-cased before being compared with 'system'.
                        if (reportLayout.Author.ToLower().CompareTo(STR_LayoutName_System) == 0)
                        {
                            bRet = true;
                        }
                    }
                }
                catch (Exception exc)
                {
                    // When error code 2028 occurs, sCode doesn't exist in database, new layout will be created
                    if (exc.Message.IndexOf("2028") < 0)
                    {
                        // Any other service error is rethrown as a plain Exception carrying only
                        // the message.
                        throw new Exception(exc.Message);
                    }
                }
            }

            return bRet;
        }

        private string transaction(bool createNewLayout)
        {
            string sCode = null;
            bool doCommit = false;

            // when user previously not select to save as, but we have to create new layout, because current layout has been deleted.
            if (!createNewLayout)
            {
                try
                {
                    // Exist and MOD		
                    sCode = context.code;

                    // code != null
                    CompanyService compService = (CompanyService)company.GetCompanyService();
                    ReportLayoutsService reportLayoutsService = (ReportLayoutsService)compService.GetBusinessService(ServiceTypes.ReportLayoutsService);
                    ReportLayoutParams reportLayoutParams = (ReportLayoutParams)reportLayoutsService.GetDataInterface(ReportLayoutsServiceDataInterfaces.rldiReportLayoutParams);
                    reportLayoutParams.LayoutCode = sCode;
                    ReportLayout reportLayout = reportLayoutsService.GetReportLayout(reportLayoutParams);

                    // A null layout is handled like error 2028: the save switches to inserting a
                    // new layout.
                    if (reportLayout == null)
                    {
                        createNewLayout = true;
                    }
                }
                catch (Exception exc)
                {
                    // error code 2028 also means no layout code find, need to do insert instead
                    if (exc.Message.IndexOf("2028") >= 0)
                        createNewLayout = true;
                    else
                        throw new Exception(exc.Message);
                }
            }

            // The existence check runs before the transaction, which covers only the layout insert
            // and the blob upload.
            company.StartTransaction();

            try
            {
                if (createNewLayout)
                {
                    CompanyService compService = (CompanyService)company.GetCompanyService();
                    ReportLayoutsService reportLayoutsService = (ReportLayoutsService)compService.GetBusinessService(ServiceTypes.ReportLayoutsService);
                    ReportLayout reportLayout = (ReportLayout)reportLayoutsService.GetDataInterface(ReportLayoutsServiceDataInterfaces.rldiReportLayout);
                    reportLayout.Author = company.UserName;
                    reportLayout.Category = ReportLayoutCategoryEnum.rlcCrystalReport;
                    reportLayout.Name = context.name;
                    reportLayout.TypeCode = context.type;

                    // The service generates the new layout code and returns it in the params
                    // object.
                    ReportLayoutParams addedReportLayoutParams = reportLayoutsService.AddReportLayout(reportLayout);
                    sCode = addedReportLayoutParams.LayoutCode;
                }

                UpdateBlob(reportFile, sCode);

                // move this to lastLinefor sucessfully transaction
                doCommit = true;
            }
            catch (System.Exception excA)
            {
                string debugMsg = excA.Message; // for client server arch, get the real exception

                int errorCode = 0;
                string errorMsg = "";
                // Prefers the DI last-error code and text, formatted as 'code : text'; when both
                // are empty, the original exception message is rethrown.
                company.GetLastError(out errorCode, out errorMsg);

                if (errorCode == 0 && errorMsg == string.Empty)
                {
                    throw new Exception(debugMsg);
                }
                else
                {
                    throw new Exception(errorCode + " : " + errorMsg);
                }
            }
            finally
            {
                // Commits only if the try block reached doCommit, so a failure in AddReportLayout
                // or UpdateBlob rolls back; EndTransaction is called only while a transaction is
                // open.
                if (company.InTransaction)
                {
                    company.EndTransaction(doCommit ? BoWfTransOpt.wf_Commit : BoWfTransOpt.wf_RollBack);
                }
            }

            // Returns the existing or newly created layout code, which Save stores in
            // context.code.
            return sCode;
        }

        private string getReportComment()
        {
            ReportDocument toRD = new ReportDocument();
            toRD.Load(reportFile);
            string strComments = toRD.SummaryInfo.ReportComments;
            toRD.Close();

            // An empty comment maps to null, so getGUID needs only one check; a null comment also
            // yields null.
            if (strComments != null && strComments.Length == 0)
            {
                return null;
            }
            else
                return strComments;
        }
        private string getGUID()
        {
            string strComments = getReportComment();

            if (strComments == null)
            {
                return null;
            }

            // Returns null when the comments hold no brace-wrapped GUID.
            string strGUID = extractGUID(strComments);

            return strGUID;
        }
        private string newGUID()
        {
            // Guid.ToString gives the 36-character hyphenated form; the added braces make the
            // 38-character token that STR_RegExPattern matches.
            return "{" + System.Guid.NewGuid().ToString() + "}";
        }

        private string extractGUID(string comment)
        {
            // If the comments hold several GUIDs, only the first match is used.
            Match resultBenchMark = Regex.Match(comment, STR_RegExPattern);

            if (resultBenchMark.Success)
            {
                return resultBenchMark.Value;
            }

            return null;
        }
        #endregion

        #region private translator API

        private bool SaveLangReport()
        {
            if (string.IsNullOrEmpty(_reportCode) || string.IsNullOrEmpty(_reportLang))
            {
                return false;
            }

            // The file is first resaved at its path, then uploaded for the translator's layout
            // code and language.
            this.SaveCurrentReport();
            CompanyUtilImpl util = CompanyUtilImpl.Instance;
            util.UpdateLangReport(_reportCode, _reportLang, this.reportFile, false, string.Empty);
            return true;
        }

        /// <summary>
        /// Calls to this method are compiled away, together with their arguments, in builds without
        /// the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        private static void ShowDebugMessageBox(string msg)
        {
            MessageBox.Show(msg);
        }

        private bool GetTranslatedState()
        {
            string envVar = Environment.GetEnvironmentVariable("VALBETRO_TRANSLATOR_ReportCode", EnvironmentVariableTarget.Process);
            // Translator mode needs the variable to start with RCRI and the first command-line
            // argument to contain that code followed directly by a braced GUID, ignoring case; a
            // code of RCRI0001 matches a path containing RCRI0001{...}.
            if (string.IsNullOrEmpty(envVar) || !envVar.StartsWith("RCRI"))
            {
                return false;
            }

            string strPath = string.Empty;

            string[] args = Environment.GetCommandLineArgs();
            // With fewer than two arguments the path stays empty, the match fails and translator
            // mode stays off.
            if (args != null && args.Length >= 2)
            {
                strPath = args[1];
            }

            string strMatch = string.Format(@"{0}{1}", envVar, STR_RegExPattern);
            bTranslatedState = Regex.IsMatch(strPath, strMatch, RegexOptions.IgnoreCase);
            if (bTranslatedState)
            {
                // 1. try singlesignon
                this.company = GetSingleSignOnCompany(envVar);

                // 2. if original company is not avaiable, create a new company and connect to SAP
                if (this.company == null)
                {
                    this.company = new SAPbobsCOM.CompanyClass();
                    // The fallback logon reads everything from the process start-info environment;
                    // ServerType is parsed as the numeric BoDataServerTypes value, so a missing or
                    // non-numeric value throws.
                    this.company.LicenseServer = System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables["LicenseServer"];

                    this.company.DbServerType = (SAPbobsCOM.BoDataServerTypes)int.Parse(System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables["ServerType"]);
                    this.company.Server = System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables["ServerName"];
                    this.company.CompanyDB = System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables["CompanyDB"];
                    this.company.UserName = System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables["CompanyUserName"];
                    // The stored password is decrypted with a key built from the license server,
                    // database and user name; an empty password is used as it is.
                    string strKey = Utilities.MakeKey(this.company.LicenseServer, this.company.CompanyDB, this.company.UserName);
                    string environmentKey = System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables["CompanyPassword"];
                    if (!string.IsNullOrEmpty(environmentKey))
                    {
                        environmentKey = Utilities.Decrypt(environmentKey, strKey);
                    }
                    this.company.Password = environmentKey;

                    this.company.language = (BoSuppLangs)StringTable.GetInstance().CurrentLanguage;

                    try
                    {
                        if (this.company.language == LANG_REPLACED_BEFORE_CONNECT)
                        {
                            this.company.language = BoSuppLangs.ln_English;
                        }

                        this.company.Connect();
                    }
                    catch (System.Exception excA)
                    {
                        // Connect failures are swallowed, so translator mode stays on and the
                        // company is still handed to CompanyUtilImpl, connected or not.
                        string debugMSG = excA.Message;
                    }
                }

                // 3. setup company
                CompanyUtilImpl.Instance.SetCompany(this.company);
                // The report code from the environment serves as the layout code for
                // SaveLangReport, and the language comes from ReportLanguage.
                _reportCode = envVar;
                _reportLang = System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables["ReportLanguage"];
            }

            return bTranslatedState;
        }

        private SAPbobsCOM.Company GetSingleSignOnCompany(string reportCode)
        {
            try
            {
                SAPbouiCOM.Application B1Application = null;
                SAPbouiCOM.SboGuiApi oSboGuiApi = null;
                oSboGuiApi = new SAPbouiCOM.SboGuiApiClass();
                oSboGuiApi.Connect(STR_UI_API_Conn_String);
                B1Application = oSboGuiApi.GetApplication(-1);

                SAPbobsCOM.Company newCompany = new SAPbobsCOM.CompanyClass();

                // Handshake: the new DI company issues a cookie, the running client's UI company
                // returns a connection context for that cookie, and SetSboLoginContext applies it,
                // so no password is asked for.
                string cookieForNewCompany = newCompany.GetContextCookie();
                string connectionContext = B1Application.Company.GetConnectionContext(cookieForNewCompany);
                if (newCompany.Connected)
                {
                    newCompany.Disconnect();
                }
                // A non-zero result is turned into an exception, which the catch below turns into
                // a null result.
                int hr = newCompany.SetSboLoginContext(connectionContext);
                if (hr != 0)
                {
                    throw new System.Exception("Failed to SetSboLoginContext");
                }

                if (newCompany.language == LANG_REPLACED_BEFORE_CONNECT)
                {
                    newCompany.language = BoSuppLangs.ln_English;
                }

                // Returns the company only when Connect returns 0 and Connected is true; every
                // other outcome, including no reachable client, returns null.
                hr = newCompany.Connect();
                if (hr == 0)
                {
                    if (newCompany.Connected)
                    {
                        return newCompany;
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return null;
        }

        private void TrySingleSignOn()
        {
            try
            {
                // Sign-on is tried only when SAP_B1_ReportCode is set in the process environment;
                // its value is used as the layout code being edited.
                string reportCode = Environment.GetEnvironmentVariable("SAP_B1_ReportCode", EnvironmentVariableTarget.Process);
                if (reportCode == null)
                {
                    return;
                }

                SAPbobsCOM.Company newCompany = GetSingleSignOnCompany(reportCode);
                if (newCompany == null)
                {
                    return;
                }

                this.company = newCompany;

                // The first argument becomes reportFile, which swithContext and updateContext read
                // right after.
                string[] args = Environment.GetCommandLineArgs();
                if (args != null && args.Length >= 2)
                {
                    reportFile = args[1];
                }

                this.swithContext();

                SAPbobsCOM.CompanyService compService = (SAPbobsCOM.CompanyService)company.GetCompanyService();
                SAPbobsCOM.ReportLayoutsService reportLayoutsService = (SAPbobsCOM.ReportLayoutsService)compService.GetBusinessService(SAPbobsCOM.ServiceTypes.ReportLayoutsService);
                SAPbobsCOM.ReportLayoutParams reportLayoutParams = (SAPbobsCOM.ReportLayoutParams)reportLayoutsService.GetDataInterface(SAPbobsCOM.ReportLayoutsServiceDataInterfaces.rldiReportLayoutParams);
                reportLayoutParams.LayoutCode = reportCode;
                SAPbobsCOM.ReportLayout reportLayout = reportLayoutsService.GetReportLayout(reportLayoutParams);
                // The context is filled from the stored layout, then updateContext stamps a fresh
                // GUID into the file, so the first Save overwrites this layout without asking for
                // a name.
                context.code = reportCode;
                context.name = reportLayout.Name;
                context.type = reportLayout.TypeCode;
                this.updateContext();
            }
            catch (System.Exception)
            {
            }
        }
        #endregion

    }
    #endregion
}
