/*
 * Splits a string into a tree by parentheses: each node keeps the text between groups in
 * m_topLevelStrings and one child node per top-level parenthesised group in m_subLevelStrings. The
 * constructor calls ParseHirarchyString, which removes unmatched and enclosing outer parentheses,
 * then repeatedly cuts off the text before the next '(' and the balanced group that follows it.
 * TopLevelString returns the node's text with each group replaced by a numbered marker,
 * InsertSubstrings turns such markers back into parenthesised child text, and ToString rebuilds
 * the whole string.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
namespace SAP.Reporting
{
	/// <summary>
	/// Summary description for ParentheseHirarchy.
	/// </summary>
	public class ParentheseHirarchy
	{
		/// <summary>
		/// Texts around the groups, in order; holds either as many entries as m_subLevelStrings or
		/// one more when text follows the last group.
		/// </summary>
		ArrayList m_topLevelStrings;
		/// <summary>
		/// Child nodes, one per top-level group; entry i follows m_topLevelStrings[i].
		/// </summary>
		ArrayList m_subLevelStrings;


		public string TopLevelString
		{
			get
			{
				return getTopString();
			}
		}

		public ParentheseHirarchy[] SubLevelStrings
		{
			get
			{
				ParentheseHirarchy[] retVal = null;
				int i=0;

				retVal = new ParentheseHirarchy[m_subLevelStrings.Count];
				foreach(ParentheseHirarchy p in m_subLevelStrings)
				{
					retVal[i++] = p;                        
				}
				return retVal;
			}
		}
		// Parses the given string into the top level strings and the sub levels
		public ParentheseHirarchy(string hirarchyString)
		{
			ParseHirarchyString(hirarchyString);
		}
		/// <summary>
		/// Counts '(' minus ')' in the first index characters; for "a(b(c" with index 4 it returns
		/// 2. Throws when index exceeds the length or when a ')' closes more than has been opened.
		/// </summary>
		public static int GetParentheseLevel(string input, int index)
		{
			Exception ex = null;
			int opened = 0;
			int i=0;

			if (index > input.Length)
			{
				ex = new Exception("An invalid index was passed to the function");
				throw ex;
			}
			opened = 0;
			for(i=0; i < index; i++)
			{
				if (input[i]=='(')
				{
					opened++;
				}else if (input[i]==')')
				{
					opened--;
				}
				if  (opened < 0)
				{
					ex = new Exception("An error in the parenthesehirarchy was encountered");
					throw ex;
				}
			}
			return opened;
		}
		/// <summary>
		/// The ToString method returns a string based on the information stored in the 
		/// parenthesehiarchy object - the sub levels are enclosed in parentheses
		/// </summary>
		public override string ToString()
		{
			string output = "";
			int i=0;

			// Interleaves top text i with child i in parentheses: top texts "a" and "c" with child
			// "b" give "a(b)c". Whitespace trimmed during parsing is not put back.
			for (i=0; i < m_subLevelStrings.Count; i++)
			{
				output += m_topLevelStrings[i];
				output += "(";
				output += ((ParentheseHirarchy)m_subLevelStrings[i]).ToString();
				output += ")";
			}
			if (m_topLevelStrings.Count > m_subLevelStrings.Count)
			{
				output += m_topLevelStrings[i];
			}
			return output;
		}
		/// <summary>
		/// Parse a string of parenthesis delimited strings - and transform it 
		/// into a set of hirarchies
		/// </summary>
		///<param name="hirarchyString">The input string</param>
		public void ParseHirarchyString(string hirarchyString)
		{
			Match m = null;
			string regexpValue = "";
			string tmpString = "";
			string topLevelString = "";
			string subLevelString = "";
			ParentheseHirarchy subLevelParenthesehirarchy = null;

			m_topLevelStrings = new ArrayList();
			m_subLevelStrings = new ArrayList();


			tmpString = hirarchyString;
			tmpString = removeUnescesarryParentheses(tmpString);
			tmpString = tmpString.Trim();

			regexpValue = @"(?<par>[\x28])"; 
			m = Regex.Match(tmpString, regexpValue, RegexOptions.IgnoreCase 
				| RegexOptions.IgnorePatternWhitespace); 

			while (m.Success)
			{
				// Text before the '(' becomes a top string; the remainder starts at that '(' so
				// getSubString can read the balanced group.
				topLevelString = tmpString.Substring(0, m.Groups["par"].Index);
				topLevelString = topLevelString.Trim();
				m_topLevelStrings.Add(topLevelString);
				tmpString = tmpString.Substring(m.Groups["par"].Index);
				subLevelString = getSubString(tmpString);
				subLevelParenthesehirarchy = new ParentheseHirarchy(subLevelString);
				m_subLevelStrings.Add(subLevelParenthesehirarchy);
				// Skips the group's content plus its two enclosing parentheses: "(b)c" with
				// content "b" leaves "c".
				tmpString = tmpString.Substring(subLevelString.Length + 2);

				m = Regex.Match(tmpString, regexpValue, RegexOptions.IgnoreCase 
					| RegexOptions.IgnorePatternWhitespace); 
			}
			if (tmpString != "")
			{
				tmpString = tmpString.Trim();
				m_topLevelStrings.Add(tmpString);
			}
		}

		public string InsertSubstrings(string hirarchyString)
		{
			MatchCollection m = null;
			string regexpValue = "";
			string tmpString = "";
			int i=0;
			int indexValue = 0;

			// Markers have the form ¤N¤, where N is a child index, as written by getTopString.
			regexpValue = @"[¤](?<subindex>[\d]+)[¤]";
			tmpString = hirarchyString;
			m = Regex.Matches(tmpString, regexpValue, RegexOptions.IgnoreCase 
				| RegexOptions.IgnorePatternWhitespace); 

			for (i=m.Count - 1; i >= 0; i--)
			{
				// Index-1 removes the opening ¤ and Index+2 skips a one-digit index and the
				// closing ¤, so "x ¤0¤ y" becomes "x (child0) y".
				indexValue = int.Parse(m[i].Groups["subindex"].Value);
				// Match positions come from the original string; replacing from the last match
				// backwards keeps the earlier positions valid.
				tmpString = tmpString.Substring(0, m[i].Groups["subindex"].Index-1) + "(" + 
					((ParentheseHirarchy)m_subLevelStrings[indexValue]).ToString() + ")" + 
					tmpString.Substring(m[i].Groups["subindex"].Index + 2);
			}

			return tmpString;
		}

		/// <summary>
		/// Returns the inside of the balanced group at the start of the string, or "" if the string
		/// does not start with '('. The level starts at 1 and each parenthesis found moves it, with
		/// text copied through that parenthesis, until it returns to 0: "(a(b))c" yields "a(b)".
		/// </summary>
		private string getSubString(string hirarchyString)
		{
			Match m = null;
			string regexpValue = "";
			int parentheseLevel = 0;
			string tmpString = "";
			string retVal = "";


			if (hirarchyString.IndexOf("(") != 0)
			{
				return retVal;
			}

			retVal = "(";
			parentheseLevel = 1;
			regexpValue = @"(?<par>[\x28\x29])"; 
			tmpString = hirarchyString.Substring(1);
			m = Regex.Match(tmpString, regexpValue, RegexOptions.IgnoreCase 
				| RegexOptions.IgnorePatternWhitespace); 

			while (parentheseLevel > 0 && m.Success)
			{
				if (m.Groups["par"].Value == "(")
				{
					parentheseLevel += 1;
				}else{
					parentheseLevel -=1;
				}
				retVal += tmpString.Substring(0, m.Groups["par"].Index + 1);
				tmpString = tmpString.Substring(m.Groups["par"].Index + 1);
				m = Regex.Match(tmpString, regexpValue, RegexOptions.IgnoreCase 
					| RegexOptions.IgnorePatternWhitespace); 
			}
			// Drops the opening '(' and the ')' that closed the group.
			retVal = retVal.Substring(1, retVal.Length - 2);
			return retVal;
		}

		/// <summary>
		/// Top texts "a" and "c" with one child give "a ¤0¤ c".
		/// </summary>
		private string getTopString()
		{
			string output = "";
			int i=0;

			for (i=0; i < m_subLevelStrings.Count; i++)
			{
				output += m_topLevelStrings[i];
				output += " ¤";
				output += i.ToString();
				output += "¤ ";
			}
			if (m_topLevelStrings.Count > m_subLevelStrings.Count)
			{
				output += m_topLevelStrings[i];
			}
			return output;
		}
		private string removeUnescesarryParentheses(string input)
		{
			int i = 0;
			int parentheses = 0;
			int firstLevelParentheses = 0;
			string ret = "";
			bool finished =false;

			if (input == "")
			{
				return "";
			}

			ret = input;
			// first count the parentheses at the start of the string
			for (i=0; i< ret.Length; i++)
			{
				if (ret[i]=='(')
				{
					parentheses++;
				}else if(ret[i]==')')
				{
					parentheses--;
				}
				// A ')' with no open partner is deleted, and i steps back so the character that
				// moved into position i is still read: "a)b(c)" becomes "ab(c)".
				if (parentheses < 0)
				{
					ret=ret.Remove(i,1);
					parentheses++;
					i--;
				}
			}
			// now count the parentheses at the end of the string
			firstLevelParentheses = parentheses;
			// Walks back from the end while unmatched opens remain; a '(' with no unmatched ')'
			// after it drops the count below firstLevelParentheses and is removed, so "a(b"
			// becomes "ab".
			for(i=ret.Length-1; parentheses > 0; i--)
			{
				if (ret[i]==')')
				{
					parentheses++;
				}else if(ret[i]=='(')
				{
					parentheses--;
				}
				if (parentheses < firstLevelParentheses)
				{
					ret=ret.Remove(i,1);
					firstLevelParentheses--;
				}
			}
			if (ret == "")
			{
				return "";
			}
			ret = ret.Trim();
			finished = true;
			// Strips one outer pair per pass while the first '(' closes only at the last
			// character: "((a))" becomes "a", but "(a)(b)" stays because the level reaches 0
			// before the end.
			while(finished && ret.Length > 0)
			{
				finished = false;
				if (ret[0] == '(')
				{
					finished = true;
					parentheses=1;
					for(i=1; i < ret.Length - 1; i++)
					{
						if (ret[i] == '(')
						{
							parentheses++;
						}else if (ret[i] == ')')
						{
							parentheses--;
						}
						if (parentheses == 0)
						{
							finished = false;
							break;
						}
					}
				}
				if (finished)
				{
					ret=ret.Substring(1, ret.Length - 2);
					ret=ret.Trim();
				}
			}
			return ret;
		}
	}
}
