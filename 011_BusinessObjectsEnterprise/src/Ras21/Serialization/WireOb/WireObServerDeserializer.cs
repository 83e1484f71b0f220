using System;
using System.Globalization;
using System.Collections;
using System.Collections.Specialized;

using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.OcaFramework;

namespace BusinessObjects.Enterprise.Ras21.Serialization.WireOb
{
	using Exception = System.Exception;

	/// <summary>
	/// Summary description for WireObServerDeserializer.
	/// </summary>
	internal class WireObServerDeserializer : ObjectDeserializer
	{
		/// <summary>
		/// Property bag that holds the deserialized properties
		/// </summary>
		private readonly PropertyBag m_propertyBag = new PropertyBag();

		/// <summary>
		/// Constructor that has the deserializer factory that creates this wire unpacker.
		/// This is so that the object recreate child objects if necessary using the
		/// same deserializer type.
		/// </summary>
		/// <param name="i_factory">the unpacker factory</param>
		public WireObServerDeserializer(IServerDeserializerFactory i_factory) : base(i_factory) {}

		/// <summary>
		/// Decode the serialized string in WireOb format into a PropertyBag.
		/// </summary>
		/// <param name="i_sSerialized">Serialized WireOb string</param>
		/// <param name="i_locale">User Locale</param>
		public override void initFromSerializedString(string i_sSerialized, CultureInfo i_locale)
		{
			//PropertyBag.unpack will unpack the string.
			IBagUnpacker unpacker = new WireOb3Unpacker();
			// The serialized text is WireOb3 format; unpack adds its properties to the bag.
			unpacker.initialize(i_sSerialized);

			m_propertyBag.unpack(unpacker);		
		}

		/// <summary>
		/// This gets the class-name of the serialized string.
		/// </summary>
		/// <returns>Name of the serialized object</returns>
		public override string ObjectName
		{
			get
			{	
				// The class name is kept as the ordinary "CLSID" property written by
				// WireObServerSerializer.ObjectName.
				return m_propertyBag.GetString("CLSID");
			}
		}

		/// <summary>
		/// Gets a collection of all property names except the class id
		/// </summary>
		public override ICollection getNames()
		{
			StringCollection strings = new StringCollection();

			//Fill the collection
			System.Collections.IEnumerator e = m_propertyBag.Keys.GetEnumerator();
			while (e.MoveNext())
			{
				// Bag keys are numeric property IDs; they are turned back into names here.
				int iID = (int)e.Current;
				string sName = IDHelper.idToName(iID);
				// CLSID is left out because it holds the object name, not a data property.
				if (sName.Equals("CLSID"))
				{
					//Do nothing;  We don't want to add this.
				}
				else
				{
					strings.Add(sName);
				}
			}

			return strings;
		}

		/// <summary>
		/// Gets the property as a bool by the name and locale
		/// </summary>
		/// <param name="i_sName">Name of property</param>
		/// <param name="i_locale">User Locale</param>
		/// <returns>the bool that was deserialized</returns>
		public override bool getBoolean(string i_sName, CultureInfo i_locale)
		{
			if(!m_propertyBag.containsKey(IDHelper.nameToID(i_sName)))
			{
				// Three checks each throw with their own root-cause code, so the log shows whether
				// the ID, the item or its value was missing.
				throw new SerializationException(0,
					RAS21ResourceBundle.getString(
					RAS21ResourceBundle.ERR_URL_INVL_ARG, i_locale, i_sName), 
					"RASLIB5017", 
					"Could not retrieve boolean by that name");
			}

			Property aProperty = m_propertyBag.getItem(i_sName);
			if (aProperty == null)
			{
				throw new SerializationException(0,
					RAS21ResourceBundle.getString(
					RAS21ResourceBundle.ERR_URL_INVL_ARG, i_locale, i_sName), 
					"RASLIB5018", 
					"Could not retrieve boolean by that name");
			}

			Object oValue = aProperty.Value;
			if (oValue == null)
			{
				throw new SerializationException(0,
					RAS21ResourceBundle.getString(
					RAS21ResourceBundle.ERR_URL_INVL_ARG, i_locale, i_sName), 
					"RASLIB5024", 
					"Could not retrieve boolean by that name");
			}

			// The value may come back as a real bool or as text; both "1"/"0" and "true"/"false"
			// in any case are accepted.
			if(oValue is bool)
			{
				return ((bool)oValue);
			}
			else
			{
				if(oValue.ToString().Equals("1") || oValue.ToString().ToLower().Equals("true"))
				{
					//Convert to boolean
					return true;
				}
				else if(oValue.ToString().Equals("0") || oValue.ToString().ToLower().Equals("false"))
				{
					//Convert to boolean
					return false;
				}
				else
				{		
					// Any other text is an error here, unlike the URL deserializer, which accepts
					// any non-zero number.
					throw new SerializationException(0,
						RAS21ResourceBundle.getString(
						RAS21ResourceBundle.ERR_URL_INVL_ARG, i_locale, i_sName), 
						"RASLIB5019", 
						"Invalid boolean value");
				}
			}
		}

		/// <summary>
		/// Gets the property as an integer by the name and locale
		/// </summary>
		/// <param name="i_sName">Name of property</param>
        /// <param name="i_locale">User Locale</param>
		/// <returns>the int that was deserialized</returns>
		public override int getInteger(string i_sName, CultureInfo i_locale)
		{
			if(!m_propertyBag.containsKey(IDHelper.nameToID(i_sName)))
			{
				throw new SerializationException(0,
					RAS21ResourceBundle.getString(
					RAS21ResourceBundle.ERR_URL_INVL_ARG, i_locale, i_sName), 
					"RASLIB5020", 
					"Could not retrieve integer by that name");
			}

			Property aProperty = m_propertyBag.getItem(i_sName);
			if (aProperty == null)
			{
				throw new SerializationException(0,
					RAS21ResourceBundle.getString(
					RAS21ResourceBundle.ERR_URL_INVL_ARG, i_locale, i_sName), 
					"RASLIB5021", 
					"Could not retrieve integer by that name");
			}

			Object oValue = aProperty.Value;
			if (oValue == null)
			{
				throw new SerializationException(0,
					RAS21ResourceBundle.getString(
					RAS21ResourceBundle.ERR_URL_INVL_ARG, i_locale, i_sName), 
					"RASLIB5022", 
					"Could not retrieve integer by that name");
			}

			// Text values are converted with the current culture; a failure is wrapped with the
			// original exception as its inner exception.
			if(oValue is int)
			{
				return (int) (oValue);
			}
			else
			{
				int iVal;
				try
				{
					iVal = System.Convert.ToInt32(oValue.ToString());
				}
				catch (Exception oException)
				{
					throw  new SerializationException(0,
						RAS21ResourceBundle.getString(
						RAS21ResourceBundle.ERR_URL_INVL_ARG, i_locale, i_sName), 
						"RASLIB5023", 
						"Invalid integer value", oException);

				}
			
				return iVal;
			}
		}

		/// <summary>
		/// Gets the property as a string by the name and locale
		/// </summary>
		/// <param name="i_sName">Name of property</param>
        /// <param name="i_locale">User Locale</param>
		/// <returns>the string that was deserialized</returns>
		public override string getString(string i_sName, CultureInfo i_locale)
		{
			return m_propertyBag.GetString(i_sName);
		}
		
		/// <summary>
		/// Gets the property array of strings by the name and locale
		/// </summary>
		/// <param name="i_sName">Name of property</param>
        /// <param name="i_locale">User Locale</param>
		/// <returns>the StringArray that was deserialized</returns>
		public override string[] getStringArray(string i_sName, CultureInfo i_locale)
		{
			string[] asArray;

			PropertyBag tempBag = m_propertyBag.GetPropertyBag(i_sName);
			// The array is kept as a nested bag whose size is stored under SI_TOTAL.
			PropertyArrayHelper propArray = new PropertyArrayHelper(tempBag, OcaPropertyIDs.SI_TOTAL);
			
			//Get the String[] out as an array.
			int nSize = propArray.Count;	
		
			//Fill the array
			asArray = new string[nSize];
			for (int nPos = 0; nPos < nSize; nPos++)
			{
				asArray[nPos] = (string) propArray.get(nPos);
			}

			return asArray;
		}
	}
}
