/*
 * Exports a named Windows event log on the local machine to a backup file through Advapi32 calls:
 * open the log, pick a file extension by OS version, build the target path, back up, then close.
 * The return value reports success, with the file path and an error code (0 on success) in out
 * parameters.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;

using qualelia.Logging;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Utility
{
	public static class EventLogHelper
	{
		#region winAPI
		[DllImport("Advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		static extern IntPtr OpenEventLog(string UNCServerName, string sourceName);

		[DllImport("Advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]    
		static extern bool BackupEventLog(IntPtr eventLog, string backupFileName);

		[DllImport("Advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool CloseEventLog(IntPtr eventLog);
		#endregion

		/// <summary>
		/// Returned as errorcode when an exception is caught, so it can be told apart from a Win32
		/// error code.
		/// </summary>
		public const int ExceptionErrorCode = -99;

		public static bool ExportEventLogLocal(string eventLogSourceName, string path, out string backupFileName, out int errorcode)
		{
			try
			{
				// A null server name targets the local computer.
				IntPtr log = OpenEventLog(null, eventLogSourceName);
				if (log == IntPtr.Zero)
				{
					backupFileName = null;
					errorcode = Marshal.GetLastWin32Error();
					return false;
				}

				// Major version 6 and above (Vista onward) gets the newer evtx format, while XP
				// (5.1) gets evt.
				string ext = Environment.OSVersion.Version.Major > 5 ? "evtx" : "evt";

				try
				{
					backupFileName = Path.Combine(path, string.Format("{0}.{1}", eventLogSourceName, ext));
				}
				catch (Exception)
				{
					// Fallback when the given path cannot be combined: the source name is stripped
					// of invalid filename characters and placed under temp.
					backupFileName = CPath.GetAbsolutePath(string.Format(@"temp\{0}.{1}", CPath.RemoveInvalidFilenameChars(eventLogSourceName), ext));
				}
				if (!BackupEventLog(log, backupFileName))
				{
					// The error is read before CloseEventLog, which could overwrite the last-error
					// value.
					errorcode = Marshal.GetLastWin32Error();
					CloseEventLog(log);
					backupFileName = null;
					return false;
				}

				CloseEventLog(log);
				errorcode = 0;
				return true;
			}
			catch (Exception excep)
			{
				Logging.HandleSilent(excep, "EventLogHelper ExportEventLog, logName {0}", eventLogSourceName);
				backupFileName = null;
				errorcode = ExceptionErrorCode;
				return false;
			}
		}
	}
}
