/*
 * Wraps an IDataReader as a one-column reader whose GetString(0) returns the current row as an XML
 * row element, one attribute per non-null field. Row movement and typed getters forward to the
 * wrapped reader. One element, made in Init from this object's own document, is reused for every
 * row, so Init (directly or via the reader-taking constructor) must run before other members.
 */
using System;
using System.Data;
using System.Xml;

namespace DalObjects
{
    public class XmlWrap: IDataReader
    {
        IDataReader m_read;

        public XmlWrap()
        {
        }

        public XmlWrap( IDataReader read )
        {
            Init( read );
        }

        #region IDataReader

        public void Init( IDataReader read )
        {
            m_read = read;
            // m_xmlDoc is set by its field initializer, which runs before any constructor body, so
            // it already exists here although it is declared further down.
            xmlRow = m_xmlDoc.CreateElement( "row" );
        }

        public int Depth
        {
            get
            {
                return 0;
            }
        }

        public bool IsClosed
        {
            get
            {
                return m_read.IsClosed;
            }
        }

        public int RecordsAffected
        {
            get
            {
                // Always 0; not taken from the wrapped reader.
                return 0;
            }
        }

        public int FieldCount
        {
            get
            {
                // Reports one column, the XML string, even when the wrapped reader has many;
                // GetString uses m_read.FieldCount instead.
                return 1;
            }
        }

        public void Close()
        {
            m_read.Close();
            // Dispose checks for null, so disposing after Close does not touch the closed reader
            // again.
            m_read = null;
        }

        public bool NextResult()
        {
            return m_read.NextResult();
        }

        public bool Read()
        {
            return m_read.Read();
        }

        XmlDocument m_xmlDoc = new XmlDocument();
        XmlElement xmlRow;

        public string GetString( int col )
        {
            // Only column 0 exists; any other index yields null rather than an exception.
            if ( col != 0 )
                return null;

            // The element is reused, so the previous row's attributes must go; otherwise a field
            // null in this row would keep its old value.
            xmlRow.Attributes.RemoveAll();
            for ( int i = 0; i < m_read.FieldCount; i++ )
            {
                // Null fields are left out entirely, not written as empty attributes.
                if ( !m_read.IsDBNull( i ) )
                {
                    string value = "";
                    System.Type t = GetFieldType( i );
                    // Invariant culture keeps '.' as decimal separator whatever the thread
                    // culture, so 1234.5 is written as 1234.5, not 1234,5.
                    if ( t == typeof( double ) )
                        value = GetDouble( i ).ToString( System.Globalization.CultureInfo.InvariantCulture.NumberFormat );
                    else if ( t == typeof( float ) )
                        value = GetFloat( i ).ToString( System.Globalization.CultureInfo.InvariantCulture.NumberFormat );
                    else if ( t == typeof( decimal ) )
                        value = GetDecimal( i ).ToString( System.Globalization.CultureInfo.InvariantCulture.NumberFormat );
                    else if ( t == typeof( DateTime ) ) {
                        // when serializing to XML, save dates as sortable dates
                        value = GetDateTime( i ).ToString( ( new System.Globalization.DateTimeFormatInfo() ).SortableDateTimePattern );
                    } else
                        value = DalConstants.SpecialReplace( GetValue( i ).ToString() );

                    // Later columns with the same name overwrite earlier ones, and a column name
                    // that is not a valid XML name makes SetAttribute throw.
                    xmlRow.SetAttribute( GetName( i ), value );
                }
            }

            // For a row with A=1 and B null this gives <row A="1" />.
            return xmlRow.OuterXml;
        }

        public Type GetFieldType( int col )
        {
            return m_read.GetFieldType( col );
        }

        public DataTable GetSchemaTable()
        {
            return m_read.GetSchemaTable();
        }

        /// <summary>
        /// This and the following getters index the wrapped reader's columns, so col follows its
        /// schema, not the one-column view.
        /// </summary>
        public Boolean GetBoolean( int col )
        {
            return m_read.GetBoolean( col );
        }

        public Byte GetByte( int col )
        {
            return m_read.GetByte( col );
        }

        public long GetBytes( int col, long offs, byte[] buf, int a, int b )
        {
            return m_read.GetBytes( col, offs, buf, a, b );
        }

        public char GetChar( int col )
        {
            return m_read.GetChar( col );
        }

        public long GetChars( int col, long offs, char[] buf, int a, int b )
        {
            return m_read.GetChars( col, offs, buf, a, b );
        }

        public IDataReader GetData( int col )
        {
            return m_read.GetData( col );
        }

        public string GetDataTypeName( int col )
        {
            return m_read.GetDataTypeName( col );
        }

        public DateTime GetDateTime( int col )
        {
            return m_read.GetDateTime( col );
        }

        public decimal GetDecimal( int col )
        {
            return m_read.GetDecimal( col ); 
        }

        public double GetDouble( int col )
        {
            return m_read.GetDouble( col );
        }

        public float GetFloat( int col )
        {
            return m_read.GetFloat( col );
        }

        public Guid GetGuid( int col )
        {
            return m_read.GetGuid( col );
        }

        public Int16 GetInt16( int col )
        {
            return m_read.GetInt16( col );
        }

        public Int32 GetInt32( int col )
        {
            return m_read.GetInt32( col );
        }

        public Int64 GetInt64( int col )
        {
            return m_read.GetInt64( col );
        }

        public string GetName( int col )
        {
            return m_read.GetName( col );
        }

        public Int32 GetOrdinal( string s )
        {
            return m_read.GetOrdinal( s );
        }

        public Object GetValue( int col )
        {
            return m_read.GetValue( col );
        }

        public Int32 GetValues( Object[] o )
        {
            return m_read.GetValues( o );
        }

        public bool IsDBNull( int col )
        {
            return m_read.IsDBNull( col );
        }

        public Object this[ string s ]
        {
            get
            {
                return m_read[ s ];
            }
        }

        public Object this[ int idx ]
        {
            get
            {
                return m_read[ idx ];
            }
        }

        public void Dispose()
        {
            if ( m_read != null )
                m_read.Dispose();
        }

        #endregion

    }
}
