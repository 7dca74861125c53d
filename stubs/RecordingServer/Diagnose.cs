// Stands in for the recording server: its SNMP agent (011's QualeliaSnmp, hosted as the SNMP example
// hosts it, by the SNMP settings of the configuration applied) and the diagnose answers of the SNMP,
// RTSP server and time synchronisation pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using qualelia.CaptureCAM;
using RenviMex;

namespace RecordingServer
{
    /// <summary>The server's SNMP agent; it runs while the configuration's SNMP settings enable it.</summary>
    public class SnmpAgent : IDisposable
    {
        private readonly object sync = new object();
        private readonly IPAddress address;
        private QualeliaSnmp snmp;
        private int portNr;
        private string error;

        public SnmpAgent(string address)
        {
            this.address = IPAddress.Parse(address);
        }

        /// <summary>Starts the agent on the configured port, community and v3 user, or stops it.</summary>
        public void Apply(SNMPConfig config)
        {
            lock (sync)
            {
                Dispose();
                if (config == null || !config.Enabled)
                    return;
                portNr = config.PortNr;
                var agent = new QualeliaSnmp(QualeliaSnmpProductId.GarreNix);
                agent.EndPointsToListen = new List<IPEndPoint> { new IPEndPoint(address, config.PortNr) };
                agent.SetSecurityForV1AndV2(new List<string> { config.CommunityString });
                SnmpV3UserConfig user = config.V3_User;
                if (user != null && !string.IsNullOrEmpty(user.Username))
                    agent.SetSecurityForV3(new List<QualeliaSnmpUserAccount> { new QualeliaSnmpUserAccount(user.Username, user.Password,
                        (RenviMex.QualeliaSnmpAuthenticationAlgorithm)user.AuthAlgorithm, user.EncryptionKey, (RenviMex.QualeliaSnmpEncryptionAlgorithm)user.EncrAlgorithm) });
                agent.LicensingIsValidRequested += (sender, e) => e.Value = false;
                try
                {
                    if (agent.Start())
                        snmp = agent;
                    else
                        error = "The SNMP agent could not listen on port " + config.PortNr;
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                if (snmp == null)
                    agent.Dispose();
            }
        }

        /// <summary>The answer to an SNMP diagnose request (null: none).</summary>
        public object Diagnose(DiagnoseRequest request)
        {
            lock (sync)
            {
                switch (request.Type)
                {
                    case CCDiagnoseType.SnmpIsRunning:
                        return snmp != null ? "Running" : string.Empty;
                    case CCDiagnoseType.SnmpDiag:
                        return new CCSnmpDiag
                        {
                            IsRunning = snmp != null, PortNr = portNr, ErrorMsg = error, EngineID = snmp?.EngineId,
                            Clients = snmp == null ? null : snmp.GetClients().Select(c => new CCSnmpDiagClient
                                { Address = c.Address, Version = (int)c.Version, MessageCount = c.MessageCount, LastMessageReceived = c.LastMessageReceived }).ToList(),
                        };
                    case CCDiagnoseType.SnmpObjectInfo:
                        return snmp?.GetObjectInfo(new QualeliaSnmpOid(request.Extra), true);
                    case CCDiagnoseType.SnmpReset:
                        snmp?.ClearClients();
                        return null;
                    case CCDiagnoseType.SnmpGenerateMibFiles:
                        if (snmp == null)
                            return new CCSnmpMibFiles { Error = "The SNMP agent is not running" };
                        var generator = new QualeliaSnmpMibGenerator(snmp);
                        generator.Generate();
                        string folder = Path.Combine(Path.GetTempPath(), "RecordingServerMibs");
                        generator.SaveToFile(folder);
                        return new CCSnmpMibFiles { Files = new List<string> { Path.Combine(folder, generator.GeneralMibFilename), Path.Combine(folder, generator.ProductMibFilename) } };
                    default:
                        return null;
                }
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                snmp?.Dispose();
                snmp = null;
                error = null;
            }
        }
    }

    public partial class RecordingService
    {
        /// <summary>
        /// Answers of the SNMP, RTSP server and time synchronisation pages: the SNMP agent's, the RTSP
        /// server's state (this server runs none), the network adapters and the time synchronisation
        /// (no PTP source here).
        /// </summary>
        private object Diagnose(DiagnoseRequest request)
        {
            switch (request.Type)
            {
                case CCDiagnoseType.RTSPServerStatus:
                    RtspServerConfig rtsp;
                    lock (state.Lock)
                        rtsp = state.Configuration.RtspServerConfig ?? new RtspServerConfig();
                    return new RTSPServerDiag { Status = rtsp.Enabled ? RTSPStatus.NotRunning : RTSPStatus.Disabled, PortNr = rtsp.PortNr };
                case CCDiagnoseType.CC_DIAG_GET_ADAPTERS:
                    var adapters = new NdisAdaptersList();
                    foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        adapters.Names.Add(adapter.Name);
                        adapters.NdisNames.Add(adapter.Id);
                    }
                    return adapters;
                case CCDiagnoseType.CC_DIAG_TIMESYNC:
                    return new TimeSyncInfo();
                default:
                    return state.Snmp.Diagnose(request);
            }
        }
    }
}
