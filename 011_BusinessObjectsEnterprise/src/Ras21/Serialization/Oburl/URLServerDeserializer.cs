using System;
using System.Globalization;
using System.Collections;

namespace BusinessObjects.Enterprise.Ras21.Serialization.Oburl
{
	/// <summary>
	/// The URLServerDeserializer class unpacks a URL serialized property object
	/// </summary>
	public class URLServerDeserializer : ObjectDeserializer
	{
		/// <summary>
		/// Constructor that has the deserializer factory that creates this unpacker.
		/// This is so that the object recreate child objects if necessary using the
		/// same unpacker type.
		/// </summary>
		/// <param name="i_factory">Factory type, WireOb or URL</param>
		public URLServerDeserializer(IServerDeserializerFactory i_factory) : base(i_factory)
		{
			// Filled by initFromSerializedString; lookups before that return null.
			m_propMap = new Hashtable();
		}
		
		/// <summary>
		/// Gets the class-name that is embedded in the URL string
		/// </summary>
		/// <returns>A string with the URL class-name</returns>
		public override string ObjectName
		{
			get
			{
				return m_className;					
			}
		}
		
		/// <summary>
		/// Gets the names of the items contained in the URLString
		/// </summary>
		/// <returns>Collection of object names</returns>
		public override System.Collections.ICollection getNames()
		{
			return m_propMap.Keys;
		}

		/// <summary>
		/// Gets a string property by name
		/// </summary>
		/// <param name="sName">Name of the string being looked for</param>
		/// <param name="locale">User Locale</param>
		/// <returns>Value of the string</returns>
		public override string getString(string sName, CultureInfo locale)
		{
			// A missing name gives null rather than an exception.
			Object oValue = m_propMap[sName];
			return (string)oValue;
		}
		
		/// <summary>
		/// Gets an integer property by name
		/// </summary>
		/// <param name="sName">Name of the int being looked for</param>
		/// <param name="locale">User Locale</param>
		/// <returns>Value of the integer</returns>
		public override int getInteger(string sName, CultureInfo locale)
		{
			Object oValue = m_propMap[sName];
			// A missing name passes null to Int32.Parse, which throws ArgumentNullException.
			return Int32.Parse((string)oValue);
		}
		
		/// <summary>
		/// Gets a boolean property by name
		/// </summary>
		/// <param name="sName">Name of the bool being looked for</param>
        /// <param name="locale">User Locale</param>
		/// <returns>Value of the bool</returns>
		public override bool getBoolean(string sName, CultureInfo locale)
		{
			Object oValue = m_propMap[sName];
			// Any non-zero number reads as true, matching the "1"/"0" written by
			// URLServerSerializer.setBoolean.
			if (Int32.Parse((string) oValue) == 0)
				return false;
			else
				return true;
		}
		
		/// <summary>
		/// Gets a property string array by name
		/// </summary>
		/// <param name="sName">Property name</param>
		/// <param name="locale">User Locale</param>
		/// <returns>String array value of the property</returns>
		public override string[] getStringArray(string sName, CultureInfo locale)
		{
			string sArray = (string) m_propMap[sName];

			//Object was null
			if (sArray == null)
				return null;
				//Array was empty
			else if (sArray.Length == 0)
				return new String[]{};
			else
			{				
				//we are "guessing" that we have atleast one item.
				int nArraySize = 1;
				// Index of the next slot to fill; the last slot is filled after the loop.
				int nItemNum = 0;

				//count our items.
				int nPos = 0, nEndPos = 0;
				// Item count is the number of '&' plus one. For example "a=x&b=y&c=z" gives 3.
				while ((nEndPos = sArray.IndexOf('&', nPos)) >= 0)
				{
					nPos = nEndPos + 1;
					nArraySize++;
				}

				//Create the array.
				string[] asArray = new string[nArraySize];
				
				//Start looking through the string
				nPos = 0;
				string sSubStr = null;
				// Each item is "name=value"; only the decoded value is kept. An item with no '='
				// keeps its whole text, because IndexOf returns -1 and +1 gives 0.
				while ( ((nEndPos = sArray.IndexOf('&',nPos)) >= 0) && (nItemNum < nArraySize))
				{
					sSubStr = sArray.Substring(nPos, nEndPos - nPos);
					nPos = nEndPos+1;
					
					//Get the item on the ride side of the '='
					asArray[nItemNum] = URLDecoder.decode(sSubStr.Substring(sSubStr.IndexOf('=')+1)); 
					nItemNum++;
				}

				//Take care of the last item
				sSubStr = sArray.Substring(nPos);
				asArray[nItemNum] = URLDecoder.decode(sSubStr.Substring(sSubStr.IndexOf('=')+1));

				return asArray;
			}
		}
			
		/// <summary>
		/// Gets the properties class-name and properties from the URLString.  
		/// The key is the propertyname and the object value is the value. 
		/// </summary>
		/// <param name="sSerialized">Serialized String</param>
        /// <param name="locale">User Locale</param>
		public override void initFromSerializedString(string sSerialized, CultureInfo locale)
		{
			URLUnpacker unpacker = new URLUnpacker();

			string sSerializedProps = sSerialized;
			// The last '?' splits class name from properties. A '?' at index 0 or no '?' at all
			// makes the whole string the class name with no properties.
			int nClassNameSep = sSerializedProps.LastIndexOf('?');
			string sProps = nClassNameSep > 0 ? sSerializedProps.Substring(sSerializedProps.LastIndexOf('?') + 1) : "";
			m_className = nClassNameSep > 0 ? sSerializedProps.Substring(0, (nClassNameSep)) : sSerializedProps;

			unpacker.initialize(sProps);
			while (unpacker.hasNext())
			{
				URLUnpacker.Output output = unpacker.next();
				// A repeated name keeps the last value.
				m_propMap[output.m_id] = output.m_value; 
			}
		}
	
		/// <summary>
		/// Internal Dictionary with the property names and values
		/// </summary>
		private IDictionary m_propMap;

		/// <summary>
		/// Deserialized Classname to create objects with
		/// </summary>
		private string m_className;
	}
}
