/*
 * Coordinates synchronized replay across registered players: when at least one player is
 * registered and every registered display is in the Play command, one player becomes the replay
 * master and the others are attached to its display as replay slaves, and the view is told the
 * result. Register, Unregister, the SelectedMaster setter and most notifications do not act
 * directly; they set flags and arm a one-shot 200 ms timer whose Update callback reconciles
 * everything under playersLock. Start must be called before any timer is armed, and Dispose
 * detaches all players and stops further passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using qualelia.Logging;

using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Synchronization;

namespace qualelia.View.velveNor.Synchronization
{
    /// <summary>
    /// Registered players get this instance as their SyncMonitor and report back through Notify.
    /// </summary>
    internal class ReplaySyncManager : ISyncMonitor
    {
        private readonly CamView view;

        /// <summary>
        /// Forcing an update makes Update reset bCondition, so a still-valid condition reads as
        /// changed and the master is re-elected. Example: synchronized, new id set; Update sets
        /// bCondition false, ConditionChanged computes true, so it clears the old master and picks
        /// the selected one if it is eligible.
        /// </summary>
        public Guid SelectedMaster { set {
            if (bDisposed) return;
            lock (playersLock) selectedMaster = value;
            bForceUpdate = true;
            StartUpdateTimer();
        } }

        /// <summary>
        /// Guards players, slaves, replayMaster and selectedMaster.
        /// </summary>
        private readonly object                           playersLock;
        private readonly Dictionary<Guid, qualeliaPlayer>      players;
        /// <summary>
        /// Ids attached to replayMaster's display; the master itself never appears because
        /// AttachSlave skips the master's id.
        /// </summary>
        private readonly List<Guid>                       slaves;
        private          qualeliaPlayer                        replayMaster;
        private          Guid                             selectedMaster;
        /// <summary>
        /// Last result of ConditionChanged: true only if at least one player is registered and
        /// every one has a Display whose Command is Play.
        /// </summary>
        private          bool                             bCondition;
        private          bool                             bStarted;
        private          bool                             bDisposed;
        /// <summary>
        /// Non-null while a pass is pending, so repeated StartUpdateTimer calls within the 200 ms
        /// window fold into a single Update.
        /// </summary>
        private          Timer                            tmrUpdate;
        private const    int                              timeoutUpdate = 200;
        /// <summary>
        /// bForceUpdate asks Update to re-elect the master; bForceUpdateView asks it to push the
        /// sync state to the view even if no slave changed.
        /// </summary>
        private          bool                             bForceUpdate;
        private          bool                             bForceUpdateView;

        public bool CanSynchronize { get { return bCondition; } }

        public ReplaySyncManager(CamView view)
        {
            if (view == null) throw new Exception("Unreferenced CamView passed in ReplaySyncManager ctor");
            this.view = view;
            this.playersLock = new object();
            this.players = new Dictionary<Guid, qualeliaPlayer>();
            this.slaves = new List<Guid>();
            this.selectedMaster = Guid.Empty;
        }

        public void Start()
        {
            // Players registered before Start are kept and handled by the first pass.
            bStarted = true;
            StartUpdateTimer();
        }

        public void Dispose()
        {
            // Flags are set first so Register, Unregister and Notify return early from now on.
            bStarted = false;
            bDisposed = true;
            if (tmrUpdate != null)
            {
                tmrUpdate.Dispose();
                tmrUpdate = null;
            }
            lock(playersLock)
            {
                // Slaves are detached while the player map is still populated, before SyncMonitor
                // links are cleared.
                ClearReplayMaster();
                selectedMaster = Guid.Empty;
                foreach (qualeliaPlayer player in players.Values) player.SyncMonitor = null;
                players.Clear();
            }
        }

        public void Register(qualeliaPlayer player)
        {
            lock(playersLock)
            {
                if (bDisposed)
                    return;

                // A second registration of the same Id is ignored.
                if (players.ContainsKey(player.Id))
                    return;

                players.Add(player.Id, player);
                player.SyncMonitor = this;
            }

            StartUpdateTimer();
        }

        public void Unregister(qualeliaPlayer player)
        {
            lock(playersLock)
            {
                if (bDisposed)
                    return;

                if (!players.ContainsKey(player.Id))
                    return;

                // If the leaving player is the master, every slave is detached and a re-election
                // is forced; otherwise only this player is detached. With no master there is
                // nothing to detach.
                player.SyncMonitor = null;
                if (replayMaster != null)
                {
                    if (replayMaster.Id == player.Id)
                    {
                        ClearReplayMaster();
                        bForceUpdate = true;
                    }
                    else
                    {
                        DetachSlave(player);
                    }
                }

                players.Remove(player.Id);
            }

            // The view is refreshed even if the player was never attached, so it stops showing it.
            bForceUpdateView = true;
            StartUpdateTimer();
        }

        public void Notify(object sender, SyncMonitorNotifyArgs e)
        {
            // Ignored before Start, after Dispose, and for None or any action at or beyond
            // Default.
            if (!bStarted || bDisposed || e == null || e.Action == NotifyAction.None || e.Action >= NotifyAction.Default)
                return;

            switch (e.Action)
            {
                // Only schedules a pass; Update re-evaluates the Play condition itself.
                case NotifyAction.Update:
                {
                    if (!bDisposed) StartUpdateTimer();
                    break;
                }
                case NotifyAction.Synchronize:
                {
                    qualeliaPlayer player = sender as qualeliaPlayer;
                    if (player != null)
                    {
                        if (replayMaster == null)
                        {
                            qualeliaLogger.Log(Level.Debug, "ReplaySyncManager Notify Invalid replay synchronization call: cannot synchronize if synchronization is not active");
                            break;
                        }
                        // Attachment happens in the next pass, where AttachSlave picks up any
                        // registered player not yet in slaves; the view refresh is forced either
                        // way.
                        if (!bDisposed && players.ContainsKey(player.Id))
                        {
                            qualeliaLogger.DebugFormat("ReplaySyncManager Notify Synchronize call by <<{0}>>{1}", player.ParentControl.CameraName, replayMaster != null ? string.Format(" (master <<{0}>>)", replayMaster.ParentControl.CameraName) : string.Empty);
                        
                            bForceUpdateView = true;
                            StartUpdateTimer();
                            break;
                        }
                    }
                    break;
                }
                case NotifyAction.Release:
                {
                    qualeliaPlayer player = sender as qualeliaPlayer;
                    if (player != null)
                    {
                        if (replayMaster == null)
                        {
                            qualeliaLogger.Log(Level.Debug, "ReplaySyncManager Notify Invalid replay synchronization call: cannot release a player if synchronization is not active");
                            break;
                        }
                        lock (playersLock)
                        {
                            // A released master drops all slaves and forces re-election in the
                            // next pass. A released slave is detached at once, and the view is
                            // updated immediately only if the detach succeeded.
                            if (!bDisposed && replayMaster != null && player.Id == replayMaster.Id)
                            {
                                ClearReplayMaster();
                                bForceUpdate = bForceUpdateView = true;
                                StartUpdateTimer();
                                break;
                            }
                            if (!bDisposed && players.ContainsKey(player.Id))
                            {
                                if (DetachSlave(player))
                                {
                                    // replayMaster is still set here, so the selected id is
                                    // reported as master.
                                    view.UpdateReplaySync(replayMaster != null ? selectedMaster : Guid.Empty, slaves);
                                    view.UpdateMasterSelector();
                                }
                                break;
                            }
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns whether a master existed. Each registered player goes through DetachSlave, which
        /// skips the master and players not in slaves, before the master reference is dropped. The
        /// C# lock is re-entrant, so callers already holding playersLock can call this.
        /// </summary>
        private bool ClearReplayMaster()
        {
            lock(playersLock)
            {
                if (replayMaster == null)
                    return false;

                foreach (qualeliaPlayer player in players.Values)
                    DetachSlave(player);
                
                qualeliaLogger.DebugFormat("ReplaySyncManager ClearReplayMaster Master <<{0}>> with state {1} removed", replayMaster.ParentControl.CameraName, replayMaster.Display.Status);

                replayMaster = null;
                return true;
            }
        }

        // should be called in CritSection (playersLock)
        private bool ConditionChanged()
        {
            lock(playersLock)
            {
                // An empty registry yields false. Example: three players, two in Play and one not,
                // gives false.
                bool bCond = players.Count != 0;
                foreach (qualeliaPlayer player in players.Values)
                {
                    bCond &= player.Display != null && player.Display.Command == CCPlayerCommand.Play;
                }
                // Reports only transitions, and stores the new value as a side effect.
                bool bRet = bCond != bCondition;
                bCondition = bCond;
                return bRet;
            }
        }

        private void StartUpdateTimer()
        {
            // bStarted is false before Start and after Dispose, so no timer is created then.
            if (!bStarted)
                return;

            if (tmrUpdate == null)
                tmrUpdate = new Timer(Update, null, ReplaySyncManager.timeoutUpdate, Timeout.Infinite);
        }

        // callback
        private void Update(object state)
        {
            lock (playersLock)
            {
                // Flags are copied and cleared at the start, so requests raised while this pass
                // runs show up at the end and arm a new timer.
                bool bForceUpdateView = this.bForceUpdateView;
                bool bForceUpdateSelector = bForceUpdate; // always reset update master selector
                this.bForceUpdate = this.bForceUpdateView = false;
                bool bUpdated = false;

                // With bCondition forced false, ConditionChanged reports a change whenever the
                // condition still holds, which clears and re-elects the master.
                if (bForceUpdateSelector) // for instance a start sync command cancelled somewhere => no need to switch
                    bCondition = false;

                // Re-elects when the condition flips, or when it holds but there is no master or
                // the master's status is no longer Searching or Finished. If the condition flipped
                // to false, the master is only cleared.
                if (ConditionChanged() || (bCondition && (replayMaster == null || !CanBeMaster(replayMaster))))
                {
                    bUpdated |= ClearReplayMaster();
                    if (bCondition)
                    {
                        // The selected player is preferred if it is registered and eligible.
                        // Otherwise the first eligible player in dictionary enumeration order is
                        // used, and selectedMaster follows it, or becomes Guid.Empty if none
                        // qualifies.
                        if (selectedMaster != Guid.Empty && players.ContainsKey(selectedMaster) && CanBeMaster(players[selectedMaster]))
                        {
                            replayMaster = players[selectedMaster];
                        }
                        else
                        {
                            replayMaster = players.Values.FirstOrDefault(p => CanBeMaster(p));
                            selectedMaster = replayMaster != null ? replayMaster.Id : Guid.Empty;
                        }

                        if (replayMaster != null)
                        {
                            qualeliaLogger.DebugFormat("ReplaySyncManager Update New master assigned: <<{0}>> with state {1}", replayMaster.ParentControl.CameraName, replayMaster.Display.Status);
                            bUpdated = true;
                        }
                        else
                        {
                            qualeliaLogger.DebugFormat("ReplaySyncManager Update No master found");
                        }
                    }
                }

                // AttachSlave returns true only for new attachments, so players already in slaves
                // do not count as an update.
                if (bCondition && replayMaster != null)
                {
                    foreach (qualeliaPlayer player in players.Values)
                    {
                        bUpdated |= AttachSlave(player);
                    }
                }

                if (bUpdated || bForceUpdateView)
                {
                    // Guid.Empty is reported as master when not synchronized; the same slaves list
                    // instance is passed each time.
                    view.UpdateReplaySync(bCondition && replayMaster != null ? selectedMaster : Guid.Empty, slaves);
                }

                // The master selector is refreshed on every pass.
                view.UpdateMasterSelector();

                // A new pass is armed only if a flag was raised during this one. Otherwise null,
                // so the next StartUpdateTimer creates a fresh timer.
                tmrUpdate = (this.bForceUpdate || this.bForceUpdateView) ? new Timer(Update, null, ReplaySyncManager.timeoutUpdate, Timeout.Infinite) : null;
            }
        }

        private bool AttachSlave(qualeliaPlayer player)
        {
            if (replayMaster != null && player != null && replayMaster.Id != player.Id)
            {
                lock (playersLock)
                {
                    if (!slaves.Contains(player.Id))
                    {
                        // The id is recorded only if the master display accepts the slave; on
                        // refusal it stays out of slaves and the next pass tries again.
                        if(replayMaster.Display.AttachReplaySlave(player.Display))
                        {
                            slaves.Add(player.Id);
                            qualeliaLogger.DebugFormat("ReplaySyncManager AttachSlave New slave <<{0}>> added to master <<{1}>>", player.ParentControl.CameraName, replayMaster.ParentControl.CameraName);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private bool DetachSlave(qualeliaPlayer player)
        {
            if (replayMaster != null && player != null && replayMaster.Id != player.Id)
            {
                lock (playersLock)
                {
                    if (slaves.Contains(player.Id))
                    {
                        // The id stays in slaves if the master display refuses the detach.
                        if(replayMaster.Display.DetachReplaySlave(player.Display))
                        {
                            slaves.Remove(player.Id);
                            qualeliaLogger.DebugFormat("ReplaySyncManager DetachSlave Slave <<{0}>> removed from master <<{1}>>", player.ParentControl.CameraName, replayMaster.ParentControl.CameraName);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static bool CanBeMaster(qualeliaPlayer player)
        {
            // Requires the player component to be installed and the display status to be Searching
            // or Finished; player.Display is dereferenced without a null check, so callers must
            // pass players that have a display.
            return CCPlayer.PlayerInstalled && (player.Display.Status == CCPlayerStatus.Searching || player.Display.Status == CCPlayerStatus.Finished);
        }
    }
}
