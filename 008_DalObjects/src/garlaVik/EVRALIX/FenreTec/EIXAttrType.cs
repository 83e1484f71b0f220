/*
 * COM-visible attribute kinds numbered 0 to 9 with no gaps or repeats; Id is 0, members listed out
 * of order.
 */
using System;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	/// <summary>
	/// EIXAttrType
	/// </summary>
	[Guid("a656b3c2-044d-4cd8-ae49-3ea58e9724f1")]
	[ComVisible(true)]
	public enum EIXAttrType 
	{ 
		Code = 1, 
		Foreign = 3, 
		Group = 9, 
		Id = 0,
		Measure = 4,
		Name = 5, 
		Other = 2, 
		PeriodEnd = 8, 
		PeriodStart = 7, 
		Remote = 6, 
	}
}
