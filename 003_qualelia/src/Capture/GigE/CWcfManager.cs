using System;
using System.ServiceModel;
using System.Xml;
using qualelia.Logging;

namespace qualelia.Capture.GigE
{
    /// <summary>
    /// Exposes the GigE manager (CGigEManager.Instance) on the encoder's port: the control service
    /// (with its validation callback) and the diagnostics service, over net.tcp.
    /// </summary>
    public static class CWcfManager
    {
        public const string ControlServicePath = "qualeliaGigEControlService";
        public const string DiagServicePath = "qualeliaGigEDiagService";

        static readonly object sync = new object();
        static ServiceHost host;

        internal static NetTcpBinding CreateBinding()
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            binding.ReceiveTimeout = TimeSpan.MaxValue;
            binding.SendTimeout = TimeSpan.FromSeconds(60);
            binding.MaxReceivedMessageSize = 1024 * 1024 * 20;
            binding.MaxBufferSize = 1024 * 1024 * 20;
            binding.MaxBufferPoolSize = 1024 * 1024 * 4;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            return binding;
        }

        internal static Uri ServiceUri(string hostName, int port, string path)
        {
            return new Uri(string.Format("net.tcp://{0}:{1}/{2}", hostName, port, path));
        }

        /// <summary>
        /// Opens the services on the port; true when they are open (also when they already were).
        /// </summary>
        public static bool Initialize(int port)
        {
            lock (sync)
            {
                if (host != null)
                    return true;
                ServiceHost newHost = null;
                try
                {
                    CGigEManager manager = CGigEManager.Instance;
                    manager.PortNr = port;
                    // Both services share one listener (one binding) on the port, on every address of
                    // the machine ("localhost" listens on all), where the recording server's clients reach it.
                    NetTcpBinding binding = CreateBinding();
                    newHost = new ServiceHost(manager, new Uri[] { });
                    newHost.AddServiceEndpoint(typeof(IGigEWCFControlService2), binding, ServiceUri("localhost", port, ControlServicePath));
                    newHost.AddServiceEndpoint(typeof(IGigEWCFDiagService), binding, ServiceUri("localhost", port, DiagServicePath));
                    newHost.Open();
                    host = newHost;
                    return true;
                }
                catch (Exception e)
                {
                    qualeliaLogger.LogFormat(Level.Exception, "Error opening the GigE services on port {0}: {1}", port, e.Message);
                    if (newHost != null)
                        newHost.Abort();
                    return false;
                }
            }
        }

        public static void Uninitialize()
        {
            lock (sync)
            {
                if (host == null)
                    return;
                try
                {
                    host.Close(TimeSpan.FromSeconds(5));
                }
                catch (Exception e)
                {
                    qualeliaLogger.DebugFormat("Error closing the GigE services: {0}", e.Message);
                    host.Abort();
                }
                host = null;
            }
        }
    }
}
