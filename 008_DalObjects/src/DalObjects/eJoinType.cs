namespace DalObjects
{
	/// <summary>
	/// class containing enumeration eJoinType
	/// </summary>
	public enum eJoinType 
	{ 
		/// <summary>
		/// The order gives the implicit values, so new members go at the end.
		/// </summary>
		jtBaseTable,
		jtStandardJoin,
		jtLeftOuterJoin,
		jtInnerJoin = jtStandardJoin,
		jtLeftJoin = jtLeftOuterJoin
	}
}
