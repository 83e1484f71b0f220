/*
 * Collects the store's root objects whose meta class is named "Application", attaches a new
 * CIXApplication to each by ID, and serves them by position, by name or as a name list. Every
 * lookup reads only the list that Init fills, so an instance made with the parameterless
 * constructor stays empty until Init runs.
 */
using System;
using System.Collections;
using garlaVik.EVRALIX.FenreTec;

namespace DalObjects
{
	public class AppCatalog
	{
		/// <summary>
		/// Filled in store root order. Init only appends, so calling it twice lists each
		/// application twice.
		/// </summary>
		private ArrayList m_appList = new ArrayList();
	
		public AppCatalog()
		{
		}

		public AppCatalog(garlaVik.EVRALIX.FenreTec.IIXMetaObjectStore ios)
		{
			Init(ios);
		}

		public void Init(garlaVik.EVRALIX.FenreTec.IIXMetaObjectStore ios)
		{
			garlaVik.EVRALIX.FenreTec.CIXMetaObject cxmRoot;
			garlaVik.EVRALIX.FenreTec.CIXApplication cxApp;
			IIXMetaObject[] icols;

			// Fetch all instances of App in the server
			icols = ios.GetRootObjects();
			foreach (IIXMetaObject iCol in icols)
			{
				cxmRoot = (garlaVik.EVRALIX.FenreTec.CIXMetaObject)iCol;
				if (cxmRoot.MetaClass.Name.Equals("Application"))
				{
					cxApp = new garlaVik.EVRALIX.FenreTec.CIXApplication(ios);
					cxApp.Attach(cxmRoot.ID);
					m_appList.Add(cxApp);
				}
			}
		}
		public int Count
		{
			get {return m_appList.Count;}
		}
		public garlaVik.EVRALIX.FenreTec.CIXApplication FindByName(string name)
		{
			foreach (garlaVik.EVRALIX.FenreTec.CIXApplication cxApp in m_appList)
			{
				if (cxApp.IX_Name.CompareTo(name) == 0)	// name found
				{
					return cxApp;
				}
			}
			// Nothing found with that name
			return null;
		}
		public garlaVik.EVRALIX.FenreTec.CIXApplication this[int idx]
		{
			get 
			{
				// An out-of-range index such as -1 or Count returns null instead of throwing.
				if (idx >= 0 && idx < Count)
					return (garlaVik.EVRALIX.FenreTec.CIXApplication) m_appList[idx];
				return null;
			} 
		}

		public String[] GetNames()
		{
			String[] ns = new string[Count];
			int x = 0;
			foreach (garlaVik.EVRALIX.FenreTec.CIXApplication cxApp in m_appList)
			{
				ns[x++] = cxApp.IX_Name;
			}

			return ns;
		}
	}
}
