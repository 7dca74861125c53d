/*
 * Keeps a registry of players and groups them for synchronized playback, with each group keyed by
 * the id of its master player. Players are wrapped in CCPlayerWrapper on Register, and SetMaster
 * moves a wrapper between groups through AddToGroup and RemoveFromGroup. Lookups of players and
 * groups are made inside a CLock on playersLock. Work on a found SyncGroup (forced updates,
 * synchronized commands) is mostly done after that scope ends. Once disposed, the manager ignores
 * further calls. Registering a player must come before any group call for it: AddToGroup does
 * nothing unless both the player and the master are in the players dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.CaptureCAM.Utility;
using System.Windows.Forms;

namespace qualelia.CaptureCAM.Synchronization
{ 
    internal class SyncManager : IDisposable
    {
        /// <summary>
        /// Created on the first read of Instance; the null check is not done inside a lock.
        /// </summary>
        private static SyncManager singleton = null;

        /// <summary>
        /// Set first in PrivateDispose; most public methods test it and return without effect.
        /// </summary>
        private bool bDisposed;

        /// <summary>
        /// Keyed by master player id; AddToGroup creates each SyncGroup with that same id, so a
        /// group's Id equals its master's id.
        /// </summary>
        private Dictionary<Guid, SyncGroup> groups;

        /// <summary>
        /// Keyed by player Id; holds the wrapper whose Master field records the group the player
        /// belongs to.
        /// </summary>
        private Dictionary<Guid, CCPlayerWrapper> players;
        
        /// <summary>
        /// Guards both dictionaries through CLock scopes.
        /// </summary>
        private object playersLock;

        /// <summary>
        /// Gets the <see cref="qualelia.CaptureCAM.Synchronization.SyncManager"/> singleton instance.
        /// </summary>
        /// <value>The instance.</value>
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

        /// <summary>
        /// Registers the player.
        /// </summary>
        /// <param name="player">The player.</param>
        internal void Register(CCPlayer player)
        {
            // Duplicate registrations and registrations after disposal are ignored without error.
            using (CLock l = new CLock(playersLock))
            {
                if (bDisposed)
                {
                    return;
                }

                if (players.ContainsKey((Guid)player.Id))
                {
                    // All ready registered.

                    return;
                }

                players.Add((Guid)player.Id, new CCPlayerWrapper(player));

                CCLogger.DebugFormat("SyncManager Registered player <<{0}>>", (Guid)player.Id);
            }
        }

        /// <summary>
        /// Unregister the player.
        /// </summary>
        /// <param name="player">The player.</param>
        internal void Unregister(CCPlayer player)
        {
            using (CLock l = new CLock(playersLock))
            {
                if (bDisposed)
                {
                    return;
                }

                if (players.ContainsKey((Guid)player.Id))
                {
                    // The player leaves its group before its wrapper is disposed and dropped, so
                    // no group keeps a disposed wrapper.
                    CCPlayerWrapper p = players[(Guid)player.Id];

                    if (p.Master != Guid.Empty)
                    {
                        RemoveFromGroup(p, p.Master);
                    }

                    if (p != null)
                    {
                        p.Dispose();
                    }

                    players.Remove((Guid)player.Id);

                    CCLogger.DebugFormat("SyncManager Unregistered player <<{0}>>", (Guid)player.Id);
                }
            }
        }

        /// <summary>
        /// Gets the synchronization master for the specified player. Returrned is the player, which is the active synchronization master for the specified <paramref name="player"/>.
        /// </summary>
        /// <param name="player">The player.</param>
        /// <returns></returns>
        internal Guid GetMaster(CCPlayer player)
        {
            CCPlayerWrapper p = null;

            using (CLock l = new CLock(playersLock))
            {
                // An unregistered player reports Guid.Empty, the same value as a player with no
                // master.
                return players.TryGetValue(player.Id, out p) ? p.Master : Guid.Empty;
            }
        }

        /// <summary>
        /// Sets the new synchronization <paramref name="masterId"/> for the specified <paramref name="player"/>. If <paramref name="masterId"/> is Guid.Empty, the specified player is no longer under synchronizationg control.
        /// </summary>
        /// <param name="player">The player.</param>
        /// <param name="masterId">The master id.</param>
        internal void SetMaster(CCPlayer player, Guid masterId)
        {
            // The wrapper is looked up in a short lock scope; AddToGroup and RemoveFromGroup take
            // the lock themselves.
            if (!bDisposed)
            {
                if (player != null)
                {
                    CCPlayerWrapper p = null;
                    bool bFound;

                    using (CLock l = new CLock(playersLock))
                    {
                        bFound = players.TryGetValue(player.Id, out p);
                    }

                    if (bFound)
                    {
                        // Passing Guid.Empty takes the player out of its group; a player with no
                        // master is left as it is.
                        if (masterId == Guid.Empty)
                        {
                            Guid oldMaster = p.Master;

                            if (oldMaster != Guid.Empty)
                            {
                                RemoveFromGroup(p, oldMaster);

                                return;
                            }
                        }
                        else
                        {
                            Guid formerMaster = p.Master;

                            // When switching to a different master, the player leaves the old
                            // group before joining the new one.
                            if ((formerMaster != Guid.Empty) && (formerMaster != masterId))
                            {
                                RemoveFromGroup(p, formerMaster);
                            }

                            // AddToGroup returns at once when masterId already equals p.Master, so
                            // in the same-master case only the forced update below has any effect.
                            AddToGroup(p, masterId);

                            // if formerMaster == masterId, than re-calibration probably requested.
                            if ((formerMaster != Guid.Empty) && (formerMaster == masterId))
                            {
                                // Force the update.

                                SyncGroup group = null;

                                using (CLock l = new CLock(playersLock))
                                {
                                    group = null;
                                    if (groups.TryGetValue(masterId, out group) == false)
                                    {
                                        return;
                                    }
                                }

                                // The update is forced only while the requested master is still
                                // the group's current master.
                                if (group.CurrentMaster != masterId)
                                {
                                    return;
                                }

                                group.ForceUpdate();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the specified <paramref name="player"/> is the current synchronization master.
        /// </summary>
        /// <param name="player">The player.</param>
        /// <returns></returns>
        internal bool IsSynchronizationMaster(CCPlayer player)
        {
            if (!bDisposed)
            {
                if (player != null)
                {
                    SyncGroup group = null;

                    using (CLock l = new CLock(playersLock))
                    {
                        group = null;
                        // The group is found by the player's preferred master id. The answer is
                        // true only if that group's CurrentMaster is this player: a player with id
                        // A that prefers A is master while group A's CurrentMaster is A.
                        if (groups.TryGetValue(player.PreferredSynchronizationMaster, out group) == false)
                        {
                            return false;
                        }
                    }

                    return (group.CurrentMaster == player.Id);
                }
            }

            return false;
        }

        /// <summary>
        /// Updates the the specified <paramref name="player"/>.
        /// </summary>
        /// <param name="player">The player.</param>
        internal void UpdateSynchronization(CCPlayer player)
        {
            if (!bDisposed)
            {
                if (player != null)
                {
                    SyncGroup group = null;

                    using (CLock l = new CLock(playersLock))
                    {
                        group = null;
                        // The group is found by preferred master id, as in
                        // IsSynchronizationMaster; a player without such a group is skipped.
                        if (groups.TryGetValue(player.PreferredSynchronizationMaster, out group) == false)
                        {
                            return;
                        }
                    }

                    group.ForceUpdate();
                }
            }
        }

        /// <summary>
        /// Executes synchronized command with the parameters.
        /// </summary>
        /// <param name="masterId">The master id.</param>
        /// <param name="cmd">The command.</param>
        /// <param name="params">The params.</param>
        internal void ExecSynchronizedCommand(Guid masterId, SynchronizedCommands cmd, params object[] @params)
        {
            // The command is only forwarded; the group runs it outside the lock scope.
            if (!bDisposed && (masterId != Guid.Empty))
            {
                SyncGroup group = null;

                using (CLock l = new CLock(playersLock))
                {
                    group = null;
                    if (groups.TryGetValue(masterId, out group) == false)
                    {
                        return;
                    }
                }

                group.ExecSynchronizedCommand(cmd, @params);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncManager"/> class.
        /// </summary>
        private SyncManager()
        {
            this.groups = new Dictionary<Guid, SyncGroup>();
            this.players = new Dictionary<Guid, CCPlayerWrapper>();

            this.playersLock = new Object();
        }

        #region IDisposable Members

        private void PrivateDispose()
        {
            // The flag is set before entering the lock, so calls that check it without locking
            // stop at once.
            this.bDisposed = true;

            using (CLock l = new CLock(playersLock))
            {
                foreach (IDisposable d in groups.Values)
                {
                    if (d != null)
                    {
                        d.Dispose();
                    }
                }

                this.groups.Clear();
                this.players.Clear();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                PrivateDispose();
            }
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Adds a player to the group keyed by groupId. It first takes the player out of any other
        /// group and makes sure the master itself is registered in its own group.
        /// </summary>
        private void AddToGroup(CCPlayerWrapper player, Guid groupId)
        {
            if (!bDisposed)
            {
                if (player != null)
                {
                    if (groupId != Guid.Empty)
                    {
                        SyncGroup group = null;

                        using (CLock l = new CLock(playersLock))
                        {
                            group = null;

                            // Both ids must be registered, and a player whose Master already
                            // equals groupId is left as it is.
                            if (!players.ContainsKey((Guid)player.Id) || !players.ContainsKey(groupId) || (groupId == player.Master))
                            {
                                return;
                            }

                            if (player.Master != Guid.Empty)
                            {
                                RemoveFromGroup(player, player.Master);
                            }

                            // When A joins B, AddToGroup(B, B) runs first and creates and
                            // registers group B; that inner call skips this branch because the ids
                            // match, so the recursion is one level deep.
                            if (player.Id != groupId)
                            {
                                AddToGroup(players[groupId], groupId);
                            }

                            // A group is created lazily, the first time a player joins its master.
                            if (groups.TryGetValue(groupId, out group) == false)
                            {
                                group = new SyncGroup(groupId);

                                groups[groupId] = group;

                                CCLogger.DebugFormat("SyncManager::AddToGroup: Created/added new group = {0}", (Guid)groupId);
                            }

                            group.Register(player);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The group is found through player.Master; groupId is used only in the registration
        /// check.
        /// </summary>
        private void RemoveFromGroup(CCPlayerWrapper player, Guid groupId)
        {
            if (player != null)
            {
                if (groupId != Guid.Empty)
                {
                    SyncGroup group = null;

                    using (CLock l = new CLock(playersLock))
                    {
                        if (bDisposed)
                        {
                            return;
                        }

                        if (!players.ContainsKey((Guid)player.Id) || !players.ContainsKey(groupId))
                        {
                            // Nothing to do.

                            return;
                        }

                        group = null;

                        if (groups.TryGetValue(player.Master, out group))
                        {
                            // player must be an active player...

                            if (group.Id == player.Id)
                            {
                                // The player is the group's own master, so the whole group is
                                // disposed and removed without unregistering its other members one
                                // by one.
                                CCLogger.DebugFormat("SyncManager::RemoveFromGroup: Removing of group = {0}", (Guid)group.Id);

                                if (group != null)
                                {
                                    group.Dispose();
                                }

                                groups.Remove((Guid)player.Id);

                                return;
                            }

                            // Remove the player from its group...
                            group.Unregister(player);

                            // Remove any empty group.
                            if (group.Count <= 1)
                            {
                                // With at most one member left, the group is dissolved.
                                CCLogger.DebugFormat("SyncManager::RemoveFromGroup: Removing of group = {0}", (Guid)group.Id);

                                if (group != null)
                                {
                                    group.Dispose();
                                }

                                groups.Remove((Guid)group.Id);
                            }
                            return;
                        }

                        // Master is cleared here only when no group exists under player.Master.
                        player.Master = Guid.Empty;
                    }
                }
            }
        }
    }
}
