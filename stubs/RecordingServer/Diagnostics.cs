// Stands in for the recording server's diagnostics of its cameras' recordings: the recorded time
// ranges (segments) and the camera statistics (diagnose type CameraStatistics), both computed from
// the frames of each camera's recording (RecordingStreams.Recordings).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using qualelia.CaptureCAM;

namespace RecordingServer
{
    public partial class RecordingStreams
    {
        private const long Second = 10000000;

        /// <summary>Seconds of bit rate history answered (the Manager's chart shows up to 121 points).</summary>
        public const int HistorySeconds = 121;

        private Recording FindRecording(string cameraId)
        {
            Recording recording;
            lock (state.Lock)
                Recordings.TryGetValue(cameraId ?? string.Empty, out recording);
            return recording;
        }

        /// <summary>The camera's recorded time range, one segment in one file; none for a camera that records nothing.</summary>
        public CCSegment[] GetSegments(string cameraId)
        {
            Recording recording = FindRecording(cameraId);
            if (recording == null)
                return new CCSegment[0];
            return new[] { new CCSegment { Begin = recording.Begin, End = recording.End, BeginFile = 0, EndFile = 0, Used = true } };
        }

        /// <summary>
        /// The camera's statistics as the Manager reads them (RawCameraStatistics, then the history): frame
        /// rate and bit rate (kbit/s), each current (the recording's last second), average, maximum and
        /// minimum over the seconds of the recording, then the bit rate of the last HistorySeconds seconds
        /// (zero before the recording began). All zeros for a camera that records nothing.
        /// </summary>
        public byte[] GetCameraStatistics(string cameraId)
        {
            Recording recording = FindRecording(cameraId);
            long count = recording == null ? 0 : (recording.End - recording.Begin) / FrameDuration;
            int seconds = (int)((count * FrameDuration + Second - 1) / Second);
            var fps = new float[seconds];
            var kbps = new float[seconds];
            for (long index = 0; index < count; index++)
            {
                int second = (int)(index * FrameDuration / Second);
                fps[second]++;
                kbps[second] += pictures[index % 2].Length * 8 / 1000f;
            }
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                foreach (float[] values in new[] { fps, kbps })
                {
                    writer.Write(seconds > 0 ? values[seconds - 1] : 0f);
                    writer.Write(seconds > 0 ? values.Average() : 0f);
                    writer.Write(seconds > 0 ? values.Max() : 0f);
                    writer.Write(seconds > 0 ? values.Min() : 0f);
                }
                for (int second = seconds - HistorySeconds; second < seconds; second++)
                    writer.Write(second >= 0 ? kbps[second] : 0f);
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
