/*
 * Represents one stored metadata object: its own fields, one property per definition of its class,
 * and a list of incoming references (SIXMetaObjRef) that other objects hold to it. The first
 * incoming aggregate reference acts as the parent link, which drives Path, Parent, IsRoot and
 * sibling naming, while outgoing aggregate properties hold the children used by FindByPath,
 * GetHierarchy and child naming. Save writes the object through OleDb stored procedures when the
 * connection has a database, and otherwise takes its id from the object store. WriteXml exports
 * the tree, and importing takes two passes: ImportBranch creates or updates objects and values
 * first, then ImportAssociations links associations by path to objects already in the store.
 */
using System;
using System.Xml;
using System.Collections;
using System.Data.OleDb;
using System.Runtime.InteropServices;

namespace garlaVik.EVRALIX.FenreTec
{
	/// <summary>
	/// Summary description for CIXMetaObject.
	/// </summary>
	[ComVisible(true),
	GuidAttribute("71ED20A0-CABA-4b9c-A725-86F0DE231F27")]
	public class CIXMetaObject : IIXMetaObject
	{
		/// <summary>
		/// Zero marks an object not yet persisted: Save inserts when it is 0 and updates otherwise,
		/// and insertion replaces it with the assigned id.
		/// </summary>
		internal int m_objid;
		internal string m_name;
		internal string m_description;
		internal IIXMetaClass m_metaclass;
		internal string m_searchstring;
		internal DateTime m_created;
		internal string m_access;
		internal IIXMetaObjectStore m_objectstore;
		internal CIXMetaConnection m_conn;

		/// <summary>
		/// Slot n-1 holds the property whose definition has SeqNo n, as SetProperty relies on; the
		/// constructor fills slots in the class's definition order.
		/// </summary>
		internal IIXMetaProperty[] m_properties;
		/// <summary>
		/// Each entry pairs a source object with the property definition through which it
		/// references this object; aggregate entries mark the parent and association entries mark
		/// other referrers.
		/// </summary>
		internal ArrayList m_inrefs;

		internal string m_prefix;
		internal string m_namespace;

		/// <summary>
		/// Shared by WriteXml and ImportBranch so the Created attribute is written and parsed with
		/// the same pattern.
		/// </summary>
		internal string DateFormat = "yyyyMMddTHHmmss";

		/// <summary>
		/// Leaves metaclass, store, connection, prefix and namespace null, so members that
		/// dereference them, such as Title, Save, Accepts and WriteXml, need an object built by the
		/// other constructor or filled in afterwards.
		/// </summary>
		internal CIXMetaObject()
		{
			m_properties = new IIXMetaProperty[0];
			m_inrefs = new ArrayList();
			m_objid = 0;
			m_name = "";
			m_description="";
			m_searchstring ="";
			m_access="";
		}

		// Constructor for Components
		internal CIXMetaObject(
			IIXMetaObjectStore ios,
			IIXMetaClass imc )
		{
			// One property object is created per definition of the class, so the array length
			// equals the class's property count.
			int count = imc.PropertyCount;

			m_prefix = ios.Prefix;
			m_namespace = ios.MetaNamespace;

			m_objectstore = ios;
			m_conn = ios.Connection;
			m_objid = 0;
			m_metaclass = imc;
			m_name = "";
			m_description="";
			m_searchstring ="";
			m_access="";
			m_properties = new IIXMetaProperty[count];
			m_inrefs = new ArrayList();

			// The counter runs from 1 to count, and i-1 indexes both the class definitions and the
			// property array.
			for(int i=1; i<=count; i++ )
			{
				IIXPropertyDef ipdef = imc[i-1];
				int seqno = ipdef.SeqNo;
				// Value definitions become value properties, reference definitions become
				// reference properties, and anything else is treated as an enumeration.
				if( ipdef.IsValue() )
				{
					m_properties[i-1] = new CIXValueProperty( this, ipdef );
				}
				else if(ipdef.IsReference() )
				{
					m_properties[i-1] = new CIXRefProperty( this, ipdef );
				}
				else // Enum
				{
					m_properties[i-1] = new CIXEnumProperty( this, ipdef );
				}
			}
		}

		public IIXMetaProperty this[int index]
		{
			get
			{
				return (IIXMetaProperty) m_properties[index];
			}
		}

		/// <summary>
		/// Linear, case-sensitive scan by definition name returning the first match, or null when
		/// no property has that name.
		/// </summary>
		public IIXMetaProperty this[string name]
		{
			get
			{
				foreach( IIXMetaProperty imp in (IIXMetaProperty[])m_properties )
					if(imp.PropertyDef.Name == name ) return imp;
				return null;
			}
		}

		/// <summary>
		/// Same scan keyed on the definition id; null when the class has no such definition.
		/// </summary>
		public IIXMetaProperty FindPropertyByDefId(int propdefid )
		{
			foreach( IIXMetaProperty iip in m_properties )
				if(iip.PropertyDef.ID == propdefid ) return iip;
			return null;
		}

		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}

		public string Description
		{
			get
			{
				return m_description ;
			}
			set
			{
				m_description = value;
			}
		}

		public int ID
		{
			get
			{
				return m_objid;
			}
			set
			{
				m_objid = value;
			}
		}

		public String Title
		{
			get
			{
				// Class name, a colon and the full path, e.g. class "Folder" with path "Root/Docs"
				// gives "Folder: Root/Docs".
				return this.MetaClass.Name + ": " + this.Path;
			}
		}

		public IIXMetaClass MetaClass
		{
			get
			{
				return m_metaclass;
			}
		}

		public String SearchString
		{
			get
			{
				return m_searchstring;
			}
			set
			{
				m_searchstring = value;
			}
		}

		public DateTime Created
		{
			get
			{
				return m_created ;
			}
			set
			{
				m_created = value;
			}
		}

		public String Access
		{
			get
			{
				return m_access;
			}
			set
			{
				m_access = value;
			}
		}


		/// <summary>
		/// Returns the internal array itself, so replacing an element through the result changes
		/// this object.
		/// </summary>
		public IIXMetaProperty[] GetProperties()
		{
			return m_properties;
		}
		

		public void SetProperty( IIXMetaProperty imp )
		{
			// SeqNo is 1-based: a definition with SeqNo 3 replaces slot 2, and a SeqNo outside
			// 1..count throws IndexOutOfRangeException.
			m_properties[imp.PropertyDef.SeqNo - 1] = imp;
		}

		public void AddInRelation( IIXPropertyDef ipdef, IIXMetaObject ofrom )
		{
			// No duplicate check: registering the same source and definition twice leaves two
			// entries.
			m_inrefs.Add( new SIXMetaObjRef( ofrom, ipdef ) );
		}

		/// <summary>
		/// Matches by object id and definition id, removes only the first match, and leaves the
		/// loop at once, since the ArrayList enumerator throws if iteration continues after a
		/// removal.
		/// </summary>
		public void RemoveInRelation( IIXPropertyDef ipdef, IIXMetaObject ofrom )
		{
			foreach( SIXMetaObjRef r in m_inrefs )
			{
				if( r.imo.ID == ofrom.ID && r.ipd.ID == ipdef.ID )
				{
					m_inrefs.Remove( r );
					break;
				}
			}
		}
		
		public bool MatchIndex( string s )
		{
			// Case-sensitive substring test; an empty argument always matches because IndexOf
			// returns 0 for it.
			int pos = m_searchstring.IndexOf(s);
			return (pos != -1);
		}

		public bool MatchDescription( string s )
		{
			int pos = m_description.IndexOf(s);
			return (pos != -1);
		}

  		/// <summary>
  		/// Only aggregate references make an object a child, so an object referenced only through
  		/// associations still counts as a root.
  		/// </summary>
  		public bool IsRoot()
		{
			foreach( SIXMetaObjRef r in m_inrefs )
				if( r.ipd.PropertyType==PropType.PropTypeAggregate )
					return false;
			return true;
		}

		/// <summary>
		/// If you call FindByPath on a root object,
		/// then path should not include root name.
		/// Root objects can't really call this, only
		/// since roots aren't in the name spaces of other
		/// objects.
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public IIXMetaObject FindByPath( string path )
		{
			// An empty path yields null, which also ends recursion for a trailing slash: "A/"
			// finds A and then calls A.FindByPath("") and returns null.
			if(path == "")
			{
				return null;
			}

			// Only the first segment is resolved here; for "A/B/C" the child A is found and
			// A.FindByPath("B/C") resolves the rest, returning null as soon as a segment is not
			// found.
			string [] names  = path.Split('/');
			foreach( IIXMetaProperty imp in m_properties )
			{
				if( imp.PropertyDef.PropertyType == PropType.PropTypeAggregate ) 
				{
					IIXMetaObject ano = imp.FindRef( names[0] );
					if( ano != null  /* Has right name */
						&& ano.Name == names[0] )
					{
						if( names.Length>1 )
						{
							// Pass rest of path to member object
							return ano.FindByPath(
								String.Join("/", names, 1, names.Length-1 ) );
						}
						return ano;
					}
				}
			}
			return null;
		}

		public string Path
		{
			get
			{
				// Implementation places child with other child refs in parent list
				// This means we should search child's inrefs for parents
				foreach ( SIXMetaObjRef inref in m_inrefs )
				{
					// Walks up through the first aggregate referrer recursively, so root "R"
					// containing "A" containing "B" gives "R/A/B"; a root returns its bare name.
					if( inref.ipd.PropertyType == PropType.PropTypeAggregate )
						return inref.imo.Path + "/" + m_name;
				}
				return m_name;
			}
		}


		public IIXMetaObject Parent
		{
			get
			{
				// The parent is the source of the first aggregate entry in the incoming list;
				// roots return null.
				foreach ( SIXMetaObjRef inref in m_inrefs )
					if( inref.ipd.PropertyType == PropType.PropTypeAggregate )
						return inref.imo;
				return null;
			}
		}

		public IIXPropertyDef ParentProperty
		{
			get
			{
				// Gives the parent's property definition that holds this object, found by the same
				// first-aggregate rule as Parent.
				foreach ( SIXMetaObjRef inref in m_inrefs )
					if( inref.ipd.PropertyType == PropType.PropTypeAggregate )
						return inref.ipd;
				return null;
			}
		}

	
		public int[] GetRefIds( int id )
		{
			IIXMetaProperty prop
				= FindPropertyByDefId ( id );
			
			// An unknown definition id gives an empty array rather than null.
			if( prop == null ) return new int[0];
			
			return prop.GetRefIds();
		}

		public void ChangeRef( int propId, int ID, int index )
		{
			// The definition id must belong to a reference property, because the found property is
			// cast to CIXRefProperty; the new target is resolved by id through the store.
			CIXRefProperty prop
				= (CIXRefProperty)FindPropertyByDefId ( propId );
			
			if( prop != null )
			{
				IIXMetaObject oto = m_objectstore.FindById(ID);
				prop.ChangeRef(oto, index);
			}
		}
				
		public int[] GetInRefIds()
		{
			// An in ref is a reference from another obect to this one
			// Loop thru in refs array and get ids of all source objects
			int[] larr = new int[m_inrefs.Count];
			// One id per incoming entry in list order, covering the parent and association
			// sources, with duplicates kept.
			for( int i=0; i< m_inrefs.Count; i++ )
			{
				SIXMetaObjRef inref = (SIXMetaObjRef)m_inrefs[i];
				larr[i] = inref.imo.ID;
			}
			return larr;
		}

		public IIXMetaObject[] GetInRefObjects()
		{
			// An in ref is a reference from another obect to this one
			// Loop thru in refs array and get ids of all source objects
			IIXMetaObject[] larr = new IIXMetaObject[m_inrefs.Count];
			for( int i=0; i< m_inrefs.Count; i++ )
			{
				SIXMetaObjRef inref = (SIXMetaObjRef)m_inrefs[i];
				larr[i] =  inref.imo;
			}
			return larr;
		}

		// NB LoadRef adds to inrefs of target object, so does AddRef.

		public void LoadRef( int propdefid, IIXMetaObject oto, int seqno )
		{
			// Unknown definition ids are ignored; otherwise the property records the target and
			// the target records this object as an incoming source.
			IIXMetaProperty prop
				= FindPropertyByDefId ( propdefid );
			
			if( prop == null ) return;

			prop.LoadRef( oto, seqno );
			oto.AddInRelation ( prop.PropertyDef, this );
	        }

		/// <summary>
		/// Same bookkeeping as LoadRef; the two differ only in which property method records the
		/// link.
		/// </summary>
		public void AddRef( int propdefid, IIXMetaObject oto, int seqno )
		{
			IIXMetaProperty prop
				= FindPropertyByDefId ( propdefid );
			
			if( prop == null ) return;

			prop.AddRef( oto, seqno );
			oto.AddInRelation ( prop.PropertyDef, this );
	        }

		public void RemoveRef( int propdefid, int seqno )
		{
			IIXMetaProperty prop
				= FindPropertyByDefId ( propdefid );
			
			if( prop == null ) return;
			
			// The target is fetched before the property removes the link, because after RemoveRef
			// the sequence number no longer identifies it and its incoming entry could not be
			// cleared.
			IIXMetaObject oto = prop.GetRefObject( seqno );
			oto.RemoveInRelation ( prop.PropertyDef, this );
	
			prop.RemoveRef( seqno );
		}


		/// <summary>
		/// Usually called with PropType.PropTypeAssociate
		/// </summary>
		/// <param name="pt"></param>
		/// <returns></returns>
		public IIXMetaObject[] GetOutRefs( PropType pt )
		{
			// Concatenates the referenced objects of every property of the given type, in property
			// order.
			ArrayList refs = new ArrayList();

			foreach( IIXMetaProperty prop in m_properties)
			{
				if( prop.PropertyDef.PropertyType == pt )
				{
					refs.AddRange( prop.GetRefObjects() );
				}
			}
			IIXMetaObject[] larr = new IIXMetaObject[refs.Count];
			refs.CopyTo(larr);
			return larr;
		}

		public IIXMetaObject[] GetHierarchy()
		{
			// Post-order walk: descendants first and this object last, so R with children A
			// (holding B) and C yields B, A, C, R.
			ArrayList refs = new ArrayList();

			foreach( IIXMetaProperty prop in m_properties)
			{
				if( prop.PropertyDef.PropertyType == PropType.PropTypeAggregate )
				{
					IIXMetaObject[] oarr = prop.GetRefObjects();
					foreach(IIXMetaObject imo in oarr)
						refs.AddRange( imo.GetHierarchy() );
				}
			}
			refs.Add(this);
			IIXMetaObject[] larr = new IIXMetaObject[refs.Count];
			refs.CopyTo(larr);
			return larr;
		}

		public bool Lock()
		{
			return true;
		}

		public void Unlock()
		{
		}

		public void Save()
		{
			// The object row is written before the properties, so m_objid already holds the
			// assigned id when each property saves.
			if( m_objid == 0 ) ADOInsert();
			else ADOUpdate();
			foreach( IIXMetaProperty prop in m_properties)
				prop.Save();

		}

		public int[] Delete()
		{
			// Returns the integers the delete procedure yields; empty with no database or when the
			// call fails.
			return ADODelete();
		}

		public bool ExistsChildName( string name )
		{
			foreach( IIXMetaProperty imp in m_properties )
			{
				if(imp.PropertyDef.PropertyType == PropType.PropTypeAggregate ) 
				{
					// Unlike FindByPath, a non-null FindRef result alone counts as a match, with
					// no further name comparison.
					IIXMetaObject ano = imp.FindRef( name );
				if( ano != null )
						return true;
				}
			}
			return false;
		}

		public string GetUniqueChildName( IIXMetaClass imc )
		{
			string basename = imc.Name + "_";
			// Tries class name plus "_1" up to "_1000" and returns the first free one, e.g.
			// "Folder_3" when "Folder_1" and "Folder_2" exist; past 1000 it appends the current
			// time text instead.
			for(int i=1; i<=1000; i++ )
			{
				string name = basename + i.ToString();
				if( !ExistsChildName(name) ) return name;
			}
			return basename + DateTime.Now.ToString();
		}


		public string MakeSiblingName( string newName )
		{
			// Looks at the siblings under each aggregate parent, skipping this object by id; a
			// clash appends "_1" once and returns that result without testing it again.
			foreach( SIXMetaObjRef inref in m_inrefs )
			{
				if( inref.ipd.PropertyType == PropType.PropTypeAggregate )
				{
					IIXMetaObject[] arr =
						inref.imo.GetOutRefs( PropType.PropTypeAggregate );
					foreach( IIXMetaObject imo in arr )
					{
						if( imo.ID != this.ID )
						{
							if( imo.Name == newName )
							{
								return newName + "_1";
							}
						}
					}
				}
			}
			return newName;
		}

		
		public override string ToString()
		{
			return m_name + " " + m_description ;
		}

		
		public string MetaNamespace
		{
			get
			{
				return m_namespace ;
			}
		}

		public string Prefix
		{
			get
			{
				return m_prefix ;
			}
		}

		public bool Accepts( string access )
		{
			// "*" accepts every object; otherwise an empty own access string falls back to the
			// connection's default access passed through Access.PlusString, and Access.Accept
			// decides.
			if( "*" == access ) return true;
			
			Access myAccess;
			if( m_access== "" )
			{
				Access defaultAcc = new Access( m_conn.DefaultAccess );
				myAccess = new Access( defaultAcc.PlusString() );
			}
			else
			{
				myAccess = new Access( m_access );
			}

			return myAccess.Accept( access );
		}

		/// <summary>
		/// WriteXml
		/// </summary>
		/// <param name="wr"></param>

		public void WriteXml( XmlTextWriter wr, bool aggregate, string access )
		{
			// In aggregate mode a visible object gets a full element; aggregate properties are
			// written even when this object is hidden, with showme false, so each property decides
			// how descendants appear, while associations are written only for visible objects; in
			// reference mode only IDRef and Path are written.
			bool showme = Accepts(access);

			if( aggregate )
			{
				if(showme)
				{
					wr.WriteStartElement( m_metaclass.Name );

					wr.WriteAttributeString
						( m_prefix, "ID",  m_namespace, m_objid.ToString() );

					wr.WriteAttributeString
						( m_prefix, "Name", m_namespace, m_name );
					wr.WriteAttributeString
						( m_prefix, "Path", m_namespace, Path );

					IIXPropertyDef ipdef = ParentProperty;
					string ppname = (ipdef == null) ? "" : ipdef.Name;

					wr.WriteAttributeString
						( m_prefix, "ParentProperty",  m_namespace, ppname );

					wr.WriteAttributeString
						( m_prefix, "Description", m_namespace, m_description );
					// Empty search and access strings are omitted; on import
					// XmlElement.GetAttribute returns an empty string for a missing attribute, so
					// they come back empty.
					if( m_searchstring.Length > 0 )
						wr.WriteAttributeString
							( m_prefix, "SearchString", m_namespace, m_searchstring );
					if( m_access.Length > 0 )
						wr.WriteAttributeString
							( m_prefix, "Access", m_namespace, m_access );
					wr.WriteAttributeString
						( m_prefix, "Created", m_namespace,
						XmlConvert.ToString( m_created, DateFormat ));
					// Values and enumerations are written inside the element, so they follow the
					// fixed attributes.
					foreach( IIXMetaProperty imp in m_properties )
						if( ! imp.PropertyDef.IsReference() )
							// Write all attributes, ValueType and EnumType
							imp.WriteXml( wr, access, showme );

				}

				// Write all aggregate properties
				foreach( IIXMetaProperty imp in m_properties )
					if(  imp.PropertyDef.PropertyType == PropType.PropTypeAggregate
						|| ( showme && imp.PropertyDef.PropertyType == PropType.PropTypeAssociate ))
						imp.WriteXml( wr, access, showme);

				// The end tag is written only when a start tag was, keeping the output balanced
				// for hidden objects.
				if(showme) wr.WriteEndElement();
			}
			else
			{
				if(showme)
				{
					wr.WriteStartElement( m_metaclass.Name );
					wr.WriteAttributeString
						( m_prefix, "IDRef",  m_namespace, m_objid.ToString() );
					wr.WriteAttributeString
						( m_prefix, "Path", m_namespace, Path );
					wr.WriteEndElement();
				}
			}
		}

		public void ImportBranch(  XmlElement xelt, string access )
		{

			// Name is not read here: it comes from AddChildObject or is already set on an existing
			// object; Created must be present in DateFormat form, since its parse has no
			// empty-string fallback.
			m_description = xelt.GetAttribute( "Description", m_namespace );
			m_searchstring = xelt.GetAttribute( "SearchString", m_namespace );
			m_access = xelt.GetAttribute( "Access", m_namespace );
			string val;
			val = xelt.GetAttribute( "Created", m_namespace );
			m_created = XmlConvert.ToDateTime( val, DateFormat);

			foreach( IIXMetaProperty imp in m_properties )
			{
				switch( imp.PropertyDef.PropertyType )
			{
				case PropType.PropTypeAggregate:
					// The XmlNode indexer returns the first child element with the property's
					// name; each element under it is matched to a store object by its Path
					// attribute.
					XmlElement cnode = xelt[ imp.PropertyDef.Name ];
					if( cnode != null )
					{
						foreach( XmlElement cref in cnode.ChildNodes )
						{
							string name = cref.GetAttribute( "Name", m_namespace );
							string path = cref.GetAttribute( "Path", m_namespace );
							IIXMetaObject ocomp = m_objectstore.FindByPath( path );
							// A path not yet in the store is created as a child under this
							// property, and only a positive returned id gets its branch imported.
							if( ocomp == null )
							{
								int cid =
									m_objectstore.AddChildObject( this, imp.PropertyDef.ID, name );
								if( cid > 0 )
								{
									m_objectstore[cid].ImportBranch ( cref, access );
								}
							}
							else
							{
								ocomp.ImportBranch ( cref, access );
							}

						}
					}
					break;

				// Missing or empty numeric attributes become 0; these value attributes are read
				// without a namespace, unlike the fixed attributes above.
				case PropType.PropTypeInteger:
					val = xelt.GetAttribute( imp.PropertyDef.Name );
					imp.Value = (val == "") ? 0 : XmlConvert.ToInt32(val);
					break;
				case PropType.PropTypeFloat:
					val = xelt.GetAttribute( imp.PropertyDef.Name );
					imp.Value = (val == "") ? 0 : XmlConvert.ToDouble(val);
					break;
				case PropType.PropTypeString:
					imp.Value = xelt.GetAttribute( imp.PropertyDef.Name );
					break;
				case PropType.PropTypeEnum:
					val = xelt.GetAttribute( imp.PropertyDef.Name );
					imp.Value = (val == "") ? 0 : XmlConvert.ToInt32(val);
					break;
			}
				// Runs after each property is handled: for a new object the first call inserts and
				// assigns an id, later calls update.
				Save();
			}
		}

		/// <summary>
		/// Meant to run after every branch is imported, because both children and association
		/// targets are looked up by path and any path missing from the store is skipped.
		/// </summary>
		public void ImportAssociations(  XmlElement xelt, string access )
		{

			foreach( IIXMetaProperty imp in m_properties )
				switch( imp.PropertyDef.PropertyType )
			{
				case PropType.PropTypeAggregate:
					//recurse for aggregates
					XmlElement cnode = xelt[ imp.PropertyDef.Name ];
					if( cnode != null )
					{
						foreach( XmlElement cref in cnode.ChildNodes )
						{
							string path = cref.GetAttribute( "Path", m_namespace );
							IIXMetaObject ocomp = m_objectstore.FindByPath( path );
							if( ocomp != null )
							{
								ocomp.ImportAssociations ( cref, access );
							}

						}
					}
					break;

				case PropType.PropTypeAssociate:
					XmlElement anode = xelt[ imp.PropertyDef.Name ];
					if( anode != null )
					{
						foreach( XmlElement cref in anode.ChildNodes )
						{
							string apath = cref.GetAttribute( "Path", m_namespace );
							if( apath != "" )
							{
								IIXMetaObject oassoc = m_objectstore.FindByPath( apath );
								if( oassoc != null )
								{
									// Each link is added at sequence number 0, registered on the
									// target as an incoming reference, and saved as soon as it is
									// made.
									imp.AddRef( oassoc, 0 );
									oassoc.AddInRelation( imp.PropertyDef, this );
									imp.Save();
								}
							}
						}
					}
					break;
			}
		}



	
		internal void ADOInsert()
		{
			OleDbConnection cn
				=  m_conn.Connection ;
			// Without a database the store supplies the id and the creation time is taken from the
			// local clock.
			if ( cn == null)
			{
				// Without a database (XML mode) the store gives the id and the creation time.
				m_objid = ((CIXMetaObjectStore)m_objectstore).NextObjectId();
				m_created = DateTime.Now;
				return;
			}

			OleDbCommand cmd = new OleDbCommand( "InsertMetaObject", cn );
			
			OleDbParameter parm;
			// OleDb binds stored procedure parameters by position, so the order of these Add calls
			// has to match the procedure's parameter list; the names serve only for lookup
			// afterwards.
			parm = cmd.Parameters.Add("@objid", OleDbType.Integer );
			parm.Direction = System.Data.ParameterDirection.Output;

			cmd.CommandType = System.Data.CommandType.StoredProcedure;
			parm = cmd.Parameters.Add("@classid", OleDbType.Integer );
			parm.Direction = System.Data.ParameterDirection.Input;
			parm.Value = m_metaclass.ID;
			
			parm = cmd.Parameters.Add("@Name", OleDbType.VarWChar, 50 );
			parm.Direction = System.Data.ParameterDirection.Input;
			parm.Value = Name;

			parm = cmd.Parameters.Add("@Description", OleDbType.VarWChar, 255 );
			parm.Direction = System.Data.ParameterDirection.Input;
			parm.Value = Description;

			parm = cmd.Parameters.Add("@Created", OleDbType.DBTimeStamp);
			parm.Direction = System.Data.ParameterDirection.Output;

			parm = cmd.Parameters.Add("@Access", OleDbType.VarWChar, 50 );
			parm.Direction = System.Data.ParameterDirection.Input;
			parm.Value = Access;

			parm = cmd.Parameters.Add("@searchstring", OleDbType.VarWChar, 50 );
			parm.Direction = System.Data.ParameterDirection.Input;
			parm.Value = SearchString;

			try
			{
			cmd.ExecuteNonQuery();
			// The output parameters carry the new object id and the creation time assigned by the
			// database.
			m_objid = (int)cmd.Parameters["@objid"].Value;
			m_created = (DateTime)cmd.Parameters["@created"].Value;
			}
			catch(Exception p1)
			{
			Console.WriteLine("Exception: {0} ",p1);
			// Errors are printed and rethrown, and the command is disposed either way.
			throw;
			}
			finally
			{
				cmd.Dispose();
			}
		}
		 
		internal void ADOUpdate()
		{
			OleDbConnection cn
				=  m_conn.Connection ;
			// Without a database there is nothing to write; the object stays in memory only.
			if ( cn == null) return;
			OleDbCommand cmd = new OleDbCommand( "UpdateMetaObject", cn );
			
			OleDbParameter parm;

			// The positional order matches the insert except that there is no Created parameter.
			parm = cmd.Parameters.Add("@objid", OleDbType.Integer );
			parm.Direction = System.Data.ParameterDirection.Input;
			parm.Value = m_objid;

			cmd.CommandType = System.Data.CommandType.StoredProcedure;
			parm = cmd.Parameters.Add("@classid", OleDbType.Integer );
			parm.Direction = System.Data.ParameterDirection.Input;
			parm.Value = m_metaclass.ID;
			
			parm = cmd.Parameters.Add("@Name", OleDbType.VarWChar, 50 );
			parm.Direction = System.Data.ParameterDirection.Input;
			parm.Value = Name;

			parm = cmd.Parameters.Add("@Description", OleDbType.VarWChar, 255 );
			parm.Direction = System.Data.ParameterDirection.Input;
			parm.Value = Description;

			parm = cmd.Parameters.Add("@Access", OleDbType.VarWChar, 50 );
			parm.Direction = System.Data.ParameterDirection.Input;
			parm.Value = Access;

			parm = cmd.Parameters.Add("@searchstring", OleDbType.VarWChar, 50 );
			parm.Direction = System.Data.ParameterDirection.Input;
			parm.Value = SearchString;

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch(Exception p1)
			{
				Console.WriteLine("Exception: {0} ",p1);
				throw;
			}
			finally
			{
				cmd.Dispose();
			}
		}



		internal int[] ADODelete()
		{
			OleDbConnection cn
				=  m_conn.Connection ;
			int[] ival = new int[0];

			// With no database the result is an empty array.
			if ( cn == null) return ival;

			OleDbCommand cmd = new OleDbCommand( "DeleteMetaObject", cn );
			cmd.CommandType = System.Data.CommandType.StoredProcedure;
			OleDbParameter parm;

			parm = cmd.Parameters.Add("@objid", OleDbType.Integer );
			parm.Direction = System.Data.ParameterDirection.Input;
			parm.Value = m_objid;

// The returned ids are the first column of each row produced by the procedure; on any exception
// the error is printed, not rethrown, and the empty array stays the result because ival is
// replaced only after all rows are read.
try
			{
			OleDbDataReader rdr
				=  cmd.ExecuteReader ();
			ArrayList al = new ArrayList();
			while (rdr.Read())
			{
					al.Add(rdr.GetInt32(0));
			}
			rdr.Close();
			 ival = new  int[al.Count];
			al.CopyTo( ival, 0);
			}
			catch(Exception p1)
			{
			Console.WriteLine("Exception: {0} ",p1);
			}

			cmd.Dispose();

			return ival;
		}

		public CIXMetaConnection Connection
		{
			get
			{
				return m_conn;
			}
		}


		}
}
