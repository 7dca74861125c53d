/*
 * Encodes and decodes the socket protocol of the live and replay sinks. StreamMessage fixes the
 * header size, the frame size limit and the message types. The live sink's Start sizes its queue
 * and frame pool from the stream's GOP size, listens on a free port and asks the server, through
 * the player's streaming client, to push the stream there. Both DecodeFrames methods turn received
 * bytes into pooled frames; they keep a partial frame in fields and a partial header at the start
 * of the receive buffer between calls. The replay side reports goto, end and errors to the player
 * unless exporting, and SendCommand writes each command into one shared buffer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using qualelia.CaptureCAM.Data;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Streaming
{
    /// <summary>
    /// The messages of the stream sockets (little-endian).
    /// Server to player, each message: a 16-byte header (ushort message number, byte type, byte frame
    /// type (0 I, 1 P, 2 B), int data length, long time code or error code) and the data.
    /// Player to server (replay only), each command 1209 bytes: byte command, long time code, sbyte
    /// speed (tenths, negative backwards), byte key frames only, then for the logins the strings
    /// user, password (and domain for command 6), each a ushort length and UTF-8 bytes.
    /// Commands: 3 goto (answer: GotoDone or NoRecords/Error, then frames), 4 more frames,
    /// 5 login, 6 login V4. Each answer to 3 and 4 ends with BatchEnd (or Eos/NoRecords/Error).
    /// </summary>
    static class StreamMessage
    {
        public const int HeaderSize = 16;
        /// <summary>
        /// Any header whose data length is negative or above 16 MiB is treated as a broken stream.
        /// </summary>
        public const int MaxFrameSize = 16 * 1024 * 1024;

        public const byte Frame = 1;
        public const byte VideoLost = 2;
        public const byte GotoDone = 3;
        public const byte BatchEnd = 4;
        public const byte Eos = 5;
        public const byte NoRecords = 6;
        public const byte Error = 7;
    }

    partial class CLiveStreamSink
    {
        /// <summary>
        /// Listens for the server's connection and asks it to push the live stream there.
        /// </summary>
        public void Start(CCStreamingInfo info, int streamId, StreamMode mode, LoginData logindata)
        {
            this.info = info;
            this.streamId = streamId;
            sourceName = CCLiveStreamData.CreateStreamId(player.SourceName, streamId);

            int gop = (info.Status != null && info.Status.Format != null) ? info.Status.Format.GopSize : 0;
            // The queue holds 1.5 GOPs, with at least 10 frames counted as one GOP: a GOP of 30
            // gives 45 frames, and an unknown GOP (0) gives 15.
            queueSize = Math.Max(2, (int)Math.Ceiling(Math.Max(gop, 10) * 1.5));
            framePool = new CVideoFramePool(queueSize, 2);
            frameQueue = new Queue<CVideoFrame>(queueSize);
            frameAvailable = new AutoResetEvent(false);
            frame = null;
            framePos = 0;
            recvBuffer = new byte[64 * 1024];
            recvOffset = 0;

            IPAddress serverIp;
            // For a server on this machine the listener binds to loopback only; for any other
            // server it binds to all interfaces.
            bool bLoopback = String.Equals(player.ServerAddress, "localhost", StringComparison.OrdinalIgnoreCase)
                || (IPAddress.TryParse(player.ServerAddress, out serverIp) && IPAddress.IsLoopback(serverIp));
            Socket listen = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Port 0 lets the system pick a free port, which is read back and sent to the server.
            listen.Bind(new IPEndPoint(bLoopback ? IPAddress.Loopback : IPAddress.Any, 0));
            listen.Listen(1);
            int port = ((IPEndPoint)listen.LocalEndPoint).Port;
            isListening = 1;
            asyncListen = new SocketAsyncEventArgs();
            asyncListen.UserToken = listen;
            asyncListen.Completed += OnSocketAccept;
            // AcceptAsync returns false when it completed at once, and in that case Completed is
            // not raised, so the handler is called directly.
            if (!listen.AcceptAsync(asyncListen))
                OnSocketAccept(listen, asyncListen);

            CCStreamingClient client = player.StreamingClient;
            CCLiveStreamInfo result;
            // Servers from 0x04000000 on that get a login use the V4 call with the whole
            // LoginData; all others get only user name and password, or empty strings.
            if (info.ServerVersion >= 0x04000000 && logindata != null)
                result = client.StartLiveSessionV4(sourceName, port, mode, player.ActualKeyFramesOnly, logindata);
            else
                result = client.StartLiveSession(sourceName, port, mode, player.ActualKeyFramesOnly,
                    logindata != null ? logindata.UserName : "", logindata != null ? logindata.Pwd : "");

            // On a failed start the listener is stopped before the exception leaves. A null answer
            // is reported with ErrorCode -1.
            if (result == null || result.ErrorCode != 0)
            {
                StopListening();
                throw new CLiveStreamStartException(result ?? new CCLiveStreamInfo { ErrorCode = -1 });
            }
            sessionId = result.SessionId;
        }

        /// <summary>
        /// Reads the messages in buffer[0..length); a frame may span receives, an unfinished header
        /// is kept at the start of the buffer (recvOffset).
        /// </summary>
        void DecodeFrames(byte[] buffer, int length)
        {
            int pos = 0;
            while (true)
            {
                // A frame begun in an earlier call or earlier in this buffer is filled first. If
                // the buffer runs out, the loop stops and the frame stays in frame and framePos
                // for the next call.
                if (frame != null)
                {
                    int n = Math.Min(length - pos, frame.DataSize - framePos);
                    Buffer.BlockCopy(buffer, pos, frame.Data, framePos, n);
                    framePos += n;
                    pos += n;
                    if (framePos < frame.DataSize)
                        break;
                    CVideoFrame done = frame;
                    frame = null;
                    // After a gap, non-key frames are counted and dropped until the next key
                    // frame, because they build on frames that were lost.
                    if (bDroppedFrames && done.Type != FrameType.KeyFrame)
                        ++nrNonKeyFrames;
                    else
                    {
                        bDroppedFrames = false;
                        AddFrame(done);
                    }
                    done.Release();
                    continue;
                }
                // Fewer than 16 bytes left means an incomplete header; these bytes are kept for
                // the next call.
                if (length - pos < StreamMessage.HeaderSize)
                    break;

                ushort msgNr = BitConverter.ToUInt16(buffer, pos);
                byte type = buffer[pos + 2];
                byte frameType = buffer[pos + 3];
                int dataLength = BitConverter.ToInt32(buffer, pos + 4);
                long timeCode = BitConverter.ToInt64(buffer, pos + 8);
                pos += StreamMessage.HeaderSize;

                // Message numbers must go up by one; the ushort cast makes 0 after 65535 count as
                // in order. No gap is checked while bWaitingForFirstFrame is set.
                if (!bWaitingForFirstFrame && msgNr != (ushort)(prevMsgNr + 1))
                {
                    CCLogger.DebugFormat("Live stream of {0} missed messages {1} to {2}", player, prevMsgNr + 1, msgNr - 1);
                    bDroppedFrames = true;
                }
                prevMsgNr = msgNr;

                // A bad length makes the rest of the stream unreadable, so the kept bytes are
                // dropped and the connection is closed.
                if (dataLength < 0 || dataLength > StreamMessage.MaxFrameSize)
                {
                    CCLogger.DebugFormat("Invalid message in live stream of {0}", player);
                    bNetworkErrors = true;
                    recvOffset = 0;
                    Disconnect(false);
                    return;
                }

                if (type == StreamMessage.Frame)
                {
                    CVideoFramePool pool = framePool;
                    // Without a pool the method returns at once, without copying or moving
                    // anything and with recvOffset left as it was.
                    if (pool == null)
                        return;
                    frame = pool.GetFrame(dataLength);
                    frame.DataOffset = 0;
                    frame.DataSize = dataLength;
                    frame.Type = (FrameType)frameType;
                    frame.Begin = timeCode;
                    framePos = 0;
                }
                else
                {
                    // Other messages have their data skipped, as much of it as this buffer holds;
                    // VideoLost is also passed to the player.
                    pos += Math.Min(dataLength, length - pos);
                    if (type == StreamMessage.VideoLost)
                        OnReceivedVideoLost();
                }
            }

            // Leftover bytes are moved to the buffer start, and recvOffset tells the next receive
            // where to append. For example, 20 bytes holding one 16-byte header with no data leave
            // 4 bytes at 0..3 and recvOffset 4.
            int left = length - pos;
            if (left > 0 && pos > 0)
                Buffer.BlockCopy(buffer, pos, buffer, 0, left);
            recvOffset = left;
        }
    }

    partial class CReplayStreamSink
    {
        internal int QueuedFrames
        {
            get
            {
                // The count is read under queueLock and is 0 while no queue exists.
                using (CLock lck = new CLock(queueLock))
                    return frameQueue != null ? frameQueue.Count : 0;
            }
        }

        /// <summary>
        /// Reads the answers in buffer[0..length); returns false once the answer to the current
        /// command is complete.
        /// </summary>
        bool DecodeFrames(byte[] buffer, int length)
        {
            // The result starts from whether a command is pending and becomes false once BatchEnd,
            // Eos, NoRecords or Error is read in this buffer.
            bool bBusy = cmdBusy != 0;
            int pos = 0;
            while (true)
            {
                if (frame != null)
                {
                    int n = Math.Min(length - pos, frame.DataSize - framePos);
                    Buffer.BlockCopy(buffer, pos, frame.Data, framePos, n);
                    framePos += n;
                    pos += n;
                    if (framePos < frame.DataSize)
                        break;
                    CVideoFrame done = frame;
                    frame = null;
                    // Frames arriving before GotoDone belong to an earlier command and are
                    // dropped; SendCommand clears bGotoDone for each goto.
                    if (bGotoDone)
                        AddFrame(done);
                    done.Release();
                    continue;
                }
                if (length - pos < StreamMessage.HeaderSize)
                    break;

                byte type = buffer[pos + 2];
                byte frameType = buffer[pos + 3];
                int dataLength = BitConverter.ToInt32(buffer, pos + 4);
                long timeCode = BitConverter.ToInt64(buffer, pos + 8);
                pos += StreamMessage.HeaderSize;

                // Unlike the live sink, a bad length here doesn't disconnect; the kept bytes are
                // dropped and false is returned.
                if (dataLength < 0 || dataLength > StreamMessage.MaxFrameSize)
                {
                    CCLogger.DebugFormat("Invalid message in replay stream of {0}", player);
                    recvOffset = 0;
                    return false;
                }

                switch (type)
                {
                    case StreamMessage.Frame:
                        CVideoFramePool pool = framePool;
                        if (pool == null)
                            return false;
                        frame = pool.GetFrame(dataLength);
                        frame.DataOffset = 0;
                        frame.DataSize = dataLength;
                        frame.Type = (FrameType)frameType;
                        frame.Begin = timeCode;
                        framePos = 0;
                        // continue, not break, because a frame's data is consumed by the frame
                        // branch and must not be skipped below.
                        continue;
                    case StreamMessage.GotoDone:
                        bGotoDone = true;
                        if (!exportMode)
                            player.OnGotoComplete();
                        break;
                    case StreamMessage.BatchEnd:
                        bBusy = false;
                        break;
                    case StreamMessage.Eos:
                        bBusy = false;
                        isEos = true;
                        if (!exportMode)
                            player.OnVideoNoRecords(3);
                        break;
                    case StreamMessage.NoRecords:
                        bBusy = false;
                        isEos = true;
                        if (!exportMode)
                        {
                            player.OnVideoNoRecords(0);
                            if (player.GotoCompleteOnError)
                                player.OnGotoComplete();
                        }
                        break;
                    // For an Error message the time code field carries the error code, which
                    // reaches the player as an sbyte.
                    case StreamMessage.Error:
                        bBusy = false;
                        isEos = true;
                        if (bWithStreamDebugLog) CCLogger.DebugFormat("CReplayStreamSink::DecodeFrames error {0}", timeCode);
                        if (!exportMode)
                        {
                            player.OnReplayError((sbyte)timeCode);
                            if (player.GotoCompleteOnError)
                                player.OnGotoComplete();
                        }
                        break;
                }
                pos += Math.Min(dataLength, length - pos);
            }

            int left = length - pos;
            if (left > 0 && pos > 0)
                Buffer.BlockCopy(buffer, pos, buffer, 0, left);
            recvOffset = left;
            return bBusy;
        }

        /// <summary>Sends one command of the replay stream (see StreamMessage).</summary>
        void SendCommand(int cmd, long timeCode, bool bKeyFrameOnly)
        {
            // The socket is taken from a local copy of asyncSocket, so a close running at the same
            // time can't change it between the check and the send.
            SocketAsyncEventArgs args = asyncSocket;
            Socket socket = args != null ? args.UserToken as Socket : null;
            if (socket == null || isConnected == 0)
                throw new Exception("Replay stream is closed");

            // The lock on the shared buffer keeps two senders from mixing their bytes. Clearing it
            // leaves every unused byte zero, including the string fields of non-login commands.
            lock (sendBuffer)
            {
                Array.Clear(sendBuffer, 0, sendBuffer.Length);
                sendBuffer[0] = (byte)cmd;
                BitConverter.GetBytes(timeCode).CopyTo(sendBuffer, 1);
                sendBuffer[9] = (byte)speed;
                sendBuffer[10] = (byte)(bKeyFrameOnly ? 1 : 0);
                if (cmd == 5 || cmd == 6)
                {
                    int pos = 11;
                    pos = PutString(logindata != null ? logindata.UserName : "", pos);
                    pos = PutString(logindata != null ? logindata.Pwd : "", pos);
                    if (cmd == 6)
                        PutString(logindata != null ? logindata.Domain : "", pos);
                }
                // Both flags are set before the send, so an answer that arrives at once already
                // finds them in place.
                if (cmd == 3)
                    bGotoDone = false;
                if (cmd == 3 || cmd == 4)
                    cmdBusy = 1;
                if (bWithStreamDebugLog) CCLogger.DebugFormat("CReplayStreamSink::SendCommand {0} {1}", cmd, timeCode);
                socket.Send(sendBuffer, 0, sendBuffer.Length, SocketFlags.None);
            }
        }

        int PutString(string s, int pos)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s ?? "");
            // Each string is cut to the space left after its 2-byte length. For example, a 5-byte
            // name at 11 puts its length at 11..12 and its bytes at 13..17, and the call returns
            // 18.
            int n = Math.Min(bytes.Length, sendBuffer.Length - pos - 2);
            BitConverter.GetBytes((ushort)n).CopyTo(sendBuffer, pos);
            Buffer.BlockCopy(bytes, 0, sendBuffer, pos + 2, n);
            return pos + 2 + n;
        }
    }
}
