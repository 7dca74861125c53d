/*
 * Keeps a set of player wrappers in step by electing one of them as replay master and attaching
 * the others to it as replay slaves. Register and Unregister change membership under membersLock
 * and arm a one-shot timer, whose Update callback re-elects the master only while every member is
 * commanded to Play. ExecSynchronizedCommand sends commands to players on pool tasks, and when a
 * master exists it then moves every member to the master's current time code. Dispose stops the
 * timer, detaches all slaves and releases the members.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Synchronization;
using qualelia.CaptureCAM.Utility;

partial class SyncGroup : ISyncMonitor, IDisposable
{
    internal SyncGroup(Guid groupId)
    {
        master = null;
        members = new Dictionary<Guid, CCPlayerWrapper>();
        slaves = new List<Guid>(); 
        membersLock = new object();
        id = groupId;
    }

    internal Guid Id { get { return id; } }
    internal int Count { get { return members.Count; } }

    internal void Register(CCPlayerWrapper player)
    {
        using (CLock lck = new CLock(membersLock))
        {
             // Return on disposed
            if (bDisposed)
                return;

            // Return on already registered
            Guid playerId = player.Id;
            // Membership is keyed by player id, so a second wrapper with the same id is ignored.
            if (members.ContainsKey(playerId))
                return; 

            Guid pId = player.Id;
            members.Add(pId, player);
            // From here on the player's notifications are forwarded to this group.
            player.SyncMonitor = this;
            player.Master = id;
            
            lck.Unlock();
            Guid guid = player.Id;
            CCLogger.DebugFormat("SyncGroup <<{0}>> Registered new member <<{1}>>", id, guid);
            // Election happens later in Update, so several registrations inside the 200 ms window
            // lead to one re-election.
            StartUpdateTimer();
        }
    }

    internal void Unregister(CCPlayerWrapper player)
    {
        using (CLock lck = new CLock(membersLock))
        {
            // Return on disposed
            if (bDisposed)
                return; 
            
            // Return on not registered
            Guid key = player.Id;
            if (!members.ContainsKey(key))
                return; 

            // Player ceases to be the master of the group
            player.SyncMonitor = null;
            if (master != null)
            {
                Guid guidMaster = player.Id;
                // Losing the master detaches every slave; the forced update makes the next Update
                // reset bCondition so a new master is elected if all members still play.
                if (master.Id == guidMaster)
                {
                    ClearReplayMaster();
                    bForceUpdate = true;
                }
                else
                    DetachSlave(player);
            }

            Guid playerId = player.Id;
            members.Remove(playerId);
            player.Master = Guid.Empty; 
            
            lck.Unlock();
            Guid guid = player.Id;
            CCLogger.DebugFormat("SyncGroup <<{0}>> Unregistered member <<{1}>>", id, guid);
            StartUpdateTimer();
        }
    } 

    #region ISyncMonitor members

    internal void ExecSynchronizedCommand(SynchronizedCommands cmd, object[] @params)
    {
        using (CLock lck = new CLock(membersLock))
        {
            CCPlayerWrapper wrapper = master;
            // Without a master the tasks are fire-and-forget, and no resynchronization follows.
            if (wrapper == null)
                // No master available, target all players
                switch (cmd)
                {
                    case SynchronizedCommands.BeginReplaySeek:
                        foreach (CCPlayerWrapper w in members.Values)
                            Task.Factory.StartNew(w.Seek, @params[0]);
                        break;

                    case SynchronizedCommands.GotoTimeCode:
                        foreach (CCPlayerWrapper w in members.Values)
                            Task.Factory.StartNew(w.SetGotoTimeCode, @params[0]);
                        break;

                    case SynchronizedCommands.SetPlaybackSpeed:
                        foreach (CCPlayerWrapper w in members.Values)
                            Task.Factory.StartNew(w.SetReplaySpeed, @params[0]);
                        break;

                    case SynchronizedCommands.SetCommand:
                        foreach (CCPlayerWrapper w in members.Values)
                            Task.Factory.StartNew(w.SetCommand, @params[0]);
                        break;

                    default:
                        break;
                }

            else
            {
                Task[] tasks = null;
                switch (cmd)
                {
                    // Seek and goto go to the master alone, because its attached slaves follow its
                    // replay position.
                    case SynchronizedCommands.BeginReplaySeek:
                        tasks = new Task[1];
                        tasks[0] = Task.Factory.StartNew(wrapper.Seek, @params[0]);
                        break;

                    case SynchronizedCommands.GotoTimeCode:
                        tasks = new Task[1];
                        tasks[0] = Task.Factory.StartNew(wrapper.SetGotoTimeCode, @params[0]);
                        break;

                    // Speed and command changes go to every member, the master included, since
                    // each player holds its own setting.
                    case SynchronizedCommands.SetPlaybackSpeed:
                        tasks = new Task[members.Count];
                        int index = 0;
                        foreach (CCPlayerWrapper w in members.Values)
                        {
                            tasks[index] = Task.Factory.StartNew(w.SetReplaySpeed, @params[0]);
                            index++;
                        }
                        break;

                    case SynchronizedCommands.SetCommand:
                        tasks = new Task[members.Count];
                        int indx = 0;
                        foreach (CCPlayerWrapper w in members.Values)
                        {
                            tasks[indx] = Task.Factory.StartNew(w.SetCommand, @params[0]);
                            indx++;
                        }
                        break;

                    default:
                        break;
                }

                // Unknown commands leave tasks null, so no resynchronization is scheduled.
                if (tasks != null)
                    Task.Factory.ContinueWhenAll(tasks, Resynchronize);
            }
        }
    } 

    #endregion


    #region Synchronization algorithms

    /// <summary>
    /// Returns false when no master is set; otherwise it detaches all slaves before dropping the
    /// master.
    /// </summary>
    bool ClearReplayMaster()
    {
        if (master == null)
            return false;

        using (CLock lck = new CLock(membersLock))
        {
            // Remove slaves
            foreach (CCPlayerWrapper wrapper in members.Values)
                DetachSlave(wrapper);

            // Remove master playback observers
            Guid guid = master.Id;
            CCLogger.DebugFormat("SyncGroup <<{0}>> ClearReplayMaster Master <<{1}>> with state {2} removed", id, guid, master.Status);
            master = null;
        }
        return true;
    }

    /// <summary>
    /// The condition holds only when the group has at least one member and every member's Command
    /// is Play; for example two members with Play and Stop give false. Returns whether this differs
    /// from the stored bCondition, which is then updated.
    /// </summary>
    bool ConditionChanged()
    {
        bool condition;
        using (CLock lck = new CLock(membersLock))
        {
            condition = members.Count == 0 ? false : true;
            foreach (CCPlayerWrapper wrapper in members.Values)
                condition = condition && wrapper.Command == CCPlayerCommand.Play;

            bool change = condition != bCondition;
            bCondition = condition;
            return change;
        }
    }

    void StartUpdateTimer()
    {
        // A timer is created only when none is pending; the Infinite period makes it fire once
        // after timeoutUpdate.
        if (tmrUpdate == null)
            tmrUpdate = new Timer(Update, null, timeoutUpdate, Timeout.Infinite);
    }

    void Update(object state)
    {
        using (CLock lck = new CLock(membersLock))    
        {
            bool force = bForceUpdate;
            bForceUpdate = false;
            // Clearing bCondition makes ConditionChanged report a change whenever all members
            // still play, which forces a re-election.
            if (force)
                bCondition = false;
            // A master is re-elected when the all-play condition changes, or when it holds but the
            // master is missing or no longer Playing or Paused; if the condition turned false the
            // master is only cleared.
            if (ConditionChanged() || (bCondition && (master == null || !CanBeMaster(master)))) 
            {
                ClearReplayMaster();

                if (bCondition) // re-elect
                {
                    // A member whose id equals the group id is preferred as master.
                    if (members.ContainsKey(id) && CanBeMaster(members[id]))
                        master = members[id];
                    else // take ready player
                    {
                        // Linear scan for the first member that can be master: with three members
                        // where only the third is Paused, index stops at 2; if none qualifies
                        // index reaches Length and master becomes null, as it does for an empty
                        // array.
                        int index = 0;
                        CCPlayerWrapper[] arrMembers = new CCPlayerWrapper[members.Count];
                        members.Values.CopyTo(arrMembers, 0);
                        if (0 < arrMembers.Length)
                            while (!CanBeMaster(arrMembers[index]))
                                if (++index >= arrMembers.Length)
                                    break;
                        master = index < arrMembers.Length ? arrMembers[index] : null;
                    }
                    if (master != null)
                    {
                        Guid guidMaster = master.Id;
                        CCLogger.DebugFormat("SyncGroup <<{0}>> Update New master assigned: <<{1}>> with state {2}", id, guidMaster, master.Status);
                    }
                    else
                    {
                        CCLogger.DebugFormat("SyncGroup <<{0}>> Update No master found", id);
                    }
                }
            }
            // AttachSlave skips the master and already attached members, so this loop only adds
            // new slaves.
            if (bCondition && master != null)
                foreach (CCPlayerWrapper wrapper in members.Values)
                    AttachSlave(wrapper);
            
            // The timer is re-armed only when bForceUpdate is set again; otherwise the field is
            // cleared so the next StartUpdateTimer can arm a new one.
            tmrUpdate = bForceUpdate ? new Timer(Update, null, timeoutUpdate, Timeout.Infinite) : null;
        }
    }

    bool AttachSlave(CCPlayerWrapper player)
    {
        // The master is never attached to itself, and a null player is ignored.
        if (master != null && player != null && master.Id != player.Id)
        {
            using (CLock lck = new CLock(membersLock))
            {
                // Return on already registered
                if (slaves.Contains(player.Id))
                    return false;

                if (master.AttachReplaySlave(player))
                {
                    // The id is recorded only after the master accepts the slave, so slaves lists
                    // exactly the attached members.
                    slaves.Add(player.Id);
                    CCLogger.DebugFormat("SyncGroup <<{0}>> AttachSlave New slave <<{1}>> added to master <<{2}>>", id, player.Id, master.Id);
                    return true;
                }
            }
        }
        return false;
    }

    bool DetachSlave(CCPlayerWrapper player)
    {
        if (master != null && player != null && master.Id != player.Id)
        {
            using (CLock lck = new CLock(membersLock))
            {
                // Return on not registered
                if (!slaves.Contains(player.Id))
                    return false;

                if (master.DetachReplaySlave(player))
                {
                    // The id is removed only when the master confirms the detach, so a failed
                    // detach leaves it listed.
                    slaves.Remove(player.Id);
                    CCLogger.DebugFormat("SyncGroup <<{0}>> DetachSlave Slave <<{1}>> removed from master <<{2}>>", id, player.Id, master.Id);
                    return true;
                }
            }
        }
        return false;
    }

    static bool CanBeMaster(CCPlayerWrapper player)
    {
        // Only a Playing or Paused player can be master, and only when the player component is
        // installed.
        return (CCPlayer.PlayerInstalled &&
                (player.Status == CCPlayerStatus.Playing ||
                 player.Status == CCPlayerStatus.Paused
                ));
    } 
    #endregion 


    void Resynchronize(Task[] tasks)
    {
        using (CLock lck = new CLock(membersLock))
        {
            CCPlayerWrapper wrapper = master;
            if (wrapper == null)
                // No master and no synchronization available
                return;

            // The master's time code is read once and sent as a boxed long, matching
            // SetGotoTimeCode, to every member including the master.
            long gotoFrame = wrapper.CurrentTimeCode;
            foreach (CCPlayerWrapper w in members.Values)
                Task.Factory.StartNew(w.SetGotoTimeCode, gotoFrame);
        }
    }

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


    private void Cleanup()
    {
        // Setting the flag first makes later Register and Unregister calls return without changes.
        bDisposed = true;
        if (tmrUpdate != null)
        {
            tmrUpdate.Dispose();
            tmrUpdate = null;
        }
        using (CLock lck = new CLock(membersLock))
        {
            ClearReplayMaster();
            // Members are unhooked so they stop reporting to this group and show no group id.
            foreach (CCPlayerWrapper wrapper in members.Values)
            {
                wrapper.SyncMonitor = null;
                wrapper.Master = Guid.Empty;
            }
            members.Clear();
        }
    }


    private Guid id = Guid.Empty;
    private Dictionary<Guid, CCPlayerWrapper> members = null;
    private object membersLock = null;
    private bool bDisposed = false;

    private Timer tmrUpdate = null;
    /// <summary>
    /// Delay in milliseconds before the one-shot Update runs.
    /// </summary>
    private const int timeoutUpdate = 200;
    private bool bForceUpdate = false;
    /// <summary>
    /// Last result of the all-members-play check computed by ConditionChanged.
    /// </summary>
    bool bCondition = false;
    CCPlayerWrapper master = null;
    /// <summary>
    /// Ids of members currently attached as replay slaves to master.
    /// </summary>
    List<Guid> slaves = null;
}
