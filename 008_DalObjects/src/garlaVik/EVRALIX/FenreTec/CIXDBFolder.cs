/*
 * Wraps a DBFolder meta object and returns the ids its Databases property refers to. The property
 * id is resolved into a static field by the store constructor or Init, and the latest call sets it
 * for all instances.
 */
using System;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("a656b3c2-044d-4cd8-ae49-3ea58e972500")]
	[ComVisible(true)]
	public class CIXDBFolder:CIXMetaBase
	{
		private static int p_Databases;

		public CIXDBFolder(IIXMetaObjectStore ios):base(ios, "DBFolder")
		{
			p_Databases = GetPropertyId("Databases");
		}

		public CIXDBFolder(){}

		public virtual int[] Databases
		{
			get
			{
				return m_imo.GetRefIds(p_Databases);
			}
		}
	
		public virtual void Init(IIXMetaObjectStore ios)
		{
			base.Init(ios, "DBFolder");
			p_Databases = GetPropertyId("Databases");
		}
	}
}
