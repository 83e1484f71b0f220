/*
 * Wraps a Table meta object and returns the ids its Columns property refers to. The property id is
 * resolved into a static, instance-shared field by the store constructor or Init.
 */
using System;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("a656b3c2-044d-4cd8-ae49-3ea58e9724fa")]
	[ComVisible(true)]
	public class CIXTable:CIXMetaBase
	{
		private static int p_Columns;

		public CIXTable(IIXMetaObjectStore ios):base(ios, "Table")
		{
			p_Columns = GetPropertyId("Columns");
		}

		public CIXTable(){}

		public virtual int[] Columns
		{
			get
			{
				return m_imo.GetRefIds(p_Columns);
			}
		}
	
		public virtual void Init(IIXMetaObjectStore ios)
		{
			base.Init(ios, "Table");
			p_Columns = GetPropertyId("Columns");
		}
	}
}
