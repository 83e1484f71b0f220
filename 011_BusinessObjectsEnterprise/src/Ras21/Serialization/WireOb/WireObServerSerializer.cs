using BusinessObjects.Enterprise.OcaFramework;
using BusinessObjects.Enterprise.Lib.Properties;

using System;

namespace BusinessObjects.Enterprise.Ras21.Serialization.WireOb
{
	/// <summary>
	/// This object packs properties into the WireOb format.  These properties are string,
	/// int and bool types.
	/// </summary>
	internal class WireObServerSerializer : ObjectSerializer
	{
		/// <summary>
		/// Property name that carries the object name; the deserializer reads and filters out the
		/// same name.
		/// </summary>
		public const string CLASS_ID_NAME = "CLSID";

		/// <summary>
		/// Property bag that holds the properties to serialize
		/// </summary>
		private readonly PropertyBag m_propertyBag = new PropertyBag();

		/// <summary>
		/// Constructor that has the unpacker factory that creates this unpacker.
		/// This is so that the object recreate child objects if necessary using the
		/// same unpacker type.
		/// </summary>
		/// <param name="i_factory">the unpacker factory</param>
		public WireObServerSerializer(IServerSerializerFactory i_factory) : base(i_factory) {}
		
		/// <summary>
		/// Gets the serialized string
		/// </summary>
		/// <returns>string that was serialized</returns>
		public override string SerializedString
		{
			get
			{
				IBagPacker packer = new WireOb3Packer();
				// The bag is packed fresh each time this is read, so later set calls show up in
				// the next read.
				return (string) packer.pack(m_propertyBag, 0, 0, false);			
			}
		}

		/// <summary>
		/// Sets the name of the property to be serialized.
		/// </summary>
		public override string ObjectName
		{
			set
			{
				m_propertyBag.SetProperty(CLASS_ID_NAME, value);
			}
		}
		
		/// <summary>
		/// Sets a bool by a name
		/// </summary>
		/// <param name="i_sName">Object name to set</param>
		/// <param name="i_bValue">Object value to set</param>
		public override void setBoolean(string i_sName, bool i_bValue)
		{
			m_propertyBag.SetProperty(i_sName, i_bValue);
		}
	
		/// <summary>
		/// Sets an integer by a name
		/// </summary>
		/// <param name="i_sName">Object name to set</param>
		/// <param name="i_nValue">Object value to set</param>
		public override void setInteger(string i_sName, int i_nValue)
		{
			m_propertyBag.SetProperty(i_sName, i_nValue);
		}
	
		/// <summary>
		/// Sets a string by a name
		/// </summary>
		/// <param name="i_sName">Object name to set</param>
		/// <param name="i_sValue">Object value to set</param>
		public override void setString(string i_sName, string i_sValue)
		{
			// Null is stored as "", so it reads back as an empty string, the same as on the URL
			// path.
			m_propertyBag.SetProperty(i_sName, (i_sValue == null) ? "" : i_sValue);
		}
	}
}
