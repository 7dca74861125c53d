/*
 * Holds two WCF clients that use CWcfManager's binding and address scheme, so their settings match
 * the services it opens. GigEClient is a duplex client of the control service on 127.0.0.1. It
 * takes its port from the registry, or the default, and passes validation callbacks through the
 * InstanceContext. Its constructor opens the channel and pings it, turning any failure into
 * ChannelIsOpen being false instead of an exception. GigEDiagClient reaches the diagnostics
 * service on any host and port. Both forward each call straight to Channel.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Win32;
using qualelia.CaptureCAM;

namespace qualelia.Capture.GigE
{
    /// <summary>
    /// Client of the local encoder's GigE control service (port from the encoder's registry
    /// setting, 9868 when unset); ChannelIsOpen tells whether the encoder answered.
    /// </summary>
    public class GigEClient : DuplexClientBase<IGigEWCFControlService2>, IGigEWCFControlService2, IDisposable
    {
        /// <summary>
        /// Looked up under the current user; the port is its PortNr value.
        /// </summary>
        const string PortKey = @"Software\qualelia\garreNix-CAM\qualeliaCapEncoder";
        const int DefaultPort = 9868;

        bool channelIsOpen;

        public GigEClient(IWCFValidationCallback callback)
            : this(callback, LocalPort())
        {
        }

        public GigEClient(IWCFValidationCallback callback, int port)
            : base(new InstanceContext(callback), CWcfManager.CreateBinding(), new EndpointAddress(CWcfManager.ServiceUri("127.0.0.1", port, CWcfManager.ControlServicePath)))
        {
            // Open and Ping must both succeed for the flag to be set; callers test ChannelIsOpen
            // instead of catching.
            try
            {
                Open();
                Channel.Ping();
                channelIsOpen = true;
            }
            catch (Exception)
            {
                channelIsOpen = false;
            }
        }

        static int LocalPort()
        {
            try
            {
                // A missing key, a missing value or one that won't convert all give DefaultPort; a
                // PortNr of "9900" gives 9900.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(PortKey, false))
                {
                    object value = key == null ? null : key.GetValue("PortNr");
                    if (value != null)
                        return Convert.ToInt32(value);
                }
            }
            catch (Exception) { }
            return DefaultPort;
        }

        /// <summary>
        /// Also false once the channel leaves the Opened state, even after a successful
        /// constructor.
        /// </summary>
        public bool ChannelIsOpen { get { return channelIsOpen && State == CommunicationState.Opened; } }

        /// <summary>
        /// These forwarders have no try, so communication exceptions reach the caller.
        /// </summary>
        public GigEValidationReply Validate(CGigECamSourceConfig gigEConfig, int commId) { return Channel.Validate(gigEConfig, commId); }
        public bool StartAcquisition(int id) { return Channel.StartAcquisition(id); }
        public bool StopAcquisition(int id) { return Channel.StopAcquisition(id); }
        public bool IsMILLoaded() { return Channel.IsMILLoaded(); }
        public MILLoadReply LoadMILAsync() { return Channel.LoadMILAsync(); }
        public MILLoadReply UnloadMIL(bool bAsync) { return Channel.UnloadMIL(bAsync); }
        public GigEStats GetGigEStats(int deviceNr) { return Channel.GetGigEStats(deviceNr); }
        public void ResetGigEStats(int deviceNr) { Channel.ResetGigEStats(deviceNr); }
        public int GetDiagnosticsPort() { return Channel.GetDiagnosticsPort(); }
        public FlirAx5MeasurementData GetFlirAx5MeasurementData(int digitizerId) { return Channel.GetFlirAx5MeasurementData(digitizerId); }
        public void Ping() { Channel.Ping(); }

        /// <summary>
        /// Drops the session. (Under Mono a graceful close of a duplex net.tcp session waits for
        /// the whole send timeout, so the session is aborted.)
        /// </summary>
        public void Dispose()
        {
            Abort();
        }
    }

    /// <summary>
    /// Client of an encoder's GigE diagnostics service on the given host and port.
    /// </summary>
    public class GigEDiagClient : ClientBase<IGigEWCFDiagService>, IGigEWCFDiagService
    {
        public GigEDiagClient(string serverName, int port)
            : base(CWcfManager.CreateBinding(), new EndpointAddress(CWcfManager.ServiceUri(serverName, port, CWcfManager.DiagServicePath)))
        {
        }

        public List<GigECamera> GetGigECams() { return Channel.GetGigECams(); }
        public List<Tuple<int, GigEStats>> GetAllGigECameras() { return Channel.GetAllGigECameras(); }
        public void Ping() { Channel.Ping(); }
    }
}
