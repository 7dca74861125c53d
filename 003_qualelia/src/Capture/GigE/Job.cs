/*
 * Holds a native job object handle. AssignProcessToJob hands a process handle to
 * AssignProcessToJobObject and returns the Win32 error code, or 0 on success. Dispose closes the
 * handle once and clears it.
 */
using System;

namespace qualelia.Capture.GigE
{
    public partial class Job : IDisposable
    {
        unsafe void* m_handle = null;
        bool m_disposed;
        bool m_bIsProcessInJob = false;

        public bool BreakAway 
        {
            get
            {
                // Returns m_bIsProcessInJob, which starts false.
                return m_bIsProcessInJob;
            }
        }

        public unsafe int AssignProcessToJob(void* procHandle)
        {
            int err = 0;
            // A zero return from AssignProcessToJobObject means failure, so GetLastError is read
            // only then.
            if (GlobalFunctions.AssignProcessToJobObject(m_handle, procHandle) == 0)
                err = (int)GlobalFunctions.GetLastError();
            return err;
        }

        protected virtual unsafe void Dispose(bool disposing) 
        {
            if (disposing)
            {
                if (!m_disposed)
                {
                    // Important: call dtor only once !
                    m_disposed = true;
                    unsafe {GlobalFunctions.CloseHandle(m_handle);}
                    m_handle = null;
                }
            }
        }

        /// <summary>
        /// Unlike Dispose, Close does not set m_disposed.
        /// </summary>
        private unsafe void Close()
        {
            GlobalFunctions.CloseHandle(m_handle);
            m_handle = null;
        }

        public void Dispose() 
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

}
