using System.Globalization;
using System.Collections;

namespace BusinessObjects.Enterprise.Ras21.Serialization
{
	/// <summary>
	/// Summary description for ObjectDeserializer.
	/// </summary>
	public abstract class ObjectDeserializer : IServerDeserializer
	{
		/// <summary>
		/// Constructor that has the deserializer factory that creates this wire unpacker.
		/// This is so that the object recreate child objects if necessary using the
		/// same deserializer type.
		/// </summary>
		/// <param name="i_factory">URL or WireOb factory</param>
		public ObjectDeserializer(IServerDeserializerFactory i_factory)
		{
			// Kept so getObject can build child deserializers of the same wire format as this one.
			m_factory = i_factory;
		}
		
		/// <summary>
		/// Gets the name of the object that we unpacked from the serialized string.
		/// i.e. a ClientContext might unpack a CClientContext.
		/// </summary>
		/// <returns>Name of object</returns>
		public abstract string ObjectName { get; }

		/// <summary>
		/// Gets the list of the any properties that have been deserialized.
		/// </summary>
		public abstract ICollection getNames();

		
		/// <summary>
		/// Gets a primitive int property by name
		/// </summary>
		/// <param name="name">Property name</param>
		/// <param name="locale">User Locale</param>
		/// <returns>Int value of the property</returns>
		public abstract int getInteger(string name, CultureInfo locale);

		/// <summary>
		/// Gets a primitive bool property by name
		/// </summary>
		/// <param name="name">Property name</param>
		/// <param name="locale">User Locale</param>
		/// <returns>Bool value of the property</returns>
		public abstract bool getBoolean(string name, CultureInfo locale);

		/// <summary>
		/// Gets a primitive string property by name
		/// </summary>
		/// <param name="name">Property name</param>
		/// <param name="locale">User Locale</param>
		/// <returns>String value of the property</returns>
		public abstract string getString(string name, CultureInfo locale);
		
		/// <summary>
		/// Gets a primitive string array property by name
		/// </summary>
		/// <param name="name">Property name</param>
		/// <param name="locale">User Locale</param>
		/// <returns>String[] value of the property</returns>
		public abstract string[] getStringArray(string name, CultureInfo locale);
		
		/// <summary>
		/// Set the ObjectDeserializer with a string
		/// </summary>
		/// <param name="name">Name of the string object</param>
		/// <param name="locale">User Locale</param>
		public abstract void initFromSerializedString(string name, CultureInfo locale);

		/// <summary>
		/// Gets a property and sets it onto the primitive object
		/// </summary>
		/// <param name="sName">Name of the property</param>
		/// <param name="oObject">IServerSerializable object to deserialize into</param>
        /// <param name="locale">User Locale</param>
		/// <returns>the parameter that was passed in</returns>
		public virtual IServerSerializable getObject(string sName, IServerSerializable oObject, CultureInfo locale)
		{

			// A child deserializer is created even when the property turns out to be missing.
			IServerDeserializer deserializer = m_factory.createDeserializer();

			string sSerializedString = getString(sName, locale);
			// A missing property gives null instead of the passed object, so callers must check
			// the result.
			if (sSerializedString == null)
			{
				return null;
			}
			
			// The nested object was stored as its own serialized string; it is unpacked first,
			// then read into oObject.
			deserializer.initFromSerializedString(sSerializedString, locale);
			oObject.deserialize(deserializer, locale);

			return oObject;
		}
		
		/// <summary>
		/// Unpacker factory that created this unpacker
		/// </summary>
		internal IServerDeserializerFactory m_factory;
	}
}
