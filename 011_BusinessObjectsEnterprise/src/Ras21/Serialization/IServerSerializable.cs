using System.Collections;
using System.Globalization;

namespace BusinessObjects.Enterprise.Ras21.Serialization
{
	/// <summary>
	/// Writes one object's properties by name; SerializedString gives the object, class name and
	/// properties, in the serializer's wire format.
	/// </summary>
	public interface IServerSerializer
	{
		string ObjectName { set; }
		void setString(string name, string value);
		void setInteger(string name, int value);
		void setBoolean(string name, bool value);
		void setObject(string name, IServerSerializable value);
		string SerializedString { get; }
	}

	/// <summary>
	/// Reads an object written by the serializer of the same wire format.
	/// </summary>
	public interface IServerDeserializer
	{
		string ObjectName { get; }
		ICollection getNames();
		void initFromSerializedString(string serialized, CultureInfo locale);
		string getString(string name, CultureInfo locale);
		int getInteger(string name, CultureInfo locale);
		bool getBoolean(string name, CultureInfo locale);
		string[] getStringArray(string name, CultureInfo locale);
		IServerSerializable getObject(string name, IServerSerializable value, CultureInfo locale);
	}

	/// <summary>
	/// A message or part of one that writes itself to a serializer and reads itself back.
	/// </summary>
	public interface IServerSerializable
	{
		void serialize(IServerSerializer serializer);
		void deserialize(IServerDeserializer deserializer, CultureInfo locale);
	}

	/// <summary>
	/// Makes serializers of one wire format, for an object and its child objects.
	/// </summary>
	public interface IServerSerializerFactory
	{
		IServerSerializer createSerializer();
	}

	/// <summary>
	/// Makes deserializers of one wire format, for an object and its child objects.
	/// </summary>
	public interface IServerDeserializerFactory
	{
		IServerDeserializer createDeserializer();
	}
}
