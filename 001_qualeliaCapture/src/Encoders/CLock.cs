/*
 * Wraps Monitor locking on a given object and tracks in bLocked whether this instance holds the
 * lock. Lock and Unlock therefore do nothing when already in the wanted state, and a using block
 * releases a held lock once on exit.
 */
using System;

using System.Runtime.InteropServices;
using System.Threading;
using System.Runtime.ConstrainedExecution;
using Microsoft.Win32.SafeHandles;

namespace qualelia.Capture.Encoders
{
    class CLock : IDisposable
    {
        /// <summary>
        /// Object that the members enter and exit; it is fixed at construction.
        /// </summary>
        object o;
        bool bLocked;

        /// <summary>
        /// With bLock false, the wrapper starts unlocked and can later take the lock through Lock
        /// or TryLock.
        /// </summary>
        public CLock(Object obj, [MarshalAs(UnmanagedType.U1)] bool bLock)
        {
            o = obj;
            if (bLock)
            {//only lock if told so
                Monitor.Enter(obj);
                bLocked = true;
            }
            else
            {//do not lock
                bLocked = false;
            }
            
        }

        public CLock(Object obj)
        {//start locking
            o = obj;
            Monitor.Enter(obj);
            bLocked = true;
        }

        /// <summary>
        /// Exits the monitor only if it is still held, so disposing after an explicit Unlock does
        /// not exit twice.
        /// </summary>
        void BlaDispose()
        {
            if (bLocked)
            {
                Monitor.Exit(o);
                bLocked = false;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unlocks safely.
        /// </summary>
        public void Unlock()
        {//unlock safely
            if (bLocked)
            {
                Monitor.Exit(o);
                bLocked = false;
            }
        }
        /// <summary>
        /// Locks safely.
        /// </summary>
        public void Lock()
        {//lock safely
            if (!bLocked)
            {
                Monitor.Enter(o);
                bLocked = true;
            }
        }

        /// <summary>
        /// Attempts to lock.
        /// </summary>
        /// <returns>true if locked, false otherwise</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TryLock()
        {
            // Already holding the lock counts as success. Otherwise Monitor.TryEnter returns at
            // once, and false means another thread holds the lock.
            if (bLocked)
            {
                return true;
            }
            else
            {
                if (Monitor.TryEnter(o))
                {
                    bLocked = true;
                }
                return bLocked;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                BlaDispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
