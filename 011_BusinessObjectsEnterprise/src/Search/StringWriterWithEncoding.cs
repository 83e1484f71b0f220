/*
 * Writes into a caller-supplied StringBuilder but reports the encoding given to its constructor,
 * so an XmlTextWriter over it declares that encoding instead of StringWriter's default UTF-16.
 */
using System.Text;
using System.IO;
namespace BusinessObjects.Enterprise.Search
{
	
	
	public class StringWriterWithEncoding:StringWriter
	{
		private Encoding encoding;
		
		public StringWriterWithEncoding(StringBuilder builder, Encoding encoding):base(builder)
		{
			this.encoding = encoding;
		}
		
		public override Encoding Encoding
		{
			get
			{
				return encoding;
			}
		}
	}
}
