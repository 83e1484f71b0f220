/*
 * Parses an access string into a sorted list of tokens, each a run of letters, digits, colons or
 * slashes followed by one trailing character matched by rex. Accept checks a requested right
 * against the tokens that end in '+', and PlusString joins those tokens back into one string.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;

namespace garlaVik.Meta
{
	internal class Access
	{
		
		private ArrayList m_tokens;
		private string rex = @"[a-zA-Z0-9:/]+[+-?]";

		internal Access(string s)
		{
			m_tokens = new ArrayList();
			Match match;
			for (match = Regex.Match(s, rex); match.Captures.Count > 0; match = match.NextMatch())
				m_tokens.Add(match.ToString());
			m_tokens.Sort();
		}

		internal Access(ArrayList al)
		{
			m_tokens = al;
		}

		internal ArrayList Tokens { get { return m_tokens; } }
		internal string[] TokenStrings 
		{ 
			get 
			{
				string[] s = new string[m_tokens.Count];
				m_tokens.CopyTo(s);
				return s;
			} 
		}

		internal string this[int index] { get { return (string)m_tokens[index]; } }

		internal string PlusString()
		{
			string s = "";
			foreach(string token in m_tokens)
				if (token.EndsWith("+"))
					s += token;
			return s;
		}

		internal int Count { get { return m_tokens.Count; } }

		internal bool Accept(string s)
		{
			// s must be non-empty. A bare name such as ADMIN is treated as ADMIN+, and true means
			// that token is among this object's '+' tokens.
			char last = s[s.Length-1];
			if (last != '-' && last != '+') s += '+';
			Access ac = new Access(s);
			ArrayList ss = ac.Tokens;
			foreach(string token in this.m_tokens)
				if (token[token.Length - 1] =='+')				
					foreach(string x in ss)
						if (token ==x) return true;
			return false;
		}


	}
}
