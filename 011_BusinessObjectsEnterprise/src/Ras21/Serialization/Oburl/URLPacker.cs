using BusinessObjects.Foundation.Logging;

namespace BusinessObjects.Enterprise.Ras21.Serialization.Oburl
{
	/// <summary>
	/// The URLPacker classe takes a set of Objects and writes them out as an 
	/// URL encoded stream.  
	/// </summary>
	public class URLPacker
	{
		/// <summary>
		/// Returns the same packer, so nested objects are packed into this one rather than a child.
		/// </summary>
		virtual public URLPacker NestedPacker
		{
			get
			{
				return this;
			}
			
		}

		/// <summary>
		/// Default Constructor. The & character gets used as delimiter.
		/// </summary>
		public URLPacker()
		{
			// '&' separates name=value pairs, as in a query string.
			m_delimiter = '&';
		}

		/// <summary>
		/// Constructor that has the delimiter argument
		/// </summary>
		/// <param name="delimiter"> </param>
		public URLPacker(char delimiter)
		{
			m_delimiter = delimiter;
		}

		private char m_delimiter;		
		private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(URLPacker).FullName);
	}
}
