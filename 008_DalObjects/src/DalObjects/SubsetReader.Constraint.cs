using System.Collections;
using System.Text.RegularExpressions;

namespace DalObjects
{
	public partial class SubsetReader
	{
		/// <summary>
		/// Makes each &amp;Attr&amp; token of the condition the attribute's column; a lookup attribute
		/// joins its dimension and gives the joined column (joinedCol, else its lookup attribute).
		/// A list of conditions split by ';' is joined with AND, and a part naming an attribute this
		/// dimension lacks is left out, as Dimension.GetConstraint does with the global constraint.
		/// Adds the result as a condition of this dimension and returns it, or "" when it was there.
		/// </summary>
		public string AddConstraintString(string condition, string joinedCol)
		{
			ArrayList parts = new ArrayList();
			foreach (string part in condition.Split(';'))
			{
				bool known = part.Trim().Length > 0;
				string resolved = Regex.Replace(part, "&([^&]+)&", m =>
				{
					string col = TokenColumn(m.Groups[1].Value, joinedCol);
					known &= col != null;
					return col ?? m.Value;
				});
				if (known) parts.Add(resolved);
			}
			if (parts.Count == 0) return "";
			string cond = parts.Count == 1 ? (string)parts[0] : "(" + string.Join(") AND (", (string[])parts.ToArray(typeof(string))) + ")";
			return m_query.AddCondition(m_cixdim.IX_ID, cond) ? cond : "";
		}

		/// <summary>
		/// The column DefineAttribute selects for the attribute, null when the dimension lacks it;
		/// a joined column the looked-up dimension lacks falls back to the lookup attribute.
		/// </summary>
		private string TokenColumn(string name, string joinedCol)
		{
			Attribute attr = m_cixdim.FindAttribute(name);
			if (attr == null)
				return null;
			if (joinedCol != null && (attr.LookupRef == null || attr.LookupRef.FindAttribute(joinedCol) == null))
				joinedCol = null;
			return DefineAttribute(attr, joinedCol, null).Value;
		}
	}
}
