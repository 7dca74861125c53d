/*
 * Keeps a bounded in-memory list of log entries for a UI grid. GridLogger receives events from the
 * Logger base and turns each non-debug event into a read-only LogEntry. It then drops the oldest
 * entries beyond its limit and raises ItemAdded so listeners can refresh.
 */
using System;
using System.Collections.Generic;
using qualelia.Logging;

namespace qualelia.Capture.Encoders
{
    public class LogEntry
    {
        private int type;
        private DateTime stamp;
        private string message;

        public LogEntry(int type, DateTime stamp, string message)
        {
            this.type = type;
            this.stamp = stamp;
            this.message = message;
        }

        public int Type => type;

        public DateTime Stamp => stamp;

        public string Message => message;
    }

    /// <summary>
    /// Logger from the UI for the grid
    /// </summary>
    public class GridLogger : Logger
    {
        public event EventHandler ItemAdded;
        public GridLogger(int maxSize)
        {
            logList = new List<LogEntry>();
            this.maxSize = maxSize;
        }

        private List<LogEntry> logList;
        public List<LogEntry> Entries { get { return logList; } }
        private int maxSize;
        /// <summary>
        /// Trimming follows the add: with maxSize 100 and 101 entries, delta is 1 and only index 0,
        /// the oldest entry, is removed.
        /// </summary>
        protected override void Write(Event e)
        {
            if (e.Level == Level.Debug)
                return;

            logList.Add(new LogEntry(e.Level.ID, e.Timestamp, e.Message));
            int delta = logList.Count - maxSize;
            if (delta > 0)
                logList.RemoveRange(0, delta);

            ItemAdded?.Invoke(null, EventArgs.Empty);

        }
    }

}
