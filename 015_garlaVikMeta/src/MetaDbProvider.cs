using System;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.IO;


namespace garlaVik.Meta
{
  ///<summary>
  ///<para>Responsible for acquiring and saving MetaObject image from and to a database</para>
  /// </summary>
	internal class MetaDbProvider
	{
		private OleDbCommand m_cmd;
    private MetaStore m_store;
    private int m_id;
    private Connection m_connection;
    /// <summary>
    /// Empty by default, which puts the temporary file at the root-relative path "\_X.tmp".
    /// </summary>
    private string m_tempdir="";
    private StreamWriter m_writer;
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="ms"></param>
		internal MetaDbProvider(MetaStore ms)
		{
      // m_cmd is created per insert batch and shared with the row callbacks, so one provider must
      // not run two saves at once.
      m_store = ms;
      m_cmd = null;
      m_connection=new Connection();
		}

    /// <summary>
    /// Database connection for this DbProvider.
    /// </summary>
    internal Connection Connection
    {
      get
      {
        return m_connection;
      }
      set
      {
        m_connection=value;
      }
    }

    /// <summary>
    /// Method for bulk copy.
    /// Returns the number of rows in table SXRNO.
    /// </summary>
    internal int NoteRows
    {
      get
      {
        return RowsInTable("SXRNO");
      }
    }
    /// <summary>
    /// Method for bulk copy.
    /// Returns the number of rows in table SXRCD.
    /// </summary>
    internal int ClassDefRows
    {
      get
      {
        return RowsInTable("SXRCD");
      }
    }
    /// <summary>
    /// Method for bulk copy.
    /// Returns the number of rows in table SXRPD.
    /// </summary>
    internal int PropertyDefRows
    {
      get
      {
        return RowsInTable("SXRPD");
      }
    }

    /// <summary>
    /// Method for bulk copy.
    /// Returns the number of rows in table SXRET.
    /// </summary>
    internal int EnumTypeRows
    {
      get
      {
        return RowsInTable("SXRET");
      }
    }
    /// <summary>
    /// Method for bulk copy.
    /// Returns the number of rows in table SXREV.
    /// </summary>
    internal int EnumValueRows
    {
      get
      {
        return RowsInTable("SXREV");
      }
    }

    /// <summary>
    /// Method for bulk copy.
    /// Returns the number of rows in table SXROB.
    /// </summary>
    internal int ObjectRows
    {
      get
      {
        return RowsInTable("SXROB");
      }
    }
    /// <summary>
    /// Method for bulk copy.
    /// Returns the number of rows in table SXRPR.
    /// </summary>
    internal int ValueRows
    {
      get
      {
        return RowsInTable("SXRPR");
      }
    }
    /// <summary>
    /// Method for bulk copy.
    /// Returns the number of rows in table SXRRE.
    /// </summary>
    internal int RelationRows
    {
      get
      {
        return RowsInTable("SXRRE");
      }
    }

    /// <summary>
    /// Method for bulk copy.
    /// Returns the number of rows in a table.
    /// </summary>
    /// <param name="tablename"></param>
    /// <returns></returns>
    private int RowsInTable(string tablename)
    {
      OleDbConnection conn=new OleDbConnection(m_connection.OleDbConnectString);
      OleDbCommand cmd=GetCommand("SELECT COUNT(*) FROM " + tablename,conn);
      conn.Open();
      // COUNT(*) is cast straight to int, which relies on the provider returning an Int32 for it.
      int n=(int)cmd.ExecuteScalar();
      conn.Close();
      return n;
    }

    /// <summary>
    /// Method for bulk copy.
    /// A temporary directory where the bulk copy de bulk copy in files before
    /// uploaded to the database.
    /// </summary>
    internal string TempDir
    {
      get
      {
        return m_tempdir;
      }
      set
      {
        m_tempdir=value;
      }
    }

    /// <summary>
    /// Load notes.
    /// 
    /// </summary>
    internal void LoadNotes()
    {
    	Notes notes=m_store.Notes;
      OleDbCommand cmd=null;
      OleDbDataReader rdr=null;
      OleDbConnection conn=null; 
      string sql=
	    "SELECT \"noteid\",\"notetext\", \"access\",\"modified\" " +
	    "FROM SXRNO ORDER BY \"noteid\"" ;
      try
      {
      	// connect to a database
      	conn=new OleDbConnection(m_connection.OleDbConnectString);
	      conn.Open();
        // get query and read
	      cmd=GetCommand(sql,conn);
        rdr=cmd.ExecuteReader();
        // Notes are cleared only after the reader opened. Rows are keyed by noteid, so a duplicate
        // key keeps the last row.
        notes.Clear();
        string key,note,access;
        DateTime modified;
        while (rdr.Read())
        {
          key=rdr.GetString(0);
          // NULL text and access become empty strings. The bulk writer turns empty strings into a
          // NUL field again.
          note=rdr.IsDBNull(1)?"":rdr.GetString(1);
          access=rdr.IsDBNull(2)?"":rdr.GetString(2);
          // A NULL modified timestamp is replaced by the load time, so saving again writes that
          // time back.
          modified=rdr.IsDBNull(3)?DateTime.Now:rdr.GetDateTime(3);
          notes[key]=new Note(key,note,access,modified);
        }
      }
      catch(Exception e)
      {
      	MetaStoreException me=new MetaStoreException("Could not load notes",e);
		    me.Source="LoadNotes";
		    throw me;
      }
      finally
      {
        if (conn!=null)
          conn.Close();
        if (rdr!=null)
          rdr.Close();
        if (cmd!=null)
          cmd.Dispose();
      }
    } // LoadNotes

    /// <summary>
    /// Load enums.
    /// </summary>
    internal void LoadEnums()
    {
      OleDbCommand cmd=null;
      OleDbDataReader rdr=null;
      OleDbConnection conn=null; 
			MetaClasses meta=m_store.MetaClasses;

      string sql1=
    	"SELECT \"enumid\",\"name\",\"type\" FROM SXRET ORDER BY \"name\"" ;
    
      string sql2=
      "SELECT \"enumid\",\"name\",\"ivalue\" FROM SXREV ORDER BY \"enumid\",\"name\"";

      try
      {
	      // connect to a database
	      conn=new OleDbConnection(m_connection.OleDbConnectString);
	      conn.Open();
	      // query to load enum definitions
	      cmd=GetCommand(sql1,conn);
	      rdr=cmd.ExecuteReader();
        // Existing enum types are cleared only after the first query succeeds, so a failed connect
        // leaves the old set in place.
        meta.ClearEnumTypes();
        while (rdr.Read())
        {
	    		MetaEnumType et=new MetaEnumType();
	    		et.ID=GetInt32(rdr,0);
	    		et.Name=rdr.IsDBNull(1)?"":rdr.GetString(1);
	    		et.Type=(EnumType)GetInt32(rdr,2);
          meta.AddEnumType(et);
	        } // while classes
		    rdr.Close();
	      // query to load enum values
	      cmd=GetCommand(sql2,conn);
	      rdr=cmd.ExecuteReader();
        while (rdr.Read())
        {
		    	int enumid=GetInt32(rdr,0);
		    	string key= rdr.IsDBNull(1)?"":rdr.GetString(1);
		    	int ivalue=0;
		    	// The type is looked up per value row. Values for an enumid with no SXRET row fail
		    	// at et.Add and abort the load.
		    	MetaEnumType et=meta.GetEnumType(enumid);
		    	ivalue=GetInt32(rdr,2);
		    	et.Add(key,ivalue);
        } // while
      }
      catch(Exception e)
      {
      	MetaStoreException me=new MetaStoreException("Could not load enums",e);
		    me.Source="LoadEnumTypes";
		    throw me;
      }
      finally
      {
        if (conn!=null)
          conn.Close();
        if (rdr!=null)
          rdr.Close();
        if (cmd!=null)
          cmd.Dispose();
      }
    } // LoadEnumTypes

    /// <summary>
    /// Load class and properties definitions.
    /// </summary>
    internal void LoadClassDefs()
    {
      OleDbCommand cmd=null;
      OleDbDataReader rdr=null;
      OleDbConnection conn=null; 
			MetaClasses meta=m_store.MetaClasses;

      string sql1=
    	"SELECT \"classid\", \"name\",\"descriptio\" FROM SXRCD ORDER BY \"name\"";
    	
    	
      string sql2=
      "SELECT \"propdefid\",\"classid\",\"seqno\",\"name\",\"descriptio\",\"type\",\"minoccurs\",\"maxoccurs\",\"classrefid\",\"enumid\" " +
        "FROM SXRPD ORDER BY \"classid\",\"seqno\",\"name\"" ;

      try
      {
	      // connect to database
	      conn=new OleDbConnection(m_connection.OleDbConnectString);
	      conn.Open();
	      // query for classes
	      cmd=GetCommand(sql1,conn);
        rdr=cmd.ExecuteReader();
        // do all classes
        meta.ClearMetaClasses();
        while (rdr.Read())
        {
          MetaClass newClass=new MetaClass();
          newClass.ID=GetInt32(rdr,0);
          newClass.Name=rdr.IsDBNull(1)?"":rdr.GetString(1);
          newClass.Description=rdr.IsDBNull(2)?"":rdr.GetString(2);
          meta.AddMetaClass(newClass);
        } // while classes
	      rdr.Close();
        
        // query for property definitions
	      cmd=GetCommand(sql2,conn);
        rdr=cmd.ExecuteReader();
        int cid,pdid;
	    	MetaClass mc;
	    	MetaPropertyDef mpd; 
        while (rdr.Read())
        { // do all property definitions
          pdid=GetInt32(rdr,0);
          cid=GetInt32(rdr,1);
          // Property rows are ordered by classid then seqno, so definitions are added to each
          // class in sequence order. An unknown classid makes mc null and the row fails with the
          // whole load.
          mc=meta.FindById(cid);
          mpd=new MetaPropertyDef(mc,meta);
          mc.LoadPropertyDef(mpd);
  
  				// non unique property def loaded id different from default
          mpd.ID=pdid;
          // read data
          mpd.SeqNo=GetInt32(rdr,2);
          mpd.Name=rdr.IsDBNull(3)?"":rdr.GetString(3);
          mpd.Description=rdr.IsDBNull(4)?"":rdr.GetString(4);
          PropType pt=(PropType)GetInt32(rdr,5);
          mpd.PropertyType=pt;
          mpd.MinOccurs=GetInt32(rdr,6);
          mpd.MaxOccurs=GetInt32(rdr,7);
          int rcid=GetInt32(rdr,8);//class ref id
          // A related class is attached only when the stored id is non-zero and the definition is
          // a reference. Zero is the "none" value written by PropertyDefInsert.
          if (rcid!=0 && mpd.IsReference)
            mpd.RelatedMetaClass=meta.FindById(rcid);
          int etid=GetInt32(rdr,9);//enum type id
          // As with classes, zero means no enum type. The enum must already be loaded by
          // LoadEnums.
          if (etid!=0 && mpd.IsEnum)
            mpd.RelatedEnumType=meta.GetEnumType(etid);
        } // while
			} // try
      catch(Exception e)
      {
      	MetaStoreException me=new MetaStoreException("Could not load class definitions",e);
		    me.Source="LoadClassDefs";
		    throw me;
      }
      finally
      {
        if (conn!=null)
          conn.Close();
        if (rdr!=null)
          rdr.Close();
        if (cmd!=null)
          cmd.Dispose();
      }
    } // LoadClassDefs


		/// <summary>
		/// Load meta objects.
		/// </summary>
    internal void LoadMetaObjects()
    {
      MetaObjects objs=m_store.MetaObjects;
      MetaClasses meta=m_store.MetaClasses;

      // query that selects all objects
      string o_sql=
	    "SELECT \"objid\",\"classid\",\"name\",\"descriptio\",\"created\", \"access\", \"searchstri\" " +
	           "FROM SXROB ORDER BY \"name\",\"objid\"";

      // query that selects all aggregate and associate relations
      string m_sql=
      "SELECT \"relid\",\"objidfrom\",\"propdefid\",\"seqno\",\"objidto\" " +
        "FROM SXRRE  ORDER BY \"objidfrom\",\"propdefid\",\"seqno\"";


      // query that selects property values ordered by object id
      string v_aql=
      "SELECT \"propid\",\"objid\",\"propdefid\",\"ivalue\",\"fvalue\",\"cvalue\" " +
        "FROM SXRPR ORDER BY \"objid\",\"propdefid\"";

      OleDbCommand cmd=null;
      OleDbDataReader rdr=null;
      OleDbConnection conn=null; 


      try
      {// load MetaObjects and MetaValues

	      // connect to database
	      conn=new OleDbConnection(m_connection.OleDbConnectString);
	      conn.Open();
	      // query MetaObjects
	      cmd=GetCommand(o_sql,conn);
        rdr=cmd.ExecuteReader();
        // load MetaObjects from query
        objs.Clear();
        int cid,oid;
        MetaObject mo;
        while (rdr.Read())
        {
          cid=GetInt32(rdr,1); // class id
          oid=GetInt32(rdr,0); // object id
          // The class is looked up by id and may be null if classid is unknown; CreateMetaObject
          // receives it as is.
          mo=objs.CreateMetaObject(oid,meta.FindById(cid),null,null);
          mo.Name=rdr.IsDBNull(2)?"":rdr.GetString(2);
          mo.Description=rdr.IsDBNull(3)?"":rdr.GetString(3);
          // created is read without a null check; a NULL here throws and aborts the load.
          mo.Created=rdr.GetDateTime(4);
          mo.Access=rdr.IsDBNull(5)?"":rdr.GetString(5);
          mo.SearchString=rdr.IsDBNull(6)?"":rdr.GetString(6);
          // Objects read from the database are marked Normal so they do not count as newly created
          // or changed.
          mo.State=ObjectState.Normal;
        } // while objects
	      rdr.Close();
        // query MetaLists
	      cmd=GetCommand(m_sql,conn);
        rdr=cmd.ExecuteReader();
        // load MetaLists from query
        int fromid=-1;
        MetaObject mfrom=null;
        int pid,pdid,toid;
        MetaObject mto;
        MetaPropertyDef mpd;
        MetaStoreException mse;
        while (rdr.Read())
        {
          pid=GetInt32(rdr,1); // parent id
          pdid=GetInt32(rdr,2); // property def id
          // The sequence number is read but discarded. List order comes from the ORDER BY on
          // seqno, so AddRef must be called in row order.
          GetInt32(rdr,3); // sequence no
          toid=GetInt32(rdr,4); // to object id
          // Relations are ordered by objidfrom, so rows for one parent arrive together. The parent
          // is looked up only when the id changes, e.g. ids 5,5,5,9 cost two lookups. fromid
          // starts at -1 so the first row always triggers a lookup.
          if (pid!=fromid)
          {
            mfrom=objs.FindById(pid);
            fromid=pid;
          }
          mto=objs.FindById(toid);
          // The property definition is resolved through the parent's own class. A propdefid
          // belonging to another class is therefore reported as an unidentifiable relation.
          mpd=mfrom==null?null:mfrom.MetaClass.FindById(pdid);
          // Any unresolved end of a relation aborts the whole load. The outer catch wraps this
          // exception again as "Could not load meta objects".
          if (mfrom==null || mto==null || mpd==null)
          {
            mse=new MetaStoreException(
              string.Format("Cannnot identify relation (from id={0}, to id={1}, property def id={2}",pid,toid,pdid));
            mse.Source="DBPRovider";
            throw mse;
          }

          mfrom.AddRef(mpd,mto);
        } // while MetaLists
	      rdr.Close();
        // query MetaValues
	      cmd=GetCommand(v_aql,conn);
        rdr=cmd.ExecuteReader();
        // load MetaValues from query
        MetaObject curr_prnt=null;
        int last_pid=-1;
        while (rdr.Read())
        {
          int pvid=GetInt32(rdr,0); // value id, not used in this version
          pid=GetInt32(rdr,1); // parent id
          pdid=GetInt32(rdr,2); // property def id
          // Values are ordered by objid, and the same cache-on-change scheme as for relations
          // applies. last_pid starts at -1 so the first row is always looked up.
          if (pid!=last_pid)
          {
            curr_prnt=objs.FindById(pid);
            if (curr_prnt==null)
            { 
              mse=new MetaStoreException(string.Format("MetaObject id={0} not found",pid));
              mse.Source="DBProvider";
              throw mse;
            }
            last_pid=pid;
          }
          mpd=curr_prnt.MetaClass.FindById(pdid);
          if (mpd==null)
          { 
	          mse=new MetaStoreException(string.Format("Property definition id={0} not found",pdid));
	          mse.Source="DBProvider";
	          throw mse;
          }
          // Rows whose definition is neither a value nor an enum, e.g. a reference, are skipped
          // silently.
          if (mpd.IsValue || mpd.IsEnum)
          { // MetaValue
            object val=null;
            if (mpd.IsValue)
            {
              switch(mpd.PropertyType)
              { // read type specific value
	              case PropType.PropTypeInteger:
		              val=GetInt32(rdr,3);
		              break;
	              case PropType.PropTypeFloat:
		              // Float reads assume a non-null fvalue column. An unmatched property type
		              // leaves val null, and no value is set.
		              val=(double)rdr.GetDouble(4);
		              break;
	              case PropType.PropTypeString:
		              val=rdr.IsDBNull(5)?"":rdr.GetString(5);
		              break;
              }
            }
            if (mpd.IsEnum)
            {
              // Enum values are stored in ivalue for integer enums but in cvalue as a string for
              // byte enums. The writers here put enum values into ivalue, so a byte enum with an
              // empty cvalue is read from ivalue. RelatedEnumType must be set, which requires
              // LoadEnums before LoadClassDefs.
              switch (mpd.RelatedEnumType.Type)
              {
                case EnumType.EnumTypeInteger:
                  val=GetInt32(rdr,3);
                  break;
                case EnumType.EnumTypeByte:
                  val=rdr.IsDBNull(5)||rdr.GetString(5)==""?(object)GetInt32(rdr,3):rdr.GetString(5);
                  break;
              }
            }
            // A null val means nothing was stored, so the object keeps whatever default SetValue
            // would otherwise replace.
            if (val!=null)
              curr_prnt.SetValue(mpd,val);
          } // if MetaValue
        } // while outer
        // all MetaObjects, MetaLists and MetaValues loaded
      } // try blocks
      catch(Exception e)
      {
      	MetaStoreException me=new MetaStoreException("Could not load meta objects",e);
		    me.Source="LoadMetaObjects";
		    throw me;
      }
      finally
      {
        if (conn!=null)
          conn.Close();
        if (rdr!=null)
          rdr.Close();
        if (cmd!=null)
          cmd.Dispose();
      }
    } // LoadMetaObjects


    /// <summary>
    /// Load meta objects with database type and name specified.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="version"></param>
    /// <param name="mtype"></param>
    internal void Load(string name, string version, MediaType mtype)
    {
      // Setting ConnectionType changes how GetInt32 reads integers and which IdInsert branch runs,
      // so it must precede any loading.
      m_connection.ConnectionType=mtype;
      // Relational tables take precedence over a binary image. If the connection has neither,
      // nothing is loaded and the store is left unchanged.
      if (m_connection.HasIXMTables())
        LoadMetaTables();
      else if (m_connection.HasBinaryImage())
        LoadRepository(name, version);
    } // Load(name,mtype)

    /// <summary>
    /// Load meta tables.
    /// </summary>
    private void LoadMetaTables()
    {
      // The order matters. Enum types must exist before class definitions resolve enumid, and
      // classes and property definitions must exist before objects, relations and values are
      // resolved.
      LoadNotes();
      LoadEnums();
      LoadClassDefs();
      LoadMetaObjects();
    }

    /// <summary>
    /// Load meta objects from binary image from a repository.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="version"></param>
    private void LoadRepository(string name, string version)
    {
      // The repository entry is identified by name and version and read as a complete image.
      RepositoryInfo ri=new RepositoryInfo(name,version,RepositoryContents.Complete);
      byte[] image=RepositoryManager.Load(m_connection,ri);
      m_store.Deserialize(image);
    }
    

    /// <summary>
    /// Save meta objects (using INSERT) with mediatype specified.
    /// </summary>
    /// <param name="mtype"></param>
    internal void NormalSave(string name,string version,MediaType mtype)
    {
      m_connection.ConnectionType=mtype;
      if (m_connection.HasIXMTables())
        SaveMetaTables();
      else if (m_connection.HasBinaryImage())
        SaveRepository(name,version);
    }

    /// <summary>
    /// Save meta objects (using INSERT) into binary image in a repository.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="version"></param>
    private void SaveRepository(string name, string version)
    {
      byte[] image=m_store.Serialize();
      RepositoryInfo ri=new RepositoryInfo(name,version,RepositoryContents.Complete);
      // The image is serialized from the whole store before saving. The two flags are passed to
      // RepositoryManager.Save unchanged.
      RepositoryManager.Save(m_connection,ri,true,true,image);
    }

    /// <summary>
    /// Save meta objects (using INSERT) into meta tables.
    /// </summary>
    private void SaveMetaTables()
    {
      OleDbConnection conn=null;
      OleDbTransaction trans=null;
      Connection conn2=null;
      
      conn2=new Connection(m_connection.ConnectionType,
        m_connection.TrustedConnection,
        m_connection.Server,
        m_connection.Database,
        m_connection.User,
        m_connection.Password);
      // A separate Connection with a 300 second timeout is built from the same settings, so long
      // insert runs do not use the default timeout of m_connection.
      conn2.Timeout=300;

      conn=new OleDbConnection(conn2.OleDbConnectString);
      try
      {
        conn.Open();
        // All deletes and inserts share one transaction. Any failure rolls back to the previous
        // table contents.
        trans=conn.BeginTransaction(IsolationLevel.ReadCommitted);

        // Children are deleted before parents: relations and values, then objects, enum values,
        // enum types, property definitions, classes, notes. Inserts then run parents first, so
        // referencing rows never precede their targets.
        DeleteAll("SXRRE",conn,trans);
        DeleteAll("SXRPR",conn,trans);
        DeleteAll("SXROB",conn,trans);
        DeleteAll("SXREV",conn,trans);
        DeleteAll("SXRET",conn,trans);
        DeleteAll("SXRPD",conn,trans);
        DeleteAll("SXRCD",conn,trans);
        DeleteAll("SXRNO",conn,trans);
        
        InsertNotes(conn,trans);
        InsertEnumTypes(conn,trans);
        InsertEnumValues(conn,trans);
        InsertClassDefs(conn,trans);
        InsertPropertyDefs(conn,trans);
        InsertObjects(conn,trans);
        InsertProperties(conn,trans);
        InsertRelations(conn,trans);

        trans.Commit();
      }
      catch(MetaStoreException ms)
      {
        // A MetaStoreException is rethrown unwrapped after rollback. Other exceptions are wrapped
        // with server and database in the message.
        if (trans!=null)
          trans.Rollback();
        throw ms;
      }
      catch(Exception e)
      {
        if (trans!=null)
          trans.Rollback();
        MetaStoreException m=new
          MetaStoreException("Could not save to database " +
          m_connection.Server + "." + m_connection.Database +
          ", using inserts",e);
        m.Source="MetaDbProvider";
        throw m;
      }
      finally
      {
        if (conn!=null)
          conn.Close();
      }
    } // SaveMetaTables

		/// <summary>
		/// Is this connected to a sql server (sybase)?
		/// </summary>
    /// <param name="conn"></param>
		/// <returns></returns>
		private bool IsSybase(OleDbConnection conn)
		{ // wired in!!
			// The check is a case-insensitive substring match on the OLE DB provider name, not on
			// the MediaType of m_connection.
			return conn.Provider.ToLower().IndexOf("sybase")>=0; 
		} // IsSybase

    /// <summary>
    /// Create OleDbCommand and adjust sql syntax depending on database type.
    /// </summary>
    /// <param name="sql"></param>
    /// <param name="conn"></param>
    /// <returns></returns>
    private OleDbCommand GetCommand(string sql, OleDbConnection conn)
    {
      // Every SQL string in this class quotes its identifiers with double quotes. For a provider
      // whose name contains "sybase" the quotes are stripped, so the same text runs there as plain
      // identifiers. All queries must go through this method for that to apply.
      string sql2 = IsSybase(conn) ? sql.Replace("\"",""):sql;
      return new OleDbCommand(sql2,conn);
    }

    /// <summary>
    /// Save and write notes to database.
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="trans"></param>
    private void InsertNotes(OleDbConnection conn, OleDbTransaction trans)
    {
     string sql=
        "INSERT INTO SXRNO(\"noteid\",\"notetext\",\"modified\",\"access\") "+
				"VALUES(?,?,?,?)";

      // m_cmd is shared with the per-item callbacks, which only set parameter values by position.
      // The parameter order here must match the VALUES list and the callback indexes.
      m_cmd=GetCommand(sql,conn);
      m_cmd.Transaction=trans;

      m_cmd.Parameters.Add("@noteid",OleDbType.VarChar,32);
      m_cmd.Parameters.Add("@notetext",OleDbType.VarChar,512);
      m_cmd.Parameters.Add("@modified",OleDbType.DBTimeStamp);
      m_cmd.Parameters.Add("@access",OleDbType.VarChar,50);
	    
      Notes notes=m_store.Notes;
      notes.ProcessNotes(new Notes.NoteFunc(NoteInsert));
      m_cmd.Dispose();
    } // InsertNotes
    private void InsertNotes(OleDbConnection conn)
    {
     string sql=
        "INSERT INTO SXRNO(\"noteid\",\"notetext\",\"modified\",\"access\") "+
				"VALUES(?,?,?,?)";

      m_cmd=GetCommand(sql,conn);

      m_cmd.Parameters.Add("@noteid",OleDbType.VarChar,32);
      m_cmd.Parameters.Add("@notetext",OleDbType.VarChar,512);
      m_cmd.Parameters.Add("@modified",OleDbType.DBTimeStamp);
      m_cmd.Parameters.Add("@access",OleDbType.VarChar,50);
	    
      Notes notes=m_store.Notes;
      notes.ProcessNotes(new Notes.NoteFunc(NoteInsert));
      m_cmd.Dispose();
    } // InsertNotes
    /// <summary>
    /// Called once per note with m_cmd already prepared by InsertNotes.
    /// </summary>
    private void NoteInsert(Note n)
    {
      m_cmd.Parameters[0].Value=n.key;
      m_cmd.Parameters[1].Value=n.note;
      m_cmd.Parameters[2].Value=n.modified;
      m_cmd.Parameters[3].Value=n.access;
      m_cmd.ExecuteNonQuery();
    } // NoteInsert

    /// <summary>
    /// Save and write enum types to database.
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="trans"></param>
    private void InsertEnumTypes(OleDbConnection conn, OleDbTransaction trans)
    {
      string sql=
        "INSERT INTO SXRET(\"enumid\",\"name\",\"type\") "+
        "VALUES(?,?,?)";

      m_cmd=GetCommand(sql,conn);

      m_cmd.Transaction=trans;

      m_cmd.Parameters.Add("@enumid",OleDbType.Integer);
      m_cmd.Parameters.Add("@name",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@type",OleDbType.Integer);
	    
      MetaClasses mc=m_store.MetaClasses;
      mc.ProcessEnumTypes(new MetaClasses.EnumTypeFunc(EnumTypeInsert));
      m_cmd.Dispose();
    }
    private void InsertEnumTypes(OleDbConnection conn)
    {
      string sql=
        "INSERT INTO SXRET(\"enumid\",\"name\",\"type\") "+
        "VALUES(?,?,?)";

      m_cmd=GetCommand(sql,conn);

      m_cmd.Parameters.Add("@enumid",OleDbType.Integer);
      m_cmd.Parameters.Add("@name",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@type",OleDbType.Integer);
	    
      MetaClasses mc=m_store.MetaClasses;
      mc.ProcessEnumTypes(new MetaClasses.EnumTypeFunc(EnumTypeInsert));
      m_cmd.Dispose();
    }
    private void EnumTypeInsert(MetaEnumType et)
    {
      m_cmd.Parameters[0].Value=et.ID;
      m_cmd.Parameters[1].Value=et.Name;
      m_cmd.Parameters[2].Value=(int)et.Type;
      m_cmd.ExecuteNonQuery();
     }


    /// <summary>
    /// Save and write enum values to database.
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="trans"></param>
    private void InsertEnumValues(OleDbConnection conn, OleDbTransaction trans)
    {
      string sql=
        "INSERT INTO SXREV(\"enumid\",\"name\",\"ivalue\") "+
        "VALUES(?,?,?)";
	    
      m_cmd=GetCommand(sql,conn);

      m_cmd.Transaction=trans;
      
      m_cmd.Parameters.Add("@enumid",OleDbType.Integer);
      m_cmd.Parameters.Add("@name",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@ivalue",OleDbType.Integer);
	    
      MetaClasses mc=m_store.MetaClasses;
      mc.ProcessEnumValues(new MetaClasses.EnumValueFunc(EnumValueInsert));
      m_cmd.Dispose();
     }
    private void InsertEnumValues(OleDbConnection conn)
    {
      string sql=
        "INSERT INTO SXREV(\"enumid\",\"name\",\"ivalue\") "+
        "VALUES(?,?,?)";
	    
      m_cmd=GetCommand(sql,conn);

      m_cmd.Parameters.Add("@enumid",OleDbType.Integer);
      m_cmd.Parameters.Add("@name",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@ivalue",OleDbType.Integer);
	    
      MetaClasses mc=m_store.MetaClasses;
      mc.ProcessEnumValues(new MetaClasses.EnumValueFunc(EnumValueInsert));
      m_cmd.Dispose();
     }
    private void EnumValueInsert(MetaEnumType et, string key,int val)
    {
      m_cmd.Parameters[0].Value=et.ID;
      m_cmd.Parameters[1].Value=key;
      m_cmd.Parameters[2].Value=val;
      m_cmd.ExecuteNonQuery();
    }
    
    /// <summary>
    /// Save and write class deifnitions to database.
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="trans"></param>
    private void InsertClassDefs(OleDbConnection conn, OleDbTransaction trans)
    {
      string sql=
        "INSERT INTO SXRCD(\"classid\",\"name\",\"descriptio\","+
        "\"created\",\"lastmodifi\") " +
        "VALUES(?,?,?,?,?)";

      m_cmd=GetCommand(sql,conn);

      m_cmd.Transaction=trans;
      
      m_cmd.Parameters.Add("@classid",OleDbType.Integer);
      m_cmd.Parameters.Add("@name",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@description",OleDbType.VarChar,255);
      m_cmd.Parameters.Add("@created",OleDbType.DBTimeStamp);
      m_cmd.Parameters.Add("@lastmodified",OleDbType.DBTimeStamp);
     
	    
      MetaClasses mc=m_store.MetaClasses;
      mc.ProcessMetaClasses(new MetaClasses.MetaClassFunc(ClassDefInsert));
      m_cmd.Dispose();
    }
    private void InsertClassDefs(OleDbConnection conn)
    {
      string sql=
        "INSERT INTO SXRCD(\"classid\",\"name\",\"descriptio\","+
        "\"created\",\"lastmodifi\") " +
        "VALUES(?,?,?,?,?)";

      m_cmd=GetCommand(sql,conn);

      m_cmd.Parameters.Add("@classid",OleDbType.Integer);
      m_cmd.Parameters.Add("@name",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@description",OleDbType.VarChar,255);
      m_cmd.Parameters.Add("@created",OleDbType.DBTimeStamp);
      m_cmd.Parameters.Add("@lastmodified",OleDbType.DBTimeStamp);
     
	    
      MetaClasses mc=m_store.MetaClasses;
      mc.ProcessMetaClasses(new MetaClasses.MetaClassFunc(ClassDefInsert));
      m_cmd.Dispose();
    }
    private void ClassDefInsert(MetaClass mc)
    {
      m_cmd.Parameters[0].Value=mc.ID;
      m_cmd.Parameters[1].Value=mc.Name;
      m_cmd.Parameters[2].Value=mc.Description;
      m_cmd.Parameters[3].Value=mc.Created;
      m_cmd.Parameters[4].Value=mc.LastModified;
      m_cmd.ExecuteNonQuery();
    } 

    /// <summary>
    /// Save and write property definitions to database.
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="trans"></param>
    private void InsertPropertyDefs(OleDbConnection conn, OleDbTransaction trans)
    {
      
      string sql=
        "INSERT INTO SXRPD(\"propdefid\",\"classid\",\"seqno\",\"name\",\"category\",\"descriptio\",\"type\","+
        "\"minoccurs\",\"maxoccurs\",\"classrefid\",\"enumid\") " +
        "VALUES(?,?,?,?,?,?,?,?,?,?,?)";

      m_cmd=GetCommand(sql,conn);

      m_cmd.Transaction=trans;

      m_cmd.Parameters.Add("@propdefid",OleDbType.Integer);
      m_cmd.Parameters.Add("@classid",OleDbType.Integer);
      m_cmd.Parameters.Add("@seqno",OleDbType.Integer);
      m_cmd.Parameters.Add("@name",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@category",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@description",OleDbType.VarChar,255);
      m_cmd.Parameters.Add("@type",OleDbType.Integer);
      m_cmd.Parameters.Add("@minoccurs",OleDbType.Integer);
      m_cmd.Parameters.Add("@maxoccurs",OleDbType.Integer);
      m_cmd.Parameters.Add("@classrefid",OleDbType.Integer);
      m_cmd.Parameters.Add("@enumid",OleDbType.Integer);
     

	    
      MetaClasses meta=m_store.MetaClasses;
      meta.ProcessPropertyDefs(new MetaClasses.PropertyDefFunc(PropertyDefInsert));
      m_cmd.Dispose();
    }
    private void InsertPropertyDefs(OleDbConnection conn)
    {
      
      string sql=
        "INSERT INTO SXRPD(\"propdefid\",\"classid\",\"seqno\",\"name\",\"category\",\"descriptio\",\"type\","+
        "\"minoccurs\",\"maxoccurs\",\"classrefid\",\"enumid\") " +
        "VALUES(?,?,?,?,?,?,?,?,?,?,?)";

      m_cmd=GetCommand(sql,conn);

      m_cmd.Parameters.Add("@propdefid",OleDbType.Integer);
      m_cmd.Parameters.Add("@classid",OleDbType.Integer);
      m_cmd.Parameters.Add("@seqno",OleDbType.Integer);
      m_cmd.Parameters.Add("@name",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@category",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@description",OleDbType.VarChar,255);
      m_cmd.Parameters.Add("@type",OleDbType.Integer);
      m_cmd.Parameters.Add("@minoccurs",OleDbType.Integer);
      m_cmd.Parameters.Add("@maxoccurs",OleDbType.Integer);
      m_cmd.Parameters.Add("@classrefid",OleDbType.Integer);
      m_cmd.Parameters.Add("@enumid",OleDbType.Integer);
     

	    
      MetaClasses meta=m_store.MetaClasses;
      meta.ProcessPropertyDefs(new MetaClasses.PropertyDefFunc(PropertyDefInsert));
      m_cmd.Dispose();
    }
    private void PropertyDefInsert(MetaClass mc, MetaPropertyDef mpd)
    {
      m_cmd.Parameters[0].Value=mpd.ID;
      m_cmd.Parameters[1].Value=mc.ID;
      m_cmd.Parameters[2].Value=mpd.SeqNo;
      m_cmd.Parameters[3].Value=mpd.Name;
      m_cmd.Parameters[4].Value=mpd.Category;
      m_cmd.Parameters[5].Value=mpd.Description;
      m_cmd.Parameters[6].Value=(int)mpd.PropertyType;
      m_cmd.Parameters[7].Value=mpd.MinOccurs;
      m_cmd.Parameters[8].Value=mpd.MaxOccurs;
      // A missing related class or enum type is stored as 0, which the loader reads as "none".
      m_cmd.Parameters[9].Value=mpd.RelatedMetaClass==null?
				0:
				mpd.RelatedMetaClass.ID;
      m_cmd.Parameters[10].Value=mpd.RelatedEnumType==null?
				0:
				mpd.RelatedEnumType.ID;;
      m_cmd.ExecuteNonQuery();
     } 

    /// <summary>
    /// Save and write objects to database.
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="trans"></param>
    private void InsertObjects(OleDbConnection conn, OleDbTransaction trans)
    {
      string sql=
        "INSERT INTO SXROB(\"objid\",\"classid\",\"name\",\"descriptio\",\"created\","+
        "\"lastmodifi\",\"access\",\"searchstri\") " +
        "VALUES(?,?,?,?,?,?,?,?)";

      m_cmd=GetCommand(sql,conn);

      m_cmd.Transaction=trans;

      m_cmd.Parameters.Add("@objid",OleDbType.Integer);
      m_cmd.Parameters.Add("@classid",OleDbType.Integer);
      m_cmd.Parameters.Add("@name",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@description",OleDbType.VarChar,255);
      m_cmd.Parameters.Add("@created",OleDbType.DBTimeStamp);
      m_cmd.Parameters.Add("@lastmodified",OleDbType.DBTimeStamp);
      m_cmd.Parameters.Add("@access",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@searchstring",OleDbType.VarChar,200);
     
	    
      MetaObjects objs=m_store.MetaObjects;
      objs.ProcessAllObjects(new MetaStore.MetaObjectFunc(MetaObjectInsert));
      m_cmd.Dispose();
    }
    private void InsertObjects(OleDbConnection conn)
    {
      string sql=
        "INSERT INTO SXROB(\"objid\",\"classid\",\"name\",\"descriptio\",\"created\","+
        "\"lastmodifi\",\"access\",\"searchstri\") " +
        "VALUES(?,?,?,?,?,?,?,?)";

      m_cmd=GetCommand(sql,conn);

      m_cmd.Parameters.Add("@objid",OleDbType.Integer);
      m_cmd.Parameters.Add("@classid",OleDbType.Integer);
      m_cmd.Parameters.Add("@name",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@description",OleDbType.VarChar,255);
      m_cmd.Parameters.Add("@created",OleDbType.DBTimeStamp);
      m_cmd.Parameters.Add("@lastmodified",OleDbType.DBTimeStamp);
      m_cmd.Parameters.Add("@access",OleDbType.VarChar,50);
      m_cmd.Parameters.Add("@searchstring",OleDbType.VarChar,200);
     
	    
      MetaObjects objs=m_store.MetaObjects;
      objs.ProcessAllObjects(new MetaStore.MetaObjectFunc(MetaObjectInsert));
      m_cmd.Dispose();
    }
    private void MetaObjectInsert(MetaObject mo)
    {
      m_cmd.Parameters[0].Value=mo.ID; 
      m_cmd.Parameters[1].Value=mo.MetaClass.ID;
      m_cmd.Parameters[2].Value=mo.Name;
      m_cmd.Parameters[3].Value=mo.Description;
      m_cmd.Parameters[4].Value=mo.Created;
      // The created time is written into lastmodifi too; the object's own creation time is used
      // for both columns.
      m_cmd.Parameters[5].Value=mo.Created;
      m_cmd.Parameters[6].Value=mo.Access;
      m_cmd.Parameters[7].Value=mo.SearchString;
      m_cmd.ExecuteNonQuery();
    } 
    
    /// <summary>
    /// Save and write meta values for objects to database.
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="trans"></param>
    private void InsertProperties(OleDbConnection conn, OleDbTransaction trans)
    {
      string sql=
        "INSERT INTO SXRPR(\"propid\",\"objid\",\"propdefid\",\"ivalue\",\"fvalue\",\"cvalue\") " +
        "VALUES(?,?,?,?,?,?)";

      // identity (not Oracle)
      IdInsert(conn,"SXRPR",true,trans);
      
      m_cmd=GetCommand(sql,conn);

      m_cmd.Transaction=trans;

      m_cmd.Parameters.Add("@propid",OleDbType.Integer);
      m_cmd.Parameters.Add("@objid",OleDbType.Integer);
      m_cmd.Parameters.Add("@propdefid",OleDbType.Integer);
      m_cmd.Parameters.Add("@ivalue",OleDbType.Integer);
      m_cmd.Parameters.Add("@fvalue",OleDbType.Double);
	    // The string value column uses a non-Unicode long text type on Sybase and a Unicode one
	    // elsewhere.
	    m_cmd.Parameters.Add("@cvalue",IsSybase(conn)?OleDbType.LongVarChar:OleDbType.LongVarWChar);
	    
      MetaObjects objs=m_store.MetaObjects;
      // Value ids restart at 1 on every save and rise by one per row, e.g. three values get ids 1,
      // 2, 3. They are not kept from the loaded data.
      m_id=1;
      objs.ProcessMetaValues(new MetaStore.MetaValueFunc(MetaValueInsert));

      // identity (not Oracle)
			IdInsert(conn,"SXRPR",false,trans);
	    
      m_cmd.Dispose();
    }
    private void InsertProperties(OleDbConnection conn)
    {
      string sql=
        "INSERT INTO SXRPR(\"propid\",\"objid\",\"propdefid\",\"ivalue\",\"fvalue\",\"cvalue\") " +
        "VALUES(?,?,?,?,?,?)";

      // identity (not Oracle)
      IdInsert(conn,"SXRPR",true);
      
      m_cmd=GetCommand(sql,conn);

      m_cmd.Parameters.Add("@propid",OleDbType.Integer);
      m_cmd.Parameters.Add("@objid",OleDbType.Integer);
      m_cmd.Parameters.Add("@propdefid",OleDbType.Integer);
      m_cmd.Parameters.Add("@ivalue",OleDbType.Integer);
      m_cmd.Parameters.Add("@fvalue",OleDbType.Double);
      m_cmd.Parameters.Add("@cvalue",IsSybase(conn)?OleDbType.LongVarChar:OleDbType.LongVarWChar);
	    
      MetaObjects objs=m_store.MetaObjects;
      m_id=1;
      objs.ProcessMetaValues(new MetaStore.MetaValueFunc(MetaValueInsert));

      // identity (not Oracle)
			IdInsert(conn,"SXRPR",false);
	    
      m_cmd.Dispose();
    }
    private void MetaValueInsert(MetaObject mo, MetaValue mv)
    {
      // Columns not used by the value's type get fixed defaults: 0 for ivalue, 0.0 for fvalue and
      // the empty string for cvalue. A null value therefore stores all three defaults.
      object ivalue=0;
      object fvalue=0d;
      object svalue="";
      if (mv.Value!=null)
        switch(mv.PropertyDef.PropertyType)
        {
          case PropType.PropTypeFloat:
            fvalue=mv.Value;
            break;
          case PropType.PropTypeInteger:
            ivalue=mv.Value;
            break;
          case PropType.PropTypeString:
            svalue=mv.Value;
            break;
          // Enum values go to ivalue, like integers.
          case PropType.PropTypeEnum:
            ivalue=mv.Value;
            break;
        } // switch
      m_cmd.Parameters[0].Value=m_id;
      m_cmd.Parameters[1].Value=mo.ID;
      m_cmd.Parameters[2].Value=mv.PropertyDef.ID;
      m_cmd.Parameters[3].Value=ivalue;
      m_cmd.Parameters[4].Value=fvalue;
      m_cmd.Parameters[5].Value=svalue;
      m_cmd.ExecuteNonQuery();
      m_id++;
    }

    /// <summary>
    /// Save and write relations to database.
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="trans"></param>
    private void InsertRelations(OleDbConnection conn, OleDbTransaction trans)
    {
      string sql=
        "INSERT INTO SXRRE(\"relid\",\"objidfrom\",\"propdefid\",\"seqno\",\"objidto\") " +
        "VALUES(?,?,?,?,?)";

      // identity (not Oracle)
      IdInsert(conn,"SXRRE",true,trans);
      
      m_cmd=GetCommand(sql,conn);

      m_cmd.Transaction=trans;

      m_cmd.Parameters.Add("@relid",OleDbType.Integer);
      m_cmd.Parameters.Add("@objidfrom",OleDbType.Integer);
      m_cmd.Parameters.Add("@propdefid",OleDbType.Integer); 
      m_cmd.Parameters.Add("@seqno",OleDbType.Integer);
      m_cmd.Parameters.Add("@objidto",OleDbType.Integer);
	    
      MetaObjects objs=m_store.MetaObjects;
      MetaStore.MetaListFunc relfunc=new MetaStore.MetaListFunc(RelationInsert);
      // One counter spans both aggregates and associates, so relation ids are unique across both,
      // e.g. 4 aggregate rows take 1..4 and associates start at 5.
      m_id=1;
      objs.ProcessAggregates(relfunc);
      objs.ProcessAssociates(relfunc);
      // identity (not Oracle)
			IdInsert(conn,"SXRRE",false,trans);
      m_cmd.Dispose();
    }
    private void InsertRelations(OleDbConnection conn)
    {
      string sql=
        "INSERT INTO SXRRE(\"relid\",\"objidfrom\",\"propdefid\",\"seqno\",\"objidto\") " +
        "VALUES(?,?,?,?,?)";

      // identity (not Oracle)
      IdInsert(conn,"SXRRE",true);
      
      m_cmd=GetCommand(sql,conn);

      m_cmd.Parameters.Add("@relid",OleDbType.Integer);
      m_cmd.Parameters.Add("@objidfrom",OleDbType.Integer);
      m_cmd.Parameters.Add("@propdefid",OleDbType.Integer); 
      m_cmd.Parameters.Add("@seqno",OleDbType.Integer);
      m_cmd.Parameters.Add("@objidto",OleDbType.Integer);
	    
      MetaObjects objs=m_store.MetaObjects;
      MetaStore.MetaListFunc relfunc=new MetaStore.MetaListFunc(RelationInsert);
      m_id=1;
      objs.ProcessAggregates(relfunc);
      objs.ProcessAssociates(relfunc);
      // identity (not Oracle)
			IdInsert(conn,"SXRRE",false);
      m_cmd.Dispose();
    }
    private void RelationInsert(MetaList ml)
    {
      // The sequence number restarts at 1 for each list and records the element order that
      // LoadMetaObjects relies on via ORDER BY seqno.
      int seqno=1;
      foreach(MetaObject mo in ml)
      {
        m_cmd.Parameters[0].Value=m_id; 
        m_cmd.Parameters[1].Value=(ml.Parent).ID;
        m_cmd.Parameters[2].Value=ml.PropertyDef.ID;
        m_cmd.Parameters[3].Value=seqno;
        m_cmd.Parameters[4].Value=mo.ID;
        m_cmd.ExecuteNonQuery();
        seqno++;
        m_id++;
      }
    }
    
    /// <summary>
    /// Save meta objects using bulk copy with mediatype specified.
    /// </summary>
    internal void BulkSave()
    {
      // The bulk path is not transactional. Each delete and each bulk insert opens its own
      // connection, so a failure part way leaves some tables emptied or filled.
      OleDbConnection conn=new OleDbConnection(m_connection.OleDbConnectString);
      // One temporary file is reused for every table. Each writer recreates it before its table is
      // loaded.
      string filepath=m_tempdir + @"\_X.tmp";
 	    try
	    {
        // The delete order matches SaveMetaTables, so dependent rows go before the rows they refer
        // to.
        DeleteAll("SXRRE");
        DeleteAll("SXRPR");
        DeleteAll("SXROB");
        DeleteAll("SXREV");
        DeleteAll("SXRET");
        DeleteAll("SXRPD");
        DeleteAll("SXRCD");
        DeleteAll("SXRNO");
        
        // The insert order matches SaveMetaTables, parents first.
        BulkInsertNotes(filepath,conn);
        BulkInsertEnumTypes(filepath,conn);
        BulkInsertEnumValues(filepath,conn);
        BulkInsertClassDefs(filepath,conn);
        BulkInsertPropertyDefs(filepath,conn);
        BulkInsertObjects(filepath,conn);
        BulkInsertProperties(filepath,conn);
        BulkInsertRelations(filepath,conn);
        // The file is deleted only on success. After a failure it stays in the temp directory.
        File.Delete(filepath);
	    }
	    catch(MetaStoreException me)
	    {
	      // A MetaStoreException passes through unwrapped. Others are wrapped with server and
	      // database names.
	      throw me;
	    }
	    catch(Exception e)
	    {
        MetaStoreException me=new
          MetaStoreException("Could not save to database " +
          m_connection.Server + "." + m_connection.Database +
          ", using BulkInsert" ,e);
        me.Source="MetaDbProvider";
        throw me;
	    }
    } // BulkSave
    
    /// <summary>
    /// Save notes in bulk: write to file and bulk insert from file.
    /// </summary>
    /// <param name="filepath"></param>
    /// <param name="conn"></param>
    private void BulkInsertNotes(string filepath, OleDbConnection conn)
    {
      // The SQL is built before the file is written. The file must be fully written and closed
      // before the command runs.
      string sql=BulkInsert("SXRNO",filepath);
      NotesToFile(filepath);

      OleDbCommand cmd=GetCommand(sql,conn);
      conn.Open();
      cmd.ExecuteNonQuery();
      conn.Close();
    } // BulkInsertNotes
    
    /// <summary>
    /// Save enum types in bulk: write to file and bulk insert from file.
    /// </summary>
    /// <param name="filepath"></param>
    /// <param name="conn"></param>
    private void BulkInsertEnumTypes(string filepath, OleDbConnection conn)
    {
      string sql=BulkInsert("SXRET",filepath);
      EnumTypesToFile(filepath);

      OleDbCommand cmd=GetCommand(sql,conn);
      conn.Open();
      cmd.ExecuteNonQuery();
      conn.Close();
    } // BulkInsertEnumTypes

    /// <summary>
    /// Save enum values in bulk: write to file and bulk insert from file.
    /// </summary>
    /// <param name="filepath"></param>
    /// <param name="conn"></param>
    private void BulkInsertEnumValues(string filepath, OleDbConnection conn)
    {
      string sql=BulkInsert("SXREV",filepath);
      EnumValuesToFile(filepath);

      OleDbCommand cmd=GetCommand(sql,conn);
      conn.Open();
      cmd.ExecuteNonQuery();
      conn.Close();
    } // BulkInsertEnumValues

    /// <summary>
    /// Save class definitions in bulk: write to file and bulk insert from file.
    /// </summary>
    /// <param name="filepath"></param>
    /// <param name="conn"></param>
    private void BulkInsertClassDefs(string filepath, OleDbConnection conn)
    {
      string sql=BulkInsert("SXRCD",filepath);
      MetaClassesToFile(filepath);

      OleDbCommand cmd=GetCommand(sql,conn);
      conn.Open();
      cmd.ExecuteNonQuery();
      conn.Close();
    } // BulkInsertClassDefs

    /// <summary>
    /// Save property definitions in bulk: write to file and bulk insert from file.
    /// </summary>
    /// <param name="filepath"></param>
    /// <param name="conn"></param>
    private void BulkInsertPropertyDefs(string filepath, OleDbConnection conn)
    {
      string sql=BulkInsert("SXRPD",filepath);
      PropertyDefsToFile(filepath);

      OleDbCommand cmd=GetCommand(sql,conn);
      conn.Open();
      cmd.ExecuteNonQuery();
      conn.Close();
    } // BulkInsertPropertyDefs

    /// <summary>
    /// Save objects in bulk: write to file and bulk insert from file.
    /// </summary>
    /// <param name="filepath"></param>
    /// <param name="conn"></param>
    private void BulkInsertObjects(string filepath, OleDbConnection conn)
    {
      string sql=BulkInsert("SXROB",filepath);
      ObjectsToFile(filepath);

      OleDbCommand cmd=GetCommand(sql,conn);
      conn.Open();
      cmd.ExecuteNonQuery();
      conn.Close();
    } // BulkInsertObjects
    
    /// <summary>
    /// Save meta values in bulk: write to file and bulk insert from file.
    /// </summary>
    /// <param name="filepath"></param>
    /// <param name="conn"></param>
    private void BulkInsertProperties(string filepath, OleDbConnection conn)
    {
      string sql=BulkInsert("SXRPR",filepath);
      MetaValuesToFile(filepath);

      OleDbCommand cmd=GetCommand(sql,conn);
      conn.Open();
      cmd.ExecuteNonQuery();
      conn.Close();
    } // BulkInsertProperties
    
    /// <summary>
    /// Save relations in bulk: write to file and bulk insert from file.
    /// </summary>
    /// <param name="filepath"></param>
    /// <param name="conn"></param>
    private void BulkInsertRelations(string filepath, OleDbConnection conn)
    {
      string sql=BulkInsert("SXRRE",filepath);
      RelationsToFile(filepath);

      OleDbCommand cmd=GetCommand(sql,conn);
      conn.Open();
      cmd.ExecuteNonQuery();
      conn.Close();
    } // BulkInsertRelations
    
    /// <summary>
    /// Save notes to a file.
    /// </summary>
    /// <param name="filepath"></param>
    private void NotesToFile(string filepath)
    {
      Notes notes=m_store.Notes;
      m_writer=NewStream(filepath);
      notes.ProcessNotes(new Notes.NoteFunc(NoteToStream));
      m_writer.Close();
    } // NotesToFile
    private void NoteToStream(Note n)
    {
      // Fields are tab separated and rows end with CRLF. An empty string is written as a single
      // NUL character. Times use the "u" format, e.g. 2000-01-31 13:45:00Z.
      string str=
        n.key+ "\t"+
        (n.note==""?"\0":n.note)+ "\t"+
        n.modified.ToString("u") + "\t"+
        (n.access==""?"\0":n.access) + "\r\n";
      m_writer.Write(str);
    } // NoteToStream
    
    /// <summary>
    /// Save metaclasses to a file.
    /// </summary>
    /// <param name="filepath"></param>
    private void MetaClassesToFile(string filepath)
    {
      MetaClasses mc=m_store.MetaClasses;
      m_writer=NewStream(filepath);
      mc.ProcessMetaClasses(new MetaClasses.MetaClassFunc(ClassToStream));
      m_writer.Close();
    } // MetaClassesToFile
    private void ClassToStream(MetaClass mc)
    {
      // Empty descriptions become a NUL field. The name is written as is, so a tab or line break
      // in it would shift the columns.
      string str=
        mc.ID+ "\t"+ mc.Name + "\t"+ 
        (mc.Description==""?"\0":mc.Description) + "\t"+
        mc.Created.ToString("u") + "\t"+
        mc.LastModified.ToString("u") + "\r\n";
      m_writer.Write(str);
    } // ClassToStream
    
    /// <summary>
    /// Save property definitions to a file.
    /// </summary>
    /// <param name="filepath"></param>
    private void PropertyDefsToFile(string filepath)
    {
      MetaClasses mc=m_store.MetaClasses;
      m_writer=NewStream(filepath);
      mc.ProcessPropertyDefs(new MetaClasses.PropertyDefFunc(PropertyDefToStream));
      m_writer.Close();
    } // PropertyDefsToFile
    private void PropertyDefToStream(MetaClass mc, MetaPropertyDef mpd)
    {
      // Eleven fields in SXRPD column order. A missing related class or enum type is written as 0,
      // as in PropertyDefInsert.
      string str=
        mpd.ID+ "\t"+
        mc.ID+ "\t"+
        mpd.SeqNo+ "\t"+
        mpd.Name + "\t"+
        (mpd.Category==""?"\0":mpd.Category)+ "\t"+ 
        (mpd.Description==""?"\0":mpd.Description) + "\t"+
        (int)mpd.PropertyType+ "\t"+
        mpd.MinOccurs+ "\t"+
        mpd.MaxOccurs+ "\t"+
        (mpd.RelatedMetaClass==null?"0":mpd.RelatedMetaClass.ID.ToString())+"\t"+
		    (mpd.RelatedEnumType==null?"0":mpd.RelatedEnumType.ID.ToString())+
        "\r\n";
      m_writer.Write(str);
    } // PropertyDefToStream
    
    /// <summary>
    /// Save enum types to a file.
    /// </summary>
    /// <param name="filepath"></param>
    private void EnumTypesToFile(string filepath)
    {
      MetaClasses mc=m_store.MetaClasses;
      m_writer=NewStream(filepath);
      mc.ProcessEnumTypes(new MetaClasses.EnumTypeFunc(EnumTypeToStream));
      m_writer.Close();
    } // EnumTypesToFile
    private void EnumTypeToStream(MetaEnumType et)
    {
      // Three fields: id, name and the numeric enum kind.
      string str=
        et.ID+ "\t"+ et.Name + "\t"+ 
        (int)et.Type + "\r\n";
      m_writer.Write(str);
    } // EnumTypeToStream
    
    /// <summary>
    /// Save enum values to a file.
    /// </summary>
    /// <param name="filepath"></param>
    private void EnumValuesToFile(string filepath)
    {
      MetaClasses mc=m_store.MetaClasses;
      m_writer=NewStream(filepath);
      mc.ProcessEnumValues(new MetaClasses.EnumValueFunc(EnumValueToStream));
      m_writer.Close();
    } // EnumValuesToFile
    private void EnumValueToStream(MetaEnumType et, string key,int val)
    {
      // A fourth field is written after the value, always as the NUL marker.
      string str=
        et.ID+ "\t"+ key + "\t"+ 
        val + "\t" + "\0" + "\r\n";
      m_writer.Write(str);
    } // EnumValueToStream
    
    /// <summary>
    /// Create a Unicode stream with filepath specified.
    /// </summary>
    /// <param name="filepath"></param>
    /// <returns></returns>
    private StreamWriter NewStream(string filepath)
    {
      // append is false, so each table's data replaces the previous contents of the shared file.
      // UnicodeEncoding writes UTF-16, which is what DATAFILETYPE='widechar' expects.
      return new StreamWriter(filepath,false,new UnicodeEncoding());
    } // NewStream
    
    /// <summary>
    /// Save metavalues to a file.
    /// </summary>
    /// <param name="filepath"></param>
    private void MetaValuesToFile(string filepath)
    {
      MetaObjects objs=m_store.MetaObjects;
      m_writer=NewStream(filepath);
      m_id=1;
      objs.ProcessMetaValues(new MetaStore.MetaValueFunc(MetaValueToStream));
      m_writer.Close();
    } // MetaValuesToFile
    private void MetaValueToStream(MetaObject mo, MetaValue mv)
    {
      int ivalue=0;
      double fvalue=(double)0;
      string svalue="";
      PropType pt=mv.PropertyDef.PropertyType;

      switch(pt)
      {
        case PropType.PropTypeFloat:
          fvalue=Convert.ToDouble(mv.Value);
          break;
        case PropType.PropTypeInteger:
          ivalue=(int)mv.Value;
          break;
        case PropType.PropTypeString:
          svalue=(string)mv.Value;
          break;
        case PropType.PropTypeEnum:
          ivalue=(int)mv.Value;
          break;
      }
      
      // Value ids restart at 1 per save, as in InsertProperties. Unused columns hold 0, 0 and NUL.
      string str=
        m_id + "\t"+
        (mo.ID).ToString() + "\t"+
        (mv.PropertyDef.ID).ToString() + "\t"+
        ivalue.ToString() + "\t"+
        fvalue.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\t"+
        (svalue=="" ? "\0" : svalue) + "\r\n";
        m_writer.Write(str);
      m_id++;
    } // MetaValueToStream
    
    /// <summary>
    /// Save relations to a file.
    /// </summary>
    /// <param name="filepath"></param>
    private void RelationsToFile(string filepath)
    {
      MetaObjects objs=m_store.MetaObjects;
      m_writer=NewStream(filepath);
      // One counter spans aggregates and associates, so relation ids in the file are unique across
      // both lists.
      m_id=1;
      MetaStore.MetaListFunc relfunc=
        new MetaStore.MetaListFunc(RelationToStream);
      objs.ProcessAggregates(relfunc);
      objs.ProcessAssociates(relfunc);
      m_writer.Close();
    } // RelationsToFile
    private void RelationToStream(MetaList ml)
    {
      // The sequence number restarts at 1 for each list, matching RelationInsert.
      int seqno=1;
      foreach(MetaObject mo in ml)
      {
        string str=
          m_id + "\t"+
          (ml.Parent).ID.ToString() + "\t"+
          (ml.PropertyDef).ID.ToString() + "\t"+
          seqno.ToString() + "\t"+
          (mo.ID).ToString() + "\r\n"; 
        m_writer.Write(str);
        seqno++;
        m_id++;
      }
    } // RelationToStream
    /// <summary>
    /// Save objects to a file.
    /// </summary>
    /// <param name="filepath"></param>
    private void ObjectsToFile(string filepath)
    {
      MetaObjects objs=m_store.MetaObjects;
      m_writer=NewStream(filepath);
      objs.ProcessAllObjects(new MetaStore.MetaObjectFunc(MetaObjectToStream));
      m_writer.Close();
    } // ObjectsToFile
    private void MetaObjectToStream(MetaObject mo)
    {
      // created is written for both created and lastmodifi. An empty search string is written as
      // the NUL marker.
      string str=
        (mo.ID).ToString() + "\t"+
        (mo.MetaClass.ID).ToString() + "\t"+
        mo.Name + "\t"+
        (mo.Description==""?"\0" : mo.Description) + "\t"+
        mo.Created.ToString("u") + "\t"+
        mo.Created.ToString("u") + "\t"+
        (mo.Access==""?"\0":mo.Access) + "\t"+
        (mo.SearchString==""?"\0":mo.SearchString)+ "\r\n";
      m_writer.Write(str);
    } // MetaObjectToStream
    
    /// <summary>
    /// SQL text for bulk insert.
    /// </summary>
    /// <param name="table"></param>
    /// <param name="filepath"></param>
    /// <returns></returns>
    private string BulkInsert(string table, string filepath)
    {
      // Single quotes in the path are doubled so the path stays one SQL string literal.
      // KEEPIDENTITY keeps the ids from the file, and widechar matches the UTF-16 files written by
      // NewStream.
      return "BULK INSERT " + table + 
        " FROM '" + (filepath==null?"":filepath.Replace("'","''")) + "'" + 
        " WITH(KEEPIDENTITY, DATAFILETYPE='widechar')";
    } // BulkInsert

    /// <summary>
    /// Delete all rows in a table.
    /// </summary>
    /// <param name="tableName"></param>
    private void DeleteAll(string tableName)
    {
      OleDbCommand cmd=null;
      OleDbConnection conn=null;
      // Each call opens and closes its own connection, so the delete commits on its own.
      conn=new OleDbConnection(m_connection.OleDbConnectString);
      conn.Open();
      cmd=GetCommand("DELETE FROM " + tableName, conn);
      cmd.ExecuteNonQuery();
      conn.Close();
    } // DeleteAll
    
    /// <summary>
    /// Delete all rows in a table with active connection and transaction.
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="conn"></param>
    /// <param name="trans"></param>
    private void DeleteAll(string tableName, OleDbConnection conn, OleDbTransaction trans)
    {
      OleDbCommand cmd=null;
      // This overload requires an open connection and a transaction, so deletes roll back with the
      // rest of SaveMetaTables.
      if (trans == null)
      {
        ArgumentNullException ane=new ArgumentNullException("trans");
				throw ane;
      }
      if (conn == null)
      {
        ArgumentNullException ane=new ArgumentNullException("conn");
				throw ane;
      }
      cmd=GetCommand("DELETE FROM " + tableName, conn);
      cmd.Transaction=trans;
      cmd.ExecuteNonQuery();
    } // DeleteAll
    
    /// <summary>
    /// Sets identity insert to [on] or [off] with active connection and transaction.
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="table"></param>
    /// <param name="on"></param>
    /// <param name="trans"></param>
    private void IdInsert(OleDbConnection conn, string table, bool on, OleDbTransaction trans)
    {
      // Only SQL Server and Sybase database types run SET IDENTITY_INSERT. Other types, such as
      // Oracle, skip it. The statement joins the caller's transaction.
      if (m_connection.ConnectionType==MediaType.mediaSsdb ||
          m_connection.ConnectionType==MediaType.mediaSybdb ||
          m_connection.ConnectionType==MediaType.mediaSsB1 ||
          m_connection.ConnectionType==MediaType.mediaSybB1)
      {
		    string sql = "SET IDENTITY_INSERT " + table + (on ? " ON" : " OFF") ;
		    OleDbCommand cmd=GetCommand(sql,conn);
		    cmd.Transaction=trans;
		    cmd.ExecuteNonQuery();
      }
    } // IdInsert
    
    /// <summary>
    /// Sets identity insert to [on] or [off].
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="table"></param>
    /// <param name="on"></param>
    private void IdInsert(OleDbConnection conn, string table, bool on)
    {
      // Same media type rule as the transactional overload, run on the caller's connection without
      // a transaction.
      if (m_connection.ConnectionType==MediaType.mediaSsdb ||
          m_connection.ConnectionType==MediaType.mediaSybdb ||
          m_connection.ConnectionType==MediaType.mediaSsB1 ||
          m_connection.ConnectionType==MediaType.mediaSybB1)
      {
		    string sql = "SET IDENTITY_INSERT " + table + (on ? " ON" : " OFF") ;
		    OleDbCommand cmd=GetCommand(sql,conn);
		    cmd.ExecuteNonQuery();
      }
    } // IdInsert
    
    /// <summary>
    /// Get a type specific Int32 value from a data reader.
    /// </summary>
    /// <param name="rdr"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private int GetInt32(OleDbDataReader rdr, int index)
    {
      // Oracle media types hand back NUMBER columns as decimals, so those are converted with
      // Decimal.ToInt32, which throws if the value is outside the Int32 range. SQL Server and
      // Sybase types read a native Int32. Any other media type yields 0 for every integer column,
      // so ids, types and counts all read as 0.
      switch(m_connection.ConnectionType)
      {
        case MediaType.mediaSsdb:
        case MediaType.mediaSsrep:
        case MediaType.mediaSybdb:
        case MediaType.mediaSybrep:
        case MediaType.mediaSsB1:
        case MediaType.mediaSybB1:
          return rdr.GetInt32(index);
        case MediaType.mediaOradb:
        case MediaType.VALBETRO_ORACLE8:
        case MediaType.AXAPTA_ORACLE8:
        case MediaType.AXAPTA_ORACLE9:
          return Decimal.ToInt32(rdr.GetDecimal(index));
        case MediaType.mediaOrarep:
          return Decimal.ToInt32(rdr.GetDecimal(index));
        // An unlisted ConnectionType makes every id 0. Callers such as LoadClassDefs treat 0 as
        // "no related class/enum".
        default:
          return 0;
      } // switch
    } // GetInt32
  } // MetaDbProvider
} // namespace
