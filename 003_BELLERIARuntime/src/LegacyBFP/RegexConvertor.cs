/*
 * Turns text into an XML tree by applying a tree of conversion rules, which are elements in the
 * rule document's own namespace. Parse creates the output root from the rule root. ParseRoot hands
 * each tagDefinition child to ParseSingleLevel, which runs that rule's regex on its parent's text
 * and recurses into child rules with each result. Every result becomes an element named by tagName
 * with an alias attribute, and leaf results hold their text after XmlCharacters.Validate. Progress
 * is shared in instance fields across the recursion: each rule gets a weight proportional to its
 * rule-descendant count, and OnProgressChange reports only rising whole percentages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

using System.Text.RegularExpressions;


namespace BELLERIA.Runtime.LegacyBFP
{
    public class RegexConvertor
    {
        public event ProgressChangeHandler ProgressChange;

        /// <summary>
        /// Running progress total in percent, updated throughout the recursion.
        /// </summary>
        private float fPercentage = -1;
        /// <summary>
        /// Highest value already sent to ProgressChange; OnProgressChange drops values that do not
        /// exceed it.
        /// </summary>
        private float iPercentage = -1;

        private string format;

        public XmlDocument Parse(string strBankFile, XmlDocument xmlCRule, string formatName)
        {
            try
            {
                OnProgressChange(0);
                format = formatName;
                XmlDocument xmlOutput = new XmlDocument();
                ParseRoot(strBankFile, xmlCRule.DocumentElement, xmlOutput);
                OnProgressChange(100);
                return xmlOutput;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// If the root rule has no tagDefinition children, the whole input becomes the root
        /// element's text. A missing tagName or alias attribute throws NullReferenceException.
        /// </summary>
        private void ParseRoot(string strContext, XmlElement xmlCRule, XmlDocument xmlOutput)
        {
            string tagName = string.Empty;
            string alias = string.Empty;
            string crulemsns = xmlCRule.NamespaceURI;
            XmlNamespaceManager crulemNmsm = new XmlNamespaceManager(new NameTable());
            crulemNmsm.AddNamespace("crule", crulemsns);
            try
            {
                tagName = xmlCRule.Attributes["tagName"].Value;
                alias = xmlCRule.Attributes["alias"].Value;
                XmlElement xmlCruleElement = xmlOutput.CreateElement(tagName);
                xmlCruleElement.SetAttribute("alias", alias);
                xmlOutput.AppendChild(xmlCruleElement);

                XmlNodeList list = xmlCRule.SelectNodes("crule:tagDefinition", crulemNmsm);

                if (list.Count == 0)
                {
                    xmlCruleElement.InnerText = XmlCharacters.Validate(strContext);
                    return;
                }
                XPathNavigator xpn = xmlCRule.CreateNavigator();
                XPathExpression exp = xpn.Compile("count(.//crule:*)");
                exp.SetContext(crulemNmsm);
                // Counts every rule-namespace descendant of the root, not only tagDefinition
                // elements. This is at least 1 whenever the list is non-empty, so the division
                // below cannot be by zero.
                int iTotalNodesCount = int.Parse(xpn.Evaluate(exp).ToString());
                IEnumerator enumerator = list.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    XmlNode node = enumerator.Current as XmlNode;

                    xpn = node.CreateNavigator();
                    exp = xpn.Compile("count(.//crule:*)");
                    exp.SetContext(crulemNmsm);
                    // Integer arithmetic before conversion to float. With 10 descendants in total,
                    // a child with 4 descendants gets (4+1)*100/10 = 50. With 3 in total, a
                    // childless child gets 100/3 = 33.
                    float fWeight = (int.Parse(xpn.Evaluate(exp).ToString()) + 1) * 100 / iTotalNodesCount;

                    // The total is reset to the saved value plus this child's weight after
                    // recursion. The running total therefore ends exactly on the child's share,
                    // whatever rounding happened inside it.
                    float fPrevWeight = fPercentage;
                    ParseSingleLevel(strContext, enumerator.Current as XmlElement, xmlCruleElement, fWeight);
                    fPercentage =fPrevWeight+ fWeight;
                    OnProgressChange( Convert.ToInt32(fPercentage) );
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Reads the rule attributes; regex, tagName, alias and matchSplit are required, and an
        /// empty matchSplit throws IndexOutOfRangeException. Only DOTALL can turn on a regex
        /// option; the other flags stay false. index keeps -1, meaning "all pieces", unless the
        /// attribute is present.
        /// </summary>
        private void ParseSingleLevel(string strContext, XmlElement xmlCRule, XmlElement xmlOutput, float fWeight)
        {
            string regex = string.Empty;
            string tagName = string.Empty;
            string alias = string.Empty;
            char matchSplit = 'M';
            int index = -1;

            bool singleline = false;
            bool multiline = false;
            bool ignoreWhitespace = false;
            bool ignoreCase = false;
            bool rightToLeft = false;
            bool explicitCapture = false;
            bool cultureInvariant = false;

            string crulemsns = xmlCRule.NamespaceURI;
            XmlNamespaceManager crulemNmsm = new XmlNamespaceManager(new NameTable());
            crulemNmsm.AddNamespace("crule", crulemsns);

            string strDumpPos = "false";


            Regex rgx = null;

            bool isLastLevel = false;

            try
            {
                regex = xmlCRule.Attributes["regex"].Value;
                tagName = xmlCRule.Attributes["tagName"].Value;
                alias = xmlCRule.Attributes["alias"].Value;
                matchSplit = xmlCRule.Attributes["matchSplit"].Value[0];

                if (xmlCRule.Attributes["index"] != null)
                {
                    index = int.Parse(xmlCRule.Attributes["index"].Value);
                }

                if (xmlCRule.Attributes["dumpPos"] != null)
                {
                    strDumpPos = xmlCRule.Attributes["dumpPos"].Value;
                }

                if (xmlCRule.Attributes["DOTALL"] != null)
                {
                    strDumpPos = xmlCRule.Attributes["DOTALL"].Value;
                    // Only the exact string "true" enables Singleline, which lets "." match
                    // newlines.
                    if (strDumpPos.Equals("true"))
                    {
                        singleline = true;
                    }
                }

                RegexOptions options;
                try
                {
                    options = RegexOptions.None;
                    if (singleline)
                        options |= RegexOptions.Singleline;
                    if (multiline)
                        options |= RegexOptions.Multiline;
                    if (ignoreWhitespace)
                        options |= RegexOptions.IgnorePatternWhitespace;
                    if (ignoreCase)
                        options |= RegexOptions.IgnoreCase;
                    if (explicitCapture)
                        options |= RegexOptions.ExplicitCapture;
                    if (rightToLeft)
                        options |= RegexOptions.RightToLeft;
                    if (cultureInvariant)
                        options |= RegexOptions.CultureInvariant;
                    rgx = new Regex(regex, options);
                }
                catch (System.ArgumentException)
                {
                    // A pattern that fails to compile is reported with the rule's names and the
                    // current format name.
                    throw new InvalidRegexException(regex, tagName, alias, format);
                }

                XmlNodeList list = xmlCRule.SelectNodes("crule:tagDefinition", crulemNmsm);

                XPathNavigator xpn = xmlCRule.CreateNavigator();
                XPathExpression exp = xpn.Compile("count(.//crule:*)");
                exp.SetContext(crulemNmsm);
                // Used to divide this rule's share among its child rules. It is not used when
                // there are no child rules, so it is never zero when it acts as a divisor.
                int iTotalNodesCount = int.Parse(xpn.Evaluate(exp).ToString());

                isLastLevel = (list.Count == 0);

                string[] arrResults = null;

                // In M mode, each match's full text is one result. In S mode, results are the text
                // between matches. Any other letter throws InvalidCRuleException.
                if (matchSplit == 'M')
                {

                    arrResults = ParseMatchSingleLevel(strContext, rgx);

                }
                else if (matchSplit == 'S')
                {
                    if (strContext.Length == 0)
                    {
                        arrResults = null;
                    }
                    else
                    {
                        arrResults = ParseSplitSingleLevel(strContext, rgx, index);
                    }
                }
                else
                {
                    throw new InvalidCRuleException(format);
                }
                if (arrResults != null && arrResults.Length > 0)
                {
                    // Each result gets an equal share; for example, a weight of 30 with 3 results
                    // gives 10 each.
                    fWeight = fWeight / arrResults.Length;
                    IEnumerator enumerator = arrResults.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        XmlElement tagNode = xmlOutput.OwnerDocument.CreateElement(tagName);
                        tagNode.SetAttribute("alias", alias);
                        xmlOutput.AppendChild(tagNode);
                        if (isLastLevel)
                        {
                            tagNode.InnerText = XmlCharacters.Validate(enumerator.Current.ToString());
                            fPercentage += fWeight;
                            OnProgressChange( Convert.ToInt32(fPercentage));
                        }
                        else
                        {
                            IEnumerator enuChild =  list.GetEnumerator();
                            while(enuChild.MoveNext() )
                            {
                                XmlNode node = enuChild.Current as XmlNode;

                                xpn = node.CreateNavigator();
                                exp = xpn.Compile("count(.//crule:*)");
                                exp.SetContext(crulemNmsm);
                                // A child rule's share is (its descendants + 1) * result share /
                                // this rule's descendant total. With a share of 10 and a total of
                                // 4, a child with 1 descendant gets 2*10/4 = 5.
                                float fSubWeight = (float)((int.Parse(xpn.Evaluate(exp).ToString()) + 1) * fWeight) / (float)iTotalNodesCount;

                                float fPrevWeight = fPercentage;
                                ParseSingleLevel(enumerator.Current.ToString(), enuChild.Current as XmlElement, tagNode, fSubWeight);
                                fPercentage = fPrevWeight + fSubWeight;
                                OnProgressChange( Convert.ToInt32(fPercentage));
                            }
                        }
                    }
                }
                else
                {
                    // With no results, no element is created, but progress still advances by the
                    // full weight so the totals still add up.
                    fPercentage += fWeight;
                    OnProgressChange(Convert.ToInt32(fPercentage));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// With index -1, returns matches+1 pieces: the text before the first match, between
        /// consecutive matches, and after the last; pieces may be empty. For "a,b,c" split on ",",
        /// the matches are at 1 and 3, giving "a", "b" and "c". With no matches, the single piece
        /// is the whole text.
        /// </summary>
        private string[] ParseSplitSingleLevel(string context, Regex rgx, int index)
        {
            string[] tmp = null;
            MatchCollection matches = rgx.Matches(context);
            if (index == -1)
            {
                // match all
                tmp = new string[matches.Count + 1];
                for (int i = 1; i <= matches.Count - 1; i++)
                {
                    int startIndex = matches[i - 1].Index + matches[i - 1].Length;
                    tmp[i] = context.Substring(startIndex, matches[i].Index - startIndex);
                }

                if (matches.Count == 0)
                {
                    tmp[0] = context;
                }
                else
                {
                    tmp[0] = context.Substring(0, matches[0].Index);
                    tmp[matches.Count] = context.Substring(matches[matches.Count - 1].Index + matches[matches.Count - 1].Length);
                }
            }
            else
            {
                // A positive index is a 1-based piece number and yields a one-element array. Here,
                // no matches, index 0, values below -1, or an index above matches+1 all return
                // null, which the caller treats as no results.
                if (matches.Count > 0 && index > 0 && index <= matches.Count + 1)
                {
                    tmp = new string[1];
                    if (index == 1)
                    {
                        tmp[0] = context.Substring(0, matches[0].Index);
                    }
                    else if (index == matches.Count + 1)
                    {
                        tmp[0] = context.Substring(matches[matches.Count - 1].Index + matches[matches.Count - 1].Length);
                    }
                    else
                    {
                        // For "a,b,c" and index 2, start = 1+1 = 2 and length = 3-2 = 1, giving
                        // "b".
                        int startIndex = matches[index - 2].Index + matches[index - 2].Length;
                        tmp[0] = context.Substring(startIndex, matches[index - 1].Index - startIndex);
                    }
                }

            }
            return tmp;
        }

        /// <summary>
        /// Returns the match values in order. Zero matches give an empty array, which the caller
        /// treats as no results.
        /// </summary>
        private string[] ParseMatchSingleLevel(string context, Regex rgx)
        {
            string[] arrReturns = null;
            MatchCollection matches = rgx.Matches(context);

            arrReturns = new string[matches.Count];
            int i = 0;
            IEnumerator enumerator = matches.GetEnumerator();
              while(enumerator.MoveNext() )
              {
                  Match match = (Match) enumerator.Current;
                arrReturns[i] = match.Value;
                i++;
            }
            return arrReturns;
        }

        /// <summary>
        /// Reports only when a handler is subscribed and p rises above the last reported value, so
        /// repeated whole percentages are dropped. Callers pass Convert.ToInt32 of a float, which
        /// rounds to nearest even, so 12.5 becomes 12.
        /// </summary>
        protected void OnProgressChange(int p)
        {
            if (ProgressChange != null && iPercentage < p)
            {
                iPercentage = p;


                ProgressChange(p);

            }
        }
    }
}
