/*
 * Exposes a Constraint meta object's Prompt, Choice, Select and Default as string properties, read
 * from and written to the underlying object by property definition id. The ids are looked up by
 * name in the constructor taking a store. An instance made with the parameterless constructor must
 * call Init before any property is used.
 */
using System;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("a656b3c2-044d-4cd8-ae49-3ea58e972506")]
	[ComVisible(true)]
	public class CIXConstraint:CIXMetaBase
	{
		/// <summary>
		/// Static, so all instances share the ids resolved by the latest constructor or Init call.
		/// </summary>
		private static int p_Prompt;
		private static int p_Choice;
		private static int p_Select;
		private static int p_Default;

		public CIXConstraint(IIXMetaObjectStore ios):base(ios, "Constraint")
		{
			p_Prompt = GetPropertyId("Prompt");
			p_Choice = GetPropertyId("Choice");
			p_Select = GetPropertyId("Select");
			p_Default = GetPropertyId("Default");
		}

		public CIXConstraint(){}

		public virtual string Prompt
		{
			get
			{
				// The stored value is cast to string, so a non-string value throws.
				return (string)m_imo.FindPropertyByDefId(p_Prompt).Value;
			}
			set
			{
				m_imo.FindPropertyByDefId(p_Prompt).Value = value;
			}
		}
	
		public virtual string Choice
		{
			get
			{
				return (string)m_imo.FindPropertyByDefId(p_Choice).Value;
			}
			set
			{
				m_imo.FindPropertyByDefId(p_Choice).Value = value;
			}
		}
	
		public virtual string Select
		{
			get
			{
				return (string)m_imo.FindPropertyByDefId(p_Select).Value;
			}
			set
			{
				m_imo.FindPropertyByDefId(p_Select).Value = value;
			}
		}
	
		public virtual string Default
		{
			get
			{
				return (string)m_imo.FindPropertyByDefId(p_Default).Value;
			}
			set
			{
				m_imo.FindPropertyByDefId(p_Default).Value = value;
			}
		}
	
		public virtual void Init(IIXMetaObjectStore ios)
		{
			base.Init(ios, "Constraint");
			p_Prompt = GetPropertyId("Prompt");
			p_Choice = GetPropertyId("Choice");
			p_Select = GetPropertyId("Select");
			p_Default = GetPropertyId("Default");
		}
	}
}
