/*
 * Checks the bridge that turns a Crystal report layout into layout records and captures printed
 * lines as XML. Convert yields one RITM per report field, carrying its section code, position,
 * source and document code. Two tests splice an extra field into the shared report XML before
 * converting. The last test drives PrintPort through a start, line and end call sequence, then
 * reads the exported rows back through a DataSet.
 */
using System.Data;
using System.IO;
using B1CRBridge.PLD.MetaData;
using B1CRBridge.PLD.Transform;
using B1CRBridge.PLD.VirtualPrinter;
using CrystalDecisions.CrystalReports.Engine;
using Xunit;

namespace BackEnd.Tests
{
	public class B1CRBridgeTests
	{
		/// <summary>
		/// The shared invoice layout; tests that need another field write a changed copy to a temp
		/// folder, leaving this file as it is.
		/// </summary>
		static string Report => BelleriaDataAdapterTests.Data("invoice.rpt.xml");

		[Fact]
		public void ConvertGivesLayoutRecordsWithTheirSections()
		{
			var items = ToPld.Convert(Report, "RCRI0001");

			Assert.Equal(2, items.Count);
			RITM header = items[0], line = items[1];
			// ApplID follows the number in the field id: F_007 gives 7 and F_120 gives 120.
			Assert.Equal(new[] { 7, 120 }, new[] { header.ApplID, line.ApplID });
			Assert.Equal(new[] { "F_007", "F_120" }, new[] { header.FieldId, line.FieldId });
			Assert.Equal("PH", header.GetSectionCode());
			Assert.Equal("RAD0", line.GetSectionCode());
			// The expected left offset is written as (1000 - 40) / 20, which is 48.
			Assert.Equal((1000 - 40) / 20, header.ItemLeft);
			Assert.Equal(1, header.TextStyle);
			Assert.Equal("OINV", line.FileName);
			Assert.Equal("DocNum", line.FieldNum);
			Assert.Equal(150, line.Width);
			Assert.Equal(1, line.Justific);
			Assert.Equal("RCRI0001", line.DocCode);
			Assert.Equal(2, line.ItemId);
		}

		[Fact]
		public void SectionItemSpansThePrintableWidth()
		{
			string report = Path.Combine(Priv.TempDir(), "band.rpt.xml");
			// The inserted formula field is placed in section RAD0 through its css style, and the
			// test finds it by ApplID 4.
			File.WriteAllText(report, File.ReadAllText(Report).Replace("<Text name=\"Caption\">",
				"<Field name=\"F_4\" kind=\"FormulaField\" css='Section=\"RAD0\";Type=\"4\";' left=\"0\" top=\"0\" width=\"100\" height=\"240\"/><Text name=\"Caption\">"));
			var doc = new ReportDocument();
			doc.Load(report);
			var converter = new ToPld();
			converter.Convert(doc);
			// The records are read from converter.items after the instance Convert, so they stay
			// on the converter along with ReportHeader.
			RITM band = converter.items.Find(i => i.ApplID == 4);

			RDOC header = converter.ReportHeader;
			// The band ignores its own width of 100 and spans from the left margin to the right
			// one.
			Assert.Equal(header.Width - header.LMargin - header.RMargin, band.Width);
			Assert.Equal(header.LMargin, band.ItemLeft);
		}

		[Fact]
		public void FormulaFromTheStyleKeepsItsBackslashes()
		{
			string report = Path.Combine(Priv.TempDir(), "formula.rpt.xml");
			// The C# literal puts two backslashes into the css Formula value, and the item string
			// is expected with one, as a\b.
			File.WriteAllText(report, File.ReadAllText(Report).Replace("<Text name=\"Caption\">",
				"<Field name=\"F_5\" kind=\"FormulaField\" css='Formula=\"a\\\\b\";' left=\"0\" top=\"0\" width=\"100\" height=\"240\"/><Text name=\"Caption\">"));
			RITM formula = ToPld.Convert(report, "RCRI0001").Find(i => i.ApplID == 5);
			Assert.Equal(4, formula.DataSource);
			Assert.Equal("a\\b", formula.ItemStr);
		}

		[Fact]
		public void PrintPortCapturesLinesUnderTheFieldNames()
		{
			var doc = new ReportDocument();
			doc.Load(Report);
			var port = new PrintPort();
			port.Load(doc);
			Assert.Equal(612, port.ReportHeader.Width);
			// Load comes before ReportStart, each line's data sits between its ReportLineStart and
			// ReportLineEnd, and ExportXML follows ReportEnd.
			port.ReportStart();
			port.ReportLineStart(1, 0, 1);
			// The numbers come back converted: 12500000 is read as 12.5 in F_007f, and 20240131 as
			// 31 January 2024 in F_007d.
			port.ReportData(7, "Invoice", 20240131, 12500000, "$", 2);
			port.ReportLineEnd();
			port.ReportLineStart(4, 0, 1);
			// This line's 42000000 is expected as the integer 42 in the F_120i column.
			port.ReportData(120, "INV-1", 0, 42000000, "", 0);
			port.ReportLineEnd();
			port.ReportEnd();
			string file = Path.Combine(Priv.TempDir(), "items.xml");
			port.ExportXML(file);

			var ds = new DataSet();
			ds.ReadXml(file);
			// Each captured line becomes one PLD__ITEMS row, with its section in _Section and its
			// values in columns named after the field id plus a suffix.
			DataTable t = ds.Tables["PLD__ITEMS"];
			Assert.Equal(2, t.Rows.Count);
			Assert.Equal("PH", t.Rows[0]["_Section"]);
			Assert.Equal("Invoice", t.Rows[0]["F_007"]);
			Assert.Equal(12.5m, t.Rows[0]["F_007f"]);
			Assert.Equal(new System.DateTime(2024, 1, 31), t.Rows[0]["F_007d"]);
			Assert.Equal("RAD0", t.Rows[1]["_Section"]);
			Assert.Equal("INV-1", t.Rows[1]["F_120"]);
			Assert.Equal(42, t.Rows[1]["F_120i"]);
		}
	}
}
