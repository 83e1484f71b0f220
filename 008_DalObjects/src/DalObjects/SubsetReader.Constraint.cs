using System.Text.RegularExpressions;

namespace DalObjects
{
	public partial class SubsetReader
	{
		/// <summary>
		/// Makes each &amp;Attr&amp; token of the condition the attribute's column; a lookup attribute
		/// joins its dimension and gives the joined column (joinedCol, else its lookup attribute).
		/// Adds the result as a condition of this dimension and returns it, or "" when it was there.
		/// </summary>
		public string AddConstraintString(string condition, string joinedCol)
		{
			string resolved = Regex.Replace(condition, "&([^&]+)&", m => TokenColumn(m.Groups[1].Value, joinedCol));
			return m_query.AddCondition(m_cixdim.IX_ID, resolved) ? resolved : "";
		}

		/// <summary>
		/// The column DefineAttribute selects for the attribute; a joined column the looked-up
		/// dimension lacks falls back to the lookup attribute.
		/// </summary>
		private string TokenColumn(string name, string joinedCol)
		{
			Attribute attr = m_cixdim.FindAttribute(name);
			if (attr == null)
				throw new System.ArgumentException("Unknown attribute &" + name + "& in constraint");
			if (joinedCol != null && (attr.LookupRef == null || attr.LookupRef.FindAttribute(joinedCol) == null))
				joinedCol = null;
			return DefineAttribute(attr, joinedCol, null).Value;
		}
	}
}
