/*
 * Turns an XmlSchemaSet into one string and back. Serialize wraps each schema in an XmlSchema
 * element under a single XmlSchemaSet root, and Deserialize walks that same layout, reading each
 * wrapper's inner XML as a schema and adding it to a new set. Reading prohibits DTDs and uses no
 * resolver.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.IO;

namespace BELLERIA.Runtime
{
    public class XmlSchemaSetSerializer
    {
        public static string Serialize(XmlSchemaSet xss)
        {
            XmlSchema xs = null;
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings xws = new XmlWriterSettings();
            xws.OmitXmlDeclaration = true;
            // Without indentation no whitespace nodes sit between the XmlSchema elements, which
            // the Deserialize loop needs to keep going.
            xws.Indent = false;
            XmlWriter xw = XmlWriter.Create(sb, xws);
            xw.WriteStartElement("XmlSchemaSet");
            foreach (XmlSchema schema in xss.Schemas())
            {
                xs = schema;
                xw.WriteStartElement("XmlSchema");
                xs.Write(xw);
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
            xw.Flush();
            xw.Close();
            return sb.ToString();
        }

        public static XmlSchemaSet Deserialize(string strXss)
        {
            XmlSchemaSet xss = new XmlSchemaSet();
            XmlReaderSettings xrs = new XmlReaderSettings();
            xrs.DtdProcessing = DtdProcessing.Prohibit;
            xrs.XmlResolver = null;
            using (StringReader xsr = new StringReader(strXss))
            {
                using (XmlReader xr = XmlReader.Create(xsr, xrs))
                {
                    xr.Read();
                    // Skips any declaration, comments or other nodes before the XmlSchemaSet
                    // element.
                    while (!(xr.NodeType == XmlNodeType.Element && xr.LocalName.Equals("XmlSchemaSet")))
                    {
                        xr.Read();
                    }
                    // Moves onto the first child; an empty root or a first child that is not
                    // XmlSchema leaves the set empty.
                    xr.Read();
                    while (xr.NodeType == XmlNodeType.Element && xr.LocalName.Equals("XmlSchema"))
                    {
                        // ReadInnerXml returns the wrapper's content and leaves the reader on the
                        // node after its end tag, which is how the loop reaches the next schema.
                        using (StringReader xssr = new StringReader(xr.ReadInnerXml()))
                        using (XmlReader xsReader = XmlReader.Create(xssr, xrs))
                        {
                            // With a null handler, schema errors are thrown rather than reported.
                            XmlSchema xs = XmlSchema.Read(xsReader, null);
                            xss.Add(xs);
                        }
                    }
                }
            }
            return xss;
        }
    }
}
