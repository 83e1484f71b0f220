/*
 * Loads an XML rule document and checks other XML documents against it with XPath.
 * XRuleValidatorCreator parses the rules and checks the root, then hands the document to
 * XRuleValidator, which keeps it for any number of Validate calls. Validate walks the constraints
 * blocks in document order and builds each block's prefix map. It then evaluates every constraint
 * on every context node and writes one Message per failing pair into the text that becomes Result.
 * Broken rules surface as InvalidRuleException; missing content and failed selection or evaluation
 * surface as InvalidContentException.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace XmlRuleValidator
{
    /// <summary>
    /// Reads a rule document from a stream.
    /// </summary>
    public static class XRuleValidatorCreator
    {
        public static XRuleValidator Create(Stream ruleXml)
        {
            XmlDocument rules = new XmlDocument();
            try
            {
                rules.Load(ruleXml);
            }
            catch (Exception ex)
            {
                // Any load failure, whether malformed XML or a stream read error, becomes one rule
                // error with the cause kept as the inner exception.
                throw new InvalidRuleException("The validation rules can't be read.", ex);
            }
            // Only the local name is compared, so the root element may be in any namespace.
            if (rules.DocumentElement == null || rules.DocumentElement.LocalName != "validation")
            {
                throw new InvalidRuleException("The validation rules have no <validation> root.");
            }
            return new XRuleValidator(rules);
        }
    }

    /// <summary>
    /// Checks a document against a rule document:
    /// validation[@version] / group[@name] / constraints[@context] holding namespace[@prefix,@value]
    /// and constraint[@name,@message,@expression,@severity]. For each node the context selects, each
    /// constraint's expression is evaluated as a boolean; each one that is false adds
    /// &lt;Message severity name&gt;&lt;Content/&gt;&lt;Data/&gt;&lt;/Message&gt; to Result.
    /// </summary>
    public class XRuleValidator
    {
        private readonly XmlDocument m_rules;

        internal XRuleValidator(XmlDocument rules)
        {
            m_rules = rules;
        }

        /// <summary>
        /// The messages of the last Validate, as &lt;Messages&gt;.
        /// </summary>
        public string Result { get; private set; }

        public bool Validate(XmlDocument content)
        {
            // When this or any later step throws, Result keeps its previous value, because Result
            // is only assigned after the whole run completes.
            if (content == null || content.DocumentElement == null)
            {
                throw new InvalidContentException("There is no content to validate.");
            }

            StringBuilder sb = new StringBuilder();
            int failures = 0;
            // The XML declaration is left out; written into a StringBuilder, it would otherwise
            // claim utf-16.
            using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("Messages");
                foreach (XmlElement constraints in Children(m_rules.DocumentElement, "group", "constraints"))
                {
                    // A fresh manager is built for each constraints block, so prefixes declared in
                    // one block are not visible in the next.
                    XmlNamespaceManager nsm = new XmlNamespaceManager(content.NameTable);
                    foreach (XmlElement ns in Children(constraints, "namespace"))
                    {
                        nsm.AddNamespace(ns.GetAttribute("prefix"), ns.GetAttribute("value"));
                    }

                    XPathNavigator nav = content.CreateNavigator();
                    XPathExpression context = Compile(constraints.GetAttribute("context"), nsm);
                    foreach (XmlElement constraint in Children(constraints, "constraint"))
                    {
                        // The boolean() wrapper makes Evaluate return a bool for any expression.
                        // For example, "count(Line)" gives false for a node with no Line children,
                        // whereas without the wrapper the number would not cast to bool.
                        XPathExpression test = Compile("boolean(" + constraint.GetAttribute("expression") + ")", nsm);
                        XPathNodeIterator nodes;
                        try
                        {
                            // The context is selected again for each constraint because a node
                            // iterator is forward-only and is used up by one pass.
                            nodes = nav.Select(context);
                        }
                        catch (XPathException ex)
                        {
                            throw new InvalidContentException("The context " + context.Expression + " can't be selected.", ex);
                        }
                        foreach (XPathNavigator node in nodes)
                        {
                            bool passed;
                            try
                            {
                                passed = (bool)node.Evaluate(test);
                            }
                            catch (XPathException ex)
                            {
                                throw new InvalidContentException("The constraint " + constraint.GetAttribute("name") + " can't be checked.", ex);
                            }
                            if (passed)
                            {
                                continue;
                            }
                            failures++;
                            string severity = constraint.GetAttribute("severity");
                            writer.WriteStartElement("Message");
                            // GetAttribute returns an empty string for a missing attribute, so a
                            // constraint without a severity is reported with "1".
                            writer.WriteAttributeString("severity", severity.Length > 0 ? severity : "1");
                            writer.WriteAttributeString("name", constraint.GetAttribute("name"));
                            writer.WriteElementString("Content", constraint.GetAttribute("message"));
                            // The failing node's markup is written as escaped text, not as child
                            // elements.
                            writer.WriteElementString("Data", node.OuterXml);
                            writer.WriteEndElement();
                        }
                    }
                }
                writer.WriteEndElement();
            }
            Result = sb.ToString();
            // A run where every constraint passes still leaves Result holding an empty Messages
            // element.
            return failures == 0;
        }

        private static XPathExpression Compile(string xpath, XmlNamespaceManager nsm)
        {
            try
            {
                XPathExpression expr = XPathExpression.Compile(xpath);
                // This gives the compiled expression the block's namespace declarations, which it
                // needs to resolve prefixed names.
                expr.SetContext(nsm);
                return expr;
            }
            catch (XPathException ex)
            {
                throw new InvalidRuleException("The expression " + xpath + " is not valid.", ex);
            }
        }

        private static System.Collections.Generic.IEnumerable<XmlElement> Children(XmlElement parent, params string[] path)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                XmlElement e = child as XmlElement;
                // Matching is by local name only, and text, comments and other non-element nodes
                // are skipped. The path must hold at least one name.
                if (e == null || e.LocalName != path[0])
                {
                    continue;
                }
                if (path.Length == 1)
                {
                    yield return e;
                }
                else
                {
                    // The recursion follows the rest of the path. For example, ("group",
                    // "constraints") yields the constraints children of every group child, in
                    // document order.
                    foreach (XmlElement inner in Children(e, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Skip(path, 1))))
                    {
                        yield return inner;
                    }
                }
            }
        }
    }
}
