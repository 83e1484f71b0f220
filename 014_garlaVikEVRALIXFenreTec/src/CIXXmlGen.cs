/*
 * Serializes a repository's notes, enum types, class definitions and object trees to namespaced
 * XML, and reads such documents back into the stores. Export writes the sections in a fixed order
 * under one root element. Import loads the whole document into an XmlDocument and reads notes
 * first, then enum types, then classes, then objects. That order matters: property definitions
 * resolve their enum types by id, and objects need their classes. Class import closes and reopens
 * the connection through ReOpen, which replaces both store fields, so later steps work on the
 * reloaded stores.
 */
using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Common;
using System.Xml;
namespace garlaVik.EVRALIX.FenreTec
{
	/// <summary>
	/// Bridges the class store, object store and connection to XML; every element and attribute it
	/// writes or looks up is qualified with the store's prefix and namespace.
	/// </summary>
	internal class CIXXmlGen
	{
		/// <summary>
		/// Replaced by ReOpen after a class import, so the object store given to the constructor is
		/// only used until then.
		/// </summary>
		private IIXMetaObjectStore	m_objectstore;
		private IIXMetaClassStore	m_classstore;
		/// <summary>
		/// Source of the notes and the owner of the stores that ReOpen fetches again.
		/// </summary>
		private CIXMetaConnection	m_conn;
		private string				m_prefix;
		private string				m_namespace;

		/// <summary>
		/// Compact timestamp pattern: year, month and day, a literal T, then hours, minutes and
		/// seconds, with no separators. WriteNotes and ReadNotes must use the same pattern, or the
		/// parse of "modified" fails.
		/// </summary>
		private string DateFormat = "yyyyMMddTHHmmss";

		#region Constructor
		/// <summary>
		/// The connection, namespace and prefix all come from the class store; only the object
		/// store is passed in separately.
		/// </summary>
		internal CIXXmlGen(IIXMetaClassStore ics, IIXMetaObjectStore ios)
		{
			m_classstore = ics;
			m_objectstore = ios;
			m_conn = ics.Connection;
			m_namespace = ics.MetaNamespace;
			m_prefix = ics.Prefix;
		}
		#endregion Constructor

		#region Import Export
		/// <summary>
		/// The notes section is always written, filtered by access, while the flags gate the other
		/// three sections. The writer is closed at the end, so a caller cannot write anything after
		/// the export.
		/// </summary>
		internal void Export(XmlTextWriter wr, string access
			,bool classes, bool enums, bool objects
			,bool xlr2005)
		{
			wr.WriteStartDocument(); 
			// Set before the first element is written, so the whole document is indented.
			wr.Formatting =System.Xml.Formatting.Indented;
			
			wr.WriteStartElement(m_prefix,"FenreTecRepository",m_namespace);
			wr.WriteAttributeString(m_prefix
				,"server", m_namespace
				,m_classstore.Connection.Server);
			wr.WriteAttributeString(m_prefix
				,"database", m_namespace
				,m_classstore.Connection.Server);
			wr.WriteAttributeString(m_prefix
				,"created", m_namespace
				,System.Xml.XmlConvert.ToString(System.DateTime.Now,DateFormat));
			// Enums are written before classes, which matches the order in which Import reads them
			// back.
			WriteNotes(wr, access);
			if(enums) WriteEnums(wr);
			if(classes) WriteClasses(wr);
			if(objects) WriteObjects(wr,access,xlr2005);
			wr.WriteEndElement();
			wr.WriteEndDocument(); 
			wr.Flush();
			wr.Close();
		}

		/// <summary>
		/// Writes a single object and, through the aggregate flag, its contained children under an
		/// FenreTecObject root that ImportBranch reads back.
		/// </summary>
		internal void ExportBranch(IIXMetaObject imo, XmlTextWriter wr, string access)
		{
			// Any failure is written to the console and passed on to the caller.
			try
			{
				wr.WriteStartDocument(); 
				wr.Formatting =System.Xml.Formatting.Indented;
				wr.WriteStartElement(m_prefix,"FenreTecObject",m_namespace);
				imo.WriteXml(wr,true,access);
				wr.WriteEndElement();
				wr.WriteEndDocument(); 
				wr.Flush();
				// The writer is closed here as well, so one writer serves for one branch only.
				wr.Close();
			}
			catch(Exception ex)
			{
				Console.WriteLine("{0}",ex);
				throw;
			}

		}

		/// <summary>
		/// Walks the notes by index from 0 to NoteCount - 1 and keeps only those that NoteAccepts
		/// allows for the access string. The outer notes element is written even when no note
		/// passes.
		/// </summary>
		internal void WriteNotes(System.Xml.XmlWriter wr, string access)
		{
			wr.WriteStartElement(m_prefix,"notes",m_namespace);
			for(int i=0; i<m_conn.NoteCount; i++)
			{
				if(m_conn.NoteAccepts(i,access))
				{

					string noteid = m_conn.GetNoteId(i);
					string notetext = m_conn.GetNoteByIndex(i);
					// Formatted with DateFormat so that ReadNotes can parse it back with
					// XmlConvert.ToDateTime.
					string modified = System.Xml.XmlConvert.ToString(m_conn.GetNoteModified(i),DateFormat);
					wr.WriteStartElement(m_prefix,"note",m_namespace);
					wr.WriteAttributeString(m_prefix,"noteid",m_namespace,noteid);
					wr.WriteAttributeString(m_prefix,"notetext",m_namespace,notetext);
					wr.WriteAttributeString(m_prefix,"access",m_namespace,m_conn.GetNoteAccess(i));
					wr.WriteAttributeString(m_prefix,"modified",m_namespace,modified);
					wr.WriteEndElement();
				}
			}
			wr.WriteEndElement();
		}

		/// <summary>
		/// Writes one class element per class with its property definitions nested inside it. A
		/// property records the ids of its owner class and of its related class or enum, never
		/// object references.
		/// </summary>
		internal void WriteClasses(XmlWriter wr)
		{
			IIXMetaClass[] itypes = m_classstore.GetMetaClasses();
			wr.WriteStartElement(m_prefix,"classdefs",m_namespace);
			foreach(IIXMetaClass imc in itypes)
			{
				wr.WriteStartElement(m_prefix,"class",m_namespace);
				wr.WriteAttributeString(m_prefix,"id",m_namespace,imc.ID.ToString());
				wr.WriteAttributeString(m_prefix,"name",m_namespace,imc.Name);
				wr.WriteAttributeString(m_prefix,"description",m_namespace,imc.Description);

				// Integer through Enum is the inclusive range 1 to 6, so every defined property
				// type except Unknown is requested.
				IIXPropertyDef[] ipdefs = imc.GetPropertyDefs(PropType.PropTypeInteger,PropType.PropTypeEnum);
				foreach(IIXPropertyDef ipdef in ipdefs)
				{
					wr.WriteStartElement(m_prefix,"property",m_namespace);
					wr.WriteAttributeString(m_prefix,"id",m_namespace,ipdef.ID.ToString());
					wr.WriteAttributeString(m_prefix,"name",m_namespace,ipdef.Name);
					wr.WriteAttributeString(m_prefix,"description",m_namespace,ipdef.Description);
					wr.WriteAttributeString(m_prefix,"seqno",m_namespace,ipdef.SeqNo.ToString());
					wr.WriteAttributeString(m_prefix,"proptype",m_namespace,CIXPropertyDef.PropTypeText(ipdef.PropertyType));
					wr.WriteAttributeString(m_prefix,"ownerclassid",m_namespace,ipdef.OwnerMetaClass.ID.ToString());
					// Aggregate and Associate (4 and 5) carry a related class id, Enum (6) carries
					// a related enum id, and the value types 1 to 3 carry neither.
					// ReadPropertyDefs reads back the same attribute for each type.
					if(ipdef.PropertyType >= PropType.PropTypeRefLower 
						&& ipdef.PropertyType <= PropType.PropTypeRefUpper) 
						wr.WriteAttributeString(m_prefix,"relatedclassid",m_namespace,ipdef.RelatedMetaClass.ID.ToString());
					if(ipdef.PropertyType >= PropType.PropTypeEnumLower 
						&& ipdef.PropertyType <= PropType.PropTypeEnumUpper) 
						wr.WriteAttributeString(m_prefix,"relatedenumid",m_namespace,ipdef.RelatedEnumType.ID.ToString());
					wr.WriteEndElement();	// < </property>
				}
				wr.WriteEndElement();	// < </class>
			}
			wr.WriteEndElement();	//  < </classdefs>
		}

		/// <summary>
		/// Each enum type is written with its key and value pairs in index order from 0 to Count -
		/// 1.
		/// </summary>
		internal void WriteEnums(XmlWriter wr)
		{
			IIXEnumType[] itypes = m_classstore.GetEnumTypes();
			wr.WriteStartElement(m_prefix,"enumtypes",m_namespace);
			foreach(IIXEnumType iet in itypes)
			{
				wr.WriteStartElement(m_prefix,"enumtype",m_namespace);
				wr.WriteAttributeString(m_prefix,"id",m_namespace,iet.ID.ToString());
				wr.WriteAttributeString(m_prefix,"name",m_namespace,iet.Name);
				wr.WriteAttributeString(m_prefix,"type",m_namespace,CIXEnumType.EnumTypeText(iet.Type));
				int nEnums = iet.Count;
				for(int i=0; i<nEnums; i++)
				{
					wr.WriteStartElement(m_prefix,"enumvalue",m_namespace);
					wr.WriteAttributeString(m_prefix,"key",m_namespace,iet.GetKey(i));
					wr.WriteAttributeString(m_prefix,"value",m_namespace,iet.GetValue(i).ToString());
					wr.WriteEndElement();	// < </enumvalue>
				}
				wr.WriteEndElement();	// < </enumtype>
			}
			wr.WriteEndElement();	// < </enumtypes>
		}

		/// <summary>
		/// Writes each root object with its aggregated branch. Any exception is printed and
		/// passed on to the caller.
		/// </summary>
		internal void WriteObjects(XmlTextWriter wr,string access, bool xlr2005)
		{
			try
			{
				// Only root objects are iterated here; their descendants come from WriteXml with
				// aggregate set to true.
				int[] ids = m_objectstore.GetRootIds();
				wr.WriteStartElement(m_prefix,"metaobjects",m_namespace);
				foreach(int id in ids)
				{
					IIXMetaObject imo = m_objectstore[id];
					// In this mode each root gets a wrapper named after its class plus "s", so
					// class Order gives Orders. The wrapper has no prefix or namespace, and Import
					// in the same mode reads the children of each wrapper.
					if(xlr2005)
					{
						// Create a standard 'name' + 's' element
						wr.WriteStartElement(imo.MetaClass.Name+"s");
						wr.WriteAttributeString(m_prefix,"reftype",m_namespace,"Aggregate");	
					}
					imo.WriteXml(wr,true,access);	// <FenreTecObject>
					if(xlr2005) wr.WriteEndElement();	// end 'name' + 's' element
				}
				wr.WriteEndElement();	// < </metaobjects>
			}
			catch(Exception ex)
			{
				Console.WriteLine("{0}",ex);
				throw;
			}
		}

		/// <summary>
		/// The flags select which sections are applied, but notes are always imported. With
		/// overwrite set, every existing object is deleted before the objects are read.
		/// </summary>
		internal void Import(XmlTextReader rdr
			, string access
			, bool classes, bool enums, bool objects, bool overwrite
			, bool xlr2005)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external resources such as DTDs referenced by the file are not
			// fetched.
			rdr.XmlResolver = null;
			doc.Load(rdr);
			rdr.Close();
			XmlElement root = doc.DocumentElement;

			// GetElementsByTagName searches all descendants, so a matching element at any depth is
			// read, not just a direct child of the root.
			foreach(XmlElement noteselt in root.GetElementsByTagName("notes",m_namespace))
				ReadNotes(noteselt);

			// Enums must come before classes, because ReadPropertyDefs looks up each enum
			// property's type by id in the class store.
			if(enums)
				foreach(XmlElement enumselt in root.GetElementsByTagName("enumtypes",m_namespace))
					ReadEnumTypes(enumselt);

			if(classes)
			{
				foreach(XmlElement classeselt in root.GetElementsByTagName("classdefs",m_namespace))
					ReadClasses(classeselt);

				// Reloads the stores from the connection after the class changes; the object
				// import below uses the new store instances.
				ReOpen();
			}

			if(objects)
			{
				// optionally delete all the objects first
				if(overwrite) 
					m_objectstore.DeleteAllObjects();

				#region Microsoft Excel 2005 XML Schema
				// Each child of metaobjects is one of the class-name-plus-"s" wrappers, and
				// ReadObjects treats that wrapper's children as the objects.
				if(xlr2005)
				{
					foreach(XmlElement objectselt in root.GetElementsByTagName("metaobjects",m_namespace))
					{
						foreach(XmlElement elt in objectselt.ChildNodes)
						{
							ReadObjects(elt,access);
						}
					}
				}
				#endregion Microsoft Excel 2005 XML Standard
				else
				#region Standard 
				{
					// Here the children of metaobjects are the objects themselves.
					foreach(XmlElement objectselt in root.GetElementsByTagName("metaobjects",m_namespace))
						ReadObjects(objectselt,access);
				}
				#endregion Standard
			}
		}

		/// <summary>
		/// Builds a new enum type from each element, with its id taken from the file. Any existing
		/// type with the same name is removed before the new one is added, so a name is replaced
		/// rather than merged.
		/// </summary>
		internal void ReadEnumTypes(XmlElement elt)
		{
			foreach(XmlElement et in elt.GetElementsByTagName("enumtype",m_namespace))
			{
				CIXEnumType cet = new CIXEnumType(m_conn);
				IIXEnumType iet = cet;
				iet.Name = et.GetAttribute("name",m_namespace);
				string type = et.GetAttribute("type",m_namespace);
				iet.Type = CIXEnumType.EnumTypeFromText(type);
				// XmlConvert.ToInt32 throws FormatException when the attribute is missing, because
				// GetAttribute then returns an empty string.
				iet.ID = System.Xml.XmlConvert.ToInt32(et.GetAttribute("id",m_namespace));
				foreach(XmlElement ev in et.GetElementsByTagName("enumvalue",m_namespace))
				{
					string key = ev.GetAttribute("key",m_namespace);
					int value = System.Xml.XmlConvert.ToInt32(ev.GetAttribute("value",m_namespace));
					iet.Add(key,value);
				}
				IIXEnumType iexist = m_classstore.GetEnumType(iet.Name);
				if(iexist != null)
					m_classstore.RemoveEnumType(iexist);
				m_classstore.AddEnumType(iet);
			}
		}

		/// <summary>
		/// Same as Import with classes and enums enabled, but there are no flags, no object section
		/// and no ReOpen; the reader is closed only after everything is read.
		/// </summary>
		internal void ImportClasses(XmlTextReader rdr)
		{
			XmlDocument doc = new XmlDocument();
			rdr.XmlResolver = null;
			doc.Load(rdr);
			XmlElement root = doc.DocumentElement;
			foreach(XmlElement noteselt in root.GetElementsByTagName("notes",m_namespace))
				ReadNotes(noteselt);
			foreach(XmlElement enumselt in root.GetElementsByTagName("enumtypes",m_namespace))
				ReadEnumTypes(enumselt);
			foreach(XmlElement classeselt in root.GetElementsByTagName("classdefs",m_namespace))
				ReadClasses(classeselt);
				rdr.Close();
		}

		/// <summary>
		/// Each note is handed to PutNote with its id, text, access and modified time. A modified
		/// value that does not match DateFormat makes XmlConvert.ToDateTime throw.
		/// </summary>
		internal void ReadNotes(XmlElement elt)
		{
			foreach(XmlElement note in elt.GetElementsByTagName("note",m_namespace))
			{
				string id = note.GetAttribute("noteid",m_namespace);
				string notetext = note.GetAttribute("notetext",m_namespace);
				string access = note.GetAttribute("access",m_namespace);
				string modified = note.GetAttribute("modified",m_namespace);
				m_conn.PutNote(id,notetext,access,System.Xml.XmlConvert.ToDateTime(modified,DateFormat));
			}
		}

		/// <summary>
		/// Uses two passes so that every class exists before any property definition is read. A
		/// reference property can then name a class that appears later in the file.
		/// </summary>
		internal void ReadClasses(XmlElement elt)
		{
			foreach(XmlElement imc in elt.GetElementsByTagName("class",m_namespace))
				ReadMetaClass(imc);
			foreach(XmlElement imc in elt.GetElementsByTagName("class",m_namespace))
				ReadPropertyDefs(imc);
		}

		/// <summary>
		/// The class must already be in the store under the element's id, which the first pass of
		/// ReadClasses ensures. A property id that the class does not know creates a new definition
		/// that is added to the class; a known id updates the existing one, which is then saved.
		/// </summary>
		internal void ReadPropertyDefs(XmlElement elt)
		{
			int classid = System.Xml.XmlConvert.ToInt32(elt.GetAttribute("id",m_namespace));
			IIXMetaClass imc = m_classstore[classid];
			foreach(XmlElement ipd in elt.GetElementsByTagName("property",m_namespace))
			{
				int id = System.Xml.XmlConvert.ToInt32(ipd.GetAttribute("id",m_namespace));
				IIXPropertyDef x=imc.FindById(id);
				bool add = (x == null);
				if(add) x = new CIXPropertyDef(imc);
				x.ID = id;
				x.Name = ipd.GetAttribute("name",m_namespace);
				x.Description = ipd.GetAttribute("description",m_namespace);
				x.PropertyType = CIXPropertyDef.PropTypeFromText(ipd.GetAttribute("proptype",m_namespace));
				x.SeqNo = System.Xml.XmlConvert.ToInt32(ipd.GetAttribute("seqno",m_namespace));
				// The enum range (6) is checked first and the reference range (4 to 5) second;
				// value types read no related id.
				if(x.PropertyType >= PropType.PropTypeEnumLower
					&& x.PropertyType <= PropType.PropTypeEnumUpper)
				{
					int relatedenumid = System.Xml.XmlConvert.ToInt32(ipd.GetAttribute("relatedenumid",m_namespace));
					IIXEnumType ryet = m_classstore.GetEnumType(relatedenumid);
					x.RelatedEnumType = ryet;
				}
				else if(x.PropertyType >= PropType.PropTypeRefLower
					&& x.PropertyType <= PropType.PropTypeRefUpper)
				{
					int relatedClassId = System.Xml.XmlConvert.ToInt32(ipd.GetAttribute("relatedclassid",m_namespace));
					x.RelatedMetaClass=m_classstore[relatedClassId];
				}
				if(add) imc.AddPropertyDef(x);
				else x.Save();
			}
		}

		/// <summary>
		/// Matches classes by id. An unknown id adds the newly built class; a known id copies only
		/// the name and description onto the existing class and saves it, and the new instance is
		/// then discarded.
		/// </summary>
		internal void ReadMetaClass(XmlElement elt)
		{
			CIXMetaClass cimc = new CIXMetaClass(m_conn);
			IIXMetaClass imc = cimc;
			imc.ID = System.Xml.XmlConvert.ToInt32(elt.GetAttribute("id",m_namespace));
			imc.Name = elt.GetAttribute("name",m_namespace);
			imc.Description = elt.GetAttribute("description",m_namespace);
			IIXMetaClass exists = m_classstore[imc.ID];
			if(exists==null)
				m_classstore.AddMetaClass(imc);
			else
			{
				exists.Name = imc.Name;
				exists.Description = imc.Description;
				exists.Save();
			}
		}

		/// <summary>
		/// Makes two passes over the child elements. The first finds or creates each object and
		/// imports its branch; the second imports associations only once all objects exist, so a
		/// reference can point to an element later in the same list.
		/// </summary>
		internal void ReadObjects(XmlElement elt, string access)
		{
			foreach(XmlElement elt2 in elt.ChildNodes)
			{
				string name2 = elt2.GetAttribute("Name",m_namespace);
				string path2 = elt2.GetAttribute("Path",m_namespace);
				// An object already at this path is reused, so its branch is imported onto the
				// existing object.
				IIXMetaObject imo2 = m_objectstore.FindByPath(path2);
				if(imo2==null)
				{
					string parentprop = elt2.GetAttribute("ParentProperty",m_namespace);
					// Search for the owner object which should be in the store.
					int pos = path2.LastIndexOf("/");		// path delimiter
					if(pos>=0)	// there is a parent object
					{
						IIXMetaObject owner = m_objectstore.FindByPath(path2.Substring(0, pos));
						if(owner!=null)
						{
							IIXMetaClass ownerclass = owner.MetaClass;
							// The ParentProperty attribute names the owner class property under
							// which the new child is created.
							IIXPropertyDef ipdef = ownerclass.FindByName(parentprop);
							if(ipdef != null)
							{
								int newchildid = m_objectstore.AddChildObject(owner,ipdef.ID,name2);
								imo2 = m_objectstore[newchildid];
							}
						}
					}
				}
				if(imo2==null)	// not created below a parent, therefore try it as a root object
				{
					// The element's local name is taken as the class name, which is also what the
					// xlr2005 wrapper children rely on.
					IIXMetaClass imc = m_classstore.FindMetaClass(elt2.LocalName);
					if(imc!=null && m_classstore.IsRootMetaClass(imc))
					{
						int newrootid = m_objectstore.AddRootObject(imc,name2);
						imo2 = m_objectstore[newrootid];
					}
					else	// the metaclass no longer exists or is not a rootclass
					{
						// Continuing here skips only this element; later siblings are still read.
						continue;
					}
				}
				imo2.ImportBranch(elt2,access);
			}

			// Setup Associations, 
			// the objects have to be setup before the references are read.
			foreach(XmlElement elt3 in elt.ChildNodes)
			{
				string name = elt3.GetAttribute("Name",m_namespace);
				string path = elt3.GetAttribute("Path",m_namespace);
				// Objects that the first pass skipped are not found here, so their associations
				// are ignored.
				IIXMetaObject imo = m_objectstore.FindByPath(path);
				if(imo!=null) imo.ImportAssociations(elt3,access);
			}
		}

		// Reads a document rooted at <FenreTecObject>, either as root objects
		// or pasted below an existing parent IIXMetaObject
		internal void ImportBranch(IIXMetaObject imo, IIXPropertyDef ipdef, XmlReader rdr, string access)
		{
			XmlDocument doc = new XmlDocument();
			// The resolver can only be switched off when the reader is an XmlTextReader; other
			// reader types keep their own settings.
			XmlTextReader trdr = rdr as XmlTextReader;
			if(trdr != null) trdr.XmlResolver = null;
			try
			{
				doc.Load(rdr);
				// A document with any other root name is ignored without an error.
				if(doc.DocumentElement.LocalName == "FenreTecObject")
				{
					foreach(XmlElement elt in doc.DocumentElement.ChildNodes)
					{
						string name = elt.GetAttribute("Name",m_namespace);
						IIXMetaClass imc = m_classstore.FindMetaClass(elt.LocalName);
						// An unknown class stops the loop, so later siblings are not imported
						// either, unlike the continue in ReadObjects.
						if(imc==null) break;
						IIXMetaObject cur = imo;
						// With no parent, only a root class creates an object; otherwise cur stays
						// null and the element is skipped.
						if(imo==null)
						{
							if(m_classstore.IsRootMetaClass(imc))
							{

								int newid = m_objectstore.AddRootObject(imc,name);
								cur = m_objectstore[newid];
							}
						}
						else	// imo != null
						{
							// With a parent but no property definition, cur stays the parent, so
							// the element's content is imported onto the parent itself.
							if(ipdef != null)
							{
								int newid = m_objectstore.AddChildObject(imo,ipdef.ID,name);
								// cur becomes the new child, while imo stays the original parent
								// for later siblings.
								cur = m_objectstore[newid];
							}
						}
						if(cur!=null)
						{
							// Associations are read right after each element's branch, not in a
							// separate pass as in ReadObjects.
							cur.ImportBranch(elt,access);
							cur.ImportAssociations(elt,access);
						}
					}
				}
			}
			catch(Exception ex)
			{
				// The exception is printed and swallowed, unlike in ExportBranch, so the reader is
				// still closed below.
				Console.WriteLine("{0}",ex);
			}
			rdr.Close();
		}
		/// <summary>
		/// Closes and reopens the connection, then takes fresh class and object stores from it; the
		/// prefix, namespace and connection fields are kept.
		/// </summary>
		private void ReOpen()
		{
			m_conn.Close();
			m_conn.Open();
			m_classstore = m_conn.MetaClassStore;
			m_objectstore = m_conn.MetaObjectStore;
		}
		#endregion Import Export
	}
}
