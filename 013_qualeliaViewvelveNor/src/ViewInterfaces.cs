// The viewer's own interfaces and small types that came without their files (qualelia.View.velveNor):
// the player behind a camera tile, the previews of the export dialog, the receivers of server
// diagnostics, the commands the Manager sends the view. Written from their callers in 005, 013, 014.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.CaptureCAM;
using qualelia.Client.View;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// Commands the host sends a camera view; all three names switch every camera live (true) or
    /// toggle live/replay (false).
    /// </summary>
    public enum ICamView3Commands
    {
        LiveAll,
        SwitchAllLive = LiveAll,
        ForceLiveAll = LiveAll,
    }

    /// <summary>
    /// The camera view as the Manager drives it.
    /// </summary>
    public interface ICamView3 : ICamView2
    {
        void SetLogin(string server, LoginData logindata);
        void RemoveCams(string[] ids);
        void SetLoginChangeHandleState(bool bHandleLogin);
        object ExecuteCommand(ICamView3Commands cmd, object args);
    }

    /// <summary>
    /// A camera tile as the view hands it out.
    /// </summary>
    public interface ICamControl
    {
        bool ForceCamAsMaster { get; }
    }

    /// <summary>
    /// Receives what the diagnostics of a server report.
    /// </summary>
    public interface ICamDiagnosticsMonitor
    {
        bool ForceUpdate { get; set; }
        bool MonitorCameraStatus { get; }
        bool MonitorCameraStatusOnly { get; }
        bool MonitorCameraStatistics { get; }
        bool MonitorLicense { get; }
        bool MonitorClientsInfo { get; }
        string CameraIdToMonitor { get; }
        void UpdateStatus(string servername, CCStatus status);
        void UpdateCameraStatus(string servername, CameraStatus camerastatus, bool detailsOnly);
        void SetLicenseInfo(string servername, LicenseInfo licenseInfo);
        void SetClientsInfo(string servername, List<ClientConnectionInfo> clientsInfo);
        void ConnectionLost(string servername);
        List<DiagnoseRequest> GetCameraStatisticsRequests();
        void UpdateCameraStatistics(List<byte[]> diagnostics);
    }

    /// <summary>
    /// A player that shows the recorded segments of its camera.
    /// </summary>
    public interface IVideoSegmentMonitor
    {
        string Server { get; }
        string CameraId { get; }
        void UpdateVideoSegments(CCSegment[] segments);
    }

    /// <summary>
    /// A small still preview of a camera (export dialog).
    /// </summary>
    internal interface IMiniCamControl : IDisposable
    {
        event EventHandler<CamStateChangedEventArgs> StatusChanged;
        bool NetworkFailure { get; }
        Control VideoControl { get; }
        Control Parent { set; }
        void SetGotoTimeCode(DateTime timeCode);
        void GetMinMax(out DateTime min, out DateTime max);
    }

    internal delegate void CamChangeEventHandler(CamControl sender);

    internal delegate void CamPlayerModeChangedHandler(CamControl sender, bool isLive);

    /// <summary>
    /// The player behind a camera tile.
    /// </summary>
    internal interface ICamPlayer : IDisposable
    {
        event EventHandler<CamStateChangedEventArgs> StateChanged;
        event EventHandler<CCCommandChangedEventArgs> CommandChanged;
        event EventHandler VideoSegmentsChanged;
        event EventHandler<CCLoginEventArgs> LoginChanged;
        event MouseEventHandler MouseUp;
        event MouseEventHandler MouseDown;
        event MouseEventHandler MouseMove;
        event MouseEventHandler MouseDoubleClick;
        event EventHandler RedrawOverlay;
        event KeyEventHandler KeyDown;
        event KeyEventHandler KeyUp;
        event EventHandler OnPtzSupportChanged;
        event EventHandler EosReached;
        event EventHandler VideoFormatChanged;
        event EventHandler SpeedChanged;
        event EventHandler KeyFramesOnlyChanged;
        bool VideoVisible { get; }
        Rectangle Bounds { get; }
        int ImageWidth { get; }
        int ImageHeight { get; }
        bool VideoOk { get; }
        double Contrast { get; set; }
        double Brightness { get; set; }
        double Saturation { get; set; }
        double Hue { get; set; }
        bool IsImageAdjustmentSupported { get; }
        int Rotation { get; set; }
        bool Flip { get; set; }
        bool MouseCapture { get; set; }
        DateTime CurrentTime { get; }
        string Server { get; }
        bool ServerVersionIsV4 { get; }
        string CameraId { get; }
        string UserName { get; }
        string Password { get; }
        Rectangle ZoomRect { get; }
        bool KeyFramesOnly { get; set; }
        bool IsSelected { get; set; }
        TimeSpan FrameDuration { get; }
        StreamMode LiveStreamMode { get; set; }
        bool IsLiveMode { get; }
        bool IsReplayMode { get; }
        bool RecordingMode { get; }
        bool Freeze { get; set; }
        Control PlayerControl { get; }
        bool IsSynchronizationMaster { get; }
        bool CanBeSynchronizationMaster { get; }
        CCPlayerLiveStream LiveStreamSelection { get; set; }
        int CurrentLiveStream { get; }
        CCLiveStreamData[] LiveStreams { get; }
        void SetCamInfo(string channelId, string serverName, string cameraId, string cameraName, string username, string password, bool bSetToLive);
        void SetCamInfo(string channelId, string serverName, string cameraId, string cameraName, LoginData logindata, bool bSetToLive);
        void DoResize(Rectangle arRect);
        void ChangeSpeed(double speed);
        bool IsExportAllowed();
        void ExportToImage(string destFileName);
        Graphics BeginPaintOverlay();
        void EndPaintOverlay(Graphics g, bool bCompose);
        void DisableOverlay();
        DateTime ConvertTimeCode(long timeCode);
        LineData GetVideoSegments();
        void UpdateVideoSegments();
        void SetLogin(string userName, string password);
        void SetLogin(LoginData logindata);
        void SetZoom(ZoomData zoomData);
        ZoomData GetZoom();
        DateTime GetMaxValidReplayTime();
        void NextImage();
        void PrevImage();
        void GoLive();
        void GoLiveOffset(DateTime liveTime, double replaySpeed, TimeSpan offset);
        void GoOffline(double replaySpeed, DateTime stamp, bool isPaused);
        void JumpTo(DateTime camTime, bool bPausePlayer);
        bool Pause();
        bool Resume(DateTime resumeTime);
        bool IsRecordingMode();
        bool Print(Graphics printGfx, Rectangle printRect, Brush foreBrush, Brush backBrush, out Rectangle printDisplayRect);
        IMiniCamControl CreateMiniCamControl();
    }
}

namespace qualelia.View.velveNor
{
    internal delegate void CollapseButtonClickedHandler(bool isCollapsed);

    internal delegate void CurrentMarkerMovedHandler(bool onMouseUp);

    internal delegate void SelectionChangedHandler(int camindex);

    internal delegate void OverMarkerContextMovedHandler(bool showContext, Point location);

    internal delegate void OnMarkedRegionVisibilityChangedHandler(bool isVisible);

    internal delegate void OnSpeedChangedHandler(double oldSpeed, double newSpeed);

    internal delegate IAxisButtonActionParameter[] ShowAxisActionParameterConfigurationWindowDelegate(Dialogs.DialogData.AxisButtonActionKey key, Dialogs.DialogData.IAxisButtonData buttondata, Dictionary<int, string> overrides, AxisDevices deviceInfo, out Dialogs.DialogData.AxisButtonActionKey oldKey, out bool canceled);

    /// <summary>
    /// Key frame choices of the ribbon (index = settings.keyFrameOnly).
    /// </summary>
    internal enum KeyframesItems
    {
        None,
        All,
        Except,
        EndOfEnum,
    }

    /// <summary>
    /// Information items shown on each camera tile (index = check item).
    /// </summary>
    internal enum CamViewItems
    {
        Name,
        TimeStamp,
        PlayMode,
        PlaySpeed,
        KeyFrames,
        Recording,
        EndOfEnum,
    }
}

namespace qualelia.View.velveNor
{
    /// <summary>
    /// The Axis control board devices.
    /// </summary>
    public enum AxisDevices
    {
        NoDevice,
        JogDial,
        Keypad,
    }

    /// <summary>
    /// Actions a control board button can be mapped to; 28 to 39 are the numeric keypad actions.
    /// </summary>
    public enum AxisButtonMappableActions
    {
        None,
        GoLive,
        GoOffline,
        PauseReplay,
        NextImage,
        PrevImage,
        PgUp,
        PgDn,
        LeftArr,
        RightArr,
        UppArr,
        DownArr,
        ZoomIn,
        ZoomOut,
        SelectNextCam,
        SelectPrevCam,
        SelectAllToggle,
        ToggleCamMode,
        ToggleMaximizeCam,
        TimeLineDockToggle,
        SwitchLayout,
        ScenarioLayoutSwitch,
        ChannelWrite,
        ActivatePanicMode,
        CamModeParent,
        ReplayParent,
        SelectParent,
        ZoomParent,
    }

    /// <summary>
    /// Kinds of parameter an action takes.
    /// </summary>
    public enum AxisButtonActionParameterTypes
    {
        NoWriterActionData,
        DynValueText,
    }

    /// <summary>
    /// The parameter types as stored in the view's XML ("ParType"), the numbers of
    /// AxisButtonActionParameterTypes.
    /// </summary>
    internal static class PredefinedEnums
    {
        public enum ParType
        {
            NoWriterType = AxisButtonActionParameterTypes.NoWriterActionData,
            DynamicWriterType = AxisButtonActionParameterTypes.DynValueText,
        }
    }

    public enum JogDialButton
    {
        Previous,
        Next,
        PlayPause,
        Bookmark,
        SearchRecordings,
        ToggleSearchSnapshot,
    }

    public enum JogDialDirection
    {
        Center,
        Left,
        Right,
    }

    public enum JogDialState
    {
        One,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
    }

    /// <summary>
    /// Keypad buttons; Zero to Nine and the two after them (0 to 11) are the numeric keys.
    /// </summary>
    public enum KeyPadButton
    {
        Zero,
        One,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Tab,
        Alt,
        F1,
        F2,
        F3,
        F4,
        F5,
        Camera,
        Preset,
        View,
        Time,
        AlarmTool,
    }

    /// <summary>
    /// A parameter of a mapped action as it is used.
    /// </summary>
    public interface IAxisButtonActionParameter : IDisposable
    {
        bool HasXmlWriter { get; }
        bool HasRegistryWriter { get; }
        void SaveToXml(System.Xml.XmlTextWriter xmlOut);
        void LoadFromXml(System.Xml.XmlNode xmlIn);
        string ConfigSettingString { get; }
        object ConfigSetting { get; }
        Type ConfigSettingType { get; }
        AxisButtonActionParameterTypes ParType { get; }
        void Activate();
    }

    /// <summary>
    /// A parameter of a mapped action as it is stored.
    /// </summary>
    public interface IAxisButtonActionParameterValue
    {
        string ConfigSettingString { get; }
        object ConfigSetting { get; }
        Type ConfigSettingType { get; }
        AxisButtonActionParameterTypes ParType { get; }
    }
}
