using System;


namespace garlaVik.Meta
{

	/// <summary>
	/// Property Definition defines an object's metaclass property
	/// </summary>
	public class MetaPropertyDef
	{
		/// <summary>
		/// True if proptype describes a value (PropTypeInteger, PropTypeFloat and PropTypeString)
		/// </summary>
		public static bool	PropertyIsValue(PropType pt)
		{
			// Relies on Integer through String being contiguous in PropType; reordering the enum
			// changes this test.
			return ((pt>=PropType.PropTypeInteger)&&(pt<=PropType.PropTypeString));
		}

		/// <summary>
		/// True if proptype describes an enumeration type (PropTypeEnum)
		/// </summary>
		public static bool	PropertyIsEnum(PropType pt)
		{
			return ((pt>=PropType.PropTypeEnum)&&(pt<=PropType.PropTypeEnum));
		}

		/// <summary>
		/// True if proptype describes an object reference types (PropTypeAggregate and PropTypeAssociate)
		/// </summary>
		public static bool	PropertyIsReference(PropType pt)
		{
			// Relies on Aggregate and Associate being adjacent in PropType.
			return ((pt>=PropType.PropTypeAggregate)&&(pt<=PropType.PropTypeAssociate));
		}

		/// <summary>
		///  Property type to text
		/// </summary>
		public static string PropTypeText(PropType pt)
		{
			switch (pt)
			{
			case PropType.PropTypeInteger: return "Integer";
			case PropType.PropTypeFloat: return "Float";
			case PropType.PropTypeString: return "String";
			case PropType.PropTypeAggregate: return "Aggregate";
			case PropType.PropTypeAssociate: return "Associate";
			case PropType.PropTypeEnum: return "Enumeration";
			}
			return "Unknown";
		}

		/// <summary>
		/// Text to property type
		/// </summary>
		public static PropType PropTypeFromText(string s)
		{
			switch(s)
			{
				case "Integer": return PropType.PropTypeInteger;
				case "Float": return PropType.PropTypeFloat;
				case "String": return PropType.PropTypeString;
				case "Aggregate": return PropType.PropTypeAggregate;
				case "Associate": return PropType.PropTypeAssociate;
				case "Enumeration": return PropType.PropTypeEnum;
			}
			return PropType.PropTypeUnknown;
		}



		int m_propdefid;
		string m_name;
		string m_description;
		string m_category;
		int m_seqno;
		int m_minoccurs;
		int m_maxoccurs;
		PropType m_proptype;

		MetaClass m_ownerclass;

		int m_relatedclassid;

		MetaClasses m_classes; 
		MetaClass m_relatedclass; 
		MetaEnumType m_relatedenum;
		
		/// <summary>
		/// Semi-protected constructor - has public access by MetaClasses
		/// </summary>
		public MetaPropertyDef(MetaClass cls, MetaClasses classes)
		{
			m_classes = classes;
			m_ownerclass = cls;
			m_propdefid = 0;
			m_name = "NewProp";
			m_description = "";
			m_category = "";
			m_seqno = -1;
			m_proptype = PropType.PropTypeString;
			m_relatedenum = null;
			m_relatedclass = null;
			m_minoccurs = 0;
			// New definitions are optional (0) and effectively unbounded (9999).
			m_maxoccurs = 9999;
		}

		
		/// <summary>
		/// Compare this property definition to another
		/// True if equal
		/// </summary>
		public bool IsEqual(MetaPropertyDef ipd)
		{
			// Differing ids count only when this id is nonzero and the other is 0: 5 against 0 is
			// unequal, while 5 against 7 goes on to compare the other fields.
			if ((m_propdefid != ipd.ID) && (m_propdefid!=0) && (ipd.ID==0)) return false;
			if (m_name != ipd.Name) return false;
			if (m_description != ipd.Description) return false;
			if (m_seqno != ipd.SeqNo) return false;
			if (m_proptype != ipd.PropertyType) return false;
			if (m_relatedclass == null && ipd.RelatedMetaClass != null) return false;
			if (m_relatedclass != null && ipd.RelatedMetaClass == null) return false;
			if (m_relatedclass != null && ipd.RelatedMetaClass!=null && 
				(m_relatedclass.ID != ipd.RelatedMetaClass.ID)) return false;

			if (m_relatedenum == null && ipd.RelatedEnumType != null) return false;
			if (m_relatedenum != null && ipd.RelatedEnumType == null) return false;
			if (m_relatedenum != null && ipd.RelatedEnumType!=null &&
				(m_relatedenum.ID != ipd.RelatedEnumType.ID)) return false;

			return true;
		}

		public override string ToString()
		{
			string s = "PropertyDef '" + Name + "' id=" + ID + " Description=" + Description + " Type=" + PropertyType;
			if (m_relatedclass != null)
			{
				if (m_proptype == PropType.PropTypeAggregate)
					s += " Aggregate class:" + m_relatedclass.Name;
				else if (m_proptype == PropType.PropTypeAssociate)
					s += " Associate class: " + m_relatedclass.Name;
			}
			return s;
		}



		////////////////////////////////////////////////////////////////////
		///
		///   Property accessors

		/// <summary>
		/// Name
		/// </summary>
		public string Name
		{
			get {return m_name;}
			set 
			{
				m_name = value;
				// Spaces become underscores, so "Order Date" is stored as "Order_Date". Assigning
				// null throws.
				m_name = m_name.Replace(' ', '_');  // Remove spaces from database metadata

			}
		}

		/// <summary>
		/// Description 
		/// </summary>
		public string Description
		{
			get {return m_description;}
			set {m_description = value;}
		}

		/// <summary>
		/// Category 
		/// </summary>
		public string Category
		{
			get {return m_category;}
			set {m_category = value;}
		}

		/// <summary>
		/// ID
		/// </summary>
		public int ID
		{
			get {return m_propdefid;}
			set	{m_propdefid = value;}
		}

		/// <summary>
		/// Order sequence number
		/// </summary>
		public int SeqNo
		{
			get {return m_seqno;}
			set {m_seqno = value;}
		}

		/// <summary>
		/// Minimum occurences of this property. Zero means optional
		/// </summary>
		public int MinOccurs
		{
			get {return m_minoccurs;}
			set {m_minoccurs = value;}
		}

		/// <summary>
		/// Maximum occurences of this property. 1 - is single-valued.
		/// </summary>
		public int MaxOccurs
		{
			get {return m_maxoccurs;}
			set {m_maxoccurs = value;}
		}

	
		/// <summary>
		/// Does property describe a value?
		/// </summary>
		public bool IsValue
		{
			get {  return (m_proptype>=PropType.PropTypeInteger)&&(m_proptype<=PropType.PropTypeString);}
		}

		/// <summary>
		/// Does property describe references (aggregates and associrates)?
		/// </summary>
		public bool IsReference
		{
			get {  return (m_proptype>=PropType.PropTypeAggregate)&&(m_proptype<=PropType.PropTypeAssociate);}
		}

		/// <summary>
		/// Does property describe an associate?
		/// </summary>
		public bool IsAssociate
		{
			get {  return (m_proptype==PropType.PropTypeAssociate);}
		}

		/// <summary>
		/// Does property describe an aggregate?
		/// </summary>
		public bool IsAggregate
		{
			get {  return (m_proptype==PropType.PropTypeAggregate);}
		}

		/// <summary>
		/// Does property describe an enumeration?
		/// </summary>
		public bool IsEnum
		{
			get {  return (m_proptype>=PropType.PropTypeEnum)&&(m_proptype<=PropType.PropTypeEnum);}
		}

		
		/// <summary>
		/// Property type
		/// </summary>
		public PropType PropertyType
		{
			get {return m_proptype;}
			set {m_proptype = value;}
		}

		/// <summary>
		/// Return the corresponding writable CLR type
		/// </summary>
		public System.Type CLRType
		{
			get
			{
				switch (m_proptype)
				{
					case PropType.PropTypeInteger:
						return typeof(int);
					case PropType.PropTypeFloat:
						return typeof(double);
					default:
						// Enumerations map to int; every other type, including references, maps to
						// string.
						if (m_proptype == PropType.PropTypeEnum)
							return typeof(int);
						else
							return typeof(string);
				}
				 
			}
		}

		/// <summary>
		/// The return type of the get-method
		/// </summary>
		public string ReturnType
		{
			get
			{
				if (PropertyIsValue(m_proptype))
					return PropTypeText(m_proptype);
				else if (PropertyIsReference(m_proptype))
					return "CIX" + RelatedMetaClass.Name+"[]";
				else if (PropertyIsEnum(m_proptype))
					return m_relatedenum.Name;
				else
					return "Unknown";
			}
		}

		/// <summary>
		/// If value, Aggregate or Associate property, this the ID of the owner metaclass, else NULL 
		/// </summary>
		public MetaClass OwnerMetaClass
		{
			get {return m_ownerclass;  }
			set {m_ownerclass=value;   }
		}

		/// <summary>
		/// If Aggregate or Associate property, this is the ID of the related metaclass
		/// </summary>
		public int RelatedMetaClassId
		{
			get {return m_relatedclassid;  }
			set {m_relatedclassid=value;   }
		}

		/// <summary>
		/// If Aggregate or Associate property, this is the related metaclass, else null
		/// </summary>
		public MetaClass RelatedMetaClass
		{
			get 
			{ 
				// The lookup result is cached once found; a null result is looked up again on the
				// next access.
				if (m_relatedclass == null)
					m_relatedclass = m_classes.FindById(m_relatedclassid);
		
				return m_relatedclass; 
			}
			set {m_relatedclass=value;}
		}

		/// <summary>
		/// If Enum property, this is the related enumeration metadata, else NULL
		/// </summary>
		public MetaEnumType RelatedEnumType
		{
			get {return m_relatedenum;}
			set {m_relatedenum=value;}
		}
	}



}
