namespace DalObjects
{
	/// <summary>
	/// Interface for the Selection Item class
	/// </summary>
	public interface ISelectionItem
	{
		/// <summary>
		/// Returns true if the code fits within the SelectionItem's boundaries.  This function is
		/// used when caching.
		/// </summary>
		/// <param name="code">Code to check</param>
		/// <returns>True if it's in the range, false otherwise</returns>
		bool IsInRange( string code );

		/// <summary>
		/// Returns true if this is a single value or an interval
		/// </summary>
		bool IsSingle();

		/// <summary>
		/// Merges the contents of this object with the ISelectionItem
		/// passed, assuming it references the same single value 
		/// or overlaps the same interval.
		/// </summary>
		/// <param name="from">A new 'from' value</param>
		/// <param name="to">A new 'to' value.  Pass null for no change.</param>
		/// <returns>False if the interval is different, true otherwise.</returns>
		bool Merge( string from, string to );

		/// <summary>
		/// Returns a SQL query that can be used for matching data in a table 
		/// to a selection where the column name for the selection is identifier
		/// </summary>
		/// <param name="identifier">Column name for the selection</param>
		/// <returns>The SQL constraint</returns>
		string GetConstraint( string identifier );

		/// <summary>
		/// Returns the code contained by this interval (useful for building paths and specifications)
		/// </summary>
		string GetCode();

	}
	
	/// <summary>
	/// An enumerated type that specifies how to evaluate a selection
	/// attribute
	/// </summary>
	public enum SelAttrType
	{
		/// <summary>
		/// The order gives the implicit values 0 to 5, so inserting a member shifts every later
		/// value.
		/// </summary>
		saDefault,
		saPartConst,
		saPartNumeric,
		saPartDate,
		saPartString,
		saExpr,
		// The names a defined attribute's type goes by.
		saNumeric = saPartNumeric,
		saDate = saPartDate,
		saString = saPartString
	}
}
