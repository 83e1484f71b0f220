// Stand-in for the report server SDK: sessions, SDK exceptions, the InfoStore query and info
// objects, plug-ins. All of them talk to the in-process CMS of Servers.cs.
using System;
using System.Collections;
using System.IO;
using BusinessObjects.Enterprise.Infostore;
using BusinessObjects.Enterprise.Infostore.Internal;
using BusinessObjects.Enterprise.Lib.Properties;
using BusinessObjects.Enterprise.OcaFramework;
using BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore;
using BusinessObjects.Enterprise.Properties;
using BusinessObjects.Enterprise.Security.Internal;

namespace BusinessObjects.Enterprise.Security.Internal
{
    public interface ISecuritySession
    {
        string LogonToken { get; }
        string APSName { get; }
        string UserUri { get; }
        string ClusterName { get; }
        string SessionID { get; }
    }

    public interface ISecurityMgr
    {
        /// <summary>Logs a user on to a CMS with a password.</summary>
        ISecuritySession Logon(string user, string password, string cms);
        /// <summary>The session a logon token stands for; an unknown token throws SDKException.</summary>
        ISecuritySession LogonWithToken(string token, string cms);
    }

    public class SecurityFactory
    {
        public static readonly SecurityFactory Factory = new SecurityFactory();
        public ISecurityMgr makeSecurityMgr() { return new SecurityMgr(); }
        /// <summary>A session from values already had, checked only when it is used.</summary>
        public ISecuritySession makeSecuritySession(string cms, string uri, string token, string cluster)
        {
            return new SecuritySession(cms, uri, token, cluster, "");
        }
    }

    internal class SecurityMgr : ISecurityMgr
    {
        public ISecuritySession Logon(string user, string password, string cms) { return EnterpriseServers.Logon(user, password, cms); }
        public ISecuritySession LogonWithToken(string token, string cms) { return EnterpriseServers.LogonWithToken(cms, token); }
    }

    internal class SecuritySession : ISecuritySession
    {
        internal SecuritySession(string cms, string uri, string token, string cluster, string id)
        {
            APSName = cms; UserUri = uri; LogonToken = token; ClusterName = cluster; SessionID = id;
        }
        public string LogonToken { get; private set; }
        public string APSName { get; private set; }
        public string UserUri { get; private set; }
        public string ClusterName { get; private set; }
        public string SessionID { get; private set; }
    }
}

namespace BusinessObjects.Enterprise.Framework
{
    public interface IEnterpriseSession
    {
        string CmsName { get; }
    }
}

namespace BusinessObjects.Enterprise.Framework.Internal
{
    public interface IEnterpriseSessionSecurity
    {
        ISecuritySession SecuritySession { get; }
    }
}

namespace BusinessObjects.Enterprise.Exception
{
    public class SDKException : System.Exception
    {
        public SDKException(string message, System.Exception cause) : base(message, cause) { }
        public string Detail { get { return InnerException == null ? Message : InnerException.Message; } }
        public string getMessage() { return Message; }

        public static SDKException map(System.Exception e)
        {
            return e as SDKException ?? new SDKException(e.Message, e);
        }

        public class PluginNotFoundException : SDKException
        {
            public PluginNotFoundException(string kind) : base("No plug-in for " + kind, null) { }
        }

        public class PluginNotFoundAtCmsException : SDKException
        {
            public PluginNotFoundAtCmsException(string kind) : base("The CMS has no plug-in for " + kind, null) { }
        }
    }
}

namespace BusinessObjects.Enterprise.Infostore
{
    public interface IInfoObject
    {
        IProperties Properties { get; }
    }

    public interface IInfoObjects : IList
    {
        int ResultSize { get; }
        new IInfoObject this[int index] { get; }
    }

    public interface IInfoStore
    {
        IInfoObjects Query(string query);
    }

    public class InfoStoreFactory
    {
        public static readonly InfoStoreFactory Factory = new InfoStoreFactory();
        /// <summary>The InfoStore of a CMS, for a logged-on user.</summary>
        public object MakeOcca(string cms, ISecuritySession session)
        {
            // Only the token is checked, and only against those that Logon gave out in this
            // process; cms is ignored here, where the SDK would connect to the named CMS.
            EnterpriseServers.LogonWithToken(cms, session.LogonToken);
            return new InfoStore(session);
        }
    }

    internal class InfoStore : IInfoStore
    {
        private readonly ISecuritySession m_session;
        internal InfoStore(ISecuritySession session) { m_session = session; }

        public IInfoObjects Query(string query)
        {
            InfoObjects result = new InfoObjects();
            result.Initialize(m_session, null);
            // Each matching object comes back with all of its properties, whatever the query
            // selects, unlike a CMS, which returns only the properties the SELECT names.
            foreach (PropertyBag bag in EnterpriseServers.Query(query)) result.Add(new InfoObject(bag));
            return result;
        }
    }

    internal class InfoObjects : AbstractInfoObjects
    {
        internal InfoObjects() : base(null) { }
    }
}

namespace BusinessObjects.Enterprise.Infostore.Internal
{
    public interface IPersistInfoObject
    {
        void Unpack(ISecuritySession session, IInfoObjects objects, info_wire_ob3 wire);
    }

    public class InfoObject : IInfoObject, IPersistInfoObject
    {
        private PropertyBag m_properties;
        public InfoObject() { m_properties = new PropertyBag(); }
        internal InfoObject(PropertyBag properties) { m_properties = properties; }
        public IProperties Properties { get { return m_properties; } }

        /// <summary>Takes the properties from the wire form (a WireOb3 bag).</summary>
        public void Unpack(ISecuritySession session, IInfoObjects objects, info_wire_ob3 wire)
        {
            m_properties = new PropertyBag();
            WireOb3Unpacker unpacker = new WireOb3Unpacker();
            unpacker.initialize(wire.properties);
            m_properties.unpack(unpacker);
        }
    }

    /// <summary>A list of info objects in memory.</summary>
    public abstract class AbstractInfoObjects : IInfoObjects
    {
        private readonly ArrayList m_items = new ArrayList();
        protected ISecuritySession m_session;

        protected AbstractInfoObjects(object source) { }

        public void Initialize(ISecuritySession session, object source) { m_session = session; }
        protected object newInfoObject(int type) { return new InfoObject(); }

        public int ResultSize { get { return m_items.Count; } }
        public IInfoObject this[int index] { get { return (IInfoObject)m_items[index]; } }
        object IList.this[int index] { get { return m_items[index]; } set { m_items[index] = value; } }
        public int Count { get { return m_items.Count; } }
        public int Add(object value) { return m_items.Add(value); }
        public void Clear() { m_items.Clear(); }
        public virtual bool contains(object o) { return m_items.Contains(o); }
        public virtual bool Contains(object o) { return m_items.Contains(o); }
        public int IndexOf(object value) { return m_items.IndexOf(value); }
        public void Insert(int index, object value) { m_items.Insert(index, value); }
        public virtual void Remove(object value) { m_items.Remove(value); }
        public void RemoveAt(int index) { m_items.RemoveAt(index); }
        public virtual bool IsFixedSize { get { return false; } }
        public virtual bool IsReadOnly { get { return false; } }
        public virtual void CopyTo(Array array, int index) { m_items.CopyTo(array, index); }
        public virtual bool IsSynchronized { get { return false; } }
        public virtual object SyncRoot { get { return m_items; } }
        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    }
}

namespace BusinessObjects.Enterprise.Plugin
{
    public interface IPluginInfo
    {
        int Type { get; }
    }

    public interface IPluginMgr
    {
        IPluginInfo GetPluginInfo(string kind);
        object GetPluginInterface(string kind, string name);
    }

    /// <summary>The kinds of info object the CMS knows; each is a plain info object here.</summary>
    internal class PluginMgr : IPluginMgr
    {
        private class PluginInfo : IPluginInfo { public int Type { get; set; } }

        public IPluginInfo GetPluginInfo(string kind)
        {
            int type = Array.IndexOf(EnterpriseServers.Kinds, kind);
            if (type < 0) throw new BusinessObjects.Enterprise.Exception.SDKException.PluginNotFoundAtCmsException(kind);
            return new PluginInfo { Type = type };
        }

        public object GetPluginInterface(string kind, string name)
        {
            GetPluginInfo(kind);
            return new InfoObject();
        }
    }
}

namespace BusinessObjects.Enterprise.OccaManager.Internal
{
    public interface IOccaFactory
    {
        object MakeOcca(string svr, ISecuritySession session);
    }

    public class OCCAMgr
    {
        private class PluginFactory : IOccaFactory
        {
            public object MakeOcca(string svr, ISecuritySession session) { return new Plugin.PluginMgr(); }
        }

        /// <summary>The factory of a named client service; only the plug-in distribution is here.</summary>
        public IOccaFactory getOCCAFactory(string name)
        {
            if (name != "PluginDistribution") throw new BusinessObjects.Enterprise.Exception.SDKException("No client service " + name, null);
            return new PluginFactory();
        }
    }

    public static class OCCAMgrFactory
    {
        public static readonly OCCAMgr OCCAMgr = new OCCAMgr();
    }
}

public static class SupportClassSDK
{
    public static void WriteStackTrace(System.Exception e, TextWriter writer) { writer.WriteLine(e); }
}
