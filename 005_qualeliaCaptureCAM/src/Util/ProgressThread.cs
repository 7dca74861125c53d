/*
 * Drives every loading animation from one background thread. About every IntervalMs it advances a
 * frame counter modulo FrameCount and calls each subscriber's ProgressChanged with the frame plus
 * that subscriber's ImageIndexOffset. The thread is created by the first Subscribe and waits on
 * evWake while the subscriber list is empty; Subscribe wakes it. GetInstance creates the shared
 * instance lazily. Kill stops the thread and clears the instance, so a later GetInstance builds a
 * new one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Util
{
    /// <summary>
    /// One clock for every loading animation: it steps through the 8 animation frames and tells each
    /// subscriber the frame as an image index (frame + the subscriber's ImageIndexOffset). The thread
    /// runs only while there are subscribers.
    /// </summary>
    class ProgressThread
    {
        public const int FrameCount = 8;
        const int IntervalMs = 100;

        static readonly object instanceLock = new object();
        static ProgressThread instance;

        readonly object subscribersLock = new object();
        readonly List<IProgress> subscribers = new List<IProgress>();
        /// <summary>
        /// One event both wakes the idle thread on Subscribe and cuts the frame wait short on Kill.
        /// </summary>
        readonly AutoResetEvent evWake = new AutoResetEvent(false);
        Thread thread;
        /// <summary>
        /// Volatile, so the Run loop sees Kill's flag without taking a lock.
        /// </summary>
        volatile bool killed;
        /// <summary>
        /// Written only by the animation thread and read by GetCurrentIndex from other threads; it
        /// stays in the range 0 to FrameCount-1.
        /// </summary>
        int currentFrame;

        public static ProgressThread GetInstance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                    instance = new ProgressThread();
                return instance;
            }
        }

        /// <summary>
        /// Never creates an instance; it reports false with null before the first GetInstance or
        /// after Kill.
        /// </summary>
        public static bool TryGetInstance(out ProgressThread th)
        {
            lock (instanceLock)
            {
                th = instance;
                return th != null;
            }
        }

        public void Subscribe(IProgress progress)
        {
            // After Kill, subscriptions are ignored, so no new thread is started.
            if (progress == null || killed)
                return;
            lock (subscribersLock)
            {
                // Duplicates are not added, so each subscriber gets exactly one call per frame.
                if (!subscribers.Contains(progress))
                    subscribers.Add(progress);
                // Checked inside the lock, so two concurrent subscribers cannot start two threads.
                if (thread == null)
                {
                    thread = new Thread(Run) { IsBackground = true, Name = "ProgressThread" };
                    thread.Start();
                }
            }
            evWake.Set();
        }

        public void UnSubscribe(IProgress progress)
        {
            // The thread keeps running and goes back to waiting once it sees an empty list.
            lock (subscribersLock)
                subscribers.Remove(progress);
        }

        public int GetCurrentIndex(IProgress progress)
        {
            return GetCurrentIndex(progress == null ? 0 : progress.ImageIndexOffset);
        }

        public int GetCurrentIndex(int offset)
        {
            // For example, offset 16 at frame 3 gives 19.
            return offset + currentFrame;
        }

        public void Kill()
        {
            killed = true;
            evWake.Set();
            Thread th = thread;
            // Kill may be called from a ProgressChanged handler on the animation thread itself,
            // which must not join itself; otherwise it waits at most one second.
            if (th != null && th != Thread.CurrentThread)
                th.Join(1000);
            lock (instanceLock)
            {
                // Cleared only if this is still the current instance.
                if (instance == this)
                    instance = null;
            }
        }

        void Run()
        {
            while (!killed)
            {
                IProgress[] current;
                lock (subscribersLock)
                    current = subscribers.ToArray();

                if (current.Length == 0)
                {
                    // nothing to animate: wait until someone subscribes
                    evWake.WaitOne();
                    continue;
                }

                // Frame 7 wraps to 0.
                currentFrame = (currentFrame + 1) % FrameCount;
                foreach (IProgress p in current)
                {
                    try
                    {
                        p.ProgressChanged(currentFrame + p.ImageIndexOffset);
                    }
                    catch (Exception ex)
                    {
                        // A failing subscriber is logged and the others still get the frame.
                        Logging.HandleSilent(ex, "ProgressThread ProgressChanged");
                    }
                }
                // The timed wait acts as the frame delay; Subscribe or Kill can end it early.
                evWake.WaitOne(IntervalMs);
            }
        }
    }
}
