/*
 * Checks the reader that turns a Crystal report XML into a ReportNode tree, and the runtime export
 * that writes that tree plus sample values back to XML. Shape flattens a tree into one nested
 * string, so the whole layout is compared in a single assertion.
 */
using System.IO;
using System.Linq;
using System.Xml;
using BELLERIA.Data.Adapter;
using BELLERIA.Data.Adapter.CrystalReport2008;
using BELLERIA.Runtime;
using Xunit;

namespace BackEnd.Tests
{
	public class BelleriaDataAdapterTests
	{
		internal static string Data(string name) => Path.Combine(Priv.Here, "data", name);

		/// <summary>
		/// Renders a node as its Type followed by its children in parentheses, recursively; a leaf
		/// gets no parentheses, as in Section(TextObject).
		/// </summary>
		static string Shape(ReportNode n)
		{
			string children = string.Join(",", n._childs.Select(Shape));
			return n.Type + (children.Length > 0 ? "(" + children + ")" : "");
		}

		[Fact]
		public void ReportTreeNestsAreasInTheirGroup()
		{
			Report r = RPTAdapter.GetRPTTree(Data("orders.rpt.xml"));

			Assert.Equal("Root(ReportHeader(Section(TextObject)),Group(GroupHeader(Section(FieldObject)),Detail(Section(FieldObject,FieldObject)),GroupFooter(Section(FieldObject))))", Shape(r));
			Assert.True(r.HasSampleData);
			var group = (ReportGroup)r._childs[1];
			Assert.True(group.IsPlaceHolder);
			// The path runs from the Group to its Detail, then its Section, then the second
			// FieldObject there.
			var time = (ReportField)group._childs[1]._childs[0]._childs[1];
			Assert.Equal(FieldValueType.Time, time.ValueType);
			Assert.Equal("hh':'mm':'ss tt", time.FormatString);
			Assert.Equal("nachm.", time.ExtraFormatInfo.PMDesignator);
			Assert.Equal("yyMdd", ((ReportField)group._childs[2]._childs[0]._childs[0]).FormatString);
		}

		[Fact]
		public void RuntimeExportsTheReportTreeAndSampleValues()
		{
			string txt = Path.Combine(Priv.TempDir(), "orders.txt");
			// A tab-separated sample with a quoted header row and one data row; the values are
			// expected back in that order.
			File.WriteAllText(txt, "\"Order\"\t\"Amount\"\n\"A-1\"\t12.50\n\n");
			FlowInstance flow = new FlowManager().GetInstance(BelleriaRuntimeTests.Package(), false);
			string xml = flow.ExportCRToXML(Data("orders.rpt.xml"), txt);

			// The export is written to the temp folder under the report's own file name.
			Assert.Equal(Path.Combine(Path.GetTempPath(), "orders.rpt.xml"), xml);
			var doc = new XmlDocument();
			doc.Load(xml);
			Assert.Equal(new[] { "Order", "Amount", "A-1", "12.50" }, doc.SelectNodes("/Report/SampleData/Value").Cast<XmlNode>().Select(v => v.InnerText));
			Assert.Equal("Amount1", doc.SelectSingleNode("/Report/Group/Detail/Section/FieldObject/@name").Value);
			// A missing sample file gives an empty string instead of a path.
			Assert.Equal("", flow.ExportCRToXML(Data("orders.rpt.xml"), txt + ".missing"));
			flow.Clean();
		}
	}
}
