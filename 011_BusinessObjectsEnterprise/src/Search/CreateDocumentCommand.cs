using System;
using System.Xml;
using System.Collections;
namespace BusinessObjects.Enterprise.Search
{
	
	/// <summary> This command asks the server to create a new document from a universe, with the given
	/// result objects and filters.
	/// 
	/// </summary>
	public class CreateDocumentCommand:Command
	{
		/// <summary> Gets this command's identificator.
		/// 
		/// </summary>
		protected internal override int getId()
		{
			return id;
		}
		
		/// <summary> Function which translates a Command into an XML string. The return value
		/// is to be sent over to Server for execution and then to be iterpreted back into
		/// a command.
		/// 
		/// </summary>
		protected internal override void  argsToXml(XmlTextWriter serializer)
		{
			// Attributes are written before any child element, as the writer requires. Booleans
			// are sent as the literal strings "true" and "false".
			serializer.WriteStartElement("newDoc", "");
			serializer.WriteAttributeString("cuid", "", m_cuid);
			serializer.WriteAttributeString("title", "", m_title);
			serializer.WriteAttributeString("autorun", "", (m_autorun ? "true" : "false"));
			serializer.WriteAttributeString("autodrill", "", (m_autodrill ? "true" : "false"));

            System.Collections.IEnumerator resultObjectEnumerator = m_resultObjects.GetEnumerator();
			while (resultObjectEnumerator.MoveNext())
			{
				System.String resultObject = (System.String) resultObjectEnumerator.Current;
				
				serializer.WriteStartElement("resultObject", "");
				serializer.WriteAttributeString("value", "", resultObject);
				serializer.WriteEndElement();

            }

            System.Collections.IEnumerator filterEnumerator = m_filterObjects.GetEnumerator();
            System.Collections.IEnumerator filterValuesEnumerator = m_filterValuesObjects.GetEnumerator();
			// Filters and their value arrays are paired by position. The loop stops when either
			// list runs out, so addFilter must add to both lists together.
			while (filterEnumerator.MoveNext() && filterValuesEnumerator.MoveNext())
			{
				System.String filter = (System.String) filterEnumerator.Current;
				
				serializer.WriteStartElement("filterObject", "");
                serializer.WriteAttributeString("value", "", filter);

				// Each filter entry must be a string array. An empty array writes a filterObject
				// with no filterValue children.
				System.String[] filterValuesArray = (System.String[]) filterValuesEnumerator.Current;
				for (int i = 0; i < filterValuesArray.Length; i++)
				{
					serializer.WriteStartElement("filterValue", "");
					serializer.WriteAttributeString("value", "", filterValuesArray[i]);
					serializer.WriteEndElement();
				}
				
				serializer.WriteEndElement();
			}
			
			serializer.WriteEndElement();
		}
		
		/// <summary> Parsing XML arguments is not supported by this command.</summary>
		/// <param name="parser">parser
		/// 
		/// </param>
        protected internal override void parseXmlArgs(XmlTextReader parser)
		{
			throw new System.NotSupportedException();
		}
		
		public virtual void  addResultObjectName(System.String name)
		{
            m_resultObjects.Add(name);
		}
		
		/// <summary>
		/// objectName and values go in at the same index of the two parallel lists, which argsToXml
		/// depends on.
		/// </summary>
		public virtual void  addFilter(System.String objectName, System.String[] values)
		{
			m_filterObjects.Add(objectName);
			m_filterValuesObjects.Add(values);
		}
		
		public System.Collections.ArrayList m_resultObjects = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
		public System.Collections.ArrayList m_filterObjects = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
		public System.Collections.ArrayList m_filterValuesObjects = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList(10));
		
		public static int id = 2;
		public System.String m_cuid = null;
		public System.String m_title = null;
		public bool m_autorun = false;
		public bool m_autodrill = false;
	}
}
