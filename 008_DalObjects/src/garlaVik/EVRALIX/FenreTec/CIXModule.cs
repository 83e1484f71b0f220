/*
 * Wraps a Module meta object. Attributes, DefaultMeasure and SubModule return referenced ids,
 * while SystemIdentifier, TermRef and Views are string values read and written by definition id.
 * The constructor taking a store, or Init after the parameterless one, resolves all six definition
 * ids by name before any property is used.
 */
using System;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("a656b3c2-044d-4cd8-ae49-3ea58e972504")]
	[ComVisible(true)]
	public class CIXModule:CIXMetaBase
	{
		/// <summary>
		/// Static fields shared by every instance; each constructor or Init call overwrites them
		/// with ids from its own store.
		/// </summary>
		private static int p_Attributes;
		private static int p_DefaultMeasure;
		private static int p_SystemIdentifier;
		private static int p_TermRef;
		private static int p_Views;
		private static int p_SubModule;

		public CIXModule(IIXMetaObjectStore ios):base(ios, "Module")
		{
			p_Attributes = GetPropertyId("Attributes");
			p_DefaultMeasure = GetPropertyId("DefaultMeasure");
			p_SystemIdentifier = GetPropertyId("SystemIdentifier");
			p_TermRef = GetPropertyId("TermRef");
			p_Views = GetPropertyId("Views");
			p_SubModule = GetPropertyId("SubModule");
		}

		public CIXModule(){}

		public virtual int[] Attributes
		{
			get
			{
				return m_imo.GetRefIds(p_Attributes);
			}
		}
	
		public virtual int[] DefaultMeasure
		{
			get
			{
				return m_imo.GetRefIds(p_DefaultMeasure);
			}
		}
	
		public virtual string SystemIdentifier
		{
			get
			{
				return (string)m_imo.FindPropertyByDefId(p_SystemIdentifier).Value;
			}
			set
			{
				m_imo.FindPropertyByDefId(p_SystemIdentifier).Value = value;
			}
		}
	
		public virtual string TermRef
		{
			get
			{
				// Cast to string, so a null value stays null and a non-string one throws.
				return (string)m_imo.FindPropertyByDefId(p_TermRef).Value;
			}
			set
			{
				m_imo.FindPropertyByDefId(p_TermRef).Value = value;
			}
		}
	
		public virtual string Views
		{
			get
			{
				return (string)m_imo.FindPropertyByDefId(p_Views).Value;
			}
			set
			{
				m_imo.FindPropertyByDefId(p_Views).Value = value;
			}
		}
	
		public virtual int[] SubModule
		{
			get
			{
				return m_imo.GetRefIds(p_SubModule);
			}
		}
	
		public virtual void Init(IIXMetaObjectStore ios)
		{
			base.Init(ios, "Module");
			p_Attributes = GetPropertyId("Attributes");
			p_DefaultMeasure = GetPropertyId("DefaultMeasure");
			p_SystemIdentifier = GetPropertyId("SystemIdentifier");
			p_TermRef = GetPropertyId("TermRef");
			p_Views = GetPropertyId("Views");
			p_SubModule = GetPropertyId("SubModule");
		}
	}
}
