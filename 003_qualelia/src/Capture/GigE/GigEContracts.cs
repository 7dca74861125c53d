using System;
using System.Collections.Generic;
using System.ServiceModel;
using qualelia.CaptureCAM;

namespace qualelia.Capture.GigE
{
    /// <summary>
    /// A GigE SDK manager (eBUS, CVB, MIL) and the GigE manager in front of them.
    /// </summary>
    public interface IGigEManager
    {
        ManagerStatus Status { get; }
        int[] GigESDKVersion { get; }
        event EventHandler<CGigEStatusEventArgs> GigEStatusChanged;
        event EventHandler GigEFatalError;
        bool IsMILLoaded();
        MILLoadReply LoadMILAsync();
        MILLoadReply UnloadMIL(bool bAsync);
        GigEValidationReply Validate(CGigECamSourceConfig gigEConfig, Int32 commId);
        bool StartAcquisition(int id);
        bool StopAcquisition(int id);
        GigEStats GetGigEStats(int deviceNr);
        void ResetGigEStats(int deviceNr);
        List<GigECamera> GetGigECams();
        List<Tuple<Int32, GigEStats>> GetAllGigECameras();
        bool IsDiscovering { get; }
        void Discover();
    }

    /// <summary>
    /// The GigE manager's control service (validation reports through the duplex callback).
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IWCFValidationCallback))]
    public interface IGigEWCFControlService2
    {
        [OperationContract] GigEValidationReply Validate(CGigECamSourceConfig gigEConfig, Int32 commId);
        [OperationContract] bool StartAcquisition(int id);
        [OperationContract] bool StopAcquisition(int id);
        [OperationContract] bool IsMILLoaded();
        [OperationContract] MILLoadReply LoadMILAsync();
        [OperationContract] MILLoadReply UnloadMIL(bool bAsync);
        [OperationContract] GigEStats GetGigEStats(int deviceNr);
        [OperationContract] void ResetGigEStats(int deviceNr);
        [OperationContract] int GetDiagnosticsPort();
        [OperationContract] FlirAx5MeasurementData GetFlirAx5MeasurementData(int digitizerId);
        [OperationContract] void Ping();
    }

    /// <summary>
    /// The GigE manager's diagnostics service (camera lists for the configuration screens).
    /// </summary>
    [ServiceContract]
    public interface IGigEWCFDiagService
    {
        [OperationContract] List<GigECamera> GetGigECams();
        [OperationContract] List<Tuple<Int32, GigEStats>> GetAllGigECameras();
        [OperationContract] void Ping();
    }

    /// <summary>
    /// The control service a grabber process offers to the grabber manager that started it.
    /// </summary>
    [ServiceContract]
    public interface IGrabberCoreToProcessWCF
    {
        [OperationContract] void Ping();
        [OperationContract] void Initialize(GigEStats device);
        [OperationContract] GrabberValidationResult Validate(CGigECamSourceConfig camConfig, int commId);
        [OperationContract] bool Start();
        [OperationContract] bool Stop();
        [OperationContract] int GetStatus();
        [OperationContract] void Close();
        [OperationContract] GigEStats GetGigEStats();
        [OperationContract] void ResetGigEStats();
    }
}
