/*
 * Keeps a set of wrapped players in step. When every member's command is Replay, one member is
 * chosen as replay master and the others are attached to it as replay slaves. Registration,
 * unregistration and player notifications do not regroup directly; they arm a one-shot 200 ms
 * timer whose Update callback recomputes the condition, picks the master, attaches slaves and asks
 * every player to refresh. ExecSynchronizedCommand either queues the command on every member when
 * there is no master, or applies it to the master and starts a background task that copies the
 * master's speed, key-frame flag, command and time code to the others. membersLock is taken around
 * the member dictionary, the slave list, the master and the timer.
 */
using System;
using System.Collections.Generic;
using qualelia.CaptureCAM.Synchronization;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

namespace qualelia.CaptureCAM.Synchronization
{
    class SyncGroup : ISyncMonitor, IDisposable
    {
        Guid id;

        /// <summary>
        /// Members keyed by player id, so a player appears at most once.
        /// </summary>
        Dictionary<Guid, CCPlayerWrapper> members;
        object membersLock;

        bool bDisposed;
        

        //synchronization update timer implementation
        Timer tmrUpdate;
        /// <summary>
        /// Delay in milliseconds between arming the timer and Update running.
        /// </summary>
        const int timeoutUpdate = 200;


        //update synchronized playbacks
        bool bForceUpdate; //force synchronization update when a new player is added to the group (if synchronization is off)
        bool bCondition; //condition for synchronization
        bool bIgnoreMasterChanges; //ignore master status changes in case you want to send a synchronization command
        CCPlayerWrapper master; //current replay master
        /// <summary>
        /// Kept so that attach and detach calls are not repeated for a player already in that
        /// state.
        /// </summary>
        List<Guid> slaves; //current stored slaves for specified master
        bool m_bUseGotoTimeForSynchronization; //use gotoframe of replay master to have correct current frame number

        // Task used for synchronizing all the tasks
        Task syncTask;

        /// <summary>
        /// groupId also marks the preferred master: Update picks the member whose id equals it
        /// first, when that member can be master.
        /// </summary>
        internal SyncGroup(Guid groupId)
        {
            master = null;
            members = new Dictionary<Guid, CCPlayerWrapper>();
            slaves = new List<Guid>();

            membersLock = new object();

            id = groupId;

            syncTask = null;

            bIgnoreMasterChanges = false; // Warning: this field is not synchronized except for the Notify method
        }


        /// <summary>
        /// Notification for ISyncMonitor interface
        /// Called by a monitorised CCPlayer object to notify any change in its internal status
        /// </summary>
        /// <param name="sender">Player object which call the method</param>
        /// <param name="e">Event arguments which encapsulate different notification types</param>
        public virtual void Notify(Object sender, SyncMonitorNotifyArgs e)
        {
            if (!bDisposed && e != null)
            {
                // Status changes that the master reports while ExecSynchronizedCommand drives it
                // are dropped, so the command does not set off a full update of its own.
                if (bIgnoreMasterChanges && sender == master)
                {
                    return;
                }

                switch (e.Action)
                {
                    case NotifyAction.NotifyStateChange:
                    {
                        if (!bDisposed)
                        {
                            // When the member with the group's id is not master (or there is no
                            // master), a forced update reruns master selection; otherwise only a
                            // normal update is scheduled.
                            if (CurrentMaster != id)
                            {
                                ForceUpdate();
                            }
                            else
                            {
                                StartUpdateTimer(null);
                            }
                        }
                    }
                    break;
                    case NotifyAction.NotifySynchronize:
                    {
                        CCPlayerWrapper ccSender = sender as CCPlayerWrapper;

                        if (ccSender != null)
                        {
                            if (master == null)
                            {
                                CCLogger.DebugFormat("SyncGroup <<{0}>> Notify Invalid replay synchronization call: cannot synchronize if synchronization is not active",
                                                     id);
                            }
                            else if (!bDisposed && members.ContainsKey(ccSender.Id))
                            {
                                CCLogger.DebugFormat("SyncGroup <<{0}>> Notify Synchronize call by <<{1}>>", id,
                                                     ccSender.Id);

                                StartUpdateTimer(null);
                            }
                        }
                    }
                    break;
                    case NotifyAction.PlayerRelease:
                    {
                        CCPlayerWrapper ccSender = sender as CCPlayerWrapper;

                        if (ccSender != null)
                        {
                            if (master == null)
                            {
                                CCLogger.DebugFormat("SyncGroup <<{0}>> Notify Invalid replay synchronization call: cannot release a player if synchronization is not active",
                                                     id);
                            }
                            else if (!bDisposed && master.Id == ccSender.Id)
                            {
                                // Releasing the master detaches all slaves; the forced update then
                                // picks a new master if the condition still holds.
                                ClearReplayMaster();

                                bForceUpdate = true;
                                StartUpdateTimer(null);
                            }
                            else if (!bDisposed && members.ContainsKey(ccSender.Id))
                            {
                                // A released slave is only detached and stays a member of the
                                // group.
                                DetachSlave(ccSender);
                            }
                        }
                    }
                    break;
                }
            }
        }


        /// <summary>
        /// Unregister all players and destroy update timer
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Set before taking the lock, so Notify, ForceUpdate and Register stop acting
                // while disposal runs.
                bDisposed = true;

                if (tmrUpdate != null)
                {
                    tmrUpdate.Dispose();
                    tmrUpdate = null;
                }

                using (CLock l = new CLock(membersLock))
                {
                    ClearReplayMaster();
                    foreach (CCPlayerWrapper player in members.Values)
                    {
                        // Each member is cut off both ways: it no longer notifies the group, and
                        // its Master is reset to Guid.Empty.
                        player.SyncMonitor = null;
                        player.Master = Guid.Empty;
                    }

                    members.Clear();
                }
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Return Sync group Guid object
        /// </summary>
        /// <value>Sync group Guid object</value>
        internal Guid Id
        {
            get { return id; }
        }

        /// <summary>
        /// Return number of members in sync group
        /// </summary>
        /// <value>Number of members</value>
        internal int Count
        {
            // Read without taking membersLock.
            get { return members.Count; }
        }


        /// <summary>
        /// Get current replay master Guid (NO LOCK USED)
        /// </summary>
        /// <value>Current master ID or Guid.Empty</value>
        internal Guid CurrentMaster
        {
            get 
            {
                // Local copy so that master becoming null after the check cannot break the Id
                // read.
                CCPlayerWrapper m = master;
                if (m != null)
                {
                    return m.Id;
                }
                else
                {
                    return Guid.Empty;
                }
            }
        }


        /// <summary>
        /// Register player to synchronization group
        /// </summary>
        /// <param name="player">Player to be added</param>
        internal void Register(CCPlayerWrapper player)
        {
            using (CLock l = new CLock(membersLock))
            {
                // A second registration with the same id is ignored and schedules no update.
                if (!bDisposed && !members.ContainsKey(player.Id))
                {
                    members.Add(player.Id, player);
                    player.SyncMonitor = this;
                    player.Master = id;

                    // The lock is released before logging and scheduling; StartUpdateTimer takes
                    // the lock itself.
                    l.Unlock();
                    CCLogger.DebugFormat("SyncGroup <<{0}>> Registered new member <<{1}>>", id, player.Id);
                    StartUpdateTimer(null);
                }
            }
        }


        /// <summary>
        /// Unregister player to synchronization group
        /// </summary>
        /// <param name="player">Player to remove</param>
        internal void Unregister(CCPlayerWrapper player)
        {
            using (CLock l = new CLock(membersLock))
            {
                if (!bDisposed && members.ContainsKey(player.Id))
                {
                    player.SyncMonitor = null;

                    if (master != null)
                    {
                        // Removing the master clears it and all its slaves and forces a new
                        // selection; removing any other member only detaches it.
                        if (master.Id == player.Id)
                        {
                            ClearReplayMaster();
                            bForceUpdate = true;
                        }
                        else
                        {
                            DetachSlave(player);
                        }
                    }

                    members.Remove(player.Id);
                    player.Master = Guid.Empty;

                    l.Unlock();
                    CCLogger.DebugFormat("SyncGroup <<{0}>> Unregistered member <<{1}>>", id, player.Id);
                    StartUpdateTimer(null);
                }
            }
        }


        /// <summary>
        /// Start synchronization update on synchronization group
        /// </summary>
        internal void ForceUpdate()
        {
            if (!bDisposed)
            {
                bForceUpdate = true;
                StartUpdateTimer(null);
            }
        }


        /// <summary>
        /// Start synchronization update on synchronization group
        /// </summary>
        internal void ExecSynchronizedCommand(SynchronizedCommands cmd, Object[] parms)
        {
            CCPlayerWrapper m;

            using (CLock l = new CLock(membersLock))
            {
                m = master;

                if (m == null)
                {
                    // With no master, every member queues the command on its own thread with
                    // parms[0], so parms must hold at least one element.
                    foreach (CCPlayerWrapper player in members.Values)
                    {
                        player.AddTask(cmd, parms[0]);
                    }
                }
                else
                {
                    // Makes Notify ignore the master's status changes caused by the calls below.
                    bIgnoreMasterChanges = true;
                    bool bUseGotoTime = false;
                    switch (cmd)
                    {
                        case SynchronizedCommands.Seek:
                            // These calls run on the master synchronously on the caller's thread,
                            // not through its queue.
                            m.Seek(parms[0]);
                            break;
                        case SynchronizedCommands.SetGotoTimeCode:
                            bUseGotoTime = true;
                            m.SetGotoTimeCode(parms[0]);
                            break;
                        case SynchronizedCommands.SetReplaySpeed:
                            m.SetReplaySpeed(parms[0]);
                            break;
                        case SynchronizedCommands.SetCommand:
                            m.SetCommand(parms[0]);
                            break;
                        case SynchronizedCommands.SetKeyFramesOnly:
                            m.SetKeyFramesOnly(parms[0]);
                            break;
                    }

                    master.ForceStatusChange();

                    // OR-ed so that a pending goto request is not lost if another command arrives
                    // before CopyMasterState reads and resets the flag.
                    m_bUseGotoTimeForSynchronization |= bUseGotoTime;

                    // While a copy task is still running, no new one is started; a continuation is
                    // added to the existing task.
                    if (syncTask == null)
                    {
                        //begin new synchronization, some status of the master replay has changed
                        syncTask = Task.Factory.StartNew(CopyMasterState);
                    }
                    // When the copy task ends, the update timer is armed so that slaves are
                    // re-attached and every player is refreshed.
                    syncTask.ContinueWith(new Action<Task>(StartUpdateTimer));

                    bIgnoreMasterChanges = false;
                }
            }
        }


        /// <summary>
        /// Clear current synchronization master and deattach all slaves from him
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool ClearReplayMaster()
        {
            // Quick check without the lock; it is repeated under the lock.
            if (master == null)
            {
                return false;
            }

            using (CLock l = new CLock(membersLock))
            {
                if (master == null)
                {
                    return false;
                }

                // DetachSlave skips the master itself and players not in slaves, so the whole
                // member set can be passed.
                foreach (CCPlayerWrapper player in members.Values)
                {
                    DetachSlave(player);
                }

                CCLogger.DebugFormat("SyncGroup <<{0}>> ClearReplayMaster Master <<{1}>> with state {2} removed",
                                     id, master.Id, master.Status);

                // Cleared only after detaching, because DetachSlave does nothing while master is
                // null.
                master = null;

                return true;
            }
        }


        /// <summary>
        /// Evaluate synchronization condition
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool ConditionChanged()
        {
            bool bCondition;

            using (CLock l = new CLock(membersLock))
            {
                // True only with at least one member and every command equal to Replay; for
                // example, three members with one not in Replay give false, and no members give
                // false.
                bCondition = members.Count > 0;
                foreach (CCPlayerWrapper player in members.Values)
                {
                    bCondition &= player.Command == CCPlayerCommand.Replay;
                }

                // Returns whether the condition flipped since the last evaluation; the new value
                // is stored either way.
                bool bChanged = (bCondition != this.bCondition);
                this.bCondition = bCondition;

                return bChanged;
            }
        }


        /// <summary>
        /// Start synchronization update timer event
        /// </summary>
        void StartUpdateTimer(Task task)
        {
            using (CLock l = new CLock(membersLock))
            {
                // A timer is armed only when none is pending, so many calls within 200 ms lead to
                // a single Update.
                if (tmrUpdate == null)
                {
                    tmrUpdate = new Timer(Update, null, timeoutUpdate, Timeout.Infinite);
                }
            }
        }


        /// <summary>
        /// Check for a new master and attach all valid players as slaves
        /// </summary>
        /// <param name="state" ref="Not used"></param>        
        void Update(object state)
        {
            using (CLock l = new CLock(membersLock))
            {
                // The flag is read and cleared together under the lock; a request that arrives
                // during this update sets it again and causes a rescheduled run below.
                bool forceUpdateCached = bForceUpdate;
                bForceUpdate = false;
                // A forced update resets bCondition so that ConditionChanged reports a change
                // whenever the condition now holds, and master and slaves are rebuilt.
                if (forceUpdateCached)
                {
                    //start the update in any case
                    bCondition = false;
                }

                //check synchronization condition changed
                if (ConditionChanged() || forceUpdateCached || (bCondition && (master == null || !master.CanBeSynchronizationMaster)))
                {
                    //clear replay master & slaves (if there are)
                    ClearReplayMaster();

                    //try to get the master
                    if (bCondition)
                    {
                        //try to get master replay
                        if (members.ContainsKey(id) && members[id].CanBeSynchronizationMaster)
                        {
                            // The member whose id equals the group id is preferred as master when
                            // it can take the role.
                            master = members[id];
                        }
                        else
                        {
                            // Otherwise the first member in dictionary enumeration order that can
                            // be master is taken; i ends equal to Length when none can.
                            int i = 0;
                            CCPlayerWrapper[] players = new CCPlayerWrapper[members.Count];
                            members.Values.CopyTo(players, 0);
                            for (; i < players.Length && !players[i].CanBeSynchronizationMaster; i++) ;

                            if (i < players.Length)
                            {
                                master = players[i];
                            }
                            else
                            {
                                master = null;
                            }
                        }

                        if (master != null)
                        {
                            CCLogger.DebugFormat("SyncGroup <<{0}>> Update New master assigned: <<{1}>> with state {2}", id,
                                                 master.Id, master.Status);
                        }
                        else
                        {
                            CCLogger.DebugFormat("SyncGroup <<{0}>> Update No master found", id);
                        }
                    }
                }

                // AttachSlave skips the master and players already attached, so repeating this on
                // each update only adds new ones.
                if (bCondition && master != null)
                {
                    //attach for each player a monitor called by master

                    foreach (CCPlayerWrapper player in members.Values)
                    {
                        AttachSlave(player);
                    }
                }


                //force statuses update
                foreach (CCPlayerWrapper player in members.Values)
                {
                    // Every member is refreshed, even when there is no master.
                    player.OnSynchronizationUpdate();
                }


                //main timer can stop or reset if update is forced
                if (bForceUpdate)
                {
                    // Rearms the one-shot timer when a forced update was requested while this one
                    // ran; otherwise tmrUpdate is cleared so StartUpdateTimer can arm a new one.
                    tmrUpdate = new Timer(Update, null, timeoutUpdate, Timeout.Infinite);
                }
                else
                {
                    tmrUpdate = null;
                }
            }
        }


        /// <summary>
        /// Add last CCPlayerUpdateSlave monitor to synchronization master state
        /// </summary>
        /// <param name="player">Player to attach as slave to replay master specified</param>
        [return: MarshalAs(UnmanagedType.U1)]
        bool AttachSlave(CCPlayerWrapper player)
        {
            // The master is never its own slave; a null player or missing master returns false.
            if (master != null && player != null && master.Id != player.Id)
            {
                using (CLock l = new CLock(membersLock))
                {
                    if (slaves.Contains(player.Id))
                    {
                        return false;
                    }
                    else if (!master.AttachReplaySlave(player))
                    {
                        // The slave is recorded only when the master accepts the attach.
                        return false;
                    }
                    else
                    {
                        slaves.Add(player.Id);

                        CCLogger.DebugFormat("SyncGroup <<{0}>> AttachSlave New slave <<{1}>> added to master <<{2}>>", id,
                                             player.Id, master.Id);

                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Remove CCPlayerUpdateSlave monitor from list link to specified player
        /// </summary>
        /// <param name="player">Player to deattach from replay master</param>
        [return: MarshalAs(UnmanagedType.U1)]
        bool DetachSlave(CCPlayerWrapper player)
        {
            // Same guards as AttachSlave; only players recorded in slaves are detached.
            if (master != null && player != null && master.Id != player.Id)
            {
                using (CLock l = new CLock(membersLock))
                {
                    if (!slaves.Contains(player.Id))
                    {
                        return false;
                    }
                    else if (!master.DetachReplaySlave(player))
                    {
                        return false;
                    }
                    else
                    {
                        slaves.Remove(player.Id);

                        CCLogger.DebugFormat("SyncGroup <<{0}>> DetachSlave Slave <<{1}>> removed from master <<{2}>>", id,
                                             player.Id, master.Id);

                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Copy replay master state on all slave replay
        /// </summary>
        void CopyMasterState()
        {
            // Runs on a thread-pool task; every exit clears syncTask so that
            // ExecSynchronizedCommand starts a new task next time.
            if (master == null)
            {
                syncTask = null;
                return;
            }

            //copy playback flag
            using (CLock l = new CLock(membersLock))
            {
                // Taken and reset together, so one goto request is used by exactly one copy.
                bool bUseGotoTime = m_bUseGotoTimeForSynchronization;
                m_bUseGotoTimeForSynchronization = false;

                if (master == null)
                {
                    syncTask = null;
                    return;
                }

                double replaySpeed = master.ReplaySpeed;
                // A zero speed becomes a tiny nonzero speed whose sign follows IsReversePlay; for
                // example, a paused master in reverse gives -0.0000001.
                if (replaySpeed == 0.0)
                {
                    replaySpeed = (master.IsReversePlay ? -0.0000001 : 0.0000001);
                }
                bool keyFramesOnly = master.KeyFramesOnly;
                CCPlayerCommand command = master.Command;

                foreach (CCPlayerWrapper player in members.Values)
                {
                    if (player != master)
                    {
                        // Speed, key-frame flag and command are set on each slave directly on this
                        // task's thread, before the time code.
                        player.SetReplaySpeed(replaySpeed);
                        player.SetKeyFramesOnly(keyFramesOnly);
                        player.SetCommand(command);
                    }
                }

                long timeCode;
                // After a SetGotoTimeCode command the master's goto target is copied instead of
                // its current position.
                if (bUseGotoTime)
                {
                    timeCode = master.GotoTimeCode;
                }
                else
                {
                    timeCode = master.CurrentTimeCode;
                }
                foreach (CCPlayerWrapper player in members.Values)
                {
                    if (player != master)
                    {
                        // The time code goes through each slave's queue, so it is applied on that
                        // slave's thread after this method returns.
                        player.AddTask(SynchronizedCommands.SetGotoTimeCode, timeCode);
                    }
                }
                syncTask = null;
            }
        }
    }
}
