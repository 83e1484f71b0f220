/*
 * COM-visible contract for one object of a class, placed in a tree through its parent, the parent
 * property and a path. It gives access to its properties by id or by name, to outgoing and
 * incoming references, locking, access checks, XML import and export, and persistence.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
 
namespace garlaVik.EVRALIX.FenreTec
{
	[ComVisible(true), Guid("86F0D6BC-B1E0-4e76-B6AD-57E7B6F20FB5")]
	public interface IIXMetaObject
	{
		#region Indexers and Finders
		IIXMetaProperty this[int id] {get;}
		IIXMetaProperty this[string name] {get;}
		IIXMetaProperty FindPropertyByDefId(int propdefid);
		#endregion Indexers and Finders


		#region Attribute Setters/Getters
		string			MetaNamespace { get;}
		string			Prefix{get;}
		string			Name{get; set;}
		string			Description{get; set;}
		int				ID{get; set;}
		string			Title { get;}
		IIXMetaClass		MetaClass{get;}
		string			SearchString { get; set;}
		/// <summary>
		/// CIXXmlGen takes the text before the last "/" as the parent object's path.
		/// </summary>
		string			Path{get; }
		IIXMetaObject		Parent{get;}
		IIXPropertyDef	ParentProperty{get;}
		DateTime		Created {get;set;}
		string			Access {get;set;}
		#endregion Attribute Setters/Getters

		#region Property Queries
		IIXMetaProperty[]	GetProperties();

		#endregion Property Queries

		#region Reference Queries
		int[]				GetRefIds(int propdefid);
		IIXMetaObject[]		GetHierarchy();
		int[]				GetInRefIds();
		IIXMetaObject[]		GetInRefObjects();
		void				SetProperty(IIXMetaProperty imp);
		void	AddInRelation(IIXPropertyDef ipdef, IIXMetaObject ofrom);
		void	RemoveInRelation(IIXPropertyDef ipdef, IIXMetaObject ofrom);
		#endregion Reference Queries

		#region References Maintenance
		/// <summary>
		/// References are kept per property definition and addressed by sequence number.
		/// </summary>
		void				LoadRef(int propdefid, IIXMetaObject oto, int seqno);
		void				AddRef(int propdefid, IIXMetaObject oto, int seqno);
		void				RemoveRef(int propdefid, int seqno);
		IIXMetaObject[]		GetOutRefs(PropType pt);
		#endregion References Maintenance

		#region Locking
		bool	Lock();
		void	Unlock();
		#endregion Locking

		#region Utility functions
		bool		IsRoot();
		bool		MatchIndex(string s);
		bool		MatchDescription(string s);
		IIXMetaObject	FindByPath(string path);
		bool		ExistsChildName(string name);
		string		GetUniqueChildName(IIXMetaClass imc);
		string		MakeSiblingName(string newName);
		string		ToString();
		/// <summary>
		/// Checks the object against an access string, the same kind of string that the import and
		/// export methods take.
		/// </summary>
		bool		Accepts(string access);
		#endregion

		#region Import & Export 
		/// <summary>
		/// CIXXmlGen always passes true for aggregate, so contained children are written with the
		/// object.
		/// </summary>
		void		WriteXml(XmlTextWriter wr, bool aggregate, string access);
		void		ImportBranch(XmlElement xelt, string access);
		/// <summary>
		/// CIXXmlGen calls this after ImportBranch on the same element, so the objects exist before
		/// references are read.
		/// </summary>
		void		ImportAssociations(XmlElement xelt, string access);
		#endregion Import & Export 


		#region SqlClient Functions
		void			Save();
		int[]  			Delete();
		CIXMetaConnection	Connection{get;}
		#endregion
	}
}
