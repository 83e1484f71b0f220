namespace SAP.Reporting
{
	/// <summary>
	/// The IObjectContainer interface defines the methods that OM/ORD provider and
    /// sub-components can call to inform the parent of various events such as a
    /// particular property is changing.
    /// </summary>
	public interface IObjectContainer
	{
		/// <summary>
		/// newValue carries the value about to be assigned to propertyName.
		/// </summary>
		void PropertyChanging(object obj, string propertyName, object newValue);
		void RemoveObject(object obj);
	}
}
