/*
 * Converts one section of a decoded search reply into an in-memory collection of info objects. The
 * constructor sets up the base collection with the session and then fills it. It walks the
 * section's numbered entries, picks a persistence object for each entry's kind, unpacks the entry
 * into that object and adds it. The lowercase contains defers to the base class, while every other
 * list member overridden here throws NotSupportedException.
 */
#region Using Directives
using System;
using System.Collections;

using BusinessObjects.Enterprise.Security.Internal;
using BusinessObjects.Enterprise.Plugin;
using BusinessObjects.Enterprise.Infostore.Internal;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Exception;

using BusinessObjects.Enterprise.Properties.Internal;
using BusinessObjects.Enterprise.Lib.Properties;

#endregion Using Directives
namespace BusinessObjects.Enterprise.Search
{
	/// Provides an implementation of IInfoObjects designed to create an in-memory collection
	/// of InfoObjects.
	/// </summary>
	internal class SearchInfoObjects : AbstractInfoObjects
	{
		/// Initializes an instance of SearchInfoObjects.
		/// </summary>
		internal SearchInfoObjects(ISecuritySession session, IPluginMgr pluginMgr, PropertyBag XRLPropertyBag) : base(null)
		{
			try
			{
				// Initialize runs before init, so the base collection is set up with the session
				// before any entry is unpacked into it or added.
				Initialize(session, null);
				init(session, pluginMgr, XRLPropertyBag);
			}
			catch (SDKException e)
			{	
				throw e;
			}		
		}

		private void init(ISecuritySession session, IPluginMgr pluginMgr, PropertyBag XRLPropertyBag)
		{
			try {
				// A null section leaves the collection empty instead of failing.
				if (XRLPropertyBag == null)
					return;

				int size = XRLPropertyBag.GetInt(PropertyIds.SI_TOTAL);
				// Entries are keyed by the strings "1" up to SI_TOTAL, so a total of 3 reads items
				// "1", "2" and "3", and a total of 0 adds nothing.
				for (int i = 1; i <= size; ++i)
				{
					Property prop = XRLPropertyBag.getItem(Convert.ToString(i));
					String strInfoObjectXRL = prop.ToString();

					PropertyBag pb = prop.PropertyBag;
					int id = pb.GetInt(PropertyIds.SI_ID);
					int parentid = pb.GetInt(PropertyIds.SI_PARENTID);
					string title = pb.GetString(PropertyIds.SI_NAME);
					string kind = pb.GetString(PropertyIds.SI_KIND);
					IPluginInfo pluginInfo = pluginMgr.GetPluginInfo(kind);
					IPersistInfoObject oPersist = null;
					try
					{
						// The kind's "desktop" plugin interface is tried first. On
						// PluginNotFoundException, newInfoObject builds one for the plugin type.
						// On PluginNotFoundAtCmsException, a plain InfoObject is used.
						oPersist = (IPersistInfoObject) pluginMgr.GetPluginInterface(kind, "desktop");
					}
					catch (BusinessObjects.Enterprise.Exception.SDKException.PluginNotFoundException )
					{
						oPersist = (IPersistInfoObject) newInfoObject(pluginInfo.Type);
					}
					catch (BusinessObjects.Enterprise.Exception.SDKException.PluginNotFoundAtCmsException )
					{
						oPersist = new InfoObject();
					}
					
					OcaFramework.Oca.InfoStore.info_wire_ob3 infoStore_wire_ob3 =
						new OcaFramework.Oca.InfoStore.info_wire_ob3(id, parentid, title, pluginInfo.Type, 0, 0, strInfoObjectXRL, "", "");	
					// Unpack receives this collection and a wire object built from the entry's id,
					// parent id, name, plugin type and string form.
					oPersist.Unpack(session, this, infoStore_wire_ob3);
					BusinessObjects.Enterprise.Infostore.IInfoObject io = (IInfoObject) oPersist;
					
					// SI_ID and SI_PARENTID are written again after unpacking, so the added object
					// carries the ids read from the entry.
					io.Properties.SetProperty(PropertyIds.SI_ID, id);
					io.Properties.SetProperty(PropertyIds.SI_PARENTID, parentid);
					Add (io);
				}
			}
			catch (BusinessObjects.Enterprise.Exception.SDKException e)
			{	
				throw e;
			}
		}


		#region List Implementation

		/// <summary>
		/// Determines whether the InfoObjects contains a specifc value.
		/// </summary>
		/// <param name="o">The Object to locate in the InfoObjects.</param>
		/// <returns>true if the Object is found in the InfoObjects; otherwise, false.</returns>
		/// <remarks>
		/// This member overrides IList.Contains
		/// </remarks>
		public override bool contains(object o){
			return base.contains(o);
		}

		public override bool Contains(object o){
			throw new NotSupportedException();
		}

		public override bool IsFixedSize{
			get{	
				throw new NotSupportedException();
			}
		}

		public override bool IsReadOnly{
			get{
				throw new NotSupportedException();
			}		
		}

		public override void CopyTo(Array array, int index){
			throw new NotSupportedException();
		}

		public override bool IsSynchronized{
			get{
				throw new NotSupportedException();
			}		
		}

		public override void Remove(object value){	
			throw new NotSupportedException();
		}

		public override Object SyncRoot{
			get{
				throw new NotSupportedException();
			}
		}

		#endregion /List Implementation
	}
}
