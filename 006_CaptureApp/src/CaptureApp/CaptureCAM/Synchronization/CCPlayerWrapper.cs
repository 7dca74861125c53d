/*
 * Wraps one CCPlayer so that synchronization commands can run on it from a dedicated background
 * thread. The constructor makes the wrapper the player's SyncMonitor and starts that thread.
 * AddTask enqueues a command code and its argument under queueLock and signals newTaskEvent. Run
 * then drains the queue and calls ExecuteTask outside the lock. Notifications from the player are
 * passed on, with the wrapper as sender, to whichever monitor was set through SyncMonitor. The
 * public Seek and Set methods call the player directly on the caller's thread instead of using the
 * queue, and Dispose detaches from the player, empties the queue and wakes the thread so its loop
 * can end.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using System.Runtime.InteropServices;

namespace qualelia.CaptureCAM.Synchronization
{
    class CCPlayerWrapper : ISyncMonitor, IDisposable
    {
        CCPlayer player;

        /// <summary>
        /// Receiver of forwarded notifications; the owning group sets it on register and sets it
        /// back to null when it drops the wrapper.
        /// </summary>
        ISyncMonitor syncMonitor;
        /// <summary>
        /// Id of the group this wrapper is registered in, or Guid.Empty when it is in none; this
        /// class only stores it, and SyncGroup reads and writes it.
        /// </summary>
        Guid master;

        bool bDisposed;
        
        Thread executionThread;
        /// <summary>
        /// Pending commands as pairs of a SynchronizedCommands value cast to int and its boxed
        /// argument, processed first in, first out.
        /// </summary>
        Queue<Tuple<int, Object>> queueTasks;
        object queueLock;
        /// <summary>
        /// Auto-reset, so one Set wakes Run once; Run then empties the whole queue, so several Sets
        /// before it wakes still get every queued task run.
        /// </summary>
        AutoResetEvent newTaskEvent;


        /// <summary>
        /// Notification for ISyncMonitor interface
        /// Called by a monitorised CCPlayer object to notify any change in its internal status
        /// </summary>
        /// <param name="sender">Player object which call the method</param>
        /// <param name="e">Event arguments which encapsulate different notification types</param>
        public virtual void Notify(Object sender, SyncMonitorNotifyArgs e)
        {
            // Copied into a local so that a concurrent set to null between the check and the call
            // cannot cause a null dereference.
            ISyncMonitor monitor = syncMonitor;

            if (monitor != null)
            {
                monitor.Notify(this, e);
            }
        }



        internal CCPlayerWrapper(CCPlayer player)
        {
            master = Guid.Empty;

            syncMonitor = null;
            bDisposed = false;

            this.player = player;
            // From here on the player's status changes arrive in Notify.
            this.player.SyncMonitor = this;

            queueLock = new object();
            queueTasks = new Queue<Tuple<int,object>>();
            newTaskEvent = new AutoResetEvent(false);

            executionThread = new Thread(Run);
            // The thread name carries the player id, which tells one player's synchronization
            // thread from another's.
            executionThread.Name = String.Format("Synchronization thread {0}", player.Id.ToString());
            executionThread.Start();
        }


        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !bDisposed)
            {
                // Set first so that AddTask stops enqueuing and the Run loop stops taking tasks.
                bDisposed = true;
                player.SyncMonitor = null;
                player = null;

                using (CLock l = new CLock(queueLock))
                {
                    queueTasks.Clear();
                    // Wakes Run if it is blocked in WaitOne, so it sees bDisposed and leaves its
                    // loop.
                    newTaskEvent.Set();

                    if (executionThread.ThreadState != ThreadState.Unstarted)
                    {
                        // Waits at most one second for the thread to end; disposal continues after
                        // that whether or not it has ended.
                        executionThread.Join(1000);
                    }
                    executionThread = null;

                    if (newTaskEvent != null)
                    {
                        newTaskEvent.Dispose();
                    }
                    newTaskEvent = null;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal Guid Id
        {
            // Each forwarded property reads the player on every call; after Dispose the player
            // field is null, so they are only usable before disposal.
            get { return player.Id; }
        }


        internal CCPlayerStatus Status
        {
            get { return player.Status; }
        }


        internal CCPlayerCommand Command
        {
            get { return player.Command; }
        }


        internal double ReplaySpeed
        {
            get { return player.ReplaySpeed; }
        }


        internal bool IsReversePlay
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return player.IsReversePlay; }
        }


        internal bool KeyFramesOnly
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return player.KeyFramesOnly; }
        }


        internal long GotoTimeCode
        {
            get { return player.GotoTimeCode; }
        }


        internal long CurrentTimeCode
        {
            get { return player.CurrentTimeCode; }
        }


        internal bool CanBeSynchronizationMaster
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return player.CanBeSynchronizationMaster; }
        }


        internal Guid Master
        {
            get { return master; }

            set {
                master = value;
            }
        }


        internal ISyncMonitor SyncMonitor
        {
            set
            {
                syncMonitor = value;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal bool AttachReplaySlave(CCPlayerWrapper wrapper)
        {
            // Passes the other wrapper's inner player, so both wrappers must still be undisposed.
            return player.AttachReplaySlave(wrapper.player);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal bool DetachReplaySlave(CCPlayerWrapper wrapper)
        {
            return player.DetachReplaySlave(wrapper.player);
        }

        internal void AddTask(SynchronizedCommands task, Object args)
        {
            // Checked again under the lock because Dispose may set the flag between this test and
            // taking the lock.
            if (!bDisposed)
            {
                using (CLock l = new CLock(queueLock))
                {
                    if (!bDisposed)
                    {
                        // The enum is stored as an int in the tuple and cast back in Run before
                        // ExecuteTask.
                        queueTasks.Enqueue(Tuple.Create((int)task, args));
                        newTaskEvent.Set();
                    }
                }
            }
        }

        internal void Seek(Object nrFrames)
        {
            // Unboxing cast: the argument must be a boxed int exactly; a boxed long such as 5L
            // throws InvalidCastException.
            player.SeekUnsync((int)nrFrames);
        }

        internal void SetReplaySpeed(Object speed)
        {
            player.SetReplaySpeedUnsync((double)speed);
        }

        internal void SetGotoTimeCode(Object gotoTimeCode)
        {
            player.SetGotoTimeCodeUnsync((long)gotoTimeCode);
        }


        internal void SetCommand(Object command)
        {
            player.SetCommandUnsync((CCPlayerCommand)command);
        }

        internal void SetKeyFramesOnly(Object keyFramesOnly)
        {
            player.SetKeyFramesOnlyUnsync((bool)keyFramesOnly);
        }

        internal void ForceStatusChange()
        {
            player.ForceStatusChange();
        }

        internal void OnSynchronizationUpdate()
        {
            player.OnSynchronizationUpdate();
        }

        void Run()
        {
            while (!bDisposed)
            {
                try
                {
                    newTaskEvent.WaitOne();
                    // One wake-up drains every queued task, not just one.
                    while (queueTasks.Count > 0 && !bDisposed)
                    {
                        using (CLock l = new CLock(queueLock))
                        {
                            if (!bDisposed)
                            {
                                var t = queueTasks.Dequeue();
                                // The lock is released before the task runs, so AddTask callers
                                // are not blocked while the player works.
                                l.Unlock();
                                ExecuteTask((SynchronizedCommands)t.Item1, t.Item2);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions, for example from an argument of the wrong boxed type, are logged
                    // and the loop goes back to waiting.
                    qualeliaLogger.Log(ex.Message);
                }
            }
        }


        void ExecuteTask(SynchronizedCommands task, Object args)
        {
            // A code not listed here does nothing in the switch, but it still triggers
            // ForceStatusChange below.
            switch (task)
            {
                case SynchronizedCommands.Seek:
                    player.SeekUnsync((int)args);
                    break;
                case SynchronizedCommands.SetGotoTimeCode:
                    player.SetGotoTimeCodeUnsync((long)args);
                    break;
                case SynchronizedCommands.SetReplaySpeed:
                    player.SetReplaySpeedUnsync((double)args);
                    break;
                case SynchronizedCommands.SetCommand:
                    player.SetCommandUnsync((CCPlayerCommand)args);
                    break;
                case SynchronizedCommands.SetKeyFramesOnly:
                    player.SetKeyFramesOnlyUnsync((bool)args);
                    break;
            }

            // Called after every task so that the player reports its new state.
            player.ForceStatusChange();
        }
    }
}
