/*
 * Receives a replay video stream from the server over a TCP socket and hands frames to a consumer
 * through a locked queue. Start must run first: it sizes the frame pool and queue from the GOP
 * size, connects, sends a login command chosen by server version and arms the first asynchronous
 * receive. Each receive completion passes the buffer to DecodeFrames. GetNextFrame blocks on
 * frameAvailable until AddFrame queues a frame, and it requests more with command 4 when the queue
 * runs low. Disconnect closes the socket once and reports the loss to the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using qualelia.CaptureCAM.Data;
using qualelia.CaptureCAM.Filters.mp4.muxer;
using qualelia.CaptureCAM.Filters;
using qualelia.CaptureCAM.Utility;
using Microsoft.Win32;

namespace qualelia.CaptureCAM.Streaming
{
    partial class CReplayStreamSink : INetworkSink
    {
        private CCPlayer player;
        /// <summary>
        /// Stored as an int so Disconnect can swap it atomically: 1 while connected, 0 after
        /// disconnecting.
        /// </summary>
        private int isConnected;
        private CCStreamingInfo info;
        private long gotoTimeCode;
        private bool bReversePlay;
        /// <summary>
        /// Playback speed in tenths as set by SetStreamProperties; negative for reverse play.
        /// </summary>
        private SByte speed;
        private bool bKeyFrameOnly;

        bool bGotoDone;
        /// <summary>
        /// Nonzero while a command is outstanding. Disconnect and OnMessageReceived clear it, and
        /// EndFlush waits for it to return to 0.
        /// </summary>
        int cmdBusy;
        byte[] sendBuffer;

        // receive state
        byte[] recvBuffer;
        /// <summary>
        /// Offset in recvBuffer where the next receive starts writing. DecodeFrames sees the buffer
        /// up to this offset plus the bytes just received.
        /// </summary>
        int recvOffset;
        SocketAsyncEventArgs asyncSocket;

        // frame handling
        CVideoFramePool framePool;
        CVideoFrame frame;
        int framePos;
        bool isBlocking;
        bool isFlushing;
        bool isEos;
        int queueSize;
        /// <summary>
        /// Guards frameQueue in GetNextFrame, UnBlock, ClearBuffer, BeginFlush and AddFrame.
        /// </summary>
        object queueLock;
        /// <summary>
        /// Auto-reset signal set by AddFrame, UnBlock and OnMessageReceived to wake a GetNextFrame
        /// that found the queue empty.
        /// </summary>
        AutoResetEvent frameAvailable;
        Queue<CVideoFrame> frameQueue;

        // graph objects
        unsafe CReplaySourceFilter *sourceFilter;
        unsafe Mpeg4Mux *muxFilter;
        bool exportMode;
        long endExportTime;

        LoginData logindata;
        bool bWithStreamDebugLog;

        public unsafe CReplayStreamSink(CCPlayer player)
        {
            this.player = player;

            isConnected = 0;
            // Starts blocking so GetNextFrame waits for frames. UnBlock clears it and EndFlush
            // restores it.
            isBlocking = true;
            isFlushing = false;
            isEos = false;

            queueLock = new object();

            sourceFilter = null;
            bGotoDone = false;
            bReversePlay = false;
            speed = 0;
            bKeyFrameOnly = false;
            cmdBusy = 0;
            exportMode = false;
            sendBuffer = new byte[1209];

            logindata = null;
            bWithStreamDebugLog = false;
        }

        public CCStreamingInfo Info
        {
            get { return info; }
        }

        public bool IsEos
        { get { return isEos; } }


        public void Start(CCStreamingInfo info, LoginData logindata, bool bExportMode)
        {
            this.exportMode = bExportMode;
            this.info = info;
            this.logindata = logindata;

            RegistryKey key;
            object objval = null;
            // A DebugStreamLog value of 1 under the Player key turns on extra stream logging. A
            // missing key, a missing value or a value that cannot be converted leaves logging off.
            key = Registry.LocalMachine.OpenSubKey("Software\\qualelia\\garreNix-CAM\\Player", false);
            if (key != null)
            {
                try
                {
                    objval = key.GetValue("DebugStreamLog");
                    if (objval != null)
                    {
                        if (Convert.ToUInt32(objval) == 1) bWithStreamDebugLog = true;
                    }
                }
                catch (Exception)
                {
                }

                key.Close();
            }
                
            // 1.5 gops for smooth playback and the faster you drag, the faster you fill the queue 
            int queueSize = (int)Math.Ceiling(info.Status.Format.GopSize * 1.5);

            this.queueSize = queueSize;
            framePool = new CVideoFramePool(queueSize, 2);
            frameQueue = new Queue<CVideoFrame>(queueSize);
            frameAvailable = new AutoResetEvent(false);

            frame = null;
            framePos = 0;

            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.ReceiveBufferSize = 128 * 1024;
            // Connect blocks and throws if the server cannot be reached, and in that case
            // isConnected stays 0.
            socket.Connect(player.ServerAddress, info.StreamPortNr);
            socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, true);

            isConnected = 1;

            recvBuffer = new byte[64 * 1024]; // 64KB receive buffer
            recvOffset = 0;

            SocketAsyncEventArgs argsReceive = new SocketAsyncEventArgs();
            asyncSocket = argsReceive;
            argsReceive.UserToken = socket;
            argsReceive.SetBuffer(recvBuffer, recvOffset, recvBuffer.Length - recvOffset);
            argsReceive.Completed += new EventHandler<SocketAsyncEventArgs>(this.OnMessageReceived);

            bool bIsV4 = false;
            int serverVersion = info.ServerVersion;
            
            // Login commands are sent before the first receive is armed. Command 6 is sent when
            // the version is at least 0x04000000 and login data was given, and command 5 when the
            // version is at least 0x03040000 otherwise. Older servers get no login command, and a
            // newer server without login data gets 5.
            if (serverVersion >= 0x04000000 && logindata != null)
            {
                SendCommand(6, 0, false);
                bIsV4 = true;
            }
            else if (serverVersion >= 0x03040000) 
            {
                SendCommand(5, 0, false);
            }

            if (bWithStreamDebugLog) CCLogger.DebugFormat("CReplayStreamSink::Start Send Command finished for login, is V4: {0}", bIsV4);

            // When ReceiveAsync returns false the receive completed synchronously and Completed
            // will not be raised, so the handler is called directly.
            if (!socket.ReceiveAsync(argsReceive))
            {
                if (bWithStreamDebugLog) CCLogger.DebugFormat("CReplayStreamSink::Start First Send Command finished synchronously: transferred {0} bytes",
                                                              argsReceive.BytesTransferred);
                OnMessageReceived(socket, argsReceive);
            }
        }

        public void KeepAlive()
        {
            // Throws instead of returning a flag, so a periodic keep-alive caller learns of a lost
            // stream through the exception.
            if (isConnected == 0) throw new Exception("Replay stream is closed");
        }

        public bool IsConnected()
        {
            return (isConnected == 1) ? true : false;
        }

        public void Close()
        {
            // Disconnect runs first so no more frames arrive. UnBlock then wakes any consumer and
            // releases the queued frames before the pool is closed.
            Disconnect();
            UnBlock();

            if (framePool != null)
            {
                framePool.Close();
                framePool = null;
            }
        }

        public void Goto(long gotoTimeCode, bool bReversePlay, double speed, bool bKeyFrameOnly)
        {
            this.gotoTimeCode = gotoTimeCode;

            SetStreamProperties(bReversePlay, speed, bKeyFrameOnly);
            //SetStreamProperties(...) sets this.speed, this.bKeyFrameOnly and this.bReversePlay

            SendCommand(3, gotoTimeCode, bKeyFrameOnly);
        }

        public void SetStreamProperties(bool bReversePlay, double speed, bool bKeyFrameOnly)
        {
            this.bReversePlay = bReversePlay;
            this.bKeyFrameOnly = bKeyFrameOnly;
            // Speed is stored in tenths: 1.5 becomes 15, and 0.25 rounds to even, giving 2. In
            // default unchecked arithmetic, a rounded value above 127 wraps negative: 13.0 gives
            // 130, which is stored as -126.
            SByte value = (SByte)(int)Math.Round(speed * 10.0);
            this.speed = value;
            // The sign is forced to match the direction. A reversed non-negative value becomes -1,
            // and a negative value without reverse becomes 0. So 2.0 reversed gives -1, and -0.5
            // forward gives 0.
            if (value >= 0)
            {
                if (bReversePlay)
                    this.speed = -1;
            }
            else if (!bReversePlay)
                this.speed = 0;
        }

        public virtual CVideoFrame GetNextFrame()
        {
            // Loops until a frame is dequeued or UnBlock clears isBlocking, in which case null is
            // returned.
            while (isBlocking)
            {
                using (CLock lck = new CLock(queueLock)) //lock frame queue
                {
                    CVideoFrame frame = null;
                    if (frameQueue.Count > 0)
                        frame = frameQueue.Dequeue();

                    // Refill threshold: 2 in key-frame-only mode, otherwise half a GOP but at
                    // least 2. GopSize 25 gives 12, and GopSize 3 gives 2.
                    int minQueueSize;
                    if (bKeyFrameOnly)
                        minQueueSize = 2;
                    else
                        minQueueSize = Math.Max(info.Status.Format.GopSize / 2, 2);

                    // if we still have frames in queue, and peeking frame moved somehow...
                    if (frameQueue.Count < minQueueSize &&  cmdBusy == 0 &&
                        isBlocking && !isFlushing && !isEos && bGotoDone)
                    {
                        if (player.Command == CCPlayerCommand.Replay || exportMode == true)
                            try
                            {
                                SendCommand(4, -1, bKeyFrameOnly);
                            }
                            catch (Exception ex)
                            {
                                CCLogger.DebugFormat("CReplayStreamSink::GetNextFrame SendCommand threw exception: {0}", ex.Message);
                            }
                    }

                    if (frame != null) return frame;

                    // The lock is released before waiting so AddFrame can enqueue and signal.
                    // After waking, the loop takes the lock again.
                    lck.Unlock();
                    frameAvailable.WaitOne(); // wait for frame to appear
                }
            }

            return null;
        }

        public virtual void UnBlock()
        {
            using (CLock lck = new CLock(queueLock)) //lock frame queue
            {
                // Cleared under the lock so a GetNextFrame woken by the Set below returns null.
                // The queue's reference to each pending frame is released.
                isBlocking = false;
                if (frameQueue.Count > 0)
                    do
                    {
                        frameQueue.Dequeue().Release();
                    }
                    while (frameQueue.Count > 0);
                frameAvailable.Set();
            }
        }

        public virtual void ClearBuffer()
        {
            using (CLock lck = new CLock(queueLock)) //lock frame queue
            {
                CCLogger.DebugFormat("Cleared frame queue (size={0}) (replay)", queueSize);
                if (frameQueue.Count > 0)
                    do
                    {
                        frameQueue.Dequeue().Release();
                    }
                    while (frameQueue.Count > 0);
            }
        }

        public void BeginFlush()
        {
            using (CLock lck = new CLock(queueLock)) //lock frame queue
            {
                // Setting isFlushing makes AddFrame drop incoming frames and stops GetNextFrame
                // from requesting more until EndFlush.
                isFlushing = true;
                ClearBuffer();
            }
        }

        public void EndFlush()
        {
            int i = 0;
            // Polls every 10 ms while a command is outstanding. Once the counter passes 500 (about
            // 5 s) it throws, and the sink stays in the flushing state.
            if (cmdBusy == 1)
            {
                do
                {
                    if (i > 50 * 10) //5secs
                        throw new Exception("Timeout waiting for command to finish"); 
                    System.Threading.Thread.Sleep(10);
                    ++i;
                } while (cmdBusy == 1);
            }

            // Returns to normal consumption, so GetNextFrame blocks again and may request frames.
            isFlushing = false;
            isBlocking = true;
            isEos = false;
        }

        public void SetExport(bool bExport, long endtime)
        {
            exportMode = bExport;
            endExportTime = endtime;
        }

        public bool InExportMode()
        {
            return exportMode;
        }

        //the muxFilter is only set and used when exportMode = true;
        public unsafe void SetMuxFilter(Mpeg4Mux * muxFilter)
        {
            this.muxFilter = muxFilter;
        }

        private void OnMessageReceived(object sender, SocketAsyncEventArgs e)
        {
            // The loop handles receives that complete synchronously without recursion. A pending
            // receive returns here and later re-enters through Completed.
            while (e.SocketError == SocketError.Success)
            {
                // Zero bytes on a successful receive means the server closed the connection.
                if (e.BytesTransferred == 0)
                {
                    CCLogger.DebugFormat("Replay stream of {0} is closed", player);
                    Disconnect();
                    return;
                }

                // When DecodeFrames returns false, cmdBusy is cleared and a waiting consumer is
                // woken so it can recheck the queue and request again.
                if (!DecodeFrames(e.Buffer, e.BytesTransferred + recvOffset))
                {
                    cmdBusy = 0;
                    frameAvailable.Set();
                }

                try
                {
                    Socket socket = e.UserToken as Socket;
                    // The buffer is re-armed from recvOffset so bytes left before that offset are
                    // kept.
                    asyncSocket.SetBuffer(recvBuffer, recvOffset, recvBuffer.Length - recvOffset);
                    if (socket.ReceiveAsync(asyncSocket))
                        return;
                    e = asyncSocket;
                }
                catch (Exception ex)
                {
                    CCLogger.DebugFormat("Error in ReceiveAsync in replay stream sink of {0}: {1}", player, ex.Message);
                    Disconnect();
                    return;
                }
                continue;
            }

            if (bWithStreamDebugLog)
            {
                CCLogger.DebugFormat("CReplayStreamSink::OnMessageReceived: Error received with errorcode <<{0}>>, Last Operation: <<{1}>>",
                                     e.SocketError.ToString(), e.LastOperation.ToString());
                IPEndPoint remoteEndPoint = e.RemoteEndPoint as IPEndPoint;
                if (remoteEndPoint != null)
                    CCLogger.DebugFormat("CReplayStreamSink::OnMessageReceived: Remote endpoint: {0}", remoteEndPoint.ToString());
                else if (e.RemoteEndPoint != null)
                    CCLogger.DebugFormat("CReplayStreamSink::OnMessageReceived: Remote endpoint is not IPEndpoint: {0}", e.RemoteEndPoint.ToString());
                else
                    CCLogger.DebugFormat("CReplayStreamSink::OnMessageReceived: Remote endpoint is not referenced");
            }

            // Any socket error ends the stream.
            CCLogger.DebugFormat("Error received in replay stream sink of {0}: {1}", player, new SocketException((int)e.SocketError).Message);
            Disconnect();
        }

        private void Disconnect()
        {
            // The exchange ensures that only the first caller, whether the receive path or Close,
            // tears down the socket and notifies the player.
            if (Interlocked.Exchange(ref isConnected, 0) != 0)
            {
                cmdBusy = 0;
                try
                {
                    Socket socket = asyncSocket.UserToken as Socket;
                    try
                    {
                        if (socket.Connected)
                            socket.Shutdown(SocketShutdown.Both);
                        socket.Close(2000);
                    }
                    catch (Exception)
                    {
                    }

                    if (asyncSocket != null)
                    {
                        // Removing a new delegate with the same target and method unhooks the
                        // registered handler, because delegates compare equal by target and
                        // method.
                        asyncSocket.Completed -= new EventHandler<SocketAsyncEventArgs>(this.OnMessageReceived);
                        ((IDisposable)asyncSocket).Dispose();
                        asyncSocket = null;
                    }
                }
                catch (Exception ex)
                {
                    CCLogger.DebugFormat("Error when closing replay socket: {0}", ex.ToString());
                }

                // Runs once per connection, even if closing the socket failed.
                player.OnStreamLost();
            }
        }

        private void AddFrame(CVideoFrame frame)
        {
            // Frames that arrive during a flush are dropped without taking a reference.
            if (!isFlushing)
            {
                using (CLock lck = new CLock(queueLock)) //lock frame queue
                {
                    // AddRef gives the queue its own reference. UnBlock or ClearBuffer later drop
                    // it with Release, or GetNextFrame hands it to the caller.
                    frame.AddRef();
                    frameQueue.Enqueue(frame);
                    frameAvailable.Set();
                }
            }
        }
    }
}
