/*
 * Defines the data contracts the recording server returns or accepts: server and camera status,
 * licence data, diagnose requests, faults, recorded segments, commands, camera types, user rights
 * and validation messages. Run state is read through CCStatus, which hides whether a server
 * reports it in ServerState or in the low byte of ServerStateV4. The IsEqualWith methods of
 * CCStatus, CameraStatus and LicenseInfo compare two snapshots field by field, so a caller holding
 * the last one can tell whether a fresh one differs; their serverCompatible flag adds fields to
 * the comparison. RightId turns a right's bit into a RightKind for grouping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using qualelia.CaptureCAM.Data;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// Run state of the recording server. Pre-V4 servers report it in <see cref="CCStatus.ServerState"/>,
    /// V4 servers in the low byte of <see cref="CCStatus.ServerStateV4"/> (the high byte holds the licence).
    /// Several names are kept for one state, as the callers use them.
    /// </summary>
    [DataContract]
    public enum ServerRunState
    {
        /// <summary>
        /// These seven values are what the state fields hold, and only they carry EnumMember.
        /// </summary>
        [EnumMember] ServerStopped = 0,
        [EnumMember] ServerStarting = 1,
        [EnumMember] ServerRunning = 2,
        [EnumMember] ServerStopping = 3,
        [EnumMember] Error = 4,
        [EnumMember] WaitingForTrigger = 5,
        [EnumMember] TriggerReceived = 6,
        /// <summary>
        /// Aliases share a value with a member above; only EnumMember names form the data contract,
        /// so a value is sent under that name, and ToString of a shared value may return any of its
        /// names, so compare values, not strings.
        /// </summary>
        CCServiceStopped = ServerStopped,
        CCServiceStartPending = ServerStarting,
        CCServiceRunning = ServerRunning,
        CCServiceStopPending = ServerStopping,
        SERVER_STATE_HARDSTOP = ServerStopped,
        SERVER_STATE_ONLINE = ServerRunning,
        Starting = ServerStarting,
        Running = ServerRunning,
        ShuttingDown = ServerStopping,
    }

    /// <summary>Status of the recording server and of its cameras.</summary>
    [DataContract]
    public class CCStatus
    {
        /// <summary>Run state of a pre-V4 server.</summary>
        [DataMember] public int ServerState { get; set; }

        /// <summary>V4 server: run state in the low byte, licence bits in 0xFF00 (0 = no licence).</summary>
        [DataMember] public int ServerStateV4 { get; set; }

        /// <summary>Bit 0: panic mode on.</summary>
        [DataMember] public int ServerMode { get; set; }

        /// <summary>
        /// May be null; IsEqualWith treats two null arrays as equal and one null as different.
        /// </summary>
        [DataMember] public CameraStatus[] Cameras { get; set; }

        public int GetServerStatus(bool v4)
        {
            // For V4 only the low byte counts: ServerStateV4 = 0x0102 gives 2, ServerRunning, and
            // drops the licence bits 0x0100.
            return v4 ? (ServerStateV4 & 0xFF) : ServerState;
        }

        public bool CheckRunStatus(ServerRunState state, bool v4)
        {
            // Compares as ints, so any alias of a state matches, e.g. Running equals
            // ServerRunning.
            return GetServerStatus(v4) == (int)state;
        }

        /// <summary>
        /// v4 picks the field to write, the same field GetServerStatus reads.
        /// </summary>
        public void SetRunStatus(ServerRunState state, bool v4)
        {
            // Keeps the high bits and replaces only the low byte: ServerStateV4 = 0x0105 set to
            // ServerRunning gives (0x0105 & ~0xFF) | 2 = 0x0102, so the licence bits stay.
            if (v4)
                ServerStateV4 = (ServerStateV4 & ~0xFF) | ((int)state & 0xFF);
            else
                ServerState = (int)state;
        }

        /// <summary>True while the capture is not stopped and not in error.</summary>
        public bool IsAlive()
        {
            // Takes no v4 flag and reads both fields; an unset int is 0, ServerStopped, so with
            // one field filled the other adds nothing: ServerState 2 with ServerStateV4 0 gives 2,
            // alive. If both hold states the larger wins: low byte 4 (Error) against ServerState 2
            // gives 4, not alive. Starting, Stopping and the two trigger states count as alive.
            int state = Math.Max(ServerStateV4 & 0xFF, ServerState);
            return state != (int)ServerRunState.ServerStopped && state != (int)ServerRunState.Error;
        }

        public bool IsEqualWith(CCStatus other, bool serverCompatible)
        {
            if (other == null)
                return false;
            // ServerState and ServerMode are always compared; ServerStateV4, which also carries
            // licence bits, only when serverCompatible is true.
            if (ServerState != other.ServerState || ServerMode != other.ServerMode)
                return false;
            if (serverCompatible && ServerStateV4 != other.ServerStateV4)
                return false;
            // Both null is equal, one null is not; past this line both arrays exist.
            if (Cameras == null || other.Cameras == null)
                return Cameras == other.Cameras;
            if (Cameras.Length != other.Cameras.Length)
                return false;
            // Cameras are compared pairwise by index, so the same cameras in another order count
            // as a change.
            for (int i = 0; i < Cameras.Length; i++)
                if (!Cameras[i].IsEqualWith(other.Cameras[i]))
                    return false;
            return true;
        }
    }

    [DataContract]
    public enum CameraState
    {
        /// <summary>
        /// Values after Idle count up by one in declaration order, so inserting a member renumbers
        /// all following ones for any code that stores or casts the int.
        /// </summary>
        [EnumMember] Idle = 0,
        [EnumMember] Starting,
        [EnumMember] Recording,
        [EnumMember] Paused,
        [EnumMember] Stopped,
        [EnumMember] Normal,
        [EnumMember] NoVideo,
        [EnumMember] Checking,
        [EnumMember] Disabled,
        [EnumMember] RecordingDisabled,
        [EnumMember] RecordRequested,
        [EnumMember] RecordError,
        [EnumMember] Unavailable,
        [EnumMember] Cancelled,
        [EnumMember] Disconnected,
        [EnumMember] FailedToInitialize,
        [EnumMember] Failed_ConnectionLost,
        [EnumMember] Failed_NotEnoughStorage,
        [EnumMember] Failed_TooLate,
        [EnumMember] FileError,
        [EnumMember] ConfigError,
        [EnumMember] LicenseNotApplicable,
        [EnumMember] LicenseNotAvailable,
        [EnumMember] LicenseNotConfigured,
        [EnumMember] LoadingIndex,
        [EnumMember] StorageCreatingVideo,
        [EnumMember] StorageInitializeDB,
        [EnumMember] StorageInitialized,
    }

    /// <summary>Status of one camera of the server.</summary>
    [DataContract]
    public class CameraStatus
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public CameraState State { get; set; }
        [DataMember] public string Error { get; set; }
        [DataMember] public VideoFormat Format { get; set; }
        [DataMember] public double ActualFps { get; set; }
        [DataMember] public double ActualBitRate { get; set; }
        /// <summary>Bit 0: PTZ.</summary>
        [DataMember] public int Capabilities { get; set; }
        [DataMember] public int NrSequences { get; set; }
        [DataMember] public long ContinuousBegin { get; set; }
        [DataMember] public long ContinuousEnd { get; set; }
        [DataMember] public long StoredContinuousEnd { get; set; }
        [DataMember] public long ProtectedBegin { get; set; }
        [DataMember] public long ProtectedEnd { get; set; }
        /// <summary>Part of the storage initialised so far, 0 to 1.</summary>
        [DataMember] public float StorageInit { get; set; }
        [DataMember] public ulong StorageSize { get; set; }
        [DataMember] public AltLiveStreamStatus[] AltLiveStreams { get; set; }

        /// <summary>
        /// Only identity, state, error and the continuous and protected ranges are compared; a
        /// change in Format, ActualFps, ActualBitRate, Capabilities, NrSequences,
        /// StoredContinuousEnd, StorageInit, StorageSize or AltLiveStreams alone leaves two
        /// statuses equal.
        /// </summary>
        public bool IsEqualWith(CameraStatus other)
        {
            return other != null && Id == other.Id && Name == other.Name && State == other.State && Error == other.Error
                && ContinuousBegin == other.ContinuousBegin && ContinuousEnd == other.ContinuousEnd
                && ProtectedBegin == other.ProtectedBegin && ProtectedEnd == other.ProtectedEnd;
        }
    }

    /// <summary>Status of one alternative live stream of a camera (Id 1 or 2).</summary>
    [DataContract]
    public class AltLiveStreamStatus
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public CameraState State { get; set; }
        [DataMember] public VideoFormat Format { get; set; }
        [DataMember] public double ActualFps { get; set; }
        [DataMember] public double ActualBitRate { get; set; }
    }

    /// <summary>Remaining licence amounts.</summary>
    [DataContract]
    public class LicenseUsage
    {
        [DataMember] public int RecLeft { get; set; }
        [DataMember] public int VirtLeft { get; set; }
        [DataMember] public int DispLeft { get; set; }
        [DataMember] public int PdaConnInUse { get; set; }
    }

    /// <summary>Licence of the server as the server reports it.</summary>
    [DataContract]
    public class LicenseInfo
    {
        [DataMember] public bool HasServerLicense { get; set; }
        [DataMember] public bool DongleAvailable { get; set; }
        [DataMember] public string SerialNr { get; set; }
        [DataMember] public string HwID { get; set; }
        [DataMember] public string Customer { get; set; }
        [DataMember] public int BuildDays { get; set; }
        [DataMember] public int EupCC { get; set; }
        [DataMember] public int EupState { get; set; }
        [DataMember] public bool EupGraceActive { get; set; }
        [DataMember] public int EupGraceDays { get; set; }
        /// <summary>Non-zero for a full licence: negative expired, positive days left.</summary>
        [DataMember] public int TimeLimit { get; set; }
        [DataMember] public int DemoTimeLimit { get; set; }
        [DataMember] public int Cameras { get; set; }
        [DataMember] public int FrameRate { get; set; }
        [DataMember] public int LiveStreams { get; set; }
        [DataMember] public LicenseUsage LicenseUsage { get; set; }
        /// <summary>
        /// OptionIds and OptionValues are parallel arrays matched by index; the demo pair works the
        /// same way.
        /// </summary>
        [DataMember] public uint[] OptionIds { get; set; }
        [DataMember] public int[] OptionValues { get; set; }
        [DataMember] public uint[] DemoOptionIds { get; set; }
        [DataMember] public int[] DemoOptionValues { get; set; }

        /// <summary>The licence options: id and value.</summary>
        public List<Tuple<uint, int>> GetOptions()
        {
            return Pair(OptionIds, OptionValues);
        }

        /// <summary>The demo options: id and value.</summary>
        public List<Tuple<uint, int>> GetDemoOptions()
        {
            return Pair(DemoOptionIds, DemoOptionValues);
        }

        /// <summary>The value of option <paramref name="id"/>; 0 when it is absent.</summary>
        public static int GetOptionValue(IEnumerable<Tuple<uint, int>> options, uint id)
        {
            // A null list and a missing id both give 0, so an option set to 0 cannot be told from
            // an absent one.
            if (options == null)
                return 0;
            // With a repeated id the first entry wins.
            foreach (var option in options)
                if (option.Item1 == id)
                    return option.Item2;
            return 0;
        }

        /// <summary>
        /// Either array null gives an empty list; otherwise pairs run to the shorter length, so ids
        /// {7, 9, 11} with values {1, 2} give (7, 1) and (9, 2) and drop 11.
        /// </summary>
        private static List<Tuple<uint, int>> Pair(uint[] ids, int[] values)
        {
            var result = new List<Tuple<uint, int>>();
            if (ids != null && values != null)
                for (int i = 0; i < ids.Length && i < values.Length; i++)
                    result.Add(Tuple.Create(ids[i], values[i]));
            return result;
        }

        /// <summary>
        /// LicenseUsage counts are compared only when serverCompatible is true; every other field
        /// is always compared.
        /// </summary>
        public bool IsEqualWith(LicenseInfo other, bool serverCompatible)
        {
            if (other == null)
                return false;
            // Options compare through Tuple equality, id and value in list order, so the same
            // options listed in another order count as different.
            bool equal = HasServerLicense == other.HasServerLicense && DongleAvailable == other.DongleAvailable
                && SerialNr == other.SerialNr && HwID == other.HwID && Customer == other.Customer
                && BuildDays == other.BuildDays && EupCC == other.EupCC && EupState == other.EupState
                && EupGraceActive == other.EupGraceActive && EupGraceDays == other.EupGraceDays
                && TimeLimit == other.TimeLimit && DemoTimeLimit == other.DemoTimeLimit && Cameras == other.Cameras
                && FrameRate == other.FrameRate && LiveStreams == other.LiveStreams
                && GetOptions().SequenceEqual(other.GetOptions()) && GetDemoOptions().SequenceEqual(other.GetDemoOptions());
            if (equal && serverCompatible)
            {
                var a = LicenseUsage;
                var b = other.LicenseUsage;
                // Two null usages are equal, one null is not, otherwise all four counts must
                // match.
                equal = (a == null && b == null) || (a != null && b != null && a.RecLeft == b.RecLeft && a.VirtLeft == b.VirtLeft
                    && a.DispLeft == b.DispLeft && a.PdaConnInUse == b.PdaConnInUse);
            }
            return equal;
        }
    }

    [DataContract]
    public enum CCDiagnoseType
    {
        /// <summary>
        /// Numbered from 0 in declaration order; the value travels in DiagnoseRequest.Type.
        /// </summary>
        [EnumMember] GetCaps = 0,
        [EnumMember] CameraStatistics,
        [EnumMember] DefaultDisplaySettings,
        [EnumMember] ActivateGrace,
        [EnumMember] CleanupStorage_CameraId,
        [EnumMember] NvidiaGraphicsCards,
        [EnumMember] RTSPServerStatus,
        [EnumMember] CC_DIAG_GET_ADAPTERS,
        [EnumMember] CC_DIAG_TIMESYNC,
        [EnumMember] SnmpDiag,
        [EnumMember] SnmpIsRunning,
        [EnumMember] SnmpReset,
        [EnumMember] SnmpObjectInfo,
        [EnumMember] SnmpGenerateMibFiles,
        [EnumMember] StDbgAltEsc,
    }

    /// <summary>One diagnose request; equal requests (type, id, camera, extra) are one key.</summary>
    [DataContract]
    public class DiagnoseRequest
    {
        public DiagnoseRequest()
        {
            // -1 matches the default of the other constructor, so both start with the same
            // RequestId.
            RequestId = -1;
        }

        /// <summary>
        /// CameraId and Extra start null with either constructor.
        /// </summary>
        public DiagnoseRequest(CCDiagnoseType type, int requestId = -1)
        {
            Type = type;
            RequestId = requestId;
        }

        [DataMember] public CCDiagnoseType Type { get; set; }
        [DataMember] public int RequestId { get; set; }
        [DataMember] public string CameraId { get; set; }
        [DataMember] public string Extra { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as DiagnoseRequest;
            // Strings compare with ==, ordinal and case-sensitive; a null CameraId or Extra equals
            // only null, not an empty string.
            return other != null && Type == other.Type && RequestId == other.RequestId && CameraId == other.CameraId && Extra == other.Extra;
        }

        public override int GetHashCode()
        {
            // Null strings hash as empty, so null and empty hash alike though Equals keeps them
            // apart, which hashing allows; equal requests always hash alike. The properties are
            // settable, so a request changed after it was put into a dictionary or hash set is no
            // longer found there.
            return ((int)Type * 397) ^ RequestId ^ (CameraId ?? string.Empty).GetHashCode() ^ (Extra ?? string.Empty).GetHashCode();
        }
    }

    /// <summary>Fault detail of the server's operations.</summary>
    [DataContract]
    public class CCError
    {
        public CCError() { }
        /// <summary>
        /// The message the client reads from FaultException&lt;CCError&gt;.Detail.
        /// </summary>
        public CCError(string message) { ErrorMessage = message; }

        [DataMember] public string ErrorMessage { get; set; }
    }

    /// <summary>One recorded segment of a camera (times are server time codes).</summary>
    [DataContract]
    public class CCSegment
    {
        [DataMember] public long Begin { get; set; }
        [DataMember] public long End { get; set; }
        [DataMember] public int BeginFile { get; set; }
        [DataMember] public int EndFile { get; set; }
        [DataMember] public bool Used { get; set; }
        [DataMember] public bool Protected { get; set; }
        [DataMember] public bool Locked { get; set; }
    }

    /// <summary>Commands of <see cref="ICCCommand.DoCommand"/>.</summary>
    public enum CommandID
    {
        /// <summary>
        /// Not a data contract: the value travels as the int commandId, Protect 0 up to
        /// TurnOffPanicMode 5, so the order must stay fixed.
        /// </summary>
        Protect = 0,
        Unprotect,
        Lock,
        Unlock,
        PanicMode,
        TurnOffPanicMode,
    }

    [DataContract]
    public enum CaptureServiceManagementCommand
    {
        [EnumMember] Start,
        [EnumMember] Stop,
    }

    /// <summary>Camera types; the names the callers use for one type share its value.</summary>
    [DataContract]
    public enum CameraType
    {
        /// <summary>
        /// Values are explicit; 12 is unused, so Composite is 13.
        /// </summary>
        [EnumMember] NONE = 0,
        [EnumMember] Live = 1,
        [EnumMember] Live_H264 = 2,
        [EnumMember] NetworkCam = 3,
        [EnumMember] ONVIFCam = 4,
        [EnumMember] RTSPCam = 5,
        [EnumMember] HMICam = 6,
        [EnumMember] VMVCam = 7,
        [EnumMember] GigeESimple = 8,
        [EnumMember] GigeESimpleSlave = 9,
        [EnumMember] GigeE = 10,
        [EnumMember] GigeM = 11,
        [EnumMember] Composite = 13,
        [EnumMember] VirtualStream = 14,
        [EnumMember] VirtualStreamCopy = 15,
        /// <summary>
        /// Aliases carry no EnumMember, so serialisation writes the EnumMember name of their value;
        /// Enum.Parse still accepts each alias.
        /// </summary>
        None = NONE,
        Unknown = NONE,
        Picolo = Live,
        Ux8 = Live_H264,
        Axis = NetworkCam,
        NetworkAxis = NetworkCam,
        ONVIF = ONVIFCam,
        Onvif = ONVIFCam,
        NetworkOnvif = ONVIFCam,
        Rtsp = RTSPCam,
        NetworkRtsp = RTSPCam,
        HMI = HMICam,
        MachineVision = VMVCam,
        Cebus = GigeESimple,
        CebusSlave = GigeESimpleSlave,
        GigeCvb = GigeE,
        Gige = GigeM,
        GigE = GigeM,
    }

    [DataContract]
    public enum RightKind
    {
        /// <summary>
        /// General is 0 and is what GetRightKind returns for any value it does not list.
        /// </summary>
        [EnumMember] General,
        [EnumMember] ApplyAllCams,
        [EnumMember] View,
        [EnumMember] Trigger,
        [EnumMember] SysConfig,
        // the permissions grid's name for the rights granted or denied for all cameras at once (true/false values)
        Full = ApplyAllCams,
    }

    /// <summary>Rights of a user (bit values; the player asks 65536 for export and 1048576 for PTZ, the
    /// Manager 0x01000000 security, 0x02000000 camera and 0x04000000 live priority configuration).</summary>
    public static class RightId
    {
        /// <summary>
        /// Each constant is one distinct bit, from bit 14 (0x4000) up to bit 26 (0x04000000).
        /// </summary>
        public const uint Trigger_Panic = 0x00004000;
        public const uint Video_Live = 0x00008000;
        public const uint Trigger_Export = 0x00010000;
        public const uint Video_Recorded = 0x00020000;
        public const uint Site_Protected = 0x00040000;
        public const uint Site_Locked = 0x00080000;
        public const uint Control_PTZ = 0x00100000;
        public const uint Stream_Mainstream = 0x00200000;
        public const uint Trigger_AcceptProtect = 0x00400000;
        public const uint Trigger_AcceptLock = 0x00800000;
        public const uint Admin_PushSecurityConfig = 0x01000000;
        public const uint Admin_PushCamConfig = 0x02000000;
        public const uint Admin_PushLivePriorities = 0x04000000;

        /// <summary>Every right above.</summary>
        public static readonly uint[] All =
        {
            Trigger_Panic, Video_Live, Trigger_Export, Video_Recorded, Site_Protected, Site_Locked, Control_PTZ,
            Stream_Mainstream, Trigger_AcceptProtect, Trigger_AcceptLock, Admin_PushSecurityConfig,
            Admin_PushCamConfig, Admin_PushLivePriorities
        };

        public static RightKind GetRightKind(uint rightId)
        {
            // Matches exact values only: a combined mask such as Video_Live | Video_Recorded
            // (0x00028000) matches no case and gives General, as does 0.
            switch (rightId)
            {
                case Video_Live:
                case Video_Recorded:
                case Site_Protected:
                case Site_Locked:
                case Stream_Mainstream:
                    return RightKind.View;
                case Trigger_Export:
                case Trigger_AcceptProtect:
                case Trigger_AcceptLock:
                case Control_PTZ:
                    return RightKind.Trigger;
                case Trigger_Panic:
                    // Trigger_Panic alone maps to ApplyAllCams.
                    return RightKind.ApplyAllCams;
                case Admin_PushSecurityConfig:
                case Admin_PushCamConfig:
                case Admin_PushLivePriorities:
                    return RightKind.SysConfig;
                default:
                    return RightKind.General;
            }
        }
    }

    /// <summary>One right of a user and the cameras it applies to.</summary>
    [DataContract]
    public class CCUserCamerasRights
    {
        /// <summary>
        /// Nested, so code outside names it CCUserCamerasRights.CameraRightsApply.
        /// </summary>
        [DataContract]
        public enum CameraRightsApply
        {
            /// <summary>
            /// None is 0, the value of a new right before CamRightAppliesTo is set.
            /// </summary>
            [EnumMember] None,
            [EnumMember] All,
            [EnumMember] Selected,
            AllCameras = All,
            CertainCameras = Selected,
        }

        public CCUserCamerasRights() { }

        public CCUserCamerasRights(CCUserCamerasRights other)
        {
            RightID = other.RightID;
            CamRightAppliesTo = other.CamRightAppliesTo;
            // Copies the list, so editing the copy's cameras leaves the original unchanged; a null
            // list stays null rather than becoming empty.
            AllowedCamerasList = other.AllowedCamerasList == null ? null : new List<string>(other.AllowedCamerasList);
        }

        [DataMember] public uint RightID { get; set; }
        [DataMember] public CameraRightsApply CamRightAppliesTo { get; set; }
        [DataMember] public List<string> AllowedCamerasList { get; set; }
    }

    [DataContract]
    public enum ValidationMessageType
    {
        [EnumMember] Info,
        [EnumMember] Warning,
        [EnumMember] Error,
        [EnumMember] ValidationWarning,
        [EnumMember] ValidationError,
        [EnumMember] AutoCorrect,
        [EnumMember] Set,
        [EnumMember] VM,
        [EnumMember] NewCamica,
        [EnumMember] CameraError,
        [EnumMember] RTSPServer,
        [EnumMember] VM_WARNING,
        [EnumMember] VM_ERROR,
        [EnumMember] VM_PROGRESS,
    }

    /// <summary>A message of the server while it validates or applies a configuration.</summary>
    [DataContract]
    public class ValidationMessage
    {
        public ValidationMessage() { }
        public ValidationMessage(ValidationMessageType type, string message) { MessageType = type; Message = message; }

        [DataMember] public ValidationMessageType MessageType { get; set; }
        [DataMember] public string Message { get; set; }
        /// <summary>Messages of one subtree (same ParentSubTreeId and SubTreeId) nest by Level.</summary>
        [DataMember] public int SubTreeId { get; set; }
        [DataMember] public int ParentSubTreeId { get; set; }
        [DataMember] public int Level { get; set; }
        /// <summary>Token of a progress message (VM_PROGRESS).</summary>
        [DataMember] public string Token { get; set; }
    }

    /// <summary>Answer to opening a configuration session.</summary>
    [DataContract]
    public class CCConfigSessionData
    {
        /// <summary>
        /// SessionId is the Guid that operations of ICCManagement and ICCUserManagement take.
        /// </summary>
        [DataMember] public bool IsSuccess { get; set; }
        [DataMember] public Guid SessionId { get; set; }
        [DataMember] public string Message { get; set; }
    }

    /// <summary>Answer of a user management operation; User is the user's XML.</summary>
    [DataContract]
    public class CUserOperationResult
    {
        [DataMember] public bool Successful { get; set; }
        [DataMember] public string Message { get; set; }
        [DataMember] public string User { get; set; }
    }

    /// <summary>A domain group mapped to users of the server.</summary>
    [DataContract]
    public class MappedAdGroup
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Domain { get; set; }
        [DataMember] public string SID { get; set; }
    }
}
