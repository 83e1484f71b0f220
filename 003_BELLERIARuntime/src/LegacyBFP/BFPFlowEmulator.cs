/*
 * Loads an XML document from a stream, applies the XSLT stylesheet embedded in this assembly, and
 * returns a reader over the transformed result. Before the transform, EncodeNode rewrites regex
 * attributes and ManualRegex text as base64 in place, so the stylesheet only ever sees base64 for
 * those values. After the transform, DecodeNode restores them in the output tree. Decoding
 * therefore expects the output to keep those attribute names and ManualRegex parents, with values
 * still in valid base64.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Reflection;


namespace BELLERIA.Runtime.LegacyBFP
{
    /// <summary>
    /// this class is used to emulate the bank flow converter embedded in MXML
    /// </summary>
    class BFPFlowEmulator
    {
        /// <summary>
        /// Takes ownership of the input stream and disposes it. The stream must be seekable. The
        /// returned reader owns its MemoryStream and closes it when the reader is closed, because
        /// CloseInput is set.
        /// </summary>
        public static XmlReader GetFlowInstance(Stream stream)
        {
            using (stream)
            {
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                XmlDocument doc = new XmlDocument();
                // With a null resolver, no external DTDs or entities are fetched while loading.
                doc.XmlResolver = null;
                doc.Load(stream);
                // The resource name must match the embedded resource exactly; otherwise
                // GetManifestResourceStream returns null, which is checked below.
                string path = "BELLERIA.Runtime.LegacyBFP.BFP2Flow.xslt";
                using (Stream xslt_xml = Assembly.GetExecutingAssembly().GetManifestResourceStream(path))
                {
                    EncodeNode(doc.DocumentElement);

                    if (xslt_xml == null)
                    {
                        throw new FileNotFoundException(path + " is not found");
                    }

                    XslCompiledTransform xslt = new XslCompiledTransform();

                    using (XmlReader xslReader = XmlReader.Create(xslt_xml))
                    {
                        xslt.Load(xslReader);
                    }

                    // This stream is deliberately left undisposed because it becomes the input of
                    // the returned reader.
                    MemoryStream ms = new MemoryStream();
                    xslt.Transform(doc, null, ms);

                    ms.Flush();
                    ms.Seek(0, SeekOrigin.Begin);
                    XmlReaderSettings futRdSeting = new XmlReaderSettings();
                    futRdSeting.CloseInput = true;
                    futRdSeting.CheckCharacters = false;
                    // Replaces the input tree with the transform output, so decoding works on the
                    // output.
                    doc.Load(ms);

                    DecodeNode(doc.DocumentElement);

                    // Truncating first keeps bytes from the transform output from trailing after
                    // the saved document.
                    ms.SetLength(0);
                    ms.Position = 0;
                    doc.Save(ms);
                    ms.Seek(0, SeekOrigin.Begin);

                    return (XmlReader.Create(ms, futRdSeting));
                }
            }
        }

        /// <summary>
        /// Recurses depth-first through child nodes; attributes are not child nodes, so they are
        /// handled separately. Values are base64 of their UTF-8 bytes: for example, "a+" becomes
        /// "YSs=". Elements have a null Value, so the parent check runs only for text-like nodes.
        /// </summary>
        private static void EncodeNode(XmlNode node)
        {
            if ( node.Value != null &&  node.ParentNode.Name == "ManualRegex")
            {
                node.Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(node.Value));
            }
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attr in node.Attributes)
                {
                    if (attr.Name == "regex"
                        || attr.Name == "REGEX")
                    {
                        attr.Value = Convert.ToBase64String(Encoding.UTF8.GetBytes(attr.Value));
                    }
                }
            }
            foreach (XmlNode subnode in node.ChildNodes)
            {
                EncodeNode(subnode);
            }
        }
        /// <summary>
        /// Mirror of EncodeNode. A matching value that is not valid base64 makes
        /// Convert.FromBase64String throw FormatException.
        /// </summary>
        private static void DecodeNode(XmlNode node)
        {
            if ( node.Value != null && node.ParentNode.Name == "ManualRegex")
            {
                node.Value = Encoding.UTF8.GetString(Convert.FromBase64String(node.Value));
            }
            if (node.Attributes != null)
            {
                foreach (XmlAttribute attr in node.Attributes)
                {
                    if (attr.Name == "regex"
                        || attr.Name == "REGEX")
                    {
                        attr.Value = Encoding.UTF8.GetString(Convert.FromBase64String(attr.Value));
                    }
                }
            }
            foreach (XmlNode subnode in node.ChildNodes)
            {
                DecodeNode(subnode);
            }
        }
    }

}
