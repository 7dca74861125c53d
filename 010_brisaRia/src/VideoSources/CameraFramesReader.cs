/*
 * Plays recorded video back at paced speed on a background task. Start accepts only replay-mode
 * parameters and runs Generate. Generate seeks the reader to BeginTime, reads batches of frames
 * and waits between frames for the recorded gap divided by speed. It then raises OnFrameGenerated
 * with a running millisecond timestamp, and it ends at EndTime, at end of stream, on the stop
 * event or on an exception. Stop signals the event and blocks until the task ends. The lock and
 * IsRunning keep Start and Stop from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using qualelia.CaptureCAM.Data;
using qualelia.Logging;
using brisaRia.Enums;
using brisaRia.Interfaces;

namespace brisaRia.VideoSources
{
    /// <summary>
    /// Wrapper for replay generator thread.
    /// </summary>
    public class CameraFramesReader : IVideoFrameGenerator, IDisposable
    {
        public const int MS_IN_SEC = 1000;            // Millisecond in 1 second.
        public const int NS100_IN_SEC = 10000000;    // 100-nanoseconds in 1 second.
        public const int NS100_IN_MS = 10000;        // 100-nanoseconds in 1 millisecond.
        /// <summary>
        /// Each reader call requests speed times this many frames, but at least 1. Speed 2 gives
        /// 20, and speed 0.05 gives 0.5, which is raised to 1.
        /// </summary>
        public const int QUALELIA_SPEED_MULTIPLICATION = 10;

        private readonly IVideoReader               _videoReader;
        private IPlaybackParams                     _playbackParams;

        private Task                                _genTask;
        /// <summary>
        /// Stop signals this event. Generate polls it after each read and waits on it instead of
        /// sleeping, so a stop cuts a pause short.
        /// </summary>
        private AutoResetEvent                      _stopEvent;

        private object _lock = new object();

        public event EventHandler<GeneratedFrameEventArgs> OnFrameGenerated;

        public event EventHandler OnEOS;

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Ссылка на видеоресурс для отладки
        /// </summary>
        public IVideoReader VideoReader 
        {
            get
            {
                return _videoReader;
            }
        }

        public CameraFramesReader(IVideoReader videoReader)
        {
            _videoReader = videoReader ?? throw new ArgumentNullException("videoReader");
            _stopEvent = new AutoResetEvent(false);
        }

        /// <summary>
        /// The unlocked test skips the lock on repeat calls. The locked test stops two racing
        /// callers from both starting a task.
        /// </summary>
        public void Start(IPlaybackParams playbackParams)
        {
            if (this.IsRunning)
                return;

            lock (_lock)
            {
                if (this.IsRunning)
                    return;

                // Clears a signal left by an earlier Stop, so the new run does not end at once.
                _stopEvent.Reset();

                _playbackParams = playbackParams ?? throw new ArgumentNullException("playbackParams");
                if (playbackParams.Mode != PlaybackMode.Replay)
                    throw new ArgumentOutOfRangeException("Mode", @"Only 'replay' mode allowed here!");
                
                // Generate clears IsRunning in its finally block when the run ends.
                _genTask = Task.Run(new Action(Generate));
                this.IsRunning = true;
            }
        }

        /// <summary>
        /// Blocks until Generate has returned. Exceptions from the wait are logged and not thrown.
        /// </summary>
        public void Stop()
        {
            if (!this.IsRunning)
                return;

            lock (_lock)
            {
                if (!this.IsRunning)
                    return;

                if (_stopEvent != null)
                    _stopEvent.Set();

                if (_genTask == null)
                    return;
                
                try
                {
                    _genTask.Wait();
                    _genTask.Dispose();
                    _genTask = null;
                }
                catch (Exception ex)
                {
                    RtspLogger.Log(Level.Exception, "CameraFramesReader Stop Exception occurred: {0}",  ex.Message);
                }
            }
        }

        private void Generate()
        {
            RtspLogger.Log(Level.Debug, "CameraFramesReader.Generate(): STARTED!");
            
            // Rate of generated frames in inner frame values.
            double frameInterval = 1 / _playbackParams.Speed;
            // Batch size for every Goto and Next call in this run.
            int maxFramesCount = (int) Math.Max(1, _playbackParams.Speed * QUALELIA_SPEED_MULTIPLICATION);

            bool eos = false;
            // A null BeginTime throws here. The catch logs it, and the finally closes the reader
            // and clears IsRunning without raising OnEOS.
            DateTime curTime = _playbackParams.BeginTime.Value;

            uint curTimestamp = 0;
            long curCameraTs = 0;
            var stopwatch = new Stopwatch();

            List<CVideoFrame> buff = null;

            try
            {
                // Goto returns the first batch, which is played together with the first batch from
                // Next.
                buff = _videoReader.Goto(curTime, maxFramesCount);
                bool shouldStop = false;

                while (true)
                {
                    List<CVideoFrame> newFrames = _videoReader.Next(maxFramesCount, ref eos);

                    if (_stopEvent.WaitOne(0))
                        break;

                    // An empty batch without eos is read again at once. With eos, the frames still
                    // buffered are played before leaving.
                    if (newFrames == null 
                        || newFrames.Count <= 0)
                    {
                        if (!eos)
                            continue;
                    }
                        
                    if (newFrames == null)
                        newFrames = new List<CVideoFrame>();

                    buff.AddRange(newFrames);

                    for (var i = 0; i < buff.Count; i++)
                    {
                        var frame = buff[i];
                        if (frame?.Data == null)
                            continue;
                    
                        // dv is the recorded gap in milliseconds, since Begin is in 100 ns units.
                        // Begin values 400000 apart give 40, and the first frame gets 0.
                        long dv = 0;
                        if (curCameraTs != 0)
                            dv = (frame.Begin - curCameraTs) / NS100_IN_MS;
                        
                        curCameraTs = frame.Begin;

                        // frameInterval is 1/speed, so a 40 ms gap at speed 2 becomes 20 ms.
                        uint ms = (uint) (dv * frameInterval);

                        // NOTE garreNix LiveStream can delay sometimes, then we should not wait too much.
                        int deltaTimeMs = (int)stopwatch.ElapsedMilliseconds;
                        // Time already spent since the previous frame is subtracted, so late
                        // frames shorten the wait, never below 0.
                        int sleepingTimeMs = Math.Max(0, (int) ms - deltaTimeMs);

                        // First of all, checking stop event main purposes
                        if (_stopEvent.WaitOne(sleepingTimeMs))
                        {
                            shouldStop = true;
                            break;
                        }
                        
                        // Times the span from this emission to the next frame's wait.
                        stopwatch.Restart();
                        
                        // Smooth current timestamp with interpolation.
                        curTimestamp += ms; // Rate of generated frames in real recording values.

                        // Handlers run synchronously on the generator task, so slow handlers delay
                        // the next frame.
                        OnFrameGenerated?.Invoke(this, new GeneratedFrameEventArgs
                        {
                            Timestamp = curTimestamp,
                            Frame = frame
                        });

                        // curTime moves by the unscaled recorded gap, so EndTime is compared in
                        // recording time.
                        curTime = curTime.AddMilliseconds(dv);
                        if ((_playbackParams.EndTime.HasValue == false || 
                             curTime < _playbackParams.EndTime.Value) &&
                             !_stopEvent.WaitOne(0))
                                continue;

                        // Reaching EndTime, or a stop seen here, also counts as end of stream, so
                        // OnEOS is raised. A stop caught during the wait above does not raise it.
                        shouldStop = eos = true;
                        break;
                    }

                    // Every buffered frame is released after each pass, including frames not yet
                    // played when the loop broke.
                    foreach (var frame in buff)
                        frame.Release();

                    buff.Clear();
                    
                    if (shouldStop || eos)
                        break;
                }
            }
            catch (Exception ex)
            {
                RtspLogger.Log(Level.Exception, "CameraFramesReader Generate Exception occurred: {0}",  ex.Message);
            }
            finally
            {
                // The reader is closed on every exit path, including exceptions.
                if (_videoReader != null)
                    _videoReader.CloseReader();

                if (buff != null)
                {
                    foreach (var frame in buff)
                        frame.Release();
                }

                this.IsRunning = false;
                stopwatch.Stop();

                // OnEOS is raised on a separate task after IsRunning is already false, so handlers
                // see the reader as stopped.
                if (eos)
                {
                    Task.Factory.StartNew(() =>
                                             {                                            
                                                  if (OnEOS != null)
                                                      OnEOS(this, new EventArgs());
                                             });
                }

                RtspLogger.Log(Level.Debug, "CameraFramesReader.Generate(): STOPPED.");
            }
        }
        
        #region Disposable
        /// <summary>
        /// Stops the generator before disposing the event it waits on.
        /// </summary>
        public void Dispose(bool disposing)
        {
            this.Stop();

            if (_stopEvent == null)
                return;

            _stopEvent.Dispose();
            _stopEvent = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CameraFramesReader()
        {
            Dispose(false);
        }
        #endregion Disposable
    }
}
