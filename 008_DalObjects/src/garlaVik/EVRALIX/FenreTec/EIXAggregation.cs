/*
 * COM-visible aggregation choices; members are listed out of numeric order, with aggrDefault as 0.
 */
using System;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	/// <summary>
	/// EIXAggregation
	/// </summary>
	[Guid("a656b3c2-044d-4cd8-ae49-3ea58e9724fd")]
	[ComVisible(true)]
	public enum EIXAggregation 
	{
		aggrAverage = 3, 
		aggrDefault = 0, 
		aggrMax = 2,
		aggrMin = 1, 
	}
}
