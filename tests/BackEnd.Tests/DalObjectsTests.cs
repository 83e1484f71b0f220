/*
 * Checks query building and update parsing in the data access layer. MetaInfo copies the test
 * metadata with the provider swapped, plus a MetaInfo.xml that points at the copy. InvoiceQuery
 * defines a dimension with columns and a constraint, and Sql reads the generated select text
 * through private members. Further tests cover the update gram as read by DataWriter, the global
 * constraint list and the selection parser.
 */
using System.IO;
using DalObjects;
using IXTypesNET;
using Xunit;

namespace BackEnd.Tests
{
	public class DalObjectsTests
	{
		// An XML metadata set whose database is of the given provider, and a MetaInfo.xml pointing at it.
		static string MetaInfo(string provider)
		{
			string dir = Priv.TempDir();
			string meta = Path.Combine(dir, "meta.xml");
			File.WriteAllText(meta, File.ReadAllText(BelleriaDataAdapterTests.Data("dal/meta.xml")).Replace("Provider=\"MSSQL\"", "Provider=\"" + provider + "\""));
			string info = Path.Combine(dir, "MetaInfo.xml");
			// The garlaVik attribute is repointed at the edited copy, so one meta file serves
			// either provider.
			File.WriteAllText(info, File.ReadAllText(BelleriaDataAdapterTests.Data("dal/MetaInfo.xml")).Replace("garlaVik=\"meta.xml\"", "garlaVik=\"" + meta + "\""));
			return info;
		}

		static string InvoiceQuery(string provider)
		{
			var dal = new IXDal();
			// Initialize and DefineDimension come before any columns or constraints are added; a
			// zero result from DefineDimension fails the test.
			Assert.True(dal.Initialize(MetaInfo(provider), "garlaVikXLReporting", ""));
			Assert.NotEqual(0, dal.DefineDimension("Invoices", 1));
			// Grouped columns are still wrapped in MAX in the select list, and the raw columns are
			// repeated in GROUP BY.
			dal.AddColumn(dal.DefineAttribute("Code"), (int)DALAggrType.dalaggrGroupBy);
			dal.AddColumn(dal.DefineAttribute("Customer"), (int)DALAggrType.dalaggrGroupBy);
			dal.AddColumn(dal.DefineAttribute("Total"), (int)DALAggrType.dalaggrSum);
			// The constraint compares the Customer attribute with C1, and the generated SQL tests
			// its CardCode column.
			dal.AddConstraint(dal.Op2(DALOP.optEQ, dal.DefineAttribute("Customer"), dal.DefineConstant("C1")));
			return Sql(dal);
		}

		/// <summary>
		/// Follows m_read and then m_query to the query object and renders its select string;
		/// renaming either member breaks this helper.
		/// </summary>
		static string Sql(IXDal dal) => Priv.Get<SQLQuery>(Priv.Get<SubsetReader>(dal, "m_read"), "m_query").SelectString(0, false);

		[Fact]
		public void QueryWithAttributesConstraintAndSumForSqlServer()
		{
			// The SQL Server form uses an explicit JOIN, bracketed aliases, convert(int, ...) and
			// an N'' literal.
			Assert.Equal("SELECT\r\n  MAX(convert(int,OINV.DocNum)) [Code],\r\n  MAX(Customer.CardCode) [Customer_Code],\r\n  SUM(OINV.DocTotal) [Total]"
				+ "\r\nFROM OINV\r\nJOIN OCRD AS Customer ON (OINV.CardCode=Customer.CardCode)\r\nWHERE (Customer.CardCode = N'C1')"
				+ "\r\nGROUP BY OINV.DocNum, Customer.CardCode", InvoiceQuery("MSSQL"));
		}

		[Fact]
		public void QueryWithAttributesConstraintAndSumForOracle()
		{
			// The Oracle form lists OCRD after a comma and moves the join condition into WHERE,
			// with quoted aliases and TO_NUMBER.
			Assert.Equal("SELECT\r\n  MAX(TO_NUMBER(OINV.DocNum)) \"Code\",\r\n  MAX(Customer.CardCode) \"Customer_Code\",\r\n  SUM(OINV.DocTotal) \"Total\""
				+ "\r\nFROM OINV\r\n,OCRD Customer\r\nWHERE (Customer.CardCode = 'C1')\r\n  AND OINV.CardCode=Customer.CardCode"
				+ "\r\nGROUP BY OINV.DocNum, Customer.CardCode", InvoiceQuery("ORACLE9"));
		}

		[Fact]
		public void UpdateGramIsReadByTheDataWriter()
		{
			var gram = new UpdateGram("manager", "garlaVikXLReporting/Invoices");
			// The arguments are record id, field, new value and then old value, as the expected
			// update element shows.
			gram.Update("17", "Total", "12.5", "10");
			string added = gram.Insert();
			gram.SetValue(added, "Code", "1001");
			// The second insert is deleted before anything is written, so it leaves no record.
			gram.Delete(gram.Insert());

			var meta = new garlaVik.EVRALIX.FenreTec.CIXMetaConnection();
			meta.OpenXML(BelleriaDataAdapterTests.Data("dal/meta.xml"), "");
			var writer = new DataWriter(meta.MetaObjectStore, gram.XmlReader);
			Assert.Equal("manager", writer.User);
			Assert.Equal("garlaVikXLReporting/Invoices", writer.Dimension);
			Assert.Equal("", writer.GetErrors());
			Assert.Equal("Databases/Company", writer.Database);
			// The records Execute walks: the update with its old and new value, the insert with its value;
			// the new record deleted before it was written is dropped.
			var records = Priv.Get<System.Xml.XmlDocument>(writer, "m_xmlDoc").DocumentElement.ChildNodes;
			Assert.Equal(2, records.Count);
			Assert.Equal("<record Id=\"17\"><update name=\"Total\" old=\"10\" new=\"12.5\" /></record>", records[0].OuterXml);
			// A new record gets an id starting with a star, here *1.
			Assert.Equal("<record Id=\"*1\"><insert Code=\"1001\" /></record>", records[1].OuterXml);
		}

		[Fact]
		public void GlobalConstraintListLeavesOutTokensTheDimensionLacks()
		{
			var dal = new IXDal();
			Assert.True(dal.Initialize(MetaInfo("MSSQL"), "garlaVikXLReporting", ""));
			// Constraints are separated by semicolons, with attributes between ampersands;
			// BusinessPartner has no ClientId, so that constraint is dropped and the other two are
			// ANDed.
			dal.GlobalConstraint = "&Code&>'C1';&ClientId&='01';&Name& LIKE 'B%'";
			Assert.NotEqual(0, dal.DefineDimension("BusinessPartner", 0));
			Assert.EndsWith("\r\nWHERE (OCRD.CardCode>'C1') AND (OCRD.CardName LIKE 'B%')", Sql(dal));
		}

		[Fact]
		public void SelectionGivesOrJoinedConstraints()
		{
			// Each comma-separated item gives one constraint and a colon gives a BETWEEN range;
			// with true the values stay unquoted and the attribute is wrapped in ampersands.
			var s = new SelectionParse("31:32,40", true);
			Assert.Equal(new[] { "&Code& BETWEEN 31 AND 32", "&Code&=40" }, s.GetConstraints("Code"));
			// With false the values are quoted, a star gives LIKE, spaces after commas are
			// trimmed, and T.Code appears without ampersands.
			Assert.Equal(new[] { "T.Code BETWEEN '31' AND '32'", "T.Code='40'", "T.Code LIKE 'A*'" }, new SelectionParse("31:32, 40, A*", false).GetConstraints("T.Code", false));
		}
	}
}
