/*
 * Exposes a column's typed properties over a generic meta object. Each constructor that takes a
 * store, and Init, looks up property IDs by name for the "Column" definition and stores them in
 * static fields. Every getter and setter then finds the property on m_imo by that ID and converts
 * its Value. The parameterless constructor does no lookup, so Init is what prepares such an
 * instance.
 */
namespace garlaVik.EVRALIX.FenreTec {
    using System;
    using System.Runtime.InteropServices;

    [Guid("a656b3c2-044d-4cd8-ae49-3ea58e9724fc"), ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
    public class CIXColumn : CIXMetaBase {
        /// <summary>
        /// These fields are static, so all instances share one set of IDs. Each constructor call or
        /// Init rewrites them, and until the first lookup they stay 0.
        /// </summary>
        private static int p_Type = 0;
        private static int p_Nulls = 0;
        private static int p_Length = 0;
        private static int p_JoinedTo = 0;
        private static int p_Input = 0;
        private static int p_Unique = 0;
        private static int p_Validation = 0;
        private static int p_Default = 0;

        public CIXColumn(IIXMetaObjectStore ios) : base(ios, "Column") {
            p_Type = base.GetPropertyId("Type");
            p_Nulls = base.GetPropertyId("Nulls");
            p_Length = base.GetPropertyId("Length");
            p_JoinedTo = base.GetPropertyId("JoinedTo");
            p_Input = base.GetPropertyId("Input");
            p_Unique = base.GetPropertyId("Unique");
            p_Validation = base.GetPropertyId("Validation");
            p_Default = base.GetPropertyId("Default");
        }
        public CIXColumn() {
        }

		public virtual EIXDataType Type {
            get { return (EIXDataType) m_imo.FindPropertyByDefId(p_Type).Value; }
			set { m_imo.FindPropertyByDefId(p_Type).Value = value; }
        }
		public virtual EIXBoolean Nulls {
            get { return (EIXBoolean) m_imo.FindPropertyByDefId(p_Nulls).Value; }
			set { m_imo.FindPropertyByDefId(p_Nulls).Value = value; }
        }
		public virtual Int32 Length {
            get { return (Int32) m_imo.FindPropertyByDefId(p_Length).Value; }
			set { m_imo.FindPropertyByDefId(p_Length).Value = value; }
        }
		/// <summary>
		/// Read-only: the joined columns come back as referenced IDs from GetRefIds rather than
		/// through a property Value.
		/// </summary>
		public virtual Int32[] JoinedTo {
            get { return m_imo.GetRefIds(p_JoinedTo); }
        }
		public virtual EIXInputType Input {
            get { return (EIXInputType) m_imo.FindPropertyByDefId(p_Input).Value; }
			set { m_imo.FindPropertyByDefId(p_Input).Value = value; }
        }
		public virtual EIXBoolean Unique {
            get { return (EIXBoolean) m_imo.FindPropertyByDefId(p_Unique).Value; }
			set { m_imo.FindPropertyByDefId(p_Unique).Value = value; }
        }
		public virtual String Validation {
            get { return (string) m_imo.FindPropertyByDefId(p_Validation).Value; }
			set { m_imo.FindPropertyByDefId(p_Validation).Value = value; }
        }
		public virtual String Default {
            get { return (string) m_imo.FindPropertyByDefId(p_Default).Value; }
			set { m_imo.FindPropertyByDefId(p_Default).Value = value; }
        }

		public virtual void Init(IIXMetaObjectStore ios) {
			// base.Init runs before the lookups, in the same order as the constructor, where
			// base(ios, "Column") runs first.
			base.Init(ios, "Column");
            p_Type = base.GetPropertyId("Type");
            p_Nulls = base.GetPropertyId("Nulls");
            p_Length = base.GetPropertyId("Length");
            p_JoinedTo = base.GetPropertyId("JoinedTo");
            p_Input = base.GetPropertyId("Input");
            p_Unique = base.GetPropertyId("Unique");
            p_Validation = base.GetPropertyId("Validation");
            p_Default = base.GetPropertyId("Default");
		}
    }
}
