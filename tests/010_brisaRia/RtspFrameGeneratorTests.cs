/*
 * Drives a session's frame generators directly against a camera that plays an H.264 file. For
 * live, the streamer's frames are packed into RTP, sent over loopback UDP, and each received
 * packet is compared byte for byte with the NAL units of the frames the handler saw. For replay,
 * the reader's frames are collected from OnFrameGenerated, and the test waits on OnEOS through a
 * ManualResetEvent. The reader must end either at the end of a requested time range or at the end
 * of the recording.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using brisaRia.Enums;
using brisaRia.Interfaces;
using brisaRia.RtpSessions;
using brisaRia.VideoSources;
using qualelia.CaptureCAM.Data;
using RtspCamera;
using Xunit;

namespace qualelia.Tests
{
	/// <summary>The frame generators of a session, live and replay, with the stand-in camera.</summary>
	public class RtspFrameGeneratorTests
	{
		static readonly DateTime RecordingBegin = new DateTime(2024, 3, 1, 12, 0, 0);

		/// <summary>
		/// The camera plays the file found beside the assembly at 25 frames a second, as a
		/// recording running from RecordingBegin to ten minutes later.
		/// </summary>
		static RtspCamera.RtspCamera NewCamera()
		{
			var stream = new H264Stream(Path.Combine(Path.GetDirectoryName(typeof(H264Stream).Assembly.Location), "RtspCamera64x48.h264"));
			return new RtspCamera.RtspCamera("cam1", "1", stream, 25, RecordingBegin, RecordingBegin.AddMinutes(10));
		}

		/// <summary>
		/// Copies one NAL unit out of a frame buffer so it can be compared with an RTP payload.
		/// </summary>
		static byte[] Slice(byte[] data, NaluPosition nalu)
		{
			var bytes = new byte[nalu.Length];
			Array.Copy(data, nalu.Offset, bytes, 0, nalu.Length);
			return bytes;
		}

		/// <summary>
		/// Past the licence check (a live session that got its slot): the live streamer's frames are
		/// packed and sent as RtpSession does, and arrive as RTP, one NAL unit a packet, the
		/// frame's last with the marker.
		/// </summary>
		[Fact]
		public void LiveStreamerSendsTheFramesItIsGivenAsRtp()
		{
			const int frameCount = 7;
			using (var camera = NewCamera())
			using (var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			using (var streamer = new CameraLiveStreamer(camera))
			{
				RtpUdpBaseSocket.LocalAddress = IPAddress.Loopback;
				// LocalAddress is set before the sender socket is created. The receiver, bound to
				// port 0, got a free port from the system.
				var sender = new RtpUdpDataSocket(RtpUdpBaseSocket.GetFirstAvailablePortNum());
				var destination = (IPEndPoint)receiver.Client.LocalEndPoint;
				var framesSent = new List<CVideoFrame>();
				streamer.OnFrameGenerated += (s, e) =>
				{
					// Once seven frames are sent, the handler sends nothing more, so exactly seven
					// marked packets arrive and the receive loop below can end.
					lock (framesSent)
					{
						if (framesSent.Count >= frameCount)
							return;
						framesSent.Add(e.Frame);
						foreach (var packet in RtpPacketUtil.PackVideoFrame(new ArraySegment<byte>(e.Frame.Data, e.Frame.DataOffset, e.Frame.DataSize), e.Timestamp * 90, VideoType.H264))
							sender.SendData(packet, destination);
					}
				};
				streamer.Start(new PlaybackParams { Mode = PlaybackMode.Live });
				camera.StartLive();

				var packets = new List<byte[]>();
				receiver.Client.ReceiveTimeout = 5000;
				// The top bit of byte 1 is the RTP marker, set on a frame's last packet, so
				// counting marked packets counts whole frames. The 5 s receive timeout makes a
				// stalled stream throw instead of hanging.
				while (packets.Count(p => (p[1] & 0x80) != 0) < frameCount)
				{
					IPEndPoint from = null;
					packets.Add(receiver.Receive(ref from));
				}
				streamer.Stop();
				sender.Dispose();

				Assert.Equal(FrameType.I, framesSent[0].Type);
				int index = 0;
				foreach (var frame in framesSent)
				{
					var nalus = Utils.GetNALUs(new ArraySegment<byte>(frame.Data, frame.DataOffset, frame.DataSize));
					for (int n = 0; n < nalus.Count; n++, index++)
					{
						var packet = packets[index];
						// 0x80 is RTP version 2 with no padding, extension or CSRCs, so the
						// payload starts right after the 12-byte fixed header. 96 is the payload
						// type in the low seven bits.
						Assert.Equal(0x80, packet[0]);
						Assert.Equal(96, packet[1] & 0x7F);
						Assert.Equal(n == nalus.Count - 1, (packet[1] & 0x80) != 0);
						Assert.Equal(Slice(frame.Data, nalus[n]), packet.Skip(12).ToArray());
					}
				}
				// Every received packet must have been matched to a NAL unit, so no packets beyond
				// those of the seven frames came in.
				Assert.Equal(packets.Count, index);
			}
		}

		[Fact]
		public void ReplayStopsAtTheEndOfItsTimeRange()
		{
			using (var camera = NewCamera())
			{
				var reader = camera.GetCameraReader();
				reader.SetRights(7);
				var replay = new CameraFramesReader(reader);
				var frames = new List<CVideoFrame>();
				var endOfStream = new ManualResetEvent(false);
				replay.OnFrameGenerated += (s, e) => frames.Add(e.Frame);
				replay.OnEOS += (s, e) => endOfStream.Set();

				// 400 ms of recording at speed 4
				replay.Start(new PlaybackParams { Mode = PlaybackMode.Replay, BeginTime = RecordingBegin.AddSeconds(2), EndTime = RecordingBegin.AddSeconds(2.4), Speed = 4 });

				Assert.True(endOfStream.WaitOne(5000));
				Assert.False(replay.IsRunning);
				Assert.Equal(FrameType.I, frames[0].Type);
				Assert.Equal(RecordingBegin.AddSeconds(2).Ticks, frames[0].Begin);
				Assert.Equal(RecordingBegin.AddSeconds(2.4).Ticks, frames.Last().Begin);
				replay.Dispose();
			}
		}

		[Fact]
		public void ReplayToTheEndOfTheRecordingSendsItsLastFrameAndEnds()
		{
			// from 2 s before the end, the last read brings frames with the end of stream; from 0.4 s
			// before, the first read (Goto) brings them all and the next one none
			foreach (double secondsBeforeEnd in new[] { 2.0, 0.4 })
			{
				using (var camera = NewCamera())
				{
					var reader = camera.GetCameraReader();
					reader.SetRights(7);
					var replay = new CameraFramesReader(reader);
					var frames = new List<CVideoFrame>();
					var endOfStream = new ManualResetEvent(false);
					replay.OnFrameGenerated += (s, e) => frames.Add(e.Frame);
					replay.OnEOS += (s, e) => endOfStream.Set();

					replay.Start(new PlaybackParams { Mode = PlaybackMode.Replay, BeginTime = camera.RecordingEnd.AddSeconds(-secondsBeforeEnd), Speed = 4 });

					bool ended = endOfStream.WaitOne(5000);
					// The reader is disposed before the assertions so it is stopped even when one
					// of them fails.
					replay.Dispose();
					Assert.True(ended, "no end of stream " + secondsBeforeEnd + " s before the end");
					// Both start points must end on the recording's last frame, which begins one
					// frame duration before RecordingEnd. At 25 frames a second that is 400,000
					// ticks, or 40 ms, earlier.
					Assert.Equal(camera.RecordingEnd.Ticks - camera.Format.FrameDuration, frames.Last().Begin);
				}
			}
		}
	}
}
