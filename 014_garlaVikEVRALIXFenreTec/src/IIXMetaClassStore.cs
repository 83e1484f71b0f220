/*
 * COM-visible registry of class definitions and enum types, which can be looked up by id or by
 * name and are tied to one connection. It also supplies the namespace and prefix used for XML,
 * counts, code generation and import and export.
 */
using System;
using System.Data.OleDb;
using System.Runtime.InteropServices;
namespace garlaVik.EVRALIX.FenreTec
{
	[Guid("403E02BB-189E-4e8c-B073-8AD303C9B5AE"), ComVisible(true)]
	public interface IIXMetaClassStore
	{
		/// <summary>
		/// CIXXmlGen treats a null result from the id indexer as an unknown class.
		/// </summary>
		IIXMetaClass this[int id] {get;}
		IIXMetaClass this[string name] {get;}

		#region MetaClass methods 
		bool			ExistsMetaClass(string name);
		IIXMetaClass	FindMetaClass(string name);
		string			GetUniqueMetaClassName();
		IIXMetaClass		CreateMetaClass();
		IIXPropertyDef	CreatePropertyDef(IIXMetaClass imc);
		void			AddMetaClass(IIXMetaClass imc);
		void			RemoveMetaClass(IIXMetaClass imc);
		/// <summary>
		/// Import creates root objects only for classes that pass this check.
		/// </summary>
		bool			IsRootMetaClass(IIXMetaClass imc);
		IIXMetaClass[]	GetMetaClasses();
		IIXMetaClass[]	GetRootMetaClasses();
		#endregion Class methods

		#region EnumTypes methods
		IIXEnumType[]	GetEnumTypes();
		IIXEnumType		GetEnumType(int id);
		/// <summary>
		/// Name lookup is used by enum import to replace an existing type; id lookup resolves enum
		/// properties.
		/// </summary>
		IIXEnumType		GetEnumType(string name);
		int				GetEnumValue(string enumName, string valueName);
		IIXEnumType		CreateEnumType();
		void			AddEnumType(IIXEnumType ied);
		void			RemoveEnumType(IIXEnumType ied);
		bool			ExistsEnumType(string name);
		string			GetUniqueEnumTypeName();
		#endregion EnumTypes methods

		#region Properties
		bool		Load();
		void		GenerateCode(string filename, string xmlfilename);
		/// <summary>
		/// CIXXmlGen qualifies every element and attribute it writes and reads with these two
		/// values.
		/// </summary>
		string		MetaNamespace { get;}
		string		Prefix{get;}
		CIXMetaConnection	Connection{get;}
		int			ClassCount{get;}
		int			EnumCount{get;}
		#endregion Properties

		#region Stand-Alone methods
		/// <summary>
		/// Name-based variants that take plain strings and types instead of interface objects and
		/// report a bool.
		/// </summary>
		bool	AddMetaClass(string classname);
		bool	AddPropertyDef(string classname, string propname, PropType ptype);
		bool	AddPropertyDef(string classname, string propname, PropType ptype, string relatedType);
		bool	AddEnumType(string enumname, EnumType etype);
		bool	AddEnumValue(string enumname, string valuename, int value);
		bool	RemoveMetaClass(string classname);
		bool	RemovePropertyDef(string classname, string propname);
		bool	RemoveEnumType(string enumname);
		#endregion Stand-alone methods

		#region Import & Export 
		void Export(string filename, bool classes, bool enums, bool xlr2005);
		void Import(string filename, bool classes, bool enums, bool overwrite, bool xlr2005);
		#endregion Import & Export 

		#region InfoServer Methods
		void DeleteAllEnumsAndClasses();
		#endregion InfoServer Methods
		
		void Clear();
	}
}
