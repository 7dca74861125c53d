/*
 * Receives an RTP video stream and passes its payloads to RtpPacketsCompiler. Packets arrive on a
 * UDP socket whose receive callback re-arms itself, or through AddBytes when RTP is carried in the
 * RTSP connection. Both paths time-stamp each packet, queue it and wake a dedicated thread. That
 * thread checks version and SSRC, parses the header, updates the jitter estimate, detects H.264
 * start codes, extends the 32-bit timestamp across wraps and hands the payload on; callers then
 * read frames and loss figures back. Stop ends the thread and closes the socket, while
 * ConnectionOK and the no-video event report errors and silences longer than 3 s.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Linq;


namespace qualelia.OnvifLib.Rtp
{
    /// <summary>
    /// One received datagram together with its arrival time in DateTime.UtcNow ticks, the value the
    /// jitter estimate is fed.
    /// </summary>
    struct udp_packet
    {
        public byte[] bytes;
        public long timestamp;
    }

    class RtpClient
    {
        private object udpRTPListenerLock = new object();
        private bool extendedLogging;
        
        private IPAddress remoteHostIPAddress;
        private int remotePort;
        /// <summary>
        /// Ping round-trip time converted to video clock units, which the packets compiler is
        /// given.
        /// </summary>
        private int advisedDelayWaitingPacketsArrival;
        private int rtpLocalPort;
        private Thread processingThread;
        private AsyncCallback asyncCB;
        private UdpClient udpRTPListener;
        private AutoResetEvent noVideoEventLocal;

        private string logPrefix;

        private byte[] sps;
        private byte[] pps;
        private uint ssrc;
        /// <summary>
        /// When false, the SSRC from setup is not relied on, and the first packet's SSRC is adopted
        /// instead.
        /// </summary>
        private bool ssrcProvidedByServer;

        /// <summary>
        /// Carries packets from the receive callback or AddBytes to the processing thread;
        /// areProcessQueue is set after each enqueue to wake that thread.
        /// </summary>
        private ConcurrentQueue<udp_packet> cqByteArrays;
        private IPEndPoint remoteEndPoint;
        private RtpPacketsCompiler packetsCompiler;
        private bool bStopProcessing;
        private AutoResetEvent areProcessQueue;
        /// <summary>
        /// Arrival time of the newest packet. It stays MinValue until the first packet arrives, so
        /// no timeout is reported before any data comes in.
        /// </summary>
        private DateTime dtLastPacketReceived;
        /// <summary>
        /// Set once a payload is seen starting with a start code, and never cleared afterwards.
        /// </summary>
        private bool bitStreamWithStartCode;
        
        private RTPPacketJitter packetsJitter;
        private uint packetsReceived;
        private long payloadBytesReceived;
        private uint videoFramesReceived;

        /// <summary>
        /// Used when RTP arrives on its own UDP port. extendedLogging is set before Initialize so
        /// that the compiler receives it. Initialize starts the processing thread before the socket
        /// exists, and that thread just waits on the empty queue. If the first BeginReceive throws,
        /// the error is ignored and no receive is left pending.
        /// </summary>
        public RtpClient(int rtpLocalPort, Rtsp.RTSPResponse rtspResponse, string remoteAddress, AutoResetEvent noVideoEvent, AutoResetEvent onVideoFrame, string prefixForLogging, string videoStreamType, bool withLogging)
        {
            logPrefix = prefixForLogging;
            this.rtpLocalPort = rtpLocalPort;
            remotePort = rtspResponse.RTPRemotePort;
            Logging.qualeliaLogger.DebugFormat("RTP client initialization. Port={1}; SSRC={0} ({0:X8})", rtspResponse.SSRC, rtpLocalPort);

            extendedLogging = withLogging;

            noVideoEventLocal = noVideoEvent;
            Initialize(remoteAddress, rtspResponse, onVideoFrame, videoStreamType);
            
            CreateUDPRTPListener(remoteHostIPAddress, rtspResponse.RTPRemotePort);
            if (udpRTPListener != null)
            {
                asyncCB = new AsyncCallback(OnRTPUdpRead);
                try
                {
                    udpRTPListener.BeginReceive(asyncCB, null);
                }
                catch (Exception)
                {
                    
                }
            }
        }

        /// <summary>
        /// Used when RTP arrives inside the RTSP connection. No socket is created, packets come in
        /// only through AddBytes, and extended logging stays off.
        /// </summary>
        public RtpClient(Rtsp.RTSPResponse rtspResponse, string remoteAddress, AutoResetEvent noVideoEvent, AutoResetEvent onVideoFrame, string prefixForLogging, string videoStreamType)
        {
            logPrefix = prefixForLogging;
            Logging.qualeliaLogger.DebugFormat("RTP client initialization. Port='over RTSP'; SSRC={0} ({0:X8})", rtspResponse.SSRC);

            noVideoEventLocal = noVideoEvent;
            Initialize(remoteAddress, rtspResponse, onVideoFrame, videoStreamType);
        }

        private void Initialize(string remoteAddress, Rtsp.RTSPResponse rtspResponse, AutoResetEvent onVideoFrame, string videoStreamType)
        {
            packetsReceived = 0;
            payloadBytesReceived = 0;
            videoFramesReceived = 0;
            ConnectionOK = true;
            bitStreamWithStartCode = false;
            cqByteArrays = new ConcurrentQueue<udp_packet>();
            packetsJitter = new RTPPacketJitter();
            dtLastPacketReceived = DateTime.MinValue;
            remoteHostIPAddress = RtcpClient.GetIPAddressForHost(remoteAddress, logPrefix);

            try
            {
                Ping pingSender = new Ping();
                PingReply reply = pingSender.Send(remoteHostIPAddress);
                // Example: a 20 ms round trip at a 90000 Hz clock gives 1800. The log line below
                // divides by 90, which yields milliseconds only for a 90 kHz clock. Any exception
                // leaves the delay at 0.
                advisedDelayWaitingPacketsArrival = (int)(reply.RoundtripTime * rtspResponse.VideoClockrate / 1000);
            }
            catch (Exception)
            {
                advisedDelayWaitingPacketsArrival = 0;
            }
            Logging.qualeliaLogger.DebugFormat("Advised delay before frame considered completed: {0} ms", advisedDelayWaitingPacketsArrival / 90);

            sps = rtspResponse.SPSBytes;
            pps = rtspResponse.PPSBytes;
            ssrc = rtspResponse.SSRC;
            ssrcProvidedByServer = rtspResponse.SSRCProvidedByServer;

            areProcessQueue = new AutoResetEvent(false);
            // Any stream type other than "H264" is handled as MPEG-4.
            RtpPacketsCompiler.RtpPayloadType payloadType = RtpPacketsCompiler.RtpPayloadType.Mpeg4;
            if (videoStreamType == "H264")
            {
                payloadType = RtpPacketsCompiler.RtpPayloadType.H264;
            }
            packetsCompiler = new RtpPacketsCompiler(sps, pps, onVideoFrame, payloadType, logPrefix, advisedDelayWaitingPacketsArrival, extendedLogging);

            // The thread keeps running until Stop sets bStopProcessing.
            processingThread = new Thread(ProcessByteArraysQueue);
            processingThread.Name = string.Format("RTP Processing thread for '{0}'", logPrefix);
            processingThread.Start();
        }

        private void CreateUDPRTPListener(IPAddress remoteAddress, int remotePort)
        {
            try
            {
                // When the socket is rebuilt, the old one is closed first so that the local port
                // can be bound again.
                if (udpRTPListener != null)
                    udpRTPListener.Close();

                udpRTPListener = new UdpClient(new IPEndPoint(IPAddress.Any, rtpLocalPort));
                try
                {
                    // For RTP, which is now UDP lossy stream we can, optionally,
                    // SEND a UDP packet to the server & port the stream is coming from
                    // so that the server knows to send RTP data to the client
                    // even if the client is behind a NAT router and the server is a public IP
                    byte[] ourArray = new byte[4];
                    ourArray[0] = 0xCE;
                    ourArray[1] = 0xFA;
                    ourArray[2] = 0xED;
                    ourArray[3] = 0xFE;
                    udpRTPListener.Send(ourArray, 4, new IPEndPoint(remoteAddress, remotePort));
                }
                catch (Exception)
                {
                    // RTP will work over NAT without "connect"-ing!
                }
                // Connecting restricts the socket to datagrams from the server's address and port.
                // The larger receive buffer holds up to 512 KiB of datagrams between receives.
                udpRTPListener.Connect(remoteAddress, remotePort);
                udpRTPListener.Client.ReceiveBufferSize = 524288;
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // Failures are logged here and not rethrown.
                Logging.qualeliaLogger.DebugFormat("{0}. Cannot create RTP client: {1}. Error code: {2}. Socket error code: {3}", logPrefix, ex.Message, ex.ErrorCode, ex.SocketErrorCode);
            }
            catch (Exception ex)
            {
                Logging.qualeliaLogger.DebugFormat("{0}. Cannot create RTP client: {1}", logPrefix, ex.Message);
            }
        }

        public bool ConnectionOK { get; set; }

        /// <summary>
        /// The flag is set first, and the event is then signalled to wake the thread from its 500
        /// ms wait so it sees the flag; Join then waits at most 15 s. Queued packets are dropped
        /// and the compiler is cleared. Finally the socket is closed under the lock, so a receive
        /// callback that arrives afterwards finds null and does not re-arm.
        /// </summary>
        public void Stop()
        {
            bStopProcessing = true;
            if (areProcessQueue != null)
                areProcessQueue.Set();
            if (processingThread != null)
            {
                processingThread.Join(15000);
                processingThread = null;
            }
            if (cqByteArrays != null)
            {
                while (cqByteArrays.Count > 0)
                {
                    udp_packet udpPacket;
                    if (cqByteArrays.TryDequeue(out udpPacket))
                    {
                        udpPacket.bytes = null;
                    }
                }
            }
            packetsCompiler.Clear();

            lock (udpRTPListenerLock)
            {
                if (udpRTPListener != null)
                {
                    udpRTPListener.Close();
                    udpRTPListener = null;
                }
            }
        }

        /// <summary>
        /// Called when we have received an RTP packet
        /// </summary>
        private void OnRTPUdpRead(IAsyncResult ar)
        {
            // The lock keeps this callback from running alongside Stop or a socket rebuild. Each
            // callback issues the next BeginReceive, so only one receive is pending at a time.
            lock (udpRTPListenerLock)
            {
                if (udpRTPListener == null)
                    return;
                
                try
                {
                    udp_packet udpPacket = new udp_packet();
                    // EndReceive also stores the sender's endpoint in remoteEndPoint.
                    udpPacket.bytes = udpRTPListener.EndReceive(ar, ref remoteEndPoint);
                    dtLastPacketReceived = DateTime.UtcNow;
                    udpPacket.timestamp = dtLastPacketReceived.Ticks;
                    cqByteArrays.Enqueue(udpPacket);

                    areProcessQueue.Set();
                }
                catch (System.Net.Sockets.SocketException exc)
                {
                    // On Windows a UDP socket can report ConnectionReset after an ICMP
                    // port-unreachable reply to an earlier send; this code does not treat it as a
                    // failure and keeps receiving.
                    if (exc.SocketErrorCode != SocketError.ConnectionReset)
                    {
                        Logging.qualeliaLogger.DebugFormat("{0}. RTCP session {1}. SocketException thrown at EndReceive: [{2}] {3}", logPrefix, ssrc, exc.ErrorCode, exc.Message);
                        ConnectionOK = false;
                        noVideoEventLocal.Set();
                    }
                }
                catch (Exception exc)
                {
                    ConnectionOK = false;
                    noVideoEventLocal.Set();
                    Logging.qualeliaLogger.DebugFormat("{0}. RTP session {1}. Exception thrown at EndReceive: {2}", logPrefix, ssrc, exc.Message);
                }

                // Any other receive failure rebuilds the socket and resumes receiving; the
                // no-video event has already been signalled by then.
                if (!ConnectionOK)
                {
                    try
                    {
                        CreateUDPRTPListener(remoteHostIPAddress, remotePort);
                        ConnectionOK = true;
                    }
                    catch (Exception exc)
                    {
                        Logging.qualeliaLogger.DebugFormat("{0}. RTP session {1}. Exception thrown at CreateUDPRTPListener: {2}", logPrefix, ssrc, exc.Message);
                    }
                }

                if (ConnectionOK)
                {
                    try
                    {
                        udpRTPListener.BeginReceive(asyncCB, null);
                    }
                    catch (Exception exc)
                    {
                        ConnectionOK = false;
                        noVideoEventLocal.Set();
                        Logging.qualeliaLogger.DebugFormat("{0}. RTP session {1}. Exception thrown at BeginReceive: {2}", logPrefix, ssrc, exc.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Method used when RTP packets are sent after streaming has been setup, i.e. RTSP PLAY has already happened
        /// </summary>
        public void AddBytes(byte[] buffer, int offset, int length)
        {
            // Copies the slice so that the queued packet does not share the caller's buffer, and
            // stamps it the same way as the UDP path does.
            udp_packet udpPacket = new udp_packet();
            udpPacket.bytes = new byte[length];
            Buffer.BlockCopy(buffer, offset, udpPacket.bytes, 0, length);
            dtLastPacketReceived = DateTime.UtcNow;
            udpPacket.timestamp = dtLastPacketReceived.Ticks;
            cqByteArrays.Enqueue(udpPacket);

            areProcessQueue.Set();
        }

        /// <summary>
        /// Each pass drains the queue, then checks for a silence timeout, then sleeps until
        /// signalled or until 500 ms have passed.
        /// </summary>
        private void ProcessByteArraysQueue()
        {
            Logging.qualeliaLogger.DebugFormat("If no start codes will be detected then we assume that H.264 bitstream will have FOURCC='AVC1'");
            udp_packet udpPacket;
            bool bValidPacketReceived = false;
            int checkSSRC = 0;

            // rawTimestampOffset is added to in-order timestamps and grows by 2^32 at each
            // detected wrap, while correctedTimestampOffset holds the offset in force before the
            // last wrap, for late packets. The lagged values hold the previous payload packet's
            // sequence number and timestamp.
            long rawTimestampOffset = 0;
            long correctedTimestampOffset = 0;
            uint packetSequenceLagged = 0;
            uint packetTimestampLagged = 0;

            uint packetTimestampPrevious = 0;

            // Counts packets with the accepted SSRC since the last wrap. A wrap is only accepted
            // after 32767 of them, so reordering near a wrap cannot trigger a second one.
            long incrementSinceLastUpdateRaw = 0;

            while (!bStopProcessing)
            {
                while (cqByteArrays.TryDequeue(out udpPacket))
                {
                    try
                    {
                        byte[] udp = udpPacket.bytes;
                        // 12 bytes is the size of the fixed RTP header.
                        if (udp.Length < 12)
                        {
                            udpPacket.bytes = null;
                            continue;
                        }

                        // get the 1st byte - it contains version, padding, extension, CSRC count
                        byte v_p_x_cc = udp[0];
                        byte version = (byte)((v_p_x_cc >> 6) & 0x3);
                        if (version != 0x02) // if 2 - then correct version
                        {
                            udpPacket.bytes = null;
                            continue;
                        }

                        uint packetSsrc = Utilities.ConvertBytesToUInt32(udp, 8);
                        // A mismatched SSRC is adopted right away if setup gave none; otherwise
                        // the packet is dropped.
                        if (ssrc != packetSsrc)
                        {
                            if(!ssrcProvidedByServer)
                            {
                                ssrc = packetSsrc;
                                ssrcProvidedByServer = true;
                                Logging.qualeliaLogger.DebugFormat("SSRC was not provided during setup; using {0} (0x{0:X8}).", ssrc);
                            }
                            else
                            {
                                udpPacket.bytes = null;
                                checkSSRC++;
                                // Example: if the 11th mismatching packet arrives before any valid
                                // one, its SSRC is adopted. That packet itself is still dropped,
                                // and later ones are accepted.
                                if ((checkSSRC > 10) && !bValidPacketReceived)
                                {
                                    ssrc = packetSsrc;
                                    checkSSRC = 0;
                                    Logging.qualeliaLogger.DebugFormat("No packets received with correct SSRC; changing SSRC to {0} (0x{0:X8}).", ssrc);
                                }
                                continue;
                            }
                        }

                        bValidPacketReceived = true;

                        // get the 1st byte - it contains version, padding, extension, CSRC count
                        bool padding = ((v_p_x_cc >> 5) & 0x1) == 1;
                        bool extension = ((v_p_x_cc >> 4) & 0x1) == 1;
                        uint CSRCcount = (uint)(v_p_x_cc & 0xF);

                        byte m_pt = udp[1];
                        bool marker = ((m_pt >> 7) & 0x1) == 1;

                        uint packetsequence = Utilities.ConvertBytesToUInt16(udp, 2);

                        uint packetTimestamp = Utilities.ConvertBytesToUInt32(udp, 4);

                        packetsJitter.Arrival(udpPacket.timestamp, packetTimestamp);
                        incrementSinceLastUpdateRaw = incrementSinceLastUpdateRaw + 1;

                        // Example: a CSRC count of 1 puts the extension at 16, and an extension
                        // length of 2 words then puts the payload at 16 + 4 + 8 = 28.
                        uint sourcesOffset = 12 + (CSRCcount * 4);
                        uint dataOffset = sourcesOffset;
                        if (extension)
                        {
                            uint extensionLength = Utilities.ConvertBytesToUInt16(udp, sourcesOffset + 2);
                            dataOffset = sourcesOffset + 4 + (extensionLength * 4);
                        }

                        // At least two payload bytes are needed, because the start code check
                        // reads them as one 16-bit value.
                        if (udp.Length > dataOffset + 1)
                        {
                            packetsReceived++;
                            payloadBytesReceived += (udp.Length - dataOffset);

                            if (!bitStreamWithStartCode)
                            {
                                ushort containsStartCode = Utilities.ConvertBytesToUInt16(udp, dataOffset);
                                if (containsStartCode == 0)
                                {
                                    // Matches a three-byte start code 00 00 01 or a four-byte one
                                    // 00 00 00 01 at the start of the payload.
                                    if (udp[dataOffset + 2] == 1 || (udp[dataOffset + 2] == 0 && udp[dataOffset + 3] == 1))
                                    {
                                        bitStreamWithStartCode = true;
                                        Logging.qualeliaLogger.DebugFormat("H.264 bitstream with start codes. FOURCC='H264'");
                                    }
                                }
                            }

                            if (incrementSinceLastUpdateRaw >= 32767)
                            {
                                // A wrap is declared when the sequence number moved forward,
                                // including across its own 16-bit wrap, while the timestamp
                                // dropped by more than 2^31. Example: a drop from 0xFFFFFF00 to
                                // 0x00000100 raises the offset to 2^32, so 0x100 becomes
                                // 0x100000100.
                                if ((packetsequence > packetSequenceLagged) || ((packetSequenceLagged - packetsequence) > 0x7fff)) // packet sequence
                                {
                                    if (((long)packetTimestampLagged - (long)packetTimestamp) > 0x7fffffff) // timestamp
                                    {
                                        correctedTimestampOffset = rawTimestampOffset;
                                        rawTimestampOffset = rawTimestampOffset + ((long)((ulong)1 << 32));
                                        packetTimestampPrevious = packetTimestamp;
                                        incrementSinceLastUpdateRaw = 0;
                                    }
                                }
                            }

                            long timestamp = packetTimestamp;
                            // A packet whose timestamp lies more than 2^31 from the last in-order
                            // one is taken as coming from before the latest wrap. Example: after
                            // the wrap above, a late 0xFFFFFF80 gets the earlier offset 0 and
                            // keeps its value.
                            if (Math.Abs((long)packetTimestamp - (long)packetTimestampPrevious) > 0x7fffffff)
                            {
                                timestamp = timestamp + correctedTimestampOffset;
                            }
                            else
                            {
                                timestamp = timestamp + rawTimestampOffset;
                                packetTimestampPrevious = packetTimestamp;
                            }

                            // The payload goes on with its 64-bit extended timestamp, which keeps
                            // growing across wraps.
                            packetsCompiler.AddBytes(udp, packetsequence, timestamp, marker, dataOffset, padding, bitStreamWithStartCode);

                            packetTimestampLagged = packetTimestamp;
                            packetSequenceLagged = packetsequence;
                        }

                        udpPacket.bytes = null;
                        
                    }
                    catch (Exception ex)
                    {
                        Logging.qualeliaLogger.Log(ex, "RtpClient ProcessByteArraysQueue");
                    }
                }

                // Once 3 s pass without a packet, the loss is reported again on every pass of the
                // loop until data returns.
                if (dtLastPacketReceived != DateTime.MinValue)
                {
                    if ((DateTime.UtcNow - dtLastPacketReceived).TotalSeconds > 3.0) // 3 seconds during which we receive 0 packets == we have a timeout
                    {
                        Logging.qualeliaLogger.DebugFormat("RTP session {0}. Timeout!", ssrc);
                        ConnectionOK = false;
                        noVideoEventLocal.Set();
                    }
                }

                // The timeout ensures the silence check above runs even when no packet wakes the
                // thread.
                areProcessQueue.WaitOne(500);
            }
        }

        public bool BitStreamWithStartCode
        {
            get { return bitStreamWithStartCode; }
        }

        
        /// <summary>
        /// Frame retrieval and the loss statistics below all pass straight through to the packets
        /// compiler.
        /// </summary>
        public bool VideoFrameAvailable(out bool keyFrame, out long availableFrameTimestamp, out int frameSize)
        {
            return packetsCompiler.FrameAvailable(out keyFrame, out availableFrameTimestamp, out frameSize);
        }

        public void GetVideoFrameData(byte[] data, int dataOffset, long timestamp)
        {
            packetsCompiler.WriteFrame(data, dataOffset, timestamp);
        }

        public void RemoveVideoFrame(long timestamp)
        {
            packetsCompiler.RemoveFrame(timestamp);
        }

        public uint ExtendedHighestSequenceNumberReceived
        {
            get { return packetsCompiler.ExtendedHighestSequenceNumberReceived;  }
        }

        public uint CumulativeNumberPacketsLost
        {
            get { return packetsCompiler.CumulativeNumberPacketsLost; }
        }

        public byte FractionLost
        {
            get { return packetsCompiler.FractionLost; }
        }

        public int MeasuredFramerate
        {
            get { return packetsCompiler.MeasuredFrameRate; }
        }

        public uint InterarrivalJitter
        {
            get { return packetsJitter.Jitter; }
        }

        public uint TotalPacketsReceived
        {
            get { return packetsReceived; }
        }

        public long TotalPayloadBytesReceived
        {
            get { return payloadBytesReceived; }
        }

        public uint TotalVideoFramesReceived
        {
            get { return videoFramesReceived; }
        }

        internal int Width
        {
            // Width and Height report 0 when there is no compiler.
            get { return packetsCompiler == null ? 0 : packetsCompiler.Width; }
        }

        internal int Height
        {
            get { return packetsCompiler == null ? 0 : packetsCompiler.Height; }
        }
    }
}
