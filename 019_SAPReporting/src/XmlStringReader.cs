/*
 * Reads XML from a string without resolving external resources, and closes the string reader when
 * it closes.
 */
using System.IO;
using System.Xml;

namespace SAP.Reporting
{
	public class XmlStringReader : XmlTextReader
	{
		private StringReader m_sr;

		public XmlStringReader(string xml)
			: this(new StringReader(xml))
		{
		}

		public XmlStringReader(StringReader sr)
			: base(sr)
		{
			m_sr = sr;
			XmlResolver = null;
		}

		public override void Close()
		{
			base.Close();
			m_sr.Close();
		}
	}
}
