/*
 * Logs working set, private bytes, managed heap size and handle count on a background thread. The
 * first entry is written at Start and then one every minute until Dispose sets the stop event.
 * Start does nothing while a thread exists.
 */
using System;
using System.Diagnostics;
using System.Threading;
using qualelia.Logging;

namespace qualelia.CaptureCAM.Diagnostics
{
    /// <summary>
    /// Writes the process memory to the log once a minute while the main window is open.
    /// </summary>
    class MemDiagThread : IDisposable
    {
        const int IntervalMs = 60000;
        readonly ManualResetEvent evStop = new ManualResetEvent(false);
        Thread thread;

        public void Start()
        {
            if (thread != null)
                return;
            thread = new Thread(Run) { IsBackground = true, Name = "MemDiagThread" };
            thread.Start();
        }

        void Run()
        {
            do
            {
                try
                {
                    using (Process p = Process.GetCurrentProcess())
                    {
                        qualeliaLogger.DebugFormat("Memory: working set {0} KB, private {1} KB, managed {2} KB, handles {3}",
                            p.WorkingSet64 / 1024, p.PrivateMemorySize64 / 1024, GC.GetTotalMemory(false) / 1024, p.HandleCount);
                    }
                }
                catch (Exception ex)
                {
                    Logging.HandleSilent(ex, "MemDiagThread");
                }
            }
            while (!evStop.WaitOne(IntervalMs));
        }

        public void Dispose()
        {
            // Setting the event ends the minute's wait at once; if the one second join runs out,
            // the background thread still won't keep the process alive.
            evStop.Set();
            if (thread != null && thread.IsAlive)
                thread.Join(1000);
            thread = null;
        }
    }
}
