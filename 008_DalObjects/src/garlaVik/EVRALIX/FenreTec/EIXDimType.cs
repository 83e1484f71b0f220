/*
 * COM-visible dimension kinds numbered 0 to 4, Other being 0, listed out of order.
 */
using System;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	/// <summary>
	/// EIXDimType
	/// </summary>
	[Guid("a656b3c2-044d-4cd8-ae49-3ea58e9724f5")]
	[ComVisible(true)]
	public enum EIXDimType 
	{ 
		Account = 2, 
		Entity = 4, 
		Fact = 3, 
		Other = 0, 
		Period = 1, 
	}
}
