/*
 * COM-visible contract for a class definition: an id, name and description plus a set of property
 * definitions that can be found by id or by name, with counts, queries and persistence.
 */
using System;
using System.Data.OleDb;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	[ComVisible(true), Guid("238C5AD3-745E-4af0-8EFF-8D9F094AB294")]
	public interface IIXMetaClass
	{
		IIXMetaClass Clone();

		#region Indexers and finders 
		IIXPropertyDef this[int id] {get;}
		IIXPropertyDef this[string name] {get;}
		Guid GUID{get;}
		IIXPropertyDef FindById(int id);
		IIXPropertyDef FindByName(string name);
		#endregion Indexers

		bool IsEqual(IIXMetaClass imc);
		#region Attribute Setters
		int		ID{get; set;}
		string	Name{get; set;}
		string	Description{get; set;}
		#endregion Attribute Setters	

		#region Attribute Getters
		int				PropertyCount { get;}
		int				AggregateCount { get;}
		int				AssociateCount { get; }
		CIXMetaConnection	Connection { get;}
		#endregion Attribute Getters

		#region Property Queries
		bool			IsLeaf();
		/// <summary>
		/// Takes an inclusive PropType range; CIXXmlGen passes Integer to Enum to get all defined
		/// types.
		/// </summary>
		IIXPropertyDef[]	GetPropertyDefs	(PropType ptlower,PropType ptupper);
		#endregion Propert Queries

		#region Property Defs Maintenance
		void		LoadPropertyDef(IIXPropertyDef ipdef);
		/// <summary>
		/// CIXXmlGen calls AddPropertyDef for definitions new to the class and Save on the
		/// definitions that already exist.
		/// </summary>
		void		AddPropertyDef(IIXPropertyDef ipdef);
		void		RemovePropertyDef(IIXPropertyDef ipdef);
		bool		ExistsPropertyDef(string name);
		string		GetUniquePropertyDefName();
		#endregion Property Defs

		IIXMetaClass[]	GetRelatedMetaClasses(PropType pt);
		IIXPropertyDef	GetAggregatePropertyDef(IIXMetaClass imc);
		bool			AllowAssociate(IIXMetaClass imc);

		#region SqlClient Functions 
		string ToString();
		void	Save();
		void	Insert();
		void	Delete();
		void	RefreshPropDefs() ;
		#endregion

	}
}
