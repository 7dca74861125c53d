using System;
using System.Runtime.Remoting;
using System.Security.Permissions;
using System.Xml;
using System.ServiceModel;
using qualelia.Logging;

namespace qualelia.Capture.GigE
{
    /// <summary>
    /// Manages the control WCF channel in the grabber
    /// </summary>
    public class GrabberWcfManager : IDisposable
    {
        /// <summary>
        /// Set only after the host opened, so Initialize is idempotent and Uninitialize closes only
        /// a host that was opened.
        /// </summary>
        private bool bLoaded;
        private ServiceHost wcfControlHost;

        public GrabberWcfManager()
        {
            bLoaded = false;
            wcfControlHost = null;
        }

        private void Release()
        {
            Uninitialize();
        }

        /// <summary>
        /// Initializes the control WCF services
        /// </summary>
        /// <param name="procId">The id used to identify the communication endpoint. For our purpose will be the MAC address.</param>
        /// <param name="context"> Grabber core managment </param>
		/// <returns>True if the service host was opened</returns>
        public bool Initialize(ulong procId, object context)
        {            
            ServiceHost host = null;
            Exception ex = null;

            // A second call while loaded returns true without touching the existing host.
            if (bLoaded)
            {
                return true;
            }

            try
            {
                // The URI is built from procId; the grabber wrapper builds its client address
                // from the same format and the camera's MAC id, so both sides must use the same
                // value.
                host = ExposeService
                ( 
                    GrabberCoreToProcessParams.GetControlServiceURI(procId),
                    typeof(IGrabberCoreToProcessWCF),
                    context);

                /// store to prevent GC
                wcfControlHost = host;
                host.Open();

                bLoaded = true;
                return true;
            }
            catch (Exception e)
            {
                ex = e;
                qualeliaLogger.DebugFormat("Error initializing WCF: {0}", ex.ToString());
            }
            // On failure bLoaded stays false, so a later call tries again from scratch.
            return false;
        }

        /// <summary>
        /// Closes the WCF channel on which the management object is exposed
        /// </summary>
        public void Uninitialize()
        {
            if (bLoaded)
            {
                // CloseService aborts rather than closes, so in-flight calls are cut off.
                CloseService(this.wcfControlHost, "GrabberC2PControlWCF");
                bLoaded = false;
            }
        }

        private static NetTcpBinding CreateNamedPipeBinding()
        {
            // No transport security; the channel is local (127.0.0.1).
            var binding = new NetTcpBinding(SecurityMode.None);

            binding.ReceiveTimeout = TimeSpan.FromSeconds(60);
            binding.SendTimeout = TimeSpan.FromSeconds(60);
            // 1024 * 1024 * 20 = 20,971,520 bytes, the largest message accepted. The client
            // binding uses the same limits so replies are not rejected.
            binding.MaxReceivedMessageSize = 1024 * 1024 * 20;
            binding.MaxBufferSize = 1024 * 1024 * 20;
            binding.MaxBufferPoolSize = 1024 * 1024 * 4;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            // Only one client connection to the grabber at a time.
            binding.MaxConnections = 1;
            return binding;
        }

        //EXPOSES the ws services on the specified URI
        private static ServiceHost ExposeService(string uri, Type interfaceType, object classInstance)
        {
            var binding = CreateNamedPipeBinding();

            // The given object is hosted as a singleton instance. There are no base addresses, so
            // the endpoint needs the absolute URI.
            var host = new ServiceHost(classInstance, new Uri[] {});
            host.AddServiceEndpoint(interfaceType, binding, new Uri(uri));

            return host;
        }

        private static void CloseService(ServiceHost host, string name)
        {
            if (host != null)
            {
                try
                {
                    // Abort is skipped for an already closed host. Errors are only logged, so
                    // shutdown never throws from here.
                    if (host.State != CommunicationState.Closed)
                    {
                        host.Abort();
                    }
                }
                catch (Exception e)
                {
                    qualeliaLogger.DebugFormat("Error closing {0} host: {1}", name, e.ToString());
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                this.Release();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
