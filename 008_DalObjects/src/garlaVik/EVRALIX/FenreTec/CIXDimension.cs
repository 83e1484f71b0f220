/*
 * Wraps one "Dimension" metadata object through m_imo. Each property maps to a property definition
 * id that is looked up by name. Scalar properties read and write FindPropertyByDefId(id).Value
 * with a cast, and reference properties return id arrays from GetRefIds. The ids live in static
 * fields, so each constructor call with a store and each Init call resolves them again and
 * overwrites them for every instance. The parameterless constructor resolves nothing.
 */
namespace garlaVik.EVRALIX.FenreTec
{
	using System.Runtime.InteropServices;

	[ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), GuidAttribute("a656b3c2-044d-4cd8-ae49-3ea58e9724f2")]
	public class CIXDimension : garlaVik.EVRALIX.FenreTec.CIXMetaBase
	{
		/// <summary>
		/// Zero until the first constructor call with a store, or the first Init call; shared by
		/// every instance.
		/// </summary>
		private static int	p_Attributes    	= 0;
		private static int	p_SystemIdentifier	= 0;
		private static int	p_CustomIdentifier	= 0;
		private static int	p_Trees         	= 0;
		private static int	p_LookupDimension	= 0;
		private static int	p_TermRef       	= 0;
		private static int	p_Treenodes     	= 0;
		private static int	p_Type          	= 0;
		private static int	p_DefaultAttribute	= 0;
		private static int	p_Constraint    	= 0;
		private static int	p_DefaultOrder  	= 0;
		private static int	p_Alias         	= 0;

		public CIXDimension(IIXMetaObjectStore ios) : base(ios, "Dimension")
		{
			p_Attributes     = GetPropertyId("Attributes");
			p_SystemIdentifier = GetPropertyId("SystemIdentifier");
			p_CustomIdentifier = GetPropertyId("CustomIdentifier");
			p_Trees          = GetPropertyId("Trees");
			p_LookupDimension  = GetPropertyId("LookupDimension");
			p_TermRef        = GetPropertyId("TermRef");
			p_Treenodes      = GetPropertyId("Treenodes");
			p_Type           = GetPropertyId("Type");
			p_DefaultAttribute = GetPropertyId("DefaultAttribute");
			p_Constraint     = GetPropertyId("Constraint");
			p_DefaultOrder   = GetPropertyId("DefaultOrder");
			p_Alias          = GetPropertyId("Alias");
		}
		public CIXDimension() {}

		public virtual int[] Attributes
		{
			get
			{
				// Returns the ids of the referenced attribute objects, not the objects themselves.
				return m_imo.GetRefIds(p_Attributes);
			}
		}
		public virtual string SystemIdentifier
		{
			get
			{
				// The stored value is cast to string, so a value of another type throws
				// InvalidCastException.
				return (string)m_imo.FindPropertyByDefId(p_SystemIdentifier).Value;
			}
			set
			{
				m_imo.FindPropertyByDefId(p_SystemIdentifier).Value = value;
			}
		}
		public virtual string CustomIdentifier
		{
			get
			{
				return (string)m_imo.FindPropertyByDefId(p_CustomIdentifier).Value;
			}
			set
			{
				m_imo.FindPropertyByDefId(p_CustomIdentifier).Value = value;
			}
		}
		public virtual int[] Trees
		{
			get
			{
				return m_imo.GetRefIds(p_Trees);
			}
		}
		public virtual int[] LookupDimension
		{
			get
			{
				return m_imo.GetRefIds(p_LookupDimension);
			}
		}
		public virtual string TermRef
		{
			get
			{
				return (string)m_imo.FindPropertyByDefId(p_TermRef).Value;
			}
			set
			{
				m_imo.FindPropertyByDefId(p_TermRef).Value = value;
			}
		}
		public virtual int[] Treenodes
		{
			get
			{
				return m_imo.GetRefIds(p_Treenodes);
			}
		}
		public virtual EIXDimType Type
		{
			get
			{
				// The stored value is cast to EIXDimType; the setter stores the enum value as
				// given.
				return (EIXDimType)m_imo.FindPropertyByDefId(p_Type).Value;
			}
			set
			{
				m_imo.FindPropertyByDefId(p_Type).Value = value;
			}
		}
		public virtual int[] DefaultAttribute
		{
			get
			{
				return m_imo.GetRefIds(p_DefaultAttribute);
			}
		}
		public virtual string Constraint
		{
			get
			{
				return (string)m_imo.FindPropertyByDefId(p_Constraint).Value;
			}
			set
			{
				m_imo.FindPropertyByDefId(p_Constraint).Value = value;
			}
		}
		public virtual int[] DefaultOrder
		{
			get
			{
				return m_imo.GetRefIds(p_DefaultOrder);
			}
		}
		public virtual string Alias
		{
			get
			{
				// Holds aliases separated by commas; DimCatalog splits the string and registers
				// each non-empty part as a lookup key.
				return (string)m_imo.FindPropertyByDefId(p_Alias).Value;
			}
			set
			{
				m_imo.FindPropertyByDefId(p_Alias).Value = value;
			}
		}
		/// <summary>
		/// Gives an object built with the parameterless constructor the same resolution as the
		/// store constructor. base.Init runs first, in the same order as the constructor's base
		/// call.
		/// </summary>
		public virtual void Init(IIXMetaObjectStore ios)
		{
			base.Init(ios, "Dimension");
			p_Attributes     = GetPropertyId("Attributes");
			p_SystemIdentifier = GetPropertyId("SystemIdentifier");
			p_CustomIdentifier = GetPropertyId("CustomIdentifier");
			p_Trees          = GetPropertyId("Trees");
			p_LookupDimension  = GetPropertyId("LookupDimension");
			p_TermRef        = GetPropertyId("TermRef");
			p_Treenodes      = GetPropertyId("Treenodes");
			p_Type           = GetPropertyId("Type");
			p_DefaultAttribute = GetPropertyId("DefaultAttribute");
			p_Constraint     = GetPropertyId("Constraint");
			p_DefaultOrder   = GetPropertyId("DefaultOrder");
			p_Alias          = GetPropertyId("Alias");
		}
	}
}
