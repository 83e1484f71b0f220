/*
 * Typed wrapper over a stored meta object of class "Attribute", following the same scheme as
 * CIXApplication. Property definition IDs are looked up by name in the store constructor or Init
 * and kept in static fields, and each property then reads or writes through them. Column, Lookup,
 * Join and Base return reference ID arrays, which DalObjects.Attribute reads at index 0. The
 * remaining properties cast or assign the stored Value.
 */
namespace garlaVik.EVRALIX.FenreTec
{
	using System;
    using System.Runtime.InteropServices;

	/// <summary>
	/// Implements the definition class Attribute
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), Guid("a656b3c2-044d-4cd8-ae49-3ea58e9724f6")]
	public class CIXAttribute: garlaVik.EVRALIX.FenreTec.CIXMetaBase
	{
		#region Constructors

		public CIXAttribute(IIXMetaObjectStore ios):base(ios, "Attribute")
		{
	        // These assignments overwrite static fields shared by all CIXAttribute instances, so
	        // the IDs come from whichever store was used last to construct or Init one.
	        p_Type = GetPropertyId("Type");
	        p_Column = GetPropertyId("Column");
	        p_IsSystem = GetPropertyId("IsSystem");
	        p_Lookup = GetPropertyId("Lookup");
	        p_IsMandatory = GetPropertyId("IsMandatory");
	        p_TermRef = GetPropertyId("TermRef");
	        p_Format = GetPropertyId("Format");
	        p_Detail = GetPropertyId("Detail");
	        p_Aggregate = GetPropertyId("Aggregate");
	        p_Join = GetPropertyId("Join");
	        p_Base = GetPropertyId("Base");
	        p_Alias = GetPropertyId("Alias");
		}
		/// <summary>
		/// Leaves the property IDs as they are. With no earlier store constructor or Init call,
		/// they are still 0.
		/// </summary>
		public CIXAttribute(): base()
		{
		}

		#endregion

		#region Properties

		public virtual EIXAttrType Type
		{
			get
			{ 
				// Unboxing to the enum succeeds only when the stored Value is a boxed EIXAttrType
				// or its underlying integer type. Anything else throws InvalidCastException, and
				// the same holds for the other enum properties.
				return (EIXAttrType) m_imo.FindPropertyByDefId(p_Type).Value;
			} 
			set 
			{ 
				m_imo.FindPropertyByDefId(p_Type).Value = value;
			} 
		}
		public virtual int[] Column
		{
			// This array may be empty. DalObjects.Attribute.ColumnRef reads element 0 without
			// checking, while its Lookup, Join and Base readers check Length first.
			get{return m_imo.GetRefIds(p_Column);}
		}
		public virtual EIXBoolean IsSystem
		{
			get
			{ 
				return (EIXBoolean) m_imo.FindPropertyByDefId(p_IsSystem).Value;
			} 
			set 
			{ 
				m_imo.FindPropertyByDefId(p_IsSystem).Value = value;
			} 
		}
		public virtual int[] Lookup
		{
			get{return m_imo.GetRefIds(p_Lookup);}
		}
		public virtual EIXBoolean IsMandatory
		{
			get
			{ 
				return (EIXBoolean) m_imo.FindPropertyByDefId(p_IsMandatory).Value;
			} 
			set 
			{ 
				m_imo.FindPropertyByDefId(p_IsMandatory).Value = value;
			} 
		}
		public virtual string TermRef
		{
			get
			{ 
				return (string) m_imo.FindPropertyByDefId(p_TermRef).Value;
			} 
			set 
			{ 
				m_imo.FindPropertyByDefId(p_TermRef).Value = value;
			} 
		}
		public virtual EIXAttrFormat Format
		{
			get
			{ 
				return (EIXAttrFormat) m_imo.FindPropertyByDefId(p_Format).Value;
			} 
			set 
			{ 
				m_imo.FindPropertyByDefId(p_Format).Value = value;
			} 
		}
		public virtual EIXBoolean Detail
		{
			get
			{ 
				return (EIXBoolean) m_imo.FindPropertyByDefId(p_Detail).Value;
			} 
			set 
			{ 
				m_imo.FindPropertyByDefId(p_Detail).Value = value;
			} 
		}
		public virtual EIXAggregation Aggregate
		{
			get
			{ 
				return (EIXAggregation) m_imo.FindPropertyByDefId(p_Aggregate).Value;
			} 
			set 
			{ 
				m_imo.FindPropertyByDefId(p_Aggregate).Value = value;
			} 
		}
		public virtual int[] Join
		{
			get{return m_imo.GetRefIds(p_Join);}
		}
		public virtual int[] Base
		{
			get{return m_imo.GetRefIds(p_Base);}
		}
		public virtual string Alias
		{
			get
			{ 
				return (string) m_imo.FindPropertyByDefId(p_Alias).Value;
			} 
			set 
			{ 
				m_imo.FindPropertyByDefId(p_Alias).Value = value;
			} 
		}
		#endregion

		#region Methods

		public virtual void Init(IIXMetaObjectStore ios)
		{
			// Re-binds the instance to a store and refreshes every property ID, for objects made
			// with the parameterless constructor.
			base.Init(ios,"Attribute");
	        p_Type = GetPropertyId("Type");
	        p_Column = GetPropertyId("Column");
	        p_IsSystem = GetPropertyId("IsSystem");
	        p_Lookup = GetPropertyId("Lookup");
	        p_IsMandatory = GetPropertyId("IsMandatory");
	        p_TermRef = GetPropertyId("TermRef");
	        p_Format = GetPropertyId("Format");
	        p_Detail = GetPropertyId("Detail");
	        p_Aggregate = GetPropertyId("Aggregate");
	        p_Join = GetPropertyId("Join");
	        p_Base = GetPropertyId("Base");
	        p_Alias = GetPropertyId("Alias");
		}

		#endregion

		#region Members
		private static int p_Type;
		private static int p_Column;
		private static int p_IsSystem;
		private static int p_Lookup;
		private static int p_IsMandatory;
		private static int p_TermRef;
		private static int p_Format;
		private static int p_Detail;
		private static int p_Aggregate;
		private static int p_Join;
		private static int p_Base;
		private static int p_Alias;
		#endregion
	}
}
