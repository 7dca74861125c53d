/*
 * Wraps a CCPlayer so that the player's sync notifications come back through the wrapper, which
 * relays them to its assigned ISyncMonitor with itself as sender. The setters take object so they
 * can be passed straight to Task.Factory.StartNew with a boxed state argument, and Dispose unhooks
 * the player again.
 */
using System;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Synchronization;

class CCPlayerWrapper : ISyncMonitor, IDisposable
{
    internal CCPlayerWrapper(CCPlayer player)
    {
        this.player = player;
        // The player now reports to this wrapper, and Cleanup removes this link.
        player.SyncMonitor = this;
    }

    internal Guid Id { get { return player.Id; } }
    internal CCPlayerStatus Status { get { return player.Status; } }
    internal CCPlayerCommand Command { get { return player.Command; } }
    internal ISyncMonitor SyncMonitor { set { syncMonitor = value; } }
    internal Guid Master { get { return master; } set { master = value; } }
    internal long CurrentTimeCode { get { return player.CurrentTimeCode; } }

    #region ISyncMonitor Members

    public virtual void Notify(object sender, SyncMonitorNotifyArgs e)
    {
        // Copying the field first means a concurrent reset to null cannot slip between the check
        // and the call.
        ISyncMonitor monitor = syncMonitor;
        if (monitor != null)
            monitor.Notify(this, e);
    }

    #endregion

    #region IDisposable Members

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            Cleanup();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion


    private void Cleanup()
    {
        player.SyncMonitor = null;
        player = null;
    }

    internal bool AttachReplaySlave(CCPlayerWrapper wrapper)
    {
        return (player.AttachReplaySlave(wrapper.player));
    }
    
    internal bool DetachReplaySlave(CCPlayerWrapper wrapper)
    {
        return (player.DetachReplaySlave(wrapper.player));
    }

    /// <summary>
    /// The argument is unboxed, so it must be a boxed int exactly, and a boxed long throws
    /// InvalidCastException; the double, long and CCPlayerCommand setters below follow the same
    /// rule.
    /// </summary>
    internal void Seek(object nrFrames)
    {
        player.Seek((int)nrFrames);
    }

    internal void SetReplaySpeed(object speed)
    {
        player.ReplaySpeed = (double)speed;
    }

    internal void SetGotoTimeCode(object gotoTimeCode)
    {
        player.GotoTimeCode = (long)gotoTimeCode;
    }

    internal void SetCommand(object command)
    {
        player.Command = (CCPlayerCommand)command;
    }

    private CCPlayer player = null;
    private ISyncMonitor syncMonitor = null;
    /// <summary>
    /// SyncGroup sets this to its group id on Register and back to Guid.Empty on Unregister or
    /// group cleanup.
    /// </summary>
    private Guid master = Guid.Empty;
}
