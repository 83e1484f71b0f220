/*
 * COM-visible storage kinds for an enum type: none (0), integer (1) or byte (2).
 */
using System;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	#region enumtype enum class
	[Guid("153DFB55-401A-4320-AEE3-762AB7A3B550"), ComVisible(true)]
	public enum	EnumType 
	{
		EnumTypeNone=0,
		EnumTypeInteger=1,
		EnumTypeByte=2
	};
	#endregion

}
