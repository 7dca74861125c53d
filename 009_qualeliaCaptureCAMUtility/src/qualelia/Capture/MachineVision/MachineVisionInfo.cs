using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using qualelia.CaptureCAM;

namespace qualelia.Capture.MachineVision
{
    /// <summary>Where a machine vision host serves its info service ({0} host, {1} port).</summary>
    public static class MVisionWCFParams
    {
        public const string InfoURI = "net.tcp://{0}:{1}/MVisionInfo";
    }

    [DataContract]
    public enum MVGeneralStatus
    {
        [EnumMember] Invalid,
        [EnumMember] Unloaded,
        [EnumMember] Loading,
        [EnumMember] Unloading,
        [EnumMember] Loaded,
        [EnumMember] Error
    }

    /// <summary>A video output of a machine vision program: the stream it sends on VideoPort.</summary>
    [DataContract]
    public class MVVideoOutModuleInfo
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public ushort ModuleNr { get; set; }
        [DataMember] public int Width { get; set; }
        [DataMember] public int Height { get; set; }
        [DataMember] public double Framerate { get; set; }
        [DataMember] public int GOPSize { get; set; }
        [DataMember] public int VideoPort { get; set; }
    }

    /// <summary>A program of a machine vision host; offline programs process the recordings of a master camera.</summary>
    [DataContract]
    public class MVProgramInfo
    {
        public MVProgramInfo()
        {
            VideoOutputModules = new List<MVVideoOutModuleInfo>();
        }

        [DataMember] public string Name { get; set; }
        [DataMember] public uint ProgramId { get; set; }
        [DataMember] public bool OfflineProcessing { get; set; }
        [DataMember] public string OfflineMasterServer { get; set; }
        [DataMember] public string OfflineMasterId { get; set; }
        [DataMember] public List<MVVideoOutModuleInfo> VideoOutputModules { get; set; }
    }

    /// <summary>A machine vision host: name, version, state and its programs.</summary>
    [DataContract]
    public class MVInfo
    {
        public MVInfo()
        {
            HalconPrograms = new List<MVProgramInfo>();
        }

        [DataMember] public string Hostname { get; set; }
        [DataMember] public Version Version { get; set; }
        [DataMember] public MVGeneralStatus Status { get; set; }
        [DataMember] public List<MVProgramInfo> HalconPrograms { get; set; }
    }

    /// <summary>The info service of a machine vision host (found by WS-Discovery).</summary>
    [ServiceContract(Namespace = "http://qualelia.Capture.MachineVision")]
    public interface IMVisionWCFInfoService
    {
        [OperationContract]
        MVInfo GetAllHalconProgramsInfo();
    }

    /// <summary>Client of the info service of a machine vision host.</summary>
    public class CMachineVisionInfoClient : ClientBase<IMVisionWCFInfoService>, IMVisionWCFInfoService
    {
        public CMachineVisionInfoClient(EndpointAddress address)
            : base(CCServiceEndpoints.CreateBinding(), address)
        {
        }

        public MVInfo GetAllHalconProgramsInfo()
        {
            return Channel.GetAllHalconProgramsInfo();
        }
    }
}
