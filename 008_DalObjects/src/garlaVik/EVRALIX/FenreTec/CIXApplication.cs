/*
 * Typed wrapper over a stored meta object of class "Application". Construction or Init resolves
 * each property's definition ID by name once, and the getters and setters pass those IDs to the
 * underlying meta object. Reference properties return arrays of referenced object IDs from
 * GetRefIds, while SystemIdentifier and TermRef read and write the property Value as a string.
 */
namespace garlaVik.EVRALIX.FenreTec
{
	using System;
    using System.Runtime.InteropServices;

	/// <summary>
	/// Implements the definition class Application
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), Guid("a656b3c2-044d-4cd8-ae49-3ea58e9724f0")]
	public class CIXApplication: garlaVik.EVRALIX.FenreTec.CIXMetaBase
	{
		#region Constructors

		public CIXApplication(IIXMetaObjectStore ios):base(ios, "Application")
		{
	        // Every instance writes these IDs into the shared static fields, so the last store
	        // used to construct or Init any CIXApplication decides the IDs that all instances use.
	        p_Dimensions = GetPropertyId("Dimensions");
	        p_Facts = GetPropertyId("Facts");
	        p_Trees = GetPropertyId("Trees");
	        p_Others = GetPropertyId("Others");
	        p_Modules = GetPropertyId("Modules");
	        p_SystemIdentifier = GetPropertyId("SystemIdentifier");
	        p_TermRef = GetPropertyId("TermRef");
	        p_Constraints = GetPropertyId("Constraints");
	        p_Input = GetPropertyId("Input");
		}
		/// <summary>
		/// Sets no property IDs itself. The static IDs stay 0 unless another instance was built
		/// with a store or Init is called.
		/// </summary>
		public CIXApplication(): base()
		{
		}

		#endregion

		#region Properties

		public virtual int[] Dimensions
		{
			get{return m_imo.GetRefIds(p_Dimensions);}
		}
		public virtual int[] Facts
		{
			get{return m_imo.GetRefIds(p_Facts);}
		}
		public virtual int[] Trees
		{
			get{return m_imo.GetRefIds(p_Trees);}
		}
		public virtual int[] Others
		{
			get{return m_imo.GetRefIds(p_Others);}
		}
		public virtual int[] Modules
		{
			get{return m_imo.GetRefIds(p_Modules);}
		}
		public virtual string SystemIdentifier
		{
			get
			{ 
				// The cast throws InvalidCastException if the stored value is not a string. A null
				// value passes through as null.
				return (string) m_imo.FindPropertyByDefId(p_SystemIdentifier).Value;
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
				return (string) m_imo.FindPropertyByDefId(p_TermRef).Value;
			} 
			set 
			{ 
				m_imo.FindPropertyByDefId(p_TermRef).Value = value;
			} 
		}
		public virtual int[] Constraints
		{
			get{return m_imo.GetRefIds(p_Constraints);}
		}
		public virtual int[] Input
		{
			get{return m_imo.GetRefIds(p_Input);}
		}
		#endregion

		#region Methods

		public virtual void Init(IIXMetaObjectStore ios)
		{
			base.Init(ios,"Application");
	        p_Dimensions = GetPropertyId("Dimensions");
	        p_Facts = GetPropertyId("Facts");
	        p_Trees = GetPropertyId("Trees");
	        p_Others = GetPropertyId("Others");
	        p_Modules = GetPropertyId("Modules");
	        p_SystemIdentifier = GetPropertyId("SystemIdentifier");
	        p_TermRef = GetPropertyId("TermRef");
	        p_Constraints = GetPropertyId("Constraints");
	        p_Input = GetPropertyId("Input");
		}

		#endregion

		#region Members
		private static int p_Dimensions;
		private static int p_Facts;
		private static int p_Trees;
		private static int p_Others;
		private static int p_Modules;
		private static int p_SystemIdentifier;
		private static int p_TermRef;
		private static int p_Constraints;
		private static int p_Input;
		#endregion
	}
}
