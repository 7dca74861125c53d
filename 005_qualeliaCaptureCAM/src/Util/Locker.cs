using System;
using System.Threading;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Util
{
    ///<summary>class provides safe locking on object
    ///performs auto unlock on dispose
    ///on the UI thread, messages are pumped while waiting for the lock
    ///if the timeout is negative, it waits without limit
    ///Usage:
    ///using(Locker lok = Locker.AcquireLock(lockObject))
    ///{ if (lok.LockAcquired) { .. do work .. } }
    /// </summary>
    public class Locker : IDisposable
    {
        #region Private variables

        /// <summary>
        /// Wraps Monitor so that dispose releases only a lock that was actually taken.
        /// </summary>
        private const int DefaultTimeOutInMSecs = 5000;
        private readonly object _locker;
        private bool bIsLocked;

        #endregion

        #region Public properties

        public bool LockAcquired
        {
            get { return bIsLocked; }
        }

        #endregion
        private Locker(object locker)
        {
            _locker = locker;
        }

        public static Locker AcquireLock(object locker)
        {
            return AcquireLock(locker, DefaultTimeOutInMSecs);
        }

        /// <summary> Trys to lock object in certan time period
        /// </summary>
        /// <param name="locker"> object to lock </param>
        /// <param name="timeoutInMsecs"> timeout to try to lock object in milliseconds </param>
        /// <returns> Locker in locked state if locking is successful, unlocked state otherwise </returns>
        public static Locker AcquireLock(object locker, int timeoutInMsecs)
        {
            if (locker == null)
                throw new Exception("Locker AcquireLock : Cannot lock an on object which is NULL");

            Locker res = new Locker(locker);
            res.Lock(timeoutInMsecs);
            return res;
        }

        private void Lock(int timeout)
        {
            // A zero-wait attempt first avoids the polling loop when the lock is free.
            Monitor.TryEnter(_locker, 0, ref bIsLocked);
            if (bIsLocked)
                return;
            if (timeout < 0)
                timeout = -1;
            // On the UI thread the wait is made in 10 ms slices with DoEvents between them. The UI
            // keeps painting, and a worker waiting on a BeginInvoke to this thread can finish and
            // release the lock.
            if (Program.IsOnUiThread())
            {
                // Converts milliseconds to DateTime ticks (100 ns each), so 500 ms is 5,000,000
                // ticks.
                long ticks = timeout * 10000L;
                long startTicks = DateTime.UtcNow.Ticks;

                while (true) //wait till locked
                {
                    Monitor.TryEnter(_locker, 10, ref bIsLocked);
                    if (bIsLocked)
                        break;
                    Application.DoEvents();
                    if (timeout != -1)
                    {
                        if ((DateTime.UtcNow.Ticks - startTicks) >= ticks)
                            break;
                    }
                }
            }
            else
            {
                if (timeout == -1)
                    Monitor.TryEnter(_locker, -1, ref bIsLocked);
                else
                    Monitor.TryEnter(_locker, timeout, ref bIsLocked);
            }
        }

        /// <summary>
        /// Dispose must run on the thread that acquired the lock, because Monitor.Exit checks the
        /// owning thread.
        /// </summary>
        public void Dispose()
        {
            if (bIsLocked) Monitor.Exit(_locker);
        }
    }
}
