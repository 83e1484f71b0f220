/*
 * Checks the Excel wrapper's cube check against a repository reached over ODBC, and its connection
 * to an MDX server through Excel interop. Check sets PGHOST before each call and builds a fresh
 * wrapper, while the tests read the error type from a separate instance.
 */
using System;
using System.Reflection;
using ExcelWrapper;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace BackEnd.Tests
{
	public class ExcelWrapperTests
	{
		// .ci/run starts PostgreSQL behind the ODBC driver name the check uses; that driver takes its
		// host from PGHOST, not from the server node in the connection string.
		const string Node = "127.0.0.1:5432";

		static bool Check(string password, string cube)
		{
			Environment.SetEnvironmentVariable("PGHOST", Node.Split(':')[0]);
			return new ExcelWrapper.ExcelWrapper().IsPackageCubeValid(Node, "hanadb", "hana", password, "sap.b1", cube);
		}

		[Fact]
		public void CubeCheckAnswersFromTheRepository()
		{
			var wrapper = new ExcelWrapper.ExcelWrapper();
			// Check makes its own wrapper, so these assertions on wrapper pass only if the error
			// type is kept across instances.
			Assert.True(Check("hana1", "SalesCube"));
			Assert.Equal(ErrorType.noError, wrapper.GetErrorType());
			Assert.False(Check("hana1", "NoSuchCube"));
			Assert.Equal(ErrorType.cannotFindDeisiredCube, wrapper.GetErrorType());
			Assert.False(Check("wrong", "SalesCube"));
			Assert.Equal(ErrorType.wrongServerUserPassword, wrapper.GetErrorType());
		}

		[Fact]
		public void ConnectToMdxServerLeavesPivotTableAndChart()
		{
			var wrapper = new ExcelWrapper.ExcelWrapper();
			wrapper.Initialize();
			wrapper.ConnectToMDXServer("Sales", "Sales cube", "Provider=MSOLAP;Data Source=node;Password=pw;", "SalesCube", Excel.XlCmdType.xlCmdCube);

			Assert.Equal(ErrorType.noError, wrapper.GetErrorType());
			Assert.Equal("12.0", wrapper.GetExcelVersion());
			// The workbook is read from the static s_exBook field by reflection, so renaming that
			// field breaks this test.
			var book = (Excel.Workbook)typeof(ExcelWrapper.ExcelWrapper).GetField("s_exBook", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			Excel.PivotTable pivot = book.Worksheet.PivotTables[book.Worksheet.PivotTables.Count - 1];
			Assert.Equal("PivotTable1", pivot.Name);
			Assert.Equal("SalesCube", pivot.PivotCache.Connection.CommandText);
			// Connecting also leaves a clustered column chart and shows the pivot chart's field
			// buttons.
			Assert.Equal(Excel.XlChartType.xlColumnClustered, book.ActiveChart.ChartType);
			Assert.True(book.ShowPivotChartActiveFields);
		}
	}
}
