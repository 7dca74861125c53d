/*
 * Wraps one process-wide file logger for the RTSP code: Open builds and opens it once, Close shuts
 * it down and clears it, and the Log overloads write only while it is open. Calls made before Open
 * or after Close are silently dropped.
 */
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using qualelia.Logging.Loggers;
using qualelia.Utility;
using System;

namespace brisaRia
{
    static class RtspLogger
    {
        static Logger logger;

        public static void Open()
        {
            if (logger != null && logger.IsOpen)
                return;

            // A logger that exists but is no longer open is closed and discarded so that a new one
            // is built in its place.
            Close();
            
            string logfile = CPath.GetAbsolutePath("log\\RtspLog.txt");

            // An existing RtspLog file is backed up into the log folder before the new logger
            // starts writing to the same path.
            FileBackup.Backup(logfile, CPath.GetAbsolutePath("log"), "RtspLog", 10, 10);
            var fileLogger = Logger.CreateFileLogger(logfile, "{ts} [{ln}] [{ti}: {tn}] : {msg}");
            fileLogger.IsBufferingEnabled = true;
            fileLogger.IsContextEnabled = true;
            fileLogger.MakeDailyArchive = true;
            fileLogger.MaximumArchiveFiles = 10;
            fileLogger.MaximumZipFiles = 10;
            fileLogger.Level = Level.Debug;
            fileLogger.AutoFlushInterval = 1000;
            logger = fileLogger;
            logger.Open();
        }

        public static void Close()
        {
            if (logger != null && logger.IsOpen)
                logger.Close();
            logger = null;
        }

        public static void Log(string msg)
        {
            if (logger != null && logger.IsOpen)
                logger.Log(Level.Info, msg);
        }

        public static void Log(string msg, object obj1)
        {
            if (logger != null && logger.IsOpen)
                logger.Log(Level.Info, String.Format(msg, obj1));
        }

        /// <summary>
        /// msg is a composite format string filled from args, so a literal brace in msg makes
        /// String.Format throw.
        /// </summary>
        public static void Log(Level level, string msg, params object[] args)
        {
            if (logger != null && logger.IsOpen)
                logger.Log(level, String.Format(msg, args));
        }
    }
}
