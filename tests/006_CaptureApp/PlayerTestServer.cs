using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Threading;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Data;
using qualelia.CaptureCAM.Streaming;

namespace qualelia.Tests
{
    /// <summary>
    /// A recording server on 127.0.0.1 for the player tests (until the stand-in in stubs/ serves
    /// streams): the streaming service on 14809, live frames pushed to the player's sink, and a
    /// recording of one minute served on the replay stream port. Frames are small PNG pictures,
    /// one every 40 ms, a key frame every 10. Password "wrong" is refused.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class PlayerTestServer : ICCStreaming2, IDisposable
    {
        public const int ReplayPort = 19150;
        public const long FrameDuration = 400000;
        public const int Gop = 10;
        public readonly long RecordingBegin;
        public readonly long RecordingEnd;

        readonly ServiceHost host;
        readonly TcpListener replayListener;
        readonly byte[][] pictures;
        readonly List<Socket> sockets = new List<Socket>();
        volatile bool bStopped;
        int nextSession;

        public PlayerTestServer()
        {
            RecordingBegin = CCTimeConverter.ConvertToTimestamp(DateTime.Now.AddMinutes(-2));
            RecordingEnd = RecordingBegin + 60 * 10000000L;
            pictures = new[] { Picture(Color.Red), Picture(Color.Blue) };

            host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(ICCStreaming2), new NetTcpBinding(SecurityMode.None, false), "net.tcp://127.0.0.1:14809/CCStreaming");
            host.Open();
            // the first call opens the service instance (two first calls at once fail under Mono)
            var factory = new ChannelFactory<ICCStreaming2>(new NetTcpBinding(SecurityMode.None, false), "net.tcp://127.0.0.1:14809/CCStreaming");
            factory.CreateChannel().IsAlternativeLiveStreamReady("");
            factory.Close();

            replayListener = new TcpListener(IPAddress.Loopback, ReplayPort);
            replayListener.Start();
            new Thread(AcceptReplay) { IsBackground = true }.Start();
        }

        static byte[] Picture(Color c)
        {
            using (Bitmap b = new Bitmap(64, 48))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(b))
                    g.Clear(c);
                b.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        public CCStreamingInfo GetCameraStreamInfo(string cameraId)
        {
            return new CCStreamingInfo
            {
                Status = new CameraStatus { Id = cameraId, Format = new VideoFormat { Width = 64, Height = 48, FrameDuration = FrameDuration, GopSize = Gop } },
                StreamPortNr = ReplayPort,
                ServerVersion = 0x04000000
            };
        }

        public CCLiveStreamInfo StartLiveSession(string cameraId, int destPortNr, StreamMode mode, bool bKeyFrameOnly, string username, string password)
        {
            if (password == "wrong")
                return new CCLiveStreamInfo { ErrorCode = -5 };
            int session = Interlocked.Increment(ref nextSession);
            new Thread(() => PushLive(destPortNr)) { IsBackground = true }.Start();
            return new CCLiveStreamInfo { SessionId = session };
        }

        public CCLiveStreamInfo StartLiveSessionV4(string cameraId, int destPortNr, StreamMode mode, bool bKeyFrameOnly, LoginData logindata)
        {
            return StartLiveSession(cameraId, destPortNr, mode, bKeyFrameOnly, logindata.UserName, logindata.Pwd);
        }

        public void KeepSessionAlive(string cameraId, int sessionId, bool bKeyFrameOnly) { }
        public void EndSession(string cameraId, int sessionId) { }
        public bool IsAlternativeLiveStreamReady(string altStreamId) { return true; }

        void PushLive(int port)
        {
            try
            {
                Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                lock (sockets) sockets.Add(s);
                s.Connect(IPAddress.Loopback, port);
                ushort nr = 0;
                for (int i = 0; !bStopped; i++)
                {
                    Send(s, nr++, 1, i % Gop == 0 ? 0 : 1, CCTimeConverter.ConvertToTimestamp(DateTime.Now), pictures[i % 2]);
                    Thread.Sleep(40);
                }
            }
            catch (Exception) { }
        }

        static void Send(Socket s, ushort nr, byte type, int frameType, long timeCode, byte[] data)
        {
            byte[] msg = new byte[16 + (data != null ? data.Length : 0)];
            BitConverter.GetBytes(nr).CopyTo(msg, 0);
            msg[2] = type;
            msg[3] = (byte)frameType;
            BitConverter.GetBytes(data != null ? data.Length : 0).CopyTo(msg, 4);
            BitConverter.GetBytes(timeCode).CopyTo(msg, 8);
            if (data != null)
                data.CopyTo(msg, 16);
            s.Send(msg);
        }

        void AcceptReplay()
        {
            while (!bStopped)
            {
                try
                {
                    Socket s = replayListener.AcceptSocket();
                    lock (sockets) sockets.Add(s);
                    new Thread(() => ServeReplay(s)) { IsBackground = true }.Start();
                }
                catch (Exception) { return; }
            }
        }

        void ServeReplay(Socket s)
        {
            bool bRefused = false;
            long index = -1;
            int direction = 1;
            byte[] cmd = new byte[1209];
            try
            {
                while (!bStopped)
                {
                    int got = 0;
                    while (got < cmd.Length)
                    {
                        int n = s.Receive(cmd, got, cmd.Length - got, SocketFlags.None);
                        if (n == 0)
                            return;
                        got += n;
                    }
                    switch (cmd[0])
                    {
                        case 5:
                        case 6:
                            int len = BitConverter.ToUInt16(cmd, 11);
                            int pwdLen = BitConverter.ToUInt16(cmd, 13 + len);
                            bRefused = Encoding.UTF8.GetString(cmd, 15 + len, pwdLen) == "wrong";
                            break;
                        case 3:
                            if (bRefused) { Send(s, 0, 7, 0, -5, null); break; }
                            long time = BitConverter.ToInt64(cmd, 1);
                            direction = (sbyte)cmd[9] < 0 ? -1 : 1;
                            if (time < RecordingBegin || time > RecordingEnd) { Send(s, 0, 6, 0, 0, null); index = -1; break; }
                            index = (time - RecordingBegin) / FrameDuration;
                            Send(s, 0, 3, 0, time, null);
                            index = SendBatch(s, index, direction);
                            break;
                        case 4:
                            if (bRefused || index < 0) { Send(s, 0, 4, 0, 0, null); break; }
                            index = SendBatch(s, index, direction);
                            break;
                    }
                }
            }
            catch (Exception) { }
        }

        long SendBatch(Socket s, long index, int direction)
        {
            long count = (RecordingEnd - RecordingBegin) / FrameDuration;
            for (int i = 0; i < Gop; i++, index += direction)
            {
                if (index < 0 || index >= count)
                {
                    Send(s, 0, 5, 0, 0, null);
                    return index;
                }
                Send(s, 0, 1, index % Gop == 0 ? 0 : 1, RecordingBegin + index * FrameDuration, pictures[index % 2]);
            }
            Send(s, 0, 4, 0, 0, null);
            return index;
        }

        public void Dispose()
        {
            bStopped = true;
            try { host.Close(TimeSpan.FromSeconds(2)); } catch (Exception) { host.Abort(); }
            replayListener.Stop();
            lock (sockets)
                foreach (Socket s in sockets)
                    try { s.Close(); } catch (Exception) { }
        }
    }
}
