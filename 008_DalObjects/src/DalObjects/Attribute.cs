/*
 * Adds navigation over an attribute's references: its first Column reference gives the column, its
 * parent gives the dimension, and its first Lookup reference gives a second Attribute whose
 * dimension, column, table and type are exposed. Each property builds fresh wrapper objects from
 * the same store on every read, so nothing is cached and every read goes back to the store.
 */
using System;

namespace DalObjects
{
	[System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual), System.Runtime.InteropServices.Guid("10A15472-CA38-46f4-8884-053300577635")]
	public class Attribute: garlaVik.EVRALIX.FenreTec.CIXAttribute
	{
		#region Constructors

		public Attribute(): base()
		{
		}
		public Attribute(garlaVik.EVRALIX.FenreTec.IIXMetaObjectStore ios):base(ios)
		{
		}
		public Attribute(garlaVik.EVRALIX.FenreTec.IIXMetaObjectStore ios, string path):base(ios)
		{
			Attach(path);
		}
		public Attribute(garlaVik.EVRALIX.FenreTec.IIXMetaObjectStore ios, int id):base(ios)
		{
			Attach(id);
		}

		#endregion

		#region Properties

		public Column ColumnRef
		{
			get
			{
				Column cxCol = new Column(this.m_ios);
				// Uses only the first Column reference. If the attribute has none, this index
				// throws, and so does every property built on ColumnRef.
				cxCol.Attach(this.Column[0]);
				return cxCol;
			}
			set
			{
				int pi = GetPropertyId("Column");
				((garlaVik.EVRALIX.FenreTec.CIXMetaObject)this.m_imo).ChangeRef(pi, value.IX_ID, 0);
			}
		}

		public Dimension DimensionRef
		{
			get
			{
				Dimension cxDim = new Dimension(this.m_ios);
				cxDim.Attach(this.IX_Parent.ID);
				return cxDim;
			}
		}

		public Dimension LookupRef
		{
			get
			{
				Attribute rAttr = this.LookupAttr;
				if (rAttr == null)
				{
					return null;
				}
				else
				{
					return rAttr.DimensionRef;
				}
			}
		}

		public Column LookupCol
		{
			get
			{
				Attribute rAttr = this.LookupAttr;
				if (rAttr == null)
				{
					return null;
				}
				else
				{
					return rAttr.ColumnRef;
				}
			}
		}

		public Attribute LookupAttr
		{
			get
			{
				// Returns null when there is no Lookup reference, and otherwise uses only the
				// first one. LookupRef, LookupCol, ColumnType and LookupTableName all branch on
				// this null.
				if (this.Lookup.Length == 0)
				{
					return null;
				}
				else
				{
					Attribute cxAttr = new Attribute(this.m_ios, this.Lookup[0]);
					return cxAttr;
				}
			}
		}

		private garlaVik.EVRALIX.FenreTec.CIXDatabase DatabaseRef
		{
			get
			{
				garlaVik.EVRALIX.FenreTec.CIXDatabase cxDb = new garlaVik.EVRALIX.FenreTec.CIXDatabase(this.m_ios);
				// The column's parent is its table, whose name BaseTableName reads. That table's
				// parent is taken as the database whose Provider string the Provider property
				// maps.
				cxDb.Attach(this.ColumnRef.IX_Parent.Parent.ID);
				return cxDb;
			}
		}

		public string ColumnName
		{
			get
			{
				return this.ColumnRef.IX_Name;
			}
		}

		public string FullName
		{
			get
			{
				// For example, table Orders and column Qty give "Orders.Qty".
				return this.BaseTableName + "." + this.ColumnName;
			}
		}

		public ColType ColumnType
		{
			get
			{
				// Follows lookup links recursively, so a chain from A to B to C reports the column
				// type of C, the first attribute without a lookup.
				Attribute rAttr = this.LookupAttr;
				if (rAttr != null)
				{
					return rAttr.ColumnType;
				}
				return this.ColumnRef.CType;
			}
		}

		public string BaseTableName
		{
			get
			{
                return this.ColumnRef.IX_Parent.Name;
			}
		}

		public string LookupTableName
		{
			get
			{
				Attribute rAttr = this.LookupAttr;
				if (rAttr == null)
				{
					// An empty string, not null, marks an attribute without a lookup.
					return "";
				}
				return rAttr.BaseTableName;
			}
		}

		public bool Nulls
		{
			get
			{
				// True only when the column's Nulls flag is exactly EIXBoolean.True.
				return (this.ColumnRef.Nulls == garlaVik.EVRALIX.FenreTec.EIXBoolean.True);
			}
		}

		public garlaVik.EVRALIX.FenreTec.DBProvider Provider
		{
			get
			{
				// Provider strings are matched exactly and case-sensitively; ORACLE and ORACLE8
				// share one value, and anything unknown maps to SQL Server 2000.
				switch (this.DatabaseRef.Provider)
				{
					case "MSSQL7":
						return garlaVik.EVRALIX.FenreTec.DBProvider.dbpMSSQL7;
					case "ORACLE":
					case "ORACLE8":
						return garlaVik.EVRALIX.FenreTec.DBProvider.dbpORACLE8;
					case "ORACLE9":
						return garlaVik.EVRALIX.FenreTec.DBProvider.dbpORACLE9;
				}
                return garlaVik.EVRALIX.FenreTec.DBProvider.dbpMSSQL2000;
			}
		}

		public Attribute JoinedAttribute
		{
			get
			{
				// Any exception while reading or attaching the first Join reference is swallowed
				// and reported as null, the same result as having no join.
				try
				{
					if (this.Join.Length > 0)
					{
						Attribute cxAttr = new Attribute(this.m_ios);
						cxAttr.Attach(this.Join[0]);
						return cxAttr;
					}
				}
				catch
				{
				}
				return null;
			}
		}

	    //Populates BaseAttributeName, if it is available. To prevent breaking 
        //clients without new xmlr they could turn CheckUsedDimensions on and off.
        public string BaseAttributeName
        {
            get
            {
                string atts="";
                if (DalConstants.CheckUsedDimensions)
                {
                    try
                    {
                        if (this.Base.Length > 0)
                        {
                            Attribute cxAttr = new Attribute(this.m_ios);
                            cxAttr.Attach(this.Base[0]);
                            atts += cxAttr.IX_Name;
                        }
                    }
                    catch 
                    {
                    }
                }
                return atts;
            }
        }
		#endregion
	}
}
