using qualelia.CaptureCAM.Data;
using brisaRia.Interfaces;
using System;
using System.Diagnostics;

namespace brisaRia.VideoSources
{
    public class CameraLiveStreamer : IVideoFrameGenerator, IDisposable
    {
        private IRtspReadyCamera _camera;
        private IPlaybackParams _playbackParams;
        private Stopwatch _sw;

        public bool IsRunning { get; private set; }
        public event EventHandler<GeneratedFrameEventArgs> OnFrameGenerated;
        public event EventHandler OnEOS;

        public CameraLiveStreamer(IRtspReadyCamera camera)
        {
            _camera = camera ?? throw new ArgumentNullException("camera");
            _sw = new Stopwatch();
        }

        private void OnFrameReceived(object sender, CVideoFrame frame)
        {
            if (frame?.Data is null || frame.DataSize <= 0)
                return;

            if (_sw.IsRunning == false)
            {
                if (frame.Type != FrameType.I)
                    return;

                OnFrameGenerated?.Invoke(this, new GeneratedFrameEventArgs() { Timestamp = 0, Frame = frame });
                _sw.Start();
            }
            else
            {
                var ts = _sw.ElapsedMilliseconds;
                // Elapsed milliseconds are cast to uint, which wraps after about 49.7 days of
                // continuous streaming.
                OnFrameGenerated?.Invoke(this, new GeneratedFrameEventArgs() { Timestamp = (uint)ts, Frame = frame });
            }
        }

        object _lock = new object();

        /// <summary>
        /// Checks twice, once under _lock, so concurrent Start calls subscribe only once. Throws
        /// for null parameters or a non-live mode and leaves the streamer stopped.
        /// </summary>
        public void Start(IPlaybackParams playbackParams)
        {
            if (IsRunning)
                return;

            lock (_lock)
            {
                if (IsRunning)
                    return;

                _playbackParams = playbackParams ?? throw new ArgumentNullException("playbackParams");
                if (playbackParams.Mode != Enums.PlaybackMode.Live)
                    throw new ArgumentOutOfRangeException("Mode", "Only 'live' mode allowed here!");

                _camera.LiveFrameReceived += OnFrameReceived;
                IsRunning = true;
            }
        }

        public void Stop()
        {
            if (!IsRunning)
                return;

            lock (_lock)
            {
                if (!IsRunning)
                    return;

                _camera.LiveFrameReceived -= OnFrameReceived;
                _sw.Reset();
                IsRunning = false;
            }
        }

        /// <summary>
        /// Disposing only stops streaming; the camera is not released.
        /// </summary>
        public void Dispose(bool disposing)
        {
            Stop();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CameraLiveStreamer()
        {
            Dispose(false);
        }
    }
}
