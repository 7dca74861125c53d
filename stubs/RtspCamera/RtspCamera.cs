// Stand-in for an H.264 camera of the recording server, as brisaRia sees it (IRtspReadyCamera):
// it sends the frames of an H.264 stream live at its frame rate, over and over, and keeps a
// recording of the same frames over a time range, read with RecordingReader.
using System;
using System.Collections.Generic;
using System.Threading;
using brisaRia.Interfaces;
using qualelia.CaptureCAM.Data;

namespace RtspCamera
{
    public class RtspCamera : IRtspReadyCamera, IDisposable
    {
        /// <summary>FOURCC 'H264'.</summary>
        public const uint H264_FOURCC = 875967048u;

        readonly string _name;
        readonly string _id;
        readonly object _liveLock = new object();
        Timer _liveTimer;
        int _liveIndex;
        CVideoFrame _lastKeyFrame;

        public RtspCamera(string name, string id, H264Stream stream, int fps, DateTime recordingBegin, DateTime recordingEnd)
        {
            _name = name;
            _id = id;
            Stream = stream;
            Format = new VideoFormat
            {
                Width = stream.Width,
                Height = stream.Height,
                FrameDuration = TimeSpan.TicksPerSecond / fps,
                GopSize = stream.GopSize,
                ColorFormat = H264_FOURCC
            };
            RecordingBegin = recordingBegin;
            RecordingEnd = recordingEnd;
        }

        public H264Stream Stream { get; }
        public VideoFormat Format { get; }
        public DateTime RecordingBegin { get; }
        public DateTime RecordingEnd { get; }

        public event EventHandler<CVideoFrame> LiveFrameReceived;

        public string GetCameraName() => _name;

        public string GetCameraId() => _id;

        public IVideoReader GetCameraReader() => new RecordingReader(this);

        public CVideoFrame GetKeyFrame()
        {
            lock (_liveLock)
            {
                var key = _lastKeyFrame;
                if (key == null)
                    return MakeFrame(0, DateTime.Now.Ticks);
                return new CVideoFrame(key.Data, key.DataOffset, key.DataSize, key.Type, key.Begin);
            }
        }

        /// <summary>Starts sending live frames, from a key frame on.</summary>
        public void StartLive()
        {
            lock (_liveLock)
            {
                if (_liveTimer != null)
                    return;
                _liveIndex = 0;
                long period = Format.FrameDuration / TimeSpan.TicksPerMillisecond;
                _liveTimer = new Timer(SendLiveFrame, null, 0, period);
            }
        }

        public void StopLive()
        {
            lock (_liveLock)
            {
                _liveTimer?.Dispose();
                _liveTimer = null;
            }
        }

        void SendLiveFrame(object state)
        {
            CVideoFrame frame;
            lock (_liveLock)
            {
                if (_liveTimer == null)
                    return;
                frame = MakeFrame(_liveIndex, DateTime.Now.Ticks);
                _liveIndex = (_liveIndex + 1) % Stream.Frames.Count;
                if (frame.Type == FrameType.I)
                    _lastKeyFrame = frame;
            }
            LiveFrameReceived?.Invoke(this, frame);
        }

        /// <summary>Frame i of the stream (repeated past its end) with the given time.</summary>
        internal CVideoFrame MakeFrame(long index, long begin)
        {
            var f = Stream.Frames[(int)(index % Stream.Frames.Count)];
            return new CVideoFrame(f.Data, 0, f.Data.Length, f.IsKeyFrame ? FrameType.I : FrameType.P, begin);
        }

        public void Dispose()
        {
            StopLive();
        }
    }

    /// <summary>
    /// Stand-in for the recording server's frame reader: the recording holds the camera's stream,
    /// repeated, one frame every FrameDuration from RecordingBegin to RecordingEnd. Frames are read
    /// only with the replay right (bit 0). Past the end, Next returns no frames (as for a recording
    /// that has no newer frames yet).
    /// </summary>
    public class RecordingReader : IVideoReader
    {
        readonly RtspCamera _camera;
        uint _rights;
        long _position;
        bool _closed;

        public RecordingReader(RtspCamera camera)
        {
            _camera = camera;
        }

        long FrameCount => (_camera.RecordingEnd - _camera.RecordingBegin).Ticks / _camera.Format.FrameDuration;

        public void SetRights(uint rights)
        {
            _rights = rights;
        }

        public VideoFormat GetFormat() => _camera.Format;

        public List<CVideoFrame> Goto(DateTime time, int maxFramesCount = 1)
        {
            long index = (time - _camera.RecordingBegin).Ticks / _camera.Format.FrameDuration;
            index = Math.Max(0, Math.Min(index, FrameCount - 1));
            // back to the key frame at or before the time
            while (index > 0 && !_camera.Stream.Frames[(int)(index % _camera.Stream.Frames.Count)].IsKeyFrame)
                index--;
            _position = index;
            bool eos = false;
            return Next(maxFramesCount, ref eos);
        }

        public List<CVideoFrame> Next(int maxFramesCount, ref bool eos)
        {
            var frames = new List<CVideoFrame>();
            if (_closed || (_rights & 1u) == 0)
                return frames;
            long count = FrameCount;
            while (frames.Count < maxFramesCount && _position < count)
            {
                frames.Add(_camera.MakeFrame(_position, _camera.RecordingBegin.Ticks + _position * _camera.Format.FrameDuration));
                _position++;
            }
            // the batch that reaches the end of the recording carries the end of stream
            eos = _position >= count;
            return frames;
        }

        public void CloseReader()
        {
            _closed = true;
        }
    }
}
