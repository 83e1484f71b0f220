/*
 * Holds one repository session: the OleDb connection, the meta class store, the meta object store,
 * and the notes and database-list providers that all hang off it. An Open overload picks a media
 * type from the provider and either opens the database directly and loads every store, or imports
 * a versioned repository or XML files into a garlaVik.Meta.MetaStore and copies it in through
 * MetaConverter. The stores issue their SQL through GetCommand, which adapts quoting for Sybase
 * and fills the table-owner prefix. Status reports the outcome of the last Open.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Reflection;

namespace garlaVik.EVRALIX.FenreTec
{
	[ System.Runtime.InteropServices.Guid("840415A6-73D8-4c1f-A8E1-26802571EC0C")]
	[ System.Runtime.InteropServices.ClassInterface( System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	[ System.Runtime.InteropServices.ComVisible(true) ]
	public class CIXMetaConnection
	{
		private CIXDbasesDbProvider m_databases;
		private CIXNotes m_notes;
		private CIXMetaClassStore m_mcs;
		private CIXMetaObjectStore m_mos;
		/// <summary>
		/// These interface fields point to the same objects as m_mcs and m_mos.
		/// </summary>
		private IIXMetaClassStore m_ics;
		private IIXMetaObjectStore m_ios;
		private string m_status = "";
		private string m_server = "";
		private string m_database = "";
		private string m_user = "sa";
		private string m_password = "";
		/// <summary>
		/// Used by the parameterless Open overloads, along with the stored server, database, user
		/// and password.
		/// </summary>
		private bool m_trusted = true;
		private OleDbConnection m_conn;
		private garlaVik.Meta.MediaType m_mediatype;
		/// <summary>
		/// Substituted for every ¤ in SQL passed to GetCommand. It is set only by Open, so it is
		/// empty until a table owner is given.
		/// </summary>
		internal string TablePrefix = "";

		public CIXMetaConnection()
		{
			// check auth
			Assembly auth = Assembly.GetCallingAssembly();
			AssemblyName an = auth.GetName();
			Version av = (auth == null? null : an.Version);
			// A calling assembly with this name and a version below 1.2 gets a message, and the
			// application exits. No stores are created in that case, so m_status stays empty.
			if (an.Name == "IXMBrowser" && (av == null || (av.Major <= 1 && av.Minor < 2))) 
			{
				MessageBox.Show("Unauthorized access to XLReporter metadata.");
				Application.Exit();
			}
			else
			{
				m_status = "OK";
				m_mcs = new CIXMetaClassStore(this);
				m_mos = new CIXMetaObjectStore(this,m_mcs);
				m_ics = m_mcs;
				m_ios = m_mos;
				m_notes =  new CIXNotesDefaultProvider();
				m_databases = new CIXDbasesDbProvider(this);
				m_conn = null;
			}
		}
		public bool Open() 
		{
			return Open(m_trusted,m_server,m_database,m_user,m_password,"");
		}
		public bool Open(string server,string database) 
		{
			return Open(m_trusted,server,database,m_user,m_password,"");
		}
		public void Clear() 
		{
			m_notes.Clear();
			m_mos.Clear();
			m_ics.Clear();
			m_ios.Clear();
		}
		public bool OpenXML(string filepath1, string filepath2)
		{
			// The current notes, class store and object store are emptied before the import, so
			// the XML replaces rather than merges with loaded content.
			Clear();
			MetaConverter conv = new MetaConverter();
			this.m_notes = new CIXNotesDefaultProvider();
			this.m_databases = new CIXDbasesDbProvider(this);
			garlaVik.Meta.MetaStore store = new garlaVik.Meta.MetaStore();
			// An empty path skips that file. Both files are imported into one MetaStore before
			// conversion, and the method returns true whenever no exception occurs.
			if (filepath1 != "")
			{
				store.ImportXML(filepath1);
			}
			if (filepath2 != "")
			{
				store.ImportXML(filepath2);
			}
			conv.MetaStoreToMetaNet(this,store);
			return true;
		}
		public bool Open(
			DBProvider provider,
			string name,
			string version,
			bool trusted,
			string server,
			string database,
			string user,
			string password,
			string tableOwner) 
		{
			// A non-empty version means a repository import: media type Sybase→Sybrep, Oracle 8 or
			// 9→Orarep, anything else→Ssrep. The data is then copied in by MetaConverter without
			// opening m_conn.
			if (version != null && version.Length > 0) 
			{
				this.m_mediatype = provider == DBProvider.dbpSybase ? 
					garlaVik.Meta.MediaType.mediaSybrep :
					provider == DBProvider.dbpORACLE8 || provider == DBProvider.dbpORACLE9 ?
					garlaVik.Meta.MediaType.mediaOrarep :
					garlaVik.Meta.MediaType.mediaSsrep;
				MetaConverter conv = new MetaConverter();
				this.m_notes = new CIXNotesDefaultProvider();
				this.m_databases = new CIXDbasesDbProvider(this);
				garlaVik.Meta.MetaStore store = new garlaVik.Meta.MetaStore();
				store.Server = server;
				store.Database = database;
				store.User = user;
				store.Password = password;
				store.ImportDB(name, version,m_mediatype);
				return conv.MetaStoreToMetaNet(this,store);
			}
			else 
			{
				// An empty version opens the database itself, using the matching db media types,
				// and delegates to the six-argument Open.
				m_mediatype = provider == DBProvider.dbpSybase ? 
					garlaVik.Meta.MediaType.mediaSybdb :
					provider == DBProvider.dbpORACLE8 || provider == DBProvider.dbpORACLE9 ?
					garlaVik.Meta.MediaType.mediaOradb :
					garlaVik.Meta.MediaType.mediaSsdb;
				return this.Open(trusted,server,database,user,password,tableOwner);
			}
		}
		public bool Open(bool trusted,
			string server,
			string database,
			string user,
			string password,
			string tableOwner) 
		{
			// The prefix is set only for a non-empty owner. Otherwise any prefix from an earlier
			// Open stays in effect.
			if (tableOwner.Length > 0) 
			{
				this.TablePrefix = tableOwner + ".";
			}
			m_status = "OK";
			m_user = user;
			m_password = password;
			m_server = server;
			m_database = database;
			m_trusted = trusted;
			try 
			{
				garlaVik.Meta.Connection conn = new garlaVik.Meta.Connection(
					m_mediatype,trusted,server,database,user,password);
				conn.TrustedConnection = trusted;
				String connectString = conn.OleDbConnectString;
				m_conn = new OleDbConnection(connectString);
				m_conn.Open();
				// The object store is loaded only after the class store loads successfully. The
				// failing stage is recorded in Status, but notes and databases are still loaded.
				if(m_ics.Load()) 
				{
					if (!m_ios.Load()) 
					{
						m_status = "Could not load from metaobject store.";
					}
				}
				else 
				{
					m_status = "Could not load from metaclass store.";
				}
				m_notes = new CIXNotesDbProvider(this);
				m_notes.Load();
				m_databases = new CIXDbasesDbProvider(this);
				m_databases.Load();
			} 
			catch(Exception e) 
			{
				// Any exception becomes the Status text, so the method returns false instead of
				// throwing.
				m_status = e.Message;
			}
			// True only when Status was not changed from "OK" by a load failure or exception.
			return m_status == "OK";
		}

		public void Close() 
		{
			if (m_conn != null) 
			{
				m_conn.Close();
				m_conn.Dispose();
				m_conn = null;
			}
		}

		public string Status 
		{
			get 
			{
				return m_status;
			}
		}

		public bool HasNote(string id) 
		{
			return m_notes.Exists(id);
		}

		public string GetNote(string id) 
		{
			return m_notes.Exists(id) ?  m_notes[id].note : "";
		}
		public string GetNoteByIndex(int index) 
		{
			return m_notes[index].note;
		}
		public string GetNoteId(int index) 
		{
			return m_notes[index].key;
		}
		public DateTime GetNoteModified(int index) 
		{
			return m_notes[index].modified;
		}
		public string GetNoteAccess(int index) 
		{
			return m_notes[index].access;
		}
		public bool NoteAccepts(int index, string acc) 
		{
			return m_notes[index].Accepts(acc);
		}
		public void DeleteNote(string id) 
		{
			// Deleting writes an empty note under the same id rather than removing the entry.
			m_notes[id] = new Note(id,"","",DateTime.Now);
		}
		public void PutNote(string id,string note, string access,DateTime modified) 
		{
			m_notes[id] = new Note(id,note,access,modified);
		}
		public int NoteCount
		{
			get 
			{
				return m_notes.Count;
			}
		}
		public string NotesXml
		{
			get 
			{
				StringBuilder b = new StringBuilder();
				System.Xml.XmlTextWriter w = new System.Xml.XmlTextWriter(
					new StringWriter(b));
				CIXXmlGen gen = new CIXXmlGen(m_ics,m_ios);
				// Exports with the "*" filter and all four flags false.
				gen.Export(w,"*",false,false,false,false);
				return b.ToString();
			}
		}
		public string DefaultAccess 
		{
			get 
			{
				// Falls back to a built-in default when no note with id "Access" exists.
				return this.m_notes.Exists("Access") ?
					m_notes["Access"].note : "garlaVik+Partner-";
			}
		}

		public IIXMetaObjectStore MetaObjectStore 
		{
			get 
			{
				return m_ios;
			}
		}
		public IIXMetaClassStore MetaClassStore 
		{
			get 
			{
				return m_ics;
			}
		}
		public string Server 
		{
			get 
			{
				return m_server;
			}
		}
		public string Database 
		{
			get 
			{
				return m_database;
			}
		}
		public string User 
		{
			get 
			{
				return m_user;
			}
		}
		public string Password 
		{
			get 
			{
				return m_password;
			}
		}
		public OleDbConnection Connection 
		{
			get 
			{
				return m_conn;
			}
		}
		public void AddDbase(string name,Dbase db) 
		{
			this.m_databases.Insert(name,db);
		}
		public void UpdateDbase(string name, Dbase db) 
		{
			this.m_databases.Update(name,db);
		}
		public void DeleteDbase(string name)
		{
			this.m_databases.Delete(name);
		}
		
		public int DbaseCount 
		{
			get 
			{
				return m_databases.Count;
			}
		}	
		public Dbase GetDbase(string name)
		{
			return this.m_databases[name];
		}
		public Dbase GetDbase(int index)
		{
			return this.m_databases[index];
		}
		internal System.Data.OleDb.OleDbCommand GetCommand(string sql)
		{
			string s = sql;
			// The provider name is matched case-insensitively. For Sybase all double quotes are
			// removed, so "classid" becomes classid. With owner dbo, ¤SXRCD becomes dbo.SXRCD.
			if (this.Connection.Provider.ToLower().IndexOf("sybase") >= 0)
			{
				s = s.Replace("\"","");
			}
			return new System.Data.OleDb.OleDbCommand(s.Replace("¤",this.TablePrefix),this.Connection);
		}
		internal System.Data.OleDb.OleDbCommand GetCommand(string sql,params string[] columns)
		{
			string s = sql;
			if (this.Connection.Provider.ToLower().IndexOf("sybase") >= 0)
			{
				// sql must contain {0} for the column list. For Sybase, columns name and type give
				// [name],[type], and other providers get "name","type".
				s = string.Format(sql,"[" + String.Join("],[",columns) + "]");
			}
			else
			{
				s = string.Format(sql,"\"" + String.Join("\",\"",columns) + "\"");
			}
			return new System.Data.OleDb.OleDbCommand(s.Replace("¤",this.TablePrefix),this.Connection);
		}
	}
}
