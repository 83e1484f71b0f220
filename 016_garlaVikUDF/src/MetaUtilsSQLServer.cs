using garlaVik.Meta;

namespace garlaVik.UDF
{
	/// <summary>
    /// Utility class for metaship synchronization tool,
    /// that garlaVik uses for maintenance of its physical model.
    /// This class is designed to manipulate dimensions, modules, and facts metadata objects
    /// for SQLServer
	/// </summary>
	public class MetaUtilsSQLServer : MetaUtils
	{
		/// <summary>
		/// Creates new instance
		/// </summary>
		public MetaUtilsSQLServer()
		{
		}

		/// <summary>
		/// Creates new instance using MetaStore
		/// </summary>
		public MetaUtilsSQLServer( MetaStore metaStore ) : base( metaStore )
		{
		}

		/// <summary>
		/// Imports objects for client-SAP-Tool for physical model synchronization
	    /// for SQLServer database
		/// </summary>
		/// <param name="mediaType">
		/// MediaType, that describes database-provider of the connection.
		/// If DBMS is SQLServer, next types can be set:
		/// MediaType.MSSQLNative, MediaType.MSSQLJava or MediaType.MSSQLODBC
		/// </param>
		/// <param name="server">server name of connection</param>
		/// <param name="database">database name of connection</param>
		/// <param name="user">user name of the DB connection</param>
		/// <param name="password">password of connection</param>
		public override void ImportMeta( 
			MediaType mediaType, 
			string server, 
			string database,
			string user, 
			string password )
		{
			// The application name and the version are passed as empty strings.
			ImportDB( mediaType, server, 
				database, user, password,
				"", "" );		
		}
		
		/// <summary>
		/// Exports object for client-SAP-Tool for physical model synchronization
		/// for sqlserver database
		/// </summary>
		public override void ExportMeta()
		{
            // The export reuses the connection settings stored by the last import. Existing rows
            // are not deleted first.
            ExportDB(m_metaStore.ConnectionType, m_metaStore.Server,
                m_metaStore.Database, m_metaStore.User, m_metaStore.Password,
                "", "");

        }
    }
}
