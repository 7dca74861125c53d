/*
 * Sends RTSP requests to one server shared by every test in the class through an xUnit class
 * fixture. Some tests use the RTSP device and client classes of the capture and ONVIF libraries.
 * Others write raw request text through Exchange over a TCP connection and read back each status
 * line, headers and body. The tests cover stream probing, challenge and Basic login, a malformed
 * path, a replay session, a refused live session and a second Start on a running server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using brisaRia;
using qualelia.CaptureCAM.StreamUtilities.Rtsp;
using qualelia.OnvifLib.OnvifWSDL.Media;
using IPAddress = System.Net.IPAddress;
using qualelia.OnvifLib.Rtsp;
using RtspCamera;
using Xunit;

namespace qualelia.Tests
{
	/// <summary>
	/// brisaRia started as its host starts it, on 127.0.0.1, with the stand-in camera (a recording
	/// of 10 minutes from RecordingBegin), one user and the licence registrator that refuses.
	/// </summary>
	public sealed class RtspServerFixture : IDisposable
	{
		public const int Port = 18560;
		public const string User = "operator";
		public const string Password = "secret";
		public static readonly DateTime RecordingBegin = new DateTime(2024, 3, 1, 12, 0, 0);

		public RtspServerFixture()
		{
			var stream = new H264Stream(Path.Combine(Path.GetDirectoryName(typeof(H264Stream).Assembly.Location), "RtspCamera64x48.h264"));
			Camera = new RtspCamera.RtspCamera("cam1", "1", stream, 25, RecordingBegin, RecordingBegin.AddMinutes(10));
			Server = new RtspServer(new UserStore(User, Password, true, 7), new LiveRegistrator(), new ConsoleLogger());
			Server.ListenAddress = IPAddress.Loopback;
			Server.UpdateCameras(new[] { Camera });
			Assert.True(Server.Start(Port, new ConsoleLogger()), Server.ErrorMessage);
		}

		public RtspServer Server { get; }
		public RtspCamera.RtspCamera Camera { get; }

		/// <summary>
		/// The server is disposed before the camera it streams from.
		/// </summary>
		public void Dispose()
		{
			Server.Dispose();
			Camera.Dispose();
		}
	}

	/// <summary>
	/// The fixture is created once for the class and disposed after its last test. The tests
	/// therefore share server state, such as client connections and licensed sessions, which some
	/// of them read.
	/// </summary>
	public class RtspServerTests : IClassFixture<RtspServerFixture>
	{
		readonly RtspServerFixture fixture;

		public RtspServerTests(RtspServerFixture fixture)
		{
			this.fixture = fixture;
		}

		static string Url(string path)
		{
			return "rtsp://127.0.0.1:" + RtspServerFixture.Port + path;
		}

		/// <summary>
		/// Builds the RTSP Basic header line: "user:password" in UTF-8, Base64-encoded, ended with
		/// CRLF so it can be spliced between other header lines of a request.
		/// </summary>
		static string BasicAuthorization(string user, string password)
		{
			return "Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)) + "\r\n";
		}

		/// <summary>Sends the requests on one connection and returns each reply (status line and headers).</summary>
		static List<string> Exchange(params string[] requests)
		{
			var replies = new List<string>();
			using (var client = new TcpClient())
			{
				client.Connect(IPAddress.Loopback, RtspServerFixture.Port);
				// A 10 s receive timeout makes a missing reply throw instead of blocking the test.
				client.ReceiveTimeout = 10000;
				var stream = client.GetStream();
				var reader = new StreamReader(stream, Encoding.UTF8);
				// All requests share one connection and one reader, so text the reader buffered
				// past one reply is still there for the next.
				foreach (var request in requests)
				{
					var bytes = Encoding.UTF8.GetBytes(request);
					stream.Write(bytes, 0, bytes.Length);
					var reply = new StringBuilder();
					int contentLength = 0;
					string line;
					// ReadLine returns an empty string at the blank line ending the headers and
					// null when the server closes, and either one ends the header loop.
					while (!string.IsNullOrEmpty(line = reader.ReadLine()))
					{
						reply.Append(line).Append("\r\n");
						if (line.StartsWith("Content-Length:"))
							contentLength = int.Parse(line.Substring("Content-Length:".Length).Trim());
					}
					var body = new char[contentLength];
					// Read may return fewer characters than asked, so it is repeated until the
					// whole body declared by Content-Length is in.
					for (int read = 0; read < contentLength; )
						read += reader.Read(body, read, contentLength - read);
					// The blank line is put back between headers and body, so each reply reads as
					// it came.
					replies.Add(reply.ToString() + "\r\n" + new string(body));
				}
			}
			return replies;
		}

		[Fact]
		public void ReplayStreamIsProbedByTheRtspDevice()
		{
			// Begin and end are written as yyyyMMddHHmmss, asking for the recording's first minute
			// at normal speed.
			string url = Url("/cam1/replay?begin=" + RtspServerFixture.RecordingBegin.ToString("yyyyMMddHHmmss") +
				"&end=" + RtspServerFixture.RecordingBegin.AddMinutes(1).ToString("yyyyMMddHHmmss") + "&speed=1");

			var device = new RTSPDevice(new Uri(url), new AutoResetEvent(false), new AutoResetEvent(false), TransportProtocol.UDP, "H264",
				false, RtspServerFixture.User, RtspServerFixture.Password, "test", false, true);
			try
			{
				// The probe must find the file's 64x48 size, the camera's 25 frames a second and a
				// group of five frames.
				Assert.True(device.Connected);
				Assert.Equal(64, device.Width);
				Assert.Equal(48, device.Height);
				Assert.Equal(25.0, device.FrameRate);
				Assert.Equal(5, device.GOPSize);
				Assert.Equal("H264", device.Encoding);
			}
			finally
			{
				device.Close();
			}
		}

		/// <summary>
		/// ChallengeLogin returns whether the login worked and sets loginFailed when the
		/// credentials were rejected, which here happens only with the wrong password.
		/// </summary>
		[Fact]
		public void ChallengeLoginSucceedsWithTheRightPasswordOnly()
		{
			string address = "127.0.0.1:" + RtspServerFixture.Port + "/cam1/live";
			bool loginFailed;

			using (var client = new qualeliaRtspClient(address, RtspServerFixture.User, RtspServerFixture.Password))
				Assert.True(client.ChallengeLogin(out loginFailed));
			Assert.False(loginFailed);

			using (var client = new qualeliaRtspClient(address, RtspServerFixture.User, "wrong"))
				Assert.False(client.ChallengeLogin(out loginFailed));
			Assert.True(loginFailed);
		}

		[Fact]
		public void PathWithOneSegmentIsABadRequest()
		{
			// The path names the camera with no second segment, neither live nor replay.
			var replies = Exchange("DESCRIBE " + Url("/cam1") + " RTSP/1.0\r\nCSeq: 1\r\n" +
				BasicAuthorization(RtspServerFixture.User, RtspServerFixture.Password) + "\r\n");

			Assert.StartsWith("RTSP/1.0 400 BadRequest\r\n", replies[0]);
		}

		[Fact]
		public void ReplaySessionSetUpWithBasicAuthorizationPlays()
		{
			string url = Url("/cam1/replay?begin=" + RtspServerFixture.RecordingBegin.ToString("yyyyMMddHHmmss") + "&speed=1");
			string auth = BasicAuthorization(RtspServerFixture.User, RtspServerFixture.Password);
			var setup = Exchange("SETUP " + url + " RTSP/1.0\r\nCSeq: 1\r\n" + auth +
				"Transport: RTP/AVP;unicast;client_port=18596-18597\r\n\r\n")[0];
			Assert.StartsWith("RTSP/1.0 200 OK\r\n", setup);
			// The session id is the Session header's value up to the first ';'. For example,
			// "Session: 1234;timeout=60" gives "1234", and a header with no ';' would make
			// Substring throw.
			int start = setup.IndexOf("Session: ") + "Session: ".Length;
			string session = setup.Substring(start, setup.IndexOf(';', start) - start);

			// the session's later requests repeat the same Basic credentials
			var replies = Exchange(
				"PLAY " + url + " RTSP/1.0\r\nCSeq: 2\r\n" + auth + "Session: " + session + "\r\n\r\n",
				"TEARDOWN " + url + " RTSP/1.0\r\nCSeq: 3\r\n" + auth + "Session: " + session + "\r\n\r\n");

			// PLAY ran over a second connection, so the server found the session by its id alone,
			// and its reply names the stream in RTP-Info.
			Assert.StartsWith("RTSP/1.0 200 OK\r\n", replies[0]);
			Assert.Contains("RTP-Info: url=", replies[0]);
			Assert.StartsWith("RTSP/1.0 200 OK\r\n", replies[1]);
		}

		[Fact]
		public void LiveSetupIsRefusedWithoutALicence()
		{
			string auth = BasicAuthorization(RtspServerFixture.User, RtspServerFixture.Password);
			// The count is taken first because the shared server may still hold connections from
			// other tests.
			int connections = fixture.Server.GetClientConnections().Count;
			var replies = Exchange(
				"DESCRIBE " + Url("/cam1/live") + " RTSP/1.0\r\nCSeq: 1\r\n" + auth + "\r\n",
				"SETUP " + Url("/cam1/live") + " RTSP/1.0\r\nCSeq: 2\r\n" + auth +
					"Transport: RTP/AVP;unicast;client_port=18598-18599\r\n\r\n");

			// the live stream is described (with its parameter sets), but its session gets no slot
			Assert.StartsWith("RTSP/1.0 200 OK\r\n", replies[0]);
			Assert.Contains("sprop-parameter-sets=", replies[0]);
			// The refusal comes only at SETUP, with its own status text, and it leaves the
			// server's licensed session count at zero.
			Assert.StartsWith("RTSP/1.0 503 NoLicenseAvailable\r\n", replies[1]);
			Assert.Equal(0u, fixture.Server.LicensedSessionCount);
			Assert.Equal(connections, fixture.Server.GetClientConnections().Count); // the refused session is not kept
		}

		[Fact]
		public void RequestsWithBracesInTheirTextAreAnswered()
		{
			string auth = BasicAuthorization(RtspServerFixture.User, RtspServerFixture.Password);
			var replies = Exchange(
				"DESCRIBE " + Url("/cam1/live") + " RTSP/1.0\r\nCSeq: 1\r\nUser-Agent: probe {build 7}\r\n" + auth + "\r\n",
				"DESCRIBE " + Url("/cam{2}/live") + " RTSP/1.0\r\nCSeq: 2\r\n" + auth + "\r\n");

			// Braces appear in a header of the first request and in the path of the second. Both
			// requests must be answered on the same connection, the unknown camera with 404.
			Assert.StartsWith("RTSP/1.0 200 OK\r\n", replies[0]);
			Assert.StartsWith("RTSP/1.0 404 NotFound\r\n", replies[1]);
		}

		[Fact]
		public void StartOnAnotherPortWhileRunningIsRefusedNamingItsPort()
		{
			// The fixture's server already listens on Port. Start on another port must fail and
			// name the port in use, and the shared server keeps running for the other tests.
			Assert.False(fixture.Server.Start(RtspServerFixture.Port + 1, new ConsoleLogger()));
			Assert.Contains(RtspServerFixture.Port.ToString(), fixture.Server.ErrorMessage);
		}
	}
}
