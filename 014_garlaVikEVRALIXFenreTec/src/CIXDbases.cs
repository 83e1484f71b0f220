/*
 * Holds named database connection settings and keeps them in a name-sorted cache mirrored in the
 * SXRDB table. Dbase stores server, database, user, password and a constraint string, and converts
 * between these fields and a connection string in both directions. The provider writes the
 * ConnectString getter's output, and Load parses it back through the setter when it builds each
 * Dbase. CIXDbases gives keyed and positional reads over the cache. CIXDbasesDbProvider fills it
 * with Load and changes a cache entry only after the matching INSERT, UPDATE or DELETE succeeds.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

namespace garlaVik.EVRALIX.FenreTec
{
   public class Dbase
   {
      /// <summary>
      /// Public fields; ConnectString and EscapedConnectString rebuild their text from them on each
      /// read.
      /// </summary>
      public string name, database, server, user, password, constraint;
      static private string Id( string srv, string db ) { return srv + "." + db; }
      public Dbase( string n, string srv, string db, string usr, string pw, string constr )
      {
         // т.о. симулируем полиморфные конструкторы
         name = n;
         database = db;
         server = srv;
         user = usr;
         password = pw;
         constraint = constr;
      }
      /// <summary>
      /// Fills server, database, user and password by parsing connstr through the ConnectString
      /// setter.
      /// </summary>
      public Dbase( string n, string connstr, string constr )
      {
         // т.о. симулируем полиморфные конструкторы
         name = n;
         ConnectString = connstr;
         constraint = constr;
      }
      public string DatabaseId { get{ return Id( server, database ); } }
      /// <summary>
      /// Same layout as ConnectString, but a server or database that needs quoting is wrapped in
      /// doubled single quotes ('') instead of single ones; user and password keep single quotes.
      /// </summary>
      internal string EscapedConnectString
      {
         get
         {
            string cs = "Data Source="
               + @Enclose( server,   "''", "''" )
               + @";Initial Catalog="
               + @Enclose( database, "''", "''" )
               + @";";
            if( user == "" )
               cs += "Trusted_Connection=yes;";
            else
               cs += @"uid=" + Enclose( user   , "'", "'" ) + @";"
                   + @"pwd=" + Enclose( password, "'", "'" ) + @";";
            return cs;
         }
      }
      /// <summary>
      /// Example: server srv1, database my-db and an empty user give Data Source=srv1;Initial
      /// Catalog='my-db';Trusted_Connection=yes; only values containing a character outside a-z,
      /// A-Z and 0-9 are quoted.
      /// </summary>
      public string ConnectString 
      {
         get
         {
            string cs = "Data Source="
               + @Enclose( server,   "'", "'" )
               + @";Initial Catalog="
               + @Enclose( database, "'", "'" )
               + @";";
            if( user == "" )
               cs += "Trusted_Connection=yes;";
            else
               cs += @"uid=" + Enclose( user   , "'", "'" ) + @";"
                   + @"pwd=" + Enclose( password, "'", "'" ) + @";";
            return cs;
         }
         set
         {
            // A value starting with a tab is decoded by EasyDecrypt after the tab is dropped, and
            // everything below parses the decoded text.
            string s = ( value.StartsWith("\t") ) ? EasyDecrypt( value.Remove(0,1) ) : value;
            // A string without "Data Source" (in any letter case) is parsed with the Server/Database
            // keywords, any other with Data Source/Initial Catalog.
            bool b = ( s.IndexOf( "Data Source", StringComparison.OrdinalIgnoreCase ) < 0 )? true : false;
            // The +5 and +6 offsets step past the matched keyword tails. The value then runs from
            // after the next '=' to the next ';', or to the end if no ';' follows. Example:
            // Server=srv1;Database='my db';uid=u;pwd=p gives server srv1, database my db, user u
            // and password p.
            int iBegin = s.IndexOf( ( b ) ? "erver" : "ource", 0, StringComparison.OrdinalIgnoreCase ) + 5;
            int iVal   = s.IndexOf( "=", iBegin ) + 1;
            int iEnd   = s.IndexOf( ";", iVal );
               if( iEnd < iVal )
                  iEnd = s.Length;
            server = s.Substring( iVal, iEnd-iVal );
            // Only one quote is stripped at each end, so a value quoted as '' by
            // EscapedConnectString keeps one quote on each side.
            if( server.StartsWith( "'" ) )
               server = server.Substring( 1 );
            if( server.EndsWith( "'" ) )
               server = server.Substring( 0, server.Length-1 );

            iBegin = s.IndexOf( ( b ) ? "tabase" : "atalog", 0, StringComparison.OrdinalIgnoreCase ) + 6;
            iVal   = s.IndexOf( "=", iBegin ) + 1;
            iEnd   = s.IndexOf( ";", iVal );
               if( iEnd < iVal )
                  iEnd = s.Length;
            database = s.Substring( iVal, iEnd-iVal );
            if( database.StartsWith( "'" ) )
               database = database.Substring( 1 );
            if( database.EndsWith( "'" ) )
               database = database.Substring( 0, database.Length-1 );

            // The uid and pwd keywords are matched case-sensitively, and pwd is looked up only
            // when uid is present.
            if( s.IndexOf( "uid" ) >= 0 )
            {
               iBegin = s.IndexOf( "uid", 0 ) + 3;
               iVal   = s.IndexOf( "=", iBegin ) + 1;
               iEnd   = s.IndexOf( ";", iVal );
                  if( iEnd < iVal )
                     iEnd = s.Length;
               user = s.Substring( iVal, iEnd-iVal );
               if( user.StartsWith( "'" ) )
                  user = user.Substring( 1 );
               if( user.EndsWith( "'" ) )
                  user = user.Substring( 0, user.Length-1 );

               iBegin = s.IndexOf( "pwd", 0 ) + 3;
               iVal   = s.IndexOf( "=", iBegin ) + 1;
               iEnd   = s.IndexOf( ";", iVal );
                  if( iEnd < iVal )
                     iEnd = s.Length;
               password = s.Substring( iVal, iEnd-iVal );
               if( password.StartsWith( "'" ) )
                  password = password.Substring( 1 );
               if( password.EndsWith( "'" ) )
                  password = password.Substring( 0, password.Length-1 );
            }
            else
            {
               // With no uid the credentials are cleared, so the getter will emit
               // Trusted_Connection=yes.
               user = "";
               password = "";
            }
         }
      }
      /// <summary>
      /// Returns s unchanged when every character is a letter or digit, which includes an empty s;
      /// otherwise wraps it in before and after.
      /// </summary>
      private string Enclose( string s, string before, string after )
      {
         System.Text.RegularExpressions.Regex rex=new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9]");
         bool enclose_req = rex.IsMatch(s);
         if( !enclose_req )
            return s;
         return before + s + after;
      }
      /// <summary>
      /// Each input character at position j that is found in pwSample at index p is replaced by the
      /// pwSample character at index p - j - 1, wrapped into range. For example, index 5 at
      /// position 0 gives index 4, and index 1 at position 2 gives index length - 2. Characters not
      /// in pwSample pass through.
      /// </summary>
      private string EasyDecrypt( string encryptedString )
      {
         string decryptedString = "";
         string pwSample = "Mpq80wTISdVh3_97rlBxcPeJaNLs+5joi4gkfy;6OZKXD1znQGHFWC-tuAUYEv2mRb";
         for( int j=0; j<encryptedString.Length; j++ )
         {
            char c = encryptedString[ j ];
            int p = pwSample.IndexOf( c );
            if( p >= 0 )
            {
               int ip = p - j;
               while( ip < 1 )
                  ip += pwSample.Length;
               decryptedString += pwSample[ ip-1 ];
            }
            else
               decryptedString += c;
         }
         return decryptedString;
      }
      /// <summary>
      /// True when server or database is the empty string; null fields do not count as empty.
      /// </summary>
      internal bool IsEmpty()
      {
         return ( server == "" || database == "" );
      }
   }

   /// <summary>
   /// Caches Dbase entries by name in a SortedList, so integer indexes follow sorted key order and
   /// shift when entries are added or removed.
   /// </summary>
   internal abstract class CIXDbases
   {
      internal SortedList m_dbases;
      internal CIXDbases()
      {
         m_dbases = new SortedList();
      }
      internal bool Exists( string key ) { return m_dbases.Contains( key ); }
      internal Dbase this[ string key ] { get { return (Dbase)m_dbases[ key ]; } }
      internal Dbase this[ int index ] { get { return (Dbase)m_dbases.GetValueList()[ index ]; } }
      internal int Count { get { return m_dbases.Count; } }
      /// <summary>
      /// Returns the cache key at that sorted position, which Load sets from the Name column.
      /// </summary>
      internal string GetDbaseId( int index ) { return (string)m_dbases.GetKeyList()[ index ]; }
      internal abstract void Insert( string key, Dbase value );
      internal abstract void Update( string key, Dbase value );
      internal abstract void Delete( string key );
   }

   internal class CIXDbasesDbProvider : CIXDbases
   {
      CIXMetaConnection m_conn;

      internal CIXDbasesDbProvider( CIXMetaConnection conn )
      {
         m_conn = conn;
      }
      internal void Load()
      {
         // Process the SXRDB
         string q = "SELECT {0} FROM ¤SXRDB ORDER BY \"Name\"";
         // The query text holds a {0} placeholder and the ¤ marker. The column names passed
         // alongside are read back by position 0 to 2 below.
         OleDbCommand cmd = m_conn.GetCommand( q, "Name", "ConnectStr", "constraint", "DatabaseId" );
         OleDbDataReader dr = cmd.ExecuteReader();
         
         // The cache is cleared only after the reader has opened, so a failing query leaves the
         // old cache in place. A repeated name overwrites the earlier entry.
         m_dbases.Clear();
         while( dr.Read() )
         {
            string name = dr.GetString( 0 );
            string conn = dr.IsDBNull( 1 ) ? "" : dr.GetString( 1 );
            string constr = dr.IsDBNull( 2 ) ? "" : dr.GetString( 2 );
            m_dbases[ name ] = new Dbase( name, conn, constr );
         }
         dr.Close();
         cmd.Dispose();
      }

      internal override void Insert( string key, Dbase n )
      {
         // A null or empty key writes nothing and returns silently.
         if( key == null || key == "" )
            return;

         string qc = "INSERT INTO SXRDB(\"name\", \"connectstr\", \"constraint\", \"databaseid\") "
            + "VALUES(?, ?, ?, ?)";
         // OleDb binds ? placeholders by position, so parameters must be added in column order and
         // their names are ignored. A null name or constraint is sent as an empty string.
         OleDbCommand cmd = m_conn.GetCommand( qc );
         cmd.CommandType = CommandType.Text;
         cmd.Parameters.AddWithValue( "@name", (object)n.name ?? "" );
         cmd.Parameters.AddWithValue( "@connectstr", n.ConnectString );
         cmd.Parameters.AddWithValue( "@constraint", (object)n.constraint ?? "" );
         cmd.Parameters.AddWithValue( "@databaseid", n.DatabaseId );
         try
         {
            cmd.ExecuteNonQuery();
            // The cache entry is stored under key, which need not equal the n.name written to the
            // row.
            m_dbases[ key ] = n;
         }
         catch( Exception e )
         {
            Console.WriteLine( "Exception: {0} ", e );
            throw;
         }
         finally
         {
            cmd.Dispose();
         }
      }

      internal override void Update( string key, Dbase n )
      {
         string qc = "UPDATE SXRDB SET \"name\"=?, \"connectstr\"=?, \"constraint\"=?,\"databaseid\"=? WHERE \"name\"=?";
         OleDbCommand cmd = m_conn.GetCommand( qc );
         cmd.CommandType = CommandType.Text;
         cmd.Parameters.AddWithValue( "@name", (object)n.name ?? "" );
         cmd.Parameters.AddWithValue( "@connectstr", n.ConnectString );
         cmd.Parameters.AddWithValue( "@constraint", (object)n.constraint ?? "" );
         cmd.Parameters.AddWithValue( "@databaseid", n.DatabaseId );
         cmd.Parameters.AddWithValue( "@key", (object)key ?? "" );
         try
         {
            cmd.ExecuteNonQuery();
            
            // On a rename the old cache entry is dropped and the entry is stored under the new
            // name. The row itself is found by the old name, passed as the fifth parameter.
            if( n.name != key )
               m_dbases.Remove( key );

            m_dbases[ n.name ] = n;
         }
         catch( Exception e )
         {
            Console.WriteLine( "Exception: {0} ", e );
            throw;
         }
         finally
         {
            cmd.Dispose();
         }
      }

      internal override void Delete( string key )
      {
         string qc = "DELETE FROM SXRDB WHERE \"Name\"=?";
         OleDbCommand cmd = m_conn.GetCommand( qc );
         cmd.CommandType = CommandType.Text;
         cmd.Parameters.AddWithValue( "@key", (object)key ?? "" );
         // A failure is written to the console and passed on; the cache is left as it was.
         try
         {
            cmd.ExecuteNonQuery();
            // Runs even when no row matched; removing an absent key from the SortedList does
            // nothing.
            m_dbases.Remove( key );
         }
         catch( Exception e )
         {
            Console.WriteLine( "Exception: {0} ", e );
            throw;
         }
         finally
         {
            cmd.Dispose();
         }
      }
   }
}
