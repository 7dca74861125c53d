/*
 * Lazily created singleton that tracks registered players, each wrapped in a CCPlayerWrapper and
 * keyed by Id, together with sync groups keyed by their master's Id. AddToGroup moves a player
 * into a master's group, first putting the master in its own group. RemoveFromGroup drops a
 * membership and disposes a group whose master leaves or that shrinks to one member.
 * ExecSynchronizedCommand forwards a command to a master's group. Dictionary work runs under
 * playersLock, and the private overloads take that lock again while the public ones already hold
 * it.
 */
using System;
using System.Collections.Generic;

using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;

// singleton class
internal class SyncManager : IDisposable
{
    static SyncManager singleton = null;
    bool bDisposed;

    Dictionary<Guid, SyncGroup> groups;
    Dictionary<Guid, CCPlayerWrapper> players;
    object playersLock;

    /// <summary>
    /// Built on first access; after Dispose the same disposed instance is still returned.
    /// </summary>
    internal static SyncManager Instance
    {
        get
        {
            if (singleton == null)
            {
                singleton = new SyncManager();
            }
            return singleton;
        }
    }

    private SyncManager()
    {
        groups = new Dictionary<Guid, SyncGroup>();
        players = new Dictionary<Guid, CCPlayerWrapper>();
        playersLock = new object();
    }
    #region IDisposable Members

    protected virtual void Dispose(bool p_bDisposing)
    {
        // With false nothing is released; only explicit Dispose clears state.
        if (!p_bDisposing)
        {
            // finalize was called
        }
        else
        {
            // explicit dispose
            bDisposed = true;
            using (new CLock(playersLock))
            {
                // Groups are disposed, but player wrappers are only dropped from the dictionary
                // here.
                foreach (var grp in groups.Values)
                {
                    if(grp != null)
                        grp.Dispose();
                }
                groups.Clear();
                players.Clear();
            }
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    #endregion


    internal void Register(CCPlayer player)
    {
        using (new CLock(playersLock))
        {
            if (bDisposed)
                return;
            
            // A duplicate registration is ignored and the first wrapper is kept.
            if (players.ContainsKey(player.Id))
                return;
         
            players.Add(player.Id, new CCPlayerWrapper(player));
            CCLogger.DebugFormat("SyncManager Registered player <<{0}>>", player.Id);
        }
    }

    internal void Unregister(CCPlayer player)
    {
        CCPlayerWrapper wrap;
        using (new CLock(playersLock))
        {
            if (bDisposed)
                return;

            if (!players.ContainsKey(player.Id))
                return;

            wrap = players[player.Id];
            // The player leaves its group before its wrapper is disposed.
            if (wrap.Master != Guid.Empty)
                RemoveFromGroup(wrap, wrap.Master);

            if (wrap != null)
                wrap.Dispose();

            players.Remove(player.Id);
            CCLogger.DebugFormat("SyncManager Unregistered player <<{0}>>", player.Id);
        }
    }

    private void AddToGroup(CCPlayerWrapper player, Guid groupId)
    {
        SyncGroup grp;

        if (bDisposed || player == null || groupId == Guid.Empty)
            return;

        grp = null;
        using (new CLock(playersLock))
        {
            if (!players.ContainsKey(player.Id))
                return;

            // The target group id must itself be a registered player, namely the master.
            if (!players.ContainsKey(groupId))
                return;

            // no move when already master is target group
            if(groupId == player.Master)
                return;

            // A player belongs to at most one group, so moving it first removes it from the old
            // one.
            if (player.Master != Guid.Empty)
                RemoveFromGroup(player, player.Master);

            // ensure that master is added also to the group
            if(player.Id != groupId)
                AddToGroup(players[groupId], groupId);

            grp = null;
            // A group is created on its first member and stored under the master's Id.
            if (!groups.TryGetValue(groupId, out grp))
            {
                grp = new SyncGroup(groupId);
                groups[groupId] = grp;
            }
            grp.Register(player);
        }
    }

    internal void AddToGroup(CCPlayer player, Guid groupId)
    {
        CCPlayerWrapper playerW = null;

        if (bDisposed || player == null || groupId == Guid.Empty)
            return;

        playerW = null;
        using (new CLock(playersLock))
        if (players.TryGetValue(player.Id, out playerW))
        {
            AddToGroup(playerW, groupId);
        }
    }

    private void RemoveFromGroup(CCPlayerWrapper player, Guid groupId)
    {
        SyncGroup grp;

        grp = null;

        if(player == null || groupId == Guid.Empty)
            return;

        using (new CLock(playersLock))
        {
            if (bDisposed)
                return;

            if (!players.ContainsKey(player.Id))
                return;

            if (!players.ContainsKey(groupId))
                return;

            grp = null;
            // The group is found through the player's current Master. groupId only has to name a
            // registered player.
            if (groups.TryGetValue(player.Master, out grp))
            {
                // When the master itself leaves, its whole group is disposed and removed.
                if (grp.Id == player.Id)
                {
                    if (grp != null)
                        grp.Dispose();

                    groups.Remove(player.Id);
                }
                else
                {
                    grp.Unregister(player);
                    // Group A holding A and B: removing B leaves a count of 1, so the group is
                    // disposed and removed.
                    if (grp.Count <= 1)
                    {
                        Guid id = grp.Id;
                        if (grp != null)
                            grp.Dispose();
                        
                        groups.Remove(id);
                    }
                }
            }
            else
            {
                // Without a matching group the player is simply marked as ungrouped.
                player.Master = Guid.Empty;
            }
        }
    }

    internal void RemoveFromGroup(CCPlayer player, Guid groupId)
    {
        CCPlayerWrapper playerW = null;

        if (bDisposed || player == null || groupId == Guid.Empty)
            return;

        playerW = null;
        using (new CLock(playersLock))
        if (players.TryGetValue(player.Id, out playerW))
        {
            RemoveFromGroup(playerW, groupId);
        }
    }

    internal Guid GetMaster(CCPlayer player)
    {
        CCPlayerWrapper playerW = null;
        using (new CLock(playersLock))
            return players.TryGetValue(player.Id, out playerW) ? playerW.Master : Guid.Empty;
    }

    internal void ExecSynchronizedCommand(Guid masterId, SynchronizedCommands cmd, Object[] @params)
    {
        SyncGroup grp;
        if (bDisposed || masterId == Guid.Empty)
            return;

        grp = null;
        using (new CLock(playersLock))
        {
            // An id without a group does nothing; the command runs while playersLock is held.
            if (!groups.TryGetValue(masterId, out grp))
                return;
            grp.ExecSynchronizedCommand(cmd, @params);
        }
    }
}
