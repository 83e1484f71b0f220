namespace DalObjects
{
	/// <summary>
	/// the enumeration for IFS fact types
	/// </summary>
	internal enum IFSFactType
	{
		/// <summary>
		/// None means the row is neither a budget nor a customer invoice.
		/// </summary>
		None,
		No = None,
		Budget,
		CusInvoice
	}
}
