using System;
using System.Xml;
using System.Text;
namespace BusinessObjects.Enterprise.Search
{
	/// <summary> Abstract command class from which all commands are deprived. This class represents raw underlying
	/// implementation of ISearchService interface
	/// 
	/// </summary>
	public abstract class Command
	{
		/// <summary> Gets the command identifier, which is required to construct an XML string.
		/// 
		/// </summary>
		/// <returns> command identifier
		/// 
		/// </returns>
		protected abstract internal int getId();
		
		/// <summary> Gets the command name, with the constructing of the XML string.
		/// 
		/// </summary>
		/// <returns> command name
		/// 
		/// </returns>
		private System.String getName()
		{
			return this.GetType().FullName;
		}
		/// <summary> Fills in the argument element in the XML. It is used to customize the specific argument element
		/// in the received XML. This method is specific to the command implementation and therefore, has to be
		/// overriden by the child classes
		/// 
		/// </summary>
		/// <param name="serializer">serializer
		/// 
		/// </param>
		/// <seealso cref="#toXML">
		/// </seealso>
		protected internal abstract void  argsToXml(XmlTextWriter serializer);
		
		/// <summary> Executes the command and returns a result.
		/// 
		/// </summary>
		/// <returns> result
		/// 
		/// </returns>
		public virtual System.String execute()
		{
			return ""; // Do nothing
		}
		
		/// <summary> Serializes this command into XML</summary>
		/// <param name="serializer">serializer
		/// 
		/// </param>
		/// <seealso cref="#toString()">
		/// </seealso>
		public virtual void  toXML(XmlTextWriter serializer)
		{
			try
			{
				// All attributes of cmd must be written before param is opened, because
				// XmlTextWriter cannot add attributes to an element once it has child content.
				serializer.WriteStartElement(Cmd, "");
				// The id comes from the subclass. For example, a CreateDocumentCommand writes
				// id="2".
				serializer.WriteAttributeString(Id, "", "" + getId());
				serializer.WriteAttributeString(Name, "", "com.sap.businessobjects.platform.search.framework.common.SearchIndexServerRequest");
				// Concatenating with "" turns a null token into an empty attribute value, not an
				// error.
				serializer.WriteAttributeString(LogonToken, "", "" + ltoken);
                                serializer.WriteAttributeString(LOCALE_LANGUAGE, "", "" + localeLanguage);
                                serializer.WriteAttributeString(LOCALE_COUNTRY, "", "" + localeCountry);
				serializer.WriteStartElement(Param, "");
				// Subclasses write only their own elements inside param. Both end elements are
				// written here, so argsToXml must leave its own elements balanced.
				argsToXml(serializer);
				serializer.WriteEndElement();
				serializer.WriteEndElement();
			}
			catch (System.ArgumentException e)
			{
				// Serialization errors are printed and swallowed, so the caller may get partial
				// XML and no exception.
				SupportClassSDK.WriteStackTrace(e, Console.Error);
			}
			catch (System.SystemException e)
			{
				SupportClassSDK.WriteStackTrace(e, Console.Error);
			}
		}
		
		/// <summary> Returns a XML string, which can only be use din the BusinessObjects platform</summary>
		/// <returns> xmlString
		/// 
		/// </returns>
		/// <seealso cref="#toXML">
		/// </seealso>
		public override System.String ToString()
		{
			System.String xmlString = null;
			try
			{
				StringBuilder sb = new StringBuilder();
				// A UTF8Encoding writer makes WriteStartDocument declare encoding="utf-8", even
				// though the text is built in a .NET string.
				XmlTextWriter serializer = new XmlTextWriter(new StringWriterWithEncoding(sb, new System.Text.UTF8Encoding()));
				serializer.Formatting = System.Xml.Formatting.Indented;
				
				serializer.WriteStartDocument();
				toXML(serializer);
				
				serializer.WriteEndDocument();
				
				// Flush and Close come before reading the builder, so buffered output and closing
				// tags are in the string.
				serializer.Flush();
                serializer.Close();
                xmlString = sb.ToString();
			}
			catch (System.ArgumentException e)
			{
				SupportClassSDK.WriteStackTrace(e, Console.Error);
			}
			catch (System.SystemException e)
			{
				SupportClassSDK.WriteStackTrace(e, Console.Error);
			}
			// If serialization threw, this is still null, and the caller receives null instead of
			// XML.
			return xmlString;
		}
		
		/// <summary> Constructs an error element in the result XML. It adds an error element to the
		/// XML result with an ID of the error and a description of it.
		/// 
		/// </summary>
		/// <param name="output">output
		/// </param>
		/// <param name="id">id
		/// </param>
		/// <param name="msg">msg
		/// </param>
		protected void  error(XmlTextWriter output, int id, System.String msg)
		{
			// The message is written as element text, so XmlTextWriter escapes characters such as
			// '<' and '&'.
			output.WriteStartElement(ELEMENT_ERROR, "");
			output.WriteAttributeString(ATTRIBUTE_ERRORID, "", "" + id);
			output.WriteString(msg);
			output.WriteEndElement();
		}
		
		/// <summary> Instructs the command how to parse XML. Corresponds to the toXML method and defines
		/// how each argument will be set in the command object. Commands that receive XML messages
		/// need to implement this method.
		/// 
		/// </summary>
		/// <param name="parser">parser
		/// </param>
		/// <seealso cref="#toXML">
		/// </seealso>
        protected internal abstract void parseXmlArgs(XmlTextReader parser);
		
		
		/// <summary>The logon token. </summary>
		public System.String ltoken;

        protected Command() {
        }

        /// <summary>
        /// Every command is sent with these locale values, because nothing shown assigns them after
        /// construction.
        /// </summary>
        private string localeLanguage = "en";
        private string localeCountry = "US";


		public const System.String CmdNamespace = "";
		public const System.String Cmd = "cmd";
		public const System.String Id = "id";
		public const System.String Name = "name";
		public static System.String PARAM = "param";
		public const System.String Param = "param";
		public const System.String LogonToken = "ltoken";
        public const string LOCALE_LANGUAGE = "localeLanguage";
        public const string LOCALE_COUNTRY = "localeCountry";
		
		public static System.String SEARCH_AGENT = "searchagent";
		
		public const System.String ELEMENT_ERROR = "error";
		public const System.String ELEMENT_CONTENT = "content";
		
		public const System.String ATTRIBUTE_ERRORID = "errorid";
		
		public const System.String REQUEST_CLASS = "Name";
	}
}
