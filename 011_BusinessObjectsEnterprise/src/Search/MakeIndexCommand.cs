using System;
using System.Xml;

namespace BusinessObjects.Enterprise.Search
{
/// <summary>
/// MakeIndexCommand is a Search Service Command to trigger indexing.
/// </summary>
public class MakeIndexCommand : Command
{
	/// <summary>
	/// Command id that the command factory maps to MakeIndexCommand.
	/// </summary>
	public static int id = 0; //IndexRequest id
	private static System.String asynchronousElement = "asynchronous";
	private static System.String asynchronousAttribute = "value";

	///<summary>
	///<para>When true index is built asynchronously.</para> 
	///The default value is false.
	///</summary>
	public bool asynchronous = false;

	protected internal MakeIndexCommand()
	{

	}

	protected internal override void argsToXml(XmlTextWriter serializer)
	{
		serializer.WriteStartElement(asynchronousElement, "");
		serializer.WriteAttributeString(asynchronousAttribute, "", asynchronous ? "true":"false");
		serializer.WriteEndElement();
	}

	protected internal override void parseXmlArgs(XmlTextReader parser)
	{
		// Stops at end of input. If the element is never found, GetAttribute returns null and
		// asynchronous becomes false.
		while (!parser.EOF && !parser.IsStartElement(asynchronousElement, "")) {parser.Read();}
		// Only the exact lowercase string "true" sets the flag. "True" reads as false.
		asynchronous ="true".Equals(parser.GetAttribute(asynchronousAttribute, ""));
	}

	protected internal override int getId()
	{
		return id;
	}
}
}
