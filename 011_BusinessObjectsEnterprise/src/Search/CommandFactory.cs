using System;
using System.Xml;
namespace BusinessObjects.Enterprise.Search
{
	/// <summary> This class is an abstract factory. It is a super class for all commands that will be created very
	/// similary. Since the command XML is hightly similar, we need to provide the placeholders within the
	/// command implementations. This class provides beginning and end of the XML message.
	/// 
	/// </summary>
	public abstract class CommandFactory
	{
		/// <summary> Creates a command based on its integer value.
		/// 
		/// </summary>
		/// <param name="i">command ID
		/// 
		/// </param>
		/// <returns> Command command by its ID.
		/// 
		/// </returns>
		public abstract Command createCommand(int i);
		
		/// <summary> Parses the result XML returned by the server and returns the text of the first child
		/// of the first result element.
		/// 
		/// </summary>
		/// <param name="XMLResult">Full XML result as a String. All XML work will be done within this method.
		/// 
		/// </param>
		/// <exception cref="Exception"> if internal exception is thrown, this exception is thrown too.
		/// 
		/// </exception>
		/// <returns> returns the result text for this command
		/// 
		/// </returns>
		public static System.String parserResult(System.String XMLResult)
		{
			System.String errorDetail = "";
			XmlDocument doc = null;
			XmlNodeList nl = null;
			XmlNode result = null;
			XmlNode errdetail = null;
			
			
			doc = new XmlDocument();
			try
			{
				// A null context means the string is parsed as a complete standalone document.
				XmlTextReader parser = new XmlTextReader(XMLResult, System.Xml.XmlNodeType.Document, null);
				// With no resolver, external DTDs and entities named in the reply are not fetched
				// while loading.
				parser.XmlResolver = null;
				doc.Load(parser);
				
				nl = doc.GetElementsByTagName("result");
				// Only the first result element is used. If there is none, or it has no children,
				// the next lines throw and the exception reaches the caller.
				result = nl.Item(0);
				errdetail = result.ChildNodes[0];
				// InnerText joins all descendant text of the first child, not only its direct
				// text.
				errorDetail = errdetail.InnerText.ToString();
			}
			catch (System.Exception ioe)
			{
				throw ioe;
			}
			return errorDetail;
		}
		
		/// <summary> command constant for a make index command</summary>
		public const int makeIndex = 0;
		/// <summary> command constant for execute search command</summary>
		public const int executeSearch = 1;
		/// <summary> command constant for create document command</summary>
		public const int createDocument = 2;
	}
}
