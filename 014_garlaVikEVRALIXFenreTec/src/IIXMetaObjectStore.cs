/*
 * COM-visible contract for the object store. It loads objects, finds them by id, path or search
 * text, creates root and child objects, keeps names unique, and imports and exports whole
 * repositories or single branches.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	[ComVisible(true), Guid("3FDED54A-E9A4-4e1c-922A-176305DB0053")]
	public interface IIXMetaObjectStore
	{
		#region MetaObjects methods 

		#region Load]
		ICollection		GetObjects();
		#endregion Load

		#region Properties
		CIXMetaConnection	Connection {get;}
		IIXMetaClassStore	ClassStore {get;}
		/// <summary>
		/// CIXXmlGen uses this indexer to fetch objects by the ids that GetRootIds and the Add
		/// methods return.
		/// </summary>
		IIXMetaObject		this[int id] { get;}
		#endregion

		#region Import and  export methods
		void ExportBranch(IIXMetaObject imo, string access, string filename);
		void ImportBranch(IIXMetaObject imo, IIXPropertyDef ipdef, string access, string filename);
		void Import(string filename, string access, bool classes, bool enums, bool objects, bool overwrite, bool xl2005);
		void Export(string filename, string access, bool classes, bool enums, bool objects, bool xl2005);
		#endregion Import and export methods

		#region Finders and Queries
		IIXMetaObject	CreateMetaObject(int classid);
		IIXMetaObject	FindByPath(string path);
		IIXMetaObject	FindById(int id);
		int[]			GetRootIds();
		IIXMetaObject[]	GetRootObjects();
		int[]			GetAllIds(int classid);
		IIXMetaObject[]	GetClassObjects(int classid);
		IIXMetaObject[]	SearchIndex(string searchstring);
		IIXMetaObject[]	SearchDescription(string searchstring);
		#endregion Finders and Queries
		
		#region Maintenance Methods
		/// <summary>
		/// Both Add methods return the new object's id rather than the object, so callers read the
		/// object back through the indexer.
		/// </summary>
		int				AddChildObject(IIXMetaObject parent, int propdefid, string Name);
		int				AddRootObject(IIXMetaClass imc, string name);
		void			AddMetaObject(IIXMetaObject imo);
		void			RemoveMetaObject(int id);
		bool			ExistsRootName(string name);
		string			GetUniqueRootName(string newNamePrefix);
		void			MakeNameUnique(IIXMetaObject imo);
		#endregion Maintenance Methods

		#endregion MetaObjects methods

		bool Load();

		int ObjectCount{get;}
		string		MetaNamespace { get;}
		string		Prefix{get;}
		/// <summary>
		/// Used by Import when overwrite is set, before any objects are read.
		/// </summary>
		void	DeleteAllObjects();
		void	Clear();
	}
}
