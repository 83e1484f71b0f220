/*
 * COM-visible format values: dat members use 100 to 102, per members 1 to 8, and none is 0.
 */
using System;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	/// <summary>
	/// EIXAttrFormat
	/// </summary>
	[Guid("a656b3c2-044d-4cd8-ae49-3ea58e9724fb")]
	[ComVisible(true)]
	public enum EIXAttrFormat 
	{ 
		datMMDDYY = 100, 
		datDDMMYY = 101, 
		datYYMMDD = 102,
		none = 0, 
		perPPPYY = 4, 
		perPPPYYYY = 8, 
		perPPYY = 3, 
		perPPYYYY = 7, 
		perYYPP = 1, 
		perYYPPP = 2, 
		perYYYYPP = 5, 
		perYYYYPPP = 6, 
	}
}
