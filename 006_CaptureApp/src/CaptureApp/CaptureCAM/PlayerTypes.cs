using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace qualelia.CaptureCAM
{
    /// <summary>
    /// What the player is told to do. The viewer names the same commands GoLive/Goto/None and
    /// CC_Record/CC_Play, the glue Play.
    /// </summary>
    public enum CCPlayerCommand
    {
        Stop = 0,
        None = Stop,
        Live = 1,
        GoLive = Live,
        CC_Record = Live,
        Replay = 2,
        Goto = Replay,
        Play = Replay,
        CC_Play = Replay
    }

    /// <summary>
    /// State of the player. The viewer names the same states Idle/Ok/NoSignal/NoData.
    /// </summary>
    public enum CCPlayerStatus
    {
        Stopped = 0,
        Idle = Stopped,
        Playing = 1,
        Ok = Playing,
        Paused = 2,
        NoVideo = 3,
        NoSignal = NoVideo,
        NotConnected = 4,
        NoRecords = 5,
        NoData = NoRecords,
        AccessDenied = 6,
        ReplayError = 7,
        Searching = 8,
        Finished = 9
    }

    /// <summary>
    /// Which live stream of a camera is shown: the main stream (0), an alternative stream by its
    /// number, or none chosen.
    /// </summary>
    public enum CCPlayerLiveStream
    {
        Unset = -1,
        Main = 0
    }

    /// <summary>
    /// Progress of an export: the time code reached, then the end.
    /// </summary>
    public interface ICCExportProgress
    {
        void Progress(long timeCode);
        void Finished(bool bSuccess, string error);
    }

    /// <summary>
    /// Time codes of the server: 100 ns units since 1601-01-01 UTC (Windows file time); 0 is no time
    /// (a player with no frame yet), DateTime.MinValue to the callers.
    /// </summary>
    public static class CCTimeConverter
    {
        public static long ConvertToTimestamp(DateTime time)
        {
            return time.ToUniversalTime().ToFileTimeUtc();
        }

        public static DateTime ConvertToLocal(long timestamp)
        {
            if (timestamp == 0)
                return DateTime.MinValue;
            return DateTime.FromFileTimeUtc(timestamp).ToLocalTime();
        }

        public static string ConvertToLocalString(long timestamp)
        {
            return ConvertToLocal(timestamp).ToString("yyyy-MM-dd HH:mm:ss.fff");
        }
    }

    /// <summary>
    /// Objects carried as bytes in diagnose answers.
    /// </summary>
    public static class ObjectSerializer
    {
        public static object ByteArrayToObject(byte[] data)
        {
            if (data == null)
                return null;
            using (MemoryStream ms = new MemoryStream(data))
                return new BinaryFormatter().Deserialize(ms);
        }

        public static byte[] ObjectToByteArray(object obj)
        {
            if (obj == null)
                return null;
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, obj);
                return ms.ToArray();
            }
        }
    }
}
