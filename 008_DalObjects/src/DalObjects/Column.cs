/*
 * Wraps a column metadata object and derives values from its stored properties. CType folds the
 * raw data type into a coarser ColType. TableRef and DatabaseRef attach new objects to the parent
 * and the parent's parent. The other members parse the description, the Validation string and the
 * parent's description.
 */
namespace DalObjects {
    using System;
    using System.Runtime.InteropServices;
	using garlaVik.EVRALIX.FenreTec;

	[ComVisible(true)]
    [Guid("C192881D-7C5C-44f2-AB4C-F20314771F69"), ClassInterface(ClassInterfaceType.AutoDual)]
	public class Column : CIXColumn {
		public Column() {}
		public Column(IIXMetaObjectStore ios) : base(ios) {}
		/// <summary>
		/// Attaches to the given path right after the base constructor has set up the store.
		/// </summary>
		public Column(IIXMetaObjectStore ios, string path) : base(ios) {base.Attach(path);}

		public ColType CType {
			get {
				switch (Type) {
					case EIXDataType.Int: return ColType.ctInteger;
					case EIXDataType.Char:
					case EIXDataType.VarChar: return ColType.ctString;
					case EIXDataType.Float:
					case EIXDataType.Double: return ColType.ctFloat;
					case EIXDataType.DateTime: return ColType.ctDate;
					case EIXDataType.Binary:
					case EIXDataType.VarBinary: return ColType.ctBinary;
					default: return ColType.ctUnknown;
				}
			}
		}
		public Table TableRef {
			get {
                // Each read builds and attaches a new Table, so repeated reads give separate
                // objects.
                Table table = new Table(m_ios);
				table.Attach(IX_Parent.ID);
				return table;
			}
		}
		public garlaVik.EVRALIX.FenreTec.CIXDatabase DatabaseRef {
			get {
                garlaVik.EVRALIX.FenreTec.CIXDatabase db = new garlaVik.EVRALIX.FenreTec.CIXDatabase(m_ios);
				db.Attach(IX_Parent.Parent.ID);
				return db;
			}
		}
        public int PadLength {
            get {
                // Example: "LPAD" with Length 10 gives i=1 with 'L' before it, so -10, and "RPAD"
                // gives 10. A description starting with "PAD" has i=0 and gives 0, as does one
                // without "PAD".
                int i = IX_Description.IndexOf("PAD");
                if (i>0) {
                    if (IX_Description.Substring(i-1, 1)=="L") {
                        return -Length;
                    } else {
                        return Length;
                    }
                } else {
                    return 0;
                }
            }
        }
		internal string ValidationExpression {
			get {
				if (Validation==null || Validation.Length==0) {return "";}
				// For "X#Y" this returns "X"; without '#' the whole string comes back.
				string[] s = Validation.Split('#');
				return s[0];
			}
		}
        internal string ValidationMessage {
            get {
                if (Validation == null || Validation.Length == 0) { return ""; }
                string[] s = Validation.Split('#');
                if (s.Length > 1) { return s[1]; }
                return "";
			}
		}
		internal string OwnerPrefix {
			get {
				string owner = IX_Parent.Description;
				// Substring(6) drops the six characters of "Owner:", so "Owner:fin" yields "fin."
				// and the two marker names map to the DalConstants prefixes.
				if (owner!=null && owner.StartsWith("Owner:")) {
					string system = owner.Substring(6);
					switch (system) {
						case "#PARTNER#": return DalConstants.PartnerTablesPrefix;
						case "#GARLAVIK#": return DalConstants.IXTablesPrefix;
						default: return system + ".";
					}
				}
				else {
					return DalConstants.PartnerTablesPrefix;
				}
			}
		}
    }
}
