/*
 * COM-visible interface that exposes, read-only, the enum type used by an enumerated property.
 */
using System;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	[ComVisible(true), Guid("A77D9E86-7055-4cfb-B1EF-0BD2FEAD3416")]
	public interface IIXEnumProperty
	{
		#region Properties
			IIXEnumType	EnumType{ get;}
		#endregion
	}
}
