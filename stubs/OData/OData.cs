// Stand-in for the native OData client library the wrapper drives, which can't be had here: its
// allocator (the C++ new and delete, over the process heap) and the native objects with the members
// the wrapper calls. The objects keep only what those members need.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace OData
{
    /// <summary>
    /// new and delete of the native library. Live tracks the blocks not yet freed; freeing a block
    /// twice, or one it never gave out, throws.
    /// </summary>
    public static unsafe class NativeHeap
    {
        private static readonly HashSet<IntPtr> s_live = new HashSet<IntPtr>();

        public static int Live { get { lock (s_live) return s_live.Count; } }

        public static void* New(uint size)
        {
            IntPtr p = Marshal.AllocHGlobal((int)size);
            for (int i = 0; i < size; i++) ((byte*)p)[i] = 0;
            lock (s_live) s_live.Add(p);
            return (void*)p;
        }

        public static void Delete(void* block)
        {
            if (block == null) return;
            lock (s_live)
                if (!s_live.Remove((IntPtr)block))
                    throw new InvalidOperationException("Block freed twice or never allocated");
            Marshal.FreeHGlobal((IntPtr)block);
        }
    }

    /// <summary>
    /// A connection context: logged on or not, and the session it holds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 172)]
    public unsafe struct ObjectContext
    {
        public int loggedOn;
        public long session;

        public ObjectContext* ctor()
        {
            fixed (ObjectContext* self = &this)
            {
                self->loggedOn = 0;
                self->session = 0;
                return self;
            }
        }

        public void Dtor()
        {
            loggedOn = 0;
            session = 0;
        }
    }

    /// <summary>
    /// An entity object; objectid points at its key.
    /// </summary>
    public unsafe struct OObject
    {
        public void* objectid;

        public OObject* ctor(OObject* other)
        {
            fixed (OObject* self = &this)
            {
                self->objectid = other == null ? null : other->objectid;
                return self;
            }
        }

        public void Dtor()
        {
            objectid = null;
        }
    }

    /// <summary>
    /// A service operation; objectid points at its name.
    /// </summary>
    public unsafe struct OMethod
    {
        public void* objectid;
    }

    /// <summary>
    /// Single sign-on of the client's user: makes a logged-on context from the one it was given.
    /// </summary>
    public unsafe struct SSOlogin
    {
        private static long s_sessions;
        public ObjectContext* context;

        public SSOlogin* ctor(ObjectContext* context)
        {
            fixed (SSOlogin* self = &this)
            {
                self->context = context;
                return self;
            }
        }

        /// <summary>A new logged-on context with a session of its own; the caller owns it.</summary>
        public ObjectContext* SSOLogin()
        {
            ObjectContext* logged = ((ObjectContext*)NativeHeap.New((uint)sizeof(ObjectContext)))->ctor();
            logged->loggedOn = 1;
            logged->session = System.Threading.Interlocked.Increment(ref s_sessions);
            return logged;
        }

        public void Dtor()
        {
            context = null;
        }
    }

    /// <summary>
    /// A query service; Release lets go of what it holds before its block is freed.
    /// </summary>
    public unsafe struct DataQueryService
    {
        public ObjectContext* context;

        public void Release()
        {
            context = null;
        }
    }
}
