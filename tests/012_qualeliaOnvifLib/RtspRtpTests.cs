/*
 * Tests the RTSP and RTP parts of the ONVIF library without a camera. A canned DESCRIBE reply is
 * parsed into stream parameters. Hand-built H.264 FU-A packets are fed to an RtpClient and must
 * come back out as the original access unit. A small TCP server on the loopback address answers an
 * RtspClient. DescribeReply is the only SDP source: CompileFrame parses it together with a SETUP
 * reply, as a client would, before building the RtpClient. That is why the compiled key frames
 * start with the SDP's SPS and PPS. FuAPackets and ExpectedAccessUnit give the input and the
 * expected output for the same slice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using qualelia.OnvifLib.Rtp;
using qualelia.OnvifLib.Rtsp;
using qualelia.OnvifLib.Rtsp.Sdes;
using Xunit;

namespace qualelia.Tests
{
	public class RtspRtpTests
	{
		// Baseline profile SPS for 1280x720 (80x45 macroblocks) and a PPS, as a camera puts them
		// into sprop-parameter-sets.
		const string SpsBase64 = "Z0LAH9oBQBbk";
		const string PpsBase64 = "aM48gA==";
		/// <summary>
		/// The packets and the SETUP reply's ssrc both carry this value, so the packets belong to
		/// the stream the reply announces.
		/// </summary>
		const uint Ssrc = 0x1A2B3C4D;

		static string DescribeReply()
		{
			// An audio track comes before the video one, so GetVideoMedia must pick by media type
			// rather than by position. The framerate and fmtp lines carry the values the parse
			// test checks.
			string body =
				"v=0\r\n" +
				"o=- 1 1 IN IP4 127.0.0.1\r\n" +
				"s=live\r\n" +
				"t=0 0\r\n" +
				"a=range:npt=0-\r\n" +
				"m=audio 0 RTP/AVP 0\r\n" +
				"a=rtpmap:0 PCMU/8000\r\n" +
				"a=control:trackID=2\r\n" +
				"m=video 0 RTP/AVP 96\r\n" +
				"c=IN IP4 0.0.0.0\r\n" +
				"b=AS:4000\r\n" +
				"a=rtpmap:96 H264/90000\r\n" +
				"a=fmtp:96 packetization-mode=1;profile-level-id=42C01F;sprop-parameter-sets=" + SpsBase64 + "," + PpsBase64 + "\r\n" +
				"a=framerate:25\r\n" +
				"a=control:trackID=1\r\n";
			// Content-Length is the body's character count. That equals its byte count because the
			// body is ASCII.
			return "RTSP/1.0 200 OK\r\n" +
				"CSeq: 2\r\n" +
				"Content-Base: rtsp://127.0.0.1:17000/cam1/live/\r\n" +
				"Content-Type: application/sdp\r\n" +
				"Content-Length: " + body.Length + "\r\n" +
				"\r\n" +
				body;
		}

		[Fact]
		public void CameraSdpIsParsedIntoItsVideoMediaDescription()
		{
			var response = new RTSPResponse();
			var sdes = new SessionDescription();

			Assert.True(response.Parse(DescribeReply()));
			response.ParseDescribeMessageBody(ref sdes);

			Assert.True(response.OK);
			Assert.Equal(2u, response.SequenceNr);
			Assert.Equal("rtsp://127.0.0.1:17000/cam1/live/", response.ContentBase);
			Assert.Equal(Convert.FromBase64String(SpsBase64), response.SPSBytes);
			Assert.Equal(Convert.FromBase64String(PpsBase64), response.PPSBytes);
			// The clock rate comes from the video rtpmap's /90000, not from the audio track's
			// 8000.
			Assert.Equal(90000, response.VideoClockrate);

			MediaDescription video;
			Assert.True(sdes.GetVideoMedia(out video));
			Assert.Equal("trackID=1", video.Attribute_Control);
			Assert.Equal(new[] { "96" }, video.MediaNameAndTransportAddress.MediaFormats);
			Assert.Equal(1280, sdes.Width);
			Assert.Equal(720, sdes.Height);
			Assert.Equal(25.0, sdes.FrameRate);
			Assert.Equal("AVC1", sdes.EncoderID);
		}

		/// <summary>
		/// An IDR slice of 3000 bytes split into FU-A packets of at most 1386 payload bytes
		/// (RFC 6184 5.8).
		/// </summary>
		static List<byte[]> FuAPackets(byte nalHeader, byte[] sliceData, ushort firstSeq, uint timestamp)
		{
			// For 3000 bytes this gives three fragments: 1386, 1386 and 228.
			const int maxFragment = 1386;
			var packets = new List<byte[]>();
			for (int offset = 0; offset < sliceData.Length; offset += maxFragment)
			{
				int length = Math.Min(maxFragment, sliceData.Length - offset);
				bool first = offset == 0;
				bool last = offset + length == sliceData.Length;
				// A 12-byte RTP header, then the FU indicator and FU header, then the fragment.
				var packet = new byte[12 + 2 + length];
				// Sequence numbers wrap as a ushort, so a firstSeq of 65535 gives 65535, 0 and 1.
				ushort seq = (ushort)(firstSeq + packets.Count);
				// 0x80 is RTP version 2 with no padding, no extension and no CSRCs.
				packet[0] = 0x80;
				// The marker bit is set only on the last fragment, which ends the access unit. 96
				// is the dynamic payload type the SDP maps to H264.
				packet[1] = (byte)((last ? 0x80 : 0) | 96);
				packet[2] = (byte)(seq >> 8);
				packet[3] = (byte)seq;
				packet[4] = (byte)(timestamp >> 24);
				packet[5] = (byte)(timestamp >> 16);
				packet[6] = (byte)(timestamp >> 8);
				packet[7] = (byte)timestamp;
				uint ssrc = Ssrc;
				packet[8] = (byte)(ssrc >> 24);
				packet[9] = (byte)(ssrc >> 16);
				packet[10] = (byte)(ssrc >> 8);
				packet[11] = (byte)ssrc;
				// The FU indicator keeps the NAL header's F and NRI bits and uses type 28, FU-A.
				// For 0x65 this is 0x60 | 28 = 0x7C.
				packet[12] = (byte)((nalHeader & 0xE0) | 28);
				// The FU header has the start bit on the first fragment, the end bit on the last,
				// and the original NAL type (5 for 0x65). The NAL header byte itself is not sent;
				// the receiver rebuilds it from the indicator and this header.
				packet[13] = (byte)((first ? 0x80 : 0) | (last ? 0x40 : 0) | (nalHeader & 0x1F));
				Buffer.BlockCopy(sliceData, offset, packet, 14, length);
				packets.Add(packet);
			}
			return packets;
		}

		/// <summary>
		/// Sets up an RtpClient for RTP interleaved in the RTSP connection, from the DESCRIBE and
		/// SETUP replies, as RtspClient does, hands it the datagrams and returns the frame it
		/// compiles.
		/// </summary>
		static byte[] CompileFrame(IEnumerable<byte[]> datagrams, out bool keyFrame)
		{
			var response = new RTSPResponse();
			var sdes = new SessionDescription();
			response.Parse(DescribeReply());
			response.ParseDescribeMessageBody(ref sdes);
			// Parsing the SETUP reply into the same response keeps the DESCRIBE values that the
			// expected frame relies on. It adds the session and the interleaved transport, with
			// the packets' SSRC written in hex.
			response.Parse("RTSP/1.0 200 OK\r\nCSeq: 3\r\nSession: 12345678;timeout=60\r\n" +
				"Transport: RTP/AVP/TCP;unicast;interleaved=0-1;ssrc=" + Ssrc.ToString("X8") + "\r\n\r\n");

			var noVideo = new AutoResetEvent(false);
			var onFrame = new AutoResetEvent(false);
			var rtp = new RtpClient(response, "127.0.0.1", noVideo, onFrame, "test", "H264");
			try
			{
				foreach (var datagram in datagrams)
				{
					rtp.AddBytes(datagram, 0, datagram.Length);
				}
				// Compiling a frame signals onFrame, and the wait limits the test to five seconds
				// if that never happens.
				Assert.True(onFrame.WaitOne(5000), "no frame compiled");

				long timestamp;
				int frameSize;
				Assert.True(rtp.VideoFrameAvailable(out keyFrame, out timestamp, out frameSize));
				var frame = new byte[frameSize];
				// The frame is read into a buffer of exactly the reported size, using the
				// timestamp the availability check returned.
				rtp.GetVideoFrameData(frame, 0, timestamp);
				return frame;
			}
			finally
			{
				// Stop runs even when an assertion fails, so no RtpClient outlives its test.
				rtp.Stop();
			}
		}

		static byte[] SliceData()
		{
			// The bytes run 1 to 250 and repeat, never reaching zero. The slice therefore holds no
			// 00 00 sequence that could look like a start code.
			return Enumerable.Range(0, 3000).Select(i => (byte)(1 + i % 250)).ToArray();
		}

		static byte[] ExpectedAccessUnit(byte nalHeader, byte[] sliceData)
		{
			// No SPS/PPS came in band, so the key frame gets those of the SDP in front.
			var startCode = new byte[] { 0, 0, 0, 1 };
			return startCode.Concat(Convert.FromBase64String(SpsBase64))
				.Concat(startCode).Concat(Convert.FromBase64String(PpsBase64))
				.Concat(startCode).Concat(new[] { nalHeader }).Concat(sliceData).ToArray();
		}

		[Fact]
		public void FuAPacketsAreCompiledBackIntoTheAccessUnit()
		{
			const byte idrHeader = 0x65;
			var slice = SliceData();
			var packets = FuAPackets(idrHeader, slice, 1000, 90000);
			// 3000 bytes at 1386 per fragment make three packets.
			Assert.Equal(3, packets.Count);

			bool keyFrame;
			var frame = CompileFrame(packets, out keyFrame);

			Assert.True(keyFrame);
			Assert.Equal(ExpectedAccessUnit(idrHeader, slice), frame);
		}

		[Fact]
		public void TruncatedDatagramIsDroppedAndTheFrameStaysWhole()
		{
			const byte idrHeader = 0x65;
			var slice = SliceData();
			var packets = FuAPackets(idrHeader, slice, 1000, 90000);
			// Cut inside the 12-byte RTP header.
			var truncated = packets[1].Take(9).ToArray();
			// The 9-byte piece goes in ahead of the intact copy of the same packet. All three real
			// packets still arrive, so the frame must match unchanged.
			packets.Insert(1, truncated);

			bool keyFrame;
			var frame = CompileFrame(packets, out keyFrame);

			Assert.True(keyFrame);
			Assert.Equal(ExpectedAccessUnit(idrHeader, slice), frame);
		}

		[Fact]
		public void FrameSpanningTheSequenceWrapIsCompiledWhenItsPacketsAreReordered()
		{
			const byte idrHeader = 0x65;
			var slice = SliceData();
			// Sequence numbers 65535, 0 and 1; the packet with 0 comes last.
			var packets = FuAPackets(idrHeader, slice, 65535, 90000);
			// The packets arrive in the order 65535, 1, 0. The receiver has to order them across
			// the wrap, because by raw value 0 and 1 would sort before 65535.
			packets = new List<byte[]> { packets[0], packets[2], packets[1] };

			bool keyFrame;
			var frame = CompileFrame(packets, out keyFrame);

			Assert.True(keyFrame);
			Assert.Equal(ExpectedAccessUnit(idrHeader, slice), frame);
		}

		[Fact]
		public void SetupReplyWithASingleServerPortIsParsed()
		{
			var response = new RTSPResponse();

			Assert.True(response.Parse("RTSP/1.0 200 OK\r\nCSeq: 3\r\nSession: 12345678\r\n" +
				"Transport: RTP/AVP;unicast;client_port=5000-5001;server_port=6970\r\n\r\n"));
			// A server_port with no range still yields the RTP port.
			Assert.Equal(6970, response.RTPRemotePort);
		}

		[Fact]
		public void DescribeReplySplitAcrossTwoReadsIsAnsweredWithSetup()
		{
			// A fixed port, away from the two ports the ONVIF test camera uses.
			const int port = 17185;
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			var requests = new List<string>();
			var server = new Thread(() =>
			{
				try
				{
					using (var tcp = listener.AcceptTcpClient())
					{
						var stream = tcp.GetStream();
						var buffer = new byte[4096];
						string pending = string.Empty;
						int read;
						// Reads until the client closes the connection. Any failure ends the
						// thread quietly through the empty catch.
						while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
						{
							// The client ends its lines with the platform's new line.
							pending = (pending + Encoding.ASCII.GetString(buffer, 0, read)).Replace("\r\n", "\n");
							int end;
							// A blank line ends each request. The requests carry no body here, so
							// whatever follows belongs to the next request.
							while ((end = pending.IndexOf("\n\n", StringComparison.Ordinal)) >= 0)
							{
								string request = pending.Substring(0, end);
								pending = pending.Substring(end + 2);
								lock (requests) requests.Add(request.Split('\n')[0]);
								// The reply echoes the request's CSeq so the client can match it.
								// DESCRIBE gets the canned SDP with its CSeq swapped in; any other
								// request gets a generic OK.
								string cseq = request.Split('\n').First(l => l.StartsWith("CSeq:")).Substring(5).Trim();
								string reply = request.StartsWith("DESCRIBE")
									? DescribeReply().Replace("CSeq: 2", "CSeq: " + cseq)
									: "RTSP/1.0 200 OK\r\nCSeq: " + cseq + "\r\nPublic: OPTIONS, DESCRIBE, SETUP, PLAY, TEARDOWN\r\n\r\n";
								var bytes = Encoding.ASCII.GetBytes(reply);
								// The DESCRIBE reply comes in two TCP segments, split inside the session description.
								int half = request.StartsWith("DESCRIBE") ? reply.IndexOf("\r\n\r\n") + 24 : bytes.Length;
								// half is a character index used as a byte count, which holds
								// because the reply is ASCII. Cutting 24 characters past the
								// header end lands inside the body.
								stream.Write(bytes, 0, half);
								if (half < bytes.Length)
								{
									// The pause makes the client read the first part on its own.
									// It must then wait for the rest of Content-Length before it
									// can answer with SETUP.
									Thread.Sleep(300);
									stream.Write(bytes, half, bytes.Length - half);
								}
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}) { IsBackground = true };
			server.Start();

			var client = new RtspClient("rtsp://127.0.0.1:" + port + "/cam1/live", port, new AutoResetEvent(false), new AutoResetEvent(false),
				qualelia.OnvifLib.OnvifWSDL.Media.TransportProtocol.RTSP, "test", "H264", false, null, null, false, true);
			try
			{
				// OPTIONS goes out first. The server then has to see SETUP, which the client can
				// only send once the split DESCRIBE reply is complete.
				client.Options();
				client.Start();

				// Only request lines are recorded. They are joined into the failure message to
				// show how far the client got.
				Assert.True(SpinWait.SpinUntil(() => { lock (requests) return requests.Any(r => r.StartsWith("SETUP ")); }, 5000),
					string.Join(" | ", requests));
			}
			finally
			{
				// Closing the client ends the server thread's read loop, and stopping the listener
				// frees the port.
				client.Close();
				listener.Stop();
			}
		}
	}
}
