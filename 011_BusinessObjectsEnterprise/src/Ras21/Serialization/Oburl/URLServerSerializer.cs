using System;
using System.IO;
using System.Text;
using System.Web;

namespace BusinessObjects.Enterprise.Ras21.Serialization.Oburl
{
	/// <summary>
	/// The URLServerSerializer class has the functions for wrapping CProperty objects
	/// as well as simple objects types.
	/// </summary>
	public class URLServerSerializer : ObjectSerializer
	{
		/// <summary>
		/// Constructor that has the unpacker factory that creates this unpacker.
		/// This is so that the object recreate child objects if necessary using the
		/// same unpacker type.
		/// </summary>
		/// <param name="i_factory">Factory type WireOb or URL</param>
		public URLServerSerializer(IServerSerializerFactory i_factory) : base(i_factory)
		{
			// Pairs are appended here in the order the set methods are called.
			buffer = new StringBuilder();
            // Stays true until the first pair is written, so no '&' is put in front of it.
            m_bInitialPair = true;
		}

		/// <summary>
		/// Sets the class name of the serialized object
		/// </summary>
		public override string ObjectName
		{
			set
			{
				m_classname = value;
			}
		}
		
		/// <summary>
		/// Gets the serialized string
		/// </summary>
		/// <returns>string that was serialized</returns>
		public override string SerializedString
		{
			get
			{
				// Produces "ClassName?name=value&...", which URLServerDeserializer splits at the
				// last '?'.
				String serializedString = m_classname + "?" + buffer.ToString();
				return serializedString;
			}		
		}

		/// <summary>
		/// Sets a string property
		/// </summary>
		/// <param name="sName">Name of the string</param>
		/// <param name="sValue">Value of the string</param>
		public override void setString(string sName, string sValue)
		{
			try
			{
				if(sValue == null)
				{
					// A null value is written as an empty value, so it reads back as "" and not
					// null.
					sValue = new System.Text.StringBuilder().ToString();
				}

				if (m_bInitialPair)
				{
					m_bInitialPair = false;
				}
				else
				{
					buffer.Append("&");
				}
				
				buffer.Append(sName);			
				buffer.Append("=");
				// Value is UTF-8 encoded and then URL-escaped so '&', '=' and '?' in it cannot
				// break the pair format; the name is not escaped.
				buffer.Append(HttpUtility.UrlEncode(new System.Text.UTF8Encoding().GetBytes(sValue)));
			}
			catch (System.IO.IOException)
			{
			}
		}
	
		/// <summary>
		/// Sets an integer property
		/// </summary>
		/// <param name="sName">Name of the int</param>
		/// <param name="nValue">Value of the int</param>
		public override void setInteger(string sName, int nValue)
		{		
			try
			{
				if (m_bInitialPair)
				{
					m_bInitialPair = false;
				}
				else
				{
					buffer.Append("&");
				}
				
				buffer.Append(sName);			
				buffer.Append("=");						
				// Written with the current culture's number format.
				buffer.Append(nValue);
			}
			catch (System.IO.IOException)
			{
			}
		}

		/// <summary>
		/// Sets an boolean property
		/// </summary>
		/// <param name="sName">Name of the bool</param>
		/// <param name="bValue">Value of the bool</param>
		public override void setBoolean(string sName, bool bValue)
		{
			try
			{
				if (m_bInitialPair)
				{
					m_bInitialPair = false;
				}
				else
				{
					buffer.Append("&");
				}
				
				buffer.Append(sName);			
				buffer.Append("=");						

				//Convert the bool to "1" or "0"	
				buffer.Append(bValue ? "1" : "0");
			}
			catch (System.IO.IOException)
			{
			}
		}

		/// <summary>
		/// buffer that stores the serialized data in memory
		/// </summary>
		private StringBuilder buffer;

		/// <summary>
		/// classname that stores the object name in the serialization.
		/// </summary>
		private string m_classname;

        /// <summary>
        /// Flag to note if this serializer has serialized one item already.
        /// </summary>
        private bool m_bInitialPair;
	}
}
