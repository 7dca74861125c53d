/*
 * Provides managed types for native interop helpers. exception_ptr is an 8-byte struct whose copy
 * and destroy are done by GlobalFunctions. marshal_context keeps a list of objects and disposes
 * every IDisposable among them, in list order, when it is disposed. bb copies a string into
 * unmanaged memory, hands the pointer back through its constructor argument and frees that memory
 * on disposal; ba passes its pointer to GlobalFunctions.ask on disposal.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace std
{
    /// <summary>
    /// Size = 8 fixes the struct at 8 bytes with no managed fields, and only pointers to it reach
    /// the native copy and destroy calls.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    internal struct exception_ptr
    {
        public unsafe static void Copy(exception_ptr* destination, exception_ptr* source)
        {
            GlobalFunctions.__ExceptionPtrCopy(destination, source);
        }

        public unsafe static void Destroy(exception_ptr* ptr)
        {
            GlobalFunctions.__ExceptionPtrDestroy(ptr);
        }
    }
}

namespace msclr.interop
{
    internal class context_node_base
    {
        public static bool _Needs_Context = true;
    }

    internal class marshal_context : IDisposable
    {
        internal readonly System.Collections.Generic.LinkedList<object> _clean_up_list = new System.Collections.Generic.LinkedList<object>();

        #region Default Constructor
        public marshal_context()
            : base()
        {
        }
        #endregion

        private void LegacyFinalizer()
        {
            // The list is walked front to back; entries that are not IDisposable are skipped, and
            // the list itself is not cleared.
            System.Collections.Generic.LinkedList<object>.Enumerator enumerator = _clean_up_list.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    IDisposable disposable = enumerator.Current as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                while (enumerator.MoveNext());
            }
        }

        /// <summary>
        /// Node cleanup runs only through Dispose(); with disposing false nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing) 
        {
            if (disposing)
            {
                LegacyFinalizer();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class ba : context_node_base, IDisposable
    {
        unsafe sbyte* _ptr;

        private unsafe void ReleaseBuffer()
        {
            GlobalFunctions.ask(_ptr);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing) 
        {
            // Both branches end in the same GlobalFunctions.ask call with _ptr.
            if (disposing)
            {
                unsafe {GlobalFunctions.ask(_ptr);}
            }
            else
            {
                ReleaseBuffer();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class bb : context_node_base, IDisposable
    {
        IntPtr _ip;

        public unsafe bb(char** _to_object, string _from_object)
        {
            // The string is copied as null-terminated UTF-16 into memory from AllocHGlobal. The
            // caller's char* stays valid until this object frees that memory.
            IntPtr _intPtr = Marshal.StringToHGlobalUni(_from_object);
            _ip = _intPtr;
            *_to_object = (char*)_ip.ToPointer();
        }

        private void FreeString()
        {
            // A zero pointer is not passed to FreeHGlobal.
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing) 
        {
            if (disposing)
            {
                FreeString();
            }
            else
            {
                FreeString();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
