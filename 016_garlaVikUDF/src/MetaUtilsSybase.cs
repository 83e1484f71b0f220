using garlaVik.Meta;

namespace garlaVik.UDF
{
	/// <summary>
    /// Utility class for metaship synchronization tool,
    /// that garlaVik uses for maintenance of its physical model.
    /// This class is designed to manipulate dimensions, modules, and facts metadata objects
   	/// for Sybase
	/// </summary>
	public class MetaUtilsSybase : MetaUtils
	{
		/// <summary>
		/// Creates new instance
		/// </summary>
		public MetaUtilsSybase()
		{
		}		
		
		/// <summary>
		/// Creates new instance using MetaStore
		/// </summary>
		public MetaUtilsSybase( MetaStore metaStore ) : base( metaStore )
		{
		}

		/// <summary>
		/// Imports objects for client-SAP-Tool for physical model synchronization
		/// for sybase database
		/// </summary>
		/// <param name="mediaType">
		/// MediaType, that describes database-provider of the connection.
		/// If DBMS is Sybase, next types can be set: 
		/// MediaType.SybaseNative, MediaType.SybaseOdbc, MediaType.SybaseJdbc
		/// </param>
		/// <param name="server">server name of connection</param>
		/// <param name="database">database name of connection</param>
		/// <param name="user">user name of the DB connection</param>
		/// <param name="password">password of connection</param>
		public override void ImportMeta( 
			MediaType mediaType, 
			string server, string database,
			string user, string password)
		{
			// The application name and the version are passed as empty strings, the same as for
			// SQL Server.
			ImportDB( 
				mediaType, server, 
				database, user, password,
				"", "" );		
		}	

		/// <summary>
		/// Exports object for client-SAP-Tool for physical model synchronization
		/// for sybase database
		/// </summary>
		public override void ExportMeta()
		{
			// The export reuses the connection settings stored by ImportMeta, without deleting
			// first.
			ExportDB( 
				m_metaStore.ConnectionType, 
				m_metaStore.Server, 
				m_metaStore.Database,
				m_metaStore.User, 
				m_metaStore.Password,
				"", "" );		
		}
	}	
}
