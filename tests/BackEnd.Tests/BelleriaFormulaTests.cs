/*
 * Checks the formula extension functions, both as XSLT calls and as direct calls. Transform wraps
 * a template body in a stylesheet that binds the sap prefix to the extension namespace. It then
 * registers ExtFunctions under that same namespace and runs the stylesheet with text output on a
 * small input.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using BELLERIA.Runtime.Formula;
using Xunit;

namespace BackEnd.Tests
{
	public class BelleriaFormulaTests
	{
		/// <summary>
		/// The stylesheet prefix and AddExtensionObject both use this namespace, and the two must
		/// match for the sap: calls to bind.
		/// </summary>
		const string Ext = "urn:SAPBusinessOne:formatdefinition:extension";

		static string Transform(string body, string input)
		{
			string xslt = "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform' xmlns:sap='" + Ext + "'>"
				+ "<xsl:output method='text'/><xsl:template match='/'>" + body + "</xsl:template></xsl:stylesheet>";
			var t = new XslCompiledTransform();
			t.Load(XmlReader.Create(new StringReader(xslt)));
			var args = new XsltArgumentList();
			args.AddExtensionObject(Ext, new ExtFunctions());
			var sb = new StringBuilder();
			using (var w = new StringWriter(sb))
				t.Transform(XmlReader.Create(new StringReader(input)), args, w);
			return sb.ToString();
		}

		[Fact]
		public void XsltCallsFormulaFunctions()
		{
			// Literal | characters separate the results in the output; the | inside 'a|b' belongs
			// to a regex argument, not to the separators.
			string text = Transform(
				"<xsl:value-of select='sap:sum(/r/a)'/>|"
				+ "<xsl:value-of select=\"sap:formatDate('20240131','yyyyMMdd','dd.MM.yyyy')\"/>|"
				+ "<xsl:value-of select=\"sap:paddingAlign('ab', 5, '0', false())\"/>|"
				+ "<xsl:value-of select=\"sap:upper(sap:left('hello', 3))\"/>|"
				+ "<xsl:value-of select=\"sap:regexReplace('a1b22', '[0-9]+', '#')\"/>|"
				+ "<xsl:for-each select=\"sap:split('x;y', ';')\"><xsl:value-of select='.'/>,</xsl:for-each>|"
				+ "<xsl:value-of select=\"sap:regexMatch('ab', 'a|b')\"/>|<xsl:value-of select=\"sap:regexMatch('xab', 'ab', 2)\"/>|"
				+ "<xsl:value-of select=\"sap:regexFind('', 'x')\"/>",
				"<r><a>0.1</a><a>0.2</a></r>");
			// The sum of 0.1 and 0.2 is expected as exactly 0.3, 'ab' is padded to five characters
			// with 0 on the left, and regexFind on an empty input gives 0.
			Assert.Equal("0.3|31.01.2024|000ab|HEL|a#b#|x,y,|false|true|0", text);
		}

		[Fact]
		public void BadArgumentsRaiseTheLibrarysExceptions()
		{
			var f = new ExtFunctions();
			// A unit length of 0 is rejected before any splitting, with a message naming the
			// parameter.
			var ipe = Assert.Throws<InvalidParameterException>(() => f.splitByLength("abc", 0));
			Assert.Contains("unitLength", ipe.Message);
			// A date that does not parse is wrapped: the FormatException becomes the inner
			// exception of a FunctionExecutionException that names formatDate.
			var fee = Assert.Throws<FunctionExecutionException>(() => f.formatDate("31/31/2024", "yyyyMMdd", "dd"));
			Assert.Contains("formatDate", fee.Message);
			Assert.IsType<System.FormatException>(fee.InnerException);
		}
	}
}
