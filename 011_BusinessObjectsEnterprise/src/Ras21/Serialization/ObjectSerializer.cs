namespace BusinessObjects.Enterprise.Ras21.Serialization
{
	/// <summary>
	/// Summary description for ObjectSerializer.
	/// </summary>
	public abstract class ObjectSerializer : IServerSerializer
	{
		/// <summary>
		/// This is the factory that creates this serializer
		/// </summary>
		private IServerSerializerFactory m_factory;

		/// <summary>
		/// Constructor that has the factory that creates this wire unpacker.
		/// This is so that the object recreate child objects if necessary using the
		/// same unpacker type.
		/// </summary>
		/// <param name="i_factory">Factory type, WireOb or URL</param>
		public ObjectSerializer(IServerSerializerFactory i_factory)
		{
			// Kept so setObject can serialize child objects in the same wire format.
			m_factory = i_factory;
		}

		/// <summary>
		/// Sets the name of the object that we will serialize.
		/// i.e. a ClientContext might use "CClientContext"
		/// </summary>
		public abstract string ObjectName {set;}

		/// <summary>
		/// Sets a primitive bool property by name
		/// </summary>
		/// <param name="name">Property name to set</param>
		/// <param name="value">Property value</param>
		public abstract void setBoolean(string name,  bool value);

		/// <summary>
		/// Sets a primitive String property by name
		/// </summary>
		/// <param name="name">Property name to set</param>
		/// <param name="value">Property value</param>
		public abstract void setString(string name,  string value);

		/// <summary>
		/// Sets a primitive int property by name
		/// </summary>
		/// <param name="name">Property name to set</param>
		/// <param name="value">Property value</param>
		public abstract void setInteger(string name,  int value);
	
		/// <summary>
		/// Sets an ObjectSerializable into the 
		/// </summary>
		/// <param name="sName">Property name to set</param>
		/// <param name="oObject">Serializable object</param>
		public virtual void setObject(string sName,  IServerSerializable oObject)
		{
			// A separate serializer is used so the child's properties are not mixed into this
			// object's property list.
			IServerSerializer serializer = m_factory.createSerializer();

			//Create a bag where the properties will get saved into
			oObject.serialize(serializer);
			// Here the child's class name and all its properties become one value, which setString
			// then stores under sName.
			string sSerializedString = serializer.SerializedString;

			//Save this string into the main property bag that has the master serialized string.
			setString(sName, sSerializedString);
		}
	
		/// <summary>
		/// Gets the String form of the serialized object
		/// </summary>
		public abstract string SerializedString {get;}
	}
}
