/*
 * Typed WCF client for the streaming service on TCP port 14809 of a given host, or of localhost by
 * default. The static constructor builds one NetTcpBinding without security, and every instance
 * reuses it. Service calls go to the channel proxy unchanged. Open starts the channel open
 * asynchronously and waits on openCompleteEvent, which OnOpenCompleted signals, so AbortOpen can
 * release a waiting caller early. Dispose closes or aborts the channel and then disposes that
 * event.
 */
using System;
using System.ServiceModel;
using System.Net.Sockets;
using System.Threading;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Streaming
{
    class CCStreamingClient : ClientBase<ICCStreaming2>, ICCStreaming2, IDisposable
    {
        /// <summary>
        /// Shared by all instances and assigned only in the static constructor.
        /// </summary>
        static NetTcpBinding binding;
        /// <summary>
        /// Composite format whose {0} is replaced by the host passed to the constructor.
        /// </summary>
        static string endpoint;

        static CCStreamingClient()
        {
            // setup the binding
            NetTcpBinding b = new NetTcpBinding(SecurityMode.None, false);
            // Open may take 10 s, close 5 s, and each send or receive 60 s before it times out.
            TimeSpan timeout = TimeSpan.FromSeconds(10);

            b.OpenTimeout = timeout;
            timeout = TimeSpan.FromSeconds(5);
            b.CloseTimeout = timeout;
            timeout = TimeSpan.FromSeconds(60);
            b.ReceiveTimeout = timeout;
            timeout = TimeSpan.FromSeconds(60);
            b.SendTimeout = timeout;
            // A single message is capped at 20 × 1024 × 1024 = 20,971,520 bytes. MaxBufferSize is
            // kept equal to it, as buffered TCP transfer requires.
            b.MaxReceivedMessageSize = 20 * 1024 * 1024;
            b.MaxBufferSize = 20 * 1024 * 1024;
            b.MaxBufferPoolSize = 4 * 1024 * 1024;
            // Raises the XML reader quotas (depth, string and array lengths) to their maximum, so
            // large payloads within the message cap are not rejected by the quotas.
            b.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;

            binding = b;

            endpoint = "net.tcp://{0}:14809/CCStreaming";
        }

        public CCStreamingClient(string address)
            : base(binding, new EndpointAddress(string.Format(endpoint, address)))
        {
            // Open and AbortOpen use this event until Dispose releases it.
            openCompleteEvent = new AutoResetEvent(false);
        }

        public CCStreamingClient()
            : base(binding, new EndpointAddress(string.Format(endpoint, "localhost")))
        {
            openCompleteEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// Close shuts down gracefully but throws on a faulted channel, so a faulted channel is
        /// aborted instead. Any exception from Close falls back to Abort, so the channel is torn
        /// down either way, and only unexpected exceptions are logged.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                #region Free managed resources.
                try
                {
                    if (InnerChannel.State != CommunicationState.Faulted)
                        InnerChannel.Close();
                    else
                        InnerChannel.Abort();
                }
                catch (CommunicationException)
                { // exception handling code
                    InnerChannel.Abort();
                }
                catch (System.TimeoutException)
                {
                    InnerChannel.Abort();
                }
                catch (System.Exception e)
                {
                    InnerChannel.Abort();
                    CCLogger.DebugFormat("Unexpected exception in CCStreamingClient::~CCStreamingClient: {0}", e);
                }
                try
                {
                    // The event is read once into a local so the null test and Dispose act on the
                    // same reference. It is then nulled so AbortOpen and OnOpenCompleted, which
                    // null-check it, skip it.
                    var openEvent = openCompleteEvent;
                    // need to dispose it explicitly. Otherwise GC might call destructor
                    // of AutoResetEvent after the library has been unloaded causing a crash
                    if (openEvent != null)
                    {
                        ((IDisposable)openEvent).Dispose();
                        openCompleteEvent = null;
                    }
                }
                catch (Exception)
                {
                }


                #endregion Free managed resources.
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual event EventHandler Opening;

        /// <summary>
        /// The handler is copied to a local so an unsubscribe between the null test and the call
        /// cannot raise a NullReferenceException. Each raise_ method here uses the same pattern.
        /// </summary>
        protected virtual void raise_Opening(object value0, global::System.EventArgs value1)
        {
            var h0 = this.Opening;
            if (h0 != null)
                h0(value0, value1);
        }

        public virtual event EventHandler Opened;

        protected virtual void raise_Opened(object value0, global::System.EventArgs value1)
        {
            var h0 = this.Opened;
            if (h0 != null)
                h0(value0, value1);
        }

        public virtual event EventHandler Closing;

        protected virtual void raise_Closing(object value0, global::System.EventArgs value1)
        {
            var h0 = this.Closing;
            if (h0 != null)
                h0(value0, value1);
        }

        public virtual event EventHandler Closed;

        protected virtual void raise_Closed(object value0, global::System.EventArgs value1)
        {
            var h0 = this.Closed;
            if (h0 != null)
                h0(value0, value1);
        }

        public virtual event EventHandler Faulted;

        protected virtual void raise_Faulted(object value0, global::System.EventArgs value1)
        {
            var h0 = this.Faulted;
            if (h0 != null)
                h0(value0, value1);
        }

        /// <summary>
        /// Each service method forwards its arguments to the channel proxy. Faults and
        /// communication errors from the call reach the caller unchanged.
        /// </summary>
        public virtual CCStreamingInfo GetCameraStreamInfo(string cameraId)
        {
            return Channel.GetCameraStreamInfo(cameraId);
        }

        public virtual CCLiveStreamInfo StartLiveSession(string cameraId, int destPortNr, StreamMode mode, bool bKeyFrameOnly, string username, string password)
        {
            return Channel.StartLiveSession(cameraId, destPortNr, mode, bKeyFrameOnly, username, password);
        }

        /// <summary>
        /// Same as StartLiveSession, but the credentials arrive bundled in a LoginData object
        /// instead of a separate username and password.
        /// </summary>
        public virtual CCLiveStreamInfo StartLiveSessionV4(string cameraId, int destPortNr, StreamMode mode, bool bKeyFrameOnly, LoginData logindata)
        {
            return Channel.StartLiveSessionV4(cameraId, destPortNr, mode, bKeyFrameOnly, logindata);
        }

        public virtual void KeepSessionAlive(string cameraId, int sessionId, bool bKeyFrameOnly)
        {
            Channel.KeepSessionAlive(cameraId, sessionId, bKeyFrameOnly);
        }

        public virtual void EndSession(string cameraId, int sessionId)
        {
            Channel.EndSession(cameraId, sessionId);
        }

        public virtual bool IsAlternativeLiveStreamReady(string altStreamId)
        {
            return this.Channel.IsAlternativeLiveStreamReady(altStreamId);
        }

        public bool Open(int timeout)
        {
            // timeout is in milliseconds. The wait below adds 2000 ms, so 5000 waits up to 7000
            // ms, which gives the open's own timeout time to fire and signal first.
            var timeoutspan = TimeSpan.FromMilliseconds(timeout);
            
            // start opening in a separate thread...
            var result = ((System.ServiceModel.ICommunicationObject)this).BeginOpen(timeoutspan, OnOpenCompleted, null);
            
            // ... and wait for it to finish 
            openCompleteEvent.WaitOne(timeout + 2000);
            
            // After AbortOpen, Open returns false without calling EndOpen, and OnOpenCompleted
            // finishes the open instead. Without an abort, EndOpen waits for the open if the wait
            // expired unsignaled, and it rethrows any open failure.
            if (bAborted)
                return false;

            // finish opening synchronously (nothing to wait for as openCompleteEvent was signaled)
            ((System.ServiceModel.ICommunicationObject)this).EndOpen(result);
            // Reached only when EndOpen returned without throwing, so the channel is open.
            return true;

        }

        // Abort opening the client by setting an aborted flag and sending a signal to openCompleteEvent
        // openCompleteEvent is signaled when the asynchronous EndOpen() has completed
        // So after AbortOpen() has been called we can be sure that EndOpen()/OnOpenCompleted
        // has completed too before the caller can continue, e.g. by destroying this client.
        // Thus there won't be any asynchronous OnOpenCompleted callbacks into destroyed objects.
        public void AbortOpen()
        {
            // The flag is set before the signal, so a woken Open already sees it and leaves
            // EndOpen to the callback.
            bAborted = true;
            var oce = openCompleteEvent;
            if (oce != null)
                oce.Set();
        }

        /// <summary>
        /// Auto-reset: each Set releases one waiter and then resets itself.
        /// </summary>
        private AutoResetEvent openCompleteEvent;
        private bool bAborted = false;

        private void OnOpenCompleted(IAsyncResult asyncRes)
        {
            // This runs on the completion thread, where no caller could handle an exception.
            // Errors, including an open failure rethrown by EndOpen, are therefore swallowed.
            try
            {
                var oce = openCompleteEvent;
                // first signal availability of a result
                if (oce != null)
                    oce.Set();
                // when aborted, Open() does not finish the opening, so it is finished here
                if (bAborted)
                    ((System.ServiceModel.ICommunicationObject)this).EndOpen(asyncRes);
            }
            catch (Exception)
            {
            }

        }
    }
}
