/*
 * Wraps XmlSerializer to turn objects into XML and back. Every public Serialize overload ends in
 * one private Serialize that takes the target as object. The Deserialize overloads end in the
 * overload that takes an object reader, or, when given a root name, build their own reader.
 * Serializers built with overrides are cached per type and overrides object. Overrides that only
 * rename the root are cached per type and name, so repeated calls reach the serializer cache.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace SAP.Reporting
{
	public class XmlUtils
	{
		/// <summary>
		/// Serializers made with overrides are not cached by the framework, and each loads an
		/// assembly of its own; they are kept here by type and overrides. The overrides that name
		/// a root are kept by type and root name, so they are the same each time.
		/// </summary>
		private static readonly Hashtable s_serializers = new Hashtable();
		private static readonly Hashtable s_rootOverrides = new Hashtable();

		private XmlUtils()
		{
		}

		private static XmlSerializer GetSerializer(Type type, XmlAttributeOverrides overrides)
		{
			if (overrides == null)
				return new XmlSerializer(type);
			// The key pairs the Type with the overrides object itself, so a cache hit needs the
			// same overrides instance, and passing a new one on each call adds a new entry each
			// time. Lookup and insert happen under the same lock, so concurrent callers build one
			// serializer per key.
			DictionaryEntry key = new DictionaryEntry(type, overrides);
			lock (s_serializers) {
				XmlSerializer ser = (XmlSerializer)s_serializers[key];
				if (ser == null) {
					ser = new XmlSerializer(type, overrides);
					s_serializers[key] = ser;
				}
				return ser;
			}
		}

		private static XmlAttributeOverrides RootOverrides(Type type, string rootElement)
		{
			// The newline separates the qualified type name from the root name within the single
			// string key.
			string key = type.AssemblyQualifiedName + "\n" + rootElement;
			lock (s_rootOverrides) {
				XmlAttributeOverrides overrides = (XmlAttributeOverrides)s_rootOverrides[key];
				if (overrides == null) {
					XmlAttributes attrs = new XmlAttributes();
					overrides = new XmlAttributeOverrides();
					attrs.XmlRoot = new XmlRootAttribute(rootElement);
					overrides.Add(type, attrs);
					s_rootOverrides[key] = overrides;
				}
				return overrides;
			}
		}

		public static string Serialize(object obj)
		{
			return Serialize(obj, null, Encoding.UTF8);
		}

		public static string Serialize(object obj, string rootElement)
		{
			return Serialize(obj, RootOverrides(obj.GetType(), rootElement), Encoding.UTF8);
		}

		public static string Serialize(object obj, XmlAttributeOverrides overrides)
		{
			return Serialize(obj, overrides, Encoding.UTF8);
		}

		public static string Serialize(object obj, XmlAttributeOverrides overrides, Encoding enc)
		{
			using (MemoryStream ms = new MemoryStream()) {
				XmlTextWriter writer = new XmlTextWriter(ms, enc);
				writer.Formatting = Formatting.Indented;
				XmlUtils.Serialize(obj, overrides, (object)writer);
				writer.Flush();
				// ToArray still works on a closed MemoryStream.
				ms.Close();
				byte[] bytes = ms.ToArray();
				// XmlTextWriter writes the encoding's preamble first. Skipping its length, 3 bytes
				// for UTF-8, keeps a byte order mark out of the returned string.
				int skip = enc.GetPreamble().Length;
				return enc.GetString(bytes, skip, bytes.Length - skip);
			}
		}

		public static void Serialize(object obj, TextWriter writer)
		{
			Serialize(obj, null, (object)writer);
		}

		public static void Serialize(object obj, XmlAttributeOverrides overrides, TextWriter writer)
		{
			// Without the cast, this call would resolve to this same overload and call itself.
			Serialize(obj, overrides, (object)writer);
		}

		public static void Serialize(object obj, Stream stream)
		{
			Serialize(obj, null, (object)stream);
		}

		public static void Serialize(object obj, XmlAttributeOverrides overrides, Stream stream)
		{
			Serialize(obj, overrides, (object)stream);
		}

		/// <summary>
		/// Mapping the empty prefix to the empty namespace stops the serializer from adding its xsi
		/// and xsd namespace declarations. Anything that is not a Stream or XmlWriter is cast to TextWriter.
		/// </summary>
		private static void Serialize(object obj, XmlAttributeOverrides overrides, object streamOrTextWriter)
		{
			try {
				XmlSerializer ser = GetSerializer(obj.GetType(), overrides);
				XmlSerializerNamespaces serNs = new XmlSerializerNamespaces();
				serNs.Add("", "");
				if (streamOrTextWriter is Stream) {
					ser.Serialize((Stream)streamOrTextWriter, obj, serNs);
				} else if (streamOrTextWriter is XmlWriter) {
					ser.Serialize((XmlWriter)streamOrTextWriter, obj, serNs);
				} else {
					ser.Serialize((TextWriter)streamOrTextWriter, obj, serNs);
				}
			} catch (Exception e) {
				Exception ie = e.InnerException;
				// throw; rethrows the original exception with its stack. XmlSerializer reports
				// most failures as InvalidOperationException, with the cause in InnerException.
				throw;
			}
		}

		public static object Deserialize(XmlReader reader, Type objType)
		{
			return Deserialize(reader, objType, null);
		}

		public static object Deserialize(TextReader reader, Type objType)
		{
			return Deserialize(reader, objType, null);
		}

		public static object Deserialize(string xml, Type objType)
		{
			// The cast picks the overrides overload, since a bare null would be ambiguous with the
			// overload that takes a string rootElement.
			return Deserialize(xml, objType, (XmlAttributeOverrides)null);
		}

		public static object Deserialize(string xml, Type objType, XmlAttributeOverrides overrides)
		{
			StringReader sr = new StringReader(xml);
			return Deserialize(sr, objType, overrides);
		}

		public static object Deserialize(string xml, Type objType, string rootElement)
		{
			try {
				StringReader sr = new StringReader(xml);
				// A null root name uses the plain serializer with the type's own root.
				XmlSerializer ser = GetSerializer(objType, rootElement == null ? null : RootOverrides(objType, rootElement));
				return ser.Deserialize(sr);
			} catch (Exception e) {
				Exception ie = e.InnerException;
				throw;
			}
		}

		public static object Deserialize(object xmlReaderOrTextReader, Type objType, XmlAttributeOverrides overrides)
		{
			try {
				XmlSerializer ser = GetSerializer(objType, overrides);
				if (xmlReaderOrTextReader is XmlReader) {
					return ser.Deserialize((XmlReader)xmlReaderOrTextReader);
				} else {
					// Anything that is not an XmlReader is cast to TextReader, and any other type
					// fails the cast.
					return ser.Deserialize((TextReader)xmlReaderOrTextReader);
				}
			} catch (Exception e) {
				Exception ie = e.InnerException;
				throw;
			}
		}
	}
}
