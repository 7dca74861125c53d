/*
 * Starts the WinForms client and tears it down again. When started with a /restart:<pid> switch it
 * first waits for that earlier process to end. It then hooks the exception handlers, opens the
 * file log, creates a hidden base window on the main thread, loads the language, cameras and skin,
 * and runs MainForm. When the message loop ends, or an unhandled exception gives up, CloseApp
 * releases everything in a fixed order. If DoRestart set bRestart, CloseApp then starts a new
 * instance, passing this process id so that instance waits for this one to exit.
 */
using DevExpress.LookAndFeel;

using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Services;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Utility.Forms;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.ViewModel.LiveView;
using qualelia.CaptureCAM.ViewModel.LiveView.Channel;
using qualelia.Logging;
using qualelia.Logging.Loggers;
using qualelia.Utility;
using qualelia.View.Utility;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace qualelia.CaptureCAM
{
	static class Program
	{
		#region Member Data

		/// <summary>
		/// Set only by DoRestart and read by CloseApp after teardown to decide whether Restart
		/// launches a new instance.
		/// </summary>
		private static bool bRestart = false;
		/// <summary>
		/// Created on the main thread before the message loop, so InvokeRequired on it tells
		/// whether a caller is on that thread; ForceOnUiThread and IsOnUiThread depend on it.
		/// </summary>
		static BaseWindow _wnd = null; // The current base Window

		private const string DefaultExceptionErrorMsg = "Unexpected error occured. The application will quit.";

		static MainForm frmMain;
		#endregion

		#region Miscellaneous functions

		/// <summary>
		/// Used by CloseApp to end the process at once with exit code 0 when
		/// CCServiceController.KillCache returns true.
		/// </summary>
		[DllImport("kernel32.dll")]
		static extern bool TerminateProcess(IntPtr hProcess, uint uExitCode);

		[DllImport("kernel32.dll")]
		static extern IntPtr GetCurrentProcess();

		#endregion
		/// <summary>
		/// Der Haupteinstiegspunkt für die Anwendung.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// True only when a previous instance named by /restart is still running after the
			// wait, in which case this start is abandoned.
			if (CheckRestart(args))
				return;

			// SetUnhandledExceptionMode throws once any window exists, so this must stay before
			// InitBaseWindow and MainForm.
			HookupExceptionEvents();

			StartLogger();
            // Must run on this thread before anything calls Program.Base, IsOnUiThread or
            // ForceOnUiThread.
            InitBaseWindow();
            SwitchBoard.Load(args);
            // The stored user language is applied only when the command line did not already set
            // one.
            if(!SwitchBoard.LanguageSetBySwitchBoard)
                CCLanguage.LoadUserLanguage();
			CamLoader.LoadCaptureCAM();

            // Ribbon look and Qualelia colors are applied only when the default skin could be set,
            // since they build on it.
            if (FormSkinManager.ApplyDefaultLookAndFeel(FormSkinManager.Skins.QualeliaBlue))
			{
				FormSkinManager.ApplyRibbonLookAndFeel();
				FormSkinManager.ApplyQualeliaColors();
			}

            frmMain = new MainForm();

            // MainForm sees messages before dispatch; CloseApp removes it again.
            Application.AddMessageFilter(frmMain);

            Application.Run(frmMain);

			// Reached when the main form closes, including the close requested by DoRestart.
			CloseApp();
		}

		/// <summary>
		/// Called with null after a normal exit and with -1 from the exception handlers. A non-null
		/// code ends the process through Environment.Exit, unless KillCache returns true, which
		/// ends it earlier with code 0.
		/// </summary>
		private static void CloseApp(int? errorcode = null)
		{
			Application.RemoveMessageFilter(frmMain);
			CamViewManager.Clear();
			CamLoader.UnloadCaptureCAM();
			StopLogger();
			if (_wnd != null)
			{
				_wnd.Dispose();
				_wnd = null;
			}

			FormSkinManager.CleanupBitmaps();
            //velveNor onvif device cache
            ViewModel.ServerConfig.CameraConfig.OnvifSource.CloseDiscoveryWorker();

            DuplexClientFactory.Dispose();

		    // A progress thread is killed only if one was created.
		    ProgressThread th = null;
		    if (ProgressThread.TryGetInstance(out th))
		    {
		        th.Kill();
		    }

			// The new process is started after teardown and waits for this process id in its
			// CheckRestart before it starts its own startup.
			if (bRestart)
				Restart();

            // TerminateProcess skips the rest, so any errorcode is dropped and the exit code is 0.
            if (CCServiceController.KillCache())
			{
				TerminateProcess(GetCurrentProcess(), 0);
				return;
			}

		    if (errorcode != null)
		    {
		        Environment.Exit(errorcode.Value);
		    }
		}

		/// <summary>
		/// Closing the main form makes Application.Run return, and Main's CloseApp then calls
		/// Restart because of the flag.
		/// </summary>
		public static void DoRestart()
		{
			bRestart = true;
			frmMain.Close();
		}

		/// <summary>
		/// Rebuilds the command line with this process id first. For example, pid 4242 with old
		/// arguments "/lang:de x" gives "/restart:4242 x". Index 0, the executable path, is
		/// skipped. Any failure to start is swallowed, so the app simply exits without restarting.
		/// </summary>
		private static void Restart()
		{
			try
			{
				ProcessStartInfo procInfo = new ProcessStartInfo(Application.ExecutablePath);

				StringBuilder sb = new StringBuilder();
				sb.Append("/restart:" + Process.GetCurrentProcess().Id.ToString());
				string[] oldArgs = Environment.GetCommandLineArgs();
				for (int i = 1; i < oldArgs.Length; i++)
				{
					// Earlier /restart switches are dropped so only the new pid is passed, and
					// /lang is dropped so a language from the old command line is not carried
					// over.
					if (!oldArgs[i].StartsWith("/restart", StringComparison.OrdinalIgnoreCase) &&
						!oldArgs[i].StartsWith("/lang", StringComparison.OrdinalIgnoreCase))
						sb.Append(" " + oldArgs[i]);
				}

				procInfo.Arguments = sb.ToString();
				// Mono's shell execute does not run a program (it looks for the desktop's opener); started directly it runs
				procInfo.UseShellExecute = false;

				Process.Start(procInfo);
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Only the first /RESTART:&lt;pid&gt; switch counts: "/restart:4242" gives "4242" after
		/// the 9-character prefix. The old process is polled up to 100 times at 100 ms, about 10
		/// seconds. If it is already gone, GetProcessById throws, the exception is caught, and
		/// startup continues.
		/// </summary>
		static bool CheckRestart(string[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				string arg = args[i].ToUpper();
				int procID;
				if (arg.StartsWith("/RESTART:", StringComparison.OrdinalIgnoreCase) && int.TryParse(arg.Substring(9), out procID))
				{
					try
					{
						// Mono's WaitForExit returns at once for a process that is not its child; HasExited is read
						Process old = Process.GetProcessById(procID);
						for (int wait = 0; wait < 100 && !old.HasExited; wait++)
							Thread.Sleep(100);
						if (!old.HasExited)
							return true;
					}
					catch (Exception)
					{ }
					return false;
				}
			}
			return false;
		}

		static void HookupExceptionEvents()
		{
			AppDomain.CurrentDomain.UnhandledException +=
				new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

			Application.ThreadException +=
				new ThreadExceptionEventHandler(Application_ThreadException);

			//Let app mesages continue to be handled by application and catch exceptions in MessageLoop
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
		}

		/// <summary>
		/// Logs the exception, then shows a dialog only while no DialogForm is open. On a
		/// non-terminating exception, a true result from ShowUnhandledException returns and keeps
		/// the app running. In every other case it waits for open dialogs to close and shuts down
		/// with code -1.
		/// </summary>
		static void CurrentDomain_UnhandledException(object sender,
			UnhandledExceptionEventArgs e)
		{
			if (e.ExceptionObject is Exception)
				qualeliaLogger.LogFormat
				(
					Level.Exception,
					"Unhandled exception occurred: {0}",
					e.ExceptionObject.ToString()
				);
			else
				qualeliaLogger.LogFormat
				(
					Level.Exception,
					"Unhandled unmanaged exception occurred: {0}",
					e.ExceptionObject != null
					? e.ExceptionObject.ToString()
					: "NULL"
				);

			//only show something when there is only one dialog form shown
			if (DialogForm.RefCount <= 0)
			{
				if (e.IsTerminating)
				{
					try
					{
						DialogForm.ShowException(Program.Base,
							Resources.ErrorMsg_Unhandled_NoRetry,
							e.ExceptionObject as Exception,
							"Program CurrentDomain_UnhandledException"
							);
					}
					catch (Exception ex)
					{
						qualeliaLogger.LogFormat
						(
							Level.Exception,
							"Unhandled unmanaged exception occurred: {0}",
							ex.Message
						);
					}
				}
				else
				{
					try
					{
						if (DialogForm.ShowUnhandledException(Program.Base,
							Resources.ErrorMsg_Unhandled,
							e.ExceptionObject as Exception,
							"Program CurrentDomain_UnhandledException"
							)
							) //Return and possibly recover from error
							return;
					}
					catch (Exception ex)
					{
						qualeliaLogger.LogFormat
						(
							Level.Exception,
							"Unhandled unmanaged exception occurred: {0}",
							ex.Message
						);
					}
				}

			}

			// Polls every 500 ms until every open DialogForm is closed, so teardown does not run
			// under a visible dialog.
			while (DialogForm.RefCount > 0)
				Thread.Sleep(500);

			CloseApp(-1);
		}

		/// <summary>
		/// Receives exceptions caught in the UI message loop because of CatchException mode. A true
		/// result from the dialog keeps the app running; false or a failing dialog shuts down with
		/// code -1.
		/// </summary>
		static void Application_ThreadException(object sender,
			ThreadExceptionEventArgs e)
		{
			string errmsg = Resources.ErrorMsg_Unhandled;
			try
			{
				if (DialogForm.ShowUnhandledException(Program.Base,
					errmsg,
					e.Exception,
					"Unhandled GUI thread exception occurred: {0}",
					e.Exception != null
					? e.Exception.ToString()
					: "NULL")
					) //Return and possibly recover from error
					return;
			}
			catch (Exception ex)
			{
				qualeliaLogger.LogFormat
				(
					Level.Exception,
					"Unhandled unmanaged exception occurred: {0}",
					ex.Message
				);
			}

			CloseApp(-1);
		}

		#region Logger Support
		/// <summary>
		/// Instantiate the logger.
		/// </summary>
		static void StartLogger()
		{
			// Any failure while building the logger leaves this null, and the null is still
			// assigned below.
			FileLogger fileLogger = null;
			try
			{
				string path = ClientPath.GetAbsolutePath("log");

				string logPath = path + @"\garreNixCamManagerLog.txt";
				// Keeps up to 10 backups of earlier logs under the garreNixCamManagerLog
				// name before the current file is opened again.
				FileBackup.Backup(logPath, path, "garreNixCamManagerLog", 10);

				// Each line carries a timestamp, level, thread id and name, and the message.
				fileLogger = Logger.CreateFileLogger(logPath, "{ts} [{ln}] [{ti}: {tn}] : {msg}");
				fileLogger.IsBufferingEnabled = true;
				fileLogger.IsContextEnabled = true;
				fileLogger.AutoFlushInterval = 1000;
				fileLogger.BufferSize = 1000;
				fileLogger.Level = Level.All;

			    Utility.Logging.SetMaximumFileSize(fileLogger);
			}
			catch (Exception e)
			{ }

			// The logger is published before Open; if Open throws, it is reset to null.
			qualeliaLogger.Logger = fileLogger;

			try
			{
				if (qualeliaLogger.Logger != null)
					qualeliaLogger.Logger.Open();
			}
			catch (Exception e)
			{
				qualeliaLogger.Logger = null;
			}

			// The OS version and client version are logged before anything else.
			qualeliaLogger.Log(Level.Debug, Environment.OSVersion.ToString());
			qualeliaLogger.Log(Level.Debug, "garreNix Manager v" + CaptureCamVersion.GetVersion());
		}
		static void StopLogger()
		{
			if (qualeliaLogger.Logger != null)
				qualeliaLogger.Logger.Close();
		}



		#endregion

		private static void InitBaseWindow()
		{
            _wnd = new BaseWindow();
        }

		/// <summary>
		/// Returns true when the base window is missing or being disposed, so callers then run code
		/// directly on their own thread.
		/// </summary>
		public static bool IsOnUiThread ()
		{
			if (_wnd == null || _wnd.IsDisposed || _wnd.Disposing)
				return true;
			else
				return !_wnd.InvokeRequired;
		}

        /// <summary>
        /// Runs the delegate directly when already on the UI thread, otherwise through a blocking
        /// Invoke on the base window. It returns defaultValue when there is no delegate or usable
        /// window, and on any exception, which is logged.
        /// </summary>
        public static object ForceOnUiThread<T>(Delegate method, T defaultValue, params object[] args)
        {
            try
            {
                if (method == null || _wnd == null || _wnd.IsDisposed || _wnd.Disposing)
                    return defaultValue;

				if (_wnd.InvokeRequired == false)
					return method.DynamicInvoke(args);
				else
					return _wnd.Invoke(method, args);
			}
            catch (Exception e)
            {
                qualeliaLogger.Log(e, "Program ForceOnUiThread");
                return defaultValue;
            }
        }

        /// <summary>
        /// The window that can be called on the Main UI thread.
        /// </summary>
        public static BaseWindow Base { get { return _wnd; } }
    }

    /// <summary>
    /// The base form of the application.
    /// </summary>
    class BaseWindow : Form
    {
        /// <summary>
        /// Forcing the handle here lets Invoke and InvokeRequired work even though this form is
        /// never shown.
        /// </summary>
        public BaseWindow()
        {
            this.CreateHandle();
        }
    }
	class CaptureCamVersion
	{
		static string ccVersion;
		public static string GetVersion()
		{
			if (!string.IsNullOrEmpty(ccVersion))
				return ccVersion;

			ccVersion = typeof(MainForm).Assembly.GetName().Version.ToString(3);
			return ccVersion;
		}
	}
}
