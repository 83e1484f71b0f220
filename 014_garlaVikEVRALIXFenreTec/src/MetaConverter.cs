/*
 * Copies metadata between a CIXMetaConnection's stores and a garlaVik.Meta.MetaStore in both
 * directions. Each direction runs in dependency order, so that every step can look up by ID what
 * an earlier step created: notes, enum types, classes, property definitions, objects with their
 * values, and associations last. MetaStoreToMetaNet drives private callbacks through the
 * MetaStore's Process methods, and m_metaconn carries the target connection to those callbacks.
 */
using System;
using System.Data.OleDb;
namespace garlaVik.EVRALIX.FenreTec
{
	public class MetaConverter
	{
		/// <summary>
		/// Set by each public method before any callback runs. The callbacks read it instead of
		/// taking the connection as a parameter.
		/// </summary>
		private CIXMetaConnection m_metaconn;
		public MetaConverter()
		{
		}

		/// <summary>
		/// The way back: notes, enum types, classes, property defs, the object tree with its
		/// values, then associates, each step finding in the store what an earlier one added.
		/// </summary>
		public bool MetaNetToMetaStore(CIXMetaConnection metaconn,garlaVik.Meta.MetaStore store)
		{
			m_metaconn = metaconn;
			// The target store is emptied first, so the result reflects only the connection's
			// current content.
			store.Clear();
			for (int i = 0; i < metaconn.NoteCount; i++)
			{
				string key = metaconn.GetNoteId(i);
				store.Notes[key] = new garlaVik.Meta.Note(key, metaconn.GetNoteByIndex(i), metaconn.GetNoteAccess(i), metaconn.GetNoteModified(i));
			}
			garlaVik.Meta.MetaClasses mcs = store.MetaClasses;
			foreach (IIXEnumType iet in metaconn.MetaClassStore.GetEnumTypes())
			{
				garlaVik.Meta.MetaEnumType met = new garlaVik.Meta.MetaEnumType();
				met.ID = iet.ID;
				met.Name = iet.Name;
				met.Type = (garlaVik.Meta.EnumType)iet.Type;
				for (int i = 0; i < iet.Count; i++)
				{
					met.Add(iet.GetKey(i), iet.GetValue(i));
				}
				mcs.AddEnumType(met);
			}
			IIXMetaClass[] classes = metaconn.MetaClassStore.GetMetaClasses();
			// Every class is added before any property definition, so that related-class IDs set
			// in the next loop can refer to any class.
			foreach (IIXMetaClass imc in classes)
			{
				garlaVik.Meta.MetaClass mc = new garlaVik.Meta.MetaClass();
				mc.ID = imc.ID;
				mc.Name = imc.Name;
				mc.Description = imc.Description;
				mcs.AddMetaClass(mc);
			}
			foreach (IIXMetaClass imc in classes)
			{
				garlaVik.Meta.MetaClass mc = mcs.FindById(imc.ID);
				// Only property types from PropTypeLower through PropTypeUpper are copied.
				foreach (IIXPropertyDef ipd in imc.GetPropertyDefs(PropType.PropTypeLower, PropType.PropTypeUpper))
				{
					garlaVik.Meta.MetaPropertyDef mpd = new garlaVik.Meta.MetaPropertyDef(mc, mcs);
					mpd.ID = ipd.ID;
					mpd.SeqNo = ipd.SeqNo;
					mpd.Name = ipd.Name;
					mpd.Description = ipd.Description;
					mpd.PropertyType = (garlaVik.Meta.PropType)ipd.PropertyType;
					if (ipd.RelatedEnumType != null)
					{
						mpd.RelatedEnumType = mcs.GetEnumType(ipd.RelatedEnumType.ID);
					}
					if (ipd.RelatedMetaClass != null)
					{
						mpd.RelatedMetaClassId = ipd.RelatedMetaClass.ID;
					}
					mc.AddPropertyDef(mpd);
				}
			}
			// Starting from root objects, ObjectToMetaStore reaches the rest by following
			// aggregate properties. An object not reachable from a root is never created in the
			// store.
			foreach (IIXMetaObject imo in metaconn.MetaObjectStore.GetRootObjects())
			{
				ObjectToMetaStore(store, imo, null, null);
			}
			// Associations are copied only after the whole tree exists, because each target is
			// found by ID in store.MetaObjects.
			foreach (IIXMetaObject imo in metaconn.MetaObjectStore.GetObjects())
			{
				garlaVik.Meta.MetaObject mo = store.MetaObjects.FindById(imo.ID);
				foreach (IIXMetaProperty imp in imo.GetProperties())
				{
					if (imp.PropertyDef.PropertyType != PropType.PropTypeAssociate) continue;
					garlaVik.Meta.MetaPropertyDef mpd = mo.MetaClass.FindById(imp.PropertyDef.ID);
					foreach (IIXMetaObject target in imp.GetRefObjects())
					{
						mo.AddRef(mpd, store.MetaObjects.FindById(target.ID));
					}
				}
			}
			return true;
		}

		private void ObjectToMetaStore(garlaVik.Meta.MetaStore store, IIXMetaObject imo, garlaVik.Meta.MetaObject parent, garlaVik.Meta.MetaPropertyDef parentProp)
		{
			garlaVik.Meta.MetaClass mc = store.MetaClasses.FindById(imo.MetaClass.ID);
			// The object is created under its parent and the aggregate property it belongs to.
			// Both are null for a root object.
			garlaVik.Meta.MetaObject mo = store.MetaObjects.CreateMetaObject(imo.ID, mc, parent, parentProp);
			mo.Name = imo.Name;
			mo.Description = imo.Description;
			mo.SearchString = imo.SearchString;
			mo.Access = imo.Access;
			mo.Created = imo.Created;
			foreach (IIXMetaProperty imp in imo.GetProperties())
			{
				garlaVik.Meta.MetaPropertyDef mpd = mc.FindById(imp.PropertyDef.ID);
				// Aggregate children recurse with this object as parent, associates are skipped
				// for the later pass, and every other property copies its value.
				if (imp.PropertyDef.PropertyType == PropType.PropTypeAggregate)
				{
					foreach (IIXMetaObject child in imp.GetRefObjects())
					{
						ObjectToMetaStore(store, child, mo, mpd);
					}
				}
				else if (imp.PropertyDef.PropertyType != PropType.PropTypeAssociate)
				{
					mo.SetValue(mpd, imp.Value);
				}
			}
		}
		public bool MetaStoreToMetaNet(CIXMetaConnection metaconn,garlaVik.Meta.MetaStore store)
		{
			m_metaconn = metaconn;
			// The order matters: enum values need their type, property definitions need classes
			// and enum types, objects need classes, and values and associates need objects.
			store.Notes.ProcessNotes(new garlaVik.Meta.Notes.NoteFunc(this.NoteToMetaNet));
			store.MetaClasses.ProcessEnumTypes(new garlaVik.Meta.MetaClasses.EnumTypeFunc(this.EnumTypeToMetaNet));
			store.MetaClasses.ProcessMetaClasses(new garlaVik.Meta.MetaClasses.MetaClassFunc(this.ClassToMetaNet));
			store.MetaClasses.ProcessPropertyDefs(new garlaVik.Meta.MetaClasses.PropertyDefFunc(this.PropertyDefToMetaNet));
			store.MetaObjects.ProcessAllObjects(new garlaVik.Meta.MetaStore.MetaObjectFunc(this.ObjectToMetaNet));
			store.MetaObjects.ProcessMetaValues(new garlaVik.Meta.MetaStore.MetaValueFunc(this.ValueToMetaNet));
			store.MetaObjects.ProcessAssociates(new garlaVik.Meta.MetaStore.MetaListFunc(this.AssociateToMetaNet));
			// Always returns true. Failures surface only as exceptions from the callbacks.
			return true;
		}

		private void NoteToMetaNet(garlaVik.Meta.Note n)
		{
			m_metaconn.PutNote(n.key,n.note,n.access,n.modified);
		}
		private void EnumTypeToMetaNet(garlaVik.Meta.MetaEnumType met)
		{
			IIXEnumType iet = m_metaconn.MetaClassStore.CreateEnumType();
			iet.ID = met.ID;
			iet.Name = met.Name;
			iet.Type = (EnumType)met.Type;
			m_metaconn.MetaClassStore.AddEnumType(iet);
			// Values are added after AddEnumType and found by ID. A type renamed for a clashing
			// name therefore still receives them.
			met.ProcessEnumValues(new garlaVik.Meta.MetaClasses.EnumValueFunc(EnumValueToMetaNet));
		}
		private void EnumValueToMetaNet(garlaVik.Meta.MetaEnumType met,
			string key,
			int value)
		{
			IIXEnumType iet = m_metaconn.MetaClassStore.GetEnumType(met.ID);
			iet.Add(key,value);
		}
		private void ClassToMetaNet(garlaVik.Meta.MetaClass c)
		{
			IIXMetaClass imc = m_metaconn.MetaClassStore.CreateMetaClass();
			imc.ID = c.ID;
			imc.Name = c.Name;
			imc.Description = c.Description;
			m_metaconn.MetaClassStore.AddMetaClass(imc);
		}
		private void PropertyDefToMetaNet(garlaVik.Meta.MetaClass mo,garlaVik.Meta.MetaPropertyDef mpd)
		{
			// Classes are found by ID, which ClassToMetaNet copies before adding, so a class that
			// AddMetaClass renamed for a clashing name is still found.
			IIXMetaClass imc = m_metaconn.MetaClassStore[mo.ID];
			IIXPropertyDef ipd = m_metaconn.MetaClassStore.CreatePropertyDef(imc);
			ipd.ID = mpd.ID;
			ipd.SeqNo = mpd.SeqNo;
			ipd.Name = mpd.Name;
			ipd.Description = mpd.Description;
			ipd.PropertyType = (PropType)mpd.PropertyType;
			if(mpd.RelatedEnumType != null)
			{
				ipd.RelatedEnumType = m_metaconn.MetaClassStore.GetEnumType(mpd.RelatedEnumType.ID);
			}
			if(mpd.RelatedMetaClass != null)
			{
				// The related class is looked up by ID in the connection's store, so it must have
				// been added by ClassToMetaNet already.
				ipd.RelatedMetaClass = m_metaconn.MetaClassStore[mpd.RelatedMetaClass.ID];
			}
			imc.AddPropertyDef(ipd);
		}
		private void ObjectToMetaNet(garlaVik.Meta.MetaObject o)
		{

			IIXMetaObject parent;
			IIXMetaObject child = m_metaconn.MetaObjectStore.CreateMetaObject(o.MetaClass.ID);
			child.ID = o.ID;
			child.Name = o.Name;
			child.Description = o.Description;
			child.SearchString = o.SearchString;
			child.Access = o.Access;
			child.Created = o.Created;
			// The object is added to the store before it is linked, so that later steps can find
			// it with FindById.
			m_metaconn.MetaObjectStore.AddMetaObject(child);
			garlaVik.Meta.MetaList p1 = o.ParentList;
			if(p1 != null)
			{
				garlaVik.Meta.MetaObject p2 = p1.Parent;
				if(p2 != null)
				{
					// The parent is looked up by ID, so a parent must be processed before its
					// children. The child is linked with LoadRef under the aggregate property's
					// ID.
					parent = m_metaconn.MetaObjectStore.FindById(p2.ID);
					parent.LoadRef(p1.PropertyDef.ID,child,0);
				}
			}
		}
		private void ValueToMetaNet(garlaVik.Meta.MetaObject o,garlaVik.Meta.MetaValue v)
		{
			IIXMetaObject imo = m_metaconn.MetaObjectStore.FindById(o.ID);
			IIXMetaProperty imp = imo.FindPropertyByDefId(v.PropertyDef.ID);
			// A value whose property definition the object does not have is dropped.
			if(imp != null)
			{
				imp.Value =v.Value;
			}
		}
		private void AssociateToMetaNet(garlaVik.Meta.MetaList ml)
		{
			garlaVik.Meta.MetaObject p2 = ml.Parent;
			IIXMetaObject parent = m_metaconn.MetaObjectStore.FindById(p2.ID);
			// Every object in the list is linked to the list's parent under the list's property
			// definition, which requires all objects to exist already.
			foreach(garlaVik.Meta.MetaObject n in ml)
			{
				IIXMetaObject child = m_metaconn.MetaObjectStore.FindById(n.ID);
				parent.LoadRef(ml.PropertyDef.ID,child,0);
			}
		}
	}
}
