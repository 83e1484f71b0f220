/*
 * COM-visible data type codes: Void is 0, the others 1 to 7, and DateTime jumps to 10, leaving 8
 * and 9 unused.
 */
using System;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	/// <summary>
	/// Summary description for EIXDataType.
	/// </summary>
	[Guid("a656b3c2-044d-4cd8-ae49-3ea58e9724f9")]
	[ComVisible(true)]
	public enum EIXDataType 
	{ 
		Binary = 3, 
		Char = 1, 
		DateTime = 10, 
		Double = 7, 
		Float = 6, 
		Int = 5, 
		VarBinary = 4, 
		VarChar = 2,
		Void = 0,
	}
}
