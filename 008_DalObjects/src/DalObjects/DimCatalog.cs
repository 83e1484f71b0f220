/*
 * Gathers the dimensions, facts and trees of one application folder into one hashtable. Each
 * object is stored under its name and also under its system identifier, custom identifier and
 * aliases, all pointing to the same Dimension, so Find accepts any of these keys. Count counts
 * only objects added under a new name, and the first such name also supplies the connect string.
 * The Init overloads attach the folder by path or id, then walk its three lists in turn.
 */
using System;
using System.Collections;
using garlaVik.EVRALIX.FenreTec;
using System.Runtime.InteropServices;

namespace DalObjects {
	[ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), GuidAttribute("FBE301A9-25D9-45e6-8BF2-32D44384D4CB")] 
	public class DimCatalog {
        public DimCatalog() {}
		public DimCatalog(IIXMetaObjectStore ios) {
			Init(ios, "Dimensions");
		}
        public DimCatalog(IIXMetaObjectStore ios, string path) {
			Init(ios, path, false);
		}
        public DimCatalog(IIXMetaObjectStore ios, string path, bool fPrintInfo) {
			Init(ios, path, fPrintInfo);
		}
        public bool Init(IIXMetaObjectStore ios, string path) {
			return Init(ios, path, false);
		}
        public bool Init(IIXMetaObjectStore ios, string path, bool fPrintInfo) {
			CIXApplication app = new CIXApplication(ios);
			// Returns false, reading no lists, when the folder cannot be attached.
			return app.Attach(path) && Init(app, fPrintInfo);
		}

        public bool Init(IIXMetaObjectStore ios, int id) {
			return Init(ios, id, false);
		}
        public bool Init(IIXMetaObjectStore ios, int id, bool fPrintInfo) {
			CIXApplication app = new CIXApplication(ios);
			return app.Attach(id) && Init(app, fPrintInfo);
		}

        public bool Init(CIXApplication folder) {
			return Init(folder, false);
		}
        public bool Init(CIXApplication folder, bool fPrintInfo) {
			if (folder == null)
				return false;
			string path = folder.IX_Path;
			if (fPrintInfo) 
				Console.WriteLine("Dimensions in '{0}':", path);
			int[] idTab = folder.Dimensions;
			// Dimensions, facts and trees are added in that order, so on a name clash the earlier
			// list wins.
			for (int i=0; i<idTab.Length; i++) {
				AddDimension(folder.MetaObjectStore, idTab[i], fPrintInfo);
			}
			if (fPrintInfo) 
				Console.WriteLine("Facts in '{0}':", path);
			idTab = folder.Facts;
			for (int i=0; i<idTab.Length; i++) {
				AddDimension(folder.MetaObjectStore, idTab[i], fPrintInfo);
			}
			if (fPrintInfo) 
				Console.WriteLine("Trees in '{0}':", path);
			idTab = folder.Trees;
			for (int i=0; i<idTab.Length; i++) {
				AddDimension(folder.MetaObjectStore, idTab[i], fPrintInfo);
			}
			return true;
        }

        private bool AddDimension(IIXMetaObjectStore ios, int idDim, bool fPrintInfo) {
			Dimension dim = new Dimension(ios);
			dim.Attach(idDim);
			// An object whose name is already a key is skipped and not counted. Names, identifiers
			// and aliases share one key space, so a key already taken is never overwritten.
			if (m_dimHash.ContainsKey(dim.IX_Name))
				return false;
            m_dimHash.Add(dim.IX_Name, dim);
			if (m_cntUnique == 0)
				m_strFirstKey = dim.IX_Name;
			// This line prints whether or not fPrintInfo is set.
			Console.WriteLine("DimaCatalog.AddDimension {0}", dim.IX_Name);
			m_cntUnique++;
            if (!m_dimHash.ContainsKey(dim.SystemIdentifier))
				m_dimHash.Add(dim.SystemIdentifier, dim);
            if (!m_dimHash.ContainsKey(dim.CustomIdentifier))
				m_dimHash.Add(dim.CustomIdentifier, dim);
            // Any exception while splitting aliases, such as from a null Alias, is swallowed; the
            // dimension stays registered under its other keys.
            try {
				foreach (string n in dim.Alias.Split(','))		// "n" for "nickname"
					if (n.Length > 0 && !m_dimHash.ContainsKey(n))
						m_dimHash.Add(n, dim);
            } catch { }
			if (fPrintInfo) {
				Console.WriteLine("{1}(ID: {0})", dim.SystemIdentifier, dim.IX_Name);
				Console.WriteLine("- ID="+(dim.IdColumnRef == null ? "*not set*" : dim.IdColumnRef.IX_Path));
				Console.WriteLine("- Default="+(dim.Default == null ? "*not set*" : dim.Default.ColumnRef.IX_Path));
				Console.WriteLine("- Sort="+(dim.DefaultSortAttr == null ? "*not set*" : dim.DefaultSortAttr.ColumnRef.IX_Path));
				foreach (Attribute a in dim.AttributeList) {
					Console.WriteLine("    {0}: {1}, Lookup {2}, {3}", a.IX_Name, a.ColumnType.ToString(), a.LookupTableName.Length == 0 ? "<none>" : a.LookupTableName, a.Nulls ? "nullable" : "can't contain null");
				}
			}
			return true;
		}

        public int Count {
			get { return m_cntUnique; }
		}

        public Dimension Find(string name) {
			// An unknown key returns null.
			return (Dimension)m_dimHash[name];
		}

		/// <summary>
		/// Empty when nothing was added; otherwise taken from the first dimension added.
		/// </summary>
		internal string ConnectString { get { return m_cntUnique == 0 ? "" : new DataReader(Find(m_strFirstKey)).ConnectString; } }

		private Hashtable m_dimHash = new Hashtable();
		private int m_cntUnique = 0;
		private string m_strFirstKey;
    }
}
