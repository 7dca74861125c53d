/*
 * Detects changes by polling rather than by notification. Start takes a first reading on the
 * calling thread and hands it to a background thread. Every half second that thread rebuilds a
 * text snapshot of the watched key and raises RegChanged when the snapshot differs from the
 * previous one. Stop sets the terminate event and waits for the thread to end; Dispose stops and
 * then closes the event, after which Start and Stop throw. The filter may be changed only while no
 * thread runs, because the thread reads it for every snapshot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// Watches a registry key and raises RegChanged when what the filter names changes: the key's
    /// values (Value) or its sub keys (Key). The key is read every PollInterval on a background
    /// thread and compared with the last reading; a key that does not exist reads as empty, so its
    /// creation counts as a change. A failed reading raises Error and ends the watch.
    /// </summary>
    public class RegistryMonitor : IDisposable
    {
        public event EventHandler RegChanged;
        public event ErrorEventHandler Error;

        private readonly RegistryHive hive;
        private readonly string subKey;
        /// <summary>
        /// The default also includes Attribute and Security, but Read ignores both; only Key and
        /// Value change the snapshot.
        /// </summary>
        private RegChangeNotifyFilter regFilter = RegChangeNotifyFilter.Key | RegChangeNotifyFilter.Attribute | RegChangeNotifyFilter.Value | RegChangeNotifyFilter.Security;
        private Thread thread;
        private ManualResetEvent eventTerminate = new ManualResetEvent(false);
        private readonly object threadLock = new object();

        /// <summary>
        /// A change is noticed up to this long after it happens, and a change undone within one
        /// interval is never seen.
        /// </summary>
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(500);

        public RegistryMonitor(RegistryHive hive, string subKey)
        {
            this.hive = hive;
            this.subKey = subKey;
        }

        public RegChangeNotifyFilter RegChangeNotifyFilter
        {
            get { return regFilter; }
            set
            {
                lock (threadLock)
                {
                    if (IsMonitoring)
                        throw new InvalidOperationException("Monitoring thread is already running");
                    regFilter = value;
                }
            }
        }

        public bool IsMonitoring
        {
            get { return thread != null; }
        }

        public void Start()
        {
            if (eventTerminate == null)
                throw new ObjectDisposedException(null, "This instance is already disposed");

            lock (threadLock)
            {
                if (!IsMonitoring)
                {
                    eventTerminate.Reset();
                    thread = new Thread(MonitorThread) { IsBackground = true, Name = "RegistryMonitor" };
                    // The first reading is taken here, on the calling thread, so a change made
                    // right after Start returns is compared against the state at Start. An
                    // exception from this reading reaches the caller.
                    thread.Start(Read());
                }
            }
        }

        public void Stop()
        {
            if (eventTerminate == null)
                throw new ObjectDisposedException(null, "This instance is already disposed");

            lock (threadLock)
            {
                Thread t = thread;
                if (t != null)
                {
                    eventTerminate.Set();
                    // Join is skipped when Stop runs on the monitor thread itself, for example
                    // from a RegChanged handler; otherwise that thread would wait on itself
                    // forever.
                    if (t != Thread.CurrentThread)
                        t.Join();
                }
            }
        }

        public void Dispose()
        {
            Stop();
            eventTerminate.Close();
            eventTerminate = null;
        }

        private void MonitorThread(object firstReading)
        {
            try
            {
                string last = (string)firstReading;
                // WaitOne returns true once Stop sets the event, which ends the loop. Otherwise it
                // times out after PollInterval and a new reading is taken.
                while (!eventTerminate.WaitOne(PollInterval))
                {
                    string now = Read();
                    if (now != last)
                    {
                        last = now;
                        RegChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception e)
            {
                Error?.Invoke(this, new ErrorEventArgs(e));
            }
            finally
            {
                // Clearing thread on every exit, including after an error, is what turns
                // IsMonitoring false and lets Start launch a new thread.
                thread = null;
            }
        }

        /// <summary>What the filter watches of the key, as text.</summary>
        private string Read()
        {
            var text = new StringBuilder();
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey key = baseKey.OpenSubKey(subKey, false))
            {
                if (key == null)
                    return string.Empty;
                // Sub key names are joined by newlines and the section is closed by a NUL, so the
                // sub key part and the value part cannot run into each other.
                if ((regFilter & RegChangeNotifyFilter.Key) != 0)
                    text.Append(string.Join("\n", key.GetSubKeyNames())).Append('\0');
                if ((regFilter & RegChangeNotifyFilter.Value) != 0)
                {
                    foreach (string name in key.GetValueNames())
                    {
                        object value = key.GetValue(name);
                        var values = value as IEnumerable<string>;
                        var bytes = value as byte[];
                        // Multi-string values are joined by newlines, binary values are Base64
                        // encoded, and all others go through Convert.ToString, so any change of
                        // value alters the text. Example: a DWORD named Level holding 3 becomes
                        // Level=3 followed by a NUL.
                        text.Append(name).Append('=').Append(values != null ? string.Join("\n", values) : bytes != null ? Convert.ToBase64String(bytes) : Convert.ToString(value)).Append('\0');
                    }
                }
            }
            return text.ToString();
        }
    }
}
