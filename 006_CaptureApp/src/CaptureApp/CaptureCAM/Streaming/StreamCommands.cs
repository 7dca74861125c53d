using System;

namespace qualelia.CaptureCAM.Streaming
{
    /// <summary>
    /// A network stream: frames in order until closed.
    /// </summary>
    interface INetworkSink
    {
        void KeepAlive();
        void Close();
        Data.CVideoFrame GetNextFrame();
        void UnBlock();
        void ClearBuffer();
    }
}

namespace qualelia.CaptureCAM
{
    [Flags]
    enum StreamCmdFlags
    {
        None = 0,
        SetTimestamp = 1,
        SetSpeed = 2,
        DoSeekFrame = 4,
        PauseGraph = 8,
        Internal = 16
    }

    /// <summary>
    /// A change of the stream the connect thread has to carry out: a goto, a speed, a seek by
    /// frames or a pause.
    /// </summary>
    class CStreamCmd
    {
        public StreamCmdFlags Flags;
        public long Timestamp;
        public double Speed;
        public bool ReversePlay;
        public int SeekFrames;

        public CStreamCmd(long timestamp, bool bReversePlay, double speed)
        {
            Flags = StreamCmdFlags.SetTimestamp | StreamCmdFlags.SetSpeed;
            Timestamp = timestamp;
            ReversePlay = bReversePlay;
            Speed = speed;
        }

        public CStreamCmd(bool bReversePlay, double speed)
        {
            Flags = StreamCmdFlags.SetSpeed;
            ReversePlay = bReversePlay;
            Speed = speed;
        }

        public CStreamCmd(int nrFrames)
        {
            Flags = StreamCmdFlags.DoSeekFrame;
            SeekFrames = nrFrames;
        }

        public CStreamCmd(StreamCmdFlags flags)
        {
            Flags = flags;
        }

        public override string ToString()
        {
            return String.Format("[{0}] time {1}, speed {2}{3}, seek {4}", Flags,
                (Flags & StreamCmdFlags.SetTimestamp) != 0 ? CCTimeConverter.ConvertToLocalString(Timestamp) : "-",
                ReversePlay ? "-" : "", Speed, SeekFrames);
        }
    }
}
