/*
 * Unit tests for helpers in the reporting and UDF libraries: password encryption round trips,
 * spreadsheet range text, copying XML attributes onto object fields, locating tables in SQL text,
 * and the maps from modules to tables and views. Each test calls static helpers or freshly made
 * objects and checks fixed expected values, so no state passes between tests.
 */
using System.Linq;
using garlaVik.UDF;
using SAP.Reporting;
using Xunit;

namespace BackEnd.Tests
{
	public class ReportingTests
	{
		[Fact]
		public void CryptoRoundTrips()
		{
			Assert.Equal("secret pwd", Crypto.Decrypt(Crypto.Encrypt("secret pwd")));
			// Encrypting with a key must give text different from the keyless form, yet decrypt
			// back when the same key is given.
			string withKey = Crypto.Encrypt("secret pwd", "company");
			Assert.NotEqual(Crypto.Encrypt("secret pwd"), withKey);
			Assert.Equal("secret pwd", Crypto.Decrypt(withKey, "company"));
#pragma warning disable 618
			string scrambled = Crypto.EasyEncrypt("Manager1");
			Assert.NotEqual("Manager1", scrambled);
			Assert.Equal("Manager1", Crypto.EasyDecrypt(scrambled));
#pragma warning restore 618
		}

		[Fact]
		public void CellRangeJoinsRunsOfRows()
		{
			string range = null;
			// Rows 1, 2 and 3 form one run and collapse to B1:B3, while row 7 stands alone; column
			// 2 becomes letter B, and the text comes back through the ref argument.
			Assert.True(XLHelper.XLRange(new[] { 1, 2, 3, 7 }, new[] { 2 }, ref range));
			Assert.Equal("B1:B3,B7", range);
		}

		/// <summary>
		/// The m_ prefix on these fields matches the prefix given to StandardFieldInfoProvider, so
		/// the row attribute fills m_row, converted to int, and name fills m_name.
		/// </summary>
		class Cell { public int m_row; public string m_name; }

		[Fact]
		public void ObjectBuilderCopiesAnElementsAttributesOntoFields()
		{
			var doc = new System.Xml.XmlDocument();
			doc.LoadXml("<cells><cell row=\"3\" name=\"A\"/><cell/></cells>");
			System.Xml.XPath.XPathNavigator nav = doc.DocumentElement.FirstChild.CreateNavigator();
			var cell = new Cell();
			XmlObjectBuilder.Build(cell, new XPathNavigatorAttributeNavigator(nav), new StandardFieldInfoProvider(typeof(Cell), "m_"));
			Assert.Equal(3, cell.m_row);
			Assert.Equal("A", cell.m_name);

			// An element without attributes leaves the fields, and the navigator on the element.
			Assert.True(nav.MoveToNext());
			XmlObjectBuilder.Build(cell, new XPathNavigatorAttributeNavigator(nav), new StandardFieldInfoProvider(typeof(Cell), "m_"));
			Assert.Equal("A", cell.m_name);
			Assert.Equal("cell", nav.Name);
		}

		[Fact]
		public void SqlParserFindsTheMainFromAliasesAndJoinedTables()
		{
			// The main FROM is the one before dbo.OINV, so the earlier FROM inside the scalar
			// subquery in the column list must be skipped.
			const string view = "SELECT a.DocNum, (SELECT MAX(x.Price) FROM INV1 x WHERE x.DocEntry = a.DocEntry) AS MaxPrice "
				+ "FROM dbo.OINV a JOIN OCRD c ON c.CardCode = a.CardCode LEFT JOIN (SELECT * FROM OSLP) s ON s.SlpCode = a.SlpCode";
			int from = SQLParser.FromIndex(view);
			Assert.Equal(view.IndexOf("FROM dbo.OINV"), from);
			// Aliases are looked up from four characters past the found FROM, which gives a for
			// OINV and c for the joined OCRD.
			Assert.Equal("a", SQLParser.Alias(view, from + 4, "OINV"));
			Assert.Equal("c", SQLParser.Alias(view, from + 4, "OCRD"));
			// OCRD is joined at the top level and counts as part of the main join; INV1 appears
			// only inside the column subquery and OSLP only inside a derived table, so neither
			// counts.
			Assert.True(SQLParser.CheckIfTableIsPartOfMainJoin(view, "OCRD"));
			Assert.False(SQLParser.CheckIfTableIsPartOfMainJoin(view, "INV1"));
			Assert.False(SQLParser.CheckIfTableIsPartOfMainJoin(view, "OSLP"));
		}

		[Fact]
		public void ModulesAreTypedAndMappedToTablesAndViews()
		{
			// A module's type follows from its name: the sales AR module is a fact, the tax
			// authority module a dimension, and an unknown name gives NOT_IMPLEMENTED instead of
			// an error.
			Assert.Equal(ModuleTypes.FACT, new Module(Module.SALES_AR).Type);
			Assert.Equal(ModuleTypes.DIMENSION, new Module(Module.SALES_TAXAUTH).Type);
			Assert.Equal(ModuleTypes.NOT_IMPLEMENTED, new Module("NOSUCH").Type);

			var tables = new TableToModuleMappingB1();
			Assert.Contains(Module.SALES_TAXAUTH, tables.GetModulesForTable("OSTA").Select(m => m.Name));
			Assert.True(tables.IsTableInModule("OSTA", Module.SALES_TAXAUTH));
			// OCRD maps to two modules, and the assertion also fixes the order in which they come
			// back.
			Assert.Equal(new[] { "BPCONTACTPERSON", "BUSINESSPARTNERS" }, tables.GetModulesForTable("OCRD").Select(m => m.Name));
			Assert.Equal(new[] { "IXVSALESTAXAUTH" }, new ModuleToViewMappingB1().GetViewsForModule(Module.SALES_TAXAUTH));
			// The reverse lookup from a view name gives the banking module here.
			Assert.Equal(new[] { Module.BANKING }, new ModuleToViewMappingB1().GetModulesForView("IXVBANKVPM4FACT").Select(m => m.Name));
		}
	}
}
