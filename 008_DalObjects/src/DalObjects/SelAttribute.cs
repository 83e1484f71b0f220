using System.Runtime.InteropServices;

namespace DalObjects
{
	/// <summary>
	/// A selected column, constant or expression of a query under construction. Value holds its
	/// SQL text; Name is the attribute it stands for, when it stands for one.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("5D2C7E90-1B4A-4F3E-8C21-6A9B0D3E5F72")]
	public class SelAttribute
	{
		public SelAttribute(int dimId, string value) : this(dimId, value, SelAttrType.saExpr)
		{
		}

		public SelAttribute(int dimId, string value, SelAttrType type)
		{
			DimId = dimId;
			Value = value;
			Type = type;
			Name = "";
		}

		public int DimId { get; set; }
		public string Value { get; set; }
		public SelAttrType Type { get; set; }
		public bool Used { get; set; }
		public string Name { get; set; }
		public int PadLength { get; set; }
		public string JoinedAttribute { get; set; }

		/// <summary>
		/// True for an attribute's column (it has a name and is no expression).
		/// </summary>
		public bool IsPart()
		{
			return Name != null && Name.Length > 0 && Type != SelAttrType.saExpr && Type != SelAttrType.saDefault;
		}

		public string TypedValue(SelAttrType type, DBCustom custom)
		{
			return TypedValue(type, 0, custom);
		}

		/// <summary>
		/// A plain constant as a literal of the given type: a string quoted (with the Unicode prefix
		/// where the database takes it) and padded to the column length, a date as the database's
		/// date value; columns, expressions and quoted strings stay as they are.
		/// </summary>
		public string TypedValue(SelAttrType type, int padLength, DBCustom custom)
		{
			if (Type != SelAttrType.saPartConst)
				return Value;
			switch (type)
			{
				case SelAttrType.saPartString:
					return custom.StringConstantPrefix + "'" + Value.Replace("'", "''").PadRight(padLength) + "'";
				case SelAttrType.saPartDate:
					return custom.MakeDateValue(Value);
				default:
					return Value;
			}
		}
	}
}
