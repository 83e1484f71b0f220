/*
 * Holds the settings for one database connection and turns them into an OLE DB connection string
 * whose provider and keywords depend on the media type. Trusted mode is chosen either by the flag
 * or by leaving the user empty. The media type also decides which kinds of stored meta data the
 * target is expected to hold.
 */
using System;

namespace garlaVik.Meta
{
	public class Connection
	{
		public Connection()
		{
			m_mediatype = MediaType.mediaUnknown;
			m_server = "";
			m_database = "";
			m_user = "sa";
			m_password = "";
		}
		public Connection(MediaType mtype, bool trusted, string server, string database, string user, string password)
		{
			m_mediatype = mtype;
			m_server = server;
			m_database = database;
			m_user = user;
			m_password = password;
			m_trusted = trusted;
		}
		
		public string OleDbConnectString
		{
			get
			{
				string connstr = "";
				// Single quotes are doubled so each value can sit inside the quoted '{0}'
				// segments; for example, database a'b becomes 'a''b'. A null password becomes
				// empty.
				string dbqs = this.m_database.Replace("'", "''");
				string servqs = this.m_server.Replace("'", "''");
				string userqs = this.m_user.Replace("'", "''");
				string passwqs = (m_password == null ? "" : m_password.Replace("'", "''"));

				// Media types not listed here leave the string empty. The Oracle types ignore
				// Server and use the database as Data Source. For SQL Server with database dev,
				// server srv, user u and password p, the string ends ...Initial Catalog='dev';Data
				// Source='srv';User ID='u';password='p'.
				switch(this.m_mediatype)
				{
					case MediaType.mediaOradb:
					case MediaType.mediaOrarep:					
					case MediaType.VALBETRO_ORACLE8:
					case MediaType.AXAPTA_ORACLE8:
					case MediaType.AXAPTA_ORACLE9:
					connstr = String.Format("Provider=OraOLEDB.Oracle;OleDb.Net=true;Data Source={0};", dbqs);
						if(this.TrustedConnection)
							connstr += "OSAuthent=1";
						else
							connstr += String.Format("User ID='{0}';password='{1}'", userqs, passwqs);
						break;
					case MediaType.mediaSybdb:
					case MediaType.mediaSybrep:
					case MediaType.mediaSybB1:
						connstr = String.Format("Provider=Sybase.ASEOLEDBProvider;Server Name={0};Initial Catalog='{1}';", servqs, dbqs);
						if(this.TrustedConnection)
							connstr += "OSAuthent=1";
						else
							connstr += String.Format("User ID='{0}';password='{1}'", userqs, passwqs);
						break;
					case MediaType.mediaSsdb:
					case MediaType.mediaSsrep:
					case MediaType.mediaSsB1:
						connstr = String.Format("Provider=SQLOLEDB.1;Persist Security Info=False;Initial Catalog='{0}';Data Source='{1}';", dbqs, servqs);
						if(this.TrustedConnection)
							connstr += "Trusted_Connection=yes";
						else
							connstr += String.Format("User ID='{0}';password='{1}'", userqs, passwqs);
						break;
				}
				return connstr;
			}
		}

		public bool IsEmpty
		{
			get
			{
				return (this.m_server == "" || this.m_database == "");
			}
		}

		public bool TrustedConnection
		{
			get
			{
				// An empty user forces trusted mode even when the flag is false, so setting this
				// property to false has no effect while User is empty.
				return (this.m_user == "" || m_trusted);
			}
			set
			{
				m_trusted = value;
			}
		}

		public MediaType ConnectionType { get { return m_mediatype; } set { m_mediatype = value; } }

		/// <summary>
		/// True for the db, B1 and Oracle-based media types. The rep types answer true to
		/// HasBinaryImage instead, and no type answers true to both.
		/// </summary>
		internal bool HasIXMTables()
		{
			switch (m_mediatype)
			{
				case MediaType.mediaSsdb:
				case MediaType.mediaOradb:
				case MediaType.mediaSybdb:
				// The meta databases the user-defined fields read hold the IXM tables too.
				case MediaType.mediaSsB1:
				case MediaType.mediaSybB1:
				case MediaType.VALBETRO_ORACLE8:
				case MediaType.AXAPTA_ORACLE8:
				case MediaType.AXAPTA_ORACLE9:
					return true;
				default:
					return false;
			}
		}

		internal bool HasBinaryImage()
		{
			switch (m_mediatype)
			{
				case MediaType.mediaSsrep:
				case MediaType.mediaOrarep:
				case MediaType.mediaSybrep:
					return true;
				default:
					return false;
			}
		}

		public string Server { get { return m_server; } set { m_server = value; } }
		public string Database { get { return m_database; } set { m_database = value; } }
		public string User { get { return m_user; } set { m_user = value; } }
		public string Password { get { return m_password; } set { m_password = value; } }
		public int Timeout { get { return m_timeout; } set { m_timeout = value; } }

		private MediaType m_mediatype;
		private string m_server = "";
		private string m_database = "";
		private string m_user = "sa";
		private string m_password = "";
		private bool m_trusted = false;
		private int m_timeout = 30;

	}
}
