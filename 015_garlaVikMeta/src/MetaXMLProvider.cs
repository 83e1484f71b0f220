/*
 * Reads and writes a MetaStore's notes, enum types, class definitions and object tree as XML in
 * the store's namespace under the "ixm" prefix. Loading walks an XmlTextReader forward only:
 * InternalLoad finds each repository element, LoadMetaRepository dispatches its sections, and
 * object elements recurse through LoadMetaObject and LoadReference, with associations kept as
 * paths until a metaobjects section is finished. Saving builds the same layout with an
 * XmlTextWriter, filtered by the access string held in m_access during the save. The reader and
 * writer live in fields set by the public entry points, so every private helper depends on those
 * having run first.
 */
using System;
using System.Xml;
using System.IO;
using System.IO.Compression;

namespace garlaVik.Meta
{
	/// <summary>
	/// Summary description for MetaXMLProvider.
	/// </summary>
	internal class MetaXmlProvider
	{
		/// <summary>
		/// Store whose MetaObjects, MetaClasses and Notes are filled on load and read on save.
		/// </summary>
		MetaStore m_store;

		/// <summary>
		/// Every prefixed element and attribute is written in this namespace, and GetAttributeValue
		/// looks attributes up in it.
		/// </summary>
		static string namespaceURI = MetaStore.NamespaceURI;
		static string prefix = "ixm";

		/// <summary>
		/// Each Load helper leaves the reader on the node its caller expects to advance from, so
		/// the helpers must run in the nesting order shown.
		/// </summary>
		XmlTextReader m_xmlreader;
		XmlTextWriter m_xmlwriter;

		/// <summary>
		/// Access filter for the save in progress; NoteToXml and MetaObjectToXml receive only the
		/// item, so they read it from here.
		/// </summary>
		string m_access;

		/// <summary>
		/// LoadEnumTypes and LoadClassDefs reset their own counter at the start of each section;
		/// the other counters keep growing across loads.
		/// </summary>
		int m_classcount = 0;
		int m_enumcount = 0;
		int m_objectcount = 0;
		int m_aggrcount = 0;
		int m_assoccount = 0;
		int m_propcount = 0;
		int m_notecount=0;

		/// <summary>
		/// Format used both to parse and write every date: four-digit year, month, day, a literal
		/// T, then 24-hour time with no separators.
		/// </summary>
		private string DateFormat = "yyyyMMddTHHmmss";
	
	
		/// <summary>
		/// Constructor, empty metastore
		/// </summary>
		internal MetaXmlProvider(MetaStore ms)
		{
			m_store = ms;

			m_classcount=0;
			m_enumcount=0;
			m_notecount=0;
			m_objectcount=0;
			m_aggrcount=0;
			m_assoccount=0;
			m_propcount=0;

			// Reader and writer are created only by the load and save entry points.
			m_xmlreader = null;
			m_xmlwriter = null;

		}


		/// <summary>
		/// These counters change only while loading; saving leaves them as they are.
		/// </summary>
		internal int NoteCount
		{
			get { return m_notecount; }
		}
		internal int ClassCount
		{
			get { return m_classcount; }
		}
		internal int EnumCount
		{
			get { return m_enumcount; }
		}
		internal int ObjectCount
		{
			get { return m_objectcount; }
		}
		internal int PropertyCount
		{
			get { return m_propcount; }
		}
		internal int AggregateCount
		{
			get { return m_aggrcount; }
		}
		internal int AssociateCount
		{
			get { return m_assoccount; }
		}


		////////////////////////////////////////////////////////////
		///
		///           Load from a file
		///
		////////////////////////////////////////////////////////////

		/// <summary>
		/// Load from a file
		/// </summary>
		/// <param name="filePath"></param>
		internal void Load(string filePath)
		{
			// The reader is closed in InternalLoad's finally block whether or not loading
			// succeeds.
			m_xmlreader = new XmlTextReader(filePath);
			InternalLoad();
		}

		/// <summary>
		/// Load from memory
		/// </summary>
		internal void LoadFromMemory(byte[] b)
		{
			// The reader parses the caller's array through this stream.
			MemoryStream ms = new MemoryStream(b);
			m_xmlreader = new XmlTextReader(ms);
			InternalLoad();

		}


		/// <summary>
		/// Load from the XmlTextReader source
		/// </summary>
		private void InternalLoad()
		{
			// Loaded items are merged into these existing collections; nothing here clears them
			// first.
			MetaObjects mos = m_store.MetaObjects;
			Notes nts = m_store.Notes;
			MetaClasses mcs = m_store.MetaClasses;

			try
			{

				// A null resolver keeps the reader from fetching external resources; with
				// whitespace dropped, Read never stops on whitespace nodes, which every
				// IsStartElement loop below relies on.
				m_xmlreader.XmlResolver = null;
				m_xmlreader.WhitespaceHandling = WhitespaceHandling.None;

				// Read the MetaRepository elements
				while (m_xmlreader.Read() && m_xmlreader.IsStartElement("ixm:FenreTecRepository"))
				{
					// Read a "metarepository" element
					// Might not be any (or an empty element)
					if (!m_xmlreader.IsEmptyElement)
					{
						// IsStartElement moves past the XML declaration to content, so the first
						// Read still lands on the root; each non-empty repository element is
						// consumed section by section.
						LoadMetaRepository(mos, mcs, nts);    
					}
				}

				m_xmlreader.Close();

			}
			catch (MetaStoreException ex)
			{	
				// MetaStoreExceptions from the helpers, such as an unknown class or path, pass
				// through; anything else, like malformed XML or a bad number or date, is wrapped
				// so callers see only MetaStoreException.
				throw(ex);
			}
			catch (System.Exception ex)
			{
				MetaStoreException mex = new MetaStoreException("Could not load XML",ex);
				mex.Source = "MetaXMLProvider";
				throw(mex);
			}
			finally
			{
				m_xmlreader.Close();
			}
		}


		/// <summary>
		/// Load a whole repository
		/// </summary>
		private void LoadMetaRepository(MetaObjects mos, MetaClasses mcs, Notes nts)
		{
			// Loops over the repository's children until a node that is not a start element, such
			// as the closing repository tag; empty section elements are skipped.
			while (m_xmlreader.Read() && m_xmlreader.IsStartElement())
			{
				if (!m_xmlreader.IsEmptyElement)
				{
					// Sections are handled in document order, and later ones look up earlier ones:
					// property defs find enum types by id and objects find classes by name, so
					// enumtypes must precede classdefs, which must precede metaobjects.
					switch (m_xmlreader.Name)
					{
						case  "ixm:notes":
							LoadNotes(nts);
							break;
						case  "ixm:enumtypes":
							LoadEnumTypes(mcs);
							break;
						case "ixm:classdefs":
							LoadClassDefs(mcs);
							break;
						case "ixm:metaobjects":
							LoadMetaObjects(mos, mcs);
							break;
					}
				}
			}
		}


		/// <summary>
		/// Load notes
		/// </summary>
		private void LoadNotes(Notes nts)
		{
			m_notecount++;

			// read all notes
			while (m_xmlreader.Read() && m_xmlreader.IsStartElement("ixm:note"))
			{
				// A missing attribute yields "", and an empty modified value makes
				// XmlConvert.ToDateTime throw, which InternalLoad wraps.
				string key = GetAttributeValue("noteid");
				string txt = GetAttributeValue("notetext");
				string access= GetAttributeValue("access");
				string modast = GetAttributeValue("modified");

				DateTime mod = XmlConvert.ToDateTime(modast, DateFormat);
				// The Notes indexer adds a new key, removes the note when its text is empty, or
				// replaces it when text or access differ.
				nts[key] = new Note(key, txt, access, mod);

				m_notecount++;
			}
		}

		/// <summary>
		/// Load enum types
		/// </summary>
		private void LoadEnumTypes(MetaClasses mcs)
		{
			m_enumcount = 0; // clear

			// read all enumerations
			while (m_xmlreader.Read() && m_xmlreader.IsStartElement("ixm:enumtype"))
			{
				MetaEnumType met = LoadEnumType();
				// An enum type of the same name is removed first so the loaded definition replaces
				// it.
				MetaEnumType nm = mcs.GetEnumType(met.Name);
				if (nm != null)
					mcs.RemoveEnumType(nm);

				 mcs.AddEnumType(met);
				m_enumcount++;
			}
		}


		/// <summary>
		/// Load an Enum Type
		/// </summary>
		private MetaEnumType LoadEnumType()
		{
			MetaEnumType men = new MetaEnumType();

			men.Name = GetAttributeValue("name");
			string typ = GetAttributeValue("type");
			men.Type = MetaEnumType.EnumTypeFromText(typ);
			// A missing or non-numeric id throws from XmlConvert.ToInt32.
			men.ID = XmlConvert.ToInt32(GetAttributeValue("id"));

			// Reads enumvalue children until the enumtype's end tag, which ends the type.
			while (m_xmlreader.Read() && m_xmlreader.IsStartElement("ixm:enumvalue"))
			{
				string key = GetAttributeValue("key");
				int val = XmlConvert.ToInt32(GetAttributeValue("value"));

				men.Add(key, val);
			}

			return men;
		}

		/// <summary>
		/// Load class definitions
		/// </summary>
		private void LoadClassDefs(MetaClasses mcs)
		{
			m_classcount = 0; // clear

			// read all class defs
			while (m_xmlreader.Read() && m_xmlreader.IsStartElement("ixm:class"))
			{
				LoadClassDef(mcs);
			}
		}

		/// <summary>
		/// Load MetaClass definition
		/// </summary>
		private void LoadClassDef(MetaClasses mcs)
		{
			MetaClass mclass = new MetaClass();
			// Captured before any attribute is read, because GetAttributeValue moves the reader
			// onto an attribute node, where IsEmptyElement is false.
			bool empty = m_xmlreader.IsEmptyElement;
			mclass.ID = XmlConvert.ToInt32(GetAttributeValue("id"));
			mclass.Name = GetAttributeValue("name");
			mclass.Description = GetAttributeValue("description");


			m_classcount++;

			// read all property defs
			while (!empty && m_xmlreader.Read() && m_xmlreader.IsStartElement("ixm:property"))
			{
				LoadPropertyDef(mcs, mclass);
			}

			// The class is added only if its ID is not yet present; otherwise the loaded
			// definition is not added.
			MetaClass mc = mcs.FindById(mclass.ID);
			if (mc == null)
				mcs.AddMetaClass(mclass);
			else
			{
				MetaStoreException msex = new MetaStoreException("Duplicate metaclass '" + mclass.Name + "'");
				msex.Source = "MetaXMLProvider";
			}
		}

		/// <summary>
		/// Load a MetaPropertyDef
		/// </summary>
		private void LoadPropertyDef(MetaClasses mcs, MetaClass c)
		{
			int id = XmlConvert.ToInt32(GetAttributeValue("id"));
			// A repeated property id inside the same class element updates the def created earlier
			// instead of adding a second one.
			MetaPropertyDef mpd = c.FindById(id);
			bool newpd = mpd == null;
			if (newpd)
			{
				mpd = new MetaPropertyDef(c, mcs);
			}

			mpd.ID = id;
			// The Name setter turns spaces into underscores, so "Unit Price" is stored as
			// "Unit_Price".
			mpd.Name = GetAttributeValue("name");
			mpd.Description = GetAttributeValue("description");
			// Unrecognised text becomes PropTypeUnknown, which receives neither a related enum nor
			// a related class.
			mpd.PropertyType = MetaPropertyDef.PropTypeFromText(GetAttributeValue("proptype"));
			mpd.SeqNo = XmlConvert.ToInt32(GetAttributeValue("seqno"));

			if (mpd.PropertyType == PropType.PropTypeEnum || mpd.PropertyType ==  PropType.PropTypeEnum)
			{
				int typeid = XmlConvert.ToInt32(GetAttributeValue("relatedenumid"));
				// The enum is looked up among types already loaded, which is why enumtypes must
				// come first in the file.
				MetaEnumType net = mcs.GetEnumType(typeid);
				mpd.RelatedEnumType = net;
			}
			else if (mpd.PropertyType == PropType.PropTypeAggregate || mpd.PropertyType == PropType.PropTypeAssociate)
			{
				int classid = XmlConvert.ToInt32(GetAttributeValue("relatedclassid"));
				// Only the id is stored; RelatedMetaClass resolves it through FindById on first
				// access, so the related class may appear later in the file.
				mpd.RelatedMetaClassId = classid;
			}

			if (newpd)
			{
				// A new def is added only after all its attributes are set.
				c.AddPropertyDef(mpd);
			}
		}

		/// <summary>
		/// Load repository objects
		/// </summary>
		private void LoadMetaObjects(MetaObjects mos, MetaClasses mcs)
		{
			// Each child of metaobjects is loaded as a top-level object, with the parent worked
			// out from its Path.
			while (m_xmlreader.Read() && m_xmlreader.IsStartElement())
			{
				LoadMetaObject(null, null);
			}
			// Runs after every object in the section exists, so associate paths recorded by
			// AddUnresolved may point forward in the file.
			mos.ResolveAssociations();
		}

	
		/// <summary>
		/// Load MetaObjects
		/// </summary>
		private void LoadMetaObject(MetaObject moParent, MetaPropertyDef parentProp)
		{
			MetaObjects mos = m_store.MetaObjects;
			MetaClasses mcs = m_store.MetaClasses;

			MetaObject mo = null;

			// Current element:
			string classname = m_xmlreader.LocalName;
			// Captured before attributes are read, for the same reason as in LoadClassDef.
			bool empty = m_xmlreader.IsEmptyElement;
			// Root test by the last slash: "/A" gives index 0 and "A" gives -1, both root; "/A/B"
			// gives 2, so its parent path is "/A".
			string pathtext = GetAttributeValue("Path");

			// is this a "root element" in the meta object tree?
			bool inRootElement = pathtext.LastIndexOf("/") <= 0;
			
			// Identify metaclass
			MetaClass metaclass = mcs.FindMetaClass(classname);
			// The element's local name is the class name, as MetaObjectToXml writes it without a
			// prefix.
			if (metaclass == null)
			{
				MetaStoreException mex = new MetaStoreException(string.Format("Cannot identify class {0}",classname));
				mex.Source = "XMLProvider";
				throw(mex);
			}

			// Identify parent object
			if (moParent == null || parentProp == null)
			{
				// Taken only for top-level calls; LoadReference passes the aggregate owner and
				// property directly.
				if (inRootElement)
				{
					if (mcs.IsRootMetaClass(metaclass))
					{
						// must be a valid root object
						moParent = null;
						parentProp = null;
					}
					else
					{
						MetaStoreException mex = new MetaStoreException(string.Format("Class {0} object not allowed as root object",classname));
						mex.Source = "XMLProvider";
						throw(mex);
					}
				}
				else
				{
					// identify the parent object
					string parentPath = pathtext.Substring(0,pathtext.LastIndexOf("/"));
					// The parent is found by path, so it must have been loaded earlier in the
					// document.
					moParent = mos.FindByPath(parentPath);
					if (moParent != null)
					{
						MetaClass mc = moParent.MetaClass;
						string parentProp_name = GetAttributeValue("ParentProperty");
						// The parent property is found by the ParentProperty attribute within the
						// parent's class.
						parentProp = mc.FindByName(parentProp_name);
					}
					else
					{
						MetaStoreException mex = new MetaStoreException(string.Format("Path  {0} not found",parentPath));
						mex.Source = "XMLProvider";
						throw(mex);
					}
				}

			}

			// Creates the object under moParent through parentProp, both null for a root.
			mo = mos.CreateMetaObject(-1, metaclass, moParent, parentProp);
			mo.Name = GetAttributeValue("Name");
			mo.Description = GetAttributeValue("Description");
			mo.Access = GetAttributeValue("Access");
			// An object with no Access attribute gets the default access string.
			if (mo.Access == "") mo.Access="garlaVik+";

			// Date created
			string time = GetAttributeValue("Created");
			// A missing Created attribute makes this conversion throw.
			mo.Created =  XmlConvert.ToDateTime(time, DateFormat);

			mo.State = ObjectState.Normal;

			m_objectcount++;
			// Reads attributes only; the emptiness captured earlier decides whether child elements
			// follow.
			LoadObjectProperties(mo);
 
			// Load any children beneath it (aggregates/associates)
			if (empty)
				return;

			// Each child is a property-name wrapper element; the loop stops at the object's end
			// tag or an empty wrapper.
			while (m_xmlreader.Read() && 
				m_xmlreader.IsStartElement() &&
				!m_xmlreader.IsEmptyElement
				)
			{
				LoadReference(mo);
			}
		}

		/// <summary>
		/// Load object properties (values/attributes)
		/// </summary>
		private void LoadObjectProperties(MetaObject mo)
		{
			MetaClasses mcs = m_store.MetaClasses;
			// Value and enum properties get a case below; any other type leaves mov null and is
			// skipped.
			MetaPropertyDef[] props = mo.MetaClass.GetPropertyDefs(PropType.PropTypeInteger, PropType.PropTypeEnum);
			if (props != null)
			{
				foreach (MetaPropertyDef prop in props)
				{
					string attrvalue;
					object mov = null;
					switch (prop.PropertyType)
					{
						case PropType.PropTypeFloat:
							// Values are written as unprefixed attributes named after the
							// property, so no namespace is used here.
							attrvalue = GetAttributeValue2(prop.Name);
							// A missing attribute gives 0.0; "2.5" is parsed invariantly to 2.5.
							// Integer and enum work the same way with 0, and strings keep "".
							mov = (attrvalue == "")?0.0d:XmlConvert.ToDouble(attrvalue);
							break;
						case PropType.PropTypeInteger:
							attrvalue = GetAttributeValue2(prop.Name);
							mov = (attrvalue == "")?0:XmlConvert.ToInt32(attrvalue);
							break;
						case PropType.PropTypeString:
							attrvalue = GetAttributeValue2(prop.Name);
							mov = attrvalue;
							break;

						case PropType.PropTypeEnum:
							attrvalue = GetAttributeValue2(prop.Name);
							mov = (attrvalue == "")?0:(int)XmlConvert.ToInt32(attrvalue);
							break;
					}

					// mov is null only for a type without a case; every value or enum property is
					// set, even when its attribute is missing.
					if (mov != null)
					{
						mo.SetValue(prop, mov);
						m_propcount++;
					}
				}
			}
		}

		/// <summary>
		///  Load a Reference (Aggregate/Associate)
		/// </summary>
		private void LoadReference(MetaObject mo)
		{
			MetaClasses mcs = m_store.MetaClasses;
			MetaObjects mos = m_store.MetaObjects;

			string reftype = "";
			string propname = m_xmlreader.LocalName;
			reftype = GetAttributeValue("reftype");

			// The wrapper's local name is the property name, looked up in the owner's class.
			MetaPropertyDef mpd = mo.MetaClass[propname];

			if (mpd == null)
			{
				MetaStoreException mex = new MetaStoreException(string.Format("Metaclass  {0} not found",propname));
				mex.Source = "XMLProvider";
				throw(mex);
			}

			while (m_xmlreader.Read() && m_xmlreader.IsStartElement())
			{
				// Aggregate children are full objects loaded recursively with this object as
				// parent; associate children carry only a Path, stored for ResolveAssociations.
				if (reftype == "Aggregate")
				{
					m_aggrcount++;
					LoadMetaObject(mo, mpd);
				}
				else if (reftype == "Associate")
				{
					m_assoccount++;
					string path = GetAttributeValue("Path");
					mo.AddUnresolved(mpd, path);
				}
			}
		}





		private string GetAttributeValue(string attrname)
		{
			// Leaves the reader on the attribute; an absent attribute and an empty one both give
			// "".
			bool exists = m_xmlreader.MoveToAttribute(attrname, namespaceURI);
			if (!exists)
				return "";

			return m_xmlreader.Value;
		}

		private string GetAttributeValue2(string attrname)
		{
			// Same lookup but without a namespace, for the unprefixed value attributes.
			bool exists = m_xmlreader.MoveToAttribute(attrname);
			if (!exists)
				return "";

			return m_xmlreader.Value;
		}


		////////////////////////////////////////////////////////////////////
		///
		///   SAVE TO FILE OR XML STRING
		///
		////////////////////////////////////////////////////////////////////
		

		
		/// <summary>
		/// Save to memory
		/// </summary>
		internal byte[] SaveToMemory(string server, string database, string access, bool output_notes, bool output_enums, bool output_classes, bool output_objects)
		{
			MemoryStream ms = new MemoryStream();
			// With a null encoding the writer emits UTF-8.
			m_xmlwriter = new XmlTextWriter(ms, null);
			InternalSave(server, database, access, output_notes, output_enums, output_classes, output_objects);
			// ToArray still works after InternalSave has closed the writer and with it the stream.
			return ms.ToArray();
		}

		
		/// <summary>
		/// Save to a file
		/// </summary>
		internal void Save(string filePath, string server, string database, string access, bool output_notes, bool output_enums, bool output_classes, bool output_objects)
		{
			m_xmlwriter = new XmlTextWriter(filePath, null);
			InternalSave(server, database, access, output_notes, output_enums, output_classes, output_objects);
		}

		
		/// <summary>
		/// Save to a XmlTextWriter target
		/// </summary>
		private void InternalSave(string server, string database, string access, bool output_notes, bool output_enums, bool output_classes, bool output_objects)
		{
			try
			{


				m_access = access;

				m_xmlwriter.Formatting = System.Xml.Formatting.Indented;
				m_xmlwriter.WriteStartDocument();
				// Sections follow in the order the loader needs: notes, enums, classes, then
				// objects.
				m_xmlwriter.WriteStartElement(prefix, "FenreTecRepository", namespaceURI);
				
				m_xmlwriter.WriteAttributeString(prefix, "server", namespaceURI, server);
				m_xmlwriter.WriteAttributeString(prefix, "database", namespaceURI, database);
				// The created stamp uses local time.
				m_xmlwriter.WriteAttributeString(prefix, "created", namespaceURI, XmlConvert.ToString(DateTime.Now, DateFormat));

				if (output_notes)
					SaveNotes();
				if (output_enums)
					SaveEnums();
				if (output_classes)
					SaveClasses();
				if (output_objects)
					SaveObjects();

				m_xmlwriter.WriteEndElement();
				m_xmlwriter.WriteEndDocument();
				m_xmlwriter.Close();
			}
			catch (MetaStoreException ex)
			{
				throw(ex);
			}
			catch (System.Exception ex)
			{
				MetaStoreException mex = new MetaStoreException("Could not save XML",ex);
				mex.Source = "MetaXMLProvider";
				throw(mex);
			}
			finally
			{
				if(m_xmlwriter!=null)
					m_xmlwriter.Close();
			}

		}


		/// <summary>
		/// Save notes
		/// </summary>
		internal void SaveNotes()
		{
			Notes nts = m_store.Notes;

			m_xmlwriter.WriteStartElement(prefix, "notes", namespaceURI);

			// Called for each note in key order, since the collection is a SortedList.
			nts.ProcessNotes(new Notes.NoteFunc(this.NoteToXml));

			m_xmlwriter.WriteEndElement();
		}


		private void NoteToXml(Note note)
		{
			if (note.Accepts(m_access))
			{	
				string dtasstring = XmlConvert.ToString(note.modified, DateFormat);
				

				// No prefix is given, so the writer reuses "ixm", already bound on the root,
				// producing the "ixm:note" the loader expects.
				m_xmlwriter.WriteStartElement("note", namespaceURI);
		
				m_xmlwriter.WriteAttributeString("noteid", namespaceURI, note.key);
				m_xmlwriter.WriteAttributeString("notetext", namespaceURI, note.note);
				m_xmlwriter.WriteAttributeString("access", namespaceURI, note.access);
				m_xmlwriter.WriteAttributeString("modified", namespaceURI, dtasstring);

				m_xmlwriter.WriteEndElement();
			}
		}
		/// <summary>
		/// Save enums
		/// </summary>
		internal void SaveEnums()
		{
			MetaClasses mcs = m_store.MetaClasses;

			m_xmlwriter.WriteStartElement(prefix, "enumtypes", namespaceURI);

			mcs.ProcessEnumTypes(new MetaClasses.EnumTypeFunc(this.EnumTypeToXml));

			m_xmlwriter.WriteEndElement();
		}


		private void EnumTypeToXml(MetaEnumType et)
		{

			m_xmlwriter.WriteStartElement(prefix, "enumtype", namespaceURI);
		
			m_xmlwriter.WriteAttributeString(prefix,"id", namespaceURI, et.ID.ToString());
			m_xmlwriter.WriteAttributeString(prefix,"name", namespaceURI, et.Name);
			m_xmlwriter.WriteAttributeString(prefix,"type", namespaceURI, MetaEnumType.EnumTypeText(et.Type));

			int count = et.Count;
			// Key and value pairs are written by index in the enum type's own order.
			for(int i=0; i<count; i++)
			{
				m_xmlwriter.WriteStartElement(prefix, "enumvalue", namespaceURI);
				m_xmlwriter.WriteAttributeString(prefix, "key", namespaceURI, et.GetKey(i));
				m_xmlwriter.WriteAttributeString(prefix, "value", namespaceURI, et.GetValue(i).ToString());
				m_xmlwriter.WriteEndElement();
			}

			m_xmlwriter.WriteEndElement();
		}

		
		/// <summary>
		/// Save classes
		/// </summary>
		internal void SaveClasses()
		{
			MetaClasses mcs = m_store.MetaClasses;

			m_xmlwriter.WriteStartElement(prefix, "classdefs", namespaceURI);

			mcs.ProcessMetaClasses(new MetaClasses.MetaClassFunc(this.ClassToXml));

			m_xmlwriter.WriteEndElement();
		}

		private void ClassToXml(MetaClass mc)
		{

			m_xmlwriter.WriteStartElement(prefix, "class", namespaceURI);
		
			m_xmlwriter.WriteAttributeString(prefix,"id", namespaceURI, mc.ID.ToString());
			m_xmlwriter.WriteAttributeString(prefix,"name", namespaceURI, mc.Name);
			m_xmlwriter.WriteAttributeString(prefix,"description", namespaceURI, mc.Description);

			// Uses the same Integer-to-Enum range that LoadObjectProperties reads.
			MetaPropertyDef[] props = mc.GetPropertyDefs(PropType.PropTypeInteger, PropType.PropTypeEnum);

			foreach(MetaPropertyDef pd in props)
			{
				m_xmlwriter.WriteStartElement(prefix, "property", namespaceURI);
		
				m_xmlwriter.WriteAttributeString(prefix,"id", namespaceURI, pd.ID.ToString());
				m_xmlwriter.WriteAttributeString(prefix,"name", namespaceURI, pd.Name);
				m_xmlwriter.WriteAttributeString(prefix,"description", namespaceURI, pd.Description);
				m_xmlwriter.WriteAttributeString(prefix,"seqno", namespaceURI, pd.SeqNo.ToString());
				m_xmlwriter.WriteAttributeString(prefix,"proptype", namespaceURI, MetaPropertyDef.PropTypeText(pd.PropertyType));
				// LoadPropertyDef does not read this back; it uses the enclosing class element
				// instead.
				m_xmlwriter.WriteAttributeString(prefix,"ownerclassid", namespaceURI, pd.OwnerMetaClass.ID.ToString());
				if (pd.PropertyType == PropType.PropTypeAggregate || pd.PropertyType == PropType.PropTypeAssociate)
					m_xmlwriter.WriteAttributeString(prefix,"relatedclassid", namespaceURI, pd.RelatedMetaClass.ID.ToString());
				if (pd.PropertyType == PropType.PropTypeEnum || pd.PropertyType == PropType.PropTypeEnum)
					m_xmlwriter.WriteAttributeString(prefix,"relatedenumid", namespaceURI, pd.RelatedEnumType.ID.ToString());
						
				m_xmlwriter.WriteEndElement();
			}

			m_xmlwriter.WriteEndElement();
		}

		
		/// <summary>
		/// Save objects
		/// </summary>
		internal void SaveObjects()
		{
			MetaObjects objs = m_store.MetaObjects;
		
			m_xmlwriter.WriteStartElement(prefix, "metaobjects", namespaceURI);

			// Only root objects are passed; descendants are reached by recursion through
			// aggregates.
			objs.ProcessRootObjects(new MetaStore.MetaObjectFunc(this.MetaObjectToXml));

			m_xmlwriter.WriteEndElement();
		}

		private void MetaObjectToXml(MetaObject mo)
		{
			// An object that fails the access check writes no element, yet its aggregates are
			// still visited, so children that pass are written where the parent's element would
			// have been.
			bool saveit = mo.Accepts(m_access);

			if (saveit)
			{
				// The element is named after the class, with no namespace, matching the loader's
				// use of LocalName.
				m_xmlwriter.WriteStartElement(mo.MetaClass.Name);

				m_xmlwriter.WriteAttributeString(prefix, "Name", namespaceURI, mo.Name);
				m_xmlwriter.WriteAttributeString(prefix, "Path", namespaceURI, mo.Path);

				MetaPropertyDef pd = mo.ParentList.PropertyDef;
				// A root object has no parent property and writes "".
				string ppn = (pd==null)?"":pd.Name;
				m_xmlwriter.WriteAttributeString(prefix, "ParentProperty", namespaceURI, ppn);
				m_xmlwriter.WriteAttributeString(prefix, "Description", namespaceURI, mo.Description);
				if(mo.SearchString.Length>0)
					m_xmlwriter.WriteAttributeString(prefix, "SearchString", namespaceURI, mo.SearchString);
				if (mo.Access.Length > 0)
					m_xmlwriter.WriteAttributeString(prefix, "Access", namespaceURI, mo.Access);
				m_xmlwriter.WriteAttributeString(prefix, "Created", namespaceURI, XmlConvert.ToString(mo.Created, DateFormat));
				// Write scalar values

				foreach (MetaValue v in mo.Values)
				{
					pd = v.PropertyDef;
					// Doubles use XmlConvert for invariant formatting, other values use ToString,
					// and null becomes "".
					m_xmlwriter.WriteAttributeString(pd.Name, (v.Value == null)?"":(v.Value is double)?XmlConvert.ToString((double)v.Value):v.Value.ToString());
					// Object references are done below.
				}

				// Write associate references
				foreach (MetaList l in mo.Associates)
				{
					// Empty associate lists write no wrapper element.
					if (l.Count > 0)
					{
						m_xmlwriter.WriteStartElement(l.PropertyDef.Name);
						m_xmlwriter.WriteAttributeString(prefix, "reftype", namespaceURI, "Associate");

						foreach (MetaObject mo2 in l)
						{
							m_xmlwriter.WriteStartElement(mo2.MetaClass.Name);
							m_xmlwriter.WriteAttributeString(prefix, "Path", namespaceURI, mo2.Path);
							m_xmlwriter.WriteEndElement();
						}

						m_xmlwriter.WriteEndElement();
					}
				}
			}

			// write aggregates
			foreach (MetaList l in mo.Aggregates)
			{
				// The wrapper is written only when this object was written and at least one child
				// passes the access check.
				bool frompropdef = saveit && l.GetAcceptedCount(m_access) > 0;
				if (frompropdef)
				{
					m_xmlwriter.WriteStartElement(l.PropertyDef.Name);
					m_xmlwriter.WriteAttributeString(prefix, "reftype", namespaceURI, "Aggregate");
				}
				foreach (MetaObject mo2 in l)
				{
					MetaObjectToXml(mo2);
				}

				if (frompropdef)
				{
					m_xmlwriter.WriteEndElement();
				}
			}


			// Closed after the aggregates, so child objects nest inside their parent's element.
			if (saveit)
				m_xmlwriter.WriteEndElement();
		
		}
	}
}
