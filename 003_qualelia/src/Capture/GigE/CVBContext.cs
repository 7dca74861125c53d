/*
 * Hosts a CVB GigE grabber inside a WinForms ApplicationContext and exposes it to another process
 * over WCF. The constructor starts file logging and registers this instance with a
 * GrabberWcfManager. Remote calls then create a CCVBGrabber for a device, validate and initialize
 * it against a camera config, and start or stop it. The grabber pushes status codes through
 * StatusChanged, which are kept for GetStatus. Close ends the message loop, and disposal tears
 * down WCF, then the grabber, then logging.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ServiceModel;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using qualelia.Logging.Loggers;
using qualelia.Utility;


namespace qualelia.Capture.GigE
{
	/// <summary>
	/// A single instance serves every call, one call at a time, and calls are dispatched through
	/// the captured synchronization context.
	/// </summary>
	[ServiceBehavior(UseSynchronizationContext = true,
	InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
	public class CVBContext : ApplicationContext, IGrabberCoreToProcessWCF
	{
		private ulong id;
		private string logPrefix;
		
		private CCVBGrabber grabber;
		/// <summary>
		/// Holds the last status pushed by the grabber, or Error if WCF or the device failed to
		/// come up.
		/// </summary>
		private GrabberProcessStatus status;
		private GrabberWcfManager wcfManager;

        public CVBContext(ulong macId)
		{
            bool initialized = false;
            try
            {
                Form form = new Form();
                form.Dispose();
                grabber = null;
                status = GrabberProcessStatus.Stopped;
                id = macId;
                // With macId 5, the prefix is "garreNixEncoder_5", which names the log file and
                // its backups.
                logPrefix = String.Format("garreNixEncoder_{0}", macId);
                StartLogging();
                qualeliaLogger.LogFormat(Level.Info, "garreNix Encoder CVB Grabber Process {0:X8}", id);
                wcfManager = new GrabberWcfManager();
                if (wcfManager.Initialize(id, this))
                {
                    initialized = true;
                }
                else
                {
                    qualeliaLogger.Log(Level.Exception, Localizer.GetString("WCFFailed"));
                    status = GrabberProcessStatus.Error;
                    // A WCF failure still counts as initialized, so the context stays alive with
                    // status Error. Only an exception escaping the try reaches base.Dispose in the
                    // finally.
                    initialized = true;
                }
            }
            finally
            {
                if(!initialized) base.Dispose(true);
            }
			
		}

		//
		// WCF Methods
		//
		
		public virtual void Ping() {}
		
		/// <summary>
		/// Must run before any other grabber call, since those methods dereference grabber without
		/// a null check. Calling it again unhooks and disposes the previous grabber first, so it
		/// does not leak or raise stale events.
		/// </summary>
		public virtual void Initialize(GigEStats device) 
		{
			if(grabber != null)
			{
				grabber.StatusChanged -= OnStatusChanged;
				grabber.Dispose();
			}
			grabber = new CCVBGrabber(device);
			grabber.StatusChanged += OnStatusChanged;
			if (!grabber.Available)
				status = GrabberProcessStatus.Error;
		}
		
		/// <summary>
		/// Runs grabber validation, then grabber initialization, and stops at the first failure.
		/// The attempt counter is reset only when both succeed. Every path returns the given config
		/// in the result.
		/// </summary>
		public virtual GrabberValidationResult Validate(CGigECamSourceConfig camConfig, int commId)
		{
			//sets the ValidationResult as well as status of this instance of CVBGrabber
			GrabberValidationResult finalResult = new GrabberValidationResult();
			
			grabber.CommunicationID = commId; 
			
			try
			{
				if(!grabber.Validate(camConfig, finalResult))
				{
					string message = String.Format("CVB grabber <<{0}>> validation failed: {1}", grabber.MAC, grabber.ValidationError);
                    // Logs only when LogValidationAttempt returns true. The attempt count is
                    // appended only when it is nonzero.
                    if(CGigEManager.LogValidationAttempt(message, finalResult, false))
						qualeliaLogger.DebugFormat(message + (CGigEManager.ValidationAttempts==0 ? "" : String.Format(" (Attempts: {0})", CGigEManager.ValidationAttempts)));
					finalResult.Success = false;
					finalResult.Config = camConfig;
					return finalResult;
				}
				
				if(!grabber.Initialize(camConfig, finalResult))
				{
					string message = String.Format("CVB grabber <<{0}>> initialization failed: {1}", grabber.MAC, grabber.ValidationError);
                    if(CGigEManager.LogValidationAttempt(message, finalResult, false))
						qualeliaLogger.DebugFormat(message + (CGigEManager.ValidationAttempts==0 ? "" : String.Format(" (Attempts: {0})", CGigEManager.ValidationAttempts)));
					finalResult.Success = false;
					finalResult.Config = camConfig;
					return finalResult;
				}
				
				CGigEManager.ResetValidationAttempts();
                finalResult.Success = true;
			}
			catch(Exception e)
			{
				if(CGigEManager.LogValidationAttempt(String.Format(Localizer.GetString("GigE_Error_Validation"), e.Message), finalResult))
					qualeliaLogger.Log(e);
				finalResult.Success = false;
			}
			finalResult.Config = camConfig;
			return finalResult;
		}
		
		public virtual bool Start()
		{
			string message = null;
			message = String.Empty;
			// The message filled in by the grabber is not returned to the caller, only the success
			// flag.
			return grabber.Start(ref message);
		}

		public virtual bool Stop()
		{
			grabber.Stop();
			return true;
		}
		
		public virtual int GetStatus()
		{
			return (int)status;
		}
		
		public virtual void Close()
		{
			// Ends this context's message loop, which lets the hosting Run call return.
			this.ExitThreadCore();
		}
		
		public virtual GigEStats GetGigEStats()
		{
			return grabber.GetGigEStats();
		}

		public virtual void ResetGigEStats()
		{
			grabber.ResetGigEStats();
		}
		
		//
		// Other methods
		//
		
		private void StartLogging()
		{
			string logpath = ClientPath.GetAbsolutePath("Log");
			String fileName = Path.Combine(logpath, logPrefix + ".txt");
			
			try
			{
                // A failed backup is ignored, so logging still starts.
                FileBackup.Backup(fileName, logpath, logPrefix, 10, 20);
			}
			catch(Exception)
			{
			}

			FileLogger logger = null;
			try
			{
                logger = Logger.CreateFileLogger(fileName, "{ts} [{ln}][{ti}:{tn}] {msg}");
                logger.DailyString = String.Format("garreNix Encoder CVB Grabber v{0} process\r\n", AppInfo.GetVersion());

                logger.IsBufferingEnabled = true;
                logger.AutoFlushInterval = 1000;
                logger.IsContextEnabled = true;
                logger.Level = Level.Debug;
			}
			catch(Exception)
			{
				logger = null;
			}
            // Null here leaves the process running without a file log.
            qualeliaLogger.Logger = logger;

            try
            {
                if (qualeliaLogger.Logger != null)
                    qualeliaLogger.Logger.Open();
            }
            catch(Exception)
            {
                // An open failure also disables logging, rather than keeping an unopened logger.
                qualeliaLogger.Logger = null;
            }
		}
		
		private void StopLogging()
		{
			if(qualeliaLogger.Logger != null)
			{
				qualeliaLogger.Logger.Close();
				qualeliaLogger.Logger = null;
			}
        }
		
		/// <summary>
		/// WCF is shut down before the grabber is disposed, and logging is stopped last so teardown
		/// can still log.
		/// </summary>
		private void CleanUp()
		{
			GrabberWcfManager mgr = wcfManager;
			if (mgr != null)
			{
				mgr.Uninitialize();
				wcfManager = null;
			}
			if (grabber != null)
			{
				grabber.StatusChanged -= OnStatusChanged;
				grabber.Dispose();
				grabber = null;
			}
			StopLogging();
		}

        
        private void OnStatusChanged(int status)
		{
			// The int received from the grabber is stored as the enum, and GetStatus casts it back
			// to int.
			this.status = (GrabberProcessStatus) status;
        }
        
		/// <summary>
		/// CleanUp runs on both paths, and base.Dispose sits in finally so the base runs even when
		/// CleanUp throws.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				try
				{
					CleanUp();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
                try
				{
					CleanUp();
				}
				finally
				{
					base.Dispose(false);
				}
            }
        }
    }
}
