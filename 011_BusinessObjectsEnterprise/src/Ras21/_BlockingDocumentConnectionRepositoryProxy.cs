/*
 * Forwards every call on a blocking document connection repository object, including the standard
 * CORBA.Object operations, to an IProxyHandler and does no work of its own. Each method packs its
 * parameters into an object array, or null when it has none, and calls invoke with a MethodInfo
 * cached by the static constructor and the current context dictionary. The handler's object result
 * is cast back to the declared return type, or dropped for void operations. Exceptions from the
 * handler or the cast are rethrown as SystemException, except that getBlockingDocumentConnection
 * lets oca_abuse through with its own type. The handler is fixed at construction, while the
 * context can be replaced at any time through the Context property.
 */
using System;
using System.Collections;
using System.Reflection;
using BusinessObjects.Enterprise.OcaFramework;
using oca = BusinessObjects.Enterprise.OcaFramework.Oca.OCAras21;
using CORBA = BusinessObjects.ThirdParty.OMG.CORBA;
namespace BusinessObjects.Enterprise.Ras21
{
	using Exception = System.Exception;



using System;
using System.Reflection;
using System.Collections;
using BusinessObjects.Enterprise.OcaFramework;
using CORBA = BusinessObjects.ThirdParty.OMG.CORBA;

/// <summary>
/// Implements both the repository operations and CORBA.Object, so a caller holding this proxy can
/// use it through either interface while every call still goes through the same handler.
/// </summary>
internal class _BlockingDocumentConnectionRepositoryProxy : oca.BlockingDocumentConnectionRepositoryOperations, CORBA.Object, CORBA.portable.IDLEntity

{
  
  /// <summary>
  /// Resolves each forwarded method once per type through ProxyHelper.method, by declaring
  /// interface, name and parameter types, with null for the parameterless ones; the two
  /// _create_request overloads are told apart only by their parameter lists of six and four types.
  /// </summary>
  static _BlockingDocumentConnectionRepositoryProxy()
  {
    _CREATE_REQUEST_CJCCCC = ProxyHelper.method(typeof(CORBA.Object), "_create_request", new Type[] { typeof(CORBA.Context), typeof(System.String), typeof(CORBA.NVList), typeof(CORBA.NamedValue), typeof(CORBA.ExceptionList), typeof(CORBA.ContextList) });
    _CREATE_REQUEST_CJCC = ProxyHelper.method(typeof(CORBA.Object), "_create_request", new Type[] { typeof(CORBA.Context), typeof(System.String), typeof(CORBA.NVList), typeof(CORBA.NamedValue) });
    _DUPLICATE = ProxyHelper.method(typeof(CORBA.Object), "_duplicate", null);
    _GET_DOMAIN_MANAGERS = ProxyHelper.method(typeof(CORBA.Object), "_get_domain_managers", null);
    _GET_INTERFACE_DEF = ProxyHelper.method(typeof(CORBA.Object), "_get_interface_def", null);
    _GET_POLICY_I = ProxyHelper.method(typeof(CORBA.Object), "_get_policy", new Type[] { typeof(System.Int32) });
    _HASH_I = ProxyHelper.method(typeof(CORBA.Object), "_hash", new Type[] { typeof(System.Int32) });
    _IS_A_J = ProxyHelper.method(typeof(CORBA.Object), "_is_a", new Type[] { typeof(System.String) });
    _IS_EQUIVALENT_C = ProxyHelper.method(typeof(CORBA.Object), "_is_equivalent", new Type[] { typeof(CORBA.Object) });
    _NON_EXISTENT = ProxyHelper.method(typeof(CORBA.Object), "_non_existent", null);
    _RELEASE = ProxyHelper.method(typeof(CORBA.Object), "_release", null);
    _REQUEST_J = ProxyHelper.method(typeof(CORBA.Object), "_request", new Type[] { typeof(System.String) });
    _SET_POLICY_OVERRIDE_CC = ProxyHelper.method(typeof(CORBA.Object), "_set_policy_override", new Type[] { typeof(CORBA.Policy[]), typeof(CORBA.SetOverrideType) });
    FREE = ProxyHelper.method(typeof(oca.BlockingDocumentConnectionRepositoryOperations), "free", null);
    GET_BLOCKING_DOCUMENT_CONNECTION_JBC = ProxyHelper.method(typeof(oca.BlockingDocumentConnectionRepositoryOperations), "getBlockingDocumentConnection", new Type[] { typeof(System.String), typeof(System.Byte[]), typeof(oca.BlockingDocumentConnectionHolder) });
  }

  /// <summary>
  /// Uses IProxyHandler_Fields.NO_CONTEXT as the context passed with every call until the Context
  /// property is set.
  /// </summary>
  internal _BlockingDocumentConnectionRepositoryProxy( IProxyHandler handler)
  {
    m_handler = handler;
    m_context = IProxyHandler_Fields.NO_CONTEXT;
  }

  /// <summary>
  /// Keeps the dictionary by reference, so the same instance the caller supplied is handed to the
  /// handler on each call.
  /// </summary>
  internal _BlockingDocumentConnectionRepositoryProxy( IProxyHandler handler, IDictionary context)
  {
    m_handler = handler;
    m_context = context;
  }
  
  /// <summary>
  /// The context is read fresh on each call, so a new value affects only calls made after the set.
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
  
  // operation _create_request
   public virtual CORBA.Request _create_request( CORBA.Context p0, System.String p1, CORBA.NVList p2, CORBA.NamedValue p3, CORBA.ExceptionList p4, CORBA.ContextList p5)
  {
    // Arguments go in declaration order, p0 at index 0 through p5 at index 5, matching the
    // parameter list the MethodInfo was resolved with.
    System.Object[] _arguments = new System.Object[6];
    _arguments[0] = p0;
    _arguments[1] = p1;
    _arguments[2] = p2;
    _arguments[3] = p3;
    _arguments[4] = p4;
    _arguments[5] = p5;
    
    try
    {
      System.Object _result = (System.Object)m_handler.invoke(_CREATE_REQUEST_CJCCCC, _arguments, m_context);
      
      // The result cast sits inside the try, so a result of the wrong type is handled by the same
      // catch as a failure inside the handler.
      return (CORBA.Request)_result;
    }
    catch (Exception _ex)
    {
      // Whatever the handler throws leaves this method typed as SystemException.
      throw (SystemException)_ex; 
    }
  }
  
  // operation _create_request
   public virtual CORBA.Request _create_request( CORBA.Context p0, System.String p1, CORBA.NVList p2, CORBA.NamedValue p3)
  {
    System.Object[] _arguments = new System.Object[4];
    _arguments[0] = p0;
    _arguments[1] = p1;
    _arguments[2] = p2;
    _arguments[3] = p3;
    
    try
    {
      System.Object _result = (System.Object)m_handler.invoke(_CREATE_REQUEST_CJCC, _arguments, m_context);
      
      return (CORBA.Request)_result;
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  
  // operation _duplicate
   public virtual CORBA.Object _duplicate()
  {
    // Operations without parameters pass null rather than an empty array as their argument list.
    System.Object[] _arguments = null;
    
    try
    {
      System.Object _result = (System.Object)m_handler.invoke(_DUPLICATE, _arguments, m_context);
      
      return (CORBA.Object)_result;
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  
  // operation _get_domain_managers
   public virtual CORBA.DomainManager[] _get_domain_managers()
  {
    System.Object[] _arguments = null;
    
    try
    {
      System.Object _result = (System.Object)m_handler.invoke(_GET_DOMAIN_MANAGERS, _arguments, m_context);
      
      return (CORBA.DomainManager[])_result;
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  
  // operation _get_interface_def
   public virtual CORBA.Object _get_interface_def()
  {
    System.Object[] _arguments = null;
    
    try
    {
      System.Object _result = (System.Object)m_handler.invoke(_GET_INTERFACE_DEF, _arguments, m_context);
      
      return (CORBA.Object)_result;
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  
  // operation _get_policy
   public virtual CORBA.Policy _get_policy( System.Int32 p0)
  {
    // The Int32 is boxed into the object array, so the handler receives it as an object.
    System.Object[] _arguments = new System.Object[1];
    _arguments[0] = p0;
    
    try
    {
      System.Object _result = (System.Object)m_handler.invoke(_GET_POLICY_I, _arguments, m_context);
      
      return (CORBA.Policy)_result;
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  
  // operation _hash
   public virtual System.Int32 _hash( System.Int32 p0)
  {
    System.Object[] _arguments = new System.Object[1];
    _arguments[0] = p0;
    
    try
    {
      System.Object _result = (System.Object)m_handler.invoke(_HASH_I, _arguments, m_context);
      
      // Unboxing needs the handler to return a boxed Int32 exactly; a boxed value of another
      // numeric type or null fails this cast.
      return (System.Int32)_result;
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  
  // operation _is_a
   public virtual System.Boolean _is_a( System.String p0)
  {
    System.Object[] _arguments = new System.Object[1];
    _arguments[0] = p0;
    
    try
    {
      System.Object _result = (System.Object)m_handler.invoke(_IS_A_J, _arguments, m_context);
      
      // As with _hash, the handler must hand back a boxed Boolean for this unboxing cast to
      // succeed.
      return (System.Boolean)_result;
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  
  // operation _is_equivalent
   public virtual System.Boolean _is_equivalent( CORBA.Object p0)
  {
    System.Object[] _arguments = new System.Object[1];
    _arguments[0] = p0;
    
    try
    {
      System.Object _result = (System.Object)m_handler.invoke(_IS_EQUIVALENT_C, _arguments, m_context);
      
      return (System.Boolean)_result;
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  
  // operation _non_existent
   public virtual System.Boolean _non_existent()
  {
    System.Object[] _arguments = null;
    
    try
    {
      System.Object _result = (System.Object)m_handler.invoke(_NON_EXISTENT, _arguments, m_context);
      
      return (System.Boolean)_result;
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  
  // operation _release
   public virtual void _release()
  {
    System.Object[] _arguments = null;
    
    try
    {
      // The result is discarded because _release returns void; the call is made only for its
      // effect and for any exception it raises.
      System.Object _result = (System.Object)m_handler.invoke(_RELEASE, _arguments, m_context);
      
      
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  
  // operation _request
   public virtual CORBA.Request _request( System.String p0)
  {
    System.Object[] _arguments = new System.Object[1];
    _arguments[0] = p0;
    
    try
    {
      System.Object _result = (System.Object)m_handler.invoke(_REQUEST_J, _arguments, m_context);
      
      return (CORBA.Request)_result;
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  
  // operation _set_policy_override
   public virtual CORBA.Object _set_policy_override( CORBA.Policy[] p0, CORBA.SetOverrideType p1)
  {
    // The override type travels as the second entry, after the policy array, in the order of the
    // resolved parameter list.
    System.Object[] _arguments = new System.Object[2];
    _arguments[0] = p0;
    _arguments[1] = p1;
    
    try
    {
      System.Object _result = (System.Object)m_handler.invoke(_SET_POLICY_OVERRIDE_CC, _arguments, m_context);
      
      return (CORBA.Object)_result;
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  
  
  // operation free
   public virtual void free()
  {
    System.Object[] _arguments = null;
    
    try
    {
      // As with _release, the result is ignored and only the handler's side effect and exceptions
      // matter.
      System.Object _result = (System.Object)m_handler.invoke(FREE, _arguments, m_context);
      
      
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  
  // operation getBlockingDocumentConnection
   public virtual void getBlockingDocumentConnection( System.String p0, System.Byte[] p1, oca.BlockingDocumentConnectionHolder p2)
  {
    // The holder is passed in as the third argument and the operation returns void, so the
    // connection comes back through the holder rather than through the result of invoke.
    System.Object[] _arguments = new System.Object[3];
    _arguments[0] = p0;
    _arguments[1] = p1;
    _arguments[2] = p2;
    
    try
    {
      System.Object _result = (System.Object)m_handler.invoke(GET_BLOCKING_DOCUMENT_CONNECTION_JBC, _arguments, m_context);
      
      
    }
    catch (BusinessObjects.Enterprise.OcaFramework.Oca.oca_abuse _ex)
    {
      // oca_abuse is caught before the general handler and rethrown unchanged, so callers receive
      // it with its own type instead of the SystemException cast below.
      throw _ex; 
    }
    catch (Exception _ex)
    {
      throw (SystemException)_ex; 
    }
  }
  

  /// <summary>
  /// These null initializers run before the static constructor body, which then assigns every one
  /// of the fields; each is the key the handler receives to tell which operation was called.
  /// </summary>
  private static readonly MethodInfo _CREATE_REQUEST_CJCCCC = null;
  private static readonly MethodInfo _CREATE_REQUEST_CJCC = null;
  private static readonly MethodInfo _DUPLICATE = null;
  private static readonly MethodInfo _GET_DOMAIN_MANAGERS = null;
  private static readonly MethodInfo _GET_INTERFACE_DEF = null;
  private static readonly MethodInfo _GET_POLICY_I = null;
  private static readonly MethodInfo _HASH_I = null;
  private static readonly MethodInfo _IS_A_J = null;
  private static readonly MethodInfo _IS_EQUIVALENT_C = null;
  private static readonly MethodInfo _NON_EXISTENT = null;
  private static readonly MethodInfo _RELEASE = null;
  private static readonly MethodInfo _REQUEST_J = null;
  private static readonly MethodInfo _SET_POLICY_OVERRIDE_CC = null;
  private static readonly MethodInfo FREE = null;
  private static readonly MethodInfo GET_BLOCKING_DOCUMENT_CONNECTION_JBC = null;

  /// <summary>
  /// Receives every call made through this proxy and is set only by the constructors.
  /// </summary>
  private IProxyHandler m_handler;
  /// <summary>
  /// Passed unchanged as the third argument of every invoke call.
  /// </summary>
  private IDictionary m_context;
}
}
