/*
 * Enumerations whose values index image lists for ribbons, trees and file browsing, plus a few
 * small kinds. Values must match image positions, so inserting a member shifts every later index.
 */
namespace qualelia.CaptureCAM.Util
{
    public enum ConfigRibbonImageIndex
    {
        Start = 0, Stop, Refresh, Text, Add, Apply, Delete, UserGroupEdit, Lock, UserDelete, UserClone, User,
        WarningYellow, WarningRed, UserAdd, UserGroupDelete, UserGroupAdd, ItemChecked, ItemUnchecked,
        UserEdit, OnvifProfileManagement, OnvifEncoderManagement, DisableUserMgmt,
        OpenConfig, SaveConfig, DoorExit, EmptyConfig, UndoPendingChanges, HomePosition, Pin,
        RebootCamera, OpenCamera,
        MatroxCaptureAssistant, MatroxIntellicam,Star,Stop_UAC,Play_UAC,Restart_UAC,
        StartCapture, StopCapture, ApplyStorageAllCams,
        ErrorMsg, WarningMsg
    };
    public enum TreeImageIndex
    {  User = 0, UserGroup, UserManagement,
        /// <summary>
        /// Frames 3 through 10 form the loading animation, eight images in all.
        /// </summary>
        LoadingStart=3, LoadingEnd = 10,
        Camera /*= 11*/, CameraRed, CameraGreen, CameraYellow, CameraAdd, CameraChanged,
        Server/*=17*/, ServerAdd, ServerError, ServerPlay, ServerStop, Info, Configuration, ServerStatus,License,ServerForbidden,ServerExclamation,Add,
        PDA,PDAChanges,
        /// <summary>
        /// RebootAnimatedFirst follows Add at 31, so the reboot animation spans 31 through 34, four
        /// frames, and later members continue from 35.
        /// </summary>
        RebootAnimatedFirst, RebootAnimatedLast = 34,
        CameraRemove, SNMPServer,SNMPServerChanges,SACLivePriorities, SACLivePrioritiesChanges, TimeSync, TimeSyncChanges,
        ConfigurationChanges, RTSPServer, RTSPServerChanges,
        Error, ApplyOK, ApplyNeeded, Disabled,
        /// <summary>
        /// Refresh is an alias of LoadingStart, value 3, not a new slot.
        /// </summary>
        Refresh = LoadingStart
    }

    public enum LiveViewRibbonImageIndex { ServerAdd = 0, ServerDelete, ServerRefresh, ServerConfigure, Erase,Refresh,Configure, New, Open, Save, Info , World, Spread}

    /// <summary>
    /// Loading frames 0 through 7 come before the fixed images, both here and in
    /// ApplyTreeImageIndex.
    /// </summary>
    public enum ServerFileBrowseImageList { LoadingStart = 0, LoadingEnd = 7, Error = 8, Drive = 9, File = 10, Folder = 11, OpenFolder = 12 }

    public enum ApplyTreeImageIndex { LoadingStart = 0, LoadingEnd = 7, OK = 8, NOK = 9 };
    
    /// <summary>
    /// EndOfEnum marks the end of the list and equals 3, the number of real members.
    /// </summary>
    public enum SwitchBoardType {  Language, LoadManagerLayoutFile, LoadCamViewLayoutFile, EndOfEnum };

    public enum FullScreenRibbonImages {NormalView, Spread, Monitor, Move, Min, Max, Exit};

    enum Platform { Undefined =0, Win32 = 1, Win64 = 2};

    interface IProgress
    {
        void ProgressChanged(int currIndex);
        int ImageIndexOffset { get; }
    }
}
