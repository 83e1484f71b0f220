/*
 * Extends CIXApplication with ModuleList, which turns the application's module reference IDs into
 * Module objects built from the same store.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace DalObjects
{
	/// <summary>
	/// Auto generated instance of the XML-R fenreTec Application.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("8E7B50C6-9B52-4612-851D-4DB811934618")]
	public class Application: garlaVik.EVRALIX.FenreTec.CIXApplication
	{
		#region Constructors

		public Application()
		{
		}
		public Application(garlaVik.EVRALIX.FenreTec.IIXMetaObjectStore ios):base(ios)
		{
		}
		/// <summary>
		/// Attaches right after the base constructor, so the instance is bound to a stored object
		/// when it returns.
		/// </summary>
		public Application(garlaVik.EVRALIX.FenreTec.IIXMetaObjectStore ios, string path):base(ios)
		{
			Attach(path);
		}
		public Application(garlaVik.EVRALIX.FenreTec.IIXMetaObjectStore ios, int id):base(ios)
		{
			Attach(id);
		}

		#endregion

		#region Properties
		public Module[] ModuleList
		{
			get
			{
				ArrayList moduleList = new ArrayList();

				Module module;
				// Each read creates a new Module for each ID. With no module references the result
				// is an empty array.
				foreach (int i in Modules)
				{
					module = new Module(this.m_ios, i);
					moduleList.Add(module);
				}
				return (Module[])moduleList.ToArray(Type.GetType("DalObjects.Module"));

			}
		}
		#endregion
	}
}
