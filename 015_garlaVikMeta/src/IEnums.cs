using System;
using System.Runtime.InteropServices;

namespace garlaVik.Meta
{
	#region nested types defined within class MultiDimSchema.MetaStore.MetaRepository

	/// <summary>
	/// The Lower/Upper members bound ranges rather than naming types: values 1-3, references 4-5,
	/// enum 6, all 1-6. They share values with real members, so ToString may return either name.
	/// </summary>
	public enum PropType
	{
		PropTypeUnknown = 0,
		PropTypeInteger = 1,
		PropTypeFloat = 2,
		PropTypeString = 3,
		PropTypeAggregate = 4,
		PropTypeAssociate = 5,
		PropTypeEnum = 6,
		PropTypeValueLower = 1,
		PropTypeValueUpper = 3,
		PropTypeRefLower = 4,
		PropTypeRefUpper = 5,
		PropTypeEnumLower = 6,
		PropTypeEnumUpper = 6,
		PropTypeLower = 1,
		PropTypeUpper = 6
	}

	public enum EnumType
	{
		EnumTypeNone = 0,
		EnumTypeInteger = 1,
		EnumTypeByte = 2
	}

	/// <summary>
	/// Bits 2, 4 and 8 are object categories, and 1 is Enums. 256 and 512 select the meta kind.
	/// AllObjects 14 = 2|4|8; Complete 15 adds Enums; DBSchema 271 = 256|15; ClassObjects 527 =
	/// 512|15. Classes and StandardMeta are 0, so a flag test cannot detect them. Undefined (-1)
	/// has every bit set and is used only as a sentinel.
	/// </summary>
	[FlagsAttribute]
	public enum RepositoryContents
	{
		Undefined = -1,
		Classes = 0,
		Enums = 1,
		SystemObjects = 2,
		PartnerObjects = 4,
		CustomerObjects = 8,
		StandardMeta = 0,
		DBSchemaMeta = 256,
		ClassObjectsMeta = 512,
		AllObjects = 14,
		Complete = 15,
		Standard = 15,
		DBSchema = 271,
		ClassObjects = 527
	}

	public enum Authorization
	{
		authNone = 0,
		authSystem = 1,
		authPartner = 2,
		authCustomer = 3
	}
	#endregion

	/// <summary>
	/// Values follow element nesting: each collection state is followed by its item state.
	/// </summary>
	internal enum LoadState
	{
		Initial = 0,
		MetaRepository = 1,
		Notes = 2,
		Note = 3,
		EnumTypes = 4,
		EnumType = 5,
		ClassDefs = 6,
		ClassDef = 7,
		MetaObjects = 8,
		MetaObject = 9
	}

	#region nested types defined within class MultiDimSchema.MetaStore.EXtendedAttr
	/// <summary>
	/// Values of EIX_ATTR_TYPE enum
	/// </summary>
	public enum EIXAttrType
	{
		Id = 0,
		Code = 1,
		Other = 2,
		Foreign = 3,
		Measure = 4,
		Name = 5,
		Remote = 6,
		PeriodStart = 7,
		PeriodEnd = 8,
		Group = 9,
		// The names the user-defined fields use.
		OneToOneAttribute = Other,
		OneToManyAttribute = Foreign
	}

	public enum EIXAggregateType
	{
		Derived = 0,
		None = 1
	}

	/// <summary>
	/// Values of EIX_ATTR_FORMAT enum
	/// </summary>
	public enum EIXAttrFormat
	{
		none = 0,
		perYYPP = 1,
		perYYPPP = 2,
		perPPPYY = 4,
		/// <summary>
		/// Values are not in declaration order (PPYY is 3, PPPYY is 4), so compare by value, not by
		/// position.
		/// </summary>
		perPPYY = 3,
		perYYYYPP = 5,
		perYYYYPPP = 6,
		perPPPYYYY = 8,
		perPPYYYY = 7,
		datMMDDYY = 100,
		datDDMMYY = 101,
		datYYMMDD = 102
	}

	/// <summary>
	/// Values of EIX_AGG_TYPE enum
	/// </summary>
	public enum EIXAggregation
	{
		aggrDefault = 0,
		aggrMin = 1,
		aggrMax = 2,
		aggrAverage = 3
	}

	public enum EIXBoolean
	{
		False = 0,
		True = 1,
		NO = False,
		YES = True
	}

	public enum EIXDataType
	{
		Void = 0,
		Char = 1,
		VarChar = 2,
		Binary = 3,
		VarBinary = 4,
		Int = 5,
		Float = 6,
		Double = 7,
		DateTime = 10,
		// The loaders of the user-defined fields name the same types in their own ways; each name
		// has the value of its type above.
		UNKNOWN = Void, Unknown = Void, UnknownType = Void, DATATYPE_UNKNOWN = Void, that_EIXDataTypeDimension = Void,
		ALPHA = VarChar, VARCHAR = VarChar, String = VarChar, BaseString = VarChar, DATATYPE_STRING = VarChar,
		CHAR = Char, Text = Char, DATATYPE_TEXT = Char,
		INT = Int, BIT = Int,
		FLOAT = Float,
		DOUBLE = Double, DATATYPE_NUMBER = Double,
		DATE = DateTime, TIME = DateTime, DATETIME = DateTime, DATATYPE_DATE = DateTime
	}

	/// <summary>
	/// Values of EIX_DIM_TYPE enum
	/// </summary>
	public enum EIXDimType
	{
		Other = 0,
		Period = 1,
		Account = 2,
		Fact = 3,
		Entity = 4
	}
	#endregion

	/// <summary>
	/// Values of ObjectState enum
	/// </summary>
	public enum ObjectState
	{
		Normal = 0,
		Added = 1,
		Modified = 2,
		Deleted = 3
	}

	/// <summary>
	/// Values of DBTYPE enum
	/// </summary>
	public enum DBTYPE
	{
		DBTYPE_EMPTY = 0x0000,
		DBTYPE_NULL = 0x0001,
		DBTYPE_I2 = 0x0002,
		DBTYPE_I4 = 0x0003,
		DBTYPE_R4 = 0x0004,
		DBTYPE_R8 = 0x0005,
		DBTYPE_CY = 0x0006,
		DBTYPE_DATE = 0x0007,
		DBTYPE_BSTR = 0x0008,
		DBTYPE_IDISPATCH = 0x0009,
		DBTYPE_ERROR = 0x000a,
		DBTYPE_BOOL = 0x000b,
		DBTYPE_VARIANT = 0x000c,
		DBTYPE_IUNKNOWN = 0x000d,
		DBTYPE_DECIMAL = 0x000e,
		DBTYPE_UI1 = 0x0011,
		/// <summary>
		/// ARRAY, BYREF, VECTOR and RESERVED are modifier bits that are OR-ed onto a base type,
		/// e.g. ARRAY|I4 = 0x2003.
		/// </summary>
		DBTYPE_ARRAY = 0x2000,
		DBTYPE_BYREF = 0x4000,
		DBTYPE_I1 = 0x0010,
		DBTYPE_UI2 = 0x0012,
		DBTYPE_UI4 = 0x0013,
		DBTYPE_I8 = 0x0014,
		DBTYPE_UI8 = 0x0015,
		DBTYPE_GUID = 0x0048,
		DBTYPE_VECTOR = 0x1000,
		DBTYPE_RESERVED = 0x8000,
		DBTYPE_BYTES = 0x0080,
		DBTYPE_STR = 0x0081,
		DBTYPE_WSTR = 0x0082,
		DBTYPE_NUMERIC = 0x0083,
		DBTYPE_UDT = 0x0084,
		DBTYPE_DBDATE = 0x0085,
		DBTYPE_DBTIME = 0x0086,
		DBTYPE_DBTIMESTAMP = 0x0087
	}

	/// <summary>
	/// The fixed GUID identifies this enum to COM, so it must stay the same for existing clients.
	/// </summary>
	[GuidAttribute("DDB76568-6769-4161-A01B-690D159C9910")]
	public enum MediaType
	{
		mediaUnknown = 0,
		mediaXml = 1,
		/// <summary>
		/// RepositoryManager reads integers only for Ssdb, Ssrep, Oradb and Orarep. For every other
		/// value it returns 0.
		/// </summary>
		mediaSsdb = 2,
		mediaSsrep = 3,
		mediaSsB1 = 4,
		mediaOradb = 5,
		mediaOrarep = 6,
		mediaSybdb = 7,
		mediaSybrep = 8,
		mediaSybB1 = 9,
		// The connection kinds the user-defined fields name: native access to a database is that
		// database's kind above, a B1 meta database on SQL Server or Sybase its B1 kind, and
		// Axapta on SQL Server shares the B1 values.
		UNKNOWN = mediaUnknown,
		MSSQLNative = mediaSsdb,
		MSSQLODBC = 10,
		MSSQLJava = 11,
		SybaseNative = mediaSybdb,
		SybaseOdbc = 12,
		SybaseJdbc = 13,
		OraNative = mediaOradb,
		OraJdbc = 14,
		VALBETRO_SQL2000 = mediaSsB1,
		VALBETRO_SQL7 = 15,
		VALBETRO_ORACLE8 = 16,
		VALBETRO_SYBASE_SQL = mediaSybB1,
		VALBETRO_SYBASE_ASE_12_0 = 17,
		VALBETRO_SYBASE_ASE_12_5 = 18,
		AXAPTA_SQL2000 = VALBETRO_SQL2000,
		AXAPTA_SQL7 = VALBETRO_SQL7,
		AXAPTA_ORACLE8 = 19,
		AXAPTA_ORACLE9 = 20
	}
}
