using System;
using System.Collections;

namespace DalObjects
{
	/// <summary>
	/// A selection text such as "31:32,40,5*": items separated by commas, each a single code, a
	/// range "from:to" (either end may be left open) or a pattern with * and ?.
	/// </summary>
	public class SelectionParse
	{
		private readonly ArrayList m_items = new ArrayList();

		public SelectionParse(string selection, bool isInteger)
		{
			foreach (string part in selection.Split(','))
			{
				string item = part.Trim();
				if (item.Length == 0) continue;
				int colon = item.IndexOf(':');
				SelectionItem si = colon < 0
					? new SelectionItem(item, item, isInteger)
					: new SelectionItem(item.Substring(0, colon).Trim(), item.Substring(colon + 1).Trim(), isInteger);
				bool merged = false;
				foreach (ISelectionItem existing in m_items)
					if (existing.Merge(si.From, si.To)) { merged = true; break; }
				if (!merged) m_items.Add(si);
			}
		}

		public ISelectionItem[] Items
		{
			get { return (ISelectionItem[])m_items.ToArray(typeof(ISelectionItem)); }
		}

		/// <summary>
		/// The items' conditions on the attribute, named as a token (&amp;name&amp;) for the reader
		/// to resolve.
		/// </summary>
		public string[] GetConstraints(string attrName)
		{
			return GetConstraints(attrName, true);
		}

		/// <summary>
		/// The items' conditions, to be joined with OR; with fToken false the name is a column.
		/// </summary>
		public string[] GetConstraints(string name, bool fToken)
		{
			string identifier = fToken ? "&" + name + "&" : name;
			string[] result = new string[m_items.Count];
			for (int i = 0; i < m_items.Count; i++)
				result[i] = ((ISelectionItem)m_items[i]).GetConstraint(identifier);
			return result;
		}
	}

	/// <summary>
	/// One code or range of a selection.
	/// </summary>
	public class SelectionItem : ISelectionItem
	{
		private readonly bool m_isInteger;

		public SelectionItem(string from, string to, bool isInteger)
		{
			From = from;
			To = to;
			m_isInteger = isInteger;
		}

		public string From { get; private set; }
		public string To { get; private set; }

		private bool IsPattern { get { return From.IndexOfAny(new char[] { '*', '?' }) >= 0; } }

		public bool IsSingle()
		{
			return From == To;
		}

		private int Compare(string a, string b)
		{
			return m_isInteger ? long.Parse(a).CompareTo(long.Parse(b)) : string.CompareOrdinal(a, b);
		}

		public bool IsInRange(string code)
		{
			if (IsSingle()) return code == From;
			return (From.Length == 0 || Compare(code, From) >= 0) && (To.Length == 0 || Compare(code, To) <= 0);
		}

		/// <summary>
		/// Takes in a range that is the same single value or overlaps this one.
		/// </summary>
		public bool Merge(string from, string to)
		{
			if (to == null) to = To;
			if (IsPattern || from.IndexOfAny(new char[] { '*', '?' }) >= 0 || from.Length == 0 || to.Length == 0 || From.Length == 0 || To.Length == 0)
				return from == From && to == To;
			if (Compare(from, To) > 0 || Compare(to, From) < 0)
				return false;
			if (Compare(from, From) < 0) From = from;
			if (Compare(to, To) > 0) To = to;
			return true;
		}

		private string Literal(string code)
		{
			return m_isInteger ? code : "'" + code.Replace("'", "''") + "'";
		}

		public string GetConstraint(string identifier)
		{
			if (IsPattern)
				return identifier + " LIKE " + Literal(From);
			if (IsSingle())
				return identifier + "=" + Literal(From);
			if (From.Length == 0)
				return identifier + "<=" + Literal(To);
			if (To.Length == 0)
				return identifier + ">=" + Literal(From);
			return identifier + " BETWEEN " + Literal(From) + " AND " + Literal(To);
		}

		public string GetCode()
		{
			return IsSingle() ? From : From + ":" + To;
		}
	}
}
