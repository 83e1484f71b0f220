/*
 * Forwards each operation of a blocking document connection through an IProxyHandler. Each method
 * boxes its arguments into an object array and calls the handler's invoke with a MethodInfo
 * resolved once when the type loads and with the proxy's current context dictionary. It then casts
 * the returned object to the declared result type. The context is set at construction, NO_CONTEXT
 * by default, and can be swapped through Context; each call uses whatever value it holds at that
 * moment. Handler exceptions reach the caller unchanged.
 */
using System;
using System.Collections;
using System.Reflection;
using BusinessObjects.ThirdParty.OMG.CORBA;
using BusinessObjects.Enterprise.OcaFramework;
using BusinessObjects.Enterprise.OcaFramework.Oca;
using BusinessObjects.Enterprise.OcaFramework.Oca.OCAras21;
using Object = BusinessObjects.ThirdParty.OMG.CORBA.Object;
namespace BusinessObjects.Enterprise.Ras21
{
	using Exception = System.Exception;

	internal class _BlockingDocumentConnectionProxy
		: BlockingDocumentConnectionOperations, Object, BusinessObjects.ThirdParty.OMG.CORBA.portable.IDLEntity
	{
		/// <summary>
		/// Receives every call; the proxy itself holds no other state than this handler and the
		/// context.
		/// </summary>
		private IProxyHandler m_handler;
		private IDictionary m_context;

		/// <summary>
		/// The setter takes effect on the next forwarded call; a null value is passed to the
		/// handler as is.
		/// </summary>
		public virtual IDictionary Context
		{
			get
			{
				return m_context;
			}
			set 
			{
				m_context = value;
			}
		}

		internal _BlockingDocumentConnectionProxy(IProxyHandler handler)
		{
			this.m_handler = handler;
			this.m_context = IProxyHandler_Fields.NO_CONTEXT;
		}

		/// <summary>
		/// The context is stored without copying or null check, so later changes to the same
		/// dictionary show up in calls.
		/// </summary>
		internal _BlockingDocumentConnectionProxy(IProxyHandler handler, IDictionary context)
		{
			this.m_handler = handler;
			this.m_context = context;
		}

		public virtual Request _create_request(Context p0, String p1, NVList p2, NamedValue p3, ExceptionList p4, ContextList p5)
		{
			// Argument order in the array must match the parameter list of the MethodInfo passed
			// to invoke.
			object[] _p = new object[6] { p0, p1, p2, p3, p4, p5 };
			object _result;
			try
			{
				_result = m_handler.invoke(_CREATE_REQUEST_CJCCCC, _p, m_context);
			}
			catch(Exception _ex)
			{
				// Every failure reaches the caller as it is.
				throw;
			}
			// The cast throws InvalidCastException if the handler returns an object of another
			// type.
			return (Request) _result;
		}

		public virtual Request _create_request(Context p0, String p1, NVList p2, NamedValue p3)
		{
			object[] _p = new object[4] { p0, p1, p2, p3 };
			object _result;
			try
			{
				_result = m_handler.invoke(_CREATE_REQUEST_CJCC, _p, m_context);
			}
			catch(Exception _ex)
			{
				throw;
			}
			return (Request) _result;
		}

		/// <summary>
		/// Parameterless operations pass null instead of an empty argument array.
		/// </summary>
		public virtual Object _duplicate()
		{
			object _result;
			try
			{
				_result = m_handler.invoke(_DUPLICATE, null, m_context);
			}
			catch(Exception _ex)
			{
				throw;
			}
			return (Object) _result;
		}

		public virtual DomainManager[] _get_domain_managers()
		{
			object _result;
			try
			{
				_result = m_handler.invoke(_GET_DOMAIN_MANAGERS, null, m_context);
			}
			catch(Exception _ex)
			{
				throw;
			}
			return(DomainManager[]) _result;
		}

		public virtual Object _get_interface_def()
		{
			object _result;
			try
			{
				_result = m_handler.invoke(_GET_INTERFACE_DEF, null, m_context);
			}
			catch(Exception _ex)
			{
				throw;
			}
			return (Object) _result;
		}

		public virtual Policy _get_policy(int p0)
		{
			object[] _p = new object[1] { p0 };
			object _result;
			try
			{
				_result = m_handler.invoke(_GET_POLICY_I, _p, m_context);
			}
			catch(Exception _ex)
			{
				throw;
			}
			return (Policy) _result;
		}

		public virtual int _hash(int p0)
		{
			object[] _p = new object[1] { p0 };
			object _result;
			try
			{
				_result = m_handler.invoke(_HASH_I, _p, m_context);
			}
			catch(Exception _ex)
			{
				throw;
			}
			// Unboxing needs a boxed Int32: a null result throws NullReferenceException and any
			// other boxed type throws InvalidCastException.
			return (int) _result;
		}

		public virtual bool _is_a(String p0)
		{
			object[] _p = new object[1] { p0 };
			object _result;
			try
			{
				_result = m_handler.invoke(_IS_A_J, _p, m_context);
			}
			catch(Exception _ex)
			{
				throw;
			}
			// A null result from the handler throws NullReferenceException when unboxed to bool.
			return (bool) _result;
		}

		public virtual bool _is_equivalent(Object p0)
		{
			object[] _p = new object[1] { p0 };
			object _result;
			try
			{
				_result = m_handler.invoke(_IS_EQUIVALENT_C, _p, m_context);
			}
			catch(Exception _ex)
			{
				throw;
			}
			return (bool) _result;
		}

		public virtual bool _non_existent()
		{
			object _result;
			try
			{
				_result = m_handler.invoke(_NON_EXISTENT, null, m_context);
			}
			catch(Exception _ex)
			{
				throw;
			}
			return (bool) _result;
		}

		public virtual void _release()
		{
			object _result;
			try
			{
				// Any value the handler returns for this void operation is ignored.
				_result = m_handler.invoke(_RELEASE, null, m_context);
			}
			catch(Exception _ex)
			{
				throw;
			}
		}

		public virtual Request _request(String p0)
		{
			object[] _p = new object[1] { p0 };
			object _result;
			try
			{
				_result = m_handler.invoke(_REQUEST_J, _p, m_context);
			}
			catch(Exception _ex)
			{
				throw;
			}
			return (Request) _result;
		}

		public virtual Object _set_policy_override(Policy[] p0, SetOverrideType p1)
		{
			object[] _p = new object[2] { p0, p1 };
			object _result;
			try
			{
				_result = m_handler.invoke(_SET_POLICY_OVERRIDE_CC, _p, m_context);
			}
			catch(Exception _ex)
			{
				throw;
			}
			return (Object) _result;
		}

		public virtual void free()
		{
			object _result;
			try
			{
				_result = m_handler.invoke(FREE, null, m_context);
			}
			catch(Exception _ex)
			{
				throw;
			}
		}

		/// <summary>
		/// The holder arguments go into the array as they are, so whatever the handler writes into
		/// them is seen by the caller.
		/// </summary>
		public virtual void post(String p0, String p1, byte[] p2, StringHolder p3, StringHolder p4, SeqOctetHolder p5)
		{
			object[] _p = new object[6] { p0, p1, p2, p3, p4, p5 };
			object _result;
			try
			{
				_result = m_handler.invoke(POST_JJBCCC, _p, m_context);
			}
			catch(oca_abuse _ex)
			{
				// Rethrows the same oca_abuse object, but throw with a variable restarts its stack
				// trace here, unlike the bare throw in the other handlers.
				throw _ex;
			}
			catch(Exception _ex)
			{
				throw;
			}
		}

        /// <summary>
        /// Resolved once when the type initializes and shared by all proxy instances; the CORBA
        /// Object overloads are told apart by their parameter type arrays.
        /// </summary>
        static readonly MethodInfo _CREATE_REQUEST_CJCCCC = ProxyHelper.method(typeof(Object), "_create_request", new Type[]
             { typeof(Context), typeof(String), typeof(NVList), typeof(NamedValue), typeof(ExceptionList), typeof(ContextList) });

        static readonly MethodInfo _CREATE_REQUEST_CJCC = ProxyHelper.method(typeof(Object), "_create_request", new Type[]
			{ typeof(Context), typeof(String), typeof(NVList), typeof(NamedValue) });

        static readonly MethodInfo _DUPLICATE = ProxyHelper.method(typeof (Object),"_duplicate", null);

        static readonly MethodInfo _GET_DOMAIN_MANAGERS = ProxyHelper.method(typeof (Object),"_get_domain_managers", null);

        static readonly MethodInfo _GET_INTERFACE_DEF = ProxyHelper.method(typeof (Object),"_get_interface_def", null);

        /// <summary>
        /// System.Type.GetType("System.Int32") gives the same type as typeof(int).
        /// </summary>
        static readonly MethodInfo _GET_POLICY_I = ProxyHelper.method(typeof (Object),"_get_policy", new Type[]
			{ System.Type.GetType("System.Int32") });

        static readonly MethodInfo _HASH_I = ProxyHelper.method(typeof (Object),"_hash", new Type[]
			{ System.Type.GetType("System.Int32") });

        static readonly MethodInfo _IS_A_J = ProxyHelper.method(typeof (Object),"_is_a", new Type[]
			{ typeof(String) });

        static readonly MethodInfo _IS_EQUIVALENT_C = ProxyHelper.method(typeof (Object),"_is_equivalent", new Type[]
			{ typeof(Object) });

        static readonly MethodInfo _NON_EXISTENT = ProxyHelper.method(typeof (Object),"_non_existent", null);

        static readonly MethodInfo _RELEASE = ProxyHelper.method(typeof (Object),"_release", null);

        static readonly MethodInfo _REQUEST_J = ProxyHelper.method(typeof (Object),"_request", new Type[]
			{ typeof(String) });

        static readonly MethodInfo _SET_POLICY_OVERRIDE_CC = ProxyHelper.method(typeof (Object),"_set_policy_override", new Type[]
			{ typeof(Policy[]), typeof(SetOverrideType) });

        /// <summary>
        /// free and post are looked up on BlockingDocumentConnectionOperations, while the other
        /// operations are looked up on the CORBA Object type.
        /// </summary>
        static readonly MethodInfo FREE = ProxyHelper.method(typeof (BlockingDocumentConnectionOperations),"free", null);

        static readonly MethodInfo POST_JJBCCC = ProxyHelper.method(typeof (BlockingDocumentConnectionOperations),"post", new Type[]
			{ typeof(String), typeof(String), typeof(byte[]), typeof(StringHolder), typeof(StringHolder), typeof(SeqOctetHolder) });

	}
}
