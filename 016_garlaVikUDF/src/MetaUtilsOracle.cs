using System;
using garlaVik.Meta;

namespace garlaVik.UDF
{
	/// <summary>
    /// Utility class for metaship synchronization tool,
    /// that garlaVik uses for maintenance of its physical model.
    /// This class is designed to manipulate dimensions, modules, and facts metadata objects
    /// for Oracle
	/// </summary>
	public class MetaUtilsOracle : MetaUtils
	{
		private string m_partnerObjectsXMLPath = String.Empty;

		/// <summary>
		/// Creates new instance
		/// </summary>
		public MetaUtilsOracle()
		{
		}

		/// <summary>
		/// Creates new instance using MetaStore
		/// </summary>
		public MetaUtilsOracle( MetaStore metaStore ) : base( metaStore )
		{
		}

		/// <summary>
		/// Imports all objects for client-SAP-Tool for physical model synchronization
		/// for oracle database
		/// </summary>
		/// <param name="mediaType">
		/// MediaType, that describes database-provider of the connection.
		/// If DBMS is Oracle, next types can be set:
		/// MediaType.OraNative, MediaType.OraJdbc
		/// </param>
		/// <param name="server">server name of connection</param>
		/// <param name="database">database name of connection</param>
		/// <param name="user">user name of the DB connection</param>
		/// <param name="password">password of connection</param>
		/// <param name="garlaVikObjectsXMLPath">file name of garlaVik meta-objects xml-file</param>
		/// <param name="partnerObjectsXMLPath">file name of Partner meta-objects xml-file </param>
		public override void ImportMeta(
			MediaType mediaType, 
			string server, string database,
			string user, string password,
			string garlaVikObjectsXMLPath, string partnerObjectsXMLPath)
		{
			// This path is stored because ExportMeta later writes to this same file.
			m_partnerObjectsXMLPath = partnerObjectsXMLPath;

			m_metaStore.Server = server;
			m_metaStore.Database = database;
			m_metaStore.User = user;
			m_metaStore.Password = password;
			// The connection details are stored but never used for a database import here. The
			// objects come from the two XML files.
			m_metaStore.ConnectionType = mediaType;

			ImportXML( garlaVikObjectsXMLPath );
			// The partner file is imported after the main file, so its objects are added on top of
			// the main objects.
			ImportXML( partnerObjectsXMLPath );
			
			m_application = FindApplication();
		}

		/// <summary>
		/// Exports object for client-SAP-Tool for physical model synchronization
		/// for oracle database
		/// </summary>
		public override void ExportMeta()
		{
			// Access field should be equal to Partner
			m_metaStore.ExportXML(
				m_partnerObjectsXMLPath,
				String.Empty,
				String.Empty,
				"Partner",
				true,
				true,
				true,
				true
				);
		}	
	}
}
