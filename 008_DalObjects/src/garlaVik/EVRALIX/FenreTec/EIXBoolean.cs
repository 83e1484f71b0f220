/*
 * COM-visible two-valued enumeration with False as 0 and True as 1.
 */
using System;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	/// <summary>
	/// EIXBoolean
	/// </summary>
	[Guid("a656b3c2-044d-4cd8-ae49-3ea58e9724f3")]
	[ComVisible(true)]
	public enum EIXBoolean 
	{ 
		False = 0, 
		True = 1, 
	}
}
