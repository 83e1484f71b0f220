using System;
using System.Runtime.InteropServices;
using IDictionary=System.Collections.IDictionary;

using garlaVik.EVRALIX.FenreTec;
using XLR;

namespace DalObjects
{
	#region CoClass

	/// <summary>
	/// a IX_Table definition contains the name of the table,
	/// the owner, the name of the role and the access details
	/// </summary>
	///
	[Guid("3C116B72-5E5F-4523-A835-1E8B778465C3"),
		ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class Table : CIXTable
	{
		public Table (IIXMetaObjectStore ios) : base (ios)
		{}

		public Table (IIXMetaObjectStore ios, string path) : base (ios)
		{
			Attach(path);
		}

		public Table (IIXMetaObjectStore ios, int id) : base (ios)
		{
			Attach(id);
		}

		/// <summary>
		/// return the reference to the database object
		/// </summary>
		/// <returns></returns>
		public CIXDatabase DatabaseRef
		{
			// Each read builds a new CIXDatabase attached to this table's parent ID, so callers
			// get a separate object every time rather than a shared one.
			get
			{
				CIXDatabase d = new CIXDatabase (m_ios);
				d.Attach(IX_Parent.ID);

				return d;
			}
		}
	}

	#endregion
}
