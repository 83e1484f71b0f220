using System;
using System.Runtime.InteropServices;

namespace DalObjects
{
	/// <summary>
	/// class containing enumeration trType
	/// </summary>
	[Guid("DD9DBB81-5703-4466-961E-971B597B6E27")]
	[ComVisible(true)]
	public enum trType 
	{ 
		/// <summary>
		/// The member values are implicit but visible to COM, so existing members must keep their
		/// order.
		/// </summary>
		trtFlat, 
		trtNested,
		trtFlatWithoutLookup
	}
}
