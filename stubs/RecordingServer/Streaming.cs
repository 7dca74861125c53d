// Stands in for the recording server's streaming: the ICCStreaming2 service (on the host's port 14809)
// and the stream sockets of the player, in the form its sinks read (StreamMessage in the player):
// live frames pushed over TCP to the port the player's live sink listens on, and each camera's
// recording served on its replay stream port (commands 3 goto, 4 more frames, 5/6 login).
// Time codes are file times (100 ns since 1601, UTC). Frames are small pictures (the player's
// stand-in graph shows images), a key frame every GopSize.
// Without a licence every live session is refused (LiveRegistrator).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Data;
using qualelia.CaptureCAM.Streaming;

namespace RecordingServer
{
    /// <summary>A camera's recording: a frame every FrameDuration from Begin to End, served on StreamPortNr.</summary>
    public class Recording
    {
        public long Begin;
        public long End;
        public int StreamPortNr;
    }

    /// <summary>The streams of the server: recordings, live sessions and the sockets they use.</summary>
    public partial class RecordingStreams : IDisposable
    {
        public const int Width = 64;
        public const int Height = 48;
        public const long FrameDuration = 400000; // 25 fps
        public const int GopSize = 10;

        // message types of the stream sockets
        private const byte Frame = 1;
        private const byte GotoDone = 3;
        private const byte BatchEnd = 4;
        private const byte Eos = 5;
        private const byte NoRecords = 6;
        private const byte Error = 7;
        private const int CommandSize = 1209;
        private const int AccessDenied = -5;

        private readonly RecordingServerState state;
        private readonly string address;
        public readonly Dictionary<string, Recording> Recordings = new Dictionary<string, Recording>();

        /// <summary>Gives a live session its slot; there is no licence, so none is given.</summary>
        public Func<string, bool> LiveRegistrator = cameraId => false;

        private readonly byte[][] pictures = { Picture(Color.Red), Picture(Color.Blue) };
        private readonly List<TcpListener> listeners = new List<TcpListener>();
        private readonly List<Socket> sockets = new List<Socket>();
        private readonly Dictionary<int, Socket> liveSessions = new Dictionary<int, Socket>();
        private int lastSessionId;
        private volatile bool bStopped;

        public RecordingStreams(RecordingServerState state, string address)
        {
            this.state = state;
            this.address = address;
        }

        private static byte[] Picture(Color color)
        {
            using (Bitmap bitmap = new Bitmap(Width, Height))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(color);
                bitmap.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        public VideoFormat Format
        {
            get { return new VideoFormat { Width = Width, Height = Height, FrameDuration = FrameDuration, GopSize = GopSize }; }
        }

        /// <summary>Listens on the replay stream port of each recording.</summary>
        public void Open()
        {
            lock (listeners)
                foreach (Recording recording in Recordings.Values)
                {
                    TcpListener listener = new TcpListener(IPAddress.Parse(address), recording.StreamPortNr);
                    listener.Start();
                    listeners.Add(listener);
                    new Thread(() => AcceptReplay(listener, recording)) { IsBackground = true, Name = "Replay " + recording.StreamPortNr }.Start();
                }

            // the first call opens the service instance: under Mono two first calls at once fail
            var factory = new ChannelFactory<ICCStreaming2>(CCServiceEndpoints.CreateBinding(), CCServiceEndpoints.GetAddress(address, CCServiceEndpoints.Streaming));
            factory.CreateChannel().IsAlternativeLiveStreamReady(string.Empty);
            factory.Close();
        }

        public int StartLive(string playerAddress, int portNr)
        {
            IPAddress address = IPAddress.Parse(playerAddress ?? this.address);
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            int sessionId = Interlocked.Increment(ref lastSessionId);
            lock (sockets)
                liveSessions[sessionId] = socket;
            new Thread(() => PushLive(socket, address, portNr)) { IsBackground = true, Name = "Live " + sessionId }.Start();
            return sessionId;
        }

        public void EndLive(int sessionId)
        {
            Socket socket;
            lock (sockets)
                if (liveSessions.TryGetValue(sessionId, out socket))
                    liveSessions.Remove(sessionId);
            if (socket != null)
                socket.Close();
        }

        /// <summary>Pushes a frame every FrameDuration, stamped with the time it is sent, until the session ends.</summary>
        private void PushLive(Socket socket, IPAddress address, int portNr)
        {
            try
            {
                socket.Connect(address, portNr);
                ushort msgNr = 0;
                DateTime next = DateTime.UtcNow;
                for (int i = 0; !bStopped; i++)
                {
                    Send(socket, msgNr++, Frame, i % GopSize == 0 ? 0 : 1, DateTime.UtcNow.ToFileTimeUtc(), pictures[i % 2]);
                    next = next.AddTicks(FrameDuration);
                    TimeSpan wait = next - DateTime.UtcNow;
                    if (wait > TimeSpan.Zero)
                        Thread.Sleep(wait);
                }
            }
            catch (Exception)
            {
                // the session ended or the player went away
            }
        }

        private static void Send(Socket socket, ushort msgNr, byte type, int frameType, long timeCode, byte[] data)
        {
            int length = data != null ? data.Length : 0;
            byte[] message = new byte[16 + length];
            BitConverter.GetBytes(msgNr).CopyTo(message, 0);
            message[2] = type;
            message[3] = (byte)frameType;
            BitConverter.GetBytes(length).CopyTo(message, 4);
            BitConverter.GetBytes(timeCode).CopyTo(message, 8);
            if (data != null)
                data.CopyTo(message, 16);
            socket.Send(message);
        }

        private void AcceptReplay(TcpListener listener, Recording recording)
        {
            while (!bStopped)
            {
                try
                {
                    Socket socket = listener.AcceptSocket();
                    lock (sockets)
                        sockets.Add(socket);
                    new Thread(() => ServeReplay(socket, recording)) { IsBackground = true }.Start();
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Answers the commands of one replay connection: the login (5, 6) is checked with the server's
        /// users, a goto (3) answers GotoDone and a batch of frames from the frame at the time, in the
        /// direction of the speed, a request for more (4) the next batch.
        /// </summary>
        private void ServeReplay(Socket socket, Recording recording)
        {
            bool bLoggedIn = false;
            bool bKeyFramesOnly = false;
            long index = -1;
            int direction = 1;
            byte[] command = new byte[CommandSize];
            try
            {
                while (!bStopped)
                {
                    for (int got = 0; got < command.Length; )
                    {
                        int n = socket.Receive(command, got, command.Length - got, SocketFlags.None);
                        if (n == 0)
                            return;
                        got += n;
                    }
                    switch (command[0])
                    {
                        case 5:
                        case 6:
                            int pos = 11;
                            string userName = ReadString(command, ref pos);
                            string password = ReadString(command, ref pos);
                            bLoggedIn = state.CheckLogin(userName, password);
                            break;
                        case 3:
                            if (!bLoggedIn)
                            {
                                Send(socket, 0, Error, 0, AccessDenied, null);
                                break;
                            }
                            long timeCode = BitConverter.ToInt64(command, 1);
                            direction = (sbyte)command[9] < 0 ? -1 : 1;
                            bKeyFramesOnly = command[10] != 0;
                            if (timeCode < recording.Begin || timeCode >= recording.End)
                            {
                                index = -1;
                                Send(socket, 0, NoRecords, 0, 0, null);
                                break;
                            }
                            index = (timeCode - recording.Begin) / FrameDuration;
                            Send(socket, 0, GotoDone, 0, timeCode, null);
                            index = SendBatch(socket, recording, index, direction, bKeyFramesOnly);
                            break;
                        case 4:
                            if (!bLoggedIn || index < 0)
                            {
                                Send(socket, 0, BatchEnd, 0, 0, null);
                                break;
                            }
                            direction = (sbyte)command[9] < 0 ? -1 : 1;
                            bKeyFramesOnly = command[10] != 0;
                            index = SendBatch(socket, recording, index, direction, bKeyFramesOnly);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // the player closed the connection
            }
        }

        private static string ReadString(byte[] command, ref int pos)
        {
            int length = BitConverter.ToUInt16(command, pos);
            string s = Encoding.UTF8.GetString(command, pos + 2, length);
            pos += 2 + length;
            return s;
        }

        /// <summary>Sends up to GopSize frames from index on; returns the index of the next frame.</summary>
        private long SendBatch(Socket socket, Recording recording, long index, int direction, bool bKeyFramesOnly)
        {
            long count = (recording.End - recording.Begin) / FrameDuration;
            for (int sent = 0; sent < GopSize; index += direction)
            {
                if (index < 0 || index >= count)
                {
                    Send(socket, 0, Eos, 0, 0, null);
                    return index;
                }
                bool bKeyFrame = index % GopSize == 0;
                if (bKeyFramesOnly && !bKeyFrame)
                    continue;
                Send(socket, 0, Frame, bKeyFrame ? 0 : 1, recording.Begin + index * FrameDuration, pictures[index % 2]);
                sent++;
            }
            Send(socket, 0, BatchEnd, 0, 0, null);
            return index;
        }

        public void Dispose()
        {
            bStopped = true;
            lock (listeners)
                foreach (TcpListener listener in listeners)
                    listener.Stop();
            lock (sockets)
            {
                foreach (Socket socket in sockets.Concat(liveSessions.Values))
                    try { socket.Close(); } catch (Exception) { }
                liveSessions.Clear();
            }
        }
    }

    /// <summary>
    /// Answers stream info (format, replay stream port); a live session needs a valid login and a slot
    /// from the registrator, then its frames are pushed to the port the player listens on.
    /// </summary>
    public partial class RecordingService : ICCStreaming2
    {
        public CCStreamingInfo GetCameraStreamInfo(string cameraId)
        {
            lock (state.Lock)
            {
                var camera = state.Configuration.Cameras.FirstOrDefault(c => c.Id == cameraId);
                if (camera == null)
                    return new CCStreamingInfo { ServerVersion = RecordingServerState.ServerVersion, ErrorMessage = "Unknown camera " + cameraId };
                var status = state.GetCameraStatus(camera);
                status.Format = state.Streams.Format;
                Recording recording;
                state.Streams.Recordings.TryGetValue(cameraId, out recording);
                return new CCStreamingInfo
                {
                    ServerVersion = RecordingServerState.ServerVersion,
                    Status = status,
                    StreamPortNr = recording != null ? recording.StreamPortNr : 0,
                    LiveStreams = new CCLiveStreamData[0],
                };
            }
        }

        public CCLiveStreamInfo StartLiveSession(string cameraId, int destPortNr, StreamMode mode, bool bKeyFrameOnly, string username, string password)
        {
            if (!state.CheckLogin(username, password))
                return new CCLiveStreamInfo { ErrorCode = -5, ErrorMessage = "Access denied" };
            lock (state.Lock)
                if (!state.Configuration.Cameras.Any(c => c.Id == cameraId))
                    return new CCLiveStreamInfo { ErrorCode = -1, ErrorMessage = "Unknown camera " + cameraId };
            if (!state.Streams.LiveRegistrator(cameraId))
                return new CCLiveStreamInfo { SessionId = 0, ErrorCode = 1, ErrorMessage = "No licence for live streams" };

            // the player listens on the address it calls from (told by the channel, OneWriterBinding.cs; else the server's own)
            object remote;
            OperationContext.Current.IncomingMessageProperties.TryGetValue(RemoteEndpointMessageProperty.Name, out remote);
            return new CCLiveStreamInfo { SessionId = state.Streams.StartLive(remote is RemoteEndpointMessageProperty ? ((RemoteEndpointMessageProperty)remote).Address : null, destPortNr) };
        }

        public CCLiveStreamInfo StartLiveSessionV4(string cameraId, int destPortNr, StreamMode mode, bool bKeyFrameOnly, LoginData logindata)
        {
            return StartLiveSession(cameraId, destPortNr, mode, bKeyFrameOnly, logindata != null ? logindata.UserName : null, logindata != null ? logindata.Pwd : null);
        }

        public void KeepSessionAlive(string cameraId, int sessionId, bool bKeyFrameOnly) { }

        public void EndSession(string cameraId, int sessionId)
        {
            state.Streams.EndLive(sessionId);
        }

        public bool IsAlternativeLiveStreamReady(string altStreamId)
        {
            return false;
        }
    }
}
