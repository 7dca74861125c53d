using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Services
{
    public class StatusChangedEventArgs : EventArgs
    {
        public CCServiceStatus NewState { get; private set; }
        public CCServiceStatus OldState { get; private set; }
        public bool AccessDenied { get; private set; }

        public StatusChangedEventArgs(CCServiceStatus newState, CCServiceStatus oldState, bool accessDenied)
        {
            NewState = newState;
            OldState = oldState;
            AccessDenied = accessDenied;
        }
    }

    /// <summary>
    /// Watches the state of the recording server's service on a host. The state is taken from the
    /// server's diagnostics service: a server that answers runs, one that refuses the caller denies
    /// access, one that does not answer is stopped. Starting and stopping go through the server's
    /// management service (ManageCaptureService), not through this class.
    /// </summary>
    public class CCServiceController : BaseBindingObject
    {
        private const int StatusPollIntervalInMSec = 1000;

        private static readonly List<CCServiceController> cache = new List<CCServiceController>();

        private readonly string host;
        private readonly ManualResetEvent evLoaded = new ManualResetEvent(false);
        private readonly ManualResetEvent evStop = new ManualResetEvent(false);
        private Thread monitorThread;
        private string logonUser;

        public CCServiceStatus State { get; private set; }

        public bool AccessDenied { get; private set; }

        public bool IsLoadingServices
        {
            get { return !evLoaded.WaitOne(0); }
        }

        public WaitHandle IsLoadingWaitHandle
        {
            get { return evLoaded; }
        }

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        private CCServiceController(string host)
        {
            this.host = host;
            State = CCServiceStatus.StatusNotAvailable;
        }

        public static CCServiceController CreateServiceController(string host)
        {
            var controller = new CCServiceController(host);
            lock (cache)
                cache.Add(controller);
            return controller;
        }

        /// <summary>The user the service state is asked for.</summary>
        public void CreateLogonUser(string username, string domain, string pwd)
        {
            logonUser = string.IsNullOrEmpty(domain) ? username : domain + "\\" + username;
            RaisePropertyChanged("CurrentLoggedInUser");
        }

        /// <summary>The user the state is asked for, or the given text when that user has no access.</summary>
        public string GetCurrentLoggedInUserForServiceControl(string accessDeniedText)
        {
            if (AccessDenied)
                return accessDeniedText;
            return logonUser ?? (Environment.UserDomainName + "\\" + Environment.UserName);
        }

        public void StartStatusMonitor()
        {
            monitorThread = new Thread(MonitorStatus) { IsBackground = true, Name = "CCServiceController " + host };
            monitorThread.Start();
        }

        private void MonitorStatus()
        {
            do
            {
                bool accessDenied;
                CCServiceStatus newState = QueryState(out accessDenied);
                CCServiceStatus oldState = State;
                bool changed = newState != oldState || accessDenied != AccessDenied || IsLoadingServices;
                State = newState;
                AccessDenied = accessDenied;
                evLoaded.Set();
                var handler = StatusChanged;
                if (changed && handler != null)
                    handler(this, new StatusChangedEventArgs(newState, oldState, accessDenied));
            }
            while (!evStop.WaitOne(StatusPollIntervalInMSec));
        }

        private CCServiceStatus QueryState(out bool accessDenied)
        {
            accessDenied = false;
            CCDiagnosticsClient client = null;
            try
            {
                client = new CCDiagnosticsClient(host);
                client.GetStatus();
                return CCServiceStatus.Running;
            }
            catch (System.ServiceModel.Security.SecurityAccessDeniedException)
            {
                accessDenied = true;
                return CCServiceStatus.AccessDenied;
            }
            catch (Exception ex)
            {
                if (ex is CommunicationException || ex is TimeoutException || ex is System.Net.Sockets.SocketException)
                    return CCServiceStatus.Stopped;
                Logging.HandleSilent(ex, "CCServiceController QueryState {0}", host);
                return CCServiceStatus.NotFound;
            }
            finally
            {
                if (client != null)
                    client.SafeClose();
            }
        }

        /// <summary>Stops the monitor; returns false when it is still blocked in a call to the server.</summary>
        private bool Stop(int timeoutInMSec)
        {
            evStop.Set();
            Thread thread = monitorThread;
            return thread == null || thread.Join(timeoutInMSec);
        }

        public override void Dispose()
        {
            Stop(0);
            lock (cache)
                cache.Remove(this);
        }

        /// <summary>
        /// Stops every monitor still running; true when one of them does not end in time, so the
        /// process has to be ended at once.
        /// </summary>
        public static bool KillCache()
        {
            CCServiceController[] controllers;
            lock (cache)
            {
                controllers = cache.ToArray();
                cache.Clear();
            }
            bool blocked = false;
            foreach (var controller in controllers)
                blocked |= !controller.Stop(500);
            return blocked;
        }
    }
}
