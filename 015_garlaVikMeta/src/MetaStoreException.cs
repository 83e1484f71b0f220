/*
 * Carries errors from the meta store, such as an association path that cannot be found.
 */
using System;
using System.Runtime.Serialization;

namespace garlaVik.Meta
{
	/// <summary>
	///MetaStore exception
	/// </summary>
	[Serializable()]
	public class MetaStoreException : ApplicationException, ISerializable
	{
		public MetaStoreException() : base()
		{ }

		public MetaStoreException(string message) : base(message)
		{ }

		/// <summary>
		/// inner must not be null, because its message is appended to the new message after a line
		/// break.
		/// </summary>
		public MetaStoreException(string message, Exception inner) : base(message + "\n" + inner.Message, inner)
		{ }

		public MetaStoreException(SerializationInfo info, StreamingContext context) : base(info, context)
		{ }
	}
}
