/*
 * Lets XmlObjectBuilder copy XML attributes into object fields. IFieldInfoProvider maps an
 * attribute name to a field. The two IAttributeNavigator classes walk the attributes of an
 * XmlElement, or of the node under an XPathNavigator, through the same Begin, MoveNext and End
 * cycle.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Reflection;
using System.Collections;

namespace SAP.Reporting
{
	public interface IFieldInfoProvider
	{
		FieldInfo GetField(string name);
	}

	public class StandardFieldInfoProvider : IFieldInfoProvider
	{
		private Type m_type;
		private string m_prefix;

		public StandardFieldInfoProvider(Type t)
			: this(t, "")
		{
		}

		public StandardFieldInfoProvider(Type t, string prefix)
		{
			m_type = t;
			m_prefix = prefix;
		}

		/// <summary>
		/// The lookup ignores case and puts the prefix in front of the name, so prefix "m_" and
		/// name "Width" find a field m_width. It returns null when no instance field matches.
		/// </summary>
		public FieldInfo GetField(string name)
		{
			return m_type.GetField(m_prefix + name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
		}
	}

	public class XmlElementAttributeNavigator : IAttributeNavigator
	{
		IEnumerator m_enum;

		public XmlElementAttributeNavigator(XmlElement element)
		{
			m_enum = element.Attributes.GetEnumerator();
		}

		public string Name
		{
			// Valid only after Begin or MoveNext has returned true.
			get { return (m_enum.Current as XmlAttribute).Name; }
		}

		public string Value
		{
			get { return (m_enum.Current as XmlAttribute).Value; }
		}

		public bool Begin()
		{
			m_enum.Reset();
			return m_enum.MoveNext();
		}

		public bool MoveNext()
		{
			return m_enum.MoveNext();
		}

		public void End()
		{
		}
	}

	public class XPathNavigatorAttributeNavigator : IAttributeNavigator
	{
		XPathNavigator m_nav;

		public XPathNavigatorAttributeNavigator(XPathNavigator nav)
		{
			m_nav = nav;
		}

		public string Name
		{
			get { return m_nav.Name; }
		}

		public string Value
		{
			get { return m_nav.Value; }
		}

		public bool Begin()
		{
			return m_nav.MoveToFirstAttribute();
		}

		public bool MoveNext()
		{
			return m_nav.MoveToNextAttribute();
		}

		/// <summary>
		/// Moves the shared navigator from the last attribute back to its element.
		/// </summary>
		public void End()
		{
			m_nav.MoveToParent();
        }
	}
}
