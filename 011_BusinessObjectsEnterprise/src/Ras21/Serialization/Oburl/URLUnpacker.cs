using System;

using BusinessObjects.Foundation.Logging;

namespace BusinessObjects.Enterprise.Ras21.Serialization.Oburl
{
	/// <summary>
	/// The URLUnpacker class traverses a URL encoded stream
	/// </summary>
	public class URLUnpacker
	{
		/// <summary>
		/// One name/value pair read from the stream; flags are always 0 from next().
		/// </summary>
		public class Output
		{
			internal Output(){}

			public Output(string id, System.Object value, int flags)
			{
				m_id = id;
				m_value = value;
				m_flags = flags;
			}
			/// <summary> 
			/// Property Name
			/// </summary>
			public string m_id;

			/// <summary> 
			/// Property Value
			/// </summary>
			public System.Object m_value;

			/// <summary>
			/// Property Flags
			/// </summary>
			public int m_flags;
		};

		/// <summary>
		/// Gets this unpacker.
		/// </summary>
        virtual public URLUnpacker NestedUnpacker
        {
            get
            {
                return this;
            }
        }

		/// <summary>
		/// Default Constructor. The & character gets used as delimiter.
		/// </summary>
		public URLUnpacker()
		{
			// initialize must be called before hasNext, which asserts the URL is not null.
			m_url=null;
			m_delimiter='&';
		}

		/// <summary>
		/// Constructor that has the delimiter argument
		/// </summary>
		/// <param name="delimiter">delimiter</param>
		public URLUnpacker(char delimiter)
		{
			// m_url stays null here until initialize is called.
			m_delimiter= delimiter;
		}

		/// <summary>
		/// Gets the serialized string from the URL.
		/// </summary>
		/// <param name="url">String that represents the URL</param>
		public virtual void initialize(string url)
		{
			m_url= url;
			m_offset= 0;
		}
		
		/// <summary>
		/// Sees if there are any more properties to read from the 
		/// URL data stream
		/// </summary>
		/// <returns>bool True if there is more data</returns>
		public virtual bool hasNext()
		{
			LOG.AssertNotNull(m_url, "m_url");
			// Offset moves one past each delimiter, so it reaching the length means the last pair
			// has been read.
			return m_offset < m_url.Length;
		}

		/// <summary>
		/// Gets the next property from the URL data stream.
		/// </summary>
		/// <returns>URLUnpacker.Output - Contains the name of the property, value of
		/// the property as well as flags associated.</returns>
		public virtual Output next()
		{
			if (hasNext())
			{
				// The name runs from the current offset to the next '='.
				int nEqIndex= m_url.IndexOf('=',m_offset);
				LOG.AssertTrue(nEqIndex!=-1, "next(): must have non-empty name");

				// The value ends at the first delimiter after the '='; the last value runs to the
				// end of the string.
				int nIndex= m_url.IndexOf(m_delimiter,nEqIndex);
				if (nIndex == -1)
				{
					nIndex= m_url.Length;
				}

				string id= m_url.Substring(m_offset,nEqIndex - m_offset);
				
				string value=null;

				// A value that fails to decode becomes null, and reading still moves on to the
				// next pair.
				try
				{
					value= URLDecoder.decode(m_url.Substring(nEqIndex+1,nIndex - (nEqIndex+1)));
				}
				catch(System.Exception)
				{
				}

				// Skips the delimiter; after the last pair this is Length + 1, which also ends
				// hasNext.
				m_offset= nIndex+1;

				return new Output(id, value, 0);
			}

			return null;
		}

		/// <summary>
		/// Function to remove information in the stream?  Not implemented right now.
		/// </summary>
		public virtual void remove()
		{
		}

		/// <summary>
		/// URL Encoded data stream.
		/// </summary>
		private string m_url;
		
		/// <summary>
		/// Deliminator between properties.
		/// </summary>
		private char m_delimiter;

		/// <summary>
		/// Offset of where currently reading the stream.
		/// </summary>
		private int m_offset;

		/// <summary>
		/// Used only for the null-URL and missing-'=' assertions.
		/// </summary>
		private static readonly ILogger LOG = LoggerManager.GetLogger("BusinessObjects.Enterprise.Ras21.Serialization.Oburl.URLUnpacker");
	}
}
