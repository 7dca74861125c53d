/*
 * Wraps System.Threading.Monitor on a caller-supplied object so a lock can be taken in a
 * constructor and released by Dispose, typically through a using block. The bLocked flag records
 * whether this instance holds the monitor, so Unlock, Lock, TryLock and Dispose can each be called
 * repeatedly without a second Enter or an unmatched Exit. The same file also carries a static
 * debug-logging switch for CHiResTimer.
 */
using System;

namespace qualelia.Capture.GigE
{
    class CLock : IDisposable
    {
        private object lockObj;
        /// <summary>
        /// True only while this instance holds the monitor. Release and Unlock call Exit only when
        /// it is set.
        /// </summary>
        private bool bLocked;

        /// <summary>
        /// When bLock is false, nothing is entered, and Dispose later does nothing until Lock or
        /// TryLock succeeds.
        /// </summary>
        public CLock(object obj, bool bLock)
        {
            lockObj = obj;
            if (bLock)
            {
                System.Threading.Monitor.Enter(obj);
                this.bLocked = true;
            }
            else
            {
                this.bLocked = false;
            }
        }

        public CLock(object obj)
        {
            lockObj = obj;
            System.Threading.Monitor.Enter(obj);
            this.bLocked = true;
        }

        private void Release()
        {
            if (this.bLocked)
            {
                System.Threading.Monitor.Exit(lockObj);
                this.bLocked = false;
            }

            GC.SuppressFinalize(this);
        }
           
        public void Unlock()
        {
            if(this.bLocked)
            {
                System.Threading.Monitor.Exit(lockObj);
                bLocked = false;
            }
        }

        public void Lock()
        {
            if (!this.bLocked)
            {
                System.Threading.Monitor.Enter(lockObj);
                this.bLocked = true;
            }
        }

        /// <summary>
        /// Returns true at once if the monitor is already held. Otherwise it makes one attempt that
        /// does not block.
        /// </summary>
        public bool TryLock()
        {
            if (this.bLocked)
            {
                return true;
            }

            // On failure, bLocked stays false, so false is returned.
            if (System.Threading.Monitor.TryEnter(lockObj))
            {
                this.bLocked = true;
            }
            return bLocked;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                this.Release();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// Class used as a high resolution timer.
    /// </summary>
    internal partial class CHiResTimer
    {
        /// <summary>
        /// Static, so one call to EnableDebugLogging turns the flag on for every timer in the
        /// process.
        /// </summary>
        internal static bool debugLoggingEnabled;

        public static void EnableDebugLogging()
        {
            debugLoggingEnabled = true;
        }
    }
}
