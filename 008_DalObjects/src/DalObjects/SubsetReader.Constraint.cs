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
			string[] parts = Dimension.ResolveConditions(condition.Split(';'), name => TokenColumn(name, joinedCol));
			if (parts.Length == 0) return "";
			string cond = parts.Length == 1 ? parts[0] : "(" + string.Join(") AND (", parts) + ")";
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
