/*
 * Wraps native OData client objects in managed IDisposable classes, each holding raw pointers into
 * NativeHeap memory. Most constructors allocate a block with NativeHeap.New and either run a
 * native ctor in place or just clear objectid. Dispose(true) runs the native teardown (Release or
 * Dtor) where one exists, returns the block with NativeHeap.Delete and nulls the pointer, so a
 * second Dispose does nothing. SSOloginwrapper builds a context and a login object over it. Its
 * LogIn wraps the context that SSOLogin returns in an ODataContext, which destroys that context
 * when it is disposed. EnvKey holds lookup key strings, and ODataException carries an error's
 * message, stack trace, code and HTTP status.
 */
using System;
using System.Runtime.InteropServices;

using OData;

namespace B1Script.ODataWrapper
{
    /// <summary>
    /// Holds a query service pointer handed in by the caller and releases and frees it on disposal.
    /// </summary>
    public class ODataQueryService : IDisposable
    {
        private unsafe DataQueryService* m_DataQueryService;

        /// <summary>
        /// Takes ownership of queryserver: Dispose will Release it and delete its block, so the
        /// caller must not free it as well.
        /// </summary>
        public unsafe ODataQueryService(DataQueryService* queryserver)
        {
            m_DataQueryService = queryserver;
        }
        
        private unsafe void FinalRelease()
        {

           DataQueryService* service = m_DataQueryService;
           if (service!= null)
           {
                // Release runs on the live object before its block goes back to NativeHeap.
                service->Release();
                NativeHeap.Delete(service);
           }
           // Nulling the field makes a repeated Dispose skip the release.
           m_DataQueryService = null;
        }

        /// <summary>
        /// Only the disposing path frees anything; with false the pointer is left untouched.
        /// </summary>
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
               DataQueryService* service = m_DataQueryService;
               if (service != null)
               {
                    service->Release();
                    NativeHeap.Delete(service);
               }
               m_DataQueryService = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Disposal has already freed the native block, so any finalization for this object is
            // suppressed.
            GC.SuppressFinalize(this);
        }
        
    }

    public class ODataContext : IDisposable
    {
        private unsafe ObjectContext* m_ObjectContext;

        /// <summary>
        /// Adopts context. Dispose will run Dtor on it and delete it, which is how contexts
        /// returned by SSOLogin get freed.
        /// </summary>
        public unsafe ODataContext(ObjectContext* context)
        {
            m_ObjectContext = context;
        }

        /// <summary>
        /// Allocates a fixed 172-byte block and runs ctor in place, storing the pointer ctor
        /// returns. If New yields null the wrapper holds null; if ctor throws, the block is freed
        /// and the exception rethrown.
        /// </summary>
        public unsafe ODataContext()
        {
            ObjectContext* m_pObject = (ObjectContext*)NativeHeap.New(172u);
            try
            {
                if (m_pObject != null)
                {
                    m_ObjectContext = m_pObject->ctor();
                }
                else
                    m_ObjectContext = null;
            }
            catch
            {
                NativeHeap.Delete(m_pObject);
                throw;
            }
        }
        private unsafe void FinalRelease()
        {
           ObjectContext* m_pObject = m_ObjectContext;
           if (m_pObject != null)
            {
                m_pObject->Dtor();
                NativeHeap.Delete(m_pObject);
            }
            m_ObjectContext = null;
        }

        /// <summary>
        /// Returns the raw pointer without handing over ownership; it dangles once this wrapper is
        /// disposed.
        /// </summary>
        public unsafe ObjectContext* getCurrentODataContext()
        {
            return m_ObjectContext;
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
               ObjectContext* m_pObject = m_ObjectContext;
               if (m_pObject != null)
               {
                    m_pObject->Dtor();
                    NativeHeap.Delete(m_pObject);
               }
               m_ObjectContext = null;
            }
        }        

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// Static fields rather than constants, so their values can be reassigned at run time.
    /// </summary>
    public class EnvKey
    {
        public static string ServiceUrl = "$SERVICE_URL";
        public static string ServiceVersion = "$DATA_SERVICE_VER";
        public static string MaxServiceVersion = "$MAX_DATA_SERVICE_VER";
    }    

    /// <summary>
    /// The constructor fills only these public fields and calls the parameterless base constructor.
    /// </summary>
    public class ODataException:Exception
    {
        public string message;
        public string stacktrace;
        public int code;
        public int httpStatus;
        public ODataException(string exception, string stacktrace, int code, int status)
        {
            this.message = exception;
            this.stacktrace = stacktrace;
            this.code = code;
            this.httpStatus = status;
        }

    }

    public class ODataObj : IDisposable
    {
        private unsafe OObject* m_ODataObject;

        /// <summary>
        /// Allocates an OObject-sized block and sets only objectid to null; no native ctor runs on
        /// this path.
        /// </summary>
        public unsafe ODataObj() {
            OObject* m_pObject = (OObject*)NativeHeap.New((uint)sizeof(OObject));
            try
            {
                if (m_pObject != null)
                {
                    m_pObject->objectid = null;
                    m_ODataObject = m_pObject;
                }
                else
                    m_ODataObject = null;
            }
            catch
            {
                NativeHeap.Delete(m_pObject);
                throw;
            }
        }
        public unsafe ODataObj(OObject* obj) {
            // Runs ctor on a fresh block with obj as its argument. The wrapper owns the new
            // block, not obj.
            OObject* m_pObject = (OObject*)NativeHeap.New((uint)sizeof(OObject));
            try
            {
                if (m_pObject != null)
                {
                    // The pointer returned by ctor, not m_pObject, is the one that Dispose later
                    // destroys.
                    m_ODataObject = m_pObject->ctor(obj);
                }
                else
                    m_ODataObject = null;
            }
            catch
            {
                NativeHeap.Delete(m_pObject);
                throw;
            }
        }

        private unsafe void FinalRelease()
        {

           OObject* odataobject = m_ODataObject;
           if (odataobject != null)
           {
                odataobject->Dtor();
                NativeHeap.Delete(odataobject);
           }
           m_ODataObject = null;
        }
        
        /// <summary>
        /// Raw pointer, still owned by this wrapper and invalid after Dispose.
        /// </summary>
        public unsafe OObject* getCurrentObj() 
        {
            return m_ODataObject;
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
               OObject* odataobject = m_ODataObject;
               if (odataobject != null)
               {
                    // Dtor tears the object down before its memory is deleted.
                    odataobject->Dtor();
                    NativeHeap.Delete(odataobject);
               }
               m_ODataObject = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Wraps an OMethod block whose only initialised field is objectid.
    /// </summary>
    public class ODataMethod : IDisposable
    {
        private unsafe OMethod* m_oMethod;

        public unsafe ODataMethod()
        {
            OMethod* m_pObject = (OMethod*)NativeHeap.New((uint)sizeof(OMethod));
            try
            {
                if (m_pObject != null)
                {
                    m_pObject->objectid = null;
                    m_oMethod = m_pObject;
                }
                else
                    m_oMethod = null;
            }
            catch
            {
                NativeHeap.Delete(m_pObject);
                throw;
            }
        }

        private unsafe void FinalRelease()
        {
            NativeHeap.Delete(m_oMethod);
            m_oMethod = null;
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Only deletes the block with no Dtor call, matching a constructor that never ran
                // a native ctor.
                NativeHeap.Delete(m_oMethod);
                m_oMethod = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
       
    }
}

namespace B1Script.ODataWrapper
{
    #region SSOLogin class wrapper for c++ SSOLogin class

    /// <summary>
    /// Owns two native objects: a context and an SSO login object built over it.
    /// </summary>
    public class SSOloginwrapper : System.IDisposable
    {
        unsafe SSOlogin* m_SSOlogin;
        unsafe ObjectContext* m_context;

        /// <summary>
        /// Makes the context to sign on from and the login object over it; both are freed on Dispose.
        /// </summary>
        public unsafe SSOloginwrapper()
        {
            // The context is created first because the login object's ctor takes it as an
            // argument.
            m_context = ((ObjectContext*)NativeHeap.New((uint)sizeof(ObjectContext)))->ctor();
            m_SSOlogin = ((SSOlogin*)NativeHeap.New((uint)sizeof(SSOlogin)))->ctor(m_context);
        }

        /// <summary>
        /// Destroys the context first, then the login object, nulling each field so that a repeat
        /// call does nothing.
        /// </summary>
        unsafe private void FinalRelease()
        {
            ObjectContext* context = m_context;
            if (context != null)
            {
                context->Dtor();
                NativeHeap.Delete(context);
            }
            m_context = null;
            SSOlogin* ssologin = m_SSOlogin;
            if (ssologin != null)
            {
                ssologin->Dtor();
                NativeHeap.Delete(ssologin);
            }
            m_SSOlogin = null;
        }
        
        /// <summary>
        /// Returns null when either pointer is null, as after Dispose. Otherwise each call wraps
        /// the context that SSOLogin returns in a new ODataContext, which owns it and must be
        /// disposed separately.
        /// </summary>
        public unsafe ODataContext LogIn()
        {
            ODataContext context = null;
            if (m_context != null && m_SSOlogin != null)
            {
                ObjectContext* cntxt = m_SSOlogin->SSOLogin();
                context = new ODataContext(cntxt);
            }
            return context;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Unlike the other wrappers, this disposal delegates to FinalRelease to free both
                // objects.
                FinalRelease();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    #endregion
}
