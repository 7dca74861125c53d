/*
 * Receives a live video stream over a socket and hands frames to a consumer through a bounded
 * queue. A listening socket accepts one connection in OnSocketAccept and is then closed. An
 * asynchronous receive loop (OnMessageReceived and ReceiveMessage) passes the received bytes to
 * DecodeFrames. AddFrame enqueues frames under queueLock and signals frameAvailable, and
 * GetNextFrame dequeues them, waiting on the event while the queue is empty. isConnected and
 * isListening are 0/1 ints swapped with Interlocked so each teardown runs once. Close disconnects,
 * releases any blocked reader, ends the session on the streaming client and closes the frame pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using qualelia.CaptureCAM.Utility;
using qualelia.CaptureCAM.Data;
using qualelia.CaptureCAM.Filters;
using System.Threading;

namespace qualelia.CaptureCAM.Streaming
{
    #region live stream sink
    /// <summary>
    ///  A live stream is received via a socket connection.
    ///  Internally, this object keeps a queue of frames that are used when requested.
    /// </summary>
    partial class CLiveStreamSink : INetworkSink
    {
        private CCPlayer player;

        // used in close methods to determine wether disconnect should be signalled
        private int sessionId;
        /// <summary>
        /// 0 or 1, changed with Interlocked.Exchange so that only the first Disconnect closes the
        /// socket and reports the loss.
        /// </summary>
        private int isConnected;
        /// <summary>
        /// 0 or 1. Cleared with Interlocked.Exchange in StopListening so the listen socket is
        /// closed once.
        /// </summary>
        private int isListening;

        private string sourceName;
        private int streamId;
        byte[] recvBuffer;
        /// <summary>
        /// Number of bytes at the start of recvBuffer held over from earlier receives. The next
        /// receive writes after them.
        /// </summary>
        int recvOffset;
        /// <summary>
        /// Its UserToken is the listening socket, which StopListening closes.
        /// </summary>
        SocketAsyncEventArgs asyncListen;
        /// <summary>
        /// Its UserToken is the accepted data socket. The same args object is reused for every
        /// receive.
        /// </summary>
        SocketAsyncEventArgs asyncSocket;
        private CVideoFramePool framePool;
        private CVideoFrame frame;
        private int framePos;
        private CCStreamingInfo info;
        private ushort prevMsgNr;
        private bool bDroppedFrames;
        private bool bWaitingForFirstFrame;
        private int nrNonKeyFrames;
        private bool bNetworkErrors;

        private bool isBlocking;
        /// <summary>
        /// Capacity of frameQueue. When the count reaches it, AddFrame drops frames before adding
        /// the new one.
        /// </summary>
        private int queueSize;
        private object queueLock;
        /// <summary>
        /// Auto-reset, so each Set wakes at most one waiting GetNextFrame call.
        /// </summary>
        private AutoResetEvent frameAvailable;
        private Queue<CVideoFrame> frameQueue;

        unsafe private CLiveSourceFilter* sourceFilter;

        #region constructor/properties

        public unsafe CLiveStreamSink(CCPlayer player)
        {
            this.player = player;
            isConnected = 0;
            isListening = 0;
            // Starts blocking, so GetNextFrame waits for frames until UnBlock clears this.
            isBlocking = true;
            queueLock = new object();
            sourceFilter = null;
            bWaitingForFirstFrame = true;
            bNetworkErrors = false;
        }

        public CCStreamingInfo Info
        {
            get
            {
                return info;
            }
        }

        public int StreamId { get { return streamId; } }
        #endregion

        #region INetworkSink Members
        /// <summary>
        /// Throws when the sink is neither listening nor connected, or after network errors were
        /// flagged. Otherwise it renews the session with the current keyframes-only setting.
        /// </summary>
        public void KeepAlive()
        {
            if (isConnected == 0 && isListening == 0)
                throw new Exception("Live stream is closed");
            if (bNetworkErrors)
                throw new CNetworkErrorException();
            CCStreamingClient sc = player.StreamingClient;
            if (sc != null)
                sc.KeepSessionAlive(sourceName, sessionId, player.ActualKeyFramesOnly);
        }
        /// <summary>
        /// The order matters. Disconnect reports a lost stream if a connection was open, UnBlock
        /// wakes any reader, the session is ended only if one was assigned (sessionId not 0), and
        /// the pool is closed last. Errors from ending the session are logged, not thrown.
        /// </summary>
        public void Close()
        {
            Disconnect(false);
            UnBlock();
            try
            {
                CCStreamingClient sc = player.StreamingClient;
                if (sc != null && sessionId != 0)
                    sc.EndSession(sourceName, sessionId);
            }
            catch (Exception ex)
            {
                CCLogger.DebugFormat("Error ending live session for {0}: {1}", sourceName, ex.Message);
            }
            CVideoFramePool pool = framePool;
            if (pool != null)
            {
                pool.Close();
                framePool = null;
            }
        }
        #endregion

        #region CVideoSource Members
        /// <summary>
        /// Returns the next frame in the queue. Blocks if BMPSource is blocking and queue
        /// is empty.
        /// </summary>
        /// <returns>Next frame (is a ref > just use ref.Release() after use) or null if BMPSource
        /// is not blocking and queue is empty</returns>
        public virtual CVideoFrame GetNextFrame()
        {
            // The lock is released before WaitOne so AddFrame can enqueue and signal. After a
            // wake-up, the loop rechecks isBlocking and the queue. The returned frame carries the
            // reference added in AddFrame.
            while (isBlocking)
            {
                using (CLock lk = new CLock(queueLock))
                {
                    if (frameQueue.Count > 0)
                        return frameQueue.Dequeue();
                    lk.Unlock();
                    frameAvailable.WaitOne();
                }
            }
            return null;
        }

        /// <summary>
        /// Disables blocking while waiting for next frame.
        /// </summary>
        public virtual void UnBlock()
        {
            using (CLock lk = new CLock(queueLock))
            {
                isBlocking = false;
                if (frameQueue.Count > 0)
                    do
                    {
                        frameQueue.Dequeue().Release();
                    }
                    while (frameQueue.Count > 0);
                lk.Unlock();
                frameAvailable.Set();	// make get_next_frame end
            }
        }

        /// <summary>
        /// Releases every queued frame but leaves blocking on, so readers keep waiting for new
        /// frames.
        /// </summary>
        public virtual void ClearBuffer()
        {
            using (CLock lk = new CLock(queueLock))
            {
                CCLogger.DebugFormat("Cleared frame queue (size={0})", queueSize);
                if (frameQueue.Count > 0)
                    do
                    {
                        frameQueue.Dequeue().Release();
                    }
                    while (frameQueue.Count > 0);
            }
        }
        #endregion

        #region Socket handling
        /// <summary>
        /// Called when client requests connection
        /// </summary>
        /// <param name="sender">Socket started to listen on</param>
        /// <param name="e">Argument object</param>
        void OnSocketAccept(object sender, SocketAsyncEventArgs e)
        {
            if (e.SocketError == SocketError.Success)
            {
                try
                {
                    Socket s = e.AcceptSocket;
                    s.ReceiveBufferSize = 128 * 1024;
                    isConnected = 1;
                    asyncSocket = new SocketAsyncEventArgs();
                    asyncSocket.UserToken = s;
                    asyncSocket.Completed += new EventHandler<SocketAsyncEventArgs>(OnMessageReceived);
                    recvOffset = 0;
                    byte[] buffer = recvBuffer;
                    asyncSocket.SetBuffer(buffer, 0, buffer.Length);
                    // ReceiveAsync returns false when it finished synchronously. In that case
                    // Completed is not raised, so the handler is called directly.
                    if (!s.ReceiveAsync(asyncSocket))
                    {
                        OnMessageReceived(s, asyncSocket);
                    }
                }
                catch (Exception ex)
                {
                    CCLogger.DebugFormat("Error in OnSocketAccept in live stream sink of {0}: {1}", player, ex.Message);
                }
            }
            else
            {
                CCLogger.DebugFormat("Error received in accept of TCP live stream sink of {0}: {1}", player, new SocketException((int)e.SocketError).Message);
            }
            StopListening();
        }

        private void StopListening()
        {
            if (Interlocked.Exchange(ref isListening, 0) == 1)
            {
                if (asyncListen != null)
                {
                    try
                    {
                        Socket s = asyncListen.UserToken as Socket;
                        if (s != null)
                        {
                            asyncListen.Completed -= OnSocketAccept;
                            try
                            {
                                s.Close(0);
                            }
                            catch (Exception) { }
                            asyncListen.Dispose();
                            asyncListen = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        CCLogger.DebugFormat("Error when closing live listen socket: {0}", ex.ToString());
                    }
                }
            }
        }

        void OnMessageReceived(object sender, SocketAsyncEventArgs e)
        {
            // A receive that finished at once is handled in this loop, not by recursion.
            while (e != null)
                e = ReceiveMessage(e);
        }

        /// <summary>
        /// Handles one finished receive and starts the next one. It returns the args when that next
        /// receive finished synchronously, so OnMessageReceived loops instead of recursing.
        /// </summary>
        SocketAsyncEventArgs ReceiveMessage(SocketAsyncEventArgs e)
        {
            if (e.SocketError == SocketError.Success)
            {
                // BytesTransferred == 0 means close
                if (e.BytesTransferred == 0)
                {
                    CCLogger.DebugFormat("Live stream of {0} is closed", player);
                    Disconnect(false);
                }
                else
                {
                    // The length counts the held-over bytes plus the new ones. Whatever recvOffset
                    // holds after decoding decides where the next receive writes and how much
                    // buffer space is left.
                    DecodeFrames(e.Buffer, e.BytesTransferred + recvOffset);
                    // continue asynchronous receive only when not disconnected
                    if (isConnected != 0)
                    {
                        try
                        {
                            Socket s = e.UserToken as Socket;
                            byte[] buffer = recvBuffer;
                            int offset = recvOffset;
                            asyncSocket.SetBuffer(buffer, offset, buffer.Length - offset);
                            if (!s.ReceiveAsync(asyncSocket))
                            {
                                return asyncSocket;
                            }
                        }
                        catch (Exception ex)
                        {
                            CCLogger.DebugFormat("Error in ReceiveAsync in live stream sink of {0}: {1}", player, ex.Message);
                        }
                    }
                }
            }
            else
            {
                // A socket error is treated as a lost stream only when the args carry a socket.
                if (e.UserToken != null)
                {
                    CCLogger.DebugFormat("Error received in live stream sink of {0}: {1}", player, new SocketException((int)e.SocketError).Message);
                    Disconnect(false);
                }
                else
                    CCLogger.DebugFormat("What is happening: {0}", e.SocketError);
            }
            return null;
        }

        /// <summary>
        /// Always stops listening first. Only the caller that switches isConnected from non-zero to
        /// 0 closes the socket and disposes the args. It also notifies the player unless bSkipLost
        /// is true.
        /// </summary>
        private void Disconnect(bool bSkipLost)
        {
            StopListening();
            if (Interlocked.Exchange(ref isConnected, 0) != 0)
            {
                try
                {
                    if (asyncSocket != null)
                        asyncSocket.Completed -= OnMessageReceived;
                    Socket s = asyncSocket.UserToken as Socket;
                    try
                    {
                        // Shutdown is tried only on a connected TCP socket. Errors from shutting
                        // down or closing are swallowed so the args are still disposed.
                        if (s.ProtocolType == ProtocolType.Tcp && s.Connected)
                            s.Shutdown(SocketShutdown.Both);
                        s.Close();
                    }
                    catch (Exception) { }
                    if (asyncSocket != null)
                    {
                        SocketAsyncEventArgs e = asyncSocket;
                        e.Dispose();
                        asyncSocket = null;
                    }
                }
                catch (Exception ex)
                {
                    CCLogger.DebugFormat("Error when closing live socket: {0}", ex.ToString());
                }

                if (!bSkipLost)
                    player.OnStreamLost();
            }
        }

        private void Disconnect()
        {
            Disconnect(false);
        }
        #endregion

        #region frame methods
        /// <summary>
        /// In keyframes-only mode, non-keyframes are dropped here. The first frame after start or
        /// after a video-lost notice gets TimeChanged set.
        /// </summary>
        private void AddFrame(CVideoFrame frame)
        {
            // drop non key frames when keyframes only
            if (!player.ActualKeyFramesOnly || frame.Type == FrameType.KeyFrame)
            {
                if (bWaitingForFirstFrame)
                {
                    bWaitingForFirstFrame = false;
                    CCLogger.DebugFormat("Received first frame on {0}", player);
                    frame.TimeChanged = true;
                }
                else
                    frame.TimeChanged = false;

                using (CLock lk = new CLock(queueLock))
                {
                    // A full queue drops at least one frame, then keeps dropping until the head is
                    // a keyframe or the queue is empty. For example, with size 5 and [K,P,P,K,P],
                    // three frames go, leaving [K,P] plus the new frame. TimeChanged marks the
                    // gap.
                    if (frameQueue.Count == queueSize)
                    {
                        int nrDropped = 0;
                        if (frameQueue.Count > 0)
                        {
                            while (frameQueue.Peek().Type != FrameType.KeyFrame || nrDropped == 0)
                            {
                                frameQueue.Dequeue().Release();
                                ++nrDropped;
                                if (frameQueue.Count <= 0)
                                    break;
                            }
                        }
                        CCLogger.DebugFormat("Cleared frame queue ({0} of {1})", nrDropped, queueSize);
                        frame.TimeChanged = true;
                    }

                    // The queue keeps its own reference, released by the consumer or by
                    // ClearBuffer and UnBlock.
                    frame.AddRef();
                    frameQueue.Enqueue(frame);
                    lk.Unlock();
                    frameAvailable.Set();		// this allows GetNextFrame to continue
                }
            }
        }

        private void OnReceivedVideoLost()
        {
            CCLogger.DebugFormat("Received lost video notification on {0}", player);
            player.OnVideoLost();
            // Makes the next accepted frame count as a first frame again, with TimeChanged set.
            bWaitingForFirstFrame = true;
        }
        #endregion
    }
    #endregion

    /// <summary>
    /// Network failure, carrying the localized "NetworkErrors" text.
    /// </summary>
    class CNetworkErrorException : Exception
    {
        public CNetworkErrorException()
            : base(Localizer.GetString("NetworkErrors"))
        { }
    }

    /// <summary>
    /// Live stream start failure, copying the message, error code and mainstream-access-denied flag
    /// from the stream info.
    /// </summary>
    class CLiveStreamStartException : Exception
    {
        public int ErrorCode;
        public bool MainstreamAccessDenied;

        public CLiveStreamStartException(CCLiveStreamInfo info) : base(info.ErrorMessage)
        {
            ErrorCode = info.ErrorCode;
            MainstreamAccessDenied = info.MainstreamAccessDenied;
        }
    }
}
