/*
 * Reads the column catalog of a database over OLE DB and mirrors it into the meta store as Table
 * objects under a parent, each with Column children that carry a type code, nullability and
 * length. OLE DB type numbers are mapped through one lookup array for codes 0–21 and another for
 * codes from 128. A third array supplies byte lengths when the catalog reports none. Existing
 * tables and columns are found by name and updated in place, so a second import refreshes their
 * values instead of adding copies.
 */
using System;
using System.Data;
using System.Data.OleDb;


namespace garlaVik.Meta
{
    public class DBSchemaImporter
    {
        /// <summary>
        /// Indexed directly by OLE DB type codes 0 to 21, so the order of entries must match the
        /// codes given in the comments.
        /// </summary>
        private EIXDataType[] m_ixtypes1 = new EIXDataType[]
         {EIXDataType.Void,		// 			    EMPTY	= 0
         EIXDataType.Void,	// 			    NULL	= 1
         EIXDataType.Int,		// 			    SMALLINT	= 2
         EIXDataType.Int,		// 			    INTEGER	= 3
         EIXDataType.Float,		// 			    SINGLE	= 4
         EIXDataType.Double,	// 			    DOUBLE	= 5
         EIXDataType.Double,	// 			    CURRENCY	= 6
         EIXDataType.DateTime,	// 			    DATE	= 7
         EIXDataType.VarChar,	// 			    BSTR	= 8
         EIXDataType.Void,	// 			    _IDISPATCH	= 9
         EIXDataType.Void,	// 			    ERROR	= 10
         EIXDataType.Int,		// 			    BOOLEAN	= 11
         EIXDataType.VarChar,	// 			    VARIANT	= 12
         EIXDataType.Void,	// 			    OBJECT	= 13
         EIXDataType.Double,	// 			    DECIMAL	= 14
         EIXDataType.Void,	// 			    (unused)	= 15
         EIXDataType.Int,		// 			    TINYINT	= 16
         EIXDataType.Int,		// 			    UNSIGNEDTINYINT = 17
         EIXDataType.Int,		// 			    UNSIGNEDSMALLINT = 18
         EIXDataType.Int,		// 			    UNSIGNEDINT =  19
         EIXDataType.Int,		// 			    BIGINT	= 20
         EIXDataType.Int			// 			    UNSIGNEDBIGINT	= 21
            };
        /// <summary>
        /// Default byte lengths indexed by the same codes as m_ixtypes1. Zero means no fixed
        /// length, in which case Length stays 0.
        /// </summary>
        private int[] typelength = new int[] 
            {	0, 0, 
				2, // 			    SMALLINT	= 2
				4, // 			    INTEGER	= 3
				4, // 			    SINGLE	= 4
				8, // 			    DOUBLE	= 5
				0, // 			    CURRENCY	= 6
				4, // 			    DATE	= 7
				0, // 			    BSTR	= 8
				0, // 			    _IDISPATCH	= 9
				0, // 			    ERROR	= 10
				1, // 			    BOOLEAN	= 11
				0, // 			    VARIANT	= 12
				0, // 			    OBJECT	= 13
				0,  // 			    DECIMAL	= 14
				0, // 			    (unused)	= 15
				1, // 			    TINYINT = 16
				1, // 			    UNSIGNEDTINYINT = 17
				2, // 			    UNSIGNEDSMALLINT = 18
				4, // 			    UNSIGNEDINT =  19
				8, // 			    BIGINT	= 20
				8  // 			    UNSIGNEDBIGINT	= 21

            };
        /// <summary>
        /// Covers codes 128 to 135 and is read at index code minus 128.
        /// </summary>
        private EIXDataType[] m_ixtypes2 = new EIXDataType[]
         {EIXDataType.Binary,		// 			 	DBTYPE_BYTES 	= 128,
         EIXDataType.VarChar,	// 			    DBTYPE_STR 		= 129,
         EIXDataType.VarChar,	// 			    DBTYPE_WSTR 	= 130,
         EIXDataType.Double,	// 			    DBTYPE_NUMERIC 	= 131,
         EIXDataType.Void,	// 			    DBTYPE_UDT	 	= 132,
         EIXDataType.DateTime,	// 			    DBTYPE_DBDATE 	= 133,
         EIXDataType.DateTime,	// 			    DBTYPE_DBTIME 	= 134,
         EIXDataType.DateTime	// 			    DBTYPE_DBTIMESTAMP = 135

            };


        public DBSchemaImporter()
        {
        }

        private EIXDataType ConvertOleDbDataType(int type)
        {
            // Keeping only the low byte drops OLE DB modifier flags such as DBTYPE_BYREF (0x4000),
            // so 0x4003 maps like INTEGER (3) to Int. Code 130 reads m_ixtypes2[2], which is
            // VarChar, and any unmatched code gives Void.
            type &= 0xFF;
            if (type >= 0 && type < m_ixtypes1.Length)
                return m_ixtypes1[type];
            else if (type >= 128 && type < 128 + m_ixtypes2.Length)
                return m_ixtypes2[type - 128];
            else if (type == 72) // guid
                return EIXDataType.VarChar;
            return EIXDataType.Void;
        }



        public void GetDBSchema(Connection cn, string access, MetaStore store, MetaObject moparent)
        {
            // Each required class and property is checked before connecting. If any is missing,
            // the method returns without touching the database or the store.
            MetaPropertyDef tablesprop = moparent.MetaClass["Tables"];
            if (tablesprop == null)
                return;

            MetaClass tableclass = store.MetaClasses.FindMetaClass("Table");
            if (tableclass == null)
                return;

            MetaPropertyDef colsprop = tableclass["Columns"];
            if (colsprop == null)
                return;

            MetaClass colclass = store.MetaClasses.FindMetaClass("Column");
            if (colclass == null)
                return;
 	
  	
            string connectstr = cn.OleDbConnectString;
            OleDbConnection conn = new OleDbConnection(connectstr);

            conn.Open();

            // Restricts the Columns schema rowset to the catalog named by cn.Database. The
            // connection is closed right away because the DataTable keeps the rows after that.
            object[] restrictions1 =  new object[]{cn.Database, null, null, null};
            DataTable schematable = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, restrictions1);
            conn.Close();
            if (schematable == null) 
                return;
	    
            int colOrdinal = schematable.Columns["COLUMN_NAME"].Ordinal;
            int nullOrdinal = schematable.Columns["CHARACTER_MAXIMUM_LENGTH"].Ordinal;
            int tableOrdinal = schematable.Columns["TABLE_NAME"].Ordinal;
            int isnullOrdinal = schematable.Columns["IS_NULLABLE"].Ordinal;
            int dataOrdinal = schematable.Columns["DATA_TYPE"].Ordinal;

            foreach (DataRow row in schematable.Rows)
            {
                // objColumn holds the table name and objTable the column name, so below s is the
                // table and t is the column. Rows from tables whose names start with sys are
                // skipped.
                object objColumn = row[tableOrdinal];
                object objTable = row[colOrdinal];
                if (objColumn != DBNull.Value && objTable != DBNull.Value)
                {
                    string s = objColumn.ToString();
                    if(s.StartsWith("sys"))
                        continue;
                    string t = objTable.ToString();
                    object obRow = row[nullOrdinal];
                    int nLength = (obRow == DBNull.Value ? 0 : Convert.ToInt32(obRow));
                    int nullable = (bool)row[isnullOrdinal] ? 1 : 0;
                    object obRow2 = row[dataOrdinal];
                    int nType = (obRow2 == DBNull.Value ? 0 : Convert.ToInt32(obRow2));
                    EIXDataType ixtype = ConvertOleDbDataType(nType);
                    // The length check uses the raw DATA_TYPE, not the masked code. An INTEGER
                    // column (3) with no character length gets 4, while a type 130 string with no
                    // length keeps 0 because 130 lies past the end of the table.
                    if (nLength == 0 && nType < typelength.Length)
                        nLength = typelength[nType];

                    string typename = Enum.GetName(typeof(EIXDataType), ixtype);

                    // Objects are found or created by name. New ones get id -1 and the given
                    // access string, while existing ones keep their access. Type, Nulls and Length
                    // are overwritten on every import.
                    MetaObject motable = moparent.FindChild(tablesprop, s);
                    if (motable == null)
                    {
                        motable = store.MetaObjects.CreateMetaObject(-1, tableclass, moparent, tablesprop);
                        motable.Name = s;
                        motable.Access = access;
                    }
                    
                    MetaObject mocolumn = motable.FindChild(colsprop, t);
                    if (mocolumn == null)
                    {
                        mocolumn = store.MetaObjects.CreateMetaObject(-1, colclass, motable, colsprop);
                        mocolumn.Name = t;
                        mocolumn.Access = access;
                    }
                    mocolumn.SetValue("Type", (int)ixtype);
                    mocolumn.SetValue("Nulls", nullable);
                    mocolumn.SetValue("Length", (int)nLength);
                    // Set on every processed row, so each imported table ends in the Normal state.
                    motable.State = ObjectState.Normal;
               }
            }
        }
    }
}
