/*
 * Tests a validator built from a rules XML stream. The context path picks every rec element, with
 * prefix p bound to urn:t, and each constraint's XPath expression is checked once per picked node.
 * Each failure becomes a Message element in the Result XML, and rules or expressions that cannot
 * be read raise InvalidRuleException.
 */
using System.IO;
using System.Text;
using System.Xml;
using XmlRuleValidator;
using Xunit;

namespace BackEnd.Tests
{
	public class XmlRuleValidatorTests
	{
		/// <summary>
		/// Wraps the given constraints in one group whose context is /p:doc/p:rec.
		/// </summary>
		static Stream Rules(string constraints)
		{
			return new MemoryStream(Encoding.UTF8.GetBytes(
				"<validation version='1' xmlns='urn:SAPBusinessOne:schemas:validation'><group name='g'>"
				+ "<constraints context='/p:doc/p:rec'><namespace prefix='p' value='urn:t'/>" + constraints
				+ "</constraints></group></validation>"));
		}

		[Fact]
		public void FailingConstraintGivesOneMessagePerNode()
		{
			var v = XRuleValidatorCreator.Create(Rules(
				"<constraint name='hasId' message='Id is missing' expression='p:id' severity='1'/>"
				+ "<constraint name='amount' message='Amount must be positive' expression='number(p:amt) &gt; 0' severity='2'/>"));
			var doc = new XmlDocument();
			doc.LoadXml("<doc xmlns='urn:t'><rec><id>1</id><amt>5</amt></rec><rec><id>2</id><amt>-1</amt></rec></doc>");

			// Both records have an id, and only the second has an amount, -1, that is not above 0,
			// so exactly one message results.
			Assert.False(v.Validate(doc));
			var result = new XmlDocument();
			result.LoadXml(v.Result);
			XmlNodeList messages = result.SelectNodes("/Messages/Message");
			Assert.Equal(1, messages.Count);
			Assert.Equal("2", messages[0].Attributes["severity"].Value);
			Assert.Equal("amount", messages[0].Attributes["name"].Value);
			Assert.Equal("Amount must be positive", messages[0]["Content"].InnerText);
		}

		[Fact]
		public void UnreadableRulesAndExpressionsAreInvalidRules()
		{
			Assert.Throws<InvalidRuleException>(() => XRuleValidatorCreator.Create(new MemoryStream(Encoding.UTF8.GetBytes("<other/>"))));
			// Create accepts the broken expression "p:id[". The error appears only when Validate
			// evaluates it.
			var v = XRuleValidatorCreator.Create(Rules("<constraint name='bad' message='m' expression='p:id[' severity='1'/>"));
			var doc = new XmlDocument();
			doc.LoadXml("<doc xmlns='urn:t'><rec/></doc>");
			Assert.Throws<InvalidRuleException>(() => v.Validate(doc));
		}
	}
}
