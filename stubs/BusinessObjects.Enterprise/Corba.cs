// Stand-in for the report server SDK: the ORB's object interface and the IDL interfaces of the
// report application server and the search server. Objects live in this process (Servers.cs); an
// object reference ("IOR:n") names one in the ORB's table.
using System;
using System.Collections.Generic;
using BusinessObjects.Enterprise.OcaFramework;
using BusinessObjects.Enterprise.OcaFramework.Oca;

namespace BusinessObjects.ThirdParty.OMG.CORBA
{
    public interface Object
    {
        Request _create_request(Context p0, String p1, NVList p2, NamedValue p3, ExceptionList p4, ContextList p5);
        Request _create_request(Context p0, String p1, NVList p2, NamedValue p3);
        Object _duplicate();
        DomainManager[] _get_domain_managers();
        Object _get_interface_def();
        Policy _get_policy(int p0);
        int _hash(int p0);
        bool _is_a(String p0);
        bool _is_equivalent(Object p0);
        bool _non_existent();
        void _release();
        Request _request(String p0);
        Object _set_policy_override(Policy[] p0, SetOverrideType p1);
    }

    public class Context { }
    public class NVList { }
    public class NamedValue { }
    public class ExceptionList { }
    public class ContextList { }
    public class Request { }
    public class DomainManager { }
    public class Policy { }
    public enum SetOverrideType { SET_OVERRIDE, ADD_OVERRIDE }

    public class StringHolder
    {
        public string value;
    }

    /// <summary>The object does not exist (any more) on its server.</summary>
    public class OBJECT_NOT_EXIST : SystemException
    {
        public OBJECT_NOT_EXIST(string message) : base(message) { }
    }

    /// <summary>The object's server could not be reached.</summary>
    public class COMM_FAILURE : SystemException
    {
        public COMM_FAILURE(string message) : base(message) { }
    }

    /// <summary>Turns the process's objects into references and back.</summary>
    public class ORB
    {
        private readonly List<Object> m_objects = new List<Object>();

        public string object_to_string(Object obj)
        {
            lock (m_objects)
            {
                int index = m_objects.IndexOf(obj);
                if (index < 0) { m_objects.Add(obj); index = m_objects.Count - 1; }
                // A CORBA IOR string holds the object's encoded profile as hex digits after
                // "IOR:"; here the digits are only the object's index in this ORB's list, so no
                // other ORB can resolve it.
                return "IOR:" + index;
            }
        }

        /// <summary>Null for a reference this ORB never gave out.</summary>
        public Object string_to_object(string ior)
        {
            // A malformed reference gives null here, where CORBA's string_to_object raises
            // BAD_PARAM.
            int index;
            lock (m_objects)
                return ior != null && ior.StartsWith("IOR:") && int.TryParse(ior.Substring(4), out index) && index < m_objects.Count ? m_objects[index] : null;
        }
    }

    /// <summary>What a server object is: the ORB's part of it, and its release.</summary>
    public abstract class Servant : Object
    {
        protected bool m_released;

        public virtual Request _create_request(Context p0, String p1, NVList p2, NamedValue p3, ExceptionList p4, ContextList p5) { throw new NotSupportedException("dynamic requests"); }
        public virtual Request _create_request(Context p0, String p1, NVList p2, NamedValue p3) { throw new NotSupportedException("dynamic requests"); }
        public virtual Object _duplicate() { return this; }
        public virtual DomainManager[] _get_domain_managers() { return new DomainManager[0]; }
        public virtual Object _get_interface_def() { throw new NotSupportedException("interface repository"); }
        public virtual Policy _get_policy(int p0) { return null; }
        public virtual int _hash(int p0) { return (GetHashCode() & int.MaxValue) % Math.Max(p0, 1); }
        /// <summary>
        /// CORBA's _is_a takes a repository id; here the string is looked up as a .NET interface
        /// name on the object's type.
        /// </summary>
        public virtual bool _is_a(String p0) { return GetType().GetInterface(p0) != null; }
        public virtual bool _is_equivalent(Object p0) { return ReferenceEquals(this, p0); }
        public virtual bool _non_existent() { return m_released; }
        /// <summary>
        /// Release here marks the object itself gone, so later CheckExists calls throw
        /// OBJECT_NOT_EXIST; CORBA's _release only drops the caller's reference.
        /// </summary>
        public virtual void _release() { m_released = true; }
        public virtual Request _request(String p0) { throw new NotSupportedException("dynamic requests"); }
        public virtual Object _set_policy_override(Policy[] p0, SetOverrideType p1) { return this; }

        protected void CheckExists()
        {
            if (m_released) throw new OBJECT_NOT_EXIST(GetType().Name + " was freed");
        }
    }
}

namespace BusinessObjects.ThirdParty.OMG.CORBA.portable
{
    public interface IDLEntity { }
}

namespace BusinessObjects.Enterprise.OcaFramework.Oca
{
    /// <summary>A server refused a call; errCode 2 means it may be tried again.</summary>
    public class oca_abuse : SystemException
    {
        public int errCode;
        public string details;
        public oca_abuse(int errCode, string details) : base(details) { this.errCode = errCode; this.details = details; }
    }

    public class SeqOctetHolder
    {
        public byte[] value;
    }
}

namespace BusinessObjects.Enterprise.OcaFramework.Oca.OCAras21
{
    using CORBA = BusinessObjects.ThirdParty.OMG.CORBA;

    public interface BlockingDocumentConnectionOperations
    {
        void free();
        void post(string serRASRequest, string procReq, byte[] procReqData, CORBA.StringHolder serRASResult, CORBA.StringHolder procResult, SeqOctetHolder procResultData);
    }

    public interface BlockingDocumentConnection : BlockingDocumentConnectionOperations, CORBA.Object, CORBA.portable.IDLEntity { }

    public class BlockingDocumentConnectionHolder
    {
        public BlockingDocumentConnection value;
    }

    public static class BlockingDocumentConnectionHelper
    {
        /// <summary>
        /// An object of another type gives null here, as in the helpers below; a CORBA helper's
        /// narrow throws BAD_PARAM.
        /// </summary>
        public static BlockingDocumentConnection narrow(CORBA.Object obj) { return obj as BlockingDocumentConnection; }
    }

    public interface BlockingDocumentConnectionRepositoryOperations
    {
        void free();
        void getBlockingDocumentConnection(string serGetConnection, byte[] document, BlockingDocumentConnectionHolder connection);
    }

    public interface BlockingDocumentConnectionRepository : BlockingDocumentConnectionRepositoryOperations, CORBA.Object, CORBA.portable.IDLEntity { }

    public static class BlockingDocumentConnectionRepositoryHelper
    {
        public static BlockingDocumentConnectionRepository narrow(CORBA.Object obj) { return obj as BlockingDocumentConnectionRepository; }
    }
}

namespace BusinessObjects.Enterprise.OcaFramework.Oca.OCAsearch
{
    using System.Collections;
    using System.Reflection;
    using CORBA = BusinessObjects.ThirdParty.OMG.CORBA;

    public interface ISearchOperations
    {
        string executeRequest(string request);
    }

    public interface ISearch : ISearchOperations, CORBA.Object, CORBA.portable.IDLEntity { }

    public static class ISearchHelper
    {
        public static ISearch narrow(CORBA.Object obj) { return obj as ISearch; }
    }

    /// <summary>The client stub: every call goes through the handler.</summary>
    public class _ISearchProxy : ISearchOperations
    {
        private static readonly MethodInfo EXECUTE_REQUEST = ProxyHelper.method(typeof(ISearchOperations), "executeRequest", new[] { typeof(string) });
        private readonly IProxyHandler m_handler;

        public _ISearchProxy(IProxyHandler handler) { m_handler = handler; }

        public string executeRequest(string request)
        {
            return (string)m_handler.invoke(EXECUTE_REQUEST, new object[] { request }, IProxyHandler_Fields.NO_CONTEXT);
        }
    }
}

namespace BusinessObjects.Enterprise.OcaFramework.Oca.InfoStore
{
    /// <summary>An info object as the CMS sends it.</summary>
    public class info_wire_ob3
    {
        public int id, parentId, type, flags, version;
        public string title, properties, cuid, progId;

        public info_wire_ob3(int id, int parentId, string title, int type, int flags, int version, string properties, string cuid, string progId)
        {
            this.id = id; this.parentId = parentId; this.title = title; this.type = type; this.flags = flags;
            this.version = version; this.properties = properties; this.cuid = cuid; this.progId = progId;
        }
    }
}
