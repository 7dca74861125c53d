/*
 * Picks which alternative live stream suits the player's current display size and waits until the
 * streaming client reports the chosen stream as ready. The selection methods read the player's
 * size, aspect-ratio setting and display manager, and ask each CCLiveStreamData whether it fits or
 * how well it scores. When a switch is needed but the stream is not ready,
 * StartCheckingIfStreamIsReady starts a one-shot System.Threading.Timer. OnTimer re-arms that
 * timer every 100 ms until the stream is ready, then raises StreamReady. The streamToWaitFor,
 * bStopTimer and timer fields are shared between the caller's thread and the timer callback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Data;
using System.Threading;

namespace qualelia.CaptureCAM.Streaming
{
    class CCAlternativeLiveStreamPreparer
    {
        /// <summary>
        /// Every call reads the player's size, KeepAspectRatio, Parent, DisplayManager,
        /// StreamingClient and SourceName; none of these values are cached.
        /// </summary>
        protected CCPlayer player;

        /// <summary>
        /// Key of the stream being polled, built by CCLiveStreamData.CreateStreamId; OnTimer reads
        /// it and returns without checking when it is null or empty.
        /// </summary>
        protected string streamToWaitFor;

        /// <summary>
        /// True whenever no wait is active. It is set before a timer is disposed and when the
        /// stream becomes ready, so a callback that is already queued returns without doing
        /// anything.
        /// </summary>
        protected bool bStopTimer = true;
        /// <summary>
        /// One-shot timer (due 100 ms, period 0) that OnTimer re-arms itself; null when no wait has
        /// been started or after teardown.
        /// </summary>
        protected Timer timer;

        /// <summary>
        /// Initializes a new instance of the <see cref="CCAlternativeLiveStreamPreparer"/> class.
        /// </summary>
        /// <param name="player">The player.</param>
        public CCAlternativeLiveStreamPreparer(CCPlayer player)
        {
            this.player = player;

            timer = null;
            bStopTimer = true;
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // The field is copied to a local so the null check and the Dispose act on the same
            // instance even if the field changes meanwhile.
            Timer t = this.timer;

            if (t != null)
            {
                // The flag is raised before Dispose because a callback already running or queued
                // is not stopped by Dispose; it sees the flag and returns.
                bStopTimer = true;
                t.Dispose();
                this.timer = null;
            }
        }

        /// <summary>
        /// Gets the alternative stream that is compatible with the display. Returns 0 if no alternative stream is required.
        /// </summary>
        /// <param name="liveStreams">The live streams.</param>
        /// <returns></returns>
        public int GetCompatibleAlternativeStream(CCLiveStreamData[] liveStreams)
        {
            // With fewer than two streams there is nothing to choose between, so 0 (the original
            // stream) is returned.
            if ((liveStreams == null) || (liveStreams.Length <= 1))
            {
                return 0;
            }

            bool KeepAspectRatio = player.KeepAspectRatio;
            int Width = player.Width;
            int Height = player.Height;

            // Without a non-zero size and a parent whose handle exists there is no display area to
            // match against, so 0 is returned.
            if ((Width == 0) || (Height == 0) || (player.Parent == null))
            {
                return 0;
            }

            if (!player.Parent.IsHandleCreated)
            {
                return 0;
            }

            // Sorting a copy leaves the caller's array untouched; CCLiveStreamData's own
            // comparison decides which fitting stream is tried first.
            List<CCLiveStreamData> list = new List<CCLiveStreamData>(liveStreams);
            list.Sort();

            foreach (CCLiveStreamData current in list)
            {
                int DisplayWidth = Width;
                int DisplayHeight = Height;

                // The target size is the part of the player that this stream's picture would
                // occupy after aspect-ratio fitting, so each stream is tested against its own
                // area.
                if (KeepAspectRatio)
                {
                    VideoFormat vr = new VideoFormat();
                    vr.Width = current.Width;
                    vr.Height = current.Height;
                    Rectangle rectangle = new Rectangle(0, 0, player.Width, player.Height);
                    rectangle = player.DisplayManager.MaintainAspectRatio(rectangle, vr);
                    DisplayWidth = rectangle.Width;
                    DisplayHeight = rectangle.Height;
                }

                // The first stream in sorted order that fits wins, and later streams are not
                // examined.
                if (current.FitResolution(DisplayWidth, DisplayHeight))
                {
                    return current.Id;
                }
            }

            // No stream fits, so the original stream (0) is kept.
            return 0;
        }

        /// <summary>
        /// Gets the alternative stream that fits the display best. Returns 0 if no alternative stream is required.
        /// </summary>
        /// <param name="liveStreams">The live streams.</param>
        /// <returns></returns>
        public int GetMostCompatibleAlternativeStream(CCLiveStreamData[] liveStreams)
        {
            if ((liveStreams == null) || (liveStreams.Length <= 1))
            {
                return 0;
            }

            bool KeepAspectRatio = player.KeepAspectRatio;
            int Width = player.Width;
            int Height = player.Height;

            if ((Width == 0) || (Height == 0) || (player.Parent == null))
            {
                return 0;
            }

            if (!player.Parent.IsHandleCreated)
            {
                return 0;
            }

            // Starting at uint.MaxValue means a stream whose score is also uint.MaxValue can never
            // be chosen.
            uint MinScore = uint.MaxValue;

            int BestStream = 0;

            int DisplayWidth;
            int DisplayHeight;

            for (int i = 0; i < liveStreams.Length; ++i)
            {
                CCLiveStreamData current = liveStreams[i];

                // Id 0 stands for the original stream and is never scored.
                if (current.Id == 0)
                    continue;

                DisplayWidth = Width;
                DisplayHeight = Height;

                if (KeepAspectRatio)
                {
                    VideoFormat vr = new VideoFormat();
                    vr.Width = current.Width;
                    vr.Height = current.Height;
                    Rectangle rectangle = new Rectangle(0, 0, player.Width, player.Height);
                    rectangle = player.DisplayManager.MaintainAspectRatio(rectangle, vr);
                    DisplayWidth = rectangle.Width;
                    DisplayHeight = rectangle.Height;
                }

                uint score = current.ScoreResolutionFit(DisplayWidth, DisplayHeight);

                // The comparison is strict, so ties keep the earlier entry: scores 40, 12, 12 for
                // ids 1, 2, 3 select id 2.
                if (score < MinScore)
                {
                    BestStream = current.Id;
                    MinScore = score;
                }
            }

            // This is still 0 when every entry has Id 0 or scores uint.MaxValue.
            return BestStream;
        }

        /// <summary>
        /// Determines whether a switch to another live stream is required for the current display size and can be made now.
        /// </summary>
        /// <value><c>true</c> if another stream is required and ready; otherwise, <c>false</c>.</value>
        public bool IsOtherStreamRequired(CCLiveStreamData[] liveStreams, int currentStream, ref int newStream)
        {
            // The method returns true only when a switch should happen now. It returns true for a
            // different fitting stream that is ready, and for a fall back to the original stream.
            // newStream receives the target id whenever a fitting stream is found, even when false
            // is returned.
            bool KeepAspectRatio = player.KeepAspectRatio;
            int Width = player.Width;
            int Height = player.Height;

            if ((Width == 0) || (Height == 0))
            {
                return false;
            }

            if (player.Parent == null)
            {
                return false;
            }

            if (!player.Parent.IsHandleCreated)
            {
                return false;
            }

            if (player.StreamingClient == null)
            {
                return false;
            }

            // Unlike the Get methods, a single-entry array is still evaluated here.
            if (liveStreams == null)
            {
                return false;
            }

            List<CCLiveStreamData> list = new List<CCLiveStreamData>(liveStreams);
            list.Sort();

            foreach (CCLiveStreamData current in list)
            {
                int DisplayWidth = Width;
                int DisplayHeight = Height;

                if (KeepAspectRatio)
                {
                    VideoFormat vr = new VideoFormat();
                    vr.Width = current.Width;
                    vr.Height = current.Height;
                    Rectangle rectangle = new Rectangle(0, 0, Width, Height);
                    rectangle = player.DisplayManager.MaintainAspectRatio(rectangle, vr);
                    DisplayWidth = rectangle.Width;
                    DisplayHeight = rectangle.Height;
                }

                if (current.FitResolution(DisplayWidth, DisplayHeight))
                {
                    newStream = current.Id;

                    // A fitting stream that differs from the current one is switched to only once
                    // it is ready; an Id of 0 passes the readiness check at once.
                    if (current.Id != currentStream)
                    {
                        // A different live stream is required for the current configuration.

                        return StartCheckingIfStreamIsReady(current.Id);
                    }

                    // Already on the fitting stream, so no switch is needed.
                    return false;
                }
            }

            // No stream fits. Returning to the original stream needs no readiness wait, so the
            // result is true only when an alternative is currently playing.
            newStream = 0;

            return (currentStream != 0);
        }

        public bool StartCheckingIfStreamIsReady(int streamId)
        {
            try
            {
                if (streamId == 0)
                {
                    // Use the original stream.

                    return true;
                }

                // This key is used both to compare with the wait in progress and to query the
                // streaming client.
                string NewStreamToWaitFor = CCLiveStreamData.CreateStreamId(player.SourceName, streamId);

                // When the same stream is requested again while its wait is still running, that
                // timer keeps polling. It is not restarted here, only the current readiness is returned.
                if ((NewStreamToWaitFor == streamToWaitFor) && !bStopTimer && (this.timer != null))
                {
                    // It's the same stream as we were using already.
                    return player.StreamingClient.IsAlternativeLiveStreamReady(NewStreamToWaitFor);
                }

                {
                    // Any earlier wait, for another stream or one already finished, is torn down
                    // before a new check starts.
                    Timer t = this.timer;

                    if (t != null)
                    {
                        bStopTimer = true;
                        t.Dispose();
                        this.timer = null;
                    }
                }

                if (player.StreamingClient == null)
                {
                    // Connection lost.

                    // Should not get here.

                    return false;
                }

                // A stream that is ready already needs no timer.
                if (player.StreamingClient.IsAlternativeLiveStreamReady(NewStreamToWaitFor))
                {
                    // Everything is ready, send off.

                    return true;
                }
                
                // The key and flag are set before the timer is created because the callback reads
                // both.
                streamToWaitFor = NewStreamToWaitFor;
                bStopTimer = false;
                timer = new Timer(OnTimer, null, 100, 0); // Fires once in 100 ms.

                return false;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as not ready; any timer torn down above is not
                // restarted.
                CCLogger.DebugFormat("Failed to check alternative live stream {0} ({1}) is ready: {2}", player.SourceName, streamId, ex);
            }

            return false;
        }

        /// <summary>
        /// Raised from OnTimer on a thread-pool thread, not on the player's UI thread.
        /// </summary>
        public event EventHandler StreamReady;

        /// <summary>
        /// Timer callback that checks readiness once per tick and re-arms the timer with
        /// Change(100, 0) while the stream is not ready, which gives polling at roughly 100 ms
        /// intervals.
        /// </summary>
        protected void OnTimer(object s)
        {
            Exception Ex = null;

            try
            {
                if (bStopTimer)
                {
                    return;
                }

                if (String.IsNullOrEmpty(streamToWaitFor))
                {
                    return;
                }

                CCStreamingClient client = player.StreamingClient;

                if ((client != null) && (client.IsAlternativeLiveStreamReady(streamToWaitFor)))
                {
                    // The flag is set before handlers run, so a later tick or a repeat request for
                    // this stream does not treat the wait as still active.
                    bStopTimer = true;
                    EventHandler handler = StreamReady;
                    if (handler != null)
                        handler(this, EventArgs.Empty);

                    return;
                }

                // The timer is re-armed only while no stop was requested during this tick.
                if (bStopTimer == false)
                {
                    Timer t = timer;
                    if (t != null)
                        t.Change(100, 0);
                }
            }
            catch (Exception ex)
            {
                // After an exception the timer is not re-armed, so polling ends.
                Ex = ex;
                CCLogger.DebugFormat("CCAlternativeLiveStreamPreparer::OnTimer for {0} caused error {1}", streamToWaitFor, Ex);
            }

            return;
        }
    }
}
