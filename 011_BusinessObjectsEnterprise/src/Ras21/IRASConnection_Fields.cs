namespace BusinessObjects.Enterprise.Ras21
{
	/// <summary>
	/// Summary description for IRASConnectionFields.
	/// </summary>
	public struct IRASConnection_Fields
	{
		/// <summary>
		/// Protocol version numbers: major times 100 plus minor times 10, so 9.5 is 950.
		/// </summary>
		public static readonly int  VERSION_9_5 = 950;
		public static readonly int  VERSION_9 = 900;
		public static readonly int  VERSION_8_5 = 850;		
	}
}
