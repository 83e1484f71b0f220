/*
 * COM-visible property types and the contract for a property definition: name, type, order, owner
 * class, and related class or enum. The bound aliases group the types into inclusive ranges that
 * callers test with >= and <=.
 */
using System;
using System.Data.OleDb;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	/// <summary>
	/// Public enumerated property types
	/// </summary>
	/// 
	[Guid("51F58C99-6B86-44d8-9A97-8573786F3A1F"), ComVisible(true)]
	public enum PropType
	{
		PropTypeUnknown = 0,
		PropTypeInteger = 1,
		PropTypeFloat = 2,
		PropTypeString = 3,

		PropTypeAggregate = 4,
		PropTypeAssociate = 5,

		PropTypeEnum = 6,

		/// <summary>
		/// The value types are 1 to 3, the reference types 4 to 5 and the enum type is only 6.
		/// Adding a type means moving these bounds, or range checks such as those in CIXXmlGen will
		/// misclassify it.
		/// </summary>
		PropTypeValueLower = PropTypeInteger,
		PropTypeValueUpper = PropTypeString,
		PropTypeRefLower = PropTypeAggregate,
		PropTypeRefUpper = PropTypeAssociate,
		PropTypeEnumLower = PropTypeEnum,
		PropTypeEnumUpper = PropTypeEnum,
		/// <summary>
		/// The full range 1 to 6 leaves out Unknown (0).
		/// </summary>
		PropTypeLower=PropTypeInteger,
		PropTypeUpper=PropTypeEnum
	}


	[Guid("5542FFAB-2DE7-40a1-BD7D-C6FFE9A0F53E"), ComVisible(true)]
	public interface IIXPropertyDef
	{
		#region Methods
		IIXPropertyDef	Clone();
		bool		IsEqual(IIXPropertyDef ipd);

		#endregion

		#region Fields 
		string		Name{		get; set; }
		string		Description{get;set;}
		int			ID{			get; set;}
		PropType	PropertyType {get; set;}
		int			SeqNo {		get; set; }

		IIXMetaClass OwnerMetaClass{		get; }
		/// <summary>
		/// Import sets the related class for reference types and the related enum for the enum
		/// type, and leaves the other one unset.
		/// </summary>
		IIXMetaClass RelatedMetaClass {	get; set; }
		IIXEnumType	RelatedEnumType {	get; set; }
		#endregion Fields

		#region Functions
		string		ReturnType {get;}
		string		ToString();
		bool		IsReference();
		bool		IsEnum();
		bool		IsValue();
		#endregion Functions

		#region SqlClient
		void	Save();
		void	Insert();
		void	Delete();
		void	DeleteDependentProperties();
		#endregion Sqlclient
	}
}
