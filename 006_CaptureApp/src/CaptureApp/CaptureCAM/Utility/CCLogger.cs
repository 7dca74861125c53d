/*
 * Wraps one static file logger for the process. Open builds the log path once: a per-user
 * application data folder or a caller-given folder, plus the executable name and an optional
 * sanitised layout name. It then calls FileBackup.Backup, configures and opens the logger and
 * writes a version line. Log and the format helpers write only while that logger is open and drop
 * messages otherwise. Close closes and clears it, so a later Open can start a new file.
 */
using System;
using System.Linq;
using System.Text;
using qualelia.Logging;
using qualelia.Logging.Loggers;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using qualelia.Utility;

namespace qualelia.CaptureCAM.Utility
{
	public class CCLogger
	{
		public static bool LogExtraDebugInfo = false;
		private static Logger logger = null;
		private static string logFilename = null;

		/// <summary>
		/// open the log file
		/// </summary>
		public static void Open(string logPath, string layoutFileName)
		{
			// Later calls do nothing while a logger exists, so the first path and name stay in use
			// until Close.
			if (logger == null)
			{
				string exeName = Process.GetCurrentProcess().MainModule.FileName;
				exeName = Path.GetFileNameWithoutExtension(exeName);
				string logpath;
				// Major version 6 or higher selects the local application data folder, otherwise
				// the roaming one.
				if(Environment.OSVersion.Version.Major >= 6)//VISTA
					logpath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				else
					logpath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				logpath = Path.Combine(logpath, "qualelia\\garreNix\\Log\\");

				// A non-empty logPath replaces the default folder entirely; the default subfolder
				// is not appended to it.
				if (!String.IsNullOrEmpty(logPath))
					logpath = logPath;

				string logName = null;
				if (!String.IsNullOrEmpty(layoutFileName))
				{
					char[] invalidPathChars = Path.GetInvalidPathChars();
					char[] invalidFileChars = Path.GetInvalidFileNameChars();
					StringBuilder sb = new StringBuilder();
					// Drops every character that is invalid in a path or a file name, so "a/b:c"
					// becomes "abc" in the log name.
					for (int i = 0; i < layoutFileName.Length; i++)
					{
						char c = layoutFileName[i];
						if (Array.IndexOf(invalidPathChars, c) == -1 && Array.IndexOf(invalidFileChars, c) == -1)
							sb.Append(c);
					}
					// If combining still fails, the log falls back to the plain executable name.
					try
					{
						logFilename = Path.Combine(logpath, exeName + "_" + sb.ToString() + ".txt");
						logName = exeName + "_" + sb.ToString();
					}
					catch (Exception)
					{
						logFilename = Path.Combine(logpath, exeName + ".txt");
						logName = exeName;
					}
				}
				else
				{
					logFilename = Path.Combine(logpath, exeName + ".txt");
					logName = exeName;
				}

				FileBackup.Backup(logFilename, logpath, logName, 10);
				FileLogger tempLogger = Logger.CreateFileLogger(logFilename, "{ts} [{ln}] [{ti}: {tn}] : {msg}");
				tempLogger.IsBufferingEnabled = true;
				tempLogger.IsContextEnabled = true;
				tempLogger.MakeDailyArchive = true;
				tempLogger.MaximumArchiveFiles = 10;
				tempLogger.AutoFlushInterval = 1000;
                // A pointer size of 8 bytes means a 64-bit process; the tag goes into the daily
                // header and the first log line.
                bool bWin64 = IntPtr.Size == 8;
                string attribute = bWin64 ? " (64-bit)" : " (32-bit)";
				tempLogger.DailyString = "garreNix player v" + CaptureCAMVersion.GetPlayerVersion() + attribute + "\r\n";
				tempLogger.Level = Level.Debug;
				Logging.SetMaximumFileSize((FileLogger)tempLogger);
				logger = tempLogger;
				logger.Open();
                attribute = bWin64 ? " (64-bit)" : " (32-bit)";
				logger.Log(Level.Debug, "garreNix player v" + CaptureCAMVersion.GetPlayerVersion() + attribute);
			}
		}
		public static void Open(string logPath)
		{
			Open(logPath, null);
		}

		/// <summary>
		/// close the log file
		/// </summary>
		public static void Close()
		{
			// A logger that exists but is not open is left in place, so Open keeps doing nothing.
			if (logger != null && logger.IsOpen)
			{
				logger.Close();
				logger = null;
			}
		}

        /// <summary>
        /// log a message
        /// </summary>
        /// <param name="msg">the message</param>
        public static void Log(Level level, string msg)
        {
            if (logger != null && logger.IsOpen)
                logger.Log(level, msg);
        }
        /// <summary>
        /// The message is formatted before Log checks whether the logger is open, so a bad format
        /// string throws even when nothing is logged.
        /// </summary>
        public static void LogFormat(Level level, string msg, params object[] args)
        {
            Log(level, string.Format(msg, args));
        }
        public static void LogFormat(Level level, string msg, object obj1, object obj2, object obj3, object obj4, object obj5)
        {
            Log(level, string.Format(msg, new object[] { obj1, obj2, obj3, obj4, obj5 }));
        }
        public static void LogFormat(Level level, string msg, object obj1, object obj2, object obj3, object obj4)
        {
            Log(level, string.Format(msg, new object[] { obj1, obj2, obj3, obj4 }));
        }
        public static void LogFormat(Level level, string msg, object obj1, object obj2, object obj3)
        {
            Log(level, string.Format(msg, obj1, obj2, obj3));
        }
        public static void LogFormat(Level level, string msg, object obj1, object obj2)
        {
            Log(level, string.Format(msg, obj1, obj2));
        }
        public static void LogFormat(Level level, string msg, object obj1)
        {
            Log(level, string.Format(msg, obj1));
        }
        public static void DebugFormat(string msg, params object[] args)
        {
            Log(Level.Debug, string.Format(msg, args));
        }
        public static void DebugFormat(string msg, object obj1, object obj2, object obj3, object obj4, object obj5)
        {
            Log(Level.Debug, string.Format(msg, new object[] { obj1, obj2, obj3, obj4, obj5 }));
        }
        public static void DebugFormat(string msg, object obj1, object obj2, object obj3, object obj4)
        {
            Log(Level.Debug, string.Format(msg, new object[] { obj1, obj2, obj3, obj4 }));
        }
        public static void DebugFormat(string msg, object obj1, object obj2, object obj3)
        {
            Log(Level.Debug, string.Format(msg, obj1, obj2, obj3));
        }
        public static void DebugFormat(string msg, object obj1, object obj2)
        {
            Log(Level.Debug, string.Format(msg, obj1, obj2));
        }
        public static void DebugFormat(string msg, object obj1)
        {
            Log(Level.Debug, string.Format(msg, obj1));
        }
        public static void DebugFormat(string msg)
        {
            Log(Level.Debug, msg);
        }
		#region Public methods
        /// <summary>
        /// Keeps the last path chosen by Open, also after Close; null before the first Open.
        /// </summary>
        public static string CurrentLogFile
        {
            get { return logFilename; }
        }
		#endregion
	}
}
