/*
 * Runs the receiver side of RTCP for one RTP session. The first constructor opens a UDP socket,
 * sends an initial datagram, starts an asynchronous receive loop, and starts a thread that sends
 * receiver reports at intervals computed by RtcpMembers. The second constructor opens no socket or
 * thread, and the caller passes packets to AddBytes. Sender reports store the LSR value and its
 * arrival time, which the report thread turns into DLSR. Stop signals the thread, which sends a
 * final receiver report with a BYE before the socket is closed.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using qualelia.OnvifLib.Rtsp;

namespace qualelia.OnvifLib.Rtp
{
    class RtcpClient
    {
        /// <summary>
        /// These are RTCP packet type values read from the second header byte. AddBytes ignores
        /// ApplicationDefinedPacket and any value not listed.
        /// </summary>
        public enum RtcpPacketType : int
        {
            SenderReport = 200,
            ReceiverReport = 201,
            SourceDescription = 202,
            Bye = 203,
            ApplicationDefinedPacket = 204
        }

        public RtcpClient(string videoSourceAddress, int rtcpLocalPort, RTSPResponse rtspResponse, RtpClient rtpClient, string prefixForLogging)
        {
            logPrefix = prefixForLogging;
            qualelia.Logging.qualeliaLogger.DebugFormat("RTCP client initialization. Video source address={0}; Port={1}; SSRC={2} ({2:X8}).", videoSourceAddress, rtcpLocalPort, rtspResponse.SSRC);

            // MinValue means no sender report has arrived yet, which keeps DLSR at 0.
            dtLastSR = DateTime.MinValue;

            this.rtpClient = rtpClient;

            ssrc = rtspResponse.SSRC;
            rtcpLocalPortLocal = rtcpLocalPort;
            members = new RtcpMembers();

            // ReportsSender recomputes this after every report. WaitOne and Join read it as
            // milliseconds.
            receiverReportPeriod = members.TransmissionInterval(false);

            IPAddress ipAddress = GetIPAddressForHost(videoSourceAddress, logPrefix);

            remoteEndpoint = new IPEndPoint(ipAddress, rtspResponse.RTCPRemotePort);
            // Our own SSRC is a random value from 0 up to int.MaxValue, seeded from the clock. It
            // is registered in the member table like any other source.
            Random ssrcRandom = new Random((int)DateTime.Now.Ticks);
            ssrcReceiver = (uint)ssrcRandom.Next(int.MaxValue);
            members.CheckSSRC(ssrcReceiver, false);

            // The event stays unsignalled until Stop, so each wait in ReportsSender times out
            // after one period and a report goes out.
            arReportsSend = new System.Threading.AutoResetEvent(false);
            reportsSendThrd = new System.Threading.Thread(this.ReportsSender);
            reportsSendThrd.Name = "RTCP processing thread";
            reportsSendThrd.Start();

            asyncCB = new AsyncCallback(OnRTCPUdpRead);

            try
            {
                udpRTCPListener = new UdpClient(new IPEndPoint(IPAddress.Any, rtcpLocalPort));

                // Send first RTCP packet
                try
                {
                    // A fixed 4-byte datagram goes to the remote RTCP port first. A send failure
                    // is ignored so that receiving still starts.
                    udpRTCPListener.Send(new byte[] { 0xCE, 0xFA, 0xED, 0xFE }, 4, remoteEndpoint);
                }
                catch (System.Exception) { }

                // Each completed read in OnRTCPUdpRead starts the next one, so this single call
                // begins the receive loop.
                udpRTCPListener.BeginReceive(asyncCB, null);
            }
            catch (SocketException e)
            {
                // A creation failure is only logged. There is then no listener or receive loop,
                // while the report thread still runs.
                qualelia.Logging.qualeliaLogger.DebugFormat("Cannot create RTCP client: {0}. Error code: {1}. Socket error code: {2}", e.Message, e.ErrorCode, e.SocketErrorCode);
            }
            catch (System.Exception e)
            {
                qualelia.Logging.qualeliaLogger.DebugFormat("Cannot create RTCP client: {0}", e.Message);
            }
        }

        internal static IPAddress GetIPAddressForHost(string hostAddress, string logPrefix)
        {
            IPAddress hostAdr = IPAddress.Loopback;

            // TryParse sets hostAdr to null when it fails, so the Loopback starting value does not
            // survive a host name.
            if (IPAddress.TryParse(hostAddress, out hostAdr))
            {
                // IP address was passed, nothing else to do.
                return hostAdr;
            }
            else
            {
                try
                {
                    // A port suffix is cut at the first colon, so "host.example:554" becomes
                    // "host.example".
                    if (hostAddress.Contains(":"))
                        hostAddress = hostAddress.Substring(0, hostAddress.IndexOf(":"));
                    IPHostEntry hostEntry = Dns.GetHostEntry(hostAddress);
                    // Address family:
                    // for it to work, at least on this device must be available network with the
                    // same address family (IPv4 AddressFamily.InterNetwork, IPv6 AddressFamily.InterNetworkV6)
                    // at least, RTCP receive packets will be dropped at socket level regardless of code's
                    // state (RED).
                    // Maybe RTSP client still can work, but on this device there is no any IPv6 network
                    // and everything is OK with IPv4

                    // Looks like RTCP socket sometime is not able to connect to either IPv6 or IPv4 host address
                    // when both are available (at least on x64). Don't know why. So, first trying to choose IPv4
                    for (int i = 0; i < hostEntry.AddressList.Length; i++)
                    {
                        if (hostEntry.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                        {
                            qualelia.Logging.qualeliaLogger.DebugFormat("{0}. Following IPv4 address will be used for RTCP client: {1}", logPrefix, hostEntry.AddressList[i]);
                            return hostEntry.AddressList[i];
                        }
                    }

                    // IPv6 is used only when the lookup returns no IPv4 address. With neither,
                    // null is returned.
                    for (int i = 0; i < hostEntry.AddressList.Length; i++)
                    {
                        if (hostEntry.AddressList[i].AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            qualelia.Logging.qualeliaLogger.DebugFormat("{0}. Following IPv6 address will be used for RTCP client: {1}", logPrefix, hostEntry.AddressList[i]);
                            return hostEntry.AddressList[i];
                        }
                    }
                }
                catch
                {
                    // If the lookup throws, the stripped string is tried as a literal. If that
                    // also fails, the result is null.
                    IPAddress.TryParse(hostAddress, out hostAdr);
                }
            }
            return hostAdr;
        }

        /// <summary>
        /// This constructor is for RTCP carried over RTSP. It creates no socket, endpoint, event or
        /// thread, so Stop finds only nulls.
        /// </summary>
        public RtcpClient(string videoSourceAddress, uint ssrcvalue, RtpClient rtpClient, string prefixForLogging)
        {
            logPrefix = prefixForLogging;
            qualelia.Logging.qualeliaLogger.DebugFormat("{0}. RTCP client initialization. Video source address={1}; Port='over RTSP'; SSRC={2} ({2:X8}).", logPrefix, videoSourceAddress, ssrcvalue);

            dtLastSR = DateTime.MinValue;

            this.rtpClient = rtpClient;

            ssrc = ssrcvalue;

            members = new RtcpMembers();

            receiverReportPeriod = members.TransmissionInterval(false);

            Random ssrcRandom = new Random((int)DateTime.Now.Ticks);
            ssrcReceiver = (uint)ssrcRandom.Next(int.MaxValue);
            members.CheckSSRC(ssrcReceiver, false);
        }

        public void AddBytes(byte[] packet, uint offset, int length)
        {
            // Two bytes are needed for the version and the type. Only the packet at offset is
            // parsed, so later packets in a compound datagram are ignored.
            if (offset + 2 > packet.Length)
                return;

            Int32 version = (packet[offset] >> 6) & 0x03;
            // The top two bits must equal 2, so a first byte of 0x80 or 0x81 passes and 0x40 is
            // dropped.
            if (version != 2)
                return;

            // The size is counted before type dispatch, so every version-2 packet, known type or
            // not, feeds the member table.
            members.RTCPPacketSize(length);

            RtcpPacketType type = (RtcpPacketType)packet[offset + 1];
            switch (type)
            {
                case RtcpPacketType.SenderReport:
                    {
                        RtcpSenderReport sr = new RtcpSenderReport(packet, offset);
                        lastSR = sr.LastSR;
                        // The UTC arrival time is the reference for DLSR in the next receiver
                        // report.
                        dtLastSR = DateTime.UtcNow;
                        members.CheckSSRC(sr.SSRC, true);
                        break;
                    }
                case RtcpPacketType.ReceiverReport:
                    {
                        RtcpReceiverReport rr = new RtcpReceiverReport(packet, offset);
                        members.CheckSSRC(rr.SSRC, false);
                        break;
                    }
                case RtcpPacketType.SourceDescription:
                    {
                        RtcpSourceDescription sdes = new RtcpSourceDescription(packet, offset);
                        members.CheckSSRC(sdes.SSRC, true);
                        break;
                    }
                case RtcpPacketType.Bye:
                    {
                        RtcpBye bye = new RtcpBye(packet, offset);
                        members.ByeReceived(bye.SSRC);
                        break;
                    }
            }
        }

        private void OnRTCPUdpRead(IAsyncResult ar)
        {
            // With the RTP connection down, the callback returns without reading or rearming,
            // which ends the receive loop.
            if (!rtpClient.ConnectionOK)
                return;

            // The lock keeps Stop from closing the socket while EndReceive or BeginReceive uses
            // it.
            lock (udpRTCPListenerLock)
            {
                if (udpRTCPListener == null)
                    return;

                try
                {
                    IPEndPoint ep = null;

                    byte[] inputBuffer = udpRTCPListener.EndReceive(ar, ref ep);
                    AddBytes(inputBuffer, 0, inputBuffer.Length);
                }
                catch (SocketException exception)
                {
                    // If client sends RTCP messages to our IP and port and SocketException is thrown here (10054 - connection reset),
                    // that's NORMAL case at least for some streaming systems, and shall not be considered as error.
                    // So, don't show error and continue receiving RTCP messages

                    if (exception.SocketErrorCode != SocketError.ConnectionReset)
                    {
                        // A connection reset falls through to BeginReceive, and receiving
                        // continues. Calling Stop inside this lock is possible because Monitor
                        // locks are reentrant on the same thread.
                        qualelia.Logging.qualeliaLogger.DebugFormat("{0}. RTCP session {1}. SocketException thrown at EndReceive: [{2}] {3}", logPrefix, ssrc, exception.ErrorCode, exception.Message);

                    Stop();
                    return;
                }
                }
                catch (System.Exception exception)
                {
                    qualelia.Logging.qualeliaLogger.DebugFormat("{0}. RTCP session {1}. Exception thrown at EndReceive: {2}", logPrefix, ssrc, exception.Message);

                    Stop();
                    return;
                }

                try
                {
                    udpRTCPListener.BeginReceive(asyncCB, null);
                }
                catch (System.Exception exception)
                {
                    // A BeginReceive failure ends the receive loop without calling Stop, so
                    // reports keep being sent.
                    qualelia.Logging.qualeliaLogger.DebugFormat("{0}. RTCP session {1}. Exception thrown at BeginReceive: {2}", logPrefix, ssrc, exception.Message);

                    return;
                }
            }
        }

        private object udpRTCPListenerLock = new object();

        public void Stop()
        {
            if (arReportsSend != null)
            {
                // Signalling makes WaitOne in ReportsSender return true, which ends its loop and
                // sends the final report with BYE.
                arReportsSend.Set();
            }

            if (reportsSendThrd != null)
            {
                // Join waits up to two report periods so the final BYE can be sent before the
                // socket below is closed. A second Stop finds the thread and socket null.
                reportsSendThrd.Join(this.receiverReportPeriod * 2);
                reportsSendThrd = null;
            }

            lock (udpRTCPListenerLock)
            {
            if (udpRTCPListener != null)
            {
                udpRTCPListener.Close();
                udpRTCPListener = null;
            }
            }
        }

        private void ReportsSender()
        {
            // A timeout returns false and sends one report; a signal from Stop returns true and
            // leaves the loop.
            while (!arReportsSend.WaitOne(receiverReportPeriod))
            {
                if (!rtpClient.ConnectionOK)
                    break;

                uint dlsr = 0; //  Delay since last SR packet (DLSR) (32 bits) - RFC3550 6.4.1 
                if (dtLastSR != DateTime.MinValue)
                {
                    TimeSpan timeDiff = DateTime.UtcNow - dtLastSR;
                    // 10,000,000 ticks per second divided by 152.587890625 gives 65536 units per
                    // second, so an SR received 2 s ago yields 131072.
                    dlsr = (uint)(timeDiff.Ticks / RtcpTimeUnitInTicks);
                }

                if (rtpClient != null)
                {
                    // The host name is resolved again on every iteration.
                    string localHostName = System.Net.Dns.GetHostEntry(System.Environment.MachineName).HostName;

                    RtcpSourceDescription sdes = new RtcpSourceDescription(ssrcReceiver, localHostName);
                    RtcpReceiverReport rr = new RtcpReceiverReport(ssrc, ssrcReceiver,
                        rtpClient.FractionLost, rtpClient.CumulativeNumberPacketsLost, rtpClient.ExtendedHighestSequenceNumberReceived, rtpClient.InterarrivalJitter,
                        lastSR, dlsr, sdes);

                    // The sent packet's size feeds the member table before the next interval is
                    // computed.
                    members.RTCPPacketSize(rr.SendPacket(udpRTCPListener, remoteEndpoint));
                    members.SetSent();
                }

                receiverReportPeriod = members.TransmissionInterval(false);

                members.CleanUp();
            }

            // This runs whether the loop ended through Stop or through a lost connection. The
            // final report carries no SDES and has the BYE appended.
            uint dlsr_final = 0; //  Delay since last SR packet (DLSR) (32 bits) - RFC3550 6.4.1 
            if (dtLastSR != DateTime.MinValue)
            {
                TimeSpan timeDiff = DateTime.UtcNow - dtLastSR;
                dlsr_final = (uint)(timeDiff.Ticks / RtcpTimeUnitInTicks);
            }

            RtcpReceiverReport rr_final = new RtcpReceiverReport(ssrc, ssrcReceiver,
                rtpClient.FractionLost, rtpClient.CumulativeNumberPacketsLost, rtpClient.ExtendedHighestSequenceNumberReceived, rtpClient.InterarrivalJitter,
                lastSR, dlsr_final);
            RtcpBye bye = new RtcpBye(ssrcReceiver, rr_final);

            bye.SendPacket(udpRTCPListener, remoteEndpoint);
        }

        private const double RtcpTimeUnitInTicks = 152.587890625;

        /// <summary>
        /// SSRC of the media sender, taken from the RTSP response or passed in. Reports describe
        /// this source.
        /// </summary>
        private uint ssrc;
        private RtcpMembers members;

        private AsyncCallback asyncCB;

        private int rtcpLocalPortLocal;

        private UdpClient udpRTCPListener;
        private IPEndPoint remoteEndpoint;

        private int receiverReportPeriod;
        private System.Threading.AutoResetEvent arReportsSend;
        private System.Threading.Thread reportsSendThrd;

        /// <summary>
        /// SSRC that this client puts in its own reports and BYE.
        /// </summary>
        private uint ssrcReceiver;

        /// <summary>
        /// LSR from the latest sender report, echoed back in every receiver report.
        /// </summary>
        uint lastSR;
        DateTime dtLastSR;

        RtpClient rtpClient;

        private string logPrefix;
    }
}
