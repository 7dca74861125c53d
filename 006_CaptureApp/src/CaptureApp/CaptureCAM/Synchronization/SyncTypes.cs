using System;

namespace qualelia.CaptureCAM.Synchronization
{
    /// <summary>
    /// Commands a player routes through its sync group. The player names them after its properties
    /// (Command, GotoTimeCode...), the group after their setters (SetCommand, SetGotoTimeCode...).
    /// </summary>
    public enum SynchronizedCommands
    {
        Seek = 0,
        BeginReplaySeek = Seek,
        SetGotoTimeCode = 1,
        GotoTimeCode = SetGotoTimeCode,
        SetReplaySpeed = 2,
        ReplaySpeed = SetReplaySpeed,
        SetPlaybackSpeed = SetReplaySpeed,
        SetCommand = 3,
        Command = SetCommand,
        SetKeyFramesOnly = 4,
        KeyFramesOnly = SetKeyFramesOnly
    }

    /// <summary>
    /// Kinds of notification a player sends its monitor. A player's state change (UpdateInfo) is
    /// what the group handles as NotifyStateChange; the viewer names them None/Update/Synchronize/Release.
    /// </summary>
    public enum NotifyAction
    {
        None = 0,
        NONE = None,
        Update = 1,
        UpdateInfo = Update,
        NotifyStateChange = Update,
        Synchronize = 2,
        NotifySynchronize = Synchronize,
        Release = 3,
        PlayerRelease = Release,
        Default = 4
    }

    /// <summary>
    /// Receives the notifications of monitored players.
    /// </summary>
    public interface ISyncMonitor
    {
        void Notify(Object sender, SyncMonitorNotifyArgs e);
    }
}
