/*
 * Drives Excel through COM interop and checks SAP HANA catalog objects over ODBC, with one
 * COM-visible class behind a fixed interface. Initialize creates a shared Excel application and
 * workbook and switches the thread culture to en-US. ConnectToMDXServer adds an external workbook
 * connection to that workbook, builds a pivot cache, a pivot table at A1 and a clustered column
 * chart beside it, then strips the password from the stored connection string. IsPackageCubeValid
 * opens a short-lived ODBC connection and counts matching rows in _SYS_REPO.ACTIVE_OBJECT. The
 * Excel objects and the error code live in static fields shared by every instance. Failures are
 * recorded in that error code instead of being thrown, so callers read GetErrorType after each
 * call, and UnInitialize releases the Excel objects and restores the culture.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Runtime.InteropServices;
using System.Data.Odbc;
using System.Data;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelWrapper
{
    /// <summary>
    /// Result codes kept in the shared s_errCode field in place of exceptions; ResetErrorType and
    /// each successful step set noError.
    /// </summary>
    public enum ErrorType
    {
        noError,
        cannotCreateExcelInst,
        cannotFindDeisiredCube,
        wrongServerUserPassword,
        noSAPHANAODBOComponents
    }

    /// <summary>
    /// Chooses the driver keyword in FormatConnectString; IsValidConnection only ever passes
    /// hdv_HDBODBC32.
    /// </summary>
    public enum HANADriverVersion
    {
        hdv_HDBODBC32,
        hdv_HDBODBC64
    }

    /// <summary>
    /// COM clients bind to this interface and class through these fixed GUIDs and the ProgId, so
    /// changing them breaks callers that are already registered.
    /// </summary>
    [Guid("85B348EA-DB21-4777-865C-30937B3D8651")]
    [ComVisible(true)]
    public interface IExcelWrapper
    {
        void Initialize();
        void UnInitialize();

        string GetExcelVersion();
        int GetWindowHandle();
        void ShowExcelWindow(bool bVisible);

        void ConnectToMDXServer(string strName, string strDesc, String strConn, String strCmdText, Excel.XlCmdType lCmdType);
        Boolean IsPackageCubeValid(string strServerNode, string strDBName, string strServerUser, string strServerPwd, string strPackage, string strCubeName);

        ErrorType GetErrorType();
        void ResetErrorType();
    }

    [Guid("0F34A713-268B-4ef5-9224-418D49402010")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("ExcelWrapper.ExcelWrapper")]
    public class ExcelWrapper : IExcelWrapper
    {
        private const string EMPTY_STRING = "";
        private const string SEMI_COLON = ";";
        /// <summary>
        /// Key searched by RemoveMDXConnectionCredentials with a case-sensitive IndexOf, so a
        /// connection string that spells it differently keeps its password.
        /// </summary>
        private const string SERVER_PASSWORD = "Password";
        /// <summary>
        /// Points added to the used region's width and height to give the chart's left and top,
        /// placing it below and to the right of the pivot table.
        /// </summary>
        private const int PIVOT_TABLE_CHART_OFFSET = 100;
        private const int PIVOT_TABLE_CHART_WIDTH = 500;
        private const int PIVOT_TABLE_CHART_HEIGHT = 400;
        /// <summary>
        /// Instance field that only holds a connection during IsPackageCubeValid, which nulls it in
        /// its finally block.
        /// </summary>
        private OdbcConnection s_csODBCConnection = null;

        /// <summary>
        /// Static, so every wrapper instance in the process shares one Excel application and one
        /// workbook.
        /// </summary>
        private static Excel.Application s_exApp = null;
        private static Excel.Workbook s_exBook = null; 
        private static Excel.WorkbookConnection exMDXConnection = null;
        private static Excel.PivotCache pCache = null;
        private static Excel.PivotTable pTable = null;
        private static ErrorType s_errCode = ErrorType.noError;
        /// <summary>
        /// Captured once during static initialization, so it holds the culture of the thread that
        /// was current then.
        /// </summary>
        static CultureInfo originCI = Thread.CurrentThread.CurrentCulture;

        public void Initialize()
        {
            // The culture stays en-US after a failed Initialize as well; only UnInitialize and the
            // failure path of ConnectToMDXServer put back originCI.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // Repeat calls reuse the existing application and workbook instead of creating new
                // ones.
                if (null == s_exApp)
                {
                    s_exApp = new Excel.Application();
                }

                if (null == s_exBook && null != s_exApp)
                {
                    s_exBook = s_exApp.Workbooks.Add(Excel.XlSheetType.xlWorksheet);
                }
            }
            catch (System.Exception)
            {
                // An exception after the application was created leaves s_exApp set with s_exBook
                // null, which is why ConnectToMDXServer checks both fields.
                s_errCode = ErrorType.cannotCreateExcelInst;
                return;
            }
        }

        public void UnInitialize()
        {
            Thread.CurrentThread.CurrentCulture = originCI;
            // Releases dependents before their owners (pivot table, cache, connection, workbook,
            // application) and nulls each field, so a second call does nothing and a later
            // Initialize starts fresh.
            if (null != pTable)
            {
                Marshal.ReleaseComObject(pTable);
                pTable = null;
            }

            if (null != pCache)
            {
                Marshal.ReleaseComObject(pCache);
                pCache = null;
            }

            if (null != exMDXConnection)
            {
                Marshal.ReleaseComObject(exMDXConnection);
                exMDXConnection = null;
            }

            if (null != s_exBook)
            {
                Marshal.ReleaseComObject(s_exBook);
                s_exBook = null;
            }

            if (null != s_exApp)
            {
                Marshal.ReleaseComObject(s_exApp);
                s_exApp = null;
            }
            // Collects the wrappers created implicitly along the way, such as Workbooks or Sheets,
            // which were never released explicitly.
            GC.Collect();
        }

        public String GetExcelVersion()
        {
            // Stays empty when no Excel instance exists.
            String excelVersion = EMPTY_STRING;
            if (null != s_exApp)
            {
                excelVersion = s_exApp.Version;
            }

            return excelVersion;
        }

        public int GetWindowHandle()
        {
            // Requires a live Excel instance; before a successful Initialize this throws
            // NullReferenceException instead of setting an error code.
            return s_exApp.Hwnd;
        }

        public void ShowExcelWindow(bool bVisible)
        {
            if (null != s_exApp)
            {
                s_exApp.Visible = bVisible;
            }
        }

        /// <summary>
        /// Because the pivot table sits at A1, the used range's row and column counts give the
        /// bottom-right corner of the charted range. Example: a region 300 points wide and 200 high
        /// puts a 500 by 400 chart at left 400, top 300. Its source is the current region around
        /// that range.
        /// </summary>
        private void CreatePivotChartFromPivotTable(Excel.PivotTable pt, Excel.XlChartType ctType, int ctWidth, int ctHeight)
        {
            Excel._Worksheet ws = ((Excel._Workbook)s_exBook).ActiveSheet as Excel._Worksheet;
            int rowUpper = ws.UsedRange.Rows.Count;
            int colUpper = ws.UsedRange.Columns.Count;
            Excel.Range rg = ws.get_Range(ws.Cells[1, 1], ws.Cells[rowUpper, colUpper]);
            
            rg.Select();
            object oMissing = Type.Missing;
            int nX = Convert.ToInt32(rg.CurrentRegion.Width) + PIVOT_TABLE_CHART_OFFSET;
            int nY = Convert.ToInt32(rg.CurrentRegion.Height) + PIVOT_TABLE_CHART_OFFSET;

            Excel.Shape newchart = ws.Shapes.AddChart(ctType, nX, nY, ctWidth, ctHeight);
            newchart.Select(oMissing);

            // The Select above is what makes the new chart active, so ActiveChart returns it here.
            Excel.Chart chart = s_exBook.ActiveChart;
            chart.SetSourceData(rg.CurrentRegion, oMissing);

            s_exBook.ShowPivotChartActiveFields = true;

            return;
        }

        /// <summary>
        /// Cuts the text from the password key through the next semicolon and writes the result
        /// back into the OLE DB connection. Example: "Provider=P;Password=p;Data Source=h" gives
        /// index 11, the segment "Password=p;" is removed, leaving "Provider=P;Data Source=h". A
        /// key at index 0 or one with no trailing semicolon is left in place. Exceptions are
        /// swallowed so this step never changes the caller's outcome.
        /// </summary>
        private void RemoveMDXConnectionCredentials(ref Excel.WorkbookConnection exMDX, string strConnection)
        {
            try
            {
                if (null != exMDX && Excel.XlConnectionType.xlConnectionTypeOLEDB == exMDX.Type)
                {
                    Excel.OLEDBConnection exOLEDB = exMDX.OLEDBConnection;
                    if (null != exOLEDB)
                    {
                        String strCooked = strConnection;

                        // Remove the password from the string, otherwise Excel saves it when
                        // the Excel file is serailzed to hard-disk and pops up the credentials
                        // dialog each time the file is being loaded.
                        int nIndex = strConnection.IndexOf(SERVER_PASSWORD);
                        if (nIndex > 0)
                        {
                            String strPassword = strConnection.Substring(nIndex);
                            nIndex = strPassword.IndexOf(SEMI_COLON);
                            if (nIndex > 0)
                            {
                                String strNoPassword = strPassword.Substring(0, nIndex + 1);
                                strCooked = strCooked.Replace(strNoPassword, EMPTY_STRING);
                            }
                        }
                        // Written back even when nothing was removed.
                        exOLEDB.Connection = strCooked;
                    }
                }
            }
            catch (System.Exception)
            {
                //Do nothing...
            }
        }

        public void ConnectToMDXServer(string strName, string strDesc, String strConn, String strCmdText, Excel.XlCmdType lCmdType)
        {
            // A failed Initialize keeps its own error rather than being reported as missing ODBO
            // components.
            if (null == s_exApp || null == s_exBook)
            {
                s_errCode = ErrorType.cannotCreateExcelInst;
                return;
            }
            // Clears an earlier error, such as a failed cube lookup, so the final code reflects
            // this call only.
            ResetErrorType();

            try
            {
                s_exApp.Visible = true;
                s_exApp.UserControl = true;

                // Each call adds another connection to the same workbook and replaces the
                // references held in the static fields.
                exMDXConnection = s_exBook.Connections.Add(strName, strDesc, strConn, strCmdText, lCmdType);

                // An external cache on the new connection, in the version 12 pivot format, also
                // used for the table below.
                pCache = s_exBook.PivotCaches().Create(Excel.XlPivotTableSourceType.xlExternal,
                                                       exMDXConnection,
                                                       Excel.XlPivotTableVersionList.xlPivotTableVersion12);

                Excel._Worksheet oActiveSheet = ((Excel._Workbook)s_exBook).ActiveSheet as Excel._Worksheet;
                Excel.Range destRg = oActiveSheet.get_Range(oActiveSheet.Cells[1, 1], oActiveSheet.Cells[1, 1]);
                pTable = pCache.CreatePivotTable(destRg, "PivotTable1", false, Excel.XlPivotTableVersionList.xlPivotTableVersion12);

                // Runs after the table exists, so the sheet's used range already covers it.
                CreatePivotChartFromPivotTable(pTable, Excel.XlChartType.xlColumnClustered, PIVOT_TABLE_CHART_WIDTH, PIVOT_TABLE_CHART_HEIGHT);
                // The password stays in the connection while the cache, table and chart are built,
                // and is removed only afterwards.
                RemoveMDXConnectionCredentials(ref exMDXConnection, strConn);

                s_errCode = ErrorType.noError;
            }
            catch (System.Exception)
            {
                // The password is removed from the workbook connection when building the
                // pivot fails, as it is on success.
                RemoveMDXConnectionCredentials(ref exMDXConnection, strConn);
                // On success the culture is left as en-US until UnInitialize.
                Thread.CurrentThread.CurrentCulture = originCI;
                // Every failure in this block is reported as missing ODBO components.
                s_errCode = ErrorType.noSAPHANAODBOComponents;
            }
        }

        public ErrorType GetErrorType()
        {
            return s_errCode;
        }

        public void ResetErrorType()
        {
            s_errCode = ErrorType.noError;
        }

        /// <summary>
        /// Returns true only when the connection opens and the count is positive. A failure to
        /// connect or to query gives wrongServerUserPassword, and a zero count gives
        /// cannotFindDeisiredCube.
        /// </summary>
        public Boolean IsPackageCubeValid(string strServerNode, string strDBName, string strServerUser, string strServerPwd, string strPackage, string strCubeName)
        {
            Boolean bCubeFound = false;
            ResetErrorType();

            try
            {
                s_csODBCConnection = IsValidConnection(strServerNode, strDBName, strServerUser, strServerPwd);
                if (null != s_csODBCConnection)
                {
                    // ODBC parameters are positional at the ? markers, so the names passed to
                    // AddWithValue are ignored and their order must match PACKAGE_ID then
                    // OBJECT_NAME; null inputs are sent as empty strings.
                    String strSql = @"SELECT COUNT(1) FROM _SYS_REPO.ACTIVE_OBJECT WHERE ";
                    String strPackageClause = @"PACKAGE_ID=?";
                    String strCubeNameClause = @"OBJECT_NAME=?";
                    String strFinalSql = strSql + strPackageClause + " AND " + strCubeNameClause;

                    OdbcDataAdapter odbcDataA = new OdbcDataAdapter(strFinalSql, s_csODBCConnection);
                    odbcDataA.SelectCommand.Parameters.AddWithValue("@PACKAGE_ID", strPackage ?? EMPTY_STRING);
                    odbcDataA.SelectCommand.Parameters.AddWithValue("@OBJECT_NAME", strCubeName ?? EMPTY_STRING);
                    DataSet dataSet = new DataSet();
                    odbcDataA.Fill(dataSet);

                    if (dataSet.Tables.Count > 0)
                    {
                        DataTable dataTable = dataSet.Tables[0];
                        // COUNT yields a single row; the loop stops at the first row with a
                        // positive count.
                        foreach (DataRow aRow in dataTable.Rows)
                        {
                            String strCount = aRow[0].ToString();
                            long cntObjects = Convert.ToInt32(strCount);
                            if (cntObjects > 0)
                            {
                                bCubeFound = true;
                                break;
                            }
                        }
                    }
                    if (!bCubeFound)
                    {
                        s_errCode = ErrorType.cannotFindDeisiredCube;
                    }
                }
            }
            catch (System.Exception)
            {
                // Every failure while querying is reported as a credentials error, including
                // failures that happen after the connection opened.
                s_errCode = ErrorType.wrongServerUserPassword;
            }
            finally
            {
                // Close the HANA connection object, free all resources, also when the query failed.
                if (null != s_csODBCConnection && ConnectionState.Open == s_csODBCConnection.State)
                {
                    s_csODBCConnection.Close();
                }
                // Nulled so no connection outlives the call, whatever path was taken.
                s_csODBCConnection = null;
            }
            return bCubeFound;
        }

        /// <summary>
        /// Returns an open connection that the caller must close, or null with the error code
        /// already set.
        /// </summary>
        private OdbcConnection IsValidConnection(string strServer, string strDB, string strUser, string strPwd)
        {
            OdbcConnection conn = null;
            try
            {
                String strConnect = FormatConnectString(strServer, strDB, strUser, strPwd, HANADriverVersion.hdv_HDBODBC32);
                conn = new OdbcConnection(strConnect);
                conn.Open();
            }
            catch (System.Exception)
            {
                s_errCode = ErrorType.wrongServerUserPassword;
                conn = null;
            }

            return conn;
        }

        /// <summary>
        /// Builds "DRIVER={HDBODBC32};UID=u;PWD=p;SERVERNODE=s;DATABASE=d;" with values joined as
        /// given, without braces or escaping.
        /// </summary>
        private string FormatConnectString(string strServer, string strDB, string strUser, string strPwd, HANADriverVersion hanaDriverVer)
        {
            String strConnect = EMPTY_STRING;
            String strDriver;
            if (HANADriverVersion.hdv_HDBODBC32 == hanaDriverVer)
            {
                strDriver = "DRIVER={HDBODBC32};";
            }
            else
            {
                strDriver = "DRIVER={HDBODBC};";
            }

            String strUserId = "UID=" + strUser + SEMI_COLON;
            String strServerPwd = "PWD=" + strPwd + SEMI_COLON;
            String strServerNode = "SERVERNODE=" + strServer + SEMI_COLON;
            String strDatabaseName = "DATABASE=" + strDB + SEMI_COLON;

            strConnect = strDriver + strUserId + strServerPwd + strServerNode + strDatabaseName;

            return strConnect;
        }
    }
}
