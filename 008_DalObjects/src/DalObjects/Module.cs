/*
 * Reads a module's metadata, attached by id to an object store. ColNames attaches each of the
 * module's attribute ids as an Attribute from the same store and keeps the column names of one
 * attribute type. Measures and foreign-key attributes are read this way. ViewNames splits the
 * Views list.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using garlaVik.EVRALIX.FenreTec;

namespace DalObjects
{
	/// <summary>
	/// A module of an application: its attributes and the reporting views that hold its data.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("3C0B1E42-6F1D-4B0A-9D55-2E7A4C1F8B61")]
	public class Module : CIXModule
	{
		public Module()
		{
		}

		public Module(IIXMetaObjectStore ios, int id) : base(ios)
		{
			Attach(id);
		}

		/// <summary>
		/// Rebuilt from the store on every property read; nothing is cached.
		/// </summary>
		private StringCollection ColNames(EIXAttrType type)
		{
			StringCollection names = new StringCollection();
			foreach (int attrId in Attributes)
			{
				Attribute attr = new Attribute(m_ios);
				attr.Attach(attrId);
				if (attr.Type == type)
					names.Add(attr.ColumnName);
			}
			return names;
		}

		public StringCollection MeasureColNames
		{
			get { return ColNames(EIXAttrType.Measure); }
		}

		public StringCollection DimensionColNames
		{
			get { return ColNames(EIXAttrType.Foreign); }
		}

		/// <summary>
		/// The comma-separated Views, each trimmed.
		/// </summary>
		public string[] ViewNames
		{
			get
			{
				ArrayList names = new ArrayList();
				// Null Views gives an empty array; "a, ,b" gives {"a","b"}.
				foreach (string name in (Views ?? "").Split(','))
					if (name.Trim().Length > 0)
						names.Add(name.Trim());
				return (string[])names.ToArray(typeof(string));
			}
		}
	}
}
