/*
 * Builds indented XML in memory. Construction writes the declaration and can open a root element,
 * and ToString closes open elements and returns the text.
 */
using System.IO;
using System.Xml;

namespace SAP.Reporting
{
	public class XmlStringWriter : XmlTextWriter
	{
		private StringWriter m_sw;

		public XmlStringWriter()
			: this(new StringWriter())
		{
		}

		public XmlStringWriter(string rootElement)
			: this(new StringWriter())
		{
			WriteStartElement(rootElement);
		}

		public XmlStringWriter(StringWriter sw)
			: base(sw)
		{
			m_sw = sw;
			Formatting = Formatting.Indented;
			WriteStartDocument();
		}
		
		public override string ToString()
		{
			if (m_sw != null) {
				// WriteEndDocument closes every element still open, including the root opened by
				// the string constructor.
				WriteEndDocument();
				Flush();
				return m_sw.ToString();
			}
			return string.Empty;
		}
	}
}
