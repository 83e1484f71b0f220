// Stand-in for the report server SDK: the service framework that finds a server of a kind, gets a
// service from it and forwards a stub's calls to it, trying once more with a fresh service when the
// helper says the failure is recoverable. The servers are the in-process ones of Servers.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BusinessObjects.Enterprise.OcaFramework.Oca;
using CORBA = BusinessObjects.ThirdParty.OMG.CORBA;

namespace BusinessObjects.Enterprise.OcaFramework
{
    using Exception = System.Exception;

    public interface IProxyHandler
    {
        object invoke(MethodInfo method, object[] args, IDictionary context);
    }

    public static class IProxyHandler_Fields
    {
        public static readonly IDictionary NO_CONTEXT = new Hashtable();
    }

    public static class ProxyHelper
    {
        /// <summary>The method of the type (or of an interface it extends) with these parameter types.</summary>
        public static MethodInfo method(Type type, string name, Type[] parameterTypes)
        {
            Type[] types = parameterTypes ?? Type.EmptyTypes;
            MethodInfo found = type.GetMethod(name, types);
            foreach (Type parent in type.GetInterfaces())
                if (found == null) found = parent.GetMethod(name, types);
            return found;
        }
    }

    public interface IHelperFactory
    {
        IStubHelper makeHelper();
    }

    public interface IStubHelper
    {
        object narrow(CORBA.Object obj);
        void release(object obj);
        CORBA.Object getService(string svc, ServerSpec spec, string uri, string token);
        bool isRecoverable(Exception t);
        bool isStateful();
    }

    public abstract class AbstractStubHelper : IStubHelper
    {
        public abstract object narrow(CORBA.Object obj);
        public virtual void release(object obj) { }

        /// <summary>Asks a server of the spec for the service, as the user of the token.</summary>
        public CORBA.Object getService(string svc, ServerSpec spec, string uri, string token)
        {
            return ServiceMgrFactory.ServiceMgr.FindServer(spec).GetService(svc, token);
        }

        /// <summary>A lost link to the server is worth one more try.</summary>
        public virtual bool isRecoverable(Exception t) { return t is CORBA.COMM_FAILURE; }
        public virtual bool isStateful() { return false; }
    }

    public interface IManagedService : IProxyHandler
    {
        IStubHelper Helper { get; }
        ServerSpec getSvr();
    }

    /// <summary>One service of one server for one user, made through its helper when first called.</summary>
    public class ManagedService : IManagedService
    {
        private readonly ServiceMgr m_mgr;
        private readonly string m_svc;
        private readonly ServerSpec m_spec;
        private readonly IStubHelper m_helper;
        private object m_target;
        private Exception m_killed, m_suspended;

        public ManagedService(ServiceMgr mgr, object session, string id, string svc, ServerSpec spec, IStubHelper helper)
        {
            m_mgr = mgr; ID = id; m_svc = svc; m_spec = spec; m_helper = helper;
            APS = spec.APS;
        }

        internal string Token { get; set; }
        public string ID { get; private set; }
        public string Uri { get; internal set; }
        public string APS { get; private set; }
        public IStubHelper Helper { get { return m_helper; } }
        public ServerSpec getSvr() { return m_spec; }
        public string getSvc() { return m_svc; }

        public void invalidate() { Drop(); }
        public void validate() { m_suspended = null; Target(); }
        public void kill(Exception cause) { m_killed = cause; Drop(); }
        public void suspend(Exception cause) { m_suspended = cause; }

        private object Target()
        {
            if (m_killed != null) throw new OCAFrameworkException.CommunicationErrorException(m_spec.Name, m_killed);
            if (m_target == null) m_target = m_helper.narrow(m_helper.getService(m_svc, m_spec, Uri, Token));
            return m_target;
        }

        private void Drop()
        {
            if (m_target != null) m_helper.release(m_target);
            m_target = null;
        }

        public object invoke(MethodInfo method, object[] args, IDictionary context)
        {
            for (int attempt = 0; ; attempt++)
            {
                object target = Target();
                try
                {
                    return method.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    if (attempt == 0 && m_helper.isRecoverable(e.InnerException))
                    {
                        Drop();
                        continue;
                    }
                    throw e.InnerException;
                }
            }
        }

        public override string ToString() { return m_svc + "@" + m_spec; }
    }

    public class ServerSpec
    {
        public const int SERVER_MODE_LOCAL = 0;
        public const int SERVER_MODE_SPECIFIC = 1;
        public const int SERVER_MODE_ANYOF = 2;

        public ServerSpec(string name, string kind, string aps) : this(name, kind, aps, "") { }
        public ServerSpec(string name, string kind, string aps, string cluster) { Name = name; Kind = kind; APS = aps; Cluster = cluster; }
        public ServerSpec(ServerSpec spec) : this(spec.Name, spec.Kind, spec.APS, spec.Cluster) { Group = spec.Group; GroupMode = spec.GroupMode; }

        public string Name { get; set; }
        public string Kind { get; set; }
        public string APS { get; set; }
        public string Cluster { get; set; }
        public int Group { get; set; }
        public int GroupMode { get; set; }
        /// <summary>Another server of the kind can do the work of one that is not named.</summary>
        public bool isReplaceable() { return string.IsNullOrEmpty(Name); }
        public override string ToString() { return Kind + ":" + Name + "@" + APS; }
    }

    public class ServiceKey
    {
        private readonly string m_key;
        public ServiceKey(string id, string svc, string server, string uri, string token, int group, int groupMode)
        {
            m_key = string.Join("|", id, svc, server, uri, token, group.ToString(), groupMode.ToString());
        }
        public override bool Equals(object obj) { return obj is ServiceKey && ((ServiceKey)obj).m_key == m_key; }
        public override int GetHashCode() { return m_key.GetHashCode(); }
    }

    /// <summary>The sessions' shared state: whether a server was redirected to another.</summary>
    public class ManagedSessions
    {
        private bool m_redirected;
        private readonly List<object> m_invalid = new List<object>();
        public bool canRedirectServer(ServerSpec spec) { return !m_redirected && !string.IsNullOrEmpty(spec.Name) && !ServiceMgrFactory.ServiceMgr.isServerValid(spec); }
        public void setServerRedirected(bool redirected) { m_redirected = redirected; }
        public void validate(object session) { m_invalid.Remove(session); }
        public void invalidate(ServerSpec spec, object session) { if (!m_invalid.Contains(session)) m_invalid.Add(session); }
    }

    public class ServiceMgr
    {
        private readonly Dictionary<string, ManagedService> m_services = new Dictionary<string, ManagedService>();
        private readonly CORBA.ORB m_orb = new CORBA.ORB();

        public CORBA.ORB ORB { get { return m_orb; } }

        /// <summary>The service of the key; "NO_ID" and "NEW_ID" always make a new one.</summary>
        public IManagedService getManagedService(string id, string svc, ServerSpec spec, string uri, string token, IHelperFactory factory)
        {
            string key = string.Join("|", id, svc, spec.ToString(), spec.Group.ToString(), uri, token);
            ManagedService service;
            lock (m_services)
            {
                if (id == "NO_ID" || id == "NEW_ID" || !m_services.TryGetValue(key, out service))
                {
                    service = new ManagedService(this, null, id, svc, spec, factory.makeHelper()) { Uri = uri, Token = token };
                    if (id != "NO_ID" && id != "NEW_ID") m_services[key] = service;
                }
            }
            return service;
        }

        internal EnterpriseServer FindServer(ServerSpec spec)
        {
            EnterpriseServer server = EnterpriseServers.Find(spec);
            if (server == null) throw new OCAFrameworkException.ServiceConnectionException(spec.ToString(), null);
            return server;
        }

        public bool isServerValid(ServerSpec spec) { return EnterpriseServers.Find(spec) != null; }

        /// <summary>The name of a running server of the spec's kind.</summary>
        public string validateServer(ServerSpec spec, string uri) { return FindServer(spec).Name; }
        public void verifyServerStatus(ServerSpec spec, string uri) { FindServer(spec); }
        public void redirectServer(ServerSpec spec, string uri) { spec.Name = FindServer(new ServerSpec("", spec.Kind, spec.APS)).Name; }
        public void invalidateServer(ServerSpec spec, string uri) { lock (m_services) foreach (ManagedService s in m_services.Values) if (s.getSvr().Name == spec.Name) s.invalidate(); }
        public string[] getServerNames(ServerSpec spec, bool running) { return EnterpriseServers.Names(spec.Kind); }
        public string[] getClusterMembers(ServerSpec spec) { return EnterpriseServers.Names("aps"); }
    }

    public static class ServiceMgrFactory
    {
        public static readonly ServiceMgr ServiceMgr = new ServiceMgr();
    }

    public class OCAFrameworkException : Exception
    {
        public OCAFrameworkException(string message, Exception cause) : base(message, cause) { Detail = message; }
        public string Detail { get; protected set; }
        public Exception Cause { get { return InnerException; } }
        public string getMessage() { return Message; }

        public class LogonFailoverException : OCAFrameworkException
        {
            public LogonFailoverException(string aps, Exception cause) : base("Could not log on again to " + aps, cause) { }
        }

        public class CommunicationErrorException : OCAFrameworkException
        {
            public CommunicationErrorException(string server, Exception cause) : base("Lost the connection to " + server, cause) { }
        }

        public class ServiceConnectionException : OCAFrameworkException
        {
            public ServiceConnectionException(string server, Exception cause) : base("No server for " + server, cause) { }
        }
    }

    /// <summary>The session expired on its server.</summary>
    public class ManagedExpiredException : Exception
    {
        public ManagedExpiredException(string message) : base(message) { }
        public string getMessage() { return Message; }
    }

    public class RemoteMethodInvocationException : Exception
    {
        public RemoteMethodInvocationException(string message, Exception cause) : base(message, cause) { }
    }

    /// <summary>Logs on again to a CMS with a token, for a new uri and token.</summary>
    public class FailoverLogonService
    {
        public void logonWithToken(string cms, string token, Lib.Holder.StringHolder uri, Lib.Holder.StringHolder newToken)
        {
            Security.Internal.ISecuritySession session;
            try { session = EnterpriseServers.LogonWithToken(cms, token); }
            catch (Exception e) { throw new OCAFrameworkException.LogonFailoverException(cms, new oca_abuse(1, e.Message)); }
            uri.set(session.UserUri);
            newToken.set(session.LogonToken);
        }
    }
}

namespace BusinessObjects.Enterprise.Lib.Holder
{
    public class StringHolder
    {
        private string m_value;
        public StringHolder(string value) { m_value = value; }
        public string get() { return m_value; }
        public void set(string value) { m_value = value; }
    }
}

namespace BusinessObjects.Enterprise.Lib.Collections
{
    /// <summary>The keys of a dictionary, copied, so the dictionary may change while they are walked.</summary>
    public class Set : IEnumerable
    {
        private readonly ArrayList m_items;
        public Set(IDictionary map) { m_items = new ArrayList(map.Keys); }
        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    }
}
